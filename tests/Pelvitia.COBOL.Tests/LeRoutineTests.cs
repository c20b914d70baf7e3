/*
 * Exercises the LE callable routines from inside a running compiled program, passing arguments as
 * big-endian binary items and length-prefixed character strings and reading each 12-byte feedback
 * code back as hex to compare with expected condition tokens. Every in-process test runs its calls
 * in the body given to LETEST.Procedure. The date and time services are reached through the driver
 * object that LE_HEAP_RCB.Invoke exposes. The country set by CEE3CTY outlasts the call, so one
 * test restores it in a finally block. The abend test builds and runs a program of its own.
 */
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
    /// The LE routines with their feedback codes, called by a compiled program, and
    /// the CompatibleLE driver the runtime loads for them.
    /// </summary>
    public class LeRoutineTests : TestFolder
    {
        /// <summary>A compiled program that calls the LE routines.</summary>
        private static class LETEST
        {
            /// <summary>
            /// Built once for the class and shared by every test that calls Procedure.
            /// </summary>
            private static readonly LIA lia = Describe("LETEST", typeof(LETEST));

            internal static void Procedure(Action<ILI> body)
            {
                // Runs body inside the program this LIA describes and hands it the ILI; each test
                // makes its LE calls only from within this body.
                Run.In(lia, body);
            }
        }

        /// <summary>A PIC S9(9) BINARY item.</summary>
        private static COBOLData Int(int value)
        {
            // GetBytes yields host byte order; reversing it on a little-endian host gives
            // big-endian, so 5 becomes 00 00 00 05 as a binary item holds it.
            byte[] block = BitConverter.GetBytes(value);
            Array.Reverse(block);
            return new COBOLData(block, 0, 4);
        }

        private static int Int(COBOLData item)
        {
            byte[] block = new byte[4];
            // Copies from the item's own offset, so items that sit inside a larger block read
            // correctly.
            Array.Copy(item.Block, item.Offset, block, 0, 4);
            // Turns the big-endian bytes back into host order before decoding, so FF FF FF FE
            // reads back as -2.
            Array.Reverse(block);
            return BitConverter.ToInt32(block, 0);
        }

        /// <summary>A character string item: a 2-byte big-endian length, then the text area.</summary>
        private static COBOLData VString(string text, int area = 80)
        {
            byte[] block = new byte[2 + area];
            // The prefix holds the text's own length, not the area's: "SECOND" in a 256-byte area
            // gives a 258-byte block starting 00 06, which is why CEEMOUT writes no trailing
            // blanks.
            block[0] = (byte)(text.Length >> 8);
            block[1] = (byte)text.Length;
            // PadRight pads but never cuts, so text longer than area does not fit the block and
            // CopyTo throws.
            Encoding.ASCII.GetBytes(text.PadRight(area)).CopyTo(block, 2);
            return new COBOLData(block, 0, block.Length);
        }

        /// <summary>A blank 12-byte feedback code.</summary>
        private static COBOLData Fc()
        {
            return Item(12);
        }

        /// <summary>The condition token (8 bytes, as the FC descriptors write it) with an I-S-INFO of 0.</summary>
        private static string Token(COBOLData fc)
        {
            // Renders all 12 bytes from the item's offset as 24 lowercase hex digits without
            // dashes, the form the expected constants are written in.
            return BitConverter.ToString(fc.Block, fc.Offset, 12).Replace("-", "").ToLowerInvariant();
        }

        private const string CEE000 = "000000000000000000000000";
        private const string FJX999 = "0004270f61464a5800000000";

        /// <summary>The math routines, each with a good argument (CEE000, 0) and a rejected one.</summary>
        [Fact]
        public void MathRoutinesAndFeedbackCodes()
        {
            LETEST.Procedure(ili =>
            {
                // One fc and one result item are reused by every call; each call rewrites the
                // feedback code, so each token assertion checks only the call just before it.
                COBOLData fc = Fc();
                COBOLData result = Int(0);
                Assert.Equal(0, CEESIABS.Procedure(Int(-5), fc, result));
                Assert.Equal((5, CEE000), (Int(result), Token(fc)));
                // The absolute value of int.MinValue, 2147483648, is one more than int.MaxValue,
                // so the call returns -1.
                Assert.Equal(-1, CEESIABS.Procedure(Int(int.MinValue), fc, result));
                Assert.Equal("000107e94943454500000000", Token(fc)); // CEE1V9

                // -17 mod 5 is expected to be -2: the remainder takes the dividend's sign, as C#'s
                // % does.
                Assert.Equal(0, CEESIMOD.Procedure(Int(-17), Int(5), fc, result));
                Assert.Equal((-2, CEE000), (Int(result), Token(fc)));
                // Dividing by zero fails, and the result is expected to hold 17, the dividend,
                // rather than the -2 left by the call before.
                Assert.Equal(-1, CEESIMOD.Procedure(Int(17), Int(0), fc, result));
                Assert.Equal((17, FJX999), (Int(result), Token(fc)));

                // (-2) to the 5th power is -32, because an odd power keeps the sign.
                Assert.Equal(0, CEESIXPI.Procedure(Int(-2), Int(5), fc, result));
                Assert.Equal((-32, CEE000), (Int(result), Token(fc)));
                // 0 to a negative power would mean dividing by zero, so it is rejected.
                Assert.Equal(-1, CEESIXPI.Procedure(Int(0), Int(-1), fc, result));
                Assert.Equal("000207d35143454500000000", Token(fc)); // CEE1UJ
                // 10 to the 12th is past the 32-bit range.
                Assert.Equal(-1, CEESIXPI.Procedure(Int(10), Int(12), fc, result));
                Assert.Equal("0004270e61464a5800000000", Token(fc)); // FJX998

                float f = 1.5f, fr = 0;
                Assert.Equal(0, CEESSXPI.Procedure(ref f, Int(2), fc, ref fr));
                Assert.Equal((2.25f, CEE000), (fr, Token(fc)));
                f = 0;
                Assert.Equal(-1, CEESSXPI.Procedure(ref f, Int(-2), fc, ref fr));
                Assert.Equal("000207d45143454500000000", Token(fc)); // CEE1UK

                f = 0.5f;
                Assert.Equal(0, CEESSASN.Procedure(ref f, fc, ref fr));
                // asin(0.5) is pi/6, about 0.52360, and rounding to 4 places absorbs float error.
                Assert.Equal((0.5236f, CEE000), ((float)Math.Round(fr, 4), Token(fc)));
                f = 2;
                Assert.Equal(-1, CEESSASN.Procedure(ref f, fc, ref fr));
                // An argument outside -1..1 fails and also sets the result to 0.
                Assert.Equal(("000207e05143454500000000", 0f), (Token(fc), fr)); // CEE1V0

                f = 0;
                Assert.Equal(0, CEESSCSH.Procedure(ref f, fc, ref fr));
                Assert.Equal((1f, CEE000), (fr, Token(fc)));
                f = 90;
                // cosh(90) is about 6.1e38, which is above float's largest value of about 3.4e38.
                Assert.Equal(-1, CEESSCSH.Procedure(ref f, fc, ref fr));
                Assert.Equal("000207e05143454500000000", Token(fc));

                f = -2.5f;
                Assert.Equal(0, CEESSNWN.Procedure(ref f, fc, ref fr));
                // -2.5 gives -3 because halves round away from zero; Math.Round's default,
                // round-half-to-even, would give -2.
                Assert.Equal((-3f, CEE000), (fr, Token(fc)));

                double d = -2.5, dr = 0;
                Assert.Equal(0, CEESDABS.Procedure(ref d, fc, ref dr));
                Assert.Equal((2.5, CEE000), (dr, Token(fc)));

                d = 2;
                double e = 0.5;
                Assert.Equal(0, CEESDXPD.Procedure(ref d, ref e, fc, ref dr));
                Assert.Equal((Math.Sqrt(2), CEE000), (dr, Token(fc)));
                d = 0;
                e = -1;
                Assert.Equal(-1, CEESDXPD.Procedure(ref d, ref e, fc, ref dr));
                Assert.Equal("000207d65143454500000000", Token(fc)); // CEE1UM

                d = 0;
                Assert.Equal(0, CEESDCSH.Procedure(ref d, fc, ref dr));
                Assert.Equal((1.0, CEE000), (dr, Token(fc)));
                d = 1000;
                // cosh(1000) is about 1e434, far past double's limit of about 1.8e308.
                Assert.Equal(-1, CEESDCSH.Procedure(ref d, fc, ref dr));
                Assert.Equal(("000207e05143454500000000", 0.0), (Token(fc), dr));

                // CALL "CEESDLG1" by name, then CANCEL it.
                object[] args = { 1000.0, fc, 0.0 };
                // Reflection's Invoke writes by-ref outputs back into args, so the result is read
                // from args[2]: 1000.0 gives 3.0, its base-10 logarithm.
                Assert.Equal(0, (int)Dyna(ili, "CEESDLG1", typeof(LETEST)).Invoke(null, args));
                Assert.Equal((3.0, CEE000), ((double)args[2], Token(fc)));
                System.Reflection.MethodInfo cancel;
                Assert.Equal(0, DynamicCall.JMP1DYNA(ili, 8, Data("CEESDLG1"), 8, 0, typeof(LETEST), out cancel));
                d = 0;
                // The static entry still answers after the CANCEL; the logarithm of 0 is
                // undefined, so the call returns -1 and a zero result.
                Assert.Equal(-1, CEESDLG1.Procedure(ref d, fc, ref dr));
                Assert.Equal(("000207dc5143454500000000", 0.0), (Token(fc), dr)); // CEE1US
            });
        }

        /// <summary>CEE3SRP, CEEMOUT to the message file of @CBR_LE_MSGFILE, CEE3CTY through the CompatibleLE driver.</summary>
        [Fact]
        public void ConditionAndServiceRoutines()
        {
            string file = Path.Combine(Dir, "ceemout.txt");
            // CEEMOUT's destination-2 writes land in the path before the comma, as the file check
            // below shows.
            Set("@CBR_LE_MSGFILE", file + ",OTHER");
            LETEST.Procedure(ili =>
            {
                COBOLData fc = Fc();
                Assert.Equal(-1, CEE3SRP.Procedure(new COBOLData(new byte[4], 0, 4), fc));
                Assert.Equal(FJX999, Token(fc));

                Assert.Equal(0, CEEMOUT.Procedure(VString("FIRST LINE", 256), Int(2), fc));
                Assert.Equal(CEE000, Token(fc));
                Assert.Equal(0, CEEMOUT.Procedure(VString("SECOND", 256), Int(2), fc));
                // Each message becomes one line ending in \n, cut at its length prefix, so the
                // 256-byte padding never reaches the file.
                Assert.Equal("FIRST LINE\nSECOND\n", File.ReadAllText(file));
                Assert.Equal(-1, CEEMOUT.Procedure(VString("NOT WRITTEN", 256), Int(1), fc));
                Assert.Equal("000301c35943454500000000", Token(fc)); // CEE0E3

                COBOLData country = Item(2);
                // Function 1 queries the country into a 2-byte item; before any change it reads
                // US.
                Assert.Equal(0, CEE3CTY.Procedure(Int(1), country, fc));
                Assert.Equal(("US", CEE000), (Text(country), Token(fc)));
                try
                {
                    // Function 2 sets the country, and later function-1 queries return the new
                    // value; XX is refused, and function 3 gets a token of its own.
                    Assert.Equal(0, CEE3CTY.Procedure(Int(2), Data("JP"), fc));
                    Assert.Equal(0, CEE3CTY.Procedure(Int(1), country, fc));
                    Assert.Equal("JP", Text(country));
                    Assert.Equal(-1, CEE3CTY.Procedure(Int(2), Data("XX"), fc));
                    Assert.Equal("00020d7a5143454500000000", Token(fc)); // CEE3BQ
                    Assert.Equal(-1, CEE3CTY.Procedure(Int(3), country, fc));
                    Assert.Equal("00030d7b5943454500000000", Token(fc)); // CEE3BR
                }
                finally
                {
                    // Restores US even when an assertion above throws, because a country set by
                    // function 2 stays in effect after the call.
                    CEE3CTY.Procedure(Int(2), Data("US"), fc);
                }
            });
        }

        /// <summary>CEEDAYS then CEEDATE through the CompatibleLE driver the runtime loads by name, as the CEE* entries reach it.</summary>
        [Fact]
        public void DriverDateRoundTrip()
        {
            LETEST.Procedure(ili =>
            {
                COBOLData fc = Fc();
                COBOLData lilian = Int(0);
                // The lambda reaches the driver object through the RCB that Invoke supplies, and
                // the routine's int return becomes Invoke's result.
                Assert.Equal(0, LE_HEAP_RCB.Invoke(rcb => rcb.RCBWPCBA.PCBWLEHPOBJ.CEEDAYS(VString("2024-01-31"), VString("YYYY-MM-DD"), lilian, fc)));
                Assert.Equal(CEE000, Token(fc));
                // Day 1 is 15 October 1582.
                Assert.Equal((new DateTime(2024, 1, 31) - new DateTime(1582, 10, 14)).Days, Int(lilian));

                // An 80-byte output area; CEEDATE leaves the rest padded, hence the TrimEnd calls.
                COBOLData date = Item(80);
                Assert.Equal(0, LE_HEAP_RCB.Invoke(rcb => rcb.RCBWPCBA.PCBWLEHPOBJ.CEEDATE(lilian, VString("Wwwwwwwwwz, Mmmmmmmmmz DD, YYYY"), date, fc)));
                // The z-ended name pictures give the names without padding: the comma follows
                // Wednesday and the space follows January directly.
                Assert.Equal(("Wednesday, January 31, 2024", CEE000), (Text(date).TrimEnd(), Token(fc)));
                Assert.Equal(0, LE_HEAP_RCB.Invoke(rcb => rcb.RCBWPCBA.PCBWLEHPOBJ.CEEDATE(lilian, VString("YYYY-MM-DD"), date, fc)));
                Assert.Equal("2024-01-31", Text(date).TrimEnd());

                // 30 February: CEE2EC and day 0.
                Assert.Equal(-1, LE_HEAP_RCB.Invoke(rcb => rcb.RCBWPCBA.PCBWLEHPOBJ.CEEDAYS(VString("2024-02-30"), VString("YYYY-MM-DD"), lilian, fc)));
                // An impossible date fails and also sets the Lilian output to 0.
                Assert.Equal((0, "000309cc5943454500000000"), (Int(lilian), Token(fc)));
            });
        }

        /// <summary>Arguments out of range get the feedback code of their own condition.</summary>
        [Fact]
        public void DriverRangeErrors()
        {
            LETEST.Procedure(ili =>
            {
                COBOLData fc = Fc();
                // A date before 15 October 1582: CEE2EH.
                LE_HEAP_RCB.Invoke(rcb => rcb.RCBWPCBA.PCBWLEHPOBJ.CEEDAYS(VString("1582-10-14"), VString("YYYY-MM-DD"), Int(0), fc));
                // 14 October 1582 is one day before Lilian day 1, so it is out of range; only the
                // token is checked, not the return value.
                Assert.Equal("000309d15943454500000000", Token(fc));
                // Year 1500: CEE2EI.
                double seconds = 0;
                LE_HEAP_RCB.Invoke(rcb => rcb.RCBWPCBA.PCBWLEHPOBJ.CEEISEC(Int(1500), Int(1), Int(1), Int(0), Int(0), Int(0), Int(0), ref seconds, fc));
                Assert.Equal("000309d25943454500000000", Token(fc));
                // A century window of 101: CEE2F5.
                LE_HEAP_RCB.Invoke(rcb => rcb.RCBWPCBA.PCBWLEHPOBJ.CEESCEN(Int(101), fc));
                Assert.Equal("000309e55943454500000000", Token(fc));
                // A negative seed: CEE2ES.
                double random = 0;
                LE_HEAP_RCB.Invoke(rcb => rcb.RCBWPCBA.PCBWLEHPOBJ.CEERAN0(Int(-1), ref random, fc));
                Assert.Equal("000309dc5943454500000000", Token(fc));
            });
        }

        /// <summary>CEE3ABD ends the run unit with the abend code as exit code; run as a compiled program of its own.</summary>
        [Fact]
        public void AbendEndsTheRun()
        {
            // A separate program, because CEE3ABD ends the run unit: the later JMP1PLAN and return
            // 0 are never reached, so the exit code is 42, taken from the big-endian argument 00
            // 00 00 2A.
            string source =
                "using Pelvitia.COBOL; using Pelvitia.COBOL.Runtime.ProgramControl;\n" +
                "public static class ABDPROG {\n" +
                "  static readonly LIA lia = Management.JMP1PLAI(new byte[] { " + string.Join(", ", Options()) + " },\n" +
                "    new object[] { new byte[4] }, new[] { \"ABDPROG\" }, \"ABDPROG\", typeof(ABDPROG));\n" +
                "  public static int Main() {\n" +
                "    ILI ili = new ILI(0, lia);\n" +
                "    Management.JMP1PLAN(ili, 0);\n" +
                "    Pelvitia.COBOL.Subroutines.CEE3ABD.Procedure(new COBOLData(new byte[] { 0, 0, 0, 42 }, 0, 4), new COBOLData(new byte[4], 0, 4));\n" +
                "    Management.JMP1PLAN(ili, 8);\n" +
                "    return 0;\n" +
                "  }\n" +
                "}\n";
            // The source is built against System.dll and the runtime's assembly, and the Code
            // asserted is the abend code.
            Assert.Equal(42, Apart(Dir, "ABDPROG", source, "", "System.dll", Path.Combine(Bin, "Pelvitia.COBOL.dll")).Code);
        }
    }
}
