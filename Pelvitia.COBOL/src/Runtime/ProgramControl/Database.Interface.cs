using System.Collections.Generic;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.SQL;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
	/// <summary>
	///     COBOL向けSQLドライバ用インターフェース
	/// </summary>
	public interface IComDatabaseDriver
	{
		/// <summary>
		///     DBサブルーチン初期化処理
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <param name="zaSqlBlock">[in] SQLブロック</param>
		/// <param name="zaSqlBaseInfo">[in] SQL共通情報</param>
		/// <param name="zaSqlCnn">[in] DB接続情報</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9CONNECT(RCB zarcb, ref SqlBlock zaSqlBlock, ref SqlBaseInfo zaSqlBaseInfo, SqlCnn zaSqlCnn);

		/// <summary>
		///     切断要求
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <param name="zaSqlBlock">[in] SQLブロック</param>
		/// <param name="zaSqlBaseInfo">[in] SQL共通情報</param>
		/// <param name="zaSqlCnn">[in] DB接続情報</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9DISCNCT(RCB zarcb, ref SqlBlock zaSqlBlock, ref SqlBaseInfo zaSqlBaseInfo, SqlCnn zaSqlCnn, ref Queue<SqlCnn> zaDisCnn);

		/// <summary>
		///     コミットロールバック
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <param name="zaSqlBlock">[in] SQLブロック</param>
		/// <param name="zaSqlBaseInfo">[in] SQL共通情報</param>
		/// <param name="zaSqlCnn">[in] DB接続情報</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9CMITRBK(RCB zarcb, ref SqlBlock zaSqlBlock, ref SqlBaseInfo zaSqlBaseInfo, SqlCnn zaSqlCnn);

		/// <summary>
		///     処理ブロック単位で保留状態にあるSQL文を強制的に実行可能にする
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <param name="zaSqlBlock">[in] SQLブロック</param>
		/// <param name="zaSqlCnn">[in] DB接続情報</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9PDNGSQL(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn);

		/// <summary>
		///     SQL文の解析を行う
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <param name="zaSqlBlock">[in] SQLブロック</param>
		/// <param name="zaSqlCnn">[in] DB接続情報</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9PREPARE(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn);

		/// <summary>
		///     SQL文を実行する
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <param name="zaSqlBlock">[in] SQLブロック</param>
		/// <param name="zaSqlCnn">[in] DB接続情報</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9EXECUTE(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn);

		/// <summary>
		///     ストアドプロシージャを呼び出す
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <param name="zaSqlBlock">[in] SQLブロック</param>
		/// <param name="zaSqlCnn">[in] DB接続情報</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9CALLPRO(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn);

		/// <summary>
		///     静的カーソルオープン
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <param name="zaSqlBlock">[in] SQLブロック</param>
		/// <param name="zaSqlCnn">[in] DB接続情報</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9SCSROPN(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn);

		/// <summary>
		///     動的カーソルオープン
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <param name="zaSqlBlock">[in] SQLブロック</param>
		/// <param name="zaSqlCnn">[in] DB接続情報</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9DCSROPN(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn);

		/// <summary>
		///     カーソルクローズ
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <param name="zaSqlBlock">[in] SQLブロック</param>
		/// <param name="zaSqlCnn">[in] DB接続情報</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9CSRCLOS(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn);

		/// <summary>
		///     キャッシュされたデータを取得する
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <param name="zaSqlBlock">[in] SQLブロック</param>
		/// <param name="zaSqlCnn">[in] DB接続情報</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9CSREXEC(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn);

		/// <summary>
		///     ステートメント情報データベース開放
		/// </summary>
		/// <param name="zaSqlBaseInfo">[in] SQL共通情報</param>
		/// <param name="zaSqlUnit">[in] SQLUNIT情報</param>
		/// <param name="zaUnitKey">[in] Unitキー情報</param>
		void JMP9STMTCLR(ref SqlBaseInfo zaSqlBaseInfo, ref SqlUnit zaSqlUnit, object zaUnitKey);

		/// <summary>
		///     初期化処理
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		/// <returns>成功: 0 失敗: -1</returns>
		int JMP9INITIALIZE(RCB zarcb);

		/// <summary>
		///     実行単位内の接続リソース開放
		/// </summary>
		/// <param name="zarcb">[in] RCB</param>
		void JMP9GCFREE(RCB zarcb);
	}
}
