/*
 * Exposes the COBOL-callable routine I$IO as a set of static Procedure overloads. The attributes
 * on each overload declare the COBOL name and type of every argument and of the STATUS-CODE
 * result. Each overload passes its arguments, unchanged and in the same order, to the I_IO
 * overload of the same shape on rcb.RCBWPCBA.PCBWACIOOBJ. It reaches that overload through
 * SRI_IO.Invoke, which supplies rcb to the lambda, and returns what Invoke returns. No overload
 * inspects OP-CODE or any other value, so checking and dispatch on the operation happen behind
 * PCBWACIOOBJ, and with no fields the calls share no state here.
 */
#pragma warning disable

namespace Pelvitia.COBOL.Subroutines;

/// <summary>
/// Sealed, with a private constructor and only static members. The overloads are told apart only by
/// the count, types and positions of their parameters, for example an int FILE-HANDLE against a
/// COBOLData FILE-NAME in second place.
/// </summary>
public sealed class I_IO : Program
{
    /// <summary>
    /// Private so that no instance can be made; every entry point is static.
    /// </summary>
    private I_IO() { }

    /// <summary>
    /// Shortest form: an op code and a file handle, with no name or record data.
    /// </summary>
    [CBLRoutine("I$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle)
    {
        // Argument order here matches the declared order; swapping two arguments of the same type
        // would still compile but would bind values to the wrong I_IO parameters.
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.I_IO(zaOpCode, zaFileHandle));
    }

    /// <summary>
    /// Same arity as the form above, but the second argument is a COBOLData FILE-NAME rather than
    /// an int handle, so a call naming a file lands here instead.
    /// </summary>
    [CBLRoutine("I$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaName)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.I_IO(zaOpCode, zaName));
    }

    /// <summary>
    /// Handle plus a RECORD-AREA data item; unlike the other text parameters, the record area
    /// declares no TypeName.
    /// </summary>
    [CBLRoutine("I$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle,
        [CBLRoutineParam("RECORD-AREA"), COBOLData("{;82;;1;;;400}")] COBOLData zaRecord)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.I_IO(zaOpCode, zaFileHandle, zaRecord));
    }

    /// <summary>
    /// Three arguments led by a FILE-NAME plus a short OPEN-MODE. It differs from the
    /// handle-plus-record form in both its second and third parameter types.
    /// </summary>
    [CBLRoutine("I$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaName,
        [CBLRoutineParam("OPEN-MODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaMode)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.I_IO(zaOpCode, zaName, zaMode));
    }

    /// <summary>
    /// Extends the FILE-NAME and OPEN-MODE form with an OPEN-PARAMS text area as a fourth argument.
    /// </summary>
    [CBLRoutine("I$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaName,
        [CBLRoutineParam("OPEN-MODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaMode,
        [CBLRoutineParam("OPEN-PARAMS", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaLParms)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.I_IO(zaOpCode, zaName, zaMode, zaLParms));
    }

    /// <summary>
    /// Four arguments: a handle, a short INFO-MODE and a RESULT area. The short comes third here,
    /// while in the next overload the record area comes third, so the position of the short is what
    /// separates them.
    /// </summary>
    [CBLRoutine("I$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle,
        [CBLRoutineParam("INFO-MODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaMode,
        [CBLRoutineParam("RESULT", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaResult)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.I_IO(zaOpCode, zaFileHandle, zaMode, zaResult));
    }

    /// <summary>
    /// Per its parameter name, the last short serves as a key number, a record size or a lock flag.
    /// The wrapper passes it through as one value and leaves deciding which meaning applies to the
    /// I_IO overload it calls.
    /// </summary>
    [CBLRoutine("I$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle,
        [CBLRoutineParam("RECORD-AREA"), COBOLData("{;82;;1;;;400}")] COBOLData zaRecord,
        [CBLRoutineParam("RECORD-KEYNUM-or-RECORD-SIZE-or-LOCKFLAG", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaKeyNumOrSizeOrLockFlag)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.I_IO(zaOpCode, zaFileHandle, zaRecord, zaKeyNumOrSizeOrLockFlag));
    }

    /// <summary>
    /// Splits the combined value of the previous form: RECORD-KEYNUM gets its own argument, and the
    /// fifth argument is a size or lock flag.
    /// </summary>
    [CBLRoutine("I$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle,
        [CBLRoutineParam("RECORD-AREA"), COBOLData("{;82;;1;;;400}")] COBOLData zaRecord,
        [CBLRoutineParam("RECORD-KEYNUM", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaKeyNum,
        [CBLRoutineParam("SIZE-or-LOCKFLAG", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaSizeOrLockMode)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.I_IO(zaOpCode, zaFileHandle, zaRecord, zaKeyNum, zaSizeOrLockMode));
    }

    /// <summary>
    /// Six arguments: a key number, a KEY-SIZE and a START-MODE after the record area, all three
    /// passed by value as shorts.
    /// </summary>
    [CBLRoutine("I$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-HANDLE", TypeName="BINARY-LONG SIGNED"), ByValue] [COBOLData("{;3;;4;8:10:0;21}")] int zaFileHandle,
        [CBLRoutineParam("RECORD-AREA"), COBOLData("{;82;;1;;;400}")] COBOLData zaRecord,
        [CBLRoutineParam("RECORD-KEYNUM", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaKeyNum,
        [CBLRoutineParam("KEY-SIZE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaSize,
        [CBLRoutineParam("START-MODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaMode)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.I_IO(zaOpCode, zaFileHandle, zaRecord, zaKeyNum, zaSize, zaMode));
    }

    /// <summary>
    /// A FILE-NAME followed by four text areas (P-PARAM1, P-PARAM2, MAKE-PARAMS, RECORD-KEYS).
    /// P-PARAM1 is bound to the parameter zaComment, and the forwarded call keeps this order
    /// exactly.
    /// </summary>
    [CBLRoutine("I$IO", Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaName,
        [CBLRoutineParam("P-PARAM1", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaComment,
        [CBLRoutineParam("P-PARAM2", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaPParms,
        [CBLRoutineParam("MAKE-PARAMS", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaLParms,
        [CBLRoutineParam("RECORD-KEYS", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaKeys)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.I_IO(zaOpCode, zaName, zaComment, zaPParms, zaLParms, zaKeys));
    }

    /// <summary>
    /// Same as the six-argument FILE-NAME form plus a trailing Trans area; it is the only I$IO
    /// overload whose CBLRoutine attribute sets Hidden.
    /// </summary>
    [CBLRoutine("I$IO", Hidden=true, Returning="STATUS-CODE", TypeName="BINARY-LONG SIGNED"), AcRoutine()]
    [return: COBOLData("{;3;;4;8:10:0;21}")]
    public static int Procedure (
        [CBLRoutineParam("OP-CODE", TypeName="BINARY-SHORT SIGNED"), ByValue] [COBOLData("{;3;;2;8:5:0;20}")] short zaOpCode,
        [CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaName,
        [CBLRoutineParam("P-PARAM1", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaComment,
        [CBLRoutineParam("P-PARAM2", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaPParms,
        [CBLRoutineParam("MAKE-PARAMS", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaLParms,
        [CBLRoutineParam("RECORD-KEYS", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaKeys,
        [CBLRoutineParam("Trans", TypeName="PIC X(n)"), COBOLData("{;82;;1;;;400}")] COBOLData zaTrans)
    {
        return SRI_IO.Invoke(rcb => rcb.RCBWPCBA.PCBWACIOOBJ.I_IO(zaOpCode, zaName, zaComment, zaPParms, zaLParms, zaKeys, zaTrans));
    }

    /// <summary>
    /// Empty; the class declares no fields that it could reset.
    /// </summary>
    public static void __Cancel() {}

}
