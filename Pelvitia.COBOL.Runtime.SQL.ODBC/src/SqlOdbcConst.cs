/*
 * Holds the numeric codes the ODBC layer passes to, or compares against, odbc32.dll: parameter
 * directions, SQL and C data types, length markers, option and attribute identifiers, fetch
 * directions, and row-status, positioning and lock values. Each constant's C# type matches the
 * parameter of the Win32 import it is meant for. Members marked static readonly are not
 * compile-time constants, so unlike the const members they cannot appear in switch case labels or
 * attribute arguments.
 */
namespace Pelvitia.COBOL.Runtime.SQL.ODBC
{
    using System;

    public static class SqlOdbcConst
    {
        // Parameter Types
        public const short ZC_SQL_PARAM_TYPE_UNKNOWN = 0;
        /// <summary>
        /// These direction codes go into the fParamType argument of SQLBindParameter; zero is kept
        /// for an unknown direction.
        /// </summary>
        public const short ZC_SQL_PARAM_INPUT = 1;
        public const short ZC_SQL_PARAM_INPUT_OUTPUT = 2;
        public const short ZC_SQL_RESULT_COL = 3;
        public const short ZC_SQL_PARAM_OUTPUT = 4;
        public const short ZC_SQL_RETURN_VALUE = 5;
        /// <summary>
        /// COLUMN_TYPE of a SQLProcedureColumns row: the parameter types above.
        /// </summary>
        public const short ZC_SQL_DESC_PARAMETER_INPUTPARAMETER = ZC_SQL_PARAM_INPUT;
        /// <summary>
        /// Aliasing keeps a direction read from a procedure-column row equal to the code used to
        /// bind it, for example OUTPUT is 4 in both sets.
        /// </summary>
        public const short ZC_SQL_DESC_PARAMETER_INPUT_OUTPUTPARAMETER = ZC_SQL_PARAM_INPUT_OUTPUT;
        public const short ZC_SQL_DESC_PARAMETER_OUTPUTPARAMETER = ZC_SQL_PARAM_OUTPUT;
        public const short ZC_SQL_DESC_PARAMETER_RETURNPARAMETER = ZC_SQL_RETURN_VALUE;

        // SQL DATA TYPE -- Generic ( from odbcsdk.h )
        public const short ZC_SQL_UNKNOWN_TYPE = 0;
        public const short ZC_SQL_CHAR = 1;
        public const short ZC_SQL_NUMERIC = 2;
        public const short ZC_SQL_DECIMAL = 3;
        public const short ZC_SQL_INTEGER = 4;
        public const short ZC_SQL_SMALLINT = 5;
        public const short ZC_SQL_FLOAT = 6;
        public const short ZC_SQL_REAL = 7;
        public const short ZC_SQL_DOUBLE = 8;
        public const short ZC_SQL_DATETIME = 9;
        public const short ZC_SQL_VARCHAR = 12;
        public const short ZC_SQL_WCHAR = -8;
        public const short ZC_SQL_WVARCHAR = -9;
        public const short ZC_SQL_BINARY = -2;
        public const short ZC_SQL_VARBINARY = -3;

        // BIGINT as defined by SQL Server.
        public const short ZC_SQL_BIGINT = -5;

        /// <summary>
        /// Offsets added to a SQL type code to form a C type code; for example the signed BIGINT C
        /// type is -5 + -20 = -25.
        /// </summary>
        public const short ZC_SQL_C_SIGNED_OFFSET = -20;
        public const short ZC_SQL_C_UNSIGNED_OFFSET = -22;

        //SQL TYPE - from C
        public const short ZC_SQL_C_CHAR = ZC_SQL_CHAR;
        /// <summary>
        /// For these C types the code equals the SQL type code, so SQL_C_LONG is 4 like INTEGER and
        /// SQL_C_SHORT is 5 like SMALLINT.
        /// </summary>
        public const short ZC_SQL_C_LONG = ZC_SQL_INTEGER;
        public const short ZC_SQL_C_SHORT = ZC_SQL_SMALLINT;

        public const short ZC_SQL_C_SBIGINT = (ZC_SQL_BIGINT + ZC_SQL_C_SIGNED_OFFSET);     // SIGNED BIGINT
        
        public const short ZC_SQL_C_FLOAT = ZC_SQL_REAL;
        public const short ZC_SQL_C_DOUBLE = ZC_SQL_DOUBLE;
        public const short ZC_SQL_C_NUMERIC = ZC_SQL_NUMERIC;
        public const short ZC_SQL_C_WCHAR = ZC_SQL_WCHAR;
        public const short ZC_SQL_C_BINARY = ZC_SQL_BINARY;
        public const short ZC_SQL_C_VARBINARY = ZC_SQL_VARBINARY;
        public const short ZC_SQL_C_DEFAULT = 99;

        /// <summary>
        /// The null-terminated-string length marker exists in two widths: the short one for the
        /// short length arguments of SQLConnectW and SQLProcedureColumnsW, and the int one for the
        /// int lengths of SQLPrepareW and SQLExecDirectW.
        /// </summary>
        public const short ZC_SQL_NTS = -3;
        public const int ZC_SQL_NTSL = -3;
        public const int ZC_SQL_IS_POINTER = -4;

