/*
 * Exposes CBL_FLUSH_FILE, passing the caller's four-byte file handle to
 * ByteStreamFileRoutines.CBL_CLOSE_FLUSH and returning its status code.
 */
using System;

namespace Pelvitia.COBOL.Subroutines
{
    /// <summary>
    /// CBL_FLUSH_FILE
    /// </summary>
    public sealed class CBL_FLUSH_FILE : Program
    {
        private CBL_FLUSH_FILE()
        {
        }

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "CBL_FLUSH_FILE", Returning = "status-code", TypeName = "PIC S9(4) COMP-5" )]
        [return: COBOLData( "{;1;;2;8:4:0;15}" )]
        public static Int16 Procedure(
            [CBLRoutineParam( "file-handle",
            TypeName = "PIC X(4)" )]
            [COBOLData( "{;82;;4;;;400}" )]
            COBOLData zaFileHandle )
        {
            // Selector 4 distinguishes this from CBL_CLOSE_FILE, which calls the same routine with
            // 3.
            return ByteStreamFileRoutines.CBL_CLOSE_FLUSH( 4, zaFileHandle );
        }

        public static void __Cancel()
        {
        }
    }
}
