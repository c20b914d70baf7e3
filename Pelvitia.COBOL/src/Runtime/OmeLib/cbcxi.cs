/*
 * Compares two operands and returns 1, -1 or 0 for greater, less or equal, after turning each
 * operand into a byte array: UInt64 values go through ConvU8ToCobol into a buffer of the given
 * length, strings go through StringToGetBytes into a buffer of two bytes per character, and byte
 * arrays are used in place from their offset. The CBCA methods pass the buffers to CMPA, which
 * repeats the shorter operand across the length of the longer one. The CBCC and CBCV methods pass
 * them to CMP, which extends the shorter operand with a pad string instead. The CBCV methods give
 * one side zero length, so the other side is compared against pad alone, while CBCAcobimm2 and
 * CBCCcobimm2 skip both helpers and compare left-aligned 64-bit values.
 */
using System;
using Pelvitia.COBOL.Runtime;
using static Pelvitia.COBOL.Runtime.OmeLib.CONVCOB;

namespace Pelvitia.COBOL.Runtime.OmeLib {
    public static class cbcxi {
        /// <summary>
        /// Both UInt64 operands are expanded into new buffers at offset 0, so CMPA sees exactly
        /// OPD2ul_L and OPD3ul_L bytes; these two lengths also decide which operand CMPA repeats.
        /// </summary>
        public static int CBCAclrclr(UInt64 OPD2ul, int OPD2ul_L, UInt64 OPD3ul, int OPD3ul_L, int OPINF_NCC) {
            int OPD2_L = OPD2ul_L, OPD2_OFS = 0;
            Byte[] OPD2 = new Byte[OPD2_L];
            int OPD3_L = OPD3ul_L, OPD3_OFS = 0;
            Byte[] OPD3 = new Byte[OPD3_L];
            ConvU8ToCobol(OPD2ul, OPD2, OPD2_OFS, OPD2_L);
            ConvU8ToCobol(OPD3ul, OPD3, OPD3_OFS, OPD3_L);
            return CMPA(OPD2, OPD2_OFS, OPD2_L, OPD3, OPD3_OFS, OPD3_L, OPINF_NCC);
        }

        public static int CBCAcobclr(byte[] OPD2, int OPD2_OFS, int OPD2_L,
               UInt64 OPD3ul, int OPD3ul_L, int OPINF_NCC) {
            // Only the UInt64 side needs a buffer; OPD2 is read in place from OPD2_OFS for OPD2_L
            // bytes.
            int OPD3_L =  OPD3ul_L, OPD3_OFS = 0;
            byte[] OPD3 = new Byte[OPD3_L];
            ConvU8ToCobol(OPD3ul, OPD3, OPD3_OFS, OPD3_L);
            return CMPA(OPD2, OPD2_OFS, OPD2_L, OPD3, OPD3_OFS, OPD3_L, OPINF_NCC);
        }
         
        public static int CBCAclrcob(UInt64 OPD2ul, int OPD2ul_L, Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPINF_NCC) {
            int OPD2_L = OPD2ul_L, OPD2_OFS = 0;
            Byte[] OPD2 = new Byte[OPD2_L];
            // Same as CBCAcobclr with the sides swapped; a positive result still means the left
            // operand, here the UInt64 one, is greater.
            ConvU8ToCobol(OPD2ul, OPD2, OPD2_OFS, OPD2_L);
            return CMPA(OPD2, OPD2_OFS, OPD2_L, OPD3, OPD3_OFS, OPD3_L, OPINF_NCC);
        }

        public static int CBCAimmclr(string OPD2s, int OPD2s_L,
               UInt64 OPD3ul, int OPD3ul_L, int OPINF_NCC) {
            int OPD2_OFS = 0, OPD2_L = OPD2s_L;
            int OPD3_L = OPD3ul_L, OPD3_OFS = 0;
            /*IMM */
            byte[] OPD3 = new Byte[OPD3_L];
            // The buffer holds two bytes per character, but CMPA reads only OPD2s_L bytes of it,
            // so OPD2s_L sets the compared width and must not exceed OPD2s.Length * 2.
            byte[] OPD2 = new Byte[OPD2s.Length * 2];
            StringToGetBytes(OPD2, OPD2s);
            ConvU8ToCobol(OPD3ul, OPD3, OPD3_OFS, OPD3_L);
            return CMPA(OPD2, OPD2_OFS, OPD2_L, OPD3, OPD3_OFS, OPD3_L, OPINF_NCC);
        }

