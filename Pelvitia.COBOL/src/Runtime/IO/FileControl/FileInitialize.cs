/*
 * Builds the runtime objects behind a program's file descriptions, and shares EXTERNAL files
 * between programs by name. JMP5FINT walks a table of offsets into a byte block of file
 * descriptors. For each descriptor it picks a file class from the organization bits of the first
 * byte and stores the new object in the caller's array. JMP5EXFL looks each external file up by
 * name in a hashtable: one hung on a control block from Management.JMP1GRCB for function code 0,
 * or on the PCB under a static lock for function code 1. A name seen for the first time creates
 * and stores an FMBE. A name seen again sends the new descriptor to yfmbechk, which runs ycmnchk
 * and then one organization checker; any nonzero code ends in abend 22, naming the file, both
 * programs and the attribute from zlerrmsg.
 */
using System;
using System.Collections;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    /// <summary>
    /// Every member that does work is static; instances carry no state.
    /// </summary>
    public sealed class FileInitialize
    {
        /// <summary>
        /// CBR_PRESENTATION_FILE_ATTR (NOCHECK)
        /// </summary>
        private const string ZCPNFATR = "@CBR_PRESENTATION_FILE_ATTR";

        /// <summary>
        /// CBR_PRESENTATION_FILE_ATTR=NOCHECK
        /// </summary>
        private const string ZCNOCHK = "NOCHECK";

        /// <summary>
        /// CBR_EXTERNAL_RCS_OPTION (NOCHECK)
        /// </summary>
        private const string ZCEXTATR = "@CBR_EXTERNAL_RCS_OPTION";

        /// <summary>
        /// Function code for JMP5EXFL that keeps the name table on the control block from
        /// Management.JMP1GRCB(1), builds each FMBE with code 4 and takes no lock.
        /// </summary>
        private const int ZCEXFL = 0;

        /// <summary>
        /// Function code for JMP5EXFL that keeps the name table in LIAPCBA.PCBWEXFL, works under
        /// the static lock, builds each FMBE with code 5 and registers a mutex for each new file.
        /// </summary>
        private const int ZCMEXF = 1;

        /// <summary>
        /// Nothing to initialise; callers use the static methods directly.
        /// </summary>
        public FileInitialize()
        {
        }

        /// <summary>
        /// Fills zafmb1[0..zafmbnum-1], one file object per descriptor. Descriptor i starts at
        /// zafmb2[zafmb2ofs[zafmb2ofnum + i]], so zafmb2ofnum is the first offset slot used. With
        /// zafmb2ofnum 3 and zafmbnum 2, offsets 3 and 4 are read and zafmb1[0] and zafmb1[1] are
        /// written. Errors go through Abend; the method itself always returns 0.
        /// </summary>
        public static int JMP5FINT(
            LIA zaliaref,
            int zafunccd,
            byte[] zafmb2,
            int[] zafmb2ofs,
            int zafmb2ofnum,
            int zafmbnum,
            FMB1cm[] zafmb1)
        {
            // Start of the current descriptor inside zafmb2; also passed to the file constructor
            // so it can read its own fields.
            int zwadr;
            string zwmsg = null;

            // File I/O is refused under SQLCLR before any object is built, so zafmb1 is left
            // untouched if Abend.JMP1ABND returns here.
            if (zaliaref.LIAPCBA.PCBBSQLCLR)
            {
                //not supported under SQLCLR
                zwmsg = COBOLMessage.JMP1MESS(
                    zaliaref.LIAPCBA,
                    170,
                    2147483648u,
                    null,
                    new string[] { "FILE" });
                Abend.JMP1ABND(zaliaref.LIAPCBA, 170, zwmsg);
                return 0;
            }

            // Same as i < zafmbnum; a count of zero or less builds nothing and returns 0.
            for (int i = 0; i <= zafmbnum - 1; i++)
            {
                zwadr = zafmb2ofs[zafmb2ofnum + i];
                // Masking with 252 clears the two low bits, so those bits cannot change the class
                // chosen: a first byte of 0x41 gives 0x40 and a record sequential file.
                switch ((zafmb2[zwadr] & 252))// file organization
                {
                    case 64:    // X'40': record sequential
                        // Each constructor gets the whole block, its own descriptor offset and the
                        // function code, and reads its attributes from there.
                        zafmb1[i] = new IO.RecordFile.RecordSequentialFile(
                            zafmb2, zwadr, zafunccd);
                        break;

                    case 80:    // X'50': relative
                        zafmb1[i] = new IO.RecordFile.RelativeFile(
                            zafmb2, zwadr, zafunccd);
                        break;

                    case 96:    // X'60': indexed
                        zafmb1[i] = new IO.RecordFile.IndexedFile(
                            zafmb2, zwadr, zafunccd);
                        break;

                    case 12:    // X'0C': line sequential
                        zafmb1[i] = new IO.RecordFile.LineSequentialFile(
                            zafmb2, zwadr, zafunccd);
                        break;

                    case 8:     // X'08': print file without format
                        zafmb1[i] = new IO.PrintFile.NonFormatPrintFile(
                            zafmb2, zwadr, zafunccd);
                        break;

                    case 124:   // X'7C': print file with format
                        zafmb1[i] = new IO.PrintFile.FormatPrintFile(
                            zafmb2, zwadr, zafunccd);
                        break;

                    case 116:   // X'74': presentation file
                        zafmb1[i] = new IO.PrintFile.PresentationFile(
                            zafmb2, zwadr, zafunccd);
                        break;

                    default:
                        // Any other organization value abends with 553 and no message text, and no
                        // object is stored for this slot.
                        Abend.JMP1ABND(zaliaref.LIAPCBA, 553, (string)null);
                    break;
                }
                // For function code 2 only, the new file's fm1mutex is handed by ref to
                // DynamicLock.JMP1DSYC with request 1, so that call can assign the field in place.
                if (2 == zafunccd)
                {
                    DynamicLock.JMP1DSYC(zaliaref.LIAPCBA, 1,
                        ref zafmb1[i].fm1mutex);
                }

            }
            // The result carries no status; failures are reported only through Abend.
            return 0;
        }

        /// <summary>
        /// Takes an ILI, forwards to the LIA overload through ILILIAA, and ignores that call's
        /// result.
        /// </summary>
        public static int JMP5FINT(
            ILI zailiref,
            int zafunccd,
            byte[] zafmb2,
            int[] zafmb2ofs,
            int zafmb2ofnum,
            int zafmbnum,
            FMB1cm[] zafmb1)
        {
            JMP5FINT(zailiref.ILILIAA,
                zafunccd,
                zafmb2,
                zafmb2ofs,
                zafmb2ofnum,
                zafmbnum,
                zafmb1);
            // Always 0, whatever the forwarded call did.
            return 0;
        }

        /// <summary>
        /// Attribute names for the abend message, indexed by check code minus one: code 1 gives
        /// "FILE-ORG", code 53 "LOCK-MODE", code 75 "RCS". Every code returned by ycmnchk and the
        /// organization checkers lies between 1 and 75. Some names appear twice (FILE-ORG, ATL-KEY,
        /// KEY-LEN, KEY-DUPL), so the name alone does not pin down which check failed.
        /// </summary>
        private static readonly string[] zlerrmsg = new string[] {
            //1-6
            "FILE-ORG      ","ACCESS-MODE   ","ACCESS-NAME   ",
            "MAXRL         ","REC-MODE      ","OPTIONAL      ",
            //7-13
            "MINRL         ","ACS           ","REL-KEY       ",
            "REL-ATR       ","REL-LEN       ","REL-NAME      ",
            "ATL-KEY       ",
            //14-19
            "KEY-LEN       ","KEY-DISP      ","KEY-DUPL      ",
            "KEY-ATR       ","BLKSIZE       ","REC-LEN       ",
            //20-24
            "BUFNO         ","ADVANCING     ","MULTICON      ",
            "CODE          ","LNG-ATR       ",
            //25-30
            "LNG1-NAME     ","LNG1-INTEG    ","LNG2-NAME     ",
            "LNG2-INTEG    ","LNG3-NAME     ","LNG3-INTEG    ",
            //31-32
            "LNG4-NAME     ","LNG4-INTEG    ",
            //33-36
            "LINAGE        ","REL-COL       ","FILE-ORG      ",
            "SPT-KEY       ",
            //37-45
            "DB-NAME       ","TABLE-NAME    ","REC-NUM       ",
            "ATL-KEY       ","KEY-NUM       ","KEY-LEN       ",
            "KEY-NAME      ","KEY-DUPL      ","REC-DISP      ",
            //46-48
            "REC-ATR       ","REC-NAME      ","POSI-ADR      ",
            //49-51
            "POSI-PTR      ","WRITE-ONLY    ","CTLCHR        ",
            //52-53
            "CHAR-TYPE     ","LOCK-MODE     ",
            //54-61
            "DEST-CNTL     ","MSG-CODE      ","PROC-CNTL     ",
            "UNIT-CNTL     ","FMT-CNTL1     ","FMT-CNTL2     ",
            "SYMBOLIC-DEST ","DESTINATION   ",
            //62-66
            "DESTINATION1  ","DESTINATION2  ","DESTINATION3  ",
            "END-KEY       ","FORMAT        ",
            //67-74
            "GROUP         ","MSG-CLASS     ","MSG-MODE      ",
            "MSG-OWNER     ","PROC-MODE     ","PROC-TIME     ",
            "SEL-FUNC      ","SESS-CNTL     ",
            //75
            "RCS           "
        };

        /// <summary>
        /// Checks a descriptor that names an already registered external file against that
        /// registration. zafmbi/zafmbiofs is the new descriptor, zafmbe the FMBE created when the
        /// name was first seen, and zaflname the decoded file name. Returns 0 when all checks pass.
        /// Otherwise it builds four message inserts and abends with 22, returning -1 only if
        /// control comes back.
        /// </summary>
        private static int yfmbechk(
            LIA zalia,
            FMBE zafmbe,
            byte[] zafmbi,
            int zafmbiofs,
            string zaflname,
            int zacode)
        {
            int zwcd;

            // Common checks run first, and the organization checker runs only when they pass, so
            // the first mismatch found decides the reported code.
            zwcd = ycmnchk(zalia, zafmbe, zafmbi, zafmbiofs);
            if (0 == zwcd)
            {
                // ycmnchk has already shown both sides have the same organization bits, so
                // switching on the new descriptor also fits the registered one. Record sequential
                // (X'40') has no case, so only the common checks apply to it.
                switch ((zafmbi[zafmbiofs] & 252))//X'FC' = file organization
                {
                    case 80: //X'50'
                        zwcd = yvrelchk(zalia, zafmbe, zafmbi, zafmbiofs);
                        break;

                    case 96://X'60'
                        zwcd = yvixdchk(zalia, zafmbe, zafmbi, zafmbiofs);
                        break;

                    case 12://X'0C'
                        zwcd = ylseqchk(zalia, zafmbe, zafmbi, zafmbiofs);
                        break;

                    case 8://X'08'
                        zwcd = yptxtchk(zalia, zafmbe, zafmbi, zafmbiofs);
                        break;

                    case 124://X'7C'
                        zwcd = yspssqchk(zalia, zafmbe, zafmbi, zafmbiofs);
                        break;

                    case 116://X'74'
                        zwcd = yspsgschk(zalia, zafmbe, zafmbi, zafmbiofs);
                        break;
                }
            }
            if (0 == zwcd)
            {
                return 0;
            }

            // Inserts in order: file name, the current caller, the program or class that
            // registered the file, and the mismatched attribute.
            string[] zwldat = new String[4];
            zwldat[0] = zaflname;
            // The current caller is named by its class when LIAMETHD is set; otherwise by the
            // first entry of LIAPGMA.
            if (zalia.LIAMETHD)
            {
                zwldat[1] = "CLASS=" + zalia.LIACLSA;
            }
            else
            {
                zwldat[1] = "PGM=" + zalia.LIAPGMA[0];
            }

            // The registering side is named by the class stored in the FMBE when there is one;
            // otherwise by its program name.
            if (null != zafmbe.fmeclsna)
            {
                zwldat[2] = "CLASS=" + zafmbe.fmeclsna;
            }
            else
            {
                zwldat[2] = "PGM=" + zafmbe.fmepgmna;
            }
            // Code minus one picks the table entry, so code 7 gives "MINRL       ".
            zwldat[3] = zlerrmsg[zwcd - 1];

            // Code 75 comes only from ycmnchk, when the caller's LIACODE differs from the FMBE's
            // fmefccod. The generic "RCS" text is replaced by "RCS current/registered", where 0
            // reads UTF8-UCS2, 1 reads env-UCS2 and 2 reads env. For example, LIACODE 2, fmefccod
            // 0 and PCBBPROD false give "RCS ACP/UTF8-UCS2". A pair outside 0 to 2 keeps the plain
            // "RCS" entry.
            if (75 == zwcd)
            {
                string zwrcsenv;
                // PCBBPROD picks the label used for the env part of the code-set text.
                if (zalia.LIAPCBA.PCBBPROD)
                    zwrcsenv = "SJIS";
                else
                    zwrcsenv = "ACP";

                if (2 == zalia.LIACODE)
                {
                    if (1 == zafmbe.fmefccod)
                        zwldat[3] = "RCS " + zwrcsenv + "/" + zwrcsenv + "-UCS2";
                    if (0 == zafmbe.fmefccod)
                        zwldat[3] = "RCS " + zwrcsenv + "/UTF8-UCS2";
                }

                if (1 == zalia.LIACODE)
                {
                    if (2 == zafmbe.fmefccod)
                        zwldat[3] = "RCS " + zwrcsenv + "-UCS2/" + zwrcsenv;
                    if (0 == zafmbe.fmefccod)
                        zwldat[3] = "RCS " + zwrcsenv + "-UCS2/UTF8-UCS2";
                }

                if (0 == zalia.LIACODE)
                {
                    if (2 == zafmbe.fmefccod)
                        zwldat[3] = "RCS UTF8-UCS2/" + zwrcsenv;
                    if (1 == zafmbe.fmefccod)
                        zwldat[3] = "RCS UTF8-UCS2/" + zwrcsenv + "-UCS2";
                }
            }

            string zwmsg;
            // Message 22 is formatted with the inserts and passed as the text of abend 22.
            zwmsg = COBOLMessage.JMP1MESS(
                zalia.LIAPCBA,
                22,
                2147483648u,
                null,
                zwldat);
            Abend.JMP1ABND(zalia.LIAPCBA, 22, zwmsg);

            // JMP5EXFL ignores this result; the abend is the only report of a mismatch.
            return -1;
        }

        /// <summary>
        /// Compares the header fields shared by every organization: the new descriptor against the
        /// one the FMBE keeps in fmefmb2ref at fmefmb2ofs. Returns the first mismatch code in this
        /// order: 75, 1, 2, 3, 4, 5, 6, 7, 53, or 0 when all match.
        /// </summary>
        private static int ycmnchk(
            LIA zalia,
            FMBE zafmbe,
            byte[] zafmbi,
            int zafmbiofs)
        {
            byte[] zwafmb2 = zafmbe.fmefmb2ref;
            int zwafmb2ofs = zafmbe.fmefmb2ofs;

            // PCBWEXCK caches the ZCEXTATR setting on the PCB. Null means it has not been read
            // yet, so the environment is consulted only once per PCB.
            if (null == zalia.LIAPCBA.PCBWEXCK)
            {
                if (ZCNOCHK != COBOLEnvironment.JMP1GENV(
                        zalia.LIAPCBA,
                        ZCEXTATR,
                        0))
                {
                    zalia.LIAPCBA.PCBWEXCK = "CHECK";
                }
                else
                {
                    zalia.LIAPCBA.PCBWEXCK = ZCNOCHK;
                }
            }

            // The code-set test runs only when the cached setting is "CHECK", and it comes before
            // every other test, so it wins when several attributes differ.
            if ((zalia.LIAPCBA.PCBWEXCK == "CHECK")
                && (zalia.LIACODE != zafmbe.fmefccod))
            {
                return 75;
            }

            //file-organization
            if ((zafmbi[zafmbiofs] & 252)
                != (zwafmb2[zwafmb2ofs] & 252))
            {
                return 1;
            }

            //file access mode
            if (zafmbi[zafmbiofs + 2] != zwafmb2[zwafmb2ofs + 2])
            {
                return 2;
            }

            //file name
            if (zafmbi[zafmbiofs + 28] != zwafmb2[zwafmb2ofs + 28])
            {
                return 3;
            }

            // Bytes 18-19 hold a 16-bit offset from the descriptor start to the file-name text;
            // BitConverter reads it in machine byte order. Each side uses its own offset, so the
            // name may sit at different places in the two blocks.
            int zwoffs0 = BitConverter.ToInt16(zafmbi, zafmbiofs + 18);
            int zwoffs1 = BitConverter.ToInt16(zwafmb2, zwafmb2ofs + 18);
            if (0 != zwoffs0)
            {
                // Name text is compared only when the new descriptor has a nonzero offset and byte
                // 28 is 0 or 3; byte 28 already matches, so both sides have the same kind.
                if ((0 == zafmbi[zafmbiofs + 28])
                    || (3 == zafmbi[zafmbiofs + 28]))
                {
                    // Bytes 24-27 hold the 32-bit name length. Unequal lengths give code 3 before
                    // any bytes are compared, and a nonzero ByteBlock.Compare result also gives
                    // code 3.
                    int zwlen = BitConverter.ToInt32(
                        zafmbi,
                        zafmbiofs + 24);
                    int zwlen2 = BitConverter.ToInt32(
                        zwafmb2,
                        zwafmb2ofs + 24);
                    if (zwlen != zwlen2
                        || 0 != ByteBlock.Compare(zafmbi, zafmbiofs + zwoffs0,
                                zwafmb2, zwafmb2ofs + zwoffs1, zwlen))
                    {
                        return 3;
                    }
                }
            }

            //maximum record length
            if ((zafmbi[zafmbiofs + 8] != zwafmb2[zwafmb2ofs + 8])
                || (zafmbi[zafmbiofs + 9] != zwafmb2[zwafmb2ofs + 9])
                || (zafmbi[zafmbiofs + 10] != zwafmb2[zwafmb2ofs + 10])
                || (zafmbi[zafmbiofs + 11] != zwafmb2[zwafmb2ofs + 11]))
            {
                return 4;
            }

            // Bit 8 of byte 1 is the record-mode flag and bit 128 the OPTIONAL flag; each is
            // compared on its own.
            if ((zafmbi[zafmbiofs + 1] & 8) != (zwafmb2[zwafmb2ofs + 1] & 8))
            {
                //record mode
                return 5;
            }

            if ((zafmbi[zafmbiofs + 1] & 128) != (zwafmb2[zwafmb2ofs + 1] & 128))
            {
                //OPTIONAL
                return 6;
            }

            //minimum record length
            if ((zafmbi[zafmbiofs + 12] != zwafmb2[zwafmb2ofs + 12])
                || (zafmbi[zafmbiofs + 13] != zwafmb2[zwafmb2ofs + 13])
                || (zafmbi[zafmbiofs + 14] != zwafmb2[zwafmb2ofs + 14])
                || (zafmbi[zafmbiofs + 15] != zwafmb2[zwafmb2ofs + 15]))
            {
                return 7;
            }

            //lock mode
            if (zafmbi[zafmbiofs + 29] != zwafmb2[zwafmb2ofs + 29])
            {
                return 53;
            }

            return 0;
        }

        /// <summary>
        /// Compares the relative-key settings of two relative files. Returns 9 when only one side
        /// has a key, 10, 34 or 11 for the key item's attribute bytes, 12 for its name or its four
        /// trailing bytes, otherwise 0.
        /// </summary>
        private static int yvrelchk(
            LIA zalia,
            FMBE zafmbe,
            byte[] zafmbi,
            int zafmbiofs)
        {
            byte[] zwafmb2 = zafmbe.fmefmb2ref;
            int zwafmb2ofs = zafmbe.fmefmb2ofs;

            // Bytes 6-7 of each descriptor give the 16-bit offset of its organization-specific
            // area.
            int zwoffs0 = BitConverter.ToInt16(zafmbi, zafmbiofs + 6);
            int zwoffs1 = BitConverter.ToInt16(
                zafmbe.fmefmb2ref,
                zafmbe.fmefmb2ofs + 6);
            //relative key item
            if ((zafmbi[zafmbiofs + 3] & 64)
                != (zwafmb2[zwafmb2ofs + 3] & 64))
            {
                return 9;
            }
            // The key item is checked only when bit 64 of byte 3 is set; the test above has
            // already shown both sides agree on that bit.
            if (0 != (zafmbi[zafmbiofs + 3] & 64))
            {
                // Bytes 0, 2 and 1 of the area are compared in that order, giving codes 10, 34 and
                // 11.
                if (zafmbi[zafmbiofs + zwoffs0]
                    != zwafmb2[zwafmb2ofs + zwoffs1])
                {
                    //item category
                    return 10;
                }
                if (zafmbi[zafmbiofs + zwoffs0 + 2]
                    != zwafmb2[zwafmb2ofs + zwoffs1 + 2])
                {
                    //usage-clause
                    return 34;
                }
                if (zafmbi[zafmbiofs + zwoffs0 + 1]
                    != zwafmb2[zwafmb2ofs + zwoffs1 + 1])
                {//scaling position
                    return 11;
                }

                // Bytes 4-5 of the new descriptor point to a name area: area+0 holds the name's
                // offset and area+4 its length, both relative to the descriptor start.
                int zwoffs2 = BitConverter.ToInt16(
                    zafmbi,
                    zafmbiofs + 4);
                int zwoffs3 = BitConverter.ToInt16(
                    zwafmb2,
                    zwafmb2ofs + 4);
                int zwlen0 = BitConverter.ToInt32(
                    zafmbi,
                    zafmbiofs + zwoffs2 + 4);
                int zwlen2 = BitConverter.ToInt32(
                    zafmbi,
                    zafmbiofs + zwoffs2);
                // The name is checked against the copy the FMBE keeps in fmefmbiref at fmevrkdat,
                // with length fmevrkdl, not against fmefmb2ref. A different length gives code 12
                // before any bytes are compared.
                if ((zwlen0 != zafmbe.fmevrkdl) ||
                    (0 != ByteBlock.Compare(
                        zafmbi,
                        zafmbiofs + zwlen2,
                        zafmbe.fmefmbiref,
                        zafmbe.fmevrkdat,
                        zwlen0)))
                {//item name
                    return 12;
                }
                // Area bytes 8-11 are compared with bytes 8-11 counted from the start of
                // fmefmbiref, not from any descriptor offset.
                if ((zafmbi[zafmbiofs + zwoffs2 + 8]
                        != zafmbe.fmefmbiref[8])
                    || (zafmbi[zafmbiofs + zwoffs2 + 9]
                        != zafmbe.fmefmbiref[9])
                    || (zafmbi[zafmbiofs + zwoffs2 + 10]
                        != zafmbe.fmefmbiref[10])
                    || (zafmbi[zafmbiofs + zwoffs2 + 11]
                        != zafmbe.fmefmbiref[11]))
                {
                    return 12;
                }
            }

            return 0;
        }

        /// <summary>
        /// Compares the key tables of two indexed files. The area found through bytes 6-7 starts
        /// with a 16-bit key count, and its 32-bit value at +4 is the offset of the key table.
        /// Returns 13 for differing counts, otherwise the first mismatch among the table entries,
        /// or 0.
        /// </summary>
        private static int yvixdchk(
            LIA zalia,
            FMBE zafmbe,
            byte[] zafmbi,
            int zafmbiofs)
        {
            byte[] zwafmb2 = zafmbe.fmefmb2ref;
            int zwafmb2ofs = zafmbe.fmefmb2ofs;

            int zwoffs0 = BitConverter.ToInt16(zafmbi, zafmbiofs + 6);
            int zwoffs1 = BitConverter.ToInt16(zafmbe.fmefmb2ref, 
                zafmbe.fmefmb2ofs + 6);
            short zwkyct0 = BitConverter.ToInt16(zafmbi, 
                zafmbiofs + zwoffs0);
            short zwkyct1 = BitConverter.ToInt16(zwafmb2, 
                zwafmb2ofs + zwoffs1);
            // Counts must match before the table is walked, so both tables are read over the same
            // number of entries.
            if (zwkyct0 != zwkyct1)
            {//number of alternate record keys
                return 13;
            }

            int zwoffs2 = BitConverter.ToInt32(zafmbi, 
                zafmbiofs + zwoffs0 + 4);
            int zwoffs3 = BitConverter.ToInt32(zwafmb2, 
                zwafmb2ofs + zwoffs1 + 4);
            // The loop visits count+1 entries of 16 bytes each: a count of 2 reads entries at
            // table offsets 0, 16 and 32.
            int zwent = 16;	//16 = length of alternate record key table entry
            for (int i = 0; i < (zwkyct0 + 1); i++)
            {
                // The 16-bit value at entry+4 is compared first (code 36), and is also the number
                // of passes of the inner loop below.
                short zwkyln0 = BitConverter.ToInt16(zafmbi, 
                    zafmbiofs + zwoffs2 + zwent * i + 4);
                short zwkyln1 = BitConverter.ToInt16(zwafmb2, 
                    zwafmb2ofs + zwoffs3 + zwent * i + 4);
                if (zwkyln0 != zwkyln1)
                {//key size
                    return 36;
                }

                // Bit 128 of entry byte 10 is the duplicates flag; a mismatch reports 16.
                if ((zafmbi[zafmbiofs + zwoffs2 + zwent * i + 10] & 128)
                    != (zwafmb2[zwafmb2ofs + zwoffs3 + zwent * i + 10] & 128))
                {
                    //duplicates specified
                    return 16;
                }

                // Entry+0 holds a 32-bit offset from the descriptor start to the key item's data.
                int zwoffs4 = BitConverter.ToInt32(zafmbi,
                    zafmbiofs + zwoffs2 + zwent * i);
                int zwoffs5 = BitConverter.ToInt32(zwafmb2, 
                    zwafmb2ofs + zwoffs3 + zwent * i);
                // At the key item offset, bytes 0-3 are compared (code 15), then byte 4 (code 17)
                // and byte 5 (code 14). A key length of 0 skips these tests.
                for (int j = 0; j < zwkyln0; j++)
                {
                    if ((zafmbi[zafmbiofs + zwoffs4]
                            != zwafmb2[zwafmb2ofs + zwoffs5])
                        || (zafmbi[zafmbiofs + zwoffs4 + 1]
                            != zwafmb2[zwafmb2ofs + zwoffs5 + 1])
                        || (zafmbi[zafmbiofs + zwoffs4 + 2]
                            != zwafmb2[zwafmb2ofs + zwoffs5 + 2])
                        || (zafmbi[zafmbiofs + zwoffs4 + 3]
                            != zwafmb2[zwafmb2ofs + zwoffs5 + 3]))
                    {
                        //item name
                        return 15;
                    }
                    if (zafmbi[zafmbiofs + zwoffs4 + 4]
                        != zwafmb2[zwafmb2ofs + zwoffs5 + 4])
                    {//item category
                        return 17;
                    }
                    if (zafmbi[zafmbiofs + zwoffs4 + 5]
                        != zwafmb2[zwafmb2ofs + zwoffs5 + 5])
                    {//scaling position
                        return 14;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Compares the first byte of the line sequential area found through bytes 6-7; a
        /// difference reports 46, otherwise 0.
        /// </summary>
        private static int ylseqchk(
            LIA zalia,
            FMBE zafmbe,
            byte[] zafmbi,
            int zafmbiofs)
        {
            byte[] zwafmb2 = zafmbe.fmefmb2ref;
            int zwafmb2ofs = zafmbe.fmefmb2ofs;

            int zwoffs0 = BitConverter.ToInt16(zafmbi, zafmbiofs + 6);
            int zwoffs1 = BitConverter.ToInt16(
                zafmbe.fmefmb2ref,
                zafmbe.fmefmb2ofs + 6);

            //led group item presset
            if (zafmbi[zafmbiofs + zwoffs0] != zwafmb2[zwafmb2ofs + zwoffs1])
            {
                //led group item
                return 46;
            }

            return 0;
        }

        /// <summary>
        /// Compares the advancing and LINAGE settings of two print files without format. Bit 2 of
        /// byte 3 is advancing (code 21) and bit 1 is LINAGE (code 33). When LINAGE is present, the
        /// four integer specifications are compared against what the FMBE holds in fmefmbiref.
        /// </summary>
        private static int yptxtchk(
            LIA zalia,
            FMBE zafmbe,
            byte[] zafmbi,
            int zafmbiofs)
        {
            byte[] zwafmb2 = zafmbe.fmefmb2ref;
            int zwafmb2ofs = zafmbe.fmefmb2ofs;

            int zwoffs0 = BitConverter.ToInt16(zafmbi, zafmbiofs + 6);
            int zwoffs1 = BitConverter.ToInt16(
                zafmbe.fmefmb2ref,
                zafmbe.fmefmb2ofs + 6);

            if ((zafmbi[zafmbiofs + 3] & 2)
                != (zwafmb2[zwafmb2ofs + 3] & 2))
            {//advancing mode
                return 21;
            }
            if ((zafmbi[zafmbiofs + 3] & 1)
                != (zwafmb2[zwafmb2ofs + 3] & 1))
            {//linage
                return 33;
            }

            // Bytes 4-5 of the new descriptor point to the LINAGE area: four 2-byte type fields at
            // +0, +2, +4 and +6, then one 16-byte block per integer starting at +8.
            int zwoffs2 = BitConverter.ToInt16(zafmbi, zafmbiofs + 4);
            int zwoffs3 = BitConverter.ToInt16(zwafmb2, zwafmb2ofs + 4);
            // The area is read only when LINAGE is set; the bit check above has already made both
            // sides agree on it.
            if (0 != (zafmbi[zafmbiofs + 3] & 1))
            {//linage
                // Each integer's 2-byte type is compared with the same positions at the start of
                // fmefmbiref; any difference reports 24.
                if ((zafmbi[zafmbiofs + zwoffs2] != zafmbe.fmefmbiref[0])
                    || (zafmbi[zafmbiofs + zwoffs2 + 1]
                        != zafmbe.fmefmbiref[1]))
                {
                    return 24;//item type image
                }

                //1st integer
                if ((2 == zafmbi[zafmbiofs + zwoffs2])
                    || (3 == zafmbi[zafmbiofs + zwoffs2])
                    || (4 == zafmbi[zafmbiofs + zwoffs2])
                    || (5 == zafmbi[zafmbiofs + zwoffs2]))
                {
                    int zwlen0 = BitConverter.ToInt32(
                        zafmbi,
                        zafmbiofs + zwoffs2 + 8);
                    int zwlen2 = BitConverter.ToInt32(
                        zafmbi,
                        zafmbiofs + zwoffs2 + 12);
                    int zwlen1 = BitConverter.ToInt32(
                        zafmbe.fmefmbiref,
                        12);
                    // The length must equal the one stored at fmefmbiref[12], and the name must
                    // match fmefmbiref at fmeln1dat; either failure reports 25.
                    if ((zwlen2 != zwlen1) ||
                        (0 != ByteBlock.Compare(
                            zafmbi,
                            zafmbiofs + zwlen0,
                            zafmbe.fmefmbiref,
                            zafmbe.fmeln1dat,
                            zwlen2)))
                    {
                        return 25;	//item name
                    }
                    if ((zafmbi[zafmbiofs + zwoffs2 + 16]
                            != zafmbe.fmefmbiref[16])
                        || (zafmbi[zafmbiofs + zwoffs2 + 17]
                            != zafmbe.fmefmbiref[17])
                        || (zafmbi[zafmbiofs + zwoffs2 + 18]
                            != zafmbe.fmefmbiref[18])
                        || (zafmbi[zafmbiofs + zwoffs2 + 19]
                            != zafmbe.fmefmbiref[19]))
                    {
                        return 25;	//item name
                    }
                }
                else if (255 == zafmbi[zafmbiofs + zwoffs2])
                {
                    if ((zafmbi[zafmbiofs + zwoffs2 + 20]
                            != zafmbe.fmefmbiref[20])
                        || (zafmbi[zafmbiofs + zwoffs2 + 21]
                            != zafmbe.fmefmbiref[21])
                        || (zafmbi[zafmbiofs + zwoffs2 + 22]
                            != zafmbe.fmefmbiref[22])
                        || (zafmbi[zafmbiofs + zwoffs2 + 23]
                            != zafmbe.fmefmbiref[23]))
                    {
                        return 26;//literal value
                    }
                }
                //2nd integer
                if ((zafmbi[zafmbiofs + zwoffs2 + 2] != zafmbe.fmefmbiref[2])
                    || (zafmbi[zafmbiofs + zwoffs2 + 3]
                        != zafmbe.fmefmbiref[3]))
                {//item type image
                    return 24;
                }

                // The second integer's block starts at area+24: name offset 24, length 28, fields
                // 32-35, literal 36-39. It reports 27 for the item or 28 for the literal, and uses
                // fmeln2dat.
                if ((2 == zafmbi[zafmbiofs + zwoffs2 + 2])
                    || (3 == zafmbi[zafmbiofs + zwoffs2 + 2])
                    || (4 == zafmbi[zafmbiofs + zwoffs2 + 2])
                    || (5 == zafmbi[zafmbiofs + zwoffs2 + 2]))
                {
                    int zwlen0 = BitConverter.ToInt32(
                        zafmbi,
                        zafmbiofs + zwoffs2 + 24);
                    int zwlen2 = BitConverter.ToInt32(
                        zafmbi,
                        zafmbiofs + zwoffs2 + 28);
                    int zwlen1 = BitConverter.ToInt32(
                        zafmbe.fmefmbiref,
                        28);
                    if ((zwlen2 != zwlen1)
                        || (0 != ByteBlock.Compare(
                            zafmbi,
                            zafmbiofs + zwlen0,
                            zafmbe.fmefmbiref,
                            zafmbe.fmeln2dat,
                            zwlen2)))
                    {
                        return 27;	//item name
                    }
                    if ((zafmbi[zafmbiofs + zwoffs2 + 32]
                            != zafmbe.fmefmbiref[32])
                        || (zafmbi[zafmbiofs + zwoffs2 + 33]
                            != zafmbe.fmefmbiref[33])
                        || (zafmbi[zafmbiofs + zwoffs2 + 34]
                            != zafmbe.fmefmbiref[34])
                        || (zafmbi[zafmbiofs + zwoffs2 + 35]
                            != zafmbe.fmefmbiref[35]))
                    {
                        return 27;	//item name
                    }
                }
                else if (255 == zafmbi[zafmbiofs + zwoffs2 + 2])
                {
                    if ((zafmbi[zafmbiofs + zwoffs2 + 36]
                            != zafmbe.fmefmbiref[36])
                        || (zafmbi[zafmbiofs + zwoffs2 + 37]
                            != zafmbe.fmefmbiref[37])
                        || (zafmbi[zafmbiofs + zwoffs2 + 38]
                            != zafmbe.fmefmbiref[38])
                        || (zafmbi[zafmbiofs + zwoffs2 + 39]
                            != zafmbe.fmefmbiref[39]))
                    {
                        return 28;//literal value
                    }

                }
                //3rd integer
                if ((zafmbi[zafmbiofs + zwoffs2 + 4] != zafmbe.fmefmbiref[4])
                    || (zafmbi[zafmbiofs + zwoffs2 + 5]
                        != zafmbe.fmefmbiref[5]))
                {//item type image
                    return 24;
                }

                // The third block starts at area+40: offset 40, length 44, fields 48-51, literal
                // 52-55. Codes 29 and 30, with name data at fmeln3dat.
                if ((2 == zafmbi[zafmbiofs + zwoffs2 + 4])
                    || (3 == zafmbi[zafmbiofs + zwoffs2 + 4])
                    || (4 == zafmbi[zafmbiofs + zwoffs2 + 4])
                    || (5 == zafmbi[zafmbiofs + zwoffs2 + 4]))
                {
                    int zwlen0 = BitConverter.ToInt32(
                        zafmbi,
                        zafmbiofs + zwoffs2 + 40);
                    int zwlen2 = BitConverter.ToInt32(
                        zafmbi,
                        zafmbiofs + zwoffs2 + 44);
                    int zwlen1 = BitConverter.ToInt32(
                        zafmbe.fmefmbiref,
                        44);
                    if ((zwlen2 != zwlen1)
                        || (0 != ByteBlock.Compare(
                            zafmbi,
                            zafmbiofs + zwlen0,
                            zafmbe.fmefmbiref,
                            zafmbe.fmeln3dat,
                            zwlen2)))
                    {
                        return 29;	//item name
                    }
                    if ((zafmbi[zafmbiofs + zwoffs2 + 48]
                            != zafmbe.fmefmbiref[48])
                        || (zafmbi[zafmbiofs + zwoffs2 + 49]
                            != zafmbe.fmefmbiref[49])
                        || (zafmbi[zafmbiofs + zwoffs2 + 50]
                            != zafmbe.fmefmbiref[50])
                        || (zafmbi[zafmbiofs + zwoffs2 + 51]
                            != zafmbe.fmefmbiref[51]))
                    {
                        return 29;	//item name
                    }
                }
                else if (255 == zafmbi[zafmbiofs + zwoffs2 + 4])
                {
                    if ((zafmbi[zafmbiofs + zwoffs2 + 52]
                            != zafmbe.fmefmbiref[52])
                        || (zafmbi[zafmbiofs + zwoffs2 + 53]
                            != zafmbe.fmefmbiref[53])
                        || (zafmbi[zafmbiofs + zwoffs2 + 54]
                            != zafmbe.fmefmbiref[54])
                        || (zafmbi[zafmbiofs + zwoffs2 + 55]
                            != zafmbe.fmefmbiref[55]))
                    {
                        return 30;	//literal value
                    }
                }

                //4th integer
                if ((zafmbi[zafmbiofs + zwoffs2 + 6] != zafmbe.fmefmbiref[6])
                    || (zafmbi[zafmbiofs + zwoffs2 + 7]
                        != zafmbe.fmefmbiref[7]))
                {//item type image
                    return 24;
                }

                // The fourth block starts at area+56: offset 56, length 60, fields 64-67, literal
                // 68-71. Codes 31 and 32, with name data at fmeln4dat.
                if ((2 == zafmbi[zafmbiofs + zwoffs2 + 6])
                    || (3 == zafmbi[zafmbiofs + zwoffs2 + 6])
                    || (4 == zafmbi[zafmbiofs + zwoffs2 + 6])
                    || (5 == zafmbi[zafmbiofs + zwoffs2 + 6]))
                {
                    int zwlen0 = BitConverter.ToInt32(
                        zafmbi,
                        zafmbiofs + zwoffs2 + 56);
                    int zwlen2 = BitConverter.ToInt32(
                        zafmbi,
                        zafmbiofs + zwoffs2 + 60);
                    int zwlen1 = BitConverter.ToInt32(
                        zafmbe.fmefmbiref,
                        60);
                    if ((zwlen2 != zwlen1)
                        || (0 != ByteBlock.Compare(
                            zafmbi,
                            zafmbiofs + zwlen0,
                            zafmbe.fmefmbiref,
                            zafmbe.fmeln4dat,
                            zwlen2)))
                    {
                        return 31;	//item name
                    }
                    if ((zafmbi[zafmbiofs + zwoffs2 + 64]
                            != zafmbe.fmefmbiref[64])
                        || (zafmbi[zafmbiofs + zwoffs2 + 65]
                            != zafmbe.fmefmbiref[65])
                        || (zafmbi[zafmbiofs + zwoffs2 + 66]
                            != zafmbe.fmefmbiref[66])
                        || (zafmbi[zafmbiofs + zwoffs2 + 67]
                            != zafmbe.fmefmbiref[67]))
                    {
                        return 31;	//item name
                    }
                }
                else if (255 == zafmbi[zafmbiofs + zwoffs2 + 6])
                {
                    if ((zafmbi[zafmbiofs + zwoffs2 + 68]
                            != zafmbe.fmefmbiref[68])
                        || (zafmbi[zafmbiofs + zwoffs2 + 69]
                            != zafmbe.fmefmbiref[69])
                        || (zafmbi[zafmbiofs + zwoffs2 + 70]
                            != zafmbe.fmefmbiref[70])
                        || (zafmbi[zafmbiofs + zwoffs2 + 71]
                            != zafmbe.fmefmbiref[71]))
                    {
                        return 32;	//literal value
                    }
                }

            }
            return 0;
        }

        /// <summary>
        /// Compares two print files with format, unless ZCPNFATR returns NOCHECK. That setting is
        /// read on every call, not cached. Reports 67 for bit 32 of area byte 1 and 66 for area
        /// bytes 4-7, otherwise 0.
        /// </summary>
        private static int yspssqchk(
            LIA zalia,
            FMBE zafmbe,
            byte[] zafmbi,
            int zafmbiofs)
        {
            byte[] zwafmb2 = zafmbe.fmefmb2ref;
            int zwafmb2ofs = zafmbe.fmefmb2ofs;

            if (COBOLEnvironment.JMP1GENV(zalia.LIAPCBA, ZCPNFATR, 0) == ZCNOCHK)
            {
                return 0;
            }

            int zwoffs0 = BitConverter.ToInt16(zafmbi, zafmbiofs + 6);
            int zwoffs1 = BitConverter.ToInt16(zafmbe.fmefmb2ref, 
                zafmbe.fmefmb2ofs + 6);

            if ((zafmbi[zafmbiofs + zwoffs0 + 1] & 32)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 1] & 32))
            {
                return 67;//present attribute item
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 4] != zwafmb2[zwafmb2ofs + zwoffs1 + 4])
                || (zafmbi[zafmbiofs + zwoffs0 + 5] != zwafmb2[zwafmb2ofs + zwoffs1 + 5])
                || (zafmbi[zafmbiofs + zwoffs0 + 6] != zwafmb2[zwafmb2ofs + zwoffs1 + 6])
                || (zafmbi[zafmbiofs + zwoffs0 + 7] != zwafmb2[zwafmb2ofs + zwoffs1 + 7]))
            {
                return 66;
            }

             return 0;
        }

        /// <summary>
        /// Compares two presentation files, unless ZCPNFATR returns NOCHECK. Tests run in a fixed
        /// order, each returning its own code: area bytes 20-23 (54), 16-19 (55), 8-11 (56), 12-15
        /// (57), 24-27 (58), 28-31 (59), then descriptor byte 3 bit 32 (60) and the single-bit
        /// tests below. Codes 66 and 67 each come from more than one test.
        /// </summary>
        private static int yspsgschk(
            LIA zalia,
            FMBE zafmbe,
            byte[] zafmbi,
            int zafmbiofs)
        {
            byte[] zwafmb2 = zafmbe.fmefmb2ref;
            int zwafmb2ofs = zafmbe.fmefmb2ofs;

            if (COBOLEnvironment.JMP1GENV(zalia.LIAPCBA, ZCPNFATR, 0) == ZCNOCHK)
            {
                return 0;
            }

            int zwoffs0 = BitConverter.ToInt16(zafmbi, zafmbiofs + 6);
            int zwoffs1 = BitConverter.ToInt16(zafmbe.fmefmb2ref, 
                zafmbe.fmefmb2ofs + 6);
 
            if ((zafmbi[zafmbiofs + zwoffs0 + 20] != zwafmb2[zwafmb2ofs + zwoffs1 + 20])
                || (zafmbi[zafmbiofs + zwoffs0 + 21] != zwafmb2[zwafmb2ofs + zwoffs1 + 21])
                || (zafmbi[zafmbiofs + zwoffs0 + 22] != zwafmb2[zwafmb2ofs + zwoffs1 + 22])
                || (zafmbi[zafmbiofs + zwoffs0 + 23] != zwafmb2[zwafmb2ofs + zwoffs1 + 23]))
            {
                return 54;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 16] != zwafmb2[zwafmb2ofs + zwoffs1 + 16])
                || (zafmbi[zafmbiofs + zwoffs0 + 17] != zwafmb2[zwafmb2ofs + zwoffs1 + 17])
                || (zafmbi[zafmbiofs + zwoffs0 + 18] != zwafmb2[zwafmb2ofs + zwoffs1 + 18])
                || (zafmbi[zafmbiofs + zwoffs0 + 19] != zwafmb2[zwafmb2ofs + zwoffs1 + 19]))
            {
                return 55;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 8] != zwafmb2[zwafmb2ofs + zwoffs1 + 8])
                || (zafmbi[zafmbiofs + zwoffs0 + 9] != zwafmb2[zwafmb2ofs + zwoffs1 + 9])
                || (zafmbi[zafmbiofs + zwoffs0 + 10] != zwafmb2[zwafmb2ofs + zwoffs1 + 10])
                || (zafmbi[zafmbiofs + zwoffs0 + 11] != zwafmb2[zwafmb2ofs + zwoffs1 + 11]))
            {
                return 56;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 12] != zwafmb2[zwafmb2ofs + zwoffs1 + 12])
                || (zafmbi[zafmbiofs + zwoffs0 + 13] != zwafmb2[zwafmb2ofs + zwoffs1 + 13])
                || (zafmbi[zafmbiofs + zwoffs0 + 14] != zwafmb2[zwafmb2ofs + zwoffs1 + 14])
                || (zafmbi[zafmbiofs + zwoffs0 + 15] != zwafmb2[zwafmb2ofs + zwoffs1 + 15]))
            {
                return 57;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 24] != zwafmb2[zwafmb2ofs + zwoffs1 + 24])
                || (zafmbi[zafmbiofs + zwoffs0 + 25] != zwafmb2[zwafmb2ofs + zwoffs1 + 25])
                || (zafmbi[zafmbiofs + zwoffs0 + 26] != zwafmb2[zwafmb2ofs + zwoffs1 + 26])
                || (zafmbi[zafmbiofs + zwoffs0 + 27] != zwafmb2[zwafmb2ofs + zwoffs1 + 27]))
            {
                return 58;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 28] != zwafmb2[zwafmb2ofs + zwoffs1 + 28])
                || (zafmbi[zafmbiofs + zwoffs0 + 29] != zwafmb2[zwafmb2ofs + zwoffs1 + 29])
                || (zafmbi[zafmbiofs + zwoffs0 + 30] != zwafmb2[zwafmb2ofs + zwoffs1 + 30])
                || (zafmbi[zafmbiofs + zwoffs0 + 31] != zwafmb2[zwafmb2ofs + zwoffs1 + 31]))
            {
                return 59;
            }

            if ((zafmbi[zafmbiofs + 3] & 32)
                != (zwafmb2[zwafmb2ofs + 3] & 32))
            {
                return 60;
            }

            // When bit 32 is set, the high nibbles of area byte 0 must match, except that 0 on the
            // new side with 16 on the registered side, or the reverse, is accepted. So 0x05
            // against 0x12 passes (nibbles 0 and 16), but 0x20 against 0x00 reports 61.
            if (32 == (zafmbi[zafmbiofs + 3] & 32))
            {
                if ((zafmbi[zafmbiofs + zwoffs0] & 240)
                    != (zwafmb2[zwafmb2ofs + zwoffs1] & 240))
                {
                    if ((0 != (zafmbi[zafmbiofs + zwoffs0] & 240))
                        || (16 != (zwafmb2[zwafmb2ofs + zwoffs1] & 240)))
                    {
                        if ((16 != (zafmbi[zafmbiofs + zwoffs0] & 240))
                            || (0 != (zwafmb2[zwafmb2ofs + zwoffs1] & 240)))
                        {
                            return 61;
                        }
                    }
                }
            }

            // Area byte 2 bits 128, 64, 32 and 8 report 62, 63, 64 and 65 in that order.
            if ((zafmbi[zafmbiofs + zwoffs0 + 2] & 128)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 2] & 128))
            {
                return 62;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 2] & 64)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 2] & 64))
            {
                return 63;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 2] & 32)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 2] & 32))
            {
                return 64;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 2] & 8)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 2] & 8))
            {
                return 65;
            }


            // Area byte 1 bit 64 reports 66, and bit 32 reports 67.
            if ((zafmbi[zafmbiofs + zwoffs0 + 1] & 64)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 1] & 64))
            {
                return 66;
            }


            if ((zafmbi[zafmbiofs + zwoffs0 + 1] & 32)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 1] & 32))
            {
                return 67;
            }

            // When the new side has area bit 32 set, descriptor byte 3 bit 16 must also match, and
            // a difference is reported as 67 too.
            if (32 == (zafmbi[zafmbiofs + zwoffs0 + 1] & 32))
             {
                if ((zafmbi[zafmbiofs + 3] & 16) != (zwafmb2[zwafmb2ofs + 3] & 16)
                    )
                 {
                     return 67;
                 }
            }

            // Area byte 2 bits 4 and 1 report 68 and 69.
            if ((zafmbi[zafmbiofs + zwoffs0 + 2] & 4)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 2] & 4))
            {
                return 68;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 2] & 1)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 2] & 1))
            {
                return 69;
            }

            // Area byte 3 bits 128, 32, 16, 8 and 4 report 70 through 74.
            if ((zafmbi[zafmbiofs + zwoffs0 + 3] & 128)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 3] & 128))
            {
                return 70;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 3] & 32)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 3] & 32))
            {
                return 71;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 3] & 16)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 3] & 16))
            {
                return 72;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 3] & 8)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 3] & 8))
            {
                return 73;
            }

            if ((zafmbi[zafmbiofs + zwoffs0 + 3] & 4)
                != (zwafmb2[zwafmb2ofs + zwoffs1 + 3] & 4))
            {
                return 74;
            }

            // Area bytes 4-7, the same field yspssqchk compares, are checked last and report 66.
            if ((zafmbi[zafmbiofs + zwoffs0 + 4] != zwafmb2[zwafmb2ofs + zwoffs1 + 4])
                || (zafmbi[zafmbiofs + zwoffs0 + 5] != zwafmb2[zwafmb2ofs + zwoffs1 + 5])
                || (zafmbi[zafmbiofs + zwoffs0 + 6] != zwafmb2[zwafmb2ofs + zwoffs1 + 6])
                || (zafmbi[zafmbiofs + zwoffs0 + 7] != zwafmb2[zwafmb2ofs + zwoffs1 + 7]))
            {
                return 66;	
            }

            return 0;
        }

        /// <summary>
        /// Takes an ILI, forwards to the LIA overload through ILILIAA, and always returns 0.
        /// </summary>
        public static int JMP5EXFL(
            ILI zaili,
            int zafunccd,
            byte[] zafmbi,
            int[] zafmbiofs,
            int zafmbiofnum,
            int zafmbnum,
            FMB1cm[] zafmbe,
            Object[] zarecord)
        {
            JMP5EXFL(zaili.ILILIAA,
                zafunccd,
                zafmbi,
                zafmbiofs,
                zafmbiofnum,
                zafmbnum,
                zafmbe,
                zarecord);
            return 0;
        }

        /// <summary>
        /// Resolves zafmbnum external files to shared objects. For each descriptor it reads the
        /// file name, finds or creates its FMBE in the table chosen by zafunccd, and returns that
        /// FMBE's fmefmb1 in zafmbe[i] and its record block in zarecord[i]. Every caller naming the
        /// same file therefore gets the same objects, made from the first descriptor seen for that
        /// name.
        /// </summary>
        public static int JMP5EXFL(
            LIA zalia,
            int zafunccd,
            byte[] zafmbi,
            int[] zafmbiofs,
            int zafmbiofnum,
            int zafmbnum,
            FMB1cm[] zafmbe,
            Object[] zarecord)
        {
            // The code given to each new FMBE: 4 for function code 0 and 5 for function code 1.
            int zwcd = 0;
            Hashtable zwexfl = null;

            // The static lock is taken before the try and released in the finally with the same
            // second argument 2, so a failure inside the loop still releases it. Function code 0
            // takes no lock.
            if (ZCMEXF == zafunccd)
            {
                StaticLock.JMP1SSYC(zalia.LIAPCBA, 1, 2);
            }

            try
            {
                switch (zafunccd)
                {
                    case ZCEXFL:
                        zwcd = 4;
                        // The table is created on first use and kept in RCBWEXFL for later calls.
                        // With no control block the call abends with 9999, and zwexfl stays null.
                        RCB zwrcb = Management.JMP1GRCB(1);
                        if (null != zwrcb)
                        {
                            if (null == zwrcb.RCBWEXFL)
                            {
                                zwrcb.RCBWEXFL = new Hashtable();
                            }
                            zwexfl = zwrcb.RCBWEXFL;
                        }
                        else
                        {
                            Abend.JMP1ABND(zalia.LIAPCBA, 9999, (string)null);
                        }
                        break;

                    case ZCMEXF:
                        zwcd = 5;
                        // The table is created on first use and kept in PCBWEXFL, while the static
                        // lock taken above is held.
                        if (null == zalia.LIAPCBA.PCBWEXFL)
                        {
                            zalia.LIAPCBA.PCBWEXFL = new System.Collections.Hashtable();
                        }
                        zwexfl = zalia.LIAPCBA.PCBWEXFL;
                        break;

                    default:
                        // Any function code other than 0 or 1 abends with 9999 before the loop.
                        Abend.JMP1ABND(zalia.LIAPCBA, 9999, (string)null);
                        break;
                }

                for (int i = 0; i < zafmbnum; i++)
                {
                    // Descriptor bytes 16-17 give the 16-bit offset of the file name and bytes
                    // 20-23 its 32-bit length. With offset 48 and length 8, the 8 bytes from
                    // zwofs+48 are decoded with LIAENCODING_X.
                    int zwofs = zafmbiofs[zafmbiofnum + i];
                    int zwof0 = BitConverter.ToInt16(zafmbi, zwofs + 16);
                    int zwlen = BitConverter.ToInt32(zafmbi, zwofs + 20);
                    string zwflnm = zalia.LIAENCODING_X.GetString(
                        zafmbi, zwofs + zwof0, zwlen);
                    FMBE zwfmbe;
                    // The decoded string is the table key, so two descriptors share a file only if
                    // their names decode to the same string.
                    if (zwexfl.ContainsKey(zwflnm))
                    {
                        zwfmbe = (FMBE)zwexfl[zwflnm];
                        // A name seen before has its new descriptor checked against the stored
                        // FMBE. A mismatch abends inside yfmbechk, and its return value is not
                        // used here.
                        yfmbechk(zalia, zwfmbe, zafmbi, zwofs, zwflnm, zafunccd);
                    }
                    else
                    {
                        // A new name gets an FMBE built from this descriptor. Add cannot meet a
                        // duplicate key here, because ContainsKey has just been checked.
                        zwfmbe = new FMBE(zalia, zafmbi, zwofs, zwcd);
                        zwexfl.Add(zwflnm, zwfmbe);
                        // Under function code 1 the mutex is registered once, when the file is
                        // first created; later lookups reuse it.
                        if (ZCMEXF == zafunccd)
                        {
                            DynamicLock.JMP1DSYC(zalia.LIAPCBA,
                                1, ref zwfmbe.fmefmb1.fm1mutex);
                        }
                     }

                    // Both outputs come from the stored FMBE, not from this descriptor, so the
                    // first registration decides what every later caller gets.
                    zafmbe[i] = zwfmbe.fmefmb1;
                    zarecord[i] = zwfmbe.fmefmb1.fm1record.Block;
                }
            }

            finally
            {
                // Only function code 1 took the lock, so only it releases it here, with request 3.
                if (ZCMEXF == zafunccd)
                {
                    StaticLock.JMP1SSYC(zalia.LIAPCBA, 3, 2);
                }

            }

            // Always 0; mismatches and bad function codes are reported only through Abend.
            return 0;
        }
    }
}
