/*
 * Describes how one kind of COBOL text field is stored: a .NET Encoding, the byte sequence that
 * fills unused space at a field's end, the byte multiple a field length must respect, and a single
 * filler byte for gaps shorter than that. Shared static instances pair Encoding.Default, UTF-8 and
 * UTF-16 little- or big-endian with half- or full-width space padding. COBOLDataEncodingSet
 * combines them per USAGE, and COBOLDataEncodingMarshaler reads them when it trims and pads
 * fields. GetNativeDataSize gives the byte size a field needs in this encoding; the base class
 * keeps the managed size.
 */
using System;
using System.Text;

namespace Pelvitia.COBOL.InteropServices.Win32
{
	public class COBOLDataEncoding
	{
		/// <summary>半角スペース(ASCII)</summary>
		public const byte ASCIISpace = (byte)'\x20'; // 32, 0x20
		/// <summary>
		/// Static initializers run in textual order, so these arrays must stay above the instances
		/// below. If they were declared after the instances they would still be null when the
		/// instances are built, and the constructor would throw ArgumentNullException during type
		/// initialization.
		/// </summary>
		private static readonly byte[] asciiDefaultDataPadding = new byte[] { ASCIISpace }; // 32
		private static readonly byte[] acpZenkakuDataPadding = new byte[] { 0x81, 0x40 }; // 129, 64 = 全角スペース(ACP)。U+3000
		private static readonly byte[] ucs2leDefaultDataPadding = new byte[] { 0x20, 0x00 }; // 32, 0
		private static readonly byte[] ucs2beDefaultDataPadding = new byte[] { 0x00, 0x20 }; // 0, 32
		private static readonly byte[] ucs2leZenkakuDataPadding = new byte[] { 0x00, 0x30 }; // 0, 48 = 全角スペース(UCS-2)。U+3000
		private static readonly byte[] ucs2beZenkakuDataPadding = new byte[] { 0x30, 0x00 }; // 48, 0 = 全角スペース(UCS-2)。U+3000

		#region Instances

		/// <summary>
		/// Every caller gets the same shared object. DataPadding returns the stored array itself,
		/// so writing into it would change the padding for all users of that instance.
		/// </summary>
		private static readonly COBOLDataEncoding acp = new COBOLDataEncoding(Encoding.Default, asciiDefaultDataPadding, 1, ASCIISpace);
		/// <summary>
		/// The padding unit here is two bytes, so the alignment is 2. GetTextDataLength therefore
		/// rejects a field of this encoding whose byte length is odd.
		/// </summary>
		private static readonly COBOLDataEncoding acpZenkakuPadding = new COBOLDataEncoding(Encoding.Default, acpZenkakuDataPadding, 2, ASCIISpace);
		private static readonly COBOLDataEncoding utf8 = new COBOLDataEncoding(Encoding.UTF8, asciiDefaultDataPadding, 1, ASCIISpace);
		private static readonly COBOLDataEncoding ucs2le = new COBOLDataEncoding(Encoding.Unicode, ucs2leDefaultDataPadding, 2, ASCIISpace);
		private static readonly COBOLDataEncoding ucs2leZenkakuPadding = new COBOLDataEncoding(Encoding.Unicode, ucs2leZenkakuDataPadding, 2, ASCIISpace);
		private static readonly COBOLDataEncoding ucs2be = new COBOLDataEncoding(Encoding.BigEndianUnicode, ucs2beDefaultDataPadding, 2, ASCIISpace);
		private static readonly COBOLDataEncoding ucs2beZenkakuPadding = new COBOLDataEncoding(Encoding.BigEndianUnicode, ucs2beZenkakuDataPadding, 2, ASCIISpace);
		/// <summary>
		/// This is the only instance built from a derived type. GetNativeDataSize calls the virtual
		/// GetNativeDataSizeImpl, so any override in that type decides the native size instead of
		/// the base rule.
		/// </summary>
		private static readonly COBOLDataEncoding acpTripleSized = new RatedNativeSizeCOBOLDataEncoding(Encoding.Default, asciiDefaultDataPadding, 1, ASCIISpace, 1, 3);

