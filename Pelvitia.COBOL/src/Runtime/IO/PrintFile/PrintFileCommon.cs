/*
 * Validates fixed-layout control records and turns a text form-control specification into two byte
 * tables. JMP5CCTL picks a layout from the record's first two bytes, 'I1' or 'S1'. It runs a fixed
 * sequence of byte checks and returns the code of the first check that fails. If every check
 * passes, it stores a newly built object in zarefobj and returns 0. ycnvfcb and _ycnvfcb make
 * several passes over an LPI/CH/SIZE/FORM string, using yctoi to read numbers; they fill
 * caller-supplied spacing and channel arrays and return a size value or -1. No state is kept
 * between calls: everything lives in parameters and the constant tables.
 */
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.PrintFile
{
    /// <summary>
    /// Every working member is static; the public constructor creates an instance that holds no
    /// state.
    /// </summary>
    public sealed class PrintFileCommon
    {
        public PrintFileCommon()
        {
        }
        /// <summary>
        /// Success value; JMP5CCTL returns the literal 0, which has the same value.
        /// </summary>
        public const int ZCNOER = (0);

        /// <summary>
        /// Codes 1 to 30 have two roles in JMP5CCTL. They are return values that name the failed
        /// check, and many of them (ZCC_NO, ZCFOVL2, ZCLEN1, ZCXTB, ZCPOST, ZCOFST, ZCDOCINF and
        /// others) are also byte offsets into the record. Changing a value therefore moves the byte
        /// being checked as well as the reported code.
        /// </summary>
        internal const int ZCID = (1);
        internal const int ZCMODE = (2);
        internal const int ZCFOVL1 = (3);
        internal const int ZCFCB = (4);
        internal const int ZCCMOD = (5);
        public const int ZCFID = (6);
        internal const int ZCC_NO = (7);
        internal const int ZCR_NO = (8);
        internal const int ZCS_NO = (9);
        internal const int ZCT_NO = (10);
        internal const int ZCRSV = (11);
        internal const int ZCF_NO = (12);
        internal const int ZCFOVL2 = (13);
        internal const int ZCLEN1 = (14);
        internal const int ZCLEN2 = (15);
        internal const int ZCFORM = (16);
        internal const int ZCXTB = (17);
        internal const int ZCLOAD = (18);
        internal const int ZCOSTK = (19);
        internal const int ZCPFRM = (20);
        public const int ZCSIZE = (21);
        internal const int ZCHOP = (22);
        internal const int ZCSTK = (23);
        internal const int ZCSIDE = (24);
        internal const int ZCPOST = (25);
        internal const int ZCPRTA = (26);
        internal const int ZCBIND = (27);
        internal const int ZCWDTH = (28);
        internal const int ZCOFST = (29);
        public const int ZCDOCINF = (30);

        /// <summary>
        /// Ten-character labels indexed by the codes above: entry n belongs to the constant whose
        /// value is n. Entry 0 is null because 0 means success. Codes 3 and 13 share the label
        /// FOVL, and 14 and 15 share LEN.
        /// </summary>
        public static readonly string[] zlctler = {
            null,
            "ID        ",
            "MODE      ",
            "FOVL      ",
            "FCB       ",
            "CMOD      ",
            "FID       ",
            "C-NO      ",
            "R-NO      ",
            "S-NO      ",
            "T-NO      ",
            "RSV       ",
            "F-NO      ",
            "FOVL      ",
            "LEN       ",
            "LEN       ",
            "FORM      ",
            "XTB       ",
            "LOAD      ",
            "OSTK      ",
            "PFRM      ",
            "SIZE      ",
            "HOP       ",
            "STK       ",
            "SIDE      ",
            "POST      ",
            "PRTA      ",
            "BIND      ",
            "WDTH      ",
            "OFST      ",
            "DOC-INFO  "
        };

        /// <summary>
        /// Lists the 32 four-letter patterns accepted at record offsets 67-70. Rows 0-15 take every
        /// L/R choice for the first two columns combined with every U/D choice for the last two.
        /// Rows 16-31 swap the roles, using U/D first and L/R last.
        /// </summary>
        private static readonly char[,] zlbndtbl = {
            { 'L', 'L', 'U', 'U' },
            { 'L', 'L', 'U', 'D' },
            { 'L', 'L', 'D', 'U' },
            { 'L', 'L', 'D', 'D' },
            { 'L', 'R', 'U', 'U' },
            { 'L', 'R', 'U', 'D' },
            { 'L', 'R', 'D', 'U' },
            { 'L', 'R', 'D', 'D' },
            { 'R', 'L', 'U', 'U' },
            { 'R', 'L', 'U', 'D' },
            { 'R', 'L', 'D', 'U' },
            { 'R', 'L', 'D', 'D' },
            { 'R', 'R', 'U', 'U' },
            { 'R', 'R', 'U', 'D' },
            { 'R', 'R', 'D', 'U' },
            { 'R', 'R', 'D', 'D' },
            { 'U', 'U', 'L', 'L' },
            { 'U', 'U', 'L', 'R' },
            { 'U', 'U', 'R', 'L' },
            { 'U', 'U', 'R', 'R' },
            { 'U', 'D', 'L', 'L' },
            { 'U', 'D', 'L', 'R' },
            { 'U', 'D', 'R', 'L' },
            { 'U', 'D', 'R', 'R' },
            { 'D', 'U', 'L', 'L' },
            { 'D', 'U', 'L', 'R' },
            { 'D', 'U', 'R', 'L' },
            { 'D', 'U', 'R', 'R' },
            { 'D', 'D', 'L', 'L' },
            { 'D', 'D', 'L', 'R' },
            { 'D', 'D', 'R', 'L' },
            { 'D', 'D', 'R', 'R' }
        };

        /// <summary>
        /// Used both as the row count of zlbndtbl and as the byte value that JMP5CCTL compares
        /// fields against; a field made entirely of this value skips that field's content rules.
        /// </summary>
        private const int ZCBNDPTN = (32);
        /// <summary>
        /// Number of entries cleared in zapFCD and zapCHL and scanned for channel 1; callers must
        /// pass arrays of at least this length or the clearing loop throws.
        /// </summary>
        private const int ZCTABSIZE = (200);
        /// <summary>
        /// These three values are both the densities accepted inside LPI groups and the bytes
        /// written to zapFCD in ZCFCDCB mode.
        /// </summary>
        private const byte ZC6LPI = 6;
        private const byte ZC8LPI = 8;
        private const byte ZC12LPI = 12;
        /// <summary>
        /// Flag for _ycnvfcb that selects the 6/8/12 values as table bytes.
        /// </summary>
        internal const int ZCFCDCB = (0);
        /// <summary>
        /// Table bytes written instead of 6/8/12 when the flag is not ZCFCDCB.
        /// </summary>
        private const byte ZC6LPI_m = 0;
        private const byte ZC8LPI_m = 1;
        private const byte ZC12LPI_m = 2;
        public const int ZCFCDMF = (1);

        /// <summary>
        /// Checks run in a fixed order and each failure returns at once, so a record with several
        /// faults reports whichever check comes first. The I1 layout needs 61 bytes with byte 2 =
        /// '0' or at least 100 bytes with byte 2 = '1'; the S1 layout needs 9 bytes plus 4 per
        /// counted entry. On success zarefobj receives a CTLIIO, CTLII or CTLIS built from zarecord
        /// and zafwaref.
        /// </summary>
        public static int JMP5CCTL(PCB zapcbref, COBOLData zarecord, int zareclen, ref object zarefobj, FWAcom zafwaref)
        {
            // Cleared first so that every nonzero return leaves the caller with null rather than
            // an object from an earlier call.
            zarefobj = null;

            // BLOCKレコードのチェック
            if (zareclen < 2)
            {
                // The two type bytes must be present before any byte is read.
                return ZCLEN1;
            }
            // Three-digit decimal fields read from the I1 layout; each one is range-checked right
            // after it is accumulated.
            int zCHPTN;
            int zbndofsL;
            int zcxtb;
            // I1 layout: byte 2 chooses the short form ('0', which ends once offsets 37-60 are
            // checked) or the long form ('1', which goes on through offset 99).
            if (zarecord.Block[zarecord.Offset] == 'I' && zarecord.Block[zarecord.Offset + 1] == '1')
            {
                if (zareclen < 61)
                {
                    // 61 bytes covers offsets 0-60, the last byte read by the short form; the long
                    // form adds its own 100-byte check further down.
                    return ZCLEN1;
                }
                if (zarecord.Block[zarecord.Offset + 2] != '0' && zarecord.Block[zarecord.Offset + 2] != '1')
                {
                    // The literal 2 is the value of ZCMODE.
                    return 2;
                }
                // These zero-run checks test for the byte value 0. That is distinct from the value
                // 32 used by the later field rules, so a field of 32s passes here.
                if (zarecord.Block[zarecord.Offset + 3] == 0 && zarecord.Block[zarecord.Offset + 4] == 0 && zarecord.Block[zarecord.Offset + 5] == 0 && zarecord.Block[zarecord.Offset + 6] == 0)
                {
                    return ZCFOVL1;
                }
                // Offsets 13-16 are addressed through the constants ZCFOVL2 to ZCFORM; four zeros
                // there fail with ZCFCB.
                if (zarecord.Block[zarecord.Offset + ZCFOVL2] == 0 && zarecord.Block[zarecord.Offset + ZCLEN1] == 0 && zarecord.Block[zarecord.Offset + ZCLEN2] == 0 && zarecord.Block[zarecord.Offset + ZCFORM] == 0)
                {
                    return ZCFCB;
                }
                // Four zeros at offsets 25-28 fail with ZCCMOD.
                if (zarecord.Block[zarecord.Offset + ZCPOST] == 0 && zarecord.Block[zarecord.Offset + ZCPRTA] == 0 && zarecord.Block[zarecord.Offset + ZCBIND] == 0 && zarecord.Block[zarecord.Offset + ZCWDTH] == 0)
                {
                    return ZCCMOD;
                }
                // Eight zeros at offsets 17-24 fail with ZCFID.
                if (zarecord.Block[zarecord.Offset + ZCXTB] == 0 && zarecord.Block[zarecord.Offset + ZCLOAD] == 0 && zarecord.Block[zarecord.Offset + ZCOSTK] == 0 && zarecord.Block[zarecord.Offset + ZCPFRM] == 0 && zarecord.Block[zarecord.Offset + ZCSIZE] == 0 && zarecord.Block[zarecord.Offset + ZCHOP] == 0 && zarecord.Block[zarecord.Offset + ZCSTK] == 0 && zarecord.Block[zarecord.Offset + ZCSIDE] == 0)
                {
                    return ZCFID;
                }
                // Offsets 10-12 must be three decimal digits whatever else the record holds.
                if (zarecord.Block[zarecord.Offset + ZCT_NO] < '0' || zarecord.Block[zarecord.Offset + ZCT_NO] > '9' || zarecord.Block[zarecord.Offset + ZCRSV] < '0' || zarecord.Block[zarecord.Offset + ZCRSV] > '9' || zarecord.Block[zarecord.Offset + ZCF_NO] < '0' || zarecord.Block[zarecord.Offset + ZCF_NO] > '9')
                {
                    return ZCC_NO;
                }
                // Builds the number digit by digit, for example bytes '0','6','6' give 0, then 6,
                // then 66.
                zCHPTN = 0;
                for (int i = 0; i < 3; i++)
                {
                    zCHPTN = zCHPTN * 10;
                    zCHPTN += zarecord.Block[zarecord.Offset + ZCT_NO + i] - '0';
                }
                // Three digits can reach 999, so values above 255 are refused; for example '300'
                // fails with ZCC_NO.
                if (zCHPTN < 0 || zCHPTN > 255)
                {
                    return ZCC_NO;
                }
                // Offsets 3-6 are checked only when they are not all 32. In that case offsets 7-9
                // must form 0-255, and if zCHPTN is nonzero that number may not exceed zCHPTN.
                // Example: zCHPTN 100 with '120' at 7-9 fails with ZCR_NO, while zCHPTN 0 skips
                // the comparison.
                if (zarecord.Block[zarecord.Offset + 3] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 4] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 5] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 6] != ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + ZCC_NO] < '0' || zarecord.Block[zarecord.Offset + ZCC_NO] > '9' || zarecord.Block[zarecord.Offset + ZCR_NO] < '0' || zarecord.Block[zarecord.Offset + ZCR_NO] > '9' || zarecord.Block[zarecord.Offset + ZCS_NO] < '0' || zarecord.Block[zarecord.Offset + ZCS_NO] > '9')
                    {
                        return ZCR_NO;
                    }
                    // Same digit accumulation as above, over offsets 7-9.
                    zbndofsL = 0;
                    for (int j = 0; j < 3; j++)
                    {
                        zbndofsL *= 10;
                        zbndofsL += zarecord.Block[zarecord.Offset + ZCC_NO + j] - '0';
                    }
                    if (zbndofsL < 0 || zbndofsL > 255)
                    {
                        return ZCR_NO;
                    }
                    if (zCHPTN != 0)
                        if (zCHPTN < zbndofsL)
                        {
                            return ZCR_NO;
                        }
                }
                // If offsets 17-24 hold anything other than all 32, then offsets 13-16 must be all
                // 32. So at most one of the two groups carries values, and filling both fails with
                // ZCFID.
                if (zarecord.Block[zarecord.Offset + ZCXTB] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCLOAD] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCOSTK] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCPFRM] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCSIZE] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCHOP] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCSTK] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCSIDE] != ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + ZCFOVL2] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCLEN1] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCLEN2] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCFORM] != ZCBNDPTN)
                    {
                        return ZCFID;
                    }
                }
                // When offsets 25-28 are not all 32, offsets 29-31 must be digits forming 1-255
                // and offset 32 must be '0' to '3'. For example, '000' fails with ZCS_NO because 0
                // is below the range.
                if (zarecord.Block[zarecord.Offset + ZCPOST] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCPRTA] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCBIND] != ZCBNDPTN || zarecord.Block[zarecord.Offset + ZCWDTH] != ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + ZCOFST] < '0' || zarecord.Block[zarecord.Offset + ZCOFST] > '9' || zarecord.Block[zarecord.Offset + ZCDOCINF] < '0' || zarecord.Block[zarecord.Offset + ZCDOCINF] > '9' || zarecord.Block[zarecord.Offset + 31] < '0' || zarecord.Block[zarecord.Offset + 31] > '9')
                    {
                        return ZCS_NO;
                    }
                    // Accumulates offsets 29-31; unlike the two earlier numbers, this one may not
                    // be 0.
                    zcxtb = 0;
                    for (int j = 0; j < 3; j++)
                    {
                        zcxtb *= 10;
                        zcxtb += zarecord.Block[zarecord.Offset + ZCOFST + j] - '0';
                    }
                    if (zcxtb < 1 || zcxtb > 255)
                    {
                        return ZCS_NO;
                    }
                    if (zarecord.Block[zarecord.Offset + 32] < '0' || zarecord.Block[zarecord.Offset + 32] > '3')
                    {
                        return ZCT_NO;
                    }
                }
                // Four zeros at offsets 33-36 fail with ZCFORM; this check applies to both the
                // short and the long form.
                if (zarecord.Block[zarecord.Offset + 33] == 0 && zarecord.Block[zarecord.Offset + 34] == 0 && zarecord.Block[zarecord.Offset + 35] == 0 && zarecord.Block[zarecord.Offset + 36] == 0)
                {
                    return ZCFORM;
                }
                // The short form ends here: the 24 bytes at offsets 37-60 must all be 32 before
                // the CTLIIO result is built and 0 is returned.
                if (zarecord.Block[zarecord.Offset + 2] == '0')
                {
                    for (int j = 0; j < 24; j++)
                    {
                        if (zarecord.Block[zarecord.Offset + 37 + j] != ZCBNDPTN)
                        {
                            return ZCRSV;
                        }
                    }
                    zarefobj = new CTLIIO(zarecord, zafwaref);
                    return 0;
                }
                // The long form reads up to offset 99, which explains the 100-byte minimum on top
                // of the earlier 61.
                if (zareclen < 100)
                {
                    return ZCLEN1;
                }
                // Offsets 37-52 form four 4-byte groups, and any group made of four zero bytes
                // fails with ZCXTB.
                if (zarecord.Block[zarecord.Offset + 37] == 0 && zarecord.Block[zarecord.Offset + 38] == 0 && zarecord.Block[zarecord.Offset + 39] == 0 && zarecord.Block[zarecord.Offset + 40] == 0)
                {
                    return ZCXTB;
                }
                if (zarecord.Block[zarecord.Offset + 41] == 0 && zarecord.Block[zarecord.Offset + 42] == 0 && zarecord.Block[zarecord.Offset + 43] == 0 && zarecord.Block[zarecord.Offset + 44] == 0)
                {
                    return ZCXTB;
                }
                if (zarecord.Block[zarecord.Offset + 45] == 0 && zarecord.Block[zarecord.Offset + 46] == 0 && zarecord.Block[zarecord.Offset + 47] == 0 && zarecord.Block[zarecord.Offset + 48] == 0)
                {
                    return ZCXTB;
                }
                if (zarecord.Block[zarecord.Offset + 49] == 0 && zarecord.Block[zarecord.Offset + 50] == 0 && zarecord.Block[zarecord.Offset + 51] == 0 && zarecord.Block[zarecord.Offset + 52] == 0)
                {
                    return ZCXTB;
                }
                // Offsets 53 and 54 each accept one letter or 32. The 'O' at 54 is checked again
                // against offsets 64-65 further on.
                if (zarecord.Block[zarecord.Offset + 53] != 'D' && zarecord.Block[zarecord.Offset + 53] != ZCBNDPTN)
                {
                    return ZCLOAD;
                }
                if (zarecord.Block[zarecord.Offset + 54] != 'O' && zarecord.Block[zarecord.Offset + 54] != ZCBNDPTN)
                {
                    return ZCOSTK;
                }
                {
                    // The nested tests accept exactly six pairs at offsets 55-56: ('P',32),
                    // ('L',32), ('P','Z'), ('L','Z'), ('L','P') and (32,32). Any other pair fails
                    // with ZCPFRM, and the later rules branch on which of these pairs is present.
                    if (zarecord.Block[zarecord.Offset + 55] != 'P' || zarecord.Block[zarecord.Offset + 56] != ZCBNDPTN)
                    {
                        if (zarecord.Block[zarecord.Offset + 55] != 'L' || zarecord.Block[zarecord.Offset + 56] != ZCBNDPTN)
                        {
                            if (zarecord.Block[zarecord.Offset + 55] != 'P' || zarecord.Block[zarecord.Offset + 56] != 'Z')
                            {
                                if (zarecord.Block[zarecord.Offset + 55] != 'L' || zarecord.Block[zarecord.Offset + 56] != 'Z')
                                {
                                    if (zarecord.Block[zarecord.Offset + 55] != 'L' || zarecord.Block[zarecord.Offset + 56] != 'P')
                                    {
                                        if (zarecord.Block[zarecord.Offset + 55] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 56] != ZCBNDPTN)
                                        {
                                            return ZCPFRM;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Three zeros at offsets 57-59 fail with ZCSIZE.
                    if (zarecord.Block[zarecord.Offset + 57] == 0 && zarecord.Block[zarecord.Offset + 58] == 0 && zarecord.Block[zarecord.Offset + 59] == 0)
                    {
                        return ZCSIZE;
                    }
                    // A3
                    if (zarecord.Block[zarecord.Offset + 57] == 'A' && zarecord.Block[zarecord.Offset + 58] == '3' && zarecord.Block[zarecord.Offset + 59] == ZCBNDPTN)
                    {
                        // 'A','3',32 at 57-59 is refused when 55-56 holds PZ, LZ or LP, which
                        // leaves ('P',32) and ('L',32) as the only pairs it can go with.
                        if ((zarecord.Block[zarecord.Offset + 55] == 'P' && zarecord.Block[zarecord.Offset + 56] == 'Z') || (zarecord.Block[zarecord.Offset + 55] == 'L' && zarecord.Block[zarecord.Offset + 56] == 'Z') || (zarecord.Block[zarecord.Offset + 55] == 'L' && zarecord.Block[zarecord.Offset + 56] == 'P'))
                        {
                            return ZCPFRM;
                        }
                    }
                    // LP
                    if (zarecord.Block[zarecord.Offset + 55] == 'L' && zarecord.Block[zarecord.Offset + 56] == 'P')
                    {
                        // A5 B5
                        if ((zarecord.Block[zarecord.Offset + 57] == 'A' && zarecord.Block[zarecord.Offset + 58] == '5' && zarecord.Block[zarecord.Offset + 59] == ZCBNDPTN) || (zarecord.Block[zarecord.Offset + 57] == 'B' && zarecord.Block[zarecord.Offset + 58] == '5' && zarecord.Block[zarecord.Offset + 59] == ZCBNDPTN))
                        {
                            // With LP at 55-56, both A5 and B5 at 57-59 fail here; for example,
                            // L,P with B,5,32 returns ZCPFRM.
                            return ZCPFRM;
                        }
                    }
                    // With (32,32) at 55-56, offsets 57-59 must also be all 32, otherwise ZCSIZE
                    // is returned.
                    if (zarecord.Block[zarecord.Offset + 55] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 56] == ZCBNDPTN)
                    {
                        if (zarecord.Block[zarecord.Offset + 57] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 58] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 59] != ZCBNDPTN)
                        {
                            return ZCSIZE;
                        }
                    }
                }
                // This is the converse of the previous rule: a non-32 pair at 55-56 needs a non-32
                // value at 57-59, else ZCPFRM. Together the two rules make the pair and the value
                // at 57-59 either both present or both left at 32.
                if (zarecord.Block[zarecord.Offset + 55] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 56] != ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + 57] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 58] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 59] == ZCBNDPTN)
                    {
                        return ZCPFRM;
                    }
                }
                // Offsets 60-61 accept P1, P2, ('S',32), ('P',32) or (32,32); anything else fails
                // with ZCHOP.
                if (zarecord.Block[zarecord.Offset + 60] != 'P' || zarecord.Block[zarecord.Offset + 61] != '1')
                {
                    if (zarecord.Block[zarecord.Offset + 60] != 'P' || zarecord.Block[zarecord.Offset + 61] != '2')
                    {
                        if (zarecord.Block[zarecord.Offset + 60] != 'S' || zarecord.Block[zarecord.Offset + 61] != ZCBNDPTN)
                        {
                            if (zarecord.Block[zarecord.Offset + 60] != 'P' || zarecord.Block[zarecord.Offset + 61] != ZCBNDPTN)
                            {
                                if (zarecord.Block[zarecord.Offset + 60] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 61] != ZCBNDPTN)
                                {
                                    return ZCHOP;
                                }
                            }
                        }
                    }
                }
                // A value at 60-61 is refused with ZCHOP when offsets 55-59 are all 32, so it
                // needs the pair and size fields filled.
                if (zarecord.Block[zarecord.Offset + 60] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 61] != ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + 55] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 56] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 57] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 58] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 59] == ZCBNDPTN)
                    {
                        return ZCHOP;
                    }
                }
                // Offsets 62-63 accept the same five pairs as 60-61 and fail with ZCSTK otherwise.
                if (zarecord.Block[zarecord.Offset + 62] != 'P' || zarecord.Block[zarecord.Offset + 63] != '1')
                {
                    if (zarecord.Block[zarecord.Offset + 62] != 'P' || zarecord.Block[zarecord.Offset + 63] != '2')
                    {
                        if (zarecord.Block[zarecord.Offset + 62] != 'S' || zarecord.Block[zarecord.Offset + 63] != ZCBNDPTN)
                        {
                            if (zarecord.Block[zarecord.Offset + 62] != 'P' || zarecord.Block[zarecord.Offset + 63] != ZCBNDPTN)
                            {
                                if (zarecord.Block[zarecord.Offset + 62] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 63] != ZCBNDPTN)
                                {
                                    return ZCSTK;
                                }
                            }
                        }
                    }
                }
                // Offset 64 accepts F, B, H, V or 32. After the check on 65, the next checks
                // refuse the combinations (F,B), (32,F) and (32,B) at 64-65 with ZCPOST.
                if (zarecord.Block[zarecord.Offset + 64] != 'F' && zarecord.Block[zarecord.Offset + 64] != 'B' && zarecord.Block[zarecord.Offset + 64] != 'H' && zarecord.Block[zarecord.Offset + 64] != 'V' && zarecord.Block[zarecord.Offset + 64] != ZCBNDPTN)
                {
                    return ZCSIDE;
                }
                // Offset 65 accepts F, B or 32.
                if (zarecord.Block[zarecord.Offset + 65] != 'F' && zarecord.Block[zarecord.Offset + 65] != 'B' && zarecord.Block[zarecord.Offset + 65] != ZCBNDPTN)
                {
                    return ZCPOST;
                }
                if (zarecord.Block[zarecord.Offset + 64] == 'F' && zarecord.Block[zarecord.Offset + 65] == 'B')
                {
                    return ZCPOST;
                }
                if (zarecord.Block[zarecord.Offset + 64] == ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + 65] == 'F' || zarecord.Block[zarecord.Offset + 65] == 'B')
                    {
                        return ZCPOST;
                    }
                }
                // B, H or V at 64 together with B at 65 and 'O' at 54 fails with ZCOSTK, which
                // ties these fields to offset 54.
                if (zarecord.Block[zarecord.Offset + 64] == 'B' || zarecord.Block[zarecord.Offset + 64] == 'H' || zarecord.Block[zarecord.Offset + 64] == 'V')
                {
                    if (zarecord.Block[zarecord.Offset + 65] == 'B' && zarecord.Block[zarecord.Offset + 54] == 'O')
                    {
                        return ZCOSTK;
                    }
                }
                // Offset 66 accepts L, N or 32.
                if (zarecord.Block[zarecord.Offset + 66] != 'L' && zarecord.Block[zarecord.Offset + 66] != 'N' && zarecord.Block[zarecord.Offset + 66] != ZCBNDPTN)
                {
                    return ZCPRTA;
                }
                // Offsets 67-70 are either all 32 or must equal one row of zlbndtbl. The search
                // leaves i at 32 when no row matches, which is what the check after it tests.
                // Example: L,R,U,D matches row 5, while L,U,L,U matches no row and fails with
                // ZCBIND.
                if (zarecord.Block[zarecord.Offset + 67] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 68] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 69] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 70] != ZCBNDPTN)
                {
                    int i;
                    for (i = 0; i < ZCBNDPTN; i++)
                    {
                        if (zlbndtbl[i, 0] == zarecord.Block[zarecord.Offset + 67] && zlbndtbl[i, 1] == zarecord.Block[zarecord.Offset + 68] && zlbndtbl[i, 2] == zarecord.Block[zarecord.Offset + 69] && zlbndtbl[i, 3] == zarecord.Block[zarecord.Offset + 70])
                        {
                            break;
                        }
                    }
                    if (i >= ZCBNDPTN)
                    {
                        return ZCBIND;
                    }
                }
                // Offsets 71-74 and the 16 bytes at 75-90 are checked together. All 32 at 71-74
                // requires all 32 at 75-90, all '9' at 71-74 requires all '9' at 75-90, and either
                // mismatch fails with ZCWDTH.
                if (zarecord.Block[zarecord.Offset + 71] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 72] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 73] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 74] == ZCBNDPTN)
                {
                    for (int i = 0; i < 16; i++)
                    {
                        if (zarecord.Block[zarecord.Offset + 75 + i] != ZCBNDPTN)
                        {
                            return ZCWDTH;
                        }
                    }
                }
                else
                {
                    if (zarecord.Block[zarecord.Offset + 71] == '9' && zarecord.Block[zarecord.Offset + 72] == '9' && zarecord.Block[zarecord.Offset + 73] == '9' && zarecord.Block[zarecord.Offset + 74] == '9')
                    {
                        for (int i = 0; i < 16; i++)
                        {
                            if (zarecord.Block[zarecord.Offset + 75 + i] != '9')
                            {
                                return ZCWDTH;
                            }
                        }
                    }
                    else
                    {
                        // In this branch 71-74 is neither all 32 nor all '9', so the inner
                        // comparisons on 71-74 hold. A 75-90 run that is all 32 or all '9'
                        // therefore returns ZCOFST.
                        int i;
                        for (i = 0; i < 16; i++)
                        {
                            if (zarecord.Block[zarecord.Offset + 75 + i] != ZCBNDPTN)
                            {
                                break;
                            }
                        }
                        if (i >= 16)
                        {
                            if (zarecord.Block[zarecord.Offset + 71] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 72] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 73] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 74] != ZCBNDPTN)
                            {
                                return ZCOFST;
                            }
                        }
                        for (i = 0; i < 16; i++)
                        {
                            if (zarecord.Block[zarecord.Offset + 75 + i] != '9')
                            {
                                break;
                            }
                        }
                        if (i >= 16)
                        {
                            if (zarecord.Block[zarecord.Offset + 71] != '9' || zarecord.Block[zarecord.Offset + 72] != '9' || zarecord.Block[zarecord.Offset + 73] != '9' || zarecord.Block[zarecord.Offset + 74] != '9')
                            {
                                return ZCOFST;
                            }
                        }
                    }
                    // In the mixed branch 71-74 must be four decimal digits, so for example '0210'
                    // passes and a letter fails with ZCWDTH.
                    if (zarecord.Block[zarecord.Offset + 71] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 72] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 73] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 74] != ZCBNDPTN)
                    {
                        if (zarecord.Block[zarecord.Offset + 71] < '0' || zarecord.Block[zarecord.Offset + 71] > '9' || zarecord.Block[zarecord.Offset + 72] < '0' || zarecord.Block[zarecord.Offset + 72] > '9' || zarecord.Block[zarecord.Offset + 73] < '0' || zarecord.Block[zarecord.Offset + 73] > '9' || zarecord.Block[zarecord.Offset + 74] < '0' || zarecord.Block[zarecord.Offset + 74] > '9')
                        {
                            return ZCWDTH;
                        }
                    }
                }
                // Each of the groups 75-78, 79-82, 83-86 and 87-90 is either all 32 or four
                // decimal digits, and the first group that is neither returns ZCOFST.
                if (zarecord.Block[zarecord.Offset + 75] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 76] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 77] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 78] != ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + 75] < '0' || zarecord.Block[zarecord.Offset + 75] > '9' || zarecord.Block[zarecord.Offset + 76] < '0' || zarecord.Block[zarecord.Offset + 76] > '9' || zarecord.Block[zarecord.Offset + 77] < '0' || zarecord.Block[zarecord.Offset + 77] > '9' || zarecord.Block[zarecord.Offset + 78] < '0' || zarecord.Block[zarecord.Offset + 78] > '9')
                    {
                        return ZCOFST;
                    }
                }
                if (zarecord.Block[zarecord.Offset + 79] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 80] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 81] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 82] != ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + 79] < '0' || zarecord.Block[zarecord.Offset + 79] > '9' || zarecord.Block[zarecord.Offset + 80] < '0' || zarecord.Block[zarecord.Offset + 80] > '9' || zarecord.Block[zarecord.Offset + 81] < '0' || zarecord.Block[zarecord.Offset + 81] > '9' || zarecord.Block[zarecord.Offset + 82] < '0' || zarecord.Block[zarecord.Offset + 82] > '9')
                    {
                        return ZCOFST;
                    }
                }
                if (zarecord.Block[zarecord.Offset + 83] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 84] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 85] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 86] != ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + 83] < '0' || zarecord.Block[zarecord.Offset + 83] > '9' || zarecord.Block[zarecord.Offset + 84] < '0' || zarecord.Block[zarecord.Offset + 84] > '9' || zarecord.Block[zarecord.Offset + 85] < '0' || zarecord.Block[zarecord.Offset + 85] > '9' || zarecord.Block[zarecord.Offset + 86] < '0' || zarecord.Block[zarecord.Offset + 86] > '9')
                    {
                        return ZCOFST;
                    }
                }
                if (zarecord.Block[zarecord.Offset + 87] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 88] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 89] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 90] != ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + 87] < '0' || zarecord.Block[zarecord.Offset + 87] > '9' || zarecord.Block[zarecord.Offset + 88] < '0' || zarecord.Block[zarecord.Offset + 88] > '9' || zarecord.Block[zarecord.Offset + 89] < '0' || zarecord.Block[zarecord.Offset + 89] > '9' || zarecord.Block[zarecord.Offset + 90] < '0' || zarecord.Block[zarecord.Offset + 90] > '9')
                    {
                        return ZCOFST;
                    }
                }
                // The groups 75-78 and 79-82 are paired: either both are all '9' or neither is,
                // and the check at 516 makes the same demand for all 32. For example, '9999' then
                // '0100' fails with ZCOFST.
                if (zarecord.Block[zarecord.Offset + 75] == '9' && zarecord.Block[zarecord.Offset + 76] == '9' && zarecord.Block[zarecord.Offset + 77] == '9' && zarecord.Block[zarecord.Offset + 78] == '9')
                {
                    if (zarecord.Block[zarecord.Offset + 79] != '9' || zarecord.Block[zarecord.Offset + 80] != '9' || zarecord.Block[zarecord.Offset + 81] != '9' || zarecord.Block[zarecord.Offset + 82] != '9')
                    {
                        return ZCOFST;
                    }
                }
                else
                {
                    if (zarecord.Block[zarecord.Offset + 79] == '9' && zarecord.Block[zarecord.Offset + 80] == '9' && zarecord.Block[zarecord.Offset + 81] == '9' && zarecord.Block[zarecord.Offset + 82] == '9')
                    {
                        return ZCOFST;
                    }
                }
                if (zarecord.Block[zarecord.Offset + 75] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 76] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 77] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 78] == ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + 79] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 80] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 81] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 82] != ZCBNDPTN)
                    {
                        return ZCOFST;
                    }
                }
                else
                {
                    if (zarecord.Block[zarecord.Offset + 79] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 80] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 81] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 82] == ZCBNDPTN)
                    {
                        return ZCOFST;
                    }
                }
                // The same pairing rules, for all '9' and for all 32, apply to the groups 83-86
                // and 87-90.
                if (zarecord.Block[zarecord.Offset + 83] == '9' && zarecord.Block[zarecord.Offset + 84] == '9' && zarecord.Block[zarecord.Offset + 85] == '9' && zarecord.Block[zarecord.Offset + 86] == '9')
                {
                    if (zarecord.Block[zarecord.Offset + 87] != '9' || zarecord.Block[zarecord.Offset + 88] != '9' || zarecord.Block[zarecord.Offset + 89] != '9' || zarecord.Block[zarecord.Offset + 90] != '9')
                    {
                        return ZCOFST;
                    }
                }
                else
                {
                    if (zarecord.Block[zarecord.Offset + 87] == '9' && zarecord.Block[zarecord.Offset + 88] == '9' && zarecord.Block[zarecord.Offset + 89] == '9' && zarecord.Block[zarecord.Offset + 90] == '9')
                    {
                        return ZCOFST;
                    }
                }
                if (zarecord.Block[zarecord.Offset + 83] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 84] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 85] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 86] == ZCBNDPTN)
                {
                    if (zarecord.Block[zarecord.Offset + 87] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 88] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 89] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 90] != ZCBNDPTN)
                    {
                        return ZCOFST;
                    }
                }
                else
                {
                    if (zarecord.Block[zarecord.Offset + 87] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 88] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 89] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 90] == ZCBNDPTN)
                    {
                        return ZCOFST;
                    }
                }
                // For pair ('P',32) or ('P','Z') at 55-56 the rules look at 75-82. When 71-74 is
                // not all 32, offsets 75-82 may not be all 32. When 71-74 is not all '9', offsets
                // 75-82 may not be all '9'.
                if ((zarecord.Block[zarecord.Offset + 55] == 'P' && zarecord.Block[zarecord.Offset + 56] == ZCBNDPTN) || (zarecord.Block[zarecord.Offset + 55] == 'P' && zarecord.Block[zarecord.Offset + 56] == 'Z'))
                {
                    if (zarecord.Block[zarecord.Offset + 71] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 72] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 73] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 74] != ZCBNDPTN)
                    {
                        if (zarecord.Block[zarecord.Offset + 75] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 76] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 77] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 78] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 79] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 80] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 81] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 82] == ZCBNDPTN)
                        {
                            return ZCOFST;
                        }
                    }
                    if (zarecord.Block[zarecord.Offset + 71] != '9' || zarecord.Block[zarecord.Offset + 72] != '9' || zarecord.Block[zarecord.Offset + 73] != '9' || zarecord.Block[zarecord.Offset + 74] != '9')
                    {
                        if (zarecord.Block[zarecord.Offset + 75] == '9' && zarecord.Block[zarecord.Offset + 76] == '9' && zarecord.Block[zarecord.Offset + 77] == '9' && zarecord.Block[zarecord.Offset + 78] == '9' && zarecord.Block[zarecord.Offset + 79] == '9' && zarecord.Block[zarecord.Offset + 80] == '9' && zarecord.Block[zarecord.Offset + 81] == '9' && zarecord.Block[zarecord.Offset + 82] == '9')
                        {
                            return ZCOFST;
                        }
                    }
                }
                // The same two rules apply for ('L',32) or ('L','Z'), but they test offsets 83-90
                // instead of 75-82.
                if ((zarecord.Block[zarecord.Offset + 55] == 'L' && zarecord.Block[zarecord.Offset + 56] == ZCBNDPTN) || (zarecord.Block[zarecord.Offset + 55] == 'L' && zarecord.Block[zarecord.Offset + 56] == 'Z'))
                {
                    if (zarecord.Block[zarecord.Offset + 71] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 72] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 73] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 74] != ZCBNDPTN)
                    {
                        if (zarecord.Block[zarecord.Offset + 83] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 84] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 85] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 86] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 87] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 88] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 89] == ZCBNDPTN && zarecord.Block[zarecord.Offset + 90] == ZCBNDPTN)
                        {
                            return ZCOFST;
                        }
                    }
                    if (zarecord.Block[zarecord.Offset + 71] != '9' || zarecord.Block[zarecord.Offset + 72] != '9' || zarecord.Block[zarecord.Offset + 73] != '9' || zarecord.Block[zarecord.Offset + 74] != '9')
                    {
                        if (zarecord.Block[zarecord.Offset + 83] == '9' && zarecord.Block[zarecord.Offset + 84] == '9' && zarecord.Block[zarecord.Offset + 85] == '9' && zarecord.Block[zarecord.Offset + 86] == '9' && zarecord.Block[zarecord.Offset + 87] == '9' && zarecord.Block[zarecord.Offset + 88] == '9' && zarecord.Block[zarecord.Offset + 89] == '9' && zarecord.Block[zarecord.Offset + 90] == '9')
                        {
                            return ZCOFST;
                        }
                    }
                }
                // Four zeros at offsets 91-94 fail with ZCDOCINF.
                if (zarecord.Block[zarecord.Offset + 91] == 0 && zarecord.Block[zarecord.Offset + 92] == 0 && zarecord.Block[zarecord.Offset + 93] == 0 && zarecord.Block[zarecord.Offset + 94] == 0)
                {
                    return ZCDOCINF;
                }
                // Offsets 95-99 must all be 32; after that the CTLII result is built and control
                // falls through to the final return of 0.
                for (int i = 0; i < 5; i++)
                {
                    if (zarecord.Block[zarecord.Offset + 95 + i] != ZCBNDPTN)
                    {
                        return ZCRSV;
                    }
                }
                zarefobj = new CTLII(zarecord, zafwaref);
            }
            else if (zarecord.Block[zarecord.Offset] == 'S' && zarecord.Block[zarecord.Offset + 1] == '1')
            {
                // S1 layout: nine header bytes, with a count at offsets 6-8 of 4-byte entries that
                // start at offset 9.
                if (zareclen < 9)
                {
                    return ZCLEN1;
                }
                // Only byte 2 = '0' is accepted here; any other value returns 2, the value of
                // ZCMODE.
                if (zarecord.Block[zarecord.Offset + 2] != '0')
                {
                    return 2;
                }
                // Offsets 3-5 must all be 32.
                if (zarecord.Block[zarecord.Offset + 3] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 4] != ZCBNDPTN || zarecord.Block[zarecord.Offset + 5] != ZCBNDPTN)
                {
                    return ZCRSV;
                }
                if (zarecord.Block[zarecord.Offset + 6] < '0' || zarecord.Block[zarecord.Offset + 6] > '9' || zarecord.Block[zarecord.Offset + 7] < '0' || zarecord.Block[zarecord.Offset + 7] > '9' || zarecord.Block[zarecord.Offset + 8] < '0' || zarecord.Block[zarecord.Offset + 8] > '9')
                {
                    return ZCF_NO;
                }
                // Reads the count from offsets 6-8 and limits it to 1-16; for example '003' gives
                // 3, and '000' or '017' fails with ZCF_NO.
                int ndofsL = 0;
                for (int j = 0; j < 3; j++)
                {
                    ndofsL *= 10;
                    ndofsL += zarecord.Block[zarecord.Offset + 6 + j] - '0';
                }
                if (ndofsL < 1 || ndofsL > 16)
                {
                    return ZCF_NO;
                }
                // Every counted entry must lie inside the record: 9 + 4*n bytes, so 21 bytes for n
                // = 3.
                if (zareclen < 9 + 4 * ndofsL)
                {
                    return ZCLEN1;
                }
                // Any entry made of four zero bytes fails with ZCFOVL2; the entries are not
                // inspected in any other way here.
                for (int j = 0; j < ndofsL; j++)
                {
                    if (zarecord.Block[zarecord.Offset + 9 + j * 4] == 0
                        && zarecord.Block[zarecord.Offset + 9 + j * 4 + 1] == 0
                        && zarecord.Block[zarecord.Offset + 9 + j * 4 + 2] == 0
                        && zarecord.Block[zarecord.Offset + 9 + j * 4 + 3] == 0)
                    {
                        return ZCFOVL2;
                    }
                }
                zarefobj = new CTLIS(zarecord, zafwaref);
            }
            else
            {
                // Any other pair of type bytes returns 1, the value of ZCID.
                return 1;// ZCID
            }

            // Reached only after the I1 long form or the S1 checks pass, and both of those paths
            // have already set zarefobj.
            return 0;
        }

        /// <summary>
        /// Passes ZCFCDCB, so zapFCD receives the densities 6, 8 and 12 themselves. Otherwise the
        /// return value and the array requirements are those of _ycnvfcb.
        /// </summary>
        public static int ycnvfcb(string zapFCB, ref byte[] zapFCD, ref byte[] zapCHL)
        {
            return _ycnvfcb(zapFCB, ref zapFCD, ref zapCHL, ZCFCDCB);
        }

        /// <summary>
        /// Parses clauses LPI(...), CHn(...), SIZE(n) and FORM(xx[,PORT|,LAND]) separated by blanks
        /// or commas. The passes each scan from the start of the string: syntax, then CH, SIZE,
        /// FORM and last LPI. It returns -1 on any syntax or range error; otherwise it returns the
        /// size value in effect, after writing zapFCD and zapCHL. Both arrays must hold at least
        /// ZCTABSIZE entries, and an error after the syntax scan leaves them cleared or partly
        /// filled.
        /// </summary>
        public static int _ycnvfcb(string zapFCB, ref byte[] zapFCD, ref byte[] zapCHL, int zaflg)
        {
            // Holds the two characters of the form code given in FORM(...).
            char[] zlbnd = new char[2];
            int zcwdth;
            int zstpt;
            int zlinsz = 0, ztmpL;
            int zlptn;
            int zbufofsL;
            int zlp;
            int zlr;
            int ztmp;
            // 0 means no FORM, 1 means FORM with no suffix or with ,PORT, and 2 means FORM with
            // ,LAND; this selects the lookup table below.
            int zlrf = 0;
            int zlchri = 0;
            // During the syntax scan zlchfy counts SIZE clauses and zlszy counts FORM clauses, and
            // each may reach only 1.
            int zlchfy, zlszy;
            // Bytes written to zapFCD for each line at 6, 8 and 12 LPI, set by zaflg just below.
            byte zlcl, zlcd, zlce;
            int line_mode, nc;

            if (zaflg == ZCFCDCB)
            {
                zlcl = ZC6LPI;
                zlcd = ZC8LPI;
                zlce = ZC12LPI;
            }
            else // ZCFCDMF
            {
                // Any zaflg other than ZCFCDCB uses the codes 0, 1 and 2.
                zlcl = ZC6LPI_m;
                zlcd = ZC8LPI_m;
                zlce = ZC12LPI_m;
            }

            zlchfy = zlszy = 0;
            // Moves from 1 to 2 after the first LPI clause, so a second LPI returns -1.
            line_mode = 1; // default
            // Syntax scan: checks keywords, clause counts and opening parentheses and skips over
            // the contents; numbers are read and range-checked only in the later passes.
            for (nc = 0; zapFCB.Length > nc; )
            {
                switch (zapFCB[nc])
                {
                    case 'L':       // [FACT]LPI
                        nc++;
                        if (zapFCB.Length <= nc || zapFCB[nc] != 'P')
                        {
                            return (-1);
                        }
                        nc++;
                        if (zapFCB.Length <= nc || zapFCB[nc] != 'I')
                        {
                            return (-1);
                        }
                        if (line_mode != 1)
                        {
                            return (-1);
                        }

                        nc++;
                        if (zapFCB.Length <= nc || zapFCB[nc] != '(')
                        {
                            return (-1);
                        }
                        // Skips the LPI contents by nesting depth, so LPI((6,10),(8)) is passed
                        // over as one unit. An unclosed list stops at the end of the string
                        // without an error here.
                        zstpt = 0;
                        while (zapFCB.Length > nc)
                        {
                            if (zapFCB[nc] == '(')
                            {
                                zstpt++;
                            }
                            else if (zapFCB[nc] == ')')
                            {
                                zstpt--;
                            }
                            nc++;
                            if (zstpt == 0)
                            {
                                break;
                            }
                        }
                        line_mode++;
                        break;

                    case 'C':       // [FACT]CHXX
                        nc++;
                        if (zapFCB.Length <= nc || zapFCB[nc] != 'H')
                        {
                            return (-1);
                        }
                        // Skips up to the first ')', including any channel number and line list,
                        // and then steps over that ')' if present.
                        while (zapFCB.Length > nc)
                        {
                            if (zapFCB[nc] == ')')
                            {
                                break;
                            }
                            nc++;
                        }
                        if (zapFCB.Length > nc)
                        {
                            nc++;
                        }
                        break;

                    case 'S':       // [FACT]SIZE
                        // The four letters are checked before advancing, so a string ending early
                        // returns -1 instead of reading past its end.
                        if (zapFCB.Length <= nc + 3 || zapFCB[nc + 1] != 'I' || zapFCB[nc + 2] != 'Z' || zapFCB[nc + 3] != 'E')
                        {
                            return (-1);
                        }
                        nc += 4;
                        // A second SIZE clause fails.
                        if (zlchfy != 0)
                        {
                            return (-1);
                        }
                        if (zapFCB.Length <= nc || zapFCB[nc] != '(')
                        {
                            return (-1);
                        }
                        while (zapFCB.Length > nc)
                        {
                            if (zapFCB[nc] == ')')
                            {
                                break;
                            }
                            nc++;
                        }
                        if (zapFCB.Length > nc)
                        {
                            nc++;
                        }
                        zlchfy++;
                        break;

                    case 'F':       // [FACT]FORM
                        if (zapFCB.Length <= nc + 3 || zapFCB[nc + 1] != 'O' || zapFCB[nc + 2] != 'R' || zapFCB[nc + 3] != 'M')
                        {
                            return (-1);
                        }
                        nc += 4;
                        // A second FORM clause fails.
                        if (zlszy != 0)
                        {
                            return (-1);
                        }
                        if (zapFCB.Length <= nc || zapFCB[nc] != '(')
                        {
                            return (-1);
                        }
                        while (zapFCB.Length > nc)
                        {
                            if (zapFCB[nc] == ')')
                            {
                                break;
                            }
                            nc++;
                        }
                        if (zapFCB.Length > nc)
                        {
                            nc++;
                        }
                        zlszy++;
                        break;

                    // Blanks and commas between clauses are skipped, and any other character at
                    // clause level fails.
                    case ' ':
                    case ',':
                        nc++;
                        break;

                    default:
                        return (-1);
                }
            }
            // The tables are cleared only after the syntax scan succeeds, so a syntax error leaves
            // the caller's arrays untouched.
            ztmpL = ZCTABSIZE - 1;
            for (; ztmpL >= 0; --ztmpL)
            {
                zapFCD[ztmpL] = 0x00;
                zapCHL[ztmpL] = 0x00;
            }
            // CH pass: for CHn(a,b,...) it writes channel n (1-12) into zapCHL at each listed line
            // a, b, ... (0-199). A line listed twice keeps the later channel. Example:
            // CH1(4),CH12(60) sets zapCHL[4] = 1 and zapCHL[60] = 12.
            for (nc = 0; zapFCB.Length > nc; )
            {
                if (zapFCB[nc] == 'C' && zapFCB[nc + 1] == 'H')
                {
                    nc += 2;
                    zlr = yctoi(zapFCB, ref nc);
                    if (zlr == -1 || zlr == 0 || zlr > 12)
                    {
                        return (-1);
                    }
                    // The channel number must be followed directly by '('.
                    if (zapFCB[nc++] == '(')
                    {
                        zbufofsL = 0;
                        ztmp = 1;
                        while (zapFCB.Length > nc)
                        {
                            zbufofsL = yctoi(zapFCB, ref nc);
                            if (zbufofsL == -1 || zbufofsL > 199)
                            {
                                return (-1);
                            }

                            // The line number doubles as the index, which is why it is limited to
                            // 199 just above.
                            zapCHL[zbufofsL] = (byte)zlr;

                            if (zapFCB[nc] == ')')
                            {
                                ztmp = 0;
                                break;
                            }
                            else if (zapFCB[nc] == ',')
                            {
                                nc++;
                            }
                            else
                            {
                                return (-1);
                            }
                        }
                        // ztmp stays 1 when the string ends before the closing ')'.
                        if (ztmp != 0)
                        {
                            return (-1);
                        }
                        // zbufofsL holds the last line number parsed, so a list ending in 0, such
                        // as CH2(0), fails.
                        if (zbufofsL == 0)
                        {
                            return (-1);
                        }

                        // Steps over the closing ')'.
                        nc++;
                    }
                    else
                    {
                        return (-1);
                    }
                }
                else
                {
                    ++nc;
                }
            }
            // Counts lines set to channel 1, starting from index 1.
            ztmpL = 1;
            for (; ZCTABSIZE > ztmpL; ++ztmpL)
            {
                if (zapCHL[ztmpL] == 1)
                {
                    zlchri++;
                }
            }
            if (zlchri == 0)
            {
                if (zapCHL[4] != 0)
                {
                    return (-1);
                }
                zapCHL[4] = 1; /*CH1*/
            }

            // SIZE pass: reads the first SIZE(n), requiring 35 <= n <= 159 and a closing ')'. For
            // example SIZE(66) sets zlinsz to 66, while SIZE(30) and SIZE(200) fail.
            for (nc = 0; zapFCB.Length > nc; nc++)
            {
                if (zapFCB[nc] == 'S' && zapFCB[nc + 1] == 'I'
                    && zapFCB[nc + 2] == 'Z' && zapFCB[nc + 3] == 'E'
                    && zapFCB[nc + 4] == '(')
                {
                    nc += 5;

                    zlinsz = yctoi(zapFCB, ref nc);
                    if ((zlinsz == -1) || (zlinsz < 35) || (zlinsz > 159))
                    {
                        return (-1);
                    }
                    if (zapFCB[nc] == ')')
                    {
                        break;
                    }
                    return (-1);
                }
            }
            // FORM pass: FORM is refused when SIZE set a value. Two code characters follow, then
            // ')' or ',PORT)' sets zlrf to 1 and ',LAND)' sets it to 2.
            for (nc = 0; zapFCB.Length > nc; nc++)
            {
                if (zapFCB[nc] == 'F' && zapFCB[nc + 1] == 'O'
                    && zapFCB[nc + 2] == 'R' && zapFCB[nc + 3] == 'M'
                    && zapFCB[nc + 4] == '(')
                {
                    nc += 5;
                    if (zlinsz != 0)
                    {
                        return (-1);
                    }
                    zlbnd[0] = zapFCB[nc++];
                    zlbnd[1] = zapFCB[nc++];
                    if (zapFCB[nc] == ')')
                    {
                        zlrf = 1;
                        break;
                    }
                    else if (zapFCB[nc] == ',')
                    {
                        nc++;
                        if (zapFCB[nc + 0] == 'P' &&
                            zapFCB[nc + 1] == 'O' &&
                            zapFCB[nc + 2] == 'R' &&
                            zapFCB[nc + 3] == 'T' &&
                            zapFCB[nc + 4] == ')')
                        {
                            zlrf = 1;
                        }
                        else if (zapFCB[nc + 0] == 'L' &&
                                 zapFCB[nc + 1] == 'A' &&
                                 zapFCB[nc + 2] == 'N' &&
                                 zapFCB[nc + 3] == 'D' &&
                                 zapFCB[nc + 4] == ')')
                        {
                            zlrf = 2;
                        }
                        else
                        {
                            return (-1);
                        }
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }
            // Neither SIZE nor FORM gives a default of 110. With SIZE alone zlrf stays 0 and the
            // parsed value is kept.
            if (zlinsz == 0 && zlrf == 0)
            {
                zlinsz = 110;
            }
            else if (zlrf == 1)
            {
                // The size comes from the form code and orientation. For example FORM(A4) or
                // FORM(A4,PORT) gives 110 and FORM(A4,LAND) gives 77. Codes not listed, such as A6
                // or C5, leave zlinsz at 0.
                if (zlbnd[0] == 'A')
                {
                    switch (zlbnd[1])
                    {
                        case '3':
                            zlinsz = 159;
                            break;
                        case '4':
                            zlinsz = 110;
                            break;
                        case '5':
                            zlinsz = 77;
                            break;
                        default:
                            break;
                    }
                }
                else if (zlbnd[0] == 'B')
                {
                    switch (zlbnd[1])
                    {
                        case '4':
                            zlinsz = 136;
                            break;
                        case '5':
                            zlinsz = 95;
                            break;
                        default:
                            break;
                    }
                }
                else if (zlbnd[0] == 'L' && zlbnd[1] == 'T')
                {
                    zlinsz = 105;
                }
            }
            else if (zlrf == 2)
            {
                if (zlbnd[0] == 'A')
                {
                    switch (zlbnd[1])
                    {
                        case '3':
                            zlinsz = 110;
                            break;
                        case '4':
                            zlinsz = 77;
                            break;
                        case '5':
                            zlinsz = 54;
                            break;
                        default:
                            break;
                    }
                }
                else if (zlbnd[0] == 'B')
                {
                    switch (zlbnd[1])
                    {
                        case '4':
                            zlinsz = 95;
                            break;
                        case '5':
                            zlinsz = 67;
                            break;
                        default:
                            break;
                    }
                }
                else if (zlbnd[0] == 'L' && zlbnd[1] == 'T')
                {
                    zlinsz = 79;
                }
            }
            // Only an unlisted form code can leave the size at 0 here.
            if (zlinsz == 0)
            {
                return (-1);
            }
            // (n<<4) + (n<<3) is 24n, so 110 gives 2640. Each table entry then uses 40 of this
            // budget at 6 LPI, 30 at 8 LPI or 20 at 12 LPI.
            zcwdth = (zlinsz << 4) + (zlinsz << 3);

            // FCB
            ztmp = 1;
            // LPI pass: ztmp ends at 0 only if "LPI(" occurs somewhere in the string.
            for (nc = 0; zapFCB.Length > nc; nc++)
            {
                if (zapFCB[nc] == 'L' && zapFCB[nc + 1] == 'P'
                    && zapFCB[nc + 2] == 'I'
                    && zapFCB[nc + 3] == '(')
                {
                    ztmp = 0;
                    break;
                }
                else
                {
                    ztmp = 1;
                }
            }
            // When LPI was found, this moves nc past "LPI(" to the first group.
            nc += 4;
            if (ztmp != 0)
            {
                ztmpL = 1;
                while ((zcwdth -= 40) >= 0)
                {
                    zapFCD[ztmpL] = zlcl;
                    ++ztmpL;
                }
                zapFCD[0] = (byte)(ztmpL - 1);
                zapCHL[0] = zapFCD[0];
                return (zlinsz);
            }
            // Entries start at index 1 because index 0 receives the count, and ztmpL is always the
            // next free slot.
            ztmpL = 1;
            for (; zapFCB.Length > nc; )
            {
                // Each group is (p) or (p,n), where p must be 6, 8 or 12.
                if (zapFCB[nc] == '(')
                {
                    ++nc;
                    zlp = yctoi(zapFCB, ref nc);
                    if (zlp != -1)
                    {
                        switch (zlp)
                        {
                            case (ZC6LPI):
                            case (ZC8LPI):
                            case (ZC12LPI):
                                break;
                            default:
                                return (-1);
                        }
                    }
                    else
                    {
                        return (-1);
                    }
                    // (p,n) writes n entries at density p and fails if the budget runs out first.
                    // Example with SIZE(66) and a budget of 1584: (6,10) writes 10 entries and
                    // leaves 1184.
                    if (zapFCB[nc] == ',' && zapFCB[nc + 1] != ')')
                    {
                        ++nc;
                        zlptn = yctoi(zapFCB, ref nc);
                        if (zlptn == -1)
                        {
                            return (-1);
                        }
                        if (zapFCB[nc] != ')')
                        {
                            return (-1);
                        }
                        if (zlp == ZC6LPI)
                        {
                            // The count is tested before the subtraction, so after the last
                            // requested entry the budget is not reduced again.
                            while (zlptn != 0 && (zcwdth -= 40) >= 0)
                            {
                                zapFCD[ztmpL] = zlcl;
                                ++ztmpL;
                                --zlptn;
                            }
                            if (zlptn != 0)
                            {
                                return (-1);
                            }
                            ++nc;
                        }
                        else if (zlp == ZC8LPI)
                        {
                            while (zlptn != 0 && (zcwdth -= 30) >= 0)
                            {
                                zapFCD[ztmpL] = zlcd;
                                ++ztmpL;
                                --zlptn;
                            }
                            if (zlptn != 0)
                            {
                                return (-1);
                            }
                            ++nc;
                        }
                        else
                        {
                            while (zlptn != 0 && (zcwdth -= 20) >= 0)
                            {
                                zapFCD[ztmpL] = zlce;
                                ++ztmpL;
                                --zlptn;
                            }
                            if (zlptn != 0)
                            {
                                return (-1);
                            }
                            ++nc;
                        }
                        // Restarts without advancing past the character that follows the group,
                        // which must be ',' before another group or the ')' that closes LPI.
                        continue;
                    }
                    else
                    {
                        // (p) or (p,) that is directly followed by the ')' closing LPI fills the
                        // rest at density p and ends the parse. Continuing the example, (8)) adds
                        // 1184/30 = 39 entries, so index 0 holds 49. A (p) group that is not last
                        // fails.
                        if ((zapFCB[nc] == ',' && zapFCB[nc + 1] == ')' && zapFCB[nc + 2] == ')') ||
                            (zapFCB[nc] == ')' && zapFCB[nc + 1] == ')'))
                        {
                            if (zlp == ZC6LPI)
                            {
                                while ((zcwdth -= 40) >= 0)
                                {
                                    zapFCD[ztmpL] = zlcl;
                                    ++ztmpL;
                                }
                            }
                            else if (zlp == ZC8LPI)
                            {
                                while ((zcwdth -= 30) >= 0)
                                {
                                    zapFCD[ztmpL] = zlcd;
                                    ++ztmpL;
                                }
                            }
                            else
                            {
                                while ((zcwdth -= 20) >= 0)
                                {
                                    zapFCD[ztmpL] = zlce;
                                    ++ztmpL;
                                }
                            }
                            // Stores the entry count, at most 190 (SIZE 159 at 12 LPI), so it fits
                            // in a byte.
                            zapFCD[0] = (byte)(ztmpL - 1);
                            zapCHL[0] = zapFCD[0];
                            return (zlinsz);
                        }
                        return (-1);
                    }
                }
                else if (zapFCB[nc] == ',')
                {
                    ++nc;
                }
                else
                {
                    // A bare ')' that closes LPI after counted groups only fills the remainder at
                    // 6 LPI.
                    if (zapFCB[nc] == ')')
                    {
                        while ((zcwdth -= 40) >= 0)
                        {
                            zapFCD[ztmpL] = zlcl;
                            ++ztmpL;
                        }
                        zapFCD[0] = (byte)(ztmpL - 1);
                        zapCHL[0] = zapFCD[0];
                        return (zlinsz);
                    }
                    return (-1);
                }
            }
            // The string ended before the LPI list was closed.
            return (-1);
        }

        /// <summary>
        /// Reads one to three decimal digits at zaofs and moves zaofs past them. It returns -1 when
        /// the first character is not a digit, or when the string ends right after one or two
        /// digits; three digits return even at the end of the string. Examples: "12)" gives 12 and
        /// moves zaofs by 2, "7" at the end gives -1, and "1234" gives 123 and leaves the 4 unread.
        /// </summary>
        private static int yctoi(string zappch, ref int zaofs)
        {
            int zac = 0;

            if ((zappch.Length > zaofs) && (zappch[zaofs] >= '0') && (zappch[zaofs] <= '9'))
            {
                zac = zappch[zaofs] - '0';
                zaofs = zaofs + (1);
            }
            else
            {
                return (-1);
            }
            if ((zappch.Length > zaofs) && (zappch[zaofs] >= '0') && (zappch[zaofs] <= '9'))
            {
                // (zac<<3) + (zac<<1) is 10*zac, so "4" then "5" gives 45.
                zac = (zac << 3) + (zac << 1) + (zappch[zaofs] - '0');
                zaofs = zaofs + (1);
            }
            else
            {
                if (zappch.Length > zaofs)
                {
                    return (zac);
                }
                // Returns -1 although zaofs has already moved past the digit just read.
                return (-1);
            }
            if ((zappch.Length > zaofs) && (zappch[zaofs] >= '0') && (zappch[zaofs] <= '9'))
            {
                zac = (zac << 3) + (zac << 1) + (zappch[zaofs] - '0');
                zaofs = zaofs + (1);
                return (zac);
            }
            // Three digits have been read; as with one or two digits, it returns the value when
            // another character follows.
            if (zappch.Length > zaofs)
            {
                return (zac);
            }
            return (-1);
        }
    }
}
