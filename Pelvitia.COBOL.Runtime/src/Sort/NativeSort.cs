using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Pelvitia.COBOL.Runtime.Sort
{
    /// <summary>
    /// Each sort operation has three bindings. The bs* form goes to the sort library by plain
    /// pointers. The pw* form goes to the Power Sort library, with a leading address argument and
    /// IntPtr record areas. The pw*_m form is the same Power Sort call, but it takes the record as
    /// byte*. Both libraries export the same entry point names, so the library name alone decides
    /// which engine runs.
    /// </summary>
    public sealed class NativeSort
    {
        /// <summary>
        /// Used by the bs* methods and the CobolSort lock and unlock methods. Public so callers can
        /// probe for the library before choosing an engine.
        /// </summary>
        public const string UnmanagedCobolSortDllName = "F5FHSORT.dll";
        /// <summary>
        /// Used by every pw* method and the PowerSort lock and unlock methods. These share export
        /// names with the library above, so keep each DllImport paired with the intended constant.
        /// </summary>
        public const string UnmanagedPowerSortDllName = "F5FHPWST.dll";

        /// <summary>
        /// Open interface for XCOBSORT or Power Sort
        /// </summary>
        /// <param name="handle">Address of the memory for the sort handler(IntPtr)</param>
        /// <param name="bsrtfunc">Execution function</param>
        /// <param name="bsprime">Sort key pointer</param>
        /// <param name="bsrtrec">Sort record pointer</param>
        /// <param name="bsrtkey">Sort key information</param>
        /// <param name="bsrtfile">Sort handle pointer</param>
        /// <param name="bsrtopt">Sort option</param>              
        /// <returns>return code</returns>
        [DllImport(UnmanagedCobolSortDllName,
            EntryPoint = "bsrtopen",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int bsopen(IntPtr handle, byte* bsrtfunc, byte* bsprime, byte* bsrtrec, byte* bsrtkey, IntPtr bsrtfile, byte* bsrtopt);

        /// <summary>
        /// This Power Sort open takes a leading ad_bsopen address that the plain open does not. The
        /// function and record areas are passed as IntPtr, so the caller must hand in unmanaged or
        /// pinned memory.
        /// </summary>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtopen",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int pwbsopen(IntPtr ad_bsopen, IntPtr handle, IntPtr bsrtfunc, byte* bsprime, IntPtr bsrtrec, byte* bsrtkey, IntPtr bsrtfile, byte* bsrtopt);

        /// <summary>
        /// This is the same bsrtopen export as pwbsopen, but the record area is byte*. Use it when
        /// the caller already holds a fixed managed buffer instead of an IntPtr.
        /// </summary>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtopen",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int pwbsopen_m(IntPtr ad_bsopen, IntPtr handle, IntPtr bsrtfunc, byte* bsprime, byte* bsrtrec, byte* bsrtkey, IntPtr bsrtfile, byte* bsrtopt);

        /// <summary>
        /// Close interface for XCOBSORT or Power Sort
        /// </summary>
        /// <param name="handle">Address of the memory for the sort handler(IntPtr)</param>
        /// <param name="bsfunc">Execution function</param>
        /// <param name="bsprime">Sort key pointer</param>
        /// <param name="bsrec">Sort record pointer</param>
        /// <returns>return code</returns>
        [DllImport(UnmanagedCobolSortDllName,
            EntryPoint = "bsrtclse",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int bsclse(IntPtr handle, byte* bsfunc, byte* bsprime, byte* bsrec);

        /// <summary>
        /// This is the Power Sort close, with the ad_bsclse address first. The record area is
        /// IntPtr here, while pwbsclse_m takes byte*. Both variants reach the same native export.
        /// </summary>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtclse",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int pwbsclse(IntPtr ad_bsclse, IntPtr handle, IntPtr bsfunc, byte* bsprime, IntPtr bsrtrec);

        /// <summary>
        /// The byte* record variant of the Power Sort close. Its argument order must match pwbsclse
        /// exactly, since both marshal to the same native signature.
        /// </summary>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtclse",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int pwbsclse_m(IntPtr ad_bsclse, IntPtr handle, IntPtr bsfunc, byte* bsprime, byte* bsrec);

        /// <summary>
        /// put interface for XCOBSORT or Power Sort
        /// </summary>
        /// <param name="bsrtrec">sort record pointer</param>
        /// <returns>return code</returns>
        [DllImport(UnmanagedCobolSortDllName,
            EntryPoint = "bsrtput",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int bsput(byte* bsrtrec);

        /// <summary>
        /// Not marked unsafe, because the record goes as an IntPtr. The memory behind it must stay
        /// valid until the call returns.
        /// </summary>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtput",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int pwbsput(IntPtr ad_bsput, IntPtr bsrtrec);


        /// <summary>
        /// The byte* twin of pwbsput. It calls the same export, so use only one of the two per
        /// record buffer style.
        /// </summary>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtput",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int pwbsput_m(IntPtr ad_bsput, byte* bsrtrec);

        /// <summary>
        /// get interface for XCOBSORT or Power Sort
        /// </summary>
        /// <param name="bsrtrec">sort record pointer</param>
        /// <returns>return code</returns>
        [DllImport(UnmanagedCobolSortDllName,
            EntryPoint = "bsrtget",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int bsget(byte* bsrtrec);

        /// <summary>
        /// The record area is written by the native side. The IntPtr must point at a buffer at
        /// least one record long.
        /// </summary>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtget",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int pwbsget(IntPtr ad_bsget, IntPtr bsrtrec);

        /// <summary>
        /// The byte* twin of pwbsget. The fixed buffer must also hold a full record, since the
        /// native side writes into it.
        /// </summary>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtget",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int pwbsget_m(IntPtr ad_bsget, byte* bsrtrec);
        
        /// <summary>
        /// merge interface for XCOBSORT or Power Sort
        /// </summary>
        /// <param name="bsrtrec">sort record pointer</param>
        /// <returns>return code</returns>
        [DllImport(UnmanagedCobolSortDllName,
            EntryPoint = "bsrtmrge",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int bsmrge(byte* bsrtrec);

        /// <summary>
        /// This is the merge call on the Power Sort library, with the ad_bsmrge address first and
        /// the record area as IntPtr.
        /// </summary>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtmrge",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int pwbsmrge(IntPtr  ad_bsmrge, IntPtr bsrtrec);

        /// <summary>
        /// The byte* twin of pwbsmrge, bound to the same export.
        /// </summary>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtmrge",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int pwbsmrge_m(IntPtr ad_bsmrge, byte* bsrtrec);

        /// <summary>
        /// lock interface for XCOBSORT
        /// </summary>
        /// <param name="Timeout">Timeout</param>
        /// <param name="ERRCODE">ERRCODE</param>
        /// <returns>return code</returns>
        [DllImport(UnmanagedCobolSortDllName,
            EntryPoint = "bsrtlock",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte LockMuObjectCobolSort(int Timeout, int* ERRCODE);

        /// <summary>
        /// lock interface for Power Sort
        /// </summary>
        /// <param name="Timeout">Timeout</param>
        /// <param name="ERRCODE">ERRCODE</param>
        /// <returns>return code</returns>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtlock",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte LockMuObjectPowerSort(int Timeout, int* ERRCODE);

        /// <summary>
        /// unlock interface for XCOBSORT
        /// </summary>
        /// <param name="ERRCODE">ERRCODE</param>
        /// <returns>return code</returns>
        [DllImport(UnmanagedCobolSortDllName,
            EntryPoint = "bsrtunlk",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte UnlockMuObjectCobolSort(int* ERRCODE);


        /// <summary>
        /// unlock interface for Power Sort
        /// </summary>
        /// <param name="ERRCODE">ERRCODE</param>
        /// <returns>return code</returns>
        [DllImport(UnmanagedPowerSortDllName,
            EntryPoint = "bsrtunlk",
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern byte UnlockMuObjectPowerSort(int* ERRCODE);
    }
}
