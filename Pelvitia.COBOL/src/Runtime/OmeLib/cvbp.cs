/*
 * Converts a signed packed-decimal field into a binary value, either returned as a long or built
 * in a caller-supplied byte buffer. The field holds two digits per byte, and the low nibble of its
 * last byte is the sign. The _Imm entry points first turn their ulong arguments into a byte array
 * with imm.ImmToBytes, then call the buffer versions at offset 0. CVBP2 and CVBP4 read the same
 * digits in the same order. CVBP4 clears its destination first, then builds the value there with
 * the CobolBin multiply, add and negate helpers instead of long arithmetic.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class cvbp
    {
        public static long CVBP2_Imm(
            ulong imm0,
            ulong imm1,
            ulong imm2,
            ulong imm3,
            int OPD2_L,
            int OPD2_N,
            int OPD2_B)
        {
            // OPD2_L is passed to ImmToBytes as the field length, and the returned array is then
            // read as the packed field starting at index 0.
            var opd2 = imm.ImmToBytes(
                new ulong[] {
            imm0, imm1, imm2, imm3 },
                OPD2_L);
            return CVBP2(opd2, 0, OPD2_L, OPD2_N, OPD2_B);
        }

        /// <summary>
        /// OPD2_L is the field length in bytes, OPD2_N the digit count and OPD2_B the number of
        /// trailing bytes that hold digits; only the last OPD2_B bytes of the field are read.
        /// </summary>
        public static long CVBP2(
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            int OPD2_N,
            int OPD2_B
        )
        {
            int iloop;
            int opd2_pos = OPD2_OFS + OPD2_L - 1;

            // The sign nibble is mapped through cons.SGNTB, and only a mapped value of 0x0D makes
            // the result negative.
            byte sign_byte = (byte)(OPD2[opd2_pos] & 0xF);
            sign_byte = cons.SGNTB[sign_byte];

            // Digits start OPD2_B bytes before the end of the field, so any leading bytes outside
            // the digit area are skipped.
            opd2_pos = OPD2_OFS + OPD2_L - OPD2_B;

            long rvalue = 0;

            // A single byte holds only the digit in its high nibble beside the sign, so the head
            // and middle steps are skipped; 0x5C with B=1 gives 5.
            if (OPD2_B > 1)
            {
                // An even digit count leaves the first byte's high nibble unused, so only its low
                // nibble is a digit; with an odd count both nibbles are digits. Example: N=4 in
                // bytes 0x01 0x23 0x4D gives 1, then 1*100+23 = 123, then 1234.
                if ((OPD2_N & 1) == 0)
                {
                    rvalue = (long)(OPD2[opd2_pos] & 0x0F);
                }
                else
                {
                    rvalue = (long)(
                        ((OPD2[opd2_pos] & 0xF0) >> 4) * 10
                        + (OPD2[opd2_pos] & 0x0F)
                    );
                }
                opd2_pos++;

                // Every byte between the first and the last holds two full digits, so the running
                // value is scaled by 100 for each; B=2 has no middle bytes.
                int Limit2 = OPD2_B - 2;

                for (iloop = 0; iloop < Limit2; iloop++)
                {
                    rvalue = (long)(
                        rvalue * 100
                        + ((OPD2[opd2_pos] & 0xF0) >> 4) * 10
                        + (OPD2[opd2_pos] & 0x0F));
                    opd2_pos++;
                }
            }

            // The last byte contributes only its high nibble, because its low nibble is the sign.
            // Example: 0x12 0x3C with N=3, B=2 gives 12, then 12*10+3 = 123.
            rvalue = (long)(
                rvalue * 10
                + ((OPD2[opd2_pos] & 0xF0) >> 4));

            if (sign_byte == 0x0D)
            {
                rvalue = -rvalue;
            }

            return rvalue;
        }

        public static void CVBP4_Imm(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            ulong imm0,
            ulong imm1,
            ulong imm2,
            ulong imm3,
            int OPD2_L,
            int OPD2_N,
            int OPD2_B)
        {
            var opd2 = imm.ImmToBytes(
                new ulong[] {
            imm0, imm1, imm2, imm3 },
                OPD2_L);
            CVBP4(OPD1, OPD1_OFS, OPD1_L, opd2, 0, OPD2_L, OPD2_N, OPD2_B);
        }

        /// <summary>
        /// Decodes exactly as CVBP2, but the result is built in OPD1 from OPD1_OFS for OPD1_L bytes
        /// instead of being returned, so its width is set by OPD1_L.
        /// </summary>
        public static void CVBP4(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            int OPD2_N,
            int OPD2_B)
        {
            int iloop;
            int opd2_pos = OPD2_OFS + OPD2_L - 1;

            /* Determine the sign by examining the last byte of
			   the sign byte                                     */
            byte sign_byte = (byte)(OPD2[opd2_pos] & 0xF);
            sign_byte = cons.SGNTB[sign_byte];

            /* Calculate the start of data in the opd2 buffer and
			   clear the result buffer to make it convenient for
			   us to add one byte at a time                      */
            opd2_pos = OPD2_OFS + OPD2_L - OPD2_B;
            long Limit = OPD1_OFS + OPD1_L;

            for (long jloop = OPD1_OFS; jloop < Limit; jloop++)
            {
                OPD1[jloop] = 0;
            }

            /* Convert the first byte of binary data to a decimal
			   number in opd1 buffer                             */
            byte work_byte;

            if (OPD2_B > 1)
            {
                if ((OPD2_N & 1) == 0)
                {
                    work_byte = (byte)(OPD2[opd2_pos] & 0x0F);
                }
                else
                {
                    work_byte = (byte)(
                        ((OPD2[opd2_pos] & 0xF0) >> 4) * 10
                        + (OPD2[opd2_pos] & 0x0F));
                }
                // Each step passes the same OPD1 slice to CobolBin, and the
                // multiply-by-100-then-add pairs follow the order of rvalue*100 + pair in CVBP2,
                // so both methods combine identical digits.
                CobolBin.ByteAdd(OPD1, OPD1_OFS, OPD1_L, work_byte);
                opd2_pos++;

                int Limit2 = OPD2_B - 2;

                for (iloop = 0; iloop < Limit2; iloop++)
                {
                    CobolBin.ByteMul(OPD1, OPD1_OFS, OPD1_L, (byte)100);
                    work_byte = (byte)(
                        ((OPD2[opd2_pos] & 0xF0) >> 4) * 10
                        + (OPD2[opd2_pos] & 0x0F));
                    CobolBin.ByteAdd(OPD1, OPD1_OFS, OPD1_L, work_byte);
                    opd2_pos++;
                }
            }
            /* Convert the last byte */
            CobolBin.ByteMul(OPD1, OPD1_OFS, OPD1_L, (byte)10);
            work_byte = (byte)((OPD2[opd2_pos] & 0xF0) >> 4);
            CobolBin.ByteAdd(OPD1, OPD1_OFS, OPD1_L, work_byte);
            /* Negate the number if it's negative */
            if (sign_byte == 0x0D)
            {
                CobolBin.ByteNeg(OPD1, OPD1_OFS, OPD1_L);
            }
        }
    }
}
