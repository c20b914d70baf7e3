namespace Pelvitia.COBOL.Runtime.IO.ExternalFileHandler
{
    #region FileStatus
    /// <summary>
    /// Status values defined in the COBOL-2002 standard.
    /// </summary>
    public enum FileStatusCodes : short
    {
        /* Status 00 Successful */
        NormSuccessful = 0x3030,    /* 00: NORM_SUCCESSFUL,   NORM_SUCCESSFUL_VOL_CHANGED    */
        /// <summary>
        /// Each value packs the two ASCII digits of the status into one short. The high byte is the
        /// first digit and the low byte the second, so 0x3032 is '0','2', which gives status 02.
        /// </summary>
        NormReadDuplicateKey = 0x3032,    /* 02: NORM_READ_DUPLICATE_KEY */
        ReadLengthWrong = 0x3034,    /* 04: READ_LENGTH_WRONG  */
        OpenFileCreated = 0x3035,    /* 05: OPEN_FILE_CREATED      */
        OpenNotATape = 0x3037,    /* 07: OPEN_NOT_A_TAPE        */

        /* Status 10 At end */
        ReadAtEnd = 0x3130,    /* 10: READ_AT_END        */
        /// <summary>
        /// Statuses that share a first digit share a high byte, so (value &gt;&gt; 8) gives the
        /// status class. For example, 0x3134 &gt;&gt; 8 is 0x31, the ASCII digit '1', which is the
        /// at-end class.
        /// </summary>
        ReadAtEndRel = 0x3134,    /* 14: READ_AT_END_REL    */

        /* Status 21,22,23,24 Key constraint  */
        KeyInvalidKey = 0x3231,    /* 21: KEY_INVALID_KEY        */
        /// <summary>
        /// Codes in the 2x class report a key condition on an indexed or relative file. They do not
        /// report a failure of the I/O itself.
        /// </summary>
        KeyDupKeyWrite = 0x3232,    /* 22: KEY_DUP_KEY_WRITE  */
        KeyNotExistStartRead = 0x3233,    /* 23: KEY_NOT_EXIST_START_READ   */
        KeyPastBoundary = 0x3234,    /* 24: KEY_PAST_BOUNDARY */

        /* Status 30,34 Abnormal end (permanent error) */
        PermPhysicalErr = 0x3330,    /* 30: PERM_PHYSICAL_ERR  */
        PermAreaShortage = 0x3334,    /* 34: PERM_AREA_SHORTAGE */
        PermNotOptional = 0x3335,    /* 35: PERM_NOT_OPTIONAL  */
        PermNotSupported = 0x3337,    /* 37: PERM_NOT_SUPPORTED */
        PermOpenOnCloseLock = 0x3338,    /* 38: PERM_OPEN_ON_CLOSE_LOCK    */
        PermOpenAttrConflict = 0x3339,    /* 39: PERM_OPEN_ATTR_CONFLICT    */

        /* Status 41,42,43,44,46,47,48,49 Abnormal end (logic error) */
        LogicOpenAgain = 0x3431,    /* 41: LOGIC_OPEN_AGAIN   */
        LogicClosedUnopened = 0x3432,    /* 42: LOGIC_CLOSED_UNOPENED      */
        LogicDupLastPosFailed = 0x3433,    /* 43: LOGIC_DUP_LAST_POS_FAILED  */
        LogicRecLenMismatch = 0x3434,    /* 44: LOGIC_REC_LEN_MISMATCH     */
        LogicSeqLastPosFailed = 0x3436,    /* 46: LOGIC_SEQ_LAST_POS_FAILED  */
        LogicReadOnNonInputFile = 0x3437,    /* 47: LOGIC_READ_ON_NON_INPUT_FILE       */
        LogicWriteOnNonOutputFile = 0x3438,    /* 48: LOGIC_WRITE_ON_NON_OUTPUT_FILE     */
        LogicRewrDelOnNonIO = 0x3439,    /* 49: LOGIC_REWR_DEL_ON_NON_IO   */

        /* Status 9x legacy */
        SpecialIncompleteInfo = 0x3930,    /* 90: impossible to output error message from usercode.   */
        SpecialFileNotAssigned = 0x3931,    /* 91: SPECIAL_FILE_NOT_ASSIGNED   */
        SpecialExclusiveRDMFile = 0x3932,    /* 92: SPECIAL_EXCLUSIVE_RDM_FILE   */
        SpecialExclusiveFileLock = 0x3933,    /* 93: SPECIAL_EXCLUSIVE_FILE_LOCK   */
        SpecialExclusiveRecLock = 0x3939,    /* 99: SPECIAL_EXCLUSIVE_REC_LOCK   */
        /// <summary>
        /// The second character of a 9x status may be a letter. For example, 0x3945 is '9','E',
        /// which gives status 9E. This is why the low byte is not always a digit.
        /// </summary>
        SpecialReadWaitForceRelease = 0x3945,    /* 9E: SPECIAL_READ_WAIT_FORCE_RELEASE   */
        SpecialMonitorTimeErr = 0x3946,    /* 9F: SPECIAL_MONITOR_TIME_ERR   */
        SpecialTooManyDestMessages = 0x3947,    /* 9G: SPECIAL_TOO_MANY_DEST_MESSAGES   */
        SpecialSpaceBecameInsuff = 0x3948,    /* 9H: SPECIAL_SPACE_BECAME_INSUFF   */
    };
    #endregion //FileStatus
}
