/*
 * Adds or subtracts signed decimal numbers of up to 16 bytes, held four bits per digit with a sign
 * code in the lowest nibble. The three entry points that take byte arrays split each operand into
 * high and low 64-bit words and pass them to ADDP_ImmImm. ADDP_ImmImm strips the signs and calls
 * ADDP8 or ADDP16, which work on whole words at once. It then trims the result to OPD1_N digits,
 * appends a sign nibble, writes the words and zeroes the field's leading bytes.
 */
#pragma warning disable

namespace Pelvitia.COBOL.Runtime.OmeLib
{
	public static class addp
	{
		/// <summary>
		/// Adding 6 to each nibble makes a digit sum of ten or more carry as a binary sum does; an
		/// ALL_2 bit times 3 is the 6 taken back from nibbles that did not carry.
		/// </summary>
		private const ulong ALL_6 = 0x6666666666666666;
		private const ulong ALL_2 = 0x2222222222222222;

		#region Const

		private const int FIELD_OFS = 4;

		private const uint NUM_MASK = 0x0F;
		private const uint PLUS_ZERO = 0x0C;
		private const uint PLUS_MARK = 0x0C;
		private const uint MINS_MARK = 0x0D;
		private const uint USGN_ZERO = 0x0F;
		private const uint USGN_MARK = 0x0F;

		#endregion Const

		/// <summary>
		/// Combines two 16-digit magnitudes with no sign nibble: equal sign codes add them, unequal
		/// ones subtract the smaller from the larger and keep the larger one's sign.
		/// </summary>
		internal static void ADDP8(ref uint rOP1_SGN, ref ulong rOP1_VAL, uint OP2_SGN, ulong OP2_VAL, uint OP3_SGN, ulong OP3_VAL)
		{
			ulong tmp;
			uint pm = OP2_SGN;
			ulong x6, xor, cor;

			ulong r;

			if (OP2_SGN != OP3_SGN)
			{
				// Swapping puts the larger magnitude in OP2_VAL, so the difference never goes
				// below zero.
				if (OP2_VAL <= OP3_VAL)
				{
					if (OP2_VAL == OP3_VAL) goto L1;
					pm = OP3_SGN;
					tmp = OP3_VAL;
					OP3_VAL = OP2_VAL;
					OP2_VAL = tmp;
				}

				tmp = OP2_VAL - OP3_VAL;
				xor = OP2_VAL ^ OP3_VAL;
				// tmp ^ xor marks every bit that took a borrow, and >> 3 moves each nibble's
				// borrow-out onto its bit 1. Example: 0x30 - 0x12 is binary 0x1E, nibble 0
				// borrowed, and 0x1E - 0x06 = 0x18.
				cor = (((tmp ^ xor) >> 3) & ALL_2) * 3;
				r = tmp - cor;
				goto L2;

			L1:
				r = 0;
				// A zero result gets sign 0x0C when the kept sign is 0x0C or 0x0D, otherwise 0.
				pm = (pm == PLUS_ZERO || pm == PLUS_MARK || pm == MINS_MARK ? PLUS_ZERO : 0);
			}
			else
			{
				x6 = OP3_VAL + ALL_6;
				r = OP2_VAL + x6;
				xor = OP2_VAL ^ x6;
				// Nibbles that carried keep the added 6 in the carry; the complement picks the
				// others. Example: 0x15 + 0x27 gives low byte 0xA2 with only nibble 0 carried, and
				// removing 6 from every other nibble leaves 0x42.
				cor = ((~((r ^ xor) >> 3)) & ALL_2) * 3;
				r -= cor;
			}

		L2:
			rOP1_SGN = pm;
			rOP1_VAL = r;
		}

