/*
 * Converts a zoned-decimal field, one digit per byte in the low nibble, into a binary value
 * returned as a long or built in a caller's byte buffer. OPD2_ESGN chooses the sign: values 2 and
 * 4 read it from the first byte, any other value from the last byte. Values 2 and 3 treat it as a
 * separate sign byte rather than one folded into a digit byte. The _Imm variants pack five ulong
 * arguments into bytes with imm.ImmToBytes and call the buffer versions at offset 0. CVBZ2 and
 * CVBZ4 decode identically and differ only in where the result is accumulated.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class cvbz
    {
        public static long CVBZ2_Imm(
            ulong imm0,
            ulong imm1,
            ulong imm2,
            ulong imm3,
            ulong imm4,
            int OPD2_L,
            int OPD2_N,
            int OPD2_ESGN)
        {
            var opd2 = imm.ImmToBytes(
                new ulong[] {
            imm0, imm1, imm2, imm3, imm4 },
                OPD2_L);
            return CVBZ2(opd2, 0, OPD2_L, OPD2_N, OPD2_ESGN);
        }

        public static long CVBZ2(
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            int OPD2_N,
            int OPD2_ESGN)
        {
            int iloop;
            int opd2_pos;

            // An ESGN value other than 2 or 4 takes the trailing branch, so unknown values behave
            // like a sign in the last byte.
            if (OPD2_ESGN == 2
                || OPD2_ESGN == 4)
            {
                opd2_pos = OPD2_OFS;
            }
            else
            {
                opd2_pos = OPD2_OFS + OPD2_L - 1;
            }

            byte sign_byte = OPD2[opd2_pos];

            // For a separate sign byte, 0x2B becomes zero (positive) and any other byte becomes
            // nonzero (negative).
            if (OPD2_ESGN == 2
                || OPD2_ESGN == 3)
            {
                sign_byte -= 0x2B;
            }
            else
            {
                // For an embedded sign, adding 0x10 and keeping bit 0x20 leaves 2 or 0. Example:
                // 0xD5 becomes 0xE5, bit set, so negative; 0x35 becomes 0x45 and 0x75 becomes
                // 0x85, bit clear, so positive.
                sign_byte += 0x10;
                sign_byte &= 0x20;
                sign_byte >>= 4;
            }

            // Only a leading separate sign takes a byte of its own before the digits, so ESGN 2
            // skips it. For ESGN 4 the first byte is both sign and first digit, and trailing signs
            // leave the digits at the field's start.
            if (OPD2_ESGN == 2)
            {
                opd2_pos = OPD2_OFS + 1;
            }
            else
            {
                opd2_pos = OPD2_OFS;
            }

            long rvalue = 0;

            // Exactly OPD2_N bytes are read and only their low nibbles are used, so zone bits
            // never affect the value; 0x31 0x32 0x33 with N=3 give 123.
            for (iloop = 0; iloop < OPD2_N; iloop++)
            {
                rvalue = (long)(rvalue * 10 + (OPD2[opd2_pos] & 0xF));
                opd2_pos++;
            }

            if (sign_byte != 0)
            {
                rvalue = -rvalue;
            }

            return rvalue;
        }

        public static void CVBZ4_Imm(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            ulong imm0,
            ulong imm1,
            ulong imm2,
            ulong imm3,
            ulong imm4,
            int OPD2_L,
            int OPD2_N,
            int OPD2_ESGN)
        {
            var opd2 = imm.ImmToBytes(
                new ulong[] {
            imm0, imm1, imm2, imm3, imm4 },
                OPD2_L);
            CVBZ4(OPD1, OPD1_OFS, OPD1_L, opd2, 0, OPD2_L, OPD2_N, OPD2_ESGN);
        }

        /// <summary>
        /// Uses the same sign and digit handling as CVBZ2, but zeroes OPD1's slice first and then
        /// builds the value there through CobolBin.
        /// </summary>
        public static void CVBZ4(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            int OPD2_N,
            int OPD2_ESGN)
        {
            int iloop;
            int opd2_pos;

            /* Determine start position of data in OPD2 */
            if (OPD2_ESGN == 2
                || OPD2_ESGN == 4)
            {
                opd2_pos = OPD2_OFS;
            }
            else
            {
                opd2_pos = OPD2_OFS + OPD2_L - 1;
            }

            /* Determine the sign */
            byte sign_byte = OPD2[opd2_pos];

            if (OPD2_ESGN == 2
                || OPD2_ESGN == 3)
            {
                sign_byte -= 0x2B;
            }
            else
            {
                sign_byte += 0x10;
                sign_byte &= 0x20;
                sign_byte >>= 4;
            }

            if (OPD2_ESGN == 2)
            {
                opd2_pos = OPD2_OFS + 1;
            }
            else
            {
                opd2_pos = OPD2_OFS;
            }

            /* Clear the result buffer to make it convenient for
				us to add one byte at a time                     */
            long Limit = OPD1_OFS + OPD1_L;

            for (long jloop = OPD1_OFS; jloop < Limit; jloop++)
            {
                OPD1[jloop] = 0;
            }

            /* Convert the numeric bytes */
            byte work_byte;

            for (iloop = 0; iloop < OPD2_N; iloop++)
            {
                // Multiplying before each add keeps the first digit most significant, matching
                // rvalue*10 + digit in CVBZ2.
                CobolBin.ByteMul(OPD1, OPD1_OFS, OPD1_L, (byte)10);
                work_byte = (byte)(OPD2[opd2_pos] & 0xF);
                CobolBin.ByteAdd(OPD1, OPD1_OFS, OPD1_L, work_byte);
                opd2_pos++;
            }
            /* Negate the number if it's negative */
            if (sign_byte != 0)
            {
                CobolBin.ByteNeg(OPD1, OPD1_OFS, OPD1_L);
            }
        }
    }
}
