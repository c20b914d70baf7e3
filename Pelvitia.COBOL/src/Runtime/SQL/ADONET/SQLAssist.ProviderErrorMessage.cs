/*
 * Fills the SQLSTATE, message and SQLCODE fields that a COBOL SQL block exposes to the program,
 * after either a provider exception or an internal status code. The method first resets each field
 * listed in zsSystem. It then picks a five-character state code, a numeric status and a message
 * text from one of three sources: the provider's SetErrorInformation for an exception with
 * zaexpcode 0, the exception's own message with zaexpcode 1, or a fixed table keyed by zaexpcode.
 * Finally it writes those values into each host variable and keeps byte copies on the
 * SqlThreadInfo held in RCBWODBC. A missing provider on the first path ends the run through
 * JMP1ABND.
 */
using System;
using System.Text;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.SQL;
using Pelvitia.COBOL.Interfaces;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    public static partial class SQLAssist
    {
        /// <summary>
        /// Returns 0 after filling the fields, or -1 after the abend call when an exception arrives
        /// with zaexpcode 0 but no provider. zacurnameflag only matters on the two exception paths,
        /// where it puts the cursor name in front of the message.
        /// </summary>
        public static int yerrmsg(RCB zarcb, ref SqlBlock zaSqlBlock, Exception zasqlerr, int zaexpcode, bool zacurnameflag, ICobolSqlProviderInfo zaProvider)
        {
            // The thread info receives copies of the state, message and code bytes written below;
            // the cast assumes RCBWODBC holds a SqlThreadInfo.
            SqlThreadInfo zlthread = (SqlThreadInfo)zarcb.RCBWODBC;
            // With no system entries there is no field to write, so nothing is resolved and 0
            // comes back at once.
            if (zaSqlBlock.zsSystem == null)
            {
                return (0);
            }
            int i;
            // Each field is reset before any value is chosen, so parts the second loop leaves
            // unwritten keep a neutral value: a shorter message leaves trailing spaces, and a null
            // message leaves the whole field blank.
            for (i = 0; i < zaSqlBlock.zsSystem.Length; i++)
            {
                switch (zaSqlBlock.zsSystem[i].SqlCommonInfoKind)
                {
                    case SqlCommonInfo.ZCSQLSTT:
                        // The state field becomes all ASCII '0' characters.
                        ByteBlock.Set(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, (byte)0x30, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length); /* ZERO set */
                        break;
                    case SqlCommonInfo.ZCSQLMSG:
                        // Spaces fill the message field, giving the blank padding COBOL text
                        // fields expect.
                        ByteBlock.Set(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, (byte)0x20, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length);
                        break;
                    case SqlCommonInfo.ZCSQLCOD:
                        // The code field is set to binary zero bytes, matching a zero status.
                        ByteBlock.Set(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, 0, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length);
                        break;
                    default:
                        break;
                }
            }
            string zlsqlerrorcode = null;
            string zlsqlerrormsg = null;
            int zlretstatus = 0;
            // Scratch buffer for the byte-reversed four-byte status written to the code field.
            byte[] temp = new byte[4];
            int zlcount;
            // Set by the provider; when true the message gets the same prefix text and closing
            // quote that the zaexpcode 1 path always adds.
            bool zbprintmessage = false;

            // Exception path handled by the provider, which turns the exception into state code,
            // status, message and the print flag.
            if (zaexpcode == 0 && zasqlerr != null)  //.net SqlException発生時
            {
                // Message 372 is built with the text "DataProvider" and passed to JMP1ABND; the -1
                // return is only reached if that call comes back.
                if (zaProvider == null)
                {
                    string dummy;
                    dummy = Pelvitia.COBOL.Runtime.ProgramControl.COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 372, 0u, null, "DataProvider");
                    Abend.JMP1ABND(zarcb.RCBWPCBA, 372, dummy);
                    return (-1);
                }
                // All four outputs are passed by ref, and whatever the provider leaves in them is
                // used as is below, apart from padding of the state code.
                zaProvider.SetErrorInformation(
                    zasqlerr,
                    ref zlsqlerrorcode,
                    ref zlretstatus,
                    ref zlsqlerrormsg,
                    ref zbprintmessage);

                // The cursor name goes in front of the message, e.g. cursor C1 and message x give
                // "Cursor_Name:C1' 'x". This runs before the prefix step, so the wrapped text
                // contains the cursor name.
                if (zacurnameflag && zaSqlBlock.zsCursorName != null)
                {   /*カーソル名が存在する */
                    zlsqlerrormsg = "Cursor_Name:" + zaSqlBlock.zsCursorName.SqlStatementString + "' '" + zlsqlerrormsg;
                }
                // The prefix is message 19 from the ODBC message table, and a closing quote
                // follows the message text.
                if (zbprintmessage)
                {
                    zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 19) + zlsqlerrormsg + "'";
                }
            }
            else if (zaexpcode == 1 && zasqlerr != null)
            {           /* 参考情報付き異常終了 */
                // Exception path without provider translation: a fixed status and state code, the
                // exception's own message, the optional cursor name, and an unconditional prefix
                // and closing quote.
                zlretstatus = -999999993;
                zlsqlerrorcode = "9999F";
                zlsqlerrormsg = zasqlerr.Message;
                if (zacurnameflag && zaSqlBlock.zsCursorName != null)
                {   /*カーソル名が存在する */
                    zlsqlerrormsg = "Cursor_Name:" + zaSqlBlock.zsCursorName.SqlStatementString + "' '" + zlsqlerrormsg;
                }
                zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 19) + zlsqlerrormsg + "'";
            }
            else
            {
                // Internal codes map one-to-one to a state code, the same value as status, and a
                // message number from the ODBC table; e.g. 100 gives state "02000", status 100 and
                // LSMESNO_CALLSQLERROR2. Message numbers do not follow the order of the codes, so
                // -999999001 uses message 14 while -999999002 uses 15.
                switch (zaexpcode)
                {
                    case -999999992:
                        zlsqlerrorcode = "?????";
                        zlretstatus = -999999992;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR1);
                        break;
                    case 100:
                        zlsqlerrorcode = "02000";
                        zlretstatus = 100;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR2);
                        break;
                    case -999999999:
                        zlsqlerrorcode = "99999";
                        zlretstatus = -999999999;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR3);
                        break;
                    case -999999990:
                        zlsqlerrorcode = "9999A";
                        zlretstatus = -999999990;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR4);
                        break;
                    case -999999800:
                        zlsqlerrorcode = "9999B";
                        zlretstatus = -999999800;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR5);
                        break;
                    case -999999700:
                        zlsqlerrorcode = "999SA";
                        zlretstatus = -999999700;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR6);
                        break;
                    case -999999600:
                        zlsqlerrorcode = "999SB";
                        zlretstatus = -999999600;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR7);
                        break;
                    case -999999500:
                        zlsqlerrorcode = "999SC";
                        zlretstatus = -999999500;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR8);
                        break;
                    case -999999400:
                        zlsqlerrorcode = "999SD";
                        zlretstatus = -999999400;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR9);
                        break;
                    case -999999300:
                        zlsqlerrorcode = "9999C";
                        zlretstatus = -999999300;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR10);
                        break;
                    case -999999200:
                        zlsqlerrorcode = "9999D";
                        zlretstatus = -999999200;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR11);
                        break;
                    case -999999100:
                        zlsqlerrorcode = "9999E";
                        zlretstatus = -999999100;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR12);
                        break;
                    case -999999000:
                        zlsqlerrorcode = "999SE";
                        zlretstatus = -999999000;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR13);
                        break;
                    case -999999002:
                        zlsqlerrorcode = "999SG";
                        zlretstatus = -999999002;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR15);
                        break;
                    case -999999003:
                        zlsqlerrorcode = "999SH";
                        zlretstatus = -999999003;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR16);
                        break;
                    case -999999004:
                        zlsqlerrorcode = "999SI";
                        zlretstatus = -999999004;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR17);
                        break;
                    case -999999005:
                        zlsqlerrorcode = "999SJ";
                        zlretstatus = -999999005;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR18);
                        break;
                    case -999999001:
                        zlsqlerrorcode = "999SF";
                        zlretstatus = -999999001;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR14);
                        break;
                    case -999999006:
                        zlsqlerrorcode = "999SK";
                        zlretstatus = -999999006;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR21);
                        break;
                    case -999999008:
                        zlsqlerrorcode = "999SM";
                        zlretstatus = -999999008;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR23);
                        break;
                    case -999999009:
                        zlsqlerrorcode = "999SN";
                        zlretstatus = -999999009;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR24);
                        break;
                    // -811 gives state "21000" with status -811 and message 25.
                    case -811:
                        zlsqlerrorcode = "21000";
                        zlretstatus = -811;
                        zlsqlerrormsg = COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, COBOLMessage.LSMESNO_CALLSQLERROR25);
                        break;
                    default:
                        break;
                }
            }
            // State codes shorter than five characters are left-padded with '0', so a provider
            // returning "2000" yields "02000"; longer codes are kept, and only their first five
            // bytes reach the field below.
            if (zlsqlerrorcode.Length < 5)
            {
                while (zlsqlerrorcode.Length < 5)
                {
                    zlsqlerrorcode = "0" + zlsqlerrorcode;
                }
            }/*5文字足りなかったら＋0*/

            // Second pass writes the chosen values into the same fields reset above, walking
            // zsSystem in the same order.
            for (i = 0; i < zaSqlBlock.zsSystem.Length; i++)
            {
                switch (zaSqlBlock.zsSystem[i].SqlCommonInfoKind)
                {
                    case SqlCommonInfo.ZCSQLSTT:
                        // ASCII gives one byte per character, so the five bytes copied are the
                        // first five characters of the padded code.
                        zlthread.tsSqlState = Encoding.ASCII.GetBytes(zlsqlerrorcode);
                        ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, zlthread.tsSqlState, 0, 5);
                        break;
                    case SqlCommonInfo.ZCSQLMSG:
                        // A null message skips the write and leaves the spaces from the reset
                        // pass.
                        if (zlsqlerrormsg != null)
                        {
                            // Message text is encoded with the encoding held on RCBWCILI.ILILIAA,
                            // unlike the state code, which uses ASCII.
                            zlthread.tsSqlMsg =
                                zarcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(zlsqlerrormsg);
                            // The copy length is the smaller of the two lengths: an 80-byte field
                            // with a 30-byte message gets 30 bytes followed by the reset spaces,
                            // while a 20-byte field gets only the first 20 bytes of the message.
                            if (zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length > zlthread.tsSqlMsg.Length)
                            {
                                ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, zlthread.tsSqlMsg, 0, zlthread.tsSqlMsg.Length);
                            }
                            else
                            {
                                ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, zlthread.tsSqlMsg, 0, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length);
                            }
                        }
                        break;
                    case SqlCommonInfo.ZCSQLCOD:
                        // BitConverter produces the four status bytes in the platform's native
                        // byte order.
                        zlthread.tsSqlCode = System.BitConverter.GetBytes(zlretstatus);
                        // When the low byte of SqlTipb equals 35 the native bytes go straight into
                        // the field; any other type gets them reversed.
                        if ((zaSqlBlock.zsSystem[i].SqlTipb & 0xFF) == 35)
                        {
                            ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, zlthread.tsSqlCode, 0, 4);
                        }
                        else
                        {
                            // Reverses the byte order; on a little-endian platform status -811
                            // (0xFFFFFCD5) is D5 FC FF FF natively and FF FF FC D5 after reversal.
                            for (zlcount = 0; zlcount < 4; zlcount++)
                            {
                                temp[zlcount] = zlthread.tsSqlCode[3 - zlcount];
                            }
                            ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset, temp, 0, 4);
                        }
                        break;
                    default:
                        break;
                }
            }
            // Reached on every path except the missing-provider abend, so a written error status
            // still returns 0 to the caller.
            return (0);
        }
    }
}
