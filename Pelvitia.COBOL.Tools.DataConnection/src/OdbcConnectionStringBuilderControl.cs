/*
 * Provides the Windows Forms editor for ODBC connection strings, kept in an
 * OdbcConnectionStringBuilder. The combo box lists the data source names found by
 * OdbcUtility.EnumerateDataSourceNames, plus two extra entries for editing and for creating a
 * string. The ConnectionString setter parses the incoming string, selects the matching entry in
 * the combo and copies UID and PWD into the logon boxes. While it runs, IsConnectionStringChanging
 * is set, so the combo's selection handler keeps the parsed builder instead of replacing it. The
 * edit button either opens the driver's setup dialog for the chosen data source or runs
 * SQLDriverConnect to assemble a string. The logon box values are added only to the string used by
 * TestConnection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Data.Odbc;
using System.Text;
using System.Windows.Forms;
using ODBC32Native =  Pelvitia.COBOL.Tools.DataConnection.Interop.ODBC32Native;
using Pelvitia.COBOL.Tools.DataConnection.Properties;
using Pelvitia.COBOL.Tools.Configuration.UI;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    /// <summary>
    /// Registered for MEF composition as an ICobolConnectionStringBuilderUI, tagged with the same
    /// ODBC provider invariant name that GetProviderFactory passes to DbProviderFactories.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(ICobolConnectionStringBuilderUI))]
    [System.ComponentModel.Composition.ExportMetadata("ProviderName", "System.Data.Odbc")]
    internal sealed class OdbcConnectionStringBuilderControl : ConnectionStringBuilderControlBase
    {
        /// <summary>
        /// Extra combo entries, added after the real data source names, that stand for "edit/build
        /// a string" and "start a new string" rather than a DSN.
        /// </summary>
        private static readonly string EditDSN = Resources.editDSN;
        private static readonly string NewDSN = Resources.newDSN;

        /// <summary>
        /// Request codes for SQLConfigDataSource; ConfigDataSource picks one by the data source's
        /// IsSystemDSN flag.
        /// </summary>
        private const ushort ODBC_CONFIG_DSN = 2;
        private const ushort ODBC_CONFIG_SYS_DSN = 5;

        private OdbcConnectionStringBuilder connectionStringBuilder;
        /// <summary>
        /// True while the setter or the refresh button changes the combo, so
        /// dsnComboBox_SelectedIndexChanged does not reset the builder to a bare DSN.
        /// </summary>
        private bool IsConnectionStringChanging;

        private IContainer components;
        private Label label1;
        private ComboBox dsnComboBox;
        private Button editButton;
        private Button refreshButton;

        public OdbcConnectionStringBuilderControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts with an empty builder, fills the list and preselects the edit entry; that
        /// selection reaches the change handler, which leaves the builder untouched and only raises
        /// the change notice.
        /// </summary>
        protected override void InitializeBuilder()
        {
            base.InitializeBuilder();

            connectionStringBuilder = new OdbcConnectionStringBuilder();

            EnumerateDataSources();
            this.dsnComboBox.SelectedItem = EditDSN;
        }

        private void EnumerateDataSources()
        {
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            // The list is only appended to, so callers that refresh must clear the combo items
            // first or names would be listed twice.
            OdbcDataSourceNameCollection allDSNs = OdbcUtility.EnumerateDataSourceNames();

            foreach(string dsn in allDSNs.Keys)
            {
                this.dsnComboBox.Items.Add(dsn);
            }
            // The combo is Sorted, so these two entries take their alphabetical place among the
            // data source names rather than staying at the end.
            this.dsnComboBox.Items.Add(EditDSN);
            this.dsnComboBox.Items.Add(NewDSN);

            Cursor.Current = oldCursor;
        }

        public override DbProviderFactory GetProviderFactory()
        {
            return DbProviderFactories.GetFactory("System.Data.Odbc");
        }

        public override string ConnectionString
        {
            get
            {
                return connectionStringBuilder.ConnectionString;
            }
            set
            {
                // Skipping an unchanged value avoids re-parsing, reselecting and a redundant
                // change notice.
                if (connectionStringBuilder.ConnectionString != value)
                {
                    IsConnectionStringChanging = true;

                    try
                    {
                        connectionStringBuilder.ConnectionString = value;
                    }
                    catch
                    {
                        // A string the builder rejects leaves it empty rather than half-filled.
                        connectionStringBuilder.Clear();
                    }

                    // Runs with the flag set, so selecting an existing DSN here keeps the other
                    // keywords just parsed.
                    SelectDSN();

                    try
                    {
                        // Any exception from reading the key, as well as a null value, leaves the
                        // box empty.
                        if (connectionStringBuilder["UID"] != null)
                        {
                            this.uidTextBox.Text = connectionStringBuilder["UID"].ToString();
                        }
                        else
                        {
                            this.uidTextBox.Text = string.Empty;
                        }
                    }
                    catch
                    {
                        this.uidTextBox.Text = string.Empty;
                    }

                    try
                    {
                        if (connectionStringBuilder["PWD"] != null)
                        {
                            this.pwdTextBox.Text = connectionStringBuilder["PWD"].ToString();
                        }
                        else
                        {
                            this.pwdTextBox.Text = string.Empty;
                        }
                    }
                    catch
                    {
                        this.pwdTextBox.Text = string.Empty;
                    }

                    NotifyConnectionStringChanged();

                    IsConnectionStringChanging = false;
                }
            }
        }

        /// <summary>
        /// Maps the builder's Dsn to the combo: a listed name is selected, an unlisted one clears
        /// the selection (index -1), and an empty Dsn selects the edit entry. For example,
        /// "DSN=Payroll" with no Payroll data source on this machine leaves the combo blank.
        /// </summary>
        private void SelectDSN()
        {
            if (connectionStringBuilder.Dsn != null && connectionStringBuilder.Dsn != string.Empty)
            {
                if (this.dsnComboBox.Items.Contains(connectionStringBuilder.Dsn))
                {
                    this.dsnComboBox.SelectedItem = connectionStringBuilder.Dsn;
                }
                else
                {
                    this.dsnComboBox.SelectedIndex = -1;
                }
            }
            else
            {
                this.dsnComboBox.SelectedItem = EditDSN;
            }
        }

        /// <summary>
        /// Opens and immediately disposes a connection; exceptions from Open pass to the caller as
        /// the test failure.
        /// </summary>
        public override void TestConnection()
        {
            string connectionString = GetTestConnectionString();
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                conn.Open();
            }
        }

        public override bool EnableAdvancedSettings()
        {
            return true;
        }

        /// <summary>
        /// Appends the logon boxes to the builder's string without storing them in the builder. For
        /// example, a builder string "DSN=Sales" with user "u1" and password "p1" becomes
        /// "DSN=Sales;UID=u1;PWD=p1".
        /// </summary>
        private string GetTestConnectionString()
        {
            string connectionString = connectionStringBuilder.ConnectionString;

            try
            {
                if (this.uidTextBox.Text != null && this.uidTextBox.Text != string.Empty)
                {
                    connectionString += ";UID=";
                    connectionString += this.uidTextBox.Text;
                }
            }
            catch
            {
            }

            try
            {
                if (this.pwdTextBox.Text != null && this.pwdTextBox.Text != string.Empty)
                {
                    connectionString += ";PWD=";
                    connectionString += this.pwdTextBox.Text;
                }
            }
            catch
            {
            }

            return connectionString;
        }

        /// <summary>
        /// The edit entry changes nothing; the new entry empties the builder; a real DSN, outside
        /// the setter, replaces the whole builder with just that DSN. Every path raises the change
        /// notice.
        /// </summary>
        private void dsnComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selectedDsn = this.dsnComboBox.SelectedItem as string;
            if (selectedDsn != EditDSN)
            {
                if (selectedDsn == NewDSN)
                {
                    connectionStringBuilder.Clear();
                }
                else if(!IsConnectionStringChanging)
                {
                    connectionStringBuilder.Clear();
                    connectionStringBuilder.Dsn = selectedDsn;
                }
            }

            NotifyConnectionStringChanged();
        }

        /// <summary>
        /// Calls SQLDriverConnect with this control as parent window for the driver's dialogs. With
        /// no current string it uses SQL_DRIVER_COMPLETE and no input; otherwise it passes the
        /// current string with SQL_DRIVER_PROMPT. Returns the completed string, or null when the
        /// user cancels (SQL_NO_DATA) or on error after the diagnostics are shown.
        /// </summary>
        public string BuildOdbcConnectionString()
        {
            string builtConnectionString = null;

            using (ODBC32Native.SQLHDBC hdbc = new ODBC32Native.SQLHDBC())
            {
                string oldConnectionString = this.connectionStringBuilder.ConnectionString;
                // Output buffer of 1024 characters; cch receives the length the driver reports for
                // the result.
                using (OdbcBuffer<char> buffer = new OdbcBuffer<char>(1024))
                {
                    short cch = 0;
                    ODBC32Native.SQLRETURN sqlreturn = ODBC32Native.SQLRETURN.SQL_SUCCESS;
                    if (oldConnectionString == null || oldConnectionString == string.Empty)
                    {
                        sqlreturn = ODBC32Native.SQLDriverConnect(
                            hdbc,
                            this.Handle,
                            null,
                            0,
                            buffer.Block,
                            (short)buffer.Length,
                            out cch,
                            ODBC32Native.SQLDRIVER_COMPLETION.SQL_DRIVER_COMPLETE);
                    }
                    else
                    {
                        sqlreturn = ODBC32Native.SQLDriverConnect(
                            hdbc,
                            this.Handle,
                            oldConnectionString,
                            (short)oldConnectionString.Length,
                            buffer.Block,
                            (short)buffer.Length,
                            out cch,
                            ODBC32Native.SQLDRIVER_COMPLETION.SQL_DRIVER_PROMPT);
                    }
                    switch (sqlreturn)
                    {
                        case ODBC32Native.SQLRETURN.SQL_SUCCESS:
                        case ODBC32Native.SQLRETURN.SQL_SUCCESS_WITH_INFO:
                            // Takes the reported number of characters and drops any trailing NUL
                            // terminators.
                            builtConnectionString = new string(buffer.Block, 0, cch);
                            builtConnectionString = builtConnectionString.TrimEnd(new char[] { '\0' });
                            break;
                        case ODBC32Native.SQLRETURN.SQL_NO_DATA:
                            break;
                        default:
                            ShowErrorMessage(hdbc);
                            break;
                    }
                    // Runs on every outcome, before the connection handle is disposed.
                    ODBC32Native.SQLDisconnect(hdbc);
                }
            }

            return builtConnectionString;
        }

        /// <summary>
        /// Reads the connection handle's diagnostic records from number 1 upward until SQL_NO_DATA,
        /// keeps each distinct message once in order, and shows them in one error box, one per
        /// line.
        /// </summary>
        private void ShowErrorMessage(ODBC32Native.SQLHDBC hdbc)
        {
            using (OdbcBuffer<char> buffSqlState = new OdbcBuffer<char>(6))
            {
                using (OdbcBuffer<char> buffMessageBuff = new OdbcBuffer<char>(512))
                {
                    int pfNativeError = 0;
                    short iRecNumber = 1;
                    short cbTextLength = 0;

                    List<string> messages = new List<string>();
                    for (ODBC32Native.SQLRETURN sqlReturn = ODBC32Native.SQLGetDiagRec(ODBC32Native.SQLHANDLE_TYPE.SQL_HANDLE_DBC, hdbc, iRecNumber, buffSqlState.Block, out pfNativeError, buffMessageBuff.Block, (short)buffMessageBuff.Length, out cbTextLength);
                        sqlReturn != ODBC32Native.SQLRETURN.SQL_NO_DATA;
                        sqlReturn = ODBC32Native.SQLGetDiagRec(ODBC32Native.SQLHANDLE_TYPE.SQL_HANDLE_DBC, hdbc, ++iRecNumber, buffSqlState.Block, out pfNativeError, buffMessageBuff.Block, (short)buffMessageBuff.Length, out cbTextLength))
                    {
                        string message = new string(buffMessageBuff.Block, 0, cbTextLength);
                        message = message.TrimEnd(new char[] { '\0' });

                        if (!messages.Contains(message))
                        {
                            messages.Add(message);
                        }
                    }

                    StringBuilder messageBuild = new StringBuilder();
                    foreach (string message in messages)
                    {
                        messageBuild.Append(message);
                        messageBuild.AppendLine();
                    }

                    ShowUIMessage(
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        messageBuild.ToString());
                }
            }
        }

        /// <summary>
        /// Wired to editButton. With a DSN chosen it opens that data source's setup dialog;
        /// otherwise it builds a string through the driver dialogs.
        /// </summary>
        private void buildButton_Click(object sender, EventArgs e)
        {
            if(connectionStringBuilder.Dsn != null && connectionStringBuilder.Dsn != string.Empty)
            {
                ConfigDataSource();
            }
            else
            {
                string connectionString = BuildOdbcConnectionString();
                if (connectionString != null)
                {
                    // After a successful build the list is reloaded so any data source created
                    // meanwhile appears, then the result goes through the setter so the combo and
                    // logon boxes follow it.
                    this.dsnComboBox.Items.Clear();
                    EnumerateDataSources();

                    ConnectionString = connectionString;
                }
            }
        }

        /// <summary>
        /// Enumerates again and acts only if the builder's DSN still exists. The description
        /// captured during enumeration is passed as the driver argument and "DSN=name" as the
        /// attribute string; exceptions from the call are ignored.
        /// </summary>
        private void ConfigDataSource()
        {
            OdbcDataSourceNameCollection allDSNs = OdbcUtility.EnumerateDataSourceNames();
            if (allDSNs.ContainsKey(connectionStringBuilder.Dsn))
            {
                try
                {
                    OdbcDataSourceName dsn = allDSNs[connectionStringBuilder.Dsn];
                    string attributes = string.Format("DSN={0}", connectionStringBuilder.Dsn);
                    ODBC32Native.SQLConfigDataSource(
                        this.Handle,
                        dsn.IsSystemDSN ? ODBC_CONFIG_SYS_DSN : ODBC_CONFIG_DSN,
                        dsn.Description,
                        attributes );
                }
                catch
                {
                }
            }
        }

        private void uidTextBox_TextChanged(object sender, EventArgs e)
        {
        }

        private void pwdTextBox_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reloads the list and reselects the builder's DSN; the flag stops the resulting selection
        /// change from resetting the builder, and finally clears it even if enumeration throws.
        /// </summary>
        private void refreshButton_Click(object sender, EventArgs e)
        {
            IsConnectionStringChanging = true;
            try
            {
                this.dsnComboBox.Items.Clear();
                EnumerateDataSources();

                SelectDSN();
            }
            finally
            {
                IsConnectionStringChanging = false;
            }
        }

        /// <summary>
        /// Help keyword the host can use for F1 on this control.
        /// </summary>
        public override string HelpF1Keyword
        {
            get
            {
                return @"environmentsetup.odbcconnectionstringbuilderdialog";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout; editButton's Click goes to buildButton_Click and the combo is a
        /// sorted drop-down list, so only listed entries can be chosen.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OdbcConnectionStringBuilderControl));
            this.label1 = new Label();
            this.dsnComboBox = new ComboBox();
            this.editButton = new Button();
            this.refreshButton = new Button();
            this.logonGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // logonGroupBox
            // 
            resources.ApplyResources(this.logonGroupBox, "logonGroupBox");
            // 
            // pwdTextBox
            // 
            resources.ApplyResources(this.pwdTextBox, "pwdTextBox");
            this.pwdTextBox.TextChanged += new EventHandler(this.pwdTextBox_TextChanged);
            // 
            // uidTextBox
            // 
            resources.ApplyResources(this.uidTextBox, "uidTextBox");
            this.uidTextBox.TextChanged += new EventHandler(this.uidTextBox_TextChanged);
            // 
            // pwdLabel
            // 
            resources.ApplyResources(this.pwdLabel, "pwdLabel");
            // 
            // uidLabel
            // 
            resources.ApplyResources(this.uidLabel, "uidLabel");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // dsnComboBox
            // 
            this.dsnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.dsnComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.dsnComboBox, "dsnComboBox");
            this.dsnComboBox.Name = "dsnComboBox";
            this.dsnComboBox.Sorted = true;
            this.dsnComboBox.SelectedIndexChanged += new EventHandler(this.dsnComboBox_SelectedIndexChanged);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new EventHandler(this.buildButton_Click);
            // 
            // refreshButton
            // 
            resources.ApplyResources(this.refreshButton, "refreshButton");
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new EventHandler(this.refreshButton_Click);
            // 
            // OdbcConnectionStringBuilderControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.dsnComboBox);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.label1);
            this.Name = "OdbcConnectionStringBuilderControl";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.refreshButton, 0);
            this.Controls.SetChildIndex(this.editButton, 0);
            this.Controls.SetChildIndex(this.dsnComboBox, 0);
            this.Controls.SetChildIndex(this.logonGroupBox, 0);
            this.logonGroupBox.ResumeLayout(false);
            this.logonGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
