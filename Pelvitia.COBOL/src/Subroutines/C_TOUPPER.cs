/*
 * Provides the C$TOUPPER and C$TOLOWER routines, which both call TextRoutines.CBR_UPPER_LOWER on
 * the caller's text with a length passed by value, differing only in the selector, 1 and 2. Any
 * exception from that call is caught and turned into status 1, so the COBOL caller sees a status
 * code rather than an exception.
 */
using Pelvitia.COBOL.Runtime;


namespace Pelvitia.COBOL.Subroutines
{
    /// <summary>
    /// C$TOUPPER
    /// </summary>
    public sealed class C_TOUPPER : Program
    {
        private C_TOUPPER()
        {
        }

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "C$TOUPPER", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED" )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "TEXT-DATA",
                TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaString,
            [CBLRoutineParam( "TEXT-LEN",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaStringLength )
        {
            try
            {
                // Selector 1 here and 2 in C$TOLOWER; zaStringLength is whatever the caller passed
                // by value and is not checked against the size of zaString before the call.
                return TextRoutines.CBR_UPPER_LOWER( 1, zaString, zaStringLength );
            }
            catch
            {
                // The bare catch takes every exception type, so the caller cannot tell one failure
                // from another.
                return 1; // generic error
            }
        }

        public static void __Cancel()
        {
        }
    }

    /// <summary>
    /// C$TOLOWER
    /// </summary>
    public sealed class C_TOLOWER : Program
    {
        private C_TOLOWER()
        {
        }

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "C$TOLOWER", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED" )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "TEXT-DATA",
                TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaString,
            [CBLRoutineParam( "TEXT-LEN",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaStringLength )
        {
            try
            {
                // Same call as C$TOUPPER except for selector 2.
                return TextRoutines.CBR_UPPER_LOWER( 2, zaString, zaStringLength );
            }
            catch
            {
                // Any exception, whatever its cause, becomes status 1, as in C$TOUPPER.
                return 1; // generic error
            }
        }

        public static void __Cancel()
        {
        }
    }
}
