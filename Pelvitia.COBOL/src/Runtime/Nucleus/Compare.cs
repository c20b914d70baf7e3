/*
 * Three-way comparison of two operands that returns -4, 0 or 4 for less, equal or greater.
 * JMP2PCSC maps each byte of both operands through a collating table taken from the ILI's LIAA
 * area and compares the mapped weights. When the operands differ in length it pads the shorter one
 * with the collated blank or, under flag bits, repeats the second operand. JMP2ALIT compares raw
 * byte values instead, and repeats the second operand cyclically when that operand is shorter.
 * Neither method keeps state between calls.
 */
namespace Pelvitia.COBOL.Runtime.Nucleus
{
    using System;
    using Pelvitia.COBOL.Runtime.ProgramControl;

    public sealed class Compare
    {
        // Data type code
        // Flag bit in 1st byte
        private const byte PCSCFIGF = 0x80;

        // flag bit in 2nd byte
        private const byte PCSCALLF = 0x40;

        /// <summary>
        ///  Return Value
        /// </summary>
        private const int ZCEQUAL = 0;

        /// <summary>
        /// Results are only ever one of these three codes: +4 and -4 for greater and less, not +1
        /// and -1.
        /// </summary>
        private const int ZCGREAT = 4;

        private const int ZCLESS = -4;

        /// <summary>
        /// The private constructor prevents instances; every member is static.
        /// </summary>
        private Compare()
        {
        }

