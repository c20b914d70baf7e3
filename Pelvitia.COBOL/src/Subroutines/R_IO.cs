/*
 * Exposes the COBOL-callable routine R$IO as static Procedure overloads, each forwarding its
 * arguments in order to the R_IO overload of matching shape on rcb.RCBWPCBA.PCBWACIOOBJ via
 * SRI_IO.Invoke. Each returns what Invoke returns, and the attributes declare every argument's
 * COBOL name and type. Besides handles, names and record areas, several overloads take a 32-bit
 * RECORD-KEY, and one takes it by reference so the callee can hand a new key value back. That
 * overload alone does work of its own, carrying the key through a local variable around the call.
 */
#pragma warning disable

namespace Pelvitia.COBOL.Subroutines;

/// <summary>
/// Holds only static entry points; with a private constructor and no fields, calls share nothing
/// and need no particular order.
/// </summary>
public sealed class R_IO : Program
{
    /// <summary>
    /// Private so that no instance can be made; every entry point is static.
    /// </summary>
    private R_IO() { }

    /// <summary>
    /// Shortest form: an op code and a file handle only.
    /// </summary>
    [CBLRoutine("R$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaFileHandle));
    }

    /// <summary>
    /// Op code and FILE-NAME; same arity as the handle form, separated only by the type of the
    /// second argument.
    /// </summary>
    [CBLRoutine("R$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaName)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaName));
    }

    /// <summary>
    /// Adds MAKE-PARAMS after the FILE-NAME; a Hidden overload further down takes the same three
    /// plus a Blocks count.
    /// </summary>
    [CBLRoutine("R$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaName,
        [CBLRoutineParam("MAKE-PARAMS", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaLParms)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaName, zaLParms));
    }

    /// <summary>
    /// Handle plus RECORD-AREA; the area declares no TypeName.
    /// </summary>
    [CBLRoutine("R$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle,
        [CBLRoutineParam("RECORD-AREA"), COBOLData("{;82;;1;;;400}")] COBOLData zaRecord)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaFileHandle, zaRecord));
    }

    /// <summary>
    /// Adds a short LOCKFLAG after the record area.
    /// </summary>
    [CBLRoutine("R$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle,
        [CBLRoutineParam("RECORD-AREA"), COBOLData("{;82;;1;;;400}")] COBOLData zaRecord,
        [CBLRoutineParam("LOCKFLAG", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaLockMode)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaFileHandle, zaRecord, zaLockMode));
    }

    /// <summary>
    /// Three arguments where the third is an int RECORD-KEY passed by value rather than a record
    /// area, so an int third argument selects this overload over the record-area form.
    /// </summary>
    [CBLRoutine("R$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle,
        [CBLRoutineParam("RECORD-KEY", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaKeyVal)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaFileHandle, zaKeyVal));
    }

    /// <summary>
    /// Record area and int key, both passed in. Unlike the START-MODE form below, the key is by
    /// value, so any change the callee makes to it does not reach the caller.
    /// </summary>
    [CBLRoutine("R$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle,
        [CBLRoutineParam("RECORD-AREA"), COBOLData("{;82;;1;;;400}")] COBOLData zaRecord,
        [CBLRoutineParam("RECORD-KEY", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaKeyVal)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaFileHandle, zaRecord, zaKeyVal));
    }

    /// <summary>
    /// The only overload with a ref parameter: RECORD-KEY is both an input and an output.
    /// </summary>
    [CBLRoutine("R$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle,
        [CBLRoutineParam("RECORD-KEY", TypeName="BINARY-LONG SIGNED")] [COBOLData("{;3;;4;8:10:0;21}")] ref int zaKeyVal,
        [CBLRoutineParam("START-MODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaMode)
    {
        // C# does not allow a lambda to capture a ref parameter, so the key is copied into a local
        // that the lambda can capture and pass on by ref.
        var tmpKeyVal = zaKeyVal;
        // The callee writes through tmpKeyVal, so its update lands in the local, not yet in the
        // caller's variable.
        var result = SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaFileHandle, ref tmpKeyVal, zaMode));
        // Copies the key back. For example, if a caller passes 5 and the call sets the key to 9,
        // the caller sees 9 afterwards. If Invoke throws, this line is skipped and the caller
        // keeps 5; if Invoke never runs the lambda, 5 is written back unchanged.
        zaKeyVal = tmpKeyVal;
        return result;
    }

    [CBLRoutine("R$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaName,
        [CBLRoutineParam("OPEN-MODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaMode,
        [CBLRoutineParam("MAX-SIZE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaMaxRecSize,
        [CBLRoutineParam("MIN-SIZE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaMinRecSize)
    {
        // FILE-NAME and OPEN-MODE plus short MAX-SIZE and MIN-SIZE. These are passed unchecked, so
        // a MIN-SIZE above MAX-SIZE reaches the callee as is.
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaName, zaMode, zaMaxRecSize, zaMinRecSize));
    }

    [CBLRoutine("R$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle,
        [CBLRoutineParam("RECORD-AREA"), COBOLData("{;82;;1;;;400}")] COBOLData zaRecord,
        [CBLRoutineParam("RECORD-SIZE-or-RECORD-KEY", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaLengthOrKeyVal,
        [CBLRoutineParam("RECORD-KEY-or-LOCKFLAG", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaKeyValOrLockMode)
    {
        // Two ints whose meaning, per their names, shifts with the operation: the fourth is a
        // record size or key, and the fifth a key or lock flag. The wrapper passes both through
        // untouched.
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaFileHandle, zaRecord, zaLengthOrKeyVal, zaKeyValOrLockMode));
    }

    [CBLRoutine("R$IO", Hidden=true, Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaName,
        [CBLRoutineParam("MAKE-PARAMS", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaLParms,
        [CBLRoutineParam("Blocks", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaBlocks)
    {
        // Hidden variant of the MAKE-PARAMS form with an extra short Blocks count.
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaName, zaLParms, zaBlocks));
    }

    [CBLRoutine("R$IO", Hidden=true, Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaName,
        [CBLRoutineParam("OPEN-MODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaMode,
        [CBLRoutineParam("MAX-SIZE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaMaxRecSize,
        [CBLRoutineParam("MIN-SIZE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaMinRecSize,
        [CBLRoutineParam("Blocks", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaBlocks)
    {
        // Hidden variant of the MAX-SIZE/MIN-SIZE form with an extra Blocks count; at six
        // arguments it is the widest R$IO overload.
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.R_IO(zaOpCode, zaName, zaMode, zaMaxRecSize, zaMinRecSize, zaBlocks));
    }

    /// <summary>
    /// Empty; the class declares no fields that it could reset.
    /// </summary>
    public static void __Cancel() {}

}
