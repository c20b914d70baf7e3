/*
 * Holds the named numbers, strings and patterns that the SQL runtime shares. These include
 * statement and data type codes, error codes with their five-character states and message numbers,
 * option identifiers with their allowed settings, configuration keys and provider names. It also
 * holds the regular expressions that pick cursor clauses and stored procedure calls out of SQL
 * text. Nothing here keeps state: every const is compiled into the code that reads it, so changing
 * one means rebuilding that code, while the Regex fields are built once during type initialization
 * and then shared. Several constants are aliases of others here or in SqlUnit and
 * ProgramControl.DynamicLock, so they follow those values.
 */
using System;
using System.Text.RegularExpressions;

namespace Pelvitia.COBOL.Runtime.SQL
{
    /// <summary>
    /// Static, with only constants and read-only fields, so it is never instantiated and members
    /// are read as SqlConst.NAME.
    /// </summary>
    public static class SqlConst
    {
        /// <summary>
        /// Statement kind codes as int, not declared in numeric order and not contiguous: the fetch
        /// codes are 13, 15, 16 and 17, ZCCONNEC (81) is declared before ZCCRTTBL (42), and the
        /// codes run up to 190, so compare against the named code rather than a range.
        /// </summary>
        public const int ZCSELECT = 5;
        public const int ZCDELETE = 6;
        public const int ZCINSERT = 7;
        public const int ZCUPDATE = 8;
        public const int ZCDCLCUR = 11;
        public const int ZCOPEN = 12;
        public const int ZCFETCH = 13;
        public const int ZCCLOSE = 14;
        public const int ZCFETCHPR = 15;
        public const int ZCFETCHFT = 16;
        public const int ZCFETCHLT = 17;
        public const int ZCPREPAR = 21;
        public const int ZCDESCRI = 22;
        public const int ZCEXECUT = 23;
        public const int ZCEXEIMM = 24;
        public const int ZCALLDES = 25;
        public const int ZCDEALDS = 26;
        public const int ZCGETDES = 27;
        public const int ZCSETDES = 28;
        public const int ZCDEALPR = 29;
        public const int ZCCOMMIT = 31;
        public const int ZCROLLBA = 32;
        public const int ZCCONNEC = 81;
        public const int ZCSETCON = 82;
        public const int ZCDISCON = 83;
        public const int ZCCRTTBL = 42;
        public const int ZCCRTVEW = 44;
        public const int ZCDRPTBL = 52;
        public const int ZCDRPVEW = 54;
        public const int ZCALTTBL = 62;
        public const int ZCGRANT = 71;
        public const int ZCREVOKE = 72;
        public const int ZCCALL = 100;
        public const int ZCCRTIDX = 131;
        public const int ZCDRPIDX = 141;
        public const int ZCBGNWRK = 190;

        /// <summary>
        /// Data type codes, typed UInt32 unlike the int statement codes. Each name carrying an N
        /// sits 16 above its counterpart: ZCCHAR 129 to ZCNCHAR 145, ZCVRCHR2 131 to ZCNCVR2 147,
        /// ZCVCBIN2 132 to ZCNCBIN2 148, ZCVRCHR4 133 to ZCNCVR4 149 and ZCVCBIN4 134 to ZCNCBIN4
        /// 150.
        /// </summary>
        public const UInt32 ZCINTEGR = 35;
        public const UInt32 ZCBINARY = 37;
        public const UInt32 ZCNMERIC = 49;
        public const UInt32 ZCLEADIN = 50;
        public const UInt32 ZCTRALSP = 51;
        public const UInt32 ZCLEADSP = 52;
        public const UInt32 ZCDCIMAL = 65;
        public const UInt32 ZCFLOAT = 83;
        public const UInt32 ZCCHAR = 129;
        public const UInt32 ZCVRCHR2 = 131;
        public const UInt32 ZCVRCHR4 = 133;
        public const UInt32 ZCVCBIN2 = 132;
        public const UInt32 ZCVCBIN4 = 134;
        public const UInt32 ZCNCHAR = 145;
        public const UInt32 ZCNCVR2 = 147;
        public const UInt32 ZCNCVR4 = 149;
        public const UInt32 ZCNCBIN2 = 148;
        public const UInt32 ZCNCBIN4 = 150;

        /// <summary>
        /// The ASCII space 0x20, typed byte so it can be stored in or compared with raw byte
        /// buffers without a cast.
        /// </summary>
        public const byte ZCANSISPACE = 0x20;

