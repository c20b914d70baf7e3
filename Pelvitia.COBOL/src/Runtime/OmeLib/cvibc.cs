/*
 * Packs bits back from a byte-per-bit form. The lowest bit of each of up to CONV_LEN source bytes
 * becomes one bit of OPD1, filled from the most significant bit of each destination byte. When
 * fewer bits are converted than OPD1_BL, the destination's whole bytes and the top bits of its
 * last byte are cleared first.
 */
using static System.Net.Mime.MediaTypeNames;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class cvibc
    {
        public static void CVIBC(byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            int OPD1_BL,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            int CONV_LEN)
        {
            int iloop = 0;
            int jloop = 0;
            int result_pos;
            int opd2_pos;
            int limit;

            int bit_no = 0;

            byte accum = 0;
            byte dword = 0;

            result_pos = OPD1_OFS;
            opd2_pos = OPD2_OFS;

            if (CONV_LEN < OPD1_BL)
            {
                /* Filler bits exist */
                int loop_1 = OPD1_BL >> 3;
                // loop_1 is the number of whole bytes in OPD1_BL bits and loop_2 the bits left
                // over; for example, 11 bits give one whole byte and three extra bits.
                int loop_2 = OPD1_BL & 7;

                if (loop_1 > 0)
                {
                    /* Clear the bytes in result buffer that will
					   not be filled in after conversion */
                    for (iloop = 0; iloop < loop_1; iloop++)
                    {
                        // XOR of a byte with itself is zero.
                        OPD1[result_pos + iloop] ^= OPD1[result_pos + iloop];
                    }
                }

                // Each mask clears the top loop_2 bits of the last byte and keeps the rest; 3
                // extra bits use 0x1F.
                switch (loop_2)
                {
                    case 0:
                        break;
                    case 1:
                        OPD1[result_pos + OPD1_L - 1] &= 0x7F;
                        break;
                    case 2:
                        OPD1[result_pos + OPD1_L - 1] &= 0x3F;
                        break;
                    case 3:
                        OPD1[result_pos + OPD1_L - 1] &= 0x1F;
                        break;
                    case 4:
                        OPD1[result_pos + OPD1_L - 1] &= 0x0F;
                        break;
                    case 5:
                        OPD1[result_pos + OPD1_L - 1] &= 0x07;
                        break;
                    case 6:
                        OPD1[result_pos + OPD1_L - 1] &= 0x03;
                        break;
                    case 7:
                        OPD1[result_pos + OPD1_L - 1] &= 0x01;
                        break;
                }
            }

            // The bit count is the smaller of OPD1_BL and CONV_LEN, so it exceeds neither the
            // destination's bit length nor the source count.
            if (OPD1_BL <= CONV_LEN)
            {
                limit = OPD1_BL;
            }
            else
            {
                limit = CONV_LEN;
            }

            result_pos = OPD1_OFS;

            for (jloop = 0; jloop < limit; jloop++)
            {
                // Shifting left by 7 and truncating to a byte keeps only the source's bit 0, moved
                // to bit 7; shifting right by bit_no then puts it in place. Example: sources 0x31
                // 0x30 0x31 give 0x80, 0x00 and 0x20, so 0xA0 is stored.
                dword = (byte)(OPD2[opd2_pos++] << 7);
                dword >>= bit_no;
                accum |= dword;
                bit_no++;

                // A byte is stored once eight bits are gathered or the last bit is reached, so a
                // final partial byte is written with its unused low bits zero.
                if ((bit_no == 8) | (jloop == limit - 1))
                { /* All 8 bits filled */
                    OPD1[result_pos++] = accum;

                    bit_no = 0;
                    accum = 0;
                }
            }
        }
    }
}
