using Pelvitia.COBOL.Runtime.IO.FileControl;

namespace Pelvitia.COBOL.Runtime.IO.PrintFile
{
    /// <summary>
    /// Bits of fm1sttu2 as FileCommon.IOerror sets them: OpenCloseLibrary skips the remaining
    /// steps, OpenCloseError takes the error exit, RecordLockError releases the work area, and
    /// OpenCloseOtherError marks a file that was actually opened.
    /// </summary>
    internal static class FileStatus2
    {
        internal const byte NoAssociatedRetryCondition = 0x00;
        internal const byte OpenCloseLibrary = FileCommon.FC1SCND;
        internal const byte RecordLockError = 0x08;
        internal const byte OpenCloseOtherError = FileCommon.FC1STCL;
        internal const byte OpenCloseError = FileCommon.FC1STPS;
    }

    /// <summary>
    /// Bit of fm1sttu1 that JMP5IOER sets for every status that is an error.
    /// </summary>
    internal static class FileStatus1
    {
        internal const byte FileFatalError = 0x80;
    }

    /// <summary>
    /// Bits of fm1opnst: an open or close is running, the file is locked after CLOSE WITH LOCK,
    /// the file is open.
    /// </summary>
    internal static class FmOpenStatus
    {
        internal const byte OpenFileBlocked = FMB1cm.RCBBLOCK;
        internal const byte OpenLocked = FMB1cm.RCBLOCK;
        internal const byte OpenOCFWAHasBeenAssigned = FMB1cm.RCBOPND;
    }

    /// <summary>
    /// Values of fm1intfs, the FileCommon status numbers.
    /// </summary>
    internal static class FileInterrupt
    {
        internal const short NoInterrupt = 0;
        internal const short HardwareError = FileCommon.C3031001OPCLaERROR;
    }

    /// <summary>
    /// Function code of FileCommon.JMP5IOER for a fatal error.
    /// </summary>
    internal static class FileException
    {
        internal const int AddressFailure = FMB1cm.STERMIN;
    }

    /// <summary>
    /// FileCommon.IOcmfwa codes (allocate and release the work area) and its failures (lock
    /// timeout and lock error).
    /// </summary>
    internal static class PrintFileControl
    {
        internal const int ZCCLOD = FileCommon.ZCGFWA;
        internal const int ZCCFWA = FileCommon.ZCFFWA;
        internal const int ZCITERR = -1;
        internal const int ZCIWTER = -2;
    }

    /// <summary>
    /// Values of fm2fiinf, where the name of the print file comes from: the DD name, the print
    /// information file (@CBR_PrintInfoFile) with or without the printer, a file name literal or
    /// a data name.
    /// </summary>
    internal static class FiscVPrinterType
    {
        internal const byte None = 0;
        internal const byte PRTINFO_CONST = 1;
        internal const byte PRTINFOF_CONST = 2;
        internal const byte TVFS = 3;
        internal const byte UserDefined = 4;
    }

    /// <summary>
    /// Open mode of a print file: the printer takes OPEN OUTPUT only.
    /// </summary>
    internal static class OpenMode
    {
        internal const byte Lprt = 3;
    }
}
