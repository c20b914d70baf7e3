/*
 * Scatters bytes into a target area by using each byte of an index list as an offset from
 * OPD1_OFS. SETTRT does the work, and the three imm variants first turn their string operands into
 * byte buffers with CONVCOB.StringToGetBytes and pass them at offset 0. SETTRTcopyopd4 separately
 * copies a run of bytes from one area into another.
 */
using System;
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class settrt
    {
        static unsafe public void SETTRTcopyopd4(
        byte[] OPD1, int OPD1_OFS, int OPD1_L,
        byte[] OPD4, int OPD4_OFS, int OPD4_L
        )
        {
            // The copy runs from the last byte down to the first. The do-while body runs before
            // any test, so OPD1_L must be at least 1.
            int cnt = OPD1_L - 1;

            do
            {
                OPD1[OPD1_OFS + cnt] = OPD4[OPD4_OFS + cnt];
                cnt--;
            } while (cnt >= 0);
        }

        static unsafe public void SETTRTimmopd2(
        byte[] OPD1, int OPD1_OFS, int OPD1_L,
        string OPD2, int OPD2_L,
        byte[] OPD3, int OPD3_OFS, int OPD3_L,      /* Fill character set 1 byte*/
        UInt64 OPD5,                        /* Dimension 1*/
        UInt64 OPD6)                        /* Size 1*/
        {
            // Two bytes are reserved per character for the conversion; SETTRT then reads OPD5
            // index bytes from this buffer, starting at 0.
            byte[] newbyte = new byte[OPD2.Length * 2];

            CONVCOB.StringToGetBytes(newbyte, OPD2);

            SETTRT(OPD1, OPD1_OFS, OPD1_L, newbyte, 0, OPD2_L, OPD3, OPD3_OFS, OPD3_L, OPD5, OPD6);
        }
        static unsafe public void SETTRTimmopd3(
        byte[] OPD1, int OPD1_OFS, int OPD1_L,
        byte[] OPD2, int OPD2_OFS, int OPD2_L,
        string OPD3, int OPD3_L,
        UInt64 OPD5,                        /* Dimension 1*/
        UInt64 OPD6)                        /* Size 1*/
        {

            byte[] newbyte = new byte[OPD3.Length * 2];

            CONVCOB.StringToGetBytes(newbyte, OPD3);

            SETTRT(OPD1, OPD1_OFS, OPD1_L, OPD2, OPD2_OFS, OPD2_L, newbyte, 0, OPD3_L, OPD5, OPD6);
        }
        static unsafe public void SETTRTimmopd23(
        byte[] OPD1, int OPD1_OFS, int OPD1_L,
        string OPD2, int OPD2_L,
        string OPD3, int OPD3_L,
        UInt64 OPD5,                        /* Dimension 1*/
        UInt64 OPD6)                        /* Size 1*/
        {
            byte[] newbyteSRC = new byte[OPD2.Length*2];
            byte[] newbyteDST = new byte[OPD3.Length * 2];

            CONVCOB.StringToGetBytes(newbyteSRC, OPD2);
            CONVCOB.StringToGetBytes(newbyteDST, OPD3);

            SETTRT(OPD1, OPD1_OFS, OPD1_L, newbyteSRC, 0, OPD2_L, newbyteDST, 0, OPD3_L, OPD5, OPD6);
        }

        static unsafe public void SETTRT(
        byte[] OPD1, int OPD1_OFS, int OPD1_L,
        byte[] OPD2, int OPD2_OFS, int OPD2_L,
        byte[] OPD3, int OPD3_OFS, int OPD3_L,      /* Fill character set 1 byte*/
        UInt64 OPD5,                        /* Dimension 1*/
        UInt64 OPD6)                        /* Size 1*/
        {
            uint iosrc, iodst;
            uint iomtp;
            // When OPD6 is 1, every indexed position gets the same byte OPD3[OPD3_OFS]; for
            // example, indexes {3,7} with fill X set OPD1[OPD1_OFS+3] and OPD1[OPD1_OFS+7] to X.
            if (OPD6 == 1)
            {
                for (iosrc = (uint)OPD2_OFS; iosrc < (uint)OPD2_OFS + (uint)OPD5; iosrc++)
                    OPD1[OPD1_OFS + OPD2[(int)iosrc]] = OPD3[OPD3_OFS];
            }
            else
            {
                // Otherwise the n-th index byte receives the n-th byte of OPD3, so indexes {3,7}
                // with OPD3 {A,B} store A at offset 3 and B at offset 7; a repeated index keeps
                // the later byte.
                iodst = (uint)OPD3_OFS;
                iomtp = (uint)OPD2_OFS + (uint)OPD5;

                for (iosrc = (uint)OPD2_OFS; iosrc < iomtp; iosrc++)
                {
                    OPD1[OPD1_OFS + OPD2[(int)iosrc]] = OPD3[(int)iodst];
                    iodst++;
                }
            }

            return;
        }
    }
}
