/*
 * Routes nine file utility calls from managed code to native functions, one native function per
 * method. Each method pins its byte buffers with fixed, passes the raw pointers to the native
 * function and returns that function's int result unchanged. The methods share no state and need
 * no call order, so each call stands alone.
 */
namespace Pelvitia.COBOL.Runtime.Subroutines
{

	using Pelvitia.COBOL;
	using Pelvitia.COBOL.Runtime;
	using Pelvitia.COBOL.Runtime.ProgramControl;

	/// <summary>
	/// Fil001 to 009 driver class
	/// </summary>
	internal sealed class FileUtility : IComFileUtilityDriver
	{
		#region IComFileUtilityDriver メンバ

		/// <summary>
		/// Fil001
		/// </summary>
		public unsafe int COBF_CONVERT(ref byte[] zacobfinf)
		{
			int rc;
			// Pinning stops the garbage collector from moving the array while native code holds
			// its address. A null or empty array gives a null pointer.
			fixed (byte* pzacobfinf = zacobfinf)
			{
				// The array is pinned in place, not copied, so any change the native code makes to
				// the block is seen in the caller's array.
				rc = NativeFileUtility.native_COBFCONV(pzacobfinf);
			}
			return rc;
		}

		/// <summary>
		/// Fil002
		/// </summary>
		public unsafe int COBF_LOAD(ref byte[] zacobfinf)
		{
			int rc;
			fixed (byte* pzacobfinf = zacobfinf)
			{
				rc = NativeFileUtility.native_COBFLOAD(pzacobfinf);
			}
			return rc;
		}

		/// <summary>
		/// Fil003
		/// </summary>
		public unsafe int COBF_UNLOAD(ref byte[] zacobfinf)
		{
			int rc;
			fixed (byte* pzacobfinf = zacobfinf)
			{
				rc = NativeFileUtility.native_COBFULOD(pzacobfinf);
			}
			return rc;
		}

		/// <summary>
		/// Fil004
		/// </summary>
		public unsafe int COBF_SORT(ref byte[] zacobfinf)
		{
			int rc;
			fixed (byte* pzacobfinf = zacobfinf)
			{
				rc = NativeFileUtility.native_COBFSORT(pzacobfinf);
			}
			return rc;
		}

		/// <summary>
		/// Fil005
		/// </summary>
		public unsafe int COBF_REORGANIZE(ref byte[] zacobfinf)
		{
			int rc;
			fixed (byte* pzacobfinf = zacobfinf)
			{
				rc = NativeFileUtility.native_COBFREOG(pzacobfinf);
			}
			return rc;
		}

		/// <summary>
		/// Fil006
		/// </summary>
		public unsafe int COBF_COPY(ref byte[] zacobfinf)
		{
			int rc;
			fixed (byte* pzacobfinf = zacobfinf)
			{
				rc = NativeFileUtility.native_COBFCOPY(pzacobfinf);
			}
			return rc;
		}

		/// <summary>
		/// Fil007
		/// </summary>
		public unsafe int COBF_MOVE(ref byte[] zacobfinf)
		{
			int rc;
			fixed (byte* pzacobfinf = zacobfinf)
			{
				rc = NativeFileUtility.native_COBFMOVE(pzacobfinf);
			}
			return rc;
		}

		/// <summary>
		/// Fil008
		/// </summary>
		public unsafe int COBF_DELETE(ref byte[] zacobfinf)
		{
			int rc;
			fixed (byte* pzacobfinf = zacobfinf)
			{
				rc = NativeFileUtility.native_COBFDELT(pzacobfinf);
			}
			return rc;
		}

		/// <summary>
		/// Fil009
		/// </summary>
		public unsafe int COBF_CFURCOV(byte[] zarecovfile, byte[] zadmyfile, ref byte[] zamessage)
		{
			int rc;
			// All three buffers stay pinned together for the single native call. Each null or
			// empty buffer becomes its own null pointer.
			fixed (byte* _zarecovfile = zarecovfile, _zadmyfile = zadmyfile, _zamessage = zamessage)
			{
				rc = NativeFileUtility.native_COBFRCOV(_zarecovfile, _zadmyfile, _zamessage);
			}
			// The return code comes straight from native code and is not checked or mapped here.
			return rc;
		}

		#endregion
	}

}
