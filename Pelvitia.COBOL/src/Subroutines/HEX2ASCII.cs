/*
 * Decodes hex text from HEX-VALUE into ASCII-VALUE through ConvHexToAscii, which turns non-hex
 * characters into '0' and reads at most 8 digits.
 */
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines
{
	public sealed class HEX2ASCII : Program
	{
		private HEX2ASCII()
		{
		}

		[CBLRoutine("HEX2ASCII", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
		[AcRoutine]
		[return: COBOLDataAttribute("{;1;;4;8:9:0;15}")]
		public static int Procedure([CBLRoutineParam("ASCII-VALUE", TypeName = "PIC X(n)")][COBOLDataAttribute("{;82;;1;;;400}")]COBOLData zaAsciiString,
							  [CBLRoutineParam("HEX-VALUE", TypeName = "PIC X(n)")][COBOLDataAttribute("{;82;;1;;;400}")]COBOLData zaHexString)
		{
			string zahexstr;
			try
			{
				zahexstr = Commons.CblToStr(zaHexString, true);
				// A blank hex field is not an error: spaces are copied into ASCII-VALUE and 0 is
				// returned.
				if (string.IsNullOrWhiteSpace(zahexstr))
				{
					zahexstr = new string(' ', zaHexString.Length);
					Commons.CopyStrToCbl(zahexstr, zaAsciiString, false, ' ');
					return 0;
				}
				String zaasciistr = ACCommons.ConvHexToAscii(zahexstr.Trim());
				// Empty means ConvHexToAscii failed or its bytes decoded to nothing but spaces or
				// NULs; either gives -1.
				if (string.IsNullOrEmpty(zaasciistr))
					return -1;

				Commons.CopyStrToCbl(zaasciistr, zaAsciiString, false, ' ');
				return 0;
			}
			catch
			{
				return -1;
			}
		}

		public static void __Cancel()
		{
		}
	}
}
