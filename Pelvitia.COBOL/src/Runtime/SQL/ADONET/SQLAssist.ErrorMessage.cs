/*
 * Fills the SQLSTATE, SQLCODE and message host variables of a COBOL SQL block, and copies the same
 * values into the per-thread SqlThreadInfo. yerrmsg first resets every system host variable in
 * zaSqlBlock.zsSystem. It then derives a state, code and message in one of three ways: through the
 * current connection's data provider, from fixed values plus the exception text, or from a table
 * keyed by zaexpcode. The state is left-padded to five characters, and a second pass over zsSystem
 * writes each value into its COBOL buffer. The thread fields tsSqlState, tsSqlMsg and tsSqlCode
 * change only for the kinds present in zsSystem, and tsSqlMsg only when a message was produced.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    public static partial class SQLAssist
    {
        /// <summary>ʏoCodȌʏsg̐ݒ</summary>
        public static int yerrmsg(RCB zarcb, ref SqlBlock zaSqlBlock, Exception zasqlerr, int zaexpcode, bool zacurnameflag = false, SqlUnit zaSqlUnit = null)
        {
            // RCBWODBC is cast to SqlThreadInfo. Its current connection picks the provider that
            // decodes exceptions, and its ts fields receive the final values.
            SqlThreadInfo zlsqlthr = (SqlThreadInfo)zarcb.RCBWODBC;
            string sqlState = null;
            string sqlMessage = null;
            int sqlCode = 0;
            // Scratch buffer for the byte-reversed SQLCODE, used when the low byte of SqlTipb is
            // not 0x23.
            byte[] sqlCodeBytes = new byte[4];
            // Set only by the provider in the zaexpcode 0 path. When true, the message is wrapped
            // in message text 19 and a closing quote.
            bool addPrefix = false;

            // With no system host variables there is nothing to fill, so the method returns 0
            // without deriving a state or touching the thread fields.
            if (zaSqlBlock.zsSystem == null)
            {
                return 0;
            }

            // Resets every system host variable before the new values are known, so any field that
            // gets no new value stays blank. The state is filled with ASCII '0' characters (0x30),
            // the message with spaces (0x20) and the code with binary zero.
            for (int i = 0; i < zaSqlBlock.zsSystem.Length; i++)
            {
                switch (zaSqlBlock.zsSystem[i].SqlCommonInfoKind)
                {
                    case SqlCommonInfo.ZCSQLSTT:
                        ByteBlock.Set(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, 0x30, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length);
                        break;

                    case SqlCommonInfo.ZCSQLMSG:
                        ByteBlock.Set(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, 0x20, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length);
                        break;

                    case SqlCommonInfo.ZCSQLCOD:
                        ByteBlock.Set(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, 0x0, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length);
                        break;

                    default:
                        break;
                }
            }

            // Mode 0 with an exception: the provider of the active connection translates the
            // exception into state, code, message and addPrefix through ref parameters.
            if ((zaexpcode == 0) && (zasqlerr != null))
            {
                // The thread's current connection is preferred. When it is null, the connection
                // stored in the object unit's SqlLibraryInfo supplies the provider instead.
                if (zlsqlthr.atsCurrenctCnn != null)
                {
                    zlsqlthr.atsCurrenctCnn.atsDataProvider.SetErrorInformation(zasqlerr, ref sqlState, ref sqlCode, ref sqlMessage, ref addPrefix);
                }
                else
                {
                    ((SqlBaseInfo)zaSqlBlock.zsObjectUnit.SqlLibraryInfo).atsCurrenctCnn.atsDataProvider.SetErrorInformation(zasqlerr, ref sqlState, ref sqlCode, ref sqlMessage, ref addPrefix);
                }
                // For a cursor-name prefix, the name comes from zaSqlUnit if the block has no
                // cursor-name statement, and otherwise from that statement's string. If that
                // string is null, the message gets no prefix.
                if (zacurnameflag == true)
                {
                    if (zaSqlBlock.zsCursorName == null)
                    {
                        sqlMessage = "Cursor_Name:" + zaSqlUnit.atsCursorName + "' '" + sqlMessage;
                    }
                    else
                    {
                        if (zaSqlBlock.zsCursorName.SqlStatementString != null)
                        {
                            sqlMessage = "Cursor_Name:" + zaSqlBlock.zsCursorName.SqlStatementString + "' '" + sqlMessage;
                        }
                    }
                }

                // The provider alone decides whether to wrap here. The result is message text 19
                // from JMP0LCSG, then the message, then a closing quote.
                if (addPrefix == true)
                {
                    sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 19) + sqlMessage + "'";
                }
            }
            else if ((zaexpcode == 1) && (zasqlerr != null))
            {
                // Mode 1 does not consult the provider. It uses the fixed code -999999993 and
                // state '9999F' with the exception's own Message as text, and it always applies
                // the text-19 wrapper.
                sqlCode = -999999993;
                sqlState = "9999F";
                sqlMessage = zasqlerr.Message;
                // Same cursor-name prefix rules as in mode 0.
                if (zacurnameflag == true)
                {
                    if (zaSqlBlock.zsCursorName == null)
                    {
                        sqlMessage = "Cursor_Name:" + zaSqlUnit.atsCursorName + "' '" + sqlMessage;
                    }
                    else
                    {
                        if (zaSqlBlock.zsCursorName.SqlStatementString != null)
                        {
                            sqlMessage = "Cursor_Name:" + zaSqlBlock.zsCursorName.SqlStatementString + "' '" + sqlMessage;
                        }
                    }
                }
                sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 19) + sqlMessage + "'";
            }
            else if ((zaexpcode == 2) && (zasqlerr != null))
            {
                // Mode 2 follows mode 1 with code -999999980, state '9999H' and message text 26.
                // That text is joined to the quoted message by a space and an opening quote.
                sqlCode = -999999980;
                sqlState = "9999H";
                sqlMessage = zasqlerr.Message;
                // Same cursor-name prefix rules as in mode 0.
                if (zacurnameflag == true)
                {
                    if (zaSqlBlock.zsCursorName == null)
                    {
                        sqlMessage = "Cursor_Name:" + zaSqlUnit.atsCursorName + "' '" + sqlMessage;
                    }
                    else
                    {
                        if (zaSqlBlock.zsCursorName.SqlStatementString != null)
                        {
                            sqlMessage = "Cursor_Name:" + zaSqlBlock.zsCursorName.SqlStatementString + "' '" + sqlMessage;
                        }
                    }
                }
                sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 26) + " '" + sqlMessage + "'";
            }
            else
            {
                // Reached for any other zaexpcode, and also for modes 0, 1 and 2 when zasqlerr is
                // null. Those three values have no case, so state, code and message stay null, 0
                // and null, ending as state '00000', code 0 and a blank message field.
                switch (zaexpcode)
                {
                    // Each case sets sqlCode to zaexpcode itself, pairs it with a fixed
                    // five-character state, and fetches the message by number from JMP0LCSG in
                    // LSSTRGET mode for the ODBC module. For example, 100 yields state '02000',
                    // code 100 and text 2.
                    case 100:
                        sqlState = "02000";
                        sqlCode = 100;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 2);
                        break;
                    case -999999000:
                        sqlState = "999SE";
                        sqlCode = -999999000;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 13);
                        break;
                    case -999999001:
                        sqlState = "999SF";
                        sqlCode = -999999001;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 14);
                        break;
                    case -999999002:
                        sqlState = "999SG";
                        sqlCode = -999999002;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 15);
                        break;
                    case -999999003:
                        sqlState = "999SH";
                        sqlCode = -999999003;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 16);
                        break;
                    case -999999004:
                        sqlState = "999SI";
                        sqlCode = -999999004;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 17);
                        break;
                    case -999999005:
                        sqlState = "999SJ";
                        sqlCode = -999999005;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 18);
                        break;
                    case -999999006:
                        sqlState = "999SK";
                        sqlCode = -999999006;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 21);
                        break;
                    case -999999008:
                        sqlState = "999SM";
                        sqlCode = -999999008;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 23);
                        break;
                    case -999999009:
                        sqlState = "999SN";
                        sqlCode = -999999009;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 24);
                        break;
                    case -999999992:
                        sqlState = "?????";
                        sqlCode = -999999992;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 1);
                        break;
                    case -999999999:
                        sqlState = "99999";
                        sqlCode = -999999999;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 3);
                        break;
                    case -999999990:
                        sqlState = "9999A";
                        sqlCode = -999999990;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 4);
                        break;
                    case -999999800:
                        sqlState = "9999B";
                        sqlCode = -999999800;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 5);
                        break;
                    case -999999700:
                        sqlState = "999SA";
                        sqlCode = -999999700;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 6);
                        break;
                    case -999999600:
                        sqlState = "999SB";
                        sqlCode = -999999600;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 7);
                        break;
                    case -999999500:
                        sqlState = "999SC";
                        sqlCode = -999999500;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 8);
                        break;
                    case -999999400:
                        sqlState = "999SD";
                        sqlCode = -999999400;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 9);
                        break;
                    case -999999300:
                        sqlState = "9999C";
                        sqlCode = -999999300;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 10);
                        break;
                    case -999999200:
                        sqlState = "9999D";
                        sqlCode = -999999200;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 11);
                        break;
                    case -999999100:
                        sqlState = "9999E";
                        sqlCode = -999999100;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 12);
                        break;
                    // Code, state and message number all come from SqlConst, so this case follows
                    // whatever values that class defines.
                    case SqlConst.ZC_ERRC_MULTIROWSQLCD:
                        sqlState = SqlConst.ZC_ERRS_MULTIROWSQLCD;
                        sqlCode = SqlConst.ZC_ERRC_MULTIROWSQLCD;
                        sqlMessage = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, SqlConst.ZC_LCSG_MULTIROWSQLCD);
                        break;
                    // An unlisted code leaves all three values unset. The result is state '00000',
                    // code 0 and a message field still holding the spaces from the reset.
                    default:
                        break;
                }
            }

            // A null state from any path is treated as empty before padding.
            if (sqlState == null)
            {
                sqlState = "";
            }
            // Left-pads with '0' to at least five characters: '42' becomes '00042' and an empty
            // state becomes '00000'. Longer states are not shortened here, but only their first
            // five bytes are copied below.
            while (sqlState.Length < 5)
            {
                sqlState = "0" + sqlState;
            }

            // The second pass writes the derived values. Because the host variables were already
            // reset, a kind with no derived value keeps its reset content.
            for (int i = 0; i < zaSqlBlock.zsSystem.Length; i++)
            {
                switch (zaSqlBlock.zsSystem[i].SqlCommonInfoKind)
                {
                    case SqlCommonInfo.ZCSQLSTT:
                        // ASCII encoding gives one byte per character, so the padded state always
                        // supplies at least the five bytes copied next.
                        zlsqlthr.tsSqlState = System.Text.Encoding.ASCII.GetBytes(sqlState);
                        ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, zlsqlthr.tsSqlState, 0, 5);
                        break;

                    case SqlCommonInfo.ZCSQLMSG:
                        // A null message leaves both the host variable's spaces and the previous
                        // tsSqlMsg untouched.
                        if (sqlMessage != null)
                        {
                            // The message is encoded with the runtime's LIAENCODING_X encoding, so
                            // its byte count can differ from its character count.
                            zlsqlthr.tsSqlMsg = zarcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(sqlMessage);
                            // Copies the smaller of the encoded length and the field length. A
                            // shorter message keeps trailing spaces from the reset; a longer one
                            // is cut at the field length.
                            if (zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length > zlsqlthr.tsSqlMsg.Length)
                            {
                                ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, zlsqlthr.tsSqlMsg, 0, zlsqlthr.tsSqlMsg.Length);
                            }
                            else
                            {
                                ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, zlsqlthr.tsSqlMsg, 0, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length);
                            }
                        }
                        break;

                    case SqlCommonInfo.ZCSQLCOD:
                        // BitConverter yields the four bytes of the int in the machine's byte
                        // order.
                        zlsqlthr.tsSqlCode = System.BitConverter.GetBytes(sqlCode);
                        // When the low byte of SqlTipb is 0x23, the bytes are copied as they are;
                        // any other type receives them reversed. On a little-endian machine, code
                        // 100 is 64 00 00 00 in the first case and 00 00 00 64 in the second.
                        if ((zaSqlBlock.zsSystem[i].SqlTipb & 0xFF) == 0x23)
                        {
                            ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, zlsqlthr.tsSqlCode, 0, 4);
                        }
                        else
                        {
                            for (int z = 0; z < 4; z++)
                            {
                                sqlCodeBytes[z] = zlsqlthr.tsSqlCode[3 - z];
                            }
                            ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, sqlCodeBytes, 0, 4);
                        }
                        break;

                    default:
                        break;
                }
            }

            // Every path returns 0. The outcome is reported only through the host variables and
            // the thread fields.
            return 0;
        }
    }
}
