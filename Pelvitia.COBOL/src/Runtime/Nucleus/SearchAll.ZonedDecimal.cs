/*
 * Maps one zoned-decimal byte according to the mode in zaili.ILILIAA.LIADECMAL, using the
 * reference bytes held in the same structure. ConvertMF88_ZonedDecimal returns a remapped byte,
 * and DeleteSign_ZonedDecimal returns the byte's digit value. Both split on modes 0, 1 and 2 in
 * the same way, and both return 0 for any other mode.
 */
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Nucleus
{
    public sealed partial class SearchAll
    {
        private static byte ConvertMF88_ZonedDecimal(ILI zaili, byte zonebyte)
        {
            switch (zaili.ILILIAA.LIADECMAL)
            {
                case 0:
                    {
                        // Only the high bit is set: for example, 0x35 becomes 0xB5.
                        return (byte)(zonebyte | 128);
                    }

                case 1:
                    {
                        byte num;
                        // Only the upper nibble is compared with the first positive-zone byte. The
                        // sum is cast to a byte, so any result above 255 wraps modulo 256.
                        if ((zonebyte & 240) == zaili.ILILIAA.LIAZPLS[0])
                        {
                            num = (byte)(zonebyte + 144);
                        }
                        else
                        {
                            num = (byte)(zonebyte + 96);
                        }

                        return num;
                    }

                case 2:
                    {
                        // The two exact zero-digit matches are tested before the ranges, so they
                        // win if a reference byte also falls inside a range.
                        if (zonebyte == zaili.ILILIAA.LIAZ88P0[0])
                        {
                            return (byte)(zonebyte + 69);
                        }

                        if (zonebyte == zaili.ILILIAA.LIAZ88M0[0])
                        {
                            return (byte)(zonebyte + 83);
                        }

                        if (zonebyte >= (zaili.ILILIAA.LIAZPLS[0] + 1) &
                            zonebyte <= (zaili.ILILIAA.LIAZPLS[0] + 9))
                        {
                            return (byte)(zonebyte | 128);
                        }

                        if (zonebyte >= (zaili.ILILIAA.LIAZMNS[0] + 1) &
                            zonebyte <= (zaili.ILILIAA.LIAZMNS[0] + 9))
                        {
                            return (byte)(zonebyte + 135);
                        }

                        // A byte that matches none of the four tests maps to 0.
                        return 0;
                    }

                default:
                    {
                        return 0;
                    }
            }
        }

        private static byte DeleteSign_ZonedDecimal(ILI zaili, byte zonebyte)
        {
            switch (zaili.ILILIAA.LIADECMAL)
            {
                case 0:
                case 1:
                    {
                        // Only the low nibble is kept: for example, 0xF7 yields 7.
                        return (byte)(zonebyte & 15);
                    }

                case 2:
                    {
                        if (zonebyte == zaili.ILILIAA.LIAZ88P0[0])
                        {
                            // Both zero-digit forms reduce to 0, which is the same value returned
                            // for unmatched bytes and unknown modes.
                            return (byte)(zonebyte - zaili.ILILIAA.LIAZ88P0[0]);
                        }

                        if (zonebyte == zaili.ILILIAA.LIAZ88M0[0])
                        {
                            return (byte)(zonebyte - zaili.ILILIAA.LIAZ88M0[0]);
                        }

                        if (zonebyte >= (zaili.ILILIAA.LIAZPLS[0] + 1) &
                            zonebyte <= (zaili.ILILIAA.LIAZPLS[0] + 9))
                        {
                            // A match in either range gives 1 to 9. For example, with LIAZPLS[0]
                            // at 48, byte 51 yields 3.
                            return (byte)(zonebyte - zaili.ILILIAA.LIAZPLS[0]);
                        }

                        if (zonebyte >= (zaili.ILILIAA.LIAZMNS[0] + 1) &
                            zonebyte <= (zaili.ILILIAA.LIAZMNS[0] + 9))
                        {
                            return (byte)(zonebyte - zaili.ILILIAA.LIAZMNS[0]);
                        }

                        return 0;
                    }

                default:
                    {
                        return 0;
                    }
            }
        }
    }
}
