/*
 * Builds ADO.NET input parameters from the COBOL host variables of an SQL block and attaches them
 * to a DbCommand or to one of a DbDataAdapter's commands. ysetparm walks the host-variable list.
 * For each entry with flag 0 it creates a provider parameter and finds the variable's bytes in its
 * COBOL storage block for the occurrence given by zahstid. It chooses DbType, Size, Precision and
 * Scale from the low and upper bytes of SqlTipb. Character types are sized through the SQLEncoding
 * helpers, optionally trimmed of trailing padding and decoded to a string; binary, decimal and
 * float types are read from the bytes directly or through yconv10. A negative indicator variable
 * replaces the value with DBNull, and connection options in atsSqlOpeOptions together with the
 * language settings in the RCB steer trimming and decoding.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    public static partial class SQLAssist
    {
        #region Methods

        /// <summary>
        /// Returns 0 after the loop finishes, or -1 after an abend when zaInstanceCode is neither 0
        /// nor 1. zahstid is a 1-based occurrence number: every data and indicator offset is
        /// shifted by (zahstid - 1) element lengths, so zahstid 1 reads the first occurrence.
        /// </summary>
        static internal int ysetparm(RCB zarcb, ref SqlBlock zaSqlBlock, object zaObjectInstance, int zaInstanceCode, int zahstid, SqlCnn zaSqlCnn)
        {
            int i = 0, l = 0;
            uint hvm = 0;
            // SizeOfIndicator holds the 0-based index of the indicator entry, or -1 for none.
            // tmpLength and SizeOfData are filled by the character helpers and then reused as trim
            // counters.
            int SizeOfIndicator = 0, tmpIndexOffset = 0, tmpLength = 0;
            short sind = 0;
            decimal tmpdecimal = 0M;
            string s = null;
            Byte[] bb;
            // ptrsuf counts only the parameters actually created, so marker suffixes run 1, 2, 3
            // without gaps even when host-variable entries are skipped.
            UInt16 ptrsuf = 0;

            // Scratch buffers for byte-reversed reads of 2-, 4- and 8-byte values; they can be
            // reused across iterations because each read overwrites every byte before converting.
            Byte[] b2 = new byte[2], b4 = new byte[4], b8 = new byte[8];

            int aSize = 0;
            int mAddrOffset = 0, SizeOfData = 0;
            uint dbtype = 0;

            SqlThreadInfo tMTinfo;
            DbCommand command = null;
            DbDataAdapter dataadapter = null;
            // One slot per host-variable entry, indexed like zsHostVars; slots whose entry is
            // skipped stay null.
            DbParameter[] newParam = new DbParameter[zaSqlBlock.zsHostVars.Length];

            // Per-thread SQL state; only its statement code is read, to choose which data adapter
            // command receives the parameters.
            tMTinfo = (SqlThreadInfo)zarcb.RCBWODBC;

            // zaObjectInstance is cast according to zaInstanceCode, so an object of the wrong type
            // makes the cast throw InvalidCastException.
            switch (zaInstanceCode)
            {
                case 0:
                    command = (DbCommand)zaObjectInstance;
                    break;
                case 1:
                    dataadapter = (DbDataAdapter)zaObjectInstance;
                    break;
                default:
                    // An unsupported instance code abends with code 99 before any parameter is
                    // created, and -1 is returned after the abend call.
                    Abend.JMP1ABND(zarcb, 99, null);
                    return -1;
            }

            ///////////////////// PARAMETER/////////////////////
            for (l = 0; l < zaSqlBlock.zsHostVars.Length; l++)
            {
                // Only entries with flag 0 become parameters; every other entry is passed over and
                // adds nothing to the command.
                if (zaSqlBlock.zsHostVars[l].SqlHostVarFlag == 0)
                {
                    // Append Parameter
                    newParam[l] = zaSqlCnn.atsProviderFactory.CreateParameter();
                    ptrsuf++;

                    // Host-variable and indicator numbers are 1-based indexes into zsSUHostVars.
                    // Subtracting 1 makes them 0-based, and an indicator number of 0 becomes -1,
                    // which the later checks treat as having no indicator.
                    hvm = (uint)zaSqlBlock.zsHostVars[l].SqlHostVarNumber - 1;
                    SizeOfIndicator = (int)zaSqlBlock.zsHostVars[l].SqlIndicatorNumber - 1;


                    // The marker text is produced by the data provider from the running suffix, so
                    // its form follows that provider; every parameter is input-only.
                    newParam[l].ParameterName = zaSqlCnn.atsDataProvider.ParameterMarker(ptrsuf.ToString());
                    newParam[l].Direction = ParameterDirection.Input;

                    // Start of this occurrence's data: with Offset 40, Length 10 and zahstid 3 the
                    // value begins at 40 + 2 * 10 = 60. For character types the helpers below
                    // return their own mAddrOffset through an out parameter, which replaces this
                    // one.
                    mAddrOffset = (zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Offset) + ((zahstid - 1) * zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length);

                    DbType dtype = System.Data.DbType.AnsiString;
                    // The low byte of SqlTipb selects the COBOL data class; the higher bytes carry
                    // scale and precision for decimals and the width test for floats. Type codes
                    // not listed leave DbType and Value as the provider created them.
                    switch (zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb & (uint)(0x000000ff))
                    {    // Get TYPE
                        case 0x81:     // char
                        case 0x83:     // varchar
                        case 0x84:
                        case 0x85:
                        case 0x86:
                        case 0x91:     // nchar
                        case 0x93:     // nvarchar
                        case 0x94:
                        case 0x95:
                        case 0x96:
                            // dbtype first holds the type byte that picks the helper; the national
                            // branch later reuses it as an encoding selector.
                            dbtype = (zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb & (uint)(0x000000ff));
                            switch (dbtype)
                            {
                                case 0x81:
                                    // Each helper fills the DbType, the data offset for this
                                    // occurrence, and the tmpLength/SizeOfData pair used below to
                                    // size and decode the value.
                                    SQLEncoding.ysetcharinf(zarcb, zaSqlCnn.atsSqlOpeOptions, zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL, out dtype, out aSize, out mAddrOffset, out tmpLength, out SizeOfData, zahstid);
                                    newParam[l].DbType = dtype;
                                    break;
                                case 0x83:
                                case 0x84:
                                    // Codes 0x83 and 0x84 share one helper, which receives the
                                    // type byte to tell them apart. The 0x85/0x86, 0x93/0x94 and
                                    // 0x95/0x96 pairs follow the same pattern.
                                    SQLEncoding.ysetvchar2inf(zarcb, zaSqlCnn.atsSqlOpeOptions,
                                                    zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb & (uint)(0x000000ff),
                                                    zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL, out dtype, out aSize, out mAddrOffset, out tmpLength, out SizeOfData, zahstid);
                                    newParam[l].DbType = dtype;
                                    break;
                                case 0x85:
                                case 0x86:
                                    SQLEncoding.ysetvchar4inf(zarcb, zaSqlCnn.atsSqlOpeOptions,
                                                    zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb & (uint)(0x000000ff),
                                                    zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL, out dtype, out aSize, out mAddrOffset, out tmpLength, out SizeOfData, zahstid);
                                    newParam[l].DbType = dtype;
                                    break;
                                case 0x91:
                                    SQLEncoding.ysetncharinf(zarcb, zaSqlCnn.atsSqlOpeOptions, zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL, out dtype, out aSize, out mAddrOffset, out tmpLength, out SizeOfData, zahstid);
                                    newParam[l].DbType = dtype;
                                    break;
                                // X'93',X'94'
                                case 0x93:
                                case 0x94:
                                    SQLEncoding.ysetvnchar2inf(zarcb, zaSqlCnn.atsSqlOpeOptions,
                                                    zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb & (uint)(0x000000ff),
                                                    zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL, out dtype, out aSize, out mAddrOffset, out tmpLength, out SizeOfData, zahstid);
                                    newParam[l].DbType = dtype;
                                    break;
                                // X'95',X'96'
                                case 0x95:
                                case 0x96:
                                    SQLEncoding.ysetvnchar4inf(zarcb, zaSqlCnn.atsSqlOpeOptions,
                                                    zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb & (uint)(0x000000ff),
                                                    zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL, out dtype, out aSize, out mAddrOffset, out tmpLength, out SizeOfData, zahstid);
                                    newParam[l].DbType = dtype;
                                    break;
                                default:
                                    break;
                            }
                            // Every varying type has its byte count capped at tmpLength: with
                            // SizeOfData 30 and tmpLength 12, only 12 bytes are used. Fixed char
                            // (0x81) and nchar (0x91) keep SizeOfData unchanged.
                            switch (zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb & (uint)(0x000000ff))
                            {    // Get TYPE
                                case 0x83:     // varchar
                                case 0x84:
                                case 0x85:
                                case 0x86:
                                case 0x93:     // nvarchar
                                case 0x94:
                                case 0x95:
                                case 0x96:
                                    if (SizeOfData > tmpLength)
                                        SizeOfData = tmpLength;
                                    break;
                            }

                            // Decodes the selected bytes into s, which the value switch further
                            // down assigns to the parameter, so this step must come before that
                            // switch.
                            switch (zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb & (uint)(0x000000ff))
                            {    // Get TYPE
                                case 0x81:     // char
                                case 0x83:     // varchar
                                case 0x84:
                                case 0x85:
                                case 0x86:
                                    {
                                        uint cnamxffopt = 0;
                                        // When option 15 is present and equals 1, trailing 0x20
                                        // bytes are trimmed. With SizeOfData 10 holding two
                                        // characters and eight spaces, the loop stops at tmpLength
                                        // 2 and leaves SizeOfData at 2.
                                        if (zaSqlCnn.atsSqlOpeOptions.TryGetValue(15, out cnamxffopt) && cnamxffopt == 1)
                                        {
                                            for (tmpLength = SizeOfData; tmpLength > 0; tmpLength--)
                                            {
                                                if (zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block[mAddrOffset + tmpLength - 1] != (byte)(0x20))
                                                    break;
                                                SizeOfData--;
                                            }
                                            if (SizeOfData < 1)  // even if all space, leave a single space
                                                SizeOfData = 1;
                                        }
                                        // CHAR,VARCHAR
                                        if (zarcb.RCBWCILI.ILILIAA.LIACODE == (byte)0)
                                        {
                                            // LIACODE 0 decodes the bytes as UTF-8; any other
                                            // LIACODE uses Environment.Encoding.Default. The same
                                            // code also decides how Size is computed further down.
                                            s = Encoding.UTF8.GetString(zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset, SizeOfData);
                                        }
                                        else
                                        {
                                            s = Environment.Encoding.Default.GetString(zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset, SizeOfData);
                                        }
                                        break;
                                    }

                                case 0x91:
                                case 0x93:
                                case 0x94:
                                case 0x95:
                                case 0x96:
                                    // NCHAR, NVARCHAR
                                    {
                                        // The national branch repeats the option-15 trimming, but
                                        // works on two-byte units compared against a padding
                                        // pattern chosen by LIACODE and LIABASP.
                                        uint cnamxffopt = 0;
                                        if (zaSqlCnn.atsSqlOpeOptions.TryGetValue(15, out cnamxffopt) && cnamxffopt == 1)
                                        {
                                            // cRef holds the two-byte pattern in storage order.
                                            // LIACODE 0 picks one of two patterns by LIABASP, and
                                            // codes 1 and 2 each have a fixed pattern. Any other
                                            // code leaves both bytes 0x00, so trailing zero pairs
                                            // are trimmed instead.
                                            Byte[] cRef = new byte[2];

                                            switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
                                            {
                                                case 0:
                                                    if (zarcb.RCBWCILI.ILILIAA.LIABASP)
                                                    {
                                                        cRef[0] = 0x20;
                                                        cRef[1] = 0x00;
                                                    }
                                                    else
                                                    {
                                                        cRef[0] = 0x00;
                                                        cRef[1] = 0x30;
                                                    }
                                                    break;
                                                case 1:
                                                    cRef[0] = 0x20;
                                                    cRef[1] = 0x00;
                                                    break;
                                                case 2:
                                                    cRef[0] = 0x81;
                                                    cRef[1] = 0x40;
                                                    break;
                                            }

                                            // Steps back two bytes at a time while the last pair
                                            // matches cRef: with SizeOfData 8 ending in two
                                            // matching pairs, SizeOfData drops to 4. With an odd
                                            // SizeOfData the first byte is never compared.
                                            for (tmpLength = SizeOfData; tmpLength > 1; tmpLength -= 2)
                                            {
                                                if (zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block[mAddrOffset + tmpLength - 1] != cRef[1]
                                                    || zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block[mAddrOffset + tmpLength - 2] != cRef[0])
                                                    break;
                                                SizeOfData -= 2;
                                            }
                                            if (SizeOfData < 2)     // even if all space, leave a single space
                                                SizeOfData = 2;
                                        }

                                        // With option 15 equal to 1 the encoding selector is
                                        // forced to 0; otherwise option 1 supplies it, defaulting
                                        // to 0 when absent.
                                        if (cnamxffopt != 1)
                                        {
                                            if (!zaSqlCnn.atsSqlOpeOptions.TryGetValue(1, out dbtype))
                                            {
                                                dbtype = 0;
                                            }
                                        }
                                        else
                                        {
                                            dbtype = 0;
                                        }
                                        // Selector 0 decodes the field in place. Selectors 1 and 2
                                        // first copy SizeOfData bytes and pass the copy through
                                        // ysetpadding with mode 1 or 2, so the host variable's own
                                        // storage is not altered.
                                        switch (dbtype)
                                        {
                                            case 0: // NATIONAL
                                                // LIACODE 2 decodes with
                                                // Environment.Encoding.Default; any other code reads
                                                // the bytes as UTF-16 little-endian through
                                                // Encoding.Unicode.
                                                if (zarcb.RCBWCILI.ILILIAA.LIACODE == (byte)0x02)
                                                {
                                                    s = Environment.Encoding.Default.GetString(zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset, SizeOfData);
                                                }
                                                else
                                                { // NATIONAL
                                                    s = Encoding.Unicode.GetString(zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset, SizeOfData);
                                                }
                                                break;
                                            case 1: // UTF-8
                                                bb = new byte[SizeOfData];
                                                ByteBlock.Copy(bb, 0, zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset, SizeOfData);
                                                Pelvitia.COBOL.Runtime.SQL.SQLEncoding.ysetpadding(zarcb, 1, SizeOfData, ref bb);

                                                // After padding, the copy is decoded with the same
                                                // LIACODE rule as selector 0.
                                                if (zarcb.RCBWCILI.ILILIAA.LIACODE == (byte)0x02)
                                                    s = Environment.Encoding.Default.GetString(bb, 0, SizeOfData);
                                                else
                                                    s = Encoding.Unicode.GetString(bb, 0, SizeOfData);
                                                break;
                                            case 2: //UTF16
                                                bb = new byte[SizeOfData];
                                                ByteBlock.Copy(bb, 0, zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset, SizeOfData);
                                                Pelvitia.COBOL.Runtime.SQL.SQLEncoding.ysetpadding(zarcb, 2, SizeOfData, ref bb);

                                                if (zarcb.RCBWCILI.ILILIAA.LIACODE == (byte)0x02)
                                                    s = Environment.Encoding.Default.GetString(bb, 0, SizeOfData);
                                                else
                                                    s = Encoding.Unicode.GetString(bb, 0, SizeOfData);
                                                break;
                                        }

                                        break;
                                    }
                                default:
                                    break;
                            }
                            break;
                        // Binary fields map by length: 2 bytes to Int16, 4 to Int32, and any other
                        // length to Int64. Size is the full COBOL length.
                        case 0x23:    // BINARY 
                            newParam[l].Size = zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length;
                            if (zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length == 2)
                                newParam[l].DbType = DbType.Int16;
                            else if (zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length == 4)
                                newParam[l].DbType = DbType.Int32;
                            else
                                newParam[l].DbType = DbType.Int64;
                            break;

                        // Same length mapping as 0x23; the two codes differ only in the byte order
                        // used when the value is read below.
                        case 0x25:      //BINARY LEADING
                            newParam[l].Size = zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length;
                            if (zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length == 2)
                            {
                                newParam[l].DbType = DbType.Int16;
                            }
                            else if (zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length == 4)
                            {
                                newParam[l].DbType = DbType.Int32;
                            }
                            else
                            {
                                newParam[l].DbType = DbType.Int64;
                            }
                            break;

                        // Packed and sign-separate decimals become DbType.Decimal, with Size equal
                        // to the COBOL byte length.
                        case 0x31:     // PACKED-DECIMAL 
                        case 0x32:
                        case 0x33:
                        case 0x34:
                        case 0x41:     // SIGN IS SEPARATE
                            newParam[l].DbType = DbType.Decimal;
                            newParam[l].Size = zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length;
                            // Scale comes from the top byte of SqlTipb with its high bit cleared,
                            // and precision from the next byte: SqlTipb 0x850F0031 gives scale 5,
                            // precision 15 and type 0x31. Any exception from setting them is
                            // swallowed, leaving DbType and Size in place.
                            try
                            {
                                ((IDbDataParameter)newParam[l]).Scale = (byte)(((zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb >> 24) & 0xff) & 0x7f);
                                ((IDbDataParameter)newParam[l]).Precision = (byte)((zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb >> 16) & 0xff);
                            }
                            catch { }
                            break;

                        case 0x53:     // FLOAT
                                       // The data type of Host Variable is "FLOAT"
                            newParam[l].Size = zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length;
                            // When bits 16 to 23 of SqlTipb equal 21, single precision is chosen;
                            // every other value is treated as double.
                            if (((zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb >> 16) & 0xff) == 21)
                            {
                                newParam[l].DbType = DbType.Single;
                            }
                            else
                            {
                                newParam[l].DbType = DbType.Double;
                            }
                            break;

                        default:
                            break;
                    }

                    // The 16-bit indicator is found at the indicator entry's offset, plus the
                    // per-variable relative offset, plus 2 bytes per occurrence. With Offset 100,
                    // relative offset 4 and zahstid 3 it is read at 108.
                    if (SizeOfIndicator >= 0)
                    {
                        tmpIndexOffset = zaSqlBlock.zsSUHostVars[SizeOfIndicator].SqlHostVarCOBOL.Offset + (zaSqlBlock.zsHostVars[l].SqlIndicatorRelOffset) + ((zahstid - 1) * 2);

                        // An indicator of type 0x23 is read in platform byte order; any other type
                        // has its two bytes reversed first, matching the 0x25 data handling below.
                        if ((zaSqlBlock.zsSUHostVars[SizeOfIndicator].SqlTipb & (uint)(0x000000ff)) == 0x23)
                        {
                            sind = BitConverter.ToInt16(zaSqlBlock.zsSUHostVars[SizeOfIndicator].SqlHostVarCOBOL.Block, tmpIndexOffset);
                        }
                        else
                        {
                            for (i = 0; i < 2; i++)
                            {
                                b2[i] = zaSqlBlock.zsSUHostVars[SizeOfIndicator].SqlHostVarCOBOL.Block[tmpIndexOffset + 1 - i];
                            }
                            sind = BitConverter.ToInt16(b2, 0);
                        }
                        // A negative indicator sends DBNull with the COBOL length as Size, and the
                        // value switch below is then skipped. A zero or positive indicator lets
                        // the parameter be filled normally.
                        if (sind < 0)
                        {
                            newParam[l].IsNullable = true;
                            newParam[l].Value = DBNull.Value;
                            newParam[l].Size = zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length;
                        }
                    }

                    // Reached when there is no indicator or the indicator is not negative. sind is
                    // tested only in the second case, where it was just read for this entry.
                    if ((SizeOfIndicator < 0) || ((SizeOfIndicator >= 0) && (sind >= 0)))
                    {
                        switch (zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb & (uint)(0x000000ff))
                        {    // Get TYPE
                            case 0x81:    // CHAR
                            case 0x83:    // VARCHAR
                            case 0x84:    //
                            case 0x85:    //
                            case 0x86:    //
                                // Size for char types: with LIACODE 0 it is the character count of
                                // s, otherwise the byte count SizeOfData. For example, six UTF-8
                                // bytes holding two three-byte characters give Size 2.
                                newParam[l].Value = s;
                                if (zarcb.RCBWCILI.ILILIAA.LIACODE == 0)
                                    newParam[l].Size = s.Length;
                                else
                                    newParam[l].Size = SizeOfData;
                                break;
                            case 0x91:    // NCHAR
                            case 0x93:    // NVARCHAR
                            case 0x94:    //
                            case 0x95:    //
                            case 0x96:    //
                                // For national types the rule is reversed: LIACODE 2 uses the byte
                                // count SizeOfData, and every other code uses the character count
                                // of s.
                                newParam[l].Value = s;
                                if (zarcb.RCBWCILI.ILILIAA.LIACODE == 2)
                                    newParam[l].Size = SizeOfData;
                                else
                                    newParam[l].Size = s.Length;
                                break;
                            case 0x23:    // BINARY 
                                // Reads the integer in platform byte order starting at
                                // mAddrOffset, with its width taken from the COBOL length as
                                // above.
                                if (zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length == 2)
                                    newParam[l].Value = BitConverter.ToInt16(zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset);
                                else if (zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length == 4)
                                    newParam[l].Value = BitConverter.ToInt32(zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset);
                                else
                                    newParam[l].Value = BitConverter.ToInt64(zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset);
                                break;

                            // Bytes are reversed into b2, b4 or b8 before conversion: stored bytes
                            // 0x01 0x02 become 0x02 0x01, which reads as 258 on a little-endian
                            // platform.
                            case 0x25:     //BINARY LEADING for BIT2NET Byte Order Reverse
                                if (zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length == 2)
                                {
                                    for (i = 0; i < 2; i++)
                                    {
                                        b2[i] = zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block[mAddrOffset + 1 - i];
                                    }
                                    newParam[l].Value = BitConverter.ToInt16(b2, 0);
                                }
                                else if (zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Length == 4)
                                {
                                    for (i = 0; i < 4; i++)
                                    {
                                        b4[i] = zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block[mAddrOffset + 3 - i];
                                    }
                                    newParam[l].Value = BitConverter.ToInt32(b4, 0);
                                }
                                else
                                {
                                    for (i = 0; i < 8; i++)
                                    {
                                        b8[i] = zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block[mAddrOffset + 7 - i];
                                    }
                                    newParam[l].Value = BitConverter.ToInt64(b8, 0);
                                }
                                break;

                            // Each decimal class passes its own mode to yconv10: 0x31 uses 2, 0x32
                            // uses 1, 0x33 uses 4, 0x34 uses 3 and 0x41 uses 5. The cases are not
                            // in numeric order, so check the mode when editing. The result comes
                            // back through tmpdecimal.
                            case 0x31:     // PACKED-DECIMAL 
                                yconv10(zarcb, ref zaSqlBlock, 2, zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset, zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb, ref tmpdecimal);
                                newParam[l].Value = tmpdecimal;
                                break;
                            case 0x33:     // PACKED-DECIMAL 
                                yconv10(zarcb, ref zaSqlBlock, 4, zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset, zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb, ref tmpdecimal);
                                newParam[l].Value = tmpdecimal;
                                break;
                            case 0x32:     // PACKED-DECIMAL 
                                yconv10(zarcb, ref zaSqlBlock, 1, zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset, zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb, ref tmpdecimal);
                                newParam[l].Value = tmpdecimal;
                                break;
                            case 0x34:     // PACKED-DECIMAL 
                                yconv10(zarcb, ref zaSqlBlock, 3, zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset, zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb, ref tmpdecimal);
                                newParam[l].Value = tmpdecimal;
                                break;
                            case 0x41:     // SIGN IS SEPARATE
                                yconv10(zarcb, ref zaSqlBlock, 5, zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset, zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb, ref tmpdecimal);
                                newParam[l].Value = tmpdecimal;
                                break;

                            case 0x53:     // FLOAT
                                           // The data type of Host Variable is "FLOAT"
                                if (((zaSqlBlock.zsSUHostVars[(int)hvm].SqlTipb >> 16) & 0xff) == 21)
                                {  // Single float
                                    newParam[l].Value = BitConverter.ToSingle(zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset);
                                }
                                else
                                {  // Double float
                                    newParam[l].Value = BitConverter.ToDouble(zaSqlBlock.zsSUHostVars[(int)hvm].SqlHostVarCOBOL.Block, mAddrOffset);
                                }
                                break;
                        }
                    }

                    // A command receives the parameter directly. For a data adapter, the current
                    // statement code chooses SelectCommand, DeleteCommand or UpdateCommand, and
                    // any other statement code adds the parameter nowhere.
                    switch (zaInstanceCode)
                    {
                        case 0:
                            command.Parameters.Add(newParam[l]);
                            break;
                        case 1:
                            switch (tMTinfo.tsStatementCode)
                            {
                                case (uint)COMMON.STATEMENT.SQL_STMT_SELECT:
                                    dataadapter.SelectCommand.Parameters.Add(newParam[l]);
                                    break;
                                case (uint)COMMON.STATEMENT.SQL_STMT_DELETE:
                                    dataadapter.DeleteCommand.Parameters.Add(newParam[l]);
                                    break;
                                case (uint)COMMON.STATEMENT.SQL_STMT_UPDATE:
                                    dataadapter.UpdateCommand.Parameters.Add(newParam[l]);
                                    break;
                            }
                            break;
                    }
                }
            }
            // 0 is the only value returned after the loop; -1 comes only from the unknown instance
            // code path.
            return (0);
        }
        #endregion Methods 
    }
}
