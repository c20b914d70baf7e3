/*
 * Copies a COBOL record between its managed byte block and an unmanaged native buffer, and hands
 * only the text fields to derived classes for re-encoding. The constructor parses the cookie once.
 * GetRangesImpl collects one Range per alphanumeric or national field through the AddRangesImpl
 * family, sorts the ranges by managed offset, and lets CompleteRangesImpl work out where each
 * range lands natively and how large the native buffer is. CreateMarshalingCOBOLDataImpl puts the
 * native Encoding into Parameter, and both conversion methods cast it back. Each conversion walks
 * the sorted ranges, copies the bytes between ranges unchanged, and passes each range to an
 * abstract per-range method; the public helpers handle trimming, validated conversion and padding.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace Pelvitia.COBOL.InteropServices.Win32
{
  /// <summary>
  /// COBOLデータとテキストデータの変換に関する機能を提供する抽象クラスです。
  /// </summary>
  public abstract class COBOLDataTextMarshaler : COBOLDataMarshaler
  {
    /// <summary>
    /// Unicode のエンコーディングです。
    /// </summary>
    public static readonly Encoding UnicodeEncoding = Encoding.Unicode;

    /// <summary>
    /// UTF-8 のエンコーディングです。
    /// </summary>
    public static readonly Encoding UTF8Encoding = Encoding.UTF8;

    /// <summary>
    /// Unicode のコードページです。
    /// </summary>
    public static readonly int UnicodeCodePage = UnicodeEncoding.CodePage;

    /// <summary>
    /// UTF-8 のコードページです。
    /// </summary>
    public static readonly int UTF8CodePage = UTF8Encoding.CodePage;

    /// <summary>
    /// 集団項目を表すカテゴリのビットです。
    /// </summary>
    private const int GroupCategoryFlags = 0xC0;

    /// <summary>
    /// このインスタンスが参照する Range 型の配列を返します。
    /// </summary>
    protected Range[] Ranges
    {
      get
      {
        // The array itself is returned, so a derived class that changes its entries changes what
        // every later conversion uses.
        return ranges;
      }
    }

    /// <summary>
    /// このインスタンスが参照する COBOLData 型における COBOLData の総バイト数を返します。
    /// </summary>
    protected int ManagedDataSize
    {
      get
      {
        return managedDataSize;
      }
    }

    /// <summary>
    /// このインスタンスが参照する .NET におけるバイナリデータのバイト数を返します。
    /// </summary>
    protected int NativeDataSize
    {
      get
      {
        return nativeDataSize;
      }
    }

    /// <summary>
    /// このインスタンスが参照する Range 型の配列を返します。
    /// </summary>
    private Range[] ranges;                //レンジの配列

    /// <summary>
    /// このインスタンスが参照する COBOLData 型における COBOLData の総バイト数を返します。
    /// </summary>
    private int managedDataSize;  //COBOLData型の総バイト数

    /// <summary>
    /// このインスタンスが参照する .NET におけるバイナリデータのバイト数を返します。
    /// </summary>
    private int nativeDataSize;   //バイナリの長さ

    /// <summary>
    /// COBOLData 型のデータの COBOLData 部と、.NET のバイナリデータにおける COBOLData 相当部分のエンコーディングを変換します。
    /// </summary>
    /// <param name="range">COBOLData 部と COBOLData 相当部分の範囲情報</param>
    /// <param name="managedBlock">変換元の COBOLData 型のデータの COBOLData 部のデータのブロック </param>
    /// <param name="nativeBlock">変換先の .NET のバイナリデータにおける COBOLData 相当部分のデータが格納されるブロック </param>
    /// <param name="nativeEncoding">変換先のエンコーディング</param>
    protected abstract void ConvertEncodingOfRangeToNativeImpl(Range range, byte[] managedBlock, byte[] nativeBlock, Encoding nativeEncoding);

    /// <summary>
    /// .NET のバイナリデータにおける COBOLData 相当部分と、COBOLData 型のデータの COBOLData 部のエンコーディングを変換します。
    /// </summary>
    /// <param name="range">COBOLData 部と COBOLData 相当部分の範囲情報</param>
    /// <param name="nativeBlock">変換元の .NET のバイナリデータにおける COBOLData 相当部分のデータのブロック</param>
    /// <param name="managedBlock">変換先の COBOLData 型のデータの COBOLData 部のデータが格納されるブロック</param>
    /// <param name="nativeEncoding">変換元のエンコーディング</param>
    protected abstract void ConvertEncodingOfRangeFromNativeImpl(Range range, byte[] nativeBlock, byte[] managedBlock, System.Text.Encoding nativeEncoding);

    /// <summary>
    /// 指定された名前のクッキーを生成のために使って
    /// <see cref="COBOLDataTextMarshaler"/>クラスの新しいインスタンスを初期化します。
    /// </summary>
    /// <param name="cookie">COBOL データ定義を表すクッキー</param>
    protected COBOLDataTextMarshaler(String cookie)
      : base(cookie)
    {
      // This virtual call runs while the base constructor is still executing, so an override in a
      // derived class runs before that class's constructor body.
      ranges = GetRangesImpl(cookie, out managedDataSize, out nativeDataSize);
    }

    /// <summary>
    /// 指定した管理対象データのバイナリデータとして必要なバイト数を返します。
    /// </summary>
    /// <param name="managedData">管理対象データ</param>
    /// <returns>必要なバイト数</returns>
    protected override int GetNativeCOBOLDataSizeImpl(COBOLData managedData)
    {
      // The size is fixed by the cookie when the object is built, so managedData is not looked at.
      return nativeDataSize;
    }

    /// <summary>
    /// 
    /// WIN32 APIの呼び出し時や、WIN32 APIのコールバック呼び出し時に
    /// WIN32で利用される文字列型の適切なエンコーディングの
    /// Encodingクラスのインスタンスを
    /// MarshalingCOBOLDataクラスのParameterプロパティに設定します。
    /// </summary>
    /// <param name="managedData"><see cref="COBOLData"/>構造体</param>
    /// <returns><see cref="MarshalingCOBOLData"/>クラス</returns>
    protected override MarshalingCOBOLData CreateMarshalingCOBOLDataImpl(COBOLData managedData)
    {
      MarshalingCOBOLData mcd;
      mcd = base.CreateMarshalingCOBOLDataImpl(managedData);
      // Both conversion methods cast Parameter to Encoding, so an override of
      // GetNativeEncodingImpl must return a non-null Encoding.
      mcd.Parameter = GetNativeEncodingImpl();
      return mcd;
    }

    /// <summary>
    /// COBOLData型から.NETのバイナリデータ型に変換します。
    /// </summary>
    /// <param name="marshalingData">変換元のCOBOLData型とパラメータを保持する<see cref="MarshalingCOBOLData"/>構造体</param>
    /// <param name="nativeData">変換先の.NETのバイナリデータの記憶領域</param>
    protected override void ConvertManagedToNativeImpl(MarshalingCOBOLData marshalingData, IntPtr nativeData)
    {
      COBOLData cData = marshalingData.ManagedData;
      byte[] cBlock = cData.Block;
      int cOffset = cData.Offset;
      // cOffsetEnd is the absolute end of this record within the shared managed block, which may
      // hold other data before and after it.
      int cOffsetEnd = cOffset + managedDataSize;
      byte[] nBlock;
      Encoding nEncoding = (Encoding)marshalingData.Parameter;
      // The native image is built in a zero-filled staging array and copied to unmanaged memory in
      // one call at the end.
      nBlock = new byte[nativeDataSize];

      Range[] myranges = ranges;
      int ranges_count = myranges.Length;
      int coffset_current = cOffset;
      int noffset_current = 0;

      {
        for (int i = 0; i < ranges_count; i++)
        {
          Range iRange = myranges[i];
          // Range is a struct, so iRange is a copy, and making its ManagedOffset absolute here
          // leaves the stored ranges relative to the record start.
          iRange.ManagedOffset += cOffset;

          // This is the number of bytes between the end of the previous range and the start of
          // this one. For example, with cOffset 10, a cursor at 14 and a range offset of 5
          // (absolute 15), one byte is copied unchanged.
          int length = iRange.ManagedOffset - coffset_current; 
          if (0 < length)
          {
            Buffer.BlockCopy(cBlock, coffset_current, nBlock, noffset_current, length);
            coffset_current += length;
            // Gap bytes have the same length on both sides, which matches how CompleteRangesImpl
            // derives each NativeOffset from the managed gap.
            noffset_current += length;
          }

          // The derived class receives the whole blocks plus the range; its ManagedOffset is
          // absolute in cBlock, and its NativeOffset is relative to nBlock, which starts at zero.
          ConvertEncodingOfRangeToNativeImpl(iRange, cBlock, nBlock, nEncoding);

          coffset_current += iRange.ManagedLength;
          // The two cursors can drift apart here, because NativeLength may differ from
          // ManagedLength when a derived class sizes native text differently.
          noffset_current += iRange.NativeLength;
        }
      }

      // This copies the bytes after the last range up to the end of the record; with no ranges,
      // the whole record is copied in this step.
      int rest = cOffsetEnd - coffset_current; 
      if (0 < rest)
        Buffer.BlockCopy(cBlock, coffset_current, nBlock, noffset_current, rest);

      // Exactly nativeDataSize bytes are written, so the caller's unmanaged buffer must be at
      // least that large.
      Marshal.Copy(nBlock, 0, nativeData, nativeDataSize);
    }

    /// <summary>
    /// .NETのバイナリデータ型からCOBOLData型に変換します。
    /// </summary>
    /// <param name="nativeData">変換元の.NETのバイナリデータの記憶領域</param>
    /// <param name="marshalingData">変換先のCOBOLData型とパラメータを保持する<see cref="MarshalingCOBOLData"/>構造体</param>
    protected override void ConvertNativeToManagedImpl(
        IntPtr nativeData,          //変換元
        MarshalingCOBOLData marshalingData  //変換先
        )
    {
      COBOLData cData = marshalingData.ManagedData;
      byte[] cBlock = cData.Block;
      int cOffset = cData.Offset;
      int cOffsetEnd = cOffset + managedDataSize;
      byte[] nBlock;
      Encoding nEncoding = (Encoding)marshalingData.Parameter;
      nBlock = new byte[nativeDataSize];

      // The whole native image is read into managed memory first, so the range loop below works
      // only on arrays.
      Marshal.Copy(nativeData, nBlock, 0, nativeDataSize);

      Range[] myranges = ranges;
      int ranges_count = myranges.Length;
      int coffset_current = cOffset;
      int noffset_current = 0;

      {
        for (int i = 0; i < ranges_count; i++)
        {
          Range iRange = myranges[i];
          // As in the other direction, the change is made on a copy and makes the offset absolute
          // in cBlock.
          iRange.ManagedOffset += cOffset;

          int length = iRange.ManagedOffset - coffset_current; 
          if (0 < length)
          {
            Buffer.BlockCopy(nBlock, noffset_current, cBlock, coffset_current, length);
            coffset_current += length;
            noffset_current += length;
          }

          // The derived class writes the decoded text of this range into cBlock at the absolute
          // managed offset.
          ConvertEncodingOfRangeFromNativeImpl(iRange, nBlock, cBlock, nEncoding);

          coffset_current += iRange.ManagedLength;
          noffset_current += iRange.NativeLength;
        }
      }

      // The trailing bytes after the last range are copied back unchanged, ending exactly at the
      // record's managed size.
      int rest = cOffsetEnd - coffset_current; 
      if (0 < rest)
        Buffer.BlockCopy(nBlock, noffset_current, cBlock, coffset_current, rest);
    }

    #region helpers

    /// <summary>
    /// エンコーディングを変換します。
    /// </summary>
    /// <param name="fromBlock">変換元のブロック</param>
    /// <param name="fromOffset">変換元のオフセット</param>
    /// <param name="fromLength">変換元のブロックの長さ</param>
    /// <param name="fromEncoding">変換元のエンコーディング</param>
    /// <param name="toEncoding">変換先のエンコーディング</param>
    /// <param name="validate">変換を検証するか否か</param>
    /// <returns>変換された結果のブロック</returns>
    public byte[] ConvertEncoding(
        byte[] fromBlock,
        int fromOffset,
        int fromLength,
        Encoding fromEncoding,
        Encoding toEncoding,
        bool validate
    )
    {
      if (fromBlock == null)
        throw new ArgumentNullException("fromBlock");
      if (fromEncoding == null)
        throw new ArgumentNullException("fromEncoding");
      if (toEncoding == null)
        throw new ArgumentNullException("toEncoding");

      byte[] toblock;
      // Encoding.Convert decodes only fromLength bytes starting at fromOffset and returns a new
      // array in the target encoding.
      toblock = Encoding.Convert(fromEncoding, toEncoding, fromBlock, fromOffset, fromLength);
      // Validation converts the result back and requires the same bytes as the source. A character
      // that the target encoding replaces with a fallback fails this comparison and raises
      // InvalidCharException.
      if (validate)
      {
        byte[] fromblock2;
        fromblock2 = Encoding.Convert(toEncoding, fromEncoding, toblock);
        // A length difference already proves the round trip failed. For example, 4 source bytes
        // coming back as 3 throw before any byte comparison.
        if (fromblock2.Length != fromLength)
          throw new InvalidCharException();

        int current = fromOffset;
        // current walks the source from fromOffset while i indexes the round-tripped array from
        // zero.
        for (int i = 0; i < fromLength; i++)
        {
          if (fromBlock[current] != fromblock2[i])
            throw new InvalidCharException();
          current++;
        }
      }
      return toblock;
    }

    /// <summary>
    /// paddingの対象外部分を突き止めます
    /// </summary>
    /// <param name="block">ブロック</param>
    /// <param name="offset">オフセット</param>
    /// <param name="length">ブロックの長さ</param>
    /// <param name="padding">パディングの文字列</param>
    /// <returns>対象内部分</returns>
    public int GetTextDataLength(byte[] block, int offset, int length, byte[] padding)
    {
      // Trailing copies of the padding are stripped from the end in steps of one padding unit. For
      // "AB  " with a one-byte space padding: end moves from 3 to 2 to 1, block[1] is 'B', and the
      // result is 1 + 1 - 0 = 2.
      int plength = padding.Length;
      int end = offset + length - plength;
      // If the whole area is padding, end falls below offset and the result is 0. With a 2-byte
      // padding and an odd length, the leftover first byte counts as data.
      while (offset <= end)
      {
        for (int i = 0; i < plength; i++)
          if (block[end + i] != padding[i])
            return end + plength - offset;
        end -= plength;
      }
      return end + plength - offset;
    }

    /// <summary>
    /// paddingでブロックの余白部を埋めます。
    /// </summary>
    /// <param name="block">ブロック</param>
    /// <param name="offset">オフセット</param>
    /// <param name="length">ブロックの長さ</param>
    /// <param name="textDataLength">テキストデータ部の長さ</param>
    /// <param name="padding">パディングの文字列</param>
    public void PadTextDataArea(byte[] block, int offset, int length, int textDataLength, byte[] padding)
    {
      //paddingが埋められる余白が余り出てしまう場合
      int plength = padding.Length;
      // The free space must hold a whole number of padding units. For example, length 10 with 7
      // bytes of text and a 2-byte padding leaves 3 bytes, which throws.
      if ((length - textDataLength) % plength != 0)
        throw new InvalidCharException();

      int end = offset + length - plength;
      // Padding is written from the end of the text in whole units until the last unit that fits
      // at offset + length - plength.
      for (int i = offset + textDataLength; i <= end; i += plength)
        Buffer.BlockCopy(padding, 0, block, i, plength);
    }

    /// <summary>
    /// エンコーディングを変換します。
    /// </summary>
    /// <param name="fromBlock">変換元のブロック</param>
    /// <param name="fromOffset">変換元のオフセット</param>
    /// <param name="fromLength">変換元のブロックの長さ</param>
    /// <param name="fromEncoding">変換元のエンコーディング</param>
    /// <param name="fromPadding">変換元のパディングの文字列</param>
    /// <param name="toBlock">変換先のブロック</param>
    /// <param name="toOffset">変換先のオフセット</param>
    /// <param name="toLength">変換先のブロックの長さ</param>
    /// <param name="toEncoding">変換先のエンコーディング</param>
    /// <param name="toPadding">変換先のパディングの文字列</param>
    public void ConvertEncodingOfRange(
        byte[] fromBlock,
        int fromOffset,
        int fromLength,
        Encoding fromEncoding,
        byte[] fromPadding,
        byte[] toBlock,
        int toOffset,
        int toLength,
        Encoding toEncoding,
        byte[] toPadding
      )
    {
      // Only the text before the source's trailing padding is converted, so padding in one
      // encoding is never translated as text.
      int fromDataLength = GetTextDataLength(fromBlock, fromOffset, fromLength, fromPadding);
      // Validation is turned on, so characters that cannot round-trip raise InvalidCharException
      // instead of being silently replaced.
      byte[] toBlockData = ConvertEncoding(fromBlock, fromOffset, fromDataLength, fromEncoding, toEncoding, true);
      int toDataLength = toBlockData.Length;
      // Converted text longer than the target field raises TextOverflowException, and nothing is
      // written to toBlock in that case.
      if (toLength < toDataLength)
        throw new TextOverflowException();
      Buffer.BlockCopy(toBlockData, 0, toBlock, toOffset, toDataLength);
      // The rest of the target field is filled with the target padding. For example, "ABC  " (5
      // bytes, space padding) trims to 3 bytes and becomes 6 bytes in UTF-16; with toLength 10,
      // the last 4 bytes get two 2-byte padding units.
      PadTextDataArea(toBlock, toOffset, toLength, toDataLength, toPadding);
    }
    #endregion

    /// <summary>
    /// 現在のプロセスのネイティブエンコーディングを
    /// 適切なエンコーディングのEncodingオブジェクトを
    /// 構築しそのエンコーディングを返します。
    /// </summary>
    /// <returns>エンコーディング</returns>
    /// <remarks>
    /// 現在のプロセスのネイティブエンコーディングを
    /// 
    /// Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
    /// 
    /// オブジェクトを構築して返します。
    /// エンコーディングを変更したい派生クラス、
    /// 「本当は別のエンコーディングが適切だぜ」という派生クラスをつくって、
    /// このメソッドをオーバーライドし、構築するEncodingオブジェクトを変更してください。
    /// </remarks>
    protected virtual Encoding GetNativeEncodingImpl()
    {
      // The ANSI code page comes from the current thread's culture at the moment the marshaling
      // data is created, not when the constructor runs.
      return Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
    }

    /// <summary>
    /// 与えられたcookieから、
    /// cookieの解析を行って、変換を行う範囲を出力します。
    /// </summary>
    /// <param name="cookie">cookie</param>
    /// <param name="managedDataSize">Range型の範囲に対応する部分を含めた、
    /// COBOLData型の領域の総サイズが出力されます。(単位:バイト)</param>
    /// <param name="nativeDataSize">nativePadding等による増減分を含めて
    /// .NETのバイナリ表現の総サイズが出力されます。(単位:バイト)</param>
    /// <returns>与えられたnativePoolを考慮した変換範囲の配列</returns>
    /// <remarks>派生クラスが必要に応じてオーバーライドする場合があります。</remarks>
    protected virtual Range[] GetRangesImpl(String cookie, out int managedDataSize, out int nativeDataSize)
    {
      Range[] rngs;
      // A null or empty cookie gives an empty layout: both sizes are 0, there are no ranges, and
      // conversions copy zero bytes.
      if (cookie == null || cookie.Length <= 0)
      {
        nativeDataSize = 0;
        managedDataSize = 0;
        rngs = new Range[0];
      }
      else
      {
        COBOLDataAttribute attrs = new COBOLDataAttribute(cookie);
        // The first description is treated as the whole record, and its Length becomes the managed
        // size.
        COBOLDataDescription[] cdescs = attrs.DecodeDataDescriptions();

        // A cookie that decodes to nothing is rejected instead of producing a zero-sized layout.
        if (cdescs == null || cdescs.Length < 1)
          throw new InternalException("cookie has no valid record.");

        managedDataSize = cdescs[0].Length;

        ArrayList ar = new ArrayList();
        AddRangesImpl(ar, cdescs);
        // The sort uses Range.CompareTo, which orders by ManagedOffset. The conversion loops and
        // CompleteRangesImpl depend on this ascending order to walk the record forward.
        ar.Sort();
        rngs = (Range[])ar.ToArray(typeof(Range));
        // NativeOffset is filled in, and nativeDataSize is derived, only after sorting, because
        // both are accumulated from left to right.
        CompleteRangesImpl(rngs, managedDataSize, out nativeDataSize);
      }
      return rngs;
    }
    /// <summary>
    /// cookie解析から得られたCOBOLDataDescription構造体配列から変換レンジを作ります。
    /// </summary>
    /// <param name="descs">CookieParserのGetDataDescriptionメソッドから得られたCOBOLDataDescription構造体</param>
    /// <param name="collection">変換レンジのArrayListまたはArrayList型のインスタンス</param>
    /// <remarks>派生クラスが必要に応じてオーバーライドする場合があります。</remarks>
    protected virtual void AddRangesImpl(ArrayList collection, COBOLDataDescription[] descs)
    {
      // A null list, such as a leaf item with no children, adds nothing.
      if (descs == null)
        return;
      foreach (COBOLDataDescription desc in descs)
      {
        AddRangesImpl(collection, desc);
      }
    }
    /// <summary>
    /// cookie解析から得られたCOBOLDataDescription構造体から変換レンジを作ります。
    /// </summary>
    /// <param name="desc">CookieParserのGetDataDescriptionメソッドから得られたCOBOLDataDescription構造体</param>
    /// <param name="collection">変換レンジのArrayListまたはArrayList型のインスタンス</param>
    /// <remarks>派生クラスが必要に応じてオーバーライドする場合があります。</remarks>
    protected virtual void AddRangesImpl(ArrayList collection, COBOLDataDescription desc)
    {

      // An OCCURS item goes to the table expansion; anything else is handled as a single item or
      // group.
      if (desc.Occurs || desc.OccursDependingOn)
        AddOccursRangesImpl(collection, desc);
      else
        AddSimpleRangesImpl(collection, desc);
    }
    /// <summary>
    /// cookie解析から得られた
    /// depthを持たないCOBOLDataDescription構造体から
    /// 変換レンジを作ります。
    /// </summary>
    /// <param name="desc">CookieParserのGetDataDescriptionメソッドから得られた、
    /// (Occursを持たない)COBOLDataDescription構造体</param>
    /// <param name="collection">変換レンジのArrayListまたはArrayList型のインスタンス</param>
    protected virtual void AddSimpleRangesImpl(ArrayList collection, COBOLDataDescription desc)
    {
      COBOLDataCategory category = desc.Category;
      // Only when both bits of the mask are set is the item a group. A group gets no range of its
      // own; only its children are examined.
      if (((int)category & GroupCategoryFlags) == GroupCategoryFlags)
      {
        AddRangesImpl(collection, desc.ChildDataDescriptions);
        return;
      }
      // Zoned decimal and numeric edited items add no range. Categories not listed in the switch
      // also add none, so their bytes pass through as gap copies.
      switch (category)
      {
        case COBOLDataCategory.ZoneDecimal:
        case COBOLDataCategory.NumericEdited:
          {
            return;
          }
        case COBOLDataCategory.Alphabetic:
        case COBOLDataCategory.AlphaNumeric:
        case COBOLDataCategory.AlphaNumericEdited:
          {
            collection.Add(GetAlphanumericRangeImpl(desc));
          }
          break;
        case COBOLDataCategory.National:
        case COBOLDataCategory.NationalEdited:
          {
            collection.Add(GetNationalRangeImpl(desc));
          }
          break;
      }
    }
    /// <summary>
    /// cookie解析から得られた、
    /// depthを持つCOBOLDataDescription構造体から
    /// 変換レンジを作ります。
    /// </summary>
    /// <param name="desc">CookieParserのGetDataDescription
    /// メソッドから得られた、
    /// OccursまたはOccursDependingOnを持つCOBOLDataDescription構造体</param>
    /// <param name="collection">変換レンジのArrayListまたは
    /// ArrayList型のインスタンス</param>
    protected virtual void AddOccursRangesImpl(ArrayList collection, COBOLDataDescription desc)
    {
      // OCCURS DEPENDING ON is rejected, so every table expanded here has the fixed count
      // OccursMax.
      if (desc.OccursDependingOn)
        throw new BadRecordException();

      ArrayList ar = new ArrayList();
      // The ranges for one element are built once. AddSimpleRangesImpl does not check Occurs
      // again, so desc is expanded as a single element.
      AddSimpleRangesImpl(ar, desc);

      int ocnt = desc.OccursMax;
      int length = desc.Length;
      Range r;
      // desc.Length is used as the stride between elements. For example, Length 8 and OccursMax 3
      // turn a child range at offset 2 into ranges at 2, 10 and 18.
      for (int i = 0, offset = 0; i < ocnt; i++, offset += length)
      {
        foreach (object o in ar)
        {
          // Unboxing gives a fresh copy on each pass, so each element shifts from the template's
          // original offset and ar itself is not changed.
          r = (Range)o;
          r.ManagedOffset += offset;
          collection.Add(r);
        }
      }
    }

    /// <summary>
    /// 英数字エレメンタリアイテムをカバーするレンジ
    /// を作ります。
    /// (派生クラスのGetRangesImplメソッドが必要に応じてオーバーライドする場合に呼ばれることがあります。)
    /// </summary>
    /// <param name="desc">GetElementaryDescription</param>
    /// <returns>変換レンジ</returns>
    protected virtual Range GetAlphanumericRangeImpl(COBOLDataDescription desc)
    {
      Range currentRange;
      currentRange.ManagedOffset = desc.Offset;
      currentRange.ManagedLength = desc.Length;
      // The -1 is overwritten by CompleteRangesImpl after sorting. Until then, NativeLength starts
      // equal to the managed length.
      currentRange.NativeOffset = -1;
      currentRange.NativeLength = desc.Length;
      // IsNational is false for alphanumeric fields and true in GetNationalRangeImpl, which lets a
      // derived per-range conversion choose padding or encoding by field kind.
      currentRange.IsNational = false;
      currentRange.Parameter = null;
      return currentRange;
    }

    /// <summary>
    /// 日本語エレメンタリアイテムをカバーするレンジ
    /// を作ります。
    /// (派生クラスのGetRangesImplメソッドが必要に応じてオーバーライドする場合に呼ばれることがあります。)
    /// </summary>
    /// <param name="desc">GetElementaryDescription</param>
    /// <returns>変換レンジ</returns>
    protected virtual Range GetNationalRangeImpl(COBOLDataDescription desc)
    {
      Range currentRange;
      currentRange.ManagedOffset = desc.Offset;
      currentRange.ManagedLength = desc.Length;
      currentRange.NativeOffset = -1;
      currentRange.NativeLength = desc.Length;
      currentRange.IsNational = true;
      currentRange.Parameter = null;
      return currentRange;
    }

    /// <summary>
    /// レンジ情報配列内のレンジの変換後のオフセットと長さを求めて
    /// レンジ情報配列に格納します。
    /// </summary>
    /// <param name="ranges">レンジの配列</param>
    /// <param name="managedDataSize">管理対象データの長さ(オフセットを含む)</param>
    /// <param name="nativeDataSize">変換後のバイナリの長さ(オフセットを含む)</param>
    /// <remarks>派生クラスが必要に応じてオーバーライドする場合があります。</remarks>
    protected virtual void CompleteRangesImpl(
        Range[] ranges,       //レンジ
        int managedDataSize,  //管理対象データのサイズ
        out int nativeDataSize     //変換されたバイナリのサイズ
        )
    {
      int ranges_count = ranges.Length;

      Range currentRange;
      int currentManagedOffset = 0;
      int currentNativeOffset = 0;

      for (int i = 0; i < ranges_count; i++)
      {
        currentRange = ranges[i];
        // Because the ranges are sorted, this fires only when a range starts before the previous
        // one ends, that is, for overlapping fields.
        if (currentManagedOffset > currentRange.ManagedOffset)
          throw new BadRecordException();
        // Gap bytes are copied one-to-one, so the native gap equals the managed gap.
        int deltaOffset = currentRange.ManagedOffset - currentManagedOffset;
        int nativeOffset = currentNativeOffset + deltaOffset;
        // The result is written through the array index because currentRange is a struct copy.
        ranges[i].NativeOffset = nativeOffset;

        currentManagedOffset = currentRange.ManagedOffset + currentRange.ManagedLength;
        // Trace with ranges (managed 4, length 6, native length 12) and (managed 12, length 2,
        // native length 4), and managedDataSize 20: the first native offset is 4, then the cursors
        // move to 10 and 16; the second native offset is 16 + 2 = 18, then the cursors move to 14
        // and 22.
        currentNativeOffset = nativeOffset + currentRange.NativeLength;
      }
      // The trailing managed bytes are appended one-to-one; in the trace, nativeDataSize is 22 +
      // 20 - 14 = 28.
      nativeDataSize = currentNativeOffset + managedDataSize - currentManagedOffset;
    }

    /// <summary>
    /// 変換レンジを格納する構造体
    /// </summary>
    protected struct Range : IComparable
    {
      /// <summary>
      /// 変換するCOBOLDataのオフセット
      /// </summary>
      public Int32 ManagedOffset;

      /// <summary>
      /// 変換するCOBOLDataの長さ
      /// </summary>
      public Int32 ManagedLength;

      /// <summary>
      /// 変換後のバイト列のオフセット
      /// </summary>
      public Int32 NativeOffset;

      /// <summary>
      /// 変換後のバイト列の長さ
      /// </summary>
      public Int32 NativeLength;

      /// <summary>
      /// 変換すべきバイトが国語か否か
      /// </summary>
      public Boolean IsNational;

      /// <summary>
      /// 自由領域
      /// </summary>
      public Object Parameter;

      /// <summary>
      /// このインスタンスを別のオブジェクトと比較し、
      /// このインスタンスの ManagedOffset が別のオブジェクトの
      /// ManagedOffset より小さいなら負の整数、
      /// 等しいなら 0、大きいなら正の整数を返します。
      /// 別のオブジェクトが <see cref="Range"/> 型でない場合は、
      /// この値に <see cref="int.MinValue"/> が返されます。
      /// </summary>
      /// <param name="obj">{this} と比較するオブジェクト</param>
      /// <returns>
      /// ManagedOffset を比べて て負の整数、
      ///	0、正の整数
      /// </returns>
      public int CompareTo(Object obj)
      {
        // Any object that is not a Range compares as Int32.MinValue, which ranks this instance as
        // smaller.
        if (!(obj is Range))
          return Int32.MinValue;
        // Ordering comes only from the difference in ManagedOffset, so two ranges at the same
        // offset compare as equal.
        return this.ManagedOffset - ((Range)obj).ManagedOffset;
      }
    }
  }
}
