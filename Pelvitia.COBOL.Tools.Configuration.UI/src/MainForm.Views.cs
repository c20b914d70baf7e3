/*
 * Connects a tree of configuration sections to a data grid and keeps the menus in step with the
 * selection. Selecting a tree node unbinds the grid, picks a column layout for that node kind and
 * binds the grid to the table found for the node's full path. Each layout is built on first use,
 * cached in a field and re-added on later selections; all SQL server child nodes share one cached
 * column pair, and so do all SQL option child nodes. The templates on those shared pairs are
 * reassigned on each selection. UpdateMenuStatus first disables main-menu and grid context items
 * and empties the tree context menu, then re-enables and adds items for the selected node kind.
 * The remaining handlers forward menu clicks, accept dropped files, switch between the edit and
 * XML preview tabs, and fill default values into new grid rows.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Configuration;
using Pelvitia.COBOL.Tools.Configuration;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    /// <summary>
    /// MainForm class
    /// </summary>
    internal partial class MainForm : Form, IHtmlHelpOwner
    {
        #region EventHandler

        #region treeView1

        /// <summary>
        /// AfterSelectイベントハンドラ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">TreeViewイベント</param>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The old explanation and the old binding are dropped first, so the column swap below
            // never runs against the previous node's table.
            simpleExplanation.Clear();
            dataGridView1.DataSource = null;
            dataGridView1.DataMember = null;

            // A grid layout is set up only when a table exists for the node's full path. Other
            // nodes, such as pure grouping nodes, get an empty grid because their columns are
            // cleared.
            if (ContainsTable(e.Node.FullPath))
            {
                if (e.Node == appSettingsNode)
                {
                    AppSettingsGridSetup();
                }
                else if (e.Node == connectionStringsNode)
                {
                    ConnectionStringsSettingsGridSetup();
                }
                else if (e.Node == sqlServerListNode)
                {
                    SqlServerListGridSetup();
                }
                else if (e.Node == environmentSettingsNode)
                {
                    EnvironmentSettingsGridSetup();
                }
                else if (e.Node == entrySettingsNode)
                {
                    EntrySettingsGridSetup();
                }
                else if (e.Node == sqlDefaultInfNode ||
                         e.Node == sqlConnectionScopeNode ||
                         e.Node == sqlConnectionPoolingNode ||
                         ((sqlServerListNode != null) && (e.Node.Parent == sqlServerListNode)) ||
                         ((sqlOptionInfNode != null) && (e.Node.Parent == sqlOptionInfNode)))
                {
                    // The server list node itself is matched by an earlier branch, so only its
                    // children reach here. The option node itself fails its Parent test and falls
                    // to the next branch. The null checks matter: top-level nodes have a null
                    // Parent, so without them a top-level node would match whenever one of these
                    // fields is null.
                    SqlInformationsGridSetup(e.Node);
                }
                else if (e.Node == sqlOptionInfNode)
                {
                    SqlOptionInfGridSetup();
                }
                else
                {
                    // Any other node that has a table gets columns generated from the table schema
                    // instead of a cached layout.
                    dataGridView1.AutoGenerateColumns = true;
                }

                // Binding happens after the columns are in place, so each bound column's
                // DataPropertyName finds its data column when rows are produced.
                dataGridView1.DataSource = GetTable(e.Node.FullPath);
            }
            else
            {
                dataGridView1.Columns.Clear();
            }
            dataGridView1.Refresh();
            UpdateStatusBarText();
        }

        /// <summary>
        /// キーおよび値カラムを設定
        /// </summary>
        /// <param name="keyName">キーの名称</param>
        /// <param name="valueName">値の名称</param>
        /// <returns>キーおよび値カラム</returns>
        private DataGridViewColumn[] GetKeyValueGridColumns(string keyName, string valueName)
        {
            // Returns a new pair of editor columns bound to the "Key" and "Value" data columns,
            // with caller-supplied header names. Each call creates new instances, so callers cache
            // the result. Callers may also replace the cell template and set the default templates
            // afterwards.
            DataGridViewColumn[] columns = new DataGridViewColumn[] { 
                new DataGridViewEnvironmentEditorColumn(), 
                new DataGridViewEnvironmentEditorColumn() };

            columns[0].Name = keyName;
            columns[0].DataPropertyName = "Key";
            columns[0].SortMode = DataGridViewColumnSortMode.Automatic;

            columns[1].Name = valueName;
            columns[1].DataPropertyName = "Value";
            columns[1].SortMode = DataGridViewColumnSortMode.Automatic;

            return columns;
        }

        /// <summary>
        /// SQLの設定情報の表示情報を設定する。
        /// </summary>
        /// <param name="node">TreeNode</param>
        private void SqlInformationsGridSetup(TreeNode node)
        {
            // The layout is chosen by which node was selected. Each fixed SQL node has its own
            // cached pair, built on first selection with one template used for both key and value.
            dataGridView1.AutoGenerateColumns = false;
            DataGridViewColumn[] columns = null;

            if (node == sqlDefaultInfNode)
            {
                if (sqlDefaultInfColumns == null)
                {
                    sqlDefaultInfColumns = GetSqlInformationGridColumns(SqlDefaultInfTemplate, SqlDefaultInfTemplate);
                }

                columns = sqlDefaultInfColumns;
            }
            else if (node == sqlConnectionPoolingNode)
            {
                if (sqlConnectionPoolingColumns == null)
                {
                    sqlConnectionPoolingColumns = GetSqlInformationGridColumns(SqlConnectionPoolingTemplate, SqlConnectionPoolingTemplate);
                }

                columns = sqlConnectionPoolingColumns;
            }
            else if (node == sqlConnectionScopeNode)
            {
                if (sqlConnectionScopeColumns == null)
                {
                    sqlConnectionScopeColumns = GetSqlInformationGridColumns(SqlConnectionScopeTemplate, SqlConnectionScopeTemplate);
                }

                columns = sqlConnectionScopeColumns;
            }
            else if ((sqlServerListNode != null) && (node.Parent == sqlServerListNode))
            {
                // This one cached pair serves every server child node. Its ExtendedTemplate
                // therefore has to be reassigned on every selection to match the selected server's
                // type.
                if (sqlServerInformationColumns == null)
                {
                    sqlServerInformationColumns = GetSqlInformationGridColumns(SqlServerElementDefaultTemplate, SqlServerElementDefaultTemplate);
                }
                columns = sqlServerInformationColumns;

                // The server's row is found by looking up the child node's text as a primary key
                // in the server list table. Rows.Find needs the table to have a primary key.
                DataTable table = GetTable(sqlServerListNode.FullPath);
                if (table != null)
                {
                    DataGridViewEnvironmentEditorColumn keyEditorColumn = (DataGridViewEnvironmentEditorColumn)columns[0];
                    DataGridViewEnvironmentEditorColumn valueEditorColumn = (DataGridViewEnvironmentEditorColumn)columns[1];
                    // When the table or the row is not found, the extended templates keep whatever
                    // the previous selection set.
                    DataRow result = table.Rows.Find(node.Text);
                    if (result != null)
                    {
                        string typeName = result["Type"].ToString();
                        // Only a Type equal to "adonet", ignoring case, selects the ADO.NET
                        // template. Any other value, including "odbc" or an empty string, selects
                        // the ODBC template.
                        if (string.Compare(typeName, "adonet", true) == 0)   // case-insensitive
                        {
                            keyEditorColumn.ExtendedTemplate = SqlServerElementAdoNetTemplate;
                            valueEditorColumn.ExtendedTemplate = SqlServerElementAdoNetTemplate;
                        }
                        else
                        {
                            keyEditorColumn.ExtendedTemplate = SqlServerElementOdbcTemplate;
                            valueEditorColumn.ExtendedTemplate = SqlServerElementOdbcTemplate;
                        }
                    }
                }
            }
            else if ((sqlOptionInfNode != null) && (node.Parent == sqlOptionInfNode))
            {
                if (sqlOptionInformationColumns == null)
                {
                    sqlOptionInformationColumns = GetSqlInformationGridColumns(SqlOptionElementDefaultTemplate,
                                                                               SqlOptionElementDefaultTemplate);
                }

                columns = sqlOptionInformationColumns;

                // Option child nodes share one cached pair and always use the ODBC option
                // template, whatever the option is.
                DataGridViewEnvironmentEditorColumn keyEditorColumn = (DataGridViewEnvironmentEditorColumn)columns[0];
                DataGridViewEnvironmentEditorColumn valueEditorColumn = (DataGridViewEnvironmentEditorColumn)columns[1];
                keyEditorColumn.ExtendedTemplate = SqlOptionElementOdbcTemplate;
                valueEditorColumn.ExtendedTemplate = SqlOptionElementOdbcTemplate;
            }

            // A DataGridViewColumn can belong to only one grid. Clearing first detaches the
            // previously shown cached columns, so the cached instances can be added again without
            // an exception.
            dataGridView1.Columns.Clear();
            dataGridView1.Columns.AddRange(columns);
            dataGridView1.AllowUserToAddRows = true;
        }

        /// <summary>
        /// SQL情報用のカラムを生成する。
        /// </summary>
        /// <param name="keyTemplate">キー名に設定するデフォルト名</param>
        /// <param name="valueTemplate">値に設定するデフォルト値</param>
        /// <returns>生成したカラム配列</returns>
        private DataGridViewColumn[] GetSqlInformationGridColumns(KeyValueConfigurationCollection keyTemplate,
                                                                  KeyValueConfigurationCollection valueTemplate)
        {
            // Builds on the plain key/value pair in two ways. The key column gets a cell that uses
            // the Keys editor style, and both columns are made non-sortable, unlike the Automatic
            // sort of the base pair. Every caller in this form passes the same collection for both
            // templates.
            DataGridViewColumn[] columns = null;
            columns = GetKeyValueGridColumns(
                Properties.Resources.sqlKeyColumnHeader,
                Properties.Resources.sqlValueColumnHeader);
            DataGridViewEnvironmentEditorColumn keyEditorColumn = (DataGridViewEnvironmentEditorColumn)columns[0];
            DataGridViewEnvironmentEditorColumn valueEditorColumn = (DataGridViewEnvironmentEditorColumn)columns[1];

            DataGridViewEnvironmentEditorCell keyCell = new DataGridViewEnvironmentEditorCell();
            keyCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.Keys;
            keyEditorColumn.CellTemplate = keyCell;

            keyEditorColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            valueEditorColumn.SortMode = DataGridViewColumnSortMode.NotSortable;

            keyEditorColumn.DefaultTemplate = keyTemplate;
            valueEditorColumn.DefaultTemplate = valueTemplate;

            return columns;
        }

        /// <summary>
        /// 環境設定を編集するグリッドの表示情報を設定する。
        /// </summary>
        private void EnvironmentSettingsGridSetup()
        {
            // Built once and then reused. Keys are edited with the Keys editor style, and both
            // columns draw defaults from the same environment template. Sorting stays Automatic,
            // unlike the SQL layouts.
            dataGridView1.AutoGenerateColumns = false;

            if (environmentSettingsGridColumns == null)
            {
                DataGridViewColumn[] columns = GetKeyValueGridColumns(
                    Properties.Resources.environmentKeyColumnHeader,
                    Properties.Resources.environmentVlueColumnHeader);
                DataGridViewEnvironmentEditorColumn keyEditorColumn = (DataGridViewEnvironmentEditorColumn)columns[0];
                DataGridViewEnvironmentEditorColumn valueEditorColumn = (DataGridViewEnvironmentEditorColumn)columns[1];

                DataGridViewEnvironmentEditorCell keyCell = new DataGridViewEnvironmentEditorCell();
                keyCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.Keys;
                keyEditorColumn.CellTemplate = keyCell;

                keyEditorColumn.DefaultTemplate = EnvironmetSettingsTemplate;
                valueEditorColumn.DefaultTemplate = EnvironmetSettingsTemplate;

                environmentSettingsGridColumns = columns;
            }
            dataGridView1.Columns.Clear();
            dataGridView1.Columns.AddRange(environmentSettingsGridColumns);
            dataGridView1.AllowUserToAddRows = true;
        }

        /// <summary>
        /// エントリー設定を編集するグリッドの表示情報を設定する。
        /// </summary>
        private void EntrySettingsGridSetup()
        {
            dataGridView1.AutoGenerateColumns = false;

            if (entrySettingsGridColumns == null)
            {
                // The key is a plain text column. Only the value column uses the environment
                // editor.
                DataGridViewColumn[] columns = new DataGridViewColumn[] {
					new DataGridViewTextBoxColumn(),
                    new DataGridViewEnvironmentEditorColumn()
                };

                columns[0].Name = Properties.Resources.entryKeyColumnHeader;
                columns[0].DataPropertyName = "Key";
                columns[0].SortMode = DataGridViewColumnSortMode.Automatic;

                columns[1].Name = Properties.Resources.entryValueColumnHeader;
                columns[1].DataPropertyName = "Value";
                columns[1].SortMode = DataGridViewColumnSortMode.Automatic;

                DataGridViewEnvironmentEditorCell valueCell = new DataGridViewEnvironmentEditorCell();
                // The value editor uses assembly selection. Dialog filters separate their entries
                // with '|', so the join puts the all-files entry after the DLL entry.
                valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.AssemblySelection;
                valueCell.OpenFileFilter = Properties.Resources.dllFileFilter + "|" +
                                          Properties.Resources.allFileFilter;
                columns[1].CellTemplate = valueCell;

                entrySettingsGridColumns = columns;
            }
            dataGridView1.Columns.Clear();
            dataGridView1.Columns.AddRange(entrySettingsGridColumns);
            dataGridView1.AllowUserToAddRows = true;
        }

        /// <summary>
        /// SQLサーバーリストを編集するグリッドの表示情報を設定する。
        /// </summary>
        private void SqlServerListGridSetup()
        {
            dataGridView1.AutoGenerateColumns = false;

            if (sqlServerListGridColumns == null)
            {
                // Three columns: name, a combo box for the connection type, and a description.
                DataGridViewColumn[] columns = new DataGridViewColumn[] { 
                    new DataGridViewTextBoxColumn(),
                    new DataGridViewComboBoxColumn(), 
                    new DataGridViewTextBoxColumn() };

                columns[0].Name = Properties.Resources.sqlServerListNameColumnHeader;
                columns[0].DataPropertyName = "Name";
                columns[0].SortMode = DataGridViewColumnSortMode.Automatic;

                columns[1].Name = Properties.Resources.sqlServerListTypeColumnHeader;
                columns[1].DataPropertyName = "Type";
                columns[1].SortMode = DataGridViewColumnSortMode.Automatic;

                columns[2].Name = Properties.Resources.sqlServerListDescriptionColumnHeader;
                columns[2].DataPropertyName = "Description";
                columns[2].SortMode = DataGridViewColumnSortMode.Automatic;

                ((DataGridViewComboBoxColumn)columns[1]).Items.Add("adonet");
                ((DataGridViewComboBoxColumn)columns[1]).Items.Add("odbc");

                sqlServerListGridColumns = columns;
            }
            dataGridView1.Columns.Clear();
            dataGridView1.Columns.AddRange(sqlServerListGridColumns);
            // The server list grid offers no new-row placeholder. Rows cannot be added here by
            // typing into an empty last row.
            dataGridView1.AllowUserToAddRows = false;
        }

        /// <summary>
        /// SQL OPTIONセクションを編集するグリッドの表示情報を設定する。
        /// </summary>
        private void SqlOptionInfGridSetup()
        {
            dataGridView1.AutoGenerateColumns = false;

            if (sqlOptionInfColumns == null)
            {
                // A read-only-style list of option names and descriptions, with no new-row
                // placeholder.
                DataGridViewColumn[] columns = new DataGridViewColumn[] { 
                    new DataGridViewTextBoxColumn(),
                    new DataGridViewTextBoxColumn() };

                columns[0].Name = Properties.Resources.sqlOptionInfNameColumnHeader;
                columns[0].DataPropertyName = "Name";
                columns[0].SortMode = DataGridViewColumnSortMode.Automatic;

                columns[1].Name = Properties.Resources.sqlOptionInfDescriptionColumnHeader;
                columns[1].DataPropertyName = "Description";
                columns[1].SortMode = DataGridViewColumnSortMode.Automatic;

                sqlOptionInfColumns = columns;
            }
            dataGridView1.Columns.Clear();
            dataGridView1.Columns.AddRange(sqlOptionInfColumns);
            dataGridView1.AllowUserToAddRows = false;
        }

        /// <summary>
        /// 接続文字列設定を編集するグリッドの表示情報を設定する。
        /// </summary>
        private void ConnectionStringsSettingsGridSetup()
        {
            dataGridView1.AutoGenerateColumns = false;

            if (connectionStringsSettingsGridColumns == null)
            {
                // Column 1 keeps its column's own default cell template. The cast below expects
                // that template to be a DataGridViewEnvironmentEditorCell, because it uses the
                // DataProvider style. Column 2 gets an explicit new cell for the ConnectionString
                // style.
                DataGridViewColumn[] columns = new DataGridViewColumn[] { 
                    new DataGridViewTextBoxColumn(),
                    new DataGridViewEnvironmentEditorColumn(), 
                    new DataGridViewEnvironmentEditorColumn() };

                columns[0].Name = Properties.Resources.connectionNameColumnHeader;
                columns[0].DataPropertyName = "Name";
                columns[0].SortMode = DataGridViewColumnSortMode.Automatic;

                columns[1].Name = Properties.Resources.providerNameColumnHeader;
                columns[1].DataPropertyName = "ProviderName";
                columns[1].SortMode = DataGridViewColumnSortMode.Automatic;

                columns[2].Name = Properties.Resources.connectionStringColumnHeader;
                columns[2].DataPropertyName = "ConnectionString";
                columns[2].SortMode = DataGridViewColumnSortMode.Automatic;
                columns[2].CellTemplate = new DataGridViewEnvironmentEditorCell();

                ((DataGridViewEnvironmentEditorCell)columns[1].CellTemplate).EditorStyle =
                    EnvironmentEditor.EnvironmentEditorStyle.DataProvider;
                ((DataGridViewEnvironmentEditorCell)columns[2].CellTemplate).EditorStyle =
                    EnvironmentEditor.EnvironmentEditorStyle.ConnectionString;

                // Cached so that later selections reuse the same columns and editor styles.
                connectionStringsSettingsGridColumns = columns;
            }
            dataGridView1.Columns.Clear();
            dataGridView1.Columns.AddRange(connectionStringsSettingsGridColumns);
            dataGridView1.AllowUserToAddRows = true;
        }

        /// <summary>
        /// 言語環境および運用環境の動作制御情報を編集するグリッドの表示情報を設定する。
        /// </summary>
        private void AppSettingsGridSetup()
        {
            // Same shape as the environment layout, with app-settings headers and the app-settings
            // template for both key and value defaults.
            dataGridView1.AutoGenerateColumns = false;

            if (appSettingsGridColumns == null)
            {
                DataGridViewColumn[] columns = GetKeyValueGridColumns(
                    Properties.Resources.keyColumnHeader,
                    Properties.Resources.valueColumnHeader);
                DataGridViewEnvironmentEditorColumn keyEditorColumn = (DataGridViewEnvironmentEditorColumn)columns[0];
                DataGridViewEnvironmentEditorColumn valueEditorColumn = (DataGridViewEnvironmentEditorColumn)columns[1];

                DataGridViewEnvironmentEditorCell keyCell = new DataGridViewEnvironmentEditorCell();
                keyCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.Keys;
                keyEditorColumn.CellTemplate = keyCell;

                keyEditorColumn.DefaultTemplate = AppSettingsTemplate;
                valueEditorColumn.DefaultTemplate = AppSettingsTemplate;

                appSettingsGridColumns = columns;
            }
            dataGridView1.Columns.Clear();
            dataGridView1.Columns.AddRange(appSettingsGridColumns);
            dataGridView1.AllowUserToAddRows = true;
        }

        #endregion treeView1

        #region MainForm

        /// <summary>
        /// TreeView上での右クリック処理
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">マウスイベント</param>
        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            // A right-click selects the node under the pointer, so the context menu and
            // AfterSelect act on that node. If the click lands on empty space, HitTest returns no
            // node and the selection stays as it was.
            if (e.Button == MouseButtons.Right)
            {
                TreeViewHitTestInfo info = treeView1.HitTest(e.X, e.Y);
                if (info.Node != null)
                {
                    this.treeView1.SelectedNode = info.Node;
                }
            }
        }

        /// <summary>
        /// ドロップ処理
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">ドラッグアンドドロップイベント</param>
        private void MainForm_DragDrop(object sender, DragEventArgs e)
        {
            // Only file drops are handled. When several files are dropped, only the first one is
            // opened.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                object data = e.Data.GetData(DataFormats.FileDrop);
                // The as-cast gives null if the payload is not a string array, and the drop is
                // then ignored.
                string[] array = data as string[];
                if (array != null)
                {
                    Open(array[0]);
                }
            }
        }

        /// <summary>
        /// ドラッグオーバー
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">ドラッグアンドドロップイベント</param>
        private void MainForm_DragOver(object sender, DragEventArgs e)
        {
            // While the form's window is disabled, drops are refused here so that DragDrop never
            // opens a file.
            if (!Win32Native.IsWindowEnabled(this.Handle))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Copy is the only effect offered, and only for file-drop data.
            e.Effect = DragDropEffects.Copy;
        }
        #endregion MainForm

        #region Menu
        /// <summary>
        /// 新規設定ファイル作成メニューが選択された時のイベントハンドラ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void newMenuItem_Click(object sender, EventArgs e)
        {
            New();
        }

        /// <summary>
        /// 設定ファイル読込メニューが選択された時のイベントハンドラ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void openMenuItem_Click(object sender, EventArgs e)
        {
            Open();
        }

        /// <summary>
        /// 設定ファイル保存メニューが選択された時のイベントハンドラ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void saveMenuItem_Click(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// 設定ファイル保存(名前を付けて保存)メニューが選択された時のイベントハンドラ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void saveAsMenuItem_Click(object sender, EventArgs e)
        {
            SaveAs();
        }

        /// <summary>
        /// 終了メニューが選択された時のイベントハンドラ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// cobol85.cbrファイル読込メニューが選択された時のイベントハンドラ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void importCbrFileMenuItem_Click(object sender, EventArgs e)
        {
            Import();
        }

        /// <summary>
        /// EntryInfo.cf38ファイル読込メニューが選択された時のイベントハンドラ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void importEntryInfoFileMenuItem_Click(object sender, EventArgs e)
        {
            ImportEntry();
        }

        /// <summary>
        /// FJUodbcInfo.cf38ファイル読込メニューが選択されたときのイベントハンドラ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void importOdbcInfoFileMenuItem_Click(object sender, EventArgs e)
        {
            ImportOdbc();
        }

        /// <summary>
        /// Event handler for the menu item that exports the entry information file
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event information</param>
        private void exportEntryInfoFileMenuItem_Click(object sender, EventArgs e)
        {
            ExportEntry();
        }

        /// <summary>
        /// Event handler for the menu item that exports the ODBC information file
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event information</param>
        private void exportOdbcInfoFileMenuItem_Click(object sender, EventArgs e)
        {
            ExportOdbc();
        }

        /// <summary>
        /// TabControlが切り替わる時の処理
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the data edit page and index 1 is the XML preview page. Menu checks and
            // the status bar follow the tab on every switch.
            int selectedIndex = tabControl1.SelectedIndex;

            UpdateViewMenuStatus(selectedIndex);
            UpdateStatusBarText();

            // TabPage切り替え時にXMLプレビューを選択
            if (selectedIndex == 1)
            {
                XmlPreview();
            }
        }

        private void XmlPreview()
        {
            // Each preview removes the previous temporary file before a new one is made, so only
            // one preview file is tracked at a time.
            if (previewfile != null)
            {
                DeletePreviewFile();
            }

            // A temporary copy of the loaded file is created from config.FilePath, so a
            // configuration file must already be loaded.
            previewfile = Utilities.CreateTempConfigFile(config.FilePath);

            // プレビューで表示するファイルをマップ化してUpdateConfigする。
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = previewfile;
            // The copy is opened as a mapped exe configuration, passed to UpdateConfig and saved.
            // The preview therefore reflects the in-memory edits without touching the real file.
            System.Configuration.Configuration cfg = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            UpdateConfig(cfg);
            cfg.Save();

            // An absolute path becomes a file URI, which the web browser control then loads.
            Uri url = new Uri(previewfile);
            webBrowser1.Url = url;
        }

        private void UpdateViewMenuStatus(int selectedIndex)
        {
            // The menu items and the toolbar buttons are kept in step. Any index other than 0 or 1
            // unchecks all four.
            dataEditViewMenuItem.Checked = selectedIndex == 0;
            dataEditViewButton.Checked = selectedIndex == 0;
            xmlPreviewMenuItem.Checked = selectedIndex == 1;
            xmlPreviewButton.Checked = selectedIndex == 1;
        }

        /// <summary>
        /// データ編集画面に切り替える処理
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void dataEditViewMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedIndex = 0;
        }

        /// <summary>
        /// XMLプレビュー画面に切り替える処理
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void xmlPreviewMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedIndex = 1;
        }

        /// <summary>
        /// データ行を追加する
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void addEnvironmentVariableMenuItem_Click(object sender, EventArgs e)
        {
            AddNew();
        }

        private void UpdateMenuStatus()
        {
            // Works reset-then-enable. Every item is disabled and the tree context menu is
            // emptied, then only the items that apply to the selected node are re-added.
            TreeNode node = treeView1.SelectedNode;
            this.treeViewContextMenuStrip.Items.Clear();
            // The foreach casts each entry to ToolStripMenuItem, so every entry in these two
            // collections must be a menu item.
            foreach (ToolStripMenuItem item in this.editMenuItem.DropDownItems) item.Enabled = false;
            foreach (ToolStripMenuItem item in this.dataGridViewCcontextMenuStrip.Items) item.Enabled = false;
            // The add label is reset to its generic text on every update. Both the main-menu and
            // context items share that text.
            addEnvironmentVariableMenuItem.Text = addEnvironmentVariableContextMenuItem.Text = Properties.Resources.settingsAddMenuItemName;

            // On the preview tab, every edit item stays disabled and the tree context menu stays
            // empty.
            if (tabControl1.SelectedIndex != 0) return;

            addEntrySettingsMenuItem.Visible = true;
            // An entry settings section can be added only while none exists, and SQL options only
            // once a SQL settings node exists.
            addEntrySettingsMenuItem.Enabled = (entrySettingsNode == null);
            addSqlSettingsMenuItem.Visible = true;
            addSqlSettingsMenuItem.Enabled = true;
            addSqlOptionsMenuItem.Visible = true;
            addSqlOptionsMenuItem.Enabled = (sqlSettingsNode != null);

            if (node != null)
            {
                if (node == entrySettingsNode)
                {
                    UpdateEntrySettingsMenuStatus();
                }
                else if (node == sqlServerListNode)
                {
                    // The server list node is matched before the child test below, so the list
                    // itself and its children get different menus.
                    UpdateSqlServerListMenuStatus(node);
                }
                else if ((node == sqlDefaultInfNode) ||
                         (node == sqlConnectionScopeNode) ||
                         (node == sqlConnectionPoolingNode) ||
                         ((sqlServerListNode != null) && (node.Parent == sqlServerListNode)) ||
                         ((sqlOptionInfNode != null) && (node.Parent == sqlOptionInfNode)))
                {
                    UpdateSqlInfoMenuStatus(node);
                }
                else if (node == sqlOptionInfNode)
                {
                    UpdateSqlOptionInfMenuStatus(node);
                }
                else if (node == environmentSettingsNode)
                {
                    UpdateEnvironmentSettingsMenuStatus();
                }
                else if (node == rootNode || node == pelvitiacobolNode)
                {
                    UpdateRootNodeMenuStatus(node);
                }
                else if (node == runtimeNode)
                {
                    UpdateRuntimeNodeMenuStatus(node);
                }
                else if (node == sqlSettingsNode)
                {
                    UpdateSqlSettingsNodeMenuStatus(node);
                }
                else if (node == appSettingsNode || node == connectionStringsNode)
                {
                    UpdateCommonSettingsMenuStatus();
                }
            }
        }

        private void UpdateCommonSettingsMenuStatus()
        {
            addEnvironmentVariableMenuItem.Visible = true;
            addEnvironmentVariableMenuItem.Enabled = true;
            addEnvironmentVariableContextMenuItem.Visible = true;
            this.treeViewContextMenuStrip.Items.Add(addEnvironmentVariableContextMenuItem);

            // Delete applies only to a real grid row that is focused. The empty new-row
            // placeholder does not count.
            if (IsSelectedRow)
            {
                deleteMenuItem.Enabled = true;
            }

            addRowContextMenuItem.Enabled = true;
            return;
        }

        private bool IsSelectedRow
        {
            get
            {
                // Rows count as selected only while the grid has focus, so tree-focused actions
                // are not mistaken for row actions.
                if (!dataGridView1.Focused)
                {
                    return false;
                }
                // NewRowIndex is -1 when the grid shows no placeholder row. In that case any
                // current row counts as selected.
                if (dataGridView1.CurrentRow != null && dataGridView1.CurrentRow.Index != dataGridView1.NewRowIndex)
                {
                    return true;
                }
                return false;
            }
        }

        private void UpdateSqlSettingsNodeMenuStatus(TreeNode node)
        {
            // The context menu offers whichever of expand or collapse changes the node's current
            // state.
            if (node.IsExpanded)
            {
                collapseToolStripMenuItem.Visible = true;
                this.treeViewContextMenuStrip.Items.Add(collapseToolStripMenuItem);
            }
            else
            {
                expandToolStripMenuItem.Visible = true;
                this.treeViewContextMenuStrip.Items.Add(expandToolStripMenuItem);
            }

            // The SQL settings node can be deleted, and both of its add commands are offered
            // unconditionally.
            deleteContextMenuItem.Visible = true;
            this.treeViewContextMenuStrip.Items.Add(deleteContextMenuItem);
            deleteMenuItem.Visible = true;

            addSqlSettingsContextMenuItem.Visible = true;
            addSqlSettingsContextMenuItem.Enabled = true;
            this.treeViewContextMenuStrip.Items.Add(addSqlSettingsContextMenuItem);

            addSqlOptionsContextMenuItem.Visible = true;
            addSqlOptionsContextMenuItem.Enabled = true;
            this.treeViewContextMenuStrip.Items.Add(addSqlOptionsContextMenuItem);
        }

        private void UpdateRuntimeNodeMenuStatus(TreeNode node)
        {
            if (node.IsExpanded)
            {
                collapseToolStripMenuItem.Visible = true;
                this.treeViewContextMenuStrip.Items.Add(collapseToolStripMenuItem);
            }
            else
            {
                expandToolStripMenuItem.Visible = true;
                this.treeViewContextMenuStrip.Items.Add(expandToolStripMenuItem);
            }

            // Entry and SQL sections can be added under this node only while the matching node is
            // still null, which keeps each one unique.
            addEntrySettingsContextMenuItem.Visible = true;
            addEntrySettingsContextMenuItem.Enabled = (entrySettingsNode == null);
            this.treeViewContextMenuStrip.Items.Add(addEntrySettingsContextMenuItem);
            addSqlSettingsContextMenuItem.Visible = true;
            addSqlSettingsContextMenuItem.Enabled = (sqlSettingsNode == null);
            this.treeViewContextMenuStrip.Items.Add(addSqlSettingsContextMenuItem);
        }

        private void UpdateRootNodeMenuStatus(TreeNode node)
        {
            // Root-level nodes only toggle between expanded and collapsed.
            if (node.IsExpanded)
            {
                collapseToolStripMenuItem.Visible = true;
                this.treeViewContextMenuStrip.Items.Add(collapseToolStripMenuItem);
            }
            else
            {
                expandToolStripMenuItem.Visible = true;
                this.treeViewContextMenuStrip.Items.Add(expandToolStripMenuItem);
            }
        }

        private void UpdateEnvironmentSettingsMenuStatus()
        {
            // Environment settings can add rows and delete a selected row, but the section itself
            // is never deleted from here.
            addEnvironmentVariableMenuItem.Visible = true;
            addEnvironmentVariableMenuItem.Enabled = true;
            addEnvironmentVariableContextMenuItem.Visible = true;
            this.treeViewContextMenuStrip.Items.Add(addEnvironmentVariableContextMenuItem);

            if (IsSelectedRow)
            {
                deleteMenuItem.Enabled = true;
            }
            addRowContextMenuItem.Enabled = true;
        }

        private void UpdateSqlInfoMenuStatus(TreeNode node)
        {
            addEnvironmentVariableMenuItem.Visible = true;
            addEnvironmentVariableMenuItem.Enabled = true;
            addEnvironmentVariableContextMenuItem.Visible = true;
            this.treeViewContextMenuStrip.Items.Add(addEnvironmentVariableContextMenuItem);

            if (this.IsSelectedRow)
            {
                deleteMenuItem.Enabled = true;
            }
            // The fixed SQL nodes get only row actions. Only server or option child nodes can be
            // deleted or renamed as nodes.
            if (node.Parent != null)
            {
                if ((node.Parent == sqlServerListNode) || (node.Parent == sqlOptionInfNode))
                {
                    // A server or option child node can be deleted or renamed from the main menu
                    // only when the tree has focus; with the grid focused, delete applies to the
                    // selected row instead.
                    if (this.treeView1.Focused)
                    {
                        deleteMenuItem.Enabled = renameMenuItem.Enabled = true;
                    }
                    deleteContextMenuItem.Visible = true;
                    renameMenuItem.Visible = renameContextMenuItem.Visible = true;
                    this.treeViewContextMenuStrip.Items.Add(deleteContextMenuItem);
                    this.treeViewContextMenuStrip.Items.Add(renameContextMenuItem);
                }
            }
            addRowContextMenuItem.Enabled = true;
        }

        private void UpdateSqlServerListMenuStatus(TreeNode node)
        {
            // The server list node can add entries and be expanded or collapsed, but gets no
            // delete or rename.
            if (node.IsExpanded)
            {
                collapseToolStripMenuItem.Visible = true;
                this.treeViewContextMenuStrip.Items.Add(collapseToolStripMenuItem);
            }
            else
            {
                expandToolStripMenuItem.Visible = true;
                this.treeViewContextMenuStrip.Items.Add(expandToolStripMenuItem);
            }

            addEnvironmentVariableMenuItem.Enabled = true;
            addEnvironmentVariableMenuItem.Visible = true;
            addEnvironmentVariableContextMenuItem.Visible = true;
            this.treeViewContextMenuStrip.Items.Add(addEnvironmentVariableContextMenuItem);

            addRowContextMenuItem.Enabled = true;
        }

        private void UpdateSqlOptionInfMenuStatus(TreeNode node)
        {
            // Expand and collapse are offered only when the option node has children, because
            // toggling an empty node does nothing.
            if (node.Nodes.Count > 0)
            {
                if (node.IsExpanded)
                {
                    collapseToolStripMenuItem.Visible = true;
                    this.treeViewContextMenuStrip.Items.Add(collapseToolStripMenuItem);
                }
                else
                {
                    expandToolStripMenuItem.Visible = true;
                    this.treeViewContextMenuStrip.Items.Add(expandToolStripMenuItem);
                }
            }

            addEnvironmentVariableMenuItem.Enabled = true;
            addEnvironmentVariableMenuItem.Visible = true;
            addEnvironmentVariableContextMenuItem.Visible = true;
            this.treeViewContextMenuStrip.Items.Add(addEnvironmentVariableContextMenuItem);

            addRowContextMenuItem.Enabled = true;
        }

        private void UpdateEntrySettingsMenuStatus()
        {
            addEnvironmentVariableMenuItem.Enabled = true;
            addEnvironmentVariableMenuItem.Visible = true;
            addEnvironmentVariableContextMenuItem.Visible = true;
            this.treeViewContextMenuStrip.Items.Add(addEnvironmentVariableContextMenuItem);

            // Delete is enabled either for the section, when the tree is focused, or for a
            // selected row, when the grid is focused.
            if (this.treeView1.Focused)
            {
                deleteMenuItem.Enabled = true;
            }
            else if (IsSelectedRow)
            {
                deleteMenuItem.Enabled = true;
            }

            // Unlike the main-menu delete, the context delete is always shown for the entry node.
            deleteContextMenuItem.Visible = true;
            this.treeViewContextMenuStrip.Items.Add(deleteContextMenuItem);

            addRowContextMenuItem.Enabled = true;
        }

        /// <summary>
        /// データソースの値が変更された時のイベントハンドラ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void dataGridView1_DataMemberChanged(object sender, EventArgs e)
        {
            // The menus are rebuilt whenever the grid's data member changes, which happens on each
            // node selection.
            UpdateMenuStatus();
        }

        private void expandToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Both toggle items are added only while a node is selected, so SelectedNode is set
            // when these run.
            treeView1.SelectedNode.Expand();
        }

        private void collapseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            treeView1.SelectedNode.Collapse();
        }

        private void dataGridView1_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
        {
            // The key name comes from the grid's bound table and the selected node. A non-table
            // source reaches GetDefaultKeyName as null.
            TreeNode node = treeView1.SelectedNode;
            string keyName = GetDefaultKeyName(dataGridView1.DataSource as DataTable, node);

            e.Row.Cells[0].Value = keyName;
            // Connection strings default to the SQL Server client provider and an empty connection
            // string.
            if (node == connectionStringsNode)
            {
                e.Row.Cells[1].Value = "System.Data.SqlClient";
                e.Row.Cells[2].Value = "";
            }
            else if (node == sqlServerListNode)
            {
                // New servers default to the ADO.NET type, and their description starts as the
                // key. For example, a generated key "X" gives the row X, adonet, X.
                e.Row.Cells[1].Value = "adonet";
                e.Row.Cells[2].Value = keyName;
            }
            else
            {
                // Every other grid that accepts new rows has at least two columns, so the value
                // cell always exists and starts empty.
                e.Row.Cells[1].Value = "";
            }
        }

        #endregion Menu

        #endregion EventHandler
    }
}
