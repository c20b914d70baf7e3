using System;
using Pelvitia.COBOL;
using static Pelvitia.COBOL.Subroutines.FEEDBACK_VALUES;
namespace Pelvitia.COBOL.Subroutines
{
    /// <summary>
    /// This function computes the result of the value given argument one raised to the value given argument 2 (x^y).
    /// The function takes the first argument by reference, however it is left unchanged.
    /// Closely modeled around CEESSXPX.cs with the exception
    /// being that the first argument type is COMP-1 (single precision float/real).
    ///
    /// CBLRoutine Attributes provides means to feed the class name, to be used as COBOL call name.
    /// CBLParam Attributes gives additional information on Parameters.
    /// </summary>
    /// 
    public sealed class CEESSXPI : Program
    {
        private CEESSXPI() {}

        [CBLRoutine("CEESSXPI", Returning = "CALL-STATUS", TypeName = "BINARY-LONG SIGNED")]
        public static int Procedure([
            CBLRoutineParam("ARG1RS", TypeName = "COMP-1")] ref float zaPARM1,
            [CBLRoutineParam("ARG2RS", TypeName = "PIC S9(9) BINARY")] COBOLData zaPARM2,
            [CBLRoutineParam("FBCODE", TypeName = "Feedback Code Group Item")] COBOLData zaFC,
            [CBLRoutineParam("RESLTRS", TypeName = "COMP-1")] ref float zaResult)
        {
            try
            {
                // The first argument is taken by reference but never written, so the caller's
                // value is left unchanged.
                int lnPARM2 = 0;
                // Convert arg2 into C# compatible number
                lnPARM2=LE_COMMON.CblToInt32( zaPARM2);
                // Zero raised to a negative power would be a division by zero.
                if (zaPARM1 == 0 && lnPARM2<0)
                {
                    // The result is forced to zero so the caller never sees a stale value
                    // alongside the error code.
                    zaResult = 0;
                    // Feedback code CEE1UK (severity 2):
                    Buffer.BlockCopy(CEE1UK, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
                    // Both failure paths return -1, so callers must read the feedback code to tell
                    // a zero-to-negative-power error from an unexpected exception.
                    return -1;
                }
                else
                {
                    // The power is computed in double and only then narrowed to float, so a result
                    // beyond float range becomes infinity rather than throwing, and the CEE000
                    // success code is still set.
                    zaResult = (float)Math.Pow(Convert.ToDouble(zaPARM1), Convert.ToDouble(lnPARM2));

                    // Feed back code with no errors.
                    Buffer.BlockCopy(CEE000, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
                    return 0;              
                }
                     
            }
            catch (Exception)
            {
               // Feedback code FJX998 - Unexpected exception occurred:
              Buffer.BlockCopy(FJX998, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
              return -1;
            }
        }

        /// <summary>
        /// Cancel holds no state to release, so it does nothing.
        /// </summary>
        public static void __Cancel()
        {
            return;
        }
    }  
}