        /// <summary>
        /// Compares operand 1 (PCSCOP1L bytes) with operand 2 (PCSCOP2L bytes) and stops at the
        /// first position whose collated weights differ. Of zaflag, only bits 0x80 and 0x40 of its
        /// second byte change the result, and the branches below show how.
        /// </summary>
        public static int JMP2PCSC(ILI zaili, COBOLData zaop1data, int PCSCOP1L, COBOLData zaop2data, int PCSCOP2L, uint zaflag)
        {
            byte[] OP1BLK = zaop1data.Block;
            int OP1OFS = zaop1data.Offset;
            byte[] OP2BLK = zaop2data.Block;
            int OP2OFS = zaop2data.Offset;

            // BitConverter uses the machine's byte order, so on a little-endian host bytarr[1]
            // holds bits 8-15 of zaflag; the other three bytes are not read afterwards.
            byte[] bytarr = BitConverter.GetBytes(zaflag);
            byte fs0 = bytarr[0];
            byte PCSCFSFT = bytarr[1];
            byte fs2 = bytarr[2];
            byte fs3 = bytarr[3];

            // return value
            int AC_PCSCINC;

            // collate table
            byte[] p_collate;
            int p_collate_ofs;

            // compared character
            byte tChar1;
            byte tChar2;

            // blank character
            byte tBlank;

            // loop counter
            int i;

            // The table is indexed by raw byte value plus this offset, so it needs 256 entries
            // from p_collate_ofs on. Comparisons below always use these weights, never the raw
            // bytes.
            p_collate = zaili.ILILIAA.LIAPCSA;
            p_collate_ofs = zaili.ILILIAA.LIAPCSOF;

            // ASCII ' '
            tBlank = 0x20;

            // first operand <= second operand
            if (PCSCOP1L <= PCSCOP2L)
            {
                // flag bit on in first byte or second byte(PCSCALLF)
                if ((PCSCFSFT & PCSCFIGF) != 0 || (PCSCFSFT & PCSCALLF) != 0)
                {
                    // length = 0
                    if (PCSCOP1L == 0)
                    {
                        // A zero-length operand 1 is equal here whatever operand 2 holds.
                        AC_PCSCINC = ZCEQUAL;
                    }
                    else
                    {
                        for (i = 0; i <= PCSCOP1L - 1; i++)
                        {
                            tChar1 = p_collate[p_collate_ofs + OP1BLK[OP1OFS + i]];
                            tChar2 = p_collate[p_collate_ofs + OP2BLK[OP2OFS + i]];
                            if (tChar1 < tChar2)
                            {
                                AC_PCSCINC = ZCLESS;
                                goto L0010;
                            }
                            if (tChar1 > tChar2)
                            {
                                AC_PCSCINC = ZCGREAT;
                                goto L0010;
                            }
                        }

                        AC_PCSCINC = ZCEQUAL;
                    }
                }
                // flag bit off in first byte and second byte
                else
                {
                    // No flag bits: the common PCSCOP1L bytes are compared first, then operand 1
                    // is treated as if padded with blanks.
                    for (i = 0; i <= PCSCOP1L - 1; i++)
                    {
                        tChar1 = p_collate[p_collate_ofs + OP1BLK[OP1OFS + i]];
                        tChar2 = p_collate[p_collate_ofs + OP2BLK[OP2OFS + i]];
                        if (tChar1 < tChar2)
                        {
                            AC_PCSCINC = ZCLESS;
                            goto L0010;
                        }
                        if (tChar1 > tChar2)
                        {
                            AC_PCSCINC = ZCGREAT;
                            goto L0010;
                        }
                    }

                    // matched
                    if (PCSCOP1L == PCSCOP2L)
                    {
                        AC_PCSCINC = ZCEQUAL;
                    }
                    else
                    {
                        // The collated weight of the ASCII space stands in for every missing
                        // operand-1 byte. Example with an identity table: op1 "AB" against op2 "AB
                        // C" finds blank against blank at index 2, then 0x20 against 0x43 at index
                        // 3, giving ZCLESS.
                        tChar1 = p_collate[p_collate_ofs + tBlank];

                        // i already equals PCSCOP1L from the loop above, so the scan resumes at
                        // the first operand-2 byte that was not yet matched.
                        for ( /*i is PCSCOP1L*/; i <= PCSCOP2L - 1; i++)
                        {
                            tChar2 = p_collate[p_collate_ofs + OP2BLK[OP2OFS + i]];
                            if (tChar1 < tChar2)
                            {
                                AC_PCSCINC = ZCLESS;
                                goto L0010;
                            }
                            if (tChar1 > tChar2)
                            {
                                AC_PCSCINC = ZCGREAT;
                                goto L0010;
                            }
                        }

                        AC_PCSCINC = ZCEQUAL;
                    }
                }
            }
            else
            {
                // flag bit on in first byte(PCSCFIGF)
                if ((PCSCFSFT & PCSCFIGF) != 0)
                {
                    // length = 0
                    if (PCSCOP1L == 0)
                    {
                        AC_PCSCINC = ZCEQUAL;
                    }
                    else
                    {
                        // Bit 0x80 with a longer operand 1: only the first byte of operand 2 is
                        // used, and every operand-1 byte must match its weight. Example: op2 "0"
                        // against op1 "000" is ZCEQUAL; op1 "010" is ZCGREAT if '1' weighs more
                        // than '0'.
                        tChar2 = p_collate[p_collate_ofs + OP2BLK[OP2OFS + 0]];

                        for (i = 0; i <= PCSCOP1L - 1; i++)
                        {
                            tChar1 = p_collate[p_collate_ofs + OP1BLK[OP1OFS + i]];
                            if (tChar1 < tChar2)
                            {
                                AC_PCSCINC = ZCLESS;
                                goto L0010;
                            }
                            if (tChar1 > tChar2)
                            {
                                AC_PCSCINC = ZCGREAT;
                                goto L0010;
                            }
                        }

                        AC_PCSCINC = ZCEQUAL;
                    }
                }
                // flag bit on in second byte(PCSCALLF)
                else if ((PCSCFSFT & PCSCALLF) != 0)
                {
                    // length = 0
                    if (PCSCOP1L == 0)
                    {
                        AC_PCSCINC = ZCEQUAL;
                    }
                    else
                    {
                        // Bit 0x40: operand 1 is compared with operand 2 repeated; the first
                        // PCSCOP2L bytes are compared directly.
                        for (i = 0; i <= PCSCOP2L - 1; i++)
                        {
                            tChar1 = p_collate[p_collate_ofs + OP1BLK[OP1OFS + i]];
                            tChar2 = p_collate[p_collate_ofs + OP2BLK[OP2OFS + i]];
                            if (tChar1 < tChar2)
                            {
                                AC_PCSCINC = ZCLESS;
                                goto L0010;
                            }
                            if (tChar1 > tChar2)
                            {
                                AC_PCSCINC = ZCGREAT;
                                goto L0010;
                            }
                        }

                        // continue duplication
                        for ( /*i is PCSCOP2L*/; i <= PCSCOP1L - 1; i++)
                        {
                            tChar1 = p_collate[p_collate_ofs + OP1BLK[OP1OFS + i]];
                            // Operand 1's first PCSCOP2L bytes already equal operand 2, so
                            // comparing byte i with byte i - PCSCOP2L of operand 1 amounts to
                            // comparing with operand 2 repeated. Example: op2 "AB" against op1
                            // "ABABA" checks indexes 2-4 against "ABA" and returns ZCEQUAL.
                            tChar2 = p_collate[p_collate_ofs + OP1BLK[OP1OFS + i - PCSCOP2L]];
                            if (tChar1 < tChar2)
                            {
                                AC_PCSCINC = ZCLESS;
                                goto L0010;
                            }
                            if (tChar1 > tChar2)
                            {
                                AC_PCSCINC = ZCGREAT;
                                goto L0010;
                            }
                        }

                        AC_PCSCINC = ZCEQUAL;
                    }
                }
                else
                {
                    // No flag bits: the common PCSCOP2L bytes are compared, then operand 2 is
                    // treated as blank-padded.
                    for (i = 0; i <= PCSCOP2L - 1; i++)
                    {
                        tChar1 = p_collate[p_collate_ofs + OP1BLK[OP1OFS + i]];
                        tChar2 = p_collate[p_collate_ofs + OP2BLK[OP2OFS + i]];
                        if (tChar1 < tChar2)
                        {
                            AC_PCSCINC = ZCLESS;
                            goto L0010;
                        }
                        if (tChar1 > tChar2)
                        {
                            AC_PCSCINC = ZCGREAT;
                            goto L0010;
                        }
                    }

                    // Here the blank weight is on the operand-2 side. An operand-1 byte weighing
                    // less than a blank gives ZCLESS, mirroring the branch for a shorter operand
                    // 1.
                    tChar2 = p_collate[p_collate_ofs + tBlank];

                    for ( /*i is PCSCOP2L*/; i <= PCSCOP1L - 1; i++)
                    {
                        tChar1 = p_collate[p_collate_ofs + OP1BLK[OP1OFS + i]];
                        if (tChar1 < tChar2)
                        {
                            AC_PCSCINC = ZCLESS;
                            goto L0010;
                        }
                        if (tChar1 > tChar2)
                        {
                            AC_PCSCINC = ZCGREAT;
                            goto L0010;
                        }
                    }

                    AC_PCSCINC = ZCEQUAL;
                }
            }

// Every path assigns AC_PCSCINC before it jumps here or falls through.
L0010:

            return (AC_PCSCINC);
        }

