using System;



namespace Pelvitia.COBOL.Subroutines
{
    public sealed class CEESSASN : Program
    {
        private CEESSASN()
        {
        }
        /// <summary>
        /// Callers receive 0 on success and -1 on either failure path, alongside the feedback code.
        /// </summary>
        [CBLRoutine("CEESSASN", Returning = "CALL-STATUS", TypeName ="BINARY-LONG SIGNED")]
        public static int  Procedure(
            [CBLRoutineParam("ARG1RS", TypeName="COMP-1")] ref float zaParm1,
            [CBLRoutineParam("FBCODE", TypeName="Feedback Code Group Item")] COBOLData zaFC,
            [CBLRoutineParam("RESLTRS", TypeName="COMP-1")] ref float zaResult) {

            try
            {
                // NaN fails both comparisons, so it skips this branch and reaches Math.Asin, which
                // returns NaN with a success code; only finite or infinite values outside -1 to 1
                // take the out-of-range path.
                if (zaParm1 < -1 || zaParm1 > 1)
                {
                    // Set result to 0
                    zaResult = 0;

                    // Transfer the feedback code
                    System.Buffer.BlockCopy(FEEDBACK_VALUES.CEE1V0, 0, zaFC.Block, zaFC.Offset, zaFC.Length);

                    return -1;
                }

                // Asin runs in double precision and the result is narrowed to single precision,
                // e.g. 0.5f gives about 0.5235988.
                zaResult = (float) System.Math.Asin(zaParm1);

                // Transfer the feedback code
                System.Buffer.BlockCopy(FEEDBACK_VALUES.CEE000, 0, zaFC.Block, zaFC.Offset, zaFC.Length);

                return 0;                

            }
            catch (Exception)
            {
                // Feedback code should be: "CEE0B3 - Argument 1 ... is not valid - ..."
                // This case is not currently emulated, using: "FJX998 - COBOL routine called a function, which environment aborted."

                // Transfer the feedback code
                System.Buffer.BlockCopy(FEEDBACK_VALUES.FJX998, 0, zaFC.Block, zaFC.Offset, zaFC.Length);

                return -1;
            }                
        }

    }

}
