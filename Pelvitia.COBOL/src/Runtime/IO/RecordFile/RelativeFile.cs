/*
 * Carries out OPEN, CLOSE, UNLOCK, READ, WRITE, REWRITE, DELETE and START for a relative-record
 * file on top of FMB1cm, turning each request into RecordFileCommon calls (IOopen, IOget, IOput,
 * IOerase, IOpoint, IOclose) that take numeric option words chosen by open mode, access mode and
 * statement flags. The public entry points reset the fm1 status fields, run a before-check against
 * fm1opnst and fm1omode, and then the record operations dispatch on fm2acmod to a sequential,
 * dynamic or random helper. Failures are reported through FileCommon.IOerror and then
 * FileCommon.JMP5IOER, either directly or through yioerr and ykeyerr. The relative key in
 * fr1relkey is turned into an unsigned record number by ysetarg and written back by ysetrkey, in
 * one of five encodings chosen by fr2rkyat. State kept between calls lives in the work area fm1fwa
 * (cast to FWAvr), which OPEN acquires through IOcmfwa and a successful CLOSE releases.
 */
using System;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.RecordFile;

/// <summary>
/// Holds no state of its own besides fr1relkey; the key descriptor bytes are read on demand from
/// the shared buffer handed to the base constructor.
/// </summary>
public sealed class RelativeFile: FMB1cm
{
    /// <summary>
    /// Relative key item that ysetarg reads and ysetrkey overwrites, fr2rkyln bytes starting at
    /// Offset in its Block. It must be assigned before any operation that reaches those methods,
    /// because they dereference it with the null-forgiving operator.
    /// </summary>
    public COBOLData fr1relkey;

    public const byte FC2RKY = 0B_0100_0000;

    /// <summary>
    /// Encoding codes compared with fr2rkyat in ysetarg and ysetrkey. A code outside these five
    /// leaves ysetarg's number at 0, so it ends in the zero-key error, and makes ysetrkey write
    /// nothing.
    /// </summary>
    internal const byte FC2EXDEC = 0B_0000_0010;
    internal const byte FC2INDEC = 0B_0000_0011;
    internal const byte FC2BINRY = 0B_0000_0100;
    internal const byte FC2COMP5 = 0B_0000_0101;
    internal const byte FC2COMP6 = 0B_0000_0110;

    /// <summary>
    /// Success is 0 and failure is -1, so helper results are tested with "!= LCTRUE" or "!= 0" to
    /// detect failure.
    /// </summary>
    private const int LCTRUE = 0;
    private const int LCFALSE = -1;
    /// <summary>
    /// Key error codes handed to ykeyerr, which only compares them for identity. ybintoint and
    /// ycmp5toint return ZCKEARGM in place of LCTRUE, so each of these codes must stay nonzero to
    /// be told apart from success.
    /// </summary>
    private const uint ZCKERDSQ = 65556;
    private const uint ZCKEWRSQ = 131108;
    private const uint ZCKEPIC = 196754;
    private const uint ZCKEUNAN = 299666;
    private const uint ZCKEINVS = 365202;
    private const uint ZCKEMINS = 402322;
    private const uint ZCKEZERO = 467858;
    private const uint ZCKEARGM = 533283;

    /// <summary>
    /// Indexed by fr2rkydn - 1: an n-digit key allows at most the largest n-digit number, e.g. 3
    /// digits gives zlkeymax[2] = 999. From ten digits on, the entry stays at Int32.MaxValue, the
    /// same ceiling OPEN uses when no digit limit applies. Eighteen entries cover digit counts 1 to
    /// 18; 0 or more than 18 would index outside the array.
    /// </summary>
    private static readonly int[] zlkeymax = [
       9,                99,               999,               9999, 
       99999,            999999,           9999999,           99999999, 
       999999999,        2147483647,       2147483647,        2147483647, 
       2147483647,       2147483647,       2147483647,        2147483647, 
       2147483647,       2147483647];

    /// <summary>
    /// Passes the descriptor buffer, its offset and the code straight to FMB1cm; nothing else is
    /// set up here.
    /// </summary>
    public RelativeFile(byte[] fmb2, int fmb2offset, int code): base(fmb2, fmb2offset, code)
    {
    }

    /// <summary>
    /// First descriptor byte after fm2fm2xd; its value is matched against the FC2 encoding codes to
    /// pick how the relative key is read and written.
    /// </summary>
    internal byte fr2rkyat { get {return fm1fmb2ref[fm1fmb2ofs + fm2fm2xd];} }
    /// <summary>
    /// Second descriptor byte: the relative key's length in bytes, used as the copy length and as
    /// the width selector in every key conversion.
    /// </summary>
    internal byte fr2rkyln { get {return fm1fmb2ref[fm1fmb2ofs + fm2fm2xd + 1];} }
    /// <summary>
    /// Third descriptor byte: the digit count used to pick the key ceiling from zlkeymax when OPEN
    /// completes.
    /// </summary>
    internal byte fr2rkydn { get {return fm1fmb2ref[fm1fmb2ofs + fm2fm2xd + 2];} }

    //*-----------------------------------------------------------*
    //*   OPEN PROCEDURE                                          *
    //*-----------------------------------------------------------*
    public override int JMP5OPEN(ILI zaili)
    {
        // Runs before yobefmb, so any status it leaves in fm1sttu1 or fm1sttu2 is wiped by the
        // reset there.
        FileCommon.JMP5FSID(zaili, this);
        //*
        yobefmb(zaili);
        //*
        if ((fm1sttu2 & FileCommon.FC1SCND) == 0)
        {
            // The return values of the open steps are ignored; each later step runs only while
            // FC1SCND is still clear in fm1sttu2, so that bit alone stops the sequence once an
            // error is recorded.
            yobefwa(zaili);
        }
        //*
        if ((fm1sttu2 & FileCommon.FC1SCND) == 0)
        {
            // Builds the parameter areas only after the work area exists, since the words it
            // chooses depend on fm1omode, which the before-check may reset from the work area.
            yobeblkx(zaili);
        }
        //*
        int zaocrtn = 0;
        if ((fm1sttu2 & FileCommon.FC1SCND) == 0)
        {
            // zaocrtn stays 0 when IOopen is skipped; yobsechk is then skipped too by the same
            // test.
            zaocrtn = RecordFileCommon.IOopen(zaili.ILIRCBA, this);
        }
        //*
        if ((fm1sttu2 & FileCommon.FC1SCND) == 0)
        {
            // Interprets IOopen's result and checks the dataset type before the open is treated as
            // complete.
            yobsechk(zaili, zaocrtn);
        }
        //*
        if ((fm1sttu2 & FileCommon.FC1STPS) == 0)
        {
            // FC1STPS decides between the normal finish, which marks the file opened, and the
            // error finish, which may close the dataset again and release the work area.
            return yoaffmb(zaili);
        }
        else
        {
            return yoaferr(zaili);
        }
    }

