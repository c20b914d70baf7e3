/*
 * Lets the user pick one section name from a list that the caller fills with Add or Insert before
 * showing the form; SelectedSection then returns the choice.
 */
using System;
using System.Windows.Forms;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
	#region SelectDialog

	internal class SelectDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox sectionListBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button helpButton;

		public SelectDialog()
		{
			InitializeComponent();
		}
		private void SelectDialog_Load(object sender, System.EventArgs e)
		{
			// Selecting index 0 on load requires the list to hold at least one entry, since an
			// empty ListBox rejects that index.
			sectionListBox.SelectedIndex = 0;
		}

		private void sectionListBox_DoubleClick(object sender, System.EventArgs e)
		{
			// AcceptButton is okButton, so a double-click acts like pressing OK.
			AcceptButton.PerformClick();
		}

		/// <summary>
		/// Owner must be the program's MainForm, or this cast fails.
		/// </summary>
		private void helpButton_Click(object sender, System.EventArgs e)
		{
			((MainForm)Owner).DisplayHelpTopicFromF1Keyword("environmentsetup.selectsectiondialog");
		}

		private void SelectDialog_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			((MainForm)Owner).DisplayHelpTopicFromF1Keyword("environmentsetup.selectsectiondialog");
			// Marks the F1 request as handled so it does not go on to the parent.
			hlpevent.Handled = true;
		}

		#region Properties
		public string SelectedSection
		{
			// Returns null when no item is selected.
			get { return (string)sectionListBox.SelectedItem; }
		}
		#endregion

		#region Methods
		public void Add(string item)
		{
			sectionListBox.Items.Add(item);
		}

		public void Insert(int index, string item)
		{
			sectionListBox.Items.Insert(index, item);
		}
		#endregion

		private void okButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}
		#region Window Forms Generated Code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SelectDialog ) );
			this.label1 = new System.Windows.Forms.Label();
			this.sectionListBox = new System.Windows.Forms.ListBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources( this.label1, "label1" );
			this.label1.Name = "label1";
			// 
			// sectionListBox
			// 
			this.sectionListBox.FormattingEnabled = true;
			resources.ApplyResources( this.sectionListBox, "sectionListBox" );
			this.sectionListBox.Name = "sectionListBox";
			this.sectionListBox.DoubleClick += new System.EventHandler( this.sectionListBox_DoubleClick );
			// 
			// okButton
			// 
			resources.ApplyResources( this.okButton, "okButton" );
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler( this.okButton_Click );
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources( this.cancelButton, "cancelButton" );
			this.cancelButton.Name = "cancelButton";
			// 
			// helpButton
			// 
			resources.ApplyResources( this.helpButton, "helpButton" );
			this.helpButton.Name = "helpButton";
			this.helpButton.Click += new System.EventHandler( this.helpButton_Click );
			// 
			// SelectDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add( this.helpButton );
			this.Controls.Add( this.cancelButton );
			this.Controls.Add( this.okButton );
			this.Controls.Add( this.sectionListBox );
			this.Controls.Add( this.label1 );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler( this.SelectDialog_HelpRequested );
			this.Load += new System.EventHandler( this.SelectDialog_Load );
			this.ResumeLayout( false );
			this.PerformLayout();

		}
		#endregion
	}
	#endregion
}
