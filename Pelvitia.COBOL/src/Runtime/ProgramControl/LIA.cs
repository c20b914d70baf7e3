/*
 * Decodes a compiled unit's option bytes into the flags, sign bytes, encodings and blank patterns
 * that the runtime reads from each program or class. zaoption must hold at least 13 bytes: bytes 0
 * to 8 are kept as flag bytes and tested bit by bit, and bytes 9 to 12 form LIAPCSOF. The decimal
 * mode from byte 2 and the code type from byte 7 choose the sign bytes, the encodings and the
 * blank patterns. A value outside the three known modes for either abends with 9999.
 */
using System;
using System.Text;

using Pelvitia.COBOL.Runtime.Environment;

namespace Pelvitia.COBOL.Runtime.ProgramControl {
	public class LIA {
		/// <summary>
		/// LIA
		/// </summary>
		internal readonly char LIALIA1;
		/// <summary>
		/// LIA
		/// </summary>
		internal readonly char LIALIA2;
		/// <summary>
		/// LIA
		/// </summary>
		internal readonly char LIALIA3;

		/// <summary>
		/// Code types come from the low two bits of option byte 7; the remaining value 3 abends in
		/// the constructor.
		/// </summary>
		public const int LIAACPUCS2 = 1;
		public const int LIAACP = 2;
		public const int LIAUCS2 = 0;
		/// <summary>
		/// Decimal modes come from the low two bits of option byte 2; the remaining value 3 abends.
		/// </summary>
		public const int LIADCMFJ = 0;
		public const int LIADCMMF = 1;
		public const int LIADCM88 = 2;

		public PCB LIAPCBA;
		public readonly CodeRegion LIACODEREGION;
		internal byte[] LIAPCSA;
		/// <summary>
		/// One-byte values set from LIADECMAL in the constructor; the two 88 bytes stay 0 except in
		/// mode LIADCM88.
		/// </summary>
		public byte[] LIAZPLS = new byte[1];
		public byte[] LIAZMNS = new byte[1];
		public byte[] LIAZ88P0 = new byte[1];
		public byte[] LIAZ88M0 = new byte[1];
		/// <summary>
		/// Single-byte and two-byte blank patterns, chosen from LIACODE and LIABASP.
		/// </summary>
		public byte[] LIABLKX = new byte[1];
		public byte[] LIABLKN = new byte[2];
		internal string[] LIAPGMA;
		internal string LIACLSA;
		private byte liaflag1;
		internal bool LIAMAIN;
		internal bool LIARECUR;
		internal bool LIAMETHD;
		private byte liaflag2;
		internal bool LIATEST;
		internal bool LIACHECK;
		private byte liaflag3;
		internal bool LIAZWB;
		public int LIADECMAL;
		private byte liaflag4;
		internal bool LIACCHRN;
		private byte liaflag5;
		internal bool LIALVL68;
		internal bool LIALVL74;
		internal bool LIALVL85;
		private byte liaflag6;
		internal byte LIAICODE;
		private byte liaflag7;
		private byte liaflag8;
		public int LIACODE;
		public System.Text.Encoding LIAENCODING_X;
		public System.Text.Encoding LIAENCODING_N;
		public bool LIABASP;
		private byte liaflag9;
		internal bool LIAPPRO;
		internal int LIAPCSOF;
		internal System.Type LIATYPEO;

