using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Xunit;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// Two runs on one indexed file at once. The runtime keeps one process control block a
    /// process, so the second run is another process: a program compiled here that runs the
    /// statements of OtherRun.
    /// </summary>
    public partial class KeyedFileTests
    {
        /// <summary>
        /// An indexed file with its RECORD KEY at 0 and lock mode byte 1, which IndexedFile hands
        /// the driver as automatic record locking (ZCMACAUT).
        /// </summary>
        private static byte[] SharedDescription(string ddname)
        {
            byte[] fmb2 = IndexedDescription(FMB1cm.FC2DYN, 16, ddname, (0, 4, false));
            fmb2[29] = 1;
            return fmb2;
        }

        /// <summary>
        /// The second run: OPEN OUTPUT, OPEN I-O, READ of K001 (locked by the first run), WRITE
        /// K002, CLOSE. Returns the FILE STATUS of each.
        /// </summary>
        public static string OtherRun(string ddname)
        {
            var log = new List<string>();
            KeyedProgram.Procedure(SharedDescription(ddname), 16, (p, ili) =>
            {
                log.Add(p.Open(ili, OUTPUT));
                log.Add(p.Open(ili, IO));
                p.Move("K001");
                log.Add(p.Run(ili, READ, KEYED));
                p.Move("K002 RUN B");
                log.Add(p.Run(ili, WRITE));
                log.Add(p.Run(ili, CLOSE));
            });
            return string.Join(" ", log);
        }

        /// <summary>
        /// Run A opens the file I-O, writes K001 and reads it (locking it); run B cannot open
        /// the file OUTPUT (93) nor read K001 (99), and writes K002; run A then writes K003.
        /// Every record is there afterwards.
        /// </summary>
        [Fact]
        public void TwoRunsShareAnIndexedFile()
        {
            string bin = Path.GetDirectoryName(new Uri(typeof(KeyedFileTests).Assembly.CodeBase).LocalPath);
            CompilerParameters options = new CompilerParameters(new[] { Path.Combine(bin, "Pelvitia.COBOL.Tests.dll") },
                Path.Combine(folder, "RUNB.exe")) { GenerateExecutable = true };
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "public static class RUNB { public static void Main(string[] a) {\n" +
                "  System.Console.Write(Pelvitia.COBOL.Tests.KeyedFileTests.OtherRun(a[0])); } }\n");
            Assert.Empty(compiled.Errors);

            string ddname = Assign("SHRDD");
            var log = new List<string>();
            KeyedProgram.Procedure(SharedDescription(ddname), 16, (p, ili) =>
            {
                log.Add(p.Open(ili, OUTPUT));
                log.Add(p.Run(ili, CLOSE));
                log.Add(p.Open(ili, IO));
                p.Move("K001 RUN A");
                log.Add(p.Run(ili, WRITE));
                p.Move("K001");
                log.Add(p.Run(ili, READ, KEYED));

                ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "RUNB.exe") + "\" " + ddname)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                };
                psi.EnvironmentVariables["MONO_PATH"] = bin;
                psi.EnvironmentVariables["MONO_CFG_DIR"] = Path.Combine(bin, "etc");
                using (Process other = Process.Start(psi))
                {
                    log.Add(other.StandardOutput.ReadToEnd());
                    other.WaitForExit();
                }

                p.Move("K003 RUN A");
                log.Add(p.Run(ili, WRITE));
                log.Add(p.Run(ili, CLOSE));
                log.Add(p.Open(ili, INPUT));
                string status;
                while ((status = p.Run(ili, READ)) == "00")
                {
                    log.Add(p.Text());
                }
                log.Add(status);
                p.Run(ili, CLOSE);
            });
            Assert.Equal(new[] { "00", "00", "00", "00", "00", "93 00 99 00 00", "00", "00", "00",
                "K001 RUN A", "K002 RUN B", "K003 RUN A", "10" }, log);
        }
    }
}
