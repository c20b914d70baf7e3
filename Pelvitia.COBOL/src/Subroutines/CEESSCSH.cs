using System;

namespace Pelvitia.COBOL.Subroutines
{
    // ---------------------------------------------------------------------
    // CEESSCSH - Evaluates the hyperbolic cosine of a floating-point number
    // ---------------------------------------------------------------------

    // Parameter   Type                      IN/OUT  Description
    // ---------   ----                      ------  -----------
    // ARG1RS      COMP-1                    IN      the input float
    // FBCODE      FEEDBACK-CODE<-CONDITION- OUT     the feedback code
    // RESLTRS     COMP-1                    OUT     the returned float
    // ---------------------------------------------------------------------
    // Call-status binary-long-signed       OUT     Call-status return code

    public sealed class CEESSCSH : Program
    {
        private CEESSCSH()
        {
        }
        [CBLRoutine("CEESSCSH", TypeName = "BINARY-LONG SIGNED", Returning = "CALL-STATUS")]
        public static int Procedure(
          [CBLRoutineParam("ARG1RS", TypeName = "COMP-1")]ref float zaParm1,
          [CBLRoutineParam("FBCODE", TypeName = "Feedback Code Group Item")]COBOLData zaFC,
          [CBLRoutineParam("RESLTRS", TypeName = "COMP-1")]ref float zaResult)
        {
            try
            {
                // cosh(x) is about e^|x|/2, so the float limit of about 3.4e38 is passed near
                // ln(6.8e38), or 89.415. The check is symmetric because cosh is even. A NaN input
                // fails both comparisons and goes on to Math.Cosh.
                if (zaParm1 <= -89.415f || zaParm1 >= 89.415f)
                {
                    // An out-of-range input yields zero, not infinity, along with the out-of-range
                    // feedback code.
                    zaResult = 0.0f;
                    Buffer.BlockCopy(FEEDBACK_VALUES.CEE1V0, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
                    return -1;
                }
                // The value is computed in double and narrowed only once, since inputs inside the
                // bound fit in a float.
                zaResult = (float)Math.Cosh((double)zaParm1);
                Buffer.BlockCopy(FEEDBACK_VALUES.CEE000, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
                return 0;
            }
            catch (Exception)
            {
                // The result is left untouched on failure; only the feedback code and the status
                // report the error.
                Buffer.BlockCopy(FEEDBACK_VALUES.FJX998, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
                return -1;
            }
        }

        public static void __Cancel()
        {
        }
    }
}
