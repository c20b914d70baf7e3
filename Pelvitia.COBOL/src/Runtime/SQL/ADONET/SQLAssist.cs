/*
 * Turns embedded-SQL statements from the COBOL runtime into ADO.NET commands and runs cursor work
 * on them. ychgsql takes the statement text from the statement block or from a host variable. It
 * has ychgsqlprm swap each ? outside quotes for the provider's parameter marker, then classifies
 * the text into tsStatementCode on the per-thread SqlThreadInfo held in zarcb.RCBWODBC.
 * ysetopencursor reads that text and code to open a cursor, either filling a DataTable that keeps
 * the current row and its key columns or opening a DataReader. yexecimm refuses to run while a
 * DataReader is open; it rewrites a positioned UPDATE or DELETE into a statement matched on the
 * fetched row's column values, using the table, row and update flag that the fill path sets, and
 * yclrcursor releases what the open created.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Pelvitia.COBOL.Runtime.ProgramControl;
using static Pelvitia.COBOL.Runtime.SQL.SQLCommon;



namespace Pelvitia.COBOL.Runtime.SQL.ADONET;
public static partial class SQLAssist
{
    /// <summary>
    /// Reports whether WHERE CURRENT OF appears anywhere in the text, with any whitespace between
    /// the words; the match ignores case, so upper-casing first does not change the result, and a
    /// null string throws at ToUpper. ychgsql uses it to decide whether an UPDATE or DELETE is
    /// positioned, and yexecimm uses it before cutting the clause off.
    /// </summary>
    internal static bool ychkwherecurrentof(string zacheckstring)
    {
        string lWorkstr;

        lWorkstr = zacheckstring.ToUpper().Trim();
        Regex regexp = new("WHERE\\s+CURRENT\\s+OF\\s*", RegexOptions.IgnoreCase);
        if (regexp.IsMatch(lWorkstr))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Releases the ADO.NET objects a cursor open left in the unit and resets its row, table and
    /// reader references so the unit can be opened again. What happens to the adapter depends on
    /// atsCursorPrepareState: at 2 the adapter and its commands are disposed, while at 3 only the
    /// select command is rebuilt and the adapter is kept. Returns YCOB_EC_SUCCESS, or
    /// YCOB_EC_SYSERROR after reporting any exception through yerrmsg; on error the row, table and
    /// reader fields keep their old references.
    /// </summary>
    public static int yclrcursor(
                                 RCB        zarcb,          //RCB
                                 ref SqlBlock   zaSqlBlock,     //SQLBLOCKエリア
                                 SqlCnn     zaSqlCnn,       //SQLDB2接続ワーク
                                 SqlUnit    zaSqlUnit       //SQLカーソルユニット
                                )

    {
        try
        {
            if (zaSqlUnit.atsDataTable is not null)
            {
                // Clear empties the rows before Dispose; the field itself is set to null only
                // after the try block succeeds.
                zaSqlUnit.atsDataTable.Clear();
                zaSqlUnit.atsDataTable.Dispose();
            }

            if (zaSqlUnit.atsDataReader is not null)
            {
                //連結DataReder、キャンセルを行なって下さい
                zaSqlUnit.atsDataAdapter.SelectCommand.Cancel();

                zaSqlUnit.atsDataReader.Close();
                zaSqlUnit.atsDataReader.Dispose();
            }
            if (zaSqlUnit.atsPrimaryKey is not null)
            {
                // The key names and types are rebuilt by the next open that takes the DataTable
                // path, so they are dropped here.
                zaSqlUnit.atsPrimaryKey = null;
            }

            if (zaSqlUnit.atsDataType is not null)
            {
                zaSqlUnit.atsDataType = null;
            }


            if (zaSqlUnit.atsCursorPrepareState == 2)
            {
                if (zaSqlUnit.atsDataAdapter is not null)
                {
                    if (zaSqlUnit.atsDataAdapter.UpdateCommand is not null)
                    {
                        zaSqlUnit.atsDataAdapter.UpdateCommand.Dispose();
                    }
                    if (zaSqlUnit.atsDataAdapter.DeleteCommand is not null)
                    {
                        zaSqlUnit.atsDataAdapter.DeleteCommand.Dispose();
                    }
                    if (zaSqlUnit.atsDataAdapter.SelectCommand is not null)
                    {
                        zaSqlUnit.atsDataAdapter.SelectCommand.Dispose();
                    }
                    zaSqlUnit.atsDataAdapter.Dispose();
                }
                // Resetting to 0 makes ysetopencursor call ychkCursorType again on the next open
                // instead of reusing the stored classification.
                zaSqlUnit.atsFORUPDATEFlg = 0;
            }
            else if (zaSqlUnit.atsCursorPrepareState == 3)
            {
                // The old command's text and timeout are saved before Dispose so that the
                // replacement, created from the unit's connection, runs the same statement with
                // the same timeout.
                var lSqlCommandText = zaSqlUnit.atsDataAdapter.SelectCommand.CommandText;
                var lCLRCommandTimeout = zaSqlUnit.atsDataAdapter.SelectCommand.CommandTimeout;
                zaSqlUnit.atsDataAdapter.SelectCommand.Dispose();

                zaSqlUnit.atsDataAdapter.SelectCommand = zaSqlCnn.atsSqlConnect.CreateCommand();
                zaSqlUnit.atsDataAdapter.SelectCommand.CommandText = lSqlCommandText;
                zaSqlUnit.atsDataAdapter.SelectCommand.CommandTimeout = lCLRCommandTimeout;  //ここはコンストラクタで既に連結済みので再セットしないと
                                                                        //後でusing区の中でクローズするとStateが切断状態というエラーが出る

            }
        }
        catch (DbException zpException)  //例外がスローされた時の処理を記述
        {
            // The last argument tells yerrmsg whether the exception is a DbException (0) or any
            // other exception (1); the same convention is used in every catch block here.
            yerrmsg(zarcb, ref zaSqlBlock, zpException, 0);
            return (int)SQLCODE.YCOB_EC_SYSERROR;
        }
        catch (Exception zpException)  //例外がスローされた時の処理を記述
        {
            yerrmsg(zarcb, ref zaSqlBlock, zpException, 1);
            return (int)SQLCODE.YCOB_EC_SYSERROR;
        }
        // Reached only when no exception was thrown; clearing these references leaves an empty
        // unit, which is what yexecimm's open-reader check and the next open expect.
        zaSqlUnit.atsDataRow = null;
        zaSqlUnit.atsDataTable = null;
        zaSqlUnit.atsDataReader = null;

        return (int)SQLCODE.YCOB_EC_SUCCESS;

    }

    /// <summary>
    /// Opens a cursor for the text in tsSqlString. Code 1 builds a text command on a fresh adapter,
    /// may strip a trailing FOR UPDATE and binds host variables through ysetparm. It then decides
    /// whether the cursor is updatable: if so it fills a case-sensitive DataTable with key schema
    /// and records the current row and key columns, otherwise it opens a DataReader. Code 4 runs
    /// the text as a stored procedure and always opens a DataReader. Any other code returns success
    /// without opening anything.
    /// </summary>
    internal static int ysetopencursor(
                                RCB zarcb,//RCB
                                ref SqlBlock zaSqlBlock, //SQLBLOCKエリア
                                SqlCnn zaSqlCnn,   //SQLADO.NET接続ワーク
                                SqlUnit zaSqlUnit    //SQLオープンカーソル・ユニット
                              )
    {
        string lSqlText = null;
        string lUpdateTableName = null;
        DataColumn[] lDataColumnArray;
        uint lTimeout = 0;
        string lWkstr;
        int li = 0;
        int lj = 0;
        int lR;
        bool lupdateFlg = false;
        uint zlFORUPDATEFlg = (uint)0;   //FOR UPDATE property
        int lWkFORUPDATEFlg;
        // Per-thread SQL state, including the tsSqlString and tsStatementCode that ychgsql sets.
        var CLR = (SqlThreadInfo)zarcb.RCBWODBC;

        lSqlText = CLR.tsSqlString;


        if (CLR.tsStatementCode == 1) //カーソル有り
        {

            // Starts true and is cleared only at the end of the try, so yensureHaveTran in the
            // finally block sees true on every failed or early-returned path.
            bool ExceptionOccurred = true;
            try
            {

                zaSqlUnit.atsDataAdapter = zaSqlCnn.atsProviderFactory.CreateDataAdapter();
                zaSqlUnit.atsDataAdapter.SelectCommand = zaSqlCnn.atsProviderFactory.CreateCommand();

                lWkstr = lSqlText.Trim();

                // The trailing FOR UPDATE is removed only when the TreatSelectForUpdateAsSelect4xx
                // option is present and equal to 0; when the option is absent or nonzero, the text
                // goes to the provider unchanged.
                if (
                     zaSqlCnn.atsSqlOpeOptions.TryGetValue((uint)SqlOptionsOptions.SqlOptions.SqlOptionKeywords.TreatSelectForUpdateAsSelect4xx, out var validationValue)
                     && validationValue == 0
                   )
                {

                    // The clause must end the text and follow whitespace, a closing parenthesis or
                    // a quote, and that one character is matched too; e.g. "SELECT A FROM T FOR
                    // UPDATE" becomes "SELECT A FROM T", while "FOR UPDATE OF A" at the end does
                    // not match.
                    var zlSelectForUpdate = new Regex(@"[\s)'""]FOR\s+UPDATE$", RegexOptions.IgnoreCase);
                    if (zlSelectForUpdate.IsMatch(lWkstr))
                    {
                        lWkstr = zlSelectForUpdate.Replace(lWkstr, "");      //カーソルの最終行がFOR UPDATEのとき削除する
                    }
                }


                // Only the command sent to the provider uses the stripped text; the FOR UPDATE
                // classification below still reads the original lSqlText.
                zaSqlUnit.atsDataAdapter.SelectCommand.CommandText = lWkstr;
                zaSqlUnit.atsDataAdapter.SelectCommand.Connection = zaSqlCnn.atsSqlConnect;


                //  タイムアウト設定
                if (zaSqlCnn.atsSqlStmtOptions.TryGetValue((uint)SQLStatementOptions.Options.Timeout, out lTimeout))
                {
                    // The timeout is applied only when the option is present; otherwise the
                    // provider's default CommandTimeout stays.
                    zaSqlUnit.atsDataAdapter.SelectCommand.CommandTimeout = (int)lTimeout;
                }

                // トランザクション設定がされていたらトランザクションを連結します。
                if (zaSqlCnn.atsSqlTran is not null)
                {
                    // ADO.NET providers commonly reject a command on a connection with an open
                    // transaction unless the command carries that transaction.
                    zaSqlUnit.atsDataAdapter.SelectCommand.Transaction = zaSqlCnn.atsSqlTran;
                }
                else
                {                           // ない場合は（もっとも、OAIでは、必要になるたびに開始しているので通常ない。）
                    zaSqlUnit.atsDataAdapter.SelectCommand.Transaction = null;                           // Reset Transaction
                }

                // Host variables become parameters of the adapter's select command; a negative
                // result from ysetparm returns YCOB_EC_SYSERROR, and the finally block still runs
                // with ExceptionOccurred true.
                if (zaSqlBlock.zsHostVars != null)
                {
                    object zlDataAdapter = zaSqlUnit.atsDataAdapter;
                    if (ysetparm(zarcb, ref zaSqlBlock, zlDataAdapter, 1, 1, zaSqlCnn) < 0)     // セットパラメター
                    {
                        return (int)SQLCODE.YCOB_EC_SYSERROR;
                    }
                }


                // With PCBBSQLCLR set, the cursor always takes the DataTable path; the FOR UPDATE
                // type is still computed and cached in the unit but does not affect the choice.
                if (zarcb.RCBWPCBA.PCBBSQLCLR == true)
                {
                    lupdateFlg = true;
                    // 0 means not yet classified, so ychkCursorType runs once per unit and its
                    // result is reused on later opens until yclrcursor resets it.
                    if (zaSqlUnit.atsFORUPDATEFlg == 0)
                    {
                        lWkFORUPDATEFlg = SQLComproc.ychkCursorType(lSqlText);
                        zaSqlUnit.atsFORUPDATEFlg = lWkFORUPDATEFlg;
                    }
                    else
                    {
                        lWkFORUPDATEFlg = zaSqlUnit.atsFORUPDATEFlg;
                    }
                }
                else
                {
                    //FOR UPDATEのチェック---------------------------------------
                    if (zaSqlUnit.atsFORUPDATEFlg == 0)
                    {
                        lWkFORUPDATEFlg = SQLComproc.ychkCursorType(lSqlText);
                        zaSqlUnit.atsFORUPDATEFlg = lWkFORUPDATEFlg;
                    }
                    else
                    {
                        lWkFORUPDATEFlg = zaSqlUnit.atsFORUPDATEFlg;
                    }

                    // Type 2 forces the DataTable path and 3 forces the DataReader path; 1, which
                    // the comment below marks as having no FOR UPDATE clause, defers to an option,
                    // and any other value leaves lupdateFlg false.
                    if (lWkFORUPDATEFlg == 2)
                    {
                        lupdateFlg = true;
                    }
                    else if (lWkFORUPDATEFlg == 3)
                    {
                        lupdateFlg = false;
                    }
                    else if (lWkFORUPDATEFlg == 1)    //FOR UPDATE句なし
                    {
                        // The SetForUpdateMode option decides: when it is missing or 0 the cursor
                        // gets a read-only DataReader, and any other value gives an updatable
                        // DataTable.
                        if (zaSqlCnn.atsSqlOpeOptions.TryGetValue((uint)SqlOptionsOptions.SqlOptions.SqlOptionKeywords.SetForUpdateMode, out zlFORUPDATEFlg)) //FOR UPDATE句の制御情報
                        {
                            if (zlFORUPDATEFlg == 0)    //0のfalseは物理的に二度描きだが、見通しの
                            {                           //ために分離しています。
                                lupdateFlg = false;
                            }
                            else
                            {
                                lupdateFlg = true;
                            }
                        }
                        else
                        {
                            lupdateFlg = false;
                        }
                    }
                }

                //  FORUPDATE制限付きカーソルFill処理
                if (lupdateFlg == true)
                {


                    // テーブルの作成
                    zaSqlUnit.atsDataTable = new DataTable();

                    // AddWithKey makes Fill load primary key and unique-column information from
                    // the provider, which the key collection below depends on.
                    zaSqlUnit.atsDataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;

                    // テーブルにプライマリキーをセットするか否かのフラグをセットする
                    // FALSEのときプライマリキーが大文字に変換されてしまいアクセスエラーになる。
                    // DataTableクラスのケースセンスティブ是非属性をFALSEにすると行保存、更新ができなくナル。
                    // よってプライマリキーを変更しないようにすることしか対策が無い状態なので
                    // ケースセンスティブ属性そのままで固定する。
                    zaSqlUnit.atsDataTable.CaseSensitive = true;

                    //FillにてDataTableにデータをセットする
                    zaSqlUnit.atsDataRowLines = zaSqlUnit.atsDataAdapter.Fill(zaSqlUnit.atsDataTable);

                    //カーソルに対象行が有ったかどうかチェックする
                    if (zaSqlUnit.atsDataRowLines > 0)
                    {
                        //DataTableに存在する行を指すDataRow
                        //ここが、UPDATE INLUDEの対象になるカレント行(CURRENT OF )

                        zaSqlUnit.atsDataRow = zaSqlUnit.atsDataTable.Rows[zaSqlUnit.atsDataIndex];

                        //カーソル結果のプライマリキーを変数SetKeysにセットする。
                        lDataColumnArray = zaSqlUnit.atsDataTable.PrimaryKey;

                        //カーソル結果にプライマリキーが存在するかどうかチェックする
                        if (lDataColumnArray.Length >= 1)
                        {
                            // When the filled table reports a primary key, its column names and
                            // types are stored and the cursor is marked updatable; when Fill
                            // returns no rows, none of these fields are touched.
                            zaSqlUnit.atsPrimaryKey = new string[lDataColumnArray.Length];
                            zaSqlUnit.atsDataType = new Type[lDataColumnArray.Length];
                            zaSqlUnit.atsUpdateOKFlg = true;

                            //パフォーマンス向上のため、ループ処理はfor文とする。
                            for (li = 0; li <= lDataColumnArray.Length - 1; li++)
                            {
                                // Both arrays are filled at the same index, so atsPrimaryKey[i]
                                // and atsDataType[i] describe the same column.
                                zaSqlUnit.atsPrimaryKey[li] = lDataColumnArray[li].ColumnName;
                                zaSqlUnit.atsDataType[li] = lDataColumnArray[li].DataType;
                            }

                        }
                        else
                        {
                            // Without a primary key, the cursor counts as updatable only if at
                            // least one column is flagged Unique; lj counts those columns and
                            // sizes the arrays below.
                            zaSqlUnit.atsUpdateOKFlg = false;
                            for (li = 0; li <= zaSqlUnit.atsDataTable.Columns.Count - 1; li++)
                            {
                                if ((zaSqlUnit.atsDataTable.Columns[li].Unique))
                                {
                                    lj++;
                                    zaSqlUnit.atsUpdateOKFlg = true;
                                }
                            }
                            if (zaSqlUnit.atsUpdateOKFlg == true)
                            {
                                zaSqlUnit.atsPrimaryKey = new string[lj];
                                zaSqlUnit.atsDataType = new Type[lj];
                                //パフォーマンス向上のため、ループ処理はfor文とする。
                                for (li = 0; li <= lj - 1; li++)
                                {
                                    zaSqlUnit.atsPrimaryKey[li] = zaSqlUnit.atsDataTable.Columns[li].ColumnName;
                                }

                            }
                        }
                    }
                }
                else
                {
                    //DataReader作成　
                    zaSqlUnit.atsDataReader = zaSqlUnit.atsDataAdapter.SelectCommand.ExecuteReader();
                }
                // Reached only after Fill or ExecuteReader succeeded, so yensureHaveTran then
                // receives false.
                ExceptionOccurred = false;
            }
            catch (DbException zpException)  //例外がスローされた時の処理を記述
            {
                yerrmsg(zarcb, ref zaSqlBlock, zpException, 0);
                return (int)SQLCODE.YCOB_EC_SYSERROR;
            }
            catch (Exception zpException)  //例外がスローされた時の処理を記述
            {
                yerrmsg(zarcb, ref zaSqlBlock, zpException, 1);
                return (int)SQLCODE.YCOB_EC_SYSERROR;

            }
            finally    //終了時は処理を行なう
            {
                // Runs on every exit from the try, including the returns in the catch blocks and
                // after a ysetparm failure, and gets ExceptionOccurred by reference.
                SqlAdonetOptions.yensureHaveTran(zarcb, zaSqlCnn, ref zaSqlBlock, ref ExceptionOccurred);
            }
            // Every path that left the flag true has already returned, so this check is true only
            // if yensureHaveTran set the flag, and that turns a completed open into
            // YCOB_EC_SYSERROR.
            if (ExceptionOccurred)
            {
                return (int)SQLCODE.YCOB_EC_SYSERROR;
            }
        }
        else if (CLR.tsStatementCode == 4) //プロシージャロード
        {

            // Uses the same success-flag handling as the cursor branch, so the finally block knows
            // whether the procedure call completed.
            bool ExceptionOccurred = true;
            try
            {

                zaSqlUnit.atsDataAdapter = zaSqlCnn.atsProviderFactory.CreateDataAdapter();
                zaSqlUnit.atsDataAdapter.SelectCommand = zaSqlCnn.atsProviderFactory.CreateCommand();

                lWkstr = lSqlText.Trim();
                zaSqlUnit.atsDataAdapter.SelectCommand.CommandText = lWkstr;  //注意、この中にSelectの文頭のSELECTが入っている
                // With CommandType.StoredProcedure, the provider treats CommandText as a procedure
                // name rather than as a SQL statement.
                zaSqlUnit.atsDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                zaSqlUnit.atsDataAdapter.SelectCommand.Connection = zaSqlCnn.atsSqlConnect;


                //  タイムアウト設定
                if (zaSqlCnn.atsSqlStmtOptions.TryGetValue((uint)SQLStatementOptions.Options.Timeout, out lTimeout))
                {
                    zaSqlUnit.atsDataAdapter.SelectCommand.CommandTimeout = (int)lTimeout;
                }

                // トランザクション設定がされていたらトランザクションを連結します。
                if (zaSqlCnn.atsSqlTran is not null)
                {
                    zaSqlUnit.atsDataAdapter.SelectCommand.Transaction = zaSqlCnn.atsSqlTran;
                }
                else
                {                           // ない場合は（もっとも、OAIでは、必要になるたびに開始しているので通常ない。）
                    zaSqlUnit.atsDataAdapter.SelectCommand.Transaction = null;                           // Reset Transaction
                }

                if (zaSqlBlock.zsHostVars != null)
                {
                    object zlDataAdapter = zaSqlUnit.atsDataAdapter;
                    if (ysetparm(zarcb, ref zaSqlBlock, zlDataAdapter, 1, 1, zaSqlCnn) < 0)     // セットパラメター
                    {
                        return (int)SQLCODE.YCOB_EC_SYSERROR;
                    }
                }

                //プロシージャを実行するだけでカーソルを作るわけではないので注意

                //DataReader作成　
                zaSqlUnit.atsDataReader = zaSqlUnit.atsDataAdapter.SelectCommand.ExecuteReader();

                ExceptionOccurred = false;
            }
            catch (DbException zpException)  //例外がスローされた時の処理を記述
            {
                yerrmsg(zarcb, ref zaSqlBlock, zpException, 0);
                return (int)SQLCODE.YCOB_EC_SYSERROR;
            }
            catch (Exception zpException)  //例外がスローされた時の処理を記述
            {
                yerrmsg(zarcb, ref zaSqlBlock, zpException, 1);
                return (int)SQLCODE.YCOB_EC_SYSERROR;

            }
            finally    //終了時は処理を行なう
            {
                // Called on every exit from the try, as in the cursor branch.
                SqlAdonetOptions.yensureHaveTran(zarcb, zaSqlCnn, ref zaSqlBlock, ref ExceptionOccurred);
            }
            if (ExceptionOccurred)
            {
                return (int)SQLCODE.YCOB_EC_SYSERROR;
            }

        }


        // Also returned when tsStatementCode is neither 1 nor 4, in which case nothing is opened.
        return (int)SQLCODE.YCOB_EC_SUCCESS;
    }


    /// <summary>
    /// Executes a positioned UPDATE or DELETE against the cursor's current row. It first checks
    /// that no DataReader is open, that the cursor is updatable, that atsDataIndex lies between 1
    /// and atsDataRowLines, and that the statement names the DataTable's table. It then builds a
    /// fresh command, cuts the text at its last CURRENT keyword, binds host variables, and appends
    /// one predicate per DataTable column using the current row's values. The affected-row count
    /// goes to SQLComproc.ysetSqlerrd, and zero affected rows is reported as an error.
    /// </summary>
    internal static int yexecimm(
                            RCB zarcb,                //RCB
                            ref SqlBlock zaSqlBlock,   //SQLBLOCKエリア
                            SqlCnn zaSqlCnn,          //SQLADO.NET接続ワーク
                            SqlUnit zaSqlUnit       //SQLカーソルユニット
                          )
    {
        int ln = 0;
        int li = 0;
        int lj = 0;
        byte[] lwa_FSQ_SIZE = new byte[4];
        uint lTimeout;  //Timeout時刻を示す
        string lSetKey = null;
        string lSw_str = null;
        string lwa_STE = null;
        int lGetPointer = 0;
        int lFinishFlag = 0;
        DbType lDbType = DbType.AnsiStringFixedLength;   //SQLカーソル項目タイプ
        StringBuilder lWorkStb;
        string lParam = null;
        DbParameter lp;
        bool lErrorDivertflg = false;
        var CLR = (SqlThreadInfo)zarcb.RCBWODBC;

        //DataReaderがオープンしていたらエラー
        if (zaSqlUnit.atsDataReader is not null)
        {
            // Each failed precondition is reported through yerrmsg with no exception, its own
            // negative code and the unit, before any command is created.
            yerrmsg(zarcb, ref zaSqlBlock, null, -999999000, true, zaSqlUnit);
            return (int)SQLCODE.YCOB_EC_SYSERROR;
        }
        //UPDATE OK フラグがオンでない場合は、エラーを返す
        if (!zaSqlUnit.atsUpdateOKFlg)
        {
            yerrmsg(zarcb, ref zaSqlBlock, null, -999999000, true, zaSqlUnit);
            return (int)SQLCODE.YCOB_EC_SYSERROR;
        }
        //カーソルポジションのカレント行存在チェック
        if (zaSqlUnit.atsDataIndex is 0 || zaSqlUnit.atsDataIndex > zaSqlUnit.atsDataRowLines)
        {
            // With 5 fetched rows, for example, atsDataIndex values 1 to 5 pass, while 0 or 6 are
            // rejected.
            yerrmsg(zarcb, ref zaSqlBlock, null, -999999002, true, zaSqlUnit);
            return (int)SQLCODE.YCOB_EC_SYSERROR;
        }
        //アップデートテーブルとDataTableのテーブル名が同じかどうか　アップデートの場合はチェック行う
        if (!ychkupdatetable(zarcb, zaSqlUnit, CLR.tsSqlString))
        {
            // ychkupdatetable uses tsStatementCode to choose between the UPDATE and the DELETE
            // FROM pattern.
            yerrmsg(zarcb, ref zaSqlBlock, null, -999999003, true, zaSqlUnit);
            return (int)SQLCODE.YCOB_EC_SYSERROR;
        }



        string zsSqlText; //20210610ch

        // The command is created on each call and disposed in the finally block below; it does not
        // depend on the cursor's adapter.
        DbCommand lUpdCmd = zaSqlCnn.atsSqlConnect.CreateCommand();

        //  タイムアウト設定
        if (zaSqlCnn.atsSqlStmtOptions.TryGetValue((uint)SQLStatementOptions.Options.Timeout, out lTimeout))
        {
            lUpdCmd.CommandTimeout = (int)lTimeout;
        }

        // トランザクション設定がされていたらトランザクションを連結します。
        if (zaSqlCnn.atsSqlTran is not null)
        {
            // The command joins the connection's open transaction, as in ysetopencursor.
            lUpdCmd.Transaction = zaSqlCnn.atsSqlTran;
        }
        else
        {                           // ない場合は（もっとも、OAIでは、必要になるたびに開始しているので通常ない。）
            lUpdCmd.Transaction = null;                           // Reset Transaction
        }

        //アップデート文の中の最後のWHERE　CURRENT OF文を
        //プライマリキーを使ったWHERE文に変更
        lSw_str = CLR.tsSqlString.Trim();
        // The upper-cased copy is used only to find positions.
        lSw_str = lSw_str.ToUpper();



        // The command text is cut from this original-case copy, so identifiers and literals keep
        // their case.
        zsSqlText = CLR.tsSqlString.Trim(); //20210610ch 

        // The position is taken from the upper-cased copy and used to cut the original text. This
        // relies on upper-casing keeping the length; the cut drops from the whitespace before
        // CURRENT to the end, leaving a trailing "WHERE".
        lj = Regex.Match(lSw_str, "\\sCURRENT\\s", RegexOptions.RightToLeft).Index;
        // E.g. "UPDATE T SET A = 1 WHERE CURRENT OF C1" is cut at the space before CURRENT to
        // "UPDATE T SET A = 1 WHERE", and the column predicates are appended to that text.
        if (ychkwherecurrentof(lSw_str))
        {
            zsSqlText = zsSqlText.Remove(lj, lSw_str.Length - lj); //20210610ch 
            lUpdCmd.CommandText = zsSqlText;//20210610ch 
        }


        //バインド変数
        if (zaSqlBlock.zsHostVars != null && zaSqlBlock.zsStatementCode != (uint)eStatements.dynamicSQL)
        {
            // li is still 0 here, so ysetparm receives 1 as its last numeric argument; for dynamic
            // SQL no host variables are bound, and the host-variable parameters go into the
            // command before the column parameters.
            if (ysetparm(zarcb, ref zaSqlBlock, lUpdCmd, 0, li + 1, zaSqlCnn) is -1)     //セットパラメタ コマンドオブジェクト 
            {
                return (int)SQLCODE.YCOB_EC_SYSERROR;
            }
        }

        //プライマリキーを使ってWHEREする文を作る
        lWorkStb = new(lUpdCmd.CommandText);
        // lwa_STE is the separator before each predicate: a single space before the first and "
        // AND " after it, giving text such as "WHERE A = p1 AND B IS NULL".
        lwa_STE = " ";
        // Every column of the DataTable gets a predicate, not only the stored key columns, so the
        // row must match all fetched values.
        for (li = 0; li <= zaSqlUnit.atsDataTable.Columns.Count - 1; li++)
        {
            lSetKey = zaSqlUnit.atsDataTable.Columns[li].ColumnName;
            // In SQL a null never compares equal with =, so a null value becomes IS NULL and adds
            // no parameter.
            if (zaSqlUnit.atsDataRow[lSetKey] == DBNull.Value)
            {
                lWorkStb = lWorkStb.Append(lwa_STE);
                lWorkStb = lWorkStb.Append(lSetKey);
                lWorkStb = lWorkStb.Append(" IS NULL ");
                lwa_STE = " AND ";
            }
            else
            {
                // The parameter name gets an _old suffix; for column QTY, the marker is whatever
                // ParameterMarker builds from QTY_old, so it differs from any name built from the
                // bare column.
                lParam = zaSqlCnn.atsDataProvider.ParameterMarker(lSetKey + "_old");//20210609 ch add _old
                lWorkStb = lWorkStb.Append(lwa_STE);
                lWorkStb = lWorkStb.Append(lSetKey);
                lWorkStb = lWorkStb.Append(" = ");
                lWorkStb = lWorkStb.Append(lParam);

                lp = lUpdCmd.CreateParameter();
                lp.ParameterName = lParam; //パラメータ

                lp.Value = zaSqlUnit.atsDataRow[lSetKey];//20210609 ch add _old


                // DbType is set only when the column's .NET type name is in zsDbTypeTbl; otherwise
                // the provider infers the type from the value.
                if (DataTableToDbType.zsDbTypeTbl.TryGetValue(zaSqlUnit.atsDataTable.Columns[li].DataType.Name, out lDbType))
                {
                    lp.DbType = lDbType;
                }


                lUpdCmd.Parameters.Add(lp);
                lwa_STE = " AND ";


            }
        }

        // Assigned only after the loop, so the predicate text and the parameters added in the loop
        // end up on the same command.
        lUpdCmd.CommandText = lWorkStb.ToString();



        try
        {
            // ln receives the number of rows the statement affected.
            ln = lUpdCmd.ExecuteNonQuery();  //実行

        }
        catch (DbException zpException)  //例外がスローされた時の処理を記述
        {
            yerrmsg(zarcb, ref zaSqlBlock, zpException, 0, true, zaSqlUnit);
            lErrorDivertflg = true;
        }
        catch (Exception zpException)  //例外がスローされた時の処理を記述
        {
            yerrmsg(zarcb, ref zaSqlBlock, zpException, 1, true, zaSqlUnit);
            lErrorDivertflg = true;
        }
        finally    //終了時は処理を行なう
        {
            // lErrorDivertflg is true here only if ExecuteNonQuery threw; the command is disposed
            // on every path.
            SqlAdonetOptions.yensureHaveTran(zarcb, zaSqlCnn, ref zaSqlBlock, ref lErrorDivertflg);

            lUpdCmd.Dispose();
        }

        // No affected row means the row was changed or removed since the fetch; this is reported
        // as its own error. After an execution error, ln is 0 but the error was already reported,
        // so only the error code is returned.
        if (lErrorDivertflg)
        {
            return (int)SQLCODE.YCOB_EC_SYSERROR;
        }
        if (ln is 0)
        {
            yerrmsg(zarcb, ref zaSqlBlock, null, -999999006, true, zaSqlUnit);
            return (int)SQLCODE.YCOB_EC_SYSERROR;
        }
        // Only a successful statement with at least one affected row gets here; the count is
        // passed to ysetSqlerrd with 3.
        SQLComproc.ysetSqlerrd(ln, ref zaSqlBlock, 3);

        return (int)SQLCODE.YCOB_EC_SUCCESS;
    }


    //*  概  要  ::  UPDATE文,DELETE文を実行する際、テーブル名が正しいかチェックする。
    internal static bool ychkupdatetable(
                                        RCB zarcb,
                                        SqlUnit zaSqlUnit,
                                        string zaStatementString
                                        )
    {
        // Only tsStatementCode 2 selects the UPDATE pattern; every other code is checked against
        // the DELETE FROM pattern.
        var CLR = (SqlThreadInfo)zarcb.RCBWODBC;

        // An empty TableName makes the check fail for every statement.
        if (zaSqlUnit.atsDataTable.TableName == "")
        {
            return false;
        }

        string lWkstr = zaStatementString.ToUpper();

        if (CLR.tsStatementCode == 2)
        {  //UPDATE
            // The table name is placed into the pattern as is and matched anywhere in the
            // statement; e.g. for table ORDERS, "UPDATE ORDERS SET A = 1 WHERE" matches.
            Regex regexp = new("UPDATE\\s+" + zaSqlUnit.atsDataTable.TableName + "\\s*", RegexOptions.IgnoreCase);
            if (regexp.IsMatch(lWkstr))
            {
                return true;
            }
            return false;

        }
        //DELETE
        Regex regexp2 = new("DELETE\\s+FROM\\s+" + zaSqlUnit.atsDataTable.TableName + "\\s*", RegexOptions.IgnoreCase);
        if (regexp2.IsMatch(lWkstr))
        {
            return true;
        }
        return false;

    }


    //*  概  要  ::  バインド変数を適用されたSQL文を作成する 
    //* ========================================================================
    //*  関  数  ::  ychgsqlprm SET LIBRARY.cppを参照
    //*
    //* ========================================================================
    //*       引  数          I/O       内            容
    //*      -------          ---    ------------------------------------------
    //*       zarcb            I      ランタイムコントロールブロック
    //*
    //*       zaSqlBlock       I      SQLBLOCKを参照

    //*       zaSqlCnn         I      SQLCNNを参照
    internal static int ychgsqlprm(
                                RCB zarcb,
                                ref SqlBlock zaSqlBlock,
                                SqlCnn zaSqlCnn
                            )
    {
        // Rewrites tsSqlString so that each ? outside single-quoted literals becomes the
        // provider's numbered marker, numbered from 1 in text order. The text is walked quote by
        // quote, and only the stretches outside literals are rewritten. E.g. with markers @1, @2,
        // "WHERE B = ? AND C = '?' AND D = ?" becomes "WHERE B = @1 AND C = '?' AND D = @2".
        // Returns YCOB_EC_SUCCESS on every path.
        var CLR = (SqlThreadInfo)zarcb.RCBWODBC;  //DMNからSQL専用TCBを取り出す
        string lSqlText = CLR.tsSqlString;
        int lParamNo = 1;       //パラメータ番号
        int lQuoteCount = 1;    //引用符で区切った区間の番号
        int lStart = 0;
        int lQuotePos;
        int lMarkPos;
        int lSearchPos;
        string lMarker;
        string lSegment;
        StringBuilder lWorkStb;

        while (true)
        {
            lQuotePos = lSqlText.IndexOf("'", lStart);
            if (lQuotePos == -1)
            {
                //最後の引用符以降の?をパラメータマーカに置き換える
                lSearchPos = lStart;
                while (true)
                {
                    lMarkPos = lSqlText.IndexOf("?", lSearchPos);
                    if (lMarkPos == -1)
                    {
                        break;
                    }
                    lMarker = zaSqlCnn.atsDataProvider.ParameterMarker(lParamNo.ToString());
                    // A provider whose marker is ? itself needs no rewriting, so the remaining
                    // question marks stay as written.
                    if (lMarker == "?")
                    {
                        break;
                    }
                    lSqlText = lSqlText.Remove(lMarkPos, 1);
                    lSqlText = lSqlText.Insert(lMarkPos, lMarker);
                    lParamNo++;
                    lSearchPos = lMarkPos + 1;
                }
                break;
            }

            // lQuoteCount starts at 1, so odd counts are the stretches before an opening quote
            // (outside a literal), and even counts are literal contents, which are skipped.
            if (lQuoteCount % 2 != 0)
            {
                //引用符の外側の区間だけ?をパラメータマーカに置き換える
                lWorkStb = new(lSqlText);
                // The stretch is cut out, rewritten separately and inserted back at lStart, so the
                // text before it keeps its positions.
                lWorkStb.Remove(lStart, lQuotePos - lStart);
                lSegment = lSqlText.Substring(lStart, lQuotePos - lStart);
                lSearchPos = 0;
                while (true)
                {
                    lMarkPos = lSegment.IndexOf("?", lSearchPos);
                    if (lMarkPos == -1)
                    {
                        break;
                    }
                    lMarker = zaSqlCnn.atsDataProvider.ParameterMarker(lParamNo.ToString());
                    if (lMarker == "?")
                    {
                        break;
                    }
                    lSegment = lSegment.Remove(lMarkPos, 1);
                    lSegment = lSegment.Insert(lMarkPos, lMarker);
                    lParamNo++;
                    // Each replacement lengthens the text by the marker length minus 1, so
                    // lQuotePos is shifted to keep pointing at the same quote; e.g. replacing ?
                    // with @1 moves it one character right.
                    lQuotePos += lMarker.Length - 1;
                    lSearchPos = lMarkPos + 1;
                }
                lWorkStb.Insert(lStart, lSegment);
                lSqlText = lWorkStb.ToString();
            }
            // The next search starts after the quote just found, and lQuoteCount++ flips between
            // outside and inside a literal.
            lStart = lQuotePos + 1;
            lQuoteCount++;
        }

        CLR.tsSqlString = lSqlText;
        return (int)SQLCODE.YCOB_EC_SUCCESS;
    }


    //*
    //* 概  要  ::  プリコンパイラの形から文字列に変換しパラメータチェックを行う
    //*          　コンパイラバージョンと文法違いの吸収
    //*
    //* ========================================================================
    //*  関  数  ::  ychgsql                                        
    //* ========================================================================
    //*       引  数          I/O      内            容
    //*      -------          ---    ------------------------------------------
    //*       zarcb             IO    ランタイムコントロールブロック
    //*
    //*       zaSqlBlock        I     SQLBLOCKを参照
    //*
    //*       zaSqlCnn          I     SQLCNNを参照
    //*
    //* ========================================================================
    internal static int ychgsql(
                                RCB zarcb,
                                ref SqlBlock zaSqlBlock,
                                SqlCnn zaSqlCnn
                            )
    {
        // Loads the statement text into tsSqlString and rewrites its parameter markers through
        // ychgsqlprm. When a cursor unit exists or the statement is dynamic SQL, it classifies the
        // text in tsStatementCode: 1 for a leading SELECT, 2 or 3 for a leading UPDATE or DELETE
        // containing WHERE CURRENT OF, and 0 otherwise. Static statements with no statement ID use
        // the precompiled string; the others read the text from the storage of the first host
        // variable.
        var CLR = (SqlThreadInfo)zarcb.RCBWODBC;  //DMNからSQL専用TCBを取り出す
        uint lWk;
        long lQuantity = 0;
        byte[] lWkBufA_2 = new byte[2];
        byte[] lWKBufA_4 = new byte[4];
        int i;
        int lHead = 0;
        string lSqltext;
        int lWkLen = 0;
        // Cleared first so that text from a previous statement cannot survive if reading this one
        // throws.
        CLR.tsSqlString = null;

        if (zaSqlBlock.zsStatementID == null && zaSqlBlock.zsStatementCode != (uint)eStatements.dynamicSQL)
        {
            CLR.tsSqlString = zaSqlBlock.zsStatemnetString.SqlTipbStatementString.SqlStatementString;
        }
        else
        {
            // SqlHostVarNumber counts from 1, so a value of 1 selects zsSUHostVars[0].
            lWk = zaSqlBlock.zsHostVars[0].SqlHostVarNumber - 1;
            // Only the low byte of SqlTipb selects how the text and its length are laid out in the
            // COBOL storage.
            var Type = zaSqlBlock.zsSUHostVars[(int)lWk].SqlTipb & 0xff;

            if (Type == 0x81)
            {
                // For type 0x81, the whole field, all Length bytes, is decoded as text with the
                // runtime's LIAENCODING_X encoding.
                CLR.tsSqlString = zarcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Offset, zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Length);
            }
            else
            {
                // Any type not listed leaves lWkLen and lHead at 0, so the text read below is
                // empty.
                switch (Type)
                {
                    // 0x83 and 0x85 read a 2- or 4-byte length prefix with BitConverter in the
                    // machine's byte order.
                    case 0x83:
                        lWkLen = BitConverter.ToInt16(zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Offset);
                        lHead = 2;
                        break;
                    case 0x85:
                        lWkLen = BitConverter.ToInt32(zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Offset);
                        lHead = 4;
                        break;
                    case 0x84:
                        // For 0x84 and 0x86 the prefix bytes are copied in reverse first; on a
                        // little-endian machine, prefix bytes 00 0A become 0A 00 and read as 10.
                        for (i = 0; i <= 1; i++)
                        {
                            lWkBufA_2[i] = zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Block[zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Offset + 1 - i];
                        }
                        lWkLen = BitConverter.ToInt16(lWkBufA_2, 0);
                        lHead = 2;
                        break;
                    case 0x86:
                        for (i = 0; i <= 3; i++)
                        {
                            lWKBufA_4[i] = zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Block[zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Offset + 3 - i];
                        }
                        lWkLen = BitConverter.ToInt32(lWKBufA_4, 0);
                        lHead = 4;
                        break;
                }

                // A prefix that claims more bytes than follow it in the field is cut to what is
                // there and reported without stopping; e.g. Length 50 with a 2-byte prefix of 60
                // reads 48 bytes.
                if (zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Length - lHead < lWkLen)
                {
                    lWkLen = zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Length - lHead;
                    yerrmsg(zarcb, ref zaSqlBlock, null, -999999004, false);
                }
                // The text starts after the lHead prefix bytes and spans lWkLen bytes.
                CLR.tsSqlString = zarcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[(int)lWk].SqlHostVarCOBOL.Offset + lHead, lWkLen);

            }
        }

        //パラメータ変換
        if (ychgsqlprm(zarcb, ref zaSqlBlock, zaSqlCnn) < 0)
        {
            return (int)SQLCODE.YCOB_EC_SYSERROR;           //パラメータ変換エラー
        }

        //SQLUnit存在チェック
        if (zaSqlBlock.zsCursorUnit is null && zaSqlBlock.zsStatementCode != (uint)eStatements.dynamicSQL)
        {
            // Without a cursor unit, a static statement is not classified, and tsStatementCode
            // keeps the value it already had.
            return (int)SQLCODE.YCOB_EC_SUCCESS;        //SQLUnit未取得
        }


        //文字列を大文字に変換
        lSqltext = CLR.tsSqlString.ToUpper();
        // Trimming lets IndexOf(...) is 0 test the very first word; e.g. "  select a from t"
        // becomes "SELECT A FROM T" and gets code 1.
        lSqltext = lSqltext.Trim();


        // Reset so that a statement matching none of the cases below ends with code 0.
        CLR.tsStatementCode = 0;    //初期化
        if (lSqltext.IndexOf("SELECT") is 0)
        {    //先頭がselect
            CLR.tsStatementCode = 1;
        }
        else if (lSqltext.IndexOf("UPDATE") is 0)
        {  //先頭がupdate
            // An UPDATE or DELETE without WHERE CURRENT OF stays 0, so only positioned statements
            // are marked for yexecimm and ychkupdatetable.
            if (SQLAssist.ychkwherecurrentof(lSqltext))
            {
                CLR.tsStatementCode = 2;
            }
        }
        else if (lSqltext.IndexOf("DELETE") is 0)
        {  //先頭がDELETE
            if (SQLAssist.ychkwherecurrentof(lSqltext))
            {
                CLR.tsStatementCode = 3;
            }
        }
        return (int)SQLCODE.YCOB_EC_SUCCESS;
    }
}
