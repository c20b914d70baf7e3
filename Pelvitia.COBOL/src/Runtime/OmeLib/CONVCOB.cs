/*
 * Converts between 64-bit integers and byte fields of 1 to 8 bytes, little-endian in the
 * unsuffixed methods and big-endian in the _BE and _BE2 ones. Signed readers sign-extend from the
 * field's most significant byte, and unsigned readers zero-extend. The _HL methods treat a field
 * of up to 16 bytes as a 128-bit value whose low 8 bytes come first, reading or writing one 64-bit
 * half per call as LOW_FLAG selects, so covering a wide field takes one call per half. The _IMM
 * readers first pack a string into a scratch buffer with StringToGetBytes, two bytes per char,
 * then decode it like any field; ImmToBytes_INLINE runs the other way, laying five 64-bit words
 * big-endian into a new array. In the width switches, a width outside the handled range gives 0
 * from readers and leaves the target untouched in writers.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    /// <summary>
    /// Holds no state: every method works only on its arguments and the arrays passed to it.
    /// </summary>
    public static class CONVCOB
    {
        public static long ConvCobolToI8_IMM(string OPD1S, int OPD1_L)
        {
            // Each char becomes two bytes, so the packed string needs twice its length in bytes.
            int tOPD1S = OPD1S.Length << 1;
            // The buffer is the larger of the packed size and OPD1_L, because StringToGetBytes
            // writes every char without a bounds check and the decoder may read up to OPD1_L
            // bytes; bytes past the string's end are the array's zero fill.
            byte[] tw = new byte[tOPD1S > OPD1_L ? tOPD1S : OPD1_L];
            StringToGetBytes(tw, OPD1S);
            // Offset 0 sends the decode down ConvCobolToI8's direct-index path.
            return ConvCobolToI8(tw, 0, OPD1_L);
        }

        /// <summary>
        /// Reads OPDI_L bytes at OPDI_OFS as a little-endian two's-complement integer and
        /// sign-extends it to 64 bits, so bit 7 of the last byte decides the sign; bytes FE FF with
        /// width 2 give -2. Only bytes OPDI_OFS to OPDI_OFS+OPDI_L-1 are read, and width 0, a
        /// negative width or a width above 8 gives 0.
        /// </summary>
        public static long ConvCobolToI8(byte[] OPDI, int OPDI_OFS, int OPDI_L)
        {
            long wi8 = 0L;
            uint wbuf = 0;
            // The two switches compute the same value for each width; this one adds OPDI_OFS to
            // each index, and each case leaves by goto ENDL so the zero-offset switch below is
            // skipped.
            if (OPDI_OFS != 0)
            {
                switch (OPDI_L)
                {
                    case 0:
                        goto ENDL;
                    case 1:
                        // Casting through sbyte makes bytes 0x80 to 0xFF come out as -128 to -1.
                        wi8 = ((sbyte)OPDI[OPDI_OFS]);
                        goto ENDL;
                    case 2:
                        // The short cast reinterprets the 16-bit pattern, so 0xFFFE becomes -2
                        // before widening to long.
                        wi8 = (short)(
                              (OPDI[OPDI_OFS + 0])
                            | (OPDI[OPDI_OFS + 1] << 8));
                        goto ENDL;
                    case 3:
                        // Three bytes fit no built-in type, so the sign is built by hand: the top
                        // byte as sbyte shifted right by 8 is 0 or -1, and shifted left by 24 that
                        // fills bits 24..31 with the sign; bytes 00 00 80 give 0xFF800000 as int,
                        // which widens to -8388608.
                        wi8 = ((sbyte)(OPDI[OPDI_OFS + 2])) >> 8 << 24
                            | (OPDI[OPDI_OFS + 2]) << 16
                            | (OPDI[OPDI_OFS + 1]) << 8
                            | (OPDI[OPDI_OFS + 0]);
                        goto ENDL;
                    case 4:
                        // The byte shifted left by 24 lands in the int sign bit, so the int result
                        // is already signed and widening to long sign-extends it.
                        wi8 = ((OPDI[OPDI_OFS + 0])
                            | (OPDI[OPDI_OFS + 1] << 8)
                            | (OPDI[OPDI_OFS + 2] << 16)
                            | (OPDI[OPDI_OFS + 3] << 24));
                        goto ENDL;
                    case 5:
                        // The low four bytes are gathered in a uint so that assigning to wi8
                        // zero-extends them and leaves bits 32..63 clear for the OR below.
                        wbuf = (OPDI[OPDI_OFS + 0]);
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 8;
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 16;
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 24;
                        wi8 = wbuf;
                        wbuf = OPDI[OPDI_OFS + 4];
                        // Fill for bits 40..63: the top byte as sbyte cast to uint is
                        // 0xFFFFFF80..0xFFFFFFFF when negative, and the logical shift right then
                        // left by 8 leaves 0xFFFFFF00, or 0 when the byte is below 0x80; so byte
                        // 0x80 makes wbuf 0xFFFFFF80 and the result's upper half 0xFFFFFF80.
                        wbuf |= ((UInt32)((sbyte)(OPDI[OPDI_OFS + 4])) >> 8 << 8);
                        // wbuf is a uint, so the long cast zero-extends it and the shift places
                        // its 32 bits, fill included, in bits 32..63.
                        wi8 |= (long)wbuf << 32;
                        goto ENDL;
                    case 6:
                        wbuf = (OPDI[OPDI_OFS + 0]);
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 8;
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 16;
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 24;
                        wi8 = wbuf;
                        wbuf = OPDI[OPDI_OFS + 4];
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 5]) << 8;
                        // Same fill as the 5-byte case, shifted to start at bit 16 of the upper
                        // half, so byte 5 at 0x80 or above sets bits 48..63 of the result.
                        wbuf |= ((UInt32)((sbyte)(OPDI[OPDI_OFS + 5])) >> 8 << 16);
                        wi8 |= (long)wbuf << 32;
                        goto ENDL;
                    case 7:
                        wbuf = (OPDI[OPDI_OFS + 0]);
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 8;
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 16;
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 24;
                        wi8 = wbuf;
                        wbuf = OPDI[OPDI_OFS + 4];
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 5]) << 8;
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 6]) << 16;
                        // Here the fill starts at bit 24 of the upper half, covering bits 56..63
                        // of the result when byte 6 is 0x80 or above.
                        wbuf |= ((UInt32)((sbyte)(OPDI[OPDI_OFS + 6])) >> 8 << 24);
                        wi8 |= (long)wbuf << 32;
                        goto ENDL;
                    case 8:
                        wbuf = (OPDI[OPDI_OFS + 0]);
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 8;
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 16;
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 24;
                        wi8 = wbuf;
                        wbuf = OPDI[OPDI_OFS + 4];
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 5]) << 8;
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 6]) << 16;
                        wbuf |= (UInt32)(OPDI[OPDI_OFS + 7]) << 24;
                        // All 64 bits come from the data, so the sign is the top bit of byte 7 and
                        // no fill is added.
                        wi8 |= (long)wbuf << 32;
                        goto ENDL;
                    // Widths above 8 or below 0 match no case and return 0.
                    default:
                        goto ENDL;
                }
            }

            // Reached only with OPDI_OFS equal to 0; each case mirrors the offset switch above
            // with the offset left out of the indexes.
            switch (OPDI_L)
            {
                case 1:
                    wi8 = ((sbyte)OPDI[0]);
                    break;
                case 2:
                    wi8 = (short)((OPDI[0])
                              | (OPDI[1] << 8));
                    break;
                case 3:
                    // Same hand-built sign fill as the offset case: the top byte's sign spread
                    // across bits 24..31 of the int.
                    wi8 = ((sbyte)(OPDI[2])) >> 8 << 24
                        | (OPDI[2]) << 16
                        | (OPDI[1]) << 8
                        | (OPDI[0]);
                    break;
                case 4:
                    wi8 = ((OPDI[0])
                        | (OPDI[1] << 8)
                        | (OPDI[2] << 16)
                        | (OPDI[3] << 24));
                    break;
                case 5:
                    wbuf = (OPDI[0]);
                    wbuf |= (UInt32)OPDI[1] << 8;
                    wbuf |= (UInt32)OPDI[2] << 16;
                    wbuf |= (UInt32)OPDI[3] << 24;
                    wi8 = wbuf;
                    wbuf = OPDI[4];
                    // Bits 8..31 of wbuf become ones only when byte 4 is 0x80 or above, which
                    // gives bits 40..63 of the result.
                    wbuf |= ((UInt32)((sbyte)OPDI[4]) >> 8 << 8);
                    wi8 |= (long)wbuf << 32;
                    break;
                case 6:
                    wbuf = (OPDI[0]);
                    wbuf |= (UInt32)(OPDI[1]) << 8;
                    wbuf |= (UInt32)(OPDI[2]) << 16;
                    wbuf |= (UInt32)(OPDI[3]) << 24;
                    wi8 = wbuf;
                    wbuf = OPDI[4];
                    wbuf |= (UInt32)(OPDI[5]) << 8;
                    wbuf |= ((UInt32)((sbyte)(OPDI[5])) >> 8 << 16);
                    wi8 |= (long)wbuf << 32;
                    break;
                case 7:
                    wbuf = (OPDI[0]);
                    wbuf |= (UInt32)(OPDI[1]) << 8;
                    wbuf |= (UInt32)(OPDI[2]) << 16;
                    wbuf |= (UInt32)(OPDI[3]) << 24;
                    wi8 = wbuf;
                    wbuf = OPDI[4];
                    wbuf |= (UInt32)(OPDI[5]) << 8;
                    wbuf |= (UInt32)(OPDI[6]) << 16;
                    wbuf |= ((UInt32)((sbyte)(OPDI[6])) >> 8 << 24);
                    wi8 |= (long)wbuf << 32;
                    break;
                case 8:
                    wbuf = (OPDI[0]);
                    wbuf |= (UInt32)(OPDI[1]) << 8;
                    wbuf |= (UInt32)(OPDI[2]) << 16;
                    wbuf |= (UInt32)(OPDI[3]) << 24;
                    wi8 = wbuf;
                    wbuf = OPDI[4];
                    wbuf |= (UInt32)(OPDI[5]) << 8;
                    wbuf |= (UInt32)(OPDI[6]) << 16;
                    wbuf |= (UInt32)(OPDI[7]) << 24;
                    wi8 |= (long)wbuf << 32;
                    break;
                case 0:
                    break;
                default:
                    break;
            }

        // Both switches meet here; wi8 still holds 0 if no case assigned it.
        ENDL:
            return wi8;
        }

        /// <summary>
        /// Unsigned counterpart of ConvCobolToI8_IMM: the string is packed two bytes per char into
        /// a zero-padded buffer of at least OPD1_L bytes and read from offset 0 as an unsigned
        /// little-endian field.
        /// </summary>
        public static ulong ConvCobolToU8_IMM(string OPD1S, int OPD1_L)
        {
            int tOPD1S = OPD1S.Length << 1;
            byte[] tw = new byte[tOPD1S > OPD1_L ? tOPD1S : OPD1_L];
            StringToGetBytes(tw, OPD1S);
            return ConvCobolToU8(tw, 0, OPD1_L);
        }

        /// <summary>
        /// Reads OPDI_L bytes at OPDI_OFS as an unsigned little-endian integer, zero-extended to 64
        /// bits, so bytes FE FF with width 2 give 65534 rather than -2; width 0 or any width
        /// outside 1..8 gives 0.
        /// </summary>
        public static ulong ConvCobolToU8(byte[] OPDI, int OPDI_OFS, int OPDI_L)
        {
            ulong wu8 = 0;
            UInt32 wbuf = 0;
            switch (OPDI_L)
            {
                case 1:
                    wu8 = OPDI[OPDI_OFS + 0];
                    break;
                case 2:
                    // The ushort cast keeps the 16 bits as a non-negative value before widening.
                    wu8 = (ushort)(
                          (OPDI[OPDI_OFS + 0])
                        | (OPDI[OPDI_OFS + 1] << 8));
                    break;
                case 3:
                    // Three bytes top out at 0xFFFFFF, so the int is never negative and the uint
                    // cast only changes its type.
                    wu8 = (uint)((OPDI[OPDI_OFS + 0])
                        | (OPDI[OPDI_OFS + 1] << 8)
                        | (OPDI[OPDI_OFS + 2] << 16));
                    break;
                case 4:
                    // With byte 3 at 0x80 or above the int expression is negative; the uint cast
                    // keeps its bit pattern under unchecked arithmetic, and widening to ulong then
                    // fills the upper half with zeros, not ones.
                    wu8 = (uint)((OPDI[OPDI_OFS + 0])
                        | (OPDI[OPDI_OFS + 1] << 8)
                        | (OPDI[OPDI_OFS + 2] << 16)
                        | (OPDI[OPDI_OFS + 3] << 24));
                    break;
                //5バイトより上は超えるため改造
                case 5:
                    wbuf = (OPDI[OPDI_OFS + 0]);
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 8;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 24;
                    wu8 = wbuf;
                    wbuf = OPDI[OPDI_OFS + 4];
                    // Byte 4 goes into bits 32..39 with nothing above it, since an unsigned field
                    // needs no sign fill.
                    wu8 |= (ulong)wbuf << 32;
                    break;
                case 6:
                    wbuf = (OPDI[OPDI_OFS + 0]);
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 8;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 24;
                    wu8 = wbuf;
                    wbuf = OPDI[OPDI_OFS + 4];
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 5]) << 8;
                    wu8 |= (ulong)wbuf << 32;
                    break;
                case 7:
                    wbuf = (OPDI[OPDI_OFS + 0]);
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 8;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 24;
                    wu8 = wbuf;
                    wbuf = OPDI[OPDI_OFS + 4];
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 5]) << 8;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 6]) << 16;
                    wu8 |= (ulong)wbuf << 32;
                    break;
                case 8:
                    wbuf = (OPDI[OPDI_OFS + 0]);
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 8;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 24;
                    wu8 = wbuf;
                    wbuf = OPDI[OPDI_OFS + 4];
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 5]) << 8;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 6]) << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 7]) << 24;
                    wu8 |= (ulong)wbuf << 32;
                    break;
                // Width 0 and any width outside 1..8 leave wu8 at 0.
                case 0:
                    break;
                default:
                    break;
            }

            return wu8;
        }

        /// <summary>
        /// Reads OPDI_L bytes at OPDI_OFS as an unsigned little-endian 32-bit value; only widths 1
        /// to 4 are read, and any other width, 5..8 included, returns 0 rather than a truncated
        /// value.
        /// </summary>
        public static UInt32 ConvCobolToU4(byte[] OPDI, int OPDI_OFS, int OPDI_L)
        {
            UInt32 wu4 = 0;

            switch (OPDI_L)
            {
                case 1:
                    wu4 = OPDI[OPDI_OFS + 0];
                    break;
                case 2:
                    wu4 = (ushort)(
                          (OPDI[OPDI_OFS + 0])
                        | (OPDI[OPDI_OFS + 1] << 8));
                    break;
                case 3:
                    // Casting each byte to UInt32 before the shift keeps the arithmetic unsigned
                    // throughout.
                    wu4 = (UInt32)((OPDI[OPDI_OFS + 0])
                        | ((UInt32)OPDI[OPDI_OFS + 1] << 8)
                        | ((UInt32)OPDI[OPDI_OFS + 2] << 16));
                    break;
                case 4:
                    wu4 = (UInt32)(OPDI[OPDI_OFS + 0])
                        | ((UInt32)OPDI[OPDI_OFS + 1] << 8)
                        | ((UInt32)OPDI[OPDI_OFS + 2] << 16)
                        | ((UInt32)OPDI[OPDI_OFS + 3] << 24);
                    break;
                default:
                    break;
            }
            return wu4;
        }

        /// <summary>
        /// Packs the string two bytes per char into a zero-padded buffer of at least OPD1_L bytes
        /// and reads one 64-bit half of it through ConvCobolToI8_HL, with LOW_FLAG choosing the
        /// half.
        /// </summary>
        public static long ConvCobolToI8_HL_IMM(string OPD1S, int OPD1_L, bool LOW_FLAG)
        {
            int tOPD1S = OPD1S.Length << 1;
            byte[] tw = new byte[tOPD1S > OPD1_L ? tOPD1S : OPD1_L];
            StringToGetBytes(tw, OPD1S);
            return ConvCobolToI8_HL(tw, 0, OPD1_L, LOW_FLAG);
        }

        /// <summary>
        /// Returns one 64-bit half of an OPDI_L-byte little-endian signed field treated as 128
        /// bits: with LOW_FLAG the half from bytes 0..7, without it the half from bytes 8 onward.
        /// For a 12-byte field the high half is bytes 8..11 read as a sign-extended 4-byte value;
        /// for a 16-byte field it is bytes 8..15 as they stand.
        /// </summary>
        public static long ConvCobolToI8_HL(byte[] OPDI, int OPDI_OFS, int OPDI_L, bool LOW_FLAG)
        {
            long wi8 = 0L;
            uint wbuf = 0;
            switch (OPDI_L)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    // A field of 8 bytes or fewer has no bytes above bit 63, so its high half is
                    // the sign fill of the low half: -1 when the decoded value is negative, else
                    // 0; the single byte FF gives a high half of -1 and a low half of -1.
                    if (!LOW_FLAG)
                    {
                        //Hだった場合は、内容を全部捨てて
                        if (ConvCobolToI8(OPDI, OPDI_OFS, OPDI_L) < 0L)
                            wi8 = -1;
                        else
                            wi8 = 0;
                    }
                    else
                    {
                        // The low half of a narrow field is the field itself, sign-extended.
                        wi8 = ConvCobolToI8(OPDI, OPDI_OFS, OPDI_L);
                    }
                    break;
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    // For fields of 9..16 bytes the low half is always the first 8 bytes taken
                    // raw, and the high half is whatever follows them, sign-extended when it is
                    // shorter than 8 bytes.
                    if (!LOW_FLAG)
                    {
                        //ハイアドレス値切り出し

                        if (OPDI_L == 16)
                        {
                            //オフセットによってワークに展開して計算する。
                            if (OPDI_OFS != 0)
                            {
                                // A full 16-byte field gives 8 high bytes that fill all 64 bits,
                                // so no sign fill is needed; the zero-offset block below reads the
                                // same bytes without the addition.
                                wbuf = OPDI[OPDI_OFS + (8 + 0)];
                                wbuf |= (UInt32)(OPDI[OPDI_OFS + (8 + 1)]) << 8;
                                wbuf |= (UInt32)(OPDI[OPDI_OFS + (8 + 2)]) << 16;
                                wbuf |= (UInt32)(OPDI[OPDI_OFS + (8 + 3)]) << 24;
                                wi8 = wbuf;

                                wbuf = OPDI[OPDI_OFS + (12 + 0)];
                                wbuf |= (UInt32)(OPDI[OPDI_OFS + (12 + 1)]) << 8;
                                wbuf |= (UInt32)(OPDI[OPDI_OFS + (12 + 2)]) << 16;
                                wbuf |= (UInt32)(OPDI[OPDI_OFS + (12 + 3)]) << 24;
                                wi8 |= (long)wbuf << 32;
                            }
                            else
                            {
                                //オフセットが無い場合は、直接計算
                                wbuf = OPDI[(8 + 0)];
                                wbuf |= (UInt32)(OPDI[(8 + 1)]) << 8;
                                wbuf |= (UInt32)(OPDI[(8 + 2)]) << 16;
                                wbuf |= (UInt32)(OPDI[(8 + 3)]) << 24;
                                wi8 = wbuf;
                                wbuf = OPDI[(12 + 0)];
                                wbuf |= (UInt32)(OPDI[(12 + 1)]) << 8;
                                wbuf |= (UInt32)(OPDI[(12 + 2)]) << 16;
                                wbuf |= (UInt32)(OPDI[(12 + 3)]) << 24;
                                wi8 |= (long)wbuf << 32;
                            }
                        }
                        else
                        {
                            // 8バイトを超えているがハイアドレスの場合は、先頭の8バイトを除いた残りを変換する。
                            wi8 = ConvCobolToI8(OPDI, OPDI_OFS + 8, OPDI_L - 8);
                        }
                    }
                    else
                    {
                        //固定で前半8バイトを切り出し
                        if (OPDI_OFS != 0)
                        {
                            //オフセットによってワークに展開して計算する。
                            wbuf = OPDI[OPDI_OFS + 0];
                            wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 8;
                            wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 16;
                            wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 24;
                            // The low half is the raw bit pattern of bytes 0..7, so a set top bit
                            // in byte 7 makes wi8 negative.
                            wi8 = wbuf;
                            wbuf = OPDI[OPDI_OFS + 4];
                            wbuf |= (UInt32)(OPDI[OPDI_OFS + 5]) << 8;
                            wbuf |= (UInt32)(OPDI[OPDI_OFS + 6]) << 16;
                            wbuf |= (UInt32)(OPDI[OPDI_OFS + 7]) << 24;
                            wi8 |= (long)wbuf << 32;
                        }
                        else
                        {
                            //オフセットが無い場合は、直接計算
                            wbuf = OPDI[0];
                            wbuf |= (UInt32)(OPDI[1]) << 8;
                            wbuf |= (UInt32)(OPDI[2]) << 16;
                            wbuf |= (UInt32)(OPDI[3]) << 24;
                            wi8 = wbuf;
                            wbuf = OPDI[4];
                            wbuf |= (UInt32)(OPDI[5]) << 8;
                            wbuf |= (UInt32)(OPDI[6]) << 16;
                            wbuf |= (UInt32)(OPDI[7]) << 24;
                            wi8 |= (long)wbuf << 32;
                        }
                    }

                    break;
                // Width 0 and widths outside 1..16 return 0.
                case 0:
                    break;
                default:
                    break;
            }

            return wi8;
        }

        /// <summary>
        /// Unsigned counterpart of ConvCobolToI8_HL_IMM: the string is packed two bytes per char,
        /// then one 64-bit half is read through ConvCobolToU8_HL.
        /// </summary>
        public static ulong ConvCobolToU8_HL_IMM(string OPD1S, int OPD1_L, bool LOW_FLAG)
        {
            int tOPD1S = OPD1S.Length << 1;
            byte[] tw = new byte[tOPD1S > OPD1_L ? tOPD1S : OPD1_L];
            StringToGetBytes(tw, OPD1S);
            return ConvCobolToU8_HL(tw, 0, OPD1_L, LOW_FLAG);
        }

        /// <summary>
        /// Returns one 64-bit half of an OPDI_L-byte little-endian unsigned field treated as 128
        /// bits; LOW_FLAG picks bytes 0..7, and its absence picks the bytes from 8 onward. Width 0
        /// or any width above 16 gives 0.
        /// </summary>
        public static ulong ConvCobolToU8_HL(byte[] OPDI, int OPDI_OFS, int OPDI_L, bool LOW_FLAG)
        {
            ulong wu8 = 0;

            switch (OPDI_L)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    if (!LOW_FLAG)
                    {
                        // An unsigned field of 8 bytes or fewer has nothing above bit 63, so the
                        // high half is zero even when the top byte is set; bytes FF FF FF FF give
                        // high 0 and low 0xFFFFFFFF.
                        wu8 = 0;
                    }
                    else
                    {
                        wu8 = ConvCobolToU8(OPDI, OPDI_OFS, OPDI_L);
                    }
                    break;
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    if (!LOW_FLAG)
                    {     //ハイアドレス値切り出し
                        // The high half is the L-8 bytes after the first eight, zero-extended; a
                        // 12-byte field reads bytes 8..11 as a 4-byte value.
                        wu8 = ConvCobolToU8(OPDI, OPDI_OFS + 8, OPDI_L - 8);
                    }
                    else
                    {
                        // The low half of a wide field is always exactly the first 8 bytes.
                        wu8 = ConvCobolToU8(OPDI, OPDI_OFS, 8);
                    }
                    break;
                case 0:
                    break;
                default:
                    break;
            }
            return wu8;
        }

        /// <summary>
        /// Writes the low OPDO_L bytes of OPDI_VALUE at OPDO_OFS, least significant byte first, and
        /// drops the higher bytes: 0x0102030405 with width 3 writes 05 04 03. Width 0 or any width
        /// outside 1..8 writes nothing.
        /// </summary>
        public static void ConvU8ToCobol(ulong OPDI_VALUE, byte[] OPDO, int OPDO_OFS, int OPDO_L)
        {
            UInt32 wu1, wu2;

            //ワークは4を超えるため、先に直す。
            wu1 = (UInt32)OPDI_VALUE;
            // Bytes 0..3 always come from wu1, the low 32 bits; only widths 5..8 reach into the
            // upper half.
            switch (OPDO_L)
            {
                case 1:
                    OPDO[OPDO_OFS + 0] = (byte)wu1;
                    break;
                case 2:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 0);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 8);
                    break;
                case 3:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 0);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 16);
                    break;
                case 4:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 0);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 24);
                    break;
                case 5:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 0);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 24);
                    // For width 5 the single upper byte is taken straight from bits 32..39 of the
                    // 64-bit value.
                    OPDO[OPDO_OFS + 4] = (byte)(OPDI_VALUE >> 32);
                    break;
                case 6:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 0);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 24);
                    // Widths 6..8 take the upper 32 bits into wu2 and spread them over bytes 4
                    // onward.
                    wu2 = (UInt32)(OPDI_VALUE >> 32);
                    OPDO[OPDO_OFS + 4] = (byte)(wu2 >> 0);
                    OPDO[OPDO_OFS + 5] = (byte)(wu2 >> 8);
                    break;
                case 7:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 0);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 24);
                    wu2 = (UInt32)(OPDI_VALUE >> 32);
                    OPDO[OPDO_OFS + 4] = (byte)(wu2 >> 0);
                    OPDO[OPDO_OFS + 5] = (byte)(wu2 >> 8);
                    OPDO[OPDO_OFS + 6] = (byte)(wu2 >> 16);
                    break;
                case 8:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 0);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 24);
                    wu2 = (UInt32)(OPDI_VALUE >> 32);
                    OPDO[OPDO_OFS + 4] = (byte)(wu2 >> 0);
                    OPDO[OPDO_OFS + 5] = (byte)(wu2 >> 8);
                    OPDO[OPDO_OFS + 6] = (byte)(wu2 >> 16);
                    OPDO[OPDO_OFS + 7] = (byte)(wu2 >> 24);
                    break;
                // Width 0 leaves OPDO unchanged, as do negative widths and widths above 8 through
                // default.
                case 0:
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// 32-bit form of ConvU8ToCobol: writes the low OPDO_L bytes of OPDI_VALUE little-endian
        /// for widths 1..4 and nothing otherwise; 0x11223344 with width 2 writes 44 33.
        /// </summary>
        public static void ConvU4ToCobol(UInt32 OPDI_VALUE, byte[] OPDO, int OPDO_OFS, int OPDO_L)
        {

            switch (OPDO_L)
            {
                // Putting default first changes nothing, since case labels are matched by value,
                // not by position.
                default:
                    break;
                case 1:
                    OPDO[OPDO_OFS + 0] = (byte)OPDI_VALUE;
                    break;
                case 2:
                    OPDO[OPDO_OFS + 0] = (byte)(OPDI_VALUE >> 0);
                    OPDO[OPDO_OFS + 1] = (byte)(OPDI_VALUE >> 8);
                    break;
                case 3:
                    OPDO[OPDO_OFS + 0] = (byte)(OPDI_VALUE >> 0);
                    OPDO[OPDO_OFS + 1] = (byte)(OPDI_VALUE >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(OPDI_VALUE >> 16);
                    break;
                case 4:
                    OPDO[OPDO_OFS + 0] = (byte)(OPDI_VALUE >> 0);
                    OPDO[OPDO_OFS + 1] = (byte)(OPDI_VALUE >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(OPDI_VALUE >> 16);
                    OPDO[OPDO_OFS + 3] = (byte)(OPDI_VALUE >> 24);
                    break;
                case 0:
                    break;
            }
        }

        /// <summary>
        /// Writes one 64-bit half of an OPDO_L-byte little-endian 128-bit field, LOW_FLAG choosing
        /// the half; a full field takes one call with LOW_FLAG set and one without, in either
        /// order, since the two calls touch disjoint bytes.
        /// </summary>
        public static void ConvU8ToCobol_HL(ulong OPDI_VALUE, byte[] OPDO, int OPDO_OFS, int OPDO_L, bool LOW_FLAG)
        {
            switch (OPDO_L)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    // A field of 8 bytes or fewer has no high bytes, so the high half is dropped
                    // and nothing is written.
                    if (!LOW_FLAG)
                    {
                        return;
                    }
                    ConvU8ToCobol(OPDI_VALUE, OPDO, OPDO_OFS, OPDO_L);
                    return;
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    // The high half fills the L-8 bytes after the first eight, keeping only its
                    // low bytes; the value 0x0102 on a 10-byte field writes 02 01 at offsets 8 and
                    // 9.
                    if (!LOW_FLAG)
                    {
                        //ハイアドレス値切り出し
                        ConvU8ToCobol(OPDI_VALUE, OPDO, OPDO_OFS + 8, OPDO_L - 8);
                        return;
                    }

                    //固定で前半8バイトを切り出し
                    ConvU8ToCobol(OPDI_VALUE, OPDO, OPDO_OFS, 8);
                    return;
                // Width 0 returns at once; widths above 16 or below 0 match no case and also write
                // nothing.
                case 0:
                    return;
            }
        }

        /// <summary>
        /// Writes both 64-bit halves of an OPDO_L-byte little-endian field in one call:
        /// OPDI_VALUE_T goes to the first 8 bytes, or the whole field when it is 8 bytes or fewer,
        /// and OPDI_VALUE_F goes to the bytes after them. For a narrow field OPDI_VALUE_F is not
        /// written at all, and widths outside 1..16 write nothing.
        /// </summary>
        public static void ConvU8ToCobol_HL_TF(ulong OPDI_VALUE_T, ulong OPDI_VALUE_F, byte[] OPDO, int OPDO_OFS, int OPDO_L)
        {
            switch (OPDO_L)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    ConvU8ToCobol(OPDI_VALUE_T, OPDO, OPDO_OFS, OPDO_L);
                    return;
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    // The two writes cover bytes 8..L-1 and 0..7, which do not overlap, so their
                    // order has no effect.
                    ConvU8ToCobol(OPDI_VALUE_F, OPDO, OPDO_OFS + 8, OPDO_L - 8);
                    ConvU8ToCobol(OPDI_VALUE_T, OPDO, OPDO_OFS, 8);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Reads OPDI_LENGTH bytes starting at OPDI_OFS + OPDI_ADDOFS as a big-endian
        /// two's-complement integer, sign-extended to 64 bits, so the first byte holds the sign.
        /// Width 0 or any width above 8 gives 0.
        /// </summary>
        public static long ConvCobolToI8_BE(byte[] OPDI, int OPDI_OFS, int OPDI_L, int OPDI_ADDOFS, int OPDI_LENGTH)
        {
            long wi8 = 0L;
            uint wbuf = 0;
            // The extra offset is folded in once, so each index below is relative to the combined
            // start.
            OPDI_OFS += OPDI_ADDOFS;

            switch (OPDI_LENGTH)
            {
                case 1:
                    wi8 = ((sbyte)OPDI[OPDI_OFS]);
                    break;
                // In each case the first byte, cast to sbyte, supplies the sign and the higher
                // bits, and the later bytes add unsigned low bits; bytes FF FE with width 2 give
                // -1 shifted left by 8, which is -256, ORed with 0xFE, which is -2.
                case 2:
                    wi8 = (OPDI[OPDI_OFS + 1])
                        | ((sbyte)OPDI[OPDI_OFS]) << 8;
                    break;
                case 3:
                    wi8 = (OPDI[OPDI_OFS + 2])
                        | (OPDI[OPDI_OFS + 1]) << 8
                        | ((sbyte)OPDI[OPDI_OFS]) << 16;
                    break;
                case 4:
                    wi8 = ((OPDI[OPDI_OFS + 3]))
                        | ((OPDI[OPDI_OFS + 2])) << 8
                        | ((OPDI[OPDI_OFS + 1])) << 16
                        | ((sbyte)OPDI[OPDI_OFS]) << 24;
                    break;
                case 5:
                    wbuf = (OPDI[OPDI_OFS + 4]);
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 8;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 24;
                    wi8 = wbuf;
                    // Byte 0 as sbyte, widened and shifted to bits 32..39, carries the sign
                    // through bits 40..63; the four later bytes sit zero-extended below it.
                    wi8 |= ((long)((sbyte)OPDI[OPDI_OFS]) << 32);
                    break;
                case 6:
                    wbuf = (OPDI[OPDI_OFS + 5]);
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 4]) << 8;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 24;
                    wi8 = wbuf;
                    wbuf = OPDI[OPDI_OFS + 1];
                    wi8 |= ((long)wbuf << 32);
                    // Byte 1 sits unsigned at bits 32..39, and byte 0, sign-extended, fills from
                    // bit 40 up.
                    wi8 |= ((long)((sbyte)OPDI[OPDI_OFS]) << 40);
                    break;
                case 7:
                    wbuf = (OPDI[OPDI_OFS + 6]);
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 5]) << 8;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 4]) << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 24;
                    wi8 = wbuf;
                    wbuf = OPDI[OPDI_OFS + 2];
                    wi8 |= ((long)wbuf << 32);
                    wbuf = OPDI[OPDI_OFS + 1];
                    wi8 |= ((long)wbuf << 40);
                    // Bytes 2 and 1 fill bits 32..47 unsigned; byte 0, sign-extended, supplies
                    // bits 48..63.
                    wi8 |= ((long)((sbyte)OPDI[OPDI_OFS]) << 48);
                    break;
                case 8:
                    // With all 8 bytes the first byte lands in bits 56..63 as is, so its top bit
                    // is the sign and no sbyte cast is needed.
                    wbuf = (OPDI[OPDI_OFS + 7]);
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 6]) << 8;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 5]) << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 4]) << 24;
                    wi8 = wbuf;
                    wbuf = OPDI[OPDI_OFS + 3];
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 8;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 16;
                    wbuf |= ((UInt32)OPDI[OPDI_OFS]) << 24;
                    wi8 |= (long)wbuf << 32;
                    break;
                case 0:
                    break;
                default:
                    break;
            }
            return wi8;
        }

        /// <summary>
        /// Same big-endian signed decode as ConvCobolToI8_BE, reading OPDI_LENGTH bytes from
        /// OPDI_OFS with no extra offset; bytes 80 00 00 with width 3 give -8388608, and width 0 or
        /// any width above 8 gives 0.
        /// </summary>
        public static long ConvCobolToI8_BE2(byte[] OPDI, int OPDI_OFS, int OPDI_LENGTH)
        {
            long wi8 = 0L;
            uint wbuf = 0;

            switch (OPDI_LENGTH)
            {
                case 1:
                    wi8 = ((sbyte)OPDI[OPDI_OFS + 0]);
                    break;
                case 2:
                    wi8 = OPDI[OPDI_OFS + 1]
                        | ((sbyte)OPDI[OPDI_OFS + 0]) << 8;
                    break;
                case 3:
                    wi8 = OPDI[OPDI_OFS + 2]
                        | (OPDI[OPDI_OFS + 1]) << 8
                        | ((sbyte)OPDI[OPDI_OFS + 0]) << 16;
                    break;
                case 4:
                    wi8 = OPDI[OPDI_OFS + 3]
                        | ((OPDI[OPDI_OFS + 2])) << 8
                        | ((OPDI[OPDI_OFS + 1])) << 16
                        | ((sbyte)OPDI[OPDI_OFS + 0]) << 24;
                    break;
                case 5:
                    wbuf = OPDI[OPDI_OFS + 4];
                    wbuf |= (UInt32)OPDI[OPDI_OFS + 3] << 8;
                    wbuf |= (UInt32)OPDI[OPDI_OFS + 2] << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 1]) << 24;
                    wi8 = wbuf;
                    wi8 |= ((long)((sbyte)OPDI[OPDI_OFS + 0]) << 32);
                    break;
                case 6:
                    wbuf = OPDI[OPDI_OFS + 5];
                    wbuf |= (UInt32)OPDI[OPDI_OFS + 4] << 8;
                    wbuf |= (UInt32)OPDI[OPDI_OFS + 3] << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 2]) << 24;
                    wi8 = wbuf;
                    wbuf = OPDI[OPDI_OFS + 1];
                    wi8 |= (long)wbuf << 32;
                    wi8 |= ((long)((sbyte)OPDI[OPDI_OFS]) << 40);
                    break;
                case 7:
                    wbuf = OPDI[OPDI_OFS + 6];
                    wbuf |= (UInt32)OPDI[OPDI_OFS + 5] << 8;
                    wbuf |= (UInt32)OPDI[OPDI_OFS + 4] << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 3]) << 24;
                    wi8 = wbuf;
                    wbuf = OPDI[OPDI_OFS + 2];
                    wi8 |= (long)wbuf << 32;
                    wbuf = OPDI[OPDI_OFS + 1];
                    wi8 |= (long)wbuf << 40;
                    wi8 |= ((long)((sbyte)OPDI[OPDI_OFS]) << 48);
                    break;
                case 8:
                    wbuf = OPDI[OPDI_OFS + 7];
                    wbuf |= (UInt32)OPDI[OPDI_OFS + 6] << 8;
                    wbuf |= (UInt32)OPDI[OPDI_OFS + 5] << 16;
                    wbuf |= (UInt32)(OPDI[OPDI_OFS + 4]) << 24;
                    wi8 = wbuf;
                    wbuf = OPDI[OPDI_OFS + 3];
                    wbuf |= (UInt32)OPDI[OPDI_OFS + 2] << 8;
                    wbuf |= (UInt32)OPDI[OPDI_OFS + 1] << 16;
                    wbuf |= (UInt32)OPDI[OPDI_OFS + 0] << 24;
                    wi8 |= (long)wbuf << 32;
                    break;
                case 0:
                    break;
                default:
                    break;
            }
            return wi8;
        }

        /// <summary>
        /// Reads OPDI_LENGTH bytes at OPDI_OFS + OPDI_ADDOFS as an unsigned big-endian integer,
        /// zero-extended to 64 bits; bytes 01 02 03 04 05 with width 5 give 0x0102030405. Width 0
        /// and widths above 8 fall out of the switch and return the still-zero wu4.
        /// </summary>
        public static ulong ConvCobolToU8_BE(byte[] OPDI, int OPDI_OFS, int OPDI_L, int OPDI_ADDOFS, int OPDI_LENGTH)
        {
            UInt32 wu4 = 0;
            OPDI_OFS += OPDI_ADDOFS;

            switch (OPDI_LENGTH)
            {
                case 1:
                    // One byte needs no assembly and is returned as is.
                    return (OPDI[OPDI_OFS + 0]);
                case 2:
                    wu4 = (UInt32)((OPDI[OPDI_OFS + 1])
                                 | (OPDI[OPDI_OFS + 0]) << 8);
                    break;
                case 3:
                    wu4 = (UInt32)((OPDI[OPDI_OFS + 2])
                                | (OPDI[OPDI_OFS + 1]) << 8
                                | (OPDI[OPDI_OFS + 0]) << 16);
                    break;
                case 4:
                    // When the first byte is 0x80 or above the shifted int is negative; the UInt32
                    // cast keeps the bit pattern under unchecked arithmetic, and the return widens
                    // it with zeros.
                    wu4 = (UInt32)((OPDI[OPDI_OFS + 3])
                                 | (OPDI[OPDI_OFS + 2]) << 8
                                 | (OPDI[OPDI_OFS + 1]) << 16
                                 | (OPDI[OPDI_OFS + 0]) << 24);
                    break;
                case 5:
                    wu4 = (UInt32)((OPDI[OPDI_OFS + 4])
                                 | ((OPDI[OPDI_OFS + 3])) << 8
                                 | ((OPDI[OPDI_OFS + 2])) << 16
                                 | ((OPDI[OPDI_OFS + 1])) << 24);

                    // The first byte becomes bits 32..39, above the four later bytes held in wu4.
                    UInt32 buf1 = (byte)(OPDI[OPDI_OFS + 0]);
                    return (ulong)wu4 | (((ulong)buf1) << 32);
                case 6:
                    wu4 = (UInt32)((OPDI[OPDI_OFS + 5])
                                 | ((OPDI[OPDI_OFS + 4])) << 8
                                 | ((OPDI[OPDI_OFS + 3])) << 16
                                 | ((OPDI[OPDI_OFS + 2])) << 24);

                    ulong wu8 = wu4;
                    wu4 = (UInt32)((OPDI[OPDI_OFS + 1])
                                 | ((OPDI[OPDI_OFS + 0])) << 8);
                    // The first two bytes, most significant first, become bits 32..47 of the
                    // result.
                    return wu8 | ((ulong)wu4 << 32);
                case 7:
                    wu4 = (UInt32)((OPDI[OPDI_OFS + 6])
                                 | ((OPDI[OPDI_OFS + 5])) << 8
                                 | ((OPDI[OPDI_OFS + 4])) << 16
                                 | ((OPDI[OPDI_OFS + 3])) << 24);

                    ulong wu9 = wu4;
                    wu4 = (UInt32)((OPDI[OPDI_OFS + 2])
                                 | ((OPDI[OPDI_OFS + 1])) << 8
                                 | ((OPDI[OPDI_OFS + 0])) << 16);
                    return wu9 | ((ulong)wu4 << 32);
                case 8:
                    uint wul1 = (UInt32)((OPDI[OPDI_OFS + 7])
                                 | ((OPDI[OPDI_OFS + 6])) << 8
                                 | ((OPDI[OPDI_OFS + 5])) << 16
                                 | ((OPDI[OPDI_OFS + 4])) << 24);

                    ulong wu10 = wul1;

                    uint wul2 = (UInt32)((OPDI[OPDI_OFS + 3])
                                 | ((OPDI[OPDI_OFS + 2])) << 8
                                 | ((OPDI[OPDI_OFS + 1])) << 16
                                 | ((OPDI[OPDI_OFS + 0])) << 24);
                    // The first four bytes make the upper 32 bits and the last four the lower 32.
                    return wu10 | (((ulong)wul2) << 32);
            }
            return wu4;
        }

        /// <summary>
        /// Same unsigned big-endian decode as ConvCobolToU8_BE without the extra offset:
        /// OPDI_LENGTH bytes at OPDI_OFS, zero-extended; width 0 or any width above 8 returns 0.
        /// </summary>
        public static ulong ConvCobolToU8_BE2(byte[] OPDI, int OPDI_OFS, int OPDI_LENGTH)
        {
            uint wu4 = 0;

            switch (OPDI_LENGTH)
            {
                case 1:
                    return (OPDI[OPDI_OFS + 0]);
                case 2:
                    wu4 = (uint)(OPDI[OPDI_OFS + 1]
                        | OPDI[OPDI_OFS + 0] << 8);
                    break;
                case 3:
                    wu4 = (uint)(OPDI[OPDI_OFS + 2]
                        | (OPDI[OPDI_OFS + 1]) << 8
                        | (OPDI[OPDI_OFS + 0]) << 16);
                    break;
                case 4:
                    wu4 = (uint)(OPDI[OPDI_OFS + 3]
                        | (OPDI[OPDI_OFS + 2]) << 8
                        | (OPDI[OPDI_OFS + 1]) << 16
                        | (OPDI[OPDI_OFS + 0]) << 24);
                    break;
                case 5:
                    wu4 = (uint)(OPDI[OPDI_OFS + 4]
                        | (OPDI[OPDI_OFS + 3]) << 8
                        | (OPDI[OPDI_OFS + 2]) << 16
                        | (OPDI[OPDI_OFS + 1]) << 24);
                    ulong wu1 = wu4;
                    wu4 = OPDI[OPDI_OFS + 0];
                    // Bits 32..39 come from the first byte; the four later bytes are already in
                    // wu1.
                    return wu1 | ((ulong)wu4 << 32);
                case 6:
                    wu4 = (uint)(OPDI[OPDI_OFS + 5]
                        | (OPDI[OPDI_OFS + 4]) << 8
                        | (OPDI[OPDI_OFS + 3]) << 16
                        | (OPDI[OPDI_OFS + 2]) << 24);
                    ulong wu2 = wu4;
                    wu4 = (uint)(OPDI[OPDI_OFS + 1]
                        | OPDI[OPDI_OFS + 0] << 8);
                    return wu2 | ((ulong)wu4 << 32);
                case 7:
                    wu4 = (uint)(OPDI[OPDI_OFS + 6]
                        | OPDI[OPDI_OFS + 5] << 8
                        | OPDI[OPDI_OFS + 4] << 16
                        | OPDI[OPDI_OFS + 3] << 24);
                    ulong wu3 = wu4;
                    wu4 = (uint)(OPDI[OPDI_OFS + 2]
                        | OPDI[OPDI_OFS + 1] << 8
                        | OPDI[OPDI_OFS + 0] << 16);
                    return wu3 | ((ulong)wu4 << 32);
                case 8:
                    uint wu4a = (uint)(OPDI[OPDI_OFS + 7]
                        | OPDI[OPDI_OFS + 6] << 8
                        | OPDI[OPDI_OFS + 5] << 16
                        | OPDI[OPDI_OFS + 4] << 24);
                    ulong wu4b = wu4a;
                    uint wu4c = (uint)(OPDI[OPDI_OFS + 3]
                        | OPDI[OPDI_OFS + 2] << 8
                        | OPDI[OPDI_OFS + 1] << 16
                        | OPDI[OPDI_OFS + 0] << 24);
                    return (wu4b | (((ulong)wu4c) << 32));
            }
            return wu4;
        }

        /// <summary>
        /// Reads 1..4 bytes at OPDI_OFS as an unsigned big-endian 32-bit value, so bytes 12 34 with
        /// width 2 give 0x1234; any other width returns 0.
        /// </summary>
        public static UInt32 ConvCobolToU4_BE2(byte[] OPDI, int OPDI_OFS, int OPDI_LENGTH)
        {
            switch (OPDI_LENGTH)
            {
                case 1:
                    return (OPDI[OPDI_OFS + 0]);
                case 2:
                    return (UInt32)(OPDI[OPDI_OFS + 1]
                        | OPDI[OPDI_OFS + 0] << 8);
                case 3:
                    return (UInt32)(OPDI[OPDI_OFS + 2]
                        | (OPDI[OPDI_OFS + 1]) << 8
                        | (OPDI[OPDI_OFS + 0]) << 16);
                case 4:
                    return (UInt32)(OPDI[OPDI_OFS + 3]
                        | (OPDI[OPDI_OFS + 2]) << 8
                        | (OPDI[OPDI_OFS + 1]) << 16
                        | (OPDI[OPDI_OFS + 0]) << 24);
            }
            return 0;
        }

        /// <summary>
        /// Writes the low OPDO_LENGTH bytes of OPDI_VALUE at OPDO_OFS + OPDO_ADDOFS, most
        /// significant of them first, and drops any higher bytes; 0x0102030405 with width 3 writes
        /// 03 04 05. Width 0 or any width outside 1..8 writes nothing.
        /// </summary>
        public static void ConvU8ToCobol_BE(ulong OPDI_VALUE, byte[] OPDO, int OPDO_OFS, int OPDO_L, int OPDO_ADDOFS, int OPDO_LENGTH)
        {
            UInt32 wu1, wu2;

            wu1 = (UInt32)OPDI_VALUE;
            // Folding the extra offset in once makes each index below relative to the combined
            // start.
            OPDO_OFS += OPDO_ADDOFS;

            switch (OPDO_LENGTH)
            {
                default:
                    break;
                case 1:
                    OPDO[OPDO_OFS + 0] = (byte)wu1;
                    break;
                case 2:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 0);
                    break;
                case 3:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 0);
                    break;
                case 4:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 24);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 0);
                    break;
                case 5:
                    // Width 5 takes its first byte from bits 32..39 of the 64-bit value, since wu1
                    // holds only the low 32 bits.
                    OPDO[OPDO_OFS + 0] = (byte)(OPDI_VALUE >> 32);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 24);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 4] = (byte)(wu1 >> 0);
                    break;
                case 6:
                    // The upper bytes come from wu2, the value's high 32 bits, and are written
                    // ahead of the four bytes of wu1.
                    wu2 = (UInt32)(OPDI_VALUE >> 32);
                    OPDO[OPDO_OFS + 0] = (byte)(wu2 >> 8);
                    OPDO[OPDO_OFS + 1] = (byte)(wu2 >> 0);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 24);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 4] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 5] = (byte)(wu1 >> 0);
                    break;
                case 7:
                    wu2 = (UInt32)(OPDI_VALUE >> 32);
                    OPDO[OPDO_OFS + 0] = (byte)(wu2 >> 16);
                    OPDO[OPDO_OFS + 1] = (byte)(wu2 >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(wu2 >> 0);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 24);
                    OPDO[OPDO_OFS + 4] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 5] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 6] = (byte)(wu1 >> 0);
                    break;
                case 8:
                    wu2 = (UInt32)(OPDI_VALUE >> 32);
                    OPDO[OPDO_OFS + 0] = (byte)(wu2 >> 24);
                    OPDO[OPDO_OFS + 1] = (byte)(wu2 >> 16);
                    OPDO[OPDO_OFS + 2] = (byte)(wu2 >> 8);
                    OPDO[OPDO_OFS + 3] = (byte)(wu2 >> 0);
                    OPDO[OPDO_OFS + 4] = (byte)(wu1 >> 24);
                    OPDO[OPDO_OFS + 5] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 6] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 7] = (byte)(wu1 >> 0);
                    break;
                case 0:
                    return;
            }

        }

        /// <summary>
        /// Same big-endian write as ConvU8ToCobol_BE without the extra offset: the low OPDO_LENGTH
        /// bytes of OPDI_VALUE, most significant first, at OPDO_OFS; 0x0A0B with width 4 writes 00
        /// 00 0A 0B. Widths outside 1..8 write nothing.
        /// </summary>
        public static void ConvU8ToCobol_BE2(ulong OPDI_VALUE, byte[] OPDO, int OPDO_OFS, int OPDO_LENGTH)
        {
            UInt32 wu1, wu2;

            wu1 = (UInt32)OPDI_VALUE;
            switch (OPDO_LENGTH)
            {
                default:
                    break;
                case 1:
                    OPDO[OPDO_OFS + 0] = (byte)wu1;
                    break;
                case 2:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 0);
                    break;
                case 3:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 0);
                    break;
                case 4:
                    OPDO[OPDO_OFS + 0] = (byte)(wu1 >> 24);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 0);
                    break;
                case 5:
                    OPDO[OPDO_OFS + 0] = (byte)(OPDI_VALUE >> 32);
                    OPDO[OPDO_OFS + 1] = (byte)(wu1 >> 24);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 4] = (byte)(wu1 >> 0);
                    break;
                case 6:
                    wu2 = (UInt32)(OPDI_VALUE >> 32);
                    OPDO[OPDO_OFS + 0] = (byte)(wu2 >> 8);
                    OPDO[OPDO_OFS + 1] = (byte)(wu2 >> 0);
                    OPDO[OPDO_OFS + 2] = (byte)(wu1 >> 24);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 4] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 5] = (byte)(wu1 >> 0);
                    break;
                case 7:
                    wu2 = (UInt32)(OPDI_VALUE >> 32);
                    OPDO[OPDO_OFS + 0] = (byte)(wu2 >> 16);
                    OPDO[OPDO_OFS + 1] = (byte)(wu2 >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(wu2 >> 0);
                    OPDO[OPDO_OFS + 3] = (byte)(wu1 >> 24);
                    OPDO[OPDO_OFS + 4] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 5] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 6] = (byte)(wu1 >> 0);
                    break;
                case 8:
                    wu2 = (UInt32)(OPDI_VALUE >> 32);
                    OPDO[OPDO_OFS + 0] = (byte)(wu2 >> 24);
                    OPDO[OPDO_OFS + 1] = (byte)(wu2 >> 16);
                    OPDO[OPDO_OFS + 2] = (byte)(wu2 >> 8);
                    OPDO[OPDO_OFS + 3] = (byte)(wu2 >> 0);
                    OPDO[OPDO_OFS + 4] = (byte)(wu1 >> 24);
                    OPDO[OPDO_OFS + 5] = (byte)(wu1 >> 16);
                    OPDO[OPDO_OFS + 6] = (byte)(wu1 >> 8);
                    OPDO[OPDO_OFS + 7] = (byte)(wu1 >> 0);
                    break;
                case 0:
                    return;
            }
        }

        /// <summary>
        /// 32-bit big-endian write: the low OPDO_LENGTH bytes of OPDI_VALUE, most significant
        /// first, for widths 1..4, so 0x11223344 with width 2 writes 33 44; other widths write
        /// nothing.
        /// </summary>
        public static void ConvU4ToCobol_BE2(UInt32 OPDI_VALUE, byte[] OPDO, int OPDO_OFS, int OPDO_LENGTH)
        {
            switch (OPDO_LENGTH)
            {
                default:
                    break;
                case 1:
                    OPDO[OPDO_OFS + 0] = (byte)OPDI_VALUE;
                    break;
                case 2:
                    OPDO[OPDO_OFS + 0] = (byte)(OPDI_VALUE >> 8);
                    OPDO[OPDO_OFS + 1] = (byte)(OPDI_VALUE >> 0);
                    break;
                case 3:
                    OPDO[OPDO_OFS + 0] = (byte)(OPDI_VALUE >> 16);
                    OPDO[OPDO_OFS + 1] = (byte)(OPDI_VALUE >> 8);
                    OPDO[OPDO_OFS + 2] = (byte)(OPDI_VALUE >> 0);
                    break;
                case 4:
                    OPDO[OPDO_OFS + 0] = (byte)(OPDI_VALUE >> 24);
                    OPDO[OPDO_OFS + 1] = (byte)(OPDI_VALUE >> 16);
                    OPDO[OPDO_OFS + 2] = (byte)(OPDI_VALUE >> 8);
                    OPDO[OPDO_OFS + 3] = (byte)(OPDI_VALUE >> 0);
                    break;
                case 0:
                    break;
            }
        }

        /// <summary>
        /// Writes OPDI_VALUE as the 8-byte slice numbered PART_NUMBER of a little-endian field of
        /// OPDO_L bytes, where part MAX_PART_NUMBER is the lowest 8 bytes and each lower part
        /// number sits 8 bytes further in. The slice starts 8 × (MAX_PART_NUMBER − PART_NUMBER)
        /// bytes past OPDO_OFS.
        /// </summary>
        public static void ConvU8ToCobol_POS(ulong OPDI_VALUE, byte[] OPDO, int OPDO_OFS, int OPDO_L, int MAX_PART_NUMBER, int PART_NUMBER)
        {

            //最大パートを1とした時の最小１に設定
            int wbsot2spec = (MAX_PART_NUMBER - PART_NUMBER) << 3;

            //位置取得アドレス
            int waddofs = wbsot2spec;
            // The same byte count serves as both the room check and the write offset;
            // MAX_PART_NUMBER 2, PART_NUMBER 1 and OPDO_L 12 give 8, so the value's low 4 bytes go
            // to offsets 8..11, while PART_NUMBER 2 gives 0 and writes all 8 bytes at offset 0.
            ConvU8ToCobol_POS_V2(OPDI_VALUE, OPDO, OPDO_OFS, OPDO_L, wbsot2spec, waddofs);

            return;
        }

        /// <summary>
        /// Writes up to 8 little-endian bytes of OPDI_VALUE at OPDO_OFS + waddofs, but only as many
        /// as the field has past wbot2spec bytes; wbot2spec measures the room and waddofs places
        /// the write.
        /// </summary>
        public static void ConvU8ToCobol_POS_V2(ulong OPDI_VALUE, byte[] OPDO, int OPDO_OFS, int OPDO_L, int wbot2spec, int waddofs)
        {
            // A slice that starts at or past the field's end has no bytes to write, so the call
            // does nothing; OPDO_L 8 with wbot2spec 8 returns here.
            if (OPDO_L <= wbot2spec)
            {
                return;
            }

            // The count is clamped to 8 because a count above 8 would make ConvU8ToCobol write
            // nothing; OPDO_L 20 with wbot2spec 8 leaves 12 and writes 8, and with wbot2spec 16 it
            // writes 4.
            int tcp = (OPDO_L - wbot2spec) >= 8 ? 8 : (OPDO_L - wbot2spec);
            ConvU8ToCobol(OPDI_VALUE, OPDO, OPDO_OFS + waddofs, tcp);

            return;
        }

        public static void StringToGetBytes(byte[] bb, string s)
        {
            int d = 0;
            int sod = 0;
            // Lengths 1..8 jump into an unrolled run; longer strings and the empty string take the
            // loop at L_X.
            switch (s.Length)
            {
                case 1:
                    goto L_1;
                case 2:
                    goto L_2;
                case 3:
                    goto L_3;
                case 4:
                    goto L_4;
                case 5:
                    goto L_5;
                case 6:
                    goto L_6;
                case 7:
                    goto L_7;
                case 8:
                    goto L_8;
                default:
                    goto L_X;
            }
        // Each label copies one char and falls through to the next, so entering at L_n copies
        // exactly n chars, with sod advancing after each high byte.
        L_8:
            bb[d++] = (byte)(s[sod]);
            bb[d++] = (byte)(s[sod++] >> 8);
        L_7:
            bb[d++] = (byte)(s[sod]);
            bb[d++] = (byte)(s[sod++] >> 8);
        L_6:
            bb[d++] = (byte)(s[sod]);
            bb[d++] = (byte)(s[sod++] >> 8);
        L_5:
            bb[d++] = (byte)(s[sod]);
            bb[d++] = (byte)(s[sod++] >> 8);
        L_4:
            bb[d++] = (byte)(s[sod]);
            bb[d++] = (byte)(s[sod++] >> 8);
        L_3:
            bb[d++] = (byte)(s[sod]);
            bb[d++] = (byte)(s[sod++] >> 8);
        L_2:
            bb[d++] = (byte)(s[sod]);
            bb[d++] = (byte)(s[sod++] >> 8);
        L_1:
            bb[d++] = (byte)(s[sod]);
            bb[d] = (byte)(s[sod++] >> 8);
            return;
        // The general path does the same copy in a loop with its own index, for zero chars or for
        // more than eight.
        L_X:
            sod = s.Length;
            int wd = 0;
            char wc;
            for (int i = 0; i < sod; i++)
            {
                wc = s[i];
                bb[wd++] = (byte)(wc);
                bb[wd++] = (byte)(wc >> 8);
            }

            return;
        }

        /// <summary>
        /// Lays imm0..imm4 out as one big-endian number of OPDI_L bytes in a new array: imm4 fills
        /// the last 8 bytes, imm3 the 8 before, and so on, with the leading word cut to OPDI_L mod
        /// 8 bytes when the width is not a multiple of 8. Words that do not fit are ignored, so
        /// OPDI_L 12 uses only imm3 and imm4, and OPDI_L 0 returns an empty array.
        /// </summary>
        public static byte[] ImmToBytes_INLINE(ulong imm0, ulong imm1, ulong imm2, ulong imm3, ulong imm4, int OPDI_L)
        {
            byte[] attr;
            int p2;
            int i, i2;
            ulong[] values = { imm0, imm1, imm2, imm3, imm4 };

            attr = new byte[OPDI_L];

            // p2 is the first word used: five minus the number of 8-byte chunks, rounded up;
            // OPDI_L 12 needs 2 chunks and starts at imm3, and OPDI_L 40 starts at imm0, while
            // above 40 p2 goes negative and values[p2] throws.
            p2 = values.Length - ((OPDI_L + 7) >> 3);
            i = 0;
            // A partial leading chunk takes only the low i2 bytes of its word, written big-endian
            // at the array's start; OPDI_L 12 writes the low 4 bytes of imm3 to bytes 0..3.
            i2 = OPDI_L & 7;
            if (i2 > 0)
            {
                ConvU8ToCobol_BE2(values[p2++], attr, i, i2);
                i += i2;
            }
            i2 = values.Length;
            // Each remaining word fills 8 bytes in turn until imm4 has been written, ending
            // exactly at OPDI_L; OPDI_L 12 puts imm4 at bytes 4..11.
            while (p2 < i2)
            {
                ConvU8ToCobol_BE2(values[p2++], attr, i, 8);
                i += 8;
            }
            return attr;
        }
    } // public static class CONVCOB
}     // namespace Pelvitia.COBOL.Runtime.OmeLib
