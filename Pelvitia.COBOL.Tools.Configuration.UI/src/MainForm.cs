/*
 * The main window of a configuration editor, which shows one configuration file as a tree of its
 * sections and one editable table per tree node. A static constructor loads value templates from
 * the application's own configuration. On Load, the command-line switches are parsed first,
 * because they decide which menus exist, whether a file is opened or a new one is started, and
 * whether an import follows. Setup rebuilds the tree before the tables, because each DataTable in
 * the shared DataSet is named from its node's FullPath through MakeTableName. A temporary
 * configuration file and a preview file may exist; Init and OnDispose delete them.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Collections.Generic;
using Pelvitia.COBOL.Configuration;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    /// <summary>
    /// MainForm
    /// </summary>
    internal partial class MainForm : System.Windows.Forms.Form, IHtmlHelpOwner
    {
        /// <summary>
        /// The configuration being edited. CreateNewConfig points it at a fresh temporary file, and
        /// the PelvitiaCobol property reads the section group from it on every access.
        /// </summary>
        private System.Configuration.Configuration config;
        /// <summary>
        /// Cleared to null by Init, together with the last update time.
        /// </summary>
        private string configFileName;
        /// <summary>
        /// Init sets this back to DateTime.MinValue, so a value equal to MinValue means no time has
        /// been recorded for the current document.
        /// </summary>
        private DateTime configLastUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Turned on by the /ConnectionPooling switch, or by InitTreeView when the loaded file
        /// already holds pooling entries. Once the pooling node has been created, InitTreeView sets
        /// this to true and no shown code sets it back to false.
        /// </summary>
        private bool connectionPoolingEnabled = false;
        /// <summary>
        /// Only an exact /Export switch sets this. When it stays false, MainForm_Load removes the
        /// export item from the File menu altogether.
        /// </summary>
        private bool exportEnabled = false;
        /// <summary>
        /// Set by the /AutoSave switch. A bare /AutoSave gives true; any text after the switch name
        /// gives false.
        /// </summary>
        private bool autoSave = false;
        /// <summary>
        /// Starts true. Only /AppSettings+ keeps it true; any other /AppSettings form turns it off,
        /// and then neither the appSettings node nor its table is built.
        /// </summary>
        private bool appSettingsEnabled = true;
        /// <summary>
        /// When this is non-null, CheckArguments reads it instead of the process command line.
        /// Index 0 is skipped in both cases.
        /// </summary>
        private string[] callFormArgs;
        /// <summary>
        /// Set by a command-line argument that is not a switch. When there are several, the last
        /// one wins. When it is null, Load starts a new document instead of opening a file.
        /// </summary>
        private string inputFileName;
        private string importFileName = null;
        /// <summary>
        /// Set from /Workdir:&lt;dir&gt;. It is applied only after the open and the import, so
        /// relative paths in those two steps still resolve against the startup directory.
        /// </summary>
        private string workingDirName;
        /// <summary>
        /// Path of the temporary file behind a new configuration. DeleteTempConfigFile resets it to
        /// null after removing the file.
        /// </summary>
        private string tempfile;
        /// <summary>
        /// Path of a preview file. DeletePreviewFile resets it to null after removing the file,
        /// whether or not the file still existed.
        /// </summary>
        private string previewfile;
        private bool dirty = false;
        /// <summary>
        /// Explanation panel that the constructor docks into the lower pane of splitContainer2.
        /// </summary>
        private SimpleExplanation simpleExplanation = new SimpleExplanation();
        /// <summary>
        /// Root of the tree. Each child is added with its section name as both key and text, so
        /// Nodes[name] lookups and FullPath-based table names stay consistent.
        /// </summary>
        private System.Windows.Forms.TreeNode rootNode;
        private System.Windows.Forms.TreeNode appSettingsNode;
        private System.Windows.Forms.TreeNode connectionStringsNode;
        private System.Windows.Forms.TreeNode pelvitiacobolNode;
        private System.Windows.Forms.TreeNode runtimeNode;
        private System.Windows.Forms.TreeNode environmentSettingsNode;
        /// <summary>
        /// Null whenever the runtime has no entries. CreateSqlSettingsNode relies on this to decide
        /// where to insert the SQL node.
        /// </summary>
        private System.Windows.Forms.TreeNode entrySettingsNode = null;
        /// <summary>
        /// The SQL nodes are reset to null at the start of every InitTreeView. SetTables builds a
        /// table only for the nodes that are non-null.
        /// </summary>
        private System.Windows.Forms.TreeNode sqlSettingsNode = null;
        private System.Windows.Forms.TreeNode sqlServerListNode = null;
        private System.Windows.Forms.TreeNode sqlDefaultInfNode = null;
        private System.Windows.Forms.TreeNode sqlConnectionScopeNode = null;
        private System.Windows.Forms.TreeNode sqlConnectionPoolingNode = null;
        private System.Windows.Forms.TreeNode sqlOptionInfNode = null;
        private System.Windows.Forms.DataGridViewColumn[] appSettingsGridColumns;
        private System.Windows.Forms.DataGridViewColumn[] connectionStringsSettingsGridColumns;
        private System.Windows.Forms.DataGridViewColumn[] environmentSettingsGridColumns;
        private System.Windows.Forms.DataGridViewColumn[] entrySettingsGridColumns;
        private System.Windows.Forms.DataGridViewColumn[] sqlServerListGridColumns;
        private System.Windows.Forms.DataGridViewColumn[] sqlServerInformationColumns;
        private System.Windows.Forms.DataGridViewColumn[] sqlDefaultInfColumns;
        private System.Windows.Forms.DataGridViewColumn[] sqlConnectionPoolingColumns;
        private System.Windows.Forms.DataGridViewColumn[] sqlConnectionScopeColumns;
        private System.Windows.Forms.DataGridViewColumn[] sqlOptionInfColumns;
        private System.Windows.Forms.DataGridViewColumn[] sqlOptionInformationColumns;
        /// <summary>
        /// Replaced by a fresh DataSet on each SetTables call, after the old one has been unbound
        /// from the grid and disposed.
        /// </summary>
        private System.Data.DataSet configDataSet = null;
        /// <summary>
        /// Shared sample elements that SetTableSchema receives for tables of the matching kind. The
        /// sample strings are placeholders only.
        /// </summary>
        private static readonly KeyValueConfigurationElement KeyValueElement
            = new KeyValueConfigurationElement("dummy", "dummy");
        private static readonly EntryKeyValueElement EntryElement
            = new EntryKeyValueElement();
        private static readonly SqlServerElement ServerElement
            = new SqlServerElement();
        private static readonly SqlOptionElement OptionElement
            = new SqlOptionElement();

        #region Templates
        /// <summary>
        /// Each template stays null unless the static constructor finds its section. It also stays
        /// null when an earlier lookup in that constructor threw.
        /// </summary>
        private static readonly KeyValueConfigurationCollection
            AppSettingsTemplate = null;

        private static readonly KeyValueConfigurationCollection
            EnvironmetSettingsTemplate = null;

        private static readonly KeyValueConfigurationCollection
            SqlServerElementDefaultTemplate = null;

        private static readonly KeyValueConfigurationCollection
             SqlServerElementOdbcTemplate = null;

        private static readonly KeyValueConfigurationCollection
            SqlServerElementAdoNetTemplate = null;

        private static readonly KeyValueConfigurationCollection
            SqlConnectionScopeTemplate = null;

        private static readonly KeyValueConfigurationCollection
            SqlConnectionPoolingTemplate = null;

        private static readonly KeyValueConfigurationCollection
            SqlDefaultInfTemplate = null;

        private static readonly KeyValueConfigurationCollection
            SqlOptionElementDefaultTemplate = null;

        private static readonly KeyValueConfigurationCollection
            SqlOptionElementOdbcTemplate = null;
        #endregion

        #region Controls
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem fileMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpMenuItem;
        private System.Windows.Forms.MenuStrip mainMenuStrip;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private EnvironmentSetupView dataGridView1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.ToolStripMenuItem newMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importCbrFileMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem importEntryInfoFileMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importOdbcInfoFileMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportEntryInfoFileMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportOdbcInfoFileMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addEnvironmentVariableMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addEntrySettingsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addSqlSettingsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dataEditViewMenuItem;
        private System.Windows.Forms.ToolStripMenuItem xmlPreviewMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reloadMenuItem;
        private System.Windows.Forms.ToolStripMenuItem topicMenuItem;
        private System.Windows.Forms.ToolStripMenuItem indexMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ContextMenuStrip treeViewContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem addEnvironmentVariableContextMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addEntrySettingsContextMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addSqlSettingsContextMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteContextMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameContextMenuItem;
        private System.Windows.Forms.ImageList treeViewImageList;
        private System.Windows.Forms.ImageList tabPageImageList;
        private System.Windows.Forms.ToolStripMenuItem expandToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem collapseToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip dataGridViewCcontextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem addRowContextMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteRowContextMenuItem;
        private System.Windows.Forms.ToolStripButton newButton;
        private System.Windows.Forms.ImageList toolStripImageList;
        private System.Windows.Forms.ToolStripButton openButton;
        private System.Windows.Forms.ToolStripButton saveButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton dataEditViewButton;
        private System.Windows.Forms.ToolStripButton xmlPreviewButton;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.ToolStripButton reloadButton;
        private System.Windows.Forms.ToolStripMenuItem addSqlOptionsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addSqlOptionsContextMenuItem;
        #endregion


        /// <summary>
        /// Load templates from the application configuration
        /// </summary>
        static MainForm()
        {
            // The lookups run in order inside a single try block, and the catch swallows every
            // exception. A missing section casts to null, and reading .Variables or .Informations
            // on it then throws, which stops all later lookups. For example, if
            // templates/environmentSettings is absent, AppSettingsTemplate is already set, but
            // every template after it stays null.
            try
            {
                AppSettingsTemplate = ((EnvironmentSettingsSection)ConfigurationManager
                    .GetSection("templates/appSettings")).Variables;
                EnvironmetSettingsTemplate = ((EnvironmentSettingsSection)ConfigurationManager
                    .GetSection("templates/environmentSettings")).Variables;

                SqlServerListSection serverListTemplate = (SqlServerListSection)ConfigurationManager
                    .GetSection("templates/sqlSettings/serverList");
                // Only the serverList and sqlOptionInf lookups are checked for null. Without that
                // section, the three server templates simply stay null and the later lookups still
                // run.
                if (serverListTemplate != null)
                {
                    // The server templates are read from the element entries named "templates",
                    // "odbc" and "adonet" of that one section.
                    SqlServerElementDefaultTemplate = serverListTemplate.Servers["templates"].Informations;
                    SqlServerElementOdbcTemplate = serverListTemplate.Servers["odbc"].Informations;
                    SqlServerElementAdoNetTemplate = serverListTemplate.Servers["adonet"].Informations;
                }

                SqlConnectionScopeTemplate = ((SqlConnectionScopeSection)ConfigurationManager
                    .GetSection("templates/sqlSettings/connectionScope")).Informations;
                SqlConnectionPoolingTemplate = ((SqlConnectionPoolingSection)ConfigurationManager
                    .GetSection("templates/sqlSettings/connectionPooling")).Informations;
                SqlDefaultInfTemplate = ((SqlDefaultInfSection)ConfigurationManager
                    .GetSection("templates/sqlSettings/sqlDefaultInf")).Informations;

                SqlOptionInfSection optionInfTemplate = (SqlOptionInfSection)ConfigurationManager
                    .GetSection("templates/sqlSettings/sqlOptionInf");
                if (optionInfTemplate != null)
                {
                    // The option templates are read from the option entries named "templates" and
                    // "odbc".
                    SqlOptionElementDefaultTemplate = optionInfTemplate.Options["templates"].Informations;
                    SqlOptionElementOdbcTemplate = optionInfTemplate.Options["odbc"].Informations;
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public MainForm()
        {
            // InitializeComponent must run first, because it creates splitContainer2, tabControl1
            // and the image list used by the lines below.
            InitializeComponent();
            // Adds the explanation panel in code, fills the lower pane with it and starts it
            // empty.
            splitContainer2.Panel2.Controls.Add(simpleExplanation);
            simpleExplanation.Dock = DockStyle.Fill;
            simpleExplanation.Clear();
            this.tabControl1.ImageList = tabPageImageList;
            // The first tab page shows image 0 and the second shows image 1 of tabPageImageList.
            this.tabControl1.TabPages[0].ImageIndex = 0;
            this.tabControl1.TabPages[1].ImageIndex = 1;
        }


        /// <summary>
        /// Constructor with the arguments to read instead of the process command line, shaped as
        /// it is (index 0 is the program)
        /// </summary>
        /// <param name="callFormArgs"></param>
        public MainForm(string[] callFormArgs)
            : this()
        {
            // The default constructor has already run through this(), so the controls exist before
            // the argument array is stored.
            this.callFormArgs = callFormArgs;
        }


        /// <summary>
        /// OnDispose Handler
        /// </summary>
        /// <param name="disposing"></param>
        private void OnDispose(bool disposing)
        {
            // Closes help, then deletes the temporary configuration file and the preview file.
            // Both deletes do nothing when their path field is already null.
            HtmlHelp.CloseHelp();
            DeleteTempConfigFile();
            DeletePreviewFile();
        }


        /// <summary>
        /// Created on the first call to GetHelp and reused after that.
        /// </summary>
        private IHtmlHelp htmlHelp = null;

        /// <summary>
        /// IHtmlHelpOwner Implement
        /// </summary>
        /// <returns></returns>
        public IHtmlHelp GetHelp()
        {
            // The help object is built once from the collection, filter and file in the
            // application settings.
            if (this.htmlHelp == null)
            {
                this.htmlHelp = HtmlHelp.GetHelp(this
                    , Properties.Settings.Default.HelpCollection
                    , Properties.Settings.Default.HelpFilter
                    , Properties.Settings.Default.HelpFile);
            }
            // The installation check runs on every call, so each request warns while the help is
            // not installed. The object is returned either way.
            if (!this.htmlHelp.IsInstalled)
            {
                string message = string.Format(
                    Properties.Resources.documentNotInstalledMessage
                    , Properties.Resources.applicationTitle);
                MessageBox.Show(this, message
                    , Properties.Resources.applicationTitle
                    , MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return this.htmlHelp;
        }


        /// <summary>
        /// Load Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Brings the View menu in line with the tab that is selected at startup.
            this.UpdateViewMenuStatus(tabControl1.SelectedIndex);

            // The switches must be parsed before anything below, because the export menu, the
            // choice between New and Open, the import and the working directory all depend on
            // them.
            this.CheckArguments();

            if (this.exportEnabled)
            {
                this.exportMenuItem.Visible = true;
            }
            else
            {
                // The item is taken out of the menu rather than hidden, so it cannot be reached at
                // all without /Export.
                fileMenuItem.DropDownItems.Remove(exportMenuItem);
            }

            // With no file argument a new document is started; otherwise the named file is opened.
            if (this.inputFileName == null)
            {
                this.New();
            }
            else
            {
                this.OpenConfigFile(this.inputFileName, true);
            }

            // The import runs only after a document exists, so it goes into the new or opened
            // configuration. A wait cursor is shown while it runs.
            if (this.importFileName != null)
            {
                SetWaitCursor();
                Import(this.importFileName);
                ResetWaitCursor();
            }

            if (this.workingDirName != null)
            {
                // Changed only after opening and importing, so those steps resolve relative paths
                // against the original current directory.
                Directory.SetCurrentDirectory(workingDirName);
            }
            // Runs last, so that the environment settings node is selected once the tree has been
            // built.
            FirstView();
        }


        /// <summary>
        /// Select the environment settings node on startup
        /// </summary>
        private void FirstView()
        {
            // Does nothing when the tree has no environment settings node.
            if (this.environmentSettingsNode != null)
            {
                treeView1.SelectedNode = environmentSettingsNode;
            }
        }


        /// <summary>
        /// Args Check
        /// </summary>
        private void CheckArguments()
        {
            // Index 0 is the program path, so parsing starts at 1. A switch begins with '/' or
            // '-', and any other argument is taken as the input file.
            string[] args = this.callFormArgs == null ?
                Environment.GetCommandLineArgs() : this.callFormArgs;

            for (int i = 1; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg[0] == '/' || arg[0] == '-')
                {
                    // The switch name is compared case-insensitively from the second character and
                    // only over the length of the name, so the name acts as a prefix. For example,
                    // "-import:a.config" matches.
                    if (string.Compare(arg, 1, "Import:", 0, "Import:".Length, true) == 0)
                    {
                        // The value starts after the switch character and the name. For example,
                        // "/Import:a.config" gives "a.config". An empty value resets the field to
                        // null, so a later "/Import:" cancels an earlier one.
                        string value = arg.Substring("Import:".Length + 1);
                        if (value == string.Empty || value == null)
                        {
                            this.importFileName = null;
                        }
                        else
                        {
                            this.importFileName = value;
                        }
                    }
					else if (string.Compare(arg, 1, "Workdir:", 0, "Workdir:".Length, true) == 0)
                    {
                        // Same rule as Import. For example, "/Workdir:C:\work" gives "C:\work",
                        // and an empty value clears the setting.
                        string value = arg.Substring("Workdir:".Length + 1);
                        if (value == string.Empty || value == null)
                        {
                            this.workingDirName = null;
                        }
                        else
                        {
                            this.workingDirName = value;
                        }
                    }
                    else if (string.Compare(arg, 1, "AutoSave", 0, "AutoSave".Length, true) == 0)
                    {
                        // An argument exactly as long as the switch gives an empty value, so
                        // "/AutoSave" sets true. Any suffix, such as "/AutoSaveOff", sets false.
                        string value = arg.Substring("AutoSave".Length + 1);
                        if (value == string.Empty || value == null)
                        {
                            this.autoSave = true;
                        }
                        else
                        {
                            this.autoSave = false;
                        }
                    }
                    else if (string.Compare(arg, 1, "Export", 0, "Export".Length, true) == 0)
                    {
                        // Only a bare "/Export" enables export. A longer argument that starts with
                        // Export matches this branch but changes nothing.
                        string value = arg.Substring("Export".Length + 1);
                        if (value == string.Empty || value == null)
                        {
                            this.exportEnabled = true;
                        }
                    }
                    else if (string.Compare(arg, 1, "ConnectionPooling", 0, "ConnectionPooling".Length, true) == 0)
                    {
                        // As with Export, only the bare switch enables pooling, and a longer
                        // argument is ignored.
                        string value = arg.Substring("ConnectionPooling".Length + 1);
                        if (value == string.Empty || value == null)
                        {
                            this.connectionPoolingEnabled = true;
                        }
                    }
                    else if (string.Compare(arg, 1, "AppSettings", 0, "AppSettings".Length, true) == 0)
                    {
                        // "/AppSettings+" keeps appSettings on. "/AppSettings-", a bare
                        // "/AppSettings" and any other suffix turn it off.
                        string value = arg.Substring("AppSettings".Length + 1);
                        if (value == "+")
                        {
                            this.appSettingsEnabled = true;
                        }
                        else if (value == "-")
                        {
                            this.appSettingsEnabled = false;
                        }
                        else
                        {
                            this.appSettingsEnabled = false;
                        }
                    }
                }
                else
                {
                    // A later file argument replaces an earlier one.
                    this.inputFileName = arg;
                }
            }

            
        }

        private void SetWaitCursor()
        {
            // Cursor.Current applies only until messages are processed again, so ResetWaitCursor
            // restores it explicitly.
            Cursor.Current = Cursors.WaitCursor;
        }

        private void ResetWaitCursor()
        {
            // Pending messages are processed while the wait cursor still shows, and only then does
            // the default cursor come back.
            Application.DoEvents();
            Cursor.Current = Cursors.Default;
        }

        private void Init()
        {
            // Returns to the first tab and clears the per-document state.
            tabControl1.SelectedIndex = 0;
            // The temporary file is deleted only when the open configuration is that file itself;
            // the paths are compared case-insensitively. Otherwise the file stays until OnDispose.
            if (this.config != null && this.tempfile != null
                && string.Compare(this.config.FilePath, this.tempfile, true) == 0)
            {
                DeleteTempConfigFile();
            }
            // Any preview belongs to the previous document, so it is always discarded here.
            DeletePreviewFile();
            this.configFileName = null;
            this.configLastUpdateTime = DateTime.MinValue;
            SetDirty(false);
        }

        private void DeleteTempConfigFile()
        {
            // The field is cleared even when the file is already gone, so repeated calls do
            // nothing.
            if (this.tempfile != null)
            {
                if (File.Exists(this.tempfile))
                {
                    File.Delete(this.tempfile);
                }
                this.tempfile = null;
            }
        }

        private void DeletePreviewFile()
        {
            // Same pattern as DeleteTempConfigFile: remove the file if it exists, then forget its
            // path.
            if (this.previewfile != null)
            {
                if (File.Exists(this.previewfile))
                {
                    File.Delete(this.previewfile);
                }
                this.previewfile = null;
            }
        }

        private void CreateNewConfig()
        {
            // The new configuration is backed by a temporary file. Its path is kept in tempfile so
            // that Init and OnDispose can remove it later.
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            this.tempfile = Utilities.CreateTempConfigFile();
            fileMap.ExeConfigFilename = this.tempfile;
            // ConfigurationUserLevel.None opens the mapped file itself and not a per-user
            // configuration.
            this.config = ConfigurationManager.OpenMappedExeConfiguration(
                fileMap, ConfigurationUserLevel.None);
        }


        /// <summary>
        /// Call to Initialize Config and TreeView None-Records
        /// </summary>
        /// <param name="initNew"></param>
        private void Setup(bool initNew)
        {
            // The tree must be built before the tables, because SetTables names each table from a
            // node's FullPath and creates tables only for nodes that exist. When initNew is true,
            // the tables get their columns but no rows.
            InitTreeView();
            SetTables(initNew);
            treeView1.SelectedNode = rootNode;
            SetCaption();
            UpdateConfig();
        }


        /// <summary>
        /// Initialize TreeView
        /// </summary>
        private void InitTreeView()
        {
            // Clears the old tree, so every node field below is either rebuilt here or reset to
            // null.
            treeView1.Nodes.Clear();
            treeView1.ImageList = null;
            treeView1.ImageList = treeViewImageList;
            // root
            rootNode = treeView1.Nodes.Add("configuration");
            // root image
            rootNode.ImageIndex = 0;
            rootNode.SelectedImageIndex = 0;
            // AppSetting
            if (this.appSettingsEnabled)
            {
                // Key and text are both the section name, so a lookup by name and the node's
                // FullPath agree.
                appSettingsNode = rootNode.Nodes.Add(
                    config.AppSettings.SectionInformation.Name,
                    config.AppSettings.SectionInformation.Name);
                appSettingsNode.ImageIndex = 2;
                appSettingsNode.SelectedImageIndex = 2;
            }
            // ConnectionStrings
            connectionStringsNode = rootNode.Nodes.Add(
               config.ConnectionStrings.SectionInformation.Name,
               config.ConnectionStrings.SectionInformation.Name);
            connectionStringsNode.ImageIndex = 3;
            connectionStringsNode.SelectedImageIndex = 3;
            // pelvitiacobol
            pelvitiacobolNode = rootNode.Nodes.Add(
                this.PelvitiaCobol.Name, this.PelvitiaCobol.Name);
            pelvitiacobolNode.ImageIndex = 0;
            pelvitiacobolNode.SelectedImageIndex = 0;

            // runtime
            RuntimeSectionGroup runtimeGroup = this.PelvitiaCobol.Runtime;
            runtimeNode = pelvitiacobolNode.Nodes.Add(runtimeGroup.Name, runtimeGroup.Name);
            runtimeNode.ImageIndex = 0;
            runtimeNode.SelectedImageIndex = 0;

            // environmentSettings
            CreateEnvironmentSettingsNode(runtimeGroup);

            // entrySettings
            this.entrySettingsNode = null;
            if (runtimeGroup.EntrySettings.Entries.Count > 0)
            {
                CreateEntrySettingsNode(runtimeGroup.EntrySettings);
            }

            // sqlSettings
            sqlSettingsNode = null;
            sqlServerListNode = null;
            sqlDefaultInfNode = null;
            sqlConnectionScopeNode = null;
            sqlConnectionPoolingNode = null;
            sqlOptionInfNode = null;
            // The whole SQL subtree is built only when at least one server is listed.
            if (runtimeGroup.SqlSettings.ServerList.Servers.Count > 0)
            {
                SqlSettingsSectionGroup sqlSettingsSectionGroup
                    = runtimeGroup.SqlSettings;

                CreateSqlSettingsNode(sqlSettingsSectionGroup);

                SqlServerListSection sqlServerListSection
                    = sqlSettingsSectionGroup.ServerList;

                // Each server gets a child node named after it. SetTables later uses that name to
                // look up the server element.
                CreateSqlServerListNode(sqlServerListSection);
                foreach (SqlServerElement element in sqlServerListSection.Servers)
                {
                    CreateSqlServerElementNode(element.Name);
                }

                SqlOptionInfSection sqlOptionInfSection
                    = sqlSettingsSectionGroup.SqlOptionInf;

                // The option list node is added only when options exist. For example, with both
                // lists present the SQL children end up in this order: serverList (inserted at 0),
                // sqlOptionInf (inserted at 1), then connectionScope, connectionPooling and
                // sqlDefaultInf appended.
                if (sqlOptionInfSection.Options.Count > 0)
                {
                    CreateSqlOptionInfNode(sqlOptionInfSection);
                    foreach (SqlOptionElement element in sqlOptionInfSection.Options)
                    {
                        CreateSqlOptionElementNode(element.Name);
                    }
                }

                CreateSqlConnectionScopeNode(sqlSettingsSectionGroup.ConnectionScope);

                // The pooling node appears either when the switch asked for it or when the file
                // already has pooling entries.
                if (this.connectionPoolingEnabled
                    || sqlSettingsSectionGroup.ConnectionPooling.Informations.Count > 0)
                {
                    CreateSqlConnectionPoolingNode(sqlSettingsSectionGroup.ConnectionPooling);
                    this.connectionPoolingEnabled = true;
                }

                CreateSqlDefaultInfNode(sqlSettingsSectionGroup.SqlDefaultInf);
            }

            treeView1.Refresh();
        }


        private void CreateEnvironmentSettingsNode(RuntimeSectionGroup runtiimeSectionGroup)
        {
            // Image 6 is used both when the node is selected and when it is not. The node's Name
            // is set to its text, so it can be found by key.
            environmentSettingsNode
                = new TreeNode(runtiimeSectionGroup.EnvironmentSettings.SectionInformation.Name, 6, 6);
            environmentSettingsNode.Name = environmentSettingsNode.Text;
            runtimeNode.Nodes.Add(environmentSettingsNode);
        }

        private void CreateSqlDefaultInfNode(SqlDefaultInfSection sqlDefaultInfSection)
        {
            // Must be called after CreateSqlSettingsNode, because the new node is added under
            // sqlSettingsNode.
            sqlDefaultInfNode
                = new TreeNode(sqlDefaultInfSection.SectionInformation.Name, 6, 6);
            sqlDefaultInfNode.Name = sqlDefaultInfNode.Text;
            sqlSettingsNode.Nodes.Add(sqlDefaultInfNode);
        }

        private void CreateSqlConnectionPoolingNode(SqlConnectionPoolingSection sqlConnectionPoolingSection)
        {
            sqlConnectionPoolingNode
                = new TreeNode(sqlConnectionPoolingSection.SectionInformation.Name, 6, 6);
            sqlConnectionPoolingNode.Name = sqlConnectionPoolingNode.Text;
            sqlSettingsNode.Nodes.Add(sqlConnectionPoolingNode);
        }

        private void CreateSqlConnectionScopeNode(SqlConnectionScopeSection sqlConnectionScopeSection)
        {
            sqlConnectionScopeNode
                = new TreeNode(sqlConnectionScopeSection.SectionInformation.Name, 6, 6);
            sqlConnectionScopeNode.Name = sqlConnectionScopeNode.Text;
            sqlSettingsNode.Nodes.Add(sqlConnectionScopeNode);
        }

        /// <summary>
        /// Requires sqlServerListNode to exist. The server name is used as both the text and the
        /// key of the new node.
        /// </summary>
        private TreeNode CreateSqlServerElementNode(string name)
        {
            TreeNode node = new TreeNode(name, 6, 6);
            node.Name = name;
            sqlServerListNode.Nodes.Add(node);
            return node;
        }

        private void CreateSqlServerListNode(SqlServerListSection sqlServerListSection)
        {
            // Inserted at index 0, so the server list always comes first under sqlSettings.
            sqlServerListNode
                = new TreeNode(sqlServerListSection.SectionInformation.Name, 4, 4);
            sqlServerListNode.Name = sqlServerListNode.Text;
            sqlSettingsNode.Nodes.Insert(0, sqlServerListNode);
        }

        private TreeNode CreateSqlOptionElementNode(string name)
        {
            // Requires sqlOptionInfNode to exist. The option name is used as both the text and the
            // key of the new node.
            TreeNode node = new TreeNode(name, 6, 6);
            node.Name = name;
            sqlOptionInfNode.Nodes.Add(node);
            return node;
        }

        private void CreateSqlOptionInfNode(SqlOptionInfSection sqlOptionInfSection)
        {
            // Placed directly after the server list, so sqlServerListNode must already exist when
            // this runs.
            sqlOptionInfNode
                = new TreeNode(sqlOptionInfSection.SectionInformation.Name, 5, 5);
            sqlOptionInfNode.Name = sqlOptionInfNode.Text;
            sqlSettingsNode.Nodes.Insert(sqlServerListNode.Index + 1, sqlOptionInfNode);
        }

        private void CreateSqlSettingsNode(SqlSettingsSectionGroup sqlSettingsSectionGroup)
        {
            // runtime/sqlSettings
            sqlSettingsNode
                = new TreeNode(sqlSettingsSectionGroup.Name, 0, 0);
            sqlSettingsNode.Name = sqlSettingsNode.Text;
            // The SQL node goes after entrySettings when that node exists, and otherwise after
            // environmentSettings. For example, with runtime children [environmentSettings,
            // entrySettings], it lands at index 2.
            TreeNode posNode = entrySettingsNode != null ?
                entrySettingsNode : environmentSettingsNode;
            runtimeNode.Nodes.Insert(posNode.Index + 1, sqlSettingsNode);
        }

        private void CreateEntrySettingsNode(EntrySettingsSection entrySettingsSecion)
        {
            // runtime/entrySettings
            entrySettingsNode
                = new TreeNode(entrySettingsSecion.SectionInformation.Name, 2, 2);
            entrySettingsNode.Name = entrySettingsNode.Text;
            runtimeNode.Nodes.Insert(environmentSettingsNode.Index + 1, entrySettingsNode);
        }

        private PelvitiaCobolSectionGroup PelvitiaCobol
        {
            get
            {
                // Nothing is cached here, so the property always reflects the configuration
                // currently in the config field.
                return PelvitiaCobolSectionGroup.GetSectionGroup(this.config);
            }
        }


        /// <summary>
        /// Create Records
        /// </summary>
        /// <param name="init"></param>
        private void SetTables(bool init)
        {
            // The grid is unbound before the old DataSet is disposed, so it never shows tables
            // that are being torn down.
            dataGridView1.DataSource = null;
            dataGridView1.DataMember = null;
            if (this.configDataSet != null)
            {
                this.configDataSet.Dispose();
                this.configDataSet = null;
            }
            this.configDataSet = new DataSet();

            DataTable dataTable = null;
            // Each block below creates a table only for a node that exists. When init is false,
            // the block also fills the table from the matching configuration collection.
            if (this.appSettingsEnabled && this.appSettingsNode != null)
            {
                dataTable = CreateTable(appSettingsNode.FullPath);
                // Key/value tables compare text case-insensitively. The entry table at 748 is the
                // only case-sensitive one.
                dataTable.CaseSensitive = false;
                SetTableSchema(dataTable, KeyValueElement);
                if (!init)
                {
                    AppSettingsSection appSettings = config.AppSettings;
                    this.FillTable(dataTable, appSettings.Settings);
                }
            }

            if (this.connectionStringsNode != null)
            {
                dataTable = CreateTable(connectionStringsNode.FullPath);
                dataTable.CaseSensitive = false;
                // Connection strings use their own sample element, because their schema differs
                // from the key/value one.
                SetTableSchema(dataTable, new ConnectionStringSettings("dummy", "dummy"));
                if (!init)
                {
                    ConnectionStringsSection connectionStringsSection = config.ConnectionStrings;
                    this.FillTable(dataTable, connectionStringsSection.ConnectionStrings);
                }
            }

            if (this.environmentSettingsNode != null)
            {
                dataTable = CreateTable(environmentSettingsNode.FullPath);
                dataTable.CaseSensitive = false;
                SetTableSchema(dataTable, KeyValueElement);
                if (!init)
                {
                    this.FillTable(dataTable, this.PelvitiaCobol.Runtime.EnvironmentSettings.Variables);
                }
            }

            if (this.entrySettingsNode != null)
            {
                dataTable = CreateTable(entrySettingsNode.FullPath);
                dataTable.CaseSensitive = true;
                SetTableSchema(dataTable, EntryElement);
                if (!init)
                {
                    this.FillTable(dataTable, this.PelvitiaCobol.Runtime.EntrySettings.Entries);
                }
            }

            if (this.sqlSettingsNode != null)
            {
                Pelvitia.COBOL.Configuration.SqlSettingsSectionGroup sqlSettingsSectionGroup = PelvitiaCobol.Runtime.SqlSettings;

                if (sqlServerListNode != null)
                {
                    dataTable = CreateTable(sqlServerListNode.FullPath);
                    dataTable.CaseSensitive = false;
                    SetTableSchema(dataTable, ServerElement);
                    if (!init)
                    {
                        this.FillTable(dataTable, sqlSettingsSectionGroup.ServerList.Servers);
                    }

                    // One table per server node. The server element is found by the node's Name,
                    // which CreateSqlServerElementNode set to the server name.
                    foreach (TreeNode node in sqlServerListNode.Nodes)
                    {
                        SqlServerElement serverElement = sqlSettingsSectionGroup.ServerList.Servers[node.Name];
                        dataTable = CreateTable(node.FullPath);
                        dataTable.CaseSensitive = false;
                        SetTableSchema(dataTable, KeyValueElement);
                        if (!init)
                        {
                            this.FillTable(dataTable, serverElement.Informations);
                        }
                    }
                }

                if (sqlDefaultInfNode != null)
                {
                    dataTable = CreateTable(sqlDefaultInfNode.FullPath);
                    dataTable.CaseSensitive = false;
                    SetTableSchema(dataTable, KeyValueElement);
                    if (!init)
                        this.FillTable(dataTable, sqlSettingsSectionGroup.SqlDefaultInf.Informations);
                }

                if (sqlConnectionScopeNode != null)
                {
                    dataTable = CreateTable(sqlConnectionScopeNode.FullPath);
                    dataTable.CaseSensitive = false;
                    SetTableSchema(dataTable, KeyValueElement);
                    if (!init)
                        this.FillTable(dataTable, sqlSettingsSectionGroup.ConnectionScope.Informations);
                }

                if (sqlConnectionPoolingNode != null)
                {
                    dataTable = CreateTable(sqlConnectionPoolingNode.FullPath);
                    dataTable.CaseSensitive = false;
                    SetTableSchema(dataTable, KeyValueElement);
                    if (!init)
                        this.FillTable(dataTable, sqlSettingsSectionGroup.ConnectionPooling.Informations);
                }

                if (sqlOptionInfNode != null)
                {
                    dataTable = CreateTable(sqlOptionInfNode.FullPath);
                    dataTable.CaseSensitive = false;
                    SetTableSchema(dataTable, OptionElement);
                    if (!init)
                        this.FillTable(dataTable, sqlSettingsSectionGroup.SqlOptionInf.Options);

                    // Each option node gets its own key/value table, filled from the option
                    // element that has the node's name.
                    foreach (TreeNode node in sqlOptionInfNode.Nodes)
                    {
                        SqlOptionElement optionElement = sqlSettingsSectionGroup.SqlOptionInf.Options[node.Name];
                        dataTable = CreateTable(node.FullPath);
                        dataTable.CaseSensitive = false;
                        SetTableSchema(dataTable, KeyValueElement);
                        if (!init)
                        {
                            this.FillTable(dataTable, optionElement.Informations);
                        }
                    }
                }
            }
        }

        private DataTable CreateTable(string name)
        {
            // The table name comes from the node path through MakeTableName.
            // DataTableCollection.Add throws DuplicateNameException when the name is already
            // present.
            DataTable table = configDataSet.Tables.Add(MakeTableName(name));
            if (table != null)
            {
                // Deleting any row marks the document dirty once the deletion is over, so that an
                // auto save does not run while the row is removed. Additions and edits are not
                // tracked by this handler.
                table.RowDeleted += delegate {
                    this.BeginInvoke(new MethodInvoker(delegate { this.SetDirty(true); }));
                };
            }
            return table;
        }

        private DataTable GetTable(string name)
        {
            // GetTable, ContainsTable and RemoveTable all pass the raw node path through
            // MakeTableName, so callers never build table names themselves.
            return configDataSet.Tables[MakeTableName(name)];
        }

        private bool ContainsTable(string name)
        {
            return configDataSet.Tables.Contains(MakeTableName(name));
        }

        private void RemoveTable(string name)
        {
            configDataSet.Tables.Remove(MakeTableName(name));
        }

        internal static string MakeTableName(string name)
        {
            // Replaces every '.' and '\' with '_'. For example, "configuration\a.b" becomes
            // "configuration_a_b", and '\' is the default TreeView path separator.
            System.Text.RegularExpressions.Regex regex
                = new System.Text.RegularExpressions.Regex(@"[.\\]");
            return regex.Replace(name, "_");
        }


        private static readonly string[] sqlOptionKeys = 
        {
            "@SQL_ODBC_CURSOR_DEFAULT",
            "@SQL_ODBC_CURSOR_UPDATE",
            "@SQL_ODBC_CURSOR_READONLY",
        };


        private void FillTable(DataTable table, System.Configuration.ConfigurationElementCollection collection)
        {
            // Forwards to the three-argument overload with false as the third argument.
            FillTable(table, collection, false);
        }


        /// <summary>
        /// Nullable, so besides true and false it can hold null, and it starts as null.
        /// </summary>
        private bool? isUserAdmin;


        /// <summary>
        /// Starts false for every new form.
        /// </summary>
        private bool reloading = false;
    }
}