		#endregion

		#region Properties

		/// <summary>半角スペース(ASCII) のバイト列。(32)</summary>
		public static byte[] ASCIIDefaultDataPadding
		{
			get { return asciiDefaultDataPadding; }
		}
		/// <summary>全角スペース(ACP) のバイト列。(129, 64)</summary>
		public static byte[] ACPZenkakuDataPadding
		{
			get { return acpZenkakuDataPadding; }
		}
		/// <summary>半角スペース(UCS-2) のバイト列。(32, 0)</summary>
		public static byte[] UCS2DefaultDataPadding
		{
			get { return ucs2leDefaultDataPadding; }
		}

		/// <summary>半角スペース(UCS-2LE) のバイト列。(32, 0)</summary>
		public static byte[] UCS2LEDefaultDataPadding
		{
			get { return ucs2leDefaultDataPadding; }
		}

		/// <summary>半角スペース(UCS-2BE) のバイト列。(0, 32)</summary>
		public static byte[] UCS2BEDefaultDataPadding
		{
			get { return ucs2beDefaultDataPadding; }
		}

		/// <summary>全角スペース(UCS-2) のバイト列。(0, 48)</summary>
		public static byte[] UCS2ZenkakuDataPadding
		{
			get { return ucs2leZenkakuDataPadding; }
		}

		/// <summary>全角スペース(UCS-2LE) のバイト列。(0, 48)</summary>
		public static byte[] UCS2LEZenkakuDataPadding
		{
			get { return ucs2leZenkakuDataPadding; }
		}

		/// <summary>全角スペース(UCS-2BE) のバイト列。(48, 0)</summary>
		public static byte[] UCS2BEZenkakuDataPadding
		{
			get { return ucs2beZenkakuDataPadding; }
		}

		/// <summary>ACP の COBOLDataEncoding オブジェクト。</summary>
		public static COBOLDataEncoding ACP
		{
			get { return acp; }
		}

		/// <summary>ACP の COBOLDataEncoding オブジェクト。データパディングは全角スペース。</summary>
		public static COBOLDataEncoding ACPZenkakuPadding
		{
			get { return acpZenkakuPadding; }
		}

		/// <summary>UTF-8 の COBOLDataEncoding オブジェクト。</summary>
		public static COBOLDataEncoding UTF8
		{
			get { return utf8; }
		}

		/// <summary>UCS-2 の COBOLDataEncoding オブジェクト。</summary>
		public static COBOLDataEncoding UCS2
		{
			// This is an alias that returns the same instance as UCS2LE, so the unsuffixed UCS-2
			// name means little-endian.
			get { return UCS2LE; }
		}

		/// <summary>UCS-2 の COBOLDataEncoding オブジェクト。</summary>
		public static COBOLDataEncoding UCS2LE
		{
			get { return ucs2le; }
		}

		/// <summary>UCS-2 の COBOLDataEncoding オブジェクト。</summary>
		public static COBOLDataEncoding UCS2BE
		{
			get { return ucs2be; }
		}

		/// <summary>UCS-2 の COBOLDataEncoding オブジェクト。データパディングは全角スペース。</summary>
		public static COBOLDataEncoding UCS2ZenkakuPadding
		{
			// This is an alias for UCS2LEZenkakuPadding, the little-endian variant with full-width
			// padding.
			get { return UCS2LEZenkakuPadding; }
		}

		/// <summary>UCS-2 の COBOLDataEncoding オブジェクト。データパディングは全角スペース。</summary>
		public static COBOLDataEncoding UCS2LEZenkakuPadding
		{
			get { return ucs2leZenkakuPadding; }
		}

		/// <summary>UCS-2 の COBOLDataEncoding オブジェクト。データパディングは全角スペース。</summary>
		public static COBOLDataEncoding UCS2BEZenkakuPadding
		{
			get { return ucs2beZenkakuPadding; }
		}

