/*
 * MiddleFrame gives the runtime's file layer managed entry points to a native file manager reached
 * through NativeFrame, together with the numeric codes and bit flags used in its request and
 * response messages. Each wrapper converts managed arguments to pointers, by pinning arrays with
 * fixed or by copying out-values through locals, calls the matching NativeFrame function and hands
 * back its raw result. Most operations come in a 32-bit overload taking a uint session handle and
 * a 64-bit overload taking a ulong. The build and scan helpers receive no message buffer, so they
 * work on message state the native side keeps from the earlier InitReqMsgBuild or InitMsgScan
 * call. VWA is a per-operation work area that owns the request buffer and the native session
 * handle, and its finalizer asks JMP5VIOS to close a session that is still open.
 */
using System;
using Pelvitia.COBOL.Runtime.IO.FileControl;

namespace Pelvitia.COBOL.Runtime.IO.FileSystem

{
    /// <summary>
    /// work class for file manager request/response
    /// messages. Provides methods to initialize,build,scan
    /// and finalize messages.
    /// </summary>
    public sealed class MiddleFrame
    {
        /// <summary>
        /// Holds no state of its own; every other member of the class is static or const.
        /// </summary>
        public MiddleFrame()
        {
        }

        /// <summary>
        /// message types
        /// </summary>
        internal const byte FMMT_REQ_MSG = (byte)1;
        /// <summary>
        /// Request and response message types are distinct byte values 1 and 2.
        /// </summary>
        internal const byte FMMT_RESP_MSG = (byte)2;

        /// <summary>
        /// parameter types
        /// </summary>
        internal const int FM_REQ_FUNC_CODE = (int)0;
        /// <summary>
        /// Parameter type codes start with the request function code at 0 and continue with
        /// response and file attribute codes.
        /// </summary>
        internal const int FM_ERROR_RESP_CODE = (int)1;
        internal const int FM_INFO_RESP_CODE = (int)2;
        internal const int FM_ORGANIZATION = (int)3;
        internal const int FM_FILE_HANDLE = (int)5;
        internal const int FM_USER_FILE_NAME = (int)6;
        internal const int FM_COMP_FILE_NAME = (int)7;
        internal const int FM_SYS_FILE_NUMBER = (int)8;
        internal const int FM_MIN_REC_LENGTH = (int)9;
        internal const int FM_MAX_REC_LENGTH = (int)10;
        internal const int FM_MIN_BKSZ_IN_CHARS = (int)11;
        internal const int FM_MAX_BKSZ_IN_CHARS = (int)12;
        internal const int FM_MIN_BKSZ_IN_RECS = (int)13;
        internal const int FM_MAX_BKSZ_IN_RECS = (int)14;
        internal const int FM_NUM_IO_AREAS = (int)15;
        internal const int FM_REC_DELIMITER = (int)16;
        internal const int FM_POSITION = (int)17;
        internal const int FM_KEY_DESCRIPTION = (int)18;
        internal const int FM_CODE_SET = (int)19;
        internal const int FM_COLLATING_SEQ = (int)20;
        internal const int FM_CLOSE_FLAGS = (int)21;
        internal const int FM_OPEN_FLAGS = (int)22;
        internal const int FM_CAPABILITY_FLAGS = (int)23;
        internal const int FM_POSITION_FLAGS = (int)24;
        internal const int FM_READ_FLAGS = (int)25;
        internal const int FM_WRITE_FLAGS = (int)26;
        internal const int FM_ADV_FLAGS = (int)27;
        internal const int FM_DELETE_FLAGS = (int)28;
        internal const int FM_REWRITE_FLAGS = (int)29;
        internal const int FM_REC_LENGTH = (int)30;
        internal const int FM_REC_NUMBER = (int)31;
        internal const int FM_KEY_VALUE = (int)32;
        internal const int FM_COUNT_OF_RECORDS = (int)33;
        internal const int FM_VERS_NUMBER = (int)34;
        internal const int FM_SESSION_FLAGS = (int)35;
        internal const int FM_KEY_CONTENTS = (int)36;
        internal const int FM_REC_CONTENTS = (int)37;
        internal const int FM_PAD_CHAR = (int)40;
        internal const int FM_CF_BLOCKING_BUFFERS = (int)41;
        internal const int FM_CF_BLOCK_SIZE = (int)42;
        internal const int FM_CF_RECORD_DELIMITER = (int)43;
        internal const int FM_CF_TAB_STOP_POSITIONS = (int)44;
        internal const int FM_CF_ALLOCATION_INC = (int)45;
        internal const int FM_CF_DATA_COMPRESSION = (int)46;
        internal const int FM_CF_KEY_COMPRESSION = (int)47;
        internal const int FM_CF_RECOVERY_OPTIONS = (int)48;
        internal const int FM_CF_PRINTER_COLUMNS = (int)49;
        internal const int FM_CF_PRINTER_LINES = (int)50;
        internal const int FM_CF_PRINTER_WRAP_COLUMN = (int)51;
        internal const int FM_CF_PRINTER_OPTIONS = (int)52;
        internal const int FM_LS_CODE_SET = (int)53;
        /// <summary>
        /// One past the highest parameter code, 53, so a table indexed by parameter type needs 54
        /// entries; codes 4, 38 and 39 have no constant here.
        /// </summary>
        internal const int NUMBER_OF_FM_PARAMETER_TYPES = (int)54;

