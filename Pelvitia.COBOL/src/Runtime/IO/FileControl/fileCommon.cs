/*
 * Turns file-control failures into COBOL file status values, messages and abends, and parses the
 * assigned file name for trailing options. IOerror maps a condition text to an internal status
 * number in fm1intfs, an inspection text in fm1insch and fm1sttu2 flag bits. JMP5IOER then reads
 * row fm1intfs - 1 of zlfslang to fill the two-byte FILE STATUS area, choose a USE procedure,
 * build a message and decide whether to return or abend. IOcmfwa creates the organization-specific
 * work area in fm1fwa and links it into a run-unit or process-wide chain, locking the shared
 * chain, while JMP5FSYC locks or unlocks a file's own mutex. JMP5FSID resolves the file name and
 * sets fm1coflg and fm1flflg from BSAM, MOD, CONCAT and access-method keywords, and JMP5FINF later
 * splits CONCAT members into fm1fwa.fwaacbx, so it needs the work area to exist. All state lives
 * in the FMB1cm object passed in, so every call for one file shares it.
 */
using System;
using System.Text;
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl;

/// <summary>
///     ファイル制御共通モジュールクラスです。
/// </summary>
public sealed class FileCommon
{
    #region ファイルステータス番号

    /// <summary>
    /// Internal file status numbers. IOerror stores one of them in fm1intfs, and JMP5IOER uses
    /// fm1intfs - 1 as a row index into zlfslang, so a value reaching JMP5IOER is expected to be at
    /// least 1. Values run from 0 to 152 with no constant for 42; several conditions in IOerror
    /// share one number and differ only in the inspection text they put in fm1insch.
    /// </summary>
    internal const short C0000001 = 0;
    /// <summary>
    /// IOerror uses 1 only for PHYSICAL OPEN/CLOSE ERROR AT PSFILE, while 2 covers many open-time
    /// rejections such as the PTXT open mode checks, a rejected server session, OPEN WITH LOCK,
    /// read-only files, a full lock table and PSFILE open/close errors.
    /// </summary>
    public const short C3031001OPCLaERROR = 1;
    public const short C9031001OPCLaERROR = 2;
    /// <summary>
    /// 3 is the shared I/O error status: physical errors on record, text and PS files, relative and
    /// key mismatches, key changes on rewrite, and a zero key length all map here, told apart only
    /// by fm1insch.
    /// </summary>
    public const short C3032001IOaERROR = 3;
    public const short C9032001IOaERROR = 4;
    internal const short C0200001RDaKSDS_DUPLKEY = 5;
    internal const short C0200002WRRWaKSDS_DUPLKEY = 6;
    internal const short C0500001OPaVSAM_OPTIONAL = 7;
    internal const short C0500002OPaQSAM_OPTIONAL = 8;
    internal const short C0700001CUaNONREEL = 9;
    /// <summary>
    /// AT END CONDITION maps here; its zlfslang row carries the ZCATEND flag in both variants, so
    /// JMP5IOER returns 1 when the READ statement has an AT END phrase.
    /// </summary>
    internal const short C1032101RDaATEND = 10;
    internal const short C1032102RDaNONREEL = 11;
    internal const short C1032103RDaNOFILE = 12;
    internal const short C1432001RDaRELKEY_OVFLW = 13;
    internal const short C1032104RDaOPTNL_NOFILE = 14;
    internal const short C2132201RWDLaALTERED_KEY = 15;
    internal const short C2132202WRaKEY_SEQERROR = 16;
    /// <summary>
    /// DUPLICATE KEY maps here; its zlfslang row carries the ZCINVKY flag, so an INVALID KEY phrase
    /// on the statement makes JMP5IOER return 1.
    /// </summary>
    internal const short C2232301WRRWaDUPLKEY = 17;
    internal const short C2332401IOaREC_NOTFOUND = 18;
    internal const short C2332402RDSTaOPTNL_NOFILE = 19;
    internal const short C2332403RDSTaNOFILE = 20;
    internal const short C2432501WRaKSDSRRDS_NOSPC = 21;
    internal const short C3432501WRaESDS_NOSPC = 22;
    internal const short C3432601WRaQSAM_NOSPC = 23;
    internal const short C2432701WRaRELKEY_OVFLW = 24;
    internal const short C0032701IOaINVALID_KEY = 25;
    internal const short C3833001OPaLOCKED = 26;
    /// <summary>
    /// IOerror chooses between this value (27) and the next one (28) by the open mode: 28 when both
    /// low bits of fm1omode are set, as for mode 3, and 27 otherwise.
    /// </summary>
    public const short C3931001OPaFILE_ATTR = 27;
    public const short C9031002OPaFILE_ATTR = 28;
    internal const short C4133001OPaDUPL_OPEN = 29;
    internal const short C4233001CLaNOT_OPENED = 30;
    internal const short C4333001RWDLaNOREAD = 31;
    internal const short C4432001WRRWaMAX_RECLEN = 32;
    internal const short C4432002RWaINV_RECLEN = 33;
    internal const short C4633001RDaAFTER_EOD = 34;
    internal const short C4633002RDaNO_POINTER = 35;
    internal const short C4733001RDSTaINV_OPMODE = 36;
    internal const short C4833001WRaINV_OPMODE = 37;
    internal const short C4933001RWDLaINV_OPMODE = 38;
    /// <summary>
    /// Every storage shortage condition in IOerror (FWA, ACBX list, record area, parameter area,
    /// memory space, open file) uses 39.
    /// </summary>
    internal const short C9031301OPCLIOaREGION = 39;
    internal const short C9131101OPaDDMISS = 40;
    internal const short C0032702WRaRECID_FF = 41;
    /// <summary>
    /// The four DUMMY PUT, GET, ERASE and ENDREQ error conditions share 43.
    /// </summary>
    public const short C9031004OPCLaIOMACRO = 43;
    internal const short C2432502WRaAFTER_NOSPC = 44;
    internal const short C9031005OPaRDB_SECURITY_ERR = 45;
    internal const short C9031006OPaVSAM_ACS = 46;
    internal const short C9031007OPaVSAM_AMS = 47;
    internal const short C9031008OPaVSAM_AMSCMD = 48;
    internal const short C9031009OPCLaRDB_ERROR = 49;
    internal const short C9032002IOaRDB_ACCESS_ERR = 50;
    /// <summary>
    /// BLOCKED OPEN and BLOCKED CLOSE both use 51, and the I/O-time unusable file condition uses
    /// the next value, 52.
    /// </summary>
    internal const short C9031010OPCLaUNUSABLE = 51;
    internal const short C9032003IOaUNUSABLE = 52;
    internal const short C4433001WRRWaINV_RECLEN = 53;
    internal const short C9033001WRaAFTER_NOSPACE = 54;
    internal const short C9032004IOaRELKEY_ERROR = 55;
    internal const short C0032703WRaNOSPACE_ON_TRACK = 56;
    internal const short C3034101RDaPT_ITEM_LEN_ERR = 57;
    internal const short C3034201RDaPT_ITEM_NUM_ERR = 58;
    internal const short C3034301RDaPT_INV_SELCODE = 59;
    internal const short C3034401RDaPT_CODE_ERROR = 60;
    internal const short C3032002RDWRaPT_INV_CODE = 61;
    internal const short C9131102OPaDDMISS_QSAM = 62;
    internal const short C0032201WRaKEY_SEQERROR_DAM = 63;
    internal const short C9231001OPaEXCL_ERROR = 64;
    internal const short C9232001IOaEXCL_ERROR = 65;
    internal const short C9631001OPaDEADLOCK = 66;
    internal const short C9632001IOaDEADLOCK = 67;
    internal const short C9732001RDaNULL_COLUMN = 68;
    internal const short C0400002RDaEDIT_ERR = 69;
    internal const short C9632002RDaDEADLOCK = 70;
    internal const short C9732002RDWRaNOSPACE = 71;
    internal const short C9832001RDaTERM_GET_ERR = 72;
    internal const short C9A32001RDaMSG_WAIT = 73;
    internal const short C9B32001RDWRaDEST_ERR1 = 74;
    internal const short C9C32001RDaMSG_OVER = 75;
    internal const short C9D32001RDaTERM_ERR = 76;
    internal const short C9F32001RDWRaDEST_ERR2 = 77;
    internal const short C9039101OPIOaDBEXT = 78;
    internal const short C9031011OPaFILE_CREATE = 79;
    internal const short C3931002OPaKEY_ATTR = 80;
    internal const short C9031012OPaNOFILE = 81;
    internal const short C9031013OPaOUT_EXIST = 82;
    internal const short C0400001RDaMAX_RECLEN = 83;
    internal const short C9031014OPaKEY_ATTR = 84;
    public const short C3731001OPaOPEN_MODE = 85;
    internal const short C3931003OPaFILE_ATTR = 86;
    internal const short C9G32001WRaMAX_NUMMSG = 87;
    internal const short C9H32001WRaLACK_MSGAREA = 88;
    internal const short C9032005RDWRaFMT_ERR = 89;
    internal const short C0A00001RDaNO_MSG = 90;
    internal const short C9131001OPaPSWD_ERR = 91;
    internal const short C3531001OPaFILE_NONFILE = 92;
    internal const short C9031501OPCLaFILE_DYNALLOC = 93;
    internal const short C9031015OPaFILE_INF = 94;
    internal const short C9031016OPaVSAM_ALTKEY = 95;
    internal const short C9031017OPaINV_PRTATTR = 96;
    internal const short C9032801WRaDEPENDING_OVER = 97;
    internal const short C9031018OPaEPA_ORDER_LEN = 98;
    internal const short C9032006WRaEPA_ORDER_LEN = 99;
    internal const short C9032007WRaFONT_NOT_FOUND = 100;
    internal const short C9031019OPaINV_RECMODE = 101;
    internal const short C__34001WRaCCTL_CONV_ERR = 102;
    internal const short C9031020OPCLaLOAD = 103;
    internal const short C9032008IOaNOFONT = 104;
    internal const short C9032011ULaUNUSABLE = 105;
    internal const short C9033002ULaNOT_OPENED = 106;
    internal const short C3731002OPaNO_SUPPORT = 107;
    internal const short C9331001OPaFILE_LOCK = 108;
    internal const short C9032009WRRWaLSEQ_CHAR = 109;
    internal const short C9032010WRRWaNO_TRANSLATE = 110;
    internal const short C9932001IOaRECORD_LOCK = 111;
    internal const short C7032001IOaERROR = 112;
    internal const short C9032012WRRWDLaREAD_ONLY = 113;
    internal const short C4432003WRRWaINV_RECLEN = 114;
    internal const short C9032013IOaFOVL_ERR = 115;
    internal const short C9032014IOaFCB_ERR = 116;
    internal const short C0700002OPaNONREEL = 117;
    internal const short C0B00001WRaMAX_NUMMSG_BUT_STR = 118;
    internal const short C9932002IOaERROR = 119;
    internal const short C9032015WRaUNSUPPORT = 120;
    internal const short C9032016IOaLOAD = 121;
    internal const short C9031021OPCLaFOVL_ERR = 122;
    internal const short C9031022IOaSUBSYS_INF = 123;
    internal const short C9032017IOaSERVER = 124;
    internal const short C9036201OPCLIOaERROR = 125;
    internal const short C9031023OPCLaFCB_ERR = 126;
    internal const short C9031024OPCLaCONVERT = 127;
    internal const short C9032018IOaCONVERT = 128;
    internal const short C9E32019RDaOTHER_CANCEL = 129;
    internal const short C9031025IOaSUBSYS_INF = 130;
    internal const short C9031026OPaCHAR_SET = 131;
    internal const short C9031027OPaWIN_CLASS = 132;
    internal const short C9031028OPaCRT_WINDOW = 133;
    internal const short C9031029OPCLaABANDONED = 134;
    internal const short C9031030OPCLaTHREAD_TIME = 135;
    internal const short C9031031OPCLaTHREAD_SYNC = 136;
    internal const short C9032019IOaABANDONED = 137;
    internal const short C9032020IOaTHREAD_TIME = 138;
    internal const short C9032021IOaTHREAD_SYNC = 139;
    /// <summary>
    /// START FIRST UNSUPPORT and the three START or DELETE variants on reversed, duplicate or
    /// generic keys all use 140 and differ only in fm1insch.
    /// </summary>
    public const short C9032022STaFIRST_UNSUPPORT = 140;
    public const short C9031032OPaLOAD_ERR_EXFH = 141;
    public const short C9031033OPaINV_EXFH_INF = 142;
    internal const short C9031034OPaUNI_UNSUPPORT = 143;
    internal const short C9936001OPCLIOaPSFILE_ERROR = 144;
    internal const short C9036301OPCLIOaDEST_UNSUPPORT = 145;
    internal const short C9036401IOaINVALID_FUNCTION = 146;
    public const short C3732001IOaNO_SUPPORT = 147;
    internal const short C9131102OPaINV_ASSIGN = 148;
    internal const short C9131103OPaINV_FLNAME = 149;
    internal const short C4932001RWaBSAM_UNSUPPORT = 150;
    /// <summary>
    /// yconcat reports 151 when yconchk or JMP1GTFP returns -2 and 152 when either returns -1.
    /// </summary>
    internal const short C9131104OPaLOCALSTORAGE_ERROR = 151;
    internal const short C9131105OPaINVALID_STORAGE = 152;

    #endregion

    #region FMB1定数

    /// <summary>
    /// Function codes for IOcmfwa: 4 creates fm1fwa and links it into a chain, 8 unlinks it and
    /// drops the reference; any other code does nothing and returns 0.
    /// </summary>
    internal const byte ZCGFWA = 4; //割当てありGetFWA()
    internal const byte ZCFFWA = 8; //割当てなしFreeFWA()

    /// <summary>
    /// fm1sttu2 bits that IOerror sets: FC1SCND skips the remaining steps of the statement,
    /// FC1STCL closes the file again, FC1STPS takes the error tail.
    /// </summary>
    internal const byte FC1SCND = 0x04;
    internal const byte FC1STCL = 0x20;
    internal const byte FC1STPS = 0x40;

    /// <summary>
    /// Only the high byte of JMP5IOER's function code is compared; the low byte is ignored.
    /// ZCUSUALY returns 3 before any message when a status area exists and fm1sttu1 bit 0x40 is
    /// set, and ZCONLYMG returns 0 right after the message instead of going on to return 9 or
    /// abend.
    /// </summary>
    private const ushort ZCFUNMSK = 0xFF00; //機能識別番号マスク
    private const short ZCUSUALY = 0x0100; //常時メッセージ出力として動作
    private const short ZCONLYMG = 0x0300; //単体テスト時のみ動作
    private const byte ZCNOINSC = 0x00; //検査向き情報なし
    private const byte ZCDDNAME = 0x01; //検査向き情報のデータ名
    private const byte ZCSTMCD = 0x02; //COBOL文及び動詞
    private const byte ZCINSCH = 0x04; //補助情報
    private const byte ZCLVL = 0x08; //自レベル番号
    /// <summary>
    /// Flag bits in column 2 of a zlfslang row: ZCATEND and ZCINVKY mark conditions that set
    /// fm1sttu1 bit 0x40 and return 1 when the statement carries the matching phrase, and bit 0x20
    /// marks a status that is stored without a message.
    /// </summary>
    private const byte ZCATEND = 0x80; //検査向き情報のAT-END
    private const byte ZCINVKY = 0x40; //検査向き情報のINVALID-KEY
    private const byte ZCNOTERR = 0x20; //NOT( )付きエラー
    private const byte ZCERROR = 0x00; //( )付きエラー

    private const int LCTRUE = 0;
    private const int LCFALSE = -1;

    #endregion

    /// <summary>
    /// Keyword identifiers stored in column 1 of zlkwtbl and switched on by ychkfnc; each chosen
    /// one sets its own fm1coflg bit.
    /// </summary>
    private const int ZCRDM = 1;
    private const int ZCBTRV = 2;
    private const int ZCCIM = 3;
    private const int ZCSFS = 4;
    private const int ZCEXFH = 5;
    /// <summary>
    /// Upper limit in characters for the resolved name kept by ygetflnm. The string is cut before
    /// UTF-8 encoding, so multi-byte text can still yield more than this many bytes.
    /// </summary>
    public const int ZCMAXFNL = 1024;

    /// <summary>
    /// Message numbers for COBOLMessage.JMP1MESS and Abend.JMP1ABND, indexed by column 3 of a
    /// zlfslang row. The same index selects the kind in zlmsgknd, so both arrays hold 29 entries in
    /// matching order.
    /// </summary>
    private static readonly int[] zlmsgno =
    {
        301, 302, 310, 311, 313,
        315, 320, 321, 322, 323,
        324, 325, 326, 327, 328,
        330, 340, 341, 345, 350,
        351, 352, 390, 391, 362,
        331, 360, 363, 364
    };

