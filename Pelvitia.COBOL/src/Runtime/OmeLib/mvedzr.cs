/******************************************************************************
 * mvedzr.cs - COBOL EDITED ZERO Statement Implementation
 *
 * Responsibility: Move zero to an edited(print) data item operand using the
 *                 given edit mask/pattern, zero codes and character editing.
 *
 * The values to replace mask/pattern character Z and * are
 * specified in parameter EDPIC.
 ******************************************************************************/

using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    /// <summary>
    /// Writes an edited field for a MOVE ZERO: leading zero digits replace their mask positions and
    /// the first non-zero digit ends suppression.
    /// </summary>
    public static class mvedzr
    {
        #region Constants

        /// <summary>
        /// Vales of character that replace with mask/pattern character
        /// </summary>
        private const byte CODE_Z = 0x5A;  // 'Z'
        private const byte CODE_SPACE = 0x20;  // 'SPACE'
        private const byte CODE_ASTERISK = 0x2A;  // 'ASTERISK'
        private const byte CODE_ZERO = 0x30;  // 'ZERO'

        private const byte ZONE_MASK = 0x0F;  // zone mask
        private const byte ZONE_VALUE = 0x30;  // zonevalue

        #endregion

        #region MVEDZR

        //############################################################################
        //############################################################################
        //#                          MOVE ZERO TO EDITED                             #
        //############################################################################
        //############################################################################
        public static void MVEDZR(byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N,
                    int OP2_FIRST_DIGIT,
                    byte[] OPD1, int OPD1_OFS, int OPD1_L,
                    bool OPINF_DAT, byte EDPIC)
        {
            int N, IN2, IN1;
            byte DIG = 0;
            int IDIG = 0;

            // Not OPT OPINF_DAT
            if (!OPINF_DAT)
            { // 105-10
                // OPD2 is packed here, two digits per byte, with N counting digits, not bytes.
                N = OPD2_N; IN2 = OPD2_OFS; IN1 = OPD1_OFS;

                // odd number of digits starts at the high half of the first byte
                bool HIGH = (N & 1) == 1;

                // Suppression loop: each zero digit rewrites its mask byte through MVEDZR_SUB, and
                // the first non-zero digit breaks out.
                while (N > 0)
                {
                    if (HIGH)
                    {  //	1. SEE IF 1ST DIGIT OF OPD2 IS ZERO
                        IDIG = (OPD2[IN2] & 0xf0) >> 4;
                        if (IDIG != 0)
                        {  // EXIT VARING 
                            OPD1[IN1++] = (byte)(IDIG | 0x30);
                            // When the digit just written was the last one, breaking here avoids
                            // reading the low half of a byte holding no digit.
                            if (--N <= 0) break; // EXIT
                            // The low half of the same byte goes out as well, so the pair loop
                            // below can resume on a byte boundary.
                            OPD1[IN1++] = (byte)((OPD2[IN2++] & 0x0f) | 0x30);
                            --N;
                            break;  // EXIT
                        }
                        else
                        {
                            MVEDZR_SUB(OPD1, IN1++, EDPIC);
                            --N;
                        }
                        if (N <= 0) break; //EXIT
                    }
                    // After the first byte, every pass starts at a high half again.
                    HIGH = true;
                    // 2. 
                    //    SEE IF 2ND DIGIT OF OPD2 IS ZERO
                    IDIG = OPD2[IN2++] & 0x0f;
                    if (IDIG != 0)
                    {
                        OPD1[IN1++] = (byte)(IDIG | 0x30);
                        --N;
                        break;
                    }
                    else
                    {
                        MVEDZR_SUB(OPD1, IN1++, EDPIC);
                        --N;
                    }
                }

                // PROCESS 2 DIGITS AT A TIME---105-30
                while (N >= 2)
                {
                    // Suppression has ended, so all remaining digits are written as-is, high half
                    // then low half, with zone 0x3 added.
                    DIG = OPD2[IN2++];
                    OPD1[IN1] = (byte)(((DIG & 0xf0) >> 4) | 0x30);
                    OPD1[IN1 + 1] = (byte)((DIG & 0x0f) | 0x30);
                    IN1 += 2;
                    N -= 2;
                }
                // DO ANY REMAINING DIGITS
                if (N >= 1)
                { // 105-40
                    OPD1[IN1++] = (byte)(((OPD2[IN2++] & 0xf0) >> 4) | 0x30);
                    --N;
                }
            }
            //
            // OPT OPINF_DAT
            if (OPINF_DAT)
            { // 115-10
                // OPD2 holds one digit per byte here, read from the low half of each byte,
                // starting OP2_FIRST_DIGIT bytes into the field.
                N = OPD2_N;
                IN2 = OPD2_OFS + OP2_FIRST_DIGIT;
                IN1 = OPD1_OFS;

                // N is decremented even on the breaking pass, so the second loop receives exactly
                // the digits after the first non-zero one.
                while (N-- >= 1)
                {  // LOOK AT THE DIGITS UNTIL THE FIRST NON-ZERO
                    IDIG = OPD2[IN2++] & 0x0f;

                    if (IDIG != 0)
                    {
                        OPD1[IN1++] = (byte)(IDIG | 0x30);
                        break;
                    }

                    MVEDZR_SUB(OPD1, IN1++, EDPIC);
                } // END WHILE PROCESS

                // LOOK AT THE REST OF THE DIGITS
                while (N-- >= 1)
                {
                    OPD1[IN1++] = (byte)((OPD2[IN2++] & 0x0f) | 0x30);
                };

            }

            return;
        }

        #endregion

        #region MVEDZR_SUB

        //############################################################################
        //#            PROCESS SUBROUTINE                                            #
        //############################################################################
        ///<summary>
        /// Convert mask/pattern character Z  to space and others to zero
        ///</summary>
        private static void MVEDZR_SUB(byte[] OPD, int OPD_OFS, byte EDPIC)
        {
            // CHANGE ANY Z OR ASTERISK TO REPLACEMENT
            if (EDPIC == CODE_Z)
            {
                // With Z editing, Z mask positions become spaces and every other position becomes
                // '0'.
                OPD[OPD_OFS] = (OPD[OPD_OFS] == CODE_Z) ? CODE_SPACE : CODE_ZERO;
            }
            else
            {
                // Any other EDPIC keeps asterisks as fill and turns every other position into '0'.
                OPD[OPD_OFS] = (OPD[OPD_OFS] != CODE_ASTERISK) ? CODE_ZERO : OPD[OPD_OFS];
            }
            return;
        }

        #endregion
    }
}
