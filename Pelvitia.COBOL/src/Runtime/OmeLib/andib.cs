/*
 * Computes a bytewise AND of two byte operands into a destination buffer. The two immediate
 * variants first turn a string literal into a byte array, then pass it to the shared loop as the
 * second or third operand, starting at offset zero.
 */
#pragma warning disable CS1591
using System;

namespace Pelvitia.COBOL.Runtime.OmeLib {

	/// <summary>  Bit AND for BIT
	/// </summary>
	/// <param name="OPD1">              : OPD1    In / Out
	/// </param>
	/// <param name="OPD2">              : OPD2    In
	/// </param>
	/// <param name="OPD3">              : OPD3    In
	/// </param>
	public static class andib {

		public static void ANDIB_IMM1(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_BL, string OPD2S, int OPD2_BL, byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_BL) {
			// Generate OPD2 from OPD2s
			byte[] OPD2Buf = new byte[OPD2S.Length << 1];
			// The buffer is sized at two bytes per character of the string.
			CONVCOB.StringToGetBytes(OPD2Buf, OPD2S);
			byte[] OPD2 = new byte[OPD2Buf.Length];
			// Only the first OPD1_L bytes are taken, and BlockCopy throws if OPD1_L exceeds twice
			// the string length.
			Buffer.BlockCopy(OPD2Buf, 0, OPD2, 0, OPD1_L);
			ANDIB(OPD1, OPD1_OFS, OPD1_L, OPD1_BL, OPD2, 0, OPD1_L, OPD2_BL, OPD3, OPD3_OFS, OPD3_L, OPD3_BL);
		}

		public static void ANDIB_IMM2(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_BL, byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_BL, string OPD3S, int OPD3_BL) {
			// Generate OPD3 from OPD3s
			byte[] OPD3Buf = new byte[OPD3S.Length << 1];
			CONVCOB.StringToGetBytes(OPD3Buf, OPD3S);
			byte[] OPD3 = new byte[OPD3Buf.Length];
			Buffer.BlockCopy(OPD3Buf, 0, OPD3, 0, OPD1_L);
			ANDIB(OPD1, OPD1_OFS, OPD1_L, OPD1_BL, OPD2, OPD2_OFS, OPD2_L, OPD1_BL, OPD3, 0, OPD1_L, OPD1_BL);
		}

		public static void ANDIB(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_BL, byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_BL, byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_BL) {
			int i;
			int d1 = OPD1_OFS;
			int d2 = OPD2_OFS;
			int d3 = OPD3_OFS;

			// The loop runs OPD1_L times, so both sources need at least OPD1_L bytes past their
			// offsets. For example, 0xF0 AND 0x3C stores 0x30.
			for (i = 0; i < OPD1_L; i++)
				OPD1[d1++] = (byte)((OPD2[d2++] & OPD3[d3++]));
		}
	}
}
