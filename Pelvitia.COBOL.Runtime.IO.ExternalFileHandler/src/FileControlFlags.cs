using System;

namespace Pelvitia.COBOL.Runtime.IO.ExternalFileHandler
{
    #region KeyFlags
    /// <summary>
    /// Flags to describe the attribute value of the key.
    /// </summary>
    [Flags]
    public enum KeyFlags : byte
    {
        /// <summary>
        /// Duplicate. You can use duplicate number as a key.
        /// </summary>
        Duplicates = 0x40,
        /// <summary>
        /// Primary key. Though every key is supposed to be unique in the specification of this specification,
        /// the behavior on setting duplicate number flag on primary key is not defined.
        /// </summary>
        Primary = 0x10
    }
    #endregion  //KeyFlags

    #region OtherFlags
    /// <summary>
    /// The additional information of the indexed file. These are coexistable.
    /// </summary>
    [Flags]
    public enum OtherFlags : byte
    {
        /// <summary>
        /// The OPTIONAL attribute of the file.
        /// False means NOT OPTIONAL.
        /// </summary>
        OptionalInput = 0x80,
        /// <summary>
        /// NOT OPTIONAL with OPEN I-O or EXTEND attribute.
        /// Used when file lock and file optionality (NOT OPTIONAL with OPEN I-O or EXTEND) check are performed by the runtime.
        /// Only effective when the environment variable COBMODE=FJ2002-bit7 is specified.
        /// Do not configure an independent file system for non-existing files.
        /// </summary>
        NotOptionalIOExtend = 0x20,
        /// <summary>
        /// In external file linkage, the file named with an environment variable.
        /// </summary>
        ExternalFile = 0x10,
        /// <summary>
        /// OPTIONAL for file with OPEN I-O or EXTEND attribute.
        /// Used when file lock and file optionality (NOT OPTIONAL with OPEN I-O or EXTEND) check are performed by the runtime.
        /// Only effective when the environment variable COBMODE=FJ2002-bit7 is specified.
        /// Configure an independent file system for non-existing files.
        /// </summary>
        OptionalIOExtend = 0x40,
        /// <summary>
        /// The file is shared (bit 0x02 of the file description's first flag byte).
        /// 0x08 is the bit of the FCD's other-flags byte that is neither a named flag nor part of
        /// the open mode mask (0x07).
        /// </summary>
        SharedAccess = 0x08,
    };
    #endregion  //OtherFlags

    #region RecordingModes
    /// <summary>
    /// The value enum of the recording mode.
    /// </summary>
    public enum RecordingModes : byte
    {
        /// <summary>
        /// The record with fixed length
        /// </summary>
        FixedLength = 0,
        /// <summary>
        /// The record with variable length
        /// </summary>
        VariableLength,
    };
    #endregion  //RecordingModes

    #region OpenLockModes
    /// <summary>
    /// Lock mode values.
    /// None when not specified.
    /// </summary>
    public enum OpenLockModes
    {
        /// <summary>
        /// None is 0, so a descriptor that never had a lock mode set reads as None.
        /// </summary>
        None = 0,
        Exclusive,
        Auto,
        Manual,
        /// <summary>
        /// MANUAL with locks on multiple records (lock mode 3 of the file description).
        /// </summary>
        ManualWithLocks
    }
    #endregion  //OpenLockModes

    #region FileOrgs
    /// <summary>
    /// Kind of file organization values.
    /// </summary>
    public enum FileOrgs : byte
    {
        /// <summary>
        /// 0x00 is the default value of the enum, so an unset organization reads as LineSequential.
        /// </summary>
        LineSequential = 0x00, //default
        Sequential = 0x01,
        Indexed = 0x02,
        Relative = 0x03,
    }
    #endregion  //FileOrgs

    #region OpenModes
    /// <summary>
    /// Values of open mode.
    /// </summary>
    public enum OpenModes : byte
    {
        /// <summary>
        /// Input through Extend match the OpenInput through OpenExtend values in OpCode, so an open
        /// code can be cast straight to an OpenModes value.
        /// </summary>
        Input = 0x00,
        Output = 0x01,
        InputOutput = 0x02,
        Extend = 0x03,
        /// <summary>
        /// Closed is 0x80, the same value as OpCode.Close.
        /// </summary>
        Closed = 0x80
    }
    #endregion  //OpenMode

    #region AccessModes
    /// <summary>
    /// Values of access mode.
    /// </summary>
    public enum AccessModes : byte
    {
        /// <summary>
        /// Sequential is 0, so it is the default when no access bits are set.
        /// </summary>
        Sequential = 0x00,
        Random = 0x04,
        Dynamic = 0x08,
        /// <summary>
        /// Mask only, not a mode. For example, (value &amp; AccessModesMask) == Random tests the
        /// access mode while ignoring any bits above the low four.
        /// </summary>
        AccessModesMask = 0x0F,
    };
    #endregion //AccessMode
}
