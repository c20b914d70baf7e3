using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    /// <summary>
    /// Registry entry of an EXTERNAL file (FileInitialize.JMP5EXFL). The first program that
    /// declares the file creates it: it keeps that declaration, against which every later one is
    /// checked, and the one file block and record area all the programs share.
    /// </summary>
    public sealed class FMBE
    {
        /// <summary>
        /// The registered description (FMB2) and its start.
        /// </summary>
        internal byte[] fmefmb2ref;
        internal int fmefmb2ofs;

        /// <summary>
        /// Copy of the second extension of the description (the relative key name record, or the
        /// LINAGE block of a print file, see FMB1cm), followed by the data names it points to.
        /// fmevrkdat/fmevrkdl locate the relative key name in it, fmeln1dat to fmeln4dat the four
        /// LINAGE data names.
        /// </summary>
        internal byte[] fmefmbiref;
        internal int fmevrkdat;
        internal int fmevrkdl;
        internal int fmeln1dat;
        internal int fmeln2dat;
        internal int fmeln3dat;
        internal int fmeln4dat;

        /// <summary>
        /// The shared file block; its fm1record is the shared record area.
        /// </summary>
        internal FMB1cm fmefmb1;

        /// <summary>
        /// Code setting (LIACODE), class name (null for a program) and program name of the
        /// declaring program.
        /// </summary>
        internal int fmefccod;
        internal string fmeclsna;
        internal string fmepgmna;

        /// <summary>
        /// Relative key name record: two int32 (name offset, length) and 4 attribute bytes.
        /// </summary>
        private const int ZCRKYLN = 12;

        /// <summary>
        /// LINAGE block: four 2-byte kinds and four 16-byte entries.
        /// </summary>
        private const int ZCLNGLN = 72;

        /// <summary>
        /// zakind is the function code given to the file block: 4 for an entry of the run unit,
        /// 5 for an entry of the process.
        /// </summary>
        internal FMBE(LIA zalia, byte[] zafmbi, int zafmbiofs, int zakind)
        {
            fmefmb2ref = zafmbi;
            fmefmb2ofs = zafmbiofs;
            fmefccod = zalia.LIACODE;
            if (zalia.LIAMETHD)
            {
                fmeclsna = zalia.LIACLSA;
            }
            fmepgmna = zalia.LIAPGMA[0];

            int zwxofs = BitConverter.ToInt16(zafmbi, zafmbiofs + 4);
            int zworg = zafmbi[zafmbiofs] & 0xFC;
            if (zworg == 0x50 && (zafmbi[zafmbiofs + 3] & FMB1cm.NF142C) != 0)
            {
                int zwnmofs = BitConverter.ToInt32(zafmbi, zafmbiofs + zwxofs);
                fmevrkdl = BitConverter.ToInt32(zafmbi, zafmbiofs + zwxofs + 4);
                fmefmbiref = new byte[ZCRKYLN + fmevrkdl];
                Buffer.BlockCopy(zafmbi, zafmbiofs + zwxofs, fmefmbiref, 0, ZCRKYLN);
                fmevrkdat = ZCRKYLN;
                Buffer.BlockCopy(zafmbi, zafmbiofs + zwnmofs, fmefmbiref, fmevrkdat, fmevrkdl);
            }
            else if (zworg == 0x08 && (zafmbi[zafmbiofs + 3] & 0x01) != 0)
            {
                // The data names of the entries whose kind (2 to 5) says the value is a data item
                // are appended in entry order.
                int[] zwdat = new int[4];
                int zwlen = ZCLNGLN;
                for (int i = 0; i < 4; i++)
                {
                    if (yisdata(zafmbi[zafmbiofs + zwxofs + 2 * i]))
                    {
                        zwlen += BitConverter.ToInt32(zafmbi, zafmbiofs + zwxofs + 12 + 16 * i);
                    }
                }
                fmefmbiref = new byte[zwlen];
                Buffer.BlockCopy(zafmbi, zafmbiofs + zwxofs, fmefmbiref, 0, ZCLNGLN);
                zwlen = ZCLNGLN;
                for (int i = 0; i < 4; i++)
                {
                    zwdat[i] = zwlen;
                    if (yisdata(zafmbi[zafmbiofs + zwxofs + 2 * i]))
                    {
                        int zwnmofs = BitConverter.ToInt32(zafmbi, zafmbiofs + zwxofs + 8 + 16 * i);
                        int zwnmlen = BitConverter.ToInt32(zafmbi, zafmbiofs + zwxofs + 12 + 16 * i);
                        Buffer.BlockCopy(zafmbi, zafmbiofs + zwnmofs, fmefmbiref, zwlen, zwnmlen);
                        zwlen += zwnmlen;
                    }
                }
                fmeln1dat = zwdat[0];
                fmeln2dat = zwdat[1];
                fmeln3dat = zwdat[2];
                fmeln4dat = zwdat[3];
            }
            else
            {
                fmefmbiref = new byte[0];
            }

            FMB1cm[] zwfmb1 = new FMB1cm[1];
            FileInitialize.JMP5FINT(zalia, zakind, zafmbi, new int[] { zafmbiofs }, 0, 1, zwfmb1);
            fmefmb1 = zwfmb1[0];
            // The record area is the file's own, so every program that declares the file shares
            // it.
            int zwmaxrl = fmefmb1.fm2maxrl;
            fmefmb1.fm1record = new COBOLData(new byte[zwmaxrl], 0, zwmaxrl);
        }

        /// <summary>
        /// LINAGE kinds 2 to 5 give the value by a data item.
        /// </summary>
        private static bool yisdata(byte zakind)
        {
            return zakind >= 2 && zakind <= 5;
        }
    }
}
