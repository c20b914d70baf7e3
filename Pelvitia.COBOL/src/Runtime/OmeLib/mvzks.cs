/******************************************************************************
 * mvzks.cs - COBOL MOVE Statement Implementation
 *
 * Responsibility: Move alphanumeric data items.
 *****************************************************************************/

using System;
using System.Runtime.CompilerServices;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class mvzks
    {
        #region MVZKS
        /// <summary>
        ///  COBOL MOVE Statement (alphanumeric)
        /// </summary>
        public static void MVZKS(byte[] OPD1, int OPD1_OFS, int OPD1_L,
           int OPD1_ESGN,
           byte[] OPD2, int OPD2_OFS, int OPD2_L)
        {
            int OPD1_COUNTER = OPD1_OFS;
            int OPD2_COUNTER = OPD2_OFS;
            byte changer = 0;
            //1st character (if sign separate)
            if (OPD1_ESGN == 4) //IB_LSGN 
            {
                // With OPD1_ESGN 4 both items skip their first byte, which the switch below
                // rebuilds from nibbles.
                OPD1_COUNTER++;
                OPD2_COUNTER++;
            }

            // Only OPD1_L - 1 bytes are copied: bytes 1 to L-1 with OPD1_ESGN 4, otherwise bytes 0
            // to L-2, leaving the last receiving byte to case 5 or untouched.
            int COUNT = OPD1_L - 1;
            if (COUNT >= 1 && COUNT <= 8)
            {
                // short items are copied byte by byte
                while (COUNT-- > 0)
                {
                    OPD1[OPD1_COUNTER++] = OPD2[OPD2_COUNTER++];
                }
            }
            else if (COUNT != 0)
            {
                // For OPD1_L of 0 the count is -1, which Buffer.BlockCopy rejects with an
                // exception.
                System.Buffer.BlockCopy(OPD2, OPD2_COUNTER,
                        OPD1, OPD1_COUNTER,
                        OPD1_L - 1);
            }

            switch (OPD1_ESGN)
            {
                case 4: //IB_LSGN
                    // The receiver keeps its own high nibble and takes only the low nibble of the
                    // sender's first byte.
                    changer = (byte)(OPD2[OPD2_OFS] & 0x0f);
                    changer |= (byte)(OPD1[OPD1_OFS] & 0xf0);
                    OPD1[OPD1_OFS] = changer;
                    break;

                case 5: //IB_TSGN    
                    // The sender's last byte is located from OPD2_L, not OPD1_L, so items of
                    // different lengths still pair their final bytes.
                    changer = (byte)(OPD2[OPD2_OFS + OPD2_L - 1] & 0x0f);
                    changer |= (byte)(OPD1[OPD1_OFS + OPD1_L - 1] & 0xf0);
                    OPD1[OPD1_OFS + OPD1_L - 1] = changer;
                    break;
                default:
                    break;
            }

                return;
        }
        #endregion
    }
}
