/*
 * Copies the values of fetched result rows into COBOL host-variable storage. Rows come either from
 * a DbDataReader (instance code 2) or from the DataTable held by a SqlUnit (instance code 3),
 * whose atsDataIndex and atsBeforeNextPos fields carry the read position between calls. ybindcol
 * first counts the output host variables and asks SQLComproc.ygetfor how many rows to fetch, then
 * checks for an empty result and, for window statements, moves the row position. For each row it
 * walks the host variables, reads the matching column, converts it by host type code into bytes at
 * that row's offset, and sets the indicator variable. The finally block passes the count of rows
 * actually read to SQLComproc.ysetSqlerrd on every exit once the try has begun.
 */
namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    using Pelvitia.COBOL.Runtime;
    using Pelvitia.COBOL.Runtime.ProgramControl;
    using System;
    using System.Text;
    using System.Globalization;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Data.Odbc;
    using System.Data.SqlClient;

    /// <summary>
    /// SQL static 文の実行系共通部品群。
    /// </summary>
    public static partial class SQLAssist
    {
        // --------------------------------------------------------------------

        /// <summary>
        /// 取得した行の列値をホスト変数に設定する。
        /// </summary>
        /// <param name="zarcb">実行制御ブロック</param>
        /// <param name="zaSqlBlock">SQLブロック</param>
        /// <param name="zaObjectInstance">実インスタンス</param>
        /// <param name="zaInstanceCode">実インスタンスの種別</param>
        /// <param name="zaSqlCnn">接続情報</param>
        /// <returns>正常時は0、異常時は-1を返す。</returns>
        internal static int ybindcol
            (
                RCB zarcb                             ,
                ref SqlBlock zaSqlBlock               ,
                object zaObjectInstance               , // 実インスタンス
                int zaInstanceCode                    ,
                SqlCnn zaSqlCnn
            )
        {
            // Working state shared across the whole fetch. i walks zsHostVars, j counts row slots
            // within one call, n is the result column paired with host variable i, and t and o are
            // byte offsets into COBOL storage for the value and its indicator. ff and q bound the
            // host-variable loop, and aa, bb, cc, z and ll carry lengths for the character paths.
            // rowlines defaults to 1, so a call without output host variables still makes a single
            // row pass.
            int
                i = 0,      // ホスト変数インデックス
                j = 0,      // 行カウンタ
                k = 0,
                n = 0,      // 列インデックス
                o = 0,      // 標識変数の位置
                q = 0,      // 列数
                r = 0,      // 非ホスト変数を除外したカウンタ 
                s = 0,      // ホスト変数の数
                t = 0,      // ホスト変数の位置
                w = 0,      // 標識変数の番号
                z = 0,
                aa = 0,
                bb = 0,
                cc = 0,
                ff = 0,
                ll = 0,
                rowlines = 1;
            // Zero-based index into zsSUHostVars, made by subtracting 1 from the 1-based
            // SqlHostVarNumber.
            uint
                v = 0;

            // Scratch buffers for value bytes. yBuff holds 2-byte results and indicator values,
            // whbyte2 and whbyte3 hold 4- and 8-byte integers, and B52b holds float or double
            // bytes. dstnchar holds the encoded string, and dstputbuff is the cc-sized copy that
            // is moved into storage.
            byte[]
                whbyte2 = new byte[4],
                whbyte3 = new byte[8],
                dstputbuff
                        = null,
                srcputbuff,
                dstnchar = null,
                B52b = null,            // 浮動小数型バイナリへ変換用  
                yBuff = new byte[2];

            // eod becomes true only when no row is available for slot j == 0; running short after
            // at least one row just ends the loop without setting it.
            bool
                eod
                    = false,
                isDBNull;
            System.Data.DataRow
                datarow = null;

            // nwork carries the decimal value passed by ref to yconv10, for real values and for
            // the zero written on NULL.
            decimal
                nwork
                    = 0.0m;
            DbDataReader
                datareader = null;
            SqlUnit
                unit = null;
            DataTable
                dt = null;

            // Counts the rows really read in this call from either source. It is the value handed
            // to ysetSqlerrd in the finally block, so it stays 0 on the early no-row returns.
            int
                zsFetchLines
                    = 0;

            object
                obj = null;

            // 引数の予備チェック 
            SqlThreadInfo
                wkThreadInfo
                    = (SqlThreadInfo)zarcb.RCBWODBC;

            // A null instance is treated as an empty result: code 100 goes to yerrmsg and 0 is
            // returned. This happens before the try block, so ysetSqlerrd is not called on this
            // path.
            if (zaObjectInstance == null)
            {
                yerrmsg(zarcb, ref zaSqlBlock, null, 100, false);
                return 0;
            }

            // The instance code selects the row source: code 2 casts to DbDataReader, and code 3
            // takes the SqlUnit and its atsDataTable.
            switch (zaInstanceCode)
            {
                case 2:
                    datareader = (DbDataReader)(zaObjectInstance);
                    break;
                case 3:
                    unit = ((SqlUnit)zaObjectInstance);
                    dt = unit.atsDataTable;
                    break;
                // Codes 0 and 1 are accepted with neither source set. In the row loop neither
                // source branch runs, so ff and q stay 0 and the host-variable loop body is never
                // entered.
                case 0:
                case 1:
                    break;
                // Unknown codes return -1 without calling yerrmsg and before the try, so no error
                // detail or fetch count is recorded.
                default:
                    return -1;
            }

            try
            {
                // Only entries whose SqlHostVarFlag is 128 receive column values, and s counts
                // them. The same flag test in the host-variable loop skips the rest; for example,
                // flags [128, 0, 128] give s = 2.
                for (i = 0; i < zaSqlBlock.zsHostVars.Length; i++)
                {
                    if (zaSqlBlock.zsHostVars[i].SqlHostVarFlag == 128)
                    {
                        s++;
                    }
                }

                // FETCH文
                if (s > 0)
                {
                    // ygetfor sets rowlines, the number of row slots to fill in this call. A
                    // negative return is passed to yerrmsg as the error code and the method
                    // returns -1 with no row read, while the finally block still records a fetch
                    // count of 0.
                    k = SQLComproc.ygetfor(ref zaSqlBlock, out rowlines);
                    if (k < 0)
                    {
                        yerrmsg(zarcb, ref zaSqlBlock, null, k, false);
                        return -1;
                    }
                }

                // 何行戻ってきたか確認する。 
                try
                {

                    // 行が無い場合 
                    if ( (zaInstanceCode == 2 && datareader.HasRows == false) ||
                         (zaInstanceCode == 3 && unit.atsDataRowLines <= 0) )
                    {
                        // An empty reader, or a SqlUnit with no rows, reports code 100 and returns
                        // 0 before any storage is touched. Instance codes 0 and 1 never take this
                        // path.
                        yerrmsg(zarcb, ref zaSqlBlock, null, 100, false);
                        return 0;
                    }
                }
                catch (DbException e)
                {
                    // An exception while probing for rows is only reported, and execution goes on
                    // to the window and row logic below. DbException is passed with code 0 and any
                    // other exception with code 1, the same split used throughout the method.
                    yerrmsg(zarcb, ref zaSqlBlock, e, 0, false);
                }
                catch (Exception e)
                {
                    yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                }


                // 行があるかないかだけの判定を行う時は、警告コードを返す。 
                if ((zaSqlBlock.zsStatementCode == 15)   // ウィンドウ処理の対象とする全文識別コード 
                    ||  (zaSqlBlock.zsStatementCode == 16)   // ウィンドウ処理の対象とする全文識別コード 
                    ||  (zaSqlBlock.zsStatementCode == 17))  // ウィンドウ処理の対象とする全文識別コード 
                {
                    // With a reader source, statement codes 15, 16 and 17 bind nothing: -999999000
                    // is passed and 0 returned. The position logic below is left to the SqlUnit
                    // source.
                    if (zaInstanceCode == 2)
                    {
                        yerrmsg(zarcb, ref zaSqlBlock, null, -999999000, false);
                        return 0;
                    }
                }

                // ウィンドウ文指定された場合 
                if (zaSqlBlock.zsStatementCode == 15)   // ウィンドウ処理の対象とする全文識別コード 
                {
                    // Statement 15 steps back from where the previous call started:
                    // atsFetchPriorPos = atsBeforeNextPos - rowlines. With atsBeforeNextPos 5 and
                    // rowlines 3, the new start is row 2.
                    unit.atsFetchPriorPos = unit.atsBeforeNextPos - rowlines;

                    // At the start of the table with nothing before it, no rows are returned: code
                    // 100 is reported and both positions are reset to 0.
                    if (unit.atsBeforeNextPos == 0 && unit.atsFetchPriorPos <= -1)
                    {
                        yerrmsg(zarcb, ref zaSqlBlock, null, 100, false);
                        unit.atsDataIndex = 0;
                        unit.atsFetchPriorPos = 0;
                        return 0;
                    }
                    // Here part of the block would lie before the first row; for example,
                    // atsBeforeNextPos 2 and rowlines 3 give -1. Code -999999009 is reported, the
                    // start is clamped to 0, and rows are still read from the top.
                    if (unit.atsBeforeNextPos != 0 && unit.atsFetchPriorPos <= -1)
                    {
                        yerrmsg(zarcb, ref zaSqlBlock, null, -999999009, false);                        
                        unit.atsFetchPriorPos = 0;
                    }
                    // The computed start becomes the read index used by the row loop.
                    unit.atsDataIndex = unit.atsFetchPriorPos;
                }
                if (zaSqlBlock.zsStatementCode == 16)   // ウィンドウ処理の対象とする全文識別コード 
                {
                    // Statement 16 always restarts at the first row of the table.
                    unit.atsDataIndex = 0;
                }
                if (zaSqlBlock.zsStatementCode == 17)   // ウィンドウ処理の対象とする全文識別コード 
                {
                    // Statement 17 positions the index so the last block of the table is read:
                    // with 10 rows and rowlines 4 the index is 6. A table shorter than rowlines
                    // starts at 0.
                    unit.atsDataIndex = unit.atsDataRowLines - rowlines;
                    if (unit.atsDataIndex < 0)
                    {
                        unit.atsDataIndex = 0;
                    }

                }
                // For a SqlUnit the index is capped at the row count, so an index past the end
                // leads to the no-data path in the row loop. The start is saved in
                // atsBeforeNextPos for the next statement-15 calculation.
                if (zaInstanceCode == 3)
                {
                    if (unit.atsDataIndex > unit.atsDataRowLines)
                    {
                        unit.atsDataIndex = unit.atsDataRowLines;
                    }
                    unit.atsBeforeNextPos = unit.atsDataIndex;
                }

                // データベースから取り出す処理 
                for (j = 0; j != rowlines; j++)
                {
                    // Each pass of this loop fills slot j of every output host variable and stops
                    // early when the source runs out. A rowlines of 0 runs no pass.
                    try //--------------------------------------------------------
                    {
                        // データベースから取り出す処理 
                        if (zaInstanceCode == 2)
                        {
                            // cursor有り 
                            if (!datareader.Read())
                            {
                                // 該当するデータがない時はj=0なら警告で返す。 
                                if (j == 0)
                                {
                                    // A reader with no row for the first slot marks eod. Running
                                    // out at a later slot just ends the loop, keeping the rows
                                    // already bound.
                                    eod = true;
                                }
                                break;
                            }
                            // q is the column count of the current row and limits the column index
                            // n, and each successful read adds one to the fetch count.
                            q = datareader.FieldCount;
                            zsFetchLines++;

                            // ff limits the host-variable index i. It is the reader's field count
                            // when that is smaller than s, otherwise the full length of the
                            // host-variable array.
                            if (datareader.FieldCount < s)
                            {
                                ff = datareader.FieldCount;
                            }
                            else
                            {
                                ff = zaSqlBlock.zsHostVars.Length;
                            }
                        }
                        else if (zaInstanceCode == 3)
                        {
                            // cursor無し 
                            if (unit.atsDataIndex >= unit.atsDataRowLines)
                            {
                                // Same rule as the reader branch. On the first slot the index is
                                // also moved past the row count, and the cap applied before the
                                // row loop on the next call brings it back to the row count.
                                if (j == 0)
                                {
                                    eod = true;
                                    unit.atsDataIndex++;
                                }
                                break;
                            }

                            // The row is taken at the current index and the index advanced in the
                            // same step, so atsDataIndex points at the next unread row. The row is
                            // also kept in atsDataRow.
                            datarow = dt.Rows[ unit.atsDataIndex++ ];
                            q = datarow.ItemArray.Length;
                            zsFetchLines++;
                            unit.atsDataRow = datarow;

                            // For a DataTable, ff is the smaller of the table's column count and
                            // the host-variable array length.
                            if (datarow.Table.Columns.Count < zaSqlBlock.zsHostVars.Length)
                            {
                                ff = datarow.Table.Columns.Count;
                            }
                            else
                            {
                                ff = zaSqlBlock.zsHostVars.Length;
                            }
                        }
                    }
                    catch (DbException e)
                    {
                        // An exception while reading the row is reported but not returned. The
                        // host-variable loop below still runs with whatever values ff and q hold.
                        yerrmsg(zarcb, ref zaSqlBlock, e, 0, false);
                    }
                    catch (Exception e)
                    {
                        yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                    }

                    // The three indexes restart for every row, so host variables are matched to
                    // columns afresh in each slot.
                    i = 0;
                    r = 0;
                    n = 0;

                    // host変数に値を入れる処理 
                    for (
                            ;
                            i < ff && n < q;
                            i++
                        )
                    {
                        // Non-output entries are skipped and counted in r, so n = i - r maps host
                        // variable i onto its result column: with flags [128, 0, 128], i = 2 gives
                        // r = 1 and column n = 1. The n < q test in the loop condition sees the n
                        // set on the previous pass.
                        if (zaSqlBlock.zsHostVars[i].SqlHostVarFlag != 128)
                        {
                            r++;
                            continue;
                        }
                        n = i - r;

                        // SqlHostVarNumber and SqlIndicatorNumber are 1-based. After subtracting
                        // 1, an indicator number of 0 gives w = -1, which the indicator steps
                        // below treat as no indicator.
                        v = zaSqlBlock.zsHostVars[i].SqlHostVarNumber - 1;
                        w = (int)zaSqlBlock.zsHostVars[i].SqlIndicatorNumber - 1;

                        // Each host variable holds one element per row slot, so the destination is
                        // the base offset plus j element lengths: Offset 100 and Length 10 put
                        // slot j = 2 at byte 120. Character types replace t with the offset
                        // returned by ysetcharinf2.
                        t = zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Offset + j * zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Length;

                        // Null detection uses IsDBNull for a reader and a DBNull.Value comparison
                        // for a DataRow. Unlike the conversion errors further down, a failure here
                        // ends the whole call with -1.
                        isDBNull = false;
                        try
                        {
                            //NULLチェック 
                            if (zaInstanceCode == 2)
                            {
                                isDBNull = datareader.IsDBNull(n);
                            }
                            else
                            {
                                if (datarow[n] == DBNull.Value)
                                {
                                    isDBNull = true;
                                }
                            }
                        }
                        catch (DbException e)
                        {
                            // エラー情報の設定 
                            yerrmsg(zarcb, ref zaSqlBlock, e, 0, false);
                            return -1;
                        }
                        catch (Exception e)
                        {
                            // エラー情報の設定 
                            yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                            return -1;
                        }


                        // A NULL column still leaves a defined value in storage. Decimal types get
                        // zero through yconv10, the other handled types are filled with zero
                        // bytes, and the indicator is set to -1 when one exists.
                        if (isDBNull == true)
                        {
                            // Each decimal type code passes its own mode number to yconv10, the
                            // same pairing the non-null decimal path uses, with nwork set to 0.
                            switch (zaSqlBlock.zsSUHostVars[(int)v].SqlTipb & 255u)
                            {
                                case 49:
                                    nwork = 0.0m;
                                    yconv10(zarcb, ref zaSqlBlock, 7,
                                            zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb, ref nwork);
                                    break;
                                case 51:
                                    nwork = 0.0m;
                                    yconv10(zarcb, ref zaSqlBlock, 9,
                                            zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb, ref nwork);
                                    break;
                                case 50:
                                    nwork = 0.0m;
                                    yconv10(zarcb, ref zaSqlBlock, 6,
                                            zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb, ref nwork);
                                    break;
                                case 52:
                                    nwork = 0.0m;
                                    yconv10(zarcb, ref zaSqlBlock, 8,
                                            zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb, ref nwork);
                                    break;
                                case 65:
                                    nwork = 0.0m;
                                    yconv10(zarcb, ref zaSqlBlock, 10,
                                            zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb, ref nwork);
                                    break;
                                default:
                                    // z is the number of bytes to clear: the element length for
                                    // types 35, 37 and 83, or the length returned by ysetcharinf2
                                    // for the character types.
                                    switch (zaSqlBlock.zsSUHostVars[(int)v].SqlTipb & 255u)
                                    {
                                        case 35:
                                        case 37:
                                        case 83:
                                            z = zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Length;
                                            break;

                                        case 129:
                                        case 131:
                                        case 132:
                                        case 133:
                                        case 134:
                                        case 145:
                                        case 147:
                                        case 148:
                                        case 149:
                                        case 150:
                                            // ysetcharinf2 takes the 1-based row number j + 1 and
                                            // returns the data offset t, the byte count z and the
                                            // buffer size cc. The zero fill after this switch then
                                            // uses that t and z.
                                            SQLEncoding.ysetcharinf2(zarcb, zaSqlCnn.atsSqlOpeOptions, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb & 255u, zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL, out t, out z, out cc, j + 1);
                                            break;
                                    }

                                    // NULLの時は、init！　
                                    ByteBlock.Set(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, (byte)0, z);
                                    break;
                            }

                            // For varying character types, the 2- or 4-byte length field just
                            // before t is also zeroed according to the width of each type.
                            switch (zaSqlBlock.zsSUHostVars[(int)v].SqlTipb & 255u)
                            {
                                // These offsets count back from the t that ysetcharinf2 set in the
                                // default branch above.
                                case 131:
                                case 132:
                                case 147:
                                case 148:
                                    ByteBlock.Set(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t - 2, (byte)0, 2);
                                    break;
                                case 133:
                                case 134:
                                case 149:
                                case 150:
                                    ByteBlock.Set(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t - 4, (byte)0, 4);
                                    break;
                            }

                            // Indicator slots take 2 bytes per row, placed at the indicator
                            // variable's offset plus this host variable's SqlIndicatorRelOffset:
                            // offset 40, relative offset 4 and j = 1 give byte 46.
                            if (w >= 0)
                            {
                                o = zaSqlBlock.zsSUHostVars[w].SqlHostVarCOBOL.Offset + zaSqlBlock.zsHostVars[i].SqlIndicatorRelOffset + (int)(j) * 2;
                                // -1 is written in BitConverter byte order; the non-null path
                                // clears the same 2 bytes to 0.
                                yBuff = BitConverter.GetBytes((short)(-1));
                                ByteBlock.Copy(zaSqlBlock.zsSUHostVars[w].SqlHostVarCOBOL.Block, o, yBuff, 0, 2);
                            }
                        }
                        else
                        {
                            // Non-null values are converted according to the low 8 bits of
                            // SqlTipb. Codes not listed here write nothing to the value but still
                            // clear the indicator at the end.
                            switch (zaSqlBlock.zsSUHostVars[(int)v].SqlTipb & 255u)
                            {
                                case 129:
                                case 131:
                                case 132:
                                case 133:
                                case 134:
                                case 145:
                                case 147:
                                case 148:
                                case 149:
                                case 150:
                                    // As in the NULL path, ysetcharinf2 supplies t, z and cc for
                                    // row j + 1. aa then collects the data length that is written
                                    // to the varying length field after conversion.
                                    SQLEncoding.ysetcharinf2(zarcb, zaSqlCnn.atsSqlOpeOptions, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb & 255u, zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL, out t, out z, out cc, j + 1);
                                    aa = 0;
                                    bb = 0;
                                    // Types 145 and 147 to 150 use the national-character path;
                                    // types 129 and 131 to 134 use the single-byte path further
                                    // down.
                                    switch (zaSqlBlock.zsSUHostVars[(int)v].SqlTipb & 255u)
                                    {
                                        case 145:
                                        case 147:
                                        case 148:
                                        case 149:
                                        case 150:
                                            try
                                            {
                                                if (zaInstanceCode == 2)
                                                {
                                                    // The string is encoded as UTF-16 when LIACODE is 0
                                                    // or 1, otherwise with the runtime's default
                                                    // encoding. A DataRow value is cast to string, so a
                                                    // non-string value throws and is reported.
                                                    if (zarcb.RCBWCILI.ILILIAA.LIACODE == 0 || zarcb.RCBWCILI.ILILIAA.LIACODE == 1)
                                                    {
                                                        dstnchar = System.Text.Encoding.Unicode.GetBytes(datareader.GetString(n));
                                                    }
                                                    else
                                                    {
                                                        dstnchar = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes(datareader.GetString(n));
                                                    }
                                                }
                                                else if (zarcb.RCBWCILI.ILILIAA.LIACODE == 0 || zarcb.RCBWCILI.ILILIAA.LIACODE == 1)
                                                {
                                                    dstnchar = System.Text.Encoding.Unicode.GetBytes((string)datarow[n]);
                                                }
                                                else
                                                {
                                                    dstnchar = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes((string)datarow[n]);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // A conversion failure is reported with code 1 and
                                                // this host variable is skipped, so its storage and
                                                // indicator keep what they held.
                                                yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);                                          
                                                continue;
                                            }

                                            // ysetpadnchar builds the padded bytes from the
                                            // encoded string and sets aa, which becomes the length
                                            // stored for varying types.
                                            srcputbuff = ysetpadnchar(zarcb, ref zaSqlBlock, zaSqlCnn, z, dstnchar, out aa);

                                            // Exactly z bytes are copied, so the whole field is
                                            // overwritten for a non-null national value.
                                            ByteBlock.Copy(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, srcputbuff, 0, z);

                                            break;
                                        case 129:
                                        case 131:
                                        case 132:
                                        case 133:
                                        case 134:
                                            // When option 20 equals 1, nonUnicodeRead makes the
                                            // code below fetch the column as bytes in a
                                            // non-Unicode form rather than as a .NET string.
                                            bool nonUnicodeRead = false;
                                            if (zaSqlCnn.atsSqlOpeOptions.ContainsKey(20u)
                                                && 1 == zaSqlCnn.atsSqlOpeOptions[20u])
                                                nonUnicodeRead = true;

                                            // The raw-byte path is tried when nonUnicodeRead is
                                            // set, or when option 8 is absent or equals 1. With
                                            // option 8 present and different from 1 and
                                            // nonUnicodeRead off, the value goes straight to the
                                            // string copy further down.
                                            if (nonUnicodeRead
                                                || false == zaSqlCnn.atsSqlOpeOptions.ContainsKey(8u)
                                                || (zaSqlCnn.atsSqlOpeOptions.ContainsKey(8u)
                                                    && zaSqlCnn.atsSqlOpeOptions[8u] == 1))
                                            {
                                                obj = null;
                                                try
                                                {

                                                    // The column is read as an object only under the
                                                    // option-8 condition. With nonUnicodeRead alone, obj
                                                    // stays null and the byte conversion below supplies
                                                    // it.
                                                    if ((false == zaSqlCnn.atsSqlOpeOptions.ContainsKey(8u))
                                                        || (zaSqlCnn.atsSqlOpeOptions.ContainsKey(8u) 
                                                            && zaSqlCnn.atsSqlOpeOptions[8u] == 1))
                                                    {
                                                        if (zaInstanceCode == 2)
                                                        {
                                                            obj = datareader.GetValue(n);
                                                        }
                                                        else
                                                        {
                                                            obj = datarow[n];
                                                        }
                                                    }
                                                    // A value that already arrives as byte[] is kept as
                                                    // it is. Otherwise bytes are produced only when
                                                    // nonUnicodeRead is set, and a plain string falls
                                                    // through to the string copy.
                                                    if ( !(obj is byte[]))
                                                    {
                                                        if (nonUnicodeRead)
                                                        {
                                                            if (zaInstanceCode == 2)
                                                            {
                                                                if (datareader as System.Data.SqlClient.SqlDataReader != null)
                                                                {
                                                                    System.Data.SqlClient.SqlDataReader objSqlReader = (System.Data.SqlClient.SqlDataReader)datareader;
                                                                    // For SqlClient readers,
                                                                    // SqlString.GetNonUnicodeBytes encodes the value
                                                                    // using the SqlString's own code page; other
                                                                    // providers fall back to
                                                                    // System.Text.Encoding.Default.
                                                                    obj = objSqlReader.GetSqlString(n).GetNonUnicodeBytes();
                                                                }
                                                                else
                                                                {
                                                                    obj = System.Text.Encoding.Default.GetBytes(datareader.GetString(n));
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A DataRow carries no provider code page, so the
                                                                // encoding comes from the ANSI code page of the
                                                                // table's Locale.
                                                                int ansiCodePage = new CultureInfo(datarow.Table.Locale.LCID).TextInfo.ANSICodePage;
                                                                var encoding = System.Text.Encoding.GetEncoding(ansiCodePage);
                                                                obj = encoding.GetBytes(datarow[n].ToString());
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);                                           
                                                    continue;
                                                }
                                                // Byte values are copied raw. ll is the target
                                                // length, halved from cc when LIACODE is 0, and aa
                                                // is the number of bytes actually copied. With cc 20
                                                // and LIACODE 0, ll is 10, so a 7-byte value copies
                                                // 7 bytes, zero-fills 3, and gives aa = 7.
                                                if (obj is byte[])
                                                {
                                                    if(zarcb.RCBWCILI.ILILIAA.LIACODE == 0)
                                                    {
                                                        ll = cc/2;
                                                    }
                                                    else
                                                    {
                                                         ll = cc;
                                                    }

                                                    if (ll < ((byte[])obj).Length)
                                                    {
                                                        aa = (int)ll;
                                                    }
                                                    else
                                                    {
                                                        aa = ((byte[])obj).Length;
                                                    }

                                                    ByteBlock.Copy(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, (byte[])obj, 0, aa);
                                                    // In this raw path the rest of the ll bytes is
                                                    // filled with zero bytes, not spaces.
                                                    if (ll > aa)
                                                    {
                                                        ByteBlock.Set(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t + aa, (byte)0, (int)(ll - aa));
                                                    }
                                                    // This break leaves only the inner type switch, so
                                                    // the varying length handling after it still runs
                                                    // with aa.
                                                    break;
                                                }
                                            }

                                            // Strings are copied through a cc-byte buffer, in
                                            // UTF-8 when LIACODE is 0 and in the runtime's default
                                            // encoding otherwise. The two branches differ only in
                                            // encoding, the PCBBAZURE trim and an end-of-buffer
                                            // test.
                                            if(zarcb.RCBWCILI.ILILIAA.LIACODE == 0)
                                            {
                                                // dstputbuff is a new zeroed buffer of cc bytes for
                                                // each value, which lets a zero byte mark the end of
                                                // a shorter string in the copy loop.
                                                dstputbuff = new byte[cc];
                                                try
                                                {

                                                    if (zaInstanceCode == 2)
                                                    {
                                                        obj = datareader.GetValue(n);
                                                    }
                                                    else
                                                    {
                                                        obj = datarow[n];
                                                    }

                                                    // DateTime values become text with atsDateTimeFormat
                                                    // when it is set and non-empty, otherwise with the
                                                    // runtime culture's DateTimeFormat. A
                                                    // FormatException is reported as -999999008 and this
                                                    // host variable is skipped.
                                                    if (obj is System.DateTime)
                                                    {
                                                        if (zaSqlCnn.atsDateTimeFormat != null
                                                            && "" != zaSqlCnn.atsDateTimeFormat)
                                                        {
                                                            dstnchar = System.Text.Encoding.UTF8.GetBytes(((System.DateTime)obj).ToString(zaSqlCnn.atsDateTimeFormat));
                                                        }
                                                        else
                                                        {
                                                            dstnchar = System.Text.Encoding.UTF8.GetBytes(((System.DateTime)obj).ToString(Pelvitia.COBOL.Runtime.Environment.Culture.CultureInfo.DateTimeFormat));
                                                        }
                                                    }
                                                    else if (zarcb.RCBWPCBA.PCBBAZURE)
                                                    {
                                                        // AZURE専用動作の場合
                                                        // null終端表示の固定長項目を含む場合は、末尾のnull文字除去を実施
                                                        string sqlCharL = ((string)obj).TrimEnd(null);
                                                        // TrimEnd(null) removes trailing white-space
                                                        // characters. If that leaves an empty string, the
                                                        // untrimmed value is kept, so an all-blank value is
                                                        // copied as it came.
                                                        if (null == sqlCharL || "" == sqlCharL)
                                                        {
                                                            sqlCharL = ((string)obj);
                                                        }

                                                        dstnchar = System.Text.Encoding.UTF8.GetBytes(sqlCharL);
                                                    }
                                                    else
                                                    {
                                                        // A non-string value makes this cast throw; that is
                                                        // reported with code 1 and the variable is skipped.
                                                        dstnchar = System.Text.Encoding.UTF8.GetBytes((string)obj);
                                                    }
                                                } catch (FormatException) {
                                                    yerrmsg(zarcb, ref zaSqlBlock, null, - 999999008, false);                                       
                                                    continue;
                                                } catch (Exception e) {
                                                    yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);                                       
                                                    continue;
                                                }

                                                // それぞれの配列でCOPYする方が長いものに依存して状態が
                                                // 変わるので、その対応
                                                if (dstputbuff.Length >= dstnchar.Length)
                                                {
                                                    // The copy count is the shorter of the two lengths,
                                                    // so an encoded string longer than cc is cut at cc
                                                    // bytes. A shorter one leaves the rest of the buffer
                                                    // zero.
                                                    ByteBlock.Copy(dstputbuff, dstnchar, (int)dstnchar.Length);
                                                }
                                                else
                                                {
                                                    ByteBlock.Copy(dstputbuff, dstnchar, (int)dstputbuff.Length);
                                                }

                                                // Bytes go into storage one at a time up to z. From
                                                // the first zero byte, or once the buffer is
                                                // exhausted, the rest of the field is filled with
                                                // spaces. Each copied byte adds 1 to aa, so aa ends
                                                // as the data length without padding.
                                                for (bb = 0; bb < z; bb++)
                                                {
                                                    if (dstputbuff[bb] == 0)
                                                    {
                                                        for (; bb < z; bb++)
                                                        {
                                                            zaSqlBlock.zsSUHostVars[ (int)v].SqlHostVarCOBOL.Block [t + bb ]
                                                                 = (byte)' ';
                                                        }
                                                        break;
                                                    }

                                                    if (bb >= dstputbuff.Length)
                                                    {
                                                        for (; bb < z; bb++)
                                                        {
                                                            zaSqlBlock.zsSUHostVars[ (int)v].SqlHostVarCOBOL.Block [t + bb ]
                                                                 = (byte)' ';
                                                        }
                                                        break;
                                                    }
                                                    // 転送バッファに文字列が入っている間 
                                                    zaSqlBlock.zsSUHostVars[ (int)v].SqlHostVarCOBOL.Block [t + bb ]
                                                        = dstputbuff[bb];
                                                    aa++;
                                                }
                                                // A nonzero byte still left at index bb means the
                                                // value did not fit in z bytes, so -999999005 is
                                                // reported while the cut value stays in storage.
                                                // With z = 5 and the 7-byte value ABCDEFG, storage
                                                // holds ABCDE and the byte F triggers the code.
                                                if (bb < dstnchar.Length && dstnchar[bb] != 0)
                                                {
                                                    yerrmsg(zarcb, ref zaSqlBlock, null, -999999005, false);
                                                }
                                            } else {
                                                // 日本固定
                                                dstputbuff = new byte[cc];
                                            
                                                // Same sequence as the UTF-8 branch, using the
                                                // runtime's default encoding for both DateTime text
                                                // and strings.
                                                try
                                                {
                                                    if (zaInstanceCode == 2)
                                                    {
                                                        obj = datareader.GetValue(n);
                                                    }
                                                    else
                                                    {
                                                        obj = datarow[n];
                                                    }

                                                    if (obj is System.DateTime)
                                                    {
                                                        if (zaSqlCnn.atsDateTimeFormat != null
                                                            && "" != zaSqlCnn.atsDateTimeFormat)
                                                        {
                                                            dstnchar = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes(((System.DateTime)obj).ToString(zaSqlCnn.atsDateTimeFormat));
                                                        }
                                                        else
                                                        {
                                                            dstnchar = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes(((System.DateTime)obj).ToString(Pelvitia.COBOL.Runtime.Environment.Culture.CultureInfo.DateTimeFormat));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dstnchar = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes((string)obj);                                                    
                                                    }
                                                } catch (FormatException) {
                                                    yerrmsg(zarcb, ref zaSqlBlock, null, - 999999008, false);                                       
                                                    continue;
                                                } catch (Exception e) {
                                                    yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);                                       
                                                    continue;
                                                }

                                                // それぞれの配列でCOPYする方が長いものに依存して状態が
                                                // 変わるので、その対応
                                                if (dstputbuff.Length >= dstnchar.Length)
                                                {
                                                    ByteBlock.Copy(dstputbuff, dstnchar, (int)dstnchar.Length);
                                                }
                                                else
                                                {
                                                    ByteBlock.Copy(dstputbuff, dstnchar, (int)dstputbuff.Length);
                                                }

                                                // Padding starts only at the first zero byte. This
                                                // loop reads dstputbuff[bb] for every bb below z, so
                                                // cc must be at least z here.
                                                for (bb = 0; bb < z; bb++)
                                                {
                                                    if (dstputbuff[bb] == 0)
                                                    {
                                                        for (;bb < z; bb++)
                                                        {
                                                            zaSqlBlock.zsSUHostVars[ (int)v].SqlHostVarCOBOL.Block [t + bb ]
                                                                 = (byte)' ';
                                                        }
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        // 転送バッファに文字列が入っている間 
                                                        zaSqlBlock.zsSUHostVars[ (int)v].SqlHostVarCOBOL.Block [t + bb ]
                                                            = dstputbuff[bb];
                                                        aa++;
                                                    }
                                                }
                                    
                                                // Same overflow test as the UTF-8 branch, with the
                                                // same code and the cut value kept.
                                                if (bb < dstnchar.Length && dstnchar[bb] != 0)
                                                {
                                                    yerrmsg(zarcb, ref zaSqlBlock, null, -999999005, false);
                                                }
                                            }
                                            break;
                                    }

                                    // ＵＴＦ－１６の場合、バイト数を２で除算して文字数にする。
                                    if (aa > 0)
                                    {
                                        switch (zaSqlBlock.zsSUHostVars[(int)v].SqlTipb & 255u)
                                        {
                                            case 147:
                                            case 148:
                                            case 149:
                                            case 150:
                                                // For example, 6 bytes of UTF-16 data give a stored
                                                // length of 3.
                                                aa = aa / 2;
                                                break;
                                        }
                                    }

                                    // 可変長文字型 
                                    switch (zaSqlBlock.zsSUHostVars[(int)v].SqlTipb & 255u)
                                    {
                                        // Types 131 and 147 store the length as a 2-byte value in
                                        // BitConverter order at t - 2, and 133 and 149 store a
                                        // 4-byte value at t - 4. These are the same positions
                                        // zeroed for NULL values.
                                        case 131:
                                        case 147:
                                            yBuff = BitConverter.GetBytes((short)aa);
                                            ByteBlock.Copy(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t - 2, yBuff, 0, 2);
                                            break;
                                        case 133:
                                        case 149:
                                            whbyte2 = BitConverter.GetBytes(aa);
                                            ByteBlock.Copy(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t - 4, whbyte2, 0, 4);
                                            break;
                                        // Types 132 and 148 write the same 2-byte length with its
                                        // bytes reversed: on a little-endian machine, aa = 3 gives
                                        // 03 00 from BitConverter, stored as 00 03.
                                        case 132:
                                        case 148:
                                            yBuff = BitConverter.GetBytes((short)aa);
                                            // ビッグエンディアンに変更
                                            for (int nn=0;nn<2;nn++)
                                            {
                                                zaSqlBlock.zsSUHostVars[ (int)v].SqlHostVarCOBOL.Block [t - 2 + nn ]
                                                    = yBuff[1 - nn];
                                            }
                                            break;
                                        case 134:
                                        case 150:
                                            // ビッグエンディアンに変更
                                            whbyte2 = BitConverter.GetBytes(aa);
                                            // The 4-byte variant reverses all four bytes, so on a
                                            // little-endian machine aa = 3 is stored as 00 00 00
                                            // 03.
                                            for (int nn=0;nn<4;nn++)
                                            {
                                                zaSqlBlock.zsSUHostVars[ (int)v].SqlHostVarCOBOL.Block [t - 4 + nn ]
                                                    = whbyte2[3 - nn];
                                            }
                                            break;
                                    }
                                    break;

                                case 35:
                                    // Type 35 picks the integer width from the element length: 2
                                    // bytes as short, 4 as int, and any other length as an 8-byte
                                    // long, each written in BitConverter order. Convert throws on
                                    // out-of-range values, which is reported and skips the
                                    // variable.
                                    if (zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Length == 2)
                                    {
                                        try
                                        {
                                            //short
                                            if (zaInstanceCode == 2)
                                            {
                                                yBuff = BitConverter.GetBytes(Convert.ToInt16(datareader.GetValue(n)));
                                            }
                                            else if (zaInstanceCode == 3)
                                            {
                                                yBuff = BitConverter.GetBytes(Convert.ToInt16(datarow[n]));
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                                        
                                            continue;
                                        }

                                        ByteBlock.Copy(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, yBuff, 0, 2);
                                    }
                                    else if (zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Length == 4)
                                    {
                                        try
                                        {
                                            //int
                                            if (zaInstanceCode == 2)
                                            {
                                                whbyte2 = BitConverter.GetBytes(Convert.ToInt32(datareader.GetValue(n)));
                                            }
                                            else if (zaInstanceCode == 3)
                                            {
                                                whbyte2 = BitConverter.GetBytes(Convert.ToInt32(datarow[n]));
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                                        
                                            continue;
                                        }

                                        ByteBlock.Copy(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, whbyte2, 0, 4);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // long 
                                            if (zaInstanceCode == 2)
                                            {
                                                whbyte3 = BitConverter.GetBytes(Convert.ToInt64(datareader.GetValue(n)));
                                            }
                                            else if (zaInstanceCode == 3)
                                            {
                                                whbyte3 = BitConverter.GetBytes(Convert.ToInt64(datarow[n]));
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                                        
                                            continue;
                                        }

                                        ByteBlock.Copy(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, whbyte3, 0, 8);
                                    }
                                    break;
                                case 37:
                                    // Type 37 uses the same widths and conversions as type 35 but
                                    // stores the bytes reversed. For example, 258 as a 2-byte
                                    // value comes out of BitConverter as 02 01 on a little-endian
                                    // machine and is stored as 01 02.
                                    if (zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Length == 2)
                                    {
                                        try
                                        {
                                            //ushort
                                            if (zaInstanceCode == 2)
                                            {
                                                yBuff = BitConverter.GetBytes(Convert.ToInt16(datareader.GetValue(n)));
                                            }
                                            else if (zaInstanceCode == 3)
                                            {
                                                yBuff = BitConverter.GetBytes(Convert.ToInt16(datarow[n]));
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                                        
                                            continue;
                                        }

                                        // Storage byte k receives converted byte width-1-k; the 4-
                                        // and 8-byte loops below follow the same pattern.
                                        for (int nn=0;nn<2;nn++)
                                        {
                                            zaSqlBlock.zsSUHostVars[ (int)v].SqlHostVarCOBOL.Block [t + nn ]
                                                = yBuff[1 - nn];
                                        }
                                    }
                                    else if (zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Length == 4)
                                    {
                                        try
                                        {
                                            //uint
                                            if (zaInstanceCode == 2)
                                            {
                                                whbyte2 = BitConverter.GetBytes(Convert.ToInt32(datareader.GetValue(n)));
                                            }
                                            else if (zaInstanceCode == 3)
                                            {
                                                whbyte2 = BitConverter.GetBytes(Convert.ToInt32(datarow[n]));
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                                        
                                            continue;
                                        }

                                        for (int nn=0;nn<4;nn++)
                                        {
                                            zaSqlBlock.zsSUHostVars[ (int)v].SqlHostVarCOBOL.Block [t + nn ]
                                                = whbyte2[3 - nn];
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            //ulong
                                            if (zaInstanceCode == 2)
                                            {
                                                whbyte3 = BitConverter.GetBytes(Convert.ToInt64(datareader.GetValue(n)));
                                            }
                                            else if (zaInstanceCode == 3)
                                            {
                                                whbyte3 = BitConverter.GetBytes(Convert.ToInt64(datarow[n]));
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                                        
                                            continue;
                                        }

                                        for (int nn=0;nn<8;nn++)
                                        {
                                            zaSqlBlock.zsSUHostVars[ (int)v].SqlHostVarCOBOL.Block [t + nn ]
                                                = whbyte3[7 - nn];
                                        }
                                    }
                                    break;
                                case 49:
                                case 50:
                                case 51:
                                case 52:
                                case 65:
                                    // Decimal types are read through Convert.ToDecimal and written
                                    // by yconv10, which gets a mode number chosen by type code and
                                    // the target offset t.
                                    try
                                    {
                                        // decimal 
                                        if (zaInstanceCode == 2)
                                        {
                                            nwork = Convert.ToDecimal(datareader.GetValue(n));
                                        }
                                        else if (zaInstanceCode == 3)
                                        {
                                            nwork = Convert.ToDecimal(datarow[n]);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                                    
                                        continue;
                                    }

                                    // decimal は１バイトゾーン，パック指定だけか，３バイトだけなので,
                                    // SqlSqlLength指定が正しくても、内部処理には無関係 
                                    switch (zaSqlBlock.zsSUHostVars[(int)v].SqlTipb & 255u)
                                    {
                                        case 49:
                                            yconv10(zarcb, ref zaSqlBlock, 7,
                                                    zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb, ref nwork);
                                            break;
                                        case 51:
                                            yconv10(zarcb, ref zaSqlBlock, 9,
                                                    zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb, ref nwork);
                                            break;
                                        case 50:
                                            yconv10(zarcb, ref zaSqlBlock, 6,
                                                    zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb, ref nwork);
                                            break;
                                        case 52:
                                            yconv10(zarcb, ref zaSqlBlock, 8,
                                                    zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb, ref nwork);
                                            break;
                                        case 65:
                                            yconv10(zarcb, ref zaSqlBlock, 10,
                                                    zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, zaSqlBlock.zsSUHostVars[(int)v].SqlTipb, ref nwork);
                                            break;
                                    }
                                    break;
                                case 83:
                                    // B52b is first sized by cc, but the conversion below replaces
                                    // it with 4 or 8 bytes, and that new length decides how many
                                    // bytes are copied.
                                    B52b = new byte[cc];
                                    try
                                    {
                                        //float,double
                                        // ※SQLSERVER はPEDしかないので補正 
                                        if ((zaSqlBlock.zsSUHostVars[(int)v].SqlTipb >> 16 & 0xFF) == 21)
                                        {
                                            if (zaInstanceCode == 2)
                                            {
                                                B52b = BitConverter.GetBytes(Convert.ToSingle(datareader.GetValue(n)));
                                            }
                                            else if (zaInstanceCode == 3)
                                            {
                                                B52b = BitConverter.GetBytes(Convert.ToSingle(datarow[n]));
                                            }
                                        }
                                        else
                                        {
                                            if (zaInstanceCode == 2)
                                            {
                                                B52b = BitConverter.GetBytes(Convert.ToDouble(datareader.GetValue(n)));
                                            }
                                            else if (zaInstanceCode == 3)
                                            {
                                                B52b = BitConverter.GetBytes(Convert.ToDouble(datarow[n]));
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                                    
                                        continue;
                                    }
                                    //PEDの場合は型を判定しなくていいのでsizeによって判定する 
                                    ByteBlock.Copy(zaSqlBlock.zsSUHostVars[(int)v].SqlHostVarCOBOL.Block, t, B52b, 0, B52b.Length);
                                    break;
                            }
                            // A converted value clears its 2-byte indicator slot to 0, the same
                            // position where the NULL path writes -1.
                            if (w >= 0)
                            {
                                o = zaSqlBlock.zsSUHostVars[w].SqlHostVarCOBOL.Offset + zaSqlBlock.zsHostVars[i].SqlIndicatorRelOffset + (int)(j) * 2;
                                ByteBlock.Set(zaSqlBlock.zsSUHostVars[w].SqlHostVarCOBOL.Block, o, (byte)0, 2);
                            }
                        }
                    }
                }                               

                // This is reached only when the first slot of the block found no row. Code 100 is
                // reported after the row loop and 0 returned, and the finally block still passes
                // on the fetch count.
                if (eod)
                {
                    yerrmsg(zarcb, ref zaSqlBlock, null, 100, false);
                    return 0;
                }
                // wkOptVal receives the value of option 16. The condition is evaluated left to
                // right, so Read is called only when all earlier tests hold, and a successful Read
                // leaves the reader on that extra row.
                uint wkOptVal = 0;
                if (zaSqlBlock.zsStatementCode == 5 && rowlines == 1 && zaSqlCnn.atsSqlOpeOptions.TryGetValue(16u, out wkOptVal ) && 1 == wkOptVal && datareader.Read())
                {   
                    // 取得行数が1行設定でパフォーマンス改善設定が有効の場合、
                    // 次の行が存在すれば、 -811エラーを設定する
                    // このチェックの為に、1回余分に読みに行く為、パフォーマンス測定時は
                    // 本オプションの設定は、しないこと                     
                    yerrmsg(zarcb, ref zaSqlBlock, null, -811, false);
                }
            }
            finally
            {
                // The fetch count is passed with selector 3 on every exit from the try, including
                // error returns, so it reflects the rows actually read rather than rowlines.
                SQLComproc.ysetSqlerrd(zsFetchLines, ref zaSqlBlock, 3);
            }
            // Conversion errors for single host variables are reported through yerrmsg, but they
            // do not change this return value of 0.
            return (0);
        }
    }
}
