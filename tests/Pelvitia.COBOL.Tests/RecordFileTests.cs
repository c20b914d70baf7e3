using System;
using System.IO;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Xunit;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// Record sequential and line sequential files, the file status and EXTERNAL
    /// files, as a compiled program drives them: FileInitialize.JMP5FINT builds the file blocks
    /// from the compiler's FMB2, the program points them at its record area and FILE STATUS item,
    /// sets the open mode, the statement code and the record length, moves "00" to the status and
    /// calls the JMP5* statement. The files go through the default driver (IO.CobolFile, loaded by
    /// name), MiddleFrame and NativeFrame to the native file manager.
    /// </summary>
    public class RecordFileTests : TestFolder
    {
        /// <summary>
        /// A main program compiled under the 85 standard (option byte 4 is 3, whose file status
        /// table FileCommon.JMP5IOER uses).
        /// </summary>
        private static class Program1
        {
            internal static readonly LIA Lia = CompiledProgram.Describe("RFPGM1", typeof(Program1), level: 3);
        }

        /// <summary>A subprogram, called by Program1.</summary>
        private static class Program2
        {
            internal static readonly LIA Lia = CompiledProgram.Describe("RFPGM2", typeof(Program2), main: false);
        }

        /// <summary>A main program of the older standard (option byte 4 is 0).</summary>
        private static class Program74
        {
            internal static readonly LIA Lia = CompiledProgram.Describe("RFPGM74", typeof(Program74));
        }

        private static byte[] Sequential(int max, int min, string fd, string dd, byte flag2 = 0, byte lockMode = 0)
        {
            return new FileDescription(FileDescription.Sequential, FMB1cm.FC2SQN, max, min, fd, dd, 0, flag2, lockMode).Bytes;
        }

        [Fact]
        public void SequentialWriteReadAtEndExtend()
        {
            string path = Assign("RFSEQ1", "seq1.dat");
            string result = Run.In(Program1.Lia, ili =>
            {
                File1 f = new File1(ili, Sequential(8, 8, "SEQ-FILE", "RFSEQ1"));
                string log = f.Open(3);
                log += "|" + f.Write("RECORD01") + f.Write("RECORD02") + f.Write("RECORD03") + f.Close();
                log += "|" + f.Open(1) + "|" + f.Read() + "|" + f.Read() + "|" + f.Read();
                // READ ... AT END: the program takes its AT END phrase when fm1sttu1 has 0x40.
                log += "|" + f.Read(0x40).Substring(0, 2) + ((f.Fmb.fm1sttu1 & 0x40) != 0 ? " AT END" : "") + "|" + f.Close();
                log += "|" + f.Open(4) + f.Write("RECORD04") + f.Close();
                return log;
            });
            Assert.Equal("00|00000000|00|00 RECORD01|00 RECORD02|00 RECORD03|10 AT END|00|000000", result);
            Assert.Equal("RECORD01RECORD02RECORD03RECORD04", File.ReadAllText(path));
        }

        [Fact]
        public void ModInTheAssignmentKeepsTheRecords()
        {
            string path = Assign("RFMOD1", "kept.dat");
            File.WriteAllText(path, "OLDREC01");
            Set("RFMOD1", path + ",,MOD");
            string result = Run.In(Program1.Lia, ili =>
            {
                File1 f = new File1(ili, Sequential(8, 8, "MOD-FILE", "RFMOD1"));
                return f.Open(3) + f.Write("NEWREC01") + f.Close();
            });
            Assert.Equal("000000", result);
            Assert.Equal("OLDREC01NEWREC01", File.ReadAllText(path));
        }

        [Fact]
        public void ConcatReadsTheMembersOneAfterAnother()
        {
            string a = Assign("RFCAT1", "a.dat"), b = Path.Combine(Dir, "b.dat");
            File.WriteAllText(a, "AREC0001AREC0002");
            File.WriteAllText(b, "BREC0001");
            Set("RFCAT1", "x,,CONCAT(" + a + " " + b + ")");
            string result = Run.In(Program1.Lia, ili =>
            {
                File1 f = new File1(ili, Sequential(8, 8, "CAT-FILE", "RFCAT1"));
                return f.Open(1) + "|" + f.Read() + "|" + f.Read() + "|" + f.Read() + "|" + f.Read().Substring(0, 2) + "|" + f.Close();
            });
            Assert.Equal("00|00 AREC0001|00 AREC0002|00 BREC0001|10|00", result);
        }

        [Fact]
        public void LineSequentialFileIsText()
        {
            string path = Assign("RFLSQ1", "lines.txt");
            string written = null;
            string result = Run.In(Program1.Lia, ili =>
            {
                File1 f = new File1(ili, new FileDescription(FileDescription.LineSequential, FMB1cm.FC2SQN, 10, 1, "LSQ-FILE", "RFLSQ1")
                    .Extension(new byte[4]).Bytes);
                string log = f.Open(3) + f.Write("FIRST LINE") + f.Write("SECOND") + f.Close();
                written = File.ReadAllText(path);
                File.AppendAllText(path, "THIRD\r\n");
                log += "|" + f.Open(1) + "|" + f.Read() + "|" + f.Read() + "|" + f.Read() + "|" + f.Read().Substring(0, 2) + "|" + f.Close();
                return log;
            });
            Assert.Equal("FIRST LINE\nSECOND\n", written);
            Assert.Equal("00000000|00|00 FIRST LINE|00 SECOND    |00 THIRD     |10|00", result);
        }

        /// <summary>A main program whose national items are UCS-2 (option byte 7 is 1).</summary>
        private static class ProgramUcs2
        {
            internal static readonly LIA Lia = CompiledProgram.Describe("RFPGMN", typeof(ProgramUcs2), code: 1, level: 3);
        }

        /// <summary>
        /// A line sequential file of national records (X'80' in its extension): a line shorter
        /// than the record is padded with the national blank (20 00) in pairs, an odd byte left
        /// at the end with the alphanumeric blank, within the record area.
        /// </summary>
        [Fact]
        public void NationalLineSequentialRecordIsPaddedWithinTheRecord()
        {
            Assign("RFLSQN", "national.txt");
            string result = Run.In(ProgramUcs2.Lia, ili =>
            {
                File1 f = new File1(ili, new FileDescription(FileDescription.LineSequential, FMB1cm.FC2SQN, 10, 1, "LSQ-FILE", "RFLSQN")
                    .Extension(new byte[] { 0x80, 0, 0, 0 }).Bytes);
                string log = f.Open(3) + f.Write("ABC") + f.Write("ABCD") + f.Close();
                return log + "|" + f.Open(1) + "|" + f.Read() + "|" + f.Read() + "|" + f.Close();
            });
            Assert.Equal("00000000|00|00 ABC \0 \0 \0 |00 ABCD \0 \0 \0|00", result);
        }

        [Fact]
        public void MissingFileGivesStatus35AndUseProcedure()
        {
            Assign("RFMIS1", "missing.dat");
            string result = Run.In(Program1.Lia, ili =>
            {
                File1 f = new File1(ili, Sequential(8, 8, "MIS-FILE", "RFMIS1"));
                f.Fmb.fm1uselist = new[] { 3, -1, -1, -1, -1 };
                string log = f.Open(1) + f.Fmb.fm1usenum;
                return log + "|" + f.Read().Substring(0, 2);
            });
            Assert.Equal("353|47", result);
        }

        [Fact]
        public void ExternalFileSharedByTwoPrograms()
        {
            string path = Assign("RFEXT1", "external.dat");
            FMB1cm inCalled = null;
            string result = Run.In(Program1.Lia, ili =>
            {
                File1 f = File1.External(ili, Sequential(6, 6, "RF-EXT-FILE", "RFEXT1"));
                string log = f.Open(3) + f.Write("MAIN01");
                log += "|" + Run.In(Program2.Lia, ili2 =>
                {
                    // The called program's own description names the same file.
                    File1 g = File1.External(ili2, Sequential(6, 6, "RF-EXT-FILE", "RFEXT1"));
                    inCalled = g.Fmb;
                    return CompiledProgram.Text(g.Record) + g.Write("CALL02");
                });
                return log + "|" + (inCalled == f.Fmb) + f.Close();
            });
            Assert.Equal("0000|MAIN0100|True00", result);
            Assert.Equal("MAIN01CALL02", File.ReadAllText(path));
        }

        /// <summary>
        /// An OPTIONAL file missing at OPEN: INPUT opens it as an empty file without creating it,
        /// EXTEND creates it. The status table is the one of the program's standard.
        /// </summary>
        [Theory]
        [InlineData(true, 1, "05|10|46|00", false)]
        [InlineData(false, 1, "00|10|90|00", false)]
        [InlineData(true, 4, "05|00|00", true)]
        public void OptionalFileMissingAtOpen(bool standard85, byte mode, string expected, bool created)
        {
            string path = Assign("RFOPT1", "optional.dat");
            string result = Run.In(standard85 ? Program1.Lia : Program74.Lia, ili =>
            {
                File1 f = new File1(ili, Sequential(4, 4, "OPT-FILE", "RFOPT1", flag2: FMB1cm.NF171C));
                string log = f.Open(mode);
                if (mode == 1)
                {
                    return log + "|" + f.Read().Substring(0, 2) + "|" + f.Read().Substring(0, 2) + "|" + f.Close();
                }
                return log + "|" + f.Write("DATA") + "|" + f.Close();
            });
            Assert.Equal(expected, result);
            Assert.Equal(created, File.Exists(path));
        }

        /// <summary>
        /// Variable-length records (fm2flag2 0x08, with the length of a READ returned, 0x04):
        /// each record is kept with its length; the program's minimum and maximum bound WRITE
        /// (44), REWRITE keeps the length (44), a record longer than the reading program's
        /// maximum is cut (04).
        /// </summary>
        [Fact]
        public void VariableLengthRecords()
        {
            string path = Assign("RFVAR1", "variable.dat");
            byte[] bytes = null;
            string result = Run.In(Program1.Lia, ili =>
            {
                File1 f = new File1(ili, Sequential(10, 2, "VAR-FILE", "RFVAR1", flag2: 0x0C));
                string log = f.Open(3) + f.Write("AB") + f.Write("ABCDEFGHIJ") + "|" + f.Write("A") + "|" + f.Write("ABCDEFGHIJK") + "|" + f.Close();
                bytes = File.ReadAllBytes(path);
                log += "|" + f.Open(2) + f.Read().Substring(0, 2) + f.Fmb.fm1crecl + "|" + f.Rewrite("XYZ") + "|" + f.Close();
                File1 g = new File1(ili, Sequential(5, 2, "VAR-FILE", "RFVAR1", flag2: 0x0C));
                log += "|" + g.Open(1) + g.Read() + g.Fmb.fm1crecl + "|" + g.Read() + g.Fmb.fm1crecl + "|" + g.Close();
                return log;
            });
            Assert.Equal("000000|44|44|00|00002|44|00|0000 AB   2|04 ABCDE5|00", result);
            Assert.Equal("02-00-00-00-41-42-0A-00-00-00-41-42-43-44-45-46-47-48-49-4A", BitConverter.ToString(bytes));
        }

        /// <summary>
        /// OPEN refused: the file is held exclusively by another file connector (93), the file is
        /// already open (41), the DD name is not set (91), the name is no file (90).
        /// </summary>
        [Fact]
        public void OpenRefusedReachesStatus()
        {
            Assign("RFLCK1", "locked.dat");
            Set("RFLCK2", Dir);
            string result = Run.In(Program1.Lia, ili =>
            {
                File1 owner = new File1(ili, Sequential(4, 4, "LCK-FILE", "RFLCK1", lockMode: 2));
                File1 other = new File1(ili, Sequential(4, 4, "LCK-FILE2", "RFLCK1"));
                File1 unset = new File1(ili, Sequential(4, 4, "NODD-FILE", "RFNODD1"));
                File1 folder = new File1(ili, Sequential(4, 4, "DIR-FILE", "RFLCK2"));
                return owner.Open(3) + "|" + other.Open(1) + "|" + owner.Open(3) + "|" + owner.Close()
                    + "|" + unset.Open(1) + "|" + folder.Open(1);
            });
            Assert.Equal("00|93|41|00|91|90", result);
        }

        /// <summary>A relative file with a RELATIVE KEY, whose name FMBE keeps.</summary>
        private static byte[] Relative(string fd, string keyName, int max)
        {
            return new FileDescription(FileDescription.Relative, FMB1cm.FC2DYN, max, max, fd, "RFEXT2").RelativeKey(keyName).Bytes;
        }

        /// <summary>
        /// Every declaration of an EXTERNAL file must match the first one: the common attributes
        /// (the maximum record length) and, for a relative file, the RELATIVE KEY's name kept in
        /// the registry entry. A mismatch ends the run unit with message 22 naming the attribute.
        /// </summary>
        [Theory]
        [InlineData("RF-REL-EXT1", "REL-KEY", 9, "MAXRL")]
        [InlineData("RF-REL-EXT2", "REL-KEX", 8, "REL-NAME")]
        public void ExternalDeclarationsMustMatch(string fd, string keyName, int max, string attribute)
        {
            string result = Run.In(Program1.Lia, ili =>
            {
                File1 first = File1.External(ili, Relative(fd, "REL-KEY", 8));
                return Run.In(Program2.Lia, ili2 =>
                {
                    File1 same = File1.External(ili2, Relative(fd, "REL-KEY", 8));
                    COBOLRuntimeException e = Assert.Throws<COBOLRuntimeException>(() => File1.External(ili2, Relative(fd, keyName, max)));
                    return (same.Fmb == first.Fmb) + " " + e.Message.Substring(e.Message.IndexOf("EXTERNAL"));
                });
            });
            Assert.Equal("True EXTERNAL file '" + fd + "' of PGM=RFPGM2 does not match its declaration in PGM=RFPGM1. " + attribute, result);
        }
    }
}