        // Options for connection
        public static readonly System.IntPtr ZC_SQL_CP_ONE_PER_DRIVER = new System.IntPtr(1);
        /// <summary>
        /// IntPtr cannot be const, so these pooling values are static readonly; they fit the IntPtr
        /// AttrValue of SQLSetEnvAttr alongside ZC_SQL_ATTR_CONNECTION_POOLING.
        /// </summary>
        public static readonly System.IntPtr ZC_SQL_CP_ONE_PER_HENV = new System.IntPtr(2);

        // Options for statement
        public const ushort ZC_SQL_ROWSET_SIZE = 9;
        public const ushort ZC_SQL_QUERY_TIMEOUT = 0;
        public const ushort ZC_SQL_CONCURRENCY = 7;
        public const ushort ZC_SQL_CURSOR_TYPE = 6;
        
        // Fetch Direction
        public const ushort ZC_SQL_FETCH_NEXT = 1;
        /// <summary>
        /// These are passed as fFetchType to SQLExtendedFetch or SQLFetchScroll; the values are not
        /// in list order, with FIRST 2, LAST 3 and PRIOR 4.
        /// </summary>
        public const ushort ZC_SQL_FETCH_PRIOR = 4;
        public const ushort ZC_SQL_FETCH_FIRST = 2;
        public const ushort ZC_SQL_FETCH_LAST = 3;

        // SQLGetInfo contstants
        public const int ZC_SQL_MAX_SQLSERVERNAME = 128;
        public const int ZC_SQL_DATABASE_NAME = 16;
        public const int ZC_SQL_DBMS_NAME = 17;
        public const int ZC_SQL_DBMS_VER = 18;
        public const int ZC_SQL_DRIVER_NAME = 6;
        public const int ZC_SQL_DRIVER_VER = 7;
        public const int ZC_SQL_DRIVER_ODBC_VER = 10;
        public const int ZC_SQL_CURSOR_COMMIT_BEHAVIOR = 23;
        public const int ZC_SQL_CURSOR_ROLLBACK_BEHAVIOR = 24;
        public const ushort ZC_SQL_ROWS_FETCHED_PTR = 26;
        public const int ZC_SQL_ROW_ARRAY_SIZE = 27;


        // SQL Connect Options and characteristics
        public const int ZC_SQL_ATTR_CONNECTION_POOLING = 201;
        public const uint ZC_SQL_AUTOCOMMIT_OFF = 0;
        public const int ZC_SQL_CURSOR_STATIC = 3;
        public const int ZC_SQL_MAX_MESSAGE_LENGTH = 512;
        /// <summary>
        /// These are declared int although SQLTransact takes a short ftype, so callers need an
        /// explicit cast.
        /// </summary>
        public const int ZC_SQL_COMMIT = 0;
        public const int ZC_SQL_ROLLBACK = 1;
        public const ushort ZC_SQL_CLOSE = 0;
        public const ushort ZC_SQL_DROP = 1;
        public const ushort ZC_SQL_UNBIND = 2;
        public const ushort ZC_SQL_AUTOCOMMIT = 102;
        public const ushort ZC_SQL_TXN_ISOLATION = 108;
        public const ushort ZC_SQL_DRIVER_NOPROMPT = 0;
        public const int ZC_SQL_MAX_COLUMNNAME_LENGTH = 1024;
        /// <summary>
        /// One length or indicator slot per pointer width: 4 bytes in a 32-bit process and 8 in a
        /// 64-bit one, read at run time and therefore static readonly.
        /// </summary>
        public static readonly int ZC_SQL_PCBVALUE_LENGTH = System.IntPtr.Size;
        /// <summary>
        /// Each entry of a row-status array is 2 bytes and holds one of the ZC_SQL_ROW_* codes
        /// below, which run from 0 to 6.
        /// </summary>
        public static readonly int ZC_SQL_ROWSTATUS_SIZE = 2;
        public static readonly int ZC_ROW_BIND_TYPE = 5;
        public static readonly int ZC_ROW_STATUS_PTR = 25;
        public static readonly int ZC_BIND_BY_COLUMN = 0;
        public const int ZC_SQL_ROW_SUCCESS = 0;
        public const int ZC_SQL_ROW_SUCCESS_WITH_INFO = 6;
        public const int ZC_SQL_ROW_DELETE = 1;
        public const int ZC_SQL_ROW_UPDATE = 2;
        public const int ZC_SQL_ROW_NOROW = 3;
        public const int ZC_SQL_ROW_ADDED = 4;
        public const int ZC_SQL_ROW_ERROR = 5;
        /// <summary>
        /// Operation and lock codes are short, matching the zsOperation and zsLoackType arguments
        /// of SQLSetPos.
        /// </summary>
        public static readonly short ZC_SQL_POSITION = 0;
        public static readonly short ZC_SQL_REFRESH = 1;
        public static readonly short ZC_SQL_UPDATE = 2;
        public static readonly short ZC_SQL_DELETE = 3;
        public static readonly short ZC_SQL_LOCK_NO_CHANGE = 0;
        public static readonly short ZC_SQL_LOCK_EXCLUSIVE = 1;
        public static readonly short ZC_SQL_LOCK_UNLOCK = 2;
        /// <summary>
        /// These are compared against the short value that the SQLGetInfo overload with an out
        /// short returns for the cursor commit and rollback behavior queries.
        /// </summary>
        public static readonly short ZC_SQL_CB_DELETE = 0;
        public static readonly short ZC_SQL_CB_CLOSE = 1;
        public static readonly short ZC_SQL_CB_PRSERVE = 2;
        public static readonly int ZC_ALIGNMENT_SIZE = 8;

    }
}
