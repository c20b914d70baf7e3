using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Pelvitia.COBOL.Tools.Configuration.UI;
using Pelvitia.COBOL.Tools.DataConnection;
using Xunit;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// The configuration program's main form driven through its own methods on files made
    /// in a temp folder, and the connection string dialog it opens (shown under Xvfb).
    /// </summary>
    public class ConfigurationProgramTests : TestFolder
    {
        private MainForm form;

        private const string Config =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n" +
            "<appSettings><add key=\"k1\" value=\"v1\" /></appSettings>\n" +
            "<connectionStrings><add name=\"pg\" connectionString=\"Dsn=pgdsn\" providerName=\"System.Data.Odbc\" /></connectionStrings>\n" +
            "<pelvitia.cobol><runtime>\n" +
            "<environmentSettings><add key=\"@CBR_CSV_TYPE\" value=\"MODE-2\" /><add key=\"SYSOUT\" value=\"out.txt\" /></environmentSettings>\n" +
            "<entrySettings><add key=\"PROG1\" value=\"prog1.dll\" /></entrySettings>\n" +
            "<sqlSettings><serverList><server name=\"SRV1\" type=\"odbc\" description=\"SRV1\"><add key=\"@SQL_DATASRC\" value=\"pgdsn\" /></server></serverList>\n" +
            "<sqlDefaultInf><add key=\"@SQL_SERVER\" value=\"SRV1\" /></sqlDefaultInf></sqlSettings>\n" +
            "</runtime></pelvitia.cobol>\n</configuration>\n";

        public ConfigurationProgramTests()
        {
            // No file named: the form starts on a new configuration, as the program does.
            form = new MainForm(new[] { "program" });
            form.Show();
            Pump();
        }

        public override void Dispose()
        {
            form.Dispose();
            base.Dispose();
        }

        private static void Pump()
        {
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
            }
        }

        /// <summary>Calls one of the form's own (private) methods.</summary>
        private object Call(string name, params object[] args)
        {
            MethodInfo method = typeof(MainForm).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length);
            object result = method.Invoke(form, args);
            Pump();
            return result;
        }

        /// <summary>One of the form's own (private) fields.</summary>
        private T Field<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private DataTable Table(string nodeField)
        {
            return (DataTable)Call("GetTable", Field<TreeNode>(nodeField).FullPath);
        }

        private XmlNode Saved(string file, string xpath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            return doc.SelectSingleNode(xpath);
        }

        /// <summary>Writes app.config into the temp folder and opens it.</summary>
        private string Open(string config)
        {
            string file = Path.Combine(Dir, "app.config");
            File.WriteAllText(file, config);
            Call("OpenConfigFile", file, false);
            return file;
        }

        /// <summary>Starts the form again, as the program is started with these arguments.</summary>
        private void Start(params string[] args)
        {
            form.Dispose();
            form = new MainForm(new[] { "program" }.Concat(args).ToArray());
            form.Show();
            Pump();
        }

        private DataGridView Grid
        {
            get { return Field<DataGridView>("dataGridView1"); }
        }

        /// <summary>Makes the grid row of this key (or name) the current one.</summary>
        private void SelectRow(string key)
        {
            Grid.CurrentCell = Grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == key).Cells[0];
        }

        /// <summary>Selects one of the form's tree nodes, which shows its table in the grid.</summary>
        private void SelectNode(string nodeField)
        {
            Field<TreeView>("treeView1").SelectedNode = Field<TreeNode>(nodeField);
            Pump();
        }

        /// <summary>Types text into a cell of the grid's current row through its editing control.</summary>
        private void TypeInto(int column, string text)
        {
            Grid.CurrentCell = Grid.CurrentRow.Cells[column];
            Grid.BeginEdit(true);
            // A key at a time, the first replacing the selected text.
            for (int i = 1; i <= text.Length; i++)
            {
                Grid.EditingControl.Text = text.Substring(0, i);
                Pump();
            }
        }

        /// <summary>Presses a key that the grid handles itself (Return, Escape).</summary>
        private void Press(Keys key)
        {
            Grid.GetType().GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Grid, new object[] { key });
            Pump();
        }

        /// <summary>The builder control a connection string dialog shows.</summary>
        private static object BuilderControl(ConnectionStringBuilderDialog dialog)
        {
            return typeof(ConnectionStringBuilderDialog)
                .GetField("currentBuilderControl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
        }

        [Fact]
        public void OpensEditsAndSavesAConfigurationFile()
        {
            string file = Open(Config);

            Table("environmentSettingsNode").Rows.Find("SYSOUT")["Value"] = "changed.txt";
            Table("environmentSettingsNode").Rows.Add("NEWVAR", "new");
            // The grid shows the environment settings: its current row is deleted as the menu does.
            SelectRow("@CBR_CSV_TYPE");
            Call("deleteRowContextMenuItem_Click", null, EventArgs.Empty);
            // A server added and removed again leaves the server list as it was.
            Call("AddNewSqlInfo", "SRV2", true);
            Assert.NotNull(Table("sqlServerListNode").Rows.Find("SRV2"));
            Call("RemoveSqlInfo", "SRV2");
            Call("Save");

            const string runtime = "/configuration/pelvitia.cobol/runtime/";
            Assert.Equal("changed.txt", Saved(file, runtime + "environmentSettings/add[@key='SYSOUT']/@value").Value);
            Assert.Equal("new", Saved(file, runtime + "environmentSettings/add[@key='NEWVAR']/@value").Value);
            Assert.Null(Saved(file, runtime + "environmentSettings/add[@key='@CBR_CSV_TYPE']"));
            // What the program read and did not change is written back too.
            Assert.Equal("v1", Saved(file, "/configuration/appSettings/add[@key='k1']/@value").Value);
            Assert.Equal("Dsn=pgdsn", Saved(file, "/configuration/connectionStrings/add[@name='pg']/@connectionString").Value);
            Assert.Equal("prog1.dll", Saved(file, runtime + "entrySettings/add[@key='PROG1']/@value").Value);
            Assert.Equal("pgdsn", Saved(file, runtime + "sqlSettings/serverList/server[@name='SRV1']/add[@key='@SQL_DATASRC']/@value").Value);
            Assert.Null(Saved(file, runtime + "sqlSettings/serverList/server[@name='SRV2']"));
            Assert.True(File.Exists(file + ".bak"));
        }

        [Fact]
        public void ImportsAnInitializationFileAndAnOdbcInformationFile()
        {
            // A CBR file of one section opens straight into the environment settings.
            string cbr = Path.Combine(Dir, "one.cbr");
            File.WriteAllText(cbr, "ENV1=value one\n@CBR_CSV_TYPE=MODE-3\n");
            Call("Open", cbr);
            Assert.Equal("value one", Table("environmentSettingsNode").Rows.Find("ENV1")["Value"]);
            Assert.Equal("MODE-3", Table("environmentSettingsNode").Rows.Find("@CBR_CSV_TYPE")["Value"]);

            // The ODBC information file becomes the SQL settings; PROCESS scope is read as the
            // application domain.
            string inf = Path.Combine(Dir, "odbc.inf");
            File.WriteAllText(inf, "[SERVER LIST]\nSRVA=\n[SRVA]\n@SQL_DATASRC=pgdsn\n[CONNECTION_SCOPE]\n@SQL_CONNECTION_SCOPE=PROCESS\n");
            Assert.True((bool)Call("AddNewSqlInfoFromOdbcInfFile", inf));
            Assert.Equal("odbc", Table("sqlServerListNode").Rows.Find("SRVA")["Type"]);
            Assert.Equal("APPLICATION_DOMAIN", Table("sqlConnectionScopeNode").Rows.Find("@SQL_CONNECTION_SCOPE")["Value"]);

            string saved = Path.Combine(Dir, "saved.config");
            Call("UpdateConfig");
            Call("SaveConfigFile", saved);
            Assert.Equal("pgdsn", Saved(saved, "//sqlSettings/serverList/server[@name='SRVA']/add[@key='@SQL_DATASRC']/@value").Value);
            Assert.Equal("value one", Saved(saved, "//environmentSettings/add[@key='ENV1']/@value").Value);
        }

        [Fact]
        public void ConnectionStringDialogsBuildAndTestStrings()
        {
            // A provider with no builder control of its own gets the property grid.
            string db = Path.Combine(Dir, "test.db");
            using (ConnectionStringBuilderDialog dialog = new ConnectionStringBuilderDialog("Mono.Data.Sqlite"))
            {
                Assert.False(dialog.IsDisposed);
                dialog.ConnectionString = "Data Source=" + db;
                ICobolConnectionStringBuilderUI builder = (ICobolConnectionStringBuilderUI)BuilderControl(dialog);
                Assert.Equal("CommonConnectionStringBuilderControl", builder.GetType().Name);
                builder.TestConnection();
                Assert.True(File.Exists(db));
            }

            // The ODBC builder lists the data sources of unixODBC's odbc.ini.
            string ini = Path.Combine(Dir, "odbc.ini");
            File.WriteAllText(ini, "[testdsn]\nDriver=PostgreSQL Unicode\nServername=localhost\n");
            Set("ODBCINI", ini);
            Assert.True(OdbcUtility.EnumerateDataSourceNames().ContainsKey("testdsn"));
            using (ConnectionStringBuilderDialog dialog = new ConnectionStringBuilderDialog("System.Data.Odbc"))
            {
                dialog.ConnectionString = "Dsn=testdsn;UID=u1";
                Assert.Equal("Dsn=testdsn;uid=u1", dialog.ConnectionString);
                // Refreshing the data sources keeps the attributes beside the DSN.
                object odbc = BuilderControl(dialog);
                odbc.GetType().GetMethod("refreshButton_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(odbc, new object[] { null, EventArgs.Empty });
                Assert.Equal("Dsn=testdsn;uid=u1", dialog.ConnectionString);
            }

            // An attached database file keeps its path and its logical name.
            using (ConnectionStringBuilderDialog dialog = new ConnectionStringBuilderDialog("System.Data.SqlClient"))
            {
                dialog.ConnectionString = "Data Source=srv1;Initial Catalog=db1;Integrated Security=True";
                dialog.ConnectionString = "Data Source=srv1;AttachDbFilename=/data/db2.mdf;Integrated Security=True";
                Assert.Contains("AttachDbFilename=/data/db2.mdf", dialog.ConnectionString);
                dialog.ConnectionString = "Data Source=srv1;AttachDbFilename=/data/db3.mdf;Initial Catalog=logical3;Integrated Security=True";
                Assert.Contains("AttachDbFilename=/data/db3.mdf", dialog.ConnectionString);
                Assert.Contains("Initial Catalog=logical3", dialog.ConnectionString);
            }
        }

        [Fact]
        public void DeletedSectionsAreAbsentFromTheSavedFile()
        {
            string file = Open(Config.Replace("</serverList>",
                "</serverList><sqlOptionInf><option name=\"OPT1\" description=\"OPT1\"><add key=\"@SQL_ODBC_CURSORS\" value=\"SQL_CUR_USE_DRIVER\" /></option></sqlOptionInf>"));

            // The last SQL option goes; the server stays.
            Call("RemoveSqlOptionInfo", "OPT1");
            Call("Save");
            Assert.Null(Saved(file, "//sqlOptionInf/option"));
            Assert.NotNull(Saved(file, "//serverList/server[@name='SRV1']"));

            // The entry settings and the last server go; the environment settings stay.
            Call("RemoveEntryInfo");
            Call("RemoveSqlInfo", "SRV1");
            Call("Save");
            Assert.Null(Saved(file, "//entrySettings/add"));
            Assert.Null(Saved(file, "//serverList/server"));
            Assert.Equal("out.txt", Saved(file, "//environmentSettings/add[@key='SYSOUT']/@value").Value);
        }

        [Fact]
        public void EditRenameRenamesTheSelectedServer()
        {
            Open(Config);
            TreeView tree = Field<TreeView>("treeView1");
            ToolStripMenuItem rename = Field<ToolStripMenuItem>("renameMenuItem");
            TreeNode server = Field<TreeNode>("sqlServerListNode").Nodes[0];
            tree.SelectedNode = server;
            tree.Focus();
            Pump();

            // Edit > Rename, as the menu opens and is chosen, starts the label edit; the typed name
            // renames the server.
            Call("editMenuItem_Click", null, EventArgs.Empty);
            Assert.True(rename.Enabled);
            rename.PerformClick();
            Pump();
            Assert.True(server.IsEditing);
            tree.Controls.OfType<TextBox>().First().Text = "SRV9";
            server.EndEdit(false);
            Pump();
            Assert.NotNull(Table("sqlServerListNode").Rows.Find("SRV9"));
            Assert.Null(Table("sqlServerListNode").Rows.Find("SRV1"));
        }

        [Fact]
        public void ExportsEntryAndOdbcInformationFilesThatImportBack()
        {
            Open(Config.Replace("</sqlDefaultInf>",
                "</sqlDefaultInf><connectionScope><add key=\"@SQL_CONNECTION_SCOPE\" value=\"THREAD\" /></connectionScope>"));
            Func<string, string> rows = path => string.Join(";", ((DataTable)Call("GetTable", path)).Rows.Cast<DataRow>().Select(r => string.Join("=", r.ItemArray)));
            Func<string, string> node = field => Field<TreeNode>(field).FullPath;
            string[] paths = { node("entrySettingsNode"), node("sqlServerListNode"), node("sqlServerListNode") + "\\SRV1",
                node("sqlDefaultInfNode"), node("sqlConnectionScopeNode") };
            string[] before = paths.Select(rows).ToArray();

            string ent = Path.Combine(Dir, "entry.ent");
            string inf = Path.Combine(Dir, "odbc.inf");
            Assert.True((bool)Call("ExportEntryInfoToEntryFile", ent));
            Assert.True((bool)Call("ExportSqlInfoToOdbcInfFile", inf));
            Call("New");
            Assert.True((bool)Call("AddNewEntryInfoFromEntryFile", ent));
            Assert.True((bool)Call("AddNewSqlInfoFromOdbcInfFile", inf));
            Assert.Equal(before, paths.Select(rows).ToArray());
        }

        [Fact]
        public void SavesNothingInheritedFromMachineConfig()
        {
            string file = Open(Config);
            // The grid lists the file's own connection string, not machine.config's.
            Assert.Equal(new[] { "pg" }, Table("connectionStringsNode").Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
            Call("Save");
            Assert.Equal(1, Saved(file, "/configuration/connectionStrings").ChildNodes.Count);
            Assert.Null(Saved(file, "/configuration/appSettings/@file"));
        }

        [Fact]
        public void ReloadsAFileWithHiddenAppSettings()
        {
            Start("/AppSettings-");
            string file = Open(Config);
            // The file changes outside the program.
            File.WriteAllText(file, Config.Replace("v1", "v2").Replace("out.txt", "other.txt"));
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(1));
            Call("reloadMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal("other.txt", Table("environmentSettingsNode").Rows.Find("SYSOUT")["Value"]);
            Call("Save");
            Assert.Equal("v2", Saved(file, "/configuration/appSettings/add[@key='k1']/@value").Value);
        }

        [Fact]
        public void SavesTheOpenedFileAfterWorkdir()
        {
            string file = Path.Combine(Dir, "app.config");
            File.WriteAllText(file, Config);
            Directory.CreateDirectory(Path.Combine(Dir, "wd"));
            string cwd = Directory.GetCurrentDirectory();
            try
            {
                // The relative input name resolves against the starting directory.
                Directory.SetCurrentDirectory(Dir);
                Start("app.config", "/Workdir:wd");
                Call("AddNewSqlInfo", "SRV2", true);
                Call("Save");
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
            Assert.NotNull(Saved(file, "//sqlSettings/serverList/server[@name='SRV2']"));
            Assert.False(File.Exists(Path.Combine(Dir, "wd", "app.config")));
        }

        [Fact]
        public void AValueTypedIntoACellMarksTheFileChanged()
        {
            string file = Open(Config);
            SelectRow("SYSOUT");
            TypeInto(1, "typed.txt");
            // The title marks the file changed, and closing would ask whether to save it.
            Assert.StartsWith(file + "* - ", form.Text);
        }

        [Fact]
        public void WithAutoSaveAValueTypedIntoACellIsWrittenWhole()
        {
            Start("/AutoSave");
            string file = Open(Config);
            SelectRow("SYSOUT");
            TypeInto(1, "/data/pay2026.dat");
            Assert.Equal("/data/pay2026.dat", Saved(file, "//environmentSettings/add[@key='SYSOUT']/@value").Value);
        }

        [Fact]
        public void AValueTypedInTheLastRowAfterTheRowForNewRecordsIsSaved()
        {
            Start("/AutoSave");
            string file = Open(Config);
            SelectRow("SYSOUT");
            TypeInto(1, "a");
            // Return ends the edit and moves on, to the row for new records, which starts a row;
            // leaving it untouched drops that row.
            Press(Keys.Return);
            SelectRow("SYSOUT");
            TypeInto(1, "typed.txt");
            Assert.Equal("typed.txt", Saved(file, "//environmentSettings/add[@key='SYSOUT']/@value").Value);
        }

        [Fact]
        public void AValueTypedAfterEscapeEndedTheEditIsSaved()
        {
            string file = Open(Config);
            SelectRow("@CBR_CSV_TYPE");
            Grid.CurrentCell = Grid.CurrentRow.Cells[1];
            Grid.BeginEdit(true);
            // Escape (which also closes an open choice list) reaches the grid and ends the edit.
            Press(Keys.Escape);
            // The cell's text clicked: an editor still shown there takes the click, else the cell
            // does, which begins an edit.
            System.Drawing.Rectangle cell = Grid.GetCellDisplayRectangle(1, Grid.CurrentRow.Index, false);
            if (Grid.GetChildAtPoint(new System.Drawing.Point(cell.X + 2, cell.Y + cell.Height / 2), GetChildAtPointSkip.Invisible) == null)
            {
                Grid.BeginEdit(true);
            }
            // The keys typed go to the editor.
            Assert.True(Grid.EditingControl.ContainsFocus);
            Grid.EditingControl.Text = "MODE-1";
            Call("saveMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal("MODE-1", Saved(file, "//environmentSettings/add[@key='@CBR_CSV_TYPE']/@value").Value);
        }

        [Fact]
        public void EditAddOnAnEmptyTableAddsARowThatIsSaved()
        {
            // The file has no entrySettings: Edit > Add Entry Settings adds the section and a row.
            string file = Open(Config.Replace("<entrySettings><add key=\"PROG1\" value=\"prog1.dll\" /></entrySettings>\n", ""));
            Call("addEntrySettingsMenuItem_Click", null, EventArgs.Empty);
            TypeInto(0, "PROG2");
            TypeInto(1, "prog2.dll");
            Grid.EndEdit();
            Call("saveMenuItem_Click", null, EventArgs.Empty);
            Assert.NotNull(Saved(file, "//entrySettings/add[@key='PROG2' and @value='prog2.dll']"));
        }

        [Fact]
        public void ARowAddedAndTypedIsSavedAtOnce()
        {
            string file = Open(Config);
            SelectNode("appSettingsNode");
            Call("addEnvironmentVariableMenuItem_Click", null, EventArgs.Empty);
            TypeInto(0, "Locale");
            TypeInto(1, "en-GB");
            Call("saveMenuItem_Click", null, EventArgs.Empty);
            Assert.NotNull(Saved(file, "/configuration/appSettings/add[@key='Locale' and @value='en-GB']"));
        }

        [Fact]
        public void WithAutoSaveADeletedRowIsWrittenAtOnce()
        {
            Start("/AutoSave");
            string file = Open(Config.Replace("</serverList>", "<server name=\"SRV2\" type=\"odbc\" description=\"SRV2\" /></serverList>"));
            // The last row of the environment settings, then a server of the server list.
            SelectRow("SYSOUT");
            Call("deleteRowContextMenuItem_Click", null, EventArgs.Empty);
            Assert.Null(Saved(file, "//environmentSettings/add[@key='SYSOUT']"));
            Assert.NotNull(Saved(file, "//environmentSettings/add[@key='@CBR_CSV_TYPE']"));
            SelectNode("sqlServerListNode");
            SelectRow("SRV2");
            Call("deleteRowContextMenuItem_Click", null, EventArgs.Empty);
            Assert.Null(Saved(file, "//serverList/server[@name='SRV2']"));
            Assert.NotNull(Saved(file, "//serverList/server[@name='SRV1']"));
        }
    }
}
