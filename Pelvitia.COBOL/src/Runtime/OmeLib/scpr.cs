/*
 * Shifts a packed-decimal value right by SCL digits into a packed destination, dropping its SCL
 * lowest digits. SCPR passes OPD1_L - OPD1_B as the count of leading bytes to clear when the
 * destination can't hold every kept digit. SCPR_V2 clears those bytes, then copies leftward from
 * the source byte holding the lowest kept digit. It copies whole bytes for an even SCL and
 * recombined nibbles for an odd one, then ORs the sign into the last byte.
 */
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class scpr
    {

        public static void SCPR(byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
                        byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B, int SCL)
        {
            SCPR_V2(OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_L - OPD1_B, SCL);
        }

        public static void SCPR_V2(byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N,
                                   byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_L_B, int SCL)
        {
            int BEFLEN;
            int WK_OFS;

            // When OPD2_N does not exceed SCL no digit is kept: the whole destination is cleared
            // and the last byte becomes 0x0C, a plus zero.
            if (OPD1_N > (OPD2_N - SCL))
            {
                if (OPD2_N > SCL)
                {
                    BEFLEN = OPD1_L - ((OPD2_N - SCL + 2) >> 1);
                }
                else
                {
                    BEFLEN = OPD1_L;
                }
            }
            else
            {
                BEFLEN = OPD1_L_B;
            }
            for (int WK_I = 0; WK_I < BEFLEN; WK_I++)
            {
                OPD1[OPD1_OFS + WK_I] = 0;
            }

            WK_OFS = OPD1_OFS + OPD1_L - 1;
            // (SCL+1)>>1 bytes are skipped from the end. SCL=2 starts at the byte holding the
            // lowest kept digit and the first dropped one, masked to its high nibble; SCL=1 starts
            // at the same byte and moves its low nibble up.
            int P16_LINP2 = OPD2_OFS + OPD2_L - 1
                - ((SCL + 1) >> 1);
            int MOVECT = ((OPD1_N < (OPD2_N - SCL)) ? OPD1_N : (OPD2_N - SCL));


            byte N16_R34OR = 0;
            byte P16_SGNW;

            P16_SGNW = (byte)(OPD2[OPD2_OFS + OPD2_L - 1] & 0xf);

            switch ((SCL & 1))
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
                    if (MOVECT >= 1)
                    {
                        N16_R34OR |= OPD1[WK_OFS--] = (byte)(OPD2[P16_LINP2] << 4);
                        MOVECT--;
                    }

                    while (MOVECT >= 2)
                    {
                        N16_R34OR |= OPD1[WK_OFS--] = (byte)(OPD2[P16_LINP2 - 1] << 4 | OPD2[P16_LINP2 - 0] >> 4);
                        P16_LINP2--;
                        MOVECT -= 2;
                    }
                    if (MOVECT == 1)
                    {
                        N16_R34OR |= OPD1[WK_OFS--] = (byte)(OPD2[P16_LINP2--] >> 4);
                        MOVECT--;
                    }
                    break;
            }
            // The OR is enough because the last byte's low nibble is zero at this point, either
            // cleared with BEFLEN or left free by the nibble placement above.
            OPD1[OPD1_OFS + OPD1_L - 1] |= ((N16_R34OR != 0) ? P16_SGNW : (byte)0x0c);

        }

    }
}
