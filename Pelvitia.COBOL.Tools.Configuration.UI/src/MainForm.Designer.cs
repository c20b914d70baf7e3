using System.Drawing;
using System.Windows.Forms;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    partial class MainForm
    {
        /// <summary>
        /// Creates the controls: the menus and tool bar, the data tab (the tree, the grid and the
        /// explanation panel under it), the XML preview tab, the status bar, the context menus of
        /// the tree and the grid, and the image lists (blank placeholder images).
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenuStrip = new MenuStrip();
            this.fileMenuItem = new ToolStripMenuItem();
            this.newMenuItem = new ToolStripMenuItem();
            this.openMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.importMenuItem = new ToolStripMenuItem();
            this.importCbrFileMenuItem = new ToolStripMenuItem();
            this.importEntryInfoFileMenuItem = new ToolStripMenuItem();
            this.importOdbcInfoFileMenuItem = new ToolStripMenuItem();
            this.exportMenuItem = new ToolStripMenuItem();
            this.exportEntryInfoFileMenuItem = new ToolStripMenuItem();
            this.exportOdbcInfoFileMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.saveMenuItem = new ToolStripMenuItem();
            this.saveAsMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.exitMenuItem = new ToolStripMenuItem();
            this.editMenuItem = new ToolStripMenuItem();
            this.addEnvironmentVariableMenuItem = new ToolStripMenuItem();
            this.addEntrySettingsMenuItem = new ToolStripMenuItem();
            this.addSqlSettingsMenuItem = new ToolStripMenuItem();
            this.addSqlOptionsMenuItem = new ToolStripMenuItem();
            this.deleteMenuItem = new ToolStripMenuItem();
            this.renameMenuItem = new ToolStripMenuItem();
            this.viewMenuItem = new ToolStripMenuItem();
            this.dataEditViewMenuItem = new ToolStripMenuItem();
            this.xmlPreviewMenuItem = new ToolStripMenuItem();
            this.reloadMenuItem = new ToolStripMenuItem();
            this.helpMenuItem = new ToolStripMenuItem();
            this.topicMenuItem = new ToolStripMenuItem();
            this.indexMenuItem = new ToolStripMenuItem();
            this.searchMenuItem = new ToolStripMenuItem();
            this.aboutMenuItem = new ToolStripMenuItem();
            this.toolStrip1 = new ToolStrip();
            this.toolStripImageList = new ImageList(this.components);
            this.newButton = new ToolStripButton();
            this.openButton = new ToolStripButton();
            this.saveButton = new ToolStripButton();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.dataEditViewButton = new ToolStripButton();
            this.xmlPreviewButton = new ToolStripButton();
            this.reloadButton = new ToolStripButton();
            this.tabControl1 = new TabControl();
            this.tabPageImageList = new ImageList(this.components);
            this.tabPage1 = new TabPage();
            this.splitContainer1 = new SplitContainer();
            this.treeView1 = new TreeView();
            this.treeViewImageList = new ImageList(this.components);
            this.splitContainer2 = new SplitContainer();
            this.dataGridView1 = new EnvironmentSetupView();
            this.tabPage2 = new TabPage();
            this.webBrowser1 = new WebBrowser();
            this.statusStrip1 = new StatusStrip();
            this.statusLabel = new ToolStripStatusLabel();
            this.treeViewContextMenuStrip = new ContextMenuStrip(this.components);
            this.addEnvironmentVariableContextMenuItem = new ToolStripMenuItem();
            this.addEntrySettingsContextMenuItem = new ToolStripMenuItem();
            this.addSqlSettingsContextMenuItem = new ToolStripMenuItem();
            this.addSqlOptionsContextMenuItem = new ToolStripMenuItem();
            this.deleteContextMenuItem = new ToolStripMenuItem();
            this.renameContextMenuItem = new ToolStripMenuItem();
            this.expandToolStripMenuItem = new ToolStripMenuItem();
            this.collapseToolStripMenuItem = new ToolStripMenuItem();
            this.dataGridViewCcontextMenuStrip = new ContextMenuStrip(this.components);
            this.addRowContextMenuItem = new ToolStripMenuItem();
            this.deleteRowContextMenuItem = new ToolStripMenuItem();
            this.mainMenuStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.treeViewContextMenuStrip.SuspendLayout();
            this.dataGridViewCcontextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // image lists: the tree's icons 0-6 (0 and 1 a closed and an open group), the two
            // tabs' and the tool bar's
            // 
            AddPlaceholderImages(this.treeViewImageList, 7);
            AddPlaceholderImages(this.tabPageImageList, 2);
            AddPlaceholderImages(this.toolStripImageList, 6);
            // 
            // mainMenuStrip
            // 
            this.mainMenuStrip.Items.AddRange(new ToolStripItem[] {
                this.fileMenuItem, this.editMenuItem, this.viewMenuItem, this.helpMenuItem });
            this.mainMenuStrip.Name = "mainMenuStrip";
            // 
            // fileMenuItem: the import items are enabled when the menu is opened
            // 
            this.fileMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.newMenuItem, this.openMenuItem, this.toolStripSeparator1, this.importMenuItem,
                this.exportMenuItem, this.toolStripSeparator2, this.saveMenuItem, this.saveAsMenuItem,
                this.toolStripSeparator3, this.exitMenuItem });
            this.fileMenuItem.Name = "fileMenuItem";
            this.fileMenuItem.Text = "&File";
            this.fileMenuItem.Click += new System.EventHandler(this.fileMenuItem_Click);
            this.newMenuItem.Name = "newMenuItem";
            this.newMenuItem.ShortcutKeys = Keys.Control | Keys.N;
            this.newMenuItem.Text = "&New";
            this.newMenuItem.Click += new System.EventHandler(this.newMenuItem_Click);
            this.openMenuItem.Name = "openMenuItem";
            this.openMenuItem.ShortcutKeys = Keys.Control | Keys.O;
            this.openMenuItem.Text = "&Open...";
            this.openMenuItem.Click += new System.EventHandler(this.openMenuItem_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.importMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.importCbrFileMenuItem, this.importEntryInfoFileMenuItem, this.importOdbcInfoFileMenuItem });
            this.importMenuItem.Name = "importMenuItem";
            this.importMenuItem.Text = "&Import";
            this.importCbrFileMenuItem.Name = "importCbrFileMenuItem";
            this.importCbrFileMenuItem.Text = "&Initialization File...";
            this.importCbrFileMenuItem.Click += new System.EventHandler(this.importCbrFileMenuItem_Click);
            this.importEntryInfoFileMenuItem.Name = "importEntryInfoFileMenuItem";
            this.importEntryInfoFileMenuItem.Text = "&Entry Information File...";
            this.importEntryInfoFileMenuItem.Click += new System.EventHandler(this.importEntryInfoFileMenuItem_Click);
            this.importOdbcInfoFileMenuItem.Name = "importOdbcInfoFileMenuItem";
            this.importOdbcInfoFileMenuItem.Text = "&ODBC Information File...";
            this.importOdbcInfoFileMenuItem.Click += new System.EventHandler(this.importOdbcInfoFileMenuItem_Click);
            this.exportMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.exportEntryInfoFileMenuItem, this.exportOdbcInfoFileMenuItem });
            this.exportMenuItem.Name = "exportMenuItem";
            this.exportMenuItem.Text = "E&xport";
            this.exportMenuItem.Visible = false;
            this.exportEntryInfoFileMenuItem.Name = "exportEntryInfoFileMenuItem";
            this.exportEntryInfoFileMenuItem.Text = "&Entry Information File...";
            this.exportEntryInfoFileMenuItem.Click += new System.EventHandler(this.exportEntryInfoFileMenuItem_Click);
            this.exportOdbcInfoFileMenuItem.Name = "exportOdbcInfoFileMenuItem";
            this.exportOdbcInfoFileMenuItem.Text = "&ODBC Information File...";
            this.exportOdbcInfoFileMenuItem.Click += new System.EventHandler(this.exportOdbcInfoFileMenuItem_Click);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.saveMenuItem.Name = "saveMenuItem";
            this.saveMenuItem.ShortcutKeys = Keys.Control | Keys.S;
            this.saveMenuItem.Text = "&Save";
            this.saveMenuItem.Click += new System.EventHandler(this.saveMenuItem_Click);
            this.saveAsMenuItem.Name = "saveAsMenuItem";
            this.saveAsMenuItem.Text = "Save &As...";
            this.saveAsMenuItem.Click += new System.EventHandler(this.saveAsMenuItem_Click);
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Text = "E&xit";
            this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
            // 
            // editMenuItem: menu items only, which UpdateMenuStatus enables as the selection allows
            // 
            this.editMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.addEnvironmentVariableMenuItem, this.addEntrySettingsMenuItem, this.addSqlSettingsMenuItem,
                this.addSqlOptionsMenuItem, this.deleteMenuItem, this.renameMenuItem });
            this.editMenuItem.Name = "editMenuItem";
            this.editMenuItem.Text = "&Edit";
            this.editMenuItem.Click += new System.EventHandler(this.editMenuItem_Click);
            this.addEnvironmentVariableMenuItem.Name = "addEnvironmentVariableMenuItem";
            this.addEnvironmentVariableMenuItem.Text = "&Add";
            this.addEnvironmentVariableMenuItem.Click += new System.EventHandler(this.addEnvironmentVariableMenuItem_Click);
            this.addEntrySettingsMenuItem.Name = "addEntrySettingsMenuItem";
            this.addEntrySettingsMenuItem.Text = "Add &Entry Settings";
            this.addEntrySettingsMenuItem.Click += new System.EventHandler(this.addEntrySettingsMenuItem_Click);
            this.addSqlSettingsMenuItem.Name = "addSqlSettingsMenuItem";
            this.addSqlSettingsMenuItem.Text = "Add &Server";
            this.addSqlSettingsMenuItem.Click += new System.EventHandler(this.addSqlSettingsMenuItem_Click);
            this.addSqlOptionsMenuItem.Name = "addSqlOptionsMenuItem";
            this.addSqlOptionsMenuItem.Text = "Add SQL &Option";
            this.addSqlOptionsMenuItem.Click += new System.EventHandler(this.addSqlOptionsMenuItem_Click);
            this.deleteMenuItem.Name = "deleteMenuItem";
            this.deleteMenuItem.Text = "&Delete";
            this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
            this.renameMenuItem.Name = "renameMenuItem";
            this.renameMenuItem.Text = "&Rename";
            this.renameMenuItem.Click += new System.EventHandler(this.renameMenuItem_Click);
            // 
            // viewMenuItem
            // 
            this.viewMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.dataEditViewMenuItem, this.xmlPreviewMenuItem, this.reloadMenuItem });
            this.viewMenuItem.Name = "viewMenuItem";
            this.viewMenuItem.Text = "&View";
            this.dataEditViewMenuItem.Name = "dataEditViewMenuItem";
            this.dataEditViewMenuItem.Text = "&Data";
            this.dataEditViewMenuItem.Click += new System.EventHandler(this.dataEditViewMenuItem_Click);
            this.xmlPreviewMenuItem.Name = "xmlPreviewMenuItem";
            this.xmlPreviewMenuItem.Text = "&XML Preview";
            this.xmlPreviewMenuItem.Click += new System.EventHandler(this.xmlPreviewMenuItem_Click);
            this.reloadMenuItem.Name = "reloadMenuItem";
            this.reloadMenuItem.ShortcutKeys = Keys.F5;
            this.reloadMenuItem.Text = "&Reload";
            this.reloadMenuItem.Click += new System.EventHandler(this.reloadMenuItem_Click);
            // 
            // helpMenuItem
            // 
            this.helpMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.topicMenuItem, this.indexMenuItem, this.searchMenuItem, this.aboutMenuItem });
            this.helpMenuItem.Name = "helpMenuItem";
            this.helpMenuItem.Text = "&Help";
            this.topicMenuItem.Name = "topicMenuItem";
            this.topicMenuItem.Text = "&Contents";
            this.topicMenuItem.Click += new System.EventHandler(this.topicMenuItem_Click);
            this.indexMenuItem.Name = "indexMenuItem";
            this.indexMenuItem.Text = "&Index";
            this.indexMenuItem.Click += new System.EventHandler(this.indexMenuItem_Click);
            this.searchMenuItem.Name = "searchMenuItem";
            this.searchMenuItem.Text = "&Search";
            this.searchMenuItem.Click += new System.EventHandler(this.searchMenuItem_Click);
            this.aboutMenuItem.Name = "aboutMenuItem";
            this.aboutMenuItem.Text = "&About...";
            this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageList = this.toolStripImageList;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.newButton, this.openButton, this.saveButton, this.toolStripSeparator4,
                this.dataEditViewButton, this.xmlPreviewButton, this.reloadButton });
            this.toolStrip1.Name = "toolStrip1";
            SetUpButton(this.newButton, "newButton", 0, "New", this.newMenuItem_Click);
            SetUpButton(this.openButton, "openButton", 1, "Open", this.openMenuItem_Click);
            SetUpButton(this.saveButton, "saveButton", 2, "Save", this.saveMenuItem_Click);
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            SetUpButton(this.dataEditViewButton, "dataEditViewButton", 3, "Data", this.dataEditViewMenuItem_Click);
            SetUpButton(this.xmlPreviewButton, "xmlPreviewButton", 4, "XML", this.xmlPreviewMenuItem_Click);
            SetUpButton(this.reloadButton, "reloadButton", 5, "Reload", this.reloadMenuItem_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            this.tabPage1.Controls.Add(this.splitContainer1);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Text = "Data";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // splitContainer1: the tree on the left, the grid and its explanation on the right
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new Size(784, 460);
            this.splitContainer1.SplitterDistance = 240;
            // 
            // treeView1: only the labels of servers and SQL options can be edited
            // 
            this.treeView1.ContextMenuStrip = this.treeViewContextMenuStrip;
            this.treeView1.Dock = DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.ImageList = this.treeViewImageList;
            this.treeView1.LabelEdit = true;
            this.treeView1.Name = "treeView1";
            this.treeView1.AfterLabelEdit += new NodeLabelEditEventHandler(this.treeView1_AfterLabelEdit);
            this.treeView1.AfterCollapse += new TreeViewEventHandler(this.treeView1_AfterCollapse);
            this.treeView1.AfterExpand += new TreeViewEventHandler(this.treeView1_AfterExpand);
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.BeforeLabelEdit += new NodeLabelEditEventHandler(this.treeView1_BeforeLabelEdit);
            this.treeView1.Enter += new System.EventHandler(this.treeView1_Enter);
            this.treeView1.HelpRequested += new HelpEventHandler(this.treeView1_HelpRequested);
            this.treeView1.MouseDown += new MouseEventHandler(this.treeView1_MouseDown);
            // 
            // splitContainer2: the grid above, the explanation panel (added by the constructor)
            // below
            // 
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.dataGridView1);
            this.splitContainer2.Size = new Size(540, 460);
            this.splitContainer2.SplitterDistance = 340;
            // 
            // dataGridView1: its context menu is given per cell by CellContextMenuStripNeeded
            // 
            this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.BackgroundColor = SystemColors.Window;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersWidth = 24;
            this.dataGridView1.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellContextMenuStripNeeded += new DataGridViewCellContextMenuStripNeededEventHandler(this.dataGridView1_CellContextMenuStripNeeded);
            this.dataGridView1.CellToolTipTextNeeded += new DataGridViewCellToolTipTextNeededEventHandler(this.dataGridView1_CellToolTipTextNeeded);
            this.dataGridView1.CellValidating += new DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.CurrentCellChanged += new System.EventHandler(this.dataGridView1_CurrentCellChanged);
            this.dataGridView1.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridView1_CurrentCellDirtyStateChanged);
            this.dataGridView1.DataError += new DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            this.dataGridView1.DataMemberChanged += new System.EventHandler(this.dataGridView1_DataMemberChanged);
            this.dataGridView1.DataSourceChanged += new System.EventHandler(this.dataGridView1_DataSourceChanged);
            this.dataGridView1.DefaultValuesNeeded += new DataGridViewRowEventHandler(this.dataGridView1_DefaultValuesNeeded);
            this.dataGridView1.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.dataGridView1_EditingControlShowing);
            this.dataGridView1.Enter += new System.EventHandler(this.dataGridView1_Enter);
            this.dataGridView1.HelpRequested += new HelpEventHandler(this.dataGridView1_HelpRequested);
            this.dataGridView1.RowsAdded += new DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // tabPage2: the read-only XML preview
            // 
            this.tabPage2.Controls.Add(this.webBrowser1);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Text = "XML Preview";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.webBrowser1.Dock = DockStyle.Fill;
            this.webBrowser1.Name = "webBrowser1";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.statusLabel });
            this.statusStrip1.Name = "statusStrip1";
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Spring = true;
            this.statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // treeViewContextMenuStrip: UpdateMenuStatus puts in the items the selected node
            // offers
            // 
            this.treeViewContextMenuStrip.Items.AddRange(new ToolStripItem[] {
                this.addEnvironmentVariableContextMenuItem, this.addEntrySettingsContextMenuItem,
                this.addSqlSettingsContextMenuItem, this.addSqlOptionsContextMenuItem, this.deleteContextMenuItem,
                this.renameContextMenuItem, this.expandToolStripMenuItem, this.collapseToolStripMenuItem });
            this.treeViewContextMenuStrip.Name = "treeViewContextMenuStrip";
            this.addEnvironmentVariableContextMenuItem.Name = "addEnvironmentVariableContextMenuItem";
            this.addEnvironmentVariableContextMenuItem.Text = "&Add";
            this.addEnvironmentVariableContextMenuItem.Click += new System.EventHandler(this.addEnvironmentVariableMenuItem_Click);
            this.addEntrySettingsContextMenuItem.Name = "addEntrySettingsContextMenuItem";
            this.addEntrySettingsContextMenuItem.Text = "Add &Entry Settings";
            this.addEntrySettingsContextMenuItem.Click += new System.EventHandler(this.addEntrySettingsMenuItem_Click);
            this.addSqlSettingsContextMenuItem.Name = "addSqlSettingsContextMenuItem";
            this.addSqlSettingsContextMenuItem.Text = "Add &Server";
            this.addSqlSettingsContextMenuItem.Click += new System.EventHandler(this.addSqlSettingsMenuItem_Click);
            this.addSqlOptionsContextMenuItem.Name = "addSqlOptionsContextMenuItem";
            this.addSqlOptionsContextMenuItem.Text = "Add SQL &Option";
            this.addSqlOptionsContextMenuItem.Click += new System.EventHandler(this.addSqlOptionsMenuItem_Click);
            this.deleteContextMenuItem.Name = "deleteContextMenuItem";
            this.deleteContextMenuItem.Text = "&Delete";
            this.deleteContextMenuItem.Click += new System.EventHandler(this.deleteContextMenuItem_Click);
            this.renameContextMenuItem.Name = "renameContextMenuItem";
            this.renameContextMenuItem.Text = "&Rename";
            this.renameContextMenuItem.Click += new System.EventHandler(this.renameMenuItem_Click);
            this.expandToolStripMenuItem.Name = "expandToolStripMenuItem";
            this.expandToolStripMenuItem.Text = "E&xpand";
            this.expandToolStripMenuItem.Click += new System.EventHandler(this.expandToolStripMenuItem_Click);
            this.collapseToolStripMenuItem.Name = "collapseToolStripMenuItem";
            this.collapseToolStripMenuItem.Text = "&Collapse";
            this.collapseToolStripMenuItem.Click += new System.EventHandler(this.collapseToolStripMenuItem_Click);
            // 
            // dataGridViewCcontextMenuStrip
            // 
            this.dataGridViewCcontextMenuStrip.Items.AddRange(new ToolStripItem[] {
                this.addRowContextMenuItem, this.deleteRowContextMenuItem });
            this.dataGridViewCcontextMenuStrip.Name = "dataGridViewCcontextMenuStrip";
            this.addRowContextMenuItem.Name = "addRowContextMenuItem";
            this.addRowContextMenuItem.Text = "&Add";
            this.addRowContextMenuItem.Click += new System.EventHandler(this.addEnvironmentVariableMenuItem_Click);
            this.deleteRowContextMenuItem.Name = "deleteRowContextMenuItem";
            this.deleteRowContextMenuItem.Text = "&Delete";
            this.deleteRowContextMenuItem.Click += new System.EventHandler(this.deleteRowContextMenuItem_Click);
            // 
            // MainForm: a file dropped on it is opened
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(784, 561);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.mainMenuStrip);
            this.MainMenuStrip = this.mainMenuStrip;
            this.Name = "MainForm";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.DragDrop += new DragEventHandler(this.MainForm_DragDrop);
            this.DragOver += new DragEventHandler(this.MainForm_DragOver);
            this.mainMenuStrip.ResumeLayout(false);
            this.mainMenuStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.treeViewContextMenuStrip.ResumeLayout(false);
            this.dataGridViewCcontextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Fills an image list with blank 16x16 images, the placeholders of the program's icons.
        /// </summary>
        private static void AddPlaceholderImages(ImageList imageList, int count)
        {
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.ImageSize = new Size(16, 16);
            for (int i = 0; i < count; i++)
            {
                imageList.Images.Add(new Bitmap(16, 16));
            }
        }

        private static void SetUpButton(ToolStripButton button, string name, int imageIndex, string text, System.EventHandler click)
        {
            button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            button.ImageIndex = imageIndex;
            button.Name = name;
            button.Text = text;
            button.Click += click;
        }
    }
}
