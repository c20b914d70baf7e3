/*
 * Reads the switch byte at zaili.ILILIAA.LIAPCBA.PCBWSWCH and, if the flag asks, sets or clears
 * the mask's bits, returning the byte as it was before.
 */
using System.Diagnostics;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Nucleus
{
    public sealed class Switch
    {
        private const byte ZCSETFL = 0x80;
        private const byte ZCONSETF = 0x40;

        private Switch()
        {
        }

        /// MANIPULATES THE PCBWSWCH BITS.
        public static byte JMP2SWCH(ILI zaili, byte zvswstat, byte zvflag)
        {
            byte zcswtch;

            //* Get current switch settings.
            zcswtch = zaili.ILILIAA.LIAPCBA.PCBWSWCH;

            // Without bit 0x80 the call only reads; on 0x10 with mask 0x05, flag 0xC0 stores 0x15
            // and flag 0x80 stores 0x10.
            if ((zvflag & ZCSETFL) != 0)
            {
                if ((zvflag & ZCONSETF) != 0)
                {
                    //* Turn switches ON as requested.
                    zaili.ILILIAA.LIAPCBA.PCBWSWCH = (byte)(zcswtch | zvswstat);
                }
                else
                {
                    //* Turn switches OFF as requested.
                    zaili.ILILIAA.LIAPCBA.PCBWSWCH = (byte)(zcswtch & (~zvswstat));
                }
            }
            // This is the value read before any change, not the updated one.
            return zcswtch;
        }
    }
}
