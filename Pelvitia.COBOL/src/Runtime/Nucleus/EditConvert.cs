/*
 * Converts display fields under binary mask tables. JMP2DEDT walks a de-edit mask of (character
 * type, occurrence) entries over an edited source and moves its data characters into a receiving
 * field. Along the way it works out the sign from '+', '-', CR or DB positions, then turns
 * everything before the first digit into '0' and merges a sign code into the last byte's high
 * nibble. The JMP2EDIT overloads walk an edit mask of counted entries: floating entries take units
 * from the source, and the other entries fill the receiving field with blanks, '/' or '0'. Masks
 * are parsed on every call, and the only shared state is the read-only ASCII constant table.
 */
namespace Pelvitia.COBOL.Runtime.Nucleus
{
    using System;
    using Pelvitia.COBOL.Runtime.ProgramControl;

    public sealed class EditConvert
    {
        /// <summary>
        /// Parsed de-edit mask: a 16-bit entry count in the machine's byte order, the flag byte
        /// zsfins that picks JMP2DEDT's sign handling, one padding byte, then a two-byte (type,
        /// occurrence) pair per entry. A zero count gives an empty entry array.
        /// </summary>
        private struct zsedmktb
        {
            public short zsentn;
            public byte zsfins;
            public byte zsdummy2;
            public zsedmken[] zsentry;

            public zsedmktb(byte[] zablk, int zaofs)
            {
                int zvofs = zaofs;

                zsentn = BitConverter.ToInt16(zablk, zaofs);
                zvofs += 2;
                zsfins = zablk[zvofs++];
                zsdummy2 = zablk[zvofs++];

                zsentry = new zsedmken[zsentn];

                for (short i = 0; i < zsentn; i++)
                {
                    zsentry[i].zschrtp = zablk[zvofs++];
                    zsentry[i].zsoccrn = zablk[zvofs++];
                }
            }
        }

        // Constant value for handling editing
        private struct zsconst
        {
            public byte[] zsnum;      // '0' - '9'
            public byte zszero;       // '0'
            public byte zspsgn;       // sign is '+'             
            public byte zsmsgn;       // sign is '-'             
            public byte zsmins;       // sign is '-'             
            public byte[] zscr;       // 'CR'                      
            public byte[] zsdb;       // 'DB'

            /// <summary>
            /// Reads an 18-byte layout: ten digit characters, the zero character, the plus and
            /// minus sign codes, the minus character, then two bytes each for CR and DB.
            /// </summary>
            public zsconst(byte[] zablk)
            {
                zsnum = new byte[10];
                zsnum[0] = zablk[0];
                zsnum[1] = zablk[1];
                zsnum[2] = zablk[2];
                zsnum[3] = zablk[3];
                zsnum[4] = zablk[4];
                zsnum[5] = zablk[5];
                zsnum[6] = zablk[6];
                zsnum[7] = zablk[7];
                zsnum[8] = zablk[8];
                zsnum[9] = zablk[9];

                zszero = zablk[10];
                zspsgn = zablk[11];
                zsmsgn = zablk[12];
                zsmins = zablk[13];

                zscr = new byte[2];
                zscr[0] = zablk[14];
                zscr[1] = zablk[15];

                zsdb = new byte[2];
                zsdb[0] = zablk[16];
                zsdb[1] = zablk[17];
            }
        }

        // Value for edit mask information definition
        private struct zsedtmsk
        {
            public int zsetentn;          // level count
            public zspicent[] zsetentr;   // level table

            /// <summary>
            /// Layout: a 32-bit entry count in the machine's byte order, followed by five bytes per
            /// entry, a flag byte and four count bytes.
            /// </summary>
            public zsedtmsk(byte[] zablk, int zaofs)
            {
                int z_wkofs = zaofs;

                zsetentn = BitConverter.ToInt32(zablk, zaofs);
                z_wkofs += 4;
                zsetentr = new zspicent[zsetentn];

                for (int i = 0; i < zsetentn; i++)
                {
                    zsetentr[i].zseditty = zablk[z_wkofs++];
                    zsetentr[i].zseedtoc = new byte[4];

                    zsetentr[i].zseedtoc[0] = zablk[z_wkofs++];
                    zsetentr[i].zseedtoc[1] = zablk[z_wkofs++];
                    zsetentr[i].zseedtoc[2] = zablk[z_wkofs++];
                    zsetentr[i].zseedtoc[3] = zablk[z_wkofs++];
                }
            }
        }

