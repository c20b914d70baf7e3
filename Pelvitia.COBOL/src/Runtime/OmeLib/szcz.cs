/*
 * Tests whether OPD2N minus OPD3IMM bytes, starting at a first-digit offset, all have zero low
 * nibbles, returning 0 if so and 1 otherwise. SZCZ_IMM first converts a string operand into a
 * buffer of exactly OPD2_L bytes.
 */
using System;
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class szcz
    {
        static unsafe public Int32 SZCZ_IMM(string OPD2S, Int32 OPD2_L, Int32 OPD2N, Int32 OPD2FIRST_DIGIT, Int32 OPD3IMM)
        {
            byte[] szcz_opd2s;
            szcz_opd2s = new byte[OPD2S.Length*2];

            CONVCOB.StringToGetBytes(szcz_opd2s, (string)OPD2S);

            byte[] szcz_opd2 = new byte [OPD2_L];
            // Buffer.BlockCopy throws when the converted string gives fewer than OPD2_L bytes.
            Buffer.BlockCopy(szcz_opd2s, 0, szcz_opd2, 0, OPD2_L);

           return SZCZ(szcz_opd2, 0, OPD2_L, OPD2N, OPD2FIRST_DIGIT, OPD3IMM);
        }

        static unsafe public Int32 SZCZ(byte[] OPD2, Int32 OPD2_OFS, Int32 OPD2_L, Int32 OPD2N, Int32 OPD2FIRST_DIGIT, Int32 OPD3IMM)
        {
			Int32 oseg = OPD2_OFS + OPD2FIRST_DIGIT;
            Int32 ind1 = OPD2N - OPD3IMM;
            Int32 j = 0;
            // Zero len. always considered equal
            if (ind1 == 0)
            {
                return (0);
            }

            // check all leading bytes
            Int32 oend2 = oseg + ind1;
            // High nibbles are ignored; for example, OPD2N 5 with OPD3IMM 3 tests only the bytes
            // at oseg and oseg+1.
            for (j = oseg; j < oend2; j++)
            {
                if ((byte)(OPD2[j] & 0x0F) != 0x00)
                {
                    return (1);
                }
            }
            return (0);
        }
    }
}
