/*
 * Callable COBOL entry that selects a session. Procedure passes the session item to
 * COBPRDB.COB_PRDB_SET, which returns 0, returns -1 when there is no session table, or returns
 * -201 when the name is not in it.
 */
namespace Pelvitia.COBOL.Subroutines;

using System;
using Pelvitia.COBOL.Runtime;

public sealed class COB_PRDB_SET : Program
{
    private COB_PRDB_SET()
    {
    }

    public static void __Cancel() { }

    #region Procedure

    public static Int32 Procedure([COBOLData("{;82;;30}")] COBOLData zasession)
    {
        COBPRDB.COB_PRDB_SET a = new COBPRDB.COB_PRDB_SET();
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
