/*
 * Adapts a COBOL runtime file block to an external managed file handler that is loaded at run
 * time. The constructor builds the FileControlDescriptor, with key definitions for indexed files.
 * SetFileControlDescriptor fills in the organization, access mode, lock mode, record lengths and
 * file name. LoadFileHandler loads an assembly and creates an IHandler from it. ExfhKey must be
 * set before ExfhLoad, and LoadFileHandler must succeed before CallFileSystem, which passes the
 * opcode taken from m_funcnum and the shared descriptor to the handler. Status, record length and
 * relative number are then read back from that same descriptor.
 */
using Pelvitia.COBOL.Runtime.IO.ExternalFileHandler;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;
using System;
using System.IO;
using System.Reflection;

namespace Pelvitia.COBOL.Runtime.IO.FileSystem
{
    

    /// <summary>
    /// Members without a getter are write-only inputs that land in the driver's descriptor; the
    /// runtime drives any implementation through this one sequence of setters and calls.
    /// </summary>
    public interface IComExfhDriver
    {
        //  This is an ugly hack to work around the lack of the setonly
        //  qualifier (modeled on F5/J) in C# that was not discovered
        //  until after the C# code was implemented
        //  It would have been cleaner if C# had this qualifier
        ushort m_funcnum { set; }
        //  the next item does not have an extra property slot to help
        //  subdivide the single property.  The getter returns the input
        //  value, if the getter is called.  So the rule for users of this
        //  is: DO NOT CALL the getter.  Just set the property and then leave it
        //  sit.  Only bad things will happen if it is referenced at any time after
        //  it is set.  
        string ExfhKey { get; set; }
        string ExfhLoad { set; }
        FileInfo InfFile { get; set; }
        char FileStatusHigh { get; }
        char FileStatusLow { get; }
        uint MaxRecordLength { get; }
        uint RecordLength { get; set; }
        ulong RelativeNumber { get; set; }
        int KeyNumber { set; }
        int KeyLength { set; }
        ushort LineCount { set; }
        int FileNameLength { set; }
        int FileStatusCode { get; }
        void CallFileSystem();
        void SetFileControlDescriptor(RCB zarcba, FMB1cm zafmb1cma);
        int LoadFileHandler(RCB zarcba, ACBX zaacbxa);
        void FreeFileHandler();

        // The following methods support the runtime when it attempts
        // to emulate the substitutions that the F5/J compiler performs 
        // for file access in fixed usage mode by a thread other than the one
        // that originally opened the file in this mode.

        void SetOpenMode();
        void SetExclusive();
        void AddOptionalInput();
        void AddOptionalIOExtend();
        void AddNotOptionalIOExtend();
    }
    /// <summary>
    /// Owns one FileControlDescriptor per instance, and every handler call reads and writes that
    /// same object.
    /// </summary>
    internal sealed class ManagedFileHandler : IComExfhDriver
    {
        /// <summary>
        /// Shared with the handler on each call; null after FreeFileHandler, so any member that
        /// touches it then throws.
        /// </summary>
        private FileControlDescriptor m_fcd;
        /// <summary>
        /// Holds only the high byte of the last value given to m_funcnum.
        /// </summary>
        private OpCode m_opcode;
        /// <summary>
        /// Assembly path or name; LoadFileHandler tries it with LoadFrom first and then with Load.
        /// </summary>
        private string m_exfhdll;
        /// <summary>
        /// Fully qualified type name passed to CreateInstance.
        /// </summary>
        private string m_exfhcls;
        /// <summary>
        /// Non-null only after a successful LoadFileHandler and before FreeFileHandler; the
        /// finalizer uses it to tell whether a handler is live.
        /// </summary>
        private Assembly m_syshdl;
        private IHandler m_sysobj;

