/*
 * Shows a connection string builder in a property grid so its keys can be edited directly. The
 * grid changes the builder object in place, so the caller reads the result from the same instance
 * it set.
 */
using System;
using System.Windows.Forms;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    /// <summary>
    /// Advanced connection string builder dialog.
    /// </summary>
    sealed partial class AdvancedSettingsDialog : Form
    {
        public AdvancedSettingsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the connection string builder.
        /// </summary>
        public System.Data.Common.DbConnectionStringBuilder ConnectionStringBuilder
        {
            get
            {
                if (connectionStringPropertyGrid.SelectedObject == null)
                {
                    return null;
                }
                return (System.Data.Common.DbConnectionStringBuilder)connectionStringPropertyGrid.SelectedObject;
            }
            set { connectionStringPropertyGrid.SelectedObject = value; }
        }

        /// <summary>
        /// Cancel needs no handler because the designer gives that button DialogResult.Cancel.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
