using System;

// Utility to demonstrate the functionality of calls to
// some Language Environment routines.

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class CEESIXPI : Program
    {
        CEESIXPI()
        {
        }

        [CBLRoutine("CEESIXPI", Returning = "CALL-STATUS", TypeName = "BINARY-LONG SIGNED")]
        public static int Procedure(
            [CBLRoutineParam("ARG1RS", TypeName = "PIC S9(9) BINARY")] COBOLData zaPARM1,
            [CBLRoutineParam("ARG2RS", TypeName = "PIC S9(9) BINARY")] COBOLData zaPARM2,
            [CBLRoutineParam("FBCODE", TypeName = "Feedback Code Group Item")] COBOLData zaFC,
            [CBLRoutineParam("RESLTRS", TypeName = "PIC S9(9) BINARY")] COBOLData zaResult)
        {
            try
            {
                int PARM1 = 0;
                int PARM2 = 0;
                int RESULT = 0;

                PARM1 = LE_COMMON.CblToInt32(zaPARM1);
                PARM2 = LE_COMMON.CblToInt32(zaPARM2);

                // Raise to power
                if ((PARM1 == 0) && (PARM2 < 0))
                {
                    RESULT = 0;
                    LE_COMMON.Int32toCbl(RESULT, ref zaResult);
                    // Also copy an invalid FC into the zaFC

                    System.Buffer.BlockCopy(FEEDBACK_VALUES.CEE1UJ, 0, zaFC.Block, zaFC.Offset, zaFC.Length);

                    // Callers see -1 for both invalid input and general failure; the feedback code
                    // tells them apart.
                    return (-1);
                }
                else
                {
                    // Math.Pow works in double, so results are rounded for large magnitudes, and
                    // the cast to int is checked, so a result beyond the 32-bit range raises an
                    // overflow and is reported as a failure. Negative exponents give fractions
                    // that truncate toward zero, e.g. 2^-1 = 0.5 becomes 0.
                    RESULT = checked((int)Math.Pow((double)PARM1, (double)PARM2));
                    LE_COMMON.Int32toCbl(RESULT, ref zaResult);

                    System.Buffer.BlockCopy(FEEDBACK_VALUES.CEE000, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
                    return (0);
                }
            }
            catch (System.Exception)
            {
                // Copy in unknown FC
                System.Buffer.BlockCopy(FEEDBACK_VALUES.FJX998, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
                return (-1);
            }
        }

        new public static void __Cancel()
        {
        }
    }
}
