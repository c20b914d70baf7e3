/*
 * Subtracts two 128-bit values held as low and high 64-bit halves, then writes the low result half
 * and after it the high half into OPD1 through CONVCOB.ConvU8ToCobol_HL.
 */
using System;
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class subb4
    {
        static unsafe public void SUBB4(
        long OPD2_VALL, long OPD2_VALH,
        long OPD3_VALL, long OPD3_VALH,
        byte[] OPD1, int OPD1_OFS, int OPD1_L
        )
        {
            Int64 wkOPD2L, wkOPD2H, wkOPD3L, wkOPD3H;
            UInt64 wkOPD1H = 0;
            Int64 modutkvall;
            unsafe
            {
                wkOPD2L = OPD2_VALL;
                wkOPD2H = OPD2_VALH;
                wkOPD3L = OPD3_VALL;
                wkOPD3H = OPD3_VALH;

                modutkvall = (Int64)(wkOPD2L - wkOPD3L);
                // A borrow occurred when the wrapped low difference, read as unsigned, exceeds the
                // minuend's low half; for example, 0 minus 1 wraps to all ones, so one more is
                // taken from the high difference.
                if ((ulong)(wkOPD2L - wkOPD3L) <= (ulong)wkOPD2L)
                {
                    wkOPD1H = (UInt64)(wkOPD2H - wkOPD3H);
                }
                else
                {
                    wkOPD1H = (UInt64)(wkOPD2H - wkOPD3H - 1);
                }

                CONVCOB.ConvU8ToCobol_HL((UInt64)modutkvall, OPD1, OPD1_OFS, OPD1_L, true);
                CONVCOB.ConvU8ToCobol_HL(wkOPD1H, OPD1, OPD1_OFS, OPD1_L, false);
            }

            return;
        }
    }
}