        public static int CBCAimmcob(string OPD2s, int OPD2s_L,
               Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPINF_NCC) {
            int OPD2_OFS = 0, OPD2_L = OPD2s_L;
            // The string buffer is built the same way as in CBCAimmclr; OPD2s_L, not the string
            // length, is the width passed on.
            byte[] OPD2 = new Byte[OPD2s.Length*2];
            StringToGetBytes(OPD2, OPD2s);
            return CMPA(OPD2, OPD2_OFS, OPD2_L, OPD3, OPD3_OFS, OPD3_L, OPINF_NCC);
        }

        public static int CBCAclrimm(UInt64 OPD2ul, int OPD2ul_L, 
               string OPD3s, int OPD3s_L, int OPINF_NCC) {
            int OPD3_OFS = 0, OPD3_L = OPD3s_L;
            int OPD2_L = OPD2ul_L, OPD2_OFS = 0;
            /*IMM */
            byte[] OPD3 = new Byte[OPD3s.Length*2];
            byte[] OPD2 = new Byte[OPD2_L];
            // The string operand is the right side here, so its OPD3s_L bytes are what CMPA
            // repeats or walks against the UInt64 bytes.
            StringToGetBytes(OPD3, OPD3s);
            ConvU8ToCobol(OPD2ul, OPD2, OPD2_OFS, OPD2_L);
            return CMPA(OPD2, OPD2_OFS, OPD2_L, OPD3, OPD3_OFS, OPD3_L, OPINF_NCC);
        }

        public static int CBCAcobimm(byte[] OPD2, int OPD2_OFS, int OPD2_L,
               string OPD3s, int OPD3s_L, int OPINF_NCC) {
            int OPD3_OFS = 0, OPD3_L = OPD3s_L;
            // OPD2 is used in place; only the string side is converted.
            Byte[] OPD3 = new Byte[OPD3s.Length * 2];
            StringToGetBytes(OPD3, OPD3s);
            return CMPA(OPD2, OPD2_OFS, OPD2_L, OPD3, OPD3_OFS, OPD3_L, OPINF_NCC);
        }

        public static int CBCAcobimm2(byte[] OPD2, int OPD2_OFS, int OPD2_L,
               UInt64 OPD3s, int OPD3s_L) 
        {
            UInt64 OPD2ul = 0;
            // Reads OPD2_L bytes big-endian and shifts them left by (8 - OPD2_L) * 8 bits so they
            // fill the top of the 64-bit value. The high bits produced by the SByte sign extension
            // end up above bit 63 and are shifted out, leaving the raw bytes. Example: OPD2_L = 2
            // with bytes 0x80, 0x42 gives 0x8042000000000000.
            switch (OPD2_L) {
                case 1:
                    OPD2ul = (UInt64)((SByte)OPD2[OPD2_OFS]) << ((8 - OPD2_L) << 3);
                    break;
                case 2:
                    OPD2ul = (UInt64)(((UInt16)OPD2[OPD2_OFS + 1] | (SByte)OPD2[OPD2_OFS] << 8)) << ((8 - OPD2_L) << 3);
                    break;
                case 3:
                    OPD2ul = (UInt64)(((UInt32)OPD2[OPD2_OFS + 2] | (UInt32)OPD2[OPD2_OFS + 1] << 8 | (SByte)OPD2[OPD2_OFS] << 16))
                                 << ((8 - OPD2_L) << 3);
                    break;
                case 4:
                    OPD2ul = (UInt64)(((UInt32)OPD2[OPD2_OFS + 3] | (UInt32)OPD2[OPD2_OFS + 2] << 8 | (UInt32)OPD2[OPD2_OFS + 1] << 16 | (SByte)OPD2[OPD2_OFS] << 24))
                                 << ((8 - OPD2_L) << 3);
                    break;
                case 5:
                    OPD2ul = (OPD2[OPD2_OFS + 4] | (UInt64)OPD2[OPD2_OFS + 3] << 8 | (UInt64)OPD2[OPD2_OFS + 2] << 16 | (UInt64)OPD2[OPD2_OFS + 1] << 24 | (UInt64)(SByte)OPD2[OPD2_OFS] << 32)
                                    << ((8 - OPD2_L) << 3);
                    break;
                case 6:
                    OPD2ul = (OPD2[OPD2_OFS + 5] | (UInt64)OPD2[OPD2_OFS + 4] << 8 | (UInt64)OPD2[OPD2_OFS + 3] << 16 | (UInt64)OPD2[OPD2_OFS + 2] << 24 | (UInt64)OPD2[OPD2_OFS + 1] << 32 | (UInt64)(SByte)OPD2[OPD2_OFS] << 40)
                                    << ((8 - OPD2_L) << 3);
                    break;
                case 7:
                    OPD2ul = (OPD2[OPD2_OFS + 6] | (UInt64)OPD2[OPD2_OFS + 5] << 8 | (UInt64)OPD2[OPD2_OFS + 4] << 16 | (UInt64)OPD2[OPD2_OFS + 3] << 24 | (UInt64)OPD2[OPD2_OFS + 2] << 32 | (UInt64)OPD2[OPD2_OFS + 1] << 40 | (UInt64)(SByte)OPD2[OPD2_OFS] << 48)
                                    << ((8 - OPD2_L) << 3);
                    break;
                default:
                    // With OPD2_L of 8 all eight bytes are read and the shift is zero.
                    OPD2ul = (OPD2[OPD2_OFS + 7] | (UInt64)OPD2[OPD2_OFS + 6] << 8 | (UInt64)OPD2[OPD2_OFS + 5] << 16 | (UInt64)OPD2[OPD2_OFS + 4] << 24 | (UInt64)OPD2[OPD2_OFS + 3] << 32 | (UInt64)OPD2[OPD2_OFS + 2] << 40 | (UInt64)OPD2[OPD2_OFS + 1] << 48 | (UInt64)(SByte)OPD2[OPD2_OFS] << 56)
                                    << ((8 - OPD2_L) << 3);
                    break;
            }
            // The comparison is unsigned, so OPD3s must hold its bytes left-aligned in the same
            // way for the result to follow byte order; a first byte of 0x80 ranks above 0x7F.
            if (OPD2ul > OPD3s) return 1;
            if (OPD2ul < OPD3s) return -1;
            return 0;
        }

