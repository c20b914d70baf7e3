namespace Pelvitia.COBOL;

using Pelvitia.COBOL.Interfaces;
using Pelvitia.COBOL.Runtime.Nucleus;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Values are codes, not single bits. Use the masks below to test groups: for example, Double 17
/// &amp; FloatingMask 0x10 = 0x10.
/// </summary>
[Flags]
public enum COBOLDataCategory : byte {
	Comp5                    = (byte)1,
	Binary                   = (byte)2,
	Integer                  = (byte)3,
	PackedDecimal            = (byte)8,
	ZoneDecimal              = (byte)12,
	Single                   = (byte)16,
	Double                   = (byte)17,
	ExtendedFloating         = (byte)28,
	NumericEdited            = (byte)44,
	Index                    = (byte)64,
	/// <summary>
	/// Every category from 129 upward has this high bit set, marking it as non-numeric.
	/// </summary>
	NonNumericMask           = (byte)0b1000_0000,

	Alphabetic               = 129,
	AlphaNumeric             = 130,
	Countable                = 131,
	National                 = 132,

	Entry                    = 133,
	Label                    = 134,
	Pointer                  = 135,
	Bit                      = 136,
	Bool = 138,
	ProgramPointer           = 140,
	ObjectReference = 141,

	AlphaNumericEdited       = 146,
	NationalEdited           = 148,

	FixedGroup               = 192,
	VariableGroup            = 193,

	/// <summary>
	/// 群項目（測定単位項目）を IsFlag メソッドで判別する場合やフラグを指定する場合に使用してください。
	/// </summary>
	GroupMask                = 0b1100_0000,
	/// <summary>
	/// Bit 136 (0x88) and Bool 138 (0x8A) both carry these two bits.
	/// </summary>
	BoolMask = 0b1000_1000,
	/// <summary>
	/// Single 16, Double 17 and ExtendedFloating 28 (0x1C) all carry 0x10.
	/// </summary>
	FloatingMask = 0b0001_0000,
	/// <summary>
	/// AlphaNumericEdited 146 (0x92) and NationalEdited 148 (0x94) both contain 0x90.
	/// </summary>
	EditedMask = 0b1001_0000,
	/// <summary>
	/// 0 lies outside every mask, so any mask test on Unknown is false.
	/// </summary>
	Unknown = 0,
}

public enum COBOLDataKind {
	/// <summary>
	/// 通常
	/// </summary>
	Normal = 0,

	/// <summary>
	/// 条件名
	/// </summary>
	Conditional = 1,
	Renames = 2,
	IndexedName = 3,
}

public enum COBOLSign {
	/// <summary>
	/// 符号操作演算子を処理しない項目です．
	/// </summary>
	Unspecified = 0,
	/// <summary>
	/// 符号は末尾の文字に設定されます。
	/// </summary>
	Trailing = 1,
	/// <summary>
	/// 符号は先頭の文字に設定されます。
	/// </summary>
	Leading = 2,
	/// <summary>
	/// 符号は独立した末尾の文字に設定されます。
	/// </summary>
	TrailingSeparate = 3,
	/// <summary>
	/// 符号は独立した先頭の文字に設定されます。
	/// </summary>
	LeadingSeparate = 4
}

/// <summary>
/// High bits describe the value; low bits describe how the sign is stored.
/// </summary>
[Flags]
public enum COBOLSignFlags : byte
{
	ActualDecimalPoint = (byte)0b1000_0000,
	MantissaIsMinus = (byte)0b0100_0000,
	ExponentIsMinus = (byte)0b0010_0000,

	HasSign = (byte)0b0000_1000,
	IsSignLeading = (byte)0b0000_0100,
	IsSeparate = (byte)0b0000_0010,
	/// <summary>
	/// Shares 0x02 with IsSeparate, so a test on this bit cannot tell the two apart. The meaning
	/// depends on the item's usage.
	/// </summary>
	IsComp6Format = (byte)0b0000_0010,
}

