/*
 * Provides table-driven byte translation helpers, where each operand is a byte array, a start
 * offset and a length. TRN0 and TRNVclr replace each byte in place with the table entry it
 * indexes, and TRNN reads the entry at a given index and adds 1. TRNA_A1, A2, B1 and B2 go the
 * other way: they subtract 1 from a value and search the 256-entry table for an index holding it,
 * giving 0x1A when none does. TRNX writes four bytes as eight hexadecimal digits. String operands
 * are converted to bytes by CONVCOB.StringToGetBytes into a buffer twice the string length, and
 * only the first byte is used.
 */
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class trn
    {
        /// <summary>
        /// Translates OPD1_L bytes of OPD1 in place, replacing each byte with OPD2[OPD2_OFS +
        /// byte]. The table therefore needs 256 entries from OPD2_OFS to cover any input byte.
        /// </summary>
        public static void TRN0(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L
        )
        {
            int loopCount = OPD1_L - 1;

            // This is a do-while, so at least one byte is translated even when OPD1_L is 0 or
            // less.
            do
            {
                OPD1[OPD1_OFS] = OPD2[OPD2_OFS + OPD1[OPD1_OFS]];
                OPD1_OFS++;
                loopCount--;
            } while (loopCount >= 0);
        }

        public static void TRNA_A1(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            string OPD3
        )
        {
            uint bCtr = 0x0000;

            byte[] bOPD3 = new byte[OPD3.Length * 2];
            CONVCOB.StringToGetBytes(bOPD3, OPD3);

            // The target value is the first byte minus 1, the reverse of the +1 applied by the
            // TRNN methods. Byte arithmetic turns 0 into 0xFF.
            byte srch1 = bOPD3[0];
            srch1--;
            // Scans indexes 0 through 255 and keeps the first match. The counter is a uint so it
            // can reach 256, which marks a failed search.
            do
            {
                byte opd2temp = OPD2[OPD2_OFS + bCtr];
                if (srch1 == opd2temp)
                {
                    break;
                }
                bCtr++;
            } while (bCtr <= 0x00ff);

            if (bCtr <= 0x00ff)
            {
                OPD1[OPD1_OFS] = (byte)bCtr;
            }
            else
            {
                // No table entry matched, so 0x1A is stored.
                OPD1[OPD1_OFS] = (byte)0x1A;
            }
        }

        /// <summary>
        /// Works the same as TRNA_A1, but the value is read from a byte array instead of a string.
        /// </summary>
        public static void TRNA_A2(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            byte[] OPD3,
            int OPD3_OFS,
            int OPD3_L
        )
        {
            uint bCtr = 0x0000;

            byte srch1 = (byte)(OPD3[OPD3_OFS] - 1);

            do
            {
                byte opd2temp = OPD2[OPD2_OFS + bCtr];
                if (srch1 == opd2temp)
                {
                    break;
                }

                bCtr++;
            } while (bCtr <= 0x00ff);

            if (bCtr <= 0x00ff)
            {
                OPD1[OPD1_OFS] = (byte)bCtr;
            }
            else
            {
                OPD1[OPD1_OFS] = (byte)0x1A;
            }
        }

        public static void TRNA_A3(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            string OPD3
        )
        {
            byte[] bOPD3 = new byte[OPD3.Length * 2];
            CONVCOB.StringToGetBytes(bOPD3, OPD3);

            // There is no table here, so the result is just the first byte minus 1.
            OPD1[OPD1_OFS] = (byte)(bOPD3[0] - 1);
        }

        public static void TRNA_A4(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD3,
            int OPD3_OFS,
            int OPD3_L
        )
        {
            OPD1[OPD1_OFS] = (byte)(OPD3[OPD3_OFS] - 1);
        }

        /// <summary>
        /// Works like TRNA_A1, but first tries the candidate indexes listed in the leading bytes of
        /// OPD4. Only on a miss does it scan the whole table from index 0.
        /// </summary>
        public static void TRNA_B1(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            string OPD3,
            string OPD4,
            uint OPD5
        )
        {
            int srchcnt = 0x00;

            byte[] bOPD3 = new byte[OPD3.Length * 2];
            CONVCOB.StringToGetBytes(bOPD3, OPD3);

            byte srch1 = (byte)(bOPD3[0] - 1);

            byte[] bOPD4 = new byte[OPD4.Length * 2];
            CONVCOB.StringToGetBytes(bOPD4, OPD4);

            uint bCtr = 0x0000;
            while (true)
            {
                // Only the low byte of OPD5 counts as the number of candidates. The comparison
                // promotes uint and int to long, so a low byte of 0 gives -1 and skips the
                // candidate pass.
                if (bCtr > (byte)OPD5 - 1)
                {
                    bCtr = 0x0000;
                    break;
                }

                byte work1 = bOPD4[bCtr];
                byte opd2temp = OPD2[OPD2_OFS + work1];

                if (srch1 == opd2temp)
                {
                    // The result is the candidate index itself, not its place in the list.
                    bCtr = work1;
                    srchcnt = 1;
                    break;
                }
                bCtr++;
            } // while end...

            // bCtr was reset to 0 when the candidates ran out, so this scan covers the whole table
            // and falls back to 0x1A.
            if (srchcnt == 0x00)
            {
                while (true)
                {
                    if (bCtr > 0x00ff)
                    {
                        bCtr = 0x001A;
                        break;
                    }

                    if (srch1 == OPD2[OPD2_OFS + bCtr])
                    {
                        break;
                    }
                    bCtr++;
                } // while end...
            }

            OPD1[OPD1_OFS] = (byte)bCtr;
        } // TRNA_B1()

        /// <summary>
        /// Works the same as TRNA_B1, except that the target value comes from the byte at OPD3_OFS.
        /// </summary>
        public static void TRNA_B2(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            byte[] OPD3,
            int OPD3_OFS,
            int OPD3_L,
            string OPD4,
            uint OPD5
        )
        {
            int srchcnt = 0x00;

            byte srch1 = OPD3[OPD3_OFS];
            srch1--;

            byte[] bOPD4 = new byte[OPD4.Length * 2];
            CONVCOB.StringToGetBytes(bOPD4, OPD4);

            uint bCtr = 0x0000;
            while (true)
            {
                if (bCtr > (byte)OPD5 - 1)
                {
                    bCtr = 0x0000;
                    break;
                }

                byte work1 = bOPD4[bCtr];
                byte opd2temp = OPD2[OPD2_OFS + work1];

                if (srch1 == opd2temp)
                {
                    bCtr = work1;
                    srchcnt = 1;
                    break;
                }
                bCtr++;
            }

            if (srchcnt == 0x00)
            {
                while (true)
                {
                    if (bCtr > 0x00ff)
                    {
                        bCtr = 0x001A;
                        break;
                    }

                    byte opd2temp = OPD2[OPD2_OFS + bCtr];
                    if (srch1 == opd2temp)
                    {
                        break;
                    }
                    bCtr++;
                } // while end...
            }

            OPD1[OPD1_OFS] = (byte)bCtr;
        } // TRNA_B2()

        /// <summary>
        /// Writes the four bytes at OPD2_OFS as eight uppercase ASCII hexadecimal digits, high
        /// nibble first, so 0x3F becomes '3','F'. The length arguments are not consulted.
        /// </summary>
        public static void TRNX(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L
        )
        {
            int bCtr = 0;
            int OPD1filler = 0;
            int bWork1 = 0;
            int bWork2 = 0;

            for (bCtr = 0; bCtr < 4; bCtr++)
            {
                bWork1 = OPD2[OPD2_OFS + bCtr] >> 4;
                if (bWork1 >= 0x00 && bWork1 <= 0x09)
                {
                    bWork2 = bWork1 + 0x30;
                }
                else
                {
                    // Nibbles 10 through 15 map to 0x41 through 0x46, which are 'A' to 'F'.
                    bWork2 = bWork1 + 0x41 - 10;
                }

                OPD1[OPD1_OFS + OPD1filler] = (byte)bWork2;
                OPD1filler++;

                bWork1 = OPD2[OPD2_OFS + bCtr] & 0x0f;
                if (bWork1 >= 0x00 && bWork1 <= 0x09)
                {
                    bWork2 = bWork1 + 0x30;
                }
                else
                {
                    bWork2 = bWork1 + 0x41 - 10;
                }

                OPD1[OPD1_OFS + OPD1filler] = (byte)bWork2;
                OPD1filler++;
            }
        }

        public static uint TRNN_A1(
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            uint OPD3
        )
        {
            // Indexes the table with the low byte of OPD3 and returns the entry plus 1 as a uint,
            // so results run from 1 to 256.
            return (uint)(OPD2[OPD2_OFS + (byte)OPD3] + 1);
        }

        public static uint TRNN_A2(
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            byte[] OPD3,
            int OPD3_OFS,
            int OPD3_L
        )
        {
            // The sum is cast to byte, so results stay within 0 to 255 and an entry of 0xFF gives
            // 0.
            return (byte)(OPD2[OPD2_OFS + OPD3[OPD3_OFS]] + 1);
        }

        public static void TRNN_B1(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            uint OPD3
        )
        {
            // Stores the entry plus 1 in the first byte of OPD1 and zeroes the other OPD1_L - 1
            // bytes.
            OPD1[OPD1_OFS] = (byte)(OPD2[OPD2_OFS + (byte)OPD3] + 1);

            int opd1Ofs1 = OPD1_OFS + 1;
            int opd1Ofs2 = OPD1_OFS + OPD1_L;

            int idx = opd1Ofs1;
            while (idx < opd1Ofs2)
            {
                OPD1[idx] = 0;
                idx++;
            }
        }

        public static void TRNN_B2(
            byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            byte[] OPD3,
            int OPD3_OFS,
            int OPD3_L
        )
        {
            // Works the same as TRNN_B1, with the index taken from the byte at OPD3_OFS.
            OPD1[OPD1_OFS] = (byte)(OPD2[OPD2_OFS + OPD3[OPD3_OFS]] + 1);

            int opd1Ofs1 = OPD1_OFS + 1;
            int opd1Ofs2 = OPD1_OFS + OPD1_L;

            int idx = opd1Ofs1;
            while (idx < opd1Ofs2)
            {
                OPD1[idx] = 0;
                idx++;
            }
        }

        /// <summary>
        /// Translates in place like TRN0, with the count taken from OPD3. The loop tests before
        /// each step, so a count of 0 changes nothing.
        /// </summary>
        public static void TRNVclr(
            byte[] OPD1,
            int OPD1_OFS,
            ulong OPD3,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L
        )
        {
            int loopCnt = (int)OPD3 - 1;
            int idx = 0;
            while (idx <= loopCnt)
            {
                OPD1[OPD1_OFS] = OPD2[OPD2_OFS + OPD1[OPD1_OFS]];
                OPD1_OFS++;
                idx++;
            }
        }
    }
}
