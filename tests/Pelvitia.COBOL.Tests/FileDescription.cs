using System;
using System.Collections.Generic;
using System.Text;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// The file description (FMB2) the compiler writes for one file, in the layout FMB1cm
    /// describes: the 32-byte head, then the FD name and the ASSIGN name, then whatever the
    /// organization adds (Add). Every offset in it counts from its start, which is 0.
    /// </summary>
    internal sealed class FileDescription
    {
        /// <summary>fm2flag1 organizations.</summary>
        internal const byte Sequential = 0x40;
        internal const byte Relative = 0x50;
        internal const byte Indexed = 0x60;
        internal const byte LineSequential = 0x0C;

        private readonly List<byte> fmb2 = new List<byte>(new byte[32]);

        /// <summary>
        /// assignKind is fm2fiinf: 0 the ASSIGN name is an environment variable, 1 a file name.
        /// flag2 holds 0x80 OPTIONAL, 0x08 variable length records.
        /// </summary>
        internal FileDescription(byte organization, byte access, int maxLength, int minLength,
            string fdName, string assign, byte assignKind = 0, byte flag2 = 0, byte lockMode = 0)
        {
            fmb2[0] = organization;
            fmb2[1] = flag2;
            fmb2[2] = access;
            Put(8, BitConverter.GetBytes(maxLength));
            Put(12, BitConverter.GetBytes(minLength));
            byte[] name = Encoding.ASCII.GetBytes(fdName);
            Put(16, BitConverter.GetBytes((short)Add(name)));
            Put(20, BitConverter.GetBytes(name.Length));
            byte[] assignName = Encoding.ASCII.GetBytes(assign);
            Put(18, BitConverter.GetBytes((short)Add(assignName)));
            Put(24, BitConverter.GetBytes(assignName.Length));
            fmb2[28] = assignKind;
            fmb2[29] = lockMode;
        }

        /// <summary>Appends bytes and returns their offset.</summary>
        internal int Add(byte[] bytes)
        {
            int offset = fmb2.Count;
            fmb2.AddRange(bytes);
            return offset;
        }

        /// <summary>Overwrites the bytes at an offset (the head fields: +3 fm2flag4, +4, +6).</summary>
        internal FileDescription Put(int offset, byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++) fmb2[offset + i] = bytes[i];
            return this;
        }

        /// <summary>Appends the organization extension and points +6 (fm2fm2xd) at it.</summary>
        internal FileDescription Extension(byte[] bytes)
        {
            return Put(6, BitConverter.GetBytes((short)Add(bytes)));
        }

        /// <summary>
        /// A RELATIVE KEY PIC 9(4) (external decimal, 4 bytes, 4 digits): fm2flag4 NF142C, the
        /// record of the key's data name at +4 (name offset, name length, 4 attribute bytes) and
        /// the key format extension.
        /// </summary>
        internal FileDescription RelativeKey(string keyName)
        {
            Put(3, new byte[] { FMB1cm.NF142C });
            byte[] name = Encoding.ASCII.GetBytes(keyName);
            byte[] record = new byte[12];
            BitConverter.GetBytes(Add(name)).CopyTo(record, 0);
            BitConverter.GetBytes(name.Length).CopyTo(record, 4);
            record[8] = 2;
            record[9] = 4;
            Put(4, BitConverter.GetBytes((short)Add(record)));
            return Extension(new byte[] { 2, 4, 4, 0 });
        }

        /// <summary>
        /// The keys of an indexed file, each one segment given as (position, length, duplicates);
        /// the first is the RECORD KEY, the others ALTERNATE RECORD KEYs.
        /// </summary>
        internal FileDescription Keys(params (int position, int length, bool duplicates)[] keys)
        {
            // Extension: alternate key count, segment count, offset of the key table; then the key
            // table (16 bytes a key) and the segment lists (8 bytes a segment). The offsets count
            // from the start of the description, where the extension starts at xd.
            int xd = fmb2.Count;
            int count = keys.Length;
            byte[] extension = new byte[8 + 16 * count + 8 * count];
            BitConverter.GetBytes((short)(count - 1)).CopyTo(extension, 0);
            BitConverter.GetBytes((short)count).CopyTo(extension, 2);
            BitConverter.GetBytes(xd + 8).CopyTo(extension, 4);
            for (int i = 0; i < count; i++)
            {
                int entry = 8 + 16 * i;
                int segment = 8 + 16 * count + 8 * i;
                BitConverter.GetBytes(xd + segment).CopyTo(extension, entry);
                BitConverter.GetBytes((short)1).CopyTo(extension, entry + 4);
                BitConverter.GetBytes((short)keys[i].length).CopyTo(extension, entry + 6);
                BitConverter.GetBytes((short)i).CopyTo(extension, entry + 8);
                extension[entry + 10] = keys[i].duplicates ? IndexedFile.FC2DPLFG : (byte)0;
                BitConverter.GetBytes(keys[i].position).CopyTo(extension, entry + 12);
                BitConverter.GetBytes(keys[i].position).CopyTo(extension, segment);
                extension[segment + 5] = (byte)keys[i].length;
            }
            return Extension(extension);
        }

        internal byte[] Bytes
        {
            get { return fmb2.ToArray(); }
        }
    }

    /// <summary>
    /// One file of a compiled program: FileInitialize builds its block from the FMB2, the
    /// program points it at its record area and FILE STATUS item, and calls the statements;
    /// each returns the FILE STATUS.
    /// </summary>
    internal class File1
    {
        /// <summary>Statement codes in fm1stprm[0] and the open modes in fm1omode.</summary>
        internal const byte OPEN = 1, CLOSE = 2, WRITE = 3, READ = 4, REWRITE = 5, START = 6, DELETE = 7;
        internal const byte INPUT = 1, IO = 2, OUTPUT = 3;

        internal readonly ILI Ili;
        internal readonly FMB1cm Fmb;
        internal readonly COBOLData Record;
        internal readonly COBOLData Status = CompiledProgram.Item(2);

        internal File1(ILI ili, byte[] fmb2)
            : this(ili, Initialize(ili, fmb2), null)
        {
        }

        private File1(ILI ili, FMB1cm fmb, byte[] record)
        {
            Ili = ili;
            Fmb = fmb;
            Record = record == null ? CompiledProgram.Item(Fmb.fm2maxrl) : new COBOLData(record, 0, record.Length);
            Fmb.fm1record = Record;
            Fmb.fm1fsdata = Status;
        }

        private static FMB1cm Initialize(ILI ili, byte[] fmb2)
        {
            FMB1cm[] fmb1 = new FMB1cm[1];
            FileInitialize.JMP5FINT(ili, 0, fmb2, new[] { 0 }, 0, 1, fmb1);
            return fmb1[0];
        }

        /// <summary>An EXTERNAL file of the run unit: block and record area are shared.</summary>
        internal static File1 External(ILI ili, byte[] fmb2)
        {
            FMB1cm[] fmb1 = new FMB1cm[1];
            object[] record = new object[1];
            FileInitialize.JMP5EXFL(ili, 0, fmb2, new[] { 0 }, 0, 1, fmb1, record);
            return new File1(ili, fmb1[0], (byte[])record[0]);
        }

        /// <summary>
        /// One I/O statement as the compiler emits it: the status item set to 00, the statement
        /// code and its parameters in fm1stprm (options; then the key length and key number, or
        /// the ADVANCING count), then the call.
        /// </summary>
        internal string Run(byte statement, byte options = 0, byte length = 0, byte keyno = 0)
        {
            Status.Block[Status.Offset] = Status.Block[Status.Offset + 1] = (byte)'0';
            Fmb.fm1stprm[0] = statement;
            Fmb.fm1stprm[1] = options;
            Fmb.fm1stprm[2] = length;
            Fmb.fm1stprm[3] = keyno;
            switch (statement)
            {
                case OPEN: Fmb.JMP5OPEN(Ili); break;
                case CLOSE: Fmb.JMP5CLOS(Ili); break;
                case WRITE: Fmb.JMP5WRIT(Ili); break;
                case READ: Fmb.JMP5READ(Ili); break;
                case REWRITE: Fmb.JMP5RWRT(Ili); break;
                case START: Fmb.JMP5STRT(Ili); break;
                case DELETE: Fmb.JMP5DELT(Ili); break;
            }
            return CompiledProgram.Text(Status);
        }

        /// <summary>mode: 1 INPUT, 2 I-O, 3 OUTPUT, 4 EXTEND.</summary>
        internal string Open(byte mode)
        {
            Fmb.fm1omode = mode;
            return Run(OPEN);
        }

        internal string Close()
        {
            return Run(CLOSE);
        }

        internal string Write(string text)
        {
            Put(text);
            return Run(WRITE);
        }

        internal string Rewrite(string text)
        {
            Put(text);
            return Run(REWRITE);
        }

        /// <summary>
        /// READ: the status, a blank and the record area. options is fm1stprm[1]: 0x40 the
        /// statement has an AT END phrase.
        /// </summary>
        internal string Read(byte options = 0)
        {
            return Run(READ, options) + " " + CompiledProgram.Text(Record);
        }

        /// <summary>Moves the record to the record area and sets its length.</summary>
        protected void Put(string text)
        {
            for (int i = 0; i < Record.Length; i++)
            {
                Record.Block[Record.Offset + i] = (byte)(i < text.Length ? text[i] : ' ');
            }
            Fmb.fm1crecl = text.Length;
        }
    }
}
