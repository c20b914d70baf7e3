/*
 * Exposes C$RUN, which hands the command line to ACCommons.RunCommand in mode 1 and reduces the
 * outcome to 0 or -1. A negative result or an exception gives -1, and every other result gives 0,
 * whatever its value.
 */
namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_RUN : Program
    {
        private const int RUN_SUCCESS = 0;
        private const int RUN_FAIL = -1;

        private C_RUN() { }

        [CBLRoutine("C$RUN", Returning = "STATUS-CODE", TypeName = "BINARY-LONG SIGNED")]
        [AcRoutine]
        [return : COBOLData("{;3;;4;8:10:0;21}")]
        public static int Procedure
        ([CBLRoutineParam("CMD-LINE", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaCommand // parameter 1
        )
        {
            try {
                if (ACCommons.RunCommand(zaCommand, 1) < 0) {
                    return RUN_FAIL;
                }
                
                return RUN_SUCCESS ;
            }
            catch {
                return RUN_FAIL;
            }
        }

        public static void __Cancel() { }
    }
}
