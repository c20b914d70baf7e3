using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using Pelvitia.COBOL;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.Environment;
using Pelvitia.COBOL.Runtime.IO.PrintFile;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.MeFtPrint
{
	/// <summary>
	/// The form print driver that LCLMain loads (IComMeFtPrintDriver): each request of a
	/// presentation file or print file with FORMAT goes to the form print engine (F4BJMP00),
	/// the file's handle staying in pscamea1. The engine's two-character return code becomes the
	/// return code and information code of the print group. Each static call pins managed memory
	/// only for the length of a single native call.
	/// </summary>
	public sealed class MiddleMeFt : IComMeFtPrintDriver
	{
		private const string ZCMEFCHKNM = "F4BJMICK.dll";
		private const string ZCMEFP00NM = "F4BJMP00.dll";
		[DllImport("F4BJMICK.dll", EntryPoint="ps_get_capability")]
		[SuppressUnmanagedCodeSecurity]
		private static extern int ps_get_capability_unmanaged();
		[DllImport("F4BJMICK.dll", EntryPoint="ps_query_support_level")]
		[SuppressUnmanagedCodeSecurity]
		private static extern int ps_query_support_level_unmanaged();
		/// <summary>
		/// Only MefpOpen states Cdecl. The other imports use the platform default calling
		/// convention.
		/// </summary>
		[DllImport("F4BJMP00.dll", EntryPoint="MefpOpen", CallingConvention=CallingConvention.Cdecl)]
		[SuppressUnmanagedCodeSecurity]
		private static extern IntPtr MefpOpen_unmanaged([In][Out][MarshalAs(UnmanagedType.LPStruct)] MEFTBLP.MEFPMECB mecb, [In][Out][MarshalAs(UnmanagedType.LPStruct)] MEFTBLP.MEFPDCOM dcom, IntPtr StringPtr, byte env);
		[DllImport("F4BJMP00.dll", EntryPoint="MefpClose")]
		[SuppressUnmanagedCodeSecurity]
		private static extern int MefpClose_unmanaged(IntPtr mefhandle, [In][Out][MarshalAs(UnmanagedType.LPStruct)] MEFTBLP.MEFPDCOM dcom);
		[DllImport("F4BJMP00.dll", EntryPoint="MefpRead")]
		[SuppressUnmanagedCodeSecurity]
		private static extern int MefpRead_unmanaged(IntPtr mefhandle, [In][Out][MarshalAs(UnmanagedType.LPStruct)] MEFTBLP.MEFPDCOM dcom, IntPtr record);
		[DllImport("F4BJMP00.dll", EntryPoint="MefpWrite")]
		[SuppressUnmanagedCodeSecurity]
		private static extern int MefpWrite_unmanaged(IntPtr mefhandle, [In][Out][MarshalAs(UnmanagedType.LPStruct)] MEFTBLP.MEFPDCOM dcom, IntPtr record);
		[DllImport("F4BJMP00.dll", EntryPoint="MefpPgctl")]
		[SuppressUnmanagedCodeSecurity]
		private static extern int MefpPgctl_unmanaged(IntPtr mefhandle, [In][Out][MarshalAs(UnmanagedType.LPStruct)] MEFTBLP.MEFPDCOM dcom, [In][Out][MarshalAs(UnmanagedType.LPStruct)] MEFTBLP.MEFPGINF pginf);
		[DllImport("F4BJMP00.dll", EntryPoint="MefpChgovl")]
		[SuppressUnmanagedCodeSecurity]
		private static extern int MefpChgovl_unmanaged(IntPtr mefhandle, [In][Out][MarshalAs(UnmanagedType.LPStruct)] MEFTBLP.MEFPDCOM dcom, [In][Out][MarshalAs(UnmanagedType.LPStruct)] MEFTBLP.MEFPOVL povl);
		[DllImport("F4BJMP00.dll", EntryPoint="MefpLWrite")]
		[SuppressUnmanagedCodeSecurity]
		private static extern int MefpLWrite_unmanaged(IntPtr mefhandle, [In][Out][MarshalAs(UnmanagedType.LPStruct)] MEFTBLP.MEFPDCOM dcom, IntPtr record);
		public MiddleMeFt()
		{
		}

		/// <summary>
		/// OPEN with the print information file named like the file (pscacflnm).
		/// </summary>
		public int qfdlmopr(PSCA psca)
		{
			MEFTBLP.MEFPMECB mecb = new MEFTBLP.MEFPMECB();
			MEFTBLP.MEFPDCOM dcom = new MEFTBLP.MEFPDCOM();
			mecb.mecb_envinf = MEFTBLP.MEFMP_FMT | MEFTBLP.MEFMP_COBOL;
			mecb.mecb_recleng = (uint)psca.pscarmax;
			psca.pscamea1 = MiddleMeFt.MefpOpen(mecb, dcom, psca.pscacflnm ?? "", 0);
			return MiddleMeFt.yrtncode(psca, dcom);
		}

		public int qfdlmcpr(PSCA psca)
		{
			MEFTBLP.MEFPDCOM dcom = new MEFTBLP.MEFPDCOM();
			MiddleMeFt.MefpClose((IntPtr)psca.pscamea1, dcom);
			return MiddleMeFt.yrtncode(psca, dcom);
		}

		public int qfdlmrpr(PSCA psca)
		{
			MEFTBLP.MEFPDCOM dcom = MiddleMeFt.yformat(psca, null);
			MiddleMeFt.MefpRead((IntPtr)psca.pscamea1, dcom, psca.pscareca);
			psca.pscarlen = (int)dcom.dcom_recleng;
			return MiddleMeFt.yrtncode(psca, dcom);
		}

		/// <summary>
		/// WRITE of the record with its format (up to 8 characters) and group.
		/// </summary>
		public int qfdlmwpr(PSCA psca)
		{
			MEFTBLP.MEFPDCOM dcom = MiddleMeFt.yformat(psca, null);
			MiddleMeFt.MefpWrite((IntPtr)psca.pscamea1, dcom, psca.pscareca);
			return MiddleMeFt.yrtncode(psca, dcom);
		}

		/// <summary>
		/// WRITE of a record whose format name is longer than 8 characters (xecifida).
		/// </summary>
		public int qfdlmwsp(PSCA psca)
		{
			MEFTBLP.MEFPDCOM dcom = MiddleMeFt.yformat(psca, psca.pscaedta.xecifida);
			MiddleMeFt.MefpLWrite((IntPtr)psca.pscamea1, dcom, psca.pscareca);
			return MiddleMeFt.yrtncode(psca, dcom);
		}

		/// <summary>
		/// The communication block of a record: format name (blank padded, or the long name),
		/// group name and record length.
		/// </summary>
		private static MEFTBLP.MEFPDCOM yformat(PSCA psca, string longname)
		{
			MEFTBLP.MEFPDCOM dcom = new MEFTBLP.MEFPDCOM();
			COBOLData fmt = psca.pscaedta.xecifid;
			COBOLData grp = psca.pscaedta.xecigpid;
			for (int i = 0; i < 8; i++)
			{
				dcom.dcom_mednam[i] = (fmt.Block != null && i < fmt.Length) ? fmt.Block[fmt.Offset + i] : (byte)' ';
				dcom.dcom_gnams[i] = (grp.Block != null && i < grp.Length) ? grp.Block[grp.Offset + i] : (byte)' ';
			}
			dcom.dcom_mednml = longname;
			dcom.dcom_recleng = (uint)psca.pscarlen;
			return dcom;
		}

		/// <summary>
		/// The engine's return code ("00" when it succeeded) as the return code and the
		/// information code of the request; the request itself was made, so 0.
		/// </summary>
		private static int yrtncode(PSCA psca, MEFTBLP.MEFPDCOM dcom)
		{
			char c0 = (char)dcom.dcom_rtncode[0], c1 = (char)dcom.dcom_rtncode[1];
			psca.pscacba1.pcbartcd = new char[] { c0, c1, '0', '0' };
			psca.pscacba1.pcbainfs = new char[] { c0, c1 };
			return 0;
		}
		internal static int ps_get_capability()
		{
			return MiddleMeFt.ps_get_capability_unmanaged();
		}
		internal static int ps_query_support_level()
		{
			return MiddleMeFt.ps_query_support_level_unmanaged();
		}
		/// <summary>
		/// The returned handle is what the caller passes to the other Mefp calls until MefpClose.
		/// </summary>
		internal static IntPtr MefpOpen(MEFTBLP.MEFPMECB mecb, MEFTBLP.MEFPDCOM dcom, string PrinterInfFile, byte env)
		{
			IntPtr result = (IntPtr)0;
			unsafe
			{
				// The bytes use the system ANSI code page. The pointer stays valid only inside
				// this block. A name is passed as a C string with its terminating zero byte. An
				// empty PrinterInfFile gives an empty array, which a fixed statement turns into a
				// null pointer.
				fixed (byte* ptr = Encoding.Default.GetBytes(PrinterInfFile.Length == 0 ? PrinterInfFile : PrinterInfFile + "\0"))
				{
					result = MiddleMeFt.MefpOpen_unmanaged(mecb, dcom, (IntPtr)((void*)ptr), env);
				}
			}
			return result;
		}
		internal static int MefpClose(IntPtr mefhandle, MEFTBLP.MEFPDCOM dcom)
		{
			return MiddleMeFt.MefpClose_unmanaged(mefhandle, dcom);
		}
		internal static int MefpRead(IntPtr mefhandle, MEFTBLP.MEFPDCOM dcom, COBOLData record)
		{
			int result;
			unsafe
			{
				// The pointer targets the record's slice inside its shared Block, starting at
				// Offset. Native code receives no length, so it relies on the record layout that
				// dcom describes. An Offset outside Block throws before the call.
				fixed (byte* ptr = &record.Block[record.Offset])
				{
					result = MiddleMeFt.MefpRead_unmanaged(mefhandle, dcom, (IntPtr)((void*)ptr));
				}
			}
			return result;
		}
		internal static int MefpWrite(IntPtr mefhandle, MEFTBLP.MEFPDCOM dcom, COBOLData record)
		{
			int result;
			unsafe
			{
				fixed (byte* ptr = &record.Block[record.Offset])
				{
					result = MiddleMeFt.MefpWrite_unmanaged(mefhandle, dcom, (IntPtr)((void*)ptr));
				}
			}
			return result;
		}
		internal static int MefpPgctl(IntPtr mefhandle, MEFTBLP.MEFPDCOM dcom, MEFTBLP.MEFPGINF pginf, byte[] fcdtbl)
		{
			int result;
			unsafe
			{
				// Taking &fcdtbl[0] throws IndexOutOfRangeException for an empty array and
				// NullReferenceException for null, so the caller must pass at least one element.
				fixed (byte* ptr = &fcdtbl[0])
				{
					// The table's address is stored in pginf just before the call, because the
					// array is pinned only inside this fixed block. After the call returns,
					// pgi_fcdtbl no longer points at pinned memory and must not be reused.
					pginf.pgi_fcdtbl = (IntPtr)((void*)ptr);
					result = MiddleMeFt.MefpPgctl_unmanaged(mefhandle, dcom, pginf);
				}
			}
			return result;
		}
		internal static int MefpChgovl(IntPtr mefhandle, MEFTBLP.MEFPDCOM dcom, MEFTBLP.MEFPOVL povl)
		{
			return MiddleMeFt.MefpChgovl_unmanaged(mefhandle, dcom, povl);
		}
		internal static int MefpLWrite(IntPtr mefhandle, MEFTBLP.MEFPDCOM dcom, COBOLData record)
		{
			int result;
			unsafe
			{
				fixed (byte* ptr = &record.Block[record.Offset])
				{
					result = MiddleMeFt.MefpLWrite_unmanaged(mefhandle, dcom, (IntPtr)((void*)ptr));
				}
			}
			return result;
		}
		internal static int MefpLWrite(IntPtr mefhandle, MEFTBLP.MEFPDCOM dcom, byte[] record)
		{
			int result;
			unsafe
			{
				// Unlike the COBOLData overload, this passes the whole array from index zero. A
				// null or empty array becomes a null pointer rather than an exception.
				fixed (byte* ptr = record)
				{
					result = MiddleMeFt.MefpLWrite_unmanaged(mefhandle, dcom, (IntPtr)((void*)ptr));
				}
			}
			return result;
		}
	}
}