        /// <summary>
        /// function codes
        /// </summary>
        internal const uint FM_OPEN = (uint)1;
        /// <summary>
        /// Function codes are uint, the same type as the value argument of BldNumParm.
        /// </summary>
        internal const uint FM_INQUIRE = (uint)2;
        internal const uint FM_CLOSE = (uint)3;
        internal const uint FM_CLOSE_REEL = (uint)4;
        internal const uint FM_DELETE_RANDOM = (uint)5;
        internal const uint FM_DELETE_LAST = (uint)6;
        internal const uint FM_POS_RANDOM = (uint)7;
        internal const uint FM_POS_BACKSPACE = (uint)8;
        internal const uint FM_READ_RANDOM = (uint)9;
        internal const uint FM_READ_NEXT = (uint)10;
        internal const uint FM_REWRITE_RANDOM = (uint)11;
        internal const uint FM_REWRITE_LAST = (uint)12;
        internal const uint FM_UNLOCK = (uint)13;
        internal const uint FM_WRITE_RANDOM = (uint)14;
        internal const uint FM_WRITE_NEXT = (uint)15;
        internal const uint FM_ESTABLISH_SESSION = (uint)16;
        internal const uint FM_RELEASE_SESSION = (uint)17;
        internal const uint FM_READ_PREVIOUS = (uint)18;
        /// <summary>
        /// One past the highest function code, FM_READ_PREVIOUS at 18.
        /// </summary>
        internal const uint FM_FUNCTION_LIMIT = (uint)19;

        /// <summary>
        /// file organization encodings
        /// </summary>
        internal const byte FMFO_SEQUENTIAL = (byte)0x02;
        internal const byte FMFO_RELATIVE = (byte)0x04;
        internal const byte FMFO_INDEXED = (byte)0x06;
        /// <summary>
        /// Organization encodings are even values 2, 4, 6 and 8 rather than single-bit flags.
        /// </summary>
        internal const byte FMFO_PROGRAM = (byte)0x08;

        /// <summary>
        /// close flags
        /// </summary>
        internal const byte FMCF_NO_REWIND = (byte)0x01;
        internal const byte FMCF_REMOVE_REEL = (byte)0x02;
        internal const byte FMCF_CLOSE_WITH_LOCK = (byte)0x04;
        internal const byte FMCF_TRUNCATE_FILE = (byte)0x10;
        internal const byte FMCF_DELETE_FILE = (byte)0x20;

        /// <summary>
        /// delete flags
        /// </summary>
        internal const byte FMDF_RETURN_ERROR_IF_RECORD_LOCKED = (byte)0x02;

        /// <summary>
        /// code set encodings
        /// </summary>
        internal const byte FMCS_NATIVE = (byte)0;
        internal const byte FMCS_STANDARD_1 = (byte)2;
        internal const byte FMCS_STANDARD_2 = (byte)3;
        internal const byte FMCS_EBCDIC = (byte)4;
        internal const byte FMCS_TABLE = (byte)6;

        /// <summary>
        /// key description flags
        /// </summary>
        internal const byte FMKEYF_DUPLICATES_ALLOWED = (byte)0x10;
        internal const byte FMKEYF_NOT_LAST_SEGMENT = (byte)0x20;
        internal const byte FMKEYF_BYTE_SWAP_2 = (byte)0x40;

