using System;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    partial class ConnectionStringBuilderControlBase
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected System.Windows.Forms.GroupBox logonGroupBox;
        protected System.Windows.Forms.TextBox pwdTextBox;
        protected System.Windows.Forms.TextBox uidTextBox;
        protected System.Windows.Forms.Label pwdLabel;
        protected System.Windows.Forms.Label uidLabel;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionStringBuilderControlBase));
            this.logonGroupBox = new System.Windows.Forms.GroupBox();
            this.pwdTextBox = new System.Windows.Forms.TextBox();
            this.uidTextBox = new System.Windows.Forms.TextBox();
            this.pwdLabel = new System.Windows.Forms.Label();
            this.uidLabel = new System.Windows.Forms.Label();
            this.logonGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // logonGroupBox
            // 
            this.logonGroupBox.AccessibleDescription = null;
            this.logonGroupBox.AccessibleName = null;
            resources.ApplyResources(this.logonGroupBox, "logonGroupBox");
            this.logonGroupBox.BackgroundImage = null;
            this.logonGroupBox.Controls.Add(this.pwdTextBox);
            this.logonGroupBox.Controls.Add(this.uidTextBox);
            this.logonGroupBox.Controls.Add(this.pwdLabel);
            this.logonGroupBox.Controls.Add(this.uidLabel);
            this.logonGroupBox.Font = null;
            this.logonGroupBox.Name = "logonGroupBox";
            this.logonGroupBox.TabStop = false;
            // 
            // pwdTextBox
            // 
            this.pwdTextBox.AccessibleDescription = null;
            this.pwdTextBox.AccessibleName = null;
            resources.ApplyResources(this.pwdTextBox, "pwdTextBox");
            this.pwdTextBox.BackgroundImage = null;
            this.pwdTextBox.Font = null;
            this.pwdTextBox.Name = "pwdTextBox";
            this.pwdTextBox.Enter += new System.EventHandler(this.pwdTextBox_Enter);
            // 
            // uidTextBox
            // 
            this.uidTextBox.AccessibleDescription = null;
            this.uidTextBox.AccessibleName = null;
            resources.ApplyResources(this.uidTextBox, "uidTextBox");
            this.uidTextBox.BackgroundImage = null;
            this.uidTextBox.Font = null;
            this.uidTextBox.Name = "uidTextBox";
            this.uidTextBox.Enter += new System.EventHandler(this.uidTextBox_Enter);
            // 
            // pwdLabel
            // 
            this.pwdLabel.AccessibleDescription = null;
            this.pwdLabel.AccessibleName = null;
            resources.ApplyResources(this.pwdLabel, "pwdLabel");
            this.pwdLabel.Font = null;
            this.pwdLabel.Name = "pwdLabel";
            // 
            // uidLabel
            // 
            this.uidLabel.AccessibleDescription = null;
            this.uidLabel.AccessibleName = null;
            resources.ApplyResources(this.uidLabel, "uidLabel");
            this.uidLabel.Font = null;
            this.uidLabel.Name = "uidLabel";
            // 
            // ConnectionStringBuilderControlBase
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.logonGroupBox);
            this.Name = "ConnectionStringBuilderControlBase";
            this.Load += new System.EventHandler(this.ConnectionStringBuilderControlBase_Load);
            this.logonGroupBox.ResumeLayout(false);
            this.logonGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
