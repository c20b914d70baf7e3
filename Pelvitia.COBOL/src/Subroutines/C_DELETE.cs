/*
 * Exposes C$DELETE, which deletes the named file and returns 0 on success or 1 on any failure.
 * Both Procedure overloads pass only the file name to CommonProcedure, so the FILE-TYPE argument
 * of the hidden two-argument form is accepted but never read.
 */
namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_DELETE : Program
    {
        private C_DELETE() { }

        [CBLRoutine("C$DELETE", Hidden = true, Returning="STATUS-CODE", TypeName="PIC S9(9) COMP-5")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaDirPath // parameter 1
        ,[CBLRoutineParam("FILE-TYPE", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaFileType // parameter 2
        )
        {
            try {
                return CommonProcedure(zaDirPath);

            }
            catch {
                // Any exception from converting or deleting the name becomes status 1 rather than
                // reaching the COBOL caller.
                return 1;
            }
        }

        [CBLRoutine("C$DELETE", Returning="STATUS-CODE", TypeName="PIC S9(9) COMP-5")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaDirPath // parameter 1
        )
        {
            try {
                return CommonProcedure(zaDirPath);

            }
            catch {
                return 1;
            }
        }
        internal static int CommonProcedure(COBOLData zaDirPath)
        {
            // The space-in-filename setting is passed inverted as the third argument of
            // CBL_CREATE_DELETE_CHANGE. Only a zero result from that call counts as success, and
            // every other value maps to 1.
            bool bAllowedSpace = ACCommons.SpaceAllowedInFilename();

            if (FileRoutines.CBL_CREATE_DELETE_CHANGE(
                (int)FILE_ROUTINES.DELETE_FILE,
                zaDirPath,
                !bAllowedSpace) == 0) {
                return 0;
            }

            return 1;
        }

        public static new void __Cancel() { }
    }
}
