/******************************************************************************
 * mvp.cs - COBOL MOVE Statement Implementation
 *
 * Responsibility: To move a fixed point item, displaced or not,
 *                 to another fixed point item.
 *                 Both items may be displaced or not displaced.
 ******************************************************************************/

using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class mvp
    {
        #region MVP

        /// <summary>
        /// Rebuilds the sending item as an OPD2_L-byte array from the four ulongs, read as one
        /// 32-byte run in which imm3 supplies the last eight bytes, and then hands it to MVP.
        /// </summary>
        public static void MVP_Imm(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
                     ulong imm0, ulong imm1, ulong imm2, ulong imm3,
                     int OPD2_L, int OPD2_N, int OPD2_B,
                     int OPINF_SNP1)
        {
            //Convert from an unsigned long to a byte array
            byte[] OPD2 = new byte[OPD2_L];
            // immpt is the first ulong that holds any of the item's bytes: OPD2_L=10 needs
            // (10+7)>>3=2 ulongs, so immpt=4-2=2 and only imm2 and imm3 are used.
            int immpt = 4 - ((OPD2_L + 7) >> 3);
            // size is how many bytes come from that first, partly used ulong; with OPD2_L=10 it is
            // 2, so imm2 is written at offset 0 with length 2 and imm3 at offset 2 with length 8.
            int size = OPD2_L & 7;

            if (size > 0)
            {
                switch (immpt)
                {
                    case 0:
                        CONVCOB.ConvU8ToCobol_BE2(imm0, OPD2, 0, size);
                        immpt++;
                        break;
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD2, 0, size);
                        immpt++;
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, 0, size);
                        immpt++;
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, 0, size);
                        immpt++;
                        break;
                }

                // immpt was advanced by the first switch, so this switch starts at the next ulong
                // and writes whole 8-byte chunks after the first size bytes.
                switch (immpt)
                {
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD2, size, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, size + 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, size + 16, 8);
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, size, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, size + 8, 8);
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, size, 8);
                        break;
                    default: break;
                }
            }
            else
            {
                // Here OPD2_L is a multiple of 8, so each used ulong gives a full 8 bytes; a
                // length over 32 makes immpt negative, matches no case and leaves OPD2 all zero.
                switch (immpt)
                {
                    case 0:
                        CONVCOB.ConvU8ToCobol_BE2(imm0, OPD2, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD2, 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, 16, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, 24, 8);
                        break;
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD2, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, 16, 8);
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, 8, 8);
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, 0, 8);
                        break;
                }
            }

            // The built array starts at offset 0, so MVP aligns it only by OPD2_L and OPD2_B.
            MVP(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
                OPD2, 0, OPD2_L, OPD2_N, OPD2_B,
                OPINF_SNP1);
        }
        
        /// <summary>
        /// Copies the last min(OPD1_B, OPD2_B) bytes of OPD2 onto the last bytes of OPD1, zeroes
        /// every OPD1 byte in front of them, then rewrites the final byte's low nibble according to
        /// OPINF_SNP1.
        /// </summary>
        public static void MVP(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
                    byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
                    int OPINF_SNP1)
        {   
            int IN1_NBYTE;
            int w, IN1;
            int IN2; 
            byte D4;
            bool P1_ODD;
            int t;
            IN1_NBYTE = OPD1_B > OPD2_B ? OPD1_B - OPD2_B : 0;
            // X is the count of trailing bytes the two items share; IN1 and IN2 point at the first
            // of those bytes, so both copies end at the last byte of their item.
            int X = OPD1_B < OPD2_B ? OPD1_B : OPD2_B;
            IN1 = OPD1_OFS + OPD1_L - X;
            IN2 = OPD2_OFS + OPD2_L - X;
            // P1_ODD marks a receiver whose digit count is even and no larger than the sender's;
            // its first copied byte then keeps only its low nibble.
            if ((OPD1_N <= OPD2_N) && ((OPD1_N & 1) == 0))
                P1_ODD = true;
            else
                P1_ODD = false;

            //clear leading bytes that receive no data
            w = IN1_NBYTE + OPD1_L - OPD1_B;
            int offset = OPD1_OFS;
            // w always equals OPD1_L - X: for OPD1_L=5, OPD1_B=5, OPD2_B=3, IN1_NBYTE=2 and
            // w=2+5-5=2, exactly the two bytes before IN1.
            for (int i = 0; i < w; i++)
            {
                OPD1[offset++] = 0x00;
            }

            // move data with 0 padding
            long D4r = 0;
            // When X is 1 only the final byte is moved, so the P1_ODD masking is not applied.
            if (X > 1)
            {
                D4 = OPD2[IN2++];
                if (P1_ODD)
                    D4 = (byte)(D4 & 0x0f);
                OPD1[IN1++] = D4;
                // D4r collects the OR of each copied byte after masking, so it stays zero only
                // when every moved digit is zero.
                D4r |= (byte)D4;

                // LP1 leaves out both the first byte handled above and the final byte handled
                // after the loop.
                int LP1 = X - 2;

                for (int i = 0; i < LP1; i++)
                {
                    D4 = OPD2[IN2++];
                    OPD1[IN1++] = (byte)D4;
                    D4r |= (byte)D4;
                }
            }

            D4 = OPD2[IN2++];
            // packed SGN field?
            switch (OPINF_SNP1)
            {
                // Case 2 keeps the digit nibble and forces the low nibble to 0xF.
                case 2: //IB_UNSGN:
					D4 = (byte)(D4 | 0x0f);
                    break;
                // Case 3 adds the last byte's high nibble to D4r; a nonzero value takes its sign
                // nibble from cons.SGNTB indexed by the source's low nibble, while all zeros get
                // 0x0C, so bytes 0x00 0x0D become 0x00 0x0C.
                case 3: //IB_DISP_NSGN
                    t = D4 & 0x0f;
                    D4 = (byte)(D4 & 0xf0);
                    D4r |= (byte)D4;
                    if (D4r != 0)
                        D4 = (byte)(D4 | cons.SGNTB[t]);
                    else
                        D4 = (byte)(D4 | 0x0c);
                    break;
                // Case 4 sets the low nibble to 0x0C whatever the source held; any other
                // OPINF_SNP1 value stores the byte unchanged.
                case 4: //IB_NSGN:
					D4 = (byte)(D4 & 0xf0);
                    D4 = (byte)(D4 | 0x0c);
                    break;
            }

            OPD1[IN1] = (byte)D4;
        }
        #endregion
    }
}
