/*
 * Divides a signed packed-decimal dividend by a signed packed-decimal divisor. It stores a packed
 * quotient and, when a remainder block is given, a packed remainder. The dividend is a 32-byte
 * field and the divisor a 16-byte field, each with its sign in the low nibble of its last byte.
 * Both are unpacked into base-10000 int words, divided word by word with a trial divisor plus a
 * final correction, and packed back from the rightmost byte. A zero divisor either throws or, when
 * a flag bit is set, yields zero results.
 */
namespace Pelvitia.COBOL.Runtime.Nucleus
{
    using System;

    using Pelvitia.COBOL.Runtime.ProgramControl;

    public sealed class Divide
    {
        /// <summary>
        /// These sign nibbles are what the results get. On input, 11 (ZCMINUS - 2) also counts as
        /// negative.
        /// </summary>
        private const byte ZCPLUS = 12;
        private const byte ZCMINUS = 13;
        private const byte ZCMASK = 15;
        /// <summary>
        /// Each work word holds four decimal digits, so carries and borrows move in units of 10000.
        /// </summary>
        private const int ZCBASE = 10000;

        // 全処理スタック領域サイズ(バイト)
        private const int ZCN1DATS = 32;
        private const int ZCN2DATS = 16;
        private const int ZCQUDATS = 32;
        private const int ZCRMDATS = 16;

        // 制御単位ワード(４バイト)サイズ
        private const int ZCN1WRKS = 15;
        /// <summary>
        /// Eight 4-digit words hold the divisor's 31 digits.
        /// </summary>
        private const int ZCN2WRKS = ZCN2DATS / 2;
        private const int ZCQUWRKS = 15;
        private const int ZCRMWRKS = ZCRMDATS / 2;

        private const byte ZCFLAG = 0x80;

        private Divide()
        {
        }

