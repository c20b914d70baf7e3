/*
 * Finds, by binary search, the entry of a table with fixed-length entries inside a byte block
 * whose keys all equal the caller's comparison values. A setup pass decodes each ComparisonInfo
 * into a ZVLIST descriptor (flags, kinds, displacement, lengths, comparison view). For each key it
 * also picks a comparison family and a concrete routine into a ZSSRSTCK, so these choices are made
 * once rather than on every probe. The probe loop then compares the keys in order at each
 * midpoint. The first unequal key, together with its order bit, decides which half of the range is
 * dropped. Scratch buffers declared at method start are shared by all keys and probes, and each
 * routine refills the bytes it compares.
 */
namespace Pelvitia.COBOL.Runtime.Nucleus
{
    using System;
    using Pelvitia.COBOL.Runtime.ProgramControl;

    /// <summary>
    /// Contains the runtime JMP2SALL search.
    /// </summary>
    public sealed partial class SearchAll
    {
        /// <summary>
        /// Binary search over zalitmnm entries of zalitmln bytes each, starting at zaltblad.Offset.
        /// Every key in zalkeyif is compared in order, and the first key that differs decides the
        /// direction. Returns 0 and sets zalidxad to the matching entry's byte offset from
        /// zaltblad.Offset, or returns -1 when nothing matches. Example: with zalitmln 20 and a
        /// match at entry 3, zalidxad is 60.
        /// </summary>
        public static int JMP2SALL(ILI zaili, COBOLData zaltblad, int zalitmln, int zalitmnm, int zalkeynm, out int zalidxad, ComparisonInfo[] zalkeyif)
        {
            // zensaku holds the value handed back to the caller. Every return path sets it to 0
            // for a match or to -1 for no match, so those are the only two results the method
            // produces.
            int zensaku;
            // zlow and zhigh bound the inclusive range of entry indexes not yet ruled out. Both
            // count entries, not bytes. The loop keeps probing while zhigh is at least zlow, and
            // each probe moves one of them past the midpoint.
            int zhigh;
            int zlow;
            int zwork1;
            // zmov1 is an absolute position inside zaltblad.Block that already includes
            // zaltblad.Offset. Every key read adds that key's zvkkdisp to it, and a match
            // subtracts the Offset again before reporting.
            int zmov1;
            // zidx1 is the entry index being probed. It always lies between zlow and zhigh because
            // it is their floor midpoint.
            int zidx1;
            // zrcomp receives the raw result of a byte compare or a helper comparison. zresult
            // holds the normalized outcome for the current key and probe: -1 when the table entry
            // is lower, 1 when it is higher, 0 when equal.
            int zrcomp;
            int zresult;
            // zdeccnv marks a key whose comparison is deferred to the packed-decimal conversion
            // block that follows the family switch. Family 1, and family 3 with routines 13 or 19,
            // set it.
            bool zdeccnv;
            short zcomp;
            int zworkh;
            int zworkdc;
            byte zdeccom;
            byte zsmycom;
            // zsmyidb is the table-side work buffer for the byte-wise families 4 to 7. It is
            // reused for every key and probe without being cleared. Each routine therefore writes
            // the key bytes, and any space padding, over the full length it then compares.
            byte[] zsmyidb = new byte[256];
            byte zworkbu;
            byte zworkbu2;
            byte zworkex1;
            byte zworkex2;
            byte zworkret = 0;
            int zworktm = 0;
            int zsmybin;
            int zautoctl;
            int zautoctr;
            int zcmplen = 0;
            int zsmyfrst;
            float zsmysf;
            float zworksf;
            double zsmyhf;
            double zworkhf;
            // zseibd is the comparison-side twin of zsmyidb. The caller's comparison data is
            // copied into it on every probe, then padded with spaces when the table key is the
            // longer side.
            var zseibd = new byte[256];
            // zalcwkz receives a raw copy of a kind 12 key on the conversion path. Its sign is
            // rewritten into the zone of one digit byte, either by forcing C or D or through the
            // conversion helpers, and the packing loop then reads it.
            var zalcwkz = new byte[19];
            // zalkpct holds one record per key, filled during setup and read on every probe. It
            // carries the order flag zsyodr, the comparison family zscompar and the routine
            // zsprcomp. For kind 12 keys it also carries what SetConvertInfoEDID stores, including
            // the layout zscnvret.
            var zalkpct = new ZSSRSTCK[zalkeynm];
            // zspek holds the decoded descriptor for each key: order and sign flag bytes, key and
            // comparison kinds, key displacement, decimal count, key length, and the comparison
            // data view together with its length.
            var zspek = new ZVLIST[zalkeynm];
            // zspekc is one BinaryCompArea passed to CompareBinary for every family 0 key on every
            // probe.
            var zspekc = new BinaryCompArea();
            // zwarea views the binary key that is handed to InternalFloating. It first points into
            // the table, and the length switch redirects it to zbdtwk whenever the key is copied
            // for byte reversal or widening.
            COBOLData zwarea = default(COBOLData);
            // zbdtwk holds a binary key copied out of the table so that it can be put low byte
            // first and widened to 2, 4 or 8 bytes. Eight bytes is enough for the longest key
            // length the switch handles.
            var zbdtwk = new byte[8];
            // zwork assembles four bytes that BitConverter turns into the int zworkh, which is
            // then cast to NumericInfo. The first two bytes always hold the key's decimal count.
            byte[] zwork = new byte[4];
            // zdec views packed-decimal bytes for InternalFloating or idif. These are either the
            // key in place in the table or a rebuilt copy in zsmyauxd.
            var zdec = default(COBOLData);
            // zalcwa is scratch space for the one-byte left shift of layout 4. Copying out to a
            // second buffer and back means source and target never overlap.
            var zalcwa = new byte[18];
            // zsmyauxd and zsmyauxe hold right-aligned 16-byte packed values, for the table key
            // and the comparison data respectively. Both are zeroed before use, so a shorter value
            // carries leading zero bytes and both sides have equal width.
            var zsmyauxd = new byte[16];
            var zsmyauxe = new byte[16];
            // zpea views an external floating key in place in the table for the ExternalFloating
            // conversion.
            COBOLData zpea = default(COBOLData);
            // The out parameter is set before any return can happen. A not-found result therefore
            // also leaves 0, the same value a match at entry 0 produces. Callers must test the
            // return value rather than zalidxad.
            zalidxad = 0;

            // An empty or negative entry count cannot match, so it returns "not found" before the
            // key table is read.
            if (zalitmnm <= 0)
            {
                zensaku = -1;
                return zensaku;
            }

            /* Save the arguments in my storage */
            for (zsmyfrst = 0; zsmyfrst < zalkeynm; zsmyfrst++)
            {
                // Each key gets its own ZSSRSTCK, so the family and routine chosen below stay
                // attached to that key for every probe of the search.
                zalkpct[zsmyfrst] = new ZSSRSTCK();

                // Attribute packs four bytes in little-endian order: key order flags, sign flags,
                // key data kind, and comparison data kind.
                byte[] zconv = BitConverter.GetBytes(zalkeyif[zsmyfrst].Attribute);
                // For example, an Attribute of 0x110C0080 yields order byte 0x80, sign flags 0x00,
                // key kind 12 and comparison kind 17. That combination later selects family 3
                // routine 19 and calls SetConvertInfoEDID.
                zspek[zsmyfrst].zvkkyodr = zconv[0];
                zspek[zsmyfrst].zvksignf = zconv[1];
                zspek[zsmyfrst].zvkkkind = zconv[2];
                zspek[zsmyfrst].zvkckind = zconv[3];
                // zvkkdisp is the key's byte position inside each entry. It is added to the entry
                // address zmov1 on every read of this key.
                zspek[zsmyfrst].zvkkdisp = zalkeyif[zsmyfrst].KeyDisplace;
                // KeyInfo packs the decimal-place count in its low 16 bits and the key length in
                // its high 16 bits.
                zconv = BitConverter.GetBytes(zalkeyif[zsmyfrst].KeyInfo);
                // For example, KeyInfo 0x00050002 gives a decimal count of 2 and a key length of 5
                // bytes.
                zspek[zsmyfrst].zvkkdecn = BitConverter.ToInt16(zconv, 0);
                zspek[zsmyfrst].zvkklen = BitConverter.ToInt16(zconv, 2);
                // The comparison length is taken from the full Length of the caller's
                // ComparisonData, so that view must cover exactly the search value. The view
                // itself is kept and read again on every probe, not copied once.
                zspek[zsmyfrst].zvkcadr = zalkeyif[zsmyfrst].ComparisonData;
                zspek[zsmyfrst].zvkclen = zalkeyif[zsmyfrst].ComparisonData.Length;

                // Only bit 0x80 of the order byte is used here to choose ascending or descending.
                // Other bits of zvkkyodr are tested later during binary conversion.
                if ((zspek[zsmyfrst].zvkkyodr & 0x80) != 0)
                {
                    zalkpct[zsmyfrst].zsyodr = 1;
                }
                else
                {
                    zalkpct[zsmyfrst].zsyodr = 0;
                }

                // This setup pass picks a comparison family (zscompar) and a concrete routine
                // (zsprcomp) for each key once. The search loop can then dispatch without
                // re-deriving types on every probe.
                if ((zspek[zsmyfrst].zvkkkind == 12) && (zspek[zsmyfrst].zvkckind == 8))
                {
                    // Key kind 12 against comparison kind 8 is family 1. On each probe the key is
                    // rebuilt as packed decimal in the conversion block. Routine 9 is neither 13
                    // nor 19, so the rebuilt key is then compared with CompareInternalDecimal.
                    zalkpct[zsmyfrst].zscompar = 1;
                    zalkpct[zsmyfrst].zsprcomp = 9;
                    // SetConvertInfoEDID is called for every kind 12 key that can reach the
                    // conversion block: here, and for routines 19 and 13 below. zscnvret is
                    // therefore always set before that block reads it.
                    SetConvertInfoEDID(zaili, zspek[zsmyfrst], zalkpct[zsmyfrst]);
                }
                else if ((zspek[zsmyfrst].zvkkkind == 1 && zspek[zsmyfrst].zvkckind == 1) || (zspek[zsmyfrst].zvkkkind == 1 && zspek[zsmyfrst].zvkckind == 2) || (zspek[zsmyfrst].zvkkkind == 2 && zspek[zsmyfrst].zvkckind == 2))
                {
                    // Family 0 passes the raw table key to CompareBinary, which learns the length
                    // pairing from zsprcomp. This branch covers key kind 1 against comparison
                    // kinds 1 or 2, and key kind 2 against comparison kind 2.
                    zalkpct[zsmyfrst].zscompar = 0;
                    if ((zspek[zsmyfrst].zvkklen == 2) && (zspek[zsmyfrst].zvkclen == 2))
                    {
                        // Routines 0 to 8 cover the nine pairings of 2, 4 and 8 byte lengths,
                        // numbered by key length and then comparison length. For example, key 4
                        // against comparison 8 is routine 5.
                        zalkpct[zsmyfrst].zsprcomp = 0;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 2) && (zspek[zsmyfrst].zvkclen == 4))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 1;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 2) && (zspek[zsmyfrst].zvkclen == 8))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 2;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 4) && (zspek[zsmyfrst].zvkclen == 2))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 3;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 4) && (zspek[zsmyfrst].zvkclen == 4))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 4;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 4) && (zspek[zsmyfrst].zvkclen == 8))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 5;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 8) && (zspek[zsmyfrst].zvkclen == 2))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 6;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 8) && (zspek[zsmyfrst].zvkclen == 4))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 7;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 8) && (zspek[zsmyfrst].zvkclen == 8))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 8;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 1) && (zspek[zsmyfrst].zvkclen == 1))
                    {
                        // Routines 53 to 107 cover the remaining pairings in which either length
                        // is 1, 3, 5, 6 or 7. They follow the same key-then-comparison order and
                        // skip pairs already numbered 0 to 8. For example, key 3 against
                        // comparison 5 is routine 70.
                        zalkpct[zsmyfrst].zsprcomp = 53;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 1) && (zspek[zsmyfrst].zvkclen == 2))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 54;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 1) && (zspek[zsmyfrst].zvkclen == 3))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 55;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 1) && (zspek[zsmyfrst].zvkclen == 4))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 56;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 1) && (zspek[zsmyfrst].zvkclen == 5))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 57;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 1) && (zspek[zsmyfrst].zvkclen == 6))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 58;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 1) && (zspek[zsmyfrst].zvkclen == 7))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 59;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 1) && (zspek[zsmyfrst].zvkclen == 8))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 60;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 2) && (zspek[zsmyfrst].zvkclen == 1))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 61;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 2) && (zspek[zsmyfrst].zvkclen == 3))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 62;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 2) && (zspek[zsmyfrst].zvkclen == 5))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 63;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 2) && (zspek[zsmyfrst].zvkclen == 6))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 64;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 2) && (zspek[zsmyfrst].zvkclen == 7))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 65;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 3) && (zspek[zsmyfrst].zvkclen == 1))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 66;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 3) && (zspek[zsmyfrst].zvkclen == 2))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 67;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 3) && (zspek[zsmyfrst].zvkclen == 3))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 68;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 3) && (zspek[zsmyfrst].zvkclen == 4))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 69;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 3) && (zspek[zsmyfrst].zvkclen == 5))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 70;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 3) && (zspek[zsmyfrst].zvkclen == 6))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 71;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 3) && (zspek[zsmyfrst].zvkclen == 7))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 72;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 3) && (zspek[zsmyfrst].zvkclen == 8))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 73;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 4) && (zspek[zsmyfrst].zvkclen == 1))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 74;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 4) && (zspek[zsmyfrst].zvkclen == 3))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 75;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 4) && (zspek[zsmyfrst].zvkclen == 5))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 76;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 4) && (zspek[zsmyfrst].zvkclen == 6))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 77;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 4) && (zspek[zsmyfrst].zvkclen == 7))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 78;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 5) && (zspek[zsmyfrst].zvkclen == 1))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 79;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 5) && (zspek[zsmyfrst].zvkclen == 2))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 80;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 5) && (zspek[zsmyfrst].zvkclen == 3))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 81;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 5) && (zspek[zsmyfrst].zvkclen == 4))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 82;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 5) && (zspek[zsmyfrst].zvkclen == 5))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 83;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 5) && (zspek[zsmyfrst].zvkclen == 6))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 84;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 5) && (zspek[zsmyfrst].zvkclen == 7))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 85;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 5) && (zspek[zsmyfrst].zvkclen == 8))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 86;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 6) && (zspek[zsmyfrst].zvkclen == 1))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 87;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 6) && (zspek[zsmyfrst].zvkclen == 2))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 88;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 6) && (zspek[zsmyfrst].zvkclen == 3))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 89;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 6) && (zspek[zsmyfrst].zvkclen == 4))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 90;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 6) && (zspek[zsmyfrst].zvkclen == 5))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 91;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 6) && (zspek[zsmyfrst].zvkclen == 6))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 92;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 6) && (zspek[zsmyfrst].zvkclen == 7))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 93;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 6) && (zspek[zsmyfrst].zvkclen == 8))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 94;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 7) && (zspek[zsmyfrst].zvkclen == 1))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 95;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 7) && (zspek[zsmyfrst].zvkclen == 2))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 96;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 7) && (zspek[zsmyfrst].zvkclen == 3))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 97;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 7) && (zspek[zsmyfrst].zvkclen == 4))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 98;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 7) && (zspek[zsmyfrst].zvkclen == 5))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 99;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 7) && (zspek[zsmyfrst].zvkclen == 6))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 100;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 7) && (zspek[zsmyfrst].zvkclen == 7))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 101;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 7) && (zspek[zsmyfrst].zvkclen == 8))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 102;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 8) && (zspek[zsmyfrst].zvkclen == 1))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 103;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 8) && (zspek[zsmyfrst].zvkclen == 3))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 104;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 8) && (zspek[zsmyfrst].zvkclen == 5))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 105;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 8) && (zspek[zsmyfrst].zvkclen == 6))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 106;
                    }
                    else if ((zspek[zsmyfrst].zvkklen == 8) && (zspek[zsmyfrst].zvkclen == 7))
                    {
                        zalkpct[zsmyfrst].zsprcomp = 107;
                    }
                }
                else if ((zspek[zsmyfrst].zvkkkind == 8) && (zspek[zsmyfrst].zvkckind == 8))
                {
                    // Kind 8 against kind 8 is family 2. Both sides are treated as packed decimal,
                    // right-aligned into zsmyauxd and zsmyauxe, and compared with
                    // CompareInternalDecimal.
                    zalkpct[zsmyfrst].zscompar = 2;
                    zalkpct[zsmyfrst].zsprcomp = 10;
                }
                else
                {
                    // Comparison data of kind 17 is compared as a double, and kind 16 as a single
                    // float. Both use zscompar 3. The table key kind selects how the entry is
                    // turned into a floating value.
                    if (zspek[zsmyfrst].zvkckind == 17)
                    {
                        // For comparison kind 17, the key kind picks how the entry becomes a
                        // double. Binary kinds 1 and 2 go through InternalFloating as routine 17,
                        // and packed kind 8 as routine 18. Kind 28 goes through ExternalFloating
                        // as routine 20. Kinds 16 and 17 are read directly as routines 21 and 22,
                        // and kind 12 defers to the conversion block and idif as routine 19.
                        zalkpct[zsmyfrst].zscompar = 3;
                        switch (zspek[zsmyfrst].zvkkkind)
                        {
                            case 1: zalkpct[zsmyfrst].zsprcomp = 17; break;
                            case 2: zalkpct[zsmyfrst].zsprcomp = 17; break;
                            case 8: zalkpct[zsmyfrst].zsprcomp = 18; break;
                            case 17: zalkpct[zsmyfrst].zsprcomp = 22; break;
                            case 16: zalkpct[zsmyfrst].zsprcomp = 21; break;
                            case 12: zalkpct[zsmyfrst].zsprcomp = 19;
                                SetConvertInfoEDID(zaili, zspek[zsmyfrst], zalkpct[zsmyfrst]); break;
                            case 28: zalkpct[zsmyfrst].zsprcomp = 20; break;
                        }
                    }
                    else if (zspek[zsmyfrst].zvkckind == 16)
                    {
                        // Comparison kind 16 mirrors the list above with routines 11 to 16. The
                        // pairs 11/17, 12/18, 13/19 and 14/20 share code in the probe loop and
                        // differ only in whether the comparison value is read as a single or a
                        // double.
                        zalkpct[zsmyfrst].zscompar = 3;
                        switch (zspek[zsmyfrst].zvkkkind)
                        {
                            case 1: zalkpct[zsmyfrst].zsprcomp = 11; break;
                            case 2: zalkpct[zsmyfrst].zsprcomp = 11; break;
                            case 8: zalkpct[zsmyfrst].zsprcomp = 12; break;
                            case 17: zalkpct[zsmyfrst].zsprcomp = 16; break;
                            case 16: zalkpct[zsmyfrst].zsprcomp = 15; break;
                            case 12: zalkpct[zsmyfrst].zsprcomp = 13;
                                SetConvertInfoEDID(zaili, zspek[zsmyfrst], zalkpct[zsmyfrst]); break;
                            case 28: zalkpct[zsmyfrst].zsprcomp = 14; break;
                        }
                    }
                    else if ((zaili.ILILIAA.LIAZWB) && (zspek[zsmyfrst].zvkkkind == 12) && ((zspek[zsmyfrst].zvksignf & 8) != 0) && (zspek[zsmyfrst].zvkckind != 192) && (zaili.ILILIAA.LIAPCSA != null) &&
                        zspek[zsmyfrst].zvkkkind != 132 &&
                        zspek[zsmyfrst].zvkkkind != 148 &&
                        zspek[zsmyfrst].zvkckind != 132 &&
                        zspek[zsmyfrst].zvkckind != 148)
                    {
                        // Family 7 takes kind 12 keys with sign flag 8 when LIAZWB is on, the
                        // comparison kind is not 192, LIAPCSA is present and no side is kind 132
                        // or 148. Its routines 41 to 52 copy and pad exactly as family 4 routines
                        // 23 to 34, each numbered 18 higher. They then run ConvertPCS before the
                        // byte compare.
                        zalkpct[zsmyfrst].zscompar = 7;
                        // Sign flag 2 marks a separate sign byte. The digit part is then one byte
                        // shorter, so lengths are compared using zvkklen - 1. Flag 4 chooses
                        // whether the sign is leading or trailing.
                        if ((zspek[zsmyfrst].zvksignf & 2) != 0)
                        {
                            // With flag 2 set, flag 4 clear selects routines 41 to 43, which copy
                            // from the key's first byte and leave off its last. Flag 4 set selects
                            // 44 to 46, which start copying one byte in.
                            if ((zspek[zsmyfrst].zvksignf & 4) == 0)
                            {
                                // The length relation picks a routine that pads the shorter side
                                // with spaces. For example, key 6 with a separate sign against
                                // comparison data of 5 gives equal lengths and routine 41.
                                if ((zspek[zsmyfrst].zvkklen - 1) < zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 42;
                                }
                                else if ((zspek[zsmyfrst].zvkklen - 1) > zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 43;
                                }
                                else
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 41;
                                }
                            }
                            else
                            {
                                if ((zspek[zsmyfrst].zvkklen - 1) < zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 45;
                                }
                                else if ((zspek[zsmyfrst].zvkklen - 1) > zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 46;
                                }
                                else
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 44;
                                }
                            }
                        }
                        else
                        {
                            // With flag 2 clear, the sign shares a digit byte. Routines 47 to 49
                            // clear it from the last byte, and 50 to 52 from the first. The full
                            // key length is compared because no byte holds only the sign.
                            if ((zspek[zsmyfrst].zvksignf & 4) == 0)
                            {
                                if (zspek[zsmyfrst].zvkklen < zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 48;
                                }
                                else if (zspek[zsmyfrst].zvkklen > zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 49;
                                }
                                else
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 47;
                                }
                            }
                            else
                            {
                                if (zspek[zsmyfrst].zvkklen < zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 51;
                                }
                                else if (zspek[zsmyfrst].zvkklen > zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 52;
                                }
                                else
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 50;
                                }
                            }
                        }
                    }
                    else if ((zaili.ILILIAA.LIAZWB) && (zspek[zsmyfrst].zvkkkind == 12) && ((zspek[zsmyfrst].zvksignf & 8) != 0) && (zspek[zsmyfrst].zvkckind != 192))
                    {
                        // This is the family 7 test without the LIAPCSA and national-kind
                        // conditions, so it is reached only when one of those fails. Family 4
                        // copies and pads like family 7 but compares the raw bytes with no
                        // ConvertPCS step.
                        zalkpct[zsmyfrst].zscompar = 4;
                        if ((zspek[zsmyfrst].zvksignf & 2) != 0)
                        {
                            if ((zspek[zsmyfrst].zvksignf & 4) == 0)
                            {
                                if ((zspek[zsmyfrst].zvkklen - 1) < zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 24;
                                }
                                else if ((zspek[zsmyfrst].zvkklen - 1) > zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 25;
                                }
                                else
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 23;
                                }
                            }
                            else
                            {
                                if ((zspek[zsmyfrst].zvkklen - 1) < zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 27;
                                }
                                else if ((zspek[zsmyfrst].zvkklen - 1) > zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 28;
                                }
                                else
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 26;
                                }
                            }
                        }
                        else
                        {
                            if ((zspek[zsmyfrst].zvksignf & 4) == 0)
                            {
                                if (zspek[zsmyfrst].zvkklen < zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 30;
                                }
                                else if (zspek[zsmyfrst].zvkklen > zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 31;
                                }
                                else
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 29;
                                }
                            }
                            else
                            {
                                if (zspek[zsmyfrst].zvkklen < zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 33;
                                }
                                else if (zspek[zsmyfrst].zvkklen > zspek[zsmyfrst].zvkclen)
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 34;
                                }
                                else
                                {
                                    zalkpct[zsmyfrst].zsprcomp = 32;
                                }
                            }
                        }
                    }
                    else if ((zaili.ILILIAA.LIAPCSA != null) &&
                             zspek[zsmyfrst].zvkkkind != 132 &&
                             zspek[zsmyfrst].zvkkkind != 148 &&
                             zspek[zsmyfrst].zvkckind != 132 &&
                             zspek[zsmyfrst].zvkckind != 148)
                    {
                        // Reached when a key is not sent to family 7 or 4 and LIAPCSA is present
                        // with no national kind on either side. Family 5 pads the shorter side
                        // with spaces, runs ConvertPCS and compares bytes. Routine 35 is equal
                        // lengths, 36 is a shorter key and 37 a longer key.
                        zalkpct[zsmyfrst].zscompar = 5;
                        if (zspek[zsmyfrst].zvkklen < zspek[zsmyfrst].zvkclen)
                        {
                            zalkpct[zsmyfrst].zsprcomp = 36;
                        }
                        else if (zspek[zsmyfrst].zvkklen > zspek[zsmyfrst].zvkclen)
                        {
                            zalkpct[zsmyfrst].zsprcomp = 37;
                        }
                        else
                        {
                            zalkpct[zsmyfrst].zsprcomp = 35;
                        }
                    }
                    else
                    {
                        // Family 6 is the fallback for everything not matched above. It compares
                        // bytes with no ConvertPCS step. Routine 38 is equal lengths, 39 a shorter
                        // key and 40 a longer key, the same pattern as family 5.
                        zalkpct[zsmyfrst].zscompar = 6;
                        if (zspek[zsmyfrst].zvkklen < zspek[zsmyfrst].zvkclen)
                        {
                            zalkpct[zsmyfrst].zsprcomp = 39;
                        }
                        else if (zspek[zsmyfrst].zvkklen > zspek[zsmyfrst].zvkclen)
                        {
                            zalkpct[zsmyfrst].zsprcomp = 40;
                        }
                        else
                        {
                            zalkpct[zsmyfrst].zsprcomp = 38;
                        }
                    }
                }
            }

            /* prepare for seaching by binary serach */
            zlow = 0;
            // Both ends of the range are inclusive. With 5 entries the range starts as 0 to 4, and
            // the first probe is entry 2.
            zhigh = zalitmnm - 1;
            // A do-while is enough here. The early return above guarantees at least one entry, so
            // the first midpoint is always a valid index.
            do
            {
                // Midpoint of the current range. For zlow 4 and zhigh 9 the midpoint is 6. The sum
                // cannot overflow for any realistic entry count.
                zidx1 = (zhigh + zlow) / 2;
                // Byte address of the probed entry inside zaltblad.Block. With Offset 100, zidx1 6
                // and zalitmln 20, the address is 220. The zvkkdisp values are added to this
                // address to reach each key.
                zmov1 = zaltblad.Offset + (zidx1 * zalitmln); /* it's index addr */
                // zresult is cleared for each probe, so a difference found at the previous
                // midpoint cannot carry over into this one.
                zresult = 0;
                // Keys are compared in the order given, so the first key is most significant and
                // later keys only break ties.
                for (zsmyfrst = 0; zsmyfrst < zalkeynm; zsmyfrst++)
                {
                    // zdeccnv is cleared per key, so the conversion block below runs only for the
                    // key whose family asked for it.
                    zdeccnv = false;
                    // Setup gives every key a family from 0 to 7, and each of those values has a
                    // case here, so every key enters exactly one comparison branch.
                    switch (zalkpct[zsmyfrst].zscompar)
                    {
                        case 6: /* other comparing */
                            // Kinds 132 and 148 hold two-byte units whose bytes are swapped into
                            // the work buffers. A byte-wise compare then orders them as big-endian
                            // code units.
                            if ((zspek[zsmyfrst].zvkkkind == 132 || zspek[zsmyfrst].zvkkkind == 148) && (zspek[zsmyfrst].zvkckind == 132 || zspek[zsmyfrst].zvkckind == 148))
                            {
                                // zwork1 is the absolute start of this key in the table. The swap
                                // loop advances two bytes at a time. For example, stored units 41
                                // 00 42 00 land in zsmyidb as 00 41 00 42.
                                zwork1 = (int)(zmov1 + zspek[zsmyfrst].zvkkdisp);
                                for (zsmybin = 0; zsmybin < zspek[zsmyfrst].zvkklen; zsmybin += 2)
                                {
                                    zsmyidb[zsmybin] = zaltblad.Block[zwork1 + zsmybin + 1];
                                    zsmyidb[zsmybin + 1] = zaltblad.Block[zwork1 + zsmybin];
                                }

                                // The comparison data is swapped the same way from its own block
                                // and offset, so both buffers are in matching byte order before
                                // the compare.
                                zwork1 = zspek[zsmyfrst].zvkcadr.Offset;
                                for (zsmybin = 0; zsmybin < zspek[zsmyfrst].zvkclen; zsmybin += 2)
                                {
                                    zseibd[zsmybin] = zspek[zsmyfrst].zvkcadr.Block[zwork1 + zsmybin + 1];
                                    zseibd[zsmybin + 1] = zspek[zsmyfrst].zvkcadr.Block[zwork1 + zsmybin];
                                }
                            }
                            else
                            {
                                // Other kinds are compared as raw bytes. Both sides are copied
                                // into fixed 256-byte buffers, so key and comparison lengths must
                                // not exceed 256.
                                ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                            }

                            // Only the shorter side is padded. Routine 39 extends the table key,
                            // routine 40 extends the comparison data, and routine 38 leaves both
                            // as copied.
                            switch (zalkpct[zsmyfrst].zsprcomp)
                            {
                                case 39:
                                    // The shorter table key is padded up to the comparison length.
                                    // Two-byte kinds use the national blank from LIABLKN,
                                    // byte-swapped only when both sides are swapped. Single-byte
                                    // kinds use 0x20.
                                    zworktm = zspek[zsmyfrst].zvkclen - zspek[zsmyfrst].zvkklen;
                                    if (zspek[zsmyfrst].zvkkkind == 132 || zspek[zsmyfrst].zvkkkind == 148)
                                    {
                                        if (zspek[zsmyfrst].zvkckind == 132 || zspek[zsmyfrst].zvkckind == 148)
                                        {
                                            for (zsmybin = 0; zsmybin < zworktm; zsmybin += 2)
                                            {
                                                // The blank pair is written in swapped order to
                                                // match the swapped key bytes. For key 4 and
                                                // comparison 8, zworktm is 4, and two blank units
                                                // fill zsmyidb[4] to zsmyidb[7].
                                                zsmyidb[zspek[zsmyfrst].zvkklen + zsmybin] = zaili.ILILIAA.LIABLKN[1];
                                                zsmyidb[zspek[zsmyfrst].zvkklen + zsmybin + 1] = zaili.ILILIAA.LIABLKN[0];
                                            }
                                        }
                                        else
                                        {
                                            for (zsmybin = 0; zsmybin < zworktm; zsmybin += 2)
                                            {
                                                // Here the key is national but the comparison data
                                                // is not. The key was copied raw rather than
                                                // swapped, so the blank goes in its stored byte
                                                // order.
                                                zsmyidb[zspek[zsmyfrst].zvkklen + zsmybin] = zaili.ILILIAA.LIABLKN[0];
                                                zsmyidb[zspek[zsmyfrst].zvkklen + zsmybin + 1] = zaili.ILILIAA.LIABLKN[1];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For example, key 3 against comparison 6 sets zsmyidb[3]
                                        // to zsmyidb[5] to 0x20.
                                        ByteBlock.Set(zsmyidb, zspek[zsmyfrst].zvkklen, 0x20, zworktm);
                                    }

                                    break;

                                case 40:
                                    // Routine 40 pads the comparison data with 0x20 whatever its
                                    // kind. Key 8 against comparison 5 fills zseibd[5] to
                                    // zseibd[7].
                                    zworktm = zspek[zsmyfrst].zvkklen - zspek[zsmyfrst].zvkclen;
                                    ByteBlock.Set(zseibd, zspek[zsmyfrst].zvkclen, 0x20, zworktm);
                                    break;

                                case 38: break; /* (dummy) */
                            }

                            // After padding, both buffers cover the longer of the two lengths. For
                            // example, key 5 and comparison 8 compare 8 bytes.
                            if (zspek[zsmyfrst].zvkklen >= zspek[zsmyfrst].zvkclen)
                            {
                                zcmplen = zspek[zsmyfrst].zvkklen;
                            }
                            else if (zspek[zsmyfrst].zvkklen < zspek[zsmyfrst].zvkclen)
                            {
                                zcmplen = zspek[zsmyfrst].zvkclen;
                            }

                            // Only the sign of the compare result matters, mapped to -1 or 1. A
                            // zero result leaves zresult at 0, so the loop goes on to the next
                            // key.
                            zrcomp = ByteBlock.Compare(zsmyidb, 0, zseibd, 0, zcmplen);
                            if (zrcomp < 0)
                            {
                                zresult = -1;
                            }
                            else if (zrcomp > 0)
                            {
                                zresult = 1;
                            }

                            break;

                        case 0: /* comparing with binary-fixed-point value */
                            // CompareBinary reads the key straight from the table at zmov1 and
                            // takes the length pairing from zsprcomp. Only exactly -1 or 1 count
                            // as a difference; any other return leaves this key treated as equal.
                            zrcomp = CompareBinary(zaili, zaltblad, zmov1, zspek[zsmyfrst], zalkpct[zsmyfrst], zspekc);
                            if (zrcomp == -1)
                            {
                                zresult = -1;
                            }
                            else if (zrcomp == 1)
                            {
                                zresult = 1;
                            }

                            break;

                        case 1: /* comparing with external-decimal value */
                            // External decimal is not compared here. It is converted to packed
                            // form after the switch, in the zdeccnv block.
                            zdeccnv = true;
                            break;

                        case 2: /* comparing internal-decimal */
                            // Both sides are right-aligned into zeroed 16-byte buffers so
                            // CompareInternalDecimal sees equal widths. Keys longer than 16 bytes
                            // would index below zero.
                            ByteBlock.Set(zsmyauxd, (byte)0, zsmyauxd.Length);
                            ByteBlock.Set(zsmyauxe, (byte)0, zsmyauxe.Length);
                            // Sign flag 2 clear means the key is already packed and is copied
                            // as-is. Otherwise each byte's nibbles are swapped into the next slot,
                            // which shifts the digits by half a byte.
                            if ((zspek[zsmyfrst].zvksignf & 0x02) == 0)
                            {
                                // A packed key is copied right to left so that its last byte lands
                                // in zsmyauxd[15]. For key bytes 12 34 5C, the buffer ends 00 12
                                // 34 5C.
                                zautoctl = zsmyauxd.Length - 1;
                                zworktm = zspek[zsmyfrst].zvkklen - 1;
                                while (zworktm >= 0)
                                {
                                    zsmyauxd[zautoctl] = zaltblad.Block[zmov1 + zspek[zsmyfrst].zvkkdisp + zworktm];
                                    zautoctl--;
                                    zworktm--;
                                }
                            }
                            else
                            {
                                // Each output byte takes one key byte's low nibble as its high
                                // half and the high nibble of the byte to its right as its low
                                // half. For key bytes F1 F2 F3 the loop writes 30, 2F and 1F from
                                // the right, leaving carry F. The buffer then ends 0F 1F 2F 30.
                                zautoctl = zsmyauxd.Length - 1;
                                zworkbu = 0;
                                zworktm = zspek[zsmyfrst].zvkklen - 1;
                                while (zworktm >= 0)
                                {
                                    zworkbu2 = (byte)(zaltblad.Block[zmov1 + zspek[zsmyfrst].zvkkdisp + zworktm] & 0x0f);
                                    zworkbu2 = (byte)(zworkbu2 << 4);
                                    zsmyauxd[zautoctl] = (byte)(zworkbu2 | zworkbu);
                                    zworkbu = (byte)(zaltblad.Block[zmov1 + zspek[zsmyfrst].zvkkdisp + zworktm] & 0xf0);
                                    zworkbu = (byte)(zworkbu >> 4);
                                    zautoctl--;
                                    zworktm--;
                                }

                                // A leftover high nibble from the first byte becomes its own
                                // leading byte, so no digit is lost when a sign nibble is added.
                                if (zworkbu != 0)
                                {
                                    zsmyauxd[zautoctl] = zworkbu;
                                }
                            }

                            // An unsigned key (flag 8 clear) gets sign nibble C forced into its
                            // last byte so it compares as positive.
                            if ((zspek[zsmyfrst].zvksignf & 0x08) == 0)
                            {
                                zworkbu2 = zsmyauxd[zsmyauxd.Length - 1];
                                zworkbu2 = (byte)(zworkbu2 & 0xf0);
                                zsmyauxd[zsmyauxd.Length - 1] = (byte)(zworkbu2 | 0x0c);
                            }

                            // The comparison data is copied unchanged and right-aligned. It is
                            // used as packed with its own sign nibble, and no sign is forced on
                            // this side.
                            zautoctl = zsmyauxe.Length - 1;
                            zworktm = zspek[zsmyfrst].zvkclen - 1;
                            while (zworktm >= 0)
                            {
                                zsmyauxe[zautoctl] = zspek[zsmyfrst].zvkcadr.Block[zspek[zsmyfrst].zvkcadr.Offset + zworktm];
                                zautoctl--;
                                zworktm--;
                            }

                            // As with CompareBinary, only exactly -1 or 1 are taken as a
                            // difference.
                            zrcomp = CompareInternalDecimal(zaili, zsmyauxd, zsmyauxe);
                            if (zrcomp == -1)
                            {
                                zresult = -1;
                            }
                            else if (zrcomp == 1)
                            {
                                zresult = 1;
                            }

                            break;

                        case 3: /* comparing with internal-floating-point or edited data (and external-decimal-intar-unit comparing float) */
                            // Family 3 compares against a single or double float. Routines 13 and
                            // 19 defer to the conversion block, while the others turn the key into
                            // a float or double here.
                            switch (zalkpct[zsmyfrst].zsprcomp)
                            {
                                case 13:
                                case 19:
                                    zdeccnv = true;
                                    break;

                                case 11:
                                case 17:
                                    {
                                        // zwarea starts out viewing the key in the table. The
                                        // length switch below redirects it to zbdtwk in every case
                                        // except kind 2 keys of 2 or 4 bytes that are not widened
                                        // and kind 2 keys of 8 bytes, which are read in place.
                                        zwarea.Block = zaltblad.Block;
                                        zwarea.Offset = (int)(zmov1 + zspek[zsmyfrst].zvkkdisp);
                                        zwarea.Length = zspek[zsmyfrst].zvkklen;
                                        zcomp = zspek[zsmyfrst].zvkkdecn;
                                        byte zPcast2 = (byte)zspek[zsmyfrst].zvkkdecn;
                                        // Binary keys are widened to 2, 4 or 8 bytes for
                                        // InternalFloating. zPcast2 and zworkret describe the
                                        // widened width. Unsigned keys with order bits 6 set are
                                        // zero-filled, and others are sign-filled from the top
                                        // byte.
                                        switch (zspek[zsmyfrst].zvkklen)
                                        {
                                            case 1:
                                                // Byte 1 of zbdtwk receives the fill, so the widened
                                                // value is low byte first. For key byte FE the
                                                // result is FE FF. When the key is unsigned and the
                                                // order byte has 0x02 or 0x04 set, it is FE 00
                                                // instead.
                                                zbdtwk[0] = zaltblad.Block[zmov1 + zspek[zsmyfrst].zvkkdisp];
                                                if ((zspek[zsmyfrst].zvksignf & 0x08) == 0 && (zspek[zsmyfrst].zvkkyodr & 6) != 0)
                                                {
                                                    zbdtwk[1] = 0x00;
                                                }
                                                else
                                                {
                                                    // Shifting an sbyte right by 8 yields 0 or -1, so
                                                    // this produces the sign-fill byte.
                                                    sbyte t3 = (sbyte)(zbdtwk[0]);
                                                    t3 = (sbyte)(t3 >> 8);
                                                    zbdtwk[1] = (byte)t3;
                                                }

                                                // Each 2-byte result carries the pair 0x04 and 1,
                                                // each 4-byte result 0x09 and 2, and each 8-byte
                                                // result 0x12 and 3. These two values go into zwork
                                                // after the decimal count.
                                                zPcast2 = 0x04;
                                                zworkret = 1;
                                                zwarea.Block = zbdtwk;
                                                zwarea.Offset = 0;
                                                zwarea.Length = 2;
                                                break;

                                            case 2:
                                                // Kinds other than 2 are stored high byte first and
                                                // are reversed. For stored bytes 01 2C, the unsigned
                                                // path gives 2C 01 00 00, the value 300 as four
                                                // bytes.
                                                ByteBlock.Copy(zbdtwk, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), 2);
                                                if ((zspek[zsmyfrst].zvksignf & 0x08) == 0 && (zspek[zsmyfrst].zvkkyodr & 6) != 0)
                                                {
                                                    if (zspek[zsmyfrst].zvkkkind != 2)
                                                    {
                                                        // Kind 2 is already in the byte order
                                                        // InternalFloating expects. Other binary kinds are
                                                        // reversed.
                                                        Array.Reverse(zbdtwk, 0, 2);
                                                    }

                                                    ByteBlock.Set(zbdtwk, 2, 0x00, 2);
                                                    zPcast2 = 0x09;
                                                    zworkret = 2;
                                                    zwarea.Block = zbdtwk;
                                                    zwarea.Offset = 0;
                                                    zwarea.Length = 4;
                                                }
                                                else
                                                {
                                                    // A signed 2-byte key keeps its width. For kind 2,
                                                    // zwarea still views the table bytes set above, and
                                                    // the copy in zbdtwk is not used.
                                                    if (zspek[zsmyfrst].zvkkkind != 2)
                                                    {
                                                        Array.Reverse(zbdtwk, 0, 2);
                                                        zwarea.Block = zbdtwk;
                                                        zwarea.Offset = 0;
                                                        zwarea.Length = 2;
                                                    }

                                                    zPcast2 = 0x04;
                                                    zworkret = 1;
                                                }

                                                break;

                                            case 3:
                                                // A 3-byte key is always widened to 4. The fill
                                                // comes from zbdtwk[2], the top byte once the bytes
                                                // are low first. Stored FF FF FE reverses to FE FF
                                                // FF and is filled with FF, giving -2.
                                                ByteBlock.Copy(zbdtwk, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), 3);
                                                if ((zspek[zsmyfrst].zvksignf & 0x08) == 0 && (zspek[zsmyfrst].zvkkyodr & 6) != 0)
                                                {
                                                    if (zspek[zsmyfrst].zvkkkind != 2)
                                                    {
                                                        Array.Reverse(zbdtwk, 0, 3);
                                                    }

                                                    zbdtwk[3] = 0x00;
                                                }
                                                else
                                                {
                                                    if (zspek[zsmyfrst].zvkkkind != 2)
                                                    {
                                                        Array.Reverse(zbdtwk, 0, 3);
                                                    }

                                                    sbyte t3 = (sbyte)(zbdtwk[2]);
                                                    t3 = (sbyte)(t3 >> 8);
                                                    zbdtwk[3] = (byte)t3;
                                                }

                                                zPcast2 = 0x09;
                                                zworkret = 2;
                                                zwarea.Block = zbdtwk;
                                                zwarea.Offset = 0;
                                                zwarea.Length = 4;
                                                break;

                                            case 4:
                                                // An unsigned 4-byte key is widened to 8 with four
                                                // zero bytes. A signed one keeps 4 bytes, and for
                                                // kind 2 it is still read in place from the table.
                                                ByteBlock.Copy(zbdtwk, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), 4);
                                                if ((zspek[zsmyfrst].zvksignf & 0x08) == 0 && (zspek[zsmyfrst].zvkkyodr & 6) != 0)
                                                {
                                                    if (zspek[zsmyfrst].zvkkkind != 2)
                                                    {
                                                        Array.Reverse(zbdtwk, 0, 4);
                                                    }

                                                    ByteBlock.Set(zbdtwk, 4, 0x00, 4);
                                                    zPcast2 = 0x12;
                                                    zworkret = 3;
                                                    zwarea.Block = zbdtwk;
                                                    zwarea.Offset = 0;
                                                    zwarea.Length = 8;
                                                }
                                                else
                                                {
                                                    if (zspek[zsmyfrst].zvkkkind != 2)
                                                    {
                                                        Array.Reverse(zbdtwk, 0, 4);
                                                        zwarea.Block = zbdtwk;
                                                        zwarea.Offset = 0;
                                                        zwarea.Length = 4;
                                                    }

                                                    zPcast2 = 0x09;
                                                    zworkret = 2;
                                                }

                                                break;

                                            case 5:
                                                // Lengths 5 to 7 are always widened to 8. Here the
                                                // reversal comes before the signed test, because
                                                // both branches need the bytes low first before
                                                // filling from the top byte zbdtwk[4].
                                                ByteBlock.Copy(zbdtwk, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), 5);
                                                if (zspek[zsmyfrst].zvkkkind != 2)
                                                {
                                                    Array.Reverse(zbdtwk, 0, 5);
                                                }

                                                if ((zspek[zsmyfrst].zvksignf & 0x08) == 0 && (zspek[zsmyfrst].zvkkyodr & 6) != 0)
                                                {
                                                    ByteBlock.Set(zbdtwk, 5, 0x00, 3);
                                                }
                                                else
                                                {
                                                    sbyte t3 = (sbyte)(zbdtwk[4]);
                                                    t3 = (sbyte)(t3 >> 8);
                                                    ByteBlock.Set(zbdtwk, 5, (byte)(t3), 3);
                                                }

                                                zPcast2 = 0x12;
                                                zworkret = 3;
                                                zwarea.Block = zbdtwk;
                                                zwarea.Offset = 0;
                                                zwarea.Length = 8;
                                                break;

                                            case 6:
                                                // Same as length 5, with the top byte at zbdtwk[5]
                                                // and two fill bytes.
                                                ByteBlock.Copy(zbdtwk, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), 6);
                                                if (zspek[zsmyfrst].zvkkkind != 2)
                                                {
                                                    Array.Reverse(zbdtwk, 0, 6);
                                                }

                                                if ((zspek[zsmyfrst].zvksignf & 0x08) == 0 && (zspek[zsmyfrst].zvkkyodr & 6) != 0)
                                                {
                                                    ByteBlock.Set(zbdtwk, 6, 0x00, 2);
                                                }
                                                else
                                                {
                                                    sbyte t3 = (sbyte)(zbdtwk[5]);
                                                    t3 = (sbyte)(t3 >> 8);
                                                    ByteBlock.Set(zbdtwk, 6, (byte)(t3), 2);
                                                }

                                                zPcast2 = 0x12;
                                                zworkret = 3;
                                                zwarea.Block = zbdtwk;
                                                zwarea.Offset = 0;
                                                zwarea.Length = 8;
                                                break;

                                            case 7:
                                                // Same again, with one fill byte at zbdtwk[7] taken
                                                // from zbdtwk[6].
                                                ByteBlock.Copy(zbdtwk, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), 7);
                                                if (zspek[zsmyfrst].zvkkkind != 2)
                                                {
                                                    Array.Reverse(zbdtwk, 0, 7);
                                                }

                                                if ((zspek[zsmyfrst].zvksignf & 0x08) == 0 && (zspek[zsmyfrst].zvkkyodr & 6) != 0)
                                                {
                                                    zbdtwk[7] = 0x00;
                                                }
                                                else
                                                {
                                                    sbyte t3 = (sbyte)(zbdtwk[6]);
                                                    t3 = (sbyte)(t3 >> 8);
                                                    zbdtwk[7] = (byte)t3;
                                                }

                                                zPcast2 = 0x12;
                                                zworkret = 3;
                                                zwarea.Block = zbdtwk;
                                                zwarea.Offset = 0;
                                                zwarea.Length = 8;
                                                break;

                                            case 8:
                                                // For kind 2 with length 8, zwarea still points at
                                                // the table bytes set above and is used unchanged.
                                                if (zspek[zsmyfrst].zvkkkind != 2)
                                                {
                                                    ByteBlock.Copy(zbdtwk, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), 8);
                                                    Array.Reverse(zbdtwk, 0, 8);
                                                    zwarea.Block = zbdtwk;
                                                    zwarea.Offset = 0;
                                                    zwarea.Length = 8;
                                                }

                                                zPcast2 = 0x12;
                                                zworkret = 3;
                                                break;
                                        }

                                        // zworkh packs the decimal count in the low 16 bits, then
                                        // zPcast2 and zworkret, and is passed as the NumericInfo
                                        // for the source.
                                        ByteBlock.Copy(zwork, 0, BitConverter.GetBytes(zcomp), 0, 2);
                                        // For example, a decimal count of 2 with a 3-byte key
                                        // gives zwork 02 00 09 02, so zworkh is 0x02090002.
                                        zwork[2] = zPcast2;
                                        zwork[3] = zworkret;
                                        zworkh = BitConverter.ToInt32(zwork, 0);
                                        zworkdc = 0x08;
                                        InternalFloating zDcast = new InternalFloating(zwarea,
                                            NumericType.Binary, (NumericInfo)zworkh, (NumericInfo)zworkdc, zworkdc);
                                        zworkhf = zDcast.ToDouble((NumericInfo)zworkdc);
                                        // Routine 11 compares against a single float widened to
                                        // double. Routine 17 compares against a double.
                                        if (zalkpct[zsmyfrst].zsprcomp == 11)
                                        {
                                            // The comparison value is read with BitConverter at
                                            // the view's Offset, so it is taken in the machine's
                                            // byte order.
                                            zsmysf = BitConverter.ToSingle(zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset);
                                            zsmyhf = zsmysf;
                                        }
                                        else
                                        {
                                            zsmyhf = BitConverter.ToDouble(zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset);
                                        }

                                        // If either value is NaN, neither test holds. The key then
                                        // counts as equal and the next key decides.
                                        if (zworkhf < zsmyhf)
                                        {
                                            zresult = -1;
                                        }
                                        else if (zworkhf > zsmyhf)
                                        {
                                            zresult = 1;
                                        }

                                        break;
                                    }

                                case 12:
                                case 18:
                                    {
                                        // Flag 2 clear means InternalFloating reads the key in
                                        // place from the table. For a 3-byte key the digit count
                                        // is 5.
                                        if ((zspek[zsmyfrst].zvksignf & 0x02) == 0)
                                        {
                                            zdec.Block = zaltblad.Block;
                                            zdec.Offset = (int)(zmov1 + zspek[zsmyfrst].zvkkdisp);
                                            zdec.Length = zspek[zsmyfrst].zvkklen;
                                            // The digit count for a packed field is 2*len-1,
                                            // leaving one nibble for the sign. The converted form
                                            // has 2*len digits because a sign nibble F was
                                            // appended.
                                            zworkex1 = (byte)((zspek[zsmyfrst].zvkklen * 2) - 1);
                                        }
                                        else
                                        {
                                            // With flag 2 set the key is rebuilt with the carry
                                            // starting at F, so the last output byte ends in F.
                                            // For key bytes 12 34 the loop writes 4F, then 23, and
                                            // leaves carry 1, which the next step stores. The
                                            // result is 01 23 4F with digit count 4.
                                            ByteBlock.Set(zsmyauxd, (byte)0, zsmyauxd.Length);
                                            zautoctl = zsmyauxd.Length - 1;
                                            zworkbu = 0x0f;
                                            zworktm = zspek[zsmyfrst].zvkklen - 1;
                                            while (zworktm >= 0)
                                            {
                                                zworkbu2 = (byte)(zaltblad.Block[zmov1 + zspek[zsmyfrst].zvkkdisp + zworktm] & 0x0f);
                                                zworkbu2 = (byte)(zworkbu2 << 4);
                                                zsmyauxd[zautoctl] = (byte)(zworkbu2 | zworkbu);
                                                zworkbu = (byte)(zaltblad.Block[zmov1 + zspek[zsmyfrst].zvkkdisp + zworktm] & 0xf0);
                                                zworkbu = (byte)(zworkbu >> 4);
                                                zautoctl--;
                                                zworktm--;
                                            }

                                            // The last carried nibble sits in its own leading
                                            // byte, so zdec starts at zautoctl to include it.
                                            zsmyauxd[zautoctl] = zworkbu;

                                            zdec.Block = zsmyauxd;
                                            zdec.Offset = zautoctl;
                                            zdec.Length = zsmyauxd.Length - zautoctl;
                                            zworkex1 = (byte)(zspek[zsmyfrst].zvkklen * 2);
                                        }

                                        zcomp = zspek[zsmyfrst].zvkkdecn;

                                        // zwork holds the decimal count, then the digit count,
                                        // then 0. In the binary path zworkret occupies that fourth
                                        // byte.
                                        ByteBlock.Copy(zwork, 0, BitConverter.GetBytes(zcomp), 0, 2);
                                        zwork[2] = zworkex1;
                                        zwork[3] = 0x00;
                                        zworkh = BitConverter.ToInt32(zwork, 0);

                                        zworkdc = 0x08;
                                        InternalFloating zDcast = new InternalFloating(zdec,
                                            NumericType.PackedDecimal, (NumericInfo)zworkh, (NumericInfo)zworkdc, zworkdc);
                                        zworkhf = zDcast.ToDouble((NumericInfo)zworkdc);

                                        // Routine 12 reads a single and widens it to double, and
                                        // routine 18 reads a double, just as with 11 and 17.
                                        if (zalkpct[zsmyfrst].zsprcomp == 12)
                                        {
                                            zsmysf = BitConverter.ToSingle(zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset);
                                            zsmyhf = zsmysf;
                                        }
                                        else
                                        {
                                            zsmyhf = BitConverter.ToDouble(zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset);
                                        }

                                        if (zworkhf < zsmyhf)
                                        {
                                            zresult = -1;
                                        }
                                        else if (zworkhf > zsmyhf)
                                        {
                                            zresult = 1;
                                        }

                                        break;
                                    }

                                case 14:
                                case 20:
                                    // The external floating key is read in place from the table.
                                    // Only its mantissa length is derived here.
                                    zpea.Block = zaltblad.Block;
                                    zpea.Offset = (int)(zmov1 + zspek[zsmyfrst].zvkkdisp);
                                    zpea.Length = zspek[zsmyfrst].zvkklen;
                                    zcomp = zspek[zsmyfrst].zvkkdecn;
                                    zautoctl = 1;
                                    // This scans up to 22 bytes for 0x45 to find where the
                                    // mantissa ends. That position, less one, is passed as the
                                    // mantissa length in zworkex1.
                                    while (zautoctl <= 22)
                                    {
                                        // Bytes are tested from offset 1 of the key, not 0. If the
                                        // 0x45 byte is at offset 4, zautoctl becomes 3, and that
                                        // is the mantissa length passed on. If none is found
                                        // within range, 23 is passed.
                                        if ((zaltblad.Block[zmov1 + zspek[zsmyfrst].zvkkdisp + zautoctl]) == 0x45)
                                        {
                                            zautoctl--;
                                            break;
                                        }

                                        zautoctl++;
                                    }

                                    zworkex1 = (byte)zautoctl;
                                    // The key's sign flag byte becomes the top byte of the info
                                    // value, after the decimal count and the mantissa length.
                                    zworkex2 = zspek[zsmyfrst].zvksignf;

                                    ByteBlock.Copy(zwork, 0, BitConverter.GetBytes(zcomp), 0, 2);
                                    zwork[2] = zworkex1;
                                    zwork[3] = zworkex2;
                                    zworkh = BitConverter.ToInt32(zwork, 0);
                                    zworkdc = 0x08;
                                    ExternalFloating zPcast = new ExternalFloating(zpea,
                                        (NumericInfo)zworkh);
                                    zworkhf = zPcast.ToDouble((NumericInfo)zworkdc);
                                    // Routine 14 reads a single and widens it to double, and
                                    // routine 20 reads a double.
                                    if (zalkpct[zsmyfrst].zsprcomp == 14)
                                    {
                                        zsmysf = BitConverter.ToSingle(zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset);
                                        zsmyhf = zsmysf;
                                    }
                                    else
                                    {
                                        zsmyhf = BitConverter.ToDouble(zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset);
                                    }

                                    if (zworkhf < zsmyhf)
                                    {
                                        zresult = -1;
                                    }
                                    else if (zworkhf > zsmyhf)
                                    {
                                        zresult = 1;
                                    }

                                    break;

                                case 15: /* binary 32bit-flot vs. Short-flot */
                                    // Routine 15 compares two singles as float, without widening
                                    // either side.
                                    zsmysf = BitConverter.ToSingle(zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp));
                                    zworksf = BitConverter.ToSingle(zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset);
                                    if (zsmysf < zworksf)
                                    {
                                        zresult = -1;
                                    }
                                    else if (zsmysf > zworksf)
                                    {
                                        zresult = 1;
                                    }

                                    break;

                                case 21: /* binary 32bit-flot vs. Long-flot */
                                    // Routine 21 widens the table single to double, which loses
                                    // nothing, before comparing it with the double.
                                    zsmysf = BitConverter.ToSingle(zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp));
                                    zsmyhf = zsmysf;
                                    zworkhf = BitConverter.ToDouble(zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset);
                                    if (zsmyhf < zworkhf)
                                    {
                                        zresult = -1;
                                    }
                                    else if (zsmyhf > zworkhf)
                                    {
                                        zresult = 1;
                                    }

                                    break;

                                case 16: /* binary 64-flot vs. Short-flot */
                                    // Routine 16 widens the comparison single instead, since the
                                    // table holds the double.
                                    zsmyhf = BitConverter.ToDouble(zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp));
                                    zworksf = BitConverter.ToSingle(zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset);
                                    zworkhf = zworksf;
                                    if (zsmyhf < zworkhf)
                                    {
                                        zresult = -1;
                                    }
                                    else if (zsmyhf > zworkhf)
                                    {
                                        zresult = 1;
                                    }

                                    break;

                                case 22: /* binary 64-flot vs. Long-flot */
                                    // Routine 22 compares two doubles. Like every float routine
                                    // here, an unordered NaN pair leaves the key equal.
                                    zsmyhf = BitConverter.ToDouble(zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp));
                                    zworkhf = BitConverter.ToDouble(zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset);
                                    if (zsmyhf < zworkhf)
                                    {
                                        zresult = -1;
                                    }
                                    else if (zsmyhf > zworkhf)
                                    {
                                        zresult = 1;
                                    }

                                    break;
                            }

                            break;

                        case 7: /* comparing with national-edited float or national-edited */
                            switch (zalkpct[zsmyfrst].zsprcomp)
                            {
                                // Each routine copies the key and comparison data into the work
                                // buffers and pads the shorter one with spaces. It then calls
                                // ConvertPCS with the padded length, which is always the longer of
                                // the two compared lengths.
                                case 44: /* ucs2(sl)e==nat */
                                    // Leading-sign variants skip the sign byte at the start.
                                    // Trailing-sign variants copy everything except the last byte.
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp + 1), zspek[zsmyfrst].zvkklen - 1);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 45: /* ucs2(sl)e<nat */
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp + 1), zspek[zsmyfrst].zvkklen - 1);
                                    zworktm = zspek[zsmyfrst].zvkclen - (zspek[zsmyfrst].zvkklen - 1);
                                    // Key 5 with a leading separate sign has 4 digits. Against
                                    // comparison 7, zworktm is 3, and zsmyidb[4] to zsmyidb[6]
                                    // become spaces.
                                    ByteBlock.Set(zsmyidb, zspek[zsmyfrst].zvkklen - 1, 0x20, zworktm);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 46: /* ucs2(sl)e>nat */
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp + 1), zspek[zsmyfrst].zvkklen - 1);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    zworktm = (zspek[zsmyfrst].zvkklen - 1) - zspek[zsmyfrst].zvkclen;
                                    ByteBlock.Set(zseibd, zspek[zsmyfrst].zvkclen, 0x20, zworktm);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkklen - 1);
                                    break;

                                case 41: /* ucs2(sl)==nat */
                                    // Routines 41 to 43 copy from the key's first byte and stop
                                    // one byte short, leaving out its last byte.
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen - 1);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 42: /* ucs2(sl)<nat */
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen - 1);
                                    zworktm = zspek[zsmyfrst].zvkclen - (zspek[zsmyfrst].zvkklen - 1);
                                    ByteBlock.Set(zsmyidb, zspek[zsmyfrst].zvkklen - 1, 0x20, zworktm);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 43: /* ucs2(sl)>nat */
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen - 1);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    zworktm = (zspek[zsmyfrst].zvkklen - 1) - zspek[zsmyfrst].zvkclen;
                                    ByteBlock.Set(zseibd, zspek[zsmyfrst].zvkclen, 0x20, zworktm);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkklen - 1);
                                    break;

                                case 50: /* ucs2(sl)s==nat */
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    // For embedded-sign variants the sign is stripped from the
                                    // sign digit, and 0x30 is ORed in, so the digit compares as a
                                    // plain character.
                                    zsmyidb[0] = DeleteSign_ZonedDecimal(zaili, zsmyidb[0]);
                                    zsmyidb[0] = (byte)(zsmyidb[0] | 0x30);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);

                                    // Routines 50 to 52 keep the full key length, because the sign
                                    // shared the first digit byte and has now been cleared from
                                    // it.
                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkklen);
                                    break;

                                case 51: /* ucs2(sl)s<nat */
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    zsmyidb[0] = DeleteSign_ZonedDecimal(zaili, zsmyidb[0]);
                                    zsmyidb[0] = (byte)(zsmyidb[0] | 0x30);

                                    zworktm = zspek[zsmyfrst].zvkclen - zspek[zsmyfrst].zvkklen;
                                    ByteBlock.Set(zsmyidb, zspek[zsmyfrst].zvkklen, 0x20, zworktm);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 52: /* ucs2(sl)s>nat */
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    zsmyidb[0] = DeleteSign_ZonedDecimal(zaili, zsmyidb[0]);
                                    zsmyidb[0] = (byte)(zsmyidb[0] | 0x30);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    zworktm = zspek[zsmyfrst].zvkklen - zspek[zsmyfrst].zvkclen;
                                    ByteBlock.Set(zseibd, zspek[zsmyfrst].zvkclen, 0x20, zworktm);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkklen);
                                    break;

                                case 47: /* ucs2(sl)t==nat */
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    // Routines 47 to 49 clear the sign from the last byte instead
                                    // of the first.
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = DeleteSign_ZonedDecimal(zaili, zsmyidb[zspek[zsmyfrst].zvkklen - 1]);
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = (byte)(zsmyidb[zspek[zsmyfrst].zvkklen - 1] | 0x30);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkklen);
                                    break;

                                case 48: /* ucs2(sl)t<nat */
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = DeleteSign_ZonedDecimal(zaili, zsmyidb[zspek[zsmyfrst].zvkklen - 1]);
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = (byte)(zsmyidb[zspek[zsmyfrst].zvkklen - 1] | 0x30);

                                    zworktm = zspek[zsmyfrst].zvkclen - zspek[zsmyfrst].zvkklen;
                                    ByteBlock.Set(zsmyidb, zspek[zsmyfrst].zvkklen, 0x20, zworktm);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 49: /* ucs2(sl)t>nat */
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = DeleteSign_ZonedDecimal(zaili, zsmyidb[zspek[zsmyfrst].zvkklen - 1]);
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = (byte)(zsmyidb[zspek[zsmyfrst].zvkklen - 1] | 0x30);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    zworktm = zspek[zsmyfrst].zvkklen - zspek[zsmyfrst].zvkclen;
                                    ByteBlock.Set(zseibd, zspek[zsmyfrst].zvkclen, 0x20, zworktm);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkklen);
                                    break;
                            }

                            // Separate-sign routines whose key digits are at least as long as the
                            // comparison compare zvkklen - 1 bytes. The sign byte was never
                            // copied.
                            if ((zalkpct[zsmyfrst].zsprcomp == 44) ||
                                (zalkpct[zsmyfrst].zsprcomp == 46) ||
                                (zalkpct[zsmyfrst].zsprcomp == 41) ||
                                (zalkpct[zsmyfrst].zsprcomp == 43))
                            {
                                zcmplen = zspek[zsmyfrst].zvkklen - 1;
                            }
                            else if (zspek[zsmyfrst].zvkklen >= zspek[zsmyfrst].zvkclen)
                            {
                                zcmplen = zspek[zsmyfrst].zvkklen;
                            }
                            else if (zspek[zsmyfrst].zvkklen < zspek[zsmyfrst].zvkclen)
                            {
                                zcmplen = zspek[zsmyfrst].zvkclen;
                            }

                            // The compare runs over the buffers as ConvertPCS left them, using the
                            // length chosen above.
                            zrcomp = ByteBlock.Compare(zsmyidb, 0, zseibd, 0, zcmplen);
                            if (zrcomp < 0)
                            {
                                zresult = -1;
                            }
                            else if (zrcomp > 0)
                            {
                                zresult = 1;
                            }

                            break;

                        case 4: /* comparing with other-national value */
                            switch (zalkpct[zsmyfrst].zsprcomp)
                            {
                                // Family 4 routines make the same copies and space padding as the
                                // family 7 routines numbered 18 higher, without ConvertPCS.
                                case 26:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp + 1), zspek[zsmyfrst].zvkklen - 1);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 27:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp + 1), zspek[zsmyfrst].zvkklen - 1);
                                    zworktm = zspek[zsmyfrst].zvkclen - (zspek[zsmyfrst].zvkklen - 1);
                                    ByteBlock.Set(zsmyidb, zspek[zsmyfrst].zvkklen - 1, 0x20, zworktm);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 28:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp + 1), zspek[zsmyfrst].zvkklen - 1);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    zworktm = (zspek[zsmyfrst].zvkklen - 1) - zspek[zsmyfrst].zvkclen;
                                    ByteBlock.Set(zseibd, zspek[zsmyfrst].zvkclen, 0x20, zworktm);
                                    break;

                                case 23:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen - 1);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 24:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen - 1);
                                    zworktm = zspek[zsmyfrst].zvkclen - (zspek[zsmyfrst].zvkklen - 1);
                                    ByteBlock.Set(zsmyidb, zspek[zsmyfrst].zvkklen - 1, 0x20, zworktm);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 25:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen - 1);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    zworktm = (zspek[zsmyfrst].zvkklen - 1) - zspek[zsmyfrst].zvkclen;
                                    ByteBlock.Set(zseibd, zspek[zsmyfrst].zvkclen, 0x20, zworktm);
                                    break;

                                case 32:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    zsmyidb[0] = DeleteSign_ZonedDecimal(zaili, zsmyidb[0]);
                                    zsmyidb[0] = (byte)(zsmyidb[0] | 0x30);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 33:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    zsmyidb[0] = DeleteSign_ZonedDecimal(zaili, zsmyidb[0]);
                                    zsmyidb[0] = (byte)(zsmyidb[0] | 0x30);
                                    zworktm = zspek[zsmyfrst].zvkclen - zspek[zsmyfrst].zvkklen;
                                    ByteBlock.Set(zsmyidb, zspek[zsmyfrst].zvkklen, 0x20, zworktm);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 34:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    zsmyidb[0] = DeleteSign_ZonedDecimal(zaili, zsmyidb[0]);
                                    zsmyidb[0] = (byte)(zsmyidb[0] | 0x30);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    zworktm = zspek[zsmyfrst].zvkklen - zspek[zsmyfrst].zvkclen;
                                    ByteBlock.Set(zseibd, zspek[zsmyfrst].zvkclen, 0x20, zworktm);
                                    break;

                                case 29:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = DeleteSign_ZonedDecimal(zaili, zsmyidb[zspek[zsmyfrst].zvkklen - 1]);
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = (byte)(zsmyidb[zspek[zsmyfrst].zvkklen - 1] | 0x30);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 30:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = DeleteSign_ZonedDecimal(zaili, zsmyidb[zspek[zsmyfrst].zvkklen - 1]);
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = (byte)(zsmyidb[zspek[zsmyfrst].zvkklen - 1] | 0x30);
                                    zworktm = zspek[zsmyfrst].zvkclen - zspek[zsmyfrst].zvkklen;
                                    ByteBlock.Set(zsmyidb, zspek[zsmyfrst].zvkklen, 0x20, zworktm);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 31:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = DeleteSign_ZonedDecimal(zaili, zsmyidb[zspek[zsmyfrst].zvkklen - 1]);
                                    zsmyidb[zspek[zsmyfrst].zvkklen - 1] = (byte)(zsmyidb[zspek[zsmyfrst].zvkklen - 1] | 0x30);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    zworktm = zspek[zsmyfrst].zvkklen - zspek[zsmyfrst].zvkclen;
                                    ByteBlock.Set(zseibd, zspek[zsmyfrst].zvkclen, 0x20, zworktm);
                                    break;
                            }

                            // For example, routine 25 with key 7 and comparison 4 compares 6
                            // bytes. The last two of those are spaces added on the comparison
                            // side.
                            if ((zalkpct[zsmyfrst].zsprcomp == 26) ||
                                (zalkpct[zsmyfrst].zsprcomp == 28) ||
                                (zalkpct[zsmyfrst].zsprcomp == 23) ||
                                (zalkpct[zsmyfrst].zsprcomp == 25))
                            {
                                zcmplen = zspek[zsmyfrst].zvkklen - 1;
                            }
                            else if (zspek[zsmyfrst].zvkklen >= zspek[zsmyfrst].zvkclen)
                            {
                                zcmplen = zspek[zsmyfrst].zvkklen;
                            }
                            else if (zspek[zsmyfrst].zvkklen < zspek[zsmyfrst].zvkclen)
                            {
                                zcmplen = zspek[zsmyfrst].zvkclen;
                            }

                            zrcomp = ByteBlock.Compare(zsmyidb, 0, zseibd, 0, zcmplen);
                            if (zrcomp < 0)
                            {
                                zresult = -1;
                            }
                            else if (zrcomp > 0)
                            {
                                zresult = 1;
                            }

                            break;

                        case 5:
                            switch (zalkpct[zsmyfrst].zsprcomp)
                            {
                                case 35:
                                    // Family 5 copies the whole key, since no sign byte is
                                    // involved, and otherwise pads like family 6 before
                                    // ConvertPCS.
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkklen);
                                    break;

                                case 36:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                                    zworktm = zspek[zsmyfrst].zvkclen - zspek[zsmyfrst].zvkklen;
                                    ByteBlock.Set(zsmyidb, zspek[zsmyfrst].zvkklen, 0x20, zworktm);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkclen);
                                    break;

                                case 37:
                                    ByteBlock.Copy(zsmyidb, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);

                                    ByteBlock.Copy(zseibd, 0, zspek[zsmyfrst].zvkcadr.Block, zspek[zsmyfrst].zvkcadr.Offset, zspek[zsmyfrst].zvkclen);
                                    zworktm = zspek[zsmyfrst].zvkklen - zspek[zsmyfrst].zvkclen;
                                    ByteBlock.Set(zseibd, zspek[zsmyfrst].zvkclen, 0x20, zworktm);

                                    ConvertPCS(zaili, zsmyidb, zseibd, zspek[zsmyfrst].zvkklen);
                                    break;
                            }

                            // zcmplen is always the longer length here, the same length ConvertPCS
                            // was given.
                            if (zspek[zsmyfrst].zvkklen >= zspek[zsmyfrst].zvkclen)
                            {
                                zcmplen = zspek[zsmyfrst].zvkklen;
                            }
                            else if (zspek[zsmyfrst].zvkklen < zspek[zsmyfrst].zvkclen)
                            {
                                zcmplen = zspek[zsmyfrst].zvkclen;
                            }

                            zrcomp = ByteBlock.Compare(zsmyidb, 0, zseibd, 0, zcmplen);
                            if (zrcomp < 0)
                            {
                                zresult = -1;
                            }
                            else if (zrcomp > 0)
                            {
                                zresult = 1;
                            }

                            break;
                    }

                    // Edited and external decimal keys are rebuilt here into packed decimal in
                    // zsmyauxd. zscnvret, set by SetConvertInfoEDID, gives the sign layout.
                    if (zdeccnv)
                    {
                        // Both buffers are cleared each time, so unused left bytes are zero and no
                        // digits from an earlier key or probe remain.
                        ByteBlock.Set(zsmyauxd, 0, 0x00, zsmyauxd.Length);
                        ByteBlock.Set(zsmyauxe, 0, 0x00, zsmyauxe.Length);
                        // zalcwkz holds 19 bytes, so this path assumes a key length of at most 19.
                        ByteBlock.Copy(zalcwkz, 0, zaltblad.Block, (int)(zmov1 + zspek[zsmyfrst].zvkkdisp), zspek[zsmyfrst].zvkklen);
                        switch (zalkpct[zsmyfrst].zscnvret)
                        {
                            case 0:
                                // Layout 0 has no sign information, so C is forced into the zone
                                // of the last byte to read as positive.
                                zworkbu2 = zalcwkz[zspek[zsmyfrst].zvkklen - 1];
                                zworkbu2 = (byte)(zworkbu2 & 0x0f);
                                zalcwkz[zspek[zsmyfrst].zvkklen - 1] = (byte)(zworkbu2 | 0xC0);
                                // zworktm records the index of the last digit byte, and the
                                // packing loop below starts there.
                                zworktm = zspek[zsmyfrst].zvkklen - 1;
                                break;

                            case 1:
                                zworkbu2 = zalcwkz[zspek[zsmyfrst].zvkklen - 1];
                                // Layout 1 passes the last byte to ConvertMF88_ZonedDecimal and
                                // keeps all digit bytes.
                                zalcwkz[zspek[zsmyfrst].zvkklen - 1] = ConvertMF88_ZonedDecimal(zaili, zworkbu2);
                                zworktm = zspek[zsmyfrst].zvkklen - 1;
                                break;

                            case 2:
                                // Layout 2 moves the zone of the first byte into the last byte,
                                // and the first byte takes the last byte's zone. With LIADECMAL 0
                                // or 1 the zone is masked before conversion. With LIADECMAL 2 it
                                // is converted and then masked, and the first digit is cleared
                                // with DeleteSign_ZonedDecimal.
                                if (zspek[zsmyfrst].zvkklen > 1)
                                {
                                    zworkbu2 = zalcwkz[0];
                                    zdeccom = zworkbu2;
                                    zworkbu = zalcwkz[zspek[zsmyfrst].zvkklen - 1];
                                    zsmycom = zworkbu;
                                    zworkbu = (byte)(zworkbu & 0xf0);
                                    switch (zaili.ILILIAA.LIADECMAL)
                                    {
                                        case 0:
                                        case 1:
                                            zworkbu2 = (byte)(zworkbu2 & 0x0f);
                                            zalcwkz[0] = (byte)(zworkbu2 | zworkbu);
                                            zdeccom = (byte)(zdeccom & 0xf0);
                                            zdeccom = ConvertMF88_ZonedDecimal(zaili, zdeccom);
                                            break;

                                        case 2:
                                            zworkbu2 = DeleteSign_ZonedDecimal(zaili, zworkbu2);
                                            zalcwkz[0] = (byte)(zworkbu2 | zworkbu);
                                            zdeccom = ConvertMF88_ZonedDecimal(zaili, zdeccom);
                                            zdeccom = (byte)(zdeccom & 0xf0);
                                            break;
                                    }

                                    zsmycom = (byte)(zsmycom & 0x0f);
                                    zalcwkz[zspek[zsmyfrst].zvkklen - 1] = (byte)(zdeccom | zsmycom);
                                }
                                else
                                {
                                    // A one-byte key holds the sign and the digit in the same
                                    // byte, so it is converted in place.
                                    zworkbu2 = zalcwkz[0];
                                    zalcwkz[0] = ConvertMF88_ZonedDecimal(zaili, zworkbu2);
                                }

                                zworktm = zspek[zsmyfrst].zvkklen - 1;
                                break;

                            case 3:
                                // Layout 3 has a trailing separate sign. 0x2b means positive, and
                                // anything else is treated as negative. The sign byte is dropped
                                // from the digits.
                                zworkbu2 = zalcwkz[zspek[zsmyfrst].zvkklen - 2];
                                zworkbu2 = (byte)(zworkbu2 & 0x0f);
                                if (zalcwkz[zspek[zsmyfrst].zvkklen - 1] == 0x2b)
                                {
                                    zalcwkz[zspek[zsmyfrst].zvkklen - 2] = (byte)(zworkbu2 | 0xC0);
                                }
                                else
                                {
                                    zalcwkz[zspek[zsmyfrst].zvkklen - 2] = (byte)(zworkbu2 | 0xD0);
                                }

                                // The last digit is at zvkklen - 2, because the final byte held
                                // only the sign.
                                zworktm = zspek[zsmyfrst].zvkklen - 2;
                                break;

                            case 4:
                                zworkbu2 = zalcwkz[zspek[zsmyfrst].zvkklen - 1];
                                zworkbu2 = (byte)(zworkbu2 & 0x0f);
                                if (zalcwkz[0] == 0x2b)
                                {
                                    zalcwkz[zspek[zsmyfrst].zvkklen - 1] = (byte)(zworkbu2 | 0xC0);
                                }
                                else
                                {
                                    zalcwkz[zspek[zsmyfrst].zvkklen - 1] = (byte)(zworkbu2 | 0xD0);
                                }

                                // Layout 4 has a leading separate sign byte. The digits are
                                // shifted left by one to drop it after its sign is moved into the
                                // last digit.
                                ByteBlock.Copy(zalcwa, 0, zalcwkz, 1, zspek[zsmyfrst].zvkklen - 1);
                                ByteBlock.Copy(zalcwkz, 0, zalcwa, 0, zspek[zsmyfrst].zvkklen - 1);
                                // After the shift the digits occupy zalcwkz[0] to zalcwkz[zvkklen
                                // - 2], so that is the last digit index.
                                zworktm = zspek[zsmyfrst].zvkklen - 2;
                                break;
                        }

                        // This packs the zoned digits right to left. The last digit's zone becomes
                        // the low sign nibble, and the remaining digits pair two per byte. For
                        // example, digits 1 2 3 with sign C give bytes 01 23 3C? No: the last byte
                        // holds digit 3 and sign C, giving 12 3C.
                        zautoctl = zsmyauxd.Length - 1;
                        zautoctr = zworktm;
                        while (zautoctr >= 0)
                        {
                            // On the first pass the last digit byte is split. Its zone nibble
                            // moves low as the sign and its digit moves high, so C3 becomes 3C.
                            if (zautoctr == zworktm)
                            {
                                zworkbu2 = zalcwkz[zautoctr];
                                zworkbu = zalcwkz[zautoctr];
                                zworkbu2 = (byte)(zworkbu2 >> 4);
                                zworkbu2 = (byte)(zworkbu2 & 0x0f);
                                zworkbu = (byte)(zworkbu << 4);
                                zworkbu = (byte)(zworkbu & 0xf0);
                                zautoctr--;
                            }
                            else
                            {
                                // Later passes take two digit nibbles, the right one low and the
                                // left one high. An odd digit left over gets a zero high nibble.
                                // For F1 F2 F3 C4 the output is 01 23 4C.
                                zworkbu2 = zalcwkz[zautoctr];
                                zworkbu2 = (byte)(zworkbu2 & 0x0f);
                                zautoctr--;
                                if (zautoctr >= 0)
                                {
                                    zworkbu = zalcwkz[zautoctr];
                                    zworkbu = (byte)(zworkbu << 4);
                                    zautoctr--;
                                }
                                else
                                {
                                    zworkbu = 0;
                                }
                            }

                            // Each pass writes one byte leftward from zsmyauxd[15], so the packed
                            // value ends right-aligned, like the comparison side.
                            zsmyauxd[zautoctl] = (byte)(zworkbu2 | zworkbu);
                            zautoctl--;
                        }

                        // Edited-key routines 13 and 19 compare the packed value through idif
                        // against float comparison data. The others compare packed against packed.
                        if ((zalkpct[zsmyfrst].zsprcomp == 13) || (zalkpct[zsmyfrst].zsprcomp == 19))
                        {
                            // idif receives the whole 16-byte buffer, leading zero bytes included,
                            // together with the key's descriptor and setup record. Its result is
                            // mapped like the others below.
                            zdec.Block = zsmyauxd;
                            zdec.Offset = 0;
                            zdec.Length = zsmyauxd.Length;
                            zrcomp = idif(zaili, zspek[zsmyfrst], zalkpct[zsmyfrst], zdec);
                        }
                        else
                        {
                            // Other family 1 keys compare packed against packed. The comparison
                            // data is right-aligned into zsmyauxe exactly as in family 2.
                            zautoctl = zsmyauxe.Length - 1;
                            zworktm = zspek[zsmyfrst].zvkclen - 1;
                            while (zworktm >= 0)
                            {
                                zsmyauxe[zautoctl] = zspek[zsmyfrst].zvkcadr.Block[zspek[zsmyfrst].zvkcadr.Offset + zworktm];
                                zautoctl--;
                                zworktm--;
                            }

                            zrcomp = CompareInternalDecimal(zaili, zsmyauxd, zsmyauxe);
                        }

                        // Only exactly -1 or 1 record a difference here too.
                        if (zrcomp == -1)
                        {
                            zresult = -1;
                        }
                        else if (zrcomp == 1)
                        {
                            zresult = 1;
                        }
                    }

                    // The first unequal key decides, so later keys are not read and zsmyfrst keeps
                    // this key's index.
                    if (zresult != 0)
                    {
                        break;
                    }
                }

                // zresult stays 0 only if every key compared equal, because each key branch sets
                // it only on a difference.
                if (zresult == 0)
                {
                    zensaku = 0;
                    // The offset is relative to zaltblad.Offset, not absolute in Block. When
                    // several entries match on all keys, the one the search probes first is
                    // returned, which need not be the lowest index.
                    zalidxad = zmov1 - zaltblad.Offset;
                    return zensaku;
                }

                // The direction comes from the key that broke the loop. zsmyfrst still indexes
                // that key here, because the loop above exits with break as soon as zresult is
                // nonzero. Moving this code or reusing zsmyfrst in between would read the wrong
                // key's order.
                if (zresult < 0) /* equal or low */
                {
                    // If bit 0 of zsyodr is set (key-order byte bit 0x80), the key is ascending. A
                    // table entry smaller than the search value then means the match lies at higher
                    // indexes.
                    if ((zalkpct[zsmyfrst].zsyodr & 0x01) != 0)
                    {
                        // With zlow 0 and zhigh 9 the probe is 4. A lower entry here makes the
                        // range 5 to 9, and the next probe is 7.
                        zlow = zidx1 + 1;
                    }
                    else
                    {
                        // Without the order bit the direction is reversed. In the same example a
                        // lower entry sets zhigh to 3.
                        zhigh = zidx1 - 1;
                    }
                }
                else /* high */
                {
                    if ((zalkpct[zsmyfrst].zsyodr & 0x01) != 0)
                    {
                        // A higher entry on a key with the order bit discards the upper half. For
                        // zlow 0, zhigh 9 and probe 4, the range becomes 0 to 3.
                        zhigh = zidx1 - 1;
                    }
                    else
                    {
                        // This mirrors the case above. A higher entry on a key without the order
                        // bit keeps the upper half, 5 to 9 in the same example.
                        zlow = zidx1 + 1;
                    }
                }
            }
            while (zhigh >= zlow);

            // The range emptied without a full match.
            zensaku = -1;
            // zalidxad is still 0 from the start, since only a full match updates it.
            return zensaku;
        }
    }
}
