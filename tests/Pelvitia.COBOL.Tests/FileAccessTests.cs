using System;
using System.IO;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Subroutines;
using Xunit;
using static Pelvitia.COBOL.Tests.CompiledProgram;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// R6: record files by handle (I$IO, R$IO, S$IO), called by a compiled program; CompatibleA
    /// reaches the file access functions of the native file manager.
    /// </summary>
    public class FileAccessTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "cobfa-" + Guid.NewGuid().ToString("N"));

        public FileAccessTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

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
            return Data(Path.Combine(dir, file).PadRight(120));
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
                Assert.Equal("FIRST\nSECOND\n", File.ReadAllText(Path.Combine(dir, "seq.txt")));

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
    }
}
