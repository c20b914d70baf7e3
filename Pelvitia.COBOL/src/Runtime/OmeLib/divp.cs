/*
 * Divides decimal fields by way of 128-bit binary arithmetic, with DIVPR_V2 doing the work.
 * DIVPR_V2 reshapes dividend OPD2 and divisor OPD3 into 16-byte buffers with cvbp.CVBP4 and calls
 * divb.DIVBR on their 64-bit halves. It then writes the quotient to OPD1 and the remainder to OPD4
 * with cvpb.CVPB4_V2, using each target's length, N and B. The DIVPN forms keep only the quotient,
 * and the REMP forms keep only the remainder. The _CobImm, _ImmCob and _ImmImm forms first build
 * immediate operands with imm.ImmToBytes. Each entry point without _V2 zeroes its output areas and
 * then calls its _V2 partner.
 */
using Pelvitia.COBOL.Runtime;
using System;
using System.Security.Cryptography;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class divp
    {
		/// <summary>
		/// OPD1 is cleared first because a zero divisor makes divb.DIVBR throw before anything is
		/// written, and the cleared area is what the caller then sees.
		/// </summary>
		public static void DIVPN_CobImm(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
									  Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD3_L, int OPD3_N, int OPD3_B)
		{
			for (int i = OPD1_OFS + OPD1_L, ii = OPD1_OFS; ii < i; ii++)
			{
				OPD1[ii] = 0;
			}
			DIVPN_CobImm_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
				      OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
				      imm0, imm1, imm2, imm3,
				      OPD3_L, OPD3_N, OPD3_B);
		}
        /// <summary>
        /// DIVPR_V2 always writes a remainder, so swk_OPD2 is a throwaway remainder area shaped
        /// like the divisor (OPD3_L, OPD3_N, OPD3_B). The immediate divisor becomes an OPD3_L-byte
        /// array read from offset 0.
        /// </summary>
        public static void DIVPN_CobImm_V2(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
									  Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD3_L, int OPD3_N, int OPD3_B)
		{
			int swk_OPD2_L = OPD3_L;
			int swk_OPD2_N = OPD3_N;
			int swk_OPD2_B = OPD3_B;
			byte[] swk_OPD2 = new Byte[swk_OPD2_L];

			byte[] OPD3 = imm.ImmToBytes(new ulong[4] { imm0, imm1, imm2, imm3 }, OPD3_L);
			DIVPR_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
					OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
					OPD3, 0, OPD3_L, OPD3_N, OPD3_B,
			     		swk_OPD2, 0, swk_OPD2_L, swk_OPD2_N, swk_OPD2_B);
		}
		/// <summary>
		/// Here the dividend is the immediate and OPD3 is the field divisor; only OPD1 is cleared,
		/// since no remainder is returned.
		/// </summary>
		public static void DIVPN_ImmCob(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B)
		{
			for (int i = OPD1_OFS + OPD1_L, ii = OPD1_OFS; ii < i; ii++)
			{
				OPD1[ii] = 0;
			}
			DIVPN_ImmCob_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
				      imm0, imm1, imm2, imm3,
				      OPD2_L, OPD2_N, OPD2_B,
				      OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B);
		}
		/// <summary>
		/// The scratch remainder again takes the divisor's shape from OPD3, while the immediate
		/// dividend is built with OPD2_L bytes.
		/// </summary>
		public static void DIVPN_ImmCob_V2(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B)
		{
			int swk_OPD2_L = OPD3_L;
			int swk_OPD2_N = OPD3_N;
			int swk_OPD2_B = OPD3_B;
			byte[] swk_OPD2 = new Byte[swk_OPD2_L];

			byte[] OPD2 = imm.ImmToBytes(new ulong[4] { imm0, imm1, imm2, imm3 }, OPD2_L);

			DIVPR_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
					OPD2, 0, OPD2_L, OPD2_N, OPD2_B,
					OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B,
			     		swk_OPD2, 0, swk_OPD2_L, swk_OPD2_N, swk_OPD2_B);
		}
		/// <summary>
		/// Both operands are immediates: imm0..imm3 form the dividend and imm4..imm7 the divisor.
		/// </summary>
		public static void DIVPN_ImmImm(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  ulong imm4, ulong imm5, ulong imm6, ulong imm7,
									  int OPD3_L, int OPD3_N, int OPD3_B)
		{
			for (int i = OPD1_OFS + OPD1_L, ii = OPD1_OFS; ii < i; ii++)
			{
				OPD1[ii] = 0;
			}
			DIVPN_ImmImm_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
				      imm0, imm1, imm2, imm3,
				      OPD2_L, OPD2_N, OPD2_B,
				      imm4, imm5, imm6, imm7,
				      OPD3_L, OPD3_N, OPD3_B);
		}
        /// <summary>
        /// Nothing is cleared here, so on a zero divisor OPD1 keeps its previous contents.
        /// </summary>
        public static void DIVPN_ImmImm_V2(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  ulong imm4, ulong imm5, ulong imm6, ulong imm7,
									  int OPD3_L, int OPD3_N, int OPD3_B)
		{
			int swk_OPD2_L = OPD3_L;
			int swk_OPD2_N = OPD3_N;
			int swk_OPD2_B = OPD3_B;
			byte[] swk_OPD2 = new Byte[swk_OPD2_L];

			ulong[] immValues = new ulong[4];

			immValues[0] = imm0;
			immValues[1] = imm1;
			immValues[2] = imm2;
			immValues[3] = imm3;

			// immValues still holds the dividend words at this point; the dividend has to be
			// converted before the array is refilled with the divisor words.
			byte[] OPD2 = imm.ImmToBytes(immValues, OPD2_L);

			immValues[0] = imm4;
			immValues[1] = imm5;
			immValues[2] = imm6;
			immValues[3] = imm7;

			byte[] OPD3 = imm.ImmToBytes(immValues, OPD3_L);

			DIVPR_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
					OPD2, 0, OPD2_L, OPD2_N, OPD2_B,
					OPD3, 0, OPD3_L, OPD3_N, OPD3_B,
			     		swk_OPD2, 0, swk_OPD2_L, swk_OPD2_N, swk_OPD2_B);
		}
		/// <summary>
		/// Both operands are fields, and OPD1 is zeroed before DIVPN_V2 runs.
		/// </summary>
		public static void DIVPN(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
				Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
				Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B)
		{
			for (int i = OPD1_OFS + OPD1_L, ii = OPD1_OFS; ii < i; ii++)
			{
				OPD1[ii] = 0;
			}
			DIVPN_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
				      OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
				      OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B);
		}
        /// <summary>
        /// Unlike DIVPN, this method clears nothing; the scratch remainder matches the divisor's
        /// shape, as in the immediate forms.
        /// </summary>
        public static void DIVPN_V2(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
				Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
				Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B)
		{
			int swk_OPD2_L = OPD3_L;
			int swk_OPD2_N = OPD3_N;
			int swk_OPD2_B = OPD3_B;
			byte[] swk_OPD2 = new Byte[swk_OPD2_L];
			DIVPR_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
				      OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
				      OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B,
				      swk_OPD2, 0, swk_OPD2_L, swk_OPD2_N, swk_OPD2_B);
		}

		/// <summary>
		/// Only the remainder area OPD4 is cleared, because the quotient goes to a scratch array
		/// created in REMP_CobImm_V2.
		/// </summary>
		public static void REMP_CobImm(Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD3_L, int OPD3_N, int OPD3_B,
									  Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			for (int i = OPD4_OFS + OPD4_L, ii = OPD4_OFS; ii < i; ii++)
			{
				OPD4[ii] = 0;
			}

			REMP_CobImm_V2(OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
					     imm0, imm1, imm2, imm3,
					     OPD3_L, OPD3_N, OPD3_B,
					     OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}
        /// <summary>
        /// The scratch quotient OPD1 copies the dividend's length, N and B, and is dropped once
        /// DIVPR_V2 returns.
        /// </summary>
        public static void REMP_CobImm_V2(Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD3_L, int OPD3_N, int OPD3_B,
									  Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			int OPD1_L = OPD2_L;
			int OPD1_N = OPD2_N;
			int OPD1_B = OPD2_B;
			byte[] OPD1 = new Byte[OPD1_L];

			byte[] OPD3 = imm.ImmToBytes(new ulong[4] { imm0, imm1, imm2, imm3 }, OPD3_L);

			DIVPR_V2(OPD1, 0, OPD1_L, OPD1_N, OPD1_B,
					OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
					OPD3, 0, OPD3_L, OPD3_N, OPD3_B,
					OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}
		/// <summary>
		/// The immediate here is the dividend, built with OPD2_L bytes, and OPD3 is the field
		/// divisor; OPD4 is zeroed first.
		/// </summary>
		public static void REMP_ImmCob(ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B,
									  Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			for (int i = OPD4_OFS + OPD4_L, ii = OPD4_OFS; ii < i; ii++)
			{
				OPD4[ii] = 0;
			}

			REMP_ImmCob_V2(imm0, imm1, imm2, imm3,
					     OPD2_L, OPD2_N, OPD2_B,
					     OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B,
					     OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}
        /// <summary>
        /// The scratch quotient is sized from the immediate dividend's OPD2_L, so it is created
        /// before the dividend bytes exist.
        /// </summary>
        public static void REMP_ImmCob_V2(ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B,
									  Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			int OPD1_L = OPD2_L;
			int OPD1_N = OPD2_N;
			int OPD1_B = OPD2_B;
			byte[] OPD1 = new Byte[OPD1_L];

			byte[] OPD2 = imm.ImmToBytes(new ulong[4] { imm0, imm1, imm2, imm3 }, OPD2_L);

			DIVPR_V2(OPD1, 0, OPD1_L, OPD1_N, OPD1_B,
					OPD2, 0, OPD2_L, OPD2_N, OPD2_B,
					OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B,
					OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}
		/// <summary>
		/// Both operands are immediates, imm0..imm3 for the dividend and imm4..imm7 for the
		/// divisor; only OPD4 is cleared.
		/// </summary>
		public static void REMP_ImmImm(ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  ulong imm4, ulong imm5, ulong imm6, ulong imm7,
									  int OPD3_L, int OPD3_N, int OPD3_B,
									  Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			for (int i = OPD4_OFS + OPD4_L, ii = OPD4_OFS; ii < i; ii++)
			{
				OPD4[ii] = 0;
			}

			REMP_ImmImm_V2(imm0, imm1, imm2, imm3,
					     OPD2_L, OPD2_N, OPD2_B,
					     imm4, imm5, imm6, imm7,
					     OPD3_L, OPD3_N, OPD3_B,
					     OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}
        /// <summary>
        /// The dividend is converted before immValues is refilled with the divisor words, since one
        /// array serves both operands.
        /// </summary>
        public static void REMP_ImmImm_V2(ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  ulong imm4, ulong imm5, ulong imm6, ulong imm7,
									  int OPD3_L, int OPD3_N, int OPD3_B,
									  Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{

			int OPD1_L = OPD2_L;
			int OPD1_N = OPD2_N;
			int OPD1_B = OPD2_B;
			byte[] OPD1 = new Byte[OPD1_L];

			ulong[] immValues = new ulong[4];

			immValues[0] = imm0;
			immValues[1] = imm1;
			immValues[2] = imm2;
			immValues[3] = imm3;
			byte[] OPD2 = imm.ImmToBytes(immValues, OPD2_L);

			immValues[0] = imm4;
			immValues[1] = imm5;
			immValues[2] = imm6;
			immValues[3] = imm7;
			byte[] OPD3 = imm.ImmToBytes(immValues, OPD3_L);

			DIVPR_V2(OPD1, 0, OPD1_L, OPD1_N, OPD1_B,
				      OPD2, 0, OPD2_L, OPD2_N, OPD2_B,
				      OPD3, 0, OPD3_L, OPD3_N, OPD3_B,
				      OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}

		/// <summary>
		/// Both operands are fields, and OPD4 is zeroed before REMP_V2.
		/// </summary>
		public static void REMP(Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
				Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B,
				Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			for (int i = OPD4_OFS + OPD4_L, ii = OPD4_OFS; ii < i; ii++)
			{
				OPD4[ii] = 0;
			}

			REMP_V2(OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
					  OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B,
					  OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}
        /// <summary>
        /// Nothing is cleared here, so a zero divisor leaves OPD4 as it was before the call.
        /// </summary>
        public static void REMP_V2(Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
				Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B,
				Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			int OPD1_L = OPD2_L;
			int OPD1_N = OPD2_N;
			int OPD1_B = OPD2_B;
			byte[] OPD1 = new Byte[OPD1_L];

			DIVPR_V2(OPD1, 0, OPD1_L, OPD1_N, OPD1_B,
				OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
				OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B,
				OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}
		/// <summary>
		/// Both the quotient OPD1 and the remainder OPD4 are returned, so both areas are zeroed
		/// before the immediate divisor is built.
		/// </summary>
		public static void DIVPR_CobImm(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
				Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
				ulong imm0, ulong imm1, ulong imm2, ulong imm3,
				int OPD3_L, int OPD3_N, int OPD3_B,
				Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			int i;

			i = OPD1_OFS + OPD1_L;

			for (int ii = OPD1_OFS; ii < i; ii++)
			{
				OPD1[ii] = 0;
			}

			i = OPD4_OFS + OPD4_L;
			for (int ii = OPD4_OFS; ii < i; ii++)
			{
				OPD4[ii] = 0;
			}

			DIVPR_CobImm_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
					     OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
					     imm0, imm1, imm2, imm3,
					     OPD3_L, OPD3_N, OPD3_B,
					     OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}
		/// <summary>
		/// The immediate divisor is built as an OPD3_L-byte array, and both outputs go to caller
		/// areas with no scratch.
		/// </summary>
		public static void DIVPR_CobImm_V2(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
									  Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD3_L, int OPD3_N, int OPD3_B,
									  Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			byte[] OPD3 = imm.ImmToBytes(new ulong[4] { imm0, imm1, imm2, imm3 }, OPD3_L);

			DIVPR_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
					OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
					OPD3, 0, OPD3_L, OPD3_N, OPD3_B,
					OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}
		/// <summary>
		/// Here the immediate is the dividend and OPD3 is the field divisor; both outputs are
		/// cleared first.
		/// </summary>
		public static void DIVPR_ImmCob(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B,
									  Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			int i;

			i = OPD1_OFS + OPD1_L;
			for (int ii = OPD1_OFS; ii < i; ii++)
			{
				OPD1[ii] = 0;
			}

			i = OPD4_OFS + OPD4_L;
			for (int ii = OPD4_OFS; ii < i; ii++)
			{
				OPD4[ii] = 0;
			}

			DIVPR_ImmCob_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
					     imm0, imm1, imm2, imm3,
					     OPD2_L, OPD2_N, OPD2_B,
					     OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B,
					     OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}
        /// <summary>
        /// The immediate dividend is built with OPD2_L bytes and passed at offset 0.
        /// </summary>
        public static void DIVPR_ImmCob_V2(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B,
									  Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			byte[] OPD2 = imm.ImmToBytes(new ulong[4] { imm0, imm1, imm2, imm3 }, OPD2_L);

			DIVPR_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
					OPD2, 0, OPD2_L, OPD2_N, OPD2_B,
					OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B,
					OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}

		/// <summary>
		/// Both operands are immediates, and both output areas are cleared before the _V2 call.
		/// </summary>
		public static void DIVPR_ImmImm(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  ulong imm4, ulong imm5, ulong imm6, ulong imm7,
									  int OPD3_L, int OPD3_N, int OPD3_B,
									  Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{

			int i, ii;

			i = OPD1_OFS + OPD1_L;
			for (ii = OPD1_OFS; ii < i; ii++)
			{
				OPD1[ii] = 0;
			}

			i = OPD4_OFS + OPD4_L;
			for (ii = OPD4_OFS; ii < i; ii++)
			{
				OPD4[ii] = 0;
			}
			
			DIVPR_ImmImm_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
					     imm0, imm1, imm2, imm3,
					     OPD2_L, OPD2_N, OPD2_B,
					     imm4, imm5, imm6, imm7,
					     OPD3_L, OPD3_N, OPD3_B,
					     OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}
        /// <summary>
        /// immValues is refilled in place after the dividend is converted, so the two conversions
        /// must keep this order.
        /// </summary>
        public static void DIVPR_ImmImm_V2(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
									  ulong imm0, ulong imm1, ulong imm2, ulong imm3,
									  int OPD2_L, int OPD2_N, int OPD2_B,
									  ulong imm4, ulong imm5, ulong imm6, ulong imm7,
									  int OPD3_L, int OPD3_N, int OPD3_B,
									  Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			ulong[] immValues = new ulong[4] {imm0, imm1, imm2, imm3};
			byte[] OPD2 = imm.ImmToBytes(immValues, OPD2_L);
			immValues[0]=imm4;immValues[1]=imm5;immValues[2]=imm6;immValues[3]=imm7;
			byte[] OPD3 = imm.ImmToBytes(immValues, OPD3_L);

			DIVPR_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
				      OPD2, 0, OPD2_L, OPD2_N, OPD2_B,
				      OPD3, 0, OPD3_L, OPD3_N, OPD3_B,
				      OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}

		/// <summary>
		/// Both operands are fields; OPD1 and OPD4 are zeroed so that a zero divisor leaves zeros
		/// behind.
		/// </summary>
		public static void DIVPR(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
				Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
				Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B,
				Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			int i, ii;

			i = OPD1_OFS + OPD1_L;
			for (ii = OPD1_OFS; ii < i; ii++)
			{
				OPD1[ii] = 0;
			}

			 i = OPD4_OFS + OPD4_L;
			for (ii = OPD4_OFS; ii < i; ii++)
			{
				OPD4[ii] = 0;
			}

			DIVPR_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B,
				OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B,
				OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B,
				OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B);
		}

        /// <summary>
        /// Every operand passes through 16-byte buffers, so the division always runs at full
        /// 128-bit width whatever OPD2_L and OPD3_L are; only cvpb.CVPB4_V2 fits the results to
        /// OPD1 and OPD4.
        /// </summary>
        public static void DIVPR_V2(Byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_B,
				Byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B,
				Byte[] OPD3, int OPD3_OFS, int OPD3_L, int OPD3_N, int OPD3_B,
				Byte[] OPD4, int OPD4_OFS, int OPD4_L, int OPD4_N, int OPD4_B)
		{
			ulong	u64_OPD2_0,  u64_OPD2_1;
			ulong	u64_OPD3_0,  u64_OPD3_1;

			Byte[]	swk=new Byte[16];	/* OPD2を演算用に整形			*/
			Byte[]	swk_OPD3=new Byte[16];	/* OPD3を演算用に整形			*/

			Byte[]	swk_OPD5=new Byte[16];	/* 商の格納用			*/
			Byte[]	swk_OPD4=new Byte[16];	/* 剰余の格納用			*/

			cvbp.CVBP4(swk, 0, 16, OPD2, OPD2_OFS, OPD2_L, OPD2_N, OPD2_B);
			cvbp.CVBP4(swk_OPD3, 0, 16, OPD3, OPD3_OFS, OPD3_L, OPD3_N, OPD3_B);

			// The false-flag read feeds DIVBR's high word, whose top bit it tests as the sign, and
			// the true-flag read feeds its low word.
			u64_OPD2_0 = CONVCOB.ConvCobolToU8_HL(swk, 0, 16, false);
			u64_OPD2_1 = CONVCOB.ConvCobolToU8_HL(swk, 0, 16, true);
			u64_OPD3_0 = CONVCOB.ConvCobolToU8_HL(swk_OPD3, 0, 16, false);
			u64_OPD3_1 = CONVCOB.ConvCobolToU8_HL(swk_OPD3, 0, 16, true);

			// A zero divisor throws here, so no output is written. Otherwise the quotient
			// truncates toward zero and the remainder follows the dividend's sign; for example, -7
			// / 2 gives -3 and -1 before conversion back.
			divb.DIVBR(swk_OPD5, 0, 16,u64_OPD2_0, u64_OPD2_1, u64_OPD3_0, u64_OPD3_1,
					     swk_OPD4, 0, 16);
			// Both results are converted on every call, which is why the DIVPN and REMP forms must
			// supply a scratch area for the part they drop.
			cvpb.CVPB4_V2(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_B, swk_OPD5, 0, 16);
			cvpb.CVPB4_V2(OPD4, OPD4_OFS, OPD4_L, OPD4_N, OPD4_B, swk_OPD4, 0, 16);
		}
    }
}
