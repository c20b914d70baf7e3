/******************************************************************************
 * mvibs0.cs - COBOL MOVE Statement Implementation
 *
 * Responsibility: Move external data(std fmt) to internal data(ar fmt)
 ******************************************************************************/

using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    /// <summary>
    /// Packs display digits into internal form: each output byte takes the low half of one source
    /// byte and the high half of the next.
    /// </summary>
    public static class mvibs0
    {
        #region MVIBS0
        /// <summary>
        /// COBOL MOVE Statement(Immediate)
        /// </summary>
        /// <param name="OPD1">receiving data</param>
        /// <param name="OPD1_OFS">receiving data offset</param>
        /// <param name="OPD1_L">receiving data length</param>
        /// <param name="OPD2S">immediate data</param>
        /// <param name="OPD2_L">length of immediate data</param>
        public static void MVIBS0_Imm(byte[] OPD1, int OPD1_OFS, int OPD1_L,
                        string OPD2S,
                        int OPD2_L,
                        int OPD1_LAST_BYTE)

        {
            /*
             *	move imm to byte array
             */
            byte[] imm = new byte[OPD2S.Length << 1];
            // The string goes into a buffer two bytes per character; only the first OPD2_L bytes
            // reach MVIBS0.
            CONVCOB.StringToGetBytes(imm, OPD2S);
            byte[] OPD2 = new byte[imm.Length];
            Buffer.BlockCopy(imm, 0, OPD2, 0, OPD2_L);
            MVIBS0(OPD1, OPD1_OFS, OPD1_L,
                    OPD2, 0, OPD2_L,
                    OPD1_LAST_BYTE);
        }

        /// <summary>
        /// COBOL MOVE Statement
        /// </summary>
        public static void MVIBS0(byte[] OPD1, int OPD1_OFS, int OPD1_L,
                            byte[] OPD2, int OPD2_OFS, int OPD2_L,
                            int OPD1_LAST_BYTE)
        {   
                //change byte array to AR_NUM format
                int i;

                int OPD1_COUNTER = OPD1_OFS;
                int OPD2_COUNTER = OPD2_OFS;
                // The low half of the receiver's last byte is saved first because the loop below
                // never touches it and the final write must put it back.
                byte keep = 0x00;
                //move last byte (ar_num and ar_sgn)
                keep = (byte)(OPD1[OPD1_OFS + OPD1_LAST_BYTE] & 0x0f);

                // make byte array to AR_NUM format
                for (i = 0; i < OPD1_LAST_BYTE; i++)
                {
                    // Example: source bytes 0x31, 0x32 give 0x13. Source byte i+1 is read, so OPD2
                    // must hold OPD1_LAST_BYTE + 1 bytes.
                    OPD1[OPD1_COUNTER++] = (byte)((OPD2[OPD2_COUNTER] << 4) |
                                        (OPD2[OPD2_COUNTER + 1] >> 4));
                    OPD2_COUNTER++;
                }

                //change last byte to AR_NUM format
                OPD1[OPD1_COUNTER] = (byte)((OPD2[OPD2_COUNTER] << 4) | keep);
        }
        #endregion	   
    }
}
