/*
 * Fills the destination from its last byte backward with nibbles taken from the end of the source,
 * counting down OPD2_N digits. The last byte gets the final source byte's low nibble in its high
 * half and 0x0F below it.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class conv36
    {
        /// <summary>
        /// DISPLAY→PACK変換
        /// </summary>
        public static void CONV36(Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, Byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            int OPD1_IDX; /* ロード先 */
            int OPD2_IDX; /* ロード元 */
            int int32_n;  /* 変換桁数 */

            OPD1_IDX = OPD1_OFS + OPD1_L - 1;
            OPD2_IDX = OPD2_OFS + OPD2_L;
            int32_n = OPD2_N;

            // The byte cast drops the high nibble shifted out, so a source byte of 0x35 yields
            // 0x5F.
            OPD1[OPD1_IDX--] = (Byte)((OPD2[OPD2_IDX - 1] << 4) | 0x0f);
            OPD2_IDX--;
            int32_n--;

            while (2 <= int32_n)
            {
                OPD1[OPD1_IDX--] = (Byte)((OPD2[OPD2_IDX - 1] << 4) | (OPD2[OPD2_IDX] >> 4));
                OPD2_IDX--;
                int32_n -= 2;
            }

            if (int32_n == 1)
            {
                OPD1[OPD1_IDX] = (Byte)(OPD2[OPD2_IDX] >> 4);
            }
        }
    }
}
