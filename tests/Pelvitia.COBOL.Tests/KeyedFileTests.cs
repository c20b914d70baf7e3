using System;
using System.Collections.Generic;
using System.Text;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Subroutines;
using Xunit;
using static Pelvitia.COBOL.Tests.File1;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// Relative and indexed files (F3, F4) from the runtime's start: a compiled program builds its
    /// file blocks with FileInitialize.JMP5FINT from an FMB2 as the compiler writes it and calls
    /// the JMP5* statements, which reach the native file manager through the default driver.
    /// </summary>
    public partial class KeyedFileTests : TestFolder
    {
        #region The compiled program

        /// <summary>fm1stprm[1] of READ: a keyed READ of a dynamic access file.</summary>
        internal const byte KEYED = 0x08;
        /// <summary>fm1stprm[1] of START: the relation in bits 0x70.</summary>
        internal const byte EQ = 0x00, GE = 0x20, GT = 0x40, LT = 0x60, LE = 0x70;

        /// <summary>
        /// A program with one FD: its file block, record area, RELATIVE KEY and FILE STATUS item.
        /// The statements of a test run between the program's entry and its exit.
        /// </summary>
        internal sealed class KeyedProgram : File1
        {
            private static readonly LIA lia = CompiledProgram.Describe("KEYEDPGM", typeof(KeyedProgram));

            internal readonly COBOLData RelativeKey;

            private KeyedProgram(ILI ili, byte[] fmb2)
                : base(ili, fmb2)
            {
                if (Fmb is RelativeFile relative)
                {
                    RelativeKey = CompiledProgram.Data("0000");
                    relative.fr1relkey = RelativeKey;
                }
            }

            internal static void Procedure(byte[] fmb2, Action<KeyedProgram> statements)
            {
                Tests.Run.In(lia, ili => statements(new KeyedProgram(ili, fmb2)));
            }

            /// <summary>Writes a new file of the records: OPEN OUTPUT, a WRITE each, CLOSE, each with 00.</summary>
            internal static void WriteAll(byte[] fmb2, params string[] records)
            {
                Procedure(fmb2, p =>
                {
                    Assert.Equal("00", p.Open(OUTPUT));
                    foreach (string record in records)
                    {
                        p.Move(record);
                        Assert.Equal("00", p.Run(WRITE));
                    }
                    Assert.Equal("00", p.Run(CLOSE));
                });
            }

            /// <summary>Moves the text to the whole record area, blank padded.</summary>
            internal void Move(string text)
            {
                Put(text.PadRight(Record.Length));
            }

            internal string Text()
            {
                return CompiledProgram.Text(Record).TrimEnd();
            }

            internal int Key
            {
                get { return int.Parse(CompiledProgram.Text(RelativeKey)); }
                set { Encoding.ASCII.GetBytes(value.ToString("D4")).CopyTo(RelativeKey.Block, RelativeKey.Offset); }
            }
        }

        #endregion

        #region FMB2 as the compiler writes it

        /// <summary>
        /// A relative file with a RELATIVE KEY PIC 9(4), ASSIGNed to an environment variable.
        /// </summary>
        private static byte[] RelativeDescription(byte access, int maxrl, string ddname)
        {
            return new FileDescription(FileDescription.Relative, access, maxrl, maxrl, "KEYED-FILE", ddname).RelativeKey("REL-KEY").Bytes;
        }

        /// <summary>An indexed file with one-segment keys (FileDescription.Keys).</summary>
        internal static byte[] IndexedDescription(byte access, int maxrl, string ddname, params (int position, int length, bool duplicates)[] keys)
        {
            return new FileDescription(FileDescription.Indexed, access, maxrl, maxrl, "KEYED-FILE", ddname).Keys(keys).Bytes;
        }

        #endregion

        /// <summary>
        /// Random WRITE, keyed READ, REWRITE, DELETE, START and READ NEXT on a relative file
        /// with dynamic access, and INVALID KEY (23) for a deleted record.
        /// </summary>
        [Fact]
        public void RelativeFileRandomAccess()
        {
            byte[] fmb2 = RelativeDescription(FMB1cm.FC2DYN, 12, DD("rel.dat"));
            var log = new List<string>();
            KeyedProgram.Procedure(fmb2, p =>
            {
                log.Add(p.Open(OUTPUT));
                foreach (int key in new[] { 5, 2, 9 })
                {
                    p.Key = key;
                    p.Move("REC" + key);
                    log.Add(p.Run(WRITE));
                }
                log.Add(p.Run(CLOSE));
                log.Add(p.Open(IO));
                p.Key = 2;
                log.Add(p.Run(READ, KEYED) + " " + p.Text());
                p.Move("REC2 CHANGED");
                log.Add(p.Run(REWRITE));
                p.Key = 5;
                log.Add(p.Run(DELETE));
                log.Add(p.Run(READ, KEYED));
                p.Key = 3;
                log.Add(p.Run(START, GE));
                log.Add(p.Run(READ) + " " + p.Key + " " + p.Text());
                log.Add(p.Run(READ));
                p.Key = 2;
                log.Add(p.Run(READ, KEYED) + " " + p.Text());
                log.Add(p.Run(CLOSE));
            });
            Assert.Equal(new[] { "00", "00", "00", "00", "00", "00", "00 REC2", "00", "00", "23",
                "00", "00 9 REC9", "10", "00 REC2 CHANGED", "00" }, log);
        }

        /// <summary>
        /// WRITE in random order, READ by the primary and by the alternate key, START >=,
        /// READ NEXT in key order, a duplicate primary key (22), REWRITE and DELETE.
        /// </summary>
        [Fact]
        public void IndexedFilePrimaryAndAlternateKeys()
        {
            byte[] fmb2 = IndexedDescription(FMB1cm.FC2DYN, 16, DD("idx.dat"), (0, 4, false), (4, 4, false));
            var log = new List<string>();
            KeyedProgram.Procedure(fmb2, p =>
            {
                log.Add(p.Open(OUTPUT));
                foreach (string record in new[] { "K003ZC03", "K001ZA01", "K002ZB02" })
                {
                    p.Move(record);
                    log.Add(p.Run(WRITE));
                }
                p.Move("K002ZX99");
                log.Add(p.Run(WRITE));
                log.Add(p.Run(CLOSE));
                log.Add(p.Open(IO));
                p.Move("K003");
                log.Add(p.Run(READ, KEYED, 0, 0) + " " + p.Text());
                p.Move("    ZA01");
                log.Add(p.Run(READ, KEYED, 0, 1) + " " + p.Text());
                p.Move("K002");
                log.Add(p.Run(START, GE, 4, 0));
                log.Add(p.Run(READ) + " " + p.Text());
                p.Move("K002ZB02 NEW");
                log.Add(p.Run(REWRITE));
                log.Add(p.Run(READ) + " " + p.Text());
                log.Add(p.Run(READ));
                p.Move("K001");
                log.Add(p.Run(DELETE));
                log.Add(p.Run(READ, KEYED, 0, 0));
                p.Move("K002");
                log.Add(p.Run(READ, KEYED, 0, 0) + " " + p.Text());
                log.Add(p.Run(CLOSE));
            });
            Assert.Equal(new[] { "00", "00", "00", "00", "22", "00", "00", "00 K003ZC03", "00 K001ZA01",
                "00", "00 K002ZB02", "00", "00 K003ZC03", "10", "00", "23", "00 K002ZB02 NEW", "00" }, log);
        }

        /// <summary>Writes a relative file with records in the given slots (random access).</summary>
        private string WriteRelative(params int[] slots)
        {
            string ddname = DD("rel.dat");
            KeyedProgram.Procedure(RelativeDescription(FMB1cm.FC2RND, 8, ddname), p =>
            {
                Assert.Equal("00", p.Open(OUTPUT));
                foreach (int slot in slots)
                {
                    p.Key = slot;
                    p.Move("REC" + slot);
                    Assert.Equal("00", p.Run(WRITE));
                }
                Assert.Equal("00", p.Run(CLOSE));
            });
            return ddname;
        }

        /// <summary>
        /// START on a relative file by each relation, from a slot that holds a record and from an
        /// empty one; READ NEXT gives the record found and its number in the RELATIVE KEY.
        /// </summary>
        [Theory]
        [InlineData(EQ, 5, "00 5 REC5")]
        [InlineData(EQ, 6, "23")]
        [InlineData(GE, 3, "00 5 REC5")]
        [InlineData(GT, 5, "00 9 REC9")]
        [InlineData(GT, 9, "23")]
        [InlineData(LT, 5, "00 2 REC2")]
        [InlineData(LE, 8, "00 5 REC5")]
        [InlineData(LT, 2, "23")]
        public void RelativeStartConditions(byte relation, int key, string expected)
        {
            string ddname = WriteRelative(2, 5, 9);
            string result = null;
            KeyedProgram.Procedure(RelativeDescription(FMB1cm.FC2DYN, 8, ddname), p =>
            {
                p.Open(INPUT);
                p.Key = key;
                result = p.Run(START, relation);
                if (result == "00")
                {
                    result = p.Run(READ) + " " + p.Key + " " + p.Text();
                }
                p.Run(CLOSE);
            });
            Assert.Equal(expected, result);
        }

        /// <summary>
        /// Sequential READ of a relative file skips the empty slots, a deleted one included, and
        /// returns each record's number in the RELATIVE KEY.
        /// </summary>
        [Fact]
        public void RelativeReadNextSkipsEmptySlots()
        {
            string ddname = WriteRelative(2, 4, 5, 9);
            var log = new List<string>();
            KeyedProgram.Procedure(RelativeDescription(FMB1cm.FC2RND, 8, ddname), p =>
            {
                p.Open(IO);
                p.Key = 4;
                log.Add(p.Run(DELETE));
                p.Run(CLOSE);
            });
            KeyedProgram.Procedure(RelativeDescription(FMB1cm.FC2SQN, 8, ddname), p =>
            {
                p.Open(INPUT);
                string status;
                while ((status = p.Run(READ)) == "00")
                {
                    log.Add(p.Key + " " + p.Text());
                }
                log.Add(status);
                p.Run(CLOSE);
            });
            Assert.Equal(new[] { "00", "2 REC2", "5 REC5", "9 REC9", "10" }, log);
        }

        /// <summary>
        /// INVALID KEY on a relative file: a slot that holds no record (never written or
        /// deleted) for READ, REWRITE and DELETE (23), a slot in use for WRITE (22), and the
        /// relative key 0, which names no slot (23, for WRITE 24).
        /// </summary>
        [Theory]
        [InlineData(REWRITE, 3, "23")]
        [InlineData(DELETE, 3, "23")]
        [InlineData(READ, 4, "23")]
        [InlineData(WRITE, 5, "22")]
        [InlineData(READ, 0, "23")]
        [InlineData(WRITE, 0, "24")]
        public void RelativeInvalidKey(byte statement, int key, string expected)
        {
            string ddname = WriteRelative(2, 4, 5);
            string result = null;
            KeyedProgram.Procedure(RelativeDescription(FMB1cm.FC2RND, 8, ddname), p =>
            {
                p.Open(IO);
                p.Key = 4;
                Assert.Equal("00", p.Run(DELETE));
                p.Key = key;
                p.Move("NEW" + key);
                result = p.Run(statement);
                p.Run(CLOSE);
            });
            Assert.Equal(expected, result);
        }

        /// <summary>Writes an indexed file with keys at 0 (4 bytes) and alternate keys at 4 and 8.</summary>
        private string WriteIndexed(params string[] records)
        {
            string ddname = DD("idx.dat");
            KeyedProgram.WriteAll(IndexedKeys(FMB1cm.FC2RND, ddname), records);
            return ddname;
        }

        /// <summary>
        /// RECORD KEY at 0, ALTERNATE RECORD KEY at 4 WITH DUPLICATES, ALTERNATE RECORD KEY at 8
        /// without.
        /// </summary>
        private static byte[] IndexedKeys(byte access, string ddname)
        {
            return IndexedDescription(access, 16, ddname, (0, 4, false), (4, 4, true), (8, 4, false));
        }

        /// <summary>
        /// START on an indexed file by each relation, with a key that is there and one that is
        /// not, with a part of the key (generic START), and on an alternate key; READ NEXT gives
        /// the record found.
        /// </summary>
        [Theory]
        [InlineData(EQ, "K003", 4, 0, "00 K003B   Z3")]
        [InlineData(EQ, "K004", 4, 0, "23")]
        [InlineData(GE, "K004", 4, 0, "00 K005A   Z5")]
        [InlineData(GT, "K003", 4, 0, "00 K005A   Z5")]
        [InlineData(GT, "K005", 4, 0, "23")]
        [InlineData(LT, "K003", 4, 0, "00 K001C   Z1")]
        [InlineData(LE, "K004", 4, 0, "00 K003B   Z3")]
        [InlineData(EQ, "K00", 3, 0, "00 K001C   Z1")]
        [InlineData(GE, "B   ", 4, 1, "00 K003B   Z3")]
        [InlineData(GT, "Z3  ", 4, 2, "00 K005A   Z5")]
        public void IndexedStartConditions(byte relation, string key, byte length, byte keyno, string expected)
        {
            string ddname = WriteIndexed("K005A   Z5", "K001C   Z1", "K003B   Z3");
            string result = null;
            KeyedProgram.Procedure(IndexedKeys(FMB1cm.FC2DYN, ddname), p =>
            {
                p.Open(INPUT);
                p.Move(new string(' ', 4 * keyno) + key);
                result = p.Run(START, relation, length, keyno);
                if (result == "00")
                {
                    result = p.Run(READ) + " " + p.Text();
                }
                p.Run(CLOSE);
            });
            Assert.Equal(expected, result);
        }

        /// <summary>
        /// Duplicates on an alternate key WITH DUPLICATES: WRITE and READ say so with 02, and the
        /// duplicates come in the order written; a duplicate on an alternate key without
        /// DUPLICATES is refused (22).
        /// </summary>
        [Fact]
        public void IndexedAlternateKeyDuplicates()
        {
            string ddname = WriteIndexed("K001A   Z1", "K002B   Z2");
            var log = new List<string>();
            KeyedProgram.Procedure(IndexedKeys(FMB1cm.FC2DYN, ddname), p =>
            {
                p.Open(IO);
                p.Move("K009B   Z9");
                log.Add(p.Run(WRITE));
                p.Move("K004C   Z2");
                log.Add(p.Run(WRITE));
                p.Move("    B   ");
                log.Add(p.Run(READ, KEYED, 0, 1) + " " + p.Text());
                log.Add(p.Run(READ) + " " + p.Text());
                log.Add(p.Run(READ));
                p.Run(CLOSE);
            });
            Assert.Equal(new[] { "02", "22", "02 K002B   Z2", "00 K009B   Z9", "10" }, log);
        }

        /// <summary>
        /// INVALID KEY on an indexed file: READ by the primary and by an alternate key, REWRITE
        /// and DELETE of a key that is not there (23).
        /// </summary>
        [Theory]
        [InlineData(READ, KEYED, 0, "K002")]
        [InlineData(READ, KEYED, 1, "    X")]
        [InlineData(REWRITE, 0, 0, "K002")]
        [InlineData(DELETE, 0, 0, "K002")]
        public void IndexedKeyNotFound(byte statement, byte options, byte keyno, string record)
        {
            string ddname = WriteIndexed("K001A   Z1", "K003B   Z3");
            string result = null;
            KeyedProgram.Procedure(IndexedKeys(FMB1cm.FC2RND, ddname), p =>
            {
                p.Open(IO);
                p.Move(record);
                result = p.Run(statement, options, 0, keyno);
                p.Run(CLOSE);
            });
            Assert.Equal("23", result);
        }

        /// <summary>
        /// The file access functions (I$IO, called by the program) read by key an indexed
        /// file the program wrote, and the program reads by key the record they wrote.
        /// </summary>
        [Fact]
        public void FileAccessSharesIndexedFiles()
        {
            string ddname = WriteIndexed("K005A   Z5", "K001C   Z1", "K003B   Z3");
            COBOLData name = CompiledProgram.Data(System.Environment.GetEnvironmentVariable(ddname).PadRight(200));
            var log = new List<string>();
            KeyedProgram.Procedure(IndexedKeys(FMB1cm.FC2DYN, ddname), p =>
            {
                int fh = I_IO.Procedure(1, name, 2);
                COBOLData rec = CompiledProgram.Data("K003".PadRight(16));
                log.Add(I_IO.Procedure(5, fh, rec, (short)0) + " " + CompiledProgram.Text(rec).TrimEnd());
                rec = CompiledProgram.Data("    A".PadRight(16));
                log.Add(I_IO.Procedure(5, fh, rec, (short)1) + " " + CompiledProgram.Text(rec).TrimEnd());
                rec = CompiledProgram.Data("K004D   Z4".PadRight(16));
                log.Add(I_IO.Procedure(9, fh, rec, (short)0).ToString());
                log.Add(I_IO.Procedure(2, fh).ToString());

                log.Add(p.Open(INPUT));
                p.Move("K004");
                log.Add(p.Run(READ, KEYED, 0, 0) + " " + p.Text());
                p.Move("    D");
                log.Add(p.Run(READ, KEYED, 0, 1) + " " + p.Text());
                p.Run(CLOSE);
            });
            Assert.Equal(new[] { "16 K003B   Z3", "16 K005A   Z5", "0", "0", "00",
                "00 K004D   Z4", "00 K004D   Z4" }, log);
        }
    }
}
