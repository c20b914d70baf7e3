/*
 * Converts between .NET decimal values and COBOL numeric field bytes for the SQL runtime. ypacktoo
 * reads a packed field into a decimal. The yoto* routines go the other way, and each one follows
 * the same steps. It cuts the decimal to the field's scale with ycutscale, reads the 64-bit
 * mantissa, scale and sign from Decimal.GetBits, and spreads the mantissa into a 19-digit buffer
 * with ystodiscob. It then lays integer and fraction digits into the field, with zanippr digit
 * positions of which the low seven bits of zanipsc are fraction. The routines differ in where the
 * sign goes: folded into the first or last digit through SQLComproc.ysetSymbol, a separate '-' or
 * '+' byte before or after the digits, or a packed sign nibble after ystopackcob packs raw digits;
 * integer overflow is reported through yerrmsg.
 */
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    public static partial class SQLAssist
    {
        /// <summary>
        /// Reads a packed field of zanippr digits at zacobolval[zaoffset] into zadecimalval, with
        /// the low seven bits of zanipsc as the scale. Digits sit two to a byte, high nibble first,
        /// and the sign is the low nibble of the last byte. Returns the count of nibbles read, sign
        /// included, or -1 when the sign nibble is neither 0x0C nor 0x0D; in that case zadecimalval
        /// is left untouched.
        /// </summary>
        internal static int ypacktoo(byte[] zacobolval, int zaoffset, uint zanipsc, uint zanippr,
          ref decimal zadecimalval)
        {
            byte nibble;
            int processed;
            int padNibble;
            long value = 0;
            long low = 0;
            long mid = 0;
            long high = 0;
            uint scale = 0;
            bool negative;
            int signIndex = 0;

            processed = 0;
            // nibble index
            signIndex = (int)(zaoffset + (zanippr / 2));
            //-----------
            // get sign
            //-----------
            if ((zacobolval[signIndex] & 0x0F) == 0x0C)
            {
                negative = false;
                processed++;
            }
            else if ((zacobolval[signIndex] & 0x0F) == 0x0D)
            {
                negative = true;
                processed++;
            }
            else
            {
                // Invalid
                return (-1);
            }

            // With an even digit count, the digits plus the sign leave one spare nibble at the top
            // of the first byte; padNibble shifts the nibble index so that this nibble is skipped.
            if ((zanippr % 2) == 0)
            {
                padNibble = 1;
            }
            else
            {
                padNibble = 0;
            }

            scale = (zanipsc & 0x7f);

            // Walks nibble indexes: index i is in byte i / 2, in the high nibble when i is even
            // and in the low nibble when it is odd. Tracing 0x01 0x23 0x4D with zanippr 4, index 0
            // is skipped and indexes 1 to 4 give 1, 2, 3 and 4, so the result is -1234 at scale 0
            // and 5 is returned.
            for (int i = 0; i < zanippr + padNibble; i++)
            {
                // if we are on the first nibble and there is an extra nibble
                // do not add this data
                if (i == 0 && 1 == padNibble)
                    continue;

                nibble = zacobolval[zaoffset + (i / 2)];
                if ((i % 2) == 0)
                {
                    nibble >>= 4;
                }
                else
                {
                    nibble &= (0x0F);
                }

                // Each step multiplies the running value by ten and adds the new digit, building
                // the integer mantissa from the most significant digit down.
                value = ((value * 10) + nibble);
                processed++;

            }
            // The decimal constructor takes its 96-bit mantissa as three 32-bit words, so the long
            // is split into low and middle words and the high word stays zero.
            low = (uint)(0xffffffff) & (value);
            mid = (uint)(0xffffffff) & (value >> 32);
            // The scale only places the decimal point, so 123 at scale 1 becomes 12.3; the decimal
            // constructor throws for a scale above 28.
            zadecimalval = new decimal((int)low, (int)mid, (int)high, (bool)negative, (byte)scale);

            return processed;
        }

        /// <summary>
        /// Writes zadecimal into a display field of zanippr ASCII digits at zaoffset, then passes
        /// the first byte and the sign to SQLComproc.ysetSymbol so the leading digit carries the
        /// sign. Returns the count of significant digits written; leading padding zeros are not
        /// counted.
        /// </summary>
        internal static int yotolead(RCB zarcb, ref SqlBlock zaSqlBlock, byte[] zacobolval, int zaoffset,
          uint zanipsc, uint zanippr, ref decimal zadecimal)
        {
            int[] bits;

            long low;
            long mid;
            long mantissa;
            int digitCount, dp = 0;
            int intDigits = 0;
            int pos = 0;
            int i = 0;
            int moved = 0;
            byte[] digits = new byte[19];


            // Only the low and middle words of the decimal are read, so the mantissa is assumed to
            // fit in 64 bits; the high word is ignored. Digits past the field's scale are cut off
            // first, so a quotient of scale 28 fits.
            bits = System.Decimal.GetBits(ycutscale(zadecimal, zanipsc & 0x7f));
            // The words from GetBits are ints, so masking with 0xffffffff keeps a set top bit of
            // the low word from sign-extending into the middle word when the two are joined.
            low = (uint)(0xffffffff) & bits[0];
            mid = (uint)(0xffffffff) & bits[1];
            mantissa = low | mid << 32;
            // get scale
            dp = (bits[3] & (0x00FF0000)) >> 16;//value must be between 0 and 28

            // Bit 31 of the flags word is the decimal's sign; 1 means negative.
            long sign = bits[3] >> (int)31 & 1;

            // Fills digits with 19 ASCII digits, right-aligned so digits[18] is the units place,
            // and returns the count of significant digits. With scale dp, the fraction is the last
            // dp entries, and the integer digits run from index 19 - digitCount up to 19 - dp.
            digitCount = ystodiscob(digits, (ulong)mantissa, 6);
            intDigits = digitCount - dp;
            // A value below one, such as 0.05 (mantissa 5, dp 2, digitCount 1), gives a negative
            // difference; clamping it to zero makes the integer part pure padding.
            if (intDigits < 0)
                intDigits = 0;

            pos = zaoffset;
            // The field has zanippr minus scale integer positions. A shorter integer part is
            // left-padded with ASCII '0' and copied whole. Example: -12.5 into 5 digits at scale 2
            // has mantissa 125, dp 1, digitCount 3 and intDigits 2, so one '0' is written followed
            // by digits[16] and digits[17], giving '0' '1' '2'.
            if (intDigits < (zanippr - (zanipsc & 0x7f)))
            {
                i = 0;
                for (; i < ((zanippr - (zanipsc & 0x7f)) - intDigits); i++)
                {
                    zacobolval[pos++] = 0x30;
                }
                i = 0;
                for (; i < intDigits; i++)
                {
                    zacobolval[pos++] = (byte)digits[19 - digitCount + i];
                    moved++;
                }
            }
            else
            {
                // Otherwise only the rightmost integer digits that fit are copied, and higher ones
                // are dropped. Example: 12345.6 into 5 digits at scale 1 has four integer
                // positions, which take digits[14] to digits[17], giving '2' '3' '4' '5'.
                i = 0;
                for (; i < (zanippr - (zanipsc & 0x7f)); i++)
                {
                    zacobolval[pos++] = (byte)digits[19 - dp - (long)(zanippr - (zanipsc & 0x7f)) + i];
                    moved++;
                }
                // An equal count is an exact fit; a larger one means high-order digits were
                // dropped, and this is reported through yerrmsg with code -999999005.
                if (intDigits != (zanippr - (zanipsc & 0x7f)))
                {
                    yerrmsg(zarcb, ref zaSqlBlock, null, -999999005, false);
                }
            }
            if ((zanipsc & 0x7f) > 0)
            {
                // ycutscale has already brought dp down to at most the field scale, so this branch
                // runs only when the two are equal, and it copies the whole fraction.
                if (dp >= (zanipsc & 0x7f))
                {
                    i = 0;
                    for (; i < (zanipsc & 0x7f); i++)
                    {
                        zacobolval[pos++] = (byte)digits[19 - dp + i];
                        moved++;
                    }
                }
                else
                {
                    // A shorter fraction is copied and then right-padded with '0'. The .5 of -12.5
                    // becomes '5' '0' at scale 2, so the field reads 01250 before the sign is
                    // applied.
                    i = 0;
                    for (; i < dp; i++)
                    {
                        zacobolval[pos++] = (byte)digits[19 - dp + i];
                        moved++;
                    }
                    i = 0;
                    for (; i < (zanipsc & 0x7f) - dp; i++)
                    {
                        zacobolval[pos++] = 0x30;
                        // A padding zero counts only once a digit has been moved, so a zero value
                        // returns 0 while 12.5 at scale 2 returns 4.
                        if (moved > 0)
                        {
                            moved++;
                        }
                    }
                }
            }

            // The sign is applied after every digit is placed, because the digit loops write
            // zacobolval[zaoffset] themselves and would replace whatever ysetSymbol left there.
            if (sign == 1)
            {
                SQLComproc.ysetSymbol(zarcb, ref zacobolval[zaoffset], true);
            }
            else
            {
                SQLComproc.ysetSymbol(zarcb, ref zacobolval[zaoffset], false);
            }
            return moved;
        }

        /// <summary>
        /// Lays out the digits exactly as yotolead does, but the last digit carries the sign: once
        /// all zanippr digits are written, the byte at zaoffset + zanippr - 1 goes to ysetSymbol.
        /// The type argument 7 given to ystodiscob only selects ASCII digits, as does any value
        /// other than 10.
        /// </summary>
        internal static int yototrai(RCB zarcb, ref SqlBlock zaSqlBlock, byte[] zacobolval, int zaoffset,
          uint zanipsc, uint zanippr, ref decimal zadecimalval)
        {
            int[] bits;

            long low;
            long mid;
            long mantissa;
            int digitCount, dp = 0;
            int intDigits = 0;
            int pos = 0;
            int i = 0;
            byte[] digits = new byte[19];
            int moved = 0;


            // Truncating to the field scale first keeps dp no larger than the field scale, and the
            // fraction branches below rely on that.
            bits = System.Decimal.GetBits(ycutscale(zadecimalval, zanipsc & 0x7f));
            low = (uint)(0xffffffff) & bits[0];
            mid = (uint)(0xffffffff) & bits[1];
            mantissa = low | mid << 32;
            dp = (bits[3] & (0x00FF0000)) >> 16; // get scale
            long sign = bits[3] >> (int)31 & 1;

            digitCount = ystodiscob(digits, (ulong)mantissa, 7);
            intDigits = digitCount - dp;
            if (intDigits < 0)
                intDigits = 0;

            pos = zaoffset;
            if (intDigits < (zanippr - (zanipsc & 0x7f)))
            {
                i = 0;
                for (; i < ((zanippr - (zanipsc & 0x7f)) - intDigits); i++)
                {
                    zacobolval[pos++] = 0x30;
                }
                i = 0;
                for (; i < intDigits; i++)
                {
                    zacobolval[pos++] = (byte)digits[19 - digitCount + i];
                    moved++;
                }
            }
            else
            {

                i = 0;
                for (; i < (zanippr - (zanipsc & 0x7f)); i++)
                {
                    zacobolval[pos++] = (byte)digits[19 - dp - (long)(zanippr - (zanipsc & 0x7f)) + i];
                    moved++;
                }
                // As in yotolead, a mismatch here means high-order integer digits were dropped,
                // and it is reported with -999999005.
                if (intDigits != (zanippr - (zanipsc & 0x7f)))
                {
                    yerrmsg(zarcb, ref zaSqlBlock, null, -999999005, false);
                }
            }
            if ((zanipsc & 0x7f) > 0)
            {
                if (dp >= (zanipsc & 0x7f))
                {
                    i = 0;
                    for (; i < (zanipsc & 0x7f); i++)
                    {
                        zacobolval[pos++] = (byte)digits[19 - dp + i];
                        moved++;
                    }
                }
                else
                {
                    i = 0;
                    for (; i < dp; i++)
                    {
                        zacobolval[pos++] = (byte)digits[19 - dp + i];
                        moved++;
                    }
                    i = 0;
                    for (; i < (zanipsc & 0x7f) - dp; i++)
                    {
                        zacobolval[pos++] = 0x30;
                        if (moved > 0)
                        {
                            moved++;
                        }
                    }
                }
            }

            if (sign == 1)
            {
                // zanippr - 1 is the last digit position: with 5 digits at offset 0 it is byte 4,
                // which holds the final fraction digit or padding zero.
                SQLComproc.ysetSymbol(zarcb, ref zacobolval[zaoffset + (zanippr - 1)], true);
            }
            else
            {
                SQLComproc.ysetSymbol(zarcb, ref zacobolval[zaoffset + (zanippr - 1)], false);
            }
            return moved;
        }

        /// <summary>
        /// Writes a display field with a separate leading sign: one '+' or '-' byte at zaoffset,
        /// followed by zanippr ASCII digits laid out as in yotolead, so the field spans zanippr + 1
        /// bytes. The returned count does not include the sign byte.
        /// </summary>
        internal static int yotolesp(RCB zarcb, ref SqlBlock zaSqlBlock, byte[] zacobolval, int zaoffset,
          uint zanipsc, uint zanippr, ref decimal zadecimalval)
        {
            int[] bits;

            long low;
            long mid;
            long mantissa;
            int digitCount = 0;
            int dp = 0;
            int intDigits = 0;
            int pos = 0;
            int i = 0;
            byte[] digits = new byte[19];
            int moved = 0;

            bits = System.Decimal.GetBits(ycutscale(zadecimalval, zanipsc & 0x7f));
            low = (uint)(0xffffffff) & bits[0];
            mid = (uint)(0xffffffff) & bits[1];
            mantissa = low | mid << 32;
            dp = (bits[3] & (0x00FF0000)) >> 16; // get scale
            long sign = bits[3] >> (int)31 & 1;

            digitCount = ystodiscob(digits, (ulong)mantissa, 8);
            intDigits = digitCount - dp;
            if (intDigits < 0)
                intDigits = 0;

            // The sign byte is written first and advances pos, so every digit loop starts one byte
            // further in; -12.5 into 5 digits at scale 2 gives '-' '0' '1' '2' '5' '0'.
            pos = zaoffset;
            // leading separate sign
            if (sign == 1)
            {
                // 0x2D is ASCII '-' and 0x2B is ASCII '+'.
                zacobolval[pos++] = 0x2D;
            }
            else
            {
                zacobolval[pos++] = 0x2B;
            }

            if (intDigits < (zanippr - (zanipsc & 0x7f)))
            {
                i = 0;
                for (; i < ((zanippr - (zanipsc & 0x7f)) - intDigits); i++)
                {
                    zacobolval[pos++] = 0x30;
                }
                i = 0;
                for (; i < intDigits; i++)
                {
                    zacobolval[pos++] = (byte)digits[19 - digitCount + i];
                    moved++;
                }
            }
            else
            {
                i = 0;
                for (; i < (zanippr - (zanipsc & 0x7f)); i++)
                {
                    zacobolval[pos++] = (byte)digits[19 - dp - (long)(zanippr - (zanipsc & 0x7f)) + i];
                    moved++;
                }
                if (intDigits != (zanippr - (zanipsc & 0x7f)))
                {
                    yerrmsg(zarcb, ref zaSqlBlock, null, -999999005, false);
                }
            }
            if ((zanipsc & 0x7f) > 0)
            {
                if (dp >= (zanipsc & 0x7f))
                {
                    i = 0;
                    for (; i < (zanipsc & 0x7f); i++)
                    {
                        zacobolval[pos++] = (byte)digits[19 - dp + i];
                        moved++;
                    }
                }
                else
                {
                    i = 0;
                    for (; i < dp; i++)
                    {
                        zacobolval[pos++] = (byte)digits[19 - dp + i];
                        moved++;
                    }
                    i = 0;
                    for (; i < (zanipsc & 0x7f) - dp; i++)
                    {
                        zacobolval[pos++] = 0x30;
                        if (moved > 0)
                        {
                            moved++;
                        }
                    }
                }
            }
            return moved;
        }

        /// <summary>
        /// Writes zanippr ASCII digits at zaoffset as yotolead does, then a separate '+' or '-' in
        /// the byte right after them; the field spans zanippr + 1 bytes and the sign byte is not
        /// counted in the result.
        /// </summary>
        internal static int yototrsp(RCB zarcb, ref SqlBlock zaSqlBlock, byte[] zacobolval, int zaoffset,
          uint zanipsc, uint zanippr, ref decimal zadecimalval)
        {
            int[] bits;

            long low;
            long mid;
            long mantissa;
            int digitCount, dp = 0;
            int intDigits = 0;
            int pos = 0;
            int i = 0;
            int moved = 0;
            byte[] digits = new byte[19];

            bits = System.Decimal.GetBits(ycutscale(zadecimalval, zanipsc & 0x7f));
            low = (uint)(0xffffffff) & bits[0];
            mid = (uint)(0xffffffff) & bits[1];
            mantissa = low | mid << 32;
            dp = (bits[3] & (0x00FF0000)) >> 16;
            long sign = bits[3] >> (int)31 & 1;

            digitCount = ystodiscob(digits, (ulong)mantissa, 9);
            intDigits = digitCount - dp;
            if (intDigits < 0)
                intDigits = 0;

            pos = zaoffset;
            if (intDigits < (zanippr - (zanipsc & 0x7f)))
            {
                i = 0;
                for (; i < ((zanippr - (zanipsc & 0x7f)) - intDigits); i++)
                {
                    zacobolval[pos++] = 0x30;
                }
                i = 0;
                for (; i < intDigits; i++)
                {
                    zacobolval[pos++] = (byte)digits[19 - digitCount + i];
                    moved++;
                }
            }
            else
            {

                i = 0;
                for (; i < (zanippr - (zanipsc & 0x7f)); i++)
                {
                    // 19 - dp - (positions - i) picks the same entry as 19 - dp - positions + i in
                    // the sibling routines: the rightmost integer digits that fit.
                    zacobolval[pos++] = (byte)digits[19 - dp - ((zanippr - (zanipsc & 0x7f)) - i)];
                    moved++;
                }
                if (intDigits != (zanippr - (zanipsc & 0x7f)))
                {
                    yerrmsg(zarcb, ref zaSqlBlock, null, -999999005, false);
                }
            }
            if ((zanipsc & 0x7f) > 0)
            {
                if (dp >= (zanipsc & 0x7f))
                {
                    i = 0;
                    for (; i < (zanipsc & 0x7f); i++)
                    {
                        zacobolval[pos++] = (byte)digits[19 - dp + i];
                        moved++;
                    }
                }
                else
                {
                    i = 0;
                    for (; i < dp; i++)
                    {
                        zacobolval[pos++] = (byte)digits[19 - dp + i];
                        moved++;
                    }
                    i = 0;
                    for (; i < (zanipsc & 0x7f) - dp; i++)
                    {
                        zacobolval[pos++] = 0x30;
                        if (moved > 0)
                        {
                            moved++;
                        }
                    }
                }
            }

            if (sign == 1)
            {
                // The sign is stored by absolute index, not through pos, so it always lands at
                // zaoffset + zanippr; 12.5 into 5 digits at scale 2 gives '0' '1' '2' '5' '0' '+'.
                zacobolval[zaoffset + zanippr] = 0x2D;
            }
            else
            {
                zacobolval[zaoffset + zanippr] = 0x2B;
            }
            return moved;
        }


        /// <summary>
        /// Writes zadecimalval as a packed field of zaniplt bytes at zaoffset. The digits are first
        /// laid out one per entry in an aligned buffer, with the same padding, truncation and
        /// overflow rules as the display routines but as raw values 0 to 9. ystopackcob then packs
        /// them two to a byte, and a sign nibble is ORed into the last byte.
        /// </summary>
        internal static int yotopack(RCB zarcb, ref SqlBlock zaSqlBlock, byte[] zacobolval, int zaoffset,
          uint zanipsc, uint zanippr, uint zaniplt, ref decimal zadecimalval)
        {
            int[] bits;
            byte[] digits;
            byte[] aligned;

            long low;
            long mid;
            long mantissa;
            int digitCount = 0, dp = 0;
            int intDigits = 0;
            int pos = 0;
            int i = 0;
            int moved = 0;


            bits = Decimal.GetBits(ycutscale(zadecimalval, zanipsc & 0x7f));

            low = (uint)(0xffffffff) & bits[0];
            mid = (uint)(0xffffffff) & bits[1];
            mantissa = low | mid << 32;


            dp = (bits[3] & (0x00FF0000)) >> 16; // value must be between 0 and 28
            long sign = bits[3] >> (int)31 & 1;
            //-----------------------------------
            // STEP 2 convert to discrete numbers
            //-----------------------------------
            digits = new byte[19];

            // Type 10 makes ystodiscob store raw digit values 0 to 9 instead of ASCII, which is
            // the form the nibble packing takes, and the padding below uses 0 rather than '0' for
            // the same reason.
            digitCount = ystodiscob(digits, (ulong)mantissa, 10);
            intDigits = digitCount - dp;
            if (intDigits < 0) intDigits = 0;


            //---------------------
            // STEP 3  cobol alignment
            //---------------------
            pos = 0;
            // aligned has exactly zanippr entries, and the two steps below fill them all: the
            // integer positions, then the scale positions.
            aligned = new byte[zanippr];
            if (intDigits < (zanippr - (zanipsc & 0x7f)))
            {
                i = 0;
                for (; i < ((zanippr - (zanipsc & 0x7f)) - intDigits); i++)
                {
                    aligned[pos++] = 0;
                }
                i = 0;
                for (; i < intDigits; i++)
                {
                    aligned[pos++] = (byte)digits[19 - digitCount + i];
                    moved++;
                }
            }
            else
            {

                i = 0;
                for (; i < (zanippr - (zanipsc & 0x7f)); i++)
                {
                    aligned[pos++] = (byte)digits[19 - dp - (long)(zanippr - (zanipsc & 0x7f)) + i];
                    moved++;
                }
                if (intDigits != (zanippr - (zanipsc & 0x7f)))
                {
                    yerrmsg(zarcb, ref zaSqlBlock, null, -999999005, false);
                }
            }
            if ((zanipsc & 0x7f) > 0)
            {
                if (dp >= (zanipsc & 0x7f))
                {
                    i = 0;
                    for (; i < (zanipsc & 0x7f); i++)
                    {
                        aligned[pos++] = (byte)digits[19 - dp + i];
                        moved++;
                    }
                }
                else
                {
                    i = 0;
                    for (; i < dp; i++)
                    {
                        aligned[pos++] = (byte)digits[19 - dp + i];
                        moved++;
                    }
                    i = 0;
                    for (; i < (zanipsc & 0x7f) - dp; i++)
                    {
                        aligned[pos++] = 0;
                        if (moved > 0)
                        {
                            moved++;
                        }
                    }
                }
            }

            //------------------------
            // STEP 4 packed conversion
            //------------------------
            ystopackcob(zacobolval, zaoffset, zaniplt, aligned);

            // ystopackcob leaves the low nibble of the last byte zero, so ORing in 0x0D for
            // negative or 0x0C for positive sets the sign nibble that ypacktoo checks. Example:
            // -12.5 with zanippr 3, scale 1 and zaniplt 2 gives aligned 1, 2, 5, which is packed
            // to 0x12 0x50 and becomes 0x12 0x5D.
            if (sign == 1)
            {
                zacobolval[zaoffset + (zaniplt - 1)] = 
                    (byte)((uint)zacobolval[zaoffset + (zaniplt - 1)] | 0x0D);
            }
            else
            {
                zacobolval[zaoffset + (zaniplt - 1)] = 
                    (byte)((uint)zacobolval[zaoffset + (zaniplt - 1)] | 0x0C);
            }

            return moved;
        }

        /// <summary>
        /// Returns zadecimal cut down, without rounding, to zascale decimals when it has more, as
        /// the routines above keep only that many; otherwise zadecimal itself. A value the field
        /// holds then fits the 19-byte digit buffer and the low 64 bits those routines read,
        /// whatever its scale. Example: 2/3 at scale 28 with zascale 2 gives 0.66.
        /// </summary>
        internal static decimal ycutscale(decimal zadecimal, uint zascale)
        {
            // The scale is in bits 16 to 23 of the flags word. Any scale up to zascale returns the
            // value unchanged, and so does every value when zascale is 28 or more, so the
            // constructor below only ever sees a zascale below 28.
            if (((System.Decimal.GetBits(zadecimal)[3] >> 16) & 0xFF) <= zascale)
            {
                return zadecimal;
            }
            // new decimal(1, 0, 0, false, zascale) is one unit in the last kept place, 0.01 for
            // zascale 2. The remainder keeps the sign of zadecimal, so subtracting it truncates
            // toward zero for negatives too: -2/3 gives -0.66. Round then brings the stored scale
            // down to zascale, which the callers read as dp.
            return Decimal.Round(zadecimal - zadecimal % new decimal(1, 0, 0, false, (byte)zascale), (int)zascale);
        }

        /// <summary>
        /// Spreads zalow into 19 decimal digits in zacobval, right-aligned so that entry 0 is the
        /// 10^18 place and entry 18 is the units. Returns the place number of the highest nonzero
        /// digit, or 0 when zalow is 0. zatype 10 stores raw values 0 to 9, and any other zatype
        /// stores ASCII '0' to '9'. Example: 125 with zatype 6 gives sixteen '0' then '1' '2' '5'
        /// and returns 3.
        /// </summary>
        internal static int ystodiscob(byte[] zacobval, ulong zalow, byte zatype)
        {
            var pos = 0;
            int digit;
            int significant = 0;
            int zero;

            if (zatype == 10)
            {
                zero = 0;
            }
            else
            {
                zero = 0x30; /* '0' */
            }

            // Values below 10^9 skip the ten high places and get ten zero digits; either way pos
            // is 10 afterwards, so the nine low places always land in entries 10 to 18.
            if (1000000000 <= zalow)
            {
                digit = zero;
                // Each place is found without division by testing 8, 4, 2 and 1 times the place
                // value in turn and subtracting each one that fits. Since the remainder is below
                // ten times the place, the four tests add up to the digit; at this top place that
                // holds for zalow below 10^19, the most 19 entries can show.
                if (8000000000000000000 <= zalow)
                {
                    digit += 8;
                    zalow -= 8000000000000000000;

                }
                if (4000000000000000000 <= zalow)
                {
                    digit += 4;
                    zalow -= 4000000000000000000;

                }
                if (2000000000000000000 <= zalow)
                {
                    digit += 2;
                    zalow -= 2000000000000000000;

                }
                if (1000000000000000000 <= zalow)
                {
                    digit++;
                    zalow -= 1000000000000000000;

                }
                // significant is set at the first nonzero digit met from the top and is never
                // changed afterwards, so it records the highest nonzero place, from 19 here down
                // to 1 at the units.
                if (significant == 0)
                {
                    if (digit > zero)
                    {
                        significant = 19;
                    }
                }
                zacobval[pos++] = (byte)digit;

                digit = zero;

                if (800000000000000000 <= zalow)
                {
                    digit += 8;
                    zalow -= 800000000000000000;

                }
                if (400000000000000000 <= zalow)
                {
                    digit += 4;
                    zalow -= 400000000000000000;

                }
                if (200000000000000000 <= zalow)
                {
                    digit += 2;
                    zalow -= 200000000000000000;

                }
                if (100000000000000000 <= zalow)
                {
                    digit++;
                    zalow -= 100000000000000000;

                }
                if (significant == 0)
                {
                    if (digit > zero)
                    {
                        significant = 18;
                    }
                }
                zacobval[pos++] = (byte)digit;

                digit = zero;

                if (80000000000000000 <= zalow)
                {
                    digit += 8;
                    zalow -= 80000000000000000;

                }
                if (40000000000000000 <= zalow)
                {
                    digit += 4;
                    zalow -= 40000000000000000;

                }
                if (20000000000000000 <= zalow)
                {
                    digit += 2;
                    zalow -= 20000000000000000;

                }
                if (10000000000000000 <= zalow)
                {
                    digit++;
                    zalow -= 10000000000000000;

                }
                if (significant == 0)
                {
                    if (digit > zero)
                    {
                        significant = 17;
                    }
                }
                zacobval[pos++] = (byte)digit;

                digit = zero;

                if (8000000000000000 <= zalow)
                {
                    digit += 8;
                    zalow -= 8000000000000000;

                }
                if (4000000000000000 <= zalow)
                {
                    digit += 4;
                    zalow -= 4000000000000000;

                }
                if (2000000000000000 <= zalow)
                {
                    digit += 2;
                    zalow -= 2000000000000000;

                }
                if (1000000000000000 <= zalow)
                {
                    digit++;
                    zalow -= 1000000000000000;

                }
                if (significant == 0)
                {
                    if (digit > zero)
                    {
                        significant = 16;
                    }
                }
                zacobval[pos++] = (byte)digit;

                digit = zero;

                if (800000000000000 <= zalow)
                {
                    digit += 8;
                    zalow -= 800000000000000;

                }
                if (400000000000000 <= zalow)
                {
                    digit += 4;
                    zalow -= 400000000000000;

                }
                if (200000000000000 <= zalow)
                {
                    digit += 2;
                    zalow -= 200000000000000;

                }
                if (100000000000000 <= zalow)
                {
                    digit++;
                    zalow -= 100000000000000;

                }
                if (significant == 0)
                {
                    if (digit > zero)
                    {
                        significant = 15;
                    }
                }
                zacobval[pos++] = (byte)digit;

                digit = zero;

                if (80000000000000 <= zalow)
                {
                    digit += 8;
                    zalow -= 80000000000000;

                }
                if (40000000000000 <= zalow)
                {
                    digit += 4;
                    zalow -= 40000000000000;

                }
                if (20000000000000 <= zalow)
                {
                    digit += 2;
                    zalow -= 20000000000000;

                }
                if (10000000000000 <= zalow)
                {
                    digit++;
                    zalow -= 10000000000000;

                }
                if (significant == 0)
                {
                    if (digit > zero)
                    {
                        significant = 14;
                    }
                }
                zacobval[pos++] = (byte)digit;

                digit = zero;

                if (8000000000000 <= zalow)
                {
                    digit += 8;
                    zalow -= 8000000000000;

                }
                if (4000000000000 <= zalow)
                {
                    digit += 4;
                    zalow -= 4000000000000;

                }
                if (2000000000000 <= zalow)
                {
                    digit += 2;
                    zalow -= 2000000000000;

                }
                if (1000000000000 <= zalow)
                {
                    digit++;
                    zalow -= 1000000000000;

                }
                if (significant == 0)
                {
                    if (digit > zero)
                    {
                        significant = 13;
                    }
                }
                zacobval[pos++] = (byte)digit;

                digit = zero;

                if (800000000000 <= zalow)
                {
                    digit += 8;
                    zalow -= 800000000000;

                }
                if (400000000000 <= zalow)
                {
                    digit += 4;
                    zalow -= 400000000000;

                }
                if (200000000000 <= zalow)
                {
                    digit += 2;
                    zalow -= 200000000000;

                }
                if (100000000000 <= zalow)
                {
                    digit++;
                    zalow -= 100000000000;

                }
                if (significant == 0)
                {
                    if (digit > zero)
                    {
                        significant = 12;
                    }
                }
                zacobval[pos++] = (byte)digit;

                digit = zero;

                if (80000000000 <= zalow)
                {
                    digit += 8;
                    zalow -= 80000000000;

                }
                if (40000000000 <= zalow)
                {
                    digit += 4;
                    zalow -= 40000000000;

                }
                if (20000000000 <= zalow)
                {
                    digit += 2;
                    zalow -= 20000000000;

                }
                if (10000000000 <= zalow)
                {
                    digit++;
                    zalow -= 10000000000;

                }
                if (significant == 0)
                {
                    if (digit > zero)
                    {
                        significant = 11;
                    }
                }
                zacobval[pos++] = (byte)digit;

                digit = zero;

                if (8000000000 <= zalow)
                {
                    digit += 8;
                    zalow -= 8000000000;

                }
                if (4000000000 <= zalow)
                {
                    digit += 4;
                    zalow -= 4000000000;

                }
                if (2000000000 <= zalow)
                {
                    digit += 2;
                    zalow -= 2000000000;

                }
                if (1000000000 <= zalow)
                {
                    digit++;
                    zalow -= 1000000000;

                }
                if (significant == 0)
                {
                    if (digit > zero)
                    {
                        significant = 10;
                    }
                }
                zacobval[pos++] = (byte)digit;
            }
            else
            {
                pos = 0;
                for (; pos < 10; pos++)
                {
                    zacobval[pos] = (byte)zero;
                }
            }

            // The nine low places run for every input, continuing from pos 10.
            digit = zero;

            if (800000000 <= zalow)
            {
                digit += 8;
                zalow -= 800000000;

            }
            if (400000000 <= zalow)
            {
                digit += 4;
                zalow -= 400000000;

            }
            if (200000000 <= zalow)
            {
                digit += 2;
                zalow -= 200000000;

            }
            if (100000000 <= zalow)
            {
                digit++;
                zalow -= 100000000;

            }
            if (significant == 0)
            {
                if (digit > zero)
                {
                    significant = 9;
                }
            }
            zacobval[pos++] = (byte)digit;

            digit = zero;

            if (80000000 <= zalow)
            {
                digit += 8;
                zalow -= 80000000;

            }
            if (40000000 <= zalow)
            {
                digit += 4;
                zalow -= 40000000;

            }
            if (20000000 <= zalow)
            {
                digit += 2;
                zalow -= 20000000;

            }
            if (10000000 <= zalow)
            {
                digit++;
                zalow -= 10000000;

            }
            if (significant == 0)
            {
                if (digit > zero)
                {
                    significant = 8;
                }
            }
            zacobval[pos++] = (byte)digit;

            digit = zero;

            if (8000000 <= zalow)
            {
                digit += 8;
                zalow -= 8000000;

            }
            if (4000000 <= zalow)
            {
                digit += 4;
                zalow -= 4000000;

            }
            if (2000000 <= zalow)
            {
                digit += 2;
                zalow -= 2000000;

            }
            if (1000000 <= zalow)
            {
                digit++;
                zalow -= 1000000;

            }
            if (significant == 0)
            {
                if (digit > zero)
                {
                    significant = 7;
                }
            }
            zacobval[pos++] = (byte)digit;

            digit = zero;

            if (800000 <= zalow)
            {
                digit += 8;
                zalow -= 800000;

            }
            if (400000 <= zalow)
            {
                digit += 4;
                zalow -= 400000;

            }
            if (200000 <= zalow)
            {
                digit += 2;
                zalow -= 200000;

            }
            if (100000 <= zalow)
            {
                digit++;
                zalow -= 100000;

            }
            if (significant == 0)
            {
                if (digit > zero)
                {
                    significant = 6;
                }
            }
            zacobval[pos++] = (byte)digit;

            digit = zero;

            if (80000 <= zalow)
            {
                digit += 8;
                zalow -= 80000;

            }
            if (40000 <= zalow)
            {
                digit += 4;
                zalow -= 40000;

            }
            if (20000 <= zalow)
            {
                digit += 2;
                zalow -= 20000;

            }
            if (10000 <= zalow)
            {
                digit++;
                zalow -= 10000;

            }
            if (significant == 0)
            {
                if (digit > zero)
                {
                    significant = 5;
                }
            }
            zacobval[pos++] = (byte)digit;

            digit = zero;

            if (8000 <= zalow)
            {
                digit += 8;
                zalow -= 8000;

            }
            if (4000 <= zalow)
            {
                digit += 4;
                zalow -= 4000;

            }
            if (2000 <= zalow)
            {
                digit += 2;
                zalow -= 2000;

            }
            if (1000 <= zalow)
            {
                digit++;
                zalow -= 1000;

            }
            if (significant == 0)
            {
                if (digit > zero)
                {
                    significant = 4;
                }
            }
            zacobval[pos++] = (byte)digit;

            digit = zero;

            // For 125, the 100 place takes 100, giving digit 1 with 25 left and setting
            // significant to 3; the 10 place then takes 20 for 2, and the units take 4 and 1 for
            // 5.
            if (800 <= zalow)
            {
                digit += 8;
                zalow -= 800;

            }
            if (400 <= zalow)
            {
                digit += 4;
                zalow -= 400;

            }
            if (200 <= zalow)
            {
                digit += 2;
                zalow -= 200;

            }
            if (100 <= zalow)
            {
                digit++;
                zalow -= 100;

            }
            if (significant == 0)
            {
                if (digit > zero)
                {
                    significant = 3;
                }
            }
            zacobval[pos++] = (byte)digit;

            digit = zero;

            if (80 <= zalow)
            {
                digit += 8;
                zalow -= 80;

            }
            if (40 <= zalow)
            {
                digit += 4;
                zalow -= 40;

            }
            if (20 <= zalow)
            {
                digit += 2;
                zalow -= 20;

            }
            if (10 <= zalow)
            {
                digit++;
                zalow -= 10;

            }
            if (significant == 0)
            {
                if (digit > zero)
                {
                    significant = 2;
                }
            }
            zacobval[pos++] = (byte)digit;

            digit = zero;

            if (8 <= zalow)
            {
                digit += 8;
                zalow -= 8;

            }
            if (4 <= zalow)
            {
                digit += 4;
                zalow -= 4;

            }
            if (2 <= zalow)
            {
                digit += 2;
                zalow -= 2;

            }
            if (1 <= zalow)
            {
                digit++;
                zalow -= 1;
            }

            // A zero zalow never raises any digit above zero, so significant stays 0 and callers
            // treat the value as having no digits.
            if (significant == 0)
            {
                if (digit > zero)
                {
                    significant = 1;
                }
            }
            // The units digit goes to entry 18 without advancing pos; it is the last of the 19
            // writes.
            zacobval[pos] = (byte)digit;

            return significant;
        }
        /// <summary>
        /// Packs zalow, one digit value per entry, into the zacoblength bytes that end at
        /// zacobofset + zacoblength - 1. It fills from the rightmost digit backwards, two nibbles
        /// per byte. The last digit goes to the high nibble of the last byte, and that byte's low
        /// nibble is left zero for the caller's sign.
        /// </summary>
        internal static void ystopackcob(byte[] zacobval, int zacobofset, uint zacoblength, byte[] zalow)
        {
            int src;
            int dst;
            int i = 0;
            dst = zacobofset + (int)zacoblength - 1;

            src = zalow.Length - 1;
            // Example with digits 1, 2, 3, 4 and zacoblength 3: the last byte becomes 0x40 and the
            // loop makes the middle byte 0x23. It then writes 1 into the first byte's low nibble
            // and stops, giving 0x01 0x23 0x40.
            zacobval[dst--] = (byte)((zalow[src--] & 0x0f) << 4);


            i = 0;
            // Each pass assigns the low nibble first, which clears the byte's old high nibble, and
            // then ORs in a high nibble only if a digit remains. With an even digit count, the
            // first byte therefore keeps a zero high nibble, the pad nibble that ypacktoo skips.
            for (; i < zalow.Length - 1; i += 2)
            {
                zacobval[dst] = (byte)(zalow[src--] & 0x0f);
                // Stops once zalow[0] has been used, so the source index never goes below zero.
                if (src < 0)
                    break;
                zacobval[dst--] |= (byte)((zalow[src--] & 0x0f) << 4);

            }
            if (zalow.Length < ((zacoblength * 2) - 1))
            {
                zacobval[zacobofset] |= ((byte)(zacobval[zacobofset] & 0x0f));
            }


        }
    }
}