    //*-----------------------------------------------------------*
    //*          BEFORE OPEN PROCESS                              *
    //*-----------------------------------------------------------*
    private int yobefmb(ILI zaili)
    {
        // Every entry point clears these five fields first so an error status from an earlier
        // statement cannot leak into this one.
        fm1sttu1 = 0;
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;
        // RCBBLOCK is set while an open or close is in progress (yobefwa, ycbefmb) and cleared
        // when a successful open or close finishes, so seeing it here means the file is unusable.
        if ((fm1opnst & FMB1cm.RCBBLOCK) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "BLOCKED OPEN");
            return -1;
        }
        // On a second OPEN the requested mode is saved in fm1omod2 and fm1omode is reset from the
        // work area's fwaopnmd, so later steps and the caller see the mode the file is really open
        // in.
        if ((fm1opnst & FMB1cm.RCBOPND) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "DUPLICATE OPEN");
            fm1omod2 = fm1omode;
            fm1omode = fm1fwa!.fwaopnmd;
            return -1;
        }
        // RCBLOCK is set by ycaffmb when a close requested it in fm1stprm[1], and from then on
        // every OPEN of this file is refused here.
        if ((fm1opnst & FMB1cm.RCBLOCK) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "LOCKED OPEN");
            return -1;
        }
        //*
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*          FWA ACQUISITION PROCESS                          *
    //*-----------------------------------------------------------*
    private int yobefwa(ILI zaili)
    {
        // IOcmfwa with CMFWARQ acquires the work area; a negative result is a failure. When the
        // function goes on to succeed, it sets RCBBLOCK so no other operation runs until the open
        // finishes.
        int zaggfwa = FileCommon.IOcmfwa(zaili, this, FMB1cm.CMFWARQ);
        // With FC1STPS still clear a negative result is reported as a storage shortage; with
        // FC1STPS already set, -2 and -1 are reported as thread synchronisation error and timeout.
        if (zaggfwa < 0 && (fm1sttu2 & FileCommon.FC1STPS) == 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "NOSTORAGE FOR FWA");
            return -1;
        }
        else if (zaggfwa < 0 && (fm1sttu2 & FileCommon.FC1STPS) != 0)
        {
            // Any other negative value with FC1STPS set matches no case and goes on to set
            // RCBBLOCK and return success.
            switch (zaggfwa)
            {
                case -2:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ERROR OPEN/CLOSE");
                    return -1;
                case -1:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC TIMEOUT OPEN/CLOSE");
                    return -1;
            }
        }
        //*
        fm1opnst |= FMB1cm.RCBBLOCK;
        //*
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*          BLOCK PARAMETER EXTENSION PROCESS                *
    //*-----------------------------------------------------------*
    private int yobeblkx(ILI zaili)
    {
        // Picks a record-format word (zagrecfm), an option word (zaggcptn) and a request word with
        // its extra word (zagacbtn, zafrplptn) for the open mode and access mode, adds bits from
        // the file flags, and hands them to IOgenacbx and IOgenrplx.
        uint zagrecfm;
        uint zaggcptn;
        uint zagacbtn;
        uint zafrplptn;
        int zaocrtn;

        // Three open modes are matched (OPMINPT, OPMIO and mode 3); any other mode, including the
        // mode 4 tested below, takes the default arm.
        switch(fm1omode)
        {
            case FMB1cm.OPMINPT:
                switch (fm2acmod)
                {
                    case FC2SQN:
                        zagrecfm = 2449473540u;
                        zaggcptn = 0;
                        zagacbtn = 2425683968u;
                        zafrplptn = 0;
                        break;
                    case FC2DYN:
                        zagrecfm = 2516844548u;
                        zaggcptn = 0;
                        zagacbtn = 2425704448u;
                        zafrplptn = 0;
                        break;
                    default:
                        // The inner default arm covers any access mode other than FC2SQN and
                        // FC2DYN, which includes random access.
                        zagrecfm = 2248409092u;
                        zaggcptn = 0;
                        zagacbtn = 2291486720u;
                        zafrplptn = 0;
                        break;
                }
                break;
            case FMB1cm.OPMIO:
                switch (fm2acmod)
                {
                    case FC2SQN:
                        zagrecfm = 2466512900u;
                        zaggcptn = 0;
                        zagacbtn = 2421510144u;
                        zafrplptn = 0;
                        break;
                    case FC2DYN:
                        zagrecfm = 2533621764u;
                        zaggcptn = 0;
                        zagacbtn = 2421510144u;
                        zafrplptn = 0;
                        break;
                    default:
                        zagrecfm = 2265186308u;
                        zaggcptn = 0;
                        zagacbtn = 2287292416u;
                        zafrplptn = 0;
                        break;
                }
                break;
            // For mode 3 the dynamic arm and the default arm carry the same pair of values.
            case 3:
                switch (fm2acmod)
                {
                    case FC2SQN:
                        zagrecfm = 2432958472u;
                        zaggcptn = 0;
                        zagacbtn = 2425704448u;
                        zafrplptn = 0;
                        break;
                    case FC2DYN:
                        zagrecfm = 2231631880u;
                        zaggcptn = 0;
                        zagacbtn = 2291486720u;
                        zafrplptn = 0;
                        break;
                    default:
                        zagrecfm = 2231631880u;
                        zaggcptn = 0;
                        zagacbtn = 2291486720u;
                        zafrplptn = 0;
                        break;
                }
                break;
            // The only arm whose zaggcptn starts nonzero; the bits added below are ORed on top of
            // it.
            default:
                zagrecfm = 2432958468u;
                zaggcptn = 67108864u;
                zagacbtn = 2425704448u;
                zafrplptn = 0;
                break;
        }
        // Bit 8 of fm2flag2 adds one bit to the option word; the else arm leaves it unchanged.
        if ((fm2flag2 & 8) != 0)
        {
            zaggcptn |= 8388608u;
        } else {
            zaggcptn |= 0;
        }
        // Mode 3 always adds this bit; I-O and mode 4 add it only when NF171C is set in fm2flag2,
        // the flag yobsechk also tests for optional-file handling.
        if (fm1omode == 3 || (((fm2flag2 & NF171C) != 0)
          && (fm1omode == FMB1cm.OPMIO || fm1omode == 4)))
        {
            zaggcptn |= 134217728u;
        }
        // Lock modes 1, 2 and 3 each add one distinct high bit; any other fm2lkmod adds nothing.
        switch (fm2lkmod)
        {
            case 0x01:
                zaggcptn |= 1073741824u;
                break;
            case 0x02:
                zaggcptn |= 536870912u;
                break;
            case 0x03:
                zaggcptn |= 0x80000000;
                break;
        }
        // Bit 4 of the second statement parameter byte adds one more bit to the option word.
        if ((fm1stprm[1] & 4) != 0)
        {
            zaggcptn |= 32768u;
        }
        // The trailing zero is passed to both generator calls. A result of 32533 is reported as an
        // unsupported function, the same code and text yobsechk uses after IOopen.
        zaocrtn = RecordFileCommon.IOgenacbx(zaili.ILIRCBA, this, zagrecfm, zaggcptn, 0);
        if (zaocrtn < 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "NOSTORAGE FOR PARAMETER AREA");
            return -1;
        }
        else if (zaocrtn == 32533)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "SPECIFIED FUNCTION IS NOT SUPPORT");
            return -1;
        }
        // zafrplptn is 0 in every arm above, so only zagacbtn differs between modes here.
        zaocrtn = RecordFileCommon.IOgenrplx(zaili.ILIRCBA, this, zagacbtn, zafrplptn, 0);
        if (zaocrtn < 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "NOSTORAGE FOR PARAMETER AREA");
            return -1;
        }
        //*
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*          OPEN RETURN CODE CHECK                           *
    //*-----------------------------------------------------------*
    private int yobsechk(ILI zaili, int zaocrtn)
    {
        // The detail code is fetched with IOshowacbx only when IOopen returned nonzero; a detail
        // code of 0 is accepted.
        if (zaocrtn != 0)
            switch (RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR", 0))
            {
                case 0:
                    break;
                case 32515:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "UNMATCH FILE ACCESS METHOD");
                    break;
                case 32516:
                    // An input open of a missing file that has NF171C set marks the work area
                    // FW_UNOPEN. READ then goes to yrdinunc and START to ystinunc, while CLOSE and
                    // UNLOCK refuse the file. Without NF171C the same code is reported as a
                    // missing file.
                    if (fm1omode == FMB1cm.OPMINPT && (fm2flag2 & NF171C) != 0)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA, this, "UNCREATED FILE INPUT OPEN");
                        ((FWAvr)fm1fwa!).fwxsttus |= FW_UNOPEN;
                    }
                    else
                    {
                        FileCommon.IOerror(zaili.ILIRCBA, this, "FILE NOT EXISTED");
                    }
                    break;
                case 32521:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID RECORD MODE");
                    break;
                case 32520:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID LRECL");
                    break;
                case 32517:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "NO DD STATEMENT");
                    break;
                case 32533:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "SPECIFIED FUNCTION IS NOT SUPPORT");
                    break;
                case 32534:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID BLOCK LENGTH");
                    break;
                case 32536:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID COLLATING SEQUENTIAL");
                    break;
                case 32537:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "FILE IS LOCKED BY ANOTHER USER");
                    break;
                case 32544:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "NO SPACE FOR OPEN FILE");
                    break;
                case 32547:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN/CLOSE FOR READ ONLY FILE");
                    break;
                case 32548:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "LOCK TABLE IS FULL");
                    break;
                case 32546:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "PERMANENT ERROR AT OPEN/CLOSE");
                    break;
                case 32550:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "CONVERT OPEN/CLOSE ERROR");
                    break;
                // These four codes also set bit 8 of fm1sttu2, which makes yoaferr release the
                // work area and clear RCBBLOCK; the other codes leave both in place.
                case 32551:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ABANDONED OPEN/CLOSE");
                    fm1sttu2 |= 8;
                    break;
                case 32552:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC TIMEOUT OPEN/CLOSE");
                    fm1sttu2 |= 8;
                    break;
                case 32553:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ERROR OPEN/CLOSE");
                    fm1sttu2 |= 8;
                    break;
                case 32514:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "EXCLUSIVE ERROR OPEN");
                    fm1sttu2 |= 8;
                    break;
                // Any detail code not listed, other than 0, is reported as an unknown open error.
                default:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "UNKNOWN OPEN ERROR");
                    break;
            }
        //*
        if ((fm1sttu2 & FileCommon.FC1SCND) == 0)
        {
            // Runs only while FC1SCND is clear; IOtestcb must report 0 for "RRDS", otherwise the
            // dataset is rejected as the wrong organisation.
            int zaocrtm = RecordFileCommon.IOtestcb(zaili.ILIRCBA, this, "RRDS", 0);
            if (zaocrtm != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "DATASET IS NOT RRDS");
                return -1;
            }
            //*
            if ((fm2flag2 & NF171C) != 0)
            {
                // In I-O or mode 4 with NF171C set, an IOtestcb result of 0 for "CREATE" means
                // this open created the file, and that is reported through IOerror.
                if (fm1omode == FMB1cm.OPMIO || fm1omode == 4)
                {
                    zaocrtm = RecordFileCommon.IOtestcb(zaili.ILIRCBA, this, "CREATE", 0);
                    if (zaocrtm == 0)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA, this, "CREATED OPTIONAL FILE");
                    }
                }
            }
        }
        //*
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*    AFTER OPEN PROCESS (NORMAL)                            *
    //*-----------------------------------------------------------*
    private int yoaffmb(ILI zaili)
    {
        // Finishes a good open. A recorded status (fm1intfs) is passed to JMP5IOER, with abend 505
        // when that returns nonzero. The work area then gets its key ceiling: Int32.MaxValue
        // without NF142C, else zlkeymax[fr2rkydn - 1], so a 4-digit key allows records up to 9999.
        // FW_NEXTREC is set so the first sequential READ is allowed, and fwrrksa is zeroed.
        if (fm1intfs != 0)
        {
            if (FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this) != 0)
            {
                Abend.JMP1ABND(zaili.ILIRCBA, 505, (string)null);
            }
        }
        //*
        if ((fm2flag4 & NF142C) == 0)
        {
            ((FWAvr)fm1fwa!).fwrkymax = Int32.MaxValue;
        }
        else
        {
            ((FWAvr)fm1fwa!).fwrkymax = zlkeymax[fr2rkydn - 1];
        }
        ((FWAvr)fm1fwa).fwxsttus |= FW_NEXTREC;
        ((FWAvr)fm1fwa).fwrrksa = 0;
        ((FWAvr)fm1fwa).fwxsvstm = FM1OPEN;
        ((FWAvr)fm1fwa).fwxsttus |= FW_CALLIO;
        //*
        fm1opnst |= FMB1cm.RCBOPND;
        // RCBOPND is set just above so the before-checks of the record operations accept the file.
        fm1fwa!.fwacmdnm = FM1OPEN;
        // RCBBLOCK is cleared last, so the file becomes usable only after the work area is fully
        // set up.
        fm1opnst = (byte)(fm1opnst & ~FMB1cm.RCBBLOCK);
        //*
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*    AFTER OPEN PROCESS (ERROR)                             *
    //*-----------------------------------------------------------*
    private int yoaferr(ILI zaili)
    {
        // Abends with 505 when JMP5IOER returns 0, the opposite test to yoaffmb.
        if (FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this) == 0)
        {
            Abend.JMP1ABND(zaili.ILIRCBA, 505, (string)null);
        }
        //*
        if ((fm1sttu2 & FileCommon.FC1STCL) != 0)
        {
            // With FC1STCL set, IOclose undoes the open. A failing close fetches the detail code,
            // is reported as an unknown close error and goes through JMP5IOER a second time.
            if (RecordFileCommon.IOclose(zaili.ILIRCBA, this) != 0)
            {
                RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR", 0);
                FileCommon.IOerror(zaili.ILIRCBA, this, "UNKNOWN CLOSE ERROR");
                FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            }
        }
        //*
        if ((fm1sttu2 & 8) != 0)
        {
            // Only the bit-8 errors from yobsechk release the work area and clear RCBBLOCK here;
            // after other open errors RCBBLOCK, if yobefwa set it, stays set and yobefmb refuses
            // the next OPEN as blocked.
            FileCommon.IOcmfwa(zaili, this, FMB1cm.CMFWAFR);
            fm1fwa = null;
            fm1opnst = (byte)(fm1opnst & ~FMB1cm.RCBBLOCK);
        }
        //*
        return -1;
    }

    //*-----------------------------------------------------------*
    //*   CLOSE PROCEDURE                                         *
    //*-----------------------------------------------------------*
    public override int JMP5CLOS(ILI zaili)
    {
        //*
        ycbefmb(zaili);
        //*
        int zaocrtn = 0;
        // IOclose runs only when ycbefmb recorded nothing; ycbsechk's return value is ignored and
        // only the status bits it leaves matter.
        if ((fm1sttu2 & FileCommon.FC1SCND) == 0)
        {
            zaocrtn = RecordFileCommon.IOclose(zaili.ILIRCBA, this);
            // Must run right after IOclose so IOshowacbx reports the detail code of this close.
            ycbsechk(zaili, zaocrtn);
        }
        //*
        if ((fm1sttu2 & FileCommon.FC1STPS) == 0)
        {
            // FC1STPS decides whether the work area is released normally or through the error
            // path.
            return ycaffmb(zaili);
        }
        else
        {
            return ycaferr(zaili);
        }
    }

    //*-----------------------------------------------------------*
    //*          BEFORE CLOSE PROCESS                              *
    //*-----------------------------------------------------------*
    private int ycbefmb(ILI zaili)
    {
        // Same reset as the other entry points, so the checks below start from a clean status.
        fm1sttu1 = 0;
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;
        // Refuses a close while another open or close holds RCBBLOCK.
        if ((fm1opnst & FMB1cm.RCBBLOCK) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "BLOCKED CLOSE");
            return -1;
        }
        // A null work area means the file is already closed, since a successful close and the
        // error paths set fm1fwa to null.
        if (fm1fwa == null)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "DUPLICATE CLOSE");
            return -1;
        }
        // A file marked FW_UNOPEN by yobsechk cannot be closed. On success this method sets
        // RCBBLOCK, which ycaffmb clears when the close completes.
        if ((((FWAvr)fm1fwa).fwxsttus & FW_UNOPEN) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "UNOPENED CLOSE PROCESS");
            return -1;
        }
        //*
        fm1opnst |= FMB1cm.RCBBLOCK;
        //*
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*          CLOSE RETURN CODE CHECK                          *
    //*-----------------------------------------------------------*
    private int ycbsechk(ILI zaili, int zaocrtn)
    {
        // As in yobsechk, the detail code is fetched only for a nonzero IOclose result, and 0 is
        // accepted.
        if (zaocrtn != 0)
            switch (RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR", 0))
            {
                case 0:
                    break;
                // Detail codes are read per call: 32545 means no space here but a thread-sync
                // error in yioerr.
                case 32545:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "NO SPACE AT CLOSE");
                    return -1;
                case 32551:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ABANDONED OPEN/CLOSE");
                    return -1;
                case 32552:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC TIMEOUT OPEN/CLOSE");
                    return -1;
                case 32553:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ERROR OPEN/CLOSE");
                    return -1;
                case 32546:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "PERMANENT ERROR AT OPEN/CLOSE");
                    return -1;
                default:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "UNKNOWN CLOSE ERROR");
                    return -1;
            }
        //*
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*    AFTER CLOSE PROCESS (NORMAL)                           *
    //*-----------------------------------------------------------*
    private int ycaffmb(ILI zaili)
    {
        // Finishes a good close; a recorded status goes to JMP5IOER with abend 506 when that
        // returns nonzero.
        if (fm1intfs != 0)
        {
            if (FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this) != 0)
            {
                Abend.JMP1ABND(zaili.ILIRCBA, 506, (string)null);
            }
        }
        //*
        if ((fm1stprm[1] & 8) != 0)
        {
            // Bit 8 of the second statement parameter byte sets RCBLOCK, after which yobefmb
            // refuses every further OPEN of this file.
            fm1opnst |= FMB1cm.RCBLOCK;
        }
        //*
        fm1fwa!.fwacmdnm = FM1CLOS;
        // RCBBLOCK brackets the release of the work area. Then RCBOPND is cleared and fm1omode is
        // set to 0, so a later CLOSE reports a duplicate close and later record operations report
        // the file as not opened.
        fm1opnst |= FMB1cm.RCBBLOCK;
        FileCommon.IOcmfwa(zaili, this, FMB1cm.CMFWAFR);
        fm1fwa = null;
        fm1opnst = (byte)(fm1opnst & ~FMB1cm.RCBBLOCK);
        fm1opnst = (byte)(fm1opnst & ~FMB1cm.RCBOPND);
        // Mode 0 matches none of the modes the record before-checks accept.
        fm1omode = 0;
        //*
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*    AFTER CLOSE PROCESS (ERROR)                            *
    //*-----------------------------------------------------------*
    private int ycaferr(ILI zaili)
    {
        // A close that failed still releases the work area; RCBBLOCK is set before the release and
        // is not cleared on this path.
        if (fm1fwa != null)
        {
            fm1opnst |= FMB1cm.RCBBLOCK;
            FileCommon.IOcmfwa(zaili, this, FMB1cm.CMFWAFR);
            fm1fwa = null;
        }
        else if (zaili.ILIRCBA.RCBWPCBA.PCBBCFDC && fm1insch == "NOT-OPENED")
        {
            // With no work area, the PCBBCFDC flag set and fm1insch holding "NOT-OPENED", the
            // failed close is accepted as success without calling JMP5IOER.
            return LCTRUE;
        }
        //*
        if (FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this) == 0)
        {
            // Abends with 506 when JMP5IOER returns 0.
            Abend.JMP1ABND(zaili.ILIRCBA, 506, (string)null);
        }
        //*
        return LCFALSE;
    }

    //*-----------------------------------------------------------*
    //*   CLOSE(NOT CALL) PROCEDURE                               *
    //*-----------------------------------------------------------*
    public override int JMP5CLSI(ILI zaili)
    {
        // Closes only when a work area exists and no open or close holds RCBBLOCK; otherwise it
        // returns 0 and does nothing.
        int zargvl = 0;
        //*
        if (fm1fwa != null && (fm1opnst & FMB1cm.RCBBLOCK) == 0)
        {
            zargvl = JMP5CLOS(zaili);
        }
        //*
        return zargvl;
    }

    //*-----------------------------------------------------------*
    //*   UNLOCK PROCEDURE                                        *
    //*-----------------------------------------------------------*
    public override int JMP5ULCK(ILI zaili)
    {
        //*
        int zargvl = yubefmb(zaili);
        //*
        if ((fm1sttu2 & FileCommon.FC1SCND) == 0)
        {
            // The unlock runs only when yubefmb recorded nothing; its result is not checked here,
            // and FC1STPS decides the outcome below.
            RecordFileCommon.IOunlock(zaili.ILIRCBA, this);
        }
        //*
        if ((fm1sttu2 & FileCommon.FC1STPS) != 0)
        {
            // A stopped status overrides yubefmb's result with LCFALSE after JMP5IOER has been
            // called.
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            zargvl = LCFALSE;
        }
        //*
        return zargvl;
    }

    //*-----------------------------------------------------------*
    //*           BEFORE UNLOCK PROCESS                           *
    //*-----------------------------------------------------------*
    private int yubefmb(ILI zaili)
    {
        // Same reset as the other entry points.
        fm1sttu1 = 0;
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;
        if ((fm1opnst & FMB1cm.RCBBLOCK) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "BLOCKED UNLOCK");
            return LCFALSE;
        }
        // A null work area means the file was never opened or is already closed.
        if (fm1fwa == null)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "NOT-OPENED");
            return LCFALSE;
        }
        // A file marked FW_UNOPEN by yobsechk is reported as not existing.
        if ((((FWAvr)fm1fwa).fwxsttus & FW_UNOPEN) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "FILE NOT EXISTED");
            return LCFALSE;
        }
        //*
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  READ PROCEDURE                                           *
    //*-----------------------------------------------------------*
    public override int JMP5READ(ILI zaili)
    {
        //*
        fm1sttu1 = 0;
        // Same reset as the other entry points; yrbelerr must pass before fm1fwa is touched, since
        // it may be null when the file is not open.
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;
        //*
        int zargvl = yrbelerr(zaili);
        // A refused READ calls JMP5IOER and returns without changing the work area or the command
        // history.
        if (zargvl != LCTRUE)
        {
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return LCFALSE;
        }
        //*
        ((FWAvr)fm1fwa!).fwxcmdnm = fm1fwa!.fwacmdnm;
        // The previous command is kept in fwxcmdnm and fwacmdnm becomes 'E' until a helper
        // succeeds and stores FM1READ. This is what lets REWRITE and DELETE check that a READ came
        // just before: after a failed READ the saved command is 'E'.
        fm1fwa.fwacmdnm = 'E';
        //*
        if ((((FWAvr)fm1fwa).fwxsttus & FW_UNOPEN) != 0)
        {
            // FW_UNOPEN is tested first, whatever the access mode.
            zargvl = yrdinunc(zaili);
        }
        else if (fm2acmod == FC2SQN)
        {
            // Sequential access reads the next record only.
            zargvl = yrdinsq(zaili);
        }
        else if (fm2acmod == FC2DYN)
        {
            // Dynamic access reads next or by key depending on SP2STOK.
            zargvl = yrdindy(zaili);
        }
        else
        {
            // Any other access mode reads by key.
            zargvl = yrdinrn(zaili);
        }
        //*
        return zargvl;
    }

    //*-----------------------------------------------------------*
    //*  INPUT PROCESS (SEQUENTIAL ACCESS)                        *
    //*-----------------------------------------------------------*
    private int yrdinsq(ILI zaili)
    {
        // FW_ATEND is set by yioerr, ykeyerr or yrdinunc; once set, sequential reads are refused
        // until a START or keyed read clears it.
        if ((fm1fwa!.fwasttus & FW_ATEND) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AFTER AT END");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        // FW_NEXTREC must be set by a successful OPEN, READ or START. It is cleared below and
        // restored only on success, so a failed read leaves the position undefined, except for a
        // locked record, where yioerr sets it again so the read can be retried.
        if ((((FWAvr)fm1fwa).fwxsttus & FW_NEXTREC) == 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AT UNDEFINED CRP");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        ((FWAvr)fm1fwa).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_NEXTREC);
        ((FWAvr)fm1fwa).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_CALLIO);
        //*
        uint zagacbtn;
        uint zafrplptn;
        // The request word depends only on whether the file is open for input.
        if (fm1omode == FMB1cm.OPMINPT)
        {
            zagacbtn = 278216704u;
            zafrplptn = 0;
        }
        else
        {
            zagacbtn = 274022400u;
            zafrplptn = 0;
        }
        // When both SP2ASQRD and SP2LOCKX are set, one value is added to zafrplptn; when only
        // SP2LOCKX is set, a different one is.
        if ((fm1stprm[1] & (SP2ASQRD + SP2LOCKX)) == (SP2ASQRD + SP2LOCKX))
        {
            zafrplptn += 524288u;
        }
        else if ((fm1stprm[1] & SP2LOCKX) == SP2LOCKX)
        {
            zafrplptn += 262144u;
        }
        //*
        int zaocrtn = RecordFileCommon.IOget(zaili.ILIRCBA, fm1fwa, zagacbtn, zafrplptn, (int)0);
        // Any nonzero result goes to yioerr, which reports it and always returns -1.
        if (zaocrtn != 0)
        {
            yioerr(zaili, zaocrtn);
            return -1;
        }
        //*
        if ((fm2flag4 & NF142C) != 0)
        {
            ((FWAvr)fm1fwa).fwrarg = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "RECNUM", 0);
            //*
            if (ysetrkey(zaili) != 0)
            {
                // With NF142C set, the RECNUM of the record just read is stored in fwrarg and
                // written back into the relative key. If ysetrkey fails, the method returns before
                // FW_NEXTREC is restored.
                return -1;
            }
        }
        //*
        if ((fm2flag2 & NF167T) != 0)
        {
            // With NF167T set, fm1crecl takes the RECLEN of the record just read.
            fm1crecl = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "RECLEN", 0);
        }
        ((FWAvr)fm1fwa).fwxsttus |= FW_NEXTREC;
        ((FWAvr)fm1fwa).fwxsttus |= FW_CALLIO;
        // FM1READ here is what the REWRITE and DELETE sequence checks look for.
        fm1fwa.fwacmdnm = FM1READ;
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  INPUT PROCESS (DYNAMIC ACCESS)                           *
    //*-----------------------------------------------------------*
    private int yrdindy(ILI zaili)
    {
        // SP2STOK clear means a read of the next record with the same guards as yrdinsq; set means
        // a read by the relative key through ysetarg.
        if ((fm1stprm[1] & SP2STOK) == 0)
        {
            if ((fm1fwa!.fwasttus & FW_ATEND) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AFTER AT END");
                FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
                return -1;
            }
            if ((((FWAvr)fm1fwa).fwxsttus & FW_NEXTREC) == 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AT UNDEFINED CRP");
                FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
                return -1;
            }
            ((FWAvr)fm1fwa).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_NEXTREC);
            ((FWAvr)fm1fwa).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_CALLIO);
        }
        else
        {
            ((FWAvr)fm1fwa!).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_NEXTREC);
            ((FWAvr)fm1fwa).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_CALLIO);
            // A keyed read clears FW_ATEND, so reading next after it starts from the record found.
            fm1fwa.fwasttus = (byte)(fm1fwa.fwasttus & ~FW_ATEND);
            // A bad key has already been reported by ykeyerr inside ysetarg.
            if (ysetarg(zaili) != 0)
            {
                return -1;
            }
        }
        uint zagacbtn;
        uint zafrplptn;
        // The keyed pair of request words is the same as yrdinrn uses.
        if ((fm1stprm[1] & SP2STOK) == 0)
        {
            if (fm1omode == FMB1cm.OPMINPT)
            {
                zagacbtn = 278200320u;
                zafrplptn = 0;
            }
            else
            {
                zagacbtn = 274006016u;
                zafrplptn = 0;
            }
        }
        else if (fm1omode == FMB1cm.OPMINPT)
        {
            zagacbtn = 143982592u;
            zafrplptn = 0;
        }
        else
        {
            zagacbtn = 139788288u;
            zafrplptn = 0;
        }
        // The lock bits are added exactly as in yrdinsq.
        if ((fm1stprm[1] & (SP2ASQRD + SP2LOCKX)) == (SP2ASQRD + SP2LOCKX))
        {
            zafrplptn += 524288u;
        }
        else if ((fm1stprm[1] & SP2LOCKX) == SP2LOCKX)
        {
            zafrplptn += 262144u;
        }
        //*
        if ((fm1stprm[1] & 1) != 0)
        {
            // Bit 1 of the second statement parameter byte chooses which of two bits goes into the
            // request word.
            zagacbtn |= 8192u;
        }
        else
        {
            zagacbtn |= 16384u;
        }
        //*
        int zaocrtn = RecordFileCommon.IOget(zaili.ILIRCBA, fm1fwa, zagacbtn, zafrplptn, (int)0);
        // Errors go through yioerr, which always returns -1.
        if (zaocrtn != 0)
        {
            yioerr(zaili, zaocrtn);
            return -1;
        }
        ((FWAvr)fm1fwa).fwrarg = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "RECNUM", 0);
        ((FWAvr)fm1fwa).fwrrksa = ((FWAvr)fm1fwa).fwrarg;
        ((FWAvr)fm1fwa).fwxsvstm = FM1READ;
        // fwrarg and fwrrksa now hold the RECNUM just read, which REWRITE and DELETE compare with
        // the next key. The relative key is rewritten only for reads of the next record with
        // NF142C set; a keyed read leaves the key as the program gave it.
        if ((fm1stprm[1] & SP2STOK) == 0 && (fm2flag4 & NF142C) != 0)
        {
            if (ysetrkey(zaili) != 0)
            {
                return -1;
            }
        }
        //*
        if ((fm2flag2 & NF167T) != 0)
        {
            // With NF167T set, fm1crecl takes the RECLEN of the record just read.
            fm1crecl = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "RECLEN", 0);
        }
        ((FWAvr)fm1fwa).fwxsttus |= FW_NEXTREC;
        ((FWAvr)fm1fwa).fwxsttus |= FW_CALLIO;
        fm1fwa.fwacmdnm = FM1READ;
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  INPUT PROCESS (RANDOM ACCESS)                            *
    //*-----------------------------------------------------------*
    private int yrdinrn(ILI zaili)
    {
        // Random reads take the record number from the key and leave FW_NEXTREC and FW_ATEND as
        // they are.
        if (ysetarg(zaili) != 0)
        {
            return -1;
        }
        //*
        uint zagacbtn;
        uint zafrplptn;
        // The request words are the same as the keyed branch of yrdindy.
        if (fm1omode == FMB1cm.OPMINPT)
        {
            zagacbtn = 143982592u;
            zafrplptn = 0;
        }
        else
        {
            zagacbtn = 139788288u;
            zafrplptn = 0;
        }
        if ((fm1stprm[1] & (SP2ASQRD + SP2LOCKX)) == (SP2ASQRD + SP2LOCKX))
        {
            zafrplptn += 524288u;
        }
        else if ((fm1stprm[1] & SP2LOCKX) == SP2LOCKX)
        {
            zafrplptn += 262144u;
        }
        //*
        int zaocrtn = RecordFileCommon.IOget(zaili.ILIRCBA, fm1fwa, zagacbtn, zafrplptn, 0);
        // Errors go through yioerr, which always returns -1.
        if (zaocrtn != 0)
        {
            yioerr(zaili, zaocrtn);
            return -1;
        }
        //*
        ((FWAvr)fm1fwa!).fwrrksa = ((FWAvr)fm1fwa).fwrarg;
        ((FWAvr)fm1fwa).fwxsvstm = FM1READ;
        // With NF167T set, fm1crecl takes the RECLEN of the record just read; fwrrksa already
        // holds the key read.
        if ((fm2flag2 & NF167T) != 0)
        {
            fm1crecl = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "RECLEN", 0);
        }
        fm1fwa.fwacmdnm = FM1READ;
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  INPUT PROCESS (UNOPNED)                                  *
    //*-----------------------------------------------------------*
    private int yrdinunc(ILI zaili)
    {
        // Every READ on a file marked FW_UNOPEN fails here. A read of the next record first
        // applies the usual sequence guards; a keyed read skips them.
        if ((fm1stprm[1] & SP2STOK) == 0)
        {
            if ((fm1fwa!.fwasttus & FW_ATEND) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AFTER AT END");
                FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
                return -1;
            }
            if ((((FWAvr)fm1fwa).fwxsttus & FW_NEXTREC) == 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AT UNDEFINED CRP");
                FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
                return -1;
            }
            // Setting FW_ATEND means the first read of the missing file reports an unopened file
            // and any further one reports a read after end.
            fm1fwa.fwasttus |= FW_ATEND;
            ((FWAvr)fm1fwa).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_NEXTREC);
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AT UNOPENED FILE");
        }
        else
        {
            // A keyed read clears FW_ATEND and FW_NEXTREC, so a following read of the next record
            // fails with an undefined position.
            fm1fwa!.fwasttus = (byte)(fm1fwa.fwasttus & ~FW_ATEND);
            ((FWAvr)fm1fwa).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_NEXTREC);
            FileCommon.IOerror(zaili.ILIRCBA, this, "R-READ AT UNOPENED VSAM");
        }
        // Both branches end with JMP5IOER and LCFALSE.
        FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
        return LCFALSE;
    }

    //*-----------------------------------------------------------*
    //*           BEFORE READ/START PROCESS                       *
    //*-----------------------------------------------------------*
    private int yrbelerr(ILI zaili)
    {
        // Also used by READ only; START has its own check in ystbelerr.
        if ((fm1opnst & FMB1cm.RCBBLOCK) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
            return -1;
        }
        // An open file must be in input or I-O mode to be read.
        if ((fm1opnst & FMB1cm.RCBOPND) == FMB1cm.RCBOPND)
        {
            if (fm1omode != FMB1cm.OPMINPT && fm1omode != FMB1cm.OPMIO)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR READ/START");
                // fm1insch tells the two refusals apart; "OPEN-MODE " keeps a trailing blank so it
                // is the same length as "NOT-OPENED".
                fm1insch = "OPEN-MODE ";
                return -1;
            }
        }
        else
        {
            // A file that is not open gets the same message but the "NOT-OPENED" marker.
            FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR READ/START");
            fm1insch = "NOT-OPENED";
            return -1;
        }
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  WRITE PROCEDURE                                          *
    //*-----------------------------------------------------------*
    public override int JMP5WRIT(ILI zaili)
    {
        //*
        fm1sttu1 = 0;
        // Same reset as the other entry points; ywbelerr must pass before fm1fwa is touched.
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;
        //*
        int zargvl = ywbelerr(zaili);
        if (zargvl != LCTRUE)
        {
            // The JMP5IOER result is stored but the method returns LCFALSE.
            zargvl = FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return LCFALSE;
        }
        //*
        ((FWAvr)fm1fwa!).fwxcmdnm = fm1fwa!.fwacmdnm;
        // Same command-history step as READ: fwacmdnm reads 'E' until a write succeeds.
        fm1fwa.fwacmdnm = 'E';
        //*
        if (fm2acmod == FC2SQN)
        {
            zargvl = ywrotsq(zaili);
        }
        else
        {
            // Dynamic and random access share one write path that takes the record number from the
            // key.
            zargvl = ywrotdy(zaili);
        }
        //*
        return zargvl;
    }

    //*-----------------------------------------------------------*
    //*  OUTPUT PROCESS (SEQUENTIAL ACCESS)                        *
    //*-----------------------------------------------------------*
    private int ywrotsq(ILI zaili)
    {
        // FW_NOSPAC is set by yioerr on a no-space result or by ykeyerr; once set, sequential
        // writes are refused.
        if ((fm1fwa!.fwasttus & FW_NOSPAC) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-WRITE AFTER NO SPACE");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        // The record length must lie between 1 and fm2maxrl.
        if (fm1crecl > fm2maxrl)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "EXCEED PUT RECORD LENGTH");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        else if (fm1crecl <= 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID RECLEN");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }

        // fwrwksa is the last record number written. If it has already reached fwrkymax, the next
        // one would not fit the key: with a 2-digit key, after record 99 ykeyerr(ZCKEWRSQ) is
        // called, which returns 0 and lets the write go on only under the 68 or 74 flag and
        // otherwise sets FW_NOSPAC.
        if (((FWAvr)fm1fwa).fwrwksa >= ((FWAvr)fm1fwa).fwrkymax)
        {
            if (ykeyerr(zaili, ZCKEWRSQ) != 0)
            {
                return -1;
            }
        }
        //*
        uint zagacbtn = 276889600u;
        uint zafrplptn = 0;
        //*
        int zaocrtn = RecordFileCommon.IOput(zaili.ILIRCBA, fm1fwa, zagacbtn, zafrplptn, fm1crecl, 0);
        // Errors go through yioerr, which always returns -1.
        if (zaocrtn != 0)
        {
            yioerr(zaili, zaocrtn);
            return -1;
        }
        //*
        if ((fm2flag4 & NF142C) != 0)
        {
            ((FWAvr)fm1fwa).fwrarg = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "RECNUM", 0);
            //*
            if (ysetrkey(zaili) != 0)
            {
                // With NF142C set, the RECNUM just written is stored in fwrarg and copied into the
                // relative key.
                return -1;
            }
        }
        //*
        ((FWAvr)fm1fwa).fwrwksa = ((FWAvr)fm1fwa).fwrarg;
        // fwrwksa takes fwrarg for the next capacity check; when NF142C is clear, fwrarg was not
        // refreshed by this write.
        fm1fwa.fwacmdnm = FM1WRIT;
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  OUTPUT PROCESS (DYNAMIC/RANDOM ACCESS)                   *
    //*-----------------------------------------------------------*
    private int ywrotdy(ILI zaili)
    {
        // The record length must lie between 1 and fm2maxrl.
        if (fm1crecl > fm2maxrl)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "EXCEED PUT RECORD LENGTH");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        else if (fm1crecl <= 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID RECLEN");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        //*
        ((FWAvr)fm1fwa!).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_CALLIO);
        //*
        if (ysetarg(zaili) != 0)
        {
            // A key error returns with FW_CALLIO still cleared.
            return -1;
        }
        //*
        uint zagacbtn = 143720448u;
        uint zafrplptn = 0;
        //*
        int zaocrtn = RecordFileCommon.IOput(zaili.ILIRCBA, fm1fwa, zagacbtn, zafrplptn, fm1crecl, 0);
        // FW_CALLIO stays cleared on failure and is set again only after a successful write.
        if (zaocrtn != 0)
        {
            ((FWAvr)fm1fwa!).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_CALLIO);
            yioerr(zaili, zaocrtn);
            return -1;
        }
        //*
        ((FWAvr)fm1fwa).fwxsttus |= FW_CALLIO;
        // FM1WRIT in fwacmdnm makes a following REWRITE or DELETE fail the sequential read-first
        // check.
        fm1fwa.fwacmdnm = FM1WRIT;
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*           BEFORE WRITE PROCESS                            *
    //*-----------------------------------------------------------*
    private int ywbelerr(ILI zaili)
    {
        // A file held by an open or close is unusable.
        if ((fm1opnst & FMB1cm.RCBBLOCK) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
            return -1;
        }
        if ((fm1opnst & FMB1cm.RCBOPND) == FMB1cm.RCBOPND)
        {
            // WRITE is refused in input mode and, in I-O mode, only for sequential access; any
            // other open mode is accepted.
            if (fm1omode == FMB1cm.OPMINPT || (fm1omode == FMB1cm.OPMIO && fm2acmod == FC2SQN))
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR WRITE");
                fm1insch = "OPEN-MODE ";
                return -1;
            }
        }
        else
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR WRITE");
            fm1insch = "NOT-OPENED";
            return -1;
        }
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  REWRITE PROCEDURE                                        *
    //*-----------------------------------------------------------*
    public override int JMP5RWRT(ILI zaili)
    {
        //*
        fm1sttu1 = 0;
        // Same reset as the other entry points; yrwbelerr must pass before fm1fwa is touched.
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;
        //*
        int zargvl = yrwbelerr(zaili);
        if (zargvl != LCTRUE)
        {
            zargvl = FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return LCFALSE;
        }
        //*
        ((FWAvr)fm1fwa!).fwxcmdnm = fm1fwa!.fwacmdnm;
        fm1fwa.fwacmdnm = 'E';
        //*
        if (fm2acmod == FC2SQN)
        {
            // Sequential REWRITE needs the READ just before it; dynamic and random REWRITE take
            // the record from the key.
            zargvl = yrwiosq(zaili);
        }
        else
        {
            zargvl = yrwiody(zaili);
        }
        //*
        return zargvl;
    }

    //*-----------------------------------------------------------*
    //*  I/O PROCESS (SEQUENTIAL ACCESS)                          *
    //*-----------------------------------------------------------*
    private int yrwiosq(ILI zaili)
    {
        // fwxcmdnm holds the command before this one. READ then REWRITE passes, but READ, REWRITE,
        // REWRITE fails on the second, which sees FM1REWRT.
        if (((FWAvr)fm1fwa!).fwxcmdnm != FM1READ)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-REWRITE SEQUENCE ERROR");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        //*
        if (fm1crecl > fm2maxrl)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "EXCEED PUT RECORD LENGTH");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        else if (fm1crecl <= 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID RECLEN");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        //*
        uint zagacbtn = 272695296u;
        // The same request word pair is used by sequential DELETE.
        uint zafrplptn = 2147483648u;
        //*
        int zaocrtn = RecordFileCommon.IOput(zaili.ILIRCBA, fm1fwa, zagacbtn, zafrplptn, fm1crecl, 0);
        if (zaocrtn != 0)
        {
            yioerr(zaili, zaocrtn);
            return -1;
        }
        //*
        fm1fwa.fwacmdnm = FM1REWRT;
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  I/O PROCESS (DYNAMIC/RANDOM ACCESS)                      *
    //*-----------------------------------------------------------*
    private int yrwiody(ILI zaili)
    {
        // The record length must lie between 1 and fm2maxrl.
        if (fm1crecl > fm2maxrl)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "EXCEED PUT RECORD LENGTH");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        else if (fm1crecl <= 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID RECLEN");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        //*
        if (ysetarg(zaili) != 0)
        {
            return -1;
        }
        //*
        uint zagacbtn, zafrplptn;
        // The first word pair is used unless the last command was READ, the key equals the record
        // last read (fwrrksa) and access is not random. After a dynamic READ of record 7, a
        // REWRITE with key 7 takes the second pair and one with key 8 takes the first.
        if (((FWAvr)fm1fwa!).fwxcmdnm != FM1READ || ((FWAvr)fm1fwa).fwrrksa != ((FWAvr)fm1fwa).fwrarg || fm2acmod == FC2RND)
        {
            zagacbtn = 139526144u;
            zafrplptn = 0;
        }
        else
        {
            zagacbtn = 273743872u;
            zafrplptn = 2147483648u;
        }
        //*
        int zaocrtn = RecordFileCommon.IOput(zaili.ILIRCBA, fm1fwa, zagacbtn, zafrplptn, fm1crecl, 0);
        if (zaocrtn != 0)
        {
            yioerr(zaili, zaocrtn);
            return -1;
        }
        //*
        fm1fwa.fwacmdnm = FM1REWRT;
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*           BEFORE REWRITE PROCESS                          *
    //*-----------------------------------------------------------*
    private int yrwbelerr(ILI zaili)
    {
        // A file held by an open or close is unusable.
        if ((fm1opnst & FMB1cm.RCBBLOCK) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
            return -1;
        }
        if ((fm1opnst & FMB1cm.RCBOPND) == FMB1cm.RCBOPND)
        {
            // Only I-O mode allows REWRITE; DELETE applies the same rule in ydlbelerr.
            if (fm1omode != FMB1cm.OPMIO)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR REWRITE/DELETE");
                fm1insch = "OPEN-MODE ";
                return -1;
            }
        }
        else
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR REWRITE/DELETE");
            fm1insch = "NOT-OPENED";
            return -1;
        }
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  DELETE PROCEDURE                                         *
    //*-----------------------------------------------------------*
    public override int JMP5DELT(ILI zaili)
    {
        //*
        fm1sttu1 = 0;
        // Same reset as the other entry points; ydlbelerr must pass before fm1fwa is touched.
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;
        //*
        int zargvl = ydlbelerr(zaili);
        if (zargvl != LCTRUE)
        {
            zargvl = FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return LCFALSE;
        }
        //*
        ((FWAvr)fm1fwa!).fwxcmdnm = fm1fwa!.fwacmdnm;
        fm1fwa.fwacmdnm = 'E';
        //*
        if (fm2acmod == FC2SQN)
        {
            // Sequential DELETE needs the READ just before it; unlike REWRITE, neither path checks
            // a record length.
            zargvl = ydliosq(zaili);
        }
        else
        {
            zargvl = ydliody(zaili);
        }
        //*
        return zargvl;
    }

    //*-----------------------------------------------------------*
    //*  DELETE PROCESS (SEQUENTIAL ACCESS)                       *
    //*-----------------------------------------------------------*
    private int ydliosq(ILI zaili)
    {
        // Same read-first rule as sequential REWRITE, checked on the command saved by JMP5DELT.
        if (((FWAvr)fm1fwa!).fwxcmdnm != FM1READ)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-DELETE SEQUENCE ERROR");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        //*
        uint zagacbtn = 272695296u;
        // The same word pair as sequential REWRITE.
        uint zafrplptn = 2147483648u;
        //*
        int zaocrtn = RecordFileCommon.IOerase(zaili.ILIRCBA, fm1fwa, zagacbtn, zafrplptn, 0);
        if (zaocrtn != 0)
        {
            yioerr(zaili, zaocrtn);
            return -1;
        }
        //*
        fm1fwa.fwacmdnm = FM1DELET;
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  DELETE PROCESS (DYNAMIC/RANDOM ACCESS)                   *
    //*-----------------------------------------------------------*
    private int ydliody(ILI zaili)
    {
        // The record to delete comes from the relative key; a bad key has already been reported.
        if (ysetarg(zaili) != 0)
        {
            return -1;
        }
        //*
        uint zagacbtn;
        uint zafrplptn;
        // The same choice as in yrwiody: the second pair only when the key matches the record just
        // read by a non-random READ.
        if (((FWAvr)fm1fwa!).fwxcmdnm != FM1READ || ((FWAvr)fm1fwa).fwrrksa != ((FWAvr)fm1fwa).fwrarg || fm2acmod == FC2RND)
        {
            zagacbtn = 139526144u;
            zafrplptn = 0;
        }
        else
        {
            zagacbtn = 273743872u;
            zafrplptn = 2147483648u;
        }
        //*
        int zaocrtn = RecordFileCommon.IOerase(zaili.ILIRCBA, fm1fwa, zagacbtn, zafrplptn, 0);
        if (zaocrtn != 0)
        {
            yioerr(zaili, zaocrtn);
            return -1;
        }
        //*
        fm1fwa.fwacmdnm = FM1DELET;
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*           BEFORE DELETE PROCESS                           *
    //*-----------------------------------------------------------*
    private int ydlbelerr(ILI zaili)
    {
        if ((fm1opnst & FMB1cm.RCBBLOCK) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
            return -1;
        }
        if ((fm1opnst & FMB1cm.RCBOPND) == FMB1cm.RCBOPND)
        {
            // Only I-O mode allows DELETE.
            if (fm1omode != FMB1cm.OPMIO)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR REWRITE/DELETE");
                fm1insch = "OPEN-MODE ";
                return -1;
            }
        }
        else
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR REWRITE/DELETE");
            fm1insch = "NOT-OPENED";
            return -1;
        }
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  START PROCEDURE                                          *
    //*-----------------------------------------------------------*
    public override int JMP5STRT(ILI zaili)
    {
        // Same reset as the other entry points.
        fm1sttu1 = 0;
        fm1sttu2 = 0;
        fm1intfs = 0;
        fm1insch = null;
        fm1excep = null;
        // ystbelerr refuses files that are not open, not in input or I-O mode, or not in
        // sequential or dynamic access.
        if (ystbelerr(zaili) != LCTRUE)
        {
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
            return -1;
        }
        ((FWAvr)fm1fwa!).fwxcmdnm = fm1fwa!.fwacmdnm;
        // fwacmdnm reads 'E' until START succeeds and stores FM1START.
        fm1fwa.fwacmdnm = 'E';
        // A file marked FW_UNOPEN goes to ystinunc, which always fails; otherwise the file is
        // positioned by ystinsq.
        return ((((FWAvr)fm1fwa).fwxsttus & FW_UNOPEN) != 0
          && fm2acmod != FC2RND) ? ystinunc(zaili) : ystinsq(zaili);
    }

    //*-----------------------------------------------------------*
    //*  STAET PROCESS (NORMAL)                                   *
    //*-----------------------------------------------------------*
    private int ystinsq(ILI zaili)
    {
        ((FWAvr)fm1fwa!).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_NEXTREC);
        ((FWAvr)fm1fwa).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_CALLIO);
        // The position is cleared before the key is checked, so a START that fails leaves
        // FW_NEXTREC clear and the next sequential read reports an undefined position.
        fm1fwa.fwasttus = (byte)(fm1fwa.fwasttus & ~FW_ATEND);
        // The start point comes from the relative key.
        if (ysetarg(zaili) != LCTRUE)
        {
            return LCFALSE;
        }
        //*
        uint zagacbtn = 0;
        uint zafrplptn = 0;
        // Bits 16, 32 and 64 of the second statement parameter byte pick the request words. Only
        // the combinations 0, 32, 64, 96 and 112 have arms; any other leaves both words at 0 for
        // IOpoint.
        switch (fm1stprm[1] & 112)
        {
            case 0:
                if (fm1omode == FMB1cm.OPMINPT)
                {
                    zagacbtn = 277872640u;
                    zafrplptn = 0;
                }
                else
                {
                    zagacbtn = 273678336u;
                    zafrplptn = 0;
                }
                break;
            case 32:
                if (fm1omode == FMB1cm.OPMINPT)
                {
                    zagacbtn = 277348352u;
                    zafrplptn = 0;
                }
                else
                {
                    zagacbtn = 273154048u;
                    zafrplptn = 0;
                }
                break;
            // The only mode-dependent arm that also sets zafrplptn.
            case 64:
                if (fm1omode == FMB1cm.OPMINPT)
                {
                    zagacbtn = 276824064u;
                    zafrplptn = 134217728u;
                }
                else
                {
                    zagacbtn = 272629760u;
                    zafrplptn = 134217728u;
                }
                break;
            // The two remaining arms use one request word for every open mode and differ only in
            // zafrplptn.
            case 112:
                zagacbtn = 268435456u;
                zafrplptn = 67108864u;
                break;
            case 96:
                zagacbtn = 268435456u;
                zafrplptn = 33554432u;
                break;
        }
        //*
        int zaocrtn = RecordFileCommon.IOpoint(zaili.ILIRCBA, fm1fwa, zagacbtn, zafrplptn, 0);
        // Errors go through yioerr, which always returns -1.
        if (zaocrtn != 0)
        {
            yioerr(zaili, zaocrtn);
            return -1;
        }
        //*
        ((FWAvr)fm1fwa).fwrrksa = ((FWAvr)fm1fwa).fwrarg;
        ((FWAvr)fm1fwa).fwxsttus |= FW_NEXTREC;
        ((FWAvr)fm1fwa).fwxsttus |= FW_CALLIO;
        // After a good START, fwrrksa holds the key, and FW_NEXTREC and FW_CALLIO are set so the
        // next sequential read goes on from the positioned record.
        fm1fwa.fwacmdnm = FM1START;
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*  STAET PROCESS (UNOPNED)                                  *
    //*-----------------------------------------------------------*
    private int ystinunc(ILI zaili)
    {
        // Clears FW_ATEND and FW_NEXTREC, so after this failure the next sequential read of the
        // missing file fails with an undefined position.
        fm1fwa!.fwasttus = (byte)(fm1fwa.fwasttus & ~FW_ATEND);
        ((FWAvr)fm1fwa).fwxsttus = (ushort)(((FWAvr)fm1fwa).fwxsttus & ~FW_NEXTREC);
        FileCommon.IOerror(zaili.ILIRCBA, this, "START AT UNOPENED VSAM");
        FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
        return LCFALSE;
    }

    //*-----------------------------------------------------------*
    //*           BEFORE START PROCESS                            *
    //*-----------------------------------------------------------*
    private int ystbelerr(ILI zaili)
    {
        if ((fm1opnst & FMB1cm.RCBBLOCK) != 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
            return -1;
        }
        if ((fm1opnst & FMB1cm.RCBOPND) == FMB1cm.RCBOPND)
        {
            // START needs input or I-O mode and sequential or dynamic access.
            if (((fm1omode != FMB1cm.OPMINPT && fm1omode != FMB1cm.OPMIO) || (fm2acmod != FC2SQN && fm2acmod != FC2DYN)))
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR READ/START");
                fm1insch = "OPEN-MODE ";
                return -1;
            }
        }
        else
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR READ/START");
            fm1insch = "NOT-OPENED";
            return -1;
        }
        return LCTRUE;
    }

    //*-----------------------------------------------------------*
    //*          SUPPORT FUNCTION                                 *
    //*-----------------------------------------------------------*
    private int yioerr(ILI zaili, int zartnval)
    {
        // Negative results are physical errors; positive ones map to the messages below. Every
        // path returns -1 and calls JMP5IOER once.
        if (zartnval < 0)
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "PHYSICAL I/O ERROR");
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
        }
        else
        {
            // These detail codes come from the record calls (IOget, IOput, IOerase, IOpoint); some
            // numbers mean different things in the open and close checks.
            switch (zartnval)
            {
                case 32513:
                    // 32513 becomes at-end, with FW_ATEND set, only when fm1stprm[0] is STSTART
                    // and bit 8 of fm1stprm[1] is clear; otherwise it is reported as no record
                    // found.
                    if (fm1stprm[0] == FMB1cm.STSTART && (fm1stprm[1] & 8) == 0)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA, this, "AT END CONDITION");
                        fm1fwa!.fwasttus |= FW_ATEND;
                    }
                    else
                    {
                        FileCommon.IOerror(zaili.ILIRCBA, this, "NO RECORD FOUND");
                    }
                    break;
                case 32514:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "DUPLICATE KEY");
                    break;
                case 32516:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "NO RECORD FOUND");
                    break;
                case 32517:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "EXCLUSIVE ERROR I/O");
                    break;
                case 32518:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "NO SPACE");
                    // FW_NOSPAC makes the next sequential WRITE fail at once in ywrotsq.
                    fm1fwa!.fwasttus |= FW_NOSPAC;
                    break;
                case 32520:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID RECLEN");
                    break;
                case 32529:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AT UNDEFINED CRP");
                    break;
                case 32534:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID STATEMENT FOR READ ONLY FILE");
                    break;
                case 32766:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "S-REWRITE RECLEN CHANGE");
                    break;
                case 32532:
                    // FW_NEXTREC is set again here, so a sequential READ that hit a locked record
                    // may be retried.
                    FileCommon.IOerror(zaili.ILIRCBA, this, "RECORD IS LOCKED BY ANOTHER USER");
                    ((FWAvr)fm1fwa!).fwxsttus |= FW_NEXTREC;
                    break;
                case 32533:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "PERMANENT ERROR AT I-O");
                    break;
                case 32537:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ABANDONED I-O");
                    break;
                case 32544:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC TIMEOUT I-O");
                    break;
                case 32545:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ERROR I-O");
                    break;
                default:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "UNKNOWN I/O ERROR");
                    break;
            }
            // Called once for every positive code after its message.
            FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
        }
        // Callers return -1 straight after this call, so the value is always -1.
        return -1;
    }

    //*---------------------------------------------------------------*
    //*          ARGUMENT EXTRACTION AND CHECK                        *
    //*---------------------------------------------------------------*
    private int ysetarg(ILI zaili)
    {
        // zaarg stays 0 when fr2rkyat matches no case, so such a key ends in the zero-key error
        // below.
        uint zaarg = 0;
        // Every failing branch zeroes fwrarg before calling ykeyerr and returns -1 whatever
        // ykeyerr returns.
        switch (fr2rkyat)
        {
            case FC2BINRY:
                {
                    uint zaocompt = ybintoint(out zaarg);
                    if (zaocompt != LCTRUE)
                    {
                        ((FWAvr)fm1fwa!).fwrarg = 0;
                        _ = ykeyerr(zaili, zaocompt);
                        return -1;
                    }
                    break;
                }
            case FC2COMP5:
                {
                    uint zaocompt = ycmp5toint(out zaarg);
                    if (zaocompt != LCTRUE)
                    {
                        ((FWAvr)fm1fwa!).fwrarg = 0;
                        _ = ykeyerr(zaili, zaocompt);
                        return -1;
                    }
                    break;
                }
            case FC2EXDEC:
                {
                    // The digit characters are right-aligned in an 18-byte buffer padded with '0':
                    // a 3-byte key "123" gives fifteen '0' characters followed by "123".
                    byte[] zaksdp = new byte[18];
                    ByteBlock.Set(zaksdp, (byte)'0', 18);
                    ByteBlock.Copy(zaksdp, 18 - fr2rkyln, fr1relkey!.Block, fr1relkey.Offset, fr2rkyln);
                    // The first eight positions must be '0' and the ninth at most '2', which
                    // allows ten digits with a leading digit of 0 to 2, so the value fits in a
                    // uint (at most 2,999,999,999).
                    if (ByteBlock.Compare(zaksdp, System.Text.Encoding.ASCII.GetBytes("00000000"), 8) != 0 || zaksdp[8] > 0x32)
                    {
                        ((FWAvr)fm1fwa!).fwrarg = 0;
                        _ = ykeyerr(zaili, ZCKEARGM);
                        return -1;
                    }
                    // A last byte whose high nibble is 0x5 is reported with ZCKEMINS.
                    if ((zaksdp[17] & 0xF0) == 0x50)
                    {
                       ((FWAvr)fm1fwa!).fwrarg = 0;
                        _ = ykeyerr(zaili, ZCKEMINS);
                        return -1;
                    }
                    zaarg = 0;
                    // Every byte but the last must be '0' to '9'. A byte below '0' wraps to more
                    // than 9 in the byte subtraction; a bad byte whose high nibble is not 0x3
                    // gives ZCKEINVS, otherwise ZCKEUNAN.
                    for (int iy = fr2rkyln; iy >= 2; iy--)
                    {
                        byte dnum = (byte)(zaksdp[18 - iy] - 0x30);
                        if (dnum > 9)
                        {
                            uint zaocompt;
                            if ((zaksdp[18 - iy] & 0xF0) != 0x30)
                                zaocompt = ZCKEINVS;
                            else
                                zaocompt = ZCKEUNAN;
                            ((FWAvr)fm1fwa!).fwrarg = 0;
                            _ = ykeyerr(zaili, zaocompt);
                            return -1;
                        }
                        zaarg = (zaarg * 10) + dnum;
                    }
                    // Only the low nibble of the last byte is taken as its digit; apart from the
                    // 0x5 check its high nibble is not examined.
                    var dnum0 = (byte)(zaksdp[17] & 0x0F);
                    if (dnum0 > 9)
                    {
                        ((FWAvr)fm1fwa!).fwrarg = 0;
                        _ = ykeyerr(zaili, ZCKEUNAN);
                        return -1;
                    }
                    // For "123": 1, then 12 from the loop, and 123 after the last digit.
                    zaarg = (zaarg * 10) + dnum0;
                    break;
                }
            case FC2INDEC:
                {
                    // Two decimal digits per byte, right-aligned in ten bytes; the low nibble of
                    // the last byte holds the sign and its high nibble the final digit.
                    byte[] zaksp = new byte[10];
                    ByteBlock.Set(zaksp, 0, 10);
                    ByteBlock.Copy(zaksp, 10 - fr2rkyln, fr1relkey!.Block, fr1relkey.Offset, fr2rkyln);
                    // Bytes 0 to 3 must be zero and byte 4 at most 0x02, allowing ten digits with
                    // a leading digit of 0 to 2 so the value fits in a uint.
                    if (zaksp[0] != 0 || zaksp[1] != 0 || zaksp[2] != 0 || zaksp[3] != 0 || zaksp[4] > 0x2)
                    {
                        ((FWAvr)fm1fwa!).fwrarg = 0;
                        _ = ykeyerr(zaili, ZCKEARGM);
                        return -1;
                    }
                    // A sign nibble of 0xB or 0xD is reported with ZCKEMINS; any other sign nibble
                    // is accepted.
                    if ((zaksp[9] & 0x0F) == 0x0B || (zaksp[9] & 0x0F) == 0x0D)
                    {
                        ((FWAvr)fm1fwa!).fwrarg = 0;
                        _ = ykeyerr(zaili, ZCKEMINS);
                        return -1;
                    }
                    zaarg = 0;
                    // Each byte but the last must have both nibbles at most 9 and adds two digits,
                    // high nibble first.
                    for (int iy = fr2rkyln; iy >= 2; iy--)
                    {
                        if (((zaksp[10 - iy] & 0xF0) > 0x90) || ((zaksp[10 - iy] & 0x0F) > 0x9))
                        {
                            ((FWAvr)fm1fwa!).fwrarg = 0;
                            _ = ykeyerr(zaili, ZCKEUNAN);
                            return -1;
                        }
                        zaarg = (uint)(((zaarg * 10) + ((zaksp[10 - iy] >> 4) & 0x0F)) & 0xFFFFFFFF);
                        zaarg = (uint)(((zaarg * 10) + (zaksp[10 - iy] & 0x0F)) & 0xFFFFFFFF);
                    }
                    // The last byte adds only its high nibble. A 2-byte key 0x12 0x3C gives 1, 12,
                    // then 123.
                    if ((zaksp[9] & 0xf0) > 0x90)
                    {
                        ((FWAvr)fm1fwa!).fwrarg = 0;
                        _ = ykeyerr(zaili, ZCKEUNAN);
                        return -1;
                    }
                    zaarg = (uint)(((zaarg * 10) + (zaksp[9] >> 4)) & 0xFFFFFFFF);
                    break;
                }
            case FC2COMP6:
                {
                    // Two digits per byte with no sign nibble, right-aligned in nine bytes, so the
                    // loop below takes the last byte too.
                    byte[] zapkdp = new byte[9];
                    ByteBlock.Set(zapkdp, 0, 9);
                    ByteBlock.Copy(zapkdp, 9 - fr2rkyln, fr1relkey!.Block, fr1relkey.Offset, fr2rkyln);
                    // Bytes 0 to 3 must be zero and the top digit at most 2; a top digit of 2
                    // requires every other digit to be 0, so the largest value accepted is
                    // 2,000,000,000.
                    if (zapkdp[0] != 0 || zapkdp[1] != 0 || zapkdp[2] != 0 || zapkdp[3] != 0 || ((zapkdp[4] >> 0x4) > 0x2) || (((zapkdp[4] >> 0x4) == 0x2)
                      && ((zapkdp[4] & 0x0F) != 0 || zapkdp[5] != 0 || zapkdp[6] != 0 || zapkdp[7] != 0 || zapkdp[8] != 0)))
                    {
                        ((FWAvr)fm1fwa!).fwrarg = 0;
                        _ = ykeyerr(zaili, ZCKEARGM);
                        return -1;
                    }
                    zaarg = 0;
                    // Both nibbles of each byte must be at most 9. A 2-byte key 0x01 0x23 gives 0,
                    // 1, 12, then 123.
                    for (int iy = fr2rkyln; iy >= 1; iy--)
                    {
                        if ((zapkdp[9 - iy] & 0xF0) > 0x90 || (zapkdp[9 - iy] & 0x0F) > 0x9)
                        {
                            ((FWAvr)fm1fwa!).fwrarg = 0;
                            _ = ykeyerr(zaili, ZCKEUNAN);
                            return -1;
                        }
                        zaarg = (uint)(((zaarg * 10) + ((zapkdp[9 - iy] >> 0x4) & 0x0F)) & 0xFFFFFFFF);
                        zaarg = (uint)(((zaarg * 10) + (zapkdp[9 - iy] & 0x0F)) & 0xFFFFFFFF);
                    }
                    break;
                }
        }
        //***** IF ARG = 0 *****
        if (zaarg == 0)
        {
            // Record number 0 is refused with ZCKEZERO, and fwrarg keeps its previous value.
            _ = ykeyerr(zaili, ZCKEZERO);
            return LCFALSE;
        }
        else if (zaarg > ((FWAvr)fm1fwa!).fwrkymax)
        {
            // Above fwrkymax the key is refused with ZCKEPIC; under the 68 or 74 flag ykeyerr
            // returns 0 and the number is stored anyway.
            if (ykeyerr(zaili, ZCKEPIC) != 0)
            {
                return LCFALSE;
            }
        }
        ((FWAvr)fm1fwa).fwrarg = (int)zaarg;
        return LCTRUE;
    }

    /// <summary>
    /// Writes fwrarg back into the relative key in the encoding chosen by fr2rkyat, after checking
    /// it against fwrkymax.
    /// </summary>
    private int ysetrkey(ILI zaili)
    {
        uint zaarg = (uint)((FWAvr)fm1fwa!).fwrarg;
        // An oversized number is reported with ZCKERDSQ when fm1stprm[0] is STSTART and with
        // ZCKEWRSQ otherwise; only under the 68 or 74 flag does ykeyerr return 0 so the key is
        // still written.
        if (zaarg > ((FWAvr)fm1fwa).fwrkymax)
        {
            uint zaksban;
            if (fm1stprm[0] == FMB1cm.STSTART)
            {
                zaksban = ZCKERDSQ;
            }
            else
            {
                zaksban = ZCKEWRSQ;
            }
            int zaksw = ykeyerr(zaili, zaksban);
            if (zaksw != 0)
            {
                return LCFALSE;
            }
        }
        // An unknown encoding code writes nothing and still returns LCTRUE.
        switch (fr2rkyat)
        {
            case FC2BINRY:
                yinttobin(zaarg);
                break;
            case FC2COMP5:
                yinttocmp5(zaarg);
                break;
            case FC2EXDEC:
                {
                    // Builds the digits right-aligned in an 18-byte '0'-padded buffer and copies
                    // the last fr2rkyln bytes into the key, so leading digits beyond the key
                    // length are not copied.
                    byte[] zaksdp = new byte[18];
                    ByteBlock.Set(zaksdp, (byte)'0', 18);
                    int idx = 0;
                    // 123 fills the last three positions with '3', '2', then '1', the last written
                    // after the loop.
                    while (zaarg >= 10)
                    {
                        var dnum = (byte)(zaarg % 10);
                        zaarg /= 10;
                        zaksdp[17 - idx] = (byte)(dnum + 0x30);
                        idx++;
                    }
                    zaksdp[17 - idx] = (byte)(zaarg + 0x30);
                    ByteBlock.Copy(fr1relkey!.Block, fr1relkey.Offset, zaksdp, 18 - fr2rkyln, fr2rkyln);
                    break;
                }
            case FC2INDEC:
                {
                    // Lays out two digits per byte with a sign nibble of 0xF in the last byte,
                    // then copies the last fr2rkyln bytes into the key.
                    byte[] zaksp = new byte[10];
                    ByteBlock.Set(zaksp, 0, 10);
                    zaksp[9] = 0x0F;
                    int idx = 0;
                    // Each pass puts one digit in the high nibble of the current byte and the next
                    // digit in the low nibble of the byte before it. For 123: byte 9 becomes 0x3F,
                    // byte 8 becomes 0x02, then the leftover 1 makes it 0x12.
                    while (zaarg >= 10)
                    {
                        var dnum = (byte)(zaarg % 10);
                        zaarg /= 10;
                        zaksp[9 - idx] |= (byte)(dnum << 4);
                        idx++;
                        dnum = (byte)(zaarg % 10);
                        zaarg /= 10;
                        zaksp[9 - idx] = dnum;
                    }
                    zaksp[9 - idx] |= (byte)(zaarg << 4);
                    ByteBlock.Copy(fr1relkey!.Block, fr1relkey.Offset, zaksp, 10 - fr2rkyln, fr2rkyln);
                    break;
                }
            case FC2COMP6:
                {
                    // Two digits per byte with no sign, right-aligned in nine bytes; the last
                    // fr2rkyln bytes are copied into the key.
                    byte[] zapkdp = new byte[9];
                    ByteBlock.Set(zapkdp, 0, 9);
                    int idx = 0;
                    // Each pass packs two low digits into one byte. For 123: byte 8 becomes 0x23,
                    // and the leftover 1 goes to byte 7 as 0x01.
                    while (zaarg >= 10)
                    {
                        var dnum = (byte)(zaarg % 10);
                        zaarg /= 10;
                        var tmp = (byte)(zaarg % 10);
                        zaarg /= 10;
                        zapkdp[8 - idx] = (byte)(tmp << 4 | dnum);
                        idx++;
                    }
                    // A leftover single digit is written only when nonzero, since the buffer is
                    // already zero.
                    if (zaarg > 0)
                    {
                        zapkdp[8 - idx] = (byte)zaarg;
                    }
                    ByteBlock.Copy(fr1relkey!.Block, fr1relkey.Offset, zapkdp, 9 - fr2rkyln, fr2rkyln);
                    break;
                }
        }
        return LCTRUE;
    }

    /// <summary>
    /// Reports a key error and returns -1 after JMP5IOER, except that under the 68 or 74 flag the
    /// capacity codes ZCKERDSQ, ZCKEWRSQ and ZCKEPIC return 0 without any report.
    /// </summary>
    private int ykeyerr(ILI zaili, uint zakeyerr)
    {
        // The LIALVL68 and LIALVL74 flags of the ILI argument choose between the two mappings of
        // codes to messages.
        if (zaili.ILILIAA.LIALVL68 || zaili.ILILIAA.LIALVL74)
        {
            switch (zakeyerr)
            {
                case ZCKERDSQ:
                case ZCKEWRSQ:
                case ZCKEPIC:
                    return LCTRUE;
                // Under these flags ZCKEMINS joins the zero and argument codes: a write statement
                // reports no space and sets FW_NOSPAC, others report no record found.
                case ZCKEMINS:
                case ZCKEZERO:
                case ZCKEARGM:
                    if (fm1stprm[0] == FMB1cm.STWRITE)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA, this, "NO SPACE");
                        fm1fwa!.fwasttus |= FW_NOSPAC;
                    }
                    else
                    {
                        FileCommon.IOerror(zaili.ILIRCBA, this, "NO RECORD FOUND");
                    }
                    break;
                default:
                    FileCommon.IOerror(zaili.ILIRCBA, this, "INCORRECT REL.KEY");
                    break;
            }
        }
        else if (zakeyerr == ZCKERDSQ)
        {
            // Without the flags, ZCKERDSQ sets FW_ATEND so later sequential reads fail at once.
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ RRN>REL.KEY");
            fm1fwa!.fwasttus |= FW_ATEND;
        }
        else if (zakeyerr == ZCKEWRSQ)
        {
            // ZCKEWRSQ sets FW_NOSPAC so later sequential writes fail at once.
            FileCommon.IOerror(zaili.ILIRCBA, this, "S-WRITE RRN>REL.KEY");
            fm1fwa!.fwasttus |= FW_NOSPAC;
        }
        else if (zakeyerr == ZCKEARGM || zakeyerr == ZCKEZERO)
        {
            // Without the flags, the argument and zero codes report no space for a write statement
            // but do not set FW_NOSPAC; ZCKEMINS falls to the incorrect-key message below.
            if (fm1stprm[0] == FMB1cm.STWRITE)
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "NO SPACE");
            }
            else
            {
                FileCommon.IOerror(zaili.ILIRCBA, this, "NO RECORD FOUND");
            }
        }
        else
        {
            FileCommon.IOerror(zaili.ILIRCBA, this, "INCORRECT REL.KEY");
        }
        // Every path that reaches here calls JMP5IOER and returns -1.
        FileCommon.JMP5IOER(zaili, FMB1cm.STERMIN, this);
        return -1;
    }

    /// <summary>
    /// Reads the key as a big-endian unsigned number by reversing its bytes into zaprdn for
    /// BitConverter, which gives the right value on a little-endian platform.
    /// </summary>
    private uint ybintoint(out uint zaarg)
    {
        byte[] zaprdn = new byte[4];
        zaarg = 0;
        // A length outside 1 to 8 leaves zaarg at 0, which ysetarg then reports as a zero key.
        switch (fr2rkyln)
        {
            case 1:
                zaarg = fr1relkey!.Block[fr1relkey.Offset];
                break;
            case 2:
                // For two bytes 0x01 0x02 the reversed buffer is 0x02 0x01, read as 258.
                zaprdn[0] = fr1relkey!.Block[fr1relkey.Offset + 1];
                zaprdn[1] = fr1relkey.Block[fr1relkey.Offset];
                zaarg = BitConverter.ToUInt16(zaprdn, 0);
                break;
            case 3:
                zaprdn[0] = fr1relkey!.Block[fr1relkey.Offset + 2];
                zaprdn[1] = fr1relkey.Block[fr1relkey.Offset + 1];
                zaprdn[2] = fr1relkey.Block[fr1relkey.Offset];
                zaprdn[3] = 0;
                zaarg = BitConverter.ToUInt32(zaprdn, 0);
                break;
            case 4:
                zaprdn[0] = fr1relkey!.Block[fr1relkey.Offset + 3];
                zaprdn[1] = fr1relkey.Block[fr1relkey.Offset + 2];
                zaprdn[2] = fr1relkey.Block[fr1relkey.Offset + 1];
                zaprdn[3] = fr1relkey.Block[fr1relkey.Offset];
                zaarg = BitConverter.ToUInt32(zaprdn, 0);
                break;
            case 5:
                // For 5 to 8 bytes the leading bytes must be zero and the first significant byte
                // at most 0x7F, so the value fits in 31 bits; only the lowest four bytes are
                // converted.
                if (fr1relkey!.Block[fr1relkey.Offset] != 0 || fr1relkey.Block[fr1relkey.Offset + 1] > 0x7F)
                {
                    return ZCKEARGM;
                }
                zaprdn[0] = fr1relkey.Block[fr1relkey.Offset + 4];
                zaprdn[1] = fr1relkey.Block[fr1relkey.Offset + 3];
                zaprdn[2] = fr1relkey.Block[fr1relkey.Offset + 2];
                zaprdn[3] = fr1relkey.Block[fr1relkey.Offset + 1];
                zaarg = BitConverter.ToUInt32(zaprdn, 0);
                break;
            case 6:
                if (fr1relkey!.Block[fr1relkey.Offset] != 0 || fr1relkey.Block[fr1relkey.Offset + 1] != 0 || fr1relkey.Block[fr1relkey.Offset + 2] > 0x7F)
                {
                    return ZCKEARGM;
                }
                zaprdn[0] = fr1relkey.Block[fr1relkey.Offset + 5];
                zaprdn[1] = fr1relkey.Block[fr1relkey.Offset + 4];
                zaprdn[2] = fr1relkey.Block[fr1relkey.Offset + 3];
                zaprdn[3] = fr1relkey.Block[fr1relkey.Offset + 2];
                zaarg = BitConverter.ToUInt32(zaprdn, 0);
                break;
            case 7:
                if (fr1relkey!.Block[fr1relkey.Offset] != 0 || fr1relkey.Block[fr1relkey.Offset + 1] != 0 || fr1relkey.Block[fr1relkey.Offset + 2] != 0 || fr1relkey.Block[fr1relkey.Offset + 3] > 0x7F)
                {
                    return ZCKEARGM;
                }
                zaprdn[0] = fr1relkey.Block[fr1relkey.Offset + 6];
                zaprdn[1] = fr1relkey.Block[fr1relkey.Offset + 5];
                zaprdn[2] = fr1relkey.Block[fr1relkey.Offset + 4];
                zaprdn[3] = fr1relkey.Block[fr1relkey.Offset + 3];
                zaarg = BitConverter.ToUInt32(zaprdn, 0);
                break;
            case 8:
                if (fr1relkey!.Block[fr1relkey.Offset] != 0 || fr1relkey.Block[fr1relkey.Offset + 1] != 0 || fr1relkey.Block[fr1relkey.Offset + 2] != 0 || fr1relkey.Block[fr1relkey.Offset + 3] != 0 || fr1relkey.Block[fr1relkey.Offset + 4] > 0x7F)
                {
                    return ZCKEARGM;
                }
                zaprdn[0] = fr1relkey.Block[fr1relkey.Offset + 7];
                zaprdn[1] = fr1relkey.Block[fr1relkey.Offset + 6];
                zaprdn[2] = fr1relkey.Block[fr1relkey.Offset + 5];
                zaprdn[3] = fr1relkey.Block[fr1relkey.Offset + 4];
                zaarg = BitConverter.ToUInt32(zaprdn, 0);
                break;
        }
        return LCTRUE;
    }

    /// <summary>
    /// Reads the key in the byte order BitConverter uses, with no reversal: two bytes 0x02 0x01
    /// give 258 on a little-endian platform.
    /// </summary>
    private uint ycmp5toint(out uint zaarg)
    {
        zaarg = 0;
        switch (fr2rkyln)
        {
            // A length outside 1 to 8 leaves zaarg at 0, which ysetarg then reports as a zero key.
            case 1:
                zaarg = fr1relkey!.Block[fr1relkey.Offset];
                break;
            case 2:
                // Lengths 2 and 4 are read straight from the key block at its offset.
                zaarg = BitConverter.ToUInt16(fr1relkey!.Block, fr1relkey.Offset);
                break;
            case 3:
                {
                    byte[] zaprdn = [fr1relkey!.Block[fr1relkey.Offset], fr1relkey.Block[fr1relkey.Offset + 1], fr1relkey.Block[fr1relkey.Offset + 2], 0];
                    zaarg = BitConverter.ToUInt32(zaprdn, 0);
                    break;
                }
            case 4:
                zaarg = BitConverter.ToUInt32(fr1relkey!.Block, fr1relkey.Offset);
                break;
            case 5:
                // For 5 to 8 bytes, byte 3 must be at most 0x7F and every byte after it zero, so
                // only the first four bytes carry the value.
                if (fr1relkey!.Block[fr1relkey.Offset + 3] > 0x7F || fr1relkey.Block[fr1relkey.Offset + 4] != 0)
                {
                    return ZCKEARGM;
                }
                zaarg = BitConverter.ToUInt32(fr1relkey!.Block, fr1relkey.Offset);
                break;
            case 6:
                if (fr1relkey!.Block[fr1relkey.Offset + 3] > 0x7F || fr1relkey.Block[fr1relkey.Offset + 4] != 0 || fr1relkey.Block[fr1relkey.Offset + 5] != 0)
                {
                    return ZCKEARGM;
                }
                zaarg = BitConverter.ToUInt32(fr1relkey!.Block, fr1relkey.Offset);
                break;
            case 7:
                if (fr1relkey!.Block[fr1relkey.Offset + 3] > 0x7F || fr1relkey.Block[fr1relkey.Offset + 4] != 0 || fr1relkey.Block[fr1relkey.Offset + 5] != 0 || fr1relkey.Block[fr1relkey.Offset + 6] != 0)
                {
                    return ZCKEARGM;
                }
                zaarg = BitConverter.ToUInt32(fr1relkey!.Block, fr1relkey.Offset);
                break;
            case 8:
                if (fr1relkey!.Block[fr1relkey.Offset + 3] > 0x7F || fr1relkey.Block[fr1relkey.Offset + 4] != 0 || fr1relkey.Block[fr1relkey.Offset + 5] != 0 || fr1relkey.Block[fr1relkey.Offset + 6] != 0 || fr1relkey.Block[fr1relkey.Offset + 7] != 0)
                {
                    return ZCKEARGM;
                }
                zaarg = BitConverter.ToUInt32(fr1relkey!.Block, fr1relkey.Offset);
                break;
        }
        return LCTRUE;
    }

    /// <summary>
    /// Writes the number big-endian into the last bytes of the key, the mirror of ybintoint: 258 in
    /// a 2-byte key becomes 0x01 0x02.
    /// </summary>
    private void yinttobin(uint zaarg)
    {
        // The whole key item (its Length) is zeroed first, so every byte not written below stays
        // zero.
        ByteBlock.Set(fr1relkey!.Block, fr1relkey.Offset, 0, fr1relkey.Length);
        var zaprdnbtya = BitConverter.GetBytes(zaarg);
        // A length outside 1 to 8 leaves the key all zero.
        switch (fr2rkyln)
        {
            case 1:
                fr1relkey.Block[fr1relkey.Offset] = zaprdnbtya[0];
                break;
            case 2:
                fr1relkey.Block[fr1relkey.Offset] = zaprdnbtya[1];
                fr1relkey.Block[fr1relkey.Offset + 1] = zaprdnbtya[0];
                break;
            case 3:
                fr1relkey.Block[fr1relkey.Offset] = zaprdnbtya[2];
                fr1relkey.Block[fr1relkey.Offset + 1] = zaprdnbtya[1];
                fr1relkey.Block[fr1relkey.Offset + 2] = zaprdnbtya[0];
                break;
            case 4:
                fr1relkey.Block[fr1relkey.Offset] = zaprdnbtya[3];
                fr1relkey.Block[fr1relkey.Offset + 1] = zaprdnbtya[2];
                fr1relkey.Block[fr1relkey.Offset + 2] = zaprdnbtya[1];
                fr1relkey.Block[fr1relkey.Offset + 3] = zaprdnbtya[0];
                break;
            // For 5 to 8 bytes the four value bytes go at the end and the leading bytes stay zero.
            case 5:
                fr1relkey.Block[fr1relkey.Offset + 1] = zaprdnbtya[3];
                fr1relkey.Block[fr1relkey.Offset + 2] = zaprdnbtya[2];
                fr1relkey.Block[fr1relkey.Offset + 3] = zaprdnbtya[1];
                fr1relkey.Block[fr1relkey.Offset + 4] = zaprdnbtya[0];
                break;
            case 6:
                fr1relkey.Block[fr1relkey.Offset + 2] = zaprdnbtya[3];
                fr1relkey.Block[fr1relkey.Offset + 3] = zaprdnbtya[2];
                fr1relkey.Block[fr1relkey.Offset + 4] = zaprdnbtya[1];
                fr1relkey.Block[fr1relkey.Offset + 5] = zaprdnbtya[0];
                break;
            case 7:
                fr1relkey.Block[fr1relkey.Offset + 3] = zaprdnbtya[3];
                fr1relkey.Block[fr1relkey.Offset + 4] = zaprdnbtya[2];
                fr1relkey.Block[fr1relkey.Offset + 5] = zaprdnbtya[1];
                fr1relkey.Block[fr1relkey.Offset + 6] = zaprdnbtya[0];
                break;
            case 8:
                fr1relkey.Block[fr1relkey.Offset + 4] = zaprdnbtya[3];
                fr1relkey.Block[fr1relkey.Offset + 5] = zaprdnbtya[2];
                fr1relkey.Block[fr1relkey.Offset + 6] = zaprdnbtya[1];
                fr1relkey.Block[fr1relkey.Offset + 7] = zaprdnbtya[0];
                break;
        }
    }

    /// <summary>
    /// Writes the number in BitConverter's byte order at the start of the key, the mirror of
    /// ycmp5toint.
    /// </summary>
    private void yinttocmp5(uint zaarg)
    {
        ByteBlock.Set(fr1relkey!.Block, fr1relkey.Offset, 0, fr1relkey.Length);
        var zaprdnbtya = BitConverter.GetBytes(zaarg);
        switch (fr2rkyln)
        {
            case 1:
                fr1relkey.Block[fr1relkey.Offset] = zaprdnbtya[0];
                break;
            case 2:
                // Two or three low-order bytes are copied for keys of that length.
                ByteBlock.Copy(fr1relkey.Block, fr1relkey.Offset, zaprdnbtya, 0, 2);
                break;
            case 3:
                ByteBlock.Copy(fr1relkey.Block, fr1relkey.Offset, zaprdnbtya, 0, 3);
                break;
            // For 4 to 8 bytes the first four bytes take the value and the rest stay zero from the
            // clear above.
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
                ByteBlock.Copy(fr1relkey.Block, fr1relkey.Offset, zaprdnbtya, 0, 4);
                break;
        }
    }
}
