/*
 * Unpacks a packed decimal field into ASCII digit characters, then writes or overpunches a sign.
 * CVZP_Imm builds the packed bytes from four 64-bit words with imm.ImmToBytes and hands them to
 * CVZP at offset 0. CVZP takes the sign position and output start from OPD1_ESGN. It pads leading
 * zeros when OPD1_N exceeds OPD2_N and reads only the trailing bytes of OPD2 that hold the kept
 * digits. OPINF_SNP0 then decides what goes at the sign position.
 */
using Pelvitia.COBOL.Runtime;
using System;
using System.Data.Common;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class cvzp
    {
        public static void CVZP_Imm(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_ESGN, ulong imm0, ulong imm1, ulong imm2, ulong imm3,
        									 int OPD2_L, int OPD2_N, int OPD2_B, int OPINF_SNP0)
        {
            Byte[] OPD2 = imm.ImmToBytes(new ulong[4] { imm0, imm1, imm2, imm3 }, OPD2_L);

            CVZP(OPD1, OPD1_OFS, OPD1_L, OPD1_N, OPD1_ESGN,
         	 OPD2, 0, OPD2_L, OPD2_N, OPD2_B, OPINF_SNP0);
        }
        public static void CVZP(byte[] OPD1, int OPD1_OFS, int OPD1_L, int OPD1_N, int OPD1_ESGN,
		byte[] OPD2, int OPD2_OFS, int OPD2_L, int OPD2_N, int OPD2_B, int OPINF_SNP0)
        {
            int            OPD1_BIDX;	/* 符号の出力位置を指すIDX	*/
            int            OPD2_IDX;	/* 入力データの最後のバイトを指すIDX	*/
            int            IFRA;		/* OPD1の出力位置を指すIDX	*/
            int            OPD2_SIDX;	/* OPD2の処理開始バイトを指すIDX	*/
            int            TBLIDX;		/* OPD2の処理バイト数			*/
            int            ZR;			/* OPD1の先頭にゼロ出力する桁数 */
            int            IDAT_N;		/* 整数部の桁数				*/

            Byte           SIGN;	/* 対象データの符号				*/
            Byte           WK;		/* 数値の非ゼロ判定用ワーク		*/
            Byte           CTEMP;	/* 上位4桁／下位4桁取り出し用ワーク	*/

		/*
		 *	CVZPの引数について
		 *		<IN>
		 *		OPD1_ESGN: ＰＩＣＴＵＲＥ定義による符号
		 *		OPD2     : D2エレメントアドレス
		 *		OPD2_N   : Ｄ２整数部桁数
		 *		OPD2_B   : D2小数部桁数
		 *		OPINF_SNP0: 符号の出力指定 (03: +++, 04: ---)
		 *		<OUT>
		 *		OPD1     : D1エレメントアドレス：出力先
		 */

		/* OUTPUT(D1) の符号位置の設定	*/
		if( (OPD1_ESGN == 0x02) || (OPD1_ESGN == 0x04) )
		{
			/* 符号を先頭に置く場合は出力ITEM(D1)の先頭位置	*/
			OPD1_BIDX = OPD1_OFS;
		}
		else
		{
			/* 上記以外は出力ITEM(D1)の最下位位置	*/
			OPD1_BIDX = OPD1_OFS + OPD1_L - 1;
		}

		/* 符号を含む入力データの最後のバイト位置 */
		OPD2_IDX    = OPD2_OFS + OPD2_L - 1;

		if( OPD1_ESGN == 0x02 )
		{
			/* 先頭の符号文字の次から出力	*/
			IFRA   = OPD1_OFS + 1;
		}
		else
		{
			IFRA   = OPD1_OFS;
		}

		// A smaller OPD1_N drops high-order digits. For example, OPD1_N=3, OPD2_N=5 and OPD2_L=3
		// give ZR=0, swk=3 and TBLIDX=2, so reading starts at the second byte and only the last
		// three digits are copied.
		IDAT_N = OPD2_N;

		/* 先頭にゼロを出力する桁数	*/
		ZR      = (OPD1_N <= IDAT_N) ? 0 : OPD1_N - IDAT_N;

		/* 出力する数字の桁数	*/
		int			swk     = OPD1_N - ZR;

		/* 入力の処理バイト数を計算	*/
		TBLIDX = ((swk >> 1) + 1);

		/* 入力の処理開始位置を計算 */
		OPD2_SIDX = OPD2_OFS + OPD2_L - TBLIDX;

		/* 符号を取得し変換		*/
		SIGN = (byte)(OPD2[OPD2_IDX] & 0x0f);
		// The low nibble of the last byte is the sign, and it is mapped through cons.SGNTB before
		// the tests in the sign switch.
		SIGN = cons.SGNTB[SIGN];

		/* ここから、変換文字単位の処理に入る。		*/
		for(int i = 0; i < ZR; i++)
		{
			OPD1[IFRA++] = (byte)'0';
		}

		int OPD2_CIDX = OPD2_SIDX; /* 入力文字出力位置のインデックス初期化 */

		// WK collects the OR of every digit nibble copied, so it stays zero only when all kept
		// digits are zero; digits dropped by truncation do not count.
		WK = 0;
		// An even digit count leaves one usable digit in the low nibble of the first byte. For
		// example, swk=4 over bytes 0d1 d2d3 d4s takes d1 here; then swk=3 and TBLIDX=2 leave one
		// full byte plus the high nibble of the last byte.
		if( (swk & 0x01) == 0x00)
		{
			/* 桁数が偶数の場合は先頭バイトの下位4ビットを出力 */
			CTEMP = (byte)(OPD2[OPD2_CIDX++] & 0x0f);
			WK |=  CTEMP;

			OPD1[IFRA++] = (byte)(CTEMP | 0x30);
			swk = swk - 1;
			TBLIDX = (swk >> 1) + 1;
		}

		/* 残りのバイトを上位・下位の順に出力 */
		int SWK_loop = TBLIDX - 1; //最後のバイトを除く残りのバイト数
		// Each full byte gives two digits, high nibble first, and OR-ing 0x30 turns a nibble 0..9
		// into its ASCII digit.
		for(int i = 0; i < SWK_loop; i++)
		{
			CTEMP = OPD2[OPD2_CIDX++];
			WK |= CTEMP;

			OPD1[IFRA++] = (byte)((CTEMP >> 4) | 0x30);
			OPD1[IFRA++] = (byte)((CTEMP & 0x0f) | 0x30);
		}

        // Only the high nibble of the last byte is a digit, so the sign nibble is masked off
        // before it reaches WK.
        CTEMP = (byte)(OPD2[OPD2_CIDX++] & 0xf0);
        WK |= CTEMP;

        OPD1[IFRA++] = (byte)((CTEMP >> 4) | 0x30);

        switch (OPINF_SNP0)
		{
            case 0x03:		/* +++		*/
                switch (OPD1_ESGN)
                {
                    case 0x02:	/* 符号文字を出力		*/
                    case 0x03:
                        // Only a 0x0d sign with a nonzero digit gives '-', so a zero result whose
                        // input sign was 0x0d still prints '+'.
                        if (SIGN == 0x0d)
                        {
                            if (WK == 0x00)
                            {
                                OPD1[OPD1_BIDX] = (byte)'+';
                            }
                            else
                            {
                                OPD1[OPD1_BIDX] = (byte)'-';
                            }
                        }
                        else
                        {
                            OPD1[OPD1_BIDX] = (byte)'+';
                        }
                        break;
                    // Overpunching adds to the digit byte already written at OPD1_BIDX, which is
                    // the first byte for 0x04 and the last byte of OPD1 for 0x05. For example, '5'
                    // (0x35) becomes 0x45 with +0x10 or 0x55 with +0x20.
                    case 0x04:	/* 数字に符号を重ねる		*/
                    case 0x05:
                        if (SIGN == 0x0d)
                        {
                            if (WK == 0x00)
                            {
                                OPD1[OPD1_BIDX] += 0x10;
                            }
                            else
                            {
                                OPD1[OPD1_BIDX] += 0x20;
                            }
                        }
                        else
                        {
                            OPD1[OPD1_BIDX] += 0x10;
                        }
                        break;
                }
                break;		/* 0x03 */
            // SIGN and WK are not consulted in this mode, so the sign position always gets '+' or
            // the +0x10 overpunch.
            case 0x04:		/* ---		*/
                switch (OPD1_ESGN)
                {
                    case 0x02:	/* 符号文字を出力		*/
                    case 0x03:
                        OPD1[OPD1_BIDX] = (byte)'+';
                        break;
                    case 0x04:	/* 数字に符号を重ねる		*/
                    case 0x05:
                        OPD1[OPD1_BIDX] += 0x10;
                        break;
                }
                break;		/* 0x04 */
        }
    }	/* CVZP */

    }
}
