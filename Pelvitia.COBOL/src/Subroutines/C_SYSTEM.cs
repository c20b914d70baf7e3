/*
 * Exposes C$SYSTEM, which runs a command line through ACCommons.RunCommand and returns that call's
 * result unchanged as EXIT-STATUS, or -1 if it throws. The one-argument form passes mode 0, and
 * the two-argument form passes the caller's FLAGS as the mode. C$RUN uses the same helper in mode
 * 1 but collapses its result to 0 or -1.
 */
using System;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_SYSTEM : Program
    {
        private C_SYSTEM() { }

        [CBLRoutine("C$SYSTEM", Returning = "EXIT-STATUS", TypeName = "BINARY-LONG SIGNED")]
        [AcRoutine]
        [return : COBOLData("{;3;;4;8:10:0;21}")]
        public static int Procedure
        ([CBLRoutineParam("CMD-LINE", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaCommand // parameter 1
        )
        {
            try {
                return ACCommons.RunCommand(zaCommand, 0);
            }
            catch {
                return -1;
            }
        }

        [CBLRoutine("C$SYSTEM", Returning = "EXIT-STATUS", TypeName = "BINARY-LONG SIGNED")]
        [AcRoutine]
        [return : COBOLData("{;3;;4;8:10:0;21}")]
        public static int Procedure
        ([CBLRoutineParam("CMD-LINE", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaCommand // parameter 1
        ,[CBLRoutineParam("FLAGS", TypeName="BINARY-SHORT SIGNED")] [ByValue] [COBOLData("{;3;;2;8:5:0;20}")] Int16 zaFlag // parameter 2
        )
        {
            try {
                return ACCommons.RunCommand(zaCommand, zaFlag);
            }
            catch {
                return -1;
            }
        }

        public static void __Cancel() { }
    }
}
