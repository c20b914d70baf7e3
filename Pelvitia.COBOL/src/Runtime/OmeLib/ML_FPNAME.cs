/*
 * Multiplies signed integers and COBOL operand fields, storing each product in a byte field.
 * mltb.MLTB4 multiplies two 64-bit values into a 128-bit result, and mltb.MLTB5 multiplies two
 * 128-bit values into a 256-bit result; both multiply magnitudes in 32-bit pieces and negate the
 * product when the operand signs differ. Every mltp entry ends in MLTP_V2. MLTP_V2 converts both
 * operands into 16-byte buffers, multiplies them with MLTB5 into 32 bytes, and converts that
 * buffer into the result field. Entries without the V2 suffix clear the result field first, and
 * the immediate forms first turn four 64-bit words into operand bytes.
 */
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    static public class mltb    // COBOL2002 ML_TB - 二進項   
    {
        /// <summary>
        /// Produces the full 128-bit signed product of two longs, so no product of 64-bit inputs
        /// can overflow. The magnitudes are split into 32-bit halves because each half-by-half
        /// product is at most (2^32-1)^2, which still fits a ulong.
        /// </summary>
        public static void MLTB4(long OPD2_VAL, long OPD3_VAL, byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            ulong op2_u, op3_u, op2hi, op3hi, op2lo, op3lo;
            ulong rhi, rlo;
            // Each arithmetic shift gives 0 for a non-negative value and -1 for a negative one, so
            // the XOR is -1 only when the signs differ. For example, -3 and 5 give -1 ^ 0 = -1,
            // while -3 and -5 give -1 ^ -1 = 0.
            int flag = (int)(((long)OPD2_VAL >> 63) ^ ((long)OPD3_VAL >> 63));

            rhi = 0;
            rlo = 0;
            op2hi = 0;
            op3hi = 0;
            op2lo = 0;
            op3lo = 0;

            if (OPD2_VAL < 0)
            {
                // In the default unchecked context, long.MinValue * -1 wraps back to
                // long.MinValue. Its ulong cast, 0x8000000000000000, is still the right magnitude,
                // 2^63.
                op2_u = (ulong)(OPD2_VAL * -1);
            }
            else
            {
                op2_u = (ulong)(OPD2_VAL);
            }

            op2hi = op2_u >> 32;
            op2lo = (ulong)((uint)op2_u);

            if (OPD3_VAL < 0)
            {
                op3_u = (ulong)(OPD3_VAL * -1);
            }
            else
            {
                op3_u = (ulong)(OPD3_VAL);
            }

            op3hi = op3_u >> 32;			/* 上位・下位32bitに分割 */
            op3lo = (ulong)((uint)op3_u);

            {
                // Schoolbook multiplication on 32-bit digits: t1 falls in digit 0, t2 and t3 in
                // digit 1, and t4 in digit 2 of the 128-bit result. Each product spills its high
                // half one digit further up.
                ulong t1 = op2lo * op3lo;
                ulong t2 = op2hi * op3lo;
                ulong t3 = op2lo * op3hi;
                ulong t4 = op2hi * op3hi;

                ulong u1 = (ulong)((uint)(t1));//uint32_t
                // Each digit sums the carry from the digit below with the halves that land in it.
                // Three terms below 2^32 cannot overflow a ulong, and whatever lies above bit 32
                // becomes the next digit's carry.
                ulong u2 = (t1 >> 32) + (ulong)((uint)(t2)) + (uint)(t3);
                ulong u3 = (u2 >> 32) + (t2 >> 32) + (t3 >> 32) + (uint)(t4);
                ulong u4 = (u3 >> 32) + (t4 >> 32);

                // Shifting u2 by 32 discards its upper bits, which were already passed up as the
                // carry in u3. u4 fits in 32 bits because each magnitude is at most 2^63, so the
                // product stays below 2^128.
                rlo = (u2 << 32) | u1;
                rhi = ((u4 << 32) | ((ulong)(uint)(u3)));
            }

            /* 入力オペランド1個が負の場合に結果を2の補数に変換する */
            if (flag < 0)
            {
                // Two's-complement negation across 128 bits: invert both halves and add one to the
                // low half, carrying into rhi only when rlo wraps to zero. For -3 and 5, the
                // product 15 becomes rlo 0xFFFFFFFFFFFFFFF1 with rhi all ones, which reads as -15.
                // For -3 and 0, the zero product ends with the carry bringing rhi back to 0.
                rlo = ~rlo + 1;
                rhi = ~rhi;

                if (rlo == 0)
                {
                    rhi++;
                }
            }

            // The low 64 bits go out with true and the high 64 bits with false. MLTP_V2 uses the
            // same pairing when it reads halves back through ConvCobolToI8_HL.
            CONVCOB.ConvU8ToCobol_HL(rlo, OPD1, OPD1_OFS, OPD1_L, true);
            CONVCOB.ConvU8ToCobol_HL(rhi, OPD1, OPD1_OFS, OPD1_L, false);

            return;
        }

        /// <summary>
        /// Produces the full 256-bit signed product of two 128-bit values, each passed as its low
        /// and high 64 bits. Each magnitude is cut into four 32-bit words, with w0 lowest, and the
        /// 16 word products are summed column by column into eight 32-bit result digits.
        /// </summary>
        public static void MLTB5(
            long OPD2_VALL, long OPD2_VALH,
            long OPD3_VALL, long OPD3_VALH,
            byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            ulong op2_ulo, op3_ulo, op2_uhi, op3_uhi;
            ulong op2w0, op2w1, op2w2, op2w3;
            ulong op3w0, op3w1, op3w2, op3w3;
            ulong r, rr, r5, rr5;
            ulong t1, t2, t3, t4, t5, t6, t7, t8, t9, t10, t11, t12, t13, t14, t15, t16;
            ulong u1, u2, u3, u4, u5, u6, u7, u8;
            int flag = (int)(((long)(OPD2_VALH) >> 63) ^ ((long)(OPD3_VALH) >> 63));

            op2_ulo = (ulong)OPD2_VALL;
            op2_uhi = (ulong)OPD2_VALH;
            op3_ulo = (ulong)OPD3_VALL;
            op3_uhi = (ulong)OPD3_VALH;

            /* 負の入力オペランドは絶対値に変換する */
            if ((long)op2_uhi < 0)
            {
                // Negates the 128-bit operand in place. The +1 carries into the high word only
                // when the low word was zero. The most negative value, high word
                // 0x8000000000000000 with low word 0, negates to itself; read as unsigned, that is
                // the correct magnitude 2^127.
                op2_ulo = ~op2_ulo + 1;
                op2_uhi = ~op2_uhi;

                if (op2_ulo == 0)
                {
                    op2_uhi++;
                }
            }
            op2w3 = op2_uhi >> 32;
            op2w2 = ((uint)(op2_uhi));
            op2w1 = op2_ulo >> 32;
            op2w0 = ((uint)(op2_ulo));

            if ((long)op3_uhi < 0)
            {
                op3_ulo = ~op3_ulo + 1;
                op3_uhi = ~op3_uhi;

                if (op3_ulo == 0)
                {
                    op3_uhi++;
                }
            }
            op3w3 = op3_uhi >> 32;
            op3w2 = ((uint)(op3_uhi));
            op3w1 = op3_ulo >> 32;
            op3w0 = ((uint)(op3_ulo));

            {
                // Product ti pairs an op2 word a with an op3 word b and belongs to column a + b.
                // So t1 goes to column 0; t2 and t5 to column 1; t3, t6 and t9 to column 2; and so
                // on up to t16 in column 6.
                t1 = op2w0 * op3w0;
                t2 = op2w1 * op3w0;
                t3 = op2w2 * op3w0;
                t4 = op2w3 * op3w0;
                t5 = op2w0 * op3w1;
                t6 = op2w1 * op3w1;
                t7 = op2w2 * op3w1;
                t8 = op2w3 * op3w1;
                t9 = op2w0 * op3w2;
                t10 = op2w1 * op3w2;
                t11 = op2w2 * op3w2;
                t12 = op2w3 * op3w2;
                t13 = op2w0 * op3w3;
                t14 = op2w1 * op3w3;
                t15 = op2w2 * op3w3;
                t16 = op2w3 * op3w3;
            }

            /* 32bitの部分積を桁ごとに加算し、上位への桁上がりを伝える */
            u1 = ((uint)t1);
            // Each column takes the carry from below, the high halves of the previous column's
            // products and the low halves of its own. With at most eight terms below 2^32 each, no
            // sum overflows a ulong.
            u2 = (t1 >> 32) + ((uint)t2) + ((uint)t5);
            u3 = (u2 >> 32) + (t2 >> 32) + ((uint)t3) + (t5 >> 32) + ((uint)t6) + ((uint)t9);
            u4 = (u3 >> 32) + (t3 >> 32) + ((uint)t4) + (t6 >> 32) + ((uint)t7) + (t9 >> 32) + ((uint)t10) + ((uint)t13);
            u5 = (u4 >> 32) + (t4 >> 32) + (t7 >> 32) + ((uint)t8) + (t10 >> 32) + ((uint)t11) + (t13 >> 32) + ((uint)t14);
            u6 = (u5 >> 32) + (t8 >> 32) + (t11 >> 32) + ((uint)t12) + (t14 >> 32) + ((uint)t15);
            u7 = (u6 >> 32) + (t12 >> 32) + (t15 >> 32) + ((uint)t16);
            u8 = (u7 >> 32) + (t16 >> 32);

            // rr holds bits 0-63 of the magnitude product, r bits 64-127, r5 bits 128-191 and rr5
            // bits 192-255.
            rr = (u2 << 32) | u1;
            r = (u4 << 32) | ((uint)u3);
            r5 = (u6 << 32) | ((uint)u5);
            rr5 = (u8 << 32) | ((uint)u7);


            /* 入力オペランド1個が負の場合に結果を2の補数に変換する */
            if (flag < 0)
            {
                // Negates all 256 bits: every word is inverted and one is added to rr. The carry
                // then moves up one word at a time, but only while the word just incremented has
                // wrapped to zero.
                rr = ~rr + 1;
                r = ~r;
                r5 = ~r5;
                rr5 = ~rr5;

                if (rr == 0)
                {
                    r++;
                    if (r == 0)
                    {
                        r5++;
                        if (r5 == 0)
                        {
                            rr5++;
                        }
                    }
                }
            }

            // The words go out lowest first with positions 4, 3, 2 and 1, so position 4 takes bits
            // 0-63 and position 1 takes bits 192-255.
            CONVCOB.ConvU8ToCobol_POS(rr, OPD1, OPD1_OFS, OPD1_L, 4, 4);
            CONVCOB.ConvU8ToCobol_POS(r, OPD1, OPD1_OFS, OPD1_L, 4, 3);
            CONVCOB.ConvU8ToCobol_POS(r5, OPD1, OPD1_OFS, OPD1_L, 4, 2);
            CONVCOB.ConvU8ToCobol_POS(rr5, OPD1, OPD1_OFS, OPD1_L, 4, 1);
        }

    }

    /// <summary>
    /// Each operand is either a byte field with offset, length and two further integers _N and _B,
    /// or an immediate of four 64-bit words with a length and the same two integers. The integers
    /// are only passed on to the conversion routines.
    /// </summary>
    static public class mltp    // COBOL2002 ML_TB - パック十進  
    {
        /// <summary>
        /// Multiplies field OPD2 by immediate OPD3 after clearing the OPD1_L bytes of OPD1 from
        /// OPD1_OFS; an OPD1_L of zero or less clears nothing. The _V2 entry it calls does no
        /// clearing of its own.
        /// </summary>
        public static void MLTP_CobImm(
        byte[] OPD1,
        int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
        byte[] OPD2,
        int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
        ulong imm0, ulong imm1, ulong imm2, ulong imm3, int OPD3_L, int OPD3_N, int OPD3_B)
        {
            int cnt;
            int exp_cnt = OPD1_OFS + OPD1_L;

            for (cnt = OPD1_OFS; cnt < exp_cnt; cnt++)
            {
                OPD1[cnt] = 0;
            }

            MLTP_CobImm_V2(
        OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
        OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
        imm0, imm1, imm2, imm3, OPD3_L, OPD3_N, OPD3_B);

        }

        public static void MLTP_CobImm_V2(
                                          byte[] OPD1,
                                          int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
                                          byte[] OPD2,
        int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
        ulong imm0, ulong imm1, ulong imm2, ulong imm3, int OPD3_L, int OPD3_N, int OPD3_B)
        {
            // imm.ImmToBytes turns the four words into the immediate's bytes for length OPD3_L.
            // The returned array is then passed as OPD3 starting at offset 0.
            byte[] data = imm.ImmToBytes(new ulong[] { imm0, imm1, imm2, imm3 }, OPD3_L);

            MLTP_V2(
        OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
        OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
        data, 0, OPD3_L, OPD3_N, OPD3_B);

            return;
        }

        /// *************************************************************************
        /// <summary>
        /// ＭＵＬＴＩＰＬＹ ＩＭｍｅｄｉａｔｅ，ＣＯＢＯＬ
        /// </summary>
        /// <param name="OPD1"></param>
        /// <param name="OPD1_OFS"></param>
        /// <param name="OPD1_L"></param>
        /// <param name="OPD1_N"></param>
        /// <param name="OPD1_B"></param>
        /// <param name="imm0"></param>
        /// <param name="imm1"></param>
        /// <param name="imm2"></param>
        /// <param name="imm3"></param>
        /// <param name="OPD2_L"></param>
        /// <param name="OPD2_N"></param>
        /// <param name="OPD2_B"></param>
        /// <param name="OPD3"></param>
        /// <param name="OPD3_OFS"></param>
        /// <param name="OPD3_L"></param>
        /// <param name="OPD3_N"></param>
        /// <param name="OPD3_B"></param>
        public static void MLTP_ImmCob(
                    byte[] OPD1,
            int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
            ulong imm0, ulong imm1, ulong imm2, ulong imm3, int OPD2_L, int OPD2_N, int OPD2_B,
            byte[] OPD3,
            int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B)
        {
            int cnt;
            int exp_cnt = OPD1_OFS + OPD1_L;

            for (cnt = OPD1_OFS; cnt < exp_cnt; cnt++)
            {
                OPD1[cnt] = 0;
            }

            MLTP_ImmCob_V2(
        OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
        imm0, imm1, imm2, imm3, OPD2_L, OPD2_N, OPD2_B,
        OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B);
        }

        public static void MLTP_ImmCob_V2(
             byte[] OPD1,
            int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
            ulong imm0, ulong imm1, ulong imm2, ulong imm3, int OPD2_L, int OPD2_N, int OPD2_B,
            byte[] OPD3,
            int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B)
        {
            byte[] data = imm.ImmToBytes(new ulong[] { imm0, imm1, imm2, imm3 }, OPD2_L);

            MLTP_V2(
        OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
        data, 0, OPD2_L, OPD2_N, OPD2_B,
        OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B);

            return;
        }

        /// *************************************************************************
        /// <summary>
        /// ＭＵＬＴＩＰＬＹ ＩＭｍｅｄｉａｔｅ，ＩＭｍｅｄｉａｔｅ
        /// </summary>
        /// <param name="OPD1"></param>
        /// <param name="OPD1_OFS"></param>
        /// <param name="OPD1_L"></param>
        /// <param name="OPD1_N"></param>
        /// <param name="OPD1_B"></param>
        /// <param name="imm0"></param>
        /// <param name="imm1"></param>
        /// <param name="imm2"></param>
        /// <param name="imm3"></param>
        /// <param name="OPD2_L"></param>
        /// <param name="OPD2_N"></param>
        /// <param name="OPD2_B"></param>
        /// <param name="imm4"></param>
        /// <param name="imm5"></param>
        /// <param name="imm6"></param>
        /// <param name="imm7"></param>
        /// <param name="OPD3_L"></param>
        /// <param name="OPD3_N"></param>
        /// <param name="OPD3_B"></param>
        public static void MLTP_ImmImm(
                    byte[] OPD1,
            int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
            ulong imm0, ulong imm1, ulong imm2, ulong imm3, int OPD2_L, int OPD2_N, int OPD2_B,
            ulong imm4, ulong imm5, ulong imm6, ulong imm7, int OPD3_L, int OPD3_N, int OPD3_B)
        {
            int cnt;
            int exp_cnt = OPD1_OFS + OPD1_L;

            for (cnt = OPD1_OFS; cnt < exp_cnt; cnt++)
            {
                OPD1[cnt] = 0;
            }

            MLTP_ImmImm_V2(
        OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
        imm0, imm1, imm2, imm3, OPD2_L, OPD2_N, OPD2_B,
        imm4, imm5, imm6, imm7, OPD3_L, OPD3_N, OPD3_B);
        }

        public static void MLTP_ImmImm_V2(
          byte[] OPD1,
            int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
            ulong imm0, ulong imm1, ulong imm2, ulong imm3, int OPD2_L, int OPD2_N, int OPD2_B,
            ulong imm4, ulong imm5, ulong imm6, ulong imm7, int OPD3_L, int OPD3_N, int OPD3_B)
        {
            // One four-word array is refilled for the second immediate after the first ImmToBytes
            // call has returned data1.
            ulong[] fullWord = new ulong[4];

            fullWord[0] = imm0;
            fullWord[1] = imm1;
            fullWord[2] = imm2;
            fullWord[3] = imm3;
            byte[] data1 = imm.ImmToBytes(fullWord, OPD2_L);
            fullWord[0] = imm4;
            fullWord[1] = imm5;
            fullWord[2] = imm6;
            fullWord[3] = imm7;
            byte[] data2 = imm.ImmToBytes(fullWord, OPD3_L);

            MLTP_V2(
        OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
        data1, 0, OPD2_L, OPD2_N, OPD2_B,
        data2, 0, OPD3_L, OPD3_N, OPD3_B);

            return;

        }

        /// *************************************************************************
        /// <summary>
        /// ＭＵＬＴＩＰＬＹ ＣＯＢＯＬ，ＣＯＢＯＬ
        /// </summary>
        /// <param name="OPD1"></param>
        /// <param name="OPD1_OFS"></param>
        /// <param name="OPD1_L"></param>
        /// <param name="OPD1_N"></param>
        /// <param name="OPD1_B"></param>
        /// <param name="OPD2"></param>
        /// <param name="OPD2_OFS"></param>
        /// <param name="OPD2_L"></param>
        /// <param name="OPD2_N"></param>
        /// <param name="OPD2_B"></param>
        /// <param name="OPD3"></param>
        /// <param name="OPD3_OFS"></param>
        /// <param name="OPD3_L"></param>
        /// <param name="OPD3_N"></param>
        /// <param name="OPD3_B"></param>
        public static void MLTP(
                   byte[] OPD1,
           int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
           byte[] OPD2,
           int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
           byte[] OPD3,
           int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B)
        {
            int cnt;
            int exp_cnt = OPD1_OFS + OPD1_L;

            for (cnt = OPD1_OFS; cnt < exp_cnt; cnt++)
            {
                OPD1[cnt] = 0;
            }


            MLTP_V2(
        OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
        OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
        OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B);

            return;
        }

        /// <summary>
        /// Multiplies two operand fields into OPD1 without clearing OPD1 first. Callers that need a
        /// cleared field use the entries without the V2 suffix.
        /// </summary>
        public static void MLTP_V2(
          byte[] OPD1,
            int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
            byte[] OPD2,
            int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
            byte[] OPD3,
            int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B)
        {
            long op2lo;
            long op2hi;
            long op3lo;
            long op3hi;

            byte[] resbuff0 = null;
            byte[] op2_bcd = null;
            byte[] op3_bcd = null;

            resbuff0 = new byte[32];

            op2_bcd = new byte[16];
            op3_bcd = new byte[16];

            cvbp.CVBP4(op2_bcd, 0, 16, OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B);
            cvbp.CVBP4(op3_bcd, 0, 16, OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B);

            // false reads the high 64 bits and true the low 64 bits of each buffer, the same
            // pairing MLTB4 uses to write them.
            op2hi = CONVCOB.ConvCobolToI8_HL(op2_bcd, 0, 16, false);
            op2lo = CONVCOB.ConvCobolToI8_HL(op2_bcd, 0, 16, true);
            op3hi = CONVCOB.ConvCobolToI8_HL(op3_bcd, 0, 16, false);
            op3lo = CONVCOB.ConvCobolToI8_HL(op3_bcd, 0, 16, true);


            mltb.MLTB5(
                op2lo, op2hi, op3lo, op3hi,
                resbuff0, 0, 32);

            bool result = false;

            // A non-zero byte in bytes 15 to 31 sends the conversion through CVPB4 with all 32
            // bytes; otherwise CVPB4_V2 reads only the first 16 bytes. Byte 15 holds the sign bit
            // of a 16-byte value, so a positive product of 2^127 or more takes all 32 bytes.
            for (int cnt = 15; cnt < 32; cnt++) // MEMCMPCにすれば32バイト固定
            {
                if (resbuff0[cnt] != 0)
                {
                    result = true;
                    break;
                }
            }

            if (result)
            {
                cvpb.CVPB4(
            OPD1,
                    OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
                    resbuff0, 0, 32);
                return;
            }

            // Reaching here means bytes 15 to 31 are all zero, so only the first 16 bytes of the
            // product are handed on.
            cvpb.CVPB4_V2(     /* 計算結果をパック10進数で返す */
                OPD1,
                OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
                resbuff0, 0, 16
            );
            return;
        }

    }
}
