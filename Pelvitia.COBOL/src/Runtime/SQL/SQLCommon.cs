using System;

namespace Pelvitia.COBOL.Runtime.SQL
{
    /// <summary>
    /// Names the ADO.NET cursor and statement helpers (ADONET/SQLAssist.cs) use for return codes,
    /// statement codes and option keys. The values are those of SqlConst and of the option
    /// dictionaries filled by SqlAdonetOptions.
    /// </summary>
    public static class SQLCommon
    {
        /// <summary>
        /// Return codes of the helpers: callers treat any negative value as failure.
        /// </summary>
        public enum SQLCODE
        {
            YCOB_EC_SUCCESS = 0,
            YCOB_EC_SYSERROR = -1
        }

        /// <summary>
        /// Statement codes with a meaning of their own to the helpers. EXECUTE IMMEDIATE carries its
        /// statement text in the first host variable.
        /// </summary>
        public enum eStatements : uint
        {
            dynamicSQL = SqlConst.ZCEXEIMM
        }

        /// <summary>
        /// Keys of SqlCnn.atsSqlStmtOptions.
        /// </summary>
        public static class SQLStatementOptions
        {
            public enum Options : uint
            {
                Timeout = SqlConst.ZC_SQL_QUERY_TIMEOUT     // @SQL_QUERY_TIMEOUT
            }
        }

        /// <summary>
        /// Keys of SqlCnn.atsSqlOpeOptions.
        /// </summary>
        public static class SqlOptionsOptions
        {
            public static class SqlOptions
            {
                public enum SqlOptionKeywords : uint
                {
                    SetForUpdateMode = 10,                                              // @SQL_ADONET_CURSOR_DEFAULT: 0 read only, 1 read write
                    TreatSelectForUpdateAsSelect4xx = SqlConst.ZC_SQL_ADONET_FORUPDATE_CLAUSE  // @SQL_ADONET_FORUPDATE_CLAUSE: 0 strips FOR UPDATE
                }
            }
        }
    }

    /// <summary>
    /// Host variable types of character data (the low byte of TIPB) and the sizes of the length
    /// prefix of variable-length items. The "a" forms hold the length in machine byte order, the
    /// "e" forms in reversed order.
    /// </summary>
    public static class RuntimeSql
    {
        public const uint vchart1 = SqlConst.ZCCHAR;
        public const uint vchart2a = SqlConst.ZCVRCHR2;
        public const uint vchart2e = SqlConst.ZCVCBIN2;
        public const uint vchart4a = SqlConst.ZCVRCHR4;
        public const uint vchart4e = SqlConst.ZCVCBIN4;
        public const uint nchart1 = SqlConst.ZCNCHAR;
        public const uint nvchart2a = SqlConst.ZCNCVR2;
        public const uint nvchart2e = SqlConst.ZCNCBIN2;
        public const uint nvchart4a = SqlConst.ZCNCVR4;
        public const uint nvchart4e = SqlConst.ZCNCBIN4;
        public const int vchar2_size = 2;
        public const int vchar4_size = 4;
    }

    /// <summary>
    /// Code sets of the program (LIA.LIACODE). UCS keeps national data in UTF-16 and character data
    /// in UTF-8; UTF8_SINGLE keeps character data in the code page and national data in UTF-16;
    /// R_SJIS keeps both in the code page.
    /// </summary>
    public static class RuntimeEncoding
    {
        public const int UCS = ProgramControl.LIA.LIAUCS2;
        public const int UTF8_SINGLE = ProgramControl.LIA.LIAACPUCS2;
        public const int R_SJIS = ProgramControl.LIA.LIAACP;
    }

    /// <summary>
    /// Keys of SqlCnn.atsSqlOpeOptions that choose how character and national data are passed.
    /// </summary>
    public static class SqlOpeOptions
    {
        public const uint PPW_CHAR = SqlConst.ZC_SQL_CODE_MAPPING;      // @SQL_CODE_MAPPING
        public const uint PPW_NCHAR = SqlConst.ZC_SQL_CODE_MAPPING;     // @SQL_CODE_MAPPING
    }

