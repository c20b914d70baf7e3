/*
 * Declares the platform-invoke entry points into odbc32.dll, the Windows ODBC driver manager, and
 * a SafeHandle subclass that frees through SQLFreeEnv. The signatures imply an order: SQLAllocEnv
 * yields an environment handle, SQLAllocConnect takes it to yield a connection, and SQLAllocStmt
 * takes the connection to yield the statement that the prepare, bind, execute and fetch calls work
 * on. Handles travel as HandleRef, so the managed owner stays reachable until each call returns.
 * Imports ending in W use the Unicode charset, so their strings marshal as UTF-16.
 */
namespace Pelvitia.COBOL.Runtime.SQL.ODBC
{
    using System;
    using System.Security.Permissions;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// Suppressing the unmanaged-code security check removes the runtime stack walk for that
    /// permission on every call into these imports.
    /// </summary>
    [SuppressUnmanagedCodeSecurity()]
    internal class Win32
    {
        /// <summary>
        /// The C types, return code and connection attribute the driver's callers name here.
        /// </summary>
        public const short SQL_C_CHAR = SqlOdbcConst.ZC_SQL_C_CHAR;
        public const short SQL_C_WCHAR = SqlOdbcConst.ZC_SQL_C_WCHAR;
        public const short SQL_SUCCESS = SqlConst.ZC_SQL_SUCCESS;
        /// <summary>
        /// This is the attribute used when the IDtcTransaction overload of SQLSetConnectAttrW hands
        /// a distributed transaction to the connection.
        /// </summary>
        public const int SQL_ATTR_ENLIST_IN_DTC = 1207;

        /// <summary>
        /// Returns the raw environment handle through the out parameter; SQLSafeHandle releases
        /// through SQLFreeEnv, so it fits this handle.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLAllocEnv([Out] out IntPtr OutHenvPtr);

        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLSetEnvAttr(HandleRef henv, int Attr, IntPtr AttrValue, int AttrLength);

        /// <summary>
        /// Takes a raw IntPtr rather than a HandleRef, so ReleaseHandle can pass its saved copy
        /// after clearing the handle field.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLFreeEnv([In] IntPtr henv);

        // Allocates a connection
        // Return SQL_SUCCESS if allocation was successful
        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLAllocConnect(HandleRef henv, out IntPtr outHdbcPtr);


        // Free a connection
        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLFreeConnect(HandleRef hdbc);

        // Sets options for a connection
        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        public static extern short SQLSetConnectOptionW(HandleRef hdbc, ushort fOption, UIntPtr vParam);

        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        public static extern short SQLSetConnectOptionW(HandleRef hdbc, ushort fOption, string vParam);

        /// <summary>
        /// Each string is followed by its length as a short, so SqlOdbcConst.ZC_SQL_NTS can stand
        /// in for null-terminated input.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        public static extern short SQLConnectW(HandleRef hdbc, [MarshalAs(UnmanagedType.LPWStr)] string szDSN, short cbDSN, [MarshalAs(UnmanagedType.LPWStr)] string szUID, short cbUID, [MarshalAs(UnmanagedType.LPWStr)] string szAuthStr, short cbAuthStr);

        /// <summary>
        /// The caller allocates szConnStrOut and gives its capacity in cbConnStrOutMax; as a byte
        /// array it receives the completed connection string as raw UTF-16 bytes, with the length
        /// written to pcbConnStrOut.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        public static extern short SQLDriverConnectW(HandleRef hdbc, HandleRef hwnd, string szConnStrIn, short cbConnStrIn, byte[] szConnStrOut, short cbConnStrOutMax, out short pcbConnStrOut, [MarshalAs(UnmanagedType.U2)] ushort fDriverCompletion);

        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLDisconnect(HandleRef hdbc);


        // Allocates a Statement handle
        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLAllocStmt(HandleRef hdbc, out IntPtr outHstmtPtr);

        // Frees or closes a statement handle.
        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLFreeStmt(HandleRef hstmt, ushort foption);

