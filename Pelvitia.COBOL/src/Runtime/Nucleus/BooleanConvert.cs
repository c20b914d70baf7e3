/*
 * Converts COBOL boolean data between packed bit fields and a one-byte-per-bit character form, and
 * copies bit fields between differently aligned positions. A bit field is given as a COBOLData
 * block and offset, a length in bits, and a starting bit offset inside its first byte counted from
 * the most significant bit. JMP2IBEB unpacks bits into '0'/'1' bytes. JMP2EBIB and JMP2ABIB pack
 * the low bit of each character byte, with JMP2ABIB repeating the characters as a pattern.
 * JMP2IBIB moves bits from one field into another. All four write straight into the caller's
 * buffers, share only the read-only mask tables below, and return 0.
 */
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Nucleus
{
    public sealed class BooleanConvert
    {
        /// <summary>
        /// ZCJUGBIT picks the low bit of a character byte, which is 1 for '1' (0x31) and 0 for '0'
        /// (0x30). In the tables, ZCBITTB1[n] is the single bit n places below the most significant
        /// bit, ZCBITTB2[n] keeps the low n+1 bits and ZCBITTB3[n] keeps the high n+1 bits. So
        /// ZCBITTB3[p-1] | ZCBITTB2[k-1] preserves p leading and k trailing bits of a byte and
        /// clears the rest.
        /// </summary>
        private const byte ZCJUGBIT = 0x01;

        // Bit Mask - Table 1 - used for Bit Level Manipulation
        private static readonly byte[] ZCBITTB1 = { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };

        // Bit Mask - Table 2 - used for Bit Level Manipulation
        private static readonly byte[] ZCBITTB2 = { 0x01, 0x03, 0x07, 0x0F, 0x1F, 0x3F, 0x7F, 0xFF };

        // Bit Mask - Table 3 - used for Bit Level Manipulation
        private static readonly byte[] ZCBITTB3 = { 0x80, 0xC0, 0xE0, 0xF0, 0xF8, 0xFC, 0xFE, 0xFF };

        /// <summary>
        /// The constructor is private and every member is static, so the class cannot be
        /// instantiated from outside.
        /// </summary>
        private BooleanConvert()
        { }

        /// <summary>
        /// Unpacks zvibsiz bits of zaibdata, starting zvibrp bits below the most significant bit of
        /// its first byte, into zvebsiz bytes of zaebdata, writing '1' or '0' per bit. Bits past
        /// the receiver size are dropped, and receiver bytes past the source bits are filled with
        /// '0'. A zero receiver size writes nothing. Source bits are taken in chunks of up to 32
        /// through a four-byte window, so each bit can be read from the Int32 sign bit.
        /// </summary>
        public static int JMP2IBEB(ILI zaili, COBOLData zaibdata, int zvibsiz, int zvibrp, COBOLData zaebdata, int zvebsiz, int zvebdummy2)
        {
            byte[] bibuf = zaibdata.Block;
            int bioffset = zaibdata.Offset;
            byte[] bebuf = zaebdata.Block;
            int beoffset = zaebdata.Offset;

            int i1, i2;
            int w1;
            int i3, i5;
            int f1, f2, w2;
            byte[] u1Work = new byte[4];

            if (zvebsiz != (byte)0x00)
            {               // IF-1:

                // i1 and i2 count the source bits and receiver bytes still to handle. f1 is the
                // bit offset still to skip, and only the first chunk has one. f2 indexes the next
                // source byte and w2 the next receiver byte.
                i1 = zvibsiz;
                i2 = zvebsiz;
                f1 = zvibrp;
                f2 = 0x00;
                w2 = 0x00;
                byte h0 = (byte)'0';
                byte h1 = (byte)'1';
                // WHILE START:
                while (i1 > 0
                    && i2 > 0)
                {
                    // IF-2:
                    if (f1 + i1 >= 32)
                    {
                        // With 32 or more bits from the current offset, the window takes four
                        // whole bytes, stored in reverse. BitConverter reads in the machine's byte
                        // order, so on a little-endian machine u1Work[3] is the high byte and the
                        // first source bit lands in the sign bit. f2 then moves four bytes on.
                        u1Work[0] = bibuf[bioffset + f2 + 3];
                        u1Work[1] = bibuf[bioffset + f2 + 2];
                        u1Work[2] = bibuf[bioffset + f2 + 1];
                        u1Work[3] = bibuf[bioffset + f2 + 0];
                        w1 = 32;
                        f2 += 4;
                    }
                    else
                    {
                        // Fewer than 32 bits remain, so the window is cleared and only the i3 =
                        // ceil((f1 + i1) / 8) bytes holding the field are loaded, and nothing past
                        // it is read. For example, f1 = 3 and i1 = 10 give i3 = 2 and w1 = 13. f2
                        // is not advanced because this chunk finishes the loop: afterwards i1 or
                        // i2 reaches 0.
                        ByteBlock.Set(u1Work, (Byte)(0x0), 0x04);

                        i3 = (f1 + i1 + 7) / 8;
                        if (i3 >= 1)
                        {
                            u1Work[3] = bibuf[bioffset + f2 + 0];
                        }
                        if (i3 >= 2)
                        {
                            u1Work[2] = bibuf[bioffset + f2 + 1];
                        }
                        if (i3 >= 3)
                        {
                            u1Work[1] = bibuf[bioffset + f2 + 2];
                        }
                        if (i3 >= 4)
                        {
                            u1Work[0] = bibuf[bioffset + f2 + 3];
                        }

                        w1 = f1 + i1;
                    }
                    // IF-2 END

                    if (f1 != 0)
                    {               // IF-3:
                        // Each doubling shifts the window left by one bit, dropping the f1 bits
                        // that precede the field. w1 loses those bits, and f1 is cleared so that
                        // later chunks, which start on a byte boundary, are not shifted.
                        for (int i0 = 1; i0 <= f1; i0++) //:
                        {
                            int work1 = System.BitConverter.ToInt32(u1Work, (int)0);
                            work1 = work1 * 2;
                            ByteBlock.Copy(u1Work, System.BitConverter.GetBytes(work1), u1Work.Length);
                        } // FOR END;
                        w1 = w1 - f1;
                        f1 = 0x00;
                    }
                    // IF-3 END:

                    if (w1 > i2)
                    {               // W1 > I2:
                        // Caps the chunk so no more characters are produced than the receiver has
                        // room for.
                        w1 = i2;
                    }
                    // IF END:

                    for (i5 = w2 + w1 - 1; w2 <= i5; w2++)
                    {
                        // A negative Int32 means the top bit of the window is 1. After each
                        // character is written, the window is shifted left so the next bit moves
                        // into the sign position. The loop runs w1 times and leaves w2 at the next
                        // free receiver byte.
                        if (System.BitConverter.ToInt32(u1Work, (int)0) < 0)
                        {
                            ByteBlock.Set(bebuf, beoffset + w2, h1, (int)0x01);
                        }
                        else
                        {
                            ByteBlock.Set(bebuf, beoffset + w2, h0, (int)0x01);
                        }


                        int work2 = System.BitConverter.ToInt32(u1Work, (int)0);
                        work2 = work2 << 1;
                        ByteBlock.Copy(u1Work, System.BitConverter.GetBytes(work2), u1Work.Length);
                    }
                    // Both counts drop by the bits just written, and the loop ends once the source
                    // or the receiver is used up.
                    i1 = i1 - w1;
                    i2 = i2 - w1;
                }
                // WHILE STOP:

                if (i2 != 0)
                {               // I2 != 0:
                    // Receiver bytes with no source bit get '0'. Example: zvibrp = 3, zvibsiz = 5,
                    // zvebsiz = 8 loads one byte and shifts it 3 bits. It then writes 5 characters
                    // for the byte's low five bits and fills the last 3 receiver bytes with '0'.
                    ByteBlock.Set(bebuf, beoffset + w2, h0, i2);
                }
                // IF END:
            }
            // IF-1 END:

            return 0;
        }

        /// <summary>
        /// Packs characters into a bit field. The low bit of each of the zvebsiz bytes of zaebdata
        /// becomes one bit of the zvibsiz-bit field in zaibdata, which starts zvibrp bits below the
        /// most significant bit. Field bits with no source character are cleared and surplus
        /// characters are ignored. Bits of the first and last bytes that lie outside the field keep
        /// their values, and a zero field size changes nothing. The work runs as a leading partial
        /// byte, whole bytes, a trailing partial group, then zero filling.
        /// </summary>
        public static int JMP2EBIB(ILI zaili, COBOLData zaebdata, int zvebsiz, int zvedummy1, COBOLData zaibdata, int zvibsiz, int zvibrp)
        {
            // ┌-------┐     ┌-------┐
            // |  A1   |     | char1 |
            // └-------┘     └-------┘
            // ┌-------┐     ┌───────────┐
            // | ROFS  |     | bit       |
            // └-------┘     └───────────┘
            // ┌-------┐
            // | LEN   |
            // └-------┘

            byte[] bibuf = zaibdata.Block;
            int bioffset = zaibdata.Offset;
            byte[] btobuf = zaebdata.Block;
            int btooffset = zaebdata.Offset;

            if (zvibsiz != (byte)0x00)
            {           // UZUNM→
                // i1 indexes the next source character, i2 the receiver byte being built, i3
                // counts the characters left and i4 the field bits left.
                int i1 = 0x00;
                int i2 = 0x00;
                int i3 = zvebsiz;
                int i4 = zvibsiz;

                if (zvibrp > 0)
                {           // ROFS→

                    int i5 = zvibrp + zvibsiz;
                    byte w1, w2;
                    int i6;

                    // When the field ends inside its first byte, the mask keeps the zvibrp leading
                    // bits and the 8 - i5 trailing bits and clears the field's own bits. This
                    // clearing is needed because bits are later only ORed in. Example: zvibrp = 2
                    // and zvibsiz = 3 give i5 = 5, i6 = 3 and 0xC0 | 0x07 = 0xC7, which clears
                    // 0x38.
                    if (i5 < 8)
                    {
                        i6 = 8 - i5;
                        w2 = (byte)(ZCBITTB3[zvibrp - 1] | ZCBITTB2[i6 - 1]);
                        bibuf[bioffset + i2] &= w2;
                    }
                    else
                    {
                        // The field runs to the end of the byte, so only the leading zvibrp bits
                        // are kept.
                        bibuf[bioffset + i2] &= ZCBITTB3[zvibrp - 1];
                    }

                    i5 = i4;

                    // Fills positions zvibrp through 7 until characters or field bits run out.
                    // Positions not reached stay cleared by the mask above.
                    for (i6 = zvibrp; i6 < 8; i6++)
                    {
                        if (i3 <= 0 || i5 <= 0)
                        {
                            break;
                        }

                        w1 = (byte)(btobuf[btooffset + i1] & ZCJUGBIT);
                        if (w1 == ZCJUGBIT)
                        {
                            bibuf[bioffset + i2] |= ZCBITTB1[i6];
                        }
                        i1++;
                        i3--;
                        i5--;
                    }

                    // i4 loses the 8 - zvibrp bits the first byte holds, or drops to 0 if the
                    // field ended inside it. i2 moves to the next byte in either case.
                    if (i4 < (8 - zvibrp))
                    {
                        i4 = 0x00;
                    }
                    else
                    {
                        i4 = i4 - (8 - zvibrp);
                    }
                    i2++;
                }

                // Handles whole bytes. Each byte is zeroed first because the loop only ORs in the
                // 1 bits.
                while (i3 >= 8 && i4 >= 8)
                {
                    bibuf[bioffset + i2] = 0;
                    for (int i5 = 0x00; i5 < 8; i5++)
                    {
                        byte w4 = (byte)(btobuf[btooffset + i1] & ZCJUGBIT);
                        if (w4 == ZCJUGBIT)
                        {
                            bibuf[bioffset + i2] |= ZCBITTB1[i5];
                        }
                        i1++;
                    }

                    i3 = i3 - 8;
                    i4 = i4 - 8;

                    i2++;
                }

                // Handles a last group shorter than a byte. If fewer than 8 field bits remain,
                // ZCBITTB2[7 - i4] keeps the 8 - i4 low bits that lie past the field end; for
                // example, i4 = 3 keeps 0x1F. Otherwise the whole byte belongs to the field and is
                // zeroed before the remaining characters are ORed in.
                if (i3 > 0 && i4 > 0)
                {               // ZUSMX>0:
                    if (i4 < 8)
                    {
                        bibuf[bioffset + i2] = (byte)(bibuf[bioffset + i2] & ZCBITTB2[7 - i4]);
                    }
                    else
                    {
                        bibuf[bioffset + i2] = 0;
                    }

                    int i5 = i4;
                    for (int i6 = 0x00; i6 < 8; i6++)
                    {
                        if (i3 <= 0x00 || i5 <= 0x00)
                        {
                            break;
                        }

                        byte w4 = (byte)(btobuf[btooffset + i1] & ZCJUGBIT);
                        if (w4 == ZCJUGBIT)
                        {
                            bibuf[bioffset + i2] |= ZCBITTB1[i6];
                        }
                        i1++;
                        i3--;
                        i5--;
                    }

                    if (i4 < 8)
                    {
                        i4 = 0x00;
                    }
                    else
                    {
                        i4 = i4 - 8;
                    }

                    i2++;
                }


                // The characters ran out with whole field bytes still to go, so i4 / 8 bytes are
                // zeroed. For example, 20 bits left clears 2 bytes and leaves i4 = 4.
                if (i4 >= 8)
                {

                    int i5 = i4 / 8;
                    ByteBlock.Set(bibuf, bioffset + i2, (byte)0x00, i5);
                    i2 = i2 + i5;
                    i4 = i4 - i5 * 8;
                }

                // Clears the top i4 bits of the final partial byte, keeping the bits that follow
                // the field.
                if (i4 > 0)
                {

                    bibuf[bioffset + i2] = (byte)(bibuf[bioffset + i2] & ZCBITTB2[7 - i4]);
                }
            }
            // UZUNSO→

            return 0;
        }

        /// <summary>
        /// Copies the zvib1s-bit field at bit offset zvib1p of zaib1dat into the zvib2s-bit field
        /// at bit offset zvib2p of zaib2dat, with offsets counted from the most significant bit. A
        /// longer receiver is padded with 0 bits, and a shorter one takes only the leading source
        /// bits. Receiver bits outside its field in the first and last bytes keep their values, and
        /// a zero receiver size changes nothing. The copy runs as a leading partial byte, whole or
        /// windowed bytes, single bits, then zero fill.
        /// </summary>
        public static int JMP2IBIB(ILI zaili, COBOLData zaib1dat, int zvib1s, int zvib1p, COBOLData zaib2dat, int zvib2s, int zvib2p)
        {
            // ┌-------┐     ┌-------┐
            // |  s1   |     |   d1  |
            // └-------┘     └-------┘
            // ┌-------┐     ┌───────────┐
            // | p1    |     |    p2     |
            // └-------┘     └───────────┘
            // ┌-------┐
            // |  s2   |
            // └-------┘

            byte[] bib1buf = zaib1dat.Block;
            int bio1offset = zaib1dat.Offset;
            byte[] bib2buf = zaib2dat.Block;
            int bio2offset = zaib2dat.Offset;

            int w1, w2, w3, blockcnt, i2, workl, ipos, ik;
            int bcntdif, jp, jpos, jclet, tmpb4, tposl, tposs;
            byte[] bworkbuf = new byte[4];

            if (zvib2s != (byte)0x00)
            {               // IF-1:
                ushort sixteen = 0;
                byte seed_bit = 0;
                byte tempbit = 0;
                byte backup_bit = 0;
                byte nagare = 0;

                ByteBlock.Set(bworkbuf, (Byte)(0x0), 0x04);
                workl = 0x00;
                bcntdif = 0x00;

                i2 = 0x00;
                ipos = 0x00;
                jp = 0x00;
                jclet = 0x00;
                tmpb4 = 0x00;

                // w2 and w1 are the current and end bit positions in the source, and w3 and tmpb4
                // are the same for the receiver, all counted from bit 0 of the first byte. i2 and
                // jp are the 1-based numbers of the current source and receiver bytes.
                w2 = zvib1p;
                w1 = zvib1p + zvib1s;
                w3 = zvib2p;
                tmpb4 = zvib2p + zvib2s;
                jp = 0x01;
                i2 = 0x01;

                if (zvib2p > 0x00)
                {           // p2 > 0
                    seed_bit = (byte)zvib2p;
                    sixteen = 256;      // sixteen = 256

                    // Halving 256 w3 + 1 times gives the weight of receiver bit w3, which is 2^(7
                    // - w3). For w3 = 2 this is 32, the same as ZCBITTB1[2].
                    for (nagare = 1; nagare <= w3 + 1; nagare++)
                    {
                        sixteen /= 2;
                    }

                    // 前準備
                    if (tmpb4 < 8)
                    {
                        // Clears the field's bits in the first receiver byte. It keeps the bits
                        // before zvib2p and, when the field ends inside this byte, the 8 - tmpb4
                        // bits after it.
                        jclet = 8 - tmpb4;
                        tempbit = (byte)(ZCBITTB3[seed_bit - 1] | ZCBITTB2[jclet - 1]);
                        bib2buf[bio2offset] &= tempbit;
                    }
                    else
                    {
                        bib2buf[bio2offset] &= ZCBITTB3[seed_bit - 1];
                    }

                    // jpos is the 1-based source bit inside source byte i2. Matching bits are
                    // summed into backup_bit and ORed into the receiver once afterwards. Fewer
                    // than 8 bits pass through this loop, so the source crosses a byte boundary at
                    // most once, which is why i2 is simply set to 2.
                    jpos = w2 + 1;
                    backup_bit = 0x00;

                    for (nagare = (byte)w3; nagare < 8; nagare++)
                    {
                        if (nagare >= tmpb4)
                        {
                            break;
                        }
                        if (w2 >= w1)
                        {
                            break;
                        }

                        if ((byte)(bib1buf[bio1offset + i2 - 1] & ZCBITTB1[jpos - 1]) == ZCBITTB1[jpos - 1])
                        {
                            backup_bit += (byte)sixteen;
                        }
                        sixteen /= 2;
                        if (jpos >= 8)
                        {
                            jpos = 0x01;
                            i2 = 0x02;
                        }
                        else
                        {
                            jpos = jpos + 1;
                        }
                        w2 = w2 + 1;
                    }

                    bib2buf[bio2offset] |= backup_bit;

                    // The receiver position jumps to the end of the first byte, or to the field
                    // end if that comes sooner. This happens even when the source ran out early,
                    // because the unreached bits were already cleared. jp then moves to the second
                    // receiver byte.
                    if (tmpb4 < 8)
                    {
                        w3 = tmpb4;
                    }
                    else
                    {
                        w3 = 8;
                    }
                    jp = 0x02;
                }

                // bcntdif is the number of source bits left and blockcnt the number of receiver
                // bits left.
                bcntdif = w1 - w2;
                blockcnt = tmpb4 - w3;

                if (bcntdif >= 8 && blockcnt >= 8)
                {               // B2blocksize>=8
                    // With equal offsets, both sides are byte-aligned after the leading byte, so
                    // whole bytes are copied directly. The count is the smaller remaining length
                    // divided by 8; for example, 30 source bits against 50 receiver bits moves 3
                    // bytes.
                    if (zvib1p == zvib2p)
                    {           //P1 = P2
                        if (w1 < tmpb4)
                        {
                            workl = (w1 - w2) / 8;
                        }
                        else
                        {
                            workl = (tmpb4 - w2) / 8;
                        }

                        bcntdif = workl;
                        ByteBlock.Copy(bib2buf, bio2offset + jp - 1, bib1buf, bio1offset + i2 - 1, bcntdif);
                        w2 = (w2) + (workl * 8);
                        w3 = (w3) + (workl * 8);
                        i2 = i2 + bcntdif;
                        jp = jp + bcntdif;

                        bcntdif = w1 - w2;
                        blockcnt = tmpb4 - w3;
                    }
                    else
                    {                       // p1≠p2:
                        // tposl is the bit offset in source byte i2 where the next receiver byte's
                        // bits start. With zvib1p = 5 and zvib2p = 2, the leading byte takes 6
                        // bits and the source resumes at bit 3 of its second byte. With zvib1p = 2
                        // and zvib2p = 5, it takes 3 bits and resumes at bit 5 of the first byte.
                        // With zvib2p = 0, tposl is just zvib1p.
                        if (zvib1p > zvib2p)
                        {
                            tposl = zvib1p - zvib2p;
                        }
                        else
                        {
                            tposl = zvib1p + 8 - zvib2p;
                        }

                        while (bcntdif > 8 && blockcnt >= 8)
                        {     //  B2block_size>=8

                            ByteBlock.Set(bworkbuf, (Byte)(0x0), 4);

                            // Four source bytes are loaded in reverse, as in JMP2IBEB, but only
                            // three receiver bytes are produced. The extra byte is needed because
                            // the shift by tposl below pulls up to 7 bits of the fourth byte into
                            // the third.
                            if ((w1) >= w2 + 32)
                            {           // B2blocksize>32

                                workl = 3;
                                ipos = i2 + workl;
                                bworkbuf[0] = bib1buf[bio1offset + ipos - 1];
                                ipos = ipos - 1;
                                bworkbuf[1] = bib1buf[bio1offset + ipos - 1];
                                ipos = ipos - 1;
                                bworkbuf[2] = bib1buf[bio1offset + ipos - 1];
                                ipos = ipos - 1;
                                bworkbuf[3] = bib1buf[bio1offset + ipos - 1];
                                ipos = workl * 8;
                            }
                            else
                            {                       // B2blocksize<32

                                // With fewer than 32 source bits left, w4 = ceil(bcntdif / 8)
                                // bytes are loaded and one fewer is written. For example, bcntdif
                                // = 16 loads 2 bytes and writes 1.
                                int w4 = ((bcntdif) + 7) / 8;
                                workl = w4 - 1;
                                ipos = workl * 8;
                                if (w4 >= 1)
                                {
                                    bworkbuf[3] = bib1buf[bio1offset + i2 - 1];
                                }
                                if (w4 >= 2)
                                {
                                    bworkbuf[2] = bib1buf[bio1offset + i2 - 1 + 1];
                                }
                                if (w4 >= 3)
                                {
                                    bworkbuf[1] = bib1buf[bio1offset + i2 - 1 + 2];
                                }
                                if (w4 >= 4)
                                {
                                    bworkbuf[0] = bib1buf[bio1offset + i2 - 1 + 3];
                                }
                            }

                            // Limits the write to whole receiver bytes that are still inside the
                            // field.
                            if (ipos > blockcnt)
                            {
                                workl = blockcnt / 8;
                                ipos = workl * 8;
                            }

                            // Each doubling is a one-bit left shift, so tposl of them move the
                            // wanted bits to the top of the window.
                            for (ik = 1; ik <= tposl; ik++)
                            {
                                int work1 = System.BitConverter.ToInt32(bworkbuf, 0);
                                work1 = work1 * 2;
                                ByteBlock.Copy(bworkbuf, System.BitConverter.GetBytes(work1), 4);
                            }

                            // The window's high byte goes to the current receiver byte, and the
                            // lower bytes follow in order.
                            if (workl >= 1)
                            {
                                bib2buf[bio2offset + jp - 1] = bworkbuf[3];
                            }
                            if (workl >= 2)
                            {
                                bib2buf[bio2offset + jp - 1 + 1] = bworkbuf[2];
                            }
                            if (workl >= 3)
                            {
                                bib2buf[bio2offset + jp - 1 + 2] = bworkbuf[1];
                            }
                            if (workl >= 4)
                            {
                                bib2buf[bio2offset + jp - 1 + 3] = bworkbuf[0];
                            }

                            // Positions advance by whole bytes, so the source bit offset tposl
                            // stays valid for the next pass. Trace with zvib1p = 3, zvib2p = 0 and
                            // 40 bits each: pass one writes 3 bytes (w2 goes from 3 to 27) and
                            // pass two writes 1 byte (w2 becomes 35). Then bcntdif = 8 fails the >
                            // 8 test and the rest is copied bit by bit.
                            w2 = w2 + ipos;
                            w3 = w3 + ipos;
                            i2 = i2 + workl;
                            jp = jp + workl;
                            bcntdif = w1 - w2;
                            blockcnt = tmpb4 - w3;
                        }
                        // WHILE-2 STOP:
                    }
                }
                // IF-2 END:

                if (bcntdif > 0x00 && blockcnt > 0x00)
                {           // IF(BCOUNT!=0):
                    // Prepares the receiver byte for single-bit copying. If it is the field's last
                    // byte, ZCBITTB2 keeps the bits after the field end and clears the rest; for
                    // example, tmpb4 = 13 gives nagare = 3 and mask 0x07. Otherwise the byte is
                    // zeroed.
                    if (blockcnt < 8)
                    {         // B2size<8
                        nagare = (byte)(8 - (tmpb4 % 8));
                        bib2buf[bio2offset + jp - 1] = (byte)(bib2buf[bio2offset + jp - 1] & ZCBITTB2[nagare - 1]);
                    }
                    else
                    {	       // B2size>=8    
                        ByteBlock.Set(bib2buf, bio2offset + jp - 1, (byte)(0x00), 0x01);
                    }

                    // nagare is the 1-based receiver bit in byte jp, while tposl and tposs are the
                    // 1-based bit and byte in the source. When tposl passes 8 it wraps back to 1
                    // and tposs moves to the next byte. The loop stops at whichever end comes
                    // first.
                    nagare = 0x01;
                    tposl = (w2 % 8) + 1;
                    tposs = i2;
                    while (bcntdif > 0x00)
                    {

                        if (w2 >= w1)
                        {
                            break;
                        }
                        if (w3 >= tmpb4)
                        {
                            break;
                        }

                        if ((byte)(bib1buf[bio1offset + tposs - 1] & ZCBITTB1[tposl - 1]) == ZCBITTB1[tposl - 1])
                        {
                            bib2buf[bio2offset + jp - 1] |= ZCBITTB1[nagare - 1];
                        }
                        w3++;
                        w2++;

                        if (tposl == 8)
                        {
                            tposl = 0x00;
                            tposs++;
                        }

                        nagare++;
                        tposl++;
                        bcntdif--;
                    }

                    // When the source is used up, the rest of the current receiver byte is already
                    // cleared. So w3 jumps to the end of that byte, or to the field end if that
                    // comes sooner.
                    if (w2 == w1)
                    {
                        if (tmpb4 < jp * 8)
                        {
                            w3 = tmpb4;
                        }
                        else
                        {
                            w3 = jp * 8;
                        }
                    }
                    jp = jp + 1;

                    blockcnt = tmpb4 - w3;
                    bcntdif = w1 - w2;
                }
                // IF END.

                if (blockcnt >= 8)
                {		    // B2size>=8:
                    // Receiver bytes lying wholly beyond the source are zeroed, and w3 is moved to
                    // the start of the next byte.
                    blockcnt = blockcnt / 8;
                    ByteBlock.Set(bib2buf, bio2offset + jp - 1, (byte)(0x00), blockcnt);
                    jp = jp + blockcnt;
                    w3 = (jp - 1) * 8;
                    blockcnt = tmpb4 - w3;
                }
                // ELSE - no operation required

                nagare = (byte)(8 - (tmpb4 % 8));
                // nagare counts the bits after the field end in its last byte. It is 8 when the
                // field ends on a byte boundary, and then there is nothing to trim. Otherwise the
                // field's leading bits in that byte are cleared.
                if (nagare != 8 && blockcnt > 0)
                {			    // IF(BCONT!=0):
                    bib2buf[bio2offset + jp - 1] = (byte)(bib2buf[bio2offset + jp - 1] & ZCBITTB2[nagare - 1]);
                }
                // ELSE - no operation required
            }
            // IF-1 END:

            return 0;
        }

        /// <summary>
        /// Fills the zvrvlen-bit field at bit offset zvrvbof of zarvdata with the low bits of the
        /// zvsdlen characters of zasddata, repeating them as a pattern. The character index i3
        /// wraps to 0 after zvsdlen - 1. Bits outside the field keep their values, and a zero field
        /// length changes nothing. After the leading partial byte, one full period of the pattern
        /// is built bit by bit and then copied forward byte-wise, ending with a trailing partial
        /// byte.
        /// </summary>
        public static int JMP2ABIB(ILI zaili, COBOLData zasddata, int zvsdlen, int zvsddummy1, COBOLData zarvdata, int zvrvlen, int zvrvbof)
        {
            // ┌-------┐     ┌-------┐
            // |  A1   |     | char1 |
            // └-------┘     └-------┘
            // ┌-------┐     ┌───────────┐
            // | ROFS  |     | bit       |
            // └-------┘     └───────────┘
            // ┌-------┐
            // | LEN   |
            // └-------┘

            byte[] bivalbuf = zasddata.Block;
            int bivaloffset = zasddata.Offset;
            byte[] ri2buf = zarvdata.Block;
            int ri2offset = zarvdata.Offset;

            if (zvrvlen != (byte)0x00)
            {               // IF-1: RI2LEN!=0:
                int w1, i1, w2, ipos, w3;
                int i2, i3, i4, w4, bcount;
                byte work1;
                // i1 starts as the field end in bits from the start of the first byte and
                // afterwards holds the field bits left. i2 is the receiver byte being built.
                i1 = zvrvbof + zvrvlen;         // i1 = pos + icount
                i3 = 0x00;                      // i3 = nText
                i2 = 0x00;                      // i2 = i

                if (zvrvbof > 0x00)
                {           //IF-2: POS>0:
                    // Uses the same first-byte mask as JMP2EBIB. It keeps the bits before zvrvbof
                    // and, if the field ends in this byte, the bits after it.
                    if (i1 < 8)
                    {         //IF-3: i1 < 8:
                        w1 = zvrvbof;
                        work1 = (byte)(ZCBITTB3[w1 - 1] | ZCBITTB2[7 - i1]);
                        ri2buf[ri2offset + i2] &= work1;
                    }
                    else
                    {	       //ELSE:       
                        ri2buf[ri2offset + i2] &= ZCBITTB3[zvrvbof - 1];
                    }
                    // FOR-1:
                    for (w1 = zvrvbof; w1 < 8; w1++)
                    {
                        if (w1 >= i1)
                        {
                            break;
                        }
                        work1 = (byte)(bivalbuf[bivaloffset + i3] & ZCJUGBIT);
                        if (work1 == ZCJUGBIT)
                        {
                            ri2buf[ri2offset + i2] |= ZCBITTB1[w1];
                        }
                        if (i3 == zvsdlen - 1)
                        {
                            i3 = 0;
                        }
                        else
                        {
                            i3 = i3 + 1;
                        }
                    }
                    // FOR-STOP:
                    i2 = i2 + 0x01;
                    // w1 stops at 8 or at the field end. So i1 becomes the bits left after the
                    // first byte, or 0 when the field fitted inside it.
                    i1 = i1 - w1;
                }
                //ELSE - no operation required

                while (i1 >= 8)
                {		    // WHILE-1: i1>=8:
                    // i4 is the number of bytes after which the pattern restarts on a byte
                    // boundary: zvsdlen is doubled until it is a multiple of 8, then divided by 8.
                    // zvsdlen = 3 gives 24 bits, which is 3 bytes, while zvsdlen of 1, 2, 4 or 8
                    // gives 1 byte. The body always leaves i1 below 8, so this loop runs at most
                    // once.
                    i4 = zvsdlen;
                    while ((i4 % 8) != 0)
                    {
                        i4 = i4 * 2;
                    }

                    i4 = i4 / 8;

                    // At most one period is built bit by bit. If the field is shorter than a
                    // period, only its whole bytes are built here.
                    if (i1 / 8 < i4)
                    {
                        w3 = i1 / 8;
                    }
                    else
                    {
                        w3 = i4;
                    }

                    bcount = w3 + i2 - 1;
                    for (; i2 <= bcount; i2++)
                    {
                        ri2buf[ri2offset + i2] = 0;  //IF-4: START
                        for (w1 = 0x00; w1 < 8; w1++)
                        {
                            work1 = (byte)(bivalbuf[bivaloffset + i3] & ZCJUGBIT);
                            if (work1 == ZCJUGBIT)
                            {
                                ri2buf[ri2offset + i2] |= ZCBITTB1[w1];
                            }
                            if (i3 == zvsdlen - 1)
                            {
                                i3 = 0;
                            }
                            else
                            {
                                i3 = i3 + 1;
                            }
                        }
                    }

                    i1 = i1 - (w3 * 8);

                    // Bits still left here mean a full period was just built. So w4 = i2 - i4 is
                    // the period's first byte, and ipos whole bytes can be filled by copying it.
                    if (i1 >= 8)
                    {
                        w2 = i2;
                        ipos = i1 / 8;
                        w4 = i2 - i4;
                        bcount = i4;

                        if (bcount > 1)
                        {
                            int wi1 = bcount;
                            int ibdif = w4;
                            int ibsto = w2;

                            // In this doubling copy, ibsto always equals w4 + wi1. Each copy
                            // therefore reads the run [w4, w4 + wi1), which is already written,
                            // and writes it just after the filled area. Example: i4 = 3 and ipos =
                            // 10 copy 3 bytes, then the remaining 7 in chunks of 6 and 1.
                            while ((wi1 * 2) <= ipos)
                            {
                                ByteBlock.Copy(ri2buf, ri2offset + ibsto, ri2buf, ri2offset + ibdif, wi1);

                                ibsto += wi1;
                                wi1 = wi1 * 2;
                            } // UNTIL

                            w3 = ipos - (wi1 - bcount);

                            while (w3 > 0)
                            {
                                if (wi1 < w3)
                                {
                                    ByteBlock.Copy(ri2buf, ri2offset + ibsto, ri2buf, ri2offset + ibdif, wi1);
                                    ibsto += wi1;
                                    w3 = w3 - wi1;
                                }
                                else
                                {
                                    ByteBlock.Copy(ri2buf, ri2offset + ibsto, ri2buf, ri2offset + ibdif, w3);
                                    ibsto += w3;
                                    w3 = 0;
                                }
                            }
                        }
                        else
                        {
                            // A one-byte period is filled by repeating that byte ipos times.
                            byte work2 = ri2buf[ri2offset + w4];
                            ByteBlock.Set(ri2buf, ri2offset + w2, work2, ipos);
                        }

                        // The copied bytes stand for ipos * 8 pattern bits, so i3 moves on by that
                        // many, modulo zvsdlen. When ipos is a multiple of i4, or i4 is 1, those
                        // bits are whole repeats of the pattern and i3 is unchanged.
                        if (i4 > 1 && (ipos % i4) != 0x00)
                        {         //IF-5: ipos%i4!=0:
                            i3 = ipos * 8 % zvsdlen + i3;
                            if (i3 >= zvsdlen)
                            {
                                i3 = i3 - zvsdlen;
                            }
                        }
                        // ELSE - no operation required    
                        i2 = i2 + ipos;
                        i1 = i1 - (ipos * 8);
                    }
                }
                // WHILE-1 END

                if (i1 > 0x00)
                {           // IF-6: i1 ≠0
                    // For the trailing partial byte, the top i1 bits are cleared, keeping the bits
                    // past the field end, and then filled from the pattern.
                    ri2buf[ri2offset + i2] &= ZCBITTB2[7 - i1];
                    for (w1 = 0x00; w1 < i1; w1++)
                    {
                        work1 = (byte)(bivalbuf[bivaloffset + i3] & ZCJUGBIT);
                        if (work1 == ZCJUGBIT)
                        {
                            ri2buf[ri2offset + i2] |= ZCBITTB1[w1];
                        }
                        if (i3 == zvsdlen - 1)
                        {
                            i3 = 0x00;
                        }
                        else
                        {
                            i3 = i3 + 1;
                        }
                    }
                } // IF-6 END
            }
            // IF-1 END

            return 0;
        }
    }
}
