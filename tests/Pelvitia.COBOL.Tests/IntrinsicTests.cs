/*
 * Drives the runtime's intrinsic functions and program switches through the entry points a
 * compiled program uses, and checks the results. Each statistic is first called with 0, read back
 * through the fixed result, then called with 1 and read back as a double. Arguments reach a
 * function through argument-passing calls for packed, binary, zoned, external floating and double
 * items. The result entry then writes the answer into a byte array that the helpers decode. Every
 * test runs inside Run.In under one of two program descriptions: Program for single-byte data, or
 * NationalProgram whose national items are UTF-16.
 */
using System;
using System.Numerics;
using System.Text;
using Pelvitia.COBOL.Runtime.Intrinsics;
using Pelvitia.COBOL.Runtime.Nucleus;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Xunit;
using IntrinsicRandom = Pelvitia.COBOL.Runtime.Intrinsics.Random;
using IntrinsicRange = Pelvitia.COBOL.Runtime.Intrinsics.Range;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// The intrinsic functions and program switches, called the way a compiled program
    /// calls them: the function's initial entry, one call per argument list, the result entry.
    /// </summary>
    public class IntrinsicTests
    {
        private static class Program
        {
            /// <summary>
            /// A static field of a nested static class, so the description is built when first used
            /// and then shared by every test that runs under Program.
            /// </summary>
            internal static readonly LIA Lia = CompiledProgram.Describe("INTRTEST", typeof(Program));
        }

        /// <summary>A program whose national items are UTF-16 (code 1: ANSI code page and UCS-2).</summary>
        private static class NationalProgram
        {
            /// <summary>
            /// Used by the tests whose national items or national results must be read as UTF-16
            /// (StoredCharLength, FUNCTION NATIONAL, UCS-2 padding, default code page).
            /// </summary>
            internal static readonly LIA Lia = CompiledProgram.Describe("INTRNATL", typeof(NationalProgram), code: 1);
        }

        /// <summary>
        /// The assertions read the byte array after a call, so they rely on the item writing
        /// through to the same array.
        /// </summary>
        private static COBOLData Item(byte[] b) { return Run.Item(b); }
        private static COBOLData Text(string s) { return CompiledProgram.Data(s); }

        /// <summary>1.5, 4.0, -2.5 and 10.0 as PIC S9(4)V9 PACKED-DECIMAL, one after another.</summary>
        private static readonly byte[] PackedArguments = Run.Pk("00015C00040C00025D00100C");

        /// <summary>
        /// Returns the function's initial entry; any name not listed, "VARIANCE" included, gets
        /// Variance.
        /// </summary>
        private static Action<ILI, uint> Function(string name)
        {
            switch (name)
            {
                case "MEAN": return Mean.JMP8MENI;
                case "MEDIAN": return Median.JMP8MEDI;
                case "MIDRANGE": return Midrange.JMP8MDRI;
                case "RANGE": return IntrinsicRange.JMP8RNGI;
                case "SUM": return Sum.JMP8SUMI;
                default: return Variance.JMP8VARI;
            }
        }

        /// <summary>The fixed result as PIC S9(14)V9(4) BINARY of 16 bytes.</summary>
        private static decimal FixedResult(ILI ili)
        {
            // The result has scale 4, so the 16 bytes hold the value times 10000 as a
            // little-endian two's complement integer, which is the byte order BigInteger(byte[])
            // reads. For example, 3.25 is stored as 32500 and divided back to 3.25.
            byte[] r = new byte[16];
            Rslb.JMP8RSLB(ili, Item(r), 16, 4);
            return (decimal)new BigInteger(r) / 10000m;
        }

        private static double FloatResult(ILI ili)
        {
            byte[] r = new byte[8];
            // The 8 bytes are read back as a double in the machine's byte order, the same order
            // Doubles uses to write arguments.
            Rslf.JMP8RSLF(ili, Item(r));
            return BitConverter.ToDouble(r, 0);
        }

        private static byte[] Doubles(params double[] values)
        {
            // Values are laid end to end, 8 bytes each, matching the 8-byte element size given to
            // Pasf.
            byte[] b = new byte[8 * values.Length];
            for (int i = 0; i < values.Length; i++) BitConverter.GetBytes(values[i]).CopyTo(b, 8 * i);
            return b;
        }

        /// <summary>
        /// For 1.5, 4.0, -2.5 and 10.0: the sum is 13 and the mean 3.25. Sorted they are -2.5, 1.5,
        /// 4, 10, so the median is (1.5+4)/2 = 2.75, the midrange (10-2.5)/2 = 3.75 and the range
        /// 12.5. The squared deviations from 3.25 add to 82.25, and 82.25/4 = 20.5625, a division
        /// by the count.
        /// </summary>
        [Theory]
        [InlineData("MEAN", 3.25)]
        [InlineData("MEDIAN", 2.75)]
        [InlineData("MIDRANGE", 3.75)]
        [InlineData("RANGE", 12.5)]
        [InlineData("SUM", 13.0)]
        [InlineData("VARIANCE", 20.5625)]
        public void StatisticsOnFixedAndFloatingPath(string name, double expected)
        {
            Run.In(Program.Lia, ili =>
            {
                Function(name)(ili, 0);
                // One call passes the whole argument list: the 3s and 1 match the 3-byte S9(4)V9
                // layout with one decimal place, and 4 is the number of values.
                Pasp.JMP8PASP(ili, Item(PackedArguments), 3, 1, 3, 4, 0);
                Assert.Equal((decimal)expected, FixedResult(ili));

                Function(name)(ili, 1);
                // The same four values as doubles, 8 bytes each; the floating path must give the
                // identical result.
                Pasf.JMP8PASF(ili, Item(Doubles(1.5, 4.0, -2.5, 10.0)), 8, 4, 8);
                Assert.Equal(expected, FloatResult(ili));
            });
        }

        [Fact]
        public void PresentValueOnFixedAndFloatingPath()
        {
            Run.In(Program.Lia, ili =>
            {
                // Rate 0.10 as PIC S9(2)V99 BINARY; amounts 110 and 121: 100 + 100.
                int rate = 10;
                PresentValue.JMP8PVIB(ili, 0, ref rate, 4, 2);
                // The first amount is discounted one period and the second two: 110/1.10 = 100 and
                // 121/1.21 = 100.
                Pasp.JMP8PASP(ili, Item(Run.Pk("110C121C")), 2, 0, 2, 2, 0);
                Assert.Equal(200m, FixedResult(ili));

                double floatingRate = 0.10;
                PresentValue.JMP8PVIF(ili, 1, ref floatingRate);
                Pasp.JMP8PASP(ili, Item(Run.Pk("110C121C")), 2, 0, 2, 2, 0);
                // Compared to 9 decimal places, because 1.10 and 1.21 are not exact in binary
                // floating point.
                Assert.Equal(200.0, FloatResult(ili), 9);
            });
        }

        /// <summary>NUMVAL or NUMVAL-C into PIC S9(16)V99 BINARY.</summary>
        private static long Numval(ILI ili, string argument, string currency = null, bool withComma = false)
        {
            byte[] r = new byte[8];
            // A null currency passes one blank with length 0. Without withComma the grouping
            // character is 0, so a comma is not accepted.
            Pelvitia.COBOL.Runtime.Intrinsics.Numval.JMP8NVCB(ili, Text(argument), argument.Length, Text(currency ?? " "), currency == null ? 0 : currency.Length,
                '.', withComma ? ',' : 0u, Item(r), 8, 2);
            return BitConverter.ToInt64(r, 0);
        }

        [Fact]
        public void NumvalAndNumvalC()
        {
            Run.In(Program.Lia, ili =>
            {
                // The result has two decimal places, so -1234.567 becomes -123456.7 and is rounded
                // to -123457.
                Assert.Equal(-123457L, Numval(ili, "  -1234.567 "));
                Assert.Equal(-1200L, Numval(ili, "12 CR"));
                // NUMVAL-C with a currency sign and grouping: the comma is dropped and the sign
                // before the currency applies, giving -1234.56 stored as -123456.
                Assert.Equal(-123456L, Numval(ili, " - $ 1,234.56", "$", true));
                // A malformed argument: message JMP0904I-W and zero.
                Assert.Equal(0L, Numval(ili, "1.2.3"));
            });
        }

        private static long NextRandom(ILI ili)
        {
            byte[] r = new byte[8];
            // RANDOM goes into an 8-byte binary with 9 decimal places, so a value from 0 up to but
            // not including 1 lands between 0 and 999999999.
            IntrinsicRandom.JMP8RANB(ili, Item(r), 8, 9);
            return BitConverter.ToInt64(r, 0);
        }

        [Fact]
        public void RandomWithAndWithoutSeed()
        {
            Run.In(Program.Lia, ili =>
            {
                int seed = 12345;
                IntrinsicRandom.JMP8RNIB(ili, ref seed, 4);
                long first = NextRandom(ili);
                long second = NextRandom(ili);
                // Seeding again with the same value restarts the sequence, so the next value must
                // repeat first.
                IntrinsicRandom.JMP8RNIB(ili, ref seed, 4);
                Assert.Equal(first, NextRandom(ili));
                Assert.NotEqual(first, second);
                Assert.InRange(first, 0L, 999999999L);
                Assert.InRange(second, 0L, 999999999L);
            });
        }

        [Fact]
        public void ReverseAndStoredCharLength()
        {
            Run.In(Program.Lia, ili =>
            {
                COBOLData r = Text(".....");
                Reverse.JMP8REVS(ili, Text("ABCDE"), 5, r);
                Assert.Equal("EDCBA", CompiledProgram.Text(r));
                int length = 0;
                // The stored length stops at the last non-blank: "AB C  " drops its two trailing
                // blanks but keeps the inner one, giving 4.
                StoredCharLength.JMP8STCL(ili, Text("AB C  "), 6, 0, ref length);
                Assert.Equal(4, length);
            });
        }

        [Fact]
        public void NationalOfDisplayOfAndUnicodeConversions()
        {
            Run.In(Program.Lia, ili =>
            {
                int converted;
                byte[] national = new byte[8];
                // Three ISO-8859-1 bytes become three UTF-16 characters, so converted counts 6
                // bytes; the 10 is the length of the code-page name.
                Unicode.JMP8CUNI(ili, Item(new byte[] { 0x41, 0xE9, 0x20 }), 3, 0x80, Text("iso-8859-1"), 10,
                    Item(national), 8, out converted);
                Assert.Equal(6, converted);
                Assert.Equal("Aé ", Encoding.Unicode.GetString(national, 0, converted));
                byte[] display = new byte[3];
                // The reverse conversion turns 6 UTF-16 bytes back into the single bytes 41 E9 20.
                Unicode.JMP8CACP(ili, Item(Encoding.Unicode.GetBytes("Aé ")), 6, 0xC0, Text("iso-8859-1"), 10,
                    Item(display), 3, out converted);
                Assert.Equal("41E920", Run.Hex(display));
                // A result longer than its field stops at the field's end.
                byte[] followed = Encoding.ASCII.GetBytes("..xy");
                // Eight UTF-16 bytes convert to four characters, but the field length given is 2.
                // Only the first two bytes change and "xy" stays.
                Unicode.JMP8CACP(ili, Item(Encoding.Unicode.GetBytes("ABCD")), 8, 0xC0, Text("iso-8859-1"), 10,
                    Item(followed), 2, out converted);
                Assert.Equal("ABxy", Encoding.ASCII.GetString(followed));


                byte[] utf8 = new byte[8];
                // A, é and € take 1, 2 and 3 UTF-8 bytes, 6 in all, and the two remaining bytes of
                // the 8-byte field are blank filled.
                Unicode.JMP8UTF8(ili, Item(Encoding.Unicode.GetBytes("Aé€")), 6, Item(utf8), 8, out converted);
                Assert.Equal(6, converted);
                Assert.Equal("Aé€  ", Encoding.UTF8.GetString(utf8));
                byte[] ucs2 = new byte[6];
                Unicode.JMP8UCS2(ili, Item(utf8), 6, Item(ucs2), 6, out converted);
                Assert.Equal("Aé€", Encoding.Unicode.GetString(ucs2));
            });
        }

        [Fact]
        public void ProgramSwitches()
        {
            Run.In(Program.Lia, ili =>
            {
                // Mask and action 0 only read the current switch byte, so the test can restore it
                // in the finally block.
                byte before = Switch.JMP2SWCH(ili, 0, 0);
                try
                {
                    Switch.JMP2SWCH(ili, 0x05, 0xC0);          // SET SW0 SW2 TO ON
                    // The OFF call returns before | 0x05, the settings as they were before it took
                    // effect; the read that follows shows SW0 cleared.
                    Assert.Equal((byte)(before | 0x05), Switch.JMP2SWCH(ili, 0x01, 0x80)); // SET SW0 TO OFF
                    Assert.Equal((byte)((before | 0x05) & ~0x01), Switch.JMP2SWCH(ili, 0, 0));
                }
                finally
                {
                    // Restores the switches for later tests: every switch is turned off, then the
                    // bits that were on at the start are turned back on.
                    Switch.JMP2SWCH(ili, 0xFF, 0x80);
                    Switch.JMP2SWCH(ili, before, 0xC0);
                }
            });
        }

        // ---------------------------------------------------------------------------------
        // The rules the functions above rest on.
        // ---------------------------------------------------------------------------------

        /// <summary>SUM of binary S9(18) arguments on the fixed path, into a 16-byte result.</summary>
        [Theory]
        [InlineData(-65536L, 1L)]                           // borrow through the words
        [InlineData(999999999999999999L, 999999999999999999L)] // carries beyond 64 bits
        public void SumCarriesAcrossWords(long a, long b)
        {
            Run.In(Program.Lia, ili =>
            {
                // Two 8-byte binary values with no decimals go through one Pasb call. The 16-byte
                // result holds the sum times 10000, so 2 × 999999999999999999 becomes about
                // 2×10^22, beyond a 64-bit word. The expected value is computed in BigInteger to
                // avoid overflow.
                Sum.JMP8SUMI(ili, 0);
                byte[] args = new byte[16];
                BitConverter.GetBytes(a).CopyTo(args, 0);
                BitConverter.GetBytes(b).CopyTo(args, 8);
                Pasb.JMP8PASB(ili, Item(args), 8, 0, 8, 2, 0);
                Assert.Equal((decimal)((BigInteger)a + b), FixedResult(ili));
            });
        }

        [Theory]
        [InlineData(-1, -1, 0, -0.6667)] // the quotient is rounded away from zero on the last digit
        [InlineData(1, 0, 0, 0.3333)]
        public void MeanRoundsTheLastDigit(int a, int b, int c, double expected)
        {
            Run.In(Program.Lia, ili =>
            {
                // Three 4-byte binary values: -2/3 = -0.6666… is kept to four places as -0.6667,
                // and 1/3 as 0.3333.
                Mean.JMP8MENI(ili, 0);
                byte[] args = new byte[12];
                BitConverter.GetBytes(a).CopyTo(args, 0);
                BitConverter.GetBytes(b).CopyTo(args, 4);
                BitConverter.GetBytes(c).CopyTo(args, 8);
                Pasb.JMP8PASB(ili, Item(args), 4, 0, 4, 3, 0);
                Assert.Equal((decimal)expected, FixedResult(ili));
            });
        }

        [Theory]
        [InlineData("MEDIAN", "001C003D002C", 1.0)]       // odd count: the middle value
        [InlineData("MIDRANGE", "001D003D002D", -2.0)]    // halved in fixed point, negative
        [InlineData("VARIANCE", "001C002C004C", 1.5556)]  // the mean is not exact
        public void StatisticsRules(string name, string packed, double expected)
        {
            // Each argument is 2 packed bytes with sign nibble C or D. Median of 1, -3, 2 is 1;
            // the midrange of -1, -3, -2 is (-1-3)/2 = -2. The variance of 1, 2, 4 about the mean
            // 7/3 is (16+1+25)/9/3 = 14/9 ≈ 1.5556.
            Run.In(Program.Lia, ili =>
            {
                Function(name)(ili, 0);
                Pasp.JMP8PASP(ili, Item(Run.Pk(packed)), 2, 0, 2, 3, 0);
                Assert.Equal((decimal)expected, FixedResult(ili));
            });
        }

        [Fact]
        public void ZonedAndExternalFloatArgumentsAddUp()
        {
            Run.In(Program.Lia, ili =>
            {
                Sum.JMP8SUMI(ili, 0);
                // S9(3)V9 with trailing overpunch: -12.5; sign types: 1 leading, 2 combined.
                Pasz.JMP8PASZ(ili, Text("012U"), 4, 1, 2, 4, 1);
                // "+030" has one decimal place, so it adds 3.0. The total is -12.5 + 3.0 - 3.5 =
                // -13.
                Pasz.JMP8PASZ(ili, Text("+030"), 4, 1, 1, 4, 1);
                // External floating -3.50E+00.
                Pasd.JMP8PASD(ili, Text("-3.50E+00"), 9, 2, 9, 1);
                Assert.Equal(-13m, FixedResult(ili));
            });
        }

        [Fact]
        public void PresentValueRateOfMinusOneGivesZero()
        {
            Run.In(Program.Lia, ili =>
            {
                double rate = -1.0;
                // With rate -1 each divisor 1+rate is zero; the function then returns 0 rather
                // than failing.
                PresentValue.JMP8PVIF(ili, 1, ref rate);
                Pasf.JMP8PASF(ili, Item(Doubles(110.0)), 8, 1, 8);
                Assert.Equal(0.0, FloatResult(ili));
            });
        }

        [Theory]
        [InlineData("12.3-", null, false, -1230L)]       // trailing sign
        [InlineData("+ 45", null, false, 4500L)]         // blanks after the sign
        [InlineData("12DB", null, false, -1200L)]
        [InlineData("1,,2", null, true, 0L)]             // grouping not followed by a digit
        [InlineData(",12", null, true, 0L)]              // grouping before the first digit
        [InlineData("1,2", null, false, 0L)]             // NUMVAL takes no grouping
        [InlineData("123456789012345678.9", null, false, 0L)] // more than 18 digits
        [InlineData("   ", null, false, 0L)]             // no digits
        [InlineData("12-3", null, false, 0L)]            // text after the sign
        public void NumvalRules(string argument, string currency, bool withComma, long expected)
        {
            // The result has two decimal places, so "12.3-" gives -1230. Every malformed argument
            // gives 0.
            Run.In(Program.Lia, ili => Assert.Equal(expected, Numval(ili, argument, currency, withComma)));
        }

        [Fact]
        public void RandomNegativeSeedGivesZero()
        {
            Run.In(Program.Lia, ili =>
            {
                long seed = -5;
                // The seed is passed as an 8-byte binary; a negative seed makes the next RANDOM
                // return 0.
                IntrinsicRandom.JMP8RNIB(ili, ref seed, 8);
                Assert.Equal(0L, NextRandom(ili));
            });
        }

        [Fact]
        public void StoredCharLengthOfNationalItem()
        {
            Run.In(NationalProgram.Lia, ili =>
            {
                int length = 0;
                // Eight bytes are four UTF-16 characters; 0x80 marks the item as national, and the
                // length is counted in characters, so "AB  " gives 2, not 4.
                StoredCharLength.JMP8STCL(ili, Item(Encoding.Unicode.GetBytes("AB  ")), 8, 0x80, ref length);
                Assert.Equal(2, length);
            });
        }

        [Theory]
        [InlineData("Ab1-", 0x00u, 10, "Ａｂ１－ ")] // full-width, blank padded
        [InlineData("12U", 0x80u, 8, "１２５ ")]    // trailing overpunch becomes a digit
        [InlineData("-12", 0xE0u, 6, "１２ ")]      // leading separate sign skipped
        public void FunctionNational(string send, uint sign, int length, string expected)
        {
            Run.In(NationalProgram.Lia, ili =>
            {
                byte[] n = new byte[length];
                // The length is in bytes, so 10 bytes hold five UTF-16 characters: four full-width
                // forms and a blank pad.
                National.JMP8NTNL(ili, Text(send), send.Length, Item(n), length, sign);
                Assert.Equal(expected, Encoding.Unicode.GetString(n));
            });
        }

        [Fact]
        public void Utf8CutsAtTheFieldLength()
        {
            Run.In(Program.Lia, ili =>
            {
                byte[] utf8 = new byte[4];
                int n;
                // Cut at 4 bytes, the result keeps A and é and only the first byte of the
                // three-byte €, and converted reports 4.
                Unicode.JMP8UTF8(ili, Item(Encoding.Unicode.GetBytes("Aé€")), 6, Item(utf8), 4, out n);
                Assert.Equal(4, n);
                Assert.Equal("41C3A9E2", Run.Hex(utf8));
            });
        }

        [Fact]
        public void Ucs2PadsWithBlanks()
        {
            Run.In(NationalProgram.Lia, ili =>
            {
                byte[] ucs2 = new byte[8];
                int n;
                // Two display characters give 4 UTF-16 bytes; the rest of the 8-byte field is
                // filled with UTF-16 blanks.
                Unicode.JMP8UCS2(ili, Text("AB"), 2, Item(ucs2), 8, out n);
                Assert.Equal(4, n);
                Assert.Equal("AB  ", Encoding.Unicode.GetString(ucs2));
            });
        }

        [Fact]
        public void DisplayAndNationalOfTheDefaultCodePage()
        {
            Run.In(NationalProgram.Lia, ili =>
            {
                byte[] national = new byte[6];
                int n;
                // A code-page name of length 0 takes the program's default code page; n counts
                // only the 4 bytes for "Ab", since the trailing blank is not converted.
                Unicode.JMP8CNTN(ili, Text("Ab "), 3, Text(" "), 0, Item(national), 6, out n);
                // Trailing blanks are not converted.
                Assert.Equal("Ab", Encoding.Unicode.GetString(national, 0, n));
                COBOLData display = Text("...");
                // In the other direction n counts single bytes, so the first two characters of the
                // field hold the result.
                Unicode.JMP8CDSP(ili, Item(Encoding.Unicode.GetBytes("Ab ")), 6, Text(" "), 0, display, 3, out n);
                Assert.Equal("Ab", CompiledProgram.Text(display).Substring(0, n));
            });
        }

        [Fact]
        public void NationalOfUnknownCodePageAbends()
        {
            Run.In(Program.Lia, ili =>
            {
                int n;
                // An unknown code-page name raises COBOLRuntimeException; 12 is the length of that
                // name.
                Assert.Throws<COBOLRuntimeException>(() => Unicode.JMP8CUNI(ili, Text("A"), 1, 0x80, Text("NO-SUCH-PAGE"), 12,
                    Item(new byte[2]), 2, out n));
            });
        }

        [Fact]
        public void DisplayOfUnmappableCharacterAbends()
        {
            Run.In(Program.Lia, ili =>
            {
                int n;
                // The euro sign has no ISO-8859-1 byte, so the conversion raises
                // COBOLRuntimeException instead of writing a substitute.
                Assert.Throws<COBOLRuntimeException>(() => Unicode.JMP8CACP(ili, Item(Encoding.Unicode.GetBytes("€")), 2, 0xC0,
                    Text("iso-8859-1"), 10, Item(new byte[2]), 2, out n));
            });
        }
    }
}
