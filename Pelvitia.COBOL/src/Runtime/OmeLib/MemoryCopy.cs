/*
 * Copies and fills bytes in COBOL data fields held as byte arrays at given offsets. COBMEMCP and
 * the string routines write lengths of up to eight bytes one by one and hand longer ones to
 * Buffer.BlockCopy. The string routines first turn the source string into a buffer of two bytes
 * per character with CONVCOB.StringToGetBytes. They then copy a prefix of it, repeat it across the
 * target, or copy it and pad the rest. Every padding loop alternates two fill bytes from its start
 * offset and ends on the first fill byte when the count is odd; single values are written low byte
 * first except in CopyU4ToCobol.
 */
using System;
using System.IO;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    /// <summary>
    /// Every method works only on its arguments. Bounds are enforced only by array indexing and
    /// Buffer.BlockCopy, which throw on an out-of-range offset or count.
    /// </summary>
    static public class MemoryCopy      // COBMEMCP - メモリコピー
    {
        // char SrcStrと同じ
        public static char COBMEMCPCOBOLTochar(byte[] OPD2, int OPD2_OFS)
        {
            // BitConverter.ToChar reads the two bytes at OPD2_OFS in the machine's byte order, so
            // on little-endian hardware the bytes 0x41 0x00 give 'A'. It throws if fewer than two
            // bytes remain.
            return (char)(BitConverter.ToChar(OPD2, OPD2_OFS));
        }

        // set destination address and Length
        public static void COBMEMCP(byte[] OPDS, int OPDS_OFS, byte[] OPDT, int OPDT_OFS, int OPDT_ADDOFS, int OPDT_LENGTH)
        {
            int cntdest;
            int cntsrc;
            int cntsrcMax;
            // Source and target indexes move together. The target starts OPDT_ADDOFS bytes into
            // the field at OPDT_OFS, and OPDT_LENGTH also counts the bytes taken from OPDS.
            cntsrc = OPDS_OFS;
            cntsrcMax = OPDS_OFS + OPDT_LENGTH;
            cntdest = OPDT_OFS + OPDT_ADDOFS;
            switch (OPDT_LENGTH)
            {
                // A zero length returns before any index is touched, so neither array is read or
                // written.
                case 0:
                    return;
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    // The loop stops one byte short of cntsrcMax, and the last byte is copied
                    // after it. For example, a length of 3 from source offset 10 copies bytes 10
                    // and 11 in the loop and byte 12 afterwards.
                    while (cntsrc < cntsrcMax - 1)
                    {
                        OPDT[cntdest++] = OPDS[cntsrc++];
                    }
                    OPDT[cntdest] = OPDS[cntsrc];
                    return;
            }

            // Lengths above eight, and negative ones, go to Buffer.BlockCopy, which throws
            // ArgumentOutOfRangeException for a negative count.
            System.Buffer.BlockCopy(OPDS, OPDS_OFS, OPDT, OPDT_OFS + OPDT_ADDOFS, OPDT_LENGTH);
            return ;
        }

        /// <summary>
        /// Writes the 32-bit value as four bytes, most significant first, at OPDS_OFS: 0x01020304
        /// becomes 01 02 03 04.
        /// </summary>
        public static void CopyU4ToCobol(uint OPD2/*uint16*/, byte[] OPDS, int OPDS_OFS, int OPDS_L)
        {
            OPDS[OPDS_OFS] = (byte)(OPD2 >> 24);
            OPDS[OPDS_OFS + 1] = (byte)(OPD2 >> 16);
            OPDS[OPDS_OFS + 2] = (byte)(OPD2 >> 8);
            OPDS[OPDS_OFS + 3] = (byte)(OPD2);
        }

        // char ->COBOLと同じ
        // 1,2バイトのソースアイテムを相手変数のデータ部に代入(VC)  (相手変数の属性に沿ってコピー)
        public static void COBMEMCPcharToCOBOL(char OPD2, byte[] OPD1, int OPD1_OFS, int OPDT_ADDOFS, int OPDT_LENGTH)
        {
            // Length 1 keeps only the low byte of the char. Length 2 writes the low byte then the
            // high byte, so 0x1234 becomes 34 12. Any other length, including 0, writes nothing.
            int cntdest = OPD1_OFS + OPDT_ADDOFS;

            switch (OPDT_LENGTH)
            {
                default:
                    return;
                case 1:
                    OPD1[cntdest] = (byte)(OPD2 & 0xff);    // 符号部分だけを落とすと、見やすさが変わるためハードマスクを掛ける
                    return;
                case 2:
                    break;
                case 0:
                    return;
            }

            // Only the length-2 case reaches here, as every other case has already returned.
            OPD1[cntdest++] = (byte)(OPD2 & 0x00ff);        //  バイナリのため無条件にハードマスクを掛ける
            OPD1[cntdest] = (byte)(OPD2 >> 8);

            return;
        }

        // String to Stream
        public static void CopyStringToCobol(string SrcStr, int SrcLeng, byte[] DestArray, int DestOfs, int DestLeng)
        {
            // The buffer holds two bytes per character, so it can serve a SrcLeng up to twice the
            // string's length. CONVCOB.StringToGetBytes fills it before any byte is copied.
            byte[] SrcBytes = new byte[SrcStr.Length << 1];

            CONVCOB.StringToGetBytes(SrcBytes, SrcStr);

            // Copies the first SrcLeng bytes of that buffer to DestOfs. Lengths up to eight are
            // copied byte by byte, zero writes nothing, and a SrcLeng beyond the buffer throws.
            switch (SrcLeng)
            {
                case 1:
                    DestArray[DestOfs] = SrcBytes[0];
                    return;
                case 2:
                    DestArray[DestOfs++] = SrcBytes[0];
                    DestArray[DestOfs] = SrcBytes[1];
                    return;
                case 3:
                    DestArray[DestOfs++] = SrcBytes[0];
                    DestArray[DestOfs++] = SrcBytes[1];
                    DestArray[DestOfs] = SrcBytes[2];
                    return;
                case 4:
                    DestArray[DestOfs++] = SrcBytes[0];
                    DestArray[DestOfs++] = SrcBytes[1];
                    DestArray[DestOfs++] = SrcBytes[2];
                    DestArray[DestOfs] = SrcBytes[3];
                    return;
                case 5:
                    DestArray[DestOfs++] = SrcBytes[0];
                    DestArray[DestOfs++] = SrcBytes[1];
                    DestArray[DestOfs++] = SrcBytes[2];
                    DestArray[DestOfs++] = SrcBytes[3];
                    DestArray[DestOfs] = SrcBytes[4];
                    return;
                case 6:
                    DestArray[DestOfs++] = SrcBytes[0];
                    DestArray[DestOfs++] = SrcBytes[1];
                    DestArray[DestOfs++] = SrcBytes[2];
                    DestArray[DestOfs++] = SrcBytes[3];
                    DestArray[DestOfs++] = SrcBytes[4];
                    DestArray[DestOfs] = SrcBytes[5];
                    return;
                case 7:
                    DestArray[DestOfs++] = SrcBytes[0];
                    DestArray[DestOfs++] = SrcBytes[1];
                    DestArray[DestOfs++] = SrcBytes[2];
                    DestArray[DestOfs++] = SrcBytes[3];
                    DestArray[DestOfs++] = SrcBytes[4];
                    DestArray[DestOfs++] = SrcBytes[5];
                    DestArray[DestOfs] = SrcBytes[6];
                    return;
                case 8:
                    DestArray[DestOfs++] = SrcBytes[0];
                    DestArray[DestOfs++] = SrcBytes[1];
                    DestArray[DestOfs++] = SrcBytes[2];
                    DestArray[DestOfs++] = SrcBytes[3];
                    DestArray[DestOfs++] = SrcBytes[4];
                    DestArray[DestOfs++] = SrcBytes[5];
                    DestArray[DestOfs++] = SrcBytes[6];
                    DestArray[DestOfs] = SrcBytes[7];
                    return;
                case 0:
                    return;
            }
            // Lengths above eight use one BlockCopy, which throws for a negative SrcLeng or one
            // larger than the buffer.
            System.Buffer.BlockCopy(SrcBytes, 0, DestArray, DestOfs, SrcLeng);
        }

        /// <summary>
        /// Fills DestLeng bytes at DestOfs by repeating the first SrcLeng bytes of the string's
        /// byte form, cutting the last repeat short. For DestLeng 7 and SrcLeng 3, loopcnt is 2 and
        /// last is 1, so bytes 0-5 get two whole copies and byte 6 gets the pattern's first byte.
        /// </summary>
        public static void MoveAllCharacter(string SrcStr, int SrcLeng, byte[] DestArray, int DestOfs, int DestLeng)
        {
            // Uses the same two-bytes-per-character buffer as CopyStringToCobol; every repeat and
            // the tail read from its start.
            byte[] bar_SrcBytes = new byte[SrcStr.Length << 1];
            CONVCOB.StringToGetBytes(bar_SrcBytes, SrcStr);

            // A SrcLeng of zero throws DivideByZeroException here, before anything is written. A
            // DestLeng shorter than SrcLeng gives loopcnt 0, so only a prefix of the pattern is
            // copied.
            int loopcnt = DestLeng / SrcLeng;   // 転送回数
            // last is the tail shorter than one pattern; for DestLeng 10 and SrcLeng 4, loopcnt is
            // 2 and last is 2.
            int last = DestLeng % SrcLeng;      // 残り文字数
            int cnt;

            // 転送回数ループ
            if (SrcLeng == 1)
            {
                // With a one-byte pattern, last is always 0, so this loop alone fills all DestLeng
                // bytes with bar_SrcBytes[0].
                cnt = 0;
                int DestOfsInternal = DestOfs;
                for (; cnt < loopcnt; )
                {
                    DestArray[DestOfsInternal] = bar_SrcBytes[0];
                    cnt++;
                    DestOfsInternal++;
                }
            }
            else
            {
                for (cnt = 0; cnt < loopcnt; cnt++)
                {
                    int DestOfsInternal;

                    // 参照引数の都合で作業変数に格納してから使用する
                    DestOfsInternal = DestOfs + cnt * SrcLeng;
                    // Each repeat begins at DestOfs + cnt * SrcLeng. Patterns up to eight bytes
                    // are written byte by byte and continue to the next repeat, while longer ones
                    // leave the switch for the BlockCopy below.
                    switch (SrcLeng)
                    {
                        case 0:
                            continue;
                        case 1:
                            DestArray[DestOfsInternal] = bar_SrcBytes[0];
                            continue;
                        case 2:
                            DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                            DestArray[DestOfsInternal] = bar_SrcBytes[1];
                            continue;
                        case 3:
                            DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                            DestArray[DestOfsInternal] = bar_SrcBytes[2];
                            continue;
                        case 4:
                            DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[2];
                            DestArray[DestOfsInternal] = bar_SrcBytes[3];
                            continue;
                        case 5:
                            DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[2];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[3];
                            DestArray[DestOfsInternal] = bar_SrcBytes[4];
                            continue;
                        case 6:
                            DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[2];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[3];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[4];
                            DestArray[DestOfsInternal] = bar_SrcBytes[5];
                            continue;
                        case 7:
                            DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[2];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[3];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[4];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[5];
                            DestArray[DestOfsInternal] = bar_SrcBytes[6];
                            continue;
                        case 8:
                            DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[2];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[3];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[4];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[5];
                            DestArray[DestOfsInternal++] = bar_SrcBytes[6];
                            DestArray[DestOfsInternal] = bar_SrcBytes[7];
                            continue;
                    }
                    // Full repeats longer than eight bytes are block-copied to the same start the
                    // short cases use.
                    System.Buffer.BlockCopy(bar_SrcBytes, 0, DestArray, DestOfs + cnt * SrcLeng, SrcLeng);
                }
            }

            // 半端部分があれば転送
            if (last != 0)
            {
                // cnt equals loopcnt after either loop, which is why it is declared outside them.
                // The tail starts right after the last whole repeat and, as last is below SrcLeng,
                // takes a prefix of the pattern.
                int DestOfsInternal = DestOfs + cnt * SrcLeng;

                // last is at least 1 here; up to eight tail bytes are written one by one and the
                // method returns.
                switch (last)
                {
                    case 0:
                        return;
                    case 1:
                        DestArray[DestOfsInternal] = bar_SrcBytes[0];
                        return;
                    case 2:
                        DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                        DestArray[DestOfsInternal] = bar_SrcBytes[1];
                        return;
                    case 3:
                        DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                        DestArray[DestOfsInternal] = bar_SrcBytes[2];
                        return;
                    case 4:
                        DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[2];
                        DestArray[DestOfsInternal] = bar_SrcBytes[3];
                        return;
                    case 5:
                        DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[2];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[3];
                        DestArray[DestOfsInternal] = bar_SrcBytes[4];
                        return;
                    case 6:
                        DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[2];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[3];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[4];
                        DestArray[DestOfsInternal] = bar_SrcBytes[5];
                        return;
                    case 7:
                        DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[2];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[3];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[4];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[5];
                        DestArray[DestOfsInternal] = bar_SrcBytes[6];
                        return;
                    case 8:
                        DestArray[DestOfsInternal++] = bar_SrcBytes[0];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[1];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[2];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[3];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[4];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[5];
                        DestArray[DestOfsInternal++] = bar_SrcBytes[6];
                        DestArray[DestOfsInternal] = bar_SrcBytes[7];
                        return;
                }
                // A tail longer than eight bytes, possible only when SrcLeng is ten or more, is
                // copied in one block.
                System.Buffer.BlockCopy(bar_SrcBytes, 0, DestArray, DestOfs + cnt * SrcLeng, last);
            }
            return;
        }

        // 文字列から文字へ強制変換
        public static char ConvStringToChar(string SrcString)
        {
            // Returns only the first character; an empty string throws IndexOutOfRangeException.
            return SrcString[0];
        }


        /// <summary>
        /// パッディング処理
        /// </summary>
        /// <param name="OPD">転送先OPD</param>
        /// <param name="OPD_OFS">転送先OFS</param>
        /// <param name="PAD_OFS">転送先パディング開始OFS</param>
        /// <param name="PAD_LEN">転送先パディングLEN</param>
        /// <param name="PAD_CHAR">パディングで使用する値</param>
        public static void Padding(byte[] OPD, int OPD_OFS, int PAD_OFS, int PAD_LEN, byte PAD_CHAR1, byte PAD_CHAR2)
        {
            // PAD_LEN is split into whole pairs and an odd leftover. For PAD_LEN 5, LoopCnt is 2
            // and Temp1 is 1, so offsets 0-3 from OPD_OFS + PAD_OFS get CHAR1, CHAR2, CHAR1, CHAR2
            // and offset 4 gets CHAR1. A PAD_LEN of 0 writes nothing.
            int LoopCnt = (PAD_LEN >> 1);
            int Temp1 = PAD_LEN & 0x01;
            // Temp2 and Temp3 are the two positions of the first pair, so pair i writes at Temp2 +
            // 2i and Temp3 + 2i.
            int Temp2 = OPD_OFS + PAD_OFS;
            int Temp3 = OPD_OFS + PAD_OFS + 0x01;
            int i;

            for (i = 0; i < LoopCnt; i++)
            {
                OPD[Temp2 + (i << 1)] = PAD_CHAR1;
                OPD[Temp3 + (i << 1)] = PAD_CHAR2;
            }

            // i equals LoopCnt after the loop, so the odd byte lands right after the last pair.
            if (Temp1 == 0x01)
            {
                OPD[Temp2 + (i << 1)] = PAD_CHAR1;
            }
        }

        /// <summary>
        /// Sets OPDO_LENGTH bytes starting at OPDO_OFS + OPDO_ADDOFS to the one value OPDI_VAL; a
        /// length of zero or less writes nothing.
        /// </summary>
        public static void COBALLCPB(byte OPDI_VAL, byte[] OPDO, int OPDO_OFS, int OPDO_L, int OPDO_ADDOFS, int OPDO_LENGTH)
        {
            int cnt;
            int cntdest;
            
            cntdest = OPDO_OFS + OPDO_ADDOFS;

            // Writes relative to cntdest. For example, a length of 4 from offset 2 with ADDOFS 3
            // sets bytes 5 to 8.
            for (cnt = 0; cnt < OPDO_LENGTH; cnt++)
            {
                OPDO[cntdest + cnt] = OPDI_VAL;
            }
        }

        // コピー＆パディング処理（カレント版で使用しているもの。旧式。）
        public static void ImmCopyAndPadding(
                               string SrcStr,                           // 転送元文字列
                               int SrcLeng,                             // 転送元データ長
                               byte[] DestArray, int DestArrayOfs,      // 転送先配列とオフセット
                               int DestLeng,                            // 転送先データ長
                               byte PadChar1, byte PadChar2)            // パディング文字(20H=' ')
        {
            // Two bytes per character size the buffer, as in CopyStringToCobol, so SrcLeng counts
            // bytes of this buffer, not characters.
            byte[] SrcBytes = new byte[SrcStr.Length << 1];

            CONVCOB.StringToGetBytes(SrcBytes, SrcStr);

            // A source at least as long as the target is truncated to DestLeng bytes, and nothing
            // is padded; a target of 0 writes nothing.
            if (SrcLeng >= DestLeng)
            {
                switch (DestLeng)
                {
                    case 0:
                        return;
                    case 1:
                        DestArray[DestArrayOfs] = SrcBytes[0];
                        return;
                    case 2:
                        DestArray[DestArrayOfs++] = SrcBytes[0];
                        DestArray[DestArrayOfs] = SrcBytes[1];
                        return;
                    case 3:
                        DestArray[DestArrayOfs++] = SrcBytes[0];
                        DestArray[DestArrayOfs++] = SrcBytes[1];
                        DestArray[DestArrayOfs] = SrcBytes[2];
                        return;
                    case 4:
                        DestArray[DestArrayOfs++] = SrcBytes[0];
                        DestArray[DestArrayOfs++] = SrcBytes[1];
                        DestArray[DestArrayOfs++] = SrcBytes[2];
                        DestArray[DestArrayOfs] = SrcBytes[3];
                        return;
                    case 5:
                        DestArray[DestArrayOfs++] = SrcBytes[0];
                        DestArray[DestArrayOfs++] = SrcBytes[1];
                        DestArray[DestArrayOfs++] = SrcBytes[2];
                        DestArray[DestArrayOfs++] = SrcBytes[3];
                        DestArray[DestArrayOfs] = SrcBytes[4];
                        return;
                    case 6:
                        DestArray[DestArrayOfs++] = SrcBytes[0];
                        DestArray[DestArrayOfs++] = SrcBytes[1];
                        DestArray[DestArrayOfs++] = SrcBytes[2];
                        DestArray[DestArrayOfs++] = SrcBytes[3];
                        DestArray[DestArrayOfs++] = SrcBytes[4];
                        DestArray[DestArrayOfs] = SrcBytes[5];
                        return;
                    case 7:
                        DestArray[DestArrayOfs++] = SrcBytes[0];
                        DestArray[DestArrayOfs++] = SrcBytes[1];
                        DestArray[DestArrayOfs++] = SrcBytes[2];
                        DestArray[DestArrayOfs++] = SrcBytes[3];
                        DestArray[DestArrayOfs++] = SrcBytes[4];
                        DestArray[DestArrayOfs++] = SrcBytes[5];
                        DestArray[DestArrayOfs] = SrcBytes[6];
                        return;
                    case 8:
                        DestArray[DestArrayOfs++] = SrcBytes[0];
                        DestArray[DestArrayOfs++] = SrcBytes[1];
                        DestArray[DestArrayOfs++] = SrcBytes[2];
                        DestArray[DestArrayOfs++] = SrcBytes[3];
                        DestArray[DestArrayOfs++] = SrcBytes[4];
                        DestArray[DestArrayOfs++] = SrcBytes[5];
                        DestArray[DestArrayOfs++] = SrcBytes[6];
                        DestArray[DestArrayOfs] = SrcBytes[7];
                        return;
                    default:
                        // Targets longer than eight bytes are filled by one block copy of the
                        // source's first DestLeng bytes.
                        System.Buffer.BlockCopy(SrcBytes, 0, DestArray, DestArrayOfs, DestLeng);
                        return;
                }
            }
            else
            {
                // データのコピー
                int DestArrayOfsInternal = DestArrayOfs;
                // A shorter source is copied whole first. DestArrayOfsInternal advances through
                // the short cases while DestArrayOfs stays fixed for the padding offsets below.
                switch (SrcLeng)
                {
                    case 1:
                        DestArray[DestArrayOfsInternal] = SrcBytes[0];
                        break;

                    case 2:
                        DestArray[DestArrayOfsInternal++] = SrcBytes[0];
                        DestArray[DestArrayOfsInternal] = SrcBytes[1];
                        break;

                    case 3:
                        DestArray[DestArrayOfsInternal++] = SrcBytes[0];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[1];
                        DestArray[DestArrayOfsInternal] = SrcBytes[2];
                        break;

                    case 4:
                        DestArray[DestArrayOfsInternal++] = SrcBytes[0];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[1];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[2];
                        DestArray[DestArrayOfsInternal] = SrcBytes[3];
                        break;

                    case 5:
                        DestArray[DestArrayOfsInternal++] = SrcBytes[0];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[1];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[2];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[3];
                        DestArray[DestArrayOfsInternal] = SrcBytes[4];
                        break;

                    case 6:
                        DestArray[DestArrayOfsInternal++] = SrcBytes[0];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[1];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[2];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[3];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[4];
                        DestArray[DestArrayOfsInternal] = SrcBytes[5];
                        break;

                    case 7:
                        DestArray[DestArrayOfsInternal++] = SrcBytes[0];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[1];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[2];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[3];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[4];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[5];
                        DestArray[DestArrayOfsInternal] = SrcBytes[6];
                        break;

                    case 8:
                        DestArray[DestArrayOfsInternal++] = SrcBytes[0];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[1];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[2];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[3];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[4];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[5];
                        DestArray[DestArrayOfsInternal++] = SrcBytes[6];
                        DestArray[DestArrayOfsInternal] = SrcBytes[7];
                        break;

                    case 0:
                        break;

                    default:
                        // Sources longer than eight bytes are copied in one block before padding
                        // starts.
                        System.Buffer.BlockCopy(SrcBytes, 0, DestArray, DestArrayOfs, SrcLeng);
                        break;
                }

                // The DestLeng - SrcLeng bytes after the copied data are padded in pairs of
                // PadChar1 and PadChar2. For SrcLeng 3 and DestLeng 8, five bytes remain: offsets
                // 3-6 get PadChar1, PadChar2, PadChar1, PadChar2, and offset 7 gets PadChar1.
                int LoopCnt = ((DestLeng - SrcLeng) >> 1);
                int Temp1 = (DestLeng - SrcLeng) & 0x01;
                // Temp2 and Temp3 mark the first pair's two bytes right after the copied data, so
                // padding never overwrites source bytes.
                int DestArrayOfsTemp2 = DestArrayOfs + SrcLeng;
                int DestArrayOfsTemp3 = DestArrayOfs + SrcLeng + 1;
                int cnt;
                int temp;

                temp = LoopCnt << 1;
                for (cnt = 0; cnt < temp;)
                {
                    DestArray[DestArrayOfsTemp2 + cnt] = PadChar1;    // 符号部分だけを落とすと、見やすさが変わるためハードマスクを掛ける
                    DestArray[DestArrayOfsTemp3 + cnt] = PadChar2;    // 符号部分だけを落とすと、見やすさが変わるためハードマスクを掛ける
                    cnt += 2;
                }

                // cnt steps by two and stops at temp, so the odd byte goes right after the last
                // pair.
                if (Temp1 == 0x01)
                {
                    DestArray[DestArrayOfsTemp2 + cnt] = PadChar1;    // 符号部分だけを落とすと、見やすさが変わるためハードマスクを掛ける
                }
            }
        }
        /// <summary>
        /// Widens the char to a ulong and hands it to U8CopyAndPadding, so with SrcLeng 2 the char
        /// is written low byte first. DestLeng comes before SrcLeng in both signatures.
        /// </summary>
        public static void CharCopyAndPadding(
                                   byte[] DestArray, int DestOfs,				// 転送先配列
                                   char SrcChar,								// 転送元文字
                                   int DestLeng,								// 転送先データ長
                                   int SrcLeng,									// 転送元データ長
                                   byte PaddingChar1, byte PaddingChar2)		// パディング文字
        {
            U8CopyAndPadding(DestArray, DestOfs, SrcChar, DestLeng, SrcLeng, PaddingChar1, PaddingChar2);
        }

        /// <summary>
        /// Writes the low SrcLeng bytes of SrcChar, low byte first, at DestOfs and pads the rest of
        /// the DestLeng-byte field. For SrcChar 0x4142, SrcLeng 2 and DestLeng 5, the field becomes
        /// 0x42, 0x41, then PaddingChar1, PaddingChar2, PaddingChar1.
        /// </summary>
        public static void U8CopyAndPadding(
                                   byte[] DestArray, int DestOfs,               // 転送先配列
                                   ulong SrcChar,                               // 転送元文字
                                   int DestLeng,                                // 転送先データ長
                                   int SrcLeng,                                 // 転送元データ長
                                   byte PaddingChar1, byte PaddingChar2)        // パディング文字
        {
            // 転送先配列のトレーラー文字をないものと考える
            if (DestLeng == 0)
            {
                return;
            }

            // Only source lengths 0, 1, 2, 4 and 8 copy data; any other length skips the copy but
            // still pads as if SrcLeng bytes had been written.
            switch (SrcLeng)
            {
                case 1:
                    // Length 1 needs no DestLeng check, since a zero-length target has already
                    // returned.
                    DestArray[DestOfs] = (byte)(SrcChar);
                    break;

                case 2:
                    DestArray[DestOfs] = (byte)(SrcChar);
                    // A target shorter than the source keeps only the bytes that fit and returns
                    // before padding. For example, SrcLeng 4 with DestLeng 3 writes the three low
                    // bytes of SrcChar and nothing else.
                    if (DestLeng >= 2)
                    {
                        DestArray[DestOfs + 1] = (byte)(SrcChar >> 8);
                    }
                    else
                    {
                        return;
                    }
                    break;

                case 4:
                    DestArray[DestOfs] = (byte)(SrcChar);
                    if (DestLeng >= 2)
                    {
                        DestArray[DestOfs + 1] = (byte)(SrcChar >> 8);
                    }
                    else
                    {
                        return;
                    }
                    // Each further byte is written only while DestLeng still covers it, so the
                    // copy stops at whichever of SrcLeng and DestLeng is smaller.
                    if (DestLeng >= 3)
                    {
                        DestArray[DestOfs + 2] = (byte)(SrcChar >> 16);
                    }
                    else
                    {
                        return;
                    }
                    if (DestLeng >= 4)
                    {
                        DestArray[DestOfs + 3] = (byte)(SrcChar >> 24);
                    }
                    else
                    {
                        return;
                    }
                    break;

                case 8:
                    // The eight-byte case walks the same way through all eight bytes, from bits
                    // 0-7 up to bits 56-63.
                    DestArray[DestOfs] = (byte)(SrcChar);
                    if (DestLeng >= 2)
                    {
                        DestArray[DestOfs + 1] = (byte)(SrcChar >> 8);
                    }
                    else
                    {
                        return;
                    }
                    if (DestLeng >= 3)
                    {
                        DestArray[DestOfs + 2] = (byte)(SrcChar >> 16);
                    }
                    else
                    {
                        return;
                    }
                    if (DestLeng >= 4)
                    {
                        DestArray[DestOfs + 3] = (byte)(SrcChar >> 24);
                    }
                    else
                    {
                        return;
                    }
                    if (DestLeng >= 5)
                    {
                        DestArray[DestOfs + 4] = (byte)(SrcChar >> 32);
                    }
                    else
                    {
                        return;
                    }
                    if (DestLeng >= 6)
                    {
                        DestArray[DestOfs + 5] = (byte)(SrcChar >> 40);
                    }
                    else
                    {
                        return;
                    }
                    if (DestLeng >= 7)
                    {
                        DestArray[DestOfs + 6] = (byte)(SrcChar >> 48);
                    }
                    else
                    {
                        return;
                    }
                    if (DestLeng >= 8)
                    {
                        DestArray[DestOfs + 7] = (byte)(SrcChar >> 56);
                    }
                    else
                    {
                        return;
                    }
                    break;

                case 0:
                    break;
            }


            // Padding starts right after the SrcLeng bytes, so with SrcLeng 0 the whole field is
            // padded from DestOfs.
            int LoopCnt = ((DestLeng - SrcLeng) >> 1);
            int Temp1 = (DestLeng - SrcLeng) & 0x01;
            int DestOfsTemp2 = DestOfs + SrcLeng;
            int DestOfsTemp3 = DestOfs + SrcLeng + 1;
            int cnt;

            // Pair cnt writes PaddingChar1 at DestOfsTemp2 + 2*cnt and PaddingChar2 one byte
            // later.
            for (cnt = 0; cnt < LoopCnt; cnt++)
            {
                DestArray[DestOfsTemp2 + (cnt << 1)] = PaddingChar1;    // 符号部分だけを落とすと、見やすさが変わるためハードマスクを掛ける
                DestArray[DestOfsTemp3 + (cnt << 1)] = PaddingChar2;    // 符号部分だけを落とすと、見やすさが変わるためハードマスクを掛ける
            }

            // cnt equals LoopCnt here, so the odd byte follows the last pair.
            if (Temp1 == 0x01)
            {
                DestArray[DestOfsTemp2 + (cnt << 1)] = PaddingChar1;	// 符号部分だけを落とすと、見やすさが変わるためハードマスクを掛ける
            }
        }

        // CCSID変換なし
        public static void COBCOBCOPY(byte[] OPDS, int OPDS_OFS, int OPDS_L, byte[] OPDT, int OPDT_OFS, int OPDT_L)
        {
            // The byte count is the target length OPDT_L. The source needs OPDT_L bytes from
            // OPDS_OFS, or Buffer.BlockCopy throws ArgumentException.
            System.Buffer.BlockCopy(OPDS, OPDS_OFS, OPDT, OPDT_OFS, OPDT_L);
        }
    }
}
