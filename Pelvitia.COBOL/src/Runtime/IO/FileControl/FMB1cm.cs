using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    /// <summary>
    /// File control block common to every file organization (FMB1). The compiled program builds
    /// one per file description with FileInitialize.JMP5FINT and then calls the JMP5* statement
    /// methods, which the organization classes override.
    /// <para>
    /// The block has two parts. The fm1* fields are the run-time state. The compiled program sets
    /// fm1omode before OPEN, fm1stprm before every statement, fm1crecl before WRITE and REWRITE,
    /// and fm1record, fm1fsdata, fm1fs2data, fm1uselist (and fm1fileid for a name given by a data
    /// item, fr1relkey of a relative file) once after JMP5FINT.
    /// The fm2* properties are read-only views over the file description the compiler writes
    /// (FMB2), which starts at fm1fmb2ofs in fm1fmb2ref.
    /// </para>
    /// <para>
    /// FMB2 layout. Offsets are from the start of the description; 16- and 32-bit values are in the
    /// byte order of BitConverter (little-endian). Every offset stored in the description is also
    /// counted from the start of the description.
    /// <code>
    /// +0  byte  fm2flag1  organization in bits 0xFC: 0x40 record sequential, 0x50 relative,
    ///                     0x60 indexed, 0x0C line sequential, 0x08 print file, 0x7C print file
    ///                     with FORMAT, 0x74 presentation file; bit 0x02 shared file
    /// +1  byte  fm2flag2  0x80 OPTIONAL (NF171C), 0x08 variable length record,
    ///                     0x04 record length of READ returned in fm1crecl (NF167T)
    /// +2  byte  fm2acmod  access mode: 1 sequential, 2 random, 3 dynamic (FC2SQN/FC2RND/FC2DYN)
    /// +3  byte  fm2flag4  relative: 0x40 RELATIVE KEY given (NF142C); print: 0x02 ADVANCING,
    ///                     0x01 LINAGE; presentation: 0x10, 0x20, 0x40 (see PSCA)
    /// +4  int16 offset of the second extension: relative key name record (+0 int32 offset of
    ///           the key's data name, +4 int32 its length, +8 4 attribute bytes) or the LINAGE
    ///           block of a print file (four 2-byte kinds, then four 16-byte entries from +8:
    ///           +0 int32 offset of the data name, +4 int32 its length, +8 4 attribute bytes,
    ///           +12 int32 literal value)
    /// +6  int16 fm2fm2xd  offset of the organization extension:
    ///           relative: key format, key byte length, key digit count (one byte each);
    ///           indexed: int16 alternate key count, int16 number of key segments of all
    ///                    keys, int32 offset of the key table (see IndexedFile);
    ///           line sequential: one flag byte (0x80 the record is national: blanks are the
    ///                            two-byte blank)
    /// +8  int32 fm2maxrl  maximum record length
    /// +12 int32 fm2minrl  minimum record length
    /// +16 int16 fm2flnma  offset of the file name (the FD name)
    /// +18 int16 offset of the ASSIGN name (0 when there is none)
    /// +20 int32 fm2flnml  length of the file name
    /// +24 int32 length of the ASSIGN name
    /// +28 byte  fm2fiinf  kind of ASSIGN name: 0 environment variable name, 1 literal (file
    ///                     name), 2 printer of a print file (no name), 3 and 4 dynamic
    /// +29 byte  fm2lkmod  lock mode: 0 automatic, 1 manual, 2 exclusive, 3 manual with
    ///                     multiple record locks
    /// </code>
    /// The constructor points fm1fileid at the ASSIGN name when the description holds one; for a
    /// name held in a data item the compiled program replaces fm1fileid with that item.
    /// </para>
    /// </summary>
    public abstract class FMB1cm
    {
        #region FMB1 constants

        /// <summary>
        /// fm1opnst bits: RCBBLOCK while an OPEN or CLOSE is in progress (the file is unusable
        /// when it stays set), RCBLOCK after CLOSE WITH LOCK, RCBOPND while the file is open.
        /// 0x10 is set while the per-file mutex is held (FileCommon.JMP5FSYC).
        /// </summary>
        public const byte RCBBLOCK = 0x08;
        public const byte RCBLOCK = 0x40;
        public const byte RCBOPND = 0x80;

        /// <summary>
        /// fm1omode values: 1 INPUT, 2 I-O, 3 OUTPUT, 4 EXTEND.
        /// </summary>
        public const byte OPMINPT = 1;
        public const byte OPMIO = 2;

        /// <summary>
        /// Function codes of FileCommon.IOcmfwa: allocate (ZCGFWA) and free (ZCFFWA) the work area.
        /// </summary>
        public const int CMFWARQ = FileCommon.ZCGFWA;
        public const int CMFWAFR = FileCommon.ZCFFWA;

        /// <summary>
        /// Function code passed to FileCommon.JMP5IOER for statement errors (ZCUSUALY).
        /// </summary>
        public const int STERMIN = 0x100;

        /// <summary>
        /// Statement codes in fm1stprm[0]: 1 OPEN, 2 CLOSE, 3 WRITE, 4 READ, 5 REWRITE, 6 START,
        /// 7 DELETE, 8 UNLOCK. RelativeFile names the READ statement STSTART (the READ that ends a
        /// sequential pass); IndexedFile tests the same condition with the literal 4.
        /// </summary>
        public const byte STWRITE = 3;
        public const byte STSTART = 4;

        /// <summary>
        /// fm2acmod values.
        /// </summary>
        public const byte FC2SQN = 1;
        public const byte FC2RND = 2;
        public const byte FC2DYN = 3;

        /// <summary>
        /// fm2flag2 bits: NF167T record length returned by READ, NF171C OPTIONAL file.
        /// fm2flag4 bit: NF142C RELATIVE KEY given.
        /// </summary>
        public const byte NF167T = 0x04;
        public const byte NF171C = 0x80;
        public const byte NF142C = 0x40;

        /// <summary>
        /// fm1stprm[1] bits of READ: SP2ASQRD together with SP2LOCKX is WITH LOCK, SP2LOCKX alone
        /// locks the record under manual lock mode, SP2STOK selects the keyed READ of a dynamic
        /// access file.
        /// </summary>
        public const byte SP2ASQRD = 0x02;
        public const byte SP2LOCKX = 0x04;
        public const byte SP2STOK = 0x08;

        /// <summary>
        /// fwasttus bits of the work area: AT END reached, no space left.
        /// </summary>
        public const byte FW_ATEND = 0x20;
        public const byte FW_NOSPAC = 0x40;

        /// <summary>
        /// fwxsttus bits of the work areas: the next record position is defined, the last I/O
        /// request left a valid position, the OPTIONAL file was not created at OPEN (the work
        /// areas' own CX* bits).
        /// </summary>
        public const ushort FW_NEXTREC = FWAvr.CXCBCRP;
        public const ushort FW_CALLIO = FWAvr.CXVSCRP;
        public const ushort FW_UNOPEN = FWAvr.CXUNCIN;

        /// <summary>
        /// Command letters kept in fwacmdnm: the last statement that completed ('E' while one is in
        /// progress).
        /// </summary>
        public const char FM1OPEN = 'O';
        public const char FM1CLOS = 'C';
        public const char FM1READ = 'R';
        public const char FM1WRIT = 'W';
        public const char FM1REWRT = 'U';
        public const char FM1DELET = 'D';
        public const char FM1START = 'S';

        /// <summary>
        /// fm1atflg by the function code given to the constructor (the index). The bits 0x08, 0x20
        /// and 0x80 link the work area into the run unit's chain (RCB), the bits 0x04, 0x10 and
        /// 0x40 into the process chain (PCB) under the static lock (FileCommon.IOcmfwa).
        /// 0 a program's file, 1 a file of a multithread program used by one thread, 2 a file
        /// shared by the threads (it gets its own mutex in JMP5FINT), 3 a shared file without its
        /// own mutex, 4 an EXTERNAL file of the run unit, 5 an EXTERNAL file of the process.
        /// </summary>
        private static readonly byte[] zlatflg = { 0x08, 0x20, 0x10, 0x04, 0x80, 0x40 };

        #endregion

        #region FMB1 state

        /// <summary>
        /// The compiler's file description and its start in that array.
        /// </summary>
        public byte[] fm1fmb2ref;
        public int fm1fmb2ofs;

        /// <summary>
        /// Status of the current statement. fm1sttu1: 0x01 error recorded by IOerror, 0x02 a USE
        /// procedure was chosen, 0x40 AT END or INVALID KEY condition, 0x80 error. fm1sttu2: 0x04
        /// skip the remaining steps, 0x08 free the work area, 0x20 close the file, 0x40 take the
        /// error tail (FileCommon.FC1SCND, FC1STCL, FC1STPS).
        /// </summary>
        public byte fm1sttu1;
        public int fm1sttu2;

        /// <summary>
        /// Status number (FileCommon C* constants, the row of the file status table), the key
        /// string shown in the message and the exception behind the error.
        /// </summary>
        public short fm1intfs;
        public string fm1insch;
        public Exception fm1excep;

        /// <summary>
        /// Work area of the open file; null while the file is closed.
        /// </summary>
        public FWAcom fm1fwa;

        /// <summary>
        /// Access method chosen by the suffix of the file name (FileCommon.ychkfnc): 0 the COBOL
        /// file system, 0x08 external file handler, 0x20 BTRV, 0x80 RDM.
        /// </summary>
        public byte fm1coflg;

        /// <summary>
        /// File name options (FileCommon.ychkkwd): 0x10 BSAM, 0x40 CONCAT, 0x80 MOD; fm1conct is
        /// the number of concatenated files (1 without CONCAT).
        /// </summary>
        public byte fm1flflg;
        public int fm1conct;

        /// <summary>
        /// Open mode of this OPEN (OPMINPT, OPMIO, 3 OUTPUT, 4 EXTEND), the mode asked for by a
        /// duplicate OPEN, and the open state bits (RCBBLOCK, RCBLOCK, RCBOPND).
        /// </summary>
        public byte fm1omode;
        public byte fm1omod2;
        public byte fm1opnst;

        /// <summary>
        /// Bit 0x01: the driver already stored the file status, so JMP5IOER leaves it once.
        /// </summary>
        public int fm1ioflg;

        /// <summary>
        /// Where the work area is linked (see zlatflg).
        /// </summary>
        public byte fm1atflg;

        /// <summary>
        /// Record length of the current WRITE or REWRITE, and of the record just read; the
        /// maximum record length until then, which OPEN checks against the LRECL of a file of
        /// fixed length records.
        /// </summary>
        public int fm1crecl;

        /// <summary>
        /// Statement parameters: [0] statement code, [1] option bits of the statement, [2] and [3]
        /// further operands (ADVANCING count, key of reference).
        /// </summary>
        public byte[] fm1stprm;

        /// <summary>
        /// Record area, FILE STATUS item, second status item and the ASSIGN name. A status item
        /// with a null Block is not given.
        /// </summary>
        public COBOLData fm1record;
        public COBOLData fm1fsdata;
        public COBOLData fm1fs2data;
        public COBOLData fm1fileid;

        /// <summary>
        /// USE procedure numbers (-1 none) for INPUT, I-O, OUTPUT, EXTEND (slot fm1omode - 1) and
        /// for the file itself; null when the program has none. JMP5IOER leaves the chosen one in
        /// fm1usenum.
        /// </summary>
        public int[] fm1uselist;
        public int fm1usenum;

        /// <summary>
        /// Per-file mutex of a file shared between threads (DynamicLock).
        /// </summary>
        public object fm1mutex;

        #endregion

        /// <summary>
        /// code is the function code of JMP5FINT (or the registry kind of FMBE); it decides
        /// fm1atflg.
        /// </summary>
        protected FMB1cm(byte[] fmb2, int fmb2offset, int code)
        {
            fm1fmb2ref = fmb2;
            fm1fmb2ofs = fmb2offset;
            if (code >= 0 && code < zlatflg.Length)
            {
                fm1atflg = zlatflg[code];
            }
            fm1conct = 1;
            fm1crecl = fm2maxrl;
            fm1stprm = new byte[4];
            fm1usenum = -1;
            // The ASSIGN name written in the description: an environment variable name, a literal
            // file name or the default of a dynamic name.
            int zwnmofs = BitConverter.ToInt16(fmb2, fmb2offset + 18);
            if (zwnmofs != 0)
            {
                fm1fileid = new COBOLData(fmb2, fmb2offset + zwnmofs,
                    BitConverter.ToInt32(fmb2, fmb2offset + 24));
            }
        }

        #region FMB2 views

        public byte fm2flag1
        {
            get { return fm1fmb2ref[fm1fmb2ofs]; }
        }

        public byte fm2flag2
        {
            get { return fm1fmb2ref[fm1fmb2ofs + 1]; }
        }

        public byte fm2acmod
        {
            get { return fm1fmb2ref[fm1fmb2ofs + 2]; }
        }

        public byte fm2flag4
        {
            get { return fm1fmb2ref[fm1fmb2ofs + 3]; }
        }

        public int fm2fm2xd
        {
            get { return BitConverter.ToInt16(fm1fmb2ref, fm1fmb2ofs + 6); }
        }

        public int fm2maxrl
        {
            get { return BitConverter.ToInt32(fm1fmb2ref, fm1fmb2ofs + 8); }
        }

        public int fm2minrl
        {
            get { return BitConverter.ToInt32(fm1fmb2ref, fm1fmb2ofs + 12); }
        }

        public int fm2flnma
        {
            get { return BitConverter.ToInt16(fm1fmb2ref, fm1fmb2ofs + 16); }
        }

        public int fm2flnml
        {
            get { return BitConverter.ToInt32(fm1fmb2ref, fm1fmb2ofs + 20); }
        }

        public byte fm2fiinf
        {
            get { return fm1fmb2ref[fm1fmb2ofs + 28]; }
        }

        public byte fm2lkmod
        {
            get { return fm1fmb2ref[fm1fmb2ofs + 29]; }
        }

        #endregion

        #region Statements

        /// <summary>
        /// The statements an organization does not override are not supported for it: they end
        /// with status 37 through the file's error handling.
        /// </summary>
        public virtual int JMP5OPEN(ILI zaili)
        {
            return ynotsupp(zaili);
        }

        public virtual int JMP5CLOS(ILI zaili)
        {
            return ynotsupp(zaili);
        }

        /// <summary>
        /// Implicit close at the end of the run unit; nothing to do unless overridden.
        /// </summary>
        public virtual int JMP5CLSI(ILI zaili)
        {
            return 0;
        }

        public virtual int JMP5READ(ILI zaili)
        {
            return ynotsupp(zaili);
        }

        public virtual int JMP5WRIT(ILI zaili)
        {
            return ynotsupp(zaili);
        }

        public virtual int JMP5RWRT(ILI zaili)
        {
            return ynotsupp(zaili);
        }

        public virtual int JMP5DELT(ILI zaili)
        {
            return ynotsupp(zaili);
        }

        public virtual int JMP5STRT(ILI zaili)
        {
            return ynotsupp(zaili);
        }

        public virtual int JMP5ULCK(ILI zaili)
        {
            return ynotsupp(zaili);
        }

        /// <summary>
        /// End of page, lines left on the page and page layout of a print file with LINAGE; a
        /// file without a page does nothing.
        /// </summary>
        public virtual int JMP5WEOP(ILI zaili)
        {
            return 0;
        }

        public virtual int JMP5LNG1(ILI zaili)
        {
            return 0;
        }

        public virtual void JMP5LNG2(LIA zalia, int zatmp1, int zatmp2, int zatmp3, int zatmp4)
        {
        }

        private int ynotsupp(ILI zaili)
        {
            fm1sttu1 = 0;
            fm1sttu2 = 0;
            fm1intfs = 0;
            fm1insch = null;
            fm1excep = null;
            FileCommon.IOerror(zaili.ILIRCBA, this, "SPECIFIED FUNCTION IS NOT SUPPORT AT I-O");
            FileCommon.JMP5IOER(zaili, STERMIN, this);
            return -1;
        }

        #endregion
    }
}
