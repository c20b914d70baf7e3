/*
 * Exposes the COBOL-callable routine CBL_CLOSE_FILE, which forwards the caller's four-byte file
 * handle to ByteStreamFileRoutines.CBL_CLOSE_FLUSH and returns that routine's status code
 * unchanged.
 */
using System;

namespace Pelvitia.COBOL.Subroutines
{
    /// <summary>
    /// CBL_CLOSE_FILE
    /// </summary>
    public sealed class CBL_CLOSE_FILE : Program
    {
        private CBL_CLOSE_FILE()
        {
        }

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "CBL_CLOSE_FILE", Returning = "status-code", TypeName = "PIC S9(4) COMP-5" )]
        [return: COBOLData( "{;1;;2;8:4:0;15}" )]
        public static Int16 Procedure(
            [CBLRoutineParam( "file-handle",
            TypeName = "PIC X(4)" )]
            [COBOLData( "{;82;;4;;;400}" )]
            COBOLData zaFileHandle )
        {
            // Selector 3 picks this path in CBL_CLOSE_FLUSH; CBL_FLUSH_FILE calls the same routine
            // with 4.
            return ByteStreamFileRoutines.CBL_CLOSE_FLUSH( 3, zaFileHandle );
        }

        public static void __Cancel()
        {
        }
    }
}