        /// <summary>
        /// sharing flag encodings
        /// </summary>
        internal const byte FMSFN_INPUT = (byte)0x01;
        internal const byte FMSFN_OUTPUT = (byte)0x02;
        internal const byte FMSFN_ERROR = (byte)0x03;

        /// <summary>
        /// open flags
        /// </summary>
        internal const int FMOF_NO_REWIND = (int)0x00000001;
        internal const int FMOF_BSAM = (int)0x00000002;
        internal const int FMOF_LBSAM = (int)0x00000004;
        internal const int FMOF_FILE_UCS2 = (int)0x00000008;
        internal const int FMOF_WRITE_EXTEND = (int)0x00000020;
        internal const int FMOF_READ_REVERSED = (int)0x00000040;
        internal const int FMOF_LOCK_FILE = (int)0x00000080;
        internal const int FMOF_FILE_MUST_EXIST = (int)0x00000100;
        internal const int FMOF_MUST_NOT_EXIST = (int)0x00000200;
        internal const int FMOF_DELETE_OPERATIONS_ALLOWED = (int)0x00000400;
        internal const int FMOF_READ_OPERATIONS_ALLOWED =
                                                   (int)0x00000800;
        internal const int FMOF_REWRITE_OPERATIONS_ALLOWED =
                                                   (int)0x00001000;
        internal const int FMOF_WRITE_OPERATIONS_ALLOWED =
                                                   (int)0x00002000;
        /// <summary>
        /// Covers exactly the four operations-allowed bits: 0x400 delete, 0x800 read, 0x1000
        /// rewrite and 0x2000 write add up to 0x3c00.
        /// </summary>
        internal const int FMOF_OPERATIONS_ALLOWED_MASK = (int)0x00003c00;
        internal const int FMOF_SEQUENTIAL_ACCESS = (int)0x00004000;
        internal const int FMOF_RANDOM_ACCESS = (int)0x00008000;
        /// <summary>
        /// Dynamic access is sequential plus random, 0x4000 | 0x8000 = 0xc000, so a single-bit test
        /// for random access also matches dynamic; compare (flags &amp; FMOF_ACCESS_MASK) against
        /// the wanted value instead.
        /// </summary>
        internal const int FMOF_DYNAMIC_ACCESS = (int)0x0000c000;
        internal const int FMOF_ACCESS_MASK = (int)0x0000c000;
        internal const int FMOF_FORCE_FILE_TO_BE_EMPTY = (int)0x00010000;
        internal const int FMOF_TEMPORARY_FILE = (int)0x00020000;
        internal const int FMOF_DELETE_UPON_CLOSE = (int)0x00040000;
        internal const int FMOF_MUST_BE_MASS_STORAGE = (int)0x00080000;
        internal const int FMOF_PRINT_FILE = (int)0x00100000;
        internal const int FMOF_LABEL_RECORDS_STANDARD = (int)0x00200000;
        internal const int FMOF_VARIABLE_LENGTH_RECORDS = (int)0x00400000;
        internal const int FMOF_WRITE_THROUGH = (int)0x00800000;

        /// <summary>
        /// record delimiter encodings
        /// </summary>
        internal const byte FMRD_LINE_SEQUENTIAL = (byte)1;
        internal const byte FMRD_BINARY_SEQUENTIAL = (byte)2;
        internal const byte FMRD_STANDARD_1 = (byte)3;

        /// <summary>
        /// position flag encodings
        /// </summary>
        internal const byte FMPF_GT_LAST_DUPLICATE = (byte)0x02;
        internal const byte FMPF_EQ_LAST_DUPLICATE = (byte)0x04;
        internal const byte FMPF_LT_FIRST_DUPLICATE = (byte)0x08;
        internal const byte FMPF_FIRST = (byte)0x00;
        internal const byte FMPF_GREATER = (byte)0x10;
        internal const byte FMPF_EQUAL = (byte)0x20;
        internal const byte FMPF_GREATER_EQUAL = (byte)0x30;
        internal const byte FMPF_LESS = (byte)0x40;
        internal const byte FMPF_LESS_EQUAL = (byte)0x60;
        internal const byte FMPF_LAST = (byte)0x70;
        /// <summary>
        /// The comparison lives in bits 0x70: GREATER_EQUAL 0x30 is GREATER | EQUAL, LESS_EQUAL
        /// 0x60 is LESS | EQUAL, LAST fills the whole mask and FIRST is zero. The duplicate
        /// modifiers 0x02 to 0x08 fall outside the mask, so (flags &amp; 0x70) isolates the
        /// condition.
        /// </summary>
        internal const byte FMPF_CONDITION_MASK = (byte)0x70;