        // Table Entry
        private struct zsedmken
        {
            public byte zschrtp;          // Character type
            public byte zsoccrn;          // Occurrences
        }

        // Entry of Edit mask table
        private struct zspicent
        {
            public byte zseditty;         // Edit flag table 
            /// <summary>
            /// Kept as raw bytes; JMP2EDIT turns them into the unit count with
            /// BitConverter.ToInt32.
            /// </summary>
            public byte[] zseedtoc;       // Edit count table 
        }

        // Definition of Character type code
        private const byte ZCFIFSTI = 0x80;       // Signed  
        /// <summary>
        /// Also set in JMP2DEDT's working byte tCRDB once the sign position has been consumed, and
        /// never cleared after that.
        /// </summary>
        private const byte ZCSIGNFG = 0x40;       // Received a Sign mark
        private const byte ZCCHDPNT = 0;          // .               
        private const byte ZCCHPROD = 1;          // *               
        private const byte ZCCHINS = 2;           // ,               
        private const byte ZCCHEDIT = 3;          // X               
        private const byte ZCCHYEN = 4;           // Y                
        private const byte ZCCHPLUS = 5;          // +               
        private const byte ZCCHMINS = 6;          // -               
        private const byte ZCCHCR = 7;            // CR              
        private const byte ZCCHDB = 8;            // DB              

        // Edit master attribute
        private const byte ZCFIGCON = 0x80;       // Signed figurative constant  

        // Edit picture type
        private const byte ZCEDTTYP = 0x80;       // External floating point type  
        /// <summary>
        /// Both bits are tested on each edit-mask entry's zseditty. With 0x10 set, each unit is two
        /// bytes wide.
        /// </summary>
        private const byte ZCJPNTYP = 0x10;       // Edit picture (DBCS) type 

        // Edit type(edit W-s/W-e)
        private const byte ZCEDTBLK = 0;          // W-s→W-e BLANK WHEN ZEROを指定たるとき  
        /// <summary>
        /// JMP2EDIT compares these codes with the low nibble of zseditty; any other value leaves
        /// the receiving bytes untouched.
        /// </summary>
        private const byte ZCEDTSLU = 1;          // Change / to 'S'  
        private const byte ZCEDTZER = 2;          // Change 'Z' to '0'  

        // Constant value for handling Editing picture target item side

        private static readonly zsconst ZCASCST = new zsconst(new byte[] {
            0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, // '0' - '7'
            0x38, 0x39, 0x30,                               // '8', '9', '0'
            0x40, 0x50, 0x2D, 0x43, 0x52, 0x44, 0x42        // '@','P','-','C','R','D','B'
        });

        private EditConvert()
        {
        }

