/*
 * Converts a zoned decimal field into packed decimal, filling the target from right to left. CVPZ
 * and CVPZ_IMM both hand off to CVPZ_V2 and pass the target byte count minus one. CVPZ_IMM first
 * copies its literal into a scratch buffer. CVPZ_V2 sets the sign nibble, packs the rightmost
 * digit beside it, packs the remaining digits two per byte, then zero-fills the target bytes that
 * are left.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    /// <summary>
    /// CVPZプログラム
    ///  型：パック変換プログラム
    ///   機能：ゾーン10進数項目をパック10進数に変換
    /// </summary>
    public static class cvpz
    {
        public static void CVPZ_IMM(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N,Int32 OPD1_B, String OPD2S, Int32 OPD2_L, Int32 OPD2_N, Int32 OPD2_ESGN, Int32 OPINF_SNP1)
        {
            // The buffer is the larger of OPD2_L and twice the string length, so every index
            // derived from OPD2_L stays inside it.
            int len = OPD2S.Length * 2;
            byte[] OPD2 = new byte[len > OPD2_L ? len : OPD2_L];
            CONVCOB.StringToGetBytes(OPD2, OPD2S);

            CVPZ_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B - 1, OPD2, 0, OPD2_L, OPD2_ESGN, OPINF_SNP1);
        }

        public static void CVPZ(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, Int32 OPD1_B, byte[] OPD2, int OPD2_OFS, Int32 OPD2_L, Int32 OPD2_N, Int32 OPD2_ESGN, Int32 OPINF_SNP1)
        {
            CVPZ_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B - 1, OPD2, OPD2_OFS, OPD2_L, OPD2_ESGN, OPINF_SNP1);
        }

        public static void CVPZ_V2(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, Int32 OPD1_B_1, byte[] OPD2, int OPD2_OFS, Int32 OPD2_L, Int32 OPD2_ESGN, Int32 OPINF_SNP1)
        {
            byte sign;                                     /* 符号の第１バイト */
            int POS1;                                      /* OPND1作業バイト位置 */
            int POS2;                                      /* OPND2作業バイト位置 */
            byte work;                                     /* 作業バイト */

            // POS1 starts at the last target byte, which holds the sign nibble. POS2 starts at the
            // last digit, one byte earlier when a trailing separate sign byte (ESGN 3) follows the
            // digits.
            POS1 = (OPD1_OFS + OPD1_L - 1);
            if (OPD2_ESGN == 3)
                POS2 = (OPD2_OFS + OPD2_L - 2);
            else
                POS2 = (OPD2_OFS + OPD2_L - 1);

            // The sign comes from the separate sign byte (2, 3) or from the zone nibble of the
            // first or last digit (4, 5). Any other ESGN gives 0, which SNP1 case 3 treats as
            // positive.
            switch (OPD2_ESGN)
            {
                case 2:                                    /*符号が先行分離の場合*/
                    sign = OPD2[OPD2_OFS];
                    break;
                case 3:                                    /*符号が後行分離の場合*/
                    sign = OPD2[OPD2_OFS + OPD2_L - 1];
                    break;
                case 4:                                    /*符号が先行上書きの場合*/
                    sign = (byte)(OPD2[OPD2_OFS] & 0xF0);
                    break;
                case 5:                                    /*符号が後行上書きの場合*/
                    sign = (byte)(OPD2[OPD2_OFS + OPD2_L - 1] & 0xF0);
                    break;
                default:
                    sign = 0;
                    break;
            }

            // An SNP1 other than 2, 3 or 4 leaves the low nibble of the last target byte as it
            // was.
            switch (OPINF_SNP1)                            /*OPD1の符号はNormalか*/
            {
                case 4:                                    /**Zゾーンなしなら*/
                    OPD1[POS1] = (byte)0x0c;
                    break;
                case 2:                                    /*無条件で正符号*/
                    OPD1[POS1] = (byte)0x0f;
                    break;
                case 3:
                    switch (sign)                       /*OPD2符号FIELD別符号設定*/
                    {
                        case (byte)'+':
                        // '@' and 'P' equal the zone nibbles 0x40 and 0x50 kept by the overpunch
                        // cases.
                        case (byte)'@':
                            OPD1[POS1] = (byte)0x0c;
                            break;
                        case (byte)'-':
                        case (byte)'P':
                            OPD1[POS1] = (byte)0x0d;
                            break;
                        default:
                            OPD1[POS1] = (byte)0x0c;
                            break;
                    }
                    break;
            }
            // The rightmost digit goes into the high nibble of the sign byte; masking with 0x0F
            // keeps the sign nibble just set.
            if (POS2 >= OPD2_OFS)
            {
                work = (byte)(((int)OPD2[POS2] & 0x0F) << 4);
                POS2--;
                OPD1[POS1] = (byte)((OPD1[POS1] & 0x0F) | work);
                OPD1_N--;
                POS1--;
            }

            // With a leading separate sign (ESGN 2), the first source byte is not a digit, so it
            // is excluded from the digit range.
            int o = OPD2_OFS;
            if (OPD2_ESGN == 2) o++;
            // Each pass fills one byte: the low nibble takes the right digit and the high nibble
            // the next one. The loop stops early when source digits or OPD1_N run out, and a lone
            // leftover digit leaves its high nibble 0. Example: zoned 123, no sign, 2-byte target,
            // SNP1 2 gives 0x12 0x3F.
            for (work = 0; OPD1_B_1 > 0; OPD1_B_1--)
            {
                if (POS2 >= o && OPD1_N != 0)
                {
                    work = (byte)((int)OPD2[POS2] & 0x0F);
                    POS2--;
                    OPD1_N--;
                    if (POS2 >= o && OPD1_N != 0)
                    {
                        work |= (byte)(((int)OPD2[POS2] & 0x0F) << 4);
                        OPD1_N--;
                        POS2--;
                    }
                    OPD1[POS1] = work;
                    work = 0;
                    POS1--;
                }
                else
                {
                    break;
                }

            }
            // Every byte left of the last one written, down to OPD1_OFS, becomes zero, so leading
            // digits the source lacks read as 0.
            while (POS1 >= OPD1_OFS)
            {
                OPD1[POS1] = 0;                           /* ゼロ埋め */
                POS1--;
            }
        }
    }
}
