/*
 * Provides a grid column whose cells are environment editor cells and holds the two key templates
 * those cells read when they fill their Keys drop-down list. The constructor sets the cell
 * template, and the CellTemplate setter rejects any other cell type.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    /// <summary>
    /// DataGridViewColumnの実装クラスです。
    /// </summary>
    class DataGridViewEnvironmentEditorColumn
    : DataGridViewColumn
  {
    /// <summary>
    /// Cells read these through their own DefaultTemplate and ExtendedTemplate properties; a null
    /// template adds no keys.
    /// </summary>
    KeyValueConfigurationCollection defaultTemplate;
    KeyValueConfigurationCollection extendedTemplate;

    /// <summary>
    /// コンストラクタです。
    /// </summary>
    public DataGridViewEnvironmentEditorColumn()
      : base(new DataGridViewEnvironmentEditorCell())
    {
    }

    /// <inheritdoc />
    public override DataGridViewCell CellTemplate
    {
      get
      {
        return base.CellTemplate;
      }
      set
      {
        /// 特定のセルパタン以外が設定された場合例外を送出する。
        /// .Net2.0の今のところは、DataGridViewEnvironmentEditorCellのみ。
        if (value != null && !(value is DataGridViewEnvironmentEditorCell))
        {
          // A null template is accepted, but any cell that is not an editor cell throws.
          throw new InvalidCastException();
        }
        base.CellTemplate = value;
      }
    }

    /// <summary>
    /// 第一候補テンプレートのキー一覧を設定または取得します。
    /// </summary>
    public KeyValueConfigurationCollection DefaultTemplate
    {
      get
      {
        return this.defaultTemplate;
      }
      set
      {
        this.defaultTemplate = value;
      }
    }

    /// <summary>
    /// 第二候補テンプレートのキー一覧を設定または取得します。
    /// </summary>
    public KeyValueConfigurationCollection ExtendedTemplate
    {
      get
      {
        return this.extendedTemplate;
      }
      set
      {
        this.extendedTemplate = value;
      }
    }
  }
}
