/*
 * Exposes the data lock and unlock operations as callable COBOL programs. Each Procedure forwards
 * its arguments to DataLockSafeCall and returns the resulting status as a four-byte item, and the
 * private constructors leave only the static members usable.
 */
namespace Pelvitia.COBOL.Subroutines;

using System;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

public sealed class COB_LOCK_DATA : Program
{
    private COB_LOCK_DATA()
    {
    }

    #region Procedure

    [return: COBOLData("{;1;;4;8:9:0;15}")]
    public static COBOLData Procedure([COBOLData("{;82;;30}")] COBOLData zadtnmad, Int32 zatime, [COBOLData("{;1;;4;0:9:0;15}")] COBOLData zadtilad)
    {
        return IntToCoboldata(DataLockSafeCall.SAFECALL_COB_LOCK_DATA(zadtnmad, zatime, zadtilad));
    }
    #endregion

    public static void __Cancel() { }

    [return: COBOLData("{;1;;4;8:9:0;15}")]
    private static COBOLData IntToCoboldata(Int32 num)
    {
        // BitConverter.GetBytes on an Int32 always yields four bytes in machine byte order, so a
        // status of -4 comes back as the four bytes of that integer.
        Byte[] b = System.BitConverter.GetBytes(num);
        return (new COBOLData(b, 0, b.Length));
    }
}

public sealed class COB_UNLOCK_DATA : Program
{
    private COB_UNLOCK_DATA()
    {
    }

    #region Procedure

    [return: COBOLData("{;1;;4;8:9:0;15}")]
    public static COBOLData Procedure([COBOLData("{;82;;30}")] COBOLData zadtnmad, [COBOLData("{;1;;4;0:9:0;15}")] COBOLData zadtilad)
    {
        return IntToCoboldata(DataLockSafeCall.SAFECALL_COB_UNLOCK_DATA(zadtnmad, zadtilad));
    }
    #endregion

    public static void __Cancel() { }

    [return: COBOLData("{;1;;4;8:9:0;15}")]
    private static COBOLData IntToCoboldata(Int32 num)
    {
        Byte[] b = System.BitConverter.GetBytes(num);
        return (new COBOLData(b, 0, b.Length));
    }
}
