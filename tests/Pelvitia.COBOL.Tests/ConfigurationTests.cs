using System;
using System.IO;
using Pelvitia.COBOL.Configuration;
using Xunit;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// A program reads its configuration sections through ConfigurationService, merged with a
    /// mapped file that CBRToConfig wrote. The program runs in an application domain of its own,
    /// with its own .config, so the merged state of ConfigurationService stays there.
    /// </summary>
    public class ConfigurationTests
    {
        [Fact]
        public void ProgramReadsItsConfigMergedWithConvertedFile()
        {
            // The declarations of the pelvitia.cobol group come from machine.config.
            Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("MONO_CFG_DIR") ?? "", "mono/4.5/machine.config")),
                "run the tests with MONO_CFG_DIR=<bin>/etc");
            using (ToolsTests files = new ToolsTests())
            {
                Assert.Equal(0, ToolsTests.Run(files.Dir, "/nologo /section:MYAPP /out:mapped.config app.cbr").Code);
                string program = Path.Combine(files.Dir, "program.exe.config");
                File.WriteAllText(program,
                    "<configuration><pelvitia.cobol>" +
                    "<runtime><environmentSettings><add key=\"ENV1\" value=\"program\" /><add key=\"ENV2\" value=\"program2\" /></environmentSettings></runtime>" +
                    "<extensions><adonetProviderInfoPlugins><plugin name=\"Npgsql\" type=\"System.Text.StringBuilder\" /></adonetProviderInfoPlugins></extensions>" +
                    "</pelvitia.cobol></configuration>");

                Assert.Equal("program|True| value one|program2|prog1.dll|prog1.dll|pgdsn|APPLICATION_DOMAIN|True|System.Text.StringBuilder|",
                    CoreDomain.In(program, ReadSections));
            }
        }

        /// <summary>
        /// Runs in the program's domain: reads its own settings, merges the mapped file beside its
        /// .config (whose keys win) and reads the runtime sections and an ADO.NET provider plug-in.
        /// </summary>
        private static string ReadSections()
        {
            string before = ConfigurationService.GetEnvironmentSettings()["ENV1"].Value;
            bool noEntries = ConfigurationService.GetEntrySettings().Count == 0;
            ConfigurationService.ValidateMappedConfiguration(Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile), "mapped.config"));
            return string.Join("|",
                before,
                noEntries,
                ConfigurationService.GetEnvironmentSettings()["ENV1"].Value,
                ConfigurationService.GetEnvironmentSettings()["ENV2"].Value,
                ConfigurationService.GetEntrySettings()["PROG1"].Value,
                ConfigurationService.GetEntrySettings().Get("PROG1").Value,
                ConfigurationService.GetSqlServerList()["SRV1"].Informations["@SQL_DATASRC"].Value,
                ConfigurationService.GetSqlConnectionScope()["@SQL_CONNECTION_SCOPE"].Value,
                ConfigurationService.GetSqlDefaultInf()["@SQL_SERVER"] != null,
                ConfigurationService.GetAdonetProviderInfoPluginType("Npgsql"),
                ConfigurationService.GetAdonetProviderInfoPluginType("Other"));
        }
    }
}
