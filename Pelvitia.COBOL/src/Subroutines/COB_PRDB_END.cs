/*
 * Callable COBOL entry that ends a connector session. Procedure passes the 30-byte session item to
 * COBPRDB.COB_PRDB_END and returns its status; IntToCoboldata packs an integer into a four-byte
 * item.
 */
namespace Pelvitia.COBOL.Subroutines;

using System;
using Pelvitia.COBOL.Runtime;

public sealed class COB_PRDB_END : Program
{
    private COB_PRDB_END()
    {
    }

    public static void __Cancel() { }

    #region Procedure

    public static Int32 Procedure([COBOLData("{;82;;30}")] COBOLData zasession)
    {
        COBPRDB.COB_PRDB_END a = new COBPRDB.COB_PRDB_END();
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
