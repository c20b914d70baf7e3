/*
 * Derives ADO.NET parameter metadata for a COBOL host item: its DbType, a maximum value size, the
 * byte offset of the text in the data block, the declared text length and, for varying items, the
 * length held in the item's prefix. ysetcharinf1 and ysetcharinf2 dispatch on the item kind to one
 * helper per kind: fixed, 2-byte-prefixed and 4-byte-prefixed, each in plain and national form.
 * Each helper chooses the type from the RCB's runtime encoding and, under R_SJIS (and UTF8_SINGLE
 * for plain items), from the PPW_CHAR or PPW_NCHAR option. Overloads taking zalinecnt address one
 * element of a repeated item.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    public static class SQLEncoding
    {
        /// <summary>
        /// Yields only the DbType and maximum value size for an item kind. The offset and length
        /// outputs of the chosen helper go into locals and are not returned.
        /// </summary>
        public static void ysetcharinf1(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData,
                    out DbType zafCType, out int zacbValueMax)
        {
            int zolwoffset;
            int zolwchrl = 0;
            int zolwvrchrl = 0;
            // These defaults survive when zavchartype matches no case, so an unknown kind yields
            // DbType.String with size 0 rather than an error.
            zafCType = DbType.String;
            zacbValueMax = 0;
            switch (zavchartype)
            {
                case RuntimeSql.vchart1:
                    // Plain fixed-length items share one helper; the paired varying kinds share a
                    // helper that tells them apart by the zavchartype value it is passed.
                    ysetcharinf(zarcb, zaSqlOpeOptions, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl);
                    break;
                case RuntimeSql.vchart2a:
                case RuntimeSql.vchart2e:
                    ysetvchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl);
                    break;
                case RuntimeSql.vchart4a:
                case RuntimeSql.vchart4e:
                    ysetvchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl);
                    break;
                case RuntimeSql.nchart1:
                    ysetncharinf(zarcb, zaSqlOpeOptions, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl);
                    break;
                case RuntimeSql.nvchart2a:
                case RuntimeSql.nvchart2e:
                    ysetvnchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl);
                    break;
                case RuntimeSql.nvchart4a:
                case RuntimeSql.nvchart4e:
                    ysetvnchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The same dispatch as the overload above, but it passes zalinecnt through, so each helper
        /// computes the size and type for the zalinecnt-th element of a repeated item. Type and
        /// size do not depend on the element; only the offsets inside the helpers do.
        /// </summary>
        public static void ysetcharinf1(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData,
            out DbType zafCType, out int zacbValueMax, int zalinecnt)
        {
            int zolwoffset;
            int zolwchrl = 0;
            int zolwvrchrl = 0;
            zafCType = DbType.String;
            zacbValueMax = 0;
            switch (zavchartype)
            {
                case RuntimeSql.vchart1:
                    ysetcharinf(zarcb, zaSqlOpeOptions, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl, zalinecnt);
                    break;
                case RuntimeSql.vchart2a:
                case RuntimeSql.vchart2e:
                    ysetvchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl, zalinecnt);
                    break;
                case RuntimeSql.vchart4a:
                case RuntimeSql.vchart4e:
                    ysetvchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl, zalinecnt);
                    break;
                case RuntimeSql.nchart1:
                    ysetncharinf(zarcb, zaSqlOpeOptions, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl, zalinecnt);
                    break;
                case RuntimeSql.nvchart2a:
                case RuntimeSql.nvchart2e:
                    ysetvnchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl, zalinecnt);
                    break;
                case RuntimeSql.nvchart4a:
                case RuntimeSql.nvchart4e:
                    ysetvnchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zafCType, out zacbValueMax, out zolwoffset, out zolwchrl, out zolwvrchrl, zalinecnt);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The counterpart of ysetcharinf1 for locating data. It returns the text offset, the
        /// declared text length and the maximum value size (as zabuflen), and drops the chosen
        /// DbType. An unmatched kind leaves all three at 0.
        /// </summary>
        public static void ysetcharinf2(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData,
                    out int zaoffset, out int zachrlen, out int zabuflen)
        {
            DbType zolfCType = DbType.String;
            int zolwvrchrl = 0; /* 可変長項目に格納されている数値の長さ */
            zachrlen = 0;
            zabuflen = 0;
            zaoffset = 0;
            switch (zavchartype)
            {
                case RuntimeSql.vchart1:
                    // The argument order differs from the helper's parameter order: the helper's
                    // size output lands in zabuflen, its offset in zaoffset, and its text length
                    // in zachrlen.
                    ysetcharinf(zarcb, zaSqlOpeOptions, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl);
                    break;
                case RuntimeSql.vchart2a:
                case RuntimeSql.vchart2e:
                    ysetvchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl);
                    break;
                case RuntimeSql.vchart4a:
                case RuntimeSql.vchart4e:
                    ysetvchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl);
                    break;
                case RuntimeSql.nchart1:
                    ysetncharinf(zarcb, zaSqlOpeOptions, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl);
                    break;
                case RuntimeSql.nvchart2a:
                case RuntimeSql.nvchart2e:
                    ysetvnchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl);
                    break;
                case RuntimeSql.nvchart4a:
                case RuntimeSql.nvchart4e:
                    ysetvnchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Element-addressed form of ysetcharinf2: zaoffset comes back shifted to the zalinecnt-th
        /// element, while zachrlen and zabuflen match the single-item call.
        /// </summary>
        public static void ysetcharinf2(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData,
                    out int zaoffset, out int zachrlen, out int zabuflen, int zalinecnt)
        {
            DbType zolfCType = DbType.String;
            int zolwvrchrl = 0; /* 可変長項目に格納されている数値の長さ */
            zachrlen = 0;
            zabuflen = 0;
            zaoffset = 0;
            switch (zavchartype)
            {
                case RuntimeSql.vchart1:
                    ysetcharinf(zarcb, zaSqlOpeOptions, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl, zalinecnt);
                    break;
                case RuntimeSql.vchart2a:
                case RuntimeSql.vchart2e:
                    ysetvchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl, zalinecnt);
                    break;
                case RuntimeSql.vchart4a:
                case RuntimeSql.vchart4e:
                    ysetvchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl, zalinecnt);
                    break;
                case RuntimeSql.nchart1:
                    ysetncharinf(zarcb, zaSqlOpeOptions, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl, zalinecnt);
                    break;
                case RuntimeSql.nvchart2a:
                case RuntimeSql.nvchart2e:
                    ysetvnchar2inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl, zalinecnt);
                    break;
                case RuntimeSql.nvchart4a:
                case RuntimeSql.nvchart4e:
                    ysetvnchar4inf(zarcb, zaSqlOpeOptions, zavchartype, zaCobData, out zolfCType, out zabuflen, out zaoffset, out zachrlen, out zolwvrchrl, zalinecnt);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fixed-length plain character item. The offset is the item's own offset, and both length
        /// outputs equal the declared length, since a fixed item has no prefix.
        /// </summary>
        public static void ysetcharinf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax, out int zaoffset, out int zachrlen, out int zavrchrl)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset = 0;
            zachrlen = 0;
            zavrchrl = 0; /* 可変長項目に格納されている数値の長さ */
            uint zolfpays_display_code;
            // The switch only picks the type and size. Encodings other than UTF8_SINGLE, R_SJIS
            // and UCS leave DbType.String with size 0, but the offset and lengths below are still
            // set.
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                case RuntimeEncoding.UTF8_SINGLE:
                case RuntimeEncoding.R_SJIS:
                    // A missing PPW_CHAR entry is handled the same way as any value other than
                    // CHAR_DBCS: the item is bound as fixed ANSI text sized at its byte length.
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_CHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.CHAR_DBCS == zolfpays_display_code)
                        {
                            zafCType = DbType.StringFixedLength;
                            // The DBCS setting binds as Unicode fixed text with double the byte
                            // length, e.g. a 10-byte item gives a maximum of 20.
                            zacbValueMax = zaCobData.Length * 2;
                        }
                        else
                        {
                            zafCType = DbType.AnsiStringFixedLength;
                            zacbValueMax = zaCobData.Length;
                        }
                    }
                    else
                    {
                        zafCType = DbType.AnsiStringFixedLength;
                        zacbValueMax = zaCobData.Length;
                    }
                    break;
                // Under UCS the type is always Unicode fixed text with the doubled size,
                // regardless of any option.
                case RuntimeEncoding.UCS:
                    zafCType = DbType.StringFixedLength;
                    zacbValueMax = zaCobData.Length * 2;
                    break;
                default:
                    break;
            }
            // The assignment happens after the switch, so it applies to every encoding, including
            // ones that matched no case.
            zaoffset = zaCobData.Offset;
            zachrlen = zaCobData.Length;
            zavrchrl = zaCobData.Length;
        }

        /// <summary>
        /// Element-addressed version of ysetcharinf. Type and size are chosen exactly as in the
        /// single-item form; only the offset moves.
        /// </summary>
        public static void ysetcharinf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax, out int zaoffset, out int zachrlen, out int zavrchrl, int zalinecnt)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset = 0;
            zachrlen = 0;
            zavrchrl = 0; /* 可変長項目に格納されている数値の長さ */
            uint zolfpays_display_code;
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                case RuntimeEncoding.UTF8_SINGLE:
                case RuntimeEncoding.R_SJIS:
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_CHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.CHAR_DBCS == zolfpays_display_code)
                        {
                            zafCType = DbType.StringFixedLength;
                            zacbValueMax = zaCobData.Length * 2;
                        }               
                        else            
                        {               
                            zafCType = DbType.AnsiStringFixedLength;
                            zacbValueMax = zaCobData.Length;
                        }               
                    }                   
                    else                
                    {                   
                        zafCType = DbType.AnsiStringFixedLength;
                        zacbValueMax = zaCobData.Length;
                    }                   
                    break;              
                case RuntimeEncoding.UCS:
                    zafCType = DbType.StringFixedLength;
                    zacbValueMax = zaCobData.Length * 2;
                    break;              
                default:                
                    break;              
            }
            // zalinecnt counts from 1 and each element spans Length bytes. For example, Offset
            // 100, Length 10 and zalinecnt 3 give 100 + 2 × 10 = 120, and zalinecnt 1 gives the
            // item's own offset.
            zaoffset = zaCobData.Offset + (zalinecnt - 1) * zaCobData.Length;
            zachrlen = zaCobData.Length;
            zavrchrl = zaCobData.Length;
        }

        /// <summary>
        /// Varying plain item with a 2-byte length prefix. The text follows the prefix, the
        /// declared text length excludes the prefix, and zavrchrl returns the count stored in the
        /// prefix.
        /// </summary>
        public static void ysetvchar2inf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax, out int zaoffset, out int zachrlen, out int zavrchrl)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset = 0;
            zachrlen = 0;
            zavrchrl = 0; /* 可変長項目に格納されている数値の長さ */
            // Scratch buffer for the reversed prefix bytes; its size fits the Int16 read below.
            byte[] zolwvchar2 = new byte[2];
            int zolwloponcnt;
            uint zolfpays_display_code;
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                case RuntimeEncoding.UTF8_SINGLE:
                case RuntimeEncoding.R_SJIS:
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_CHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.CHAR_DBCS == zolfpays_display_code)
                        {
                            zafCType = DbType.String;
                            // The prefix is taken off before sizing. A 12-byte item gives (12 - 2)
                            // × 2 = 20 under DBCS or UCS, and 10 as ANSI text. The type is the
                            // variable-length String or AnsiString, not the fixed-length one used
                            // for fixed items.
                            zacbValueMax = (zaCobData.Length - 2) * 2;
                        }               
                        else            
                        {               
                            zafCType = DbType.AnsiString;
                            zacbValueMax = zaCobData.Length - 2;
                        }               
                    }                   
                    else                
                    {                   
                        zafCType = DbType.AnsiString;
                        zacbValueMax = zaCobData.Length - 2;
                    }                   
                    break;              
                case RuntimeEncoding.UCS: /* UCS-2 */
                    zafCType = DbType.String;
                    zacbValueMax = (zaCobData.Length - 2) * 2;
                    break;              
                default:                
                    break;              
            }
            // Skips the prefix so the offset points at the first text byte; the declared text
            // length drops by the same amount.
            zaoffset = zaCobData.Offset + RuntimeSql.vchar2_size;
            zachrlen = zaCobData.Length - RuntimeSql.vchar2_size;
            // Only vchart2a reads the prefix in place. Every other kind, in practice vchart2e,
            // takes the byte-reversed path below.
            if (zavchartype == RuntimeSql.vchart2a)
            {
                // BitConverter uses the host's byte order, and the Int16 is sign-extended to int,
                // so a prefix with its high bit set yields a negative length.
                zavrchrl = BitConverter.ToInt16(zaCobData.Block, zaCobData.Offset);
            }
            else
            {
                // Copies the prefix bytes in reverse order before converting. On a little-endian
                // host this reads the prefix as big-endian, e.g. bytes 00 05 give 5, where the
                // in-place read would give 1280.
                for (zolwloponcnt = 0; zolwloponcnt < RuntimeSql.vchar2_size; zolwloponcnt++)
                {
                    zolwvchar2[zolwloponcnt] = zaCobData.Block[zaCobData.Offset + RuntimeSql.vchar2_size - 1 - zolwloponcnt];
                }
                zavrchrl = BitConverter.ToInt16(zolwvchar2, 0);
            }
        }

        /// <summary>
        /// Element-addressed form of ysetvchar2inf. Each element is Length bytes including its own
        /// prefix, so both the prefix and the text shift by (zalinecnt - 1) × Length.
        /// </summary>
        public static void ysetvchar2inf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax, out int zaoffset, out int zachrlen, out int zavrchrl, int zalinecnt)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset     = 0;
            zachrlen     = 0;
            zavrchrl     = 0;    /* 可変長項目に格納されている数値の長さ */
            byte[] zolwvchar2 = new byte[2];
            int zolwloponcnt;   /* ループカウンタ */
            uint zolfpays_display_code;
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                case RuntimeEncoding.UTF8_SINGLE:
                case RuntimeEncoding.R_SJIS:
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_CHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.CHAR_DBCS == zolfpays_display_code)
                        {
                            zafCType = DbType.String;
                            zacbValueMax = (zaCobData.Length - 2) * 2;
                        }               
                        else            
                        {               
                            zafCType = DbType.AnsiString;
                            zacbValueMax = zaCobData.Length - 2;
                        }               
                    }                   
                    else                
                    {                   
                        zafCType = DbType.AnsiString;
                        zacbValueMax = zaCobData.Length - 2;
                    }                   
                    break;              
                case RuntimeEncoding.UCS: /* UCS-2 */
                    zafCType = DbType.String;
                    zacbValueMax = (zaCobData.Length - 2) * 2;
                    break;              
                default:                
                    break;              
            }
            // Example: Offset 0, Length 12, zalinecnt 2 puts the element's prefix at byte 12 and
            // its text at 12 + vchar2_size.
            zaoffset = zaCobData.Offset + RuntimeSql.vchar2_size + (zalinecnt - 1) * zaCobData.Length;
            zachrlen = zaCobData.Length - RuntimeSql.vchar2_size;
            if (zavchartype == RuntimeSql.vchart2a)
            {
                // The prefix is read at the element's start, without the vchar2_size added to
                // zaoffset above.
                zavrchrl = BitConverter.ToInt16(zaCobData.Block, zaCobData.Offset + (zalinecnt - 1) * zaCobData.Length);
            }
            else
            {
                for (zolwloponcnt = 0; zolwloponcnt < RuntimeSql.vchar2_size; zolwloponcnt++)
                {
                    // Same reversal as the single-item form, applied to the bytes at the shifted
                    // element start.
                    zolwvchar2[zolwloponcnt] = zaCobData.Block[zaCobData.Offset + (zalinecnt - 1) * zaCobData.Length + RuntimeSql.vchar2_size - 1 - zolwloponcnt];
                }
                zavrchrl = BitConverter.ToInt16(zolwvchar2, 0);
            }
        }
         
        /// <summary>
        /// Same as ysetvchar2inf but with a 4-byte prefix read as Int32. Sizes subtract 4 instead
        /// of 2, and the text starts vchar4_size bytes in.
        /// </summary>
        public static void ysetvchar4inf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax, out int zaoffset, out int zachrlen, out int zavrchrl)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset = 0;
            zachrlen = 0;
            zavrchrl = 0;

            // Holds the reversed 4 prefix bytes for the Int32 conversion.
            byte[] zolwvchar4 = new byte[4];
            int zolwloponcnt;
            uint zolfpays_display_code;
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                case RuntimeEncoding.UTF8_SINGLE:
                case RuntimeEncoding.R_SJIS:
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_CHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.CHAR_DBCS == zolfpays_display_code)
                        {
                            zafCType = DbType.String;
                            // A 20-byte item gives (20 - 4) × 2 = 32 under DBCS or UCS, and 16 as
                            // ANSI.
                            zacbValueMax = (zaCobData.Length - 4) * 2;
                        }               
                        else            
                        {               
                            zafCType = DbType.AnsiString;
                            zacbValueMax = zaCobData.Length - 4;
                        }               
                    }                   
                    else                
                    {                   
                        zafCType = DbType.AnsiString;
                        zacbValueMax = zaCobData.Length - 4;
                    }                   
                    break;              
                case RuntimeEncoding.UCS: /* UCS-2 */
                    zafCType = DbType.String;
                    zacbValueMax = (zaCobData.Length - 4) * 2;
                    break;              
                default:                
                    break;              
            }
            zaoffset = zaCobData.Offset + RuntimeSql.vchar4_size;
            zachrlen = zaCobData.Length - RuntimeSql.vchar4_size;
            // vchart4a reads the prefix in host byte order; other kinds reverse its 4 bytes first,
            // so on a little-endian host bytes 00 00 00 07 give 7.
            if (zavchartype == RuntimeSql.vchart4a)
            {
                zavrchrl = BitConverter.ToInt32(zaCobData.Block, zaCobData.Offset);
            }
            else
            {
                for (zolwloponcnt = 0; zolwloponcnt < RuntimeSql.vchar4_size; zolwloponcnt++)
                {
                    zolwvchar4[zolwloponcnt] = zaCobData.Block[zaCobData.Offset + RuntimeSql.vchar4_size - 1 - zolwloponcnt];
                }
                zavrchrl = BitConverter.ToInt32(zolwvchar4, 0);
            }
        }

        /// <summary>
        /// Element-addressed form of ysetvchar4inf, using a stride of Length bytes per element
        /// including its 4-byte prefix.
        /// </summary>
        public static void ysetvchar4inf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax, out int zaoffset, out int zachrlen, out int zavrchrl, int zalinecnt)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset     = 0;
            zachrlen     = 0;
            zavrchrl     = 0;    /* 可変長項目に格納されている数値の長さ */
            byte[] zolwvchar4 = new byte[4];
            int zolwloponcnt;   /* ループカウンタ */
            uint zolfpays_display_code;
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                case RuntimeEncoding.UTF8_SINGLE:
                case RuntimeEncoding.R_SJIS:
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_CHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.CHAR_DBCS == zolfpays_display_code)
                        {
                            zafCType = DbType.String;
                            zacbValueMax = (zaCobData.Length - 4) * 2;
                        }               
                        else            
                        {               
                            zafCType = DbType.AnsiString;
                            zacbValueMax = zaCobData.Length - 4;
                        }               
                    }                   
                    else                
                    {                   
                        zafCType = DbType.AnsiString;
                        zacbValueMax = zaCobData.Length - 4;
                    }                   
                    break;              
                case RuntimeEncoding.UCS: /* UCS-2 */
                    zafCType = DbType.String;
                    zacbValueMax = (zaCobData.Length - 4) * 2;
                    break;              
                default:                
                    break;              
            }
            // For example, Offset 40, Length 20 and zalinecnt 3 place the prefix at 80 and the
            // text at 80 + vchar4_size.
            zaoffset = zaCobData.Offset + RuntimeSql.vchar4_size + (zalinecnt - 1) * zaCobData.Length;
            zachrlen = zaCobData.Length - RuntimeSql.vchar4_size;
            if (zavchartype == RuntimeSql.vchart4a)
            {
                zavrchrl = BitConverter.ToInt32(zaCobData.Block, zaCobData.Offset + (zalinecnt - 1) * zaCobData.Length);
            }
            else
            {
                for (zolwloponcnt = 0; zolwloponcnt < RuntimeSql.vchar4_size; zolwloponcnt++)
                {
                    // Reverses the 4 prefix bytes at the shifted element start, as the single-item
                    // form does at the item start.
                    zolwvchar4[zolwloponcnt] = zaCobData.Block[zaCobData.Offset + (zalinecnt - 1) * zaCobData.Length + RuntimeSql.vchar4_size - 1 - zolwloponcnt];
                }
                zavrchrl = BitConverter.ToInt32(zolwvchar4, 0);
            }
        }

        /// <summary>
        /// Fixed-length national item. Unlike the plain fixed form, the size is never doubled: it
        /// is the byte length for every handled encoding. The option checked is PPW_NCHAR, and only
        /// under R_SJIS.
        /// </summary>
        public static void ysetncharinf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax,
                        out int zaoffset, out int zachrlen, out int zavrchrl)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset     = 0;
            zachrlen     = 0;
            zavrchrl     = 0;    /* 可変長項目に格納されている数値の長さ */
            uint zolfpays_display_code;
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                // UCS and UTF8_SINGLE always bind as Unicode fixed text with size Length; no
                // option is consulted.
                case RuntimeEncoding.UCS:
                case RuntimeEncoding.UTF8_SINGLE:
                    zafCType = DbType.StringFixedLength;
                    zacbValueMax = zaCobData.Length;
                    break;
                // Under R_SJIS, only an NCHAR_UTF16 setting gives Unicode fixed text. A missing
                // entry or any other value gives ANSI fixed text, and the size is Length either
                // way.
                case RuntimeEncoding.R_SJIS:
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_NCHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.NCHAR_UTF16 == zolfpays_display_code)
                        {
                            zafCType = DbType.StringFixedLength;
                        }
                        else
                        {
                            zafCType = DbType.AnsiStringFixedLength;
                        }
                    }
                    else
                    {
                        zafCType = DbType.AnsiStringFixedLength;
                    }
                    zacbValueMax = zaCobData.Length;
                    break;
                default:
                    break;
            }
            // The fixed national item has no prefix, so the offset and both lengths are the raw
            // item values.
            zaoffset = zaCobData.Offset;
            zachrlen = zaCobData.Length;
            zavrchrl = zaCobData.Length;
        }

        /// <summary>
        /// Element-addressed form of ysetncharinf; the type and size rules are unchanged.
        /// </summary>
        public static void ysetncharinf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax,
                        out int zaoffset, out int zachrlen, out int zavrchrl, int zalinecnt)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset     = 0;
            zachrlen     = 0;
            zavrchrl     = 0;    /* 可変長項目に格納されている数値の長さ */
            uint zolfpays_display_code;
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                case RuntimeEncoding.UCS:
                case RuntimeEncoding.UTF8_SINGLE:
                    zafCType = DbType.StringFixedLength;
                    zacbValueMax = zaCobData.Length;
                    break;               
                case RuntimeEncoding.R_SJIS:
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_NCHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.NCHAR_UTF16 == zolfpays_display_code)
                        {
                            zafCType = DbType.StringFixedLength;
                        }
                        else
                        {
                            zafCType = DbType.AnsiStringFixedLength;
                        }
                    }
                    else
                    {
                        zafCType = DbType.AnsiStringFixedLength;
                    }
                    zacbValueMax = zaCobData.Length;
                    break;
                default:
                    break;
            }            
            // The stride is the full element length, e.g. Offset 0, Length 8 and zalinecnt 4 give
            // 24.
            zaoffset = zaCobData.Offset + (zalinecnt - 1) * zaCobData.Length;
            zachrlen = zaCobData.Length;
            zavrchrl = zaCobData.Length;
        }            

        /// <summary>
        /// Varying national item with a 2-byte prefix. The type is String or AnsiString and the
        /// size is Length - 2 with no doubling. The prefix count is read as for plain varying items
        /// and then doubled.
        /// </summary>
        public static void ysetvnchar2inf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax, out int zaoffset, out int zachrlen, out int zavrchrl)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset = 0;
            zachrlen = 0;
            zavrchrl = 0; /* 可変長項目に格納されている数値の長さ */
            byte[] zolwvchar2 = new byte[2];
            int zolwloponcnt;
            uint zolfpays_display_code;
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                case RuntimeEncoding.UCS:
                case RuntimeEncoding.UTF8_SINGLE:
                    // UCS and UTF8_SINGLE always bind as variable Unicode text; a 12-byte item
                    // gives size 10.
                    zafCType = DbType.String;
                    zacbValueMax = zaCobData.Length - 2;
                    break;
                case RuntimeEncoding.R_SJIS:
                    // Under R_SJIS the choice follows PPW_NCHAR: NCHAR_UTF16 gives String, and
                    // anything else, including a missing entry, gives AnsiString.
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_NCHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.NCHAR_UTF16 == zolfpays_display_code)
                        {
                            zafCType = DbType.String;
                        }
                        else
                        {
                            zafCType = DbType.AnsiString;
                        }
                    }
                    else
                    {
                        zafCType = DbType.AnsiString;
                    }
                    zacbValueMax = zaCobData.Length - 2;
                    break;
                default:
                    break;
            }
            zaoffset = zaCobData.Offset + RuntimeSql.vchar2_size;
            zachrlen = zaCobData.Length - RuntimeSql.vchar2_size;
            // The in-place read is keyed to nvchart2a here, not vchart2a; other kinds reverse the
            // prefix bytes.
            if (zavchartype == RuntimeSql.nvchart2a)
            {
                zavrchrl = BitConverter.ToInt16(zaCobData.Block, zaCobData.Offset);
            }
            else
            {
                for (zolwloponcnt = 0; zolwloponcnt < RuntimeSql.vchar2_size; zolwloponcnt++)
                {
                    zolwvchar2[zolwloponcnt] = zaCobData.Block[zaCobData.Offset + RuntimeSql.vchar2_size - 1 - zolwloponcnt];
                }
                zavrchrl = BitConverter.ToInt16(zolwvchar2, 0);
            }
            // Doubles the stored count, so a prefix holding 5 returns 10. The plain varying forms
            // return the prefix value unchanged.
            zavrchrl = zavrchrl * 2;
        }

        /// <summary>
        /// Element-addressed form of ysetvnchar2inf. The offsets shift by (zalinecnt - 1) × Length,
        /// and the stored count is still doubled.
        /// </summary>
        public static void ysetvnchar2inf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax, out int zaoffset, out int zachrlen, out int zavrchrl, int zalinecnt)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset = 0;
            zachrlen = 0;
            zavrchrl = 0; /* 可変長項目に格納されている数値の長さ */
            byte[] zolwvchar2 = new byte[2];
            int zolwloponcnt;
            uint zolfpays_display_code;
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {                  
                case RuntimeEncoding.UCS:
                case RuntimeEncoding.UTF8_SINGLE:
                    zafCType = DbType.String;
                    zacbValueMax = zaCobData.Length - 2;
                    break;     
                case RuntimeEncoding.R_SJIS:
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_NCHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.NCHAR_UTF16 == zolfpays_display_code)
                        {
                            zafCType = DbType.String;
                        }
                        else
                        {
                            zafCType = DbType.AnsiString;
                        }
                    }
                    else
                    {
                        zafCType = DbType.AnsiString;
                    }
                    zacbValueMax = zaCobData.Length - 2;
                    break;
                default:
                    break;
            }
            // Example: Offset 10, Length 12 and zalinecnt 2 give text at 22 + vchar2_size and the
            // prefix at 22.
            zaoffset = zaCobData.Offset + RuntimeSql.vchar2_size + (zalinecnt - 1) * zaCobData.Length;
            zachrlen = zaCobData.Length - RuntimeSql.vchar2_size;
            if (zavchartype == RuntimeSql.nvchart2a)
            {
                zavrchrl = BitConverter.ToInt16(zaCobData.Block, zaCobData.Offset + (zalinecnt - 1) * zaCobData.Length);
            }
            else
            {
                for (zolwloponcnt = 0; zolwloponcnt < RuntimeSql.vchar2_size; zolwloponcnt++)
                {
                    zolwvchar2[zolwloponcnt] = zaCobData.Block[zaCobData.Offset + (zalinecnt - 1) * zaCobData.Length + RuntimeSql.vchar2_size - 1 - zolwloponcnt];
                }
                zavrchrl = BitConverter.ToInt16(zolwvchar2, 0);
            }
            // Doubling applies after either byte-order path, as in the single-item form.
            zavrchrl = zavrchrl * 2;
        }

        /// <summary>
        /// Varying national item with a 4-byte prefix. It follows the same type rules as
        /// ysetvnchar2inf, but the size is Length - 4 and the prefix is read as Int32 before
        /// doubling.
        /// </summary>
        public static void ysetvnchar4inf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax, out int zaoffset, out int zachrlen, out int zavrchrl)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset = 0;
            zachrlen = 0;
            zavrchrl = 0; /* 可変長項目に格納されている数値の長さ */
            byte[] zolwvchar4 = new byte[4];
            int zolwloponcnt;
            uint zolfpays_display_code;
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {                   
                case RuntimeEncoding.UCS:
                case RuntimeEncoding.UTF8_SINGLE:
                    zafCType = DbType.String;
                    zacbValueMax = zaCobData.Length - 4;
                    break;      
                case RuntimeEncoding.R_SJIS:
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_NCHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.NCHAR_UTF16 == zolfpays_display_code)
                        {
                            zafCType = DbType.String;
                        }
                        else
                        {
                            zafCType = DbType.AnsiString;
                        }
                    }
                    else
                    {
                        zafCType = DbType.AnsiString;
                    }

                    zacbValueMax = zaCobData.Length - 4;
                    break;
                default:
                    break;
            }
            zaoffset = zaCobData.Offset + RuntimeSql.vchar4_size;
            zachrlen = zaCobData.Length - RuntimeSql.vchar4_size;
            // nvchart4a reads the prefix in host byte order; other kinds reverse its 4 bytes
            // first.
            if (zavchartype == RuntimeSql.nvchart4a)
            {
                zavrchrl = BitConverter.ToInt32(zaCobData.Block, zaCobData.Offset);
            }
            else
            {
                for (zolwloponcnt = 0; zolwloponcnt < RuntimeSql.vchar4_size; zolwloponcnt++)
                {
                    zolwvchar4[zolwloponcnt] = zaCobData.Block[zaCobData.Offset + RuntimeSql.vchar4_size - 1 - zolwloponcnt];
                }
                zavrchrl = BitConverter.ToInt32(zolwvchar4, 0);
            }
            // A prefix holding 7 returns 14. The doubling is done in int arithmetic on the Int32
            // just read.
            zavrchrl = zavrchrl * 2;
        }

        /// <summary>
        /// Element-addressed form of ysetvnchar4inf, using an element stride of Length bytes
        /// including the 4-byte prefix.
        /// </summary>
        public static void ysetvnchar4inf(RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions, uint zavchartype, COBOLData zaCobData, out DbType zafCType, out int zacbValueMax, out int zaoffset, out int zachrlen, out int zavrchrl, int zalinecnt)
        {
            zafCType = DbType.String;
            zacbValueMax = 0;
            zaoffset = 0;
            zachrlen = 0;
            zavrchrl = 0;   /* 可変長項目に格納されている数値の長さ */
            byte[] zolwvchar4 = new byte[4];
            int zolwloponcnt;   /* ループカウンタ */
            uint zolfpays_display_code;
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                case RuntimeEncoding.UCS:
                case RuntimeEncoding.UTF8_SINGLE:
                    zafCType = DbType.String;
                    zacbValueMax = zaCobData.Length - 4;
                    break;
                case RuntimeEncoding.R_SJIS:
                    if (zaSqlOpeOptions.TryGetValue(SqlOpeOptions.PPW_NCHAR, out zolfpays_display_code))
                    {
                        if (SqlOptions.NCHAR_UTF16 == zolfpays_display_code)
                        {
                            zafCType = DbType.String;
                        }
                        else
                        {
                            zafCType = DbType.AnsiString;
                        }
                    }
                    else
                    {
                        zafCType = DbType.AnsiString;
                    }
                    zacbValueMax = zaCobData.Length - 4;
                    break;
                default:
                    break;
            }
            // For example, Offset 0, Length 24 and zalinecnt 2 put the prefix at 24 and the text
            // at 24 + vchar4_size.
            zaoffset = zaCobData.Offset + RuntimeSql.vchar4_size + (zalinecnt - 1) * zaCobData.Length;
            zachrlen = zaCobData.Length - RuntimeSql.vchar4_size;
            if (zavchartype == RuntimeSql.nvchart4a)
            {
                zavrchrl = BitConverter.ToInt32(zaCobData.Block, zaCobData.Offset + (zalinecnt - 1) * zaCobData.Length);
            }
            else
            {
                for (zolwloponcnt = 0; zolwloponcnt < RuntimeSql.vchar4_size; zolwloponcnt++)
                {
                    zolwvchar4[zolwloponcnt] = zaCobData.Block[zaCobData.Offset + (zalinecnt - 1) * zaCobData.Length + RuntimeSql.vchar4_size - 1 - zolwloponcnt];
                }
                zavrchrl = BitConverter.ToInt32(zolwvchar4, 0);
            }
            // The doubled count is returned for the addressed element only.
            zavrchrl = zavrchrl * 2;
        }
    }
}
