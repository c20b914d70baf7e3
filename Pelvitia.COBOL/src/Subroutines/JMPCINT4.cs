/*
 * Exposes JMPCINT4 as a COBOL program. Procedure forwards to the platform subroutine of the same
 * name and returns 0.
 */
using Pelvitia.COBOL;
using System;

namespace Pelvitia.COBOL.Subroutines {
	#region RUN-UNIT Top Program
	public sealed class JMPCINT4 : global::Pelvitia.COBOL.Program {
		
		/// <summary>
		/// プライベートコンストラクタ
		/// </summary>
		private JMPCINT4() {}

		#region 自プログラムProcedure部
		/// <summary>
		/// プログラムの制御構文
		/// </summary>
		[global::Pelvitia.COBOL.CBLRoutineAttribute("JMPCINT4")]
		public static int Procedure() {

			try {
				global::Pelvitia.COBOL.InteropServices.Platform.Subroutines.JMPCINT4();
			} catch (DllNotFoundException) {
				// A missing native library is reported as PlatformNotSupportedException; every
				// other exception propagates unchanged.
				throw new PlatformNotSupportedException();
			}
			return 0;
		}
		#endregion
		/// <summary>
		///　キャンセル構文
		/// </summary>
		public static void __Cancel() {
		}

	}
	#endregion
}
