using System;
using System.Collections.Generic;
using System.IO;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Xunit;
using static Pelvitia.COBOL.Tests.File1;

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
            KeyedProgram.Procedure(SharedDescription(ddname), p =>
            {
                log.Add(p.Open(OUTPUT));
                log.Add(p.Open(IO));
                p.Move("K001");
                log.Add(p.Run(READ, KEYED));
                p.Move("K002 RUN B");
                log.Add(p.Run(WRITE));
                log.Add(p.Run(CLOSE));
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
            string ddname = DD("shr.dat");
            var log = new List<string>();
            KeyedProgram.Procedure(SharedDescription(ddname), p =>
            {
                log.Add(p.Open(OUTPUT));
                log.Add(p.Run(CLOSE));
                log.Add(p.Open(IO));
                p.Move("K001 RUN A");
                log.Add(p.Run(WRITE));
                p.Move("K001");
                log.Add(p.Run(READ, KEYED));

                log.Add(CompiledProgram.Apart(Dir, "RUNB",
                    "public static class RUNB { public static void Main(string[] a) {\n" +
                    "  System.Console.Write(Pelvitia.COBOL.Tests.KeyedFileTests.OtherRun(a[0])); } }\n",
                    ddname, Path.Combine(CompiledProgram.Bin, "Pelvitia.COBOL.Tests.dll")).Out);

                p.Move("K003 RUN A");
                log.Add(p.Run(WRITE));
                log.Add(p.Run(CLOSE));
                log.Add(p.Open(INPUT));
                string status;
                while ((status = p.Run(READ)) == "00")
                {
                    log.Add(p.Text());
                }
                log.Add(status);
                p.Run(CLOSE);
            });
            Assert.Equal(new[] { "00", "00", "00", "00", "00", "93 00 99 00 00", "00", "00", "00",
                "K001 RUN A", "K002 RUN B", "K003 RUN A", "10" }, log);
        }
    }
}
