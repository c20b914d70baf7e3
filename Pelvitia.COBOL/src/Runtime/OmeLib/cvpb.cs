using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    /// <summary>
    /// Binary to packed decimal, the inverse of cvbp.CVBP4: OPD2 is a little-endian
    /// two's-complement binary field of OPD2_L bytes, OPD1 receives OPD1_N digits and the sign
    /// in the last OPD1_B bytes of its OPD1_L bytes. Digits beyond OPD1_N are dropped.
    /// </summary>
    public static class cvpb
    {
        public static void CVPB4(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            int OPD1_N,
            int OPD1_B,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L)
        {
            /* Clear the result buffer, then convert */
            long Limit = OPD1_OFS + OPD1_L;

            for (long jloop = OPD1_OFS; jloop < Limit; jloop++)
            {
                OPD1[jloop] = 0;
            }

            CVPB4_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B, OPD2, OPD2_OFS, OPD2_L);
        }

        public static void CVPB4_V2(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            int OPD1_N,
            int OPD1_B,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L)
        {
            int iloop;
            byte work_hi;
            byte work_lo;
            int zero_chk;

            /* Take the magnitude of the binary value in a work copy,
               so that the caller's field is left as it is          */
            byte[] work = new byte[OPD2_L];
            Buffer.BlockCopy(OPD2, OPD2_OFS, work, 0, OPD2_L);

            bool negative = CobolBin.ByteCheck(work, 0, OPD2_L) < 0;
            if (negative)
            {
                CobolBin.ByteNeg(work, 0, OPD2_L);
            }

            /* The last byte holds the units digit and the sign   */
            int opd1_pos = OPD1_OFS + OPD1_L - 1;
            int digits_left = OPD1_N;

            work_hi = 0;
            if (digits_left > 0)
            {
                work_hi = CobolBin.ByteDiv(work, 0, OPD2_L, (byte)10);
                digits_left--;
            }
            zero_chk = work_hi;
            byte last_byte = (byte)(work_hi << 4);
            opd1_pos--;

            /* Two digits a byte, from the right, until OPD1_N digits
               are written; the remaining nibbles are zero          */
            int Limit2 = OPD1_B - 1;

            for (iloop = 0; iloop < Limit2; iloop++)
            {
                work_lo = 0;
                work_hi = 0;
                if (digits_left > 0)
                {
                    work_lo = CobolBin.ByteDiv(work, 0, OPD2_L, (byte)10);
                    digits_left--;
                }
                if (digits_left > 0)
                {
                    work_hi = CobolBin.ByteDiv(work, 0, OPD2_L, (byte)10);
                    digits_left--;
                }
                OPD1[opd1_pos] = (byte)((work_hi << 4) | work_lo);
                zero_chk |= work_hi | work_lo;
                opd1_pos--;
            }

            /* A zero result always takes the positive sign        */
            if (negative && zero_chk != 0)
            {
                OPD1[OPD1_OFS + OPD1_L - 1] = (byte)(last_byte | 0x0D);
            }
            else
            {
                OPD1[OPD1_OFS + OPD1_L - 1] = (byte)(last_byte | 0x0C);
            }
        }
    }
}
