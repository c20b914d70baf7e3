/*
 * Builds zoned-decimal results from binary words and from zoned sources. MVZ_Imm and RNDZ_Imm lay
 * five 64-bit words out big-endian as OPD2_L bytes, with imm4 always supplying the final bytes.
 * MVZ_Imm writes these bytes straight into OPD1, while RNDZ_Imm writes them into a new buffer and
 * hands it to RNDZ. RNDZ copies the source digits into the destination shifted by SCL, pads with
 * '0' bytes and can round up by carrying through the digits. It then clears source sign zones that
 * landed on digits, sets the destination sign by OPINF_SNP0 and forces it to plus when every digit
 * is zero.
 */
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class rndz
    {
        public static void MVZ_Imm(byte[] OPD1, int OPD1_OFS, int OPD1_L,
            ulong imm0, ulong imm1, ulong imm2, ulong imm3, ulong imm4,
            int OPD2_L)
        {
            // WK_L is the index of the first word used, five minus the words OPD2_L needs, and
            // DIGITMOD is the number of bytes taken from that word. For example, OPD2_L=20 needs
            // three words, so WK_L=2 and DIGITMOD=4: four bytes of imm2 go at offset 0, then imm3
            // at 4 and imm4 at 12.
            int WK_L = 5 - ((OPD2_L + 7) >> 3);
            int DIGITMOD = OPD2_L & 7;

            if (DIGITMOD > 0)
            {
                // The partial word is written first and WK_L is stepped past it, so the second
                // switch writes the remaining whole words after those DIGITMOD bytes.
                switch (WK_L)
                {
                    case 0:
                        CONVCOB.ConvU8ToCobol_BE2(imm0, OPD1, OPD1_OFS, DIGITMOD);
                        WK_L++;
                        break;
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD1, OPD1_OFS, DIGITMOD);
                        WK_L++;
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD1, OPD1_OFS, DIGITMOD);
                        WK_L++;
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD1, OPD1_OFS, DIGITMOD);
                        WK_L++;
                        break;
                    case 4:
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD1, OPD1_OFS, DIGITMOD);
                        WK_L++;
                        break;
                }

                switch (WK_L)
                {
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD1, OPD1_OFS + DIGITMOD, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD1, OPD1_OFS + DIGITMOD + 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD1, OPD1_OFS + DIGITMOD + 16, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD1, OPD1_OFS + DIGITMOD + 24, 8);
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD1, OPD1_OFS + DIGITMOD, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD1, OPD1_OFS + DIGITMOD + 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD1, OPD1_OFS + DIGITMOD + 16, 8);
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD1, OPD1_OFS + DIGITMOD, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD1, OPD1_OFS + DIGITMOD + 8, 8);
                        break;
                    case 4:
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD1, OPD1_OFS + DIGITMOD, 8);
                        break;
                }
            }
            else
            {
                // With OPD2_L a multiple of eight only whole words are written; OPD2_L=40 gives
                // WK_L=0 and all five words, while 48 or more makes WK_L negative so no case
                // matches and nothing is written.
                switch (WK_L)
                {
                    case 0:
                        CONVCOB.ConvU8ToCobol_BE2(imm0, OPD1, OPD1_OFS, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD1, OPD1_OFS + 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD1, OPD1_OFS + 16, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD1, OPD1_OFS + 24, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD1, OPD1_OFS + 32, 8);
                        break;
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD1, OPD1_OFS, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD1, OPD1_OFS + 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD1, OPD1_OFS + 16, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD1, OPD1_OFS + 24, 8);
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD1, OPD1_OFS, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD1, OPD1_OFS + 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD1, OPD1_OFS + 16, 8);
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD1, OPD1_OFS, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD1, OPD1_OFS + 8, 8);
                        break;
                    case 4:
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD1, OPD1_OFS, 8);
                        break;
                }
            }
        }

        public static void RNDZ_Imm(
            byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_ESGN,
            ulong imm0, ulong imm1, ulong imm2, ulong imm3, ulong imm4,
            int OPD2_L, int OPD2_N, int OPD2_ESGN, int OPD4_IMM,
            int OPINF_SNP0, int SCL, int OMI_LOGIC)
        {
            // The source is rebuilt in a buffer of exactly OPD2_L bytes with the same word layout
            // as MVZ_Imm, so RNDZ reads it from offset 0.
            byte[] OPD2 = new byte[OPD2_L];
            int WK_L = 5 - ((OPD2_L + 7) >> 3);
            int DIGITMOD = OPD2_L & 7;

            if (DIGITMOD > 0)
            {
                switch (WK_L)
                {
                    case 0:
                        CONVCOB.ConvU8ToCobol_BE2(imm0, OPD2, 0, DIGITMOD);
                        WK_L++;
                        break;
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD2, 0, DIGITMOD);
                        WK_L++;
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, 0, DIGITMOD);
                        WK_L++;
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, 0, DIGITMOD);
                        WK_L++;
                        break;
                    case 4:
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD2, 0, DIGITMOD);
                        WK_L++;
                        break;
                }

                switch (WK_L)
                {
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD2, DIGITMOD, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, DIGITMOD + 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, DIGITMOD + 16, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD2, DIGITMOD + 24, 8);
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, DIGITMOD, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, DIGITMOD + 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD2, DIGITMOD + 16, 8);
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, DIGITMOD, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD2, DIGITMOD + 8, 8);
                        break;
                    case 4:
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD2, DIGITMOD, 8);
                        break;
                }
            }
            else
            {
                switch (WK_L)
                {
                    case 0:
                        CONVCOB.ConvU8ToCobol_BE2(imm0, OPD2, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD2, 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, 16, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, 24, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD2, 32, 8);
                        break;
                    case 1:
                        CONVCOB.ConvU8ToCobol_BE2(imm1, OPD2, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, 16, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD2, 24, 8);
                        break;
                    case 2:
                        CONVCOB.ConvU8ToCobol_BE2(imm2, OPD2, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, 8, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD2, 16, 8);
                        break;
                    case 3:
                        CONVCOB.ConvU8ToCobol_BE2(imm3, OPD2, 0, 8);
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD2, 8, 8);
                        break;
                    case 4:
                        CONVCOB.ConvU8ToCobol_BE2(imm4, OPD2, 0, 8);
                        break;
                }
            }
            RNDZ(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_ESGN,
                OPD2, 0, OPD2_L, OPD2_N, OPD2_ESGN,
                OPD4_IMM, OPINF_SNP0, SCL, OMI_LOGIC);
        }

        /// <summary>
        /// Digits are the bytes '0' to '9' (0x30 to 0x39). For the ESGN codes, 2 and 4 keep the
        /// sign at the first byte and the others at the last; 2 and 3 hold it as a separate '+' or
        /// '-' byte, and 4 and 5 as the zone nibble of a digit. A positive SCL appends SCL zero
        /// digits, and a negative one drops -SCL source digits from the right.
        /// </summary>
        public static void RNDZ(
            byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_ESGN,
            byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_ESGN,
            int OPD4_IMM, int OPINF_SNP0, int SCL, int OMI_LOGIC)
        {
            // OMP_RNDZ
            int LEADOFS, ADD_CT, ADD_OFS, MOVE_OFS, MOVE_OFSE;
            int OPD1_SGNOFS, OPD2_SGNOFS, OPD1LSFT, OPD2LSFT;
            int WK_ADDOFS;
            int EDIT_LSFT, EDIT_LSFTE;
            int J, JLMTSTRT;
            int K, KLMTSTRT, KLMTEND;

            if ((OPD1_ESGN == 2) || (OPD1_ESGN == 4))
                OPD1_SGNOFS = OPD1_OFS;                                     // LEADING 
            else
                OPD1_SGNOFS = OPD1_OFS + OPD1_L - 1;                       // TRAILING

            if ((OPD2_ESGN == 2) || (OPD2_ESGN == 4))
                OPD2_SGNOFS = OPD2_OFS;                                     // LEADING 
            else
                OPD2_SGNOFS = OPD2_OFS + OPD2_L - 1;                          // TRAILING

            // EDIT_LSFT steps past a leading separate sign byte in the destination, and EDIT_LSFTE
            // keeps a trailing one out of the digit area; OPD2LSFT does the same for a trailing
            // separate sign in the source.
            if (OPD1_ESGN == 2)
                EDIT_LSFT = 1;
            else
                EDIT_LSFT = 0;

            if (OPD1_ESGN == 3)
                EDIT_LSFTE = 1;
            else
                EDIT_LSFTE = 0;

            if (OPD2_ESGN == 3)
                OPD2LSFT = 1;
            else
                OPD2LSFT = 0;

            // LEADOFS counts the destination digits to the left of all source digits and SCL
            // zeros, which are filled with '0'; ADD_CT is the number of source digits copied. For
            // example, OPD1_N=5, OPD2_N=3 and SCL=1 give LEADOFS=1 and ADD_CT=3, laid out as '0',
            // the three source digits, then '0'.
            if (OPD1_N > (OPD2_N + SCL))
                LEADOFS = OPD1_N - (OPD2_N + SCL);
            else
                LEADOFS = 0;

            if (SCL > 0)
                ADD_CT = OPD1_N - LEADOFS - SCL;
            else
                ADD_CT = OPD1_N - LEADOFS;

            MOVE_OFS = OPD1_OFS + EDIT_LSFT;
            WK_ADDOFS = OPD1_OFS + LEADOFS + EDIT_LSFT;
            ADD_OFS = WK_ADDOFS + ADD_CT - 1;

            // MOVE_OFSE is the first source byte copied. For example, OPD1_N=5, OPD2_N=OPD2_L=4
            // and SCL=-2 give LEADOFS=3, ADD_CT=2 and MOVE_OFSE=0, so the first two source digits
            // are copied and JLMTSTRT=2 points at the first digit dropped.
            if (SCL < 0)
                MOVE_OFSE = OPD2_OFS + OPD2_L - ADD_CT - OPD2LSFT + SCL;
            else
                MOVE_OFSE = OPD2_OFS + OPD2_L - ADD_CT - OPD2LSFT;

            // OPD1LSFT is the first of the SCL appended zero digits, just ahead of any trailing
            // separate sign; when SCL is zero or negative the loop that fills them does not run.
            OPD1LSFT = OPD1_OFS + OPD1_L - EDIT_LSFTE - SCL;

            JLMTSTRT = MOVE_OFSE + ADD_CT;

            byte DT;
            // This is the rounding threshold: the first dropped digit must be at least 10 -
            // OPD4_IMM, so OPD4_IMM=5 rounds up on any digit from 5 to 9.
            byte OMI_IMMDW = (byte)(10 - OPD4_IMM);

            // Zones 0x40 and 0x50 mark plus and minus on a zone-signed digit; written as a whole
            // byte, 0x40 is a plus zero.
            byte P16_ZONEPLUS = 64;  // '@'
            byte P16_ZONEMINUS = 80;  // 'P'
            byte P16_LOGICPLUS = 43;  // '+'

            byte OS_PLUSSIGN = 43;  // '+'
            byte OS_MINUSSIGN = 45;  // '-'

            for (K = MOVE_OFS; K < MOVE_OFS + LEADOFS; K++)
            {
                OPD1[K] = 0x30;
            }

            for (K = OPD1LSFT; K < OPD1LSFT + SCL; K++)
            {
                OPD1[K] = 0x30;
            }

            KLMTSTRT = WK_ADDOFS;
            J = MOVE_OFSE;
            // Copies of up to eight digits are unrolled, longer runs use Buffer.BlockCopy, and an
            // ADD_CT of 0 copies nothing.
            switch (ADD_CT)
            {
                case 0:
                    break;
                case 1:
                    OPD1[KLMTSTRT] = OPD2[J]; break;
                case 2:
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT] = OPD2[J]; break;
                case 3:
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT] = OPD2[J]; break;
                case 4:
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT] = OPD2[J]; break;
                case 5:
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT] = OPD2[J]; break;
                case 6:
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT] = OPD2[J]; break;
                case 7:
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT] = OPD2[J]; break;
                case 8:
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT++] = OPD2[J++];
                    OPD1[KLMTSTRT] = OPD2[J]; break;
                default:
                    System.Buffer.BlockCopy(OPD2, J, OPD1, KLMTSTRT, ADD_CT);
                    break;
            }

            // The increment carries leftwards through the result digits; a '9' becomes 0x3A, which
            // turns it back to '0' and moves the carry on. Only the digit nibble is tested, as the
            // first digit of a leading zone-signed source still carries its sign zone here.
            if (OMI_LOGIC == 1)
            {
                DT = (byte)(OPD2[JLMTSTRT] & 0x0f);

                if (DT >= OMI_IMMDW)
                {
                    bool LOGIC_FLG = false;
                    K = ADD_OFS;
                    // The carry walks left from the last copied digit (ADD_OFS) over at most
                    // LEADOFS+ADD_CT digits, so it can reach into the leading '0' padding; for
                    // example, '0','9','9' plus one becomes '1','0','0'.
                    KLMTEND = LEADOFS + ADD_CT;
                    for (KLMTSTRT = 0; KLMTSTRT < KLMTEND; KLMTSTRT++)
                    {
                        DT = OPD1[K];
                        DT++;
                        if ((DT & 0x0f) != 0x0a)
                        {
                            OPD1[K] = DT;
                            LOGIC_FLG = true;
                            break;
                        }
                        else
                        {
                            OPD1[K] = 0x30;
                            K--;
                        }
                    }
                    // The carry left every digit as '0', so the sign position of a signed result
                    // is forced to plus; an unsigned result has no sign position.
                    if (LOGIC_FLG == false)
                    {
                        if ((OPD1_ESGN == 2) || (OPD1_ESGN == 3))
                            OPD1[OPD1_SGNOFS] = P16_LOGICPLUS;
                        else
                        if ((OPD1_ESGN == 4) || (OPD1_ESGN == 5))
                            OPD1[OPD1_SGNOFS] = P16_ZONEPLUS;
                    }
                }
            }

            // Sources with ESGN 5 or 1 carry their sign in the zone of their last digit. When SCL
            // is not negative that digit was copied, and this step puts the plain 0x3 zone back on
            // it. With OPINF_SNP0 of 5 and SCL of 0 the copied zone is left in place.
            if ((OPD2_ESGN == 5) || (OPD2_ESGN == 1))
            {
                if (SCL >= 0)
                {
                    if ((OPINF_SNP0 != 5) || (SCL != 0))
                    {
                        // J is the destination digit just before the SCL appended zeros and any
                        // trailing sign byte.
                        J = OPD1_OFS + OPD1_L - SCL - EDIT_LSFTE - 1;
                        OPD1[J] = (byte)((OPD1[J] & 0x0f) | 0x30);
                    }
                }
            }

            // The first digit of a leading zone-signed source is in the destination only when all
            // of its digits fit; J is where it landed, right-aligned ahead of the SCL zeros and
            // any trailing sign.
            if ((OPD2_ESGN == 4) && (OPD1_N >= (OPD2_N + SCL)))
            {
                J = OPD1_OFS + OPD1_L - (OPD2_N + SCL) - EDIT_LSFTE;
                OPD1[J] = (byte)((OPD1[J] & 0x0f) | 0x30);
            }

            // OPINF_SNP0 picks the sign rule: 3 converts the source's sign into the destination's
            // form, 4 forces plus, and 1 copies the sign byte or zone as it is. Any other value
            // leaves the sign position as the copy left it.
            switch (OPINF_SNP0)
            {

                case 3:
                    if ((OPD2_ESGN == 2) || (OPD2_ESGN == 3))
                    {
                        if ((OPD1_ESGN == 2) || (OPD1_ESGN == 3))
                        {
                            // A separate source sign counts as minus only when it is '-' (0x2D);
                            // any other byte gives plus.
                            DT = OPD2[OPD2_SGNOFS];
                            if (DT == 0x2d)
                                OPD1[OPD1_SGNOFS] = OS_MINUSSIGN;
                            else
                                OPD1[OPD1_SGNOFS] = OS_PLUSSIGN;
                        }
                        else
                        if ((OPD1_ESGN == 4) || (OPD1_ESGN == 5))
                        {
                            DT = OPD2[OPD2_SGNOFS];
                            if (DT == 0x2d)

                                OPD1[OPD1_SGNOFS] = (byte)((OPD1[OPD1_SGNOFS] & 0x0f) | P16_ZONEMINUS);
                            else
                                OPD1[OPD1_SGNOFS] = (byte)((OPD1[OPD1_SGNOFS] & 0x0f) | P16_ZONEPLUS);
                        }
                    }
                    else
                    if ((OPD2_ESGN == 4) || (OPD2_ESGN == 5))
                    {
                        if ((OPD1_ESGN == 2) || (OPD1_ESGN == 3))
                        {
                            // For a zone-signed source only the zone 0x50 means minus; every other
                            // zone gives plus.
                            DT = (byte)(OPD2[OPD2_SGNOFS] & 0xf0);
                            if (DT == 0x50)
                                OPD1[OPD1_SGNOFS] = OS_MINUSSIGN;
                            else
                                OPD1[OPD1_SGNOFS] = OS_PLUSSIGN;
                        }
                        else
                        if ((OPD1_ESGN == 4) || (OPD1_ESGN == 5))
                        {
                            DT = (byte)(OPD2[OPD2_SGNOFS] & 0xf0);
                            if (DT == 0x50)
                                OPD1[OPD1_SGNOFS] = (byte)((OPD1[OPD1_SGNOFS] & 0x0f) | P16_ZONEMINUS);
                            else
                                OPD1[OPD1_SGNOFS] = (byte)((OPD1[OPD1_SGNOFS] & 0x0f) | P16_ZONEPLUS);
                        }
                    }
                    break;

                case 4:
                    // Zoned destinations keep their digit nibble and take the plus zone.
                    if ((OPD1_ESGN == 2) || (OPD1_ESGN == 3))
                        OPD1[OPD1_SGNOFS] = OS_PLUSSIGN;
                    else
                    if ((OPD1_ESGN == 4) || (OPD1_ESGN == 5))
                        OPD1[OPD1_SGNOFS] = (byte)((OPD1[OPD1_SGNOFS] & 0x0f) | P16_ZONEPLUS);
                    break;

                case 1:
                    if ((OPD2_ESGN == 2) || (OPD2_ESGN == 3))
                        DT = OPD2[OPD2_SGNOFS];
                    else
                        DT = (byte)(OPD2[OPD2_SGNOFS] & 0xf0);

                    // Between matching forms the sign is carried unchanged: a separate sign byte
                    // is copied whole, and a zone is ORed onto the destination digit nibble.
                    if ((OPD1_ESGN == 2) || (OPD1_ESGN == 3))
                        OPD1[OPD1_SGNOFS] = DT;
                    else
                        OPD1[OPD1_SGNOFS] = (byte)((OPD1[OPD1_SGNOFS] & 0x0f) | DT);
                    break;
            }
            // After any of these three rules, a result whose digit nibbles are all zero gets a
            // plus sign, or '0' for ESGN 1. The OR spans the leading padding and the copied digits
            // but not the appended zeros, which are '0' anyway.
            if ((OPINF_SNP0 == 1) || (OPINF_SNP0 == 3) || (OPINF_SNP0 == 4))
            {
                ulong DIGIT_OR = 0;
                K = MOVE_OFS;
                KLMTEND = LEADOFS + ADD_CT;
                for (KLMTSTRT = 0; KLMTSTRT < KLMTEND; KLMTSTRT++)
                {
                    DIGIT_OR |= OPD1[K++];
                }

                if ((DIGIT_OR & 0x0f) == 0)
                {
                    switch (OPD1_ESGN)
                    {
                        case 2:
                        case 3:
                            OPD1[OPD1_SGNOFS] = OS_PLUSSIGN;
                            break;
                        case 4:
                        case 5:
                            OPD1[OPD1_SGNOFS] = P16_ZONEPLUS;
                            break;
                        case 1:
                            OPD1[OPD1_SGNOFS] = (byte)'0';
                            break;
                    }
                }
            }
        }

    }
}
