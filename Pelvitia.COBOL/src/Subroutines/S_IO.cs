/*
 * Exposes the S$IO routine to COBOL callers as ten Procedure overloads told apart by their
 * parameter lists, each handing its arguments unchanged to the matching S_IO overload of the
 * driver object kept in the PCB's PCBWACIOOBJ field. SRI_IO.Invoke supplies the RCB taken from
 * ObjectManagement.Instance and returns -1 when there is none. AsmLoad fills PCBWACIOOBJ by
 * loading an assembly and creating the driver, only while that field is still null, between two
 * StaticLock.JMP1SSYC calls. GetRCBwithAsm fetches an RCB through Management.JMP1GRCB and runs
 * AsmLoad on it.
 */
using System;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines
{
    /// <summary>
    /// Holds the driver-loading steps and the Invoke wrapper that every S$IO overload goes through.
    /// </summary>
    internal static class SRI_IO
    {
        /// <summary>
        /// Loads the assembly and creates the driver for the RCB's PCB, storing both on that PCB.
        /// </summary>
        internal static void AsmLoad( RCB zarcba )
        {
            // The driver and its assembly are stored on this PCB object, so each PCB gets its own
            // load.
            PCB zapcba = zarcba.RCBWPCBA;
            // Once PCBWACIOOBJ is set, later calls return here and skip the JMP1SSYC pair
            // entirely.
            if( zapcba.PCBWACIOOBJ != null )
                return;

            // Because the call with 1 sits inside the try, the call with 3 in finally runs whether
            // loading succeeds, throws, returns early at the recheck, or that first call itself
            // throws.
            try
            {
                // Called with 1 before the field is read again and with 3 in the finally block;
                // both calls pass the same PCB and 64.
                StaticLock.JMP1SSYC( zapcba, 1, 64 );
                // Rechecked after JMP1SSYC, so if the field was set between the first check and
                // this point, no second assembly is loaded; the return still passes through
                // finally.
                if( zapcba.PCBWACIOOBJ != null )
                    return;

                System.Reflection.Assembly zctrexx;
                // Loads the assembly named Subroutines.CompatibleA through
                // GetAssembly.JMP1ASMLOAD, which receives the RCB and returns the Assembly in an
                // out argument.
                GetAssembly.JMP1ASMLOAD( zarcba, "Subroutines.CompatibleA", out zctrexx );
                // The assembly is stored before the object is created, so if creation or the cast
                // below throws, PCBWACIOAHD is set while PCBWACIOOBJ stays null and the next call
                // loads again.
                zapcba.PCBWACIOAHD = zctrexx;

                // Creates an instance of the named type from that assembly; the result comes back
                // in zawcrux.
                GetAssembly.JMP1CREATEOBJ( zarcba, zctrexx, "Pelvitia.COBOL.Runtime.Subroutines.CompatibleA", out var zawcrux );

                // Explicit cast: an object that does not implement IComCompatibleADriver throws
                // InvalidCastException here and leaves PCBWACIOOBJ null; a null result is stored
                // as null, so the next call tries again.
                zapcba.PCBWACIOOBJ = (IComCompatibleADriver)zawcrux;
            }
            finally
            {
                StaticLock.JMP1SSYC( zapcba, 3, 64 );
            }
        }

        /// <summary>
        /// Returns the RCB from Management.JMP1GRCB(1) with the driver loaded on its PCB, or null
        /// when there is no RCB or its RCBWCILI field is null; in those null cases AsmLoad is not
        /// called.
        /// </summary>
        internal static RCB GetRCBwithAsm()
        {
            var zarcba = Management.JMP1GRCB( 1 );
            if( zarcba == null || zarcba.RCBWCILI == null )
                return null;
            // AsmLoad dereferences RCBWPCBA, so the RCB passed in is expected to have its PCB set.
            SRI_IO.AsmLoad( zarcba );
            return zarcba;
        }

        /// <summary>
        /// Runs task against the current RCB and returns its result unchanged; Invoke itself
        /// produces -1 only when ObjectManagement.Instance.RCB is null, and then task is not run.
        /// Exceptions thrown by task are not caught here, unlike in C$TOUPPER, so they reach the
        /// caller.
        /// </summary>
        internal static int Invoke( Func<RCB, int> task )
        {
            // This RCB comes from ObjectManagement.Instance, not from Management.JMP1GRCB as in
            // GetRCBwithAsm, and AsmLoad is not called on it.
            var rcb = ObjectManagement.Instance.RCB;
            if( rcb == null )
                return -1;
            // Every S$IO lambda reads rcb.RCBWPCBA.PCBWACIOOBJ and calls it directly, so the
            // driver has to be loaded on this RCB's PCB before S$IO is called; the overload picked
            // by the COBOL call's arguments fixes which driver S_IO overload runs.
            return task( rcb );
        }
    }

    /// <summary>
    /// S$IO
    /// </summary>
    public sealed class S_IO : Program
    {
        /// <summary>
        /// Private, so S$IO is reached only through its static Procedure overloads; file names,
        /// parameter strings and record areas arrive as COBOLData, while op code, handle, sizes,
        /// modes and flags are passed by value, and four overloads carry Hidden = true.
        /// </summary>
        private S_IO()
        {
        }

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "S$IO", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED" )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "OP-CODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaOpCode,
            [CBLRoutineParam( "FILE-HANDLE",
                TypeName = "BINARY-LONG SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;4;8:10:0;21}" )]
            int zaFileHandle
        ) =>  SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.S_IO( zaOpCode, zaFileHandle ));


        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "S$IO", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED" )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "OP-CODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaOpCode,
            [CBLRoutineParam( "FILE-NAME",
                TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaName
        ) => SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.S_IO( zaOpCode, zaName ));

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "S$IO", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED" )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "OP-CODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaOpCode,
            [CBLRoutineParam( "FILE-NAME",
                TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaName,
            [CBLRoutineParam( "MAKE-PARAMS",
                TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaLParms
        ) => SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.S_IO( zaOpCode, zaName, zaLParms ));

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "S$IO", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED" )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "OP-CODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaOpCode,
            [CBLRoutineParam( "FILE-HANDLE",
                TypeName = "BINARY-LONG SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;4;8:10:0;21}" )]
            int zaFileHandle,
            [CBLRoutineParam( "RECORD-AREA" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaRecord
        ) => SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.S_IO( zaOpCode, zaFileHandle, zaRecord ));

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "S$IO", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED" )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "OP-CODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaOpCode,
            [CBLRoutineParam( "FILE-HANDLE",
                TypeName = "BINARY-LONG SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;4;8:10:0;21}" )]
            int zaFileHandle,
            [CBLRoutineParam( "RECORD-AREA" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaRecord,
            [CBLRoutineParam( "RECORDSIZE-or-LOCKFLAG",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaSizeOrLockFlag
        ) => SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.S_IO( zaOpCode, zaFileHandle, zaRecord, zaSizeOrLockFlag ));

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "S$IO", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED" )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "OP-CODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaOpCode,
            [CBLRoutineParam( "FILE-NAME",
                TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaName,
            [CBLRoutineParam( "OPEN-MODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaMode,
            [CBLRoutineParam( "RECORD-SIZE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaRecSize,
            [CBLRoutineParam( "FILE-TYPE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaType
        ) => SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.S_IO( zaOpCode, zaName, zaMode, zaRecSize, zaType ));

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "S$IO", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED", Hidden = true )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "OP-CODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaOpCode,
            [CBLRoutineParam( "FILE-HANDLE",
                TypeName = "BINARY-LONG SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;4;8:10:0;21}" )]
            int zaFileHandle,
            [CBLRoutineParam( "RECORD-AREA" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaRecord,
            [CBLRoutineParam( "RECORD-SIZE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaRecSize,
            [CBLRoutineParam( "CrCntrl",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaCrcntrl
        ) => SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.S_IO( zaOpCode, zaFileHandle, zaRecord, zaRecSize, zaCrcntrl ));

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "S$IO", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED", Hidden = true )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "OP-CODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaOpCode,
            [CBLRoutineParam( "FILE-NAME",
                TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaName,
            [CBLRoutineParam( "OPEN-MODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaMode,
            [CBLRoutineParam( "RECORD-SIZE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaRecSize,
            [CBLRoutineParam( "FILE-TYPE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaType,
            [CBLRoutineParam( "Blocking",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaBlocking
        ) => SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.S_IO( zaOpCode, zaName, zaMode, zaRecSize, zaType, zaBlocking ));

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "S$IO", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED", Hidden = true )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "OP-CODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaOpCode,
            [CBLRoutineParam( "FILE-NAME",
                TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaName,
            [CBLRoutineParam( "OPEN-MODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaMode,
            [CBLRoutineParam( "RECORD-SIZE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaRecSize,
            [CBLRoutineParam( "FILE-TYPE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaType,
            [CBLRoutineParam( "Blocking",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaBlocking,
            [CBLRoutineParam( "Padding",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaPadding
        ) => SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.S_IO( zaOpCode, zaName, zaMode, zaRecSize, zaType, zaBlocking, zaPadding ));

        /// <summary>
        /// COBOL calling interface
        /// </summary>
        [CBLRoutine( "S$IO", Returning = "STATUS-CODE",
            TypeName = "BINARY-LONG SIGNED", Hidden = true )]
        [AcRoutine]
        [return: COBOLData( "{;3;;4;8:10:0;21}" )]
        public static int Procedure(
            [CBLRoutineParam( "OP-CODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaOpCode,
            [CBLRoutineParam( "FILE-NAME",
                TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaName,
            [CBLRoutineParam( "OPEN-MODE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaMode,
            [CBLRoutineParam( "RECORD-SIZE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaRecSize,
            [CBLRoutineParam( "FILE-TYPE",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaType,
            [CBLRoutineParam( "Blocking",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaBlocking,
            [CBLRoutineParam( "Padding",
                TypeName = "BINARY-SHORT SIGNED" )]
            [ByValue]
            [COBOLData( "{;3;;2;8:5:0;20}" )]
            short zaPadding,
            [CBLRoutineParam( "Pipe-name",
                TypeName = "PIC X(n)" )]
            [COBOLData( "{;82;;1;;;400}" )]
            COBOLData zaPipeName
        ) => SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.S_IO( zaOpCode, zaName, zaMode, zaRecSize, zaType, zaBlocking, zaPadding, zaPipeName ));

        /// <summary>
        /// Empty, and it does not clear PCBWACIOOBJ or PCBWACIOAHD, so a loaded driver stays on the
        /// PCB.
        /// </summary>
        public static void __Cancel()
        {
        }
    }
}
