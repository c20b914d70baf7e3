using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Pelvitia.COBOL.Runtime.OmeLib;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.Subroutine;
using Xunit;

/// <summary>
/// A program CALLed by name through entrySettings, which name the test assembly as its file;
/// CANCEL counts.
/// </summary>
public static class COREENTRY
{
    internal static int Cancels;

    public static int Procedure(Pelvitia.COBOL.COBOLData answer)
    {
        answer.Block[answer.Offset] = (byte)'E';
        return 0;
    }

    public static void __Cancel()
    {
        Cancels++;
    }
}

/// <summary>
/// The program of the &lt;name&gt;.dll CALL: the test copies its assembly to COREDLL.dll in the
/// program base folder. (Mono's Assembly.Load takes a file of the program's name whatever the
/// assembly's own name, so there the assembly-name step already finds it.)
/// </summary>
public static class COREDLL
{
    public static int Procedure()
    {
        return 7;
    }

    public static void __Cancel()
    {
    }
}

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// The runtime's start (016 ProgramControl, 003, 010) as compiled programs call
    /// it. Tests whose state the runtime sets once per process (the run environment, SYSOUT and
    /// SYSIN bindings, configuration) run in an application domain of their own with its own .config.
    /// </summary>
    public partial class CoreTests : TestFolder
    {
        /* DISPLAY and ACCEPT flags of the compiler */
        private const ulong ENVNAME = 0x02, ENVVALUE = 0x04, ARGVALUE = 0x08, ARGNUMBER = 0x10,
            SYSERR = 0x20, SYSOUTIN = 0x40, CONSOLE = 0x80, NOADVANCING = 0x01, NUMERIC = 0x8000,
            ONEXCEPTION = 0x800000;

        /// <summary>A main program: Procedure runs the statements between entry and exit.</summary>
        private static class COREMAIN
        {
            private static readonly LIA Lia = CompiledProgram.Describe("COREMAIN", typeof(COREMAIN));

            internal static T Procedure<T>(Func<ILI, int, T> statements) => Run.In(Lia, statements);

            /// <summary>A nested program, CALLed from its parent only.</summary>
            private static class __Cnt_CORENEST
            {
                public static int Procedure() => 1;
            }
        }

        /// <summary>A subprogram.</summary>
        private static class CORESUB
        {
            private static readonly LIA Lia = CompiledProgram.Describe("CORESUB", typeof(CORESUB), main: false);

            internal static T Procedure<T>(Func<ILI, int, T> statements) => Run.In(Lia, statements);
        }

        /// <summary>A subprogram in the UTF-8 code (option byte 7 = 0).</summary>
        private static class COREUTF
        {
            private static readonly LIA Lia = CompiledProgram.Describe("COREUTF", typeof(COREUTF), main: false, code: 0);

            internal static T Procedure<T>(Func<ILI, int, T> statements) => Run.In(Lia, statements);
        }

        /// <summary>A subprogram compiled with another DECIMAL mode (option byte 2 = 1).</summary>
        private static class COREDEC
        {
            private static readonly LIA Lia = Management.JMP1PLAI(Decimal1(), new object[] { new byte[4] },
                new[] { "COREDEC" }, typeof(COREDEC).FullName, typeof(COREDEC));

            private static byte[] Decimal1()
            {
                byte[] option = CompiledProgram.Options(main: false);
                option[2] = 1;
                return option;
            }

            internal static T Procedure<T>(Func<ILI, int, T> statements) => Run.In(Lia, statements);
        }

        /// <summary>A COMMON nested program of this class: its sibling programs may CALL it.</summary>
        [IsCommon]
        private static class __Cnt_CORECOMM
        {
            public static int Procedure() => 2;
        }

        /// <summary>A nested program of this class that is not COMMON.</summary>
        private static class __Cnt_COREPRIV
        {
            public static int Procedure() => 3;
        }

        /// <summary>What the statements give, or "abend " and the message of the abend they end with.</summary>
        private static string Outcome(Func<object> statements)
        {
            try
            {
                return Convert.ToString(statements());
            }
            catch (COBOLRuntimeException e)
            {
                return "abend " + Regex.Replace(e.Message, @"\[PID:\w+ TID:\w+\] ", "");
            }
        }

        /// <summary>Outcome, with the console streams caught (the runtime messages go to stderr).</summary>
        private static string Quiet(Func<object> statements)
        {
            string r = null;
            Console(null, () => r = Outcome(statements));
            return r;
        }

        /// <summary>Runs the action with the console streams replaced; gives what went to stdout and stderr.</summary>
        private static (string Out, string Err) Console(string input, Action action)
        {
            TextReader inp = System.Console.In;
            TextWriter outp = System.Console.Out, err = System.Console.Error;
            StringWriter o = new StringWriter(), e = new StringWriter();
            System.Console.SetIn(new StringReader(input ?? ""));
            System.Console.SetOut(o);
            System.Console.SetError(e);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetIn(inp);
                System.Console.SetOut(outp);
                System.Console.SetError(err);
            }
            return (o.ToString(), e.ToString());
        }

        /// <summary>DISPLAY of an alphanumeric literal.</summary>
        private static int Disp(ILI ili, ulong flags, string text, string ddname = "CONSOLE ")
        {
            return Display.JMP2DISP(ili, flags, ddname, CompiledProgram.Data(text));
        }

        /// <summary>ACCEPT into an alphanumeric item of the given length; gives the result and the item.</summary>
        private static string Acc(ILI ili, ulong flags, int length, string ddname = "CONSOLE ")
        {
            COBOLData item = CompiledProgram.Item(length);
            int rc = Accept.JMP2ACCP(ili, flags, ddname, item);
            return rc + ":" + CompiledProgram.Text(item);
        }

        /// <summary>CALL or CANCEL by name; gives the result and the program found.</summary>
        private static (int Rc, MethodInfo Program) Call(ILI ili, string name, int code = 0, uint flags = 0)
        {
            MethodInfo program;
            COBOLData item = CompiledProgram.Data(name.PadRight(8));
            int rc = DynamicCall.JMP1DYNA(ili, code, item, item.Length, flags, typeof(COREMAIN), out program);
            return (rc, program);
        }

        [Fact]
        public void RunUnitStartsWithConfigurationThenProcessEnvironmentAndJobDate()
        {
            string r = CoreDomain.Run(new[] { "@CBR_JOBDATE", "2024.02.29", "CORE_C1", "config" }, null,
                new[] { "CORE_C1", "process", "CORE_C1P", "process only" }, RunUnit);
            Assert.Equal("8|16|0:config      |0:process only", r);
        }

        private static string RunUnit()
        {
            return COREMAIN.Procedure((ili, entry) =>
            {
                string sub = CORESUB.Procedure((s, exit) => exit.ToString());
                Disp(ili, ENVNAME, "CORE_C1");
                string config = Acc(ili, ENVVALUE, 12);
                Disp(ili, ENVNAME, "CORE_C1P");
                return entry + "|" + sub + "|" + config + "|" + Acc(ili, ENVVALUE, 12);
            });
        }

        [Fact]
        public void StopRunEndsWithItsStatusAndAnAbendWritesItsMessage()
        {
            StopRunException stop = Assert.Throws<StopRunException>(() =>
                COREMAIN.Procedure<int>((ili, entry) => { Management.JMP1PLAS(ili, 3); return 0; }));
            Assert.Equal(3, stop.Programstatus);

            string message = null;
            var console = Console(null, () => message = Outcome(() => COREMAIN.Procedure((ili, entry) => Management.JMP1PLAN(ili, 36))));
            Assert.Equal("abend JMP0002I-U A logic error was detected in program 'COREMAIN'.", message);
            Assert.Matches(@"^JMP0002I-U \[PID:[0-9A-F]{8} TID:[0-9A-F]{8}\] A logic error was detected in program 'COREMAIN'.\r?\n$", console.Err);
        }

        [Fact]
        public void DisplayUponConsoleSyserrEnvironmentAndArgumentNumber()
        {
            string[] args = System.Environment.GetCommandLineArgs();
            string accepted = null;
            var console = Console(null, () => COREMAIN.Procedure((ili, entry) =>
            {
                Disp(ili, CONSOLE | NOADVANCING, "ONE ");
                Disp(ili, CONSOLE, "TWO");
                Disp(ili, SYSERR, "ERR");
                Disp(ili, ENVNAME, "CORE_C3");
                Disp(ili, ENVVALUE, "set by display  ");
                // ARGUMENT-NUMBER takes a 4-byte binary item: the next ARGUMENT-VALUE is the last argument.
                Display.JMP2DISP(ili, ARGNUMBER, "CONSOLE ", new COBOLData(BitConverter.GetBytes(args.Length - 1), 0, 4));
                return accepted = Acc(ili, ARGVALUE, 200);
            }));
            try
            {
                Assert.Equal("ONE TWO" + System.Environment.NewLine, console.Out);
                Assert.Equal("ERR" + System.Environment.NewLine, console.Err);
                Assert.Equal("set by display", System.Environment.GetEnvironmentVariable("CORE_C3"));
                Assert.Equal("0:" + args[args.Length - 1].PadRight(200).Substring(0, 200), accepted);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("CORE_C3", null);
            }
        }

        [Fact]
        public void DisplayUponSysoutGoesToTheFileOfItsDDName()
        {
            string file = Path.Combine(Dir, "coreout.txt");
            CoreDomain.Run(new[] { "COREOUT", file }, null, null, SysoutFile);
            Assert.Equal("LINE ONE\nA B\n", File.ReadAllText(file).Replace("\r\n", "\n"));
        }

        private static string SysoutFile()
        {
            return COREMAIN.Procedure((ili, entry) =>
            {
                Disp(ili, SYSOUTIN, "LINE ONE", "COREOUT ");
                Disp(ili, SYSOUTIN | NOADVANCING, "A ", "COREOUT ");
                // The process has one SYSOUT: the first DISPLAY bound it to the file. SYSOUT comes
                // before CONSOLE.
                return Disp(ili, SYSOUTIN | CONSOLE, "B", "SYSOUT  ").ToString();
            });
        }

        [Fact]
        public void AcceptFromConsoleArgumentsAndEnvironment()
        {
            // A new run unit starts at the first argument, and each ARGUMENT-VALUE moves on.
            string[] args = System.Environment.GetCommandLineArgs();
            Assert.Equal("0:NAME    |0:A LINE|0:   |" + (args.Length - 1) + "|0:" + Item(args[1], 50) + "|0:" + Item(args[2], 50) + "|0:from the environment",
                CoreDomain.Run(null, null, new[] { "CORE_C4", "from the environment" }, AcceptAll));
        }

        private static string Item(string text, int length)
        {
            return text.PadRight(length).Substring(0, length);
        }

        private static string AcceptAll()
        {
            string r = null;
            Console("NAME\nA LINE LONGER THAN THE ITEM\n", () => r = COREMAIN.Procedure((ili, entry) =>
            {
                COBOLData number = CompiledProgram.Item(4);
                Accept.JMP2ACCP(ili, ARGNUMBER, "CONSOLE ", number);
                Disp(ili, ENVNAME, "CORE_C4");
                return string.Join("|", Acc(ili, CONSOLE, 8), Acc(ili, CONSOLE, 6), Acc(ili, CONSOLE, 3),
                    BitConverter.ToInt32(number.Block, 0), Acc(ili, ARGVALUE, 50), Acc(ili, ARGVALUE, 50), Acc(ili, ENVVALUE, 20));
            }));
            return r;
        }

        [Fact]
        public void AcceptFromSysinReadsTheFileOfItsDDName()
        {
            string file = Path.Combine(Dir, "corein.txt");
            File.WriteAllText(file, "AB\nCDEFGHIJKLMN\n12\nLAST");
            Assert.Equal("0:ABCDEFGHIJ|0:12  |0:LAST      |0:          |" + string.Concat(Enumerable.Repeat("JMP0200I-E The end of the SYSIN input was reached.\n", 2)),
                CoreDomain.Run(new[] { "COREIN", file }, null, null, SysinFile).Replace("\r\n", "\n"));
        }

        private static string SysinFile()
        {
            string r = null;
            var console = Console(null, () => r = COREMAIN.Procedure((ili, entry) =>
                // SYSIN comes before CONSOLE. A short line goes on into the next one, a long line is
                // cut; a numeric item ends at a short line; at the end the item is blank with message 200.
                Acc(ili, SYSOUTIN | CONSOLE, 10, "COREIN  ") + "|" + Acc(ili, SYSOUTIN | NUMERIC, 4, "COREIN  ") + "|" +
                Acc(ili, SYSOUTIN, 10, "COREIN  ") + "|" + Acc(ili, SYSOUTIN, 10, "COREIN  ")));
            return r + "|" + console.Err;
        }

        [Fact]
        public void CallAndCancelByName()
        {
            string copy = Path.Combine(CompiledProgram.Bin, "COREDLL.dll");
            File.Copy(Path.Combine(CompiledProgram.Bin, "Pelvitia.COBOL.Tests.dll"), copy, true);
            try
            {
                Assert.Equal("E|1|Hello, ANN!|0|7|-|0",
                    CoreDomain.Run(null, new[] { "COREENTRY", "Pelvitia.COBOL.Tests.dll" }, null, CallByName));
            }
            finally
            {
                File.Delete(copy);
            }
        }

        private static string CallByName()
        {
            return COREMAIN.Procedure((ili, entry) =>
            {
                // entrySettings names the file of COREENTRY; CANCEL runs its __Cancel.
                COBOLData answer = CompiledProgram.Item(1);
                Call(ili, "COREENTRY").Program.Invoke(null, new object[] { answer });
                Call(ili, "COREENTRY", 8);
                // The program assembly GREET (the example's).
                COBOLData greeting = CompiledProgram.Item(40);
                Call(ili, "GREET").Program.Invoke(null, new object[] { CompiledProgram.Data("ANN"), greeting });
                // A built-in subroutine of the runtime.
                COBOLData pointer = CompiledProgram.Item(4);
                object alloc = Call(ili, "CBL_ALLOC_MEM").Program.Invoke(null, new object[] { pointer, 16, 0 });
                // <name>.dll in the program base folder.
                object dll = Call(ili, "COREDLL").Program.Invoke(null, null);
                return CompiledProgram.Text(answer) + "|" + COREENTRY.Cancels + "|" + CompiledProgram.Text(greeting).TrimEnd() + "|" +
                    alloc + "|" + dll + "|" + (MemoryAllocator.Free(pointer) == 0 ? "-" : "not allocated") + "|" +
                    Call(ili, "COREDLL", 8).Rc;
            });
        }

        [Fact]
        public void ExternalDataIsSharedByTwoPrograms()
        {
            ExternalInfo[] info = { new ExternalInfo("CORE-EXT-C6", typeof(byte[]), 4) };
            object[] first = new object[1], second = new object[1];
            COREMAIN.Procedure((ili, entry) =>
            {
                ExternalData.JMP1EXDT(ili, 0, info, first);
                ((byte[])first[0])[0] = 42;
                return CORESUB.Procedure((sub, exit) => ExternalData.JMP1EXDT(sub, 0, info, second));
            });
            Assert.Same(first[0], second[0]);
            Assert.Equal(42, ((byte[])second[0])[0]);
        }

        [Fact]
        public void EachThreadHasItsOwnRunUnit()
        {
            LIA lia = CompiledProgram.Describe("CORETHRD", typeof(CoreTests));
            ILI[] ilis = new ILI[3];
            int[] entries = new int[2];
            Thread[] threads = new Thread[2];
            for (int i = 0; i < 2; i++)
            {
                int n = i;
                threads[n] = new Thread(() =>
                {
                    ilis[n] = new ILI(0, lia);
                    entries[n] = Management.JMP1PLAN(ilis[n], 0);
                    if (n == 0)
                    {
                        ilis[2] = new ILI(0, lia);
                    }
                    Management.JMP1PLAN(ilis[n], entries[n]);
                });
                threads[n].Start();
                threads[n].Join();
            }
            Assert.NotSame(ilis[0].ILIRCBA, ilis[1].ILIRCBA);
            Assert.Same(ilis[0].ILIRCBA, ilis[2].ILIRCBA);
            // Each thread's first program is the main program of its own run unit.
            Assert.Equal(new[] { 8, 8 }, entries);
        }

        [Fact]
        public void PointerIsAllocatedAndFreed()
        {
            COBOLData pointer = CompiledProgram.Item(4);
            Assert.Equal(0, MemoryAllocator.Alloc(pointer, 100));
            uint handle = BitConverter.ToUInt32(pointer.Block, 0);
            COBOLData area = hPointerManager.hPointerToCOBOLData(handle);
            Assert.Equal(100, area.Block.Length);
            Assert.Equal(0, MemoryAllocator.Free(pointer));
            // A freed pointer cannot be freed again, and a size of 0 allocates nothing.
            Assert.Equal(1, MemoryAllocator.Free(pointer));
            Assert.Equal(1, MemoryAllocator.Alloc(CompiledProgram.Item(4), 0));
        }

        [Theory]
        [InlineData("WORLD\n", "Hello, WORLD!", 0)]
        [InlineData("\n", "Hello, stranger!", 4)]
        public void ExampleRunsAsAUserStartsIt(string input, string greeting, int exitCode)
        {
            // echo WORLD | MONO_CFG_DIR=$PWD/bin/etc mono bin/HELLO.exe
            var r = CompiledProgram.Mono(Path.Combine(CompiledProgram.Bin, "HELLO.exe"), input: input);
            Assert.Equal("What is your name?\n" + greeting.PadRight(40) + "\n", r.Out);
            Assert.Equal("", r.Err);
            Assert.Equal(exitCode, r.Code);
        }
    }

    /// <summary>
    /// Runs a static method in an application domain of its own: the application folder bin/, a
    /// .config with the given environmentSettings and entrySettings (key, value, key, value ...),
    /// and process environment variables set for the run and restored after it.
    /// </summary>
    internal sealed class CoreDomain : MarshalByRefObject
    {
        public string Call(Func<string> body)
        {
            try
            {
                return body();
            }
            catch (Exception e)
            {
                return e.GetType().Name + ": " + e.Message;
            }
        }

        internal static string Run(string[] environment, string[] entries, string[] process, Func<string> body)
        {
            string dir = Path.Combine(Path.GetTempPath(), "coredomain-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string config = Path.Combine(dir, "program.exe.config");
            File.WriteAllText(config, "<configuration><pelvitia.cobol><runtime>" +
                "<environmentSettings>" + Adds(environment) + "</environmentSettings>" +
                "<entrySettings>" + Adds(entries) + "</entrySettings></runtime></pelvitia.cobol></configuration>");
            // The runtime copies the configured values into the process environment: restore those too.
            string[] names = new string[(environment?.Length ?? 0) / 2 + (process?.Length ?? 0) / 2];
            string[] saved = new string[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                bool own = environment != null && i < environment.Length / 2;
                names[i] = own ? environment[i * 2] : process[(i - (environment?.Length ?? 0) / 2) * 2];
                saved[i] = System.Environment.GetEnvironmentVariable(names[i]);
            }
            for (int i = 0; process != null && i < process.Length; i += 2)
            {
                System.Environment.SetEnvironmentVariable(process[i], process[i + 1]);
            }
            try
            {
                return In(config, body);
            }
            finally
            {
                for (int i = 0; i < names.Length; i++)
                {
                    System.Environment.SetEnvironmentVariable(names[i], saved[i]);
                }
                Directory.Delete(dir, true);
            }
        }

        /// <summary>Runs the static method in an application domain of the application folder with the .config.</summary>
        internal static string In(string config, Func<string> body)
        {
            AppDomain domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = CompiledProgram.Bin, ConfigurationFile = config });
            try
            {
                CoreDomain runner = (CoreDomain)domain.CreateInstanceAndUnwrap(typeof(CoreDomain).Assembly.FullName, typeof(CoreDomain).FullName);
                return runner.Call(body);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static string Adds(string[] pairs)
        {
            StringBuilder s = new StringBuilder();
            for (int i = 0; pairs != null && i < pairs.Length; i += 2)
            {
                s.Append("<add key=\"").Append(pairs[i]).Append("\" value=\"").Append(pairs[i + 1]).Append("\" />");
            }
            return s.ToString();
        }
    }
}
