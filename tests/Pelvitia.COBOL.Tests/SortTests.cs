using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.Sort;
using Xunit;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// SORT and MERGE as a compiled program drives them: it makes the Sort from its SMB1
    /// block, hands it the SMB2 block (flags, USING count, key table), the output area and the
    /// record area, and calls JMP6SOMG with the open, end-of-input and close bits of sm0flag1,
    /// JMP6RELS for RELEASE and JMP6RETN for RETURN. USING and GIVING files are read and written
    /// by the program through the record-file drivers. The Sort loads the driver "Sort" (022) by
    /// name, which calls the native sort engine (libF5FHSORT.so) through 009's NativeSort.
    /// </summary>
    public class SortTests : TestFolder
    {
        private static readonly LIA Lia = CompiledProgram.Describe("SRTPGM1", typeof(SortTests));

        // sm0flag1 bits; SMB1 and SMB2 flags; key sequence, attribute and sign codes
        private const byte SRT = 128, SWAC_INIT = 8, FAL = 4, END = 2;
        private const byte FIX = 128, STA = 32, IRC = 32, ORC = 16, EQL = 8;
        private const byte ASC = 0, DSC = 1, CH1 = 0x81, ZDL = 0x2e, PDL = 0x08, SGN = 128;

        /// <summary>
        /// One SORT or MERGE statement with its blocks as the compiler writes them: SMB1 (flags,
        /// maximum and minimum record length), SMB2 (flags, number of USING files, number of keys,
        /// offset of the key table; 12 bytes a key: position from 1, length, sequence, attribute,
        /// sign), the 24-byte output area (status at +20), the record area and the program's
        /// collating table (none: null). Each key is { position, length, sequence, attribute, sign }.
        /// </summary>
        private sealed class Statement
        {
            private readonly ILI ili;
            internal readonly Sort Sort;

            internal Statement(ILI ili, bool sort, byte smb1flag, int length, byte smb2flag, short files, byte[] table, params int[][] keys)
            {
                this.ili = ili;
                byte[] smb1 = new byte[52];
                smb1[0] = smb1flag;
                BitConverter.GetBytes(length).CopyTo(smb1, 4);
                BitConverter.GetBytes(length).CopyTo(smb1, 8);
                byte[] smb2 = new byte[16 + 12 * keys.Length];
                smb2[0] = smb2flag;
                BitConverter.GetBytes(files).CopyTo(smb2, 2);
                BitConverter.GetBytes((short)keys.Length).CopyTo(smb2, 4);
                BitConverter.GetBytes((short)16).CopyTo(smb2, 8);
                for (int i = 0; i < keys.Length; i++)
                {
                    BitConverter.GetBytes(keys[i][0]).CopyTo(smb2, 16 + 12 * i);
                    BitConverter.GetBytes(keys[i][1]).CopyTo(smb2, 20 + 12 * i);
                    smb2[24 + 12 * i] = (byte)keys[i][2];
                    smb2[25 + 12 * i] = (byte)keys[i][3];
                    smb2[26 + 12 * i] = (byte)keys[i][4];
                }
                Sort = new Sort(new COBOLData(smb1, 0, smb1.Length));
                Sort.sm0smb2p = new COBOLData(smb2, 0, smb2.Length);
                Sort.sm0stopa = new COBOLData(new byte[24], 0, 24);
                Sort.sm0sraad = CompiledProgram.Item(length);
                if (table != null) Sort.sm0cvtad = new COBOLData(table, 0, table.Length);
                Sort.sm0flag1 = (byte)((sort ? SRT : 0) | SWAC_INIT);
                Sort.JMP6SOMG(ili);
            }

            internal void Release(COBOLData record)
            {
                Sort.JMP6RELS(ili, record);
            }

            /// <summary>The end of the input (of a MERGE: of the input file named in sm0mgfno).</summary>
            internal void End()
            {
                Sort.sm0flag1 |= END;
                Sort.JMP6SOMG(ili);
            }

            /// <summary>RETURN: the record, or null AT END.</summary>
            internal string Return()
            {
                return Sort.JMP6RETN(ili) == 2 ? Latin(Sort.sm0sraad) : null;
            }

            internal void Close()
            {
                Sort.sm0flag1 |= FAL;
                Sort.JMP6SOMG(ili);
            }
        }

        private static string Latin(COBOLData item)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < item.Length; i++) text.Append((char)item.Block[item.Offset + i]);
            return text.ToString();
        }

        private static COBOLData Record(string latin)
        {
            byte[] block = new byte[latin.Length];
            for (int i = 0; i < block.Length; i++) block[i] = (byte)latin[i];
            return new COBOLData(block, 0, block.Length);
        }

        /// <summary>DEPT PIC XX, AMOUNT PIC S9(5) PACKED-DECIMAL, NAME PIC X(5).</summary>
        private static string Employee(string dept, int amount, string name)
        {
            string digits = Math.Abs(amount).ToString("D5");
            int[] nibbles = new int[6];
            for (int i = 0; i < 5; i++) nibbles[i] = digits[i] - '0';
            nibbles[5] = amount < 0 ? 0x0D : 0x0C;
            return dept + (char)(nibbles[0] << 4 | nibbles[1]) + (char)(nibbles[2] << 4 | nibbles[3])
                + (char)(nibbles[4] << 4 | nibbles[5]) + name;
        }

        private static string Show(string record)
        {
            int amount = 0;
            for (int i = 2; i < 5; i++)
            {
                amount = amount * 10 + (record[i] >> 4);
                if (i < 4) amount = amount * 10 + (record[i] & 0x0F);
            }
            return record.Substring(0, 2) + " " + ((record[4] & 0x0F) == 0x0D ? -amount : amount) + " " + record.Substring(5);
        }

        private static readonly string[] Employees =
        {
            Employee("B1", 250, "REC01"), Employee("A1", -30, "REC02"), Employee("C1", 100, "REC03"),
            Employee("B1", -75, "REC04"), Employee("A1", 500, "REC05"), Employee("C1", 100, "REC06"),
            Employee("B1", 0, "REC07"), Employee("A1", -30, "REC08"), Employee("C1", -1, "REC09"),
            Employee("B1", 1000, "REC10"), Employee("A1", 7, "REC11"), Employee("C1", 42, "REC12"),
        };

        /// <summary>
        /// SORT ... ON DESCENDING KEY DEPT ASCENDING KEY AMOUNT WITH DUPLICATES IN ORDER: once with
        /// an INPUT and an OUTPUT PROCEDURE (RELEASE, RETURN), once USING and GIVING files. Equal
        /// keys keep their input order; the RETURN after the last record is AT END, and one more
        /// RETURN is an error the status (SM1F_STA) reports.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SortOnTwoKeysWithEquals(bool usingGiving)
        {
            string input = Assign("SRTIN1", "in.dat"), output = Assign("SRTOUT1", "out.dat");
            File.WriteAllBytes(input, Array.ConvertAll(string.Concat(Employees).ToCharArray(), c => (byte)c));
            List<string> sorted = new List<string>();
            string result = Run.In(Lia, ili =>
            {
                Statement s = new Statement(ili, true, FIX | STA, 10, IRC | ORC | EQL, (short)(usingGiving ? 1 : 0), null,
                    new[] { 1, 2, DSC, CH1, 0 }, new[] { 3, 3, ASC, PDL, SGN });
                if (usingGiving)
                {
                    File1 f = new File1(ili, new FileDescription(FileDescription.Sequential, FMB1cm.FC2SQN, 10, 10, "IN-FILE", "SRTIN1").Bytes);
                    f.Open(1);
                    while (f.Read().StartsWith("00")) s.Release(f.Record);
                    f.Close();
                }
                else
                {
                    foreach (string e in Employees) s.Release(Record(e));
                }
                s.End();
                File1 g = usingGiving ? new File1(ili, new FileDescription(FileDescription.Sequential, FMB1cm.FC2SQN, 10, 10, "OUT-FILE", "SRTOUT1").Bytes) : null;
                g?.Open(3);
                for (string r = s.Return(); r != null; r = s.Return())
                {
                    if (g == null) sorted.Add(r); else g.Write(r);
                }
                g?.Close();
                string atEnd = "AT END " + s.Sort.sm0stats;
                s.Return();
                atEnd += " then " + s.Sort.sm0stats;
                s.Close();
                return atEnd;
            });
            if (usingGiving)
            {
                string written = new string(Array.ConvertAll(File.ReadAllBytes(output), b => (char)b));
                for (int i = 0; i < written.Length; i += 10) sorted.Add(written.Substring(i, 10));
            }
            Assert.Equal("C1 -1 REC09|C1 42 REC12|C1 100 REC03|C1 100 REC06|B1 -75 REC04|B1 0 REC07|B1 250 REC01|B1 1000 REC10|"
                + "A1 -30 REC02|A1 -30 REC08|A1 7 REC11|A1 500 REC05", string.Join("|", sorted.ConvertAll(Show)));
            Assert.Equal("AT END SM0NORML then SM0ERROR", result);
        }

        /// <summary>
        /// MERGE ... ON ASCENDING KEY AMOUNT (PIC S9(3), sign over the last digit) USING two sorted
        /// files: RETURN asks for the next record of the input in sm0mgfno (1) until it hands a
        /// merged record (2) or the end (0); equal keys come from the first file first.
        /// </summary>
        [Fact]
        public void MergeTwoSortedFiles()
        {
            File.WriteAllText(Assign("SRTMRG1", "in1.dat"), "01RF1A 00UF1B 00CF1C 04@F1D ");
            File.WriteAllText(Assign("SRTMRG2", "in2.dat"), "00WF2A 00CF2B 01EF2C ");
            string result = Run.In(Lia, ili =>
            {
                Statement m = new Statement(ili, false, FIX, 7, ORC, 2, null, new[] { 1, 3, ASC, ZDL, SGN });
                File1[] inputs =
                {
                    new File1(ili, new FileDescription(FileDescription.Sequential, FMB1cm.FC2SQN, 7, 7, "IN-1", "SRTMRG1").Bytes),
                    new File1(ili, new FileDescription(FileDescription.Sequential, FMB1cm.FC2SQN, 7, 7, "IN-2", "SRTMRG2").Bytes),
                };
                foreach (File1 f in inputs) f.Open(1);
                List<string> merged = new List<string>();
                for (int r = m.Sort.JMP6RETN(ili); r != 0; r = m.Sort.JMP6RETN(ili))
                {
                    if (r == 2)
                    {
                        merged.Add(Latin(m.Sort.sm0sraad).Substring(3, 3));
                    }
                    else if (inputs[m.Sort.sm0mgfno].Read().StartsWith("00"))
                    {
                        m.Release(inputs[m.Sort.sm0mgfno].Record);
                    }
                    else
                    {
                        m.End();
                    }
                }
                foreach (File1 f in inputs) f.Close();
                m.Close();
                return string.Join(" ", merged);
            });
            Assert.Equal("F1A F2A F1B F1C F2B F2C F1D", result);
        }

        /// <summary>
        /// SORT ... COLLATING SEQUENCE: the character key is ranked by the program's table (here
        /// a, A, b, B), which the driver hands the engine with the key.
        /// </summary>
        [Fact]
        public void SortByCollatingSequence()
        {
            byte[] table = new byte[256];
            for (int i = 0; i < table.Length; i++) table[i] = (byte)i;
            table['a'] = 0x41;
            table['A'] = 0x42;
            table['b'] = 0x43;
            table['B'] = 0x44;
            string result = Run.In(Lia, ili =>
            {
                Statement s = new Statement(ili, true, FIX, 2, IRC | ORC, 0, table, new[] { 1, 1, ASC, CH1, 0 });
                foreach (string r in new[] { "B1", "a2", "b3", "A4" }) s.Release(CompiledProgram.Data(r));
                s.End();
                string sorted = s.Return() + s.Return() + s.Return() + s.Return();
                s.Close();
                return sorted;
            });
            Assert.Equal("a2A4b3B1", result);
        }

        /// <summary>
        /// A SORT whose open the engine refuses (a key past the end of the record; the status,
        /// SM1F_STA, reports it) is closed by the next call, which gives the engine back: the next
        /// SORT of the run unit sorts.
        /// </summary>
        [Fact]
        public void SortAfterRefusedOpen()
        {
            string result = Run.In(Lia, ili =>
            {
                Statement refused = new Statement(ili, true, FIX | STA, 2, IRC | ORC, 0, null, new[] { 1, 3, ASC, CH1, 0 });
                string status = refused.Sort.sm0stats + " ";
                refused.Close();
                Statement s = new Statement(ili, true, FIX, 2, IRC | ORC, 0, null, new[] { 1, 2, ASC, CH1, 0 });
                foreach (string r in new[] { "B1", "A2" }) s.Release(CompiledProgram.Data(r));
                s.End();
                status += s.Return() + s.Return();
                s.Close();
                return status;
            });
            Assert.Equal("SM0ERROR A2B1", result);
        }
    }
}
