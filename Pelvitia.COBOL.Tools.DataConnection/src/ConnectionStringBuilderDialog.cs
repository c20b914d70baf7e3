/*
 * Hosts a provider-specific connection string editor. It discovers editor modules through MEF from
 * this assembly and each Extensions subfolder, picks the first whose metadata names the requested
 * provider or falls back to the generic editor, and docks it in a panel. The dialog acts as the
 * editor's site, so the editor reads the provider row and title from it and reports every change
 * back, which refreshes the read-only connection string box and the test button. The OK, test,
 * advanced and help actions all delegate to the current editor, and the lookup must set the
 * provider row before SetSite runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelvitia.COBOL.Tools.Configuration.UI;
using System.Reflection;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.Data;
using System.Data.Common;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    /// <summary>
    /// Connection string builder dialog.
    /// </summary>
    public partial class ConnectionStringBuilderDialog : Form, ICobolConnectionStringBuilderUISite
    {
        // Import connection string builder UI modules.
        [ImportMany]
        private IEnumerable<Lazy<ICobolConnectionStringBuilderUI, ICobolConnectionStringBuilderUIMetadata>> pulugins;

        // Current connection string builder UI module
        private ICobolConnectionStringBuilderUI currentBuilderControl;

        // The ado.net provider that this connection string builder is created for.
        private DataRow currentDataProvider;

        // Help system
        private IHtmlHelp htmlHelp;

        /// <summary>
        /// Constructor of ConnectionStringBuilderDialog form.
        /// </summary>
        public ConnectionStringBuilderDialog(string providerName)
        {
            InitializeComponent();

            // On failure the form is already disposed when the constructor returns, after an error
            // box has been shown.
            InitializeConnectionStringBuilderUI(providerName);
        }

        /// <summary>
        /// Initialize the connection string builder for the specified ado.net provider.
        /// </summary>
        /// <param name="providerName">ado.net provider name</param>
        private void InitializeConnectionStringBuilderUI(string providerName)
        {
            if (string.IsNullOrEmpty(providerName))
            {
                ShowUIMessage(MessageBoxButtons.OK, MessageBoxIcon.Error, Pelvitia.COBOL.Tools.DataConnection.Properties.Resources.providerNotSpecified);
                Dispose();
                return;
            }

            try
            {
                // The aggregate lets built-in exports and extension DLLs fill the same import;
                // only direct subfolders of Extensions are scanned, not DLLs placed in Extensions
                // itself.
                AggregateCatalog catalog = new AggregateCatalog();

                // Import built-in connection string builder UI
                catalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetExecutingAssembly()));

                // Import connection string builder UI in Extensions folder
                string extensionsFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Extensions");
                if (Directory.Exists(extensionsFolder))
                {
                    foreach (string subFolder in Directory.GetDirectories(extensionsFolder))
                    {
                        catalog.Catalogs.Add(new DirectoryCatalog(subFolder, "*.dll"));
                    }
                }

                // Create the CompositionContainer with the parts in the catalog
                CompositionContainer container = new CompositionContainer(catalog);

                // Fill the imports of this object
                container.ComposeParts(this);
            }
            catch (CompositionException ex)
            {
                // A composition error is shown but not fatal; the lookup still proceeds below.
                ShowUIMessage(MessageBoxButtons.OK, MessageBoxIcon.Error, ex.Message);
            }
            
            try
            {
                // Provider name matching against plugin metadata is exact and case-sensitive,
                // unlike the factory lookup below.
                var ui = from plugin in pulugins
                    where (plugin.Metadata.ProviderName == providerName)
                    select plugin;

                if (ui == null || ui.Count() == 0)
                {
                    currentBuilderControl = new CommonConnectionStringBuilderControl();
                }
                else
                {
                    int size = ui.Count();
                    // When several modules claim the provider, the first one returned by the
                    // import wins.
                    currentBuilderControl = ui.FirstOrDefault().Value;
                }

                // Find the provider factory.
                currentDataProvider = (from factory in DbProviderFactories.GetFactoryClasses().AsEnumerable()
                                       where providerName.Equals(factory.Field<string>("InvariantName"), StringComparison.InvariantCultureIgnoreCase)
                                       select factory).FirstOrDefault();

                // The factory row is matched on InvariantName ignoring case. It must be stored
                // before SetSite, because SetSite runs the editor's InitializeBuilder, which
                // resolves its factory through CurrentDataProvider.
                if (currentDataProvider != null)
                {
                    dataProvierTextBox.Text = currentDataProvider.Field<string>("Name");

                    Control userControl = currentBuilderControl.GetControl();
                    // SetSite may throw, for example when the generic editor's provider has no
                    // builder; the catch below then reports it and disposes the dialog.
                    currentBuilderControl.SetSite(this);
                    builderPanel.Controls.Add(userControl);
                    userControl.Dock = DockStyle.Fill;

                    // Disable the test connection button
                    testConnectionButton.Enabled = false;
                    // Advanced settings are offered only when the editor opts in, and the base
                    // editor returns false. The test button stays off until a notification brings
                    // a non-empty string.
                    advancedButton.Enabled = currentBuilderControl.EnableAdvancedSettings();
                }
                else
                {
                    string message = string.Format(Pelvitia.COBOL.Tools.DataConnection.Properties.Resources.providerNotInstalled, providerName);
                    // Thrown only to reach the shared catch, which shows the not-installed message
                    // with the provider name.
                    throw new ApplicationException(message);
                }
            }
            catch (Exception ex)
            {
                ShowUIMessage(MessageBoxButtons.OK, MessageBoxIcon.Error, ex.Message);
                Dispose();
            }
        }

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (currentBuilderControl == null)
                {
                    return null;
                }
                return currentBuilderControl.ConnectionString;
            }
            set
            {
                if (currentBuilderControl != null)
                {
                    currentBuilderControl.ConnectionString = value;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The editor gets OnApply before the result is set, so it can apply its changes while
            // the form is still open.
            if (currentBuilderControl != null)
                currentBuilderControl.OnApply();

            DialogResult = DialogResult.OK;
            Close();
        }

        #region Implementation of ICobolConnectionStringBuilderUISite interface

        /// <summary>
        /// Notification from connection string builder UI module that the connection string has been changed.
        /// </summary>
        public void NotifyConnectionStringChanged()
        {
            if (currentBuilderControl != null)
            {
                // The box mirrors the editor's string on every notification; an empty string
                // disables testing and any other value enables it.
                connectionStringTextBox.Text = currentBuilderControl.ConnectionString;
                if (connectionStringTextBox.Text == string.Empty)
                    testConnectionButton.Enabled = false;
                else
                    testConnectionButton.Enabled = true;
            }
        }

        /// <summary>
        /// Gets the provider that this connection string is generated for.
        /// </summary>
        public DataRow CurrentDataProvider
        {
            get { return currentDataProvider; }
        }

        /// <summary>
        /// Gets the title of the connection string builder dialog.
        /// </summary>
        public string Title
        {
            get { return this.Text; }
        }

        /// <summary>
        /// Shows the help topic using the help keyword specified by the component.
        /// </summary>
        public bool DisplayHelpTopic()
        {
            // Assumes an editor exists. A null or empty keyword, or no help provider from the
            // owner, yields false so the help event stays unhandled.
            string keyword = currentBuilderControl.HelpF1Keyword;
            if (keyword != null && keyword != "" && HtmlHelp != null)
            {
                HtmlHelp.DisplayTopicFromF1Keyword(keyword);
                return true;
            }

            return false;
        }
        #endregion

        private void testConnectionButton_Click(object sender, EventArgs e)
        {
            if (currentBuilderControl != null)
            {
                try
                {
                    // Any exception from the editor's test, such as a failed open, becomes an
                    // error box with its message rather than escaping the click handler.
                    currentBuilderControl.TestConnection();
                    ShowUIMessage(MessageBoxButtons.OK, MessageBoxIcon.Information, Pelvitia.COBOL.Tools.DataConnection.Properties.Resources.connectionSucceeded);
                }
                catch (Exception ex)
                {
                    ShowUIMessage(MessageBoxButtons.OK, MessageBoxIcon.Error, ex.Message);
                }
            }
        }

        private void advancedButton_Click(object sender, EventArgs e)
        {
            // Edits go to a fresh builder seeded from the editor's current string, so cancelling
            // the advanced dialog leaves the editor untouched.
            DbProviderFactory factory = currentBuilderControl.GetProviderFactory();
            DbConnectionStringBuilder builder = factory.CreateConnectionStringBuilder();
            if (builder != null)
            {
                builder.ConnectionString = currentBuilderControl.ConnectionString;
                AdvancedSettingsDialog dlg = new AdvancedSettingsDialog();
                dlg.ConnectionStringBuilder = builder;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        // Assigning back through the editor's setter triggers its own parsing and
                        // change notification; a setter that throws is reported here.
                        currentBuilderControl.ConnectionString = builder.ConnectionString;
                    }
                    catch (Exception ex)
                    {
                        ShowUIMessage(MessageBoxButtons.OK, MessageBoxIcon.Error, ex.Message);
                    }
                }
            }
        }

        private DialogResult ShowUIMessage(MessageBoxButtons buttons, MessageBoxIcon icon, string message)
        {
            return MessageBox.Show(
                this,
                message,
                Title,
                buttons,
                icon);
        }

        private IHtmlHelp HtmlHelp
        {
            get
            {
                // The help provider is fetched lazily from the owner form and cached once
                // non-null. Without an IHtmlHelpOwner owner it stays null and is asked for again
                // next time.
                if (htmlHelp == null && Owner is IHtmlHelpOwner)
                {
                    htmlHelp = ((IHtmlHelpOwner)Owner).GetHelp();
                }
                return htmlHelp;
            }
        }

        private void ConnectionStringBuilderDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Marked handled only when the editor actually displayed a topic; otherwise the
            // request is left unhandled for default processing.
            if (currentBuilderControl != null && currentBuilderControl.OnHelp())
            {
                hlpevent.Handled = true;
            }
            else
            {
                hlpevent.Handled = false;
            }
        }

        private void ConnectionStringBuilderDialog_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            if (currentBuilderControl != null)
                currentBuilderControl.OnHelp();

            // Cancelling stops the title-bar help button from entering the default context-help
            // cursor mode; help is shown directly instead.
            e.Cancel = true;
        }
    }
}
