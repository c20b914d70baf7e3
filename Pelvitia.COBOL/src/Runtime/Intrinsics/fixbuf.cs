/*
 * Pairs a twelve-word unsigned buffer with an integer scale, with static helpers that copy or zero
 * whole buffers or word ranges.
 */
namespace Pelvitia.COBOL.Runtime.Intrinsics
{
	/// <summary>
	/// This is an internal class to support drifted floating point numeric operations.
	/// </summary>
	internal sealed class fixbuf
	{
		internal const int ZCXSIZE = 12;
		internal uint[] b;
		internal int scl;

		internal fixbuf()
		{
			b = new uint[ZCXSIZE];

			for (int index_1 = 0; index_1 < ZCXSIZE; ++index_1)
			{
				b[index_1] = 0;
			}
			scl = 0;
		}

		/// <summary>
		/// Overwrites every word and the scale of zay with those of zax.
		/// </summary>
		internal static void Copy(fixbuf zax, fixbuf zay)
		{
			for (int index_1 = 0; index_1 < ZCXSIZE; ++index_1)
			{
				zay.b[index_1] = zax.b[index_1];
			}
			zay.scl = zax.scl;
		}

		/// <summary>
		/// Copies copylen words from zaxoffset into zayoffset; copylen of zero or less copies
		/// nothing, and a range past either array's end throws.
		/// </summary>
		internal static void CopyBuff(uint[] zax, int zaxoffset, uint[] zay, int zayoffset, int copylen)
		{
			for (int index_1 = 0; index_1 < copylen; ++index_1)
			{
				zay[zayoffset + index_1] = zax[zaxoffset + index_1];
			}
		}

		internal static void Clear(fixbuf zax)
		{
			for (int index_1 = 0; index_1 < ZCXSIZE; ++index_1)
			{
				zax.b[index_1] = 0;
			}
			zax.scl = 0;
		}

		/// <summary>
		/// Zeroes clrlen words from zaxoffset.
		/// </summary>
		internal static void ClearBuff(uint[] zax, int zaxoffset, int clrlen)
		{
			for (int index_1 = 0; index_1 < clrlen; ++index_1)
			{
				zax[zaxoffset + index_1] = 0;
			}
		}
	}

}
