/*
 * Implements the C$CHDIR routine. Both overloads pass the directory name to CommonProcedure and
 * map its result to 0 for success or -1 for failure or any exception. A blank name changes
 * nothing; instead the current working directory is written back into the argument. A non-blank
 * name goes to FileRoutines.CBL_CREATE_DELETE_CHANGE with the change-directory code. The
 * two-argument form also reports an error number through its ref parameter.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Pelvitia.COBOL.Runtime;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_CHDIR: Program
    {
        #region lifecycle methods
        private C_CHDIR() { }
        #endregion lifecycle methods

        #region public methods
        [CBLRoutine("C$CHDIR", Returning= "STATUS-CODE",
            TypeName= "PIC S9(9) COMP-5")]
        [AcRoutine]
        [return: COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure(
            [CBLRoutineParam("DIR-NAME",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaDirName)
        {
           try
            {
                if((int)CommonProcedure(zaDirName) == 0)
                {
                    return 0;
                }
                return -1;
            }
            catch
            {
                return -1;
            }
        }

        [CBLRoutine("C$CHDIR", Returning= "STATUS-CODE",
            TypeName= "PIC S9(9) COMP-5")]
        [AcRoutine]
        [return: COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure(
            [CBLRoutineParam("DIR-NAME",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaDirName,
            [CBLRoutineParam("ERR-NUM",
            TypeName= "PIC S9(9) COMP-5")] [COBOLData("{;1;;4;8:9:0;15}")]  ref int zaErrno)
        {
          try
           {
                if ((int)CommonProcedure(zaDirName) != 0)
                {
                    // Marshal.GetLastWin32Error returns the error left by the most recent platform
                    // call on this thread that was made with SetLastError, so the number reflects
                    // whatever the change-directory path recorded.
                    zaErrno = Marshal.GetLastWin32Error();
                    return -1;
                }

                zaErrno = 0;
                return 0;
           }
           catch
           {
                // An exception returns before zaErrno is assigned, so the caller's error field
                // keeps its previous value.
                return -1;
           }
        }

        public static int CommonProcedure(COBOLData zaDirName)
        {
            bool flag = ACCommons.SpaceAllowedInFilename();

            String szDirName = Commons.CblToStr(zaDirName);

            // Whitespace-only input counts as blank, so a field of all spaces reads the current
            // directory rather than changing it.
            if (string.IsNullOrWhiteSpace(szDirName))
            {
                szDirName = Directory.GetCurrentDirectory();
                if (string.IsNullOrEmpty(szDirName))
                {
                    return -1;
                }
                // The current path is copied into the caller's own field, so this form of the call
                // works as a query.
                Commons.CopyStrToCbl(szDirName, zaDirName);
            }
            else
            {
                // The space-in-filename setting is passed inverted, and the file routine's result
                // is returned unchanged; both public overloads treat only 0 as success.
                return FileRoutines.CBL_CREATE_DELETE_CHANGE((int)FILE_ROUTINES.CHANGE_DIR, zaDirName, !flag);
            }

            return 0;
        }

        public static void __Cancel()
        {
        }
        #endregion public methods
    }
}
