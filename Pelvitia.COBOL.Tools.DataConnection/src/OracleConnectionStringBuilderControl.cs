/*
 * Keeps an OracleConnectionStringBuilder in step with a server box, user and password boxes and a
 * save-password check box. The Export attributes register it through MEF as an
 * ICobolConnectionStringBuilderUI for the provider name "System.Data.OracleClient". Data flows
 * both ways. The ConnectionString setter parses into the builder and pushes values to the boxes
 * through UpdateControlStatus. Each box's event handler writes its own value back and calls
 * NotifyConnectionStringChanged. A password enters the builder only while saving is ticked, and
 * GetTestConnectionString adds the typed one for test connections.
 */
using System;
using System.Data.OracleClient;
using System.ComponentModel.Composition;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    [Export(typeof(ICobolConnectionStringBuilderUI))]
    [ExportMetadata("ProviderName", "System.Data.OracleClient")]
    internal partial class OracleConnectionStringBuilderControl : ConnectionStringBuilderControlBase
    {
        /// <summary>
        /// Created by InitializeBuilder, so it is null until that method runs, and every member
        /// that reads it depends on that order.
        /// </summary>
        private OracleConnectionStringBuilder connectionStringBuilder;
        /// <summary>
        /// True only while the ConnectionString setter runs, so serverTextBox_TextChanged can tell
        /// a programmatic text update from user typing and skip its reset.
        /// </summary>
        private bool IsConnectionStringChanging = false;

        public OracleConnectionStringBuilderControl()
        {
            this.InitializeComponent();
        }
        protected override void InitializeBuilder()
        {
            base.InitializeBuilder();
            connectionStringBuilder = new OracleConnectionStringBuilder();
            // Starts with passwords kept out of the stored string; pwdTextBox_TextChanged and
            // GetTestConnectionString both branch on this flag.
            connectionStringBuilder.PersistSecurityInfo = false;
        }

        public override System.Data.Common.DbProviderFactory GetProviderFactory()
        {
            return System.Data.Common.DbProviderFactories.GetFactory("System.Data.OracleClient");
        }

        public override string ConnectionString
        {
            get
            {
                    return this.connectionStringBuilder.ConnectionString;
            }
            set
            {
                // An equal string returns at once, so assigning the same value again neither
                // reparses nor raises a notification.
                if (connectionStringBuilder.ConnectionString != value)
                {
                    IsConnectionStringChanging = true;

                    // 入力された接続文字列をConnectionStringBuilderにセットする。
                    try
                    {
                        connectionStringBuilder.ConnectionString = value;
                    }
                    catch
                    {
                        // A string the builder cannot parse is discarded: the builder is emptied
                        // and then takes the default path below.
                        connectionStringBuilder.Clear();
                    }

                    // ConnectionStringBuilderの内容が空の場合、デフォルト設定する。
                    if (connectionStringBuilder.ConnectionString != null &&
                        connectionStringBuilder.ConnectionString == String.Empty)
                    {
                        this.SetDefaultConnectionBuilder();
                    }
                    // Writing the server box here is why the flag is raised: without it, the
                    // server handler would clear the builder that was just parsed.
                    this.UpdateControlStatus();
                    NotifyConnectionStringChanged();
                    IsConnectionStringChanging = false;
                }
            }
        }
        private void SetDefaultConnectionBuilder()
        {
            this.connectionStringBuilder.Clear();
        }
        /// <summary>
        /// Copies builder values into the boxes, showing null as empty. Setting the check box last
        /// can raise savePwdCheckBox_CheckedChanged when its state differs, which writes
        /// PersistSecurityInfo and the password back.
        /// </summary>
        private void UpdateControlStatus()
        {

            //ConnectionStringからデータソースをセットする。
                if (connectionStringBuilder.DataSource != null)
                {
                    this.serverTextBox.Text = connectionStringBuilder.DataSource;
                }
                else
                {
                    this.serverTextBox.Text = String.Empty;
                }


            // ConnectionStringからUserIDをセットする。
                if (this.connectionStringBuilder.UserID != null)
                {
                    this.uidTextBox.Text = this.connectionStringBuilder.UserID;
                }
                else
                {
                    this.uidTextBox.Text = String.Empty;
                }

            // ConnectionStringからPasswordをセットする。
                if (this.connectionStringBuilder.Password != null)
                {
                    this.pwdTextBox.Text = this.connectionStringBuilder.Password;
                }
                else
                {
                    this.pwdTextBox.Text = String.Empty;
                }

            //パスワードを保持するかどうかを保持する。
                savePwdCheckBox.Checked = connectionStringBuilder.PersistSecurityInfo;

        }

        /// <summary>
        /// Builds the connection from GetTestConnectionString, then opens and disposes it; any
        /// exception from Open reaches the caller.
        /// </summary>
        public override void TestConnection()
        {
            //接続テストの実行
            string connectionStringForTestConnection = GetTestConnectionString();

            using (OracleConnection con =
            new OracleConnection(connectionStringForTestConnection))
            {
                con.Open();
            }
        }

        public override bool EnableAdvancedSettings()
        {
            return true;
        }

        private string GetTestConnectionString()
        {
            string connectionStringForTestConnection;
            //保持セキュリティ情報「False」を回避し、接続可能な接続文字列を生成する
            connectionStringForTestConnection = connectionStringBuilder.ConnectionString;
            // With saving off, the builder holds no password, so a copy gets the typed one. For
            // example, "Data Source=db1;User ID=u1" with box text "pw" yields a test string
            // containing Password=pw, while the builder itself stays unchanged.
            if (!connectionStringBuilder.PersistSecurityInfo)
            {
                OracleConnectionStringBuilder testBuilder = new OracleConnectionStringBuilder(connectionStringForTestConnection);
                testBuilder.Password = this.pwdTextBox.Text;
                connectionStringForTestConnection = testBuilder.ConnectionString;
            }
            return connectionStringForTestConnection;
        }

        #region Event handler
        private void uidTextBox_TextChanged(object sender, EventArgs e)
        {
            // The user name is always stored, unlike the password.
            connectionStringBuilder.UserID = uidTextBox.Text;
            NotifyConnectionStringChanged();
        }

        private void pwdTextBox_TextChanged(object sender, EventArgs e)
        {
            // With saving off, the typed password stays only in the box and reaches a connection
            // only through GetTestConnectionString.
            if (this.connectionStringBuilder.PersistSecurityInfo)
            {
                connectionStringBuilder.Password = pwdTextBox.Text;
                NotifyConnectionStringChanged();
            }
        }

        private void savePwdCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking copies the current box text into the builder; unticking removes the Password
            // entry, so the string carries a password only while the box is ticked.
            this.connectionStringBuilder.PersistSecurityInfo = savePwdCheckBox.Checked;
            if (savePwdCheckBox.Checked)
            {
                this.connectionStringBuilder.Password = pwdTextBox.Text;
            }
            else
            {
                this.connectionStringBuilder["Password"] = null;
            }
            NotifyConnectionStringChanged();
        }
        private void serverTextBox_TextChanged(object sender, EventArgs e)
        {
            // Skipped during the ConnectionString setter. When the user types, the builder is
            // cleared, so the user name and password are dropped and only the new data source is
            // kept. An empty box leaves no Data Source at all, and the refresh then blanks the
            // other boxes.
            if (!this.IsConnectionStringChanging)
            {
                this.SetDefaultConnectionBuilder();

                if (this.serverTextBox.Text != String.Empty)
                {
                    this.connectionStringBuilder.DataSource = this.serverTextBox.Text;
                }
                this.UpdateControlStatus();
                NotifyConnectionStringChanged();
            }
        }
        #endregion

		public override string HelpF1Keyword
		{
			get
			{
				return "environmentsetup.oracleclientconnectionstringbuilderdialog";
			}
		}
    }
}
