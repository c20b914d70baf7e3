/*
 * Runs OPEN, CLOSE, UNLOCK, READ, WRITE and REWRITE for a record sequential file on top of FMB1cm,
 * whose fm1 and fm2 fields hold the file's state from one call to the next. Each public JMP5 entry
 * point clears the per-statement status fields and runs a precheck helper. It then calls a
 * RecordFileCommon routine, checks the return code and routes to a normal-end or abnormal-end
 * helper. FileCommon.IOerror reports each condition and FileCommon.JMP5IOER runs USE processing.
 * OPEN acquires an FWA, builds one ACBX and RPLX per concatenated data set and chains them, so
 * READ can move to the next data set when one runs out. The FWA lives from a successful OPEN until
 * CLOSE releases it, and READ, WRITE and REWRITE need bit 128 of fm1opnst, which yoaffmb sets and
 * ycaffmb clears.
 */
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime;

namespace Pelvitia.COBOL.Runtime.IO.RecordFile;
/// <summary>
/// Private helpers return LCTRUE or LCFALSE, and each public entry point returns whatever its last
/// helper or I/O routine returned.
/// </summary>
public sealed class RecordSequentialFile : FMB1cm
{
    /// <summary>
    /// Success code for every helper; callers test the result with "!= 0", so any nonzero value
    /// counts as failure.
    /// </summary>
    private const int LCTRUE = 0;
    /// <summary>
    /// Failure code; yioerr, yoaferr and ycaferr (except its NOT-OPENED case) return it on every
    /// path.
    /// </summary>
    private const int LCFALSE = -1;

    /// <summary>
    /// Hands the byte buffer, offset and code straight to the FMB1cm constructor; this class adds
    /// no fields of its own.
    /// </summary>
    public RecordSequentialFile(byte[] fmb2, int fmb2offset, int code) : base(fmb2, fmb2offset, code)
    {
    }

    /// <summary>
    /// Runs the OPEN steps in a fixed order after JMP5FSID and yobefmb. Acquiring the FWA, building
    /// the ACBX and RPLX, the IOopen call and the result check each run only while bit 4 of
    /// fm1sttu2 is clear. The bit is tested again before every step, so a step that sets it stops
    /// all later ones. The helpers' return values are not used here; bit 64 of fm1sttu2 alone picks
    /// the normal or abnormal end. The result is 0 from yoaffmb or -1 from yoaferr.
    /// </summary>
    public override int JMP5OPEN(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | JMP5OPEN
        // |  
        // | - yobefmb : Pre processing of OPEN statement
        // | - yobefwa : Acquire FWA area
        // | - yobeblkx: Generating ACBX and RPLX
        // | - yobsechk: Post processing of OPEN statement
        // | - yoaffmb : OPEN statement Normal end
        // | - yoaferr : OPEN statement Abnormal end
        // \--------------------------------------------------------------

        // File Information  
        FileCommon.JMP5FSID(zaili, this);

        // Pre processing
        yobefmb(zaili);

        // File Open Processing
        if ((fm1sttu2 & 4) == 0)
        {
            // The FWA must exist before yobeblkx, which fills fm1fwa.fwaacbx and chains its
            // entries.
            yobefwa(zaili);                     // Acquire FWA
        }

        if ((fm1sttu2 & 4) == 0)
        {
            yobeblkx(zaili);                    // Generate ACBX and RPLX
        }

        // Stays 0 when IOopen is skipped, so yobsechk never sees a value left from another call.
        int zmretc = 0;
        if ((fm1sttu2 & 4) == 0)
        {
            // Use ACB information to OPEN files
            zmretc = RecordFileCommon.IOopen(zaili.ILIRCBA, (FMB1cm)this);
        }

        // yobsechk gets the raw IOopen result; a nonzero value makes it read the error code of
        // each ACBX.
        if ((fm1sttu2 & 4) == 0)
        {
            yobsechk(zaili, zmretc);            // Processing results check
        }

        int zocall;
        // No code in this class sets bit 64 of fm1sttu2; it is only read here to choose the
        // ending.
        if ((fm1sttu2 & 64) == 0)
        {                                       // File OPEN statement successful
            zocall = yoaffmb(zaili);            // Successful file OPEN statement setting
        }
        else
        {                                       // File OPEN statement unsuccessful
            zocall = yoaferr(zaili);            // Unsuccessful file OPEN statement setting
        }

        return zocall;
    }

    /// <summary>
    /// Clears the five per-statement fields so no result from an earlier statement carries over. It
    /// then refuses the OPEN when fm1opnst bit 8 is set (an OPEN or CLOSE is under way), when bit
    /// 128 is set (already open) or when bit 64 is set (set by ycaffmb when fm1stprm[1] bit 8 was
    /// on). It also refuses modes 3 and 4 when fm1flflg bit 64 is set.
    /// </summary>
    private int yobefmb(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | yobefmb
        // |  
        // | Function: Pre processing of OPEN statement
        // \--------------------------------------------------------------

        fm1sttu1 = 0;
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;

        // FMB Bit Checking
        if ((fm1opnst & 8) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "BLOCKED OPEN");
            return LCFALSE;
        }

