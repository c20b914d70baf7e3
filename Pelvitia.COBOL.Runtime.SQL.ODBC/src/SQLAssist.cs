using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

using Pelvitia.COBOL.Interfaces;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ODBC
{
    /// <summary>
    /// The ODBC driver's work on statements: status, statement text, host variables in and out.
    /// Host variables are read and written by the ADO.NET driver's helpers (ADONET.SQLAssist:
    /// ychgsql, ysetparm, ybindcol, yrsltprm, yerrmsg), which see the ODBC statement through the
    /// values bound to it and the rows fetched from it.
    /// </summary>
    internal static class SQLAssist
    {
        /// <summary>Gives the ODBC return code of a fetch and the number of rows it brought.</summary>
        internal delegate short Fetcher(out int zarows);

        private static readonly ICobolSqlProviderInfo zsOdbcMarkers = new ADONET.OdbcProvider();

        /// <summary>
        /// The connection as the ADO.NET helpers see it: ODBC parameters with "?" markers and the
        /// connection's processing options.
        /// </summary>
        private static SqlCnn yadonet(SortedDictionary<uint, uint> zaSqlOpeOptions)
        {
            return new SqlCnn
            {
                atsProviderFactory = OdbcFactory.Instance,
                atsDataProvider = zsOdbcMarkers,
                atsSqlOpeOptions = zaSqlOpeOptions ?? new SortedDictionary<uint, uint>()
            };
        }

        /// <summary>
        /// Sets SQLSTATE, SQLCODE and the message after an ODBC call: a runtime error code of its
        /// own (zaexpcode), the end of the data (SQL_NO_DATA, or SQL_SUCCESS where a statement
        /// found no row), an invalid handle, or else the driver's diagnostic record of the
        /// statement, the connection or the environment.
        /// </summary>
        internal static int yerrmsg(RCB zarcb, ref SqlBlock zaSqlBlock, short zarc, int zaexpcode, bool zacurnameflag, HandleRef zahdbc, HandleRef zahstmt)
        {
            if (zaexpcode != SqlConst.ZC_INT0)
            {
                return ADONET.SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, zaexpcode, zacurnameflag);
            }
            if (zarc == SqlConst.ZC_SQL_SUCCESS || zarc == SqlConst.ZC_SQL_NO_DATA)
            {
                return ADONET.SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, SqlConst.ZC_ERRC_NODATA, zacurnameflag);
            }
            if (zarc == SqlConst.ZC_SQL_INVALID_HANDLE)
            {
                return ADONET.SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, SqlConst.ZC_ERRC_INVHANDLE, zacurnameflag);
            }
            return ADONET.SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, ydiag(zarcb, zarc, zahdbc, zahstmt), SqlConst.ZC_SQL_SQLEXCEPTION, zacurnameflag, SqlOdbcError.Provider);
        }

        /// <summary>Sets the status of an exception (a failed distributed transaction).</summary>
        internal static int yerrmsg(RCB zarcb, ref SqlBlock zaSqlBlock, Exception zaexception, int zaexpcode, bool zacurnameflag)
        {
            return ADONET.SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaexception, zaexpcode, zacurnameflag);
        }

        /// <summary>
        /// Sets the status of a connection that could not join or leave the distributed
        /// transaction (zaexpcode SqlConst.ZC_ERRC_ENLIST), with the driver's message.
        /// </summary>
        internal static int ytxerrmsg(RCB zarcb, ref SqlBlock zaSqlBlock, short zarc, int zaexpcode, bool zacurnameflag, HandleRef zahdbc, HandleRef zahstmt)
        {
            return ADONET.SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, ydiag(zarcb, zarc, zahdbc, zahstmt), SqlConst.ZC_SQL_TRAN_EXCEPTION, zacurnameflag);
        }

        /// <summary>The next diagnostic record of the handles (SQLError), or the return code alone.</summary>
        private static SqlOdbcError ydiag(RCB zarcb, short zarc, HandleRef zahdbc, HandleRef zahstmt)
        {
            byte[] zlstate = new byte[12];
            byte[] zlmessage = new byte[SqlOdbcConst.ZC_SQL_MAX_MESSAGE_LENGTH * 2];
            short zlrc = Win32.SQLErrorW(((SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC).asOdbcHenv, zahdbc, zahstmt, zlstate, out int zlnative,
                zlmessage, (short)SqlOdbcConst.ZC_SQL_MAX_MESSAGE_LENGTH, out short zllength);
            if (zlrc != SqlConst.ZC_SQL_SUCCESS && zlrc != SqlConst.ZC_SQL_SUCCESS_WITH_INFO)
            {
                return new SqlOdbcError(SqlConst.ZC_ERRS_ADOERR, zarc, string.Empty);
            }
            return new SqlOdbcError(Encoding.Unicode.GetString(zlstate, 0, 10), zlnative,
                Encoding.Unicode.GetString(zlmessage, 0, Math.Min((int)zllength, SqlOdbcConst.ZC_SQL_MAX_MESSAGE_LENGTH - 1) * 2));
        }

        /// <summary>
        /// Takes the statement text into SqlThreadInfo.tsSqlString as the ADO.NET driver takes it
        /// (from the statement, or from the first host variable); ODBC keeps its ? markers.
        /// </summary>
        internal static void ychgsql(RCB zarcb, ref SqlBlock zaSqlBlock)
        {
            ADONET.SQLAssist.ychgsql(zarcb, ref zaSqlBlock, yadonet(null));
        }

        /// <summary>Binds the input host variables (flag 0) to the markers of a statement, in their order.</summary>
        internal static int ysetparm(RCB zarcb, ref SqlBlock zaSqlBlock, HandleRef zahdbc, HandleRef zahstmt, SortedDictionary<uint, uint> zaSqlOpeOptions)
        {
            SqlHostVar[] zlinputs = zaSqlBlock.zsHostVars.Where(v => v.SqlHostVarFlag == SqlHostVar.ZCINVRF).ToArray();
            DbParameter[] zlvalues = yvalues(zarcb, ref zaSqlBlock, zaSqlOpeOptions, zaSqlBlock.zsHostVars);
            if (zlvalues == null)
            {
                return -1;
            }
            List<(ushort, uint, DbParameter)> zlparams = new List<(ushort, uint, DbParameter)>();
            for (int i = 0; i < zlvalues.Length; i++)
            {
                zlparams.Add(((ushort)(i + 1), zaSqlBlock.zsSUHostVars[zlinputs[i].SqlHostVarNumber - 1].SqlTipb, zlvalues[i]));
            }
            return ybind(zarcb, ref zaSqlBlock, zahdbc, zahstmt, zaSqlOpeOptions, zlparams);
        }

        /// <summary>The values of the input host variables among zahostvars, as the ADO.NET driver reads them.</summary>
        private static DbParameter[] yvalues(RCB zarcb, ref SqlBlock zaSqlBlock, SortedDictionary<uint, uint> zaSqlOpeOptions, SqlHostVar[] zahostvars)
        {
            SqlBlock zlblock = zaSqlBlock;
            DbCommand zlcommand = OdbcFactory.Instance.CreateCommand();
            zlblock.zsHostVars = zahostvars;
            if (ADONET.SQLAssist.ysetparm(zarcb, ref zlblock, zlcommand, SqlConst.ZC_INSCODE_SQLCOMMAND, 1, yadonet(zaSqlOpeOptions)) < 0)
            {
                return null;
            }
            return zlcommand.Parameters.Cast<DbParameter>().ToArray();
        }

        /// <summary>
        /// Binds input values (number, type word of the host variable, value) in buffers pinned on
        /// the thread until JMP9GCFREE: character data as UTF-16 text of the SQL type
        /// SQLEncoding.ygetdatatype chooses, integers as 64-bit binary, decimals as text with
        /// their precision and scale, floating point as double.
        /// </summary>
        private static int ybind(RCB zarcb, ref SqlBlock zaSqlBlock, HandleRef zahdbc, HandleRef zahstmt, SortedDictionary<uint, uint> zaSqlOpeOptions, List<(ushort Number, uint Tipb, DbParameter Value)> zaparams)
        {
            SqlThreadInfo zlthread = (SqlThreadInfo)zarcb.RCBWODBC;
            short zlxfixed = 0, zlxvariable = 0, zlnfixed = 0, zlnvariable = 0;
            int n = zaparams.Count;
            byte[][] zldata = new byte[n][];
            short[] zlctype = new short[n], zlsqltype = new short[n], zlscale = new short[n];
            int[] zlsize = new int[n];
            long[] zlindicator = new long[n];
            int zltotal = 0;

            SQLEncoding.ygetdatatype(zarcb, zaSqlOpeOptions, ref zlxfixed, ref zlxvariable, ref zlnfixed, ref zlnvariable);
            for (int i = 0; i < n; i++)
            {
                object zlvalue = zaparams[i].Value.Value;
                uint zltype = zaparams[i].Tipb & 0xff;
                if (zlvalue is string zltext)
                {
                    zldata[i] = Encoding.Unicode.GetBytes(zltext + "\0");
                    zlindicator[i] = zltext.Length * 2;
                    zlctype[i] = SqlOdbcConst.ZC_SQL_C_WCHAR;
                    zlsqltype[i] = zltype == SqlConst.ZCCHAR ? zlxfixed : zltype == SqlConst.ZCNCHAR ? zlnfixed : zltype > SqlConst.ZCNCHAR ? zlnvariable : zlxvariable;
                    zlsize[i] = Math.Max(zltext.Length, 1);
                }
                else if (zlvalue is decimal zldecimal)
                {
                    string zlnumber = zldecimal.ToString(CultureInfo.InvariantCulture);
                    zldata[i] = Encoding.ASCII.GetBytes(zlnumber + "\0");
                    zlindicator[i] = zlnumber.Length;
                    zlctype[i] = SqlOdbcConst.ZC_SQL_C_CHAR;
                    zlsqltype[i] = SqlOdbcConst.ZC_SQL_DECIMAL;
                    zlsize[i] = Math.Max((int)((IDbDataParameter)zaparams[i].Value).Precision, zlnumber.Length);
                    zlscale[i] = ((IDbDataParameter)zaparams[i].Value).Scale;
                }
                else if (zlvalue is double || zlvalue is float)
                {
                    zldata[i] = BitConverter.GetBytes(Convert.ToDouble(zlvalue));
                    zlctype[i] = zlsqltype[i] = SqlOdbcConst.ZC_SQL_C_DOUBLE;
                    zlsize[i] = 15;
                }
                else if (zlvalue == null || zlvalue is DBNull)
                {
                    zldata[i] = new byte[2];
                    zlindicator[i] = SqlConst.ZC_SQL_NULL_DATA;
                    zlctype[i] = SqlOdbcConst.ZC_SQL_C_WCHAR;
                    zlsqltype[i] = zlxvariable;
                    zlsize[i] = 1;
                }
                else
                {
                    zldata[i] = BitConverter.GetBytes(Convert.ToInt64(zlvalue));
                    zlctype[i] = SqlOdbcConst.ZC_SQL_C_SBIGINT;
                    zlsqltype[i] = zlvalue is short ? SqlOdbcConst.ZC_SQL_SMALLINT : zlvalue is int ? SqlOdbcConst.ZC_SQL_INTEGER : SqlOdbcConst.ZC_SQL_BIGINT;
                    zlsize[i] = 19;
                }
                zltotal += yalign(zldata[i].Length);
            }

            byte[] zlbuffer = new byte[Math.Max(zltotal, 1)];
            byte[] zlindicators = new byte[Math.Max(n, 1) * IntPtr.Size];
            ypin(ref zlthread.tsInHostVar, zlbuffer);
            ypin(ref zlthread.tsIndicator, zlindicators);
            IntPtr zladdress = zlthread.tsInHostVar.AddrOfPinnedObject();
            IntPtr zlindaddress = zlthread.tsIndicator.AddrOfPinnedObject();
            for (int i = 0, zloffset = 0; i < n; zloffset += yalign(zldata[i].Length), i++)
            {
                Buffer.BlockCopy(zldata[i], 0, zlbuffer, zloffset, zldata[i].Length);
                Marshal.WriteIntPtr(zlindaddress, i * IntPtr.Size, new IntPtr(zlindicator[i]));
                short zlrc = Win32.SQLBindParameter(zahstmt, zaparams[i].Number, SqlOdbcConst.ZC_SQL_PARAM_INPUT, zlctype[i], zlsqltype[i], (UIntPtr)(uint)zlsize[i], zlscale[i],
                    IntPtr.Add(zladdress, zloffset), new IntPtr(zldata[i].Length), IntPtr.Add(zlindaddress, i * IntPtr.Size));
                if (zlrc != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    yerrmsg(zarcb, ref zaSqlBlock, zlrc, SqlConst.ZC_INT0, false, zahdbc, zahstmt);
                    if (zlrc < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        return -1;
                    }
                }
            }
            return 0;
        }

        /// <summary>Pins a buffer in a handle of the thread, freeing what the handle held.</summary>
        private static void ypin(ref GCHandle zahandle, byte[] zabuffer)
        {
            if (zahandle.IsAllocated)
            {
                zahandle.Free();
            }
            zahandle = GCHandle.Alloc(zabuffer, GCHandleType.Pinned);
        }

        private static int yalign(int zalength)
        {
            return (zalength + SqlOdbcConst.ZC_ALIGNMENT_SIZE - 1) / SqlOdbcConst.ZC_ALIGNMENT_SIZE * SqlOdbcConst.ZC_ALIGNMENT_SIZE;
        }

        /// <summary>
        /// Fetches the row of a SELECT INTO or a FETCH (NEXT, PRIOR, FIRST, LAST; a FOR n fetches n
        /// rows) and moves it into the output host variables. A SELECT INTO fetches one row more,
        /// which tells that the result has more than one row. Gives the rows fetched, or -1.
        /// </summary>
        internal static int ybindcol(RCB zarcb, ref SqlBlock zaSqlBlock, HandleRef zahdbc, HandleRef zahstmt, SortedDictionary<uint, uint> zaSqlOpeOptions)
        {
            DataTable zltable = new DataTable();
            ushort zldirection;
            switch (zaSqlBlock.zsStatementCode)
            {
                case SqlConst.ZCFETCHPR: zldirection = SqlOdbcConst.ZC_SQL_FETCH_PRIOR; break;
                case SqlConst.ZCFETCHFT: zldirection = SqlOdbcConst.ZC_SQL_FETCH_FIRST; break;
                case SqlConst.ZCFETCHLT: zldirection = SqlOdbcConst.ZC_SQL_FETCH_LAST; break;
                default: zldirection = SqlOdbcConst.ZC_SQL_FETCH_NEXT; break;
            }
            if (SQLComproc.ygetfor(ref zaSqlBlock, out int zlrows) < 0)
            {
                zlrows = 1;
            }
            if (zaSqlBlock.zsStatementCode == SqlConst.ZCSELECT)
            {
                zlrows++;
            }
            for (int i = 0; i < zlrows; i++, zldirection = SqlOdbcConst.ZC_SQL_FETCH_NEXT)
            {
                ushort zlfetch = zldirection;
                short zlrc = yfetch(zahstmt, 1, zltable, (out int zafetched) =>
                {
                    short zlfetchrc = zlfetch == SqlOdbcConst.ZC_SQL_FETCH_NEXT ? Win32.SQLFetch(zahstmt) : Win32.SQLFetchScroll(zahstmt, zlfetch, 0);
                    zafetched = zlfetchrc == SqlConst.ZC_SQL_SUCCESS || zlfetchrc == SqlConst.ZC_SQL_SUCCESS_WITH_INFO ? 1 : 0;
                    return zlfetchrc;
                });
                if (zlrc == SqlConst.ZC_SQL_NO_DATA)
                {
                    break;
                }
                if (zlrc != SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    yerrmsg(zarcb, ref zaSqlBlock, zlrc, SqlConst.ZC_INT0, zaSqlBlock.zsCursorName != null, zahdbc, zahstmt);
                    if (zlrc < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        return -1;
                    }
                }
            }
            return ymove(zarcb, ref zaSqlBlock, zltable, zaSqlOpeOptions);
        }

        /// <summary>
        /// Moves fetched rows into the output host variables (flag 0x80) as the ADO.NET driver
        /// moves the rows of a reader. A FETCH PRIOR, FIRST or LAST has positioned the cursor
        /// already: its row is moved as the row of a FETCH. Gives the rows, or -1.
        /// </summary>
        internal static int ymove(RCB zarcb, ref SqlBlock zaSqlBlock, DataTable zatable, SortedDictionary<uint, uint> zaSqlOpeOptions)
        {
            SqlBlock zlblock = zaSqlBlock;
            if (zlblock.zsStatementCode >= SqlConst.ZCFETCHPR && zlblock.zsStatementCode <= SqlConst.ZCFETCHLT)
            {
                zlblock.zsStatementCode = SqlConst.ZCFETCH;
            }
            using (DataTableReader zlreader = zatable.CreateDataReader())
            {
                return ADONET.SQLAssist.ybindcol(zarcb, ref zlblock, zlreader, SqlConst.ZC_INSCODE_SQLDATAREADER, yadonet(zaSqlOpeOptions)) < 0 ? -1 : zatable.Rows.Count;
            }
        }

        /// <summary>
        /// Fetches rows of the result set into zatable, every column bound as UTF-16 text in
        /// arrays of zaarraysize rows. The columns of an empty table are made from the result's
        /// description: exact numerics as decimal, integers as long, approximate numerics as
        /// double, everything else as text. Gives the return code of the fetch.
        /// </summary>
        internal static short yfetch(HandleRef zahstmt, int zaarraysize, DataTable zatable, Fetcher zafetch)
        {
            short zlrc = Win32.SQLNumResultCols(zahstmt, out short zlcolumns);
            int[] zlwidth = new int[Math.Max((int)zlcolumns, 0)];
            IntPtr[] zldata = new IntPtr[zlwidth.Length];
            IntPtr[] zlindicators = new IntPtr[zlwidth.Length];
            bool zldescribe = zatable.Columns.Count == 0;
            char[] zlname = new char[SqlOdbcConst.ZC_SQL_MAX_SQLSERVERNAME];

            try
            {
                for (int c = 0; c < zlwidth.Length && zlrc >= SqlConst.ZC_SQL_RET_RC_SUCCESS; c++)
                {
                    zlrc = Win32.SQLDescribeColW(zahstmt, (ushort)(c + 1), zlname, (short)zlname.Length, out short zlnamelength, out short zltype, out IntPtr zlsize, out short zldigits, out short zlnullable);
                    if (zlrc < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                    {
                        break;
                    }
                    if (zldescribe)
                    {
                        zatable.Columns.Add("C" + (c + 1), ytype(zltype));
                    }
                    // Room for the column's characters, or for any number, and the terminator.
                    zlwidth[c] = (int)Math.Min(Math.Max(zlsize.ToInt64(), 40), 8000) + 1;
                    zldata[c] = Marshal.AllocHGlobal(zlwidth[c] * 2 * zaarraysize);
                    zlindicators[c] = Marshal.AllocHGlobal(IntPtr.Size * zaarraysize);
                    zlrc = Win32.SQLBindCol(zahstmt, (ushort)(c + 1), SqlOdbcConst.ZC_SQL_C_WCHAR, zldata[c], new IntPtr(zlwidth[c] * 2), zlindicators[c]);
                }
                if (zlrc < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    return zlrc;
                }
                zlrc = zafetch(out int zlrows);
                for (int r = 0; r < zlrows; r++)
                {
                    DataRow zlrow = zatable.NewRow();
                    for (int c = 0; c < zlwidth.Length; c++)
                    {
                        long zllength = Marshal.ReadIntPtr(zlindicators[c], r * IntPtr.Size).ToInt64();
                        if (zllength != SqlConst.ZC_SQL_NULL_DATA)
                        {
                            IntPtr zltext = IntPtr.Add(zldata[c], r * zlwidth[c] * 2);
                            zlrow[c] = yvalue(zllength < 0 || zllength / 2 >= zlwidth[c] ? Marshal.PtrToStringUni(zltext) : Marshal.PtrToStringUni(zltext, (int)(zllength / 2)),
                                zatable.Columns[c].DataType);
                        }
                    }
                    zatable.Rows.Add(zlrow);
                }
                return zlrc;
            }
            finally
            {
                Win32.SQLFreeStmt(zahstmt, SqlOdbcConst.ZC_SQL_UNBIND);
                for (int c = 0; c < zldata.Length; c++)
                {
                    Marshal.FreeHGlobal(zldata[c]);
                    Marshal.FreeHGlobal(zlindicators[c]);
                }
            }
        }

        private static Type ytype(short zasqltype)
        {
            switch (zasqltype)
            {
                case SqlOdbcConst.ZC_SQL_NUMERIC:
                case SqlOdbcConst.ZC_SQL_DECIMAL:
                    return typeof(decimal);
                case SqlOdbcConst.ZC_SQL_INTEGER:
                case SqlOdbcConst.ZC_SQL_SMALLINT:
                case SqlOdbcConst.ZC_SQL_BIGINT:
                    return typeof(long);
                case SqlOdbcConst.ZC_SQL_FLOAT:
                case SqlOdbcConst.ZC_SQL_REAL:
                case SqlOdbcConst.ZC_SQL_DOUBLE:
                    return typeof(double);
                default:
                    return typeof(string);
            }
        }

        private static object yvalue(string zatext, Type zatype)
        {
            if (zatype == typeof(decimal))
            {
                return decimal.Parse(zatext, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            if (zatype == typeof(long))
            {
                return long.Parse(zatext, CultureInfo.InvariantCulture);
            }
            if (zatype == typeof(double))
            {
                return double.Parse(zatext, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            return zatext;
        }

        /// <summary>
        /// Binds the host variables of a CALL to the procedure's parameters (zaparaminfo, after
        /// its return value when zaretflag): input ones as ysetparm binds them, output and in-out
        /// ones as UTF-16 text in slots of tsOutHostVar that yrsltprm reads back; the return value
        /// as a 32-bit integer in tsReturnVar.
        /// </summary>
        internal static int ybindprm(RCB zarcb, ref SqlBlock zaSqlBlock, HandleRef zahdbc, HandleRef zahstmt, ArrayList zaparaminfo, SortedDictionary<uint, uint> zaSqlOpeOptions, bool zaretflag)
        {
            SqlThreadInfo zlthread = (SqlThreadInfo)zarcb.RCBWODBC;
            List<(ushort, uint, DbParameter)> zlinputs = new List<(ushort, uint, DbParameter)>();
            SqlHostVar[] zlhostvars = zaSqlBlock.zsHostVars ?? new SqlHostVar[0];
            int zlfirst = zaretflag ? 1 : 0;
            short zlrc;

            if (zaretflag)
            {
                ypin(ref zlthread.tsReturnVar, new byte[sizeof(int)]);
                ypin(ref zlthread.tsRetInd, new byte[IntPtr.Size]);
                zlrc = Win32.SQLBindParameter(zahstmt, 1, SqlOdbcConst.ZC_SQL_PARAM_OUTPUT, SqlOdbcConst.ZC_SQL_C_LONG, SqlOdbcConst.ZC_SQL_INTEGER, UIntPtr.Zero, 0,
                    zlthread.tsReturnVar.AddrOfPinnedObject(), new IntPtr(sizeof(int)), zlthread.tsRetInd.AddrOfPinnedObject());
                if (zlrc < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    yerrmsg(zarcb, ref zaSqlBlock, zlrc, SqlConst.ZC_INT0, false, zahdbc, zahstmt);
                    return -1;
                }
            }
            ypin(ref zlthread.tsOutHostVar, new byte[Math.Max(yslot(ref zaSqlBlock, zlhostvars.Length, out int zlsize), 1)]);
            for (int i = 0; i < zlhostvars.Length; i++)
            {
                short zltype = yparamtype(zaparaminfo, zlfirst + i);
                ushort zlnumber = (ushort)(zlfirst + i + 1);
                DbParameter zlvalue = null;
                if (zltype != SqlOdbcConst.ZC_SQL_PARAM_OUTPUT)
                {
                    DbParameter[] zlvalues = yvalues(zarcb, ref zaSqlBlock, zaSqlOpeOptions,
                        new[] { new SqlHostVar(SqlHostVar.ZCINVRF, zlhostvars[i].SqlHostVarNumber, zlhostvars[i].SqlIndicatorNumber, zlhostvars[i].SqlIndicatorRelOffset) });
                    if (zlvalues == null)
                    {
                        return -1;
                    }
                    zlvalue = zlvalues[0];
                }
                if (zltype == SqlOdbcConst.ZC_SQL_PARAM_INPUT)
                {
                    zlinputs.Add((zlnumber, zaSqlBlock.zsSUHostVars[zlhostvars[i].SqlHostVarNumber - 1].SqlTipb, zlvalue));
                    continue;
                }
                // An output slot: the indicator, then the text (an in-out one holds the input value).
                IntPtr zlslot = IntPtr.Add(zlthread.tsOutHostVar.AddrOfPinnedObject(), yslot(ref zaSqlBlock, i, out zlsize));
                string zltext = zlvalue == null || zlvalue.Value is DBNull ? null : Convert.ToString(zlvalue.Value, CultureInfo.InvariantCulture);
                Marshal.WriteIntPtr(zlslot, new IntPtr(zltext == null ? SqlConst.ZC_SQL_NULL_DATA : zltext.Length * 2));
                if (zltext != null)
                {
                    byte[] zlbytes = Encoding.Unicode.GetBytes(zltext + "\0");
                    Marshal.Copy(zlbytes, 0, IntPtr.Add(zlslot, IntPtr.Size), Math.Min(zlbytes.Length, zlsize - IntPtr.Size));
                }
                zlrc = Win32.SQLBindParameter(zahstmt, zlnumber, zltype, SqlOdbcConst.ZC_SQL_C_WCHAR, SqlOdbcConst.ZC_SQL_WVARCHAR, (UIntPtr)(uint)((zlsize - IntPtr.Size) / 2 - 1), 0,
                    IntPtr.Add(zlslot, IntPtr.Size), new IntPtr(zlsize - IntPtr.Size), zlslot);
                if (zlrc < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    yerrmsg(zarcb, ref zaSqlBlock, zlrc, SqlConst.ZC_INT0, false, zahdbc, zahstmt);
                    return -1;
                }
            }
            return ybind(zarcb, ref zaSqlBlock, zahdbc, zahstmt, zaSqlOpeOptions, zlinputs);
        }

        /// <summary>
        /// Moves the output and in-out parameters of a CALL into their host variables as the
        /// ADO.NET driver's yrsltprm moves the parameters of a command.
        /// </summary>
        internal static int yrsltprm(RCB zarcb, ref SqlBlock zaSqlBlock, HandleRef zahdbc, HandleRef zahstmt, ref ArrayList zaparaminfo, SortedDictionary<uint, uint> zaSqlOpeOptions, bool zaretflag)
        {
            SqlThreadInfo zlthread = (SqlThreadInfo)zarcb.RCBWODBC;
            DbCommand zlcommand = OdbcFactory.Instance.CreateCommand();
            int zlcount = zaSqlBlock.zsHostVars.Length;

            for (int i = 0; i < zlcount; i++)
            {
                short zltype = yparamtype(zaparaminfo, (zaretflag ? 1 : 0) + i);
                DbParameter zlparam = zlcommand.CreateParameter();
                zlparam.Direction = zltype == SqlOdbcConst.ZC_SQL_PARAM_INPUT ? ParameterDirection.Input
                    : zltype == SqlOdbcConst.ZC_SQL_PARAM_INPUT_OUTPUT ? ParameterDirection.InputOutput : ParameterDirection.Output;
                if (zltype != SqlOdbcConst.ZC_SQL_PARAM_INPUT)
                {
                    IntPtr zlslot = IntPtr.Add(zlthread.tsOutHostVar.AddrOfPinnedObject(), yslot(ref zaSqlBlock, i, out int zlsize));
                    long zllength = Marshal.ReadIntPtr(zlslot).ToInt64();
                    uint zltipb = zaSqlBlock.zsSUHostVars[zaSqlBlock.zsHostVars[i].SqlHostVarNumber - 1].SqlTipb & 0xff;
                    zlparam.Value = zllength == SqlConst.ZC_SQL_NULL_DATA ? (object)DBNull.Value
                        : yvalue(Marshal.PtrToStringUni(IntPtr.Add(zlslot, IntPtr.Size)),
                            zltipb == SqlConst.ZCINTEGR || zltipb == SqlConst.ZCBINARY ? typeof(long)
                            : zltipb == SqlConst.ZCFLOAT ? typeof(double)
                            : zltipb >= SqlConst.ZCNMERIC && zltipb <= SqlConst.ZCDCIMAL ? typeof(decimal) : typeof(string));
                }
                zlcommand.Parameters.Add(zlparam);
            }
            SqlCnn zlcnn = yadonet(zaSqlOpeOptions);
            zlcnn.atsSqlCommand = zlcommand;
            return ADONET.SQLAssist.yrsltprm(zarcb, ref zaSqlBlock, zlcnn, Enumerable.Repeat("?", zlcount).ToArray()) < 0 ? -1 : 0;
        }

        /// <summary>The type of parameter zaindex of a procedure (input when the procedure describes fewer).</summary>
        private static short yparamtype(ArrayList zaparaminfo, int zaindex)
        {
            return zaindex < zaparaminfo.Count ? ((SqlProcParam)zaparaminfo[zaindex]).zsParamType : SqlOdbcConst.ZC_SQL_PARAM_INPUT;
        }

        /// <summary>
        /// The offset of the output slot of host variable zaindex of a CALL (the size of all slots
        /// for zaindex = their count) and its size: an indicator, then text of twice the host
        /// variable's length and room for any number.
        /// </summary>
        private static int yslot(ref SqlBlock zaSqlBlock, int zaindex, out int zasize)
        {
            int zloffset = 0;
            zasize = 0;
            for (int i = 0; i <= zaindex && i < zaSqlBlock.zsHostVars.Length; i++)
            {
                zloffset += zasize;
                zasize = IntPtr.Size + yalign((zaSqlBlock.zsSUHostVars[zaSqlBlock.zsHostVars[i].SqlHostVarNumber - 1].SqlHostVarCOBOL.Length + 40) * 2);
            }
            return zaindex < zaSqlBlock.zsHostVars.Length ? zloffset : zloffset + zasize;
        }

        /// <summary>
        /// Drops the entry of a statement handle that the driver manager gives out again: the
        /// handle of a dropped statement may come back for a new one.
        /// </summary>
        internal static void ychkSqlUnit(RCB zarcb, HandleRef zahstmt, SqlCnn zaSqlCnn)
        {
            SqlUnit zlunit = (SqlUnit)zaSqlCnn.atsSqlUnits[zahstmt];
            if (zlunit != null)
            {
                zlunit.atsCursorPrepareState = SqlConst.ZC_CURSOR_PREPARE_STATE_CLOSE;
                zaSqlCnn.atsSqlUnits.Remove(zahstmt);
            }
        }

        /// <summary>
        /// Finds the open cursor a WHERE CURRENT OF of the statement names (of this program) and
        /// names it in the statement by the name the database gave it. Gives -1 when the cursor
        /// is not open.
        /// </summary>
        internal static int ycnmchng(RCB zarcb, ref SqlBlock zaSqlBlock, Hashtable zaSqlUnits, HandleRef zahdbc, out SqlUnit zaSqlUnit)
        {
            SqlThreadInfo zlthread = (SqlThreadInfo)zarcb.RCBWODBC;
            Match zlmatch = Regex.Match(zlthread.tsSqlString, SqlConst.ZC_REGEX_WHERECURRENTOF + @"(?<cursor>[^\s;]+)", RegexOptions.IgnoreCase);
            string zlprogram = null;
            bool zldefine = false;

            zaSqlUnit = null;
            if (!zlmatch.Success)
            {
                return 0;
            }
            for (int i = 0; zaSqlBlock.zsSystem != null && i < zaSqlBlock.zsSystem.Length; i++)
            {
                if (zaSqlBlock.zsSystem[i].SqlCommonInfoKind == SqlCommonInfo.ZCPROGRM || zaSqlBlock.zsSystem[i].SqlCommonInfoKind == SqlCommonInfo.ZCCLASS)
                {
                    zlprogram = Encoding.UTF8.GetString(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length);
                    zldefine = zaSqlBlock.zsSystem[i].SqlCommonInfoKind == SqlCommonInfo.ZCCLASS;
                }
            }
            foreach (SqlUnit zlunit in zaSqlUnits.Values)
            {
                if (zlunit.atsCursorName == zlmatch.Groups["cursor"].Value && zlunit.atsProgramName == zlprogram && zlunit.atsProgramDefine == zldefine &&
                    (zlunit.atsCursorPrepareState == SqlUnit.ZCCURSORSTATICOPENED || zlunit.atsCursorPrepareState == SqlUnit.ZCCURSORDYNAMICOPENED))
                {
                    zaSqlUnit = zlunit;
                }
            }
            if (zaSqlUnit == null)
            {
                yerrmsg(zarcb, ref zaSqlBlock, SqlConst.ZC_SQL_RET_RC_SUCCESS, SqlConst.ZC_ERRC_NOTCUROPEN, false, zahdbc, SQLControl.ZC_NULL_HANDLE);
                return -1;
            }
            byte[] zlname = new byte[80];
            short zlrc = Win32.SQLGetCursorNameW(zaSqlUnit.atsOdbcHstmt, zlname, 36, out short zllength);
            if (zlrc != SqlConst.ZC_SQL_RET_RC_SUCCESS)
            {
                yerrmsg(zarcb, ref zaSqlBlock, zlrc, SqlConst.ZC_INT0, true, zahdbc, zaSqlUnit.atsOdbcHstmt);
                if (zlrc < SqlConst.ZC_SQL_RET_RC_SUCCESS)
                {
                    return -1;
                }
            }
            Group zlcursor = zlmatch.Groups["cursor"];
            zlthread.tsSqlString = zlthread.tsSqlString.Remove(zlcursor.Index, zlcursor.Length).Insert(zlcursor.Index, Encoding.Unicode.GetString(zlname, 0, zllength * 2));
            return 0;
        }
    }

    /// <summary>
    /// A diagnostic record of the driver manager, and the provider through which the ADO.NET
    /// driver's yerrmsg writes it into SQLSTATE, SQLCODE (the native error) and the message.
    /// </summary>
    internal sealed class SqlOdbcError : Exception
    {
        internal static readonly ICobolSqlProviderInfo Provider = new ErrorProvider();

        private readonly string zsState;
        private readonly int zsNativeError;

        internal SqlOdbcError(string zaState, int zaNativeError, string zaMessage) : base(zaMessage)
        {
            zsState = zaState;
            zsNativeError = zaNativeError;
        }

        private sealed class ErrorProvider : ADONET.SqlBaseProvider
        {
            public override void SetErrorInformation(Exception zaexception, ref string zaSQLSTATE, ref int zaSQLCODE, ref string zaSQLMSG, ref bool zaembeddingmsg)
            {
                SqlOdbcError zlerror = (SqlOdbcError)zaexception;
                zaSQLSTATE = zlerror.zsState;
                zaSQLCODE = zlerror.zsNativeError;
                zaSQLMSG = zlerror.Message;
                zaembeddingmsg = false;
            }
        }
    }
}
