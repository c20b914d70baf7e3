/*
 * Operation codes name each file request a handler receives, and every value fits in the low byte
 * of the 16-bit enum.
 */
namespace Pelvitia.COBOL.Runtime.IO.ExternalFileHandler
{
    #region OpCode
    /// <summary>
    /// Input/Output operation codes
    /// </summary>
    public enum OpCode : short
    {
        /// <summary>
        /// Open codes 0 to 3 equal the OpenModes values Input, Output, InputOutput and Extend.
        /// </summary>
        OpenInput = 0x0000,
        OpenOutput = 0x0001,
        OpenIO = 0x0002,
        OpenExtend = 0x0003,
        /// <summary>
        /// Close is 0x80, the same value as OpenModes.Closed.
        /// </summary>
        Close = unchecked((short)0x80),
        CloseWithLock = 0x81,
        /// <summary>
        /// Sequential, previous and random reads each have no-lock, lock, keep-lock and plain
        /// codes.
        /// </summary>
        ReadNoLock = 0x8D,
        ReadSeqLock = 0xD8,
        ReadSeqKeepLock = 0xD9,
        Read = unchecked((short)0xF5),
        ReadPrevNoLock = 0x8C,
        ReadPrevLock = 0xDE,
        ReadPrevKeepLock = 0xDF,
        ReadPrev = unchecked((short)0xF9),
        ReadRndNoLock = 0x8E,
        ReadRndLock = 0xDA,
        ReadRndKeepLock = 0xDB,
        ReadRnd = unchecked((short)0xF6),
        WriteBefore = unchecked((short)0xE1),    /* 225 */
        WriteAfter = unchecked((short)0xE2),     /* 226 */
        WriteBeforePage = unchecked((short)0xE5),    /* 229 */
        WriteAfterPage = unchecked((short)0xE6),     /* 230 */
        Write = unchecked((short)0xF3),
        ReWrite = unchecked((short)0xF4),
        /// <summary>
        /// Start codes by condition: 0xE9 equal, 0xEA greater, 0xEB greater-or-equal, 0xFE less,
        /// 0xFF less-or-equal.
        /// </summary>
        StartEqualAnyKeyOrRecNum = unchecked((short)0xE9),   /* 233 */
        StartGreaterThan = unchecked((short)0xEA),   /* 234 */
        StartGreaterThanEqualTo = unchecked((short)0xEB),    /* 235 */
        StartLessThan = unchecked((short)0xFE),  /* 254 */
        StartLessThanEqualTo = unchecked((short)0xFF),   /* 255 */
        Delete = unchecked((short)0xF7),
        Unlock = 0x0E
    }
    #endregion //OpCode
}
