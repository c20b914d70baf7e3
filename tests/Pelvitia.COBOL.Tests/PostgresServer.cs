using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// A PostgreSQL cluster of the tests' own (Debian's postgresql packages), made with initdb in a
    /// temp folder and started with pg_ctl on a free loopback port; stopped and removed at the end.
    /// It is reached through unixODBC with Debian's psqlODBC driver, named in an odbcinst.ini of
    /// that folder (ODBCSYSINI), beside an odbc.ini with a data source of the database. unixODBC
    /// keeps the first ODBCSYSINI of the process, which an earlier test may have used, so the
    /// odbc.ini is named as the user's (ODBCINI) too, which it reads each time.
    /// </summary>
    public sealed class PostgresServer : IDisposable
    {
        internal readonly string Dir = Path.Combine(Path.GetTempPath(), "pgsql-" + Guid.NewGuid().ToString("N"));
        internal readonly int Port;
        private readonly string bin = Directory.GetDirectories("/usr/lib/postgresql").OrderBy(d => d).Last() + "/bin";
        private readonly string odbcSysIni = Environment.GetEnvironmentVariable("ODBCSYSINI");
        private readonly string odbcIni = Environment.GetEnvironmentVariable("ODBCINI");

        /// <summary>The ODBC data source of the cluster's database (odbc.ini).</summary>
        internal const string Dsn = "PGDSN";

        /// <summary>The ODBC connection string of the cluster's database.</summary>
        internal string ConnectionString => "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=" + Port + ";Database=postgres;Uid=postgres;";

        public PostgresServer()
        {
            Port = CoreTests.FreePort();
            Directory.CreateDirectory(Dir);
            // initdb refuses to run as root: the cluster then belongs to the postgres user.
            if (Environment.UserName == "root")
            {
                Run("chown", "postgres \"" + Dir + "\"");
            }
            Run(bin + "/initdb", "-A trust -U postgres -D \"" + Dir + "/data\"");
            Run(bin + "/pg_ctl", "-w -D \"" + Dir + "/data\" -l \"" + Dir + "/log\" -o \"-p " + Port +
                " -k '" + Dir + "' -c listen_addresses=127.0.0.1\" start");

            File.WriteAllText(Path.Combine(Dir, "odbcinst.ini"), "[PostgreSQL Unicode]\nDriver=psqlodbcw.so\n");
            File.WriteAllText(Path.Combine(Dir, "odbc.ini"), "[" + Dsn + "]\nDriver=PostgreSQL Unicode\nServername=127.0.0.1\nPort=" + Port +
                "\nDatabase=postgres\n");
            Environment.SetEnvironmentVariable("ODBCSYSINI", Dir);
            Environment.SetEnvironmentVariable("ODBCINI", Path.Combine(Dir, "odbc.ini"));
            Execute("CREATE TABLE emp (id INTEGER PRIMARY KEY, name CHAR(10), sal NUMERIC(7,2))");
        }

        /// <summary>Runs statements on a connection of the test's own, outside the runtime.</summary>
        internal void Execute(params string[] statements)
        {
            using (OdbcConnection connection = new OdbcConnection(ConnectionString))
            {
                connection.Open();
                foreach (string statement in statements)
                {
                    using (OdbcCommand command = new OdbcCommand(statement, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        public void Dispose()
        {
            try
            {
                Run(bin + "/pg_ctl", "-w -m fast -D \"" + Dir + "/data\" stop");
            }
            finally
            {
                Environment.SetEnvironmentVariable("ODBCSYSINI", odbcSysIni);
                Environment.SetEnvironmentVariable("ODBCINI", odbcIni);
                Directory.Delete(Dir, true);
            }
        }

        private void Run(string program, string args)
        {
            ProcessStartInfo psi = Environment.UserName == "root" && program != "chown"
                ? new ProcessStartInfo("runuser", "-u postgres -- " + program + " " + args)
                : new ProcessStartInfo(program, args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    throw new InvalidOperationException(program + " " + args + ": " + output + err.Result);
                }
            }
        }
    }
}