        // FromCpp
        public const int ZCFCOD00 = 0;
        public const int ZCFCOD04 = 4;
        public const int ZCFCOD20 = 20;


        /// <summary>
        /// Error codes come in three parallel sets joined by suffix: ZC_ERRC_ is the int code,
        /// ZC_ERRS_ the state and ZC_LCSG_ the message number, so INVHANDLE is -999999992, "?????"
        /// and 1. Most codes lie near -999999999; ZC_ERRC_NODATA is 100, the same as
        /// ZC_SQL_NO_DATA. ZC_ERRC_RESET_VALUE has no state or message partner.
        /// </summary>
        public const int ZC_ERRC_INVHANDLE = -999999992;
        public const int ZC_ERRC_NODATA = 100;
        public const int ZC_ERRC_SAMECNN = -999999999;
        public const int ZC_ERRC_MAXCNN = -999999990;
        public const int ZC_ERRC_NOTCNN = -999999800;
        public const int ZC_ERRC_NOTCUROPEN = -999999700;
        public const int ZC_ERRC_NOTPREPARE = -999999600;
        public const int ZC_ERRC_CUROPENED = -999999500;
        public const int ZC_ERRC_CLSDYNSQL = -999999400;
        public const int ZC_ERRC_CNNUSING = -999999300;
        public const int ZC_ERRC_FORMAXVAL = -999999200;
        public const int ZC_ERRC_FORMINVAL = -999999100;
        public const int ZC_ERRC_MULTIROWS = -999999900;
        public const int ZC_ERRC_PRIORERR = -999999007;
        public const int ZC_ERRC_RESET_VALUE = -1;
        public const int ZC_ERRC_ENLIST = -999999980;

        /// <summary>
        /// Every state in this class is five characters long, the length of an SQLSTATE, and no two
        /// are equal, including the ADO.NET ones further down. ZC_ERRS_NODATA and ZC_STATE_NORMAL
        /// carry the standard values for no data and success.
        /// </summary>
        public const string ZC_ERRS_INVHANDLE = "?????";
        public const string ZC_ERRS_NODATA = "02000";
        public const string ZC_ERRS_SAMECNN = "99999";
        public const string ZC_ERRS_MAXCNN = "9999A";
        public const string ZC_ERRS_NOTCNN = "9999B";
        public const string ZC_ERRS_NOTCUROPEN = "999SA";
        public const string ZC_ERRS_NOTPREPARE = "999SB";
        public const string ZC_ERRS_CUROPENED = "999SC";
        public const string ZC_ERRS_CLSDYNSQL = "999SD";
        public const string ZC_ERRS_CNNUSING = "9999C";
        public const string ZC_ERRS_FORMAXVAL = "9999D";
        public const string ZC_ERRS_FORMINVAL = "9999E";
        public const string ZC_STATE_NORMAL = "00000";
        public const string ZC_ERRS_MULTIROWS = "9999G";
        public const string ZC_ERRS_PRIORERR = "999SL";
        public const string ZC_ERRS_ENLIST = "9999H";

        /// <summary>
        /// Together with the ADO.NET ones further down, the ZC_LCSG_ values cover 1 through 26,
        /// each exactly once. ZC_LCSG_ADOEXCEPTION (19) is the only one without a ZC_ERRC_ or
        /// ZC_ERRS_ constant of the same suffix.
        /// </summary>
        public const int ZC_LCSG_INVHANDLE = 1;
        public const int ZC_LCSG_NODATA = 2;
        public const int ZC_LCSG_SAMECNN = 3;
        public const int ZC_LCSG_MAXCNN = 4;	//	同時接続数を超えたSQLの実行
        public const int ZC_LCSG_NOTCNN = 5;	// 未接続状態でのSQLの実行
        public const int ZC_LCSG_NOTCUROPEN = 6;	// 未オープンカーソルのクローズ
        public const int ZC_LCSG_NOTPREPARE = 7;	// プリペアされていないステートメントの動的実行
        public const int ZC_LCSG_CUROPENED = 8;	// オープン済みカーソルのオープン
        public const int ZC_LCSG_CLSDYNSQL = 9;	// 動的実行中のクローズ処理
        public const int ZC_LCSG_CNNUSING = 10;	// 使用中の接続を解除
        public const int ZC_LCSG_FORMAXVAL = 11;	// 変数に表示可能な最大小数点以上桁数
        public const int ZC_LCSG_FORMINVAL = 12;	// 変数に表示可能な最小小数点以下桁数
        public const int ZC_LCSG_MULTIROWS = 20;
        public const int ZC_LCSG_PRIORERR = 22;
        public const int ZC_LCSG_ENLIST = 26;

