/*
 * Enlists an ODBC connection in the ambient System.Transactions transaction through DTC for the
 * lifetime of a SqlOdbcDistributedTransaction, and removes it again on Dispose, so it is meant to
 * wrap work in a using block. The constructor does the enlisting, and a private flag records
 * whether it succeeded so that Dispose knows whether to unenlist. Failures surface as one of the
 * two exception types declared here, while other exceptions raised during enlisting or unenlisting
 * are swallowed.
 */
using System;
using System.Runtime.InteropServices;

using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.SQL.ODBC;

using System.EnterpriseServices;
using System.Transactions;



/// <summary>
/// SQLODBC分散トランザクションクラス
/// </summary>
namespace Pelvitia.COBOL.Runtime.SQL.ODBC
{
    /// <summary>
    /// SQLODBC分散トランザクション例外クラス
    /// </summary>
    public sealed class SQLOdbcDistributedTransactionException : Exception
    {
        /// <summary>
        /// ODBC戻り値
        /// </summary>
        public Int16 zsOdbcRetCode;
        /// <summary>
        /// SQLODBC分散トランザクション例外のコンストラクタ
        /// </summary>
        /// <param name="zaOdbcRetCode"></param>
        public SQLOdbcDistributedTransactionException(Int16 zaOdbcRetCode)
        {
            // Keeps the raw ODBC return code from SQLSetConnectAttrW so callers can inspect it;
            // the base message is left at the Exception default.
            zsOdbcRetCode = zaOdbcRetCode;
        }
    };

    /// <summary>
    /// SQLODBC分散トランザクション例外クラス
    /// </summary>
    public sealed class SQLOdbcGetDtcTransactionException : Exception
    {
        /// <summary>
        /// SQLODBC分散トランザクション例外のコンストラクタ
        /// </summary>
        /// <param name="zaException"></param>
        public SQLOdbcGetDtcTransactionException(Exception zaException)
            : base(zaException.Message, zaException)
        {
        }
    };

    /// <summary>
    /// SQLODBC分散トランザクション
    /// </summary>
    public sealed class SqlOdbcDistributedTransaction : IDisposable
    {
        //更新用変数
        private RCB zsrcb;
        /// <summary>
        /// Set only by the constructor and read again by Dispose, so unenlisting acts on the same
        /// connection that was enlisted.
        /// </summary>
        private SqlCnn zsSqlCnn;
        /// <summary>
        /// True only after a successful enlist and reset after a successful unenlist; Dispose does
        /// nothing while it is false.
        /// </summary>
        private Boolean zsDistributedTran;

        /// <summary>
        /// SQLODBC分散トランザクションのコンストラクタ
        /// </summary>
        /// <param name="zarcb"></param>
        /// <param name="zaSqlCnn"></param>
        public SqlOdbcDistributedTransaction(RCB zarcb, SqlCnn zaSqlCnn)
        {
            zsrcb = zarcb;
            zsSqlCnn = zaSqlCnn;

            //分散トランザクション接続(注意：用途指定後に実施する事)
            yAttachToCurrentTransaction(zarcb, zaSqlCnn);           
        }

        /// <summary>
        /// SQLODBC分散トランザクションDispose
        /// </summary>
        public void Dispose()
        {
            // Unenlists only if the constructor enlisted; a second Dispose after a successful one
            // does nothing.
            yDetachToCurrentTransaction();
        }

