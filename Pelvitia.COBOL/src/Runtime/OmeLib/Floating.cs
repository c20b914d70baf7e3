/*
 * Copies the in-memory byte image of a float or double, in BitConverter's machine byte order, into
 * part of a byte area, and reads such images back. The two writers cut the image to the requested
 * length or pad it with zeros past the image. The two readers always read 4 or 8 bytes at the
 * offset and never look at their length argument. An area written with the full image length (4
 * for float, 8 for double) therefore reads back as the same value.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    /// <summary>
    /// Floating point manipulation
    /// 	Module:Floating
    /// 	IF:    As a subroutine call
    /// 	Arg:   OPD1:float
    /// 	       OPD1_OFS:Int32
    /// 	       OPD1_L:Int32
    /// 	Return:OPD1
    /// </summary>
    public static class Floating
    {
        /// <summary>
        /// Writes the first OPD1_L bytes of the float's in-memory byte image, in BitConverter order
        /// (the machine's byte order), into OPD1 starting at OPD1_OFS; bytes past the image are
        /// written as zeros.
        /// </summary>
        public static void ConvR4ToCobol(float ans, byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            // GetBytes on a float gives 4 bytes; they start a zero-filled array long enough for
            // every case below, so a longer target reads zeros past index 3.
            Byte[] bans = new Byte[Math.Max(8, OPD1_L)];
            // For 1.0f on a little-endian machine, bans begins 00 00 80 3F and every byte after
            // that is zero.
            BitConverter.GetBytes(ans).CopyTo(bans, 0);

            // Case k copies bans[0] through bans[k-1] to OPD1 starting at OPD1_OFS. OPD1_OFS is a
            // by-value parameter, so incrementing it here never moves the caller's offset.
            switch (OPD1_L)
            {
                // A length of 1 keeps only the first image byte; for 1.0f on a little-endian
                // machine that byte is 00, a low-order mantissa byte.
                case 1: 
                    OPD1[OPD1_OFS] = bans[0];
                    break;
                case 2:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS] = bans[1];
                    break;
                case 3:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS] = bans[2];
                    break;
                case 4:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS++] = bans[2];
                    OPD1[OPD1_OFS] = bans[3];
                    break;
                // From length 5 on, the float image is used up, so bans[4] and the later bytes
                // written are zeros from the array's initial fill.
                case 5:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS++] = bans[2];
                    OPD1[OPD1_OFS++] = bans[3];
                    OPD1[OPD1_OFS] = bans[4];
                    break;
                case 6:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS++] = bans[2];
                    OPD1[OPD1_OFS++] = bans[3];
                    OPD1[OPD1_OFS++] = bans[4];
                    OPD1[OPD1_OFS] = bans[5];
                    break;
                case 7:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS++] = bans[2];
                    OPD1[OPD1_OFS++] = bans[3];
                    OPD1[OPD1_OFS++] = bans[4];
                    OPD1[OPD1_OFS++] = bans[5];
                    OPD1[OPD1_OFS] = bans[6];
                    break;
                case 8:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS++] = bans[2];
                    OPD1[OPD1_OFS++] = bans[3];
                    OPD1[OPD1_OFS++] = bans[4];
                    OPD1[OPD1_OFS++] = bans[5];
                    OPD1[OPD1_OFS++] = bans[6];
                    OPD1[OPD1_OFS] = bans[7];
                    break;
                // A zero length writes nothing and never indexes OPD1, even if OPD1_OFS lies
                // outside it.
                case 0:
                    break;
                default:
                    // Lengths above 8 reach here, and since bans is exactly OPD1_L long, the whole
                    // image plus zero padding is copied. A negative length also lands here, and
                    // Buffer.BlockCopy throws ArgumentOutOfRangeException.
                    Buffer.BlockCopy(bans, 0, OPD1, OPD1_OFS, OPD1_L);
                    break;
            }
        }

        /// <summary>
        /// Same as ConvR4ToCobol, but with the 8-byte image of a double, so every case from 1 to 8
        /// reads bytes of the image; a longer target gets zeros past it.
        /// </summary>
        public static void ConvR8ToCobol(double ans, byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {
            // For 1.0 on a little-endian machine, bans holds 00 00 00 00 00 00 F0 3F, so the sign
            // and exponent sit in the last two bytes.
            Byte[] bans = new Byte[Math.Max(8, OPD1_L)];
            BitConverter.GetBytes(ans).CopyTo(bans, 0);

            switch (OPD1_L)
            {
                case 1: 
                    OPD1[OPD1_OFS] = bans[0];
                    break;
                case 2:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS] = bans[1];
                    break;
                case 3:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS] = bans[2];
                    break;
                // Any length below 8 keeps only the leading image bytes; writing 1.0 with length 4
                // on a little-endian machine stores four zero bytes.
                case 4:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS++] = bans[2];
                    OPD1[OPD1_OFS] = bans[3];
                    break;
                case 5:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS++] = bans[2];
                    OPD1[OPD1_OFS++] = bans[3];
                    OPD1[OPD1_OFS] = bans[4];
                    break;
                case 6:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS++] = bans[2];
                    OPD1[OPD1_OFS++] = bans[3];
                    OPD1[OPD1_OFS++] = bans[4];
                    OPD1[OPD1_OFS] = bans[5];
                    break;
                case 7:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS++] = bans[2];
                    OPD1[OPD1_OFS++] = bans[3];
                    OPD1[OPD1_OFS++] = bans[4];
                    OPD1[OPD1_OFS++] = bans[5];
                    OPD1[OPD1_OFS] = bans[6];
                    break;
                case 8:
                    OPD1[OPD1_OFS++] = bans[0];
                    OPD1[OPD1_OFS++] = bans[1];
                    OPD1[OPD1_OFS++] = bans[2];
                    OPD1[OPD1_OFS++] = bans[3];
                    OPD1[OPD1_OFS++] = bans[4];
                    OPD1[OPD1_OFS++] = bans[5];
                    OPD1[OPD1_OFS++] = bans[6];
                    OPD1[OPD1_OFS] = bans[7];
                    break;
                case 0:
                    break;
                default:
                    Buffer.BlockCopy(bans, 0, OPD1, OPD1_OFS, OPD1_L);
                    break;
            }
        }

        /// <summary>
        /// Reads 4 bytes at OPDx_OFS in machine byte order, whatever OPDx_L says. It returns the
        /// value ConvR4ToCobol wrote only if that call used a length of 4 or more. BitConverter
        /// throws if fewer than 4 bytes remain from the offset.
        /// </summary>
        public static float ConvCobolToR4(byte[] OPDx, int OPDx_OFS, int OPDx_L)
        {
            return BitConverter.ToSingle(OPDx, OPDx_OFS); 
        }

        /// <summary>
        /// Reads 8 bytes at OPDx_OFS in machine byte order and ignores OPDx_L, so only an 8-byte or
        /// longer ConvR8ToCobol image reads back whole; BitConverter throws if fewer than 8 bytes
        /// remain.
        /// </summary>
        public static double ConvCobolToR8(byte[] OPDx, int OPDx_OFS, int OPDx_L)
        {
            return BitConverter.ToDouble(OPDx, OPDx_OFS); 
        }
    }
}
