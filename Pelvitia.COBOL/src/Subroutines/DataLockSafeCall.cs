/*
 * Guards the data lock calls. When PCBBSQLCLR is set on the process control block, both methods
 * give the caller's status item the value 0 and return ZCSQLCLR without reaching DataLock.
 * Otherwise they return DataLock's result unchanged.
 */
namespace Pelvitia.COBOL.Subroutines;

using System;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

public sealed class DataLockSafeCall
{
    /// <summary>
    /// The value -8 does not overlap any DataLock status code.
    /// </summary>
    internal const int ZCSQLCLR = (-8);

    private DataLockSafeCall()
    {
    }

    #region SAFECALL_COB_LOCK_DATA

    public static Int32 SAFECALL_COB_LOCK_DATA([COBOLData("{;82;;30}")] COBOLData zadtnmad, Int32 zatime, [COBOLData("{;1;;4;0:9:0;15}")] COBOLData zadtilad)
    {
        PCB wpcb = Management.JMP1PCBD();
        // This test runs before DataLock's own checks, so -8 takes precedence over ZCNOTENV when
        // both conditions hold.
        if (wpcb.PCBBSQLCLR)
        {
            IntToCoboldataBlockCopy(0, zadtilad);

            return (ZCSQLCLR);
        }

        return (DataLock.COB_LOCK_DATA(zadtnmad, zatime, zadtilad));
    }
    #endregion
    #region SAFECALL_COB_UNLOCK_DATA

    public static Int32 SAFECALL_COB_UNLOCK_DATA([COBOLData("{;82;;30}")] COBOLData zadtnmad, [COBOLData("{;1;;4;0:9:0;15}")] COBOLData zadtilad)
    {
        PCB wpcb = Management.JMP1PCBD();
        if (wpcb.PCBBSQLCLR)
        {
            IntToCoboldataBlockCopy(0, zadtilad);
            return (ZCSQLCLR);
        }

        return (DataLock.COB_UNLOCK_DATA(zadtnmad, zadtilad));

    }
    #endregion
    #region IntToCoboldataBlockCopy

    private static void IntToCoboldataBlockCopy(Int32 num, [COBOLData("{;1;;4;0:9:0;15}")] COBOLData zadtilad)
    {
        Byte[] b = System.BitConverter.GetBytes(num);
        ByteBlock.Copy(zadtilad.Block, zadtilad.Offset, b, 0, zadtilad.Length);
    }
    #endregion
}
