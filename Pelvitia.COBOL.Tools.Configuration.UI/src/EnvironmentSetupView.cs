namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    using System.Windows.Forms;

    /// <summary>
    /// 作業ディレクトリ環境設定テーブル入力ビューオブジェクトを表します。
    /// </summary>
    internal class EnvironmentSetupView : DataGridView
    {
        /// <summary>
        /// Whether the program runs under Mono, whose grid needs the workarounds below.
        /// </summary>
        internal static readonly bool IsMono = System.Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Set while SelectionChanged is raised. Mono raises it again whenever the current cell
        /// is set, even to the cell already current, which the program's handler does: one raised
        /// while one is handled is dropped, as .NET raises none then.
        /// </summary>
        private bool selectionChanging;

        /// <summary>
        /// Mono raises no RowsAdded for the rows of a bound list, which .NET raises for each: on
        /// Mono it is raised once binding has completed and the rows are all in.
        /// </summary>
        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);
            if (IsMono && this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(delegate
                {
                    if (this.RowCount > 0)
                    {
                        this.OnRowsAdded(new DataGridViewRowsAddedEventArgs(0, this.RowCount));
                    }
                }));
            }
        }

        /// <summary>
        /// On Mono, the row being added until an edit begins in it.
        /// </summary>
        private System.Data.DataRowView untouchedNewRow;

        /// <summary>
        /// Set on Mono while a row is removed or an untouched row being added is dropped: the
        /// current cell that moves then must not start another row.
        /// </summary>
        private bool droppingNewRow;

        /// <summary>
        /// Mono's grid starts adding a row (AddNew on the bound list) when the current cell enters
        /// the row for new records, asks again while that row is still being added (which fails),
        /// and raises no DefaultValuesNeeded, which .NET raises on entering that row. On Mono a row
        /// is started once and gets its default values here.
        /// </summary>
        protected override void OnUserAddedRow(DataGridViewRowEventArgs e)
        {
            if (!IsMono)
            {
                base.OnUserAddedRow(e);
                return;
            }
            // An empty list has no current item: no row is being added to it.
            BindingManagerBase manager = this.BindingContext[this.DataSource, this.DataMember ?? string.Empty];
            System.Data.DataRowView adding = manager.Count == 0 ? null : manager.Current as System.Data.DataRowView;
            if (this.droppingNewRow || (adding != null && adding.IsNew))
            {
                // Asked for the row for new records below the row being added (an edit in that
                // row has ended): the added row is ended, which puts it into its table.
                if (!this.droppingNewRow && manager.Position != this.CurrentCellAddress.Y)
                {
                    manager.EndCurrentEdit();
                }
                return;
            }
            base.OnUserAddedRow(e);
            if (this.CurrentRow != null)
            {
                this.OnDefaultValuesNeeded(new DataGridViewRowEventArgs(this.CurrentRow));
                this.untouchedNewRow = this.BindingContext[this.DataSource, this.DataMember ?? string.Empty].Current as System.Data.DataRowView;
            }
        }

        /// <summary>
        /// An edit begun in the row being added keeps it.
        /// </summary>
        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            this.untouchedNewRow = null;
            base.OnCellBeginEdit(e);
        }

        /// <summary>
        /// Set while an edit begins: filling the editing control then changes no value.
        /// </summary>
        private bool beginningEdit;

        /// <summary>
        /// Begins an edit. Mono's grid keeps the focus when an edit begins, where .NET's hands it
        /// to the editing control, which on Mono is focused here.
        /// </summary>
        public override bool BeginEdit(bool selectAll)
        {
            this.beginningEdit = true;
            try
            {
                bool begun = base.BeginEdit(selectAll);
                if (IsMono && begun && this.Focused)
                {
                    this.EditingControl.Focus();
                }
                return begun;
            }
            finally
            {
                this.beginningEdit = false;
            }
        }

        /// <summary>
        /// Mono's grid raises no CurrentCellDirtyStateChanged when its editing control reports a
        /// change, which .NET raises: on Mono it is raised here for a change made in an edit.
        /// </summary>
        public override void NotifyCurrentCellDirty(bool dirty)
        {
            base.NotifyCurrentCellDirty(dirty);
            if (IsMono && dirty && !this.beginningEdit)
            {
                this.OnCurrentCellDirtyStateChanged(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// On Mono, leaving a row being added in which no edit began drops it, as .NET does.
        /// </summary>
        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            System.Data.DataRowView added = this.untouchedNewRow;
            if (added != null && (this.CurrentRow == null || rowIndex != this.CurrentRow.Index))
            {
                this.untouchedNewRow = null;
                if (added.IsNew)
                {
                    // The grid's own cancel drops it and puts the row for new records back, which
                    // cancelling the item alone leaves out. Dropping it moves the current cell,
                    // which must not start another row.
                    this.droppingNewRow = true;
                    try
                    {
                        this.CancelEdit();
                    }
                    finally
                    {
                        this.droppingNewRow = false;
                    }
                }
            }
            return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
        }

        /// <summary>
        /// Mono's row collection, asked to remove a row of a bound list, removes another shown
        /// row and leaves the list as it was: on Mono the row's item is deleted from the list,
        /// which removes the row, as .NET does.
        /// </summary>
        protected override DataGridViewRowCollection CreateRowsInstance()
        {
            return new BoundRowCollection(this);
        }

        private sealed class BoundRowCollection : DataGridViewRowCollection
        {
            public BoundRowCollection(DataGridView owner)
                : base(owner)
            {
            }

            public override void Remove(DataGridViewRow dataGridViewRow)
            {
                System.Data.DataRowView item = dataGridViewRow.DataBoundItem as System.Data.DataRowView;
                if (IsMono && item != null)
                {
                    EnvironmentSetupView view = (EnvironmentSetupView)this.DataGridView;
                    view.droppingNewRow = true;
                    try
                    {
                        item.Delete();
                    }
                    finally
                    {
                        view.droppingNewRow = false;
                    }
                    // A current cell moved onto the row for new records starts its row now.
                    if (view.CurrentCell != null && view.CurrentCell.RowIndex == view.NewRowIndex)
                    {
                        view.OnUserAddedRow(new DataGridViewRowEventArgs(view.CurrentRow));
                    }
                    return;
                }
                base.Remove(dataGridViewRow);
            }
        }

        /// <summary>
        /// Raises SelectionChanged, unless it is being raised already.
        /// </summary>
        protected override void OnSelectionChanged(System.EventArgs e)
        {
            if (this.selectionChanging)
            {
                return;
            }
            this.selectionChanging = true;
            try
            {
                base.OnSelectionChanged(e);
            }
            finally
            {
                this.selectionChanging = false;
            }
        }

        /// <summary>
        /// テーブルデータまたはコントロールデータがキー入力のプレビューを前処理するためにツリーを処理する時に、メッセージの処理を行います。
        /// 子をツリー上でたどる処理の手順を指定するための変数msgを何度も受け取ります。
        /// </summary>
        /// <param name="m">処理するWindowsメッセージ。</param>
        /// <returns>メッセージが処理された場合は true。それ以外の場合は false。</returns>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            // Only the two message ids tested here are handled. WParam is read as a key code and
            // combined with the current modifier keys.
            if (m.Msg == 256 || m.Msg == 260)
            {
                KeyEventArgs kargs = new KeyEventArgs((Keys)((int)m.WParam | (int)ModifierKeys));
                // Escape while editing an existing row puts the cell's formatted value back into
                // the editor and ends the edit, discarding the change. The new row is left to the
                // grid's default handling.
                if (kargs.KeyCode == Keys.Escape && this.IsCurrentCellInEditMode && this.CurrentCell.RowIndex != this.NewRowIndex)
                {
                    ((IDataGridViewEditingControl)this.EditingControl).EditingControlFormattedValue = this.CurrentCell.FormattedValue;
                    this.EndEdit(DataGridViewDataErrorContexts.Parsing | DataGridViewDataErrorContexts.InitialValueRestoration);
                    return true;
                }
            }

            return base.ProcessKeyPreview(ref m);
        }

        /// <summary>
        /// 実装に応じたメッセージがコントロールにディスパッチされる前に、メッセージを前処理を行います 。
        /// 子をツリー上でたどる処理の手順を指定するための変数msgを何度も受け取ります。 
        /// IMessageFilterインスタントを共通とするフォームまたは ApplicationContext によって、
        /// メッセージ ポンプ内で呼び出されます。
        /// </summary>
        /// <param name="msg">処理される Windows メッセージ。</param>
        /// <returns>
        /// 処理内容が現在のメッセージで事後処理を行う場合は true、それ以外の場合は false。
        /// </returns>
        public override bool PreProcessMessage(ref Message msg)
        {
            if (msg.Msg == 256 || msg.Msg == 260)
            {
                KeyEventArgs kargs = new KeyEventArgs((Keys)((int)msg.WParam | (int)ModifierKeys));
                if (kargs.KeyCode == Keys.Escape)
                {
                    // Escape is consumed here so the hosting form never sees it.
                    return true;
                }
                // Enter on a current cell starts editing instead of moving down a row.
                if (kargs.KeyCode == Keys.Return && this.CurrentCell != null)
                {
                    if (!this.IsCurrentCellInEditMode)
                    {
                        this.BeginEdit(true);
                    }
                    return true;
                }
            }

            return base.PreProcessMessage(ref msg);
        }

        /// <summary>
        /// コントロールに指定したキーと関連付けられる処理の実装。
        /// </summary>
        /// <param name="keyData">ディスパッチ対象となるキー。</param>
        /// <returns>プロセスに指定したキーが属する場合は true、それ以外の場合は false。</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return && this.IsCurrentCellInEditMode)
            {
                // Enter while editing commits and moves like Tab, to the next cell rather than the
                // next row.
                keyData = Keys.Tab;
            }

            return base.ProcessDialogKey(keyData);
        }
    }
}
