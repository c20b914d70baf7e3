/*
 * Converts a field to hexadecimal text: ConvAsciitoHex gives two uppercase digits per byte, cut to
 * 8 digits, which are encoded with the runtime's LIAENCODING_X and copied into HEX-VALUE with '0'
 * as the pad argument.
 */
using System;
using System.Text;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines
{
	public sealed class ASCII2HEX : Program
	{
		private ASCII2HEX()
		{
		}

		[CBLRoutine("ASCII2HEX", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
		[AcRoutine]
		[return: COBOLDataAttribute("{;1;;4;8:9:0;15}")]
		public static int Procedure([CBLRoutineParam("ASCII-VALUE", TypeName = "PIC X(n)")][COBOLDataAttribute("{;82;;1;;;400}")]COBOLData zaAsciiString,
							  [CBLRoutineParam("HEX-VALUE", TypeName = "PIC X(n)")][COBOLDataAttribute("{;82;;1;;;400}")]COBOLData zaHexString)
		{
			try
			{
				RCB rcb = ObjectManagement.Instance.RCB;
				if (rcb == null)
					return -1;

				String zahexstr = ACCommons.ConvAsciitoHex(zaAsciiString);
				// An empty result means ConvAsciitoHex failed and is reported as -1.
				if (string.IsNullOrEmpty(zahexstr))
					return -1;

				byte[] tempbytes = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(zahexstr);
				Commons.CopyBytesToCbl(tempbytes, zaHexString, true, '0');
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