        if ((fm1opnst & 128) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "DUPLICATE OPEN");
            // The requested mode is kept in fm1omod2, and fm1omode takes fm1fwa.fwaopnmd back from
            // the FWA of the file already open.
            fm1omod2 = fm1omode;
            fm1omode = fm1fwa.fwaopnmd;
            return LCFALSE;
        }

        if ((fm1opnst & 64) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "LOCKED OPEN");
            return LCFALSE;
        }

        // Organization Check
        if ((fm1flflg & 64) != 0)
        {
            // fm1flflg bit 64 is the same flag that makes yobeblkx build one ACBX per fm1conct
            // entry; with it, only modes other than 3 and 4 may open.
            if (fm1omode is 3 or 4)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "SPECIFIED FUNCTION IS NOT SUPPORT");

                // Clears bit 8 of fm1sttu2, the bit yoaferr tests before releasing the FWA; no FWA
                // has been acquired at this point.
                fm1sttu2 = (byte)(fm1sttu2 & ~8);
                return LCFALSE;                            // open error
            }
        }

        return LCTRUE;
    }

    /// <summary>
    /// IOcmfwa with 4 acquires the FWA, and the close paths call it with 8 to release it. When the
    /// result is negative and fm1sttu2 bit 64 is clear, the failure is reported as lack of storage.
    /// When bit 64 is set, -2 and -1 are reported as thread sync error and timeout, and any other
    /// negative value falls through to the success path.
    /// </summary>
    private int yobefwa(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | yobefwa
        // |  
        // | Function: Acquire FWA area
        // \--------------------------------------------------------------

        // FWA generated with the cm routine
        int zmretc = FileCommon.IOcmfwa(zaili, this, 4);

        if (zmretc < 0 && (fm1sttu2 & 64) == 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "NOSTORAGE FOR FWA");
            return LCFALSE;
        }
        else if (zmretc < 0 && (fm1sttu2 & 64) != 0)
        {
            switch (zmretc)
            {
                case -2:
                    FileCommon.IOerror(zaili.ILIRCBA, this,
                        "THREAD_SYNC ERROR OPEN/CLOSE");
                    return LCFALSE;
                case -1:
                    FileCommon.IOerror(zaili.ILIRCBA, this,
                        "THREAD_SYNC TIMEOUT OPEN/CLOSE");
                    return LCFALSE;
                default:
                    break;
            }
        }

        // FMB Configuration
        fm1opnst |= 8;

        // fm1opnst bit 8, set just above, marks the OPEN as under way. While it is set, other
        // statements are refused as blocked or unusable. yoaffmb clears it on success, and yoaferr
        // clears it only when it releases the FWA.
        return LCTRUE;
    }

    /// <summary>
    /// Picks three option words from fm1omode, then ORs extra bits into the second one from
    /// fm2flag2, fm2lkmod, fm1stprm[1] and fm1flflg. The words go unchanged to IOgenacbx (first and
    /// second) and IOgenrplx (third), and their bit meanings are not spelled out here.
    /// </summary>
    private int yobeblkx(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | yobeblkx
        // |  
        // | Generating ACBX and RPLX
        // \--------------------------------------------------------------

        // Determine ACBX and RPLX options
        uint zmfopta, zmsopta, zmfoptr;
        // Mode 4 and any other value share the default branch, which is the only one whose second
        // option word does not start at 0.
        switch (fm1omode)
        {
            case 1:
                zmfopta = 1375993860u;
                zmsopta = 0u;
                zmfoptr = 1351962624u;
                break;
            case 2:
                zmfopta = 1392771076u;
                zmsopta = 0u;
                zmfoptr = 1347768320u;
                break;
            case 3:
                zmfopta = 1359216648u;
                zmsopta = 0u;
                zmfoptr = 1350651904u;
                break;
            default:
                zmfopta = 1359216644u;
                zmsopta = 67108864u;
                zmfoptr = 1350651904u;
                break;
        }
        // fm2flag2 bit 8 is the flag under which yobsechk expects the RECTYPE it checks and
        // accepts any LRECL of at least fm2maxrl instead of exactly fm1crecl.
        if ((fm2flag2 & 8) != 0)
        {
            zmsopta |= 8388608u;
        }
        // Mode 3 always gets this bit; modes 2 and 4 get it only with fm2flag2 bit 128, the flag
        // that also lets a missing file open in mode 1.
        if (fm1omode == 3 || ((fm2flag2 & 128) != 0 &&
            (fm1omode is 2 or 4)))
        {
            zmsopta |= 134217728u;
        }
        // fm2lkmod values 1 and 2 each add their own bit; any other value adds none.
        switch (fm2lkmod)
        {
            case 1:
                zmsopta |= 1073741824u;
                break;
            case 2:
                zmsopta |= 536870912u;
                break;
            default:
                break;
        }
        if ((fm1stprm[1] & 4) != 0)
        {
            zmsopta |= 32768u;
        }
        // Mode 3 with fm1flflg bit 128 adds 67108864, the same bit the default branch starts with.
        if (fm1omode == 3 && (fm1flflg & 128) != 0)
        {
            zmsopta |= 67108864u;
        }

        // Generate ACBX and RPLX
        int zmpret;
        int zmintx;
        // With concatenation, each pass builds the ACBX and then the RPLX at index zmintx - 1, so
        // fm1conct 3 fills indices 0, 1 and 2. The first failure returns at once and leaves the
        // higher indices unbuilt.
        if ((fm1flflg & 64) != 0)
        {
            for (zmintx = 1; zmintx <= fm1conct; zmintx++)
            {
                zmpret =
                    RecordFileCommon.IOgenacbx(zaili.ILIRCBA, this,
                        zmfopta, zmsopta, zmintx - 1);
                // A negative value means no storage; 32561 and 32533 are reported as a load error
                // and an unsupported function, and any other value is taken as success.
                if (zmpret < 0)
                {
                    FileCommon.IOerror(zaili.ILIRCBA, this,
                        "NOSTORAGE FOR PARAMETER AREA");
                    return LCFALSE;
                }
                else if (zmpret == 32561)
                {
                    FileCommon.IOerror(zaili.ILIRCBA, this,
                        "OPEN/CLOSE ERROR LOAD");
                    return LCFALSE;
                }
                else if (zmpret == 32533)
                {
                    FileCommon.IOerror(zaili.ILIRCBA, this,
                        "SPECIFIED FUNCTION IS NOT SUPPORT");
                    return LCFALSE;
                }

                // The RPLX gets only the third option word and 0 as its second; only a negative
                // result is checked.
                zmpret =
                    RecordFileCommon.IOgenrplx(zaili.ILIRCBA, this,
                        zmfoptr, 0, zmintx - 1);
                if (zmpret < 0)
                {
                    FileCommon.IOerror(zaili.ILIRCBA, this,
                        "NOSTORAGE FOR PARAMETER AREA");
                    return LCFALSE;
                }
            }
        }
        else
        {
            // Without concatenation, only index 0 is built.
            zmpret =
                RecordFileCommon.IOgenacbx(zaili.ILIRCBA, this,
                    zmfopta, zmsopta, 0);
            if (zmpret < 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "NOSTORAGE FOR PARAMETER AREA");
                return LCFALSE;
            }
            else if (zmpret == 32561)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "OPEN/CLOSE ERROR LOAD");
                return LCFALSE;
            }
            else if (zmpret == 32533)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "SPECIFIED FUNCTION IS NOT SUPPORT");
                return LCFALSE;
            }

            zmpret =
                RecordFileCommon.IOgenrplx(zaili.ILIRCBA, this,
                    zmfoptr, 0, 0);
            if (zmpret < 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "NOSTORAGE FOR PARAMETER AREA");
                return LCFALSE;
            }
        }

        // ACBX coupling
        for (zmintx = 1; zmintx <= fm1conct; zmintx++)
        {
            // Links each ACBX to the next one, and the last to null. For fm1conct 3 this gives [0]
            // to [1], [1] to [2] and [2] to null. yrdinsq follows this link when a data set
            // reaches its end.
            if (zmintx == fm1conct)
            {
                fm1fwa.fwaacbx[zmintx - 1].axcfacbx = null;
            }
            else
            {
                fm1fwa.fwaacbx[zmintx - 1].axcfacbx =
                    fm1fwa.fwaacbx[zmintx];
            }
        }

        // The JMP5FINF result is stored but never examined, so the method reports success once
        // generation has passed.
        zmpret = FileCommon.JMP5FINF(zaili, this);

        return LCTRUE;
    }

    /// <summary>
    /// Walks indices 0 to fm1conct - 1. When the open returned nonzero, it reads each ACBX "ERROR"
    /// code and maps it to an IOerror message; several codes also set fm1sttu2 bit 8 so yoaferr
    /// will release the FWA. While fm1sttu2 bit 4 stays clear, it then checks RECTYPE, LRECL and
    /// ESDS and reports optional file creation. The first failed check returns LCFALSE, and later
    /// indices go unchecked.
    /// </summary>
    private int yobsechk(ILI zaili, int zaocrtn)
    {
        // /- ------------------------------------------------------------
        // | yobsechk
        // |  
        // | Function: Post processing of OPEN statement
        // | - Processing the file opening error
        // | - Processing normal file open 
        // \--------------------------------------------------------------

        // Return Code Assessment for File CALL
        int zmintx;
        int zmretc;
        for (zmintx = 0; zmintx <= fm1conct - 1; zmintx++)
        {
            // zaocrtn does not change inside the loop, so a failed open queries the error code of
            // every index.
            if (zaocrtn != 0)
            {
                // Check macro results
                zmretc = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this,
                    "ERROR", zmintx);
                switch (zmretc)
                {
                    case 0:
                        break;          // OK
                    case 32515:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "UNMATCH FILE ACCESS METHOD");
                        break;
                    case 32516:
                        // A missing file (32516) is tolerated only for mode 1 with fm2flag2 bit
                        // 128. fwxsttus bit 2048 is then set, which later sends READ to yrdinunc,
                        // makes CLOSE report UNOPENED CLOSE PROCESS and makes UNLOCK report FILE
                        // NOT EXISTED.
                        if (fm1omode == 1 && (fm2flag2 & 128) != 0)
                        {
                            // Setting optional file not available at open
                            FileCommon.IOerror(zaili.ILIRCBA, this,
                                "UNCREATED FILE INPUT OPEN");
                            ((FWAve)fm1fwa).fwxsttus |= 2048;
                        }
                        else
                        {
                            FileCommon.IOerror(zaili.ILIRCBA, this,
                                "FILE NOT EXISTED");
                        }
                        break;
                    case 32517:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "NO DD STATEMENT");
                        break;
                    case 32521:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "INVALID RECORD MODE");
                        break;
                    case 32520:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "INVALID LRECL");
                        break;
                    case 32546:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "PERMANENT ERROR AT OPEN/CLOSE");
                        break;
                    case 32533:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "SPECIFIED FUNCTION IS NOT SUPPORT");
                        break;
                    case 32534:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "INVALID BLOCK LENGTH");
                        break;
                    case 32535:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "INVALID CODESET");
                        break;
                    case 32536:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "INVALID COLLATING SEQUENTIAL");
                        break;
                    case 32537:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "FILE IS LOCKED BY ANOTHER USER");
                        break;
                    case 32544:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "NO SPACE FOR OPEN FILE");
                        break;
                    case 32549:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "INVALID DELIMITER");
                        break;
                    case 32547:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "INVALID OPEN/CLOSE FOR READ ONLY FILE");
                        break;
                    case 32548:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "LOCK TABLE IS FULL");
                        break;
                    case 32550:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "CONVERT OPEN/CLOSE ERROR");
                        break;
                    case 32551:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "THREAD_SYNC ABANDONED OPEN/CLOSE");
                        // This code and 32552, 32553, 32514 and 32561 set fm1sttu2 bit 8, so
                        // yoaferr releases the FWA on them; the other codes leave that bit alone.
                        fm1sttu2 |= 8;
                        break;
                    case 32552:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "THREAD_SYNC TIMEOUT OPEN/CLOSE");
                        fm1sttu2 |= 8;
                        break;
                    case 32553:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "THREAD_SYNC ERROR OPEN/CLOSE");
                        fm1sttu2 |= 8;
                        break;
                    case 32514:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "EXCLUSIVE ERROR OPEN");
                        fm1sttu2 |= 8;
                        break;
                    case 32561:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "OPEN/CLOSE ERROR LOAD");
                        fm1sttu2 |= 8;
                        break;
                    default:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "UNKNOWN OPEN ERROR");
                        break;
                }
            }

            // Tested per index after the error mapping, so a condition raised for one index can
            // stop the checks for it and for every later index.
            if ((fm1sttu2 & 4) == 0)
            {
                // Check the RECFM
                zmretc = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "RECTYPE", zmintx);
                // A RECTYPE of 0 with fm2flag2 bit 8 set, or of 1 with it clear, is a mismatch.
                // For example, RECTYPE 1 with bit 8 set passes, and so does any other value.
                if ((zmretc == 0 && (fm2flag2 & 8) != 0) ||
                    (zmretc == 1 && (fm2flag2 & 8) == 0))
                {
                    FileCommon.IOerror(zaili.ILIRCBA, this,
                        "INVALID RECORD MODE");
                    return LCFALSE;
                }

                // Check LRECL
                zmretc = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "LRECL", zmintx);
                // With fm2flag2 bit 8 clear, LRECL must equal fm1crecl exactly; with it set, LRECL
                // must be at least fm2maxrl. With fm2maxrl 80, an LRECL of 100 passes and 60
                // fails.
                if ((fm2flag2 & 8) == 0)
                {
                    if (zmretc != fm1crecl)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "INVALID LRECL");
                        return LCFALSE;
                    }
                }
                else
                {
                    if (zmretc < fm2maxrl)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "INVALID LRECL");
                        return LCFALSE;
                    }
                }

                // Check whether the data set is ESDS
                zmretc = RecordFileCommon.IOtestcb(zaili.ILIRCBA, this, "ESDS", zmintx);
                // IOtestcb returns 0 when the data set qualifies; any other value refuses the
                // OPEN.
                if (zmretc != 0)
                {
                    FileCommon.IOerror(zaili.ILIRCBA, this,
                        "DATASET IS NOT ESDS");
                    return LCFALSE;
                }

                // Report optional file creation
                if ((fm2flag2 & 128) != 0)
                {
                    // For modes 2 and 4 with fm2flag2 bit 128, a CREATE result of 0 is reported
                    // through IOerror, but the loop goes on and can still return LCTRUE.
                    if (fm1omode is 2 or 4)
                    {
                        zmretc = RecordFileCommon.IOtestcb(zaili.ILIRCBA, this, "CREATE", zmintx);
                        if (zmretc == 0)
                        {
                            FileCommon.IOerror(zaili.ILIRCBA, this,
                                "CREATED OPTIONAL FILE");
                        }
                    }
                }
            }
        }

        return LCTRUE;
    }

    /// <summary>
    /// When fm1intfs is nonzero, JMP5IOER runs USE processing and a nonzero result calls the 503
    /// abend. The method then sets fwxsttus bits 32768 (yrdinsq needs it, or it reports an
    /// undefined CRP) and 16384, and clears fwearg. It also marks the file open with fm1opnst bit
    /// 128 and records 'O' as the last command.
    /// </summary>
    private int yoaffmb(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | yoaffmb
        // |  
        // | Function: File OPEN statement Normal end
        // \--------------------------------------------------------------

        // Verification of USE procedure to be executed
        if (fm1intfs != 0)
        {
            if (FileCommon.JMP5IOER(zaili, 256, this) != 0)
            {
                Abend.JMP1ABND(zaili.ILIRCBA, 503, (string)null);
            }
        }

        // Set for FWA
        ((FWAve)fm1fwa).fwxsttus |= 32768;
        ((FWAve)fm1fwa).fwxsttus |= 16384;
        ((FWAve)fm1fwa).fwearg = 0;

        // FCB,FMB configuration
        fm1opnst |= 128;                  // File opened
        fm1fwa.fwacmdnm = 'O';
        // The under-way bit is cleared last, so later statements pass their own bit-8 checks only
        // once the FMB is fully set up.
        fm1opnst = (byte)(fm1opnst & ~8);

        return LCTRUE;
    }

    /// <summary>
    /// Its USE test runs the opposite way to yoaffmb: it calls the 503 abend when JMP5IOER returns
    /// 0. It then closes the file when fm1sttu2 bit 32 is set and releases the FWA when bit 8 is
    /// set, and it always returns LCFALSE.
    /// </summary>
    private int yoaferr(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | yoaferr
        // |  
        // | Function: File OPEN statement Abnormal end
        // \--------------------------------------------------------------

        // Verification of USE procedure to be executed
        if (FileCommon.JMP5IOER(zaili, 256, this) == 0)
        {
            Abend.JMP1ABND(zaili.ILIRCBA, 503, (string)null);
        }
        if ((fm1sttu2 & 32) != 0)
        {
            // When the close fails, the ACBX 0 error code is fetched but discarded, a generic
            // close error is reported and USE processing runs a second time.
            if (RecordFileCommon.IOclose(zaili.ILIRCBA, (FMB1cm)this) != 0)
            {
                _ = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR", 0);
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "UNKNOWN CLOSE ERROR");
                // Verification of USE procedure to be executed
                _ = FileCommon.JMP5IOER(zaili, 256, this);
            }
        }

        if ((fm1sttu2 & 8) != 0)
        {
            // Releasing with code 8, clearing fm1fwa and clearing fm1opnst bit 8 leaves the FMB
            // ready for a new OPEN, which would otherwise be refused as BLOCKED.
            FileCommon.IOcmfwa(zaili, this, 8);
            fm1fwa = null;
            fm1opnst = (byte)(fm1opnst & ~8);
        }

        return LCFALSE;
    }

    /// <summary>
    /// Has the same gated shape as JMP5OPEN. ycbefmb runs first; IOclose and ycbsechk run only
    /// while fm1sttu2 bit 4 is clear; bit 64 then picks ycaffmb (result 0) or ycaferr.
    /// </summary>
    public override int JMP5CLOS(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | JMP5CLOS
        // |  
        // | - ycbefmb : Pre-processing of Close statement
        // | - ycbsechk: Post-processing of Close statement
        // | - ycaffmb : CLOSE statement Normal end
        // | - ycaferr : CLOSE statement Abnormal end
        // \--------------------------------------------------------------

        // Pre processing
        ycbefmb(zaili);

        // CLOSE Macroinstructions
        int zmretc = 0;
        if ((fm1sttu2 & 4) == 0)
        {
            zmretc = RecordFileCommon.IOclose(zaili.ILIRCBA, (FMB1cm)this);
        }

        if ((fm1sttu2 & 4) == 0)
        {                                      // File CLOSE statement processing
            ycbsechk(zaili, zmretc);           // Processing results check
        }

        int zocall;
        if ((fm1sttu2 & 64) == 0)
        {                                      // File CLOSE statement successful
            zocall = ycaffmb(zaili);           // Successful file CLOSE statement setting
        }
        else
        {                                      // File CLOSE statement unsuccessful
            zocall = ycaferr(zaili);           // Unsuccessful file CLOSE statement setting
        }

        return zocall;
    }

    /// <summary>
    /// After the usual reset, it refuses the CLOSE when fm1opnst bit 8 is set, when there is no FWA
    /// and when the optional file was missing at open (fwxsttus bit 2048). Because ycaffmb sets
    /// fm1fwa to null, a second CLOSE lands in DUPLICATE CLOSE.
    /// </summary>
    private int ycbefmb(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | ycbefmb
        // |  
        // | Function: Pre-processing of Close statement
        // \--------------------------------------------------------------

        fm1sttu1 = 0;
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;

        if ((fm1opnst & 8) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "BLOCKED CLOSE");
            return LCFALSE;
        }

        if (fm1fwa == null)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "DUPLICATE CLOSE");
            return LCFALSE;
        }

        if ((((FWAve)fm1fwa).fwxsttus & 2048) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "UNOPENED CLOSE PROCESS");
            return LCFALSE;
        }

        // From here until ycaffmb or ycaferr, other statements on this file see bit 8 and are
        // refused.
        fm1opnst |= 8;                      // CLOSE in processing

        return LCTRUE;
    }

    /// <summary>
    /// Does anything only when the close returned nonzero. Each index's error code is read in turn:
    /// 0 moves on to the next index, and any other code is reported and returns LCFALSE at once.
    /// </summary>
    private int ycbsechk(ILI zaili, int zaocrtn)
    {
        // /- ------------------------------------------------------------
        // | ycbsechk
        // |  
        // | Function: Post-processing of Close statement
        // \--------------------------------------------------------------

        for (int zmintx = 0; zmintx <= fm1conct - 1; zmintx++)
        {
            if (zaocrtn != 0)
            {
                // Check macro results
                int zmretc = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this,
                    "ERROR", zmintx);
                switch (zmretc)
                {
                    case 0:
                        break;             // OK
                    case 32545:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "NO SPACE AT CLOSE");
                        return LCFALSE;
                    case 32551:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "THREAD_SYNC ABANDONED OPEN/CLOSE");
                        return LCFALSE;
                    case 32552:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "THREAD_SYNC TIMEOUT OPEN/CLOSE");
                        return LCFALSE;
                    case 32553:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "THREAD_SYNC ERROR OPEN/CLOSE");
                        return LCFALSE;
                    case 32546:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "PERMANENT ERROR AT OPEN/CLOSE");
                        return LCFALSE;
                    default:
                        FileCommon.IOerror(zaili.ILIRCBA, this,
                            "UNKNOWN CLOSE ERROR");
                        return LCFALSE;
                }
            }
        }

        return LCTRUE;
    }

    /// <summary>
    /// Calls the 504 abend when USE processing after a recorded condition returns nonzero.
    /// fm1stprm[1] bit 8 sets fm1opnst bit 64, which makes the next OPEN fail with LOCKED OPEN. The
    /// FWA is released, and the open and under-way bits and the mode are cleared.
    /// </summary>
    private int ycaffmb(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | ycaffmb
        // |  
        // | Function: Close statement Normal end
        // \--------------------------------------------------------------

        // Verification of USE procedure to be executed
        if (fm1intfs != 0)
        {
            if (FileCommon.JMP5IOER(zaili, 256, this) != 0)
            {
                Abend.JMP1ABND(zaili.ILIRCBA, 504, (string)null);
            }
        }

        if ((fm1stprm[1] & 8) != 0)
        {
            fm1opnst |= 64;
        }
        fm1fwa.fwacmdnm = 'C';
        fm1opnst |= 8;                       // CLOSE in processing

        // FWA Area Release
        FileCommon.IOcmfwa(zaili, this, 8);

        fm1fwa = null;
        fm1opnst = (byte)(fm1opnst & ~8);

        // With bit 128 clear and fm1omode 0, READ, WRITE and REWRITE now fail their prechecks with
        // NOT-OPENED.
        fm1opnst = (byte)(fm1opnst & ~128);
        fm1omode = 0;

        return LCTRUE;
    }

    /// <summary>
    /// When an FWA exists, it sets the under-way bit and releases the FWA. When there is none,
    /// PCBBCFDC is true and fm1insch holds "NOT-OPENED", it returns LCTRUE with no USE processing.
    /// In every other case it calls the 504 abend when JMP5IOER returns 0 and returns LCFALSE.
    /// </summary>
    private int ycaferr(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | ycaferr
        // |  
        // | Function: Close statement Abnormal end
        // \--------------------------------------------------------------

        // FWA Area Release
        if (fm1fwa != null)
        {
            fm1opnst |= 8;                    // CLOSE in processing
            FileCommon.IOcmfwa(zaili, this, 8);
            fm1fwa = null;
        }
        else
        {
            if (zaili.ILIRCBA.RCBWPCBA.PCBBCFDC &&
                fm1insch == "NOT-OPENED")
            {
                return LCTRUE;
            }
        }

        // Verification of USE procedure to be executed
        if (FileCommon.JMP5IOER(zaili, 256, this) == 0)
        {
            Abend.JMP1ABND(zaili.ILIRCBA, 504, (string)null);
        }

        return LCFALSE;
    }

    /// <summary>
    /// Closes only a file that still has an FWA and no OPEN or CLOSE under way; otherwise it
    /// returns 0 without any I/O.
    /// </summary>
    public override int JMP5CLSI(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | JMP5CLSI
        // |  
        // | Function: Close the file if it is still open
        // \--------------------------------------------------------------
        int zocall = 0;
        if (fm1fwa != null && (fm1opnst & 8) == 0)
        {
            // Close account process
            zocall = JMP5CLOS(zaili);
        }

        return zocall;
    }

    /// <summary>
    /// Returns yubefmb's result when fm1sttu2 bit 4 is set; otherwise it returns the IOunlock
    /// result. USE processing runs whenever bit 64 is set, whatever the result.
    /// </summary>
    public override int JMP5ULCK(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | JMP5ULCK
        // |  
        // | - yubefmb: Pre processing of UNLOCK statement
        // \--------------------------------------------------------------

        // Pre processing
        int zmretc = yubefmb(zaili);

        if ((fm1sttu2 & 4) == 0)
        {
            // Release record locks
            zmretc = RecordFileCommon.IOunlock(zaili.ILIRCBA, this);
        }

        if ((fm1sttu2 & 64) != 0)
        {
            // Verification of USE procedure to be executed
            _ = FileCommon.JMP5IOER(zaili, 256, this);
        }

        return zmretc;
    }

    /// <summary>
    /// Requires no OPEN or CLOSE under way, an existing FWA and a file that was not missing at
    /// open.
    /// </summary>
    private int yubefmb(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | yubefmb
        // |  
        // | Function: Pre processing of UNLOCK statement
        // \--------------------------------------------------------------

        fm1sttu1 = 0;
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;

        // FMB Check
        if ((fm1opnst & 8) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "BLOCKED UNLOCK");
            return LCFALSE;
        }

        if (fm1fwa == null)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "NOT-OPENED");
            return LCFALSE;
        }

        // FWA Check
        if ((((FWAve)fm1fwa).fwxsttus & 2048) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "FILE NOT EXISTED");
            return LCFALSE;
        }

        return LCTRUE;
    }

    /// <summary>
    /// After the precheck, the previous command letter is saved in fwxcmdnm, which the REWRITE
    /// sequence check reads, and 'E' marks the READ as running. An ACBX 0 with axcflag bit 128
    /// hands the READ to PCBWFRMOBJ.yrdinsqh. Otherwise a missing optional file opened in mode 1
    /// goes to yrdinunc, and everything else goes to yrdinsq.
    /// </summary>
    public override int JMP5READ(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | JMP5READ
        // | READ statement processing for record sequential files
        // |  
        // | - yrbelerr : Checks Before READ Statement Execution
        // \--------------------------------------------------------------

        fm1sttu1 = 0;
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;

        // Check Before READ Statement Execution
        if (yrbelerr(zaili) != 0)
        {
            // Verification of USE procedure to be executed
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        // Configuration of Records One Before Status
        ((FWAve)fm1fwa).fwxcmdnm = fm1fwa.fwacmdnm;
        fm1fwa.fwacmdnm = 'E';                  // Setting exclusive

        // Input (READ) Processing
        if ((fm1fwa.fwaacbx[0].axcflag & 128) == 128)
        {
            return zaili.ILIRCBA.RCBWPCBA.PCBWFRMOBJ.yrdinsqh(zaili, this);
        }
        else
        {
            // Optional file that does not exist
            if ((((FWAve)fm1fwa).fwxsttus & 2048) != 0 &&
                fm1omode == 1)
            {
                return yrdinunc(zaili);
            }
            return yrdinsq(zaili);
        }
    }

    /// <summary>
    /// Refuses the READ when an OPEN or CLOSE is under way, when the file is not open (fm1insch
    /// "NOT-OPENED") or when the mode is neither 1 nor 2 (fm1insch "OPEN-MODE ", padded to the same
    /// ten characters).
    /// </summary>
    private int yrbelerr(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | yrbelerr
        // |  
        // | Function: Checks Before READ Statement Execution
        // \--------------------------------------------------------------

        // FMB Check
        if ((fm1opnst & 8) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
            return LCFALSE;
        }

        if ((fm1opnst & 128) == 128)
        {
            if (fm1omode != 1 && fm1omode != 2)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "INVALID OPEN MODE FOR READ/START");
                fm1insch = "OPEN-MODE ";
                return LCFALSE;
            }
        }
        else
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "INVALID OPEN MODE FOR READ/START");
            fm1insch = "NOT-OPENED";
            return LCFALSE;
        }

        return LCTRUE;
    }

    /// <summary>
    /// Refuses to read after an end condition or while fwxsttus bit 32768 is clear. It clears that
    /// bit before the GET, so the bit is set again only by a successful read or by yioerr on a
    /// record-lock error. On 32513 with concatenation and a linked next ACBX, it moves fwacacbn on
    /// and retries. With two data sets, the end of the first moves fwacacbn from 0 to 1. The end of
    /// the second finds a null link and goes to yioerr, which sets the end bit.
    /// </summary>
    private int yrdinsq(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | yrdinsq
        // |  
        // | Function: Input (READ) Processing
        // \--------------------------------------------------------------

        // FWA status check
        if ((fm1fwa.fwasttus & 32) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AFTER AT END");
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }
        if ((((FWAve)fm1fwa).fwxsttus & 32768) == 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AT UNDEFINED CRP");
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        ((FWAve)fm1fwa).fwxsttus = (ushort)(((FWAve)fm1fwa).fwxsttus & ~32768);

        uint zmfopta, zmsopta;
        int zmretc;
        while (true)
        {
            // Only modes 1 and 2 pass yrbelerr, so the else branch serves mode 2.
            if (fm1omode == 1)
            {
                zmfopta = 1351962624u;
                zmsopta = 0;
            }
            else
            {
                zmfopta = 1347768320u;
                zmsopta = 0;
            }
            // Bits 2 and 4 of fm1stprm[1] together add 524288, bit 4 alone adds 262144, and
            // neither adds nothing.
            if ((fm1stprm[1] & 6) == 6)
            {
                zmsopta |= 524288u;
            }
            else if ((fm1stprm[1] & 4) == 4)
            {
                zmsopta |= 262144u;
            }
            zmretc = RecordFileCommon.IOget(zaili.ILIRCBA, fm1fwa, zmfopta, zmsopta, fm1fwa.fwacacbn);
            if (zmretc == 32513)
            {
                if ((fm1flflg & 64) != 0 && fm1fwa.fwaacbx[fm1fwa.fwacacbn].axcfacbx != null)
                {
                    // Try next ACBX
                    fm1fwa.fwacacbn++;
                    continue;
                }
            }
            break;
        }

        if (zmretc != 0)
        {
            yioerr(zaili, zmretc);
            return LCFALSE;
        }

        if ((fm2flag2 & 4) != 0)
        {
            // With fm2flag2 bit 4, fm1crecl takes the record length from the RPLX of the ACBX
            // actually read.
            fm1crecl = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "RECLEN", fm1fwa.fwacacbn);
        }
        ((FWAve)fm1fwa).fwxsttus |= 32768;
        ((FWAve)fm1fwa).fwxsttus |= 16384;
        fm1fwa.fwacmdnm = 'R';

        // When fm1coflg is 0 and a status buffer exists, FDBK 32550 writes the characters '0' and
        // '4' at fm1fsdata.Offset and the byte after it.
        if (fm1coflg == 0 && fm1fsdata.Block != null)
        {
            zmretc = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "FDBK", fm1fwa.fwacacbn);
            if (zmretc == 32550)
            {
                fm1fsdata.Block[fm1fsdata.Offset] = (byte)'0';
                fm1fsdata.Block[fm1fsdata.Offset + 1] = (byte)'4';
            }
        }

        return LCTRUE;
    }

    /// <summary>
    /// Does no I/O. The first READ sets the end bit 32 and reports S-READ AT UNOPENED FILE, and
    /// every later READ reports S-READ AFTER AT END; both return LCFALSE.
    /// </summary>
    private int yrdinunc(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | yrdinunc
        // |  
        // | Function: S-READ AT UNOPENED FILE
        // \--------------------------------------------------------------

        // FWA status check
        if ((fm1fwa.fwasttus & 32) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AFTER AT END");
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        fm1fwa.fwasttus |= 32;

        FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AT UNOPENED FILE");
        _ = FileCommon.JMP5IOER(zaili, 256, this);
        return LCFALSE;
    }

    /// <summary>
    /// Follows the same shape as JMP5READ but has no branch for a missing optional file. axcflag
    /// bit 128 on ACBX 0 hands the WRITE to ywrotsqh; otherwise ywrotsq runs.
    /// </summary>
    public override int JMP5WRIT(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | JMP5WRIT
        // | WRITE statement processing for record sequential files
        // |  
        // \--------------------------------------------------------------

        fm1sttu1 = 0;
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;

        // Check before WRITE statement execution
        if (ywbelerr(zaili) != 0)
        {
            // Verification of USE procedure to be executed
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        // Configuration of Records One Before Status
        ((FWAve)fm1fwa).fwxcmdnm = fm1fwa.fwacmdnm;
        fm1fwa.fwacmdnm = 'E'; // Setting exclusive

        // Validity Check
        if ((fm1fwa.fwaacbx[0].axcflag & 128) == 128)
        {
            return zaili.ILIRCBA.RCBWPCBA.PCBWFRMOBJ.ywrotsqh(zaili, this);
        }

        // Output (WRITE) processing
        return ywrotsq(zaili);
    }

    /// <summary>
    /// Refuses modes 1 and 2 for WRITE; any other open mode passes, 3 and 4 included.
    /// </summary>
    private int ywbelerr(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | ywbelerr
        // |  
        // | Function: Checks Before WRITE Statement Execution
        // \--------------------------------------------------------------

        // FMB Check
        if ((fm1opnst & 8) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
            return LCFALSE;
        }

        if ((fm1opnst & 128) == 128)
        {
            if (fm1omode is 1 or 2)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "INVALID OPEN MODE FOR WRITE");
                fm1insch = "OPEN-MODE ";
                return LCFALSE;
            }
        }
        else
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "INVALID OPEN MODE FOR WRITE");
            fm1insch = "NOT-OPENED";
            return LCFALSE;
        }

        return LCTRUE;
    }

    /// <summary>
    /// Refuses to write after a no-space condition (fwasttus bit 64, set by yioerr on 32518). It
    /// then needs 0 &lt; fm1crecl &lt;= fm2maxrl: with fm2maxrl 120, a length of 120 passes, 121
    /// gives EXCEED PUT RECORD LENGTH and 0 gives INVALID RECLEN.
    /// </summary>
    private int ywrotsq(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | ywrotsq
        // |  
        // | Function: Output (WRITE) Processing
        // \--------------------------------------------------------------

        // FWA status check
        if ((fm1fwa.fwasttus & 64) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-WRITE AFTER NO SPACE");
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        // Compare output record length to FCD max. record length:
        if (fm1crecl > fm2maxrl)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "EXCEED PUT RECORD LENGTH");
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        // RECLEN length check
        if (fm1crecl <= 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "INVALID RECLEN");
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        uint zmfopta = 1350651904u;
        uint zmsopta = 0;
        // The last argument 0 always writes through the first ACBX, while REWRITE passes fwacacbn.
        int zmretc = RecordFileCommon.IOput(zaili.ILIRCBA, fm1fwa, zmfopta, zmsopta,
            fm1crecl, 0);

        if (zmretc != 0)
        {
            yioerr(zaili, zmretc);
            return LCFALSE;
        }

        fm1fwa.fwacmdnm = 'W';

        return LCTRUE;
    }

    /// <summary>
    /// After the mode precheck, it saves the previous command letter and refuses files whose ACBX 0
    /// has axcflag bit 128. It then requires the previous command to be 'R', applies the same
    /// length limits as WRITE and puts the record through the current ACBX with its own option
    /// words. Success records 'U'.
    /// </summary>
    public override int JMP5RWRT(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | JMP5RWRT
        // | REWRITE statement processing for record sequential files
        // |  
        // \--------------------------------------------------------------

        // Initialization of Work Register for USE Checking
        fm1sttu1 = 0;
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;

        // Check before REWRITE statement execution
        int zmretc = yrwbelerr(zaili);
        if (zmretc != 0)
        {
            // Verification of USE procedure to be executed
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        // Configuration of Records One Before Status
        ((FWAve)fm1fwa).fwxcmdnm = fm1fwa.fwacmdnm;
        fm1fwa.fwacmdnm = 'E'; // Setting exclusive

        if ((fm1fwa.fwaacbx[0].axcflag & 128) == 128)
        {
            // Validity Check
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "BSAM REWRITE UNSUPPORT");
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        // Sequence Check
        if (((FWAve)fm1fwa).fwxcmdnm != 'R')
        {
            // READ followed by REWRITE passes. A second REWRITE in a row fails because the
            // previous letter is then 'U'. A READ that failed after its precheck leaves 'E', so a
            // REWRITE after it also fails.
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "S-REWRITE SEQUENCE ERROR");
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        // Compare output record length to FCD max. record length:
        if (fm1crecl > fm2maxrl)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "EXCEED PUT RECORD LENGTH");
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        if (fm1crecl <= 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "INVALID RECLEN");
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        uint zmfopta = 1346457600u;
        uint zmsopta = 2147483648u;
        // fwacacbn is the ACBX the last READ used, so a record read from a later concatenated data
        // set is written back to that data set.
        zmretc = RecordFileCommon.IOput(zaili.ILIRCBA, fm1fwa, zmfopta, zmsopta, fm1crecl, fm1fwa.fwacacbn);

        if (zmretc != 0)
        {
            yioerr(zaili, zmretc);
            return LCFALSE;
        }
        fm1fwa.fwacmdnm = 'U';

        return LCTRUE;
    }

    /// <summary>
    /// Only mode 2 allows REWRITE; a file that is not open gets fm1insch "NOT-OPENED".
    /// </summary>
    private int yrwbelerr(ILI zaili)
    {
        // /- ------------------------------------------------------------
        // | yrwbelerr
        // |  
        // | Function: Checks Before REWRITE Statement Execution
        // \--------------------------------------------------------------

        // FMB Check
        if ((fm1opnst & 8) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
            return LCFALSE;
        }

        if ((fm1opnst & 128) == 128)
        {
            if (fm1omode != 2)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "INVALID OPEN MODE FOR REWRITE/DELETE");
                fm1insch = "OPEN-MODE ";
                return LCFALSE;
            }
        }
        else
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "INVALID OPEN MODE FOR REWRITE/DELETE");
            fm1insch = "NOT-OPENED";
            return LCFALSE;
        }

        return LCTRUE;
    }

    /// <summary>
    /// Maps the return codes of IOget and IOput to IOerror messages; any negative value counts as a
    /// physical I/O error. Every path runs USE processing and returns LCFALSE. Three codes also
    /// change state: 32513 sets the end bit that blocks further READ, and 32518 sets the no-space
    /// bit that blocks WRITE. 32532 sets fwxsttus bit 32768 again, so a READ can be retried after a
    /// locked record.
    /// </summary>
    public int yioerr(ILI zaili, int zartnval)
    {
        // /- ------------------------------------------------------------
        // | yioerr
        // |  
        // | Function: Error processing of READ, WRITE and REWRITE statements
        // \--------------------------------------------------------------

        if (zartnval < 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this,
                "PHYSICAL I/O ERROR");
            _ = FileCommon.JMP5IOER(zaili, 256, this);
            return LCFALSE;
        }

        // Codes here are read in the I/O sense, which differs from the open and close mapping;
        // 32517, for example, means NO DD STATEMENT in yobsechk but EXCLUSIVE ERROR I/O here.
        switch (zartnval)
        {
            case 32513:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "AT END CONDITION");
                fm1fwa.fwasttus |= 32;               // Status because of AT END
                break;
            case 32536:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "READ EXCEED RECORD LENGTH");
                break;
            case 32517:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "EXCLUSIVE ERROR I/O");
                break;
            case 32518:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "NO SPACE");
                fm1fwa.fwasttus |= 64;               // Status because of No space
                break;
            case 32766:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "S-REWRITE RECLEN CHANGE");
                break;
            case 32520:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "INVALID RECLEN");
                break;
            case 32533:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "PERMANENT ERROR AT I-O");
                break;
            case 32529:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "S-READ AT UNDEFINED CRP");
                break;
            case 32532:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "RECORD IS LOCKED BY ANOTHER USER");
                ((FWAve)fm1fwa).fwxsttus |= 32768;
                break;
            case 32534:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "INVALID STATEMENT FOR READ ONLY FILE");
                break;
            case 32535:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "PHYSICAL I/O ERROR AT RECORD FILE");
                break;
            case 32537:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "THREAD_SYNC ABANDONED I-O");
                break;
            case 32544:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "THREAD_SYNC TIMEOUT I-O");
                break;
            case 32545:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "THREAD_SYNC ERROR I-O");
                break;
            default:
                FileCommon.IOerror(zaili.ILIRCBA, this,
                    "UNKNOWN I/O ERROR");
                break;
        }

        _ = FileCommon.JMP5IOER(zaili, 256, this);
        return LCFALSE;
    }
}
