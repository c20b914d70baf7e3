using System;
namespace Pelvitia.COBOL.Runtime.IO.ExternalFileHandler
{
    /// <summary>
    /// Describes one open file to a handler: its organization, modes, lengths and record buffer.
    /// The buffer and key definitions are fixed at construction and have no public setter.
    /// </summary>
    public class FileControlDescriptor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FileControlDescriptor(COBOLData record)
        {
            // RecordArea is the buffer the handler reads records into and writes records from.
            RecordArea = record;
            // Without key definitions there is no key for KeyOfReference to select, so this
            // overload fits files that are not indexed.
            KeyDefinitions = null;
        }

        /// <summary>
        /// Constructor
        /// KeyDefinitions includes information of keys of indexed files.
        /// </summary>
        public FileControlDescriptor(COBOLData record, KeyDefinition[] keydefs)
        {
            RecordArea = record;
            // The array is stored as given, so a later change to the caller's array also shows
            // through KeyDefinitions.
            KeyDefinitions = keydefs;
        }

        #region Properties
        /// <summary>
        /// File status described in user program.
        /// </summary>
        public FileStatusCodes UserFileStatus
        { get; set; }

        /// <summary>
        /// File organization
        /// Sequential
        /// Relative
        /// Indexed
        /// LineSequential
        /// </summary>
        public FileOrgs FileOrganization
        { get; set; }

        /// <summary>
        /// Access mode described in user program.
        /// Sequential
        /// Random
        /// Dynamic
        /// </summary>
        public AccessModes UserStatusAccessMode
        { get; set; }

        /// <summary>
        /// Open mode in current file open statement.
        /// </summary>
        public OpenModes OpenMode
        { get; set; }

        /// <summary>
        /// Recording mode.
        /// FixedLength
        /// VariableLength
        /// </summary>
        public RecordingModes RecordingMode
        { get; set; }

        /// <summary>
        /// Flags as below
        /// OptionalInput
        /// NotOptionalIOExtend
        /// ExternalFile
        /// OptionalIOExtend
        /// SharedAccess
        /// </summary>
        public OtherFlags OtherFlag
        { get; set; }

        /// <summary>
        /// Lock mode in file open statement.
        /// </summary>
        public OpenLockModes LockMode
        { get; set; }

        /// <summary>
        /// File name length.
        /// </summary>
        public ushort FileNameLength
        { get; set; }

        /// <summary>
        /// Specifies the key of reference.
        /// Used on START and keyed READ statement.
        /// </summary>
        public ushort KeyOfReference
        { get; set; }

        /// <summary>
        /// Count of each line in a page.
        /// Used when LINAGE is specified.
        /// </summary>
        public ushort WriteLineCount
        { get; set; }

        /// <summary>
        /// Comparison length of key written in FILE-CONTROL paragraph.
        /// </summary>
        public ushort EffectiveKeyLength
        { get; set; }

        /// <summary>
        /// Length of current record.
        /// This value is variable for variale length file.
        /// </summary>
        public ushort CurrentRecordLength
        { get; set; }

        /// <summary>
        /// Minimum record length of the specified file.
        /// </summary>
        public ushort MinimumRecordLength
        { get; set; }

        /// <summary>
        /// Maximum record length of the specified file.
        /// </summary>
        public ushort MaxRecordLength
        { get; set; }

        /// <summary>
        /// Relative record number.
        /// Used only for relative files.
        /// </summary>
        public ulong RelativeRecordNumber
        { get; set; }

        /// <summary>
        /// File information that is defined in CBL Routine.
        /// </summary>
        public object FileInfo
        { get; set; }

        /// <summary>
        /// Record buffer.
        /// </summary>
        public COBOLData RecordArea
        { get; private set; }

        /// <summary>
        /// File name.
        /// </summary>
        public string FileName
        { get; set; }

        /// <summary>
        /// Definitions of the key of indexed file.
        /// </summary>
        public KeyDefinition[] KeyDefinitions
        { get; private set; }
        #endregion  //Properties
    }
}
