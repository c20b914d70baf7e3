/*
 * Carries the request state for one record I/O call. The constructor fills the access mode, record
 * area, maximum length and two option words from the file block. The remaining public fields hold
 * buffers, lengths, pointers and result codes for other code to set. The constants are flag bits,
 * command codes, masks and status values tested against those fields. Several share bit values
 * across groups, so each group must be checked only against its own field.
 */
using System;
using Pelvitia.COBOL.Runtime.IO.RecordFile;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    public sealed class RPLX
    {
        public string rxraccmd;
        public ACBX rxracbxa;

        public COBOLData rxrareaa;
        public int rxrareal;
        public byte rxrmodcb;
        public byte rxrfldcd;
        public byte rxrsyscl;
        public uint rxrarg;
        public int rxrrecle;
        public uint rxroptcd;
        public uint rxroptex;
        public short rxrkeyle;
        public IntPtr rxrrecad;

        public string rxcbufst;
        public byte rxcsyscl;
        public int rxcrecle;
        public uint rxcoptcd;
        public uint rxcoptex;
        public byte rxradvcd;
        public ushort rxradvno;
        public byte[] rxrkinfa;

        public int rxckinfl;
        public short rxckeyle;
        public int rxcrrn;
        public IntPtr rxcrecad;
        public int rxciortn;
        public int rxcsarea;
        public int rxcioprm;

        public byte rxcerstu;
        public int rxcrmern;

        public int r_ioerr;
        public int r_pherr;
        public IntPtr r_bufad;
        public int r_bufln;
        public int r_areasz;
        public int r_datcrp;
        internal int r_endctl;
        public IntPtr r_datend;
        public IntPtr r_datnex;

        public int r_datlen;
        public int r_fmhead;
        public byte[] r_bsambuf;
        public int r_buflen;
        /// <summary>
        /// Allocated as a fixed 40-byte buffer when the object is created, before the constructor
        /// body runs.
        /// </summary>
        public byte[] r_svmsgw = new byte[40];

        public bool rxcdirrd;
        public byte[] rxrarga;


        public RPLX(FMB1cm zafmb1ref, uint zaoptcd, uint zaoptex)
        {
            // Access modes 1, 2 and 3 map to SEQ, RAN and DYN; any other value leaves the empty
            // string. This local shadows the field until it is copied across below.
            string rxraccmd = "";

            byte fm2acmod = zafmb1ref.fm2acmod;
            switch (fm2acmod)
            {
                case 1:
                    rxraccmd = "SEQ";
                    break;
                case 2:
                    rxraccmd = "RAN";
                    break;
                case 3:
                    rxraccmd = "DYN";
                    break;
            }
            this.rxraccmd = rxraccmd;

            this.rxrareaa = zafmb1ref.fm1record;
            // Both lengths start at fm2maxrl, so an 80-byte maximum record gives 80 for each.
            this.rxrrecle = this.rxrareal = zafmb1ref.fm2maxrl;
            this.rxroptcd = zaoptcd;
            this.rxroptex = zaoptex;

            // These assignments only restate the C# default of zero.
            this.rxrarg = 0;
            this.rxrkeyle = 0;
            this.r_endctl = 0;

            this.r_buflen = 0;
        }

        /// <summary>
        /// Single bits of the first option word, from ZCOPTKEY at bit 31 down to ZCOPTLRD at bit
        /// 11.
        /// </summary>
        internal const uint ZCOPTKEY = (uint)2147483648;
        internal const uint ZCOPTADR = (uint)1073741824;
        public const uint ZCOPTSEQ = (uint)268435456;
        public const uint ZCOPTDIR = (uint)134217728;
        public const uint ZCOPTSKP = (uint)67108864;
        public const uint ZCOPTNUP = (uint)8388608;
        public const uint ZCOPTUPD = (uint)4194304;

        internal const uint ZCOPTNSP = (uint)2097152;
        public const uint ZCOPTKEQ = (uint)1048576;
        public const uint ZCOPTKGE = (uint)524288;
        public const uint ZCOPTFKS = (uint)262144;
        public const uint ZCOPTGEN = (uint)131072;
        internal const uint ZCOPTMVE = (uint)65536;
        public const uint ZCOPTLOC = (uint)32768;
        public const uint ZCOPTFWD = (uint)16384;
        public const uint ZCOPTBWD = (uint)8192;
        internal const uint ZCOPTARD = (uint)4096;
        internal const uint ZCOPTLRD = (uint)2048;


        /// <summary>
        /// These reuse bits from the group above: ZCOPTCUR and ZCOPTKEY are both 2147483648, and
        /// ZCOPTLCK equals ZCOPTKGE. They therefore need a separate word, and the constructor keeps
        /// zaoptcd and zaoptex apart in rxroptcd and rxroptex.
        /// </summary>
        public const uint ZCOPTCUR = (uint)2147483648;
        public const uint ZCOPTKGR = (uint)134217728;
        public const uint ZCOPTKLE = (uint)67108864;
        public const uint ZCOPTKLS = (uint)33554432;
        public const uint ZCOPTFRS = (uint)8388608;
        public const uint ZCOPTLCK = (uint)524288;
        public const uint ZCOPTNLK = (uint)262144;

        /// <summary>
        /// Small selector values 1 to 5 plus 17, not bit flags.
        /// </summary>
        public const byte ZCSFDBK = (byte)1;
        public const byte ZCSFTNCD = (byte)2;
        public const byte ZCSRECLE = (byte)3;
        public const byte ZCSRECNU = (byte)4;
        public const byte ZCSPPTR = (byte)5;
        public const byte ZCSRECAD = (byte)17;

        /// <summary>
        /// The high nibble picks the operation and the low nibble a variant: ZCIREWCU 49 masked
        /// with MC_REQST 240 gives 48, which is ZCIREWRI.
        /// </summary>
        public const byte ZCIREAD = (byte)16;
        public const byte ZCIWRITE = (byte)32;
        public const byte ZCIREWRI = (byte)48;
        public const byte ZCIDELET = (byte)64;
        public const byte ZCISTART = (byte)80;
        internal const byte ZCIWRTCU = (byte)33;
        public const byte ZCIREWCU = (byte)49;
        public const byte ZCIDELCU = (byte)65;
        internal const byte ZCIWRTRE = (byte)34;
        internal const byte ZCIREWRE = (byte)50;
        public const byte ZCIDELRE = (byte)66;
        internal const byte ZCIREASQ = (byte)19;
        internal const byte ZCIWRTSQ = (byte)35;

        public const byte ZCENOSPC = (byte)128;

        /// <summary>
        /// One bit each, from 128 down to 2; ZCMOPTCD shares 128 with ZCENOSPC.
        /// </summary>
        internal const byte ZCMOPTCD = (byte)128;
        public const byte ZCMRECL = (byte)64;
        public const byte ZCMKEYL = (byte)32;
        internal const byte ZCMACB = (byte)16;
        internal const byte ZCMAREA = (byte)8;
        internal const byte ZCMARG = (byte)4;
        public const byte ZCMADV = (byte)2;

        /// <summary>
        /// These values sit in the top two bits of a byte. MCADVREC 0xE0 keeps bits 7 to 5, so 192
        /// masked gives 192, which is ZCNULREC.
        /// </summary>
        internal const byte ZCLINREC = (byte)0;
        public const byte ZCNULREC = (byte)192;
        internal const byte ZCEDTREC = (byte)128;
        internal const byte ZCCTLREC = (byte)64;

        public const byte MCADVREC = (byte)0xe0;

        /// <summary>
        /// MCAFTBEF 16 isolates the bit that ZCADVBEF sets, and MCADVFUN 15 isolates the low
        /// nibble. A byte of 24 therefore yields ZCADVBEF and ZCADVPAG.
        /// </summary>
        internal const byte ZCADVAFT = (byte)0;
        public const byte ZCADVBEF = (byte)16;
        public const byte MCAFTBEF = (byte)16;
        public const byte ZCADVLIN = (byte)0;
        public const byte ZCADVPAG = (byte)8;
        public const byte ZCADVNON = (byte)15;
        internal const byte ZCADVCHA = (byte)3;
        internal const byte ZCADVSTA = (byte)2;
        internal const byte ZCADVPOK = (byte)1;
        public const byte MCADVFUN = (byte)15;

        /// <summary>
        /// Two-byte forms with the control value first and a zero byte second, here carriage return
        /// 13. Readonly fixes only the reference, so callers must not write into these shared
        /// arrays.
        /// </summary>
        public static readonly byte[] ZC_CTLCRU = new byte[] { 13, 0 };

        public static readonly byte[] ZC_CTLLFU = new byte[] { 10, 0 };

        internal static readonly byte[] ZC_SPACEU = new byte[] { 0, 48 };
        internal static readonly byte[] ZC_UCS2ASP = new byte[] { 32, 0 };

        /// <summary>
        /// Single-byte carriage return, line feed and form feed codes, matching the first byte of
        /// ZC_CTLCRU and ZC_CTLLFU.
        /// </summary>
        public const byte ZC_CTLCR = 13;
        public const byte ZC_CTLLF = 10;
        internal const byte ZC_CTLFF = 12;
        internal const byte ZC_NOCTL = (byte)0;
        public const byte ZC_POS = (byte)16;
        public const byte ZC_EOS = (byte)0;
        internal const byte ZC_NOEOS = (byte)1;
        public const byte ZC_READ = (byte)0;

        /// <summary>
        /// Keeps the high nibble of a command byte, as used with the ZCI codes.
        /// </summary>
        public const byte MC_REQST = 240;

        /// <summary>
        /// Status codes run from 32513 upward, with VCFKYRNG at 32767 and VCFCHGRL at 32766, the
        /// top of the signed 16-bit range. No two names share a value.
        /// </summary>
        public const ushort VCFEOD = (ushort)32513;
        public const ushort VCFDUPKY = (ushort)32514;
        public const ushort VCFKYSEQ = (ushort)32515;
        public const ushort VCFNOREC = (ushort)32516;
        public const ushort VCFEXCL = (ushort)32517;
        public const ushort VCFNOEXT = (ushort)32518;
        public const ushort VCFCHGKY = (ushort)32519;
        public const ushort VCFINVRL = (ushort)32520;
        internal const ushort VCFNOEOS = (ushort)32521;
        public const ushort VCFKYBAT = (ushort)32528;
        public const ushort VCFNPOST = (ushort)32529;
        public const ushort VCFLSQCH = (ushort)32530;
        public const ushort VCFTRNSL = (ushort)32531;
        public const ushort VCFRLOCK = (ushort)32532;
        public const ushort VCFPRMER = 32533;
        public const ushort VCFRONLY = 32534;
        public const ushort VCFPHYSI = (ushort)32535;
        public const ushort VCFRMAXL = (ushort)32536;
        public const ushort VCFABND = (ushort)32537;
        public const ushort VCFTOUT = (ushort)32544;
        public const ushort VCFTHERR = (ushort)32545;
        internal const ushort VCFKYRNG = (ushort)32767;
        public const ushort VCFCHGRL = (ushort)32766;
        public const ushort VCFUNSUP_START_EQUAL_WITH_REVERSED = (ushort)32546;
        public const ushort VCFUNSUP_DELETE_AFTER_START_WITH_REVERSED = (ushort)32547;
        public const ushort VCFUNSUP_START_GENERIC_KEY = (ushort)32549;
        public const ushort VCFTRUNC = (ushort)32550;
    }
}
