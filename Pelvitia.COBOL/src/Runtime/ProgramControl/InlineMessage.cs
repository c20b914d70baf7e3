/*
 * Formats runtime messages through COBOLMessage.JMP1MESS and abends when the caller's attribute
 * asks for it. JMP1IMES accepts only fixed pairs of an inline message number (1 to 4) and a
 * substitution count, where the count is packed into the upper 16 bits of the attribute. It maps
 * each valid pair to a catalogue message number and fills in the substitution texts. JMP1OMES
 * passes any message number straight through, using the default PCB. In both paths, bit 0x40 of
 * the low byte clears the 0x80000000 flag given to JMP1MESS, and bit 0x80 turns the message into
 * an abend.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Pelvitia.COBOL.Runtime.ProgramControl {

	/// <summary>
	/// Inline出力機構。
	/// </summary>
	[SuppressMessage("Globalization", "CA1303: 文字列の引数をローカライズしてください")]
	public sealed class InlineMessage {
		/// <summary>
		/// コチラカラノjob実行ノコウセイ
		/// </summary>
		internal const uint ZCMSG001 = 1;
		/// <summary>
		/// S_IMESKOUSEIG_GYOUSUU_ZERO
		/// </summary>
		internal const uint ZCMSG002 = 2;
		/// <summary>
		/// XXXXXXXX_ZUN_YYYY@YYYY
		/// </summary>
		internal const uint ZCMSG003 = 3;
		/// <summary>
		/// S_JCLTEXT_GYOUSUU_ZERO
		/// </summary>
		internal const uint ZCMSG004 = 4;
		/// <summary>
		/// エラー属性（0x40）／反応属性（0x80）のマスク
		/// </summary>
		internal const byte ZCERADR = 0x40;
		/// <summary>
		/// ABEND属性（0x80）のマスク
		/// </summary>
		internal const byte ZCABEND = 0x80;

		private InlineMessage() { }// "InlineMessage ()".

		/// <summary>
		/// INLINE出力業務。
		/// </summary>
		/// <param name="zaili">プログラム情報。</param>
		/// <param name="zaimesno">INLINEメッセージの番号。</param>
		/// <param name="zaimesfl">INLINEメッセージの属性。</param>
		public static int JMP1IMES(ILI zaili, int zaimesno, uint zaimesfl) {
			// Delegates with an empty substitution array; the expected substitution count still
			// comes from zaimesfl.
			string[] dummy = new string[0];
			yIMEScore(zaili, zaimesno, zaimesfl, dummy);
			return 0;
		}// " JMP1IMES (zaili, zaimesno, zaimesfl)".

		/// <summary>
		/// INLINE出力業務。
		/// </summary>
		/// <param name="zaili">プログラム情報。</param>
		/// <param name="zaimesno">INLINEメッセージの番号。</param>
		/// <param name="zaimesfl">INLINEメッセージの属性。</param>
		/// <param name="zapadtext">メッセージの置換情報。</param>

		public static int JMP1IMES(ILI zaili, int zaimesno, uint zaimesfl, params string[] zapadtext) {
			yIMEScore(zaili, zaimesno, zaimesfl, zapadtext);
			return 0;
		}// " JMP1IMES (zaili, zaimesno, zaimesfl, zapadtext)".

		/// <param name="zaili">プログラム情報。</param>
		/// <param name="zaimesno">メッセージ番号。</param>
		/// <param name="zaimesfl">メッセージ属性。</param>
		/// <param name="zapadtext">メッセージの置換情報。</param>
		[SuppressMessage("Maintainability", "CA1502: 複雑度が高すぎます")]
		[SuppressMessage("Maintainability", "CA1506: クラス結合の度合いが高すぎます")]
		private static int yIMEScore(ILI zaili, int zaimesno, uint zaimesfl, params string[] zapadtext) {
			RCB zlrcba = zaili.ILIRCBA;
			PCB zlpcba = zaili.ILIRCBA.RCBWPCBA;
			int zlmsgno = 0;
			string[] zlpadtext = new String[4];
			byte zlesetflg = 0;
			uint zlnpadtext = 0;
			string zlmessage = null;
			uint zlmocode = 0x00000000;

			//①メッセージ番号チェック
			if (zaimesno != ZCMSG001 && zaimesno != ZCMSG002 && zaimesno != ZCMSG003 && zaimesno != ZCMSG004) {
				Abend.JMP1ABND(zlpcba, 181, null);
			}
			// The low byte holds the 0x40 and 0x80 flags and bits 16 to 31 hold the count. For
			// example, 0x00030080 means three texts with abend requested.
			zlesetflg = (byte)(zaimesfl & 0x000000FF);
			zlnpadtext = (zaimesfl & 0xFFFF0000) >> 16;

			//②INLINE出力有無チェック
			if (zaimesno == ZCMSG001 && zlnpadtext == 0x00000003) {
				zlmsgno = 204;
			}
			else if (zaimesno == ZCMSG002 && zlnpadtext == 0x00000000) {
				zlmsgno = 350;
			}
			else if (zaimesno == ZCMSG003 && zlnpadtext == 0x00000001) {
				zlmsgno = 221;
			}
			else if (zaimesno == ZCMSG004 && zlnpadtext == 0x00000000) {
				zlmsgno = 106;
			}
			else {
				Abend.JMP1ABND(zlrcba, 182, null);
			}

			//置換情報取得
			for (int zlpad = 0; zlpad < zlnpadtext; zlpad++) {
				zlpadtext[zlpad] = zapadtext[zlpad];
			}
			//メッセージ属性取得
			if ((zlesetflg & 0x40) != 0) {
				zlmocode = 0x00000000;
			}
			else {
				zlmocode = zlmocode | 0x80000000;
			}
			switch (zaimesno) {
			case 1:
				if (zaili.ILILIAA.LIAMETHD) {
					// The fourth slot holds the caller's identity and is inserted as the second
					// substitution. A method adds the method name found at the ILI program number,
					// while a program uses LIAPGMA[0].
					zlpadtext[3] = "CLASS=" + zaili.ILILIAA.LIACLSA + " METHOD=" + zaili.ILILIAA.LIAPGMA[zaili.ILIPNMN];
				}
				else {
					zlpadtext[3] = "PGM=" + zaili.ILILIAA.LIAPGMA[0];
				}
				zlmessage = COBOLMessage.JMP1MESS(zlrcba, zlmsgno, zlmocode, null, new string[] {zlpadtext[0], zlpadtext[3], zlpadtext[1], zlpadtext[2]});
				break;
			case 2:
				zlmessage = COBOLMessage.JMP1MESS(zlrcba, zlmsgno, zlmocode, null, new String[0]);
				break;
			case 3:
				zlmessage = COBOLMessage.JMP1MESS(zlrcba, zlmsgno, zlmocode, null, new string[] {zlpadtext[0], zlpadtext[1]});
				break;
			case 4:
				zlmessage = COBOLMessage.JMP1MESS(zlrcba, zlmsgno, zlmocode, null, new String[0]);
				break;
			}
			//メッセージ属性の判定
			if ((zlesetflg & 0x80) != 0) {
				Abend.JMP1ABND(zlrcba, zlmsgno, zlmessage);
			}

			return 0;
		}// "yIMEScore (zaili, zaimesno, zaimesfl, zapadtext)".

		/// <param name="zaomesno">メッセージ番号。</param>
		/// <param name="zaomesfl">メッセージ属性。</param>
		/// <param name="zaexception">例外情報。</param>
		/// <param name="zapadtext">メッセージの置換情報。</param>
		public static int JMP1OMES(int zaomesno, uint zaomesfl, Exception zaexception, params string[] zapadtext) {
			PCB zlpcba = null;
			string zlmessage = null;
			uint zlmocode = 0x00000000;

			// The PCB comes from Management.JMP1PCBD, not from any caller-supplied ILI.
			zlpcba = Management.JMP1PCBD();
			byte zlesetflg = (byte)(zaomesfl & 0x000000FF);

			//メッセージ属性取得
			if (((byte)(zaomesfl & 0x000000FF) & 0x40) != 0) {
				zlmocode = 0x00000000;
			}
			else {
				zlmocode = zlmocode | 0x80000000;
			}
			zlmessage = COBOLMessage.JMP1MESS(zlpcba, zaomesno, zlmocode, zaexception, zapadtext);

			//メッセージ属性の判定
			if ((zlesetflg & 0x80) != 0) {
				// When an exception is given, it is passed both to message formatting and to the
				// abend.
				if (zaexception != null) {
					Abend.JMP1ABND(zlpcba, zaomesno, zlmessage, zaexception);
				}
				else {
					Abend.JMP1ABND(zlpcba, zaomesno, zlmessage);
				}
			}

			return 0;
		}// "JMP1OMES (zaomesno, zaomesfl, zaexception, zapadtext)"
	}// " public sealed class InlineMessage ".
}
