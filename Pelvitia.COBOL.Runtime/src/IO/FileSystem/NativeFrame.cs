/*
 * Declares the managed entry points into the native file manager library F5FHFRM.dll, so runtime
 * code can call its exported C functions directly through unsafe pointers or IntPtr. Several
 * exports are declared more than once under different managed names, with the same EntryPoint but
 * a 32-bit or 64-bit integer for the connection or file-entry argument, or a different pointer
 * type for the buffer argument. Callers choose the overload whose argument widths fit the current
 * process. Every import uses the Cdecl convention, so the caller pops the arguments after each
 * native call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Pelvitia.COBOL.Runtime.IO.FileSystem
{
    /// <summary>
    /// Holds only static extern declarations and no state, so it is sealed and never needs an
    /// instance; the whole surface is reached through the type name.
    /// </summary>
    public sealed class NativeFrame
    {
        /// <summary>
        /// All imports here resolve against this one library name, so renaming it retargets every
        /// declaration at once. The platform loader finds the file on the first call to any of
        /// them, and a missing file surfaces then as DllNotFoundException rather than at startup.
        /// </summary>
        private const string UnmanagedCobolFileDll = "F5FHFRM.dll";

        /// <summary>
        /// Sequential layout with Pack = 1 keeps the four bytes in declared order with no padding,
        /// so the struct is exactly 4 bytes. It is blittable, so a zgfmkinf* hands native code the
        /// managed memory itself; reordering or adding fields changes what the native side reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct zgfmkinf
        {
            /// <summary>
            /// Each field is one raw byte, so any value from 0 to 255 is passed through unchanged,
            /// with no marshalling or sign handling.
            /// </summary>
            public byte zgfmklng;
            public byte zgfmkflg;
            public byte zgfmkols;
            public byte zgfmkoms;
        }

        #region 32bit/64bit method delegation

        /*---------------------------------------*/
        /* SetPoolSize                           */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "SetPoolSize",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int SetPoolSize_unmanaged(uint Connection, uint PoolSize);

        /// <summary>
        /// This is the same native export as the uint overload, but the connection travels as a
        /// 64-bit value. Passing a 64-bit value through the uint overload would drop its upper 32
        /// bits.
        /// </summary>
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "SetPoolSize",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int SetPoolSize_unmanaged_64(ulong Connection, uint PoolSize);

        /*---------------------------------------*/
        /* InitReqMsgBuild                       */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "InitReqMsgBuild",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern void InitReqMsgBuild_unmanaged(byte* MsgArray, int MsgLength);

        /*---------------------------------------*/
        /* InitFileManager                       */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "InitFileManager",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern uint InitFileManager_unmanaged();

        /*---------------------------------------*/
        /* BldNumParm                            */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "BldNumParm",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern byte BldNumParm_unmanaged(int ParmType, uint ParmValue);

        /*---------------------------------------*/
        /* FileManager                           */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "FileManager",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int FileManager_unmanaged(uint ConnectionEndpointIdentifier, byte* Record, byte* Request, uint Reqlen, byte* Runpath);

        /// <summary>
        /// This is the 64-bit-connection form of FileManager; the record, request and run path
        /// remain raw byte pointers that the caller must keep pinned or unmanaged for the whole
        /// call.
        /// </summary>
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "FileManager",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int FileManager_unmanaged_64(ulong ConnectionEndpointIdentifier, byte* Record, byte* Request, uint Reqlen, byte* Runpath);

        /// <summary>
        /// Here the record buffer is an IntPtr, so callers holding unmanaged memory can pass its
        /// address without a fixed block, while request and run path stay byte pointers.
        /// </summary>
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "FileManager",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int FileManager_IntPtr_unmanaged(uint ConnectionEndpointIdentifier, IntPtr Record, byte* Request, uint Reqlen, byte* Runpath);

        /// <summary>
        /// This combines the IntPtr record buffer with the 64-bit connection identifier; the native
        /// export called is still FileManager.
        /// </summary>
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "FileManager",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int FileManager_IntPtr_unmanaged_64(ulong ConnectionEndpointIdentifier, IntPtr Record, byte* Request, uint Reqlen, byte* Runpath);

        /*---------------------------------------*/
        /* TermFileManager                       */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "TermFileManager",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int TermFileManager_unmanaged(uint ConnectionEndpointIdentifier);

        /// <summary>
        /// Terminates through the same export as the uint overload, so the connection value should
        /// match the width used when it was set up.
        /// </summary>
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "TermFileManager",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int TermFileManager_unmanaged_64(ulong ConnectionEndpointIdentifier);

        /*---------------------------------------*/
        /* InitMsgScan                           */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "InitMsgScan",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte InitMsgScan_unmanaged(byte* MsgArray, int MsgType, uint MsgArrayLength);

        /*---------------------------------------*/
        /* ScanErrOrInfoCode                     */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "ScanErrOrInfoCode",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte ScanErrOrInfoCode_unmanaged(int ParmType, int* Error);

        /*---------------------------------------*/
        /* BldStrParm                            */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "BldStrParm",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte BldStrParm_unmanaged(int ParmType, uint Length, byte* StringPtr);

        /// <summary>
        /// This binds to BldStrParm again but types the buffer as zgfmkinf*, letting a struct be
        /// passed without casting. For one struct the byte length that fits its layout is 4,
        /// because of Pack = 1.
        /// </summary>
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "BldStrParm",
        CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte BldStrParm_unmanaged_key(int ParmType, uint Length, zgfmkinf* StringPtr);

        /*---------------------------------------*/
        /* ScanParmType                          */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "ScanParmType",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte ScanParmType_unmanaged(int ParmType, uint* Length, int** ValuePtr, uint* Value);

        /// <summary>
        /// This is the 64-bit form of ScanParmType: ValuePtr and Value are widened to long** and
        /// ulong*, so the caller must supply 8-byte storage for both outputs rather than the 4-byte
        /// ints of the other overload.
        /// </summary>
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "ScanParmType",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte ScanParmType_unmanaged_64(int ParmType, uint* Length, long** ValuePtr, ulong* Value);

        /*---------------------------------------*/
        /* LockMuObject                          */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "LockMuObject",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte LockMuObject_unmanaged(int Timeout, int* ERRCODE);

        /*---------------------------------------*/
        /* UnlockMuObject                        */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "UnlockMuObject",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte UnlockMuObject_unmanaged(int* ERRCODE);

        /*---------------------------------------*/
        /* FetMsgLen                             */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "FetMsgLen",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern uint FetMsgLen_unmanaged(byte** MessagePointer, uint* LengthLength);

        /*---------------------------------------*/
        /* GetFileHandleByCOBFS                  */
        /*---------------------------------------*/
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "GetFileHandleByCOBFS",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr GetFileHandleByCOBFS_unmanaged(Int32 FileEntry);

        /// <summary>
        /// The file entry is widened to Int64 here, while the return stays IntPtr, which already
        /// matches the process pointer size in both overloads.
        /// </summary>
        [DllImport(UnmanagedCobolFileDll, EntryPoint = "GetFileHandleByCOBFS",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr GetFileHandleByCOBFS_unmanaged_64(Int64 FileEntry);

        #endregion
    }
}
