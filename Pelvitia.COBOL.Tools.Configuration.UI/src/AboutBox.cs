/*
 * A fixed-size modal About dialog. InitializeComponent builds and lays out the logo, three labels
 * and an OK button from the form's resources, and the Load handler then replaces the label texts
 * and the window title with runtime values. The OK button is both the accept button and returns
 * DialogResult.OK, so Enter or a click closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pelvitia.COBOL.Tools.Configuration;
using Pelvitia.COBOL.Tools.Configuration.UI.Properties;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    internal class AboutBox : Form
    {
        private IContainer components;
        private Button okButton;
        private Label labelProduct;
        private Label labelVersion;
        private Label labelCopyright;
        private PictureBox pictureBox1;

        public AboutBox()
        {
            this.InitializeComponent();
        }

        // アプリケーションのタイトル
        private void AboutBox_Load(object sender, EventArgs e)
        {
            // Resources.aboutTitle is a format string whose {0} receives the application title,
            // and the label texts set here replace whatever the resources gave them.
            this.Text = String.Format(Resources.aboutTitle, Resources.applicationTitle);
            this.labelProduct.Text = InternalSettings.ProductNameDisplayText;
            this.labelCopyright.Text = InternalSettings.CopyrightDisplayText;
            this.labelVersion.Text = InternalSettings.VersionDisplayText;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutBox));
            this.okButton = new Button();
            this.labelProduct = new Label();
            this.labelVersion = new Label();
            this.labelCopyright = new Label();
            this.pictureBox1 = new PictureBox();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            this.okButton.AccessibleDescription = null;
            this.okButton.AccessibleName = null;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.BackgroundImage = null;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Font = null;
            this.okButton.Name = "okButton";
            this.labelProduct.AccessibleDescription = null;
            this.labelProduct.AccessibleName = null;
            resources.ApplyResources(this.labelProduct, "labelProduct");
            this.labelProduct.Font = null;
            this.labelProduct.Name = "labelProduct";
            this.labelVersion.AccessibleDescription = null;
            this.labelVersion.AccessibleName = null;
            resources.ApplyResources(this.labelVersion, "labelVersion");
            this.labelVersion.Font = null;
            this.labelVersion.Name = "labelVersion";
            this.labelCopyright.AccessibleDescription = null;
            this.labelCopyright.AccessibleName = null;
            resources.ApplyResources(this.labelCopyright, "labelCopyright");
            this.labelCopyright.Font = null;
            this.labelCopyright.Name = "labelCopyright";
            this.pictureBox1.AccessibleDescription = null;
            this.pictureBox1.AccessibleName = null;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackgroundImage = null;
            this.pictureBox1.Font = null;
            this.pictureBox1.ImageLocation = null;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.AcceptButton = this.okButton;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.labelProduct);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelCopyright);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.AboutBox_Load);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
