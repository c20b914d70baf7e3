/*
 * Drives an external file handler that lives in a native library. LoadFileHandler loads the
 * library named by ExfhLoad and resolves the entry named by ExfhKey. SetFileControlDescriptor
 * fills the nested B5FCD from the file's FMB1cm, and the mutators then adjust its flags.
 * CallFileSystem packs that descriptor into a 216-byte buffer, plus a key-definition block for
 * indexed files, pins it with the file name and record area, and passes everything with m_funcnum
 * to JMP5CLEX. The buffer is then read back into B5FCD for the status and length properties.
 * Multi-byte numbers are held byte-reversed through SHORT_BINARY, INT_BINARY and LONG_BINARY.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;

using Pelvitia.COBOL;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.Environment;

namespace Pelvitia.COBOL.Runtime.IO.FileSystem
{
    /// <summary>
    /// Each instance owns one library handle, one resolved entry address and one B5FCD. State
    /// written by SetFileControlDescriptor and the mutators persists across calls to
    /// CallFileSystem. After each call, that state is overwritten by whatever the handler left in
    /// the descriptor buffer.
    /// </summary>
    public sealed class ExternalFileHandler : IComExfhDriver
    {
        /// <summary>
        /// LoadFileHandler's failure path, FreeFileHandler and the finalizer all release the
        /// library through this call. Each of them sets m_syshdl to zero right afterwards, so later
        /// passes through those paths skip the release.
        /// </summary>
        [DllImport("kernel32.dll")]
        [SuppressUnmanagedCodeSecurity]
        static extern uint FreeLibrary(IntPtr hModule);

        const string EXFHNativeDll = "f4fhexfh.dll";

        /// <summary>
        /// hApiAd receives the entry address resolved by LoadFileHandler, along with the function
        /// number and four raw buffers. It is called only from CallFileSystem, inside fixed blocks,
        /// because the pointers refer to managed arrays that must not move while native code uses
        /// them. keydef is null for files that are not indexed.
        /// </summary>
        [DllImport("f4fhexfh.dll",
            CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Ansi
            )]
        [SuppressUnmanagedCodeSecurity]
        unsafe static extern uint JMP5CLEX(
        IntPtr hApiAd,
        UInt16 funcnum,
        byte* fcd,
        byte* keydef,
        byte* recad,
        byte* filename);

        #region Fields

        /// <summary>
        /// Both names start as 1024 spaces rather than null. The null branch in ExfhLoad is
        /// therefore taken only when ExfhKey has been set to null. If ExfhKey was never set,
        /// assigning null to ExfhLoad yields the 1024 spaces followed by ".dll".
        /// </summary>
        internal String m_exfhdll = new String(' ', 1024);
        internal String m_exfhapi = new String(' ', 1024);
        /// <summary>
        /// A zero m_syshdl means no library is loaded, and LoadFileHandler, FreeFileHandler and the
        /// finalizer all test it. m_sysfnc is the address handed to JMP5CLEX as hApiAd. It only
        /// refers to live code while the library behind m_syshdl is loaded.
        /// </summary>
        internal IntPtr m_syshdl = IntPtr.Zero;
        internal IntPtr m_sysfnc = IntPtr.Zero;

        /// <summary>
        /// Created once in the constructor and reused for every call. CallFileSystem serializes it
        /// before each native call and overwrites it from the returned bytes afterwards.
        /// </summary>
        internal B5FCD m_fcd;

        /// <summary>
        /// Passed unchanged to JMP5CLEX. Callers set it before each CallFileSystem. The finalizer
        /// assigns its own code before its closing call, replacing whatever value was left here.
        /// </summary>
        public UInt16 m_funcnum
        {
            get;
            set;
        }
        /// <summary>
        /// Filled by AllocRecordBuf and released with FreeCoTaskMem in the finalizer, which then
        /// sets it back to zero.
        /// </summary>
        public IntPtr m_recad = IntPtr.Zero;

        /// <summary>
        /// Equals the byte count B5FCD.yset_bin writes. That count is 33 bytes of status, length,
        /// version and flag fields, 15 filler, 16 from eight two-byte fields, 2 flag bytes, 2 for
        /// the key length, 20 filler, 16 from four four-byte lengths, 24 filler and 88 from eleven
        /// eight-byte fields. Any change to the serialized field list must keep this sum, or the
        /// writes run past bin_fcd.
        /// </summary>
        internal const UInt16 FCDLENGTH = 216;
        internal const Char FCDVERSION = (char)1;
        #endregion Fields

        public ExternalFileHandler()
        {
            // The new B5FCD has zeroed fields apart from fcdlen and fcdver. Its key arrays stay
            // null until SetFileControlDescriptor runs for an indexed file.
            m_fcd = new B5FCD();
        }

        #region Properties

        /// <summary>
        /// This is the entry name resolved with GetProcAddress. Set it before ExfhLoad, because
        /// ExfhLoad derives the library name from this value at the moment it is assigned and does
        /// not follow later changes.
        /// </summary>
        public String ExfhKey
        {
            get
            { return m_exfhapi; }
            set
            { m_exfhapi = value; }
        }
        /// <summary>
        /// This property is write-only. With ExfhKey "ABC", assigning null gives "ABC.dll" and
        /// assigning "x.dll" keeps that name unchanged. If ExfhKey is null, the library name
        /// becomes null whatever is assigned.
        /// </summary>
        public String ExfhLoad
        {
            set
            {
                if ( null != m_exfhapi )
                {
                    if ( null == value )
                    {
                        m_exfhdll = m_exfhapi + ".dll";
                    }
                    else
                    {
                        m_exfhdll = value;
                    }
                }
                else
                {
                    m_exfhdll = null;
                }
            }
        }

        public System.IO.FileInfo InfFile
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the raw first status byte as last copied back by CallFileSystem; before any call
        /// it is '\0'. FileStatusLow below gives the second byte in the same way.
        /// </summary>
        public Char FileStatusHigh
        {
            get
            {
                return m_fcd.fcdfssth;
            }
        }

        public Char FileStatusLow
        {
            get
            {
                return m_fcd.fcdfsstl;
            }
        }

        /// <summary>
        /// fcdmaxl is held byte-reversed, so the getter reverses it back. For example, a stored
        /// 0x00010000 reads as 0x00000100, which is 256.
        /// </summary>
        public UInt32 MaxRecordLength
        {
            get
            {
                UInt32 retVal = 0;

                INT_BINARY(m_fcd.fcdmaxl, ref retVal);

                return retVal;
            }
        }

        /// <summary>
        /// The setter and getter both reverse bytes, so a value written and read back is unchanged.
        /// The exception is when a CallFileSystem in between replaced fcdrecl with what the handler
        /// returned.
        /// </summary>
        public UInt32 RecordLength
        {
            get
            {
                UInt32 retVal = 0;

                INT_BINARY(m_fcd.fcdrecl, ref retVal);

                return retVal;
            }
            set
            {
                INT_BINARY(value, ref m_fcd.fcdrecl);
            }
        }

        /// <summary>
        /// Same scheme as RecordLength, using the eight-byte LONG_BINARY. For example, 5 is stored
        /// as 0x0500000000000000.
        /// </summary>
        public UInt64 RelativeNumber
        {
            get
            {
                UInt64 retVal = 0;

                LONG_BINARY(m_fcd.fcdrelky, ref retVal);

                return retVal;
            }
            set
            {
                LONG_BINARY(value, ref m_fcd.fcdrelky);
            }
        }

        /// <summary>
        /// The value is cast to UInt16 and byte-swapped into fcdkeyid, so 2 is held as 0x0200. Like
        /// the other write-only setters here, it exposes nothing the handler writes back into that
        /// field.
        /// </summary>
        public Int32 KeyNumber
        {
            set
            {
                SHORT_BINARY((UInt16)value, ref m_fcd.fcdkeyid);
            }
        }
        public Int32 KeyLength
        {
            set
            {
                SHORT_BINARY((UInt16)value, ref m_fcd.fcdkeyln);
            }
        }
        public UInt16 LineCount
        {
            set
            {
                SHORT_BINARY((UInt16)value, ref m_fcd.fcdlncnt);
            }
        }

        /// <summary>
        /// CallFileSystem overwrites fcdfnmln with the encoded file name's byte count before every
        /// call. A value set here therefore never reaches the handler.
        /// </summary>
        public Int32 FileNameLength
        {
            set
            {
                SHORT_BINARY((UInt16)value, ref m_fcd.fcdfnmln);
            }
        }

        /// <summary>
        /// Wraps L5FCDFS. It only reflects the handler once a CallFileSystem has copied the status
        /// bytes back.
        /// </summary>
        public Int32 FileStatusCode
        {
            get
            {
                return (int)m_fcd.L5FCDFS();
            }
        }

        #endregion Properties

        #region Mutators
        /// <summary>
        /// Must run before CallFileSystem, since it supplies the organization, key tables, file
        /// name and record area that CallFileSystem reads. Call the mutators below afterwards.
        /// ysetfcd keeps only some bits of the old fcdlock, so an earlier SetExclusive is lost
        /// unless the lock mode itself maps to FCDLKEXC.
        /// </summary>
        public void SetFileControlDescriptor(RCB zarcba, FMB1cm zafmb1cma)
        {
            m_fcd.ysetfcd(zarcba, zafmb1cma);
        }

        /// <summary>
        /// Replaces the whole fcdopmod byte instead of OR-ing a bit into it, unlike the Add
        /// methods.
        /// </summary>
        public void SetOpenMode()
        {
            m_fcd.fcdopmod = (Char)0x80;
        }

        /// <summary>
        /// Replaces every lock bit that ysetfcd derived from the lock mode with FCDLKEXC alone.
        /// </summary>
        public void SetExclusive()
        {
            m_fcd.fcdlock = B5FCD.FCDLKEXC;
        }

        /// <summary>
        /// The Add methods OR one bit each into fcdothf, so they combine. Nothing in this class
        /// clears those bits, and ysetfcd ORs its own bits on top rather than assigning.
        /// </summary>
        public void AddOptionalInput()
        {
            m_fcd.fcdothf |= B5FCD.FCDOTOIN;
        }

        public void AddOptionalIOExtend()
        {
            m_fcd.fcdothf |= B5FCD.FCDOTIOE;
        }

        public void AddNotOptionalIOExtend()
        {
            m_fcd.fcdothf |= B5FCD.FCDOTOTO;
        }

        #endregion Mutators

        #region Public Api

        /// <summary>
        /// Returns 0 on success. It returns -1 when the library named by ExfhLoad cannot be loaded
        /// or the entry named by ExfhKey is not found. In the second case the library is released
        /// and m_syshdl reset, so a failed load leaves no handle for FreeFileHandler or the
        /// finalizer to release.
        /// </summary>
        public int LoadFileHandler(RCB zarcba, ACBX zaacbxa)
        {
            int zareturn = 0;

            // Load dll external file handler is called.
            m_syshdl = LoadLibrary(m_exfhdll);

            if ( m_syshdl == IntPtr.Zero )
            {
                return -1;
            }

            // Get function address corresponding to the API name
            m_sysfnc = GetProcAddress(m_syshdl, this.m_exfhapi);

            if ( m_sysfnc == IntPtr.Zero )
            {
                /* Exit abnormally because the file system function does not exist */
                Marshal.GetLastWin32Error();
                FreeLibrary(m_syshdl);
                m_syshdl = IntPtr.Zero;
                zareturn = -1;
            }

            return zareturn;
        }

        #region Native Funcs

        /// <summary>
        /// CharSet.Auto lets the marshaller bind the matching wide or ANSI export. A zero result is
        /// the failure signal LoadFileHandler tests.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = false)]
        [SuppressUnmanagedCodeSecurity]
        static extern IntPtr LoadLibrary(string lpFileName);

        /// <summary>
        /// Declared ANSI because kernel32 exports this function only in an ANSI form and export
        /// names are byte strings.
        /// </summary>
        [DllImport("kernel32.dll",CharSet = CharSet.Ansi, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        static extern IntPtr GetProcAddress(
        IntPtr hModule,
        string lpProcName);

        #endregion Native Funcs

        /// <summary>
        /// If the handler is still loaded, sends function 0x80FA through CallFileSystem before
        /// unloading the library, because the call needs the entry point in that library. The
        /// call is only sent once SetFileControlDescriptor has given the FCD a file name and
        /// record area to send. After FreeFileHandler the handle is zero, so this call is
        /// skipped. The record buffer from AllocRecordBuf is released here either way.
        /// </summary>
        ~ExternalFileHandler()
        {
            // Unload dll of file handler
            if (IntPtr.Zero != m_syshdl)
            {
                // Close File   
                if (null != m_fcd.fcd_flname)
                {
                    m_funcnum = 0x80FA;

                    CallFileSystem();
                }

               // Unload DLL which stores API of Extend File handler
                FreeLibrary(m_syshdl);

                m_syshdl = IntPtr.Zero;
            }

            if ( IntPtr.Zero != m_recad )
            {
                // finalizer is called by GC so memory should be released.
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(m_recad);
                m_recad = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Unloads the library without the closing handler call the finalizer would make.
        /// Afterwards m_syshdl is zero, so the finalizer sends nothing. m_sysfnc keeps its old
        /// address, so CallFileSystem must not be used until LoadFileHandler succeeds again. The
        /// record buffer from AllocRecordBuf stays until finalization.
        /// </summary>
        public void FreeFileHandler()
        {
            if ( IntPtr.Zero != m_syshdl )
            {
                // Unload DLL which stores API of Extend File handler
                FreeLibrary(m_syshdl);
                m_syshdl = IntPtr.Zero;
            }
        }

        /// <summary>
        /// AllocCoTaskMem returns uninitialized memory of recsize bytes and throws
        /// OutOfMemoryException when it cannot allocate. The pointer is also kept in m_recad so the
        /// finalizer can free it.
        /// </summary>
        public IntPtr AllocRecordBuf(int recsize)
        {
            m_recad = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(recsize);
            return m_recad;
        }

        /// <summary>
        /// Requires a successful LoadFileHandler and a prior SetFileControlDescriptor. Fresh
        /// buffers are built on every call. Only the FCD buffer is copied back afterwards, so
        /// changes the handler makes to the key block or the name buffer are dropped. The record
        /// area is passed by address and updated in place.
        /// </summary>
        public unsafe void CallFileSystem()
        {
            UInt16 keyglb_off = 0;
            UInt16 comp5 = 0;

            // kybllen is stored byte-reversed, so reversing it again gives the total key-block
            // size in host order. For example, one key with two components gives 14 + 16 + 20 = 50
            // bytes.
            if ( m_fcd.fcdorg == B5FCD.FCDIXD )
            {
                //Calc. Length of area for FCD & KEYDEF 
                SHORT_BINARY(m_fcd.zskeyglb.kybllen,
                    ref keyglb_off
                    );
            }
            UInt32 ldfclen = 0;

            INT_BINARY(m_fcd.fcdmaxl, ref ldfclen);

            byte[] bin_fcd;
            // For files that are not indexed, keyglb_off stays 0 and this array is empty. It is
            // only pinned in the indexed branch.
            byte[] bin_keyglb = null;

            int total_keybufsize;
            byte[] bin_filename;

            // F/F/F/F/(A)/(B)/(C) from COBOL Exit.

            // F FCD file control descripter for EFH
            bin_fcd = new byte[FCDLENGTH];

            // A' KEYDEF for index file. index area only.
            bin_keyglb = new byte[keyglb_off];

            // C file name's data form COBOL File Control.
            bin_filename = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes(m_fcd.fcd_flname);

            // ysetfcd stored the character count of the name. This replaces it with the byte count
            // of the encoded buffer actually passed as filename, and the two can differ when the
            // encoding uses several bytes per character.
            SHORT_BINARY((ushort)bin_filename.Length, ref m_fcd.fcdfnmln);
            

            // FCD
            m_fcd.yset_bin(bin_fcd);

            // The key block layout is the 14-byte header at offset 0, then one 16-byte item per
            // key, then every 10-byte component entry in key order. total_keybufsize is the
            // running write offset and ends equal to kybllen when the stored counts agree.
            if ( m_fcd.fcdorg == B5FCD.FCDIXD )
            {
                //KEYDEF 
                // Data to bin_keydef.
                //
                total_keybufsize = m_fcd.zskeyglb.yset_bin(bin_keyglb);

                // keycount is also stored byte-reversed, so it is reversed back before it bounds
                // the loops.
                UInt16 tmp_keycount = 0;
                SHORT_BINARY(m_fcd.zskeyglb.keycount, ref tmp_keycount);

                for (UInt16 initkeyitems = 0; initkeyitems < tmp_keycount; initkeyitems++)
                {
                    int offbase = total_keybufsize;
                    //
                    total_keybufsize +=
                        m_fcd.zskeyitm[initkeyitems].yset_bin(
                        bin_keyglb, offbase
                        );
                }

                // cmp_idx walks zscmpitm once across all keys, in the same key-then-component
                // order ysetfcd filled it in. Each key's compcont, reversed into comp5, says how
                // many consecutive entries belong to it. With counts 2 and 1, key 0 writes entries
                // 0 and 1, and key 1 writes entry 2.
                int cmp_idx = 0;
                for (UInt16 itemkeyitems = 0; itemkeyitems < tmp_keycount; itemkeyitems++)
                {
                    SHORT_BINARY(m_fcd.zskeyitm[itemkeyitems].compcont, ref comp5);

                    for (UInt16 cmp_keyitems = 0; cmp_keyitems < comp5; cmp_keyitems++)
                    {
                        int offbase = total_keybufsize;
                        total_keybufsize
                            += m_fcd.zscmpitm[cmp_idx].yset_bin(
                            bin_keyglb, offbase
                            );
                        cmp_idx++;
                    }
                }

            }

            // fixed では, 使用後のポインタ操作が不要なので, 常にオブジェクトへのポインタが有効
            if ( m_fcd.fcdorg == B5FCD.FCDIXD )
            {
                // fixed pins the four arrays for the duration of the native call. The record
                // pointer addresses fcd_recad.Block at its Offset, so the handler works on the
                // record storage directly. yget_bin then copies all 216 bytes back into m_fcd. The
                // uint result of JMP5CLEX is not read, so the outcome is known only through the
                // status bytes.
                fixed (byte* fcd = bin_fcd, keyglb = bin_keyglb, recad = &m_fcd.fcd_recad.Block[m_fcd.fcd_recad.Offset], filename = bin_filename)
                {
                    JMP5CLEX(
                        m_sysfnc,
                        this.m_funcnum,
                        fcd,
                        keyglb,
                        recad,
                        filename);

                    m_fcd.yget_bin(bin_fcd);
                }
            }
            else
            {
                // Same call without a key block; keydef goes out as null and only three arrays are
                // pinned.
                fixed (byte* fcd = bin_fcd, recad = &m_fcd.fcd_recad.Block[m_fcd.fcd_recad.Offset], filename = bin_filename)
                {
                    JMP5CLEX(
                        m_sysfnc,
                        this.m_funcnum,
                        fcd,
                        null,
                        recad,
                        filename);

                    m_fcd.yget_bin(bin_fcd);
                }
            }
        }
        #endregion Public Api

        #region Internal Api

        #region BINARY

        /// <summary>
        /// Swaps the two bytes, so 0x1234 becomes 0x3412. ysetbytes writes values in host order, so
        /// on a little-endian host a swapped field lands in the buffer most significant byte first.
        /// Applying the swap twice restores the value, which is how the getters read fields back.
        /// </summary>
        internal static void SHORT_BINARY(UInt16 s_binary, ref UInt16 comp5)
        {
            comp5 = (UInt16)((s_binary >> 8 & 0xFF) | (s_binary << 8 & 0xFF00));
        }

        /// <summary>
        /// Reverses the four bytes of a 32-bit value, so 0x12345678 becomes 0x78563412. Callers
        /// use it both to store values into the FCD and to read them back out through the
        /// properties.
        /// </summary>
        internal static void INT_BINARY(UInt32 l_binary, ref UInt32 comp5)
        {
            comp5 = (UInt32)(((l_binary >> 24) & 0xFF) | 
                    ((l_binary >> 8) & 0xFF00) |
                    ((l_binary << 8) & 0xFF0000) |
                    ((l_binary << 24) & 0xFF000000));
        }

        /// <summary>
        /// Reverses all eight bytes, so 0x0102030405060708 becomes 0x0807060504030201. Each shift
        /// moves one byte to its mirror position, and the mask keeps only that byte.
        /// </summary>
        internal static void LONG_BINARY(UInt64 l_binary, ref UInt64 comp5)
        {
            comp5 = (UInt64)(( l_binary >> 56 & 0xFF)
                | (l_binary >> 40 & 0xFF00)
                | (l_binary >> 24 & 0x00FF0000)
                | (l_binary >> 8 & 0x0000FF000000UL)
                | (l_binary << 8 & 0x000000FF00000000UL)
                | (l_binary << 24 & 0x00000000FF0000000000UL)
                | (l_binary << 40 & 0x0000000000FF000000000000UL)
                | (l_binary << 56 & 0xFF00000000000000UL)                );
        }

        #endregion BINARY

        #region YSET
        #region YSETBYTES
        /// <summary>
        /// Convert.ToByte throws OverflowException for a char above 255, so every single-byte field
        /// must stay within 0 to 255. Each overload returns its byte count, which callers add to
        /// their running offset to place the next field.
        /// </summary>
        internal static int ysetbytes(byte[] zatarget, int zatarget_offset, Char zasource)
        {
            byte tmp = Convert.ToByte(zasource);
            zatarget[zatarget_offset] = tmp;
            return 1;
        }

        /// <summary>
        /// Writes in host byte order with no swap. Fields that must be swapped are therefore held
        /// already swapped before they get here.
        /// </summary>
        internal static int ysetbytes(byte[] zatarget, int zatarget_offset, UInt16 zasource)
        {
            byte[] tmp = BitConverter.GetBytes(zasource);
            zatarget[zatarget_offset] = tmp[0];
            zatarget[zatarget_offset + 1] = tmp[1];
            return 2;
        }

        internal static int ysetbytes(byte[] zatarget, int zatarget_offset, UInt32 zasource)
        {
            byte[] tmp = BitConverter.GetBytes(zasource);
            zatarget[zatarget_offset] = tmp[0];
            zatarget[zatarget_offset + 1] = tmp[1];
            zatarget[zatarget_offset + 2] = tmp[2];
            zatarget[zatarget_offset + 3] = tmp[3];
            return 4;
        }

        /// <summary>
        /// Copies the eight bytes in host order. Throws IndexOutOfRangeException if the target has
        /// fewer than offset + 8 bytes.
        /// </summary>
        internal static int ysetbytes(byte[] zatarget, int zatarget_offset, UInt64 zasource)
        {
            byte[] tmp = BitConverter.GetBytes(zasource);
            for (int    allsetbyte = 0;
                        allsetbyte < sizeof(UInt64);
                        allsetbyte++)
            {
                zatarget[zatarget_offset + allsetbyte] = tmp[allsetbyte];
            }
            return 8;
        }
        #endregion YSETBYTES

        #region YGETBYTES
        /// <summary>
        /// Mirrors ysetbytes: reads in host order and returns the count consumed, so yget_bin stays
        /// aligned with the layout yset_bin wrote. The byte-to-char conversion here cannot fail.
        /// </summary>
        internal static int ygetbytes(byte[] zasource, int zasource_offset, ref Char zatarget)
        {
            Char tmp = Convert.ToChar(zasource[zasource_offset]);
            zatarget = tmp;
            return 1;
        }

        internal static int ygetbytes(byte[] zasource, int zasource_offset, ref UInt16 zatarget)
        {
            UInt16 tmp = BitConverter.ToUInt16(zasource, zasource_offset);
            zatarget = tmp;
            return 2;
        }

        internal static int ygetbytes(byte[] zasource, int zasource_offset, ref UInt32 zatarget)
        {
            UInt32 tmp = BitConverter.ToUInt32(zasource, zasource_offset);
            zatarget = tmp;
            return 4;
        }

        internal static int ygetbytes(byte[] zasource, int zasource_offset, ref UInt64 zatarget)
        {
            zatarget = BitConverter.ToUInt64(zasource, zasource_offset);
            return 8;
        }
        #endregion YGETBYTES

        #endregion YSET

        #endregion Internal Api

        #region FCD
        /// <summary>
        /// File Control Descriptor for PGR
        /// FCD : Data region for file access
        /// </summary>
        internal class B5FCD
        {
            #region Fields

            // FileIO Status code
            internal Char fcdfssth;
            /// <summary>
            /// The two status bytes come first in the serialized FCD. They are read after a call
            /// through FileStatusHigh, FileStatusLow and L5FCDFS.
            /// </summary>
            internal Char fcdfsstl;

            //Length of this area
            UInt16 fcdlen = 216;
            // FCD structure name FCDSBxxx
            Char fcdver = (Char)1;

            // Type of organization of files
            internal Char fcdorg;
            /// <summary>
            /// Zero is also the default char, so an organization code that ysetfcd does not
            /// recognize ends up as this value.
            /// </summary>
            const Char FCDLSEQ = (Char)0;
            internal const Char FCDSEQ = (Char)1;
            internal const Char FCDIXD = (Char)2;
            internal const Char FCDREL = (Char)3;

            // Access method
            Char fcdacc;
            /// <summary>
            /// ysetfcd keeps only this bit of the previous fcdacc before OR-ing in the bits for the
            /// access mode.
            /// </summary>
            const Char FCDACMSK = (char)0x80;
            const Char FCDACSEQ = (Char)0x00;
            const Char FCDACRAN = (Char)0x04;
            const Char FCDACDYN = (Char)0x08;

            // Open mode
            internal Char fcdopmod;
            const Char OPMODIN = (Char)0x00;
            const Char OPMODOT = (Char)0x01;
            const Char OPMODIO = (Char)0x02;
            const Char OPMODEX = (Char)0x03;

            // Record form
            Char fcdrecm;

            //int status format
            Char fcdflfmt;

            // Device check flag
            Char fcddevflg;

            // Lock operation 
            Char fcdlckact;

            //Compress setting
            Char fcdcmprs;

            //Block atribute
            Char fcdblksz;
            Char fcdixdch;
            Char fcdpercn;
            Char fcdblksz2;

            /* 拡張属性  */
            Char fcdflgs1;
            Char fcdflgs2;
            Char fcdmvsflg;
            Char fcdsttyp;
            internal Char fcdothf;

            /* 拡張属性  */
            Char fcdtrlog;
            Char fcdlktyp;
            Char fcdfsflg;
            Char fcdcnflg;
            Char fcdmiscflg;
            Char fcdcnfl2;
            internal Char fcdlock;
            Char fcdshr2;
            Char fcdixdbf;
            Char fcdintflg1;
            Char fcdintflg2;

            /* 
             * 排他属性 
             * */
            const Char FCDLT1O2 = (Char)0x80;
            const Char FCDLTSHR = (Char)0x40;
            const Char FCDLT2 = (Char)0x20;
            const Char FCDLTRUN = (Char)0x10;
            const Char FCDLTNFS = (Char)0x08;
            const Char FCDLTHNS = (Char)0x04;
            const Char FCDLTRSV = (Char)0x03;

            /* 
             * Lock mode 
             * File lock bahavior
             * */

            // FCDLKAUT 
            // FCDLKMUL 
            const Char FCDLKMSK = (Char)'x';
            /// <summary>
            /// FCDLKMSK is the character 'x', value 0x78, so ysetfcd keeps only bits 0x08 to 0x40
            /// of the old fcdlock. It drops FCDLKEXC, FCDLKAUT, FCDLKMAN and FCDLKMUL before adding
            /// the bits for the new lock mode.
            /// </summary>
            const Char FCDLKNON = (Char)0;
            internal const Char FCDLKEXC = (Char)1;
            const Char FCDLKAUT = (Char)2;
            const Char FCDLKMAN = (Char)4;
            const Char FCDLKRTL = (Char)8;
            const Char FCDLKSKP = (Char)0x10;
            const Char FCDLKRTO = (Char)0x20;
            const Char FCDLKWRL = (Char)0x40;
            const Char FCDLKMUL = (Char)0x80;

            /* on ERRORによる拡張属性 */
            const Char FCDFSTRN = (char)0x80;
            const Char FCDFSRSV = (char)0x7F;

            /* 
             * Open Mode
             * File Open Type (Open Mode)
             * */
            const Char FCDOTMSK = (Char)0x07;

            /// <summary>
            /// ysetfcd keeps only the low three bits (FCDOTMSK) of fcdothf and adds FCDOTEXT when
            /// the file flag has bit 0x02 set. The Add methods supply FCDOTOTO, FCDOTIOE and
            /// FCDOTOIN.
            /// </summary>
            const Char FCDOTEXT = (Char)0x10;
            internal const Char FCDOTOIN = (Char)0x80;
            internal const Char FCDOTOTO = (Char)0x20;
            internal const Char FCDOTIOE = (Char)0x40;

            /* 出力接続 */
            const Char FCDST85 = (char)0x80;
            const Char FCDSTSP = (Char)0x40;
            const Char FCDSTST = (Char)0x20;
            const Char FCDSTEX = (Char)0x10;
            const Char FCDSTQQ = (Char)0x08;
            const Char FCDSTTB = (Char)0x04;
            const Char FCDSTNL = (Char)0x02;
            const Char FCDSTRV = (Char)0x01;

            /* ファイル定義フラグ */
            const Char FCDFLDEF = (Char)0x00;
            const Char FCDFLCIS = (Char)0x01;
            const Char FCDFLID3 = (Char)0x03;
            const Char FCDFLID4 = (Char)0x04;
            const Char FCDFLBTA = (Char)0x05;	/* BTAM */
            const Char FCDFLBT = (Char)0x06;      /* BT */
            const Char FCDFLID8 = (Char)0x08;
            const Char FCDFLMPR = (Char)0x0b;	/* MPR */
            const Char FCDFLHEP = (Char)0x0e;	/* HEPM */
            const Char FCDFLES = (Char)0x0f;	/* ES/1000 */

            /* レコード形式 */
            const Char FCDRCFIX = (Char)0x00;
            const Char FCDRCVAR = (Char)0x01;

            /* 圧縮オプション */
            const Char FCDCPNON = (Char)0x00;

            /* ディスク属性フラグ */
            const Char FCDRDSTK = (Char)0x20;

            /* トレースフラグ */
            const Char FCDTRACE = (Char)0x02;

            /* プログラム名なしフラグ */
            const Char FCDPGMFL = (Char)0x01;

            /* ブロック属性 */
            const Char FCDBL512 = (Char)0x01;
            const Char FCDBL1K = (Char)0x02;
            const Char FCDBL4K = (Char)0x04;

            /* 拡張属性 */
            const Char FCDTROSI = (Char)0x80;
            const Char FCDTRRSM = (Char)0x20;
            const Char FCDTREXP = (Char)0x10;
            const Char FCDTRFSR = (Char)0x02;
            const Char FCDTRSUP = (Char)0x01;

            const Char FCDOTRTM = (Char)0x02;

            const Char FCDOTSTU = (Char)0x01;

            /* CANCEL 時オートロック動作フラグ */
            const Char FCDCNWTH = (Char)0x80;
            const Char FCDCNREL = (Char)0x40;
            const Char FCDCNREC = (Char)0x20;
            const Char FCDCNCRL = (Char)0x10;
            const Char FCDCNRSV = (Char)0x0c;
            const Char FCDCNCAL = (Char)0x02;
            const Char FCDCNIGN = (Char)0x01;

            /* FCDFDEF拡張フラグ */
            const Char FCDFDREC = (Char)0x80;
            const Char FCDFDRSV = (Char)0x7c;

            /* 外部DLL連携用拡張属性 */
            const Char FCDCBEXT = (Char)0x02;
            const Char FCBCBLCK = (Char)0x01;

            // その他

            /* 編集文字フラグ2 */
            const Char FCDC2EBC = (Char)0x80;
            const Char FCDC2AFT = (Char)0x40;
            const Char FCDC2BEF = (Char)0x20;
            const Char FCDC2ADV = (Char)0x10;
            const Char FCDC2MIN = (Char)0x08;
            const Char FCDC2RSV = (Char)0x07;

            /* Filler & others */
            private Char[] filler1 = new Char[15];
            /* FCDNLSID～この間はAI/BIフィールド */
            UInt16 fcdnlsid;
            UInt16 fcdfsid;
            UInt16 fcdrtyop;
            internal UInt16 fcdfnmln;
            internal UInt16 fcdidxnmln;
            UInt16 fcdrtycnt;
            internal UInt16 fcdkeyid;
            internal UInt16 fcdlncnt;

            internal Char fcdusefl;
            internal Char fcdgivefl;

            /// <summary>
            /// The filler arrays of 15, 20 and 24 chars are written one byte each. They start as
            /// zero and change only when the handler writes into them, since yget_bin copies them
            /// back too.
            /// </summary>
            private Char[] filler2 = new Char[20];

            /* FCDFSTRN～この間はEXTFHへの戻り値 */

            internal UInt16 fcdkeyln;
            /// <summary>
            /// fcdrecl, fcdminl and fcdmaxl are held byte-reversed by INT_BINARY. Read them through
            /// the reversing properties, not directly.
            /// </summary>
            internal UInt32 fcdrecl;
            UInt32 fcdminl;
            internal UInt32 fcdmaxl;
            UInt32 fcdsess;

            private Char[] filler3 = new Char[24];
            /* GS2 */
            UInt64 fcdrelof;
            /* 非サポート */
            UInt64 fcdmaxr;
            /// <summary>
            /// Held byte-reversed by LONG_BINARY and exposed through RelativeNumber.
            /// </summary>
            internal UInt64 fcdrelky;
            /* ここ迄はEXTFH拡張 中 */

            /* 下位の動的結合
             * 　　　サポートしない
             *      Not Support
             *     region that EIS application should substitute without influence,  
             * */

            UInt64 fcdhandl;

            // fcdrecad should be placed this order
            UInt64 fcdrecad;
            /// <summary>
            /// fcdrecad and the address fields that follow are serialized as they stand. Nothing in
            /// this class assigns them, so they go out as zero unless an earlier call returned
            /// other values through yget_bin.
            /// </summary>
            UInt64 fcdfnmad;
            UInt64 fcdidxnmad;
            UInt64 fcdkydef;
            UInt64 fcdcolsq;
            UInt64 fcdfdefad;

            UInt64 fcddfsrtad;

            /// <summary>
            /// Neither of these is part of the 216 bytes; CallFileSystem passes them as separate
            /// pointers. A null fcd_flname also makes the finalizer skip its closing call.
            /// </summary>
            internal String fcd_flname;
            internal COBOLData fcd_recad;

            /// <summary>
            /// Built only for indexed files. zskeyitm holds one entry per key, and zscmpitm holds
            /// one entry per key component across all keys.
            /// </summary>
            internal B5KEYDEF.B5KGLB zskeyglb;
            internal B5KEYDEF.B5KEYITM[] zskeyitm;
            internal B5KEYDEF.B5CMPITM[] zscmpitm;
            #endregion Fields

            #region B5FCD Ctr/Dtr
            internal B5FCD()
            {
                return;
            }
            #endregion B5FCD Ctr/Dtr

            #region Other Funcs
            /// <summary>
            /// Returns 0 whenever the high byte is '0', whatever the low byte holds. Otherwise the
            /// result combines both bytes: status '2' and '3' give 0x3233, which is 12851.
            /// </summary>
            internal UInt32 L5FCDFS()
            {
                if (fcdfssth == '0')
                {
                    return 0;
                }
                return (UInt32)(fcdfssth << 8 | fcdfsstl);
            }
            #endregion Other Funcs

            #region YSET
            /// <summary>
            /// Fills the FCD from the FMB1cm in this order: organization (with key tables for
            /// indexed files), access mode, lock mode, open flags, record lengths and format, file
            /// name, then record area. Fields not named here keep their previous values.
            /// </summary>
            internal void ysetfcd(RCB zarcba, FMB1cm zafmb1cm)
            {
                char tmp = '\0';

                // The upper six bits select the organization, and the low two are masked off. Bit
                // 0x02 is read separately below as the optional-file flag, so 0x62 gives 0x60,
                // indexed, and also sets FCDOTEXT. Unlisted codes leave tmp at '\0'.
                int rolda = (char)zafmb1cm.fm2flag1 & 0xfc;

                switch (rolda)
                {
                    /* 索引順ファイル */
                    case 0x60:
                        tmp = FCDIXD;

                        // KEYDEF
                        zskeyglb = new B5KEYDEF.B5KGLB();
                        zskeyglb.ysetkey(zafmb1cm);
                        // One key item per key (the alternates plus the prime key) and one
                        // component entry per component in total. Calling ysetkey on zskeyitm[i]
                        // works because an array element of struct type is a variable, so the call
                        // changes the stored element rather than a copy.
                        zskeyitm = new B5KEYDEF.B5KEYITM[((FWAvk)zafmb1cm.fm1fwa).fwkaltkn + 1];
                        zscmpitm = new B5KEYDEF.B5CMPITM[(UInt32)((IndexedFile)zafmb1cm).fk2skeyn];

                        // A running index over zscmpitm, so the components of key 1 follow those
                        // of key 0. CallFileSystem and B5KEYITM.compoffs both assume that order.
                        int tmpcmpkey = 0;
                        for (UInt16 initkeyitems = 0; initkeyitems <= ((FWAvk)zafmb1cm.fm1fwa).fwkaltkn; initkeyitems++)
                        {
                            zskeyitm[initkeyitems].ysetkey(zafmb1cm, initkeyitems);

                            for (UInt16 cmp_keyitems = 0;
                                cmp_keyitems
                                    < ((FWAvk)zafmb1cm.fm1fwa).fwaacbx[initkeyitems].axrkyinf.fk1sknum;
                                cmp_keyitems++)
                            {
                                zscmpitm[tmpcmpkey].ysetkey(zafmb1cm, initkeyitems, cmp_keyitems);
                                tmpcmpkey++;
                            }
                        }
                        break;
                    /* Relative file 相対ファイル */
                    case 0x50:
                        tmp = FCDREL;
                        break;
                    /* Sequntial file 順編成ファイル */
                    case 0x40:
                        tmp = FCDSEQ;
                        break;
                    /* Line SEQ 行順 */
                    case 0x0c:
                        tmp = FCDLSEQ;
                        break;
                }
                fcdorg = tmp;

                // Keeps bit 0x80 of the old value and adds 0x00, 0x04 or 0x08 for fm2acmod 1, 2 or
                // 3. Any other mode leaves only the preserved bit, which reads the same as
                // sequential.
                tmp = (Char)(fcdacc & FCDACMSK);
                switch (zafmb1cm.fm2acmod)
                {
                    case 1:
                        /* 順アクセス 
                         * FCDACSEQ = (Char)0x00;
                         * */
                        tmp = (Char)(tmp | (Char)FCDACSEQ);
                        break;
                    case 2:
                        /* ランダムアクセス 
                         * FCDACRAN = (Char)0x04;
                         * */
                        tmp = (Char)(tmp | (Char)FCDACRAN);
                        break;
                    case 3:
                        /* ダイナミックアクセス
                         * FCDACDYN = (Char)0x08;
                         * */
                        tmp = (Char)(tmp | (Char)FCDACDYN);
                        break;
                }
                fcdacc = tmp;

                // fm2lkmod 0 adds nothing, 1 adds FCDLKAUT (2), 2 adds FCDLKEXC (1), and 3 adds
                // FCDLKMUL with FCDLKMAN (0x84). Other values leave only the masked old bits.
                tmp = (Char)(fcdlock & FCDLKMSK);
                switch (zafmb1cm.fm2lkmod)
                {
                    case 0:
                        /* 無指定 
                         * FCDLKNON = (Char)0;
                         * */
                        tmp = (Char)(tmp | (Char)FCDLKNON);
                        break;
                    case 1:
                        /* EXCLUSIVE 
                         * FCDLKAUT = (Char)2;
                         * */
                        tmp = (Char)(tmp | FCDLKAUT);
                        break;
                    case 3:
                        /* FCDLKMUL = (Char)0x80;
                         * FCDLKMAN = (Char)4;
                         * */
                        tmp = (Char)(tmp | FCDLKMUL | FCDLKMAN);
                        break;
                    case 2:
                        /*
                         * FCDLKEXC = (Char)1;
                         */
                        tmp = (Char)(tmp | (Char)FCDLKEXC);
                        break;
                }
                fcdlock = tmp;

                /* OPEN mode */
                tmp = (Char)(fcdothf & FCDOTMSK);

                /* optional files setting FCDOTEXT = (Char)0x10; */
                if ((zafmb1cm.fm2flag1 & 0x02) == 0x02)
                {
                    tmp = (Char)(tmp | (Char)FCDOTEXT);
                }

                // OR-ed rather than assigned, so bits set earlier by the Add methods survive
                // another call to this method.
                fcdothf |= tmp;

                // Stored byte-reversed, so an fm2maxrl of 80 is held as 0x50000000. The minimum
                // length below is treated the same way.
                INT_BINARY((UInt32)zafmb1cm.fm2maxrl, ref fcdmaxl);

                // The record format byte becomes 1 when fm2flag2 has bit 0x08 set and 0 otherwise,
                // the values of FCDRCVAR and FCDRCFIX.
                tmp = (Char)((0 != (zafmb1cm.fm2flag2 & 0x08)) ? 0x01 : '\0');

                fcdrecm = tmp;

                INT_BINARY((UInt32)zafmb1cm.fm2minrl, ref fcdminl);

                /* FCD-FLNAME */
                String flname = new String(' ', 1024);
                // The low four bits of the first ACBX entry's axrfiinf select the source. 0 looks
                // the file id up through JMP1GENV, and 1, 3 and 4 use the file id as written. Any
                // other value keeps the default of 1024 spaces.
                switch (zafmb1cm.fm1fwa.fwaacbx[0].axrfiinf & 0x0f)
                {
                    case 0:
                        /* 環境変数編集 */
                        flname = COBOLEnvironment.JMP1GENV(zarcba.RCBWPCBA,
                            zafmb1cm.fm1fwa.fwaacbx[0].axrfmba.fm1fwa.fwaflid, 
                            1
                            );
                        break;
                    case 1:
                    /* P_TEMP	*/
                    case 3:
                    /* P_TEMP_DIR */
                    case 4:
                        /* P_TEMP_DIRECT */
                        flname = zafmb1cm.fm1fwa.fwaflid;
                        break;
                }

                // The string is cut to the length yschcnm returns, then passed by reference to
                // ymkflnm, which may replace it. Only the final string is stored.
                int flnamelen = (int)JMP5VIOSC.yschcnm(flname, (Int16)flname.Length, 1);
                flname = flname.Substring(0, flnamelen);

                
                JMP5VIOSC.ymkflnm(ref flname);

                fcd_flname = flname;

                // This character count is replaced by the encoded byte count in CallFileSystem
                // before it is sent.
                SHORT_BINARY((UInt16)flname.Length, ref fcdfnmln);

                // record area.
                fcd_recad = zafmb1cm.fm1record;

                return;
            }

            /// <summary>
            /// The order of these calls, not the field declarations, defines the byte layout sent
            /// to the handler. fcdkeyln, for example, is written before filler2 though declared
            /// after it. Numbers are written as held, so swapped fields stay swapped in the buffer.
            /// yget_bin must keep exactly this order.
            /// </summary>
            internal void yset_bin(byte[] bin_fcd)
            {
                int total_ysetbytes = 0;

                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdfssth);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdfsstl);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdlen);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdver);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdorg);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdacc);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdopmod);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdrecm);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdflfmt);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcddevflg);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdlckact);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdcmprs);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdblksz);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdixdch);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdpercn);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdblksz2);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdflgs1);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdflgs2);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdmvsflg);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdsttyp);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdothf);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdtrlog);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdlktyp);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdfsflg);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdcnflg);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdmiscflg);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdcnfl2);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdlock);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdshr2);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdixdbf);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdintflg1);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdintflg2);
                for (int i = 0; i < filler1.Length; i++)
                {
                    total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, filler1[i]);
                }
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdnlsid);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdfsid);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdrtyop);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdfnmln);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdidxnmln);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdrtycnt);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdkeyid);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdlncnt);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdusefl);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdgivefl);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdkeyln);
                for (int i = 0; i < filler2.Length; i++)
                {
                    total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, filler2[i]);
                }
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdrecl);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdminl);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdmaxl);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdsess);
                for (int i = 0; i < filler3.Length; i++)
                {
                    total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, filler3[i]);
                }
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdrelof);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdmaxr);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdrelky);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdhandl);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdrecad);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdfnmad);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdidxnmad);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdkydef);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdcolsq);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcdfdefad);
                total_ysetbytes += ysetbytes(bin_fcd, total_ysetbytes, fcddfsrtad);
            }

            /// <summary>
            /// Every field is replaced from the handler's bytes, including fcdlen, fcdver, fcdorg
            /// and the fillers. After a call the descriptor reflects exactly what the handler left
            /// in the buffer.
            /// </summary>
            internal void yget_bin(byte[] bin_fcd)
            {
                int total_ygetbytes = 0;

                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdfssth);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdfsstl);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdlen);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdver);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdorg);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdacc);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdopmod);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdrecm);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdflfmt);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcddevflg);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdlckact);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdcmprs);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdblksz);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdixdch);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdpercn);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdblksz2);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdflgs1);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdflgs2);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdmvsflg);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdsttyp);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdothf);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdtrlog);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdlktyp);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdfsflg);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdcnflg);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdmiscflg);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdcnfl2);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdlock);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdshr2);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdixdbf);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdintflg1);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdintflg2);
                for (int i = 0; i < filler1.Length; i++)
                {
                    total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref filler1[i]);
                }
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdnlsid);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdfsid);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdrtyop);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdfnmln);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdidxnmln);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdrtycnt);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdkeyid);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdlncnt);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdusefl);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdgivefl);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdkeyln);
                for (int i = 0; i < filler2.Length; i++)
                {
                    total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref filler2[i]);
                }
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdrecl);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdminl);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdmaxl);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdsess);
                for (int i = 0; i < filler3.Length; i++)
                {
                    total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref filler3[i]);
                }
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdrelof);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdmaxr);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdrelky);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdhandl);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdrecad);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdfnmad);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdidxnmad);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdkydef);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdcolsq);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcdfdefad);
                total_ygetbytes += ygetbytes(bin_fcd, total_ygetbytes, ref fcddfsrtad);
            }

            #endregion YSET
        }
        #endregion FCD

        #region KeyDefinition

        /// <summary>
        /// A container for the three key-block record layouts and their fixed sizes. CallFileSystem
        /// chains their yset_bin outputs into one buffer.
        /// </summary>
        internal sealed class B5KEYDEF
        {
            #region Internal Fixed Defintion Fields
            // 実際にコーディングされたサイズではなく, アライメントされたサイズを
            // 計算するのが正解だが, 自明であるので, あえて実際のバッファサイズ値を計
            // 算している。
            private const int B5KGLB_SIZE = 14;
            /// <summary>
            /// These sizes must equal the bytes each yset_bin writes: header 2+4+2+4+2 = 14, key
            /// item 2+2+1+1+1+1+4+4 = 16, and component 1+1+4+4 = 10. kybllen and compoffs are
            /// computed from them.
            /// </summary>
            private const int B5KEYITM_SIZE = 16; // 15 + 1 as filler
            private const int B5COMPKEY_SIZE = 10;
            #endregion Internal Fixed Defintion Fields

            #region Internal Classes
            internal struct B5KGLB
            {
                #region Fields
                internal UInt16 kybllen;
                UInt32
                    filler1;
                internal UInt16 keycount;
                UInt32 filler2;
                UInt16 filler22;
                #endregion Fields
                #region YSET
                /// <summary>
                /// With one alternate key and three components in total, kybllen = 14 + 16*2 + 10*3
                /// = 76 and keycount = 2. Both are stored byte-reversed.
                /// </summary>
                internal void ysetkey(FMB1cm zafmb1cm)
                {
                    filler1 = 0;
                    filler2 = 0;
                    filler22 = 0;

                    ExternalFileHandler.SHORT_BINARY(
                        (UInt16)((UInt16)B5KGLB_SIZE
                            + ((UInt16)B5KEYITM_SIZE)
                                * (((IndexedFile)zafmb1cm).fk2altkn + 1)
                            + ((UInt16)B5COMPKEY_SIZE)
                                * ((IndexedFile)zafmb1cm).fk2skeyn),
                        ref kybllen
                    );

                    ExternalFileHandler.SHORT_BINARY(
                        (UInt16)(1 + ((IndexedFile)zafmb1cm).fk2altkn),
                        ref keycount
                    );

                }

                /// <summary>
                /// Writes the 14 header bytes at offset 0 and returns 14, which is where the first
                /// key item goes.
                /// </summary>
                internal int yset_bin(byte[] bin_keyglb)
                {
                    Int32 total_ysetbytes = 0;

                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyglb, total_ysetbytes, kybllen);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyglb, total_ysetbytes, filler1);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyglb, total_ysetbytes, keycount);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyglb, total_ysetbytes, filler2);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyglb, total_ysetbytes, filler22);
                    return total_ysetbytes;
                }
                #endregion YSET
            }

            internal struct B5KEYITM
            {
                #region Fields
                internal UInt16 compcont;
                UInt16 compoffs;
                Char keyflag;
                Char keycmp;
                Char keyignor;
                Char filler1;
                UInt32 filler2;
                UInt32 filler3;
                #endregion Fields
                #region B1KEYDEF Flags and Constants
                const Char KEYFLRSV = (Char)0x80;
                const Char KEYDUP = (Char)0x40;
                const Char KEYPRIM = (Char)0x10;
                const Char KEYIGNOR = (Char)0x01;
                /* キーwの照合順序	*/
                const Char KEYCMNUL = (Char)0x08;
                const Char KEYCMSPC = (Char)0x04;
                const Char KEYCMLED = (Char)0x02;
                const Char KEYCMDUP = (Char)0x01;
                #endregion B1KEYDEF Flags and Constants
                #region YSET
                /// <summary>
                /// compoffs is the byte offset from the start of the key block to this key's first
                /// component entry. It counts the header, all key items, then 10 bytes for each
                /// component of every earlier key. With two keys of 2 and 1 components, key 0 gets
                /// 14 + 32 = 46 and key 1 gets 46 + 20 = 66.
                /// </summary>
                internal void ysetkey(FMB1cm zafmb1cm, ushort zanowkey)
                {
                    keycmp = '\0';
                    keyignor = '\0';
                    filler1 = '\0';
                    filler2 = 0;
                    filler3 = 0;
                    UInt32 tmpkey = zanowkey;
                    IndexedFile.fk1kyinf init_axrkyinf =
                        ((FWAvk)zafmb1cm.fm1fwa)
                        .fwaacbx[tmpkey]
                        .axrkyinf;

                    SHORT_BINARY((ushort)init_axrkyinf.fk1sknum, ref compcont);

                    UInt16 BEGIN_ZCMPKEY = (UInt16)((UInt16)B5KEYITM_SIZE
                        * (((IndexedFile)zafmb1cm).fk2altkn + 1));

                    UInt16 OFFSET_IN_ZCMPKEY = 0;
                    for (UInt32 init_cmpkey = 0;
                        init_cmpkey < tmpkey; init_cmpkey++)
                    {
                        OFFSET_IN_ZCMPKEY
                            += (UInt16)(((FWAvk)zafmb1cm.fm1fwa)
                                        .fwaacbx[init_cmpkey]
                                        .axrkyinf.fk1sknum * B5COMPKEY_SIZE);
                    }

                    SHORT_BINARY((ushort)( B5KGLB_SIZE
                        + BEGIN_ZCMPKEY + OFFSET_IN_ZCMPKEY),
                                    ref compoffs);
                    // KEYDUP is set when the key flag has bit 0x80. Key 0 is always the one marked
                    // KEYPRIM.
                    keyflag = '\0';
                    if ((init_axrkyinf.fk1flag & 0x80) == 0x80)
                        keyflag = (Char)(keyflag | KEYDUP);

                    if (tmpkey == 0)
                    {
                        keyflag = (Char)(keyflag | KEYPRIM);
                    };
                }

                /// <summary>
                /// Writes 16 bytes starting at offbase and returns 16, which the caller adds to its
                /// running offset.
                /// </summary>
                internal int yset_bin(byte[] bin_keyitm, int offbase)
                {
                    Int32 total_ysetbytes = 0;

                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyitm,
                            total_ysetbytes + offbase, compcont);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyitm,
                            total_ysetbytes + offbase, compoffs);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyitm,
                            total_ysetbytes + offbase, keyflag);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyitm,
                            total_ysetbytes + offbase, keycmp);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyitm,
                            total_ysetbytes + offbase, keyignor);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyitm,
                            total_ysetbytes + offbase, filler1);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyitm,
                            total_ysetbytes + offbase, filler2);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_keyitm,
                            total_ysetbytes + offbase, filler3);

                    return total_ysetbytes;
                }
                #endregion YSET
            }


            /// <summary>
            /// One key component: flag byte, type byte, then its offset in the record and its size,
            /// both held byte-reversed.
            /// </summary>
            internal struct B5CMPITM
            {
                Char compflg;
                Char comptype;
                UInt32 comproff;
                UInt32 compsiz;

                const Char CMPDUP = (Char)0x80;
                const Char CMPDES = (Char)0x40;
                const Char CMPNUM = (Char)0x80;
                const Char CMPSIGN = (Char)0x40;
                const Char CMPNDISP = (Char)0x20;
                const Char CMPFLOAT = (Char)0x10;
                const Char CMPBIN = (Char)0x00;
                const Char CMPPACK = (Char)0x01;
                const Char CMPCMPX = (Char)0x02;
                const Char CMPCMP5 = (Char)0x03;
                const Char CMPTRL = (Char)0x00;
                const Char CMPTRLSP = (Char)0x01;
                const Char CMPLED = (Char)0x02;
                const Char CMPLEDSP = (Char)0x03;
                const Char CMPCOLA = (Char)0x01;
                const Char CMPFLTS = (Char)0x04;
                const Char CMPFLTL = (Char)0x08;

                #region YSET
                /// <summary>
                /// compflg copies the duplicate flag of the owning key, so every component of such
                /// a key carries CMPDUP.
                /// </summary>
                public void ysetkey(FMB1cm zafmb1cm,
                    UInt16 zanowkey, UInt16 zanowitm
                    )
                {
                    Char tmp;
                    Int32 tmpkey = zanowkey;

                    // 逆引きの燃費が気になる行為だが, 本来の論理にコードを戻す。
                    IndexedFile.fk1kyinf init_axrkyinf =
                        ((FWAvk)zafmb1cm.fm1fwa).fwaacbx[tmpkey].axrkyinf;
                    IndexedFile.fk1skinf init_axrsklst =
                        ((FWAvk)zafmb1cm.fm1fwa).fwaacbx[tmpkey].axrsklst[zanowitm];

                    compflg = '\0';
                    if ((init_axrkyinf.fk1flag & 0x80) == 0x80)
                        compflg = (Char)(compflg | CMPDUP);

                    tmp = '\0';

                    if ((init_axrsklst.fk1skflg & 0x80) == 0x80)
                    {
                        tmp = (Char)(tmp | CMPDES);
                    }

                    // Atb 0x02 gives CMPNUM|CMPNDISP (0xA0), 0x01 gives 0xA3, and 0x08 gives 0xA1,
                    // each plus CMPDES if set. 0x84 and unlisted codes add nothing beyond the
                    // descending bit.
                    switch (init_axrsklst.fk1skatb)
                    {
                        case 0x02:
                            tmp = (Char)(tmp | CMPNUM | CMPNDISP);
                            break;
                        case 0x01:
                            tmp = (Char)(tmp | CMPNUM | CMPNDISP | 0x03);
                            break;
                        case 0x08:
                            tmp = (Char)(tmp | CMPNUM | CMPNDISP | 0x01);
                            break;
                        // CMPNUM is added. If the descending bit is set, the low bits come from
                        // the component flag bits 0x20 and 0x40: both give 0x03, 0x20 alone gives
                        // 0x01, 0x40 alone gives 0x02, and neither gives 0. Without the descending
                        // bit only CMPNUM stays, and OR-ing 0x80 leaves it unchanged.
                        case 0x0c:
                            tmp = (Char)(tmp | CMPNUM);
                            if ((tmp & CMPDES) == CMPDES)
                            {
                                if ((init_axrsklst.fk1skflg & CMPNDISP) == CMPNDISP)
                                {
                                    if ((init_axrsklst.fk1skflg & CMPDES) == CMPDES)
                                        tmp = (Char)(tmp | CMPCMP5);
                                    else
                                        tmp = (Char)(tmp | CMPPACK);
                                }
                                else
                                {
                                    if ((init_axrsklst.fk1skflg & CMPDES) == CMPDES)
                                        tmp = (Char)(tmp | CMPCMPX);
                                    else
                                        tmp = (Char)(tmp | 0x0);
                                }
                            }
                            else
                            {
                                tmp = (Char)(tmp | 0x80);
                            }
                            break;
                        case 0x84:
                            break;
                    }

                    comptype = tmp;

                    // Both values are held byte-reversed, so an offset of 4 is stored as
                    // 0x04000000.
                    INT_BINARY((UInt32)init_axrsklst.fk1skeyd, ref comproff);
                    INT_BINARY(init_axrsklst.fk1sklen, ref compsiz);
                }

                /// <summary>
                /// Writes 10 bytes starting at offbase and returns 10, matching B5COMPKEY_SIZE.
                /// </summary>
                internal int yset_bin(byte[] bin_cmpitm, int offbase)
                {
                    Int32 total_ysetbytes = 0;
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_cmpitm,
                            total_ysetbytes + offbase, compflg);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_cmpitm,
                            total_ysetbytes + offbase, comptype);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_cmpitm,
                            total_ysetbytes + offbase, comproff);
                    total_ysetbytes
                        += ExternalFileHandler.ysetbytes(bin_cmpitm,
                            total_ysetbytes + offbase, compsiz);
                    return total_ysetbytes;
                }
                #endregion YSET
            }
            #endregion Internal Classes
        }
        #endregion KeyDefinition
    }
}
