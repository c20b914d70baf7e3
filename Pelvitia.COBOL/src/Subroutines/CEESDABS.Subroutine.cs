/*
 * Computes the absolute value of a double for a COBOL caller, writing the result and a success or
 * failure feedback code into the caller's data.
 */
using System;

namespace Pelvitia.COBOL.Subroutines
{
	public sealed class CEESDABS : Program {

		private CEESDABS() {
		}

		[CBLRoutine("CEESDABS", Returning = "CALL-STATUS", TypeName = "BINARY-LONG SIGNED")]
		public static int Procedure(
		[CBLRoutineParam("ARG1RS", TypeName = "COMP-2")]  ref double zaParm1
		,[CBLRoutineParam("FBCODE", TypeName = "Feedback Code Group Item")]  COBOLData zaFC
		,[CBLRoutineParam("RESLTRS", TypeName = "COMP-2")]  ref double zaResult
		) {
			try{
				//zaFC is the feedback code variable defined in interface
				zaResult        =	Math.Abs( zaParm1 );
				Buffer.BlockCopy(FEEDBACK_VALUES.CEE000,0, zaFC.Block, zaFC.Offset, zaFC.Length);
				return 0;
			} catch(Exception) {
				// Any exception in the try block, including from the success copy, reports failure
				// here and returns -1.
				Buffer.BlockCopy(FEEDBACK_VALUES.FJX998,0, zaFC.Block, zaFC.Offset, zaFC.Length);
				return -1;
			}
		}
		
	}
}
