/*
 * Converts a fixed-layout COBOL record between a managed byte block and native memory, re-encoding
 * only its text fields and copying all other bytes unchanged. At construction the cookie is split
 * into managed and native encoding sets and a data description. The description becomes a Range
 * table of alphabetic, alphanumeric and national fields, which is sorted by managed offset and
 * then given native offsets and the native record size. Each marshaling call walks the table with
 * two cursors. It copies the gaps between ranges verbatim and passes each range to
 * ConvertEncodingOfRange, which trims, converts, round-trip checks and re-pads the text.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace Pelvitia.COBOL.InteropServices.Win32
{
	public class COBOLDataEncodingMarshaler : COBOLDataMarshaler
	{
		private COBOLDataEncodingSet managedEncodingSet;
		private COBOLDataEncodingSet nativeEncodingSet;
		/// <summary>
		/// This sorted text-field table is shared by every marshaling call. Managed offsets are
		/// relative to the record start and native offsets are relative to the native buffer start.
		/// The marshaling methods work on struct copies, so the table is not changed after
		/// construction.
		/// </summary>
		private Range[] ranges;
		/// <summary>
		/// managedDataSize is the length of the first record description. nativeDataSize is that
		/// length adjusted by each range's difference between native and managed length.
		/// </summary>
		private int managedDataSize;
		private int nativeDataSize;

		/// <summary>
		/// マネージドフィールドのエンコードを定義する COBOLDataEncodingSet オブジェクトを取得する。
		/// </summary>
		public COBOLDataEncodingSet ManagedEncodingSet
		{
			get { return managedEncodingSet; }
		}

		/// <summary>
		/// ネイティブフィールドのエンコードを定義する COBOLDataEncodingSet オブジェクトを取得する。
		/// </summary>
		public COBOLDataEncodingSet NativeEncodingSet
		{
			get { return nativeEncodingSet; }
		}

		/// <summary>
		/// コンバートの対象となるフィールド情報をまとめたテーブルを取得する。
		/// </summary>
		protected Range[] Ranges
		{
			get { return ranges; }
		}

		/// <summary>
		/// マネージドデータサイズを取得する。
		/// </summary>
		protected int ManagedDataSize
		{
			get { return managedDataSize; }
		}

		/// <summary>
		/// ネイティブデータサイズを取得する。
		/// </summary>
		protected int NativeDataSize
		{
			get { return nativeDataSize; }
		}

		/// <summary>
		/// COBOLDataEncodingMarshalerのインスタンスを初期化する。
		/// </summary>
		/// <param name="cookie">.NET文字列引数で指定されるマーシャリングクッキー。書式はCookieをそのまま連結する。</param>
		/// <exception cref="ArgumentNullException"><paramref name="cookie"/> is null.</exception>
		public COBOLDataEncodingMarshaler(string cookie) : base(cookie)
		{
			string dataDescription;
			string managedEncodingSetName;
			string nativeEncodingSetName;

			if (cookie == null)
			{
				throw new ArgumentNullException("cookie");
			}

			// The cookie carries both encoding-set names and the data description; ParseCookieImpl
			// separates them.
			dataDescription = ParseCookieImpl(cookie, out managedEncodingSetName, out nativeEncodingSetName);

			Initialize(dataDescription, GetEncodingSetImpl(managedEncodingSetName), GetEncodingSetImpl(nativeEncodingSetName));
		}

		/// <summary>
		/// This constructor is for derived types that already hold the encoding sets. The cookie is
		/// used directly as the data description, with no parsing. A null cookie becomes an empty
		/// description, which yields no ranges and sizes of 0.
		/// </summary>
		protected COBOLDataEncodingMarshaler(string cookie, COBOLDataEncodingSet managedEncodingSet, COBOLDataEncodingSet nativeEncodingSet) : base(cookie)
		{
			if (cookie == null)
			{
				cookie = string.Empty;
			}
			if (managedEncodingSet == null)
			{
				throw new ArgumentNullException("managedEncodingSet");
			}
			if (nativeEncodingSet == null)
			{
				throw new ArgumentNullException("nativeEncodingSet");
			}

			Initialize(cookie, managedEncodingSet, nativeEncodingSet);
		}

		/// <summary>
		/// 指定したマーシャリングクッキーを使用して、新しいマーシャラーインスタンスを取得する。
		/// </summary>
		/// <param name="cookie">マーシャリングクッキー。</param>
		/// <returns>このメソッドは、新しいマーシャラーインスタンスを取得する。</returns>
		public static ICustomMarshaler GetInstance(string cookie)
		{
			// The runtime obtains custom marshalers through this static method. Each call builds a
			// new instance, which parses the cookie and builds the range table again.
			return new COBOLDataEncodingMarshaler(cookie);
		}

		/// <summary>
		/// デフォルトエンコードによる変換を行う。
		/// </summary>
		/// <param name="fromBlock">変換元のテキストデータを含んだブロック</param>
		/// <param name="fromOffset">変換元のテキストデータの開始位置</param>
		/// <param name="fromLength">変換元のテキストデータの長さ</param>
		/// <param name="fromTextEncoding">変換元のエンコード</param>
		/// <param name="toTextEncoding">変換先のエンコード</param>
		/// <param name="validate">検査するかどうかを指定するフラグ、true=検査する、false=検査しない</param>
		/// <returns>変換後のデータを格納したバイト配列</returns>
		public static byte[] ConvertEncoding(byte[] fromBlock, int fromOffset, int fromLength, Encoding fromTextEncoding,
			Encoding toTextEncoding, bool validate)
		{
			byte[] toBlock;
			byte[] decodedBlock;

			if (fromBlock == null)
			{
				throw new ArgumentNullException("fromBlock");
			}
			if (fromTextEncoding == null)
			{
				throw new ArgumentNullException("fromTextEncoding");
			}
			if (toTextEncoding == null)
			{
				throw new ArgumentNullException("toTextEncoding");
			}

			toBlock = Encoding.Convert(fromTextEncoding, toTextEncoding, fromBlock, fromOffset, fromLength);
			if (validate)
			{
				// Round-trip check. Characters the target encoding cannot represent are replaced
				// during conversion, so converting back gives different bytes. A length mismatch
				// or any single differing byte raises InvalidCharException.
				decodedBlock = Encoding.Convert(toTextEncoding, fromTextEncoding, toBlock);
				if (decodedBlock.Length != fromLength)
				{
					throw CreateInvalidCharException(fromBlock, fromOffset, fromLength, fromTextEncoding, decodedBlock);
				}
				else
				{
					int p = fromOffset;
					for (int i = 0; i < fromLength; ++i)
					{
						if (fromBlock[p] != decodedBlock[i])
						{
							throw CreateInvalidCharException(fromBlock, fromOffset, fromLength, fromTextEncoding, decodedBlock);
						}
						++p;
					}
				}
			}

			return toBlock;
		}

		/// <summary>
		/// COBOL文字列が設定されているバイト長を取得する。
		/// </summary>
		/// <param name="block">COBOLフィールドの実体</param>
		/// <param name="offset">COBOLフィールドの開始位置</param>
		/// <param name="length">COBOLフィールドの長さ</param>
		/// <param name="cobolDataEncoding">フィールド文字列エンコードを有するCOBOLDataEncodingオブジェクト</param>
		/// <returns>テキストの設定されているバイト数</returns>
		public static int GetTextDataLength(byte[] block, int offset, int length, COBOLDataEncoding cobolDataEncoding)
		{
			byte[] padding;
			int paddingLength;
			int end;

			if (block == null)
			{
				throw new ArgumentNullException("block");
			}
			if (cobolDataEncoding == null)
			{
				throw new ArgumentNullException("cobolDataEncoding");
			}

			// The field length must be a multiple of Alignment, for example even for UCS-2;
			// otherwise the record is rejected with BadRecordException.
			if (length % cobolDataEncoding.Alignment != 0)
			{
				throw new BadRecordException(InternalUtil.GetStringWithoutFail("COBOLDataEncodingMarshaler/InvalidBlockLength", null));
			}

			padding = cobolDataEncoding.DataPadding;
			paddingLength = padding.Length;

			// Scans backward from the field end in whole padding units, and the first unit that is
			// not padding ends the text. Example: a 5-byte field holding "AB" followed by three
			// one-byte spaces. end starts at offset+4; units 4, 3 and 2 match padding, unit 1
			// differs, so the result is 1+1 = 2.
			end = offset + length - paddingLength;
			while (offset <= end)
			{
				for (int i = 0; i < paddingLength; ++i)
				{
					if (block[end + i] != padding[i])
					{
						return end + paddingLength - offset;
					}
				}
				end -= paddingLength;
			}

			// This is reached when every unit scanned was padding. The result is 0 when the length
			// is a whole number of padding units; a leading partial unit left over is counted as
			// text.
			return end + paddingLength - offset;
		}

		/// <summary>
		/// 配置されている文字列が適切なパディングで埋められている形に整える。
		/// </summary>
		/// <param name="block">COBOLフィールドを格納したバイト配列</param>
		/// <param name="offset">COBOLフィールドの開始位置</param>
		/// <param name="length">COBOLフィールドのサイズ</param>
		/// <param name="textDataLength">COBOLフィールドに設定されている文字列のバイト数</param>
		/// <param name="cobolDataEncoding">フィールド文字列エンコードを有するCOBOLDataEncodingオブジェクト</param>
		public static void PadTextDataArea(byte[] block, int offset, int length, int textDataLength, COBOLDataEncoding cobolDataEncoding)
		{
			int alignment;
			byte[] dataPadding;
			int paddingLength;
			byte alignmentPadding;
			int textAlignmentPadding;
			int end;
			int position;

			if (block == null)
			{
				throw new ArgumentNullException("block");
			}
			if (length < textDataLength)
			{
				throw new ArgumentOutOfRangeException("textDataLength");
			}
			if (cobolDataEncoding == null)
			{
				throw new ArgumentNullException("cobolDataEncoding");
			}

			// The text data area size must be aligned to the alignment restriction.
			alignment = cobolDataEncoding.Alignment;
			dataPadding = cobolDataEncoding.DataPadding;
			paddingLength = dataPadding.Length;
			alignmentPadding = cobolDataEncoding.AlignmentPadding;

			// Step 1: round the text length up to the alignment using AlignmentPadding bytes,
			// without going past the field length.
			textAlignmentPadding = textDataLength % alignment;
			if (textAlignmentPadding != 0)
			{
				int textAlignedLength = textDataLength + (alignment - textAlignmentPadding);
				if (length < textAlignedLength)
				{
					textAlignedLength = length;
				}
				for (int i = textDataLength; i < textAlignedLength; ++i)
				{
					block[offset + i] = alignmentPadding;
				}
				textDataLength = textAlignedLength;
			}

			// Step 2 fills whole DataPadding units, and step 3 fills any tail shorter than one
			// unit with AlignmentPadding. Example with a two-byte unit, alignment 2, field length
			// 7 and 3 text bytes: byte 3 gets the alignment byte, bytes 4–5 get one padding unit,
			// and byte 6 gets the alignment byte.
			end = offset + length - paddingLength;
			position = offset + textDataLength;
			while (position <= end)
			{
				Buffer.BlockCopy(dataPadding, 0, block, position, paddingLength);
				position += paddingLength;
			}
			end = offset + length;
			for (; position < end; ++position)
			{
				block[position] = alignmentPadding;
			}
		}

		/// <summary>
		/// デフォルトエンコードによる変換を行う。
		/// </summary>
		/// <param name="fromBlock">変換元のテキストデータを含んだブロック</param>
		/// <param name="fromOffset">変換元のテキストデータの開始位置</param>
		/// <param name="fromLength">変換元のテキストデータの長さ</param>
		/// <param name="fromEncoding">変換元のエンコード</param>
		/// <param name="toBlock">変換後のテキストデータを含んだブロック</param>
		/// <param name="toOffset">変換後のテキストデータの開始位置</param>
		/// <param name="toLength">変換後のテキストデータの長さ</param>
		/// <param name="toEncoding">変換後のエンコード</param>
		/// <exception cref="ArgumentNullException"><paramref name="fromBlock"/> is null.<br/>-or-<br/><paramref name="fromEncoding"/> is null.<br/>-or-<br/><paramref name="toBlock"/> is null.<br/>-or-<br/><paramref name="toEncoding"/> is null.</exception>
		/// <exception cref="TextOverflowException">テキストが格納フィールドに収まり切らない</exception>
		public static void ConvertEncodingOfRange(byte[] fromBlock, int fromOffset, int fromLength,
			COBOLDataEncoding fromEncoding, byte[] toBlock, int toOffset, int toLength, COBOLDataEncoding toEncoding)
		{
			int plainFromLength;
			byte[] toTextBlock;
			int toTextLength;

			if (fromBlock == null)
			{
				throw new ArgumentNullException("fromBlock");
			}
			if (fromEncoding == null)
			{
				throw new ArgumentNullException("fromEncoding");
			}
			if (toBlock == null)
			{
				throw new ArgumentNullException("toBlock");
			}
			if (toEncoding == null)
			{
				throw new ArgumentNullException("toEncoding");
			}

			// Only the text before the trailing padding is converted, so the source padding never
			// reaches the target encoding. The target field is padded afterwards with its own
			// encoding's padding.
			plainFromLength = GetTextDataLength(fromBlock, fromOffset, fromLength, fromEncoding);
			toTextBlock = ConvertEncoding(fromBlock, fromOffset, plainFromLength,
					fromEncoding.TextEncoding, toEncoding.TextEncoding, true);

			toTextLength = toTextBlock.Length;
			// Overflow is judged on the converted byte count. For example, "ABC" as 3 UTF-8 bytes
			// becomes 6 UCS-2 bytes, so the target field must be at least 6 bytes long.
			if (toLength < toTextLength)
			{
				throw new TextOverflowException(InternalUtil.GetStringWithoutFail("COBOLDataEncodingMarshaler/TextOverflow", null));
			}

			Buffer.BlockCopy(toTextBlock, 0, toBlock, toOffset, toTextLength);
			// Everything after the copied text up to toLength is overwritten, so no earlier
			// content of the target field survives.
			PadTextDataArea(toBlock, toOffset, toLength, toTextLength, toEncoding);
		}

		/// <summary>
		/// Decodes the original bytes and the round-tripped bytes to strings and reports the first
		/// character at which they differ, together with its code. If the strings do not differ, or
		/// anything fails while building the message, an InvalidCharException with no message is
		/// returned instead.
		/// </summary>
		private static InvalidCharException CreateInvalidCharException(byte[] orgBlock, int orgOffset, int orgLength, Encoding encoding, byte[] restoredBlock)
		{
			InvalidCharException exception;

			try
			{
				string orgString = encoding.GetString(orgBlock, orgOffset, orgLength);
				string restoredString = encoding.GetString(restoredBlock);
				int smallerLength = Math.Min(orgString.Length, restoredString.Length);
				int errorPos;
				char errorChar;

				for (errorPos = 0; errorPos < smallerLength; ++errorPos)
				{
					if (orgString[errorPos] != restoredString[errorPos])
					{
						break;
					}
				}

				if (errorPos < orgString.Length)
				{
					errorChar = orgString[errorPos];
				}
				else if (errorPos < restoredString.Length)
				{
					errorChar = restoredString[errorPos];
				}
				else
				{
					// The two strings are identical here. This throw only serves to reach the
					// message-less fallback in the catch block.
					throw new Exception();
				}

				exception = new InvalidCharException(InternalUtil.GetString("COBOLDataEncodingMarshaler/UnsupportedChar", errorChar, (int)errorChar));
			}
			catch (Exception)
			{
				exception = new InvalidCharException();
			}

			return exception;
		}

		private static BadRecordException CreateBadRecordException(string id, params object[] parameters)
		{
			return new BadRecordException(InternalUtil.GetStringWithoutFail(id, null, parameters));
		}

		private void Initialize(string cobolDataDescription, COBOLDataEncodingSet managedEncodingSet, COBOLDataEncodingSet nativeEncodingSet)
		{
			// The encoding sets must be stored before GetRangesImpl runs, because GetRangeImpl
			// reads them while building each range.
			this.managedEncodingSet = managedEncodingSet;
			this.nativeEncodingSet = nativeEncodingSet;
			ranges = GetRangesImpl(cobolDataDescription, out managedDataSize, out nativeDataSize);
		}

		/// <summary>
		/// マネージド COBOL データのバイトサイズから、それと同じ内容が格納された、ネイティブ COBOL データのバイトサイズを取得する。
		/// </summary>
		/// <param name="managedData">マネージド COBOL データ</param>
		/// <returns>マネージド COBOL データの内容を格納したネイティブ COBOL データのバイトデータサイズ</returns>
		protected override int GetNativeCOBOLDataSizeImpl(COBOLData managedData)
		{
			// The size is fixed by the description at construction, and managedData is not
			// consulted.
			return nativeDataSize;
		}
		/// <summary>
		/// マネージド COBOL データの内容を、ネイティブ COBOL データにコンバートする内容を実装する。
		/// </summary>
		/// <param name="marshalingData">コンバート対象の情報を含んだ構造体インスタンス</param>
		/// <param name="nativeData">マネージド COBOL データの内容を格納したネイティブ COBOL データ</param>
		protected override void ConvertManagedToNativeImpl(MarshalingCOBOLData marshalingData, IntPtr nativeData)
		{
			COBOLData managedData = marshalingData.ManagedData;
			byte[] managedBlock = managedData.Block;
			int managedOffset = managedData.Offset;
			int managedEnd = managedOffset + managedDataSize;

			// The native image is assembled in a managed buffer and copied to native memory with a
			// single Marshal.Copy at the end.
			byte[] tempBlock = new byte[nativeDataSize];

			// Convert each range.
			int rangesLength = ranges.Length;
			int p = managedOffset;	// a cursor for managedBlock
			int d = 0;	// a cursor for tempBlock
			for (int i = 0; i < rangesLength; ++i)
			{
				// Range is a struct, so this is a copy. Shifting ManagedOffset to an absolute
				// block position leaves the shared table relative. NativeOffset needs no shift,
				// because tempBlock starts at 0.
				Range range = ranges[i];
				range.ManagedOffset += managedOffset;
				// Non-text bytes between the cursor and the next range are copied unchanged.
				// CompleteRangesImpl derived the native offsets with the same gaps, so after this
				// copy d equals range.NativeOffset.
				int length = range.ManagedOffset - p;
				if (0 < length)
				{
					Buffer.BlockCopy(managedBlock, p, tempBlock, d, length);
					p += length;
					d += length;
				}

				ConvertEncodingOfRangeToNativeImpl(range, managedBlock, tempBlock);

				p += range.ManagedLength;
				d += range.NativeLength;
			}

			// Copies the non-text bytes after the last range, up to the end of the managed record.
			int rest = managedEnd - p;
			if (0 < rest)
			{
				Buffer.BlockCopy(managedBlock, p, tempBlock, d, rest);
			}

			Marshal.Copy(tempBlock, 0, nativeData, nativeDataSize);
		}
		/// <summary>
		/// ネイティブ COBOL データの内容を、マネージド COBOL データにコンバートする内容を実装する。
		/// </summary>
		/// <param name="nativeData">マネージド COBOL データの内容を格納したネイティブ COBOL データ</param>
		/// <param name="marshalingData">コンバート対象の情報を含んだ構造体インスタンス</param>
		protected override void ConvertNativeToManagedImpl(IntPtr nativeData, MarshalingCOBOLData marshalingData)
		{
			COBOLData managedData = marshalingData.ManagedData;
			byte[] managedBlock = managedData.Block;
			int managedOffset = managedData.Offset;
			int managedEnd = managedOffset + managedDataSize;

			byte[] tempBlock = new byte[nativeDataSize];
			// The whole native record is read first, and the managed block is then written in
			// place. Bytes past managedOffset + managedDataSize are left untouched.
			Marshal.Copy(nativeData, tempBlock, 0, nativeDataSize);

			// Convert each range.
			int rangesLength = ranges.Length;
			int p = managedOffset;	// a cursor for managedBlock
			int d = 0;	// a cursor for tempBlock
			for (int i = 0; i < rangesLength; ++i)
			{
				Range range = ranges[i];
				range.ManagedOffset += managedOffset;
				int length = range.ManagedOffset - p;
				if (0 < length)
				{
					Buffer.BlockCopy(tempBlock, d, managedBlock, p, length);
					p += length;
					d += length;
				}

				// A native text longer than its managed field throws TextOverflowException. Ranges
				// already converted earlier in this loop stay written in managedBlock.
				ConvertEncodingOfRangeFromNativeImpl(range, tempBlock, managedBlock);

				p += range.ManagedLength;
				d += range.NativeLength;
			}

			int rest = managedEnd - p;
			if (0 < rest)
			{
				Buffer.BlockCopy(tempBlock, d, managedBlock, p, rest);
			}
		}

		/// <summary>
		/// cookieをパースする内容を実装する。
		/// </summary>
		/// <param name="cookie">パースするcookie文字列</param>
		/// <param name="managedEncodingSetName">マネージドフィールドで使うエンコードセットを示す文字列</param>
		/// <param name="nativeEncodingSetName">ネイティブフィールドで使うエンコードセットを示す文字列</param>
		/// <returns>cookieのデータ記述部分</returns>
		/// <exception cref="InternalException">cookieのフォーマットが誤っている</exception>
		protected virtual string ParseCookieImpl(string cookie, out string managedEncodingSetName, out string nativeEncodingSetName)
		{
			string cobolDataDescriptions;
			int p;

			// The expected format is "managedSet:nativeSet/description". The part before the first
			// '/' holds the two set names, split at the first ':', and everything after that '/'
			// is returned as the description. Example: "UTF8-UCS2:ACP-UCS2/abc" gives "UTF8-UCS2",
			// "ACP-UCS2" and "abc".
			p = cookie.IndexOf('/');
			if (p == -1)
			{
				throw new InternalException("Invalid cookie: no encoding part.");
			}

			cobolDataDescriptions = cookie.Substring(0, p);
			cookie = cookie.Substring(p + 1);

			p = cobolDataDescriptions.IndexOf(':');
			if (p == -1)
			{
				throw new InternalException("Invalid cookie: encoding part is invalid.");
			}

			managedEncodingSetName = cobolDataDescriptions.Substring(0, p);
			nativeEncodingSetName = cobolDataDescriptions.Substring(p + 1);

			return cookie;
		}
		/// <summary>
		/// エンコードセット名からCOBOLDataEncodingSetクラスのインスタンスを返す内容を実装する。
		/// </summary>
		/// <param name="encodingSetName">エンコードセットを示す文字列</param>
		/// <returns><paramref name="encodingSetName"/> に対応する COBOLDataEncodingSet オブジェクト。</returns>
		/// <exception cref="InternalException"> <paramref name="encodingSetName"/> が適切なエンコーディングセットではない。</exception>
		protected virtual COBOLDataEncodingSet GetEncodingSetImpl(string encodingSetName)
		{
			// Names must match exactly, because the switch is case-sensitive. The unsuffixed UCS2
			// names return the same sets as their LE counterparts.
			switch (encodingSetName)
			{
				case "ACP-ACPZenkakuPadding":
					return COBOLDataEncodingSet.ACP_ACPZenkakuPadding;
				case "ACP-UCS2":
					return COBOLDataEncodingSet.ACP_UCS2;
				case "ACP-UCS2LE":
					return COBOLDataEncodingSet.ACP_UCS2LE;
				case "ACP-UCS2BE":
					return COBOLDataEncodingSet.ACP_UCS2BE;
				case "UTF8-UCS2":
					return COBOLDataEncodingSet.UTF8_UCS2;
				case "UTF8-UCS2LE":
					return COBOLDataEncodingSet.UTF8_UCS2LE;
				case "UTF8-UCS2BE":
					return COBOLDataEncodingSet.UTF8_UCS2BE;
				case "UTF8-UCS2ZenkakuPadding":
					return COBOLDataEncodingSet.UTF8_UCS2ZenkakuPadding;
				case "UTF8-UCS2LEZenkakuPadding":
					return COBOLDataEncodingSet.UTF8_UCS2LEZenkakuPadding;
				case "UTF8-UCS2BEZenkakuPadding":
					return COBOLDataEncodingSet.UTF8_UCS2BEZenkakuPadding;
				case "ACPTripleSized-ACPZenkakuPadding":
					return COBOLDataEncodingSet.ACPTripleSized_ACPZenkakuPadding;
				default:
					throw new InternalException("Unknown encoding-set.");
			}
		}
		protected virtual Range[] GetRangesImpl(string cookie, out int managedDataSize, out int nativeDataSize)
		{
			// An empty description gives no ranges and both sizes 0, so marshaling copies nothing.
			if (cookie == null || cookie.Length <= 0)
			{
				managedDataSize = 0;
				nativeDataSize = 0;
				return new Range[] { };
			}

			// フィールド情報を作成
			Range[] ranges;
			ArrayList rangesTemp;
			COBOLDataAttribute cobolData = new COBOLDataAttribute(cookie);
			COBOLDataDescription[] recordDescs = cobolData.DecodeDataDescriptions();
			if (recordDescs == null || recordDescs.Length < 1)
			{
				throw new InternalException("cookie has no valid record.");
			}
			// The first decoded description's length sets the managed record size, but ranges are
			// still gathered from every description.
			managedDataSize = recordDescs[0].Length;
			rangesTemp = new ArrayList();
			AddRangesImpl(rangesTemp, recordDescs);
			// Sorting by ManagedOffset is required. CompleteRangesImpl walks the ranges in order
			// and rejects any range that starts before the previous one ends.
			rangesTemp.Sort();
			ranges = (Range[])rangesTemp.ToArray(typeof(Range));
			CompleteRangesImpl(ranges, managedDataSize, out nativeDataSize);
			return ranges;
		}
		protected virtual void AddRangesImpl(ArrayList collection, COBOLDataDescription[] descs)
		{
			if (descs == null)
			{
				return;
			}
			foreach (COBOLDataDescription desc in descs)
			{
				AddRangesImpl(collection, desc);
			}
		}
		protected virtual void AddRangesImpl(ArrayList collection, COBOLDataDescription desc)
		{
			if (desc.Occurs || desc.OccursDependingOn)
			{
				AddOccursRangesImpl(collection, desc);
			}
			else
			{
				AddSimpleRangesImpl(collection, desc);
			}
		}
		protected virtual void AddSimpleRangesImpl(ArrayList collection, COBOLDataDescription desc)
		{
			COBOLDataCategory category = desc.Category;
			// A category with all GroupMask bits set is treated as a group. Its own bytes form no
			// range; only its children are walked.
			if ((category & COBOLDataCategory.GroupMask) == COBOLDataCategory.GroupMask)
			{
				AddRangesImpl(collection, desc.ChildDataDescriptions);
				return;
			}
			// Only alphabetic, alphanumeric and national items become ranges. Every other category
			// adds nothing, so its bytes are copied verbatim by the marshaling loops.
			switch (category)
			{
				case COBOLDataCategory.Alphabetic:
				case COBOLDataCategory.AlphaNumeric:
					collection.Add(GetRangeImpl(desc, COBOLDataEncodingSet.Usage.Display));
					break;
				case COBOLDataCategory.National:
					collection.Add(GetRangeImpl(desc, COBOLDataEncodingSet.Usage.National));
					break;
			}
		}
		protected virtual void AddOccursRangesImpl(ArrayList collection, COBOLDataDescription desc)
		{
			// OCCURS DEPENDING ON is rejected with BadRecordException, because the range table and
			// the sizes are fixed at construction.
			if (desc.OccursDependingOn)
			{
				throw CreateBadRecordException("COBOLDataEncodingMarshaler/UnsupportedRecord_OccursDependingOn");
			}
			else
			{
				ArrayList localRanges = new ArrayList();
				// Ranges are built once for the first occurrence. Calling AddSimpleRangesImpl
				// rather than AddRangesImpl avoids re-entering this OCCURS path. The ranges are
				// then repeated OccursMax times, with desc.Length as the stride. Example: length
				// 5, text at offset 10 and OccursMax 3 give offsets 10, 15 and 20.
				AddSimpleRangesImpl(localRanges, desc);
				int occursMax = desc.OccursMax;
				int length = desc.Length;
				for (int i = 0, offsetDelta = 0; i < occursMax; ++i)
				{
					foreach (Range localRange in localRanges)
					{
						// The struct is copied because the foreach variable cannot be changed, and
						// the template in localRanges must keep its first-occurrence offset.
						Range range = localRange;
						range.ManagedOffset += offsetDelta;
						collection.Add(range);
					}
					offsetDelta += length;
				}
			}
		}
		protected virtual Range GetRangeImpl(COBOLDataDescription desc, COBOLDataEncodingSet.Usage usage)
		{
			COBOLDataEncoding managedEncoding = this.managedEncodingSet[usage];
			COBOLDataEncoding nativeEncoding = this.nativeEncodingSet[usage];
			return new Range
			{
				ManagedEncoding = managedEncoding,
				ManagedOffset = desc.Offset,
				ManagedLength = desc.Length,
				NativeEncoding = nativeEncoding,
				NativeOffset = -1,
				NativeLength = nativeEncoding.GetNativeDataSize(managedEncoding, desc.Length),
			};
		}
		/// <exception cref="BadRecordException">不正なレコード</exception>
		protected virtual void CompleteRangesImpl(Range[] ranges, int managedDataSize, out int nativeDataSize)
		{
			// managedOffset の昇順にソートされている前提。

			int rangesLength = ranges.Length;
			int managedPosition = 0;	// The cursor of managedBlock.
			int nativePosition = 0;	// The cursor of native data.
			for (int i = 0; i < rangesLength; ++i)
			{
				Range range = ranges[i];
				// A range that starts inside the previous one cannot be given its own native area,
				// so the record is rejected.
				if (range.ManagedOffset < managedPosition)
				{
					throw CreateBadRecordException("COBOLDataEncodingMarshaler/UnsupportedRecord_Overlapped");
				}
				// The native offset is the native cursor plus the same gap as on the managed side.
				// Example: a 20-byte record with ranges (offset 2, length 4, native 12) and
				// (offset 10, length 4, native 4). The first range gets native offset 2 and the
				// cursor moves to 14. The second gets 14+4 = 18 and the cursor moves to 22.
				// nativeDataSize is 22+(20-14) = 28.
				int nativeOffset = nativePosition + (range.ManagedOffset - managedPosition);
				ranges[i].NativeOffset = nativeOffset;
				managedPosition = range.ManagedOffset + range.ManagedLength;
				nativePosition = nativeOffset + range.NativeLength;
			}
			nativeDataSize = nativePosition + (managedDataSize - managedPosition);
		}

		/// <summary>
		/// マネージドデータのフィールドの範囲をネイティブデータにコンバートする実体を実装する。
		/// </summary>
		/// <param name="range">フィールドの範囲情報</param>
		/// <param name="managedBlock">マネージドデータブロック</param>
		/// <param name="nativeBlock">ネイティブデータブロック</param>
		/// <seealso cref="ConvertEncodingOfRange"/>
		protected virtual void ConvertEncodingOfRangeToNativeImpl(Range range, byte[] managedBlock, byte[] nativeBlock)
		{
			ConvertEncodingOfRange(managedBlock, range.ManagedOffset, range.ManagedLength, range.ManagedEncoding,
					nativeBlock, range.NativeOffset, range.NativeLength, range.NativeEncoding);
		}

		/// <summary>
		/// ネイティブデータのフィールドの範囲をマネージドデータにコンバートする実体を実装する。
		/// </summary>
		/// <param name="range">フィールドの範囲情報</param>
		/// <param name="nativeBlock">ネイティブデータブロック</param>
		/// <param name="managedBlock">マネージドデータブロック</param>
		/// <seealso cref="ConvertEncodingOfRange"/>
		protected virtual void ConvertEncodingOfRangeFromNativeImpl(Range range, byte[] nativeBlock, byte[] managedBlock)
		{
			// This is the reverse direction: the native field is trimmed and converted, then
			// written into the managed field and padded with the managed encoding's padding.
			ConvertEncodingOfRange(
				nativeBlock, range.NativeOffset, range.NativeLength, range.NativeEncoding,
				managedBlock, range.ManagedOffset, range.ManagedLength, range.ManagedEncoding);
		}

		/// <summary>
		/// フィールドの範囲情報を保持する構造体。
		/// </summary>
		protected struct Range : IComparable
		{
			/// <summary>
			/// マネージドフィールドのエンコード
			/// </summary>
			public COBOLDataEncoding ManagedEncoding;
			/// <summary>
			/// マネージドフィールドの開始位置
			/// </summary>
			public int ManagedOffset;
			/// <summary>
			/// マネージドフィールドの長さ
			/// </summary>
			public int ManagedLength;
			/// <summary>
			/// ネイティブフィールドのエンコード
			/// </summary>
			public COBOLDataEncoding NativeEncoding;
			/// <summary>
			/// ネイティブフィールドの開始位置
			/// </summary>
			public int NativeOffset;
			/// <summary>
			/// ネイティブフィールドの長さ
			/// </summary>
			public int NativeLength;
			/// <summary>
			/// マネージドフィールドの開始位置の比較
			/// </summary>
			/// <param name="obj">比較対象</param>
			/// <returns>int.MinValue:引数が不正、それ以外:マネージドフィールドの開始位置の差</returns>
			public int CompareTo(object obj)
			{
				// A non-Range argument returns int.MinValue. Between two Ranges the difference of
				// their ManagedOffset values gives ascending order for ArrayList.Sort.
				if (!(obj is Range))
				{
					return int.MinValue;
				}
				return this.ManagedOffset - ((Range)obj).ManagedOffset;
			}
		}
	}
}
