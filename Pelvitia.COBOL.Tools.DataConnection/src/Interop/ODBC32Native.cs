using System;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.Tools.DataConnection.Interop
{
    /// <summary>
    /// The ODBC driver manager (odbc32) and installer (odbccp32) calls the builder controls make,
    /// in their wide-character forms. Under Mono odbc32 maps to unixODBC's libodbc and odbccp32 to
    /// its libodbcinst (this assembly's .dll.config).
    /// </summary>
    internal static class ODBC32Native
    {
        private const string Odbc32 = "odbc32.dll";
        private const string Odbccp32 = "odbccp32.dll";
        /// <summary>
        /// These values come from the ODBC headers. The version must be set before a connection
        /// handle is allocated on the environment, or the driver manager fails that allocation with
        /// a function sequence error.
        /// </summary>
        private const int SQL_ATTR_ODBC_VERSION = 200;
        /// <summary>
        /// The attribute value is passed itself, not as a pointer to it, hence an IntPtr holding 3.
        /// </summary>
        private static readonly IntPtr SQL_OV_ODBC3 = new IntPtr(3);

        internal enum SQLRETURN : short
        {
            SQL_ERROR = -1,
            SQL_SUCCESS = 0,
            SQL_SUCCESS_WITH_INFO = 1,
            SQL_NO_DATA = 100,
        }

        internal enum SQLHANDLE_TYPE : short
        {
            SQL_HANDLE_ENV = 1,
            SQL_HANDLE_DBC = 2,
        }

        internal enum SQLDRIVER_COMPLETION : ushort
        {
            SQL_DRIVER_COMPLETE = 1,
            SQL_DRIVER_PROMPT = 2,
        }

        /// <summary>
        /// An environment handle set to ODBC 3 behaviour.
        /// </summary>
        internal sealed class SQLHENV : SafeHandle
        {
            public SQLHENV()
                : base(IntPtr.Zero, true)
            {
                IntPtr env;
                if (SQLAllocHandle(SQLHANDLE_TYPE.SQL_HANDLE_ENV, IntPtr.Zero, out env) == SQLRETURN.SQL_ERROR)
                {
                    throw new InvalidOperationException("SQLAllocHandle(SQL_HANDLE_ENV) failed.");
                }
                // From here the SafeHandle owns the environment and frees it on dispose or
                // finalization, even if a later step fails.
                SetHandle(env);
                SQLSetEnvAttr(env, SQL_ATTR_ODBC_VERSION, SQL_OV_ODBC3, 0);
            }

            public override bool IsInvalid
            {
                get { return handle == IntPtr.Zero; }
            }

            protected override bool ReleaseHandle()
            {
                return SQLFreeHandle(SQLHANDLE_TYPE.SQL_HANDLE_ENV, handle) != SQLRETURN.SQL_ERROR;
            }
        }

        /// <summary>
        /// A connection handle on an environment of its own, freed with it.
        /// </summary>
        internal sealed class SQLHDBC : SafeHandle
        {
            /// <summary>
            /// Field initializers run before the constructor body, so the environment exists, with
            /// its ODBC 3 version set, before the connection is allocated on it.
            /// </summary>
            private readonly SQLHENV env = new SQLHENV();

            public SQLHDBC()
                : base(IntPtr.Zero, true)
            {
                IntPtr dbc;
                if (SQLAllocHandle(SQLHANDLE_TYPE.SQL_HANDLE_DBC, env.DangerousGetHandle(), out dbc) == SQLRETURN.SQL_ERROR)
                {
                    // This object's handle stays zero and so IsInvalid, which means ReleaseHandle
                    // would never run to free the environment.
                    env.Dispose();
                    throw new InvalidOperationException("SQLAllocHandle(SQL_HANDLE_DBC) failed.");
                }
                SetHandle(dbc);
            }

            public override bool IsInvalid
            {
                get { return handle == IntPtr.Zero; }
            }

            protected override bool ReleaseHandle()
            {
                bool freed = SQLFreeHandle(SQLHANDLE_TYPE.SQL_HANDLE_DBC, handle) != SQLRETURN.SQL_ERROR;
                // The connection is freed before its environment, because ODBC refuses to free an
                // environment that still has connections.
                env.Dispose();
                return freed;
            }
        }

        [DllImport(Odbc32)]
        private static extern SQLRETURN SQLAllocHandle(SQLHANDLE_TYPE handleType, IntPtr inputHandle, out IntPtr outputHandle);

        [DllImport(Odbc32)]
        private static extern SQLRETURN SQLFreeHandle(SQLHANDLE_TYPE handleType, IntPtr handle);

        [DllImport(Odbc32)]
        private static extern SQLRETURN SQLSetEnvAttr(IntPtr env, int attribute, IntPtr value, int stringLength);

        /// <summary>
        /// In these wide forms every buffer length is counted in characters, not bytes. A
        /// SafeHandle argument is kept alive for the whole call.
        /// </summary>
        [DllImport(Odbc32, CharSet = CharSet.Unicode)]
        internal static extern SQLRETURN SQLDataSources(SQLHENV env, ushort direction,
            [In, Out] char[] serverName, short serverNameBufferLength, out short serverNameLength,
            [In, Out] char[] description, short descriptionBufferLength, out short descriptionLength);

        [DllImport(Odbc32, CharSet = CharSet.Unicode)]
        internal static extern SQLRETURN SQLDriverConnect(SQLHDBC dbc, IntPtr windowHandle,
            string inConnectionString, short inConnectionStringLength,
            [In, Out] char[] outConnectionString, short outConnectionStringBufferLength, out short outConnectionStringLength,
            SQLDRIVER_COMPLETION driverCompletion);

        [DllImport(Odbc32)]
        internal static extern SQLRETURN SQLDisconnect(SQLHDBC dbc);

        /// <summary>
        /// The sqlState buffer needs six characters, a five-character SQLSTATE plus its terminator.
        /// </summary>
        [DllImport(Odbc32, CharSet = CharSet.Unicode)]
        internal static extern SQLRETURN SQLGetDiagRec(SQLHANDLE_TYPE handleType, SQLHDBC handle, short recNumber,
            [In, Out] char[] sqlState, out int nativeError,
            [In, Out] char[] messageText, short messageTextBufferLength, out short messageTextLength);

        [DllImport(Odbccp32, CharSet = CharSet.Unicode)]
        internal static extern bool SQLConfigDataSource(IntPtr parentWindow, ushort request, string driver, string attributes);
    }
}
