/*
 * Exposes CBL_WRITE_FILE, passing the file handle, a PIC 9(18) BINARY offset, a PIC 9(9) BINARY
 * byte count, a PIC 9(4) BINARY flag and the caller's buffer to ByteStreamFileRoutines.CBL_WRITE
 * and returning its status code.
 */
using System;

namespace Pelvitia.COBOL.Subroutines
{
    /// <summary>
    /// CBL_WRITE_FILE
    /// </summary>
    public sealed class CBL_WRITE_FILE : Program
    {
        /// <summary>
        /// Private, so only the static Procedure is used.
        /// </summary>
        private CBL_WRITE_FILE()
        {
        }

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "CBL_WRITE_FILE", Returning = "status-code", TypeName = "PIC S9(4) COMP-5" )]
        [return: COBOLData( "{;1;;2;8:4:0;15}" )]
        public static Int16 Procedure(
            [CBLRoutineParam( "file-handle",
            TypeName = "PIC X(4)" )]
            [COBOLData( "{;82;;4;;;400}" )]
            COBOLData zaFileHandle,
            [CBLRoutineParam( "relative-address-in-file",
            TypeName = "PIC 9(18) BINARY" )]
            [COBOLData( "{;2;;8;0:18:0;1}" )]
            COBOLData zaRelAddrInFile,
            [CBLRoutineParam( "byte-count",
            TypeName = "PIC 9(9) BINARY" )]
            [COBOLData( "{;2;;4;0:9:0;1}" )]
            COBOLData zaByteCount,
            [CBLRoutineParam( "flag",
            TypeName = "PIC 9(4) BINARY" )]
            [COBOLData( "{;2;;2;0:4:0;1}" )]
            COBOLData zaFlag,
            [CBLRoutineParam( "buffer",
            TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaBuffer )
        {
            // Nothing is checked here; the byte count is not compared with the buffer's size
            // before CBL_WRITE receives both.
            return ByteStreamFileRoutines.CBL_WRITE( zaFileHandle, zaRelAddrInFile, zaByteCount, zaFlag, zaBuffer );
        }

        public static void __Cancel()
        {
        }
    }
}
