using System;
using System.Text;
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
    /// Management.JMP1PLAI, and the COBOL data items it passes to the runtime.
    /// </summary>
    internal static class CompiledProgram
    {
        /// <summary>
        /// Option bytes: [0] 0x80 main program; [7] the code (0 UTF-8/UTF-16, 1 ANSI code page with
        /// UTF-16, 2 ANSI code page); [9..12] the offset of the collating table in the first
        /// table of the program; [13] the code key, 1 = Global (no licence needed).
        /// </summary>
        internal static byte[] Options(bool main = true, byte code = 2, int collatingOffset = 0)
        {
            byte[] option = new byte[14];
            option[0] = (byte)(main ? 0x80 : 0x00);
            option[7] = code;
            BitConverter.GetBytes(collatingOffset).CopyTo(option, 9);
            option[13] = 1;
            return option;
        }

        /// <summary>The program's LIA, as its static initialiser makes it.</summary>
        internal static LIA Describe(string name, Type type, bool main = true, byte code = 2, byte[] table = null, int collatingOffset = 0)
        {
            return Management.JMP1PLAI(Options(main, code, collatingOffset), new object[] { table ?? new byte[4] },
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
    }
}
