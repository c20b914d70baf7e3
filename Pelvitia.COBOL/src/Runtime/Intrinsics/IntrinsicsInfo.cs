using System.Diagnostics;


namespace Pelvitia.COBOL.Runtime.Intrinsics
{
	/// <summary>
	/// Extended intrinsic function information.
	/// </summary>
	internal sealed class IntrinsicsInfo
	{
		// Function type constants
		internal const byte UNDEFINED = 127;
		/// <summary>
		/// Function codes run 0 to 10 with no gaps; UNDEFINED sits well outside that range.
		/// </summary>
		internal const byte MAX = 0;
		internal const byte MEAN = 1;
		internal const byte MEDIAN = 2;
		internal const byte MIDRANGE = 3;
		internal const byte MIN = 4;
		internal const byte ORD_MAX = 5;
		internal const byte ORD_MIN = 6;
		internal const byte PRESENT_VALUE = 7;
		internal const byte RANGE = 8;
		internal const byte SUM = 9;
		internal const byte VARIANCE = 10;

		// IntrinsicsInfo.intr_typ
		internal const byte STRING_INTERMEDIATE = 2;
		internal const int FALSE = 0;
		internal const int TRUE = 1;
		internal const byte PRESENT_FALSE = 0;      // Don't use PRESENT_VALUE
		internal const byte PRESENT_TRUE = 1;       // Use PRESENT_VALUE
		internal const byte FIXED_INTERMEDIATE = 0;
		internal const byte FLOATING_INTERMEDIATE = 1;

		internal COBOLData intr_col;
		internal int intr_len;		// Length of the input data displayed, 0 -> intx calculated intermediate value is unsigned integer.
		internal uint intr_cnt;      // the number of valid data
		internal int intr_ord;		// This value is defined by the SetOrdMax, SetOrdMin subroutine.
		internal byte intr_int;		// function type internal value to handle as shown in IntrinsicsInfo.
		internal byte intr_typ;		// function result master type 0:Binary 1:Floating 2:String.
		internal fixbuf intr_vX;
		internal fixbuf intr_vX2;
		internal double intr_vF;
		internal double intr_vF2;
		internal COBOLData intr_vA;
		internal int intr_vA_offset;
		internal int intr_err;
		internal uint intr_pas;
		internal fixbuf_list intr_xlk;
		internal double_list intr_flk;

		internal IntrinsicsInfo(byte zaFuncName, uint zaIntrType)
		{
			Debug.WriteLine($"--> intr_initialize(): {zaIntrType}");
			intr_cnt = 0;
			intr_int = zaFuncName;
			intr_len = 0; intr_ord = 0;
			// Only the low byte of zaIntrType is kept; higher bits are dropped, so a type code
			// above 255 wraps rather than failing.
			intr_typ = (byte)(zaIntrType & 0xFF); // Set function result master type(0:Binary 1:Floating 2:String).
			intr_vX = null; intr_vX2 = null;
			intr_vF = 0; intr_vF2 = 0;
			intr_err = 0;
			intr_xlk = null;
			intr_flk = null;
			intr_pas = 0;
		}

		/// <summary>
		/// Leaves intr_int and intr_typ at their default of zero, which reads as MAX with a binary
		/// result, not UNDEFINED; callers must set both before use.
		/// </summary>
		internal IntrinsicsInfo()
		{
			Debug.WriteLine($"--> intr_initialize()");
			intr_cnt = 0;
			intr_len = 0; intr_ord = 0;
			intr_vX = null; intr_vX2 = null;
			intr_vF = 0; intr_vF2 = 0;
			intr_err = 0;
			intr_xlk = null;
			intr_flk = null;
			intr_pas = 0;
		}
	}

	internal sealed class fixbuf_list
	{
		internal fixbuf[] car;
		internal fixbuf_list cdr;

		/// <summary>
		/// Pushes a new block in front of buflist, so the list runs newest first and a walk over
		/// cdr visits blocks in reverse order of creation.
		/// </summary>
		internal fixbuf_list(int len, fixbuf_list buflist)
		{
			// Each slot starts null; the block holds len entries that still have to be filled.
			car = new fixbuf[len];
			cdr = buflist;
		}
	}

	internal sealed class double_list
	{
		internal double[] car;
		internal double_list cdr;

		/// <summary>
		/// Same newest-first chaining as fixbuf_list, but slots start at 0.0 rather than null.
		/// </summary>
		internal double_list(int len, double_list dbllist)
		{
			car = new double[len];
			cdr = dbllist;
		}
	}
}
