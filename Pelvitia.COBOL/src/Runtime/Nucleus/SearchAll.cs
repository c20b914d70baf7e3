using System;
using System.Text;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Nucleus
{
    /// <summary>
    /// This class is a collection of Search All functions.
    /// </summary>
    public sealed partial class SearchAll
    {
        // -----------------------------
        // --- Constant 
        // -----------------------------
        // - Kind 
        // -
        private const byte ZCCOBBI = 1; // - User definition (Binary)  
        private const byte ZCSTDBI = 2; // - Standard definition (Binary)  
        private const byte ZCINTDC = 8; // - Internal Decimal (Sign Witout Calc)  
        private const byte ZCEXTDC = 12; // - External Decimal (Sign Leading)  
        private const byte ZCINTF1 = 16; // - Internal floating (float)  
        private const byte ZCINTF2 = 17; // - Internal floating (double)  
        private const byte ZCEXTF = 28; // - External floating  
        private const byte ZCNUMED = 44; // - Numeric Edited  
        // -
        // - PIC Types 
        // -
        private const byte ZCALPH = 129; // - Alphabetic  
        private const byte ZCALNM = 130; // - Alphabetic-NumericX44
        private const byte ZCNCHR = 132; // - National  
        private const byte ZCANED = 146; // - Alphabetic-NumericX44
        private const byte ZCNCED = 148; // - National Edited  
        // -
        private const byte ZCGRFLN = 192; // - Group (Print file)  
        // -- 
        // - ZCCOBBI + Sign
        // --
        private const byte ZCBINC22 = 0;
        private const byte ZCBINC24 = 1;
        private const byte ZCBINC28 = 2;
        private const byte ZCBINC42 = 3;
        private const byte ZCBINC44 = 4;
        private const byte ZCBINC48 = 5;
        private const byte ZCBINC82 = 6;
        private const byte ZCBINC84 = 7;
        private const byte ZCBINC88 = 8;

        private const byte ZCBINC11 = 53;
        private const byte ZCBINC12 = 54;
        private const byte ZCBINC13 = 55;
        private const byte ZCBINC14 = 56;
        private const byte ZCBINC15 = 57;
        private const byte ZCBINC16 = 58;
        private const byte ZCBINC17 = 59;
        private const byte ZCBINC18 = 60;
        private const byte ZCBINC21 = 61;
        private const byte ZCBINC23 = 62;
        private const byte ZCBINC25 = 63;
        private const byte ZCBINC26 = 64;
        private const byte ZCBINC27 = 65;
        private const byte ZCBINC31 = 66;
        private const byte ZCBINC32 = 67;
        private const byte ZCBINC33 = 68;
        private const byte ZCBINC34 = 69;
        private const byte ZCBINC35 = 70;
        private const byte ZCBINC36 = 71;
        private const byte ZCBINC37 = 72;
        private const byte ZCBINC38 = 73;
        private const byte ZCBINC41 = 74;
        private const byte ZCBINC43 = 75;
        private const byte ZCBINC45 = 76;
        private const byte ZCBINC46 = 77;
        private const byte ZCBINC47 = 78;
        private const byte ZCBINC51 = 79;
        private const byte ZCBINC52 = 80;
        private const byte ZCBINC53 = 81;
        private const byte ZCBINC54 = 82;
        private const byte ZCBINC55 = 83;
        private const byte ZCBINC56 = 84;
        private const byte ZCBINC57 = 85;
        private const byte ZCBINC58 = 86;
        private const byte ZCBINC61 = 87;
        private const byte ZCBINC62 = 88;
        private const byte ZCBINC63 = 89;
        private const byte ZCBINC64 = 90;
        private const byte ZCBINC65 = 91;
        private const byte ZCBINC66 = 92;
        private const byte ZCBINC67 = 93;
        private const byte ZCBINC68 = 94;
        private const byte ZCBINC71 = 95;
        private const byte ZCBINC72 = 96;
        private const byte ZCBINC73 = 97;
        private const byte ZCBINC74 = 98;
        private const byte ZCBINC75 = 99;
        private const byte ZCBINC76 = 100;
        private const byte ZCBINC77 = 101;
        private const byte ZCBINC78 = 102;
        private const byte ZCBINC81 = 103;
        private const byte ZCBINC83 = 104;
        private const byte ZCBINC85 = 105;
        private const byte ZCBINC86 = 106;
        private const byte ZCBINC87 = 107;

        // --
        // - Internal Decimal (Sign Witout Calc)
        // --
        private const byte ZCCUNSIG = 8;   // - UNSIGNED
        // --
        // - DecimalNumeric Format
        // --
        private const byte ZCBNUMER = 6;   // - Switch to Binary Numeric Format 
        private const byte ZCDIDCMP = 9;   // - Internal to Display/Comp-2.3  
        private const byte ZCNDECML = 10;   // - Internal to Decimal  
        // --                          
        // - External Floating
        // --
        private const byte ZCYBIIF4 = 11;
        private const byte ZCIDIFS1 = 12;
        private const byte ZCYEDIF1 = 13;
        private const byte ZCYEFIF1 = 14;
        private const byte ZCIFIF44 = 15;
        private const byte ZCIFIF84 = 16;
        private const byte ZCYBIIF8 = 17;
        private const byte ZCIDIFS2 = 18;
        private const byte ZCYEDIF2 = 19;
        private const byte ZCYEFIF2 = 20;
        private const byte ZCIFIF48 = 21;
        private const byte ZCIFIF88 = 22;
        // --
        // - ZSCCHRTL File Field Arrange
        // --
        private const byte ZCWBSPTE = 23;
        private const byte ZCWBSPTL = 24;
        private const byte ZCWBSPTH = 25;
        private const byte ZCWBSPLE = 26;
        private const byte ZCWBSPLL = 27;
        private const byte ZCWBSPLH = 28;
        private const byte ZCWBTRAE = 29;
        private const byte ZCWBTRAL = 30;
        private const byte ZCWBTRAH = 31;
        private const byte ZCWBLEAE = 32;
        private const byte ZCWBLEAL = 33;
        private const byte ZCWBLEAH = 34;
        private const byte ZCPCSEQC = 35;
        private const byte ZCPCSLTC = 36;
        private const byte ZCPCSHTC = 37;
        private const byte ZCCHREQC = 38;
        private const byte ZCCHRLTC = 39;
        private const byte ZCCHRHTC = 40;
        private const byte ZCZPSPTE = 41;
        private const byte ZCZPSPTL = 42;
        private const byte ZCZPSPTH = 43;
        private const byte ZCZPSPLE = 44;
        private const byte ZCZPSPLL = 45;
        private const byte ZCZPSPLH = 46;
        private const byte ZCZPTRAE = 47;
        private const byte ZCZPTRAL = 48;
        private const byte ZCZPTRAH = 49;
        private const byte ZCZPLEAE = 50;
        private const byte ZCZPLEAL = 51;
        private const byte ZCZPLEAH = 52;
        // --
        // - Sorting / Merging 
        // --
        private const byte ZCDNOSGS = 0;   //- None   
        private const byte ZCDTRAIS = 1;   //- Trailing separate  
        private const byte ZCDLEADS = 2;   //- Leading  separate  
        private const byte ZCDSPTRS = 3;   //- Trailing separate based on spec clause  
        private const byte ZCDSPLES = 4;   //- Leading  separate based on spec clause  
        // --
        // - Convert Code
        // - (ILICATP2+LIARSTBL+ZAICVCD)
        // --
        private const byte ZCYBINC = 0;    //- None   
        private const byte ZCEXDCMP = 1;    //- EXDC2COMP  
        private const byte ZCINECML = 2;    //- INDC2ECML  
        private const byte ZCIDIFIN = 3;    //- IDIF2INTR  
        private const byte ZCZWBOPS = 4;    //- Convert ZWB to Order  
        private const byte ZCPCSOPS = 5;    //- Convert PCS to Order  
        private const byte ZCCHROPS = 6;    //- Convert CHR to Order  
        private const byte ZCZWBPCS = 7;    //- Convert ZWB to PCS(optim. only)  
        // --
        // - External Floating picture type
        // --
        private const byte ZCBIIF2 = 1;
        private const byte ZCBIIF4 = 2;
        private const byte ZCBIIF8 = 3;
        private const byte ZCBIIFD2 = 4;
        private const byte ZCBIIFD4 = 9;
        private const byte ZCBIIFD8 = 18;
        private const byte ZCEFIF22 = 22;
        // --
        // - Data Operation
        // -
        private const byte ZCPLUS = 43;   // - Exist + or -  
        private const byte ZCPLUSEB = 78;   // - + or - when EBCDIC osign  
        private const byte ZCBLKEBC = 64;   // - [0]: ILI_EBCD  
        // --
        // - Mode Information
        // --
        private const byte ZCMVZD0 = 208;  //- MOVE ZERO 
        private const byte ZCMVZB0 = 176;  //- MOVE ZERO EBCDIC 
        private const byte ZCMVZC0 = 192;  //- MOVE ZERO DEFAULT 
        private const byte ZCKSDCPF = 128;  // +COMMA
        private const byte ZCKSMASF = 64;   // +MASK
        private const byte ZCKSIXSF = 32;   // +LISTOP(USE(+XSYMBOL))
        private const byte ZCKSIGN = 8;    // Indicates sign   
        private const byte ZCKSLOC = 4;    // Sign is at left   
        /// <summary>
        /// ZCKSSEP and ZCKSCMP6 share the value 2, so the meaning of this bit depends on which
        /// field it is tested in.
        /// </summary>
        private const byte ZCKSSEP = 2;    // Separated Sign must be in use   
        private const byte ZCKSCMP6 = 2;    // Comp6 in use
        // --
        // - Data Status
        // --
        private const byte ZCFLGOF = 0;    // ZDSTAFLG off   
        private const byte ZCFLGON = 1;    // ZDSTAFLG on   
        // --    
        // - Mode information
        // -
        private const byte ZCASCON = 128;  // + ASCII/EBCDIC   
        private const byte ZCNSP = 64;   // - No substitute code  
        private const byte ZCKEYN = 32;   // - Key Visitor Data  
        private const byte ZCCMPN = 16;   // For compare  
        // -
                                            // -- Collating sequence start --
        private const byte SALLANKS = 0x20; // Space, LowValue, HighValue
                                            // Normal Justified
        private const byte SALLNSON = 1;    // non space is previous mode
        private const byte SALLNSOF = 0;    // non space is non mode
        // -- Collating sequence  end--
        // --
        // - Character MASK / CODE
        // --
        private const byte ZCMASK = 0x0F;
        private const byte ZCMASKU = 0xF0;

        private const byte ZCON = 1;
        private const byte ZCOFF = 0;
        /// <summary>
        /// The 0x0F and 0xF0 masks select the low and high nibble of a packed or zoned byte.
        /// </summary>
        private const byte ZCOR80 = 0x80;  // Maximum display data in to char  
        private const byte ZCOR0C = 0x0C;
        private const byte ZCOR0F = 0x0F;
        // -
        private const int LCTRUE = 0;      // Logical TRUE  
        private const int LCFALSE = -1;    // Logical False  
        // -
        private const byte ZERO = 0;       // 0X'00'   
        private const byte LCZERO1 = 0;    // 0  
        private const byte SPACE = 32;     // 0x20

        // --
        // - Key Value 
        // --
        private const int ZCKYLOW = -1;            // - Less than    
        /// <summary>
        /// ZCKYLOW, ZCKYCUR and ZCKYHIG (-1, 0, 1) are the only values the compare routines return.
        /// </summary>
        private const int ZCKYHIG = 1;             // - isGreater than    
        private const int ZCKYCUR = 0;             // - Equal    
        // -
        private const byte ZCOR90 = 0x90;
        private const byte ZCOR60 = 0x60;
        private const byte ZCOR45 = 0x45;
        private const byte ZCOR53 = 0x53;
        private const byte ZCOR87 = 0x87;
                                                 // -
        private const byte ZC88ZPLS = 0x40;      // '@'
        private const byte ZC88ZMNS = 0x49;      // 'I'

        /// <summary>
        /// There are no instances, because every member is static.
        /// </summary>
        private SearchAll()
        {
        }

        // ----------------|
        // ---| Returns the reason code to the caller.
        // ----------------|
        private static void SetConvertInfoEDID(ILI zaili, // A
                                              ZVLIST zalkeyip, // M-E
                                              ZSSRSTCK zasrstkp // A
                                              )
        {
            // ------------------------------------|
            // ---| PIC 9 with no SIGN clause
            // ------------------------------------|
            if ((zalkeyip.zvksignf & 0x08) == 0)
            {
                // No sign bit is set, so code 0 is stored and no sign handling follows.
                zasrstkp.zscnvret = 0;
                // ------------------------------------|
                // ---| PIC 9 with SIGN clause without SEPARATE CHARACTER
                // ------------------------------------|
            }
            else if ((zalkeyip.zvksignf & 0x02) == 0)
            {
                // ------------------------------------|
                // ---| PIC 9 with TRAILING SIGN clause
                // ------------------------------------|
                if ((zalkeyip.zvksignf & 0x04) == 0)
                {
                    zasrstkp.zscnvret = 1;
                    // ------------------------------------|
                    // ---| PIC 9 with LEADING SIGN clause
                    // ------------------------------------|
                }
                else
                {
                    zasrstkp.zscnvret = 2;
                }
            }
            else
            {
                // ------------------------------------|
                // ---| PIC 9 with TRAILING SIGN clause
                // ------------------------------------|
                if ((zalkeyip.zvksignf & 0x04) == 0)
                {
                    zasrstkp.zscnvret = 3;
                    // ------------------------------------|
                    // ---| PIC 9 with LEADING SIGN clause
                    // ------------------------------------|
                }
                else
                {
                    zasrstkp.zscnvret = 4;
                }
            }
        }

        // ----------------|
        // ---| Converts Unicode
        // ----------------|
        private static void ConvertPCS(ILI zaili, byte[] zachrk, byte[] zachrc, int zacnvlen)
        {
            // Each byte of both operands is replaced through the LIAPCSA table, starting at
            // LIAPCSOF. Both arrays are therefore overwritten in place. zacnvlen must not exceed
            // either length, and a length of 0 changes nothing. The table must hold at least
            // LIAPCSOF + 256 entries, because any byte value can be an index.
            for (int i = 0; i <= zacnvlen - 1; i++)
            {
                // ------------------|
                // ---| Converts Unicode of the stored KEY value
                // ------------------|
                zachrk[i] = zaili.ILILIAA.LIAPCSA[zaili.ILILIAA.LIAPCSOF + zachrk[i]];
                // ------------------|
                // ---| Converts Unicode of the object value
                // ------------------|
                zachrc[i] = zaili.ILILIAA.LIAPCSA[zaili.ILILIAA.LIAPCSOF + zachrc[i]];
            }
        }

        // ----------------|
        // ---| Compares internal decimal data.
        // ----------------|
        private static int CompareInternalDecimal(ILI zaili, byte[] zachrk, byte[] zachrc)
        {
            // The last byte of each operand must hold its sign nibble. Both arrays are changed in
            // place below whenever the signs match.
            byte sign1 = zachrk[zachrk.Length - 1];
            sign1 <<= 4;
            byte sign2 = zachrc[zachrc.Length - 1];
            sign2 <<= 4;
            // The sign nibble is the low half of the last packed byte, and the shift above moves
            // it into the high half. 0xD and 0xB both count as negative and fold to 0xD0. Every
            // other nibble (0xC, 0xF, 0xA, 0xE, or even a digit) counts as positive and folds to
            // 0xC0. For example, a last byte of 0x5D gives 0xD0 (negative), and 0x5F gives 0xC0
            // (positive).
            if (sign1 == 0xD0 || sign1 == 0xB0)
            {
                sign1 = 0xD0;
            }
            else
            {
                sign1 = 0xC0;
            }

            // The object sign is folded the same way, so the two folded values can be compared
            // directly: 0xD0 (negative) is always greater than 0xC0 (positive).
            if (sign2 == 0xD0 || sign2 == 0xB0)
            {
                sign2 = 0xD0;
            }
            else
            {
                sign2 = 0xC0;
            }
            Int32 ret;
            // ------------------------------------|
            // ---| It is '0' when the digit of the benchmark key
            // ---| value is '0'.
            // ------------------------------------|
            if (((byte)(zachrk[zachrk.Length - 1] & 0xF0) == 0x00) &&
                ((byte)(zachrc[zachrc.Length - 1] & 0xF0) == 0x00))
            {
                int i = 0;
                // The loop runs over the key length and indexes the object with the same position,
                // so both arrays are expected to have the same length. An empty key array would
                // make the index in the last-byte reads above fall outside the array.
                for (; i < zachrk.Length - 1; i++)
                {
                    if (zachrk[i] != 0 ||
                        zachrc[i] != 0)
                    {
                        break;
                    }
                }
                // ------------------------------------|
                // ---| When it looked up in the portion of the integer
                // ---| part digit, the determination of the elimination
                // ---| is done immediately.
                // ------------------------------------|
                if (i >= (zachrc.Length - 1))
                {
                    return (0);
                }
            }
            // ------------------------------------|
            // ---| Checks the sign(Positive sign) 
            // ------------------------------------|
            if (sign1 > sign2)
            {
                ret = -1;
            }
            // ------------------------------------|
            // ---| Checks the sign(Negative sign)
            // ------------------------------------|
            else if (sign1 < sign2)
            {
                ret = 1;
            }
            // ------------------------------------|
            // ---| Indicates that the sign is the same
            // ------------------------------------|
            else
            {
                // ---| Separates the section if the digit to compare is the KEY value.
                zachrk[zachrk.Length - 1] |= 0x0F;
                // ---| Separates the section if the digit to compare is the object value.
                zachrc[zachrc.Length - 1] |= 0x0F;
                // ------------------------------------|
                // ---| Don't look at the sign and 
                // ---| compares the digit.
                // ------------------------------------|
                ret = ByteBlock.Compare(zachrk, 0, zachrc, 0, zachrk.Length);
                // ---| When the sign is '+',
                if (sign1 == 0xC0)
                {
                    if (ret < 0)
                    {
                        ret = -1;
                    }
                    else if (ret > 0)
                    {
                        ret = 1;
                    }
                }
                // ---| When the sign is '-',
                else
                {
                    if (ret > 0)
                    {
                        ret = -1;
                    }
                    else if (ret < 0)
                    {
                        ret = 1;
                    }
                }
            }
            return ret;
        }

        // ----------------|
        // ---| Compares IDIF
        // ----------------|
        private static int idif(ILI zaili, ZVLIST zalkeyip, ZSSRSTCK zasrstkp, COBOLData zaidifad)
        {
            // Four bytes build a NumericInfo for the packed key. Bytes 0-1 hold the decimal point
            // position in platform (little-endian) order, byte 2 holds the digit count, and byte 3
            // is zero.
            byte[] get4BContainer = new byte[4];
            // ------------------------------------|
            // ---| Calculates the value of information of the reference handling value.
            // ------------------------------------|
            // ---| Decimal point position
            short decimalPoint = zalkeyip.zvkkdecn;
            // ---| and Digit
            byte digit = (byte)(zaidifad.Length * 2 - 1);
            ByteBlock.Copy(get4BContainer, 0, BitConverter.GetBytes(decimalPoint), 0, 2);
            // ---| byte 2 is length
            get4BContainer[2] = digit;
            // ---| byte 3 is a specification of decimal position and sign
            get4BContainer[3] = 0;
            int n1 = System.BitConverter.ToInt32(get4BContainer, 0);
            // ------------------------------------|
            // ---| Calculates the value of the storage key value.
            // ------------------------------------|
            // - Type Information
            int n2 = 8;
            InternalFloating iflscl = new InternalFloating(zaidifad, NumericType.PackedDecimal, (NumericInfo)n1, (NumericInfo)n2, n2);
            double key = iflscl.ToDouble((NumericInfo)n2);
            double obj;
            // When zsprcomp is 13, the object is read as a 4-byte single and widened to double.
            // Any other value reads it as an 8-byte double. Both reads start at the object offset,
            // so that many bytes must be present.
            if (zasrstkp.zsprcomp == 13)
            {
                obj = BitConverter.ToSingle(zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset);
            }
            else
            {
                obj = BitConverter.ToDouble(zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset);
            }
            // If either side is NaN, both comparisons are false and the result is 0, so NaN
            // compares equal to anything.
            if (key < obj)
            {
                return -1;
            }
            else if (key > obj)
            {
                return 1;
            }
            return 0;
        }

        // ----------------|
        // ---| Converts a stored value of the KEY value to BinaryCompArea.U4BContainer.
        // ---| USAGE Index only
        // ---| Digit 1-4, the natural number, or when SIGN is SEPARATE
        // ----------------|
        private static void StoredKey_ToU4B(ILI zaili,              // A
                                           BinaryCompArea zabincmp, // A
                                           COBOLData zaltblad,      // A
                                           int zacurrad,            // A
                                           ZVLIST zalkeyip          // A
                                           )
        {
            // Four bytes are taken from the table row at zacurrad plus the key displacement,
            // whatever zvkklen is.
            ByteBlock.Copy(zabincmp.ztkkbin1, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp), 4);
            // Kind 2 bytes are already in platform order. Any other kind is stored high-order
            // first and is reversed before BitConverter reads it.
            if (zalkeyip.zvkkkind != 2)
            {
                // ------------------------------------|
                // ---| Reverses upper and lower in the order because
                // ---| of the Intel processor.
                // ------------------------------------|
                Array.Reverse(zabincmp.ztkkbin1, 0, 4);
            }
            // The signed and unsigned fields are set to the same 32 bits, so the compare step can
            // use either one.
            zabincmp.zskkbin1 = BitConverter.ToInt32(zabincmp.ztkkbin1, 0);
            zabincmp.znkkbin1 = (uint)zabincmp.zskkbin1;
        }

        // ----------------|
        // ---| Converts a stored value of KEY value value to BinaryCompArea.S4BContainer.
        // ---| USAGE Index(BINARY LE) only
        // ---| Digit 1-4, the natural number, or when SIGN is SEPARATE SORTKEYKIND=BINARY LE
        // ----------------|
        private static void StoredObject_ToU4B(ILI zaili, BinaryCompArea zabincmp, ZVLIST zalkeyip)
        {
            // The object is copied in stored order without reversal, so it is expected to be in
            // platform byte order already.
            ByteBlock.Copy(zabincmp.ztkcbin1, 0, zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset, 4);
            zabincmp.zskcbin1 = BitConverter.ToInt32(zabincmp.ztkcbin1, 0);
            zabincmp.znkcbin1 = (uint)zabincmp.zskcbin1;
        }

        // ----------------|
        // ---| Converts a stored value of KEY value to BinaryCompArea.U4BContainer.
        // ---| Digit 1-4, the natural number
        // ----------------|
        private static void StoredUnsignedKey_ToU4B(ILI zaili,              // A
                                                   BinaryCompArea zabincmp, // A
                                                   COBOLData zaltblad,      // A
                                                   int zacurrad,            // A
                                                   ZVLIST zalkeyip          // A
                                                   )
        {
            ByteBlock.Copy(zabincmp.ztkkbin1, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp), 4);
            if (zalkeyip.zvkkkind != 2)
            {
                // ------------------------------------|
                // ---| Reverses upper and lower in the order because
                // ---| of the Intel processor.
                // ------------------------------------|
                Array.Reverse(zabincmp.ztkkbin1, 0, 4);
            }
            // Here the unsigned view is read first and the signed one is a reinterpretation. For
            // example, 0xFFFFFFFF gives 4294967295 and -1.
            zabincmp.znkkbin1 = BitConverter.ToUInt32(zabincmp.ztkkbin1, 0);
            zabincmp.zskkbin1 = (int)zabincmp.znkkbin1;
        }

        // ----------------|
        // ---| Converts a stored value of KEY value value to BinaryCompArea.S4BContainer.
        // ---| Digit 1-4, the natural number
        // ----------------|
        private static void StoredUnsignedObject_ToU4B(ILI zaili, BinaryCompArea zabincmp, ZVLIST zalkeyip)
        {
            ByteBlock.Copy(zabincmp.ztkcbin1, 0, zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset, 4);
            zabincmp.znkcbin1 = BitConverter.ToUInt32(zabincmp.ztkcbin1, 0);
            zabincmp.zskcbin1 = (int)zabincmp.znkcbin1;
        }

        // ----------------|
        // ---| Converts a stored value of KEY value to BinaryCompArea.U4BContainer.
        // ---| USAGE Comp-4 only
        // ---| Digit 1, and the negative is the symbol.
        // ----------------|
        private static void StoredKey_1BtoU4B(ILI zaili,              // A
                                             BinaryCompArea zabincmp, // A
                                             COBOLData zaltblad,      // A
                                             int zacurrad,            // A
                                             ZVLIST zalkeyip          // A
                                             )
        {
            // ---| Moves in 1st byte when Upper order, or
            // ---| Moves 1st byte when LowerOrder
            if (zalkeyip.zvkkkind == 2)
            {
                // ------------------------------------|
                // ---| In the case of the low multiple one byte again
                // ---| when the multiple fragment is consecutive
                // ------------------------------------|
                zabincmp.ztkkbin1[3] = zaltblad.Block[zacurrad + zalkeyip.zvkkdisp + zalkeyip.zvkklen - 1];
            }
            else
            {
                // The byte goes into index 3, the most significant byte of a little-endian int.
                // Indexes 0-2 are not cleared, but the shift below discards them.
                zabincmp.ztkkbin1[3] = zaltblad.Block[zacurrad + zalkeyip.zvkkdisp];
            }
            // ---| Converts 1 byte into 4 ??binary.
            zabincmp.zskkbin1 = BitConverter.ToInt32(zabincmp.ztkkbin1, 0);
            // ---| Shift to sign
            zabincmp.zskkbin1 >>= 24;
            zabincmp.znkkbin1 = (uint)zabincmp.zskkbin1;
        }

        // ----------------|
        // ---| Converts stored value of KEY value to BinaryCompArea.S4BContainer.
        // ---| USAGE Index(BINARY LE), Comp-4 only
        // ---| Digit 1, and the negative is the symbol SORTKEYKIND=BINARY LE
        // ----------------|
        private static void StoredObject_1BtoU4B(ILI zaili, BinaryCompArea zabincmp, ZVLIST zalkeyip)
        {
            // The object byte is taken from the last position of the object field and
            // sign-extended the same way as the key.
            zabincmp.ztkcbin1[3] = zalkeyip.zvkcadr.Block[zalkeyip.zvkcadr.Offset + zalkeyip.zvkclen - 1];
            // ---| Converts 1 byte into 4 ??binary.
            zabincmp.zskcbin1 = BitConverter.ToInt32(zabincmp.ztkcbin1, 0);
            // ---| Shift to sign
            zabincmp.zskcbin1 >>= 24;
            zabincmp.znkcbin1 = (uint)zabincmp.zskcbin1;
        }

        // ----------------|
        // ---| Converts stored value of KEY value to BinaryCompArea.U4BContainer.
        // ---| USAGE Comp-7 only
        // ---| Digit 1, and is a natural number.
        // ----------------|
        private static void StoredUnsignedKey_1BtoU4B(ILI zaili,              // A
                                                     BinaryCompArea zabincmp, // A
                                                     COBOLData zaltblad,      // A
                                                     int zacurrad,            // A
                                                     ZVLIST zalkeyip          // A
                                                     )
        {
            if (zalkeyip.zvkkkind == 2)
            {
                // ------------------------------------|
                // ---| In the case of the low multiple one byte again
                // ---| when the multiple fragment is consecutive
                // ------------------------------------|
                zabincmp.ztkkbin1[0] = zaltblad.Block[zacurrad + zalkeyip.zvkkdisp + zalkeyip.zvkklen - 1];
            }
            else
            {
                // For an unsigned byte, the value goes into index 0, the least significant byte.
                // The three upper bytes are then cleared so nothing left over from a previous use
                // leaks in. For example, 0xFF gives 255.
                zabincmp.ztkkbin1[0] = zaltblad.Block[zacurrad + zalkeyip.zvkkdisp];
            }
            ByteBlock.Set(zabincmp.ztkkbin1, 1, ZERO, 3);
            zabincmp.znkkbin1 = BitConverter.ToUInt32(zabincmp.ztkkbin1, 0);
            zabincmp.zskkbin1 = (int)zabincmp.znkkbin1;
        }

        // ----------------|
        // ---| Converts stored value of KEY value to BinaryCompArea.S4BContainer.
        // ---| Digit 1, and is a natural number.
        // ----------------|
        private static void StoredUnsignedObject_1BtoU4B(ILI zaili, BinaryCompArea zabincmp, ZVLIST zalkeyip)
        {
            // The last object byte is zero-extended the same way as the unsigned key.
            zabincmp.ztkcbin1[0] = zalkeyip.zvkcadr.Block[zalkeyip.zvkcadr.Offset + zalkeyip.zvkclen - 1];
            ByteBlock.Set(zabincmp.ztkcbin1, 1, ZERO, 3);
            zabincmp.znkcbin1 = BitConverter.ToUInt32(zabincmp.ztkcbin1, 0);
            zabincmp.zskcbin1 = (int)zabincmp.znkcbin1;
        }

        // ----------------|
        // ---| Converts a stored value of KEY value to BinaryCompArea.U4BContainer.
        // ---| USAGE Comp-4 only
        // ---| Digit 2, and the negative is the symbol.
        // ----------------|
        private static void
        StoredKey_2BtoU4B(
             ILI zaili,                // A
             BinaryCompArea zabincmp,  // A
             COBOLData zaltblad,       // A
             int zacurrad,             // A
             ZVLIST zalkeyip           // A
            )
        {
            // The two low bytes are cleared so that the division below is exact. The stored two
            // bytes occupy bytes 2-3, the high half of the int.
            ByteBlock.Set(zabincmp.ztkkbin1, 0, ZERO, 2);
            if (zalkeyip.zvkkkind == 2)
            {
                // For kind 2, the last two bytes of the field are copied as they are. For other
                // kinds, the first two bytes are copied and then reversed into platform order.
                ByteBlock.Copy(zabincmp.ztkkbin1, 2, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp + zalkeyip.zvkklen - 2), 2);
            }
            else
            {
                ByteBlock.Copy(zabincmp.ztkkbin1, 2, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp), 2);
                // ---| for Intel processor
                Array.Reverse(zabincmp.ztkkbin1, 2, 2);
            }

            // ---| Converts 1 byte into 4 ??binary.
            zabincmp.zskkbin1 = BitConverter.ToInt32(zabincmp.ztkkbin1, 0);
            // ---| Shift to sign
            zabincmp.zskkbin1 /= (0x100 * 0x100);
            zabincmp.znkkbin1 = (uint)zabincmp.zskkbin1;
        }

        // ----------------|
        // ---| Converts stored value of KEY value to BinaryCompArea.S4BContainer.
        // ---| USAGE Comp-4 only
        // ---| Digit 2, and the negative is the symbol.
        // ----------------|
        private static void
        StoredObject_2BtoU4B(
             ILI zaili,                               // A
             BinaryCompArea zabincmp,                 // A
             ZVLIST zalkeyip                          // A
            )
        {
            // The object's last two bytes go into the high half, and they are sign-extended by the
            // same exact division as the key.
            ByteBlock.Set(zabincmp.ztkcbin1, 0, ZERO, 2);
            ByteBlock.Copy(zabincmp.ztkcbin1, 2, zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset + zalkeyip.zvkclen - 2, 2);
            // ---| Converts 1 byte into 4 ??binary.
            zabincmp.zskcbin1 = BitConverter.ToInt32(zabincmp.ztkcbin1, 0);
            // ---| Shift to sign
            zabincmp.zskcbin1 /= (0x100 * 0x100);
            zabincmp.znkcbin1 = (uint)zabincmp.zskcbin1;
        }

        // ----------------|
        // ---| Converts a stored value of KEY value to BinaryCompArea.U4BContainer.
        // ---| USAGE Comp-7 only
        // ---| Digit 2, and is a natural number.
        // ----------------|
        private static void
        StoredUnsignedKey_2BtoU4B(
             ILI zaili,                  // A
             BinaryCompArea zabincmp,    // A
             COBOLData zaltblad,        // A
             int zacurrad,               // A
             ZVLIST zalkeyip             // A
            )
        {
            // For an unsigned key, the two bytes go into the low half and the high half is
            // cleared. For example, 0xFFFF gives 65535.
            if (zalkeyip.zvkkkind == 2)
            {
                ByteBlock.Copy(zabincmp.ztkkbin1, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp + zalkeyip.zvkklen - 2), 2);
            }
            else
            {
                ByteBlock.Copy(zabincmp.ztkkbin1, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp), 2);
                // ---| for Intel processor
                Array.Reverse(zabincmp.ztkkbin1, 0, 2);
            }
            ByteBlock.Set(zabincmp.ztkkbin1, 2, ZERO, 2);
            zabincmp.znkkbin1 = BitConverter.ToUInt32(zabincmp.ztkkbin1, 0);
            zabincmp.zskkbin1 = (int)zabincmp.znkkbin1;
        }

        // ----------------|
        // ---| Converts stored value of KEY value to BinaryCompArea.S4BContainer.
        // ---| Digit 2, and is a natural number.
        // ----------------|
        private static void
        StoredUnsignedObject_2BtoU4B(
             ILI zaili,              // A
             BinaryCompArea zabincmp,// A
             ZVLIST zalkeyip         // A
            )
        {
            ByteBlock.Copy(zabincmp.ztkcbin1, 0, zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset + zalkeyip.zvkclen - 2, 2);
            ByteBlock.Set(zabincmp.ztkcbin1, 2, ZERO, 2);
            zabincmp.znkcbin1 = BitConverter.ToUInt32(zabincmp.ztkcbin1, 0);
            zabincmp.zskcbin1 = (int)zabincmp.znkcbin1;
        }

        // ----------------|
        // ---| Converts a stored value of KEY value to BinaryCompArea.U4BContainer.
        // ---| USAGE Comp-4 only
        // ---| Digit is 3, and the negative is the symbol.
        // ----------------|
        private static void
        StoredKey_3BtoU4B(
             ILI zaili,                  // A
             BinaryCompArea zabincmp,    // A
             COBOLData zaltblad,       // A
             int zacurrad,               // A
             ZVLIST zalkeyip             // A
            )
        {
            // Three bytes are written into indexes 1-3. Byte 0 is left as it was and is shifted
            // out by the arithmetic shift, which sign-extends from 24 bits. For example, 0xFFFFFE
            // gives -2.
            if (zalkeyip.zvkkkind == 2)
            {
                ByteBlock.Copy(zabincmp.ztkkbin1, 1, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp + zalkeyip.zvkklen - 3), 3);
            }
            else
            {
                ByteBlock.Copy(zabincmp.ztkkbin1, 1, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp), 3);
                // ---| for Intel processor
                Array.Reverse(zabincmp.ztkkbin1, 1, 3);
            }

            // ---| Converts 1 byte into 4 ??binary.
            zabincmp.zskkbin1 = BitConverter.ToInt32(zabincmp.ztkkbin1, 0);
            // ---| Shift to sign
            zabincmp.zskkbin1 >>= 8;

            // ---| Changes Signed to unsigned
            zabincmp.znkkbin1 = (uint)zabincmp.zskkbin1;
        }

        // ----------------|
        // ---| Converts stored value of KEY value to BinaryCompArea.S4BContainer.
        // ---| USAGE Comp-4 only
        // ---| Digit 3, and the negative is the symbol.
        // ----------------|
        private static void
        StoredObject_3BtoU4B(
             ILI zaili,                                // A
             BinaryCompArea zabincmp,                  // A
             ZVLIST zalkeyip                           // A
            )
        {
            // The object's last three bytes are sign-extended the same way as the key.
            ByteBlock.Copy(zabincmp.ztkcbin1, 1, zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset + zalkeyip.zvkclen - 3, 3);
            // ---| Converts 1 byte into 4 ??binary.
            zabincmp.zskcbin1 = BitConverter.ToInt32(zabincmp.ztkcbin1, 0);
            // ---| Shift to sign
            zabincmp.zskcbin1 >>= 8;
            zabincmp.znkcbin1 = (uint)zabincmp.zskcbin1;
        }

        // ----------------|
        // ---| Converts a stored value of KEY value to BinaryCompArea.U4BContainer.
        // ---| USAGE Comp-7 only
        // ---| Digit 3
        // ----------------|
        private static void
        StoredUnsignedKey_3BtoU4B(
             ILI zaili,                  // A
             BinaryCompArea zabincmp,    // A
             COBOLData zaltblad,        // A
             int zacurrad,               // A
             ZVLIST zalkeyip             // A
            )
        {
            if (zalkeyip.zvkkkind == 2)
            {
                ByteBlock.Copy(zabincmp.ztkkbin1, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp + zalkeyip.zvkklen - 3), 3);
            }
            else
            {
                ByteBlock.Copy(zabincmp.ztkkbin1, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp), 3);
                // ---| for Intel processor
                Array.Reverse(zabincmp.ztkkbin1, 0, 3);
            }
            // The top byte is cleared so the three-byte value is zero-extended. For example,
            // 0xFFFFFF gives 16777215.
            zabincmp.ztkkbin1[3] = ZERO;
            zabincmp.znkkbin1 = BitConverter.ToUInt32(zabincmp.ztkkbin1, 0);
            zabincmp.zskkbin1 = (int)zabincmp.znkkbin1;
        }

        // ----------------|
        // ---| Converts stored value of KEY value to BinaryCompArea.S4BContainer.
        // ---| Digit 3, the natural number
        // ----------------|
        private static void
        StoredUnsignedObject_3BtoU4B(
             ILI zaili,                                // A
             BinaryCompArea zabincmp,                  // A
             ZVLIST zalkeyip                           // A
            )
        {
            ByteBlock.Copy(zabincmp.ztkcbin1, 0, zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset + zalkeyip.zvkclen - 3, 3);
            zabincmp.ztkcbin1[3] = ZERO;
            zabincmp.znkcbin1 = BitConverter.ToUInt32(zabincmp.ztkcbin1, 0);
            zabincmp.zskcbin1 = (int)zabincmp.znkcbin1;
        }

        // ----------------|
        // ---| Converts a stored value of KEY value to BinaryCompArea.U4BContainer.
        // ---| USAGE Comp-4 only
        // ---| Digit 5-8
        // ----------------|
        private static void
        StoredKey_8BtoU4B(
             ILI zaili,                  // A
             COBOLData zaltblad,       // A
             BinaryCompArea zabincmp,    // A
             int zacurrad,               // A
             ZVLIST zalkeyip             // A
            )
        {
            // Only four of the eight bytes are read here: bytes 4-7 for kind 2, and bytes 0-3
            // (reversed) for other kinds. With 8-byte keys this is expected to be followed by a
            // second four-byte read into ztkkbin2.
            if (zalkeyip.zvkkkind == 2)
            {
                ByteBlock.Copy(zabincmp.ztkkbin1, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp + 4), 4);
            }
            else
            {
                ByteBlock.Copy(zabincmp.ztkkbin1, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp), 4);
                // ---| for Intel processor
                Array.Reverse(zabincmp.ztkkbin1, 0, 4);
            }
            zabincmp.zskkbin1 = BitConverter.ToInt32(zabincmp.ztkkbin1, 0);
            zabincmp.znkkbin1 = (uint)zabincmp.zskkbin1;
        }

        // ----------------|
        // ---| Converts stored value of KEY value to BinaryCompArea.S4BContainer.
        // ---| USAGE Comp-4 only
        // ---| Digit 5-8
        // ----------------|
        private static void
        StoredObject_8BtoU4B(
             ILI zaili,                               // A
             BinaryCompArea zabincmp,                 // A
             ZVLIST zalkeyip                          // A
            )
        {
            // The object half is read from offset +4 without reversal.
            ByteBlock.Copy(zabincmp.ztkcbin1, 0, zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset + 4, 4);
            zabincmp.zskcbin1 = BitConverter.ToInt32(zabincmp.ztkcbin1, 0);
            zabincmp.znkcbin1 = (uint)zabincmp.zskcbin1;
        }

        // ----------------|
        // ---| Converts a stored value of KEY value to BinaryCompArea.U4BContainer.
        // ---| USAGE Comp-7 only
        // ---| Digit 5-8
        // ----------------|
        private static void
        StoredUnsignedKey_8BtoU4B(
             ILI zaili,                  // A
             BinaryCompArea zabincmp,    // A
             COBOLData zaltblad,       // A
             int zacurrad,               // A
             ZVLIST zalkeyip             // A
            )
        {
            if (zalkeyip.zvkkkind == 2)
            {
                ByteBlock.Copy(zabincmp.ztkkbin1, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp + 4), 4);
            }
            else
            {
                ByteBlock.Copy(zabincmp.ztkkbin1, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp), 4);
                // ---| for Intel processor
                Array.Reverse(zabincmp.ztkkbin1, 0, 4);
            }
            zabincmp.znkkbin1 = BitConverter.ToUInt32(zabincmp.ztkkbin1, 0);
            zabincmp.zskkbin1 = (int)zabincmp.znkkbin1;
        }

        // ----------------|
        // ---| Converts stored value of KEY value to BinaryCompArea.S4BContainer.
        // ---| USAGE Comp-7 only
        // ---| Digit 5-8
        // ----------------|
        private static void
        StoredUnsignedObject_8BtoU4B(
             ILI zaili,              // A
             BinaryCompArea zabincmp,// A
             ZVLIST zalkeyip         // A
            )
        {
            ByteBlock.Copy(zabincmp.ztkcbin1, 0, zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset + 4, 4);
            zabincmp.znkcbin1 = BitConverter.ToUInt32(zabincmp.ztkcbin1, 0);
            zabincmp.zskcbin1 = (int)zabincmp.znkcbin1;
        }

        // ----------------|
        // ---| Converts stored value of KEY value to 8 bytes
        // ---| converts S4BContainer to S8BContainer
        // ----------------|
        private static void
        StoredKey_4Bto8B(
             ILI zaili,                 // A
             BinaryCompArea zabincmp    // A
            )
        {
            // ---| Signed 
            // ---| When the key value is a negative, convert the key value into a negative value of the s8b. 
            // ---| When the key value  is an positive, convert the key value into a positive value of the s8b.
            zabincmp.zskkbin2 = zabincmp.znkkbin1;
            // The sign test must read zskkbin1 before it is overwritten below, so this order
            // cannot change.
            if (zabincmp.zskkbin1 < 0)
            {
                zabincmp.zskkbin1 = -1;
                zabincmp.znkkbin1 = (uint)zabincmp.zskkbin1;
            }
            else
            {
                // ------------------------------------|
                // ---| Unsigned 
                // ---| Clear all bits to zero
                // ------------------------------------|
                zabincmp.zskkbin1 = 0;
                zabincmp.znkkbin1 = 0;
            }
        }

        // ----------------|
        // ---| Converts stored value of KEY value to 8 bytes
        // ---| converts S4BContainer to S8BContainer
        // ----------------|
        private static void
        StoredObject_4Bto8B(
             ILI zaili,                                // A
             BinaryCompArea zabincmp,                  // A
             ZVLIST zalkeyip                           // A
            )
        {
            // ---| Signed 
            // ---| When the stored value of the object is a negative, convert the stored value 
            // ---| of the object into a negative value of the s8b. 
            // ---| When the stored value of the object is an positive, convert the stored value 
            // ---| of the object into a positive value of the s8b.
            zabincmp.zskcbin2 = zabincmp.znkcbin1;
            if (zabincmp.zskcbin1 < 0)
            {
                zabincmp.zskcbin1 = -1;
                zabincmp.znkcbin1 = (uint)zabincmp.zskcbin1;
            }
            else
            {
                // ------------------------------------|
                // ---| Unsigned 
                // ---| Clear all bits to zero
                // ------------------------------------|
                zabincmp.zskcbin1 = 0;
                zabincmp.znkcbin1 = 0;
            }
        }

        // ----------------|
        // ---| Converts stored value of KEY value to 8 bytes
        // ---| converts S4BContainer to S8BContainer
        // ----------------|
        private static void
        StoredUnsignedKey_4Bto8B(
             ILI zaili,              // A
             BinaryCompArea zabincmp // A
            )
        {
            // ---| Unsigned 
            zabincmp.zskkbin2 = zabincmp.znkkbin1;
            // ---| Clear all bits to zero
            zabincmp.zskkbin1 = 0;
            zabincmp.znkkbin1 = 0;
        }

        // ----------------|
        // ---| Converts stored value of KEY value to 8 bytes
        // ---| converts S4BContainer to S8BContainer
        // ----------------|
        private static void
        StoredUnsignedObject_4Bto8B(
             ILI zaili,                               // A 
             BinaryCompArea zabincmp,                 // A
             ZVLIST zalkeyip                          // A
            )
        {

            // ---| Unsigned 
            zabincmp.zskcbin2 = zabincmp.znkcbin1;
            // ---| Clear all bits to zero
            zabincmp.zskcbin1 = 0;
            zabincmp.znkcbin1 = 0;
        }


        // ----------------|
        // ---| Converts a stored value of KEY value to 4 bytes
        // ---| converts S4BContainer to S4BContainer
        // ----------------|
        private static void
        StoredKey_ToL4B(
             ILI zaili,                  // A 
             BinaryCompArea zabincmp,    // A 
             COBOLData zaltblad,       // A
             int zacurrad,               // A
             ZVLIST zalkeyip             // A
            )
        {
            // Only the four low-order bytes of the key are read into ztkkbin2: the first four for
            // kind 2, or the last four reversed for other kinds. They are stored as an unsigned
            // 32-bit pattern.
            if (zalkeyip.zvkkkind == 2)
            {
                ByteBlock.Copy(zabincmp.ztkkbin2, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp), 4);
            }
            else
            {
                ByteBlock.Copy(zabincmp.ztkkbin2, 0, zaltblad.Block, (int)(zacurrad + zalkeyip.zvkkdisp + zalkeyip.zvkklen - 4), 4);
                // ---| for Intel processor
                Array.Reverse(zabincmp.ztkkbin2, 0, 4);
            }

            zabincmp.zskkbin2 = BitConverter.ToUInt32(zabincmp.ztkkbin2, 0);
        }

        // ----------------|
        // ---| Converts a stored value of KEY value to 4 bytes
        // ---| converts S4BContainer to S4BContainer
        // ----------------|
        private static void
        StoredObject_ToL4B(
             ILI zaili,                  // A 
             BinaryCompArea zabincmp,    // A 
             ZVLIST zalkeyip             // A 
            )
        {
            // The first four object bytes are taken in stored order as the low half.
            ByteBlock.Copy(zabincmp.ztkcbin2, 0, zalkeyip.zvkcadr.Block, zalkeyip.zvkcadr.Offset, 4);
            zabincmp.zskcbin2 = BitConverter.ToUInt32(zabincmp.ztkcbin2, 0);
        }


        // ----------------|
        // ---| Converts a stored value of KEY value to BinaryCompArea.U4BContainer.
        // ---| USAGE Comp-4,8,Index only
        // ---| int(Signed) Comparison
        // ----------------|
        private static int CompareSKeyAndSObj4B(BinaryCompArea zabincmp)
        {
            int ret;
            // ---| The stored value of the key value is less than the value of a object.
            if (zabincmp.zskkbin1 < zabincmp.zskcbin1)
            {
                ret = -1;
            }
            // ---| There is it more than the stored value of the object in the key value.
            else if (zabincmp.zskkbin1 > zabincmp.zskcbin1)
            {
                ret = 1;
            }
            // ---| The stored value of the key value indicates that it is the same as a value of a object.
            else
            {
                ret = 0;
            }
            return ret;
        }


        // ----------------|
        // ---| Converts a stored value of KEY value to BinaryCompArea.U4BContainer.
        // ---| USAGE Comp-7 only
        // ---| Digit 1-8, and is a natural number.
        // ---| uint(Unsigned) Comparison
        // ----------------|
        private static int CompareUKeyAndSObj4B(BinaryCompArea zabincmp)
        {
            int ret;
            // -----------------------------------------|
            // ---| The stored value of the object is a negative number.
            // -----------------------------------------|
            // ---| Unsigned
            // ---| Sign bit detection
            if (zabincmp.zskcbin1 < 0)
            {
                // -----------------------------------------|
                // ---| There is it than the stored value of the key value is less
                // -----------------------------------------|
                ret = 1;
            }
            // ---| The stored value of the key value is less than the value of a object.
            else if (zabincmp.znkkbin1 < zabincmp.znkcbin1)
            {
                ret = -1;
            }
            // ---| There is it more than the stored value of the object in the key value.
            else if (zabincmp.znkkbin1 > zabincmp.znkcbin1)
            {
                ret = 1;
            }
            else
            {
                // ---| The stored value of the key value indicates that it is the same as a value of a object.
                ret = 0;
            }
            return ret;
        }
    } // SearchAll class end
} // namespace end