    /// <summary>
    /// Values of the SqlOpeOptions keys: Unicode mapping passes character and national data as
    /// UTF-16 strings.
    /// </summary>
    public static class SqlOptions
    {
        public const uint CHAR_DBCS = SqlConst.ZC_SQL_CDMAPPING_UNI;
        public const uint NCHAR_UTF16 = SqlConst.ZC_SQL_CDMAPPING_UNI;
    }

    /// <summary>
    /// SQLCODEs raised while a fetched value is moved into a host variable: a date that cannot be
    /// formatted, and a value longer than its host variable.
    /// </summary>
    public static class SQLConst
    {
        public const int CD_BN000008 = SqlConst.ZC_ERRC_ADODATEFMTERR;
        public const int CD_BW000005 = SqlConst.ZC_ERRC_ADOOVERSIZEDATA;
    }

    /// <summary>
    /// Key of SqlCnn.atsSqlOpeOptions for the padding of national data moved into a host variable.
    /// </summary>
    public static class Koption
    {
        public const uint SQLOPT_PADDING = SqlConst.ZC_SQL_TARGET_N_PADDING;   // @SQL_TARGET_N_PADDING
    }

    /// <summary>
    /// Statement kinds ychgsql leaves in SqlThreadInfo.tsStatementCode.
    /// </summary>
    public static class COMMON
    {
        public enum STATEMENT : uint
        {
            SQL_STMT_SELECT = SqlThreadInfo.ZC_CURSOR_SELECT,
            SQL_STMT_UPDATE = SqlThreadInfo.ZC_CURSOR_UPDATE,
            SQL_STMT_DELETE = SqlThreadInfo.ZC_CURSOR_DELETE
        }
    }

    /// <summary>
    /// Layout values of the system entries of the SQL block: the SQLERRD kind and its 4-byte
    /// elements, the FOR clause taken from a host variable, the binary host variable type and the
    /// state of a cursor unit that can no longer be positioned on.
    /// </summary>
    public static class SqlBlockConstant
    {
        public const int SqlCommonInfo_SQLCAkind = SqlCommonInfo.ZCSQLERD;
        public const int SqlErrd1 = SqlConst.ZC_SQLERRD_1;
        public const int SqlErrd3 = SqlConst.ZC_SQLERRD_3;
        public const int SqlSqlca_Length1 = 4;
        public const byte SqlForFlag = SqlStatement.ZCFORVAR;
        public const uint SqlTipb_VarType = 0xff;
        public const uint SqlTipb_VarTypeB = SqlConst.ZCINTEGR;
        public const uint Sql_Dropok = SqlUnit.ZCCURSORPREPARECLOSED;
    }

    /// <summary>
    /// SQLCODEs of ygetfor: a FOR count above the maximum, and a FOR count below 1.
    /// </summary>
    public static class SqlConstant
    {
        public const int SqlForExecLoopErr = SqlConst.ZC_ERRC_FORMAXVAL;
        public const int SqlForLoopCount01Err = SqlConst.ZC_ERRC_FORMINVAL;
    }

    /// <summary>
    /// SQLCODEs ycnnerr reports: a statement without a usable connection, and a connection name
    /// or default connection that already exists.
    /// </summary>
    public static class SqlComServerMassage
    {
        public const int SQLCONSTATE_INVALID = SqlConst.ZC_ERRC_NOTCNN;
        public const int MULTISERVER = SqlConst.ZC_ERRC_SAMECNN;
    }

    /// <summary>
    /// Check flag of SQLComproc.ygetenvvalue for an entry that may be missing.
    /// </summary>
    public static class SqlComConstService
    {
        public const uint OPTIONALITEM = 3;
    }

    /// <summary>
    /// Runtime message numbers of the SQL dispatcher.
    /// </summary>
    public static class UtilConst
    {
        public const int MSGNODEFINE = 371;     // an entry of the configuration is not defined
        public const int MSGCNNERROR = 373;     // the connection cannot be opened
        public const int MSGINVSQLFUNC = 374;   // the statement code is not supported
        public const int MSGINVFUNC = 377;      // the statement is not allowed in this environment
    }

    /// <summary>
    /// Abend code of a path that cannot be reached.
    /// </summary>
    public enum CBLRTNRC
    {
        NOTREACHABLECODE = 9999
    }

    /// <summary>
    /// Return code of the SQL dispatcher steps.
    /// </summary>
    public static class COBOLFileIO
    {
        public const int CBLIO_SUCCESS = 0;
    }
}