        /// <summary>
        /// A masked fm2flag1 of 0x60 is the code SetFileControlDescriptor maps to Indexed, so only
        /// those blocks get key definitions.
        /// </summary>
        internal ManagedFileHandler(FMB1cm zafmb1cm)
        {
            if ((zafmb1cm.fm2flag1 & 0xFC) == 0x60)
            {
                // The cast throws InvalidCastException if the block flagged as indexed is not an
                // IndexedFile.
                KeyDefinition[] keydefs = yCreateKeyDefinitions((IndexedFile)zafmb1cm);
                m_fcd = new FileControlDescriptor(zafmb1cm.fm1record, keydefs);
                return;
            }
            m_fcd = new FileControlDescriptor(zafmb1cm.fm1record);
            return;
        }
        /// <summary>
        /// Runs only while a handler is loaded: 0x80FA gives opcode 0x80 through m_funcnum, which
        /// goes to the handler before the references are dropped.
        /// </summary>
        ~ManagedFileHandler()
        {
            if (m_syshdl != null)
            {
                this.m_funcnum = 0x80FA;
                this.CallFileSystem();
                this.FreeFileHandler();
            }
        }
        public ushort m_funcnum
        {
            set
            {
                // Masks and shifts out the high byte, so the low byte is lost; 0xFA01 gives opcode
                // 0xFA.
                m_opcode = (OpCode)((value & 0xFF00) >> 8);
                return;
            }
        }
        public string ExfhKey
        {
            get
            {
                return m_exfhcls;
            }
            set
            {
                m_exfhcls = value;
                return;
            }
        }
        /// <summary>
        /// Ignored while ExfhKey is unset, so ExfhKey must be set first. With a null value the name
        /// is derived: "A.B.Handler" splits into three parts, the last ("Handler", 7 chars) is cut,
        /// and "A.B." + "dll" gives "A.B.dll".
        /// </summary>
        public string ExfhLoad
        {
            set
            {
                if (m_exfhcls != null)
                {
                    //  Construct the assembly name from the class name,
                    //  Remove the last component, and add dll extension
                    if (value == null)
                    {
                        string[] strs = m_exfhcls.Split('.');
                        if (strs.Length == 1)
                        {
                            // A class name with no dot leaves no prefix, so the result is just
                            // ".dll".
                            m_exfhdll = ".dll";
                        }
                        else
                        {
                            //  remove last name and keep the trailing dot
                            string prefix = m_exfhcls.Substring(0, m_exfhcls.Length - strs[strs.Length - 1].Length);
                            m_exfhdll = prefix + "dll";
                        }
                    }
                    else
                    {
                        // A non-null value is used exactly as given.
                        m_exfhdll = value;
                    }
                }
                return;
            }
        }
        /// <summary>
        /// Plain auto-property; no other member here reads it.
        /// </summary>
        public FileInfo InfFile { get; set; }
        /// <summary>
        /// High byte of UserFileStatus as a char; for 0x3235 this is '2', and FileStatusLow gives
        /// '5'.
        /// </summary>
        public char FileStatusHigh
        {
            get
            {
                return ((char)(((int)m_fcd.UserFileStatus & 0xFF00) >> 8));
            }
        }
        public char FileStatusLow
        {
            get
            {
                return ((char)((int)m_fcd.UserFileStatus & 0x00FF));
            }
        }

        public uint MaxRecordLength { get { return (m_fcd.MaxRecordLength); } }
            
        /// <summary>
        /// The setter narrows to ushort, so 70000 is stored as 4464 (70000 − 65536).
        /// </summary>
        public uint RecordLength
        {
            get
            {
                return (m_fcd.CurrentRecordLength);

            }
            set
            {
                m_fcd.CurrentRecordLength = (ushort)value;
                return;
            }
        }
        public ulong RelativeNumber
        {
            get
            {
                return m_fcd.RelativeRecordNumber;
            }
            set
            {
                m_fcd.RelativeRecordNumber = value;
                return;
            }
        }
        /// <summary>
        /// These four setters narrow int to ushort, so out-of-range values wrap; for example, -1
        /// becomes 65535.
        /// </summary>
        public int KeyNumber { set { this.m_fcd.KeyOfReference = (ushort)value; } }
        public int KeyLength { set { this.m_fcd.EffectiveKeyLength = (ushort)value; } }
        public ushort LineCount { set { this.m_fcd.WriteLineCount = value; } }
        public int FileNameLength { set { this.m_fcd.FileNameLength = (ushort)value; } }

