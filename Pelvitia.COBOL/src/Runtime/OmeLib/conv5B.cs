/*
 * Copies integers from a layout with the most significant byte first into one with the least
 * significant byte first, padding the extra width. The I8 and U8 methods widen into an 8-byte
 * buffer and pass it to CONVCOB; the _IMM variants first fill a new buffer from a string through
 * CONVCOB.StringToGetBytes.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class Conv5B
    {
        public static void MuxCobolToCobol_BE_IMM(bool Sign_FG, string OPD1S, int OPD1_L, Byte[] OPD0, int OPD0_OFS, int OPD0_L)
        {
            int OPD1S_LEN, WS_OPD1_L;

            OPD1S_LEN = OPD1S.Length << 1;
            // The buffer holds at least OPD1_L bytes, so the later read of OPD1_L bytes from index
            // 0 stays in bounds.
            WS_OPD1_L = OPD1S_LEN > OPD1_L ? OPD1S_LEN : OPD1_L;
            Byte[] WS_OPD1 = new Byte[WS_OPD1_L];

            CONVCOB.StringToGetBytes(WS_OPD1, OPD1S);
            MuxCobolToCobol_BE(Sign_FG, WS_OPD1, 0, OPD1_L, OPD0, OPD0_OFS, OPD0_L);
        }

        public static void MuxCobolToCobol_BE(bool Sign_FG, Byte[] OPD1, int OPD1_OFS, int OPD1_L, Byte[] OPD0, int OPD0_OFS, int OPD0_L)
        {
            int OPD1_IDX, DEST_IDX, LEN, PAD_L, PAD;

            // A longer source copies only OPD0_L bytes, taken from its end, so its high-order
            // bytes are dropped; a 10-byte source into 8 keeps its last 8 bytes, and no padding
            // follows.
            if (OPD1_L <= OPD0_L)
            {
                LEN = OPD1_L;
                PAD_L = OPD0_L - OPD1_L;
            }
            else
            {
                LEN = OPD0_L;
                PAD_L = 0;
            }

            OPD1_IDX = OPD1_OFS + OPD1_L - 1;
            DEST_IDX = OPD0_OFS;

            while (LEN > 0)
            {
                OPD0[DEST_IDX++] = OPD1[OPD1_IDX];
                OPD1_IDX--;

                LEN--;
            }

            if (PAD_L > 0)
            {
                // The sign is taken from the source's first, most significant byte: signed
                // {0xFF,0xFE} (-2) into 4 bytes gives {0xFE,0xFF,0xFF,0xFF}, and unsigned pads
                // with 0x00.
                if (Sign_FG == false || OPD1[OPD1_OFS] < 0x80)
                {
                    PAD = 0x00;
                }
                else
                {
                    PAD = 0xff;
                }

                while (PAD_L > 0)
                {
                    OPD0[DEST_IDX++] = (Byte)PAD;
                    PAD_L--;
                }
            }
        }

        public static long MuxCobolToI8(Byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            long int64_ret;

            /*--------------------------------*/
            /* COBOL → I8                     */
            /*--------------------------------*/
            Byte[] OPD0 = new Byte[8];
            // Signed widening, so a negative source stays negative across all 8 bytes.
            MuxCobolToCobol_BE(true, OPD1, OPD1_OFS, OPD1_L, OPD0, 0, 8);
            int64_ret = CONVCOB.ConvCobolToI8(OPD0, 0, 8);

            return int64_ret;
        }

        public static long MuxCobolToI8_IMM(string OPD1S, int OPD1_L)
        {
            int OPD1S_LEN, WS_OPD1_L;

            OPD1S_LEN = OPD1S.Length << 1;
            WS_OPD1_L = OPD1S_LEN > OPD1_L ? OPD1S_LEN : OPD1_L;
            Byte[] WS_OPD1 = new Byte[WS_OPD1_L];

            CONVCOB.StringToGetBytes(WS_OPD1, OPD1S);
            return MuxCobolToI8(WS_OPD1, 0, OPD1_L);
        }

        public static ulong MuxCobolToU8_IMM(string OPD1S, int OPD1_L)
        {
            int OPD1S_LEN, WS_OPD1_L;

            OPD1S_LEN = OPD1S.Length << 1;
            WS_OPD1_L = OPD1S_LEN > OPD1_L ? OPD1S_LEN : OPD1_L;
            Byte[] WS_OPD1 = new Byte[WS_OPD1_L];

            CONVCOB.StringToGetBytes(WS_OPD1, OPD1S);
            return MuxCobolToU8(WS_OPD1, 0, OPD1_L);
        }

        public static ulong MuxCobolToU8(Byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            ulong int64_ret;

            /*--------------------------------*/
            /* COBOL → U8                     */
            /*--------------------------------*/
            Byte[] OPD0 = new Byte[8];
            // Unsigned, so padding is always 0x00.
            MuxCobolToCobol_BE(false, OPD1, OPD1_OFS, OPD1_L, OPD0, 0, 8);
            int64_ret = CONVCOB.ConvCobolToU8(OPD0, 0, 8);

            return int64_ret;
        }
    }
}
