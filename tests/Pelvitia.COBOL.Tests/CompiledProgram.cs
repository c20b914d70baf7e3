using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.CSharp;
using Pelvitia.COBOL;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Xunit;

// The runtime keeps one process control block and per-thread run units; the tests share them, so
// they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// The compiler marks the module of a compiled program (C$CALLEDBY looks for the mark).
[module: COBOLModule(1, 0, 0, 0, 2024, 1, 1, 0, 0, 0)]

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// What the compiler emits at the top of a program: its option bytes and its LIA, made through
    /// Management.JMP1PLAI, and the COBOL data items it passes to the runtime; a CALL by name; a
    /// program started as a process of its own.
    /// </summary>
    internal static class CompiledProgram
    {
        /// <summary>The application folder bin/: the runtime, its parts and the tests' assembly.</summary>
        internal static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(COBOLData).Assembly.CodeBase).LocalPath);

        /// <summary>
        /// Option bytes: [0] 0x80 main program; [4] the language level (3 = the 85 standard);
        /// [7] the code (0 UTF-8/UTF-16, 1 ANSI code page with UTF-16, 2 ANSI code page); [9..12]
        /// the offset of the collating table in the first table of the program; [13] the code
        /// key, 1 = Global (no licence needed).
        /// </summary>
        internal static byte[] Options(bool main = true, byte code = 2, int collatingOffset = 0, byte level = 0)
        {
            byte[] option = new byte[14];
            option[0] = (byte)(main ? 0x80 : 0x00);
            option[4] = level;
            option[7] = code;
            BitConverter.GetBytes(collatingOffset).CopyTo(option, 9);
            option[13] = 1;
            return option;
        }

        /// <summary>The program's LIA, as its static initialiser makes it.</summary>
        internal static LIA Describe(string name, Type type, bool main = true, byte code = 2, byte[] table = null, int collatingOffset = 0, byte level = 0)
        {
            return Management.JMP1PLAI(Options(main, code, collatingOffset, level), new object[] { table ?? new byte[4] },
                new[] { name }, type.FullName, type);
        }

        /// <summary>An alphanumeric item holding the text.</summary>
        internal static COBOLData Data(string text)
        {
            byte[] block = Encoding.ASCII.GetBytes(text);
            return new COBOLData(block, 0, block.Length);
        }

        /// <summary>A blank alphanumeric item of the given length.</summary>
        internal static COBOLData Item(int length)
        {
            byte[] block = new byte[length];
            for (int i = 0; i < length; i++) block[i] = (byte)' ';
            return new COBOLData(block, 0, length);
        }

        /// <summary>The text an alphanumeric item holds.</summary>
        internal static string Text(COBOLData item)
        {
            return Encoding.ASCII.GetString(item.Block, item.Offset, item.Length);
        }

        /// <summary>CALL by name from the program of the type: the method JMP1DYNA finds for the name.</summary>
        internal static MethodInfo Dyna(ILI ili, string name, Type program)
        {
            MethodInfo method;
            Assert.Equal(0, DynamicCall.JMP1DYNA(ili, 0, Data(name), name.Length, 0, program, out method));
            return method;
        }

        /// <summary>
        /// Runs the program under mono as a user starts it, with the application folder's
        /// machine.config (bin/etc), in the folder dir, the input on its standard input; gives its
        /// exit code, standard output and standard error.
        /// </summary>
        internal static (int Code, string Out, string Err) Mono(string exe, string args = "", string dir = null, string input = "")
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            {
                WorkingDirectory = dir ?? "",
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            psi.EnvironmentVariables["MONO_CFG_DIR"] = Path.Combine(Bin, "etc");
            // A program compiled outside the application folder finds the runtime there.
            if (Path.GetDirectoryName(exe) != Bin)
            {
                psi.EnvironmentVariables["MONO_PATH"] = Bin;
            }
            using (Process p = Process.Start(psi))
            {
                p.StandardInput.Write(input);
                p.StandardInput.Close();
                Task<string> err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output, err.Result);
            }
        }

        /// <summary>
        /// A program of another process: the C# source compiled into dir/name.exe against the
        /// assemblies, then run under mono in dir with the arguments.
        /// </summary>
        internal static (int Code, string Out, string Err) Apart(string dir, string name, string source, string args, params string[] references)
        {
            string exe = Path.Combine(dir, name + ".exe");
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters(references, exe) { GenerateExecutable = true }, source);
            Assert.Empty(compiled.Errors);
            return Mono(exe, args, dir);
        }
    }

    /// <summary>
    /// Runs statements inside a compiled program: the entry a procedure division makes
    /// (new ILI, JMP1PLAN 0) and the exit it makes with the code the entry returned, which the
    /// statements may get too.
    /// </summary>
    internal static class Run
    {
        internal static T In<T>(LIA lia, Func<ILI, int, T> statements)
        {
            ILI ili = new ILI(0, lia);
            int code = Management.JMP1PLAN(ili, 0);
            try
            {
                return statements(ili, code);
            }
            finally
            {
                Management.JMP1PLAN(ili, code);
            }
        }

        internal static T In<T>(LIA lia, Func<ILI, T> statements)
        {
            return In(lia, (ili, code) => statements(ili));
        }

        internal static void In(LIA lia, Action<ILI> statements)
        {
            In(lia, (ili, code) =>
            {
                statements(ili);
                return 0;
            });
        }

        /// <summary>Packed decimal from its hex digits, e.g. "123C" is +123.</summary>
        internal static byte[] Pk(string hex)
        {
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return b;
        }

        internal static string Hex(byte[] b)
        {
            return BitConverter.ToString(b).Replace("-", "");
        }

        internal static COBOLData Item(byte[] b)
        {
            return new COBOLData(b, 0, b.Length);
        }

        internal static byte[] Ascii(string s)
        {
            return Encoding.ASCII.GetBytes(s);
        }
    }
}
