/*
 * Compares two zoned-decimal values, stored one digit per byte with the digit in the low nibble,
 * and returns 1, 0 or -1 as an ordering of the first operand against the second. Either operand
 * may be a byte field or an immediate held in five 64-bit words, and the wrappers expand
 * immediates into byte arrays for CBZI. An ESGN mode places each sign: 2 and 3 mean a separate
 * sign byte at the start or at the end. Mode 4 means a sign embedded in the first digit byte, and
 * any other value means a sign embedded in the last digit byte.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class cbzi
    {
        /// <summary>
        /// The immediate second operand spreads OPD3_L bytes over imm0..imm4, and imm4 holds the
        /// last eight bytes.
        /// </summary>
        public static int CBZI_CobImm(byte[] OPD2, int OPD2_OFS,
                          int OPD2_L,
                          int OPD2_N,
                          int OPD2_ESGN,
                          UInt64 imm0, UInt64 imm1, UInt64 imm2, UInt64 imm3, UInt64 imm4,
                          int OPD3_L,
                          int OPD3_N,
                          int OPD3_ESGN)
        {
            // t is the first word that holds any byte (5 minus the number of 8-byte words needed),
            // and q is how many bytes that word gives when only partly used. Example: OPD3_L 18
            // gives t = 2 and q = 2, so imm2 fills bytes 0-1, imm3 fills bytes 2-9 and imm4 fills
            // bytes 10-17. A length over 40 makes t negative and leaves the array zero.
            byte[] imm3_array = new byte[OPD3_L];
            int t = 5 - ((OPD3_L + 7) >> 3);
            int q = OPD3_L & 0x7;

            if (q > 0)
            {
                // The partial leading word is written first, and t then moves on so the next
                // switch writes only whole words. If only imm4 was needed, t becomes 5 and nothing
                // below matches.
                switch (t)
                {
                    case 0:
                        CONVCOB.ConvU8ToCobol_BE2(imm0, imm3_array, 0, q);
                        t++;
                        break;
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, imm3_array, 0, q);
                        t++;
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, imm3_array, 0, q);
                        t++;
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, 0, q);
                        t++;
                        break;
                    case 4:
                        CONVCOB.ConvU8ToCobol_BE2(imm4, imm3_array, 0, q);
                        t++;
                        break;
                }

                switch (t)
                {
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, imm3_array, q, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, imm3_array, q + 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, q + 16, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, imm3_array, q + 24, 8);
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, imm3_array, q, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, q + 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, imm3_array, q + 16, 8);
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, q, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, imm3_array, q + 8, 8);
                        break;
                    case 4:
                        CONVCOB.ConvU8ToCobol_BE2(imm4, imm3_array, q, 8);
                        break;
                }
            }
            else
            {
                // When the length is a multiple of 8, only whole words are written. OPD3_L 40 uses
                // all five words, starting at imm0.
                switch (t)
                {
                    case 0:
                        CONVCOB.ConvU8ToCobol_BE2(imm0, imm3_array, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm1, imm3_array, 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, imm3_array, 16, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, 24, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, imm3_array, 32, 8);
                        break;
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, imm3_array, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, imm3_array, 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, 16, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, imm3_array, 24, 8);
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, imm3_array, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, imm3_array, 16, 8);
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, imm3_array, 8, 8);
                        break;
                    case 4:
                        CONVCOB.ConvU8ToCobol_BE2(imm4, imm3_array, 0, 8);
                        break;
                }
            }

            // The expanded bytes must follow the same ESGN layout that a field of this kind would
            // have, because CBZI reads them exactly as it reads a field.
            return CBZI(OPD2, OPD2_OFS,
                        OPD2_L, OPD2_N, OPD2_ESGN,
                        imm3_array, 0,
                        OPD3_L, OPD3_N, OPD3_ESGN);
        }


        /// <summary>
        /// Here the immediate is the first operand, and imm.ImmToBytes expands it to OPD2_L bytes
        /// before the general comparison.
        /// </summary>
        public static int CBZI_ImmCob(UInt64 imm0, UInt64 imm1, UInt64 imm2, UInt64 imm3, UInt64 imm4,
                          int OPD2_L, int OPD2_N, int OPD2_ESGN,
                          byte[] OPD3, int OPD3_OFS,
                          int OPD3_L,
                          int OPD3_N,
                          int OPD3_ESGN)
        {
            return CBZI(imm.ImmToBytes(new UInt64[] { imm0, imm1, imm2, imm3, imm4 }, OPD2_L), 0,
                OPD2_L, OPD2_N, OPD2_ESGN,
                OPD3, OPD3_OFS,
                OPD3_L, OPD3_N, OPD3_ESGN);
        }


        /// <summary>
        /// Both operands are immediates. The five-word array is refilled with imm5..imm9 after the
        /// first expansion, and each operand is expanded to its own length.
        /// </summary>
        public static int CBZI_ImmImm(UInt64 imm0, UInt64 imm1, UInt64 imm2, UInt64 imm3, UInt64 imm4,
                          int OPD2_L, int OPD2_N, int OPD2_ESGN,
                          UInt64 imm5, UInt64 imm6, UInt64 imm7, UInt64 imm8, UInt64 imm9,
                          int OPD3_L,
                          int OPD3_N,
                          int OPD3_ESGN)
        {
            UInt64[] _imm = new UInt64[] { imm0, imm1, imm2, imm3, imm4 };
            byte[] array1 = imm.ImmToBytes(_imm, OPD2_L);

            _imm[0] = imm5;
            _imm[1] = imm6;
            _imm[2] = imm7;
            _imm[3] = imm8;
            _imm[4] = imm9;
            byte[] array2 = imm.ImmToBytes(_imm, OPD3_L);

            return CBZI(array1, 0,
                        OPD2_L, OPD2_N, OPD2_ESGN,
                        array2, 0,
                        OPD3_L, OPD3_N, OPD3_ESGN);
        }

        /// <summary>
        /// N digits of each field are compared, aligned at the units digit. n is how many more
        /// digits the longer field has, and k is the number of digits the two share. j and m mark
        /// each field's first digit, past any leading separate sign byte. s and o mark the first of
        /// the last k digits.
        /// </summary>
        public static int CBZI(byte[] OPD2, int OPD2_OFS,
                  int OPD2_L,
                  int OPD2_N,
                  int OPD2_ESGN,
                  byte[] OPD3, int OPD3_OFS,
                  int OPD3_L,
                  int OPD3_N,
                  int OPD3_ESGN)
        {
            int i, j, m;
            int n, o, k;
            byte ch1;
            byte sgn1;
            byte sgn2;
            int s;

            if (OPD2_N >= OPD3_N)
            {
                n = OPD2_N - OPD3_N;

            }
            else
            {
                n = OPD3_N - OPD2_N;
            }

            if (OPD2_N >= OPD3_N)
            {
                k = OPD3_N;
            }
            else
            {
                k = OPD2_N;
            }

            if (OPD2_ESGN == 2)
            {
                j = OPD2_OFS + 1;
            }
            else
            {
                j = OPD2_OFS;
            }

            if (OPD3_ESGN == 2)
            {
                m = OPD3_OFS + 1;
            }
            else
            {
                m = OPD3_OFS;
            }

            // A trailing separate sign shifts the digit tail back by one byte. Example: L 6 with k
            // 4 gives s = OFS + 1, so the digits sit at bytes 1-4 and the sign at byte 5.
            if (OPD2_ESGN == 3)
            {
                s = OPD2_OFS + OPD2_L - k - 1;
            }
            else
            {
                s = OPD2_OFS + OPD2_L - k;
            }

            if (OPD3_ESGN == 3)
            {
                o = OPD3_OFS + OPD3_L - k - 1;
            }
            else
            {
                o = OPD3_OFS + OPD3_L - k;
            }

            int e, i1;

            // e points at the byte that carries the sign: the first byte for modes 2 and 4, and
            // the last byte otherwise.
            if (OPD2_ESGN == 2 || OPD2_ESGN == 4)
            {
                e = OPD2_OFS;
            }
            else
            {
                e = OPD2_OFS + OPD2_L - 1;
            }
            byte cx, ex;

            sgn1 = OPD2[e];
            // A separate sign byte is mapped by subtracting 0x2B, so 0x2B gives 0 and 0x2D gives
            // 2. An embedded sign adds 0x10, keeps bit 5 and shifts it down. For example, 0x35
            // gives (0x45 & 0x20) >> 4 = 0, and 0x55 gives (0x65 & 0x20) >> 4 = 2. A sign of 0 is
            // the one under which larger digits compare greater.
            if (OPD2_ESGN == 2 || OPD2_ESGN == 3)
            {
                sgn1 -= 0x2B;
            }
            else
            {
                sgn1 += 0x10;
                sgn1 &= 0x20;
                sgn1 >>= 4;
            }

            if (OPD3_ESGN == 2 || OPD3_ESGN == 4)
            {
                i1 = OPD3_OFS;
            }
            else
            {
                i1 = OPD3_OFS + OPD3_L - 1;
            }
            sgn2 = OPD3[i1];

            if (OPD3_ESGN == 2 || OPD3_ESGN == 3)
            {
                sgn2 -= 0x2B;
            }
            else
            {
                sgn2 += 0x10;
                sgn2 &= 0x20;
                sgn2 >>= 4;
            }

            // With equal signs, any nonzero low nibble among the longer field's extra leading
            // digits makes that field larger in magnitude, and the sign turns this into 1 or -1.
            if (sgn1 == sgn2)
            {
                if (OPD2_N != OPD3_N)
                {
                    if (OPD2_N > OPD3_N)
                    {
                        e = j;

                        for (i = 0; i < n; i++)
                        {
                            cx = OPD2[e++];
                            cx &= 0xF;
                            if (cx != 0)
                            {
                                if (sgn1 == 0)
                                    return 1;
                                else
                                    return -1;
                            }
                        }
                    }
                    else
                    {
                        i1 = m;

                        for (i = 0; i < n; i++)
                        {
                            ex = OPD3[i1++];
                            ex &= 0xF;
                            if (ex != 0)
                            {
                                if (sgn2 == 0)
                                    return -1;
                                else
                                    return 1;
                            }
                        }
                    }
                }

                e = s;
                i1 = o;

                // The shared digits are compared left to right by low nibble only, so zone bits
                // and an embedded sign do not affect the order. Example: digits 0x31 0x32 against
                // 0x31 0x35, both with sign 0, stop at 2 < 5 and give -1.
                for (i = 0; i < k; i++)
                {
                    cx = OPD2[e++];
                    ex = OPD3[i1++];
                    cx &= 0xF;
                    ex &= 0xF;

                    if (cx > ex)
                    {
                        if (sgn1 == 0)
                            return 1;
                        else
                            return -1;
                    }
                    else if (cx < ex)
                    {
                        if (sgn2 == 0)
                            return -1;
                        else
                            return 1;
                    }
                }

                return 0;
            }


            // For different signs, all digit bytes of both fields are ORed and only the low nibble
            // is kept. A result of zero means both values are zero. Otherwise a lower sign code
            // makes the result 1.
            e = j;
            i1 = m;
            ch1 = 0;

            for (i = 0; i < OPD2_N; i++)
            {
                ch1 |= OPD2[e++];
            }

            for (i = 0; i < OPD3_N; i++)
            {
                ch1 |= OPD3[i1++];
            }
            ch1 &= 0xF;

            if (ch1 == 0)
                return 0;
            else if (sgn1 < sgn2)
                return 1;
            else
                return -1;
        }
    }
}
