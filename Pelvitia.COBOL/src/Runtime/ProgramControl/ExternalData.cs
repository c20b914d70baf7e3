/*
 * Resolves a unit's EXTERNAL data items to shared byte arrays keyed by data name, so every unit
 * that declares the same name gets the same buffer. The first declarer allocates a zero-filled
 * array of the declared length and records its own name, whether it is a class, and its code type.
 * Each later declarer gets that same array back after two checks against the record: the length,
 * and the code type unless the @CBR_EXTERNAL_RCS_OPTION variable is NOCHECK. Either mismatch
 * abends with message 19. The ILI overload keeps its table on the RCB, while the LIA overload
 * keeps one on the PCB under a static write lock.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

using Pelvitia.COBOL.Runtime.Environment;

namespace Pelvitia.COBOL.Runtime.ProgramControl {

	/// <summary>
	/// COBOL環境変数管理機構。
	/// </summary>
	[SuppressMessage("Globalization", "CA1303: 文字列の引数をローカライズしてください")]
	public sealed class ExternalData {
		/// <summary>
		/// Code the ILI overload requires; any other value there abends with 9999 and no names are
		/// resolved.
		/// </summary>
		internal const int EXDATA = 0;
		/// <summary>
		/// Code the LIA overload requires; any other value there abends with 9999.
		/// </summary>
		internal const int MEXDATA = 1;
		private const string ZCNOCHK = "NOCHECK";
		/// <summary>
		/// Read at most once per PCB; only the exact result NOCHECK turns the code-type comparison
		/// off, and any other result, including none, leaves it on.
		/// </summary>
		private const string ZCEXTATR = "@CBR_EXTERNAL_RCS_OPTION";
		private ExternalData() { }// "ExternalData()".
		/// <param name="zaili">ILI情報</param>
		/// <param name="zacode">コードタイプ</param>
		/// <param name="zainfo">外部データ情報</param>
		/// <param name="zadataref">外部データ</param>
		/// <returns>int</returns>
		[SuppressMessage("Maintainability", "CA1502: 複雑度が高すぎます")]
		public static int JMP1EXDT(ILI zaili, int zacode, ExternalInfo[] zainfo, object[] zadataref) {
			PCB zlpcb;
			RCB zlrcb;
			string zlmessage;
			Hashtable zlhashref;
			byte[] zldata = null;
			string zlpgnm;
			DataInfo zldatainfo;
			int zlcnt;
			string zlpgclnm1;
			string zlpgclnm2;
			string zlcodestr = "";

			zlpcb = zaili.ILILIAA.LIAPCBA;
			zlrcb = zaili.ILIRCBA;

			// 内部呼び出し以外
			if (zacode == EXDATA) {
				// The table is created on first use and then shared by every later call that
				// reaches this RCB, which is what lets separate programs see each other's
				// declarations.
				if (zlrcb.RCBWEXDT == null) {
					zlrcb.RCBWEXDT = new Hashtable();
				}
				zlhashref = (Hashtable)zlrcb.RCBWEXDT;
				zlcnt = 0;
				// Results go into zadataref in zainfo order, so zadataref needs at least as many
				// slots as zainfo has entries; a name repeated within one call gets the same array
				// in both slots.
				foreach (ExternalInfo zlexinfo in zainfo) {
					// 同名の外部データ情報が存在するか
					if (zlhashref.Contains(zlexinfo.DataName)) {
						zldatainfo = (DataInfo)zlhashref[zlexinfo.DataName];
						// 外部データ領域のサイズチェック
						if (zldatainfo.Data.Length != zlexinfo.DataLength) {
							// The current unit is named CLASS= plus the class name when it runs as
							// a method, and otherwise PGM= plus the program name at the ILI
							// program number.
							if (zaili.ILILIAA.LIAMETHD) {
								zlpgclnm1 = "CLASS=" + zaili.ILILIAA.LIACLSA;
							}
							else {
								zlpgclnm1 = "PGM=" + zaili.ILILIAA.LIAPGMA[zaili.ILIPNMN];
							}

							if (zldatainfo.Class) {
								zlpgclnm2 = "CLASS=" + zldatainfo.ProcName;
							}
							else {
								zlpgclnm2 = "PGM=" + zldatainfo.ProcName;
							}
							zlmessage = COBOLMessage.JMP1MESS(zlpcb, 19, 0x80000000, null, new string[] {zlexinfo.DataName, zlpgclnm1, zlpgclnm2});
							Abend.JMP1ABND(zlpcb, 19, zlmessage);
						}
						// ZCEXTATR環境変数チェック
						if (zlpcb.PCBWEXCK == null) {
							if (COBOLEnvironment.JMP1GENV(zlpcb, ZCEXTATR, 0) != ZCNOCHK) {
								zlpcb.PCBWEXCK = "CHECK";
							}
							else {
								zlpcb.PCBWEXCK = ZCNOCHK;
							}
						}
						// コードタイプのチェック
						if (zlpcb.PCBWEXCK == "CHECK" && zldatainfo.DataCode != zaili.ILILIAA.LIACODE) {
							string system;

							// SJIS対応フラグチェック
							if (zlpcb.PCBBPROD) {
								system = "SJIS";
							}
							else {
								system = "ACP";
							}

							if (zaili.ILILIAA.LIAMETHD) {
								zlpgclnm1 = "CLASS=" + zaili.ILILIAA.LIACLSA;
							}
							else {
								zlpgclnm1 = "PGM=" + zaili.ILILIAA.LIAPGMA[zaili.ILIPNMN];
							}
							if (zldatainfo.Class) {
								zlpgclnm2 = "CLASS=" + zldatainfo.ProcName;
							}
							else {
								zlpgclnm2 = "PGM=" + zldatainfo.ProcName;
							}
							// コードタイプによりメッセージを変更
							switch (zaili.ILILIAA.LIACODE) {
							case LIA.LIAACP:
								if (zldatainfo.DataCode == LIA.LIAACPUCS2) {
									zlcodestr = " 'RCS " + system + "/" + system + "-UCS2'.";
								}
								if (zldatainfo.DataCode == LIA.LIAUCS2) {
									zlcodestr = " 'RCS " + system + "/UTF8-UCS2'.";
								}
								break;
							case LIA.LIAACPUCS2:
								if (zldatainfo.DataCode == LIA.LIAACP) {
									zlcodestr = " 'RCS " + system + "-UCS2/" + system + "'.";
								}
								if (zldatainfo.DataCode == LIA.LIAUCS2) {
									zlcodestr = " 'RCS " + system + "-UCS2/UTF8-UCS2'.";
								}
								break;
							case LIA.LIAUCS2:
								if (zldatainfo.DataCode == LIA.LIAACP) {
									zlcodestr = " 'RCS UTF8-UCS2/" + system + "'.";
								}
								if (zldatainfo.DataCode == LIA.LIAACPUCS2) {
									zlcodestr = " 'RCS UTF8-UCS2/" + system + "-UCS2'.";
								}
								break;
							}
							zlmessage = COBOLMessage.JMP1MESS(zlpcb, 19, 0x80000000, null, new string[] {zlexinfo.DataName, zlpgclnm1, zlpgclnm2, zlcodestr});
							Abend.JMP1ABND(zlpcb, 19, zlmessage);
						}
						// Returns the stored array object itself, so bytes written through one
						// unit's reference are seen through every other unit's reference.
						zldata = zldatainfo.Data;

					}
					else {
						// A new name gets a zero-filled buffer of the declared length. It is
						// recorded with this unit's name, method flag and code type as the
						// reference for later checks.
						zldata = new byte[zlexinfo.DataLength];

						if (zaili.ILILIAA.LIAMETHD) {
							zlpgnm = zaili.ILILIAA.LIACLSA;
						}
						else {
							zlpgnm = zaili.ILILIAA.LIAPGMA[zaili.ILIPNMN];
						}
						zldatainfo = new DataInfo(zlpgnm, zaili.ILILIAA.LIAMETHD, zldata, zaili.ILILIAA.LIACODE);
						zlhashref.Add(zlexinfo.DataName, zldatainfo);
					}
					// The slot index follows the item's position in zainfo.
					zadataref[zlcnt] = zldata;
					zlcnt++;
				}
			}
			else {
				Abend.JMP1ABND(zlpcb, 9999, null);
			}
			return 0;
		}// " JMP1EXDT (zla_ili, zla_extcode, zla_extinfo, zla_extdataref)".

		/// <param name="zalia">LIA情報</param>
		/// <param name="zacode">コードタイプ</param>
		/// <param name="zainfo">外部データ情報</param>
		/// <param name="zadataref">外部データ</param>
		/// <returns>int</returns>
		[SuppressMessage("Maintainability", "CA1502: 複雑度が高すぎます")]
		public static int JMP1EXDT(LIA zalia, int zacode, ExternalInfo[] zainfo, object[] zadataref) {
			PCB zlpcb;
			string zlmessage;
			Hashtable zlhashref;
			byte[] zldata = null;
			string zlpgnm;
			DataInfo zldatainfo;
			int zlcnt;
			string zlpgclnm1;
			string zlpgclnm2;
			string zlcodestr = "";

			zlpcb = zalia.LIAPCBA;
			// The table here lives on the PCB, so it is shared by every LIA whose LIAPCBA points
			// to that PCB.
			if (zacode == MEXDATA) {
				// The write lock serialises lookup and insertion on the shared table; the finally
				// block releases it even if an exception leaves the loop.
				StaticLock.JMP1SSYC(zlpcb, (int)StaticLockRequestType.Write, (int)StaticLockProcessId.ExtendedData);
				try {
					if (zlpcb.PCBWEXDT == null) {
						zlpcb.PCBWEXDT = new Hashtable();
					}
					zlhashref = (Hashtable)zlpcb.PCBWEXDT;
					zlcnt = 0;
					foreach (ExternalInfo zlexinfo in zainfo) {
						// 同名の外部データ情報が存在するか
						if (zlhashref.Contains(zlexinfo.DataName)) {
							zldatainfo = (DataInfo)zlhashref[zlexinfo.DataName];
							// 外部データ領域のサイズチェック
							if (zldatainfo.Data.Length != zlexinfo.DataLength) {
								if (zalia.LIAMETHD) {
									zlpgclnm1 = "CLASS=" + zalia.LIACLSA;
								}
								else {
									// Unlike the ILI overload, this overload always names a
									// program by LIAPGMA[0].
									zlpgclnm1 = "PGM=" + zalia.LIAPGMA[0];
								}

								if (zldatainfo.Class) {
									zlpgclnm2 = "CLASS=" + zldatainfo.ProcName;
								}
								else {
									zlpgclnm2 = "PGM=" + zldatainfo.ProcName;
								}
								zlmessage = COBOLMessage.JMP1MESS(zlpcb, 19, 0x80000000, null, new string[] {zlexinfo.DataName, zlpgclnm1, zlpgclnm2});
								Abend.JMP1ABND(zlpcb, 19, zlmessage);
							}
							// ZCEXTATR環境変数チェック
							if (zlpcb.PCBWEXCK == null) {
								if (COBOLEnvironment.JMP1GENV(zlpcb, ZCEXTATR, 0) != ZCNOCHK) {
									zlpcb.PCBWEXCK = "CHECK";
								}
								else {
									zlpcb.PCBWEXCK = ZCNOCHK;
								}
							}
							// コードタイプのチェック
							if (zlpcb.PCBWEXCK == "CHECK" && zldatainfo.DataCode != zalia.LIACODE) {
								string system;

								// SJIS対応フラグチェック
								if (zlpcb.PCBBPROD) {
									system = "SJIS";
								}
								else {
									system = "ACP";
								}

								if (zalia.LIAMETHD) {
									zlpgclnm1 = "CLASS=" + zalia.LIACLSA;
								}
								else {
									zlpgclnm1 = "PGM=" + zalia.LIAPGMA[0];
								}
								if (zldatainfo.Class) {
									zlpgclnm2 = "CLASS=" + zldatainfo.ProcName;
								}
								else {
									zlpgclnm2 = "PGM=" + zldatainfo.ProcName;
								}
								// コードタイプによりメッセージを変更
								switch (zalia.LIACODE) {
								case LIA.LIAACP:
									if (zldatainfo.DataCode == LIA.LIAACPUCS2) {
										zlcodestr = " 'RCS " + system + "/" + system + "-UCS2'.";
									}
									if (zldatainfo.DataCode == LIA.LIAUCS2) {
										zlcodestr = " 'RCS " + system + "/UTF8-UCS2'.";
									}
									break;
								case LIA.LIAACPUCS2:
									if (zldatainfo.DataCode == LIA.LIAACP) {
										zlcodestr = " 'RCS " + system + "-UCS2/" + system + "'.";
									}
									if (zldatainfo.DataCode == LIA.LIAUCS2) {
										zlcodestr = " 'RCS " + system + "-UCS2/UTF8-UCS2'.";
									}
									break;
								case LIA.LIAUCS2:
									if (zldatainfo.DataCode == LIA.LIAACP) {
										zlcodestr = " 'RCS UTF8-UCS2/" + system + "'.";
									}
									if (zldatainfo.DataCode == LIA.LIAACPUCS2) {
										zlcodestr = " 'RCS UTF8-UCS2/" + system + "-UCS2'.";
									}
									break;
								}
								zlmessage = COBOLMessage.JMP1MESS(zlpcb, 19, 0x80000000, null, new string[] {zlexinfo.DataName, zlpgclnm1, zlpgclnm2, zlcodestr});
								Abend.JMP1ABND(zlpcb, 19, zlmessage);
							}
							zldata = zldatainfo.Data;
						}
						else {
							zldata = new byte[zlexinfo.DataLength];

							if (zalia.LIAMETHD) {
								zlpgnm = zalia.LIACLSA;
							}
							else {
								zlpgnm = zalia.LIAPGMA[0];
							}
							zldatainfo = new DataInfo(zlpgnm, zalia.LIAMETHD, zldata, zalia.LIACODE);
							zlhashref.Add(zlexinfo.DataName, zldatainfo);
						}
						zadataref[zlcnt] = zldata;
						zlcnt++;
					}
				}
				finally {
					StaticLock.JMP1SSYC(zlpcb, (int)StaticLockRequestType.Release, (int)StaticLockProcessId.ExtendedData);
				}
			}
			else {
				Abend.JMP1ABND(zlpcb, 9999, null);
			}
			return 0;
		}// " JMP1EXDT (zla_lia, zla_extcode, zla_extinfo, zla_extdataref)".

		/// <summary>
		/// Record kept for each data name: the first declarer's name, whether it was a class, the
		/// buffer handed to every declarer, and the first declarer's code type.
		/// </summary>
		internal sealed class DataInfo {
			//PROCEDURE-NAME
			internal string ProcName;
			//実行形単位名
			//'PGMID='+PROGRAM-ID / 'CLASS='+CLASS-ID
			internal bool Class;
			//外部データ領域
			internal byte[] Data;
			//外部データ宣言プログラムのコードタイプ
			internal int DataCode;

			public DataInfo(string zaprocname, bool zaclass, byte[] zadata, int zacode) {
				ProcName = zaprocname;
				Class = zaclass;
				Data = zadata;
				DataCode = zacode;
			}// "DataInfo (zaprocname, zaclass, zadata, zacode)".
		}// "sealed class DataInfo".
	}// "public sealed class ExternalData".
}
