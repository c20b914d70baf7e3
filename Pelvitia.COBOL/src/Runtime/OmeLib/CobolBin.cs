/*
 * Performs fixed-width integer arithmetic in place on byte ranges that hold two's-complement
 * values. The least significant byte sits at the offset and the most significant at offset plus
 * length minus one. Add, subtract and multiply walk upward carrying into higher bytes, division
 * walks down from the top byte passing the remainder along, and the sign test reads the top byte.
 * Any carry or borrow out of the top byte is dropped, so results wrap modulo 256 to the power of
 * the length.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    /// <summary>
    /// バイナリ演算ユーティリティクラス
    /// </summary>
    public static class CobolBin
    {
        /// <summary>
        /// 代入
        /// </summary>
        public static void ByteLet(Byte[] OPD1, int OPD1_OFS, int OPD1_L, Byte[] OPD2, int OPD2_OFS, int OPD2_L)
        {
            int int32_i;
            int OPD1_IDX = OPD1_OFS;
            int OPD2_IDX = OPD2_OFS;
            // Only the shorter length is copied, so a longer source loses its bytes above the
            // destination width; a 4-byte source into a 2-byte destination keeps bytes 0 and 1.
            int LEN = OPD1_L <= OPD2_L ? OPD1_L : OPD2_L;

            // A negative LEN falls to the BlockCopy branch, which throws
            // ArgumentOutOfRangeException for a negative count.
            if (LEN >= 0 && LEN <= 8)
            {
                for (int32_i = 0; int32_i < LEN; int32_i++)
                {
                    OPD1[OPD1_IDX++] = OPD2[OPD2_IDX++];
                }
            }
            else
            {
                Buffer.BlockCopy(OPD2, OPD2_IDX, OPD1, OPD1_IDX, LEN);
            }

            // Recomputed because the BlockCopy branch does not advance OPD1_IDX.
            OPD1_IDX = OPD1_OFS + LEN;

            // Widening is by zero extension: source {0x34,0x12} into 4 bytes gives
            // {0x34,0x12,0x00,0x00}.
            for (int32_i = LEN; int32_i < OPD1_L; int32_i++)
            {
                OPD1[OPD1_IDX++] = 0;
            }
        }

        /// <summary>
        /// バイトオーダー反転
        /// </summary>
        public static void ByteSwap(Byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            int int32_i;
            int OPD1_IDX;
            int OPD1_IDX2;
            Byte tmpb_val;
            Byte tmpb_val2;
            int int32_len;

            OPD1_IDX = OPD1_OFS;
            OPD1_IDX2 = OPD1_OFS + OPD1_L - 1;
            // With an odd length the middle byte stays put; length 3 swaps bytes 0 and 2 only.
            int32_len = OPD1_L >> 1;
            for (int32_i = 0; int32_i < int32_len; int32_i++)
            {
                tmpb_val = OPD1[OPD1_IDX];
                tmpb_val2 = OPD1[OPD1_IDX2];

                OPD1[OPD1_IDX] = tmpb_val2;
                OPD1[OPD1_IDX2] = tmpb_val;

                OPD1_IDX++;
                OPD1_IDX2 -= 1;
            }
        }

        /// <summary>
        /// 加算
        /// </summary>
        public static void ByteAdd(Byte[] OPD1, int OPD1_OFS, int OPD1_L, Byte val)
        {
            if (val == 0)
                return;

            int int32_i;
            int OPD1_IDX;
            int tmpi_val;
            int carry;

            OPD1_IDX = OPD1_OFS;

            // Byte 0 is read even when OPD1_L is 0, so the length must be at least 1; after val
            // goes in here only a carry of 1 moves up. Example: {0xFF,0x00} plus 1 gives 0x100,
            // stored as 0x00 with carry 1, then byte 1 becomes 0x01.
            tmpi_val = OPD1[OPD1_IDX] + val;
            if (tmpi_val >= 256)
            {
                tmpi_val -= 256;
                carry = 1;
            }
            else
                carry = 0;

            OPD1[OPD1_IDX] = (Byte)tmpi_val;
            OPD1_IDX++;
            int tmpi_loop = OPD1_L - 1;
            // Stops once the carry clears; a carry past the top byte is lost, so {0xFF,0xFF} plus
            // 1 wraps to {0x00,0x00}.
            for (int32_i = 0; int32_i < tmpi_loop; int32_i++)
            {
                if (carry == 0)
                    break;

                tmpi_val = OPD1[OPD1_IDX] + carry;
                if (tmpi_val >= 256)
                {
                    tmpi_val -= 256;
                    carry = 1;
                }
                else
                    carry = 0;

                OPD1[OPD1_IDX] = (Byte)tmpi_val;
                OPD1_IDX++;
            }
        }

        /// <summary>
        /// 減算
        /// </summary>
        public static void ByteSub(Byte[] OPD1, int OPD1_OFS, int OPD1_L, Byte val)
        {
            if (val == 0)
                return;

            int int32_i;
            int OPD1_IDX;
            int tmpi_val;
            int borrow;

            OPD1_IDX = OPD1_OFS;

            // Mirror of ByteAdd with a borrow: {0x00,0x01} minus 1 gives 0xFF with borrow 1, then
            // byte 1 becomes 0x00, so 256 minus 1 is 255; zero minus 1 wraps to all 0xFF, which is
            // -1.
            tmpi_val = OPD1[OPD1_IDX] - val;
            if (tmpi_val < 0)
            {
                tmpi_val += 256;
                borrow = 1;
            }
            else
                borrow = 0;

            OPD1[OPD1_IDX] = (Byte)tmpi_val;
            OPD1_IDX++;
            int tmpi_loop = OPD1_L - 1;
            for (int32_i = 0; int32_i < tmpi_loop; int32_i++)
            {
                if (borrow == 0)
                    break;

                tmpi_val = OPD1[OPD1_IDX] - borrow;
                if (tmpi_val < 0)
                {
                    tmpi_val += 256;
                    borrow = 1;
                }
                else
                    borrow = 0;

                OPD1[OPD1_IDX] = (Byte)tmpi_val;
                OPD1_IDX++;
            }
        }

        /// <summary>
        /// 乗算
        /// </summary>
        public static void ByteMul(Byte[] OPD1, int OPD1_OFS, int OPD1_L, Byte val)
        {
            // A val of 0 still runs the loop and zeroes every byte.
            if (val == 1)
                return;

            int int32_i;
            int OPD1_IDX;
            int carry;
            int tmpi_val;

            carry = 0;

            OPD1_IDX = OPD1_OFS;
            for (int32_i = 0; int32_i < OPD1_L; int32_i++)
            {
                // At most 255*255+254 = 65279, so the carry from the high 8 bits stays at or below
                // 254; byte 0x80 times 2 gives 256, stored as 0x00 with carry 1.
                tmpi_val = OPD1[OPD1_IDX] * val + carry;
                if (tmpi_val >= 256)
                {
                    carry = tmpi_val >> 8;
                    tmpi_val %= 256;
                }
                else
                    carry = 0;

                OPD1[OPD1_IDX] = (Byte)tmpi_val;
                OPD1_IDX++;
            }
        }

        /// <summary>
        /// 除算
        /// </summary>
        public static Byte ByteDiv(Byte[] OPD1, int OPD1_OFS, int OPD1_L, Byte val)
        {
            int int32_i;
            int OPD1_IDX;
            int carry;
            int tmpi_val;

            carry = 0;

            // Dividing the carried remainder times 256 plus the current byte stays below val*256,
            // so each quotient fits a byte. Example: {0x01,0x01} (257) by 2 gives {0x80,0x00} and
            // returns 1. A val of 0 throws DivideByZeroException.
            OPD1_IDX = OPD1_OFS + OPD1_L - 1;
            for (int32_i = 0; int32_i < OPD1_L; int32_i++)
            {
                tmpi_val = (carry << 8) + OPD1[OPD1_IDX];
                carry = tmpi_val % val;
                tmpi_val /= val;

                OPD1[OPD1_IDX] = (Byte)tmpi_val;
                OPD1_IDX--;
            }

            return (Byte)carry;
        }

        /// <summary>
        /// ビット反転
        /// </summary>
        public static void ByteNot(Byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            int int32_i;
            int OPD1_IDX;

            OPD1_IDX = OPD1_OFS;
            for (int32_i = 0; int32_i < OPD1_L; int32_i++)
            {
                // The ~ operator promotes the byte to a negative int, so the mask keeps the low 8
                // bits.
                OPD1[OPD1_IDX] = (Byte)(~OPD1[OPD1_IDX] & 0xFF);
                OPD1_IDX++;
            }
        }

        /// <summary>
        /// 符号反転
        /// </summary>
        public static void ByteNeg(Byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            // Invert then add one: {0x01,0x00} becomes {0xFE,0xFF}, then {0xFF,0xFF}, which is -1;
            // zero inverts to all 0xFF and the carry runs out, giving zero again.
            ByteNot(OPD1, OPD1_OFS, OPD1_L);
            ByteAdd(OPD1, OPD1_OFS, OPD1_L, 1);
        }

        /// <summary>
        /// 符号判定
        /// </summary>
        public static int ByteCheck(Byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            int int32_ret, OPD1_IDX;

            // A top byte above 0x7F gives -1 and anything else gives 1, so zero also reports 1.
            OPD1_IDX = OPD1_OFS + OPD1_L - 1;
            if (0x7F < OPD1[OPD1_IDX])
            {
                int32_ret = -1;
            }
            else
            {
                int32_ret = 1;
            }
            return int32_ret;
        }
    }
}
