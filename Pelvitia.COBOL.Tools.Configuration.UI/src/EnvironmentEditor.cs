/*
 * Edits one configuration value in a single cell, and the EditorStyle picks how. Setting the style
 * calls ChangeCurrentEditControl, which shows the combo box for list, culture and time-zone
 * styles, the text box for plain, numeric and password styles, and the text box with the ellipsis
 * button for every other style. Text, SelectedText and SelectAll pass through to whichever control
 * is current; for culture and time zone they read the bound value rather than the shown text. The
 * ellipsis button opens a dialog chosen by the style and writes the result back through Text. The
 * printer and page settings made in the constructor are shared by the printer, printer-font and
 * page-setup dialogs, so a choice in one carries into the next.
 */
namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Printing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    using Pelvitia.COBOL.Tools.Configuration.UI;

    /// <summary>
    /// The COBOL Environment Editor.
    /// </summary>
    internal class EnvironmentEditor : UserControl
    {
        /// <summary>
        /// The editing style.
        /// </summary>
        public enum EnvironmentEditorStyle
        {
            /// <summary>
            /// Unknown is -1 so the members after it count up from 0; a new editorStyle field
            /// therefore starts as Normal (0), and that is the style the constructor's first
            /// ChangeCurrentEditControl call sees.
            /// </summary>
            Unknown = -1,
            Normal,
            Password,
            Numeric,
            /// <summary>
            /// FolderSelection through PaperNameSelection, ConnectionString and
            /// AzureStorageSelection reach the default branch of ChangeCurrentEditControl, which
            /// adds the ellipsis button; DotDotDotButton_Click then picks their dialog.
            /// </summary>
            FolderSelection,
            FileSelection,
            AssemblySelection,
            FontSelection,
            ColorSelection,
            PrinterFontSelection,
            PaperNameSelection,
            /// <summary>
            /// DropDownList, Keys, EnvironmentVariables, DataProvider and MessOutSelection all get
            /// the same editable, unbound combo box, whose items are filled through Items.
            /// </summary>
            DropDownList,
            Keys,
            EnvironmentVariables,
            ConnectionString,
            DataProvider,
            /// <summary>
            /// Culture and TimeZone bind the combo box to a list, so Text and SelectedText exchange
            /// the culture Name or the time zone Id rather than the text shown.
            /// </summary>
            Culture,
            TimeZone,
            MessOutSelection,
            AzureStorageSelection,
        }
        /// <summary>
        /// プリンタ設定情報。
        /// </summary>
        private PrinterSettings printerSettings = null;
        /// <summary>
        /// ページ設定情報。
        /// </summary>
        private PageSettings pageSettings = null;
        /// <summary>
        /// The current editing control.
        /// </summary>
        private Control currentEditingControl;
        /// <summary>
        /// The editing style.
        /// </summary>
        private EnvironmentEditorStyle editorStyle;

        /// <summary>
        /// Starts as the all-files filter from the resources; OpenFileFilter can replace it, and
        /// ShowOpenFileDialog passes it to each file dialog it opens.
        /// </summary>
        private string openFileFilter = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.allFileFilter;
        /// <summary>
        /// Suppresses the SelectedIndexChanged event while the selection is changed by this control itself.
        /// </summary>
        private bool selectIndexChangedSelf;
        /// <summary>
        /// Initializes a new instance of the <see cref="EnvironmentEditor"/> class.
        /// </summary>
        public EnvironmentEditor()
        {
            // Must run first: ChangeCurrentEditControl sets properties on DropDownBox, EditBox and
            // DotDotDotButton, and InitializeComponent creates them.
            this.InitializeComponent();
            // editorStyle still has its default value Normal here, so the editor starts out
            // showing the plain text box.
            this.ChangeCurrentEditControl();
            this.printerSettings = new PrinterSettings();
            // The page settings are tied to the same PrinterSettings object, so a printer picked
            // in one dialog is the one the page-setup dialog later works with.
            this.pageSettings = new PageSettings(this.printerSettings);
        }
        /// <summary>
        /// Gets the current editing control.
        /// </summary>
        /// <value>The current editing control.</value>
        protected Control EditingControl
        {
            get
            {
                // A read that happens before the constructor has chosen a control, such as layout
                // run from inside InitializeComponent, chooses one here from the current style.
                if (this.currentEditingControl == null)
                {
                    this.ChangeCurrentEditControl();
                }

                return this.currentEditingControl;
            }
        }
        /// <summary>
        /// セレクトオールします。
        /// </summary>
        public void SelectAll()
        {
            // Selects all text in whichever inner control is current, reached through the public
            // DropDownBox or EditBox field.
            if (this.EditingControl is ComboBox)
            {
                this.DropDownBox.SelectAll();
                return;
            }
            if (this.EditingControl is TextBox)
            {
                this.EditBox.SelectAll();
                return;
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// テキストの値を取得または設定します。
        /// </summary>
        public override string Text
        {
            get
            {
                if (this.EditingControl is ComboBox)
                {
                    // A bound combo box shows DisplayName but stores Name or Id, so the value
                    // comes from SelectedValue; with nothing selected this returns null rather
                    // than an empty string.
                    if (this.EditorStyle == EnvironmentEditorStyle.Culture || this.EditorStyle == EnvironmentEditorStyle.TimeZone)
                    {
                        if (this.DropDownBox.SelectedValue == null)
                        {
                            return null;
                        }

                        return this.DropDownBox.SelectedValue.ToString();
                    }
                    // For unbound list styles the box allows free typing, so its Text can hold a
                    // value that is not among the items.
                    return this.DropDownBox.Text;
                }
                if (this.EditingControl is TextBox)
                {
                    return this.EditBox.Text;
                }
                throw new InvalidCastException();
            }

            set
            {
                if (this.EditingControl is ComboBox)
                {
                    if (this.EditorStyle == EnvironmentEditorStyle.Culture || this.EditorStyle == EnvironmentEditorStyle.TimeZone)
                    {
                        // Assigning SelectedValue selects the bound item whose Name or Id matches;
                        // the shown display text then comes from that item.
                        this.DropDownBox.SelectedValue = value;
                        return;
                    }

                    this.DropDownBox.Text = value;
                    return;
                }
                if (this.EditingControl is TextBox)
                {
                    this.EditBox.Text = value;
                    return;
                }
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// 前の値を取得します。
        /// </summary>
        public string PreviousText
        {
            // DropDownBox_DropDown stores Text here each time the list opens, so the value from
            // before the user's pick stays available.
            get;
            set;
        }

        /// <summary>
        /// テキスト値が変わったときに発生。
        /// </summary>
        protected virtual void OnValueChanged()
        {
            // Both inner TextChanged handlers and the combo box's SelectedIndexChanged handler
            // come here, so a change in either control is raised as this control's TextChanged.
            EventArgs args = new EventArgs();
            this.OnTextChanged(args);
        }

        /// <summary>
        /// 入力ボックスのテキストが値が変わったとき。
        /// </summary>
        private void EditBox_TextChanged(object sender, EventArgs e)
        {
            this.OnValueChanged();
        }

        /// <summary>
        /// ドロップ ダウンボックスのテキストが値が変わったとき。
        /// </summary>
        private void DropDownBox_TextChanged(object sender, EventArgs e)
        {
            this.OnValueChanged();
        }
        /// <summary>
        /// 編集スタイルを取得します。
        /// </summary>
        public EnvironmentEditorStyle EditorStyle
        {
            get
            {
                return this.editorStyle;
            }

            set
            {
                // Only a real change rebuilds the editor, because ChangeCurrentEditControl resets
                // the combo box's data source and binding; setting the same style again keeps the
                // current value.
                if (this.editorStyle != value)
                {
                    this.editorStyle = value;
                    this.ChangeCurrentEditControl();
                }
            }
        }
        /// <summary>
        /// Changes the current edit control.
        /// </summary>
        private void ChangeCurrentEditControl()
        {
            // All three child controls are hidden first, so only the ones the matching branch
            // turns on stay visible.
            this.DropDownBox.Visible = false;
            this.EditBox.Visible = false;
            this.DotDotDotButton.Visible = false;
            switch (this.editorStyle)
            {
                case EnvironmentEditorStyle.DropDownList:
                case EnvironmentEditorStyle.Keys:
                case EnvironmentEditorStyle.EnvironmentVariables:
                case EnvironmentEditorStyle.DataProvider:
                case EnvironmentEditorStyle.MessOutSelection:
                    this.currentEditingControl = this.DropDownBox;
                    // DropDown style lets the user type a value that is not in the list.
                    this.DropDownBox.DropDownStyle = ComboBoxStyle.DropDown;
                    this.DropDownBox.Visible = true;
                    // Clearing DataSource and both member names removes any culture or time-zone
                    // binding left by an earlier style; Windows Forms does not allow Items to be
                    // changed while a DataSource is set.
                    this.DropDownBox.DataSource = null;
                    this.DropDownBox.DisplayMember = string.Empty;
                    this.DropDownBox.ValueMember = string.Empty;
                    break;
                case EnvironmentEditorStyle.Culture:
                    this.currentEditingControl = this.DropDownBox;
                    // DropDownList limits the choice to the bound entries, so SelectedValue always
                    // belongs to a listed culture or zone.
                    this.DropDownBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    this.DropDownBox.Visible = true;
                    // Installed Win32 cultures sorted by DisplayName, so the list reads
                    // alphabetically; DisplayMember shows that name, and ValueMember makes
                    // SelectedValue the culture Name.
                    List<CultureInfo> cultureInfos = new List<CultureInfo>(from info in CultureInfo.GetCultures(CultureTypes.InstalledWin32Cultures) orderby info.DisplayName select info);
                    this.DropDownBox.DataSource = cultureInfos;
                    this.DropDownBox.DisplayMember = "DisplayName";
                    this.DropDownBox.ValueMember = "Name";
                    break;
                case EnvironmentEditorStyle.TimeZone:
                    this.currentEditingControl = this.DropDownBox;
                    this.DropDownBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    this.DropDownBox.Visible = true;
                    // Zones are sorted by BaseUtcOffset, so a zone at UTC-05:00 is listed before
                    // one at UTC+09:00; SelectedValue is the zone Id.
                    List<TimeZoneInfo> timeZones = new List<TimeZoneInfo>(from tzi in TimeZoneInfo.GetSystemTimeZones() orderby tzi.BaseUtcOffset select tzi);
                    this.DropDownBox.DataSource = timeZones;
                    this.DropDownBox.DisplayMember = "DisplayName";
                    this.DropDownBox.ValueMember = "Id";
                    break;
                // Unknown is handled exactly like Normal.
                case EnvironmentEditorStyle.Unknown:
                case EnvironmentEditorStyle.Normal:
                    this.currentEditingControl = this.EditBox;
                    // Setting '\0' turns masking off, which matters when the previous style was
                    // Password and left '*' in place.
                    this.EditBox.PasswordChar = '\0';
                    this.EditBox.Visible = true;
                    break;
                // Numeric shows the same unmasked text box as Normal; this method sets no input
                // restriction for it.
                case EnvironmentEditorStyle.Numeric:
                    this.currentEditingControl = this.EditBox;
                    this.EditBox.PasswordChar = '\0';
                    this.EditBox.Visible = true;
                    break;
                case EnvironmentEditorStyle.Password:
                    this.currentEditingControl = this.EditBox;
                    this.EditBox.PasswordChar = '*';
                    this.EditBox.Visible = true;
                    break;
                // Every remaining style is a text box with the ellipsis button beside it; OnLayout
                // makes room for the button because it is now visible.
                default:
                    this.currentEditingControl = this.EditBox;
                    this.EditBox.PasswordChar = '\0';
                    this.EditBox.Visible = true;
                    this.DotDotDotButton.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// コンボボックスの要素を取得します。
        /// </summary>
        /// <value>コンボボックスの要素。</value>
        public ComboBox.ObjectCollection Items
        {
            get
            {
                // Always returns the combo box's items, even while the text box is current; for
                // Culture and TimeZone the box is bound, and its Items cannot be changed then.
                return this.DropDownBox.Items;
            }
        }

        /// <summary>
        /// レイアウト動作を変更した時の、自動レイアウト設定を変更します。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // The editor fills the full width and is centred vertically; with a height of 54 and a
            // 21-high combo box, Top = (54 - 21) / 2 = 16 by integer division.
            this.EditingControl.Width = this.Width;
            this.EditingControl.Top = (this.Height - this.EditingControl.Height) / 2;
            this.EditingControl.Left = 0;
            if (this.DotDotDotButton.Visible)
            {
                // The button is sized from system scroll-bar metrics plus its border on both
                // sides; the editor then loses that width, and the button sits flush right at the
                // top, so a 21-wide button in a 150-wide control leaves the editor 129 wide and
                // puts the button's Left at 129.
                this.DotDotDotButton.Width = SystemInformation.VerticalScrollBarThumbHeight + (this.DotDotDotButton.FlatAppearance.BorderSize * 2);
                this.DotDotDotButton.Height = SystemInformation.VerticalScrollBarWidth + (this.DotDotDotButton.FlatAppearance.BorderSize * 2);
                this.EditingControl.Width -= this.DotDotDotButton.Width;
                this.DotDotDotButton.Top = 0;
                this.DotDotDotButton.Left = this.EditingControl.Left + this.EditingControl.Width;
            }
        }

        /// <summary>
        /// 現在編集している文字列を取得または設定します。
        /// </summary>
        public string SelectedText
        {
            get
            {
                if (this.EditingControl is ComboBox)
                {
                    // Culture and TimeZone again return the bound Name or Id, which is the whole
                    // value and not just a highlighted part.
                    if (this.EditorStyle == EnvironmentEditorStyle.Culture || this.EditorStyle == EnvironmentEditorStyle.TimeZone)
                    {
                        if (this.DropDownBox.SelectedValue == null)
                        {
                            return null;
                        }

                        return this.DropDownBox.SelectedValue.ToString();
                    }

                    // Other styles return only the highlighted part of the text, not the whole
                    // text.
                    return this.DropDownBox.SelectedText;
                }
                if (this.EditingControl is TextBox)
                {
                    return this.EditBox.SelectedText;
                }
                throw new InvalidCastException();
            }

            set
            {
                if (this.EditingControl is ComboBox)
                {
                    if (this.EditorStyle == EnvironmentEditorStyle.Culture || this.EditorStyle == EnvironmentEditorStyle.TimeZone)
                    {
                        // For bound styles the value first selects the matching item and then
                        // still goes to SelectedText; every combo style ends by replacing the
                        // highlighted text.
                        this.DropDownBox.SelectedValue = value;
                    }
                    this.DropDownBox.SelectedText = value;
                    return;
                }
                if (this.EditingControl is TextBox)
                {
                    this.EditBox.SelectedText = value;
                    return;
                }
                throw new InvalidCastException();
            }
        }
        /// <summary>
        /// Gets or sets the open file dialogs filter.
        /// </summary>
        /// <value>The open file dialogs filter.</value>
        public string OpenFileFilter
        {
            get
            {
                return this.openFileFilter;
            }
            set
            {
                this.openFileFilter = value;
            }
        }

        /// <summary>
        /// 現在編集中のテキストボックスで「…」ボタンクリックイベント。
        /// </summary>
        private void DotDotDotButton_Click(object sender, EventArgs e)
        {
            // Styles without a case here, such as Normal, which shows no button, do nothing on a
            // click.
            switch (this.EditorStyle)
            {
                case EnvironmentEditorStyle.AssemblySelection:
                    this.ShowOpenFileDialog(true, null);
                    break;
                case EnvironmentEditorStyle.FileSelection:
                    this.ShowOpenFileDialog(false, null);
                    break;
                case EnvironmentEditorStyle.FolderSelection:
                    this.ShowFolderBrowserDialog();
                    break;
                case EnvironmentEditorStyle.FontSelection:
                    this.ShowFontDialog();
                    break;
                case EnvironmentEditorStyle.ColorSelection:
                    this.ShowColorDialog();
                    break;
                case EnvironmentEditorStyle.PrinterFontSelection:
                    this.ShowSelectPrinterFontsDialog();
                    break;
                // ConnectionString calls a virtual method whose body in this class is empty, so
                // only an override opens a dialog for it.
                case EnvironmentEditorStyle.ConnectionString:
                    this.ShowConnectionStringBuilderDialog();
                    break;
                case EnvironmentEditorStyle.PaperNameSelection:
                    this.ShowPageSetupDialog();
                    break;
                case EnvironmentEditorStyle.AzureStorageSelection:
                    // The current Text is passed as the previous value; the editor is a text box
                    // for this style, so a cancel simply leaves Text as it was.
                    this.ShowAzureStorageSettingsDialog(this.Text);
                    break;
            }
        }

        /// <summary>
        /// 接続文字列ダイアログを表示します。
        /// </summary>
        /// <param name="previous">以前の設定値。</param>
        /// <param name="builder">初期設定値。</param>
        protected void ShowConnectionStringSettingsDialog(string previous, ConnectionStringBase builder)
        {
            try
            {
                ConnectionStringSettingsDialog dialog = new ConnectionStringSettingsDialog();
                // The dialog is given the builder, and after OK the same object's ToString() is
                // read, which supplies the edited connection string.
                dialog.ConnectionStringBuilder = builder;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    string dataChange = builder.ToString();
                    this.Text = dataChange;
                    if (this.EditingControl is ComboBox)
                    {
                        // In a combo box the new string is added to Items if it is missing and
                        // then selected, without raising SelectedIndexChanged.
                        this.SetDropDownSelectedItem(dataChange, false);
                    }
                }
                else
                {
                    if (this.EditingControl is ComboBox)
                    {
                        // On cancel a combo box returns to previous, or to no selection when
                        // previous is null or empty.
                        this.SetDropDownSelectedItem(previous, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog or the builder is shown as a warning and goes no
                // further.
                MessageBox.Show(this,
                        ex.Message,
                        Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// ローカルストレージダイアログを表示。
        /// </summary>
        public void ShowLocalStorageSettingsDialog(string previous)
        {
            try
            {
                // The builder starts from the current Text, so the dialog opens on the values
                // already entered; an exception from its constructor goes to the message box
                // below.
                LocalStorageConnectionString builder = new LocalStorageConnectionString(this.Text);
                this.ShowConnectionStringSettingsDialog(previous, builder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    this,
                    ex.Message,
                    Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// Azureストレージダイアログを表示。
        /// </summary>
        public void ShowAzureStorageSettingsDialog(string previous)
        {
            try
            {
                // Same as the local-storage method, with the Azure builder parsing the current
                // Text.
                AzureStorageConnectionString builder = new AzureStorageConnectionString(this.Text);
                this.ShowConnectionStringSettingsDialog(previous, builder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    this,
                    ex.Message,
                    Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// ページ設定ダイアログ。
        /// </summary>
        private void ShowPageSetupDialog()
        {
            try
            {
                PageSetupDialog setupDialog = new PageSetupDialog();
                // Passing the shared settings keeps the paper chosen here for the next call, and
                // the page setup works on the printer chosen by ShowPrinterSetupDialog.
                setupDialog.PrinterSettings = this.printerSettings;
                setupDialog.PageSettings = this.pageSettings;
                // Margins and orientation are turned off because only the paper size is read back.
                setupDialog.AllowMargins = false;
                setupDialog.AllowOrientation = false;
                setupDialog.ShowNetwork = true;
                if (setupDialog.ShowDialog() == DialogResult.OK)
                {
                    this.Text = setupDialog.PageSettings.PaperSize.PaperName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    this,
                    ex.Message,
                    Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// 接続文字列設定ダイアログを表示します。
        /// </summary>
        protected virtual void ShowConnectionStringBuilderDialog()
        {
        }

        /// <summary>
        /// フォント選択ダイアログを表示。
        /// </summary>
        private void ShowSelectPrinterFontsDialog()
        {
            try
            {
                SelectPrinterFontsDialog fontNameDialog = new SelectPrinterFontsDialog();
                fontNameDialog.CurrentPrinterSettings = this.printerSettings;
                // An empty value opens the dialog on a default pair written as
                // "(serif,sans-serif)" from the two resource names; names A and B give "(A,B)".
                if (this.Text == string.Empty)
                {
                    fontNameDialog.SelectedFontNames = string.Format(
                        "({0},{1})",
                        Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.defaultSerifFontName,
                        Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.defaultSansSerifFontName);
                }
                else
                {
                    fontNameDialog.SelectedFontNames = this.Text;
                }

                if (fontNameDialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.Text = fontNameDialog.SelectedFontNames;
                    // The page settings are pointed at the shared printer settings the dialog was
                    // given, so a later page setup uses the same printer.
                    this.pageSettings.PrinterSettings = this.printerSettings;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    this,
                    ex.Message,
                    Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// ファイルを選択。
        /// </summary>
        /// <param name="assmbly">DLL等アセンブリ選択フラグ。</param>
        /// <param name="previous">以前の値。</param>
        public void ShowOpenFileDialog(bool assmbly, string previous)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.ValidateNames = true;
            string initialPath = this.Text.Trim();
            // The current text seeds the dialog only if it looks like a path: not empty, not
            // matching Constants.RegPortName, not a "PRTNAME:" printer value, and free of invalid
            // path characters, which Path.GetFileName and GetDirectoryName would reject;
            // "C:\data\in.dat" gives FileName "in.dat" and InitialDirectory "C:\data".
            if (!string.IsNullOrEmpty(initialPath)
            && !Constants.RegPortName.IsMatch(initialPath)
            && !initialPath.StartsWith("PRTNAME:", StringComparison.OrdinalIgnoreCase)
            && this.Text.IndexOfAny(System.IO.Path.GetInvalidPathChars()) == -1)
            {
                fileDialog.FileName = Path.GetFileName(initialPath);
                fileDialog.InitialDirectory = Path.GetDirectoryName(initialPath);
            }
            fileDialog.Filter = this.OpenFileFilter;
            // Existence checks are off, so a file that does not exist yet can still be named.
            fileDialog.CheckFileExists = false;
            fileDialog.CheckPathExists = false;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                if (assmbly)
                {
                    try
                    {
                        // GetAssemblyName reads the file's assembly identity without loading the
                        // assembly; any failure, such as a file that is not an assembly, goes to
                        // the catch below.
                        AssemblyName assemblyName = AssemblyName.GetAssemblyName(fileDialog.FileName);
                        string specifyText = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.specifyAssemblyNameMessage;
                        // Yes stores the full assembly name (name, version, culture, public key
                        // token); No stores the file path.
                        if (MessageBox.Show(
                            this,
                            specifyText,
                            Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            this.Text = assemblyName.FullName;
                        }
                        else
                        {
                            this.Text = fileDialog.FileName;
                        }
                    }
                    catch
                    {
                        // Text stays unchanged here; the user only sees the warning naming the
                        // file.
                        string message = string.Format(
                            Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.fileIsNotAssemblyFileMessage,
                            fileDialog.FileName);
                        MessageBox.Show(
                            this,
                            message,
                            Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    string dataChange = fileDialog.FileName;
                    this.Text = dataChange;
                    if (this.EditingControl is ComboBox)
                    {
                        this.SetDropDownSelectedItem(dataChange, false);
                    }
                }
            }
            else
            {
                // On cancel a combo box goes back to previous, while the text box keeps its text.
                if (this.EditingControl is ComboBox)
                {
                    this.SetDropDownSelectedItem(previous, true);
                }
            }
        }

        /// <summary>
        /// ドロップ ダウンボックスの選択項目を設定します。
        /// </summary>
        /// <param name="selectedText">リストの選択値。</param>
        /// <param name="canceled">キャンセルされたフラグ。</param>
        private void SetDropDownSelectedItem(string selectedText, bool canceled)
        {
            // While this flag is set, OnSelectedIndexChanged does not raise the public event, so
            // listeners see only the user's own picks; OnValueChanged still runs and TextChanged
            // is still raised.
            this.selectIndexChangedSelf = true;
            if (!canceled)
            {
                // A value not yet in the list is appended so SelectedItem can find it; a value
                // already present is not added twice.
                if (this.DropDownBox.Items.Contains(selectedText) == false)
                {
                    this.DropDownBox.Items.Add(selectedText);
                }

                this.DropDownBox.SelectedItem = selectedText;
            }
            else
            {
                // A cancel adds nothing: an empty previous clears the selection, and any other
                // value is selected by SelectedItem.
                if (string.IsNullOrEmpty(selectedText))
                {
                    this.DropDownBox.SelectedIndex = -1;
                }
                else
                {
                    this.DropDownBox.SelectedItem = selectedText;
                }
            }

            // Cleared so that later selection changes raise SelectedIndexChanged again.
            this.selectIndexChangedSelf = false;
        }
        /// <summary>
        /// 編集中のプリンタ設定ダイアログ。
        /// </summary>
        /// <param name="previous">以前値。</param>
        public void ShowPrinterSetupDialog(string previous)
        {
            try
            {
                // The dialog works on the shared printerSettings, and after OK the printer name is
                // read straight from that object.
                PrintSetupDialog setupDialog = new PrintSetupDialog();
                setupDialog.PrinterSettings = this.printerSettings;
                setupDialog.ShowPaperSetting = false;
                if (setupDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The value carries a "PRTNAME:" prefix, so printer X is stored as
                    // "PRTNAME:X"; ShowOpenFileDialog does not treat such a value as a path.
                    string dataChange = "PRTNAME:" + this.printerSettings.PrinterName;
                    this.Text = dataChange;
                    // Keeps the page settings on the newly chosen printer for the paper and font
                    // dialogs.
                    this.pageSettings.PrinterSettings = this.printerSettings;
                    if (this.EditingControl is ComboBox)
                    {
                        this.SetDropDownSelectedItem(dataChange, false);
                    }
                }
                else
                {
                    if (this.EditingControl is ComboBox)
                    {
                        this.SetDropDownSelectedItem(previous, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure the drop-down selection goes back to previous before the warning
                // is shown.
                this.SetDropDownSelectedItem(previous, true);
                MessageBox.Show(
                    this,
                    ex.Message,
                    Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// フォルダダイアログで作業ディレクトリを選択するダイアログを表示。
        /// </summary>
        private void ShowFolderBrowserDialog()
        {
            FolderBrowserDialog browserDialog = new FolderBrowserDialog();
            if (browserDialog.ShowDialog(this) == DialogResult.OK)
            {
                this.Text = browserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// フォント設定ダイアログを表示。
        /// </summary>
        private void ShowFontDialog()
        {
            FontDialog fontDialog = new FontDialog();
            if (fontDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Only the family name is kept; the size and style chosen in the dialog are
                // dropped.
                this.Text = fontDialog.Font.FontFamily.Name;
            }
        }

        /// <summary>
        /// 色設定ダイアログを表示。
        /// </summary>
        private void ShowColorDialog()
        {
            ColorDialog colorDialog = new ColorDialog();
            if (colorDialog.ShowDialog(this) == DialogResult.OK)
            {
                // The color is stored by its Color.Name, not as separate component numbers.
                this.Text = colorDialog.Color.Name;
            }
        }

        /// <summary>
        /// Occurs when [selected index changed].
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// 選択されたインデックスの変更発生時の処理を行います。
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnSelectedIndexChanged(EventArgs args)
        {
            // The event is skipped when no handler is attached, and while SetDropDownSelectedItem
            // has set selectIndexChangedSelf.
            if (this.SelectedIndexChanged != null && !this.selectIndexChangedSelf)
            {
                this.SelectedIndexChanged(this, args);
            }
        }

        /// <summary>
        /// ドロップ ダウンボックスの選択インデックスが変更時。
        /// </summary>
        private void DropDownBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Listeners get SelectedIndexChanged first, then TextChanged through OnValueChanged.
            this.OnSelectedIndexChanged(e);
            this.OnValueChanged();
        }
        /// <summary>
        /// ドロップ ダウンボックスを開くとき。前の値を保存し、ドロップダウンの幅を
        /// 項目の表示幅に合わせて調整する。
        /// </summary>
        private void DropDownBox_DropDown(object sender, EventArgs e)
        {
            // The value before the user picks an item is saved before the list opens.
            this.PreviousText = this.Text;

            // Starting from the box's own width means the list is never narrower than the box.
            int dropDownWidth = this.DropDownBox.Width;
            if (this.DropDownBox.Items.Count >= 1)
            {
                using (System.Drawing.Graphics g = this.DropDownBox.CreateGraphics())
                {
                    int scrollBarWidth = 0;
                    // A scroll bar appears when there are more items than MaxDropDownItems, so its
                    // width is reserved; 12 items with MaxDropDownItems at 8 add
                    // VerticalScrollBarWidth.
                    if (this.DropDownBox.Items.Count > this.DropDownBox.MaxDropDownItems)
                    {
                        scrollBarWidth = SystemInformation.VerticalScrollBarWidth;
                    }

                    foreach (object item in this.DropDownBox.Items)
                    {
                        // Each item's text is measured in the box's font and truncated to int, and
                        // the widest wins; a 150-wide box with items measuring 120 and 180 and no
                        // scroll bar opens 180 wide.
                        dropDownWidth = Math.Max(dropDownWidth, (int)(g.MeasureString(item.ToString(), this.DropDownBox.Font)).Width + scrollBarWidth);
                    }
                }
            }

            this.DropDownBox.DropDownWidth = dropDownWidth;
        }

        /// <summary>
        /// メモリ解放処理の実装。
        /// </summary>
        /// <param name="disposing">破棄フラグ。</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the button image list, so disposing it releases that list; the child
            // controls are released by base.Dispose.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The inner controls are internal fields, so other code in the assembly can reach them
        /// directly, bypassing EditingControl.
        /// </summary>
        internal System.Windows.Forms.TextBox EditBox;

        internal System.Windows.Forms.Button DotDotDotButton;

        internal System.Windows.Forms.ComboBox DropDownBox;

        private System.Windows.Forms.ImageList buttonImageList;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnvironmentEditor));
            this.EditBox = new System.Windows.Forms.TextBox();
            this.DotDotDotButton = new System.Windows.Forms.Button();
            this.buttonImageList = new System.Windows.Forms.ImageList(this.components);
            this.DropDownBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // EditBox
            // 
            this.EditBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.EditBox.Location = new System.Drawing.Point(0, 0);
            this.EditBox.Name = "EditBox";
            this.EditBox.Size = new System.Drawing.Size(131, 13);
            this.EditBox.TabIndex = 0;
            this.EditBox.TextChanged += new System.EventHandler(this.EditBox_TextChanged);
            // 
            // DotDotDotButton
            // 
            this.DotDotDotButton.BackColor = System.Drawing.SystemColors.Control;
            this.DotDotDotButton.ImageIndex = 0;
            this.DotDotDotButton.ImageList = this.buttonImageList;
            this.DotDotDotButton.Location = new System.Drawing.Point(129, 0);
            this.DotDotDotButton.Name = "DotDotDotButton";
            this.DotDotDotButton.Size = new System.Drawing.Size(21, 25);
            this.DotDotDotButton.TabIndex = 1;
            this.DotDotDotButton.UseVisualStyleBackColor = true;
            this.DotDotDotButton.Click += new System.EventHandler(this.DotDotDotButton_Click);
            // 
            // buttonImageList
            // 
            this.buttonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImageList.ImageStream")));
            this.buttonImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.buttonImageList.Images.SetKeyName(0, "dotdotdot.bmp");
            // 
            // DropDownBox
            // 
            this.DropDownBox.FormattingEnabled = true;
            this.DropDownBox.Location = new System.Drawing.Point(0, 27);
            this.DropDownBox.Name = "DropDownBox";
            this.DropDownBox.Size = new System.Drawing.Size(150, 21);
            this.DropDownBox.TabIndex = 2;
            this.DropDownBox.SelectedIndexChanged += new System.EventHandler(this.DropDownBox_SelectedIndexChanged);
            this.DropDownBox.TextChanged += new System.EventHandler(this.DropDownBox_TextChanged);
            this.DropDownBox.DropDown += new System.EventHandler(this.DropDownBox_DropDown);
            // 
            // EnvironmentEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.DropDownBox);
            this.Controls.Add(this.DotDotDotButton);
            this.Controls.Add(this.EditBox);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "EnvironmentEditor";
            this.Size = new System.Drawing.Size(150, 54);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }

}
