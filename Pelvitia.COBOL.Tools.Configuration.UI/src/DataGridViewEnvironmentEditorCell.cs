/*
 * Shows one environment setting in a grid cell and prepares the grid's shared drop-down editor
 * whenever that cell is edited. Values go through GetFormattedValue for display and editing, and
 * through ParseFormattedValue on commit; for Password cells both paths pass through Coins, and
 * Paint masks the text with asterisks. InitializeEditingControl copies the cell's style and file
 * filter to the editor and builds its choice list from the column's templates, the registered data
 * providers, or printers and ports. For file, storage and printer choices, a selection handler
 * opens the matching dialog; it is attached for one edit and removed in DetachEditingControl.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Configuration;
using System.Drawing;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Pelvitia.COBOL.Tools.Configuration.UI.Properties;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    /// <summary>
    /// DataGridViewCellの実装クラスです。
    /// </summary>
    class DataGridViewEnvironmentEditorCell : DataGridViewCell
  {
    /// <summary>
    /// Set when the cell became current through a mouse click, so OnMouseClick does not open the
    /// editor on that same click; it is cleared on leave or by that click.
    /// </summary>
    private bool mouseEntered;

    /// <summary>
    /// The DefaultTemplate and ExtendedTemplate getters look up the column's templates only while
    /// these fields are null.
    /// </summary>
    private KeyValueConfigurationCollection defaultTemplate;
    private KeyValueConfigurationCollection extendedTemplate;
    /// <summary>
    /// Starts as Unknown, which takes the default branch in InitializeEditingControl and adds no
    /// choices.
    /// </summary>
    private EnvironmentEditor.EnvironmentEditorStyle editorStyle = EnvironmentEditor.EnvironmentEditorStyle.Unknown;
    /// <summary>
    /// File dialog filter handed to the editor at each edit; it starts as the resource filter for
    /// all files.
    /// </summary>
    private string openFileFilter = Resources.allFileFilter;

    /// <summary>
    /// コンストラクタです。
    /// </summary>
    public DataGridViewEnvironmentEditorCell()
      : base()
    {
      // Mono's DataGridViewCell.Paint, called first by Paint below, reads the cell's own style,
      // which a cell has only once Style is read: reading it here gives every cell one.
      _ = this.Style;
    }

    /// <inheritdoc />
    protected override object GetFormattedValue(
        Object value,
        int rowIndex,
        ref DataGridViewCellStyle cellStyle,
        TypeConverter valueTypeConverter,
        TypeConverter formattedValueTypeConverter,
        DataGridViewDataErrorContexts context)
    {
      // Base formatting gives the display text; anything that is not a string, including null,
      // becomes an empty string below instead of being passed on.
      string unformattedValue = base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context) as string;
      if (unformattedValue == null)
      {
        unformattedValue = String.Empty;
      }
      else
      {
        EnvironmentEditor.EnvironmentEditorStyle style = this.EditorStyle;
        if (style == EnvironmentEditor.EnvironmentEditorStyle.Password)
        {
          // For Password cells the stored text goes through Coins.Decode before it is shown or
          // edited; ParseFormattedValue applies Coins.Encode on the way back.
          unformattedValue = Coins.Decode(unformattedValue);
        }
      }
      return unformattedValue;
    }

    /// <inheritdoc />
    protected override Size GetPreferredSize(
        Graphics graphics,
        DataGridViewCellStyle cellStyle,
        int rowIndex,
        Size constraintSize)
    {
      return base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
    }

    /// <inheritdoc />
    public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
    {
      // 基底クラスの処理を呼び出す
      base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

      // The grid shares one editing control among its cells, so the items, handler and style left
      // from the previous edit are reset here before this cell's are applied.
      EnvironmentEditor editor = this.DataGridView.EditingControl as EnvironmentEditor;
      if (editor != null)
      {
        // The editor's value changes below notify its grid. .NET hands the editing control its
        // grid before this method, Mono only after it.
        ((IDataGridViewEditingControl)editor).EditingControlDataGridView = this.DataGridView;
        // Items are cleared only when the drop-down box has no data source, because a data-bound
        // ComboBox rejects direct changes to its Items.
        if (editor.DropDownBox.DataSource == null)
        {
          editor.Items.Clear();
        }
        // Removing the handler first keeps it from being attached twice; removing one that is not
        // attached does nothing, and only the EnvironmentVariables and MessOutSelection styles add
        // it back below.
        editor.SelectedIndexChanged -= new EventHandler(DropDownBox_SelectedIndexChanged);
        editor.EditorStyle = this.EditorStyle;
        editor.OpenFileFilter = this.OpenFileFilter;

        switch (EditorStyle)
        {
          case EnvironmentEditor.EnvironmentEditorStyle.Keys:
            {
              // Local copies, because each property read looks the column up again.
              KeyValueConfigurationCollection defaultTemplate = this.DefaultTemplate;
              KeyValueConfigurationCollection extendedTemplate = this.ExtendedTemplate;

              // 設定値テーブルを参照し、存在しないキーのみ選択肢として追加
              if (this.DataGridView.DataSource != null)
              {
                // 設定値テーブルを取得
                DataTable dataTable = null;
                dataTable = this.DataGridView.DataSource as DataTable;

                // 標準キーのテンプレート
                if (defaultTemplate != null)
                {
                  // 標準キーを抽出
                  foreach (string key in defaultTemplate.AllKeys)
                  {
                    // 設定値テーブルに存在しないキーを選択肢として追加
                    if (dataTable.Rows.Contains(key) == false)
                    {
                      // Rows.Contains searches the table's primary key, so only template keys with
                      // no row yet are offered; for example, if one of three default keys already
                      // has a row, two are added.
                      editor.Items.Add(key);
                    }
                  }
                }

                // 拡張キーのテンプレート
                if (extendedTemplate != null)
                {
                  // 拡張キーを抽出
                  foreach (string key in extendedTemplate.AllKeys)
                  {
                    // 設定値テーブルに存在しないキーを選択肢として追加
                    if (dataTable.Rows.Contains(key) == false)
                    {
                      // Extended keys are added after the default keys, so the default template's
                      // keys appear first in the list.
                      editor.Items.Add(key);
                    }
                  }
                }
              }

              // このブロックの呼出し前にEditingControlを取得していた場合や
              // 設定値テーブルにデータが読み込まれていない場合は、
              // 以下の処理でボックスを構成する
              else
              {
                if (defaultTemplate != null)
                {
                  // With no grid data source there are no rows to check, so the whole default
                  // template is offered and the extended template is left out.
                  editor.Items.AddRange(defaultTemplate.AllKeys);
                }
              }
              break;
            }

          case EnvironmentEditor.EnvironmentEditorStyle.DataProvider:
            {
              // Lists the registered provider factories as rows; each factory must load through
              // GetFactory before its invariantName is offered.
              DataTable dataTable = DbProviderFactories.GetFactoryClasses();
              foreach (DataRow row in dataTable.Rows)
              {
                DbProviderFactory provider = null;
                try
                {
                  provider = DbProviderFactories.GetFactory(row);
                }
                catch
                {
                  // A provider whose factory cannot be created is skipped, so it does not stop the
                  // rest of the list from being built.
                  continue;
                }
                editor.Items.Add(row["invariantName"]);
              }
              break;
            }

          case EnvironmentEditor.EnvironmentEditorStyle.EnvironmentVariables:
          case EnvironmentEditor.EnvironmentEditorStyle.MessOutSelection:
            {
              // The browse and storage entries come first; picking either one fires
              // DropDownBox_SelectedIndexChanged, which opens a dialog instead of keeping that
              // text.
              editor.Items.Add(Resources.fileNameSelection);
              editor.Items.Add(Resources.localStorageSelection);

              /// EnvironmentEditorStyle.EnvironmentVariables のとき
              if (editorStyle != EnvironmentEditor.EnvironmentEditorStyle.MessOutSelection)
              {
                // インストール済みプリンタを取得
                foreach (string printerName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                {
                  // Printers carry the PRTNAME: prefix, the same prefix
                  // DropDownBox_SelectedIndexChanged puts before its printer-setup entry text.
                  editor.Items.Add("PRTNAME:" + printerName);
                }

                // 汎用ポートを取得
                // レジストリに登録する形式のポート番号はここで取得する。
                foreach (string portName in PrintSetupDialog.GetPortNames())
                {
                  // Only port names that match Constants.RegPortName are listed.
                  if (Constants.RegPortName.IsMatch(portName))
                  {
                    editor.Items.Add(portName);
                  }
                }
              }

              /// 初期値が選択肢になかったら、選択肢の最後に追加する。
              string initValue = FormattedValue as string;
              // The current value is added at the end when it is not already a choice, so a path
              // or port set earlier still appears in the list.
              if (initValue != null && initValue != String.Empty)
              {
                if (editor.Items.Contains(initValue) == false)
                {
                  editor.Items.Add(initValue);
                }
              }

              // The handler is attached after the list is built, so adding items cannot trigger
              // the dialogs; DetachEditingControl removes it again.
              editor.SelectedIndexChanged += new EventHandler(DropDownBox_SelectedIndexChanged);

              break;
            }

          default:
            break;
        }

        // The editor text is set last, after the list is filled; a null initial value becomes an
        // empty string.
        string value = initialFormattedValue as string;
        if (value == null)
        {
          editor.Text = String.Empty;
        }
        else
        {
          editor.Text = value;
        }
      }
    }

    /// <inheritdoc />
    public override void DetachEditingControl()
    {
      EnvironmentEditor editor = this.DataGridView.EditingControl as EnvironmentEditor;
      if (editor != null)
      {
        // Unhooking here ties the handler to this edit only, so the next cell's edit starts
        // without it, even when its style never adds it.
        editor.SelectedIndexChanged -= new EventHandler(DropDownBox_SelectedIndexChanged);
        // .NET's grid takes the editing control away, and the focus from it, when the edit ends or
        // is cancelled; Mono's leaves it shown and typed into with no edit under it: it is hidden
        // until the next edit.
        if (EnvironmentSetupView.IsMono)
        {
          if (editor.ContainsFocus)
          {
            // Focus goes back to the grid before the editor is hidden, so keystrokes no longer
            // reach the hidden editor.
            this.DataGridView.Focus();
          }
          editor.Visible = false;
        }
      }
      base.DetachEditingControl();
    }

    private void DropDownBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      EnvironmentEditor editor = sender as EnvironmentEditor;
      if (editor != null)
      {
        /// 参照を選択されたとき
        if (editor.Text == Resources.fileNameSelection)
        {
          // PreviousText is the value from before the browse entry was picked. It is put back, and
          // added as an item when missing so the box can show it, then used as the dialog's
          // starting value. For example, with out.txt shown, picking browse restores out.txt and
          // opens the dialog on it.
          string oldValue = editor.PreviousText;
          if (!String.IsNullOrEmpty(oldValue) && editor.Items.Contains(oldValue) == false)
          {
            editor.Items.Add(oldValue);
          }
          editor.Text = oldValue;
          // The filter is reset to all files here, which replaces the cell's own OpenFileFilter on
          // the editor for the rest of this edit.
          editor.OpenFileFilter = Resources.allFileFilter;
          editor.ShowOpenFileDialog(false, oldValue);
        }
        else if (editor.Text == Resources.localStorageSelection)
        {
          string oldValue = editor.PreviousText;
          if (!String.IsNullOrEmpty(oldValue) && editor.Items.Contains(oldValue) == false)
          {
            editor.Items.Add(oldValue);
          }
          editor.Text = oldValue;
          // Same restore as the browse branch, then the storage settings dialog opens on the old
          // value.
          editor.ShowLocalStorageSettingsDialog(oldValue);
        }
        else if (editor.Text == "PRTNAME:" + Resources.printerNameSelection)
        {
          // The text goes back to the cell's committed formatted value, not to PreviousText,
          // before the printer dialog opens on that value.
          editor.Text = this.FormattedValue as string;
          editor.ShowPrinterSetupDialog(this.FormattedValue as string);
        }
        /// プリンタポートまたは通信ポート番号の選択肢を選択したとき
        else
        {
          /// 通信ポート番号のときは、選択されたボックスの値をそのまま設定値とする。
          string currentValue = editor.Text;

          // Matches names such as LPT1: or COM3:, ignoring case; the digits may be absent, so LPT:
          // matches too.
          Regex regex = new Regex("^(LPT|COM)[0-9]*:", RegexOptions.IgnoreCase);
          if (regex.IsMatch(currentValue))
          {
            editor.Text = currentValue;
          }
        }
      }
    }

    /// <inheritdoc />
    public override bool KeyEntersEditMode(KeyEventArgs e)
    {
      // ALT + ↑または↓以外のALT併用キー、CTRL併用キーは入力状態にしない。
      if (((char.IsLetterOrDigit((char)e.KeyCode) && (e.KeyCode < Keys.F1 || e.KeyCode > Keys.F24))
        || (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.Divide)
        || (e.KeyCode >= Keys.Oem1 && e.KeyCode <= Keys.OemBackslash)
        || e.KeyCode == Keys.Space && !e.Shift
        || e.KeyCode == Keys.F4
        || ((e.KeyCode == Keys.Down || e.KeyCode == Keys.Up) && e.Alt))
        && (!e.Alt || e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
        && !e.Control)
      {
        // Letters, digits, numpad keys, OEM punctuation, Space without Shift, F4 and Alt+Up/Down
        // start an edit; any Control combination, and Alt with any key other than Up or Down, does
        // not. The F1–F24 range test is needed because Keys.F1 is 112, which as a char is the
        // letter p. For example, Alt+A and Ctrl+C fall through to the base, while Alt+Down returns
        // true.
        return true;
      }
      else
      {
        return base.KeyEntersEditMode(e);
      }
    }

    /// <inheritdoc />
    protected override void Paint(
        Graphics graphics,
        Rectangle clipBounds,
        Rectangle cellBounds,
        int rowIndex,
        DataGridViewElementStates cellState,
        object value,
        object formattedValue,
        string errorText,
        DataGridViewCellStyle cellStyle,
        DataGridViewAdvancedBorderStyle advancedBorderStyle,
        DataGridViewPaintParts paintParts)
    {
      // The base paints first, but the background fill below covers everything it drew, so the
      // cell's look comes from this method.
      base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

      // 背景色を決定する
      Color backColor, foreColor;
      // Selected cells use the selection colours, and the same pair is used for the focus
      // rectangle at the end.
      if ((cellState & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
      {
        backColor = cellStyle.SelectionBackColor;
        foreColor = cellStyle.SelectionForeColor;
      }
      else
      {
        backColor = cellStyle.BackColor;
        foreColor = cellStyle.ForeColor;
      }

      // 背景色を塗る
      using (SolidBrush br = new SolidBrush(backColor))
      {
        graphics.FillRectangle(br, cellBounds);
      }

      // 枠線を描く
      PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

      // 値を描く
      if (formattedValue != null)
      {
        // テキストの書式を設定する
        StringFormat sf = new StringFormat();
        // The text is centred vertically, left-aligned by default and never trimmed, because
        // CalcDrawText does its own shortening.
        sf.LineAlignment = StringAlignment.Center;
        sf.Trimming = StringTrimming.None;

        using (SolidBrush br = new SolidBrush(foreColor))
        {
          string showValue = formattedValue as string;
          if (showValue == null)
          {
            showValue = String.Empty;
          }
          else
          {
            EnvironmentEditor.EnvironmentEditorStyle style = this.EditorStyle;
            if (style == EnvironmentEditor.EnvironmentEditorStyle.Password)
            {
              int length = showValue.Length;
              // Masks every character; for example, a 5-character password paints as *****. The
              // value here is the formatted one, after Coins.Decode.
              showValue = new string('*', length);
            }
          }

          // 表示文字列を調節する
          showValue = this.CalcDrawText(graphics, cellBounds, showValue, cellStyle.Font);

          // 描く
          graphics.DrawString(showValue, cellStyle.Font, br, cellBounds, sf);
        }
      }

      // The focus rectangle is drawn only on the grid's current cell, matched by both column and
      // row.
      if (this.DataGridView.CurrentCellAddress.X == this.ColumnIndex
        && this.DataGridView.CurrentCellAddress.Y == this.RowIndex)
      {
        ControlPaint.DrawFocusRectangle(graphics, cellBounds, foreColor, backColor);
      }
    }

    /// <summary>
    /// Fits text to the cell width minus 2 pixels. If the full string is too wide, it drops one
    /// trailing character at a time and re-measures with ... appended until the result fits, then
    /// appends the .... For example, text measuring 120 in a 100-wide cell loses characters until
    /// the text plus ... measures 98 or less. A one-character string that is too wide stops at once
    /// and still gets ..., so the result can still overflow.
    /// </summary>
    private string CalcDrawText(Graphics grp, Rectangle layoutBounds, string value, Font font)
    {
      string showValue = value;

      SizeF size = grp.MeasureString(showValue, font);
      if ((int)size.Width > layoutBounds.Width - 2)
      {
        do
        {
          int length = showValue.Length - 1;
          if (length <= 0)
          {
            break;
          }
          showValue = showValue.Substring(0, length);
          size = grp.MeasureString(showValue + "...", font);
        } while ((int)size.Width > layoutBounds.Width - 2);      // 文字列箇所が狭いときは三点リーダ付きで表示する。
        showValue += "...";
      }

      return showValue;
    }

    /// <inheritdoc />
    public override Object ParseFormattedValue(
        object formattedValue,
        DataGridViewCellStyle cellStyle,
        TypeConverter formattedValueTypeConverter,
        TypeConverter valueTypeConverter)
    {
      // Anything that is not a string is committed as an empty string; Password text goes through
      // Coins.Encode before the base parses it into the cell value.
      string parsedValue = formattedValue as string;

      if (parsedValue != null)
      {
        EnvironmentEditor.EnvironmentEditorStyle style = this.EditorStyle;
        if (style == EnvironmentEditor.EnvironmentEditorStyle.Password)
        {
          parsedValue = Coins.Encode(parsedValue);
        }
      }
      else
      {
        parsedValue = String.Empty;
      }
      return base.ParseFormattedValue(parsedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
    }

    /// <inheritdoc />
    public override Type EditType
    {
      get
      {
        // The grid creates this control type for editing, and InitializeEditingControl reads it as
        // an EnvironmentEditor.
        return typeof(DataGridViewEnvironmentEditorEditingControl);
      }
    }

    /// <inheritdoc />
    public override Type FormattedValueType
    {
      get
      {
        return typeof(System.String);
      }
    }

    /// <inheritdoc />
    protected override void OnEnter(int rowIndex, bool throughMouseClick)
    {
      // Records an entry by mouse so OnMouseClick can ignore the click that made the cell current.
      if (this.DataGridView != null
        && throughMouseClick)
      {
        mouseEntered = true;
      }
    }

    /// <inheritdoc />
    protected override void OnLeave(int rowIndex, bool throughMouseClick)
    {
      if (this.DataGridView != null)
      {
        mouseEntered = false;
      }
    }

    /// <inheritdoc />
    protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
    {
      // 編集中でなければクリックを無視
      if (this.DataGridView != null)
      {
        // Only a left click on the cell that is already current can start editing. The first such
        // click after an entry by mouse only clears the flag, so a second click is needed to open
        // the editor. BeginEdit(true) asks for the text to be selected, except when the grid edits
        // only programmatically.
        Point currentAddress = this.DataGridView.CurrentCellAddress;
        if (currentAddress.X == e.ColumnIndex
            && currentAddress.Y == e.RowIndex
            && e.Button == MouseButtons.Left)
        {
          if (this.mouseEntered)
          {
            mouseEntered = false;
            return;
          }
          if (this.DataGridView.EditMode != DataGridViewEditMode.EditProgrammatically)
          {
            this.DataGridView.BeginEdit(true);
          }
        }
      }
    }

    /// <summary>
    /// 第一候補テンプレートのキー一覧を取得します。
    /// </summary>
    public KeyValueConfigurationCollection DefaultTemplate
    {
      get
      {
        // Reads the column's template on every call while the cell's own field is null and the
        // cell is in a column; otherwise it returns null, and it also returns null when the column
        // is not an editor column.
        if (defaultTemplate == null
          && ColumnIndex != -1)
        {
          DataGridViewEnvironmentEditorColumn column = this.DataGridView.Columns[ColumnIndex] as DataGridViewEnvironmentEditorColumn;
          if (column != null)
          {
            return column.DefaultTemplate;
          }
        }
        return null;
      }
    }

    /// <summary>
    /// 第二候補テンプレートのキー一覧を取得します。
    /// </summary>
    public KeyValueConfigurationCollection ExtendedTemplate
    {
      get
      {
        // Same lookup as DefaultTemplate, but for the column's extended template.
        if (extendedTemplate == null
          && ColumnIndex != -1)
        {
          DataGridViewEnvironmentEditorColumn column = this.DataGridView.Columns[ColumnIndex] as DataGridViewEnvironmentEditorColumn;
          if (column != null)
          {
            return column.ExtendedTemplate;
          }
        }
        return null;
      }
    }

    /// <summary>
    /// 編集コントロールの編集スタイルを設定または取得します。
    /// </summary>
    public EnvironmentEditor.EnvironmentEditorStyle EditorStyle
    {
      get
      {
        return this.editorStyle;
      }
      set
      {
        // The new style is also passed to the grid's editing control when one exists, so the
        // change takes effect in an open edit.
        editorStyle = value;
        if (this.DataGridView != null)
        {
          EnvironmentEditor editor = this.DataGridView.EditingControl as EnvironmentEditor;
          if (editor != null)
          {
            editor.EditorStyle = editorStyle;
          }
        }
      }
    }

    /// <summary>
    /// ファイルダイアログで選択可能なファイルの拡張子を設定または取得します。
    /// </summary>
    public string OpenFileFilter
    {
      get
      {
        return openFileFilter;
      }
      set
      {
        // Passed to an open editing control in the same way as EditorStyle; otherwise the editor
        // receives it at the next InitializeEditingControl.
        openFileFilter = value;
        if (this.DataGridView != null)
        {
          EnvironmentEditor editor = this.DataGridView.EditingControl as EnvironmentEditor;
          if (editor != null)
          {
            editor.OpenFileFilter = openFileFilter;
          }
        }
      }
    }

    /// <inheritdoc />
    public override object Clone()
    {
      // base.Clone creates the copy; only the style and the file filter are carried over here, so
      // mouseEntered and the template fields start fresh.
      DataGridViewEnvironmentEditorCell cell = (DataGridViewEnvironmentEditorCell)base.Clone();
      if (cell != null)
      {
        cell.editorStyle = this.editorStyle;
        cell.openFileFilter = this.OpenFileFilter;
      }
      return cell;
    }
  }
}