        /// <summary>
        /// Any status whose first char is '0' reports 0. Any other status reports the raw 16-bit
        /// pair rather than a decimal number: '2','3' is 0x3233, which is 12851.
        /// </summary>
        public int FileStatusCode
        {
            get
            {
                if (this.FileStatusHigh == '0')
                {
                    return (0);
                }
                else
                {
                    return ((int)this.m_fcd.UserFileStatus);
                }
            }
        }

        /// <summary>
        /// Requires a successful LoadFileHandler, because m_sysobj is null otherwise; results come
        /// back only through m_fcd.
        /// </summary>
        public void CallFileSystem()
        {
            m_sysobj.HandleFileOpCode(this.m_opcode, m_fcd);
        }
        /// <summary>
        /// Each enum field is zeroed before its switch, so an unmapped code leaves 0 instead of an
        /// earlier value. fm2flag1 is masked with 0xFC for the organization, and its bit 0x02 is
        /// read separately: 0x62 gives Indexed plus SharedAccess.
        /// </summary>
        public void SetFileControlDescriptor(RCB zarcba, FMB1cm zafmb1cm)
        {
            short sbstr;
            m_fcd.FileOrganization = (FileOrgs)0;
            switch (zafmb1cm.fm2flag1 & 0xFC)
            {
                case (0x60):
                    m_fcd.FileOrganization = FileOrgs.Indexed;
                    break;
                case (0x50):
                    m_fcd.FileOrganization = FileOrgs.Relative;
                    break;
                case (0x40):
                    m_fcd.FileOrganization = FileOrgs.Sequential;
                    break;
                case (0x0c):
                    m_fcd.FileOrganization = FileOrgs.LineSequential;
                    break;
                default:
                    break;
            }
            m_fcd.UserStatusAccessMode = (AccessModes)0;
            // Codes 1 to 3 map to Sequential, Random and Dynamic; any other code leaves 0.
            switch (zafmb1cm.fm2acmod)
            {
                case (1):
                    m_fcd.UserStatusAccessMode = AccessModes.Sequential;
                    break;
                case (2):
                    m_fcd.UserStatusAccessMode = AccessModes.Random;
                    break;
                case (3):
                    m_fcd.UserStatusAccessMode = AccessModes.Dynamic;
                    break;
                default:
                    break;
            }

            m_fcd.LockMode = (OpenLockModes)0;
            // Code 2 maps to Exclusive and 3 to ManualWithLocks; any other code leaves 0.
            switch (zafmb1cm.fm2lkmod)
            {
                case (0):
                    m_fcd.LockMode = OpenLockModes.Auto;
                    break;
                case (1):
                    m_fcd.LockMode = OpenLockModes.Manual;
                    break;
                case (3):
                    m_fcd.LockMode = OpenLockModes.ManualWithLocks;
                    break;
                case (2):
                    m_fcd.LockMode = OpenLockModes.Exclusive;
                    break;
                default:
                    break;

            }
            // Resetting OtherFlag clears flags added by the AddOptional and AddNotOptional
            // methods, so those must be called after this method.
            m_fcd.OtherFlag = (OtherFlags)0;
            if ((zafmb1cm.fm2flag1 & (0x02)) == 0x02)
            {
                m_fcd.OtherFlag |= OtherFlags.SharedAccess;
            }
            // Maximum and minimum record lengths are narrowed to ushort.
            m_fcd.MaxRecordLength = (ushort)zafmb1cm.fm2maxrl;
            // Bit 0x08 of fm2flag2 selects variable-length records; if it is clear, records are
            // fixed length.
            if ((zafmb1cm.fm2flag2 & 8) == 8)
            {
                m_fcd.RecordingMode = RecordingModes.VariableLength;
            }
            else
            {
                m_fcd.RecordingMode = RecordingModes.FixedLength;
            }
            m_fcd.MinimumRecordLength = (ushort)zafmb1cm.fm2minrl;
            // Starts as 1024 spaces. Case 0 asks COBOLEnvironment.JMP1GENV using the fwaflid of
            // the block referenced by the first ACBX. Codes 1, 3 and 4 take this block's fwaflid.
            // Any other low nibble keeps the spaces.
            string fileName = new string(' ', 1024);
            switch (zafmb1cm.fm1fwa.fwaacbx[0].axrfiinf & 0x0f)
            {
                case (0):
                    fileName = COBOLEnvironment.JMP1GENV(zarcba.RCBWPCBA, zafmb1cm.fm1fwa.fwaacbx[0].axrfmba.fm1fwa.fwaflid, 0x01);
                    break;
                case (1):
                case (3):
                case (4):
                    fileName = zafmb1cm.fm1fwa.fwaflid;
                    break;
            }
            // yschcnm's result is used as the number of chars to keep; Substring throws if it is
            // negative or longer than the string.
            sbstr = (short)JMP5VIOSC.yschcnm(fileName, (short)(fileName.Length), (short)0x01);
            fileName = fileName.Substring(0, sbstr);
            // ymkflnm may rewrite the name by ref, so the length is taken afterwards to match the
            // final string.
            JMP5VIOSC.ymkflnm(ref fileName);
            m_fcd.FileName = fileName;
            m_fcd.FileNameLength = (ushort)fileName.Length;
        }

        

