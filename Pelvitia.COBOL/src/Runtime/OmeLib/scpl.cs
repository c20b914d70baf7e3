/*
 * Shifts a packed-decimal value left by SCL digits into a packed destination, appending SCL zero
 * digits and keeping the sign. The destination is zero-filled ahead of the value and across the
 * appended zeros. Source bytes are then copied from the right: whole when SCL is even, or
 * recombined nibble by nibble when SCL is odd because every digit moves half a byte. The sign
 * nibble is written last.
 */
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    // OMP_SCPL

    public static class scpl
    {

        public static void SCPL(byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
                        byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B, int SCL)
        {
            int BEFLEN;
            int WK_OFS;

            // BEFLEN counts the leading destination bytes left at zero; for example, OPD2_N=3,
            // SCL=2 and OPD1_L=5 need (3+2+2)>>1=3 bytes for the value, so 2 are cleared.
            if (OPD2_N < (OPD1_N - SCL))
                BEFLEN = OPD1_L - ((OPD2_N + SCL + 2) >> 1);
            else
            if (OPD1_N > SCL)
            BEFLEN = OPD1_L - OPD1_B;
            else
            BEFLEN = OPD1_L - (((SCL - 1) >> 1) + 1);

            WK_OFS = 0;
            for (int WK_I = 0; WK_I < BEFLEN; WK_I++)
            {
                OPD1[OPD1_OFS + WK_OFS++] = 0;
            }

            // (SCL-1)>>1 whole zero bytes plus the zero digit nibble of the sign byte give an odd
            // SCL its zeros. For an even SCL the last zero is the low nibble of the first byte
            // written in case 0.
            int AFTCT = (SCL - 1) >> 1;

            int AFTOFS;
            if (AFTCT > 0)
            {
                int WK_OFS2 = OPD1_L - 1 - AFTCT;
                AFTOFS = OPD1_OFS + WK_OFS2;
                for (int WK_I = 0; WK_I < AFTCT; WK_I++)
                {
                    OPD1[AFTOFS + WK_I] = 0;
                }
                WK_OFS = OPD1_OFS + WK_OFS2 - 1;
            }
            else
            {
                WK_OFS = OPD1_OFS + OPD1_L - 1 - 1;
            }
            int P16_LINP2 = OPD2_OFS + OPD2_L - 1;
            // Only as many source digits as fit after the SCL zeros are moved.
            int MOVECT = ((OPD1_N - SCL) < OPD2_N) ? (OPD1_N - SCL) : OPD2_N;


            byte N16_R34OR = 0;
            byte P16_SGNW;

            P16_SGNW = (byte)(OPD2[P16_LINP2] & 0xf);
            switch (SCL & 1)
            {
                case 0:
                    if (MOVECT >= 1)
                    {
                        N16_R34OR |= OPD1[WK_OFS--] = (byte)(OPD2[P16_LINP2--] & 0xf0);
                        MOVECT--;
                    }
                    while (MOVECT >= 2)
                    {
                        N16_R34OR |= OPD1[WK_OFS--] = OPD2[P16_LINP2--];
                        MOVECT -= 2;
                    }
                    if (MOVECT == 1)
                    {
                        N16_R34OR |= OPD1[WK_OFS--] = (byte)(OPD2[P16_LINP2--] & 0x0f);
                        MOVECT--;
                    }
                    break;
                default:
                    while (MOVECT >= 2)
                    {
                        N16_R34OR |= (OPD1[WK_OFS--] =
                            (byte)((OPD2[P16_LINP2 - 1] << 4) | (OPD2[P16_LINP2] >> 4)));
                        P16_LINP2--;
                        MOVECT -= 2;
                    }
                    if (MOVECT == 1)
                    {
                        N16_R34OR |= (OPD1[WK_OFS--] = (byte)(OPD2[P16_LINP2--] >> 4));
                        MOVECT--;
                    }
                    break;
            }
            // The whole last byte is replaced, leaving its digit nibble zero, and 0xC takes the
            // source sign's place when every copied byte was zero.
            OPD1[OPD1_OFS + OPD1_L - 1] = (N16_R34OR != 0) ? P16_SGNW : (byte)0x0c;

        }
    }
}
