using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ODBC
{
    /// <summary>
    /// Block cursors of the ODBC driver: cursors whose options ask for a rowset of more than one
    /// row (SQL_ROWSET_SIZE). A FETCH takes the next row of the rowset SQLExtendedFetch brought
    /// last, and a positioned UPDATE or DELETE first positions the cursor on that row.
    /// </summary>
    internal static class SQLCursor
    {
        /// <summary>Moves the next row of the cursor's rowset into the host variables; gives the rows moved, or -1.</summary>
        internal static int yblkfetch(RCB zarcb, ref SqlBlock zaSqlBlock, HandleRef zahdbc, HandleRef zahstmt, SortedDictionary<uint, uint> zaSqlOpeOptions, SqlUnit zaSqlUnit)
        {
            BlockCursorFetch zlfetch = zaSqlUnit.atsBlockCursorFetch;

            if (zlfetch.csFirstFetchFlg || zlfetch.csCurrentNum >= zlfetch.csHostBinaryList.Count)
            {
                DataTable zltable = new DataTable();
                IntPtr zlstatus = Marshal.AllocHGlobal(SqlOdbcConst.ZC_SQL_ROWSTATUS_SIZE * zlfetch.csArraySize);
                short zlrc;
                try
                {
                    zlrc = SQLAssist.yfetch(zahstmt, zlfetch.csArraySize, zltable, (out int zarows) =>
                    {
                        UIntPtr zlrows = UIntPtr.Zero;
                        short zlfetchrc = Win32.SQLExtendedFetch(zahstmt, SqlOdbcConst.ZC_SQL_FETCH_NEXT, IntPtr.Zero, ref zlrows, zlstatus);
                        zarows = zlfetchrc == SqlConst.ZC_SQL_SUCCESS || zlfetchrc == SqlConst.ZC_SQL_SUCCESS_WITH_INFO ? (int)zlrows.ToUInt32() : 0;
                        return zlfetchrc;
                    });
                }
                finally
                {
                    Marshal.FreeHGlobal(zlstatus);
                }
                zlfetch.csFirstFetchFlg = false;
                zlfetch.csCurrentNum = 0;
                zlfetch.csHostBinaryList.Clear();
                if (zlrc != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zlrc, SqlConst.ZC_INT0, true, zahdbc, zahstmt);
                    if (zlrc < SqlConst.ZC_SQL_RET_RC_SUCCESS || zlrc == SqlConst.ZC_SQL_NO_DATA)
                    {
                        return zlrc == SqlConst.ZC_SQL_NO_DATA ? 0 : -1;
                    }
                }
                zlfetch.csHostBinaryList.AddRange(zltable.Rows);
            }

            DataRow zlnext = (DataRow)zlfetch.csHostBinaryList[zlfetch.csCurrentNum++];
            DataTable zlrow = zlnext.Table.Clone();
            zlrow.ImportRow(zlnext);
            return SQLAssist.ymove(zarcb, ref zaSqlBlock, zlrow, zaSqlOpeOptions);
        }

        /// <summary>
        /// Runs a positioned UPDATE or DELETE (zahstmt; directly from the statement text, or
        /// prepared) on the row of the block cursor's rowset that the last FETCH moved.
        /// </summary>
        internal static short yCursorCurrentExec(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn, SqlUnit zaSqlUnit, HandleRef zahstmt, bool zadirect)
        {
            SqlThreadInfo zlthread = (SqlThreadInfo)zarcb.RCBWODBC;
            short zlrc = Win32.SQLSetPos(zaSqlUnit.atsOdbcHstmt, (UIntPtr)(uint)zaSqlUnit.atsBlockCursorFetch.csCurrentNum, SqlOdbcConst.ZC_SQL_POSITION, SqlOdbcConst.ZC_SQL_LOCK_NO_CHANGE);
            if (zlrc != SqlConst.ZC_SQL_RET_RC_SUCCESS)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zlrc, SqlConst.ZC_INT0, true, zaSqlCnn.atsOdbcHdbc, zaSqlUnit.atsOdbcHstmt);
                if (zlrc < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    return zlrc;
                }
            }
            zlrc = zadirect ? Win32.SQLExecDirectW(zahstmt, zlthread.tsSqlString, zlthread.tsSqlString.Length) : Win32.SQLExecute(zahstmt);
            if (zlrc != SqlConst.ZC_SQL_RET_RC_SUCCESS)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zlrc, SqlConst.ZC_INT0, true, zaSqlCnn.atsOdbcHdbc, zahstmt);
            }
            return zlrc;
        }
    }
}
