/*
 * Edits a SQL Server connection string. The server is typed or picked in a combo, with Windows or
 * SQL authentication, and either a database picked from a list queried from the server or a
 * database file attached under a logical name. A SqlConnectionStringBuilder holds the state. The
 * ConnectionString setter parses into it, and UpdateControlStatus pushes it to the controls and
 * sets which are enabled. Each control's handler writes its piece back and calls
 * NotifyConnectionStringChanged. The database list is filled lazily on drop-down and emptied by
 * InitializeDatabaseComboBox whenever the server or credentials change. A password enters the
 * builder only when saving is ticked.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Data.OleDb;
using System.IO;
using System.ComponentModel.Composition;




namespace Pelvitia.COBOL.Tools.DataConnection
{
    [Export(typeof(ICobolConnectionStringBuilderUI))]
    [ExportMetadata("ProviderName", "System.Data.SqlClient")]
    internal sealed partial class SqlConnectionStringBuilderControl:ConnectionStringBuilderControlBase
    {
        //ConnectionStringから情報を取得するビルダーオブジェクト
        private SqlConnectionStringBuilder connectionStringBuilder;
        /// <summary>
        /// Looked up on the first GetProviderFactory call and reused after that.
        /// </summary>
        private System.Data.Common.DbProviderFactory factory;
        /// <summary>
        /// Raised only inside the ConnectionString setter, so that serverComboBox_TextChanged keeps
        /// the parsed settings instead of resetting them.
        /// </summary>
        private bool IsConnectionStringChanging = false;


        public SqlConnectionStringBuilderControl()
        {
            this.InitializeComponent();
        }

        protected override void InitializeBuilder()
        {
            base.InitializeBuilder();
            // The builder must exist before the defaults and the display refresh, since both use
            // it.
            connectionStringBuilder = new SqlConnectionStringBuilder();
            //デフォルト設定に戻す。
            this.SetDefaultConnectionStringBuilder();
            //表示を最新状態に更新する。
            this.UpdateControlStatus();
        }

        /// <summary>
        /// ConnectionStringBuilderをデフォルト状態にする。
        /// </summary>
        private void SetDefaultConnectionStringBuilder()
        {
            //ConnectionStringBuilderの状態をクリアする。
            connectionStringBuilder.Clear();

            //セキュリティ設定をＯＳ認証にする。
            connectionStringBuilder.IntegratedSecurity = true;
            // With integrated security on and saving off, a blank builder produces a Windows-auth
            // string as soon as a server is set.
            connectionStringBuilder.PersistSecurityInfo = false;
        }

        /// <summary>
        /// Controlの状態に合わせて表示を更新する。
        /// </summary>
        private void UpdateControlStatus()
        {
            // IntegratedSecurityがTrueの場合、windowsAuthRadioButtonを選択状態にする。
            // Trueでない場合は、sqlAuthRadioButtonを選択状態にして、UserIDとPasswordを入力状態にする。
            if (this.connectionStringBuilder.IntegratedSecurity)
            {
                // Windows auth shows blank credentials. Checking this button changes the SQL-auth
                // button's state, which can raise sqlAuthRadioButton_CheckedChanged and keep
                // IntegratedSecurity in step.
                this.windowsAuthRadioButton.Checked = true;
                this.uidTextBox.Text = String.Empty;
                this.pwdTextBox.Text = String.Empty;
            }
            else
            {
                this.sqlAuthRadioButton.Checked = true;
                this.uidTextBox.Text = this.connectionStringBuilder.UserID;
                this.pwdTextBox.Text = this.connectionStringBuilder.Password;
            }

            // PersistSecurityInfoがTrueの場合、保存するチェックボックスにチェックをする。
            // Trueでない場合は、保存するチェックボックスのチェックを外す。
            if (this.connectionStringBuilder.PersistSecurityInfo)
            {
                this.savePwdCheckBox.Checked = true;
            }
            else
            {
                this.savePwdCheckBox.Checked = false;
            }

            // サーバー認証のセキュリティグループを有効化/無効化する。
            this.UpdateAuthenticationGroupStatus();

            // Without a server, the whole database group is disabled and the mode selection below
            // is skipped.
            if (connectionStringBuilder.DataSource == null || connectionStringBuilder.DataSource == String.Empty)
            {
                foreach (Control ctlDataBaseGroup in this.databaseGroupBox.Controls)
                {
                    ctlDataBaseGroup.Enabled = false;
                }
                return;
            }

            // Re-enables the two mode buttons after an earlier no-server pass disabled them.
            if (!selectDBRadioButton.Enabled ||
                !attachDbFileTextBox.Enabled)
            {
                selectDBRadioButton.Enabled = true;
                attachDbFileRadioButton.Enabled = true;
            }

            // A non-empty AttachDBFilename selects the attach mode, and InitialCatalog is then the
            // logical name. The values are read first because checking a radio button clears them.
            string attachDbFileName = connectionStringBuilder.AttachDBFilename;
            string initialCatalog = connectionStringBuilder.InitialCatalog;
            if (attachDbFileName != null && attachDbFileName != String.Empty)
            {
                attachDbFileRadioButton.Checked = true;
                attachDbFileTextBox.Text = attachDbFileName;
                logicalNameTextBox.Text = initialCatalog;
            }
            else if (initialCatalog != null && initialCatalog != String.Empty)
            {
                selectDBRadioButton.Checked = true;
                // For example, "Data Source=srv1;Initial Catalog=db1" picks select mode and shows
                // db1 in the combo; adding AttachDBFilename=a.mdf would pick attach mode instead,
                // with db1 as the logical name.
                databaseComboBox.Text = initialCatalog;
            }
            else
            {
                // With neither value set, select mode is the default and the attach fields are
                // blank.
                selectDBRadioButton.Checked = true;
                attachDbFileTextBox.Text = String.Empty;
                logicalNameTextBox.Text = String.Empty;
            }

            // データベース指定のセキュリティグループを無効化/有効化する
            this.UpdateDatabaseGroupStatus();
        }

        /// <summary>
        /// データベース指定のセキュリティグループを無効化/有効化する
        /// </summary>
        private void UpdateDatabaseGroupStatus()
        {

            // Enabled states come only from which mode button is checked, so the inputs of both
            // modes are never enabled together.
            databaseComboBox.Enabled = this.selectDBRadioButton.Checked;

            Boolean attachDbFileStatus = this.attachDbFileRadioButton.Checked;
            logicalNameLabel.Enabled = attachDbFileTextBox.Enabled 
                = logicalNameTextBox.Enabled = attachDbFileStatus;

            browseButton.Enabled = attachDbFileStatus;
        }

        /// <summary>
        /// サーバー認証のセキュリティグループを無効化/有効化する
        /// </summary>
        private void UpdateAuthenticationGroupStatus()
        {

            // The credential boxes and their labels follow the SQL-auth button.
            pwdLabel.Enabled = this.pwdTextBox.Enabled= sqlAuthRadioButton.Checked;

            uidLabel.Enabled = this.uidTextBox.Enabled = sqlAuthRadioButton.Checked;
        }



        public override System.Data.Common.DbProviderFactory GetProviderFactory()
        {
            if (factory == null)
            {
                factory = System.Data.Common.DbProviderFactories.GetFactory("System.Data.SqlClient");
            }
            return factory;
        }

        #region event handler

        /// <summary>
        /// User typing resets the builder to defaults, keeping only the server; during the setter,
        /// the parsed values stay. In either case the database list and its text are cleared, since
        /// they belong to the previous server, and the display is refreshed.
        /// </summary>
        private void serverComboBox_TextChanged(object sender, EventArgs e)
        {
            if (!IsConnectionStringChanging)
            {
                this.SetDefaultConnectionStringBuilder();
                if (this.serverComboBox.Text != String.Empty)
                {
                    this.connectionStringBuilder.DataSource = this.serverComboBox.Text;
                }
            }
            this.InitializeDatabaseComboBox(true);
            this.UpdateControlStatus();
            NotifyConnectionStringChanged();

        }

        /// <summary>
        /// Raised on both check and uncheck, so it runs on every switch of authentication mode; the
        /// save check box is enabled only for SQL auth.
        /// </summary>
        private void sqlAuthRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            pwdLabel.Enabled = pwdTextBox.Enabled
                = savePwdCheckBox.Enabled = sqlAuthRadioButton.Checked;

            uidLabel.Enabled = uidTextBox.Enabled = sqlAuthRadioButton.Checked;
 
            // The builder stores the opposite of the SQL-auth choice.
            connectionStringBuilder.IntegratedSecurity = !sqlAuthRadioButton.Checked;


            //ＯＳ認証へ変更する場合、ユーザ名とパスワードの情報を削除する
            if (connectionStringBuilder.IntegratedSecurity)
            {
                // Null clears these entries, so switching to Windows auth leaves no user name or
                // password in the string and turns saving off.
                this.connectionStringBuilder["User Id"] = null;
                this.connectionStringBuilder["Password"] = null;
                this.connectionStringBuilder.PersistSecurityInfo = false;
            }

            // 認証情報が変化したので、データベース一覧を初期化する
            this.InitializeDatabaseComboBox(false);

            NotifyConnectionStringChanged();
      
        }

        /// <summary>
        /// データベースコンボに登録されたデータベースの再取得をして、表示を初期化する
        /// </summary>
        /// <param name="textClear"></param>
        private void InitializeDatabaseComboBox(bool textClear)
        {
            // ConnectionStringが変化するので、データベース一覧は次回のドロップダウン時に再取得する
            this.databaseComboBox.Items.Clear();

            // The list is always emptied, but the text is cleared only on a server change; a
            // credential change keeps the chosen database name.
            if (textClear)
            {
                this.databaseComboBox.Text = String.Empty;
            }

        }

        public override string ConnectionString
        {
            get
            {
                // With no server there is no usable string, so callers get empty text even though
                // the builder holds defaults such as Integrated Security.
                if (connectionStringBuilder.DataSource == null || connectionStringBuilder.DataSource == String.Empty)
                {
                    return String.Empty;
                }
                return connectionStringBuilder.ConnectionString;
            }
            set
            {
                // An equal string causes no reparse, refresh or notification.
                if (connectionStringBuilder.ConnectionString != value)
                {
                    // 動的な呼出されるのを防ぐために、ConnectionString の変更中に、フラグをたてる。
                    IsConnectionStringChanging = true;

                    // 入力された接続文字列をConnectionStringBuilderにセットする。
                    try
                    {
                        // A parse failure is ignored, and the following steps work with whatever
                        // the builder then holds.
                        connectionStringBuilder.ConnectionString = value;
                    }
                    catch
                    {
                    }

                    // ConnectionStringBuilderの内容が空の場合、デフォルト設定する。
                    if (connectionStringBuilder.ConnectionString == String.Empty)
                    {
                        // An empty input restores the Windows-auth defaults rather than leaving a
                        // bare builder.
                        this.SetDefaultConnectionStringBuilder();
                    }

                    // Raises serverComboBox_TextChanged if the text differs; the flag makes that
                    // handler skip its reset, but it still clears the database list.
                    serverComboBox.Text = connectionStringBuilder.DataSource;

                    // 変更したConnectionStringに従って、表示を更新する。
                    this.UpdateControlStatus();

                    // ConnectionStringを通知して、ConnectionStringを更新させる。
                    NotifyConnectionStringChanged();
                    IsConnectionStringChanging = false;
                }
            }
        }

        /// <summary>
        /// Uses GetTestConnectionString, so an unsaved SQL password still reaches the server;
        /// exceptions from Open go to the caller.
        /// </summary>
        public override void TestConnection()
        {
            //接続テストの実行
            string connectionStringForTestConnection = GetTestConnectionString();
            using (SqlConnection con =
            new SqlConnection(connectionStringForTestConnection))
            {
                con.Open();
            }
        }

        public override bool EnableAdvancedSettings()
        {
            return true;
        }

        /// <summary>
        /// Runs on both check and uncheck, so every switch between selecting and attaching blanks
        /// the text of the mode being left. UpdateDatabaseGroupStatus then sets the enabled states
        /// again from the checked button.
        /// </summary>
        private void selectDBRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            connectionStringBuilder["AttachDBFilename"] = null;
            connectionStringBuilder["InitialCatalog"] = null;
            if (selectDBRadioButton.Checked)
            {
                //DBを選択のラジオボタンが選択された時
                this.databaseComboBox.Enabled = true;
                this.attachDbFileTextBox.Enabled = false;
                this.attachDbFileTextBox.Text = String.Empty;
                logicalNameLabel.Enabled = false;
                logicalNameTextBox.Enabled = false;
                logicalNameTextBox.Text = String.Empty;
                browseButton.Enabled = false;
            }
            else
            {
                //Dbをアタッチのラジオボタンが選択された時
                this.databaseComboBox.Enabled = false;
                this.databaseComboBox.Text = String.Empty;

                attachDbFileTextBox.Enabled = true;
                logicalNameLabel.Enabled = true;
                logicalNameTextBox.Enabled = true;
                browseButton.Enabled = true;
            }
            this.UpdateDatabaseGroupStatus();
        }

        private void serverComboBox_DropDown(object sender, EventArgs e)
        {
            // Servers are listed only while the list is empty; refreshButton forces a new listing.
            if (this.serverComboBox.Items.Count == 0)
            {
                this.DataSourcesToComboBox(this.serverComboBox);
            }
        }

        //DBコンボボックスドロップダウンイベント
        private void databaseComboBox_DropDown(object sender, EventArgs e)
        {
            //アクセス可能なデータベース名一覧を取得する。
            if (this.databaseComboBox.Items.Count == 0)
            {
                //接続テストの実行
                string connectionStringForTestConnection = this.GetTestConnectionString();

                // Lists databases once per server and login: InitializeDatabaseComboBox empties
                // the items when either changes, so the next drop-down queries again.
                using (SqlConnection con =
                    new SqlConnection(connectionStringForTestConnection))
                {
                    try
                    {
                        con.Open();
                        SqlCommand cmd = con.CreateCommand();
                        // Asks the server for the databases the login can access, sorted by name;
                        // each row adds one item.
                        cmd.CommandText =
                            "SELECT name " +
                            "FROM master.dbo.sysdatabases " +
                            "WHERE HAS_DBACCESS(name) = 1 " +
                            "ORDER BY name";

                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                //databaseComboBoxのアイテムリストに、データベース名を追加する。
                                this.databaseComboBox.Items.Add(dr[0]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while opening or querying goes to ShowUIMessage with the
                        // exception text and is not rethrown.
                        ShowUIMessage(MessageBoxButtons.OK, MessageBoxIcon.Hand, ex.Message);
                    }
                }
            }
        }

        private string GetTestConnectionString()
        {
            string connectionStringForTestConnection;
            //保持セキュリティ情報「False」または　認証方式「OS」を回避し、接続可能な接続文字列を生成する
            connectionStringForTestConnection = connectionStringBuilder.ConnectionString;
            // Only SQL auth with saving off needs this, because the builder then lacks the
            // password. For example, "Data Source=srv1;Integrated Security=False;User
            // ID=u1;Persist Security Info=False" with box text "pw" gives a test string containing
            // Password=pw. Windows auth needs no password, and a saved one is already present.
            if (!connectionStringBuilder.PersistSecurityInfo
                && !connectionStringBuilder.IntegratedSecurity)
            {
                SqlConnectionStringBuilder testBuilder = new SqlConnectionStringBuilder(connectionStringForTestConnection);
                testBuilder.Password = this.pwdTextBox.Text;
                connectionStringForTestConnection = testBuilder.ConnectionString;
            }
            return connectionStringForTestConnection;
        }

        private void uidTextBox_TextChanged(object sender, EventArgs e)
        {
            // The user name is stored at once; the cached list belonged to the previous login, so
            // it is emptied but the chosen name is kept.
            connectionStringBuilder.UserID = uidTextBox.Text;
            this.InitializeDatabaseComboBox(false);
            NotifyConnectionStringChanged();
        }

        private void pwdTextBox_TextChanged(object sender, EventArgs e)
        {
            // Without saving, the password is neither written nor announced, but the list is still
            // reset because the login changed.
            if (connectionStringBuilder.PersistSecurityInfo)
            {
                connectionStringBuilder.Password = pwdTextBox.Text;
                NotifyConnectionStringChanged();
            }
            // 認証情報が変化したので、データベース一覧を初期化する
            this.InitializeDatabaseComboBox(false);
        }

        private void savePwdCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking copies the typed password into the builder; unticking removes it, keeping
            // the password out of the string.
            this.connectionStringBuilder.PersistSecurityInfo = savePwdCheckBox.Checked;
            if (savePwdCheckBox.Checked)
            {
                connectionStringBuilder.Password = pwdTextBox.Text;
            }
            else
            {
                this.connectionStringBuilder["Password"] = null;
            }

            NotifyConnectionStringChanged();
        }
        private void databaseComboBox_TextChanged(object sender, EventArgs e)
        {
            // In select mode, the chosen or typed database name becomes the catalog.
            connectionStringBuilder.InitialCatalog = databaseComboBox.Text;
            NotifyConnectionStringChanged();
        }


        private void refreshButton_Click(object sender, EventArgs e)
        {
            this.DataSourcesToComboBox(serverComboBox);
        }

        private void attachDbFileTextBox_TextChanged(object sender, EventArgs e)
        {
            this.connectionStringBuilder.AttachDBFilename = attachDbFileTextBox.Text;
            NotifyConnectionStringChanged();
        }

        private void logicalNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // The logical name of an attached file is stored in the same InitialCatalog setting
            // that select mode uses.
            this.connectionStringBuilder.InitialCatalog = this.logicalNameTextBox.Text;
            NotifyConnectionStringChanged();
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            // The dialog starts at the folder and file of the current path when the path can be
            // split; if the Path calls throw, it opens without them.
            OpenFileDialog ofd = new OpenFileDialog();

            String fileName = this.attachDbFileTextBox.Text;
            try
            {
                ofd.InitialDirectory = Path.GetDirectoryName(fileName);
                ofd.FileName = Path.GetFileName(fileName);
            }
            catch
            {
                ofd.InitialDirectory = null;
                ofd.FileName = null;
            }
            // Joins the two filter resources with '|', the separator the Filter property uses
            // between its parts.
            ofd.Filter = Properties.Resources.mdfFileFilter + "|" + Properties.Resources.allFileFilter;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // Only OK changes the box; its TextChanged handler then stores the path in the
                // builder.
                this.attachDbFileTextBox.Text = ofd.FileName;
            }
        }
        #endregion

        public override string HelpF1Keyword
        {
            get
            {
                return "environmentsetup.sqlclientconnectionstringbuilderdialog";
            }
        }
    }
}