    /// <summary>
    /// Message kind per zlmsgno entry. Bit 0x01 adds the file name, 0x02 the statement verb, 0x04
    /// the inspection text from fm1insch and 0x08 a code set letter, and the whole value picks the
    /// JMP1MESS argument list; kind 5 also abends. Example: index 7 has kind 9, which is 0x08 plus
    /// 0x01, so message 321 gets the code set letter and the file name.
    /// </summary>
    private static readonly byte[] zlmsgknd =
    {
        5, 1, 15, 13, 15,
        15, 15, 9, 11, 11,
        11, 11, 11, 15, 9,
        15, 5, 5, 1, 1,
        1, 1, 0, 11, 7,
        5, 5, 5, 5
    };

    /// <summary>
    /// Status table in two variants, picked by LIALVL85 in JMP5IOER. Row fm1intfs - 1 holds four
    /// bytes: two copied into the FILE STATUS area, a flag byte tested for ZCATEND, ZCINVKY and
    /// 0x20, and an index into zlmsgno and zlmsgknd. The variants differ in some rows, so one
    /// internal status can yield different status bytes and messages depending on LIALVL85.
    /// </summary>
    private static readonly byte[][,] zlfslang =
    {
        new byte[,]
        {
            { 51, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 51, 48, 0, 6 },
            { 57, 48, 0, 6 },
            { 48, 50, 32, 0 }, //OPEN error
            { 48, 50, 32, 0 },
            { 48, 48, 32, 0 },
            { 48, 48, 32, 0 },
            { 57, 48, 0, 15 },
            { 49, 48, 128, 7 },
            { 57, 48, 0, 15 },
            { 49, 48, 128, 7 },
            { 48, 48, 32, 0 }, //I-O error
            { 49, 48, 128, 7 },
            { 50, 49, 64, 8 }, //REWRITE error
            { 50, 49, 64, 8 },
            { 50, 50, 64, 9 },
            { 50, 51, 64, 10 },
            { 50, 51, 64, 10 },
            { 50, 51, 64, 10 },
            { 50, 52, 64, 11 },
            { 51, 52, 0, 11 },
            { 51, 52, 64, 12 },
            { 48, 48, 32, 0 },
            { 48, 48, 64, 13 },
            { 57, 48, 0, 15 }, //VSAM error
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 15 },
            { 57, 48, 0, 15 },
            { 57, 48, 0, 15 },
            { 57, 48, 0, 6 }, //17OPR
            { 57, 48, 0, 6 }, //18OPW
            { 57, 48, 0, 15 },
            { 57, 48, 0, 15 },
            { 57, 48, 0, 15 },
            { 57, 48, 0, 15 },
            { 57, 48, 0, 15 },
            { 57, 48, 0, 4 }, //28RWD
            { 57, 49, 0, 3 }, //29DAM
            { 48, 48, 64, 13 },
            { 57, 48, 32, 2 },
            { 57, 48, 0, 2 },
            { 50, 52, 64, 11 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 }, //18IO
            { 57, 48, 0, 6 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 6 },
            { 57, 48, 0, 6 },
            { 57, 48, 0, 15 },
            { 57, 48, 0, 6 },
            { 48, 48, 64, 13 },
            { 51, 48, 0, 17 }, //41VSAM
            { 51, 48, 0, 17 },
            { 51, 48, 0, 17 },
            { 51, 48, 0, 17 },
            { 51, 48, 0, 6 },
            { 57, 49, 0, 3 },
            { 48, 48, 0, 8 }, //47FCB
            { 57, 50, 0, 2 }, //48
            { 57, 50, 0, 6 }, //49
            { 57, 54, 0, 2 }, //50RDB
            { 57, 54, 0, 6 }, //51
            { 57, 55, 32, 6 }, //52
            { 48, 52, 32, 0 }, //53Q-OPEN
            { 57, 54, 0, 6 }, //54QOW
            { 57, 55, 0, 6 }, //55QCR
            { 57, 56, 0, 6 }, //56 QOC
            { 57, 65, 0, 6 }, //57UL-OPEN
            { 57, 66, 0, 6 }, //58UL-INPUT
            { 57, 67, 0, 6 }, //59UL-OUTPUT
            { 57, 68, 0, 6 }, //60UL-IO
            { 57, 70, 0, 6 }, //61UL-EXTEND
            { 57, 48, 0, 6 }, //62TRACE
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 48, 52, 32, 0 }, //67NOTFMT
            { 57, 48, 0, 2 }, //68 FM-OPEN
            { 57, 48, 0, 2 }, //69FM-IO
            { 57, 48, 0, 2 },
            { 57, 71, 0, 6 }, //72P-OPEN
            { 57, 72, 0, 6 }, //73P-IO
            { 57, 48, 0, 6 }, //74TRACE2
            { 48, 65, 32, 0 }, //75PSW
            { 57, 49, 0, 2 },
            { 51, 53, 0, 2 }, //77DDNAME
            { 57, 48, 0, 5 }, //78DBEXT
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 14 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 6 },
            { 57, 48, 0, 6 }, //85 EXCLUSIVE
            { 57, 48, 0, 2 }, //86
            { 48, 48, 0, 16 }, //87INVALID PERMA ERR
            { 57, 48, 0, 2 }, //88
            { 57, 48, 0, 6 }, //89
            { 57, 48, 0, 6 }, //90DEADLOCK
            { 57, 48, 0, 15 }, //91NULL
            { 51, 55, 0, 2 }, //92INV-EDIT
            { 57, 51, 0, 2 }, //93
            { 57, 48, 0, 6 }, //94SESSION ERR
            { 57, 48, 0, 6 }, //95
            { 57, 57, 0, 6 }, //96MSG-OVER
            { 55, 48, 0, 6 }, //97
            { 57, 48, 0, 6 }, //98
            { 52, 52, 0, 6 }, //99T34
            { 57, 48, 0, 6 }, //100
            { 57, 48, 0, 6 }, //101
            { 48, 55, 32, 0 }, //102
            { 48, 66, 32, 0 }, //103
            { 57, 57, 0, 6 }, //104
            { 57, 48, 0, 6 }, //105
            { 57, 48, 0, 6 }, //106
            { 57, 48, 0, 2 }, //107
            { 57, 48, 0, 2 }, //108
            { 57, 48, 0, 6 }, //109
            { 57, 48, 0, 24 }, //110
            { 57, 48, 0, 2 }, //111
            { 57, 48, 0, 2 }, //112
            { 57, 48, 0, 6 }, //113
            { 57, 69, 0, 6 }, //114
            { 57, 48, 0, 2 }, //115DYNALLOC
            { 57, 48, 0, 2 }, //116
            { 57, 48, 0, 2 }, //117
            { 57, 48, 0, 2 }, //118LOAD
            { 57, 48, 0, 25 }, //119EPA-RECLN
            { 57, 48, 0, 2 }, //120
            { 57, 48, 0, 2 }, //121
            { 57, 48, 0, 25 }, //122FONT
            { 57, 48, 0, 6 }, //123PSFILE
            { 57, 48, 0, 6 }, //124
            { 57, 48, 0, 6 }, //125
            { 57, 48, 0, 2 }, //126CONVERT
            { 57, 48, 0, 2 }, //127
            { 57, 48, 0, 2 }, //128
            { 57, 48, 0, 26 }, //129TRACE ARG
            { 57, 48, 0, 27 }, //130RCD-MEMORY
            { 57, 48, 0, 28 }, //131NOT-EXFH
            { 51, 55, 0, 6 },
            { 57, 49, 0, 3 }, //133 BSAM
            { 57, 49, 0, 3 }, //134 EPA-LEN
            { 52, 57, 0, 6 }, //135 EXFH-LOAD
            { 57, 49, 0, 3 }, //136 EXFH-INF
            { 57, 49, 0, 3 } //137 UN-UNIQUE
        },
        new byte[,]
        {
            { 51, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 51, 48, 0, 6 },
            { 57, 48, 0, 6 },
            { 48, 50, 32, 0 }, //OPEN error
            { 48, 50, 32, 0 },
            { 48, 53, 32, 0 },
            { 48, 53, 32, 0 },
            { 48, 55, 32, 0 },
            { 49, 48, 128, 7 },
            { 49, 48, 128, 7 },
            { 49, 48, 128, 7 },
            { 49, 52, 128, 7 },
            { 49, 48, 128, 7 }, //I-O error
            { 50, 49, 64, 8 },
            { 50, 49, 64, 8 }, //REWRITE error
            { 50, 50, 64, 9 },
            { 50, 51, 64, 10 },
            { 50, 51, 64, 10 },
            { 50, 51, 64, 10 },
            { 50, 52, 64, 11 },
            { 51, 52, 0, 11 },
            { 51, 52, 64, 12 },
            { 50, 52, 64, 13 },
            { 48, 48, 64, 13 },
            { 51, 56, 0, 15 }, //VSAM error
            { 51, 57, 0, 2 },
            { 57, 48, 0, 2 },
            { 52, 49, 0, 15 },
            { 52, 50, 0, 15 },
            { 52, 51, 0, 15 },
            { 52, 52, 0, 6 }, //17OPR
            { 52, 52, 0, 6 }, //18OPW
            { 52, 54, 0, 15 },
            { 52, 54, 0, 15 },
            { 52, 55, 0, 15 },
            { 52, 56, 0, 15 },
            { 52, 57, 0, 15 },
            { 57, 48, 0, 4 }, //28RWD
            { 57, 49, 0, 3 }, //29DAM
            { 48, 48, 64, 13 },
            { 57, 48, 32, 2 },
            { 57, 48, 0, 2 },
            { 50, 52, 64, 13 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 }, //18IO
            { 57, 48, 0, 6 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 6 },
            { 52, 52, 0, 6 },
            { 57, 48, 0, 15 },
            { 57, 48, 0, 6 },
            { 48, 48, 64, 13 },
            { 51, 48, 0, 17 }, //41VSAM
            { 51, 48, 0, 17 },
            { 51, 48, 0, 17 },
            { 51, 48, 0, 17 },
            { 51, 48, 0, 6 },
            { 57, 49, 0, 3 },
            { 48, 48, 0, 8 }, //47FCB
            { 57, 50, 0, 2 }, //48
            { 57, 50, 0, 6 }, //49
            { 57, 54, 0, 2 }, //50RDB
            { 57, 54, 0, 6 }, //51
            { 57, 55, 0, 6 }, //52
            { 48, 52, 32, 0 }, //53Q-OPEN
            { 57, 54, 0, 6 }, //54QOW
            { 57, 55, 0, 6 }, //55QCR
            { 57, 56, 0, 6 }, //56 QOC
            { 57, 65, 0, 6 }, //57UL-OPEN
            { 57, 66, 0, 6 }, //58UL-INPUT
            { 57, 67, 0, 6 }, //59UL-OUTPUT
            { 57, 68, 0, 6 }, //60UL-IO
            { 57, 70, 0, 6 }, //61UL-EXTEND
            { 57, 48, 0, 23 }, //62TRACE
            { 57, 48, 0, 2 },
            { 51, 57, 0, 2 }, //64LACK
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 48, 52, 32, 0 }, //68NOTFMT
            { 57, 48, 0, 2 }, //69FM-OPEN
            { 51, 55, 0, 2 }, //70FM-IO
            { 51, 57, 0, 2 }, //71DEST-UNSUPPORT
            { 57, 71, 0, 6 }, //72P-OPEN
            { 57, 72, 0, 6 }, //73P-IO
            { 57, 48, 0, 6 }, //74TRACE2
            { 48, 65, 32, 0 }, //75PSW
            { 57, 49, 0, 2 },
            { 51, 53, 0, 2 }, //77DDNAME
            { 57, 48, 0, 5 }, //78DBEXT
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 14 },
            { 57, 48, 0, 2 },
            { 57, 48, 0, 6 },
            { 57, 48, 0, 6 }, //85 EXCLUSIVE
            { 57, 48, 0, 2 }, //86
            { 48, 48, 0, 16 }, //87INVALID PERMA ERR
            { 57, 48, 0, 2 }, //88
            { 57, 48, 0, 6 }, //89
            { 57, 48, 0, 6 }, //90DEADLOCK
            { 57, 48, 0, 15 }, //91NULL
            { 51, 55, 0, 2 }, //92INV-EDIT
            { 57, 51, 0, 2 }, //93
            { 57, 48, 0, 6 }, //94SESSION ERR
            { 57, 48, 0, 6 }, //95
            { 57, 57, 0, 6 }, //96MSG-OVER
            { 55, 48, 0, 6 }, //97
            { 57, 48, 0, 6 }, //98
            { 52, 52, 0, 6 }, //99T34
            { 57, 48, 0, 6 }, //100
            { 57, 48, 0, 6 }, //101
            { 48, 55, 32, 0 }, //102
            { 48, 66, 32, 0 }, //103
            { 57, 57, 0, 6 }, //104
            { 57, 48, 0, 6 }, //105
            { 57, 48, 0, 6 }, //106
            { 57, 48, 0, 2 }, //107
            { 57, 48, 0, 2 }, //108
            { 57, 48, 0, 6 }, //109
            { 57, 48, 0, 24 }, //110
            { 57, 48, 0, 2 }, //111
            { 57, 48, 0, 2 }, //112
            { 57, 48, 0, 6 }, //113
            { 57, 69, 0, 6 }, //114
            { 57, 48, 0, 2 }, //115DYNALLOC
            { 57, 48, 0, 2 }, //116
            { 57, 48, 0, 2 }, //117
            { 57, 48, 0, 2 }, //118LOAD
            { 57, 48, 0, 25 }, //119EPA-RECLN
            { 57, 48, 0, 2 }, //120
            { 57, 48, 0, 2 }, //121
            { 57, 48, 0, 25 }, //122FONT
            { 57, 48, 0, 6 }, //123PSFILE
            { 57, 48, 0, 6 }, //124
            { 57, 48, 0, 6 }, //125
            { 57, 48, 0, 2 }, //126CONVERT
            { 57, 48, 0, 2 }, //127
            { 57, 48, 0, 2 }, //128
            { 57, 48, 0, 26 }, //129TRACE ARG
            { 57, 48, 0, 27 }, //130RCD-MEMORY
            { 57, 48, 0, 28 }, //131NOT-EXFH
            { 51, 55, 0, 6 },
            { 57, 49, 0, 3 }, //133 BSAM
            { 57, 49, 0, 3 }, //134 EPA-LEN
            { 52, 57, 0, 6 }, //135 EXFH-LOAD
            { 57, 49, 0, 3 }, //136 EXFH-INF
            { 57, 49, 0, 3 } //137 UN-UNIQUE
        }
    };

    /// <summary>
    /// Keywords ychkkwd looks for right after an unquoted comma in the resolved name: ZCBSAM only
    /// after the first comma, ZCMOD and ZCCONCT after the second or a later one. yconchk matches
    /// ZCCONCT under the same rule when it splits the member names.
    /// </summary>
    private static readonly byte[] ZCBSAM = Encoding.ASCII.GetBytes("BSAM,");
    private static readonly byte[] ZCMOD = Encoding.ASCII.GetBytes("MOD");
    private static readonly byte[] ZCCONCT = Encoding.ASCII.GetBytes("CONCAT(");
    /// <summary>
    /// Number of rows in zlkwtbl and zlkwtbl1, used as the loop bound in ychkfnc.
    /// </summary>
    private const int zckwnum = 3;

    /// <summary>
    /// For each keyword in zlkwtbl1, column 0 is the last byte index compared, which is its length
    /// minus one, so the trailing blank is compared too; column 1 is the keyword identifier.
    /// Example: row 1 compares indices 0 to 4 of 'BTRV ' and yields ZCBTRV.
    /// </summary>
    private static readonly byte[,] zlkwtbl =
    {
        { 3, 1 },
        { 4, 2 },
        { 4, 5 }
    };

    /// <summary>
    /// Access-method keywords, each ending in a blank. ychkfnc turns commas and the byte after the
    /// trimmed name into blanks so that a keyword at the very end of the name still matches its
    /// trailing blank.
    /// </summary>
    private static readonly byte[][] zlkwtbl1 =
    {
        Encoding.ASCII.GetBytes("RDM "),
        Encoding.ASCII.GetBytes("BTRV "),
        Encoding.ASCII.GetBytes("EXFH ")
    };

    /// <summary>
    ///     ファイル制御共通モジュール例外報告手段のクラスです。
    /// </summary>
    /// <param name="zailiref">I/O実行制御情報アドレス</param>
    /// <param name="zafunccd">機能識別番号</param>
    /// <param name="zafmb1ref">FMB1先頭アドレス</param>
    /// <returns>処理継続の可否 0:処理続行 1:処理終了</returns>
    public static int JMP5IOER(ILI zailiref, int zafunccd, FMB1cm zafmb1ref)
    {
        // Selects the zlfslang variant: index 1 when LIALVL85 is set, index 0 otherwise.
        short zawkfsid;
        if (zailiref.ILILIAA.LIALVL85)
        {
            zawkfsid = 1;
        }
        else
        {
            zawkfsid = 0;
        }

        // Column 3 of the row for this status selects the message number in zlmsgno and its kind
        // in zlmsgknd. Example: fm1intfs 10 reads row 9, whose column 3 is 7 in both variants, so
        // message 321 with kind 9 is used.
        short zamsgidx = zlfslang[zawkfsid][zafmb1ref.fm1intfs - 1, 3];

        // Optional message arguments; each stays null unless the kind's bits ask for it, and
        // JMP1MESS receives only those the kind's case lists.
        string wkCodeSet = null;
        string wkStandard = null;
        string wkKeyString = null;
        string wkdsnm;

        wkdsnm = null;

        // -1 means no USE procedure was selected; it is replaced below only when a matching
        // fm1uselist entry exists.
        zafmb1ref.fm1usenum = -1;

        // Rows whose flag byte lacks 0x20 mark the status as an error through fm1sttu1 bit 0x80.
        // Example: row 9 has flag 128, so the bit is set; row 4 has flag 32, so it is left alone.
        if ((zlfslang[zawkfsid][zafmb1ref.fm1intfs - 1, 2] & 0x20) == 0)
        {
            zafmb1ref.fm1sttu1 |= 128;
        }

        // A null fm1fsdata.Block means the file has no FILE STATUS area, and then no status bytes
        // are written.
        if (zafmb1ref.fm1fsdata.Block != null)
        {
            // A set fm1ioflg bit 0x01 skips this one status update and is cleared here, so the
            // next error writes its status again.
            if ((zafmb1ref.fm1ioflg & 0x01) != 0)
            {
                zafmb1ref.fm1ioflg &= ~0x01;
            }
            else
            {
                // Copies the first two bytes of the row into the two-byte status area starting at
                // fm1fsdata.Offset.
                zafmb1ref.fm1fsdata.Block[zafmb1ref.fm1fsdata.Offset] = zlfslang[zawkfsid][zafmb1ref.fm1intfs - 1, 0];
                zafmb1ref.fm1fsdata.Block[zafmb1ref.fm1fsdata.Offset + 1] =
                    zlfslang[zawkfsid][zafmb1ref.fm1intfs - 1, 1];
            }
        }

        // AT END and INVALID KEY rows set fm1sttu1 bit 0x40; the ZCUSUALY check further down reads
        // this bit.
        if ((zlfslang[zawkfsid][zafmb1ref.fm1intfs - 1, 2] & (ZCINVKY | ZCATEND)) != 0)
        {
            zafmb1ref.fm1sttu1 |= 0x40;
        }

        // When the statement has the phrase for this condition (fm1stprm[1] bit 0x40 for AT END,
        // 0x80 for INVALID KEY), returns 1 so the caller can run that phrase; no USE procedure is
        // chosen and no message is built.
        if (((zlfslang[zawkfsid][zafmb1ref.fm1intfs - 1, 2] & ZCATEND) != 0 &&
             (zafmb1ref.fm1stprm[1] & 0x40) == 0x40) ||
             ((zlfslang[zawkfsid][zafmb1ref.fm1intfs - 1, 2] & ZCINVKY) != 0 &&
              (zafmb1ref.fm1stprm[1] & 0x80) == 0x80))
        {
            return 1;
        }

        // Rows flagged 0x20 stop here with 0: the status is stored, but no USE procedure, message
        // or abend follows.
        if ((zlfslang[zawkfsid][zafmb1ref.fm1intfs - 1, 2] & 0x20) != 0)
        {
            return 0;
        }

        // USE procedures are considered only for an OPEN statement (fm1stprm[0] equal to 1), when
        // fm1opnst bit 0x80 is set, or when fm1uselist[4] holds an entry.
        if (zafmb1ref.fm1uselist != null)
        {
            if ((zafmb1ref.fm1stprm[0] == 1) || ((zafmb1ref.fm1opnst & 0x80) == 0x80) ||
                (zafmb1ref.fm1uselist[4] != -1))
            {
                // An entry of -1 means no USE procedure. With a file-wide entry in fm1uselist[4]
                // the open mode is not checked at all.
                bool wkHasUse = true;

                if (zafmb1ref.fm1uselist[4] == -1)
                {
                    // Open modes 1 to 4 map to fm1uselist[0] to [3]; a mode outside that range
                    // leaves wkHasUse true.
                    switch (zafmb1ref.fm1omode)
                    {
                        /**** O_O ****/
                        case 1:
                            wkHasUse = zafmb1ref.fm1uselist[0] != -1;
                            break;
                        /**** O_I ****/
                        case 2:
                            wkHasUse = zafmb1ref.fm1uselist[1] != -1;
                            break;
                        /**** O_E ****/
                        case 3:
                            wkHasUse = zafmb1ref.fm1uselist[2] != -1;
                            break;
                        /**** O_IO ****/
                        case 4:
                            wkHasUse = zafmb1ref.fm1uselist[3] != -1;
                            break;
                    }
                }

                if (wkHasUse)
                {
                    // The file-wide entry in fm1uselist[4] takes precedence over the entry for the
                    // current open mode.
                    if (zafmb1ref.fm1uselist[4] != -1)
                    {
                        zafmb1ref.fm1usenum = zafmb1ref.fm1uselist[4];
                    }
                    else
                    {
                        switch (zafmb1ref.fm1omode)
                        {
                            /**** O_O ****/
                            case 1:
                                zafmb1ref.fm1usenum = zafmb1ref.fm1uselist[0];
                                break;
                            /**** O_I ****/
                            case 2:
                                zafmb1ref.fm1usenum = zafmb1ref.fm1uselist[1];
                                break;
                            /**** O_E ****/
                            case 3:
                                zafmb1ref.fm1usenum = zafmb1ref.fm1uselist[2];
                                break;
                            /**** O_IO ****/
                            case 4:
                                zafmb1ref.fm1usenum = zafmb1ref.fm1uselist[3];
                                break;
                        }
                    }

                    // fm1sttu1 bit 0x02 records that a USE procedure was selected; the code set
                    // letter and the return value 9 further down both read it.
                    zafmb1ref.fm1sttu1 |= 0x02;

                    // Without PCBBCFUM the method returns 2 at once with fm1usenum set, so no
                    // message is built; with PCBBCFUM set, processing goes on to the message.
                    if (!zailiref.ILIRCBA.RCBWPCBA.PCBBCFUM)
                    {
                        return 2;
                    }
                }
            }
        }

        // A ZCUSUALY call on a file with a status area returns 3 before any message once fm1sttu1
        // bit 0x40 is set, which the AT END or INVALID KEY branch above sets.
        if (((zafunccd & ZCFUNMSK) == ZCUSUALY) && (zafmb1ref.fm1fsdata.Block != null) &&
            ((zafmb1ref.fm1sttu1 & 0x40) == 0x40))
        {
            return 3;
        }

        // Code set letter for kinds with bit 0x08: 'I' when a ZCUSUALY call has a status area, or
        // a USE procedure was chosen under PCBBCFUM; 'U' in every other case.
        if ((zlmsgknd[zamsgidx] & 0x08) != 0)
        {
            if (((zafunccd & ZCFUNMSK) == ZCUSUALY && zafmb1ref.fm1fsdata.Block != null) ||
                ((zafmb1ref.fm1sttu1 & 0x02) == 0x02 && zailiref.ILIRCBA.RCBWPCBA.PCBBCFUM))
            {
                wkCodeSet = "I";
            }
            else
            {
                wkCodeSet = "U";
            }
        }

        if ((zlmsgknd[zamsgidx] & 0x01) != 0)
        {
            // fm2fiinf decides the name shown in the message: 0 or 3 decode fm1fileid as it
            // stands, 1 or 2 take the FMB2 file name wrapped in parentheses, and 4 takes fm1fileid
            // trimmed of blanks; any other value leaves the name null.
            switch (zafmb1ref.fm2fiinf)
            {
                case 0 or 3:
                    // Decodes the whole fixed-length fm1fileid with the run unit's alphanumeric
                    // encoding, trailing blanks included.
                    wkdsnm = zailiref.ILILIAA.LIAENCODING_X.GetString(zafmb1ref.fm1fileid.Block,
                        zafmb1ref.fm1fileid.Offset, zafmb1ref.fm1fileid.Length);
                    break;
                case 1 or 2:
                    wkdsnm = "(";
                    wkdsnm += zailiref.ILILIAA.LIAENCODING_X.GetString(zafmb1ref.fm1fmb2ref,
                        zafmb1ref.fm1fmb2ofs + zafmb1ref.fm2flnma, zafmb1ref.fm2flnml);
                    wkdsnm += ")";
                    break;
                case 4:
                {
                    int i;

                    // Skips leading blanks; i stops at the first non-blank byte or at Length when
                    // all bytes are blank.
                    for (i = 0; i < zafmb1ref.fm1fileid.Length; i++)
                    {
                        if (zafmb1ref.fm1fileid.Block[zafmb1ref.fm1fileid.Offset + i] != 32)
                        {
                            break;
                        }
                    }

                    // An all-blank fm1fileid, or one whose first byte is 0x00, is shown as '?'.
                    if (i < zafmb1ref.fm1fileid.Length && zafmb1ref.fm1fileid.Block[zafmb1ref.fm1fileid.Offset] != 0x00)
                    {
                        int wk1;
                        wk1 = i;

                        // Walks back over trailing blanks and 0x00 bytes so that i ends just past
                        // the last kept byte. Example: a 6-byte '  AB  ' gives wk1 2 and i 4,
                        // hence wk2 2 and the name 'AB'.
                        for (i = zafmb1ref.fm1fileid.Length;
                             (zafmb1ref.fm1fileid.Block[zafmb1ref.fm1fileid.Offset + i - 1] == 32) ||
                             (zafmb1ref.fm1fileid.Block[zafmb1ref.fm1fileid.Offset + i - 1] == 0x00);
                             i--)
                        {
                        }

                        int wk2;
                        wk2 = i - wk1;

                        wkdsnm = zailiref.ILILIAA.LIAENCODING_X.GetString(zafmb1ref.fm1fileid.Block,
                            zafmb1ref.fm1fileid.Offset + wk1, wk2);
                    }
                    else
                    {
                        wkdsnm = "?";
                    }
                }

                break;
            }
        }

        if ((zlmsgknd[zamsgidx] & 0x02) != 0)
        {
            // fm1stprm[0] holds the statement code; codes 1 to 8 give the verb name and any other
            // code gives 'XXXXXXX'.
            switch (zafmb1ref.fm1stprm[0])
            {
                case 1:
                    wkStandard = "OPEN";
                    break;
                case 2:
                    wkStandard = "CLOSE";
                    break;
                case 3:
                    wkStandard = "WRITE";
                    break;
                case 4:
                    wkStandard = "READ";
                    break;
                case 5:
                    wkStandard = "REWRITE";
                    break;
                /* ##74 ADD BEGIN */
                case 6:
                    wkStandard = "START";
                    break;
                case 7:
                    wkStandard = "DELETE";
                    break;
                case 8:
                    wkStandard = "UNLOCK";
                    break;
                /* ##74 ADD END */

                default:
                    wkStandard = "XXXXXXX";
                    break;
            }
        }

        if ((zlmsgknd[zamsgidx] & 0x04) != 0)
        {
            // The inspection text is whatever IOerror or the lock paths in IOcmfwa last stored in
            // fm1insch.
            wkKeyString = zafmb1ref.fm1insch;
        }

        string zlchr = null;

        // The kind value picks which prepared strings go into the message, always in the order
        // code set, verb, file name, inspection text, each only when its bit is set in the kind.
        switch (zlmsgknd[zamsgidx])
        {
            case 0:
                zlchr = COBOLMessage.JMP1MESS(zailiref.ILIRCBA, zlmsgno[zamsgidx], 0, zafmb1ref.fm1excep);
                break;
            case 1:
                zlchr = COBOLMessage.JMP1MESS(zailiref.ILIRCBA, zlmsgno[zamsgidx], 0, zafmb1ref.fm1excep, wkdsnm);
                break;
            case 3:
                zlchr = COBOLMessage.JMP1MESS(zailiref.ILIRCBA, zlmsgno[zamsgidx], 0, zafmb1ref.fm1excep, wkStandard,
                    wkdsnm);
                break;
            case 5:
                zlchr = COBOLMessage.JMP1MESS(zailiref.ILIRCBA, zlmsgno[zamsgidx], 0, zafmb1ref.fm1excep, wkdsnm,
                    wkKeyString);
                // Kind 5 ends the run right after building its message, whatever the function code
                // or the status area say.
                Abend.JMP1ABND(zailiref.ILILIAA.LIAPCBA, zlmsgno[zamsgidx], zlchr, zafmb1ref.fm1excep);
                break;
            case 7:
                zlchr = COBOLMessage.JMP1MESS(zailiref.ILIRCBA, zlmsgno[zamsgidx], 0, zafmb1ref.fm1excep, wkStandard,
                    wkdsnm, wkKeyString);
                break;
            case 8:
                zlchr = COBOLMessage.JMP1MESS(zailiref.ILIRCBA, zlmsgno[zamsgidx], 0, zafmb1ref.fm1excep, wkCodeSet);
                break;
            case 9:
                zlchr = COBOLMessage.JMP1MESS(zailiref.ILIRCBA, zlmsgno[zamsgidx], 0, zafmb1ref.fm1excep, wkCodeSet,
                    wkdsnm);
                break;
            case 11:
                zlchr = COBOLMessage.JMP1MESS(zailiref.ILIRCBA, zlmsgno[zamsgidx], 0, zafmb1ref.fm1excep, wkCodeSet,
                    wkStandard, wkdsnm);
                break;
            case 13:
                zlchr = COBOLMessage.JMP1MESS(zailiref.ILIRCBA, zlmsgno[zamsgidx], 0, zafmb1ref.fm1excep, wkCodeSet,
                    wkdsnm, wkKeyString);
                break;
            case 15:
                zlchr = COBOLMessage.JMP1MESS(zailiref.ILIRCBA, zlmsgno[zamsgidx], 0, zafmb1ref.fm1excep, wkCodeSet,
                    wkStandard, wkdsnm, wkKeyString);
                break;
            default:
                // A kind without a case abends with no message text.
                Abend.JMP1ABND(zailiref.ILIRCBA, zlmsgno[zamsgidx], (string)null);
                break;
        }

        // ZCONLYMG calls stop after the message with 0, so they never reach the abend below.
        if ((zafunccd & ZCFUNMSK) == ZCONLYMG)
        {
            return 0;
        }

        // Returns 9 when the program can see the error, either through a FILE STATUS area or
        // through a USE procedure chosen under PCBBCFUM; otherwise the prepared message is passed
        // to the abend.
        if ((zafmb1ref.fm1fsdata.Block != null) ||
            (((zafmb1ref.fm1sttu1 & 0x02) == 0x02) && zailiref.ILIRCBA.RCBWPCBA.PCBBCFUM))
        {
            return 9;
        } 

        Abend.JMP1ABND(zailiref.ILILIAA.LIAPCBA, zlmsgno[zamsgidx], zlchr, zafmb1ref.fm1excep);

        return (0);
    }

    /// <summary>
    /// Locks (function 1) or unlocks (function 2) the file's own mutex through
    /// DynamicLock.JMP1DSYC, keeping fm1opnst bit 0x10 in step with the held state. Any other
    /// function code does nothing and returns 0. A negative lock result builds message 331 with the
    /// file name and a reason and then abends; -1 is returned only if the abend comes back.
    /// </summary>
    public static int JMP5FSYC(ILI zailiref, int zafunccd, FMB1cm zafmb1ref)
    {
        int lcretcd = 0;
        Exception exception = null;

        switch (zafunccd)
        {
            case 1:
                // 1:LOCK
                lcretcd = DynamicLock.JMP1DSYC(zailiref.ILILIAA.LIAPCBA, 6,
                    ref zafmb1ref.fm1mutex, out exception);
                // Bit 0x10 of fm1opnst is set only after the lock succeeded, so it is never set
                // for a lock that was not taken.
                if (lcretcd >= 0)
                {
                    zafmb1ref.fm1opnst |= 0x10;
                }

                break;
            case 2:
                // 2:UNLOCK
                lcretcd = DynamicLock.JMP1DSYC(zailiref.ILILIAA.LIAPCBA, 8,
                    ref zafmb1ref.fm1mutex, out exception);
                if (lcretcd >= 0)
                {
                    // Cleared only after a successful unlock; a failed unlock leaves the bit set
                    // and goes on to the abend.
                    zafmb1ref.fm1opnst = (byte)(zafmb1ref.fm1opnst & ~(byte)0x10);
                }

                break;
        }

        if (lcretcd >= 0)
        {
            return (0);
        }

        string zlchr;
        string[] msgFills = new string[2];
        // The first message fill is the file name taken from FMB2 at fm2flnma with length
        // fm2flnml; the second tells why the lock call failed.
        msgFills[0] = zailiref.ILILIAA.LIAENCODING_X.GetString(zafmb1ref.fm1fmb2ref,
            zafmb1ref.fm1fmb2ofs + zafmb1ref.fm2flnma, zafmb1ref.fm2flnml);

        // -2 carries the lock exception's text and -1 means the wait timed out; any other negative
        // code leaves the second fill null.
        if (lcretcd == -2)
        {
            msgFills[1] = exception.Message;
        }
        else if (lcretcd == -1)
        {
            msgFills[1] = "THREAD-TIMEOUT";
        }

        // Message 331 is built and then passed to the abend together with the lock exception, when
        // there is one.
        zlchr = COBOLMessage.JMP1MESS(zailiref.ILIRCBA, 331, 0, exception, msgFills);
        Abend.JMP1ABND(zailiref.ILILIAA.LIAPCBA, 331, zlchr, exception);

        return (-1);
    }

    /// <summary>
    ///     コピー句FILEMCに見出し継続領域追加のクラスです。
    /// </summary>
    /// <param name="zailiref">i/o実行制御情報アドレス</param>
    /// <param name="zafunccd">ファイル・ステータス</param>
    /// <param name="zafmb1ref">コピー句FILEMC用SAM処理固有情報の先頭アドレス</param>
    /// <returns>処理継続の可否 0:処理継続 -1:処理終了</returns>
    internal static int IOcmfwa(ILI zailiref, FMB1cm zafmb1ref, int zafunccd)
    {
        // Holds the result of the last StaticLock call; creating and linking alone leave it 0.
        int lcretcd = 0;
        Exception exception;

        // Only codes 4 (ZCGFWA) and 8 (ZCFFWA) act; any other code returns 0 and changes nothing.
        switch (zafunccd)
        {
            // Creates the work area chosen by the organization bits of fm2flag1 (masked with 0xFC)
            // and then links it into the chain selected by fm1atflg. A constructor exception is
            // kept in fm1excep and returns -1 before any linking; an organization value not listed
            // leaves fm1fwa as it was.
            case 4:
                /*全体用ACB割当て*/
                switch (zafmb1ref.fm2flag1 & 0xFC)
                {
                    /*EXTERNAL-VSAMファイル(IND$FILE共通IO)*/
                    case 0x40:
                        try
                        {
                            zafmb1ref.fm1fwa = new FWAve(zailiref, zafmb1ref);
                        }
                        catch (Exception e20)
                        {
                            zafmb1ref.fm1excep = e20;
                            return (-1);
                        }

                        break;
                    /*相対ファイル*/
                    case 0x50:
                        try
                        {
                            zafmb1ref.fm1fwa = new FWAvr(zailiref, zafmb1ref);
                        }
                        catch (Exception e21)
                        {
                            zafmb1ref.fm1excep = e21;
                            return (-1);
                        }

                        break;
                    /*索引ファイル*/
                    case 0x60:
                        try
                        {
                            zafmb1ref.fm1fwa = new FWAvk(zailiref, zafmb1ref);
                        }
                        catch (Exception e22)
                        {
                            zafmb1ref.fm1excep = e22;
                            return (-1);
                        }

                        break;
                    /*LINE SEQ*/
                    case 0x0C:
                        try
                        {
                            zafmb1ref.fm1fwa = new FWAls(zailiref, zafmb1ref);
                        }
                        catch (Exception e23)
                        {
                            zafmb1ref.fm1excep = e23;
                            return (-1);
                        }

                        break;
                    /*固定長順編成*/
                    case 0x08:
                        try
                        {
                            // Fixed-length sequential files use the line-sequential work area when
                            // fs1libif is 0x80. The cast needs the object to be a
                            // LineSequentialFile; otherwise the InvalidCastException is caught
                            // below like a constructor failure.
                            if (((LineSequentialFile)(object)zafmb1ref).fs1libif == 0x80)
                            {
                                zafmb1ref.fm1fwa = new FWAls(zailiref, zafmb1ref);
                            }
                            else
                            {
                                zafmb1ref.fm1fwa = new FWApsw(zailiref, zafmb1ref);
                            }
                        }
                        catch (Exception e24)
                        {
                            zafmb1ref.fm1excep = e24;
                            return (-1);
                        }

                        break;
                    /*フォームファイル*/
                    case 0x7C:
                        try
                        {
                            zafmb1ref.fm1fwa = new FWAfmt(zailiref, zafmb1ref);
                        }
                        catch (Exception e25)
                        {
                            zafmb1ref.fm1excep = e25;
                            return (-1);
                        }

                        break;
                    /*プリンタ用順編成*/
                    case 0x74:
                        try
                        {
                            zafmb1ref.fm1fwa = new FWAps(zailiref, zafmb1ref);
                        }
                        catch (Exception e27)
                        {
                            zafmb1ref.fm1excep = e27;
                            return (-1);
                        }

                        break;
                }

                /*OPEN-CLOSEの１回の処理の中で参照し終わる場合*/
                switch (zafmb1ref.fm1atflg)
                {
                    // Attach flags 0x08, 0x20 and 0x80 push the work area onto the head of the
                    // run-unit chain RCBWFWAA without taking a lock, and the old head's back link
                    // then points to the new block.
                    case 0x08:
                    case 0x20:
                    case 0x80:
                        zafmb1ref.fm1fwa.fwafchn = (FWAcom)zailiref.ILIRCBA.RCBWFWAA;
                        zafmb1ref.fm1fwa.fwabchn = null;
                        zailiref.ILIRCBA.RCBWFWAA = zafmb1ref.fm1fwa;

                        if (zafmb1ref.fm1fwa.fwafchn != null)
                        {
                            zafmb1ref.fm1fwa.fwafchn.fwabchn = zafmb1ref.fm1fwa;
                        }

                        break;
                    /*OPEN-CLOSE中又はI-O同士で参照する場合*/
                    case 0x04:
                    case 0x10:
                    case 0x40:
                        // Attach flags 0x04, 0x10 and 0x40 use the process-wide chain PCBWFWAA,
                        // which is changed only while StaticLock is held: function 2 takes it here
                        // and function 4 in the finally block gives it back.
                        lcretcd = StaticLock.JMP1SSYC(zailiref.ILILIAA.LIAPCBA, 2, 4, out exception);

                        // When the lock cannot be taken, fm1fwa is dropped without linking,
                        // fm1sttu2 gets FC1STPS, and the negative code is returned; for -2 the
                        // exception and its text are also kept as fm1excep and the inspection
                        // text.
                        if (lcretcd < 0)
                        {
                            if (lcretcd == -2)
                            {
                                /* スレッドを中断にする */
                                zafmb1ref.fm1excep = exception;
                                zafmb1ref.fm1insch = exception.Message;
                            }

                            zafmb1ref.fm1sttu2 |= 0x40;

                            zafmb1ref.fm1fwa = null;

                            return (lcretcd);
                        }

                        try
                        {
                            // Pushes the block onto the head of the process chain; the finally
                            // block below releases the lock even if this linking throws.
                            zafmb1ref.fm1fwa.fwafchn = (FWAcom)zailiref.ILILIAA.LIAPCBA.PCBWFWAA;
                            zafmb1ref.fm1fwa.fwabchn = (FWAcom)zailiref.ILILIAA.LIAPCBA.PCBWFWAA;
                            zailiref.ILILIAA.LIAPCBA.PCBWFWAA = zafmb1ref.fm1fwa;

                            if (zafmb1ref.fm1fwa.fwafchn != null)
                            {
                                zafmb1ref.fm1fwa.fwafchn.fwabchn = zafmb1ref.fm1fwa;
                            }
                        }
                        finally
                        {
                            // The release result replaces lcretcd, so a failed release is returned
                            // even though linking succeeded, and in that case fm1fwa is cleared as
                            // well.
                            lcretcd = 0;

                            lcretcd = StaticLock.JMP1SSYC(zailiref.ILILIAA.LIAPCBA, 4, 4, out exception);

                            if (lcretcd < 0)
                            {
                                if (lcretcd == -2)
                                {
                                    /* スレッドを中断にする */
                                    zafmb1ref.fm1excep = exception;
                                    zafmb1ref.fm1insch = exception.Message;
                                }

                                zafmb1ref.fm1sttu2 |= 0x40;

                                zafmb1ref.fm1fwa = null;
                            }
                        }

                        break;
                }

                break;

            // Unlinks fm1fwa from the chain it was put on, using the same fm1atflg groups and the
            // same locking as creation, then clears its ACB and RPL lists and drops the reference;
            // fm1fwa must not be null here.
            case 8:
                /*全体用ACB開放*/
                switch (zafmb1ref.fm1atflg)
                {
                    case 0x08:
                    case 0x20:
                    case 0x80:
                        // When the block is the run-unit head, the head moves to its successor;
                        // otherwise its predecessor's forward link skips over it to its successor.
                        if (zafmb1ref.fm1fwa == zailiref.ILIRCBA.RCBWFWAA)
                        {
                            zailiref.ILIRCBA.RCBWFWAA = zafmb1ref.fm1fwa.fwafchn;

                            if (zafmb1ref.fm1fwa.fwafchn != null)
                            {
                                zafmb1ref.fm1fwa.fwafchn.fwabchn = zafmb1ref.fm1fwa.fwafchn;
                            }
                        }
                        else
                        {
                            zafmb1ref.fm1fwa.fwabchn.fwafchn = zafmb1ref.fm1fwa.fwafchn;

                            if (zafmb1ref.fm1fwa.fwafchn != null)
                            {
                                zafmb1ref.fm1fwa.fwafchn.fwabchn = zafmb1ref.fm1fwa.fwabchn;
                            }
                        }

                        break;
                    case 0x04:
                    case 0x10:
                    case 0x40:
                        // If the lock cannot be taken, the method returns before unlinking and
                        // leaves fm1fwa in place and still linked.
                        lcretcd = StaticLock.JMP1SSYC(zailiref.ILILIAA.LIAPCBA, 2, 4, out exception);

                        if (lcretcd < 0)
                        {
                            if (lcretcd == -2)
                            {
                                /* スレッドを中断にする */
                                zafmb1ref.fm1excep = exception;
                                zafmb1ref.fm1insch = exception.Message;
                            }

                            zafmb1ref.fm1sttu2 |= 0x40;

                            return (lcretcd);
                        }

                        try
                        {
                            // Moves the process head past the block, or links its predecessor past
                            // it, and then points the successor's back link at the block's
                            // predecessor.
                            if (zafmb1ref.fm1fwa == zailiref.ILILIAA.LIAPCBA.PCBWFWAA)
                            {
                                zailiref.ILILIAA.LIAPCBA.PCBWFWAA = zafmb1ref.fm1fwa.fwafchn;
                            }
                            else
                            {
                                zafmb1ref.fm1fwa.fwabchn.fwafchn = zafmb1ref.fm1fwa.fwafchn;
                            }

                            if (zafmb1ref.fm1fwa.fwafchn != null)
                            {
                                zafmb1ref.fm1fwa.fwafchn.fwabchn = zafmb1ref.fm1fwa.fwabchn;
                            }
                        }
                        finally
                        {
                            lcretcd = 0;

                            // A failed release is recorded the same way as on creation, but here
                            // processing still goes on to clear the work area below.
                            lcretcd = StaticLock.JMP1SSYC(zailiref.ILILIAA.LIAPCBA, 4, 4, out exception);

                            if (lcretcd < 0)
                            {
                                if (lcretcd == -2)
                                {
                                    /* スレッドを中断にする */
                                    zafmb1ref.fm1excep = exception;
                                    zafmb1ref.fm1insch = exception.Message;
                                }

                                zafmb1ref.fm1sttu2 |= 0x40;
                            }
                        }

                        break;
                }

                // Detaches the ACB and RPL lists from the work area before the FMB1 lets go of the
                // block.
                if (zafmb1ref.fm1fwa.fwaacbx != null)
                {
                    zafmb1ref.fm1fwa.fwaacbx = null;
                }

                if (zafmb1ref.fm1fwa.fwarplx != null)
                {
                    zafmb1ref.fm1fwa.fwarplx = null;
                }

                zafmb1ref.fm1fwa = null;

                break;
        }

        return (lcretcd);
    }

    /// <summary>
    ///     ファイル制御共通モジュールのクラスです。
    /// </summary>
    /// <param name="zarcbref">RCB論理アドレス表アドレス</param>
    /// <param name="zafmb1ref">FMB1先頭アドレス</param>
    /// <param name="zainsch">検査向き情報ポインタ</param>
    /// <returns>処理結果 0:処理継続</returns>
    public static int IOerror(RCB zarcbref, FMB1cm zafmb1ref, string zainsch)
    {
        // Condition bits turned into fm1sttu2 flags after the switch; cases that leave it 0 change
        // no fm1sttu2 bit.
        byte lcinmod = 0;
        int lcretcd;

        // Each known condition text sets fm1intfs and usually fm1insch; an unknown text changes
        // neither, and only fm1sttu1 bit 0x01 is set.
        switch (zainsch)
        {
            // Storage shortages quote the exception text, when there is one, as the inspection
            // text and use status 39 (C9031301OPCLIOaREGION); 0xC0 sets FC1SCND and FC1STPS.
            case "NOSTORAGE FOR FWA":
                lcinmod = 0xC0;

                if (zafmb1ref.fm1excep != null)
                {
                    zafmb1ref.fm1insch = "'" + zafmb1ref.fm1excep.Message + "'";
                }
                else
                {
                    zafmb1ref.fm1insch = "";
                }

                zafmb1ref.fm1intfs = 39;
                break;
            case "NOSTORAGE FOR ACBX LIST":
                lcinmod = 0xCC;

                if (zafmb1ref.fm1excep != null)
                {
                    zafmb1ref.fm1insch = "'" + zafmb1ref.fm1excep.Message + "'";
                }
                else
                {
                    zafmb1ref.fm1insch = "";
                }

                zafmb1ref.fm1intfs = 39;
                break;
            case "BLOCKED OPEN":
                // 0xC2 sets FC1SCND and FC1STPS and clears fm1sttu2 bit 0x08; status 51 is
                // C9031010OPCLaUNUSABLE.
                lcinmod = 0xC2;
                zafmb1ref.fm1insch = "BLKED-FILE";
                zafmb1ref.fm1intfs = 51;
                break;
            case "BLOCKED CLOSE":
                lcinmod = 0xC2;
                zafmb1ref.fm1insch = "BLKED-FILE";
                zafmb1ref.fm1intfs = 51;
                break;
            case "DUPLICATE OPEN":
                lcinmod = 0xC2;
                zafmb1ref.fm1insch = "DUPL-OPEN";
                // Status 29 is C4133001OPaDUPL_OPEN; a second CLOSE uses 30
                // (C4233001CLaNOT_OPENED) with 0xC0.
                zafmb1ref.fm1intfs = 29;
                break;
            case "DUPLICATE CLOSE":
                lcinmod = 0xC0;
                zafmb1ref.fm1insch = "NOT-OPENED";
                zafmb1ref.fm1intfs = 30;
                break;
            case "LOCKED OPEN":
                lcinmod = 0xC0;
                zafmb1ref.fm1insch = "LOCKED";
                // Status 26 is C3833001OPaLOCKED; the three ACS cases below share 46
                // (C9031006OPaVSAM_ACS) and differ only in the inspection text.
                zafmb1ref.fm1intfs = 26;
                break;
            case "ACS OUTPUT OPEN":
                lcinmod = 0xC0;
                zafmb1ref.fm1insch = "ACS=OUTPUT";
                zafmb1ref.fm1intfs = 46;
                break;
            case "ACS EXTEND OPEN":
                lcinmod = 0xC0;
                zafmb1ref.fm1insch = "ACS=EXTEND";
                zafmb1ref.fm1intfs = 46;
                break;
            case "ACS AND NOT ACS FILE IS MIXED":
                lcinmod = 0xC0;
                zafmb1ref.fm1insch = "ACS=MIXED";
                zafmb1ref.fm1intfs = 46;
                break;
            case "DBE3 ACCESS PATH ERROR":
                // 0xEC sets FC1SCND, FC1STPS, FC1STCL and fm1sttu2 bit 0x08. The status is 28
                // (C9031002OPaFILE_ATTR) when both low bits of fm1omode are set, as for mode 3,
                // and 27 (C3931001OPaFILE_ATTR) otherwise; fm1insch is left unchanged.
                lcinmod = 0xEC;

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "DATASET IS NOT UNIQUE":
                lcinmod = 0xEC;
                zafmb1ref.fm1insch = "INV-KEYDUP";
                // Unlike the neighbouring attribute checks, this one uses 27 whatever the open
                // mode is.
                zafmb1ref.fm1intfs = 27;
                break;
            case "DATASET IS NOT KSDS":
                lcinmod = 0xEC;
                zafmb1ref.fm1insch = "NOT-KSDS";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "DATASET IS NOT RRDS":
                // 0xE4 sets the same fm1sttu2 bits as 0xEC; only the inspection text and the
                // mode-dependent 27 or 28 choice follow.
                lcinmod = 0xE4;
                zafmb1ref.fm1insch = "NOT-RRDS";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "DATASET IS NOT ESDS":
                lcinmod = 0xE4;
                zafmb1ref.fm1insch = "NOT-ESDS";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "INVALID LRECL":
                lcinmod = 0xEC;
                zafmb1ref.fm1insch = "INV-LRECL";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "INVALID R.K.P.":
                lcinmod = 0xEC;
                zafmb1ref.fm1insch = "INV-RKP";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "INVALID KEYLEN":
                lcinmod = 0xEC;
                zafmb1ref.fm1insch = "INV-KEYLEN";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "NO DD STATEMENT":
                lcinmod = 0xCC;
                zafmb1ref.fm1insch = "NOT ASSIGNED";
                // Status 40 is C9131101OPaDDMISS; 0xCC sets FC1SCND, FC1STPS and bit 0x08, its
                // 0x08 bit having no effect of its own.
                zafmb1ref.fm1intfs = 40;
                break;
            case "UNKNOWN OPEN ERROR":
                lcinmod = 0xEC;

                // With an access-method option set in fm1coflg, the work area's own fwaovios
                // object derives the status; otherwise the process-level PCBWFRMOBJ does. Both get
                // function 60 and the first ACB entry, so fm1fwa and fwaacbx must exist.
                if (zafmb1ref.fm1coflg != 0)
                {
                    zafmb1ref.fm1intfs = (short)((zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, 60,
                        zafmb1ref.fm1fwa.fwaacbx[0])));
                }
                else
                {
                    zafmb1ref.fm1intfs =
                        (short)((zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, 60,
                            zafmb1ref.fm1fwa.fwaacbx[0])));
                }

                break;
            case "UNKNOWN CLOSE ERROR":
                lcinmod = 0xC2;

                if (zafmb1ref.fm1coflg != 0)
                {
                    // Same choice of status source as for UNKNOWN OPEN ERROR, with the result
                    // passed through lcretcd; 0xC2 clears bit 0x08 instead of setting it.
                    lcretcd = ((zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, 60,
                        zafmb1ref.fm1fwa.fwaacbx[0])));
                }
                else
                {
                    lcretcd = ((zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, 60,
                        zafmb1ref.fm1fwa.fwaacbx[0])));
                }

                zafmb1ref.fm1intfs = (short)lcretcd;
                break;
            case "UNUSABLE AMS":
                // 0xC4 sets FC1SCND, FC1STPS and bit 0x08; statuses 47 and 48 are
                // C9031007OPaVSAM_AMS and C9031008OPaVSAM_AMSCMD.
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "NO-AMS";
                zafmb1ref.fm1intfs = 47;
                break;
            case "ALTER COMMAND FAILED":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "ALTER-FAIL";
                zafmb1ref.fm1intfs = 48;
                break;
            case "BLDINDEX COMMAND FAILED":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "BLDIX-FAIL";
                zafmb1ref.fm1intfs = 48;
                break;
            case "UNCREATED FILE INPUT OPEN":
                // 0x80 sets only FC1SCND; status 7 is C0500001OPaVSAM_OPTIONAL, also used below
                // when an OPTIONAL file is created.
                lcinmod = 0x80;
                zafmb1ref.fm1insch = "*UNCIN OP*";
                zafmb1ref.fm1intfs = 7;
                break;
            case "UNCREATED FILE I-O OPEN VISM":
                lcinmod = 0xE4;
                zafmb1ref.fm1insch = "UNCREATED";
                zafmb1ref.fm1intfs = 2;
                break;
            case "EXCLUSIVE ERROR OPEN":
                lcinmod = 0xCC;
                zafmb1ref.fm1insch = "EXCL-ERROR";
                zafmb1ref.fm1intfs = 64;
                break;
            case "EXCLUSIVE ERROR I/O":
                // No lcinmod is set, so an exclusive-use error during I/O sets no fm1sttu2 bit,
                // unlike the OPEN case above, which uses 0xCC.
                zafmb1ref.fm1insch = "EXCL-ERROR";
                zafmb1ref.fm1intfs = 65;
                break;
            case "DUMMY PUT ERROR":
                lcinmod = 0xE4;
                zafmb1ref.fm1intfs = 43;
                break;
            case "DUMMY GET ERROR":
                lcinmod = 0xE4;
                zafmb1ref.fm1intfs = 43;
                break;
            case "DUMMY ERASE ERROR":
                lcinmod = 0xE4;
                zafmb1ref.fm1intfs = 43;
                break;
            case "DUMMY ENDREQ ERROR":
                lcinmod = 0xE4;
                zafmb1ref.fm1intfs = 43;
                break;
            case "UNOPENED CLOSE PROCESS":
                // 0x80 sets only FC1SCND and the status is 0 (C0000001).
                lcinmod = 0x80;
                zafmb1ref.fm1intfs = 0;
                zafmb1ref.fm1insch = "*UNOPN CL*";
                break;
            case "NOSTORAGE FOR RECORD AREA":
                lcinmod = 0xE4;
                zafmb1ref.fm1intfs = 39;
                zafmb1ref.fm1insch = "*NO RAREA*";
                break;
            case "UNCREATE FILE UNDER ACS":
                lcinmod = 0xE4;
                zafmb1ref.fm1insch = "ACS=CREATE";
                zafmb1ref.fm1intfs = 46;
                break;
            case "S-READ AFTER AT END":
                zafmb1ref.fm1insch = "AT-END";
                zafmb1ref.fm1intfs = 34;
                break;
            case "S-READ AT UNDEFINED CRP":
                zafmb1ref.fm1insch = "POS-ERROR";
                zafmb1ref.fm1intfs = 35;
                break;
            case "S-WRITE AFTER NO SPACE":
                // Organization 0x40 in fm2flag1 gets status 54 (C9033001WRaAFTER_NOSPACE) and the
                // text NOSPACE; every other organization gets 44 (C2432502WRaAFTER_NOSPC).
                if ((zafmb1ref.fm2flag1 & 0xFC) == 0x40)
                {
                    zafmb1ref.fm1insch = "NOSPACE";
                    zafmb1ref.fm1intfs = 54;
                }
                else
                {
                    zafmb1ref.fm1insch = "*BOUNDARY*";
                    zafmb1ref.fm1intfs = 44;
                }

                break;
            case "EXCEED PUT RECORD LENGTH":
                zafmb1ref.fm1insch = "EXCEED-LEN";
                zafmb1ref.fm1intfs = 32;
                break;
            case "INVALID RECLEN":
                zafmb1ref.fm1insch = "INV-LEN";
                // Status 114 is C4432003WRRWaINV_RECLEN, while EXCEED PUT RECORD LENGTH above uses
                // 32 (C4432001WRRWaMAX_RECLEN).
                zafmb1ref.fm1intfs = 114;
                break;
            case "S-WRITE NO ASCENDING KEY":
                zafmb1ref.fm1insch = "*NO ASEND*";
                zafmb1ref.fm1intfs = 16;
                break;
            case "S-REWRITE SEQUENCE ERROR":
                // The four sequence errors of REWRITE and DELETE share 31 (C4333001RWDLaNOREAD),
                // and the key-change cases use 15 (C2132201RWDLaALTERED_KEY).
                zafmb1ref.fm1insch = "NO-READ";
                zafmb1ref.fm1intfs = 31;
                break;
            case "DUP-REWRITE SEQUENCE ERROR":
                zafmb1ref.fm1insch = "NO-READ";
                zafmb1ref.fm1intfs = 31;
                break;
            case "S-DELETE SEQUENCE ERROR":
                zafmb1ref.fm1insch = "NO-READ";
                zafmb1ref.fm1intfs = 31;
                break;
            case "DUP-DELETE SEQUENCE ERROR":
                zafmb1ref.fm1insch = "NO-READ";
                zafmb1ref.fm1intfs = 31;
                break;
            case "S-REWRITE KEY CHANGE":
                zafmb1ref.fm1insch = "*KEY-CHG*";
                zafmb1ref.fm1intfs = 15;
                break;
            case "DUP-REWRITE KEY CHANGE":
                zafmb1ref.fm1insch = "*KEY-CHG*";
                zafmb1ref.fm1intfs = 15;
                break;
            case "S-READ AT UNOPENED FILE":
                zafmb1ref.fm1insch = "*NOPN END*";

                // fm2flag2 bit 0x80 selects the OPTIONAL-file status 14 (C1032104RDaOPTNL_NOFILE)
                // over 12 (C1032103RDaNOFILE).
                if ((zafmb1ref.fm2flag2 & 0x80) == 0x80)
                {
                    zafmb1ref.fm1intfs = 14;
                }
                else
                {
                    zafmb1ref.fm1intfs = 12;
                }

                break;
            case "R-READ AT UNOPENED VSAM":
                zafmb1ref.fm1insch = "*NOPN INV*";

                // With fm2flag2 bit 0x80 the status is 19 (C2332402RDSTaOPTNL_NOFILE), otherwise
                // 20 (C2332403RDSTaNOFILE); START below uses the same rule.
                if ((zafmb1ref.fm2flag2 & 0x80) == 0x80)
                {
                    zafmb1ref.fm1intfs = 19;
                }
                else
                {
                    zafmb1ref.fm1intfs = 20;
                }

                break;
            case "START AT UNOPENED VSAM":
                zafmb1ref.fm1insch = "*NOPN INV*";

                if ((zafmb1ref.fm2flag2 & 0x80) == 0x80)
                {
                    zafmb1ref.fm1intfs = 19;
                }
                else
                {
                    zafmb1ref.fm1intfs = 20;
                }

                break;
            case "PHYSICAL I/O ERROR":
                // Calls PCBWFRMOBJ with function 68 and the first RPL entry, then sets status 3
                // (C3032001IOaERROR) whatever that call returned; fm1fwa and fwarplx must exist.
                lcretcd =
                    ((zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, 68, zafmb1ref.fm1fwa.fwarplx[0])));
                zafmb1ref.fm1intfs = 3;
                break;
            case "AT END CONDITION":
                zafmb1ref.fm1insch = "*AT END*";
                zafmb1ref.fm1intfs = 10;
                break;
            case "DUPLICATE KEY":
                zafmb1ref.fm1insch = "*DUP KEY*";
                zafmb1ref.fm1intfs = 17;
                break;
            case "NO RECORD FOUND":
                zafmb1ref.fm1insch = "*NO REC*";
                zafmb1ref.fm1intfs = 18;
                break;
            case "NO SPACE":
                zafmb1ref.fm1insch = "*NO SPACE*";

                // Organization 0x40 uses 22 (C3432501WRaESDS_NOSPC) and every other organization
                // 21 (C2432501WRaKSDSRRDS_NOSPC).
                if ((zafmb1ref.fm2flag1 & 0xFC) == 0x40)
                {
                    zafmb1ref.fm1intfs = 22;
                }
                else
                {
                    zafmb1ref.fm1intfs = 21;
                }

                break;
            case "S-READ RRN>REL.KEY":
                zafmb1ref.fm1insch = "RRN>R.KEY";
                zafmb1ref.fm1intfs = 13;
                break;
            case "S-WRITE RRN>REL.KEY":
                zafmb1ref.fm1insch = "RRN>R.KEY";
                zafmb1ref.fm1intfs = 24;
                break;
            case "UNKNOWN I/O ERROR":
                // Same choice of status source as UNKNOWN OPEN ERROR, but with function 64 and the
                // first RPL entry.
                if (zafmb1ref.fm1coflg != 0)
                {
                    zafmb1ref.fm1intfs = (short)((zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, 64,
                        zafmb1ref.fm1fwa.fwarplx[0])));
                }
                else
                {
                    zafmb1ref.fm1intfs =
                        (short)((zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, 64,
                            zafmb1ref.fm1fwa.fwarplx[0])));
                }

                break;
            case "S-REWRITE RECLEN CHANGE":
                zafmb1ref.fm1insch = "ALTD-LEN";
                zafmb1ref.fm1intfs = 33;
                break;
            case "INCORRECT REL.KEY":
                zafmb1ref.fm1insch = "R.KEY-ERR";
                zafmb1ref.fm1intfs = 55;
                break;
            case "NOT SAME N-KEY AND R-KEY":
                zafmb1ref.fm1insch = "N.KY!=R.KY";
                // These key checks all share the generic I/O status 3 and differ only in fm1insch.
                zafmb1ref.fm1intfs = 3;
                break;
            case "R-REWRITE KEY CHANGE VISM":
                zafmb1ref.fm1insch = "KEY-CHANGE";
                zafmb1ref.fm1intfs = 3;
                break;
            case "S-REWRITE KEY CHANGE VISM":
                zafmb1ref.fm1insch = "KEY-CHANGE";
                zafmb1ref.fm1intfs = 3;
                break;
            case "VALIDITY KEYLEN ZERO VISM":
                zafmb1ref.fm1insch = "KEYLEN=0";
                zafmb1ref.fm1intfs = 3;
                break;
            case "DUP-DELETE KEY CHANGE":
                zafmb1ref.fm1insch = "*KEY-CHG*";
                zafmb1ref.fm1intfs = 15;
                break;
            case "JYKDBEXT UNAVAIRABLE":
                zafmb1ref.fm1insch = "*DBEXT*";
                // Status 78 is C9039101OPIOaDBEXT; no fm1sttu2 bit is set.
                zafmb1ref.fm1intfs = 78;
                break;
            case "RDB2 ACCESS PATH ERROR":
                lcinmod = 0xEC;

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "INVALID PASSWORD":
                lcinmod = 0xCC;
                zafmb1ref.fm1insch = "PASSWORD";
                // Status 91 is C9131001OPaPSWD_ERR, and status 9 below is C0700001CUaNONREEL.
                zafmb1ref.fm1intfs = 91;
                break;
            case "CLOSE UNIT FOR NON-REEL/UNIT":
                zafmb1ref.fm1insch = "*NON-REEL*";
                zafmb1ref.fm1intfs = 9;
                break;
            case "DEFINE CLUSTER COMMAND FAILED":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "DEFCL-FAIL";
                zafmb1ref.fm1intfs = 48;
                break;
            case "FILE DYNAMIC ALLOCATION ERROR":
                lcinmod = 0xC4;
                // Sets the status only; fm1insch keeps its earlier value.
                zafmb1ref.fm1intfs = 93;
                break;
            /* #1209 ADD START *****************************/
            case "NOSTORAGE FOR PARAMETER AREA":
                lcinmod = 0xC4;

                if (zafmb1ref.fm1excep != null)
                {
                    zafmb1ref.fm1insch = "'" + zafmb1ref.fm1excep.Message + "'";
                }
                else
                {
                    zafmb1ref.fm1insch = "";
                }

                zafmb1ref.fm1intfs = 39;
                break;
            /* #1209 ADD END *******************************/
            case "FILE NOT EXISTED":
                lcinmod = 0xD4;
                zafmb1ref.fm1insch = "NON-FILE";
                // 0xD4 acts like 0xC4 here, because its 0x10 bit has no mapping; status 92 is
                // C3531001OPaFILE_NONFILE.
                zafmb1ref.fm1intfs = 92;
                break;
            case "CREATED OPTIONAL FILE":
                zafmb1ref.fm1insch = "*FILE-CRE*";
                zafmb1ref.fm1intfs = 7;
                break;

            /* #0402 ADD START **********************/
            case "INVALID OPEN MODE FOR READ/START":
                // The three open-mode checks set only fm1intfs, 36 to 38, and keep fm1insch and
                // fm1sttu2 as they were.
                zafmb1ref.fm1intfs = 36;
                break;
            case "INVALID OPEN MODE FOR WRITE":
                zafmb1ref.fm1intfs = 37;
                break;
            case "INVALID OPEN MODE FOR REWRITE/DELETE":
                zafmb1ref.fm1intfs = 38;
                break;
            /* #0402 ADD END   **********************/
            /* #0402 ADD START **********************/
            case "UNMATCH FILE ACCESS METHOD":
                lcinmod = 0xCC;
                zafmb1ref.fm1insch = "ACC-METHOD";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "KEY ATTRIBUTE ERROR":
                lcinmod = 0xCC;
                zafmb1ref.fm1insch = "KEY-ATTR";

                // 84 (C9031014OPaKEY_ATTR) when both low bits of fm1omode are set, otherwise 80
                // (C3931002OPaKEY_ATTR).
                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 84;
                }
                else
                {
                    zafmb1ref.fm1intfs = 80;
                }

                break;
            /* #0402 ADD END ************************/
            case "INVALID RECORD MODE":
                lcinmod = 0xE4;
                zafmb1ref.fm1insch = "REC-MODE";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "INPUT/OUTPUT ERROR FOR UNUSABLE FILE":
                zafmb1ref.fm1insch = "BLKED-FILE";
                // Status 52 is C9032003IOaUNUSABLE, the I/O-time partner of the blocked OPEN and
                // CLOSE status 51.
                zafmb1ref.fm1intfs = 52;
                break;
            case "DATASET IS NOT TEXT":
                lcinmod = 0xE4;
                zafmb1ref.fm1insch = "NOT-TEXT";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "PHYSICAL I/O ERROR AT TEXT FILE":
                zafmb1ref.fm1insch = "PHYSIC-ERR";
                zafmb1ref.fm1intfs = 3;
                break;
            case "NO SPACE AT TEXT FILE":
                zafmb1ref.fm1insch = "*NO SPACE*";
                // Text files use 23 (C3432601WRaQSAM_NOSPC) for a full medium.
                zafmb1ref.fm1intfs = 23;
                break;

            /***** #0410 ADD START *****************/
            case "CONVERT ERROR IN CCTL":
                // The CCTL conversion and DEPENDING overflow conditions set only the status, 102
                // and 97.
                zafmb1ref.fm1intfs = 102;
                break;

            case "OBJECT VALUE OF DEPENDING IS OVER":
                zafmb1ref.fm1intfs = 97;
                break;
            /***** #0410 ADD END *******************/
            /* #7201 ADD START *****************/
            case "EPA ORDER LENGTH IS GREATER THAN RECORD LEN":
                zafmb1ref.fm1insch = "OVER-RECLN";
                zafmb1ref.fm1intfs = 99;
                break;
            /* #7201 ADD END *******************/
            /* #7202 ADD START *****************/
            case "PTXT OPEN MODE IS INVALID IN SXO":
                lcinmod = 0xC0;
                zafmb1ref.fm1insch = "OPEN-MODE";
                // Status 2 is C9031001OPCLaERROR, the general open/close error shared by the
                // following server, lock and read-only cases.
                zafmb1ref.fm1intfs = 2;
                break;

            case "FORMAT AND FMT-REC ARE SPECIFIED":
                zafmb1ref.fm1insch = "FORMAT";
                zafmb1ref.fm1intfs = 89;
                break;
            /* #7202 ADD END *******************/
            case "OPEN/CLOSE ERROR LOAD":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "LOAD";
                // Status 103 is C9031020OPCLaLOAD; 0xC4 sets FC1SCND, FC1STPS and bit 0x08.
                zafmb1ref.fm1intfs = 103;
                break;
            case "NOSTORAGE FOR MEMORY SPACE":
                zafmb1ref.fm1insch = "*NO MEMOR*";
                zafmb1ref.fm1intfs = 39;
                break;
            case "FONT IS NOT FOUND IN PRT ATTRIBUTE OF FILE":
                zafmb1ref.fm1insch = "FONT";
                zafmb1ref.fm1intfs = 104;
                break;
            case "BLOCKED UNLOCK":
                lcinmod = 0xC0;
                zafmb1ref.fm1insch = "BLKED-FILE";
                zafmb1ref.fm1intfs = 105;
                break;
            case "NOT-OPENED":
                lcinmod = 0xC0;
                zafmb1ref.fm1insch = "NOT-OPENED";
                zafmb1ref.fm1intfs = 106;
                break;
            case "PERMANENT ERROR AT OPEN/CLOSE":
                lcinmod = 0xC4;
                // Always asks PCBWFRMOBJ with function 60 and the first ACB entry, without the
                // fm1coflg choice used for the unknown errors.
                zafmb1ref.fm1intfs =
                    (short)((zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, 60,
                        zafmb1ref.fm1fwa.fwaacbx[0])));
                break;
            case "SPECIFIED FUNCTION IS NOT SUPPORT":
                // Status 107 is C3731002OPaNO_SUPPORT, the open-time form; the I/O-time form
                // further down uses 147.
                lcinmod = 0xC4;

                zafmb1ref.fm1insch = "UNSUPPORT";
                zafmb1ref.fm1intfs = 107;
                break;
            case "INVALID BLOCK LENGTH":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "INV-BLKSZ";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "INVALID CODESET":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "INV-CODEST";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "INVALID COLLATING SEQUENTIAL":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "INV-COLSEQ";

                if ((zafmb1ref.fm1omode & 0x03) == 0x03)
                {
                    zafmb1ref.fm1intfs = 28;
                }
                else
                {
                    zafmb1ref.fm1intfs = 27;
                }

                break;
            case "INVALID KEY SEGMENT":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "INV-KEYSTR";
                // Always 27, like DATASET IS NOT UNIQUE.
                zafmb1ref.fm1intfs = 27;
                break;
            /**** #6303 ADD START ****/
            case "SESSION OF FILE SERVER IS REJECT":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "SERVER";
                zafmb1ref.fm1intfs = 2;
                break;
            case "OPEN WITH LOCK IS NOT SUPPORT":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "NO-LOCK";
                zafmb1ref.fm1intfs = 2;
                break;
            /* ##68 ADD START */
            case "FILE IS LOCKED BY ANOTHER USER":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "FILE-LOCK";
                // Status 108 is C9331001OPaFILE_LOCK; record locks during I/O use 111
                // (C9932001IOaRECORD_LOCK).
                zafmb1ref.fm1intfs = 108;
                break;
            case "NO SPACE FOR OPEN FILE":
                lcinmod = 0xC4;

                if (zafmb1ref.fm1excep != null)
                {
                    zafmb1ref.fm1insch = "'" + zafmb1ref.fm1excep.Message + "'";
                }
                else
                {
                    zafmb1ref.fm1insch = "*OPEN-MEM*";
                    zafmb1ref.fm1insch = "";
                }

                zafmb1ref.fm1intfs = 39;
                break;
            /* ##68 ADD END */
            case "RECORD IS LOCKED BY ANOTHER USER":
                zafmb1ref.fm1insch = "REC-LOCK";
                zafmb1ref.fm1intfs = 111;
                break;
            case "INVALID CHAR TRANSLATE FROM NATIVE TO CODESET":
                zafmb1ref.fm1insch = "NO-TRANS";
                zafmb1ref.fm1intfs = 110;
                break;
            /**** #6303 ADD END ****/
            /* ##67 ADD START */
            case "INVALID CHARACTER IN LINE SEQUENTIAL FILE":
                zafmb1ref.fm1insch = "INV-CHAR";
                zafmb1ref.fm1intfs = 109;
                break;
            /* ##67 ADD END */
            /* ##70 ADD START */
            case "PERMANENT ERROR AT I-O":
                // Same source as PERMANENT ERROR AT OPEN/CLOSE but with function 64 and the first
                // RPL entry, and no fm1sttu2 bit.
                zafmb1ref.fm1intfs =
                    (short)((zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, 64,
                        zafmb1ref.fm1fwa.fwarplx[0])));
                break;
            case "DYNAMIC WRITE RECORD NUMBER IS ZERO":
                // Shares 21 (C2432501WRaKSDSRRDS_NOSPC) with the NO SPACE case.
                zafmb1ref.fm1intfs = 21;
                break;
            /* ##70 ADD END */

            /* ##73 ADD START */
            case "PTXT OPEN MODE IS INVALID":
                lcinmod = 0xC0;
                zafmb1ref.fm1insch = "OPEN-MODE";
                zafmb1ref.fm1intfs = 2;
                break;
            /* ##73 ADD END */
            case "INVALID OPEN/CLOSE FOR READ ONLY FILE":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "READ-ONLY";
                zafmb1ref.fm1intfs = 2;
                break;
            /* ##62 ADD START */
            case "LOCK TABLE IS FULL":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "LOCK-FULL";
                zafmb1ref.fm1intfs = 2;
                break;
            /* ##62 ADD END */
            case "INVALID STATEMENT FOR READ ONLY FILE":
                zafmb1ref.fm1insch = "READ-ONLY";
                // Status 113 is C9032012WRRWDLaREAD_ONLY; the open-time read-only case above uses
                // 2 with 0xC4.
                zafmb1ref.fm1intfs = 113;
                break;
            case "INVALID DELIMITER":
                lcinmod = 0xE4;
                zafmb1ref.fm1insch = "INV-DELMTR";
                zafmb1ref.fm1intfs = 27;
                break;
            /*##74 ADD START*/
            case "INVALID FOVL":
                zafmb1ref.fm1insch = "FOVL";
                zafmb1ref.fm1intfs = 115;
                break;
            case "INVALID FCB":
                zafmb1ref.fm1insch = "FCB";
                zafmb1ref.fm1intfs = 116;
                break;
            /*##74 ADD END*/
            case "OPEN UNIT FOR NON-REEL/UNIT":
                zafmb1ref.fm1insch = "*NON-REEL*";
                zafmb1ref.fm1intfs = 117;
                break;
            case "NO SPACE AT CLOSE":
                zafmb1ref.fm1insch = "*NO SPACE*";

                // Organization 0x40 uses 22 with 0xE4, which sets FC1SCND, FC1STPS, FC1STCL and
                // bit 0x08; every other organization uses 21 with 0xE2, which sets the same first
                // three but clears bit 0x08.
                if ((zafmb1ref.fm2flag1 & 0xFC) == 0x40)
                {
                    lcinmod = 0xE4;
                    zafmb1ref.fm1intfs = 22;
                }
                else
                {
                    lcinmod = 0xE2;
                    zafmb1ref.fm1intfs = 21;
                }

                break;
            case "PHYSICAL I/O ERROR AT RECORD FILE":
                zafmb1ref.fm1insch = "PHYSIC-ERR";
                zafmb1ref.fm1intfs = 3;
                break;
            case "I/O ERROR LOAD":
                zafmb1ref.fm1insch = "LOAD";
                // Status 4 is C9032001IOaERROR; status 83 below is C0400001RDaMAX_RECLEN.
                zafmb1ref.fm1intfs = 4;
                break;
            case "READ EXCEED RECORD LENGTH":
                zafmb1ref.fm1insch = "*MAX-RECL*";
                zafmb1ref.fm1intfs = 83;
                break;
            case "C-ISAM RAN/DYN WRITE UNSUPPORT":
                zafmb1ref.fm1insch = "UNSUPPORT";
                zafmb1ref.fm1intfs = 120;
                break;
            case "INVALID PRT-INF":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "PRT-INF";
                zafmb1ref.fm1intfs = 123;
                break;
            case "FOVL LOAD ERROR":
                zafmb1ref.fm1insch = "LOAD-FOVL"; //##187
                // FOVL and font server load errors share 121 (C9032016IOaLOAD) and differ in
                // fm1insch.
                zafmb1ref.fm1intfs = 121;
                break;
            case "FOVL ERROR AT CLOSE":
                lcinmod = 0xC4;
                zafmb1ref.fm1intfs = 122;
                break;
            case "FOVL ERROR AT WRITE":
                zafmb1ref.fm1intfs = 115;
                break;

            /*##068 ADD START*/
            case "FONTSERVER LOAD ERROR":
                zafmb1ref.fm1insch = "LOAD-FWFS";
                zafmb1ref.fm1intfs = 121;
                break;
            case "FONTSERVER OPEN ERROR":
                zafmb1ref.fm1insch = "OPEN-FWFS";
                zafmb1ref.fm1intfs = 124;
                break;
            case "MEFT/PRINT OPEN/CLOSE ERROR":
                // Both MEFT/PRINT conditions use 125; only the open/close form sets fm1sttu2 bits
                // through 0xC4.
                zafmb1ref.fm1intfs = 125;
                lcinmod = 0xC4;
                break;
            case "MEFT/PRINT I-O ERROR":
                zafmb1ref.fm1intfs = 125;
                break;
            /*##068 ADD END*/
            //##77 ADD START
            case "CONVERT OPEN/CLOSE ERROR":
                // Status 127 for open/close and 128 for I/O conversion errors; only the first sets
                // 0xC4.
                zafmb1ref.fm1intfs = 127;
                lcinmod = 0xC4;
                break;
            case "CONVERT I-O ERROR":
                zafmb1ref.fm1intfs = 128;
                break;
            //##77 ADD END
            //##80 ADD START 
            case "INVALID SFS-INF":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "SFS-INF";
                zafmb1ref.fm1intfs = 130;
                break;
            case "INVALID FONT-TABLE":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "FONT-TABLE";
                zafmb1ref.fm1intfs = 123;
                break;
            case "THREAD_SYNC ABANDONED OPEN/CLOSE": //##187
                // The thread synchronization cases use 134 to 136 at open/close, with 0xC0, and
                // 137 to 139 during I/O, with no fm1sttu2 bit.
                lcinmod = 0xC0;
                zafmb1ref.fm1insch = "ABANDONED";
                zafmb1ref.fm1intfs = 134;
                break;
            case "THREAD_SYNC TIMEOUT OPEN/CLOSE": //##187
                lcinmod = 0xC0;
                zafmb1ref.fm1insch = "THREAD-TIMEOUT";
                zafmb1ref.fm1intfs = 135;
                break;
            case "THREAD_SYNC ERROR OPEN/CLOSE": //##187
                lcinmod = 0xC0;
                zafmb1ref.fm1intfs = 136;
                break;
            case "THREAD_SYNC ABANDONED I-O": //##187
                zafmb1ref.fm1insch = "ABANDONED";
                zafmb1ref.fm1intfs = 137;
                break;
            case "THREAD_SYNC TIMEOUT I-O": //##187
                zafmb1ref.fm1insch = "THREAD-TIMEOUT";
                zafmb1ref.fm1intfs = 138;
                break;
            case "THREAD_SYNC ERROR I-O": //##187
                zafmb1ref.fm1intfs = 139;
                break;
            //##80 ADD END
            case "INVALID KEYRCS": //##86
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "INV-KEYRCS";
                zafmb1ref.fm1intfs = 27;
                break;
            case "START FIRST UNSUPPORT": //##78
                zafmb1ref.fm1insch = "UNSUPPORT";
                zafmb1ref.fm1intfs = 140;
                break;
            case "LOAD ERR EXFH": //##078
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "LOAD-EXFH";
                zafmb1ref.fm1intfs = 141;
                break;
            case "INVALID EXFH INF":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "EXFH-INF";
                zafmb1ref.fm1intfs = 142;
                break;
            case "UNICODE UNSUPPORT":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "UNSUPPORT";
                zafmb1ref.fm1intfs = 143;
                break;
            case "INVALID FCB AT OPEN": //##79
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "FCB";
                zafmb1ref.fm1intfs = 126;
                break;
            case "INVALID CHAR-SET": //01
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "CSET";
                zafmb1ref.fm1intfs = 131;
                break;
            case "EDIT ERROR IN PSFILE":
                // Status 69 is C0400002RDaEDIT_ERR; the PS file cases below set only fm1intfs.
                zafmb1ref.fm1intfs = 69;
                break;
            //##72 ADD START
            case "PHYSICAL OPEN/CLOSE ERROR AT PSFILE":
                lcinmod = 0xC4;
                // PSFILE statuses: 1 and 2 for physical and logical open/close errors with 0xC4, 3
                // and 4 for physical and logical I/O errors.
                zafmb1ref.fm1intfs = 1;
                break;
            case "PHYSICAL I/O ERROR AT PSFILE":
                zafmb1ref.fm1intfs = 3;
                break;
            case "OPEN/CLOSE ERROR AT PSFILE":
                lcinmod = 0xC4;
                zafmb1ref.fm1intfs = 2;
                break;
            case "I/O ERROR AT PSFILE":
                zafmb1ref.fm1intfs = 4;
                break;
            //##72 ADD END
            case "NO-SPACE ERROR IN PS FILE":
                zafmb1ref.fm1intfs = 71;
                break;
            case "TERMINAL GET ERROR IN PS FILE":
                zafmb1ref.fm1intfs = 72;
                break;
            case "INVALID CODE IS RETURN IN PS FILE":
                zafmb1ref.fm1intfs = 119;
                break;
            case "NO-MSG AT NOWAIT MODE":
                zafmb1ref.fm1intfs = 90;
                break;
            case "MESSAGE OVER BUT STORED":
                zafmb1ref.fm1intfs = 118;
                break;
            case "WAITING MESSAGE IN PS FILE":
                zafmb1ref.fm1intfs = 73;
                break;
            case "DESTINATION ERROR1 IN PS FILE":
                zafmb1ref.fm1intfs = 74;
                break;
            case "MESSAGE LENGTH OVER IN PS FILE":
                zafmb1ref.fm1intfs = 75;
                break;
            case "MESSAGE ERROR WITH TERM IN PS FILE":
                zafmb1ref.fm1intfs = 76;
                break;
            case "OTHER CANCEL AT READ IN PS FILE": //##85
                zafmb1ref.fm1intfs = 129;
                break;
            case "DESTINATION ERROR2 IN PS FILE":
                zafmb1ref.fm1intfs = 77;
                break;
            case "MESSAGE OVER IN PS FILE":
                zafmb1ref.fm1intfs = 87;
                break;
            case "MESSAGE AREA LACK IN PS FILE":
                zafmb1ref.fm1intfs = 88;
                break;
            case "DEAD-LOCK ERROR IN PS FILE":
                zafmb1ref.fm1intfs = 70;
                break;
            case "INTERNAL ERROR IN PS FILE":
                zafmb1ref.fm1intfs = 144;
                break;
            case "DESTINATION UNSUPPORT": //##74
                zafmb1ref.fm1intfs = 145;
                break;
            case "INVALID FUNCTION IN PS FILE":
                zafmb1ref.fm1intfs = 146;
                break;
            /* #01 ADD START ***************/
            case "START = WITH REVERSED FOT DUPLICATE KEY UNSUPPORT":
                // These unsupported START and DELETE variants share 140
                // (C9032022STaFIRST_UNSUPPORT) and are told apart only by the longer fm1insch
                // text.
                zafmb1ref.fm1insch = "UNSUPPORT(START=REVERSED WITH DUPKEY)";
                zafmb1ref.fm1intfs = 140;
                break;
            case "DELETE AFTER START WITH REVERSED(DUPLICATE) UNSUPPORT":
                zafmb1ref.fm1insch = "UNSUPPORT(DELETE AFTER START REVERSED WITH DUPKEY)";
                zafmb1ref.fm1intfs = 140;
                break;
            case "START GENERIC KEY UNSUPPORT":
                zafmb1ref.fm1insch = "UNSUPPORT(START GENERIC KEY)";
                zafmb1ref.fm1intfs = 140;
                break;
            /* #01 ADD END   **************/

            /* #0529 ADD START *************/
            case "SPECIFIED FUNCTION IS NOT SUPPORT AT I-O":
                zafmb1ref.fm1insch = "UNSUPPORT";
                // Status 147 is C3732001IOaNO_SUPPORT and 150 below is C4932001RWaBSAM_UNSUPPORT.
                zafmb1ref.fm1intfs = 147;
                break;
            /* #0529 ADD END   *************/
            /* #10344 ADD START *************/
            case "BSAM REWRITE UNSUPPORT":
                zafmb1ref.fm1insch = "UNSUPPORT";
                zafmb1ref.fm1intfs = 150;
                break;
            /* #10344 ADD END *************/
            case "LOCAL STORAGE PATH GET ERROR":
                // Raised by yconcat: this case for a -2 result, the next one for -1; both use
                // 0xC4.
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "LOCALSTORAGE ERROR";
                zafmb1ref.fm1intfs = 151;
                break;
            case "INVALID ASSIGN FOR LOCAL STORAGE":
                lcinmod = 0xC4;
                zafmb1ref.fm1insch = "INVALID LOCALSTORAGE ASSIGN";
                zafmb1ref.fm1intfs = 152;
                break;
        }

        // Maps lcinmod onto fm1sttu2: 0x80 sets FC1SCND (0x04), 0x40 sets FC1STPS, 0x20 sets
        // FC1STCL, 0x04 sets 0x08, and 0x02 then clears 0x08, so it wins over 0x04. Bits 0x10,
        // 0x08 and 0x01 have no effect, and earlier fm1sttu2 bits are never cleared except 0x08.
        // Example: 0xEC sets 0x04, 0x40, 0x20 and 0x08; 0xC2 sets 0x04 and 0x40 and clears 0x08.
        if ((lcinmod & 0x80) == 0x80)
        {
            zafmb1ref.fm1sttu2 |= 0x04;
        }

        if ((lcinmod & 0x40) == 0x40)
        {
            zafmb1ref.fm1sttu2 |= 0x40;
        }

        if ((lcinmod & 0x20) == 0x20)
        {
            zafmb1ref.fm1sttu2 |= 0x20;
        }

        if ((lcinmod & 0x04) == 0x04)
        {
            zafmb1ref.fm1sttu2 |= 0x08;
        }

        if ((lcinmod & 0x02) == 0x02)
        {
            zafmb1ref.fm1sttu2 = (byte)(zafmb1ref.fm1sttu2 & ~0x08);
        }

        // fm1sttu1 bit 0x01 is set on every call, even for an unknown condition text, and the
        // method always returns 0.
        zafmb1ref.fm1sttu1 |= 0x01;

        return (0);
    }

    /// <summary>
    ///     ファイル制御共通モジュールのクラスです。
    /// </summary>
    /// <param name="zailiref">I/O実行制御情報アドレス</param>
    /// <param name="zafmb1ref">FMB1o先頭アドレス</param>
    /// <returns>処理結果 0:処理終了　-1:エラーリターン</returns>
    internal static int JMP5FSID(ILI zailiref, FMB1cm zafmb1ref)
    {
        int lcretcd = 0;
        // fm2fiinf 1 skips all name parsing and returns 0 without resetting any status field.
        if (1 == zafmb1ref.fm2fiinf)
            return lcretcd;

        /*
         * 初期化
         */
        zafmb1ref.fm1coflg = 0;
        // Clears status and option state so only this parse decides the flags; fm1conct starts at
        // 1, meaning a single file.
        zafmb1ref.fm1sttu1 = 0;
        zafmb1ref.fm1sttu2 = 0;
        zafmb1ref.fm1intfs = 0;
        zafmb1ref.fm1insch = null;
        zafmb1ref.fm1flflg = 0;
        zafmb1ref.fm1conct = 1;

        int lcflnml;
        /*
         * ファイル名取得
         */
        int wkErrorCode = 0;
        // ygetflnm returns the name's byte length; 0 means no name could be resolved, and the
        // method then returns 0 with no option set.
        wkErrorCode = ygetflnm(zailiref, zafmb1ref, out var lcflnm, out var rootPath);
        if (wkErrorCode == 0)
        {
            return lcretcd;
        }
        // A nonzero result is the length of lcflnm without the 0x00 that ygetflnm appends after
        // it.
        lcflnml = wkErrorCode;

        /*
         * 機能付加
         */
        if (((zafmb1ref.fm2flag1 & 0xFC) == 0x40) && (zafmb1ref.fm2fiinf == 0))
            /*ディフォルト*/
        {
            // Keyword parsing for BSAM, MOD and CONCAT runs only for organization 0x40 with
            // fm2fiinf 0; its result stays the method's result unless the access-method check
            // below replaces it.
            lcretcd = ychkkwd(zafmb1ref, lcflnm, lcflnml);
        }

        if ((0x4 & zafmb1ref.fm1coflg) != 0)
        {
            /*機能付加が不可*/
            return lcretcd;
        }

        int wk1;
        wk1 = 0;
        // Finds the first comma outside double quotes; without one there is no access-method
        // option and the keyword result is returned.
        if ((wk1 = yschcnm(lcflnm, lcflnml, 1)) == -1)
        {
            return lcretcd;
        }

        // Checks the text right after that comma for RDM, BTRV or EXFH. Example: in 'data,BTRV'
        // the comma is at 4, so ychkfnc starts at 5.
        lcretcd = ychkfnc(zafmb1ref, lcflnm, lcflnml, wk1 + 1);

        return (lcretcd);
    }

    /// <summary>
    ///     ファイル名文字列取得のクラスです。
    /// </summary>
    /// <param name="zailiref"></param>
    /// <param name="zafmb1ref"></param>
    /// <param name="zaflnm"></param>
    /// <param name="zarootpath"></param>
    /// <returns></returns>
    private static int ygetflnm(ILI zailiref, FMB1cm zafmb1ref, out byte[] zaflnm, out string zarootpath)
    {
        zaflnm = null;
        zarootpath = null;

        int lcflnml = 0;

        string wknm;

        // fm2fiinf 0 treats fm1fileid as the name of an environment variable and uses its value;
        // other values use fm1fileid itself as the name. Each failure returns 0 and leaves zaflnm
        // null.
        if (zafmb1ref.fm2fiinf == 0)
        {
            string wkenv;

            wkenv = zailiref.ILILIAA.LIAENCODING_X.GetString(zafmb1ref.fm1fileid.Block, zafmb1ref.fm1fileid.Offset,
                zafmb1ref.fm1fileid.Length);

            // A null result from the environment lookup returns 0.
            wknm = COBOLEnvironment.JMP1GENV(zailiref.ILIRCBA.RCBWPCBA, wkenv, 1);
            if (wknm == null)
            {
                return lcflnml;
            }
        }
        else
        {
            try
            {
                // A decoding exception from the encoding is caught and returns 0, leaving zaflnm
                // null.
                wknm = zailiref.ILILIAA.LIAENCODING_X.GetString(zafmb1ref.fm1fileid.Block, zafmb1ref.fm1fileid.Offset,
                    zafmb1ref.fm1fileid.Length);
            }
            catch
            {
                return lcflnml;
            }
        }

        string connstr = null;
        // Resolves the name into a root path and a connection string; a nonzero result returns 0,
        // with whatever exception JMP1GTFP reports left in fm1excep.
        if (0 != COBOLConnectionString.JMP1GTFP(zailiref.ILIRCBA.RCBWPCBA, wknm, false,
                out zarootpath, out connstr, out zafmb1ref.fm1excep))
        {
            return 0;
        }

        /* ファイル名が長すぎる場合は切り詰める */
        if (connstr.Length > ZCMAXFNL)
        {
            // Keeps at most ZCMAXFNL characters before encoding.
            connstr = connstr.Substring(0, ZCMAXFNL);
        }

        // Appends a 0x00 terminator that callers read one byte past the counted length: ychkkwd
        // tests it right after ')' and ychkfnc may overwrite it with a blank. The returned length
        // excludes it. Example: 'ABC' gives 4 bytes and returns 3.
        zaflnm = Encoding.UTF8.GetBytes(connstr + "\0");

        lcflnml = zaflnm.Length - 1;

        return (lcflnml);
    }

    /// <summary>
    ///     パラメータ区切りコンマなし処理のクラスです。
    /// </summary>
    /// <param name="zaflnm">ファイル名文字列</param>
    /// <param name="zaflnml">ovup文字列長</param>
    /// <param name="zanmbcnm">数えるコンマ数</param>
    /// <returns>処理結果:コンマ -1:エラー</returns>
    private static int yschcnm(byte[] zaflnm, int zaflnml, int zanmbcnm)
    {
        bool swflag = false;
        bool bwflag = false;

        // An empty name or a comma count of 0 finds nothing.
        if (zaflnml == 0)
            return (-1);

        if (zanmbcnm == 0)
            return (-1);

        int lcchari;
        int lwcnm;
        // A double quote toggles swflag, and commas inside quotes are not counted.
        for (lcchari = 0, lwcnm = 0; lcchari <= zaflnml - 1; lcchari++)
        {
            /* '"'      */
            if (zaflnm[lcchari] == (byte)(0x22))
            {
                if (swflag)
                    swflag = false;
                else
                    swflag = true;
            }
            /* ","      */
            else if (zaflnm[lcchari] == (byte)(0x2C) && !swflag)
            {
                /*ダブルクォテーションの外のコンマ数を数える*/
                lwcnm += 1;
                // Stops at the zanmbcnm-th unquoted comma and returns its index. Example: for
                // a"b,c",d and a count of 1, the comma at 3 is inside quotes, so the result is 6.
                if (lwcnm >= zanmbcnm)
                {
                    bwflag = true;
                    break;
                }
            }
        }

        if (bwflag)
            return (lcchari);
        else
            return (-1);
    }

    /// <summary>
    ///     機能付加チェックのクラスです。
    /// </summary>
    /// <param name="zafmb1ref">FMB1先頭アドレス</param>
    /// <param name="laflnm">ファイル名文字列</param>
    /// <param name="laflnml">ファイル名文字列長</param>
    /// <param name="lafncofs">オーバーライド機能名称オフセット</param>
    /// <returns>0:処理継続</returns>
    private static int ychkfnc(FMB1cm zafmb1ref, byte[] laflnm, int laflnml, int lafncofs)
    {
        // lafncofs - 1 is the index of the comma, and a comma at or past the counted length gives
        // -1.
        if ((lafncofs - 1) >= laflnml)

            return (-1);

        int wkn;
        // wkn becomes the length without trailing blanks and 0x00 bytes.
        for (wkn = laflnml; (laflnm[wkn - 1] == 32) || (laflnm[wkn - 1] == 0x00); wkn--)
        {
        }

        // Puts a blank right after the trimmed text, using the 0x00 slot from ygetflnm when
        // nothing was trimmed, so a keyword at the end of the name is followed by the blank its
        // zlkwtbl1 entry ends with.
        laflnm[wkn] = (byte)(0x20);

        int lcjj;
        // Commas after the option start also become blanks, so 'RDM,x' matches 'RDM '. The buffer
        // is changed in place.
        for (lcjj = lafncofs; lcjj <= wkn; lcjj++)
        {
            if (laflnm[lcjj] == 0x2C)
            {
                laflnm[lcjj] = (byte)(0x20);
            }
        }

        int lcii;
        // Tries the keywords in table order and acts on the first one whose bytes, trailing blank
        // included, all match.
        for (lcii = 0; lcii <= zckwnum - 1; lcii++)
        {
            bool t4flag = true;

            // Example: for 'data,BTRV' with length 9 and offset 5, the blank goes to index 9; 'RDM
            // ' fails on its first byte, and 'BTRV ' matches indices 5 to 9.
            for (lcjj = 0; lcjj <= zlkwtbl[lcii, 0]; lcjj++)
            {
                if (zlkwtbl1[lcii][lcjj] != laflnm[lafncofs + lcjj]) /*否ならラベル付加*/
                {
                    t4flag = false;
                    break;
                }
            } /*END FOR*/

            if (t4flag)
            {
                switch (zlkwtbl[lcii, 1])
                {
                    case ZCRDM:
                        // RDM is refused for organization 0x0C and otherwise sets fm1coflg bit
                        // 0x80.
                        if ((zafmb1ref.fm2flag1 & 0xFC) == 0x0C)
                        {
                            /*SAMファイル*/
                            return (-1);
                        }
                        else
                        {
                            zafmb1ref.fm1coflg |= 0x80;
                            return (0);
                        }

                    case ZCBTRV:
                        // BTRV is refused for organizations 0x0C and 0x50 and otherwise sets
                        // fm1coflg bit 0x20.
                        if (((zafmb1ref.fm2flag1 & 0xFC) == 0x0C) ||
                             ((zafmb1ref.fm2flag1 & 0xFC) == 0x50))
                        {
                            /*SAMファイル又は相対ファイル*/
                            return (-1);
                        }
                        else
                        {
                            zafmb1ref.fm1coflg |= 0x20;
                            return (0);
                        }

                    case ZCCIM:
                        if ((zafmb1ref.fm2flag1 & 0xFC) == 0x0C)
                        {
                            /*SAMファイル*/
                            return (-1);
                        }
                        else
                        {
                            zafmb1ref.fm1coflg |= 0x40;
                            return (0);
                        }

                    case ZCSFS:
                        zafmb1ref.fm1coflg |= 0x10;
                        return (0);

                    case ZCEXFH:
                        // EXFH sets fm1coflg bit 0x08 for every organization.
                        zafmb1ref.fm1coflg |= 0x08;
                        return (0);
                }
            } /*END IF*/
        } /*END FOR*/

        // No keyword matched: returns -1 with fm1coflg unchanged.
        return (-1);
    }

    /// <summary>
    ///     キーワード処理のクラスです。
    /// </summary>
    /// <param name="zafmb1ref"></param>
    /// <param name="zaflnm"></param>
    /// <param name="zaflnml"></param>
    /// <returns></returns>
    /// CONCAT(ファイル名,ファイル名...)の書式のみ対応する
    private static int ychkkwd(FMB1cm zafmb1ref, byte[] zaflnm, int zaflnml)
    {
        bool swflag = false;
        bool t4flag = true;
        bool tewflag;

        int chari = 0, wki;
        int wkn;
        int lcconct;

        lcconct = 0;

        // An empty name returns -1; otherwise the result is always 0, and what is found goes into
        // fm1flflg and fm1conct.
        if (zaflnml == 0) return (-1);

        // Only unquoted commas are examined: a quote toggles swflag, other bytes are skipped, and
        // commas inside quotes fall through to the swflag test and are ignored.
        for (wki = 0; wki <= zaflnml - 1; wki++)
        {
            switch (zaflnm[wki])
            {
                case (byte)(0x22): // '"'
                    if (swflag)
                        swflag = false;
                    else
                        swflag = true;
                    continue;
                case (byte)(0x2C): // ','
                    break;
                default:
                    continue;
            }

            /*ダブルクォテーションの中にないコンマのみ判断する*/
            if (!swflag)
            {
                chari++;

                // chari counts unquoted commas. The first one may introduce BSAM, unless the next
                // byte is another comma; the second and later ones may introduce MOD or CONCAT.
                if (chari == 1)
                {
                    /* ファイル名が始まってスペースの場合 */
                    if (zaflnm[wki + 1] == ',') continue;

                    t4flag = true;
                    for (wkn = 0; wkn <= ZCBSAM.Length - 1; wkn++)
                    {
                        if (ZCBSAM[wkn] != zaflnm[wki + 1 + wkn])
                        {
                            t4flag = false;
                            break;
                        }
                    }

                    // BSAM sets fm1flflg bit 0x10 and moves wki so the loop next lands on the
                    // comma that ends 'BSAM,', which then counts as the second comma. Example: in
                    // 'file,BSAM,MOD' (length 13) the commas at 4 and 9 yield BSAM and then MOD.
                    if (t4flag)
                    {
                        zafmb1ref.fm1flflg |= 0x10;
                        wki += ZCBSAM.Length - 1;
                    }
                }

                if (chari >= 2)
                {
                    t4flag = true;
                    for (wkn = 0; wkn <= ZCMOD.Length - 1; wkn++)
                    {
                        if (ZCMOD[wkn] != zaflnm[wki + 1 + wkn])
                        {
                            t4flag = false;
                            break;
                        }
                    }

                    // MOD counts only as a whole field, followed by the end of the name or by a
                    // comma, and then sets fm1flflg bit 0x80. In the example above, 9 + 1 + 3
                    // equals the length 13.
                    if (t4flag)
                    {
                        /* ダブルクォテーションに囲まれていない*/
                        if (((wki + 1 + ZCMOD.Length == zaflnml)
                             || (wki <= zaflnml) && (zaflnm[wki + 1 + ZCMOD.Length] == 44)
                            ) && (wki <= zaflnml))
                        {
                            zafmb1ref.fm1flflg |= 0x80;
                        }
                    }

                    t4flag = true;
                    for (wkn = 0; wkn <= ZCCONCT.Length - 1; wkn++)
                    {
                        if (ZCCONCT[wkn] != zaflnm[wki + 1 + wkn])
                        {
                            t4flag = false;
                            break;
                        }
                    }

                    if (t4flag)
                    {
                        // lcconct starts on the '(' and the scan counts one name plus one for each
                        // unquoted blank until ')' or the end of the name.
                        lcconct = wki + ZCCONCT.Length;

                        tewflag = false;

                        int wkCocontNum = 1;
                        for (; lcconct < zaflnml && zaflnm[lcconct] != ')'; lcconct++)
                        {
                            switch (zaflnm[lcconct])
                            {
                                case (byte)(32):
                                    if (!tewflag) // ダブルクォートに囲まれていないスペース
                                    {
                                        wkCocontNum++;// CONCAT数をカウント
                                    }

                                    break;
                                case (byte)(0x22): // '"'
                                    if (tewflag)
                                        tewflag = false;
                                    else
                                        tewflag = true;
                                    break;
                            }
                        }

                        // CONCAT is accepted only when ')' is directly followed by the 0x00
                        // terminator, so the list must close the name; then bit 0x40 and the count
                        // are stored. Example: 'f,,CONCAT(a b c)' has two blanks, so fm1conct
                        // becomes 3.
                        if (zaflnm[lcconct] == (')')
                            && zaflnm[lcconct + 1] == 0
                            && (wkCocontNum >= 1)
                           )
                        {
                            zafmb1ref.fm1flflg |= 0x40;
                            zafmb1ref.fm1conct = wkCocontNum;
                        }
                    }
                } /*END IF*/
            } /*END IF*/
        }

        return (0);
    }

    /// <summary>
    ///     FILE INF処理のクラスです。
    /// </summary>
    /// <param name="zailiref"></param>
    /// <param name="zafmb1ref"></param>
    /// <returns></returns>
    public static int JMP5FINF(ILI zailiref, FMB1cm zafmb1ref)
    {
        int lcretcd = 0;

        // CONCAT members are split only when ychkkwd set fm1flflg bit 0x40; otherwise nothing is
        // done and 0 is returned.
        if ((zafmb1ref.fm1flflg & 0x40) != 0)
        {
            lcretcd = yconcat(zailiref, zafmb1ref);
        }

        return (lcretcd);
    }

    /// <summary>
    ///     CONCAT処理
    /// </summary>
    /// <param name="zailiref"></param>
    /// <param name="zafmb1ref"></param>
    /// <returns></returns>
    private static int yconcat(ILI zailiref, FMB1cm zafmb1ref)
    {
        int lcretcd = 0;

        string wkenv, wknm;

        // Reads the assignment again from the environment variable named by fm1fileid, whatever
        // fm2fiinf is; a null value returns -1 without an IOerror report.
        wkenv = zailiref.ILILIAA.LIAENCODING_X.GetString(zafmb1ref.fm1fileid.Block, zafmb1ref.fm1fileid.Offset,
            zafmb1ref.fm1fileid.Length);

        wknm = COBOLEnvironment.JMP1GENV(zailiref.ILIRCBA.RCBWPCBA, wkenv, 1);
        if (wknm == null)
        {
            return -1;
        }

        string rootpath;
        string wk;

        // JMP1GTFP returns the root path and a connection string that is not cut to ZCMAXFNL; only
        // a 0 result leads to the split.
        lcretcd = COBOLConnectionString.JMP1GTFP(zailiref.ILIRCBA.RCBWPCBA, wknm, false, out rootpath,
            out wk, out zafmb1ref.fm1excep);
        if (lcretcd == 0)
        {
            // Encoded without a terminator, so wklen is the full byte count that bounds yconchk's
            // scans.
            var wkbyte = Encoding.UTF8.GetBytes(wk);

            int wklen;
            wklen = wkbyte.Length;

            /*#76 ADD START*/
            /*
             * CONCATの>チェック処理
             * CONCAT(プログラムLSPATH直下のfileId, ../fileID)が存在するため、ミドルウェアでPATHチェックは行わない
             */
            lcretcd = yconchk(zailiref.ILIRCBA.RCBWPCBA, zafmb1ref, wkbyte, wklen, rootpath);
            /* #76 ADD END */
        }

        // -2 and -1 are reported through IOerror as the local storage errors 151 and 152,
        // whichever call produced them; any other nonzero code is returned without a report.
        if (lcretcd != 0)
        {
            if (lcretcd == -2)
            {
                IOerror(zailiref.ILIRCBA, zafmb1ref, "LOCAL STORAGE PATH GET ERROR");
            }
            else if (lcretcd == -1)
            {
                IOerror(zailiref.ILIRCBA, zafmb1ref, "INVALID ASSIGN FOR LOCAL STORAGE");
            }
        }

        return lcretcd;
    }

    /// <summary>
    ///     CONCAT文字列取得のクラスです。
    /// </summary>
    /// <param name="zapcbadr">PCB先頭アドレス</param>
    /// <param name="zafmb1ref">FMB1先頭アドレス</param>
    /// <param name="lcflnm">ファイル名文字列</param>
    /// <param name="lcflnml">ファイル名文字列長</param>
    /// <param name="zaroot"></param>
    /// <returns>処理結果 0:処理続行 -2:ローカルストレージパス取得エラー</returns>
    /*#76 GET2FNM CONCAT版*/
    /*
    * CONCATの>チェック処理
    * CONCAT(プログラムLSPATH直下のfileId, ../fileID)が存在するため、ミドルウェアでPATHチェックは行わない
    */
    private static int yconchk(PCB zapcbadr, FMB1cm zafmb1ref, byte[] lcflnm, int lcflnml, string zaroot)
    {
        var swflag = false; /* ” の括りの状況 false:" 以外の文字文 true:" の中文	*/
        var t4flag = false;
        var ewflag = false; /* ファイル名リスト内の " の括りの状況	*/
        int lwcnm;
        int wki, wkii, wkk;
        int wkcnm;
        int wkjj;
        int lcacbxi = 0;

        // An empty name stores no member name and returns 0.
        if (lcflnml == 0)
            return (0); /* 属性値に何もないではFILE-INFOに値代入しない			*/

        // The path rule for each member comes from the root path or from the process's local
        // storage state; see ConcatFileName.
        ConcatFileName cfn = new ConcatFileName(zapcbadr, zaroot);

        for (wki = 0, lwcnm = 0; wki <= lcflnml - 1; wki++)
        {
            switch (lcflnm[wki])
            {
                case (byte)('"'): /* 文字定数区切り記号(ダブルクォーテーション)		*/
                    if (swflag)
                        swflag = false;
                    else
                        swflag = true;
                    continue;
                case (byte)(','): /* ファイル名区切り記号が検出				*/
                    // Commas are counted even inside quotes, but only an unquoted one at a count
                    // of 2 or more can start 'CONCAT('.
                    lwcnm++; /* コンマ数を数える		*/
                    break;
                default:
                    continue;
            }

            if ((lwcnm >= 2) && (!swflag)) /* 以後パス名変更付加処理				*/
            {
                t4flag = true;
                for (wkjj = 0; wkjj <= ZCCONCT.Length - 1; wkjj++)
                {
                    if (ZCCONCT[wkjj] != lcflnm[wki + 1 + wkjj])
                    {
                        t4flag = false;
                        break;
                    }
                }

                if (t4flag) /* パラメタ区切りありの判定処理			*/
                {
                    // Moves wki past the comma and 'CONCAT(' to the first byte of the first
                    // member; wkii marks where the current member starts.
                    wki = wki + (ZCCONCT.Length + 1);
                    wkk = wkii = wki;

                    for (ewflag = false; (wkk < lcflnml) && (lcflnm[wkk] != (')')); wkk++)
                    {
                        switch (lcflnm[wkk])
                        {
                            // Each unquoted blank ends a member. Blanks inside quotes stay part of
                            // it, the quote bytes themselves are kept, and two blanks in a row
                            // yield an empty member.
                            case (byte)(32):
                                if (!ewflag)
                                {
                                    wkcnm = wkk - wkii;

                                    // A null result means a relative member while the local
                                    // storage lookup had failed; the exception is kept and -2 is
                                    // returned, leaving the members stored so far in place.
                                    var cfnBytes = cfn.GetFileName(lcflnm, wkii, wkcnm);
                                    if (cfnBytes == null)
                                    {
                                        zafmb1ref.fm1excep = cfn.cfnexcep;
                                        return -2;
                                    }

                                    // Members fill fwaacbx from index 0 in order, so fwaacbx must
                                    // already hold an entry for each one; ychkkwd counted them
                                    // into fm1conct with the same unquoted-blank rule.
                                    zafmb1ref.fm1fwa.fwaacbx[lcacbxi].a_flnm = cfnBytes;
                                    zafmb1ref.fm1fwa.fwaacbx[lcacbxi].axcflnml = cfnBytes.Length;

                                    lcacbxi++;

                                    /*##214*/
                                    wkii = wkii + wkcnm + 1;
                                }

                                break;
                            case (byte)('"'):
                                if (ewflag)
                                    ewflag = false;
                                else
                                    ewflag = true;
                                break;
                        }
                    }

                    /*##214*/
                    if ((wkk < lcflnml) && (lcflnm[wkk] == (')')))
                    {
                        // The bytes between the last member start and ')' form the final member.
                        // Example: 'x,,CONCAT(a b)' stores 'a' in fwaacbx[0] and 'b' in
                        // fwaacbx[1].
                        var cfnBytes = cfn.GetFileName(lcflnm, wkii, wkk - wkii);
                        if (cfnBytes == null)
                        {
                            zafmb1ref.fm1excep = cfn.cfnexcep;
                            return -2;
                        }

                        zafmb1ref.fm1fwa.fwaacbx[lcacbxi].a_flnm = cfnBytes;
                        zafmb1ref.fm1fwa.fwaacbx[lcacbxi].axcflnml = cfnBytes.Length;
                    }
                } /*END IF*/
            } /*END IF*/
        } /*END FOR*/

        return (0);
    }

    /// <summary>
    /// Prefixes CONCAT members with a root path. Type User, when a root path was given, prefixes
    /// every member; All (PCBWLSSTAS 1) prefixes relative members with PCBWLSSTRG; Error
    /// (PCBWLSSTAS -1) fails relative members with PCBWLSGEXP; any other status leaves Type None
    /// and members unchanged.
    /// </summary>
    private class ConcatFileName
    {
        private byte[] cfnroot;
        private Type cfntype;
        /// <summary>
        /// Set only in the Error case; yconchk reads it when GetFileName returns null.
        /// </summary>
        internal Exception cfnexcep { get; private set; }

        internal ConcatFileName(PCB zapcbadr, string zarootpath)
        {
            // A root path from JMP1GTFP takes precedence over the process's local storage state.
            if (zarootpath != null)
            {
                cfntype = Type.User;
                cfnroot = Encoding.UTF8.GetBytes(zarootpath);
            }
            else if (zapcbadr.PCBWLSSTAS == 1)
            {
                cfntype = Type.All;
                cfnroot = Encoding.UTF8.GetBytes(zapcbadr.PCBWLSSTRG);
            }
            else if (zapcbadr.PCBWLSSTAS == -1)
            {
                cfntype = Type.Error;
                cfnexcep = zapcbadr.PCBWLSGEXP;
            }
        }

        /// <summary>
        /// Returns a new array holding the prefix, if any, followed by zacount bytes from zaoffset;
        /// the prefix is copied as it is, with no separator added. Example: with Type All, prefix
        /// bytes 'R/' and member 'a1' give 'R/a1'.
        /// </summary>
        internal byte[] GetFileName(byte[] zablock, int zaoffset, int zacount)
        {
            byte[] pathBytes = null;
            switch (cfntype)
            {
                case Type.None:
                    break;
                case Type.User:
                    pathBytes = cfnroot;
                    break;
                default:
                    if (isRelativePath(zablock, zaoffset, zacount))
                    {
                        // Only relative members fail in the Error case; absolute members pass
                        // through unchanged.
                        if (cfntype == Type.Error)
                            return null;
                        pathBytes = cfnroot;
                    }
                    else
                    {
                        pathBytes = null;
                    }
                    break;
            }

            byte[] resultBytes;
            if (pathBytes == null)
            {
                resultBytes = new byte[zacount];
                ByteBlock.Copy(resultBytes, 0, zablock, zaoffset, zacount);
            }
            else
            {
                resultBytes = new byte[pathBytes.Length + zacount];
                ByteBlock.Copy(resultBytes, pathBytes, pathBytes.Length);
                ByteBlock.Copy(resultBytes, pathBytes.Length, zablock, zaoffset, zacount);
            }
            return resultBytes;
        }

        ///ファイル名が相対パスならtrue
        private static bool isRelativePath(byte[] zaflnm, int zaoffset, int zalength)
        {
            // Not relative: an empty name, one starting with a backslash, one shorter than two
            // bytes, or one whose second byte is ':'. Example: 'a' counts as not relative and 'ab'
            // as relative.
            if (zalength == 0)
                return false;
            if (zaflnm[zaoffset] == '\\')
                return false;
            if (zalength < 2)
                return false;
            if (zaflnm[zaoffset + 1] == ':')
                return false;
            return true;
        }
        /// <summary>
        /// None is the default value, so without a root path and with a PCBWLSSTAS other than 1 or
        /// -1 the type stays None.
        /// </summary>
        enum Type
        {
            None,
            User,
            All,
            Error,
        }

    }
}
