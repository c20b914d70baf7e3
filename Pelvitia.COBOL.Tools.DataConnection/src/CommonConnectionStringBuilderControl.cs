/*
 * Generic fallback builder UI: once a site is set, it asks the provider factory for a connection
 * string builder and shows it in a property grid, where every edit goes straight into that
 * builder. Grid edits and ConnectionString assignments both notify the site, and TestConnection
 * opens a connection from the builder's current string.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    /// <summary>
    /// This class implements the generic connection builder UI support
    /// to build a connection string for an ado.net provider.
    /// </summary>
    sealed partial class CommonConnectionStringBuilderControl : ConnectionStringBuilderControlBase, ICobolConnectionStringBuilderUI
    {
        /// <summary>
        /// Stays null until InitializeBuilder succeeds, so ConnectionString and TestConnection rely
        /// on SetSite having run first.
        /// </summary>
        private DbConnectionStringBuilder connectionStringBuilder;

        #region Connstructors

        /// <summary>
        /// Initializes a new instance of CommonConnectionStringBuilderControl class.
        /// </summary>
        public CommonConnectionStringBuilderControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Initialize the connection builder control.
        /// </summary>
        protected override void InitializeBuilder()
        {
            base.InitializeBuilder();

            try
            {
                // Any failure here, including a null factory when no site is set, is swallowed and
                // reported below as the same unsupported-provider message.
                connectionStringBuilder = GetProviderFactory().CreateConnectionStringBuilder();
            }
            catch
            {
                connectionStringBuilder = null;
            }

            if (connectionStringBuilder == null)
            {
                string message = Pelvitia.COBOL.Tools.DataConnection.Properties.Resources.providerNotSupportingConnectionStringBuilder;
                // The exception propagates out of SetSite; the dialog catches it, shows the
                // message and disposes itself.
                throw new ApplicationException(message);
            }

            connectionStringPropertyGrid.SelectedObject = connectionStringBuilder;
        }

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                return connectionStringBuilder.ConnectionString;
            }
            set
            {
                try
                {
                    connectionStringBuilder.ConnectionString = value;
                    NotifyConnectionStringChanged();
                }
                catch
                {
                    // An invalid string leaves the builder empty and skips the notification, so
                    // the site's displayed string is not refreshed.
                    connectionStringBuilder.Clear();
                }
            }
        }

        private void connectionStringPropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            NotifyConnectionStringChanged();
        }

        #endregion

        public override void TestConnection()
        {
            using (DbConnection currentConnection = GetProviderFactory().CreateConnection())
            {
                currentConnection.ConnectionString = connectionStringBuilder.ConnectionString;
                // Open errors propagate to the caller; the using block disposes the connection
                // either way.
                currentConnection.Open();
            }
        }

        public override string HelpF1Keyword
        {
            get
            {
                return "environmentsetup.commonconnectionstringbuilderdialog";
            }
        }
    }
}