        /// <summary>
        /// read flag encodings
        /// </summary>
        internal const byte FMRF_FILL_RECORD_AREA = (byte)0x01;
        internal const byte FMRF_COMPLETE_IF_RECORD_LOCKED = (byte)0x02;
        internal const byte FMRF_DUPLICATES_PREDECESSOR_OPERATION =
                                                          (byte)0x04;
        internal const byte FMRF_LOCK_PERMANENT = (byte)0x08;
        internal const byte FMRF_RECORD_SHOULD_NOT_BE_LOCKED = (byte)0x80;

        /// <summary>
        /// rewrite flags
        /// </summary>
        internal const byte FMRWF_ERROR_IF_LOCKED = (byte)0x2;

        /// <summary>
        /// write flag encodings
        /// </summary>
        internal const byte FMWF_RECORD_MAY_EXIST = (byte)0x01;
        internal const byte FMWF_ERROR_IF_LOCKED = (byte)0x02;
        internal const byte FMWF_PAUSE_AFTER_WRITING_SYSTEM_ERROR =
                                                           (byte)0x04;

        /// <summary>
        /// advancing flags
        /// </summary>
        internal const byte FMAF_COUNTED_LINES = (byte)1;
        internal const byte FMAF_PAGE_SLEW = (byte)4;
        internal const byte FMAF_CHANNEL_SLEW = (byte)64;
        internal const byte FMAF_SLEW_AFTER_PRINT = (byte)128;

        /// <summary>
        /// session flags
        /// </summary>
        internal const byte FMSF_STANDARD_1_SUPPORTED = (byte)0x01;
        internal const byte FMSF_EBCDIC_SUPPORTED = (byte)0x02;

        /// <summary>
        /// maximum path name length
        /// </summary>
        internal const int MAX_PATH_NAME_LENGTH = 1024;

        /// <summary>
        /// size of the largest possible request message, which is the one
        /// used for the OPEN request.
        /// </summary>
        internal const int FILE_MANAGER_REQUEST_SIZE = (int)2947;

        /// <summary>
        /// locale encodings
        /// </summary>
        internal const byte FMLC_NATIVE = (byte)0;
        internal const byte FMLC_SJIS = (byte)1;
        internal const byte FMLC_EUC = (byte)2;
        internal const byte FMLC_UCS_2 = (byte)4;
        internal const byte FMLC_UCS_4 = (byte)5;
        internal const byte FMLC_UTF_8 = (byte)6;
        internal const byte FMLC_UTF_16 = (byte)7;
        /// <summary>
        /// A locale byte packs a code set in its low six bits and an endian selector in its top two
        /// bits.
        /// </summary>
        internal const byte FMLC_ENDIAN_NAT = (byte)0;
        internal const byte FMLC_ENDIAN_LIT = (byte)64;
        internal const byte FMLC_ENDIAN_BIG = (byte)128;
        internal const byte FMLC_ENDIAN_STD = (byte)192;
        /// <summary>
        /// With these masks, FMLC_UTF_16 | FMLC_ENDIAN_BIG is 7 | 128 = 135; 135 &amp; 192 gives
        /// back 128 and 135 &amp; 63 gives back 7.
        /// </summary>
        internal const byte FMLC_ENDIAN_MASK = (byte)192;
        internal const byte FMLC_CODE_SET_MASK = (byte)63;

        #region "File Manager Functions"

        /// <summary>
        /// 32-bit overload: the session handle travels as a uint and the native status is returned
        /// unchanged.
        /// </summary>
        internal static int SetPoolSize(uint zacei, uint zapoolsize)
        {
            return NativeFrame.SetPoolSize_unmanaged(zacei, zapoolsize);
        }

        /// <summary>
        /// 64-bit overload of the same call, with a ulong handle sent to the _64 native entry.
        /// </summary>
        internal static int SetPoolSize(ulong zacei, uint zapoolsize)
        {
            return NativeFrame.SetPoolSize_unmanaged_64(zacei, zapoolsize);
        }

        /// <summary>
        /// Returns the native result widened to ulong, so it fits either handle width.
        /// </summary>
        internal static ulong InitFileManager()
        {
            return NativeFrame.InitFileManager_unmanaged();
        }

