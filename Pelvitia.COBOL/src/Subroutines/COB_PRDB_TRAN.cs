/*
 * Callable COBOL entry for a transaction request. Procedure passes the session item and zanumber
 * unchanged to COBPRDB.COB_PRDB_TRAN, which copies the first 30 session bytes and returns the
 * connector's status.
 */
namespace Pelvitia.COBOL.Subroutines;

using System;
using Pelvitia.COBOL.Runtime;

public sealed class COB_PRDB_TRAN : Program
{
    private COB_PRDB_TRAN()
    {
    }

    public static void __Cancel() { }

    #region Procedure

    public static Int32 Procedure([COBOLData("{;82;;30}")] COBOLData zasession, Int32 zanumber)
    {
        COBPRDB.COB_PRDB_TRAN a = new COBPRDB.COB_PRDB_TRAN();
        return a.CALL(zasession, zanumber);
    }
    #endregion
    #region IntToCoboldata

    [return: COBOLData("{;1;;4;8:9:0;15}")]
    public static COBOLData IntToCoboldata(Int32 num)
    {
        Byte[] b = System.BitConverter.GetBytes(num);
        return (new COBOLData(b, 0, b.Length));
    }
    #endregion
}