        /// <summary>
        /// Uses two cursors, zvsdofs in the source and zvrvofs in the receiving field, while
        /// walking the mask. It then post-processes the first zvrvlen receiving bytes and returns
        /// 0.
        /// </summary>
        public static int JMP2DEDT(ILI zaili, COBOLData zasddat, int zvsdlen, COBOLData zarvdat, int zvrvlen, COBOLData zamskdat)
        {
            byte[] SDBLK = zasddat.Block;
            int SDOFS = zasddat.Offset;
            byte[] RVBLK = zarvdat.Block;
            int RVOFS = zarvdat.Offset;

            zsedmktb MASK = new zsedmktb(zamskdat.Block, zamskdat.Offset);

            zsconst editConst = ZCASCST;

            short tMASK;        // variable for mask table counter

            int zvsdofs;        // variable for working storage offset
            int zvrvofs;        // variable for edit area offset
            int i;              // variable for loop counter
            int j;              // variable for loop counter

            byte tDBSIGN;       // variable for recognize of edit picture symbol
            byte tCRDB;         // variable for record edit attribute            

            byte tSIGN;         // variable for save sign

            zsedmken[] entryTable;
            int entryOfs;

            zvsdofs = 0;
            zvrvofs = 0;
            tCRDB = 0;
            tCRDB = (byte)((tCRDB & ~ZCSIGNFG));
            tCRDB = (byte)((tCRDB & ~ZCFIGCON));
            // The sign starts as the plus code and can only switch to the minus code.
            tSIGN = editConst.zspsgn;
            tMASK = 0;
            entryTable = MASK.zsentry;
            entryOfs = 0;

            // Bit 0x80 of zsfins selects this branch, bit 0x40 or 0x20 the second, and anything
            // else the third; the bits are checked in that order.
            if ((MASK.zsfins & ZCFIFSTI) == ZCFIFSTI)
            {
                // When sign is in first symbol position
                for (/*nop*/; tMASK < MASK.zsentn; tMASK++)
                {
                    // '.' entries consume no source bytes and produce no receiving bytes in this
                    // branch.
                    if (entryTable[entryOfs].zschrtp != ZCCHDPNT)
                    {
                        // j is the last source index covered by this entry, and the source cursor
                        // jumps to j + 1 after any non-'.' entry.
                        j = zvsdofs + entryTable[entryOfs].zsoccrn - 1;

                        // The first Y entry holds the sign in its first character. One source byte
                        // is skipped and only zsoccrn - 1 bytes are moved, and ZCSIGNFG keeps
                        // later Y entries from skipping. Example: a Y entry of 4 at source offset
                        // 0 skips byte 0, moves bytes 1-3 and leaves the source cursor at 4.
                        if (entryTable[entryOfs].zschrtp == ZCCHYEN && (tCRDB & ZCSIGNFG) == 0)
                        {
                            zvsdofs++;
                            if (entryTable[entryOfs].zsoccrn > 1)
                            {
                                int z_wkofs = zvrvofs + entryTable[entryOfs].zsoccrn - 2;

                                ByteBlock.Copy(RVBLK, RVOFS + zvrvofs, SDBLK, SDOFS + zvsdofs, entryTable[entryOfs].zsoccrn - 1);
                                zvrvofs = z_wkofs + 1;
                            }
                            tCRDB |= ZCSIGNFG;
                        }
                        else if (entryTable[entryOfs].zschrtp == ZCCHEDIT || entryTable[entryOfs].zschrtp == ZCCHYEN)
                        {
                            // X entries and later Y entries move all zsoccrn bytes, and the
                            // receiving cursor advances by the same count.
                            int z_wkofs = zvrvofs + entryTable[entryOfs].zsoccrn - 1;

                            ByteBlock.Copy(RVBLK, RVOFS + zvrvofs, SDBLK, SDOFS + zvsdofs, entryTable[entryOfs].zsoccrn);
                            zvrvofs = z_wkofs + 1;
                        }
                        else if ((entryTable[entryOfs].zschrtp == ZCCHPLUS || entryTable[entryOfs].zschrtp == ZCCHMINS)
                            && SDBLK[SDOFS + zvsdofs] == editConst.zsmins)
                        {
                            // A '+' or '-' entry sets the minus code only when its first source
                            // byte is the '-' character. Its bytes are never moved.
                            tSIGN = editConst.zsmsgn;
                        }
                        else if (entryTable[entryOfs].zschrtp == ZCCHCR || entryTable[entryOfs].zschrtp == ZCCHDB)
                        {
                            // CR and DB take one source byte more than zsoccrn, so j is extended.
                            // Either "CR" or "DB" found at the entry's start makes the result
                            // negative.
                            j++;
                            if (ByteBlock.Compare(SDBLK, SDOFS + zvsdofs, editConst.zscr, 0, editConst.zscr.Length) == 0
                                || ByteBlock.Compare(SDBLK, SDOFS + zvsdofs, editConst.zsdb, 0, editConst.zsdb.Length) == 0)
                            {
                                tSIGN = editConst.zsmsgn;
                            }
                        }

                        zvsdofs = j + 1;
                    }

                    entryOfs++;
                }
            }
            else if ((MASK.zsfins & ZCSIGNFG) == ZCSIGNFG || (MASK.zsfins & 0x20) == 0x20)
            {
                // case: sign is last symbol position
                for (/*nop*/; tMASK < MASK.zsentn; tMASK++)
                {
                    // Unlike the other branches, j is computed for '.' entries too, but they reach
                    // the final else and leave the source cursor where it is.
                    j = zvsdofs + entryTable[entryOfs].zsoccrn - 1;
                    if (entryTable[entryOfs].zschrtp == ZCCHPLUS || entryTable[entryOfs].zschrtp == ZCCHMINS)
                    {
                        // Each byte of a '+'/'-' entry is checked for the minus character. The
                        // first such byte across all entries is taken as the sign and dropped, and
                        // later ones are moved to the receiving field. Example: "--" under a '-'
                        // entry of 2 drops byte 0, moves byte 1 and sets the minus code.
                        for (; zvsdofs <= j; zvsdofs++)
                        {
                            if (SDBLK[SDOFS + zvsdofs] == editConst.zsmins)
                            {
                                tSIGN = editConst.zsmsgn;
                            }

                            if ((tCRDB & ZCSIGNFG) == 0)
                            {
                                tCRDB |= ZCSIGNFG;
                            }
                            else
                            {
                                RVBLK[RVOFS + zvrvofs] = SDBLK[SDOFS + zvsdofs];
                                zvrvofs++;
                            }
                        }

                        // This bit now records that a sign or X entry has appeared, which decides
                        // how a following ',' entry is handled.
                        tCRDB |= ZCFIGCON;
                    }
                    else if (entryTable[entryOfs].zschrtp == ZCCHEDIT)
                    {
                        int z_wkofs = zvrvofs + entryTable[entryOfs].zsoccrn - 1;

                        ByteBlock.Copy(RVBLK, RVOFS + zvrvofs, SDBLK, SDOFS + zvsdofs, entryTable[entryOfs].zsoccrn);
                        zvrvofs = z_wkofs + 1;
                        zvsdofs = j + 1;
                        tCRDB |= ZCFIGCON;
                    }
                    else if (entryTable[entryOfs].zschrtp == ZCCHINS)
                    {
                        // After such an entry, ',' positions are also checked for '-' as the
                        // cursor passes them; before one, they are only skipped.
                        if ((tCRDB & ZCFIGCON) != 0)
                        {
                            // When other edit mask character has been appeared.
                            for (/*nop*/; zvsdofs <= j; zvsdofs++)
                            {
                                if (SDBLK[SDOFS + zvsdofs] == editConst.zsmins)
                                {
                                    tSIGN = editConst.zsmsgn;
                                }
                            }
                        }
                        else
                        {
                            // When other edit mask character has not appeared.
                            tCRDB = (byte)(tCRDB & ~ZCFIGCON);
                            if (entryTable[entryOfs].zschrtp != ZCCHDPNT)
                            {
                                zvsdofs = j + 1;
                            }
                        }
                    }
                    else
                    {
                        // When character type is not the symbol nor information based on the sign
                        tCRDB = (byte)(tCRDB & ~ZCFIGCON);
                        if (entryTable[entryOfs].zschrtp != ZCCHDPNT)
                        {
                            zvsdofs = j + 1;
                        }
                    }

                    entryOfs++;
                }
            }
            else
            {
                // When sign is not selected, sign is first symbol position.
                for (/*nop*/; tMASK < MASK.zsentn; tMASK++)
                {
                    // Same as the first branch but without the Y handling, so a Y entry only
                    // advances the source cursor.
                    if (entryTable[entryOfs].zschrtp != ZCCHDPNT)
                    {
                        j = zvsdofs + entryTable[entryOfs].zsoccrn - 1;
                        if (entryTable[entryOfs].zschrtp == ZCCHEDIT)
                        {
                            int z_wkofs = zvrvofs + entryTable[entryOfs].zsoccrn - 1;

                            ByteBlock.Copy(RVBLK, RVOFS + zvrvofs, SDBLK, SDOFS + zvsdofs, entryTable[entryOfs].zsoccrn);
                            zvrvofs = z_wkofs + 1;
                        }
                        else if ((entryTable[entryOfs].zschrtp == ZCCHPLUS || entryTable[entryOfs].zschrtp == ZCCHMINS)
                            && SDBLK[SDOFS + zvsdofs] == editConst.zsmins)
                        {
                            tSIGN = editConst.zsmsgn;
                        }
                        else if (entryTable[entryOfs].zschrtp == ZCCHCR || entryTable[entryOfs].zschrtp == ZCCHDB)
                        {
                            j++;
                            if (ByteBlock.Compare(SDBLK, SDOFS + zvsdofs, editConst.zscr, 0, editConst.zscr.Length) == 0
                                || ByteBlock.Compare(SDBLK, SDOFS + zvsdofs, editConst.zsdb, 0, editConst.zsdb.Length) == 0)
                            {
                                tSIGN = editConst.zsmsgn;
                            }
                        }

                        zvsdofs = j + 1;
                    }

                    entryOfs++;
                }
            }

            // Process for FLOATING STRING
            for (i = 0; i < zvrvlen; i++)
            {
                // Looks for the first receiving byte equal to one of the ten digit characters; i
                // ends as its index, or zvrvlen if there is none.
                for (tMASK = 0; tMASK < 10; tMASK++)
                {
                    if (RVBLK[RVOFS + i] == editConst.zsnum[tMASK])
                    {
                        goto L0010;
                    }
                }
            }

L0010:
            i--;
            // i is now the last index before the first digit. Example: "  12" gives i = 1. A digit
            // at index 0 gives -1 and nothing changes, and a field with no digit gives zvrvlen -
            // 1, so the whole field becomes zeros.
            if (i >= 0)
            {
                RVBLK[RVOFS] = editConst.zszero;
            }

            // When it is necessary to shift
            if (i > 0)
            {
                // The copy runs left to right over overlapping bytes, so the zero written at index
                // 0 spreads forward: "  12" becomes "0012".
                for (j = 0; j <= i - 1; j++)
                {
                    RVBLK[RVOFS + 1 + j] = RVBLK[RVOFS + j];
                }
            }

            // Keeps the last byte's low nibble and ORs in the sign code's high nibble. With ASCII
            // '2' (0x32) the byte becomes 0x42 for plus (0x40) or 0x52 for minus (0x50).
            RVBLK[RVOFS + zvrvlen - 1] = (byte)(RVBLK[RVOFS + zvrvlen - 1] & 0x0F);
            RVBLK[RVOFS + zvrvlen - 1] = (byte)(RVBLK[RVOFS + zvrvlen - 1] | (byte)(tSIGN & 0xF0));
            return 0;
        }

