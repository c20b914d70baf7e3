/*
 * Compares two bit fields for the condition named by COMPARE_STATE and returns 1 or 0. Each
 * operand is copied into its own work buffer, and the bits past the field's end in the last byte
 * are cleared using its bit offset and bit length. The buffer is then shifted left by the bit
 * offset so the field starts at the top bit of byte 0, and the first DATA_LEN_BYTE bytes of the
 * two buffers are compared. CBIBM0_ImmCob and CBIBM0_CobImm first turn a string operand into bytes
 * with StringToGetBytes and call CBIBM0 with that operand at offset 0.
 */
using System;
using static Pelvitia.COBOL.Runtime.OmeLib.CONVCOB;


namespace Pelvitia.COBOL.Runtime.OmeLib {
    public static class cbibm0 {
        /// <summary>
        /// COMPARE_STATE values tested by CBIBM0: eq and ne act on the first differing byte, and
        /// tr, fl and eq return 1 once the loop finishes.
        /// </summary>
        private const int eq = 1;
        private const int ne = 2;
        private const int tr = 3;
        private const int fl = 4;
        private const int mon = 5;
        private const int moff = 6;
        private const int APPROBAL = 1;
        private const int FAILURE = 0;


        // ---------------------------------
        // When clr_p is String
        // ---------------------------------
        public static int CBIBM0_ImmCob(string OPD2S, int OPD2_BL,
                                         Byte[] OPD3, int OPD3_OFS, int OPD3_L,
                                         int OPD3_BL, int OPD3_BF, int DATA_LEN_BYTE,
                                         int COMPARE_STATE) {

            int tmplen = OPD2S.Length * 2;
            // The buffer is at least DATA_LEN_BYTE long because CBIBM0 copies and compares
            // DATA_LEN_BYTE bytes of it; a longer string keeps all its bytes at two per character.
            Byte[] OPD2 = new Byte[tmplen > DATA_LEN_BYTE ? tmplen : DATA_LEN_BYTE];
            StringToGetBytes(OPD2, OPD2S);

            // The string operand gets bit offset 0 and DATA_LEN_BYTE as its byte length, while
            // OPD2_BL still sets how many bits of its last byte survive the mask.
            return CBIBM0(OPD2, 0, DATA_LEN_BYTE, OPD2_BL, 0,
                    OPD3, OPD3_OFS, OPD3_L, OPD3_BL, OPD3_BF, DATA_LEN_BYTE, COMPARE_STATE);
        }
        public static int CBIBM0_CobImm(Byte[] OPD2, int OPD2_OFS, int OPD2_L,
                                int OPD2_BL, int OPD2_BF, String OPD3S, int OPD3_BL,
                                int DATA_LEN_BYTE, int COMPARE_STATE) {

            int tmplen = OPD3S.Length * 2;
            // Sized the same way as in CBIBM0_ImmCob, so the DATA_LEN_BYTE bytes copied and
            // compared for the right operand stay in range.
            Byte[] OPD3 = new Byte[tmplen > DATA_LEN_BYTE ? tmplen : DATA_LEN_BYTE];
            StringToGetBytes(OPD3, OPD3S);
            // The string is now the right operand at offset 0 with bit offset 0; OPD2 keeps its
            // caller's offset, length and bit offset.
            return CBIBM0(OPD2, OPD2_OFS, OPD2_L, OPD2_BL, OPD2_BF,
                        OPD3, 0, DATA_LEN_BYTE, OPD3_BL, 0, DATA_LEN_BYTE, COMPARE_STATE);
        }

