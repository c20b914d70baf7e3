using System;

namespace Pelvitia.COBOL.InteropServices.Win32
{
	/// <summary>
	/// COBOL データのエンコードのセットを定義するクラス。
	/// </summary>
	public class COBOLDataEncodingSet
	{
		/// <summary>
		/// 使用時の種別。
		/// </summary>
		public enum Usage
		{
			/// <summary>USAGE DISPLAY</summary>
			Display = 0,
			/// <summary>USAGE NATIONAL</summary>
			National = 1,
			/// <summary>使用時の種別の数</summary>
			Limit_Usage = 2,
		}

		/// <summary>
		/// Each set pairs the DISPLAY encoding with the NATIONAL encoding, in that order.
		/// </summary>
		private static readonly COBOLDataEncodingSet acp_acpZenkakuPadding = new COBOLDataEncodingSet(
			COBOLDataEncoding.ACP, COBOLDataEncoding.ACPZenkakuPadding);
		private static readonly COBOLDataEncodingSet acp_ucs2le = new COBOLDataEncodingSet(
			COBOLDataEncoding.ACP, COBOLDataEncoding.UCS2LE);
		private static readonly COBOLDataEncodingSet acp_ucs2be = new COBOLDataEncodingSet(
			COBOLDataEncoding.ACP, COBOLDataEncoding.UCS2BE);
		private static readonly COBOLDataEncodingSet utf8_ucs2le = new COBOLDataEncodingSet(
			COBOLDataEncoding.UTF8, COBOLDataEncoding.UCS2LE);
		private static readonly COBOLDataEncodingSet utf8_ucs2be = new COBOLDataEncodingSet(
			COBOLDataEncoding.UTF8, COBOLDataEncoding.UCS2BE);
		private static readonly COBOLDataEncodingSet utf8_ucs2leZenkakuPadding = new COBOLDataEncodingSet(
			COBOLDataEncoding.UTF8, COBOLDataEncoding.UCS2LEZenkakuPadding);
		private static readonly COBOLDataEncodingSet utf8_ucs2beZenkakuPadding = new COBOLDataEncodingSet(
			COBOLDataEncoding.UTF8, COBOLDataEncoding.UCS2BEZenkakuPadding);
		/// <summary>
		/// Pairs the triple-sized ACP encoding for DISPLAY with ACP full-width padding for
		/// NATIONAL.
		/// </summary>
		private static readonly COBOLDataEncodingSet acpTripleSized_acpZenkakuPadding = new COBOLDataEncodingSet(
			COBOLDataEncoding.ACPTripleSized, COBOLDataEncoding.ACPZenkakuPadding);

		#region Properties

		/// <summary>
		/// ACP エンコーディングセット、NATIONAL エンコーディングに ACPZenkakuPadding 型を使用。
		/// </summary>
		public static COBOLDataEncodingSet ACP_ACPZenkakuPadding
		{
			get { return acp_acpZenkakuPadding; }
		}

		/// <summary>
		/// ACP/UCS-2 エンコーディングセット。
		/// </summary>
		public static COBOLDataEncodingSet ACP_UCS2
		{
			// ACP_UCS2, UTF8_UCS2 and UTF8_UCS2ZenkakuPadding are aliases for the little-endian
			// sets.
			get { return ACP_UCS2LE; }
		}

		/// <summary>
		/// ACP/UCS-2LE エンコーディングセット。
		/// </summary>
		public static COBOLDataEncodingSet ACP_UCS2LE
		{
			get { return acp_ucs2le; }
		}

		/// <summary>
		/// ACP/UCS-2BE エンコーディングセット。
		/// </summary>
		public static COBOLDataEncodingSet ACP_UCS2BE
		{
			get { return acp_ucs2be; }
		}

		/// <summary>
		/// UTF-8/UCS-2 エンコーディングセット。
		/// </summary>
		public static COBOLDataEncodingSet UTF8_UCS2
		{
			get { return UTF8_UCS2LE; }
		}

		/// <summary>
		/// UTF-8/UCS-2LE エンコーディングセット。
		/// </summary>
		public static COBOLDataEncodingSet UTF8_UCS2LE
		{
			get { return utf8_ucs2le; }
		}

		/// <summary>
		/// UTF-8/UCS-2BE エンコーディングセット。
		/// </summary>
		public static COBOLDataEncodingSet UTF8_UCS2BE
		{
			get { return utf8_ucs2be; }
		}

		/// <summary>
		/// UTF-8/UCS-2 エンコーディングセット、UCS-2 エンコーディングは UCS2ZenkakuPadding 型を使用。
		/// </summary>
		public static COBOLDataEncodingSet UTF8_UCS2ZenkakuPadding
		{
			get { return UTF8_UCS2LEZenkakuPadding; }
		}

		/// <summary>
		/// UTF-8/UCS-2LE エンコーディングセット、UCS-2LE エンコーディングは UCS2ZenkakuPadding 型を使用。
		/// </summary>
		public static COBOLDataEncodingSet UTF8_UCS2LEZenkakuPadding
		{
			get { return utf8_ucs2leZenkakuPadding; }
		}

		/// <summary>
		/// UTF-8/UCS-2BE エンコーディングセット、UCS-2BE エンコーディングは UCS2ZenkakuPadding 型を使用。
		/// </summary>
		public static COBOLDataEncodingSet UTF8_UCS2BEZenkakuPadding
		{
			get { return utf8_ucs2beZenkakuPadding; }
		}

		/// <summary>
		/// ACPTripleSized/ACP_ACPZenkakuPadding エンコーディングセット。
		/// </summary>
		public static COBOLDataEncodingSet ACPTripleSized_ACPZenkakuPadding
		{
			get { return acpTripleSized_acpZenkakuPadding; }
		}

		/// <summary>
		/// 使用時 (DISPLAY, NATIONAL) インデックスアクセス。
		/// </summary>
		public COBOLDataEncoding this[Usage usage]
		{
			// The array index is the Usage value, so Display is 0 and National is 1; Limit_Usage
			// or any other value throws IndexOutOfRangeException.
			get { return dataEncodings[(int)usage]; }
		}

		/// <summary>
		/// 使用時が DISPLAY の文字エンコード。
		/// </summary>
		public COBOLDataEncoding DisplayEncoding
		{
			get { return this[Usage.Display]; }
		}

		/// <summary>
		/// 使用時が NATIONAL の文字エンコード。
		/// </summary>
		public COBOLDataEncoding NationalEncoding
		{
			get { return this[Usage.National]; }
		}
		#endregion

		private COBOLDataEncoding[] dataEncodings;

		/// <summary>
		/// この文字エンコードセットを生成する。
		/// </summary>
		/// <param name="displayEncoding">使用時が DISPLAY の文字エンコード</param>
		/// <param name="nationalEncoding">使用時が NATIONAL の文字エンコード</param>
		/// <exception cref="ArgumentNullException"><paramref name="displayEncoding"/> is null.<br/>-or-<br/><paramref name="nationalEncoding"/> is null.</exception>
		public COBOLDataEncodingSet(COBOLDataEncoding displayEncoding, COBOLDataEncoding nationalEncoding)
		{
			if (displayEncoding == null)
			{
				throw new ArgumentNullException("displayEncoding");
			}
			if (nationalEncoding == null)
			{
				throw new ArgumentNullException("nationalEncoding");
			}
			// Order must follow the Usage values because the indexer reads by (int)usage.
			dataEncodings = new COBOLDataEncoding[2] { displayEncoding, nationalEncoding };
		}
	}
}
