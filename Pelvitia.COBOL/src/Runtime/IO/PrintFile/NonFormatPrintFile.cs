/*
 * Drives a COBOL print file that is routed, file by file, either to the line-sequential text file
 * of the base class or to a print driver object shared through the PCB. JMP5PCHK runs at the start
 * of each open. It reads environment settings and print-information entries, chooses the route and
 * records it in fs1libif, and close and write then take the same route. On the driver route, open
 * and close each run a before step that checks and blocks the file, then a driver call, then a
 * check of the driver's return code, then an after step for success or error. The OpenFileBlocked
 * and OpenOCFWAHasBeenAssigned bits of fm1opnst, together with whether fm1fwa is set, track
 * whether the file is mid-operation and whether it is open.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.PrintFile
{
    /// <summary>
    /// Sealed subclass of LineSequentialFile that overrides open, close, implicit close, write and
    /// the line-count members; the base implementations serve the text-file route.
    /// </summary>
    [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity")]
    [SuppressMessage("Maintainability", "CA1501:Avoid excessive inheritance")]
    public sealed class NonFormatPrintFile : LineSequentialFile
    {

        /// <summary>
        /// Return convention for this class's methods: LCTRUE (0) for success, LCFALSE (-1) for
        /// failure; results of FileCommon.JMP5IOER are compared against LCTRUE too.
        /// </summary>
        private const int LCTRUE = 0;
        private const int LCFALSE = -1;
        /// <summary>
        /// Driver return codes examined by yobsechk after yobswind; there ZCPR (0) stands for no
        /// error, and ZCUNSPOT is shared with the errtype values below.
        /// </summary>
        private const byte ZCLOAD = 4;
        private const byte ZCFNTTBL = 8;
        private const byte ZCDUPLFT = 96;
        private const byte ZCDDMISS = 97;
        private const byte ZCGETMAN = 98;
        private const byte ZCSYSTEM = 99;
        private const byte ZCSYSBUG = 100;

        /// <summary>
        /// Backend kinds returned by ychklwpr and kept in output_backend; ZCPR is also the result
        /// when no print-information entry decides.
        /// </summary>
        private const int ZCPR = 0;
        private const int ZCLW = 4;
        private const int ZCPGDI = 8;
        private const int ZCPTXT = 12;

        private const byte Fsp2DVPTXT = 0x80;   // fs1libif: output goes to a text file

        /// <summary>
        /// Values of errtype in JMP5PCHK; ZCDDMISS and ZCUNSPOT are used there as well.
        /// </summary>
        private const byte ZCNONERR = 0;
        private const byte ZCCNVERR = 2;
        private const byte ZCUNSPOT = 3;

        /// <summary>
        /// Passes the buffer, offset and code straight to LineSequentialFile; the class adds no
        /// fields of its own.
        /// </summary>
        public NonFormatPrintFile(byte[] fmb2, int fmb2offset, int code) : base(fmb2, fmb2offset, code)
        {
        }

        public override int JMP5OPEN(ILI zaili)
        {
            // Runs first because it sets fs1libif, which picks the route just below; it also
            // resets the status fields.
            JMP5PCHK(zaili);

            // If OpenCloseLibrary is set after the check, the open stops with LCFALSE before any
            // work area is allocated.
            if ((fm1sttu2 & FileStatus2.OpenCloseLibrary) != 0)
            {
                return LCFALSE;
            }

            // Text route: the base class opens a line-sequential file, and this method reports
            // LCTRUE whatever the base returns.
            if (fs1libif == Fsp2DVPTXT)
            {
                base.JMP5OPEN(zaili);
                return LCTRUE;
            }

            int retcode = LCTRUE;
            int libretcode = 0;

            // Return values of the before steps are discarded; the OpenCloseLibrary bit decides
            // whether to go on, so a rejected open skips allocation.
            _ = yobefmb(zaili);
            if ((fm1sttu2 & FileStatus2.OpenCloseLibrary) == 0)
            {
                _ = yobefwa(zaili);
            }
            PCB zb = zaili.ILIRCBA.RCBWPCBA;
            // The driver is called on every driver-route open; its return code is mapped to errors
            // only when no library error was raised earlier.
            libretcode = zb.PCBWGPRTOBJ.yobswind(zaili, this);

            if ((fm1sttu2 & FileStatus2.OpenCloseLibrary) == 0)
            {
                _ = yobsechk(zaili, libretcode);
            }

            // Success path when no open/close error was raised; otherwise the driver's yoaferr
            // produces the result.
            if ((fm1sttu2 & FileStatus2.OpenCloseError) == 0)
            {
                retcode = yoaffmb(zaili);
            }
            else
            {
                retcode = zb.PCBWGPRTOBJ.yoaferr(zaili, this);
                // On error, an allocated work area is released only when RecordLockError is also
                // set, and the blocked bit is cleared so a later open is not reported as blocked.
                if (fm1fwa != null && (fm1sttu2 & FileStatus2.RecordLockError) != 0)
                {
                    _ = FileCommon.IOcmfwa(zaili, this, PrintFileControl.ZCCFWA);
                    fm1fwa = null;
                    fm1opnst = (byte)(fm1opnst & ~FmOpenStatus.OpenFileBlocked);
                }
            }

            return retcode;
        }

        private int yobefmb(ILI zaili)
        {
            // Clears the status left by any earlier operation so that only this open's errors
            // show.
            fm1sttu1 = 0;
            fm1sttu2 = FileStatus2.NoAssociatedRetryCondition;
            fm1intfs = FileInterrupt.NoInterrupt;
            fm1insch = null;
            fm1excep = null;

            if ((fm1opnst & FmOpenStatus.OpenFileBlocked) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "BLOCKED OPEN");
                return LCFALSE;
            }

            // Already open: the mode requested now is saved in fm1omod2 and fm1omode is restored
            // from the mode in the existing work area, so the open file keeps its mode.
            if ((fm1opnst & FmOpenStatus.OpenOCFWAHasBeenAssigned) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "DUPLICATE OPEN");
                fm1omod2 = fm1omode;
                fm1omode = ((FWApsw)fm1fwa).fwaopnmd;
                return LCFALSE;
            }

            // Set by ycaffmb when bit 0x08 of fm1stprm[1] was on at the last close.
            if ((fm1opnst & FmOpenStatus.OpenLocked) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "LOCKED OPEN");
                return LCFALSE;
            }

            // Only Lprt is accepted; ycaffmb resets fm1omode to 0 on close, so each open needs the
            // mode set again.
            if (fm1omode != OpenMode.Lprt)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "PTXT OPEN MODE IS INVALID IN SXO");
                return (LCFALSE);
            }

            return LCTRUE;
        }

        /// <summary>
        /// Allocates the work area through IOcmfwa with ZCCLOD, then marks the file blocked until
        /// yoaffmb or the error path finishes.
        /// </summary>
        private int yobefwa(ILI zaili)
        {
            int retcode = FileCommon.IOcmfwa(zaili, this, PrintFileControl.ZCCLOD);
            // A negative code without OpenCloseError means no storage; with OpenCloseError, the
            // two thread-synchronisation codes get their own messages.
            if (retcode < LCTRUE && ((fm1sttu2 & FileStatus2.OpenCloseError) == 0))
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "NOSTORAGE FOR FWA");
                return LCFALSE;
            }

            if (retcode < LCTRUE && ((fm1sttu2 & FileStatus2.OpenCloseError) != 0))
            {
                switch (retcode)
                {
                    case PrintFileControl.ZCIWTER:
                        FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ERROR OPEN/CLOSE");
                        return (LCFALSE);
                    case PrintFileControl.ZCITERR:
                        FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC TIMEOUT OPEN/CLOSE");
                        return (LCFALSE);
                }
            }
            fm1opnst |= FmOpenStatus.OpenFileBlocked;

            return LCTRUE;
        }

        /// <summary>
        /// Maps the code returned by yobswind to an error message or status bits; it returns LCTRUE
        /// in every case, so callers read the outcome from fm1sttu1, fm1sttu2 and fm1insch.
        /// </summary>
        private int yobsechk(ILI zaili, int zaocrtn)
        {
            switch (zaocrtn)
            {
                case ZCLOAD:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "OPEN/CLOSE ERROR LOAD");
                    break;
                case ZCDDMISS:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "NO DD STATEMENT");
                    break;
                case ZCGETMAN:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "NOSTORAGE FOR PARAMETER AREA");
                    break;
                case ZCUNSPOT:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "SPECIFIED FUNCTION IS NOT SUPPORT");
                    break;
                // Duplicate font: builds message 365 with the font name from the work area and
                // abends.
                case ZCDUPLFT:
                    string @params = COBOLMessage.JMP1MESS(
                        zaili.ILIRCBA,
                        365,
                        0,
                        null,
                        [((FWApsw)fm1fwa).fwsfontn]);
                    Abend.JMP1ABND(zaili.ILIRCBA, 365, @params);
                    break;
                // System error: flags a hardware interrupt, library, open/close, record-lock and
                // fatal errors, and records fwsgdier in lowercase hex followed by fwsgdiap in
                // parentheses; for example, fwsgdier 26 starts the text with ERFLD=1a(.
                // RecordLockError makes JMP5OPEN release the work area.
                case ZCSYSTEM:
                    this.fm1intfs = FileInterrupt.HardwareError;
                    this.fm1sttu2 |= FileStatus2.OpenCloseLibrary;
                    this.fm1sttu2 |= FileStatus2.OpenCloseError;
                    this.fm1sttu2 |= FileStatus2.RecordLockError;
                    if (this.fm1intfs == FileInterrupt.NoInterrupt)
                    {
                        this.fm1sttu2 |= FileStatus2.OpenCloseOtherError;
                    }
                    this.fm1sttu1 |= FileStatus1.FileFatalError;
                    this.fm1insch = "ERFLD=" + ((FWApsw)fm1fwa).fwsgdier.ToString("x") + "(" + ((FWApsw)fm1fwa).fwsgdiap + ")";
                    break;
                // ZCPR (0) means the driver succeeded, so nothing is recorded.
                case ZCPR:
                    break;
                // Any other code sets the same flags as the system error, but with the fixed text
                // ERFLD=101, written before the flags.
                default:
                    this.fm1insch = "ERFLD=101";  // LW-SYSBUG
                    this.fm1intfs = FileInterrupt.HardwareError;
                    this.fm1sttu2 |= FileStatus2.OpenCloseLibrary;
                    this.fm1sttu2 |= FileStatus2.OpenCloseError;
                    this.fm1sttu2 |= FileStatus2.RecordLockError;
                    if (this.fm1intfs == FileInterrupt.NoInterrupt)
                    {
                        this.fm1sttu2 |= FileStatus2.OpenCloseOtherError;
                    }
                    this.fm1sttu1 |= FileStatus1.FileFatalError;
                    break;
            }

            return (LCTRUE);
        }

        /// <summary>
        /// Completes a successful open. An interrupt left by the driver goes through JMP5IOER and
        /// abends with 551 unless JMP5IOER returns LCTRUE; after that, the work area is marked
        /// open.
        /// </summary>
        private int yoaffmb(ILI zaili)
        {
            if ((fm1intfs != FileInterrupt.NoInterrupt))
            {
                if (FileCommon.JMP5IOER(zaili, FileException.AddressFailure, this) != LCTRUE)
                {
                    Abend.JMP1ABND(zaili.ILIRCBA, 551, null);
                }
            }
            (((FWApsw)(fm1fwa))).fwxsttus |= 0x8000;
            // From here writes are allowed (ywbelerr checks this bit), and a second open is
            // reported as a duplicate.
            fm1opnst |= FmOpenStatus.OpenOCFWAHasBeenAssigned;
            fm1fwa.fwacmdnm = 'O';
            // Unblocking comes last, so the file stays unusable until every open mark is in place.
            fm1opnst = (byte)(fm1opnst & ~FmOpenStatus.OpenFileBlocked);

            return LCTRUE;
        }

        public override int JMP5CLOS(ILI zaili)
        {
            // fs1libif still holds the route chosen at open, so a text-route file is closed by the
            // base class.
            if (fs1libif == Fsp2DVPTXT)
            {
                base.JMP5CLOS(zaili);
                return LCTRUE;
            }

            int libretcode = 0;
            int retcode = LCTRUE;

            // As in open, the before step's return value is ignored; the driver close and the code
            // check follow.
            ycbefmb(zaili);

            PCB zb = zaili.ILIRCBA.RCBWPCBA;
            libretcode = zb.PCBWGPRTOBJ.ycbswind(zaili, this);

            // The driver's code is mapped to errors only when no library error is already set.
            if ((fm1sttu2 & FileStatus2.OpenCloseLibrary) == 0)
            {
                zb.PCBWGPRTOBJ.ycbsechk(zaili, libretcode, this);
            }

            if ((fm1sttu2 & FileStatus2.OpenCloseError) == 0)
            {
                retcode = ycaffmb(zaili);
            }
            else
            {
                retcode = ycaferr(zaili);
            }

            return (retcode);
        }

        /// <summary>
        /// Checks that a close is possible and blocks the file; a missing work area means the file
        /// was never opened or is already closed. fm1excep is not cleared here, unlike at open and
        /// write.
        /// </summary>
        private int ycbefmb(ILI zaili)
        {
            fm1sttu1 = 0;
            fm1sttu2 = FileStatus2.NoAssociatedRetryCondition;
            fm1intfs = FileInterrupt.NoInterrupt;
            fm1insch = null;

            if ((fm1opnst & FmOpenStatus.OpenFileBlocked) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "BLOCKED CLOSE");
                return (LCFALSE);
            }

            if (fm1fwa == null)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "DUPLICATE CLOSE");
                return (LCFALSE);
            }
            fm1opnst |= FmOpenStatus.OpenFileBlocked;
            return (LCTRUE);
        }

        private int ycaffmb(ILI zaili)
        {

            // An interrupt left by the driver at close abends with 552.
            if (fm1intfs != FileInterrupt.NoInterrupt)
            {
                Abend.JMP1ABND(zaili.ILIRCBA, 552, null);
            }

            // Bit 0x08 of the second fm1stprm byte locks the file, so any later open fails in
            // yobefmb with LOCKED OPEN.
            if ((fm1stprm[1] & 0x08) != 0)
            {
                fm1opnst |= FmOpenStatus.OpenLocked;
            }

            ((FWApsw)(fm1fwa)).fwacmdnm = 'C';
            fm1opnst |= FmOpenStatus.OpenFileBlocked;
            // The work area is released while the blocked bit is set. Afterwards both open bits
            // are cleared and the mode is reset, returning the file to the not-opened state that
            // ywbelerr rejects as NOT-OPENED.
            _ = FileCommon.IOcmfwa(zaili, this, PrintFileControl.ZCCFWA);
            fm1fwa = null;
            fm1opnst = (byte)(fm1opnst & ~FmOpenStatus.OpenFileBlocked);
            fm1opnst = (byte)(fm1opnst & ~FmOpenStatus.OpenOCFWAHasBeenAssigned);
            fm1omode = 0;

            return (LCTRUE);
        }
        /// <summary>
        /// Error path of close: releases any work area and leaves the file blocked. With no work
        /// area, PCBBCFDC set and fm1insch holding NOT-OPENED, the close ends quietly with LCTRUE.
        /// </summary>
        private int ycaferr(ILI zaili)
        {

            if (fm1fwa != null)
            {
                // The blocked bit is not cleared afterwards, so a later open reports BLOCKED OPEN
                // and a write reports the file as unusable.
                fm1opnst |= FmOpenStatus.OpenFileBlocked;
                _ = FileCommon.IOcmfwa(zaili, this, PrintFileControl.ZCCFWA);
                fm1fwa = null;
            }
            else
            {
                if (zaili.ILILIAA.LIAPCBA.PCBBCFDC && fm1insch == "NOT-OPENED")
                {
                    return (LCTRUE);
                }
            }

            // Abends with 552 when JMP5IOER returns LCTRUE; otherwise the close returns LCFALSE.
            if (FileCommon.JMP5IOER(zaili, FileException.AddressFailure, this) == LCTRUE)
            {
                Abend.JMP1ABND(zaili.ILIRCBA, 552, null);
            }

            return (LCFALSE);
        }
        /// <summary>
        /// Implicit close: only a file that has a work area and is not blocked is closed; otherwise
        /// LCTRUE is returned with no action, so files left blocked by an error are skipped.
        /// </summary>
        public override int JMP5CLSI(ILI zaili)
        {
            int retcode = LCTRUE;
            if (fm1fwa != null && (fm1opnst & FmOpenStatus.OpenFileBlocked) == 0)
            {
                retcode = JMP5CLOS(zaili);
            }
            return retcode;
        }
        public override int JMP5WRIT(ILI zaili)
        {
            // The write follows the route chosen at open; on the text route the base class writes
            // the record and LCTRUE is returned.
            if (fs1libif == Fsp2DVPTXT)
            {
                base.JMP5WRIT(zaili);
                return LCTRUE;
            }

            fm1sttu1 = 0;
            fm1sttu2 = FileStatus2.NoAssociatedRetryCondition;
            fm1intfs = FileInterrupt.NoInterrupt;
            fm1insch = null;
            fm1excep = null;

            // A rejected write is passed to JMP5IOER, whose result is ignored; the write returns
            // LCFALSE.
            if (ywbelerr(zaili) != LCTRUE)
            {
                _ = FileCommon.JMP5IOER(zaili, FileException.AddressFailure, this);
                return (LCFALSE);
            }

            ((FWApsw)fm1fwa).fwxcmdnm = fm1fwa.fwacmdnm;
            // The previous command letter is kept in fwxcmdnm before being replaced with 'E'; the
            // driver's ywrotsqa result becomes the write's result.
            fm1fwa.fwacmdnm = 'E';

            return zaili.ILIRCBA.RCBWPCBA.PCBWGPRTOBJ.ywrotsqa(zaili, this);
        }

        /// <summary>
        /// Accepts a write only on an unblocked file opened in Lprt mode; fm1insch tells the two
        /// refusals apart, and NOT-OPENED is the value ycaferr tests for.
        /// </summary>
        private int ywbelerr(ILI zaili)
        {
            if ((fm1opnst & FmOpenStatus.OpenFileBlocked) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
                return (LCFALSE);
            }

            if ((fm1opnst & FmOpenStatus.OpenOCFWAHasBeenAssigned) != 0)
            {
                if (fm1omode != OpenMode.Lprt)
                {
                    FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR WRITE");
                    fm1insch = "OPEN-MODE ";
                    return (LCFALSE);
                }
            }
            else
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR WRITE");
                fm1insch = "NOT-OPENED";
                return (LCFALSE);
            }

            return (LCTRUE);
        }

        /// <summary>
        /// No-op on both routes; always returns 0, which is LCTRUE.
        /// </summary>
        public override int JMP5WEOP(ILI zaili)
        {
            return 0;
        }

        /// <summary>
        /// Computes fs1pgbdy - fs1lngct + fs1botmg + 1 in long arithmetic and narrows the result to
        /// int; for example, 60, 10 and 3 give 54.
        /// </summary>
        public override int JMP5LNG1(ILI zaili)
        {
            return (int)(fs1pgbdy - (long)fs1lngct + fs1botmg + 1);
        }

        /// <summary>
        /// Stores the four values into fs1pgbdy, fs1fotps, fs1topmg and fs1botmg in that order and
        /// restarts fs1lngct at 1, so JMP5LNG1 right after returns zatmp1 + zatmp4; for example, 60
        /// and 3 give 63.
        /// </summary>
        public override void JMP5LNG2(LIA zalia, int zatmp1, int zatmp2, int zatmp3, int zatmp4)
        {
            fs1pgbdy = zatmp1;
            fs1fotps = zatmp2;
            fs1topmg = zatmp3;
            fs1botmg = zatmp4;
            fs1lngct = 1;
        }

        /// <summary>
        /// Chooses the route and records it in fs1libif: Fsp2DVPTXT for the text route, 0 for the
        /// driver route. Errors are reported and passed to JMP5IOER, which may end in abend 551; on
        /// the driver route, the shared driver is loaded here if it is absent.
        /// </summary>
        private int JMP5PCHK(ILI zaili)
        {
            int anotallow = 0;
            byte errtype;
            string io_at;
            int output_backend = ZCPR;   // 0: PR / 4: LW / 8: GDI(Native)
            int cconnectkind;
            string lw_absout;
            string at_localfn = null;
            int localfnl = 0;

            // --------------------------------------------------------
            //  Read Environmental Variables
            // --------------------------------------------------------

            PCB zb = zaili.ILIRCBA.RCBWPCBA;

            fs1libif = 0;   //  Clear Library usage flag

            fm1sttu1 = 0;

            fm1sttu2 = FileStatus2.NoAssociatedRetryCondition;

            fm1intfs = FileInterrupt.NoInterrupt;

            fm1insch = null;
            fm1excep = null;

            // @CBR_STREAM equal to LW in any letter case makes LW the fallback kind for ychklwpr;
            // any other value, or none, gives PR.
            lw_absout = COBOLEnvironment.JMP1GENV(zaili.ILIRCBA.RCBWPCBA, "@CBR_STREAM", 0);

            if (lw_absout != null)
            {
                if (lw_absout.Length == 2)
                {
                    if ((lw_absout[0] == 'L' || lw_absout[0] == 'l') && (lw_absout[1] == 'W' || lw_absout[1] == 'w'))
                    {
                        cconnectkind = ZCLW;
                    }
                    else
                    {
                        cconnectkind = ZCPR;
                    }
                }
                else
                {
                    cconnectkind = ZCPR;
                }
            }
            else
            {
                cconnectkind = ZCPR;
            }

            errtype = ZCNONERR;

            // The file identifier is decoded only for types other than 1 and 2; a decode failure
            // is kept in fm1excep and reported later as a conversion error.
            if (fm2fiinf != FiscVPrinterType.PRTINFO_CONST /* 1 */
                && fm2fiinf != FiscVPrinterType.PRTINFOF_CONST) /* 2 */
            {
                try
                {
                    at_localfn = zaili.ILILIAA.LIAENCODING_X.GetString(fm1fileid.Block, fm1fileid.Offset, fm1fileid.Length);
                    localfnl = at_localfn.Length;
                }
                catch (Exception e)
                {

                    fm1excep = e;
                    errtype = ZCCNVERR;
                }
            }

            switch (fm2fiinf)
            {
                case FiscVPrinterType.None: // 0

                    // The decoded name is itself an environment variable whose value is the
                    // destination; if no such variable exists, the error is NO DD STATEMENT.
                    io_at = COBOLEnvironment.JMP1GENV(zaili.ILIRCBA.RCBWPCBA, at_localfn, 0);

                    if (io_at != null)
                    {
                        output_backend = ychklwpr(zaili.ILIRCBA, io_at, io_at.Length, cconnectkind);

                        // The driver route is taken when the print information yields a device
                        // (ZCPGDI), or, when it yields no decision (ZCPR), when the value starts
                        // with LPT1: to LPT9: or COM1: to COM9: (uppercase only) or with PRTNAME:
                        // in any case; everything else goes to a text file.
                        if (output_backend == ZCLW || output_backend == ZCPTXT)
                            fs1libif = Fsp2DVPTXT;
                        else if (output_backend == ZCPGDI)
                            fs1libif = 0;
                        else if (io_at.Length >= 5 && io_at[0] == 'L' && io_at[1] == 'P' && io_at[2] == 'T' && io_at[3] >= '1' && io_at[3] <= '9' && io_at[4] == ':' || io_at.Length >= 5 && io_at[0] == 'C' && io_at[1] == 'O' && io_at[2] == 'M' && io_at[3] >= '1' && io_at[3] <= '9' && io_at[4] == ':' || io_at.Length >= 8 && (io_at[0] == 'P' || io_at[0] == 'p') && (io_at[1] == 'R' || io_at[1] == 'r') && (io_at[2] == 'T' || io_at[2] == 't') && (io_at[3] == 'N' || io_at[3] == 'n') && (io_at[4] == 'A' || io_at[4] == 'a') && (io_at[5] == 'M' || io_at[5] == 'm') && (io_at[6] == 'E' || io_at[6] == 'e') && io_at[7] == ':')
                        {
                            fs1libif = 0;
                        }
                        else
                        {
                            fs1libif = Fsp2DVPTXT;
                        }
                    }
                    else
                    {
                        errtype = ZCDDMISS;
                    }

                    break;

                case FiscVPrinterType.PRTINFO_CONST: // 1
                case FiscVPrinterType.PRTINFOF_CONST: // 2

                    // Builds a string of the form ,,INF(name) so that ychklwpr extracts the
                    // @CBR_PrintInfoFile value; for example, prt.ini gives ,,INF(prt.ini). Without
                    // that variable the name is empty, and ychklwpr falls back to the @CBR_STREAM
                    // kind.
                    io_at = ",,INF(";
                    string gt_liaprtinf_afn = COBOLEnvironment.JMP1GENV(zaili.ILIRCBA.RCBWPCBA, "@CBR_PrintInfoFile", 0);
                    if (gt_liaprtinf_afn != null)
                    {
                        io_at += gt_liaprtinf_afn + ")";
                    }
                    else
                    {
                        io_at += ")";
                    }

                    output_backend = ychklwpr(zaili.ILIRCBA, io_at, io_at.Length, cconnectkind);

                    // Type 1 always takes the text route; type 2 takes the driver route unless the
                    // kind is LW, which is turned into an error just after the switch.
                    if (output_backend == ZCLW || fm2fiinf == FiscVPrinterType.PRTINFO_CONST)
                    {
                        fs1libif = Fsp2DVPTXT;
                    }
                    else
                    {
                        fs1libif = 0;
                    }
                    break;

                case FiscVPrinterType.TVFS: // 3
                    // at_localfn is null if its conversion failed, in which case errtype is
                    // ZCCNVERR. For TVFS and UserDefined the routing is then skipped so that error
                    // is reported. The lookup in the None case is still made with the null name.
                    if (at_localfn == null)
                        break;
                    // The decoded name is tested directly, with the same routing as type 0.
                    output_backend = ychklwpr(zaili.ILIRCBA, at_localfn, at_localfn.Length, cconnectkind);

                    if (output_backend == ZCLW || output_backend == ZCPTXT)
                        fs1libif = Fsp2DVPTXT;
                    else if (output_backend == ZCPGDI)
                        fs1libif = 0;
                    else if (at_localfn.Length >= 5 && at_localfn[0] == 'L' && at_localfn[1] == 'P' && at_localfn[2] == 'T' && at_localfn[3] >= '1' && at_localfn[3] <= '9' && at_localfn[4] == ':' || at_localfn.Length >= 5 && at_localfn[0] == 'C' && at_localfn[1] == 'O' && at_localfn[2] == 'M' && at_localfn[3] >= '1' && at_localfn[3] <= '9' && at_localfn[4] == ':' || at_localfn.Length >= 8 && (at_localfn[0] == 'P' || at_localfn[0] == 'p') && (at_localfn[1] == 'R' || at_localfn[1] == 'r') && (at_localfn[2] == 'T' || at_localfn[2] == 't') && (at_localfn[3] == 'N' || at_localfn[3] == 'n') && (at_localfn[4] == 'A' || at_localfn[4] == 'a') && (at_localfn[5] == 'M' || at_localfn[5] == 'm') && (at_localfn[6] == 'E' || at_localfn[6] == 'e') && at_localfn[7] == ':')
                    {
                        fs1libif = 0;
                    }
                    else
                    {
                        fs1libif = Fsp2DVPTXT;
                    }

                    break;

                case FiscVPrinterType.UserDefined: // 4
                    if (at_localfn == null)
                        break;
                    output_backend = ychklwpr(zaili.ILIRCBA, at_localfn, at_localfn.Length, cconnectkind);

                    if (output_backend == ZCLW || output_backend == ZCPTXT)
                        fs1libif = Fsp2DVPTXT;
                    else if (output_backend == ZCPGDI)
                        fs1libif = 0;
                    else if (at_localfn.Length >= 5 && at_localfn[0] == 'L' && at_localfn[1] == 'P' && at_localfn[2] == 'T' && at_localfn[3] >= '1' && at_localfn[3] <= '9' && at_localfn[4] == ':' || at_localfn.Length >= 5 && at_localfn[0] == 'C' && at_localfn[1] == 'O' && at_localfn[2] == 'M' && at_localfn[3] >= '1' && at_localfn[3] <= '9' && at_localfn[4] == ':' || at_localfn.Length >= 8 && (at_localfn[0] == 'P' || at_localfn[0] == 'p') && (at_localfn[1] == 'R' || at_localfn[1] == 'r') && (at_localfn[2] == 'T' || at_localfn[2] == 't') && (at_localfn[3] == 'N' || at_localfn[3] == 'n') && (at_localfn[4] == 'A' || at_localfn[4] == 'a') && (at_localfn[5] == 'M' || at_localfn[5] == 'm') && (at_localfn[6] == 'E' || at_localfn[6] == 'e') && at_localfn[7] == ':')
                    {
                        fs1libif = 0;
                    }
                    else
                    {
                        // Unlike types 0 and 3, the text route here needs a name with a non-blank
                        // character past index 0. The scan runs from the end, so an empty or
                        // all-blank name gives ZCDDMISS, while AB followed by a blank stops at
                        // index 1 and is routed to text.
                        anotallow = localfnl - 1;

                        for (; anotallow > 0; anotallow--)
                        {
                            if (at_localfn[anotallow] != ' ')
                                break;
                        }

                        if (anotallow > 0)
                            fs1libif = Fsp2DVPTXT;
                        else
                            errtype = ZCDDMISS;
                    }

                    break;
            }


            // LW output is not supported: it becomes an error and clears fs1libif, overriding the
            // text route chosen above.
            if (output_backend == ZCLW)
            {
                fs1libif = 0;
                errtype = ZCUNSPOT;
            }

            if (errtype != ZCNONERR)
            {
                switch (errtype)
                {
                    case ZCCNVERR:
                        FileCommon.IOerror(zaili.ILIRCBA, this, "CONVERT OPEN/CLOSE ERROR");
                        break;
                    case ZCUNSPOT:
                        FileCommon.IOerror(zaili.ILIRCBA, this, "SPECIFIED FUNCTION IS NOT SUPPORT");
                        break;
                    case ZCDDMISS:
                        FileCommon.IOerror(zaili.ILIRCBA, this, "NO DD STATEMENT");
                        break;
                }

                // These errors are reported without returning; if JMP5IOER returns LCTRUE the
                // program abends with 551, otherwise the check goes on.
                if (FileCommon.JMP5IOER(zaili, FileException.AddressFailure, this) == LCTRUE)
                {
                    Abend.JMP1ABND(zaili.ILIRCBA, 551, null);
                }
            }

            if (fs1libif == 0)
            {
                // The driver route cannot run when PCBBAZURE is set: message 171 naming PRINT is
                // built and the program abends.
                if (zb.PCBBAZURE)
                {
                    string mess = COBOLMessage.JMP1MESS(
                        zaili.ILIRCBA,
                        171,
                        0,
                        null,
                        ["PRINT"]);
                    Abend.JMP1ABND(zaili.ILIRCBA, 171, mess);
                    return 0;
                }

                // The driver is shared through the PCB and created once. It is checked without the
                // lock, then again under lock LKY0067, so that only one caller loads IO.GDIPrint
                // and creates the object; the unlock sits in finally, so a failed load does not
                // leave the lock held.
                if (zb.PCBWGPRTOBJ == null)
                {
                    StaticLock.JMP1SSYC(zb, StaticLock.SLKLOCK, StaticLock.LKY0067);
                    try
                    {
                        if (zb.PCBWGPRTOBJ == null)
                        {
                            GetAssembly.JMP1ASMLOAD(zaili.ILIRCBA, "IO.GDIPrint", out Assembly realasm);
                            zb.PCBWGPRTAHD = realasm;
                            GetAssembly.JMP1CREATEOBJ(zaili.ILIRCBA, realasm, "Pelvitia.COBOL.Runtime.IO.GDIPrint.NonFormat5PGDI", out object realobj);
                            zb.PCBWGPRTOBJ = (IComGDIPrintDriver)realobj;
                        }
                    }
                    finally
                    {
                        StaticLock.JMP1SSYC(zb, StaticLock.SLKUNLOCK, StaticLock.LKY0067);
                    }
                }
            }

            return LCTRUE;
        }


        /// <summary>
        /// Decides the backend for a destination string. A name given as ,,INF(name) selects
        /// entries read with JMP1GPPS under PrintInformation. STREAM set to LW or PR (any case)
        /// chooses the kind, and anything else falls back to zaoutknd; for PR, a PRTOUT entry
        /// decides between device (ZCPGDI) and text (ZCPTXT). Without such a name, the result is
        /// zaoutknd mapped to LW or PR.
        /// </summary>
        private int ychklwpr(RCB zarcb, string zaacnama, int zaacnaml, int zaoutknd)

        {
            int count;
            int rtn;
            string @params = null;

            for (count = 0; count < zaacnaml; count++)
            {
                // Reads count + 1, count + 2 and count + 3 only when they lie within the length,
                // so a value ending in a lone comma or in a partial INF( is not matched.
                // In the ",,INF(name)" string built by the caller, the section name is collected
                // here.
                if (zaacnama[count] == ',' && count + 1 < zaacnaml && zaacnama[count + 1] == ',')
                {
                    // Only the first ,, pair is examined; if no INF( follows it, the outer loop
                    // ends with no name.
                    count += 2;
                    for (; count < zaacnaml; count++)
                    {
                        if (count + 3 < zaacnaml && zaacnama[count] == 'I' && zaacnama[count + 1] == 'N'
                            && zaacnama[count + 2] == 'F' && zaacnama[count + 3] == '(')
                        {
                            count += 4;
                            while (count < zaacnaml)
                            {
                                if (zaacnama[count] == ')' || zaacnama[count] == ' ')
                                    break;
                                if (zaacnama[count] == '\0')
                                    break;
                                // Characters are appended one at a time, and the name stops at
                                // ')', a blank, a NUL or the end. So ,,INF(a b) yields a, and
                                // ,,INF() leaves @params null, the same as having no name.
                                @params += zaacnama[count];
                                count++;
                            }
                            break;
                        }
                    }
                    break;
                }
            }

            if (@params != null)
            {
                int geti;

                geti = 0;
                // The code treats the result as the length of the value found, with nothing found
                // when it is not positive.
                geti = COBOLEnvironment.JMP1GPPS(zarcb.RCBWPCBA, "PrintInformation", "STREAM", out string gt_pia, @params, 3);

                if (geti > 0)
                {
                    if (geti == 2)
                    {
                        if ((gt_pia[0] == 'L' || gt_pia[0] == 'l') && (gt_pia[1] == 'W' || gt_pia[1] == 'w'))
                        {
                            rtn = ZCLW;
                        }
                        else if ((geti == 2 && (gt_pia[0] == 'P' || gt_pia[0] == 'p') && (gt_pia[1] == 'R' || gt_pia[1] == 'r')))
                        {
                            rtn = ZCPR;
                        }
                        else
                        {
                            if (zaoutknd == ZCLW)
                                rtn = ZCLW;
                            else
                                rtn = ZCPR;
                        }
                    }
                    else
                    {
                        if (zaoutknd == ZCLW)
                            rtn = ZCLW;
                        else
                            rtn = ZCPR;
                    }
                }
                else if (zaoutknd == ZCLW)
                    rtn = ZCLW;
                else
                    rtn = ZCPR;

                // Only a PR result is refined by PRTOUT, and a missing PRTOUT leaves ZCPR so the
                // caller's own device test decides. A PRTOUT that is neither exactly five
                // characters of LPTn: or COMn: nor PRTNAME: followed by more gives ZCPTXT.
                if (rtn == ZCPR)
                {
                    geti = 0;
                    geti = COBOLEnvironment.JMP1GPPS(zarcb.RCBWPCBA, "PrintInformation", "PRTOUT", out string gt_pia3, @params, 3);
                    if (geti > 0)
                    {

                        if (geti == 5 && gt_pia3[0] == 'L' && gt_pia3[1] == 'P' && gt_pia3[2] == 'T' && gt_pia3[3] >= '1' && gt_pia3[3] <= '9' && gt_pia3[4] == ':' ||
                            geti == 5 && gt_pia3[0] == 'C' && gt_pia3[1] == 'O' && gt_pia3[2] == 'M' && gt_pia3[3] >= '1' && gt_pia3[3] <= '9' && gt_pia3[4] == ':' ||
                            geti >= 8 && (gt_pia3[0] == 'P' || gt_pia3[0] == 'p') && (gt_pia3[1] == 'R' || gt_pia3[1] == 'r') && (gt_pia3[2] == 'T' || gt_pia3[2] == 't') && (gt_pia3[3] == 'N' || gt_pia3[3] == 'n') && (gt_pia3[4] == 'A' || gt_pia3[4] == 'a') && (gt_pia3[5] == 'M' || gt_pia3[5] == 'm') && (gt_pia3[6] == 'E' || gt_pia3[6] == 'e') && gt_pia3[7] == ':')
                        {
                            rtn = ZCPGDI;
                        }
                        else
                        {
                            rtn = ZCPTXT;
                        }
                    }

                }
            }
            else if (zaoutknd == ZCLW)
                rtn = ZCLW;
            else
                rtn = ZCPR;

            return rtn;
        }




    }
}
