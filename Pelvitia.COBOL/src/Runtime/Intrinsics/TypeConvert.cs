using Pelvitia.COBOL.Runtime.Nucleus;
using Pelvitia.COBOL.Runtime.ProgramControl;

using System;
using System.Text;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// An internal class for doing conversions.
    /// </summary>
    internal sealed class TypeConvert
    {
        //
        // ==================================================================================
        //
        // M A C R O   D E F I N I T I O N S
        //
        // ----------------------------------------------------------------------------------
        // This segment contains the macro definitions for values which are incorporated
        // into program logic.
        //

        // The size of a fixed-point number, in 16-bit words.
        private const int ZCXSIZE = 12;

        // Sign-control flags for zoned-decimal conversion.
        private const int LEADING_SIGN = 1, COMBINED_SIGN = 2, NO_SIGN = 4;

        private TypeConvert()
        {
        }
        //
        // ==================================================================================
        //
        // P R O C E D U R E / F U N C T I O N   D E F I N I T I O N
        //
        // ==================================================================================
        // J M P 8 B T O X <XDI-1>
        // This procedure converts its input areas to a fixed-point value and generates it in
        // the specified destination area.
        //
        internal static void JMP8BTOX(RCB zarcb,
                         COBOLData zas,
                         int zaslen,
                         int zasscl,
                         fixbuf zad)
        {
            int zw;
            UInt16 k;
            int kk;

            // Only whole 16-bit words are copied, so an odd length drops its last byte. For
            // example, zaslen 4 copies two words and the remaining ten of the ZCXSIZE words carry
            // the sign fill.
            kk = (Int16)zaslen;
            kk /= 2;
            for (zw = 0; zw < kk; zw++)
                zad.b[zw] = BitConverter.ToUInt16(zas.Block, zas.Offset + 2 * zw);
            // Sign-extends from the top bit of the last source byte, which is the most significant
            // byte in little-endian order, so a negative binary field fills the upper words with
            // 0xffff.
            if ((zas.Block[zas.Offset + zaslen - 1] & 0x80) == 0) k = 0; else k = 0xffff;
            for (zw = kk; zw < ZCXSIZE; zw++)
                zad.b[zw] = k;
            zad.scl = zasscl;
        }
        // JMP8BTOX

        // JMP8BTOX
        // ==================================================================================
        // J M P 8 B T O X <XDI-2>
        // This procedure converts its input areas to a fixed-point value and generates it in
        // the specified destination area.
        //
        internal static void JMP8BTOX(RCB zarcb,
                         ulong zas,
                         Int32 zaslen,
                         Int32 zasscl,
                         fixbuf zad)
        {
            Int32 zw;
            byte[] zasb = BitConverter.GetBytes(zas);
            Int16 kk = (Int16)zaslen;

            kk /= 2;

            // This overload never sign-extends: the upper words are always zero because the source
            // is unsigned.
            fixbuf.Clear(zad);
            for (zw = 0; zw < kk; zw++)
                zad.b[zw] = BitConverter.ToUInt16(zasb, 2 * zw);
            for (zw = kk; zw < ZCXSIZE; zw++)
                zad.b[zw] = 0;
            zad.scl = zasscl;
        }
        // JMP8BTOX

        // JMP8BTOX
        // ==================================================================================
        // J M P 8 B T O X <XDI-3>
        // This procedure converts its input areas to a fixed-point value and generates it in
        // the specified destination area.
        //
        internal static void JMP8BTOX(RCB zarcb,
                         Int64 zas,
                         Int32 zaslen,
                         Int32 zasscl,
                         fixbuf zad)
        {
            Int32 zw;
            byte[] zasb = BitConverter.GetBytes(zas);
            Int16 kk = (Int16)zaslen;
            UInt16 k;

            kk /= 2;
            for (zw = 0; zw < kk; zw++)
                zad.b[zw] = BitConverter.ToUInt16(zasb, 2 * zw);
            // Sign fill comes from the 64-bit value itself, not from the byte at zaslen, so a
            // short length still takes the sign of the whole Int64.
            if (zas >= 0) k = 0; else k = 0xffff;
            for (zw = kk; zw < ZCXSIZE; zw++)
                zad.b[zw] = k;
            zad.scl = zasscl;
        }
        //
        // ==================================================================================
        //  <XDF-1>
        // JMP8DTOF
        //
        // This procedure converts a DISPLAY-type decimal digit string field to a
        // floating-point value and returns that value in the specified destination area.
        //
        internal static void JMP8DTOF(RCB zarcb,
                         COBOLData zas,
                         int zasLen,
                         int zasScale,
                         out double zaf)
        {
            bool zwn;
            bool zwe;

            zaf = 0.0f;
            double zbw;
            bool zcu;
            int zbu = 0;
            zwe = zwn = false;

            // A leading byte that is not an ASCII digit is taken as a sign character and skipped;
            // only '-' makes the result negative.
            zcu = (zas.Block[zas.Offset + 0] >= 0x30 && zas.Block[zas.Offset + 0] <= 0x39) ? true : false;
            if (!zcu)
            {
                zwe = (zas.Block[zas.Offset + zbu++] == 0x2d);
            }

            // The scan stops two bytes short of zasLen. An exponent is read by looking ahead two
            // bytes past 'E', so the tail is not parsed as mantissa digits.
            while (zbu < (zasLen - 2))
            {
                switch (zas.Block[zas.Offset + zbu])
                {
                    // Both ',' and '.' are skipped without changing the scale, so the position of
                    // the point is carried only by zasScale.
                    case 0x2c:
                    case 0x2e:
                        zbu++;
                        break;
                    case 0x45:
                        zcu = (zas.Block[zas.Offset + ++zbu] >= 0x30 && zas.Block[zas.Offset + zbu] <= 0x39) ? true : false;
                        if (!zcu)
                        {
                            zwn = (zas.Block[zas.Offset + zbu++] == 0x2d);
                        }

                        // A two-digit exponent is added to the scale, so "E-03" with scale 0 gives
                        // scale -3. The zbu index is not advanced past those digits here.
                        zasScale += (zwn ? -1 : 1) * (10 * (zas.Block[zas.Offset + zbu] & 0x0f)
                              + (zas.Block[zas.Offset + zbu + 1] & 0x0f));
                        break;
                    default:
                        // Any other byte counts as a digit by its low nibble, so ASCII '7' (0x37)
                        // adds 7.
                        zaf *= 10;
                        zaf += zas.Block[zas.Offset + zbu++] & 0xf;
                        break;
                }
            }
            JMP8PW10(zarcb, zasScale, out zbw);
            zaf *= zbw;
            if (zwe)
                zaf = -zaf;
        }
        //
        // ==================================================================================
        //  <XDF-1>
        // JMP8FTOX
        internal static void JMP8FTOX(RCB zarcb,
                         double zaf,
                         fixbuf zadest)
        {

            string zas;
            int zai;
            bool zawf = false;
            bool zwa = false;
            int zas1 = 0;
            int zax = 0;
            int zay = 0;
            int zaz = 0;
            COBOLData zabuf;


            fixbuf.Clear(zadest);

            zabuf.Block = new byte[50];
            zabuf.Offset = 0;
            zabuf.Length = 50;
            // The double is formatted as text into a 50-byte buffer and then parsed digit by
            // digit, so the fixed-point mantissa matches the decimal text rather than the binary
            // fraction.
            FloatConvert.JMP2IFEF(null, ref zaf, 8u, zabuf, 0x8011000Fu);
            zas = new string(Encoding.UTF8.GetChars(zabuf.Block, 0, 50));

            if (char.IsNumber(zas[0]))
            {
                zawf = true;
            }
            else
            {
                zwa = zas[0] == '-';
            }
            Int16 l;
            for (l = 0; l < 50; l++) 
            {
                // The formatted text ends at the first NUL character. If there is none, all 50
                // characters are scanned.
                if (zas[l] == 0)
                {
                    break;
                }
            }
            bool zbv = false;
            for (zai = (zawf ? 0 : 1); zai < l; zai++)
            {
                switch (zas[zai])
                {
                    case '.':
                        // Once the point is seen, each later digit lowers the scale by one. For
                        // example, "12.34" gives mantissa 1234 and scale -2.
                        zbv = true;
                        break;
                    case 'E':
                        if (zas[zai+1] == '-')
                        {
                            zay++;
                        }
                        zax++;
                        // Exponent digits are read after the sign character if there is one. zax
                        // starts at 1 so that the sign position is skipped when there is no sign
                        // as well.
                        while (char.IsNumber(zas[zai + 1 + zax]))
                        {
                            zaz = zaz * 10 + (byte)char.GetNumericValue(zas[zai + 1 + zax++]);
                        }
                        if (zay != 0)
                        {
                            zaz = -zaz;
                        }
                        zas1 += zaz;
                        // Setting zai to l ends the scan, because nothing after the exponent is
                        // part of the number.
                        zai = l;
                        break;
                    default:
                        // Each digit shifts the accumulator one decimal place and then adds the
                        // digit's value.
                        FixedPoint.JMP8MX10(zarcb, zadest);
                        fixbuf f = new fixbuf();
                        f.b[0] = (uint)char.GetNumericValue(zas[zai]);
                        FixedPoint.JMP8ADDX(zarcb, zadest, f, zadest);
                        if (zbv)
                        {
                            zas1--;
                        }
                        break;
                }

            }
            if (zwa)
            {
                FixedPoint.JMP8NEGX(zarcb, zadest);
            }
            zadest.scl = zas1;
            return;
        } // JMP8FTOX
        //
        internal static bool JMP8NYBB(RCB zarcb,
                                    COBOLData zas,
                                    int zaslen,
                                    ref int zak,
                                    ref int zap,
                                    ref int zar,
                                    ref int zacount)
        {
            // A call with both cursors at zero starts a new scan, so the nibble counter is reset
            // only on the first call.
            if (zak == 0 && zap == 0)
                zacount = 0;
            if (zap == 0)
            {
                // The high nibble of a byte is read first. The byte index zak advances only after
                // its low nibble has been read.
                zar = zas.Block[zas.Offset + zak] >> 4;
                zap = 1;
            }
            else
            {
                zar = zas.Block[zas.Offset + zak++] & 0xf;
                zap = 0;
            }
            // The call returns false on the call that reads nibble number zaslen. That last nibble
            // stays in zar, so callers can read the sign nibble after the loop ends.
            return !(zacount++ == zaslen);              /* Incrementing zacount */
        }
        //
        // JMP8NYBB

        //
        // ==================================================================================
        //  <XDF-1>
        //
        // JMP8PTOF
        //
        // This procedure converts a packed-decimal numeric string  to a floating-point
        // value and returns that value in the specified destination area. The packed decimal
        // has an implied decimal point with a scaling factor of zasscl. A sign nibble of
        // B or D means a negative number; any other sign nibble means a positive number.
        //
        internal static void JMP8PTOF(RCB zarcb,
                         COBOLData zas,
                         int zaslen,
                         int zasscl,
                         out double zaf)
        {

            int zar, zap;
            int zaz = 0;
            int zac = 0;
            int zaq;

            double zbw;

            zap = 0;
            zar = 0;

            zaf = 0.0f;
            // A packed field of n bytes holds 2n-1 digits and one sign nibble. For example, 3
            // bytes hold 5 digits and the sign.
            zaq = 2 * zaslen - 1;
            // The argument order here passes zar as zak and zaz as zar. Because of this, zar is
            // the byte index, zap is the half flag and zaz receives each nibble.
            while (JMP8NYBB(zarcb, zas, zaq, ref zar, ref zap, ref zaz, ref zac))
            {
                zaf *= 10;
                zaf += zaz;
            }

            JMP8PW10(zarcb, zasscl, out zbw);
            zaf *= zbw;
            // After the loop, zaz holds the final sign nibble. Only B and D mean a negative
            // number.
            if (zaz == 11 || zaz == 13)
            {
                zaf = -zaf;
            }
        }
        //--------------------------------------------------------------------------
        //  <XNCPT>
        //
        // JMP8PTOX
        //
        // This procedure converts a packed-decimal numeric string  to a fixed-point
        // value and returns that value in the specified destination area. The packed
        // decimal has an implied decimal point with a scaling factor of zasscl.
        //
        internal static void JMP8PTOX(RCB zarcb,
                         COBOLData zas,
                         int zaslen,
                         int zasscl,
                         fixbuf zad)
        {

            fixbuf zwah = new fixbuf();

            int zar, zap;
            int zaz = 0;
            int zac = 0;
            int zaq;

            fixbuf.Clear(zad);

            zap = 0;
            zar = 0;


            zaq = 2 * zaslen - 1;


            while (JMP8NYBB(zarcb, zas, zaq, ref zar, ref zap, ref zaz, ref zac))
            {
                zwah.b[0] = (uint)zaz;
                FixedPoint.JMP8MX10(zarcb, zad);
                FixedPoint.JMP8ADDX(zarcb, zad, zwah, zad);
            }
            // The sign nibble is left in zaz after the last call; it is never added as a digit.
            zwah.b[0] = (uint)zaz;
            if (zwah.b[0] == 0xb || zwah.b[0] == 0xd)
            {
                FixedPoint.JMP8NEGX(zarcb, zad);
            }
            zad.scl = zasscl;

        } // JMP8PTOX

        //--------------------------------------------------------------------------
        //  <XNCPT>
        //
        // JMP8PW10

        internal static void JMP8PW10(RCB zarcb,
                      int zan,
                      out double zaf)
        {
            int zw;
            int zwau;

            zaf = 1;
            // The result is built by repeated multiplication, so the cost grows with the size of
            // the scale. A negative exponent takes the reciprocal of the positive power.
            zwau = (zan < 0 ? -zan : zan);
            for (zw = 0; zw < zwau; zw++)
            {
                zaf *= 10;
            }
            if (zan < 0)
                zaf = 1.0 / zaf;
        } // JMP8PW10
        //
        // ==================================================================================
        //  <XDF-1>
        // JMP8XTOB
        internal static void JMP8XTOB(RCB zarcb,
                         fixbuf zas,
                         COBOLData zad,
                         int zadlen,
                         int zadscl)
        {
            UInt16[] zax = new UInt16[8]; 
            int zw;
            Int32 zat;
            uint zavsr;
            fixbuf zat2, zawf;

            zavsr = 0;
            zat2 = new fixbuf();
            zawf = new fixbuf();

            fixbuf.Copy(zas, zawf);
            // zat is positive when the source has more scale than the target, so the value is
            // multiplied up. It is negative when the value must be divided down.
            zat = zawf.scl - zadscl;
            if (zat > 0)
            {
                for (zw = 0; zw < zat; zw++)
                    FixedPoint.JMP8MX10(zarcb, zawf);
            }
            else if (zat < 0)
            {
                for (zw = 0; zw < -zat; zw++)
                    FixedPoint.JMP8DX10(zarcb, zawf, out zavsr);
                // Only the remainder from the last division decides rounding, so rounding is
                // half-up on that single digit. For example, 12.345 to scale -2 gives 1234 with
                // remainder 5, which rounds to 1235.
                if (zavsr >= 5)
                {
                    fixbuf.Clear(zat2);
                    zat2.b[0] = 0x01;
                    zat2.scl = zawf.scl;
                    // A negative value (top bit of word 11 set) is moved away from zero by adding
                    // -1, so rounding stays symmetric about zero.
                    if ((zawf.b[11] & 0x8000u) != 0)
                        FixedPoint.JMP8NEGX(zarcb, zat2);
                    FixedPoint.JMP8ADDX(zarcb, zawf, zat2, zawf);
                }
            }

            // The target receives zadlen/2 words taken from the low end of the buffer. Higher
            // words are dropped without any overflow check, and zax allows at most 8 words.
            Int16 zadl = (Int16)zadlen;
            zadl >>= 1;
            for (zw = 0; zw < zadl; zw++)
                zax[zw] = (UInt16)zawf.b[zw];
            for (zw = 0; zw < zadl; zw++)
                System.Buffer.BlockCopy(BitConverter.GetBytes(zax[zw]), 0, zad.Block, (zad.Offset + zw*2), 2);
        }
        // JMP8XTOB
        //
        // ==================================================================================
        //  <XDF-1>
        //
        // JMP8XTOB
        internal static void JMP8XTOB(RCB zarcb,
                         fixbuf zas,
                        out Int64 zad,
                         int zadlen,
                         int zadscl)
        {
            byte[] zax = new byte[8];
            int zw;
            Int32 zat;
            uint zavsr;
            fixbuf zat2, zawf;

            zavsr = 0;
            zat2 = new fixbuf();
            zawf = new fixbuf();

            fixbuf.Copy(zas, zawf);
            zat = zawf.scl - zadscl;
            if (zat > 0)
            {
                for (zw = 0; zw < zat; zw++)
                    FixedPoint.JMP8MX10(zarcb, zawf);
            }
            else if (zat < 0)
            {
                for (zw = 0; zw < -zat; zw++)
                    FixedPoint.JMP8DX10(zarcb, zawf, out zavsr);
                if (zavsr >= 5)
                {
                    fixbuf.Clear(zat2);
                    zat2.b[0] = 0x01;
                    zat2.scl = zawf.scl;
                    if ((zawf.b[11] & 0x8000u) != 0)
                        FixedPoint.JMP8NEGX(zarcb, zat2);
                    FixedPoint.JMP8ADDX(zarcb, zawf, zat2, zawf);
                }
            }

            // The unused high bytes of zax take the sign of the result, so a result shorter than
            // 8 bytes is sign-extended into the Int64.
            Int16 zadl = (Int16)zadlen;
            zadl >>= 1;
            for (zw = 0; zw < zadl; zw++)
                System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)zawf.b[zw]), 0, zax, 2 * zw, 2);
            if ((zawf.b[11] & 0x8000u) != 0)
                for (zw = 2 * zadl; zw < 8; zw++)
                    zax[zw] = 0xff;
            zad = BitConverter.ToInt64(zax, 0);
        }
        //--------------------------------------------------------------------------
        //  <XDF-1>
        //
        // JMP8XTOB
        internal static void JMP8XTOB(RCB zarcb,
                                fixbuf zas,
                                out ulong zad,
                                int zadlen,
                                int zadscl)
        {
            byte[] zax = new byte[8];
            int zw;
            Int32 zat;
            uint zavsr;
            fixbuf zat2, zawf;

            zavsr = 0;
            zat2 = new fixbuf();
            zawf = new fixbuf();

            fixbuf.Copy(zas, zawf);
            zat = zawf.scl - zadscl;
            if (zat > 0)
            {
                for (zw = 0; zw < zat; zw++)
                    FixedPoint.JMP8MX10(zarcb, zawf);
            }
            else if (zat < 0)
            {
                for (zw = 0; zw < -zat; zw++)
                    FixedPoint.JMP8DX10(zarcb, zawf, out zavsr);
                if (zavsr >= 5)
                {
                    fixbuf.Clear(zat2);
                    zat2.b[0] = 0x01;
                    zat2.scl = zawf.scl;
                    if ((zawf.b[11] & 0x8000u) != 0)
                        FixedPoint.JMP8NEGX(zarcb, zat2);
                    FixedPoint.JMP8ADDX(zarcb, zawf, zat2, zawf);
                }
            }
            // A negative result is negated before it is stored, so the unsigned target receives
            // its magnitude.
            if ((zawf.b[11] & 0x8000u) != 0)
            { 
                FixedPoint.JMP8NEGX(zarcb, zawf);
            }
            Int16 zadl = (Int16)zadlen;
            zadl >>= 1;
            for (zw = 0; zw < zadl; zw++)
                System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)zawf.b[zw]), 0, zax, 2 * zw, 2);
            zad = BitConverter.ToUInt64(zax, 0);
        }
        //
        // ==================================================================================
        //  <XDF-1>
        //
        // JMP8XTOF
        //
        internal static void JMP8XTOF(RCB zarcb,
                         fixbuf zas,
                        out double zaf)
        {

            int zat;
            int z;
            double zaw;

            fixbuf zwh = new fixbuf();
            fixbuf.Copy(zas, zwh);

            // The value is made positive first, because the word-by-word sum below treats each
            // word as unsigned. The sign is applied again at the end.
            z = (int)(zwh.b[11] & 0x8000u);
            if (z != 0)
            {
                FixedPoint.JMP8NEGX(zarcb, zwh);
            }

            zaf = 0.0f;
            // Words are summed from the most significant (11) down to 0, each step shifting by
            // 2^16.
            for (zat = 11; zat >= 0; zat--)
            {
                zaf *= 65536;
                zaf += zwh.b[zat];
            }
            JMP8PW10(zarcb, zwh.scl, out zaw);

            zaf *= zaw;
            if (z != 0)
                zaf *= -1;

        }
        //
        // ==================================================================================
        //  <XDF-1>
        //
        // JMP8ZTOF
        //
        // This procedure converts a zone decimal numeric digit string  to a floating point
        // and returns that value in the specified destination area. The zone decimal has an
        // implied decimal point with a scaling factor of zasscl. The sign character zastyp
        // determines how to record the sign of the number.
        //

        internal static void JMP8ZTOF(RCB zarcb,
                         COBOLData zas,
                         int zaslen,
                         int zasscl,
                         byte zastyp,
                         out double zaf)
        {

            byte zaaf;
            int zax;
            bool zavr = false;
            bool zawa = false;
            bool zwn, zwc;
            byte zwa = (Encoding.UTF8.GetBytes("-"))[0];
            // NO_SIGN takes priority over the other flags. With no sign position, every byte is
            // read as a digit.
            if ((zastyp & NO_SIGN) != 0)
            {
                zavr = zwc = false; zwn = false;
            }
            else
            {
                // Without LEADING_SIGN, the sign sits in the last byte. COMBINED_SIGN means the
                // sign is carried in a digit's zone rather than in a separate character.
                zavr = (zastyp & LEADING_SIGN) != 0; zwc = !zavr; zwn = (zastyp & COMBINED_SIGN) != 0;
            }
            zaf = 0.0f;
            for (zax = 0; zax < zaslen; zax++)
            {
                zaaf = zas.Block[zas.Offset + zax];
                if ((zavr && zax == 0) ||
                    (zwc && zax == zaslen - 1))
                {
                    if (zwn)
                        zawa = ((zaaf & 0x50) == 0x50) ? true : false;
                    else
                    {
                        zawa = zaaf == zwa;
                        // A separate sign character is skipped, so it adds no digit to the value.
                        continue;
                    }
                }
                zaf *= 10;
                // A combined-sign byte still adds its low nibble as a digit.
                zaf += zaaf & 0xf;
            }
            double zbw;
            JMP8PW10(zarcb, zasscl, out zbw);
            zaf *= zbw;
            if (zawa)
            {
                zaf = -zaf;
            }
        }
        // JMP8ZTOF
        //
        // ==================================================================================
        //  <XDF-1>
        //
        // JMP8ZTOX
        //
        // This procedure converts a zone decimal numeric digit string  to a fixed-point value
        // and returns that value in the specified destination area. The zone decimal has an
        // implied decimal point with a scaling factor of zasscl. The sign character zastyp
        // determines how to record the sign of the number.
        //
        internal static void JMP8ZTOX(RCB zarcb,
                         COBOLData zas,
                         int zaslen,
                         int zasscl,
                         byte zastyp,
                         fixbuf zad)
        {

            byte zaaf;
            int zax;
            bool zavr = false;
            bool zawa = false;
            bool zwn, zwc;
            fixbuf zwf;
            byte zwa = (Encoding.UTF8.GetBytes("-"))[0];
            if ((zastyp & NO_SIGN) != 0)
            {
                zavr = zwc = false; zwn = false;
            }
            else
            {
                zavr = (zastyp & LEADING_SIGN) != 0; zwc = !zavr; zwn = (zastyp & COMBINED_SIGN) != 0;
            }
            fixbuf.Clear(zad);
            zwf = new fixbuf();
            for (zax = 0; zax < zaslen; zax++)
            {
                zaaf = zas.Block[zas.Offset + zax];
                if ((zavr && zax == 0) ||
                    (zwc && zax == zaslen - 1))
                {
                    if (zwn)
                        zawa = ((zaaf & 0xF0) == 0x50) ? true : false;
                    else
                    {
                        zawa = zaaf == zwa;
                        continue;
                    }
                }
                FixedPoint.JMP8MX10(zarcb, zad);
                zwf.b[0] = zaaf & 0xfu;
                FixedPoint.JMP8ADDX(zarcb, zad, zwf, zad);
            }
            if (zawa)
            {
                FixedPoint.JMP8NEGX(zarcb, zad);
            }
            zad.scl = zasscl;

        } // JMP8ZTOX
    }
}           /* END OF NAMESPACE */