        public static int CBIBM0(Byte[] OPD2, int OPD2_OFS, int OPD2_L,
                                 int OPD2_BL, int OPD2_BF,
                                 Byte[] OPD3, int OPD3_OFS, int OPD3_L,
                                 int OPD3_BL, int OPD3_BF, int DATA_LEN_BYTE,
                                 int COMPARE_STATE)
        {

            int inx1;
            int ooffset1 = 0, ooffset2 = 0, wwork1 = 0, wwork2 = 0;
            // Work copies let the masking and shifting below change bytes without touching the
            // callers' arrays.
            byte[] iiwkgin1 = new byte[OPD2_L];
            byte[] iiwkgin2 = new byte[OPD3_L];

            // Conv clr_p data length 1, 2, 3, 4 and over 4 into byte sstring format
            ooffset1 = OPD2_OFS;
            wwork1 = 0;
            // Each case, including default, copies OPD2_L bytes from OPD2_OFS into iiwkgin1; the
            // unrolled cases and Buffer.BlockCopy produce the same bytes.
            switch (OPD2_L) {
                case 1:
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    break;
                case 2:
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    break;
                case 3:
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    break;
                case 4:
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    break;
                case 5:
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    break;
                case 6:
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    break;
                case 7:
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    break;
                case 8:
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    iiwkgin1[wwork1++] = OPD2[ooffset1++];
                    break;
                default:
                    Buffer.BlockCopy(OPD2, OPD2_OFS, iiwkgin1, 0, OPD2_L);
                    break;
            }

            // Conv clr_p data length 1, 2, 3, 4 and over 4 into byte sstring format
            ooffset2 = OPD3_OFS;
            wwork2 = 0;
            // Same copy for the second operand: OPD3_L bytes from OPD3_OFS into iiwkgin2.
            switch (OPD3_L) {
                case 1:
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    break;
                case 2:
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    break;
                case 3:
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    break;
                case 4:
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    break;
                case 5:
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    break;
                case 6:
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    break;
                case 7:
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    break;
                case 8:
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    iiwkgin2[wwork2++] = OPD3[ooffset2++];
                    break;
                default:
                    Buffer.BlockCopy(OPD3, OPD3_OFS, iiwkgin2, 0, OPD3_L);
                    break;
            }
            /*--------------------------------------------A-------------------------------------------*/

            int sshift = 0;
            // Rest clr_p data with bit length
            wwork2 = OPD2_L - 1;
            // (OPD2_BF + OPD2_BL) & 7 is the number of field bits that fall in the last byte. The
            // mask keeps those top bits and zeros the rest, and 0 means the field ends on a byte
            // boundary, leaving the byte whole. Example: BF = 2, BL = 11 gives 13 & 7 = 5, so the
            // mask is 0xF8.
            sshift = (OPD2_BF + OPD2_BL) & 7;
            switch (sshift) {
                case 1:
                    iiwkgin1[wwork2] = (Byte)(iiwkgin1[wwork2] & 0x80);
                    break;
                case 2:
                    iiwkgin1[wwork2] = (Byte)(iiwkgin1[wwork2] & 0xC0);
                    break;
                case 3:
                    iiwkgin1[wwork2] = (Byte)(iiwkgin1[wwork2] & 0xE0);
                    break;
                case 4:
                    iiwkgin1[wwork2] = (Byte)(iiwkgin1[wwork2] & 0xF0);
                    break;
                case 5:
                    iiwkgin1[wwork2] = (Byte)(iiwkgin1[wwork2] & 0xF8);
                    break;
                case 6:
                    iiwkgin1[wwork2] = (Byte)(iiwkgin1[wwork2] & 0xFC);
                    break;
                case 7:
                    iiwkgin1[wwork2] = (Byte)(iiwkgin1[wwork2] & 0xFE);
                    break;
                case 0:
                    break;
            }

            // Rest clr_p data with bit length
            wwork2 = OPD3_L - 1;
            // Same trailing-bit mask applied to the second operand's last byte.
            sshift = (OPD3_BF + OPD3_BL) & 7;
            switch (sshift) {
                case 1:
                    iiwkgin2[wwork2] = (Byte)(iiwkgin2[wwork2] & 0x80);
                    break;
                case 2:
                    iiwkgin2[wwork2] = (Byte)(iiwkgin2[wwork2] & 0xC0);
                    break;
                case 3:
                    iiwkgin2[wwork2] = (Byte)(iiwkgin2[wwork2] & 0xE0);
                    break;
                case 4:
                    iiwkgin2[wwork2] = (Byte)(iiwkgin2[wwork2] & 0xF0);
                    break;
                case 5:
                    iiwkgin2[wwork2] = (Byte)(iiwkgin2[wwork2] & 0xF8);
                    break;
                case 6:
                    iiwkgin2[wwork2] = (Byte)(iiwkgin2[wwork2] & 0xFC);
                    break;
                case 7:
                    iiwkgin2[wwork2] = (Byte)(iiwkgin2[wwork2] & 0xFE);
                    break;
                case 0:
                    break;
            }
            int wwrk1 = 0;

            // Shifts the whole buffer left by OPD2_BF bits, working from the last byte to the
            // first. Each byte takes its own shifted bits plus the bits carried out of the byte to
            // its right, and the bits shifted out of byte 0 are dropped. Example: {0x3F, 0xC0}
            // with BF = 2: 0xC0 << 2 = 0x300 stores 0x00 and carries 0x03, then 0x3F << 2 = 0xFC
            // ORs to 0xFF, giving {0xFF, 0x00}.
            if (OPD2_BF > 0) {
                wwrk1 = 0;
                for (int iptr1 = OPD2_L - 1; iptr1 >= 0; iptr1--) {
                    wwork1 = iiwkgin1[iptr1] << OPD2_BF;
                    iiwkgin1[iptr1] = (Byte)(wwrk1 | (wwork1));
                    wwrk1 = wwork1 >> 8;
                }
            }

            // Same alignment for the second operand, so both fields start at the top bit of byte 0
            // before the byte comparison.
            if (OPD3_BF > 0) {
                wwrk1 = 0;
                for (int iptr1 = OPD3_L - 1; iptr1 >= 0; iptr1--) {
                    wwork1 = iiwkgin2[iptr1] << OPD3_BF;
                    iiwkgin2[iptr1] = (Byte)(wwrk1 | (wwork1));
                    wwrk1 = wwork1 >> 8;
                }
            }

            inx1 = 0;
            // Only the first DATA_LEN_BYTE bytes are compared, so OPD2_L and OPD3_L must both be
            // at least that. On a difference, eq returns 0 and ne returns 1 at once, while any
            // other state lets the loop run on.
            for (; inx1 < DATA_LEN_BYTE; inx1++) {
                if (iiwkgin1[inx1] != iiwkgin2[inx1]) {
                    switch (COMPARE_STATE) {
                        case eq:
                            return 0;
                        case ne:
                            return 1;
                    }
                }
            }

            // Reached when eq or ne found no difference, or for any other state: eq then gives 1
            // and ne gives 0, tr and fl give 1 whatever the bytes, and every other value gives 0.
            if ((COMPARE_STATE == tr) | (COMPARE_STATE == fl) | (COMPARE_STATE == eq))
                return 1;
            else return 0;
        }
    }
}
