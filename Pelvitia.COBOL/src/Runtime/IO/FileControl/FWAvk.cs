/*
 * Holds working state for one indexed file. The constructor casts the file block to IndexedFile,
 * so any other type throws InvalidCastException. It then sizes its key buffers from that file's
 * key layout.
 */
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    public sealed class FWAvk : FWAcom
    {
        public ushort fwxsttus;
        public char fwxsvstm;

        internal char fwxcmdnm;

        public int fwkaltkn;
        public int fwkkeyno;

        public short fwkskyln;

        internal string fwksdbrv;

        public byte[] fwkarg;
        internal byte[] fwkrksa;
        public byte[] fwkwksa;

        internal byte[] fwkkyifa;

        internal FWAvk(ILI zailiref, FMB1cm zafmb1ref)
            : base(zailiref, zafmb1ref)
        {
            fwkaltkn = ((IndexedFile)zafmb1ref).fk2altkn;

            short fwkklen = 0;
            // Takes the largest fk1reckl among descriptors 0 through fk2altkn; lengths 8, 12 and 5
            // give 12.
            for (int fwkkwrk1 = 1; fwkkwrk1 <= ((IndexedFile)zafmb1ref).fk2altkn + 1; fwkkwrk1++)
            {
                if (fwkklen < ((IndexedFile)zafmb1ref).fk1kyld[fwkkwrk1 - 1].fk1reckl)
                {
                    fwkklen = ((IndexedFile)zafmb1ref).fk1kyld[fwkkwrk1 - 1].fk1reckl;
                }
            }

            fwkarg = new byte[fwkklen];
            fwkrksa = new byte[((IndexedFile)zafmb1ref).fk1kyld[0].fk1reckl];
            fwkwksa = new byte[fwkklen];

            // With fk2skeyn 2 and fk2altkn 1, this is 2 * 3 + 1 + 1 = 8 bytes.
            fwkkyifa = new byte[((IndexedFile)zafmb1ref).fk2skeyn * 3 + ((IndexedFile)zafmb1ref).fk2altkn + 1];
        }

        internal const ushort CXCBCRP = 32768;
        internal const ushort CXVSCRP = (ushort)16384;

        public const ushort CXAOPNW = (ushort)8192;
        /// <summary>
        /// CXAOPNR and CXOPNR share bit 4096, as CXUNCIO and CXCREIO share 1024, so a bit test
        /// cannot tell either pair apart.
        /// </summary>
        internal const ushort CXAOPNR = (ushort)4096;
        internal const ushort CXOPNR = (ushort)4096;
        internal const ushort CXUNCIN = (ushort)2048;
        internal const ushort CXUNCIO = (ushort)1024;
        public const ushort CXCREIO = (ushort)1024;

        internal const ushort CXENDRQ = (ushort)512;
    }
}