        //DATE_FORMAT
        public const byte ZCSDLTOD = 1;    //USA to Eur   mm/dd/yyyy -> dd.mm.yyyy 
        /// <summary>
        /// Codes 1 to 5 convert into the Eur form and 6 to 10 convert out of it, so comparing a
        /// code with 5 tells the direction.
        /// </summary>
        public const byte ZCSDTTOD = 2;    //ISO to Eur   yyyy-mm-dd -> dd.mm.yyyy
        public const byte ZCSDLSTOD = 3;    //JIS to Eur    yyyy/mm/dd -> dd.mm.yyyy
        public const byte ZCSDTSTOD = 4;    //JPN to Eur    yyyy.mm.dd -> dd.mm.yyyy
        public const byte ZCSPDTOD = 5;    //DB2 to Eur    yyyy-mm-dd-hh.mm.ss.nnnnnn -> dd.mm.yyyy
        public const byte ZCSODTDL = 6;    //Eur to USA    dd.mm.yyyy -> mm/dd/yyyy
        public const byte ZCSODTDT = 7;    //Eur to ISO    dd.mm.yyyy -> yyyy-mm-dd
        public const byte ZCSODTDLS = 8;    //Eur to JIS    dd.mm.yyyy -> yyyy/mm/dd
        public const byte ZCSODTDTS = 9;    //Eur to JPN    dd.mm.yyyy -> yyyy.mm.dd
        public const byte ZCSODTPD = 10;   //Eur to Pdf    dd.mm.yyyy -> yyyy-mm-dd-00.00.00.000000

        /// <summary>
        /// Return codes with the values of ODBC's SQLRETURN. ZC_SQL_NULL_DATA is also -1, the ODBC
        /// length indicator for a NULL column, so it equals ZC_SQL_ERROR and the two cannot both be
        /// case labels in one switch.
        /// </summary>
        public const short ZC_SQL_SUCCESS = 0;
        public const short ZC_SQL_SUCCESS_WITH_INFO = 1;
        public const short ZC_SQL_NO_DATA = 100;
        public const short ZC_SQL_ERROR = -1;
        public const short ZC_SQL_INVALID_HANDLE = -2;
        public const short ZC_SQL_STILL_EXECUTING = 2;
        public const short ZC_SQL_NEED_DATA = 99;
        public const short ZC_SQL_NULL_DATA = -1;
        /// <summary>
        /// Names the ODBC driver (part 013) compares its return codes with.
        /// </summary>
        public const short ZC_SQL_RET_RC_SUCCESS = ZC_SQL_SUCCESS;
        /// <summary>
        /// Alias of ZC_SQL_NO_DATA (100), so it follows any change to that constant.
        /// </summary>
        public const short ZC_SQL_NO_DATA_FOUND = ZC_SQL_NO_DATA;

        /// <summary>
        /// Option identifiers are typed ushort and their settings, further down, UInt32. No two
        /// identifiers in this run share a value. ZC_SQL_ADO_CURSOR_TYPE, ZC_SQL_INFOMESSAGE_FILE
        /// and ZC_SQL_ADO_CONNECT_TIMEOUT reuse 0 and 1, so identifiers of the two runs cannot be
        /// told apart by value alone.
        /// </summary>
        public const ushort ZC_SQL_QUERY_TIMEOUT = 0;
        public const ushort ZC_SQL_VALUE_N_PADDING = 1;
        public const ushort ZC_SQL_TARGET_N_PADDING = 2;
        public const ushort ZC_SQL_DATATYPE_X_FIXED = 3;
        public const ushort ZC_SQL_DATATYPE_X_VARIABLE = 4;
        public const ushort ZC_SQL_DATATYPE_N_FIXED = 5;
        public const ushort ZC_SQL_DATATYPE_N_VARIABLE = 6;
        public const ushort ZC_SQL_SPACE_TRUNC = 15;
        public const ushort ZC_SQL_MULTIROW_SQLCODE = 16;
        public const ushort ZC_SQL_CODE_MAPPING = 17;
        public const ushort ZC_SQL_STOREDPROCEDURE_CACHE = 19;

