/*
 * Lets the user choose a printer and, for that printer, one serif and one sans-serif font from the
 * faces its device context reports. The caller sets CurrentPrinterSettings before showing the form
 * and reads or writes the font pair through SelectedFontNames as "(serif,sans)". On load and on
 * every printer change, InitListBoxes re-enumerates the fonts into fontFaceTable and refills both
 * list boxes. Their owner-draw handler looks up each name in that table to mark TrueType faces.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
	internal class SelectPrinterFontsDialog : System.Windows.Forms.Form
	{
		private string serifFontName;
		private string sansSerifFontName;
		/// <summary>
		/// Shared with the caller and changed in place when another printer is chosen.
		/// </summary>
		private PrinterSettings currentPrinterSettings;
		/// <summary>
		/// Maps each face name to the font type from its first enumeration; the draw handler needs
		/// every listed name to be a key here.
		/// </summary>
		private FontFaceCollection fontFaceTable;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ListBox minchouListBox;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox gothicListBox;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.ComboBox printerComboBox;

		public SelectPrinterFontsDialog()
		{
			InitializeComponent();
		}

		#region Properties

		public PrinterSettings CurrentPrinterSettings
		{
			get { return currentPrinterSettings; }
			set
			{
				currentPrinterSettings = value;
				if (currentPrinterSettings != null)
				{
					fontFaceTable = GetPrinterFontFaceNames(currentPrinterSettings);
				}
			}
		}

		public string SelectedFontNames
		{
			get { return string.Format("({0},{1})", serifFontName, sansSerifFontName); }
			set
			{
				if (value != null)
				{
					serifFontName = null;
					sansSerifFontName = null;
					// The first two non-empty pieces become the serif and sans-serif names. For
					// example, "(A,B)" splits into "", "A", "B", "" and yields A and B, while
					// "(,B)" yields serif B and no sans-serif name. A null value leaves both names
					// unchanged.
					string[] v = value.Split('(', ',', ')');
					foreach (string i in v)
					{
						if (i != "")
						{
							if (serifFontName == null)
							{
								serifFontName = i;
							}
							else if (sansSerifFontName == null)
							{
								sansSerifFontName = i;
								break;
							}

						}
					}
				}
			}
		}
		#endregion

		internal class FontFaceCollection : System.Collections.Generic.Dictionary<string, Win32Native.FONTTYPE>
		{
		}

		internal static FontFaceCollection GetPrinterFontFaceNames(PrinterSettings settings)
		{
			FontFaceCollection result = null;
			// The measurement Graphics supplies the printer's device context, so only faces that
			// printer reports are listed.
			using (Graphics hdcGraphics = settings.CreateMeasurementGraphics())
			{
				IntPtr hdc = hdcGraphics.GetHdc();
				Win32Native.LOGFONT lf = new Win32Native.LOGFONT();
				// An empty face name with the default character set asks GDI for every family,
				// which can report the same face more than once for different character sets.
				lf.lfCharSet = (byte)Win32Native.FontCharSet.DEFAULT;
				lf.lfFaceName = "";
				lf.lfPitchAndFamily = 0;
				lf.lfClipPrecision = 0;
				lf.lfEscapement = 0;
				lf.lfHeight = 0;
				lf.lfItalic = 0;
				lf.lfOrientation = 0;
				lf.lfOutPrecision = 0;
				lf.lfQuality = 0;
				lf.lfStrikeOut = 0;
				lf.lfUnderline = 0;
				lf.lfWeight = 0;
				lf.lfWidth = 0;

				Win32Native.EnumFontFamExProc proc = new Win32Native.EnumFontFamExProc(PrinterFont_EnumFontFamilliesExProc);
				result = new FontFaceCollection();
				// The handle carries the collection through lParam to the static callback and is
				// freed once enumeration returns.
				GCHandle gch = GCHandle.Alloc(result);
				Win32Native.EnumFontFamiliesEx(hdc, ref lf, proc, (IntPtr)gch, 0);
				gch.Free();

				if (hdc != IntPtr.Zero)
				{
					hdcGraphics.ReleaseHdc(hdc);
				}
			}
			return result;
		}

		private static bool PrinterFont_EnumFontFamilliesExProc(IntPtr lpelfe, IntPtr lpntme, Win32Native.FONTTYPE FontType, IntPtr lParam)
		{
			Win32Native.ENUMLOGFONTEX el = (Win32Native.ENUMLOGFONTEX)Marshal.PtrToStructure(lpelfe, typeof(Win32Native.ENUMLOGFONTEX));
			FontFaceCollection fontFaceTable = (FontFaceCollection)((GCHandle)lParam).Target;
			// Repeated faces are skipped, keeping the type from the first report; returning true
			// lets the enumeration continue.
			if (!fontFaceTable.ContainsKey(el.elfLogFont.lfFaceName))
			{
				fontFaceTable.Add(el.elfLogFont.lfFaceName, FontType);
			}
			return true;
		}

		#region Event Processing

		private void PrinterFont_Load(object sender, System.EventArgs e)
		{
			try
			{
				foreach (string printer in PrinterSettings.InstalledPrinters)
				{
					printerComboBox.Items.Add(printer);
				}

				// Setting the selection can raise printerComboBox_SelectedIndexChanged, which
				// fills the lists; the explicit call after it also covers a printer name that is
				// not in the list.
				printerComboBox.SelectedItem = currentPrinterSettings.PrinterName;

				InitListBoxes();
			}
			catch
			{
				// Any failure during loading closes the form and passes the exception on to the
				// caller.
				Close();
				throw;
			}
		}

		private void minchouListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			serifFontName = minchouListBox.SelectedItem.ToString();
		}

		private void gothicListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			sansSerifFontName = gothicListBox.SelectedItem.ToString();
		}

		#endregion

		#region Private Methods

		private void InitListBoxes()
		{
			// クリア
			minchouListBox.Items.Clear();
			gothicListBox.Items.Clear();

			fontFaceTable = GetPrinterFontFaceNames(currentPrinterSettings);

			foreach (string fontName in fontFaceTable.Keys)
			{
				minchouListBox.Items.Add(fontName);
				gothicListBox.Items.Add(fontName);
			}

			// Stored names are selected again; when none is stored, the generic serif or
			// sans-serif family name is tried.
			if (serifFontName == null)
				minchouListBox.SelectedItem = FontFamily.GenericSerif.Name;
			else
				minchouListBox.SelectedItem = serifFontName;
			
			if (sansSerifFontName == null)
				gothicListBox.SelectedItem = FontFamily.GenericSansSerif.Name;
			else
				gothicListBox.SelectedItem = sansSerifFontName;
		}

		#endregion

		private void listBox1_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			// For example, a 16-pixel image and a 13-pixel font give 18-pixel items.
			e.ItemHeight = Math.Max(imageList1.ImageSize.Height, ((ListBox)sender).Font.Height) + 2;
		}

		private void listBox1_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			e.DrawBackground();

			// Index -1 occurs when an empty list is painted, so only the background is drawn.
			if (e.Index == -1) return;

			ListBox listBox = (ListBox)sender;
			string text = listBox.Items[e.Index].ToString();

			Win32Native.FONTTYPE type = fontFaceTable[text];

			if ((type & Win32Native.FONTTYPE.TRUETYPE_FONTTYPE) != 0)
			{
				// The TrueType image is centred vertically at x = 0; for example, bounds top 36,
				// height 18 and a 16-pixel image give y = 37.
				imageList1.Draw(e.Graphics, 0, e.Bounds.Top + (e.Bounds.Height - imageList1.ImageSize.Height) / 2, 0);
			}

			// Text always starts after the image column, even when no image is drawn, so names
			// stay aligned.
			PointF offset = new Point(imageList1.ImageSize.Width, e.Bounds.Top + (e.Bounds.Height - listBox.Font.Height) / 2);

			if ((e.State & DrawItemState.Selected) != 0)
			{
				e.Graphics.DrawString(text, listBox.Font, System.Drawing.SystemBrushes.HighlightText, offset);
			}
			else
			{
				e.Graphics.DrawString(text, listBox.Font, System.Drawing.SystemBrushes.WindowText, offset);
			}

			if ((e.State & DrawItemState.Focus) != 0)
			{
				e.DrawFocusRectangle();
			}
		}

		/// <summary>
		/// Owner must be the program's MainForm, or this cast fails.
		/// </summary>
		private void helpButton_Click(object sender, System.EventArgs e)
		{
			((MainForm)Owner).DisplayHelpTopicFromF1Keyword("environmentsetup.selectfontdialog");
		}

		private void PrinterFont_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			((MainForm)Owner).DisplayHelpTopicFromF1Keyword("environmentsetup.selectfontdialog");
			hlpevent.Handled = true;
		}

		private void printerComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (printerComboBox.SelectedIndex != -1)
			{
				// Changing the printer rebuilds both lists; the stored font names are kept and
				// selected again where possible.
				currentPrinterSettings.PrinterName = printerComboBox.SelectedItem.ToString();
				InitListBoxes();
			}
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPrinterFontsDialog));
			this.label3 = new System.Windows.Forms.Label();
			this.minchouListBox = new System.Windows.Forms.ListBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.okButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.gothicListBox = new System.Windows.Forms.ListBox();
			this.helpButton = new System.Windows.Forms.Button();
			this.printerComboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// minchouListBox
			// 
			this.minchouListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			resources.ApplyResources(this.minchouListBox, "minchouListBox");
			this.minchouListBox.Name = "minchouListBox";
			this.minchouListBox.Sorted = true;
			this.minchouListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
			this.minchouListBox.SelectedIndexChanged += new System.EventHandler(this.minchouListBox_SelectedIndexChanged);
			this.minchouListBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.listBox1_MeasureItem);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// gothicListBox
			// 
			this.gothicListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			resources.ApplyResources(this.gothicListBox, "gothicListBox");
			this.gothicListBox.Name = "gothicListBox";
			this.gothicListBox.Sorted = true;
			this.gothicListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
			this.gothicListBox.SelectedIndexChanged += new System.EventHandler(this.gothicListBox_SelectedIndexChanged);
			this.gothicListBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.listBox1_MeasureItem);
			// 
			// helpButton
			// 
			resources.ApplyResources(this.helpButton, "helpButton");
			this.helpButton.Name = "helpButton";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// printerComboBox
			// 
			this.printerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.printerComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.printerComboBox, "printerComboBox");
			this.printerComboBox.Name = "printerComboBox";
			this.printerComboBox.SelectedIndexChanged += new System.EventHandler(this.printerComboBox_SelectedIndexChanged);
			// 
			// SelectPrinterFontsDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.printerComboBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.minchouListBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.gothicListBox);
			this.Controls.Add(this.helpButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectPrinterFontsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.PrinterFont_Load);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