        /// <summary>
        /// The caller must pass an already pinned or unmanaged buffer, because this wrapper does no
        /// pinning and the pointer goes straight to native code.
        /// </summary>
        internal static unsafe void InitReqMsgBuild(byte* zafmmsg, int zamsglen)
        {
            NativeFrame.InitReqMsgBuild_unmanaged(zafmmsg, zamsglen);
        }

        /// <summary>
        /// Takes no buffer argument and returns the native byte status, so it depends on the native
        /// side still holding the message set up by InitReqMsgBuild.
        /// </summary>
        internal static byte BldNumParm(int zatype, uint zavalue)
        {
            return NativeFrame.BldNumParm_unmanaged(zatype, zavalue);
        }

        /// <summary>
        /// Pins zarecord at element zsofset, so native code sees the record area starting at that
        /// offset; with zsofset 10 it receives the address of zarecord[10]. An empty array or an
        /// offset at or past its end makes the indexer throw IndexOutOfRangeException. The pin
        /// lasts only for this call.
        /// </summary>
        internal static unsafe int FileManager(uint zacei, byte[] zarecord,
                    byte* zarequest, uint zareqlen, byte[] zarunpath,
                    int zsofset)
        {
            fixed (byte* zpRecord = &zarecord[zsofset])
            fixed (byte* zpunpath = zarunpath)
            {
                // A null or empty zarunpath is pinned as a null pointer, which is how fixed treats
                // such arrays.
                return NativeFrame.FileManager_unmanaged(zacei, zpRecord,
                                zarequest, zareqlen, zpunpath);
            }
        }

        /// <summary>
        /// 64-bit counterpart of the byte-array overload; pinning and offset rules are the same,
        /// and the call goes to the _64 native entry.
        /// </summary>
        internal static unsafe int FileManager(ulong zacei, byte[] zarecord,
                    byte* zarequest, uint zareqlen, byte[] zarunpath,
                    int zsofset)
        {
            fixed (byte* zpRecord = &zarecord[zsofset])
            fixed (byte* zpunpath = zarunpath)
            {
                return NativeFrame.FileManager_unmanaged_64(zacei, zpRecord,
                                zarequest, zareqlen, zpunpath);
            }
        }

        /// <summary>
        /// The record is already an IntPtr to memory outside the managed heap, so only the run path
        /// array needs pinning.
        /// </summary>
        internal static unsafe int FileManager(uint zacei, IntPtr zarecord,
                    byte* zarequest, uint zareqlen, byte[] zarunpath)
        {
            fixed (byte* zpunpath = zarunpath)
            {
                return NativeFrame.FileManager_IntPtr_unmanaged(zacei,
                                zarecord, zarequest, zareqlen, zpunpath);
            }
        }

        /// <summary>
        /// 64-bit counterpart of the IntPtr overload.
        /// </summary>
        internal static unsafe int FileManager(ulong zacei, IntPtr zarecord,
                    byte* zarequest, uint zareqlen, byte[] zarunpath)
        {
            fixed (byte* zpunpath = zarunpath)
            {
                return NativeFrame.FileManager_IntPtr_unmanaged_64(zacei,
                                zarecord, zarequest, zareqlen, zpunpath);
            }
        }

        /// <summary>
        /// Passes the 32-bit handle to the native terminate call and returns its status.
        /// </summary>
        internal static int TermFileManager(uint zacei)
        {
            return NativeFrame.TermFileManager_unmanaged(zacei);
        }

        /// <summary>
        /// 64-bit handle variant of the terminate call.
        /// </summary>
        internal static int TermFileManager(ulong zacei)
        {
            return NativeFrame.TermFileManager_unmanaged_64(zacei);
        }

        #endregion

        #region FileManager Request/responses

        /// <summary>
        /// The message pointer must stay valid while later scan calls run, since those calls get no
        /// buffer of their own.
        /// </summary>
        internal static unsafe byte InitMsgScan(byte* zamessage, int zatype, uint zamsglen)
        {
            return NativeFrame.InitMsgScan_unmanaged(zamessage, zatype, zamsglen);
        }

