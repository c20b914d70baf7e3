namespace Pelvitia.COBOL.Tools.DataConnection
{
    partial class CommonConnectionStringBuilderControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.PropertyGrid connectionStringPropertyGrid;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonConnectionStringBuilderControl));
            this.connectionStringPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.logonGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // logonGroupBox
            // 
            this.logonGroupBox.AccessibleDescription = null;
            this.logonGroupBox.AccessibleName = null;
            resources.ApplyResources(this.logonGroupBox, "logonGroupBox");
            this.logonGroupBox.BackgroundImage = null;
            this.logonGroupBox.Font = null;
            // 
            // pwdTextBox
            // 
            this.pwdTextBox.AccessibleDescription = null;
            this.pwdTextBox.AccessibleName = null;
            resources.ApplyResources(this.pwdTextBox, "pwdTextBox");
            this.pwdTextBox.BackgroundImage = null;
            // 
            // uidTextBox
            // 
            this.uidTextBox.AccessibleDescription = null;
            this.uidTextBox.AccessibleName = null;
            resources.ApplyResources(this.uidTextBox, "uidTextBox");
            this.uidTextBox.BackgroundImage = null;
            this.uidTextBox.Font = null;
            // 
            // pwdLabel
            // 
            this.pwdLabel.AccessibleDescription = null;
            this.pwdLabel.AccessibleName = null;
            resources.ApplyResources(this.pwdLabel, "pwdLabel");
            this.pwdLabel.Font = null;
            // 
            // uidLabel
            // 
            this.uidLabel.AccessibleDescription = null;
            this.uidLabel.AccessibleName = null;
            resources.ApplyResources(this.uidLabel, "uidLabel");
            this.uidLabel.Font = null;
            // 
            // connectionStringPropertyGrid
            // 
            this.connectionStringPropertyGrid.AccessibleDescription = null;
            this.connectionStringPropertyGrid.AccessibleName = null;
            resources.ApplyResources(this.connectionStringPropertyGrid, "connectionStringPropertyGrid");
            this.connectionStringPropertyGrid.BackgroundImage = null;
            this.connectionStringPropertyGrid.Font = null;
            this.connectionStringPropertyGrid.Name = "connectionStringPropertyGrid";
            this.connectionStringPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.connectionStringPropertyGrid_PropertyValueChanged);
            // 
            // CommonConnectionStringBuilderControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.connectionStringPropertyGrid);
            this.Name = "CommonConnectionStringBuilderControl";
            this.Controls.SetChildIndex(this.logonGroupBox, 0);
            this.Controls.SetChildIndex(this.connectionStringPropertyGrid, 0);
            this.logonGroupBox.ResumeLayout(false);
            this.logonGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