        /// <summary>
        /// Fills the receiving field entry by entry from the edit mask, with BLANKN as the two-byte
        /// blank and LIAENCODING_X encoding the single-byte blank. Nothing happens when zvrvlen is
        /// 0, and the method returns 0 in every case.
        /// </summary>
        public static int JMP2EDIT(byte[] BLANKN, System.Text.Encoding LIAENCODING_X, COBOLData zasddat, int zvsdlen, COBOLData zarvdat, int zvrvlen, COBOLData zamskdat, uint zaflag)
        {
            byte[] SDBLK = zasddat.Block;
            int SDOFS = zasddat.Offset;
            byte[] RVBLK = zarvdat.Block;
            int RVOFS = zarvdat.Offset;

            zsedtmsk MASK = new zsedtmsk(zamskdat.Block, zamskdat.Offset);
            byte[] bytarr = BitConverter.GetBytes(zaflag);

            int ETC;                // variable for edit count table counter
            int zvojmp;             // variable for flag count
            int zvojbrs;            // temporay variable for working storage length

            int zvsdofs;            // variable for working storage count
            int I;                  // dummy variable for ETC count
            int zvrvofs;            // variable for bece count
            zspicent[] entriesR;    // entry stack

            byte[] work = new byte[2];

            if (zvrvlen != 0)
            {
                // The buffer allocated above is replaced by BLANKN itself, which supplies the
                // double-byte blank below.
                work = BLANKN;
                zvojmp = 0;
                zvojbrs = 0;
                zvsdofs = 0;
                ETC = 0;
                entriesR = MASK.zsetentr;
                int entryOfs = 0;
                for (/*nop*/; ETC < MASK.zsetentn; ETC++, entryOfs++)
                {
                    // Unit count of this entry. zvojmp becomes the receiving offset where the
                    // entry ends, counting double-byte units twice, and zvojbrs, carried over from
                    // the previous entry, is where it starts. Example: counts 3 (single-byte) then
                    // 2 (double-byte) give end offsets 3 and 7.
                    I = BitConverter.ToInt32(entriesR[entryOfs].zseedtoc, 0);
                    int l;
                    if ((entriesR[entryOfs].zseditty & ZCJPNTYP) != 0)
                    {
                        l = 2;
                        zvojmp += I * 2;
                    }
                    else
                    {
                        l = 1;
                        zvojmp += I;
                    }

                    /*
                     * Check of edit picture
                    */
                    if ((entriesR[entryOfs].zseditty & ZCEDTTYP) != 0)
                    {
                        //FLOAT
                        if ((bytarr[0] & 0x80) != 0)
                        {
                            // FLOAT WITHOUT ADJUST
                            for (/*nop*/; zvojbrs < zvojmp; zvojbrs += l)
                            {
                                // Bit 0x80 of the flag's first byte set: source units are copied
                                // in turn, and the source cursor wraps to 0 on reaching zvsdlen,
                                // so a short source repeats. Example: source "12" over 5
                                // single-byte units gives "12121".
                                ByteBlock.Copy(RVBLK, RVOFS + zvojbrs, SDBLK, SDOFS + zvsdofs, l);
                                zvsdofs += l;
                                if (zvsdofs >= zvsdlen)
                                {
                                    zvsdofs = 0;
                                }
                            }
                        }
                        else
                        {
                            // FLOAT WITH ADJUST
                            for (/*nop*/; zvojbrs < zvojmp; zvojbrs += l)
                            {
                                // Otherwise, source units are copied until zvsdlen is reached, and
                                // the rest of the entry is padded with blanks, l bytes per unit.
                                if (zvsdofs < zvsdlen)
                                {
                                    ByteBlock.Copy(RVBLK, RVOFS + zvojbrs, SDBLK, SDOFS + zvsdofs, l);
                                    zvsdofs += l;
                                }
                                else if ((entriesR[entryOfs].zseditty & ZCJPNTYP) != 0)
                                {
                                    ByteBlock.Copy(RVBLK, RVOFS + zvojbrs, work, 0, l);
                                }
                                else
                                {
                                    // Two spaces are encoded but only the first l bytes, here one,
                                    // are used.
                                    ByteBlock.Copy(RVBLK, RVOFS + zvojbrs, LIAENCODING_X.GetBytes("  "), 0, l);
                                }
                            }
                        }
                    }
                    else
                    {
                        /*
                         * NON-FLOAT/ZEROS
                         * for Z/*
                         * Blank when zero
                        */
                        // single byte
                        if ((entriesR[entryOfs].zseditty & ZCJPNTYP) == 0)
                        {
                            // Single-byte non-floating entries consume no source. The low nibble
                            // of zseditty chooses space, '/' or '0' for every byte of the entry.
                            for (/*nop*/; zvojbrs < zvojmp; zvojbrs++)
                            {
                                if ((entriesR[entryOfs].zseditty & 0x0F) == ZCEDTBLK)        // Blank when zero
                                {
                                    RVBLK[RVOFS + zvojbrs] = 0x20;
                                }
                                else if ((entriesR[entryOfs].zseditty & 0x0F) == ZCEDTSLU)   // If  Alphanumeric(S or /)⇒
                                {
                                    RVBLK[RVOFS + zvojbrs] = 0x2F;
                                }
                                else if ((entriesR[entryOfs].zseditty & 0x0F) == ZCEDTZER)  // If  Alphanumeric(0)  ⇒
                                {
                                    RVBLK[RVOFS + zvojbrs] = 0x30;
                                }
                            }
                        }
                        else
                        {
                            /*
                             * NON-FLOAT/ZEROS
                             * Blank when zero
                            */
                            //  double byte
                            for (/*nop*/; zvojbrs < zvojmp; zvojbrs += 2)
                            {
                                // Double-byte non-floating entries get the two-byte blank in each
                                // unit and also consume no source.
                                ByteBlock.Copy(RVBLK, RVOFS + zvojbrs, work, 0, 2);
                            }
                        }
                    }
                }
            }
            return (0);
        }

