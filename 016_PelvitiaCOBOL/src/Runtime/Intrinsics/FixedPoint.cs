using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// Arithmetic on fixed-point values (fixbuf). A value is held in ZCXSIZE words of 16 bits
    /// each, least significant word first, as a two's-complement integer whose sign is the top
    /// bit of the last word; its value is that integer times ten to the power scl.
    /// The result buffer may be one of the operands. A result too large for the buffer keeps
    /// its high-order digits: low-order decimal digits are dropped and the scale raised.
    /// </summary>
    internal static class FixedPoint
    {
        //
        // ==================================================================================
        //
        // M A C R O   D E F I N I T I O N S
        //
        // ----------------------------------------------------------------------------------
        //

        // The size of a fixed-point number, in 16-bit words.
        private const int ZCXSIZE = fixbuf.ZCXSIZE;

        // Mask of one word, and the sign bit of the top word.
        private const uint ZCWMASK = 0xffff;
        private const uint ZCSIGN = 0x8000;

        // A quotient is developed to at least this many bits, so that it fills the buffer
        // before low-order digits are dropped.
        private const int ZCQBITS = ZCXSIZE * 16 + 8;

        //
        // ==================================================================================
        //
        // P R O C E D U R E / F U N C T I O N   D E F I N I T I O N
        //
        // ==================================================================================
        // J M P 8 A D D X
        // zaz = zax + zay, the scales being aligned first.
        //
        internal static void JMP8ADDX(RCB zarcb, fixbuf zax, fixbuf zay, fixbuf zaz)
        {
            bool zwneg;
            int zwscl;
            uint[] zwsum = AddAligned(zax, zay, false, out zwneg, out zwscl);
            Store(zwsum, zwneg, zwscl, zaz);
        }

        // ==================================================================================
        // J M P 8 S U B X
        // zaz = zax - zay, the scales being aligned first.
        //
        internal static void JMP8SUBX(RCB zarcb, fixbuf zax, fixbuf zay, fixbuf zaz)
        {
            bool zwneg;
            int zwscl;
            uint[] zwsum = AddAligned(zax, zay, true, out zwneg, out zwscl);
            Store(zwsum, zwneg, zwscl, zaz);
        }

        // ==================================================================================
        // J M P 8 M U L X
        // zaz = zax * zay; the scale of the product is the sum of the scales.
        //
        internal static void JMP8MULX(RCB zarcb, fixbuf zax, fixbuf zay, fixbuf zaz)
        {
            bool zwnegx, zwnegy;
            uint[] zwx = Magnitude(zax, ZCXSIZE, out zwnegx);
            uint[] zwy = Magnitude(zay, ZCXSIZE, out zwnegy);
            uint[] zwp = new uint[2 * ZCXSIZE];
            int zi, zj;
            uint zcarry;

            for (zi = 0; zi < ZCXSIZE; zi++)
            {
                if (zwx[zi] == 0)
                    continue;
                zcarry = 0;
                for (zj = 0; zj < ZCXSIZE; zj++)
                {
                    // A 16 x 16-bit product plus two 16-bit values stays below 2^32.
                    uint zt = zwx[zi] * zwy[zj] + zwp[zi + zj] + zcarry;
                    zwp[zi + zj] = zt & ZCWMASK;
                    zcarry = zt >> 16;
                }
                zwp[zi + ZCXSIZE] = zcarry;
            }
            Store(zwp, zwnegx != zwnegy, zax.scl + zay.scl, zaz);
        }

        // ==================================================================================
        // J M P 8 D I V X
        // zaz = zax / zay. The dividend is first multiplied by a power of ten so that the
        // quotient fills the buffer; the quotient is truncated. A zero divisor gives zero.
        //
        internal static void JMP8DIVX(RCB zarcb, fixbuf zax, fixbuf zay, fixbuf zaz)
        {
            bool zwnegx, zwnegy;
            uint[] zwy = Magnitude(zay, ZCXSIZE, out zwnegy);
            int zwbitsy = BitLength(zwy);
            int zwscl;
            int zk;

            if (zwbitsy == 0)
            {
                fixbuf.Clear(zaz);
                return;
            }

            uint[] zwx = Magnitude(zax, ZCXSIZE, out zwnegx);
            int zwbitsx = BitLength(zwx);

            // Each factor of ten adds a little more than 3.3 bits, so dividing the missing bits
            // by 3.3 gives at least enough powers of ten.
            zk = 0;
            if (zwbitsx < ZCQBITS + zwbitsy)
                zk = ((ZCQBITS + zwbitsy - zwbitsx) * 10 + 32) / 33;

            uint[] zwn = Widen(zwx, ZCXSIZE + (zk * 4 + 15) / 16 + 1);
            for (int zi = 0; zi < zk; zi++)
                MulSmall(zwn, 10);

            uint[] zwq = Divide(zwn, zwy);
            zwscl = zax.scl - zk - zay.scl;
            Store(zwq, zwnegx != zwnegy, zwscl, zaz);
        }

        // ==================================================================================
        // J M P 8 N E G X
        // zax = -zax, in place.
        //
        internal static void JMP8NEGX(RCB zarcb, fixbuf zax)
        {
            Negate(zax.b, ZCXSIZE);
        }

        // ==================================================================================
        // J M P 8 M X 1 0
        // Multiplies the integer of zax by ten, in place; the scale is left as it is, so the
        // digits move one decimal place up. Bits carried out of the top word are lost.
        //
        internal static void JMP8MX10(RCB zarcb, fixbuf zax)
        {
            uint zcarry = 0;
            for (int zi = 0; zi < ZCXSIZE; zi++)
            {
                uint zt = (zax.b[zi] & ZCWMASK) * 10 + zcarry;
                zax.b[zi] = zt & ZCWMASK;
                zcarry = zt >> 16;
            }
        }

        // ==================================================================================
        // J M P 8 D X 1 0
        // Divides the integer of zax by ten, in place, truncating toward zero; the scale is left
        // as it is. zarem receives the remainder of the magnitude (0 to 9).
        //
        internal static void JMP8DX10(RCB zarcb, fixbuf zax, out uint zarem)
        {
            bool zwneg;
            uint[] zwx = Magnitude(zax, ZCXSIZE, out zwneg);
            zarem = DivSmall(zwx, 10);
            if (zwneg)
                Negate(zwx, ZCXSIZE);
            for (int zi = 0; zi < ZCXSIZE; zi++)
                zax.b[zi] = zwx[zi];
        }

        // ==================================================================================
        // J M P 8 C M P X
        // Compares zax with zay after aligning the scales: -1 if less, 0 if equal, 1 if
        // greater.
        //
        internal static int JMP8CMPX(RCB zarcb, fixbuf zax, fixbuf zay)
        {
            bool zwneg;
            int zwscl;
            uint[] zwdiff = AddAligned(zax, zay, true, out zwneg, out zwscl);
            if (BitLength(zwdiff) == 0)
                return 0;
            return zwneg ? -1 : 1;
        }

        //
        // ==================================================================================
        // Helpers on unsigned magnitudes: arrays of 16-bit words, least significant first.
        // ----------------------------------------------------------------------------------
        //

        // The magnitude of zax in an array of zalen words (at least ZCXSIZE), and its sign.
        private static uint[] Magnitude(fixbuf zax, int zalen, out bool zaneg)
        {
            uint[] zw = new uint[zalen];
            for (int zi = 0; zi < ZCXSIZE; zi++)
                zw[zi] = zax.b[zi] & ZCWMASK;
            zaneg = (zw[ZCXSIZE - 1] & ZCSIGN) != 0;
            // The most negative value negates to itself, which read unsigned is its magnitude.
            if (zaneg)
                Negate(zw, ZCXSIZE);
            return zw;
        }

        // Two's-complement negation of the first zalen words, in place.
        private static void Negate(uint[] zaw, int zalen)
        {
            uint zcarry = 1;
            for (int zi = 0; zi < zalen; zi++)
            {
                uint zt = ((~zaw[zi]) & ZCWMASK) + zcarry;
                zaw[zi] = zt & ZCWMASK;
                zcarry = zt >> 16;
            }
        }

        // zaw copied into a longer array.
        private static uint[] Widen(uint[] zaw, int zalen)
        {
            uint[] zw = new uint[zalen > zaw.Length ? zalen : zaw.Length];
            for (int zi = 0; zi < zaw.Length; zi++)
                zw[zi] = zaw[zi];
            return zw;
        }

        private static int BitLength(uint[] zaw)
        {
            for (int zi = zaw.Length - 1; zi >= 0; zi--)
            {
                if (zaw[zi] != 0)
                {
                    int zbits = 0;
                    for (uint zt = zaw[zi]; zt != 0; zt >>= 1)
                        zbits++;
                    return zi * 16 + zbits;
                }
            }
            return 0;
        }

        private static void MulSmall(uint[] zaw, uint zam)
        {
            uint zcarry = 0;
            for (int zi = 0; zi < zaw.Length; zi++)
            {
                uint zt = zaw[zi] * zam + zcarry;
                zaw[zi] = zt & ZCWMASK;
                zcarry = zt >> 16;
            }
        }

        // Divides in place and returns the remainder.
        private static uint DivSmall(uint[] zaw, uint zad)
        {
            uint zrem = 0;
            for (int zi = zaw.Length - 1; zi >= 0; zi--)
            {
                uint zt = (zrem << 16) | zaw[zi];
                zaw[zi] = zt / zad;
                zrem = zt % zad;
            }
            return zrem;
        }

        private static int CompareMagnitude(uint[] zaa, uint[] zab)
        {
            int zlen = zaa.Length > zab.Length ? zaa.Length : zab.Length;
            for (int zi = zlen - 1; zi >= 0; zi--)
            {
                uint zta = zi < zaa.Length ? zaa[zi] : 0;
                uint ztb = zi < zab.Length ? zab[zi] : 0;
                if (zta != ztb)
                    return zta < ztb ? -1 : 1;
            }
            return 0;
        }

        // zaa + zab, or zaa - zab when zaa is not less than zab, in a new array.
        private static uint[] AddMagnitude(uint[] zaa, uint[] zab, bool zasub)
        {
            int zlen = (zaa.Length > zab.Length ? zaa.Length : zab.Length) + 1;
            uint[] zw = new uint[zlen];
            int zcarry = 0;
            for (int zi = 0; zi < zlen; zi++)
            {
                int zta = zi < zaa.Length ? (int)zaa[zi] : 0;
                int ztb = zi < zab.Length ? (int)zab[zi] : 0;
                int zt = zasub ? zta - ztb + zcarry : zta + ztb + zcarry;
                zcarry = zt >> 16;      // arithmetic shift: -1 is a borrow
                zw[zi] = (uint)zt & ZCWMASK;
            }
            return zw;
        }

        // zan / zad by shift and subtract (zad not zero).
        private static uint[] Divide(uint[] zan, uint[] zad)
        {
            uint[] zq = new uint[zan.Length];
            uint[] zr = new uint[zad.Length + 1];
            for (int zbit = BitLength(zan) - 1; zbit >= 0; zbit--)
            {
                // zr = zr * 2 + next bit of the dividend
                uint zin = (zan[zbit >> 4] >> (zbit & 15)) & 1;
                for (int zi = 0; zi < zr.Length; zi++)
                {
                    uint zt = (zr[zi] << 1) | zin;
                    zr[zi] = zt & ZCWMASK;
                    zin = zt >> 16;
                }
                if (CompareMagnitude(zr, zad) >= 0)
                {
                    uint[] zt2 = AddMagnitude(zr, zad, true);
                    for (int zi = 0; zi < zr.Length; zi++)
                        zr[zi] = zt2[zi];
                    zq[zbit >> 4] |= 1u << (zbit & 15);
                }
            }
            return zq;
        }

        // The signed sum zax + zay (or difference) on scales aligned to the smaller scale,
        // returned as magnitude and sign.
        private static uint[] AddAligned(fixbuf zax, fixbuf zay, bool zasub, out bool zaneg, out int zascl)
        {
            bool zwnegx, zwnegy;
            int zwscl = zax.scl < zay.scl ? zax.scl : zay.scl;
            uint[] zwx = Aligned(zax, zwscl, out zwnegx);
            uint[] zwy = Aligned(zay, zwscl, out zwnegy);
            if (zasub)
                zwnegy = !zwnegy;

            uint[] zw;
            zascl = zwscl;
            if (zwnegx == zwnegy)
            {
                zw = AddMagnitude(zwx, zwy, false);
                zaneg = zwnegx;
            }
            else if (CompareMagnitude(zwx, zwy) >= 0)
            {
                zw = AddMagnitude(zwx, zwy, true);
                zaneg = zwnegx;
            }
            else
            {
                zw = AddMagnitude(zwy, zwx, true);
                zaneg = zwnegy;
            }
            return zw;
        }

        // The magnitude of zax multiplied up to the scale zascl (not above its own).
        private static uint[] Aligned(fixbuf zax, int zascl, out bool zaneg)
        {
            int zd = zax.scl - zascl;
            uint[] zw = Magnitude(zax, ZCXSIZE + (zd * 4 + 15) / 16 + 1, out zaneg);
            for (int zi = 0; zi < zd; zi++)
                MulSmall(zw, 10);
            return zw;
        }

        // Stores a magnitude with its sign and scale in zaz. While it does not fit in the
        // buffer (with room for the sign bit), the lowest decimal digit is dropped.
        private static void Store(uint[] zaw, bool zaneg, int zascl, fixbuf zaz)
        {
            while (BitLength(zaw) > ZCXSIZE * 16 - 1)
            {
                DivSmall(zaw, 10);
                zascl++;
            }
            uint[] zw = Widen(zaw, ZCXSIZE);
            // A zero result is always positive.
            if (zaneg && BitLength(zw) != 0)
                Negate(zw, ZCXSIZE);
            for (int zi = 0; zi < ZCXSIZE; zi++)
                zaz.b[zi] = zw[zi];
            zaz.scl = zascl;
        }
    }
}