public enum COBOLUsage : byte {
	/// <summary>
	/// 使用法のない項目、あるいは指定されていない項目
	/// </summary>
	Unspecified = 0,
	/// <summary>
	/// プラットフォームのサイズを持つ 2 進数
	/// </summary>
	Binary = 1,
	/// <summary>
	/// 2 進数（他のベンダーの実装として Comp = Binary）
	/// </summary>
	Comp = 2,
	/// <summary>
	/// 単精度浮動小数点数
	/// </summary>
	Comp1 = 3,
	/// <summary>
	/// 二重精度浮動小数点数
	/// </summary>
	Comp2 = 4,
	/// <summary>
	/// 内部 10 進数
	/// </summary>
	Comp3 = 5,
	/// <summary>
	/// 内部 10 進数
	/// </summary>
	Comp4 = 6,
	/// <summary>
	/// 区分データ項目
	/// </summary>
	Display = 7,
	/// <summary>
	/// 指標データ項目
	/// </summary>
	Index = 8,
	/// <summary>
	/// 内部 10 進数
	/// </summary>
	PackedDecimal = 9,
	/// <summary>
	/// ビットデータ項目
	/// </summary>
	Bit = 10,
	/// <summary>
	/// ポインタデータ項目
	/// </summary>
	Pointer = 11,
	/// <summary>
	/// 生成された使用法
	/// </summary>
	Entry = 12,
	/// <summary>
	/// 生成された使用法
	/// </summary>
	Label = 13,
	/// <summary>
	/// 生成された使用法
	/// </summary>
	Display1 = 14,
	/// <summary>
	/// プラットフォームのサイズを持つ 2 進数
	/// </summary>
	Comp5 = 15,
	/// <summary>
	/// ILCLI では ObjectReference と同じ意味で用いられる（数値判別用）
	/// </summary>
	Object = 16,
	/// <summary>
	/// オブジェクト参照
	/// </summary>
	ObjectReference = 17,
	/// <summary>
	/// プロシージャポインタデータ項目
	/// </summary>
	ProcedurePointer = 18,
	/// <summary>
	/// 1 バイト 2 進数 (無符号)
	/// </summary>
	BinaryCharUnsigned = 19,
	/// <summary>
	/// 2 バイト 2 進数 (符号付き)
	/// </summary>
	BinaryShortSigned = 20,
	/// <summary>
	/// 4 バイト 2 進数 (符号付き)
	/// </summary>
	BinaryLongSigned = 21,
	/// <summary>
	/// 8 バイト 2 進数 (符号付き)
	/// </summary>
	BinaryDoubleSigned = 22,
	/// <summary>
	/// 1 バイト 2 進数 (符号付き)
	/// </summary>
	BinaryCharSigned = 23,
	/// <summary>
	/// 2 バイト 2 進数 (無符号)
	/// </summary>
	BinaryShortUnsigned = 24,
	/// <summary>
	/// 4 バイト 2 進数 (無符号)
	/// </summary>
	BinaryLongUnsigned = 25,
	/// <summary>
	/// 8 バイト 2 進数 (無符号)
	/// </summary>
	BinaryDoubleUnsigned = 26,
	/// <summary>
	/// 単精度浮動小数点数
	/// </summary>
	FloatShort = 27,
	/// <summary>
	/// 倍精度浮動小数点数
	/// </summary>
	FloatLong = 28,
	/// <summary>
	/// 拡張浮動小数点（8 バイト形式)
	/// </summary>
	FloatExtended = 29,
	/// <summary>
	/// 日本語
	/// </summary>
	National = 30,
	/// <summary>
	/// プログラムポインタデータ項目
	/// </summary>
	ProgramPointer = 31,
	/// <summary>
	/// 1 ～ 4 バイト 2 進数 (ビッグエンディアン)
	/// </summary>
	Comp6 = 32,
}

/// <summary>
/// CROrDB and StaticCurrencyOrPlusOrMinus sit in the low byte; the other flags sit in the high
/// byte, which is why the type is ushort.
/// </summary>
[Flags]
public enum COBOLEditFlags : ushort {
	/// <summary>
	/// CR/DB 編集
	/// </summary>
	CROrDB = 0b1000_0000,
	/// <summary>
	/// 編集記号文字列の通貨記号または (+) (-) の静的挿入
	/// </summary>
	StaticCurrencyOrPlusOrMinus = 0b0100_0000,
	Not9 = 0b10_00_0000_0000_0000,
	Asterisk = 0b0010_0000_0000_0000,
	Z = 0b0001_0000_0000_0000,
	CurrencyFloatingInsertion = 0b0000_1000_0000_0000,
	PlusFloatingInsertion = 0b0000_0100_0000_0000,
	MinusFloatingInsertion = 0b0000_0010_0000_0000,
}

public enum PaddingType {
	/// <summary>
	/// ANSI-Standard Padding
	/// </summary>
	ASP = 0,
	/// <summary>
	/// Numeric-Space Padding
	/// </summary>
	NSP = 1,
}

/// <summary>
/// Single-bit program options that may be combined.
/// </summary>
[Flags]
public enum COBOLProgramFlags : byte {
	Class = 0b1000_0000,
	DecimalPointIsComma = 0b0100_0000,
	NOALPHAL = 0b0010_0000,
	APOST = 0b0001_0000,
}
