/*
 * Provides the OLE DB editor counterpart, holding the string in an OleDbConnectionStringBuilder.
 * It reads the installed providers once from the OLE DB enumerator, with SQLOLEDB as the default
 * when present, and shows them in a sorted combo box. The ConnectionString setter parses the
 * string, falls back to the default provider when the string is empty, and selects the matching
 * provider by name, ProgID or versioned name. It enables the logon boxes only when the string
 * carries user or password keywords. The edit button opens the OLE DB Data Links dialog, seeded
 * with the current provider and string, and feeds the result back through the setter. Typing in
 * the logon boxes writes back into the builder, with the password kept out of it unless Persist
 * Security Info is on.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Pelvitia.COBOL.Tools.DataConnection.Interop;
using Pelvitia.COBOL.Tools.Configuration.UI;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    /// <summary>
    /// Registered for MEF composition as an ICobolConnectionStringBuilderUI, tagged with the OLE DB
    /// provider invariant name also used by GetProviderFactory.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(ICobolConnectionStringBuilderUI))]
    [System.ComponentModel.Composition.ExportMetadata("ProviderName", "System.Data.OleDb")]
    internal sealed class OleDbConnectionStringBuilderControl : ConnectionStringBuilderControlBase
    {
        /// <summary>
        /// SOURCES_TYPE values that EnumerateProviders keeps; other rows from the enumerator are
        /// skipped.
        /// </summary>
        private const int DBSOURCETYPE_DATASOURCE_TDP = 1;
        private const int DBSOURCETYPE_DATASOURCE_MDP = 3;
        /// <summary>
        /// Flags for PromptDataSource; the property sheet is the normal choice and the wizard is
        /// the fallback, always combined with the flag that disables provider selection.
        /// </summary>
        private const int DBPROMPTOPTIONS_WIZARDSHEET = 1;
        private const int DBPROMPTOPTIONS_PROPERTYSHEET = 2;
        private const int DBPROMPTOPTIONS_DISABLE_PROVIDER_SELECTION = 16;
        /// <summary>
        /// HRESULT compared with COMException.ErrorCode to choose the wizard fallback in
        /// BuildOleDbConnectionString.
        /// </summary>
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        private OleDbConnectionStringBuilder connectionStringBuilder;
        /// <summary>
        /// Keyed by the enumerator's SOURCES_NAME; filled once and never cleared.
        /// </summary>
        private Dictionary<string, OleDbProviderNames> providers;
        /// <summary>
        /// Stays null when no enumerated provider has the requested default name, in which case no
        /// provider is forced into an empty string.
        /// </summary>
        private OleDbProviderNames defaultProvider;
        /// <summary>
        /// True while the setter runs, so the provider combo's selection handler does not feed its
        /// choice back into the setter.
        /// </summary>
        private bool IsConnectionStringChanging;

        private IContainer components;
        private Button editButton;
        private Label label1;
        private ComboBox oledbProviderComboBox;

        public OleDbConnectionStringBuilderControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The builder is new and empty here, so the default provider is set whenever one was
        /// found. Setting SelectedItem can fire the selection handler, which rewrites the string as
        /// "Provider=name" through the setter. The logon boxes are then reset to empty and
        /// disabled.
        /// </summary>
        protected override void InitializeBuilder()
        {
            base.InitializeBuilder();

            connectionStringBuilder = new OleDbConnectionStringBuilder();

            EnumerateProviders("SQLOLEDB");
            if (connectionStringBuilder.ConnectionString == string.Empty && defaultProvider != null)
            {
                connectionStringBuilder.Provider = defaultProvider.Name;
            }

            oledbProviderComboBox.Items.Clear();
            foreach (OleDbProviderNames provider in providers.Values)
            {
                oledbProviderComboBox.Items.Add(provider);
            }
            oledbProviderComboBox.SelectedItem = defaultProvider;

            InitLogonGroupBox();
        }

        /// <summary>
        /// Only the first call does any work. Each kept row becomes one OleDbProviderNames entry;
        /// the first row wins when a name repeats.
        /// </summary>
        void EnumerateProviders(string defaultProviderName)
        {
            if (providers == null)
            {
                Cursor oldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                providers = new Dictionary<string, OleDbProviderNames>();

                using (OleDbDataReader reader = OleDbEnumerator.GetEnumerator(Type.GetTypeFromCLSID(OleDBNative.CLSID_OLEDB_ENUMERATOR)))
                {
                    DataTable dataSources = new DataTable();
                    dataSources.Load(reader);

                    foreach (DataRow dataSource in dataSources.Rows)
                    {
                        int sourcesType = (int)dataSource["SOURCES_TYPE"];
                        if (sourcesType == DBSOURCETYPE_DATASOURCE_TDP || sourcesType == DBSOURCETYPE_DATASOURCE_MDP)
                        {
                            string sourceName = dataSource["SOURCES_NAME"].ToString();
                            string sourceClsid = dataSource["SOURCES_CLSID"].ToString();
                            string sourceDescription = dataSource["SOURCES_DESCRIPTION"].ToString();

                            string sourceProgId = null;

                            // MSDASQL rows are left out of the list entirely.
                            if (!sourceName.Equals("MSDASQL", StringComparison.OrdinalIgnoreCase))
                            {
                                try
                                {
                                    // The ProgID is the default value of
                                    // HKEY_CLASSES_ROOT\CLSID\{clsid}\ProgID; registry errors are
                                    // ignored and the source name is used instead.
                                    string progIdKey = string.Format(@"CLSID\{0}\ProgID", sourceClsid);
                                    using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(progIdKey))
                                    {
                                        if (key != null)
                                        {
                                            sourceProgId = key.GetValue(null) as string;
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                if (sourceProgId == null)
                                {
                                    sourceProgId = sourceName;
                                }

                                if (!providers.ContainsKey(sourceName))
                                {
                                    OleDbProviderNames provider = new OleDbProviderNames(sourceName, sourceProgId, sourceClsid, sourceDescription);
                                    providers.Add(sourceName, provider);

                                    // Case-insensitive, so a provider named "sqloledb" still
                                    // becomes the default for "SQLOLEDB".
                                    if (sourceName.Equals(defaultProviderName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        defaultProvider = providers[sourceName];
                                    }
                                }
                            }
                        }
                    }
                }

                Cursor.Current = oldCursor;
            }
        }

        public override DbProviderFactory GetProviderFactory()
        {
            return DbProviderFactories.GetFactory("System.Data.OleDb");
        }

        public override string ConnectionString
        {
            get
            {
                // A string without a Data Source reads back as empty, e.g. "Provider=SQLOLEDB"
                // alone returns "". The setter compares against the builder's own string, not this
                // getter.
                if (connectionStringBuilder.DataSource != null && connectionStringBuilder.DataSource != string.Empty)
                {
                    return connectionStringBuilder.ConnectionString;
                }

                return string.Empty;
            }
            set
            {
                if (connectionStringBuilder.ConnectionString != value)
                {
                    IsConnectionStringChanging = true;

                    try
                    {
                        connectionStringBuilder.ConnectionString = value;
                    }
                    catch
                    {
                        connectionStringBuilder.Clear();
                    }

                    try
                    {
                        // An empty or rejected string ends up as just the default provider, so the
                        // combo always has a provider to show when one was found.
                        if (connectionStringBuilder.ConnectionString == string.Empty && defaultProvider != null)
                        {
                            connectionStringBuilder.Provider = defaultProvider.Name;
                        }
                    }
                    catch (Exception exception)
                    {
                        ShowUIMessage(
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error,
                            exception.Message);

                        // After reporting the error the builder is rebuilt from scratch with only
                        // the default provider.
                        connectionStringBuilder.Clear();
                        if (defaultProvider != null)
                        {
                            connectionStringBuilder.Provider = defaultProvider.Name;
                        }
                    }

                    // Exact key lookup first; otherwise SearchProvider tries looser matches. For
                    // example "SQLOLEDB.1" is not a key but matches SQLOLEDB through the "name."
                    // prefix rule. No match leaves the combo empty.
                    string currentProviderName = connectionStringBuilder.Provider;
                    if (providers.ContainsKey(currentProviderName))
                    {
                        oledbProviderComboBox.SelectedItem = providers[currentProviderName];
                    }
                    else
                    {
                        oledbProviderComboBox.SelectedIndex = -1;

                        OleDbProviderNames provider = SearchProvider(currentProviderName);
                        if (provider != null)
                        {
                            oledbProviderComboBox.SelectedItem = provider;
                        }
                    }

                    // Keyword aliases are tried in order. The first one present enables the box,
                    // and the first non-empty one fills it and stops the search. Filling the box
                    // raises uidTextBox_TextChanged, which writes the value back under "User Id".
                    string[] uidKeys = { "User Id", "UID", "User" };
                    string[] pwdKeys = { "Password", "PWD" };

                    uidTextBox.Enabled = false;
                    pwdTextBox.Enabled = false;

                    foreach (string uidKey in uidKeys)
                    {
                        try
                        {
                            if (connectionStringBuilder[uidKey] != null)
                            {
                                uidTextBox.Enabled = true;
                                string uidText = connectionStringBuilder[uidKey].ToString();
                                if (uidText != string.Empty)
                                {
                                    this.uidTextBox.Text = uidText;
                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    // The password box is only considered when a user keyword was found; without
                    // one both boxes are emptied and disabled.
                    if (uidTextBox.Enabled)
                    {
                        foreach (string pwdKey in pwdKeys)
                        {
                            try
                            {
                                if (connectionStringBuilder[pwdKey] != null)
                                {
                                    pwdTextBox.Enabled = true;
                                    string pwdText = connectionStringBuilder[pwdKey].ToString();
                                    if (pwdText != string.Empty)
                                    {
                                        this.pwdTextBox.Text = pwdText;
                                        break;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        // A user keyword without any password keyword leaves the password box
                        // disabled and empty.
                        if (!pwdTextBox.Enabled)
                        {
                            this.pwdTextBox.Text = string.Empty;
                        }
                    }
                    else
                    {
                        InitLogonGroupBox();
                    }

                    NotifyConnectionStringChanged();

                    IsConnectionStringChanging = false;
                }
            }
        }

        /// <summary>
        /// Returns the first provider, in dictionary order, whose Name or ProgID equals the given
        /// name, or whose Name followed by "." starts it, all case-insensitive; null when none
        /// match.
        /// </summary>
        private OleDbProviderNames SearchProvider(string specifiedProviderName)
        {
            OleDbProviderNames providerNames = null;

            foreach (OleDbProviderNames provider in providers.Values)
            {
                if (specifiedProviderName.Equals(provider.Name, StringComparison.OrdinalIgnoreCase))
                {
                    providerNames = provider;
                    break;
                }
                else if (specifiedProviderName.Equals(provider.ProgID, StringComparison.OrdinalIgnoreCase))
                {
                    providerNames = provider;
                    break;
                }
                else if (specifiedProviderName.StartsWith(provider.Name + ".", StringComparison.OrdinalIgnoreCase))
                {
                    providerNames = provider;
                    break;
                }
            }

            return providerNames;
        }

        /// <summary>
        /// Setting Text here raises the TextChanged handlers like any other change.
        /// </summary>
        private void InitLogonGroupBox()
        {
            this.uidTextBox.Enabled = false;
            this.uidTextBox.Text = string.Empty;
            this.pwdTextBox.Enabled = false;
            this.pwdTextBox.Text = string.Empty;
        }

        public override void TestConnection()
        {
            string connectionString = GetTestConnectionString();
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
            }
        }

        public override bool EnableAdvancedSettings()
        {
            return true;
        }

        /// <summary>
        /// When Persist Security Info is off, pwdTextBox_TextChanged never stores the password, so
        /// it is appended here. For example "Provider=SQLOLEDB;Data Source=s1" with password "p"
        /// becomes "Provider=SQLOLEDB;Data Source=s1;Password=p".
        /// </summary>
        private string GetTestConnectionString()
        {
            string connectionString = connectionStringBuilder.ConnectionString;
            if (connectionStringBuilder.PersistSecurityInfo == false)
            {
                connectionString += ";Password=";
                connectionString += this.pwdTextBox.Text;
            }

            return connectionString;
        }

        /// <summary>
        /// A null or empty result means cancel or error, and the current string is kept.
        /// </summary>
        private void dataLinksButton_Click(object sender, EventArgs e)
        {
            string newConnectionString = BuildOleDbConnectionString();
            
            if (newConnectionString != null && newConnectionString != string.Empty)
            {
                ConnectionString = newConnectionString;
            }
        }

        /// <summary>
        /// Creates the Data Links COM object and uses its IDataInitialize and IDBPromptInitialize
        /// interfaces. It first creates a data source for the current provider's CLSID (Guid.Empty
        /// when the provider is not listed) and loads the current string into it. It then shows the
        /// dialog and reads back the initialization string, with the password included.
        /// </summary>
        private string BuildOleDbConnectionString()
        {
            Type clsidDataLinks = Type.GetTypeFromCLSID(OleDBNative.CLSID_DataLinks);
            IDataInitialize dataInitialize = (Activator.CreateInstance(clsidDataLinks)) as IDataInitialize;

            int nPromptOptions = DBPROMPTOPTIONS_PROPERTYSHEET;

            object dataSourceObject = null;
            IDbPromptInitialize dbPromptInitialize = dataInitialize as IDbPromptInitialize;
            try
            {
                Guid providerClsid = Guid.Empty;
                OleDbProviderNames providerName = SearchProvider(connectionStringBuilder.Provider);
                if (providerName != null)
                {
                    providerClsid = providers[providerName.Name].Clsid;
                }
                dataInitialize.CreateDBInstance(
                            ref providerClsid,
                            null,
                            OleDBNative.CLSCTX_INPROC_SERVER,
                            null,
                            ref OleDBNative.IID_IDBProperties,
                            out dataSourceObject);
                dataInitialize.GetDataSource(
                            null,
                            OleDBNative.CLSCTX_INPROC_SERVER,
                            connectionStringBuilder.ConnectionString,
                            ref OleDBNative.IID_IDBProperties,
                            ref dataSourceObject);
            }
            catch (COMException comException)
            {
                // When the class is not registered, the dialog still opens, as the wizard, instead
                // of the property sheet; any other COM error is shown and ends the build.
                if (comException.ErrorCode == REGDB_E_CLASSNOTREG)
                {
                    nPromptOptions = DBPROMPTOPTIONS_WIZARDSHEET;
                }
                else
                {
                    ShowUIMessage(
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        comException.Message);
                    return null;
                }
            }

            try
            {
                // Worked values: property sheet 2 | 16 = 18, wizard fallback 1 | 16 = 17.
                nPromptOptions |= DBPROMPTOPTIONS_DISABLE_PROVIDER_SELECTION;
                dbPromptInitialize.PromptDataSource(
                    null,
                    this.Handle,
                    nPromptOptions,
                    0,
                    IntPtr.Zero,
                    null,
                    ref OleDBNative.IID_IDBProperties,
                    ref dataSourceObject);
            }
            catch (Exception exception)
            {
                // Cancelling the dialog returns null without a message; other failures are shown
                // first.
                if (exception is COMException && ((COMException)exception).ErrorCode == OleDBNative.DB_E_CANCELED)
                {
                    return null;
                }

                ShowUIMessage(
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    exception.Message);
                return null;
            }

            string connectionString = null;
            dataInitialize.GetInitializationString(
                dataSourceObject,
                true,
                out connectionString);

            return connectionString;
        }

        /// <summary>
        /// Ignored while the setter runs. A user choice discards the whole current string and
        /// restarts from "Provider=name" through the setter, which also disables the logon boxes
        /// because no user keyword is present.
        /// </summary>
        private void oledbProviderComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!IsConnectionStringChanging)
            {
                OleDbProviderNames provider = oledbProviderComboBox.SelectedItem as OleDbProviderNames;
                if (provider != null)
                {
                    connectionStringBuilder.Clear();
                    ConnectionString = "Provider=" + provider.Name;
                    NotifyConnectionStringChanged();
                }
            }
        }

        /// <summary>
        /// Every edit, including programmatic ones from the setter, writes the box into the builder
        /// under "User Id".
        /// </summary>
        private void uidTextBox_TextChanged(object sender, EventArgs e)
        {
            connectionStringBuilder["User Id"] = uidTextBox.Text;
            NotifyConnectionStringChanged();
        }

        /// <summary>
        /// With Persist Security Info off, the password stays only in the box and is added just for
        /// TestConnection.
        /// </summary>
        private void pwdTextBox_TextChanged(object sender, EventArgs e)
        {
            if (connectionStringBuilder.PersistSecurityInfo)
            {
                connectionStringBuilder["Password"] = pwdTextBox.Text;
                NotifyConnectionStringChanged();
            }
        }

        public override string HelpF1Keyword
        {
            get
            {
                return @"environmentsetup.oledbconnectionstringbuilderdialog";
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
        /// Designer-style layout; editButton's Click goes to dataLinksButton_Click, and the
        /// provider combo is a sorted drop-down list.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OleDbConnectionStringBuilderControl));
            this.editButton = new Button();
            this.label1 = new Label();
            this.oledbProviderComboBox = new ComboBox();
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
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new EventHandler(this.dataLinksButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // oledbProviderComboBox
            // 
            this.oledbProviderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.oledbProviderComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.oledbProviderComboBox, "oledbProviderComboBox");
            this.oledbProviderComboBox.Name = "oledbProviderComboBox";
            this.oledbProviderComboBox.Sorted = true;
            this.oledbProviderComboBox.SelectedIndexChanged += new EventHandler(this.oledbProviderComboBox_SelectedIndexChanged);
            // 
            // OleDbConnectionStringBuilderControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.oledbProviderComboBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.editButton);
            this.Name = "OleDbConnectionStringBuilderControl";
            this.Controls.SetChildIndex(this.editButton, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.oledbProviderComboBox, 0);
            this.Controls.SetChildIndex(this.logonGroupBox, 0);
            this.logonGroupBox.ResumeLayout(false);
            this.logonGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Combo item for one enumerated provider; ToString supplies the displayed text, the
        /// description when it has one, otherwise the name.
        /// </summary>
        private sealed class OleDbProviderNames
        {
            public string Name;
            public Guid Clsid;
            public string ProgID;
            public string Description;

            public OleDbProviderNames(string name, string progid, string clsid, string desc)
            {
                this.Name = name;
                // The enumerator's CLSID text is parsed once here, and BuildOleDbConnectionString
                // passes it on to CreateDBInstance.
                this.Clsid = new Guid(clsid);
                this.ProgID = progid;
                this.Description = desc;
            }

            public override string ToString()
            {
                if (Description == null || Description == string.Empty)
                {
                    return Name;
                }
                return Description;
            }
        }
    }
}
