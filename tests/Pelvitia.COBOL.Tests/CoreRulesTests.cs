/*
 * Checks the rules the runtime enforces when a run unit starts or a statement runs: the job date,
 * code keys, DECIMAL mode, PLAN and inline-message codes, DISPLAY and ACCEPT flags, DD
 * assignments, CALL lookup and EXTERNAL data. Tests that need per-process state go through
 * CoreDomain.Run with its own .config. The rest call COREMAIN.Procedure directly. Each test joins
 * its results with "|" and turns an abend into "abend " plus its message through Outcome or Quiet,
 * so one Assert checks a whole sequence of statements.
 */
using System;
using System.Threading;
using System.Text.RegularExpressions;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Xunit;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// The rules, branches and error paths the runtime's start rests on.
    /// </summary>
    public partial class CoreTests
    {
        /// <summary>
        /// 2000 is a leap year because it is divisible by 400, and a two-digit year is accepted.
        /// 1900 and 2023 have no Feb 29 and April has no 31st. 2100.01.01 is a real date yet
        /// abends, so accepted years end before 2100. Slashes and one-digit fields are rejected.
        /// </summary>
        [Theory]
        [InlineData("2000.02.29", "8")]
        [InlineData("98.03.15", "8")]
        [InlineData("1900.02.29", "abend JMP0253I-U The value of @CBR_JOBDATE is invalid.")]
        [InlineData("2023.02.29", "abend JMP0253I-U The value of @CBR_JOBDATE is invalid.")]
        [InlineData("2024.04.31", "abend JMP0253I-U The value of @CBR_JOBDATE is invalid.")]
        [InlineData("2100.01.01", "abend JMP0253I-U The value of @CBR_JOBDATE is invalid.")]
        [InlineData("2024/01/01", "abend JMP0253I-U The value of @CBR_JOBDATE is invalid.")]
        [InlineData("2024.1.1", "abend JMP0253I-U The value of @CBR_JOBDATE is invalid.")]
        public void JobDateIsCheckedWhenTheRunEnvironmentStarts(string jobdate, string result)
        {
            // The job date is set as a process environment variable, not in the .config;
            // CoreDomain.Run sets it and restores it afterwards.
            Assert.Equal(result, CoreDomain.Run(null, null, new[] { "@CBR_JOBDATE", jobdate }, EnterMain));
        }

        private static string EnterMain()
        {
            // The main program's entry value is returned, so a clean start gives "8", while a bad
            // date gives the abend text with stderr swallowed.
            return Quiet(() => COREMAIN.Procedure((ili, entry) => entry));
        }

        /// <summary>
        /// Option byte 13 holds the code key: 2 and 9 abend with JMP0097I, and 3 with JMP0069I.
        /// </summary>
        [Theory]
        [InlineData(2, "abend JMP0097I-U A runtime component cannot be used. INVALID-LICENSE")]
        [InlineData(3, "abend JMP0069I-U The program cannot run with this runtime. SOFTLOOK")]
        [InlineData(9, "abend JMP0097I-U A runtime component cannot be used. INVALID-CODE-KEY")]
        public void CodeKeysThatNeedALicenceFailWithoutOne(byte codeKey, string result)
        {
            byte[] option = CompiledProgram.Options();
            // Only the code key differs from the default main-program options.
            option[13] = codeKey;
            Assert.Equal(result, Quiet(() => Management.JMP1PLAI(option, new object[] { new byte[4] }, new[] { "CORELIC" }, null, typeof(CoreTests))));
        }

        [Theory]
        [InlineData(null, "abend JMP0075I-U The DECIMAL mode of the program does not match the environment. PGM=COREDEC ENV-DECIMAL(ELREREN) PGM-DECIMAL(MF)")]
        [InlineData("NOCHECK", "16")]
        public void ProgramOfAnotherDecimalModeAbendsUnlessUnchecked(string option, string result)
        {
            // The option goes into environmentSettings of the domain's .config, and null leaves it
            // out.
            Assert.Equal(result, CoreDomain.Run(option == null ? null : new[] { "@CBR_DECIMAL_OPTION", option }, null, null, EnterDecimal));
        }

        private static string EnterDecimal()
        {
            // COREDEC, whose option byte 2 is 1, runs inside COREMAIN. With NOCHECK the result
            // "16" is the exit value the subprogram receives.
            return Quiet(() => COREMAIN.Procedure((ili, entry) => COREDEC.Procedure((dec, exit) => exit)));
        }

        /// <summary>
        /// Between 0x00010000 and 0x00010080 only the 0x80 bit changes, turning the same JMP0221I
        /// message from a return of 0 into an abend. Message 5 gives CODE=0181 and two inserts give
        /// CODE=0182.
        /// </summary>
        [Theory]
        [InlineData("PLAN 32", "abend JMP0012I-U A system error was detected in program 'COREMAIN'.")]
        [InlineData("PLAN 12", "abend JMP0099I-U The program ended abnormally. CODE=9999")]
        [InlineData("IMES 3", "0")]
        [InlineData("IMES 3 ABEND", "abend JMP0221I-I COREMAIN ENDS")]
        [InlineData("IMES 2 ABEND", "abend JMP0350I-I The job composition has no lines.")]
        [InlineData("IMES 5", "abend JMP0099I-U The program ended abnormally. CODE=0181")]
        [InlineData("IMES 3 TWO INSERTS", "abend JMP0099I-U The program ended abnormally. CODE=0182")]
        public void ProgramControlErrorsAndInlineMessagesWriteTheirMessageToStderr(string statement, string result)
        {
            string r = null;
            // Outcome runs inside Console, so stderr is captured even when the statement abends.
            var console = Console(null, () => r = Outcome(() => COREMAIN.Procedure((ili, entry) =>
            {
                switch (statement)
                {
                    case "PLAN 32": return Management.JMP1PLAN(ili, 32);
                    case "PLAN 12": return Management.JMP1PLAN(ili, 12);
                    case "IMES 3": return InlineMessage.JMP1IMES(ili, 3, 0x00010000u, "COREMAIN ENDS");
                    case "IMES 3 ABEND": return InlineMessage.JMP1IMES(ili, 3, 0x00010080u, "COREMAIN ENDS");
                    case "IMES 2 ABEND": return InlineMessage.JMP1IMES(ili, 2, 0x00000080u);
                    case "IMES 5": return InlineMessage.JMP1IMES(ili, 5, 0x00010000u, "COREMAIN ENDS");
                    default: return InlineMessage.JMP1IMES(ili, 3, 0x00020000u, "COREMAIN", "ENDS");
                }
            })));
            Assert.Equal(result, r);
            // For the abend cases, "abend " (6 characters) is stripped so that stderr must carry
            // exactly the same message line.
            string message = r == "0" ? "JMP0221I-I COREMAIN ENDS" : r.Substring(6);
            Assert.Equal(message + System.Environment.NewLine, Regex.Replace(console.Err, @"\[PID:\w+ TID:\w+\] ", ""));
        }

        [Fact]
        public void DisplayAndAcceptTakeTheFirstTargetOfTheirFlagsAndReportMissingValues()
        {
            // ARGUMENT-NUMBER set to args.Length leaves no argument after it, so the next
            // ARGUMENT-VALUE finds nothing.
            string[] args = System.Environment.GetCommandLineArgs();
            string r = null;
            var console = Console(null, () => r = COREMAIN.Procedure((ili, entry) =>
            {
                // Only the console target is used: "TO CONSOLE" reaches stdout and nothing of it
                // reaches stderr.
                Disp(ili, CONSOLE | SYSERR, "TO CONSOLE");
                // With both flags, ENVNAME wins, so the next DISPLAY sets CORE_R1 to "VALUE".
                Disp(ili, ENVNAME | ENVVALUE, "CORE_R1");
                Disp(ili, ENVVALUE, "VALUE");
                // CORE_NONE is not set, so the following ACCEPT of ENVIRONMENT-VALUE gives -1 with
                // a blank item.
                Disp(ili, ENVNAME, "CORE_NONE");
                Display.JMP2DISP(ili, ARGNUMBER, "CONSOLE ", new COBOLData(BitConverter.GetBytes(args.Length), 0, 4));
                // ON EXCEPTION: -1 alone; without it message 26 as well.
                return string.Join("|", Acc(ili, ENVVALUE | ONEXCEPTION, 2), Acc(ili, ENVVALUE, 2),
                    Acc(ili, ARGVALUE | ONEXCEPTION, 2), Outcome(() => Disp(ili, 0, "X")), Outcome(() => Acc(ili, 0, 2)));
            }));
            try
            {
                // Flags of 0 select no target, so DISPLAY and ACCEPT both abend with CODE=9999.
                Assert.Equal("-1:  |-1:  |-1:  |abend JMP0099I-U The program ended abnormally. CODE=9999|abend JMP0099I-U The program ended abnormally. CODE=9999", r);
                Assert.Equal("TO CONSOLE" + System.Environment.NewLine, console.Out);
                // StartsWith is used because only the second ACCEPT, the one without ON EXCEPTION,
                // must write message 26 first.
                Assert.StartsWith("JMP0026I-W ENVIRONMENT-VALUE is not available for the ACCEPT statement." + System.Environment.NewLine, console.Err);
                Assert.Equal("VALUE", System.Environment.GetEnvironmentVariable("CORE_R1"));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("CORE_R1", null);
            }
        }

        [Fact]
        public void UnassignedOrMissingDDFilesAbend()
        {
            // COREBADF is assigned to a path that does not exist, while CORENOUT and CORENOIN have
            // no assignment at all.
            Assert.Equal("abend JMP0001I-U The file assigned to 'CORENOUT' cannot be used. NOT ASSIGNED|" +
                "abend JMP0001I-U The file assigned to 'CORENOIN' cannot be used. NOT ASSIGNED|" +
                "abend JMP0001I-U The file assigned to 'COREBADF' cannot be used. Could not find",
                CoreDomain.Run(new[] { "COREBADF", "/nonexistent/corebadf.txt" }, null, null, Unassigned));
        }

        private static string Unassigned()
        {
            return COREMAIN.Procedure((ili, entry) =>
            {
                string missing = Quiet(() => Acc(ili, SYSOUTIN, 2, "COREBADF"));
                // The COREBADF message is cut after "Could not find" (14 characters), so the text
                // after it is not compared.
                return string.Join("|", Quiet(() => Disp(ili, SYSOUTIN, "X", "CORENOUT")), Quiet(() => Acc(ili, SYSOUTIN, 2, "CORENOIN")),
                    missing.Substring(0, missing.IndexOf("Could not find") + 14));
            });
        }

        /// <summary>
        /// Flag 0x80 turns a missing or unloadable program into a return of 1 instead of an abend.
        /// CANCEL (code 8) of a missing program also returns 1.
        /// </summary>
        [Fact]
        public void CallFindsNestedAndCommonProgramsAndAbendsOnAMissingOneUnlessOnlyChecked()
        {
            // A miss is kept: the second CALL abends without looking again.
            Assert.Equal("1|2|1|abend JMP0015I-U Program 'CORENONE' cannot be called. CORENONE is not found|" +
                "abend JMP0015I-U Program 'CORENONE' cannot be called.|1|1|" +
                "abend JMP0015I-U Program 'COREBAD' cannot be called. corebad.dll can not be loaded|1",
                CoreDomain.Run(null, new[] { "COREBAD", "corebad.dll" }, null, CallRules));
        }

        private static string CallRules()
        {
            // COREPRIV is a nested program of CoreTests that is not COMMON, so a lookup from
            // COREMAIN does not find it; the COMMON CORECOMM is found.
            return COREMAIN.Procedure((ili, entry) => string.Join("|",
                Call(ili, "CORENEST").Program.Invoke(null, null),
                Call(ili, "CORECOMM").Program.Invoke(null, null),
                Call(ili, "COREPRIV", flags: 0x80).Rc,
                Quiet(() => Call(ili, "CORENONE").Rc),
                Quiet(() => Call(ili, "CORENONE").Rc),
                Call(ili, "CORENONE", flags: 0x80).Rc,
                Call(ili, "CORENONE", 8).Rc,
                Quiet(() => Call(ili, "COREBAD").Rc),
                Call(ili, "COREBAD", flags: 0x80).Rc));
        }

        [Fact]
        public void ExternalDataKeepsItsLengthAndCodeAndRunUnitDataIsPerThread()
        {
            // EXTERNAL item CORE-EXT-R is declared as a 4-byte byte array, and other programs must
            // match it.
            ExternalInfo[] info = { new ExternalInfo("CORE-EXT-R", typeof(byte[]), 4) };
            object[] first = new object[1], other = new object[1], process = new object[1], processOther = new object[1];
            LIA lia = CompiledProgram.Describe("CORETHRD", typeof(CoreTests));
            string r = COREMAIN.Procedure((ili, entry) =>
            {
                ExternalData.JMP1EXDT(ili, 0, info, first);
                // Code 1 is called with the LIA rather than an ILI, and the asserts show that its
                // storage is shared across threads.
                ExternalData.JMP1EXDT(lia, 1, info, process);
                Thread thread = new Thread(() =>
                {
                    // A new ILI on another thread starts that thread's own run unit, so its code-0
                    // EXTERNAL item is a separate array.
                    ILI own = new ILI(0, lia);
                    ExternalData.JMP1EXDT(own, 0, info, other);
                    ExternalData.JMP1EXDT(lia, 1, info, processOther);
                });
                thread.Start();
                thread.Join();
                // CORESUB declares a length of 5 and COREUTF uses another code, so both abend with
                // JMP0019I. Code 1 with an ILI ends in CODE=9999.
                return string.Join("|",
                    Quiet(() => CORESUB.Procedure((sub, exit) => ExternalData.JMP1EXDT(sub, 0, new[] { new ExternalInfo("CORE-EXT-R", typeof(byte[]), 5) }, new object[1]))),
                    Quiet(() => COREUTF.Procedure((sub, exit) => ExternalData.JMP1EXDT(sub, 0, info, new object[1]))),
                    Quiet(() => ExternalData.JMP1EXDT(ili, 1, info, new object[1])));
            });
            Assert.Equal("abend JMP0019I-U EXTERNAL data 'CORE-EXT-R' of PGM=CORESUB does not match its declaration in PGM=COREMAIN.|" +
                "abend JMP0019I-U EXTERNAL data 'CORE-EXT-R' of PGM=COREUTF does not match its declaration in PGM=COREMAIN. 'RCS UTF8-UCS2/ACP'.|" +
                "abend JMP0099I-U The program ended abnormally. CODE=9999", r);
            Assert.NotSame(first[0], other[0]);
            Assert.Same(process[0], processOther[0]);
        }
    }
}
