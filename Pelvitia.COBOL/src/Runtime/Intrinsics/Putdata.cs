/*
 * Stores a 32-bit value into a 2-byte or wider pointer-type destination, zero-filling any bytes
 * above the value.
 */
namespace Pelvitia.COBOL.Runtime.Intrinsics;

using System;

using Pelvitia.COBOL.Runtime.ProgramControl;

internal sealed class PutData
{
    /*------------------------------------------------------------------*/
    /* Constructor.                                                     */
    /*------------------------------------------------------------------*/
    private PutData()
    {
        return;
    }


    /*******************************************************************
     * NAME:      JMP8PUTD  -  move to PointerType, ProcedurePointerType  *
     *                        or IntPtr                                *
     ********************************************************************/
    internal static void JMP8PUTD(RCB rcb, uint r, COBOLData Dest, int DestLen)
    {
        // Eight zeroed bytes, so destinations wider than 4 bytes get zeros above the value.
        ushort[] rt = new ushort[4];

        for (int i = 0; i < 4; i++)
        {
            rt[i] = 0;
        }

        // The value is split into 16-bit halves, low half first: 0x12345678 gives rt[0] 0x5678 and
        // rt[1] 0x1234. A 2-byte destination takes only the low half.
        if (DestLen != 2)
        {
            rt[0] = (ushort)((uint)r & 0xffff);
            rt[1] = (ushort)((uint)r >> 16);
        }
        else
        {
            rt[0] = (ushort)((uint)r & 0xffff);
        }
        ByteBlock.Copy(Dest.Block, Dest.Offset, rt, 0, DestLen);
    }
}