        /*---------------------------------- CLR-CLR ----------------------------------*/
        public static int CBCCclrclr(
            UInt64 OPD2ul, int OPD2ul_L,
            UInt64 OPD3ul, int OPD3ul_L,
            String OPD4s, int OPD4s_L,
            int OPINF_NCC)
        {
            // Same conversions as CBCAclrclr, but CMP pads the shorter operand with OPD4s instead
            // of repeating it; the zeros passed after each length make CMP use OPD2_L and OPD3_L
            // as the compared widths.
            int OPD2_L = OPD2ul_L, OPD2_OFS = 0;
            Byte[] OPD2 = new Byte[OPD2_L];
            int OPD3_L = OPD3ul_L, OPD3_OFS = 0;
            Byte[] OPD3 = new Byte[OPD3_L];

            ConvU8ToCobol(OPD2ul, OPD2, OPD2_OFS, OPD2_L);
            ConvU8ToCobol(OPD3ul, OPD3, OPD3_OFS, OPD3_L);
            return CMP(OPD2, OPD2_OFS, OPD2_L, 0, OPD3, OPD3_OFS, OPD3_L, 0, OPD4s, OPD4s_L, OPINF_NCC);
        }

        /*---------------------------------- COB-CLR ---------------------------------*/
        public static int CBCCcobclr(
            Byte[] OPD2, int OPD2_OFS, int OPD2_L,
            UInt64 OPD3ul, int OPD3ul_L,
            String OPD4s, int OPD4s_L,
            int OPINF_NCC)
        {
            int OPD3_L = OPD3ul_L, OPD3_OFS = 0;
            Byte[] OPD3 = new Byte[OPD3_L];

            // Only the UInt64 operand is converted; OPD2 is compared in place from OPD2_OFS.
            ConvU8ToCobol(OPD3ul, OPD3, OPD3_OFS, OPD3_L);
            return CMP(OPD2, OPD2_OFS, OPD2_L, 0, OPD3, OPD3_OFS, OPD3_L, 0, OPD4s, OPD4s_L, OPINF_NCC);
        }

        /*---------------------------------- CLR-COB ---------------------------------*/
        public static int CBCCclrcob(
            UInt64 OPD2ul, int OPD2ul_L,
            Byte[] OPD3, int OPD3_OFS, int OPD3_L,
           String OPD4s, int OPD4s_L,
            int OPINF_NCC) 
        {
            int OPD2_L = OPD2ul_L, OPD2_OFS = 0;
            Byte[] OPD2 = new Byte[OPD2_L];

            // The converted UInt64 operand is the left side here, so pad is applied to whichever
            // of the two widths is shorter.
            ConvU8ToCobol(OPD2ul, OPD2, OPD2_OFS, OPD2_L);
            return CMP(OPD2, OPD2_OFS, OPD2_L, 0, OPD3, OPD3_OFS, OPD3_L, 0, OPD4s, OPD4s_L, OPINF_NCC);
        }

