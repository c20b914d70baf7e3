/*
 * Registers CBL_DELETE_DIR and CBL_DELETE_DIR2 as COBOL-callable routines. Each takes one
 * path-name field, calls FileRoutines.CBL_CREATE_DELETE_CHANGE with operation code 2 and returns
 * its 16-bit status unchanged. The two differ only in the boolean third argument, which is true
 * for CBL_DELETE_DIR and false for CBL_DELETE_DIR2.
 */
using System;

using Pelvitia.COBOL.Runtime;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class CBL_DELETE_DIR : Program
    {
        /// <summary>
        /// The private constructor keeps callers on the static entry points.
        /// </summary>
        private CBL_DELETE_DIR() { }

        [CBLRoutineAttribute("CBL_DELETE_DIR",Returning="status-code",TypeName="PIC S9(4) COMP-5")]
        [return:COBOLData("{;1;;2;8:4:0;15}")]
        public static System.Int16 Procedure([CBLRoutineParam("path-name",TypeName="PIC X(n)")][COBOLData("{;82;;1;;;400}")]COBOLData zaDirPath) {
            // 2: delete
            return FileRoutines.CBL_CREATE_DELETE_CHANGE(2, zaDirPath, true);
        }

        public static void __Cancel()
        {
        }
    }

    public sealed class CBL_DELETE_DIR2 : Program
    {
        private CBL_DELETE_DIR2() { }

        [CBLRoutineAttribute("CBL_DELETE_DIR2",Returning="status-code",TypeName="PIC S9(4) COMP-5")]
        [return:COBOLData("{;1;;2;8:4:0;15}")]
        public static System.Int16 Procedure([CBLRoutineParam("path-name",TypeName="PIC X(n)")][COBOLData("{;82;;1;;;400}")]COBOLData zaDirPath) {
            // 2: delete
            return FileRoutines.CBL_CREATE_DELETE_CHANGE(2, zaDirPath, false);
        }

        public static void __Cancel()
        {
        }
    }
}
