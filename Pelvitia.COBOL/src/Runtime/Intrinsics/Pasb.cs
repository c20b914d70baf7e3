/*
    DESCRIPTION:
    This file defines an interface to LanreRo Runtime intrinsic functions.
*/
using System;
using System.Text;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// intrinsic PASB(A) parameter arguments are ANOS or ANS
    /// </summary>
    public sealed class Pasb
    {
        internal const Int32 ZCBINARY = 1;
        private Pasb ()
        {
        }

        /// <summary>
        /// MAX/MIN Element Intrinsic function (int)
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Len">Digits</param>
        /// <param name="zaArg1Scale">Scale</param>
        /// <param name="zaArg1Nxt">Arg1Nxt</param>
        /// <param name="zaArg1Cnt">Arg1Cnt)</param>
        /// <param name="zaArg1Flg">Format</param>
        /// <returns>None</returns>
        /*
         * When the format flag is 1, each binary element is byte-reversed
         * into a 16 byte work area before it is converted.
         */
        public static void JMP8PASB(ILI zaili,
            COBOLData zaArg1, int zaArg1Len, int zaArg1Scale, int zaArg1Nxt,
            int zaArg1Cnt, uint zaArg1Flg)
        {
            double	d;
            fixbuf	t1;
            int	i;
            byte	flag;
            Int32 scale;
            // Work area for the byte-reversed form of one element. Its 16 bytes match the largest
            // length ybitocp5 handles.
            COBOLData zcbwork = new COBOLData();

            // locArg1 shares the caller's byte block, so its Offset can step through the table
            // while zaArg1 itself keeps its original offset.
            COBOLData locArg1 = new COBOLData();
            locArg1.Block = zaArg1.Block;

            // Needs an entry routine (such as JMP8MEDI or JMP8PVIB) to have stored an
            // IntrinsicsInfo in RCBW8FAA before this call. Everything that follows reads and
            // updates that shared state.
            IntrinsicsInfo intrinsics_info = (IntrinsicsInfo)zaili.ILIRCBA.RCBW8FAA;
            // Only the low byte of the format word is checked. For example, 0x101 and 0x001 both
            // give flag 1.
            flag = (byte)(zaArg1Flg & 0xFF);
            // The scale is passed on negated. For example, a scale of 2 reaches JMP8BTOX as -2.
            scale = 0 - zaArg1Scale;

            // Create data area for ZCB processing
            zcbwork.Block = new Byte[16];
            // Zeroing the whole area means bytes past zaArg1Len stay zero. Each element reverses
            // the same number of bytes, so it overwrites exactly what the previous element wrote.
            ByteBlock.Set( zcbwork.Block, (Byte)0, 16 );
            zcbwork.Offset = 0;
            zcbwork.Length = 16;

            // Type 7 is the present-value form. Its entry routine sets intr_err to 0 when the rate
            // could not be formed (argument at or below -1, or a zero or negative fixed-point
            // divisor). In that case every element of the table is skipped.
            if (intrinsics_info.intr_int == 7) /* JMP8PVIB */
            {
                if (intrinsics_info.intr_err == 0)
                    return;
            }
            // For types 2, 10 and 7 (median, variance, present value), each call pushes a new list
            // node sized zaArg1Cnt onto the front of the fixed-point or floating list. The lists
            // therefore end up newest first, which is the order the present-value end routines
            // walk them in.
            if ((intrinsics_info.intr_int == 2) /* JMP8MEDI */
              ||(intrinsics_info.intr_int == 10) /* JMP8VARI */
              ||(intrinsics_info.intr_int == 7)) /* JMP8PVIB */
                if (intrinsics_info.intr_typ == 0)
                    intrinsics_info.intr_xlk	= new fixbuf_list (zaArg1Cnt, intrinsics_info.intr_xlk);
                else
                    intrinsics_info.intr_flk	= new double_list (zaArg1Cnt, intrinsics_info.intr_flk);

            // intr_typ 0 selects fixed-point accumulation through JMP8PACX. Any other value
            // selects the double path further down.
            if (intrinsics_info.intr_typ == 0) /* Fixed point */
            {
                locArg1.Offset = zaArg1.Offset;
                for (i = 0; i < zaArg1Cnt; i++)
                {
                    t1			= new fixbuf ();
                    // intr_pas records the zero-based position of the current element within this
                    // call's table.
                    intrinsics_info.intr_pas = (uint)i;

                    // With format 1 the element's bytes are reversed into zcbwork first. JMP8BTOX
                    // then converts from the work area instead of the caller's data.
                    if (flag == 1)
                    {
                        ybitocp5(locArg1.Block, locArg1.Offset, zcbwork.Block, zaArg1Len);
                        TypeConvert.JMP8BTOX(zaili.ILIRCBA, zcbwork, zaArg1Len, scale, t1);
                    }
                    else
                    {
                        // The element length is taken from zaArg1 each time, because only the
                        // Offset of locArg1 changes between elements.
                        locArg1.Length = zaArg1.Length;

                        TypeConvert.JMP8BTOX (zaili.ILIRCBA, locArg1, zaArg1Len, scale, t1);
                    }

                    Statistics.JMP8PACX (zaili.ILIRCBA, t1);
                    // Elements sit zaArg1Nxt bytes apart. For example, with Cnt 3, Nxt 4 and a
                    // starting Offset of 0, the elements are read at 0, 4 and 8.
                    locArg1.Offset += zaArg1Nxt;
                }
            }
            else			/* Floating point */
            {
                locArg1.Offset = zaArg1.Offset;
                for (i = 0; i < zaArg1Cnt; i++)
                {
                    t1			= new fixbuf ();
                    intrinsics_info.intr_pas = (uint)i;

                    // The same byte handling as the fixed-point path. Only the accumulation step
                    // after the conversion differs.
                    if ( flag == 1 )
                    {
                        ybitocp5( locArg1.Block, locArg1.Offset, zcbwork.Block, zaArg1Len );
                        TypeConvert.JMP8BTOX( zaili.ILIRCBA, zcbwork, zaArg1Len, scale, t1);
                    }
                    else
                    {
                        locArg1.Length = zaArg1.Length;
                        TypeConvert.JMP8BTOX (zaili.ILIRCBA, locArg1, zaArg1Len, scale, t1);
                    }

                    // In floating mode, each element is still converted to fixbuf first and then
                    // turned into a double before JMP8PACF accumulates it.
                    TypeConvert.JMP8XTOF (zaili.ILIRCBA, t1, out d);
                    Statistics.JMP8PACF (zaili.ILIRCBA, d);
                    locArg1.Offset += zaArg1Nxt;
                }
            }
        }

        /// <summary>
        /// MAX/MIN Element Intrinsic function (binary 2 byte)
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Len">Digits</param>
        /// <param name="zaArg1Scale">Scale</param>
        /// <param name="zaArg1Nxt">Arg1Nxt</param>
        /// <param name="zaArg1Cnt">Arg1Cnt)</param>
        /// <param name="zaArg1Flg">Format</param>
        /// <returns>None</returns>
        /// !--
        /// ((DEFINE_INT_FUNC_MACRO
        ///   (NAME B_PASB2)
        ///   (TYPE ARG_BINARY_2)))
        /// -->
        public static void JMP8PASB(ILI zaili,
            ref short zaArg1, int zaArg1Len, int zaArg1Scale, int zaArg1Nxt,
            int zaArg1Cnt, uint zaArg1Flg)
        {
            COBOLData	ibArg1;

            ibArg1			= new COBOLData();
            // BitConverter.GetBytes gives the value's bytes in the platform's byte order. The two
            // bytes become a block at Offset 0 for the COBOLData overload to read.
            ibArg1.Block	= System.BitConverter.GetBytes(zaArg1);
            ibArg1.Offset	= 0;
            ibArg1.Length	= 2;

            // All arguments other than the wrapped value are passed through unchanged, so format 1
            // still byte-reverses these two bytes.
            JMP8PASB(zaili, ibArg1,zaArg1Len, zaArg1Scale, zaArg1Nxt,
                zaArg1Cnt, zaArg1Flg);
        }

        /// <summary>
        /// MAX/MIN Element Intrinsic function (binary 4 byte)
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Len">Digits</param>
        /// <param name="zaArg1Scale">Scale</param>
        /// <param name="zaArg1Nxt">Arg1Nxt</param>
        /// <param name="zaArg1Cnt">Arg1Cnt)</param>
        /// <param name="zaArg1Flg">Format</param>
        /// <returns>None</returns>
        /// !--
        /// ((DEFINE_INT_FUNC_MACRO
        /// (NAME J_PASB2)
        /// (TYPE ARG_BINARY_4)))
        /// -->
        public static void JMP8PASB(ILI zaili,
            ref int zaArg1, int zaArg1Len, int zaArg1Scale, int zaArg1Nxt,
            int zaArg1Cnt, uint zaArg1Flg)
        {
            COBOLData	ibArg1;

            ibArg1			= new COBOLData();
            // Same wrapping as the 2-byte overload, giving a 4-byte block at Offset 0.
            ibArg1.Block	= System.BitConverter.GetBytes(zaArg1);
            ibArg1.Offset	= 0;
            ibArg1.Length	= 4;

            JMP8PASB(zaili, ibArg1,zaArg1Len, zaArg1Scale, zaArg1Nxt,
                zaArg1Cnt, zaArg1Flg);
        }

        /// <summary>
        /// MAX/MIN Element Intrinsic function (binary 8 byte)
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Len">Digits</param>
        /// <param name="zaArg1Scale">Scale</param>
        /// <param name="zaArg1Nxt">Arg1Nxt</param>
        /// <param name="zaArg1Cnt">Arg1Cnt)</param>
        /// <param name="zaArg1Flg">Format</param>
        /// <returns>None</returns>
        /// !--
        /// ((DEFINE_INT_FUNC_MACRO
        /// (NAME N_PASB2)
        /// (TYPE ARG_BINARY_8)))
        /// -->
        public static void JMP8PASB(ILI zaili,
            ref long zaArg1, int zaArg1Len, int zaArg1Scale, int zaArg1Nxt,
            int zaArg1Cnt, uint zaArg1Flg)
        {
            COBOLData ibArg1;

            ibArg1 = new COBOLData();
            // Same wrapping for an 8-byte value. Length 8 is also one of the lengths ybitocp5 can
            // reverse.
            ibArg1.Block = System.BitConverter.GetBytes(zaArg1);
            ibArg1.Offset = 0;
            ibArg1.Length = 8;

            JMP8PASB(zaili, ibArg1, zaArg1Len, zaArg1Scale, zaArg1Nxt,
                zaArg1Cnt, zaArg1Flg);
        }

        /// <summary>
        /// Binary change for 5.10.1.gbargs.ibm argument specification
        /// </summary>
        /// <param name="binadr">Byte array address of binary</param>
        /// <param name="Offset">Offset for binadr</param>
        /// <param name="cmp5b">Byte array address of COMP5</param>
        /// <param name="binlen">Length 2byte,4byte,8byte</param>
        /// <returns>None</returns>
        private static void ybitocp5(byte[] binadr, int Offset, byte[] cmp5b, int binlen)
        {
                // Reverses the order of the binlen bytes starting at binadr[Offset] into
                // cmp5b[0..binlen-1], for lengths 2, 4, 8, 12 and 16. For example, with binlen 4
                // the bytes A B C D become D C B A. Any other length matches no case and writes
                // nothing, so cmp5b keeps whatever it held before.
                switch( binlen )
                {
                case 2 :
                        cmp5b[0]=binadr[Offset+1];
                        cmp5b[1]=binadr[Offset];
                        break;
                case 4 :
                        cmp5b[0]=binadr[Offset+3];
                        cmp5b[1]=binadr[Offset+2];
                        cmp5b[2]=binadr[Offset+1];
                        cmp5b[3]=binadr[Offset];
                        break;
                case 8 :
                        cmp5b[0]=binadr[Offset+7];
                        cmp5b[1]=binadr[Offset+6];
                        cmp5b[2]=binadr[Offset+5];
                        cmp5b[3]=binadr[Offset+4];
                        cmp5b[4]=binadr[Offset+3];
                        cmp5b[5]=binadr[Offset+2];
                        cmp5b[6]=binadr[Offset+1];
                        cmp5b[7]=binadr[Offset];
                        break;
                // The 12-byte case reverses bytes Offset..Offset+11. The source length therefore
                // needs at least 12 readable bytes, and the 16-byte work area has room for the
                // result.
                case 12 :
                        cmp5b[0]=binadr[Offset+11];
                        cmp5b[1]=binadr[Offset+10];
                        cmp5b[2]=binadr[Offset+9];
                        cmp5b[3]=binadr[Offset+8];
                        cmp5b[4]=binadr[Offset+7];
                        cmp5b[5]=binadr[Offset+6];
                        cmp5b[6]=binadr[Offset+5];
                        cmp5b[7]=binadr[Offset+4];
                        cmp5b[8]=binadr[Offset+3];
                        cmp5b[9]=binadr[Offset+2];
                        cmp5b[10]=binadr[Offset+1];
                        cmp5b[11]=binadr[Offset];
                        break;
                // The 16-byte case fills the entire work area, so no zero bytes from the initial
                // clear remain.
                case 16 :
                        cmp5b[0]=binadr[Offset+15];
                        cmp5b[1]=binadr[Offset+14];
                        cmp5b[2]=binadr[Offset+13];
                        cmp5b[3]=binadr[Offset+12];
                        cmp5b[4]=binadr[Offset+11];
                        cmp5b[5]=binadr[Offset+10];
                        cmp5b[6]=binadr[Offset+9];
                        cmp5b[7]=binadr[Offset+8];
                        cmp5b[8]=binadr[Offset+7];
                        cmp5b[9]=binadr[Offset+6];
                        cmp5b[10]=binadr[Offset+5];
                        cmp5b[11]=binadr[Offset+4];
                        cmp5b[12]=binadr[Offset+3];
                        cmp5b[13]=binadr[Offset+2];
                        cmp5b[14]=binadr[Offset+1];
                        cmp5b[15]=binadr[Offset];
                        break;
                }
        }
    }
}