        /*---------------------------------- IMM-CLR ----------------------------------*/
        public static int CBCCimmclr(
            String OPD2s, int OPD2s_L,
            UInt64 OPD3ul, int OPD3ul_L,
            String OPD4s, int OPD4s_L,
            int OPINF_NCC)
        {
            int OPD2_OFS = 0, OPD2_L = OPD2s_L;
            int OPD3_L = OPD3ul_L, OPD3_OFS = 0;
            byte[] OPD3 = new Byte[OPD3_L];
            // As in the CBCA string methods, the buffer is two bytes per character and OPD2s_L
            // must fit inside it.
            byte[] OPD2 = new Byte[OPD2s.Length * 2];

            StringToGetBytes(OPD2, OPD2s);
            ConvU8ToCobol(OPD3ul, OPD3, OPD3_OFS, OPD3_L);
            return CMP(OPD2, OPD2_OFS, OPD2_L, 0, OPD3, OPD3_OFS, OPD3_L, 0, OPD4s, OPD4s_L, OPINF_NCC);
        }

        /*---------------------------------- IMM-COB ----------------------------------*/
        public static int CBCCimmcob(
            String OPD2s, int OPD2s_L,
            Byte[] OPD3, int OPD3_OFS, int OPD3_L,
            String OPD4s, int OPD4s_L,
            int OPINF_NCC)
        {

            int OPD2_OFS = 0, OPD2_L = OPD2s_L;
            byte[] OPD2 = new Byte[OPD2s.Length * 2];

            // The string becomes the left operand at offset 0; OPD3 is read in place.
            StringToGetBytes(OPD2, OPD2s);
            return CMP(OPD2, OPD2_OFS, OPD2_L, 0, OPD3, OPD3_OFS, OPD3_L, 0, OPD4s, OPD4s_L, OPINF_NCC);
        }

        /*---------------------------------- CLR-IMM ----------------------------------*/
        public static int CBCCclrimm(
            UInt64 OPD2ul, int OPD2ul_L,
            String OPD3s, int OPD3s_L,
            String OPD4s, int OPD4s_L,
            int OPINF_NCC)
        {
            int OPD3_OFS = 0, OPD3_L = OPD3s_L;
            int OPD2_L = OPD2ul_L, OPD2_OFS = 0;
            byte[] OPD3 = new Byte[OPD3s.Length * 2];
            byte[] OPD2 = new Byte[OPD2_L];

            // The string is converted first, then the UInt64 value; the two steps are independent
            // and could run in either order.
            StringToGetBytes(OPD3, OPD3s);
            ConvU8ToCobol(OPD2ul, OPD2, OPD2_OFS, OPD2_L);
            return CMP(OPD2, OPD2_OFS, OPD2_L, 0, OPD3, OPD3_OFS, OPD3_L, 0, OPD4s, OPD4s_L, OPINF_NCC);

        }

        /*---------------------------------- COB-IMM ----------------------------------*/
        public static int CBCCcobimm(
            Byte[] OPD2, int OPD2_OFS, int OPD2_L,
            String OPD3s, int OPD3s_L,
            String OPD4s, int OPD4s_L,
            int OPINF_NCC)
        {
            int OPD3_OFS = 0, OPD3_L = OPD3s_L;
            Byte[] OPD3 = new Byte[OPD3s.Length * 2];

            // Only the right-hand string needs converting before CMP pads the shorter of OPD2_L
            // and OPD3s_L.
            StringToGetBytes(OPD3, OPD3s);
            return CMP(OPD2, OPD2_OFS, OPD2_L, 0, OPD3, OPD3_OFS, OPD3_L, 0, OPD4s, OPD4s_L, OPINF_NCC);
        }

