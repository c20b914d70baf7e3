using System;

namespace Pelvitia.COBOL.Subroutines;

public sealed class CEESIABS : Program
{
    private CEESIABS() { }
    /// <summary>
    /// The CEESIABS routine computes the absolute value of an integer and returns the
    /// result in a specified location. The input to the routine must be a fullword integer
    /// passed by reference by the calling routine. Whose absolute value is to be returned.
    /// </summary>
    /// <param name="zaParm1">A fullword, signed binary integer whose absolute value is
    /// to be computed.</param>
    /// <param name="zaFC">Return feedback code.
    /// For information about the values returned in the fc argument, see the
    /// Language Environment Release Guide.</param>
    /// <param name="zaResult">A fullword, unsigned binary integer value that is the absolute
    /// value of the integer input parameter rs.</param>
    /// <returns>The return code indicates if the routine completed successfully:</returns>
    [CBLRoutine("CEESIABS", Returning="CALL-STATUS",TypeName="BINARY-LONG SIGNED")]
    public static int Procedure(
        [CBLRoutineParam("ARG1RS",TypeName="PIC S9(9) BINARY")]COBOLData zaParm1,
        [CBLRoutineParam("FBCODE",TypeName="Feedback Code Group Item")]COBOLData zaFC,
        [CBLRoutineParam("RESLTRS",TypeName="PIC S9(9) BINARY")]COBOLData zaResult)
    {
        try
        {
            Int32 lnParm1 = 0;        // rs is execution parameter 1
            lnParm1= LE_COMMON.CblToInt32(zaParm1);
            // Int32.MinValue (-2147483648) has no positive counterpart in 32 bits; Math.Abs would
            // throw OverflowException and land in the general handler, so this case is checked
            // first to report its own feedback code.
            if (lnParm1 == Int32.MinValue)
            {
                // The input is written back unchanged as the result, so the caller still gets a
                // defined value alongside the error feedback code.
                LE_COMMON.Int32toCbl(lnParm1,ref zaResult);
                Buffer.BlockCopy(FEEDBACK_VALUES.CEE1V9, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
                return -1;
            }
            // Safe from overflow here because MinValue is handled above; for example -42 yields 42
            // and 0 yields 0.
            LE_COMMON.Int32toCbl(Math.Abs(lnParm1),ref zaResult);
            Buffer.BlockCopy(FEEDBACK_VALUES.CEE000, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
            return 0;
        }
        catch (Exception)
        {
            // Any other failure, such as a conversion error, sets the general feedback code; the
            // result field is left as it was.
            Buffer.BlockCopy(FEEDBACK_VALUES.FJX998, 0, zaFC.Block, zaFC.Offset, zaFC.Length);
            return -1;
        }
    }
}
