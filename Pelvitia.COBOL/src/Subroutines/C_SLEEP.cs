/*
 * Exposes C$SLEEP, which blocks the calling thread for NUM-SEC seconds, given as a binary integer,
 * a COMP-1 floating value or text. It returns 0, or -1 when conversion or Thread.Sleep throws.
 */
using System;
using System.Threading;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_SLEEP : Program
    {
        private C_SLEEP() { }

        [CBLRoutine("C$SLEEP", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("NUM-SEC", TypeName="PIC S9(9) COMP-5")] [ByValue] [COBOLData("{;1;;4;8:9:0;15}")] Int32 zaseconds // parameter 1
        )
        {
            try {
                // Seconds become milliseconds for Thread.Sleep. A negative value makes
                // Thread.Sleep throw, which is reported as -1, while 0 gives up the rest of the
                // time slice and returns at once.
                Thread.Sleep(zaseconds * 1000);
                return 0;
            }
            catch {
                return -1;
            }
        }

        [CBLRoutine("C$SLEEP", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("NUM-SEC", TypeName="COMP-1")] [ByValue] [COBOLData("{;10;;4;0:21:0;3}")] Double zaseconds)
        {
            try {
                // Convert.ToInt32 rounds the millisecond value rather than truncating it, so 2.5
                // seconds sleeps 2500 ms.
                Thread.Sleep(Convert.ToInt32(zaseconds * 1000));

                return 0;
            }
            catch {
                return -1;
            }
        }

        [CBLRoutine("C$SLEEP", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("NUM-SEC", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaseconds // parameter 1
        )
        {
            try {
                // Double.Parse uses the current culture, so text with a different decimal
                // separator, or that is not a number, returns -1.
                Thread.Sleep(Convert.ToInt32(Double.Parse(Commons.CblToStr(zaseconds, true)) * 1000));
            }
            catch {
                return -1;
            }

            return 0;
        }

        public static new void __Cancel() { }
    }
}