        /*---------------------------------- COB-IMM ----------------------------------*/
        public static int CBCCcobimm2(
            Byte[] OPD2, int OPD2_OFS, int OPD2_L,
            UInt64 OPD3s, int OPD3s_L,
            UInt64 OPD4s, int OPD4s_L) 
        {
            int OPD2_BL = 8;
            UInt64 OPD4sul = 0;
            UInt64 OPD2ul;

            // The value returned by ConvCobolToU8_BE2 is shifted left by (8 - OPD2_L) * 8 bits, so
            // an OPD2_L-byte value held in the low bytes moves to the top bytes, where it can line
            // up with OPD3s and the pad.
            OPD2ul = ConvCobolToU8_BE2(OPD2, OPD2_OFS, OPD2_L);
            OPD2ul <<= ((8 - OPD2_L) << 3);

            // n is the length gap in bytes; with a two-byte pad (OPD4s_L == 2) it becomes a count
            // of 16-bit pad units, and each step below shifts by 16 bits instead of 8. Example:
            // lengths 6 and 2 give n = 4, or 2 units with a two-byte pad.
            var n = (OPD2_L - OPD3s_L);
            if (n < 0) n = -n;
            if (OPD4s_L == 2) {
                OPD2_BL = 16;
                n = n / 2;
            }

            if (n >= 1) {
                for (int i = 0; i < n; i++) {
                    // Each pass shifts the run built so far down by one pad unit and ORs OPD4s
                    // over the top, so after n passes the top n units hold the pad, given OPD4s
                    // keeps its pad in its top bits. Example with a one-byte pad P and n = 2:
                    // P000..., then PP00....
                    OPD4sul = OPD4s | (OPD4sul >> OPD2_BL);
                }
            }
            // The pad run is moved down past the shorter operand's own bytes and ORed in behind
            // them. Example: OPD2_L = 3, OPD3s_L = 1, OPD3s = X000...; the run PP00... shifted by
            // 8 bits is 0PP0..., so OPD3s becomes XPP0....
            if (OPD2_L > OPD3s_L) {
                OPD4sul >>= (OPD3s_L << 3);
                OPD3s |= OPD4sul;
            }
            // The same padding goes to OPD2ul when it is the shorter operand; with equal lengths n
            // is 0, the run stays 0, and neither value changes.
            if (OPD2_L < OPD3s_L) {
                OPD4sul >>= (OPD2_L << 3);
                OPD2ul |= OPD4sul;
            }

            // Both values are now padded to the same width and compare as unsigned numbers, which
            // matches byte-by-byte order from the top byte.
            if (OPD2ul > OPD3s) return 1;
            if (OPD2ul < OPD3s) return -1;
            return 0;
        }

        /*---------------------------------- CONV-CR-OMIT ----------------------------------*/
        public static int CBCVclromit(
            UInt64 OPD2ul, int OPD2ul_L,
            String OPD6s, int OPD6s_L,
            int OPINF_NCC)
        {
            int OPD2_L = OPD2ul_L, OPD2_OFS = 0;
            byte[] OPD2 = new Byte[OPD2_L];
            // The omitted operand has width 0 and a one-byte dummy array. CMP never indexes an
            // operand of width 0, so every byte of OPD2 is compared against the pad OPD6s.
            int OPD3_L = 0, OPD3_OFS = 0;
            byte[] OPD3 = new Byte[1];

            ConvU8ToCobol(OPD2ul, OPD2, OPD2_OFS, OPD2_L);
            return CMP(OPD2, OPD2_OFS, OPD2_L,
                0, OPD3, OPD3_OFS, OPD3_L, 0,
                OPD6s, OPD6s_L, OPINF_NCC);

        }

        /*---------------------------------- CONV-COB-OMIT ---------------------------------*/
        public static int CBCVcobomit(
            Byte[] OPD2, int OPD2_OFS, int OPD2_L,
            String OPD6s, int OPD6s_L,
            int OPINF_NCC)
        {
            int OPD3_L = 0, OPD3_OFS = 0;
            // Same empty right operand as CBCVclromit; OPD2 is read in place.
            byte[] OPD3 = new Byte[1];
            return CMP(OPD2, OPD2_OFS, OPD2_L,
                0, OPD3, OPD3_OFS, OPD3_L, 0,
                OPD6s, OPD6s_L, OPINF_NCC);
        }

        /*---------------------------------- CONV-IMM-OMIT ---------------------------------*/
        public static int CBCVimmomit(
            String OPD2s, int OPD2s_L,
            String OPD6s, int OPD6s_L,
            int OPINF_NCC)
        {
            int OPD2_L = OPD2s_L, OPD2_OFS = 0;
            byte[] OPD2 = new Byte[OPD2s.Length * 2];
            int OPD3_L = 0, OPD3_OFS = 0;
            byte[] OPD3 = new Byte[1];

            // The string operand alone is compared, byte by byte, against the pad.
            StringToGetBytes(OPD2, OPD2s);
            return CMP(OPD2, OPD2_OFS, OPD2_L,
                0, OPD3, OPD3_OFS, OPD3_L, 0,
                OPD6s, OPD6s_L, OPINF_NCC);
        }

