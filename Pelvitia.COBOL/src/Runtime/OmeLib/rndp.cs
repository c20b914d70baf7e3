/*
 * Rounds or rescales a packed-decimal source into a packed-decimal destination. RNDP_IMM turns a
 * string operand into a byte buffer and calls RNDP. RNDP reads the source's used bytes into one or
 * two 64-bit words and takes the sign nibble through cons.SGNTB. It then shifts off SCL nibbles
 * and passes the rest, together with OPD4_VAL, to addp.ADDP8 or ADDP16. Finally it trims the sum
 * to OPD1_N digits and writes it back big-endian on the path chosen by OPD1_B.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class rndp
    {

        public static void RNDP_IMM(string OPD2S, int OPD2_L, int OPD2_N, int OPD2_B,
            int OPD4_VAL,
            byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
            int SCL)
        {
            int OPD2_LL = OPD2S.Length << 1;
            // The buffer is the larger of OPD2_L and twice the string length, so it is never
            // shorter than the OPD2_L bytes RNDP reads from it.
            byte[] OPD2_TMP = new byte[((OPD2_LL > OPD2_L) ? OPD2_LL : OPD2_L)];
            CONVCOB.StringToGetBytes(OPD2_TMP, OPD2S);
            RNDP(OPD2_TMP, 0, OPD2_L, OPD2_N, OPD2_B,
                OPD4_VAL,
                OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
                SCL);
        }

        public static void RNDP(byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N,
            int OPD2_B,
            int OPD4_VAL,
            byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B, int SCL)
        {
            // These are the bytes of each field ahead of its B used bytes; the destination's are
            // zero-filled before the value is written after them.
            int OPD1_BEFBYTE = OPD1_L - OPD1_B;
            int OPD2_BEFBYTE = OPD2_L - OPD2_B;

            int OPD1_BIT_SHIFT;
            // Shifting left and then right by this count clears all but the low N+1 nibbles, the N
            // digits plus the sign: N=9 gives 24 bits and leaves 10 nibbles. In the two-word path
            // it is applied to the high word only, which for N over 15 keeps N-15 nibbles beside
            // the 16 of the low word.
            if (OPD1_N <= 15)
            {
                OPD1_BIT_SHIFT = ((15 - OPD1_N) << 2);
            }
            else
            {
                OPD1_BIT_SHIFT = ((31 - OPD1_N) << 2);
            }
            int BIT_SFT1 = SCL << 2;
            int BIT_SFT2 = 64 - BIT_SFT1;
            int BIT_SFT3 = BIT_SFT1 - 64;

            // When SCL exceeds the source's digit count this goes negative, and the destination
            // becomes a plus zero (0xC) without any add.
            int CALCDIGIT = Math.Min(OPD1_N, (OPD2_N - SCL));

            uint RESULT_SGN = 0;
            ulong RESULT = 0;
            ulong RESULTHIGH = 0;
            if (OPD1_BEFBYTE > 0)
                MemoryCopy.COBALLCPB(0, OPD1, OPD1_OFS, OPD1_L, 0, OPD1_BEFBYTE);

            if (CALCDIGIT >= 0)
            {
                if (OPD2_B <= 8)
                {
                    RESULT = CONVCOB.ConvCobolToU8_BE2(OPD2, OPD2_OFS + OPD2_BEFBYTE, OPD2_B);
                    RESULTHIGH = 0;
                    RESULT_SGN = cons.SGNTB[RESULT & 0x0f];
                    // Shifting by SCL nibbles drops the sign and SCL-1 digits, leaving the SCL-th
                    // digit from the right in the low nibble: SCL=2 turns 0x12345C into 0x1234.
                    RESULT >>= BIT_SFT1;

                }
                else
                {
                    RESULTHIGH = CONVCOB.ConvCobolToU8_BE2(OPD2, OPD2_OFS + OPD2_BEFBYTE, OPD2_B - 8);
                    RESULT = CONVCOB.ConvCobolToU8_BE2(OPD2, OPD2_OFS + OPD2_BEFBYTE + OPD2_B - 8, 8);
                    RESULT_SGN = cons.SGNTB[RESULT & 0x0f];
                    // For SCL of 16 or more every kept nibble comes from the high word. Otherwise
                    // the high word's low bits move into the top of the low word; for example,
                    // SCL=3 ORs high<<52 into low>>12.
                    if (BIT_SFT1 >= 64)
                    {
                        RESULT = RESULTHIGH >> BIT_SFT3;
                        RESULTHIGH = 0;
                    }
                    else
                    {
                        RESULT = (RESULTHIGH << BIT_SFT2) | (RESULT >> BIT_SFT1);
                        RESULTHIGH >>= BIT_SFT1;
                    }
                }
            }

            if (OPD1_B <= 8)
            {
                uint DUMMY_S = 0;
                ulong DUMMY_L = 0;
                if (CALCDIGIT >= 0)
                {
                    // OPD4_VAL is added with the value's own sign; the sum's low nibble is cleared
                    // below, so the sign replaces whatever the add leaves there.
                    addp.ADDP8(ref DUMMY_S, ref DUMMY_L, RESULT_SGN, RESULT, RESULT_SGN, (ulong)OPD4_VAL);
                    DUMMY_L <<= OPD1_BIT_SHIFT;
                    DUMMY_L >>= OPD1_BIT_SHIFT;
                    // The result's sign is written only when digits are nonzero; a zero result
                    // gets the plus sign 0xC.
                    DUMMY_L &= 0xfffffffffffffff0;
                    DUMMY_L |= ((DUMMY_L != 0) ? DUMMY_S : 0xc);
                }
                else
                {
                    DUMMY_L = 0xc;
                }
                CONVCOB.ConvU8ToCobol_BE2(DUMMY_L, OPD1, OPD1_OFS + OPD1_BEFBYTE, OPD1_B);
            }
            if (OPD1_B > 8)
            {
                uint M_SGN = 0;
                ulong M_LOW = 0;
                ulong M_HIGH = 0;
                if (CALCDIGIT >= 0)
                {
                    addp.ADDP16(ref M_SGN, ref M_HIGH, ref M_LOW, RESULT_SGN, RESULTHIGH,
                        RESULT, RESULT_SGN, (ulong)0, (ulong)OPD4_VAL);
                    if (OPD1_BIT_SHIFT > 0)
                    {
                        M_HIGH <<= OPD1_BIT_SHIFT;
                        M_HIGH >>= OPD1_BIT_SHIFT;
                    }
                    M_LOW &= 0xfffffffffffffff0;
                    // Both words are tested, so a value whose only nonzero digits are in the high
                    // word still gets its sign; a zero result gets 0xC.
                    M_LOW |= (((M_LOW | M_HIGH) != 0) ? M_SGN : 0xc);
                }
                else
                {
                    M_HIGH = 0;
                    M_LOW = 0xc;
                }
                CONVCOB.ConvU8ToCobol_BE2(M_HIGH, OPD1, OPD1_OFS + OPD1_BEFBYTE, OPD1_B - 8);
                CONVCOB.ConvU8ToCobol_BE2(M_LOW, OPD1, OPD1_OFS + OPD1_BEFBYTE + OPD1_B - 8, 8);
            }
        }
    }
}
