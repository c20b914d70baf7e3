/*
 * Runs the runtime's arithmetic, conversion, comparison, move, edit, CSV STRING/UNSTRING, SEARCH
 * ALL and floating-point routines directly. Each test builds its operands from ASCII text or
 * packed hex and asserts the exact result bytes, the pointer and tally values, or the return code.
 * Most tests call the routine inside Run.In with a described program's LIA, which supplies the ili
 * that the JMP-style routines take. Tests that use CollatingProgram get a program whose collating
 * sequence changes alphanumeric order. The low-level packed, binary and zoned routines are also
 * called bare, outside Run.In. Shared helpers build attribute words, wide packed operands and
 * single-key searches.
 */
using System;
using System.Text;
using Pelvitia.COBOL.Runtime.Nucleus;
using Pelvitia.COBOL.Runtime.OmeLib;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Xunit;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// Arithmetic, conversions, comparisons, moves, edits, STRING/UNSTRING, SEARCH ALL
    /// and floating point, called the way a compiled program calls them.
    /// </summary>
    public class NumericTests
    {
        /// <summary>
        /// Describes a program with no collating table. Tests pass Program.Lia to Run.In whenever
        /// only the default character order matters.
        /// </summary>
        private static class Program
        {
            /// <summary>
            /// This is a static readonly field, so Describe runs once, before first use. Every test
            /// that names Program.Lia shares the same description.
            /// </summary>
            internal static readonly LIA Lia = CompiledProgram.Describe("NUMTEST", typeof(Program));
        }

        /// <summary>A program with a PROGRAM COLLATING SEQUENCE that puts digits after letters.</summary>
        private static class CollatingProgram
        {
            /// <summary>
            /// collatingOffset 4 matches the four bytes that Table leaves before its 256 weights.
            /// The table is therefore read from index 4, one weight per byte value.
            /// </summary>
            internal static readonly LIA Lia = CompiledProgram.Describe("NUMCOLL", typeof(CollatingProgram),
                table: Table(), collatingOffset: 4);

            /// <summary>
            /// Returns four zero bytes followed by 256 weights, one for each byte value. Every byte
            /// weighs itself except the ten digits.
            /// </summary>
            private static byte[] Table()
            {
                byte[] t = new byte[4 + 256];
                // Starts from the identity order, so letters, space and punctuation compare
                // exactly as in plain ASCII.
                for (int i = 0; i < 256; i++) t[4 + i] = (byte)i;
                // '0' (0x30) gets weight 0xF0 and '9' gets 0xF9. Both lie above every ASCII
                // letter, so "A1" sorts after "AB" under this program but before it in ASCII.
                for (int c = '0'; c <= '9'; c++) t[4 + c] = (byte)(0xF0 + c - '0');
                return t;
            }
        }

        /// <summary>
        /// Thin forwards that keep the test bodies short. Text turns a string into an item through
        /// CompiledProgram.Data, and Item wraps a raw byte array through Run.Item.
        /// </summary>
        private static byte[] Pk(string hex) { return Run.Pk(hex); }
        private static string Hex(byte[] b) { return Run.Hex(b); }
        private static COBOLData Item(byte[] b) { return Run.Item(b); }
        private static COBOLData Text(string s) { return CompiledProgram.Data(s); }

        /// <summary>Attribute word of a numeric item: scale, digits, type flag.</summary>
        private static uint Info(int digits, int scale, int flag = 0)
        {
            // Flag goes in the top byte, digits in the third byte, and scale in the low 16 bits.
            // The scale is masked, so a negative scale cannot spill into the digits field. For
            // example, Info(5, 2) is 0x00050002 and Info(4, 2, 0x80) is 0x80040002.
            return (uint)((flag << 24) | (digits << 16) | (scale & 0xFFFF));
        }

        /// <summary>
        /// A smoke test of each packed routine: add and subtract, multiply, divide with remainder,
        /// scale left and right, round, and size check.
        /// </summary>
        [Fact]
        public void PackedDecimalArithmetic()
        {
            Run.In(Program.Lia, ili =>
            {
                byte[] r = new byte[3];
                // With the last flag true the operands are added: 123 + 45 gives 168 in a
                // three-byte, five-digit result. With false, the next call subtracts: 45 - 123
                // gives -78, so the sign nibble is D.
                addp.ADDP_CobCob(Pk("123C"), 0, 2, 2, Pk("045C"), 0, 2, 2, r, 0, 3, 5, 3, false, true);
                Assert.Equal("00168C", Hex(r));
                addp.ADDP_CobCob(Pk("045C"), 0, 2, 2, Pk("123C"), 0, 2, 2, r, 0, 3, 5, 3, false, false);
                Assert.Equal("00078D", Hex(r));
                byte[] m = new byte[4];
                // 123 times -45 is -5535, written into four bytes holding seven digits, with a
                // negative sign.
                mltp.MLTP(m, 0, 4, 7, 4, Pk("123C"), 0, 2, 3, 2, Pk("045D"), 0, 2, 3, 2);
                Assert.Equal("0005535D", Hex(m));
                byte[] q = new byte[3], rem = new byte[2];
                // 1000 / 7 gives quotient 142 and remainder 6. Both are positive because both
                // operands carry C.
                divp.DIVPR(q, 0, 3, 5, 3, Pk("01000C"), 0, 3, 5, 3, Pk("007C"), 0, 2, 3, 2, rem, 0, 2, 3, 2);
                Assert.Equal("00142C006C", Hex(q) + Hex(rem));
                byte[] s = new byte[4];
                // Shifts 123 left by two digits into a seven-digit field, giving 12300.
                scpl.SCPL(Pk("123C"), 0, 2, 3, 2, s, 0, 4, 7, 4, 2);
                Assert.Equal("0012300C", Hex(s));
                byte[] t = new byte[2];
                // Drops the two low digits of 12345, leaving 123 in a three-digit result.
                scpr.SCPR(Pk("12345C"), 0, 3, 5, 3, t, 0, 2, 3, 2, 2);
                Assert.Equal("123C", Hex(t));
                // Drops two digits of -12355 with rounding. The dropped 55 rounds 123 up to 124,
                // and the D sign is kept.
                rndp.RNDP(Pk("12355D"), 0, 3, 5, 3, 5, t, 0, 2, 3, 2, 2);
                Assert.Equal("124D", Hex(t));
                // SZCP returns 1 when a digit above the kept count is nonzero. In 01234 the digits
                // above the low three are 01, so it returns 1; in 00234 they are 00, so it returns
                // 0.
                Assert.Equal(1, szcp.SZCP(Pk("01234C"), 0, 3, 5, 3, 3));
                Assert.Equal(0, szcp.SZCP(Pk("00234C"), 0, 3, 5, 3, 3));
            });
        }

        [Fact]
        public void BinaryArithmeticAndCompare()
        {
            // Binary operands are passed as two words per value. The second word sign-extends the
            // first, as shown by (-250, -1) and by the carry test further down.
            Run.In(Program.Lia, ili =>
            {
                byte[] b = new byte[8];
                // 100 + (-250) = -150. The result is stored as eight little-endian bytes, so
                // BitConverter reads it back directly.
                addb4.ADDB4(100, 0, -250, -1, b, 0, 8);
                Assert.Equal(-150L, BitConverter.ToInt64(b, 0));
                // 100 - 250 gives the same -150 through the subtract routine.
                subb4.SUBB4(100, 0, 250, 0, b, 0, 8);
                Assert.Equal(-150L, BitConverter.ToInt64(b, 0));
                byte[] p = new byte[16];
                // -4e9 × 3e9 = -1.2e19 lies outside the Int64 range, so the product needs 16
                // bytes. The check rebuilds it as the unsigned low word plus the signed high word
                // times 2^64.
                mltb.MLTB4(-4000000000L, 3000000000L, p, 0, 16);
                Assert.Equal(-12000000000000000000m,
                    (decimal)BitConverter.ToUInt64(p, 0) + (decimal)BitConverter.ToInt64(p, 8) * 18446744073709551616m);
                byte[] q = new byte[8], r = new byte[8];
                // The dividend -100 is passed as an all-ones high word over (ulong)-100, and the
                // divisor 7 as 0 over 7. -100 / 7 truncates to -14, and the remainder -2 keeps the
                // dividend's sign.
                divb.DIVBR(q, 0, 8, ulong.MaxValue, unchecked((ulong)-100L), 0, 7, r, 0, 8);
                Assert.Equal(-14L, BitConverter.ToInt64(q, 0));
                Assert.Equal(-2L, BitConverter.ToInt64(r, 0));
                // The results -1, 1 and 0 mean less, greater and equal. In the middle case a
                // nonzero second word on the left outweighs the -1 in the right's first word.
                Assert.Equal(-1, cbbi4.CBBI4(-1, -1, 5, 0));
                Assert.Equal(1, cbbi4.CBBI4(0, 1, -1, 0));
                Assert.Equal(0, cbbi4.CBBI4(7, 0, 7, 0));
            });
        }

        [Fact]
        public void ZonedPackedBinaryConversions()
        {
            Run.In(Program.Lia, ili =>
            {
                // Packed 12345 with a D sign reads back as the negative binary value -12345.
                Assert.Equal(-12345L, cvbp.CVBP2(Pk("12345D"), 0, 3, 5, 3));
                // Trailing overpunch: zone 5 is negative, "U" is -5.
                Assert.Equal(-125L, cvbz.CVBZ2(Run.Ascii("012U"), 0, 4, 4, 0));
                byte[] pk = new byte[3];
                // Packs the trailing-overpunched zoned value 0012U (sign code 5). The U's digit 5
                // lands in the last digit position and its minus becomes the D nibble.
                cvpz.CVPZ(pk, 0, 3, 5, 3, Run.Ascii("0012U"), 0, 5, 5, 5, 3);
                Assert.Equal("00125D", Hex(pk));
                byte[] zd = new byte[5];
                // Unpacks -1234 into five zoned bytes. The sign is overpunched on the last digit,
                // so 4 becomes T, which follows the same pattern as U for -5.
                cvzp.CVZP(zd, 0, 5, 5, 5, Pk("01234D"), 0, 3, 5, 3, 3);
                Assert.Equal("0123T", Encoding.ASCII.GetString(zd));
                byte[] p4 = new byte[4];
                // The binary source is the eight little-endian bytes of -9876, packed into seven
                // digits with a D sign.
                cvpb.CVPB4(p4, 0, 4, 7, 4, BitConverter.GetBytes(-9876L), 0, 8);
                Assert.Equal("0009876D", Hex(p4));
                // Unsigned two-digits-a-byte to packed and back.
                byte[] p3 = new byte[3];
                conv36.CONV36(Pk("1234"), 0, 2, 4, p3, 0, 3);
                Assert.Equal("01234F", Hex(p3));
                byte[] u2 = new byte[2];
                // CONV63 reverses CONV36. The F-signed packed 01234 goes back to the two bytes 12
                // 34, which shows that the leading zero digit is dropped.
                conv63.CONV63(p3, 0, 3, 4, u2, 0, 2);
                Assert.Equal("1234", Hex(u2));
                // Big-endian binary to a native integer.
                Assert.Equal(-123L, Conv5B.MuxCobolToI8(new byte[] { 0xFF, 0x85 }, 0, 2));
            });
        }

        [Fact]
        public void NumericAndClassComparisons()
        {
            // Covers packed and zoned numeric compares and the class test driven by a 256-byte
            // table.
            Run.In(Program.Lia, ili =>
            {
                // The operands have different lengths, and 123 against 124 returns -1. Length does
                // not decide the order.
                Assert.Equal(-1, cbpi.CBPI(Pk("123C"), 0, 2, 3, 2, Pk("00124C"), 0, 3, 5, 3));
                // Negative zero (000D) compares equal to positive zero (0C), so the sign of a zero
                // value does not count.
                Assert.Equal(0, cbpi.CBPI(Pk("000D"), 0, 2, 3, 2, Pk("0C"), 0, 1, 1, 1));
                Assert.Equal(0, cbpi.CBPI_CobImm(Pk("000C"), 0, 2, 3, 2, 0, 0, 0, 0x0D, 1, 1, 1));
                // -125 in trailing overpunch (sign code 5) against unsigned 0124 (sign code 0)
                // returns -1.
                Assert.Equal(-1, cbzi.CBZI(Run.Ascii("012U"), 0, 4, 4, 5, Run.Ascii("0124"), 0, 4, 4, 0));
                // The compiler's class table: zero marks the characters of the class.
                byte[] numeric = new byte[256];
                // Byte values '0' to '9' map to 0, so they are members of the class; every other
                // byte maps to 1.
                for (int i = 0; i < 256; i++) numeric[i] = (byte)(i >= '0' && i <= '9' ? 0 : 1);
                // Every byte of "0123" is in the class, so the result is 0. Changing one byte to
                // 'A' in the next call gives -1.
                Assert.Equal(0, cbclsj.CBCLSJ(Run.Ascii("0123"), 0, 4, numeric, 0, 256, 0));
                Assert.Equal(-1, cbclsj.CBCLSJ(Run.Ascii("01A3"), 0, 4, numeric, 0, 256, 0));
                // With 4 as the last argument, the trailing '-' of "123-" does not fail the test
                // and the result is 0.
                Assert.Equal(0, cbclsj.CBCLSJ(Run.Ascii("123-"), 0, 4, numeric, 0, 256, 4));
                // ALPHABETIC: a field of letters and spaces only, its last byte a letter, passes.
                byte[] alphabetic = new byte[256];
                for (int i = 0; i < 256; i++) alphabetic[i] = (byte)(i >= 'A' && i <= 'Z' || i == ' ' ? 0 : 1);
                Assert.Equal(0, cbclsj.CBCLSJ(Run.Ascii("AB C"), 0, 4, alphabetic, 0, 256, 1));
            });
        }

        [Fact]
        public void BitAndBooleanOperations()
        {
            Run.In(Program.Lia, ili =>
            {
                // The bitwise routines take a byte buffer, an offset, a length and a bit count for
                // the result and for each of the two operands.
                byte[] o = new byte[2];
                // F00F AND AAAA is A00A. The OR and XOR calls below reuse the same output buffer
                // and give FAAF and 5AA5.
                andib.ANDIB(o, 0, 2, 16, new byte[] { 0xF0, 0x0F }, 0, 2, 16, new byte[] { 0xAA, 0xAA }, 0, 2, 16);
                Assert.Equal("A00A", Hex(o));
                orib.ORIB(o, 0, 2, 16, new byte[] { 0xF0, 0x0F }, 0, 2, 16, new byte[] { 0xAA, 0xAA }, 0, 2, 16);
                Assert.Equal("FAAF", Hex(o));
                xorib.XORIB(o, 0, 2, 16, new byte[] { 0xF0, 0x0F }, 0, 2, 16, new byte[] { 0xAA, 0xAA }, 0, 2, 16);
                Assert.Equal("5AA5", Hex(o));
                byte[] eb = new byte[12];
                // The asserted text holds bits 4 through 15 of A5F0, one ASCII '0' or '1' per bit.
                // It fills all twelve bytes of eb.
                BooleanConvert.JMP2IBEB(ili, Item(new byte[] { 0xA5, 0xF0 }), 8, 4, Item(eb), 12, 0);
                Assert.Equal("010111110000", Encoding.ASCII.GetString(eb));
                byte[] ib = { 0xFF, 0xFF };
                BooleanConvert.JMP2EBIB(ili, Text("1010"), 4, 0, Item(ib), 8, 2);
                Assert.Equal("E83F", Hex(ib));
            });
        }

        [Fact]
        public void AlphanumericJustifiedMovesAndTranslate()
        {
            Run.In(Program.Lia, ili =>
            {
                // The dots mark receiver bytes the move has not written. Every byte is replaced by
                // either data or space padding.
                COBOLData r = Text("......");
                // 0x2000 left-aligns "ABC" and pads with spaces. Adding 0x80 in the next call
                // right-justifies it instead.
                CharacterConvert.JMP2EXID(ili, Text("ABC"), 3, r, 6, 0x2000u);
                Assert.Equal("ABC   ", CompiledProgram.Text(r));
                CharacterConvert.JMP2EXID(ili, Text("ABC"), 3, r, 6, 0x2080u);
                Assert.Equal("   ABC", CompiledProgram.Text(r));
                COBOLData all = Text("..........");
                // With 0x80 the repeated "ABCD" is aligned to the right end of the ten bytes, so
                // the left end is cut: CDABCDABCD.
                CharacterConvert.JMP2AFIT(ili, Text("ABCD"), 4, all, 10, 0x80);
                Assert.Equal("CDABCDABCD", CompiledProgram.Text(all));
                byte[] table = new byte[256];
                // Lower-case letters map to their upper-case codes by subtracting 32. Every other
                // byte maps to itself.
                for (int i = 0; i < 256; i++) table[i] = (byte)(i >= 'a' && i <= 'z' ? i - 32 : i);
                byte[] x = Run.Ascii("abC-z");
                // Translates the five bytes in place through the table, so the '-' and the already
                // upper 'C' stay as they are.
                trn.TRN0(x, 0, 5, table, 0, 256);
                Assert.Equal("ABC-Z", Encoding.ASCII.GetString(x));
            });
        }

        /// <summary>XXX/XX: copy 3, insert '/', copy 2.</summary>
        private static readonly byte[] SlashMask = { 3, 0, 0, 0, 0x80, 3, 0, 0, 0, 1, 1, 0, 0, 0, 0x80, 2, 0, 0, 0 };

        /// <summary>999.99-: digits 3, insertion 1, digits 2, trailing minus.</summary>
        private static readonly byte[] DeEditMask = { 4, 0, 0x40, 0, 3, 3, 2, 1, 3, 2, 6, 1 };

        [Fact]
        public void EditedMovesAndDeEditing()
        {
            Run.In(Program.Lia, ili =>
            {
                COBOLData ed = Text("......");
                // Copies three source bytes, inserts '/', then copies two, following the mask's
                // three entries.
                EditConvert.JMP2EDIT(ili, Text("ABCDE"), 5, ed, 6, Item(SlashMask), 0);
                Assert.Equal("ABC/DE", CompiledProgram.Text(ed));
                byte[] z = new byte[5];
                // De-edits "123.45-" into five zoned bytes. The point is removed, and the trailing
                // minus becomes 0x55, the U overpunch for -5 seen earlier.
                EditConvert.JMP2DEDT(ili, Text("123.45-"), 7, Item(z), 5, Item(DeEditMask));
                Assert.Equal("3132333455", Hex(z));
                // ZZZZ9 from S9(5) PACKED-DECIMAL.
                byte[] edited = Run.Ascii("ZZZZ9");
                // The 'Z' fill turns the leading zeros of 00123 into spaces and leaves the
                // significant digits.
                mvedzr.MVEDZR(Pk("00123C"), 0, 3, 5, 0, edited, 0, 5, false, (byte)'Z');
                Assert.Equal("  123", Encoding.ASCII.GetString(edited));
            });
        }

        [Fact]
        public void AlphanumericCompareWithCollatingSequence()
        {
            Run.In(CollatingProgram.Lia, ili =>
            {
                // In ASCII "A1" < "AB"; the program's sequence puts digits after letters.
                Assert.Equal(4, Compare.JMP2PCSC(ili, Text("A1"), 2, Text("AB"), 2, 0));
                // "AB" is padded with a space to match "AB ", so the compare is equal and returns
                // 0.
                Assert.Equal(0, Compare.JMP2PCSC(ili, Text("AB "), 3, Text("AB"), 2, 0));
                // "AB" padded with a space falls below "AB!" because space (0x20) is under '!'
                // (0x21). The result is -4; the unequal results in this file are 4 or -4.
                Assert.Equal(-4, Compare.JMP2PCSC(ili, Text("AB"), 2, Text("AB!"), 3, 0));
            });
        }

        /// <summary>Packed value of a 32-byte dividend or 16-byte divisor.</summary>
        private static byte[] Wide(string digits, int bytes, bool negative = false)
        {
            // Left-pads the digits to 2*bytes-1 and adds the sign nibble. For example, Wide("5",
            // 32) gives 63 digits plus C, which is 64 hex characters, two per byte of 32.
            return Pk(digits.PadLeft(2 * bytes - 1, '0') + (negative ? "D" : "C"));
        }

        private static string Unpack(byte[] b)
        {
            // Reads a packed buffer as a decimal string for readable asserts.
            string h = Hex(b);
            // Drops the sign nibble and the leading zeros. "00142D" becomes "142", and an all-zero
            // value becomes empty and then "0".
            string d = h.Substring(0, h.Length - 1).TrimStart('0');
            // Only a D nibble adds "-". A negative zero would therefore print as "-0".
            return (h.EndsWith("D") ? "-" : "") + (d.Length == 0 ? "0" : d);
        }

        [Fact]
        public void LargeDivideAndDivideByZero()
        {
            Run.In(Program.Lia, ili =>
            {
                byte[] q = new byte[32], r = new byte[16];
                // A 32-byte dividend over a 16-byte divisor returns 0 when the last argument is
                // 0x80. The quotient and remainder land in q and r.
                Assert.Equal(0, Divide.JMP3DIDD(ili, Item(Wide("123456789012345678901234567890", 32)),
                    Item(Wide("98765432109", 16)), Item(q), Item(r), 0x80));
                Assert.Equal("1249999988620468750 5353474140", Unpack(q) + " " + Unpack(r));
                // Dividing by zero with 0x80 returns 16 instead of throwing. q and r still held
                // the previous quotient and remainder, so the "0 0" on the next line shows that
                // both were overwritten with zeros.
                Assert.Equal(16, Divide.JMP3DIDD(ili, Item(Wide("5", 32)), Item(Wide("0", 16)), Item(q), Item(r), 0x80));
                Assert.Equal("0 0", Unpack(q) + " " + Unpack(r));
                // Dividing by zero with 0 as the last argument throws DivideByZeroException
                // instead of returning a code.
                Assert.Throws<DivideByZeroException>(() =>
                    Divide.JMP3DIDD(ili, Item(Wide("5", 32)), Item(Wide("0", 16)), Item(q), Item(r), 0));
            });
        }

        /// <summary>X(5), 9(3)V99, S9(3) SIGN TRAILING SEPARATE, X(3): flags, decimals, offset, length.</summary>
        private static readonly int[,] StringItems = { { 0, 0, 0, 5 }, { 0x40, 2, 5, 5 }, { 0x68, 0, 10, 4 }, { 0, 0, 14, 3 } };

        /// <summary>X(3), 9(3)V9, S9(2) SIGN LEADING SEPARATE.</summary>
        private static readonly int[,] UnstringItems = { { 0, 0, 0, 3 }, { 0x40, 1, 3, 4 }, { 0x78, 0, 7, 3 } };

        [Fact]
        public void StringAndUnstringWithDelimitersPointerAndOverflow()
        {
            Run.In(Program.Lia, ili =>
            {
                // The sender matches StringItems: "AB   " as X(5), "01250" as 12.50, "012-" as -12
                // with a trailing separate sign, and a"b as X(3).
                COBOLData send = Text("AB   01250012-a\"b");
                COBOLData rcv = Text("..........................");
                int ptr = 1;
                // Control 0x100 writes comma-separated values. Trailing spaces are dropped, 12.50
                // loses its trailing zero, the sign of -12 goes in front, and the embedded quote
                // is doubled inside quotes. That is 18 characters, so the pointer moves from 1 to
                // 19.
                Assert.Equal(0, CsvString.JMP2STRN(ili, 0x100, rcv, ref ptr, 1, new[] { new StringInfo(send, 1, 4, StringItems) }));
                Assert.Equal("AB,12.5,-12,\"a\"\"b\"........", CompiledProgram.Text(rcv));
                Assert.Equal(19, ptr);
                // ON OVERFLOW: what fits is moved, the pointer tells how far.
                rcv = Text("...........");
                ptr = 3;
                // Writing starts at position 3, so only nine bytes fit: "AB,12.5,-". The call
                // returns 1, the pointer ends at 3 + 9 = 12, and the first two dots are untouched.
                Assert.Equal(1, CsvString.JMP2STRN(ili, 0x140, rcv, ref ptr, 1, new[] { new StringInfo(send, 1, 4, StringItems) }));
                Assert.Equal("..AB,12.5,-", CompiledProgram.Text(rcv));
                Assert.Equal(12, ptr);

                COBOLData dst = Text("..........");
                int tally = 0;
                ptr = 3;
                // Starting at position 3 skips "x,". The quoted "a,b" keeps its comma, 12.5 goes
                // into 9(3)V9 as 0125, and -7 goes into S9(2) with a leading separate sign as -07.
                Assert.Equal(0, CsvUnstring.JMP2UNST(ili, 0, Text("x,\"a,b\",12.5,-7"), ref ptr, ref tally, 1,
                    new[] { new UnstringInfo(dst, 1, 3, UnstringItems) }));
                Assert.Equal("a,b0125-07", CompiledProgram.Text(dst));
                // The sender is 15 characters long, so the pointer ends just past it at 16. The
                // tally counts the three receiving fields.
                Assert.Equal(16, ptr);
                Assert.Equal(3, tally);
                // A fourth field has no receiver: overflow, with the pointer on that field.
                ptr = 1;
                tally = 0;
                // The fourth value "9" starts at position 7, which is where the pointer stops. The
                // tally still counts only the three fields that were stored.
                Assert.Equal(1, CsvUnstring.JMP2UNST(ili, 0x40, Text("a,1,2,9"), ref ptr, ref tally, 1,
                    new[] { new UnstringInfo(dst, 1, 3, UnstringItems) }));
                Assert.Equal(7, ptr);
                Assert.Equal(3, tally);
            });
        }

        /// <summary>One key of SEARCH ALL: its attribute, displacement, length and decimals.</summary>
        private static int Search(ILI ili, byte[] table, int entry, int count, uint attribute, uint displacement,
            int length, byte[] value, out int offset)
        {
            // Builds one key description and runs a single-key SEARCH ALL. The key count of 1
            // passed to JMP2SALL matches the one-element key array.
            ComparisonInfo key = new ComparisonInfo();
            // The key length goes in the upper 16 bits of the third argument, and the search value
            // is wrapped as an item.
            key.SetInitdata(attribute, displacement, length << 16, Item(value));
            // Returns JMP2SALL's code, which is 0 when an entry matches and -1 when none does in
            // these tests. offset receives the matching entry's byte offset in the table.
            return SearchAll.JMP2SALL(ili, Item(table), entry, count, 1, out offset, new[] { key });
        }

        [Fact]
        public void SearchAllOverKeyedTable()
        {
            Run.In(Program.Lia, ili =>
            {
                // ASCENDING KEY S9(9) COMP (big-endian) at offset 2 of 6-byte entries.
                int[] keys = { -50, -3, 0, 7, 1000 };
                byte[] table = new byte[30];
                for (int i = 0; i < keys.Length; i++)
                {
                    // BitConverter gives the machine's byte order. Reversing it on a little-endian
                    // machine stores each key big-endian at byte 2 of its six-byte entry.
                    byte[] k = BitConverter.GetBytes(keys[i]);
                    Array.Reverse(k);
                    Buffer.BlockCopy(k, 0, table, 6 * i + 2, 4);
                }
                // The low byte 0x80 asks for ascending order, as the 0x80 and 0x00 rows of
                // SearchAllAlphanumericKey show. The other fields are used as they stand.
                const uint binaryAscending = 0x80 | (0x08 << 8) | (1 << 16) | (1u << 24);
                int offset;
                // The search value 7 is found in the fourth entry. The offset is 18 = 3 × 6, the
                // start of the entry rather than of its key at byte 20.
                Assert.Equal(0, Search(ili, table, 6, 5, binaryAscending, 2, 4, BitConverter.GetBytes(7), out offset));
                Assert.Equal(18, offset);
                // 8 lies between 7 and 1000 and is not in the table, so the search returns -1.
                Assert.Equal(-1, Search(ili, table, 6, 5, binaryAscending, 2, 4, BitConverter.GetBytes(8), out offset));
            });
        }

        [Fact]
        public void FloatingPointConversionsBothWays()
        {
            Run.In(Program.Lia, ili =>
            {
                double d = -3.75;
                byte[] pk = new byte[3];
                // -3.75 into a packed item with five digits and scale 2 becomes 00375 with a D
                // sign, and the call returns 0.
                Assert.Equal(0, FloatConvert.JMP2IFID(ili, ref d, 8u, Item(pk), Info(5, 2)));
                Assert.Equal("00375D", Hex(pk));
                double back;
                // The packed value 01234 with a D sign and scale 2 reads back as -12.34.
                FloatConvert.JMP2IDIF(ili, Item(Pk("01234D")), Info(5, 2), out back, 8u);
                Assert.Equal(-12.34, back);
                // The external floating text +1.25E+02 converts to the double 125.
                FloatConvert.JMP2EFIF(ili, Text("+1.25E+02"), Info(4, 2, 0x80), out back, 8u);
                Assert.Equal(125.0, back);
                // Exponent -99 with one decimal: the power of ten is 10^-100.
                FloatConvert.JMP2EFIF(ili, Text("+1.5E-99"), Info(3, 1, 0x80), out back, 8u);
                // The value is scaled back by 1E99 and compared to 12 decimal places, because
                // 1.5E-99 cannot be held exactly.
                Assert.Equal(1.5, back * 1E99, 12);
                COBOLData ef = Text(".........");
                d = -0.000123;
                // -0.000123 is written as a nine-character external float: sign, three mantissa
                // digits and a signed two-digit exponent.
                FloatConvert.JMP2IFEF(ili, ref d, 8u, ef, Info(4, 2, 0x80));
                Assert.Equal("-1.23E-04", CompiledProgram.Text(ef));
                // A floating result into a field longer than its image: the image, then zeros.
                byte[] f = new byte[10];
                // f is reused: the eight-byte image and two zeros from the next call overwrite all
                // ten bytes, whatever the first call left.
                Floating.ConvR4ToCobol(1.5f, f, 0, 6);
                Assert.Equal(Hex(BitConverter.GetBytes(1.5f)) + "000000000000", Hex(f));
                Floating.ConvR8ToCobol(1.5, f, 0, 10);
                Assert.Equal(Hex(BitConverter.GetBytes(1.5)) + "0000", Hex(f));
            });
        }

        // ---------------------------------------------------------------------------------
        // The rules the arithmetic and conversions above rest on.
        // ---------------------------------------------------------------------------------

        [Theory]
        [InlineData("999C", "001C", true, "000C")]                 // carry out of the result is dropped, zero is +
        [InlineData("123C", "123C", false, "000C")]                // equal magnitudes, opposite signs: +0
        [InlineData("123D", "045C", true, "078D")]                 // opposite signs: the larger magnitude gives the sign
        [InlineData("100000000000000000001C", "002C", false, "999C")] // a long operand decides the magnitude
        public void PackedAddKeepsSignAndTruncates(string a, string b, bool add, string expected)
        {
            // The result is always two bytes (three digits). Operand byte counts come from the hex
            // length, so "123C" passes 2, and the 21-byte row shows that a long operand is read in
            // full.
            byte[] r = new byte[2];
            // For example, 999 + 1 is 1000. Only the low three digits are kept, giving 000 with a
            // positive sign.
            addp.ADDP_CobCob(Pk(a), 0, a.Length / 2, a.Length / 2, Pk(b), 0, b.Length / 2, b.Length / 2, r, 0, 2, 3, 2, false, add);
            Assert.Equal(expected, Hex(r));
        }

        [Theory]
        [InlineData("0999999999999999999C", "001C", true, "001000000000000000000C")] // carry across the 64-bit word
        [InlineData("1000000000000000000C", "001C", false, "000999999999999999999C")] // borrow across the word
        [InlineData("0000000000000000001C", "002C", false, "000000000000000000001D")] // sign of the second
        public void PackedAddOver16Digits(string a, string b, bool add, string expected)
        {
            // An eleven-byte result holds 21 digits, so the sum crosses the boundary of a 64-bit
            // digit word. The asserted values show the carry or borrow going across it.
            byte[] r = new byte[11];
            addp.ADDP_CobCob(Pk(a), 0, 10, 10, Pk(b), 0, 2, 2, r, 0, 11, 21, 11, false, add);
            Assert.Equal(expected, Hex(r));
        }

        [Fact]
        public void PackedAddUnsignedResultTakesSignF()
        {
            // The first bool set to true gives the unsigned result sign F. -123 + 45 = -78 is
            // stored as 078F, and its minus is lost.
            byte[] r = new byte[2];
            addp.ADDP_CobCob(Pk("123D"), 0, 2, 2, Pk("045C"), 0, 2, 2, r, 0, 2, 3, 2, true, true);
            Assert.Equal("078F", Hex(r));
        }

        [Theory]
        [InlineData("88745098405767739379081D", "02220501065236075D", "44487566540033418295181547075C")] // product of 2^127 or more
        [InlineData("88745098405767739379081D", "02220501065236075C", "44487566540033418295181547075D")] // negative, 32-byte product
        [InlineData("000D", "123C", "00000000000000000000000000000C")]                                   // zero product is +
        public void PackedMultiplyKeepsLowDigitsAndSign(string a, string b, string expected)
        {
            // The fifteen-byte result holds 29 digits. An operand's digit count is its hex length
            // minus one, so "000D" is three digits in two bytes.
            byte[] r = new byte[15];
            // A zero product gets the C sign even when one factor is negative.
            mltp.MLTP(r, 0, 15, 29, 15, Pk(a), 0, a.Length / 2, a.Length - 1, a.Length / 2, Pk(b), 0, b.Length / 2, b.Length - 1, b.Length / 2);
            Assert.Equal(expected, Hex(r));
        }

        [Theory]
        [InlineData("01000D", "007C", "00142D", "006D")] // the remainder takes the dividend's sign
        [InlineData("01000C", "007D", "00142D", "006C")]
        [InlineData("00006C", "007D", "00000C", "006C")] // zero quotient is +
        public void PackedDivideSigns(string a, string b, string quotient, string remainder)
        {
            // The quotient's sign follows the product of the signs. The remainder follows only the
            // dividend's sign, so 1000 / -7 gives -142 remainder +6.
            byte[] q = new byte[3], r = new byte[2];
            divp.DIVPR(q, 0, 3, 5, 3, Pk(a), 0, 3, 5, 3, Pk(b), 0, 2, 3, 2, r, 0, 2, 3, 2);
            Assert.Equal(quotient + remainder, Hex(q) + Hex(r));
        }

        [Fact]
        public void PackedDivideByZeroThrows()
        {
            // Unlike JMP3DIDD, DIVPR has no return-code mode here: a zero divisor throws.
            byte[] q = new byte[3], r = new byte[2];
            Assert.Throws<DivideByZeroException>(() =>
                divp.DIVPR(q, 0, 3, 5, 3, Pk("01000C"), 0, 3, 5, 3, Pk("000C"), 0, 2, 3, 2, r, 0, 2, 3, 2));
        }

        [Theory]
        [InlineData("00049D", 2, "000C")]                   // rounds to zero: +
        [InlineData("0000000000000000000123456D", 3, "123D")] // 16-byte source
        public void PackedRounding(string source, int scale, string expected)
        {
            byte[] r = new byte[2];
            // The digit count is 2 × length - 1, so a three-byte source has five digits and the
            // thirteen-byte source has 25.
            byte[] src = Pk(source);
            // -0.49 (00049 with scale 2) rounds to 0, and the zero result takes the C sign.
            rndp.RNDP(src, 0, src.Length, 2 * src.Length - 1, src.Length, 5, r, 0, 2, 3, 2, scale);
            Assert.Equal(expected, Hex(r));
        }

        [Theory]
        [InlineData(1, "000001230C")] // odd: digits move across the nibble
        [InlineData(3, "000123000C")] // odd, with a whole zero byte
        public void PackedScaleLeftOddAndEven(int scale, string expected)
        {
            // 123 shifted left by one digit is 1230, and by three digits is 123000, each in a
            // nine-digit result.
            byte[] r = new byte[5];
            scpl.SCPL(Pk("123C"), 0, 2, 3, 2, r, 0, 5, 9, 5, scale);
            Assert.Equal(expected, Hex(r));
        }

        [Theory]
        [InlineData("12345D", 1, "234D")] // odd: digits move across the nibble, high digit cut
        [InlineData("00045D", 2, "000C")] // all digits dropped: +0
        public void PackedScaleRight(string source, int scale, string expected)
        {
            byte[] r = new byte[2];
            // 12345 shifted right by one digit is 1234, and the three-digit result keeps 234.
            // Shifting 00045 by two drops everything and gives positive zero.
            scpr.SCPR(Pk(source), 0, 3, 5, 3, r, 0, 2, 3, 2, scale);
            Assert.Equal(expected, Hex(r));
        }

        [Theory]
        [InlineData("00034C", 5, 2, 0)] // odd digit count: the check ends on a high nibble
        [InlineData("01123C", 4, 3, 1)] // even digit count: the first byte's low nibble
        [InlineData("00123C", 4, 3, 0)]
        [InlineData("00123C", 4, 2, 1)] // even count, then a high nibble
        public void PackedSizeError(string value, int digits, int kept, int expected)
        {
            // The declared digit count may be smaller than the bytes can hold, and the size check
            // reads only those digits.
            byte[] v = Pk(value);
            // Example: 01123 declared as four digits is 1123, and keeping three digits loses the
            // leading 1, so the result is 1.
            Assert.Equal(expected, szcp.SZCP(v, 0, v.Length, digits, v.Length, kept));
        }

        [Theory]
        [InlineData(7L, -2L, -3L, 1L)]
        [InlineData(-7L, -2L, 3L, -1L)]
        [InlineData(0x1234567890L, 0x10L, 0x123456789L, 0L)] // dividend over 32 bits
        public void BinaryDivideSigns(long a, long b, long quotient, long remainder)
        {
            byte[] q = new byte[8], r = new byte[8];
            // The first word passed for each operand is its sign extension (a >> 63: zero or all
            // ones) over its low word.
            divb.DIVBR(q, 0, 8, unchecked((ulong)(a >> 63)), unchecked((ulong)a), unchecked((ulong)(b >> 63)), unchecked((ulong)b), r, 0, 8);
            Assert.Equal(quotient, BitConverter.ToInt64(q, 0));
            // 7 / -2 is -3 remainder 1, and -7 / -2 is 3 remainder -1: the quotient truncates
            // toward zero and the remainder keeps the dividend's sign.
            Assert.Equal(remainder, BitConverter.ToInt64(r, 0));
        }

        [Fact]
        public void BinaryAddCarriesIntoHighWord()
        {
            byte[] r = new byte[16];
            // The first operand is -1 over 0, which is 2^64 - 1. Adding 1 clears the low eight
            // bytes and carries 1 into byte 8.
            addb4.ADDB4(-1, 0, 1, 0, r, 0, 16);
            Assert.Equal("00000000000000000100000000000000", Hex(r));
        }

        [Theory]
        [InlineData(100, 2, 700L)]
        [InlineData(10, 10, 70000000000L)]      // 10 times 10^9
        [InlineData(100000, 14, 700000000000000L)]
        public void BinaryScaleUp(int factor, int scale, long expected)
        {
            byte[] r = new byte[16];
            // In every row the result is 7 times ten to the scale. For example, scale 10 gives
            // 70000000000, which needs more than 32 bits.
            scl10_4.SCL10_4(r, 0, 16, 0, 7, factor, scale);
            Assert.Equal(expected, BitConverter.ToInt64(r, 0));
        }

        [Theory]
        [InlineData("0125", 0, 125L)]   // no sign
        [InlineData("-125", 2, -125L)]  // leading separate
        [InlineData("125-", 3, -125L)]  // trailing separate
        [InlineData("Q25", 4, -125L)]   // leading overpunch
        public void ZonedSignPositions(string zoned, int sign, long expected)
        {
            // Separate signs (codes 2 and 3) take one byte that is not a digit, so the digit count
            // is the length minus one.
            int digits = sign == 2 || sign == 3 ? zoned.Length - 1 : zoned.Length;
            Assert.Equal(expected, cvbz.CVBZ2(Run.Ascii(zoned), 0, zoned.Length, digits, sign));
            byte[] p = new byte[2];
            // The same zoned value packs to 125 with a sign that matches the binary result.
            cvpz.CVPZ(p, 0, 2, 3, 2, Run.Ascii(zoned), 0, zoned.Length, digits, sign, 3);
            Assert.Equal(expected < 0 ? "125D" : "125C", Hex(p));
        }

        /// <summary>Zoned to zoned with a scale; sign 1 none, 2/3 leading/trailing separate, 4/5 leading/trailing overpunch.</summary>
        [Theory]
        [InlineData("0125", 1, 3, 3, -1, 1, 4, "013+")]        // rounded, a plus sign added
        [InlineData("12-", 3, 4, 2, 2, 0, 3, "-1200")]         // scaled up, sign moved to the front
        [InlineData("I61", 4, 4, 4, -2, 1, 3, "@010")]         // the carry reaches the digit that held the sign
        [InlineData("-99", 2, 1, 1, -1, 1, 0, "0")]            // the carry leaves an unsigned field
        [InlineData("P5", 4, 2, 2, -1, 0, 3, "+00")]           // truncated to zero: plus
        public void ZonedMoveScalesAndRounds(string source, int sourceSign, int digits, int sign, int scale, int round, int signMode, string expected)
        {
            // Codes 2 and 3 are the separate signs, so the source's digit count excludes that
            // byte.
            int sourceDigits = sourceSign == 2 || sourceSign == 3 ? source.Length - 1 : source.Length;
            byte[] r = new byte[expected.Length];
            // Example from the first row: unsigned 0125 with scale -1 and rounding becomes 012.5,
            // then 013. The trailing separate sign of the receiver writes "+".
            rndz.RNDZ(r, 0, r.Length, digits, sign, Run.Ascii(source), 0, source.Length, sourceDigits, sourceSign, 5, signMode, scale, round);
            Assert.Equal(expected, Encoding.ASCII.GetString(r));
        }

        [Theory]
        [InlineData("00000C", 5, "ZZZZ9", 'Z', "    0")] // a 9 position shows the zero
        [InlineData("00123C", 5, "****9", '*', "**123")]  // check protection
        [InlineData("00120C", 4, "ZZZ9", 'Z', " 120")]    // even digit count starts on a low nibble
        public void ZeroSuppression(string packed, int digits, string mask, char fill, string expected)
        {
            byte[] edited = Run.Ascii(mask);
            // The fill byte also appears in the mask: '*' gives check protection and 'Z' gives
            // spaces. The 9 positions always show a digit.
            mvedzr.MVEDZR(Pk(packed), 0, 3, digits, 0, edited, 0, edited.Length, false, (byte)fill);
            Assert.Equal(expected, Encoding.ASCII.GetString(edited));
        }

        [Fact]
        public void ZeroSuppressionOfZonedSource()
        {
            byte[] edited = Run.Ascii("ZZZZ");
            // The true flag with a five-byte, four-digit source reads a zoned sender. The leading
            // zeros of 0012 become spaces.
            mvedzr.MVEDZR(Run.Ascii("+0012"), 0, 5, 4, 1, edited, 0, 4, true, (byte)'Z');
            Assert.Equal("  12", Encoding.ASCII.GetString(edited));
        }

        [Theory]
        [InlineData("123D", 2, "-123")]
        [InlineData("000D", 3, "000+")] // negative zero prints +
        [InlineData("123C", 4, "A23")]
        public void PackedToZonedSign(string packed, int sign, string expected)
        {
            byte[] z = new byte[expected.Length];
            // Sign code 3 prints negative zero as "000+". Code 4 overpunches the first digit, so
            // +123 starts with 'A'.
            cvzp.CVZP(z, 0, z.Length, 3, sign, Pk(packed), 0, 2, 3, 2, 3);
            Assert.Equal(expected, Encoding.ASCII.GetString(z));
        }

        [Fact]
        public void BinaryToPackedNegativeZeroIsPlus()
        {
            byte[] p = new byte[2];
            // -1000 in three digits keeps 000, and the zero result gets the C sign, not the D
            // sign.
            cvpb.CVPB4(p, 0, 2, 3, 2, BitConverter.GetBytes(-1000L), 0, 8);
            Assert.Equal("000C", Hex(p));
        }

        [Theory]
        [InlineData("123D", "00001D", -1)] // negatives order by magnitude reversed
        [InlineData("123C", "00123F", 0)]  // F is plus
        [InlineData("00123C", "123D", 1)]  // longer first operand
        public void PackedCompare(string a, string b, int expected)
        {
            // The digit count is the hex length minus one, so operands of different widths can be
            // compared.
            Assert.Equal(expected, cbpi.CBPI(Pk(a), 0, a.Length / 2, a.Length - 1, a.Length / 2, Pk(b), 0, b.Length / 2, b.Length - 1, b.Length / 2));
        }

        [Theory]
        [InlineData("-012", 2, "011-", 3, -1)]
        [InlineData("012", 0, "+012", 2, 0)]
        [InlineData("01R", 5, "01Q", 5, -1)]
        public void ZonedCompare(string a, int signA, string b, int signB, int expected)
        {
            int digitsA = signA == 2 || signA == 3 ? a.Length - 1 : a.Length;
            int digitsB = signB == 2 || signB == 3 ? b.Length - 1 : b.Length;
            // Codes 2 and 3 exclude the separate sign byte from the digit count, as in
            // ZonedSignPositions.
            Assert.Equal(expected, cbzi.CBZI(Run.Ascii(a), 0, a.Length, digitsA, signA, Run.Ascii(b), 0, b.Length, digitsB, signB));
        }

        [Theory]
        [InlineData("AB", 2, "AB", 2, 0x0000u, 0)]    // equal lengths
        [InlineData("AAAB", 4, "A", 1, 0x8000u, 4)]   // figurative constant: every byte against it
        [InlineData("ABAB9", 5, "AB", 2, 0x4000u, 4)] // ALL literal repeats
        [InlineData("AB", 2, "AB9", 3, 0x4000u, 0)]   // ALL literal longer than the field
        public void CollatingCompareBranches(string a, int la, string b, int lb, uint flag, int expected)
        {
            // Under CollatingProgram, 0x8000 compares each field byte against the single
            // figurative byte and 0x4000 repeats an ALL literal. Unequal results come back as 4 or
            // -4.
            Run.In(CollatingProgram.Lia, ili =>
                Assert.Equal(expected, Compare.JMP2PCSC(ili, Text(a), la, Text(b), lb, flag)));
        }

        [Theory]
        [InlineData("ABABB", "AB", 4)]   // the literal repeats
        [InlineData("AAAA", "B", -4)]    // one-byte literal
        [InlineData("AB", "ABC", 0)]     // literal longer than the field
        public void AllLiteralCompare(string field, string literal, int expected)
        {
            Run.In(Program.Lia, ili =>
                Assert.Equal(expected, Compare.JMP2ALIT(ili, Text(field), field.Length, Text(literal), literal.Length)));
        }

        [Theory]
        [InlineData("AB", "AB!", false, -1)]      // the shorter item is padded with the space
        [InlineData("AB\u001F", "AB", false, -1)] // a byte below the space in the longer item
        [InlineData("ABABB", "AB", true, 1)]      // ALL literal: the shorter item repeats
        public void NativeOrderCompare(string a, string b, bool all, int expected)
        {
            byte[] x = Run.Ascii(a), y = Run.Ascii(b);
            // CMPA repeats the shorter item. CMP pads the shorter one with the one-byte string " "
            // passed as an argument.
            int result = all
                ? cbcxi.CMPA(x, 0, x.Length, y, 0, y.Length, 0)
                : cbcxi.CMP(x, 0, x.Length, 0, y, 0, y.Length, 0, " ", 1, 0);
            Assert.Equal(expected, result);
        }

        [Theory]
        [InlineData("ABC", 2, 0x00u, "AB")]     // truncated on the right
        [InlineData("ABC", 2, 0x80u, "BC")]     // justified: truncated on the left
        [InlineData("AB", 6, 0x30200040u, "AB 0 0")] // two-byte filler
        [InlineData("AB", 5, 0x30200040u, "AB 0 ")]  // two-byte filler, odd pad: stays in the field
        [InlineData("AB", 5, 0x302000C0u, " 0 AB")]  // justified, odd pad: the data is kept
        public void MoveTruncatesAndPads(string send, int length, uint flag, string expected)
        {
            Run.In(Program.Lia, ili =>
            {
                // The receiver starts as dots, so any byte the move does not write would show up
                // in the expected text.
                COBOLData r = Text(new string('.', length));
                // The 0x80 bit right-justifies and cuts on the left. The flag's higher bytes give
                // the filler pair that appears as " 0" in the padding; with an odd pad, the last
                // filler byte is cut rather than the data.
                CharacterConvert.JMP2EXID(ili, Text(send), send.Length, r, length, flag);
                Assert.Equal(expected, CompiledProgram.Text(r));
            });
        }

        [Theory]
        [InlineData("ABC", 10, 0x00u, "ABCABCABCA")] // repeated, cut on the right
        [InlineData("ABCD", 3, 0x80u, "BCD")]         // justified, sender longer
        public void MoveAllRepeats(string send, int length, uint flag, string expected)
        {
            Run.In(Program.Lia, ili =>
            {
                COBOLData r = Text(new string('.', length));
                // Without 0x80, "ABC" repeats from the left and is cut on the right. With 0x80 and
                // a longer sender, the rightmost bytes "BCD" are kept.
                CharacterConvert.JMP2AFIT(ili, Text(send), send.Length, r, length, flag);
                Assert.Equal(expected, CompiledProgram.Text(r));
            });
        }

        [Theory]
        [InlineData("AB", 0x00u, "AB /  ")] // short source: blanks
        [InlineData("AB", 0x80u, "ABA/BA")] // without adjust: the source repeats
        public void EditFillsFloatingLevels(string send, uint flag, string expected)
        {
            Run.In(Program.Lia, ili =>
            {
                COBOLData ed = Text("......");
                // The same slash mask as above. With flag 0, a two-byte source leaves the unfilled
                // positions blank; with 0x80, the source repeats to fill them.
                EditConvert.JMP2EDIT(ili, Text(send), send.Length, ed, 6, Item(SlashMask), flag);
                Assert.Equal(expected, CompiledProgram.Text(ed));
            });
        }

        /// <summary>
        /// The mask is the entry count (2 bytes), the sign position flags, a pad byte, then a type
        /// and a count per entry: 3 digits, 2 insertion, 6 minus, 7 CR.
        /// </summary>
        [Theory]
        [InlineData("040040000303020103020601", "123.45 ", "3132333445")] // sign last, plus
        [InlineData("040040000303020103020601", "  1.20-", "3030313250")] // leading blanks become zeros
        [InlineData("040080000601030302010302", "-123.45", "3132333455")] // sign first
        [InlineData("03000000030303020702", "12345CR", "3132333455")]     // no sign symbol, CR
        public void DeEditSign(string mask, string edited, string expected)
        {
            Run.In(Program.Lia, ili =>
            {
                byte[] z = new byte[5];
                // The mask hex goes through Pk into a byte item. Seven edited characters de-edit
                // into five zoned bytes, with the sign overpunched on the last digit.
                EditConvert.JMP2DEDT(ili, Text(edited), 7, Item(z), 5, Item(Pk(mask)));
                Assert.Equal(expected, Hex(z));
            });
        }

        [Theory]
        [InlineData("1000", false, "7", false, "142", "6")]
        [InlineData("1000", true, "7", false, "-142", "-6")]
        [InlineData("1000", false, "7", true, "-142", "6")]
        [InlineData("100000000", false, "100000000", false, "1", "0")]   // the trial quotient is corrected
        [InlineData("1000000000000000000000000000005", false, "2000000000000000000000000000000", false, "0", "1000000000000000000000000000005")] // 31 remainder digits

        public void LargeDivide(string a, bool negA, string b, bool negB, string quotient, string remainder)
        {
            Run.In(Program.Lia, ili =>
            {
                byte[] q = new byte[32], r = new byte[16];
                // The dividend is 32 bytes and the divisor 16, with signs chosen per row. 0x80
                // makes a zero divisor return a code instead of throwing.
                Divide.JMP3DIDD(ili, Item(Wide(a, 32, negA)), Item(Wide(b, 16, negB)), Item(q), Item(r), 0x80);
                // In the last row the dividend is smaller than the divisor, so the quotient is 0
                // and the remainder is the whole 31-digit dividend.
                Assert.Equal(quotient + " " + remainder, Unpack(q) + " " + Unpack(r));
            });
        }

        [Theory]
        [InlineData(0x100u, "0000500", 0x40, 3, "0.5")]           // zero suppression, trailing zeros dropped
        [InlineData(0x100u, "0012000", 0x40, 3, "12")]            // no decimal point for zero decimals
        [InlineData(0x100u, "012U", 0x60, 0, "-125")]             // trailing overpunch
        [InlineData(0x200u, "12", 0x40, 0, "\"12\"")]             // numbers quoted
        [InlineData(0x100u, "a,b ", 0, 0, "\"a,b\"")]             // an embedded delimiter forces quotes
        [InlineData(0x180u, "a,b ", 0, 0, "a,b")]                 // tab form: the comma is data
        [InlineData(0x400u, "   ", 0, 0, "\"\"")]                 // blank items quoted
        public void StringEditsOneItem(uint control, string value, int flags, int decimals, string expected)
        {
            Run.In(Program.Lia, ili =>
            {
                // The receiver is twelve dots long, and only the first ptr - 1 characters are
                // compared, which is exactly what the call wrote.
                COBOLData rcv = Text(new string('.', 12));
                int ptr = 1;
                // Each item row is flags, decimals, offset and length. The single item covers the
                // whole value.
                int[,] items = { { flags, decimals, 0, value.Length } };
                CsvString.JMP2STRN(ili, control, rcv, ref ptr, 1, new[] { new StringInfo(Text(value), 1, 1, items) });
                Assert.Equal(expected, CompiledProgram.Text(rcv).Substring(0, ptr - 1));
            });
        }

        [Fact]
        public void StringTabDelimitsItems()
        {
            Run.In(Program.Lia, ili =>
            {
                COBOLData rcv = Text(new string('.', 8));
                int ptr = 1;
                int[,] items = { { 0, 0, 0, 2 }, { 0, 0, 2, 2 } };
                // Two two-byte items of "abcd" are written in tab form (0x180), so a tab goes
                // between them and no quotes are added.
                CsvString.JMP2STRN(ili, 0x180, rcv, ref ptr, 1, new[] { new StringInfo(Text("abcd"), 1, 2, items) });
                Assert.Equal("ab\tcd", CompiledProgram.Text(rcv).Substring(0, ptr - 1));
            });
        }

        [Fact]
        public void StringInvalidPointerWithOverflowPhraseReturnsError()
        {
            Run.In(Program.Lia, ili =>
            {
                int ptr = 0;
                // A pointer of 0 is outside the receiver. With 0x140 the call returns 1.
                Assert.Equal(1, CsvString.JMP2STRN(ili, 0x140, Text("...."), ref ptr, 1,
                    new[] { new StringInfo(Text("ab"), 1, 1, new[,] { { 0, 0, 0, 2 } }) }));
            });
        }

        [Theory]
        [InlineData("\"a\"\"b\"", 0, 0, 4, "a\"b ")] // doubled quote inside quotes
        [InlineData("12.345", 0x40, 2, 5, "01234")]   // extra decimals cut, message
        [InlineData("+7", 0x60, 0, 3, "00G")]         // trailing overpunch +7
        [InlineData("-7", 0x60, 0, 3, "00W")]
        [InlineData("-7", 0x68, 0, 3, "07-")]         // trailing separate
        [InlineData("abc", 0x80, 0, 3, "abc")]        // national, odd length filled exactly
        public void UnstringStoresOneField(string send, int flags, int decimals, int length, string expected)
        {
            Run.In(Program.Lia, ili =>
            {
                COBOLData dst = Text(new string('.', length));
                int ptr = 1, tally = 0;
                // Example: "12.345" into 9(3)V99 keeps two decimals, giving 01234, and the third
                // decimal is cut.
                CsvUnstring.JMP2UNST(ili, 0, Text(send), ref ptr, ref tally, 1,
                    new[] { new UnstringInfo(dst, 1, 1, new[,] { { flags, decimals, 0, length } }) });
                Assert.Equal(expected, CompiledProgram.Text(dst));
            });
        }

        [Fact]
        public void UnstringTooLongWithOverflowPhraseLeavesReceiver()
        {
            Run.In(Program.Lia, ili =>
            {
                COBOLData dst = Text("...");
                int ptr = 1, tally = 0;
                // "abcd" does not fit the three-byte receiver. With 0x40 the call returns 1, the
                // dots stay, and the tally stays 0.
                Assert.Equal(1, CsvUnstring.JMP2UNST(ili, 0x40, Text("abcd"), ref ptr, ref tally, 1,
                    new[] { new UnstringInfo(dst, 1, 1, new[,] { { 0, 0, 0, 3 } }) }));
                Assert.Equal("...", CompiledProgram.Text(dst));
                Assert.Equal(0, tally);
            });
        }

        [Fact]
        public void UnstringNotNumericAbends()
        {
            Run.In(Program.Lia, ili =>
            {
                int ptr = 1, tally = 0;
                // "1x" is not a number, so storing it in the numeric receiver (flags 0x40) throws
                // COBOLRuntimeException.
                Assert.Throws<COBOLRuntimeException>(() => CsvUnstring.JMP2UNST(ili, 0, Text("1x"), ref ptr, ref tally, 1,
                    new[] { new UnstringInfo(Text("..."), 1, 1, new[,] { { 0x40, 0, 0, 3 } }) }));
            });
        }

        [Theory]
        [InlineData("DDD", 0x80u, 8)]  // ascending, found
        [InlineData("CCC", 0x80u, -1)] // not found
        [InlineData("BBB", 0x00u, 8)]  // descending table
        public void SearchAllAlphanumericKey(string value, uint order, int expected)
        {
            // Each four-byte entry is a three-letter key and a digit. The descending table holds
            // the same entries in reverse order.
            byte[] table = Run.Ascii(order == 0x80 ? "AAA1BBB2DDD3FFF4" : "FFF4DDD3BBB2AAA1");
            Run.In(CollatingProgram.Lia, ili =>
            {
                int offset;
                int rc = Search(ili, table, 4, 4, order, 0, 3, Run.Ascii(value), out offset);
                // A found key reports its entry offset. For example, DDD is the third ascending
                // entry, so the offset is 2 × 4 = 8.
                Assert.Equal(expected, rc < 0 ? rc : offset);
            });
        }

        [Theory]
        [InlineData("123C", 4)]  // found
        [InlineData("012D", 0)]  // negative key sorts first
        public void SearchAllPackedKey(string value, int expected)
        {
            // Four two-byte packed keys in ascending order, the first of them negative.
            byte[] table = Pk("012D001C123C999C");
            const uint packedAscending = 0x80 | (0x08 << 8) | (8 << 16) | (8u << 24);
            Run.In(Program.Lia, ili =>
            {
                int offset;
                // 123C is the third entry, so the offset is 2 × 2 = 4.
                int rc = Search(ili, table, 2, 4, packedAscending, 0, 2, Pk(value), out offset);
                Assert.Equal(expected, rc < 0 ? rc : offset);
            });
        }

        [Theory]
        [InlineData(2, -3)]           // 2-byte keys
        [InlineData(8, 5000000000L)]  // 8-byte keys, beyond 32 bits
        public void SearchAllBinaryKeyWidths(int width, long value)
        {
            long[] keys = { -50, -3, 0, 7, 5000000000L };
            byte[] table = new byte[keys.Length * width];
            for (int i = 0; i < keys.Length; i++)
            {
                byte[] k = BitConverter.GetBytes(keys[i]);
                // Only the low width bytes of the little-endian long are reversed and copied, so
                // each entry is the key's big-endian low part.
                Array.Reverse(k, 0, width);
                Buffer.BlockCopy(k, 0, table, i * width, width);
            }
            const uint binaryAscending = 0x80 | (0x08 << 8) | (1 << 16) | (1u << 24);
            byte[] search = new byte[width];
            // The search value keeps the little-endian low width bytes, while the table holds them
            // big-endian.
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, search, 0, width);
            Run.In(Program.Lia, ili =>
            {
                int offset;
                // 5000000000 does not fit in two bytes, so the two-byte table searches only its
                // first four entries.
                int count = width == 2 ? 4 : 5;
                Assert.Equal(0, Search(ili, table, width, count, binaryAscending, 0, width, search, out offset));
                // The expected offset is the key's index times the width. For example, -3 is at
                // index 1, so the offset is 2 for two-byte keys; 5000000000 is at 4 × 8 = 32.
                Assert.Equal(Array.IndexOf(keys, value) * width, offset);
            });
        }

        [Fact]
        public void SearchAllUnsignedBinaryKeyTakesAnUnsignedValue()
        {
            // ASCENDING KEY 9(9) COMP-5 with the natural-number order flag: 0, 7, 2^31, 2^32-1.
            uint[] keys = { 0, 7, 0x80000000u, 0xFFFFFFFFu };
            byte[] table = new byte[16];
            for (int i = 0; i < keys.Length; i++)
            {
                byte[] k = BitConverter.GetBytes(keys[i]);
                Array.Reverse(k);
                Buffer.BlockCopy(k, 0, table, 4 * i, 4);
            }
            // 0x82 with no sign byte sorts the keys as unsigned. 0x80000000 then lies between 7
            // and 0xFFFFFFFF, in the third entry, giving offset 8.
            const uint naturalAscending = 0x82 | (1 << 16) | (1u << 24);
            Run.In(Program.Lia, ili =>
            {
                int offset;
                Assert.Equal(0, Search(ili, table, 4, 4, naturalAscending, 0, 4, BitConverter.GetBytes(0x80000000u), out offset));
                Assert.Equal(8, offset);
            });
        }

        [Theory]
        [InlineData("01U00A12C99I", 0x08, "015D", 0)]   // S999 trailing overpunch: -15, +1, +123, +999

        [InlineData("01U00A12C99I", 0x08, "015C", -1)]  // the sign takes part
        [InlineData("001012123999", 0x00, "012C", 3)]   // unsigned 999
        [InlineData("-123+001+012", 0x0E, "012C", 8)]   // S9(3) SIGN LEADING SEPARATE
        public void SearchAllZonedKey(string table, int sign, string value, int expected)
        {
            // The row's sign code goes into bits 8 to 15 of the attribute word.
            uint zonedAscending = 0x80 | ((uint)sign << 8) | (12 << 16) | (8u << 24);
            // Tables with a leading separate sign start with "-" and use four-byte entries; the
            // others use three.
            int entry = table.StartsWith("-") ? 4 : 3;
            Run.In(Program.Lia, ili =>
            {
                int offset;
                // The search value is packed while the table is zoned. The second row's +15 does
                // not match the table's -15, so it returns -1.
                int rc = Search(ili, Run.Ascii(table), entry, table.Length / entry, zonedAscending, 0, entry, Pk(value), out offset);
                Assert.Equal(expected, rc < 0 ? rc : offset);
            });
        }

        [Fact]
        public void SearchAllMinorKeyDecidesWhenMajorKeyIsEqual()
        {
            // KEY X(1), KEY S9(3) PACKED-DECIMAL: A 1, A 5, B 1, B 5.
            byte[] table = Pk("C1001CC1005CC2001CC2005C");
            ComparisonInfo major = new ComparisonInfo();
            // The major key is one byte at displacement 0, and the minor key is a two-byte packed
            // field at displacement 1 of each three-byte entry.
            major.SetInitdata(0x80, 0, 1 << 16, Item(new byte[] { 0xC2 }));
            ComparisonInfo minor = new ComparisonInfo();
            minor.SetInitdata(0x80 | (0x08 << 8) | (8 << 16) | (8u << 24), 1, 2 << 16, Item(Pk("001C")));
            Run.In(CollatingProgram.Lia, ili =>
            {
                int offset;
                // Two entries share the major key value. The minor key 001C picks the first of
                // them, the third entry, at offset 2 × 3 = 6.
                Assert.Equal(0, SearchAll.JMP2SALL(ili, Item(table), 3, 4, 2, out offset, new[] { major, minor }));
                Assert.Equal(6, offset);
            });
        }

        [Theory]
        [InlineData(17, 8, 2.25, 16)]  // COMP-2 key
        [InlineData(8, 2, 9.0, 4)]     // packed key against a COMP-2 value
        public void SearchAllFloatingValue(int kind, int length, double value, int expected)
        {
            // The COMP-2 table holds four doubles in ascending order. The other table holds three
            // two-byte packed keys.
            byte[] table = kind == 17 ? new byte[32] : Pk("001C005C009C");
            if (kind == 17)
            {
                double[] keys = { -1.5, 0, 2.25, 1e10 };
                for (int i = 0; i < keys.Length; i++) BitConverter.GetBytes(keys[i]).CopyTo(table, 8 * i);
            }
            // The key type (17 or 8) goes into bits 16 to 23. The value type 17 in the top byte
            // makes the search value a double in both rows.
            uint attribute = 0x80 | (0x08 << 8) | ((uint)kind << 16) | (17u << 24);
            Run.In(Program.Lia, ili =>
            {
                int offset;
                Assert.Equal(0, Search(ili, table, length, table.Length / length, attribute, 0, length, BitConverter.GetBytes(value), out offset));
                Assert.Equal(expected, offset);
            });
        }

        [Theory]
        [InlineData(123.456, 0, "12346C")]   // rounded to the last kept digit
        [InlineData(1234.5, 16, "23450C")]   // too large: size error, low digits kept
        public void FloatToPacked(double value, int status, string expected)
        {
            Run.In(Program.Lia, ili =>
            {
                byte[] pk = new byte[3];
                // 123.456 into five digits with scale 2 rounds to 123.46 and returns 0. 1234.5
                // needs six digits, so the call returns 16 and keeps the low five, 23450.
                Assert.Equal(status, FloatConvert.JMP2IFID(ili, ref value, 8u, Item(pk), Info(5, 2)));
                Assert.Equal(expected, Hex(pk));
            });
        }

        [Theory]
        [InlineData(-3.75, "0037U")]
        [InlineData(3.75, "0037E")]
        public void FloatToZonedOverpunchesSign(double value, string expected)
        {
            Run.In(Program.Lia, ili =>
            {
                byte[] z = new byte[5];
                // 3.75 becomes 00375 in five zoned digits, and the sign is overpunched on the last
                // 5: U for minus, E for plus.
                FloatConvert.JMP2IFED(ili, ref value, 8u, Item(z), Info(5, 2));
                Assert.Equal(expected, Encoding.ASCII.GetString(z));
            });
        }

        [Theory]
        [InlineData("-0.50E-01", -0.05)]
        [InlineData("+0.00E+00", 0.0)]
        public void ExternalFloatToDouble(string text, double expected)
        {
            Run.In(Program.Lia, ili =>
            {
                double d;
                // A negative mantissa with a negative exponent gives -0.05. An all-zero text gives
                // exactly 0.
                FloatConvert.JMP2EFIF(ili, Text(text), Info(4, 2, 0x80), out d, 8u);
                Assert.Equal(expected, d);
            });
        }

        [Theory]
        [InlineData(0x80, "+1.2500E+02")]
        [InlineData(0x90, "+1,2500E+02")] // decimal comma
        [InlineData(0xE0, " 1.2500E 02")] // blanks for plus signs
        [InlineData(0x00, "+12500E+02")]  // no decimal point: 1V2500
        public void ExternalFloatEditing(int flag, string expected)
        {
            Run.In(Program.Lia, ili =>
            {
                COBOLData ef = Text(new string('.', expected.Length));
                // The same input edited four ways. Adding 0x10 to 0x80 gives a decimal comma,
                // adding 0x60 gives blanks for plus signs, and 0x00 drops the point, which is why
                // that receiver is declared with five digits instead of six.
                FloatConvert.JMP2EFEF(ili, Text("+1.25E+02"), Info(4, 2, 0x80), ef, Info(flag == 0 ? 5 : 6, 4, flag));
                Assert.Equal(expected, CompiledProgram.Text(ef));
            });
        }

        [Theory]
        [InlineData(1.5e200, "+9.99E+99")] // exponent over 99: all nines
        [InlineData(1.5e-200, "+0.00E+00")] // exponent under -99: zero
        public void ExternalFloatExponentLimits(double value, string expected)
        {
            Run.In(Program.Lia, ili =>
            {
                COBOLData ef = Text(".........");
                // Exponents above 99 saturate to +9.99E+99, and exponents below -99 give
                // +0.00E+00.
                FloatConvert.JMP2IFEF(ili, ref value, 8u, ef, Info(4, 2, 0x80));
                Assert.Equal(expected, CompiledProgram.Text(ef));
            });
        }

        [Fact]
        public void ExternalFloatToFixedItems()
        {
            Run.In(Program.Lia, ili =>
            {
                long binary;
                // 125 into a binary with scale 1 is stored as 1250, and the call returns 0.
                Assert.Equal(0, FloatConvert.JMP2EFBI(ili, Text("+1.25E+02"), Info(4, 2, 0x80), out binary, Info(18, 1, 3)));
                Assert.Equal(1250L, binary);
                byte[] zd = new byte[5];
                // -12.5 with scale 2 is 01250, and the minus is overpunched on the last 0 as P.
                FloatConvert.JMP2EFED(ili, Text("-1.25E+01"), Info(4, 2, 0x80), Item(zd), Info(5, 2));
                Assert.Equal("0125P", Encoding.ASCII.GetString(zd));
                byte[] pk = new byte[3];
                FloatConvert.JMP2EFID(ili, Text("+1.25E+02"), Info(4, 2, 0x80), Item(pk), Info(5, 0));
                Assert.Equal("00125C", Hex(pk));
                COBOLData ef = Text(".........");
                short s = -1234;
                // The short -1234 with scale 2 is -12.34, edited to three mantissa digits as
                // -1.23E+01.
                FloatConvert.JMP2BIEF(ili, ref s, Info(4, 2, 1), ef, Info(4, 2, 0x80));
                Assert.Equal("-1.23E+01", CompiledProgram.Text(ef));
                // 0125U is -1.255 with scale 2, so three mantissa digits round it away from zero
                // to -1.26.
                FloatConvert.JMP2EDEF(ili, Text("0125U"), Info(5, 2), ef, Info(4, 2, 0x80));
                Assert.Equal("-1.26E+01", CompiledProgram.Text(ef)); // rounded
            });
        }

        [Fact]
        public void FloatLimits()
        {
            Run.In(Program.Lia, ili =>
            {
                float f;
                // +9.99E+99 exceeds the float range, and the result is float.MaxValue.
                FloatConvert.JMP2EFIF(ili, Text("+9.99E+99"), Info(4, 2, 0x80), out f, 4u);
                Assert.Equal(float.MaxValue, f);
                double d = -1e20;
                byte[] b16 = new byte[16];
                // -1e20 needs more than 64 bits, so it goes into a sixteen-byte binary. The
                // asserted bytes read back through JMP2BIIF to exactly -1e20.
                FloatConvert.JMP2IFBI(ili, ref d, 8u, Item(b16), Info(30, 0, 5));
                Assert.Equal("0000F09CD2A13894FAFFFFFFFFFFFFFF", Hex(b16));
                FloatConvert.JMP2BIIF(ili, Item(b16), Info(30, 0, 5), out d, 8u);
                Assert.Equal(-1e20, d);
            });
        }

        [Fact]
        public void BinaryAndFloatConvert()
        {
            Run.In(Program.Lia, ili =>
            {
                int b = -4321;
                double d;
                // The int -4321 with scale 2 reads as -43.21.
                FloatConvert.JMP2BIIF(ili, ref b, Info(9, 2, 2), out d, 8u);
                Assert.Equal(-43.21, d);
                d = 123.456;
                int back;
                // 123.456 with scale 2 is stored as 12346, rounded from 12345.6.
                FloatConvert.JMP2IFBI(ili, ref d, 8u, out back, Info(9, 2, 2));
                Assert.Equal(12346, back);
                COBOLData ef = Text(".........");
                // The packed value 01234 with a D sign and scale 2 is -12.34, edited to -1.23E+01.
                FloatConvert.JMP2IDEF(ili, Item(Pk("01234D")), Info(5, 2), ef, Info(4, 2, 0x80));
                Assert.Equal("-1.23E+01", CompiledProgram.Text(ef));
            });
        }
    }
}
