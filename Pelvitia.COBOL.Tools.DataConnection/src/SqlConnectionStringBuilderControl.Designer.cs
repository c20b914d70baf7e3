using System.Windows.Forms;
using System.ComponentModel;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    partial class SqlConnectionStringBuilderControl
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlConnectionStringBuilderControl));
			this.label3 = new System.Windows.Forms.Label();
			this.serverComboBox = new System.Windows.Forms.ComboBox();
			this.databaseGroupBox = new System.Windows.Forms.GroupBox();
			this.logicalNameTextBox = new System.Windows.Forms.TextBox();
			this.logicalNameLabel = new System.Windows.Forms.Label();
			this.browseButton = new System.Windows.Forms.Button();
			this.attachDbFileTextBox = new System.Windows.Forms.TextBox();
			this.databaseComboBox = new System.Windows.Forms.ComboBox();
			this.attachDbFileRadioButton = new System.Windows.Forms.RadioButton();
			this.selectDBRadioButton = new System.Windows.Forms.RadioButton();
			this.refreshButton = new System.Windows.Forms.Button();
			this.sqlAuthRadioButton = new System.Windows.Forms.RadioButton();
			this.windowsAuthRadioButton = new System.Windows.Forms.RadioButton();
			this.savePwdCheckBox = new System.Windows.Forms.CheckBox();
			this.logonGroupBox.SuspendLayout();
			this.databaseGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// logonGroupBox
			// 
			this.logonGroupBox.Controls.Add(this.savePwdCheckBox);
			this.logonGroupBox.Controls.Add(this.sqlAuthRadioButton);
			this.logonGroupBox.Controls.Add(this.windowsAuthRadioButton);
			resources.ApplyResources(this.logonGroupBox, "logonGroupBox");
			this.logonGroupBox.Controls.SetChildIndex(this.pwdTextBox, 0);
			this.logonGroupBox.Controls.SetChildIndex(this.uidTextBox, 0);
			this.logonGroupBox.Controls.SetChildIndex(this.pwdLabel, 0);
			this.logonGroupBox.Controls.SetChildIndex(this.uidLabel, 0);
			this.logonGroupBox.Controls.SetChildIndex(this.windowsAuthRadioButton, 0);
			this.logonGroupBox.Controls.SetChildIndex(this.sqlAuthRadioButton, 0);
			this.logonGroupBox.Controls.SetChildIndex(this.savePwdCheckBox, 0);
			// 
			// pwdTextBox
			// 
			resources.ApplyResources(this.pwdTextBox, "pwdTextBox");
			this.pwdTextBox.TextChanged += new System.EventHandler(this.pwdTextBox_TextChanged);
			// 
			// uidTextBox
			// 
			resources.ApplyResources(this.uidTextBox, "uidTextBox");
			this.uidTextBox.TextChanged += new System.EventHandler(this.uidTextBox_TextChanged);
			// 
			// pwdLabel
			// 
			resources.ApplyResources(this.pwdLabel, "pwdLabel");
			// 
			// uidLabel
			// 
			resources.ApplyResources(this.uidLabel, "uidLabel");
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// serverComboBox
			// 
			this.serverComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.serverComboBox, "serverComboBox");
			this.serverComboBox.Name = "serverComboBox";
			this.serverComboBox.TextChanged += new System.EventHandler(this.serverComboBox_TextChanged);
			this.serverComboBox.DropDown += new System.EventHandler(this.serverComboBox_DropDown);
			// 
			// databaseGroupBox
			// 
			this.databaseGroupBox.Controls.Add(this.logicalNameTextBox);
			this.databaseGroupBox.Controls.Add(this.logicalNameLabel);
			this.databaseGroupBox.Controls.Add(this.browseButton);
			this.databaseGroupBox.Controls.Add(this.attachDbFileTextBox);
			this.databaseGroupBox.Controls.Add(this.databaseComboBox);
			this.databaseGroupBox.Controls.Add(this.attachDbFileRadioButton);
			this.databaseGroupBox.Controls.Add(this.selectDBRadioButton);
			resources.ApplyResources(this.databaseGroupBox, "databaseGroupBox");
			this.databaseGroupBox.Name = "databaseGroupBox";
			this.databaseGroupBox.TabStop = false;
			// 
			// logicalNameTextBox
			// 
			resources.ApplyResources(this.logicalNameTextBox, "logicalNameTextBox");
			this.logicalNameTextBox.Name = "logicalNameTextBox";
			this.logicalNameTextBox.TextChanged += new System.EventHandler(this.logicalNameTextBox_TextChanged);
			// 
			// logicalNameLabel
			// 
			resources.ApplyResources(this.logicalNameLabel, "logicalNameLabel");
			this.logicalNameLabel.Name = "logicalNameLabel";
			// 
			// browseButton
			// 
			resources.ApplyResources(this.browseButton, "browseButton");
			this.browseButton.Name = "browseButton";
			this.browseButton.UseVisualStyleBackColor = true;
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// attachDbFileTextBox
			// 
			resources.ApplyResources(this.attachDbFileTextBox, "attachDbFileTextBox");
			this.attachDbFileTextBox.Name = "attachDbFileTextBox";
			this.attachDbFileTextBox.TextChanged += new System.EventHandler(this.attachDbFileTextBox_TextChanged);
			// 
			// databaseComboBox
			// 
			resources.ApplyResources(this.databaseComboBox, "databaseComboBox");
			this.databaseComboBox.FormattingEnabled = true;
			this.databaseComboBox.Name = "databaseComboBox";
			this.databaseComboBox.TextChanged += new System.EventHandler(this.databaseComboBox_TextChanged);
			this.databaseComboBox.DropDown += new System.EventHandler(this.databaseComboBox_DropDown);
			// 
			// attachDbFileRadioButton
			// 
			resources.ApplyResources(this.attachDbFileRadioButton, "attachDbFileRadioButton");
			this.attachDbFileRadioButton.Name = "attachDbFileRadioButton";
			this.attachDbFileRadioButton.TabStop = true;
			this.attachDbFileRadioButton.UseVisualStyleBackColor = true;
			// 
			// selectDBRadioButton
			// 
			resources.ApplyResources(this.selectDBRadioButton, "selectDBRadioButton");
			this.selectDBRadioButton.Name = "selectDBRadioButton";
			this.selectDBRadioButton.TabStop = true;
			this.selectDBRadioButton.UseVisualStyleBackColor = true;
			this.selectDBRadioButton.CheckedChanged += new System.EventHandler(this.selectDBRadioButton_CheckedChanged);
			// 
			// refreshButton
			// 
			resources.ApplyResources(this.refreshButton, "refreshButton");
			this.refreshButton.Name = "refreshButton";
			this.refreshButton.UseVisualStyleBackColor = true;
			this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
			// 
			// sqlAuthRadioButton
			// 
			resources.ApplyResources(this.sqlAuthRadioButton, "sqlAuthRadioButton");
			this.sqlAuthRadioButton.Name = "sqlAuthRadioButton";
			this.sqlAuthRadioButton.TabStop = true;
			this.sqlAuthRadioButton.UseVisualStyleBackColor = true;
			this.sqlAuthRadioButton.CheckedChanged += new System.EventHandler(this.sqlAuthRadioButton_CheckedChanged);
			// 
			// windowsAuthRadioButton
			// 
			resources.ApplyResources(this.windowsAuthRadioButton, "windowsAuthRadioButton");
			this.windowsAuthRadioButton.Name = "windowsAuthRadioButton";
			this.windowsAuthRadioButton.TabStop = true;
			this.windowsAuthRadioButton.UseVisualStyleBackColor = true;
			// 
			// savePwdCheckBox
			// 
			resources.ApplyResources(this.savePwdCheckBox, "savePwdCheckBox");
			this.savePwdCheckBox.Name = "savePwdCheckBox";
			this.savePwdCheckBox.UseVisualStyleBackColor = true;
			this.savePwdCheckBox.CheckedChanged += new System.EventHandler(this.savePwdCheckBox_CheckedChanged);
			// 
			// SqlConnectionStringBuilderControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.refreshButton);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.serverComboBox);
			this.Controls.Add(this.databaseGroupBox);
			this.Name = "SqlConnectionStringBuilderControl";
			this.Controls.SetChildIndex(this.databaseGroupBox, 0);
			this.Controls.SetChildIndex(this.serverComboBox, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.logonGroupBox, 0);
			this.Controls.SetChildIndex(this.refreshButton, 0);
			this.logonGroupBox.ResumeLayout(false);
			this.logonGroupBox.PerformLayout();
			this.databaseGroupBox.ResumeLayout(false);
			this.databaseGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox serverComboBox;
        private System.Windows.Forms.GroupBox databaseGroupBox;
        private System.Windows.Forms.RadioButton selectDBRadioButton;
        private System.Windows.Forms.ComboBox databaseComboBox;
        private System.Windows.Forms.RadioButton attachDbFileRadioButton;
        private System.Windows.Forms.TextBox logicalNameTextBox;
        private System.Windows.Forms.Label logicalNameLabel;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.TextBox attachDbFileTextBox;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.CheckBox savePwdCheckBox;
        private System.Windows.Forms.RadioButton sqlAuthRadioButton;
        private System.Windows.Forms.RadioButton windowsAuthRadioButton;
    }
}
