/*
 * Enlists an SQL connection in the current System.Transactions transaction through the ADO.NET
 * extension object. Constructing SqlAdonetDistributedTransaction stores the RCB and connection and
 * attaches at once, and Dispose calls the detach step. The static attach method works only for a
 * non-null connection whose atsDistributedTransaction flag is set.
 * SQLAdonetGetDtcTransactionException wraps another exception, reusing its message and keeping it
 * as the inner exception.
 */
using System;
using System.Transactions;

using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    public sealed class SQLAdonetGetDtcTransactionException : System.Exception
    {
        /// <summary>
        /// zaException must be non-null, because its Message is read in the base call.
        /// </summary>
        public SQLAdonetGetDtcTransactionException(Exception zaException)
            : base(zaException.Message, zaException)
        {
        }
    }

    public sealed class SqlAdonetDistributedTransaction : System.IDisposable
    {
        private RCB zsrcb;
        private SqlCnn zsSqlCnn;
        private bool zsDistributedTran;

        /// <param name="zarcb"></param>
        /// <param name="zaSqlCnn"></param>
        public SqlAdonetDistributedTransaction(RCB zarcb, SqlCnn zaSqlCnn)
        {
            zsrcb = zarcb;
            zsSqlCnn = zaSqlCnn;
            // Attaching runs inside the constructor, so a using block around this object covers
            // the work done while enlisted.
            yAttachToCurrentTransaction(zarcb, zaSqlCnn);
        }

        #region Dispose Method

        public void Dispose()
        {
            yDetachToCurrentTransaction();
        }

        #endregion

        /// <param name="zarcb"></param>
        /// <param name="zaSqlCnn"></param>
        /// <returns></returns>
        internal static int yAttachToCurrentTransaction(RCB zarcb, SqlCnn zaSqlCnn)
        {
            // A null connection or a cleared flag skips the extension entirely. The method returns
            // 0 whether or not it attached.
            if (zaSqlCnn != null && zaSqlCnn.atsDistributedTransaction == true)
            {
                IComAdonetExtension ozo_adonetExtension;
                AdonetExtension.ygetAdonetExtensionObj(zarcb, out ozo_adonetExtension);
                ozo_adonetExtension.yAdonetAttachToCurrentTransaction(zaSqlCnn);
            }
            return 0;
        }

        /// <returns></returns>
        private int yDetachToCurrentTransaction()
        {
            return 0;
        }
    }
}
