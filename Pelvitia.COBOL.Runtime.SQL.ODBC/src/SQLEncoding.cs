/*
 * Works out how a COBOL character item is bound through ODBC: wide or narrow C buffer type, buffer
 * size, where the text starts in the item's byte block and how many bytes it holds. ysetcharinf1
 * and ysetcharinf2 dispatch on the item's type code to one of six layout helpers, and each keeps
 * only part of their outputs. The helpers choose wide or narrow from the LIACODE value in the run
 * control block and, for some values, from extended option 17. ygetdatatype picks the type codes
 * for fixed and variable X and N data, then lets options 3 to 6 override single outputs.
 */
using System;
using System.Collections.Generic;

using System.EnterpriseServices;
using System.Transactions;

using Pelvitia.COBOL;
using Pelvitia.COBOL.Runtime.ProgramControl;



namespace Pelvitia.COBOL.Runtime.SQL.ODBC
{
    /// <summary>
    /// SQLのエンコーディングクラス
    /// </summary>
    internal sealed class SQLEncoding
    {
        // 文字型データ属性
        private const UInt32 XDMPCHAR = 129;
        /// <summary>
        /// Code 130 (and 146 below) has no helper: both dispatchers send it to the default branch,
        /// so their outputs keep whatever the caller passed in.
        /// </summary>
        private const UInt32 XNMPCHAR = 130;
        private const UInt32 XDMPVARCHAR2 = 131;
        private const UInt32 XDMPVARCHAR2_4F = 132;
        private const UInt32 XDMPVARCHAR4 = 133;
        private const UInt32 XDMPVARCHAR4_8F = 134;
        private const UInt32 XDMPNCHAR = 145;
        private const UInt32 XNMPNCHAR = 146;
        private const UInt32 XDMPVARNCHAR2 = 147;
        private const UInt32 XDMPVARNCHAR2_4F = 148;
        private const UInt32 XDMPVARNCHAR4 = 149;
        private const UInt32 XDMPVARNCHAR4_8F = 150;

        // ODBCデータ型
        private const Int16 SQL_WVARCHAR = -9;
        /// <summary>
        /// ODBC SQL type codes for wide and narrow variable-length character columns; ygetdatatype
        /// uses them for the variable outputs, while the fixed outputs take the Win32 C type
        /// constants.
        /// </summary>
        private const Int16 SQL_VARCHAR = 12;

        /// <summary>
        /// Private so the class cannot be instantiated; every member is static and is reached only
        /// through the class name.
        /// </summary>
        private SQLEncoding()
        {
        }

