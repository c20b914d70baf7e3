/*
 * Callable COBOL entry that starts a connector session. Procedure hands the session item to
 * COBPRDB.COB_PRDB_START and returns the connector's status, or -203 when no run control block is
 * available.
 */
namespace Pelvitia.COBOL.Subroutines;

using System;
using Pelvitia.COBOL.Runtime;

public sealed class COB_PRDB_START : Program
{
    private COB_PRDB_START()
    {
    }

    public static void __Cancel() { }

    #region Procedure

    public static Int32 Procedure([COBOLData("{;82;;30}")] COBOLData zasession)
    {
        COBPRDB.COB_PRDB_START a = new COBPRDB.COB_PRDB_START();
        return a.CALL(zasession);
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
