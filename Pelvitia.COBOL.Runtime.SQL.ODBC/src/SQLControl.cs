/*
 * Carries out embedded COBOL SQL requests held in an SqlBlock as calls on the native ODBC API, and
 * keeps the per-connection bookkeeping those calls need. JMP9INITIALIZE must run first, because it
 * allocates the shared environment handle that JMP9CONNECT allocates every connection from; the
 * connect and disconnect methods add and remove SqlCnn entries in SqlBaseInfo and track the
 * current connection. The statement methods share a life cycle for each SqlUnit, tracked in
 * atsCursorPrepareState: prepared (1), opened direct cursor (2), opened prepared cursor (3) and
 * closed. Each unit is indexed twice: by connection name in the block's SqlLibraryInfo table, and
 * by statement handle in the connection's atsSqlUnits. In application-domain connection scope,
 * each method brackets its work with the connection's dynamic lock and releases it in a finally
 * block; errors are written to the SQL block through SQLAssist.yerrmsg, and most failure paths
 * return -1.
 */
using System;
using System.IO;
using System.Text;
using System.Timers;
using System.Collections;
using System.Runtime.InteropServices;
using System.Transactions;
using System.Text.RegularExpressions;
using System.EnterpriseServices;

using System.Collections.Generic;

using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ODBC
{
    /// <summary>
    /// ODBC database driver for embedded SQL statements
    /// </summary>
    public class SQLControl : IComDatabaseDriver
    {
        /// <summary>
        /// Zero pointer compared with HandleRef.Handle before a connection or statement is freed,
        /// so a handle that was never allocated is not passed to ODBC.
        /// </summary>
        internal static readonly IntPtr ZC_NULL_PTR = System.IntPtr.Zero;
        /// <summary>
        /// A default HandleRef: its Handle is IntPtr.Zero and its wrapper is null. It marks the
        /// environment handle as not yet allocated, and it is passed wherever no connection or
        /// statement handle applies, such as the process-level pooling attribute or yerrmsg calls
        /// that carry no handle.
        /// </summary>
        internal static readonly HandleRef ZC_NULL_HANDLE = new HandleRef();

        /// <summary>
        /// check initialize
        /// </summary>
        /// <param name="zarcb">run control block</param>
        /// <returns>response code</returns>
        public int JMP9INITIALIZE(RCB zarcb)
        {
            // Application-domain state (environment handle, connection scope, interface name)
            // comes from the program control block, and per-thread state comes from the run
            // control block; every method here starts by casting both, and a cast throws if a slot
            // holds another type.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;
            SqlThreadInfo zaThdInf = (SqlThreadInfo)zarcb.RCBWODBC;

            int nRet;
            short wRet = SqlConst.ZC_SQL_RET_RC_SUCCESS;
            IntPtr hHenv;

            // Initialization happens once per application domain: once a handle has been stored,
            // it no longer equals the empty sentinel, and the call does nothing except return 0.
            if (!zaDomInf.asOdbcHenv.Equals(SQLControl.ZC_NULL_HANDLE))
            {

            }
            else
            {
                string pszValue;
                
                // Reads the CONNECTION_POOLING setting of the ODBC interface named by
                // asOdbcIFName; only a positive result together with a recognised value changes
                // pooling.
                nRet = SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, "CONNECTION_POOLING", "@SQL_CONNECTION_POOLING", out pszValue, zaDomInf.asOdbcIFName, 3u);
                // A -3 result ends the run through an abend with message 371; the -1 return is
                // what the caller sees if JMP1ABND gives control back.
                if (nRet == -3)
                {
                    string sMessage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 371, 0, null, "@ODBC_Inf");
                    Abend.JMP1ABND(zarcb.RCBWPCBA, 371, sMessage);
                    return -1;
                }
                else if (nRet > 0 && pszValue == "HENV")
                {
                    // HENV requests one connection pool per environment handle. Passing the empty
                    // handle sets the attribute for the whole process, which ODBC requires to
                    // happen before the environment is allocated, so this step must stay ahead of
                    // SQLAllocEnv.
                    wRet = Win32.SQLSetEnvAttr(SQLControl.ZC_NULL_HANDLE, SqlOdbcConst.ZC_SQL_ATTR_CONNECTION_POOLING, SqlOdbcConst.ZC_SQL_CP_ONE_PER_HENV, 0);
                }
                else if (nRet > 0 && pszValue == "DRIVER")
                {
                    // DRIVER requests one pool per driver. Any other value, or no setting at all,
                    // leaves pooling untouched and wRet at its success default, so the check below
                    // passes.
                    wRet = Win32.SQLSetEnvAttr(SQLControl.ZC_NULL_HANDLE, SqlOdbcConst.ZC_SQL_ATTR_CONNECTION_POOLING, SqlOdbcConst.ZC_SQL_CP_ONE_PER_DRIVER, 0);
                }
                // Only SQL_ERROR (-1) from SQLSetEnvAttr abends with message 370; a warning result
                // is accepted.
                if (wRet == -1)
                {
                    string sMessage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 370, 0, null);
                    Abend.JMP1ABND(zarcb.RCBWPCBA, 370, sMessage);
                }
                // Allocates the environment handle used by SQLTransact in JMP9CMITRBK and by every
                // SQLAllocConnect in JMP9CONNECT; a -1 here also abends with message 370.
                wRet = Win32.SQLAllocEnv(out hHenv);
                if (wRet == -1)
                {
                    string sMessage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 370, 0, null);
                    Abend.JMP1ABND(zarcb.RCBWPCBA, 370, sMessage);
                }

                // The raw handle is wrapped in SQLSafeHandle, and the stored HandleRef is built
                // from that wrapper, which keeps the wrapper reachable for the duration of each
                // native call that receives the handle.
                SQLSafeHandle MyHenv = new SQLSafeHandle(hHenv);
                zaDomInf.asOdbcHenv = MyHenv.yCreateHandleRef();
                zaDomInf.asFirstLoadingODBC = false;
            }
            // Returns 0 both when the environment was just created and when it already existed;
            // failures leave through the abend calls.
            return 0;
        }

        /// <summary>
        /// connect  database
        /// </summary>
        /// <param name="zarcb">run control block</param>
        /// <param name="zaSqlBlock">SQL execution block</param>
        /// <param name="zaSqlBaseInfo">SQL control information</param>
        /// <param name="zaSqlCnn">SQL connection information</param>
        /// <returns>Response code</returns>
        public int JMP9CONNECT(RCB zarcb, ref SqlBlock zaSqlBlock, ref SqlBaseInfo zaSqlBaseInfo, SqlCnn zaSqlCnn)
        {
            // Connects in up to three attempts: a DSN or FILEDSN connection string, then the same
            // string with EXT=1 when yerrmsg reports -99, then a plain SQLConnectW when the driver
            // manager reported IM001. Once connected, it records the DBMS name and version, loads
            // statement options and cursor behavior, and registers the SqlCnn as the current
            // connection. Each early failure sets fAbnormal, and the finally block then frees the
            // handle and clears the current connection.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;
            SqlThreadInfo zaThdInf = (SqlThreadInfo)zarcb.RCBWODBC;

            string pszValue = null;
            int nReturn;
            short wRetVal = SqlConst.ZC_SQL_RET_RC_SUCCESS;
            short wConnOutLen;
            bool fExtFlag = false;
            int i;
            bool fDriverFlag = false;
            bool fAbnormal = false;
            object dynamiclock = null;
            HandleRef hdbc = SQLControl.ZC_NULL_HANDLE;
            String szOutDsn;
            // Output buffer for the completed connection string written by SQLDriverConnectW; its
            // 1024 bytes hold wide characters, so the length passed below is a character count,
            // not a byte count.
            byte[] mrs = new byte[1024];

            try
            {
                // Reads the data-source kind for this server name: FILE_DS selects a file DSN, and
                // anything else, including no setting, selects a regular DSN.
                nReturn = SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, zaSqlCnn.atsServerName, "@SQL_DATASRC_KIND", out pszValue, zaDomInf.asOdbcIFName, 3u);
                IntPtr hdbcTmp = System.IntPtr.Zero;

                // The connection handle comes from the shared environment, so JMP9INITIALIZE must
                // have run. A negative result is reported and ends the call through the abnormal
                // path, where there is no handle to free yet.
                wRetVal = Win32.SQLAllocConnect(zaDomInf.asOdbcHenv, out hdbcTmp);
                if (wRetVal < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, wRetVal, 0, false, SQLControl.ZC_NULL_HANDLE, SQLControl.ZC_NULL_HANDLE);
                    fAbnormal = true;
                    return -1;
                }
                // The handle is put on the SqlCnn before ysetcopt runs, so the connect options it
                // sets on atsOdbcHdbc are in place before any of the connect calls below.
                hdbc = new HandleRef(zaDomInf, hdbcTmp);

                // set connect options
                zaSqlCnn.atsOdbcHdbc = hdbc;
                SqlOdbcOptions.ysetcopt(zarcb, ref zaSqlBlock, zaDomInf.asOdbcIFName, zaSqlCnn);

                if (pszValue == "FILE_DS")
                {
                    szOutDsn = "FILEDSN=";
                    // For a file DSN with PCBBAZURE set, a name is rebased when it does not start
                    // with a backslash, has no colon as its second character, and its trimmed form
                    // ends in .dsn. Example: 'app.dsn' becomes RoleRoot + '\approot\app.dsn', with
                    // RoleRoot read from the environment.
                    if (zarcb.RCBWPCBA.PCBBAZURE && zaSqlCnn.atsDataSourceName.Length > 0 && '\\' != zaSqlCnn.atsDataSourceName[0] && zaSqlCnn.atsDataSourceName.Length > 1 && ':' != zaSqlCnn.atsDataSourceName[1])
                    {
                        string sDatasrc = zaSqlCnn.atsDataSourceName.TrimEnd();
                        if (sDatasrc.LastIndexOf(".dsn") == sDatasrc.Length - 4)
                        {
                            // Correspondence of extended DSN filename path
                            try
                            {
                                // On failure the original name is kept.
                                zaSqlCnn.atsDataSourceName = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("RoleRoot") + "\\approot\\" + zaSqlCnn.atsDataSourceName);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else
                {
                    szOutDsn = "DSN=";
                }
                // Builds the full connection string, for example 'DSN=SALES;UID=user1;PWD=pw1' for
                // a regular DSN, or 'FILEDSN=C:\dsn\app.dsn;UID=user1;PWD=pw1' for a file DSN.
                szOutDsn = szOutDsn + zaSqlCnn.atsDataSourceName + ";UID=" + zaSqlCnn.atsUserID + ";PWD=" + zaSqlCnn.atsPassword;

                // The buffer is pinned only around the native call and released right after, so
                // the GC cannot move it while the driver writes. The length argument is 1024 /
                // ZC_SIZE_SHORT - 1 characters; with a two-byte size that is 511, which leaves
                // room for the terminating null.
                GCHandle pinnedmrs = GCHandle.Alloc(mrs, GCHandleType.Pinned);
                wRetVal = Win32.SQLDriverConnectW(hdbc, SQLControl.ZC_NULL_HANDLE, szOutDsn, (short)SqlOdbcConst.ZC_SQL_NTS, mrs, (short)(mrs.Length / SqlConst.ZC_SIZE_SHORT - 1), out wConnOutLen, 0);
                if (pinnedmrs.IsAllocated)
                {
                    pinnedmrs.Free();
                }
                // Every non-success result, warnings included, goes through yerrmsg so the SQL
                // block receives the diagnostic; only a negative result counts as a failed
                // connect.
                if (wRetVal != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    nReturn = SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, wRetVal, 0, false, hdbc, SQLControl.ZC_NULL_HANDLE);
                }
                if (wRetVal < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    // A -99 from yerrmsg triggers a second attempt with ';EXT=1' appended, e.g.
                    // 'DSN=SALES;UID=u;PWD=p;EXT=1'. If that attempt fails, the call ends with -1.
                    // If it succeeds, fExtFlag skips the SQLConnectW fallback below.
                    if (nReturn == -99)
                    {
                        fExtFlag = true;
                        szOutDsn = szOutDsn + ";EXT=1";
                        // The buffer is pinned again because the first GCHandle was released after
                        // the first call.
                        pinnedmrs = GCHandle.Alloc(mrs, GCHandleType.Pinned);
                        wRetVal = Win32.SQLDriverConnectW(hdbc, SQLControl.ZC_NULL_HANDLE, szOutDsn, (short)SqlOdbcConst.ZC_SQL_NTS, mrs, (short)(mrs.Length / SqlConst.ZC_SIZE_SHORT - 1), out wConnOutLen, 0);
                        if (pinnedmrs.IsAllocated)
                        {
                            pinnedmrs.Free();
                        }
                        if (wRetVal != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, wRetVal, 0, false, hdbc, SQLControl.ZC_NULL_HANDLE);
                        }
                        if (wRetVal < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            fAbnormal = true;
                            return -1;
                        }
                    }

                    // Without the EXT retry, the only remaining recovery is SQLConnectW. It
                    // applies only to a regular DSN whose system entry of kind 1 holds the state
                    // IM001, the driver manager's state for a function the driver does not
                    // support. If no such entry is found, fDriverFlag stays false and the connect
                    // fails with -1.
                    if (!fExtFlag)
                    {
                        for (i = 0; i < zaSqlBlock.zsSystem.Length; i++)
                        {
                            if (zaSqlBlock.zsSystem[i].SqlCommonInfoKind == 1u && pszValue != "FILE_DS")
                            {
                                // The state is read as ASCII text from the bytes of the COBOL host
                                // variable and compared exactly with IM001.
                                if (Encoding.ASCII.GetString(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length) == "IM001")
                                {
                                    fDriverFlag = true;
                                    // SQLConnectW takes the data source, user and password as
                                    // separate arguments with explicit lengths, so it cannot
                                    // express the FILEDSN form; that is why file DSNs are excluded
                                    // from this fallback.
                                    wRetVal = Win32.SQLConnectW(hdbc, zaSqlCnn.atsDataSourceName, (short)zaSqlCnn.atsDataSourceName.Length, zaSqlCnn.atsUserID, (short)zaSqlCnn.atsUserID.Length, zaSqlCnn.atsPassword, (short)zaSqlCnn.atsPassword.Length);
                                    if (wRetVal != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                    {
                                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, wRetVal, 0, false, hdbc, SQLControl.ZC_NULL_HANDLE);
                                    }
                                    if (wRetVal < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                    {
                                        fAbnormal = true;
                                        return -1;
                                    }
                                }
                            }
                        }
                        if (!fDriverFlag)
                        {
                            fAbnormal = true;
                            return -1;
                        }
                    }
                }

                // SQLGetInfoW writes the DBMS name into a 128-element buffer pinned only for the
                // call. The name is taken only on full success, with trailing nulls trimmed from
                // the copied characters.
                char[] pszInBuf = new char[128];
                short wBufLength = (short)pszInBuf.Length;
                short wOutLen = 0;
                GCHandle pinnedpszInBuf = GCHandle.Alloc(pszInBuf, GCHandleType.Pinned);
                wRetVal = Win32.SQLGetInfoW(hdbc, SqlOdbcConst.ZC_SQL_DBMS_NAME, pszInBuf, wBufLength, out wOutLen);
                if (wRetVal == SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    zaSqlCnn.atsDatabaseName = (new StringBuilder()).Append(pszInBuf, 0, wOutLen).ToString().TrimEnd(new char[] { '\0' });
                }
                if (pinnedpszInBuf.IsAllocated)
                {
                    pinnedpszInBuf.Free();
                }

                // A fresh buffer receives the DBMS version, such as '09.00.1399'. If this call
                // does not fully succeed, atsDatabaseVersion is left as the SqlCnn already held
                // it.
                pszInBuf = new char[128];
                wBufLength = (short)pszInBuf.Length;
                wOutLen = 0;
                pinnedpszInBuf = GCHandle.Alloc(pszInBuf, GCHandleType.Pinned);
                wRetVal = Win32.SQLGetInfoW(hdbc, SqlOdbcConst.ZC_SQL_DBMS_VER, pszInBuf, wBufLength, out wOutLen);
                if (wRetVal == SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    zaSqlCnn.atsDatabaseVersion = (new StringBuilder()).Append(pszInBuf, 0, wOutLen).ToString().TrimEnd(new char[] { '\0' });
                }
                if (pinnedpszInBuf.IsAllocated)
                {
                    pinnedpszInBuf.Free();
                }

                // decide if the database is the Microsoft SQLServer-Version9.0 or more
                if (zaSqlCnn.atsDatabaseName.Equals("Microsoft SQL Server", StringComparison.Ordinal))
                {
                    // Takes the text before the first dot as the major version. Example:
                    // '09.00.1399' gives '09', which converts to 9 and sets IsYukonOrMore;
                    // '08.00.2039' gives 8 and leaves the flag unchanged.
                    if (Convert.ToInt32(zaSqlCnn.atsDatabaseVersion.Remove(zaSqlCnn.atsDatabaseVersion.IndexOf("."))) >= 9)
                    {
                        zaSqlCnn.IsYukonOrMore = true;
                    }
                }

                // driver name
                pszInBuf = new char[128];
                wBufLength = (short)pszInBuf.Length;
                wOutLen = 0;
                pinnedpszInBuf = GCHandle.Alloc(pszInBuf, GCHandleType.Pinned);
                wRetVal = Win32.SQLGetInfoW(hdbc, 6, pszInBuf, wBufLength, out wOutLen);
                if (pinnedpszInBuf.IsAllocated)
                {
                    pinnedpszInBuf.Free();
                }

                // driver version
                pszInBuf = new char[128];
                wBufLength = (short)pszInBuf.Length;
                wOutLen = 0;
                pinnedpszInBuf = GCHandle.Alloc(pszInBuf, GCHandleType.Pinned);
                wRetVal = Win32.SQLGetInfoW(hdbc, 7, pszInBuf, wBufLength, out wOutLen);
                if (pinnedpszInBuf.IsAllocated)
                {
                    pinnedpszInBuf.Free();
                }

                // ODBC version
                pszInBuf = new char[128];
                wBufLength = (short)pszInBuf.Length;
                wOutLen = 0;
                pinnedpszInBuf = GCHandle.Alloc(pszInBuf, GCHandleType.Pinned);
                wRetVal = Win32.SQLGetInfoW(hdbc, 10, pszInBuf, wBufLength, out wOutLen);
                if (pinnedpszInBuf.IsAllocated)
                {
                    pinnedpszInBuf.Free();
                }

                // get connection option
                SqlOdbcOptions.ygetoptions(zarcb, zaSqlCnn.atsServerName, ref zaSqlCnn.atsStmOptionsList);
                // atsTransactCursorBehavior is keyed by true or false. The inner table under true
                // is what JMP9CMITRBK reads at commit and rollback, and yCursorBehavior is called
                // only when that key is present.
                if (zaSqlCnn.atsTransactCursorBehavior.ContainsKey(true))
                {
                    // set cursor behavior
                    SqlOdbcOptions.yCursorBehavior(zarcb, ref zaSqlBlock, zaSqlCnn);
                }

                // In application-domain scope each connection gets its own dynamic lock, created
                // here. The statement methods take it with ALLLOCK and release it with FREELOCK,
                // and JMP9DISCNCT destroys it.
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    DynamicLock.JMP1DSYC(zarcb.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_CREATELOCK, ref dynamiclock);
                    zaSqlCnn.atsDynamicLock = dynamiclock;
                }

                zaSqlCnn.atsDisconnectFlag = false;
                zaSqlBaseInfo.atsSqlCnns.Add(zaSqlCnn.atsCnnName, zaSqlCnn);
                // In application-domain scope the new connection becomes current at both domain
                // and thread level; otherwise only in SqlBaseInfo. JMP9DISCNCT and the finally
                // block below clear the same places.
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    zaSqlBaseInfo.atsCurrenctCnn = zaSqlCnn;
                    zaThdInf.atsCurrenctCnn = zaSqlCnn;
                }
                else
                {
                    zaSqlBaseInfo.atsCurrenctCnn = zaSqlCnn;
                }

                // atsCnnCount counts registered connections; JMP9DISCNCT decrements it once for
                // each connection it processes.
                zaSqlBaseInfo.atsCnnCount++;
                // Only a connection flagged as the default records its server name as the default
                // connection name.
                if (zaSqlCnn.atsDefaultConnFlg)
                {
                    zaSqlBaseInfo.atsDefaultCnnName = zaSqlCnn.atsServerName;
                }
            }
            finally
            {
                // Each early failure sets fAbnormal before returning, so this block frees the
                // connection handle if one was allocated and clears the current connection at the
                // level the scope uses.
                if (fAbnormal)
                {
                    if (hdbc.Handle != SQLControl.ZC_NULL_PTR)
                    {
                        wRetVal = Win32.SQLFreeConnect(hdbc);
                    }
                    if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                    {
                        zaSqlBaseInfo.atsCurrenctCnn = null;
                        zaThdInf.atsCurrenctCnn = null;
                    }
                    else
                    {
                        zaSqlBaseInfo.atsCurrenctCnn = null;
                    }
                }
            }
            // Returns 0 once the connection is registered; a warning result from the connect calls
            // still counts as success.
            return 0;
        }

        /// <summary>
        /// Disconnect database
        /// </summary>
        /// <param name="zarcb">Run control block</param>
        /// <param name="zaSqlBlock">SQL execution block</param>
        /// <param name="zaSqlBaseInfo">SQL control information</param>
        /// <param name="zaCurrentCnn">Current Connection</param>
        /// <param name="zaDisCnn">Disconnect connection</param>
        /// <returns>Response code</returns>
        public int JMP9DISCNCT(RCB zarcb, ref SqlBlock zaSqlBlock, ref SqlBaseInfo zaSqlBaseInfo, SqlCnn zaCurrentCnn, ref Queue<SqlCnn> zaDisCnn)
        {
            // Disconnects every connection queued in zaDisCnn. For each one it drops open
            // statements, then disconnects and frees the handle. A finally block then releases and
            // destroys the connection's lock, updates the count and the current and default
            // connection, clears the stored procedure cache, and removes the connection from
            // atsSqlCnns.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;
            SqlThreadInfo zaThdInf = (SqlThreadInfo)zarcb.RCBWODBC;

            short wRet = SqlConst.ZC_SQL_RET_RC_SUCCESS;
            SqlCnn SqlCnnTemp = null;

            bool fLocalRelease = false;

            // When the first connection entry of the block is of kind 5, disconnect and free
            // errors are reported but do not stop the loop, so every queued connection is still
            // released. Otherwise the first such error returns -1, and connections still in the
            // queue stay there.
            if (zaSqlBlock.zsConnection[0].SqlCommonInfoKind == 5u)
            {
                fLocalRelease = true;
            }

            while (zaDisCnn.Count != SqlConst.ZC_INT0)
            {
                SqlCnnTemp = zaDisCnn.Dequeue();
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    // The connection's lock is held while its statements are dropped, and it is
                    // released and destroyed in the finally block for the same connection.
                    DynamicLock.JMP1DSYC(zarcb.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_ALLLOCK, ref SqlCnnTemp.atsDynamicLock);
                }
                try
                {
                    foreach (SqlUnit SqlUnitTemp in SqlCnnTemp.atsSqlUnits.Values)
                    {
                        // Every statement not already closed is dropped, whatever its open state.
                        // Its block fetch buffers are disposed only when csFirstFetchFlg is false;
                        // the same test guards every Dispose call in this class.
                        if (SqlUnitTemp.atsCursorPrepareState != SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE)
                        {
                            if (!SqlUnitTemp.atsBlockCursorFetch.csFirstFetchFlg )
                            {
                                SqlUnitTemp.atsBlockCursorFetch.Dispose();
                            }
                            wRet = Win32.SQLFreeStmt(SqlUnitTemp.atsOdbcHstmt, SqlOdbcConst.ZC_SQL_DROP);
                            SqlUnitTemp.atsCursorPrepareState = SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE;
                        }
                    }

                    // atsDisconnectFlag prevents a second disconnect of a handle that was already
                    // released. It is set only after both native calls have succeeded or their
                    // failures were tolerated.
                    if (!SqlCnnTemp.atsDisconnectFlag)
                    {
                        wRet = Win32.SQLDisconnect(SqlCnnTemp.atsOdbcHdbc);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, SqlCnnTemp.atsOdbcHdbc, SQLControl.ZC_NULL_HANDLE);
                        }
                        if ((wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS) && (!fLocalRelease))
                        {
                            return -1;
                        }
                        // free connection
                        wRet = Win32.SQLFreeConnect(SqlCnnTemp.atsOdbcHdbc);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, SqlCnnTemp.atsOdbcHdbc, SQLControl.ZC_NULL_HANDLE);
                        }
                        if ((wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS) && (!fLocalRelease))
                        {
                            return -1;
                        }

                        SqlCnnTemp.atsDisconnectFlag = true;
                    }
                }
                finally
                {
                    if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                    {
                        DynamicLock.JMP1DSYC(zarcb.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_FREELOCK, ref SqlCnnTemp.atsDynamicLock);
                        DynamicLock.JMP1DSYC(zarcb.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_DESTROYLOCK, ref SqlCnnTemp.atsDynamicLock);
                    }
                    // These steps sit in finally, so they run for each dequeued connection even
                    // when a disconnect error returns -1: the connection is counted down and
                    // removed from atsSqlCnns either way.
                    zaSqlBaseInfo.atsCnnCount--;

                    // The comparison is by reference: the current connection is cleared only when
                    // this exact SqlCnn object is the one passed in as current.
                    if (System.Object.ReferenceEquals(SqlCnnTemp, zaCurrentCnn))
                    {
                        if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                        {
                            zaSqlBaseInfo.atsCurrenctCnn = null;
                            zaThdInf.atsCurrenctCnn = null;
                        }
                        else
                        {
                            zaSqlBaseInfo.atsCurrenctCnn = null;
                        }
                    }

                    if (SqlCnnTemp.atsCnnName == zaSqlBaseInfo.atsDefaultCnnName)
                    {
                        zaSqlBaseInfo.atsDefaultCnnName = null;
                    }

                    // release stored procedure cache
                    if (SqlCnnTemp.atsStoredProcedureCacheData != null)
                    {
                        SqlCnnTemp.atsStoredProcedureCacheData.Clear();
                        SqlCnnTemp.atsStoredProcedureCacheData = null;
                    }
                    if (SqlCnnTemp.atsStoredProcedureNameList != null)
                    {
                        SqlCnnTemp.atsStoredProcedureNameList.Clear();
                        SqlCnnTemp.atsStoredProcedureNameList = null;
                    }

                    zaSqlBaseInfo.atsSqlCnns.Remove(SqlCnnTemp.atsCnnName);
                }
            }
            return SqlConst.ZC_INT0;
        }

        /// <summary>
        /// Commit and rollback
        /// </summary>
        /// <param name="zarcb">Run control block</param>
        /// <param name="zaSqlBlock">SQL execution block</param>
        /// <param name="zaSqlBaseInfo">SQL control information</param>
        /// <param name="zaCurrentCnn">Current connection</param>
        /// <returns>Response code</returns>
        public int JMP9CMITRBK(RCB zarcb, ref SqlBlock zaSqlBlock, ref SqlBaseInfo zaSqlBaseInfo, SqlCnn zaCurrentCnn)
        {
            // Commits or rolls back the current connection, then brings the local cursor table
            // into line with what the driver does to cursors at transaction end.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;
            SqlThreadInfo zaThdInf = (SqlThreadInfo)zarcb.RCBWODBC;

            short wRet = SqlConst.ZC_SQL_RET_RC_SUCCESS;
            short wCompType;
            HandleRef hstmt = SQLControl.ZC_NULL_HANDLE;
            uint dwCmtMode = 0;

            if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
            {
                DynamicLock.JMP1DSYC(zarcb.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_ALLLOCK, ref zaCurrentCnn.atsDynamicLock);
            }
            try
            {
                // Statement code 31 means commit, and any other code means rollback. The cursor
                // behavior is looked up in the inner table under the true key, using 31 for commit
                // and 32 for rollback; it stays 0 when absent.
                if (zaSqlBlock.zsStatementCode == 31u)
                {
                    wCompType = SqlOdbcConst.ZC_SQL_COMMIT;
                    // get cursor behavior
                    if (zaCurrentCnn.atsTransactCursorBehavior.ContainsKey(true) && zaCurrentCnn.atsTransactCursorBehavior[true].ContainsKey(31))
                    {
                        dwCmtMode = zaCurrentCnn.atsTransactCursorBehavior[true][31];
                    }
                }
                else
                {
                    wCompType = SqlOdbcConst.ZC_SQL_ROLLBACK;
                    // get cursor behavior
                    if (zaCurrentCnn.atsTransactCursorBehavior.ContainsKey(true) && zaCurrentCnn.atsTransactCursorBehavior[true].ContainsKey(32))
                    {
                        dwCmtMode = zaCurrentCnn.atsTransactCursorBehavior[true][32];
                    }
                }

                // With a connection handle given, SQLTransact acts on that connection only. A
                // failure is reported, and the method still goes on to the cursor handling below.
                wRet = Win32.SQLTransact(zaDomInf.asOdbcHenv, zaCurrentCnn.atsOdbcHdbc, wCompType);
                if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zaCurrentCnn.atsOdbcHdbc, SQLControl.ZC_NULL_HANDLE);
                }

                // do nothing if cursor behavior non-available
                if (zaCurrentCnn.atsTransactCursorBehavior.ContainsKey(false))
                {
                    // By this point the result of SQLTransact has already been reported to the SQL
                    // block by yerrmsg.
                    return SqlConst.ZC_INT0;
                }
                if (zaCurrentCnn.atsTransactCursorBehavior.ContainsKey(true))
                {
                    // Under close-or-delete behavior the server has already closed or deleted the
                    // cursors, so the local state has to follow. Plain cursors (state 2) are
                    // dropped. Prepared cursors (state 3) go back to prepared (state 1) under close
                    // behavior, so they can be reopened without preparing again; under delete
                    // behavior the prepared statement is gone too, so they are dropped like plain
                    // cursors.
                    if (dwCmtMode == SqlOdbcConst.ZC_SQL_CB_CLOSE || dwCmtMode == SqlOdbcConst.ZC_SQL_CB_DELETE)
                    {
                        // Dropped cursors are collected first and removed from atsSqlUnits after
                        // the loop, because removing entries from a Hashtable while enumerating it
                        // would throw.
                        List<SqlUnit> CloseSqlUnit = new List<SqlUnit>();
                        // close cursor
                        foreach (SqlUnit sqlunit in zaCurrentCnn.atsSqlUnits.Values)
                        {
                            // The statement handle is taken from the unit itself, so errors and
                            // the later removals use the same key as atsSqlUnits. A dwCmtMode of 0
                            // never reaches this loop, and then no local cursor state changes.
                            hstmt = sqlunit.atsOdbcHstmt;
                            // Under either behavior, an opened direct cursor is dropped, marked
                            // closed, queued for removal and flagged with atsCursorTranClose. The
                            // flag lets a later CLOSE from the program succeed in JMP9CSRCLOS
                            // instead of reporting an error.
                            if (sqlunit.atsCursorPrepareState == 2u)
                            {
                                // opened cursor state
                                wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                {
                                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zaCurrentCnn.atsOdbcHdbc, hstmt);
                                    if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                    {
                                        return -1;
                                    }
                                }
                                sqlunit.atsCursorPrepareState = SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE;
                                CloseSqlUnit.Add(sqlunit);
                                sqlunit.atsCursorTranClose = true;
                            }
                            else if (sqlunit.atsCursorPrepareState == 3u)
                            {
                                // opened prepared cursor state
                                if (dwCmtMode == SqlOdbcConst.ZC_SQL_CB_CLOSE)
                                {
                                    // Close the cursor explicitly without deleting any pending results.
                                    wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_CLOSE);
                                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                    {
                                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zaCurrentCnn.atsOdbcHdbc, hstmt);
                                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                        {
                                            return -1;
                                        }
                                    }
                                    // Under close behavior, the prepared cursor goes back to state
                                    // 1 and stays registered, so JMP9DCSROPN can execute it again;
                                    // atsCursorTranClose lets JMP9CSRCLOS accept a CLOSE for it.
                                    sqlunit.atsCursorPrepareState = 1u;
                                    sqlunit.atsCursorTranClose = true;
                                }
                                else if (dwCmtMode == SqlOdbcConst.ZC_SQL_CB_DELETE)
                                {
                                    // Delete the cursor and all associated unprocessed results.
                                    wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                    {
                                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zaCurrentCnn.atsOdbcHdbc, hstmt);
                                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                        {
                                            return -1;
                                        }
                                    }
                                    sqlunit.atsCursorPrepareState = SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE;
                                    CloseSqlUnit.Add(sqlunit);
                                    sqlunit.atsCursorTranClose = true;
                                }
                                // Block fetch buffers of every state-3 unit are disposed here,
                                // whichever of the two behaviors applied.
                                if (!((SqlUnit)zaCurrentCnn.atsSqlUnits[hstmt]).atsBlockCursorFetch.csFirstFetchFlg)
                                {
                                    ((SqlUnit)zaCurrentCnn.atsSqlUnits[hstmt]).atsBlockCursorFetch.Dispose();
                                }
                            }
                        }
                        // close stmt
                        foreach (SqlUnit sqlunit in CloseSqlUnit)
                        {
                            // The enumeration is finished by this point, so each dropped unit can
                            // now be removed from atsSqlUnits by its handle.
                            hstmt = sqlunit.atsOdbcHstmt;
                            if (!((SqlUnit)zaCurrentCnn.atsSqlUnits[hstmt]).atsBlockCursorFetch.csFirstFetchFlg)
                            {
                                ((SqlUnit)zaCurrentCnn.atsSqlUnits[hstmt]).atsBlockCursorFetch.Dispose();
                            }
                            zaCurrentCnn.atsSqlUnits.Remove(hstmt);
                        }
                    }
                }
            }
            finally
            {
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    DynamicLock.JMP1DSYC(zarcb.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_FREELOCK, ref zaCurrentCnn.atsDynamicLock);
                }
            }
            // wRet holds the last ODBC result of the call; a negative value is returned as it is
            // rather than being mapped to -1.
            if (wRet < SqlConst.ZC_INT0)
            {
                return wRet;
            }
            return SqlConst.ZC_INT0;
        }

        /// <summary>
        /// clear SQL statement
        /// </summary>
        /// <param name="zaSqlBaseInfo">SQL control information</param>
        /// <param name="zaSqlUnit">SQL execution information</param>
        /// <param name="zaUnitKey">cursor index</param>
        public void JMP9STMTCLR(ref SqlBaseInfo zaSqlBaseInfo, ref SqlUnit zaSqlUnit, object zaUnitKey)
        {
            // Drops one statement and removes its unit from the connection found under zaUnitKey
            // in atsSqlCnns. No lock is taken and no ODBC result is checked. The drop comes first,
            // so the unit is closed even when the key names no connection.
            SqlCnn SqlCnnTemp;
            HandleRef hstmt = SQLControl.ZC_NULL_HANDLE;

            if (zaSqlUnit.atsCursorPrepareState != SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE)
            {
                Win32.SQLFreeStmt(zaSqlUnit.atsOdbcHstmt, SqlOdbcConst.ZC_SQL_DROP);
                zaSqlUnit.atsCursorPrepareState = SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE;
            }

            // A key with no registered connection yields null; the unit is then only dropped, not
            // unregistered.
            SqlCnnTemp = (SqlCnn)zaSqlBaseInfo.atsSqlCnns[zaUnitKey];
            if (SqlCnnTemp != null)
            {
                hstmt = zaSqlUnit.atsOdbcHstmt;
                // The lookup by handle allows for a unit that was already removed, in which case
                // there are no fetch buffers to dispose; Hashtable.Remove on a missing key does
                // nothing.
                if (SqlCnnTemp.atsSqlUnits[hstmt] != null)
                {
                    BlockCursorFetch blkcurfetch = ((SqlUnit)SqlCnnTemp.atsSqlUnits[hstmt]).atsBlockCursorFetch;
                    if (!blkcurfetch.csFirstFetchFlg)
                    {
                        blkcurfetch.Dispose();
                    }
                }
                SqlCnnTemp.atsSqlUnits.Remove(hstmt);
            }
        }

        /// <summary>
        /// release cobol variable
        /// </summary>
        /// <param name="zarcb">Run control block</param>
        public void JMP9GCFREE(RCB zarcb)
        {
            // Frees the GCHandles that pin the thread's buffers for input and output host
            // variables, indicators, the return value and its indicator. Each handle is freed only
            // when IsAllocated reports it is held. tsReturnVar is the buffer JMP9CALLPRO reads its
            // return value from.
            SqlThreadInfo zaThdInf = (SqlThreadInfo)zarcb.RCBWODBC;

            if (zaThdInf.tsInHostVar.IsAllocated)
            {
                zaThdInf.tsInHostVar.Free();
            }

            if (zaThdInf.tsOutHostVar.IsAllocated)
            {
                zaThdInf.tsOutHostVar.Free();
            }

            if (zaThdInf.tsIndicator.IsAllocated)
            {
                zaThdInf.tsIndicator.Free();
            }

            if (zaThdInf.tsReturnVar.IsAllocated)
            {
                zaThdInf.tsReturnVar.Free();
            }

            if (zaThdInf.tsRetInd.IsAllocated)
            {
                zaThdInf.tsRetInd.Free();
            }
        }

        /// <summary>
        /// run SQL statement(except select)
        /// </summary>
        /// <param name="zaRCBWODBC">Run control block</param>
        /// <param name="zaSqlBlock">SQL execution block</param>
        /// <param name="zacurrentcnn">Current connection</param>
        /// <returns>Response code</returns>
        public int JMP9PDNGSQL(RCB zaRCBWODBC, ref SqlBlock zaSqlBlock, SqlCnn zacurrentcnn)
        {
            // Runs one statement directly on a new statement handle that is dropped before every
            // return after allocation. The steps are: allocate, set default options, rewrite the
            // SQL text with ychgsql, bind parameters and execute. Then it either fetches result
            // columns into host variables or records the affected row count.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zaRCBWODBC.RCBWPCBA.PCBWODBC;
            SqlThreadInfo zaThdInf = (SqlThreadInfo)zaRCBWODBC.RCBWODBC;

            short wRet = SqlConst.ZC_SQL_RET_RC_SUCCESS;
            HandleRef hstmt = SQLControl.ZC_NULL_HANDLE;
            SqlUnit sqlunit = null;
            short colnum = 0;
            int rowcount = 0;

            if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
            {
                DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_ALLLOCK, ref zacurrentcnn.atsDynamicLock);
            }
            try
            {
                // The distributed transaction object wraps the whole operation; the two
                // transaction exceptions caught below are reported with ytxerrmsg or yerrmsg and
                // turned into -1.
                using (SqlOdbcDistributedTransaction sqlOdbcDistTrans = new SqlOdbcDistributedTransaction(zaRCBWODBC, zacurrentcnn))
                {
                    wRet = 0;
                    IntPtr hstmtTmp = System.IntPtr.Zero;
                    // The statement handle is allocated from the current connection, and its
                    // HandleRef uses the SqlCnn as wrapper. A warning result carries on; only a
                    // negative result ends the call.
                    wRet = Win32.SQLAllocStmt(zacurrentcnn.atsOdbcHdbc, out hstmtTmp);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return -1;
                        }
                    }
                    hstmt = new HandleRef(zacurrentcnn, hstmtTmp);

                    // set statement options
                    wRet = SqlOdbcOptions.ySetStmtOption(zaRCBWODBC, zacurrentcnn, ref hstmt, ref zaSqlBlock, SqlOdbcOptions.ZC_DEFAULT_OPTIONS);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        return wRet;
                    }

                    // Execution below reads the SQL text from tsSqlString after this rewrite.
                    SQLAssist.ychgsql(zaRCBWODBC, ref zaSqlBlock);

                    // Statement code 24 goes through ycnmchng, which returns in sqlunit a cursor
                    // unit taken from atsSqlUnits. For this code, parameters are not bound by
                    // ysetparm, and result columns are not fetched into host variables.
                    if (zaSqlBlock.zsStatementCode == 24u)
                    {
                        if (SQLAssist.ycnmchng(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsSqlUnits, zacurrentcnn.atsOdbcHdbc, out sqlunit) == -1)
                            return -1;
                    }

                    if (zaSqlBlock.zsStatementCode != 24u)
                    {
                        if (zaSqlBlock.zsHostVars != null)
                        {
                            if (SQLAssist.ysetparm(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsOdbcHdbc, hstmt, zacurrentcnn.atsSqlOpeOptions) < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                                {
                                    wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                }
                                return -1;
                            }
                        }
                    }

                    // A unit with csArraySize 10 sends execution to yCursorCurrentExec with the
                    // new handle. A unit with csArraySize 1, a null sqlunit, or any other
                    // statement code uses SQLExecDirectW on tsSqlString.
                    if (zaSqlBlock.zsStatementCode == 24u && sqlunit != null && sqlunit.atsBlockCursorFetch.csArraySize > SqlConst.ZC_INT1)
                    {
                        wRet = SQLCursor.yCursorCurrentExec(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn, sqlunit, hstmt, true);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                            {
                                Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                            }
                            return -1;
                        }
                    }
                    else
                    {
                        wRet = Win32.SQLExecDirectW(hstmt, zaThdInf.tsSqlString, zaThdInf.tsSqlString.Length);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                                {
                                    wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                }
                                return -1;
                            }
                            else if (wRet == SqlConst.ZC_SQL_NO_DATA_FOUND)
                            {
                                if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                                {
                                    wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                }
                                SQLComproc.ysetSqlerrd(rowcount, ref zaSqlBlock, (int)SqlConst.ZC_SQL_CODE_ERRINFO_3);
                                return -1;
                            }
                        }
                    }

                    // The result column count decides the next step: a statement that yields
                    // columns and has host variables fetches into them through ybindcol; any other
                    // statement has its affected row count recorded.
                    wRet = Win32.SQLNumResultCols(hstmt, out colnum);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                            {
                                wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                            }
                            return -1;
                        }
                    }

                    if (zaSqlBlock.zsStatementCode != 24u && zaSqlBlock.zsHostVars != null && colnum > SqlConst.ZC_INT0)
                    {
                        if (SQLAssist.ybindcol(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsOdbcHdbc, hstmt, zacurrentcnn.atsSqlOpeOptions) < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                            {
                                wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                            }
                            return -1;
                        }
                    }
                    else
                    {
                        // get the row numbers
                        wRet = 0;
                        IntPtr rcnt;
                        wRet = Win32.SQLRowCount(hstmt, out rcnt);
                        rowcount = (int)rcnt;
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                                {
                                    wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                }
                                return -1;
                            }
                        }
                        // The row count goes into the third error-info slot. A count of 0 also
                        // calls yerrmsg with a success code and no handles, so the zero-row case
                        // is reported to the SQL block there.
                        SQLComproc.ysetSqlerrd(rowcount, ref zaSqlBlock, (int)SqlConst.ZC_SQL_CODE_ERRINFO_3);
                        if (rowcount == 0)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, SqlConst.ZC_SQL_RET_RC_SUCCESS, SqlConst.ZC_INT0, false, SQLControl.ZC_NULL_HANDLE, SQLControl.ZC_NULL_HANDLE);
                        }
                    }

                    // release statement information
                    wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_INT0)
                        {
                            return -1;
                        }
                    }
                    return SqlConst.ZC_INT0;
                }
            }
            catch (SQLOdbcDistributedTransactionException exception)
            {
                // Transaction exceptions carry the ODBC return code, which is reported in the
                // 30E4H call-error format against the statement handle, if one was allocated.
                SQLAssist.ytxerrmsg(zaRCBWODBC, ref zaSqlBlock, exception.zsOdbcRetCode, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_30E4H, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                return -1;
            }
            catch (SQLOdbcGetDtcTransactionException exception)
            {
                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, exception, SqlConst.ZC_SQL_EXCEPTION_GETDTCTRANSACTIONS, false);
                return -1;
            }
            finally
            {
                // The lock is released in finally, so every return and every caught exception
                // above leaves the connection unlocked; the other statement methods follow the
                // same pattern.
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_FREELOCK, ref zacurrentcnn.atsDynamicLock);
                }
            }
        }

        /// <summary>
        /// Prepare sql
        /// </summary>
        /// <param name="zaRCBWODBC">Run control block</param>
        /// <param name="zaSqlBlock">SQL execution block</param>
        /// <param name="zacurrentcnn">Current connection</param>
        /// <returns>Response code</returns>
        public int JMP9PREPARE(RCB zaRCBWODBC, ref SqlBlock zaSqlBlock, SqlCnn zacurrentcnn)
        {
            // Prepares a statement, or a cursor's SELECT, and keeps the handle for later
            // JMP9EXECUTE or JMP9DCSROPN calls. The SqlUnit is stored in a Hashtable keyed by
            // connection name, attached to the block's prepare unit or to its cursor unit when
            // there is none. It is also stored in atsSqlUnits, keyed by statement handle.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zaRCBWODBC.RCBWPCBA.PCBWODBC;
            SqlThreadInfo zaThdInf = (SqlThreadInfo)zaRCBWODBC.RCBWODBC;

            Hashtable prpstmt;
            SqlUnit sqlunit;
            short wRet = SqlConst.ZC_SQL_RET_RC_SUCCESS;
            int i;
            HandleRef hstmt = SQLControl.ZC_NULL_HANDLE;
            int CursorType = 0;
            int OdbcCrsType = 0;
            SqlUnit SqlUnitTemp = null;

            if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
            {
                DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_ALLLOCK, ref zacurrentcnn.atsDynamicLock);
            }
            try
            {
                using (SqlOdbcDistributedTransaction sqlOdbcDistTrans = new SqlOdbcDistributedTransaction(zaRCBWODBC, zacurrentcnn))
                {
                    // A non-null zsPrepareUnit means a prepared statement. When it is null, the
                    // block describes a cursor: zsCursorUnit holds the table, and cursor type and
                    // cursor options are applied further down.
                    if (zaSqlBlock.zsPrepareUnit != null)
                    {
                        prpstmt = (Hashtable)zaSqlBlock.zsPrepareUnit.SqlLibraryInfo;
                    }
                    else
                    {
                        prpstmt = (Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;
                    }

                    if (prpstmt != null)
                    {
                        sqlunit = (SqlUnit)prpstmt[zacurrentcnn.atsCnnName];
                        if (sqlunit != null)
                        {
                            // Preparing again under the same connection name first drops a
                            // previous statement that is still live and unregisters its handle. It
                            // then removes the name from the table, which clears the key for the
                            // Add further down.
                            if (sqlunit.atsCursorPrepareState != SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE)
                            {
                                wRet = Win32.SQLFreeStmt(sqlunit.atsOdbcHstmt, SqlOdbcConst.ZC_SQL_DROP);
                                sqlunit.atsCursorPrepareState = SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE;
                                zacurrentcnn.atsSqlUnits.Remove(sqlunit.atsOdbcHstmt);
                            }
                            prpstmt.Remove(zacurrentcnn.atsCnnName);
                        }
                    }

                    wRet = 0;
                    IntPtr hstmtTmp2 = System.IntPtr.Zero;
                    wRet = Win32.SQLAllocStmt(zacurrentcnn.atsOdbcHdbc, out hstmtTmp2);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return -1;
                        }
                    }
                    hstmt = new HandleRef(zacurrentcnn, hstmtTmp2);

                    SQLAssist.ychgsql(zaRCBWODBC, ref zaSqlBlock);

                    if (zaSqlBlock.zsPrepareUnit == null)
                    {
                        // cursor type check
                        CursorType = SQLComproc.ychkCursorType(zaThdInf.tsSqlString);
                        // ychkCursorType classifies the SQL text. When the connection's option
                        // list has an entry for that type, cursor-specific options are set and
                        // report the ODBC cursor type; otherwise the generic cursor options apply
                        // and the type comes from the connection.
                        if (zacurrentcnn.atsStmOptionsList.Count != SqlConst.ZC_INT0 && zacurrentcnn.atsStmOptionsList.ContainsKey(CursorType))
                        {
                            wRet = SqlOdbcOptions.ySetCursorStmtOption(zaRCBWODBC, zacurrentcnn, CursorType, ref hstmt, ref zaSqlBlock, out OdbcCrsType);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                return wRet;
                            }
                        }
                        else
                        {
                            // set cursor statement options
                            wRet = SqlOdbcOptions.ySetStmtOption(zaRCBWODBC, zacurrentcnn, ref hstmt, ref zaSqlBlock, SqlOdbcOptions.ZC_CURSOR_OPTIONS);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                return wRet;
                            }
                            OdbcCrsType = SqlOdbcOptions.yGetOdbcCursorType(zacurrentcnn);
                        }
                    }

                    // set statement options
                    wRet = SqlOdbcOptions.ySetStmtOption(zaRCBWODBC, zacurrentcnn, ref hstmt, ref zaSqlBlock, SqlOdbcOptions.ZC_DEFAULT_OPTIONS);
                    if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        return wRet;
                    }

                    // ycnmchng returns in SqlUnitTemp the cursor unit the statement refers to, if
                    // any; a -1 ends the call.
                    if (SQLAssist.ycnmchng(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsSqlUnits, zacurrentcnn.atsOdbcHdbc, out SqlUnitTemp) == -1)
                    {
                        return -1;
                    }

                    // prepare
                    wRet = Win32.SQLPrepareW(hstmt, zaThdInf.tsSqlString, zaThdInf.tsSqlString.Length);
                    // A failed prepare drops the statement and returns -1; a warning result
                    // continues with the statement kept.
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_INT0)
                        {
                            wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                            return -1;
                        }
                    }

                    // The new unit starts in state 1, prepared but not open, with no cursor name;
                    // JMP9DCSROPN later moves it to state 3.
                    sqlunit = new SqlUnit(zacurrentcnn.atsOdbcHdbc, hstmt, null, 1u, false, null);
                    if (zaSqlBlock.zsPrepareUnit == null)
                    {
                        sqlunit.atsCursorType = CursorType;
                        // For cursors, the block array size comes from the cursor type and
                        // connection settings; a size above 1 sends fetches in JMP9CSREXEC through
                        // yblkfetch.
                        sqlunit.atsBlockCursorFetch.csArraySize = SqlOdbcOptions.yGetArraySize(sqlunit.atsCursorType, zacurrentcnn);
                        sqlunit.atsOdbcCursorType = OdbcCrsType;
                    }
                    // When the prepared statement refers to a block cursor,
                    // atsBlockFetchCursorUpdateFlg and atsCursorStmt tell JMP9EXECUTE to run it
                    // through yCursorCurrentExec against that cursor's unit. Example: a referenced
                    // cursor with array size 20 sets the flag, while one with size 1 only records
                    // its handle.
                    if (SqlUnitTemp != null)
                    {
                        if (SqlUnitTemp.atsBlockCursorFetch.csArraySize > SqlConst.ZC_INT1)
                        {
                            sqlunit.atsBlockFetchCursorUpdateFlg = true;
                        }
                        sqlunit.atsCursorStmt = SqlUnitTemp.atsOdbcHstmt;
                    }
                    if (zaSqlBlock.zsSystem != null)
                    {
                        // System entries of kinds 4 and 5 both set the program name, decoding the
                        // host variable bytes as UTF-8. They differ only in atsProgramDefine
                        // (false for 4, true for 5), and when both appear the later one wins. The
                        // loop runs i from 1 and indexes with i - 1.
                        for (i = SqlConst.ZC_INT1; i <= zaSqlBlock.zsSystem.Length; i++)
                        {
                            switch (zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlCommonInfoKind)
                            {
                                case 4:
                                    sqlunit.atsProgramName = Encoding.UTF8.GetString(zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Offset, zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Length);
                                    sqlunit.atsProgramDefine = false;
                                    break;
                                case 5:
                                    sqlunit.atsProgramName = Encoding.UTF8.GetString(zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Offset, zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Length);
                                    sqlunit.atsProgramDefine = true;
                                    break;
                            }
                        }
                    }
                    if (prpstmt == null)
                    {
                        prpstmt = new Hashtable();
                    }
                    // The removal above has cleared any earlier unit stored for this connection
                    // name before this Add.
                    prpstmt.Add(zacurrentcnn.atsCnnName, sqlunit);

                    if (zacurrentcnn.atsSqlUnits == null)
                        zacurrentcnn.atsSqlUnits = new Hashtable();

                    SQLAssist.ychkSqlUnit(zaRCBWODBC, hstmt, zacurrentcnn);
                    zacurrentcnn.atsSqlUnits.Add(hstmt, sqlunit);

                    // The table is written back to the block because a new Hashtable may have been
                    // created above for the first prepare.
                    if (zaSqlBlock.zsPrepareUnit != null)
                    {
                        zaSqlBlock.zsPrepareUnit.SqlLibraryInfo = prpstmt;
                    }
                    else
                    {
                        zaSqlBlock.zsCursorUnit.SqlLibraryInfo = prpstmt;
                    }
                    return SqlConst.ZC_INT0;
                }
            }
            catch (SQLOdbcDistributedTransactionException exception)
            {
                SQLAssist.ytxerrmsg(zaRCBWODBC, ref zaSqlBlock, exception.zsOdbcRetCode, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_30E4H, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                return -1;
            }
            catch (SQLOdbcGetDtcTransactionException exception)
            {
                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, exception, SqlConst.ZC_SQL_EXCEPTION_GETDTCTRANSACTIONS, false);
                return -1;
            }
            finally
            {
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_FREELOCK, ref zacurrentcnn.atsDynamicLock);
                }
            }

        }

        /// <summary>
        /// Execute process for preparation
        /// </summary>
        /// <param name="zaRCBWODBC">Run control block</param>
        /// <param name="zaSqlBlock">SQL execution block</param>
        /// <param name="zacurrentcnn">Current connection</param>
        /// <returns>Response code</returns>
        public int JMP9EXECUTE(RCB zaRCBWODBC, ref SqlBlock zaSqlBlock, SqlCnn zacurrentcnn)
        {
            // Executes a statement prepared by JMP9PREPARE on its kept handle. The handle is not
            // dropped here, only its cursor is closed after a fetch, so the statement can be
            // executed again.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zaRCBWODBC.RCBWPCBA.PCBWODBC;

            Hashtable sqlmap;
            SqlUnit sqlunit = null;
            HandleRef hstmt = SQLControl.ZC_NULL_HANDLE;
            HandleRef SqlUnitHstmt = SQLControl.ZC_NULL_HANDLE;
            short wRet;
            short colnum = 0;
            int rowcount = 0;

            if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
            {
                DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_ALLLOCK, ref zacurrentcnn.atsDynamicLock);
            }
            try
            {
                using (SqlOdbcDistributedTransaction sqlOdbcDistTrans = new SqlOdbcDistributedTransaction(zaRCBWODBC, zacurrentcnn))
                {
                    // get ODBC information
                    if (zaSqlBlock.zsPrepareUnit != null)
                    {
                        sqlmap = (Hashtable)zaSqlBlock.zsPrepareUnit.SqlLibraryInfo;
                    }
                    else
                    {
                        sqlmap = (Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;
                    }

                    if (sqlmap != null)
                    {
                        sqlunit = (SqlUnit)sqlmap[zacurrentcnn.atsCnnName];
                    }

                    // If the specified statement is unprepared
                    // and there are no prepared statements
                    // Whether statement is released.
                    if ((sqlmap == null) || (sqlunit == null) || ((sqlunit != null) && (sqlunit.atsCursorPrepareState == SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE)))
                    {
                        // A missing table, no unit for this connection, or a closed unit all
                        // report the same call error (15E4H) and return -1.
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, SqlConst.ZC_SQL_RET_RC_SUCCESS, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_15E4H, false, SQLControl.ZC_NULL_HANDLE, SQLControl.ZC_NULL_HANDLE);
                        return -1;
                    }
                    hstmt = sqlunit.atsOdbcHstmt;

                    // Correspondence of host variables
                    if (zaSqlBlock.zsHostVars != null)
                    {
                        // Parameters are bound again for each execution; a binding failure returns
                        // -1 and leaves the prepared statement in place.
                        if (SQLAssist.ysetparm(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsOdbcHdbc, hstmt, zacurrentcnn.atsSqlOpeOptions) < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return -1;
                        }
                    }

                    // The flag set in JMP9PREPARE selects the block cursor path: atsCursorStmt
                    // gives the cursor's handle, and that handle's unit is passed to
                    // yCursorCurrentExec together with this statement's handle.
                    if (((SqlUnit)zacurrentcnn.atsSqlUnits[hstmt]).atsBlockFetchCursorUpdateFlg)
                    {
                        // Blocking Fetch Cursor Update
                        SqlUnitHstmt = ((SqlUnit)zacurrentcnn.atsSqlUnits[hstmt]).atsCursorStmt;
                        wRet = SQLCursor.yCursorCurrentExec(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn, (SqlUnit)zacurrentcnn.atsSqlUnits[SqlUnitHstmt], hstmt, false);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        // execute prepared statement
                        wRet = Win32.SQLExecute(hstmt);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                return -1;
                            }
                        }
                    }

                    // Columns are counted only when host variables exist, since only then are
                    // there targets to fetch into; otherwise colnum stays 0 and the row-count path
                    // is taken.
                    if (zaSqlBlock.zsHostVars != null)
                    {
                        // Get the number of columns returned to the client executed
                        colnum = 0;
                        wRet = Win32.SQLNumResultCols(hstmt, out colnum);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                return -1;
                            }
                        }
                    }

                    if (zaSqlBlock.zsHostVars != null && colnum > SqlConst.ZC_INT0)
                    {
                        // Column number for receiving host variables binding
                        if (SQLAssist.ybindcol(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsOdbcHdbc, hstmt, zacurrentcnn.atsSqlOpeOptions) < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            // Closing the cursor, rather than dropping the statement, after
                            // fetching into host variables discards remaining rows but keeps the
                            // prepared statement for the next JMP9EXECUTE; the close also happens
                            // on the failure path.
                            wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_CLOSE);
                            return -1;
                        }
                        wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_CLOSE);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                            return -1;
                        }
                    }
                    else
                    {
                        wRet = 0;
                        IntPtr rcnt;
                        wRet = Win32.SQLRowCount(hstmt, out rcnt);
                        rowcount = (int)rcnt;
                        // The row count is stored only when SQLRowCount fully succeeds; a warning
                        // result is reported, and no count is stored in that case.
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                            if (wRet < SqlConst.ZC_INT0)
                            {
                                return -1;
                            }
                        }
                        else
                        {
                            SQLComproc.ysetSqlerrd(rowcount, ref zaSqlBlock, (int)SqlConst.ZC_SQL_CODE_ERRINFO_3);
                            if (rowcount == 0)
                            {
                                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, SQLControl.ZC_NULL_HANDLE, SQLControl.ZC_NULL_HANDLE);
                            }
                        }
                    }

                    return SqlConst.ZC_INT0;
                }
            }
            catch (SQLOdbcDistributedTransactionException exception)
            {
                SQLAssist.ytxerrmsg(zaRCBWODBC, ref zaSqlBlock, exception.zsOdbcRetCode, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_30E4H, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                return -1;
            }
            catch (SQLOdbcGetDtcTransactionException exception)
            {
                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, exception, SqlConst.ZC_SQL_EXCEPTION_GETDTCTRANSACTIONS, false);
                return -1;
            }
            finally
            {
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_FREELOCK, ref zacurrentcnn.atsDynamicLock);
                }
            }
        }

        /// <summary>
        /// cursor open 
        /// </summary>
        /// <param name="zaRCBWODBC">Run control block</param>
        /// <param name="zaSqlBlock">SQL execution block</param>
        /// <param name="zacurrentcnn">Current connection</param>
        /// <returns>Response code</returns>
        public int JMP9SCSROPN(RCB zaRCBWODBC, ref SqlBlock zaSqlBlock, SqlCnn zacurrentcnn)
        {
            // Opens a cursor declared directly on a SELECT. It allocates a new statement, sets
            // cursor options, binds parameters and runs SQLExecDirectW. It then registers an open
            // unit in state 2 under the connection name in the cursor unit's table and under the
            // handle in atsSqlUnits.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zaRCBWODBC.RCBWPCBA.PCBWODBC;
            SqlThreadInfo zaThdInf = (SqlThreadInfo)zaRCBWODBC.RCBWODBC;

            Hashtable curmap;
            SqlUnit SqlUnitTemp;

            short wRet = SqlConst.ZC_SQL_RET_RC_SUCCESS;
            int i;
            HandleRef hstmt = SQLControl.ZC_NULL_HANDLE;
            int CursorType = 0;
            int OdbcCrsType = 0;

            if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
            {
                DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_ALLLOCK, ref zacurrentcnn.atsDynamicLock);
            }
            try
            {
                using (SqlOdbcDistributedTransaction sqlOdbcDistTrans = new SqlOdbcDistributedTransaction(zaRCBWODBC, zacurrentcnn))
                {
                    // get ODBC information
                    curmap = (Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;

                    if (curmap != null)
                    {
                        // An existing unit for this connection is checked first: state 2 means the
                        // cursor is already open and reports 7D4H, and a closed unit is removed so
                        // the new one can be added. atsCursorTranClose is reset because the OPEN
                        // supersedes a close done by commit or rollback.
                        if (curmap.ContainsKey(zacurrentcnn.atsCnnName))
                        {
                            SqlUnitTemp = (SqlUnit)curmap[zacurrentcnn.atsCnnName];
                            if (SqlUnitTemp != null)
                                SqlUnitTemp.atsCursorTranClose = false;
                            if (SqlUnitTemp.atsCursorPrepareState == 2u)
                            {
                                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, SqlConst.ZC_SQL_RET_RC_SUCCESS, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_7D4H, false, SQLControl.ZC_NULL_HANDLE, SQLControl.ZC_NULL_HANDLE);
                                return -1;
                            }
                            else if (SqlUnitTemp.atsCursorPrepareState == SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE)
                            {
                                curmap.Remove(zacurrentcnn.atsCnnName);
                            }
                        }
                    }

                    wRet = 0;
                    IntPtr hstmtTmp = System.IntPtr.Zero;
                    wRet = Win32.SQLAllocStmt(zacurrentcnn.atsOdbcHdbc, out hstmtTmp);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return -1;
                        }
                    }
                    hstmt = new HandleRef(zacurrentcnn, hstmtTmp);

                    SQLAssist.ychgsql(zaRCBWODBC, ref zaSqlBlock);

                    // cursor type check
                    CursorType = SQLComproc.ychkCursorType(zaThdInf.tsSqlString);
                    // Same cursor-type option choice as in JMP9PREPARE: cursor-specific options
                    // when the option list has the type, generic cursor options otherwise.
                    if (zacurrentcnn.atsStmOptionsList.Count != SqlConst.ZC_INT0 && zacurrentcnn.atsStmOptionsList.ContainsKey(CursorType))
                    {
                        wRet = SqlOdbcOptions.ySetCursorStmtOption(zaRCBWODBC, zacurrentcnn, CursorType, ref hstmt, ref zaSqlBlock, out OdbcCrsType);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return wRet;
                        }
                    }
                    else
                    {
                        // set cursor statement options
                        wRet = SqlOdbcOptions.ySetStmtOption(zaRCBWODBC, zacurrentcnn, ref hstmt, ref zaSqlBlock, SqlOdbcOptions.ZC_CURSOR_OPTIONS);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return wRet;
                        }
                        OdbcCrsType = SqlOdbcOptions.yGetOdbcCursorType(zacurrentcnn);
                    }

                    // set statement options
                    wRet = SqlOdbcOptions.ySetStmtOption(zaRCBWODBC, zacurrentcnn, ref hstmt, ref zaSqlBlock, SqlOdbcOptions.ZC_DEFAULT_OPTIONS);
                    if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        return wRet;
                    }

                    // Correspondence of host variables
                    if (zaSqlBlock.zsHostVars != null)
                    {
                        if (SQLAssist.ysetparm(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsOdbcHdbc, hstmt, zacurrentcnn.atsSqlOpeOptions) < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            // On a binding or execution failure the new statement is dropped and
                            // nothing is registered, so the cursor stays unopened.
                            wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                            hstmt = SQLControl.ZC_NULL_HANDLE;
                            return -1;
                        }
                    }

                    // execute statement
                    wRet = Win32.SQLExecDirectW(hstmt, zaThdInf.tsSqlString, zaThdInf.tsSqlString.Length);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                            hstmt = SQLControl.ZC_NULL_HANDLE;
                            return -1;
                        }
                    }

                    // register cursor control table
                    SqlUnitTemp = new SqlUnit(zacurrentcnn.atsOdbcHdbc, hstmt, zaSqlBlock.zsCursorName.SqlStatementString, 2u, false, null);
                    SqlUnitTemp.atsCursorType = CursorType;
                    SqlUnitTemp.atsBlockCursorFetch.csArraySize = SqlOdbcOptions.yGetArraySize(SqlUnitTemp.atsCursorType, zacurrentcnn);
                    SqlUnitTemp.atsOdbcCursorType = OdbcCrsType;

                    if (zaSqlBlock.zsSystem != null)
                    {
                        for (i = SqlConst.ZC_INT1; i <= zaSqlBlock.zsSystem.Length; i++)
                        {
                            switch (zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlCommonInfoKind)
                            {
                                case 4:
                                    SqlUnitTemp.atsProgramName = Encoding.UTF8.GetString(zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Offset, zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Length);
                                    SqlUnitTemp.atsProgramDefine = false;
                                    break;
                                case 5:
                                    SqlUnitTemp.atsProgramName = Encoding.UTF8.GetString(zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Offset, zaSqlBlock.zsSystem[i - SqlConst.ZC_INT1].SqlHostVarCOBOL.Length);
                                    SqlUnitTemp.atsProgramDefine = true;
                                    break;
                            }
                        }
                    }
                    if (curmap == null)
                    {
                        curmap = new Hashtable();
                    }
                    curmap.Add(zacurrentcnn.atsCnnName, SqlUnitTemp);

                    if (zacurrentcnn.atsSqlUnits == null)
                        zacurrentcnn.atsSqlUnits = new Hashtable();

                    SQLAssist.ychkSqlUnit(zaRCBWODBC, hstmt, zacurrentcnn);
                    zacurrentcnn.atsSqlUnits.Add(hstmt, SqlUnitTemp);
                    // The table is written back to the cursor unit because it may have been
                    // created above.
                    zaSqlBlock.zsCursorUnit.SqlLibraryInfo = curmap;

                    return SqlConst.ZC_INT0;
                }
            }
            catch (SQLOdbcDistributedTransactionException exception)
            {
                SQLAssist.ytxerrmsg(zaRCBWODBC, ref zaSqlBlock, exception.zsOdbcRetCode, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_30E4H, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                return -1;
            }
            catch (SQLOdbcGetDtcTransactionException exception)
            {
                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, exception, SqlConst.ZC_SQL_EXCEPTION_GETDTCTRANSACTIONS, false);
                return -1;
            }
            finally
            {
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_FREELOCK, ref zacurrentcnn.atsDynamicLock);
                }
            }
        }

        /// <summary>
        /// prepared cursor open
        /// </summary>
        /// <param name="zaRCBWODBC">Run control block</param>
        /// <param name="zaSqlBlock">SQL execution block</param>
        /// <param name="zacurrentcnn">Current connection</param>
        /// <returns>Response code</returns>
        public int JMP9DCSROPN(RCB zaRCBWODBC, ref SqlBlock zaSqlBlock, SqlCnn zacurrentcnn)
        {
            // Opens a cursor on a statement prepared by JMP9PREPARE, executing the prepared handle
            // instead of allocating a new one.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zaRCBWODBC.RCBWPCBA.PCBWODBC;

            Hashtable curmap;
            SqlUnit SqlUnitTemp = null;

            short wRet = SqlConst.ZC_SQL_RET_RC_SUCCESS;
            HandleRef hstmt = SQLControl.ZC_NULL_HANDLE;
            if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
            {
                DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_ALLLOCK, ref zacurrentcnn.atsDynamicLock);
            }
            try
            {
                using (SqlOdbcDistributedTransaction sqlOdbcDistTrans = new SqlOdbcDistributedTransaction(zaRCBWODBC, zacurrentcnn))
                {
                    // get ODBC information
                    curmap = (Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;

                    if (curmap != null)
                    {
                        SqlUnitTemp = (SqlUnit)curmap[zacurrentcnn.atsCnnName];
                    }
                    if (SqlUnitTemp != null)
                        SqlUnitTemp.atsCursorTranClose = false;

                    // Only state 1 can be opened. A missing unit, or any state other than 1 and 3,
                    // reports 15E4H; state 3 reports 7D4H because the cursor is already open.
                    if ((curmap == null) || (SqlUnitTemp == null) || ((SqlUnitTemp != null) && (SqlUnitTemp.atsCursorPrepareState != 1u && SqlUnitTemp.atsCursorPrepareState != 3u)))
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, SqlConst.ZC_SQL_RET_RC_SUCCESS, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_15E4H, false, SQLControl.ZC_NULL_HANDLE, SQLControl.ZC_NULL_HANDLE);
                        return -1;
                    }
                    else if (SqlUnitTemp != null && SqlUnitTemp.atsCursorPrepareState == 3u)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, SqlConst.ZC_SQL_RET_RC_SUCCESS, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_7D4H, false, SQLControl.ZC_NULL_HANDLE, SQLControl.ZC_NULL_HANDLE);
                        return -1;
                    }
                    hstmt = SqlUnitTemp.atsOdbcHstmt;

                    if (zaSqlBlock.zsHostVars != null)
                    {
                        if (SQLAssist.ysetparm(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsOdbcHdbc, hstmt, zacurrentcnn.atsSqlOpeOptions) < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return -1;
                        }
                    }

                    wRet = Win32.SQLExecute(hstmt);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, true, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return -1;
                        }
                    }

                    // State 3 marks an opened prepared cursor. JMP9CSRCLOS returns it to 1, and
                    // JMP9CMITRBK either returns it to 1 or drops it, depending on the cursor
                    // behavior.
                    SqlUnitTemp.atsCursorPrepareState = 3u;
                    // The cursor name is taken from the block at open time, since the prepared
                    // unit was created without one.
                    SqlUnitTemp.atsCursorName = zaSqlBlock.zsCursorName.SqlStatementString;

                    return SqlConst.ZC_INT0;
                }
            }
            catch (SQLOdbcDistributedTransactionException exception)
            {
                SQLAssist.ytxerrmsg(zaRCBWODBC, ref zaSqlBlock, exception.zsOdbcRetCode, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_30E4H, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                return -1;
            }
            catch (SQLOdbcGetDtcTransactionException exception)
            {
                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, exception, SqlConst.ZC_SQL_EXCEPTION_GETDTCTRANSACTIONS, false);
                return -1;
            }
            finally
            {
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_FREELOCK, ref zacurrentcnn.atsDynamicLock);
                }
            }
        }

        /// <summary>
        /// cursor close
        /// </summary>
        /// <param name="zaRCBWODBC">Run control block</param>
        /// <param name="zaSqlBlock">SQL execution block</param>
        /// <param name="zacurrentcnn">Current connection</param>
        /// <returns>Response code</returns>
        public int JMP9CSRCLOS(RCB zaRCBWODBC, ref SqlBlock zaSqlBlock, SqlCnn zacurrentcnn)
        {
            // Closes a cursor: a direct cursor in state 2 is dropped and unregistered, while a
            // prepared cursor in state 3 is only closed and goes back to state 1.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zaRCBWODBC.RCBWPCBA.PCBWODBC;

            Hashtable curmap;
            SqlUnit SqlUnitTemp = null;

            short wRet = SqlConst.ZC_SQL_RET_RC_SUCCESS;
            HandleRef hstmt = SQLControl.ZC_NULL_HANDLE;
            if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
            {
                DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_ALLLOCK, ref zacurrentcnn.atsDynamicLock);
            }
            try
            {
                using (SqlOdbcDistributedTransaction sqlOdbcDistTrans = new SqlOdbcDistributedTransaction(zaRCBWODBC, zacurrentcnn))
                {
                    // get ODBC information
                    curmap = (Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;

                    if (curmap != null)
                    {
                        SqlUnitTemp = (SqlUnit)curmap[zacurrentcnn.atsCnnName];
                    }

                    // Get the cursor control table, return error and exit unless in open/prepared state
                    if ((curmap == null) || (SqlUnitTemp == null) || ((SqlUnitTemp != null) && ((SqlUnitTemp.atsCursorPrepareState == 1u && !SqlUnitTemp.atsCursorTranClose) || (SqlUnitTemp.atsCursorPrepareState == SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE && !SqlUnitTemp.atsCursorTranClose))))
                    {
                        // States 1 and closed report 1D4H unless atsCursorTranClose is set.
                        // Example: a direct cursor dropped by a commit under close behavior was
                        // removed from atsSqlUnits but is still in the name table, in the closed
                        // state with the flag set. A CLOSE for it therefore reaches the next
                        // check, which clears the flag and returns 0.
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, SqlConst.ZC_SQL_RET_RC_SUCCESS, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_1D4H, false, SQLControl.ZC_NULL_HANDLE, SQLControl.ZC_NULL_HANDLE);
                        return -1;
                    }
                    // Cursor Release
                    if (SqlUnitTemp != null && (SqlUnitTemp.atsCursorPrepareState != 2u && SqlUnitTemp.atsCursorPrepareState != 3u))
                    {
                        SqlUnitTemp.atsCursorTranClose = false;
                        return SqlConst.ZC_INT0;
                    }
                    if (SqlUnitTemp.atsCursorPrepareState == 2u)
                    {
                        hstmt = SqlUnitTemp.atsOdbcHstmt;
                        wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, true, zacurrentcnn.atsOdbcHdbc, hstmt);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                return -1;
                            }
                        }
                        // Block fetch buffers are disposed through the unit found by handle,
                        // before the unit is removed from both the name table and atsSqlUnits.
                        if (!((SqlUnit)zacurrentcnn.atsSqlUnits[hstmt]).atsBlockCursorFetch.csFirstFetchFlg)
                        {
                            ((SqlUnit)zacurrentcnn.atsSqlUnits[hstmt]).atsBlockCursorFetch.Dispose();
                        }
                        SqlUnitTemp.atsCursorPrepareState = SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE;
                        curmap.Remove(zacurrentcnn.atsCnnName);
                        zacurrentcnn.atsSqlUnits.Remove(hstmt);
                    }
                    else if (SqlUnitTemp.atsCursorPrepareState == 3u)
                    {
                        // Cursor close
                        hstmt = SqlUnitTemp.atsOdbcHstmt;
                        wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_CLOSE);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, true, zacurrentcnn.atsOdbcHdbc, hstmt);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                return -1;
                            }
                        }
                        if (!((SqlUnit)zacurrentcnn.atsSqlUnits[hstmt]).atsBlockCursorFetch.csFirstFetchFlg)
                        {
                            ((SqlUnit)zacurrentcnn.atsSqlUnits[hstmt]).atsBlockCursorFetch.Dispose();
                        }
                        // The prepared cursor stays registered in both tables with its handle,
                        // ready for another JMP9DCSROPN.
                        SqlUnitTemp.atsCursorPrepareState = 1u;
                    }
                }

                return SqlConst.ZC_INT0;
            }
            catch (SQLOdbcDistributedTransactionException exception)
            {
                SQLAssist.ytxerrmsg(zaRCBWODBC, ref zaSqlBlock, exception.zsOdbcRetCode, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_30E4H, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                return -1;
            }
            catch (SQLOdbcGetDtcTransactionException exception)
            {
                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, exception, SqlConst.ZC_SQL_EXCEPTION_GETDTCTRANSACTIONS, false);
                return -1;
            }
            finally
            {
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_FREELOCK, ref zacurrentcnn.atsDynamicLock);
                }
            }
        }

        /// <summary>
        /// cursor fetch and positioned update
        /// </summary>
        /// <param name="zaRCBWODBC">Run control block</param>
        /// <param name="zaSqlBlock">SQL execution block</param>
        /// <param name="zacurrentcnn">Current connection</param>
        /// <returns>Response code</returns>
        public int JMP9CSREXEC(RCB zaRCBWODBC, ref SqlBlock zaSqlBlock, SqlCnn zacurrentcnn)
        {
            // Handles FETCH and positioned update on an open cursor in state 2 or 3. Codes 13 and
            // 15 to 17 fetch into host variables on the cursor's own handle. Any other code runs a
            // separate statement whose WHERE CURRENT OF clause is rewritten to the cursor name the
            // driver reports.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zaRCBWODBC.RCBWPCBA.PCBWODBC;
            SqlThreadInfo zaThdInf = (SqlThreadInfo)zaRCBWODBC.RCBWODBC;

            Hashtable curmap;
            SqlUnit SqlUnitTemp = null;

            short wRet = SqlConst.ZC_SQL_RET_RC_SUCCESS;
            HandleRef hstmt = SQLControl.ZC_NULL_HANDLE;
            string StringTemp = null;
            // pszCursorName holds 80 bytes, while SQLGetCursorNameW is told 36 characters, which
            // fill 72 bytes.
            byte[] pszCursorName = new byte[80];
            short wBufLength = 36;
            short wOutLen;
            int fetchrow = 0;

            if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
            {
                DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_ALLLOCK, ref zacurrentcnn.atsDynamicLock);
            }
            try
            {
                using (SqlOdbcDistributedTransaction sqlOdbcDistTrans = new SqlOdbcDistributedTransaction(zaRCBWODBC, zacurrentcnn))
                {
                    // get ODBC information
                    curmap = (Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;
                    if (curmap != null)
                    {
                        SqlUnitTemp = (SqlUnit)curmap[zacurrentcnn.atsCnnName];
                    }

                    // Whether statement is released.
                    if ((curmap == null) || (SqlUnitTemp == null) || ((SqlUnitTemp != null) && (SqlUnitTemp.atsCursorPrepareState != 2u && SqlUnitTemp.atsCursorPrepareState != 3u)))
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, SqlConst.ZC_SQL_RET_RC_SUCCESS, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_1D4H, false, SQLControl.ZC_NULL_HANDLE, SQLControl.ZC_NULL_HANDLE);
                        return -1;
                    }
                    // Codes 15, 16 and 17 report 959H on a cursor with an array size above 1; code
                    // 13 on such a cursor goes to block fetch instead.
                    if (zaSqlBlock.zsStatementCode == 15u || zaSqlBlock.zsStatementCode == 16u || zaSqlBlock.zsStatementCode == 17u)
                    {
                        // In case the fetch by position with cursor block sizes > 1, the error!
                        if (SqlUnitTemp != null && SqlUnitTemp.atsBlockCursorFetch.csArraySize > SqlConst.ZC_INT1)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, SqlConst.ZC_SQL_RET_RC_SUCCESS, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_959H, false, SQLControl.ZC_NULL_HANDLE, SQLControl.ZC_NULL_HANDLE);
                            return -1;
                        }
                    }
                    // fetch and fetch by position case
                    if (zaSqlBlock.zsStatementCode == 13u || zaSqlBlock.zsStatementCode == 15u || zaSqlBlock.zsStatementCode == 16u || zaSqlBlock.zsStatementCode == 17u)
                    {
                        // Fetching uses the cursor's own handle; with no host variables nothing is
                        // fetched, and 0 is returned.
                        hstmt = SqlUnitTemp.atsOdbcHstmt;
                        // Column number for receiving host variables binding if host variables specified
                        if (zaSqlBlock.zsHostVars != null)
                        {
                            // fetchrow receives the fetch or bind result, and only a negative
                            // value matters here. This branch returns 0 before the row-count code
                            // below, which serves only the update branch.
                            if ((SqlUnitTemp != null) && (SqlUnitTemp.atsBlockCursorFetch.csArraySize > SqlConst.ZC_INT1))
                            {
                                fetchrow = SQLCursor.yblkfetch(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsOdbcHdbc, hstmt, zacurrentcnn.atsSqlOpeOptions, SqlUnitTemp);
                            }
                            else
                            {
                                fetchrow = SQLAssist.ybindcol(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsOdbcHdbc, hstmt, zacurrentcnn.atsSqlOpeOptions);
                            }
                            if (fetchrow < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                return -1;
                            }
                        }
                        return SqlConst.ZC_INT0;
                    }
                    else
                    {
                        // update case of current position (not allowed on a forward-only block cursor)
                        if (SqlUnitTemp != null && SqlUnitTemp.atsBlockCursorFetch != null && SqlUnitTemp.atsOdbcCursorType == 0 && SqlUnitTemp.atsBlockCursorFetch.csArraySize > SqlConst.ZC_INT1)
                        {
                            // A forward-only cursor (atsOdbcCursorType 0) with an array size above
                            // 1 is refused here with a fixed error code, before any new statement
                            // handle is allocated.
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, SqlConst.ZC_SQL_RET_RC_SUCCESS, -999999000, true, zacurrentcnn.atsOdbcHdbc, hstmt);
                            return -1;
                        }
                        else
                        {
                            hstmt = SqlUnitTemp.atsOdbcHstmt;

                            // gets cursor name defined in the DB
                            GCHandle pinnedpszCursorName = GCHandle.Alloc(pszCursorName, GCHandleType.Pinned);
                            // The name is read from the cursor's handle, and the SQL text is later
                            // rewritten to use whatever name the driver reports for it.
                            wRet = Win32.SQLGetCursorNameW(hstmt, pszCursorName, wBufLength, out wOutLen);
                            if (pinnedpszCursorName.IsAllocated)
                            {
                                pinnedpszCursorName.Free();
                            }
                            if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, true, zacurrentcnn.atsOdbcHdbc, hstmt);
                                if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                {
                                    return -1;
                                }
                            }

                            IntPtr hstmtTmp2 = System.IntPtr.Zero;
                            // The update runs on a second statement handle, since the cursor's own
                            // handle is still holding the open result set that the positioned
                            // update refers to.
                            wRet = Win32.SQLAllocStmt(zacurrentcnn.atsOdbcHdbc, out hstmtTmp2);
                            if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, true, zacurrentcnn.atsOdbcHdbc, hstmt);
                                if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                {
                                    return -1;
                                }
                            }
                            hstmt = new HandleRef(zacurrentcnn, hstmtTmp2);

                            // set statement options
                            wRet = SqlOdbcOptions.ySetStmtOption(zaRCBWODBC, zacurrentcnn, ref hstmt, ref zaSqlBlock, SqlOdbcOptions.ZC_DEFAULT_OPTIONS);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                return -1;
                            }

                            // Correspondence of host variables
                            if (zaSqlBlock.zsHostVars != null)
                            {
                                if (SQLAssist.ysetparm(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsOdbcHdbc, hstmt, zacurrentcnn.atsSqlOpeOptions) < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                {
                                    if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                                    {
                                        Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                    }
                                    return -1;
                                }
                            }
                            SQLAssist.ychgsql(zaRCBWODBC, ref zaSqlBlock);

                            // Currently acquired cursor name from the database
                            StringTemp = System.Text.Encoding.Unicode.GetString(pszCursorName, SqlConst.ZC_INT0, wOutLen * SqlConst.ZC_SIZE_SHORT);

                            // change cursor name in the SQL addition UPDATE WHERE CURRENT OF
                            Regex updateRegex = new Regex("WHERE\\s+CURRENT\\s+OF\\s*", RegexOptions.IgnoreCase);
                            if (updateRegex.IsMatch(zaThdInf.tsSqlString))
                            {
                                string srtmp = null;
                                String srtmp2 = null;
                                int spos = 0;
                                // The search uses an upper-case copy so that ' of ' in any letter
                                // case is found, while the text that is kept comes from the
                                // original string. Example: in 'UPDATE T SET A = ? WHERE CURRENT
                                // OF C1', the last ' OF ' starts at 32, so spos is 36, 'C1' is
                                // removed and the driver's cursor name is inserted at 36.
                                srtmp = zaThdInf.tsSqlString.ToUpper();
                                spos = srtmp.LastIndexOf(" OF ");
                                spos += 4;    // offset because of the number of characters of " OF ": 4
                                srtmp2 = zaThdInf.tsSqlString.Remove(spos, srtmp.Length - spos);
                                zaThdInf.tsSqlString = srtmp2.Insert(spos, StringTemp);
                            }

                            // Block cursors with an array size above 1 run the update through
                            // yCursorCurrentExec with the new handle; others run SQLExecDirectW on
                            // the rewritten text.
                            if (SqlUnitTemp != null && SqlUnitTemp.atsBlockCursorFetch.csArraySize > SqlConst.ZC_INT1)
                            {
                                wRet = SQLCursor.yCursorCurrentExec(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn, SqlUnitTemp, hstmt, true);
                                if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                {
                                    if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                                    {
                                        Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                    }
                                    return -1;
                                }
                            }
                            else
                            {
                                wRet = Win32.SQLExecDirectW(hstmt, zaThdInf.tsSqlString, zaThdInf.tsSqlString.Length);
                                if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                {
                                    SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, true, zacurrentcnn.atsOdbcHdbc, hstmt);
                                    if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                                    {
                                        if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                                        {
                                            Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                        }
                                        return -1;
                                    }
                                    else if (wRet == SqlConst.ZC_SQL_NO_DATA_FOUND)
                                    {
                                        if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                                        {
                                            wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                        }
                                        SQLComproc.ysetSqlerrd(fetchrow, ref zaSqlBlock, (int)SqlConst.ZC_SQL_CODE_ERRINFO_3);
                                        return -1;
                                    }
                                }
                            }
                        }
                    }

                    wRet = 0;
                    IntPtr rcnt;
                    // The number of rows the positioned statement changed goes into the third
                    // error-info slot, and a count of 0 also calls yerrmsg with no handles.
                    wRet = Win32.SQLRowCount(hstmt, out rcnt);
                    fetchrow = (int)rcnt;
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, true, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_INT0)
                        {
                            if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                            {
                                Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                            }
                            return -1;
                        }
                    }
                    else
                    {
                        SQLComproc.ysetSqlerrd(fetchrow, ref zaSqlBlock, (int)SqlConst.ZC_SQL_CODE_ERRINFO_3);
                        if (fetchrow == 0)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, true, SQLControl.ZC_NULL_HANDLE, SQLControl.ZC_NULL_HANDLE);
                        }
                    }
                    // Only the temporary update statement is dropped; the cursor's own handle
                    // stays open for further fetches.
                    wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, true, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return -1;
                        }
                    }
                    hstmt = SQLControl.ZC_NULL_HANDLE;
                    return SqlConst.ZC_INT0;
                } //sqlOdbcDistTrans
            }
            catch (SQLOdbcDistributedTransactionException exception)
            {
                SQLAssist.ytxerrmsg(zaRCBWODBC, ref zaSqlBlock, exception.zsOdbcRetCode, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_30E4H, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                return -1;
            }
            catch (SQLOdbcGetDtcTransactionException exception)
            {
                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, exception, SqlConst.ZC_SQL_EXCEPTION_GETDTCTRANSACTIONS, false);
                return -1;
            }
            finally
            {
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_FREELOCK, ref zacurrentcnn.atsDynamicLock);
                }
            }
        }

        /// <summary>
        /// run stored procedures
        /// </summary>
        /// <param name="zaRCBWODBC">Run control block</param>
        /// <param name="zaSqlBlock">SQL execution block</param>
        /// <param name="zacurrentcnn">Current connection</param>
        /// <returns>Response code</returns>
        public int JMP9CALLPRO(RCB zaRCBWODBC, ref SqlBlock zaSqlBlock, SqlCnn zacurrentcnn)
        {
            // Calls a stored procedure in two phases. Unless its parameter layout is cached,
            // SQLProcedureColumnsW is read on a temporary statement to build paraminfo, with one
            // SqlProcParam per input, output, in-out or return parameter. A new statement then
            // binds the parameters, executes the CALL text, copies output values back, and records
            // the return value and row count.
            SqlAppDomainInfo zaDomInf = (SqlAppDomainInfo)zaRCBWODBC.RCBWPCBA.PCBWODBC;
            SqlThreadInfo zaThdInf = (SqlThreadInfo)zaRCBWODBC.RCBWODBC;

            short wRet = SqlConst.ZC_SQL_RET_RC_SUCCESS;
            HandleRef hstmt = SQLControl.ZC_NULL_HANDLE;
            string szMessage;

            string[] spname = null;
            string c01 = null;
            short c01len = 0;
            string c02 = null;
            short c02len = 0;
            string c03 = null;
            short c03len = 0;

            IntPtr wColumnNameChar = System.IntPtr.Zero;
            short wColumnNameLen;
            int wDisplayColumnLen = 2;
            IntPtr wTypeChar = System.IntPtr.Zero;
            byte[] typeValue = new byte[2];
            int rowcount = 0;

            ArrayList paraminfo = new ArrayList();
            SqlProcParam parameter;

            bool fReturnFlag = false;
            ushort wParamCount = 0;

            uint dwCacheSize = 0;
            bool defineFlg = true;

            byte[] returnValue = new byte[4];

            String StoreName = zaSqlBlock.zsStoredProcedureName.SqlStatementString;

            if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
            {
                DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_ALLLOCK, ref zacurrentcnn.atsDynamicLock);
            }
            try
            {
                using (SqlOdbcDistributedTransaction sqlOdbcDistTrans = new SqlOdbcDistributedTransaction(zaRCBWODBC, zacurrentcnn))
                {
                    // Option 19 in atsSqlOpeOptions is the cache size; 0 or a missing entry
                    // disables the cache, and the layout is then read from the catalog on every
                    // call.
                    zacurrentcnn.atsSqlOpeOptions.TryGetValue(19u, out dwCacheSize);
                    if (dwCacheSize > SqlConst.ZC_INT0)
                    {
                        if ((zacurrentcnn.atsStoredProcedureCacheData != null) && (zacurrentcnn.atsStoredProcedureNameList != null))
                        {
                            string spname_key = StoreName;

                            // The cache keeps names most-recently-used first. A hit moves the name
                            // to index 0 and reuses its parameter list and return flag, skipping
                            // the catalog query; a miss while the list holds dwCacheSize names
                            // evicts the last one. Example with size 2 and list [B, A]: calling A
                            // gives [A, B]; calling C then evicts B, and C is inserted in front,
                            // giving [C, A].
                            if (zacurrentcnn.atsStoredProcedureNameList.Contains(spname_key))
                            {
                                defineFlg = false;

                                // change the order in the cache list
                                if (zacurrentcnn.atsStoredProcedureNameList.IndexOf(spname_key) != 0)
                                {
                                    zacurrentcnn.atsStoredProcedureNameList.Remove(spname_key);
                                    zacurrentcnn.atsStoredProcedureNameList.Insert(0, spname_key);
                                }
                                SqlStoredProcedureCacheData value = zacurrentcnn.atsStoredProcedureCacheData[spname_key];
                                paraminfo = value.zsParameterListInfo;
                                fReturnFlag = value.zsRetVar;
                            }
                            else if (zacurrentcnn.atsStoredProcedureNameList.Count == dwCacheSize)
                            {
                                string str = zacurrentcnn.atsStoredProcedureNameList[zacurrentcnn.atsStoredProcedureNameList.Count - SqlConst.ZC_INT1];
                                zacurrentcnn.atsStoredProcedureNameList.RemoveAt(zacurrentcnn.atsStoredProcedureNameList.Count - SqlConst.ZC_INT1);
                                zacurrentcnn.atsStoredProcedureCacheData.Remove(str);
                            }
                        }
                        else
                        {
                            // The first call with caching on creates both structures with the
                            // configured capacity; this call's entry is added after its catalog
                            // query.
                            zacurrentcnn.atsStoredProcedureCacheData = new Dictionary<string, SqlStoredProcedureCacheData>((int)dwCacheSize);
                            zacurrentcnn.atsStoredProcedureNameList = new List<string>((int)dwCacheSize);
                        }
                    }

                    wRet = 0;
                    IntPtr hstmtTemp = System.IntPtr.Zero;

                    if (defineFlg == true)
                    {
                        wRet = Win32.SQLAllocStmt(zacurrentcnn.atsOdbcHdbc, out hstmtTemp);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                            if (wRet < SqlConst.ZC_INT0)
                            {
                                return -1;
                            }
                        }
                        hstmt = new HandleRef(zacurrentcnn, hstmtTemp);

                        // The procedure name is split on dots into catalog, schema and procedure.
                        // 'PROC1' passes only the procedure, 'DBO.PROC1' the schema and procedure,
                        // and 'DB1.DBO.PROC1' all three; a null part with length 0 leaves that
                        // part unrestricted.
                        spname = zaSqlBlock.zsStoredProcedureName.SqlStatementString.Split(new Char[] { '.' });
                        switch (spname.Length)
                        {
                            case 1:
                                c01 = null;
                                c01len = SqlConst.ZC_INT0;
                                c02 = null;
                                c02len = SqlConst.ZC_INT0;
                                c03 = spname[0];
                                c03len = (short)spname[0].Length;
                                break;
                            case 2:
                                c01 = null;
                                c01len = SqlConst.ZC_INT0;
                                c02 = spname[0];
                                c02len = (short)spname[0].Length;
                                c03 = spname[1];
                                c03len = (short)spname[1].Length;
                                break;
                            case 3:
                                c01 = spname[0];
                                c01len = (short)spname[0].Length;
                                c02 = spname[1];
                                c02len = (short)spname[1].Length;
                                c03 = spname[2];
                                c03len = (short)spname[2].Length;
                                break;
                        }

                        // A null column pattern with length 0 asks for every column of the
                        // procedure, one result row per parameter or result-set column.
                        wRet = Win32.SQLProcedureColumnsW(hstmt, c01, c01len, c02, c02len, c03, c03len, null, SqlConst.ZC_INT0);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                                {
                                    wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                }
                                return -1;
                            }
                        }

                        try
                        {
                            // Two unmanaged blocks receive each fetched row: 2 bytes for the value
                            // and a pointer-sized block for its length or null indicator. An
                            // allocation failure abends with message 370.
                            wColumnNameChar = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(wDisplayColumnLen);
                        }
                        catch (System.Exception e)
                        {
                            szMessage = COBOLMessage.JMP1MESS(zaRCBWODBC.RCBWPCBA, 370, SqlConst.ZC_INT0, e, e.Message);
                            Abend.JMP1ABND(zaRCBWODBC.RCBWPCBA, 370, szMessage);
                        }

                        try
                        {
                            wTypeChar = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.IntPtr.Size);
                        }
                        catch (System.Exception e)
                        {
                            szMessage = COBOLMessage.JMP1MESS(zaRCBWODBC.RCBWPCBA, 370, 0, e, e.Message);
                            Abend.JMP1ABND(zaRCBWODBC.RCBWPCBA, 370, szMessage);
                        }

                        // Map the column type column to a short output buffer
                        wRet = Win32.SQLBindCol(hstmt, 5, 5, wColumnNameChar, (System.IntPtr)wDisplayColumnLen, wTypeChar);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                                {
                                    wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                                }
                                return -1;
                            }
                        }

                        // Rows are fetched until SQL_NO_DATA; a negative fetch result frees both
                        // buffers and returns that code itself rather than -1.
                        while ((true))
                        {
                            // fetch
                            wRet = Win32.SQLFetch(hstmt);
                            if (wRet == SqlConst.ZC_SQL_NO_DATA_FOUND)
                            {
                                break;
                            }
                            if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                                if (wRet < SqlConst.ZC_INT0)
                                {
                                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(wColumnNameChar);
                                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(wTypeChar);
                                    wColumnNameChar = System.IntPtr.Zero;
                                    wTypeChar = System.IntPtr.Zero;
                                    return wRet;
                                }
                            }

                            // The two bytes are copied back from unmanaged memory and read as a
                            // 16-bit integer giving the row's column type.
                            System.Runtime.InteropServices.Marshal.Copy(wColumnNameChar, typeValue, SqlConst.ZC_INT0, wDisplayColumnLen);
                            wColumnNameLen = Convert.ToInt16(System.BitConverter.ToInt16(typeValue, SqlConst.ZC_INT0));

                            // Input, output and in-out rows each add one parameter in catalog
                            // order; result-set columns and other kinds are skipped.
                            if ((wColumnNameLen == SqlOdbcConst.ZC_SQL_DESC_PARAMETER_INPUTPARAMETER) || (wColumnNameLen == SqlOdbcConst.ZC_SQL_DESC_PARAMETER_OUTPUTPARAMETER) || (wColumnNameLen == SqlOdbcConst.ZC_SQL_DESC_PARAMETER_INPUT_OUTPUTPARAMETER))
                            {
                                wParamCount++;
                                parameter = new SqlProcParam(wColumnNameLen, false);
                                paraminfo.Add(parameter);
                            }
                            else if (wColumnNameLen == SqlOdbcConst.ZC_SQL_DESC_PARAMETER_RETURNPARAMETER)
                            {
                                // A return-value row is accepted only before any other parameter;
                                // one that appears after a parameter stops the scan, keeping the
                                // parameters read so far. Example: rows return, input, output give
                                // three entries with fReturnFlag true.
                                if (SqlConst.ZC_INT0 < wParamCount)
                                {
                                    break;
                                }
                                wParamCount++;
                                parameter = new SqlProcParam(wColumnNameLen, true);
                                paraminfo.Add(parameter);
                                fReturnFlag = true;
                            }
                        }
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(wColumnNameChar);
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(wTypeChar);
                        wColumnNameChar = System.IntPtr.Zero;
                        wTypeChar = System.IntPtr.Zero;

                        wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                        if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                            if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                            {
                                return -1;
                            }
                        }
                        // Only a layout read from the catalog is stored, under the procedure name
                        // as written and at the front of the most-recently-used list.
                        if (dwCacheSize > 0)
                        {
                            SqlStoredProcedureCacheData value = new SqlStoredProcedureCacheData(paraminfo, fReturnFlag);
                            zacurrentcnn.atsStoredProcedureCacheData.Add(zaSqlBlock.zsStoredProcedureName.SqlStatementString, value);
                            zacurrentcnn.atsStoredProcedureNameList.Insert(0, zaSqlBlock.zsStoredProcedureName.SqlStatementString);
                        }
                    }

                    // A fresh statement handle runs the call itself, separate from the
                    // catalog-query handle dropped above.
                    hstmtTemp = System.IntPtr.Zero;
                    wRet = Win32.SQLAllocStmt(zacurrentcnn.atsOdbcHdbc, out hstmtTemp);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return -1;
                        }
                    }
                    hstmt = new HandleRef(zacurrentcnn, hstmtTemp);

                    // set statement options
                    wRet = SqlOdbcOptions.ySetStmtOption(zaRCBWODBC, zacurrentcnn, ref hstmt, ref zaSqlBlock, SqlOdbcOptions.ZC_DEFAULT_OPTIONS);
                    if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        return -1;
                    }

                    SQLAssist.ychgsql(zaRCBWODBC, ref zaSqlBlock);

                    // The return value is running procedures to take
                    // Check for the existence of the braces(Added if not part of the definition)
                    if (fReturnFlag == true )
                    {
                        // When the procedure returns a value and the CALL text matches the
                        // stored-procedure pattern, a return marker is inserted after the brace:
                        // '{call P1(?)}' becomes '{? = call P1(?)}', giving the return value a
                        // parameter marker to bind to.
                        if (SqlConst.ZC_REGEX_STOREDPROCEDURE_STATEMENT.Match(zaThdInf.tsSqlString).Success)
                        {
                            zaThdInf.tsSqlString = zaThdInf.tsSqlString.Replace("{", "{? = ");
                        }
                    }

                    // Correspondence of host variables
                    if (zaSqlBlock.zsHostVars != null || fReturnFlag == true )
                    {
                        // Binding also runs with no host variables when a return value is
                        // expected, because that value still needs a target.
                        if (SQLAssist.ybindprm(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsOdbcHdbc, hstmt, paraminfo, zacurrentcnn.atsSqlOpeOptions, fReturnFlag) < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                            {
                                wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                            }
                            return -1;
                        }
                    }
                    wRet = Win32.SQLExecDirectW(hstmt, zaThdInf.tsSqlString, zaThdInf.tsSqlString.Length);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                            {
                                wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                            }
                            return -1;
                        }
                        else if (wRet == SqlConst.ZC_SQL_NO_DATA_FOUND)
                        {
                            if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                            {
                                wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                            }
                            SQLComproc.ysetSqlerrd(rowcount, ref zaSqlBlock, (int)SqlConst.ZC_SQL_CODE_ERRINFO_3);
                            return -1;
                        }
                    }

                    // Correspondence of host variables (out and inout)
                    if ((zaSqlBlock.zsHostVars != null) && (SQLAssist.yrsltprm(zaRCBWODBC, ref zaSqlBlock, zacurrentcnn.atsOdbcHdbc, hstmt, ref paraminfo, zacurrentcnn.atsSqlOpeOptions, fReturnFlag) < SqlConst.ZC_SQL_RET_RC_SUCCESS))
                    {
                        if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                        {
                            wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                        }
                        return -1;
                    }

                    if (fReturnFlag == true)
                    {
                        // Correspondence of host variables (variable to receive return value)
                        ByteBlock.Copy(returnValue, SqlConst.ZC_INT0, (byte[])zaThdInf.tsReturnVar.Target, SqlConst.ZC_INT0, 4);
                        SQLComproc.ysetSqlerrd(BitConverter.ToInt32(returnValue, SqlConst.ZC_INT0), ref zaSqlBlock, (int)SqlConst.ZC_SQL_CODE_ERRINFO_1);
                    }

                    // Reflects the number of generation process
                    wRet = 0;
                    IntPtr rcnt;
                    // The row count is stored even after a warning from SQLRowCount; only a
                    // negative result returns -1.
                    wRet = Win32.SQLRowCount(hstmt, out rcnt);
                    rowcount = (int)rcnt;
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            if (hstmt.Handle != SQLControl.ZC_NULL_PTR)
                            {
                                wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                            }
                            return -1;
                        }
                    }
                    SQLComproc.ysetSqlerrd(rowcount, ref zaSqlBlock, (int)SqlConst.ZC_SQL_CODE_ERRINFO_3);

                    wRet = Win32.SQLFreeStmt(hstmt, SqlOdbcConst.ZC_SQL_DROP);
                    if (wRet != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, wRet, SqlConst.ZC_INT0, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                        if (wRet < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                        {
                            return -1;
                        }
                    }

                    return SqlConst.ZC_INT0;
                } //using sqlOdbcDistTrans
            }
            catch (SQLOdbcDistributedTransactionException exception)
            {
                // Both catch blocks free the catalog buffers when the exception arrived while they
                // were held; the normal path zeroes the pointers after freeing them, so they are
                // not freed twice.
                SQLAssist.ytxerrmsg(zaRCBWODBC, ref zaSqlBlock, exception.zsOdbcRetCode, SqlErrorMessageFormatInformation.ZC_SQL_CALLERR_NEGATIVE_30E4H, false, zacurrentcnn.atsOdbcHdbc, hstmt);
                if (wColumnNameChar != System.IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(wColumnNameChar);
                }
                if (wTypeChar != System.IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(wTypeChar);
                }
                return -1;
            }
            catch (SQLOdbcGetDtcTransactionException exception)
            {
                SQLAssist.yerrmsg(zaRCBWODBC, ref zaSqlBlock, exception, SqlConst.ZC_SQL_EXCEPTION_GETDTCTRANSACTIONS, false);
                if (wColumnNameChar != System.IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(wColumnNameChar);
                }
                if (wTypeChar != System.IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(wTypeChar);
                }
                return -1;
            }
            finally
            {
                if (zaDomInf.asCnnScope == SqlConst.ZC_APPDOMENSCP)
                {
                    DynamicLock.JMP1DSYC(zaRCBWODBC.RCBWPCBA, SqlConst.ZC_SQL_DYNAMIC_FREELOCK, ref zacurrentcnn.atsDynamicLock);
                }
            }
        }


    }
}
