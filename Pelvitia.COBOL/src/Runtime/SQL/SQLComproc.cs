/*
 * Converts values between COBOL-side storage and the SQL runtime. It maps signed digit bytes to
 * and from plain digits according to the RCB's LIADECMAL mode, and classifies cursor statements.
 * It reads SQL settings from configuration or a named file, decodes a letter-pair password with a
 * checksum, and writes status values into the common-item host variables of an SqlBlock. All
 * members are static and keep no fields; shared state travels through the RCB's RCBWCILI settings
 * and the SqlThreadInfo held in RCBWODBC, which ycnnerr and ygetcusinfo read or update.
 */
using System;

using Configuration = Pelvitia.COBOL.Configuration;
using RT = Pelvitia.COBOL.Runtime;

namespace Pelvitia.COBOL.Runtime.SQL
{
    /// <summary>
    /// SQLコンバートプロシジャー
    /// </summary>
    public sealed class SQLComproc
    {
        /// <summary>
        /// Symbol文字の種類を判定する
        /// </summary>
        /// <param name="zarcb">RCB</param>
        /// <param name="zabyte">Symbol文字</param>
        /// <param name="zaIsNagative">判定の結果</param>
        /// <returns>0:正常　-1:変換できない文字</returns>
        public static int ychkSymbol(RT.ProgramControl.RCB zarcb, ref byte zabyte, out bool zaIsNagative)
        {
            // The flag starts false, so a byte rejected with -1 leaves it false; on success the
            // byte is rewritten in place.
            zaIsNagative = false;
            // LIADECMAL picks one of three mappings; each checks the byte against a ten-value
            // range starting at LIAZPLS[0] (positive) or LIAZMNS[0] (negative).
            switch (zarcb.RCBWCILI.ILILIAA.LIADECMAL)
            {
                case 0:
                    // Mode 0: a byte up to 9 above LIAZPLS[0] is positive and loses 16, so the
                    // byte at LIAZPLS[0] + 3 becomes LIAZPLS[0] - 13.
                    if (zarcb.RCBWCILI.ILILIAA.LIAZPLS[0] <= zabyte && zabyte <= zarcb.RCBWCILI.ILILIAA.LIAZPLS[0] + 9)
                    {
                        zaIsNagative = false;
                        zabyte = (byte)(zabyte - 16);
                    }
                    else if (zarcb.RCBWCILI.ILILIAA.LIAZMNS[0] <= zabyte && zabyte <= zarcb.RCBWCILI.ILILIAA.LIAZMNS[0] + 9)
                    {
                        zaIsNagative = true;
                        zabyte = (byte)(zabyte - 32);
                    }
                    else
                    {
                        // A byte outside both ranges is reported as unconvertible and is left
                        // unchanged.
                        return -1;
                    }

                    break;
                // Mode 1 keeps positive bytes as they are and subtracts 64 only from negative
                // ones.
                case 1:
                    if (zarcb.RCBWCILI.ILILIAA.LIAZPLS[0] <= zabyte && zabyte <= zarcb.RCBWCILI.ILILIAA.LIAZPLS[0] + 9)
                    {
                        zaIsNagative = false;
                    }
                    else if (zarcb.RCBWCILI.ILILIAA.LIAZMNS[0] <= zabyte && zabyte <= zarcb.RCBWCILI.ILILIAA.LIAZMNS[0] + 9)
                    {
                        zaIsNagative = true;
                        zabyte = (byte)(zabyte - 64);
                    }
                    else
                    {
                        return -1;
                    }

                    break;
                // Mode 2 gives zero its own bytes, LIAZ88P0 and LIAZ88M0, and both become '0'
                // (48); the ranges below start at +1 so they cover only 1 to 9.
                case 2:
                    if (zarcb.RCBWCILI.ILILIAA.LIAZ88P0[0] == zabyte)
                    {
                        zaIsNagative = false;
                        zabyte = (byte)48;
                    }
                    else if (zarcb.RCBWCILI.ILILIAA.LIAZ88M0[0] == zabyte)
                    {
                        zaIsNagative = true;
                        zabyte = (byte)48;
                    }
                    else if (zarcb.RCBWCILI.ILILIAA.LIAZPLS[0] + 1 <= zabyte && zabyte <= zarcb.RCBWCILI.ILILIAA.LIAZPLS[0] + 9)
                    {
                        zaIsNagative = false;
                        zabyte = (byte)(zabyte - 16);
                    }
                    else if (zarcb.RCBWCILI.ILILIAA.LIAZMNS[0] + 1 <= zabyte && zabyte <= zarcb.RCBWCILI.ILILIAA.LIAZMNS[0] + 9)
                    {
                        zaIsNagative = true;
                        // In mode 2 negative digits 1 to 9 lose 25, not the 32 used in mode 0.
                        zabyte = (byte)(zabyte - 25);
                    }
                    else
                    {
                        return -1;
                    }

                    break;
                // Any other LIADECMAL value goes to JMP1ABND with code 99.
                default:
                    RT.ProgramControl.Abend.JMP1ABND(zarcb.RCBWPCBA, 99, null);
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Symbol文字を設定する
        /// </summary>
        /// <param name="zarcb">RCB</param>
        /// <param name="zabyte">Symbol文字</param>
        /// <param name="zaIsNagative">true[負] false[正]</param>
        public static void ysetSymbol(RT.ProgramControl.RCB zarcb, ref byte zabyte, bool zaIsNagative)
        {
            // Only ASCII digits '0' to '9' (48 to 57) are accepted; anything else goes to JMP1ABND
            // with code 99.
            if (zabyte < 48 || 57 < zabyte)
            {
                RT.ProgramControl.Abend.JMP1ABND(zarcb.RCBWPCBA, 99, null);
            }

            // Modes 0 and 1 encode the same way: digit d becomes the range start plus d.
            if (zarcb.RCBWCILI.ILILIAA.LIADECMAL == 0 || zarcb.RCBWCILI.ILILIAA.LIADECMAL == 1)
            {
                if (!zaIsNagative)
                {
                    // Example: positive '7' (55) becomes LIAZPLS[0] + 7, since 55 - 48 = 7 is
                    // added to that base.
                    zabyte += (byte)(zarcb.RCBWCILI.ILILIAA.LIAZPLS[0] - 48);
                }
                else if (zaIsNagative)
                {
                    zabyte += (byte)(zarcb.RCBWCILI.ILILIAA.LIAZMNS[0] - 48);
                }
                else
                {
                    RT.ProgramControl.Abend.JMP1ABND(zarcb.RCBWPCBA, 99, null);
                }
            }
            else if (zarcb.RCBWCILI.ILILIAA.LIADECMAL == 2)
            {
                // Mode 2 writes '0' as the dedicated zero byte LIAZ88P0 or LIAZ88M0, matching how
                // ychkSymbol reads zero in that mode.
                if (!zaIsNagative)
                {
                    if (zabyte == 48)
                    {
                        zabyte = zarcb.RCBWCILI.ILILIAA.LIAZ88P0[0];
                    }
                    else
                    {
                        zabyte += (byte)(zarcb.RCBWCILI.ILILIAA.LIAZPLS[0] - 48);
                    }
                }
                else if (zaIsNagative)
                {
                    if (zabyte == 48)
                    {
                        zabyte = zarcb.RCBWCILI.ILILIAA.LIAZ88M0[0];
                    }
                    else
                    {
                        zabyte += (byte)(zarcb.RCBWCILI.ILILIAA.LIAZMNS[0] - 48);
                    }
                }
                else
                {
                    RT.ProgramControl.Abend.JMP1ABND(zarcb.RCBWPCBA, 99, null);
                }
            }
            else
            {
                // A LIADECMAL value other than 0, 1 or 2 goes to JMP1ABND with code 99.
                RT.ProgramControl.Abend.JMP1ABND(zarcb.RCBWPCBA, 99, null);
            }

            return;
        }

        /// <summary>
        /// カーソルタイプを判断する
        /// </summary>
        /// <param name="zaSqlString">問合せ文字列</param>
        /// <returns>タイプ</returns>
        public static int ychkCursorType(string zaSqlString)
        {
            // デフォルト値
            const int CursorType = 1;   // Forwrd-Only
            const int CursorUpdat = 2;  // Dinamic
            const int CursorJustRead = 3;   // Static

            // Upper-casing and trimming happen before matching, so the regexes see the text in a
            // single case.
            string zaSqlStringTemp = zaSqlString.ToUpper().Trim(); //大文字に変換

            // The clause must follow whitespace, ')' or a quote, so text starting directly with
            // FOR at index 0 does not match.
            var oUpdate = new System.Text.RegularExpressions.Regex(@"[\s)'""]FOR\s+UPDATE\s*",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            var oReadOnly = new System.Text.RegularExpressions.Regex(@"[\s)'""]FOR\s+READ\s+ONLY\s*",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // FOR UPDATE is tested first, so a statement holding both clauses is typed 2. Example:
            // "SELECT A FROM T FOR UPDATE OF A" gives 2, "SELECT A FROM T" gives 1.
            if (oUpdate.IsMatch(zaSqlStringTemp))
            {
                return CursorUpdat;
            }
            if (oReadOnly.IsMatch(zaSqlStringTemp))
            {
                return CursorJustRead;
            }
            return CursorType;
        }

        /// <summary>
        /// MFの形式にあわせて、環境変数（DBID,RDB名、ES_DEFAULT,ES_CONNECTION_SCOPE,CONNECTION_POOLING）を取得
        /// </summary>
        /// <returns></returns>
        public static int ygetenvvalue(RT.ProgramControl.PCB zapcbadr, string zasection, string zakey, out string zavalue, string zafilename, uint zachkflg)
        {
            // Returns the value's length on success, -2 when the section is missing or empty, and
            // -4 when the key is missing.
            System.Configuration.KeyValueConfigurationCollection oInfomations = null;

            zavalue = null;

            // A null file name reads from the configuration service; otherwise the named file is
            // read through JMP1GPPS.
            if (zafilename == null)
            {
                // Ion拡張(app.configから取得)
                try
                {
                    // connection_scopeとCONNECTION_POOLINGは必ず取得できるものとする(app.configにセクションがあった場合)
                    switch (zasection)
                    {
                        // Three fixed section names have their own collections; any other name is
                        // looked up as an entry of the SQL server list.
                        case "SQL_DEFAULT_INF":
                            oInfomations = Configuration.ConfigurationService.GetSqlDefaultInf();
                            break;
                        case "CONNECTION_SCOPE":
                            oInfomations = Configuration.ConfigurationService.GetSqlConnectionScope();
                            break;
                        case "CONNECTION_POOLING":
                            oInfomations = Configuration.ConfigurationService.GetSqlConnectionPooling();
                            break;
                        default:
                            // An unknown server name falls into the catch below when the lookup
                            // result is null or throws, and the method returns -2.
                            oInfomations = Configuration.ConfigurationService.GetSqlServerList()[zasection].Informations;
                            break;
                    }

                    // An empty section is treated the same as a missing one.
                    if (oInfomations.Count == 0)
                    {
                        return -2;
                    }
                }
                catch
                {
                    return -2;
                }

                if (oInfomations[zakey] == null)
                {
                    return -4;
                }

                zavalue = oInfomations[zakey].Value;
                // The length is the result, so a key present with an empty value returns 0 rather
                // than an error code.
                return zavalue.Length;
            }
            else
            {
                // With a file name given, a null section returns -2 before the file is touched;
                // the check flag is only passed on.
                if (zasection == null)
                {
                    return -2;
                }
                else
                {
                    // 指定ファイルから直接取出し
                    return RT.ProgramControl.COBOLEnvironment.JMP1GPPS(zapcbadr, zasection, zakey, out zavalue, zafilename, zachkflg);
                }
            }
        }

        /// <summary>
        /// MF形式に従って、rdbid環境変数を取得
        /// </summary>
        /// <returns></returns>
        public static int ygetoptions(RT.ProgramControl.PCB zapcbadr, string zasection, string zakey, out string zavalue)
        {
            // Follows the same return codes as ygetenvvalue, but always reads the SQL option
            // sections from configuration.
            System.Configuration.KeyValueConfigurationCollection oInfomations = null;

            zavalue = null;

            try
            {
                // A missing option section ends up in the catch and returns -2.
                oInfomations = Configuration.ConfigurationService.GetSqlOptionInf()[zasection].Informations;
            }
            catch
            {
                return -2;
            }

            if (oInfomations[zakey] == null)
            {
                return -4;
            }

            zavalue = oInfomations[zakey].Value;
            // Success returns the value's length, so an empty value gives 0.
            return zavalue.Length;
        }

        /// <summary>
        /// ADONETとODBCを区別して接続種別を返す
        /// </summary>
        /// <returns>正常：0　異常：-1</returns>
        public static int ygetattribute(RT.ProgramControl.PCB zapcbadr, string zasection, out string zavalue)
        {
            // Any failure, including an exception from the configuration service, returns -1 with
            // a null value.
            int reuslt = 0;
            Configuration.SqlServerElement sqlInfo = null;

            zavalue = null;

            try
            {
                sqlInfo = Configuration.ConfigurationService.GetSqlServerList()[zasection];

                if (sqlInfo == null)
                {
                    reuslt = -1;
                    return reuslt;
                }

                // ADONET wins when set; every other entry, with or without the ODBC flag, is
                // reported as "ODBC".
                if (sqlInfo.IsADONET)
                {
                    zavalue = "ADONET";
                }
                else if (sqlInfo.IsODBC)
                {
                    zavalue = "ODBC";
                }
                else
                {
                    zavalue = "ODBC";
                }
            }
            catch
            {
                zavalue = null;
                reuslt = -1;
            }

            return reuslt;
        }

        /// <summary>
        /// PASSWORD復号メソッド
        /// </summary>
        public static int ydec_cin(byte[] zaina, byte[] zaouta)
        {
            uint rgg, tt, tt2;
            int sec, n, outcnt;

            // The input is read as pairs of letters, each pair one value through ygt2. The first
            // two values seed the generator, then one value per output byte, then three values
            // hold a 24-bit checksum.
            n = zaina.Length;
            // Ten letters is the smallest input: the seed, no payload and the checksum.
            if (n < 10)
            {
                return -1;
            }
            tt2 = tt = ygt2(zaina, 0) + ygt2(zaina, 1) * 256;
            // n is the value index where the payload ends. Example: 12 letters give n = 3, so
            // value 2 (letters 4 and 5) yields one byte and values 3 to 5 hold the checksum.
            n = (n - 6) / 2;
            for (sec = 2, outcnt = 0; sec < n; sec++, outcnt++)
            {
                // The generator advances before each byte and is kept to 31 bits; its low 8 bits
                // are XORed with the input value.
                tt = (tt + 1) * 0xA66E1;
                tt = tt & 0x7FFFFFFF;
                rgg = tt & 0xFF;
                zaouta[outcnt] = (byte)(ygt2(zaina, sec) ^ rgg);
                // The checksum runs over the decoded bytes, starting from the seed value.
                tt2 = (tt2 * 0xB) + zaouta[outcnt];
                if (tt2 >= 0x1000000)
                {
                    // Addition binds tighter than &, so the high byte is added back and the sum is
                    // then cut to 24 bits.
                    tt2 = tt2 + (tt2 >> 24) & 0xFFFFFF;
                }
            }
            // A zero byte follows the payload, so zaouta needs room for the returned count plus
            // one.
            zaouta[outcnt] = (byte)'\0';
            // The three trailing values are read low byte first; a mismatch returns -1 after
            // zaouta has already been written.
            if (ygt2(zaina, sec) + ygt2(zaina, sec + 1) * 256 + ygt2(zaina, sec + 2) * 65536 != tt2)
            {
                return -1;
            }
            return outcnt;
        }
        /// <summary>
        /// Turns two letters at value index zapos into one number, each letter minus 'A' (65)
        /// giving a nibble. Example: "BC" gives 1 * 16 + 2 = 18.
        /// </summary>
        private static uint ygt2(byte[] zabufa, int zapos)
        {
            return ((uint)((zabufa[zapos * 2]) - 65)) * 16 + (uint)((zabufa[zapos * 2 + 1]) - 65);
        }

        /// <summary>
        /// 接続エラー発生時の処理。
        /// </summary>
        /// <param name="zarcb">RCBアドレス</param>
        /// <param name="zaSqlBlock">SQLBLOCKのポインタを指定</param>
        /// <param name="zaexpcode">SQLCODE</param>
        /// <returns>必ず0を返す</returns>
        public static int ycnnerr(RT.ProgramControl.RCB zarcb, ref SqlBlock zaSqlBlock, int zaexpcode)
        {
            const int SqlEOF = -999999999;
            const int SqlCnnectErrCd = -999999800;

            // The thread info holds the last SQLSTATE, message and SQLCODE bytes, which the second
            // pass below updates.
            SqlThreadInfo oThreadInfo = (SqlThreadInfo)zarcb.RCBWODBC;

            // Without common items there is nowhere to write, so the thread info is left untouched
            // as well.
            if (zaSqlBlock.zsSystem == null)
            {
                return 0;
            }

            // 共通項目見出しを走査
            for (int i = 0; i < zaSqlBlock.zsSystem.Length; i++)
            {
                switch (zaSqlBlock.zsSystem[i].SqlCommonInfoKind)
                {
                    case SqlCommonInfo.ZCSQLSTT:    // SQLSTATE[4:K](ｼｽﾃﾑ用)
                        ByteBlock.Set(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset,
                            (byte)'0', zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length); // SQLSTATEが共通項目見出しに未設定の場合
                        break;
                    case SqlCommonInfo.ZCSQLMSG:     // SQLERRM[O:P](ｼｽﾃﾑ用)
                        ByteBlock.Set(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset,
                            (byte)' ', zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length); // SQLERRMが共通項目見出しに未設定の場合
                        break;
                    case SqlCommonInfo.ZCSQLCOD:     // SQLCODE(ｼｽﾃﾑ用)
                        ByteBlock.Set(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset,
                            (byte)'\0', zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length); // SQLCODEが共通項目見出しに未設定の場合
                        break;
                }
            }

            string oSqlState = null;
            string oSqlmsg = null;
            int xSqlcode = zaexpcode;


            // Only the two known codes set a state and a message. For any other code both stay
            // null, SQLSTATE keeps the zeros written above and SQLCODE takes the code itself.
            if (zaexpcode == SqlEOF)
            {
                oSqlState = "99999";
                xSqlcode = SqlEOF;
                oSqlmsg = RT.ProgramControl.COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, RT.ProgramControl.COBOLMessage.LCSGMode.LSSTRGET,
                    RT.ProgramControl.COBOLMessage.LCSGCallModule.ODBC, 3);
            }
            else if (zaexpcode == SqlCnnectErrCd)
            {
                oSqlState = "9999B";
                xSqlcode = SqlCnnectErrCd;
                oSqlmsg = RT.ProgramControl.COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, RT.ProgramControl.COBOLMessage.LCSGMode.LSSTRGET,
                    RT.ProgramControl.COBOLMessage.LCSGCallModule.ODBC, 5);
            }

            // 共通項目見出しを走査
            for (int i = 0; i < zaSqlBlock.zsSystem.Length; i++)
            {
                switch (zaSqlBlock.zsSystem[i].SqlCommonInfoKind)
                {
                    case SqlCommonInfo.ZCSQLSTT:    // SQLSTATE[4:K](ｼｽﾃﾑ用)
                        if (oSqlState != null)
                        {
                            // The thread info keeps its earlier state and message when the code is
                            // not one of the two known ones.
                            oThreadInfo.tsSqlState = System.Text.Encoding.ASCII.GetBytes(oSqlState);
                        }
                        else
                        {
                            continue;
                        }
                        ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset,
                            oThreadInfo.tsSqlState, 0, 5);
                        break;
                    case SqlCommonInfo.ZCSQLMSG:     // SQLERRM[O:P](ｼｽﾃﾑ用)
                        if (oSqlmsg != null)
                        {
                            oThreadInfo.tsSqlMsg = zarcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(oSqlmsg);
                        }
                        else
                        {
                            continue;
                        }

                        // The message is cut to the field length; when shorter, the rest of the
                        // field keeps the spaces from the first pass.
                        if (zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length > oThreadInfo.tsSqlMsg.Length)
                        {
                            ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset,
                                oThreadInfo.tsSqlMsg, 0, oThreadInfo.tsSqlMsg.Length);
                        }
                        else
                        {
                            ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset,
                                oThreadInfo.tsSqlMsg, 0, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length);
                        }
                        break;
                    case SqlCommonInfo.ZCSQLCOD:     // SQLCODE(ｼｽﾃﾑ用)
                        // SQLCODE is always written, with the given code when it is not one of the
                        // two known ones.
                        oThreadInfo.tsSqlCode = BitConverter.GetBytes(xSqlcode);
                        // Binary-type fields take BitConverter's byte order; other types take the
                        // four bytes reversed. Example: code 1 as 01 00 00 00 is written as 00 00
                        // 00 01.
                        if ((zaSqlBlock.zsSystem[i].SqlTipb & SqlBlockConstant.SqlTipb_VarType) == SqlBlockConstant.SqlTipb_VarTypeB)
                        {
                            ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset,
                                oThreadInfo.tsSqlCode, 0, 4);
                        }
                        else
                        {
                            byte[] cSqlCode = new byte[4];
                            for (int cnt = 0; cnt < 4; cnt++)
                            {
                                cSqlCode[cnt] = oThreadInfo.tsSqlCode[3 - cnt];
                            }
                            ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset,
                                cSqlCode, 0, 4);
                        }
                        break;
                }
            }
            return 0;
        }

        /// <summary>
        /// SQLブロックから繰返し回数を取得する
        /// </summary>
        /// <param name="zaSqlBlock">SQLBLOCKのポインタ</param>
        /// <param name="zaloopct">結果出力</param>
        /// <returns>負：エラー番号 0：正常</returns>
        public static int ygetfor(ref SqlBlock zaSqlBlock, out int zaloopct)
        {
            int i = 0;
            byte[] cLoopCount = new byte[4];

            // With no statement block the count is 1 and the result is 0.
            zaloopct = 1;

            if (zaSqlBlock.zsStatemnetString == null)
            {
                zaloopct = 1;
            }
            else
            {
                // With the FOR flag set the count comes from a host variable; otherwise the
                // statement's own SqlForLoopCount is used.
                if (zaSqlBlock.zsStatemnetString.SqlForFlag == SqlBlockConstant.SqlForFlag)
                {
                    // ホスト変数ブロックから回数を取出す
                    if ((zaSqlBlock.zsStatemnetString.SqlForHostVarTipb & SqlBlockConstant.SqlTipb_VarType) ==
                        SqlBlockConstant.SqlTipb_VarTypeB)
                    {
                        zaloopct = BitConverter.ToInt32(zaSqlBlock.zsStatemnetString.SqlForHostVarCOBOL.Block,
                        zaSqlBlock.zsStatemnetString.SqlForHostVarCOBOL.Offset);
                    }
                    else
                    {
                        // Non-binary host variables hold the integer with bytes reversed against
                        // BitConverter order, so they are flipped before conversion.
                        for (i = 0; i < 4; i++)
                        {
                            cLoopCount[i] = zaSqlBlock.zsStatemnetString.SqlForHostVarCOBOL.Block[
                                zaSqlBlock.zsStatemnetString.SqlForHostVarCOBOL.Offset + 3 - i];
                        }
                        zaloopct = BitConverter.ToInt32(cLoopCount, 0);
                    }

                    // 繰返し回数が最大値より大きい場合はエラー
                    if (zaloopct > (int)zaSqlBlock.zsStatemnetString.SqlForLoopCount)
                    {
                        return SqlConstant.SqlForExecLoopErr;
                    }
                }
                else
                {
                    zaloopct = (int)zaSqlBlock.zsStatemnetString.SqlForLoopCount;
                }

                if (zaloopct <= 0)
                {
                    return SqlConstant.SqlForLoopCount01Err;
                }
            }

            return 0;
        }

        /// <summary>
        /// 発生した行数を設定する。
        /// </summary>
        /// <param name="zachgline">発生した行数</param>
        /// <param name="zaSqlBlock">SQLBLOCKのポインタを指定</param>
        /// <param name="zaErrdNum">ERRDの指定番号</param>
        public static void ysetSqlerrd(int zachgline, ref SqlBlock zaSqlBlock, int zaErrdNum)
        {
            int index = 0;
            int i = 0;
            int j = 0;
            byte[] aa4b;
            byte[] cchgline = new byte[4];

            // 発生行数の設定
            if (zaSqlBlock.zsSystem != null)
            {
                // 配列を1件ずつ検索して共通項目見出し(SQLCA)を探す
                for (i = 0; i < zaSqlBlock.zsSystem.Length; i++)
                {
                    // Only the first SQLCA entry is written; both branches leave the method after
                    // it.
                    if (zaSqlBlock.zsSystem[i].SqlCommonInfoKind == SqlBlockConstant.SqlCommonInfo_SQLCAkind)
                    {
                        // The binary layout keeps ERRD1 at offset 0 and ERRD3 at offset 8; any
                        // other ERRD number writes nothing.
                        if ((zaSqlBlock.zsSystem[i].SqlTipb & 0xff) == SqlBlockConstant.SqlTipb_VarTypeB)
                        {
                            if (zaErrdNum == SqlBlockConstant.SqlErrd1)
                            {
                                index = 0;
                            }
                            else if (zaErrdNum == SqlBlockConstant.SqlErrd3)
                            {
                                index = 8;
                            }
                            else
                            {
                                return;
                            }

                            aa4b = BitConverter.GetBytes(zachgline);
                            // SqlSqlca_Length1 bytes are copied in BitConverter order from the
                            // start of the field slot.
                            ByteBlock.Copy(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset + index, aa4b, 0, SqlBlockConstant.SqlSqlca_Length1);
                            break;

                        }
                        else
                        {
                            // The non-binary layout names the last byte of each slot (3 or 11) and
                            // writes downward from there.
                            if (zaErrdNum == SqlBlockConstant.SqlErrd1)
                            {
                                index = 3;
                            }
                            else if (zaErrdNum == SqlBlockConstant.SqlErrd3)
                            {
                                index = 11;
                            }
                            else
                            {
                                return;
                            }

                            cchgline = BitConverter.GetBytes(zachgline);
                            for (j = 0; j < SqlBlockConstant.SqlSqlca_Length1; j++)
                            {
                                // Byte j of the BitConverter result lands at index - j, so the
                                // slot holds the bytes in reverse order.
                                zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block[zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset + index - j] = cchgline[j];
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ポジションド更新カーソル文の中のカーソル名を取得する
        /// </summary>
        /// <param name="zarcb">RCBのポインタ</param>
        /// <param name="zaSqlBlock">SQLBLOCKのポインタ</param>
        /// <param name="zaSqlUnitCursor">SQLUNITのポインタ</param>
        /// <param name="zaSqlCnn">SQLCNNのポインタ</param>
        /// <returns>正常：0　異常：-1</returns>
        public static int ygetcusinfo(RT.ProgramControl.RCB zarcb, ref SqlBlock zaSqlBlock, ref SqlUnit zaSqlUnitCursor, ref SqlCnn zaSqlCnn)
        {
            SqlThreadInfo oTrdInfo = (SqlThreadInfo)zarcb.RCBWODBC;

            int i = 0;
            int k = 0;

            string sCusStr = null;
            string sPgmName = null;

            int idxPosition = 0;    // CURRENT OFの位置

            int idxWherePosition = 0;   // WHEREの位置

            int idxOfPosition = 0;  // OFの位置

            char[] arySqlString = null;

            byte[] cBuffer = new byte[36];

            bool PgmDefFlg = false;

            SqlUnit oSqlUnitWork = null;

            // Positions are found in an upper-cased copy but the cursor name is cut from the
            // original text, so its case is kept.
            string sqlText = oTrdInfo.tsSqlString.ToUpper();

            idxWherePosition = sqlText.IndexOf(" WHERE ");

            idxPosition = sqlText.IndexOf(" CURRENT ");

            idxOfPosition = sqlText.IndexOf(" OF ");

            // Only the first occurrence of each keyword counts; WHERE, CURRENT and OF must all be
            // present and in that order, or the result is -1.
            if (idxWherePosition == -1 || idxPosition == -1 || idxOfPosition == -1
                || ((idxWherePosition > idxPosition) || (idxPosition > idxOfPosition)))
            {
                return -1;
            }

            // **** カーソル名を取得
            arySqlString = oTrdInfo.tsSqlString.ToCharArray(idxOfPosition + 4, oTrdInfo.tsSqlString.Length - (idxOfPosition + 4));
            if (arySqlString == null)
            {
                return -1;
            }

            // Leading spaces are skipped; a tail made only of spaces returns -1.
            for (i = 0; i < arySqlString.Length; i++)
            {
                if (arySqlString[i] != ' ')
                {
                    break;
                }
            }

            if (i >= arySqlString.Length)
            {
                return -1;
            }

            // The name ends at the next space or after 36 characters; a character above U+00FF
            // makes Convert.ToByte throw.
            for (k = 0; (i < arySqlString.Length) && (k < cBuffer.Length); k++, i++)
            {
                if (arySqlString[i] == ' ')
                {
                    break;
                }
                cBuffer[k] = Convert.ToByte(arySqlString[i]);
            }

            sCusStr = System.Text.Encoding.UTF8.GetString(cBuffer, 0, k);
            // ***** CURRENT OFの系のカーソル名を取得

            // プログラム名情報を取得
            if (zaSqlBlock.zsSystem != null)
            {
                // The program name comes from the program or class item; the class item also sets
                // PgmDefFlg, and a later item overwrites an earlier one.
                for (i = 0; i < zaSqlBlock.zsSystem.Length; i++)
                {
                    switch (zaSqlBlock.zsSystem[i].SqlCommonInfoKind)
                    {
                        case SqlCommonInfo.ZCPROGRM:
                            sPgmName = System.Text.Encoding.UTF8.GetString(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset,
                                zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length);

                            break;

                        case SqlCommonInfo.ZCCLASS:
                            sPgmName = System.Text.Encoding.UTF8.GetString(zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Block, zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Offset,
                                zaSqlBlock.zsSystem[i].SqlHostVarCOBOL.Length);
                            PgmDefFlg = true;

                            break;
                    }
                }
            }

            // CURONSAEARCH:順次検索
            System.Collections.IDictionaryEnumerator enmgeni = zaSqlCnn.atsSqlUnits.GetEnumerator();
            // Every unit is checked and a later match replaces an earlier one, so the last match
            // in enumeration order is returned.
            while (enmgeni.MoveNext())
            {
                oSqlUnitWork = (SqlUnit)enmgeni.Value;

                // A unit must match name, program kind and program name exactly and must not be in
                // the dropped state.
                if (((oSqlUnitWork.atsCursorName == sCusStr))
                    && (oSqlUnitWork.atsProgramDefine == PgmDefFlg)
                    && (oSqlUnitWork.atsProgramName == sPgmName)
                    && (oSqlUnitWork.atsCursorPrepareState != SqlBlockConstant.Sql_Dropok))
                {
                    zaSqlUnitCursor = oSqlUnitWork;
                }
            }
            // The output is only assigned on a match, so -1 comes only when it was null on entry
            // and nothing matched.
            if (zaSqlUnitCursor == null)
            {
                return -1;
            }

            return 0;
        }
    }
}