        /// <summary>
        /// Compares zvafidsz bytes of the first operand with the second operand by unsigned raw
        /// byte value; neither the collating table nor zaili is consulted.
        /// </summary>
        public static int JMP2ALIT(ILI zaili, COBOLData zaafiddt, int zvafidsz, COBOLData zaaficdt, int zvaficsz)
        {
            byte[] AFID = zaafiddt.Block;
            int P_AFID = zaafiddt.Offset;
            byte[] AFIC = zaaficdt.Block;
            int P_AFIC = zaaficdt.Offset;

            // A zero-length first operand is equal whatever the second holds.
            if (zvafidsz == 0)
            {
                return ZCEQUAL;
            }

            int AFI_CNT = 0;
            int AFI2CNT = 0;

            // If the second operand is at least as long, only the first zvafidsz bytes are
            // compared and its extra bytes are ignored.
            if (zvaficsz >= zvafidsz)
            {
                for (; AFI_CNT < zvafidsz; AFI_CNT++)
                {
                    if (AFID[P_AFID + AFI_CNT] != AFIC[P_AFIC + AFI_CNT])
                    {
                        if (AFID[P_AFID + AFI_CNT] > AFIC[P_AFIC + AFI_CNT])
                        {
                            return (ZCGREAT);
                        }
                        return (ZCLESS);
                    }
                }
            }
            else
            {
                AFI_CNT = 0;
                AFI2CNT = 0;
                // A one-byte second operand is compared with every byte of the first.
                if (zvaficsz == 1)
                {
                    for (; AFI_CNT < zvafidsz; AFI_CNT++)
                    {
                        if (AFID[P_AFID + AFI_CNT] != AFIC[P_AFIC + 0])
                        {
                            if (AFID[P_AFID + AFI_CNT] > AFIC[P_AFIC + 0])
                            {
                                return (ZCGREAT);
                            }
                            return (ZCLESS);
                        }
                    }
                }
                else
                {
                    AFI_CNT = 0;
                    AFI2CNT = 0;
                    // Longer patterns are cycled, because AFI2CNT wraps to 0 after zvaficsz bytes.
                    // Example: second "AB" against first "ABABA" compares A,B,A,B,A and returns
                    // ZCEQUAL. First "ABAC" returns ZCGREAT at index 3, since 'C' (0x43) exceeds
                    // 'B' (0x42).
                    for ( /*nop*/; AFI_CNT < zvafidsz; AFI_CNT++)
                    {
                        if (AFID[P_AFID + AFI_CNT] != AFIC[P_AFIC + AFI2CNT])
                        {
                            if (AFID[P_AFID + AFI_CNT] > AFIC[P_AFIC + AFI2CNT])
                            {
                                return (ZCGREAT);
                            }
                            return (ZCLESS);
                        }
                        AFI2CNT++;
                        if (AFI2CNT == zvaficsz)
                        {
                            AFI2CNT = 0;
                        }
                    }
                }
            }
            return (ZCEQUAL);
        }
    }
}