		/// <summary>
		/// ADDP8 on 32-digit magnitudes, where compare, carry or borrow and nibble correction all
		/// span high and low words.
		/// </summary>
		internal static void ADDP16(ref uint rOP1_SGN, ref ulong rOP1_VALH, ref ulong rOP1_VALL, uint OP2_SGN, ulong OP2_VALH, ulong OP2_VALL, uint OP3_SGN, ulong OP3_VALH, ulong OP3_VALL)
		{
			ulong h, l, tmp;
			uint pm = OP2_SGN;
			ulong x6, y6, xorh, xorl;

			ulong rh, rl, l_rl, l_rh, x_rl, x_rh, y_rl, y_rh, xby, yby;

			if (OP2_SGN != OP3_SGN)
			{
				if (OP2_VALH <= OP3_VALH)
				{
					if (OP2_VALH == OP3_VALH)
					{
						if (OP2_VALL > OP3_VALL) goto L1;
						if (OP2_VALL == OP3_VALL) goto L2;
					}
					pm = OP3_SGN;
					tmp = OP3_VALL;
					h = OP3_VALH;
					OP3_VALL = OP2_VALL;
					OP3_VALH = OP2_VALH;
					OP2_VALL = tmp;
					OP2_VALH = h;
				}
			L1:

				x_rl = OP2_VALL - OP3_VALL;
				// A low difference above the minuend means the low word wrapped, so one is
				// borrowed from the high word.
				if ((OP2_VALL - OP3_VALL) > OP2_VALL)
				{
					x_rh = OP2_VALH - OP3_VALH - 1;
				}
				else
				{
					x_rh = OP2_VALH - OP3_VALH;
				}
				l_rl = OP2_VALL ^ OP3_VALL;
				l_rh = OP2_VALH ^ OP3_VALH;
				xorl = x_rl ^ l_rl;
				xorh = x_rh ^ l_rh;
				// Shifts the 128-bit borrow mask right by 3; bits 0 to 2 of the high word move to
				// the top of the low word, so a borrow out of the low word's top nibble is
				// corrected.
				y_rl = (xorh << 61) | (xorl >> 3);
				y_rh = (xorh >> 3);
				xby = ((y_rl) & ALL_2) * 3;
				yby = ((y_rh) & ALL_2) * 3;
				rl = x_rl - xby;
				rh = x_rh - yby;
				goto L3;

			L2:
				rl = 0;
				rh = 0;
				pm = (pm == PLUS_ZERO || pm == PLUS_MARK || pm == MINS_MARK ? PLUS_ZERO : 0);
			}
			else
			{
				x6 = OP3_VALL + ALL_6;
				y6 = OP3_VALH + ALL_6;
				l = OP2_VALL + x6;
				if ((OP2_VALL + x6) < OP2_VALL)
				{
					h = OP2_VALH + y6 + 1;
				}
				else
				{
					h = OP2_VALH + y6;
				}
				l_rl = OP2_VALL ^ x6;
				l_rh = OP2_VALH ^ y6;
				xorl = l ^ l_rl;
				xorh = h ^ l_rh;
				y_rl = (xorh << 61) | (xorl >> 3);
				y_rh = xorh >> 3;
				yby = ((~y_rl) & ALL_2) * 3;
				tmp = ((~y_rh) & ALL_2) * 3;
				rl = l - yby;
				rh = h - tmp;
			}

		L3:
			rOP1_SGN = pm;
			rOP1_VALH = rh;
			rOP1_VALL = rl;
		}

