/*
 * Handles editing in the configuration main form: it validates and renames key cells in the grid,
 * fills the value editor's drop-down lists, picks each value cell's editor style and default value
 * from a template looked up by the row's key, and keeps menus, tooltips and tree label edits in
 * step with the grid. Key changes flow from CellValueChanged or RowsAdded into KeyCellChanged,
 * which sets the editor style and, only for edited keys, writes a default value. When an editor
 * control is shown, EditingControlShowing looks up the same template and either sets a file filter
 * or builds a list through CreateEditorList. Renames of SQL server and SQL option entries arrive
 * both from grid key edits and from tree label edits, and end in RenameSqlInfo or
 * RenameSqlOptionInfo. Comparing the grid's DataSource with GetTable for a node's FullPath is how
 * the code tells which list is on screen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using configurationManager = System.Configuration.ConfigurationManager;
using System.Configuration;
using Pelvitia.COBOL.Configuration;
using Pelvitia.COBOL.Tools.DataConnection;
using System.Linq;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    partial class MainForm : Form, IHtmlHelpOwner
    {
        #region セルの値の検証
        /// <summary>
        /// CellValidatingイベントのハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Nothing is bound to the grid, so there is nothing to validate.
            if (dataGridView1.DataSource == null)
            {
                return;
            }
            // The node comparisons further down need a selected node, so validation stops without
            // one.
            if (treeView1.SelectedNode == null)
            {
                return;
            }

            // Only the key column (index 0) is checked for emptiness and uniqueness; the rename
            // checks further down also act only on column 0.
            if (e.ColumnIndex == 0)
            {
                // The key checks compare against a bound DataTable; any other data source ends the
                // whole handler here, rename checks included.
                DataTable table = dataGridView1.DataSource as DataTable;
                if (table == null)
                {
                    return;
                }

                // FormattedValue is the text the user typed, not yet committed; an empty key is
                // rejected, and e.Cancel keeps the focus in the cell until it is corrected.
                if (e.FormattedValue == null || (e.FormattedValue as String) == String.Empty)
                {
                    StringBuilder message = new StringBuilder();
                    message.Append(Properties.Resources.inputValueIsInvalidMessage);
                    message.AppendLine();
                    message.Append(Properties.Resources.detailMessage);
                    // The grid column's Name fills the placeholder of the resource text, so the
                    // message says which column may not be empty.
                    message.AppendFormat(Properties.Resources.doesNotAllowNulls, dataGridView1.Columns[e.ColumnIndex].Name);
                    MessageBox.Show(this, message.ToString(), Properties.Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                    return;
                }

                // Duplicate detection follows the bound table's CaseSensitive flag: with it false,
                // typing 'abc' next to an existing 'ABC' counts as a duplicate; with it true both
                // are accepted.
                bool ignoreCase = !table.CaseSensitive;
                // Every grid row except the one being edited is compared, so confirming a row's
                // own unchanged key is not reported as a duplicate.
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (row.Index != e.RowIndex)
                    {
                        if (String.Compare(row.Cells[e.ColumnIndex].FormattedValue as String, e.FormattedValue as String, ignoreCase) == 0)
                        {
                            StringBuilder message = new StringBuilder();
                            message.Append(Properties.Resources.inputValueIsInvalidMessage);
                            message.AppendLine();
                            message.Append(Properties.Resources.detailMessage);
                            message.AppendFormat(Properties.Resources.valueAlreadyPresent, dataGridView1.Columns[e.ColumnIndex].Name, e.FormattedValue as String);
                            MessageBox.Show(this, message.ToString(), Properties.Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }

            // After the checks pass, a key edit on the SQL server list or SQL option list counts
            // as a rename; comparing DataSource with GetTable makes sure the grid really shows
            // that node's table.
            if (treeView1.SelectedNode == sqlServerListNode && (dataGridView1.DataSource as DataTable) == GetTable(sqlServerListNode.FullPath))
            {
                DataGridViewCell cell = dataGridView1[e.ColumnIndex, e.RowIndex];
                if (cell != null && cell.IsInEditMode && e.ColumnIndex == 0)
                {
                    // Value still holds the committed key while EditedFormattedValue holds the
                    // pending text, so both names are available before the grid commits the edit.
                    String oldValue = cell.Value as String;
                    String newValue = cell.EditedFormattedValue as String;
                    // An empty old key means a row that has not been named yet, so there is
                    // nothing to rename.
                    if (oldValue == null || oldValue == String.Empty)
                    {
                        return;
                    }
                    // Returning here means RenameSqlInfo never receives an empty new name.
                    if (newValue == null || newValue == String.Empty)
                    {
                        return;
                    }
                    // The comparison is ordinal, so a case-only change such as 'srv' to 'SRV'
                    // still goes on to the rename.
                    if (oldValue == newValue)
                    {
                        return;
                    }

                    // The rename runs during validation, before the grid commits the new value,
                    // and gets the old and then the new key.
                    RenameSqlInfo(oldValue, newValue);
                }
            }
            else if (treeView1.SelectedNode == sqlOptionInfNode && (dataGridView1.DataSource as DataTable) == GetTable(sqlOptionInfNode.FullPath))
            {
                // Same sequence as the server list branch above, applied to the SQL option table.
                DataGridViewCell cell = dataGridView1[e.ColumnIndex, e.RowIndex];
                if (cell != null && cell.IsInEditMode && e.ColumnIndex == 0)
                {
                    String oldValue = cell.Value as String;
                    String newValue = cell.EditedFormattedValue as String;
                    if (oldValue == null || oldValue == String.Empty)
                    {
                        return;
                    }
                    if (newValue == null || newValue == String.Empty)
                    {
                        return;
                    }
                    if (oldValue == newValue)
                    {
                        return;
                    }

                    RenameSqlOptionInfo(oldValue, newValue);
                }
            }
        }
        #endregion セルの値の検証
        #region 一定区間にある物の編集処理
        #region EntrySetting
        /// <summary>
        /// The add menu handlers only forward to the add routines; the SQL variants pass null as
        /// their argument.
        /// </summary>
        private void addEntrySettingsMenuItem_Click(object sender, EventArgs e)
        {
            AddNewEntryInfo();
        }
        #endregion EntrySetting
        #region SQLSetting
        private void addSqlSettingsMenuItem_Click(object sender, EventArgs e)
        {
            AddNewSqlInfo(null);
        }
        #endregion SQLSetting
        #region SQLOption
        private void addSqlOptionsMenuItem_Click(object sender, EventArgs e)
        {
            AddNewSqlOptionInfo(null);
        }
        #endregion SQLOption
        #endregion 一定区間にある物の編集処理
        #region データグリッドビューの状態遷移

        /// <summary>
        /// CurrentCellDirtyStateChangedイベントのハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Any pending edit in the current cell marks the configuration as changed before the
            // value is committed; nothing in this handler clears the flag again.
            SetDirty(true);
        }
        #endregion データグリッドビューの状態遷移
        #region エディタにリストを作成
        #region CBR_CBRFILEのファイルリスト
        /// <summary>
        /// DropDownValuesをFCBのリストにする
        /// </summary>
        /// <param name="editor"></param>
        private void AddFCBList(EnvironmentEditor editor)
        {
            // Keys that begin with FCB in any case, e.g. 'FCB1' or 'fcbA', become list entries;
            // 'MYFCB' does not match because of the ^ anchor.
            Regex regex = new Regex("^FCB.*", RegexOptions.IgnoreCase);

            // The list comes from the table of the node currently selected in the tree, so it also
            // contains rows added but not yet saved.
            DataTable table = GetTable(treeView1.SelectedNode.FullPath);

            editor.Items.Clear();
            foreach (DataRow row in table.Rows)
            {
                // Deleted rows are skipped, since reading a column of a row in Deleted state
                // throws and the key is gone anyway.
                if ((row.RowState & DataRowState.Deleted) != DataRowState.Deleted)
                {
                    String key = row["Key"].ToString();
                    if (regex.IsMatch(key))
                    {
                        editor.Items.Add(key);
                    }
                }
            }
        }
        #endregion CBR_CBRFILEのファイルリスト
        #region 列挙メンバ（CBR_THREAD等）
        private static void AddMemberList(EnvironmentEditor editor, String type)
        {
            // The template value is a comma-separated list, e.g. 'YES,NO' yields the items YES and
            // NO; every piece, even an empty one from a trailing comma, becomes an item.
            String[] members = type.Split(',');

            editor.Items.Clear();
            foreach (String member in members)
            {
                editor.Items.Add(member);
            }
        }
        #endregion 列挙メンバ（CBR_THREAD等）
        #region sql_adonet/sql_odbcに登録されたサーバー名からリストを作成
        #region sql_serversからコネクション情報のリストを作成
        /// <summary>
        /// DropDownValuesをsqlServerListNodeのリストにする
        /// </summary>
        /// <param name="editor"></param>
        private void AddServerNameList(EnvironmentEditor editor)
        {
            // Server names always come from the SQL server list table, whatever node is selected,
            // so the drop-down offers every registered server.
            DataTable table = GetTable(sqlServerListNode.FullPath);

            editor.Items.Clear();
            foreach (DataRow row in table.Rows)
            {
                if ((row.RowState & DataRowState.Deleted) != DataRowState.Deleted)
                {
                    // The Name value is added as the column's object, without conversion to a
                    // string.
                    editor.Items.Add(row["Name"]);
                }
            }
        }
        #endregion sql_serversからコネクション情報のリストを作成
        #region COBCONFからSQLオプションリストを作成
        /// <summary>
        /// DropDownValuesをsqlOptionInfNodeのリストにする
        /// </summary>
        /// <param name="editor"></param>
        private void AddSQLOptionList(EnvironmentEditor editor)
        {
            DataTable table = null;
            // With no SQL option node yet, the node is created first because CreateTable needs its
            // FullPath, then its table and schema are set up and AddNewSqlOptionInfo runs, so the
            // list below is read from a table that now exists.
            if (sqlOptionInfNode == null)
            {
                CreateSqlOptionInfNode(this.PelvitiaCobol.Runtime.SqlSettings.SqlOptionInf);
                table = CreateTable(sqlOptionInfNode.FullPath);
                SetTableSchema(table, OptionElement);
                AddNewSqlOptionInfo(null, true);
            }
            else
            {
                table = GetTable(sqlOptionInfNode.FullPath);
            }

            editor.Items.Clear();
            // Deleted option rows are left out; the Name column supplies each item.
            foreach (DataRow row in table.Rows)
            {
                if ((row.RowState & DataRowState.Deleted) != DataRowState.Deleted)
                {
                    editor.Items.Add(row["Name"]);
                }
            }
        }
        #endregion COBCONFからSQLオプションリストを作成

        #endregion sql_adonet/sql_odbcに登録されたサーバー名からリストを作成
        #region データソース名のリスト
        /// <summary>
        /// DropDownValuesをデータソース名のリストにする
        /// </summary>
        /// <param name="editor"></param>
        private void AddDataSourceList(EnvironmentEditor editor)
        {
            // The selected tree node's Name is looked up as the primary key of the server list,
            // which finds the server entry whose settings are being edited; Rows.Find needs the
            // table to have a primary key.
            DataTable sqlList = GetTable(sqlServerListNode.FullPath);
            DataRow sql = sqlList.Rows.Find(treeView1.SelectedNode.Name);

            editor.Items.Clear();

            // With no matching server entry the editor keeps an empty list.
            if (sql != null)
            {
                // The Type column chooses the source; 'adonet' and 'odbc' match in any case, e.g.
                // 'ADONET', and any other type leaves the list empty.
                String ordbc = sql["Type"].ToString();

                // ADO.NETドライバの場合
                if (ordbc.Equals("adonet", StringComparison.InvariantCultureIgnoreCase))
                {
                    // ADO.NET names come from the connection strings table, skipping deleted rows.
                    DataTable table = GetTable(connectionStringsNode.FullPath);

                    foreach (DataRow row in table.Rows)
                    {
                        if ((row.RowState & DataRowState.Deleted) != DataRowState.Deleted)
                        {
                            editor.Items.Add(row["Name"].ToString());
                        }
                    }
                }
                // ODBCドライバの場合
                else if (ordbc.Equals("odbc", StringComparison.InvariantCultureIgnoreCase))
                {
                    // ODBC names are enumerated through OdbcUtility, and only the keys of the
                    // returned collection are listed.
                    OdbcDataSourceNameCollection dataSourceNames = OdbcUtility.EnumerateDataSourceNames();
                    foreach (String name in dataSourceNames.Keys)
                    {
                        editor.Items.Add(name);
                    }
                }
            }
        }
        #endregion データソース名のリスト
        #region データグリッドビューのエディタの取得

        /// <summary>
        /// EditingControlShowingイベントのハンドラ。
        /// エディタで表示される値リストを生成する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Only the environment editor control is handled; other editing controls keep their
            // defaults.
            EnvironmentEditor editor = e.Control as EnvironmentEditor;
            if (editor != null)
            {
                DataGridViewEnvironmentEditorCell cell = dataGridView1.CurrentCell as DataGridViewEnvironmentEditorCell;
                // Column 0 holds the key, so lists are built only for value cells.
                if (cell != null && cell.ColumnIndex != 0)
                {
                    if (cell.DefaultTemplate != null || cell.ExtendedTemplate != null)
                    {
                        KeyValueConfigurationElement template = null;
                        // The raw key in column 0 selects the template; the default template is
                        // searched first and the extended one only when the default has no entry
                        // for this key.
                        String key = dataGridView1.CurrentRow.Cells[0].Value as string;

                        if (cell.DefaultTemplate != null && cell.DefaultTemplate[key] != null)
                        {
                            template = cell.DefaultTemplate[key];
                        }
                        else if (cell.ExtendedTemplate != null && cell.ExtendedTemplate[key] != null)
                        {
                            template = cell.ExtendedTemplate[key];
                        }

                        if (template != null)
                        {
                            // A kind of '...' marks a file path, so a dialog filter is set instead
                            // of a list; a null kind leaves the editor as it is.
                            String kind = GetTemplateValueKind(template);
                            if (kind == "...")
                            {
                                SetOpenFileFilter(editor, key);
                            }
                            else if (kind != null)
                            {
                                CreateEditorList(editor, template, kind);
                            }
                        }
                    }
                }
            }
        }
        #region コンボボックスに値リストを作成
        /// <summary>
        /// コンボボックスのリストを生成する
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="template"></param>
        /// <param name="kind"></param>
        private void CreateEditorList(EnvironmentEditor editor, KeyValueConfigurationElement template, string kind)
        {
            // The '#' kinds here name lists that are read from current data; every other kind
            // falls to the default branch.
            switch (kind)
            {
                case "#DSN":
                    AddDataSourceList(editor);
                    break;
                case "#SERVER":
                    AddServerNameList(editor);
                    break;
                case "#SQLOPT":
                    AddSQLOptionList(editor);
                    break;
                case "#FCB":
                    AddFCBList(editor);
                    break;
                default:
                    // DropDown（リストのキー名も同じ）であれば、
                    // リストから列挙体名を作る。
                    if (editor.EditorStyle == EnvironmentEditor.EnvironmentEditorStyle.DropDownList)
                    {
                        // The whole template value is split on commas, so a drop-down template
                        // such as 'ON,OFF' gives the two items ON and OFF.
                        AddMemberList(editor, template.Value);
                    }
                    break;
            }
        }
        #endregion コンボボックスに値リストを作成
        #region ファイルオープンダイアログのフィルタを設定
        /// <summary>
        /// キーの内容をみて、ファイルダイアログのタイプを設定する
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="key"></param>
        private void SetOpenFileFilter(EnvironmentEditor editor, String key)
        {
            // Keys are matched upper-cased, so '@cbr_cbrfile' also selects the CBR filter; the
            // all-files filter is appended after '|', which the file dialog reads as a second
            // description and pattern pair.
            switch (key.ToUpper())
            {
                case "@CBR_CBRFILE":
                    editor.OpenFileFilter = Properties.Resources.cbrFileFilter + "|" + Properties.Resources.allFileFilter;
                    break;
                case "@CBR_ENTRYFILE":
                    editor.OpenFileFilter = Properties.Resources.entFileFilter + "|" + Properties.Resources.allFileFilter;
                    break;
                case "@ODBC_INF":
                    editor.OpenFileFilter = Properties.Resources.infFileFilter + "|" + Properties.Resources.allFileFilter;
                    break;
                default:
                    // Any other key offers only the all-files filter.
                    editor.OpenFileFilter = Properties.Resources.allFileFilter;
                    break;
            }
        }
        #endregion ファイルオープンダイアログのフィルタを設定
        #endregion データグリッドビューのエディタの取得
        #endregion エディタにリストを作成
        #region データグリッドビューでマウスを止めるとツールチップを表示
        /// <summary>
        /// CellToolTipTextNeededイベントのハンドラ。  ツールチップを表示させる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            // Header cells (row -1) get no tooltip.
            if (e.RowIndex == -1)
            {
                return;
            }

            DataGridViewRow row = dataGridView1.Rows[e.RowIndex];
            StringBuilder lines = new StringBuilder();
            // Each cell adds one line Name="value", e.g. a row with columns Key and Value holding
            // A and B gives Key="A" then Value="B"; values that are not strings print as empty
            // quotes.
            foreach (DataGridViewCell cell in row.Cells)
            {
                if (lines.Length != 0)
                {
                    lines.AppendLine();
                }
                lines.AppendFormat("{0}=\"{1}\"", dataGridView1.Columns[cell.ColumnIndex].Name, cell.Value as string);
            }

            // The tree selection tells which settings section the row belongs to, and GetString
            // receives true only for the environment settings node.
            TreeNode parentTree = treeView1.SelectedNode;

            // 注釈を表示できるノードであれば注釈を追加する
            if (CanExplanation(parentTree))
            {
                // A key that is null or not a string gives no explanation.
                string keyName = row.Cells[0].Value as String;

                if (keyName != null)
                {
                    // 空行で区切って注釈を追加する
                    string s = Explanation.GetString(keyName, parentTree == environmentSettingsNode);
                    if (s != null)
                    {
                        // The first AppendLine ends the last cell line and the second produces the
                        // empty line before the explanation text.
                        lines.AppendLine();
                        lines.AppendLine();
                        lines.Append(s);
                    }
                }
            }

            e.ToolTipText = lines.ToString();
        }
        #endregion データグリッドビューでマウスを止めるとツールチップを表示
        #region ツリーで一部のノード以外ラベル編集を禁止
        /// <summary>
        /// BeforeLabelEditイベントのハンドラ。  ラベル編集の可否を判定する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView1_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Only children of the server list and option list nodes may be renamed; the null
            // checks cover the case where those nodes do not exist yet.
            if (sqlServerListNode != null && e.Node.Parent == sqlServerListNode)
            {
                // サーバーリストの名前
                return;
            }

            if (sqlOptionInfNode != null && e.Node.Parent == sqlOptionInfNode)
            {
                // SQLオプション名
                return;
            }

            // それ以外は編集を不可とする
            e.CancelEdit = true;
        }
        #endregion ツリーで一部のノード以外ラベル編集を禁止
        #region データグリッドビューでデータエラーを受け取る
        /// <summary>
        /// DataErrorイベントのハンドラ。  データエラーを受け取る。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // The message follows the same header and detail layout as the validation messages,
            // with the exception's text as the detail.
            StringBuilder s = new StringBuilder();
            s.Append(Properties.Resources.inputValueIsInvalidMessage);
            s.AppendLine();
            s.Append(Properties.Resources.detailMessage);
            s.Append(e.Exception.Message);

            MessageBox.Show(this, s.ToString(), Properties.Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            e.Cancel = true;

            // When the error belongs to a real cell, that cell becomes current and edit mode
            // reopens with its text selected so the user can correct it at once; errors with -1
            // indexes only show the message.
            if (e.ColumnIndex != -1 && e.RowIndex != -1)
            {
                dataGridView1.CurrentCell = dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex];
                dataGridView1.BeginEdit(true);
            }
        }
        #endregion データグリッドビューでデータエラーを受け取る
        #region バージョン情報画面
        private void aboutMenuItem_Click(object sender, EventArgs e)
        {
            // The about box is shown modally, owned by this form.
            AboutBox box = new AboutBox();
            box.ShowDialog(this);
        }
        #endregion バージョン情報画面
        #region ウィンドウを閉じようとしたときの処理
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Confirm's result is used directly as the cancel flag: true keeps the window open.
            e.Cancel = Confirm();
        }
        #endregion ウィンドウを閉じようとしたときの処理
        #region 削除処理
        #region 削除
        private void deleteMenuItem_Click(object sender, EventArgs e)
        {
            // Delete acts on whichever control has the focus: the tree deletes the selected node's
            // entry, the grid the current row; with neither focused nothing happens.
            if (treeView1.Focused)
            {
                deleteContextMenuItem_Click(sender, e);
                return;
            }
            if (dataGridView1.Focused)
            {
                deleteRowContextMenuItem_Click(sender, e);
                return;
            }
        }
        #endregion 削除
        #region 行削除
        private void deleteContextMenuItem_Click(object sender, EventArgs e)
        {
            // Each branch handles one kind of selected node and returns; children of the server
            // and option lists pass their displayed text as the name to remove.
            if (treeView1.SelectedNode == entrySettingsNode)
            {
                RemoveEntryInfo();
                return;
            }
            if (treeView1.SelectedNode == sqlSettingsNode)
            {
                RemoveSqlInfo(null);
                return;
            }
            // For a top-level node Parent is null, so the second test stops a missing list node
            // from matching it.
            if (treeView1.SelectedNode.Parent == sqlServerListNode && sqlServerListNode != null)
            {
                RemoveSqlInfo(treeView1.SelectedNode.Text);
                return;
            }
            if (treeView1.SelectedNode.Parent == sqlOptionInfNode && sqlOptionInfNode != null)
            {
                RemoveSqlOptionInfo(treeView1.SelectedNode.Text);
                return;
            }
        }
        #endregion 行削除
        #region データグリッドビュー上の行削除処理
        private void deleteRowContextMenuItem_Click(object sender, EventArgs e)
        {
            // These flags record whether the grid shows the server list or option list table,
            // since rows there are removed through the remove routines and not only from the grid.
            bool editSourceList = (sqlServerListNode != null && dataGridView1.DataSource as DataTable == GetTable(sqlServerListNode.FullPath));
            bool editOptionList = (sqlOptionInfNode != null && dataGridView1.DataSource as DataTable == GetTable(sqlOptionInfNode.FullPath));
            DataGridViewRow currentRow = dataGridView1.CurrentRow;
            // The new-row placeholder cannot be removed, so it is ignored along with a missing
            // current row.
            if (currentRow != null && !currentRow.IsNewRow)
            {
                if (editSourceList)
                {
                    String v = currentRow.Cells[0].Value as String;
                    // A row whose key is empty has no named entry, so nothing is removed.
                    if (v != null && v != String.Empty)
                    {
                        RemoveSqlInfo(v);
                    }
                }
                else if (editOptionList)
                {
                    String v = currentRow.Cells[0].Value as String;
                    if (v != null && v != String.Empty)
                    {
                        RemoveSqlOptionInfo(v);
                    }
                }
                else
                {
                    // For every other table the row is removed from the grid directly.
                    dataGridView1.Rows.Remove(currentRow);
                }
            }
        }
        #endregion データグリッドビュー上の行削除処理
        #endregion 削除処理
        #region 名前の変更処理
        #region 名前の変更メニュー

        private void renameMenuItem_Click(object sender, EventArgs e)
        {
            // Renaming starts only from the tree; BeforeLabelEdit then decides whether this node
            // may be edited.
            if (treeView1.Focused)
            {
                treeView1.SelectedNode.BeginEdit();
            }
        }
        #endregion 名前の変更メニュー
        #region 名前変更処理
        #region ツリービューの名前編集を終了した後の処理
        /// <summary>
        /// AfterLabelEditイベントのハンドラ。  名前を更新する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView1_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Label is null when the edit ends without a change, for example when it is cancelled.
            if (e.Label == null || e.Label == "" || e.Label == e.Node.Text)
            {
                // 空白、nullは無効、変化が無い場合もキャンセル
                e.CancelEdit = true;
                return;
            }

            DataTable table = null;

            if (sqlServerListNode != null && e.Node.Parent == sqlServerListNode)
            {
                // SQLサーバの名前
                table = GetTable(sqlServerListNode.FullPath);
            }
            else if (sqlOptionInfNode != null && e.Node.Parent == sqlOptionInfNode)
            {
                // SQLオプション名
                table = GetTable(sqlOptionInfNode.FullPath);
            }
            else
            {
                // Any other node cannot be renamed; BeforeLabelEdit already rejects such nodes,
                // and this keeps table from being used unset.
                e.CancelEdit = true;
                return;
            }

            // Rows.Contains looks up the primary key, so the new label must not already name a row
            // in the same table, under the table's case rules.
            if (table.Rows.Contains(e.Label))
            {
                // 入力されたキーが既に存在する場合はキャンセル
                e.CancelEdit = true;

                // 編集入力をやりなおさせる
                e.Node.BeginEdit();

                return;
            }

            // The table name, derived from the node path through MakeTableName, picks which rename
            // runs; the node's current Text is the old name and the accepted label the new one.
            if (sqlServerListNode != null && table.TableName == MakeTableName(sqlServerListNode.FullPath))
            {
                RenameSqlInfo(e.Node.Text, e.Label);
            }
            else if (sqlOptionInfNode != null && table.TableName == MakeTableName(sqlOptionInfNode.FullPath))
            {
                RenameSqlOptionInfo(e.Node.Text, e.Label);
            }

            // Only a renamed node that is on screen rebinds the grid, looking its table up again
            // from the node's FullPath.
            if (e.Node == treeView1.SelectedNode)
            {
                // 表示中のノードであればデータグリッドビューを再設定する
                dataGridView1.DataSource = GetTable(e.Node.FullPath);
            }
        }
        #endregion ツリービューの名前編集を終了した後の処理
        #endregion 名前変更処理
        #endregion 名前の変更処理
        #region コンテキストメニュー処理
        /// <summary>
        /// CellContextMenuStripNeededイベントのハンドラ  コンテキストメニューに状態を反映させる。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_CellContextMenuStripNeeded(object sender, DataGridViewCellContextMenuStripNeededEventArgs e)
        {
            int colIndex = e.ColumnIndex;
            int rowIndex = e.RowIndex;

            // The menu state is refreshed for the clicked cell before the strip is handed to the
            // grid, so it opens with the right items enabled; clicks outside cells arrive with -1
            // indexes.
            UpdateDataGridViewContextMenuStatus(colIndex, rowIndex);

            e.ContextMenuStrip = this.dataGridViewCcontextMenuStrip;
        }

        /// <summary>
        /// データグリッドビューのコンテキストメニュー更新
        /// </summary>
        /// <param name="colIndex">更新のキーとするセルの列インデックス</param>
        /// <param name="rowIndex">更新のキーとするセルの行インデックス</param>
        private void UpdateDataGridViewContextMenuStatus(int colIndex, int rowIndex)
        {
            // 何も表示していないのでメニューは使えない
            if (dataGridView1.DataSource == null)
            {
                // With no table bound, every menu item is disabled and nothing else changes.
                foreach (ToolStripMenuItem item in dataGridViewCcontextMenuStrip.Items)
                {
                    item.Enabled = false;
                }
                return;
            }

            // メニューを選択するとフォーカスが外れてしまうのでフォーカスをもらう
            if (!dataGridView1.Focused && !dataGridView1.IsCurrentCellInEditMode)
            {
                dataGridView1.Focus();
            }

            // 列==-1&&行==-1 で呼ばれ、
            // カレントセルが存在するケースであれば、カレントセルの情報を使ってメニューを出す
            if (colIndex == -1 && rowIndex == -1)
            {
                // When no cell is current but a row is, the current row still supplies the row
                // index.
                if (dataGridView1.CurrentCell != null)
                {
                    colIndex = dataGridView1.CurrentCell.ColumnIndex;
                    rowIndex = dataGridView1.CurrentCell.RowIndex;
                }
                if (rowIndex == -1 && dataGridView1.CurrentRow != null)
                {
                    rowIndex = dataGridView1.CurrentRow.Index;
                }
            }

            // 行列が有効ならカレントセルを変更する。
            // ※行だけ/列だけが取れる場合が無いはずだが念のため。
            if (rowIndex != -1)
            {
                if (colIndex != -1)
                {
                    // Making the clicked cell current means the menu acts on the cell that was
                    // right-clicked; this can raise SelectionChanged, which calls this method
                    // again.
                    dataGridView1.CurrentCell = dataGridView1.Rows[rowIndex].Cells[colIndex];
                }
                else
                {
                    // With only a row known, its first cell becomes current and the whole row is
                    // selected.
                    dataGridView1.CurrentCell = dataGridView1.Rows[rowIndex].Cells[0];
                    dataGridView1.Rows[rowIndex].Selected = true;
                }
            }

            // Delete is enabled only when a real, non-new row is current (the grid has just taken
            // the focus IsSelectedRow asks for).
            if (this.IsSelectedRow)
            {
                deleteRowContextMenuItem.Enabled = true;
            }
            else
            {
                deleteRowContextMenuItem.Enabled = false;
            }
            // Adding a row stays available whenever a table is bound.
            addRowContextMenuItem.Enabled = true;
        }
        #endregion コンテキストメニュー処理
        #region 選択とフォーカスの変化でメニューの状態を更新する
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // Selection changes refresh the main menus, then the context menu for the current cell
            // address (X is the column, Y the row, -1 when none), then the explanation shown for
            // the selection.
            UpdateMenuStatus();
            Point point = dataGridView1.CurrentCellAddress;
            UpdateDataGridViewContextMenuStatus(point.X, point.Y);

            ShowExplanation();
        }

        private void treeView1_Enter(object sender, EventArgs e)
        {
            // Focusing the tree refreshes only the main menus; the grid context menu is left
            // unchanged.
            UpdateMenuStatus();
        }

        private void dataGridView1_Enter(object sender, EventArgs e)
        {
            UpdateMenuStatus();
            // Entering the grid has no clicked cell, so -1, -1 makes the context menu use the
            // current cell.
            UpdateDataGridViewContextMenuStatus(-1, -1);
        }
        #endregion 選択とフォーカスの変化でメニューの状態を更新する
        #region 編集メニュー
        private void editMenuItem_Click(object sender, EventArgs e)
        {
            // The Edit menu's items are refreshed each time it is opened, so they match the
            // current focus and selection.
            UpdateMenuStatus();
        }
        #endregion 編集メニュー
        #region セルの値が変更された場合に、キー入力欄をチェックするようにする
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Changes reported for header cells (-1) are ignored.
            if (e.ColumnIndex == -1 || e.RowIndex == -1)
            {
                return;
            }

            if (e.ColumnIndex == 0)
            {
                // キー（列０）が変更されたときはキーリストのチェック
                KeyCellChanged(e.RowIndex, false);
            }
        }
        #endregion セルの値が変更された場合に、キー入力欄をチェックするようにする
        #region 行が追加された場合に、セルの設定を初期化する
        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // A RowIndex of -1 carries no row to set up.
            if (e.RowIndex == -1)
            {
                return;
            }

            // 行が追加された場合はエディタのスタイルを設定する
            // 追加された行数分繰り返す
            for (int i = 0; i < e.RowCount; i++)
            {
                // Passing true sets only the editor style, without writing a default; for RowIndex
                // 3 and RowCount 2, rows 3 and 4 are handled.
                KeyCellChanged(e.RowIndex + i, true);
            }
        }
        #endregion 行が追加された場合に、セルの設定を初期化する

        private void KeyCellChanged(int rowIndex, bool rowAdded)
        {
            // Only rows whose key cell uses the Keys editor style get template-driven value
            // editors; other rows keep the style they have.
            DataGridViewEnvironmentEditorCell keyCell = dataGridView1.Rows[rowIndex].Cells[0] as DataGridViewEnvironmentEditorCell;
            if (keyCell != null && keyCell.EditorStyle == EnvironmentEditor.EnvironmentEditorStyle.Keys)
            {
                // The value is read from column 1; a cell of another type there ends the setup.
                DataGridViewEnvironmentEditorCell valueCell = dataGridView1.Rows[rowIndex].Cells[1] as DataGridViewEnvironmentEditorCell;
                if (valueCell != null)
                {
                    // The style is set before the default because SetDefaultValue copies the value
                    // cell's style into its temporary editor.
                    SetEditorStyle(keyCell, valueCell);

                    // 行の追加以外でキーが変更された場合は既定値を設定する
                    if (!rowAdded)
                    {
                        SetDefaultValue(keyCell, valueCell);
                    }
                }
            }
        }

        private void SetDefaultValue(DataGridViewEnvironmentEditorCell keyCell, DataGridViewEnvironmentEditorCell valueCell)
        {
            // A default is written only into an empty value cell, so changing the key never
            // overwrites a value the user typed.
            if (valueCell.Value == null || (valueCell.Value as string) == String.Empty)
            {
                if (valueCell.DefaultTemplate != null || valueCell.ExtendedTemplate != null)
                {
                    KeyValueConfigurationElement template = null;
                    // This lookup uses the raw key, with the default template taking precedence
                    // over the extended one.
                    String key = keyCell.Value as string;

                    if (valueCell.DefaultTemplate != null && valueCell.DefaultTemplate[key] != null)
                    {
                        template = valueCell.DefaultTemplate[key];
                    }
                    else if (valueCell.ExtendedTemplate != null && valueCell.ExtendedTemplate[key] != null)
                    {
                        template = valueCell.ExtendedTemplate[key];
                    }

                    if (template != null)
                    {
                        String kind = GetTemplateValueKind(template);
                        if (kind == "#NUMBER")
                        {
                            // テンプレートの #NUMBER,XX を適用する。
                            // XX が無ければ 0 とする。
                            String[] splitted = template.Value.Split(',');
                            // E.g. a template value '#NUMBER,10' splits into '#NUMBER' and '10',
                            // giving the default '10'; '#NUMBER' alone gives '0', and anything
                            // after a second comma is ignored.
                            if (splitted.Length > 1)
                            {
                                valueCell.Value = splitted[1];
                            }
                            else
                            {
                                valueCell.Value = "0";
                            }
                        }
                        else if (kind == "#DSN")
                        {
                            // 既定値は設定しない
                        }
                        else if (kind == "#CULTURE")
                        {
                            // The current UI culture name, e.g. 'ja-JP', becomes the default.
                            valueCell.Value = CultureInfo.CurrentUICulture.Name;
                        }
                        else if (kind == "#TZ")
                        {
                            // The local time zone's Id becomes the default.
                            valueCell.Value = TimeZoneInfo.Local.Id;
                        }
                        else if (kind != null)
                        {
                            // #NUMBERとか#DSNとか以外の場合は先頭項目
                            EnvironmentEditor editor = new EnvironmentEditor();
                            // A temporary editor with the value cell's style is filled like the
                            // real drop-down, and the first item of its DropDownBox becomes the
                            // default, e.g. 'ON' for 'ON,OFF'; enumeration lists are built only
                            // for the DropDownList style, and an empty list leaves the value
                            // unset.
                            editor.EditorStyle = valueCell.EditorStyle;
                            CreateEditorList(editor, template, kind);
                            if (editor.DropDownBox.Items.Count > 0)
                            {
                                valueCell.Value = editor.DropDownBox.Items[0];
                            }
                        }
                    }
                }
            }
        }

        private void SetEditorStyle(DataGridViewEnvironmentEditorCell keyCell, DataGridViewEnvironmentEditorCell valueCell)
        {
            // With no templates at all the value cell gets the Normal editor; with templates but
            // no entry for this key it falls back to the EnvironmentVariables editor.
            if (valueCell.DefaultTemplate != null || valueCell.ExtendedTemplate != null)
            {
                KeyValueConfigurationElement template = null;
                String key = keyCell.Value as string;
                if (key != null)
                {
                    // Only this lookup passes the key through Explanation.GetKeyName before
                    // searching the templates.
                    key = Explanation.GetKeyName(key);
                    if (valueCell.DefaultTemplate != null && valueCell.DefaultTemplate[key] != null)
                    {
                        template = valueCell.DefaultTemplate[key];
                    }
                    else if (valueCell.ExtendedTemplate != null && valueCell.ExtendedTemplate[key] != null)
                    {
                        template = valueCell.ExtendedTemplate[key];
                    }
                }

                if (template != null)
                {
                    // The kind picks the editor: data-driven list kinds get a drop-down, the
                    // folder, font, colour, printer font and paper name kinds get selection
                    // editors, '...' file selection, '*' the Password style, '-' and '#NUMBER'
                    // plain text, and culture, time zone, message output and Azure storage kinds
                    // their own editors.
                    String kind = GetTemplateValueKind(template);
                    switch (kind)
                    {
                        case "#DSN":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.DropDownList;
                            break;
                        case "#SERVER":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.DropDownList;
                            break;
                        case "#SQLOPT":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.DropDownList;
                            break;
                        case "#FCB":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.DropDownList;
                            break;

                        // 以下、選択用のエディタを使用する
                        case "#FOLDER":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.FolderSelection;
                            break;
                        case "#FONT":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.FontSelection;
                            break;
                        case "#COLOR":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.ColorSelection;
                            break;
                        case "#PRINTERFONT":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.PrinterFontSelection;
                            break;
                        case "#PAPERNAME":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.PaperNameSelection;
                            break;
                        case "...":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.FileSelection;
                            break;

                        case "*":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.Password;
                            break;

                        // 以下、通常のエディタを使用する
                        case "-":
                        case "#NUMBER":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.Normal;
                            break;
                        // An empty or null kind edits environment-variable text, the same as a key
                        // that has no template entry.
                        case "":
                        case null:
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.EnvironmentVariables;
                            break;
                        case "#CULTURE":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.Culture;
                            break;
                        case "#TZ":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.TimeZone;
                            break;
                        case "#MESSOUT":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.MessOutSelection;
                            break;
                        case "#AZURESTORAGE":
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.AzureStorageSelection;
                            break;
                        // Any kind not listed is treated as an enumeration, which CreateEditorList
                        // later fills from the comma-separated template value.
                        default:
                            valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.DropDownList;
                            break;
                    }
                }
                else
                {
                    valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.EnvironmentVariables;
                }
            }
            else
            {
                valueCell.EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.Normal;
            }
        }
        #region 値の編集の開始
        /// <summary>
        /// 値の編集を開始する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editValueMenuItem_Click(object sender, EventArgs e)
        {
            // Starts editing the current cell with its text selected; with no current cell no edit
            // begins.
            dataGridView1.BeginEdit(true);
        }
        #endregion 値の編集の開始
    }
}
