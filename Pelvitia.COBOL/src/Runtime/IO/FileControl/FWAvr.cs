/*
 * Holds status, command and key-position fields for a file as plain ints, with no buffers; its
 * constructor only passes the two references to the base class.
 */
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    public sealed class FWAvr : FWAcom
    {
        public ushort fwxsttus;
        internal char fwxsvstm;

        internal char fwxcmdnm;

        public int fwrarg;
        internal int fwrrksa;
        public int fwrwksa;

        internal int fwrkymax;

        internal FWAvr(ILI zailiref, FMB1cm zafmb1ref)
            : base(zailiref, zafmb1ref)
        {
        }

        /// <summary>
        /// These carry the same flag values as FWAvk, with 4096 and 1024 each shared by two names.
        /// </summary>
        internal const ushort CXCBCRP = 32768;
        internal const ushort CXVSCRP = (ushort)16384;

        public const ushort CXAOPNW = 8192;
        internal const ushort CXAOPNR = (ushort)4096;
        internal const ushort CXOPNR = (ushort)4096;
        internal const ushort CXUNCIN = (ushort)2048;
        internal const ushort CXUNCIO = (ushort)1024;
        internal const ushort CXCREIO = (ushort)1024;

        internal const ushort CXENDRQ = (ushort)512;
    }
}
