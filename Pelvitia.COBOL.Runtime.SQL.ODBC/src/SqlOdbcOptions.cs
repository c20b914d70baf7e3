using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ODBC
{
    /// <summary>
    /// Connection and statement options of the ODBC driver. A server's entries (of the server
    /// list, or of the @ODBC_Inf file) give the commit mode, the isolation level and the statement
    /// options of the connection; @SQL_ODBC_CURSOR_DEFAULT, @SQL_ODBC_CURSOR_UPDATE and
    /// @SQL_ODBC_CURSOR_READONLY name the sqlOptionInf option set of each kind of cursor
    /// (SQLComproc.ychkCursorType: 1 plain, 2 FOR UPDATE, 3 FOR READ ONLY).
    /// </summary>
    internal static class SqlOdbcOptions
    {
        /// <summary>Statement options set on every statement.</summary>
        internal static readonly ushort[] ZC_DEFAULT_OPTIONS = { SqlOdbcConst.ZC_SQL_QUERY_TIMEOUT };

        /// <summary>Statement options set on a cursor whose kind has no option set of its own.</summary>
        internal static readonly ushort[] ZC_CURSOR_OPTIONS = { SqlOdbcConst.ZC_SQL_CURSOR_TYPE, SqlOdbcConst.ZC_SQL_CONCURRENCY, SqlOdbcConst.ZC_SQL_ROWSET_SIZE };

        /// <summary>The keys of the statement options, in the order of ZC_STMT_OPTIONS.</summary>
        private static readonly string[] ZC_STMT_KEYS = { "@SQL_QUERY_TIMEOUT", "@SQL_CURSOR_TYPE", "@SQL_CONCURRENCY", "@SQL_ROWSET_SIZE" };
        private static readonly ushort[] ZC_STMT_OPTIONS = { SqlOdbcConst.ZC_SQL_QUERY_TIMEOUT, SqlOdbcConst.ZC_SQL_CURSOR_TYPE, SqlOdbcConst.ZC_SQL_CONCURRENCY, SqlOdbcConst.ZC_SQL_ROWSET_SIZE };

        /// <summary>The server keys naming the option sets of the cursor kinds 1, 2 and 3.</summary>
        private static readonly string[] ZC_CURSOR_KEYS = { "@SQL_ODBC_CURSOR_DEFAULT", "@SQL_ODBC_CURSOR_UPDATE", "@SQL_ODBC_CURSOR_READONLY" };

        /// <summary>ODBC isolation levels by the names @SQL_ISOLATION takes.</summary>
        private static readonly Dictionary<string, uint> ZC_ISOLATION = new Dictionary<string, uint>
        {
            { "READ_UNCOMMITTED", 1 }, { "READ_COMMITTED", 2 }, { "REPEATABLE_READ", 4 }, { "SERIALIZABLE", 8 }
        };

        /// <summary>
        /// Sets the options of a connection before it connects. The processing options (data
        /// types, padding, cursor close ...) are read as the ADO.NET driver reads them from the
        /// server list; MANUAL commit (the default) turns auto-commit off, ENLIST leaves the
        /// transaction to the distributed one the statements join. Open cursors follow the
        /// driver's behaviour at COMMIT and ROLLBACK unless @SQL_AUTO_CURSOR_CLOSE is OFF (HOLD).
        /// </summary>
        internal static int ysetcopt(RCB zarcb, ref SqlBlock zaSqlBlock, string zaOdbcIFName, SqlCnn zaSqlCnn)
        {
            SortedDictionary<uint, uint> zlStmtOptions = new SortedDictionary<uint, uint>();
            SortedDictionary<uint, uint> zlOpeOptions = new SortedDictionary<uint, uint>();
            string zlvalue;
            uint zllevel;
            short zlrc = SqlConst.ZC_SQL_RET_RC_SUCCESS;

            if (zaOdbcIFName == null)
            {
                SortedDictionary<uint, uint> zlAdonetStmtOptions = new SortedDictionary<uint, uint>();
                ADONET.SqlAdonetOptions.ysetcopt(zarcb, ref zaSqlBlock, zaSqlCnn.atsServerName, ref zlAdonetStmtOptions, ref zlOpeOptions, out bool zltran, out bool zliso, zaSqlCnn);
            }
            for (int i = 0; i < ZC_STMT_KEYS.Length; i++)
            {
                if (SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, zaSqlCnn.atsServerName, ZC_STMT_KEYS[i], out zlvalue, zaOdbcIFName, 3u) > 0 &&
                    uint.TryParse(zlvalue.Trim(), out uint zlnumber))
                {
                    zlStmtOptions[ZC_STMT_OPTIONS[i]] = zlnumber;
                }
            }
            zaSqlCnn.atsSqlStmtOptions = zlStmtOptions;
            zaSqlCnn.atsSqlOpeOptions = zlOpeOptions;

            SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, zaSqlCnn.atsServerName, "@SQL_COMMIT_MODE", out zlvalue, zaOdbcIFName, 3u);
            zlvalue = zlvalue?.Trim().ToUpper();
            if (zlvalue == "ENLIST")
            {
                zaSqlCnn.atsDistributedTransaction = true;
            }
            else if (zlvalue != "AUTO")
            {
                zlrc = Win32.SQLSetConnectOptionW(zaSqlCnn.atsOdbcHdbc, SqlOdbcConst.ZC_SQL_AUTOCOMMIT, (UIntPtr)SqlOdbcConst.ZC_SQL_AUTOCOMMIT_OFF);
            }
            if (zlrc == SqlConst.ZC_SQL_RET_RC_SUCCESS &&
                SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, zaSqlCnn.atsServerName, "@SQL_ISOLATION", out zlvalue, zaOdbcIFName, 3u) > 0 &&
                ZC_ISOLATION.TryGetValue(zlvalue.Trim().ToUpper(), out zllevel))
            {
                zlrc = Win32.SQLSetConnectOptionW(zaSqlCnn.atsOdbcHdbc, SqlOdbcConst.ZC_SQL_TXN_ISOLATION, (UIntPtr)zllevel);
            }
            if (zlrc != SqlConst.ZC_SQL_RET_RC_SUCCESS)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zlrc, SqlConst.ZC_INT0, false, zaSqlCnn.atsOdbcHdbc, SQLControl.ZC_NULL_HANDLE);
            }

            zaSqlCnn.atsTransactCursorBehavior[!(zlOpeOptions.TryGetValue(SqlConst.ZC_SQL_AUTO_CURSOR_CLOSE, out uint zlclose) && zlclose == SqlConst.ZC_SQL_AUTO_CURSOR_CLOSE_OFF)] = new CursorBehaviorInfo();
            return zlrc;
        }

        /// <summary>
        /// Reads the option sets of the cursor kinds: each names the statement options it sets,
        /// by the keys the server's own statement options have.
        /// </summary>
        internal static void ygetoptions(RCB zarcb, string zaServerName, ref SettingCursorTypeMapping zaStmOptionsList)
        {
            string zlOdbcIFName = ((SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC).asOdbcIFName;
            string zlname;
            string zlvalue;

            for (int k = 0; k < ZC_CURSOR_KEYS.Length; k++)
            {
                if (SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, zaServerName, ZC_CURSOR_KEYS[k], out zlname, zlOdbcIFName, 3u) <= 0)
                {
                    continue;
                }
                OdbcOptionMapping zlmapping = new OdbcOptionMapping();
                for (int i = 0; i < ZC_STMT_KEYS.Length; i++)
                {
                    if (SQLComproc.ygetoptions(zarcb.RCBWPCBA, zlname.Trim(), ZC_STMT_KEYS[i], out zlvalue) > 0 &&
                        uint.TryParse(zlvalue.Trim(), out uint zlnumber))
                    {
                        zlmapping[ZC_STMT_OPTIONS[i]] = zlnumber;
                    }
                }
                zaStmOptionsList[k + 1] = zlmapping;
            }
        }

        /// <summary>
        /// Records what the driver does with open cursors at COMMIT (key 31) and ROLLBACK (32):
        /// SqlOdbcConst.ZC_SQL_CB_DELETE, _CLOSE or _PRSERVE.
        /// </summary>
        internal static void yCursorBehavior(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn)
        {
            int[] zlinfo = { SqlOdbcConst.ZC_SQL_CURSOR_COMMIT_BEHAVIOR, SqlOdbcConst.ZC_SQL_CURSOR_ROLLBACK_BEHAVIOR };
            short[] zlstatement = { SqlConst.ZCCOMMIT, SqlConst.ZCROLLBA };

            for (int i = 0; i < zlinfo.Length; i++)
            {
                short zlrc = Win32.SQLGetInfo(zaSqlCnn.atsOdbcHdbc, (short)zlinfo[i], out short zlbehavior, sizeof(short), out short zllength);
                if (zlrc == SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    zaSqlCnn.atsTransactCursorBehavior[true][zlstatement[i]] = (uint)zlbehavior;
                }
                else
                {
                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zlrc, SqlConst.ZC_INT0, false, zaSqlCnn.atsOdbcHdbc, SQLControl.ZC_NULL_HANDLE);
                }
            }
        }

        /// <summary>Sets those of the options that the connection holds on a statement.</summary>
        internal static short ySetStmtOption(RCB zarcb, SqlCnn zaSqlCnn, ref HandleRef zahstmt, ref SqlBlock zaSqlBlock, ushort[] zaOptions)
        {
            foreach (ushort zloption in zaOptions)
            {
                if (zaSqlCnn.atsSqlStmtOptions.TryGetValue(zloption, out uint zlvalue))
                {
                    short zlrc = yset(zarcb, ref zaSqlBlock, zaSqlCnn, zahstmt, zloption, zlvalue);
                    if (zlrc < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        return zlrc;
                    }
                }
            }
            return SqlConst.ZC_SQL_RET_RC_SUCCESS;
        }

        /// <summary>Sets the option set of a cursor kind on a statement; gives the ODBC cursor type it chose (0 forward only).</summary>
        internal static short ySetCursorStmtOption(RCB zarcb, SqlCnn zaSqlCnn, int zaCursorType, ref HandleRef zahstmt, ref SqlBlock zaSqlBlock, out int zaOdbcCursorType)
        {
            zaOdbcCursorType = 0;
            foreach (KeyValuePair<int, uint> zloption in zaSqlCnn.atsStmOptionsList[zaCursorType])
            {
                short zlrc = yset(zarcb, ref zaSqlBlock, zaSqlCnn, zahstmt, (ushort)zloption.Key, zloption.Value);
                if (zlrc < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    return zlrc;
                }
                if (zloption.Key == SqlOdbcConst.ZC_SQL_CURSOR_TYPE)
                {
                    zaOdbcCursorType = (int)zloption.Value;
                }
            }
            return SqlConst.ZC_SQL_RET_RC_SUCCESS;
        }

        /// <summary>The ODBC cursor type the connection's cursor options set (0 forward only).</summary>
        internal static int yGetOdbcCursorType(SqlCnn zaSqlCnn)
        {
            return zaSqlCnn.atsSqlStmtOptions.TryGetValue(SqlOdbcConst.ZC_SQL_CURSOR_TYPE, out uint zltype) ? (int)zltype : 0;
        }

        /// <summary>The rowset size of a cursor kind: of its option set, or else of the connection; 1 by default.</summary>
        internal static int yGetArraySize(int zaCursorType, SqlCnn zaSqlCnn)
        {
            uint zlsize;
            if (zaSqlCnn.atsStmOptionsList.TryGetValue(zaCursorType, out OdbcOptionMapping zlmapping))
            {
                return zlmapping.TryGetValue(SqlOdbcConst.ZC_SQL_ROWSET_SIZE, out zlsize) ? (int)zlsize : 1;
            }
            return zaSqlCnn.atsSqlStmtOptions.TryGetValue(SqlOdbcConst.ZC_SQL_ROWSET_SIZE, out zlsize) ? (int)zlsize : 1;
        }

        private static short yset(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn, HandleRef zahstmt, ushort zaoption, uint zavalue)
        {
            short zlrc = Win32.SQLSetStmtOption(zahstmt, zaoption, (UIntPtr)zavalue);
            if (zlrc != SqlConst.ZC_SQL_RET_RC_SUCCESS)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zlrc, SqlConst.ZC_INT0, false, zaSqlCnn.atsOdbcHdbc, zahstmt);
            }
            return zlrc;
        }
    }
}
