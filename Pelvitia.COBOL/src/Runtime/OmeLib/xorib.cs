/*
 * Computes a byte-wise exclusive OR of two operands into a first one. XORIB does the work. The
 * immediate variants convert a string operand to bytes with CONVCOB.StringToGetBytes, copy its
 * first OPD1_L bytes into a work buffer, and pass that buffer at offset 0.
 */
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class xorib
    {
        public static void XORIB_IMM1(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            int OPD1_BL,
            string OPD2S,
            int OPD2_BL,
            byte[] OPD3,
            int OPD3_OFS,
            int OPD3_L,
            int OPD3_BL
        )
        {
            byte[] OPD2 = new byte[OPD2S.Length * 2];
            CONVCOB.StringToGetBytes(OPD2, OPD2S);
            byte[] OPD2work = new byte[OPD2.Length];

            // Buffer.BlockCopy throws if OPD1_L exceeds the converted length, which is twice
            // OPD2S.Length.
            Buffer.BlockCopy(OPD2, 0, OPD2work, 0, OPD1_L);

            XORIB(
                OPD1,
                OPD1_OFS,
                OPD1_L,
                OPD1_BL,
                OPD2work,
                0,
                OPD1_L,
                OPD2_BL,
                OPD3,
                OPD3_OFS,
                OPD3_L,
                OPD3_BL
            );
        }

        public static void XORIB_IMM2(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            int OPD1_BL,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            int OPD2_BL,
            string OPD3S,
            int OPD3_BL
        )
        {
            byte[] OPD3 = new byte[OPD3S.Length * 2];
            CONVCOB.StringToGetBytes(OPD3, OPD3S);
            byte[] OPD3work = new byte[OPD3.Length];

            Buffer.BlockCopy(OPD3, 0, OPD3work, 0, OPD1_L);

            // OPD1_BL is passed in both bit-length positions, and XORIB's loop reads none of the
            // bit lengths.
            XORIB(
                OPD1,
                OPD1_OFS,
                OPD1_L,
                OPD1_BL,
                OPD2,
                OPD2_OFS,
                OPD2_L,
                OPD1_BL,
                OPD3work,
                0,
                OPD1_L,
                OPD1_BL
            );
        }

        /// <summary>
        /// Sets OPD1[i] = OPD2[i] ^ OPD3[i] for OPD1_L bytes from each offset. Only OPD1_L limits
        /// the loop.
        /// </summary>
        public static void XORIB(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            int OPD1_BL,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            int OPD2_BL,
            byte[] OPD3,
            int OPD3_OFS,
            int OPD3_L,
            int OPD3_BL
        )
        {
            int t = 0;
            while (t < OPD1_L)
            {
                // The offsets are parameters, so advancing them here does not change the caller's
                // values.
                OPD1[OPD1_OFS++] = (byte)(OPD2[OPD2_OFS++] ^ OPD3[OPD3_OFS++]);
                t++;
            }
        }
    }
}
