namespace Pelvitia.COBOL.Runtime.ProgramControl {
	/// <summary>
	/// EntryPointから渡されるプログラム情報。
	/// </summary>
	public sealed class ILI {
		/// <summary>
		/// プログラム番号
		/// </summary>
		public int ILIPNMN;
		/// <summary>
		/// LIA
		/// </summary>
		public LIA ILILIAA;
		/// <summary>
		/// RCB
		/// </summary>
		public RCB ILIRCBA;

		/// <summary>
		/// プログラム情報コンストラクタ
		/// </summary>
		/// <param name="zapgnum">プログラム番号</param>
		/// <param name="zalia">LIA</param>
		public ILI(int zapgnum, LIA zalia) {
			this.ILIPNMN = zapgnum;
			this.ILILIAA = zalia;
			// Always binds to RCB slot 0, whatever program number is passed.
			this.ILIRCBA = Management.JMP1GRCB(0);
		}// " ILI (zapgnum, zalia)".
	}// "public sealed class ILI ".
}
