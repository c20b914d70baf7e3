namespace Pelvitia.COBOL.Runtime.Nucleus
{
	using System;

	/// <summary>
	/// The 32-bit attribute word that compiled code passes with a numeric data item.
	/// Bits 0-15 hold the decimal scale (number of digits after the point), byte 2 the digit
	/// count and byte 3 a type flag: for binary items the length code (1 = 2 bytes up to
	/// 5 = 16 bytes), for external floating items the editing flags (0x80 decimal point,
	/// 0x40 blank for a plus sign, 0x20 blank for a plus exponent sign, 0x10 comma).
	/// For internal floating items the whole word is the item length, 4 or 8.
	/// </summary>
	internal struct NumericInfo
	{
		private readonly UInt32 Word;

		internal NumericInfo(UInt32 zaword)
		{
			Word = zaword;
		}

		/// <summary>
		/// Decimal scale, low 16 bits taken as a signed value.
		/// </summary>
		internal Int16 Scale
		{
			get { return (Int16)(Word & 0xFFFF); }
		}

		/// <summary>
		/// Number of digits, byte 2.
		/// </summary>
		internal Byte Digits
		{
			get { return (Byte)((Word >> 16) & 0xFF); }
		}

		/// <summary>
		/// Type flag, byte 3.
		/// </summary>
		internal Byte Flag
		{
			get { return (Byte)((Word >> 24) & 0xFF); }
		}

		public static explicit operator NumericInfo(UInt32 zaword)
		{
			return new NumericInfo(zaword);
		}

		public static explicit operator NumericInfo(Int32 zaword)
		{
			return new NumericInfo(unchecked((UInt32)zaword));
		}

		/// <summary>
		/// The raw attribute word; for internal floating items this is the item length.
		/// </summary>
		public static explicit operator Int32(NumericInfo zainfo)
		{
			return unchecked((Int32)zainfo.Word);
		}
	}
}
