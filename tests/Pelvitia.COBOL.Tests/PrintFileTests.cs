using System;
using System.IO;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.IO.PrintFile;
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Xunit;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// Print files as a compiled program drives them. FileInitialize.JMP5FINT builds
    /// the print file from the compiler's FMB2 (X'08' without FORMAT, X'7C' with FORMAT, X'74'
    /// presentation file); the program sets the statement code and its ADVANCING phrase in
    /// fm1stprm, the record length, and calls the JMP5* statement.
    /// </summary>
    public class PrintFileTests : TestFolder
    {
        /// <summary>
        /// fm1stprm[1] of WRITE ... AFTER ADVANCING: the line count form (the count in
        /// fm1stprm[2..3]) and the channel form, whose channel 1 in fm1stprm[3] is PAGE; X'08'
        /// added makes it BEFORE ADVANCING.
        /// </summary>
        private const byte LINES = 0x00, PAGE = 0x01, BEFORE = 0x08;

        /// <summary>fm1stprm[1] of WRITE of a control record (I1, S1) to a printer.</summary>
        private const byte CONTROL = 0x10;

        /// <summary>A main program of the 85 standard.</summary>
        private static class Program1
        {
            internal static readonly LIA Lia = CompiledProgram.Describe("PFPGM1", typeof(Program1), level: 3);
        }

        /// <summary>
        /// A print file of the program. With LINAGE the program keeps LINAGE-COUNTER in
        /// fs1lngct: OPEN sets the page with JMP5LNG2, a WRITE that does not fit the page body
        /// skips the lines JMP5LNG1 says are left and the top margin.
        /// </summary>
        private sealed class PrintFile1 : File1
        {
            private int[] linage;

            internal PrintFile1(ILI ili, byte[] fmb2)
                : base(ili, fmb2)
            {
            }

            /// <summary>OPEN OUTPUT, then the LINAGE values (body, footing, top, bottom) if any.</summary>
            internal string Open(params int[] page)
            {
                string status = base.Open(OUTPUT);
                if (page.Length == 4)
                {
                    linage = page;
                    Fmb.JMP5LNG2(Ili.ILILIAA, page[0], page[1], page[2], page[3]);
                }
                return status;
            }

            /// <summary>WRITE ... AFTER (or BEFORE) ADVANCING count LINES, or PAGE.</summary>
            internal string Write(string text, byte advancing, int count = 0)
            {
                LineSequentialFile file = Fmb as LineSequentialFile;
                ulong counter = (ulong)count + (linage == null ? 0 : file.fs1lngct);
                if (linage != null && (advancing == PAGE || counter > (ulong)linage[0]))
                {
                    count = advancing == PAGE ? 0 : Fmb.JMP5LNG1(Ili) + linage[2];
                    counter = 1;
                }
                Put(text);
                string status = Run(WRITE, advancing, (byte)count, (byte)(count >> 8 | ((advancing & PAGE) != 0 ? 1 : 0)));
                if (linage != null) file.fs1lngct = counter;
                return status;
            }
        }

        /// <summary>A print file without FORMAT, ADVANCING and LINAGE given, its name in a DD name.</summary>
        private static byte[] Report(string dd, int length = 20)
        {
            return new FileDescription(0x08, FMB1cm.FC2SQN, length, 1, "REPORT-FILE", dd).Put(3, new byte[] { 0x03 }).Extension(new byte[4]).Bytes;
        }

        /// <summary>The printer TESTPRT, printing into Dir, named in the DD name dd.</summary>
        private void TestPrinter(string dd)
        {
            Set("PELVITIA_PRINTERS", "TESTPRT");
            Set("PELVITIA_PRINTOUT", Dir);
            Set(dd, "PRTNAME:TESTPRT");
        }

        /// <summary>
        /// A report written to the text file the DD name names, with AFTER ADVANCING 1, 2 and
        /// PAGE, and LINAGE 5 LINES, TOP 1, BOTTOM 2: a line that does not fit the body moves to
        /// the next page past the bottom and top margins.
        /// </summary>
        [Fact]
        public void ReportToTextFile()
        {
            string path = Assign("PFTXT1", "report.txt");
            string result = Run.In(Program1.Lia, ili => WriteReport(ili, "PFTXT1"));
            Assert.Equal("0000000000000000000000", result);
            Assert.Equal("TITLE\n\nLINE 1\nLINE 2\nLINE 3\n\n\n\nLINE 4\nLINE 5\nLINE 6\n\fTOTAL\nEND\n", File.ReadAllText(path));
        }

        /// <summary>The report of P1, written to the DD name's print file.</summary>
        private static string WriteReport(ILI ili, string dd)
        {
            PrintFile1 f = new PrintFile1(ili, Report(dd));
            string log = f.Open(5, 4, 1, 2);
            log += f.Write("TITLE", PAGE) + f.Write("LINE 1", LINES, 2) + f.Write("LINE 2", LINES, 1) + f.Write("LINE 3", LINES, 1);
            log += f.Write("LINE 4", LINES, 2) + f.Write("LINE 5", LINES, 1) + f.Write("LINE 6", LINES, 1);
            log += f.Write("TOTAL", PAGE) + f.Write("END", LINES, 1);
            return log + f.Close();
        }

        /// <summary>
        /// WRITE ... BEFORE ADVANCING PAGE, then AFTER ADVANCING 2 LINES: the form feed owed by
        /// the first comes before the two line ends, so the second record is on line 3 of the new
        /// page.
        /// </summary>
        [Fact]
        public void AfterAdvancingAfterBeforePage()
        {
            string path = Assign("PFTXT2", "report.txt");
            string result = Run.In(Program1.Lia, ili =>
            {
                PrintFile1 f = new PrintFile1(ili, Report("PFTXT2"));
                string log = f.Open();
                log += f.Write("A", BEFORE | PAGE) + f.Write("B", LINES, 2);
                return log + f.Close();
            });
            Assert.Equal("00000000", result);
            Assert.Equal("A\n\f\n\nB\n", File.ReadAllText(path));
        }

        /// <summary>
        /// The report to PRTNAME:, a printer of the printer stand-in (IO.GDIPrint loaded by
        /// name); each page holds its lines at the positions the driver drew them: 600 dots per
        /// inch, 6 lines per inch, channel 1 on line 4. A printer the spooler does not know fails
        /// the OPEN with the status of a system error; OPEN INPUT of a printer is refused before
        /// the driver opens anything.
        /// </summary>
        [Fact]
        public void ReportToPrinter()
        {
            TestPrinter("PFPRT1");
            Set("PFPRT2", "PRTNAME:NOSUCHPRT");
            string result = Run.In(Program1.Lia, ili =>
            {
                PrintFile1 input = new PrintFile1(ili, Report("PFPRT1"));
                input.Fmb.fm1omode = 1;
                input.Fmb.JMP5OPEN(ili);
                return WriteReport(ili, "PFPRT1") + "|" + new PrintFile1(ili, Report("PFPRT2")).Open() + "|" + CompiledProgram.Text(input.Status);
            });
            Assert.Equal("0000000000000000000000|30|90", result);
            Assert.Equal("document PFPGM1\npage 1\n0 400 TITLE\n0 600 LINE 1\n0 700 LINE 2\n0 800 LINE 3\n0 1200 LINE 4\n0 1300 LINE 5\n0 1400 LINE 6\n"
                + "page 2\n0 400 TOTAL\n0 500 END\n", File.ReadAllText(Path.Combine(Dir, "TESTPRT.txt")));
        }

        /// <summary>
        /// An I1 or S1 control record starts the printer's document again; when the new document
        /// cannot start (the printer's output folder is gone), the WRITE fails with that failure,
        /// its message key naming StartDoc.
        /// </summary>
        [Theory]
        [InlineData("I10       000", 61)]
        [InlineData("S10   001", 13)]
        public void FailedRestartFailsTheControlRecord(string record, int length)
        {
            TestPrinter("PFPRT4");
            string key = null;
            string result = Run.In(Program1.Lia, ili =>
            {
                PrintFile1 f = new PrintFile1(ili, Report("PFPRT4", 80));
                string log = f.Open() + f.Write("A", LINES, 1);
                Set("PELVITIA_PRINTOUT", Path.Combine(Dir, "gone"));
                log += f.Write(record.PadRight(length), CONTROL);
                key = f.Fmb.fm1insch;
                return log + f.Close();
            });
            Assert.Equal("00009000", result);
            Assert.EndsWith("(StartDoc)", key);
        }

        /// <summary>
        /// A record with a print item whose attribute sets are chosen by a CDO (from 1): a CDO
        /// holding 0 fails the WRITE with a status, as one above the set count does; the file
        /// closes.
        /// </summary>
        [Fact]
        public void ZeroAttributeCdoFailsTheWrite()
        {
            TestPrinter("PFPRT5");
            string result = Run.In(Program1.Lia, ili =>
            {
                PrintFile1 f = new PrintFile1(ili, Report("PFPRT5"));
                LineSequentialFile file = (LineSequentialFile)f.Fmb;
                PrtItemInformation item = new PrtItemInformation(2, 4, new COBOLData(new byte[1], 0, 1), new byte[14], 0, 0);
                item.PrtAtrTableList = new int[1];
                string log = f.Open();
                file.fs1itmlref = new[] { item };
                file.fs1itmnm = 1;
                file.fs1recif = 0x80;
                return log + f.Write("B ITEM", LINES, 1) + f.Close();
            });
            Assert.Equal("009000", result);
        }

        /// <summary>
        /// A default FCB (@DefaultFCB_Name) whose text ends in a cut keyword: the first WRITE to
        /// the printer fails with a status, as for any FCB it cannot read, and the file closes.
        /// </summary>
        [Theory]
        [InlineData("LPI((6,1)),L")]
        [InlineData("SIZE(66),FOR")]
        [InlineData("CH1(4),C")]
        public void CutFcbFailsTheFirstWrite(string fcb)
        {
            TestPrinter("PFPRT3");
            Set("@DefaultFCB_Name", "FCBTST");
            Set("FCBTST", fcb);
            string result = Run.In(Program1.Lia, ili =>
            {
                PrintFile1 f = new PrintFile1(ili, Report("PFPRT3"));
                return f.Open() + f.Write("A", LINES, 1) + f.Close();
            });
            Assert.Equal("009000", result);
        }

        /// <summary>
        /// A print file with FORMAT (X'7C') or a presentation file (X'74') of the DD name: its
        /// FMB2 extension holds the length of the format name (8) at +4.
        /// </summary>
        private static byte[] Form(byte organization, string dd)
        {
            byte[] extension = new byte[32];
            BitConverter.GetBytes(8).CopyTo(extension, 4);
            return new FileDescription(organization, FMB1cm.FC2SQN, 10, 1, "FORM-FILE", dd).Extension(extension).Bytes;
        }

        /// <summary>WRITE of a form record: FORMAT IS the data item holding the format name.</summary>
        private static string WriteForm(PrintFile1 f, string format, string text)
        {
            ((PresentationFile)f.Fmb).fp1fmt = CompiledProgram.Data(format.PadRight(8));
            return f.Write(text, LINES);
        }

        /// <summary>
        /// A print file with FORMAT and a presentation file (symbolic destination PRT) each
        /// opened, three form records written and closed through the form print driver (IO.MeFtPrint
        /// loaded by name) and the form engine stand-in, which gets them in order; a format the
        /// engine does not know reaches FILE STATUS.
        /// </summary>
        [Fact]
        public void FormRecordsToFormEngine()
        {
            Set("PELVITIA_FORMS", "HEAD;ITEM");
            Set("PELVITIA_FORMOUT", Dir);
            string result = Run.In(Program1.Lia, ili =>
            {
                string log = "";
                foreach (byte organization in new byte[] { 0x7C, 0x74 })
                {
                    PrintFile1 f = new PrintFile1(ili, Form(organization, "PFFRM1"));
                    ((PresentationFile)f.Fmb).fp1symd = CompiledProgram.Data("PRT");
                    log += f.Open() + WriteForm(f, "HEAD", "REPORT") + WriteForm(f, "ITEM", "APPLES") + WriteForm(f, "ITEM", "PEARS") + f.Close() + "|";
                }
                PrintFile1 g = new PrintFile1(ili, Form(0x7C, "PFFRM1"));
                ((PresentationFile)g.Fmb).fp1symd = CompiledProgram.Data("PRT");
                return log + g.Open() + WriteForm(g, "NOFORM", "LOST") + g.Close();
            });
            Assert.Equal("0000000000|0000000000|009000", result);
            Assert.Equal("open\nHEAD REPORT\nITEM APPLES\nITEM PEARS\nclose\nopen\nHEAD REPORT\nITEM APPLES\nITEM PEARS\nclose\nopen\nclose\n",
                File.ReadAllText(Path.Combine(Dir, "forms.txt")));
        }

        /// <summary>
        /// A presentation file whose GROUP is a binary number (fm2flag4 X'10'): the group item
        /// holds the same number after each WRITE.
        /// </summary>
        [Fact]
        public void NumericGroupKeptThroughWrites()
        {
            Set("PELVITIA_FORMS", "ITEM");
            Set("PELVITIA_FORMOUT", Dir);
            string result = Run.In(Program1.Lia, ili =>
            {
                byte[] fmb2 = Form(0x74, "PFFRM2");
                fmb2[3] = 0x10;
                PrintFile1 f = new PrintFile1(ili, fmb2);
                PresentationFile p = (PresentationFile)f.Fmb;
                p.fp1symd = CompiledProgram.Data("PRT");
                p.fp1grp = new COBOLData(BitConverter.GetBytes(37), 0, 4);
                string log = f.Open() + WriteForm(f, "ITEM", "APPLES") + WriteForm(f, "ITEM", "PEARS") + f.Close();
                return log + "|" + BitConverter.ToInt32(p.fp1grp.Block, p.fp1grp.Offset);
            });
            Assert.Equal("00000000|37", result);
        }
    }
}
