/*
 * Runs the runtime's callable subroutines from inside a compiled-program context. Each test passes
 * its body to a small program class whose Procedure hands it to Run.In, so the routines see a
 * COBOL program as their caller. Helpers build the parameter items the routines expect: big-endian
 * binary items, length-prefixed scan patterns and split/join parameter blocks. Results are read
 * back as bytes from each item's Block. Some routines are reached both directly and by name
 * through Dyna and reflection. Tests that change the current directory or the thread culture put
 * them back in finally blocks.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Pelvitia.COBOL.InteropServices.Win32;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Subroutines;
using Xunit;
using static Pelvitia.COBOL.Tests.CompiledProgram;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// The callable subroutines, called by a compiled program statically and by
    /// name (JMP1DYNA).
    /// </summary>
    public class SubroutineTests : TestFolder
    {
        /// <summary>A compiled program that calls the subroutines.</summary>
        private static class SUBRTEST
        {
            /// <summary>
            /// Built once as a static field, so every Procedure call runs under the same
            /// description; FileNameRoutines relies on the name SUBRTEST when it asks a called
            /// program for its caller.
            /// </summary>
            private static readonly LIA lia = Describe("SUBRTEST", typeof(SUBRTEST));

            internal static void Procedure(Action<ILI> body)
            {
                // The body gets the ILI that Run.In supplies; tests pass it to Dyna to look
                // routines up by name.
                Run.In(lia, body);
            }
        }

        /// <summary>A big-endian binary item (PIC 9(n) BINARY) holding the value.</summary>
        private static COBOLData Bin(long value, int length)
        {
            // Bin builds a big-endian item. It fills the array from the last index backward,
            // shifting the value right 8 bits each step, so the most significant byte lands at
            // index 0.
            byte[] block = new byte[length];
            // Example: Bin(26, 2) puts 0x1A at index 1, the value shifts to 0, and index 0 gets
            // 0x00, giving { 0x00, 0x1A }. Bits beyond length*8 are dropped. The shift is
            // arithmetic, so Bin(-1, 2) gives FF FF.
            for (int i = length - 1; i >= 0; i--, value >>= 8) block[i] = (byte)value;
            // The item spans the whole new array from offset 0.
            return new COBOLData(block, 0, length);
        }

        /// <summary>Create, write, close, open, read, flush, close a byte-stream file; a missing file.</summary>
        [Fact]
        public void ByteStreamFileRoundTrip()
        {
            string name = Path.Combine(Dir, "bytes.dat");
            SUBRTEST.Procedure(ili =>
            {
                COBOLData handle = Item(8);
                // The name ends at the trailing blank. The three 2-byte binary items precede the
                // 8-byte handle item, which receives the handle that every later call in this test
                // reuses.
                Assert.Equal((short)0, CBL_CREATE_FILE.Procedure(Data(name + " "), Bin(3, 2), Bin(0, 2), Bin(0, 2), handle));
                // Reached by name: Dyna resolves the routine for this ili and it is invoked
                // statically through reflection. The arguments are offset 0 in 8 bytes, count 5 in
                // 4 bytes, flags 0, then the data.
                Assert.Equal((short)0, (short)Dyna(ili, "CBL_WRITE_FILE", typeof(SUBRTEST)).Invoke(null, new object[] { handle, Bin(0, 8), Bin(5, 4), Bin(0, 2), Data("HELLO") }));
                Assert.Equal((short)0, CBL_CLOSE_FILE.Procedure(handle));
                // Read only after the close, so the five written bytes must be on disk by then.
                Assert.Equal("HELLO", File.ReadAllText(name));

                // Reopens the same file into the same handle item.
                Assert.Equal((short)0, CBL_OPEN_FILE.Procedure(Data(name + " "), Bin(3, 2), Bin(0, 2), Bin(0, 2), handle));
                COBOLData buffer = Item(3);
                // Reads 3 bytes at offset 1: bytes 1 to 3 of "HELLO" are "ELL".
                Assert.Equal((short)0, CBL_READ_FILE.Procedure(handle, Bin(1, 8), Bin(3, 4), Bin(0, 2), buffer));
                Assert.Equal("ELL", Text(buffer));
                // A read at offset 5, the end of the 5-byte file, returns 10 instead of 0.
                Assert.Equal((short)10, CBL_READ_FILE.Procedure(handle, Bin(5, 8), Bin(3, 4), Bin(0, 2), buffer));
                COBOLData size = Bin(0, 8);
                // With a count of 0 and flags 128, the read writes the file's size into the offset
                // item instead of reading data. The next line checks that it now equals Bin(5, 8).
                Assert.Equal((short)0, CBL_READ_FILE.Procedure(handle, size, Bin(0, 4), Bin(128, 2), buffer));
                Assert.Equal(Bin(5, 8).Block, size.Block);
                // Writing "!" at offset 5, the current end, extends the file to "HELLO!", which is
                // checked after the flush and close.
                Assert.Equal((short)0, CBL_WRITE_FILE.Procedure(handle, Bin(5, 8), Bin(1, 4), Bin(0, 2), Data("!")));
                Assert.Equal((short)0, CBL_FLUSH_FILE.Procedure(handle));
                Assert.Equal((short)0, CBL_CLOSE_FILE.Procedure(handle));
                Assert.Equal("HELLO!", File.ReadAllText(name));

                // Closing a handle that is already closed returns 30. Opening a missing file
                // returns the same status.
                Assert.Equal((short)30, CBL_CLOSE_FILE.Procedure(handle));
                Assert.Equal((short)30, CBL_OPEN_FILE.Procedure(Data(Path.Combine(Dir, "missing.dat") + " "), Bin(1, 2), Bin(0, 2), Bin(0, 2), handle));
            });
        }

        /// <summary>Directories, scans and file operations.</summary>
        [Fact]
        public void DirectoryAndFileRoutines()
        {
            string sub = Path.Combine(Dir, "sub");
            // C$CHDIR changes the process-wide current directory. The saved value is restored in
            // finally so that other tests do not run inside sub.
            string cwd = Directory.GetCurrentDirectory();
            try
            {
                SUBRTEST.Procedure(ili =>
                {
                    // CBL_ routines here take a name ended by a blank, while the C$ routines below
                    // take fixed blank-padded fields.
                    Assert.Equal((short)0, CBL_CREATE_DIR.Procedure(Data(sub + " ")));
                    Assert.True(Directory.Exists(sub));
                    File.WriteAllText(Path.Combine(sub, "a.txt"), "abc");
                    File.WriteAllText(Path.Combine(sub, "b.dat"), "12345");

                    int handle = StartScan(Path.Combine(sub, "*.txt"));
                    // The entry item has 24 bytes of fixed fields followed by a 40-byte name. The
                    // asserts read a native 2-byte name length at offset 22, the name text from
                    // offset 24 and a native 4-byte file size at offset 18.
                    COBOLData entry = Item(24 + 40);
                    Assert.Equal(0, CBL_DIR_SCAN_READ.Procedure(ref handle, entry));
                    Assert.Equal("a.txt", Text(new COBOLData(entry.Block, 24, BitConverter.ToInt16(entry.Block, 22))));
                    // "abc" is 3 bytes.
                    Assert.Equal(3, BitConverter.ToInt32(entry.Block, 18));
                    // b.dat does not match *.txt, so the second read has nothing left and returns
                    // 3.
                    Assert.Equal(3, CBL_DIR_SCAN_READ.Procedure(ref handle, entry));
                    Assert.Equal(0, CBL_DIR_SCAN_END.Procedure(handle));
                    // Ending a scan with handle -1 returns 2.
                    Assert.Equal(2, CBL_DIR_SCAN_END.Procedure(-1));

                    // C$ routines take blank-padded PIC X(n) names.
                    string made = Path.Combine(sub, "made");
                    // The first call creates the directory and returns 0; the second finds it
                    // already there and returns 1.
                    Assert.Equal(0, C_MAKEDIR.Procedure(Data(made.PadRight(120))));
                    Assert.Equal(1, C_MAKEDIR.Procedure(Data(made.PadRight(120))));
                    Assert.True(Directory.Exists(made));
                    Assert.Equal(0, C_CHDIR.Procedure(Data(sub.PadRight(120))));
                    Assert.Equal(sub, Directory.GetCurrentDirectory());
                    // Item gives a blank field, as the blank C$JUSTIFY case shows. Given a blank
                    // name, C$CHDIR writes the current directory into the item, blank-padded after
                    // it.
                    COBOLData current = Item(120);
                    Assert.Equal(0, C_CHDIR.Procedure(current));
                    Assert.Equal(sub, Text(current).TrimEnd());
                    // The bare names resolve against sub, because the C$CHDIR above made it the
                    // current directory.
                    Assert.Equal(0, C_COPY.Procedure(Data("a.txt".PadRight(60)), Data("c.txt".PadRight(60))));
                    Assert.Equal("abc", File.ReadAllText(Path.Combine(sub, "c.txt")));
                    // The 12-byte info item holds three native ints: size at offset 0, date as
                    // yyyyMMdd at offset 4, time at offset 8.
                    COBOLData info = Item(12);
                    Assert.Equal(0, C_FILEINFO.Procedure(Data("c.txt".PadRight(60)), info));
                    Assert.Equal(3, BitConverter.ToInt32(info.Block, 0));
                    Assert.Equal(int.Parse(File.GetLastWriteTime(Path.Combine(sub, "c.txt")).ToString("yyyyMMdd")), BitConverter.ToInt32(info.Block, 4));
                    // The time is HHMMSShh.
                    File.SetLastWriteTime(Path.Combine(sub, "c.txt"), new DateTime(2024, 5, 6, 10, 20, 30, 450));
                    Assert.Equal(0, C_FILEINFO.Procedure(Data("c.txt".PadRight(60)), info));
                    // Traced: 10:20:30.450 gives HH=10, MM=20, SS=30 and hundredths=45, so the
                    // value is 10203045.
                    Assert.Equal(10203045, BitConverter.ToInt32(info.Block, 8));
                    Assert.Equal(0, C_DELETE.Procedure(Data("c.txt".PadRight(60))));
                    Assert.False(File.Exists(Path.Combine(sub, "c.txt")));
                    // Once the file is deleted, deleting it again and asking for its info both
                    // return 1.
                    Assert.Equal(1, C_DELETE.Procedure(Data("c.txt".PadRight(60))));
                    Assert.Equal(1, C_FILEINFO.Procedure(Data("c.txt".PadRight(60)), info));

                    // C$LIST-DIRECTORY: open, next until -1, close.
                    int list = C_LIST_DIRECTORY.Procedure(1, Data(sub.PadRight(120)), Data("*".PadRight(20)));
                    // Operation 1 opens a listing of sub with pattern "*" and returns a handle of
                    // 0 or more.
                    Assert.True(list >= 0);
                    var names = new System.Collections.Generic.List<string>();
                    COBOLData name = Item(40);
                    COBOLData listInfo = Item(57);
                    // Operation 2 fills the 40-byte name and the 57-byte info item. The loop stops
                    // on the first non-zero return. The first info byte is a type letter: 'F' for
                    // the two files and 'D' for the made directory.
                    while (C_LIST_DIRECTORY.Procedure(2, list, name, listInfo) == 0)
                    {
                        names.Add(Text(name).TrimEnd() + ":" + (char)listInfo.Block[0]);
                    }
                    // Sorted because the test does not depend on the order of the listing.
                    names.Sort();
                    Assert.Equal(new[] { "a.txt:F", "b.dat:F", "made:D" }, names);
                    // Closing the listing returns 0; closing it a second time returns -1.
                    Assert.Equal(0, C_LIST_DIRECTORY.Procedure(3, list));
                    Assert.Equal(-1, C_LIST_DIRECTORY.Procedure(3, list));

                    // sub still holds two files and made, so deleting it returns -1. The empty
                    // made directory is then deleted with status 0.
                    Assert.Equal((short)-1, CBL_DELETE_DIR.Procedure(Data(sub + " ")));
                    Assert.Equal((short)0, CBL_DELETE_DIR.Procedure(Data(made + " ")));
                    Assert.False(Directory.Exists(made));
                });
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }

        /// <summary>A compiled program whose alphanumeric items are UTF-8 (code 0).</summary>
        private static class UTF8TEST
        {
            /// <summary>
            /// Same as SUBRTEST except for code: 0. Under that setting, routine results that give
            /// name lengths count UTF-8 bytes.
            /// </summary>
            private static readonly LIA lia = Describe("UTF8TEST", typeof(UTF8TEST), code: 0);

            internal static void Procedure(Action<ILI> body)
            {
                Run.In(lia, body);
            }
        }

        /// <summary>CBL_DIR_SCAN_START on a pattern item: a 2-byte native length then the text.</summary>
        private static int StartScan(string pat)
        {
            int handle = 0;
            // The pattern item is 82 bytes: a 2-byte length in native byte order, then up to 80
            // bytes of ASCII text. A longer pattern would not fit in the copy.
            byte[] pattern = new byte[2 + 80];
            // Example: a 12-character pattern stores 12 at bytes 0 and 1, as 0x0C 0x00 on a
            // little-endian machine. pat.Length counts chars, which equals bytes only because the
            // text is encoded as ASCII.
            BitConverter.GetBytes((short)pat.Length).CopyTo(pattern, 0);
            System.Text.Encoding.ASCII.GetBytes(pat).CopyTo(pattern, 2);
            // The routine sets handle through the ref parameter. Later reads and the end call use
            // it.
            Assert.Equal(0, CBL_DIR_SCAN_START.Procedure(ref handle, new COBOLData(pattern, 0, pattern.Length), 1, 2));
            return handle;
        }

        /// <summary>CBL_DIR_SCAN_READ in a UTF-8 program gives the length of a non-ASCII name in bytes.</summary>
        [Fact]
        public void DirectoryScanOfUtf8Names()
        {
            string sub = Path.Combine(Dir, "utf8");
            Directory.CreateDirectory(sub);
            File.WriteAllText(Path.Combine(sub, "caf\u00e9.txt"), "abc");
            UTF8TEST.Procedure(ili =>
            {
                int handle = StartScan(Path.Combine(sub, "*.txt"));
                COBOLData entry = Item(24 + 40);
                Assert.Equal(0, CBL_DIR_SCAN_READ.Procedure(ref handle, entry));
                // "café.txt" is 8 chars, but é takes 2 bytes in UTF-8. The length at offset 22
                // must therefore be 9 for this decode to return the whole name.
                Assert.Equal("caf\u00e9.txt", System.Text.Encoding.UTF8.GetString(entry.Block, 24, BitConverter.ToInt16(entry.Block, 22)));
                Assert.Equal(0, CBL_DIR_SCAN_END.Procedure(handle));
            });
        }

        /// <summary>
        /// C$TOLOWER in a UTF-8 program under a Turkish culture, where dotted capital I (2 bytes)
        /// lowers to i (1 byte): -1, and the field is left as it was.
        /// </summary>
        [Fact]
        public void CaseChangeThatShortensTheText()
        {
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The Turkish culture changes the lower-casing of dotted capital I. The original
            // culture is put back in finally.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("tr-TR");
            try
            {
                UTF8TEST.Procedure(ili =>
                {
                    // U+0130 takes 2 bytes in UTF-8, so the city is 9 bytes; lowered in tr-TR it
                    // would be "istanbul", which is 8 bytes.
                    byte[] city = System.Text.Encoding.UTF8.GetBytes("\u0130STANBUL");
                    // The item gets a clone so that city keeps the original bytes to compare
                    // against.
                    COBOLData text = new COBOLData((byte[])city.Clone(), 0, city.Length);
                    // The length passed is the byte count, 9.
                    Assert.Equal(-1, C_TOLOWER.Procedure(text, (short)city.Length));
                    Assert.Equal(city, text.Block);
                });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>CBL_SPLIT_FILENAME of the path, then CBL_JOIN_FILENAME of its pieces into a 30-byte item: the joined text.</summary>
        private static string SplitAndJoin(COBOLData parms, string path)
        {
            // The same item is passed to the join three times because the split offsets written
            // into parms all point into this one name.
            COBOLData name = Data(path + " ");
            // Its 30 bytes match the join field length of 30 that the caller puts at offset 22.
            COBOLData joined = Item(30);
            Assert.Equal((short)0, CBL_SPLIT_FILENAME.Procedure(parms, name));
            Assert.Equal((short)0, CBL_JOIN_FILENAME.Procedure(parms, joined, name, name, name));
            return Text(joined).TrimEnd();
        }

        /// <summary>CBL_SPLIT_FILENAME then CBL_JOIN_FILENAME give the name back; C$MYFILE and C$CALLEDBY name the caller.</summary>
        [Fact]
        public void FileNameRoutines()
        {
            SUBRTEST.Procedure(ili =>
            {
                // split-join-params: 13 big-endian halfwords (the flags word in native order);
                // split field length at 20, join field length at 22.
                COBOLData parms = new COBOLData(new byte[26], 0, 26);
                // Example: for "/usr/lib/prog.cbl " the name is the 17 characters before the
                // blank.
                Bin(26, 2).Block.CopyTo(parms.Block, 0);
                Bin(20, 2).Block.CopyTo(parms.Block, 20);
                Bin(30, 2).Block.CopyTo(parms.Block, 22);
                COBOLData name = Data("/usr/lib/prog.cbl ");
                Assert.Equal((short)0, CBL_SPLIT_FILENAME.Procedure(parms, name));
                // path 1:8 "/usr/lib", base 10:4 "prog", extension 15:3 "cbl", total 17.
                Assert.Equal(new byte[] { 0, 1, 0, 8, 0, 10, 0, 4, 0, 15, 0, 3, 0, 17 }, new ArraySegment<byte>(parms.Block, 6, 14));

                COBOLData joined = Item(30);
                // Join called by name. It rebuilds the name from the split's pieces into the
                // 30-byte item.
                Assert.Equal((short)0, (short)Dyna(ili, "CBL_JOIN_FILENAME", typeof(SUBRTEST)).Invoke(null, new object[] { parms, joined, name, name, name }));
                Assert.Equal("/usr/lib/prog.cbl", Text(joined).TrimEnd());
                // After the join, bytes 18 and 19 hold the total length 17 again.
                Assert.Equal(new byte[] { 0, 17 }, new ArraySegment<byte>(parms.Block, 18, 2));
                // A join field shorter than the name: status 1.
                Bin(10, 2).Block.CopyTo(parms.Block, 22);
                Assert.Equal((short)1, CBL_JOIN_FILENAME.Procedure(parms, joined, name, name, name));
                Bin(30, 2).Block.CopyTo(parms.Block, 22);
                // A directory whose name only begins like a device name (CON) is no device.
                Assert.Equal("CONFIG/sub/prog.cbl", SplitAndJoin(parms, "CONFIG/sub/prog.cbl"));
                // A directory with no separator in it is joined with '/'.
                Assert.Equal("data/prog.cbl", SplitAndJoin(parms, "data/prog.cbl"));

                COBOLData module = Item(40);
                // C$MYFILE returns 1 and writes the file name of the module holding the running
                // program, here the test assembly.
                Assert.Equal(1, C_MYFILE.Procedure(module));
                Assert.Equal("Pelvitia.COBOL.Tests.dll", Text(module).TrimEnd());
                COBOLData caller = Item(40);
                // CALLED runs its own Run.In inside SUBRTEST's body, so C$CALLEDBY reports
                // SUBRTEST as its caller.
                Assert.Equal(1, CALLED.Procedure(caller));
                Assert.Equal("SUBRTEST", Text(caller).TrimEnd());
                // Called by name: the method JMP1DYNA finds is invoked, and the caller is still COBOL.
                Assert.Equal(1, (int)typeof(BYNAME).GetMethod("Procedure").Invoke(null, new object[] { caller }));
            });
        }

        /// <summary>
        /// CBL_SPLIT_FILENAME on a one-character base name, and the wildcard flag (1 in the low
        /// byte of flags-2) for a wildcard in it: base start and length, extension start and length.
        /// </summary>
        [Theory]
        [InlineData("a.txt ", 0, 1, 1, 3, 3)]
        [InlineData("*.cbl ", 1, 1, 1, 3, 3)]
        public void SplitFindsShortBaseNames(string text, int wildcard, int baseStart, int baseLength, int extStart, int extLength)
        {
            SUBRTEST.Procedure(ili =>
            {
                COBOLData parms = new COBOLData(new byte[26], 0, 26);
                // Only the split is called, so no join field length is set.
                Bin(26, 2).Block.CopyTo(parms.Block, 0);
                Bin(20, 2).Block.CopyTo(parms.Block, 20);
                Assert.Equal((short)0, CBL_SPLIT_FILENAME.Procedure(parms, Data(text)));
                // Bytes 4 to 17: byte 5 is the wildcard flag. Bytes 6 to 9 hold the path start and
                // length, both 0 because there is no directory. Then come base start and length
                // and extension start and length. For "a.txt ", the base "a" is at 1 with length 1
                // and "txt" is at 3 with length 3.
                Assert.Equal(new byte[] { 0, (byte)wildcard, 0, 0, 0, 0, 0, (byte)baseStart, 0, (byte)baseLength, 0, (byte)extStart, 0, (byte)extLength },
                    new ArraySegment<byte>(parms.Block, 4, 14));
            });
        }

        /// <summary>A called program that asks for its caller with C$CALLEDBY.</summary>
        private static class CALLED
        {
            /// <summary>
            /// Described with main: false, unlike the test programs that run bodies.
            /// </summary>
            private static readonly LIA lia = Describe("CALLED", typeof(CALLED), main: false);

            internal static int Procedure(COBOLData caller)
            {
                // The status of C$CALLEDBY is returned out through Run.In.
                return Run.In(lia, ili => C_CALLEDBY.Procedure(caller));
            }
        }

        /// <summary>A subprogram as the compiler writes one (see examples/Greet) asking for its caller.</summary>
        private static class BYNAME
        {
            private static readonly LIA lia = Describe("BYNAME", typeof(BYNAME), main: false);

            public static int Procedure(COBOLData caller)
            {
                // The ILI is built directly from this description instead of being supplied by
                // Run.In.
                ILI ili = new ILI(0, lia);
                // The value the first JMP1PLAN call returns is kept and passed to the second call
                // after the routine. C$CALLEDBY must run between the two calls.
                int code = Management.JMP1PLAN(ili, 0);
                int status = C_CALLEDBY.Procedure(caller);
                Management.JMP1PLAN(ili, code);
                return status;
            }
        }

        /// <summary>The bit routines on two bytes 0x0C 0x0F and 0x0A 0xF0.</summary>
        [Fact]
        public void BitRoutines()
        {
            SUBRTEST.Procedure(ili =>
            {
                // left is a factory so that each operation gets fresh bytes. right receives each
                // result in place.
                Func<COBOLData> left = () => new COBOLData(new byte[] { 0x0C, 0x0F }, 0, 2);
                COBOLData right = new COBOLData(new byte[] { 0x0A, 0xF0 }, 0, 2);
                // OR traced: 0x0C|0x0A = 0x0E and 0x0F|0xF0 = 0xFF.
                Assert.Equal((short)0, (short)Dyna(ili, "CBL_OR", typeof(SUBRTEST)).Invoke(null, new object[] { left(), right, 2 }));
                Assert.Equal(new byte[] { 0x0E, 0xFF }, right.Block);
                // Traced: AND gives 0x08, 0x00; XOR gives 0x06, 0xFF; EQ is the inverted XOR,
                // 0xF9, 0x00; IMP is ~left|right, so 0xF3|0x0A = 0xFB and 0xF0|0xF0 = 0xF0.
                var operations = new (Func<COBOLData, COBOLData, int, short> Call, byte[] Result)[]
                {
                    (CBL_AND.Procedure, new byte[] { 0x08, 0x00 }),
                    (CBL_XOR.Procedure, new byte[] { 0x06, 0xFF }),
                    (CBL_EQ.Procedure, new byte[] { 0xF9, 0x00 }),
                    (CBL_IMP.Procedure, new byte[] { 0xFB, 0xF0 }),
                };
                foreach (var operation in operations)
                {
                    // Recreated each time because the previous operation overwrote right.
                    right = new COBOLData(new byte[] { 0x0A, 0xF0 }, 0, 2);
                    Assert.Equal((short)0, operation.Call(left(), right, 2));
                    Assert.Equal(operation.Result, right.Block);
                }
                COBOLData not = left();
                // NOT works in place on its single item: ~0x0C = 0xF3 and ~0x0F = 0xF0.
                Assert.Equal((short)0, CBL_NOT.Procedure(not, 2));
                Assert.Equal(new byte[] { 0xF3, 0xF0 }, not.Block);
                // A length past the items: -1.
                Assert.Equal((short)-1, CBL_AND.Procedure(left(), right, 3));

                byte bits = 0;
                COBOLData array = new COBOLData(new byte[] { 1, 0, 1, 0, 0, 1, 0, 1 }, 0, 8);
                // XF4 packs the eight 0/1 bytes into one byte, first byte as the top bit: 10100101
                // = 0xA5.
                Assert.Equal(0, CBL_XF4.Procedure(ref bits, array));
                Assert.Equal(0xA5, bits);
                bits = 0x3C;
                // XF5 unpacks 0x3C = 00111100 into the eight bytes, first byte from the top bit.
                Assert.Equal(0, CBL_XF5.Procedure(ref bits, array));
                Assert.Equal(new byte[] { 0, 0, 1, 1, 1, 1, 0, 0 }, array.Block);
                Assert.Equal(0, CBL_XE5.Procedure());
            });
        }

        /// <summary>Case, justification, hex and octal, and regular expressions.</summary>
        [Fact]
        public void TextRoutines()
        {
            SUBRTEST.Procedure(ili =>
            {
                COBOLData text = Data("Mixed Case");
                // A length of 5 converts only "Mixed".
                Assert.Equal((short)0, CBL_TOUPPER.Procedure(text, 5));
                Assert.Equal("MIXED Case", Text(text));
                Assert.Equal((short)0, CBL_TOLOWER.Procedure(text, 10));
                Assert.Equal("mixed case", Text(text));
                Assert.Equal(0, C_TOUPPER.Procedure(text, 10));
                Assert.Equal("MIXED CASE", Text(text));
                // A length of 3 lowers only the first three characters.
                Assert.Equal(0, C_TOLOWER.Procedure(text, 3));
                Assert.Equal("mixED CASE", Text(text));
                // A length of 11 is past the 10-byte item, so the call returns -1.
                Assert.Equal((short)-1, CBL_TOUPPER.Procedure(text, 11));
                // A conversion code other than 1 (upper) or 2 (lower): -1.
                Assert.Equal((short)-1, Pelvitia.COBOL.Subroutines.TextRoutines.CBR_UPPER_LOWER(3, text, 10));

                COBOLData justified = Data("  ab      ");
                // With no code the text is right-justified: "ab" moves to the end behind 8 blanks.
                Assert.Equal(0, C_JUSTIFY.Procedure(justified));
                Assert.Equal("        ab", Text(justified));
                // C centres the text: 10 - 2 leaves 8 blanks, 4 on each side.
                Assert.Equal(0, C_JUSTIFY.Procedure(justified, Data("C")));
                Assert.Equal("    ab    ", Text(justified));
                Assert.Equal(0, C_JUSTIFY.Procedure(justified, Data("L")));
                Assert.Equal("ab        ", Text(justified));
                // Any other code, here X, returns -1.
                Assert.Equal(-1, C_JUSTIFY.Procedure(justified, Data("X")));
                // A blank field stays blank.
                COBOLData blank = Item(6);
                Assert.Equal(0, C_JUSTIFY.Procedure(blank));
                Assert.Equal("      ", Text(blank));

                COBOLData hex = Item(8);
                // 'A' and 'B' are 0x41 and 0x42, giving "4142", right-aligned and zero-filled to 8
                // digits.
                Assert.Equal(0, ASCII2HEX.Procedure(Data("AB"), hex));
                Assert.Equal("00004142", Text(hex));
                COBOLData ascii = Item(4);
                // The destination comes first here. The decoded "AB" is left-aligned and
                // blank-filled.
                Assert.Equal(0, HEX2ASCII.Procedure(ascii, Data("4142")));
                Assert.Equal("AB  ", Text(ascii));
                COBOLData octal = Item(8);
                // 'A' = 0x41 = octal 101, zero-filled to 8 digits.
                Assert.Equal(0, ASCII2OCTAL.Procedure(Data("A"), octal));
                Assert.Equal("00000101", Text(octal));
                Assert.Equal(0, OCTAL2ASCII.Procedure(ascii, Data("101")));
                Assert.Equal("A   ", Text(ascii));

                // C$REGEXP: compile (2), match (3), group count (6), get match (7), free (4, 5).
                int regex = C_REGEXP.Procedure(2, Data("([a-z]+)-([0-9]+)"), 0);
                Assert.True(regex >= 0);
                int start = 0, end = 0;
                // In "key: abc-42 " the match "abc-42" covers zero-based indexes 5 to 10. It comes
                // back as start 6 and end 12, a one-based start and an end one past the last
                // character.
                int match = C_REGEXP.Procedure(3, regex, Data("key: abc-42 "), 0, ref start, ref end);
                Assert.True(match >= 0);
                Assert.Equal((6, 12), (start, end));
                Assert.Equal(2, C_REGEXP.Procedure(6, match));
                // Index 1 returns 10 to 12, which is "42", the second parenthesized group, so
                // group indexes here count from 0.
                Assert.Equal(1, C_REGEXP.Procedure(7, match, 1, ref start, ref end));
                Assert.Equal((10, 12), (start, end));
                Assert.Equal(0, C_REGEXP.Procedure(4, match));
                // A subject with no match returns -1.
                Assert.Equal(-1, C_REGEXP.Procedure(3, regex, Data("none"), 0, ref start, ref end));
                // Operation 20 is read after the failing calls here and gives a different value
                // each time: 14, then 11, then 5.
                Assert.Equal(14, C_REGEXP.Procedure(20));
                // Freeing the compiled pattern returns 0; freeing it again returns 1.
                Assert.Equal(0, C_REGEXP.Procedure(5, regex));
                Assert.Equal(1, C_REGEXP.Procedure(5, regex));
                Assert.Equal(11, C_REGEXP.Procedure(20));
                // A pattern with an unclosed group fails to compile and returns -1.
                Assert.Equal(-1, C_REGEXP.Procedure(2, Data("(unclosed"), 0));
                Assert.Equal(5, C_REGEXP.Procedure(20));
            });
        }

        /// <summary>C$SYSTEM and C$RUN start commands, C$SLEEP waits, CBL_ALLOC_MEM and CBL_FREE_MEM2 manage a POINTER's storage.</summary>
        [Fact]
        public void ProcessSleepAndMemory()
        {
            string made = Path.Combine(Dir, "made.txt");
            SUBRTEST.Procedure(ili =>
            {
                // The command's exit status comes back: true gives 0 and false gives 1.
                Assert.Equal(0, C_SYSTEM.Procedure(Data("true".PadRight(40))));
                Assert.Equal(1, C_SYSTEM.Procedure(Data("false".PadRight(40))));
                // Flag 0x40 runs the line through the shell.
                Assert.Equal(3, C_SYSTEM.Procedure(Data("exit 3".PadRight(40)), 0x40));
                // A blank command line returns -1.
                Assert.Equal(-1, C_SYSTEM.Procedure(Data(new string(' ', 40))));
                // Flag 0x100 inherits the handles: the shell's standard output is this process's.
                Assert.Equal(0, C_SYSTEM.Procedure(Data("test /proc/$$/fd/1 -ef /proc/$PPID/fd/1".PadRight(60)), 0x140));
                // C$RUN does not wait for the command.
                Assert.Equal(0, C_RUN.Procedure(Data("touch " + made + " ")));
                // A command that cannot be started returns -1.
                Assert.Equal(-1, C_RUN.Procedure(Data(Path.Combine(Dir, "no-such-command") + " ")));
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                // Because C$RUN returns at once, the test polls up to 50 times at 0.1 s, about 5 s
                // in all, for touch to create the file.
                for (int i = 0; i < 50 && !File.Exists(made); i++)
                {
                    Assert.Equal(0, C_SLEEP.Procedure(0.1));
                }
                Assert.True(File.Exists(made));
                watch.Restart();
                // 0.3 s given as a text item, followed by a zero wait. Together they must take
                // between 250 ms and 5 s.
                Assert.Equal(0, C_SLEEP.Procedure(Data("0.3")));
                Assert.Equal(0, C_SLEEP.Procedure(0));
                Assert.InRange(watch.ElapsedMilliseconds, 250, 5000);
                // A negative time returns -1.
                Assert.Equal(-1, C_SLEEP.Procedure(-1));

                COBOLData pointer = new COBOLData(new byte[4], 0, 4);
                // Allocates 100 bytes. The 4-byte pointer item receives a non-zero handle.
                Assert.Equal((short)0, CBL_ALLOC_MEM.Procedure(pointer, 100, 0));
                uint handle = BitConverter.ToUInt32(pointer.Block, 0);
                Assert.NotEqual(0u, handle);
                // The handle resolves to an item of at least 100 bytes. Writing byte 99 checks
                // that the last requested byte can be reached.
                COBOLData storage = Pelvitia.COBOL.Runtime.OmeLib.hPointerManager.hPointerToCOBOLData(handle);
                Assert.True(storage.Length >= 100);
                storage.Block[storage.Offset + 99] = 7;
                // The first free returns 0 and a second free of the same pointer returns 1.
                Assert.Equal((short)0, CBL_FREE_MEM2.Procedure(pointer));
                Assert.Equal((short)1, CBL_FREE_MEM2.Procedure(pointer));
            });
        }

        /// <summary>A named lock held by one run unit times out in another thread's run unit until it is released.</summary>
        [Fact]
        public void NamedDataLocks()
        {
            // "LOCK-" plus a GUID, cut to 20 characters and padded to 30, so that each run uses a
            // name of its own.
            string name = ("LOCK-" + Guid.NewGuid().ToString("N")).Substring(0, 20).PadRight(30);
            COBOLData id = new COBOLData(new byte[4], 0, 4);
            // other tries the lock on a new thread inside its own SUBRTEST run unit and waits for
            // that thread. result starts at 99 and is overwritten by the lock status.
            Func<int, int> other = seconds =>
            {
                int result = 99;
                Thread thread = new Thread(() => SUBRTEST.Procedure(ili =>
                {
                    // The status is a native int in the first 4 bytes of the item the routine
                    // returns.
                    result = BitConverter.ToInt32(COB_LOCK_DATA.Procedure(Data(name), seconds, id).Block, 0);
                    // If the lock is granted it is released again, so the next call from the main
                    // body can proceed.
                    if (result == 0)
                    {
                        COB_UNLOCK_DATA.Procedure(Data(name), id);
                    }
                }));
                thread.Start();
                thread.Join();
                return result;
            };
            SUBRTEST.Procedure(ili =>
            {
                // The main run unit takes the lock with a timeout of 0.
                Assert.Equal(0, BitConverter.ToInt32(COB_LOCK_DATA.Procedure(Data(name), 0, id).Block, 0));
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                // The other thread waits 1 s and gives -4. An elapsed time of at least 900 ms
                // shows it really waited.
                Assert.Equal(-4, other(1));
                Assert.InRange(watch.ElapsedMilliseconds, 900, 10000);
                Assert.Equal(0, BitConverter.ToInt32(COB_UNLOCK_DATA.Procedure(Data(name), id).Block, 0));
                // After the unlock, the other thread gets the lock and returns 0.
                Assert.Equal(0, other(1));
                // Not held, a bad timeout, an empty name.
                Assert.Equal(-5, BitConverter.ToInt32(COB_UNLOCK_DATA.Procedure(Data(name), id).Block, 0));
                Assert.Equal(-2, BitConverter.ToInt32(COB_LOCK_DATA.Procedure(Data(name), -2, id).Block, 0));
                // A blank 30-byte name returns -2, the same as a timeout of -2.
                Assert.Equal(-2, BitConverter.ToInt32(COB_LOCK_DATA.Procedure(Item(30), 0, id).Block, 0));
            });
        }

        /// <summary>libc's strlen, called as a compiled program calls a native function, with the item marshaled by the ANSI code page marshaler.</summary>
        [DllImport("libc", EntryPoint = "strlen")]
        private static extern IntPtr strlen(
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(COBOLDataACPMarshaler), MarshalCookie = "{;c0;;10{;82;;8}{;2;8;2;0:4:0;1}}")] object text);

        /// <summary>libc's memset, writing into the item through the marshaler.</summary>
        [DllImport("libc", EntryPoint = "memset")]
        private static extern IntPtr memset(
            [In, Out][MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(COBOLDataACPMarshaler), MarshalCookie = "{;82;;6}")] object text, int value, IntPtr count);

        /// <summary>COBOL data to and from native functions through the 004 marshalers; the native run unit started and ended by JMPCINT2/3.</summary>
        [Fact]
        public void NativeCalls()
        {
            SUBRTEST.Procedure(ili =>
            {
                // A PIC X(8) "HELLO" and a binary 0 after it, as a program ends a C string.
                COBOLData record = Data("HELLO     ");
                // Bytes 8 and 9 past the 8-character field are set to 0. strlen then stops at 8,
                // counting the three trailing blanks inside the field.
                record.Block[8] = 0;
                record.Block[9] = 0;
                Assert.Equal(8, (int)strlen(record));
                COBOLData six = Data("abcdef");
                // memset writes three 'z' bytes into the native copy. The [In, Out] parameter and
                // the marshaler bring them back into six's block.
                memset(six, 'z', (IntPtr)3);
                Assert.Equal("zzzdef", Text(six));

                // JMPCINT2 is reached by name and JMPCINT3 directly after it within the same body;
                // each returns 0.
                Assert.Equal(0, (int)Dyna(ili, "JMPCINT2", typeof(SUBRTEST)).Invoke(null, null));
                Assert.Equal(0, JMPCINT3.Procedure());
            });
        }
    }
}
