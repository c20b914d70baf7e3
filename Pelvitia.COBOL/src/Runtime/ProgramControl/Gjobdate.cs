/*
 * Reads the @CBR_JOBDATE environment variable and, when it is set, validates it as a calendar date
 * and stores it in the PCB as an eight-digit yyyymmdd string. An unset variable returns without
 * touching the PCB. A value of the wrong length or shape, or one that is not a real date, abends
 * with message 253.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Pelvitia.COBOL.Runtime.Environment;

namespace Pelvitia.COBOL.Runtime.ProgramControl {
	/// <summary>
	/// GJOBDATEの生成・初期化機構
	/// </summary>
	[SuppressMessage("Globalization", "CA1303: 文字列の引数をローカライズしてください")]
	public sealed class Gjobdate {
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		private Gjobdate() { }// "Gjobdate ()".
		[SuppressMessage("Maintainability", "CA1502: 複雑度が高すぎます")]
		[SuppressMessage("Maintainability", "CA1506: クラス結合の度合いが高すぎます")]
		internal static void JMP1GJDT(PCB zapcb) {
			string zlmessage = null;
			string zljobdate = null;
			string zljobwork = null;
			int zlyear;
			int zlmonth;
			int zlday;

			//①ジョブ制御環境変数（@CBR_JOBDATE）より取得
			zljobwork = COBOLEnvironment.JMP1GENV(zapcb, "@CBR_JOBDATE", 0);
			if (zljobwork != null) {
				// Accepts yyyy.mm.dd (10 characters) or yy.mm.dd (8 characters). An 8-character
				// value gets 19 put in front, so its year always falls in the 1900s. Any other
				// length abends.
				if (zljobwork.Length == 10 || zljobwork.Length == 8) {
					if (zljobwork.Length == 8) {
						zljobdate = "19" + zljobwork;
					}
					else {
						zljobdate = zljobwork;
					}
				}
				else {
					zlmessage = COBOLMessage.JMP1MESS(zapcb, 253, 0x80000000, null);
					Abend.JMP1ABND(zapcb, 253, zlmessage);
				}
			}
			else {
				// No job date is configured, so PCBWGJDT keeps whatever value it already had.
				return;
			}

			//②数値チェック
			for (int zlcnt = 0; zlcnt < zljobdate.Length; zlcnt++) {
				if ('0' <= zljobdate[zlcnt] && zljobdate[zlcnt] <= '9') {
					if (zlcnt == 4 || zlcnt == 7) {
						zlmessage = COBOLMessage.JMP1MESS(zapcb, 253, 0x80000000, null);
						Abend.JMP1ABND(zapcb, 253, zlmessage);
					}
				}
				else if (zljobdate[zlcnt] == '.' && zlcnt == 4) {
					continue;
				}
				else if (zljobdate[zlcnt] == '.' && zlcnt == 7) {
					continue;
				}
				else {
					zlmessage = COBOLMessage.JMP1MESS(zapcb, 253, 0x80000000, null);
					Abend.JMP1ABND(zapcb, 253, zlmessage);
				}
			}

			//yyyy.mm.dd形式の文字列からyyyy、mm、ddを取り出す
			zlyear = Convert.ToInt32(zljobdate.Substring(0, 4));
			zlmonth = Convert.ToInt32(zljobdate.Substring(5, 2));
			zlday = Convert.ToInt32(zljobdate.Substring(8, 2));

			//③年のチェック
			if (zlyear < 1900 || 2099 < zlyear) {
				zlmessage = COBOLMessage.JMP1MESS(zapcb, 253, 0x80000000, null);
				Abend.JMP1ABND(zapcb, 253, zlmessage);
			}

			//④月のチェック
			if (zlmonth <= 0 || 12 < zlmonth) {
				zlmessage = COBOLMessage.JMP1MESS(zapcb, 253, 0x80000000, null);
				Abend.JMP1ABND(zapcb, 253, zlmessage);
			}

			//⑤日のチェック
			if (zlmonth == 2) {
				if (zlyear % 400 == 0) {
					if (zlday <= 0 || 29 < zlday) {
						zlmessage = COBOLMessage.JMP1MESS(zapcb, 253, 0x80000000, null);
						Abend.JMP1ABND(zapcb, 253, zlmessage);
					}
				}
				else if (zlyear % 100 != 0 && zlyear % 4 == 0) {
					if (zlday <= 0 || 29 < zlday) {
						zlmessage = COBOLMessage.JMP1MESS(zapcb, 253, 0x80000000, null);
						Abend.JMP1ABND(zapcb, 253, zlmessage);
					}
				}
				else {
					if (zlday <= 0 || 28 < zlday) {
						zlmessage = COBOLMessage.JMP1MESS(zapcb, 253, 0x80000000, null);
						Abend.JMP1ABND(zapcb, 253, zlmessage);
					}
				}
			}
			else if (zlmonth == 4 || zlmonth == 6 || zlmonth == 9 || zlmonth == 11) {
				if (zlday <= 0 || 30 < zlday) {
					zlmessage = COBOLMessage.JMP1MESS(zapcb, 253, 0x80000000, null);
					Abend.JMP1ABND(zapcb, 253, zlmessage);
				}
			}
			else {
				if (zlday <= 0 || 31 < zlday) {
					zlmessage = COBOLMessage.JMP1MESS(zapcb, 253, 0x80000000, null);
					Abend.JMP1ABND(zapcb, 253, zlmessage);
				}
			}

			//⑥PCB領域に転記
			zapcb.PCBWGJDT = zljobdate.Substring(0, 4) + zljobdate.Substring(5, 2) + zljobdate.Substring(8, 2);

		}// "JMP1GJDT ()".
	}// "public sealed class Gjobdate".
}
