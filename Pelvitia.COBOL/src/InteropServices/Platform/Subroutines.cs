using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.InteropServices.Platform {
	/// <summary>
	/// Entries of the native COBOL runtime that starts and ends its run unit: JMPCINT2 starts it,
	/// JMPCINT3 ends the run unit that JMPCINT2 started, and JMPCINT4 ends it whatever the number
	/// of starts. Each returns 0 when done. Where the library is absent, the call raises
	/// DllNotFoundException, which the JMPCINT2/3/4 routines report as PlatformNotSupportedException.
	/// </summary>
	public static class Subroutines {
		private const string LIBRARY = "JMPCINT";

		[DllImport(LIBRARY)]
		public static extern int JMPCINT2();

		[DllImport(LIBRARY)]
		public static extern int JMPCINT3();

		[DllImport(LIBRARY)]
		public static extern int JMPCINT4();
	}
}
