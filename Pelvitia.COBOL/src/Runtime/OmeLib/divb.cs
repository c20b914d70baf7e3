/*
 * Divides one signed 128-bit two's-complement integer by another, each passed as a high and a low
 * 64-bit word, using a shift-and-subtract loop in DIVBR. The quotient truncates toward zero and
 * the remainder takes the dividend's sign; for example, -7 / 2 gives -3 and -1. REMB and REMB_I8
 * keep only the remainder, DIVBN only the quotient, and DIVBR_I8 both.
 */
using Pelvitia.COBOL.Runtime;
using System;
using System.Data.Common;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class divb
    {
        public static long REMB_I8(ulong OPD2_IMM0, ulong OPD2_IMM1,
		 						  ulong OPD3_IMM0, ulong OPD3_IMM1)
        {
		byte[] OPD4 = new Byte[16];

		// A null quotient buffer makes DIVBR skip writing the quotient.
		DIVBR(null, 0, 16, OPD2_IMM0, OPD2_IMM1, OPD3_IMM0, OPD3_IMM1, OPD4, 0, 16);
		return CONVCOB.ConvCobolToI8_HL(OPD4, 0, 16, true);
	}
        public static void REMB(ulong OPD2_IMM0, ulong OPD2_IMM1,
		 						  ulong OPD3_IMM0, ulong OPD3_IMM1,
		 						  Byte[] OPD4, int OPD4_OFS, int OPD4_L)
	{
		DIVBR(null, 0, 16, OPD2_IMM0, OPD2_IMM1, OPD3_IMM0, OPD3_IMM1, OPD4, OPD4_OFS, OPD4_L);
	}

	public static void DIVBN(Byte[] OPD1, int OPD1_OFS, int OPD1_L, ulong OPD2_IMM0, ulong OPD2_IMM1,
		 						  ulong OPD3_IMM0, ulong OPD3_IMM1)
	{
		//OPD1     : 商
		//OPD2     : 被除数 (OPD2_IMM0, OPD2_IMM1)
		//OPD3     : 除数 (OPD3_IMM0, OPD3_IMM1)

		Byte[] OPD3 = null;

		DIVBR(OPD1, OPD1_OFS, OPD1_L, OPD2_IMM0, OPD2_IMM1, OPD3_IMM0, OPD3_IMM1, OPD3, 0, 16);
	}
	public static long DIVBR_I8(Byte[] OPD1, int OPD1_OFS, int OPD1_L, 
				ulong OPD2_IMM0, ulong OPD2_IMM1,ulong OPD3_IMM0, ulong OPD3_IMM1)
	{
		byte[] OPD4 = new Byte[16];

		DIVBR(OPD1, OPD1_OFS, OPD1_L, OPD2_IMM0, OPD2_IMM1, OPD3_IMM0, OPD3_IMM1, OPD4, 0, 16);
		
		return CONVCOB.ConvCobolToI8_HL(OPD4, 0, 16, true);
	}

	public static void DIVBR(Byte[] OPD1, int OPD1_OFS, int OPD1_L, ulong OPD2_IMM0, ulong OPD2_IMM1,
		 						  ulong OPD3_IMM0, ulong OPD3_IMM1,
		 						  Byte[] OPD4, int OPD4_OFS, int OPD4_L)
	{
		Boolean	sign1;
		Boolean	sign2;

		ulong		loopc;
		ulong		ep0, ep1;
		ulong		op0, op1;
		ulong		qt0, qt1;
		ulong		rm0, rm1;

		// A zero divisor throws DivideByZeroException before either output is written.
		if ((OPD3_IMM0 == 0) && (OPD3_IMM1 == 0))
		{
			qt0 = OPD2_IMM0 / OPD3_IMM0;   //ゼロ除算の例外を発生させる
		}

		if ((OPD2_IMM0 & 0x8000000000000000) == 0)
		{			/* 被除数が正	*/
			sign1 = false;
			rm0 = OPD2_IMM0;
			rm1 = OPD2_IMM1;
		}
		else
		{
			sign1 = true;
			// This is two's-complement negation over two words: the +1 carries into the high word
			// only when the low word wraps to zero.
			rm1 = (~OPD2_IMM1) + 1;
			if (rm1 == 0)
			{
				rm0 = (~OPD2_IMM0) +1;
			}
			else
			{
				rm0 = ~OPD2_IMM0;
			}
		}

		if ((OPD3_IMM0 & 0x8000000000000000) == 0)
		{
			sign2 = false;
			op0 = OPD3_IMM0;
			op1 = OPD3_IMM1;
		}
		else
		{
			sign2 = true;
			op1 = ~OPD3_IMM1 + 1;
			if (op1 == 0)
			{
				op0 = ~OPD3_IMM0 + 1;
			}
			else
			{
				op0 = ~OPD3_IMM0;
			}
		}

		qt0 = 0;
		ep1 = 0;
		ep0 = 0;

		// When the high word is zero, the dividend is shifted up so its significant bits lead,
		// which cuts the loop to 16, 32 or 64 steps. For example, 7 fits in 16 bits, so rm0 = 7 <<
		// 48 and loopc = 16.
		if (rm0 == 0)
		{
			if ((rm1 & 0xFFFFFFFF00000000) == 0)
			{
				if ((rm1 & 0xFFFFFFFFFFFF0000) == 0)
				{
					loopc = 16;
					rm0 = rm1 << 48;
					rm1 = 0;
				}
				else
				{
					loopc = 32;
					rm0 = rm1 << 32;
					rm1 = 0;
				}
			}
			else
			{
				loopc = 64;
				rm0 = rm1;
				rm1 = 0;
			}
		}
		else
		{
			loopc = 128;
		}

		// Each step shifts the next dividend bit into the remainder ep1:ep0 and the previous
		// quotient bit into the bottom of rm0:rm1. It then subtracts the divisor, whose high word
		// is op0, when the divisor fits.
		for (int loop = 0; loop < (long)loopc; loop++)
		{
			ep1 = (ep1 << 1) | (ep0 >> 63);
			ep0 = (ep0 << 1) | (rm0 >> 63);
			rm0 = (rm0 << 1) | (rm1 >> 63);
			rm1 = (rm1 << 1) | qt0;

			if (ep1 > op0)
			{
				if (ep0 >= op1) 
				{
					ep1 = ep1 - op0;
				}
				else 
				{
					ep1 = ep1 - op0 - 1;
				}
				ep0 = ep0 - op1;

				qt0 = 1;
			}
			else
			{
				if (ep1 == op0)
				{
					if (ep0 >= op1)
					{
						ep0 = ep0 - op1;
						ep1 = 0;
						qt0 = 1;
					}
					else
					{
						qt0 = 0;
					}
				}
				else
				{
					qt0 = 0;
				}
			}
		}

		// The final quotient bit enters only here, because each bit is shifted into rm one step
		// after it is computed.
		rm0 = (rm0 << 1) | (rm1 >> 63);
		rm1 = (rm1 << 1) | qt0;

		if (sign1 != sign2)
		{
			rm1 = (~rm1) + 1;

			if (rm1 == 0)
			{
				rm0 = (~rm0) + 1;
			}
			else
			{
				rm0 = (~rm0);
			}
		}

		if (sign1)
		{
			ep0 = (~ep0) + 1;

			if (ep0 == 0)
			{
				ep1 = (~ep1) + 1;
			}
			else
			{
				ep1 = (~ep1);
			}
		}

		// The false flag writes the high word and the true flag the low word, into the same target
		// area.
		if (OPD1 != null)
		{
			CONVCOB.ConvU8ToCobol_HL(rm0, OPD1, OPD1_OFS, OPD1_L, false);
			CONVCOB.ConvU8ToCobol_HL(rm1, OPD1, OPD1_OFS, OPD1_L, true);
		}

		if (OPD4 != null)
		{
			CONVCOB.ConvU8ToCobol_HL(ep1, OPD4, OPD4_OFS, OPD4_L, false);
			CONVCOB.ConvU8ToCobol_HL(ep0, OPD4, OPD4_OFS, OPD4_L, true);
		}
	}	
    }
}
