/*
 * Static helpers that size and finish host-variable buffers for SQL calls. Each one branches on
 * the LIACODE value of the RCB passed in, and two of them also branch on a type code. ygethostleng
 * computes a buffer length from the low byte of a type word and a host length. ysetcharnull writes
 * a zero terminator of one or two bytes at an offset, into unmanaged memory or a byte array.
 * ysetpadding rewrites trailing two-byte pairs of a byte array from one value to another, and no
 * state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.Runtime.SQL
{
	/// <summary>
	/// Class to support encoding of data for SQL 
	/// This contains just static methods, so it is sealed.
	/// </summary>
	public sealed class SQLEncoding
	{
		/// <summary>
		/// Constructor
		/// </summary>
		private SQLEncoding() { }

		/// <summary>
		/// Null-terminate a character string
		/// </summary>
		public static void ysetcharnull(ProgramControl.RCB zarcb, ref System.IntPtr zabufptr, uint zachartype, int zavaluel, int zavrchrl)
		{
			// For types 129 and 131–134 the zero goes at zavaluel, otherwise at zavrchrl. LIACODE
			// 0 writes two bytes, 1 writes one byte at zavaluel but two at zavrchrl, and 2 writes
			// one byte either way. Any other LIACODE writes nothing.
			switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
			{
				case 0:
					switch (zachartype)
					{
						case 129:
						case 131:
						case 132:
						case 133:
						case 134:
							Marshal.WriteInt16(zabufptr, zavaluel, 0);
							break;
						default:
							Marshal.WriteInt16(zabufptr, zavrchrl, 0);
							break;
					}
					break;
				case 1:
					switch (zachartype)
					{
						case 129:
						case 131:
						case 132:
						case 133:
						case 134:
							Marshal.WriteByte(zabufptr, zavaluel, 0);
							break;
						default:
							Marshal.WriteInt16(zabufptr, zavrchrl, 0);
							break;
					}
					break;
				case 2:
					switch (zachartype)
					{
						case 129:
						case 131:
						case 132:
						case 133:
						case 134:
							Marshal.WriteByte(zabufptr, zavaluel, 0);
							break;
						default:
							Marshal.WriteByte(zabufptr, zavrchrl, 0);
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Null-terminate a character string
		/// </summary>
		public static void ysetcharnull(ProgramControl.RCB zarcb, ref byte[] zabytes, uint zachartype, int zavaluel, int zavrchrl)
		{
			// Mirrors the IntPtr overload case for case, passing a count of 2 or 1 to
			// ByteBlock.Set where the other overload uses WriteInt16 or WriteByte.
			switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
			{
				case 0:
					switch (zachartype)
					{
						case 129:
						case 131:
						case 132:
						case 133:
						case 134:
							ByteBlock.Set(zabytes, zavaluel, 0, 2);
							break;
						default:
							ByteBlock.Set(zabytes, zavrchrl, 0, 2);
							break;
					}
					break;
				case 1:
					switch (zachartype)
					{
						case 129:
						case 131:
						case 132:
						case 133:
						case 134:
							ByteBlock.Set(zabytes, zavaluel, 0, 1);
							break;
						default:
							ByteBlock.Set(zabytes, zavrchrl, 0, 2);
							break;
					}
					break;
				case 2:
					switch (zachartype)
					{
						case 129:
						case 131:
						case 132:
						case 133:
						case 134:
							ByteBlock.Set(zabytes, zavaluel, 0, 1);
							break;
						default:
							ByteBlock.Set(zabytes, zavrchrl, 0, 1);
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Returns a length derived from zahstleng for the type in the low byte of zaSqlTipb, and
		/// any type not listed returns 0. Doubled forms add 2 and single forms add 1. Types 131/132
		/// and 147/148 first subtract 2 from zahstleng, and 133/134 and 149/150 subtract 4.
		/// </summary>
		public static int ygethostleng(ProgramControl.RCB zarcb, SortedDictionary<uint, uint> zaSqlOpeOptions,
			uint zaSqlTipb, int zahstleng)
		{
			int ln = 0;
			uint typeinref = zaSqlTipb & 0x000000FF;
			uint ui;
			switch (typeinref)
			{
				case 129:
					switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
					{
						case 0:
							// With zahstleng 10 this gives 22.
							ln = zahstleng * 2 + 2;
							break;
						case 1:
						case 2:
							// Option 17 equal to 1 selects the doubled length; any other value, or
							// no entry for 17, gives zahstleng + 1 (10 gives 11).
							if (zaSqlOpeOptions.TryGetValue(17u, out ui))
							{
								if (1u == ui)
								{
									ln = zahstleng * 2 + 2;
								}
								else
								{
									ln = zahstleng + 1;
								}
							}
							else
							{
								ln = zahstleng + 1;
							}
							break;
					}
					break;
				case 145:
					switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
					{
						case 0:
						case 1:
							// Under LIACODE 0 or 1 type 145 is not doubled: 10 gives 12.
							ln = zahstleng + 2;
							break;
						case 2:
							if (zaSqlOpeOptions.TryGetValue(17u, out ui))
							{
								if (1u == ui)
								{
									ln = zahstleng * 2 + 2;
								}
								else
								{
									ln = zahstleng + 1;
								}
							}
							else
							{
								ln = zahstleng + 1;
							}
							break;
					}
					break;
				case 131:
				case 132:
					switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
					{
						case 0:
							// With zahstleng 12 this gives (12 - 2) * 2 + 2 = 22.
							ln = (zahstleng - 2) * 2 + 2;
							break;
						case 1:
						case 2:
							if (zaSqlOpeOptions.TryGetValue(17u, out ui))
							{
								if (1u == ui)
								{
									ln = (zahstleng - 2) * 2 + 2;
								}
								else
								{
									ln = (zahstleng - 2) + 1;
								}
							}
							else
							{
								ln = (zahstleng - 2) + 1;
							}
							break;
					}
					break;
				case 133:
				case 134:
					switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
					{
						case 0:
							ln = (zahstleng - 4) * 2 + 2;
							break;
						case 1:
						case 2:
							if (zaSqlOpeOptions.TryGetValue(17u, out ui))
							{
								if (1u == ui)
								{
									ln = (zahstleng - 4) * 2 + 2;
								}
								else
								{
									ln = (zahstleng - 4) + 1;
								}
							}
							else
							{
								ln = (zahstleng - 4) + 1;
							}
							break;
					}
					break;
				case 147:
				case 148:
					switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
					{
						case 0:
						case 1:
							// Adds 2 without doubling, so zahstleng 12 gives 12.
							ln = (zahstleng - 2) + 2;
							break;
						case 2:
							if (zaSqlOpeOptions.TryGetValue(17u, out ui))
							{
								if (1u == ui)
								{
									ln = (zahstleng - 2) * 2 + 2;
								}
								else
								{
									ln = (zahstleng - 2) + 1;
								}
							}
							else
							{
								ln = (zahstleng - 2) + 1;
							}
							break;
					}
					break;
				case 149:
				case 150:
					switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
					{
						case 0:
						case 1:
							ln = (zahstleng - 4) + 2;
							break;
						case 2:
							if (zaSqlOpeOptions.TryGetValue(17u, out ui))
							{
								if (1u == ui)
								{
									ln = (zahstleng - 4) * 2 + 2;
								}
								else
								{
									ln = (zahstleng - 4) + 1;
								}
							}
							else
							{
								ln = (zahstleng - 4) + 1;
							}
							break;
					}
					break;
				// Types 35, 37 and 83 return zahstleng unchanged.
				case 35:
				case 37:
					ln = zahstleng; break;
				case 49:
				case 50:
				case 51:
				case 52:
				case 65:
					// The length comes from bits 16–23 of zaSqlTipb and ignores zahstleng: a value
					// of 8 there gives 12.
					ln = (((int)zaSqlTipb >> 16) & 0x000000FF) + 4; break;
				case 83:
					ln = zahstleng;
					break;
			}
			return ln;
		}

		/// <summary>
		/// zaSqlOption 1 and 2 swap the roles of the two byte pairs.
		/// </summary>
		public static void ysetpadding(ProgramControl.RCB zarcb, uint zaSqlOption, int zavrchrl, ref byte[] zahostbytes)
		{
			int i;
			// Both pairs stay zero when LIACODE or zaSqlOption matches no case, and the loop then
			// leaves the bytes unchanged.
			byte[] destbyte = new byte[2];
			byte[] srcbyte = new byte[2];

			switch (zarcb.RCBWCILI.ILILIAA.LIACODE)
			{
				case 0:
				case 1:
					switch (zaSqlOption)
					{
						case 1:
							destbyte[0] = 0x00;
							destbyte[1] = 0x30;
							srcbyte[0] = 0x20;
							srcbyte[1] = 0x00;
							break;
						case 2:
							destbyte[0] = 0x20;
							destbyte[1] = 0x00;
							srcbyte[0] = 0x00;
							srcbyte[1] = 0x30;
							break;
					}
					break;
				case 2:
					switch (zaSqlOption)
					{
						case 1:
							destbyte[0] = 0x81;
							destbyte[1] = 0x40;
							srcbyte[0] = 0x20;
							srcbyte[1] = 0x20;
							break;
						case 2:
							destbyte[0] = 0x20;
							destbyte[1] = 0x20;
							srcbyte[0] = 0x81;
							srcbyte[1] = 0x40;
							break;
						default:
							break;
					}
					break;
				default:
					break;
			}

			// Walks backwards in two-byte steps from zavrchrl - 2, so zavrchrl 6 visits offsets 4,
			// 2 and 0, and an odd zavrchrl leaves byte 0 unexamined.
			for (i = zavrchrl - 2; i >= 0; i = i - 2)
			{
				// A pair equal to destbyte is replaced, and a pair already equal to srcbyte is
				// passed over.
				if (zahostbytes[i + 0] == destbyte[0] && zahostbytes[i + 1] == destbyte[1])
				{
					zahostbytes[i + 0] = srcbyte[0];
					zahostbytes[i + 1] = srcbyte[1];
				}
				else if (zahostbytes[i + 0] != srcbyte[0] || zahostbytes[i + 1] != srcbyte[1])
				{
					// The first pair matching neither value ends the trailing run, so pairs before
					// it are never touched.
					break;
				}
			}
		}
	}
}
