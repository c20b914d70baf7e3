using System;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    partial class OracleConnectionStringBuilderControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OracleConnectionStringBuilderControl));
			this.label1 = new System.Windows.Forms.Label();
			this.serverTextBox = new System.Windows.Forms.TextBox();
			this.savePwdCheckBox = new System.Windows.Forms.CheckBox();
			this.logonGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// logonGroupBox
			// 
			this.logonGroupBox.AccessibleDescription = null;
			this.logonGroupBox.AccessibleName = null;
			resources.ApplyResources(this.logonGroupBox, "logonGroupBox");
			this.logonGroupBox.BackgroundImage = null;
			this.logonGroupBox.Controls.Add(this.savePwdCheckBox);
			this.logonGroupBox.Font = null;
			this.logonGroupBox.Controls.SetChildIndex(this.uidLabel, 0);
			this.logonGroupBox.Controls.SetChildIndex(this.pwdLabel, 0);
			this.logonGroupBox.Controls.SetChildIndex(this.uidTextBox, 0);
			this.logonGroupBox.Controls.SetChildIndex(this.pwdTextBox, 0);
			this.logonGroupBox.Controls.SetChildIndex(this.savePwdCheckBox, 0);
			// 
			// pwdTextBox
			// 
			this.pwdTextBox.AccessibleDescription = null;
			this.pwdTextBox.AccessibleName = null;
			resources.ApplyResources(this.pwdTextBox, "pwdTextBox");
			this.pwdTextBox.BackgroundImage = null;
			this.pwdTextBox.TextChanged += new System.EventHandler(this.pwdTextBox_TextChanged);
			// 
			// uidTextBox
			// 
			this.uidTextBox.AccessibleDescription = null;
			this.uidTextBox.AccessibleName = null;
			resources.ApplyResources(this.uidTextBox, "uidTextBox");
			this.uidTextBox.BackgroundImage = null;
			this.uidTextBox.Font = null;
			this.uidTextBox.TextChanged += new System.EventHandler(this.uidTextBox_TextChanged);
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
			// label1
			// 
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Font = null;
			this.label1.Name = "label1";
			// 
			// serverTextBox
			// 
			this.serverTextBox.AccessibleDescription = null;
			this.serverTextBox.AccessibleName = null;
			resources.ApplyResources(this.serverTextBox, "serverTextBox");
			this.serverTextBox.BackgroundImage = null;
			this.serverTextBox.Font = null;
			this.serverTextBox.Name = "serverTextBox";
			this.serverTextBox.TextChanged += new System.EventHandler(this.serverTextBox_TextChanged);
			// 
			// savePwdCheckBox
			// 
			this.savePwdCheckBox.AccessibleDescription = null;
			this.savePwdCheckBox.AccessibleName = null;
			resources.ApplyResources(this.savePwdCheckBox, "savePwdCheckBox");
			this.savePwdCheckBox.BackgroundImage = null;
			this.savePwdCheckBox.Font = null;
			this.savePwdCheckBox.Name = "savePwdCheckBox";
			this.savePwdCheckBox.UseVisualStyleBackColor = true;
			this.savePwdCheckBox.CheckedChanged += new System.EventHandler(this.savePwdCheckBox_CheckedChanged);
			// 
			// OracleConnectionStringBuilderControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.serverTextBox);
			this.Name = "OracleConnectionStringBuilderControl";
			this.Controls.SetChildIndex(this.serverTextBox, 0);
			this.Controls.SetChildIndex(this.logonGroupBox, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.logonGroupBox.ResumeLayout(false);
			this.logonGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox serverTextBox;
		private System.Windows.Forms.CheckBox savePwdCheckBox;
	}
}
