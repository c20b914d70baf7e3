/*
 * Carries out a COBOL program's embedded SQL statements over ADO.NET provider objects, reached
 * through the RCB that each public method receives. Each method picks one of two shared
 * implementation objects by the RCB's SQLCLR flag. The statement methods bracket their work with
 * yDynamicLock mode 5 and mode 7 on the connection's lock object, and wrap it in a
 * SqlAdonetDistributedTransaction that is disposed on the way out. State is shared through the
 * SqlCnn (connection, shared command, open transaction, SqlUnits keyed by data adapter), the
 * SqlBlock's per-connection Hashtables of SqlUnits keyed by connection name, and the thread info's
 * SQL text and statement code. Failures are reported through SQLAssist.yerrmsg and returned as -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    /// <summary>
    /// SQL制御クラス
    /// </summary>
    public class SQLControl : IComDatabaseDriver
    {
        #region メンバ変数

        /// <summary>
        /// ADONET版SQL制御実装クラス格納変数
        /// </summary>
        private static readonly ImplADONET zsImplADONET = new ImplADONET();

        /// <summary>
        /// SQLCLR版SQL制御実装クラス格納変数
        /// </summary>
        private static readonly ImplSQLCLR zsImplSQLCLR = new ImplSQLCLR();
        #endregion

        #region メソッド

        /// <summary>
        /// 実装クラスを取得
        /// </summary>
        /// <param name="zarcb">RCBインスタンス</param>
        /// <param name="zaImpl">実装クラス返却場所</param>
        internal void ygetobject(RCB zarcb, ref ImplBase zaImpl)
        {
            //TIPコンパイル(SQLCLR版)の場合
            if (zarcb.RCBWPCBA.PCBBSQLCLR)
            {
                // The choice depends only on zarcb.RCBWPCBA.PCBBSQLCLR. The result comes back
                // through the ref parameter, so callers declare a null ImplBase local and pass it
                // in. Nothing is cached per call, so two calls with differently flagged RCBs get
                // different implementations.
                zaImpl = zsImplSQLCLR;
            }
            else
            {
                zaImpl = zsImplADONET;
            }

            return;
        }

        /// <summary>
        /// [SQLCLR変換内部情報]SQL初期設定処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9INITIALIZE(
            RCB zarcb
        )
        {
            ImplBase impl = null;
            // The PCBWODBC slot is cast directly, so any other object stored there makes this line
            // throw InvalidCastException before yinitialize runs.
            SqlAppDomainInfo zaAppDomainInf = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;

            this.ygetobject(zarcb, ref impl);
            // yinitialize receives the whole RCB; the implementation chosen just above decides
            // what initialising means for the ADO.NET or SQLCLR path.
            impl.yinitialize(zarcb);

            // The flag is cleared only after yinitialize returns. If yinitialize throws, it stays
            // set.
            zaAppDomainInf.asFirstLoadingADONET = false;

            // This is the only return statement, so the method reports success whenever it
            // completes; failures can surface only as exceptions.
            return 0;
        }

        /// <summary>
        /// [SQLCLR変換内部情報]SQL接続処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <param name="zaSqlBlock">SQL原始文情報Blockインスタンス</param>
        /// <param name="zaSqlBaseInfo">接続リソースインスタンス</param>
        /// <param name="zaSqlCnn">接続情報インスタンス</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9CONNECT(
            RCB zarcb,
            ref SqlBlock zaSqlBlock,
            ref SqlBaseInfo zaSqlBaseInfo,
            SqlCnn zaSqlCnn
        )
        {
            ImplBase impl = null;
            int zdret = 0;
            bool zdconerror = false;
            // Starts as true but is overwritten by yconnstr's out parameter before it is read, so
            // the value used for the transaction decision always comes from yconnstr.
            bool zdtran = true;
            bool zdtranIsolation = false;
            // Receives the lock object from yDynamicLock mode 1. The same object is later passed
            // by ref as atsDynamicLock to every mode 5 and mode 7 call, and to
            // DynamicLock.JMP1DSYC during disconnect.
            object zdtrlock = null;
            string zdconnectString = null;

            this.ygetobject(zarcb, ref impl);
            try
            {
                // The lock object is created and stored on the connection before any provider
                // work. Even a connection that fails to open therefore has its atsDynamicLock set.
                impl.yDynamicLock(zarcb, 1, ref zdtrlock);
                zaSqlCnn.atsDynamicLock = zdtrlock;

                // A nonzero result from ygetprovider ends the connect. Setting zdconerror makes
                // the finally block close whatever was opened and clear the current connection.
                zdret = impl.ygetprovider(zarcb, zaSqlCnn);
                if (zdret != 0)
                {
                    zdconerror = true;
                    return -1;
                }

                // yconnstr fills in the connection string and reports two flags: zdtran decides
                // whether a transaction is opened at the end of connect, and zdtranIsolation
                // decides whether SqlAdonetOptions opens it or a plain BeginTransaction does.
                zdret = impl.yconnstr(
                                zarcb,
                                ref zaSqlBlock,
                                ref zaSqlCnn,
                                ref zdconnectString,
                                out zdtran,
                                out zdtranIsolation);
                if (zdret != 0)
                {
                    zdconerror = true;
                    return -1;
                }

                // The connection comes from the SqlCnn's atsProviderFactory, which is read only
                // after ygetprovider has run on the same SqlCnn. The connection string from
                // yconnstr is applied before Open.
                DbConnection zdconn = zaSqlCnn.atsProviderFactory.CreateConnection();
                zdconn.ConnectionString = zdconnectString;

                try
                {
                    // The connection is stored on the SqlCnn before Open is attempted, so the
                    // finally block can find it and close it if a later step fails.
                    zaSqlCnn.atsSqlConnect = zdconn;

                    // A freshly created connection is expected to be closed. If the provider hands
                    // back one already in the Open state, the program is abended through JMP1ABND
                    // with message 0x174 and the text DataProvider, and the method then returns
                    // -1.
                    if ((zdconn.State & ConnectionState.Open) != ConnectionState.Open)
                    {
                        zaSqlCnn.atsSqlConnect.Open();

                        // yJudgYukon and ychkMarsInf run only after a successful Open, because
                        // they inspect the live connection. ychkMarsInf also receives the
                        // connection string that was used.
                        impl.yJudgYukon(zaSqlCnn);
                        impl.ychkMarsInf(zaSqlCnn, zdconnectString);
                    }
                    else
                    {
                        string message = null;
                        message = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 0x174, 0, null, "DataProvider");
                        Abend.JMP1ABND(zarcb.RCBWPCBA, 0x174, message);
                        return -1;
                    }

                    // Clearing atsDisconnectFlag marks the connection as live. JMP9DISCNCT calls
                    // Close only while this flag is false.
                    zaSqlCnn.atsDisconnectFlag = false;
                }
                catch (DbException zaExc)
                {
                    // DbException is reported with kind 0 and any other exception with kind 1, the
                    // same split used by every catch in this class. Only these two connect-time
                    // calls also pass the SqlCnn's atsDataProvider.
                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false, zaSqlCnn.atsDataProvider);
                    zdconerror = true;
                    return -1;
                }
                catch (Exception zaExc)
                {
                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false, zaSqlCnn.atsDataProvider);
                    zdconerror = true;
                    return -1;
                }

                // Runs only after the connection is open and registered on the SqlCnn, and before
                // the shared command is created.
                impl.ysetmessfile(zarcb, zaSqlCnn);

                try
                {
                    // This connection-wide command is the one JMP9PDNGSQL reuses, or replaces, for
                    // immediate statements. Creating it here ensures atsSqlCommand is set after a
                    // successful connect.
                    zaSqlCnn.atsSqlCommand = zaSqlCnn.atsProviderFactory.CreateCommand();
                }
                catch (DbException zaExc)
                {
                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false);
                    zdconerror = true;
                    return -1;
                }
                catch (Exception zaExc)
                {
                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false);
                    zdconerror = true;
                    return -1;
                }

                // When yconnstr asks for it, a transaction is opened at connect time. Statements
                // then run inside it until JMP9CMITRBK commits or rolls it back, and that method
                // immediately begins the next one.
                if (zdtran == true)
                {
                    try
                    {
                        if (zdtranIsolation)
                        {
                            // With the isolation option, SqlAdonetOptions.ysetIsolationTran opens
                            // the transaction on the SqlCnn itself; otherwise BeginTransaction
                            // with the provider's default level is stored in atsSqlTran.
                            SqlAdonetOptions.ysetIsolationTran(zarcb, zaSqlCnn);
                        }
                        else
                        {
                            zaSqlCnn.atsSqlTran = zaSqlCnn.atsSqlConnect.BeginTransaction();
                        }
                    }
                    catch (DbException zaExc)
                    {
                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false);
                        zdconerror = true;
                        return -1;
                    }
                    catch (Exception zaExc)
                    {
                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false);
                        zdconerror = true;
                        return -1;
                    }
                }

                // The connection is registered under atsCnnName before it is made current and
                // counted. JMP9DISCNCT later removes it by the same name and decrements
                // atsCnnCount.
                zaSqlBaseInfo.atsSqlCnns.Add(zaSqlCnn.atsCnnName, zaSqlCnn);
                impl.ysetcurrent(zarcb, zaSqlBaseInfo, ref zaSqlCnn);
                zaSqlBaseInfo.atsCnnCount++;

                //デフォルト接続　接続先サーバ名を退避
                if (zaSqlCnn.atsDefaultConnFlg == true)
                {
                    // For the default connection, atsServerName is what gets saved as
                    // atsDefaultCnnName.
                    zaSqlBaseInfo.atsDefaultCnnName = zaSqlCnn.atsServerName;
                }
            }
            finally
            {
                // Runs on every exit, but it cleans up only when an error path set zdconerror. In
                // that case an open connection is closed, with DbException from Close ignored, and
                // ysetcurrent is called with null so no half-built connection stays current.
                if (zdconerror)
                {
                    if (zaSqlCnn != null)
                    {
                        if (zaSqlCnn.atsSqlConnect != null)
                        {
                            if ((zaSqlCnn.atsSqlConnect.State & ConnectionState.Open) == ConnectionState.Open)
                            {
                                try
                                {
                                    zaSqlCnn.atsSqlConnect.Close();
                                }
                                catch (DbException) { }
                            }
                        }
                    }

                    // zaSqlCnn is a by-value parameter. Nulling it affects only this method and
                    // the ysetcurrent call below; the caller's reference is unchanged.
                    zaSqlCnn = null;
                    impl.ysetcurrent(zarcb, zaSqlBaseInfo, ref zaSqlCnn);
                }
            }

            // On success this is the last result from yconnstr, which had to be 0 to get this far,
            // so a completed connect returns 0.
            return zdret;
        }

        /// <summary>
        /// [SQLCLR変換内部情報]SQL切断処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <param name="zaSqlBlock">SQL原始文情報Blockインスタンス</param>
        /// <param name="zaSqlBaseInfo">接続リソースインスタンス</param>
        /// <param name="zaSqlCnn">接続情報インスタンス</param>
        /// <param name="zaDisCnn">切断先接続情報コレクション</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9DISCNCT(
            RCB zarcb,
            ref SqlBlock zaSqlBlock,
            ref SqlBaseInfo zaSqlBaseInfo,
            SqlCnn zaSqlCnn,
            ref Queue<SqlCnn> zaDisCnn
        )
        {
            // Only the connection scope string is read from the application-domain info. The value
            // APPLICATION_DOMAIN turns on the extra JMP1DSYC calls and clears the thread-level
            // current connection.
            SqlAppDomainInfo zaAppDomainInf = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;

            SqlThreadInfo zaThreadInf = (SqlThreadInfo)zarcb.RCBWODBC;
            SqlCnn zdCnn = null;
            bool zdfAllDisCnn = false;

            // Only the first entry of zsConnection is checked. Kind 5 sets zdfAllDisCnn, which
            // makes Close failures non-fatal: they are reported and the queue keeps draining.
            if (zaSqlBlock.zsConnection[0].SqlCommonInfoKind == 5u)
            {
                zdfAllDisCnn = true;
            }

            // Each connection is dequeued before it is processed. A -1 return leaves the remaining
            // entries in the queue, and the caller sees them because the queue is passed by ref.
            while (zaDisCnn.Count != 0)
            {
                zdCnn = zaDisCnn.Dequeue();

                if (zaAppDomainInf.asCnnScope == "APPLICATION_DOMAIN")
                {
                    // In application-domain scope, JMP1DSYC is called with 5 on the connection's
                    // lock object before any teardown. The finally block answers it with 7 and
                    // then 3.
                    DynamicLock.JMP1DSYC(zarcb.RCBWPCBA, 5, ref zdCnn.atsDynamicLock);
                }

                try
                {
                    // Every unit on the connection is forced to state 4 and disposed, so open
                    // cursors and prepared statements are released before the transaction is
                    // rolled back and the connection is closed.
                    foreach (SqlUnit unit in zdCnn.atsSqlUnits.Values)
                    {
                        if (unit.atsCursorPrepareState != 4u)
                        {
                            unit.atsCursorPrepareState = 4u;
                        }
                        unit.Dispose();
                    }

                    // A pending transaction is rolled back, not committed. A transaction whose
                    // Connection property is null is skipped.
                    if ((zdCnn.atsSqlTran != null) && (zdCnn.atsSqlTran.Connection != null))
                    {
                        try
                        {
                            zdCnn.atsSqlTran.Rollback();
                        }
                        catch (Exception zaException)
                        {
                            if (zaException is DbException)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, (DbException)zaException, 0, false);
                            }
                            else
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaException, 1, false);
                            }

                            // A rollback failure is tolerated when the connection is already null
                            // or Closed: the connection is marked disconnected so Close is
                            // skipped. Otherwise the method returns -1, and the finally block
                            // still disposes the SqlCnn.
                            if ((zdCnn.atsSqlConnect == null) || (zdCnn.atsSqlConnect.State == ConnectionState.Closed))
                            {
                                zdCnn.atsDisconnectFlag = true;
                            }
                            else
                            {
                                return -1;
                            }
                        }
                        // Runs only after a successful or tolerated rollback, so the dead
                        // transaction is not reused.
                        zdCnn.atsSqlTran = null;
                    }

                    // 切断されていない場合だけクローズ処理を呼び出す。
                    if (zdCnn.atsDisconnectFlag == false)
                    {
                        try
                        {
                            // Close runs only while atsDisconnectFlag is false. In zdfAllDisCnn
                            // mode a failed Close is reported but the connection is still marked
                            // disconnected and removed below. In single mode the method returns -1
                            // at once.
                            zdCnn.atsSqlConnect.Close();
                        }
                        catch (DbException zaExc)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false);

                            if (zdfAllDisCnn == false)
                            {
                                return -1;
                            }
                        }
                        catch (Exception zaExc)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false);

                            if (zdfAllDisCnn == false)
                            {
                                return -1;
                            }
                        }
                        zdCnn.atsDisconnectFlag = true;
                    }
                    // The bookkeeping runs whether Close succeeded or was skipped: the reference
                    // is dropped and the count from JMP9CONNECT is decremented.
                    zdCnn.atsSqlConnect = null;
                    zaSqlBaseInfo.atsCnnCount--;

                    // Reference comparison with the connection the caller treats as current. In
                    // application-domain scope both the thread info's and the base info's current
                    // pointers are cleared; otherwise only the base info's.
                    if (zdCnn == zaSqlCnn)
                    {
                        if (zaAppDomainInf.asCnnScope == "APPLICATION_DOMAIN")
                        {
                            zaThreadInf.atsCurrenctCnn = null;
                            zaSqlBaseInfo.atsCurrenctCnn = null;
                        }
                        else
                        {
                            zaSqlBaseInfo.atsCurrenctCnn = null;
                        }
                    }

                    // The default name is cleared only when it equals this connection's
                    // atsCnnName.
                    if (zdCnn.atsCnnName == zaSqlBaseInfo.atsDefaultCnnName)
                    {
                        zaSqlBaseInfo.atsDefaultCnnName = null;
                    }
                    // Removed by name, matching the key JMP9CONNECT used when adding it.
                    zaSqlBaseInfo.atsSqlCnns.Remove(zdCnn.atsCnnName);
                }
                finally
                {
                    // Dispose runs on every path out of the loop body, including the -1 returns,
                    // so a connection taken off the queue is always disposed.
                    zdCnn.Dispose();
                    if (zaAppDomainInf.asCnnScope == "APPLICATION_DOMAIN")
                    {
                        // The order is 7 then 3 on the same lock object, closing the 5 issued at
                        // the top of this iteration.
                        DynamicLock.JMP1DSYC(zarcb.RCBWPCBA, 7, ref zdCnn.atsDynamicLock);
                        DynamicLock.JMP1DSYC(zarcb.RCBWPCBA, 3, ref zdCnn.atsDynamicLock);
                    }
                }
            }

            // Reached only after the whole queue is drained; an empty queue also returns 0.
            return 0;
        }

        /// <summary>
        /// [SQLCLR変換内部情報]コミット・ロールバック処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <param name="zaSqlBlock">SQL原始文情報Blockインスタンス</param>
        /// <param name="zaSqlBaseInfo">接続リソースインスタンス</param>
        /// <param name="zaCurrentCnn">接続情報インスタンス</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9CMITRBK(
            RCB zarcb,
            ref SqlBlock zaSqlBlock,
            ref SqlBaseInfo zaSqlBaseInfo,
            SqlCnn zaCurrentCnn
        )
        {
            ImplBase impl = null;
            IsolationLevel zdTranIsolation = IsolationLevel.Unspecified;
            bool zdfTranParamClear = false;
            int zdRetCd = 0;

            this.ygetobject(zarcb, ref impl);
            SqlThreadInfo zaThreadInf = (SqlThreadInfo)zarcb.RCBWODBC;

            // Receives the statement code before the transaction check, so it runs even when no
            // transaction exists.
            impl.ySqlclrTransactErr(zarcb, zaSqlBlock.zsStatementCode);

            // With no open transaction there is nothing to commit or roll back, so cursor state
            // and the lock are left untouched and 0 is returned.
            if (zaCurrentCnn.atsSqlTran == null)
            {
                return 0;
            }

            try
            {
                // The level is captured so the replacement transaction begun after the commit or
                // rollback keeps it. If reading the property throws, zdfTranParamClear makes the
                // new transaction use the provider default.
                zdTranIsolation = zaCurrentCnn.atsSqlTran.IsolationLevel;
            }
            catch
            {
                zdfTranParamClear = true;
            }

            // Mode 7 for this lock is issued in the finally block of the commit step below.
            impl.yDynamicLock(zarcb, 5, ref zaCurrentCnn.atsDynamicLock);

            // Cursor reset happens when option key 9 is absent or equals 1. For example, options
            // {9:1} or no key 9 both reset cursors, while {9:0} keeps them as they are across the
            // commit or rollback.
            if (!zaCurrentCnn.atsSqlOpeOptions.ContainsKey(9u)
              || (zaCurrentCnn.atsSqlOpeOptions.ContainsKey(9u)
                && zaCurrentCnn.atsSqlOpeOptions[9u] == 1U))
            {
                // カーソルを再オープンが必要な状態に遷移させる
                List<SqlUnit> delDataAdapterList = new List<SqlUnit>();

                foreach (SqlUnit atsSqlUnit in zaCurrentCnn.atsSqlUnits.Values)
                {
                    // Units already at 4 are skipped. Every other unit is cleared with yclrcursor.
                    // A state-2 unit, as opened by JMP9SCSROPN, is moved to 4 and queued for
                    // removal. A state-3 unit, as opened by JMP9DCSROPN, drops back to 1 so it can
                    // be reopened. Both get atsCursorTranClose, which later lets CLOSE succeed.
                    if (atsSqlUnit.atsCursorPrepareState != 4u)
                    {
                        SQLAssist.yclrcursor(zarcb, ref zaSqlBlock, zaCurrentCnn, atsSqlUnit);

                        if (atsSqlUnit.atsCursorPrepareState == 2u)
                        {
                            atsSqlUnit.atsCursorPrepareState = 4u;
                            // Removal is deferred to the loop below because a Hashtable cannot be
                            // changed while its Values are being enumerated.
                            delDataAdapterList.Add(atsSqlUnit);
                            atsSqlUnit.atsCursorTranClose = true;
                        }
                        else if (atsSqlUnit.atsCursorPrepareState != 1u)
                        {
                            atsSqlUnit.atsCursorTranClose = true;
                            atsSqlUnit.atsCursorPrepareState = 1u;
                        }
                    }
                }

                foreach (SqlUnit unit in delDataAdapterList)
                {
                    // atsSqlUnits is keyed by the data adapter, as in JMP9PREPARE and JMP9SCSROPN,
                    // so removal uses the adapter before it is disposed and nulled.
                    zaCurrentCnn.atsSqlUnits.Remove(unit.atsDataAdapter);

                    unit.atsDataAdapter.Dispose();
                    unit.atsDataAdapter = null;
                }
            }

            try
            {
                // Statement code 31 commits; every other code rolls back.
                if (zaSqlBlock.zsStatementCode == 31u)
                {
                    // COMMITの場合
                    zaCurrentCnn.atsSqlTran.Commit();
                }
                else
                {
                    // ROLLBACKの場合
                    zaCurrentCnn.atsSqlTran.Rollback();
                }
            }
            catch (DbException zaExc)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false);
                zdRetCd = -1;
            }
            catch (Exception zaExc)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false);
                zdRetCd = -1;
            }
            finally
            {
                // A new transaction is begun only when the commit or rollback succeeded and the
                // connection still exists. After a failure, atsSqlTran still refers to the
                // finished transaction.
                if (zaCurrentCnn.atsSqlConnect != null && zdRetCd == 0)
                {
                    if (zdfTranParamClear)
                    {
                        zaCurrentCnn.atsSqlTran = zaCurrentCnn.atsSqlConnect.BeginTransaction();
                    }
                    else
                    {
                        // Uses the level captured before the commit. For example, a Serializable
                        // transaction is replaced by another Serializable one.
                        zaCurrentCnn.atsSqlTran = zaCurrentCnn.atsSqlConnect.BeginTransaction(zdTranIsolation);
                    }
                }

                // Inside finally, so the mode-5 lock taken above is answered even when Commit or
                // Rollback throws.
                impl.yDynamicLock(zarcb, 7, ref zaCurrentCnn.atsDynamicLock);
            }

            // Carries -1 from either catch, otherwise 0.
            return zdRetCd;
        }

        /// <summary>
        /// [SQLCLR変換内部情報]SQL文字列クリア処理
        /// </summary>
        /// <param name="zaSqlBaseInfo">接続リソースインスタンス</param>
        /// <param name="zaSqlUnit">制御情報インスタンス</param>
        /// <param name="zaUnitKey">キー</param>
        public void JMP9STMTCLR(
            ref SqlBaseInfo zaSqlBaseInfo,
            ref SqlUnit zaSqlUnit,
            object zaUnitKey
        )
        {
            // Only a unit not already at state 4 is disposed. Exceptions from Dispose are ignored,
            // and the unit is marked 4 either way, so a second call does not dispose it again.
            if (zaSqlUnit.atsCursorPrepareState != 4u)
            {
                try
                {
                    zaSqlUnit.Dispose();
                }
                catch (Exception)
                {
                    // 何もしない
                }
                zaSqlUnit.atsCursorPrepareState = 4u;
            }

            // zaUnitKey is used as a key into atsSqlCnns. When no connection is found, the unit's
            // adapter, row, table, reader and command references are left in place.
            SqlCnn zaSqlCnn = (SqlCnn)zaSqlBaseInfo.atsSqlCnns[zaUnitKey];
            if (zaSqlCnn != null)
            {
                if (zaSqlUnit.atsDataAdapter != null)
                {
                    // The connection's units are keyed by data adapter, so the entry can be
                    // removed only while atsDataAdapter is still set. That is why the references
                    // are cleared only after this removal.
                    zaSqlCnn.atsSqlUnits.Remove(zaSqlUnit.atsDataAdapter);
                }
                zaSqlUnit.atsDataAdapter = null;
                zaSqlUnit.atsDataRow = null;
                zaSqlUnit.atsDataTable = null;
                zaSqlUnit.atsDataReader = null;
                zaSqlUnit.atsSqlCommand = null;
            }
        }

        /// <summary>
        /// [SQLCLR変換内部情報]GCFREE処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        public void JMP9GCFREE(
            RCB zarcb
        )
        {
            // 処理なし
        }

        /// <summary>
        /// [SQLCLR変換内部情報]即時実行のSQL文発行処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <param name="zaSqlBlock">SQL原始文情報Blockインスタンス</param>
        /// <param name="zaSqlCnn">接続情報インスタンス</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9PDNGSQL(
            RCB zarcb,
            ref SqlBlock zaSqlBlock,
            SqlCnn zaSqlCnn
        )
        {
            SqlThreadInfo zaThreadInf;

            int zdRetTmp = 0;
            int zdForNum = 0;
            int zdLoop = 0;
            int zdRowNum = 0;
            int zdRetVal = 0;

            DbDataReader zdDataReader = null;

            bool zdHostVarFlag = false;
            uint zdCommandTimeout = 0;

            ImplBase impl = null;

            int zExistsWhereCurrentOf = 0;
            char[] zTargetCursorName = null;
            // Fixed at 36 bytes, so a cursor name longer than 36 characters is cut to its first 36
            // when copied below.
            byte[] zaTargetCursorName = new byte[36];
            string zCursorName = null;
            bool zExistsSystem = false;
            string zSystemName = null;
            SqlUnit zTargetSqlUnit = null;
            SqlUnit zdSqlUnit = null;
            IDictionaryEnumerator zDictionaryE;
            int zIndex = 0;
            int zPos = 0;

            zaThreadInf = (SqlThreadInfo)zarcb.RCBWODBC;

            this.ygetobject(zarcb, ref impl);
            // Mode 5 here is answered by mode 7 in the outermost finally, which runs on every
            // return in this method.
            impl.yDynamicLock(zarcb, 5, ref zaSqlCnn.atsDynamicLock);

            try
            {
                // Created inside the outer try, so a SQLAdonetGetDtcTransactionException from its
                // constructor or from the statement code is caught below and reported with kind 2.
                var dtcTransaction = new SqlAdonetDistributedTransaction(zarcb, zaSqlCnn);

                try
                {
                    // ychgsql must run first: everything after it reads zaThreadInf.tsSqlString
                    // and tsStatementCode. A negative result ends the call with -1 and no command
                    // is touched.
                    zdRetTmp = SQLAssist.ychgsql(zarcb, ref zaSqlBlock, zaSqlCnn);
                    if (zdRetTmp < 0)
                    {
                        return -1;
                    }

                    // Statement codes 5 through 8 get a new command from the connection each time,
                    // replacing the shared one. It carries the converted SQL text, the connection
                    // and the open transaction.
                    if (zaSqlBlock.zsStatementCode >= 5u && zaSqlBlock.zsStatementCode <= 8u)
                    {
                        zaSqlCnn.atsSqlCommand = zaSqlCnn.atsSqlConnect.CreateCommand();
                        zaSqlCnn.atsSqlCommand.CommandText = zaThreadInf.tsSqlString;

                        // Statement option key 0 is applied as CommandTimeout; when no key 0
                        // exists, the provider default stays.
                        if (zaSqlCnn.atsSqlStmtOptions.TryGetValue(0u, out zdCommandTimeout))
                        {
                            zaSqlCnn.atsSqlCommand.CommandTimeout = (int)zdCommandTimeout;
                        }

                        // CreateCommand on a connection normally links the command to it already;
                        // the check only fills the connection in when it was left null.
                        if (zaSqlCnn.atsSqlCommand.Connection == null)
                        {
                            zaSqlCnn.atsSqlCommand.Connection = zaSqlCnn.atsSqlConnect;
                        }

                        if (zaSqlCnn.atsSqlTran != null)
                        {
                            zaSqlCnn.atsSqlCommand.Transaction = zaSqlCnn.atsSqlTran;
                        }
                    }
                    else if (zaSqlBlock.zsStatementCode == 24u)
                    {
                        // Under statement code 24, thread statement codes 2 and 3 take the
                        // positioned UPDATE or DELETE path, which runs through the cursor's own
                        // data adapter rather than the shared command.
                        if (zaThreadInf.tsStatementCode == 2u || zaThreadInf.tsStatementCode == 3u)
                        {
                            string zSqlStringUpperC = zaThreadInf.tsSqlString.ToUpper();

                            // The cursor name is whatever follows the first " OF " in the
                            // upper-cased text, read from the original text so its case is kept.
                            // For example, in "DELETE FROM T WHERE CURRENT OF c1" the characters
                            // after " OF " are "c1".
                            zExistsWhereCurrentOf = zSqlStringUpperC.IndexOf(" OF ");

                            zTargetCursorName = zaThreadInf.tsSqlString.ToCharArray(zExistsWhereCurrentOf + 4,
                                                        zaThreadInf.tsSqlString.Length - (zExistsWhereCurrentOf + 4));

                            if (zTargetCursorName == null)
                            {
                                return 0;
                            }

                            // Skips leading spaces after " OF ". If only spaces remain, the
                            // statement names no cursor, and error -999999700 is reported.
                            for (zIndex = 0; zIndex < zTargetCursorName.Length; zIndex++)
                            {
                                if (zTargetCursorName[zIndex] != ' ')
                                {
                                    break;
                                }
                            }

                            if (zIndex >= zTargetCursorName.Length)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999700, false);
                                return -1;
                            }

                            // Copies characters up to the next space, the end of the text, or 36
                            // bytes. Each char goes through Convert.ToByte, which throws
                            // OverflowException for a char above U+00FF. The bytes are then
                            // decoded as UTF-8 to form zCursorName.
                            for (zPos = 0; (zIndex < zTargetCursorName.Length) && (zPos < zaTargetCursorName.Length) && (zTargetCursorName[zIndex] != ' '); zPos++, zIndex++)
                            {
                                zaTargetCursorName[zPos] = System.Convert.ToByte(zTargetCursorName[zIndex]);
                            }
                            zCursorName = Encoding.UTF8.GetString(zaTargetCursorName, 0, zPos);

                            // Entries of kind 4 and 5 both supply zSystemName, and kind 5 also
                            // sets zExistsSystem. Later entries overwrite earlier ones, and other
                            // kinds are skipped. These two values must match what JMP9PREPARE or
                            // JMP9SCSROPN stored on the unit for the cursor lookup to succeed.
                            if (zaSqlBlock.zsSystem != null)
                            {
                                for (zIndex = 0; zIndex < zaSqlBlock.zsSystem.Length; zIndex++)
                                {
                                    switch (zaSqlBlock.zsSystem[zIndex].SqlCommonInfoKind)
                                    {
                                        case 4:

                                            zSystemName = Encoding.UTF8.GetString(
                                                                                zaSqlBlock.zsSystem[zIndex].SqlHostVarCOBOL.Block,
                                                                                zaSqlBlock.zsSystem[zIndex].SqlHostVarCOBOL.Offset,
                                                                                zaSqlBlock.zsSystem[zIndex].SqlHostVarCOBOL.Length
                                                                                );

                                            break;
                                        case 5:
                                            zSystemName = Encoding.UTF8.GetString(
                                                                                zaSqlBlock.zsSystem[zIndex].SqlHostVarCOBOL.Block,
                                                                                zaSqlBlock.zsSystem[zIndex].SqlHostVarCOBOL.Offset,
                                                                                zaSqlBlock.zsSystem[zIndex].SqlHostVarCOBOL.Length
                                                                                );

                                            zExistsSystem = true;
                                            break;
                                        default:

                                            continue;
                                    }
                                }
                            }

                            // Every unit on the connection is scanned. A match needs the same
                            // cursor name, program-define flag and program name, and a state other
                            // than 4. If several match, the last one the enumeration yields is
                            // used.
                            zDictionaryE = zaSqlCnn.atsSqlUnits.GetEnumerator();
                            while (zDictionaryE.MoveNext())
                            {
                                zTargetSqlUnit = (SqlUnit)zDictionaryE.Value;
                                if ((zTargetSqlUnit.atsCursorName == zCursorName)
                                  && (zTargetSqlUnit.atsProgramDefine == zExistsSystem)
                                  && (zTargetSqlUnit.atsProgramName == zSystemName)
                                  && (zTargetSqlUnit.atsCursorPrepareState != 4u)
                                  )
                                {
                                    zdSqlUnit = zTargetSqlUnit;
                                }
                            }

                            // No live cursor with that name and program information exists on this
                            // connection, so the positioned statement is rejected with -999999700.
                            if (zdSqlUnit == null)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999700, false);
                                return -1;
                            }

                            // The adapter's UpdateCommand or DeleteCommand is created once from
                            // the provider factory and then reused by later positioned statements
                            // on the same cursor.
                            if (zaThreadInf.tsStatementCode == 2u)
                            {
                                if (zdSqlUnit.atsDataAdapter.UpdateCommand == null)
                                {
                                    zdSqlUnit.atsDataAdapter.UpdateCommand = zaSqlCnn.atsProviderFactory.CreateCommand();
                                }
                            }
                            else
                            {
                                if (zdSqlUnit.atsDataAdapter.DeleteCommand == null)
                                {
                                    zdSqlUnit.atsDataAdapter.DeleteCommand = zaSqlCnn.atsProviderFactory.CreateCommand();
                                }
                            }

                            // The same key-0 timeout is applied to whichever positioned command
                            // this statement uses.
                            if (zaSqlCnn.atsSqlStmtOptions.TryGetValue(0u, out zdCommandTimeout))
                            {
                                if (zaThreadInf.tsStatementCode == 2u)
                                {
                                    zdSqlUnit.atsDataAdapter.UpdateCommand.CommandTimeout = (int)zdCommandTimeout;
                                }
                                else
                                {
                                    zdSqlUnit.atsDataAdapter.DeleteCommand.CommandTimeout = (int)zdCommandTimeout;
                                }
                            }

                            // The positioned command's transaction is set to the connection's
                            // current one, or to null when there is none, so a command reused
                            // after a commit does not hold the previous transaction.
                            if (zaSqlCnn.atsSqlTran != null)
                            {
                                if (zaThreadInf.tsStatementCode == 2u)
                                {
                                    zdSqlUnit.atsDataAdapter.UpdateCommand.Transaction = zaSqlCnn.atsSqlTran;
                                }
                                else
                                {
                                    zdSqlUnit.atsDataAdapter.DeleteCommand.Transaction = zaSqlCnn.atsSqlTran;
                                }
                            }
                            else
                            {
                                if (zaThreadInf.tsStatementCode == 2u)
                                {
                                    zdSqlUnit.atsDataAdapter.UpdateCommand.Transaction = null;
                                }
                                else
                                {
                                    zdSqlUnit.atsDataAdapter.DeleteCommand.Transaction = null;
                                }
                            }

                            // yexecimm performs the positioned update or delete against the
                            // matched unit. Its -1 ends the call; the DTC object and the lock are
                            // still released by the finally blocks.
                            if (SQLAssist.yexecimm(zarcb, ref zaSqlBlock, zaSqlCnn, zdSqlUnit) == -1)
                            {
                                return -1;
                            }
                        }
                        else
                        {
                            // Other code-24 statements reuse the connection's shared command,
                            // creating it only when it is null, and overwrite its text with the
                            // converted SQL.
                            if (zaSqlCnn.atsSqlCommand == null)
                            {
                                zaSqlCnn.atsSqlCommand = zaSqlCnn.atsProviderFactory.CreateCommand();
                            }
                            zaSqlCnn.atsSqlCommand.CommandText = zaThreadInf.tsSqlString;

                            if (zaSqlCnn.atsSqlStmtOptions.TryGetValue(0u, out zdCommandTimeout))
                            {
                                zaSqlCnn.atsSqlCommand.CommandTimeout = (int)zdCommandTimeout;
                            }

                            // The connection is filled in only when the command has none. The
                            // transaction is assigned only when one exists; otherwise the
                            // command's Transaction is left as it was.
                            if (zaSqlCnn.atsSqlTran != null)
                            {
                                if (zaSqlCnn.atsSqlCommand.Connection == null)
                                {
                                    zaSqlCnn.atsSqlCommand.Connection = zaSqlCnn.atsSqlConnect;
                                    zaSqlCnn.atsSqlCommand.Transaction = zaSqlCnn.atsSqlTran;
                                }
                                else
                                {
                                    zaSqlCnn.atsSqlCommand.Transaction = zaSqlCnn.atsSqlTran;
                                }
                            }
                            else
                            {
                                if (zaSqlCnn.atsSqlCommand.Connection == null)
                                {
                                    zaSqlCnn.atsSqlCommand.Connection = zaSqlCnn.atsSqlConnect;
                                }
                            }
                        }
                    }

                    // Statement code 5 runs a reader. Host variables are bound as row 1, and the
                    // result is bound back into host variables through ybindcol.
                    if (zaSqlBlock.zsStatementCode == 5u)
                    {
                        if (zaSqlBlock.zsHostVars != null)
                        {
                            zdForNum = 1;
                            zdRetTmp = SQLAssist.ysetparm(zarcb, ref zaSqlBlock, zaSqlCnn.atsSqlCommand, 0, zdForNum, zaSqlCnn);
                            if (zdRetTmp == -1)
                            {
                                return -1;
                            }
                        }

                        // zdReadErr stays true unless ExecuteReader returns a reader. It is what
                        // yensureHaveTran receives when no reader was obtained.
                        bool zdReadErr = true;
                        try
                        {
                            zdDataReader = zaSqlCnn.atsSqlCommand.ExecuteReader();

                            // A null reader is reported as code 100. Processing then goes on to
                            // the yensureHaveTran call in the no-reader branch below.
                            if (zdDataReader == null)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, 100, false);
                            }

                            // RCBBSQLRSET is set and cleared by JMP9CALLPRO's result-set start and
                            // end statements. While it is set under SQLCLR, each reader is also
                            // sent to the SQL pipe before its values are bound.
                            if (zarcb.RCBWPCBA.PCBBSQLCLR && zarcb.RCBBSQLRSET)
                            {
                                SqlContextAdapter.SendToSqlPipe((System.Data.SqlClient.SqlDataReader)(zdDataReader));
                            }

                            zdReadErr = (zdDataReader == null);
                        }
                        catch (DbException zaException)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaException, 0, false);
                        }
                        catch (Exception zaException)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaException, 1, false);
                        }
                        finally
                        {
                            // Parameters are cleared whether ExecuteReader succeeded or threw, so
                            // the next binding on this command starts empty.
                            zaSqlCnn.atsSqlCommand.Parameters.Clear();
                        }

                        if (zdDataReader != null)
                        {
                            bool zConErr = true;
                            try
                            {
                                // ybindcol runs only when at least one host variable has a nonzero
                                // SqlHostVarFlag. Otherwise zdRetTmp keeps its earlier
                                // non-negative value, and the -1 check below passes.
                                if (zaSqlBlock.zsHostVars != null)
                                {
                                    for (zdLoop = 0; zdLoop < zaSqlBlock.zsHostVars.Length; zdLoop++)
                                    {
                                        if (zaSqlBlock.zsHostVars[zdLoop].SqlHostVarFlag != 0)
                                        {
                                            zdHostVarFlag = true;
                                            break;
                                        }
                                    }

                                    if (zdHostVarFlag)
                                    {
                                        zdRetTmp = SQLAssist.ybindcol(
                                                        zarcb,
                                                        ref zaSqlBlock,
                                                        zdDataReader,
                                                        2,
                                                        zaSqlCnn
                                                        );
                                    }

                                    if (zdRetTmp == -1)
                                    {
                                        return -1;
                                    }
                                    // With host variables present, the error flag handed to
                                    // yensureHaveTran becomes false because a reader was obtained.
                                    zConErr = zdReadErr;
                                }
                                else
                                {
                                    // With no host variables, an empty result is reported as code
                                    // 100 and zConErr stays true. A result with rows clears it.
                                    if (!zdDataReader.HasRows)
                                    {
                                        // ADO.NET版で行取得無し
                                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, 100, false);
                                    }
                                    else
                                    {
                                        zConErr = zdReadErr;
                                    }
                                }
                            }
                            finally
                            {
                                // Cancel is issued before Close so closing the reader does not
                                // have to consume any remaining rows. yensureHaveTran then runs
                                // last, after the reader is released.
                                zaSqlCnn.atsSqlCommand.Cancel();

                                zdDataReader.Close();
                                zdDataReader.Dispose();

                                SqlAdonetOptions.yensureHaveTran(zarcb, zaSqlCnn, ref zaSqlBlock, ref zConErr);
                            }
                        }
                        else
                        {
                            SqlAdonetOptions.yensureHaveTran(zarcb, zaSqlCnn, ref zaSqlBlock, ref zdReadErr);
                        }

                        // The per-statement command created for code 5 is disposed once the reader
                        // work is done.
                        zaSqlCnn.atsSqlCommand.Dispose();
                    }
                    else if (zaSqlBlock.zsStatementCode >= 6u && zaSqlBlock.zsStatementCode <= 8u)
                    {
                        // ygetfor yields the repeat count for the statement. A negative value is
                        // itself the error code passed to yerrmsg.
                        zdRetTmp = SQLComproc.ygetfor(ref zaSqlBlock, out zdForNum);
                        if (zdRetTmp < 0)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, zdRetTmp, false);
                            return -1;
                        }

                        // Each pass binds host-variable row zdLoop + 1 and adds the affected-row
                        // count. For example, a count of 3 whose executions affect 1, 0 and 2 rows
                        // gives zdRetVal = 3.
                        for (zdLoop = 0; zdLoop < zdForNum; zdLoop++)
                        {
                            if (zaSqlBlock.zsHostVars != null)
                            {
                                zdRetTmp = SQLAssist.ysetparm(zarcb, ref zaSqlBlock, zaSqlCnn.atsSqlCommand, 0, zdLoop + 1, zaSqlCnn);
                                if (zdRetTmp == -1)
                                {
                                    return -1;
                                }
                            }

                            bool zdExecErr = true;
                            try
                            {
                                zdRowNum = zaSqlCnn.atsSqlCommand.ExecuteNonQuery();
                                zdRetVal += zdRowNum;
                                zdExecErr = false;
                            }
                            catch (DbException zaExc)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false);
                                return -1;
                            }
                            catch (Exception zaExc)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false);
                                return -1;
                            }
                            finally
                            {
                                // After every execution, successful or not, the command is
                                // disposed and rebuilt with the same text and timeout. The
                                // transaction is re-attached after yensureHaveTran, so the new
                                // command gets whatever atsSqlTran holds at that point.
                                zaSqlCnn.atsSqlCommand.Parameters.Clear();

                                string zCommandText = zaSqlCnn.atsSqlCommand.CommandText;
                                int zCommandTimeout = zaSqlCnn.atsSqlCommand.CommandTimeout;

                                zaSqlCnn.atsSqlCommand.Dispose();

                                zaSqlCnn.atsSqlCommand = zaSqlCnn.atsSqlConnect.CreateCommand();
                                zaSqlCnn.atsSqlCommand.CommandText = zCommandText;
                                zaSqlCnn.atsSqlCommand.CommandTimeout = zCommandTimeout;

                                SqlAdonetOptions.yensureHaveTran(zarcb, zaSqlCnn, ref zaSqlBlock, ref zdExecErr);
                                if (zaSqlCnn.atsSqlTran != null)
                                {
                                    zaSqlCnn.atsSqlCommand.Transaction = zaSqlCnn.atsSqlTran;
                                }
                            }

                            // zdExecErr stays true only if ExecuteNonQuery did not finish. The
                            // catch blocks already return -1 in that case, and this finally still
                            // runs before the return.
                            if (zdExecErr)
                            {
                                return -1;
                            }
                        }

                        zaSqlCnn.atsSqlCommand.Dispose();

                        // A zero total across all passes is reported as code 100, but the method
                        // still stores 0 in SQLERRD slot 3 and returns 0.
                        if (zdRetVal == 0)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, 100, false);
                        }

                        SQLComproc.ysetSqlerrd(zdRetVal, ref zaSqlBlock, 3);
                    }
                    else if (zaSqlBlock.zsStatementCode == 24u
                          && zaThreadInf.tsStatementCode != 2u
                          && zaThreadInf.tsStatementCode != 3u)
                    {
                        // Other code-24 statements run once on the shared command. Zero affected
                        // rows reports code 100 and leaves zdExecErr true, which is what
                        // yensureHaveTran receives.
                        bool zdExecErr = true;
                        try
                        {
                            zdRetVal = zaSqlCnn.atsSqlCommand.ExecuteNonQuery();
                            if (zdRetVal == 0)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, 100, false);
                            }
                            else
                            {
                                zdExecErr = false;
                            }
                        }
                        catch (DbException zaExc)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false);
                        }
                        catch (Exception zaExc)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false);
                        }
                        finally
                        {
                            // The shared command is cleared and disposed in finally. An exception
                            // is only reported here: execution continues to ysetSqlerrd with
                            // zdRetVal still 0, and the method returns 0.
                            zaSqlCnn.atsSqlCommand.Parameters.Clear();
                            zaSqlCnn.atsSqlCommand.Dispose();
                            SqlAdonetOptions.yensureHaveTran(zarcb, zaSqlCnn, ref zaSqlBlock, ref zdExecErr);
                        }

                        // SQLERRD slot 3 receives the affected-row count, or 0 when execution
                        // threw.
                        SQLComproc.ysetSqlerrd(zdRetVal, ref zaSqlBlock, 3);
                    }

                    // Codes not handled by any branch above fall through here and return 0 without
                    // executing anything further.
                    return 0;
                }
                finally
                {
                    // The distributed-transaction helper is disposed on every path out of the
                    // inner try, before the outer finally issues lock mode 7.
                    dtcTransaction?.Dispose();
                }
            }
            catch (SQLAdonetGetDtcTransactionException zAdonetExc)
            {
                // Kind 2 is used only for this exception type, in every statement method of this
                // class.
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zAdonetExc, 2, false);
                return -1;
            }
            finally
            {
                impl.yDynamicLock(zarcb, 7, ref zaSqlCnn.atsDynamicLock);
            }
        }

        /// <summary>
        /// [SQLCLR変換内部情報]SQL-PREPARE文処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <param name="zaSqlBlock">SQL原始文情報Blockインスタンス</param>
        /// <param name="zaSqlCnn">接続情報インスタンス</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9PREPARE(
            RCB zarcb,
            ref SqlBlock zaSqlBlock,
            SqlCnn zaSqlCnn
        )
        {
            int zdLoop;
            string zdConnStr;

            bool zdStmtoptftr = false;
            uint zdCommandTimeout = 0;

            SqlUnit sqlUnit;

            SqlThreadInfo zaThreadInf;
            System.Collections.Hashtable zdPrepLib;

            zaThreadInf = (SqlThreadInfo)zarcb.RCBWODBC;

            ImplBase impl = null;
            this.ygetobject(zarcb, ref impl);
            // Mode 5 is answered by mode 7 in the outer finally, covering every return below.
            impl.yDynamicLock(zarcb, 5, ref zaSqlCnn.atsDynamicLock);

            try
            {
                var dtcTransaction = new SqlAdonetDistributedTransaction(zarcb, zaSqlCnn);

                try
                {
                    // レコード情報をクローズ
                    if (zaSqlBlock.zsPrepareUnit != null)
                    {

                        // A statement PREPARE keeps its units in the prepare unit's
                        // SqlLibraryInfo. Without a prepare unit, the cursor unit's library is
                        // used. Both are Hashtables keyed by connection name.
                        zdPrepLib = (System.Collections.Hashtable)zaSqlBlock.zsPrepareUnit.SqlLibraryInfo;
                    }
                    else
                    {
                        zdPrepLib = (System.Collections.Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;
                    }

                    if (zdPrepLib != null)
                    {

                        // A previous PREPARE of the same statement on this connection left a unit
                        // under the connection name. That unit is torn down before the new one is
                        // built.
                        sqlUnit = (SqlUnit)zdPrepLib[zaSqlCnn.atsCnnName];

                        if (sqlUnit != null)
                        {
                            if (sqlUnit.atsCursorPrepareState != 4u)
                            {
                                // The unit is marked 4 and removed from the connection's
                                // adapter-keyed table before its adapter is disposed and nulled,
                                // because the adapter is the removal key.
                                sqlUnit.atsCursorPrepareState = 4u;

                                zaSqlCnn.atsSqlUnits.Remove(sqlUnit.atsDataAdapter);

                                try
                                {
                                    if (sqlUnit.atsSqlCommand != null)
                                    {
                                        sqlUnit.atsSqlCommand.Dispose();
                                        sqlUnit.atsSqlCommand = null;
                                    }

                                    if (sqlUnit.atsDataRow != null)
                                    {
                                        sqlUnit.atsDataRow = null;
                                    }

                                    if (sqlUnit.atsDataTable != null)
                                    {
                                        // The DataTable's rows are cleared before the reference is
                                        // dropped. The row, key and type references are simply
                                        // nulled.
                                        sqlUnit.atsDataTable.Clear();
                                        sqlUnit.atsDataTable = null;
                                    }


                                    if (sqlUnit.atsDataAdapter != null)
                                    {

                                        if (sqlUnit.atsDataAdapter.SelectCommand != null)
                                        {
                                            sqlUnit.atsDataAdapter.SelectCommand.Dispose();
                                        }
                                        // The adapter's SelectCommand is disposed before the
                                        // adapter itself.
                                        sqlUnit.atsDataAdapter.Dispose();
                                        sqlUnit.atsDataAdapter = null;
                                    }

                                    // Resets the unit's row index and, below, its FOR UPDATE flag;
                                    // any reader still open on the unit is closed.
                                    sqlUnit.atsDataIndex = 0;

                                    if (sqlUnit.atsDataReader != null)
                                    {
                                        sqlUnit.atsDataReader.Close();
                                        sqlUnit.atsDataReader = null;
                                    }

                                    if (sqlUnit.atsPrimaryKey != null)
                                    {
                                        sqlUnit.atsPrimaryKey = null;
                                    }

                                    if (sqlUnit.atsDataType != null)
                                    {
                                        sqlUnit.atsDataType = null;
                                    }

                                    sqlUnit.atsFORUPDATEFlg = 0;
                                }
                                catch (DbException zaExc)
                                {
                                    // A failure while releasing the old unit ends PREPARE with -1.
                                    // The old unit is already marked 4 and out of the connection
                                    // table, but it is still in zdPrepLib.
                                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false);
                                    return -1;
                                }
                                catch (Exception zaExc)
                                {
                                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false);
                                    return -1;
                                }
                            }

                            // The old entry leaves the library even when it was already at state
                            // 4. This keeps the Add below from meeting an existing key.
                            zdPrepLib.Remove(zaSqlCnn.atsCnnName);
                        }
                    }

                    // The key-0 timeout is looked up once here and applied to whichever command
                    // the branches below create.
                    if (zaSqlCnn.atsSqlStmtOptions.TryGetValue(0u, out zdCommandTimeout))
                    {
                        zdStmtoptftr = true;
                    }

                    // ychgsql leaves the converted SQL in zaThreadInf.tsSqlString, which the
                    // classification below reads.
                    if (SQLAssist.ychgsql(zarcb, ref zaSqlBlock, zaSqlCnn) < 0)
                    {
                        return -1;
                    }

                    // The fourth argument is 1u, where JMP9SCSROPN passes 2u. JMP9DCSROPN proceeds
                    // only from state 1, and JMP9EXECUTE rejects state 3 and 4.
                    sqlUnit = new SqlUnit(
                               zaSqlCnn.atsOdbcHdbc,
                               zaSqlCnn.atsOdbcHdbc,
                               null,
                               1u,
                               false,
                               null);

                    // システム情報チェック
                    if (zaSqlBlock.zsSystem != null)
                    {
                        // Kind 4 stores a program name with atsProgramDefine false, and kind 5
                        // stores one with it true; the last such entry wins. Positioned UPDATE and
                        // DELETE later match cursors on these two fields.
                        for (zdLoop = 1; zdLoop <= zaSqlBlock.zsSystem.Length; zdLoop++)
                        {
                            switch (zaSqlBlock.zsSystem[zdLoop - 1].SqlCommonInfoKind)
                            {
                                case 4:

                                    sqlUnit.atsProgramName = Encoding.UTF8.GetString(
                                                                                  zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Block,
                                                                                  zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Offset,
                                                                                  zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Length
                                                                                  );

                                    sqlUnit.atsProgramDefine = false;
                                    break;
                                case 5:
                                    sqlUnit.atsProgramName = Encoding.UTF8.GetString(
                                                                                    zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Block,
                                                                                    zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Offset,
                                                                                    zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Length
                                                                                    );
                                    sqlUnit.atsProgramDefine = true;
                                    break;
                                default:

                                    continue;
                            }
                        }
                    }

                    // Classification works on an upper-cased, trimmed copy. The command texts
                    // below still use the original tsSqlString.
                    zdConnStr = zaThreadInf.tsSqlString.ToUpper().Trim();

                    // Only a match at position 0 counts as a query. For example, "  select a from
                    // t" trims to "SELECT A FROM T" and qualifies, while text where SELECT appears
                    // later does not.
                    int zPosition = zdConnStr.IndexOf("SELECT");

                    bool zCallProc = false;
                    // The stored-procedure pattern is tested on the upper-cased text. It is acted
                    // on only when the statement does not start with SELECT and SQLCLR is off.
                    if (SqlConst.ZC_REGEX_STOREDPROCEDURE_STATEMENT2.Match(zdConnStr).Success)
                    {
                        zCallProc = true;
                    }

                    // Query statements set thread statement code 1 and get an adapter whose
                    // SelectCommand holds the original text. JMP9EXECUTE and JMP9DCSROPN recognise
                    // this layout by the SelectCommand's text being non-null.
                    if (zPosition == 0)
                    {
                        zaThreadInf.tsStatementCode = 1u;

                        sqlUnit.atsDataAdapter = zaSqlCnn.atsProviderFactory.CreateDataAdapter();
                        sqlUnit.atsDataAdapter.SelectCommand = zaSqlCnn.atsProviderFactory.CreateCommand();
                        sqlUnit.atsDataAdapter.SelectCommand.CommandText = zaThreadInf.tsSqlString;
                        sqlUnit.atsDataAdapter.SelectCommand.Connection = zaSqlCnn.atsSqlConnect;

                        if (zdStmtoptftr)
                        {
                            sqlUnit.atsDataAdapter.SelectCommand.CommandTimeout = (int)zdCommandTimeout;
                        }
                    }
                    else if (zCallProc && !zarcb.RCBWPCBA.PCBBSQLCLR)
                    {
                        string zSql = zaThreadInf.tsSqlString;
                        string zProcedureName = string.Empty;
                        // ストアド名を抜き出す
                        Match zProcedureMatch = SqlConst.ZC_REGEX_STOREDPROCEDURE_GET_NAME.Match(zSql);
                        // Two name patterns are tried in order, and the name is the trimmed
                        // "procedure" group of the first that matches.
                        if (zProcedureMatch.Success)
                        {
                            zProcedureName = zProcedureMatch.Groups["procedure"].Value.Trim();
                        }
                        else
                        {
                            zProcedureMatch = SqlConst.ZC_REGEX_STOREDPROCEDURE_GET_NAME2.Match(zSql);
                            if (zProcedureMatch.Success)
                            {
                                zProcedureName = zProcedureMatch.Groups["procedure"].Value.Trim();
                            }
                        }

                        // With a name, the statement is treated like a query: code 4, and an
                        // adapter whose SelectCommand text is only the procedure name. If neither
                        // pattern matched, the procedure call is prepared as a plain command, as
                        // in the last branch.
                        if (zProcedureName != string.Empty)
                        {
                            zaThreadInf.tsStatementCode = 4u;
                            sqlUnit.atsDataAdapter = zaSqlCnn.atsProviderFactory.CreateDataAdapter();
                            sqlUnit.atsDataAdapter.SelectCommand = zaSqlCnn.atsProviderFactory.CreateCommand();
                            sqlUnit.atsDataAdapter.SelectCommand.CommandText = zProcedureName;
                            sqlUnit.atsDataAdapter.SelectCommand.Connection = zaSqlCnn.atsSqlConnect;
                            if (zdStmtoptftr)
                            {
                                sqlUnit.atsDataAdapter.SelectCommand.CommandTimeout = (int)zdCommandTimeout;
                            }
                        }
                        else
                        {
                            sqlUnit.atsSqlCommand = zaSqlCnn.atsProviderFactory.CreateCommand();
                            sqlUnit.atsSqlCommand.CommandText = zaThreadInf.tsSqlString;
                            sqlUnit.atsSqlCommand.Connection = zaSqlCnn.atsSqlConnect;
                            if (zdStmtoptftr)
                            {
                                sqlUnit.atsSqlCommand.CommandTimeout = (int)zdCommandTimeout;
                            }
                            sqlUnit.atsDataAdapter = zaSqlCnn.atsProviderFactory.CreateDataAdapter();
                        }
                    }
                    else
                    {
                        // Non-query statements keep their text in atsSqlCommand. The adapter is
                        // still created because the connection's unit table is keyed by it; a
                        // Hashtable rejects a null key.
                        sqlUnit.atsSqlCommand = zaSqlCnn.atsProviderFactory.CreateCommand();
                        sqlUnit.atsSqlCommand.CommandText = zaThreadInf.tsSqlString;
                        sqlUnit.atsSqlCommand.Connection = zaSqlCnn.atsSqlConnect;
                        if (zdStmtoptftr)
                        {
                            sqlUnit.atsSqlCommand.CommandTimeout = (int)zdCommandTimeout;
                        }
                        sqlUnit.atsDataAdapter = zaSqlCnn.atsProviderFactory.CreateDataAdapter();
                    }

                    if (zdPrepLib == null)
                    {
                        // The library is created on first use and stored back on the prepare or
                        // cursor unit at the end of the method.
                        zdPrepLib = new System.Collections.Hashtable();
                    }

                    zdPrepLib.Add(zaSqlCnn.atsCnnName, sqlUnit);

                    if (zaSqlCnn.atsSqlUnits == null)
                    {
                        zaSqlCnn.atsSqlUnits = new System.Collections.Hashtable();
                    }
                    // Registered under its adapter, the key that JMP9CMITRBK, JMP9STMTCLR and
                    // JMP9CSRCLOS use to take units off the connection again.
                    zaSqlCnn.atsSqlUnits.Add(sqlUnit.atsDataAdapter, sqlUnit);

                    if (zaSqlBlock.zsPrepareUnit != null)
                    {
                        zaSqlBlock.zsPrepareUnit.SqlLibraryInfo = zdPrepLib;
                    }
                    else
                    {
                        zaSqlBlock.zsCursorUnit.SqlLibraryInfo = zdPrepLib;
                    }
                    return 0;
                }
                finally
                {
                    dtcTransaction?.Dispose();
                }
            }
            catch (SQLAdonetGetDtcTransactionException zAdonetExc)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zAdonetExc, 2, false);
                return -1;
            }
            finally
            {
                impl.yDynamicLock(zarcb, 7, ref zaSqlCnn.atsDynamicLock);
            }
        }

        /// <summary>
        /// [SQLCLR変換内部情報]SQL-EXECUTE文発行処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <param name="zaSqlBlock">SQL原始文情報Blockインスタンス</param>
        /// <param name="zaSqlCnn">接続情報インスタンス</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9EXECUTE(
            RCB zarcb,
            ref SqlBlock zaSqlBlock,
            SqlCnn zaSqlCnn
        )
        {
            SqlThreadInfo zaThreadInf;

            System.Collections.Hashtable zdPrepLib;
            SqlUnit sqlUnit = null;

            int zdRetVal = 0;
            int zdRowNum = 0;
            int zdForNum = 0;
            int zdParmNum = 0;

            bool zdUpdInfo = false;
            bool zdHostVarFlag = false;

            int zdLoop = 0;
            int zdRetTmp = 0;
            int zdPos = 0;

            DbDataReader zdDataReader = null;

            ImplBase impl = null;

            int zdPosition = 0;
            char[] zdWork = null;
            // Fixed at 54 bytes, so a cursor name in a prepared positioned statement is cut to its
            // first 54 characters.
            byte[] zdWork2 = new byte[54];
            string zdCurName = null;
            bool zdExistsSystem = false;
            string zdSystemName = null;
            SqlUnit zdTargetSqlUnit = null;
            SqlUnit zdSqlUnit = null;
            IDictionaryEnumerator zdDictionaryE;
            string zSqlString = null;
            string zSqlStringUpper = null;

            zaThreadInf = (SqlThreadInfo)zarcb.RCBWODBC;

            this.ygetobject(zarcb, ref impl);
            // Mode 5 here is answered by mode 7 in the outer finally.
            impl.yDynamicLock(zarcb, 5, ref zaSqlCnn.atsDynamicLock);

            try
            {
                var dtcTransaction = new SqlAdonetDistributedTransaction(zarcb, zaSqlCnn);

                try
                {
                    bool zCallProc = false;

                    // The library is found the same way as in JMP9PREPARE: the prepare unit first,
                    // then the cursor unit.
                    if (zaSqlBlock.zsPrepareUnit != null)
                    {
                        zdPrepLib = (System.Collections.Hashtable)zaSqlBlock.zsPrepareUnit.SqlLibraryInfo;
                    }
                    else
                    {
                        zdPrepLib = (System.Collections.Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;
                    }

                    if (zdPrepLib != null)
                    {
                        sqlUnit = (SqlUnit)zdPrepLib[zaSqlCnn.atsCnnName];
                    }

                    // EXECUTE without a prior PREPARE on this connection, or after the unit was
                    // released to state 4, is rejected with -999999600.
                    if (zdPrepLib == null || sqlUnit == null || (sqlUnit != null && sqlUnit.atsCursorPrepareState == 4u))
                    {
                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999600, false);
                        return -1;
                    }

                    // A state-3 unit has been opened as a cursor by JMP9DCSROPN and is rejected
                    // with -999999000.
                    if (sqlUnit.atsCursorPrepareState == 3u)
                    {
                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999000, false);
                        return -1;
                    }
                    else
                    {
                        // A SelectCommand with text means PREPARE classified the statement as a
                        // query or a named procedure. It runs as a reader with thread statement
                        // code 1, which replaces the 4 a procedure prepare set.
                        if ((sqlUnit.atsDataAdapter.SelectCommand != null) && (sqlUnit.atsDataAdapter.SelectCommand.CommandText != null))
                        {
                            zCallProc = true;
                            zaThreadInf.tsStatementCode = 1u;

                            // Parameters from the previous EXECUTE are dropped before row 1 of the
                            // host variables is bound. ysetparm receives the adapter with kind 1
                            // rather than a command with kind 0.
                            sqlUnit.atsDataAdapter.SelectCommand.Parameters.Clear();

                            if (zaSqlBlock.zsHostVars != null)
                            {
                                zdParmNum = 1;
                                if (SQLAssist.ysetparm(zarcb, ref zaSqlBlock, sqlUnit.atsDataAdapter, 1, zdParmNum, zaSqlCnn) < 0)
                                {
                                    return -1;
                                }
                            }

                            bool zdConErr = true;
                            try
                            {
                                // The SelectCommand is pointed at the connection's current
                                // transaction, or at none, before every execution.
                                if (zaSqlCnn.atsSqlTran != null)
                                {
                                    sqlUnit.atsDataAdapter.SelectCommand.Transaction = zaSqlCnn.atsSqlTran;
                                }
                                else
                                {
                                    sqlUnit.atsDataAdapter.SelectCommand.Transaction = null;
                                }

                                zdDataReader = sqlUnit.atsDataAdapter.SelectCommand.ExecuteReader();

                                // As in JMP9PDNGSQL, the reader also goes to the SQL pipe while
                                // RCBBSQLRSET is set under SQLCLR.
                                if (zarcb.RCBWPCBA.PCBBSQLCLR && zarcb.RCBBSQLRSET)
                                {
                                    SqlContextAdapter.SendToSqlPipe((System.Data.SqlClient.SqlDataReader)zdDataReader);
                                }

                                if (zdDataReader == null)
                                {
                                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, 100, false);
                                }

                                // カーソル宣言部ホスト変数チェック
                                if (zaSqlBlock.zsHostVars != null)
                                {
                                    // Results are bound into host variables only when some host
                                    // variable has a nonzero flag; otherwise the rows are read and
                                    // discarded.
                                    for (zdLoop = 0; zdLoop < zaSqlBlock.zsHostVars.Length; zdLoop++)
                                    {
                                        if (zaSqlBlock.zsHostVars[zdLoop].SqlHostVarFlag != 0)
                                        {
                                            zdHostVarFlag = true;
                                            break;
                                        }
                                    }

                                    if (zdHostVarFlag)
                                    {
                                        zdRetTmp = SQLAssist.ybindcol(
                                                            zarcb,
                                                            ref zaSqlBlock,
                                                            zdDataReader,
                                                            2,
                                                            zaSqlCnn
                                                            );
                                    }

                                    if (zdRetTmp == -1)
                                    {
                                        return -1;
                                    }
                                }
                                // Any reader, even an empty one, clears zdConErr. A null reader
                                // leaves it true and was already reported as code 100.
                                zdConErr = (zdDataReader == null);
                            }
                            catch (DbException zaExc)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false);
                                return -1;
                            }
                            catch (Exception zaExc)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false);
                                return -1;
                            }
                            finally
                            {
                                // After each query EXECUTE, the reader is cancelled and closed.
                                // The SelectCommand is then replaced by a fresh command carrying
                                // the same text and timeout, which drops its parameters and
                                // transaction before the next EXECUTE.
                                sqlUnit.atsDataAdapter.SelectCommand.Cancel();

                                if (zdDataReader != null)
                                {
                                    zdDataReader.Close();
                                    zdDataReader.Dispose();
                                }

                                string zCommandText = sqlUnit.atsDataAdapter.SelectCommand.CommandText;
                                int zCommandTimeout = sqlUnit.atsDataAdapter.SelectCommand.CommandTimeout;

                                sqlUnit.atsDataAdapter.SelectCommand.Dispose();

                                sqlUnit.atsDataAdapter.SelectCommand = zaSqlCnn.atsSqlConnect.CreateCommand();
                                sqlUnit.atsDataAdapter.SelectCommand.CommandText = zCommandText;
                                sqlUnit.atsDataAdapter.SelectCommand.CommandTimeout = zCommandTimeout;

                                SqlAdonetOptions.yensureHaveTran(zarcb, zaSqlCnn, ref zaSqlBlock, ref zdConErr);
                            }

                            if (zdDataReader != null && zdConErr)
                            {
                                return -1;
                            }
                        }
                        else
                        {
                            // For a non-query, the prepared command's text is copied into the
                            // thread info so the positioned-statement check and yexecimm work on
                            // it.
                            zaThreadInf.tsSqlString = sqlUnit.atsSqlCommand.CommandText;

                            zSqlStringUpper = zaThreadInf.tsSqlString.ToUpper();
                            zSqlStringUpper = zSqlStringUpper.Trim();
                            zSqlString = zaThreadInf.tsSqlString.Trim();

                            // Only a trimmed text starting with UPDATE or DELETE that
                            // ychkwherecurrentof accepts is positioned. It sets thread code 2 or 3
                            // and takes the cursor-lookup path below. For example, "UPDATE T SET A
                            // = 1 WHERE CURRENT OF C1" becomes code 2.
                            if (zSqlStringUpper.IndexOf("UPDATE") == 0)
                            {
                                if (SQLAssist.ychkwherecurrentof(zSqlStringUpper))
                                {
                                    zaThreadInf.tsStatementCode = 2u;
                                    zdUpdInfo = true;
                                }
                            }
                            else if (zSqlStringUpper.IndexOf("DELETE") == 0)
                            {
                                if (SQLAssist.ychkwherecurrentof(zSqlStringUpper))
                                {
                                    zaThreadInf.tsStatementCode = 3u;
                                    zdUpdInfo = true;
                                }
                            }
                        }
                    }


                    //  実行
                    if (zCallProc)
                    {
                        /* 初期化済み */
                    }
                    else if (zdUpdInfo)
                    {
                        // The " OF " position found in the upper-cased copy is applied to the
                        // trimmed original, whose characters line up because ToUpper keeps the
                        // length. The cursor name therefore keeps its original case.
                        zdPosition = zSqlStringUpper.IndexOf(" OF ");
                        zdWork = zSqlString.ToCharArray(zdPosition + 4, zSqlString.Length - (zdPosition + 4));

                        if (zdWork == null)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999700, false);
                            return -1;
                        }

                        for (zdLoop = 0; zdLoop < zdWork.Length; zdLoop++)
                        {
                            if (zdWork[zdLoop] != ' ')
                            {
                                break;
                            }
                        }

                        if (zdLoop >= zdWork.Length)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999700, false);
                            return -1;
                        }
                        else
                        {
                            // Copies up to the next space or 54 bytes, converting each char with
                            // Convert.ToByte, which throws OverflowException for a char above
                            // U+00FF.
                            for (zdPos = 0; (zdLoop < zdWork.Length) && (zdPos < zdWork2.Length) && (zdWork[zdLoop] != ' '); zdPos++, zdLoop++)
                            {
                                zdWork2[zdPos] = System.Convert.ToByte(zdWork[zdLoop]);
                            }
                            zdCurName = Encoding.UTF8.GetString(zdWork2, 0, zdPos);

                            if (zaSqlBlock.zsSystem != null)
                            {
                                // Kind 4 and 5 entries supply the program name, and kind 5 also
                                // sets the define flag, mirroring what JMP9PREPARE and JMP9SCSROPN
                                // stored on the cursor units.
                                for (zdLoop = 0; zdLoop < zaSqlBlock.zsSystem.Length; zdLoop++)
                                {
                                    switch (zaSqlBlock.zsSystem[zdLoop].SqlCommonInfoKind)
                                    {
                                        case 4:

                                            zdSystemName = Encoding.UTF8.GetString(
                                                                                zaSqlBlock.zsSystem[zdLoop].SqlHostVarCOBOL.Block,
                                                                                zaSqlBlock.zsSystem[zdLoop].SqlHostVarCOBOL.Offset,
                                                                                zaSqlBlock.zsSystem[zdLoop].SqlHostVarCOBOL.Length
                                                                                );

                                            break;
                                        case 5:
                                            zdSystemName = Encoding.UTF8.GetString(
                                                                                zaSqlBlock.zsSystem[zdLoop].SqlHostVarCOBOL.Block,
                                                                                zaSqlBlock.zsSystem[zdLoop].SqlHostVarCOBOL.Offset,
                                                                                zaSqlBlock.zsSystem[zdLoop].SqlHostVarCOBOL.Length
                                                                                );

                                            zdExistsSystem = true;
                                            break;
                                        default:

                                            continue;
                                    }
                                }
                            }

                            // The last live unit that the enumeration yields with a matching
                            // cursor name, define flag and program name is the target. If none
                            // matches, -999999700 is reported.
                            zdDictionaryE = zaSqlCnn.atsSqlUnits.GetEnumerator();
                            while (zdDictionaryE.MoveNext())
                            {
                                zdTargetSqlUnit = (SqlUnit)zdDictionaryE.Value;
                                if ((zdTargetSqlUnit.atsCursorName == zdCurName)
                                  && (zdTargetSqlUnit.atsProgramDefine == zdExistsSystem)
                                  && (zdTargetSqlUnit.atsProgramName == zdSystemName)
                                  && (zdTargetSqlUnit.atsCursorPrepareState != 4u))
                                {
                                    zdSqlUnit = zdTargetSqlUnit;
                                }
                            }

                            if (zdSqlUnit == null)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999700, false);
                                return -1;
                            }
                        }

                        // The positioned statement runs through yexecimm against the matched
                        // cursor unit, not the prepared command.
                        if (SQLAssist.yexecimm(zarcb, ref zaSqlBlock, zaSqlCnn, zdSqlUnit) == -1)
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        // Non-query EXECUTE repeats the command as many times as ygetfor reports.
                        // A negative result is passed to yerrmsg as the error code.
                        zdRetTmp = SQLComproc.ygetfor(ref zaSqlBlock, out zdForNum);
                        if (zdRetTmp < 0)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, zdRetTmp, false);
                            return -1;
                        }

                        // The transaction is attached once before the loop. After each success it
                        // is attached again to the rebuilt command.
                        if (zaSqlCnn.atsSqlTran != null)
                        {
                            sqlUnit.atsSqlCommand.Transaction = zaSqlCnn.atsSqlTran;
                        }
                        else
                        {
                            sqlUnit.atsSqlCommand.Transaction = null;
                        }

                        for (zdLoop = 0; zdLoop < zdForNum; zdLoop++)
                        {
                            if (zaSqlBlock.zsHostVars != null)
                            {
                                // Host-variable rows are bound 1-based, so the first pass uses row
                                // 1.
                                zdParmNum = zdLoop + 1;
                                if (SQLAssist.ysetparm(zarcb, ref zaSqlBlock, sqlUnit.atsSqlCommand, 0, zdParmNum, zaSqlCnn) == -1)
                                {
                                    return -1;
                                }
                            }
                            bool zdRetErr = true;
                            try
                            {
                                zdRowNum = sqlUnit.atsSqlCommand.ExecuteNonQuery();
                                zdRetVal += zdRowNum;

                                zdRetErr = false;
                            }
                            catch (DbException zaExc)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false);
                                return -1;
                            }
                            catch (Exception zaExc)
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false);
                                return -1;
                            }
                            finally
                            {
                                // Parameters are cleared and yensureHaveTran is called after each
                                // execution. This happens even when a catch has already decided to
                                // return -1.
                                sqlUnit.atsSqlCommand.Parameters.Clear();

                                SqlAdonetOptions.yensureHaveTran(zarcb, zaSqlCnn, ref zaSqlBlock, ref zdRetErr);
                            }

                            if (zdRetErr)
                            {
                                return -1;
                            }
                            else
                            {
                                // After each successful execution the command is disposed and
                                // recreated with the same text and timeout.
                                string zCommandText = sqlUnit.atsSqlCommand.CommandText;
                                int zCommandTimeout = sqlUnit.atsSqlCommand.CommandTimeout;

                                sqlUnit.atsSqlCommand.Dispose();

                                sqlUnit.atsSqlCommand = zaSqlCnn.atsSqlConnect.CreateCommand();
                                sqlUnit.atsSqlCommand.CommandText = zCommandText;
                                sqlUnit.atsSqlCommand.CommandTimeout = zCommandTimeout;

                                if (zaSqlCnn.atsSqlTran != null)
                                {
                                    sqlUnit.atsSqlCommand.Transaction = zaSqlCnn.atsSqlTran;
                                }

                            }
                        }

                        // Unlike JMP9PDNGSQL, a zero total here both reports code 100 and makes
                        // EXECUTE return -1, without setting SQLERRD.
                        if (zdRetVal == 0)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, 100, false);
                            return -1;
                        }

                        // The summed affected-row count across all passes goes to SQLERRD slot 3.
                        SQLComproc.ysetSqlerrd(zdRetVal, ref zaSqlBlock, 3);
                    }

                    return 0;
                }
                finally
                {
                    dtcTransaction?.Dispose();
                }
            }
            catch (SQLAdonetGetDtcTransactionException zAdonetExc)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zAdonetExc, 2, false);
                return -1;
            }
            finally
            {
                impl.yDynamicLock(zarcb, 7, ref zaSqlCnn.atsDynamicLock);
            }
        }

        /// <summary>
        /// [SQLCLR変換内部情報]SQLCALL PROCEDURE文発行処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <param name="zaSqlBlock">SQL原始文情報Blockインスタンス</param>
        /// <param name="zaSqlCnn">接続情報インスタンス</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9CALLPRO(
            RCB zarcb,
            ref SqlBlock zaSqlBlock,
            SqlCnn zaSqlCnn
        )
        {
            uint zCommandTimeout = 0;
            int zRetCD = 0;

            ImplBase impl = null;
            SqlThreadInfo zaThreadInf = (SqlThreadInfo)zarcb.RCBWODBC;

            this.ygetobject(zarcb, ref impl);

            impl.yDynamicLock(zarcb, 5, ref zaSqlCnn.atsDynamicLock);

            // Stays true until the statement completes, and on every early -1 return. The finally
            // hands it to yensureHaveTran, and the check after the try turns it into the method's
            // result.
            bool zdError = true;
            try
            {
                if (zarcb.RCBWPCBA.PCBBSQLCLR)
                {
                    // Under SQLCLR, the statement text is first tested against the result-set
                    // start and end patterns. A match only sets or clears RCBBSQLRSET, which
                    // JMP9PDNGSQL and JMP9EXECUTE check before sending readers to the SQL pipe,
                    // and returns 0 without running SQL.
                    string zSqlStatement = zaSqlBlock.zsStatemnetString.SqlTipbStatementString.SqlStatementString.Trim();

                    Match zReg = SqlConst.ZC_REGEX_COB_SQLCLR_RESULTSET_START.Match(zSqlStatement);
                    if (zReg.Success)
                    {
                        zarcb.RCBBSQLRSET = true;

                        zdError = false;
                        return 0;
                    }

                    zReg = SqlConst.ZC_REGEX_COB_SQLCLR_RESULTSET_END.Match(zSqlStatement);
                    if (zReg.Success)
                    {
                        zarcb.RCBBSQLRSET = false;

                        zdError = false;
                        return 0;
                    }
                }

                // Unlike the other statement methods, the distributed-transaction helper is
                // disposed by a using block.
                using (var dtcTransaction = new SqlAdonetDistributedTransaction(zarcb, zaSqlCnn))
                {
                    if (SQLAssist.ychgsql(zarcb, ref zaSqlBlock, zaSqlCnn) < 0)
                    {
                        return -1;
                    }

                    // A new command is created for the call, and its text is the procedure name
                    // taken from the SqlBlock. Its command type is reset to Text in the finally
                    // block before disposal.
                    zaSqlCnn.atsSqlCommand = zaSqlCnn.atsSqlConnect.CreateCommand();
                    zaSqlCnn.atsSqlCommand.CommandText = zaSqlBlock.zsStoredProcedureName.SqlStatementString;

                    if (zaSqlCnn.atsSqlStmtOptions.TryGetValue(0u, out zCommandTimeout))
                    {
                        zaSqlCnn.atsSqlCommand.CommandTimeout = (int)zCommandTimeout;
                    }

                    if (zaSqlCnn.atsSqlCommand.Connection == null)
                    {
                        zaSqlCnn.atsSqlCommand.Connection = zaSqlCnn.atsSqlConnect;
                    }

                    if (zaSqlCnn.atsSqlTran != null)
                    {
                        zaSqlCnn.atsSqlCommand.Transaction = zaSqlCnn.atsSqlTran;
                    }

                    string[] acptVariableNames;
                    // ybindprm binds the call's parameters to the connection's command. The names
                    // it reports are handed to yrsltprm after execution.
                    if (SQLAssist.ybindprm(zarcb, ref zaSqlBlock, zaSqlCnn, out acptVariableNames) != 0)
                    {
                        return -1;
                    }

                    try
                    {
                        // The value returned by ExecuteNonQuery is recorded in SQLERRD slot 3 once
                        // the output parameters have been copied back by yrsltprm.
                        zRetCD = zaSqlCnn.atsSqlCommand.ExecuteNonQuery();
                    }
                    catch (DbException zaExc)
                    {
                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false);
                        return -1;
                    }
                    catch (Exception zaExc)
                    {
                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false);
                        return -1;
                    }

                    if (SQLAssist.yrsltprm(zarcb, ref zaSqlBlock, zaSqlCnn, acptVariableNames) != 0)
                    {
                        return -1;
                    }

                    SQLComproc.ysetSqlerrd(zRetCD, ref zaSqlBlock, 3);
                }

                zdError = false;
            }
            catch (SQLAdonetGetDtcTransactionException zAdonetExc)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zAdonetExc, 2, false);
                return -1;
            }
            finally
            {
                // Runs on every exit, including the result-set toggle returns. yensureHaveTran
                // runs first, then the current command is reset to Text, emptied and disposed, and
                // lock mode 7 is issued last.
                SqlAdonetOptions.yensureHaveTran(zarcb, zaSqlCnn, ref zaSqlBlock, ref zdError);

                if (zaSqlCnn.atsSqlCommand != null)
                {
                    zaSqlCnn.atsSqlCommand.CommandType = System.Data.CommandType.Text;
                    zaSqlCnn.atsSqlCommand.Parameters.Clear();
                    zaSqlCnn.atsSqlCommand.Dispose();
                }

                impl.yDynamicLock(zarcb, 7, ref zaSqlCnn.atsDynamicLock);
            }

            // zdError is still true after the finally when an early return did not happen through
            // the success path.
            if (zdError)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// [SQLCLR変換内部情報]カーソルOPEN処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <param name="zaSqlBlock">SQL原始文情報Blockインスタンス</param>
        /// <param name="zaSqlCnn">接続情報インスタンス</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9SCSROPN(
            RCB zarcb,
            ref SqlBlock zaSqlBlock,
            SqlCnn zaSqlCnn
        )
        {
            System.Collections.Hashtable zdCursLib;
            SqlUnit sqlUnit;

            HandleRef zdCompDummyHandleRef;
            HandleRef zdConnDummyHandleRef;
            // Default HandleRef values are passed where JMP9PREPARE passes the connection's
            // atsOdbcHdbc.
            zdCompDummyHandleRef = default(HandleRef);
            zdConnDummyHandleRef = default(HandleRef);
            int zdLoop;

            ImplBase impl = null;
            SqlThreadInfo zaThreadInf = (SqlThreadInfo)zarcb.RCBWODBC;

            this.ygetobject(zarcb, ref impl);

            // Mode 5 is answered by mode 7 in the outer finally.
            impl.yDynamicLock(zarcb, 5, ref zaSqlCnn.atsDynamicLock);

            try
            {
                var dtcTransaction = new SqlAdonetDistributedTransaction(zarcb, zaSqlCnn);

                try
                {
                    // カーソル情報チェック
                    zdCursLib = (System.Collections.Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;

                    // When the cursor library already has a unit for this connection, its
                    // atsCursorTranClose is cleared. An already-open state-2 cursor is rejected
                    // with -999999500, and a released state-4 unit is removed so the new one can
                    // be added.
                    if (zdCursLib != null && zdCursLib.ContainsKey(zaSqlCnn.atsCnnName))
                    {
                        sqlUnit = (SqlUnit)zdCursLib[zaSqlCnn.atsCnnName];

                        if (sqlUnit != null)
                        {
                            sqlUnit.atsCursorTranClose = false;
                        }

                        if (sqlUnit.atsCursorPrepareState == 2u)
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999500, false);
                            return -1;
                        }
                        else if (sqlUnit.atsCursorPrepareState == 4u)
                        {
                            // 最終OPEN情報が残っていればREMOVE
                            zdCursLib.Remove(zaSqlCnn.atsCnnName);
                        }
                    }

                    // Built with the cursor name and 2u. JMP9CMITRBK and JMP9CSRCLOS treat state 2
                    // as a cursor whose unit is discarded when it is closed.
                    sqlUnit = new SqlUnit(
                                               zdConnDummyHandleRef,    // SQLPREPARE兼用につきダミーとする。
                                               zdCompDummyHandleRef,    // SQLPREPARE兼用につきダミーとする。
                                               zaSqlBlock.zsCursorName.SqlStatementString,
                                               2u,
                                               false,
                                               null
                                               );

                    if (SQLAssist.ychgsql(zarcb, ref zaSqlBlock, zaSqlCnn) < 0)
                    {
                        return -1;
                    }

                    // ysetopencursor opens the cursor on the new unit. On failure, any adapter and
                    // SelectCommand it created are disposed here because the unit is never
                    // registered.
                    if (SQLAssist.ysetopencursor(zarcb, ref zaSqlBlock, zaSqlCnn, sqlUnit) != 0)
                    {
                        if (sqlUnit.atsDataAdapter != null)
                        {
                            if (sqlUnit.atsDataAdapter.SelectCommand != null)
                            {
                                sqlUnit.atsDataAdapter.SelectCommand.Dispose();
                            }
                            sqlUnit.atsDataAdapter.Dispose();
                        }

                        return -1;
                    }

                    // システム情報チェック
                    if (zaSqlBlock.zsSystem != null)
                    {
                        // Kind 4 and 5 entries store the program name and define flag on the
                        // cursor. These are the fields positioned UPDATE and DELETE match on.
                        for (zdLoop = 1; zdLoop <= zaSqlBlock.zsSystem.Length; zdLoop++)
                        {
                            switch (zaSqlBlock.zsSystem[zdLoop - 1].SqlCommonInfoKind)
                            {
                                case 4:
                                    sqlUnit.atsProgramName = Encoding.UTF8.GetString(
                                                                      zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Block,
                                                                      zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Offset,
                                                                      zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Length
                                                                      );
                                    sqlUnit.atsProgramDefine = false;
                                    break;
                                case 5:
                                    sqlUnit.atsProgramName = Encoding.UTF8.GetString(
                                                                     zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Block,
                                                                     zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Offset,
                                                                     zaSqlBlock.zsSystem[zdLoop - 1].SqlHostVarCOBOL.Length
                                                                     );
                                    sqlUnit.atsProgramDefine = true;
                                    break;
                                default:

                                    continue;
                            }
                        }
                    }

                    if (zdCursLib == null)
                    {
                        zdCursLib = new System.Collections.Hashtable();
                    }

                    // The unit goes into the cursor library under the connection name, with the
                    // library created on first use.
                    zdCursLib.Add(zaSqlCnn.atsCnnName, sqlUnit);

                    if (zaSqlCnn.atsSqlUnits == null)
                    {
                        zaSqlCnn.atsSqlUnits = new System.Collections.Hashtable();
                    }
                    // Keyed by the adapter that ysetopencursor set up. A Hashtable rejects a null
                    // key, so this step relies on that adapter existing.
                    zaSqlCnn.atsSqlUnits.Add(sqlUnit.atsDataAdapter, sqlUnit);
                    zaSqlBlock.zsCursorUnit.SqlLibraryInfo = zdCursLib;
                    return 0;
                }
                finally
                {
                    dtcTransaction?.Dispose();
                }
            }
            catch (SQLAdonetGetDtcTransactionException zAdonetExc)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zAdonetExc, 2, false);
                return -1;
            }
            finally
            {
                impl.yDynamicLock(zarcb, 7, ref zaSqlCnn.atsDynamicLock);
            }
        }

        /// <summary>
        /// [SQLCLR変換内部情報]カーソルDECLARE-OPEN処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <param name="zaSqlBlock">SQL原始文情報Blockインスタンス</param>
        /// <param name="zaSqlCnn">接続情報インスタンス</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9DCSROPN(
            RCB zarcb,
            ref SqlBlock zaSqlBlock,
            SqlCnn zaSqlCnn
        )
        {
            SqlThreadInfo zaThreadInf = (SqlThreadInfo)zarcb.RCBWODBC;

            System.Collections.Hashtable zdCursLib;
            SqlUnit sqlUnit = null;

            ImplBase impl = null;

            this.ygetobject(zarcb, ref impl);

            // Mode 5 is answered by mode 7 in the outer finally.
            impl.yDynamicLock(zarcb, 5, ref zaSqlCnn.atsDynamicLock);

            try
            {
                var dtcTransaction = new SqlAdonetDistributedTransaction(zarcb, zaSqlCnn);

                try
                {
                    // カーソル情報チェック
                    zdCursLib = (System.Collections.Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;

                    // The prepared statement's unit is stored in the cursor unit's library.
                    // JMP9PREPARE puts it there when the SqlBlock has no prepare unit.
                    if (zdCursLib != null)
                    {
                        // SQL文字列はカーソルオブジェクトにあるので取得して上書きする
                        sqlUnit = (SqlUnit)zdCursLib[zaSqlCnn.atsCnnName];
                    }

                    if (sqlUnit != null)
                    {
                        sqlUnit.atsCursorTranClose = false;
                    }

                    // Only a unit in state 1 or 3 can be opened here. No library, no unit for this
                    // connection, or any other state gives -999999600, and state 3 is then
                    // rejected as already open.
                    if (zdCursLib == null || sqlUnit == null || (sqlUnit != null && sqlUnit.atsCursorPrepareState != 1u && sqlUnit.atsCursorPrepareState != 3u))
                    {
                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999600, false);
                        return -1;
                    }

                    if (sqlUnit.atsCursorPrepareState == 3u)
                    {
                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999500, false);
                        return -1;
                    }
                    else
                    {
                        if (sqlUnit.atsDataAdapter != null)
                        {
                            if (sqlUnit.atsDataAdapter.SelectCommand != null)
                            {
                                try
                                {
                                    // The SQL text for the open is taken from the prepared
                                    // SelectCommand, so nothing is re-parsed. A prepared non-query
                                    // has no SelectCommand and is rejected with -999999600.
                                    zaThreadInf.tsSqlString = sqlUnit.atsDataAdapter.SelectCommand.CommandText;
                                }
                                catch (DbException zaExc)
                                {
                                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 0, false);
                                    return -1;
                                }
                                catch (Exception zaExc)
                                {
                                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zaExc, 1, false);
                                    return -1;
                                }

                                // A thread statement code of 4 is kept; any other value becomes 1
                                // before ysetopencursor runs.
                                if (zaThreadInf.tsStatementCode != 4u)
                                {
                                    zaThreadInf.tsStatementCode = 1u;
                                }

                                sqlUnit.atsDataIndex = 0;

                                // On failure the SelectCommand is rebuilt with the same text and
                                // timeout. The unit stays in state 1 and can be opened again.
                                if (SQLAssist.ysetopencursor(zarcb, ref zaSqlBlock, zaSqlCnn, sqlUnit) != 0)
                                {
                                    // DataAdapterのSelectCommandにCommandTextが設定されている状態で
                                    // OPEN処理が失敗した場合
                                    if (sqlUnit.atsDataAdapter.SelectCommand != null)
                                    {
                                        string zCommandText = sqlUnit.atsDataAdapter.SelectCommand.CommandText;
                                        int zCommandTimeout = sqlUnit.atsDataAdapter.SelectCommand.CommandTimeout;

                                        sqlUnit.atsDataAdapter.SelectCommand.Dispose();

                                        sqlUnit.atsDataAdapter.SelectCommand = zaSqlCnn.atsSqlConnect.CreateCommand();
                                        sqlUnit.atsDataAdapter.SelectCommand.CommandText = zCommandText;
                                        sqlUnit.atsDataAdapter.SelectCommand.CommandTimeout = zCommandTimeout;
                                    }

                                    return -1;
                                }

                                // State 3 marks the prepared unit as an open cursor. The recorded
                                // cursor name is what positioned UPDATE and DELETE search for.
                                sqlUnit.atsCursorPrepareState = 3u;
                                sqlUnit.atsCursorName = zaSqlBlock.zsCursorName.SqlStatementString;
                            }
                            else
                            {
                                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999600, false);
                                return -1;
                            }
                        }
                        else
                        {
                            SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999600, false);
                            return -1;
                        }
                    }

                    return 0;
                }
                finally
                {
                    dtcTransaction?.Dispose();
                }
            }
            catch (SQLAdonetGetDtcTransactionException zAdonetExc)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zAdonetExc, 2, false);
                return -1;
            }
            finally
            {
                impl.yDynamicLock(zarcb, 7, ref zaSqlCnn.atsDynamicLock);
            }
        }

        /// <summary>
        /// [SQLCLR変換内部情報]カーソルCLOSE処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <param name="zaSqlBlock">SQL原始文情報Blockインスタンス</param>
        /// <param name="zaSqlCnn">接続情報インスタンス</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9CSRCLOS(
            RCB zarcb,
            ref SqlBlock zaSqlBlock,
            SqlCnn zaSqlCnn
        )
        {
            System.Collections.Hashtable zdCursLib;
            SqlUnit sqlUnit = null;

            ImplBase impl = null;
            this.ygetobject(zarcb, ref impl);

            // Mode 5 is answered by mode 7 in the outer finally.
            impl.yDynamicLock(zarcb, 5, ref zaSqlCnn.atsDynamicLock);

            try
            {
                var dtcTransaction = new SqlAdonetDistributedTransaction(zarcb, zaSqlCnn);

                try
                {
                    // カーソル情報チェック
                    zdCursLib = (System.Collections.Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;
                    if (zdCursLib != null)
                    {
                        sqlUnit = (SqlUnit)zdCursLib[zaSqlCnn.atsCnnName];
                    }

                    // Closing fails with -999999700 when no unit exists, or when the unit is in
                    // state 1 or 4 without atsCursorTranClose.
                    if (zdCursLib == null || sqlUnit == null
                        || (sqlUnit != null && sqlUnit.atsCursorPrepareState == 1u && sqlUnit.atsCursorTranClose == false)
                        || (sqlUnit != null && sqlUnit.atsCursorPrepareState == 4u && sqlUnit.atsCursorTranClose == false))
                    {
                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999700, false);
                        return -1;
                    }

                    // 解放時エラーチェック
                    if (sqlUnit != null && sqlUnit.atsCursorPrepareState != 2u && sqlUnit.atsCursorPrepareState != 3u)
                    {
                        sqlUnit.atsCursorTranClose = false;

                        return 0;
                    }

                    // yclrcursor releases the cursor's results; a nonzero result ends CLOSE with
                    // -1 and the state unchanged.
                    if (SQLAssist.yclrcursor(zarcb, ref zaSqlBlock, zaSqlCnn, sqlUnit) != 0)
                    {
                        return -1;
                    }

                    // SQL文が解放されていれば管理テーブルから退避。
                    if (sqlUnit.atsCursorPrepareState == 2u)
                    {
                        zdCursLib = (System.Collections.Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;
                        zdCursLib.Remove(zaSqlCnn.atsCnnName);

                        zaSqlCnn.atsSqlUnits.Remove(sqlUnit.atsDataAdapter);

                        sqlUnit.atsDataAdapter = null;
                        sqlUnit.atsCursorPrepareState = 4u;
                    }
                    else
                    {
                        sqlUnit.atsCursorPrepareState = 1u;
                    }

                    return 0;
                }
                finally
                {
                    dtcTransaction?.Dispose();
                }
            }
            catch (SQLAdonetGetDtcTransactionException zAdonetExc)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zAdonetExc, 2, false);
                return -1;
            }
            finally
            {
                impl.yDynamicLock(zarcb, 7, ref zaSqlCnn.atsDynamicLock);
            }
        }

        /// <summary>
        /// [SQLCLR変換内部情報]FETCH用SQL文実行処理
        /// </summary>
        /// <param name="zarcb">ＲＣＢインスタンス</param>
        /// <param name="zaSqlBlock">SQL原始文情報Blockインスタンス</param>
        /// <param name="zaSqlCnn">接続情報インスタンス</param>
        /// <returns>0 = 正常、!0 = エラー</returns>
        public int JMP9CSREXEC(
            RCB zarcb,
            ref SqlBlock zaSqlBlock,
            SqlCnn zaSqlCnn
        )
        {
            System.Collections.Hashtable zdCursLib;
            SqlUnit sqlUnit = null;

            int zdRetVal = 0;

            object zaRst;
            ImplBase impl = null;
            SqlThreadInfo zaThreadInf = (SqlThreadInfo)zarcb.RCBWODBC;

            this.ygetobject(zarcb, ref impl);

            // Mode 5 is answered by mode 7 in the outer finally.
            impl.yDynamicLock(zarcb, 5, ref zaSqlCnn.atsDynamicLock);

            try
            {
                var dtcTransaction = new SqlAdonetDistributedTransaction(zarcb, zaSqlCnn);

                try
                {
                    // カーソル情報チェック
                    zdCursLib = (System.Collections.Hashtable)zaSqlBlock.zsCursorUnit.SqlLibraryInfo;

                    if (zdCursLib != null)
                    {
                        sqlUnit = (SqlUnit)zdCursLib[zaSqlCnn.atsCnnName];
                    }

                    // カーソル情報NULL、前処理未実施なら検査エラー
                    if (zdCursLib == null || sqlUnit == null || (sqlUnit != null && sqlUnit.atsCursorPrepareState != 2u && sqlUnit.atsCursorPrepareState != 3u))
                    {
                        SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, null, -999999700, false);
                        return -1;
                    }

                    zdRetVal = SQLAssist.ychgsql(zarcb, ref zaSqlBlock, zaSqlCnn);
                    if (zdRetVal < 0)
                    {
                        return -1;
                    }

                    // Codes 13, 15, 16 and 17 bind the next values into host variables. Without a
                    // live data reader the unit itself is passed to ybindcol with kind 3; with
                    // one, the reader is passed with kind 2.
                    if (zaSqlBlock.zsStatementCode == 13u
                      || zaSqlBlock.zsStatementCode == 15u
                      || zaSqlBlock.zsStatementCode == 16u
                      || zaSqlBlock.zsStatementCode == 17u
                      )
                    {
                        zaRst = sqlUnit;
                        if (sqlUnit.atsDataReader == null)
                        {
                            zdRetVal = SQLAssist.ybindcol(
                                zarcb,
                                ref zaSqlBlock,
                                zaRst,
                                3,
                                zaSqlCnn
                                );
                        }
                        else
                        {
                            zdRetVal = SQLAssist.ybindcol(
                                zarcb,
                                ref zaSqlBlock,
                                sqlUnit.atsDataReader,
                                2,
                                zaSqlCnn
                                );
                        }

                        if (zdRetVal < 0)
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        // Any other code runs through yexecimm against the cursor's unit, and its
                        // negative result is returned as -1.
                        zdRetVal = SQLAssist.yexecimm(zarcb, ref zaSqlBlock, zaSqlCnn, sqlUnit);
                        if (zdRetVal < 0)
                        {
                            return -1;
                        }
                    }

                    return 0;
                }
                finally
                {
                    dtcTransaction?.Dispose();
                }
            }
            catch (SQLAdonetGetDtcTransactionException zAdonetExc)
            {
                SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, zAdonetExc, 2, false);
                return -1;
            }
            finally
            {
                impl.yDynamicLock(zarcb, 7, ref zaSqlCnn.atsDynamicLock);
            }
        }

        #endregion

        #region 内部クラス

        /// <summary>
        /// 実行クラス基底
        /// </summary>
        public class ImplBaseExecute
        {
        }

        /// <summary>
        /// ADONET版実行クラス
        /// </summary>
        public class ImplADONETExecute : ImplBaseExecute
        {
        }

        /// <summary>
        /// SQLCLR版実行クラス
        /// </summary>
        public class ImplSQLCLRExecute : ImplBaseExecute
        {
        }

        #endregion
    }
}