        // Get Error from ODBC calls
        [DllImport("odbc32.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern short SQLErrorW(HandleRef henv, HandleRef hdbc, HandleRef hstmt, [Out] byte[] szSqlState, out int pfNativeError, [Out] byte[] szErrorMsg, short cbErrorMsgMax, out short pcbErrorMsg);

        [DllImport("odbc32.dll", ExactSpelling = false, CharSet = CharSet.Auto)]
        public static extern short SQLTransact(HandleRef henv, HandleRef hdbc, short ftype);

        [DllImport("odbc32.dll", ExactSpelling = false, CharSet = CharSet.Auto)]
        public static extern short SQLSetStmtOption(HandleRef hstmt, ushort foption, UIntPtr vparam);

        // Prepares a SQL statement for execution.
        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        public static extern short SQLPrepareW(HandleRef hstmt, [MarshalAs(UnmanagedType.LPWStr)] string szsqlstr, int cbsqlstr);

        // Executes a SQL statement.
        [DllImport("odbc32.dll", ExactSpelling = false, CharSet = CharSet.Auto)]
        public static extern short SQLExecute(HandleRef hstmt);

        // Determines the number of columns in the result set.
        [DllImport("odbc32.dll", ExactSpelling = false, CharSet = CharSet.Auto)]
        public static extern short SQLNumResultCols([In] HandleRef hstmt, out short pccol);

        /// <summary>
        /// The row count comes back pointer-sized; in a 64-bit process IntPtr.ToInt32 throws
        /// OverflowException for a value outside the int range, while ToInt64 does not.
        /// </summary>
        [DllImport("odbc32.dll", ExactSpelling = false, CharSet = CharSet.Auto)]
        public static extern short SQLRowCount([In] HandleRef hstmt, out IntPtr pcrow);

        // Establishes array parameters for a SQL statement
        [DllImport("odbc32.dll", ExactSpelling = false, CharSet = CharSet.Auto)]
        public static extern short SQLParamOptions(HandleRef hstmt, UIntPtr crow, IntPtr pirow);

        /// <summary>
        /// The driver reads rgbValue and pcbValue at execute time, not at bind time, so the memory
        /// they address must stay allocated and fixed until SQLExecute returns; fCType takes
        /// ZC_SQL_C_* codes and fSqlType ZC_SQL_* types.
        /// </summary>
        [DllImport("odbc32.dll", ExactSpelling = false, CharSet = CharSet.Auto)]
        public static extern short SQLBindParameter(HandleRef hstmt, ushort ipar, short fParamType, short fCType, short fSqlType, UIntPtr cbColDef, short ibScale, IntPtr rgbValue, IntPtr cbValueMax, IntPtr pcbValue);

        /// <summary>
        /// The driver writes into rgbValue and pcbValue on each later fetch, so both must stay
        /// allocated and fixed while the column is bound; pcbValue points at a pointer-sized length
        /// slot.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLBindCol(HandleRef hstmt, ushort icol, short fCType, IntPtr rgbValue, IntPtr cbValueMax, IntPtr pcbValue);

        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        public static extern short SQLProcedureColumnsW(HandleRef hstmt, [MarshalAs(UnmanagedType.LPWStr)] string szProcQualifier, short cbProcQualifier, [MarshalAs(UnmanagedType.LPWStr)] string szProcOwner, short cbProcOwner, [MarshalAs(UnmanagedType.LPWStr)] string szProcName, short cbProcName, [MarshalAs(UnmanagedType.LPWStr)] string szColumnName, short cbColumnName);

        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLFetch(HandleRef hstmt);

        // Positions cursor within a set of rows returned from SQLExecute or SQLExecDirect; installs a driver-supplied cursor if one exists.
        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLExtendedFetch(HandleRef hstmt, ushort fFetchType, IntPtr irow, ref UIntPtr pcrow, IntPtr rgfRowStatus);

        [DllImport("odbc32.dll", ExactSpelling = false, CharSet = CharSet.Auto)]
        public static extern short SQLFetchScroll(HandleRef hstmt, ushort fFetchType, int irow);

        // Sets attributes that govern aspects of statements
        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLSetStmtAttr([In] HandleRef hstmt, [In] int foption, [In, MarshalAs(UnmanagedType.LPArray, SizeConst = 1)] uint[] vparam, [In] int vparamLen);

        /// <summary>
        /// The uint[] and short[] overloads pass the address of a one-element array, while the int
        /// overload passes the value itself; which form the driver expects depends on the
        /// attribute.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLSetStmtAttr([In] HandleRef hstmt, [In] int foption, [In, MarshalAs(UnmanagedType.LPArray, SizeConst = 1)] short[] vparam, [In] int vparamLen);

        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLSetStmtAttr([In] HandleRef hstmt, [In] int foption, [In] int vparam, [In] int vparamLen);

        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        public static extern short SQLSetConnectAttrW([In] HandleRef hdbc, [In] int foption, [In] int vParam, [In] int vparamLen);

        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        public static extern short SQLSetConnectAttrW([In] HandleRef hdbc, [In] int foption, [In] System.Transactions.IDtcTransaction vParam, [In] int vparamLen);

        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        public static extern short SQLGetCursorNameW(HandleRef hstmt, [Out] byte[] szCursor, short cbCursorMax, out short pcbCursor);

        [DllImport("odbc32.dll", ExactSpelling = false, CharSet = CharSet.Unicode)]
        public static extern short SQLExecDirectW(HandleRef hstmt, string szSqlStr, int cbSqlStr);

        /// <summary>
        /// SizeParamIndex = 3 ties the marshalled array length to zsBufferlen, the zero-based
        /// fourth parameter.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        public static extern short SQLGetInfoW([In] HandleRef hdbc, [In] short zsInfoType, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] char[] InfoValue, [In] short zsBufferlen, out short zsActualLen);

        /// <summary>
        /// This overload reads a 2-byte numeric answer, such as the cursor commit behavior, which
        /// is compared with the ZC_SQL_CB_* codes.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLGetInfo([In] HandleRef hdbc, [In] short zsInfoType, out short InfoValue, [In] short zsBufferlen, out short zsActualLen);

        [DllImport("odbc32.dll", CharSet = CharSet.Auto)]
        public static extern short SQLSetPos([In] HandleRef hstmt, [In] UIntPtr zsRowNumber, [In] short zsOperation, [In] short zsLoackType);

        /// <summary>
        /// The column name fills a caller-sized char[] whose length is given by zsBufLen;
        /// zsDataType returns a ZC_SQL_* type and zsColumnSize is pointer-sized.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        public static extern short SQLDescribeColW(HandleRef hstmt, ushort zsColumnNo, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] char[] szColmnName, short zsBufLen, out short zsNameLen, out short zsDataType, out IntPtr zsColumnSize, out short zsDecimalDigits, out short zsNullable);
    }

    /// <summary>
    /// Owns one ODBC handle and frees it once through SQLFreeEnv when disposed or finalized; zero
    /// is the only invalid value.
    /// </summary>
    public class SQLSafeHandle : SafeHandle
    {
        /// <summary>
        /// The base call records zero as the invalid value and takes ownership; wrapping
        /// IntPtr.Zero yields a handle that is never released.
        /// </summary>
        public SQLSafeHandle(IntPtr zaHandle) : base(IntPtr.Zero, true)
        {
            handle = zaHandle;
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        override protected bool ReleaseHandle()
        {
             if (!IsInvalid)
             {
                 // The field is cleared before the free, so the object never holds a freed value
                 // and IsInvalid reports true afterwards.
                 IntPtr lHandle = handle;
                 handle = IntPtr.Zero;
                 Win32.SQLFreeEnv(lHandle);
             }
             return true;
        }

        /// <summary>
        /// The HandleRef keeps this wrapper reachable during a native call; the handle value is
        /// captured when the HandleRef is built.
        /// </summary>
        public HandleRef yCreateHandleRef() {
            return new HandleRef(this, handle);
        }
    }
}