        /// <summary>
        /// LoadFrom is tried first, and Load only if LoadFrom throws. Only the second failure is
        /// stored in fm1excep. Returns -1 if the assembly or the instance cannot be obtained, and 0
        /// on success. The fields are assigned only on success, so a failed call keeps any earlier
        /// handler.
        /// </summary>
        public int LoadFileHandler(RCB zarcba, ACBX zaacbxa)
        {
            Assembly sysHandler = null;
            try
            {
                sysHandler = Assembly.LoadFrom(m_exfhdll);
            }
            catch
            {
                try
                {
                    sysHandler = Assembly.Load(m_exfhdll);
                }
                catch (Exception e)
                {
                    zaacbxa.axrfmba.fm1excep = e;
                }
            }
            if (sysHandler == null)
            {
                return (-1);
            }

            IHandler obj = null;
            try
            {
                // CreateInstance yields null for an unknown type, and `as` yields null for a type
                // that is not an IHandler. Both cases return -1 without storing an exception.
                obj = sysHandler.CreateInstance(m_exfhcls) as IHandler;
            }
            catch (Exception e)
            {
                zaacbxa.axrfmba.fm1excep = e;
            }
            if (obj == null)
            {
                return (-1);
            }
            m_syshdl = sysHandler;
            m_sysobj = obj;
            return (0);
        }
        /// <summary>
        /// After this, the finalizer does nothing, and any member that reads m_fcd throws.
        /// </summary>
        public void FreeFileHandler()
        {
            m_syshdl = null;
            m_sysobj = null;
            m_fcd = null;
        }
        /// <summary>
        /// These five methods override single descriptor fields directly for fixed-mode access from
        /// another thread.
        /// </summary>
        public void SetOpenMode()
        {
            m_fcd.OpenMode = OpenModes.InputOutput;
        }
        public void SetExclusive()
        {
            m_fcd.LockMode = OpenLockModes.Exclusive;
        }
        /// <summary>
        /// The flags are OR'd, so repeated calls have no further effect; SetFileControlDescriptor
        /// clears them.
        /// </summary>
        public void AddOptionalInput()
        {
            m_fcd.OtherFlag |= OtherFlags.OptionalInput;
        }

        public void AddOptionalIOExtend()
        {
            m_fcd.OtherFlag |= OtherFlags.OptionalIOExtend;
        }

        public void AddNotOptionalIOExtend()
        {
            m_fcd.OtherFlag |= OtherFlags.NotOptionalIOExtend;
        }

        /// <summary>
        /// Builds one definition per alternate key plus the prime key: an fk2altkn of 2 gives 3
        /// definitions, and index 0 becomes Primary.
        /// </summary>
        private static KeyDefinition[] yCreateKeyDefinitions(IndexedFile zafmb1cm)
        {
            KeyDefinition[] definitions = new KeyDefinition[zafmb1cm.fk2altkn + 1];
            for (int index = 0; index < definitions.Length; index++)
            {
                definitions[index] = yCreateKeyDefinition(zafmb1cm, index);
            }
            return (definitions);
        }