		/// <summary>
		/// OPD1_N digits plus a sign nibble fill the last OPD1_B bytes of the OPD1_L-byte field at
		/// OPD1_OFS; OPINF_SNF true writes sign 0x0F.
		/// </summary>
		public static void ADDP_ImmImm(ulong OP2_VALH, ulong OP2_VALL, int OPD2_L, int OPD2_B, ulong OP3_VALH, ulong OP3_VALL, int OPD3_L, int OPD3_B, byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B, bool OPINF_SNF, bool ADDING_OR_NOT)
		{
			int OP1_OFS = 0;
			int shift_max = 0;
			int shift = 0;
			int shift_over = 0;

			OP1_OFS = OPD1_L - OPD1_B;

			if (1 <= OPD1_B && OPD1_B <= 8)
			{
				// Bits above the result digits in a 64-bit word; 5 digits give 64 - 20 = 44.
				shift_max = 64 - (OPD1_N << 2);
			}
			if (9 <= OPD1_B && OPD1_B <= 16)
			{
				shift_max = 128 - (OPD1_N << 2);
				if (shift_max >= 64)
				{
					shift_over = shift_max - 64;
				}
			}
			shift = shift_max - FIELD_OFS;

			// 演算結果が２進数１桁系の場合
			if (1 <= OPD1_B && OPD1_B <= 8)
			{
				ulong tmpI8_21, tmpI8_22;
				ulong OP1_VAL = 0;
				uint sgn1, sgn2, rsgn = 0;

				sgn1 = cons.SGNTB[OP2_VALL & NUM_MASK];
				sgn2 = cons.SGNTB[OP3_VALL & NUM_MASK];
				// Flipping the low bit makes equal sign codes unequal, so the magnitudes are
				// subtracted.
				if (ADDING_OR_NOT == false)
				{
					sgn2 ^= 1;
				}
				tmpI8_21 = OP2_VALL >> 4;
				tmpI8_22 = OP3_VALL >> 4;
				if (OPD2_B > 8 || OPD3_B > 8)
				{
					// Digits in the high word of a longer operand decide which magnitude is the
					// larger, so the sum is formed on all 128 bits and its low word kept.
					ulong tmpI8_H = 0;
					ADDP16(ref rsgn, ref tmpI8_H, ref OP1_VAL, sgn1, OP2_VALH >> 4, (OP2_VALH << 60) | tmpI8_21, sgn2, OP3_VALH >> 4, (OP3_VALH << 60) | tmpI8_22);
				}
				else
				{
					ADDP8(ref rsgn, ref OP1_VAL, sgn1, tmpI8_21, sgn2, tmpI8_22);
				}
				// The left shift drops digits beyond OPD1_N, and the right shift, 4 shorter, sets
				// them above the sign nibble; 5 digits use << 44 then >> 40, leaving bits 4 to 23.
				OP1_VAL = OP1_VAL << (shift_max) >> (shift);
				if (OPINF_SNF == false)
				{
					OP1_VAL |= ((OP1_VAL == 0) ? PLUS_ZERO : rsgn);
				}
				else
				{
					OP1_VAL |= USGN_ZERO;
				}
				CONVCOB.ConvU8ToCobol_BE2(OP1_VAL, OPD1, (OPD1_OFS + OP1_OFS), OPD1_B);
			}
			// 演算結果が２進数１７桁以上の場合
			if (9 <= OPD1_B && OPD1_B <= 16)
			{
				ulong tmpI16_1_1, tmpI16_1_2, tmpI16_2_1, tmpI16_2_2;
				ulong tmpI16_H = 0, tmpI16_L = 0;
				uint sgn1, sgn2, rsgn = 0;
				sgn1 = cons.SGNTB[OP2_VALL & NUM_MASK];
				sgn2 = cons.SGNTB[OP3_VALL & NUM_MASK];
				if (ADDING_OR_NOT == false)
				{
					sgn2 ^= 1;
				}
				tmpI16_1_2 = (OP2_VALH << 60) | (OP2_VALL >> 4);
				tmpI16_2_2 = (OP3_VALH << 60) | (OP3_VALL >> 4);
				tmpI16_1_1 = (OP2_VALH >> 4);
				tmpI16_2_1 = (OP3_VALH >> 4);
				ADDP16(ref rsgn, ref tmpI16_H, ref tmpI16_L, sgn1, tmpI16_1_1, tmpI16_1_2, sgn2, tmpI16_2_1, tmpI16_2_2);
				// Keeps 4 × OPD1_N bits: 20 digits give shift_max 48, so the high word keeps 16
				// bits; under 16 digits the high word is cleared and shift_over trims the low
				// word.
				if (shift_max < 64)
				{
					tmpI16_H = tmpI16_H << shift_max >> shift_max;
				}
				else
				{
					if (shift_max > 64)
					{
						tmpI16_L = tmpI16_L << shift_over >> shift_over;
						tmpI16_H = 0;
					}
					else
					{
						tmpI16_H = 0;
					}
				}
				tmpI16_H = (tmpI16_H << FIELD_OFS) | (tmpI16_L >> (64 - FIELD_OFS));
				tmpI16_L <<= FIELD_OFS;

				if (OPINF_SNF == false)
				{
					tmpI16_L |= (((tmpI16_H | tmpI16_L) == 0) ? PLUS_ZERO : rsgn);
				}
				else
				{
					tmpI16_L |= USGN_ZERO;
				}
				// The high word fills the first OPD1_B - 8 bytes, the low word the last 8.
				CONVCOB.ConvU8ToCobol_BE2(tmpI16_H, OPD1, OPD1_OFS + OP1_OFS, OPD1_B - 8);
				CONVCOB.ConvU8ToCobol_BE2(tmpI16_L, OPD1, (OPD1_OFS + OP1_OFS + OPD1_B - 8), 8);
			}
			if (OP1_OFS > 0)
			{
				for (int iii = OPD1_OFS + OP1_OFS, i = OPD1_OFS; i < iii; i++)
				{
					OPD1[i] = 0;
				}
			}
		}

