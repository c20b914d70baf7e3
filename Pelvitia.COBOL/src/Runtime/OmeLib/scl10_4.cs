/*
 * Scales a two-word binary value with mltb.MLTB5 using OPD3IMM and, for SCALE above 9, a second
 * power of ten chosen by SCALE's range, writing the result into OPD1. A SCALE of 9 or less needs
 * one call. Larger scales go through a 16-byte work area whose two 64-bit halves feed the second
 * call.
 */
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class scl10_4
    {

        public static void SCL10_4(byte[] OPD1, int OPD1_OFS, int OPD1_L,
            long OPD2_HI, long OPD2_LOW, int OPD3IMM, int SCALE)
        { // OES_SCL10
            ulong SCL_WK = 11515845246265065472UL;
            long WK_LOW = 0;
            long WK_HIGH2;
            long WK_HIGH = 0;
            long WK_LOW2;

            if (SCALE <= 9)
            {
                mltb.MLTB5(OPD2_LOW, OPD2_HI, OPD3IMM, 0, OPD1, OPD1_OFS, OPD1_L);
                return;
            }

            byte[] WK_AREA = new byte[16];
            mltb.MLTB5(OPD2_LOW, OPD2_HI, OPD3IMM, 0, WK_AREA, 0, 16);
            // The 16-byte work result is read back as two 64-bit halves, the false flag giving
            // WK_LOW and the true flag WK_HIGH.
            WK_LOW = CONVCOB.ConvCobolToI8_HL(WK_AREA, 0, 16, false);
            WK_HIGH = CONVCOB.ConvCobolToI8_HL(WK_AREA, 0, 16, true);

            // The 10..13 range multiplies by 10^9, the same power-of-ten factor as the 14..18
            // range.
            if (SCALE >= 10 & SCALE <= 13)
            {
                WK_LOW2 = 1000000000;
                WK_HIGH2 = 0;
                mltb.MLTB5(WK_HIGH, WK_LOW, WK_LOW2, WK_HIGH2, OPD1, OPD1_OFS, OPD1_L);
            }

            if (SCALE >= 14 & SCALE <= 18)
            {
                mltb.MLTB5(WK_HIGH, WK_LOW, 1000000000, 0, OPD1, OPD1_OFS, OPD1_L);
            }

            if (SCALE >= 19 & SCALE <= 27)
            {
                mltb.MLTB5(WK_HIGH, WK_LOW, 1000000000000000000, 0, OPD1, OPD1_OFS, OPD1_L);
            }
            // Above 27 the second factor is the constant pair SCL_WK and 54210108, passed in the
            // same slots that the 10^9 call fills with 1000000000 and 0.
            if (SCALE > 27)
            {
                mltb.MLTB5(WK_HIGH, WK_LOW, (long)SCL_WK, 54210108, OPD1, OPD1_OFS, OPD1_L);
            }
        }

    }
}
