using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    /// <summary>
    /// Base class of all connectin string builder controls.
    /// </summary>
    partial class ConnectionStringBuilderControlBase : UserControl, ICobolConnectionStringBuilderUI
    {
        /// <summary>
        /// Null until SetSite runs. GetProviderFactory and NotifyConnectionStringChanged allow
        /// that; OnHelp and ShowUIMessage expect it set.
        /// </summary>
        private ICobolConnectionStringBuilderUISite builderContainer;

        /// <summary>
        /// Initializes a new instance of ConnectionStringBuilderControlBase class.
        /// </summary>
        public ConnectionStringBuilderControlBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize this uset control. Override it in derived class to do additional initializations.
        /// </summary>
        protected virtual void InitializeBuilder()
        {
        }

        /// <summary>
        /// Sets the container object of this users control.
        /// </summary>
        public virtual void SetSite(ICobolConnectionStringBuilderUISite container)
        {
            // The container must be stored before InitializeBuilder, because derived overrides
            // resolve the provider factory through it.
            builderContainer = container;
            InitializeBuilder();
        }

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        public virtual string ConnectionString
        {
            // Defaults do nothing, so a derived control overrides only what it supports.
            get { return null; }
            set { return; }
        }

        /// <summary>
        /// Test the connection string.
        /// </summary>
        public virtual void TestConnection()
        {
        }

        /// <summary>
        /// Indicates whether or not to enable the advanced settings.
        /// </summary>
        /// <returns></returns>
        public virtual bool EnableAdvancedSettings()
        {
            // The dialog enables its Advanced button from this value, so the default keeps it
            // disabled.
            return false;
        }

        /// <summary>
        /// Notify the controll to apply the changes made on the control.
        /// </summary>
        public virtual void OnApply()
        {
        }

        /// <summary>
        /// Gets the provider factory to create the connection or connection string builder.
        /// </summary>
        /// <returns>the provider factory</returns>
        public virtual DbProviderFactory GetProviderFactory()
        {
            // Without a site there is no provider row, so callers get null instead of an
            // exception.
            if (builderContainer == null)
            {
                return null;
            }
            else
            {
                return DbProviderFactories.GetFactory(builderContainer.CurrentDataProvider);
            }
        }

        /// <summary>
        /// Gets the help F1 keyword.
        /// </summary>
        public virtual string HelpF1Keyword
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The helper function that user control can call to popup the help topic.
        /// </summary>
        /// <returns></returns>
        public virtual bool OnHelp()
        {
            // The return value tells the dialog whether a topic was shown, which decides whether
            // F1 counts as handled.
            return builderContainer.DisplayHelpTopic();
        }

        /// <summary>
        /// Gets the user control itself.
        /// </summary>
        /// <returns></returns>
        public virtual Control GetControl()
        {
            return this;
        }

        /// <summary>
        /// Gets the BuilderContainer.
        /// </summary>
        protected ICobolConnectionStringBuilderUISite BuilderContainer
        {
            get { return this.builderContainer; }
        }

        /// <summary>
        /// Get the data source from provider and put it into comboBox.
        /// </summary>
        protected void DataSourcesToComboBox(ComboBox comboBox)
        {
            // Restored at the end so the wait cursor shows only while data sources are enumerated.
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            comboBox.Items.Clear();

            DbProviderFactory factory = GetProviderFactory();
            // Only valid for providers whose factory supplies an enumerator; the base
            // DbProviderFactory returns null from CreateDataSourceEnumerator.
            DataTable sources = factory.CreateDataSourceEnumerator().GetDataSources();

            if (sources != null)
            {
                foreach (DataRow dataSource in sources.AsEnumerable())
                {
                    string serverName = dataSource.Field<string>("ServerName");
                    string instanceName = dataSource.Field<string>("InstanceName");

                    // Example: ServerName "DB1" with InstanceName "SQLEXPRESS" gives
                    // "DB1\SQLEXPRESS"; an empty or null instance gives just "DB1".
                    if (string.IsNullOrEmpty(instanceName))
                        comboBox.Items.Add(serverName);
                    else
                        comboBox.Items.Add(serverName + '\\' + instanceName);
                }
            }

            Cursor.Current = oldCursor;
        }

        /// <summary>
        /// Notify the container that the connection string has been changed.
        /// </summary>
        protected void NotifyConnectionStringChanged()
        {
            // Before SetSite there is no container, so the change is dropped.
            if (builderContainer != null)
            {
                this.builderContainer.NotifyConnectionStringChanged();
            }
        }

        /// <summary>
        /// Displays a MessageBox with the given message, buttons and icon,
        /// using the title of the container dialog as caption.
        /// </summary>
        protected DialogResult ShowUIMessage(MessageBoxButtons buttons, MessageBoxIcon icon, string message)
        {
            // Owned by this control so the box stays modal over the dialog; the caption is the
            // container dialog's title.
            return MessageBox.Show(
                this,
                message,
                BuilderContainer.Title,
                buttons,
                icon);
        }

        /// <summary>
        /// Displays a MessageBox with the formatted message, buttons and icon,
        /// using the title of the container dialog as caption.
        /// </summary>
        protected DialogResult ShowUIMessage(MessageBoxButtons buttons, MessageBoxIcon icon, string format, params object[] args)
        {
            // Example: format "Cannot reach {0}" with argument "DB1" gives "Cannot reach DB1".
            string message = string.Format(format, args);
            return ShowUIMessage(buttons, icon, message);
        }

        private void uidTextBox_Enter(object sender, EventArgs e)
        {
            uidTextBox.SelectAll();
        }

        private void pwdTextBox_Enter(object sender, EventArgs e)
        {
            pwdTextBox.SelectAll();
        }

        private void ConnectionStringBuilderControlBase_Load(object sender, EventArgs e)
        {
            // Try font Wingdings first then try Windows Default
            pwdTextBox.Font = new Font("Wingdings", 8.25f);
            // Font substitutes another family when Wingdings is not installed, so Name shows
            // whether it really loaded. The 'l' glyph is a bullet only in Wingdings, so other
            // fonts need '*'.
            if (pwdTextBox.Font.Name == "Wingdings")
            {
                // Use Wingdings font
                pwdTextBox.PasswordChar = 'l';
            }
            else
            {
                // Use default
                pwdTextBox.Font = (Font)this.Font.Clone();
                pwdTextBox.PasswordChar = '*';
            }
        }
    }
}