        public const ushort ZC_SQL_DATATYPE_X_BINARY = 8;
        public const ushort ZC_SQL_AUTO_CURSOR_CLOSE = 9;
        public const ushort ZC_SQL_CURSOR_OPTIMIZATION = 10;
        public const ushort ZC_SQL_CURSOR_UPBILITY = 11;

        public const ushort ZC_SQL_MULTIPLE_ROWS = 12;
        public const ushort ZC_SQL_ADONET_FORUPDATE_CLAUSE = 13;
        public const ushort ZC_SQL_ADONET_DATETIME_FORMAT = 14;
        public const ushort ZC_SQL_SQLCODE_CHANGE = 18;
        public const UInt32 ZC_SQL_SQLCODE_CHANGE_NO = 0;
        public const UInt32 ZC_SQL_SQLCODE_CHANGE_YES = 1;

        /// <summary>
        /// ZC_SQL_VALUEPAD_ and ZC_SQL_TARGETPAD_ share the same three values, 0 for OFF, 1 for ACP
        /// and 2 for IDEO.
        /// </summary>
        public const UInt32 ZC_SQL_VALUEPAD_OFF = 0;
        public const UInt32 ZC_SQL_VALUEPAD_ACP = 1;
        public const UInt32 ZC_SQL_VALUEPAD_IDEO = 2;
        public const UInt32 ZC_SQL_TARGETPAD_OFF = 0;
        public const UInt32 ZC_SQL_TARGETPAD_ACP = 1;
        public const UInt32 ZC_SQL_TARGETPAD_IDEO = 2;
        public const UInt32 ZC_SQL_DATATYPE_OPE_WCHAR = 0;
        public const UInt32 ZC_SQL_DATATYPE_OPE_CHAR = 1;
        public const UInt32 ZC_SQL_DATATYPE_OPE_WVARCHAR = 2;
        public const UInt32 ZC_SQL_DATATYPE_OPE_VARCHAR = 3;
        public const UInt32 ZC_SQL_SPCTRUNC_NO = 0;
        public const UInt32 ZC_SQL_SPCTRUNC_YES = 1;
        public const UInt32 ZC_SQL_MULSQLCD_SQL = 0;
        public const UInt32 ZC_SQL_MULSQLCD_DB2 = 1;
        public const UInt32 ZC_SQL_CDMAPPING_RCS = 0;
        public const UInt32 ZC_SQL_CDMAPPING_UNI = 1;

        public const ushort ZC_SQL_X_NULL_TERM = 20;
        /// <summary>
        /// Settings differ on which state is 1. ZC_SQL_X_BINARY_ON, ZC_AUTO_CURSOR_CLOSE_ON and
        /// ZC_SQL_SQLCODE_CHANGE_YES are 1, but ZC_SQL_X_NULL_TERM_ON and ZC_SQL_MULTIPLE_ROWS_ON
        /// are 0, so test against the named value and never assume 1 means on.
        /// </summary>
        public const UInt32 ZC_SQL_X_NULL_TERM_ON = 0;
        public const UInt32 ZC_SQL_X_NULL_TERM_OFF = 1;
        public const UInt32 ZC_SQL_X_BINARY_OFF = 0;
        public const UInt32 ZC_SQL_X_BINARY_ON = 1;


        public const UInt32 ZC_SQL_AUTO_CURSOR_CLOSE_OFF = 0;
        public const UInt32 ZC_AUTO_CURSOR_CLOSE_ON = 1;
        /// <summary>
        /// The ZC_ADONET_OMISSION_CURSOR_TYPE_ values 0 and 1 equal ZC_SQL_ADO_CURTYPE_READONLY and
        /// READWRITE further down, though those are typed int.
        /// </summary>
        public const UInt32 ZC_ADONET_MARS = 1;
        public const UInt32 ZC_ADONET_OMISSION_CURSOR_TYPE_READONLY = 0;
        public const UInt32 ZC_ADONET_OMISSION_CURSOR_TYPE_READWRITE = 1;
        public const UInt32 ZC_ADONET_FORUPDATE_CLAUSE_ENABLE = 1;
        public const UInt32 ZC_ADONET_FORUPDATE_CLAUSE_DISABLE = 0;
        public const UInt32 ZC_SQL_MULTIPLE_ROWS_ON = 0;
        public const UInt32 ZC_SQL_MULTIPLE_ROWS_OFF = 1;
        // Configuration keys
        public const string ZC_CFG_BASE_PATH = "pelvitia.cobol/runtime/sqlSettings/";
        public const string ZC_CFG_SQL_DEFAULT_INF = "sqlDefaultInf";
        public const string ZC_CFG_CONNECTION_SCOPE = "connectionScope";
        public const string ZC_CFG_CONNECTION_POOLING = "connectionPooling";
        public const string ZC_CFG_SERVERLIST = "serverList";
        public const string ZC_CFG_SERVER = "server";

