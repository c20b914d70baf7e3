/*
 * Runs the CBRToConfig tool as a separate mono process against files written into each test's temp
 * folder, and checks its exit code, the XML it writes to stdout or to a file, and its stderr
 * messages. The constructor writes an ODBC info file, an entry file and a CBR file whose sections
 * point at them. Each test calls Run with command-line arguments and parses stdout with Xml before
 * querying it with XPath. The base class deletes the folder when the test ends.
 */
using System;
using System.IO;
using System.Xml;
using Pelvitia.COBOL.Tools.Configuration;
using Xunit;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// CBRToConfig run as a user runs it (mono CBRToConfig.exe ...) on files made in a temp folder.
    /// </summary>
    public class ToolsTests : TestFolder
    {
        /// <summary>
        /// The files refer to each other by absolute paths in this folder, except the REL section,
        /// whose relative path exists only to trigger a warning.
        /// </summary>
        public ToolsTests()
        {
            // SERVER LIST names SRV1 only, so SRV2 is no server.
            File.WriteAllText(Path.Combine(Dir, "odbc.inf"),
                "[SERVER LIST]\nSRV1=\n[SRV1]\n@SQL_DATASRC=pgdsn\n@SQL_VALUE_N_PADDING=OFF\n" +
                "[SRV2]\n@SQL_DATASRC=other\n[CONNECTION_SCOPE]\n@SQL_CONNECTION_SCOPE=PROCESS\n");
            // SUB1 shows up in entrySettings only when this entry file gets imported.
            File.WriteAllText(Path.Combine(Dir, "entry.inf"), "[ENTRY]\nSUB1=lib1.dll\n");
            // The lines before the first header are the default section. MYAPP has an .ENTRY
            // section, a comment, an untrimmed value and a repeated key (the first one wins).
            File.WriteAllText(Path.Combine(Dir, "app.cbr"),
                "@CBR_ENTRYFILE=" + Path.Combine(Dir, "entry.inf") + "\n" +
                "@ODBC_Inf=" + Path.Combine(Dir, "odbc.inf") + "\n" +
                "[MYAPP]\n; comment=no\nENV1= value one\nENV1=second\n" +
                "@CBR_ENTRYFILE=" + Path.Combine(Dir, "entry.inf") + "\n" +
                "@ODBC_Inf=" + Path.Combine(Dir, "odbc.inf") + "\n" +
                "[MYAPP.ENTRY]\nPROG1=prog1.dll\n" +
                "[REL]\n@CBR_ENTRYFILE=entry.inf\n");
        }

        /// <summary>Runs mono CBRToConfig.exe in the folder dir.</summary>
        internal static (int Code, string Out, string Err) Run(string dir, string args)
        {
            // CodeBase, not Location: the test runner may run shadow copies of the assemblies.
            return CompiledProgram.Mono(new Uri(typeof(CBRToConfig).Assembly.CodeBase).LocalPath, args, dir);
        }

        private static XmlDocument Xml(string text)
        {
            XmlDocument doc = new XmlDocument();
            // A leading byte order mark is stripped first, so the parsed text starts at the XML
            // itself.
            doc.LoadXml(text.TrimStart('\uFEFF'));
            return doc;
        }

        [Fact]
        public void ConvertsSectionToStdoutAndToFile()
        {
            var r = Run(Dir, "/nologo /section:MYAPP app.cbr");
            Assert.Equal(0, r.Code);
            XmlDocument doc = Xml(r.Out);
            XmlNode runtime = doc.SelectSingleNode("/configuration/pelvitia.cobol/runtime");
            // The leading space is kept, and the first of the two ENV1 lines is the one that
            // counts.
            Assert.Equal(" value one", runtime.SelectSingleNode("environmentSettings/add[@key='ENV1']/@value").Value);
            // The two entries are ENV1 and the kept @CBR_ENTRYFILE: the duplicate ENV1 and the
            // comment line add nothing, and @ODBC_Inf is removed once its file is imported.
            Assert.Equal(2, runtime.SelectNodes("environmentSettings/add").Count);
            // The .ENTRY section wins over the entry file, which is then not imported.
            Assert.Equal("prog1.dll", runtime.SelectSingleNode("entrySettings/add[@key='PROG1']/@value").Value);
            Assert.Null(runtime.SelectSingleNode("entrySettings/add[@key='SUB1']"));
            Assert.NotNull(runtime.SelectSingleNode("environmentSettings/add[@key='@CBR_ENTRYFILE']"));
            Assert.Null(runtime.SelectSingleNode("environmentSettings/add[@key='@ODBC_Inf']"));
            XmlNode sql = runtime.SelectSingleNode("sqlSettings");
            // Only SRV1 appears, because SERVER LIST names SRV1 and not SRV2.
            Assert.Equal("SRV1", sql.SelectSingleNode("serverList/server/@name").Value);
            Assert.Equal(1, sql.SelectNodes("serverList/server").Count);
            // The ODBC value OFF comes out converted to SPACE_OF_SPECIFICATION.
            Assert.Equal("SPACE_OF_SPECIFICATION", sql.SelectSingleNode("serverList/server/add[@key='@SQL_VALUE_N_PADDING']/@value").Value);
            // PROCESS is likewise converted to APPLICATION_DOMAIN.
            Assert.Equal("APPLICATION_DOMAIN", sql.SelectSingleNode("connectionScope/add[@key='@SQL_CONNECTION_SCOPE']/@value").Value);
            Assert.NotNull(sql.SelectSingleNode("sqlDefaultInf/add[@key='@SQL_SERVER']"));

            // Writing to a file must leave stdout empty and produce XML identical to the stdout
            // run above.
            var f = Run(Dir, "/nologo /section:MYAPP /out:out.config app.cbr");
            Assert.Equal(0, f.Code);
            Assert.Equal("", f.Out);
            Assert.Equal(doc.OuterXml, Xml(File.ReadAllText(Path.Combine(Dir, "out.config"))).OuterXml);
        }

        /// <summary>
        /// With no option the variable is removed and its file imported; noremove imports the file
        /// but keeps the variable; ignore keeps the variable and imports nothing.
        /// </summary>
        [Theory]
        [InlineData("", "@CBR_ENTRYFILE", false, "entrySettings/add[@key='SUB1']", true)]
        [InlineData("/entry:noremove", "@CBR_ENTRYFILE", true, "entrySettings/add[@key='SUB1']", true)]
        [InlineData("/entry:ignore", "@CBR_ENTRYFILE", true, "entrySettings", false)]
        [InlineData("/odbcinf:noremove", "@ODBC_Inf", true, "sqlSettings/serverList/server[@name='SRV1']", true)]
        [InlineData("/odbcinf:ignore", "@ODBC_Inf", true, "sqlSettings", false)]
        public void OptionsForEntryAndOdbcFiles(string option, string variable, bool kept, string xpath, bool present)
        {
            // No /section: the default section imports the entry file named by @CBR_ENTRYFILE.
            var r = Run(Dir, "/nologo " + option + " app.cbr");
            Assert.Equal(0, r.Code);
            XmlNode runtime = Xml(r.Out).SelectSingleNode("/configuration/pelvitia.cobol/runtime");
            Assert.Equal(kept, runtime.SelectSingleNode("environmentSettings/add[@key='" + variable + "']") != null);
            Assert.Equal(present, runtime.SelectSingleNode(xpath) != null);
        }

        /// <summary>
        /// An unknown section fails with exit code 1 and its name in brackets, /? prints usage with
        /// code 1, and a relative entry path only warns, so the run still succeeds.
        /// </summary>
        [Theory]
        [InlineData("/nologo /section:NOPE app.cbr", 1, "[NOPE]")]
        [InlineData("/?", 1, "cbrtoconfig [options] <cbr-file-name>")]
        [InlineData("/nologo /section:REL app.cbr", 0, "@CBR_ENTRYFILE names a relative path")]
        public void MessagesAndExitCodes(string args, int code, string message)
        {
            var r = Run(Dir, args);
            Assert.Equal(code, r.Code);
            Assert.Contains(message, r.Err);
            if (code != 0)
            {
                // A failed run must write nothing to stdout, so no partial configuration is
                // emitted.
                Assert.Equal("", r.Out);
            }
        }
    }
}
