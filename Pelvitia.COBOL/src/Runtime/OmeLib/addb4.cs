/*
 * Adds two 128-bit integers given as low and high 64-bit words and writes both result words into
 * OPD1 through CONVCOB.
 */
#pragma warning disable

namespace Pelvitia.COBOL.Runtime.OmeLib
{
	public static class addb4
	{
		/// <summary>ADDB4</summary>
		public static void ADDB4(long OPD2_VALL, long OPD2_VALH, long OPD3_VALL, long OPD3_VALH, byte[] OPD1, int OPD1_OFS, int OPD1_L)
		{
			ulong ov = 0;
			long r_val = (long)(OPD2_VALL + OPD3_VALL);
			// An unsigned low sum below its first addend has wrapped, so one is carried into the
			// high word.
			if ((ulong)(OPD2_VALL + OPD3_VALL) >= (ulong)OPD2_VALL)
			{
				ov = (ulong)(OPD2_VALH + OPD3_VALH);
			}
			else
			{
				ov = (ulong)(OPD2_VALH + OPD3_VALH + 1);
			}
			CONVCOB.ConvU8ToCobol_HL((ulong)(r_val), OPD1, OPD1_OFS, OPD1_L, true);
			CONVCOB.ConvU8ToCobol_HL(ov, OPD1, OPD1_OFS, OPD1_L, false);
		}
	}
}
