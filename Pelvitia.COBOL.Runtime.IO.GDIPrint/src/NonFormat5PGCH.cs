#pragma warning disable CS1591 // Fehlende XML-Kommentare
namespace Pelvitia.COBOL.Runtime.IO.GDIPrint
{
    using Pelvitia.COBOL;
    using Pelvitia.COBOL.Runtime;
    using Pelvitia.COBOL.Runtime.IO;
    using Pelvitia.COBOL.Runtime.IO.FileControl;
    using Pelvitia.COBOL.Runtime.IO.RecordFile;
    using Pelvitia.COBOL.Runtime.ProgramControl;
    using System;
    using System.Text;
    using System.Runtime.InteropServices;

    /// <summary>
    /// 印刷ﾃﾞｰﾀｩ(lineｼｰｹﾝｼｬﾙﾌｧｲﾙ)出力処理
    /// </summary>
    public sealed class NonFormat5PGCH
    {
        /// <summary>
        /// StartPage is called both when a new page begins and inside yadvpage. A negative return
        /// is treated as failure, and the caller then records GetLastWin32Error.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern int StartPage(IntPtr hDC);
        [DllImport("gdi32.dll", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern int SetBkMode(IntPtr hdc, int iBkMode);
        [DllImport("gdi32.dll", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern uint SetTextAlign(IntPtr hdc, uint fMode);
        [DllImport("gdi32.dll", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
        [DllImport("gdi32.dll", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern Int32 DeleteObject(IntPtr hObject);
        [DllImport("gdi32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet .Unicode)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern unsafe int ExtTextOutW(IntPtr hdc, int X, int Y, uint fuOptions, IntPtr lprc, string lpString, uint cbCount, Int32 *lpDx);
        [DllImport("gdi32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern unsafe int ExtTextOutA(IntPtr hdc, int X, int Y, uint fuOptions, IntPtr lprc, byte *lpString, uint cbCount, Int32 *lpDx);
        [DllImport("gdi32.dll", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern IntPtr CreateFont(int nHeight, int nWidth, int nEscapement, int nOrientation, int fnWeight, int fdwItalic, int fdwUnderline, int fdwStrikeOut, int fdwCharSet, int fdwOutputPrecision, int fdwClipPrecision, int fdwQuality, int fdwPitchAndFamily, string lpszFace);
        [DllImport("gdi32.dll", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern IntPtr CreateFontIndirect([In, MarshalAs(UnmanagedType.LPStruct)] LOGFONT lplf);
        [DllImport("gdi32.dll", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern Int32 EndPage(IntPtr hdc);
        [DllImport("gdi32.dll", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern Int32 EnumFonts(IntPtr hdc, string lpFaceName, CallBack lpFontFunc, ref ZSLPARAM lParam);
        [DllImport("kernel32.dll", SetLastError = true)]
        [System.Security.SuppressUnmanagedCodeSecurity()]
        private static extern int MulDiv(int nNumber, int nNumerator, int nDenominator);

        /// <summary>
        /// 文字属性なしの印刷制御ﾃｰﾌﾞﾙ
        /// </summary>
        private static readonly byte[] zspmdflj = {
                        0x01, 0x00, 0x00, 0x00, 0x00,
                        0x78, 0x02, 0x58, 0x01, 0x00,
                        0x00, 0x00, 0x00, 0x00
        };
        /// <summary>
        /// Font kinds: ZCVCTLFT means a font can be built from stored logical fonts, and ZCDEVCFT
        /// means only pre-created handles are used.
        /// </summary>
        private const int LCTRUE = 0;
        private const int LCFALSE = -1;
        private const int ZCVCTLFT = 1;
        private const int ZCDEVCFT = -1;
        private const byte ZCYMINCH = 0x00; // "ﾌﾟﾘﾝﾀ明朝"
        private const byte ZCTMINCH = 0x01; // "@ﾌﾟﾘﾝﾀ明朝"
        private const byte ZCYGOTIC = 0x02; // "ゴシック"
        private const byte ZCTGOTIC = 0x03; // "@ゴシック"
        private const byte ZCSTKMSK = 0x80;
        private const byte ZCITMKND = 0x80;
        private const byte ZCOVRFLW = 0x80;
        private const byte ZCFNTMSK = 0x80;
        private const byte ZCANKDEF = 0x01;
        private const byte ZCHANKAK = 0x00;
        private const byte ZCHANCHO = 0x01;
        private const byte ZCHANHEI = 0x02;
        private const byte ZCHANBAI = 0x03;
        private const byte ZCZENKAK = 0x04;
        private const byte ZCZENCHO = 0x05;
        private const byte ZCZENHEI = 0x06;
        private const byte ZCZENBAI = 0x07;
        private const byte ZCTHANKA = 0x08;
        private const byte ZCTHANCH = 0x09;
        private const byte ZCTHANHE = 0x0A;
        private const byte ZCTHANBA = 0x0B;
        private const byte ZCTZENKA = 0x0C;
        private const byte ZCTZENCH = 0x0D;
        private const byte ZCTZENHE = 0x0E;
        private const byte ZCTZENBA = 0x0F;
        private const byte ZCGHANKA = 0x10;
        private const byte ZCGHANCH = 0x11;
        private const byte ZCGHANHE = 0x12;
        private const byte ZCGHANBA = 0x13;
        private const byte ZCGZENKA = 0x14;
        private const byte ZCGZENCH = 0x15;
        private const byte ZCGZENHE = 0x16;
        private const byte ZCGZENBA = 0x17;
        private const byte ZCGTHANK = 0x18;
        private const byte ZCGTHANC = 0x19;
        private const byte ZCGTHANH = 0x1A;
        private const byte ZCGTHANB = 0x1B;
        private const byte ZCGTZENK = 0x1C;
        private const byte ZCGTZENC = 0x1D;
        private const byte ZCGTZENH = 0x1E;
        private const byte ZCGTZENB = 0x1F;
        private const byte ZCF1CTPP = 0xE0; //  0xC0 | ZCPMFTOP
        private const byte ZCF2CTPP = 0xE0; //  0x80 | ZCSD5PRS | ZCVVFONT
        private const Int32 TA_TOP = 0x0;
        private const Int32 TA_BOTTOM = 0x8;
        private const Int32 TRANSPARENT = 1;
        private const Int32 FW_NORMAL = 400;
        private const Int32 FW_BOLD = 700;
        private const Int32 RASTER_FONTTYPE = 1;
        private const Int32 DEVICE_FONTTYPE = 2;
        private const Int32 TRUETYPE_FONTTYPE = 4;
        private const byte ZCTRUE = 0x01;
        private const string zsmincho = "ﾌﾟﾘﾝﾀ明朝";
        private const string zstminch = "@ﾌﾟﾘﾝﾀ明朝";
        private const string zsgothic = "ゴシック";
        private const string zstgothi = "@ゴシック";
        private const string zsminc31 = "明朝";
        private const string zstmin31 = "@明朝";
        private const string zsmsminc = "ＭＳ 明朝";
        private const string zstmsmin = "@ＭＳ 明朝";
        private const string zsmsgoth = "ＭＳ ゴシック";
        private const string zstmsgot = "@ＭＳ ゴシック";
        private const string zscourie = "Courier New";
        /// <summary>
        /// Work area for one record: output length, control table, a one-time skip position and
        /// unit, and x offsets of skip positions used for pitch bookkeeping.
        /// </summary>
        internal struct ZVNCHRWK
        {
            internal Int32 zvoutlen;				//* 出力ﾃﾞｰﾀ長
            internal ECPMDTBL zvpmdtbl;				//* 印刷制御ﾃｰﾌﾞﾙ
            internal Int32 zvpposit;				//* ﾌﾟﾘﾝﾀｼﾎﾟｼﾞｼｮﾝ数
            internal Int32 zvpsunit;				//* ﾌﾟﾘﾝﾀｼﾎﾟｼﾞｼｮﾝ単位数
            internal uint zvbepppp;// BeforePlint;
            internal uint zvpplint;				//* ﾌﾟﾘﾝﾀｼﾎﾟｼﾞｼｮﾝ計算値
            internal byte zvrecif;				//* 印刷情報ﾌﾗｸﾞ
            internal byte zvfnmflg;				//* ﾌｫﾝﾄ名ｻｲｽﾞ指定
        }
        /// <summary>
        /// Private, so the class is only used through its static members.
        /// </summary>
        private NonFormat5PGCH()//コンストラクタの作成不可
        {
        }

        /// <summary>
        /// 印刷ﾃﾞｰﾀｩ出力処理
        /// </summary>
        /// <param name="zaili">ランタイム内部情報</param>
        /// <param name="zafm1cma">共通制御ブロック</param>
        internal static Int32 ywrotlin(ILI zaili, FMB1cm zafm1cma)
        {
            Int32 ywrotlin_rc = 0, nrc, ri;
            ZVNCHRWK zvnchrwk;
            Int32 reclen, itemlen, tpos = 0, wpos, relpos, itmkn;
            wpos = 0;
            relpos = 0;

            //* 外側レコード長 - 編集カーソル位置(通常では外側レコード長)を計算する
            reclen = zafm1cma.fm1crecl;
            if (((LineSequentialFile)zafm1cma).fs1froml != 0 &&
                 ((LineSequentialFile)zafm1cma).fs1froml < reclen)
            {
                wpos = zafm1cma.fm1crecl - ((LineSequentialFile)zafm1cma).fs1froml;
            }
            else
            {
                wpos = 0;
            }

            zvnchrwk = new ZVNCHRWK();
            zvnchrwk.zvrecif = ((LineSequentialFile)zafm1cma).fs1recif; //* 外部出力レコードの情報
            zvnchrwk.zvfnmflg = 0;

            //*-----------------------------------------------------------------
            //*    可変長印刷処理
            //*-----------------------------------------------------------------
            Int32 wnamlen = zafm1cma.fm1crecl;
            // Item-by-item printing runs only when the record has print-item entries and the
            // control bits of fs1recif are set. Otherwise the whole record goes out as plain text.
            if ((((LineSequentialFile)zafm1cma).fs1recif & ZCF1CTPP) != 0 && ((LineSequentialFile)zafm1cma).fs1itmlref != null)
            {                                               //* ※可変長印刷
                // Items are taken from fs1itmlofs onward. The loop stops at the item count or when
                // the output position reaches the record length.
                for (ri = 0; ri < ((LineSequentialFile)zafm1cma).fs1itmnm &&
                                tpos < wnamlen; ri++)       //* 可変長項目情報の終わりまで
                {                                           //*    または、文字数分が終わるまで
                    relpos = ri + ((LineSequentialFile)zafm1cma).fs1itmlofs;

                    //* 可変長項目先頭まで出力
                    Int32 WPASTPOS = ((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtRecordOffset - ((LineSequentialFile)zafm1cma).fs1fromofs;

                    // Any gap before the item is output as plain text first, so item output always
                    // starts at its own offset.
                    if (WPASTPOS > tpos)
                    {                                                 //* まだ終わってないなら
                        itemlen = WPASTPOS;
                        // The work buffer is cleared before each copy, so bytes from a longer
                        // earlier piece do not follow a shorter one.
                        ByteBlock.Set(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, (byte)0, ((FWApsw)zafm1cma.fm1fwa).fwsrecad.Length);
                        ByteBlock.Copy(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, zafm1cma.fm1record.Block, zafm1cma.fm1record.Offset + tpos, itemlen - tpos);
                        zvnchrwk.zvoutlen = itemlen - tpos;
                        ywrotlin_rc = ydflttxt(zaili, zafm1cma, ref zvnchrwk);//* 通常項目として属性なしで出力
                        if (ywrotlin_rc != 0)                     //* 異常時処理へ
                        {
                            return ywrotlin_rc;
                        }
                        tpos += itemlen - tpos;
                    }

                    if (tpos >= wnamlen)                          //* 終わり判定
                    {
                        break;
                    }
                    //* 印刷位置情報の出力
                    if (((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtSkipPosition != 0)
                    {
                        zvnchrwk.zvpposit = ((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtSkipPosition;
                        zvnchrwk.zvpsunit = ((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtSkipPositionAmount;
                    }
                    //* 項目印刷
                    itemlen = WPASTPOS + ((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtItemLength;
                    // An item that runs past the record end is cut at the record end.
                    if (itemlen > wnamlen)                        //* 始まり値 + 長さ > 文字列全長
                    {
                        itemlen = wnamlen;
                        itmkn = itemlen - tpos;
                    }
                    else
                    {
                        itmkn = ((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtItemLength;
                    }

                    //* 書式情報
                    if (((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtAtrTable != null)
                    {
                        // Without a CDO, the first attribute set applies. With one, its first byte
                        // picks a set from 1 up. Values of 0 or above the set count are error 16.
                        if (((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtCDO.Block == null)
                        {
                            zvnchrwk.zvpmdtbl = new ECPMDTBL(((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtAtrTable, ((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtAtrTableList[0]);
                        }
                        else
                        {
                            nrc = ((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtCDO.Block[((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtCDO.Offset];
                            if (nrc > ((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtAtrTableList.Length || nrc < 1)
                            {
                                return 16;      //* 属性CDOの値が属性の数を超えている場合はエラー
                            }

                            zvnchrwk.zvpmdtbl = new ECPMDTBL(((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtAtrTable, ((LineSequentialFile)zafm1cma).fs1itmlref[relpos].PrtAtrTableList[nrc - 1]);
                        }
                    }
                    ByteBlock.Set(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, (byte)0, ((FWApsw)zafm1cma.fm1fwa).fwsrecad.Length);
                    ByteBlock.Copy(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, zafm1cma.fm1record.Block, zafm1cma.fm1record.Offset + tpos, itmkn);
                    zvnchrwk.zvoutlen = itmkn;
                    // A non-zero result from item output stops the record.
                    ywrotlin_rc = ycrttext(zaili, zafm1cma, ref zvnchrwk);//* 特殊項目として出力
                    if (ywrotlin_rc != 0)                          //* 異常時処理へ
                    {
                        return ywrotlin_rc;
                    }
                    tpos += itmkn;
                }
                //*-------------------
                //* 編集情報の出力
                //*-------------------
                if (wnamlen > tpos)
                {
                    //*-----------------------------------------------------------------
                    //*    欠落なしの場合は、すべて通常項目扱いとしてよい
                    //*-----------------------------------------------------------------
                    if ((wpos == 0) ||
                        (wpos != 0 && (((LineSequentialFile)zafm1cma).fs1recif & 0x08) == 0))
                    {
                        //* 残りの出力
                        ByteBlock.Set(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, (byte)0, ((FWApsw)zafm1cma.fm1fwa).fwsrecad.Length);
                        ByteBlock.Copy(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, zafm1cma.fm1record.Block, zafm1cma.fm1record.Offset + tpos, wnamlen - tpos);
                        zvnchrwk.zvoutlen = wnamlen - tpos;
                        nrc = ydflttxt(zaili, zafm1cma, ref zvnchrwk);
                        return nrc;
                    }
                    else
                    {
                        //*-----------------------------------------------------------------
                        //*    項目終了位置に出力欠落文字が未出力の場合の処理
                        //*-----------------------------------------------------------------
                        //* 項目終了位置まで出力
                        if (wnamlen - tpos > wpos)
                        {
                            // Output plain text up to where the missing tail begins. The tail
                            // itself is output below with an attribute-free control table.
                            relpos = wnamlen - wpos;

                            ByteBlock.Set(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, (byte)0, ((FWApsw)zafm1cma.fm1fwa).fwsrecad.Length);
                            ByteBlock.Copy(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, zafm1cma.fm1record.Block, zafm1cma.fm1record.Offset + tpos, (relpos - tpos));
                            zvnchrwk.zvoutlen = relpos - tpos;
                            ywrotlin_rc = ydflttxt(zaili, zafm1cma, ref zvnchrwk);//* 通常項目として属性なしで出力
                            if (ywrotlin_rc != 0)                     //* 異常時処理へ
                            {
                                return ywrotlin_rc;
                            }
                            tpos += relpos - tpos;
                        }

                        //* 残りに対して欠落文字の属性をあてて出力
                        relpos = wnamlen;
                        // The fixed control table is used only for the missing tail.
                        zvnchrwk.zvpmdtbl = new ECPMDTBL(zspmdflj, 0);        //* 文字属性なし
                        ByteBlock.Set(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, (byte)0, ((FWApsw)zafm1cma.fm1fwa).fwsrecad.Length);
                        ByteBlock.Copy(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, zafm1cma.fm1record.Block, zafm1cma.fm1record.Offset + tpos, (relpos - tpos));
                        zvnchrwk.zvoutlen = relpos - tpos;
                        nrc = ycrttext(zaili, zafm1cma, ref zvnchrwk);
                        return nrc;
                    }
                }
            }
            else //* ※通常印刷
            {
                ByteBlock.Set(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, (byte)0, ((FWApsw)zafm1cma.fm1fwa).fwsrecad.Length);
                // The whole record is output at once as plain text.
                ByteBlock.Copy(((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, zafm1cma.fm1record.Block, zafm1cma.fm1record.Offset, reclen);
                zvnchrwk.zvoutlen = reclen;

                //* 属性なしで出力
                ywrotlin_rc = ydflttxt(zaili, zafm1cma, ref zvnchrwk);
                return ywrotlin_rc;
            }
            return ywrotlin_rc;
        }

        /// <summary>
        /// 属性なし一文字幅でDLL呼び出し
        /// </summary>
        /// <param name="zaili">ランタイム内部情報</param>
        /// <param name="zafm1cma">共通制御ブロック</param>
        /// <param name="zanchrwk">入力原始値</param>
        private static unsafe Int32 ydflttxt(ILI zaili, FMB1cm zafm1cma, ref ZVNCHRWK zanchrwk)
        {
            Int32 nrc, tmpdat;
            ushort charsize;
            sbyte fntkbn;
            byte fntkaku, fntzoom, fntmag, fntkind;
            IntPtr hdc, fnthandle;
            ushort fwspicc, chratr;
            Int32 ei;
            FWApswGDI fwa = ((FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw);

            fnthandle = IntPtr.Zero;

            //* 用紙が変わったら、出力処理
            if ((fwa.fwsflag1 & 0x08) == 0)
            {
                // A pending page advance (bit 0x80 of zgpibit3) emits an empty page before the
                // real one. Each started page adds one to zgpipcnt, which the binding margin
                // parity depends on.
                if ((fwa.fwsprtfa.zgpibit3 & 0x80) != 0)
                {
                    if (yadvpage(fwa.fwshdc) == -1)
                    {
                        //* 実行時メッセージ 205 0xCDﾌﾗｸﾞ(印刷) gdi32.dll異常発生 異常ｺｰﾄﾞ：
                        ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                        ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "yadvpage";
                        return 99;
                    }
                    fwa.fwsprtfa.zgpipcnt++;
                    fwa.fwsprtfa.zgpibit3 &= 0x7F;
                }
                nrc = StartPage(fwa.fwshdc);
                if (nrc < 0)
                {
                    //* 実行時メッセージ 205 0xCDﾌﾗｸﾞ(印刷) gdi32.dll異常発生 異常ｺｰﾄﾞ：
                    ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                    ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "StartPage";
                    return 99;
                }
                fwa.fwsprtfa.zgpipcnt++;

                // Set only after StartPage succeeds, so a failure leaves the page marked as not
                // started.
                fwa.fwsflag1 |= 0x08;

                // Transparent mode keeps overlapping items from blanking each other's background.
                SetBkMode(fwa.fwshdc, TRANSPARENT);

                // Bit 0x80 of zgpibit1 selects landscape, where y is the top of the text.
                // Otherwise y is the baseline bottom.
                if ((fwa.fwsprtfa.zgpibit1 & 0x80) != 0)
                {
                    // 横
                    SetTextAlign(fwa.fwshdc, TA_TOP);
                }
                else
                {
                    // 縦
                    SetTextAlign(fwa.fwshdc, TA_BOTTOM);
                }
            }

            // Default size from the half-width pitch bits, tested from highest to lowest, so the
            // first set bit wins. It falls back to 70 when none is set.
            if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz & 0x80) != 0)
            {
                //* 文字指定 (10cpi) 71.43
                charsize = 70;
            }
            else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz & 0x40) != 0)
            {
                //* 文字指定 (12cpi) 96.0
                charsize = 96;
            }
            else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz & 0x20) != 0)
            {
                //* 文字指定 (13.7cpi) 105.46
                charsize = 105;
            }
            else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz & 0x10) != 0)
            {
                //* 文字指定 (16cpi) 108.0
                charsize = 108;
            }
            else
            {
                //* 文字指定 (10cpi) 71.43
                charsize = 70;
            }

            //    フォント属性なし
            if ((fwa.fwsfntf3 & 0x02) != 0)
            {
                if ((fwa.fwsfntyp & 0x20) != 0)
                {
                    //    固定ゴシック文字のフォントがある
                    fntkbn = 1;
                    fntkaku = 0x02;
                    fntzoom = 0;
                    fntmag = 0;
                    fntkind = ZCYGOTIC;

                    // A -1 from ycrtvfnt means a lock failure that has already been reported, so
                    // it is returned as-is.
                    nrc = ycrtvfnt(zaili, fwa.fwsglgft, charsize, fntkaku, fntzoom, fntmag, fntkind, zafm1cma, out fnthandle);
                    if (nrc == -1)
                    {
                        return -1;
                    }

                    hdc = SelectObject(fwa.fwshdc, fnthandle);
                }
                else
                {
                    //    固定ゴシック文字のフォントがない
                    fntkbn = -1;
                    fntkaku = 0x02;
                    // The return code of yslctgtc is not checked. A 28 leaves the handle at
                    // IntPtr.Zero, and the SelectObject check below then catches it.
                    yslctgtc(zafm1cma, charsize, fntkaku, out fnthandle);
                    hdc = SelectObject(fwa.fwshdc, fnthandle);
                }
            }
            else if ((fwa.fwsfntf3 & 0x08) != 0)
            {
                //    フォント属性なし
                if ((fwa.fwsfntyp & 0x80) != 0)
                {
                    //    固定文字のフォント情報がある

                    // 初回フォント作成
                    fntkbn = 1;
                    fntkaku = 0x02;
                    fntzoom = 0;
                    fntmag = 0;
                    fntkind = ZCYMINCH;

                    nrc = ycrtvfnt(zaili, fwa.fwsmlgft, charsize, fntkaku, fntzoom, fntmag, fntkind, zafm1cma, out fnthandle);
                    if (nrc == -1)
                    {
                        return -1;
                    }

                    // 新しいフォントに入れ替える
                    hdc = SelectObject(fwa.fwshdc, fnthandle);
                }
                else
                {
                    //    固定文字のフォント情報がない
                    fntkbn = -1;
                    fntkaku = 0x02;
                    yslctmnc(zafm1cma, charsize, fntkaku, out fnthandle);
                    hdc = SelectObject(fwa.fwshdc, fnthandle);
                }
            }
            else
            {
                nrc = 28;
                return nrc;
            }
            // SelectObject returns the previous font, which is restored after drawing. A zero
            // result means the new font was not selected.
            if (hdc == IntPtr.Zero)
            {
                //* 実行時メッセージ 205 0xCDﾌﾗｸﾞ(印刷) gdi32.dll異常発生 異常ｺｰﾄﾞ：
                ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "SelectObject";
                return 99;
            }

            if (zaili.ILILIAA.LIACODE != 2)
            {
                byte[] temp = new byte[zafm1cma.fm2maxrl * 2];
                // The buffer allocated just above is replaced by the result of Encoding.Convert.
                // The output length is the UTF-16 unit count, not the record byte count.
                temp = Encoding.Convert(zaili.ILILIAA.LIAENCODING_X, Encoding.Unicode, ((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, zanchrwk.zvoutlen);
                ((FWApsw)zafm1cma.fm1fwa).fwsrecau = Encoding.Unicode.GetString(temp);
                zanchrwk.zvoutlen = ((FWApsw)zafm1cma.fm1fwa).fwsrecau.Length;
            }

            // Bit 0x40 of zgpibit1 selects character-unit positioning. Widths then come from the
            // pitch grid of the line in ycompcpi, and the current column count advances.
            if ((fwa.fwsprtfa.zgpibit1 & 0x40) != 0)
            {   //*文字単位採用 
                //* ｲﾝﾁ単位の文字間隔 
                if ((fwa.fwsflag1 & 0x40) != 0)
                {
                    //* 4.5cpi
                    fwspicc = 1333;
                }
                else
                {
                    //* 3.0cpi-A
                    fwspicc = 1000;
                }
                // Attribute 2 means each output unit is one full column.
                chratr = 2;
                ycompcpi(zafm1cma, zanchrwk.zvoutlen, fwspicc, chratr);
            }
            else
            {
                //* 半角文字数から出力長算出
                if ((fwa.fwsflag1 & 0x40) != 0)
                {
                    // 4.5 cpi at 600 dpi gives 45 dots per character.
                    tmpdat = (Int32)(fwa.fwsprdpi * 3 / 40);// 1インチ/4.5CPIから、ドットを計算
                }else{
                    // Without the 4.5 cpi flag, one character is a tenth of an inch: 600 dpi gives
                    // 60 dots.
                    tmpdat = (Int32)(fwa.fwsprdpi / 10);// 1インチ/3CPIから、ドットを計算
                }
                //文字数分の文字間隔設定
                for (ei = 0; ei <= zanchrwk.zvoutlen - 1; ei++)
                {
                    fwa.fwspicha[ei] = tmpdat;
                }
            }

            //フォント属性なし
            if (zaili.ILILIAA.LIACODE == 2)
            {
                //* 文字列出力
                fixed (byte* lpString0 = &((FWApsw)zafm1cma.fm1fwa).fwsrecad[0])
                {

                    fixed (Int32* lpdx0 = &fwa.fwspicha[0])
                    {
                        nrc = ExtTextOutA(fwa.fwshdc, (Int32)fwa.fwsxofst, (Int32)fwa.fwsyofst,
                                          0, IntPtr.Zero, lpString0, (uint)(zanchrwk.zvoutlen), lpdx0);
                    }
                }
            }
            else
            {
                //* 文字列出力
                fixed (Int32* lpdx1 = &fwa.fwspicha[0])
                {
                    nrc = ExtTextOutW(fwa.fwshdc, (Int32)fwa.fwsxofst, (Int32)fwa.fwsyofst,
                                                            0, IntPtr.Zero, ((FWApsw)zafm1cma.fm1fwa).fwsrecau, (uint)(zanchrwk.zvoutlen), lpdx1);
                }
            }

            // ExtTextOut returns zero on failure, and GetLastWin32Error is read right after so no
            // other call overwrites it.
            if (nrc == 0)
            {
                //* 実行時メッセージ 205 0xCDﾌﾗｸﾞ(印刷) gdi32.dll異常発生 異常ｺｰﾄﾞ：
                ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "ExtTextOut";
                return 99;
            }

            // The previous font is put back before any DeleteObject, so the font being deleted is
            // no longer selected into the DC.
            SelectObject(fwa.fwshdc, hdc);      /* 出力途中でﾌｫﾝﾄを削除されるとエラーとなるため、近傍関数実行前に予めﾌｫﾝﾄを差し替えておく。 */

            // Only a font built here via ycrtvfnt is deleted, and only when zgfontf is 0.
            // Pre-created handles from the yslct functions are never deleted.
            if (fntkbn == ZCVCTLFT && ((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfontf == 0)
            {
                nrc = DeleteObject(fnthandle);
            }

            if ((fwa.fwsprtfa.zgpibit1 & 0x40) != 0)
            {   //*文字単位採用 
                // Character-unit advance at a fixed 10 characters per inch. Example: 5 characters
                // at fwspxdpi 600 give 5 * 720 * 600 / 7200 = 300 dots.
                fwa.fwsxofst += (uint)((long)zanchrwk.zvoutlen * (720000 / 1000) * fwa.fwspxdpi / 7200L);
            }
            else
            {
                // Advance by one tenth of an inch per character. Example: 600 dpi and 5 characters
                // give 300 dots. This matches the widths set above only in the non-4.5 cpi case.
                fwa.fwsxofst += (uint)((long)fwa.fwsprdpi * zanchrwk.zvoutlen / 10L);
            }


            return 0;
        }

        /// <summary>
        /// 属性付き文字幅でDLL呼び出し
        /// </summary>
        /// <param name="zaili">ランタイム内部情報</param>
        /// <param name="zafm1cma">共通制御ブロック</param>
        /// <param name="zanchrwk">入力原始値</param>
        private static unsafe Int32 ycrttext(ILI zaili, FMB1cm zafm1cma, ref ZVNCHRWK zanchrwk)
        {
            Int32 nrc, ei, nrc2 = 0;
            ushort pnamsiz, charsize, chratr;
            sbyte fntkbn;
            byte fntkaku;
            IntPtr hdc, fnthandle;
            uint p, p2;
            Int32 tmpdat, tmppos;
            LOGFONT[] Fntwaa;

            fntkbn = 0;
            p2 = 0;
            p = 0;
            tmpdat = 0;
            Fntwaa = null;
            fnthandle = IntPtr.Zero;
            FWApswGDI fwa=((FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw);

            //* 用紙指定で用紙が変わったら、出力処理
            if ((fwa.fwsflag1 & 0x08) == 0)
            {
                if ((fwa.fwsprtfa.zgpibit3 & 0x80) != 0)
                {
                    if (yadvpage(fwa.fwshdc) == -1)
                    {
                        //* 実行時メッセージ 205 0xCDﾌﾗｸﾞ(印刷) gdi32.dll異常発生 異常ｺｰﾄﾞ：
                        ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                        ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "yadvpage";
                        return 99;
                    }
                    fwa.fwsprtfa.zgpipcnt++;
                    fwa.fwsprtfa.zgpibit3 &= 0x7F;
                }
                nrc = StartPage(fwa.fwshdc);
                if (nrc < 0)
                {
                    //* 実行時メッセージ 205 0xCDﾌﾗｸﾞ(印刷) gdi32.dll異常発生 異常ｺｰﾄﾞ：
                    ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                    ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "StartPage";
                    nrc2 = 99;
                    return nrc2;
                }
                fwa.fwsprtfa.zgpipcnt++;

                fwa.fwsflag1 |= 0x08;

                SetBkMode(fwa.fwshdc, TRANSPARENT);

                if ((fwa.fwsprtfa.zgpibit1 & 0x80) != 0)
                {
                    // 横
                    SetTextAlign(fwa.fwshdc, TA_TOP);
                }
                else
                {
                    // 縦
                    SetTextAlign(fwa.fwshdc, TA_BOTTOM);
                }
            }

            //* 印刷属性を加味した１印刷域の文字数を決定する
            pnamsiz = 0;

            charsize = 0;

            // A size of -1 means none given. The size and pitch then come from the big-font
            // setting when bit 0x80 of zgmocsdf is set, with bits 0x70 choosing the face.
            // Otherwise 70 at a pitch of 1000.
            if (zanchrwk.zvpmdtbl.pmchrsiz == -1)
            {
                if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x80) != 0)
                {
                    if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf
                                     & 0x70) == 0x00)
                    {
                        // 唐匡体（９）
                        pnamsiz = 600;
                        charsize = 120;
                    }
                    else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf
                                     & 0x70) == 0x40)
                    {
                        // 明朝（１０）
                        pnamsiz = 500;
                        charsize = 120;
                    }
                    else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf
                                     & 0x70) == 0x20)
                    {
                        // 方正ゴシック
                        pnamsiz = 800;
                        charsize = 90;
                    }
                    else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf
                                     & 0x70) == 0x10)
                    {
                        // ゴシック（１０）
                        pnamsiz = 500;
                        charsize = 105;
                    }
                    else
                    {
                        // 唐匡体（９）
                        pnamsiz = 600;
                        charsize = 120;
                    }
                }
                else
                {
                    //* 文字指定 (7ポイント) 71.43
                    charsize = 70;

                    pnamsiz = 1000;
                }
            }
            //* 文字ピッチ指定あり
            else if (zanchrwk.zvpmdtbl.pmchrsiz == 0 &&
                      zanchrwk.zvpmdtbl.pmchrpic != 0)
            {
                pnamsiz = (ushort)zanchrwk.zvpmdtbl.pmchrpic;

                // A pitch only, in hundredths of characters per inch, gives a size of 72000 /
                // pitch. Example: pitch 600 gives 120. Zero is excluded by the condition.
                charsize = (ushort)(72000 / zanchrwk.zvpmdtbl.pmchrpic);
            }
            else if (zanchrwk.zvpmdtbl.pmchrsiz != 0 &&
                      zanchrwk.zvpmdtbl.pmchrpic == 0)
            {
                // A size only gives the pitch the same way. Example: size 120 gives 600. The size
                // here is non-zero and not -1.
                pnamsiz = (ushort)(72000 / zanchrwk.zvpmdtbl.pmchrsiz);

                charsize = (ushort)zanchrwk.zvpmdtbl.pmchrsiz;
            }
            else
            {
                pnamsiz = (ushort)zanchrwk.zvpmdtbl.pmchrpic;

                charsize = (ushort)zanchrwk.zvpmdtbl.pmchrsiz;
            }

            //*****ユーザー指定形式対応 2000/11/16

            if ((zanchrwk.zvpmdtbl.pmfntflg & 0x80) != 0)
            {
                nrc2 = ycrtdynf(zaili, zafm1cma, zanchrwk.zvpmdtbl, out fnthandle, out fntkbn);
                if (nrc2 != 0)
                {
                    return nrc2;
                }
            }
            else
            {

                //*****フォント明細 2000/12/04

                //* 拡大縮小がない場合
                if (zanchrwk.zvpmdtbl.pmchrmag == 0 && zanchrwk.zvpmdtbl.pmchrzom == 0)
                {
                    // フォント番号が未指定、あるいは単一書体運用でフォント番号が４を超える場合
                    if (zanchrwk.zvpmdtbl.pmfontnn == -1 ||
                        ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgunfont & 0x80) != 0 && zanchrwk.zvpmdtbl.pmfontnn > 4))
                    {
                        //        0.1mm単位指定で指定された場合
                        if (zanchrwk.zvpmdtbl.pmchrsiz != -1)
                        {
                            if (zanchrwk.zvpmdtbl.pmchratr == 1)
                            {
                                // 半角フォント
                                if (zanchrwk.zvpmdtbl.pmchrang == 0)
                                {
                                    // 標準姿勢
                                    fntkaku = ZCYMINCH;
                                }
                                else
                                {
                                    // 九十度回転
                                    fntkaku = ZCTMINCH;
                                }
                            }
                            // 固定ゴシック文字のフォントがある場合
                            else if ((fwa.fwsfntf3 & 0x02) != 0)
                            {
                                if (zanchrwk.zvpmdtbl.pmchrang == 0)
                                {
                                    // 標準姿勢
                                    fntkaku = ZCYGOTIC;
                                }
                                else
                                {
                                    // 九十度回転
                                    fntkaku = ZCTGOTIC;
                                }
                            }
                            else
                            {
                                if (zanchrwk.zvpmdtbl.pmchrang == 0)
                                {
                                    // 標準姿勢
                                    fntkaku = ZCYMINCH;
                                }
                                else
                                {
                                    // 九十度回転
                                    fntkaku = ZCTMINCH;
                                }
                            }
                        }
                        //    ０．１ｍｍ単位指定がない場合
                        else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x80) != 0)
                        {
                            fntkaku = ZCYMINCH;
                        }
                        else if ((fwa.fwsfntf3 & 0x02) != 0)
                        {
                            fntkaku = ZCYGOTIC;
                        }
                        else
                        {
                            fntkaku = ZCYMINCH;
                        }
                    }
                    //    フォント番号が１、２の場合
                    else if (zanchrwk.zvpmdtbl.pmfontnn == 1 ||
                              zanchrwk.zvpmdtbl.pmfontnn == 2)
                    {
                        if (zanchrwk.zvpmdtbl.pmchrang == 0)
                        {
                            //    姿勢０度
                            fntkaku = ZCYMINCH;
                        }
                        else
                        {
                            //    姿勢９０度
                            fntkaku = ZCTMINCH;
                        }
                    }
                    //    フォント番号が３，４，１９の場合
                    else if (zanchrwk.zvpmdtbl.pmfontnn == 3 ||
                              zanchrwk.zvpmdtbl.pmfontnn == 4 ||
                              zanchrwk.zvpmdtbl.pmfontnn == 19)
                    {
                        // 固定ゴシック文字のフォントがある場合
                        if ((fwa.fwsfntf3 & 0x02) != 0)
                        {
                            if (zanchrwk.zvpmdtbl.pmchrang == 0)
                            {
                                //    姿勢０度
                                fntkaku = ZCYGOTIC;
                            }
                            else
                            {
                                //    姿勢９０度
                                fntkaku = ZCTGOTIC;
                            }
                        }
                        else
                        {
                            // 固定ゴシック文字のフォントがない場合
                            if (zanchrwk.zvpmdtbl.pmchrang == 0)
                            {
                                //    姿勢０度
                                fntkaku = ZCYMINCH;
                            }
                            else
                            {
                                //    姿勢９０度
                                fntkaku = ZCTMINCH;
                            }
                        }
                    }
                    //    その他のフォント番号の場合
                    else
                    {
                        if (zanchrwk.zvpmdtbl.pmchrang == 0)
                        {
                            //    姿勢０度
                            fntkaku = ZCYMINCH;
                        }
                        else
                        {
                            //    姿勢９０度
                            fntkaku = ZCTMINCH;
                        }
                    }
                }
                // 拡大縮小がある場合
                else
                {
                    // フォント番号が未指定、あるいは単一書体運用でフォント番号が４を超える場合
                    if (zanchrwk.zvpmdtbl.pmfontnn == -1 ||
                        ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgunfont & 0x80) != 0 && zanchrwk.zvpmdtbl.pmfontnn > 4))
                    {
                        if (zanchrwk.zvpmdtbl.pmchratr == 1)
                        {
                            // 半角フォント
                            if (zanchrwk.zvpmdtbl.pmchrang == 0)
                            {
                                fntkaku = ZCYMINCH;
                            }
                            else
                            {
                                fntkaku = ZCTMINCH;
                            }
                        }
                        else if ((fwa.fwsfntf3 & 0x02) != 0)
                        {
                            if (zanchrwk.zvpmdtbl.pmchrang == 0)
                            {
                                fntkaku = ZCYGOTIC;
                            }
                            else
                            {
                                fntkaku = ZCTGOTIC;
                            }
                        }
                        else
                        {
                            if (zanchrwk.zvpmdtbl.pmchrang == 0)
                            {
                                fntkaku = ZCYMINCH;
                            }
                            else
                            {
                                fntkaku = ZCTMINCH;
                            }
                        }
                    }
                    // フォント番号が１、２の場合
                    else if (zanchrwk.zvpmdtbl.pmfontnn == 1 ||
                              zanchrwk.zvpmdtbl.pmfontnn == 2)
                    {
                        if (zanchrwk.zvpmdtbl.pmchrang == 0)
                        {
                            fntkaku = ZCYMINCH;
                        }
                        else
                        {
                            fntkaku = ZCTMINCH;
                        }
                    }
                    // フォント番号が３，４，１９の場合
                    else if (zanchrwk.zvpmdtbl.pmfontnn == 3 ||
                              zanchrwk.zvpmdtbl.pmfontnn == 4 ||
                              zanchrwk.zvpmdtbl.pmfontnn == 19)
                    {
                        if ((fwa.fwsfntf3 & 0x02) != 0)
                        {
                            if (zanchrwk.zvpmdtbl.pmchrang == 0)
                            {
                                fntkaku = ZCYGOTIC;
                            }
                            else
                            {
                                fntkaku = ZCTGOTIC;
                            }
                        }
                        else
                        {
                            if (zanchrwk.zvpmdtbl.pmchrang == 0)
                            {
                                fntkaku = ZCYMINCH;
                            }
                            else
                            {
                                fntkaku = ZCTMINCH;
                            }
                        }
                    }
                    // その他のフォント番号の場合
                    else
                    {
                        if (zanchrwk.zvpmdtbl.pmchrang == 0)
                        {
                            fntkaku = ZCYMINCH;
                        }
                        else
                        {
                            fntkaku = ZCTMINCH;
                        }
                    }
                }

                //* フォント情報の有無からフォント区分を決定する
                switch (fntkaku)
                {
                    case ZCYMINCH:
                        if ((fwa.fwsfntyp & 0x80) != 0)
                        {
                            fntkbn = (sbyte)ZCVCTLFT;
                        }
                        else
                        {
                            fntkbn = (sbyte)ZCDEVCFT;
                        }
                        break;
                    case ZCTMINCH:
                        if ((fwa.fwsfntyp & 0x40) != 0)
                        {
                            fntkbn = (sbyte)ZCVCTLFT;
                        }
                        else
                        {
                            fntkbn = (sbyte)ZCDEVCFT;
                        }
                        break;
                    case ZCYGOTIC:
                        if ((fwa.fwsfntyp & 0x20) != 0)
                        {
                            fntkbn = (sbyte)ZCVCTLFT;
                        }
                        else
                        {
                            fntkbn = (sbyte)ZCDEVCFT;
                        }
                        break;
                    case ZCTGOTIC:
                        if ((fwa.fwsfntyp & 0x10) != 0)
                        {
                            fntkbn = (sbyte)ZCVCTLFT;
                        }
                        else
                        {
                            fntkbn = (sbyte)ZCDEVCFT;
                        }
                        break;
                }

                // A device-font face with no zoom or magnification uses a pre-created handle. Any
                // scaling builds a new font from the stored logical font list.
                if (fntkbn == ZCDEVCFT && zanchrwk.zvpmdtbl.pmchrzom == 0 && zanchrwk.zvpmdtbl.pmchrmag == 0)
                {
                    //* 作成済みのフォントを選択する
                    switch (fntkaku)
                    {
                        case ZCYMINCH:
                            nrc2 = yslctmnc(zafm1cma, charsize, zanchrwk.zvpmdtbl.pmchratr, out fnthandle);
                            break;
                        case ZCTMINCH:
                            nrc2 = yslcttmn(zafm1cma, charsize, zanchrwk.zvpmdtbl.pmchratr, out fnthandle);
                            break;
                        case ZCYGOTIC:
                            nrc2 = yslctgtc(zafm1cma, charsize, zanchrwk.zvpmdtbl.pmchratr, out fnthandle);
                            break;
                        case ZCTGOTIC:
                            nrc2 = yslcttgt(zafm1cma, charsize, zanchrwk.zvpmdtbl.pmchratr, out fnthandle);
                            break;
                    }
                }
                else
                {
                    //* 論理フォント情報を選択する
                    if (zanchrwk.zvpmdtbl.pmfontnn == -1)
                    {
                        if (zanchrwk.zvpmdtbl.pmchrsiz != -1)
                        {
                            if (zanchrwk.zvpmdtbl.pmchratr == 1)
                            {
                                if (zanchrwk.zvpmdtbl.pmchrang == 0)
                                {
                                    Fntwaa = fwa.fwsmlgft;
                                }
                                else
                                {
                                    Fntwaa = fwa.fwstmlgf;
                                }
                            }
                            else if ((fwa.fwsfntf3 & 0x02) != 0)
                            {
                                if (zanchrwk.zvpmdtbl.pmchrang == 0)
                                {
                                    Fntwaa = fwa.fwsglgft;
                                }
                                else
                                {
                                    Fntwaa = fwa.fwstglgf;
                                }
                            }
                            else
                            {
                                if (zanchrwk.zvpmdtbl.pmchrang == 0)
                                {
                                    Fntwaa = fwa.fwsmlgft;
                                }
                                else
                                {
                                    Fntwaa = fwa.fwstmlgf;
                                }
                            }
                        }
                        else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x80) != 0)
                        {
                            Fntwaa = fwa.fwsmlgft;
                        }
                        else if ((fwa.fwsfntf3 & 0x02) != 0)
                        {
                            Fntwaa = fwa.fwsglgft;
                        }
                        else
                        {
                            Fntwaa = fwa.fwsmlgft;
                        }
                    }
                    else if (zanchrwk.zvpmdtbl.pmfontnn == 1 ||
                              zanchrwk.zvpmdtbl.pmfontnn == 2)
                    {
                        if (zanchrwk.zvpmdtbl.pmchrang == 0)
                        {
                            Fntwaa = fwa.fwsmlgft;
                        }
                        else
                        {
                            Fntwaa = fwa.fwstmlgf;
                        }
                    }
                    else if (zanchrwk.zvpmdtbl.pmfontnn == 3 ||
                              zanchrwk.zvpmdtbl.pmfontnn == 4 ||
                              zanchrwk.zvpmdtbl.pmfontnn == 19)
                    {
                        if ((fwa.fwsfntf3 & 0x02) != 0)
                        {
                            if (zanchrwk.zvpmdtbl.pmchrang == 0)
                            {
                                Fntwaa = fwa.fwsglgft;
                            }
                            else
                            {
                                Fntwaa = fwa.fwstglgf;
                            }
                        }
                        else
                        {
                            if (zanchrwk.zvpmdtbl.pmchrang == 0)
                            {
                                Fntwaa = fwa.fwsmlgft;
                            }
                            else
                            {
                                Fntwaa = fwa.fwstmlgf;
                            }
                        }
                    }
                    else
                    {
                        switch (fntkaku)
                        {
                            case ZCYMINCH:
                                Fntwaa = fwa.fwsmlgft;
                                break;
                            case ZCTMINCH:
                                Fntwaa = fwa.fwstmlgf;
                                break;
                            case ZCYGOTIC:
                                Fntwaa = fwa.fwsglgft;
                                break;
                            case ZCTGOTIC:
                                Fntwaa = fwa.fwstglgf;
                                break;
                        }
                    }

                    if (fntkbn == ZCVCTLFT)
                    {
                        nrc2 = ycrtvfnt(zaili, Fntwaa, charsize, zanchrwk.zvpmdtbl.pmchratr, zanchrwk.zvpmdtbl.pmchrzom, zanchrwk.zvpmdtbl.pmchrmag, fntkaku, zafm1cma, out fnthandle);
                        if (nrc2 == -1)
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        nrc2 = ycrtfont(zafm1cma, Fntwaa, charsize, zanchrwk.zvpmdtbl.pmchratr, zanchrwk.zvpmdtbl.pmchrzom, zanchrwk.zvpmdtbl.pmchrmag, out fnthandle);
                    }
                }
                // 28 means the required font set is not available. Other codes fall through to
                // SelectObject, which checks the handle.
                if (nrc2 == 28)
                {
                    return 28;
                }
            }

            //* ﾌｫﾝﾄの変更
            hdc = SelectObject(fwa.fwshdc, fnthandle);
            if (hdc == IntPtr.Zero)
            {
                //* 実行時メッセージ 205 0xCDﾌﾗｸﾞ(印刷) gdi32.dll異常発生 異常ｺｰﾄﾞ：
                ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "SelectObject";
                nrc2 = 99;
                return nrc2;
            }

            if (zaili.ILILIAA.LIACODE != 2)
            {
                if (zanchrwk.zvpmdtbl.pmchratr == 1)
                {
                    ((FWApsw)zafm1cma.fm1fwa).fwsrecau = zaili.ILILIAA.LIAENCODING_N.GetString(((FWApsw)zafm1cma.fm1fwa).fwsrecad);
                    // Half-width data is decoded with the narrow encoding. The length becomes the
                    // character count, taking each two record bytes as one character.
                    zanchrwk.zvoutlen = zanchrwk.zvoutlen / 2;
                }
                else
                {
                    byte[] temp = new byte[zafm1cma.fm2maxrl * 2];
                    // Record bytes are converted to UTF-16 so ExtTextOutW can draw them. zvoutlen
                    // then becomes the UTF-16 code unit count, which is also the count the width
                    // array must cover.
                    temp = Encoding.Convert(zaili.ILILIAA.LIAENCODING_X, Encoding.Unicode, ((FWApsw)zafm1cma.fm1fwa).fwsrecad, 0, zanchrwk.zvoutlen);
                    ((FWApsw)zafm1cma.fm1fwa).fwsrecau = Encoding.Unicode.GetString(temp);
                    zanchrwk.zvoutlen = ((FWApsw)zafm1cma.fm1fwa).fwsrecau.Length;
                }
            }

            if ((fwa.fwsprtfa.zgpibit1 & 0x40) != 0)
            {   //*文字単位採用
                if ((fwa.fwsflag1 & 0x40) != 0)
                {
                    // 4.5cpi
                    pnamsiz = 1333;
                }
                else
                {
                    // 3.0cpi-A
                    if (pnamsiz == 0)
                    {
                        // 倍角指定なしの場合
                        if (zanchrwk.zvpmdtbl.pmchratr == 1)
                        {
                            // 半角フォント出力
                            pnamsiz = 600;
                        }
                        else
                        {
                            // 全角フォント出力
                            pnamsiz = 1000;
                        }
                    }

                    // 倍角指定された場合は、半角幅で指定 
                    if (zanchrwk.zvpmdtbl.pmchrzom == 1)
                    {
                        // Double width doubles the per-column size unless an explicit pitch was
                        // given. The angle 90 case doubles even with an explicit pitch.
                        if (zanchrwk.zvpmdtbl.pmchrpic == 0 ||
                            zanchrwk.zvpmdtbl.pmchrang == 90)
                        {
                            pnamsiz *= 2;
                        }

                    }
                    // 全角指定された場合は、半角幅として指定 
                    if (zanchrwk.zvpmdtbl.pmchrpic == 0)
                    {
                        // With no explicit pitch, width magnification 2 or 3 halves pnamsiz. The
                        // same pitch value then covers twice the width per character.
                        if (zanchrwk.zvpmdtbl.pmchrmag == 2 ||
                            zanchrwk.zvpmdtbl.pmchrmag == 3)
                        {
                            pnamsiz /= 2;
                        }
                    }
                }

                if (zaili.ILILIAA.LIACODE != 2)
                {
                    chratr = 2;
                    // In Unicode mode, when size comes from the default and no big-font setting is
                    // on, each character takes two column units. Halving pnamsiz makes each
                    // character span two columns.
                    if (zanchrwk.zvpmdtbl.pmchrsiz == -1 &&
                        (((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x80) == 0)
                    {
                        pnamsiz /= 2;
                    }
                }
                else if (zanchrwk.zvpmdtbl.pmchrsiz != -1)
                {
                    if (zanchrwk.zvpmdtbl.pmchratr == 1)
                    {
                        //半角文字データ単位
                        chratr = 1;
                    }
                    else
                    {
                        chratr = 2;
                    }
                }
                //* 0.1mm単位指定がなく文字指定が唐朽体（９）の場合
                else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x80) != 0)
                {
                    chratr = 1;
                }
                else
                {
                    chratr = 2;
                }
                ycompcpi(zafm1cma, zanchrwk.zvoutlen, pnamsiz, chratr);
            }
            //* 半角文字数から出力長算出 
            else
            {
                if ((fwa.fwsflag1 & 0x40) != 0)
                {
                    // 4.5 cpi: 600 dpi * 3 / 40 = 45 dots per character.
                    tmpdat = (Int32)(fwa.fwsprdpi * 3 / 40);   //1インチ/4.5CPIから、ドットを計算
                }
                else
                {
                    if (pnamsiz == 0)
                    {
                        //* 倍角指定なしの場合 
                        if (zanchrwk.zvpmdtbl.pmchratr == 1)
                        {
                            //* 半角フォント出力 
                            pnamsiz = 600;
                        }
                        else
                        {
                            //* 全角フォント出力 
                            pnamsiz = 1000;
                        }
                    }

                    //* 倍角指定された場合は、半角幅で指定 
                    if (zanchrwk.zvpmdtbl.pmchrzom == 1)
                    {
                        if (zanchrwk.zvpmdtbl.pmchrpic == 0 ||
                            zanchrwk.zvpmdtbl.pmchrang == 90)
                        {
                            pnamsiz *= 2;
                        }

                    }

                    //* 全角指定された場合は、半角幅として指定 
                    if (zanchrwk.zvpmdtbl.pmchrpic == 0)
                    {
                        if (zanchrwk.zvpmdtbl.pmchrmag == 2 ||
                            zanchrwk.zvpmdtbl.pmchrmag == 3)
                        {
                            pnamsiz /= 2;
                        }
                    }

                    // Per-character width in dots, with pnamsiz in hundredths of characters per
                    // inch. Example: fwsprdpi 600 and pnamsiz 1000 give 60 dots. This divides by
                    // zero if pnamsiz ends up 0.
                    tmpdat = (Int32)(fwa.fwsprdpi * 100 / pnamsiz);
                }
                if (zaili.ILILIAA.LIACODE != 2)
                {
                    //文字ズレ防止のため、文字数分文字間隔を配列に設定
                    if (zanchrwk.zvpmdtbl.pmchrsiz != -1)
                    {
                        for (ei = 0; ei <= zanchrwk.zvoutlen - 1; ei++)
                        {
                            fwa.fwspicha[ei] = tmpdat;
                        }
                    }
                    //* 文字指定が唐匡体（９）の場合
                    else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x80) != 0)
                    {
                        for (ei = 0; ei <= zanchrwk.zvoutlen - 1; ei++)
                        {
                            fwa.fwspicha[ei] = tmpdat;
                        }
                    }
                    else
                    {
                        // Same default case without character units: each Unicode character is
                        // given two widths, to match the doubled column count.
                        for (ei = 0; ei <= zanchrwk.zvoutlen - 1; ei++)
                        {
                            fwa.fwspicha[ei] = tmpdat * 2;
                        }
                    }
                }
                else
                {
                    //文字ズレ防止のため、文字数分文字間隔を配列に設定
                    if (zanchrwk.zvpmdtbl.pmchrsiz != -1)
                    {
                        //半角文字属性の場合
                        if (zanchrwk.zvpmdtbl.pmchratr == 1)
                        {
                            //半角文字データ単位の文字間隔は半分となる
                            for (ei = 0; ei <= zanchrwk.zvoutlen - 1; ei++)
                            {
                                // ANSI half-width data: every byte gets half the character width,
                                // so each byte pair together spans one character.
                                fwa.fwspicha[ei] = tmpdat / 2;
                            }
                        }
                        else
                        {
                            for (ei = 0; ei <= zanchrwk.zvoutlen - 1; ei++)
                            {
                                fwa.fwspicha[ei] = tmpdat;
                            }
                        }
                    }
                    else
                    {
                        //* 文字指定が唐匡体（９）の場合
                        if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x80) != 0)
                        {//半角文字データ単位の文字間隔は半分となる
                            for (ei = 0; ei <= zanchrwk.zvoutlen - 1; ei++)
                            {
                                fwa.fwspicha[ei] = tmpdat / 2;
                            }
                        }
                        else
                        {
                            for (ei = 0; ei <= zanchrwk.zvoutlen - 1; ei++)
                            {
                                fwa.fwspicha[ei] = tmpdat;
                            }
                        }
                    }
                }
            }


            //* 印刷位置情報 
            if (zanchrwk.zvpposit != 0)
            {
                if ((fwa.fwsprtfa.zgpibit1 & 0x40) != 0)
                {
                    //* 文字単位採用時
                    zanchrwk.zvpplint = (uint)((zanchrwk.zvpposit - 1) * 720000 / zanchrwk.zvpsunit * (long)fwa.fwspxdpi / 7200L);

                    fwa.fwsxofst = fwa.fwsofstx + zanchrwk.zvpplint;

                    //F0387最新C言語版変更（ヘッダー・フッターのオフセット復活）
                    if ((fwa.fwsflag1 & 0x01) != 0)
                    {
                        //ヘッダー・フッター出力の出力モード=must
                        fwa.fwsxofst -= fwa.fwsxline;
                    }

                    if ((fwa.fwsprtfa.zgpibit1 & 0x01) != 0)
                    {
                        // Bit 0x08 of fwsflag1 means the page is already started. If it is not
                        // started and no advance is pending, the page counter has not yet been
                        // incremented for this page. In that case parity is tested on counter + 1
                        // in the else branch.
                        if ((fwa.fwsflag1 & 0x08) != 0 ||
                                 ((fwa.fwsflag1 & 0x08) == 0 &&
                                   (fwa.fwsprtfa.zgpibit3 & 0x80) != 0))
                        {

                            // 奇数ﾍﾟｰｼﾞ
                            if ((fwa.fwsprtfa.zgpipcnt % 2) == 1)
                            {
                                // 奇数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x40) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                            // 偶数ﾍﾟｰｼﾞ
                            else
                            {
                                // 偶数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x20) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                        }
                        else
                        {
                            // 奇数ﾍﾟｰｼﾞ
                            if (((fwa.fwsprtfa.zgpipcnt + 1) % 2) == 1)
                            {
                                // 奇数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x40) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                            // 偶数ﾍﾟｰｼﾞ
                            else
                            {
                                // 偶数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x20) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                        }
                    }
                    if (zaili.ILILIAA.LIACODE != 2)
                    {
                        // p is the column count minus one minus the characters output. It is used
                        // after drawing to compute the next x position. In ANSI mode with
                        // half-width data the byte count is halved, because two bytes make one
                        // column.
                        p = (uint)((long)(fwa.fwsprtfa.zgpichrn - 1) - zanchrwk.zvoutlen);
                    }
                    else
                    {
                        if (zanchrwk.zvpmdtbl.pmchratr == 1)
                        {
                            p = (uint)((long)(fwa.fwsprtfa.zgpichrn - 1) - zanchrwk.zvoutlen / 2);
                        }
                        else
                        {
                            p = (uint)((long)(fwa.fwsprtfa.zgpichrn - 1) - zanchrwk.zvoutlen);
                        }
                    }
                }
                else
                {
                    //* 文字単位不採用時
                    tmppos = (Int32)((long)(fwa.fwsprdpi * 100) * (zanchrwk.zvpposit - 1) / zanchrwk.zvpsunit);
                    fwa.fwsxofst = (uint)(fwa.fwsofstx + tmppos);

                    //F0387最新C言語版変更（ヘッダー・フッターのオフセット復活）
                    if ((fwa.fwsflag1 & 0x01) != 0)
                    {
                        // Without character units, the header/footer line offset is taken off only
                        // when x lies right of the left offset, so fwsxofst (unsigned) is not
                        // taken below fwsofstx by this step.
                        if (fwa.fwsxofst > fwa.fwsofstx)
                        {
                            fwa.fwsxofst -= fwa.fwsxline;
                        }
                    }

                    if ((fwa.fwsprtfa.zgpibit1 & 0x01) != 0)
                    {
                        if ((fwa.fwsflag1 & 0x08) != 0 ||
                                 ((fwa.fwsflag1 & 0x08) == 0 &&
                                   (fwa.fwsprtfa.zgpibit3 & 0x80) != 0))
                        {

                            // 奇数ﾍﾟｰｼﾞ
                            if ((fwa.fwsprtfa.zgpipcnt % 2) == 1)
                            {
                                // 奇数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x40) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                            // 偶数ﾍﾟｰｼﾞ
                            else
                            {
                                // 偶数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x20) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                        }
                        else
                        {
                            // 奇数ﾍﾟｰｼﾞ
                            if (((fwa.fwsprtfa.zgpipcnt + 1) % 2) == 1)
                            {
                                // 奇数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x40) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                            // 偶数ﾍﾟｰｼﾞ
                            else
                            {
                                // 偶数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x20) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                        }
                    }
                }
            }


            //* 文字列出力
            if (zaili.ILILIAA.LIACODE == 2)
            {
                fixed (int* lpdx = &fwa.fwspicha[0])
                {
                    fixed (byte* lpString = &((FWApsw)zafm1cma.fm1fwa).fwsrecad[0])
                    {
                        nrc = ExtTextOutA(fwa.fwshdc, (Int32)fwa.fwsxofst, (Int32)fwa.fwsyofst, 0, IntPtr.Zero, lpString, (uint)(zanchrwk.zvoutlen), lpdx);
                    }
                }
            }
            else
            {
                fixed (int* lpdx = &fwa.fwspicha[0])
                {
                    nrc = ExtTextOutW(fwa.fwshdc, (Int32)fwa.fwsxofst, (Int32)fwa.fwsyofst, 0, IntPtr.Zero, ((FWApsw)zafm1cma.fm1fwa).fwsrecau, (uint)(zanchrwk.zvoutlen), lpdx);
                }
            }


            if (nrc == 0)
            {
                //* 実行時メッセージ 205 0xCDﾌﾗｸﾞ(印刷) gdi32.dll異常発生 異常ｺｰﾄﾞ：
                ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "ExtTextOut";
                nrc2 = 99;
                return nrc2;
            }

            // The previous font is restored before deletion, so the handle is not selected when it
            // is deleted.
            SelectObject(fwa.fwshdc, hdc);       /* 出力途中でﾌｫﾝﾄを削除されるとエラーとなるため、近傍関数実行前に予めﾌｫﾝﾄを差し替えておく */

            // Delete a font only if this call created it and nothing else holds it. That means a
            // font ycrtdynf built from a configured name (kind 0), a device-font path with zoom or
            // magnification, which went through ycrtfont, or a ycrtvfnt font when zgfontf is 0.
            // Cached handles and stored handles are kept.
            if (fntkbn == 0 ||
                (fntkbn == ZCDEVCFT && (zanchrwk.zvpmdtbl.pmchrzom != 0 || zanchrwk.zvpmdtbl.pmchrmag != 0)) ||
                (fntkbn == ZCVCTLFT && ((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfontf == 0))
            {
                nrc = DeleteObject(fnthandle);
            }

            if ((fwa.fwsprtfa.zgpibit1 & 0x40) != 0)
            {   //*文字単位採用
                if ((fwa.fwsprtfa.zgpimcpi & 0x80) == 0)
                {
                    if (zanchrwk.zvbepppp == zanchrwk.zvpplint)
                    {
                        // Character-unit mode with a fixed pitch: the next x position is
                        // recomputed from the column count on the page rather than added to the
                        // current x, so rounding does not build up. When the skip offset matches
                        // the one kept from the last call, p (the columns left after this item) is
                        // used, otherwise p2. Example: zgpichrn 21, p 10, pnamsiz 1000, fwspxdpi
                        // 600 gives 10 * 720 * 600 / 7200 = 600 dots, plus fwsofstx and zvpplint.
                        fwa.fwsxofst = (fwa.fwsprtfa.zgpichrn - 1 - p) * 720000 / pnamsiz * fwa.fwspxdpi / 7200 + fwa.fwsofstx + zanchrwk.zvpplint;
                    }
                    else
                    {
                        fwa.fwsxofst = (fwa.fwsprtfa.zgpichrn - 1 - p2) * 720000 / pnamsiz * fwa.fwspxdpi / 7200 + fwa.fwsofstx + zanchrwk.zvpplint;
                    }
                    p2 = fwa.fwsprtfa.zgpichrn - 1;
                    // Keeps this skip offset so the next call can tell whether it is still on the
                    // same skip position.
                    zanchrwk.zvbepppp = zanchrwk.zvpplint;
                    //F0387最新C言語版変更（ヘッダー・フッターのオフセット復活）
                    if ((fwa.fwsflag1 & 0x01) != 0)
                    {
                        //ヘッダー・フッター出力の出力モード=must
                        fwa.fwsxofst -= fwa.fwsxline;
                    }

                    if ((fwa.fwsprtfa.zgpibit1 & 0x01) != 0)
                    {
                        if ((fwa.fwsflag1 & 0x08) != 0 ||
                                 ((fwa.fwsflag1 & 0x08) == 0 &&
                                   (fwa.fwsprtfa.zgpibit3 & 0x80) != 0))
                        {

                            // 奇数ﾍﾟｰｼﾞ
                            if ((fwa.fwsprtfa.zgpipcnt % 2) == 1)
                            {
                                // 奇数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x40) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                            // 偶数ﾍﾟｰｼﾞ
                            else
                            {
                                // 偶数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x20) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                        }
                        else
                        {
                            // 奇数ﾍﾟｰｼﾞ
                            if (((fwa.fwsprtfa.zgpipcnt + 1) % 2) == 1)
                            {
                                // 奇数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x40) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                            // 偶数ﾍﾟｰｼﾞ
                            else
                            {
                                // 偶数左綴じ
                                if ((fwa.fwsprtfa.zgpibit3 & 0x20) != 0)
                                {
                                    fwa.fwsxofst -= fwa.fwsofsbx;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (zaili.ILILIAA.LIACODE == 2 && zanchrwk.zvpmdtbl.pmchratr == 1)
                    {
                        zanchrwk.zvoutlen = zanchrwk.zvoutlen / 2;
                    }
                    // When pitch varies on the line, x simply advances by the item's width at its
                    // own pitch. In ANSI half-width mode the length is halved first, so one column
                    // is counted per byte pair.
                    fwa.fwsxofst += (uint)(zanchrwk.zvoutlen * 720000 / pnamsiz * (long)fwa.fwspxdpi / 7200L);
                }
            }
            else
            {
                if (zaili.ILILIAA.LIACODE != 2)
                {
                    // Advances x by the per-character width times the character count, as
                    // ExtTextOut spaced them. The value is widened to long before it is truncated
                    // back to uint.
                    fwa.fwsxofst = (uint)((long)fwa.fwsxofst + (long)tmpdat * (long)zanchrwk.zvoutlen);
                }
                else
                {
                    if (zanchrwk.zvpmdtbl.pmchratr == 1)
                    {
                        // In ANSI half-width mode each byte pair takes one width, so only half the
                        // byte count advances x.
                        fwa.fwsxofst = (uint)((long)fwa.fwsxofst + (long)tmpdat * (long)(zanchrwk.zvoutlen / 2));
                    }
                    else
                    {
                        fwa.fwsxofst = (uint)((long)fwa.fwsxofst + (long)tmpdat * (long)zanchrwk.zvoutlen);
                    }
                }
            }

            // The skip position applies to one item only and is cleared after use.
            zanchrwk.zvpposit = 0;
            zanchrwk.zvpsunit = 0;

            return nrc2;
        }

        /// <summary>
        /// Picks a pre-created base-face handle by size band. Size 0 maps to the 120 handle for
        /// attribute 1 and to the 70 handle for attribute 2. Sizes below 30, or size 0 with any
        /// other attribute, leave the handle at zero. It returns 28 when the face set is missing.
        /// </summary>
        private static Int32 yslctmnc(FMB1cm zafm1cma, ushort zachrsiz, byte zachratr, out IntPtr zahfont)
        {
            FWApswGDI fwa = ((FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw);
            Int32 nrc = 0;

            zahfont = IntPtr.Zero;

            if ((fwa.fwsfntf3 & 0x08) == 0)
            {
                return 28;
            }
            // Each band maps to the handle for the band's lower size, for example 70 to 89 to the
            // 70 handle. 240 and above all use the 240 handle.
            if (zachrsiz == 0 && zachratr == 1)
            {
                zahfont = fwa.fwshm120;
            }
            else if (zachrsiz == 0 && zachratr == 2)
            {
                zahfont = fwa.fwshm070;
            }
            else if (30 <= zachrsiz && zachrsiz <= 44)
            {
                zahfont = fwa.fwshm035;
            }
            else if (45 <= zachrsiz && zachrsiz <= 52)
            {
                zahfont = fwa.fwshm045;
            }
            else if (53 <= zachrsiz && zachrsiz <= 59)
            {
                zahfont = fwa.fwshm053;
            }
            else if (60 <= zachrsiz && zachrsiz <= 69)
            {
                zahfont = fwa.fwshm060;
            }
            else if (70 <= zachrsiz && zachrsiz <= 89)
            {
                zahfont = fwa.fwshm070;
            }
            else if (90 <= zachrsiz && zachrsiz <= 104)
            {
                zahfont = fwa.fwshm090;
            }
            else if (105 <= zachrsiz && zachrsiz <= 119)
            {
                zahfont = fwa.fwshm105;
            }
            else if (120 <= zachrsiz && zachrsiz <= 139)
            {
                zahfont = fwa.fwshm120;
            }
            else if (140 <= zachrsiz && zachrsiz <= 179)
            {
                zahfont = fwa.fwshm140;
            }
            else if (180 <= zachrsiz && zachrsiz <= 209)
            {
                zahfont = fwa.fwshm180;
            }
            else if (210 <= zachrsiz && zachrsiz <= 239)
            {
                zahfont = fwa.fwshm210;
            }
            else if (240 <= zachrsiz)
            {
                zahfont = fwa.fwshm240;
            }
            return nrc;
        }

        /// <summary>
        /// Rotated base-face version of yslctmnc. It needs bit 0x04 of fwsfntf3.
        /// </summary>
        private static Int32 yslcttmn(FMB1cm zafm1cma, ushort zachrsiz, byte zachratr, out IntPtr zahfont)
        {
            zahfont = IntPtr.Zero;
            FWApswGDI fwa = ((FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw);

            if ((fwa.fwsfntf3 & 0x04) == 0)
            {
                return 28;
            }

            if (zachrsiz == 0 && zachratr == 1)
            {
                zahfont = fwa.fwstm120;
            }
            else if (zachrsiz == 0 && zachratr == 2)
            {
                zahfont = fwa.fwstm070;
            }
            else if (30 <= zachrsiz && zachrsiz <= 44)
            {
                zahfont = fwa.fwstm035;
            }
            else if (45 <= zachrsiz && zachrsiz <= 52)
            {
                zahfont = fwa.fwstm045;
            }
            else if (53 <= zachrsiz && zachrsiz <= 59)
            {
                zahfont = fwa.fwstm053;
            }
            else if (60 <= zachrsiz && zachrsiz <= 69)
            {
                zahfont = fwa.fwstm060;
            }
            else if (70 <= zachrsiz && zachrsiz <= 89)
            {
                zahfont = fwa.fwstm070;
            }
            else if (90 <= zachrsiz && zachrsiz <= 104)
            {
                zahfont = fwa.fwstm090;
            }
            else if (105 <= zachrsiz && zachrsiz <= 119)
            {
                zahfont = fwa.fwstm105;
            }
            else if (120 <= zachrsiz && zachrsiz <= 139)
            {
                zahfont = fwa.fwstm120;
            }
            else if (140 <= zachrsiz && zachrsiz <= 179)
            {
                zahfont = fwa.fwstm140;
            }
            else if (180 <= zachrsiz && zachrsiz <= 209)
            {
                zahfont = fwa.fwstm180;
            }
            else if (210 <= zachrsiz && zachrsiz <= 239)
            {
                zahfont = fwa.fwstm210;
            }
            else if (240 <= zachrsiz)
            {
                zahfont = fwa.fwstm240;
            }
            return 0;
        }

        /// <summary>
        /// Gothic version of yslctmnc. It needs bit 0x02 of fwsfntf3.
        /// </summary>
        private static Int32 yslctgtc(FMB1cm zafm1cma, ushort zachrsiz, byte zachratr, out IntPtr zahfont)
        {
            zahfont = IntPtr.Zero;
            FWApswGDI fwa = ((FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw);

            if ((fwa.fwsfntf3 & 0x02) == 0)
            {
                return 28;
            }

            if (zachrsiz == 0 && zachratr == 1)
            {
                zahfont = fwa.fwshg120;
            }
            else if (zachrsiz == 0 && zachratr == 2)
            {
                zahfont = fwa.fwshg070;
            }
            else if (30 <= zachrsiz && zachrsiz <= 44)
            {
                zahfont = fwa.fwshg035;
            }
            else if (45 <= zachrsiz && zachrsiz <= 52)
            {
                zahfont = fwa.fwshg045;
            }
            else if (53 <= zachrsiz && zachrsiz <= 59)
            {
                zahfont = fwa.fwshg053;
            }
            else if (60 <= zachrsiz && zachrsiz <= 69)
            {
                zahfont = fwa.fwshg060;
            }
            else if (70 <= zachrsiz && zachrsiz <= 89)
            {
                zahfont = fwa.fwshg070;
            }
            else if (90 <= zachrsiz && zachrsiz <= 104)
            {
                zahfont = fwa.fwshg090;
            }
            else if (105 <= zachrsiz && zachrsiz <= 119)
            {
                zahfont = fwa.fwshg105;
            }
            else if (120 <= zachrsiz && zachrsiz <= 139)
            {
                zahfont = fwa.fwshg120;
            }
            else if (140 <= zachrsiz && zachrsiz <= 179)
            {
                zahfont = fwa.fwshg140;
            }
            else if (180 <= zachrsiz && zachrsiz <= 209)
            {
                zahfont = fwa.fwshg180;
            }
            else if (210 <= zachrsiz && zachrsiz <= 239)
            {
                zahfont = fwa.fwshg210;
            }
            else if (240 <= zachrsiz)
            {
                zahfont = fwa.fwshg240;
            }
            return 0;
        }

        /// <summary>
        /// Rotated Gothic version of yslctmnc. It needs bit 0x01 of fwsfntf3.
        /// </summary>
        private static Int32 yslcttgt(FMB1cm zafm1cma, ushort zachrsiz, byte zachratr, out IntPtr zahfont)
        {
            zahfont = IntPtr.Zero;
            FWApswGDI fwa = ((FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw);

            if ((fwa.fwsfntf3 & 0x01) == 0)
            {
                return 28;
            }

            if (zachrsiz == 0 && zachratr == 1)
            {
                zahfont = fwa.fwstg120;
            }
            else if (zachrsiz == 0 && zachratr == 2)
            {
                zahfont = fwa.fwstg070;
            }
            else if (30 <= zachrsiz && zachrsiz <= 44)
            {
                zahfont = fwa.fwstg035;
            }
            else if (45 <= zachrsiz && zachrsiz <= 52)
            {
                zahfont = fwa.fwstg045;
            }
            else if (53 <= zachrsiz && zachrsiz <= 59)
            {
                zahfont = fwa.fwstg053;
            }
            else if (60 <= zachrsiz && zachrsiz <= 69)
            {
                zahfont = fwa.fwstg060;
            }
            else if (70 <= zachrsiz && zachrsiz <= 89)
            {
                zahfont = fwa.fwstg070;
            }
            else if (90 <= zachrsiz && zachrsiz <= 104)
            {
                zahfont = fwa.fwstg090;
            }
            else if (105 <= zachrsiz && zachrsiz <= 119)
            {
                zahfont = fwa.fwstg105;
            }
            else if (120 <= zachrsiz && zachrsiz <= 139)
            {
                zahfont = fwa.fwstg120;
            }
            else if (140 <= zachrsiz && zachrsiz <= 179)
            {
                zahfont = fwa.fwstg140;
            }
            else if (180 <= zachrsiz && zachrsiz <= 209)
            {
                zahfont = fwa.fwstg180;
            }
            else if (210 <= zachrsiz && zachrsiz <= 239)
            {
                zahfont = fwa.fwstg210;
            }
            else if (240 <= zachrsiz)
            {
                zahfont = fwa.fwstg240;
            }
            return 0;
        }

        /// <summary>
        /// Builds a font from a stored logical font list using the band size, zoom and
        /// magnification. A null list returns 28. The caller owns the new handle.
        /// </summary>
        internal static Int32 ycrtfont(FMB1cm zafm1cma, LOGFONT[] zalogfnt, ushort zachrsiz, byte zachratr, byte zazoom, byte zamagfn, out IntPtr zahfont)
        {
            Int32 dw_height, width;
            Int16 i, ssts;
            Int32 flag;
            FWApswGDI fwa = ((FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw);
            zahfont = IntPtr.Zero;

            if (zalogfnt == null)
            {
                return 28;
            }

            i = 0;
            flag = 0;
            width = 0;
            ssts = 0;
            if (zachrsiz == 0 && zachratr == 1)
            {
                // The size band is mapped to a fixed nominal size in 1/720 inch. Example: the
                // default half-width size 120 at 600 dpi gives -100.
                flag = -MulDiv(120, (int)fwa.fwsprdpi, 720);
            }
            else if (zachrsiz == 0 && zachratr == 2)
            {
                flag = -MulDiv(70, (int)fwa.fwsprdpi, 720);
            }
            else if (30 <= zachrsiz && zachrsiz <= 44)
            {
                flag = -MulDiv(35, (int)fwa.fwsprdpi, 720);
            }
            else if (45 <= zachrsiz && zachrsiz <= 52)
            {
                flag = -MulDiv(45, (int)fwa.fwsprdpi, 720);
            }
            else if (53 <= zachrsiz && zachrsiz <= 59)
            {
                flag = -MulDiv(53, (int)fwa.fwsprdpi, 720);
            }
            else if (60 <= zachrsiz && zachrsiz <= 69)
            {
                flag = -MulDiv(60, (int)fwa.fwsprdpi, 720);
            }
            else if (70 <= zachrsiz && zachrsiz <= 89)
            {
                flag = -MulDiv(70, (int)fwa.fwsprdpi, 720);
            }
            else if (90 <= zachrsiz && zachrsiz <= 104)
            {
                flag = -MulDiv(90, (int)fwa.fwsprdpi, 720);
            }
            else if (105 <= zachrsiz && zachrsiz <= 119)
            {
                flag = -MulDiv(105, (int)fwa.fwsprdpi, 720);
            }
            else if (120 <= zachrsiz && zachrsiz <= 139)
            {
                flag = -MulDiv(120, (int)fwa.fwsprdpi, 720);
            }
            else if (140 <= zachrsiz && zachrsiz <= 179)
            {
                flag = -MulDiv(140, (int)fwa.fwsprdpi, 720);
            }
            else if (180 <= zachrsiz && zachrsiz <= 209)
            {
                flag = -MulDiv(180, (int)fwa.fwsprdpi, 720);
            }
            else if (210 <= zachrsiz && zachrsiz <= 239)
            {
                flag = -MulDiv(210, (int)fwa.fwsprdpi, 720);
            }
            else if (240 <= zachrsiz)
            {
                flag = -MulDiv(240, (int)fwa.fwsprdpi, 720);
            }

            // Which list was passed decides scalability: the type bit for that face in fwsfntyp is
            // 1 for a scalable face and -1 otherwise.
            if (zalogfnt == fwa.fwsmlgft)
            {
                if ((fwa.fwsfntyp & 0x80) != 0)
                {
                    ssts = 1;
                }
                else
                {
                    ssts = -1;
                }
            }
            else if (zalogfnt == fwa.fwstmlgf)
            {
                if ((fwa.fwsfntyp & 0x40) != 0)
                {
                    ssts = 1;
                }
                else
                {
                    ssts = -1;
                }
            }
            else if (zalogfnt == fwa.fwsglgft)
            {
                if ((fwa.fwsfntyp & 0x20) != 0)
                {
                    ssts = 1;
                }
                else
                {
                    ssts = -1;
                }
            }
            else if (zalogfnt == fwa.fwstglgf)
            {
                if ((fwa.fwsfntyp & 0x10) != 0)
                {
                    ssts = 1;
                }
                else
                {
                    ssts = -1;
                }
            }

            if (ssts == 1)
            {
                // A scalable face takes the requested height directly, with width half of height.
                dw_height = flag;
                width = flag / 2;
            }
            else
            {
                // For a non-scalable face, the stored logical fonts are scanned in increasing
                // height. The scan stops at the first height larger than requested, at a
                // zero-height entry, or after 12 entries. It then steps back one, keeping the
                // largest stored size that does not exceed the request, or entry 0 when all are
                // larger.
                while (zalogfnt[i].lfHeight <= flag * -1 && (zalogfnt[i].lfHeight != 0 && i < 12))
                {
                    i++;
                }
                if (i > 0)
                {
                    i--;
                }

                dw_height = zalogfnt[i].lfHeight;
                width = zalogfnt[i].lfWidth;
            }
            // Half-size zoom halves the width before magnification.
            if (zazoom == 1)
            {
                width = width / 2;
            }
            // Magnification 1 doubles height, 2 doubles width and 3 doubles both. Other values
            // leave the size as it is.
            switch (zamagfn)
            {
                case 0:
                    break;
                case 1:
                    // Height doubling for magnification 1 is skipped when zoom is on, so that
                    // combination keeps the original height.
                    if (zazoom != 1)
                    {
                        dw_height = dw_height * 2;
                    }
                    break;
                case 2:
                    width = width * 2;
                    break;
                case 3:
                    width = width * 2;
                    dw_height = dw_height * 2;
                    break;
                default:
                    break;
            }

            zahfont = CreateFont(
                                    dw_height,
                                    width,
                                    zalogfnt[i].lfEscapement,
                                    zalogfnt[i].lfOrientation,
                                    zalogfnt[i].lfWeight,
                                    zalogfnt[i].lfItalic,
                                    zalogfnt[i].lfUnderline,
                                    zalogfnt[i].lfStrikeOut,
                                    zalogfnt[i].lfCharSet,
                                    zalogfnt[i].lfOutPrecision,
                                    zalogfnt[i].lfClipPrecision,
                                    zalogfnt[i].lfQuality,
                                    zalogfnt[i].lfPitchAndFamily,
                                    zalogfnt[i].lfFaceName
                                   );
            
            return 0;
        }

        /// <summary>
        /// Builds, or gets from cache, a scalable font using entry 0 of the list for every
        /// attribute except size. It returns 28 for a null list and -1 after a lock failure it has
        /// already reported.
        /// </summary>
        private static Int32 ycrtvfnt(ILI zaili, LOGFONT[] zalogfnt, ushort zachrsiz, byte zachratr, byte zazoom, byte zamagfn, byte zafontk, FMB1cm zafm1cma, out IntPtr zahfont)
        {
            Int32 nrc, dw_height, width, r;
            Int32 dw_height_abs, dw_height_abs_bak;
            ushort i;
            byte fwkhsino;
            int zjerratf;
            System.Exception zjerresd;
            FWApswGDI fwa = ((FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw);

            nrc = 0;
            i = 0;
            zjerratf = 0;
            dw_height = 0;
            dw_height_abs = 0;
            dw_height_abs_bak = 0;
            fwkhsino = 0;
            zahfont = IntPtr.Zero;
            zjerresd = null;

            if (zalogfnt == null)
            {
                return 28;
            }

            r = 0;
            // A size of 0 means the default: 120 for half-width attribute 1 and 70 otherwise. The
            // cache key then uses the real size.
            if (zachrsiz == 0)
            {
                if (zachratr == 1)
                {
                    zachrsiz = 120;
                }
                else
                {
                    zachrsiz = 70;
                }
            }

            //* フォント管理情報を作成しない場合 
            if (((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfontf == -1)
            {
                switch (zafontk)
                {
                    case 1:
                        // 縦書き明朝文字の場合
                        if (zamagfn == 0)
                        {
                            if (zazoom != 1)
                            {
                                // Form codes: bit 0x04 is set when zoom is off, and the low two
                                // bits carry the magnification 0 to 3. The face group adds 0x00
                                // for the upright base face, 0x08 for the rotated base face, 0x10
                                // for upright Gothic and 0x18 for rotated Gothic.
                                fwkhsino = 0x0C;
                            }
                            else
                            {
                                fwkhsino = 0x08;
                            }
                        }
                        else if (zamagfn == 1)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x0D;
                            }
                            else
                            {
                                fwkhsino = 0x09;
                            }
                        }
                        else if (zamagfn == 2)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x0E;
                            }
                            else
                            {
                                fwkhsino = 0x0A;
                            }
                        }
                        else if (zamagfn == 3)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x0F;
                            }
                            else
                            {
                                fwkhsino = 0x0B;
                            }
                        }
                        break;
                    case 0:
                        // 明朝文字の場合
                        if (zamagfn == 0)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x04;
                            }
                            else
                            {
                                fwkhsino = 0x00;
                            }

                        }
                        else if (zamagfn == 1)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x05;
                            }
                            else
                            {
                                fwkhsino = 0x01;
                            }
                        }
                        else if (zamagfn == 2)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x06;
                            }
                            else
                            {
                                fwkhsino = 0x02;
                            }
                        }
                        else if (zamagfn == 3)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x07;
                            }
                            else
                            {
                                fwkhsino = 0x03;
                            }
                        }
                        break;
                    case 3:
                        // 縦書きゴシック文字の場合
                        if (zamagfn == 0)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x1C;
                            }
                            else
                            {
                                fwkhsino = 0x18;
                            }
                        }
                        else if (zamagfn == 1)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x1D;
                            }
                            else
                            {
                                fwkhsino = 0x19;
                            }
                        }
                        else if (zamagfn == 2)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x1E;
                            }
                            else
                            {
                                fwkhsino = 0x1A;
                            }
                        }
                        else if (zamagfn == 3)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x1F;
                            }
                            else
                            {
                                fwkhsino = 0x1B;
                            }
                        }
                        break;
                    case 2:
                        // ゴシック文字の場合
                        if (zamagfn == 0)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x14;
                            }
                            else
                            {
                                fwkhsino = 0x10;
                            }
                        }
                        else if (zamagfn == 1)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x15;
                            }
                            else
                            {
                                fwkhsino = 0x11;
                            }
                        }
                        else if (zamagfn == 2)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x16;
                            }
                            else
                            {
                                fwkhsino = 0x12;
                            }
                        }
                        else if (zamagfn == 3)
                        {
                            if (zazoom != 1)
                            {
                                fwkhsino = 0x17;
                            }
                            else
                            {
                                fwkhsino = 0x13;
                            }
                        }
                        break;
                }
                r = 0;

                // 排他開始
                zjerratf = StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, 2, 34, out zjerresd);
                // -2 means a sync error and carries an exception. -1 means a lock timeout. Both
                // are reported as I/O errors and return -1, which the callers pass straight up.
                if (zjerratf < 0)
                {
                    if (zjerratf == -2)
                    {

                        FileCommon.IOerror(zaili.ILIRCBA, zafm1cma, "THREAD_SYNC ERROR I-O");
                        zafm1cma.fm1excep = zjerresd;
                        zafm1cma.fm1insch = zjerresd.Message;
                    }
                    else
                    {
                        if (zjerratf == -1)
                        {

                            FileCommon.IOerror(zaili.ILIRCBA, zafm1cma, "THREAD_SYNC TIMEOUT I-O");
                        }
                    }
                    return -1;
                }

                try
                {
                    for (i = 0; ((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfonta.zgfontn > i; i++)
                    {
                        if (((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfonta.zgfonte[i].zgfsize == zachrsiz &&
                             ((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfonta.zgfonte[i].zgfform == fwkhsino)
                        {
                            zahfont = ((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfonta.zgfonte[i].zgfhndl;
                            break;
                        }
                    }

                    if (zahfont == IntPtr.Zero)
                    {
                        // Character height at 1/720 inch per unit. Example: size 70 at 600 dpi
                        // gives MulDiv(70, 600, 720) = 58, so the height is -58 and the width
                        // before zoom and magnification is -29.
                        dw_height = dw_height_abs = -MulDiv(zachrsiz, (int)fwa.fwsprdpi, 720);
                        dw_height_abs_bak = dw_height_abs / 2;
                        width = dw_height_abs_bak;

                        if (zazoom == 1)
                        {
                            width = width / 2;
                        }

                        switch (zamagfn)
                        {
                            case 0:
                                break;
                            case 1:
                                dw_height_abs = dw_height_abs * 2;
                                break;
                            case 2:
                                width = width * 2;
                                break;
                            case 3:
                                width = width * 2;
                                dw_height_abs = dw_height_abs * 2;
                                break;
                            default:
                                break;
                        }

                        zahfont = CreateFont(
                                                dw_height_abs,
                                                width,
                                                zalogfnt[r].lfEscapement,
                                                zalogfnt[r].lfOrientation,
                                                zalogfnt[r].lfWeight,
                                                zalogfnt[r].lfItalic,
                                                zalogfnt[r].lfUnderline,
                                                zalogfnt[r].lfStrikeOut,
                                                zalogfnt[r].lfCharSet,
                                                zalogfnt[r].lfOutPrecision,
                                                zalogfnt[r].lfClipPrecision,
                                                zalogfnt[r].lfQuality,
                                                zalogfnt[r].lfPitchAndFamily,
                                                zalogfnt[r].lfFaceName
                                               );

                        ((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfonta.zgfonte[((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfonta.zgfontn].zgfsize = zachrsiz;
                        ((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfonta.zgfonte[((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfonta.zgfontn].zgfform = fwkhsino;
                        ((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfonta.zgfonte[((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfonta.zgfontn].zgfhndl = zahfont;

                        ((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgfonta.zgfontn++;
                    }
                }
                finally
                {
                    // 排他解除
                    zjerratf = StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, 4, 34, out zjerresd);
                }
            }
            //* 	デバイス・ドライバでフォントを作成する場合 
            else
            {
                dw_height = dw_height_abs = -MulDiv(zachrsiz, (int)fwa.fwsprdpi, 720);
                dw_height_abs_bak = dw_height_abs / 2;
                width = dw_height_abs_bak;

                if (zazoom == 1)
                {
                    width = width / 2;
                }

                switch (zamagfn)
                {
                    case 0:
                        break;
                    case 1:
                        dw_height_abs = dw_height_abs * 2;
                        break;
                    case 2:
                        width = width * 2;
                        break;
                    case 3:
                        width = width * 2;
                        dw_height_abs = dw_height_abs * 2;
                        break;
                    default:
                        break;
                }

                zahfont = CreateFont(
                                        dw_height_abs,
                                        width,
                                        zalogfnt[r].lfEscapement,
                                        zalogfnt[r].lfOrientation,
                                        zalogfnt[r].lfWeight,
                                        zalogfnt[r].lfItalic,
                                        zalogfnt[r].lfUnderline,
                                        zalogfnt[r].lfStrikeOut,
                                        zalogfnt[r].lfCharSet,
                                        zalogfnt[r].lfOutPrecision,
                                        zalogfnt[r].lfClipPrecision,
                                        zalogfnt[r].lfQuality,
                                        zalogfnt[r].lfPitchAndFamily,
                                        zalogfnt[r].lfFaceName
                                       );
            }
            if (nrc != 0)
            {
                return nrc;
            }
            // A failed lock release is reported the same way as a failed lock take.
            if (zjerratf < 0)
            {
                if (zjerratf == -2)
                {

                    FileCommon.IOerror(zaili.ILIRCBA, zafm1cma, "THREAD_SYNC ERROR I-O");
                    zafm1cma.fm1excep = zjerresd;
                    zafm1cma.fm1insch = zjerresd.Message;

                }
                else
                {
                    if (zjerratf == -1)
                    {

                        FileCommon.IOerror(zaili.ILIRCBA, zafm1cma, "THREAD_SYNC TIMEOUT I-O");
                    }
                }
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Builds a font named by the font table entry FONT-nnn for this item's font number. It
        /// falls back to the system faces when no name is set. zafntkbn tells the kind of the font
        /// got: 0 for one built here, else ZCVCTLFT or ZCDEVCFT as for the system face used.
        /// </summary>
        private static Int32 ycrtdynf(ILI zaili, FMB1cm zafm1cma, ECPMDTBL zaprtmda, out IntPtr zahfont, out sbyte zafntkbn)
        {
            Int32 nrc, lfHeight, lfWidth, charsize;
            string unfwrkar, strtwrk, stylwrk;
            bool setsize;
            FWApswGDI fwa = ((FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw);
            ZSLPARAM lParam = new ZSLPARAM();
            zahfont = IntPtr.Zero;
            zafntkbn = 0;
            strtwrk = null;

            // 文字サイズの指定
            if (zaprtmda.pmchrsiz == -1)
            {
                //*  0.1mm単位指定がなくビッグフォント指定で文字指定が唐匡体（９）の場合 
                if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x80) != 0)
                {
                    if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x70) == 0x00)
                    {
                        // 唐匡体（９）
                        charsize = 120;
                    }
                    else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x70) == 0x40)
                    {
                        // 明朝（１０）
                        charsize = 120;
                    }
                    else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x70) == 0x20)
                    {
                        // 方正ゴシック
                        charsize = 90;
                    }
                    else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zgmocsdf & 0x70) == 0x10)
                    {
                        // ゴシック（１０）
                        charsize = 105;
                    }
                    else
                    {
                        // 唐匡体（９）
                        charsize = 120;
                    }
                }
                //*  0.1mm単位指定がなくビッグフォント指定がない場合 
                else
                {
                    if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz
                         & 0x80) != 0)
                    {
                        //* 文字指定 (10cpi) 71.43
                        charsize = 70;
                    }
                    else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz
                              & 0x40) != 0)
                    {
                        //* 文字指定 (12cpi) 96.0
                        charsize = 96;
                    }
                    else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz
                              & 0x20) != 0)
                    {
                        //* 文字指定 (13.7cpi) 105.46
                        charsize = 105;
                    }
                    else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz
                              & 0x10) != 0)
                    {
                        //* 文字指定 (16cpi) 108.0
                        charsize = 108;
                    }
                    else
                    {
                        //* 文字指定 (10cpi) 71.43
                        charsize = 70;
                    }
                }

                //* 文字サイズの指定あり
            }
            else if ((zaprtmda.pmchrsiz != 0))
            {
                charsize = zaprtmda.pmchrsiz;

                //* 文字ピッチの指定あり
            }
            else if (zaprtmda.pmchrpic != 0)
            {
                // A pitch only is turned into a size and capped at 3000. Example: pitch 600 gives
                // 120, and pitch 20 gives 3600, capped to 3000.
                charsize = 72000 / zaprtmda.pmchrpic;
                if (charsize > 3000)
                {
                    charsize = 3000;
                }
                //* 属性が半角だったら
            }
            else if (zaprtmda.pmchratr == 1)
            {
                //*  印刷属性に半角指定あり
                charsize = 120;
                //* 属性が全角だったら
            }
            else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz & 0x80) != 0)
            {
                charsize = 70; //* 文字指定 (10cpi) 71.43
            }
            else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz & 0x40) != 0)
            {
                charsize = 96; //* 文字指定 (12cpi) 96.0
            }
            else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz & 0x20) != 0)
            {
                charsize = 105; //* 文字指定 (13.7cpi) 105.46
            }
            else if ((((PGDI)zaili.ILIRCBA.RCBWPCBA.PCBGPGDI).zganksiz & 0x10) != 0)
            {
                charsize = 108; //* 文字指定 (16cpi) 108.0
            }
            else
            {
                charsize = 70; //* 文字指定 (10cpi) 71.43
            }


            //* 印刷属性 - フォント番号からフォント名を取得
            unfwrkar = null;
            if (fwa.fwsfnttl > 0)
            {
                strtwrk = "FONT-" + zaprtmda.pmfontnn.ToString("d3");
                nrc = 0;
                //       3  印刷属性の取得
                nrc = COBOLEnvironment.JMP1GPPS(zaili.ILIRCBA.RCBWPCBA, strtwrk, "FontName", out unfwrkar, fwa.fwsfnttb, 3);
            }
            else
            {
                nrc = -2;
            }
            // A name length of 1 to 32 is a valid name. For angle 90 an at sign prefix selects the
            // vertical form of the face.
            if (0 < nrc && nrc <= 32)
            {
                if (zaprtmda.pmchrang == 90)
                {
                    //* 縦書きフォント名とする
                    unfwrkar = "@" + unfwrkar.Substring(0, nrc);
                }
                nrc = 0;

                CallBack lpEnum = new CallBack(JMP5EFP1);

                // The callback keeps the last enumerated logical font and its type. A non-zero
                // result is treated as the face not being found.
                nrc = EnumFonts(fwa.fwshdc, unfwrkar, lpEnum, ref lParam);
                if (nrc != 0)
                {
                    return 28;
                }

                // The size is set unless the face is a TrueType face (0x04) or is both raster
                // (0x01) and device (0x02). In those two cases the enumerated size is kept.
                setsize = (lParam.zsfnttyp & 0x04) != 0 ||
                          (lParam.zsfnttyp & 0x02) == 0 ||
                          (lParam.zsfnttyp & 0x01) == 0;
            }
            else
            {
                // 0, -2 and -4 mean no name is configured. The base face is then used, upright or
                // rotated by angle, with that face's own create or select rule.
                if ((nrc == 0) || (nrc == -2) || (nrc == -4))
                {
                    // 印刷属性の取得に失敗
                    //  -> 指定されていれば属性を無視してシステムフォントを割り当てる
                    // フォント明細が指定されていない
                    if (zaprtmda.pmchrang == 0)
                    {
                        if ((fwa.fwsfntyp & 0x80) != 0)
                        {
                            zafntkbn = (sbyte)ZCVCTLFT;
                            nrc = ycrtvfnt(zaili, fwa.fwsmlgft,
                                               (ushort)charsize, zaprtmda.pmchratr,
                                               zaprtmda.pmchrzom, zaprtmda.pmchrmag,
                                               ZCYMINCH, zafm1cma, out zahfont);
                        }
                        else
                        {
                            zafntkbn = (sbyte)ZCDEVCFT;
                            if ((zaprtmda.pmchrzom == 0) && (zaprtmda.pmchrmag == 0))
                            {
                                nrc = yslctmnc(zafm1cma, (ushort)charsize, zaprtmda.pmchratr, out zahfont);
                            }
                            else
                            {
                                nrc = ycrtfont(zafm1cma, fwa.fwsmlgft, (ushort)charsize,
                                        zaprtmda.pmchratr, zaprtmda.pmchrzom, zaprtmda.pmchrmag, out zahfont);
                            }
                        }
                    }
                    else
                    {
                        if ((fwa.fwsfntyp & 0x40) != 0)
                        {
                            zafntkbn = (sbyte)ZCVCTLFT;
                            nrc = ycrtvfnt(zaili, fwa.fwstmlgf, (ushort)charsize, zaprtmda.pmchratr, zaprtmda.pmchrzom,
                                              zaprtmda.pmchrmag, ZCTMINCH, zafm1cma, out zahfont);
                        }
                        else
                        {
                            zafntkbn = (sbyte)ZCDEVCFT;
                            if ((zaprtmda.pmchrzom == 0) && (zaprtmda.pmchrmag == 0))
                            {
                                nrc = yslcttmn(zafm1cma, (ushort)charsize, zaprtmda.pmchratr, out zahfont);
                            }
                            else
                            {
                                nrc = ycrtfont(zafm1cma, fwa.fwstmlgf, (ushort)charsize, zaprtmda.pmchratr, zaprtmda.pmchrzom, zaprtmda.pmchrmag, out zahfont);
                            }
                        }
                    }
                    return nrc;
                }
                else
                {
                    /* 印刷属性の取得失敗（フォント名の指定が不正） */
                    if (nrc > 32 || nrc == -3 || nrc == -1)
                    {
                        return 28;
                    }
                }
                setsize = true;
            }
            if (setsize)
            {
                // Logical height is negative, so GDI matches the character height. The size is in
                // 1/720 inch. Example: size 120 at 600 dpi gives -100, and width becomes -50.
                lfHeight = -MulDiv(charsize, (int)fwa.fwsprdpi, 720);
                lfWidth = lfHeight / 2;
                switch (zaprtmda.pmchrmag)
                {
                    case 0:
                        break;
                    case 1:
                        lfHeight = lfHeight * 2;
                        break;
                    case 2:
                        lfWidth = lfWidth * 2;
                        break;
                    case 3:
                        lfHeight = lfHeight * 2;
                        lfWidth = lfWidth * 2;
                        break;
                    default:
                        break;
                }

                /** 縮小処理をサポート **/

                if (zaprtmda.pmchrzom == 1)
                {
                    lfWidth = lfWidth / 2;
                }

                lParam.zslogfnt.lfHeight = lfHeight;
                lParam.zslogfnt.lfWidth = lfWidth;

                //      3  印刷属性の取得
                stylwrk = null;
                if (fwa.fwsfnttl > 0)
                {
                    nrc = 0;
                    nrc = COBOLEnvironment.JMP1GPPS(zaili.ILIRCBA.RCBWPCBA, strtwrk, "Style", out stylwrk, fwa.fwsfnttb, 3);
                }
                else
                {
                    nrc = -2;
                }
                if (nrc > 0)
                {
                    // The style is R, B, I, or IB or BI. Anything else returns 28. R keeps the
                    // enumerated weight and italic.
                    if (stylwrk[0] == 'R' && stylwrk.Length == 1)
                    {
                        // 標準スタイル
                    }
                    else if (stylwrk[0] == 'B' && stylwrk.Length == 1)
                    {
                        lParam.zslogfnt.lfWeight = FW_BOLD;
                        lParam.zslogfnt.lfItalic = 0;
                    }
                    else if ((stylwrk[0] == 'I' && stylwrk.Length == 1))
                    {
                        lParam.zslogfnt.lfWeight = FW_NORMAL;
                        lParam.zslogfnt.lfItalic = 1;
                    }
                    else if (((stylwrk[0] == 'I' && stylwrk[1] == 'B') && stylwrk.Length == 2) ||
                             ((stylwrk[0] == 'B' && stylwrk[1] == 'I') && stylwrk.Length == 2))
                    {
                        lParam.zslogfnt.lfWeight = FW_BOLD;
                        lParam.zslogfnt.lfItalic = 1;
                    }
                    else
                    {/* 印刷属性の取得失敗（スタイルの指定が不正）*/
                        return 28;
                    }
                }
                //* 印刷属性の取得失敗
                else if (nrc != 0 && nrc != -2 && nrc != -4)
                {
                    if (nrc == -3 || nrc == -1)
                    {
                        return 28;
                    }
                }
            }

            zahfont = IntPtr.Zero;
            // The enumerated font with the changes above is created. A zero handle is reported as
            // a GDI error 99.
            zahfont = CreateFontIndirect(lParam.zslogfnt);

            if (zahfont == IntPtr.Zero)
            {         
                ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "CreateFontIndirect";
                return 99;
            }
            return 0;
        }

        /// <summary>
        /// 一文字単位のＣＰＩ出力
        /// </summary>
        /// <param name="zafm1cma"></param>
        /// <param name="zareclen"></param>
        /// <param name="zachrcpi"></param>
        /// <param name="zachratr"></param>
        private static void ycompcpi(FMB1cm zafm1cma, Int32 zareclen, ushort zachrcpi, ushort zachratr)
        {
            Int32 i, ei;
            Int32 j, tmpdat;
            FWApswGDI fwa = ((FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw);
            //* CPI変更 
            if ((fwa.fwsprtfa.zgpichrn > 1) &&
                 (fwa.fwsprtfa.zgpibcpi != zachrcpi))
            {
                // Once a line has used more than one pitch, bit 0x80 of zgpimcpi is set. Column
                // numbering then restarts at 1 for every item, because a single column grid no
                // longer fits the line.
                fwa.fwsprtfa.zgpimcpi |= 0x80;
            }
            if ((fwa.fwsprtfa.zgpimcpi & 0x80) == 0)
            {
                i = (Int32)fwa.fwsprtfa.zgpichrn;
            }
            else
            {
                i = 1;
            }

            if (zachratr == 2)
            {
                //* 文字列の長さ分印刷
                j = i;
                for (; j <= zareclen + i - 1; j++)
                {
                    // Each width is the cumulative position of column j minus that of column j-1.
                    // Computing each column's absolute position keeps the rounding error from
                    // adding up along the line. Example: zachrcpi 1000 and fwspxdpi 600 give
                    // 720000/1000*600/7200 = 60 dots for each column.
                    tmpdat = (Int32)(j * 720000 / zachrcpi * (long)fwa.fwspxdpi / 7200L);
                    fwa.fwspicha[j - i] = (Int32)(tmpdat - (j - 1) * 720000 / zachrcpi * (long)fwa.fwspxdpi / 7200L);
                }
            } //* 半角の場合は２倍
            else
            {
                ei = 0;
                j = i;
                for (; j <= zareclen / 2 + i - 1; j++)
                {
                    // A half-width byte pair shares one column: the first byte gets the whole
                    // column width and the second gets 0, so the pair advances by exactly one
                    // column.
                    tmpdat = (Int32)(j * 720000 / zachrcpi * (long)fwa.fwspxdpi / 7200L); //* 直接計算を行うと誤差が発生する
                    fwa.fwspicha[ei] = (Int32)(tmpdat - (j - 1) * 720000 / zachrcpi * (long)fwa.fwspxdpi / 7200L);
                    fwa.fwspicha[ei + 1] = 0;
                    ei += 2;
                }
            }

            //* 現在の位置を更新

            if (zachratr == 2)
            {
                // 全角の場合
                fwa.fwsprtfa.zgpichrn = fwa.fwsprtfa.zgpichrn + (uint)zareclen;
            }
            else
            {
                // For half-width data, two bytes count as one column, so the column counter
                // advances by half the byte length. An odd length drops the last byte from the
                // count.
                fwa.fwsprtfa.zgpichrn = fwa.fwsprtfa.zgpichrn + (uint)zareclen / 2;
            }

            fwa.fwsprtfa.zgpibcpi = zachrcpi;
        }

        /// <summary>
        /// Emits one empty page. Both calls must succeed, otherwise it returns -1.
        /// </summary>
        private static Int32 yadvpage(IntPtr zahdc)
        {
            Int32 nrc;

            nrc = StartPage(zahdc);
            if (nrc < 0)
            {
                return -1;
            }
            nrc = EndPage(zahdc);
            if (nrc < 0)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Shared with the enumeration callback: the type of the last enumerated font and its
        /// logical font.
        /// </summary>
        public struct ZSLPARAM
        {
            internal Int32 zsfnttyp;
            internal LOGFONT zslogfnt;
        }

        /// <summary>
        /// Font enumeration callback that records face availability and stored sizes. fwsfnccd
        /// picks the phase: 0 checks face names, and 4, 8, 12 and 16 store fonts for the four
        /// faces. It returns 1 to continue enumeration and 0 to stop.
        /// </summary>
        internal static Int32 JMP5ENUM(LOGFONT zalogfnt,  TEXTMETRIC zatxtmet, Int32 zafnttyp, ref Enumpsw zafwaa)
        {
            uint i;
            LOGFONT[] zalgftb;
            Int32 zablcnt = 0;
            Int32 num;
            // Type bit 0x01 (raster) keeps up to 12 sizes per face. Any other type keeps a single
            // scalable logical font.
            if ((zafnttyp & 0x01) != 0)
            {
                zalgftb = new LOGFONT[12];
                num = zafwaa.fwsfnccd;
                switch (num)
                {
                    case 0:
                        if ((zafwaa.fwsfntyp & 0x08) != 0)
                        {
                            if (zalogfnt.lfFaceName == zafwaa.fwsufnt1)
                            {
                                zafwaa.fwsfntf3 |= 0x80;
                            }
                            if (zalogfnt.lfFaceName == zafwaa.fwsufnt2)
                            {
                                zafwaa.fwsfntf3 |= 0x40;
                            }
                            if (zalogfnt.lfFaceName == zafwaa.fwsufnt3)
                            {
                                zafwaa.fwsfntf3 |= 0x20;
                            }
                            if (zalogfnt.lfFaceName == zafwaa.fwsufnt4)
                            {
                                zafwaa.fwsfntf3 |= 0x10;
                            }
                        }
                        // Bit 0x80 of fwsflag3 only looks for Courier New. Otherwise the built-in
                        // Japanese face names are checked, and the first match wins.
                        if ((zafwaa.fwsflag3 & 0x80) != 0)
                        {
                            if (zalogfnt.lfFaceName == zscourie)
                            {
                                zafwaa.fwsflag2 |= 0x40;
                            }
                        }
                        else
                        {
                            if (zalogfnt.lfFaceName == zsmincho)
                            {
                                zafwaa.fwsfntfg |= 0x80;
                            }
                            else if (zalogfnt.lfFaceName == zstminch)
                            {
                                zafwaa.fwsfntfg |= 0x40;
                            }
                            else if (zalogfnt.lfFaceName == zsgothic)
                            {
                                zafwaa.fwsfntfg |= 0x20;
                            }
                            else if (zalogfnt.lfFaceName == zstgothi)
                            {
                                zafwaa.fwsfntfg |= 0x10;
                            }
                            else if (zalogfnt.lfFaceName == zsminc31)
                            {
                                zafwaa.fwsfntf2 |= 0x08;
                            }
                            else if (zalogfnt.lfFaceName == zstmin31)
                            {
                                zafwaa.fwsfntf2 |= 0x04;
                            }
                        }
                        return 1;
                    case 4:
                        zafwaa.fwsfntyp = (byte)(zafwaa.fwsfntyp & ~0x80);
                        // All stored sizes of one face must come from the same font type. A
                        // different type sets bit 0x80 of fwsflag2 and stops enumeration.
                        if ((zafwaa.fwsmlgftcnt != 0) && (zafwaa.fwsftype != zafnttyp))
                        {
                            zafwaa.fwsflag2 |= 0x80;
                            return 0;
                        }
                        else
                        {
                            zafwaa.fwsftype = zafnttyp;
                            zalgftb[zablcnt] = zafwaa.fwsmlgft01;
                            zalgftb[zablcnt++] = zafwaa.fwsmlgft02;
                            zalgftb[zablcnt++] = zafwaa.fwsmlgft03;
                            zalgftb[zablcnt++] = zafwaa.fwsmlgft04;
                            zalgftb[zablcnt++] = zafwaa.fwsmlgft05;
                            zalgftb[zablcnt++] = zafwaa.fwsmlgft06;
                            zalgftb[zablcnt++] = zafwaa.fwsmlgft07;
                            zalgftb[zablcnt++] = zafwaa.fwsmlgft08;
                            zalgftb[zablcnt++] = zafwaa.fwsmlgft09;
                            zalgftb[zablcnt++] = zafwaa.fwsmlgft10;
                            zalgftb[zablcnt++] = zafwaa.fwsmlgft11;
                            zalgftb[zablcnt++] = zafwaa.fwsmlgft12;
                            i = 0;
                            for (var ecpm1 = 0; zalgftb[ecpm1].lfHeight != 0
                            && i < 12;
                            ecpm1++, i++)
                            {
                                // A height already stored is skipped, so each size is kept once.
                                if (zalogfnt.lfHeight == zalgftb[ecpm1].lfHeight)
                                {
                                    return 1;
                                }
                            }
                            // A full table of 12 stops enumeration with 99.
                            if (i > 11)
                            {
                                return 99;
                            }
                            zafwaa.fwsmlgftcnt++;
                            num = zafwaa.fwsmlgftcnt;
                            switch (num)
                            {
                                case 1:
                                    zafwaa.fwsmlgft01 = zalogfnt;
                                    break;
                                case 2:
                                    zafwaa.fwsmlgft02 = zalogfnt;
                                    break;
                                case 3:
                                    zafwaa.fwsmlgft03 = zalogfnt;
                                    break;
                                case 4:
                                    zafwaa.fwsmlgft04 = zalogfnt;
                                    break;
                                case 5:
                                    zafwaa.fwsmlgft05 = zalogfnt;
                                    break;
                                case 6:
                                    zafwaa.fwsmlgft06 = zalogfnt;
                                    break;
                                case 7:
                                    zafwaa.fwsmlgft07 = zalogfnt;
                                    break;
                                case 8:
                                    zafwaa.fwsmlgft08 = zalogfnt;
                                    break;
                                case 9:
                                    zafwaa.fwsmlgft09 = zalogfnt;
                                    break;
                                case 10:
                                    zafwaa.fwsmlgft10 = zalogfnt;
                                    break;
                                case 11:
                                    zafwaa.fwsmlgft11 = zalogfnt;
                                    break;
                                case 12:
                                    zafwaa.fwsmlgft12 = zalogfnt;
                                    break;
                            }
                            return 1;
                        }
                    case 8:
                        zafwaa.fwsfntyp = (byte)(zafwaa.fwsfntyp & ~0x40);
                        if ((zafwaa.fwstmlgfcnt != 0) && (zafwaa.fwsftype != zafnttyp))
                        {
                            zafwaa.fwsflag2 |= 0x80;
                            return 0;
                        }
                        else
                        {
                            zafwaa.fwsftype = zafnttyp;
                            zalgftb[zablcnt] = zafwaa.fwstmlgf01;
                            zalgftb[zablcnt++] = zafwaa.fwstmlgf02;
                            zalgftb[zablcnt++] = zafwaa.fwstmlgf03;
                            zalgftb[zablcnt++] = zafwaa.fwstmlgf04;
                            zalgftb[zablcnt++] = zafwaa.fwstmlgf05;
                            zalgftb[zablcnt++] = zafwaa.fwstmlgf06;
                            zalgftb[zablcnt++] = zafwaa.fwstmlgf07;
                            zalgftb[zablcnt++] = zafwaa.fwstmlgf08;
                            zalgftb[zablcnt++] = zafwaa.fwstmlgf09;
                            zalgftb[zablcnt++] = zafwaa.fwstmlgf10;
                            zalgftb[zablcnt++] = zafwaa.fwstmlgf11;
                            zalgftb[zablcnt++] = zafwaa.fwstmlgf12;
                            i = 0;
                            for (var ecpm1= 0; zalgftb[ecpm1].lfHeight != 0 && i < 12; ecpm1++, i++)
                            {
                                if (zalogfnt.lfHeight == zalgftb[ecpm1].lfHeight)
                                {
                                    return 1;
                                }
                            }
                            if (i > 11)
                            {
                                return 99;
                            }
                            zafwaa.fwstmlgfcnt++;
                            num = zafwaa.fwstmlgfcnt;
                            switch (num)
                            {
                                case 1:
                                    zafwaa.fwstmlgf01 = zalogfnt;
                                    break;
                                case 2:
                                    zafwaa.fwstmlgf02 = zalogfnt;
                                    break;
                                case 3:
                                    zafwaa.fwstmlgf03 = zalogfnt;
                                    break;
                                case 4:
                                    zafwaa.fwstmlgf04 = zalogfnt;
                                    break;
                                case 5:
                                    zafwaa.fwstmlgf05 = zalogfnt;
                                    break;
                                case 6:
                                    zafwaa.fwstmlgf06 = zalogfnt;
                                    break;
                                case 7:
                                    zafwaa.fwstmlgf07 = zalogfnt;
                                    break;
                                case 8:
                                    zafwaa.fwstmlgf08 = zalogfnt;
                                    break;
                                case 9:
                                    zafwaa.fwstmlgf09 = zalogfnt;
                                    break;
                                case 10:
                                    zafwaa.fwstmlgf10 = zalogfnt;
                                    break;
                                case 11:
                                    zafwaa.fwstmlgf11 = zalogfnt;
                                    break;
                                case 12:
                                    zafwaa.fwstmlgf12 = zalogfnt;
                                    break;
                            }
                            return 1;
                        }
                    case 12:
                        zafwaa.fwsfntyp = (byte)(zafwaa.fwsfntyp & ~0x20);
                        if ((zafwaa.fwsglgftcnt != 0) && (zafwaa.fwsftype != zafnttyp))
                        {
                            zafwaa.fwsflag2 |= 0x80;
                            return 0;
                        }
                        else
                        {
                            zafwaa.fwsftype = zafnttyp;
                            zalgftb[zablcnt] = zafwaa.fwsglgft01;
                            zalgftb[zablcnt++] = zafwaa.fwsglgft02;
                            zalgftb[zablcnt++] = zafwaa.fwsglgft03;
                            zalgftb[zablcnt++] = zafwaa.fwsglgft04;
                            zalgftb[zablcnt++] = zafwaa.fwsglgft05;
                            zalgftb[zablcnt++] = zafwaa.fwsglgft06;
                            zalgftb[zablcnt++] = zafwaa.fwsglgft07;
                            zalgftb[zablcnt++] = zafwaa.fwsglgft08;
                            zalgftb[zablcnt++] = zafwaa.fwsglgft09;
                            zalgftb[zablcnt++] = zafwaa.fwsglgft10;
                            zalgftb[zablcnt++] = zafwaa.fwsglgft11;
                            zalgftb[zablcnt++] = zafwaa.fwsglgft12;
                            i = 0;
                            for (var ecpm1= 0; zalgftb[ecpm1].lfHeight != 0 && i < 12; ecpm1++, i++)
                            {
                                if (zalogfnt.lfHeight == zalgftb[ecpm1].lfHeight)
                                {
                                    return 1;
                                }
                            }
                            if (i > 11)
                            {
                                return 99;
                            }
                            zafwaa.fwsglgftcnt++;
                            num = zafwaa.fwsglgftcnt;
                            switch (num)
                            {
                                case 1:
                                    zafwaa.fwsglgft01 = zalogfnt;
                                    break;
                                case 2:
                                    zafwaa.fwsglgft02 = zalogfnt;
                                    break;
                                case 3:
                                    zafwaa.fwsglgft03 = zalogfnt;
                                    break;
                                case 4:
                                    zafwaa.fwsglgft04 = zalogfnt;
                                    break;
                                case 5:
                                    zafwaa.fwsglgft05 = zalogfnt;
                                    break;
                                case 6:
                                    zafwaa.fwsglgft06 = zalogfnt;
                                    break;
                                case 7:
                                    zafwaa.fwsglgft07 = zalogfnt;
                                    break;
                                case 8:
                                    zafwaa.fwsglgft08 = zalogfnt;
                                    break;
                                case 9:
                                    zafwaa.fwsglgft09 = zalogfnt;
                                    break;
                                case 10:
                                    zafwaa.fwsglgft10 = zalogfnt;
                                    break;
                                case 11:
                                    zafwaa.fwsglgft11 = zalogfnt;
                                    break;
                                case 12:
                                    zafwaa.fwsglgft12 = zalogfnt;
                                    break;
                            }
                            return 1;
                        }
                    case 16:
                        zafwaa.fwsfntyp = (byte)(zafwaa.fwsfntyp & ~0x10);
                        if ((zafwaa.fwstglgfcnt != 0) && (zafwaa.fwsftype != zafnttyp))
                        {
                            zafwaa.fwsflag2 |= 0x80;
                            return 0;
                        }
                        else
                        {
                            zafwaa.fwsftype = zafnttyp;
                            zalgftb[zablcnt] = zafwaa.fwstglgf01;
                            zalgftb[zablcnt++] = zafwaa.fwstglgf02;
                            zalgftb[zablcnt++] = zafwaa.fwstglgf03;
                            zalgftb[zablcnt++] = zafwaa.fwstglgf04;
                            zalgftb[zablcnt++] = zafwaa.fwstglgf05;
                            zalgftb[zablcnt++] = zafwaa.fwstglgf06;
                            zalgftb[zablcnt++] = zafwaa.fwstglgf07;
                            zalgftb[zablcnt++] = zafwaa.fwstglgf08;
                            zalgftb[zablcnt++] = zafwaa.fwstglgf09;
                            zalgftb[zablcnt++] = zafwaa.fwstglgf10;
                            zalgftb[zablcnt++] = zafwaa.fwstglgf11;
                            zalgftb[zablcnt++] = zafwaa.fwstglgf12;
                            i = 0;
                            for (var ecpm1= 0; zalgftb[ecpm1].lfHeight != 0 && i < 12; ecpm1++, i++)
                            {
                                if (zalogfnt.lfHeight == zalgftb[ecpm1].lfHeight)
                                {
                                    return 1;
                                }
                            }
                            if (i > 11)
                            {
                                return 99;
                            }
                            zafwaa.fwstglgfcnt++;
                            num = zafwaa.fwstglgfcnt;
                            switch (num)
                            {
                                case 1:
                                    zafwaa.fwstglgf01 = zalogfnt;
                                    break;
                                case 2:
                                    zafwaa.fwstglgf02 = zalogfnt;
                                    break;
                                case 3:
                                    zafwaa.fwstglgf03 = zalogfnt;
                                    break;
                                case 4:
                                    zafwaa.fwstglgf04 = zalogfnt;
                                    break;
                                case 5:
                                    zafwaa.fwstglgf05 = zalogfnt;
                                    break;
                                case 6:
                                    zafwaa.fwstglgf06 = zalogfnt;
                                    break;
                                case 7:
                                    zafwaa.fwstglgf07 = zalogfnt;
                                    break;
                                case 8:
                                    zafwaa.fwstglgf08 = zalogfnt;
                                    break;
                                case 9:
                                    zafwaa.fwstglgf09 = zalogfnt;
                                    break;
                                case 10:
                                    zafwaa.fwstglgf10 = zalogfnt;
                                    break;
                                case 11:
                                    zafwaa.fwstglgf11 = zalogfnt;
                                    break;
                                case 12:
                                    zafwaa.fwstglgf12 = zalogfnt;
                                    break;
                            }
                            return 1;
                        }
                }
            }
            else
            {
                num = zafwaa.fwsfnccd;
                switch (num)
                {
                    case 0:
                        if ((zafwaa.fwsfntyp & 0x08) != 0)
                        {
                            if (zalogfnt.lfFaceName == zafwaa.fwsufnt1)
                            {
                                zafwaa.fwsfntf3 |= 0x80;
                            }
                            if (zalogfnt.lfFaceName == zafwaa.fwsufnt2)
                            {
                                zafwaa.fwsfntf3 |= 0x40;
                            }
                            if (zalogfnt.lfFaceName == zafwaa.fwsufnt3)
                            {
                                zafwaa.fwsfntf3 |= 0x20;
                            }
                            if (zalogfnt.lfFaceName == zafwaa.fwsufnt4)
                            {
                                zafwaa.fwsfntf3 |= 0x10;
                            }
                        }
                        if ((zafwaa.fwsflag3 & 0x80) != 0)
                        {
                            if (zalogfnt.lfFaceName == zscourie)
                            {
                                zafwaa.fwsflag2 |= 0x40;
                            }
                        }
                        else
                        {
                            // This branch checks the second set of Japanese face names in
                            // fwsfntf2.
                            if (zalogfnt.lfFaceName == zsmsminc)
                            {
                                zafwaa.fwsfntf2 |= 0x80;
                            }
                            else if (zalogfnt.lfFaceName == zstmsmin)
                            {
                                zafwaa.fwsfntf2 |= 0x40;
                            }
                            else if (zalogfnt.lfFaceName == zsmsgoth)
                            {
                                zafwaa.fwsfntf2 |= 0x20;
                            }
                            else if (zalogfnt.lfFaceName == zstmsgot)
                            {
                                zafwaa.fwsfntf2 |= 0x10;
                            }
                        }
                        return 1;
                    case 4:
                        // For a scalable face the type bit is set and only one logical font is
                        // kept. Enumeration stops after the first match.
                        zafwaa.fwsfntyp |= 0x80;
                        if (zafwaa.fwsmlgfu == 0)
                        {
                            zafwaa.fwsmlgfu = 1;
                        }
                        else if (zafwaa.fwsftype != zafnttyp)
                        {
                            zafwaa.fwsflag2 |= 0x80;
                            return 0;
                        }
                        zafwaa.fwsftype = zafnttyp;
                        zafwaa.fwsmlgft = zalogfnt;
                        return 0;
                    case 8:
                        zafwaa.fwsfntyp |= 0x40;
                        if (zafwaa.fwstmlgu == 0)
                        {
                            zafwaa.fwstmlgu = 0;
                        }
                        else if (zafwaa.fwsftype != zafnttyp)
                        {
                            zafwaa.fwsflag2 |= 0x80;
                            return 0;
                        }
                        zafwaa.fwsftype = zafnttyp;
                        zafwaa.fwstmlgf = zalogfnt;
                        return 0;
                    case 12:
                        zafwaa.fwsfntyp |= 0x20;
                        if (zafwaa.fwsglgfu == 0)
                        {
                            zafwaa.fwsglgfu = 0;
                        }
                        else if (zafwaa.fwsftype != zafnttyp)
                        {
                            zafwaa.fwsflag2 |= 0x80;
                            return 0;
                        }
                        zafwaa.fwsftype = zafnttyp;
                        zafwaa.fwsglgft = zalogfnt;
                        return 0;
                    case 16:
                        zafwaa.fwsfntyp |= 0x10;
                        if (zafwaa.fwstglgu == 0)
                        {
                            zafwaa.fwstglgu = 0;
                        }
                        else if (zafwaa.fwsftype != zafnttyp)
                        {
                            zafwaa.fwsflag2 |= 0x80;
                            return 0;
                        }
                        zafwaa.fwsftype = zafnttyp;
                        zafwaa.fwstglgf = zalogfnt;
                        return 0;
                }
            }
            return 0;
        }

        public delegate Int32 CallBack(LOGFONT zalogfnt, TEXTMETRIC zatxtmet, Int32 zafnttyp, ref ZSLPARAM zalparam);

        /// <summary>
        /// EnumFonts callback for ycrtdynf. Returning 0 stops at the first font, so lParam holds
        /// that font.
        /// </summary>
        internal static Int32 JMP5EFP1(LOGFONT zalogfnt, TEXTMETRIC zatxtmet, Int32 zafnttyp, ref ZSLPARAM zalparam)
        {
            zalparam.zsfnttyp = zafnttyp;
            zalparam.zslogfnt = zalogfnt;
            return 0;
        }
    }
}