        #region 静的メソッド
        // 文字型(X型メモリ)のデータ属性設定
        /// <summary>
        /// SQLのエンコーディングのためのメソッド
        /// </summary>
        /// <param name="zarcb"></param>
        /// <param name="zaSqlOpeOptions"></param>
        /// <param name="zavchartype"></param>
        /// <param name="zaCobData"></param>
        /// <param name="zafCType"></param>
        /// <param name="zacbValueMax"></param>
        public static void ysetcharinf1(RCB zarcb, SortedDictionary<UInt32, UInt32> zaSqlOpeOptions,
                                        UInt32 zavchartype, COBOLData zaCobData,
                                        ref Int16 zafCType, ref Int32 zacbValueMax)
        {
            // Returns only the C type and buffer size to the caller; the column size, offset and
            // both lengths the helpers compute land in these locals and are dropped. For example
            // an item of type 129 with Length 10 under LIACODE 0 yields SQL_C_WCHAR and 22.
            UInt32 zlcbColDef = 0;
            Int32 zloffset = 0;
            Int32 zlchrlen = 0;
            Int32 zlvrchrl = 0;

            switch (zavchartype)
            {
                case XDMPCHAR:        // (129:0x81)char
                    ysetcharinf(zarcb, zaSqlOpeOptions, zaCobData, ref zafCType, ref zlcbColDef, ref zacbValueMax, ref zloffset, ref zlchrlen, ref zlvrchrl);
                    break;
                // Both codes share one helper, which uses zavchartype only to choose the byte
                // order in which the 2-byte length prefix is read.
                case XDMPVARCHAR2:    // (131:0x83)varchar2(1byte文字列)  LLP
                case XDMPVARCHAR2_4F: // (132:0x84)varchar2(1byte文字列)  LP
                    ysetvchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, ref zafCType, ref zlcbColDef, ref zacbValueMax, ref zloffset, ref zlchrlen, ref zlvrchrl);
                    break;
                case XDMPVARCHAR4:    // (133:0x85)varchar4(1byte文字列)  LLLP
                case XDMPVARCHAR4_8F: // (134:0x86)varchar4(1byte文字列)  LLLLP
                    ysetvchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, ref zafCType, ref zlcbColDef, ref zacbValueMax, ref zloffset, ref zlchrlen, ref zlvrchrl);
                    break;
                case XDMPNCHAR:       // (145:0x91)   nchar
                    ysetncharinf(zarcb, zaSqlOpeOptions, zaCobData, ref zafCType, ref zlcbColDef, ref zacbValueMax, ref zloffset, ref zlchrlen, ref zlvrchrl);
                    break;
                case XDMPVARNCHAR2:   // (147:0x93)   nvarchar2 LLP
                case XDMPVARNCHAR2_4F:// (148:0x94)   nvarchar2 LP
                    ysetvnchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, ref zafCType, ref zlcbColDef, ref zacbValueMax, ref zloffset, ref zlchrlen, ref zlvrchrl);
                    break;
                case XDMPVARNCHAR4:   // (149:0x95)   nvarchar4 LLLP
                case XDMPVARNCHAR4_8F:// (150:0x96)   nvarchar4 LLLLP
                    ysetvnchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, ref zafCType, ref zlcbColDef, ref zacbValueMax, ref zloffset, ref zlchrlen, ref zlvrchrl);
                    break;
                // Types 130 and 146 and any unknown code change nothing, so zafCType and
                // zacbValueMax keep their incoming values.
                case XNMPCHAR:        // (130:0x82)
                case XNMPNCHAR:       // (146:0x92)
                default:                             // 上記以外
                    break;
            }
        }

        /// <summary>
        /// SQLのエンコーディングのためのメソッド
        /// </summary>
        /// <param name="zarcb"></param>
        /// <param name="zaSqlOpeOptions"></param>
        /// <param name="zavchartype"></param>
        /// <param name="zaCobData"></param>
        /// <param name="zaoffset"></param>
        /// <param name="zachrlen"></param>
        /// <param name="zabuflen"></param>
        public static void ysetcharinf2(RCB zarcb, SortedDictionary<UInt32, UInt32> zaSqlOpeOptions,
                                        UInt32 zavchartype, COBOLData zaCobData,
                                        ref Int32 zaoffset, ref Int32 zachrlen, ref Int32 zabuflen)
        {
            // Counterpart of ysetcharinf1 that keeps the data position and lengths instead:
            // zaoffset is where the text starts in the block, zachrlen its byte capacity and
            // zabuflen the buffer size, while the C type and column size are discarded. The actual
            // data length read from a length prefix is also dropped here.
            Int16 zlfCType = 0;
            UInt32 zlcbColDef = 0;
            Int32 zlvrchrl = 0;

            switch (zavchartype)
            {
                case XDMPCHAR:        // (129:0x81)char
                    ysetcharinf(zarcb, zaSqlOpeOptions, zaCobData, ref zlfCType, ref zlcbColDef, ref zabuflen, ref zaoffset, ref zachrlen, ref zlvrchrl);
                    break;
                case XDMPVARCHAR2:    // (131:0x83)varchar2(1byte文字列)
                case XDMPVARCHAR2_4F: // (132:0x84)varchar2(1byte文字列)
                    ysetvchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, ref zlfCType, ref zlcbColDef, ref zabuflen, ref zaoffset, ref zachrlen, ref zlvrchrl);
                    break;
                case XDMPVARCHAR4:    // (133:0x85)varchar4(1byte文字列)
                case XDMPVARCHAR4_8F: // (134:0x86)varchar4(1byte文字列)
                    ysetvchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, ref zlfCType, ref zlcbColDef, ref zabuflen, ref zaoffset, ref zachrlen, ref zlvrchrl);
                    break;
                case XDMPNCHAR:       // (145:0x91)   nchar
                    ysetncharinf(zarcb, zaSqlOpeOptions, zaCobData, ref zlfCType, ref zlcbColDef, ref zabuflen, ref zaoffset, ref zachrlen, ref zlvrchrl);
                    break;
                case XDMPVARNCHAR2:   // (147:0x93)   nvarchar2
                case XDMPVARNCHAR2_4F:// (148:0x94)   nvarchar2
                    ysetvnchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, ref zlfCType, ref zlcbColDef, ref zabuflen, ref zaoffset, ref zachrlen, ref zlvrchrl);
                    break;
                case XDMPVARNCHAR4:   // (149:0x95)   nvarchar4
                case XDMPVARNCHAR4_8F:// (150:0x96)   nvarchar4
                    ysetvnchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, ref zlfCType, ref zlcbColDef, ref zabuflen, ref zaoffset, ref zachrlen, ref zlvrchrl);
                    break;
                // Unhandled or unknown codes leave zaoffset, zachrlen and zabuflen as the caller
                // set them.
                case XNMPCHAR:        // (130:0x82)
                case XNMPNCHAR:       // (146:0x92)
                default:                             // 上記以外
                    break;
            }
        }

        /// <summary>
        /// SQLのエンコーディングのためのメソッド
        /// </summary>
        /// <param name="zarcb"></param>
        /// <param name="zaSqlOpeOptions"></param>
        /// <param name="zaCobData"></param>
        /// <param name="zafCType"></param>
        /// <param name="zacbColDef"></param>
        /// <param name="zacbValueMax"></param>
        /// <param name="zaoffset"></param>
        /// <param name="zachrlen"></param>
        /// <param name="zavrchrl"></param>
        public static void ysetcharinf(RCB zarcb, SortedDictionary<UInt32, UInt32> zaSqlOpeOptions,
                                       COBOLData zaCobData,
                                       ref Int16 zafCType, ref UInt32 zacbColDef,
                                       ref Int32 zacbValueMax, ref Int32 zaoffset, ref Int32 zachrlen, ref Int32 zavrchrl)
        {
            // Handles a fixed single-byte item with no prefix, so the whole Length is text.
            // LIACODE 0 always binds wide; 1 and 2 bind wide only when option 17 equals 1. Any
            // other LIACODE leaves zafCType and zacbValueMax unchanged but still sets the four
            // outputs at the end.
            Int32 zlLang;
            UInt32 zlkind;

            zlLang = zarcb.RCBWCILI.ILILIAA.LIACODE;
            switch (zlLang)
            {
                case 0:
                    zafCType = Win32.SQL_C_WCHAR;
                    // A wide buffer needs two bytes per source byte plus a two-byte terminator:
                    // Length 10 gives 10*2+2 = 22.
                    zacbValueMax = zaCobData.Length * 2 + 2;
                    break;
                case 1:
                case 2:
                    // 拡張オプション 17(文字列タイプオプション)
                    if (zaSqlOpeOptions.TryGetValue(17, out zlkind))
                    {
                        // Only value 1 of option 17 selects wide; 0, 2 or any other value selects
                        // narrow.
                        if (1 == zlkind)
                        {
                            zafCType = Win32.SQL_C_WCHAR;
                            zacbValueMax = zaCobData.Length * 2 + 2;
                        }
                        else
                        {
                            zafCType = Win32.SQL_C_CHAR;
                            // A narrow buffer holds the text byte for byte plus a one-byte
                            // terminator: Length 10 gives 11.
                            zacbValueMax = zaCobData.Length + 1;
                        }
                    }
                    else
                    {
                        // An absent option 17 counts as narrow, the same as any value other than
                        // 1.
                        zafCType = Win32.SQL_C_CHAR;
                        zacbValueMax = zaCobData.Length + 1;
                    }

                    break;
            }
            // For a fixed item the column size, the character length and the actual length all
            // equal Length, and the text starts at the item's own offset.
            zacbColDef = (UInt32)zaCobData.Length;
            zaoffset = zaCobData.Offset;
            zachrlen = zaCobData.Length;
            zavrchrl = zaCobData.Length;
        }

        /// <summary>
        /// SQLのエンコーディングのためのメソッド
        /// </summary>
        /// <param name="zarcb"></param>
        /// <param name="zaSqlOpeOptions"></param>
        /// <param name="zavchartype"></param>
        /// <param name="zaCobData"></param>
        /// <param name="zafCType"></param>
        /// <param name="zacbColDef"></param>
        /// <param name="zacbValueMax"></param>
        /// <param name="zaoffset"></param>
        /// <param name="zachrlen"></param>
        /// <param name="zavrchrl"></param>
        public static void ysetvchar2inf(RCB zarcb, SortedDictionary<UInt32, UInt32> zaSqlOpeOptions,
                                         UInt32 zavchartype, COBOLData zaCobData,
                                         ref Int16 zafCType, ref UInt32 zacbColDef,
                                         ref Int32 zacbValueMax, ref Int32 zaoffset, ref Int32 zachrlen, ref Int32 zavrchrl)
        {
            // Handles a single-byte varying item whose first two bytes hold the current length and
            // whose remaining bytes hold text, so every size below is computed on Length - 2. Wide
            // or narrow follows the same LIACODE and option 17 rule as ysetcharinf.
            Byte[] zllbuf = new Byte[2];
            Int32 zlindex = 0;
            Int32 zlLang;
            UInt32 zlkind;

            zlLang = zarcb.RCBWCILI.ILILIAA.LIACODE;
            switch (zlLang)
            {
                case 0:
                    zafCType = Win32.SQL_C_WCHAR;
                    // Example: Length 12 leaves 10 text bytes, so the wide buffer is 10*2+2 = 22
                    // and the narrow one below is 11.
                    zacbValueMax = (zaCobData.Length - 2) * 2 + 2;
                    break;
                case 1:
                case 2:
                    // 拡張オプション 17(文字列タイプオプション)
                    if (zaSqlOpeOptions.TryGetValue(17, out zlkind))
                    {
                        if (1 == zlkind)
                        {
                            zafCType = Win32.SQL_C_WCHAR;
                            zacbValueMax = (zaCobData.Length - 2) * 2 + 2;
                        }
                        else
                        {
                            zafCType = Win32.SQL_C_CHAR;
                            zacbValueMax = (zaCobData.Length - 2) + 1;
                        }
                    }
                    else
                    {
                        zafCType = Win32.SQL_C_CHAR;
                        zacbValueMax = (zaCobData.Length - 2) + 1;
                    }

                    break;
            }

            zacbColDef = (UInt32)(zaCobData.Length - 2);// カラムの長さから文字データのbyte数を求める為のマイナス値
            zaoffset = zaCobData.Offset + 2;            // バッファデータの項目以降を設定
            zachrlen = zaCobData.Length - 2;            // バッファデータの可変長データ分から文字データのbyte数を求める為のマイナス値
            if (XDMPVARCHAR2 == zavchartype)
            {
                // Type 131 reads the prefix with BitConverter, which uses the host's byte order.
                zavrchrl = BitConverter.ToInt16(zaCobData.Block, zaCobData.Offset);
            }
            else
            {
                // Type 132 copies the two prefix bytes in reverse order first, so the value is
                // read in the opposite byte order to the host; on a little-endian host bytes 00 05
                // become 05 00 and give 5.
                for (zlindex = 0; zlindex < 2; zlindex++)
                {
                    zllbuf[zlindex] = zaCobData.Block[zaCobData.Offset + 1 - zlindex];
                }
                zavrchrl = BitConverter.ToInt16(zllbuf, 0);
            }
        }

        /// <summary>
        /// SQLのエンコーディングのためのメソッド
        /// </summary>
        /// <param name="zarcb"></param>
        /// <param name="zaSqlOpeOptions"></param>
        /// <param name="zavchartype"></param>
        /// <param name="zaCobData"></param>
        /// <param name="zafCType"></param>
        /// <param name="zacbColDef"></param>
        /// <param name="zacbValueMax"></param>
        /// <param name="zaoffset"></param>
        /// <param name="zachrlen"></param>
        /// <param name="zavrchrl"></param>
        public static void ysetvchar4inf(RCB zarcb, SortedDictionary<UInt32, UInt32> zaSqlOpeOptions,
                                         UInt32 zavchartype, COBOLData zaCobData,
                                         ref Int16 zafCType, ref UInt32 zacbColDef,
                                         ref Int32 zacbValueMax, ref Int32 zaoffset, ref Int32 zachrlen, ref Int32 zavrchrl)
        {
            // Same as ysetvchar2inf but with a four-byte length prefix, so sizes use Length - 4
            // and the text starts four bytes in; Length 14 gives 10 text bytes, a wide buffer of
            // 22 or a narrow one of 11.
            Byte[] zllbuf = new Byte[4];
            Int32 zlindex = 0;
            Int32 zlLang;
            UInt32 zlkind;

            zlLang = zarcb.RCBWCILI.ILILIAA.LIACODE;
            switch (zlLang)
            {
                case 0:
                    zafCType = Win32.SQL_C_WCHAR;
                    zacbValueMax = (zaCobData.Length - 4) * 2 + 2;
                    break;
                case 1:
                case 2:
                    // 拡張オプション 17(文字列タイプオプション)
                    if (zaSqlOpeOptions.TryGetValue(17, out zlkind))
                    {
                        if (1 == zlkind)
                        {
                            zafCType = Win32.SQL_C_WCHAR;
                            zacbValueMax = (zaCobData.Length - 4) * 2 + 2;
                        }
                        else
                        {
                            zafCType = Win32.SQL_C_CHAR;
                            zacbValueMax = (zaCobData.Length - 4) + 1;
                        }
                    }
                    else
                    {
                        zafCType = Win32.SQL_C_CHAR;
                        zacbValueMax = (zaCobData.Length - 4) + 1;
                    }

                    break;
            }

            zacbColDef = (UInt32)(zaCobData.Length - 4);// カラムの長さから文字データのbyte数を求める為のマイナス値
            zaoffset = zaCobData.Offset + 4;            // バッファデータの項目以降を設定
            zachrlen = zaCobData.Length - 4;            // バッファデータの可変長データ分から文字データのbyte数を求める為のマイナス値
            if (XDMPVARCHAR4 == zavchartype)
            {
                // Type 133 reads the four-byte prefix in host byte order.
                zavrchrl = BitConverter.ToInt32(zaCobData.Block, zaCobData.Offset);
            }
            else
            {
                // Type 134 reverses all four prefix bytes before conversion: index 0 takes
                // Offset+3 and index 3 takes Offset.
                for (zlindex = 0; zlindex < 4; zlindex++)
                {
                    zllbuf[zlindex] = zaCobData.Block[zaCobData.Offset + 3 - zlindex];
                }
                zavrchrl = BitConverter.ToInt32(zllbuf, 0);
            }
        }

        /// <summary>
        /// SQLのエンコーディングのためのメソッド
        /// </summary>
        /// <param name="zarcb"></param>
        /// <param name="zaSqlOpeOptions"></param>
        /// <param name="zaCobData"></param>
        /// <param name="zafCType"></param>
        /// <param name="zacbColDef"></param>
        /// <param name="zacbValueMax"></param>
        /// <param name="zaoffset"></param>
        /// <param name="zachrlen"></param>
        /// <param name="zavrchrl"></param>
        public static void ysetncharinf(RCB zarcb, SortedDictionary<UInt32, UInt32> zaSqlOpeOptions,
                                        COBOLData zaCobData,
                                        ref Int16 zafCType, ref UInt32 zacbColDef,
                                        ref Int32 zacbValueMax, ref Int32 zaoffset, ref Int32 zachrlen, ref Int32 zavrchrl)
        {
            // Handles a fixed N item whose bytes are already two per character. Unlike the X
            // helpers, LIACODE 1 binds wide unconditionally and only LIACODE 2 consults option 17.
            // The column size is set per branch, so any other LIACODE leaves it, zafCType and
            // zacbValueMax unchanged.
            Int32 zlLang;
            UInt32 zlkind;

            zlLang = zarcb.RCBWCILI.ILILIAA.LIACODE;
            switch (zlLang)
            {
                case 0:
                case 1:
                    zafCType = Win32.SQL_C_WCHAR;
                    // The data is already two bytes per character, so the wide buffer only adds
                    // the terminator: Length 20 gives 22 bytes.
                    zacbValueMax = zaCobData.Length + 2;
                    // The cast comes before the division, so this is unsigned integer division
                    // giving characters; Length 20 gives 10 and an odd Length such as 21 rounds
                    // down to 10.
                    zacbColDef = (UInt32)zaCobData.Length / 2;
                    break;
                case 2:
                    // 拡張オプション 17(文字列タイプオプション)
                    if (zaSqlOpeOptions.TryGetValue(17, out zlkind))
                    {
                        if (1 == zlkind)
                        {
                            zafCType = Win32.SQL_C_WCHAR;
                            zacbValueMax = zaCobData.Length + 2;
                            zacbColDef = (UInt32)zaCobData.Length / 2;
                        }
                        else
                        {
                            zafCType = Win32.SQL_C_CHAR;
                            // Narrow binding treats the bytes as a plain byte string: Length 20
                            // gives a 21-byte buffer and a column size of 20.
                            zacbValueMax = zaCobData.Length + 1;
                            zacbColDef = (UInt32)zaCobData.Length;
                        }
                    }
                    else
                    {
                        zafCType = Win32.SQL_C_CHAR;
                        zacbValueMax = zaCobData.Length + 1;
                        zacbColDef = (UInt32)zaCobData.Length;
                    }

                    break;
            }

            // The actual length here is in bytes and equals Length; it is not a character count.
            zaoffset = zaCobData.Offset;
            zachrlen = zaCobData.Length;
            zavrchrl = zaCobData.Length;
        }

        /// <summary>
        /// SQLのエンコーディングのためのメソッド
        /// </summary>
        /// <param name="zarcb"></param>
        /// <param name="zaSqlOpeOptions"></param>
        /// <param name="zavchartype"></param>
        /// <param name="zaCobData"></param>
        /// <param name="zafCType"></param>
        /// <param name="zacbColDef"></param>
        /// <param name="zacbValueMax"></param>
        /// <param name="zaoffset"></param>
        /// <param name="zachrlen"></param>
        /// <param name="zavrchrl"></param>
        public static void ysetvnchar2inf(RCB zarcb, SortedDictionary<UInt32, UInt32> zaSqlOpeOptions,
                                          UInt32 zavchartype, COBOLData zaCobData,
                                          ref Int16 zafCType, ref UInt32 zacbColDef,
                                          ref Int32 zacbValueMax, ref Int32 zaoffset, ref Int32 zachrlen, ref Int32 zavrchrl)
        {
            // Varying N item with a two-byte prefix that counts characters, followed by Length - 2
            // text bytes. Branching on LIACODE and option 17 matches ysetncharinf, and the prefix
            // is read in host order for 147 or byte-reversed for 148, as in ysetvchar2inf.
            Byte[] zllbuf = new Byte[2];
            Int32 zlindex = 0;
            Int32 zlLang;
            UInt32 zlkind;

            zlLang = zarcb.RCBWCILI.ILILIAA.LIACODE;
            switch (zlLang)
            {
                case 0:
                case 1:
                    zafCType = Win32.SQL_C_WCHAR;
                    // Example: Length 22 leaves 20 text bytes, giving a 22-byte wide buffer and a
                    // column size of 10 characters; the narrow branches give 21 and 20.
                    zacbValueMax = (zaCobData.Length - 2) + 2;
                    zacbColDef = (UInt32)(zaCobData.Length - 2) / 2;
                    break;
                case 2:
                    // 拡張オプション 17(文字列タイプオプション)
                    if (zaSqlOpeOptions.TryGetValue(17, out zlkind))
                    {
                        if (1 == zlkind)
                        {
                            zafCType = Win32.SQL_C_WCHAR;
                            zacbValueMax = (zaCobData.Length - 2) + 2;
                            zacbColDef = (UInt32)(zaCobData.Length - 2) / 2;
                        }
                        else
                        {
                            zafCType = Win32.SQL_C_CHAR;
                            zacbValueMax = (zaCobData.Length - 2) + 1;
                            zacbColDef = (UInt32)(zaCobData.Length - 2);
                        }
                    }
                    else
                    {
                        zafCType = Win32.SQL_C_CHAR;
                        zacbValueMax = (zaCobData.Length - 2) + 1;
                        zacbColDef = (UInt32)(zaCobData.Length - 2);
                    }

                    break;
            }

            zaoffset = zaCobData.Offset + 2;            // バッファデータの項目以降を設定
            zachrlen = zaCobData.Length - 2;            // バッファデータの可変長データ分から文字データのbyte数を求める為のマイナス値
            // A prefix of 5 characters becomes 10 bytes after the doubling at the end, whichever
            // byte order is used to read it.
            if (XDMPVARNCHAR2 == zavchartype)
            {
                zavrchrl = BitConverter.ToInt16(zaCobData.Block, zaCobData.Offset);
            }
            else
            {
                for (zlindex = 0; zlindex < 2; zlindex++)
                {
                    zllbuf[zlindex] = zaCobData.Block[zaCobData.Offset + 1 - zlindex];
                }
                zavrchrl = BitConverter.ToInt16(zllbuf, 0);
            }
            zavrchrl = zavrchrl * 2;            // バッファデータの文字数から文字データのbyte数を求める為に２倍の値を設定
        }

        /// <summary>
        /// SQLのエンコーディングのためのメソッド
        /// </summary>
        /// <param name="zarcb"></param>
        /// <param name="zaSqlOpeOptions"></param>
        /// <param name="zavchartype"></param>
        /// <param name="zaCobData"></param>
        /// <param name="zafCType"></param>
        /// <param name="zacbColDef"></param>
        /// <param name="zacbValueMax"></param>
        /// <param name="zaoffset"></param>
        /// <param name="zachrlen"></param>
        /// <param name="zavrchrl"></param>
        public static void ysetvnchar4inf(RCB zarcb, SortedDictionary<UInt32, UInt32> zaSqlOpeOptions,
                                          UInt32 zavchartype, COBOLData zaCobData,
                                          ref Int16 zafCType, ref UInt32 zacbColDef,
                                          ref Int32 zacbValueMax, ref Int32 zaoffset, ref Int32 zachrlen, ref Int32 zavrchrl)
        {
            // Four-byte-prefix form of ysetvnchar2inf: sizes use Length - 4, the text starts four
            // bytes in, type 149 reads the prefix in host order and 150 byte-reversed, and the
            // count is doubled to bytes at the end.
            Byte[] zllbuf = new Byte[4];
            Int32 zlindex = 0;
            Int32 zlLang;
            UInt32 zlkind;

            zlLang = zarcb.RCBWCILI.ILILIAA.LIACODE;
            switch (zlLang)
            {
                case 0:
                case 1:
                    zafCType = Win32.SQL_C_WCHAR;
                    // Example: Length 24 gives 20 text bytes, a 22-byte wide buffer and a
                    // 10-character column; the narrow branches give 21 and 20.
                    zacbValueMax = (zaCobData.Length - 4) + 2;
                    zacbColDef = (UInt32)(zaCobData.Length - 4) / 2;
                    break;
                case 2:
                    // 拡張オプション 17(文字列タイプオプション)
                    if (zaSqlOpeOptions.TryGetValue(17, out zlkind))
                    {
                        if (1 == zlkind)
                        {
                            zafCType = Win32.SQL_C_WCHAR;
                            zacbValueMax = (zaCobData.Length - 4) + 2;
                            zacbColDef = (UInt32)(zaCobData.Length - 4) / 2;
                        }
                        else
                        {
                            zafCType = Win32.SQL_C_CHAR;
                            zacbValueMax = (zaCobData.Length - 4) + 1;
                            zacbColDef = (UInt32)(zaCobData.Length - 4);
                        }
                    }
                    else
                    {
                        zafCType = Win32.SQL_C_CHAR;
                        zacbValueMax = (zaCobData.Length - 4) + 1;
                        zacbColDef = (UInt32)(zaCobData.Length - 4);
                    }

                    break;
            }
            
            zaoffset = zaCobData.Offset + 4;            // バッファデータの項目以降を設定
            zachrlen = zaCobData.Length - 4;            // バッファデータの可変長データ分から文字データのbyte数を求める為のマイナス値
            if (XDMPVARNCHAR4 == zavchartype)
            {
                zavrchrl = BitConverter.ToInt32(zaCobData.Block, zaCobData.Offset);
            }
            else
            {
                for (zlindex = 0; zlindex < 4; zlindex++)
                {
                    zllbuf[zlindex] = zaCobData.Block[zaCobData.Offset + 3 - zlindex];
                }
                zavrchrl = BitConverter.ToInt32(zllbuf, 0);
            }
            zavrchrl = zavrchrl * 2;            // バッファデータの文字数から文字データのbyte数を求める為に２倍の値を設定
        }

        /// <summary>
        /// データタイプ取得
        /// </summary>
        /// <param name="zarcb"></param>
        /// <param name="zaSqlOpeOptions"></param>
        /// <param name="zasqltypexfixed"></param>
        /// <param name="zasqltypexvariable"></param>
        /// <param name="zasqltypenfixed"></param>
        /// <param name="zasqltypenvariable"></param>
        public static void ygetdatatype(RCB zarcb, SortedDictionary<UInt32, UInt32> zaSqlOpeOptions,
                                        ref Int16 zasqltypexfixed, ref Int16 zasqltypexvariable,
                                        ref Int16 zasqltypenfixed, ref Int16 zasqltypenvariable)
        {
            // Picks four type codes, for fixed and variable X and N data, in two stages: first
            // from LIACODE and option 17, then per-output overrides from options 3 to 6. Any
            // LIACODE other than 0, 1 or 2 skips the first stage, so outputs keep their incoming
            // values unless an override applies.
            UInt32 zlkind;

            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                case 0:
                    // LIACODE 0 makes all four outputs wide regardless of option 17.
                    zasqltypexfixed = Win32.SQL_C_WCHAR;            // UNICODE文字型固定長
                    zasqltypexvariable = SQL_WVARCHAR;              // UNICODE文字型可変長
                    zasqltypenfixed = Win32.SQL_C_WCHAR;            // UNICODE文字型固定長
                    zasqltypenvariable = SQL_WVARCHAR;              // UNICODE文字型可変長
                    break;
                // Under LIACODE 1, option 17 absent or not equal to 1 makes only the X outputs
                // narrow; the N outputs stay wide, matching ysetncharinf, where LIACODE 1 always
                // binds wide.
                case 1:
                    // 拡張オプション 17(文字列タイプオプション)
                    if (zaSqlOpeOptions.TryGetValue(17, out zlkind))
                    {
                        if (1 == zlkind)
                        {
                            zasqltypexfixed = Win32.SQL_C_WCHAR;            // UNICODE文字型固定長
                            zasqltypexvariable = SQL_WVARCHAR;              // UNICODE文字型可変長
                            zasqltypenfixed = Win32.SQL_C_WCHAR;            // UNICODE文字型固定長
                            zasqltypenvariable = SQL_WVARCHAR;              // UNICODE文字型可変長
                        }
                        else
                        {
                            zasqltypexfixed = Win32.SQL_C_CHAR;             // 文字型固定長
                            zasqltypexvariable = SQL_VARCHAR;               // 文字型可変長
                            zasqltypenfixed = Win32.SQL_C_WCHAR;            // UNICODE文字型固定長
                            zasqltypenvariable = SQL_WVARCHAR;              // UNICODE文字型可変長
                        }
                    }
                    else
                    {
                        zasqltypexfixed = Win32.SQL_C_CHAR;             // 文字型固定長
                        zasqltypexvariable = SQL_VARCHAR;               // 文字型可変長
                        zasqltypenfixed = Win32.SQL_C_WCHAR;            // UNICODE文字型固定長
                        zasqltypenvariable = SQL_WVARCHAR;              // UNICODE文字型可変長
                    }
                    break;
                // Under LIACODE 2, option 17 switches all four outputs together.
                case 2:
                    // 拡張オプション 17(文字列タイプオプション)
                    if (zaSqlOpeOptions.TryGetValue(17, out zlkind))
                    {
                        if (1 == zlkind)
                        {
                            zasqltypexfixed = Win32.SQL_C_WCHAR;    // UNICODE文字型固定長
                            zasqltypexvariable = SQL_WVARCHAR;      // UNICODE文字型可変長
                            zasqltypenfixed = Win32.SQL_C_WCHAR;    // UNICODE文字型固定長
                            zasqltypenvariable = SQL_WVARCHAR;      // UNICODE文字型可変長
                        }
                        else
                        {
                            zasqltypexfixed = Win32.SQL_C_CHAR;     // 文字型固定長
                            zasqltypexvariable = SQL_VARCHAR;       // 文字型可変長
                            zasqltypenfixed = Win32.SQL_C_CHAR;     // 文字型固定長
                            zasqltypenvariable = SQL_VARCHAR;       // 文字型可変長
                        }
                    }
                    else
                    {
                        zasqltypexfixed = Win32.SQL_C_CHAR;     // 文字型固定長
                        zasqltypexvariable = SQL_VARCHAR;       // 文字型可変長
                        zasqltypenfixed = Win32.SQL_C_CHAR;     // 文字型固定長
                        zasqltypenvariable = SQL_VARCHAR;       // 文字型可変長
                    }
                    break;
            }

            // 拡張オプション 3(固定長オプション) 非日本語固定長(X)データの型
            if (zaSqlOpeOptions.TryGetValue(3, out zlkind))
            {
                if (0 == zlkind)
                {
                    zasqltypexfixed = Win32.SQL_C_WCHAR;        // UNICODE文字型固定長
                }
                else if (1 == zlkind)
                {
                    zasqltypexfixed = Win32.SQL_C_CHAR;         // 文字型固定長
                }
            }

            // 拡張オプション 4(可変長オプション) 非日本語可変長(X)データの型
            if (zaSqlOpeOptions.TryGetValue(4, out zlkind))
            {
                // Option 4, like option 6 below, uses the values 2 and 3 rather than 0 and 1 to
                // choose wide or narrow.
                if (2 == zlkind)
                {
                    zasqltypexvariable = SQL_WVARCHAR;          // UNICODE文字型可変長
                }
                else if (3 == zlkind)
                {
                    zasqltypexvariable = SQL_VARCHAR;           // 文字型可変長
                }
            }

            // 拡張オプション 5(固定長オプション) 日本語固定長(N)データの型
            if (zaSqlOpeOptions.TryGetValue(5, out zlkind))
            {
                // Option 5 uses the same 0 for wide and 1 for narrow as option 3, but acts on the
                // fixed N output.
                if (0 == zlkind)
                {
                    zasqltypenfixed = Win32.SQL_C_WCHAR;        // UNICODE文字型
                }
                else if (1 == zlkind)
                {
                    zasqltypenfixed = Win32.SQL_C_CHAR;         // 文字型
                }
            }

            // 拡張オプション 6(可変長オプション) 日本語可変長(N)データの型
            if (zaSqlOpeOptions.TryGetValue(6, out zlkind))
            {
                if (2 == zlkind)
                {
                    zasqltypenvariable = SQL_WVARCHAR;          // UNICODE文字型可変長
                }
                else if (3 == zlkind)
                {
                    zasqltypenvariable = SQL_VARCHAR;           // 文字型可変長
                }
            }
        }
        #endregion
    }
}