		/// <summary>ADDP_CobCob</summary>
		public static void ADDP_CobCob(byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_B, byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_B, byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B, bool OPINF_SNF, bool ADDING_OR_NOT)
		{
			ulong OP2_VAL1, OP2_VAL2, OP3_VAL1, OP3_VAL2;
			int OP2_OFS = 0;
			int OP3_OFS = 0;

			// Each operand's OPD*_B bytes sit at the end of its OPD*_L-byte field; above 8 bytes,
			// the leading OPD*_B - 8 are the high word (VAL2) and the last 8 the low word (VAL1).
			OP2_OFS = OPD2_L - OPD2_B;
			OP3_OFS = OPD3_L - OPD3_B;

			if (1 <= OPD2_B && OPD2_B <= 8)
			{
				OP2_VAL1 = CONVCOB.ConvCobolToU8_BE2(OPD2, (OPD2_OFS + OP2_OFS), OPD2_B);
				OP2_VAL2 = 0;
			}
			else
			{
				OP2_VAL2 = CONVCOB.ConvCobolToU8_BE2(OPD2, OPD2_OFS + OP2_OFS, OPD2_B - 8);
				OP2_VAL1 = CONVCOB.ConvCobolToU8_BE2(OPD2, ((OPD2_OFS + OP2_OFS) + OPD2_B - 8), 8);
			}

			if (1 <= OPD3_B && OPD3_B <= 8)
			{
				OP3_VAL1 = CONVCOB.ConvCobolToU8_BE2(OPD3, OPD3_OFS + OP3_OFS, OPD3_B);
				OP3_VAL2 = (ulong)(0);
			}
			else
			{
				OP3_VAL2 = CONVCOB.ConvCobolToU8_BE2(OPD3, OPD3_OFS + OP3_OFS, (OPD3_B - 8));
				OP3_VAL1 = CONVCOB.ConvCobolToU8_BE2(OPD3, ((OPD3_OFS + OP3_OFS) + OPD3_B - 8), 8);
			}

			ADDP_ImmImm(OP2_VAL2, OP2_VAL1, OPD2_B, OPD2_B, OP3_VAL2, OP3_VAL1, OPD3_B, OPD3_B, OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B, OPINF_SNF, ADDING_OR_NOT);
		}

		/// <summary>ADDP_CobImm</summary>
		public static void ADDP_CobImm(byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_B, ulong OPD3_VALH, ulong OPD3_VALL, int OPD3_L, int OPD3_B, byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B, bool OPINF_SNF, bool ADDING_OR_NOT)
		{
			ulong OP2_VAL1, OP2_VAL2;
			int OP2_OFS = 0;

			OP2_OFS = (OPD2_L - OPD2_B);

			if (1 <= OPD2_B && OPD2_B <= 8)
			{
				OP2_VAL1 = CONVCOB.ConvCobolToU8_BE2(OPD2, (OPD2_OFS + OP2_OFS), OPD2_B);
				OP2_VAL2 = (ulong)(0);
			}
			else
			{
				OP2_VAL2 = CONVCOB.ConvCobolToU8_BE2(OPD2, OPD2_OFS + OP2_OFS, OPD2_B - 8);
				OP2_VAL1 = CONVCOB.ConvCobolToU8_BE2(OPD2, ((OPD2_OFS + OP2_OFS) + OPD2_B - 8), 8);
			}

			// Only OPD2 is read from bytes; OPD3 already comes split into words.
			ADDP_ImmImm(OP2_VAL2, OP2_VAL1, OPD2_B, OPD2_B, OPD3_VALH, OPD3_VALL, OPD3_B, OPD3_B, OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B, OPINF_SNF, ADDING_OR_NOT);

		}


		/// <summary>ADDP_ImmCob</summary>
		public static void ADDP_ImmCob(ulong OPD2_VALH, ulong OPD2_VALL, int OPD2_L, int OPD2_B, byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_B, byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B, bool OPINF_SNF, bool ADDING_OR_NOT)
		{
			ulong OP3_VAL1, OP3_VAL2;
			int OP3_OFS = 0;

			OP3_OFS = OPD3_L - OPD3_B;

			if (1 <= OPD3_B && OPD3_B <= 8)
			{
				OP3_VAL1 = CONVCOB.ConvCobolToU8_BE2(OPD3, (OPD3_OFS + OP3_OFS), OPD3_B);
				OP3_VAL2 = (ulong)(0);
			}
			else
			{
				OP3_VAL2 = CONVCOB.ConvCobolToU8_BE2(OPD3, OPD3_OFS + OP3_OFS, OPD3_B - 8);
				OP3_VAL1 = CONVCOB.ConvCobolToU8_BE2(OPD3, ((OPD3_OFS + OP3_OFS) + OPD3_B - 8), 8);
			}

			addp.ADDP_ImmImm(OPD2_VALH, OPD2_VALL, OPD2_B, OPD2_B, OP3_VAL2, OP3_VAL1, OPD3_B, OPD3_B, OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B, OPINF_SNF, ADDING_OR_NOT);
		}
	}
}
