using System;
using Pelvitia.COBOL.Subroutines;

namespace Pelvitia.COBOL.InteropServices.Win32
{
	/// <summary>
	/// レコードが不正な場合にスローされる例外クラス。
	/// </summary>
	[Serializable]
	public class BadRecordException : InteropException
	{
		/// <summary>
		/// Pelvitia.COBOL.InteropServices.Win32.BadRecordExceptionクラスの新しいインスタンスを初期化し、空の値を返します。
		/// </summary>
		public BadRecordException()
		{
		}
		/// <summary>
		/// Pelvitia.COBOL.InteropServices.Win32.BadRecordExceptionクラスの新しいインスタンスを初期化し、指定したエラー メッセージを返します。<br/>
		/// </summary>
		/// <param name="message">エラー内容</param>
		public BadRecordException(string message) : base(message)
		{
		}
		/// <summary>
		/// Pelvitia.COBOL.InteropServices.Win32.BadRecordExceptionクラスの新しいインスタンスを初期化し、指定したエラー メッセージと、この例外の原因となった内部例外への参照を返します。<br/>
		/// </summary>
		/// <param name="message">エラー内容</param>
		/// <param name="innerException">原因となる例外</param>
		public BadRecordException(string message, Exception innerException) : base(message, innerException)
		{
		}
		/// <summary>
		/// Pelvitia.COBOL.InteropServices.Win32.BadRecordExceptionクラスの新しいインスタンスを初期化し、指定したシリアル化情報とストリーミングコンテキスト情報を返します。<br/>
		/// </summary>
		/// <param name="info">SerializationInfo クラスには、オブジェクトのシリアル化またはデシリアル化に必要なすべてのデータが保持されます。</param>
		/// <param name="context">情報の送信元と送信先を記述する StreamingContext ストリーム コンテキスト構造体。</param>
		public BadRecordException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
}