        /// <summary>
        /// Builds a key from its fk1sknum component entries in fk1sklad; bit 0x80 of fk1flag adds
        /// Duplicates, and key 0 adds Primary.
        /// </summary>
        private static KeyDefinition yCreateKeyDefinition(IndexedFile zafmb1cm, int zakeyno)
        {
            IndexedFile.fk1kyinf keyInfo = zafmb1cm.fk1kyld[zakeyno];
            KeyComponent[] keycomponents = new KeyComponent[keyInfo.fk1sknum];
            for (int index = 0; index < keycomponents.Length; index++)
            {
                IndexedFile.fk1skinf keyItem = keyInfo.fk1sklad[index];
                keycomponents[index] = yCreateKeyComponent(keyInfo, keyItem);
            }
            KeyDefinition definition = new KeyDefinition(keycomponents);
            definition.KeyFlags = 0;
            if ((keyInfo.fk1flag & 0x80) == 0x80)
            {
                definition.KeyFlags |= KeyFlags.Duplicates;
            }
            if (zakeyno == 0)
            {
                definition.KeyFlags |= KeyFlags.Primary;
            }
            return (definition);
        }

        /// <summary>
        /// Builds one component from the key's flag byte and one entry of the component table.
        /// </summary>
        private static KeyComponent yCreateKeyComponent(IndexedFile.fk1kyinf zafjkey, IndexedFile.fk1skinf zafjitm)
        {
            KeyComponent component = new KeyComponent();
            component.Ordering = (KeyComponentOrdering)0;
            // Bit 0x80 of the key's own flag byte, fk1flag, marks a key WITH DUPLICATES (it also
            // sets Duplicates in yCreateKeyDefinition); its components keep the duplicates in
            // the order they were stored, as the native handler's FCD says with CMPDUP.
            if ((zafjkey.fk1flag & 128) == 128)
            {
                component.Ordering |= KeyComponentOrdering.DuplicatesInOrder;
            }

            // The type bits are the ones the native handler gets in the FCD's component type
            // (ExternalFileHandler B5CMPITM) for the same attribute code and flags.
            component.Type = (KeyComponentType)0;
            // Bit 0x80 of the component's own flag sets Signed whatever the attribute code is;
            // case 12 reads it to pick a sign position.
            if ((zafjitm.fk1skflg & 128) == 128)
            {
                component.Type |= KeyComponentType.Signed;
            }
            // Attribute codes 0x84, and any code not listed, add no type bits. Such a component
            // keeps only the Signed bit, if that was set.
            switch (zafjitm.fk1skatb)
            {
                case (2):
                    component.Type |= (KeyComponentType.Numeric | KeyComponentType.NonDisplay | KeyComponentType.Binary);
                    break;
                case (1):
                    component.Type |= (KeyComponentType.Numeric | KeyComponentType.NonDisplay | KeyComponentType.Comp5);
                    break;
                case (8):
                    component.Type |= (KeyComponentType.Numeric | KeyComponentType.NonDisplay | KeyComponentType.PackedDecimal);
                    break;
                case (12):
                    component.Type |= (KeyComponentType.Numeric);
                    // The sign position is only chosen when bit 0x80 of fk1skflg already set
                    // Signed. Bit 0x20 is SEPARATE and bit 0x40 LEADING: both give
                    // LeadingSeparate, 0x20 alone TrailingSeparate, 0x40 alone Leading, and
                    // neither Trailing.
                    if ((component.Type & KeyComponentType.Signed)
                        == KeyComponentType.Signed)
                    {
                        if ((zafjitm.fk1skflg & 0x20) == 0x20)
                        {
                            if ((zafjitm.fk1skflg & 0x40) == 0x40)
                            {
                                component.Type |= (KeyComponentType.LeadingSeparate);
                            }
                            else
                            {
                                component.Type |= (KeyComponentType.TrailingSeparate);
                            }
                        }
                        else if ((zafjitm.fk1skflg & 0x40) == 0x40)
                        {
                            component.Type |= (KeyComponentType.Leading);
                        }
                        else
                        {
                            component.Type |= (KeyComponentType.Trailing);
                        }
                    }
                    break;
                case (0x84):
                    break;
                default:
                    break;
            }
            // The offset and length are narrowed to ushort.
            component.Offset = (ushort)zafjitm.fk1skeyd;
            component.Length = (ushort)zafjitm.fk1sklen;
            return (component);
        }
    }
}
