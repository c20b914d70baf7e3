namespace Pelvitia.COBOL.Runtime.ProgramControl;

using Pelvitia.COBOL.Interfaces;

/// <summary>
/// Supplies console input for ACCEPT by assign name.
/// </summary>
public interface IComAcceptConsole {
	/// <summary>
	/// ドライバ  Accept console 実装エントリです。
	/// </summary>
	/// <param name="zaili">ファイル管理領域へのポインタ</param>
	/// <param name="zaddname">アサイン名</param>
	string JMP1CNSL_READ(ILI zaili, string zaddname);
}