        //IsKanji Value
        public const byte ZC_UCS2_N0 = 0x00;
        /// <summary>
        /// Byte pairs, suffix 0 then 1, for the UCS2 and ACP forms under the N and X names. The two
        /// X pairs share their first byte 0x20 and differ only in the second.
        /// </summary>
        public const byte ZC_UCS2_N1 = 0x30;
        public const byte ZC_ACP_N0 = 0x81;
        public const byte ZC_ACP_N1 = 0x40;
        public const byte ZC_UCS2_X0 = 0x20;
        public const byte ZC_UCS2_X1 = 0x00;
        public const byte ZC_ACP_X0 = 0x20;
        public const byte ZC_ACP_X1 = 0x20;

        //AccessMethod
        public const string ZC_ACCESS_ODBC = "ODBC";
        public const string ZC_ACCESS_ADONET = "ADONET";

        //ClassName
        public const string ZC_ASMNAME_SQL = "SQL.";
        /// <summary>
        /// Namespace names held as strings, each being this class's namespace with .ODBC or .ADONET
        /// appended, so the compiler does not update them if a namespace is renamed.
        /// </summary>
        public const string ZC_NS_ODBC = "Pelvitia.COBOL.Runtime.SQL.ODBC";
        public const string ZC_NS_ADONET = "Pelvitia.COBOL.Runtime.SQL.ADONET";

        //ClassName
        public const string ZC_SQL_CLASS = "SQLControl";

        //RDB
        public const string ZC_MS_SQL_SERVER = "Microsoft SQL Server";
        public const int ZC_MS_SQL_SERVER_YUKONMORE_VERSION = 9;

        //for Update
        public const int ZC_CURSOR_NO_UPDATABILITY = 1;
        public const int ZC_CURSOR_FOR_UPDATE = 2;
        public const int ZC_CURSOR_FOR_READONLY = 3;
        /// <summary>
        /// Matches FOR UPDATE only when the character before FOR is whitespace, a closing
        /// parenthesis or a quote, so neither a word ending in FOR nor text starting with FOR
        /// matches. Any run of whitespace may separate the words. Kept as a string, so case
        /// sensitivity depends on the options given where it is used.
        /// </summary>
        public const string ZC_REGEX_CURSOR_FORUPDATE = @"[\s)'""]FOR\s+UPDATE\s*";
        public const string ZC_REGEX_CURSOR_FORREADONLY = @"[\s)'""]FOR\s+READ\s+ONLY\s*";
        /// <summary>
        /// Same text as the named group in the two GET_NAME patterns, so it serves as the group key
        /// when reading a match.
        /// </summary>
        public const string ZC_REGEX_PROCEDURE_NAME = "procedure";
        /// <summary>
        /// Any whitespace may separate the words, and the trailing \s* lets the cursor name follow
        /// with or without a space.
        /// </summary>
        public const string ZC_REGEX_WHERECURRENTOF = @"WHERE\s+CURRENT\s+OF\s*";
        /// <summary>
        /// The halves are meant to surround a name, as ZC_REGEX_UPDATE1 + name + ZC_REGEX_UPDATE2,
        /// so that UPDATE is followed by at least one whitespace character and the name. The DELETE
        /// pair does the same for DELETE FROM.
        /// </summary>
        public const string ZC_REGEX_UPDATE1 = "UPDATE\\s+";
        public const string ZC_REGEX_UPDATE2 = @"\s*";
        public const string ZC_REGEX_DELETE1 = @"DELETE\s+FROM\s+";
        public const string ZC_REGEX_DELETE2 = @"\s*";
        /// <summary>
        /// Matches an opening brace, optional whitespace and CALL in any case anywhere in the text,
        /// so "{call" and "{CALLX" both match. ZC_REGEX_STOREDPROCEDURE_STATEMENT2 also requires
        /// whitespace after CALL.
        /// </summary>
        public static readonly Regex ZC_REGEX_STOREDPROCEDURE_STATEMENT = new Regex("{\\s*CALL", RegexOptions.IgnoreCase);
        public static readonly Regex ZC_REGEX_STOREDPROCEDURE_STATEMENT2 = new Regex("{\\s*CALL\\s+", RegexOptions.IgnoreCase);
        /// <summary>
        /// The greedy .* captures up to the last opening parenthesis that still has a closing one
        /// after it. For example, "{call dbo.P1(?, ?)}" puts "dbo.P1" in the procedure group.
        /// </summary>
        public static readonly Regex ZC_REGEX_STOREDPROCEDURE_GET_NAME = new Regex(@"{\s*CALL\s+(?<procedure>.*)\s*\(.*\)", RegexOptions.IgnoreCase);
        /// <summary>
        /// For text with no parameter list, "{call P2}" gives "P2". Because .* is greedy, "{call P2
        /// }" gives "P2 " with the space kept, and text with parentheses also matches, with them
        /// inside the capture.
        /// </summary>
        public static readonly Regex ZC_REGEX_STOREDPROCEDURE_GET_NAME2 = new Regex(@"{\s*CALL\s+(?<procedure>.*)\s*}", RegexOptions.IgnoreCase);
        /// <summary>
        /// SQL Server connection string keyword that switches multiple active result sets on or
        /// off.
        /// </summary>
        public const string ZC_ADONET_SQLSV_MARS = "MultipleActiveResultSets";
        /// <summary>
        /// Anchored with $, so FOR UPDATE or FOR READ ONLY must end the text: trailing spaces stop
        /// a match, though $ still allows one final newline.
        /// </summary>
        public const string ZC_REGEX_ADO_CURSOR_FORUPDATE = @"[\s)'""]FOR\s+UPDATE$";
        public const string ZC_REGEX_ADO_CURSOR_FORREADONLY = @"[\s)'""]FOR\s+READ\s+ONLY$";
        /// <summary>
        /// Both patterns are the same: a ? placeholder with any whitespace around it, so in "a = ?
        /// and" they match " ? ".
        /// </summary>
        public const string ZC_REGEX_ADO_DOUBLEQUOTE = @"\s*\?\s*";
        public const string ZC_REGEX_ADO_SINGLEQUOTE = @"\s*\?\s*";

