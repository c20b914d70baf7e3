/*
 * Callable COBOL entry for authentication. Procedure builds the nested COBPRDB.COB_PRDB_AUTH and
 * returns its status, and that call writes the 17-byte error area back into zaerr.
 */
namespace Pelvitia.COBOL.Subroutines;

using System;
using Pelvitia.COBOL.Runtime;

public sealed class COB_PRDB_AUTH : Program
{
    private COB_PRDB_AUTH()
    {
    }

    public static void __Cancel() { }

    #region Procedure

    public static Int32 Procedure([COBOLData("{;82;;30}")] COBOLData zasession, [COBOLData("{;c0;;532{;1;;4;0:9:0;15}{;1;4;4;0:9:0;15}{;82;8;260}{;1;268;4;0:9:0;15}{;82;272;260}}")] COBOLData zaauth, [COBOLData("{;c0;;17{;1;;4;8:9:0;15}{;1;4;4;8:9:0;15}{;c;8;9;8:9:0;;}}")] COBOLData zaerr)
    {
        // The COBPRDB prefix is needed because this class has the same simple name as the nested
        // one.
        COBPRDB.COB_PRDB_AUTH a = new COBPRDB.COB_PRDB_AUTH();
        return a.CALL(zasession, zaauth, ref zaerr);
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