        /*---------------------------------- CONV-OMIT-CL  ---------------------------------*/
        public static int CBCVomitclr(
            UInt64 OPD3ul, int OPD3ul_L,
            String OPD6s, int OPD6s_L,
            int OPINF_NCC)
        {
            int OPD2_L = 0, OPD2_OFS = 0;
            byte[] OPD2 = new Byte[1];
            // With the left width at 0, CMP takes its second branch, where OPD3 is tested against
            // the pad and the returns are inverted, so -1 means OPD3 is above the pad.
            int OPD3_L = OPD3ul_L, OPD3_OFS = 0;
            byte[] OPD3 = new Byte[OPD3_L];

            ConvU8ToCobol(OPD3ul, OPD3, OPD3_OFS, OPD3_L);
            return CMP(OPD2, OPD2_OFS, OPD2_L, 0, OPD3, OPD3_OFS, OPD3_L, 0, OPD6s, OPD6s_L, OPINF_NCC);
        }

        /*---------------------------------- CONV-OMIT-CO ----------------------------------*/
        public static int CBCVomitcob(
            Byte[] OPD3, int OPD3_OFS, int OPD3_L,
            String OPD6s, int OPD6s_L,
            int OPINF_NCC)
        {
            int OPD2_OFS = 0, OPD2_L = 0;
            // The empty left operand makes this a pad-only check of OPD3; if OPD3_L is also 0, CMP
            // returns 0.
            Byte[] OPD2 = new Byte[1];

            return CMP(OPD2, OPD2_OFS, OPD2_L,
                0, OPD3, OPD3_OFS, OPD3_L, 0,
                OPD6s, OPD6s_L, OPINF_NCC);
        }

        /*---------------------------------- CONV-OMIT-IM ----------------------------------*/
        public static int CBCVomitimm(
            String OPD3s, int OPD3s_L,
            String OPD6s, int OPD6s_L,
            int OPINF_NCC)
        {
            int OPD2_L = 0, OPD2_OFS = 0;
            byte[] OPD2 = new Byte[1];
            int OPD3_L = OPD3s_L, OPD3_OFS = 0;
            byte[] OPD3 = new Byte[OPD3s.Length * 2];

            // The string operand becomes OPD3 and is compared against pad through CMP's second
            // branch.
            StringToGetBytes(OPD3, OPD3s);
            return CMP(OPD2, OPD2_OFS, OPD2_L, 0, OPD3, OPD3_OFS, OPD3_L, 0, OPD6s, OPD6s_L, OPINF_NCC);
        }
        /// <summary>
        /// Compares byte by byte over the longer operand's length and restarts the shorter operand
        /// at its offset each time its length runs out, so it acts as if repeated. Bytes compare as
        /// unsigned values, and the first difference returns 1 when OPD2 is greater or -1 when it
        /// is less; 0 means no difference. Example: OPD2 = {1,2,1,2} and OPD3 = {1,2} give 0, while
        /// OPD2 = {1,2,1,3} gives 1 at the fourth byte.
        /// </summary>
        public static int CMPA(
            byte[] OPD2, int OPD2_OFS, int OPD2_L,
            byte[] OPD3, int OPD3_OFS, int OPD3_L,
            int OPINF_NCC)
        {
            int INT1 = 0, INT2 = 0, PP = OPD2_OFS, QQ = OPD3_OFS, RESLT = 0;
            // Equal lengths take the second branch, where the wrap point is reached only as the
            // loop ends, so nothing repeats.
            if(OPD2_L > OPD3_L) {
                if ( OPINF_NCC == 0 ) {
                    for ( INT1 = 0 ; INT1 < OPD2_L ; INT1++ ) {
                        // INT2 counts bytes used from OPD3. The continue below skips advancing QQ
                        // after OPD3's last byte, and this check then rewinds QQ before it is read
                        // again.
                        if ( INT2 == OPD3_L ) {
                            QQ = OPD3_OFS;
                            INT2 = 0;
                        }
                        RESLT = OPD2[PP] - OPD3[QQ];
                        if ( RESLT != 0 ) {
                            return ( RESLT > 0 ) ? 1 : -1;
                        }
                        PP++;
                        INT2++;
                        if ( INT2 >= OPD3_L )
                            continue;
                        QQ++;
                    }
                }
                else {
                    // With OPINF_NCC set, the operands are walked in two-byte units, and the byte
                    // at the higher address of each unit is compared first, so it outranks its
                    // partner. Example: units {0x01,0x02} and {0x02,0x01} give 1 on 0x02 against
                    // 0x01 before the first bytes are seen.
                    for ( INT1 = 0 ; INT1 < OPD2_L ; INT1 += 2 ) {
                        if ( INT2 == OPD3_L ) {
                            QQ = OPD3_OFS;
                            INT2 = 0;
                        }
                        PP++;
                        QQ++;
                        RESLT = OPD2[PP] - OPD3[QQ];
                        if ( RESLT != 0 ) {
                            return (RESLT > 0) ? 1 : -1;
                        }
                        PP--;
                        QQ--;
                        RESLT = OPD2[PP] - OPD3[QQ];
                        if ( INT2 == OPD3_L ) {
                            QQ = OPD3_OFS;
                            INT2 = 0;
                        }
                        if ( RESLT == 0 ) {
                            PP += 2;
                            INT2 += 2;
                            
                            if ( INT2 >= OPD3_L ) 
                                continue;
                            QQ += 2;
                        } else {
                            return ( RESLT > 0 ) ? 1 : -1;
                        }
                    }
                }
            }
            else if ( OPINF_NCC == 0 ) {
                // Mirror of the first branch with OPD2 as the shorter, repeated side; INT1 and PP
                // wrap instead of INT2 and QQ.
                for ( INT2 = 0 ; INT2 < OPD3_L ; INT2++ ) {
                    if ( INT1 == OPD2_L ) {
                        PP = OPD2_OFS;
                        INT1 = 0;
                    }
                    RESLT = OPD2[PP] - OPD3[QQ];
                    if ( RESLT != 0 ) {
                        return (RESLT > 0) ? 1 : -1;
                    }
                    QQ++;
                    INT1++;
                    if ( INT1 >= OPD2_L )
                        continue;
                    PP++;
                }
            }
            else {
                // Two-byte units again, higher-address byte first, with OPD2 rewinding to OPD2_OFS
                // once INT1 reaches OPD2_L.
                for ( INT2 = 0 ; INT2 < OPD3_L ; INT2 += 2 ) {
                    if ( INT1 == OPD2_L ) {
                        PP = OPD2_OFS;
                        INT1 = 0;
                    }
                    PP++;
                    QQ++;
                    RESLT = OPD2[PP] - OPD3[QQ];
                    if ( RESLT != 0 ) {
                        return ( RESLT > 0 ) ? 1 : -1;
                    }
                    PP--;
                    QQ--;
                    RESLT = OPD2[PP] - OPD3[QQ];
                    if ( RESLT != 0 ) {
                        return (RESLT > 0) ? 1 : -1;
                    }
                    QQ += 2;
                    INT1 += 2;
                    if ( INT1 >= OPD2_L )
                        continue;
                    PP += 2;
                }
            }
            return 0;
        }

