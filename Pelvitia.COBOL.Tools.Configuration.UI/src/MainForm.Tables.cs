/*
 * Turns configuration sections into DataTables that back the editor's tree nodes, and drives the
 * main form's file actions: new, open, import, and adding entry and SQL settings. Each settings
 * area is built in the same order: create the tree node, create its table under the node's
 * FullPath, give it columns with a SetTableSchema overload, then load rows with the matching
 * FillTable overload. Because FillTable adds positional row arrays, the column order set by each
 * schema method must match the value order its fill method uses. A .cbr profile is opened by
 * copying one section into environment variables; its @CBR_ENTRYFILE and @ODBC_Inf variables can
 * then be moved into entry and SQL settings. Every edit goes through SetDirty, which refreshes the
 * caption and, when auto-save is on, saves at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Configuration;
using Pelvitia.COBOL.Configuration;
using Pelvitia.COBOL.Tools.Configuration.UI.Properties;
using System.Data;
using System.Data.Common;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    /// <summary>
    /// 設定ファイル作成ツールのメイン画面のクラスです。
    /// </summary>
    internal partial class MainForm : Form, IHtmlHelpOwner
    {
        #region テーブルへの変換メソッド定義
        /// <summary>
        /// Copies each element of a generic configuration collection into a new row, writing every
        /// property under a column of the same name. The table therefore needs a column for each
        /// property of each element, or the indexer throws. A duplicate primary key makes Rows.Add
        /// throw a ConstraintException.
        /// </summary>
        private void FillTable(DataTable table, ConfigurationElementCollection collection, bool initialize)
        {
            foreach (ConfigurationElement element in collection)
            {
                DataRow row = table.NewRow();
                foreach (PropertyInformation pi in element.ElementInformation.Properties)
                {
                    // Values are written by property name, not by position, so the column order in
                    // the table does not matter here.
                    row[pi.Name] = pi.Value;
                }
                table.Rows.Add(row);
            }
        }
        /// <summary>
        /// Two-argument forms pass false on to the three-argument overload, so callers that have no
        /// initialization state can use the shorter call.
        /// </summary>
        private void FillTable(DataTable table, KeyValueConfigurationCollection collection)
        {
            FillTable(table, collection, false);
        }
        private void FillTable(DataTable table, KeyValueConfigurationCollection collection, bool initalize)
        {
            foreach (KeyValueConfigurationElement element in collection)
            {
                // Key comes first and Value second, matching the column order set by the key/value
                // SetTableSchema overloads.
                table.Rows.Add(new object[] { element.Key, element.Value });
            }
        }
        private void FillTable(DataTable table, EntryKeyValueElementCollection collection)
        {
            FillTable(table, collection, false);
        }
        private void FillTable(DataTable table, EntryKeyValueElementCollection collection, bool initalize)
        {
            foreach (EntryKeyValueElement element in collection)
            {
                // Uses the same Key, Value order as the key/value schema. Entry tables are made
                // case-sensitive by their callers, so keys that differ only in case can both be
                // added.
                table.Rows.Add(new object[] { element.Key, element.Value });
            }
        }
        private void FillTable(DataTable table, SqlServerElementCollection collection)
        {
            FillTable(table, collection, false);
        }
        private void FillTable(DataTable table, SqlServerElementCollection collection, bool initalize)
        {
            foreach (SqlServerElement element in collection)
            {
                // The row array order Name, Type, Description matches the server-list schema,
                // where Type may not be null.
                table.Rows.Add(new object[] { element.Name, element.Type, element.Description });
            }
        }
        private void FillTable(DataTable table, SqlOptionElementCollection collection)
        {
            FillTable(table, collection, false);
        }
        private void FillTable(DataTable table, SqlOptionElementCollection collection, bool initalize)
        {
            foreach (SqlOptionElement element in collection)
            {
                // Name and Description only; this matches the two-column option-list schema.
                table.Rows.Add(new object[] { element.Name, element.Description });
            }
        }
        private void FillTable(DataTable table, ConnectionStringSettingsCollection collection)
        {
            FillTable(table, collection, false);
        }
        private void FillTable(DataTable table, ConnectionStringSettingsCollection collection, bool initalize)
        {
            foreach (ConnectionStringSettings connectionString in collection)
            {
                // Only the file's own entries: those inherited from machine.config are left out.
                if (connectionString.ElementInformation.Properties["name"].ValueOrigin != PropertyValueOrigin.Inherited)
                {
                    // Name, ProviderName, ConnectionString match the column order set by the
                    // ConnectionStringSettings schema overload.
                    table.Rows.Add(new object[] { connectionString.Name, connectionString.ProviderName, connectionString.ConnectionString });
                }
            }
        }
        #endregion
        #region テーブルスキーマ設定メソッド定義
        /// <summary>
        /// Builds the columns from an element's property metadata; the element is read only for
        /// that metadata. Only string-typed properties get a column. Key properties become non-null
        /// primary-key columns, and if no property is a key the primary key is left empty.
        /// </summary>
        private void SetTableSchema(DataTable table, ConfigurationElement element)
        {
            List<DataColumn> keyList = new List<DataColumn>();
            foreach (PropertyInformation pi in element.ElementInformation.Properties)
            {
                // Properties of any type other than string are left out of the table entirely.
                if (pi.Type == typeof(string))
                {
                    DataColumn column = table.Columns.Add(pi.Name, pi.Type);
                    if (pi.IsKey)
                    {
                        keyList.Add(column);
                        column.AllowDBNull = false;
                    }
                    else
                    {
                        column.AllowDBNull = true;
                    }
                }
            }
            // With several key properties this becomes a composite key, so Rows.Find then needs
            // one value per key column.
            table.PrimaryKey = keyList.ToArray();
        }
        /// <summary>
        /// Key is the primary key, so Rows.Find(key) looks up a variable and adding a second row
        /// with the same key throws. DataTable compares strings case-insensitively by default, so
        /// "path" and "PATH" count as the same key unless CaseSensitive is set.
        /// </summary>
        private void SetTableSchema(DataTable table, KeyValueConfigurationElement element)
        {
            DataColumn[] keyList = new DataColumn[1];
            table.Columns.Add("Key", typeof(string));
            table.Columns.Add("Value", typeof(string));
            keyList[0] = table.Columns["Key"];
            table.PrimaryKey = keyList;
        }
        /// <summary>
        /// Same Key/Value layout as the general key/value schema. Callers set CaseSensitive to true
        /// on entry tables before calling this, so entry keys are compared exactly.
        /// </summary>
        private void SetTableSchema(DataTable table, EntryKeyValueElement element)
        {
            DataColumn[] keyList = new DataColumn[1];
            table.Columns.Add("Key", typeof(string));
            table.Columns.Add("Value", typeof(string));
            keyList[0] = table.Columns["Key"];
            table.PrimaryKey = keyList;
        }
        /// <summary>
        /// Name is the key column. Type is made non-null, so every server row must have a type;
        /// AddNewSqlInfo supplies "adonet" for new rows.
        /// </summary>
        private void SetTableSchema(DataTable table, SqlServerElement element)
        {
            DataColumn[] keyList = new DataColumn[1];
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Type", typeof(string));
            table.Columns.Add("Description", typeof(string));
            keyList[0] = table.Columns["Name"];
            table.PrimaryKey = keyList;
            table.Columns["Type"].AllowDBNull = false;
        }
        /// <summary>
        /// Two columns, Name as key and Description, matching the option FillTable overload and the
        /// row AddNewSqlOptionInfo adds.
        /// </summary>
        private void SetTableSchema(DataTable table, SqlOptionElement element)
        {
            DataColumn[] keyList = new DataColumn[1];
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Description", typeof(string));
            keyList[0] = table.Columns["Name"];
            table.PrimaryKey = keyList;
        }
        /// <summary>
        /// Name is the key, so two connection strings with the same name cannot both be loaded into
        /// the table.
        /// </summary>
        private void SetTableSchema(DataTable table, ConnectionStringSettings element)
        {
            DataColumn[] keyList = new DataColumn[1];
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("ProviderName", typeof(string));
            table.Columns.Add("ConnectionString", typeof(string));
            keyList[0] = table.Columns["Name"];
            table.PrimaryKey = keyList;
        }
        #endregion
        #region other methods

        /// <summary>
        /// 変更フラグを設定し、タイトルを再設定するメソッドです。
        /// </summary>
        /// <param name="flag">設定する変更フラグ</param>
        private void SetDirty(bool flag)
        {
            // The flag is stored before the caption is rebuilt, because SetCaption reads it to
            // decide whether to add the "*" marker.
            this.dirty = flag;
            this.SetCaption();

            // Only a change to dirty triggers an auto-save; clearing the flag never saves.
            if (this.autoSave && this.dirty)
            {
                this.Save();
            }
        }
        private void SetCaption()
        {
            // The administrator check runs once and is cached in the nullable field; later calls
            // reuse the stored result.
            if (!this.isUserAdmin.HasValue)
            {
                // The shell check is used only on NT-family systems with a major version of 6 or
                // above; on any other system the user is treated as non-administrator.
                if ((Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version.Major > 5))
                {
                    this.isUserAdmin = Win32Native.IsUserAnAdmin();
                }
                else
                {
                    this.isUserAdmin = false;
                }
            }
            // With configFileName "app.config" and dirty set, this gives "app.config* - " followed
            // by the application title; with no file name the untitled resource takes its place.
            this.Text = string.Format("{0} - {1}",
                                      (this.configFileName ?? Resources.untitled) + (this.dirty ? "*" : string.Empty),
                                      Resources.applicationTitle);
            // The field is always set by this point, so this test is true only when the
            // administrator check returned true.
            if (this.isUserAdmin != false)
            {
                this.Text = this.Text + Resources.administrator;
            }
        }

        /// <summary>
        /// 新規作成を行うメソッドです。
        /// </summary>
        private void New()
        {
            // A true result from Confirm stops the action and leaves the current document as it
            // is.
            if (this.Confirm())
            {
                return;
            }
            this.SetWaitCursor();
            // Order matters: the form state is reset, a new configuration object is made, the tree
            // and tables are built from it, and only then is the first view shown.
            this.Init();
            this.CreateNewConfig();
            this.Setup(false);
            this.FirstView();
            this.ResetWaitCursor();
        }

        /// <summary>
        /// 設定ファイルを開くメソッドです。
        /// </summary>
        private void Open()
        {
            // A null name makes the overload below show the open-file dialog.
            this.Open(null);
        }

        /// <summary>
        /// 指定した設定ファイルを開くメソッドです。
        /// </summary>
        /// <param name="inputFileName"></param>
        private void Open(string inputFileName)
        {
            if (this.Confirm())
            {
                return;
            }
            // No name, or an empty one, means the user picks the file; cancelling the dialog
            // leaves the current document open.
            if ((inputFileName == null) || (inputFileName == string.Empty))
            {
                OpenFileDialog of = new OpenFileDialog();
                of.Filter = Resources.configFileFilter + "|" + Resources.cbrFileFilter + "|" + Resources.allFileFilter;
                if (of.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                inputFileName = of.FileName;
            }
            // The extension test ignores case, so ".CBR" and ".cbr" both take the profile path;
            // any other file is opened as an XML configuration file.
            if (string.Compare(Path.GetExtension(inputFileName), ".cbr", true) == 0)
            {
                this.SetWaitCursor();
                string section = null;
                Pelvitia.COBOL.Tools.Configuration.PrivateProfile cbr = null;
                try
                {
                    // Once the profile is parsed, Count gives the number of sections and each
                    // section can be read by name as a key/value collection.
                    cbr = new Pelvitia.COBOL.Tools.Configuration.PrivateProfile(false, false);
                    cbr.Open(inputFileName);
                }
                catch (Exception ex)
                {
                    // The error text combines the file name with the exception message so the user
                    // sees why the profile could not be read.
                    string msg = String.Format(Resources.cannotOpenMessage, inputFileName)
                        + "\n" + Resources.detailMessage + ex.Message;
                    MessageBox.Show(this, msg, Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                // With several sections the user picks one. The default section is listed first
                // under its localized name, and sections whose name ends in ".ENTRY" (in any case)
                // are hidden, because AppendEntry reads them as the entry list of the chosen
                // section.
                if (cbr.Count > 1)
                {
                    SelectDialog selectDialog = new SelectDialog();
                    foreach (string name in cbr.Keys)
                    {
                        if (name == "$$$Default$$$")
                        {
                            selectDialog.Insert(0, Resources.defaultSection);
                        }
                        else if (!name.ToUpper().EndsWith(".ENTRY"))
                        {
                            selectDialog.Add(name);
                        }
                    }
                    this.ResetWaitCursor();
                    if (selectDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        section = selectDialog.SelectedSection;
                        // The localized name shown in the dialog is mapped back to the internal
                        // section key, so the lookups below use the profile's own name.
                        if (section == Resources.defaultSection)
                        {
                            section = "$$$Default$$$";
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else if (cbr.Count == 1)
                {
                    // A single section is taken without asking, whatever its name.
                    section = cbr.Sections[0];
                }
                else
                {
                    // A profile with no sections loads nothing and keeps the current document.
                    return;
                }
                this.SetWaitCursor();
                // The current configuration is replaced only after a section has been chosen, so
                // cancelling the selection keeps the open document.
                this.Init();
                this.CreateNewConfig();

                // Every key of the chosen section becomes an environment variable with the same
                // name and value.
                foreach (string name in cbr[section])
                {
                    this.PelvitiaCobol.Runtime.EnvironmentSettings.Variables.Add(name, cbr[section][name]);
                }
                // The imported data has never been saved, so the document is marked dirty before
                // the tree is built; with auto-save on, this saves straight away.
                this.SetDirty(true);
                this.Setup(false);
                // The environment-variable table built by Setup is searched for the @CBR_ENTRYFILE
                // variable, and only when no entry settings node exists yet.
                if (this.entrySettingsNode == null)
                {
                    DataTable table = GetTable(this.environmentSettingsNode.FullPath);
                    this.AppendEntry(table, inputFileName, cbr, section);
                }
                // Likewise, the @ODBC_Inf variable is offered for import only while no SQL
                // settings node exists.
                if (this.sqlSettingsNode == null)
                {
                    DataTable table = GetTable(this.environmentSettingsNode.FullPath);
                    this.AppendOdbcInf(table, inputFileName);
                }
                this.FirstView();
                this.ResetWaitCursor();
            }
            else
            {
                this.OpenConfigFile(inputFileName, false);
            }
        }

        private void AppendEntry(DataTable table, string cbrFileName, Pelvitia.COBOL.Tools.Configuration.PrivateProfile profile, string selectedSection)
        {
            // Rows.Find uses the Key primary key; the table compares keys case-insensitively
            // unless its CaseSensitive flag was set.
            DataRow row = table.Rows.Find("@CBR_ENTRYFILE");
            if (row != null)
            {
                string msg = string.Format(Resources.importEntryFileMessage, cbrFileName);
                if (MessageBox.Show(this, msg, Resources.applicationTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation)
                    == DialogResult.OK)
                {
                    // Entry.cfgをEntrySettingds.settingに移行する
                    bool success = this.AddNewEntryInfoFromEntryFile(row["Value"].ToString());
                    // The variable is removed only when the import succeeds, so after a failure or
                    // a cancel the entry file path stays visible as a variable.
                    if (success /* ok */)
                    {
                        // 移行に成功したら
                        // 無条件で 変数CBR_ENTRYFILE を削除する
                        table.Rows.Remove(row);
                    }
                }
            }
            // For a chosen section "PROD" this looks for a "PROD.ENTRY" section. The default
            // section is skipped, so it never has an entry section merged.
            if (selectedSection != "$$$Default$$$" /* not default section? */
                && profile.ContainsKey(selectedSection + ".ENTRY"))
            {
                // さらに、指定されたセクションがentryセクションだったら
                Pelvitia.COBOL.Tools.Configuration.PrivateProfile entryProfile
                    = new Pelvitia.COBOL.Tools.Configuration.PrivateProfile(false, true);
                // cbrファイルから上書きで読み込みなおす
                entryProfile.Open(cbrFileName);
                string entrySection = selectedSection + ".ENTRY";
                // The first step may already have created the entry node from the entry file. In
                // that case the section's keys are merged into that table instead of building a
                // new one.
                if (this.entrySettingsNode == null)
                {
                    this.CreateEntrySettingsNode(this.PelvitiaCobol.Runtime.EntrySettings);
                    DataTable entrySettingsTable = this.CreateTable(this.entrySettingsNode.FullPath);
                    // Case-sensitive before any rows are added, so entry names that differ only in
                    // case stay as separate keys.
                    entrySettingsTable.CaseSensitive = true;
                    this.SetTableSchema(entrySettingsTable, EntryElement);
                    EntryKeyValueElementCollection collection
                        = new EntryKeyValueElementCollection();
                    foreach (string key in entryProfile[entrySection])
                    {
                        collection.Add(key, entryProfile[entrySection][key]);
                    }
                    this.FillTable(entrySettingsTable, collection);
                }
                else
                {
                    DataTable entrySettingsTable = GetTable(this.entrySettingsNode.FullPath);
                    foreach (string key in entryProfile[entrySection])
                    {
                        // An existing key has its value overwritten by the profile's value; a new
                        // key is appended as a new row.
                        DataRow sRow = entrySettingsTable.Rows.Find(key);
                        if (sRow != null)
                        {
                            sRow["Value"] = entryProfile[entrySection][key];
                        }
                        else
                        {
                            entrySettingsTable.Rows.Add(new object[] { key, entryProfile[entrySection][key] });
                        }
                    }
                }
            }
        }

        private void AppendOdbcInf(DataTable table, string cbrFileName)
        {
            // Same pattern as the entry import: the @ODBC_Inf variable holds the path of the file
            // to import into the SQL settings.
            DataRow row = table.Rows.Find("@ODBC_Inf");
            if (row != null)
            {
                string msg = string.Format(Resources.importOdbcMessage, cbrFileName);
                if (MessageBox.Show(this, msg, Resources.applicationTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation)
                    == DialogResult.OK)
                {
                    // The stored path is passed as written; a relative path makes the called
                    // method ask the user for the real file.
                    bool success = this.AddNewSqlInfoFromOdbcInfFile(row["Value"].ToString());
                    if (success /* ok */)
                    {
                        // 移行に成功したら
                        // 無条件で 変数@ODBC_Inf を削除する
                        table.Rows.Remove(row);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the entry settings node and its empty case-sensitive table the first time, then
        /// selects that node and starts a new row in it.
        /// </summary>
        private void AddNewEntryInfo()
        {
            if (this.entrySettingsNode == null)
            {
                this.SetWaitCursor();
                this.CreateEntrySettingsNode(this.PelvitiaCobol.Runtime.EntrySettings);
                DataTable entrySettingsTable = this.CreateTable(this.entrySettingsNode.FullPath);
                entrySettingsTable.CaseSensitive = true;
                this.SetTableSchema(entrySettingsTable, EntryElement);
                // The configuration is updated only when the node is newly made, before AddNew
                // works on it.
                this.UpdateConfig();
                this.ResetWaitCursor();
            }
            // The node must be selected first so that AddNew adds the row to the entry table and
            // not to whatever node was shown before.
            this.treeView1.SelectedNode = this.entrySettingsNode;
            this.AddNew();
            this.SetDirty(true);
        }

        /// <summary>
        /// Imports an entry file into the entry settings section and rebuilds the entry node and
        /// table from it. Returns true only when both the conversion and the table build succeed;
        /// any failure shows a message and returns false.
        /// </summary>
        private bool AddNewEntryInfoFromEntryFile(string fileName)
        {
            // A relative path is not resolved against any folder. The user is warned and asked to
            // locate the file, with the dialog starting at the stored name, and cancelling returns
            // false.
            if (!Path.IsPathRooted(fileName))
            {
                MessageBox.Show(this, Resources.entryFileRelativePathMessage, Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                OpenFileDialog of = new OpenFileDialog();
                of.FileName = fileName;
                of.Filter = Resources.entFileFilter + "|" + Resources.allFileFilter;
                if (of.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }
                fileName = of.FileName;
            }
            this.SetWaitCursor();
            EntrySettingsSection entrySettings = null;
            try
            {
                entrySettings = this.PelvitiaCobol.Runtime.EntrySettings;
                // The conversion writes straight into the live EntrySettings section, so entries
                // read before a failure may already be in it.
                Utilities.EntryFileToEntrySettings(fileName, entrySettings);
            }
            catch (Exception ex)
            {
                // The wait cursor is reset before the message box so the user does not see a busy
                // cursor while reading it.
                this.ResetWaitCursor();
                string msg = string.Format("{0}\n{1}{2}",
                                           Resources.entryFileCannotImportMessage,
                                           Resources.detailMessage,
                                           ex.Message);
                MessageBox.Show(this, msg, Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            try
            {
                // The node and table are rebuilt from the section's Entries after the conversion,
                // so the table shows the imported entries.
                this.CreateEntrySettingsNode(this.PelvitiaCobol.Runtime.EntrySettings);
                DataTable entrySettingsTable = this.CreateTable(this.entrySettingsNode.FullPath);
                entrySettingsTable.CaseSensitive = true;
                this.SetTableSchema(entrySettingsTable, EntryElement);
                // A duplicate key in the imported entries makes Rows.Add throw, which is handled
                // by the catch below.
                this.FillTable(entrySettingsTable, entrySettings.Entries);
                this.treeView1.SelectedNode = this.entrySettingsNode;
                this.UpdateConfig();
                this.ResetWaitCursor();
            }
            catch
            {
                // A partly built entry node is removed so the tree does not keep a node whose
                // table is incomplete.
                if (this.entrySettingsNode != null)
                {
                    this.RemoveEntryInfo();
                }
                this.ResetWaitCursor();
                string msg = Resources.wrongEntryInfoMessage;
                MessageBox.Show(this, msg, Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a server with the usual selection and label-edit behaviour; a null name gets a
        /// generated default name.
        /// </summary>
        private void AddNewSqlInfo(string serverName)
        {
            this.AddNewSqlInfo(serverName, false);
        }

        /// <summary>
        /// Makes sure the full SQL settings tree exists, then adds one server. Each missing
        /// container node (server list, connection scope, connection pooling when enabled, default
        /// info) is created with a table filled from its template. When onDataGridView is true the
        /// grid is being edited directly, so the configuration update and node selection are
        /// skipped.
        /// </summary>
        private void AddNewSqlInfo(string serverName, bool onDataGridView)
        {
            this.SetWaitCursor();
            DataTable sqlServerListTable = null;
            if (this.sqlSettingsNode == null)
            {
                this.CreateSqlSettingsNode(this.PelvitiaCobol.Runtime.SqlSettings);
            }
            if (this.sqlServerListNode == null)
            {
                this.CreateSqlServerListNode(this.PelvitiaCobol.Runtime.SqlSettings.ServerList);
                sqlServerListTable = this.CreateTable(this.sqlServerListNode.FullPath);
                this.SetTableSchema(sqlServerListTable, ServerElement);
            }
            if (serverName == null)
            {
                // GetDefaultKeyName gets the server-list table and node so it can produce a name
                // that is not already a key there.
                serverName = GetDefaultKeyName(GetTable(this.sqlServerListNode.FullPath), this.sqlServerListNode);
            }
            TreeNode addedNode = null;
            // An existing server name adds no row and no child node. The other containers are
            // still checked and the document is still marked dirty.
            if (!GetTable(this.sqlServerListNode.FullPath).Rows.Contains(serverName))
            {
                // The new server row uses "adonet" as its type and repeats the name as its
                // description; Type is required by the schema.
                GetTable(this.sqlServerListNode.FullPath).Rows.Add(new object[] { serverName, "adonet", serverName });
                addedNode = this.CreateSqlServerElementNode(serverName);
                KeyValueConfigurationCollection sCollection = new KeyValueConfigurationCollection();
                // Each server gets its own child table of key/value pairs. FillDefaults sets every
                // template key to its starting value, such as "0" for a "#NUMBER" entry with no
                // default given.
                this.FillDefaults(SqlServerElementDefaultTemplate, sCollection);
                sqlServerListTable = this.CreateTable(addedNode.FullPath);
                this.SetTableSchema(sqlServerListTable, KeyValueElement);
                this.FillTable(sqlServerListTable, sCollection, true);
            }
            if (this.sqlConnectionScopeNode == null)
            {
                this.CreateSqlConnectionScopeNode(this.PelvitiaCobol.Runtime.SqlSettings.ConnectionScope);
                KeyValueConfigurationCollection sCollection = new KeyValueConfigurationCollection();
                this.FillDefaults(SqlConnectionScopeTemplate, sCollection);
                sqlServerListTable = this.CreateTable(this.sqlConnectionScopeNode.FullPath);
                this.SetTableSchema(sqlServerListTable, KeyValueElement);
                this.FillTable(sqlServerListTable, sCollection, true);
            }
            // The connection pooling node is created only when pooling is enabled on the form,
            // even for the first server.
            if (this.connectionPoolingEnabled && (this.sqlConnectionPoolingNode == null))
            {
                this.CreateSqlConnectionPoolingNode(this.PelvitiaCobol.Runtime.SqlSettings.ConnectionPooling);
                KeyValueConfigurationCollection sCollection = new KeyValueConfigurationCollection();
                this.FillDefaults(SqlConnectionPoolingTemplate, sCollection);
                sqlServerListTable = this.CreateTable(this.sqlConnectionPoolingNode.FullPath);
                this.SetTableSchema(sqlServerListTable, KeyValueElement);
                this.FillTable(sqlServerListTable, sCollection, true);
            }
            if (this.sqlDefaultInfNode == null)
            {
                this.CreateSqlDefaultInfNode(this.PelvitiaCobol.Runtime.SqlSettings.SqlDefaultInf);
                KeyValueConfigurationCollection sCollection = new KeyValueConfigurationCollection();
                this.FillDefaults(SqlDefaultInfTemplate, sCollection);
                // The default info table is created only once, so @SQL_SERVER is set to the first
                // server added. The template must define @SQL_SERVER, since the indexer returns
                // null for a missing key.
                sCollection["@SQL_SERVER"].Value = serverName;
                sqlServerListTable = this.CreateTable(this.sqlDefaultInfNode.FullPath);
                this.SetTableSchema(sqlServerListTable, KeyValueElement);
                this.FillTable(sqlServerListTable, sCollection, true);
            }
            // In grid mode the configuration is not updated here; the grid edit is left to handle
            // that.
            if (!onDataGridView)
            {
                this.UpdateConfig();
            }
            this.SetDirty(true);
            this.ResetWaitCursor();
            // The new node is selected and put into label editing so the user can rename it at
            // once. This happens only outside grid mode and only when a server was actually added.
            if (!onDataGridView && (addedNode != null))
            {
                this.treeView1.SelectedNode = addedNode;
                addedNode.BeginEdit();
            }
        }

        /// <summary>
        /// Adds an SQL option with selection and label editing; a null name gets a generated
        /// default name.
        /// </summary>
        private void AddNewSqlOptionInfo(string optionName)
        {
            this.AddNewSqlOptionInfo(optionName, false);
        }

        /// <summary>
        /// Creates the option list node and table if needed, then adds one option row and a child
        /// key/value table filled from the option template. An existing name adds nothing, but the
        /// document is still marked dirty.
        /// </summary>
        private void AddNewSqlOptionInfo(string optionName, bool onDataGridView)
        {
            this.SetWaitCursor();
            DataTable sqlOptionInfTable = null;
            if (this.sqlOptionInfNode == null)
            {
                this.CreateSqlOptionInfNode(this.PelvitiaCobol.Runtime.SqlSettings.SqlOptionInf);
                sqlOptionInfTable = this.CreateTable(this.sqlOptionInfNode.FullPath);
                this.SetTableSchema(sqlOptionInfTable, OptionElement);
            }
            if (optionName == null)
            {
                optionName = GetDefaultKeyName(GetTable(this.sqlOptionInfNode.FullPath), this.sqlOptionInfNode);
            }
            TreeNode addedNode = null;
            if (!GetTable(this.sqlOptionInfNode.FullPath).Rows.Contains(optionName))
            {
                // The option name is used as both key and description, matching the two-column
                // option schema.
                GetTable(this.sqlOptionInfNode.FullPath).Rows.Add(new object[] { optionName, optionName });
                addedNode = this.CreateSqlOptionElementNode(optionName);
                KeyValueConfigurationCollection sCollection = new KeyValueConfigurationCollection();
                this.FillDefaults(SqlOptionElementDefaultTemplate, sCollection);
                sqlOptionInfTable = this.CreateTable(addedNode.FullPath);
                this.SetTableSchema(sqlOptionInfTable, KeyValueElement);
                this.FillTable(sqlOptionInfTable, sCollection, true);
            }
            if (!onDataGridView)
            {
                this.UpdateConfig();
            }
            this.SetDirty(true);
            this.ResetWaitCursor();
            // As with servers, selection and label editing happen only outside grid mode and only
            // for a new node.
            if (!onDataGridView && (addedNode != null))
            {
                this.treeView1.SelectedNode = addedNode;
                addedNode.BeginEdit();
            }
        }

        /// <summary>
        /// Adds every template key that the collection lacks; keys already present keep their
        /// values. Either argument null makes this a no-op. The starting value depends on the
        /// template's kind, which is the first comma-separated item of the template value.
        /// </summary>
        private void FillDefaults(KeyValueConfigurationCollection template, KeyValueConfigurationCollection collection)
        {
            if ((template == null) || (collection == null))
            {
                return;
            }
            foreach (string key in template.AllKeys)
            {
                if (collection[key] == null)
                {
                    string kind = this.GetTemplateValueKind(template[key]);
                    // These kinds all start empty. With no template value, kind is null and the
                    // key is added with an empty string.
                    if ((kind == null) || (kind == "#DSN") || (kind == "#SERVER") || (kind == "#SQLOPT")
                        || (kind == String.Empty) || (kind == "*") || (kind == "-") || (kind == "..."))
                    {
                        collection.Add(key, String.Empty);
                    }
                    else if (kind == "#NUMBER")
                    {
                        // For a template value of "#NUMBER,30" the second item "30" becomes the
                        // starting value; a bare "#NUMBER" starts at "0".
                        string[] v = template[key].Value.Split(',');
                        if (v.Length > 1)
                        {
                            collection.Add(key, v[1]);
                        }
                        else
                        {
                            collection.Add(key, "0");
                        }
                    }
                    else
                    {
                        // Any other kind is a literal. Since kind is already the first comma item,
                        // a template value of "ON,OFF" gives kind "ON", and "ON" is stored.
                        string[] values = kind.Split(',');
                        for (int j = 0; j < values.Length; j++)
                        {
                            string value = values[j];
                            collection.Add(key, value);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the part of the template value before the first comma, for example "#NUMBER"
        /// from "#NUMBER,30". A value with no comma is returned whole, and a null value is returned
        /// as null.
        /// </summary>
        private string GetTemplateValueKind(KeyValueConfigurationElement template)
        {
            string value = template.Value;
            if (value != null)
            {
                value = value.Split(',')[0];
            }
            return value;
        }

        /// <summary>
        /// Imports an ODBC information file into the live SQL settings, then builds every SQL node
        /// and table from the result. Returns true only if both the conversion and the build
        /// succeed.
        /// </summary>
        private bool AddNewSqlInfoFromOdbcInfFile(string fileName)
        {
            // A relative path is handled as in the entry import: the user is warned and asked to
            // pick the file, and cancelling returns false.
            if (!Path.IsPathRooted(fileName))
            {
                MessageBox.Show(this, Resources.odbcInfRelativePathMessage, Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                OpenFileDialog of = new OpenFileDialog();
                of.FileName = fileName;
                of.Filter = Resources.infFileFilter + "|" + Resources.allFileFilter;
                if (of.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }
                fileName = of.FileName;
            }
            this.SetWaitCursor();
            SqlSettingsSectionGroup sqlSettingsSection = this.PelvitiaCobol.Runtime.SqlSettings;
            try
            {
                // The conversion writes into the same SqlSettings object the tree nodes are built
                // from below.
                Utilities.OdbcInfToSqlSettings(fileName, sqlSettingsSection);
            }
            catch (Exception ex)
            {
                this.ResetWaitCursor();
                string msg = string.Format("{0}\n{1}{2}",
                                           Resources.odbcInfCannotImportMessage,
                                           Resources.detailMessage,
                                           ex.Message);
                MessageBox.Show(this, msg, Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }


            // The SQL settings node is created before the try, so a failure below finds it and
            // removes all SQL information through RemoveSqlInfo.
            if (this.sqlSettingsNode == null)
            {
                this.CreateSqlSettingsNode(this.PelvitiaCobol.Runtime.SqlSettings);
            }
            try
            {
                DataTable sqlServerListTable = null;
                if (this.sqlServerListNode == null)
                {
                    this.CreateSqlServerListNode(this.PelvitiaCobol.Runtime.SqlSettings.ServerList);
                }
                sqlServerListTable = this.CreateTable(this.sqlServerListNode.FullPath);
                this.SetTableSchema(sqlServerListTable, ServerElement);

                // An import with no servers still gets an empty server table, so the node can hold
                // servers added later.
                if (sqlSettingsSection.ServerList.Servers.Count > 0)
                {
                    this.FillTable(sqlServerListTable, sqlSettingsSection.ServerList.Servers);
                }

                if (this.sqlConnectionScopeNode == null)
                {
                    this.CreateSqlConnectionScopeNode(this.PelvitiaCobol.Runtime.SqlSettings.ConnectionScope);
                }
                bool initialized = false;
                // An empty connection scope is filled from the template first, so the table always
                // starts with the template keys.
                if (sqlSettingsSection.ConnectionScope.Informations.Count == 0)
                {
                    this.FillDefaults(SqlConnectionScopeTemplate, sqlSettingsSection.ConnectionScope.Informations);
                    initialized = true;
                }
                sqlServerListTable = this.CreateTable(this.sqlConnectionScopeNode.FullPath);
                this.SetTableSchema(sqlServerListTable, KeyValueElement);
                this.FillTable(sqlServerListTable, sqlSettingsSection.ConnectionScope.Informations, initialized);

                // Connection pooling is shown when the file supplied pooling values or pooling is
                // enabled on the form; otherwise no pooling node is made.
                if ((sqlSettingsSection.ConnectionPooling.Informations.Count > 0) || this.connectionPoolingEnabled)
                {
                    if (this.sqlConnectionPoolingNode == null)
                    {
                        this.CreateSqlConnectionPoolingNode(this.PelvitiaCobol.Runtime.SqlSettings.ConnectionPooling);
                    }
                    sqlServerListTable = this.CreateTable(this.sqlConnectionPoolingNode.FullPath);
                    this.SetTableSchema(sqlServerListTable, KeyValueElement);
                    this.FillTable(sqlServerListTable, sqlSettingsSection.ConnectionPooling.Informations);
                }
                if (this.sqlDefaultInfNode == null)
                {
                    this.CreateSqlDefaultInfNode(this.PelvitiaCobol.Runtime.SqlSettings.SqlDefaultInf);
                }
                initialized = false;
                // An empty default-info section gets template defaults here. Unlike AddNewSqlInfo,
                // @SQL_SERVER is not set to a server name.
                if (sqlSettingsSection.SqlDefaultInf.Informations.Count == 0)
                {
                    this.FillDefaults(SqlDefaultInfTemplate, sqlSettingsSection.SqlDefaultInf.Informations);
                    initialized = true;
                }
                sqlServerListTable = this.CreateTable(this.sqlDefaultInfNode.FullPath);
                this.SetTableSchema(sqlServerListTable, KeyValueElement);
                this.FillTable(sqlServerListTable, sqlSettingsSection.SqlDefaultInf.Informations, initialized);

                // Each imported server gets its own child node and key/value table built from that
                // server's own informations.
                foreach (SqlServerElement ele in sqlSettingsSection.ServerList.Servers)
                {
                    TreeNode addedNode = this.CreateSqlServerElementNode(ele.Name);
                    sqlServerListTable = this.CreateTable(addedNode.FullPath);
                    this.SetTableSchema(sqlServerListTable, KeyValueElement);
                    this.FillTable(sqlServerListTable, ele.Informations);
                }

                // The SQL settings node is selected once the whole tree is built, so the user sees
                // the imported settings.
                this.treeView1.SelectedNode = this.sqlSettingsNode;
                this.UpdateConfig();
                this.ResetWaitCursor();
            }
            catch
            {
                if (this.sqlSettingsNode != null)
                {
                    this.RemoveSqlInfo(null);
                }
                this.ResetWaitCursor();
                string msg = Resources.wrongOdbcInfMessage;
                MessageBox.Show(this, msg, Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// CBRファイルを選択してインポートするメソッドです。
        /// </summary>
        private void Import()
        {
            // A true result from Confirm cancels the import before any file is chosen.
            if (this.Confirm())
            {
                return;
            }
            OpenFileDialog of = new OpenFileDialog();
            of.Filter = Resources.cbrFileFilter + "|" + Resources.allFileFilter;
            if (of.ShowDialog(this) == DialogResult.OK)
            {
                this.SetWaitCursor();
                // The wait cursor wraps the whole import of the chosen .cbr file, and cancelling
                // the dialog changes nothing.
                this.Import(of.FileName);
                this.ResetWaitCursor();
            }
        }

        #endregion other methods
    }
}