        /// <summary>
        /// The error or info code is written into a local first, because an out parameter cannot be
        /// addressed as a pointer, and is then copied to the caller.
        /// </summary>
        internal static unsafe byte ScanErrOrInfoCode(int zatype, out int zaercode)
        {
            int _zaercode = 0;

            byte _result = NativeFrame.ScanErrOrInfoCode_unmanaged(zatype, &_zaercode);

            zaercode = _zaercode;

            return _result;
        }

        // This variant is for passing in a file name.
        internal static unsafe byte BldStrParm(int zatype, uint zalength, byte[] zastring)
        {
            fixed (byte* zpString = zastring)
            {
                return NativeFrame.BldStrParm_unmanaged(zatype, zalength, zpString);
            }
        }

        // This variant is for passing in an array of zgfmkinf arrays.
        internal static unsafe byte BldStrParm(int zatype, uint zalength, NativeFrame.zgfmkinf[] zastring)
        {
            fixed (NativeFrame.zgfmkinf* zpString = zastring)
            {
                return NativeFrame.BldStrParm_unmanaged_key(zatype, zalength,
                                zpString);
            }
        }

        // This variant is used for retrieving the length and address of a returned parameter.
        // Since it returns a pointer to the returned data, the caller must *absolutely* know what
        // he's doing if he wants to use this to retrieve them.
        internal static unsafe byte ScanParmType(int zatype, ref uint zalength, ref int zavaluePtr, ref uint zavalue)
        {
            byte _retRes = 0;
            uint _zalength = 0;
            uint _zavalue = 0;
            int _zavaluePtr = 0;
            int* _pzavaluePtr = &_zavaluePtr;
            int** _ppzavaluePtr = &_pzavaluePtr;    // Bizarre, but required for interop

            _retRes = NativeFrame.ScanParmType_unmanaged(zatype, &_zalength, _ppzavaluePtr, &_zavalue);

            zalength = _zalength;

            byte[] _bytes = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                // Copies byte by byte through the pointer, so the bytes read are the ones current
                // after the native call.
                _bytes[i] = *((byte*)_pzavaluePtr + i);
            }

            zavaluePtr = BitConverter.ToInt32(_bytes, 0);
            zavalue = _zavalue;

            return _retRes;
        }

        // 64-bit variant of the above function.
        internal static unsafe byte ScanParmType(int zatype, ref uint zalength, ref long zavaluePtr, ref ulong zavalue)
        {
            byte _retRes = 0;
            uint _zalength = 0;
            ulong _zavalue = 0;
            long _zavaluePtr = 0;
            long* _pzavaluePtr = &_zavaluePtr;
            long** _ppzavaluePtr = &_pzavaluePtr;    // Bizarre, but required for interop

            _retRes = NativeFrame.ScanParmType_unmanaged_64(zatype, &_zalength, _ppzavaluePtr, &_zavalue);

            zalength = _zalength;

            byte[] _bytes = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                _bytes[i] = *((byte*)_pzavaluePtr + i);
            }

            zavaluePtr = BitConverter.ToInt64(_bytes, 0);
            zavalue = _zavalue;

