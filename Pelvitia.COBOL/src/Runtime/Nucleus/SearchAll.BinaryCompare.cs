/*
 * Compares a binary key in a table entry with the search object and returns -1, 0 or 1.
 * CompareBinary reads both sides by their byte lengths into the shared BinaryCompArea, either as
 * one 32-bit word or as a high and a low word. It then hands that area to the comparison routine
 * that fits the width and signedness. As the 5-to-7-byte path shows, a high word is kept signed in
 * a zsk field and with the same bits unsigned in a znk field, and each routine reads whichever it
 * needs.
 */
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Nucleus {
   public sealed partial class SearchAll {

        //[II] 4BYTE BINARY EQUIVALENT  S-[< >]KEY > UNIQUE
        private static int CompareSKeyAndUObj4B(BinaryCompArea zabincmp)
        {
            // A negative signed key lies below any unsigned object, so the order is settled
            // without reading the object. Otherwise the key is non-negative and the unsigned words
            // compare directly. For example, key -3 against object 0 returns -1.
            if ( zabincmp.zskkbin1 < 0 )
            {
               return -1;
            }
            else
            {
                if (zabincmp.znkkbin1 < zabincmp.znkcbin1)
                {
                    return -1;
                }else
                if (zabincmp.znkkbin1 > zabincmp.znkcbin1)
                {
                    return 1;
                }
            }
            return 0;
        }
     
        //[JJ] 4BYTE BINARY EQUIVALENT  UNIQUE = UNIQUE
        private static int CompareUKeyAndUObj4B(BinaryCompArea zabincmp)
        {
            // Both sides are natural numbers, so the uint words order them. Key 0xFFFFFFFF against
            // object 1 returns 1 here, where a signed compare would return -1.
            if (zabincmp.znkkbin1 < zabincmp.znkcbin1)
            {
                return -1;
            }else
            if (zabincmp.znkkbin1 > zabincmp.znkcbin1)
            {
                return 1;
            }
            return 0;
        }

        //[KK] 8BYTE BINARY EQUIVALENT  S-KEY = S-KEY
        private static int CompareSKeyAndSObj8B(BinaryCompArea zabincmp)
        {
            // The high words carry the sign and are compared signed; the low words, which hold the
            // unsigned lower 32 bits, decide only on a tie. Key high -1, low 0 against object high
            // 0, low 5 returns -1 from the high words alone. High 0, low 5 against high 0, low 7
            // returns -1 from the low words.
            if (zabincmp.zskkbin1 == zabincmp.zskcbin1)
            {
                if (zabincmp.zskkbin2 < zabincmp.zskcbin2)
                {
                    return -1;
                }else
                if (zabincmp.zskkbin2 > zabincmp.zskcbin2)
                {
                    return 1;
                }
            }
            else
            {
                 if (zabincmp.zskkbin1 > zabincmp.zskcbin1)
                 {  
                     return 1;
                 }else return -1;
            }
            return 0;
        }
        //[LL] 8BYTE BINARY EQUIVALENT  UNIQUE < S-KEY
        private static int CompareUKeyAndSObj8B(BinaryCompArea zabincmp)
        {
            // An object whose signed high word is negative lies below any unsigned key, so 1 is
            // returned at once. Otherwise the high words are compared unsigned and, on a tie, the
            // low words decide.
            if (zabincmp.zskcbin1 < 0)
            {
               return 1;
            }
            else
            {
                if (zabincmp.znkkbin1 == zabincmp.znkcbin1)
                {
                    if (zabincmp.zskkbin2 < zabincmp.zskcbin2)
                    {
                        return -1;
                    }else
                    if (zabincmp.zskkbin2 > zabincmp.zskcbin2)
                    {
                        return 1;
                    }
                }
                else
                {
                     if (zabincmp.znkkbin1 > zabincmp.znkcbin1)
                     {  
                         return 1;
                     }else return -1;
                }
            }
            return 0;                          
        }

        //[MM]  8BYTE BINARY EQUIVALENT S-KEY < UNIQUE
        private static int CompareSKeyAndUObj8B(BinaryCompArea zabincmp)
        {
            // A key whose signed high word is negative lies below any unsigned object and gives
            // -1. Otherwise the high words and then the low words are compared unsigned.
            if ( zabincmp.zskkbin1 < 0 )
            {
               return -1;
            }
            else
            {
                if (zabincmp.znkkbin1 == zabincmp.znkcbin1)
                {
                    if (zabincmp.zskkbin2 < zabincmp.zskcbin2)
                    {
                        return -1;
                    }else
                    if (zabincmp.zskkbin2 > zabincmp.zskcbin2)
                    {
                        return 1;
                    }
                }
                else
                {
                     if (zabincmp.znkkbin1 > zabincmp.znkcbin1)
                     {  
                         return 1;
                     }else return -1;
                }
            }
            return 0;                          
        }

        //[NN] 8BYTE BINARY EQUIVALENT  UNIQUE = UNIQUE
        private static int CompareUKeyAndUObj8B(BinaryCompArea zabincmp)
        {
            // High words are compared first and low words break a tie, so the pair orders like one
            // 64-bit natural number. For example, high 1, low 0 is greater than high 0, low
            // 0xFFFFFFFF.
            if (zabincmp.znkkbin1 == zabincmp.znkcbin1)
            {
                if (zabincmp.zskkbin2 < zabincmp.zskcbin2)
                {
                    return -1;
                }else
                if (zabincmp.zskkbin2 > zabincmp.zskcbin2)
                {
                    return 1;
                }
            }
            else
            {
                 if (zabincmp.znkkbin1 > zabincmp.znkcbin1)
                 {  
                     return 1;
                 }else return -1;
            }
            return 0;
        }

        // ----------------|
        // ---| Compares a binary key of the table entry at zacurrad with the object.
        // ---| Keys and objects of up to 4 bytes are compared as 4-byte values; when
        // ---| either side is longer, both are widened to 8 bytes (high and low part).
        // ---| The key is a natural number (zero-extended) when it has no sign and its
        // ---| order flags 0x06 say so, as for the floating comparison; the object is
        // ---| then read as a natural number too.
        // ---| Returns -1 when the key is less than the object, 1 when greater, else 0.
        // ----------------|
        private static int CompareBinary(ILI zaili,                  // A
                                         COBOLData zaltblad,         // A
                                         int zacurrad,               // A
                                         ZVLIST zalkeyip,            // A
                                         ZSSRSTCK zasrstkp,          // A
                                         BinaryCompArea zabincmp     // M
                                         )
        {
            // A zvksignf of 0x00 with zvkkyodr 0x02 makes the key unsigned; a zvksignf of 0x08
            // keeps it signed whatever the order bits.
            bool unsignedKey = (zalkeyip.zvksignf & 0x08) == 0 && (zalkeyip.zvkkyodr & 6) != 0;
            // The width is chosen for the pair, not per side. A 2-byte key against a 6-byte object
            // is therefore compared in 8-byte form after the key is widened below.
            bool eightBytes = zalkeyip.zvkklen > 4 || zalkeyip.zvkclen > 4;

            // ---| Key value
            switch (zalkeyip.zvkklen)
            {
                // Lengths 1 to 4 fill the 4-byte words, and the unsigned readers let a key byte
                // 0xFF count as 255 rather than -1.
                case 1:
                    if (unsignedKey) StoredUnsignedKey_1BtoU4B(zaili, zabincmp, zaltblad, zacurrad, zalkeyip);
                    else StoredKey_1BtoU4B(zaili, zabincmp, zaltblad, zacurrad, zalkeyip);
                    break;
                case 2:
                    if (unsignedKey) StoredUnsignedKey_2BtoU4B(zaili, zabincmp, zaltblad, zacurrad, zalkeyip);
                    else StoredKey_2BtoU4B(zaili, zabincmp, zaltblad, zacurrad, zalkeyip);
                    break;
                case 3:
                    if (unsignedKey) StoredUnsignedKey_3BtoU4B(zaili, zabincmp, zaltblad, zacurrad, zalkeyip);
                    else StoredKey_3BtoU4B(zaili, zabincmp, zaltblad, zacurrad, zalkeyip);
                    break;
                case 4:
                    if (unsignedKey) StoredUnsignedKey_ToU4B(zaili, zabincmp, zaltblad, zacurrad, zalkeyip);
                    else StoredKey_ToU4B(zaili, zabincmp, zaltblad, zacurrad, zalkeyip);
                    break;
                // An 8-byte key takes two reads, one for each word of the high/low pair, so no
                // widening step follows.
                case 8:
                    if (unsignedKey) StoredUnsignedKey_8BtoU4B(zaili, zabincmp, zaltblad, zacurrad, zalkeyip);
                    else StoredKey_8BtoU4B(zaili, zaltblad, zabincmp, zacurrad, zalkeyip);
                    StoredKey_ToL4B(zaili, zabincmp, zaltblad, zacurrad, zalkeyip);
                    break;
                // The key sits at zacurrad plus its displacement zvkkdisp in the table block. It
                // is reversed to low-order-first unless zvkkkind is 2, and it is sign-extended
                // only when the key is signed.
                default:
                    // ---| 5 to 7 bytes
                    StoredBinary_To8B(zaltblad.Block, zacurrad + (int)zalkeyip.zvkkdisp, zalkeyip.zvkklen,
                                      zalkeyip.zvkkkind != 2, unsignedKey, zabincmp.ztkkbin1, zabincmp.ztkkbin2);
                    // The high word is stored as Int32 for signed compares and, with the same
                    // bits, as uint for unsigned ones. The low word is stored only unsigned
                    // because it never holds the sign.
                    zabincmp.zskkbin1 = BitConverter.ToInt32(zabincmp.ztkkbin1, 0);
                    zabincmp.znkkbin1 = (uint)zabincmp.zskkbin1;
                    zabincmp.zskkbin2 = BitConverter.ToUInt32(zabincmp.ztkkbin2, 0);
                    break;
            }
            // A key of up to 4 bytes sits in the single word, so it is moved into the pair when
            // the object forces the 8-byte compare. This gives both sides the same layout before
            // the 8-byte routines read them.
            if (eightBytes && zalkeyip.zvkklen <= 4)
            {
                if (unsignedKey) StoredUnsignedKey_4Bto8B(zaili, zabincmp);
                else StoredKey_4Bto8B(zaili, zabincmp);
            }

            // ---| Object value: read unsigned when the key is, since one attribute word
            // ---| describes both sides
            switch (zalkeyip.zvkclen)
            {
                // The object is read from the address in zalkeyip rather than from the table
                // entry, with the same signedness choice as the key.
                case 1:
                    if (unsignedKey) StoredUnsignedObject_1BtoU4B(zaili, zabincmp, zalkeyip);
                    else StoredObject_1BtoU4B(zaili, zabincmp, zalkeyip);
                    break;
                case 2:
                    if (unsignedKey) StoredUnsignedObject_2BtoU4B(zaili, zabincmp, zalkeyip);
                    else StoredObject_2BtoU4B(zaili, zabincmp, zalkeyip);
                    break;
                case 3:
                    if (unsignedKey) StoredUnsignedObject_3BtoU4B(zaili, zabincmp, zalkeyip);
                    else StoredObject_3BtoU4B(zaili, zabincmp, zalkeyip);
                    break;
                case 4:
                    if (unsignedKey) StoredUnsignedObject_ToU4B(zaili, zabincmp, zalkeyip);
                    else StoredObject_ToU4B(zaili, zabincmp, zalkeyip);
                    break;
                case 8:
                    if (unsignedKey) StoredUnsignedObject_8BtoU4B(zaili, zabincmp, zalkeyip);
                    else StoredObject_8BtoU4B(zaili, zabincmp, zalkeyip);
                    StoredObject_ToL4B(zaili, zabincmp, zalkeyip);
                    break;
                default:
                    // ---| 5 to 7 bytes
                    StoredBinary_To8B(zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset, zalkeyip.zvkclen,
                                      false, unsignedKey, zabincmp.ztkcbin1, zabincmp.ztkcbin2);
                    zabincmp.zskcbin1 = BitConverter.ToInt32(zabincmp.ztkcbin1, 0);
                    zabincmp.znkcbin1 = (uint)zabincmp.zskcbin1;
                    zabincmp.zskcbin2 = BitConverter.ToUInt32(zabincmp.ztkcbin2, 0);
                    break;
            }
            // The object is widened under the same rule as the key, so the two sides meet in one
            // layout.
            if (eightBytes && zalkeyip.zvkclen <= 4)
            {
                if (unsignedKey) StoredUnsignedObject_4Bto8B(zaili, zabincmp, zalkeyip);
                else StoredObject_4Bto8B(zaili, zabincmp, zalkeyip);
            }

            // Both sides share one signedness, so only the all-signed or the all-unsigned routine
            // of the chosen width is needed.
            if (eightBytes)
            {
                return unsignedKey ? CompareUKeyAndUObj8B(zabincmp) : CompareSKeyAndSObj8B(zabincmp);
            }
            return unsignedKey ? CompareUKeyAndUObj4B(zabincmp) : CompareSKeyAndSObj4B(zabincmp);
        }

        // ----------------|
        // ---| Widens a binary field of 5 to 7 bytes to 8 bytes: zahigh receives the
        // ---| upper 4 bytes and zalow the lower 4 bytes, both in platform order.
        // ---| zareverse: the field is stored high-order first.
        // ----------------|
        private static void StoredBinary_To8B(byte[] zablock, int zaofs, int zalen, bool zareverse, bool zaunsigned,
                                              byte[] zahigh, byte[] zalow)
        {
            // Example: the 5-byte field 80 00 00 00 01, stored high-order first, reverses to 01 00
            // 00 00 80. Its top byte has the sign bit set, so a signed read fills FF FF FF, the
            // low word becomes 1 and the high word reads -128, the value's upper 32 bits. Read
            // unsigned, the fill is zero and the high word reads 128.
            byte[] zw8 = new byte[8];
            ByteBlock.Copy(zw8, 0, zablock, zaofs, zalen);
            if (zareverse)
            {
                // Only the zalen copied bytes are reversed, so afterwards zw8[zalen - 1] is the
                // most significant byte whichever order the field was stored in.
                Array.Reverse(zw8, 0, zalen);
            }
            // The pad runs from zalen to the end of the 8 bytes, so a 7-byte field gets one fill
            // byte and a 5-byte field gets three.
            byte zfill = (!zaunsigned && (zw8[zalen - 1] & 0x80) != 0) ? (byte)0xFF : ZERO;
            ByteBlock.Set(zw8, zalen, zfill, 8 - zalen);
            // The buffer is now low-order first, so bytes 0 to 3 form the low word and bytes 4 to
            // 7 the high word.
            ByteBlock.Copy(zalow, 0, zw8, 0, 4);
            ByteBlock.Copy(zahigh, 0, zw8, 4, 4);
        }
    }
}