		public LIA(byte[] zaoption, object[] zacnttb, string[] zaprgnm, string zaclsnm, Type zatype, CodeRegion zacodeRegion) {
			this.liaflag1 = zaoption[0];
			this.liaflag2 = zaoption[1];
			this.liaflag3 = zaoption[2];
			this.liaflag4 = zaoption[3];
			this.liaflag5 = zaoption[4];
			this.liaflag6 = zaoption[5];
			this.liaflag7 = zaoption[6];
			this.liaflag8 = zaoption[7];
			this.liaflag9 = zaoption[8];
			this.LIALIA1 = 'L';
			this.LIALIA2 = 'I';
			this.LIALIA3 = 'A';
			this.LIAPCBA = Management.JMP1PCBD();
			this.LIAPGMA = zaprgnm;
			this.LIACLSA = zaclsnm;
			// Only the first element of zacnttb is used, and it must be a byte array.
			this.LIAPCSA = (byte[])zacnttb[0];
			this.LIAMAIN = (this.liaflag1 & 0x80) != 0;
			this.LIARECUR = (this.liaflag1 & 0x20) != 0;
			this.LIAMETHD = (this.liaflag1 & 0x10) != 0;
			this.LIATEST = (this.liaflag2 & 0x80) != 0;
			this.LIACHECK = (this.liaflag2 & 0x40) != 0;
			this.LIAZWB = (this.liaflag3 & 0x80) != 0;
			// For example, byte 2 = 0x81 sets LIAZWB and selects mode 1 (LIADCMMF), giving the
			// sign bytes 0x30 and 0x70.
			this.LIADECMAL = this.liaflag3 & 0x03;
			this.LIAZ88P0[0] = 0x00;
			this.LIAZ88M0[0] = 0x00;
			if (LIADECMAL == LIADCMFJ) {
				LIAZPLS[0] = 0x40;
				LIAZMNS[0] = 0x50;
			}
			else if (LIADECMAL == LIADCMMF) {
				LIAZPLS[0] = 0x30;
				LIAZMNS[0] = 0x70;
			}
			else if (LIADECMAL == LIADCM88) {
				LIAZPLS[0] = 0x40;
				LIAZMNS[0] = 0x49;
				LIAZ88P0[0] = 0x7B;
				LIAZ88M0[0] = 0x7D;
			}
			else {
				Abend.JMP1ABND(this.LIAPCBA, 9999, null);
			}
			this.LIACCHRN = (this.liaflag4 & 0x80) != 0;
			// Byte 4 is a level value: 1, 2 or 3 sets exactly one of the three flags, and any
			// other value sets none.
			this.LIALVL68 = (this.liaflag5 == 1);
			this.LIALVL74 = (this.liaflag5 == 2);
			this.LIALVL85 = (this.liaflag5 == 3);
			this.LIAICODE = this.liaflag6;
			this.LIACODE = this.liaflag8 & 0x03;
			// LIABASP is true when bit 0x80 is clear, and it chooses which of the two patterns
			// fills LIABLKN.
			this.LIABASP = ((this.liaflag8 & 0x80) == 0);
			// For example, byte 7 = 0x81 gives LIACODE 1 (LIAACPUCS2) with LIABASP false, so the
			// national encoding is Unicode and LIABLKN becomes 0x00, 0x30.
			if (LIACODE == LIAACPUCS2) {
				LIAENCODING_X = Pelvitia.COBOL.Runtime.Environment.Encoding.Default;
				LIAENCODING_N = System.Text.Encoding.Unicode;
				LIABLKX[0] = 0x20;
				if (LIABASP) {
					LIABLKN[0] = 0x20;
					LIABLKN[1] = 0x00;
				}
				else {
					LIABLKN[0] = 0x00;
					LIABLKN[1] = 0x30;
				}
			}
			else if (LIACODE == LIAACP) {
				LIAENCODING_X = Pelvitia.COBOL.Runtime.Environment.Encoding.Default;
				LIAENCODING_N = Pelvitia.COBOL.Runtime.Environment.Encoding.Default;
				LIABLKX[0] = 0x20;
				if (LIABASP) {
					LIABLKN[0] = 0x20;
					LIABLKN[1] = 0x20;
				}
				else {
					LIABLKN[0] = 0x81;
					LIABLKN[1] = 0x40;
				}
			}
			else if (LIACODE == LIAUCS2) {
				LIAENCODING_X = System.Text.Encoding.UTF8;
				LIAENCODING_N = System.Text.Encoding.Unicode;
				LIABLKX[0] = 0x20;
				if (LIABASP) {
					LIABLKN[0] = 0x20;
					LIABLKN[1] = 0x00;
				}
				else {
					LIABLKN[0] = 0x00;
					LIABLKN[1] = 0x30;
				}
			}
			else {
				Abend.JMP1ABND(this.LIAPCBA, 9999, null);
			}

			// As with LIABASP, this flag is true when the tested bit is clear.
			this.LIAPPRO = ((this.liaflag9 & 0x80) == 0);
			// Reads bytes 9 to 12 in the machine's byte order, which is why zaoption must be at
			// least 13 bytes long.
			this.LIAPCSOF = BitConverter.ToInt32(zaoption, 9);
			this.LIATYPEO = zatype;
			this.LIACODEREGION = zacodeRegion;
		}// " LIA (zaoption zacnttb, zaprgnm, zaclsnm, zatype)".
	}// "public class LIA".
}
