using System;
using System.Numerics;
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

        // Mask of one word.
        private const uint ZCWMASK = 0xffff;

        // 2 ** (ZCXSIZE * 16): the buffer holds an integer modulo this value.
        private static readonly BigInteger ZCMODULUS = BigInteger.One << (ZCXSIZE * 16);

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
            int zwscl = Math.Min(zax.scl, zay.scl);
            Store(Aligned(zax, zwscl) + Aligned(zay, zwscl), zwscl, zaz);
        }

        // ==================================================================================
        // J M P 8 S U B X
        // zaz = zax - zay, the scales being aligned first.
        //
        internal static void JMP8SUBX(RCB zarcb, fixbuf zax, fixbuf zay, fixbuf zaz)
        {
            int zwscl = Math.Min(zax.scl, zay.scl);
            Store(Aligned(zax, zwscl) - Aligned(zay, zwscl), zwscl, zaz);
        }

        // ==================================================================================
        // J M P 8 M U L X
        // zaz = zax * zay; the scale of the product is the sum of the scales.
        //
        internal static void JMP8MULX(RCB zarcb, fixbuf zax, fixbuf zay, fixbuf zaz)
        {
            Store(ToInteger(zax) * ToInteger(zay), zax.scl + zay.scl, zaz);
        }

        // ==================================================================================
        // J M P 8 D I V X
        // zaz = zax / zay. The dividend is first multiplied by a power of ten so that the
        // quotient fills the buffer; the quotient is truncated. A zero divisor gives zero.
        //
        internal static void JMP8DIVX(RCB zarcb, fixbuf zax, fixbuf zay, fixbuf zaz)
        {
            BigInteger zwy = ToInteger(zay);
            if (zwy.IsZero)
            {
                fixbuf.Clear(zaz);
                return;
            }
            BigInteger zwx = ToInteger(zax);
            int zwbitsx = BitLength(zwx);
            int zwbitsy = BitLength(zwy);

            // Each factor of ten adds a little more than 3.3 bits, so dividing the missing bits
            // by 3.3 gives at least enough powers of ten.
            int zk = 0;
            if (zwbitsx < ZCQBITS + zwbitsy)
                zk = ((ZCQBITS + zwbitsy - zwbitsx) * 10 + 32) / 33;

            Store(zwx * BigInteger.Pow(10, zk) / zwy, zax.scl - zk - zay.scl, zaz);
        }

        // ==================================================================================
        // J M P 8 N E G X
        // zax = -zax, in place.
        //
        internal static void JMP8NEGX(RCB zarcb, fixbuf zax)
        {
            SetWords(-ToInteger(zax), zax);
        }

        // ==================================================================================
        // J M P 8 M X 1 0
        // Multiplies the integer of zax by ten, in place; the scale is left as it is, so the
        // digits move one decimal place up. Bits carried out of the top word are lost.
        //
        internal static void JMP8MX10(RCB zarcb, fixbuf zax)
        {
            SetWords(ToInteger(zax) * 10, zax);
        }

        // ==================================================================================
        // J M P 8 D X 1 0
        // Divides the integer of zax by ten, in place, truncating toward zero; the scale is left
        // as it is. zarem receives the remainder of the magnitude (0 to 9).
        //
        internal static void JMP8DX10(RCB zarcb, fixbuf zax, out uint zarem)
        {
            BigInteger zwrem;
            SetWords(BigInteger.DivRem(ToInteger(zax), 10, out zwrem), zax);
            zarem = (uint)BigInteger.Abs(zwrem);
        }

        // ==================================================================================
        // J M P 8 C M P X
        // Compares zax with zay after aligning the scales: -1 if less, 0 if equal, 1 if
        // greater.
        //
        internal static int JMP8CMPX(RCB zarcb, fixbuf zax, fixbuf zay)
        {
            int zwscl = Math.Min(zax.scl, zay.scl);
            return (Aligned(zax, zwscl) - Aligned(zay, zwscl)).Sign;
        }

        //
        // ==================================================================================
        // Helpers between the buffer and its integer value.
        // ----------------------------------------------------------------------------------
        //

        // The two's-complement integer held in the words of zax.
        private static BigInteger ToInteger(fixbuf zax)
        {
            BigInteger zw = BigInteger.Zero;
            for (int zi = ZCXSIZE - 1; zi >= 0; zi--)
                zw = (zw << 16) | (zax.b[zi] & ZCWMASK);
            return zw >= ZCMODULUS >> 1 ? zw - ZCMODULUS : zw;
        }

        // Writes zav into the words of zax, modulo the size of the buffer; the scale is kept.
        private static void SetWords(BigInteger zav, fixbuf zax)
        {
            zav %= ZCMODULUS;
            if (zav.Sign < 0)
                zav += ZCMODULUS;
            for (int zi = 0; zi < ZCXSIZE; zi++)
            {
                zax.b[zi] = (uint)(zav & ZCWMASK);
                zav >>= 16;
            }
        }

        // The number of bits of the magnitude of zav.
        private static int BitLength(BigInteger zav)
        {
            byte[] zw = BigInteger.Abs(zav).ToByteArray();
            int zi = zw.Length - 1;
            while (zi > 0 && zw[zi] == 0)
                zi--;
            int zbits = zi * 8;
            for (int zt = zw[zi]; zt != 0; zt >>= 1)
                zbits++;
            return zbits;
        }

        // The value of zax multiplied up to the scale zascl (not above its own).
        private static BigInteger Aligned(fixbuf zax, int zascl)
        {
            return ToInteger(zax) * BigInteger.Pow(10, zax.scl - zascl);
        }

        // Stores a value with its scale in zaz. While it does not fit in the buffer (with room
        // for the sign bit), the lowest decimal digit is dropped.
        private static void Store(BigInteger zav, int zascl, fixbuf zaz)
        {
            while (BitLength(zav) > ZCXSIZE * 16 - 1)
            {
                zav /= 10;
                zascl++;
            }
            SetWords(zav, zaz);
            zaz.scl = zascl;
        }
    }
}
