using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;
using System;
using System.Diagnostics;
using System.Reflection;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_CALLEDBY : Program
    {
        #region private constants used by this subprogram
        private const int CALL_STATUS_CALLEDBY_COBOL = 1;
        private const int CALL_STATUS_MAIN_PROGRAM = 0;
        private const int CALL_STATUS_CALLEDBY_NON_COBOL = -1;
        #endregion private constants used by this subprogram

        #region lifecycle methods
        private C_CALLEDBY() { }
        #endregion lifecycle methods

        #region public methods
        [CBLRoutine("C$CALLEDBY", Returning= "CALL-STATUS",
            TypeName= "BINARY-LONG SIGNED")]
        [AcRoutine]
        [return: COBOLData("{;3;;4;8:10:0;21}")]
        public static int Procedure(
            [CBLRoutineParam("CALLING-PROGRAM",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaPrgName)
        {
            try
            {
                // Frame 2 skips this method and the one frame between it and the caller; adding or
                // removing a wrapper would change which method is reported.
                StackFrame stackFrame = new StackFrame(2);
                if ((stackFrame == null) || (stackFrame.GetMethod() == null))
                {
                    // With no caller found, the name field is blanked and main-program status 0 is
                    // returned.
                    Commons.FillCharToCbl(zaPrgName, 0, ' ');
                    return CALL_STATUS_MAIN_PROGRAM;
                }

                MethodBase callingProgram = stackFrame.GetMethod();

                // The caller's name is the program name its compiler gave it (its LIA), taken from
                // the program that was current when this one was entered; blank if none was.
                ILI callingIli = (ILI)Management.JMP1GRCB(1).RCBWSILI.Peek();
                Commons.CopyStrToCbl(callingIli == null ? "" : callingIli.ILILIAA.LIAPGMA[callingIli.ILIPNMN], zaPrgName);
                // A calling program on the run unit's stack is COBOL too when a CALL by name puts
                // the reflection invoke in frame 2.
                if (callingIli != null || callingProgram.DeclaringType.Module.IsDefined(typeof(COBOLModuleAttribute), true))
                // Check if target is COBOL Type
                {
                    return CALL_STATUS_CALLEDBY_COBOL;
                }

                return CALL_STATUS_CALLEDBY_NON_COBOL;
            }
            catch
            {
                // -1 on error matches the non-COBOL caller status.
                return -1;
            }
        }

        public static void __Cancel()
        {
        }
        #endregion public methods
    }
}
