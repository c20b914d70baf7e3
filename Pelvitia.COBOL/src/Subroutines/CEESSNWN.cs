/*
 * Rounds a single-precision COBOL value to the nearest whole number, with halves going away from
 * zero, and stores it in the result argument. It then copies a success or failure feedback code
 * into the caller's feedback group and returns 0 or -1 to match.
 */
using System;
using Pelvitia.COBOL.Runtime;
// ReSharper disable InconsistentNaming

namespace Pelvitia.COBOL.Subroutines; 

public sealed class CEESSNWN : Program {

    // Private constructor prevents instantiating this class.
    private CEESSNWN() { }

	[CBLRoutine("CEESSNWN", Returning = "CALL-STATUS", TypeName = "BINARY-LONG SIGNED")]
    public static int Procedure(
		[CBLRoutineParam("ARG1RS", TypeName = "COMP-1")]
		ref float zaPARM1,
		[CBLRoutineParam("FBCODE", TypeName = "Feedback Code Group Item")]
		COBOLData zaFC,
		[CBLRoutineParam("RESLTRS", TypeName = "COMP-1")]
		ref float zaResult)
    {
        try {
            float 	zaTemp = 0;

            if (zaPARM1 >= 0) {
                // Example: 2.5 becomes 3.0 and floors to 3.
                zaTemp = zaPARM1 + 0.5f;
                zaResult = (float) Math.Floor(zaTemp);
            } else {
                // Example: -2.5 becomes 3.0, floors to 3, then is negated to -3.
                zaTemp = (float) Math.Abs(zaPARM1 - 0.5f);
                zaResult = ((float) Math.Floor(zaTemp)) * -1;
            }

			Buffer.BlockCopy(FEEDBACK_VALUES.CEE000, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
			return 0;
		}
		catch (System.Exception) {
			Buffer.BlockCopy(FEEDBACK_VALUES.FJX998, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
			return -1;
		}
    }

    //-------------------------------------------------------------------------

    public static void __Cancel()
    {
    }
}
