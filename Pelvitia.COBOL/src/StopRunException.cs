/*
 * Thrown to carry a STOP RUN out of the running program; no constructor sets Programstatus, so it
 * stays 0 until the thrower assigns the exit status.
 */
using System;
using System.Runtime.Serialization;

namespace Pelvitia.COBOL {
	/// <summary>
	///	STOP RUN文呼び出し時の例外クラス
	/// </summary>
	[Serializable()]
	public class StopRunException : ApplicationException {
		/// <summary>
		///	プログラムの終了ステータスを保存する
		/// </summary>
		public int	Programstatus;

		public StopRunException() : base() {
		}

		public StopRunException(String zamessage) : base(zamessage)
		{
		}

		public StopRunException(String zamessage, Exception zaexception) :
			base(zamessage, zaexception) {
		}

		protected StopRunException(SerializationInfo zainfo,
								   StreamingContext  zacontext) :
			base(zainfo, zacontext) {
		}
	}
}
