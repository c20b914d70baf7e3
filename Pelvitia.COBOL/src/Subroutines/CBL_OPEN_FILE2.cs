/*
 * Exposes CBL_OPEN_FILE2 with the same parameters as CBL_OPEN_FILE, forwarding them to
 * ByteStreamFileRoutines.CBL_CREATE_OPEN and returning its status code.
 */
using System;

namespace Pelvitia.COBOL.Subroutines
{
    /// <summary>
    /// CBL_OPEN_FILE2
    /// </summary>
    public sealed class CBL_OPEN_FILE2 : Program
    {
        /// <summary>
        /// Private, so the class is used only through its static Procedure.
        /// </summary>
        private CBL_OPEN_FILE2()
        {
        }

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "CBL_OPEN_FILE2", Returning = "status-code", TypeName = "PIC S9(4) COMP-5" )]
        [return: COBOLData( "{;1;;2;8:4:0;15}" )]
        public static Int16 Procedure(
            [CBLRoutineParam( "file-name",
            TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaFileName,
            [CBLRoutineParam( "access-mode",
            TypeName = "PIC 9(4) BINARY" )]
            [COBOLData( "{;2;;2;0:4:0;1}" )]
            COBOLData zaAccessMode,
            [CBLRoutineParam( "exclusion-mode",
            TypeName = "PIC 9(4) BINARY" )]
            [COBOLData( "{;2;;2;0:4:0;1}" )]
            COBOLData zaExclusiveMode,
            [CBLRoutineParam( "device",
            TypeName = "PIC 9(4) BINARY" )]
            [COBOLData( "{;2;;2;0:4:0;1}" )]
            COBOLData zaDevice,
            [CBLRoutineParam( "file-handle",
            TypeName = "PIC X(4)" )]
            [COBOLData( "{;82;;4;;;400}" )]
            COBOLData zaFileHandle )
        {
            // Same call as CBL_OPEN_FILE, selector 2 and argument order included, except that the
            // final boolean is false rather than true.
            return ByteStreamFileRoutines.CBL_CREATE_OPEN( 2, zaFileName, zaAccessMode, zaExclusiveMode, zaDevice, zaFileHandle, false );
        }

        /// <summary>
        /// Empty because the class keeps no fields of its own.
        /// </summary>
        public static void __Cancel()
        {
        }
    }
}
