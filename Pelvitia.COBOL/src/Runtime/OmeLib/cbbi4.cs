#pragma warning disable CS1591


namespace Pelvitia.COBOL.Runtime.OmeLib {
	/// <summary>  Compare for INTEGER
	/// </summary>
	/// <param name="OPD2_LOW">      : OPD2 Low  Word In
	/// </param>
	/// <param name="OPD2_HI">       : OPD2 High Word In
	/// </param>
	/// <param name="OPD3_LOW">      : OPD3 Low  Word In
	/// </param>
	/// <param name="OPD3_HI">       : OPD3 High Word In
	/// </param>
	/// <returns>                    : EQ:0 HI: 1 LO:-1
	/// </returns>
	public static class cbbi4 {
		/// <summary>
		/// High words compare signed and decide first; low words compare unsigned. Example: with
		/// equal high words, a low word of -1 counts as 0xFFFFFFFFFFFFFFFF, so it ranks above 0.
		/// </summary>
		public static int CBBI4(long OPD2_LOW, long OPD2_HI, long OPD3_LOW, long OPD3_HI) {
			if (OPD2_HI > OPD3_HI)
				return 1;
			else if (OPD2_HI < OPD3_HI)
				return -1;
			else if ((ulong)OPD2_LOW > (ulong)OPD3_LOW)
				return 1;
			else if ((ulong)OPD2_LOW < (ulong)OPD3_LOW)
				return -1;

			return 0;
		}
	}
}
