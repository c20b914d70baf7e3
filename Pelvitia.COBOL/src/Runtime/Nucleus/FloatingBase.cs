namespace Pelvitia.COBOL.Runtime.Nucleus
{
	using System;
	
	/// <summary>
	/// Pairs a COBOLData block with its NumericInfo. It also holds the code constants, the flag
	/// constants and the fixed-size packing structs used with them.
	/// </summary>
	public class FloatingBase
	{
		
		internal COBOLData Data;
		internal NumericInfo Info;
		/// <summary>
		/// Consecutive codes 1 through 5, all distinct, so one sbyte value picks exactly one of
		/// them.
		/// </summary>
		internal const sbyte ZCLEN2 = 1;
		internal const sbyte ZCLEN4 = 2;
		internal const sbyte ZCLEN8 = 3;
		internal const sbyte ZCLEN12 = 4;
		internal const sbyte ZCLEN16 = 5;
		/// <summary>
		/// Single-bit masks running down from the high bit, so any mix can be ORed into one byte
		/// and each tested alone with AND.
		/// </summary>
		internal const byte ZCDCPF = 0x80;
		internal const byte ZCMASF = 0x40;
		internal const byte ZCIXSF = 0x20;
		internal const byte ZCDPNT = 0x10;
		
		internal FloatingBase(COBOLData zadstData, NumericInfo zadstInfo)
		{
			Info = zadstInfo;
			Data = zadstData;
		}

        internal byte[] GetBytes()
        {
            return Data.Block;
        }

        /// <summary>
        /// Forty bytes, each 48. Readonly fixes only the reference, so a write to any element
        /// changes it for every user.
        /// </summary>
        internal static readonly byte[] ZCINIT0 = new byte[]{48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48,48};
		
		internal struct ztbin8tg
		{
		    internal uint ztbinend;
			internal int ztbintop;
			internal ztbin8tg(uint zabinend, int zabintop)
			{
			    ztbinend = zabinend;
				ztbintop = zabintop;
			}
            internal byte[] GetBytes()
            {
                byte[] b = new byte[8];
                // BitConverter follows machine byte order. On a little-endian machine, ztbinend=1
                // and ztbintop=-1 give 01 00 00 00 FF FF FF FF.
                System.Buffer.BlockCopy(BitConverter.GetBytes(ztbinend), 0, b, 0, 4);
                System.Buffer.BlockCopy(BitConverter.GetBytes(ztbintop), 0, b, 4, 4);
                return b;
            }
        }
		
		internal struct ztbin12tg
		{
		    internal uint ztbinend;
			internal uint ztbinmid;
			internal int ztbintop;
			internal ztbin12tg(uint zabinend, uint zabinmid, int zabintop)
			{
			    ztbinend = zabinend;
				ztbinmid = zabinmid;
				ztbintop = zabintop;
			}
            internal byte[] GetBytes()
            {
                byte[] b = new byte[12];
                // Same layout extended to three words: ztbinend at offset 0, ztbinmid at 4 and
                // ztbintop at 8. Only the top word is signed.
                System.Buffer.BlockCopy(BitConverter.GetBytes(ztbinend), 0, b, 0, 4);
                System.Buffer.BlockCopy(BitConverter.GetBytes(ztbinmid), 0, b, 4, 4);
                System.Buffer.BlockCopy(BitConverter.GetBytes(ztbintop), 0, b, 8, 4);
                return b;
            }
        }
		
		internal struct ztbin16tg
		{
		    internal uint ztbinend;
			internal uint ztbinmid2;
			internal uint ztbinmid1;
			internal int ztbintop;
			internal ztbin16tg(uint zabinend, uint zabinmid2, uint zabinmid1, int zabintop)
			{
			    ztbinend = zabinend;
				ztbinmid2 = zabinmid2;
				ztbinmid1 = zabinmid1;
				ztbintop = zabintop;
			}
            internal byte[] GetBytes()
            {
                byte[] b = new byte[16];
                // Note that ztbinmid2 is written before ztbinmid1, at offsets 4 and 8
                // respectively.
                System.Buffer.BlockCopy(BitConverter.GetBytes(ztbinend), 0, b, 0, 4);
                System.Buffer.BlockCopy(BitConverter.GetBytes(ztbinmid2), 0, b, 4, 4);
                System.Buffer.BlockCopy(BitConverter.GetBytes(ztbinmid1), 0, b, 8, 4);
                System.Buffer.BlockCopy(BitConverter.GetBytes(ztbintop), 0, b, 12, 4);
                return b;
            }
        }
	}
}
