using System;
using System.Text;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Nucleus
{
    /// <summary>
    /// Character string processing class that corresponds to the COBOL STRING statement.
    /// </summary>
    public sealed class CsvString
    {
        #region Constant variable
        // Control information value definition (conversion method)
        private const uint ZCBYFORM = 0x00000080;  // Tab delimiter
        private const uint ZCOVRFLW = 0x00000040;  // ON OVERFLOW
        private const uint ZCSTNON  = 0x00000000;  // Default
        private const uint ZCSTMOD1 = 0x00000001;  // No quotation
        private const uint ZCSTMOD2 = 0x00000002;  // Quote numeric and alphanumeric items
        private const uint ZCSTMOD3 = 0x00000003;  // Quote alphanumeric items
        private const uint ZCSTMOD4 = 0x00000004;  // Quote alphanumeric items and blank items

        // Item attribute definition
        //--------------------------
        private const uint ZCNCHAR = 0x00000080;  // National item
        private const uint ZCNUMBER = 0x00000040;  // Numeric item
        private const uint ZCSIGN   = 0x00000020;  // Signed numeric
        private const uint ZCLEAD   = 0x00000010;  // Leading sign
        private const uint ZCSEPART = 0x00000008;  // Separate sign

        // Return value definition
        //------------------------
        private const int ZCSUCCES  = 0;  // success
        private const int ZCERROR   = 1;  // failed

        private const int PCBBCOFM = 16;  // BLOCK CONTAINS COMPATIBLE phrase specified

        // Conversion method values of the program control block
        //--------------------------------------
        private const int PCBVCMM1   = 0;  // No quotation
        private const int PCBVCMM2   = 1;  // Quote numeric and alphanumeric items
        private const int PCBVCMM3   = 2;  // Quote alphanumeric items
        private const int PCBVCMM4   = 3;  // Quote alphanumeric items and blank items

        private const int ZCCNVERR  = 1;  // Conversion error occurred
        private const int ZCINVPTR  = 2;  // Invalid POINTER value
        private const int ZCREMAIN  = 3;  // Overflow occurred

        // Character constants
        //----------------------------
        private const int ZCBUFSIZ  = 30;  // character buffer size
        private const byte ZCCOMMA = 0x2c;
        private const byte ZCTAB   = 0x09;
        private const byte ZCDBLQT = 0x22;
        private const byte ZCBLKA  = 0x20;
        private const byte ZCPLUS  = 0x2b;
        private const byte ZCMINUS = 0x2d;
        private const byte ZCDECPT = 0x2e;
        private const byte ZCZERO  = 0x30;
        private const byte ZCNINE  = 0x39;
        private const byte ZCNSPPL = 0x10;
        private const byte ZCNSPMN = 0x20;
        private const byte OFF     = 0;  // off
        private const byte ON      = 1;  // on
        private const int LCTRUE  = 0;
        private const int LCFALSE = -1;

        // Item list column indexes
        private const int ETRECFLG = 0;  // Item attribute flags
        private const int ETDECPNT = 1;  // Number of digits after the decimal point
        private const int ETOFFSET = 2;  // Item offset
        private const int ETLENGTH = 3;  // Item length

        // Blank character byte sequences
        //-------------------------
        private static readonly byte[] ZCBNSJIS  = new byte[]{ 0x81, 0x40 };
        private static readonly byte[] ZCBNEUC   = new byte[]{ 0xA1, 0xA1 };
        private static readonly byte[] ZCBNU2L   = new byte[]{ 0x00, 0x30 };
        private static readonly byte[] ZCBNU2B   = new byte[]{ 0x30, 0x00 };
        private static readonly byte[] ZCBNU2LA  = new byte[]{ 0x20, 0x00 };
        private static readonly byte[] ZCBNU2BA  = new byte[]{ 0x00, 0x20 };
        #endregion

        private CsvString()
        {
        }

        #region COBOLDATA_JMP2STRN

        /// <summary>
        /// COBOL STRING call
        /// </summary>
        /// <param name="zaili">TCB control area</param>
        /// <param name="zactlinf">Control information</param>
        /// <param name="zarcvadr">Receive data address</param>
        /// <param name="zapoint">Pointer</param>
        /// <param name="zasndnum">Number of send data address</param>
        /// <param name="zadatainfo">Send data information</param>
        /// <returns>End code</returns>
        public static int JMP2STRN(ILI zaili, uint zactlinf, COBOLData zarcvadr,
                                                ref int zapoint, int zasndnum, StringInfo[] zadatainfo)
        {
            PCB         zscbcb;
            ZGSTRN      zscstrn;              // STRING processing parameters
            int         i, j;                 // loop
            int[,]      zscitmlst;            // STRING item list
            int         zscmexlen;            // Maximum edit result storage
            int         zscrc;                // Result code
            uint        zsctargt;             // Target identification
            //************************
            //      Initialization
            //************************
            zscstrn = default(ZGSTRN);
            zscbcb = zaili.ILILIAA.LIAPCBA;

            //**********************
            //      Main process
            //**********************
            // POINTER check
            if (zapoint < 1)
            {
                // POINTER is 1-based, so zero or a negative value is rejected before anything is
                // written.
                zscrc = ZCINVPTR;
                goto JMP2STRN_YERRJMP;
            }
            // A pointer one past the end is allowed here; the first write then fails with overflow
            // rather than an invalid pointer.
            if (zarcvadr.Length < zapoint)
            {
                zscrc = ZCREMAIN;
                goto JMP2STRN_YERRJMP;
            }

            // Control information set
            // Delimiter initial value
            if ((zactlinf & 0x80) != 0)
            {
                zscstrn.zgchar.chdelmtr = ZCTAB;  // Tab delimiter
            }
            else
            {
                zscstrn.zgchar.chdelmtr = ZCCOMMA;  // default
            }
            // character constant
            zscstrn.zgchar.chdblqt = ZCDBLQT;
            zscstrn.zgchar.chblka = ZCBLKA;
            zscstrn.zgchar.chplus = ZCPLUS;
            zscstrn.zgchar.chminus = ZCMINUS;
            zscstrn.zgchar.chdecpnt = ZCDECPT;
            zscstrn.zgchar.chzero = ZCZERO;
            zscstrn.zgchar.chnine = ZCNINE;
            // The national sign offsets are stored as the distance from the digit zero, so adding
            // them to a digit byte gives the overpunched sign byte.
            zscstrn.zgchar.chnsppls = (byte)(zaili.ILILIAA.LIAZPLS[0] - 0x30);
            zscstrn.zgchar.chnspmns = (byte)(zaili.ILILIAA.LIAZMNS[0] - 0x30);
            // National blank character
            zscstrn.zgchar.chblkn = new byte[2];
            // Codes 0 and 1 are treated as Unicode here: the national blank is two bytes, its
            // order picked by LIABASP. Any other code uses the double-byte blank.
            if ((zaili.ILILIAA.LIACODE == 0) || (zaili.ILILIAA.LIACODE == 1))
            {
                if (zaili.ILILIAA.LIABASP)
                {
                    Buffer.BlockCopy(ZCBNU2LA, 0, zscstrn.zgchar.chblkn, 0, 0x02);
                }
                else
                {
                    Buffer.BlockCopy(ZCBNU2L,  0, zscstrn.zgchar.chblkn, 0, 0x02);
                }
            }
            else
            {
                Buffer.BlockCopy(ZCBNSJIS,     0, zscstrn.zgchar.chblkn, 0, 0x02);
            }

            // Setting the conversion method
            if ((zactlinf >> 0x08) != 0)
            {
                // Specified by the statement
                zsctargt = (zactlinf >> 0x08);
            }
            else
            {
                // Use the program's default conversion method
                switch (zscbcb.PCBWCVST)
                {
                case PCBVCMM1:
                    zsctargt = ZCSTMOD1;
                    break;
                case PCBVCMM2:
                    zsctargt = ZCSTMOD2;
                    break;
                case PCBVCMM3:
                    zsctargt = ZCSTMOD3;
                    break;
                case PCBVCMM4:
                    zsctargt = ZCSTMOD4;
                    break;
                default:
                    zsctargt = ZCSTNON;
                    break;
                }
            }
            switch (zsctargt)
            {
            case ZCSTMOD1:  // CASE1. default
                zscstrn.zgnumflg = OFF;    // Do not qualify
                zscstrn.zgchrflg = OFF;    // Do not qualify
                zscstrn.zgspcflg = OFF;    // Do not qualify
                break;
            case ZCSTMOD2:  // CASE2.
                zscstrn.zgnumflg = ON;     // Quote
                zscstrn.zgchrflg = ON;     // Quote
                zscstrn.zgspcflg = OFF;    // Do not qualify
                break;
            case ZCSTMOD3:  // CASE3.
                zscstrn.zgnumflg = OFF;    // Do not qualify
                zscstrn.zgchrflg = ON;     // Quote
                zscstrn.zgspcflg = OFF;    // Do not qualify
                break;
            case ZCSTMOD4:  // CASE4.
                zscstrn.zgnumflg = OFF;    // Do not qualify
                zscstrn.zgchrflg = ON;     // Quote
                zscstrn.zgspcflg = ON;     // Quote
                break;
            }

            // Result storage area setting
            zscstrn.zgoutadr.Block    = zarcvadr.Block;
            // Output begins at the POINTER position; both offset and pointer then advance together
            // for each byte written.
            zscstrn.zgoutadr.Offset   = zarcvadr.Offset + zapoint - 1;
            zscstrn.zgoutadr.Length   = zarcvadr.Length;

            // Maximum edit result storage calculation
            zscmexlen = 0;
            // The edit buffer is sized from the longest item across all send groups so that one
            // buffer serves every item.
            for (i=0; i < zasndnum; i++)
            {
                zscitmlst = zadatainfo[i].Csvitmlref;
                for (j=0; j < zadatainfo[i].BaseItemNumber; j++)
                {
                    if (zscmexlen < zscitmlst[j, ETLENGTH])
                    {
                        zscmexlen = zscitmlst[j, ETLENGTH];
                    }
                }
            }
            // Room for the sign, a leading zero and the decimal point
            zscmexlen = zscmexlen * 2 + 3;
            zscstrn.zgedtadr = new byte[zscmexlen];

            // Result storage items set
            for (i=0; i < zasndnum; i++)
            {
                // Edit each send item
                zscitmlst = zadatainfo[i].Csvitmlref;
                for (j=0; j < zadatainfo[i].BaseItemNumber; j++)
                {
                    // These indexes tell the per-item routine which group and row to edit.
                    // zgnumber counts items across all groups, so only the first item overall gets
                    // no leading delimiter.
                    zscstrn.zgelmcnt = i;
                    zscstrn.zgentcnt = j;
                    zscstrn.zgnumber = zscstrn.zgnumber + 1;
                    // POINTER is passed by reference, so on overflow the caller still sees how far
                    // output got.
                    zscrc = JMP2STRN_ysetdata(ref zaili, ref zadatainfo, ref zscstrn, ref zapoint);
                    if (zscrc != ZCSUCCES)
                    {
                        goto JMP2STRN_YERRJMP;
                    }
                }
            }

            // Release edit area
            if (zscstrn.zgedtadr != null)
            {
                zscstrn.zgedtadr = null;
            }
            return (ZCSUCCES);

        JMP2STRN_YERRJMP:
            if (zscstrn.zgedtadr != null)
            {
                zscstrn.zgedtadr = null;
            }
            // When the statement has its own ON OVERFLOW phrase, the runtime leaves error handling
            // to it and only returns the failure code.
            if ((zactlinf & ZCOVRFLW) == 0)
            {
                JMP2STRN_yoverflow(ref zaili, ref zscstrn, zscrc);
            }

            return (ZCERROR);
        }

        /// <summary>
        ///  STRING processing of one sending item.
        /// </summary>
        /// <param name="zailiref">TCB control area</param>
        /// <param name="zastrinfref">Send item information</param>
        /// <param name="zastrnref">STRING processing parameters</param>
        /// <param name="zapointref">POINTER value</param>
        /// <returns>
        /// Normal: 0
        /// Range overflow: 3
        /// </returns>
        private static int JMP2STRN_ysetdata(ref ILI zailiref, ref StringInfo[] zastrinfref,
                                                    ref ZGSTRN zastrnref, ref int zapointref)
        {
            StringInfo  zscsinf;                // Send item information
            COBOLData   zscsadr;                // Send item address
            // Digits are staged here, which assumes a numeric item has at most 18 digit positions.
            byte[]      zscesadr = new byte[18];// Digit work area
            byte[]      zsctdst  = null;        // Converted national data
            int[]       zscitmlst = new int[4]; // Send item list entry
            byte        zscsign;                // Sign character
            byte        zsctchr;                // Work character
            int         zscflen;                // Edit result length
            int         zscqtflg;               // Quotation flag
            int         zscsampl;               // Number of digits after the decimal point
            int         zscsdlen;               // Number of digits before the decimal point
            int         zsctmpl;                // Work
            int         zsclslen;               // Effective sending item length
            int         zscouten;               // Available length of result storage from pointer position
            int         zscrc;                  // Result code
            bool        cnvflg = false;         // Converted data flag

            //**********************
            //      Main process
            //**********************
            // Setting send items
            zscsinf = zastrinfref[zastrnref.zgelmcnt];
            zscitmlst[ETRECFLG] = zscsinf.Csvitmlref[zastrnref.zgentcnt, ETRECFLG];
            zscitmlst[ETDECPNT] = zscsinf.Csvitmlref[zastrnref.zgentcnt, ETDECPNT];
            zscitmlst[ETOFFSET] = zscsinf.Csvitmlref[zastrnref.zgentcnt, ETOFFSET];
            zscitmlst[ETLENGTH] = zscsinf.Csvitmlref[zastrnref.zgentcnt, ETLENGTH];

            zscsadr.Block  = zscsinf.StringData.Block;
            zscsadr.Offset = zscsinf.StringData.Offset + zscitmlst[ETOFFSET];
            // The item length is capped at the data area length, but the digit counts below still
            // come from the item list length.
            if (zscsinf.StringData.Length < zscitmlst[ETLENGTH])
            {
                zscsadr.Length = zscsinf.StringData.Length;
            }
            else
            {
                zscsadr.Length = zscitmlst[ETLENGTH];
            }

            // Edit sending item
            zscflen = 0;
            zscqtflg = 0;
            if ((zscitmlst[ETRECFLG] & ZCNUMBER) != 0)
            {
                // number
                // Number of digits after decimal point
                zscsampl = zscitmlst[ETDECPNT];

                // Number of digits before decimal point
                if ((zscitmlst[ETRECFLG] & ZCSEPART) != 0)
                {
                    // Separate sign
                    zscsdlen = zscitmlst[ETLENGTH] - 1 - zscsampl;
                }
                else
                {
                    zscsdlen = zscitmlst[ETLENGTH] - zscsampl;
                }

                if ((zscitmlst[ETRECFLG] & ZCSIGN) != 0)
                {
                    //****************
                    // signed number
                    //****************
                    if ((zscitmlst[ETRECFLG] & ZCLEAD) != 0)
                    {
                        // Leading sign
                        zscsign = zscsadr.Block[zscsadr.Offset];
                        // Skip the leading sign byte so that the digit copy starts at the first
                        // digit.
                        zscsadr.Offset += 1;
                    }
                    else
                    {
                        // Trailing sign
                        zscsign = zscsadr.Block[zscsadr.Offset + zscsadr.Length - 1];
                    }
                    if ((zscitmlst[ETRECFLG] & ZCSEPART) != 0)
                    {
                        // Separate sign: copy the digits as they are
                        Buffer.BlockCopy(zscsadr.Block, zscsadr.Offset, zscesadr, 0, zscsdlen + zscsampl);
                    }
                    else
                    {
                        // Sign included in a digit: split the digit and the sign
                        if (zailiref.ILILIAA.LIADECMAL == 2)  // DEC(2)
                        {
                            if (zscsign == zailiref.ILILIAA.LIAZ88P0[0])
                            {
                                zsctchr = zastrnref.zgchar.chzero;
                                zscsign = zastrnref.zgchar.chplus;
                            }
                            else if (zscsign == zailiref.ILILIAA.LIAZ88M0[0])
                            {
                                zsctchr = zastrnref.zgchar.chzero;
                                zscsign = zastrnref.zgchar.chminus;
                            }
                            else if ((zscsign > (byte)(zastrnref.zgchar.chzero + zastrnref.zgchar.chnsppls))
                                && (zscsign <= (byte)(zastrnref.zgchar.chnine + zastrnref.zgchar.chnsppls)))
                            {
                                zsctchr = (byte)(zscsign - zastrnref.zgchar.chnsppls);
                                zscsign = zastrnref.zgchar.chplus;
                            }
                            else
                            {
                                // Any byte outside the positive range is taken as negative, so an
                                // invalid sign byte is not rejected here.
                                zsctchr = (byte)(zscsign - zastrnref.zgchar.chnspmns);
                                zscsign = zastrnref.zgchar.chminus;
                            }
                        }
                        else
                        {
                            if ((zscsign >= (byte)(zastrnref.zgchar.chzero + zastrnref.zgchar.chnsppls))
                            && (zscsign <= (byte)(zastrnref.zgchar.chnine + zastrnref.zgchar.chnsppls)))
                            {
                                zsctchr = (byte)(zscsign - zastrnref.zgchar.chnsppls);
                                zscsign = zastrnref.zgchar.chplus;
                            }
                            else
                            {
                                zsctchr = (byte)(zscsign - zastrnref.zgchar.chnspmns);
                                zscsign = zastrnref.zgchar.chminus;
                            }
                        }
                        if ((zscitmlst[ETRECFLG] & ZCLEAD) != 0)
                        {
                            // Leading sign digit
                            zscesadr[0] = zsctchr;
                            // The first digit comes from the split overpunch, so one byte less is
                            // copied, starting at the following position.
                            Buffer.BlockCopy(zscsadr.Block, zscsadr.Offset, zscesadr, 1, zscsdlen + zscsampl - 1);
                        }
                        else
                        {
                            // Trailing sign digit
                            zscesadr[zscsdlen + zscsampl - 1] = zsctchr;
                            Buffer.BlockCopy(zscsadr.Block, zscsadr.Offset, zscesadr, 0, zscsdlen + zscsampl - 1);
                        }
                    }

                    // Set the sign at the head of the edit result
                    zastrnref.zgedtadr[zscflen++] = zscsign;
                }
                else
                {
                    // Without sign
                    Buffer.BlockCopy(zscsadr.Block, zscsadr.Offset, zscesadr, 0, zscsdlen + zscsampl);
                }

                // Integer part: suppress leading zeros
                if (zscsdlen != 0)
                {
                    zsctmpl = 0;
                    // Example: 00120 with no decimals is written as 120, and 00000 is written as a
                    // single 0.
                    while ((zsctmpl < zscsdlen) && (zscesadr[zsctmpl] == zastrnref.zgchar.chzero))
                    {
                        zsctmpl += 1;
                    }
                    if (zsctmpl == zscsdlen)
                    {
                        // All digits are zero
                        zastrnref.zgedtadr[zscflen++] = zastrnref.zgchar.chzero;
                    }
                    else
                    {
                        Buffer.BlockCopy(zscesadr, zsctmpl, zastrnref.zgedtadr, zscflen, zscsdlen - zsctmpl);
                        zscflen += zscsdlen - zsctmpl;
                    }
                }
                else
                {
                    // No integer digits
                    zastrnref.zgedtadr[zscflen++] = zastrnref.zgchar.chzero;
                }

                // Decimal part: suppress trailing zeros
                if (zscsampl != 0)
                {
                    zsctmpl = 0;
                    // Trailing zeros are counted from the right. Example: 1.500 becomes 1.5 and
                    // 3.000 becomes 3.
                    while ((zsctmpl < zscsampl)
                        && (zscesadr[zscsdlen + zscsampl - 1 - zsctmpl] == zastrnref.zgchar.chzero))
                    {
                        zsctmpl += 1;
                    }
                    if (zsctmpl != zscsampl)
                    {
                        // The decimal point is output only if a decimal digit is other than 0
                        zastrnref.zgedtadr[zscflen++] = zastrnref.zgchar.chdecpnt;
                        Buffer.BlockCopy(zscesadr, zscsdlen, zastrnref.zgedtadr, zscflen, zscsampl - zsctmpl);
                        zscflen += zscsampl - zsctmpl;
                    }
                }

                if (zastrnref.zgnumflg == ON)
                {
                    zscqtflg = ON;
                }
            }
            else
            {
                //****************
                // character string
                //****************
                if ((zscitmlst[ETRECFLG] & ZCNCHAR) != 0)
                {
                    // National item: trim trailing national blanks
                    zsctmpl = zscsadr.Length;
                    // Only whole two-byte national blanks are trimmed, always pairwise from the
                    // end, so an odd trailing byte stops the loop.
                    while ((zsctmpl > 1)
                        && (zscsadr.Block[zscsadr.Offset + zsctmpl - 2] == zastrnref.zgchar.chblkn[0])
                        && (zscsadr.Block[zscsadr.Offset + zsctmpl - 1] == zastrnref.zgchar.chblkn[1]))
                    {
                        zsctmpl -= 2;
                    }
                    zsclslen = zsctmpl;
                    // Converted bytes replace the raw ones for the copy loop, and the length
                    // becomes the converted length, which can differ from the source.
                    if (((zailiref.ILILIAA.LIACODE == 0) || (zailiref.ILILIAA.LIACODE == 1)) && (zsclslen != 0))
                    {
                        // Unicode: convert the national data to the alphanumeric encoding
                        string tscx = zailiref.ILILIAA.LIAENCODING_N.GetString(zscsadr.Block, zscsadr.Offset, zsclslen);
                        zsctdst = zailiref.ILILIAA.LIAENCODING_X.GetBytes(tscx);
                        cnvflg = true;
                        zsclslen = zsctdst.Length;
                    }
                }
                else
                {
                    // Alphanumeric item: trim trailing blanks
                    zsctmpl = zscsadr.Length;
                    while ((zsctmpl > 0)
                        && (zscsadr.Block[zscsadr.Offset + zsctmpl - 1] == zastrnref.zgchar.chblka))
                    {
                        zsctmpl -= 1;
                    }
                    zsclslen = zsctmpl;
                }

                if (zsclslen != 0)
                {
                    zsctmpl = 0;
                    while (zsctmpl <= (zsclslen - 1))
                    {
                        if (cnvflg)
                        {
                            zsctchr = zsctdst[zsctmpl];
                        }
                        else
                        {
                            zsctchr = zscsadr.Block[zscsadr.Offset + zsctmpl];
                        }
                        // An embedded double quote is doubled and forces quoting, so the field
                        // stays readable as CSV.
                        if (zsctchr == zastrnref.zgchar.chdblqt)
                        {
                            // in case of double quotes
                            zscqtflg = ON;
                            zastrnref.zgedtadr[zscflen++] = zastrnref.zgchar.chdblqt;
                        }
                        // An embedded delimiter forces quoting even when quoting is otherwise off.
                        if (zsctchr == zastrnref.zgchar.chdelmtr)
                        {
                            // delimiter
                            zscqtflg = ON;
                        }
                        zastrnref.zgedtadr[zscflen++] = zsctchr;
                        zsctmpl += 1;
                    }
                    if (zastrnref.zgchrflg == ON)
                    {
                        // Character items are quoted
                        zscqtflg = ON;
                    }
                }
                else
                {
                    // Blank item: output according to the blank quotation setting
                    if (zastrnref.zgspcflg == ON)
                    {
                        zscqtflg = ON;
                    }
                }
            }

            // delimiter
            if (zastrnref.zgnumber != 1)
            {
                zsctchr = zastrnref.zgchar.chdelmtr;
                // Space left counts from the current 1-based pointer up to the receiving length.
                zscouten = zastrnref.zgoutadr.Length - (zapointref - 1);
                if (zscouten < 1)
                {
                    // Because the result storage size is less than 1, abnormal termination
                    zscrc = ZCREMAIN;
                    goto JMP2STRN_YERRJMP;
                }
                zastrnref.zgoutadr.Block[zastrnref.zgoutadr.Offset] = zsctchr;
                zastrnref.zgoutadr.Offset += 1;
                zapointref = zapointref + 1;
            }

            // Opening quotation
            if (zscqtflg == ON)
            {
                zsctchr = zastrnref.zgchar.chdblqt;
                zscouten = zastrnref.zgoutadr.Length - (zapointref - 1);
                if (zscouten < 1)
                {
                    // Because the result storage size is less than 1, abnormal termination
                    zscrc = ZCREMAIN;
                    goto JMP2STRN_YERRJMP;
                }
                zastrnref.zgoutadr.Block[zastrnref.zgoutadr.Offset] = zsctchr;
                zastrnref.zgoutadr.Offset += 1;
                zapointref = zapointref + 1;
            }

            // Send editing result
            if (zscflen != 0)
            {
                zscouten = zastrnref.zgoutadr.Length - (zapointref - 1);
                // On overflow, the part that fits is still moved and the pointer advanced, before
                // the error is reported.
                if (zscouten < zscflen)
                {
                    // Because data exceeding the free space was moved, it results in overflow
                    Buffer.BlockCopy(zastrnref.zgedtadr, 0, zastrnref.zgoutadr.Block, zastrnref.zgoutadr.Offset, zscouten);
                    zapointref = zapointref + zscouten;
                    zscrc = ZCREMAIN;
                    goto JMP2STRN_YERRJMP;
                }
                // If data fits in the free space, move it normally
                Buffer.BlockCopy(zastrnref.zgedtadr, 0, zastrnref.zgoutadr.Block, zastrnref.zgoutadr.Offset, zscflen);
                zastrnref.zgoutadr.Offset += zscflen;
                zapointref = zapointref + zscflen;
            }

            // Closing quotation
            if (zscqtflg == ON)
            {
                zsctchr = zastrnref.zgchar.chdblqt;
                zscouten = zastrnref.zgoutadr.Length - (zapointref - 1);
                if (zscouten < 1)
                {
                    // Because the result data area is less than 1, the process is terminated abnormally.
                    zscrc = ZCREMAIN;
                    goto JMP2STRN_YERRJMP;
                }
                zastrnref.zgoutadr.Block[zastrnref.zgoutadr.Offset] = zsctchr;
                zastrnref.zgoutadr.Offset += 1;
                zapointref = zapointref + 1;
            }

            zscrc = ZCSUCCES;

        // Both success and failure leave through here; zscrc then holds the result.
        JMP2STRN_YERRJMP:
            if (zsctdst != null)
            {
                zsctdst = null;
            }
            return (zscrc);
        }

        /// <summary>
        /// STRING Overflow Handling
        /// </summary>
        /// <param name="zailiref">TCB control area</param>
        /// <param name="zastrnref">STRING processing parameters</param>
        /// <param name="zaerrno">Overflow number</param>
        private static void JMP2STRN_yoverflow(ref ILI zailiref, ref ZGSTRN zastrnref, int zaerrno)
        {
            PCB         zscbcb = zailiref.ILILIAA.LIAPCBA;
            int         zscerrnum;
            string      zsccharw = new string('\0', ZCBUFSIZ);
            string      zsccharx = new string('\0', ZCBUFSIZ);
            string      zsccharz = new string('\0', ZCBUFSIZ);
            string      zscmsg;

            switch(zaerrno)
            {
            // Unknown codes return without raising anything. The other cases build a message, and
            // the first two then end the run.
            default:
                return;
            case ZCCNVERR:  // CASE1.
                zsccharw = string.Copy("STRING");
                zsccharx = string.Copy(zastrnref.zgnumber.ToString());
                zsccharz = "CONVERT ERROR=0x" + zastrnref.zgsyserr.ToString("X");
                zscerrnum = 260;
                zscmsg = COBOLMessage.
                        JMP1MESS(zailiref.ILIRCBA, zscerrnum, 0u, null,
                        new string[]{zsccharw,zsccharx,zsccharz});
                Abend.JMP1ABND(zailiref.ILILIAA.LIAPCBA, zscerrnum, zscmsg);
                return;
            case ZCINVPTR:  // CASE2.
                zsccharw = string.Copy("STRING");
                zscerrnum = 261;
                zscmsg = COBOLMessage.
                        JMP1MESS(zailiref.ILIRCBA, zscerrnum, 0u, null,
                        new string[]{zsccharw});
                Abend.JMP1ABND(zailiref.ILILIAA.LIAPCBA, zscerrnum, zscmsg);
                return;
            case ZCREMAIN:  // CASE3.
                // BLOCK CONTAINS compatibility flag set: no message
                if (zscbcb.PCBBCOFM == false)
                {
                    zsccharw = string.Copy("STRING");
                    zscerrnum = 262;
                    zscmsg = COBOLMessage.
                            JMP1MESS(zailiref.ILIRCBA, zscerrnum, 0u, null,
                            new string[]{zsccharw});
                }
                return;
            }
        }
        #endregion

    }
}
