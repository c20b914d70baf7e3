/*
 * Turns an ASCII string into capital letters and back. Each output byte is written as two
 * characters from 'A' to 'P', the text bytes are XORed with a key stream seeded from the current
 * time, and a 24-bit checksum ends the result. Encoding the same text in different seconds gives
 * different output, because the 16-bit seed is stored in the first four characters and Decode
 * reads it back from there. Non-ASCII characters become '?' before encoding.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
	internal static class Coins
	{
		private const int KEY = 0xA66E1;
		private static long time(IntPtr ptr)
		{
            DateTime dt1970 = new DateTime(1970, 1, 1, 0, 0, 0);
            return (long)(DateTime.UtcNow - dt1970).TotalSeconds;
		}
		private static void mk2(byte[] buf, int pos, byte chr)
		{
			// High nibble then low nibble, each offset from 'A'; byte 0x3C becomes "DM".
			buf[pos * 2] = (byte)((chr / 16) + 65);
			buf[pos * 2 + 1] = (byte)((chr % 16) + 65);
		}
		private static void make_coins(byte[] in_buf, byte[] out_buf)
		{
			ulong key = 0, sum = 0;
			int i;

			sum = key = (ushort)time(IntPtr.Zero);

			mk2(out_buf, 0, (byte)(key));
			mk2(out_buf, 1, (byte)(key >> 8));

			i = 2;
			for (int j = 0; j < in_buf.Length; j++)
			{
				// Multiply, then keep 31 bits. The encoder and decoder advance the key the same
				// way once per byte, so the two loops must stay in step.
				key = (key + 1) * KEY & 0x7fffffff;
				sum = sum * 11 + in_buf[j];

				if (sum >= 0x1000000)
				{
					sum = (sum + (sum >> 24)) & 0xffffff;
				}
				mk2(out_buf, i, (byte)(in_buf[j] ^ (byte)(key & 0xff)));
				i++;
			}
			mk2(out_buf, i, (byte)(sum & 0xff));
			mk2(out_buf, i+1, (byte)((sum >> 8) & 0xff));
			mk2(out_buf, i+2, (byte)((sum >> 16) & 0xff));
		}
		private static uint gt2(byte[] buf, int pos)
		{
			uint ret = 0;
			ret = (buf[pos * 2] - 65U) * 16 + (buf[pos * 2 + 1] - 65U);
			return ret;
		}
		private static bool dec_coins(byte[] in_buf, byte[] out_buf)
		{
			ulong key = 0, sum = 0, sum2 = 0;
			int l, i;

			l = in_buf.Length;
			if (l < 10)
			{
				return false;
			}
			sum = key = gt2(in_buf, 0) + gt2(in_buf, 1) * 256U;

			// An encoding of n bytes is 2n+10 characters: 4 for the seed, 2n for the data and 6
			// for the checksum. So l becomes n+2, the index just past the data; for example, "AB"
			// encodes to 14 characters and l is 4.
			l = (l - 6) / 2;
			i = 2;
			int out_pos = 0;
			while (i < l)
			{
				key = (key + 1) * KEY & 0x7fffffff;

				out_buf[out_pos] = (byte)(gt2(in_buf, i) ^ (byte)(key & 0xff));

				sum = sum * 11 + out_buf[out_pos];
				if (sum >= 0x1000000)
				{
					sum = (sum + (sum >> 24)) & 0xffffff;
				}
				i++;
				out_pos++;
			}

			out_buf[out_pos] = 0;	// 念の為

			sum2 = gt2(in_buf, i) + (gt2(in_buf, i + 1) << 8)+ gt2(in_buf, i + 2) * 65536U;

			if (sum2 != sum)
			{
				// デコードミス
				return false;
			}

			return true;
		}
		public static string Encode(string input)
		{
			byte[] inputBuffer = (new ASCIIEncoding()).GetBytes(input);
			byte[] outBuffer = new byte[inputBuffer.Length * 2 + 10];
			make_coins(inputBuffer, outBuffer);
			return System.Text.Encoding.ASCII.GetString(outBuffer).TrimEnd('\0');
		}
		public static string Decode(string input)
		{
			byte[] inputBuffer = (new ASCIIEncoding()).GetBytes(input);
			byte[] outBuffer = new byte[inputBuffer.Length];
			if (!dec_coins(inputBuffer, outBuffer))
			{
				// Null covers both input shorter than ten characters and a checksum mismatch.
				return null;
			}
            return System.Text.Encoding.ASCII.GetString(outBuffer).TrimEnd('\0');
    	}
	}
}
