/*
 * Implements C$MYFILE, which writes the name of the first module of the calling assembly into the
 * argument. It returns 1 on success and -1 when the name is empty or an exception occurs.
 */
using Pelvitia.COBOL.Runtime;
using System.Reflection;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_MYFILE : Program
    {
        /// <summary>
        /// Success is 1 here, unlike the status-code routines, where success is 0.
        /// </summary>
        private const int CALL_STATUS_SUCCESS = 1;
        private const int CALL_STATUS_FAIL = -1;
        #region lifecycle methods
        private C_MYFILE() { }
        #endregion lifecycle methods

        #region public methods
        [CBLRoutine("C$MYFILE", Returning= "CALL-STATUS",
            TypeName= "BINARY-LONG SIGNED")]
        [AcRoutine]
        [return: COBOLData("{;3;;4;8:10:0;21}")]
        public static int Procedure(
            [CBLRoutineParam("PROGRAM-NAME",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaFileName)
        {
            try
            {
                // GetCallingAssembly names the assembly of the method that directly invoked
                // Procedure, so a call made through runtime dispatch code reports that code's
                // assembly. Module.Name is a file name without a path.
                string filename = Assembly.GetCallingAssembly().GetModules(false)[0].Name;
                if (string.IsNullOrEmpty(filename))
                {
                    return CALL_STATUS_FAIL;
                }
                Commons.CopyStrToCbl(filename, zaFileName);
                return CALL_STATUS_SUCCESS;
            }
            catch
            {
                return CALL_STATUS_FAIL;
            }
        }

        public static void __Cancel()
        {
        }
        #endregion public methods
    }
}
