/*
 * Expands bits into one character byte per bit: 0x30 for a clear bit and 0x31 for a set bit.
 * CVCIB0 handles a single bit chosen by its position in a byte. CVCIB1 handles a run of bits read
 * from the most significant bit of each byte onward.
 */
using static System.Net.Mime.MediaTypeNames;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class cvcib
    {
        public static void CVCIB0(byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L,
            int OPD2BOF)
        {
            int i;
            byte dword = 0;

            // Bit positions count from the most significant bit, so position 0 shifts by 7.
            // Example: byte 0xA0 with OPD2BOF=2 shifts right by 5 to give 5, and its low bit 1
            // yields 0x31.
            i = 7 - OPD2BOF;

            dword = (byte)(OPD2[OPD2_OFS] >> i);
            dword &= 1;

            OPD1[OPD1_OFS] = (byte)(0x30 | dword);
        }

        public static void CVCIB1(byte[] OPD1,
            int OPD1_OFS,
            int OPD1_L,
            byte[] OPD2,
            int OPD2_OFS,
            int OPD2_L)
        {
            int iloop = 0;
            int msb = 7;
            byte mask = 0;
            byte dword = 0;

            int result_pos = OPD1_OFS;
            int opd2_pos = OPD2_OFS;

            // The do-while writes one output byte before testing the count, so an OPD1_L of 0
            // still writes a byte. Example: byte 0xA0 with OPD1_L=3 yields 0x31 0x30 0x31.
            do
            {

                if (msb == 0)
                {
                    mask = 0x01;
                }
                else
                {
                    // 0x2 shifted by msb-1 equals 1 shifted by msb; bit 0 needs its own branch
                    // because msb-1 would be negative.
                    mask = (byte)(0x2 << (msb - 1));
                }

                dword = (byte)(OPD2[opd2_pos] & mask);
                dword >>= msb;
                OPD1[result_pos++] = (byte)(0x30 | dword);

                if (msb != 0)
                {
                    msb--;
                }
                else
                {
                    msb = 7;
                    opd2_pos++;
                }
                iloop++;
            } while (iloop < OPD1_L);
        }
    }
}
