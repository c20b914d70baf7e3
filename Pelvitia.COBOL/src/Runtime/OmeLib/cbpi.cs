/*
 * Compares two packed-decimal values and returns 1, 0 or -1 as an ordering of the first operand
 * against the second. Either operand may be a byte field at an offset or an immediate held in
 * 64-bit words. The three wrappers turn immediates into big-endian byte arrays and pass them to
 * CBPI, and only CBPI_CobImm has its own shortcut for short lengths. Each value keeps its sign in
 * the low nibble of its last byte, and cons.SGNTB maps that nibble to a sign code. A code of 12 is
 * the sign under which larger digits compare greater.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class cbpi
    {
        /// <summary>
        /// The immediate second operand keeps its lowest-order bytes in imm3, with higher-order
        /// bytes in imm2, imm1 and imm0 in turn, and OPD3_L gives its byte length.
        /// </summary>
        public static int CBPI_CobImm(byte[] OPD2, int OPD2_OFS,
                          int OPD2_L,
                          int OPD2_N,
                          int OPD2_B,
                          UInt64 imm0, UInt64 imm1, UInt64 imm2, UInt64 imm3,
                          int OPD3_L,
                          int OPD3_N,
                          int OPD3_B)
        {
            UInt64 i;
            byte sgn1, sgn2;

            // When both lengths are under 9, each value fits in one unsigned integer whose low
            // nibble is the sign. Every other nibble is a digit from 0 to 9, so comparing the
            // integers shifted right by 4 compares magnitudes. OPD2_B and OPD3_B play no part in
            // this branch.
            if (OPD2_L < 9 && OPD3_L < 9)
            {
                i = CONVCOB.ConvCobolToU8_BE2(OPD2, OPD2_OFS, OPD2_L);
                sgn1 = (byte)(i & 0xF);
                sgn2 = (byte)(imm3 & 0xF);
                sgn1 = cons.SGNTB[sgn1];
                sgn2 = cons.SGNTB[sgn2];

                if (sgn1 != sgn2)
                {
                    // Plus and minus zero compare equal.
                    if ((i >> 4) == 0 && (imm3 >> 4) == 0)
                        return 0;
                    // When the signs differ, the lower sign code ranks the first operand higher.
                    if (sgn1 < sgn2)
                        return 1;
                    else
                        return -1;
                }

                i = i >> 4;
                imm3 = imm3 >> 4;

                // With equal signs, a larger magnitude gives 1 under sign 12 and -1 otherwise.
                // Example: 0x123C against 0x45C shifts to 0x123 and 0x45, so the result is 1.
                if (i > imm3)
                {
                    if (sgn1 == 12)
                        return 1;
                    else
                        return -1;
                }
                else if (i < imm3)
                {
                    if (sgn1 == 12)
                        return -1;
                    else
                        return 1;
                }
                else
                {
                    return 0;
                }
            }

            // This slow path rebuilds the immediate as OPD3_L big-endian bytes. t is the first
            // word that holds any byte (4 minus the number of 8-byte words needed), and q is how
            // many bytes that word gives when only partly used. Example: OPD3_L 19 gives t = 1 and
            // q = 3, so imm1 fills bytes 0-2, imm2 fills bytes 3-10 and imm3 fills bytes 11-18. A
            // length over 32 makes t negative, no case matches and the array stays zero.
            byte[] imm3_array = new byte[OPD3_L];
            int t = 4 - ((OPD3_L + 7) >> 3);
            int q = OPD3_L & 0x7;

            if (q > 0)
            {
                // The partial leading word is written first, and t then advances so the next
                // switch continues with whole words. If only imm3 was needed, t becomes 4 and
                // nothing below matches.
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
                }
                switch (t)
                {
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, imm3_array, q, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, imm3_array, q + 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, q + 16, 8);
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, imm3_array, q, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, q + 8, 8);
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, q, 8);
                        break;
                }
            }
            else
            {
                // When the length is a multiple of 8, only whole words are written. Example:
                // OPD3_L 16 gives t 2, so imm2 fills bytes 0-7 and imm3 fills bytes 8-15.
                switch (t)
                {
                    case 0:
                        CONVCOB.ConvU8ToCobol_BE2(imm0, imm3_array, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm1, imm3_array, 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, imm3_array, 16, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, 24, 8);
                        break;
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, imm3_array, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, imm3_array, 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, 16, 8);
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, imm3_array, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, 8, 8);
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, imm3_array, 0, 8);
                        break;
                }
            }

            return CBPI(OPD2, OPD2_OFS,
                        OPD2_L, OPD2_N, OPD2_B,
                        imm3_array, 0,
                        OPD3_L, OPD3_N, OPD3_B);
        }


        /// <summary>
        /// Here the immediate is the first operand, and imm.ImmToBytes expands it to OPD2_L bytes.
        /// This method has no short-length shortcut.
        /// </summary>
        public static int CBPI_ImmCob(UInt64 imm0, UInt64 imm1, UInt64 imm2, UInt64 imm3,
                          int OPD2_L, int OPD2_N, int OPD2_B,
                          byte[] OPD3, int OPD3_OFS,
                          int OPD3_L,
                          int OPD3_N,
                          int OPD3_B)
        {
            return CBPI(imm.ImmToBytes(new UInt64[] { imm0, imm1, imm2, imm3 }, OPD2_L), 0,
                        OPD2_L, OPD2_N, OPD2_B,
                        OPD3, OPD3_OFS,
                        OPD3_L, OPD3_N, OPD3_B);
        }


        /// <summary>
        /// Both operands are immediates. The word array is refilled with imm4..imm7 after the first
        /// expansion, and each operand is expanded to its own length.
        /// </summary>
        public static int CBPI_ImmImm(UInt64 imm0, UInt64 imm1, UInt64 imm2, UInt64 imm3,
                          int OPD2_L, int OPD2_N, int OPD2_B,
                          UInt64 imm4, UInt64 imm5, UInt64 imm6, UInt64 imm7,
                          int OPD3_L,
                          int OPD3_N,
                          int OPD3_B)
        {
            UInt64[] _imm = new UInt64[] { imm0, imm1, imm2, imm3 };
            byte[] array1 = imm.ImmToBytes(_imm, OPD2_L);

            _imm[0] = imm4;
            _imm[1] = imm5;
            _imm[2] = imm6;
            _imm[3] = imm7;
            byte[] array2 = imm.ImmToBytes(_imm, OPD3_L);

            return CBPI(array1, 0,
                        OPD2_L, OPD2_N, OPD2_B,
                        array2, 0,
                        OPD3_L, OPD3_N, OPD3_B);
        }

        /// <summary>
        /// Only the last B bytes of each field are compared, aligned on the right. n is how many
        /// more bytes the wider window has, and k is the width of the shared tail. j and m start
        /// each full window, jn and mn start the shared tail, and e and ii first point at the sign
        /// bytes.
        /// </summary>
        public static int CBPI(byte[] OPD2, int OPD2_OFS,
                  int OPD2_L,
                  int OPD2_N,
                  int OPD2_B,
                  byte[] OPD3, int OPD3_OFS,
                  int OPD3_L,
                  int OPD3_N,
                  int OPD3_B)
        {
            int i, j;
            int n, m, k;
            byte ch1;
            byte sgn1;
            byte sgn2;

            if (OPD2_B >= OPD3_B)
            {
                n = OPD2_B - OPD3_B;

            }
            else
            {
                n = OPD3_B - OPD2_B;
            }

            if (OPD2_B >= OPD3_B)
            {
                k = OPD3_B;
            }
            else
            {
                k = OPD2_B;
            }


            j = OPD2_OFS + OPD2_L - OPD2_B;
            m = OPD3_OFS + OPD3_L - OPD3_B;
            int jn = OPD2_OFS + OPD2_L - k;
            int mn = OPD3_OFS + OPD3_L - k;
            int kn;
            int e = OPD2_OFS + OPD2_L - 1;
            int ii;
            byte cx, ex;

            sgn1 = (byte)(OPD2[e] & 0xF);
            sgn1 = cons.SGNTB[sgn1];
            ii = OPD3_OFS + OPD3_L - 1;
            sgn2 = (byte)(OPD3[ii] & 0xF);
            sgn2 = cons.SGNTB[sgn2];

            if (sgn1 == sgn2)
            {
                // The extra n leading bytes of the wider window have no counterpart in the other
                // field, so any nonzero byte there makes that operand the larger in magnitude.
                // Example: 0x12 0x34 0x5C against 0x67 0x8C, each with B equal to L, gives n 1 and
                // k 2. The leading 0x12 is nonzero, so the result is 1 under sign 12.
                if (OPD2_B != OPD3_B)
                {
                    if (OPD2_B > OPD3_B)
                    {
                        e = j;

                        for (i = 0; i < n; i++)
                        {
                            cx = OPD2[e++];
                            if (cx != 0)
                            {
                                if (sgn1 == 12)
                                    return 1;
                                else
                                    return -1;
                            }
                        }
                    }
                    else
                    {
                        ii = m;

                        for (i = 0; i < n; i++)
                        {
                            ex = OPD3[ii++];
                            if (ex != 0)
                            {
                                if (sgn2 == 12)
                                    return -1;
                                else
                                    return 1;
                            }
                        }
                    }
                }

                e = jn;
                ii = mn;
                kn = k - 1;

                // Every shared byte except the last is compared whole. Both nibbles hold digits
                // from 0 to 9, so the byte order matches the decimal order.
                for (i = 0; i < kn; i++)
                {
                    cx = OPD2[e++];
                    ex = OPD3[ii++];

                    if (cx > ex)
                    {
                        if (sgn1 == 12)
                            return 1;
                        else
                            return -1;
                    }
                    else if (cx < ex)
                    {
                        if (sgn2 == 12)
                            return -1;
                        else
                            return 1;
                    }
                }

                // The last byte also holds the sign, so only its high digit nibble is compared. A
                // tie here means the magnitudes and signs are equal.
                cx = OPD2[e++];
                ex = OPD3[ii++];
                cx &= 0xF0;
                ex &= 0xF0;

                if (cx > ex)
                {
                    if (sgn1 == 12)
                        return 1;
                    else
                        return -1;
                }
                else if (cx < ex)
                {
                    if (sgn2 == 12)
                        return -1;
                    else
                        return 1;
                }
                else
                {
                    return 0;
                }
            }


            // For different signs, every digit of both windows is ORed together, with the sign
            // nibble masked off each last byte. If no bit is set, both values are zero and the
            // result is 0. Otherwise the sign codes alone decide the result.
            e = j;
            ii = m;
            ch1 = 0;
            int s = OPD2_B - 1;

            for (i = 0; i < s; i++)
            {
                ch1 |= OPD2[e++];
            }
            ch1 |= (byte)(OPD2[e++] & 0xF0);

            s = OPD3_B - 1;
            for (i = 0; i < s; i++)
            {
                ch1 |= OPD3[ii++];
            }
            ch1 |= (byte)(OPD3[ii++] & 0xF0);

            if (ch1 == 0)
                return 0;
            else if (sgn1 < sgn2)
                return 1;
            else
                return -1;
        }
    }
}