            return _retRes;
        }

        /*
        ** Locks the mutex.
        **
        ** Input:
        **     zatime - Time to wait in milliseconds.
        **
        ** Output:
        **     zaerrcode - a value of "258" signifies time-out.
        **
        ** Returns:
        **     bool indicating lock success/failure status.
        */
        internal static unsafe byte LockMuObject(int zatime, out int zaerrcode)
        {
            int _zaerrcode = 0;

            // The error code travels through a local for the same reason as in ScanErrOrInfoCode;
            // the byte result is the native lock status.
            byte _result = NativeFrame.LockMuObject_unmanaged(zatime, &_zaerrcode);

            zaerrcode = _zaerrcode;
            return _result;
        }

        /*
        ** Unlocks the C++ mutex.  Normally should only used in case of a
        ** timeout while waiting for the remote file-manager process to
        ** process the request.
        **
        ** Input: NONE
        **
        ** Output:
        **     zaerrcode - windows error-code may be returned here
        **
        ** Returns:
        **     bool indicating unlock success/failure status.
        */
        internal static unsafe byte UnlockMuObject(out int zaerrcode)
        {
            int _zaerrcode = 0;

            byte _result = NativeFrame.UnlockMuObject_unmanaged(&_zaerrcode);

            zaerrcode = _zaerrcode;

            return _result;
        }

        /// <summary>
        /// The offset is added before the call, and the native side gets the address of a local
        /// copy of that pointer. Any change it makes to the pointer therefore stays in this method
        /// and never reaches the caller's zamessage. Both the fetched length and the uint result
        /// come from the native call.
        /// </summary>
        internal static unsafe uint FetMsgLen(byte* zamessage, int zaoffset, out uint zalength)
        {
            uint _zalength = 0;

            byte* _zamessageptr = zamessage + zaoffset;
            byte** _ppzamessageptr = &_zamessageptr;      // Bizarre, but required for interop

            uint _result = NativeFrame.FetMsgLen_unmanaged(_ppzamessageptr, &_zalength);

            zalength = _zalength;

            return _result;
        }
        #endregion

        /// <summary>
        /// Returns the native handle for the given entry; the IntPtr.Zero start value is always
        /// overwritten by the call.
        /// </summary>
        internal static IntPtr GetFileHandleByCOBFS(int zaentry)
        {
            IntPtr _retRes = IntPtr.Zero;

            _retRes = NativeFrame.GetFileHandleByCOBFS_unmanaged(zaentry);

            return _retRes;
        }

        /// <summary>
        /// 64-bit entry variant, which calls the _64 native function with a long.
        /// </summary>
        internal static IntPtr GetFileHandleByCOBFS(long zaentry)
        {
            IntPtr _retRes = IntPtr.Zero;

            _retRes = NativeFrame.GetFileHandleByCOBFS_unmanaged_64(zaentry);

            return _retRes;
        }
    }

    /// <summary>
    /// work area class for file manager request and response
    /// messages.The fields contained here will be re-initialized
    /// for each operation.
    /// </summary>
    internal sealed class VWA
    {
        /// <summary>
        /// Sets the fixed 'V','W','A' marker characters and file manager level 0, allocates a
        /// request buffer of FILE_MANAGER_REQUEST_SIZE (2947) bytes, and starts with session handle
        /// 0, which the finalizer reads as no open session.
        /// </summary>
        internal VWA()
        {
            vw0vwa1 = 'V';
            vw0vwa2 = 'W';
            vw0vwa3 = 'A';
            vw1flvl = 0x00;
            vw6fmmsg = new byte[MiddleFrame.FILE_MANAGER_REQUEST_SIZE];
            vw6ceit = 0;
        }

        /*
        ** We have have to do some cleanup, since we're either closing or discarding
        ** this thread.
        */
        ~VWA()
        {
            // Only a nonzero handle triggers the close request, so a work area that never opened a
            // session finalizes with no native call. The call runs on the finalizer thread, at a
            // time the garbage collector chooses.
            if (vw6ceit != 0)
            {
                /*
                ** Make sure we close out our thread if we still have it.
                */

                JMP5VIOSCOB.JMP5VIOS(this, ZCCLSENV);
            }
        }

        /// <summary>
        /// acronym of VWA
        /// </summary>
        internal readonly char vw0vwa1;
        /// <summary>
        /// These readonly marker characters can be set only in the constructor.
        /// </summary>
        internal readonly char vw0vwa2;
        internal readonly char vw0vwa3;

        /// <summary>
        /// pointer to the FWA
        /// </summary>
        internal FWAcom vw1fwaa;

        /// <summary>
        /// fwa number
        /// </summary>
        internal int vw1fwano;

        /// <summary>
        /// current operation
        /// </summary>
        internal byte vw1flsys;

        /// <summary>
        /// file manager level
        /// </summary>
        internal byte vw1flvl;

        /// <summary>
        /// access type: 0 - seq , 1 - non seq
        /// </summary>
        internal byte vw6fmacc;

        /// <summary>
        /// current read/write position in the file
        /// </summary>
        internal uint vw6fmpol;

        /// <summary>
        /// physical block size
        /// </summary>
        internal uint vw6fmsbk;

        /// <summary>
        /// physical record size
        /// </summary>
        internal uint vw6fmrbk;

        /// <summary>
        /// index of the current record in the blocked record
        /// </summary>
        internal uint vw6fmibk;

        /// <summary>
        /// request message buffer
        /// </summary>
        internal byte[] vw6fmmsg;

        /// <summary>
        /// handle to file manager session
        /// </summary>
        internal ulong vw6ceit;

        /// <summary>
        /// Request code the finalizer passes to JMP5VIOS along with this work area.
        /// </summary>
        private const int ZCCLSENV = 255;
    }
}

//------------------------------END OF FILE---------------------------------