        /// <summary>
        /// Single-character source: the char's two bytes from BitConverter.GetBytes, in machine
        /// byte order, form a 2-byte source block. The blank pattern and the encoding come from the
        /// ILI's LIAA area.
        /// </summary>
        public static int JMP2EDIT(ILI zaili, ref char zasddat, int zvsdlen, COBOLData zarvdat, int zvrvlen, COBOLData zamskdat, uint zaflag)
        {
            byte[] b = System.BitConverter.GetBytes(zasddat);

            return JMP2EDIT(zaili.ILILIAA.LIABLKN, zaili.ILILIAA.LIAENCODING_X, new COBOLData(b, 0, b.Length), zvsdlen, zarvdat, zvrvlen, zamskdat, zaflag);
        }

        /// <summary>
        /// Takes the double-byte blank and the encoding from zaili.ILILIAA and passes every other
        /// argument through unchanged.
        /// </summary>
        public static int JMP2EDIT(ILI zaili, COBOLData zasddat, int zvsdlen, COBOLData zarvdat, int zvrvlen, COBOLData zamskdat, uint zaflag)
        {
            return JMP2EDIT(zaili.ILILIAA.LIABLKN, zaili.ILILIAA.LIAENCODING_X, zasddat, zvsdlen, zarvdat, zvrvlen, zamskdat, zaflag);
        }
    }
}
