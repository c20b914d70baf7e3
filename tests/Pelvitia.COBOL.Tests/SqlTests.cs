using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Pelvitia.COBOL.Interfaces;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.SQL;
using Pelvitia.COBOL.Tools.Configuration.UI;
using Xunit;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// Embedded SQL as a compiled program runs it, every statement a call of
    /// SQLControl.JMP9SQLI, against the tests' own PostgreSQL. Each test runs in an application
    /// domain of its own whose .config holds the server list and the connection strings.
    /// </summary>
    public class SqlTests : IClassFixture<PostgresServer>
    {
        private readonly PostgresServer server;

        public SqlTests(PostgresServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The program's .config: servers SRV1 (the default server) and SRV2 reach the cluster
        /// through the ADO.NET ODBC provider; extra servers, plug-ins and connection strings are
        /// added by the test.
        /// </summary>
        private string Run(Func<string> body, string servers = "", string plugins = "", string connections = "")
        {
            string config = Path.Combine(server.Dir, "program-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(config,
                "<configuration>" +
                "<connectionStrings>" +
                "<add name=\"PG\" providerName=\"System.Data.Odbc\" connectionString=\"" + server.ConnectionString + "\" />" +
                connections +
                "</connectionStrings>" +
                "<pelvitia.cobol><runtime><sqlSettings>" +
                "<serverList>" +
                "<server name=\"SRV1\" type=\"adonet\"><add key=\"@SQL_DATASRC\" value=\"PG\" /></server>" +
                "<server name=\"SRV2\" type=\"adonet\"><add key=\"@SQL_DATASRC\" value=\"PG\" /></server>" +
                servers +
                "</serverList>" +
                "<sqlDefaultInf><add key=\"@SQL_SERVER\" value=\"SRV1\" /></sqlDefaultInf>" +
                "<connectionScope><add key=\"@SQL_CONNECTION_SCOPE\" value=\"APPLICATION_DOMAIN\" /></connectionScope>" +
                "</sqlSettings></runtime>" +
                "<extensions><adonetProviderInfoPlugins>" +
                "<plugin name=\"System.Data.Odbc\" type=\"Pelvitia.COBOL.Runtime.SQL.ADONET.OdbcProvider, Pelvitia.COBOL\" />" +
                plugins +
                "</adonetProviderInfoPlugins></extensions>" +
                "</pelvitia.cobol></configuration>");
            return CoreDomain.In(config, body);
        }

        /// <summary>
        /// CONNECT to a listed server by name and to the default server, SET CONNECTION between
        /// them, COMMIT and ROLLBACK seen by a SELECT on the other connection or after the ROLLBACK,
        /// DISCONNECT CURRENT and ALL; a statement on a connection that is gone, or DISCONNECT
        /// without connections, reports the connection error.
        /// </summary>
        [Fact]
        public void ConnectSetConnectionDisconnectCommitRollback()
        {
            server.Execute("DELETE FROM emp");
            Assert.Equal("0 00000|0 00000|0 00000|0 00000|0:0|0 00000|0:1|0 00000|0 00000|0:1|0 00000|" +
                "-999999800 9999B|0 00000|-999999800 9999B",
                Run(() => SqlProgram.Run(p => string.Join("|",
                    p.Exec(SqlConst.ZCCONNEC, connection: p.Connection((1, "SRV2"), (2, "CON2"))),
                    p.Exec(SqlConst.ZCCONNEC, connection: p.Connection((4, null))),
                    p.Exec(SqlConst.ZCSETCON, connection: p.Connection((2, "CON2"))),
                    p.Exec(SqlConst.ZCINSERT, "INSERT INTO emp (id) VALUES (1)"),
                    p.Count(4),
                    p.On("CON2", SqlConst.ZCCOMMIT),
                    p.Count(4),
                    p.On("CON2", SqlConst.ZCDELETE, "DELETE FROM emp"),
                    p.On("CON2", SqlConst.ZCROLLBA),
                    p.Count(2, "CON2"),
                    p.Exec(SqlConst.ZCDISCON, connection: p.Connection((6, null))),
                    p.Exec(SqlConst.ZCSETCON, connection: p.Connection((2, "CON2"))),
                    p.Exec(SqlConst.ZCDISCON, connection: p.Connection((5, null))),
                    p.Exec(SqlConst.ZCDISCON, connection: p.Connection((5, null)))))));
        }

        /// <summary>
        /// The rows of SqlProgram.Rows (INSERT, SELECT INTO, a cursor); PREPARE from a host
        /// variable and EXECUTE with host variables, and no EXECUTE once JMP9SQLC released the
        /// units; a missing table's SQLSTATE and SQLCODE (the driver's native error).
        /// </summary>
        [Fact]
        public void StaticDynamicAndCursorStatements()
        {
            server.Execute("DELETE FROM emp");
            Assert.Equal("0 00000|" + SqlProgram.RowsDone + "|0 00000|0 00000|0 00000 BOB       00-00-62-5D|-999999600 999SB|1 42P01",
                Run(() => SqlProgram.Run(p =>
                {
                    SqlUnitInfo prepared = new SqlUnitInfo();
                    string r = p.Exec(SqlConst.ZCCONNEC, connection: p.Connection((1, "SRV1"))) + "|" + p.Rows();
                    Encoding.ASCII.GetBytes("UPDATE emp SET sal = sal + ? WHERE id = ?".PadRight(60)).CopyTo(p.Storage, 132);
                    r += "|" + p.Exec(SqlConst.ZCPREPAR, vars: new[] { (SqlConst.ZCCHAR, 132, 60, false) }, unit: prepared, id: "S1");
                    p.Set(100, 2, 0, 0, 0);
                    p.Set(114, 0x00, 0x00, 0x10, 0x0C);
                    r += "|" + p.Exec(SqlConst.ZCEXECUT, vars: new[] { SqlProgram.Sal, SqlProgram.Id }, unit: prepared, id: "S1");
                    r += "|" + p.Exec(SqlConst.ZCSELECT, "SELECT name, sal FROM emp WHERE id = ?", SqlProgram.Into) + " " + p.Text(118, 10) + BitConverter.ToString(p.Storage, 128, 4);
                    SQLControl.JMP9SQLC(p.Ili, new[] { prepared });
                    r += "|" + p.Exec(SqlConst.ZCEXECUT, vars: new[] { SqlProgram.Sal, SqlProgram.Id }, unit: prepared, id: "S1");
                    r += "|" + p.Exec(SqlConst.ZCSELECT, "SELECT name FROM nosuch", new[] { (SqlConst.ZCCHAR, 118, 10, true) });
                    p.Exec(SqlConst.ZCCOMMIT);
                    return r;
                })));
        }

        /// <summary>
        /// Through the ODBC driver (part 013), for a server whose access mode is ODBC: CONNECT,
        /// the rows of SqlProgram.Rows, COMMIT, ROLLBACK seen by a SELECT, a missing table's
        /// SQLSTATE, DISCONNECT.
        /// </summary>
        [Fact]
        public void StatementsThroughTheOdbcDriver()
        {
            server.Execute("DELETE FROM emp");
            Assert.Equal("0 00000|" + SqlProgram.RowsDone + "|0 00000|0 00000|0 00000|0:2|1 42P01|0 00000|0 00000",
                Run(() => SqlProgram.Run(p => string.Join("|",
                    p.Exec(SqlConst.ZCCONNEC, connection: p.Connection((1, "ODBC1"))),
                    p.Rows(),
                    p.Exec(SqlConst.ZCCOMMIT),
                    p.Exec(SqlConst.ZCDELETE, "DELETE FROM emp"),
                    p.Exec(SqlConst.ZCROLLBA),
                    p.Count(2, "ODBC1"),
                    p.Exec(SqlConst.ZCINSERT, "INSERT INTO nosuch VALUES (1)"),
                    p.Exec(SqlConst.ZCROLLBA),
                    p.Exec(SqlConst.ZCDISCON, connection: p.Connection((5, null))))),
                servers: "<server name=\"ODBC1\" type=\"odbc\"><add key=\"@SQL_DATASRC\" value=\"" + PostgresServer.Dsn + "\" />" +
                    "<add key=\"@SQL_USERID\" value=\"postgres\" /></server>"));
        }

        /// <summary>
        /// A provider plug-in named in the configuration and one the SQL.Extension part finds
        /// in the program's assembly through its MEF catalogue, each chosen by the provider name of
        /// its server's connection string and reporting the error of a statement.
        /// </summary>
        [Fact]
        public void ProviderPlugInsByConfigurationAndByCatalogue()
        {
            Assert.Equal("0 00000|-101 42P01|0 00000|-102 42P01",
                Run(() => SqlProgram.Run(p => string.Join("|",
                    p.Exec(SqlConst.ZCCONNEC, connection: p.Connection((1, "SRV3"))),
                    p.Exec(SqlConst.ZCINSERT, "INSERT INTO nosuch VALUES (1)"),
                    p.Exec(SqlConst.ZCCONNEC, connection: p.Connection((1, "SRV4"))),
                    p.Exec(SqlConst.ZCINSERT, "INSERT INTO nosuch VALUES (1)"))),
                    servers: "<server name=\"SRV3\" type=\"adonet\"><add key=\"@SQL_DATASRC\" value=\"PGCONF\" /></server>" +
                        "<server name=\"SRV4\" type=\"adonet\"><add key=\"@SQL_DATASRC\" value=\"PGMEF\" /></server>",
                    plugins: "<plugin name=\"Pelvitia.Tests.Configured\" type=\"" + typeof(ConfiguredProvider).AssemblyQualifiedName + "\" />",
                    connections: "<add name=\"PGCONF\" providerName=\"Pelvitia.Tests.Configured\" connectionString=\"" + server.ConnectionString + "\" />" +
                        "<add name=\"PGMEF\" providerName=\"Pelvitia.Tests.Catalogued\" connectionString=\"" + server.ConnectionString + "\" />"));
        }

        /// <summary>A host's provider plug-in named in the configuration: ODBC, with SQLCODE -101 for every error.</summary>
        public sealed class ConfiguredProvider : Runtime.SQL.ADONET.OdbcProvider
        {
            public override void SetErrorInformation(Exception e, ref string state, ref int code, ref string message, ref bool embed)
            {
                base.SetErrorInformation(e, ref state, ref code, ref message, ref embed);
                code = -101;
            }
        }

        /// <summary>A host's provider plug-in exported for the MEF catalogue: ODBC, with SQLCODE -102 for every error.</summary>
        [Export(typeof(ICobolSqlProviderInfo))]
        [ExportMetadata("ProviderName", "Pelvitia.Tests.Catalogued")]
        public sealed class CataloguedProvider : Runtime.SQL.ADONET.OdbcProvider
        {
            public override void SetErrorInformation(Exception e, ref string state, ref int code, ref string message, ref bool embed)
            {
                base.SetErrorInformation(e, ref state, ref code, ref message, ref embed);
                code = -102;
            }
        }

        /// <summary>
        /// The configuration program's password cell encodes the text typed as it saves
        /// @SQL_PASSWORD; the runtime decodes it to that text, and CONNECT to the server uses it.
        /// </summary>
        [Fact]
        public void ConnectWithAPasswordTheConfigurationProgramSaved()
        {
            DataGridViewEnvironmentEditorCell cell = new DataGridViewEnvironmentEditorCell { EditorStyle = EnvironmentEditor.EnvironmentEditorStyle.Password, ValueType = typeof(string) };
            string saved = (string)cell.ParseFormattedValue("Kestrel#7", new DataGridViewCellStyle(), null, null);
            byte[] password = new byte[128];
            Assert.Equal(9, SQLComproc.ydec_cin(Encoding.UTF8.GetBytes(saved), password));
            Assert.Equal("Kestrel#7", Encoding.UTF8.GetString(password, 0, 9));
            Assert.Equal("0 00000", Run(() => SqlProgram.Run(p => p.Exec(SqlConst.ZCCONNEC, connection: p.Connection((1, "SRV5")))),
                servers: "<server name=\"SRV5\" type=\"adonet\"><add key=\"@SQL_DATASRC\" value=\"PG\" /><add key=\"@SQL_PASSWORD\" value=\"" + saved + "\" /></server>"));
        }

        /// <summary>
        /// An isolation level written in lower case still begins the transaction that ROLLBACK
        /// undoes; a FETCH of NULL into a VARCHAR item after a value clears its length as well as
        /// its text.
        /// </summary>
        [Fact]
        public void IsolationInLowerCaseAndFetchOfNullIntoAVarchar()
        {
            server.Execute("DELETE FROM emp");
            Assert.Equal("0 00000|0 00000|0 00000|0:0|0 00000|0 00000 5 ALICE|0 00000 0 ",
                Run(() => SqlProgram.Run(p =>
                {
                    SqlUnitInfo cursor = new SqlUnitInfo();
                    var into = new[] { (SqlConst.ZCVRCHR2, 140, 12, true) };
                    string r = string.Join("|",
                        p.Exec(SqlConst.ZCCONNEC, connection: p.Connection((1, "SRV6"))),
                        p.Exec(SqlConst.ZCINSERT, "INSERT INTO emp (id) VALUES (1)"),
                        p.Exec(SqlConst.ZCROLLBA),
                        p.Count(2, "SRV6"),
                        p.Exec(SqlConst.ZCOPEN, "SELECT v FROM (VALUES (1, 'ALICE'), (2, NULL)) AS t (id, v) ORDER BY id", cursor: "C2", unit: cursor));
                    for (int row = 0; row < 2; row++)
                    {
                        r += "|" + p.Exec(SqlConst.ZCFETCH, "FETCH C2 INTO ?", into, cursor: "C2", unit: cursor);
                        int length = BitConverter.ToInt16(p.Storage, 140);
                        r += " " + length + " " + p.Text(142, length);
                    }
                    p.Exec(SqlConst.ZCCLOSE, cursor: "C2", unit: cursor);
                    return r;
                }),
                servers: "<server name=\"SRV6\" type=\"adonet\"><add key=\"@SQL_DATASRC\" value=\"PG\" /><add key=\"@SQL_ISOLATION\" value=\"read_committed\" /></server>"));
        }

        /// <summary>
        /// EXECUTE IMMEDIATE of UPDATE ... WHERE CURRENT OF with a line break before CURRENT
        /// updates the row a FOR UPDATE cursor fetched.
        /// </summary>
        [Fact]
        public void PositionedUpdateWithALineBreak()
        {
            server.Execute("DELETE FROM emp", "INSERT INTO emp VALUES (1, 'ALICE', 1)");
            Assert.Equal("0 00000|0 00000|0 00000|0 00000|0 00000|0 00000 CAROL     ",
                Run(() => SqlProgram.Run(p =>
                {
                    SqlUnitInfo cursor = new SqlUnitInfo();
                    Encoding.ASCII.GetBytes("UPDATE emp SET name = 'CAROL' WHERE\nCURRENT OF C3".PadRight(60)).CopyTo(p.Storage, 132);
                    return string.Join("|",
                        p.Exec(SqlConst.ZCCONNEC, connection: p.Connection((1, "SRV1"))),
                        p.Exec(SqlConst.ZCOPEN, "SELECT id, name FROM emp FOR UPDATE", cursor: "C3", unit: cursor),
                        p.Exec(SqlConst.ZCFETCH, "FETCH C3 INTO ?", new[] { (SqlConst.ZCINTEGR, 100, 4, true) }, cursor: "C3", unit: cursor),
                        p.Exec(SqlConst.ZCEXEIMM, vars: new[] { (SqlConst.ZCCHAR, 132, 60, false) }),
                        p.Exec(SqlConst.ZCCOMMIT),
                        p.Exec(SqlConst.ZCSELECT, "SELECT name FROM emp WHERE id = 1", new[] { (SqlConst.ZCCHAR, 104, 10, true) }) + " " + p.Text(104, 10));
                })));
        }

        /// <summary>
        /// SELECT INTO a packed item with two decimals of a quotient whose scale (25) is more than
        /// the 19 digits a value is laid out in: the item takes the quotient cut to two decimals.
        /// </summary>
        [Fact]
        public void SelectIntoAPackedItemOfAQuotient()
        {
            Assert.Equal("0 00000|0 00000 00-33-33-3C",
                Run(() => SqlProgram.Run(p => string.Join("|",
                    p.Exec(SqlConst.ZCCONNEC, connection: p.Connection((1, "SRV1"))),
                    p.Exec(SqlConst.ZCSELECT, "SELECT CAST(1000 AS NUMERIC(30,25)) / 3", new[] { (SqlProgram.Packed(7, 2), 128, 4, true) }) + " " + BitConverter.ToString(p.Storage, 128, 4)))));
        }
    }

    /// <summary>
    /// A main program with embedded SQL as the compiler writes it: its working storage holds
    /// SQLSTATE, SQLCODE (binary, native order), the message area and the host variables; the
    /// system entries name them and the program; every statement calls JMP9SQLI with the blocks of
    /// that statement.
    /// </summary>
    internal sealed class SqlProgram
    {
        private static readonly LIA Lia = CompiledProgram.Describe("SQLMAIN", typeof(SqlProgram));

        /* Working storage: SQLSTATE at 0, SQLCODE at 8, SQLMSG at 12, the program name at 92,
           host variables from 100. */
        internal readonly byte[] Storage = new byte[200];
        internal readonly ILI Ili;
        private readonly SqlCommonInfo[] system;

        private SqlProgram(ILI ili)
        {
            Ili = ili;
            Encoding.ASCII.GetBytes("SQLMAIN ").CopyTo(Storage, 92);
            system = new[]
            {
                new SqlCommonInfo(SqlCommonInfo.ZCSQLSTT, SqlConst.ZCCHAR, new COBOLData(Storage, 0, 5)),
                new SqlCommonInfo(SqlCommonInfo.ZCSQLCOD, SqlConst.ZCINTEGR, new COBOLData(Storage, 8, 4)),
                new SqlCommonInfo(SqlCommonInfo.ZCSQLMSG, SqlConst.ZCCHAR, new COBOLData(Storage, 12, 80)),
                new SqlCommonInfo(SqlCommonInfo.ZCPROGRM, SqlConst.ZCCHAR, new COBOLData(Storage, 92, 8)),
            };
        }

        /// <summary>Program entry, the statements, program exit.</summary>
        internal static string Run(Func<SqlProgram, string> statements)
        {
            return Tests.Run.In(Lia, ili => statements(new SqlProgram(ili)));
        }

        /// <summary>SQLCODE and SQLSTATE as the program sees them after a statement.</summary>
        internal string Status => BitConverter.ToInt32(Storage, 8) + " " + Encoding.ASCII.GetString(Storage, 0, 5);

        /// <summary>The type word of a packed item: scale, digits, length and type code DECIMAL.</summary>
        internal static uint Packed(int digits, int scale) => (uint)(scale << 24 | digits << 16 | (digits / 2 + 1) << 8) | SqlConst.ZCDCIMAL;

        /// <summary>Stores bytes (characters as their codes) at the offset.</summary>
        internal void Set(int offset, params int[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++) Storage[offset + i] = (byte)bytes[i];
        }

        /// <summary>The text of an alphanumeric item.</summary>
        internal string Text(int offset, int length) => Encoding.ASCII.GetString(Storage, offset, length);

        /// <summary>The connection entries of CONNECT, SET CONNECTION or DISCONNECT: kind and literal.</summary>
        internal SqlCommonInfo[] Connection(params (int Kind, string Text)[] entries)
        {
            return entries.Select(e => new SqlCommonInfo((uint)e.Kind, SqlConst.ZCCHAR, e.Text == null ? default : CompiledProgram.Data(e.Text))).ToArray();
        }

        /// <summary>
        /// Runs one statement: code, text with ? markers, host variables (each a type, offset,
        /// length and whether it is an output), cursor name and units, connection entries.
        /// </summary>
        internal string Exec(uint code, string text = null, (uint Tipb, int Offset, int Length, bool Out)[] vars = null,
            string cursor = null, SqlUnitInfo unit = null, string id = null, SqlCommonInfo[] connection = null)
        {
            SqlSUHostVar[] su = vars?.Select(v => new SqlSUHostVar(v.Tipb, new COBOLData(Storage, v.Offset, v.Length))).ToArray();
            SqlHostVar[] hv = vars?.Select((v, i) => new SqlHostVar(v.Out ? SqlHostVar.ZCOUTVRF : SqlHostVar.ZCINVRF, (uint)i + 1, 0, 0)).ToArray();
            SqlStatement statement = text == null ? null : new SqlStatement(new SqlString(SqlConst.ZCCHAR, text), SqlStatement.ZCFORNOT, 1, 0, default);
            SQLControl.JMP9SQLI(Ili, (int)code, code, id == null ? null : new SqlString(SqlConst.ZCCHAR, id), statement,
                cursor == null ? null : new SqlString(SqlConst.ZCCHAR, cursor), hv, su,
                cursor == null ? null : unit, cursor == null ? unit : null, null, connection, system, null, null);
            return Status;
        }

        /* Host variables: ID PIC S9(9) COMP-5, NAME PIC X(10), SAL PIC S9(5)V99 COMP-3, and the
           NAME and SAL a SELECT INTO sets. */
        internal static readonly (uint, int, int, bool) Id = (SqlConst.ZCINTEGR, 100, 4, false);
        internal static readonly (uint, int, int, bool) Sal = (Packed(7, 2), 114, 4, false);
        internal static readonly (uint, int, int, bool)[] Into = { (SqlConst.ZCCHAR, 118, 10, true), (Packed(7, 2), 128, 4, true), Id };

        /// <summary>What Rows gives when every statement does its work.</summary>
        internal const string RowsDone = "0 00000|0 00000|0 00000 BOB       00-00-72-5D|100 02000|0 00000|" +
            "0 00000 1 ALICE     |0 00000 2 BOB       |100 02000|0 00000";

        /// <summary>
        /// INSERT of two rows from a binary, a character and a packed host variable; SELECT INTO
        /// found and not found (SQLCODE 100); a cursor OPEN, FETCH to its end, CLOSE.
        /// </summary>
        internal string Rows()
        {
            var insert = new[] { Id, (SqlConst.ZCCHAR, 104, 10, false), Sal };
            SqlUnitInfo cursor = new SqlUnitInfo();
            Set(100, 1, 0, 0, 0, 'A', 'L', 'I', 'C', 'E', ' ', ' ', ' ', ' ', ' ', 0x01, 0x23, 0x45, 0x0C);
            string r = Exec(SqlConst.ZCINSERT, "INSERT INTO emp VALUES (?, ?, ?)", insert);
            Set(100, 2, 0, 0, 0, 'B', 'O', 'B', ' ', ' ', ' ', ' ', ' ', ' ', ' ', 0x00, 0x00, 0x72, 0x5D);
            r += "|" + Exec(SqlConst.ZCINSERT, "INSERT INTO emp VALUES (?, ?, ?)", insert);
            r += "|" + Exec(SqlConst.ZCSELECT, "SELECT name, sal FROM emp WHERE id = ?", Into) + " " + Text(118, 10) + BitConverter.ToString(Storage, 128, 4);
            Set(100, 99, 0, 0, 0);
            r += "|" + Exec(SqlConst.ZCSELECT, "SELECT name, sal FROM emp WHERE id = ?", Into);
            r += "|" + Exec(SqlConst.ZCOPEN, "SELECT id, name FROM emp ORDER BY id", cursor: "C1", unit: cursor);
            for (int row = 0; row < 3; row++)
            {
                r += "|" + Exec(SqlConst.ZCFETCH, "FETCH C1 INTO ?, ?", new[] { (SqlConst.ZCINTEGR, 100, 4, true), (SqlConst.ZCCHAR, 104, 10, true) }, cursor: "C1", unit: cursor);
                r += Status.StartsWith("0 ") ? " " + BitConverter.ToInt32(Storage, 100) + " " + Text(104, 10) : "";
            }
            return r + "|" + Exec(SqlConst.ZCCLOSE, cursor: "C1", unit: cursor);
        }

        /// <summary>SELECT COUNT(*) INTO a binary item on the connection SET CONNECTION chooses (kind 4 the default one, 2 the named one).</summary>
        internal string Count(int kind, string name = null)
        {
            Exec(SqlConst.ZCSETCON, connection: Connection((kind, name)));
            string status = Exec(SqlConst.ZCSELECT, "SELECT COUNT(*) FROM emp", new[] { (SqlConst.ZCINTEGR, 100, 4, true) });
            return status.Split(' ')[0] + ":" + BitConverter.ToInt32(Storage, 100);
        }

        /// <summary>A statement without host variables (COMMIT, ROLLBACK ...) on the named connection.</summary>
        internal string On(string name, uint code, string text = null)
        {
            Exec(SqlConst.ZCSETCON, connection: Connection((2, name)));
            return Exec(code, text);
        }
    }
}
