using System;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.CobolFileAccess
{
	/// <summary>
	/// The native COBOL file access entries that the cobfa wrappers call. They live in the record
	/// file manager library F5FHFRM, so that files written by COBOL programs are read and written
	/// by the same engine. Every entry keeps the C calling convention and returns the status as it
	/// comes; the reason of a failure is read afterwards with cobfa_errno.
	/// </summary>
	internal static class CobolFileAccessRoutines
	{
		private const string LIBRARY = "F5FHFRM";

		/// <summary>
		/// Laid out as cobfa.fa_keydesc: a flag word, the number of parts in use and always
		/// FA_NPARTS parts. cobfa uses its size as the stride between key descriptions.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct fa_keydesc_com
		{
			public int k_flags;
			public int k_nparts;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = cobfa.FA_NPARTS_INT)]
			public cobfa.fa_keypart[] k_part;
		}

		/// <summary>
		/// The key list of a 64-bit process: the number of keys, then one 8-byte pointer per key.
		/// A class, so that a null list reaches the library as a null pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		internal class fa_keylist_x64
		{
			public int kl_nkeys;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = cobfa.FA_NKEYS_INT)]
			public IntPtr[] kl_key_ptr;
		}

		/// <summary>
		/// The key list of a 32-bit process: the number of keys, then one 4-byte pointer per key.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		internal class fa_keylist_x86
		{
			public int kl_nkeys;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = cobfa.FA_NKEYS_INT)]
			public IntPtr[] kl_key_ptr;
		}

		[DllImport(LIBRARY, EntryPoint = "cobfa_open", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		internal static extern int cobfa_open_x64(string fname, int openflg, fa_keylist_x64 keylist, int reclen);

		[DllImport(LIBRARY, EntryPoint = "cobfa_open", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		internal static extern int cobfa_open_x86(string fname, int openflg, fa_keylist_x86 keylist, int reclen);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_close(int fd);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_closeall();

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_delcurr(int fd);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_delkey(int fd, byte[] recarea);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_delrec(int fd, uint recnum);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_errno();

		/// <summary>
		/// buffer points to an fa_dictinfo (function code 0) or to an fa_keydesc (key number).
		/// </summary>
		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_indexinfo(int fd, IntPtr buffer, int funccode);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_rdkey(int fd, int readflg, [In, Out] byte[] recarea, IntPtr keydesc, int keynum);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_rdnext(int fd, int readflgs, [In, Out] byte[] recarea);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_rdrec(int fd, int readflgs, [In, Out] byte[] recarea, uint recnum);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_reclen();

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern uint cobfa_recnum();

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_release(int fd);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_rewcurr(int fd, byte[] recarea, int reclen);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_rewkey(int fd, byte[] recarea, int reclen);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_rewrec(int fd, byte[] recarea, int reclen, uint recnum);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_stat();

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_stat1();

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_stat2();

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_statx(int statno);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_stkey(int fd, int stflgs, byte[] recarea, IntPtr keydesc, int keynum, int keyleng);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_strec(int fd, int stflgs, uint recnum);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_wrkey(int fd, byte[] recarea, int reclen);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_wrnext(int fd, byte[] recarea, int reclen);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int cobfa_wrrec(int fd, byte[] recarea, int reclen, uint recnum);

		/// <summary>
		/// Takes the file access lock, waiting at most timeout; errcode receives the reason of a
		/// failure.
		/// </summary>
		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int LOCK_cobfa(ref uint timeout, ref uint errcode);

		[DllImport(LIBRARY, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int UNLOCK_cobfa(ref uint errcode);
	}
}
