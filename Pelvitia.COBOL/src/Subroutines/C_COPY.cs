/*
 * Implements C$COPY, which copies one file to another through FileRoutines.CBL_RENAME_COPY with
 * the copy-file code. Both overloads call CommonProcedure and return 0 when the copy succeeds.
 * They return 1 when it fails or throws.
 */
using Pelvitia.COBOL.Runtime;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_COPY : Program
    {
        #region lifecycle methods
        private C_COPY() { }
        #endregion lifecycle methods

        #region public methods
        /// <summary>
        /// zaFileType is never read, so this hidden overload copies every file type exactly as the
        /// two-argument form does.
        /// </summary>
        [CBLRoutine("C$COPY", Hidden=true, Returning= "STATUS-CODE",
            TypeName= "PIC S9(9) COMP-5")]
        [AcRoutine]
        [return: COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure(
            [CBLRoutineParam("SOURCE-FILE",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaSourceFile,
            [CBLRoutineParam("DEST-FILE",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaDestFile,
            [CBLRoutineParam("FILE-TYPE",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaFileType)
        {
            try
            {
                // this entry is exactly same as "Procedure(2)"
                return CommonProcedure(zaSourceFile, zaDestFile);
            }
            catch
            {
                return 1;
            }
        }

        [CBLRoutine("C$COPY", Returning= "STATUS-CODE",
            TypeName= "PIC S9(9) COMP-5")]
        [AcRoutine]
        [return: COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure(
            [CBLRoutineParam("SOURCE-FILE",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaSourceFile,
            [CBLRoutineParam("DEST-FILE",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaDestFile)
        {
            try
            {
                return CommonProcedure(zaSourceFile, zaDestFile);
            }
            catch
            {
                return 1;
            }
        }

        internal static int CommonProcedure(COBOLData zaSourceFile, COBOLData zaDestFile)
        {
            bool flag = ACCommons.SpaceAllowedInFilename();
            // The space-in-filename setting is passed inverted, as in C$CHDIR. Any nonzero status
            // from the copy collapses to 1, so the caller never sees the specific failure code.
            if (FileRoutines.CBL_RENAME_COPY((int)FILE_ROUTINES.COPY_FILE, zaSourceFile, zaDestFile, !flag) == 0)
            {
                return 0;
            }
            return 1;
        }

        public static void __Cancel()
        {
        }
        #endregion public methods
    }
}