        //InsCode
        public const int ZC_INSCODE_SQLCOMMAND = 0;
        public const int ZC_INSCODE_SQLDATAADAPTER = 1;
        public const int ZC_INSCODE_SQLDATAREADER = 2;
        public const int ZC_INSCODE_SQLUNIT = 3;

        //DataProviderException
        public const string ZC_ERRS_ADOERR = "9999F";
        public const string ZC_ERRS_ADOINVCUR = "999SE";
        public const string ZC_ERRS_ADONOFETCHUPDATE = "999SG";
        public const string ZC_ERRS_ADONOTABLE = "999SH";
        public const string ZC_ERRS_WARNINGVARIABLELENGTH = "999SI";
        public const string ZC_ERRS_ADOOVERSIZEDATA = "999SJ";
        public const string ZC_ERRS_ADOSQLSTATEMENTERR = "999SF";
        public const string ZC_ERRS_ADOCONCURRENCYERR = "999SK";
        public const string ZC_ERRS_ADODATEFMTERR = "999SM";
        public const string ZC_ERRS_ADOFETHLINERR = "999SN";
        public const string ZC_ERRS_MULTIROWSQLCD = "21000";

        /// <summary>
        /// Apart from ZC_ERRC_MULTIROWSQLCD, these lie between -999999009 and -999999000 or equal
        /// -999999993. None repeats a code of the first set; -999999007 belongs to
        /// ZC_ERRC_PRIORERR.
        /// </summary>
        public const int ZC_ERRC_ADOERR = -999999993;
        public const int ZC_ERRC_ADOINVCUR = -999999000;
        public const int ZC_ERRC_ADONOFETCHUPDATE = -999999002;
        public const int ZC_ERRC_ADONOTABLE = -999999003;
        public const int ZC_ERRC_WARNINGVARIABLELENGTH = -999999004;
        public const int ZC_ERRC_ADOOVERSIZEDATA = -999999005;
        public const int ZC_ERRC_ADOSQLSTATEMENTERR = -999999001;
        public const int ZC_ERRC_ADOCONCURRENCYERR = -999999006;
        public const int ZC_ERRC_ADODATEFMTERR = -999999008;
        public const int ZC_ERRC_ADOFETHLINERR = -999999009;
        public const int ZC_ERRC_MULTIROWSQLCD = -811;

