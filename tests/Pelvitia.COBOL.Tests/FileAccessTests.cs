using System;
using System.IO;
using System.Text;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Subroutines;
using Xunit;
using static Pelvitia.COBOL.Tests.CompiledProgram;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// Record files by handle (I$IO, R$IO, S$IO), called by a compiled program; CompatibleA
    /// reaches the file access functions of the native file manager. The file utility
    /// (COB_FILE_*), through the FileUtility driver, on the same files.
    /// </summary>
    public class FileAccessTests : TestFolder
    {
        private static class FAPROG
        {
            private static readonly LIA lia = Describe("FAPROG", typeof(FAPROG));

            internal static void Procedure(Action<ILI> body)
            {
                Run.In(lia, body);
            }
        }

        /// <summary>A PIC X(n) file name item, blank padded as a program holds it.</summary>
        private COBOLData Name(string file)
        {
            return Data(Path.Combine(Dir, file).PadRight(120));
        }

        private static void Move(COBOLData item, string text)
        {
            Data(text.PadRight(item.Length)).Block.CopyTo(item.Block, item.Offset);
        }

        /// <summary>
        /// I$IO on an indexed file made with a primary key (4 bytes at 0) and an alternate key
        /// with duplicates (3 bytes at 11): write, read by key, read next, rewrite, delete, and the
        /// errno of a key that is not there.
        /// </summary>
        [Fact]
        public void IndexedFileByHandle()
        {
            FAPROG.Procedure(ili =>
            {
                COBOLData name = Name("idx.dat");
                Assert.Equal(0, I_IO.Procedure(3, name, Item(1), Item(1), Data("20,20,2"), Data("1,0,4,0,1,1,3,11")));
                int fh = I_IO.Procedure(1, name, 2);
                Assert.True(fh >= 0);
                COBOLData rec = Item(20);
                foreach (string r in new[] { "0003 CHARL RED", "0001 ALPHA RED", "0002 BRAVO BLU" })
                {
                    Move(rec, r);
                    Assert.Equal(0, I_IO.Procedure(9, fh, rec, (short)0));
                }
                Move(rec, "0001 ALPHA RED");
                Assert.Equal(1, I_IO.Procedure(9, fh, rec, (short)0));
                Assert.Equal(7, C_F_ERRNO.Procedure());

                Move(rec, "0002");
                Assert.Equal(20, I_IO.Procedure(5, fh, rec, (short)0));
                Assert.Equal("0002 BRAVO BLU      ", Text(rec));
                Assert.Equal(20, I_IO.Procedure(6, fh, rec));
                Assert.Equal("0003 CHARL RED      ", Text(rec));

                // by the alternate key: the first of the duplicates, then the next one
                Move(rec, "           RED");
                Assert.Equal(20, I_IO.Procedure(5, fh, rec, (short)1));
                Assert.Equal("0003 CHARL RED      ", Text(rec));
                Assert.Equal(20, I_IO.Procedure(6, fh, rec));
                Assert.Equal("0001 ALPHA RED      ", Text(rec));

                Move(rec, "0003 CHARL GRN");
                Assert.Equal(0, I_IO.Procedure(10, fh, rec, (short)0));
                Move(rec, "0001");
                Assert.Equal(0, I_IO.Procedure(11, fh, rec));
                Assert.Equal(0, I_IO.Procedure(5, fh, rec, (short)0));
                Assert.Equal(8, C_F_ERRNO.Procedure());
                Assert.Equal(111, C_COBFA_ERRNO.Procedure());
                Assert.Equal(23, C_COBFA_STAT.Procedure());

                Move(rec, "0003");
                Assert.Equal(20, I_IO.Procedure(5, fh, rec, (short)0));
                Assert.Equal("0003 CHARL GRN      ", Text(rec));
                Assert.Equal(0, I_IO.Procedure(2, fh));
                Assert.Equal(1, I_IO.Procedure(2, fh));

                COBOLData info = Item(40);
                fh = I_IO.Procedure(1, name, 0, Data("20,20,2"));
                Assert.Equal(0, I_IO.Procedure(4, fh, -1, info));
                Assert.Equal("00020,00000,002", Text(info).TrimEnd());
                Assert.Equal(0, I_IO.Procedure(4, fh, 1, info));
                Assert.Equal("01,1,003,00011", Text(info).TrimEnd());
                Assert.Equal(0, I_IO.Procedure(2, fh));
                Assert.Equal(-1, I_IO.Procedure(1, name, 0, Data("20,20,3")));
                Assert.Equal(2, C_F_ERRNO.Procedure());
            });
        }

        /// <summary>R$IO on a relative file: write by number, read, start, next, rewrite, delete.</summary>
        [Fact]
        public void RelativeFileByHandle()
        {
            FAPROG.Procedure(ili =>
            {
                COBOLData name = Name("rel.dat");
                Assert.Equal(0, R_IO.Procedure(3, name, Data("10,10")));
                int fh = R_IO.Procedure(1, name, 2, 10, 10);
                Assert.True(fh >= 0);
                COBOLData rec = Item(10);
                Move(rec, "THIRD");
                Assert.Equal(0, R_IO.Procedure(8, fh, rec, 10, 3));
                Move(rec, "FIFTH");
                Assert.Equal(0, R_IO.Procedure(8, fh, rec, 10, 5));
                Assert.Equal(1, R_IO.Procedure(8, fh, rec, 10, 5));
                Assert.Equal(7, C_F_ERRNO.Procedure());

                Assert.Equal(0, R_IO.Procedure(4, fh, rec, 4));
                Assert.Equal(8, C_F_ERRNO.Procedure());
                Assert.Equal(11, R_IO.Procedure(4, fh, rec, 3));
                Assert.Equal("THIRD     ", Text(rec));

                int key = 4;
                Assert.Equal(0, R_IO.Procedure(7, fh, ref key, 1));
                Assert.Equal(5, key);
                Assert.Equal(11, R_IO.Procedure(5, fh, rec));
                Assert.Equal("FIFTH     ", Text(rec));
                Assert.Equal(0, R_IO.Procedure(5, fh, rec));
                Assert.Equal(8, C_F_ERRNO.Procedure());

                Move(rec, "THREE");
                Assert.Equal(0, R_IO.Procedure(9, fh, rec, 10, 3));
                Assert.Equal(0, R_IO.Procedure(10, fh, 5));
                Assert.Equal(1, R_IO.Procedure(10, fh, 5));
                key = 1;
                Assert.Equal(0, R_IO.Procedure(7, fh, ref key, 1));
                Assert.Equal(11, R_IO.Procedure(5, fh, rec));
                Assert.Equal("THREE     ", Text(rec));
                Assert.Equal(0, R_IO.Procedure(5, fh, rec));
                Assert.Equal(0, R_IO.Procedure(2, fh));
            });
        }

        /// <summary>R$IO write with record number -1 appends: on an empty file it writes record 1.</summary>
        [Fact]
        public void RelativeFileWriteAtEnd()
        {
            FAPROG.Procedure(ili =>
            {
                COBOLData name = Name("relend.dat");
                Assert.Equal(0, R_IO.Procedure(3, name, Data("10,10")));
                int fh = R_IO.Procedure(1, name, 2, 10, 10);
                Assert.True(fh >= 0);
                COBOLData rec = Item(10);
                Move(rec, "FIRST");
                Assert.Equal(0, R_IO.Procedure(8, fh, rec, 10, -1));
                Move(rec, "SECOND");
                Assert.Equal(0, R_IO.Procedure(8, fh, rec, 10, -1));
                Assert.Equal(11, R_IO.Procedure(4, fh, rec, 1));
                Assert.Equal("FIRST     ", Text(rec));
                Assert.Equal(11, R_IO.Procedure(4, fh, rec, 2));
                Assert.Equal("SECOND    ", Text(rec));
                Assert.Equal(0, R_IO.Procedure(2, fh));
            });
        }

        /// <summary>S$IO on a line sequential file: written, then read back to its end.</summary>
        [Fact]
        public void SequentialFileByHandle()
        {
            FAPROG.Procedure(ili =>
            {
                COBOLData name = Name("seq.txt");
                Assert.Equal(0, S_IO.Procedure(3, name, Data("8,-3,0")));
                int fh = S_IO.Procedure(1, name, 1, 8, -3);
                Assert.True(fh >= 0);
                COBOLData rec = Item(8);
                Move(rec, "FIRST");
                Assert.Equal(0, S_IO.Procedure(5, fh, rec, 5));
                Move(rec, "SECOND");
                Assert.Equal(0, S_IO.Procedure(5, fh, rec, 6));
                Assert.Equal(0, S_IO.Procedure(2, fh));
                Assert.Equal("FIRST\nSECOND\n", File.ReadAllText(Path.Combine(Dir, "seq.txt")));

                fh = S_IO.Procedure(1, name, 0, 8, -3);
                Move(rec, "");
                Assert.Equal(6, S_IO.Procedure(4, fh, rec));
                Assert.Equal("FIRST   ", Text(rec));
                Assert.Equal(7, S_IO.Procedure(4, fh, rec));
                Assert.Equal("SECOND  ", Text(rec));
                Assert.Equal(0, S_IO.Procedure(4, fh, rec));
                Assert.Equal(8, C_F_ERRNO.Procedure());
                Assert.Equal(0, S_IO.Procedure(2, fh));
                Assert.Equal(-1, S_IO.Procedure(1, Name("none.txt"), 0, 8, -3));
                Assert.Equal(15, C_F_ERRNO.Procedure());
            });
        }

        /// <summary>
        /// The COBFINF block of the file utility as a program fills it: the input and the output
        /// file, each a name (PIC X(520)), organisation and record format (e.g. "SF", "I ") and
        /// record length.
        /// </summary>
        private COBOLData Cobfinf(string src, string srcAttr, int srcLen, string dst, string dstAttr, int dstLen)
        {
            byte[] b = new byte[7734];
            Encoding.ASCII.GetBytes((src == null ? "" : Path.Combine(Dir, src)).PadRight(520)).CopyTo(b, 0);
            Encoding.ASCII.GetBytes(srcAttr).CopyTo(b, 520);
            BitConverter.GetBytes(srcLen).CopyTo(b, 524);
            Encoding.ASCII.GetBytes((dst == null ? "" : Path.Combine(Dir, dst)).PadRight(520)).CopyTo(b, 528);
            Encoding.ASCII.GetBytes(dstAttr).CopyTo(b, 1048);
            BitConverter.GetBytes(dstLen).CopyTo(b, 1056);
            return new COBOLData(b, 0, b.Length);
        }

        /// <summary>Sort key n of the block: attribute, offset, length, 'A' or 'D'.</summary>
        private static void SortKey(COBOLData block, int n, short attribute, int offset, int length, char sequence)
        {
            BitConverter.GetBytes((short)(n + 1)).CopyTo(block.Block, 3108);
            BitConverter.GetBytes(attribute).CopyTo(block.Block, 3112 + 16 * n);
            BitConverter.GetBytes(offset).CopyTo(block.Block, 3116 + 16 * n);
            BitConverter.GetBytes(length).CopyTo(block.Block, 3120 + 16 * n);
            block.Block[3124 + 16 * n] = (byte)sequence;
        }

        private static string Message(COBOLData block)
        {
            return Encoding.ASCII.GetString(block.Block, 6200, 1024).TrimEnd('\0');
        }

        /// <summary>
        /// COPY, SORT, UNLOAD then LOAD of a sequential and of an indexed file, DELETE, and a
        /// missing input file.
        /// </summary>
        [Fact]
        public void FileUtilityCommands()
        {
            string seq = Path.Combine(Dir, "seq.dat");
            File.WriteAllText(seq, "0003C0001A0002B");
            FAPROG.Procedure(ili =>
            {
                Assert.Equal(0, COB_FILE_COPY.Procedure(Cobfinf("seq.dat", "SF", 5, "copy.dat", "SF", 5)));
                Assert.Equal("0003C0001A0002B", File.ReadAllText(Path.Combine(Dir, "copy.dat")));
                COBOLData sort = Cobfinf("copy.dat", "SF", 5, null, "  ", 0);
                SortKey(sort, 0, 1, 4, 1, 'D');
                Assert.Equal(0, COB_FILE_SORT.Procedure(sort));
                Assert.Equal("0003C0002B0001A", File.ReadAllText(Path.Combine(Dir, "copy.dat")));

                Assert.Equal(0, COB_FILE_UNLOAD.Procedure(Cobfinf("seq.dat", "SF", 5, "seq.txt", "L ", 0)));
                Assert.Equal("0003C\n0001A\n0002B\n", File.ReadAllText(Path.Combine(Dir, "seq.txt")));
                Assert.Equal(0, COB_FILE_LOAD.Procedure(Cobfinf("seq.txt", "L ", 0, "seq2.dat", "SF", 5)));
                Assert.Equal("0003C0001A0002B", File.ReadAllText(Path.Combine(Dir, "seq2.dat")));

                // an indexed file written through I$IO, unloaded in key order and loaded into a
                // new indexed file with the record key given in the block
                COBOLData name = Name("idx.dat");
                Assert.Equal(0, I_IO.Procedure(3, name, Item(1), Item(1), Data("8,8,1"), Data("1,0,4,0")));
                int fh = I_IO.Procedure(1, name, 2);
                foreach (string r in new[] { "K003\u0001C03", "K001ZA01", "K002ZB02" })
                {
                    Assert.Equal(0, I_IO.Procedure(9, fh, Data(r), (short)0));
                }
                Assert.Equal(0, I_IO.Procedure(2, fh));
                Assert.Equal(0, COB_FILE_UNLOAD.Procedure(Cobfinf("idx.dat", "  ", 0, "idx.txt", "L ", 0)));
                Assert.Equal("K001ZA01\nK002ZB02\nK003\\x01C03\n", File.ReadAllText(Path.Combine(Dir, "idx.txt")));
                COBOLData load = Cobfinf("idx.txt", "L ", 0, "idx2.dat", "IF", 8);
                BitConverter.GetBytes((short)1).CopyTo(load.Block, 1060);
                BitConverter.GetBytes((short)4).CopyTo(load.Block, 1068);
                Assert.Equal(0, COB_FILE_LOAD.Procedure(load));
                fh = I_IO.Procedure(1, Name("idx2.dat"), 0);
                COBOLData rec = Data("K003    ");
                Assert.Equal(8, I_IO.Procedure(5, fh, rec, (short)0));
                Assert.Equal("K003\u0001C03", Text(rec));
                Assert.Equal(0, I_IO.Procedure(2, fh));

                Assert.Equal(0, COB_FILE_DELETE.Procedure(Cobfinf("idx2.dat", "I ", 0, null, "  ", 0)));
                Assert.False(File.Exists(Path.Combine(Dir, "idx2.dat")));
                Assert.Equal(8, COB_FILE_DELETE.Procedure(Cobfinf("idx2.dat", "I ", 0, null, "  ", 0)));
                COBOLData missing = Cobfinf("none.dat", "SF", 5, "copy.dat", "SF", 5);
                Assert.Equal(4, COB_FILE_COPY.Procedure(missing));
                Assert.StartsWith("COB_FILE_COPY: cannot open the input file", Message(missing));
            });
        }

        /// <summary>
        /// UNLOAD of an indexed file that is not there, with the file's own record length (0):
        /// the open reports the missing file, not the length.
        /// </summary>
        [Fact]
        public void UnloadMissingIndexedFile()
        {
            FAPROG.Procedure(ili =>
            {
                COBOLData missing = Cobfinf("none.dat", "I ", 0, "none.txt", "L ", 0);
                Assert.Equal(12, COB_FILE_UNLOAD.Procedure(missing));
                Assert.EndsWith(": the file is not there or cannot be opened", Message(missing));
            });
        }

        /// <summary>
        /// COB_FILE_SORT by numeric keys: signed binary (big-endian), native binary and packed
        /// decimal keys order negative values before positive ones; equal keys keep their order.
        /// </summary>
        [Theory]
        [InlineData(2, "FFFE", "0001", "FFFF", "0000")]
        [InlineData(3, "FEFF", "0100", "FFFF", "0000")]
        [InlineData(4, "002D", "001C", "001D", "000C")]
        public void SortByNumericKeys(int attribute, string minus2, string plus1, string minus1, string zero)
        {
            byte[] records = Run.Pk(minus1 + "41" + minus2 + "42" + plus1 + "43" + minus1 + "44" + zero + "45");
            File.WriteAllBytes(Path.Combine(Dir, "num.dat"), records);
            FAPROG.Procedure(ili =>
            {
                COBOLData sort = Cobfinf("num.dat", "SF", 3, "sorted.dat", "SF", 3);
                SortKey(sort, 0, (short)attribute, 0, 2, 'A');
                Assert.Equal(0, COB_FILE_SORT.Procedure(sort));
            });
            byte[] sorted = File.ReadAllBytes(Path.Combine(Dir, "sorted.dat"));
            Assert.Equal("BADEC", Encoding.ASCII.GetString(new[] { sorted[2], sorted[5], sorted[8], sorted[11], sorted[14] }));
        }
    }
}
