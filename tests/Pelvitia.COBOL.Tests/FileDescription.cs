using System;
using System.Collections.Generic;
using System.Text;
using Pelvitia.COBOL.Runtime.IO.FileControl;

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

        internal byte[] Bytes
        {
            get { return fmb2.ToArray(); }
        }
    }
}