        /// <summary>
        /// Returns 0 after a normal division. It returns 16 when a zero divisor is accepted because
        /// bit 0x80 of zazrochk's first byte is set. A null zarmindr block skips the remainder
        /// output.
        /// </summary>
        public static int JMP3DIDD(ILI zaili, COBOLData zan1, COBOLData zan2, COBOLData zaquotnt, COBOLData zarmindr, uint zazrochk)
        {
            byte[] OP1BLK = zan1.Block;
            int OP1OFS = zan1.Offset;
            byte[] OP2BLK = zan2.Block;
            int OP2OFS = zan2.Offset;
            byte[] OUTBLK = zaquotnt.Block;
            int OUTOFS = zaquotnt.Offset;
            byte[] REMBLK = zarmindr.Block;
            int REMOFS = zarmindr.Offset;

            byte[] bytarr = BitConverter.GetBytes(zazrochk);

            int[] WN1 = new int[ZCN1WRKS];
            int[] WN2 = new int[ZCN2WRKS];
            int[] WQU = new int[ZCQUWRKS];

            int KETA2;

            int i;
            int j;

            byte[] POINT;
            byte[] POINT3;
            byte[] POINT4;

            int rp;
            int qp;

            byte cpl3;
            byte cpl4;

            int WTMP;
            int WDIV;
            int[] WPL;

            // 除数(CST)
            POINT = OP2BLK;
            rp = OP2OFS;
            i = 0;
            KETA2 = 0;
            // Leading zero bytes of the divisor are skipped. The scan stops at byte 15 at the
            // latest, which holds the last digit and the sign.
            for ( /*nop*/; POINT[rp + i] == 0 && i < 15; i++)
            {
            }
            // Words are aligned so that the last one ends at the high nibble of byte 15. From an
            // even byte, the first word takes three digits: the high and low nibbles of byte i and
            // the high nibble of byte i+1. From an odd byte, the lone high nibble becomes a
            // one-digit word only if it is non-zero. KETA2 counts the significant words.
            switch (i % 2)
            {
                case 0:
                    WN2[KETA2] = POINT[rp + i] >> 4;
                    WN2[KETA2] = WN2[KETA2] * 10 + (POINT[rp + i] & 0x0F);
                    i++;
                    WN2[KETA2] = WN2[KETA2] * 10 + (POINT[rp + i] >> 4);
                    KETA2++;
                    break;

                case 1:
                    if ((POINT[rp + i] & 0xF0) != 0)
                    {
                        WN2[KETA2] = POINT[rp + i] >> 4;
                        KETA2++;
                    }
                    break;
            }

            // Each word takes the low nibble of byte i, both nibbles of byte i+1 and the high
            // nibble of byte i+2, and i moves by two. Example: bytes 0x01, 0x23, 0x4C at offsets
            // 13-15 give the word 1234.
            for ( /*nop*/; i < 15; /*nop*/)
            {
                WN2[KETA2] = POINT[rp + i] & 0x0F;
                i++;
                WN2[KETA2] = WN2[KETA2] * 10 + (POINT[rp + i] >> 4);
                WN2[KETA2] = WN2[KETA2] * 10 + (POINT[rp + i] & 0x0F);
                i++;
                WN2[KETA2] = WN2[KETA2] * 10 + (POINT[rp + i] >> 4);
                KETA2++;
            }

            // 商(QUOTNT) Check
            if (KETA2 == 0)
            {
                // flag=1
                if ((bytarr[0] & ZCFLAG) != 0)
                {
                    // Zero divisor with the flag set: quotient bytes 0-30 are cleared and byte 31
                    // gets the positive sign 12. The remainder block, if present, gets the same
                    // across its 16 bytes.
                    POINT = OUTBLK;
                    rp = OUTOFS;
                    for (i = 0; i <= 32 - 2; i++)
                    {
                        POINT[rp + i] = 0x00;
                    }

                    POINT[rp + ZCQUDATS - 1] = ZCPLUS;

                    if (REMBLK != null)
                    {
                        POINT = REMBLK;
                        rp = REMOFS;
                        for (i = 0; i <= 16 - 2; i++)
                        {
                            POINT[rp + i] = 0x00;
                        }

                        POINT[rp + 16 - 1] = ZCPLUS;
                    }

                    return (16);	// DECIMAL VALUE
                }
                else
                {
                    // Without the flag, nothing has been written to either output when the
                    // exception is raised.
                    throw new DivideByZeroException();
                }
            }

            // 被除数(NUM)
            POINT = OP1BLK;
            rp = OP1OFS;
            // Byte 0 of the dividend is skipped. The 15 words take 60 digits, from the low nibble
            // of byte 1 to the high nibble of byte 31, which leaves byte 31's low nibble as the
            // sign.
            rp++;
            for (i = 0; i <= 15 - 1; i++)
            {
                WN1[i] = POINT[rp] & 0x0F;
                rp++;
                WN1[i] = WN1[i] * 10 + (POINT[rp] >> 4);
                WN1[i] = WN1[i] * 10 + (POINT[rp] & 0x0F);
                rp++;
                WN1[i] = WN1[i] * 10 + (POINT[rp] >> 4);
            }

            // 符号操作
            if ((OP1BLK[OP1OFS + ZCN1DATS - 1] & 0x0F) == (ZCMINUS - 2) || (OP1BLK[OP1OFS + ZCN1DATS - 1] & 0x0F) == ZCMINUS)
            {
                // The quotient sign cpl3 is negative only when the signs differ, and the remainder
                // sign cpl4 follows the dividend. Example: -7 / 2 gives 13 and 13; 7 / -2 gives 13
                // and 12.
                if ((OP2BLK[OP2OFS + ZCN2DATS - 1] & 0x0F) == (ZCMINUS - 2) || (OP2BLK[OP2OFS + ZCN2DATS - 1] & 0x0F) == ZCMINUS)
                {
                    cpl3 = ZCPLUS;
                    cpl4 = ZCMINUS;
                }
                else
                {
                    cpl3 = ZCMINUS;
                    cpl4 = ZCMINUS;
                }
            }
            else
            {
                if ((OP2BLK[OP2OFS + ZCN2DATS - 1] & 0x0F) == (ZCMINUS - 2) || (OP2BLK[OP2OFS + ZCN2DATS - 1] & 0x0F) == ZCMINUS)
                {
                    cpl3 = ZCMINUS;
                    cpl4 = ZCPLUS;
                }
                else
                {
                    cpl3 = ZCPLUS;
                    cpl4 = ZCPLUS;
                }
            }

            // 被除数が１ケタ, 除数が１ケタ以上の際の処理
            if (KETA2 == 1)
            {
                // One-word divisor: short division, with each word's remainder carried times 10000
                // into the next word. Example: trailing words 1, 0 divided by 3: 1/3 is 0 with
                // 10000 carried on, then 10000/3 is 3333, leaving 1 in WN1[14].
                for (i = 0; i <= 15 - 2; i++)
                {
                    WQU[i] = WN1[i] / WN2[0];
                    WN1[i + 1] += WN1[i] % WN2[0] * ZCBASE;
                    WN1[i] = 0;
                }

                WQU[14] = WN1[14] / WN2[0];
                WN1[14] = WN1[14] % WN2[0];
            }
            else
            {
                WPL = new int[ZCN2WRKS];
                {
                    // The trial divisor is the top word plus one, so each partial quotient WDIV
                    // can come out too small but never too large.
                    int WDVSR = WN2[0] + 1;
                    WPL[0] = 0x00;
                    for (j = 1; j <= KETA2 - 2; j++)
                    {
                        // WPL holds the base-10000 complement of the divisor's lower words, so
                        // that (WN2[0]+1)·10000^(k-1) minus the divisor equals the number
                        // WPL[1..k-1]. Example: divisor words 2, 3 give WPL[1] = 9997, and 30000 -
                        // 20003 = 9997.
                        WPL[j] = ZCBASE - (WN2[j] + 1);
                    }

                    WPL[KETA2 - 1] = ZCBASE - WN2[KETA2 - 1];
                    for (i = 0; i <= 15 - 1; i++)
                    {
                        WQU[i] = 0;
                    }

                    for (i = 0; i <= 15 - KETA2 - 1; i++)
                    {
                        while (WN1[i] >= WDVSR)
                        {
                            // Reducing WN1[i] modulo WDVSR subtracts WDIV times the trial divisor,
                            // and adding WDIV·WPL back into the following words makes the net
                            // change minus WDIV times the real divisor. The carry out of j = 1
                            // lands in WN1[i], which can reach WDVSR again, so the while loop
                            // repeats.
                            WDIV = WN1[i] / WDVSR;
                            WQU[i + KETA2 - 1] = WQU[i + KETA2 - 1] + WDIV;
                            WN1[i] = WN1[i] % WDVSR;
                            for (j = KETA2 - 1; j >= 1; j--)
                            {
                                WN1[i + j] += WPL[j] * WDIV;
                                WN1[i + j - 1] += WN1[i + j] / ZCBASE;
                                WN1[i + j] = WN1[i + j] % ZCBASE;
                            }
                        }

                        // What is left in the top word is folded into the next word before the
                        // division moves one word to the right.
                        WN1[i + 1] += WN1[i] * ZCBASE;
                        WN1[i] = 0;
                    }

                    // The same reduction is done for the last position, whose quotient word is
                    // WQU[14].
                    while (WN1[15 - KETA2] >= WDVSR)
                    {
                        WDIV = WN1[15 - KETA2] / WDVSR;
                        WQU[14] = WQU[14] + WDIV;
                        WN1[15 - KETA2] = WN1[15 - KETA2] % WDVSR;
                        for (j = KETA2 - 1; j >= 1; j--)
                        {
                            WN1[15 - KETA2 + j] = WN1[15 - KETA2 + j] + WPL[j] * WDIV;
                            WN1[15 - KETA2 + j - 1] = WN1[15 - KETA2 + j - 1] + WN1[15 - KETA2 + j] / ZCBASE;
                            WN1[15 - KETA2 + j] = WN1[15 - KETA2 + j] % ZCBASE;
                        }
                    }

                    // Because the trial divisor overestimates, the remainder can still be at least
                    // the divisor. A comparison word by word from the top decides whether one more
                    // subtraction is due.
                    for (j = 0; WN1[15 - KETA2 + j] == WN2[j] && j < KETA2 - 1; j++)
                    {
                    }

                    if (WN1[15 - KETA2 + j] >= WN2[j]) // 見つかった補正
                    {
                        WQU[14] = WQU[14] + 1;
                        for (i = KETA2 - 1; i >= 1; i--)
                        {
                            WN1[15 - KETA2 + i] = WN1[15 - KETA2 + i] - WN2[i];
                            if (WN1[15 - KETA2 + i] < 0)
                            {
                                WN1[15 - KETA2 + i] = WN1[15 - KETA2 + i] + ZCBASE;
                                WN1[15 - KETA2 + i - 1] = WN1[15 - KETA2 + i - 1] - 1;
                            }
                        }

                        WN1[15 - KETA2] = WN1[15 - KETA2] - WN2[0];
                    }
                }
            }

            // メモリへのロード処理
            POINT3 = OUTBLK;
            // Quotient words can exceed 9999 from the accumulated partial quotients. Each word's
            // four low digits are written and WTMP/10 is carried into the next word up. The
            // fifteen words fill the bytes right to left, two bytes per word, with the sign in the
            // low nibble of byte 31.
            rp = OUTOFS + ZCQUDATS - 1;
            POINT3[rp] = cpl3;
            WTMP = WQU[14];
            for (i = 14; i >= 1; i--)
            {
                POINT3[rp] += (byte)(WTMP % 10 * 0x10);
                WTMP = WTMP / 10;
                rp = rp - 1;
                POINT3[rp] = (byte)(WTMP % 10);
                WTMP = WTMP / 10;
                POINT3[rp] += (byte)(WTMP % 10 * 0x10);
                WTMP = WTMP / 10;
                rp = rp - 1;
                POINT3[rp] = (byte)(WTMP % 10);
                WTMP = WQU[i - 1] + WTMP / 10;
            }

            POINT3[rp] += (byte)(WTMP % 10 * 0x10);
            WTMP = WTMP / 10;
            rp = rp - 1;
            POINT3[rp] = (byte)(WTMP % 10);
            WTMP = WTMP / 10;
            POINT3[rp] += (byte)(WTMP % 10 * 0x10);
            WTMP = WTMP / 10;
            rp = rp - 1;
            POINT3[rp] = (byte)(WTMP % 10);
            rp = rp - 1;
            // Byte 0 of the quotient is zero, matching the dividend's layout.
            POINT3[rp] = 0x00;

            if (REMBLK != null)
            {
                POINT4 = REMBLK;
                // The remainder sits in WN1[7..14], because the lower words have been zeroed. It
                // fills the 16 bytes right to left, and WN1[7] contributes only three digits, to
                // bytes 0-1.
                qp = REMOFS + ZCRMDATS - 1;
                POINT4[qp] = cpl4;
                for (i = 7; i >= 1; i--)
                {
                    WTMP = WN1[7 + i];
                    POINT4[qp] += (byte)(WTMP % 10 * 16);
                    WTMP = WTMP / 10;
                    qp = qp - 1;
                    POINT4[qp] = (byte)(WTMP % 10);
                    WTMP = WTMP / 10;
                    POINT4[qp] += (byte)(WTMP % 10 * 16);
                    qp = qp - 1;
                    POINT4[qp] = (byte)(WTMP / 10);
                }

                WTMP = WN1[7];
                POINT4[qp] += (byte)(WTMP % 10 * 0x10);
                WTMP = WTMP / 10;
                qp = qp - 1;
                POINT4[qp] = (byte)(WTMP % 10);
                WTMP = WTMP / 10;
                POINT4[qp] += (byte)(WTMP % 10 * 0x10);
            }
            return 0;
        }
    }
}