        public const int ZC_LCSG_ADOINVCUR = 13;
        public const int ZC_LCSG_ADONOFETCHUPDATE = 15;
        public const int ZC_LCSG_ADONOTABLE = 16;
        public const int ZC_LCSG_WARNINGVARIABLELENGTH = 17;
        public const int ZC_LCSG_ADOOVERSIZEDATA = 18;
        public const int ZC_LCSG_ADOSQLSTATEMENTERR = 14;
        public const int ZC_LCSG_ADOEXCEPTION = 19;
        public const int ZC_LCSG_ADOCONCURRENCYERR = 21;
        public const int ZC_LCSG_ADODATEFMTERR = 23;
        public const int ZC_LCSG_ADOFETHLINERR = 24;
        public const int ZC_LCSG_MULTIROWSQLCD = 25;

        //DataProviderExceptionType
        public const int ZC_SQL_SQLEXCEPTION = 0;
        public const int ZC_SQL_EXCEPTION = 1;
        public const int ZC_SQL_TRAN_EXCEPTION = 2;

        /// <summary>
        /// ZC_APPDOMENSCP further down is an alias of this string.
        /// </summary>
        public const string ZCSCPPRO = "APPLICATION_DOMAIN";
        public const ushort ZC_SQL_ADO_CONNECT_TIMEOUT = 1;
        public const ushort ZC_SQL_ADO_CURSOR_TYPE = 0;
        public const int ZC_SQL_ADO_CURTYPE_READONLY = 0;
        public const int ZC_SQL_ADO_CURTYPE_READWRITE = 1;
        public const int ZC_SQL_ADO_CURTYPE_AUTO = 2;
        public const int ZC_SQL_ADO_CURTYPE_MARSUPDATE = 3;
        public const ushort ZC_SQL_INFOMESSAGE_FILE = 0;
        public const int ZC_DBPROVIDER_SQLCLIENT = 0;
        public const int ZC_DBPROVIDER_OLEDB = 1;
        public const int ZC_DBPROVIDER_ODBC = 2;
        public const int ZC_DBPROVIDER_ORACLE = 3;

        /// <summary>
        /// ZC_SQL_CODE_ERRINFO_1 and ZC_SQL_CODE_ERRINFO_3 alias these two, so they follow any
        /// change here.
        /// </summary>
        public const int ZC_SQLERRD_1 = 1;
        public const int ZC_SQLERRD_3 = 3;
        public const int ZC_SQL_CODE_ERRINFO_1 = ZC_SQLERRD_1;
        public const int ZC_SQL_CODE_ERRINFO_3 = ZC_SQLERRD_3;

        /// <summary>
        /// Names the ODBC driver (part 013) uses: counts and sizes, the connection scope that
        /// shares connections between threads, the state of a released statement, the codes of
        /// DynamicLock.JMP1DSYC and the yerrmsg kind of a failed enlistment.
        /// </summary>
        public const int ZC_INT0 = 0;
        public const int ZC_INT1 = 1;
        /// <summary>
        /// sizeof(short) is 2 and is allowed in a const without unsafe code because short is a
        /// built-in type.
        /// </summary>
        public const int ZC_SIZE_SHORT = sizeof(short);
        public const string ZC_APPDOMENSCP = ZCSCPPRO;
        /// <summary>
        /// Each of these takes its value from a const in another class, which must itself be const
        /// and convert implicitly to the type declared here. The value is fixed when this class is
        /// compiled.
        /// </summary>
        public const uint ZC_CURSOR_PREPARE_STATE_CLOSE = SqlUnit.ZCCURSORPREPARECLOSED;
        public const int ZC_SQL_DYNAMIC_CREATELOCK = ProgramControl.DynamicLock.DLKCREATE;
        public const int ZC_SQL_DYNAMIC_DESTROYLOCK = ProgramControl.DynamicLock.DLKDESTROY;
        public const int ZC_SQL_DYNAMIC_ALLLOCK = ProgramControl.DynamicLock.DLKLOCK;
        public const int ZC_SQL_DYNAMIC_FREELOCK = ProgramControl.DynamicLock.DLKUNLOCK;
        public const int ZC_SQL_EXCEPTION_GETDTCTRANSACTIONS = ZC_SQL_TRAN_EXCEPTION;
        public const string ZC_PARAMETER_DIRECTION_IN = "IN";
        public const string ZC_PARAMETER_DIRECTION_OUT = "OUT";
        public const string ZC_PARAMETER_DIRECTION_INOUT = "INOUT";
        /// <summary>
        /// ON is the single bit 0x0400 (1024) rather than 1, so a flags word can be tested with
        /// value &amp; ZC_SQL_STOREDPROCEDURE_CACHE_ON.
        /// </summary>
        public const UInt32 ZC_SQL_STOREDPROCEDURE_CACHE_OFF = 0;
        public const UInt32 ZC_SQL_STOREDPROCEDURE_CACHE_ON = 0x0400;

