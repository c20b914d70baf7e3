using static Pelvitia.COBOL.Runtime.IO.RecordFile.IndexedFile;
namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    /// <summary>
    /// Per-file access control block. Fields prefixed axr hold the attribute section filled from
    /// the FMB1 block at construction, axc the file title section, a_ the file handle section; the
    /// constructor sets only part of the axr section and leaves every other field at its default.
    /// </summary>
    public sealed class ACBX
    {
        // title information entity blocks

        // AXRINF block
        public string axratrb; // file attribute
        public RPLX axrrplxa; // ptr to first RPL block in chain or NULL
        public byte axrfiinf;    // fm2fiinf from FMB1cm
        public byte axrfldcd;    // fm1fldcd from FMB1cm
        public byte axrorgcd;    // fm2fmcd from FMB1cm
        public FMB1cm axrfmba; // addr of matching FCBX FMB1 block
        /// <summary>
        /// May point back to another ACBX, so blocks can form a chain; code walking it should
        /// expect null at the end.
        /// </summary>
        public ACBX axrbacbx; // ptr to populated ACBX in master lib
        public int axrlrecl; // max record size or 0
        public uint axrmacrf; // macrf from FMB1cm
        public uint axrmacex;
        public fk1kyinf axrkyinf; // ptr to key info block
        public fk1skinf[] axrsklst; // ptr to list of key info blocks
        /// <summary>
        /// Counts the alternate keys in axrsklst; 0 means no alternate keys.
        /// </summary>
        public int axraltkn; // number of alternate keys, default 0
        public int axraskyn; // alternate key number
        public int axrminln; // minimum record length (variable len)
        // file title section	
            
        public string axcatrb;
        public byte axcorgcd;
        public byte axcflmod;
        public byte axcflag;        // Flag byte #1
        public byte axcacbxs;        // Flag byte #2
        public int axcrmern;
        public short axcpherr;
        public int axcerror;
        public int axcsarea;
        public string axcflnma; // the physical filename
        public int axcflnml; // the physical filename length
        /// <summary>
        /// Native handle kept as a raw integer; zero means no descriptor.
        /// </summary>
        public nint /* * fstream */ axcfldes; // file descriptor
        public int axcbufrl; // var length buffer
        /// <summary>
        /// Second control block linked from this one; null when there is none.
        /// </summary>
        public ACBX axcfacbx; // file access control block (follow-up)
        // file handle info section
        public byte a_flsys; // file system
        public byte a_sysvl; // major version
        public byte a_flinf; // see ZC_NOINFO
        public byte a_infst;
        public byte a_rectyp; // see ZCFIXL/VARL and ZCSTREAM
        public byte a_kydup; // see ZC_KYDUP/KYUNQ
        /// <summary>
        /// One-based, so a key starting at the first byte of the record has position 1, not 0.
        /// </summary>
        public short a_kyrkp; // key position (base 1)
        public short a_kylen; // key length
        public short a_kytyp; // numeric, alphabetic or alphanumeric_digits_first
        public int a_lrecl;
        public int a_recln; // record length in glbl attr area
        public int a_bufsz;
        public int a_endrba;
        public byte a_syscl; // system close flag
        public uint a_flhdll;
        public object a_sysflh; // ptr to GlobalConfig in file descriptor for restart
        //
        public const byte ZCFIDACN = 0x00; // non-disk
        public const byte ZCFIDDSK = 0x01; // disk
        internal const byte ZCFIDPRT = 0x02; // printer
        public const byte ZCFIDLIT = 0x03; // literal
        public const byte ZCFIDDAT = 0x04; // date-time
        // axcatrb constants
        // MCFIDATR =( ZCFIDACN | ZCFIDDSK | ZCFIDPRT | ZCFIDLIT | ZCFIDDAT )
        public const byte MCFIDATR = 0x0F;
        internal const byte MCFIDNAM = 0xF0;
        // macrf constants
        internal const uint ZCMACKEY = 0x80000000;
        internal const uint ZCMACADR = 0x40000000;
        internal const uint ZCMACSEQ = 0x10000000;
        internal const uint ZCMACSKP = 0x08000000;
        internal const uint ZCMACDIR = 0x04000000;
        public const uint ZCMACIN = 0x02000000;
        public const uint ZCMACOUT = 0x01000000;
        internal const uint ZCMACDDN = 0x00040000;
        internal const uint ZCMACDSN = 0x00020000;
        public const uint ZCMACRST = 0x00000008;
        internal const uint ZCMACNRS = 0x00000004;
        /// <summary>
        /// Mask of the input and output bits: 0x02000000 | 0x01000000 = 0x03000000. Both bits set
        /// means the file is opened for both input and output.
        /// </summary>
        public const uint MCMACOMD = 0x03000000;
        public const uint MCMACLOC = 0xE0000000;
        /// <summary>
        /// Same bit as ZCMACVAR. Variable length is set when the bit is on; fixed length, ZCMACFIX,
        /// is the bit being clear, so it cannot be tested with a nonzero AND.
        /// </summary>
        public const uint MCMACLEN = 0x00800000;
        public const uint ZCMACMAN = 0x80000000;
        public const uint ZCMACAUT = 0x40000000;
        public const uint ZCMACEXC = 0x20000000;
        public const uint ZCMACCRE = 0x08000000;
        public const uint ZCMACEXT = 0x04000000;
        public const uint ZCMACVAR = 0x00800000;
        /// <summary>
        /// Zero, so (macrf &amp; ZCMACFIX) is always 0; test that ZCMACVAR is clear instead.
        /// </summary>
        public const uint ZCMACFIX = 0x00000000;
        internal const uint ZCMACKCO = 0x00080000;
        internal const uint ZCMACKPP = 0x00040000;
        public const uint ZCMACLOC = 0x00008000;
        internal const uint ZCMACORV = 0x00004000;
        internal const uint ZCMACONR = 0x00002000;
        internal const uint ZCMACCNR = 0x00001000;
        public const uint ZCMACLSE = 0x00000800;
        internal const uint ZCMACCOU = 0x00000400;
        // status item selectors
        public const byte ZCSERROR = 0x01;
        public const byte ZCSENDRB = 0x02;
        public const byte ZCSRKP = 0x03;
        public const byte ZCSKEYLE = 0x04;
        public const byte ZCSLRECL = 0x05;
        public const byte ZCSKEYTY = 0x06;
        public const byte ZCSRECTY = 0x07;
        public const byte ZCSBUFSZ = 0x08;
        internal const byte ZCSDBE3P = 0x11;
        internal const byte ZCSRDB2P = 0x12;
        internal const byte ZCSDBE3F = 0x13;
        internal const byte ZCSFLNAM = 0x21;
        public const byte ZCTATRB = 0x81;
        public const byte ZCTSTAT = 0x82;
        // axcorgcd constants =( fm2fmcd from FMB1cm )
        public const byte ZCOESDS = 0x01;
        public const byte ZCORRDS = 0x02;
        public const byte ZCOKSDS = 0x03;
        internal const byte ZCODBE3 = 0x04;
        internal const byte ZCORDB2 = 0x05;
        /// <summary>
        /// Several organisations share the code 0x06 and cannot be told apart by axcorgcd alone.
        /// </summary>
        public const byte ZCOXISM = 0x06;
        internal const byte ZCOSFS = 0x06;
        internal const byte ZCOBTRV = 0x06;
        internal const byte ZCOEXFH = 0x06;
        internal const byte ZCOXLPP = 0x06;
        internal const byte ZCOALEF = 0x07;
        internal const byte ZCOFISM = 0x08;
        public const byte ZCORMFM = 0x09;
        public const byte ZCOTEXT = 0x11;
        public const byte ZCOBINA = 0x12;
        public const byte ZCOFIFO = 0x13;
        public const byte ZCOSPCL = 0x14;
        /// <summary>
        /// Standard stream codes sit above the range of disk organisations: 0x1A, 0x1B and 0x1C.
        /// </summary>
        public const byte ZCOSYSIN = 0x1A;  // 0x01 + 0x19
        public const byte ZCOSYSOT = 0x1B;
        public const byte ZCOSYSER = 0x1C;
        /// <summary>
        /// 0x63 + 0x0E = 0x71 and 0x63 + 0x0F = 0x72, as the hexadecimal sum.
        /// </summary>
        public const byte ZCOUNQ = 0x71;  // 0x63+0x0E
        public const byte ZCODUMMY = 0x72;  // 0x63+0x0F
        /// <summary>
        /// ZCOANY and ZCOREC are both zero, as are ZCOCREAT's neighbours in other groups; testing
        /// with AND against these always gives 0.
        /// </summary>
        public const byte ZCOANY = 0x00;
        public const byte ZCOREC = 0x00;
        public const byte ZCOSTRM = 0x10;
        internal const byte ZCOOTHR = 0x70;
        public const byte ZCOCREAT = 0x01;
        internal const byte ZCOREEL = 0x02;
        /// <summary>
        /// The upper-nibble mask; it overlaps ZCOSTRM (0x10) and ZCOOTHR (0x70).
        /// </summary>
        public const byte MCOFLORG = 0xF0;
        public const byte ZCOCHAR = 0x15;
        public const byte ZCOBLOC = 0x16;
        // axcflmod constants
        // flags for x$opinf function
        public const byte ZCXSNORM = 0x00;
        public const byte ZCXSERR = 0x80;
        public const byte ZCXSBYP = 0x40;
        public const byte ZCXSCREA = 0x10;
        public const byte ZCXSINIT = 0x20;
        internal const byte ZCXSATRB = 0x30;
        /// <summary>
        /// ZCXSOPEN and ZCXSDBUQ share bit 0x08; which meaning applies depends on context.
        /// </summary>
        public const byte ZCXSOPEN = 0x08;   // File is open
        internal const byte ZCXSDBUQ = 0x08;   // dbe3p unique
        internal const byte ZCXSDBEX = 0x04;   // ext if dbe3p
        public const byte ZCXSNREL = 0x02;
        public const byte ZCXSSTER = 0x01;
        // combinations
        public const byte MCXSOPST = (ZCXSERR | ZCXSBYP);
        /// <summary>
        /// 0x20 | 0x10 = 0x30, the same value as ZCXSATRB.
        /// </summary>
        public const byte MCXSST1 = (ZCXSINIT | ZCXSCREA);
        /// <summary>
        /// Key type codes. Character and decimal both use 0.
        /// </summary>
        internal const byte ZCSKYCHR = 0x00;
        internal const byte ZCSKYDEC = 0x00;
        internal const byte ZCSKYINT = 0x01;
        internal const byte ZCSKYLNG = 0x02;
        internal const byte ZCSKYDBL = 0x03;
        internal const byte ZCSKYFLA = 0x04;
        internal const byte ZCSKYPCK = 0x05;
        public const byte ZCSVRLEN = 0x01;
        public const byte ZCSFXLEN = 0x00;
        internal const byte ZCBUFSYS = 0x00;
        internal const byte ZCBUFODR = 0x80;
        internal const byte MCBUFREQ = 0xF0;
        internal const byte ZCFSNORM = 0x00;
        internal const byte ZCFSATRB = 0x80;
        internal const byte ZCFMNLOK = 0x00;
        public const byte ZCFMLOCK = 0x80;
        public const byte ZCFBSAM = 0x80;
        internal const byte ZCBTRCOV = 0x40;
        internal const byte ZCLFS = 0x20;     // LFS flag
        public const byte ZC_NOINF = 0;     // no title information entity
        public const byte ZC_FLINF = 1;     // file title info entity in use
        public const byte ZC_KYINF = 2;     // key title info entity in use
        public const byte ZC_FIXL = 0;     // fixed length records
        public const byte ZC_VARL = 1;     // variable length records
        public const byte ZC_KYDUP = 0x01;
        public const byte ZC_KYUNQ = 0x00;
        internal const byte ZC_STDIO = 0xFF; // default
        internal const byte ZC_SYSFL = 0xFE; // DSCPTLOC SYSIN/SYSOT/SYSERR
        internal const byte ZC_DISK = 0xFD; // default
        internal const byte ZC_DEV = 0xFC;
        internal const byte ZC_PRINT = 0xFB;
        internal const byte ZC_TAPE = 0xFA;

        public const byte ZC_OPEN = 0x01; // x#close,x#open flag
        public const byte ZC_CLOSE = 0x02;
        internal const byte ZC_CLOSER = 0x03;
        public const byte ZC_ULOCK = 0x08;
        public const byte ZC_CHARTYPE = 0x00;     // default

        // status values returned by x$opinf. VCE=Vision/COBOL Exceptional
        internal const short VCENOPEN = (unchecked((short)(0x7F00))); // error    2 BYTE
        internal const short VCEIOPEN = (unchecked((short)(0x7F80))); // 00 or 9D 2 BYTE
                                                    // file is bad
        public const ushort VCEDUPCL = 0x7F01; // error (duplicate clause)  
        public const ushort VCEEXCL = 0x7F02; // error (conflicting clause)
        public const ushort VCEINVFL = 0x7F03; // error (bad file name)
        public const ushort VCENOENT = 0x7F04; // 35    (file not found)
        public const ushort VCEACCNM = 0x7F05; // 35    (access denied)
        public const ushort VCEEXIST = 0x7F06; // 35    (file already exists)
        internal const ushort VCEOPTNL = 0x7F07; // ok    (file does not exist) optional
        public const ushort VCEINVRL = 0x7F08; // 30    (invalid record length)
        public const ushort VCERTYPE = 0x7F09; //       (invalid record type)
        /// <summary>
        /// The codes jump from 0x7F09 to 0x7F10, so they step through decimal-looking digits rather
        /// than counting in hexadecimal.
        /// </summary>
        public const ushort VCEKYUNQ = 0x7F10; // 30    (key is not unique)
        public const ushort VCEKYRKP = 0x7F11; // 30    (invalid record key position)
        public const ushort VCEKYLEN = 0x7F12; // 30    (invalid record key length)
        public const ushort VCEKYSGM = 0x7F13; // 30    (seg keys invalid for file type)
        public const ushort VCENOSUP = 0x7F15; // 30    (not supported by file system)
        public const ushort VCEINVBS = 0x7F16; // 30    (invalid block size)
        public const ushort VCECDSET = 0x7F17; //       (invalid DBA character set)
        public const ushort VCECOLSQ = 0x7F18; //       (invalid DBA collating seq)
        public const ushort VCEFLLOK = 0x7F19; //       (file is locked)
        public const ushort VCENSPAC = 0x7F20; // mem   (out of memory)
        public const ushort VCENOEXT = 0x7F21; // 07    (PRINTER cannot be extended)
        public const ushort VCEPRMER = 0x7F22; // 07    (param area overflow)
        public const ushort VCERONLY = 0x7F23; // 07    (cmd invalid for read-only file)
        public const ushort VCELKTBL = 0x7F24; // 07    (interlock table overflow)
        public const ushort VCEDLMTR = 0x7F25; // 07    (invalid imbedded delimiter)
        internal const ushort VCECNVER = 0x7F26; // 07    (file not in native encoding)
        public const ushort VCEABND = 0x7F27; // 93    (in use - may be shared file)
        public const ushort VCETOUT = 0x7F28; // 93    (RMS-specific, should never happen)
        public const ushort VCETHERR = 0x7F29; // 93    (thread control error)
        public const ushort VCEKYCOD = 0x7F30; //       (unknown key collating seq)
        public const ushort VCELOAD = 0x7F31; // internal error
        /// <summary>
        /// a_flnm holds up to ZCMAXFNL bytes plus one terminating nul byte, 1025 in all.
        /// </summary>
        public const int ZCMAXFNL = 1024; // max file name length
        public byte[] a_flnm = new byte[1025];         // file name + terminal nul
        public byte[] a_fhandl = new byte[256];

        public ACBX(FMB1cm zafmb1ref, uint zamacrf, uint zamacex)
        {
            // The low two bits of fm2flag1 are masked off, so 0x40 through 0x43 all map to ESDS.
            // Both 0x08 and 0x0C give TEXT. Any other value leaves axratrb null, and callers
            // comparing it must allow for that.
            switch (zafmb1ref.fm2flag1 & 0xFC)
            {
                case 0x40:
                    axratrb = "ESDS";
                    break;
                case 0x50:
                    axratrb = "RRDS";
                    break;
                case 0x60:
                    axratrb = "KSDS";
                    break;
                case 0x0C:
                    axratrb = "TEXT";
                    break;
                case 0x08:
                    axratrb = "TEXT";
                    break;
            }
            // Copied without checking; a value of 0 stands for no maximum record size.
            axrlrecl = zafmb1ref.fm2maxrl;
            axrfmba = zafmb1ref;
            axrmacrf = zamacrf;
            axrmacex = zamacex;
            axrfiinf = zafmb1ref.fm2fiinf;
            // The RPL chain and the master-library ACBX start empty and are attached later.
            axrrplxa = null;
            axrbacbx = null;
            axrminln = 0;
        }
    }
}
