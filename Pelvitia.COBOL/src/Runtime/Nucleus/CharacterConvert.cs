/*
 * Moves alphanumeric data from a sender byte field into a receiver field that may differ in
 * length. JMP2AFIT truncates a long sender and repeats a short one until the receiver is full.
 * JMP2EXID truncates a long sender and pads a short one with filler bytes carried in the flag. The
 * flag's first byte selects the options: 0x80 aligns the sender to the right end of the receiver,
 * and in JMP2EXID 0x40 pads with a two-byte filler pair. The char overloads wrap a char's two
 * bytes in a COBOLData and call the block versions.
 */
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Nucleus
{
    public sealed class CharacterConvert
    {
        // Move Corresponding Options
        private const byte ZCJSTFG = (byte)0x80;
        /// <summary>
        /// These option bits are tested against the first byte of zaflag. ZCJSTFG above selects
        /// right alignment in both methods, and ZCJAPAN selects two-byte padding in JMP2EXID.
        /// </summary>
        private const byte ZCJAPAN = (byte)0x40;

        /// <summary>
        /// The constructor is private and every method is static, so no instances are created from
        /// outside.
        /// </summary>
        private CharacterConvert()
        { }

        /// <summary>
        /// Fills zvdasz bytes of zadadata from the zvfcsz bytes of zafcdata and returns 0; a zero
        /// receiver size copies nothing. A sender at least as long as the receiver is truncated:
        /// its leftmost zvdasz bytes are copied, or its rightmost ones when ZCJSTFG is set. A
        /// shorter sender is written once at the start and then repeated by doubling copies inside
        /// the receiver.
        /// </summary>
        public static int JMP2AFIT(ILI zaili, COBOLData zafcdata, int zvfcsz,
                                       COBOLData zadadata, int zvdasz, uint zaflag)
        {
            byte[] cmacbuf = zafcdata.Block;
            int cmacoffset = zafcdata.Offset;
            byte[] cmacnsobuf = zadadata.Block;
            int cmacnsooffset = zadadata.Offset;

            // BitConverter.GetBytes uses the machine's byte order, so on a little-endian machine
            // this is the low-order byte of zaflag.
            byte customizedFlag = System.BitConverter.GetBytes(zaflag)[0];
            if (zvdasz != (byte)0x00)
            {           // UZUNM-ZCMAC-TEXT-SIZE-2-R:    
                if (zvfcsz >= zvdasz)
                {
                    if ((customizedFlag & ZCJSTFG) != (byte)0x00)
                    {  // StF
                        ByteBlock.Copy(
                            cmacnsobuf, cmacnsooffset,
                            cmacbuf, cmacoffset + zvfcsz - zvdasz,
                            zvdasz
                        );
                    }
                    else
                    {                               // no StF
                        ByteBlock.Copy(
                            cmacnsobuf, cmacnsooffset,
                            cmacbuf, cmacoffset,
                            zvdasz
                        );
                    }
                }
                else
                {
                    // PRE-REMOVE OFFSET:
                    int ZUSMRA = zvdasz % zvfcsz;
                    // With right alignment and a receiver that is not a whole multiple of the
                    // sender, the first copy is rotated so the repeat ends with a complete sender.
                    // Example: sender ABC into a receiver of 8 gives ZUSMRA = 2, which writes BC
                    // then A. Doubling gives BCABCA, and the remainder completes BCABCABC.
                    // Otherwise the repeat starts left-aligned, giving ABCABCAB.
                    if (ZUSMRA != 0)
                    {
                        if ((customizedFlag & ZCJSTFG) != 0)
                        {
                            ByteBlock.Copy(
                                cmacnsobuf, cmacnsooffset,
                                cmacbuf, cmacoffset + zvfcsz - ZUSMRA,
                                ZUSMRA
                            );
                            ByteBlock.Copy(
                                cmacnsobuf, cmacnsooffset + ZUSMRA,
                                cmacbuf, cmacoffset,
                                zvfcsz - ZUSMRA
                            );
                        }
                        else
                        {
                            ByteBlock.Copy(
                                cmacnsobuf, cmacnsooffset,
                                cmacbuf, cmacoffset,
                                zvfcsz
                            );
                        }
                    }
                    else
                    {
                        ByteBlock.Copy(
                            cmacnsobuf, cmacnsooffset,
                            cmacbuf, cmacoffset,
                            zvfcsz
                        );
                    }

                    int n1 = zvdasz;  // ─┐  Remaining bytes
                    int n3 = zvfcsz;  // zvfcsz - loop-unroll size

                    // Loop unroll
                    int i;
                    // Each pass copies the i filled bytes to [i, 2i), doubling the filled run;
                    // source and destination do not overlap. The loop stops before overrunning
                    // zvdasz, and the last n1 = zvdasz - i bytes are then copied from the start.
                    for (i = n3; i * 2 <= zvdasz; i *= 2)
                    {
                        ByteBlock.Copy(
                            cmacnsobuf, cmacnsooffset + i,
                            cmacnsobuf, cmacnsooffset + 0,
                            i
                        );
                    }
                    n1 = n1 - i;

                    if (n1 != 0)
                    {
                        ByteBlock.Copy(
                            cmacnsobuf, cmacnsooffset + i,
                            cmacnsobuf, cmacnsooffset + 0,
                            n1
                        );
                    }
                }
            }
            return 0;
        }

        public static int JMP2AFIT(ILI zaili, COBOLData zafcdata, int zvfcsz,
                                   out char zadadata, int zvdasz, uint zaflag)
        {
            // A two-byte work buffer receives the result, and BitConverter.ToChar reads its first
            // two bytes back as the char.
            COBOLData snddat = new COBOLData(new byte[2], 0, 2);
            int ret = JMP2AFIT(zaili, zafcdata, zvfcsz, snddat, zvdasz, zaflag);
            zadadata = BitConverter.ToChar(snddat.Block, 0);
            return ret;
        }

        public static int JMP2AFIT(ILI zaili, ref char zafcdata, int zvfcsz,
                                   COBOLData zadadata, int zvdasz, uint zaflag)
        {
            // The char's two bytes from BitConverter.GetBytes become the sender, and zvfcsz is
            // passed through unchanged.
            COBOLData rcvdat = new COBOLData(BitConverter.GetBytes(zafcdata), 0, 2);
            return JMP2AFIT(zaili, rcvdat, zvfcsz, zadadata, zvdasz, zaflag);
        }

        /// <summary>
        /// Copies zvsndlen bytes of zasnddata into zvrcvlen bytes of zarcvdata and returns 0;
        /// nothing happens for a zero receiver size. Longer senders are truncated as in JMP2AFIT.
        /// Shorter ones are padded with either the single filler byte or the two-byte filler pair
        /// taken from the flag.
        /// </summary>
        public static int JMP2EXID(ILI zaili, COBOLData zasnddata, int zvsndlen,
                                   COBOLData zarcvdata, int zvrcvlen, uint zaflag)
        {
            byte[] cmacbuf = zasnddata.Block;
            int cmacoffset = zasnddata.Offset;
            byte[] cmacnsobuf = zarcvdata.Block;
            int cmacnsooffset = zarcvdata.Offset;

            byte[] flagBytes = BitConverter.GetBytes(zaflag);
            byte customizedFlag = flagBytes[0];
            // The flag is laid out by GetBytes position: byte 0 holds the options, byte 1 the
            // single filler, and bytes 2 and 3 the filler pair.
            byte fillerChar = flagBytes[1];

            byte[] fillerChar2Bytes = new byte[] { flagBytes[2], flagBytes[3] };

            if (zvrcvlen != (byte)0x00)
            {           // UZUNM-ZCMAC-TEXT-SIZE-2-R:
                if (zvsndlen >= zvrcvlen)
                {
                    if ((customizedFlag & ZCJSTFG) != 0)
                    {  // StF
                        ByteBlock.Copy(
                            cmacnsobuf, cmacnsooffset,
                            cmacbuf, cmacoffset + zvsndlen - zvrcvlen,
                            zvrcvlen
                        );
                    }
                    else
                    {                               // no StF
                        ByteBlock.Copy(
                            cmacnsobuf, cmacnsooffset,
                            cmacbuf, cmacoffset,
                            zvrcvlen
                        );
                    }
                }
                else
                {
                    // Right alignment puts the sender at the end of the receiver, so the padding
                    // fills its first zvrcvlen - zvsndlen bytes.
                    if ((customizedFlag & ZCJSTFG) != 0)
                    {
                        ByteBlock.Copy(
                            cmacnsobuf, cmacnsooffset + (zvrcvlen - zvsndlen),
                            cmacbuf, cmacoffset,
                            zvsndlen
                        );
                        if ((customizedFlag & ZCJAPAN) != 0)
                        {
                            // The loop advances by 2 per filler pair, so an odd pad length ends
                            // with only the first filler byte.
                            for (int i2 = 0; i2 < zvrcvlen - zvsndlen; i2++)
                            {
                                cmacnsobuf[cmacnsooffset + i2] = fillerChar2Bytes[0];
                                i2++;
                                if (i2 < zvrcvlen - zvsndlen)
                                    cmacnsobuf[cmacnsooffset + i2] = fillerChar2Bytes[1];
                            }
                        }
                        else
                        {
                            ByteBlock.Set(
                                cmacnsobuf, cmacnsooffset,
                                fillerChar,
                                zvrcvlen - zvsndlen
                            );
                        }
                    }
                    else
                    {
                        ByteBlock.Copy(
                            cmacnsobuf, cmacnsooffset,
                            cmacbuf, cmacoffset,
                            zvsndlen
                        );
                        // Left alignment pads after the sender with the same pairing. A 3-byte gap
                        // gets pair byte 0, pair byte 1, then pair byte 0.
                        if ((customizedFlag & ZCJAPAN) != 0)
                        {
                            for (int i2 = 0; i2 < zvrcvlen - zvsndlen; i2++)
                            {
                                cmacnsobuf[cmacnsooffset + zvsndlen + i2] = fillerChar2Bytes[0];
                                i2++;
                                if (i2 < zvrcvlen - zvsndlen)
                                    cmacnsobuf[cmacnsooffset + zvsndlen + i2] = fillerChar2Bytes[1];
                            }
                        }
                        else
                        {
                            // Without the pair option, every pad byte is the single filler from
                            // flag byte 1.
                            ByteBlock.Set(
                                cmacnsobuf, cmacnsooffset + zvsndlen,
                                fillerChar,
                                zvrcvlen - zvsndlen
                            );
                        }
                    } // no StF
                }
            }
            return 0;
        }

        public static int JMP2EXID(ILI zaili, COBOLData zasnddata, int zvsndlen,
                                   out char zarcvdata, int zvrcvlen, uint zaflag)
        {
            // Uses the same two-byte wrapping as the JMP2AFIT char overloads.
            COBOLData snddat = new COBOLData(new byte[2], 0, 2);
            int ret = JMP2EXID(zaili, zasnddata, zvsndlen, snddat, zvrcvlen, zaflag);
            zarcvdata = BitConverter.ToChar(snddat.Block, 0);
            return ret;
        }

        public static int JMP2EXID(ILI zaili, ref char zasnddata, int zvsndlen,
                                   COBOLData zarcvdata, int zvrcvlen, uint zaflag)
        {
            COBOLData rcvdat = new COBOLData(BitConverter.GetBytes(zasnddata), 0, 2);
            return JMP2EXID(zaili, rcvdat, zvsndlen, zarcvdata, zvrcvlen, zaflag);
        }
    }
}
