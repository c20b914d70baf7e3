/*
 * Fills the destination from its last byte backward for OPD2_N digits, two per pass. Each byte
 * joins the low nibble of one source byte with the high nibble of the next.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class conv63
    {
        /// <summary>
        /// PACK→DISPLAY変換
        /// </summary>
        public static void CONV63(Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, Byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            int OPD1_IDX; /* ロード先 */
            int OPD2_IDX; /* ロード元 */
            int int32_n;  /* 変換桁数 */

            OPD1_IDX = OPD1_OFS + OPD1_L - 1;
            OPD2_IDX = OPD2_OFS + OPD2_L - 1;
            int32_n = OPD2_N;

            while (2 <= int32_n)
            {
                OPD1[OPD1_IDX--] = (Byte)((OPD2[OPD2_IDX - 1] << 4) | (OPD2[OPD2_IDX] >> 4));
                OPD2_IDX--;
                int32_n -= 2;
            }

            // An odd count leaves one digit: with OPD2_N = 3 one pass runs, then this writes the
            // current byte's high nibble; 0 writes nothing.
            if (int32_n == 1)
            {
                OPD1[OPD1_IDX] = (Byte)(OPD2[OPD2_IDX] >> 4);
            }
        }
    }
}
