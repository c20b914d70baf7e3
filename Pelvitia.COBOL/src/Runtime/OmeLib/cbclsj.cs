#pragma warning disable CS1591

namespace Pelvitia.COBOL.Runtime.OmeLib {
	/// <summary>  Class Condition Check for Internal Code Table
	/// </summary>
	/// <param name="OPD2">          : OPD2    In
	/// </param>
	/// <param name="OPD3">          : Code Table In
	/// </param>	
	/// <param name="OPINF_CLS">     : Class
	/// </param>
	/// <returns>                    : Non0:NG 0:OK
	/// </returns>
	public static class cbclsj {
		/// <summary>
		/// Each byte indexes the table, so the table needs 256 entries from OPD3_OFS. A zero entry
		/// means the byte is in the class. A count of zero passes.
		/// </summary>
		public static int CBCLSJV1(byte[] OPD2, int OPD2_OFS, byte[] OPD3, int OPD3_OFS, int OPD4_VAL) {
			if (OPD4_VAL == 0)
				return 0;

			int i;
			int d;
			byte c;

			d = OPD2_OFS;
			for (i = 0; i < OPD4_VAL; i++) {
				c = OPD2[d++];

				if (OPD3[OPD3_OFS + c] != (byte)0)
					return -1;
			}
			return (0);
		}

		/// <summary>
		/// The table is indexed by byte value and needs 256 entries from OPD3_OFS; a zero entry
		/// means the byte is in the class. The last or first byte is checked even when OPD2_L is 0.
		/// </summary>
		public static int CBCLSJ(byte[] OPD2, int OPD2_OFS, int OPD2_L, byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPINF_CLS) {
			int i;
			int d;
			byte c, x;

			switch (OPINF_CLS) {
				case 1:         // ALPHABETIC
				case 2:         // ALPHABETIC-UPPER
					d = OPD2_OFS;
					for (i = 0; i < OPD2_L - 1; i++) {
						c = OPD2[d++];
						x = OPD3[OPD3_OFS + c];
						if (x != (byte)0)
							return -1;
					}
					// The last byte may be in the class or have an entry equal to entry 15.
					c = OPD2[d++];
					x = OPD3[OPD3_OFS + c];
					if (x == (byte)0)
						break;
					if (x != OPD3[OPD3_OFS + 15])
						return -1;
					break;
				case 6:         // ALPHABETIC-JIS
					d = OPD2_OFS;
					for (i = 0; i < OPD2_L - 1; i++) {
						c = OPD2[d++];
						x = OPD3[OPD3_OFS + c];
						if (x != (byte)0)
							return -1;
					}
					// The last byte may be in the class or match entry 64.
					c = OPD2[d++];
					x = OPD3[OPD3_OFS + c];
					if (x != (byte)0 && x != OPD3[OPD3_OFS + 64])
						return -1;
					break;
				case 7:
					d = OPD2_OFS;
					// Case 7 applies the entry 64 rule to the first byte instead of the last.
					c = OPD2[d++];
					x = OPD3[OPD3_OFS + c];
					if (x != (byte)0 && x != OPD3[OPD3_OFS + 64])
						return -1;
					for (i = 0; i < OPD2_L - 1; i++) {
						c = OPD2[d++];
						x = OPD3[OPD3_OFS + c];
						if (x != (byte)0)
							return -1;
					}
					break;
				case 4:         // NUMERIC OFL
					// A trailing '+' or '-' sign is required, and the bytes before it must be in
					// the class.
					c = OPD2[OPD2_OFS + OPD2_L - 1];
					if (c != 0x2B && c != 0x2D)
						return -1;
					d = OPD2_OFS;
					for (i = 0; i < OPD2_L - 1; i++) {
						c = OPD2[d++];
						x = OPD3[OPD3_OFS + c];
						if (x != (byte)0)
							return -1;
					}
					break;
				case 5:         // NUMERIC LFL
					// A leading sign is required, so the scan starts one byte later.
					c = OPD2[OPD2_OFS];
					if (c != 0x2B && c != 0x2D)
						return -1;
					d = OPD2_OFS + 1;
					for (i = 0; i < OPD2_L - 1; i++) {
						c = OPD2[d++];
						x = OPD3[OPD3_OFS + c];
						if (x != (byte)0)
							return -1;
					}
					break;
				default:      	// NUMERIC TS & ALPHAN & NUMERIC S & NUMERIC
					d = OPD2_OFS;
					for (i = 0; i < OPD2_L; i++) {
						c = OPD2[d++];
						x = OPD3[OPD3_OFS + c];
						if (x != (byte)0)
							return -1;
					}
					break;
			}
			return (0);
		}
	}
}
