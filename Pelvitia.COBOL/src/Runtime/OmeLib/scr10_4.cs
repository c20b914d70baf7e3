/*
 * Builds a two-word value from OPD3IMM and passes it, with the two-word OPD2, to divb.DIVBN, which
 * writes OPD1. OPD3IMM is used unchanged for SCALE up to 9; larger scales first pass it through
 * mltb with 10^9, 10^18 or the constant pair SCL_WK and 54210108.
 */
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class scr10_4
    {
        public static void SCR10_4(byte[] OPD1, int OPD1_OFS, int OPD1_L,
            ulong OPD2_HI, ulong OPD2_LOW, int OPD3IMM, int SCALE)
        { // OES_SCR10
            ulong SCL_WK = 11515845246265065472UL;
            ulong WK_LOW = 0;
            ulong WK_HIGH = 0;
            byte[] WK_AREA = new byte[16];

            if (SCALE <= 9)
            {
                WK_HIGH = 0;
                WK_LOW = (ulong)OPD3IMM;
            }

            if (SCALE > 9 & SCALE <= 18)
            {
                mltb.MLTB4(OPD3IMM, 1000000000, WK_AREA, 0, 16);
            }

            if (SCALE > 18 & SCALE <= 27)
            {
                mltb.MLTB4(OPD3IMM, 1000000000000000000, WK_AREA, 0, 16);
            }

            if (SCALE >= 28)
            {
                mltb.MLTB5(OPD3IMM, 0, (long)SCL_WK, 54210108, WK_AREA, 0, 16);
            }

            // For SCALE of 9 or less the work area is not read, and WK_HIGH and WK_LOW keep the
            // values set above.
            if (SCALE > 9)
            {
                WK_HIGH = CONVCOB.ConvCobolToU8_HL(WK_AREA, 0, 16, false);
                WK_LOW = CONVCOB.ConvCobolToU8_HL(WK_AREA, 0, 16, true);
            }

            divb.DIVBN(OPD1, OPD1_OFS, OPD1_L, OPD2_HI, OPD2_LOW, WK_HIGH, WK_LOW);
        }
    }
}
