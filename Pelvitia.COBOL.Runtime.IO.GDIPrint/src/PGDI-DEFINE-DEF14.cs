namespace Pelvitia.COBOL.Runtime.IO.GDIPrint
{
    using System;

    internal sealed class PGDI
    {
        internal sbyte zgfontf;
        internal byte zgunfont;
        internal byte zganksiz;
        internal byte zgmocsdf;
        internal ZGFONT zgfonta;
        internal IntPtr zgmpwpmh;

        // gfontf
        internal const byte ZCYESITM = (byte)0x80;

        // gfontf
        internal const byte ZCNONITM = (byte)0x40;

        // mocsftbl
        internal const byte ZC070PO = (byte)0x80; // 7 0ﾎﾟｲﾝﾄﾌｫﾝﾄの使用

        internal const byte ZC096PO = (byte)0x40; // 9.6 ﾎﾟｲﾝﾄﾌｫﾝﾄの使用

        internal const byte ZC105PO = (byte)0x20; // 10.5 ﾎﾟｲﾝﾄﾌｫﾝﾄの使用

        internal const byte ZC108PO = (byte)0x10; // 10.8 ﾎﾟｲﾝﾄﾌｫﾝﾄの使用

        // ocsmode
        internal const byte ZCMOCSDF = (byte)0x80; // ＭＯＣＳ設定による出力

        // ocsmode
        internal const byte ZCMODMSK = (byte)0x70; // 漢字制御モードマスク

        internal const byte ZCCBMODE = (byte)0x00; // ＣＯＢＯＬ漢字モード

        internal const byte ZCMODE_1 = (byte)0x40; // ｼｰｹﾝｽ  1 ﾓｰﾄﾞ

        internal const byte ZCMODE_2 = (byte)0x20; // ｼｰｹﾝｽ  2 ﾓｰﾄﾞ

        internal const byte ZCPCMODE = (byte)0x10; // PODC / PFCモード

        /// <summary>
        /// Result codes are spaced by 4 from 12 to 28, run consecutively from 96 to 102, and
        /// ZCSSYCER is the only negative one.
        /// </summary>
        internal const int ZCFLEND = 12;

        internal const int ZCDEPON = 16;

        internal const int ZCODERLN = 20;

        internal const int ZCCANCEL = 24;

        internal const int ZCNOFONT = 28;

        internal const int ZCFCBERR = 96;

        internal const int ZCFOVLER = 97;

        internal const int ZCGETMAN = 98;

        internal const int ZCWRTERR = 99;

        internal const int ZCOVLOAD = 100;

        internal const int ZCCNVERR = 101;

        internal const int ZCUNSPER = 102;

        internal const int ZCSSYCER = -1;

        internal PGDI()
        {
            return;
        }
    }

    internal sealed class ZGFONT
    {
        internal ZGFONT zgfbchn;
        internal ZGFONT zgffchn;
        internal int zgfontn;
        internal ZGFONTE[] zgfonte;

        // Number of zg_font_胴体
        internal const int ZCFONTN = 4096;

        // gfform
        internal const sbyte ZCFONTFR = 0x00; // fontdata is file-read ﾌｫﾝﾄ

        // gfform
        internal const sbyte ZCFONTSV = unchecked((sbyte)0xff); // fontdata is get-save ﾌｫﾝﾄ

        internal ZGFONT()
        {
            // Allocates all ZCFONTN (4096) entries up front; each is a value-type ZGFONTE, so
            // every slot starts with zgfsize 0, zgfform ZCFONTFR and a zero handle.
            this.zgfonte = new ZGFONTE[ZCFONTN];
        }

        internal struct ZGFONTE
        {
            internal ushort zgfsize;
            internal byte zgfform;
            internal IntPtr zgfhndl;
        }
    }

    internal sealed class ZGPRTINF
    {
        internal byte zgpibit1; // 印刷情報ビット１
        internal byte zgpibit2; // 印刷情報ビット２
        internal byte zgpibit3; // 印刷情報ビット３
        internal byte zgpibit4; // 印刷情報ビット４
        internal byte zgpimcpi; // ＰＲ記録時ＣＰＩ値
        internal byte zgpicmpt; // ３８４印刷時復帰位置退避
        internal ushort zgpibcpi; // バインドフォーム出力時固定値
        internal uint zgpichrn; // 文字制御機能装着時、印刷を実施する文字数
        internal uint zgpilcsv; // 用紙サイズ
        internal uint zgpiyosv; // 用紙方向
        internal uint zgpipcnt; // 部数
        internal ushort zgpicopy; // 連数
        internal string zgpidocn; // ドキュメント名
        internal string zgpiovln; // オーバーレイ名

        // gpibit1
        internal const byte ZCTXTALN = 0x80; // 右詰めフラグ         (1...ｵﾝﾗｲﾝﾛｰﾃﾞﾝｸﾞ)

        // gpibit1
        internal const byte ZCREMAKE = 0x40; // リメーク有無フラグ  (1...ﾘﾒｰｸ中)

        // gpibit1
        internal const byte ZCCNTLRC = 0x20; // 文字制御機能有無フラグ(1.....使用)

        // gpibit1
        internal const byte ZCDOCNAM = 0x10; // ドキュメント名情報有無(1.....設定)

        // gpibit1
        internal const byte ZCHPFOVL = 0x08; // ﾊﾟｽ解析時ｵｰﾊﾞｰﾚｲ検出 (1................検出)

        // gpibit2
        internal const byte ZCHOVLNS = 0x04; // ｵｰﾊﾞｰﾚｲ名有無情報   (1...............有)

        // gpibit2
        internal const byte ZCHOSCLS = 0x02; // ｵｰﾊﾞｰﾚｲ区切子使用   (1................使用)
        /// <summary>
        /// ZCSIDEBO uses bit 0x01, which overlaps the form-colour field and ZCNATNAL in the same
        /// byte.
        /// </summary>
        internal const byte ZCSIDEBO = 0x01; // 両面印刷情報         (1.............両面)
        #region zgpibit2

        /// <summary>
        /// These four values form a two-bit field in zgpibit2 covering bits 0x01 and 0x02; ZCCOBOL
        /// (0x03) sets both, so a single-bit test for ZCCOLOR or ZCMONO also matches it.
        /// </summary>
        internal const byte ZCAUTO = 0x00; // ﾌｫｰﾑ色種別    自動=　00
        internal const byte ZCCOLOR = 0x01; //                    カラー=01
        internal const byte ZCMONO = 0x02; //                    白黒=10
        internal const byte ZCCOBOL = 0x03;//                    COBOL制御=11

        #endregion

        // gpibit3
        internal const byte ZCNEWFRM = 0x80; // 新規ﾌｫｰﾑ作成指示      (1.....作成指示)

        // gpibit3
        internal const byte ZCBINDFR = 0x40; // ﾊﾞｲﾝﾄﾞﾌｫｰﾑ作成指示    (1.....作成指示)

        // gpibit3
        internal const byte ZCBINDBC = 0x20; // ﾊﾞｲﾝﾄﾞﾌｫｰﾑのCPI指　   (1.....有)

        // gpibit3
        internal const byte ZCMIXCPI = unchecked((byte)0x10); // ﾊﾞｲﾝﾄﾞﾌｫｰﾑのCPI混在  (1.....有)

        // gpibit4
        internal const byte ZCOLQLTY = 0x80; // [ｵｰﾊﾞｰﾚｲ ｸﾞﾚｰﾃｨｰｺｰﾄﾞ] (1低解像度/ｸﾞﾚｰ形式値が優先)

        // gpibit4
        internal const byte ZCOHTRPT = 0x40; // でおｰﾊﾞｰﾚｲ出力完了通知機能　  相対ページ ﾍﾟｰｼﾞ

        // gpibit4
        internal const byte ZCOVLOFS = 0x20; // オーバーレイ出力時有効フラグ

        // DBCS COMMON
        // gp*ibit2
        internal const byte ZCNATNAL = 0x01; // 国字／アスキー印刷種別  (1国字）

        internal const byte ZCANK = 0x02; // 国字／アスキー印刷種別  (1国字）

        /// <summary>
        /// ZCUCS2 shares bit 0x02 with ZCANK, so a test for one also matches the other.
        /// </summary>
        internal const byte ZCUCS2 = 0x02; // 国字／アスキー印刷種別  (1国字）

        // gpibit4
        internal const byte ZCHOPPER = (byte)0x80; // HOPPR固定ヘッダ出力可能情報

        internal ZGPRTINF()
        {
            // zgpicopy starts at 0, so callers must set a copy count before relying on it.
            this.zgpicopy = 0;
        }
    }

    /// <summary>
    /// Layout feeds native marshalling: two pointers, a ushort length, then rsv marshalled as
    /// exactly two chars; the array must hold at least two elements when marshalled.
    /// </summary>
    public struct FOPR_WORKPARA
    {
        internal IntPtr pwork;
        internal IntPtr nextpara;
        internal ushort length;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        internal char[] rsv;
    }
}
