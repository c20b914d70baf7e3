/*
 * Turns a field into octal text by way of hex: ConvAsciitoHex gives at most 8 hex digits, the
 * first 4 bytes, so the value always fits a long.
 */
using System;
using System.Text;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines
{
	public sealed class ASCII2OCTAL : Program
	{
		private ASCII2OCTAL()
		{
		}

		[CBLRoutine("ASCII2OCTAL", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
		[AcRoutine]
		[return: COBOLDataAttribute("{;1;;4;8:9:0;15}")]
		public static int Procedure([CBLRoutineParam("ASCII-VALUE", TypeName = "PIC X(n)")][COBOLDataAttribute("{;82;;1;;;400}")]COBOLData zaAsciiString,
							  [CBLRoutineParam("OCTAL-VALUE", TypeName = "PIC X(n)")][COBOLDataAttribute("{;82;;1;;;400}")]COBOLData zaOctalString)
		{
			try
			{
				RCB rcb = ObjectManagement.Instance.RCB;
				if (rcb == null)
					return -1;

				String zahexstr = ACCommons.ConvAsciitoHex(zaAsciiString);
				if (string.IsNullOrEmpty(zahexstr))
					return -1;
				// Reads the hex as one number and writes it in base 8, e.g. "4142" is 16706, which
				// gives "40502"; leading zero hex digits leave no leading zeros in the result.
				String zaoctstr = Convert.ToString(Convert.ToInt64(zahexstr, 16), 8);

				byte[] tempbytes = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(zaoctstr);
				Commons.CopyBytesToCbl(tempbytes, zaOctalString, true, '0');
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
