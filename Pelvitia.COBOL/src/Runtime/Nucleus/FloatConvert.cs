using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Nucleus
{
	/// <summary>
	/// Conversions involving Floating-Point data items, where the other operand is not also a Floating-Point data item.
	/// </summary>
	public sealed class FloatConvert
	{
		/// <summary>
		/// The constructor is private so that the class is never instantiated; every conversion is
		/// a static entry point taking an ILI, a source item with its attribute word, and a
		/// destination item with its attribute word.
		/// </summary>
		private FloatConvert() { }

#region  EFBI  

		/// <param name="zaEFdata">Source Floating-Point External data item</param>
		/// <param name="zaEFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		public static int JMP2EFBI(ILI zaili, COBOLData zaEFdata, UInt32 zaEFinfo, COBOLData zaBIdata, UInt32 zaBIinfo)
		{
			int zacondit = 0;
			ExternalFloating zaEF = new ExternalFloating(zaEFdata, (NumericInfo)zaEFinfo);

			// The conversion builds a complete byte image sized from the destination length, and
			// the overflow or condition code comes back through the out parameter. The destination
			// is written afterwards in one copy, so the target storage is only touched once the
			// conversion has returned.
			byte[] zaBI = zaEF.ToBinary((NumericInfo)zaBIinfo, zaBIdata.Length, out zacondit);
			// Exactly zaBI.Length bytes are copied to the destination's offset within its block.
			// The destination therefore receives the bytes ToBinary produced, whatever their
			// count, and nothing outside that range is changed.
			ByteBlock.Copy(zaBIdata.Block, zaBIdata.Offset, zaBI, 0, zaBI.Length);
			
			// The code passed back is whatever ToBinary set. This method adds no overflow logic of
			// its own.
			return zacondit;
		}

		/// <param name="zaEFdata">Source Floating-Point External data item</param>
		/// <param name="zaEFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		public static int JMP2EFBI(ILI zaili, COBOLData zaEFdata, UInt32 zaEFinfo, out Int16 zaBIdata, UInt32 zaBIinfo)
		{
			int zacondit = 0;
			// An out parameter must be assigned on every path. Setting it to zero first means the
			// caller sees 0 if the conversion throws before the assignment below.
			zaBIdata = 0;

			ExternalFloating zaEF = new ExternalFloating(zaEFdata, (NumericInfo)zaEFinfo);
			// The 16-bit result and its condition code both come from ToInt16, so truncation or
			// overflow handling for the narrow destination is decided there.
			zaBIdata = zaEF.ToInt16((NumericInfo)zaBIinfo, out zacondit);

			return zacondit;
		}

		/// <param name="zaEFdata">Source Floating-Point External data item</param>
		/// <param name="zaEFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		public static int JMP2EFBI(ILI zaili, COBOLData zaEFdata, UInt32 zaEFinfo, out Int32 zaBIdata, UInt32 zaBIinfo)
		{
			int zacondit = 0;
			// Zeroed first for the same reason as the 16-bit overload: the out value is defined
			// before the conversion runs.
			zaBIdata = 0;

			ExternalFloating zaEF = new ExternalFloating(zaEFdata, (NumericInfo)zaEFinfo);
			zaBIdata = zaEF.ToInt32((NumericInfo)zaBIinfo, out zacondit);

			return zacondit;
		}

		/// <param name="zaEFdata">Source Floating-Point External data item</param>
		/// <param name="zaEFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		public static int JMP2EFBI(ILI zaili, COBOLData zaEFdata, UInt32 zaEFinfo, out Int64 zaBIdata, UInt32 zaBIinfo)
		{
			int zacondit = 0;
			// Zeroed first so the out value is defined before the conversion runs.
			zaBIdata = 0;

			ExternalFloating zaEF = new ExternalFloating(zaEFdata, (NumericInfo)zaEFinfo);
			zaBIdata = zaEF.ToInt64((NumericInfo)zaBIinfo, out zacondit);

			return zacondit;
		}

#endregion EFBI

#region  EFID

		public static int JMP2EFID(ILI zaili, COBOLData zaEFdata, UInt32 zaEFinfo, COBOLData zaIDdata, UInt32 zaIDinfo)
		{
			int zacondit = 0;

			ExternalFloating zaEF = new ExternalFloating(zaEFdata, (NumericInfo)zaEFinfo);
			// The packed-decimal image is sized from the destination length, and the condition
			// code is set by ToPackedDecimal.
			byte[] zaID = zaEF.ToPackedDecimal((NumericInfo)zaIDinfo, zaIDdata.Length, out zacondit);

			// The copy uses the length of the returned array rather than zaIDdata.Length.
			ByteBlock.Copy(zaIDdata.Block, zaIDdata.Offset, zaID, 0, zaID.Length);

			return zacondit;
		}

#endregion EFID

#region  EFED

		public static int JMP2EFED(ILI zaili, COBOLData zaEFdata, UInt32 zaEFinfo, COBOLData zaEDdata, UInt32 zaEDinfo)
		{
			int zacondit = 0;

			ExternalFloating zaEF = new ExternalFloating(zaEFdata, (NumericInfo)zaEFinfo);
			// The zoned-decimal image is sized from the destination length. The condition code is
			// set by ToZoneDecimal and is the value returned below.
			byte[] zaED = zaEF.ToZoneDecimal((NumericInfo)zaEDinfo, zaEDdata.Length, out zacondit);

			ByteBlock.Copy(zaEDdata.Block, zaEDdata.Offset, zaED, 0, zaED.Length);

			return zacondit;
		}

#endregion EFED

#region  EFIF

		public static int JMP2EFIF(ILI zaili, COBOLData zaEFdata, UInt32 zaEFinfo, COBOLData zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;

			ExternalFloating zaEF = new ExternalFloating(zaEFdata, (NumericInfo)zaEFinfo);
			// ToInternalFloating reports no condition, so this overload always returns 0.
			byte[] zaIF = zaEF.ToInternalFloating((NumericInfo)zaIFinfo, zaIFdata.Length);

			ByteBlock.Copy(zaIFdata.Block, zaIFdata.Offset, zaIF, 0, zaIF.Length);

			return zacondit;
		}

		public static int JMP2EFIF(ILI zaili, COBOLData zaEFdata, UInt32 zaEFinfo, out float zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			// The out value is assigned before conversion so that it is defined on every path.
			zaIFdata = 0f;

			ExternalFloating zaEF = new ExternalFloating(zaEFdata, (NumericInfo)zaEFinfo);
			// ToSingle reports no condition, so this overload always returns 0.
			zaIFdata = zaEF.ToSingle((NumericInfo)zaIFinfo);

			return zacondit;
		}

		public static int JMP2EFIF(ILI zaili, COBOLData zaEFdata, UInt32 zaEFinfo, out double zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			// The float literal 0f is widened to the double 0.0, so the initial value is exact.
			zaIFdata = 0f;

			ExternalFloating zaEF = new ExternalFloating(zaEFdata, (NumericInfo)zaEFinfo);
			zaIFdata = zaEF.ToDouble((NumericInfo)zaIFinfo);

			return zacondit;
		}

#endregion EFIF

#region  EFEF

		public static int JMP2EFEF(ILI zaili, COBOLData zaEFdataIn, UInt32 zaEFinfoIn, COBOLData zaEFdataOut, UInt32 zaEFinfoOut)
		{
			int zacondit = 0;

			var zaEFIn = new ExternalFloating(zaEFdataIn, (NumericInfo)zaEFinfoIn);
			// External-to-external conversion reports no condition code, so this method always
			// returns 0.
			byte[] zaEFOut = zaEFIn.ToExternalFloating((NumericInfo)zaEFinfoOut, zaEFdataOut.Length);

			ByteBlock.Copy(zaEFdataOut.Block, zaEFdataOut.Offset, zaEFOut, 0, zaEFOut.Length);

			return zacondit;
		}

#endregion EFEF

#region  BIEF  

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaEFdata">Destination Floating-Point External data item</param>
		/// <param name="zaEFinfo">Destination attributes</param>
		public static int JMP2BIEF(ILI zaili, COBOLData zaBIdata, UInt32 zaBIinfo, COBOLData zaEFdata, UInt32 zaEFinfo)
		{
			int zacondit = 0;

			// For this direction the constructor does the conversion itself. It receives the
			// source storage and its NumericType, both attribute words, and the destination
			// length. GetBytes then yields the finished destination image.
			var zaEF = new ExternalFloating(zaBIdata, NumericType.Binary, (NumericInfo)zaBIinfo, (NumericInfo)zaEFinfo, zaEFdata.Length);
			byte[] zaBI = zaEF.GetBytes();

			ByteBlock.Copy(zaEFdata.Block, zaEFdata.Offset, zaBI, 0, zaBI.Length);

			// No condition is reported when converting into external floating point, so this
			// method always returns 0.
			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaEFdata">Destination Floating-Point External data item</param>
		/// <param name="zaEFinfo">Destination attributes</param>
		public static int JMP2BIEF(ILI zaili, ref Int16 zaBIdata, UInt32 zaBIinfo, COBOLData zaEFdata, UInt32 zaEFinfo)
		{
			int zacondit = 0;

			// This overload passes the binary value directly rather than as storage, so no
			// NumericType is needed. The ref parameter is only read here.
			var zaEF = new ExternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaEFinfo, zaEFdata.Length);
			byte[] zaBI = zaEF.GetBytes();

			ByteBlock.Copy(zaEFdata.Block, zaEFdata.Offset, zaBI, 0, zaBI.Length);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaEFdata">Destination Floating-Point External data item</param>
		/// <param name="zaEFinfo">Destination attributes</param>
		public static int JMP2BIEF(ILI zaili, ref Int32 zaBIdata, UInt32 zaBIinfo, COBOLData zaEFdata, UInt32 zaEFinfo)
		{
			int zacondit = 0;

			// The value is passed to the constructor directly and is only read.
			var zaEF = new ExternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaEFinfo, zaEFdata.Length);
			byte[] zaBI = zaEF.GetBytes();

			ByteBlock.Copy(zaEFdata.Block, zaEFdata.Offset, zaBI, 0, zaBI.Length);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaEFdata">Destination Floating-Point External data item</param>
		/// <param name="zaEFinfo">Destination attributes</param>
		public static int JMP2BIEF(ILI zaili, ref Int64 zaBIdata, UInt32 zaBIinfo, COBOLData zaEFdata, UInt32 zaEFinfo)
		{
			int zacondit = 0;

			// The value is passed to the constructor directly and is only read.
			var zaEF = new ExternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaEFinfo, zaEFdata.Length);
			byte[] zaBI = zaEF.GetBytes();

			ByteBlock.Copy(zaEFdata.Block, zaEFdata.Offset, zaBI, 0, zaBI.Length);

			return zacondit;
		}

#endregion BIEF

#region  IDEF

		/// <param name="zaIDdata">Source Packed Decimal data item</param>
		/// <param name="zaIDinfo">Source attributes</param>
		/// <param name="zaEFdata">Destination Floating-Point External data item</param>
		/// <param name="zaEFinfo">Destination attributes</param>
		public static int JMP2IDEF(ILI zaili, COBOLData zaIDdata, UInt32 zaIDinfo, COBOLData zaEFdata, UInt32 zaEFinfo)
		{
			int zacondit = 0;

			// The packed-decimal source is described by NumericType.PackedDecimal together with
			// its attribute word. This method always returns 0.
			var zaEF = new ExternalFloating(zaIDdata, NumericType.PackedDecimal, (NumericInfo)zaIDinfo, (NumericInfo)zaEFinfo, zaEFdata.Length);
			byte[] zaID = zaEF.GetBytes();

			ByteBlock.Copy(zaEFdata.Block, zaEFdata.Offset, zaID, 0, zaID.Length);

			return zacondit;
		}

#endregion IDEF

#region  EDEF

		/// <param name="zaEDdata">Source Zoned data item</param>
		/// <param name="zaEDinfo">Source attributes</param>
		/// <param name="zaEFdata">Destination Floating-Point External data item</param>
		/// <param name="zaEFinfo">Destination attributes</param>
		public static int JMP2EDEF(ILI zaili, COBOLData zaEDdata, UInt32 zaEDinfo, COBOLData zaEFdata, UInt32 zaEFinfo)
		{
			int zacondit = 0;

			// The zoned source is described by NumericType.ZoneDecimal together with its attribute
			// word. This method always returns 0.
			var zaEF = new ExternalFloating(zaEDdata, NumericType.ZoneDecimal, (NumericInfo)zaEDinfo, (NumericInfo)zaEFinfo, zaEFdata.Length);
			byte[] zaED = zaEF.GetBytes();

			ByteBlock.Copy(zaEFdata.Block, zaEFdata.Offset, zaED, 0, zaED.Length);

			return zacondit;
		}

#endregion EDEF

#region  IFBI

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, COBOLData zaIFdata, UInt32 zaIFinfo, COBOLData zaBIdata, UInt32 zaBIinfo)
		{
			// NOFL holds the overflow flag that ToBinary reports: 1 on overflow, 0 otherwise, as
			// documented above.
			int NOFL = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// The destination image is sized from zaBIdata.Length. Overflow is detected inside
			// ToBinary before any storage is written.
			byte[] zaBI = zaIF.ToBinary((NumericInfo)zaBIinfo, zaBIdata.Length, out NOFL);

			// The destination is written even when NOFL is 1, so the caller must test the return
			// value rather than rely on the destination being left unchanged.
			ByteBlock.Copy(zaBIdata.Block, zaBIdata.Offset, zaBI, 0, zaBI.Length);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, ref float zaIFdata, UInt32 zaIFinfo, COBOLData zaBIdata, UInt32 zaBIinfo)
		{
			int NOFL = 0;

			// The float value is passed to the constructor, and the ref parameter is only read.
			// The overflow code comes back through NOFL exactly as in the storage-based overload.
			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			byte[] zaBI = zaIF.ToBinary((NumericInfo)zaBIinfo, zaBIdata.Length, out NOFL);

			ByteBlock.Copy(zaBIdata.Block, zaBIdata.Offset, zaBI, 0, zaBI.Length);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, ref double zaIFdata, UInt32 zaIFinfo, COBOLData zaBIdata, UInt32 zaBIinfo)
		{
			int NOFL = 0;

			// The double source uses the same path as the float source. Only the constructor
			// overload differs.
			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			byte[] zaBI = zaIF.ToBinary((NumericInfo)zaBIinfo, zaBIdata.Length, out NOFL);

			ByteBlock.Copy(zaBIdata.Block, zaBIdata.Offset, zaBI, 0, zaBI.Length);

			return NOFL;
		}


		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, COBOLData zaIFdata, UInt32 zaIFinfo, out Int16 zaBIdata, UInt32 zaBIinfo)
		{
			// The out value is zeroed before anything else so it is assigned on every path. On
			// overflow, the value actually stored is whatever ToInt16 returned.
			zaBIdata = 0;
			int NOFL = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// The 16-bit range check lives in ToInt16, and its overflow flag is the result of this
			// method.
			zaBIdata = zaIF.ToInt16((NumericInfo)zaBIinfo, out NOFL);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, COBOLData zaIFdata, UInt32 zaIFinfo, out Int32 zaBIdata, UInt32 zaBIinfo)
		{
			int NOFL = 0;
			zaBIdata = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// The 32-bit result and its overflow flag both come from ToInt32.
			zaBIdata = zaIF.ToInt32((NumericInfo)zaBIinfo, out NOFL);

			return NOFL;
		}


		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, COBOLData zaIFdata, UInt32 zaIFinfo, out Int64 zaBIdata, UInt32 zaBIinfo)
		{
			int NOFL = 0;
			zaBIdata = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// The 64-bit result and its overflow flag both come from ToInt64.
			zaBIdata = zaIF.ToInt64((NumericInfo)zaBIinfo, out NOFL);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, ref float zaIFdata, UInt32 zaIFinfo, out Int16 zaBIdata, UInt32 zaBIinfo)
		{
			int NOFL = 0;
			zaBIdata = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// A float source going to a 16-bit destination. The out value was zeroed first so it
			// is assigned on every path.
			zaBIdata = zaIF.ToInt16((NumericInfo)zaBIinfo, out NOFL);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, ref float zaIFdata, UInt32 zaIFinfo, out Int32 zaBIdata, UInt32 zaBIinfo)
		{
			int NOFL = 0;
			zaBIdata = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// A float source going to a 32-bit destination. The overflow flag comes from ToInt32.
			zaBIdata = zaIF.ToInt32((NumericInfo)zaBIinfo, out NOFL);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, ref float zaIFdata, UInt32 zaIFinfo, out Int64 zaBIdata, UInt32 zaBIinfo)
		{
			int NOFL = 0;
			zaBIdata = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// A float source going to a 64-bit destination. The overflow flag comes from ToInt64.
			zaBIdata = zaIF.ToInt64((NumericInfo)zaBIinfo, out NOFL);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, ref double zaIFdata, UInt32 zaIFinfo, out Int16 zaBIdata, UInt32 zaBIinfo)
		{
			int NOFL = 0;
			zaBIdata = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// A double source going to a 16-bit destination. The overflow flag comes from ToInt16.
			zaBIdata = zaIF.ToInt16((NumericInfo)zaBIinfo, out NOFL);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, ref double zaIFdata, UInt32 zaIFinfo, out Int32 zaBIdata, UInt32 zaBIinfo)
		{
			int NOFL = 0;
			zaBIdata = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// A double source going to a 32-bit destination. The overflow flag comes from ToInt32.
			zaBIdata = zaIF.ToInt32((NumericInfo)zaBIinfo, out NOFL);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaBIdata">Destination Binary data item</param>
		/// <param name="zaBIinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFBI(ILI zaili, ref double zaIFdata, UInt32 zaIFinfo, out Int64 zaBIdata, UInt32 zaBIinfo)
		{
			int NOFL = 0;
			zaBIdata = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// A double source going to a 64-bit destination. The overflow flag comes from ToInt64.
			zaBIdata = zaIF.ToInt64((NumericInfo)zaBIinfo, out NOFL);

			return NOFL;
		}

#endregion IFBI

#region  IFID

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaIDdata">Destination Packed Decimal data item</param>
		/// <param name="zaIDinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFID(ILI zaili, COBOLData zaIFdata, UInt32 zaIFinfo, COBOLData zaIDdata, UInt32 zaIDinfo)
		{
			int NOFL = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// Packed-decimal output is sized from zaIDdata.Length, and the overflow flag comes
			// from ToPackedDecimal.
			byte[] zaID = zaIF.ToPackedDecimal((NumericInfo)zaIDinfo, zaIDdata.Length, out NOFL);

			// Storage is written regardless of NOFL, so the caller must check the returned flag.
			ByteBlock.Copy(zaIDdata.Block, zaIDdata.Offset, zaID, 0, zaID.Length);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaIDdata">Destination Packed Decimal data item</param>
		/// <param name="zaIDinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFID(ILI zaili, ref float zaIFdata, UInt32 zaIFinfo, COBOLData zaIDdata, UInt32 zaIDinfo)
		{
			int NOFL = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			byte[] zaID = zaIF.ToPackedDecimal((NumericInfo)zaIDinfo, zaIDdata.Length, out NOFL);

			ByteBlock.Copy(zaIDdata.Block, zaIDdata.Offset, zaID, 0, zaID.Length);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaIDdata">Destination Packed Decimal data item</param>
		/// <param name="zaIDinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFID(ILI zaili, ref double zaIFdata, UInt32 zaIFinfo, COBOLData zaIDdata, UInt32 zaIDinfo)
		{
			int NOFL = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			byte[] zaID = zaIF.ToPackedDecimal((NumericInfo)zaIDinfo, zaIDdata.Length, out NOFL);

			ByteBlock.Copy(zaIDdata.Block, zaIDdata.Offset, zaID, 0, zaID.Length);

			return NOFL;
		}
#endregion IFID

#region  IFED

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaEDdata">Destination Zoned data item</param>
		/// <param name="zaEDinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFED(ILI zaili, COBOLData zaIFdata, UInt32 zaIFinfo, COBOLData zaEDdata, UInt32 zaEDinfo)
		{
			int NOFL = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// Zoned output is sized from zaEDdata.Length, and the overflow flag comes from
			// ToZoneDecimal.
			byte[] zaED = zaIF.ToZoneDecimal((NumericInfo)zaEDinfo, zaEDdata.Length, out NOFL);

			// Storage is written regardless of NOFL, so the caller must check the returned flag.
			ByteBlock.Copy(zaEDdata.Block, zaEDdata.Offset, zaED, 0, zaED.Length);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaEDdata">Destination Zoned data item</param>
		/// <param name="zaEDinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFED(ILI zaili, ref float zaIFdata, UInt32 zaIFinfo, COBOLData zaEDdata, UInt32 zaEDinfo)
		{
			int NOFL = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			byte[] zaED = zaIF.ToZoneDecimal((NumericInfo)zaEDinfo, zaEDdata.Length, out NOFL);

			ByteBlock.Copy(zaEDdata.Block, zaEDdata.Offset, zaED, 0, zaED.Length);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaEDdata">Destination Zoned data item</param>
		/// <param name="zaEDinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFED(ILI zaili, ref double zaIFdata, UInt32 zaIFinfo, COBOLData zaEDdata, UInt32 zaEDinfo)
		{
			int NOFL = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			byte[] zaED = zaIF.ToZoneDecimal((NumericInfo)zaEDinfo, zaEDdata.Length, out NOFL);

			ByteBlock.Copy(zaEDdata.Block, zaEDdata.Offset, zaED, 0, zaED.Length);

			return NOFL;
		}

#endregion IFED

#region  IFEF

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaEFdata">Destination Floating-Point External data item</param>
		/// <param name="zaEFinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFEF(ILI zaili, COBOLData zaIFdata, UInt32 zaIFinfo, COBOLData zaEFdata, UInt32 zaEFinfo)
		{
			int NOFL = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			// Unlike the EF-to-IF direction, converting internal to external floating point can
			// report overflow through NOFL.
			byte[] zaEF = zaIF.ToExternalFloating((NumericInfo)zaEFinfo, zaEFdata.Length, out NOFL);

			// The external image is copied even when NOFL is 1.
			ByteBlock.Copy(zaEFdata.Block, zaEFdata.Offset, zaEF, 0, zaEF.Length);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaEFdata">Destination Floating-Point External data item</param>
		/// <param name="zaEFinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFEF(ILI zaili, ref float zaIFdata, UInt32 zaIFinfo, COBOLData zaEFdata, UInt32 zaEFinfo)
		{
			int NOFL = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			byte[] zaEF = zaIF.ToExternalFloating((NumericInfo)zaEFinfo, zaEFdata.Length, out NOFL);

			ByteBlock.Copy(zaEFdata.Block, zaEFdata.Offset, zaEF, 0, zaEF.Length);

			return NOFL;
		}

		/// <param name="zaIFdata">Source Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Source attributes</param>
		/// <param name="zaEFdata">Destination Floating-Point External data item</param>
		/// <param name="zaEFinfo">Destination attributes</param>
		/// <returns>1 if overflow, 0 otherwise</returns>
		public static int JMP2IFEF(ILI zaili, ref double zaIFdata, UInt32 zaIFinfo, COBOLData zaEFdata, UInt32 zaEFinfo)
		{
			int NOFL = 0;

			InternalFloating zaIF = new InternalFloating(zaIFdata, (NumericInfo)zaIFinfo);
			byte[] zaEF = zaIF.ToExternalFloating((NumericInfo)zaEFinfo, zaEFdata.Length, out NOFL);

			ByteBlock.Copy(zaEFdata.Block, zaEFdata.Offset, zaEF, 0, zaEF.Length);

			return NOFL;
		}

#endregion IFEF

#region  BIIF

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, COBOLData zaBIdata, UInt32 zaBIinfo, COBOLData zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;

			// The final argument is the destination attribute word cast to int, not
			// zaIFdata.Length. The constructor performs the conversion, and this method always
			// returns 0.
			InternalFloating zaIF = new InternalFloating(zaBIdata, NumericType.Binary, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			byte[] zaBI = zaIF.GetBytes();

			// The copy length comes from the array GetBytes returns.
			ByteBlock.Copy(zaIFdata.Block, zaIFdata.Offset, zaBI, 0, zaBI.Length);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, COBOLData zaBIdata, UInt32 zaBIinfo, out float zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaBIdata, NumericType.Binary, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			// The single-precision result is taken directly from ToSingle. No condition is
			// reported, so this method returns 0.
			zaIFdata = zaIF.ToSingle((NumericInfo)zaIFinfo);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, COBOLData zaBIdata, UInt32 zaBIinfo, out double zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaBIdata, NumericType.Binary, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			zaIFdata = zaIF.ToDouble((NumericInfo)zaIFinfo);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, ref Int16 zaBIdata, UInt32 zaBIinfo, COBOLData zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;

			// The binary value is passed directly rather than as storage, and the ref parameter is
			// only read.
			InternalFloating zaIF = new InternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			byte[] zaBI = zaIF.GetBytes();

			ByteBlock.Copy(zaIFdata.Block, zaIFdata.Offset, zaBI, 0, zaBI.Length);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, ref Int16 zaBIdata, UInt32 zaBIinfo, out float zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			zaIFdata = zaIF.ToSingle((NumericInfo)zaIFinfo);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, ref Int16 zaBIdata, UInt32 zaBIinfo, out double zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			zaIFdata = zaIF.ToDouble((NumericInfo)zaIFinfo);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, ref Int32 zaBIdata, UInt32 zaBIinfo, COBOLData zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;

			InternalFloating zaIF = new InternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			byte[] zaBI = zaIF.GetBytes();

			ByteBlock.Copy(zaIFdata.Block, zaIFdata.Offset, zaBI, 0, zaBI.Length);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, ref Int32 zaBIdata, UInt32 zaBIinfo, out float zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			zaIFdata = zaIF.ToSingle((NumericInfo)zaIFinfo);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, ref Int32 zaBIdata, UInt32 zaBIinfo, out double zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			zaIFdata = zaIF.ToDouble((NumericInfo)zaIFinfo);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, ref Int64 zaBIdata, UInt32 zaBIinfo, COBOLData zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;

			InternalFloating zaIF = new InternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			byte[] zaBI = zaIF.GetBytes();

			ByteBlock.Copy(zaIFdata.Block, zaIFdata.Offset, zaBI, 0, zaBI.Length);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, ref Int64 zaBIdata, UInt32 zaBIinfo, out float zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			zaIFdata = zaIF.ToSingle((NumericInfo)zaIFinfo);

			return zacondit;
		}

		/// <param name="zaBIdata">Source Binary data item</param>
		/// <param name="zaBIinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2BIIF(ILI zaili, ref Int64 zaBIdata, UInt32 zaBIinfo, out double zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaBIdata, (NumericInfo)zaBIinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			zaIFdata = zaIF.ToDouble((NumericInfo)zaIFinfo);

			return zacondit;
		}
#endregion BIIF

#region  IDIF 

		/// <param name="zaIDdata">Source Packed Decimal data item</param>
		/// <param name="zaIDinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2IDIF(ILI zaili, COBOLData zaIDdata, UInt32 zaIDinfo, COBOLData zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;

			// The packed-decimal source is converted inside the constructor using both attribute
			// words. This method always returns 0.
			InternalFloating zaIF = new InternalFloating(zaIDdata, NumericType.PackedDecimal, (NumericInfo)zaIDinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			byte[] zaID = zaIF.GetBytes();

			ByteBlock.Copy(zaIFdata.Block, zaIFdata.Offset, zaID, 0, zaID.Length);

			return zacondit;
		}

		/// <param name="zaIDdata">Source Packed Decimal data item</param>
		/// <param name="zaIDinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2IDIF(ILI zaili, COBOLData zaIDdata, UInt32 zaIDinfo, out float zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaIDdata, NumericType.PackedDecimal, (NumericInfo)zaIDinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			zaIFdata = zaIF.ToSingle((NumericInfo)zaIFinfo);

			return zacondit;
		}

		/// <param name="zaIDdata">Source Packed Decimal data item</param>
		/// <param name="zaIDinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2IDIF(ILI zaili, COBOLData zaIDdata, UInt32 zaIDinfo, out double zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaIDdata, NumericType.PackedDecimal, (NumericInfo)zaIDinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			zaIFdata = zaIF.ToDouble((NumericInfo)zaIFinfo);

			return zacondit;
		}
#endregion IDIF 

#region  EDIF

		/// <param name="zaEDdata">Source Zoned data item</param>
		/// <param name="zaEDinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2EDIF(ILI zaili, COBOLData zaEDdata, UInt32 zaEDinfo, COBOLData zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;

			// The zoned source is converted inside the constructor using both attribute words.
			// This method always returns 0.
			InternalFloating zaIF = new InternalFloating(zaEDdata, NumericType.ZoneDecimal, (NumericInfo)zaEDinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			byte[] zaED = zaIF.GetBytes();

			ByteBlock.Copy(zaIFdata.Block, zaIFdata.Offset, zaED, 0, zaED.Length);

			return zacondit;
		}

		/// <param name="zaEDdata">Source Zoned data item</param>
		/// <param name="zaEDinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2EDIF(ILI zaili, COBOLData zaEDdata, UInt32 zaEDinfo, out float zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaEDdata, NumericType.ZoneDecimal, (NumericInfo)zaEDinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			zaIFdata = zaIF.ToSingle((NumericInfo)zaIFinfo);

			return zacondit;
		}

		/// <param name="zaEDdata">Source Zoned data item</param>
		/// <param name="zaEDinfo">Source attributes</param>
		/// <param name="zaIFdata">Destination Floating-Point Internal data item</param>
		/// <param name="zaIFinfo">Destination attributes</param>
		public static int JMP2EDIF(ILI zaili, COBOLData zaEDdata, UInt32 zaEDinfo, out double zaIFdata, UInt32 zaIFinfo)
		{
			int zacondit = 0;
			zaIFdata = 0f;

			InternalFloating zaIF = new InternalFloating(zaEDdata, NumericType.ZoneDecimal, (NumericInfo)zaEDinfo, (NumericInfo)zaIFinfo, (int)zaIFinfo);
			zaIFdata = zaIF.ToDouble((NumericInfo)zaIFinfo);

			return zacondit;
		}
#endregion EDIF
	}
}