        /* *****************************************************************
         * *       C O M P A R E   S U B R O U T I N E
         * **************************************************************** */

        public static int CMP(
            Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_LENGTH,
            Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_LENGTH,
            String PAD_CHAR,int PAD_CHAR_L,
            int OPINF_NCC) {

            // Compares over the longer of the two widths: byte against byte within the common
            // part, then the rest of the longer operand against pad bytes taken from PAD_CHAR. A
            // nonzero OPD2_LENGTH or OPD3_LENGTH replaces the width; every caller here passes 0.
            // Bytes are unsigned, and the first difference returns 1 when OPD2 is greater and -1
            // when it is less; 0 means all matched. Example: OPD2 = {5,7}, OPD3 = {5}, pad byte 9:
            // 5 matches, then 7 < 9 gives -1.
            int INT1, INT2;
            int PP = OPD2_OFS, QQ = OPD3_OFS;
            int PP_CMAX, QQ_CMAX;
            // For a non-empty pad string, CMPTBL holds two bytes per character, so CMPTBL[0] and
            // CMPTBL[1] both exist even when PAD_CHAR_L is 1.
            Byte[] CMPTBL = new Byte[PAD_CHAR.Length * 2];

            StringToGetBytes(CMPTBL, PAD_CHAR);
            if (OPD2_LENGTH == 0) PP_CMAX = OPD2_L;
            else PP_CMAX = OPD2_LENGTH;
            if (OPD3_LENGTH == 0) QQ_CMAX = OPD3_L;
            else QQ_CMAX = OPD3_LENGTH;
            // Ties take this branch and never reach the pad part, because every index lies below
            // QQ_CMAX.
            if (PP_CMAX >= QQ_CMAX) {            /* CLEN >= ALEN */
                if (OPINF_NCC == 0) {             /* CLEN >= ALEN, LCNC = OFF */
                    for (INT1 = 0; INT1 < PP_CMAX; INT1++) {
                        if (INT1 <= (QQ_CMAX - 1)) {
                            if (OPD2[PP] > OPD3[QQ]) return 1;
                            if (OPD2[PP] < OPD3[QQ]) return -1;
                            QQ++;
                        }
                        else {
                            // 文字数
                            if (PAD_CHAR_L == 1) {
                                if (OPD2[PP] > CMPTBL[0]) return 1;
                                if (OPD2[PP] < CMPTBL[0]) return -1;
                            }
                            else {
                                //文字数2
                                if (OPD2[PP] > CMPTBL[0]) return 1;
                                if (OPD2[PP] < CMPTBL[0]) return -1;
                                // A two-byte pad is matched as a pair: PP and INT1 take an extra
                                // step inside the loop, so both pad bytes are tested against
                                // consecutive OPD2 bytes, with pairs counted from the end of
                                // OPD3's width.
                                PP++;
                                INT1++;
                                if (OPD2[PP] > CMPTBL[1]) return 1;
                                if (OPD2[PP] < CMPTBL[1]) return -1;
                            }
                        }
                        PP++;
                    }
                }
                else {                          /* CLEN >= ALEN, LCNC = ON  */
                    // Two-byte units as in CMPA, higher-address byte first. Past the shorter
                    // width, OPD2's units meet the pad pair in the same order, CMPTBL[1] before
                    // CMPTBL[0].
                    for (INT1 = 0; INT1 < PP_CMAX; INT1 += 2) {
                        if (INT1 <= (QQ_CMAX - 1)) {
                            PP++;
                            QQ++;
                            if (OPD2[PP] > OPD3[QQ]) return 1;
                            if (OPD2[PP] < OPD3[QQ]) return -1;
                            QQ--;
                            PP--;
                            if (OPD2[PP] > OPD3[QQ]) return 1;
                            if (OPD2[PP] < OPD3[QQ]) return -1;
                            QQ += 2;
                            PP += 2;
                        }
                        else {
                            PP++;
                            if (OPD2[PP] > CMPTBL[1]) return 1;
                            if (OPD2[PP] < CMPTBL[1]) return -1;
                            PP--;
                            if (OPD2[PP] > CMPTBL[0]) return 1;
                            if (OPD2[PP] < CMPTBL[0]) return -1;
                            PP += 2;
                        }
                    }
                }
            }
            else {                     /* CLEN < ALEN */
                // Mirror of the first branch with OPD3 longer. Each test is written from OPD3's
                // side, so the returns are inverted to keep 1 meaning OPD2 is greater.
                if (OPINF_NCC == 0) {          /* CLEN < ALEN, LCNC = OFF */
                    INT2 = 0;
                    for (; INT2 < QQ_CMAX; INT2++) {
                        if (INT2 <= (PP_CMAX - 1)) {
                            if (OPD3[QQ] > OPD2[PP]) return -1;
                            if (OPD3[QQ] < OPD2[PP]) return 1;
                            PP++;
                        }
                        else {
                            if (PAD_CHAR_L == 1) {
                                if (OPD3[QQ] > CMPTBL[0]) return -1;
                                if (OPD3[QQ] < CMPTBL[0]) return 1;
                            }
                            else {
                                //文字数2
                                if (OPD3[QQ] > CMPTBL[0]) return -1;
                                if (OPD3[QQ] < CMPTBL[0]) return 1;
                                QQ++;
                                INT2++;
                                if (OPD3[QQ] > CMPTBL[1]) return -1;
                                if (OPD3[QQ] < CMPTBL[1]) return 1;
                            }
                        }
                        QQ++;
                    }
                }
                else {                         /* CLEN < ALEN, LCNC = ON  */
                    // Two-byte units with OPD3 longer; the pad pair is compared against OPD3's
                    // units once INT2 passes PP_CMAX.
                    for (INT2 = 0; INT2 < QQ_CMAX; INT2 += 2) {
                        if (INT2 <= (PP_CMAX - 1)) {
                            QQ++;
                            PP++;
                            if (OPD3[QQ] > OPD2[PP]) return -1;
                            if (OPD3[QQ] < OPD2[PP]) return 1;
                            QQ--;
                            PP--;
                            if (OPD3[QQ] > OPD2[PP]) return -1;
                            if (OPD3[QQ] < OPD2[PP]) return 1;
                            QQ += 2;
                            PP += 2;
                        }
                        else {
                            QQ++;
                            if (OPD3[QQ] > CMPTBL[1]) return -1;
                            if (OPD3[QQ] < CMPTBL[1]) return 1;
                            QQ--;
                            if (OPD3[QQ] > CMPTBL[0]) return -1;
                            if (OPD3[QQ] < CMPTBL[0]) return 1;
                            QQ += 2;
                        }
                    }
                }
            }
            // Reached only when every position matched, including the case where both widths are 0
            // and no loop runs.
            return 0;
        }
    }
}