        /// <summary>
        /// SQLODBC分散トランザクション現行トランザクション接続
        /// </summary>
        /// <param name="zarcb"></param>
        /// <param name="zaSqlCnn"></param>
        /// <returns></returns>
        private int yAttachToCurrentTransaction(RCB zarcb, SqlCnn zaSqlCnn)
        {
            // Does nothing when the connection is null, is not marked for distributed
            // transactions, or there is no ambient transaction; the return value is always 0, so
            // outcomes are reported only through exceptions.
            Int16 Rc = 0;
            HandleRef hdbc;

            // 未接続時、接続済時は何もせず復帰
            if (zaSqlCnn != null)
            {
                hdbc = zaSqlCnn.atsOdbcHdbc;
                // 分散トランザクションの時
                if (zaSqlCnn.atsDistributedTransaction == true)
                {
                    try
                    {
                        IDtcTransaction idtctran = null;
                        // 現行トランザクションあり
                        if (System.Transactions.Transaction.Current != null)
                        {
                            // マネージドトランザクション接続状態、かつ、
                            // 接続済みマネージドトランザクションと現行トランザクションが同一の時
                            if (yIsInManagedTransaction())
                            {
                                // 分散トランザクションへ接続済みの為、何もせず復帰
                            }
                            // 上記以外
                            else
                            {
                                // 現行トランザクションの取得
                                try
                                {
                                    // Wrapped in SQLOdbcGetDtcTransactionException so the caller
                                    // can tell a failure to obtain the DTC transaction apart from
                                    // an ODBC failure.
                                    idtctran = TransactionInterop.GetDtcTransaction(System.Transactions.Transaction.Current);
                                }
                                catch (Exception e)
                                {
                                    throw new SQLOdbcGetDtcTransactionException(e);
                                }
                            }
                        }

                        // DTCトランザクション取得時は、分散トランザクションへ接続する
                        if (idtctran != null)
                        {
                            // Enlists the connection; any return other than SQL_SUCCESS throws
                            // with that code and leaves the flag false.
                            Rc = Win32.SQLSetConnectAttrW(hdbc, Win32.SQL_ATTR_ENLIST_IN_DTC, idtctran, 0);
                            if (Rc == Win32.SQL_SUCCESS)
                            {
                                zsDistributedTran = true;
                            }
                            // 異常時
                            else
                            {
                                throw new SQLOdbcDistributedTransactionException(Rc);
                            }
                            idtctran = null;
                        }
                    }
                    catch (SQLOdbcDistributedTransactionException)
                    {
                        // The two exception types of this file propagate; the bare catch below
                        // swallows every other exception from the enlisting steps.
                        throw;
                    }
                    catch (SQLOdbcGetDtcTransactionException)
                    {
                        throw;
                    }
                    catch { }
                }
            }
            return 0;
        }

        /// <summary>
        /// マネージドトランザクション接続状態、かつ、現行トランザクションと同一かの判定
        /// </summary>
        /// <returns></returns>
        private static bool yIsInManagedTransaction()
        {
            // True only inside a COM+ transaction whose System.Transactions counterpart is the
            // ambient transaction, in which case the caller skips enlisting; a COMException is
            // treated as not being in such a transaction.
            try
            {
                return (System.EnterpriseServices.ContextUtil.IsInTransaction == true)
                    && (System.EnterpriseServices.ContextUtil.SystemTransaction == System.Transactions.Transaction.Current);
            }
            catch (COMException)
            {
                // COM+コンテキスト外
                return false;
            }
        }

        /// <summary>
        /// SQLODBC分散トランザクションデータベース切り離し
        /// </summary>
        /// <returns></returns>
        private int yDetachToCurrentTransaction()
        {
            // Runs only when this object enlisted the connection. Passing 0 as the value unenlists
            // it; only negative return codes count as failure, and the flag then stays true, so a
            // later Dispose would try again.
            Int16 Rc = 0;
            HandleRef hdbc;

            // 未接続時、接続済時は何もせず復帰
            if (zsSqlCnn != null)
            {
                hdbc = zsSqlCnn.atsOdbcHdbc;
                // 分散トランザクションの時
                if (zsSqlCnn.atsDistributedTransaction == true)
                {
                    try
                    {
                        // トランザクション中で、分散トランザクション接続中の時
                        if (zsDistributedTran == true)
                        {
                            // ODBC分散トランザクションの切り離し
                            // 指定ODBC接続オブジェクトから分散トランザクションを切り離す。
                            // 第三パラメータを0にする事で、切り離しが可能
                            Rc = Win32.SQLSetConnectAttrW(hdbc, Win32.SQL_ATTR_ENLIST_IN_DTC, 0, 0);

                            // 切り離し失敗時
                            if (Rc < 0)
                            {
                                throw new SQLOdbcDistributedTransactionException(Rc);
                            }
                            zsDistributedTran = false;
                        }
                    }
                    catch (SQLOdbcDistributedTransactionException)
                    {
                        throw;
                    }
                    catch { }
                }
            }
            return 0;
        }
    }
}
