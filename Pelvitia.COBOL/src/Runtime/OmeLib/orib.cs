/******************************************************************************
 * orib.cs - COBOL OR Statement Implementation
 *
 * Responsibility: Or binary data
 ******************************************************************************/

using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class orib
    {
        /// <summary>
        /// COBOL OR statement(immediate: 1)
        /// </summary>
        public static void ORIB_IMM1(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_BL,
                        string OPD2S, int OPD2_BL,
                        byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_BL)
        {
            // The immediate string goes into a buffer twice its character count; OPD1_L bytes of
            // it are copied into a zero-filled array, so OPD1_L must not exceed that buffer
            // length.
            byte[] imm = new byte[OPD2S.Length << 1];
            CONVCOB.StringToGetBytes(imm, OPD2S);
            byte[] OPD2 = new byte[imm.Length];
            Buffer.BlockCopy(imm, 0, OPD2, 0, OPD1_L);
            // The immediate becomes the second operand at offset 0, with OPD1_L as its length.
            ORIB(OPD1, OPD1_OFS, OPD1_L, OPD1_BL,
                OPD2, 0, OPD1_L, OPD2_BL,
                OPD3, OPD3_OFS, OPD3_L, OPD3_BL);
        }

        /// <summary>
        /// COBOL OR statement(immediate: 2)
        /// </summary>
        public static void ORIB_IMM2(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_BL,
                        byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_BL,
                        string OPD3S, int OPD3_BL)
        {
            // Same conversion as ORIB_IMM1, but the immediate becomes the third operand; every
            // bit-length argument passed on is OPD1_BL.
            byte[] imm = new byte[OPD3S.Length << 1];
            CONVCOB.StringToGetBytes(imm, OPD3S);
            byte[] OPD3 = new byte[imm.Length];
            Buffer.BlockCopy(imm, 0, OPD3, 0, OPD1_L);
            ORIB(OPD1, OPD1_OFS, OPD1_L, OPD1_BL,
                OPD2, OPD2_OFS, OPD2_L, OPD1_BL,
                OPD3, 0, OPD1_L, OPD1_BL);
        }

        /// <summary>
        /// COBOL OR Statement (binary)
        /// </summary>
        public static void ORIB(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_BL,
                byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_BL,
                byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_BL)
        {
            int i;
            // b ends the receiving range, so OPD1_L alone sets how many bytes are combined; the
            // other lengths and bit lengths are not read.
            int b = OPD1_OFS + OPD1_L;

            for (i = OPD1_OFS; i < b; i++)
            {
                // OPD2_OFS and OPD3_OFS advance as local copies, so each OPD1 byte gets the OPD2
                // and OPD3 bytes at the same distance from their starts; 0x0F | 0xF0 gives 0xFF.
                OPD1[i] = (byte)(OPD2[OPD2_OFS++] | OPD3[OPD3_OFS++]);
            }

            return;
        }

    }
}
