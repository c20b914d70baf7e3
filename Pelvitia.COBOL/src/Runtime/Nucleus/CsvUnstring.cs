/*
 * Splits comma- or tab-separated text held in a COBOL sending item into a series of receiving
 * fields, in the way UNSTRING handles CSV data. JMP2UNST checks the start pointer and fills a
 * ZGUNST work area with the delimiter, sign and blank characters. It then walks the receiving
 * items and the rows of their CSV tables, one row per field. For each row, JMP2UNST_ydivdata cuts
 * the next field out of the remaining text and unquotes it into a work buffer. JMP2UNST_ysetdata
 * then edits that buffer into the receiving area as a numeric or alphanumeric item. The work area
 * goes by ref through both helpers and carries the remaining-text window between calls, and errors
 * go through JMP2UNST_ymessage, which may abend the run.
 */
using System;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Nucleus
{
	public sealed class CsvUnstring
	{
		/*******************************************************\
		*  プライベ－ト用定数                                   *
		\*******************************************************/
		const uint ZCBYFORM = (0x00000080);     /*バイト数編集指示のマークです。*/
		const uint ZCOVRFLW = (0x00000040);     /*オ－バ－フロ－指示のマークです。*/
		/// <summary>
		/// Negative codes stop the split loop in JMP2UNST at once, while ZCERROR coming back for a
		/// single field only marks the final result and splitting continues.
		/// </summary>
		const int ZCCNVERR = (-1);              /*変換エラ－を表すマークです。*/
		const int ZCNOTNUM = (-2);              /*数値でないことを表すマークです。*/
		const int ZCINVPTR = (-3);              /*操作数の表すエリアが範囲外になることを表すマークです。*/
		const int ZCREMAIN = (-4);              /*区切られるデ－タがあることを表すマークです。*/
		const int ZCSHORTL = (-5);              /*受領項目が短いことを表すマークです。*/
		const int ZCTRCDAT = 1;                 /*変換トレースの指示マークです。*/
		const int ZCBUFSIZ = 30;                /*メッセ－ジバッファのサイズです。*/
		const int LIABASP = 128;                /*空白のデ－タ出力時のコ－ド変換に関する指示マークです。*/
		const byte ZCCOMMA = (byte)',';           /*カンマ文字マクロです。*/
		const byte ZCTAB = (byte)'\t';            /*タブ文字マクロです。*/
		const byte ZCDBLQT = (byte)'\"';          /*ダブルクォ－ト文字マクロです。*/
		const byte ZCBLKA = (byte)' ';            /*半角空白文字マクロです。*/
		const byte ZCPLUS = (byte)'+';            /*プラス文字マクロです。*/
		const byte ZCMINUS = (byte)'-';           /*マイナス文字マクロです。*/
		const byte ZCDECPT = (byte)'.';           /*小数点文字マクロです。*/
		const byte ZCZERO = (byte)'0';            /*零文字の上限値です。*/
		const byte ZCNINE = (byte)'9';            /*零文字の下限値です。*/
		const byte ZCNSPPL = (0x10);    /*符号付数字のプラス値です。*/
		const byte ZCNSPMN = (0x20);    /*符号付数字のマイナス値です。*/
		const int OFF = 0;
		const int ON = 1;
		const int LCTRUE = 0;
		const int LCFALSE = (-1);
		const int ZCSUCCES = 0;                 /*正常終了を表すマークです。*/
		const int ZCERROR = 1;                 /*エラ－発見を表すマークです。*/

		/// <summary>
		/// Flag bits tested in column 0 of a CSV table row; they combine, so a signed numeric with
		/// a leading separate sign has ZCNUMBER, ZCSIGN, ZCLEAD and ZCSEPART all set.
		/// </summary>
		const uint ZCNCHAR = (0x00000080);      /*経験値エントリ識別子「文字項目である」です。*/
		const uint ZCNUMBER = (0x00000040);     /*経験値エントリ識別子「数字項目である」です。*/
		const uint ZCSIGN = (0x00000020);       /*経験値エントリ識別子「符号付き項目である」です。*/
		const uint ZCLEAD = (0x00000010);       /*経験値エントリ識別子「先行符号付き項目である」です。*/
		const uint ZCSEPART = (0x00000008);     /*経験値エントリ識別子「別符号付きである」です。*/
		/// <summary>
		/// Column indices into one row of UnstringInfo.Csvitmlref; the offset is relative to the
		/// item's UnstringData.Offset, and the length is the field width in bytes, counting a
		/// separate sign byte.
		/// </summary>
		const int CTRECFLG = 0x00;              /*ＣＳＶ情報テ－ブル要素番号「レコード構成識別子」です。*/
		const int CTDECPNT = 0x01;              /*ＣＳＶ情報テ－ブル要素番号「小数点位置」です。*/
		const int CTOFFSET = 0x02;              /*ＣＳＶ情報テ－ブル要素番号「オフセット」です。*/
		const int CTLENGTH = 0x03;              /*ＣＳＶ情報テ－ブル要素番号「長さ」です。*/

		/// <summary>
		/// Two-byte blank pairs; JMP2UNST copies one of them into chblkn, which ysetdata uses to
		/// pad national receiving fields.
		/// </summary>
		static readonly byte[] ZCBNSJIS = { 0x81, 0x40 };        /*SJIS空白文字マクロです。*/
		static readonly byte[] ZCBNEUC = { 0xA1, 0xA1 };        /*EUC空白文字マクロです。*/
		static readonly byte[] ZCBNU2L = { 0x00, 0x30 };        /*UNICODE(little endian)空白文字マクロです。*/
		static readonly byte[] ZCBNU2B = { 0x30, 0x00 };        /*UNICODE(big endian)空白文字マクロです。*/
		static readonly byte[] ZCBNU2LA = { 0x20, 0x00 };        /*UNICODE(little endian,局所名-JPN)空白文字マクロです。*/
		static readonly byte[] ZCBNU2BA = { 0x00, 0x20 };        /*UNICODE(big endian,局所名-JPN)空白文字マクロです。*/

		/// <summary>
		/// The private constructor leaves only the static entry points in use.
		/// </summary>
		private CsvUnstring()
		{
		}

		/*-------------------------------------------------------------------*
		*   CSV データ＝＞ＣＯＢＯＬ域  分割操作です                        *
		*-------------------------------------------------------------------*/
		public static int JMP2UNST(ILI zailli,uint zactlinf, COBOLData zasnddata,
                         ref int zapoint,ref int zatally,int zarcvnum,UnstringInfo[] zarcvdata)
		{
			// zapoint is the 1-based start position in the sending item and is advanced past each
			// consumed field and its delimiter; zatally grows by one per field. The return is 0
			// when every field fit, and ZCERROR when any field was truncated or splitting failed.
			var unstr = new ZGUNST();
			int zaerrno = 0; /* ｴﾗ-列挙変数 */
			int ret;
			int result;
			int divlen;
			int j, now;
			UnstringInfo item;
			// Holds the current table row: flags, decimal places, offset and length.
			var entrya = new int[4];

			ret = 0;
			result = 0;
			/*******************************************************\
			*  局所実体のアドレス取得                               *
			\*******************************************************/
			var LI = zailli.ILILIAA.LIAPCBA;
			var ril = zailli.ILIRCBA;

			/*******************************************************\
			*  パラメ－タエラ－チェック                             *
			\*******************************************************/
			if ((zapoint < 1) || (zasnddata.Length < zapoint))
			{
				// zapoint must lie in 1..Length, so an empty sending item fails for every pointer.
				zaerrno = ZCINVPTR;
				goto r_error;
			}

			/*******************************************************\
			*  局所実体の編集                                       *
			\*******************************************************/
			if ((zactlinf & ZCBYFORM) != 0)
			{
				unstr.zgchar.chdelmtr = ZCTAB;
			}
			else
			{
				unstr.zgchar.chdelmtr = ZCCOMMA;
			}
			unstr.zgchar.chdblqt = ZCDBLQT;
			unstr.zgchar.chblka = ZCBLKA;
			unstr.zgchar.chplus = ZCPLUS;
			unstr.zgchar.chminus = ZCMINUS;
			unstr.zgchar.chdecpnt = ZCDECPT;
			unstr.zgchar.chzero = ZCZERO;
			unstr.zgchar.chnine = ZCNINE;
			// Each sign offset is the distance from '0' of the first byte of the runtime's
			// positive or negative sign character; ysetdata adds it to a digit to embed the sign
			// in that digit.
			unstr.zgchar.chnsppls = (byte)(zailli.ILILIAA.LIAZPLS[0] - ZCZERO);
			unstr.zgchar.chnspmns = (byte)(zailli.ILILIAA.LIAZMNS[0] - ZCZERO);
			unstr.zgchar.chblkn = new byte[2];
			// LIACODE 0 or 1 takes one of the two-byte blank pairs chosen by LIABASP, and any
			// other code takes the remaining pair.
			if ((zailli.ILILIAA.LIACODE == 0)||
				(zailli.ILILIAA.LIACODE == 1))
			{
				if (zailli.ILILIAA.LIABASP)
				{
					System.Buffer.BlockCopy( ZCBNU2LA, 0, unstr.zgchar.chblkn, 0, 2 );
				}
				else
				{
					System.Buffer.BlockCopy( ZCBNU2L, 0, unstr.zgchar.chblkn, 0, 2 );
				}
			}
			else
			{
				System.Buffer.BlockCopy( ZCBNSJIS, 0, unstr.zgchar.chblkn, 0, 2 );
			}
			unstr.zgsndadr.Block = zasnddata.Block;
			// The window starts at zapoint: with Offset 10 and zapoint 4 it begins at byte 13 and
			// holds Length - 3 bytes.
			unstr.zgsndadr.Offset = zasnddata.Offset + (zapoint - 1);
			unstr.zgsndadr.Length = zasnddata.Length  - (zapoint - 1);
			unstr.zgsndlen = zasnddata.Length - (zapoint - 1);

			// Sized to the whole sending item; unquoting never lengthens a field, so no single
			// field can exceed this.
			unstr.zgdivadr = new byte[zasnddata.Length];

			/*******************************************************\
			*  モジュール群の制御                                   *
			\*******************************************************/
			now = 0; /* モジュール群の制御（初期値） */
			j = 0;
			// zgsndlen reaches -1 only when ydivdata consumes a final field that has no trailing
			// delimiter. A trailing delimiter leaves 0, so one more empty field is split.
			while (unstr.zgsndlen >= 0)
			{
				// Walks rows j of the current item and moves to the next item when j reaches
				// BaseItemNumber, so an item with zero rows is skipped. Running out of items while
				// text still remains gives ZCREMAIN.
				if (now < zarcvnum)
				{
					item = zarcvdata[now];
					if (j < item.BaseItemNumber)
					{
						entrya[0] = item.Csvitmlref[j,0];
						entrya[1] = item.Csvitmlref[j,1];
						entrya[2] = item.Csvitmlref[j,2];
						entrya[3] = item.Csvitmlref[j,3];
						j++;
					}
					else
					{
						now++;
						j = 0;
						continue;
					}
				}
				else
				{
					zaerrno = ZCREMAIN;
					goto r_error;
				}

				// Counts the fields split so far; the messages quote it to identify the failing
				// field.
				unstr.zgnumber++; /* 数値項目順番 */

				/*******************************************************\
				*  データ分割                                           *
				\*******************************************************/
				divlen = JMP2UNST_ydivdata(ref zailli, ref unstr);
				/*******************************************************\
				*  データ複写                                           *
				\*******************************************************/
				unstr.zgrcvadr.Block = item.UnstringData.Block;
				unstr.zgrcvadr.Offset = item.UnstringData.Offset + entrya [ CTOFFSET ];
				// The receiving window sits at the row's offset inside the item and is clipped to
				// the item's length when the row claims more.
				if( item.UnstringData.Length < entrya[CTLENGTH] )
				{
					unstr.zgrcvadr.Length = item.UnstringData.Length;
				}
				else
				{
					unstr.zgrcvadr.Length = entrya [ CTLENGTH ];
				}
				unstr.zgentrya = entrya;
				ret = JMP2UNST_ysetdata(ref zailli, ref unstr, ref zasnddata, ref zarcvdata,ref zactlinf);
				// A negative code stops splitting; ZCERROR from a truncated field is only
				// remembered in result.
				if (ret < 0)
				{
					zaerrno = ret;
					goto r_error;
				}
				if (ret != ZCSUCCES)
				{
					result = ZCERROR;
				}

				zapoint = zapoint + divlen;
				zatally += 1;

			}

		r_normal:;
			return (result);
		r_error:;
			// With the overflow bit set, no message is issued and the caller sees only ZCERROR.
			if ((zactlinf & ZCOVRFLW) == 0)
			{
				JMP2UNST_ymessage(ref zailli,ref unstr, zaerrno);
			}

			return (ZCERROR);
		}

		/*******************************************************
		*  分割            　 *
		\*******************************************************/
		static int JMP2UNST_ydivdata(ref ILI zaillir, ref ZGUNST zaunstr)
		{
			// Cuts the next field from the window into zgdivadr and returns the bytes consumed. A
			// leading quote opens quoted mode, in which delimiters count as data, a doubled quote
			// yields one quote and a single quote closes the mode; the quotes themselves are not
			// copied. For example, "a""b",x gives a"b with zgdivlen 3 and returns 7, the delimiter
			// included.
			int len;
			int i;
			long endflg, datalen;
			byte chr;

			endflg = 0; /* 終了判定（初期値） */
			zaunstr.zgdivlen = 0; /* 分割長さ（初期値） */
			// An empty window yields an empty field and ends splitting.
			if (zaunstr.zgsndlen == 0)
			{
				len = 0;
			}
			else
			{
				datalen = 0;
				for (i = 0; i <= zaunstr.zgsndlen - 1; i++)
				{
					/* 分割対象データの１文字 */
					chr = zaunstr.zgsndadr.Block[zaunstr.zgsndadr.Offset + i];
					// A quote is special only in the first position; quotes later in an unquoted
					// field, or after the closing quote, are copied as plain data.
					if (i == 0 && chr == zaunstr.zgchar.chdblqt)
					{
						/*  分割対象データの先頭がダブルクォートであれば */
						datalen = 1; /* データ取り出しモードにする */
					}
					/* ダブルクォート中でダブルクォートであれば */
					else if (datalen == 1 && chr == zaunstr.zgchar.chdblqt)
					{
						/* 終端でないかつ重複ダブルクォートか */
						if (i != zaunstr.zgsndlen - 1 && zaunstr.zgsndadr.Block[zaunstr.zgsndadr.Offset + i + 1] == zaunstr.zgchar.chdblqt)
						{
							/*  重複ダブルクォートは１ダブルクォートとする */
							zaunstr.zgdivadr[zaunstr.zgdivlen] = zaunstr.zgchar.chdblqt;
							zaunstr.zgdivlen += 1;
							// Skips the second quote of the pair.
							i += 1;
						}
						else
						{
							datalen = 0;
						}
					}
					else /* データ取り出し中 */
					{
						/* ダブルクォート中でないか区切り文字であれば */
						if (datalen == 0 && chr == zaunstr.zgchar.chdelmtr)
						{
							endflg = 1;
							break;
						}
						zaunstr.zgdivadr[zaunstr.zgdivlen] = chr;
						zaunstr.zgdivlen += 1;
					}
				}
				if (endflg != 0)
				{
					// Consumes the delimiter too and moves the window past it, so the next call
					// starts at the following field.
					len = i + 1;
					zaunstr.zgsndadr.Offset += len;
					zaunstr.zgsndlen -= len;
					zaunstr.zgsndadr.Length -= len;
					return (len);
				}
				else
				{
					len = (int)zaunstr.zgsndlen;
				}
			}
			// No delimiter was found, so the rest of the text was consumed; -1 ends the caller's
			// loop.
			zaunstr.zgsndlen = -1;
			zaunstr.zgsndadr.Length = -1;
			return (len);
		}

		static int JMP2UNST_ysetdata(ref ILI zailliref,
			ref ZGUNST zaunstref, ref COBOLData zasnddataref,
			ref UnstringInfo[] zarcvdataref, ref uint zactlinfref )
		{
			// Stores the split field into zgrcvadr according to the row flags. It returns 0, or
			// ZCERROR after a truncation that was reported and applied, or a negative code that
			// stops JMP2UNST.
			int ret;
			byte plchr, chr;
			int i, k, l, m, n, o;
			byte a;
			COBOLData tmp = new COBOLData();
			int ilnen;
			ret = 0;
			/*******************************************************\
			*  局所実体のアドレス取得                               *
			\*******************************************************/
			var LI = zailliref.ILILIAA.LIAPCBA;
			var ril = zailliref.ILIRCBA;

			if ((zaunstref.zgentrya[ 0 ] & ZCNUMBER) != 0)
			{ /* 項目は数字項目 */
				plchr = zaunstref.zgchar.chplus;
				l = 0;
				n = 0;
				o = 0;
				if (zaunstref.zgdivlen != 0)
				{ /* 分割したデータあり */
					// Compacts the digits in place: integer digits go to positions 0..l-1 and
					// decimal digits follow them, n in all. Writing never overtakes reading,
					// because skipped characters only open gaps. For "-12.5" this gives 125 with l
					// 2, n 1 and plchr '-'.
					for (i = 0; i <= zaunstref.zgdivlen - 1; i++)
					{ /* 分割した長さ */
						chr = zaunstref.zgdivadr[i];
						if (zaunstref.zgchar.chzero <= chr && chr <= zaunstref.zgchar.chnine)
						{
							zaunstref.zgdivadr[l + n] = chr;
							if (o == 0)
							{
								l += 1;
							}
							else
							{
								n += 1;
							}
						}
						else
						{
							// A sign is accepted only as the first character and a decimal point
							// only once; anything else, blanks included, is ZCNOTNUM. An empty
							// field passes through as zero.
							if (i == 0 && (chr == zaunstref.zgchar.chplus || chr == zaunstref.zgchar.chminus))
							{ /* 先頭文字は符号 */
								plchr = chr;
							} /* 先頭文字は符号 */
							else if (o == 0 && chr == zaunstref.zgchar.chdecpnt)
							{ /* 数字判定以外ならば　*/
								o += 1; /* 　数字判定 */
							} /* 数字判定以外ならば　*/
							else
							{
								ret = (ZCNOTNUM);
								goto r_error;
							}
						} /* 数字判定以外ならば　*/
					} /* 分割した長さ */
				} /* 分割したデータあり */
				tmp.Block = zaunstref.zgrcvadr.Block;
				tmp.Offset = zaunstref.zgrcvadr.Offset;
				tmp.Length = zaunstref.zgrcvadr.Length;
				// k is the number of decimal places and m the number of integer digits: the width
				// minus k, minus one more for a separate sign byte. A leading separate sign moves
				// the digit area one byte past the sign.
				k = zaunstref.zgentrya[ CTDECPNT ];
				if ((zaunstref.zgentrya [ 0 ] & ZCSEPART) != 0)
				{
					m = ((int)zaunstref.zgentrya [ CTLENGTH ] - 1) - k;
					if ((zaunstref.zgentrya [ 0 ] & ZCLEAD) != 0)
					{ /* 先行符号ならば */
						tmp.Offset += 1;
					} /* 先行符号ならば */
				}
				else
				{
					m = ((int)zaunstref.zgentrya[ CTLENGTH ]) - k;
				} /* 先行符号ならば */
				// Surplus high-order integer digits must all be zeros, so "0012" into two integer
				// digits still fits, while "112" does not.
				if (l > m)
				{ /* 整数部が長い */
					i = 0;
					for (; i <= l - m - 1; i++)
					{ /* 整数部長さ */
						a = zaunstref.zgdivadr[i];
						if (a != zaunstref.zgchar.chzero)
						{ /* ０じゃない */
							ret = 1;
							break;
						} /* ０じゃない */
					} /* 整数部長さ */
				} /* 整数部が長い */
				// Surplus low-order decimal digits must also be zeros for the value to fit.
				if (n > k)
				{ /* 小数部が長い */
					i = 0;
					for (; i <= n - k - 1; i++)
					{ /* 小数部長さ */
						a = zaunstref.zgdivadr[l + k + i];
						if (a != zaunstref.zgchar.chzero)
						{ /* ０じゃない */
							ret = 1;
							break;
						} /* ０じゃない */
					} /* 小数部長さ */
				} /* 小数部が長い */
				// With the overflow bit set, a value that does not fit aborts with ZCSHORTL.
				// Otherwise the field is reported and stored truncated.
				if (ret != ZCSUCCES)
				{ /* 数字が入り切らない */
					if ((zactlinfref & ZCOVRFLW) != 0)
					{ /* OVERFLOWあり */
						ret = (ZCSHORTL);
						goto r_error;
					} /* OVERFLOWあり */
					ret = ZCERROR;
					JMP2UNST_ymessage(ref zailliref,ref zaunstref, ret);
				} /* 数字が入り切らない */
				// Zero-fills the whole digit area so that short parts are padded on both sides.
				for (i = 0; i <= m + k - 1; i++)
				{ /* 桁数分の零埋め */
					tmp.Block[tmp.Offset + i] = zaunstref.zgchar.chzero;
				} /* 桁数分の零埋め */
				// Integer digits are right-aligned and cut from the left. For example, with width
				// 5, k 2 and data "12.5", the area becomes 00000, then 01200 after the integer
				// copy, and 01250 after the decimal copy.
				if (l != 0)
				{ /* 整数部あり */
					if (l > m)
					{ /* 整数部x長い */
						if (m != 0)
						{ /* 上の対象あり */
							System.Buffer.BlockCopy( zaunstref.zgdivadr, l - m, tmp.Block, tmp.Offset, m );
							tmp.Length = m;
						} /* 上の対象あり */
					} /* 整数部x長い */
					else{ /* 整数部差分長以下 */
						System.Buffer.BlockCopy( zaunstref.zgdivadr, 0, tmp.Block, tmp.Offset + (m - l), l ); /* 整数部 */
						tmp.Length = l;
					} /* 整数部差分長以下 */
				} /* 整数部あり */
				tmp.Offset += m;
				// Decimal digits are left-aligned after the integer part, and any beyond k are
				// cut.
				if (n != 0)
				{ /* 小数部あり */
					if (n > k)
					{ /* 小数部xあり */
						if (k != 0)
						{ /* 上の対象あり */
							System.Buffer.BlockCopy( zaunstref.zgdivadr, l, tmp.Block, tmp.Offset, k );
							tmp.Length += k;
						} /* 上の対象あり */
					} /* 小数部xあり */
					else{ /* 小数部差分長以下 */
						System.Buffer.BlockCopy( zaunstref.zgdivadr, l, tmp.Block, tmp.Offset, n ); /* 小数部 */
						tmp.Length += n;
					} /* 小数部差分長以下 */
				} /* 小数部あり */
				// tmp.Offset now points just past the last digit, which is where a trailing
				// separate sign belongs.
				tmp.Offset += k;
				if ((zaunstref.zgentrya[ 0 ] & ZCSIGN) != 0)
				{ /* 符号付き項目 */
					if ((zaunstref.zgentrya [ 0 ] & ZCSEPART) != 0)
					{ /* 別符号付き項目 */
						if ((zaunstref.zgentrya [ 0 ] & ZCLEAD) != 0)
						{ /* 符号先行ならば */
							zaunstref.zgrcvadr.Block[zaunstref.zgrcvadr.Offset] = plchr;
						} /* 符号先行ならば */
						else{ /* 符号後行ならば */
							zaunstref.zgrcvadr.Block[tmp.Offset + 0] = plchr;
						} /* 符号後行ならば */
					} /* 別符号付き項目 */
					else{ /* 非別符号付き項目 */
						// For an embedded sign, plchr becomes the offset to add to the first or
						// last digit.
						if (plchr == zaunstref.zgchar.chplus)
						{
							plchr = zaunstref.zgchar.chnsppls; /* プラス */
						}
						else
						{
							plchr = zaunstref.zgchar.chnspmns; /* マイナス */
						}
						if ((zaunstref.zgentrya [ 0 ] & ZCLEAD) != 0)
						{ /* 先行符号ならば */
							// When LIADECMAL is 2 and the signed digit is '0', that digit is
							// replaced with the runtime's own zero-with-sign byte instead of
							// having the offset added.
							if (zailliref.ILILIAA.LIADECMAL == 2 &&
								 zaunstref.zgrcvadr.Block[zaunstref.zgrcvadr.Offset] == zaunstref.zgchar.chzero)
							{ /* 先頭文字が零 */
								if (plchr == zaunstref.zgchar.chnsppls)
								{ /* プラス */
									zaunstref.zgrcvadr.Block[zaunstref.zgrcvadr.Offset] = zailliref.ILILIAA.LIAZ88P0[0]; /* ０か＋ */
								}
								else{ /* マイナス */
									zaunstref.zgrcvadr.Block[zaunstref.zgrcvadr.Offset] = zailliref.ILILIAA.LIAZ88M0[0]; /* ０かー */
								}
							} /* 先頭文字が零 */
							else{ /* 先頭文字が零ではない */
								zaunstref.zgrcvadr.Block[zaunstref.zgrcvadr.Offset] += plchr;
							} /* 先頭文字が零ではない */
						} /* 先行符号ならば */
						else if (zailliref.ILILIAA.LIADECMAL == 2 &&
								 tmp.Block[tmp.Offset - 1] == zaunstref.zgchar.chzero)
						{ /* 後行符号かつ最終文字が零 */
							if (plchr == zaunstref.zgchar.chnsppls)
							{ /* プラス */
								tmp.Block[tmp.Offset - 1] = zailliref.ILILIAA.LIAZ88P0[0]; /* ０か＋ */
							}
							else{ /* マイナス */
									tmp.Block[tmp.Offset - 1] = zailliref.ILILIAA.LIAZ88M0[0]; /* ０かー */
							}
						} /* 後行符号かつ最終文字が零 */
						else{ /* 後行符号で最終文字が零ではない */
							tmp.Block[tmp.Offset - 1] += plchr;
						} /* 後行符号で最終文字が零ではない */
					} /* 非別符号付き項目 */
				} /* 符号付き項目 */
			} /* 項目は数字項目 */
			else{ /* 英数字項目 */
				// For an alphanumeric field, the split bytes are copied left-justified and padded
				// with blanks.
				if (zaunstref.zgdivlen != 0)
				{ /* 分割データあり */
					if ((zaunstref.zgentrya [ 0 ] & ZCBYFORM) != 0)
					{ /* 文字集合規定渡し */
						// Decodes the field with LIAENCODING_X and re-encodes it with
						// LIAENCODING_N, so the stored length is that of the converted bytes.
						if (zailliref.ILILIAA.LIACODE == 0 || zailliref.ILILIAA.LIACODE == 1)
						{ /* EBCDIC系  */
							{ /* 文字コード変換 */
								byte[] lzabuff;
								lzabuff = new byte[zaunstref.zgdivlen * 2];
								string lin = zailliref.ILILIAA.LIAENCODING_X.GetString(zaunstref.zgdivadr, 0, zaunstref.zgdivlen);
								lzabuff = zailliref.ILILIAA.LIAENCODING_N.GetBytes(lin);
								if (ret != 0)
								{ /* 戻り値異常 */
									zaunstref.zgsyserr = ret;
									ret = (ZCCNVERR);
									goto r_error;
								} /* 戻り値異常 */
								ilnen = lzabuff.Length;
								tmp.Block = lzabuff; /* データブロック */
								tmp.Offset = 0; /* オフセット */
								tmp.Length = ilnen; /* 長さ */
							} /* 文字コード変換 */
						} /* EBCDIC系  */
						else{ /* EBCDIC系以外  */
							// Other code sets store the split bytes unchanged.
							ilnen = zaunstref.zgdivlen;
							tmp.Block = zaunstref.zgdivadr; /* データブロック */
							tmp.Offset = 0; /* オフセット */
							tmp.Length = zaunstref.zgdivlen; /* 長さ */
						} /* EBCDIC系以外  */
					} /* 文字集合規定渡し */
					else{ /* 文字バイナリ */
						ilnen = zaunstref.zgdivlen;
						tmp.Block = zaunstref.zgdivadr; /* データブロック */
						tmp.Offset = 0; /* オフセット */
						tmp.Length = zaunstref.zgdivlen; /* 長さ */
					} /* 文字バイナリ */
				} /* 分割データあり */
				else{ /* 分割データなし */
					tmp.Length = 0;
					ilnen = 0;
				} /* 分割データなし */
				// A field longer than the receiver aborts with ZCSHORTL when the overflow bit is
				// set. Otherwise it is reported and its leftmost bytes fill the receiver.
				if (ilnen > zaunstref.zgrcvadr.Length)
				{ /* 受領よりも長い */
					if ((zactlinfref & ZCOVRFLW) != 0)
					{ /* OVERFLOWあり */
						ret = (ZCSHORTL);
						goto r_error;
					} /* OVERFLOWあり */
					ret = ZCERROR;
					JMP2UNST_ymessage(ref zailliref,ref zaunstref, ret);
					System.Buffer.BlockCopy( tmp.Block, tmp.Offset, zaunstref.zgrcvadr.Block, zaunstref.zgrcvadr.Offset, zaunstref.zgrcvadr.Length );
				} /* 受領よりも長い */
				else{ /* 受領より短い */
					if (ilnen != 0)
					{ /* 分割されたデータあり */
						System.Buffer.BlockCopy( tmp.Block, tmp.Offset, zaunstref.zgrcvadr.Block, zaunstref.zgrcvadr.Offset, ilnen );
					} /* 分割されたデータあり */
					if ((zaunstref.zgentrya [ 0 ] & ZCBYFORM) != 0)
					{ /* 文字集合規定渡し */
						// In the national fill, an odd byte count that is shorter than the field is
						// first evened out with one single-byte blank, so that the two-byte blanks
						// stay aligned on character boundaries.
						if ((ilnen % 2) != 0 && ilnen < zaunstref.zgrcvadr.Length)
						{ /* 文字数が奇数 */
							zaunstref.zgrcvadr.Block[zaunstref.zgrcvadr.Offset + ilnen] = zaunstref.zgchar.chblka;
							ilnen += 1;
						}
						// Two-byte blanks are laid down in steps of 2 while a whole pair still
						// fits.
						for (i = ilnen; i <= zaunstref.zgrcvadr.Length - 2; i += 2)
						{ /* 後ろに空白入れ */
							System.Buffer.BlockCopy( zaunstref.zgchar.chblkn, 0, zaunstref.zgrcvadr.Block, zaunstref.zgrcvadr.Offset + i, 2 );
						} /* 後ろに空白入れ */
					} /* 文字集合規定渡し */
					else{ /* 文字バイナリ */
						// Pads the rest of the field with single-byte blanks up to the full
						// receiving length.
						for (i = 0; i <= zaunstref.zgrcvadr.Length - ilnen - 1; i++)
						{
							zaunstref.zgrcvadr.Block[zaunstref.zgrcvadr.Offset + ilnen + i] = zaunstref.zgchar.chblka; /* 後ろに空白入れ */
						}
					} /* 文字バイナリ */
				} /* 受領より短い */
			} /* 英数字項目 */
		r_normal:;
			return (ret);
		r_error:;
			return (ret);
		}


		/*******************************************************\
		*  処理名       ：エラ－/情報メッセ－ジ出力             *
		*  引数         ：ILI     zailliref;                    *
		*               ：ZGUNST  zaunstref;                    *
		*               ：int     zaerrno;                      *
		*  戻り値       ：なし                                  *
		\*******************************************************/
		static void JMP2UNST_ymessage(ref ILI zailliref,ref ZGUNST zaunstref, int zaerrno)
		{
			// Issues the runtime message for an error code. Codes 260 (conversion or non-numeric
			// field) and 261 (bad pointer) are followed by an abend. Codes 262 (text left over)
			// and 263 (truncated field number) are only built and are skipped entirely when
			// PCBBCOFM is set. ZCSHORTL has no case: it arises only with the overflow bit set, and
			// JMP2UNST then calls no message.
			var LI = zailliref.ILILIAA.LIAPCBA;
			var buffer1 = new char[ZCBUFSIZ];
			var buffer2 = new char[ZCBUFSIZ];
			var buffer3 = new char[ZCBUFSIZ];
			int mesid;
			switch (zaerrno)
			{
			case ZCCNVERR:    /*-1 変換エラ－*/
                buffer1 = string.Copy("UNSTRING").ToCharArray();
                buffer2 = string.Copy(zaunstref.zgnumber.ToString()).ToCharArray();
	            buffer3 = ("CONVERT ERROR=0x" + zaunstref.zgsyserr.ToString("X")).ToCharArray();
	            mesid = 260;
                string mes = COBOLMessage.JMP1MESS(zailliref.ILIRCBA, mesid, 0, null, new string[] { new string(buffer1), new string(buffer2), new string(buffer3) });
	            Abend.JMP1ABND(zailliref.ILILIAA.LIAPCBA, mesid, mes);
	            break;
			case ZCNOTNUM:   /*-2 数値でない*/
                buffer1 = string.Copy("UNSTRING").ToCharArray();
                buffer2 = string.Copy(zaunstref.zgnumber.ToString()).ToCharArray();
                buffer3 = string.Copy("NOT NUMERIC ITEM").ToCharArray();
                        mesid = 260;
                        mes = COBOLMessage.JMP1MESS(zailliref.ILIRCBA, mesid, 0, null, new string[] { new string(buffer1), new string(buffer2), new string(buffer3) });
                        Abend.JMP1ABND(zailliref.ILILIAA.LIAPCBA, mesid, mes);
	            break;
			case ZCINVPTR:    /*-3 操作数が範囲外    */
                buffer1 = string.Copy("UNSTRING").ToCharArray();
	            mesid = 261;           
                mes = COBOLMessage.JMP1MESS(zailliref.ILIRCBA, mesid, 0, null, new string[] { new string(buffer1) });
                Abend.JMP1ABND(zailliref.ILILIAA.LIAPCBA, mesid, mes);
	            break;
			case ZCREMAIN:    /*-4 デ－タ残り    */
				if (LI.PCBBCOFM)
				{ /* COBOL標準メッセージ出力 */
					return;
				}
                buffer1 = string.Copy("UNSTRING").ToCharArray();
	            mesid = 262;
	            mes = COBOLMessage.JMP1MESS(zailliref.ILIRCBA, mesid, 0, null, new string[] { new string(buffer1) });
	            break;
			case ZCERROR:    /* 1 受領項目が短い */
				if (LI.PCBBCOFM)
				{ /* COBOL標準メッセージ出力 */
					return;
				}

				buffer2 = string.Copy(zaunstref.zgnumber.ToString()).ToCharArray();
	            mesid = 263;
                mes = COBOLMessage.JMP1MESS(zailliref.ILIRCBA, mesid, 0, null, new string[] { new string(buffer2) });
	            break;
			case ZCSUCCES:  /* 0 */
			default:
				break;
			}                                     /* ｴﾗ-列挙変数 */
		}
}
}
