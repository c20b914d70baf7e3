/*
 * Copies the values an executed SqlCommand left in its output parameters back into the byte
 * storage of COBOL host variables. A leading return-value parameter goes first into the SQL block
 * through SQLComproc.ysetSqlerrd. yrsltprm walks the statement's placeholder list in step with the
 * parameter collection and picks a conversion from the low byte of each host variable's SqlTipb.
 * It then writes the converted bytes, any length prefix and the null indicator. National strings
 * are padded by ysetpadnchar, numeric-decimal formats go through yconv10, which decodes SqlTipb
 * and dispatches by a type code, and a failed conversion is reported through yerrmsg and skips
 * only that parameter.
 */
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.Environment;
using Pelvitia.COBOL.Runtime.SQL;
using System;
using System.Data;
using System.Text;
using System.Globalization;
using System.Data.SqlClient;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    public static partial class SQLAssist
    {

        /// <summary>
        /// Returns 0 whenever it returns; problems surface only through yerrmsg. zafixednum has one
        /// entry per parameter position in statement order: "?" marks a position tied to a host
        /// variable, and any other entry still uses up one parameter. zsHostVars is indexed by the
        /// number of "?" entries before the current one, and zsSUHostVars by a 1-based host
        /// variable number minus one.
        /// </summary>
        internal static int yrsltprm(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn, String[] zafixednum)
        {
            int yvctrfnum;
            int yvctrindpt;
            // Counts entries that are not "?", so yvctrfnum - yvctrhost is the number of "?"
            // entries seen before the current one.
            int yvctrhost = 0;
            // Index into Parameters. It moves once per zafixednum entry and starts at 1 when a
            // return value leads, so entry i then pairs with parameter i + 1.
            int yvctrprm = 0;
            int yvctr3;
            int yvctr4;
            uint yvhostvnum = 0;
            // Zero-based index of the indicator host variable; it is -1 when SqlIndicatorNumber is
            // 0, which means the variable has no indicator.
            int yvctrishv = 0;
            decimal yvdecval = 0;
            Byte[] ydata2 = new Byte[2];
            Byte[] ydata4 = new Byte[4];
            Byte[] ydata8 = new Byte[8];
            Byte[] yibuf0 = null;
            Byte[] yibuf1 = null;
            Byte[] yibuf2 = null;

            SqlThreadInfo yvcnnwk = (SqlThreadInfo)zarcb.RCBWODBC;
            if ((zaSqlCnn.atsSqlCommand.Parameters != null) && (zaSqlCnn.atsSqlCommand.Parameters.Count >= 1))
            {
                // Only the first parameter is examined for a ReturnValue direction.
                if (zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Direction == ParameterDirection.ReturnValue)
                {

                    // A null return value is replaced by 0, since casting DBNull to Int32 below
                    // would throw InvalidCastException.
                    if (zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value == DBNull.Value)
                    {

                        zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value = 0;
                    }

                    // The return value is stored with index 1, and yvctrprm moves to 1 so the loop
                    // below never treats it as an output parameter.
                    SQLComproc.ysetSqlerrd((Int32)zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value, ref zaSqlBlock, 1);
                    yvctrprm = 1;
                }
            }



            // Nothing is copied back when the collection is empty or holds only the return value.
            if (((zaSqlCnn.atsSqlCommand.Parameters.Count < 2) && (yvctrprm == 1)) || ((zaSqlCnn.atsSqlCommand.Parameters.Count == 0)))
            {
                return (0);
            }

            // Each pass handles one zafixednum entry. Every path moves yvctrprm forward exactly
            // once, including the error paths that leave early, so later entries stay paired with
            // the right parameter.
            for (yvctrfnum = 0; yvctrfnum < zafixednum.Length; yvctrfnum++)
            {
                int yvsqlchrlen = 0;
                int yvoffset = 0;
                int yvhostchrlen = 0;

                // A non-"?" entry still has a parameter behind it, so both the host counter and
                // the parameter index advance.
                if (zafixednum[yvctrfnum] != "?")
                {
                    yvctrhost++;
                    yvctrprm++;
                }
                else if (zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Direction == ParameterDirection.Input)
                {
                    yvctrprm++;
                }
                else
                {
                    // Example: for entries A ? B ?, position 1 gives 1 - 1 = 0 and position 3
                    // gives 3 - 2 = 1, the first and second zsHostVars entries.
                    yvctrindpt = yvctrfnum - yvctrhost;

                    // SqlHostVarNumber is 1-based; zsSUHostVars is indexed from 0.
                    yvhostvnum = zaSqlBlock.zsHostVars[yvctrindpt].SqlHostVarNumber - 1;

                    yvctrishv = (int)zaSqlBlock.zsHostVars[yvctrindpt].SqlIndicatorNumber - 1;


                    yvoffset = zaSqlBlock.zsHostVars[yvctrindpt].SqlIndicatorRelOffset;


                    // A DBNull result writes a zero or empty value according to the format and
                    // then sets the indicator to -1.
                    if (zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value == DBNull.Value)
                    {

                        // The low byte of SqlTipb selects the storage format; the non-null branch
                        // below uses the same codes.
                        switch (zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb & 0xFF)
                        {

                            // Numeric-decimal formats get a zero decimal written through yconv10,
                            // with 49 mapped to type code 7, 51 to 9, 50 to 6, 52 to 8 and 65 to
                            // 10, the same mapping as in the non-null branch.
                            case 49:

                                yvdecval = 0;
                                yconv10(zarcb, ref zaSqlBlock, 7,
                                    zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset,
                                    (uint)zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb, ref yvdecval);

                                break;

                            case 51:

                                yvdecval = 0;
                                yconv10(zarcb, ref zaSqlBlock, 9,
                                    zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset,
                                    (uint)zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb, ref yvdecval);

                                break;

                            case 50:

                                yvdecval = 0;
                                yconv10(zarcb, ref zaSqlBlock, 6,
                                    zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset,
                                    (uint)zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb, ref yvdecval);

                                break;

                            case 52:

                                yvdecval = 0;
                                yconv10(zarcb, ref zaSqlBlock, 8,
                                    zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset,
                                    (uint)zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb, ref yvdecval);

                                break;

                            case 65:

                                yvdecval = 0;
                                yconv10(zarcb, ref zaSqlBlock, 10,
                                    zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset,
                                    (uint)zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb, ref yvdecval);

                                break;


                            // Character formats: ysetcharinf2 reports where the data starts and
                            // its SQL and host lengths, and the yvsqlchrlen data bytes from that
                            // offset are zeroed.
                            case 129:
                            case 131:
                            case 132:
                            case 133:
                            case 134:
                            case 145:
                            case 147:
                            case 148:
                            case 149:
                            case 150:

                                SQLEncoding.ysetcharinf2(zarcb, zaSqlCnn.atsSqlOpeOptions, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb & 0xFF, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL,
                                                    out yvoffset, out yvsqlchrlen, out yvhostchrlen);

                                ByteBlock.Set(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, yvoffset, (Byte)0, yvsqlchrlen);

                                switch (zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb & 0xFF)
                                {
                                    // 131, 132, 147 and 148 keep a two-byte length just before
                                    // yvoffset, which is zeroed as well so the stored length reads
                                    // 0.
                                    case 131:
                                    case 132:
                                    case 147:
                                    case 148:

                                        ByteBlock.Set(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, yvoffset - 2, (Byte)0, 2);

                                        break;
                                    // 133, 134, 149 and 150 keep a four-byte length before
                                    // yvoffset.
                                    case 133:
                                    case 134:
                                    case 149:
                                    case 150:

                                        ByteBlock.Set(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, yvoffset - 4, (Byte)0, 4);

                                        break;
                                }

                                break;

                            // Every other format has its whole host variable, Length bytes from
                            // Offset, zeroed.
                            default:


                                ByteBlock.Set(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset,
                                    (Byte)0, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Length);
                                break;

                        }

                        // The indicator sits at the indicator host variable's Offset plus
                        // SqlIndicatorRelOffset. -1 is written as an Int16 in BitConverter's
                        // machine byte order.
                        if (yvctrishv >= 0)
                        {

                            yvoffset = zaSqlBlock.zsSUHostVars[yvctrishv].SqlHostVarCOBOL.Offset + zaSqlBlock.zsHostVars[yvctrindpt].SqlIndicatorRelOffset;

                            ydata2 = BitConverter.GetBytes((Int16)(-1));

                            ByteBlock.Copy(zaSqlBlock.zsSUHostVars[yvctrishv].SqlHostVarCOBOL.Block, yvoffset, ydata2, 0, 2);
                        }

                    }
                    else
                    {

                        // Non-null values are converted by the same format codes. A format not
                        // listed here leaves the host bytes as they were, but the indicator is
                        // still cleared below.
                        switch (zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb & 0xFF)
                        {

                            // ysetcharinf2 supplies yvoffset, yvsqlchrlen and yvhostchrlen. yvctr
                            // ends as the count of data bytes written before padding and becomes
                            // the stored length.
                            case 129:
                            case 131:
                            case 132:
                            case 133:
                            case 134:
                            case 145:
                            case 147:
                            case 148:
                            case 149:
                            case 150:

                                SQLEncoding.ysetcharinf2(zarcb, zaSqlCnn.atsSqlOpeOptions, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb & 0xFF, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL,
                                                    out yvoffset, out yvsqlchrlen, out yvhostchrlen);
                                int yvctr = 0;
                                int yvctr2 = 0;

                                switch (zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb & 0xFF)
                                {

                                    // 145 and 147 to 150 are encoded as UTF-16 little-endian when
                                    // LIACODE is 0 or 1, otherwise with the runtime's Default
                                    // encoding, and are then padded to yvsqlchrlen bytes by
                                    // ysetpadnchar.
                                    case 145:
                                    case 147:
                                    case 148:
                                    case 149:
                                    case 150:

                                        yibuf0 = new Byte[yvsqlchrlen];
                                        try
                                        {

                                            if ((zarcb.RCBWCILI.ILILIAA.LIACODE == 0) || (zarcb.RCBWCILI.ILILIAA.LIACODE == 1))
                                            {

                                                yibuf2 = System.Text.Encoding.Unicode.GetBytes((String)zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value);
                                            }
                                            else
                                            {

                                                yibuf2 = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes((String)zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value);
                                            }

                                        }
                                        catch (Exception yvex)
                                        {

                                            // Each catch advances yvctrprm itself because continue
                                            // skips the increment at the end of the loop body.
                                            yerrmsg(zarcb, ref zaSqlBlock, yvex, 1, false);
                                            yvctrprm++;
                                            continue;
                                        }

                                        // yvctr receives the number of bytes ysetpadnchar copied
                                        // before it began filling.
                                        yibuf0 = ysetpadnchar(zarcb, ref zaSqlBlock, zaSqlCnn, yvsqlchrlen, yibuf2, out yvctr);
                                        ByteBlock.Copy(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, yvoffset, yibuf0, 0, yvsqlchrlen);

                                        break;

                                    // With LIACODE 0, formats 129 and 131 to 134 are encoded as
                                    // UTF-8. Any other LIACODE takes the branch further down,
                                    // which uses the runtime's Default encoding.
                                    case 129:
                                    case 131:
                                    case 132:
                                    case 133:
                                    case 134:

                                        if (zarcb.RCBWCILI.ILILIAA.LIACODE == 0)
                                        {

                                            // yibuf1 takes at most yvhostchrlen encoded bytes.
                                            // Unfilled positions stay zero and mark where padding
                                            // begins.
                                            yibuf1 = new Byte[yvhostchrlen];

                                            try
                                            {

                                                Object yvplmdecval = zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value;
                                                if (yvplmdecval is DateTime)
                                                {
                                                    // A DateTime is formatted with atsDateTimeFormat
                                                    // when it is set and non-empty. Otherwise the
                                                    // culture's DateTimeFormat is passed as the format
                                                    // provider.
                                                    if (zaSqlCnn.atsDateTimeFormat != null && "" != zaSqlCnn.atsDateTimeFormat)
                                                    {
                                                        yibuf2 = System.Text.Encoding.UTF8.GetBytes(((DateTime)yvplmdecval).ToString(zaSqlCnn.atsDateTimeFormat));
                                                    } 
                                                    else 
                                                    {
                                                        yibuf2 = System.Text.Encoding.UTF8.GetBytes(((DateTime)yvplmdecval).ToString(Culture.CultureInfo.DateTimeFormat));
                                                    }
                                                } 
                                                else if (zarcb.RCBWPCBA.PCBBAZURE)
                                                {
                                                    // With PCBBAZURE set, trailing white space is
                                                    // trimmed. A value that trims to nothing keeps its
                                                    // original text, so an all-blank value is not
                                                    // written as empty.
                                                    String yvkariStr = ((String)yvplmdecval).TrimEnd();
                                                    if (yvkariStr == null || yvkariStr == "")
                                                    {
                                                        yvkariStr = ((String)yvplmdecval);
                                                    }
                                                    yibuf2 = System.Text.Encoding.UTF8.GetBytes(yvkariStr);
                                                }
                                                else
                                                {
                                                    // The (String) cast throws InvalidCastException for
                                                    // any other value type, which the second catch
                                                    // reports with code 1.
                                                    yibuf2 = System.Text.Encoding.UTF8.GetBytes((String)yvplmdecval);
                                                }

                                            }
                                            catch (System.FormatException yvfmtExp)
                                            {
                                                // Formatting failures get CD_BN000008 rather than
                                                // the generic code 1 used for other exceptions.
                                                yerrmsg(zarcb, ref zaSqlBlock, null, (int)SQLConst.CD_BN000008, false);
                                                yvctrprm++;
                                                continue;
                                            }
                                            catch (Exception yvex)
                                            {

                                                yerrmsg(zarcb, ref zaSqlBlock, yvex, 1, false);
                                                yvctrprm++;
                                                continue;
                                            }

                                            // Copies as much of the encoded value as yibuf1 can
                                            // hold.
                                            if (yibuf1.Length >= yibuf2.Length)
                                            {
                                                ByteBlock.Copy(yibuf1, yibuf2, yibuf2.Length);
                                            }
                                            else
                                            {
                                                ByteBlock.Copy(yibuf1, yibuf2, yibuf1.Length);
                                            }

                                            // Bytes move into the host area until a zero byte or
                                            // the end of yibuf1, and the remaining positions up to
                                            // yvsqlchrlen become 0x20 spaces. A zero byte inside
                                            // the value also stops the copy. Example: yvsqlchrlen
                                            // 5 and value AB give 41 42 20 20 20 and yvctr 2.
                                            for (yvctr2 = 0; yvctr2 < yvsqlchrlen; )
                                            {
                                                if (yibuf1[yvctr2] == 0)
                                                {
                                                    for (; yvctr2 < yvsqlchrlen; yvctr2++)
                                                    {
                                                        zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block[yvoffset + yvctr2] = (Byte)0x20;
                                                    }
                                                    break;
                                                }
                                                else if (yvctr2 < yibuf1.Length)
                                                {
                                                    // Only bytes actually copied are counted in yvctr;
                                                    // pad spaces are not.
                                                    zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block[yvoffset + yvctr2] = yibuf1[yvctr2];
                                                    yvctr2++;
                                                    yvctr++;
                                                }
                                                else
                                                {
                                                    for (; yvctr2 < yvsqlchrlen; yvctr2++)
                                                    {
                                                        zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block[yvoffset + yvctr2] = (Byte)0x20;
                                                    }
                                                    break;
                                                }
                                            }


                                            // A non-zero encoded byte where copying stopped means
                                            // the value did not fit. It is reported with
                                            // CD_BW000005, and the bytes already written stay.
                                            if ((yvctr2 < yibuf2.Length) && (yibuf2[yvctr2] != 0))
                                            {
                                                yerrmsg(zarcb, ref zaSqlBlock, null, (int)SQLConst.CD_BW000005, false);
                                            }

                                        }
                                        else
                                        {
                                            // Other LIACODE values encode with the runtime's
                                            // Default encoding and do no trimming. The copy loop
                                            // below follows the same stop-at-zero-then-pad rule.
                                            yibuf0 = new Byte[yvsqlchrlen];
                                            yibuf1 = new Byte[yvhostchrlen];
                                            try
                                            {
                                                Object yvplmdecval = zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value;
                                                if (yvplmdecval is DateTime)
                                                {
                                                    if (zaSqlCnn.atsDateTimeFormat != null && "" != zaSqlCnn.atsDateTimeFormat)
                                                    {
                                                        // DateTime values are formatted the same way as in
                                                        // the UTF-8 branch; only the encoding differs.
                                                        yibuf2 = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes(((DateTime)yvplmdecval).ToString(zaSqlCnn.atsDateTimeFormat));
                                                    }
                                                    else 
                                                    {
                                                        yibuf2 = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes(((DateTime)yvplmdecval).ToString(Culture.CultureInfo.DateTimeFormat));
                                                    }
                                                }
                                                else
                                                {
                                                    yibuf2 = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes((String)yvplmdecval);
                                                }
                                            } 
                                            catch (System.FormatException)
                                            {
                                                yerrmsg(zarcb, ref zaSqlBlock, null, (int)SQLConst.CD_BN000008, false);
                                                yvctrprm++;
                                                continue;
                                            }
                                            catch (Exception yvex)
                                            {
                                                yerrmsg(zarcb, ref zaSqlBlock, yvex, 1, false);
                                                yvctrprm++;
                                                continue;
                                            }

                                            if (yibuf1.Length >= yibuf2.Length)
                                            {
                                                ByteBlock.Copy(yibuf1, yibuf2, yibuf2.Length);
                                            }
                                            else
                                            {
                                                ByteBlock.Copy(yibuf1, yibuf2, yibuf1.Length);
                                            }

                                            // The loop stops at the first zero in yibuf1, so bytes
                                            // past the encoded value are spaces rather than zeros.
                                            for (yvctr2 = 0; yvctr2 < yvsqlchrlen; )
                                            {
                                                if (yibuf1[yvctr2] == 0)
                                                {
                                                    for (; yvctr2 < yvsqlchrlen; yvctr2++)
                                                    {
                                                        zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block[yvoffset + yvctr2] = (Byte)0x20;
                                                    }
                                                    break;
                                                }
                                                zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block[yvoffset + yvctr2] = yibuf1[yvctr2];
                                                yvctr2++;
                                                yvctr++;
                                            }

                                            // Same fit check as the UTF-8 branch: leftover
                                            // non-zero input is reported with CD_BW000005.
                                            if ((yvctr2 < yibuf2.Length) && (yibuf2[yvctr2] != 0))
                                            {
                                                yerrmsg(zarcb, ref zaSqlBlock, null, (int)SQLConst.CD_BW000005, false);
                                            }
                                        }

                                        break;

                                }

                                // For 147 to 150, yvctr counts bytes of two-byte characters, so it
                                // is halved to a character count. Example: three characters are 6
                                // bytes and store 3.
                                if (yvctr > 0)
                                {
                                    switch (zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb & 0xFF)
                                    {

                                        case 147:
                                        case 148:
                                        case 149:
                                        case 150:

                                            yvctr /= 2;

                                            break;
                                    }
                                }


                                // The length in front of yvoffset receives yvctr; 129 and 145 have
                                // no length field.
                                switch (zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb & 0xFF)
                                {

                                    // 131 and 147: Int16 in BitConverter's machine order.
                                    case 131:
                                    case 147:

                                        ydata2 = BitConverter.GetBytes((Int16)yvctr);


                                        ByteBlock.Copy(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, yvoffset - 2, ydata2, 0, 2);

                                        break;

                                    // 133 and 149: Int32 in machine order.
                                    case 133:
                                    case 149:

                                        ydata4 = BitConverter.GetBytes(yvctr);


                                        ByteBlock.Copy(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, yvoffset - 4, ydata4, 0, 4);

                                        break;

                                    // 132 and 148 store the Int16 bytes in the reverse of
                                    // BitConverter's order, which is big-endian on a little-endian
                                    // machine. Example: 5 is written as 00 05.
                                    case 132:
                                    case 148:

                                        ydata2 = BitConverter.GetBytes((Int16)yvctr);

                                        for (yvctr3 = 0; yvctr3 < 2; yvctr3++)
                                        {
                                            zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block[(yvoffset - 2) + yvctr3] = ydata2[(int)(1 - yvctr3)];
                                        }

                                        break;

                                    // 134 and 150 use the same reversal across four bytes.
                                    case 134:
                                    case 150:

                                        ydata4 = BitConverter.GetBytes(yvctr);

                                        for (yvctr3 = 0; yvctr3 < 4; yvctr3++)
                                        {
                                            zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block[(yvoffset - 4) + yvctr3] = ydata4[3 - yvctr3];
                                        }

                                        break;
                                }
                                break;

                            // 35: a binary integer whose width follows the host Length. It is 2 or
                            // 4 bytes, and 8 for any other length, copied in machine order.
                            // Convert throws OverflowException when the value exceeds the width,
                            // and that is reported and the parameter skipped.
                            case 35:

                                if (zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Length == 2)
                                {

                                    try
                                    {

                                        ydata2 = BitConverter.GetBytes(Convert.ToInt16(zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value));
                                    }
                                    catch (Exception yvex)
                                    {

                                        yerrmsg(zarcb, ref zaSqlBlock, yvex, 1, false);
                                        yvctrprm++;
                                        continue;
                                    }

                                    ByteBlock.Copy(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset, ydata2, 0, 2);
                                }
                                else if (zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Length == 4)
                                {

                                    try
                                    {

                                        ydata4 = BitConverter.GetBytes(Convert.ToInt32(zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value));
                                    }
                                    catch (Exception yvex)
                                    {

                                        yerrmsg(zarcb, ref zaSqlBlock, yvex, 1, false);
                                        yvctrprm++;
                                        continue;
                                    }

                                    ByteBlock.Copy(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset, ydata4, 0, 4);
                                }
                                else
                                {

                                    try
                                    {

                                        ydata8 = BitConverter.GetBytes(Convert.ToInt64(zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value));
                                    }
                                    catch (Exception yvex)
                                    {
                                        yerrmsg(zarcb, ref zaSqlBlock, yvex, 1, false);
                                        yvctrprm++;
                                        continue;
                                    }

                                    ByteBlock.Copy(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset, ydata8, 0, 8);
                                }
                                break;

                            // 37: the same widths as 35, but the bytes are written in reverse of
                            // BitConverter's order. Example: Int32 258 is 02 01 00 00 on a
                            // little-endian machine and lands as 00 00 01 02.
                            case 37:

                                if (zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Length == 2)
                                {

                                    try
                                    {

                                        ydata2 = BitConverter.GetBytes(Convert.ToInt16(zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value));
                                    }
                                    catch (Exception yvex)
                                    {
                                        yerrmsg(zarcb, ref zaSqlBlock, yvex, 1, false);
                                        yvctrprm++;
                                        continue;
                                    }

                                    for (yvctr4 = 0; yvctr4 < 2; yvctr4++)
                                    {
                                        zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block[zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset + yvctr4] = ydata2[(int)(1 - yvctr4)];
                                    }

                                }
                                else if (zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Length == 4)
                                {

                                    try
                                    {

                                        ydata4 = BitConverter.GetBytes(Convert.ToInt32(zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value));
                                    }
                                    catch (Exception yvex)
                                    {
                                        yerrmsg(zarcb, ref zaSqlBlock, yvex, 1, false);
                                        yvctrprm++;
                                        continue;
                                    }

                                    for (yvctr4 = 0; yvctr4 < 4; yvctr4++)
                                    {
                                        zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block[zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset + yvctr4] = ydata4[3 - yvctr4];
                                    }

                                }
                                else
                                {

                                    try
                                    {
                                        ydata8 = BitConverter.GetBytes(Convert.ToInt64(zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value));
                                    }
                                    catch (Exception yvex)
                                    {

                                        yerrmsg(zarcb, ref zaSqlBlock, yvex, 1, false);
                                        yvctrprm++;
                                        continue;
                                    }

                                    for (yvctr4 = 0; yvctr4 < 8; yvctr4++)
                                    {
                                        zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block[zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset + yvctr4] = ydata8[7 - yvctr4];
                                    }
                                }
                                break;


                            // Numeric-decimal formats convert the value with Convert.ToDecimal.
                            // yconv10 then writes it using the code mapping shown for the null
                            // branch.
                            case 49:
                            case 50:
                            case 51:
                            case 52:
                            case 65:

                                try
                                {

                                    yvdecval = Convert.ToDecimal(zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value);
                                }
                                catch (Exception yvex)
                                {

                                    yerrmsg(zarcb, ref zaSqlBlock, yvex, 1, false);
                                    yvctrprm++;
                                    continue;
                                }


                                switch (zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb & 0xFF)
                                {

                                    case 49:

                                        yconv10(zarcb, ref zaSqlBlock, 7,
                                            zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset,
                                            (uint)zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb, ref yvdecval);

                                        break;

                                    case 51:

                                        yconv10(zarcb, ref zaSqlBlock, 9,
                                            zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset,
                                            (uint)zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb, ref yvdecval);

                                        break;

                                    case 50:

                                        yconv10(zarcb, ref zaSqlBlock, 6,
                                            zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset,
                                            (uint)zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb, ref yvdecval);

                                        break;

                                    case 52:

                                        yconv10(zarcb, ref zaSqlBlock, 8,
                                            zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset,
                                            (uint)zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb, ref yvdecval);

                                        break;

                                    case 65:

                                        yconv10(zarcb, ref zaSqlBlock, 10,
                                            zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset,
                                            (uint)zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb, ref yvdecval);

                                        break;

                                    default:

                                        ByteBlock.Set(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset, (Byte)0, yvsqlchrlen);

                                        break;
                                }

                                break;
                            // 83: floating point. When bits 16 to 23 of SqlTipb equal 21, a 4-byte
                            // float is written; any other value gives an 8-byte double. The bytes
                            // are copied in machine order for the converted length, not
                            // yvhostchrlen.
                            case 83:

                                yibuf1 = new Byte[yvhostchrlen];

                                try
                                {

                                    if (((zaSqlBlock.zsSUHostVars[yvhostvnum].SqlTipb >> 16) & 0xFF) == 21)
                                    {
                                        yibuf1 = BitConverter.GetBytes(Convert.ToSingle(zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value));
                                    }
                                    else
                                    {
                                        yibuf1 = BitConverter.GetBytes(Convert.ToDouble(zaSqlCnn.atsSqlCommand.Parameters[yvctrprm].Value));
                                    }

                                }
                                catch (Exception yvex)
                                {

                                    yerrmsg(zarcb, ref zaSqlBlock, yvex, 1, false);
                                    yvctrprm++;
                                    continue;
                                }

                                ByteBlock.Copy(zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[yvhostvnum].SqlHostVarCOBOL.Offset, yibuf1, 0, yibuf1.Length);

                                break;
                        }

                        // A non-null value clears the indicator's two bytes to 0.
                        if (yvctrishv >= 0)
                        {

                            yvoffset = zaSqlBlock.zsSUHostVars[yvctrishv].SqlHostVarCOBOL.Offset + zaSqlBlock.zsHostVars[yvctrindpt].SqlIndicatorRelOffset;

                            ByteBlock.Set(zaSqlBlock.zsSUHostVars[yvctrishv].SqlHostVarCOBOL.Block, yvoffset, (Byte)0, 2);
                        }

                    }

                    // Moves past the output parameter just handled, keeping the index aligned with
                    // the next zafixednum entry.
                    yvctrprm++;
                }
            }

            return (0);
        }

        /// <summary>
        /// Builds exactly zachrlen bytes from the encoded string zaOutHostBytesWk. Bytes are copied
        /// until the data ends, the rest is filled with LIABLKN pairs, and zavrcctr returns how
        /// many bytes were copied. A value longer than the field is cut and reported with
        /// CD_BW000005, and SQLOPT_PADDING 1 or 2 then applies ysetpadding to the result.
        /// </summary>
        internal static Byte[] ysetpadnchar(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn, int zachrlen, Byte[] zaOutHostBytesWk, out int zavrcctr)
        {

            Byte[] orgWk = new Byte[zachrlen];
            Byte[] inpWk;
            zavrcctr = 0;
            // inpWk is twice zachrlen and stays zero past the copied input. The lookahead read at
            // yvvrcctr + 1 therefore stays in range, and a short input ends in zeros.
            inpWk = new Byte[zachrlen * 2];

            if (inpWk.Length > zaOutHostBytesWk.Length)
            {
                ByteBlock.Copy(inpWk, zaOutHostBytesWk, zaOutHostBytesWk.Length);
            }
            else
            {
                ByteBlock.Copy(inpWk, zaOutHostBytesWk, inpWk.Length);
            }

            // LIACODE 0 or 1 treats the data as two-byte units that end at an even position
            // holding a zero pair. Other codes end at the first zero byte.
            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
            {
                case 0:
                case 1:
                    {
                        int yvvrcctr = 0;
                        while (yvvrcctr < zachrlen)
                        {

                            // A zero at an odd position, such as the high byte of a UTF-16 'A', is
                            // copied like any other byte. Example: zachrlen 6 and input 41 00 42
                            // 00 copy bytes 0 to 3, position 4 holds a zero pair, bytes 4 and 5
                            // take LIABLKN[0] and LIABLKN[1], and zavrcctr is 4.
                            if (yvvrcctr % 2 == 0 && inpWk[yvvrcctr] == 0 && inpWk[yvvrcctr + 1] == 0)
                            {
                                for (; yvvrcctr < zachrlen; yvvrcctr += 2)
                                {

                                    orgWk[yvvrcctr] = zarcb.RCBWCILI.ILILIAA.LIABLKN[0];
                                    orgWk[yvvrcctr + 1] = zarcb.RCBWCILI.ILILIAA.LIABLKN[1];
                                }
                                break;
                            }
                            else
                            {

                                orgWk[yvvrcctr] = inpWk[yvvrcctr];
                                yvvrcctr++;
                                zavrcctr++;
                            }
                        }


                        // yvvrcctr now stands at the end of the field. A non-zero pair in the
                        // input at that point means the value was longer than zachrlen.
                        if ((yvvrcctr + 1 < zaOutHostBytesWk.Length) &&
                            ((zaOutHostBytesWk[yvvrcctr] != 0) || (zaOutHostBytesWk[yvvrcctr + 1] != 0)))
                        {
                            yerrmsg(zarcb, ref zaSqlBlock, null, (int)SQLConst.CD_BW000005, false);
                        }
                    }
                    break;
                default:
                    {

                        int yvvrcctr = 0;
                        while (yvvrcctr < zachrlen)
                        {

                            // The first zero byte ends the data. Example: zachrlen 5 and input 41
                            // 42 copy bytes 0 and 1, positions 2 and 3 take the LIABLKN pair, and
                            // position 4 becomes 00 because a pair no longer fits.
                            if (inpWk[yvvrcctr] == 0)
                            {

                                while (yvvrcctr < zachrlen)
                                {
                                    if (yvvrcctr + 1 >= zachrlen)
                                    {
                                        orgWk[yvvrcctr++] = 0x00;
                                    }
                                    else
                                    {

                                        orgWk[yvvrcctr] = zarcb.RCBWCILI.ILILIAA.LIABLKN[0];
                                        orgWk[yvvrcctr + 1] = zarcb.RCBWCILI.ILILIAA.LIABLKN[1];
                                        yvvrcctr += 2;
                                    }
                                }
                                break;
                            }
                            else
                            {

                                orgWk[yvvrcctr] = inpWk[yvvrcctr];
                                yvvrcctr++;
                                zavrcctr++;
                            }
                        }


                        // A non-zero input byte just past the field marks a value that was cut.
                        if ((yvvrcctr < zaOutHostBytesWk.Length) && (zaOutHostBytesWk[yvvrcctr] != 0))
                        {
                            yerrmsg(zarcb, ref zaSqlBlock, null, (int)SQLConst.CD_BW000005, false);
                        }
                    }
                    break;
            }

            // The padding mode comes from the connection's option table. A missing entry or any
            // value other than 1 or 2 leaves orgWk as built.
            UInt32 yvctrpad;
            if (zaSqlCnn.atsSqlOpeOptions.TryGetValue((uint)Koption.SQLOPT_PADDING, out yvctrpad))
            {
                if (yvctrpad == 1)
                {
                    Pelvitia.COBOL.Runtime.SQL.SQLEncoding.ysetpadding(zarcb, 1, zachrlen, ref orgWk);
                }
                else if (yvctrpad == 2)
                {
                    Pelvitia.COBOL.Runtime.SQL.SQLEncoding.ysetpadding(zarcb, 2, zachrlen, ref orgWk);
                }
            }

            return orgWk;
        }

        /// <summary>
        /// Decodes zatipb and dispatches on zatype. Codes 1 to 4 are the parsers below, which read
        /// sign and digits from zacobolval into zadecimalval, and 5 to 10 call the other routines.
        /// Any other code returns -1, and otherwise the chosen routine's result is returned.
        /// </summary>
        internal static int yconv10(RCB zarcb, ref SqlBlock zaSqlBlock, Byte zatype, Byte[] zacobolval, int zaoffset, UInt32 zatipb, ref decimal zadecimalval)
        {
            int yvpos;
            // Example: zatipb 0x02050031 gives yvganpsc 2 and yvganppr 5. The parsers use these as
            // scale and digit count, and 0x31 (49) is the format code that yrsltprm reads from the
            // low byte.
            UInt32 yvganpsc = (zatipb & 0xFF000000) >> 24;
            UInt32 yvganppr = (zatipb & 0x00FF0000) >> 16;
            // yvs2 is passed only to yotopack.
            UInt32 yvs2 = (zatipb & 0x0000FF00) >> 8;


            switch (zatype)
            {

                case (Byte)1:
                    yvpos = yleadtoo(zarcb, zacobolval, zaoffset, yvganpsc, yvganppr, ref zadecimalval);
                    break;

                case (Byte)2:
                    yvpos = ytraitoo(zarcb, zacobolval, zaoffset, yvganpsc, yvganppr, ref zadecimalval);
                    break;

                case (Byte)3:
                    yvpos = ylesptoo(zacobolval, zaoffset, yvganpsc, yvganppr, ref zadecimalval);
                    break;

                case (Byte)4:
                    yvpos = ytrsptoo(zacobolval, zaoffset, yvganpsc, yvganppr, ref zadecimalval);
                    break;

                case (Byte)5:
                    yvpos = ypacktoo(zacobolval, zaoffset, yvganpsc, yvganppr, ref zadecimalval);
                    break;

                case (Byte)6:
                    yvpos = yotolead(zarcb, ref zaSqlBlock, zacobolval, zaoffset, yvganpsc, yvganppr, ref zadecimalval);
                    break;

                case (Byte)7:
                    yvpos = yototrai(zarcb, ref zaSqlBlock, zacobolval, zaoffset, yvganpsc, yvganppr, ref zadecimalval);
                    break;

                case (Byte)8:
                    yvpos = yotolesp(zarcb, ref zaSqlBlock, zacobolval, zaoffset, yvganpsc, yvganppr, ref zadecimalval);
                    break;

                case (Byte)9:
                    yvpos = yototrsp(zarcb, ref zaSqlBlock, zacobolval, zaoffset, yvganpsc, yvganppr, ref zadecimalval);
                    break;

                case (Byte)10:
                    yvpos = yotopack(zarcb, ref zaSqlBlock, zacobolval, zaoffset, yvganpsc, yvganppr, yvs2, ref zadecimalval);
                    break;

                default:
                    yvpos = -1;
                    break;
            }
            return (yvpos);
        }

        /// <summary>
        /// Reads zanippr digit bytes from zaoffset, with the sign carried in the first byte, and
        /// builds a decimal scaled by the low seven bits of zanipsc. It returns zanippr. Example:
        /// digits 12345 with zanipsc 2 give 123.45.
        /// </summary>
        internal static int yleadtoo(RCB zarcb, Byte[] zacobolval, int zaoffset, UInt32 zanipsc, UInt32 zanippr, ref decimal zadecimalval)
        {
            int yvctr, yvctr1;
            long yvlongval = 0, yvtmp17 = 0, yvdec1 = 0, yvdec2 = 0;
            UInt32 yvscale = 0;
            bool negflg;

            Byte[] yvkanjiwk = new Byte[zanippr];

            // Works on a separate new array, so ychkSymbol, which receives a byte by ref, changes
            // only the copy and never zacobolval.
            ByteBlock.Copy(yvkanjiwk, 0, zacobolval, zaoffset, (Int32)zanippr);
            SQLComproc.ychkSymbol(zarcb, ref yvkanjiwk[0], out negflg);
            yvscale = zanipsc & 127;

            yvctr1 = 0;
            for (yvctr = 0; yvctr < zanippr; yvctr++)
            {
                // Only the low four bits of each byte count, so the characters 0 to 9 yield 0 to 9
                // whatever the high four bits hold.
                yvlongval = yvlongval * 10 + (yvkanjiwk[(int)(yvctr)] & 15);
                yvctr1++;
            }

            // The 64-bit total is split into low and middle 32-bit words for the decimal
            // constructor; the high word yvtmp17 is always 0.
            yvdec1 = 4294967295L & yvlongval;
            yvdec2 = 4294967295L & (yvlongval >> 32);

            // negflg sets the sign and yvscale places the decimal point.
            zadecimalval = new decimal((int)yvdec1, (int)yvdec2, (int)yvtmp17, negflg, (byte)yvscale);
            return (yvctr1);
        }

        /// <summary>
        /// Same as yleadtoo, except that the sign is taken from the last of the zanippr bytes.
        /// </summary>
        internal static int ytraitoo(RCB zarcb, Byte[] zacobolval, int zaoffset, UInt32 zanipsc, UInt32 zanippr, ref decimal zadecimalval)
        {
            int yvctr, yvctr1;
            long yvlongval = 0, yvtmp17 = 0, yvdec1 = 0, yvdec2 = 0;
            UInt32 yvscale = 0;
            yvctr1 = 0;
            bool negflg;

            Byte[] yvkanjiwk = new Byte[zanippr];

            ByteBlock.Copy(yvkanjiwk, 0, zacobolval, zaoffset, (Int32)zanippr);
            SQLComproc.ychkSymbol(zarcb, ref yvkanjiwk[yvkanjiwk.Length - 1], out negflg);
            yvscale = zanipsc & 127;

            yvctr1 = 0;
            for (yvctr = 0; yvctr < zanippr; yvctr++)
            {
                yvlongval = yvlongval * 10 + (yvkanjiwk[(int)(yvctr)] & 15);
                yvctr1++;
            }

            yvdec1 = 4294967295L & yvlongval;
            yvdec2 = 4294967295L & (yvlongval >> 32);

            zadecimalval = new decimal((int)yvdec1, (int)yvdec2, (int)yvtmp17, negflg, (byte)yvscale);
            return (yvctr1);
        }

        /// <summary>
        /// Reads a separate sign character, '+' or '-', at zaoffset followed by zanippr digits. It
        /// returns zanippr + 1 bytes consumed, or -1 with zadecimalval untouched when the first
        /// byte is neither sign.
        /// </summary>
        internal static int ylesptoo(Byte[] zacobolval, int zaoffset, UInt32 zanipsc, UInt32 zanippr, ref decimal zadecimalval)
        {
            int yvctr, yvctr1;
            long yvlongval = 0, yvtmp17 = 0, yvdec1 = 0, yvdec2 = 0;
            UInt32 yvscale = 0;
            yvctr1 = 0;
            bool negflg;
            // Example: -0042 with zanippr 4 and zanipsc 1 gives -4.2 and returns 5.
            switch (zacobolval[zaoffset])
            {

                case (Byte)'+':
                    negflg = false;
                    yvctr1++;
                    break;
                case (Byte)'-':
                    negflg = true;
                    yvctr1++;
                    break;
                default:
                    return (-1);
            }
            yvscale = zanipsc & 127;

            for (yvctr = 0; yvctr < zanippr; yvctr++)
            {
                // Digits start one byte after the sign.
                yvlongval = yvlongval * 10 + (zacobolval[zaoffset + yvctr + 1] & 15);
                yvctr1++;
            }

            yvdec1 = 4294967295L & yvlongval;
            yvdec2 = 4294967295L & (yvlongval >> 32);

            zadecimalval = new decimal((int)yvdec1, (int)yvdec2, (int)yvtmp17, negflg, (byte)yvscale);
            return (yvctr1);
        }

        /// <summary>
        /// Trailing separate sign: zanippr digits at zaoffset, then '+' or '-' at zaoffset +
        /// zanippr. It returns zanippr + 1, or -1 without setting zadecimalval when that byte is
        /// neither sign.
        /// </summary>
        internal static int ytrsptoo(Byte[] zacobolval, int zaoffset, UInt32 zanipsc, UInt32 zanippr, ref decimal zadecimalval)
        {
            int yvctr, yvctr1;
            long yvlongval = 0, yvtmp17 = 0, yvdec1 = 0, yvdec2 = 0;
            UInt32 yvscale = 0;
            yvctr1 = 0;
            bool negflg;
            switch (zacobolval[zaoffset + zanippr])
            {

                case (Byte)'+':
                    negflg = false;
                    yvctr1++;
                    break;
                case (Byte)'-':
                    negflg = true;
                    yvctr1++;
                    break;
                default:

                    return (-1);
            }
            yvscale = zanipsc & 127;

            // Example: 123+ with zanippr 3 and zanipsc 0 gives 123 and returns 4.
            for (yvctr = 0; yvctr < zanippr; yvctr++)
            {
                yvlongval = yvlongval * 10 + (zacobolval[zaoffset + yvctr] & 15);
                yvctr1++;
            }

            yvdec1 = 4294967295L & yvlongval;
            yvdec2 = 4294967295L & (yvlongval >> 32);

            zadecimalval = new decimal((int)yvdec1, (int)yvdec2, (int)yvtmp17, negflg, (byte)yvscale);
            return (yvctr1);
        }

    }
}