        /// <summary>
        /// SQL Server catalog query listing a routine's parameters (name, position, output flag,
        /// type name, precision, scale) from sys.parameters joined to sys.objects and sys.types,
        /// for the object types in the IN list. The text stops inside object_id( and
        /// ZC_MYDERIVEPARAMETER_COMMANDTEXT2 begins with the closing parenthesis, so a quoted
        /// object name must be placed between the two to form a whole statement.
        /// </summary>
        public const string ZC_MYDERIVEPARAMETER_COMMANDTEXT1 = "select \r\n" +
            "                        sys.parameters.name as [name],\r\n" +
            "                        sys.parameters.parameter_id as [ordinal],\r\n" +
            "                        sys.parameters.is_output as [is_output],\r\n" +
            "                        sys.types.name as [type_name],\r\n" +
            "                        sys.parameters.precision as [precision],\r\n" +
            "                        sys.parameters.scale as [scale]\r\n" +
            "                  from \r\n" +
            "                        sys.objects, sys.parameters, sys.types\r\n" +
            "                  where \r\n" +
            "                        (sys.objects.[type] in ('P','PC', 'FN', 'FS', 'FT', 'TF', 'IF')) and\r\n" +
            "                        sys.objects.object_id = sys.parameters.object_id and\r\n" +
            "                        sys.objects.object_id = object_id(";
        public const string ZC_MYDERIVEPARAMETER_COMMANDTEXT2 = ") and\r\n" +
            "                        sys.parameters.user_type_id = sys.types.user_type_id";

        public const string ZC_DIR_SEARCH_PATTERN = "*.dll";	// 検索パターン

        /// <summary>
        /// Match only when the CALL of these fixed names ends the text, with no space before the
        /// closing brace. Text before the brace is not limited, since neither pattern has a start
        /// anchor.
        /// </summary>
        public static readonly Regex ZC_REGEX_COB_SQLCLR_RESULTSET_START = new Regex(@"{\s*CALL\s+COB_SQLCLR_RESULTSET_START}$", RegexOptions.IgnoreCase);
        public static readonly Regex ZC_REGEX_COB_SQLCLR_RESULTSET_END = new Regex(@"{\s*CALL\s+COB_SQLCLR_RESULTSET_END}$", RegexOptions.IgnoreCase);

        //ASP.NET debug mode 対応
        public const string ZC_WEB_BIN_FOLDER = "~/bin";

        //DataProviderExtension
        public const string ZC_CBR_DATAPROVIDER_EXTENSION_FOLDER = "@CBR_DATAPROVIDER_EXTENSION_FOLDER";
        public const string ZC_SQL_DATAPROVIDER_EXTENSION_DLL = "@SQL_DATAPROVIDER_EXTENSION_DLL";
        public const string ZC_CBR_SQL_MESSAGE_TRACE = "@CBR_SQL_MESSAGE_TRACE";
        /// <summary>
        /// Format strings with one {0} slot: string.Format(ZC_DATAPROVIDER_ERR, "X") gives
        /// "DataProvider[X]".
        /// </summary>
        public const string ZC_DATAPROVIDER_ERR = "DataProvider[{0}]";
        public const string ZC_DATAPROVIDER_EXTENSION_ERR = "DataProvider Extension[{0}]";

        //Dataprovider name
        public const string MSClientProviderName = "Microsoft.Data.SqlClient";
        /// <summary>
        /// ADO.NET provider invariant names. Microsoft.Data.SqlClient and System.Data.SqlClient are
        /// two separate SQL Server client libraries with distinct names.
        /// </summary>
        public const string SqlClientProviderName = "System.Data.SqlClient";
        public const string OdbcClientProviderName = "System.Data.Odbc";
        public const string OleClientProviderName = "System.Data.OleDb";
    }
}
