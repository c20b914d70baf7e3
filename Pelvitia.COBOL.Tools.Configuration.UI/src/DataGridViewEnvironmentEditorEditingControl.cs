/*
 * Serves as the grid's editing control: an EnvironmentEditor that the grid shows over the cell
 * being edited and reads back through its Text. The grid supplies the owning grid and row through
 * the interface properties. OnValueChanged then flags the edit and marks the current cell dirty,
 * so the grid commits the text through the cell's ParseFormattedValue.
 * ShowConnectionStringBuilderDialog uses the same grid and row to find the data provider for its
 * connection-string dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pelvitia.COBOL.Tools.DataConnection;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    /// <summary>
    /// DataGridViewCellに添付して使用するコンボボックスの実装クラスです。
    /// </summary>
    class DataGridViewEnvironmentEditorEditingControl
    : EnvironmentEditor, IDataGridViewEditingControl
  {
    // DataGridView
    private DataGridView dataGridView;
    /// <summary>
    /// Row being edited; the grid sets it, and ShowConnectionStringBuilderDialog uses it to find
    /// the data provider.
    /// </summary>
    private int rowIndex;
    /// <summary>
    /// Reported to the grid as EditingControlValueChanged and set by OnValueChanged.
    /// </summary>
    private bool valueChanged = false;

    /// <summary>
    /// コンストラクタです。
    /// </summary>
    public DataGridViewEnvironmentEditorEditingControl()
      : base()
    {
      // Not a tab stop, so Tab navigation does not land on the editor.
      this.TabStop = false;
    }

    #region IDataGridViewEditingControl メンバ

    /// <inheritdoc />
    public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
    {
      this.Font = dataGridViewCellStyle.Font;
      if (dataGridViewCellStyle.BackColor.A < 255)
      {
        // An alpha below 255 is raised to 255 with the RGB kept, and the editing panel behind the
        // editor gets the same opaque colour; for example, ARGB(128, 255, 0, 0) becomes (255, 255,
        // 0, 0).
        Color backColor = Color.FromArgb(255, dataGridViewCellStyle.BackColor);
        this.BackColor = backColor;
        this.dataGridView.EditingPanel.BackColor = backColor;
      }
      else
      {
        this.BackColor = dataGridViewCellStyle.BackColor;
      }
      this.ForeColor = dataGridViewCellStyle.ForeColor;
    }

    /// <inheritdoc />
    public DataGridView EditingControlDataGridView
    {
      get
      {
        return this.dataGridView;
      }
      set
      {
        this.dataGridView = value;
      }
    }

    /// <inheritdoc />
    public object EditingControlFormattedValue
    {
      get
      {
        return GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting);
      }
      set
      {
        base.Text = value as string;
      }
    }

    /// <inheritdoc />
    public int EditingControlRowIndex
    {
      get
      {
        return this.rowIndex;
      }
      set
      {
        this.rowIndex = value;
      }
    }

    /// <inheritdoc />
    public bool EditingControlValueChanged
    {
      get
      {
        return this.valueChanged;
      }
      set
      {
        this.valueChanged = value;
      }
    }

    /// <inheritdoc />
    public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
    {
      // Strips the modifiers, so Shift+Home counts as Home.
      Keys inputKey = keyData & Keys.KeyCode;

      // ドロップダウンリストが表示されているとき
      // 繰り返し分の入力
      if (inputKey == Keys.Down
        || inputKey == Keys.Up
        || inputKey == Keys.Left
        || inputKey == Keys.Right
        || (this.EditingControl is ComboBox
          && this.DropDownBox.DroppedDown
          && inputKey == Keys.Escape)
        || inputKey == Keys.Return
        || inputKey == Keys.Home
        || inputKey == Keys.End)
      {
        // Arrow keys, Home, End and Return stay with the editor; Escape stays only while the
        // drop-down list is open, so with the list closed Escape goes to the grid.
        return true;
      }
      else
      {
        // For any other key, the editor takes it only when the grid does not want it.
        return (!dataGridViewWantsInputKey);
      }
    }

    /// <inheritdoc />
    public Cursor EditingPanelCursor
    {
      get
      {
        return Cursors.Default;
      }
    }

    /// <inheritdoc />
    public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
    {
      // Returns the raw text whatever the context.
      return base.Text;
    }

    /// <inheritdoc />
    public void PrepareEditingControlForEdit(bool selectAll)
    {
      if (selectAll)
      {
        this.SelectAll();
      }
    }

    /// <inheritdoc />
    public bool RepositionEditingControlOnValueChange
    {
      get
      {
        return false;
      }
    }

    #endregion

    /// <inheritdoc />
    protected override void OnValueChanged()
    {
      base.OnValueChanged();
      this.valueChanged = true;
      // Marking the cell dirty needs the grid to be set already, which the cell's
      // InitializeEditingControl does before it changes the text.
      this.dataGridView.NotifyCurrentCellDirty(true);
    }

    /// <inheritdoc />
    protected override void ShowConnectionStringBuilderDialog()
    {
      DataGridViewRow row = this.dataGridView.Rows[rowIndex];
      // The provider name comes from the cell at column index 1 of the edited row; a value that is
      // not a string gives null.
      string dataProviderName = row.Cells[1].Value as string;

      string value = this.Text;
      if (value == null)
      {
        value = String.Empty;
      }

      ConnectionStringBuilderDialog builder = new ConnectionStringBuilderDialog(dataProviderName);
      // The dialog is used only if it is not already disposed after construction, and its
      // connection string replaces the text only when the result is OK.
      if (builder.IsDisposed == false)
      {
        builder.ConnectionString = value;
        DialogResult result = builder.ShowDialog(this);
        if (result == DialogResult.OK)
        {
          this.Text = builder.ConnectionString;
        }
      }
    }

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(DataGridViewEnvironmentEditorEditingControl));
      this.SuspendLayout();
      // DataGridViewEnvironmentEditorEditingControl
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.BackgroundImage = null;
      this.Name = "DataGridViewEnvironmentEditorEditingControl";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
