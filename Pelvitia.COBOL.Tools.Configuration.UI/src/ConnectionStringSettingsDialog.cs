/*
 * A modal dialog that shows one object in a property grid for editing. The caller assigns the
 * object through ConnectionStringBuilder, shows the dialog and reads the result. OK sets
 * DialogResult.OK and closes, Cancel and Escape return Cancel, and F1 opens a help topic through
 * the owning MainForm.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pelvitia.COBOL.Tools.Configuration.UI.Properties;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    internal sealed class ConnectionStringSettingsDialog : Form
    {
        private IContainer components;
        private Button okButton;
        private Button cancelButton;
        private PropertyGrid connectionStringPropertyGrid;

        public ConnectionStringSettingsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The grid edits this object in place, so changes made before Cancel remain in it; a
        /// caller that wants Cancel to discard them must assign a copy.
        /// </summary>
        public Object ConnectionStringBuilder
        {
            get
            {
                if (connectionStringPropertyGrid.SelectedObject == null)
                {
                    return null;
                }
                return connectionStringPropertyGrid.SelectedObject;
            }
            set
            {
                connectionStringPropertyGrid.SelectedObject = value;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            ((MainForm)Owner).DisplayHelpTopicFromF1Keyword("environmentsetup.connectionstringsettingsdialog");
        }

        /// <summary>
        /// Owner must be a MainForm; any other owner, or none, makes the cast or the call throw.
        /// </summary>
        private void ConnectionStringSettingsDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ((MainForm)Owner).DisplayHelpTopicFromF1Keyword("environmentsetup.connectionstringsettingsdialog");
            hlpevent.Handled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConnectionStringSettingsDialog));
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.connectionStringPropertyGrid = new PropertyGrid();
            this.SuspendLayout();
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.cancelButton.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.connectionStringPropertyGrid, "connectionStringPropertyGrid");
            this.connectionStringPropertyGrid.Name = "connectionStringPropertyGrid";
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.connectionStringPropertyGrid);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionStringSettingsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpRequested += new HelpEventHandler(this.ConnectionStringSettingsDialog_HelpRequested);
            this.ResumeLayout(false);
        }
    }
}