		/// <summary>ACP、データパディング=ACP半角スペース、アライメントパディング=ASCII半角スペース、アライメント=1、文字コード単位長=3 の COBOLDataEncoding オブジェクト。</summary>
		public static COBOLDataEncoding ACPTripleSized
		{
			get { return acpTripleSized; }
		}

		/// <summary>この文字エンコードオブジェクトが操作する .NET TextEncoding オブジェクト。</summary>
		public Encoding TextEncoding
		{
			get { return textEncoding; }
		}

		/// <summary>データの末尾を検出するために使われるバイト列。</summary>
		public byte[] DataPadding
		{
			get { return dataPadding; }
		}

		/// <summary>この文字エンコードが使用する COBOL データ領域のアライメント。</summary>
		public int Alignment
		{
			get { return alignment; }
		}

		/// <summary>データパディングにアライメントが未達の場合に埋められるバイトデータ。</summary>
		public byte AlignmentPadding
		{
			get { return alignmentPadding; }
		}

		#endregion

		/// <summary>この文字エンコードオブジェクトが操作する .NET TextEncoding オブジェクト。</summary>
		private Encoding textEncoding;

		/// <summary>データの末尾を検出するために使われるバイト列。</summary>
		private byte[] dataPadding;

		/// <summary>この文字エンコードが使用する COBOL データ領域のアライメント。</summary>
		private int alignment;

		/// <summary>データパディングにアライメントが未達の場合に埋められるバイトデータ。</summary>
		private byte alignmentPadding;

		/// <summary>
		/// Only the encoding and the padding are null-checked. The marshaler divides by alignment
		/// and steps through fields one padding unit at a time, so alignment must be positive and
		/// dataPadding must not be empty.
		/// </summary>
		public COBOLDataEncoding(Encoding textEncoding, byte[] dataPadding, int alignment, byte alignmentPadding)
		{
			if (textEncoding == null)
			{
				throw new ArgumentNullException("textEncoding");
			}
			if (dataPadding == null)
			{
				throw new ArgumentNullException("dataPadding");
			}
			this.textEncoding = textEncoding;
			this.dataPadding = dataPadding;
			this.alignment = alignment;
			this.alignmentPadding = alignmentPadding;
		}

		/// <summary>
		/// マネージド COBOL データのバイトサイズから、それと同じ内容が格納された、このエンコードオブジェクトを持つ COBOL データのバイトサイズを取得する。
		/// </summary>
		/// <param name="managedEncoding">マネージドの文字エンコードを示す COBOLDataEncoding オブジェクト</param>
		/// <param name="managedDataSize">マネージド COBOL データのバイトデータサイズ</param>
		/// <returns>マネージド COBOL データの内容を格納し、このエンコードを使用する COBOL データのバイトデータサイズ</returns>
		public int GetNativeDataSize(COBOLDataEncoding managedEncoding, int managedDataSize)
		{
			if (managedEncoding == null)
			{
				throw new ArgumentNullException("managedEncoding");
			}
			// The null check sits in the public method, so overrides of GetNativeDataSizeImpl can
			// rely on a non-null managedEncoding.
			return GetNativeDataSizeImpl(managedEncoding, managedDataSize);
		}
		/// <summary>
		/// マネージド COBOL データのバイトサイズから、それと同じ内容が格納された、このエンコードオブジェクトを持つ COBOL データのバイトサイズを取得する内容を実装する。
		/// </summary>
		/// <param name="managedEncoding">マネージドの文字エンコードを示す COBOLDataEncoding オブジェクト</param>
		/// <param name="managedDataSize">マネージド COBOL データのバイトデータサイズ</param>
		/// <returns>マネージド COBOL データの内容を格納し、このエンコードを使用する COBOL データのバイトデータサイズ</returns>
		protected virtual int GetNativeDataSizeImpl(COBOLDataEncoding managedEncoding, int managedDataSize)
		{
			// By default the native field has the same byte size as the managed one, for example a
			// 10-byte field stays 10 bytes. managedEncoding is not consulted.
			return managedDataSize;
		}
	}
}
