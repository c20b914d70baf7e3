using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Pelvitia.COBOL.Runtime.Subroutines
{
    // Many of the comments for the utility routines have been sourced from COBOL File Handling Reference Manual (C26R4.0-03e)
    public sealed class NativeFileUtility
    {
        /// <summary>
        /// Every utility entry point below is bound to this one native library, with Cdecl calling
        /// and ANSI strings. The library must be on the process search path, or the first call
        /// throws DllNotFoundException rather than returning a code. Each routine takes a raw
        /// pointer to an argument block whose layout the native side defines. The caller must keep
        /// that block pinned or unmanaged for the whole call, since several routines block until
        /// the work is done.
        /// </summary>
        const string UnmanagedFileUtilityDll = "F5FHFUTC.dll";

        /// <summary>
        /// File Converter.
        /// </summary>
        /// <param name="zacobfinf">Argument structure for the converter.</param>
        /// <returns>0: Normal termination,4: Warning, 8: Error, 12: System error.</returns>
        /// <remarks>This is a blocking call.</remarks>
        [DllImport(UnmanagedFileUtilityDll,
            EntryPoint = "COB_FILE_CONVERT",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int native_COBFCONV(byte* zacobfinf);

        /// <summary>
        /// File Load Routine.
        /// 
        /// The Files Load routine loads a file in UNLOAD format, described in the File Handling Reference Manual
        /// (though the cobol libraries copy and paste the contents of docs\C262501A\FILE\01ENGLISH\F5FHUM21.PDF into the module).
        /// </summary>
        /// <param name="zacobfinf">Pointer to the structure containg the Load parameter structure.</param>
        /// <returns>
        /// if OUTPUT-RECORD-COUNT &gt; 0 and (ERROR-CODE = 0 or 4), return 4
        /// if OUTPUT-RECORD-COUNT = 0, return 4
        /// if OUTPUT-RECORD-COUNT &gt; 0 and ERROR-CODE = 8, return 8
        /// if OUTPUT-RECORD-COUNT &lt; 0, return 12
        /// Other, return 0
        /// </returns>
        [DllImport(UnmanagedFileUtilityDll,
            EntryPoint = "COB_FILE_LOAD",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int native_COBFLOAD(byte* zacobfinf);

        /// <summary>
        /// File Unload Routine.
        /// Unloads a file to either the console or a text file depending on the cofiguration. The unload is done in UNLOAD format, described in the File Handling Reference Manual
        /// (though the cobol libraries copy and paste the contents of docs\C262501A\FILE\01ENGLISH\F5FHUM21.PDF into the module).
        /// </summary>
        /// <param name="zacobfinf">Argument structure for the unloader.</param>
        /// <returns>0: Normal termination,4: Warning (at least one error record written to RCVUFIL, 8: Error, 12: System error.</returns>
        [DllImport(UnmanagedFileUtilityDll,
            EntryPoint = "COB_FILE_UNLOAD",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int native_COBFULOD(byte* zacobfinf);

        /// <summary>
        /// File Sort Routine.
        /// Sorts a file.
        /// </summary>
        /// <param name="zacobfinf">Pointer to Argument structure for File Sort routine.</param>
        /// <returns>
        /// 0: Normal termination
        /// 4: System error
        /// 8: System error (return code from Sorter module is 16 or larger)
        /// </returns>
        /// <remarks>This is a blocking call</remarks>
        [DllImport(UnmanagedFileUtilityDll,
            EntryPoint = "COB_FILE_SORT",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int native_COBFSORT(byte* zacobfinf);

        ///File Reorganization Routine
        /// <summary>
        /// Changes a file reoganization. There are four reorganization methods:
        /// Reorganization of an indexed file
        /// Compaction of an indexed file
        /// Reformatting of an indexed file
        /// Reorganization of a relative file.
        /// </summary>
        /// <param name="zacobfinf">Pointer to the Reorganization Routine's argument structure</param>
        /// <returns>
        /// 0: Normal termination,4: Warning, 8: Error, 12: System error
        /// </returns>
        [DllImport(UnmanagedFileUtilityDll,
            EntryPoint = "COB_FILE_REORGANIZE",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int native_COBFREOG(byte* zacobfinf);

        /// <summary>
        /// File Copy Routine. Copies a file
        /// </summary>
        /// <param name="zacobfinf">Pointer to the File Copy Routine's argument structure</param>
        /// <returns>0: Normal termination or warning,4: System error</returns>
        [DllImport(UnmanagedFileUtilityDll,
            EntryPoint = "COB_FILE_COPY",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int native_COBFCOPY(byte* zacobfinf);

        /// <summary>
        /// File Move Routine. Moves a file
        /// </summary>
        /// <param name="zacobfinf">Pointer to the File Move Routine's argument structure</param>
        /// <returns>0: Normal termination,4: System error</returns>
        [DllImport(UnmanagedFileUtilityDll,
            EntryPoint = "COB_FILE_MOVE",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int native_COBFMOVE(byte* zacobfinf);

        /// <summary>
        /// File Delete Routine. Deletes a file.
        /// If there are any problems deleting the file, you will see returns of 4, 8 or 12
        /// </summary>
        /// <param name="zacobfinf">Argument structure for the File Delete routine</param>
        /// <returns>0: Normal termination,4: Warning, 8: Error, 12: System error</returns>
        [DllImport(UnmanagedFileUtilityDll,
            EntryPoint = "COB_FILE_DELETE",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int native_COBFDELT(byte* zacobfinf);

        /// <summary>
        /// File Recovery Identification Routine.
        /// </summary>
        /// <param name="zarecovfile">Indicates the file name of the recovery file.</param>
        /// <param name="zadmyfile">Indicates the file name of the dummy file.</param>
        /// <param name="zamessage">Output parameter. Message area used to indicate a description of an error situation, or a diagnostic message</param>
        /// <returns>0: Normal termination.Message NCV0001 output (message is valid using "zamessage")
        /// 4: Backup information file (.bbk) was detected
        /// 8: Warning. Message NCV0003 output message is valid using "zamessage").
        /// 12: System error; program error or a system generation error.
        /// Message NSE0001 output. Message is invalid using "zamessage"
        /// </returns>
        [DllImport(UnmanagedFileUtilityDll,
            EntryPoint = "CFURCOV",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        unsafe public static extern int native_COBFRCOV(byte* zarecovfile, byte* zadmyfile, byte* zamessage);
    }
}
