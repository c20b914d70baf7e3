/*
 * Converts COBOL numeric items between the internal floating form and packed decimal, zoned
 * decimal, binary and external floating (character) forms; the internal form is a 4-byte single or
 * an 8-byte double held in this object's data block. The From* methods are each called from a
 * constructor: they decode a source item into a double, apply the source scale with the
 * power-of-ten tables, and store a single or a double depending on whether the integer value of
 * Info is 4. The To* methods read the stored float and handle infinities, NaNs and denormals
 * first. They then scale, round by adding 0.5, split the integer into 32-bit words and produce
 * decimal digits by repeatedly subtracting table powers of ten. Each result goes into a new byte
 * array, and size errors come back through an out return code set to 16.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pelvitia.COBOL.Runtime.Nucleus
{
    /// <summary>
    /// Type of internal floating point data
    /// </summary>
    public sealed class InternalFloating : FloatingBase
    {
        // Constant values
        private const double ZC2XX31 = 2.147483648E+9;       // 2 to the 31st power
        /// <summary>
        /// Together with ZC2XX31 above, these powers of two join 32-bit words into a double (top
        /// word times 2^32, 2^64 or 2^96 plus the lower words) and split a double back into words.
        /// 2^31 is the bound a quotient must stay below to fit a signed top word.
        /// </summary>
        private const double ZC2XX32 = 4.294967296E+9;       // 2 to the 32nd power
        private const double ZC2XX64 = 1.8446744073709552E+19;         // 2 to the 64th power
        private const double ZC2XX96 = 7.922816251426434E+28;          // 2 to the 96th power
        private const int ZCIFLEN4   = 4;			    // data length (4)
        private const int ZCIFLEN8   = 8;			    // data length (8)
        private const double ZCFL0    = 0.0;      // Floating 0
        private const double ZCFL1    = 1.0;      // Floating 1
        private const byte ZC_0F = 0x0F;		// lower 4 bits mask
        private const uint ZC7FFFFF = 0x7FFFFFFF;// the mask pattern that turns off the sign bit
        private const uint ZCFFFFFF = 0xFFFFFFFF;// the mask pattern that turns ON all bits of a word
        /// <summary>
        /// Masks the 11 exponent bits in the high 32-bit word of a double; ToExternalFloating
        /// shifts the masked word right by 20 to get the biased binary exponent.
        /// </summary>
        private const uint ZC7FF000 = 0x7FF00000;// the mask pattern of the exponent on double-precision floating point
        private const byte ZC0F = 0x0F;		// lower 4 bits mask
        private const byte ZC7F = 0x7F;  // sign bit mask
        private const byte ZC80 = 0x80;  // sign bit mask(negative)
        private const byte ZCF0 = 0xF0;  // upper 4 bit(sign) mask
        private const byte ZCFF = 0xFF;  // all 8 bit mask
        /// <summary>
        /// Four fixed words loaded into the 16-byte work area by ToZoneDecimal and ToPackedDecimal
        /// when the scaled value divided by 2^96 still reaches 2^31, so the value cannot be split
        /// into words with a signed top word.
        /// </summary>
        private const int ZCMX38TP = 0x4B3B4CA8;
        private const uint ZCMX38M1 = 0x5A86C47A;
        private const uint ZCMX38M2 = 0x098A223F;
        private const uint ZCMX38ED = 0xFFFFFFFF;
        /// <summary>
        /// Number of ZCDECBS entries, so the two-word digit loops produce 18 digits plus a 19th
        /// remainder digit; ToPackedDecimal also starts its packing index here.
        /// </summary>
        private const Int16 ZCTBLIX = 0x0012;  // Table index(18)
        /// <summary>
        /// Added before truncation to an integer so a fraction of .5 or more rounds the magnitude
        /// up; it is added to the absolute value, so rounding is half away from zero. Example:
        /// 12.345 with scale 2 gives 1234.5, plus 0.5 is 1235.0, truncated to 1235.
        /// </summary>
        private const double ZCROUND = 0.5; // Rounding value
        private const double ZCFLTONE = 1.0; // floating one value
        private const double ZCFLTZER = 0.0; // floating zero value
        private const byte LCZERO1 = 0;	// Constant with a value of 0 (u8)

        /// <summary>
        /// Packed sign nibbles: 0x0C is written for positive results and 0x0D is OR-ed on for
        /// negative ones, which turns a 0x0C nibble into 0x0D. When packed input is read, 0x0D and
        /// 0x0B count as negative.
        /// </summary>
        private const byte ZCIDPLUS = 0x0C; // Positive ID
        private const byte ZCIDMINS = 0x0D; // Negative ID

        /// <summary>
        /// Set in flg_m by ToExternalFloating when the value's binary exponent is below that of
        /// 2^50, meaning it was multiplied by powers of ten, so the accumulated decimal shift iexp
        /// counts as negative.
        /// </summary>
        private const byte ZCFLAG = 0x80; // If exponent part is existing
        /// <summary>
        /// Set in flg_s by ToExternalFloating when the value being written is negative, so that '-'
        /// goes into the leading sign byte.
        /// </summary>
        private const byte ZCMSFLG = 0x40; // Exponent sign 

        /// <summary>
        /// Size-error return code: set when the source float has all exponent bits set (infinity or
        /// NaN), and in the decimal and binary conversions also when the rounded magnitude reaches
        /// 10 to the number of target digits.
        /// </summary>
        private const int ZCRSSTS = 16;     // Return code(size error)

        /// <summary>
        /// Values of NumericInfo.Flag for binary items of 2, 4, 8, 12 and 16 bytes. Their order
        /// matters, because ToBinary and SetBinaryMax test twork_flag &lt;= ZCBIN8 to pick the
        /// two-word work area for the three smallest sizes.
        /// </summary>
        private const sbyte ZCBIN2 = 1;     // Binary type(2 bytes)
        private const sbyte ZCBIN4 = 2;     // Binary type(4 bytes)
        private const sbyte ZCBIN8 = 3;     // Binary type(8 bytes)
        private const sbyte ZCBIN12 = 4;    // Binary type(12 bytes)
        private const sbyte ZCBIN16 = 5;    // Binary type(16 bytes)

        /// <summary>
        /// Views a double as two 32-bit words through BitConverter: the first four bytes become the
        /// unsigned low word and the next four the signed high word ztbintop. On a little-endian
        /// machine the high word holds the sign and exponent bits that ToExternalFloating masks
        /// with ZC7FF000.
        /// </summary>
        private struct ztdbltg
        {
            internal double zsdblwrk;

            internal ztbin8tg zsbinwrk
            {
                get
                {
                    // The bytes are recomputed on every read, so the property always reflects the
                    // current zsdblwrk; ToExternalFloating reassigns zsdblwrk and reads this again
                    // after each rescaling.
                    var buf = BitConverter.GetBytes(this.zsdblwrk);
                    return new ztbin8tg(BitConverter.ToUInt32(buf, 0), BitConverter.ToInt32(buf, 4));
                }
            }
        }

        //
        private const int ZCX431 = 1073;
        /// <summary>
        /// With the double exponent bias of 1023, 1073 is the biased exponent of 2^50 and 1076 that
        /// of 2^53. ToExternalFloating measures the distance from 2^50 to pick a power of ten, then
        /// keeps dividing while the exponent is above 1076, so the value normally ends below 2^54
        /// and its integer part fits the two-word area.
        /// </summary>
        private const int ZCX434 = 1076;

        /// <summary>
        /// ZCDECTBL[n] is 10^(n+1) for n from 0 to 29. The packed and zoned readers weight each
        /// digit with it by place and divide or multiply by it for the scale, so the table length
        /// limits the scale magnitude to 1..30. Example: ZCDECTBL[2] = 1000 weights the fourth
        /// digit from the right.
        /// </summary>
        private static readonly double[] ZCDECTBL = 
            {	        10.0,              100.0,             1000.0,            10000.0
                ,     100000.0,          1000000.0,         10000000.0,        100000000.0
                ,    1000000000.0,      10000000000.0,     100000000000.0,    1000000000000.0
                ,   10000000000000.0, 100000000000000.0, 1000000000000000.0, 10000000000000000.0
                ,  100000000000000000.0, 1000000000000000000.0, 10000000000000000000.0, 100000000000000000000.0
                , 1000000000000000000000.0, 10000000000000000000000.0, 100000000000000000000000.0, 1000000000000000000000000.0
                , 10000000000000000000000000.0, 100000000000000000000000000.0, 1000000000000000000000000000.0, 10000000000000000000000000000.0
                , 1E+29,             1E+30
		}	;	            // The function that calculates the number of digits [10E1],[10E2] ...
        /// <summary>
        /// ZCFLTTBL[n] is 10^(n+1) for n from 0 to 37. It scales by 10^scale and weights digits in
        /// FromExternalFloating, and it gives the overflow bounds: ZCFLTTBL[digits-1] = 10^digits
        /// is the first value that no longer fits, and entries 17, 27 and 37 (10^18, 10^28, 10^38)
        /// are the magnitudes at which the output is forced to its maximum.
        /// </summary>
        private static readonly double[] ZCFLTTBL = 
            {	10.0,              100.0,              1000.0,           10000.0
                ,    100000.0,          1000000.0,         10000000.0,        100000000.0
	            ,    1000000000.0,      10000000000.0,     100000000000.0,    1000000000000.0
	            ,   10000000000000.0, 100000000000000.0, 1000000000000000.0, 10000000000000000.0
                ,  100000000000000000.0, 1000000000000000000.0, 10000000000000000000.0, 100000000000000000000.0
                , 1000000000000000000000.0, 10000000000000000000000.0, 100000000000000000000000.0, 1000000000000000000000000.0
		        , 10000000000000000000000000.0, 100000000000000000000000000.0, 1000000000000000000000000000.0, 10000000000000000000000000000.0
	            , 1E+29,             1E+30
	            , 1E+31,             1E+32,              1E+33,            1E+34
	            , 1E+35,             1E+36,              1E+37,            1E+38
		    }	;	// List of decimal floating multipliers (10 to the nth power)
        /// <summary>
        /// Tens step of the decimal shift in FromExternalFloating: entry n is 10^(10(n+1)) and is
        /// chosen by the tens digit of the shift.
        /// </summary>
        private static readonly double[] ZCPWTB10 =
            { 
                1E+10,  1E+20,  1E+30,  1E+40,  1E+50
            ,   1E+60,  1E+70,  1E+80,  1E+90
                }	;  // 10 to the power of 10, 20, ... 90
        /// <summary>
        /// Hundreds step: entry n is 10^(100(n+1)), so together with the units and tens tables any
        /// shift up to 399 places is composed from at most three multiplications.
        /// </summary>
        private static readonly double[] ZCPWTB20 =
            {   1E+100,  1E+200,  1E+300
            }   ;	// 10 to the power of 100, 200, 300

        /// <summary>
        /// Eighteen '0' characters; FromExternalFloating compares the first twork_d bytes of the
        /// collected mantissa digits with it to detect an all-zero mantissa.
        /// </summary>
        private static readonly byte[] ZCF0INIT = System.Text.Encoding.UTF8.GetBytes("000000000000000000");
        /// <summary>
        /// Digit strings compared with the significant digits of an external float whose decimal
        /// magnitude sits exactly on the single-precision boundary (-37 or 39), deciding whether it
        /// becomes zero or the maximum.
        /// </summary>
        private static readonly byte[] ZCFLTMIN = System.Text.Encoding.UTF8.GetBytes("1175494351");
        private static readonly byte[] ZCFLTMAX = System.Text.Encoding.UTF8.GetBytes("3402823466");
        /// <summary>
        /// The double-precision counterparts, used when the magnitude is exactly -307 or 309.
        /// </summary>
        private static readonly byte[] ZCDBLMIN = System.Text.Encoding.UTF8.GetBytes("2225073858507201");
        private static readonly byte[] ZCDBLMAX = System.Text.Encoding.UTF8.GetBytes("1797693134862315");
        /// <summary>
        /// Powers of ten from 10^18 down to 10^1 as two-word values, low word first and then high
        /// word. For example, 10^10 is low word 0x540BE400 and high word 2, and 2 x 2^32 +
        /// 1410065408 = 10000000000. The digit loops subtract entry j repeatedly, so index j yields
        /// the digit for 10^(18-j).
        /// </summary>
        private static readonly ztbin8tg[] ZCDECBS =
            {
                   new ztbin8tg((uint)0xA7640000,      (int)0x0DE0B6B3)                //( 1000000000000000000 )
                ,  new ztbin8tg((uint)0x5D8A0000,      (int)0x01634578)                //(  100000000000000000 )
                ,  new ztbin8tg((uint)0x6FC10000,      (int)0x002386F2)                //(   10000000000000000 )
                ,  new ztbin8tg((uint)0xA4C68000,      (int)0x00038D7E)                //(    1000000000000000 )
                ,  new ztbin8tg((uint)0x107A4000,      (int)0x00005AF3)                //(     100000000000000 )
                ,  new ztbin8tg((uint)0x4E72A000,      (int)0x00000918)                //(      10000000000000 )
                ,  new ztbin8tg((uint)0xD4A51000,      (int)0x000000E8)                //(       1000000000000 )
                ,  new ztbin8tg((uint)0x4876E800,      (int)0x00000017)                //(        100000000000 )
                ,  new ztbin8tg((uint)0x540BE400,      (int)0x00000002)                //(         10000000000 )
                ,  new ztbin8tg((uint)0x3B9ACA00,      (int)0x00000000)                //(          1000000000 )
                ,  new ztbin8tg((uint)0x05F5E100,      (int)0x00000000)                //(           100000000 )
                ,  new ztbin8tg((uint)0x00989680,      (int)0x00000000)                //(            10000000 )
                ,  new ztbin8tg((uint)0x000F4240,      (int)0x00000000)                //(             1000000 )
                ,  new ztbin8tg((uint)0x000186A0,      (int)0x00000000)                //(              100000 )
                ,  new ztbin8tg((uint)0x00002710,      (int)0x00000000)                //(               10000 )
                ,  new ztbin8tg((uint)0x000003E8,      (int)0x00000000)                //(                1000 )
                ,  new ztbin8tg((uint)0x00000064,      (int)0x00000000)                //(                 100 )
                ,  new ztbin8tg((uint)0x0000000A,      (int)0x00000000)                //(                  10 )
            }   ;
        /// <summary>
        /// The same idea for 128-bit values, each entry listed from the lowest 32-bit word to the
        /// highest (10^10 is 1410065408 + 2 x 2^32). Index j gives the digit for 10^(38-j) in the
        /// 38-digit loops, and the units digit is what is left after the last entry.
        /// </summary>
        private static readonly ztbin16tg[] ZCDEC16BS =				// Powers of ten (16 bytes) from 10^38 down to 10^1
            {   new ztbin16tg(0u, 160047680u, 1518781562u, 1262177448)              // 10^38
                ,new ztbin16tg(0u, 16004768u, 3587851993u, 126217744)              // 10^37
                ,new ztbin16tg(0u, 3008077584u, 2076772117u, 12621774)             // 10^36
                ,new ztbin16tg(0u, 730304488u, 1925664130u, 1262177)               // 10^35
                ,new ztbin16tg(0u, 932023908u, 3199043520u, 126217)                // 10^34
                ,new ztbin16tg(0u, 952195850u, 3326381459u, 12621)                 // 10^33
                ,new ztbin16tg(0u, 2242703233u, 762134875u, 1262)                  // 10^32
                ,new ztbin16tg(2147483648u, 3230747430u, 935206946u, 126)          // 10^31
                ,new ztbin16tg(1073741824u, 1182068202u, 2670501072u, 12)          // 10^30
                ,new ztbin16tg(2684354560u, 1836193738u, 1126043566u, 1)           // 10^29
                ,new ztbin16tg(268435456u, 1042612833u, 542101086u, 0)             // 10^28
                ,new ztbin16tg(3892314112u, 2681241660u, 54210108u, 0)             // 10^27
                ,new ztbin16tg(3825205248u, 3704098002u, 5421010u, 0)              // 10^26
                ,new ztbin16tg(1241513984u, 370409800u, 542101u, 0)                // 10^25
                ,new ztbin16tg(2701131776u, 466537709u, 54210u, 0)                 // 10^24
                ,new ztbin16tg(4135583744u, 46653770u, 5421u, 0)                   // 10^23
                ,new ztbin16tg(2990538752u, 434162106u, 542u, 0)                   // 10^22
                ,new ztbin16tg(3735027712u, 902409669u, 54u, 0)                    // 10^21
                ,new ztbin16tg(1661992960u, 1808227885u, 5u, 0)                    // 10^20
                ,new ztbin16tg(2313682944u, 2328306436u, 0u, 0)                    // 10^19
                ,new ztbin16tg(2808348672u, 232830643u, 0u, 0)                     // 10^18
                ,new ztbin16tg(1569325056u, 23283064u, 0u, 0)                      // 10^17
                ,new ztbin16tg(1874919424u, 2328306u, 0u, 0)                       // 10^16
                ,new ztbin16tg(2764472320u, 232830u, 0u, 0)                        // 10^15
                ,new ztbin16tg(276447232u, 23283u, 0u, 0)                          // 10^14
                ,new ztbin16tg(1316134912u, 2328u, 0u, 0)                          // 10^13
                ,new ztbin16tg(3567587328u, 232u, 0u, 0)                           // 10^12
                ,new ztbin16tg(1215752192u, 23u, 0u, 0)                            // 10^11
                ,new ztbin16tg(1410065408u, 2u, 0u, 0)                             // 10^10
                ,new ztbin16tg(1000000000u, 0u, 0u, 0)                             // 10^9
                ,new ztbin16tg(100000000u, 0u, 0u, 0)                              // 10^8
                ,new ztbin16tg(10000000u, 0u, 0u, 0)                               // 10^7
                ,new ztbin16tg(1000000u, 0u, 0u, 0)                                // 10^6
                ,new ztbin16tg(100000u, 0u, 0u, 0)                                 // 10^5
                ,new ztbin16tg(10000u, 0u, 0u, 0)                                  // 10^4
                ,new ztbin16tg(1000u, 0u, 0u, 0)                                   // 10^3
                ,new ztbin16tg(100u, 0u, 0u, 0)                                    // 10^2
                ,new ztbin16tg(10u, 0u, 0u, 0)                                     // 10^1
                }	;
        /// <summary>
        /// Nineteen 9 digits followed by the positive sign nibble; copied whole into the 10-byte
        /// packed work area when the result must be the largest value, after which OR-ing 0x0D
        /// makes it negative.
        /// </summary>
        private static readonly byte[] ZCMAXID =                     		// Maximum value of packed decimal (Array of bytes)
                            { 0x99,0x99,0x99,0x99,0x99,0x99,0x99,0x99,0x99,0x9C }     //+9999999999999999999
		    ;
        /// <summary>
        /// Packed zero with a positive sign nibble. Its last Digits/2+1 bytes are the zero result,
        /// and ToPackedDecimal compares its output with the same tail so that zero never receives a
        /// negative sign.
        /// </summary>
        private static readonly byte[] ZCMINID =                     		// Minimum value (packed decimal)(u8 dataarray)
                                { 0,0,0,0,0,0,0,0,0,ZCIDPLUS }                  //+0
		    ;
        /// <summary>
        /// Entry n is the (n+1)-digit all-nines value as four words, lowest first. SetBinaryMax and
        /// the 16-byte overflow branch of ToBinary load entry Digits-1, so an overflowing binary
        /// result saturates at the largest value the picture allows. Example: entry 9 is 1410065407
        /// + 2 x 2^32 = 9999999999.
        /// </summary>
        private static readonly ztbin16tg[] ZCDECMAX =			// Listing the maximum value of all digits
            {   new ztbin16tg(9u, 0u, 0u, 0)                                           // [0]: 9
	            ,new ztbin16tg(99u, 0u, 0u, 0)                                          // [1]: 99
	            ,new ztbin16tg(999u, 0u, 0u, 0)                                         // [2]: 999
	            ,new ztbin16tg(9999u, 0u, 0u, 0)                                        // [3]: 9999
	            ,new ztbin16tg(99999u, 0u, 0u, 0)                                       // [4]: 99999
	            ,new ztbin16tg(999999u, 0u, 0u, 0)                                      // [5]: 999999
	            ,new ztbin16tg(9999999u, 0u, 0u, 0)                                     // [6]: 9999999
	            ,new ztbin16tg(99999999u, 0u, 0u, 0)                                    // [7]: 99999999
	            ,new ztbin16tg(999999999u, 0u, 0u, 0)                                   // [8]: 999999999
	            ,new ztbin16tg(1410065407u, 2u, 0u, 0)                                  // [9]: 10 digits of 9
	            ,new ztbin16tg(1215752191u, 23u, 0u, 0)                                 // [10]: 11 digits of 9
	            ,new ztbin16tg(3567587327u, 232u, 0u, 0)                                // [11]: 12 digits of 9
	            ,new ztbin16tg(1316134911u, 2328u, 0u, 0)                               // [12]: 13 digits of 9
	            ,new ztbin16tg(276447231u, 23283u, 0u, 0)                               // [13]: 14 digits of 9
	            ,new ztbin16tg(2764472319u, 232830u, 0u, 0)                             // [14]: 15 digits of 9
	            ,new ztbin16tg(1874919423u, 2328306u, 0u, 0)                            // [15]: 16 digits of 9
	            ,new ztbin16tg(1569325055u, 23283064u, 0u, 0)                           // [16]: 17 digits of 9
	            ,new ztbin16tg(2808348671u, 232830643u, 0u, 0)                          // [17]: 18 digits of 9
	            ,new ztbin16tg(2313682943u, 2328306436u, 0u, 0)                         // [18]: 19 digits of 9
	            ,new ztbin16tg(1661992959u, 1808227885u, 5u, 0)                         // [19]: 20 digits of 9
	            ,new ztbin16tg(3735027711u, 902409669u, 54u, 0)                         // [20]: 21 digits of 9
	            ,new ztbin16tg(2990538751u, 434162106u, 542u, 0)                        // [21]: 22 digits of 9
	            ,new ztbin16tg(4135583743u, 46653770u, 5421u, 0)                        // [22]: 23 digits of 9
	            ,new ztbin16tg(2701131775u, 466537709u, 54210u, 0)                      // [23]: 24 digits of 9
	            ,new ztbin16tg(1241513983u, 370409800u, 542101u, 0)                     // [24]: 25 digits of 9
	            ,new ztbin16tg(3825205247u, 3704098002u, 5421010u, 0)                   // [25]: 26 digits of 9
	            ,new ztbin16tg(3892314111u, 2681241660u, 54210108u, 0)                  // [26]: 27 digits of 9
	            ,new ztbin16tg(268435455u, 1042612833u, 542101086u, 0)                  // [27]: 28 digits of 9
	            ,new ztbin16tg(2684354559u, 1836193738u, 1126043566u, 1)                // [28]: 29 digits of 9
	            ,new ztbin16tg(1073741823u, 1182068202u, 2670501072u, 12)               // [29]: 30 digits of 9
	            ,new ztbin16tg(2147483647u, 3230747430u, 935206946u, 126)               // [30]: 31 digits of 9
	            ,new ztbin16tg(4294967295u, 2242703232u, 762134875u, 1262)              // [31]: 32 digits of 9
	            ,new ztbin16tg(4294967295u, 952195849u, 3326381459u, 12621)             // [32]: 33 digits of 9
	            ,new ztbin16tg(4294967295u, 932023907u, 3199043520u, 126217)            // [33]: 34 digits of 9
	            ,new ztbin16tg(4294967295u, 730304487u, 1925664130u, 1262177)           // [34]: 35 digits of 9
	            ,new ztbin16tg(4294967295u, 3008077583u, 2076772117u, 12621774)         // [35]: 36 digits of 9
	            ,new ztbin16tg(4294967295u, 16004767u, 3587851993u, 126217744)          // [36]: 37 digits of 9
	            ,new ztbin16tg(4294967295u, 160047679u, 1518781562u, 1262177448)        // [37]: 38 digits of 9
	        }   ;
        /// <summary>
        /// ZCLOGTBL[n] is the exponent of the largest power of ten not above 2^(n+1), i.e.
        /// floor((n+1) x log10 2). Entry 9 is 3 because 2^10 = 1024, and entry 49 is 15 because
        /// 2^50 is about 1.13 x 10^15. ToExternalFloating uses it to turn a distance in binary
        /// exponent into a decimal shift that does not overshoot.
        /// </summary>
        private static readonly short[] ZCLOGTBL =					//Calculate the base 10 log value
            {   0,0,0,1,1,1,2,2,2,3
	            , 3,3,3,4,4,4,5,5,5,6
	            , 6,6,6,7,7,7,8,8,8,9
	            , 9,9,9,10,10,10,11,11,11,12
	            , 12,12,12,13,13,13,14,14,14,15
	        }   ;
        /// <summary>
        /// ZCPWTTBL[n] is 10^n for n from 0 to 15 and is indexed with ZCLOGTBL results; entry 15 is
        /// the step applied for every further 50 binary powers.
        /// </summary>
        private static readonly double[] ZCPWTTBL =					// Multiplier and divisor of floating power
            {   1.0,             10.0,              100.0,            1000.0
                ,      10000.0,         100000.0,          1000000.0,        10000000.0
                ,   100000000.0,     1000000000.0,      10000000000.0,    100000000000.0
		        , 1000000000000.0,  10000000000000.0, 100000000000000.0, 1000000000000000.0
	        }   ;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="zadstData">Target data item</param>
        /// <param name="zadstInfo">Target data item attribute</param>
        internal InternalFloating(COBOLData zadstData, NumericInfo zadstInfo)
            : base(zadstData, zadstInfo)
        {
        }

        /// <summary>
        /// Constructor(Binary single precision value)
        /// </summary>
        /// <param name="zadstData">Target data item</param>
        /// <param name="zadstInfo">Target data item attribute</param>
        internal InternalFloating(Single zadstData, NumericInfo zadstInfo)
            : base(new COBOLData(BitConverter.GetBytes(zadstData), 0, (int)zadstInfo), zadstInfo)
        {
        }

        /// <summary>
        /// Constructor(Binary double precision value)
        /// </summary>
        /// <param name="zadstData">Target data item</param>
        /// <param name="zadstInfo">Target data item attribute</param>
        internal InternalFloating(Double zadstData, NumericInfo zadstInfo)
            : base(new COBOLData(BitConverter.GetBytes(zadstData), 0, (int)zadstInfo), zadstInfo)
        {
        }
        /// <summary>
        /// Convert Packed decimal data to Internal float
        /// </summary>
        /// <param name="zasrcData">Source data item</param>
        /// <param name="zasrcInfo">Data item information</param>
        private void FromPackedDecimal(COBOLData zasrcData, NumericInfo zasrcInfo)
        {
            // Decodes a packed decimal item into a double. Every byte but the last carries two
            // digits, high nibble first, and the last byte carries the units digit in its high
            // nibble and the sign in its low nibble. The value is built from the most significant
            // digit down, then signed, scaled by 10^-Scale and stored as single or double in this
            // object's block.
            Byte[] nwork_buf = zasrcData.Block;
            int nwork_idx = zasrcData.Offset;
            Int16 twork_scale = zasrcInfo.Scale;
            SByte twork_digit = (SByte)zasrcInfo.Digits;
            Byte tswork;
            Byte tcwork;
            Int16 i;
            Double dwork = 0.0;
            // Target data
            Byte[] nwork_dst = this.Data.Block;
            int nwork_idxd = this.Data.Offset;
            // Target limit value information
            int t_len = (int)(this.Info);
            // Sign position(designation)
            tswork = (Byte)(nwork_buf[nwork_idx + ((twork_digit / 2) + 1) - 1] & ZC_0F);
            // tswork, read just above, is the low nibble of byte Digits/2, the last byte of the
            // item and the one holding the sign. Example: Digits 3 uses two bytes, so byte 1 is
            // the sign byte; Digits 4 uses three bytes and byte 2 is the sign byte.
            Single flwork;

            // loop_i starts at Digits/2*2-1 and drops by two per byte, weighting the high nibble
            // by 10^(loop_i+1) and the low nibble by 10^loop_i. Example: Digits 3 with bytes 0x12
            // 0x3C: at loop_i 1 the loop adds 1 x 100 + 2 x 10, the units nibble 3 then makes 123,
            // and sign C keeps it positive. With an even digit count the first high nibble is the
            // pad and takes the largest weight.
            i = 0;
            // Numeric part processing
            for (Int16 loop_i = (Int16)(twork_digit / 2 * 2 - 1); loop_i >= 0; ++i, --loop_i)
            {
                tcwork = (Byte)(nwork_buf[nwork_idx + i] & ZCF0);
                tcwork = (Byte)(tcwork >> 4);
                dwork = dwork + (tcwork * ZCDECTBL[(Int16)loop_i]);
                --loop_i;
                tcwork = (Byte)(nwork_buf[nwork_idx + i] & ZC0F);
                dwork = dwork + (tcwork * ZCDECTBL[(Int16)loop_i]);
            }
            // After the loop i points at the sign byte, whose high nibble is the units digit and
            // is added with weight 1.
            tcwork = (Byte)(nwork_buf[nwork_idx + i] & ZCF0);
            tcwork = (Byte)(tcwork >> 4);
            dwork = dwork + (Single)tcwork;
            // Both 0x0D and 0x0B mark a negative value; any other sign nibble, including 0x0C and
            // 0x0F, leaves it positive.
            if (tswork == ZCIDMINS || tswork == 0x0B)
            {
                dwork = dwork * (-1.0);
            }
            // scale value processing
            if (twork_scale > 0)
            {
                // A positive scale counts implied decimal places, so the integer is divided by
                // 10^Scale; a negative scale multiplies by 10^-Scale. Example: 123 with Scale 2
                // becomes 1.23.
                dwork = dwork / ZCDECTBL[(Int32)twork_scale - 1];
            }
            else if (twork_scale < 0)
            {
                dwork = dwork * ZCDECTBL[(Int32)(-twork_scale) - 1];
            }
            // A 4-byte target narrows the double to single before its bytes are stored; otherwise
            // all 8 bytes of the double are written at the target offset.
            if (t_len == ZCIFLEN4)
            {
                flwork = (Single)dwork;
				ByteBlock.Copy(nwork_dst, nwork_idxd, BitConverter.GetBytes(flwork), 0, 4);
            }
            else
            {
				ByteBlock.Copy(nwork_dst, nwork_idxd, BitConverter.GetBytes(dwork), 0, 8);
            }
        }
        /// <summary>
        /// Convert Zoned decimal data to internal floating point
        /// </summary>
        /// <param name="zasrcData">Source data</param>
        /// <param name="zasrcInfo">Data item information</param>
        private void FromZoneDecimal(COBOLData zasrcData, NumericInfo zasrcInfo)
        {
            // Decodes a zoned decimal item with one digit per byte in the low nibble and the sign
            // in the high nibble of the last byte. Digits are weighted from the left, then sign,
            // scale and target width are handled as in FromPackedDecimal.
            Byte[] nwork_buf = zasrcData.Block;
            int nwork_idx = zasrcData.Offset;
            Int16 twork_scale = zasrcInfo.Scale;
            SByte twork_digit = (SByte)zasrcInfo.Digits;
            Byte tswork;
            Byte tcwork;
            Int16 i;
            Double dwork = 0.0;
            // Target data
            Byte[] nwork_dst = this.Data.Block;
            int nwork_idxd = this.Data.Offset;
            // Target limit value information
            int t_len = (int)(this.Info);
            Single flwork;

            // tswork, read next, is the high nibble of the last byte, which carries the sign zone
            // next to the units digit.
            i = 0;
            // Sign part processing
            tswork = (Byte)(nwork_buf[nwork_idx + twork_digit - 1] & ZCF0);
            // Numeric part processing
            for (Int16 loop_i = (Int16)(twork_digit - 2); loop_i >= 0; ++i, --loop_i)
            {
                // Each leading byte adds its low nibble times 10^(loop_i+1). Example: for Digits 3
                // and the text 123, loop_i 1 adds 100, loop_i 0 adds 20, and the last byte's 3 is
                // added after the loop.
                tcwork = (Byte)(nwork_buf[nwork_idx + i] & ZC0F);
                dwork = dwork + (tcwork * ZCDECTBL[(Int16)loop_i]);
            }
            tcwork = (Byte)(nwork_buf[nwork_idx + i] & ZC0F);
            dwork = dwork + (Single)tcwork;
            // Zones 0x50, 0xD0 and 0xB0 mark a negative value; every other zone value is taken as
            // positive.
            switch (tswork)
            {
                case 0x50:
                case 0xD0:
                case 0xB0:
                    dwork = dwork * (-1.0);
                    break;
                default:
                    break;
            }
            // scale value processing
            if (twork_scale > 0)
            {
                dwork = dwork / ZCDECTBL[(Int32)twork_scale - 1];
            }
            else if (twork_scale < 0)
            {
                dwork = dwork * ZCDECTBL[(Int32)(-twork_scale) - 1];
            }
            if (t_len == ZCIFLEN4)
            {
                flwork = (Single)dwork;
				ByteBlock.Copy(nwork_dst, nwork_idxd, BitConverter.GetBytes(flwork), 0, 4);
            }
            else
            {
				ByteBlock.Copy(nwork_dst, nwork_idxd, BitConverter.GetBytes(dwork), 0, 8);
            }
        }
        /// <summary>
        /// Convert binary data to internal floating point
        /// </summary>
        /// <param name="zasrcData">Source data</param>
        /// <param name="zasrcInfo">Data item information</param>
        private void FromBinary(COBOLData zasrcData, NumericInfo zasrcInfo)
        {
            // Reads a two's complement binary item of 2, 4, 8, 12 or 16 bytes, as Flag selects,
            // into a two-, three- or four-word work area. It replaces a negative value by its
            // magnitude, joins the words into a double, and then reapplies the sign and the scale
            // before storing a single or a double. Words are read in BitConverter order with the
            // low word at offset 0 and the signed top word last.
            Byte[] nwork_buf = zasrcData.Block;
            int nwork_idx = zasrcData.Offset;
            Int16 twork_scale = zasrcInfo.Scale;
            SByte twork_flag = (SByte)zasrcInfo.Flag;
            // target data
            Byte[] nwork_dst = this.Data.Block;
            int nwork_idxd = this.Data.Offset;
            // Target limit value information
            int tlen = (int)(this.Info);
            // From the binary information
            // Create a word(double width integer)
            ztbin8tg fwork_8types = new ztbin8tg(0u, 0);
            // Only the work area that matches the flag is filled; a flag outside ZCBIN2..ZCBIN16
            // leaves the two-word area at zero, so the stored result is 0.
            ztbin12tg fwork_12types = new ztbin12tg(0u, 0u, 0);
            ztbin16tg fwork_16types = new ztbin16tg(0u, 0u, 0u, 0);
            Double dwork;
            Single flwork = 0;
            bool minus_flg = false;

            // One-shot processing of type
            switch (twork_flag)
            {
                case ZCBIN2:
                    // A 2-byte value is zero-extended into the low word, so a set sign bit in byte
                    // 1 is copied by hand: the high 16 bits of the low word and the whole top word
                    // become ones. Example: 0xFFFB (-5) becomes top -1 and low 0xFFFFFFFB.
                    fwork_8types.ztbinend = BitConverter.ToUInt16(nwork_buf, nwork_idx);
                    if ((nwork_buf[nwork_idx + 1] & ZC80) == ZC80)
                    {
                        fwork_8types.ztbintop = -1;
                        fwork_8types.ztbinend |= 0xFFFF0000;
                    }
                    else
                    {
                        fwork_8types.ztbintop = 0x00000000;
                        fwork_8types.ztbinend &= 0x0000FFFF;
                    }
                    break;
                case ZCBIN4:
                    // A 4-byte value fills the low word as it is, and the top word becomes -1 or 0
                    // from the sign bit of byte 3, extending it to a 64-bit two's complement
                    // number.
                    fwork_8types.ztbinend = BitConverter.ToUInt32(nwork_buf, nwork_idx);
                    if ((nwork_buf[nwork_idx + 3] & ZC80) == ZC80)
                    {
                        fwork_8types.ztbintop = -1;
                    }
                    else
                    {
                        fwork_8types.ztbintop = 0x00000000;
                    }
                    break;
                case ZCBIN8:
                    // 8-, 12- and 16-byte values need no extension: the highest word is read
                    // signed and the lower ones unsigned.
                    fwork_8types.ztbintop = BitConverter.ToInt32(nwork_buf, nwork_idx + ZCIFLEN4);
                    fwork_8types.ztbinend = BitConverter.ToUInt32(nwork_buf, nwork_idx);
                    break;
                case ZCBIN12:
                    fwork_12types.ztbintop = BitConverter.ToInt32(nwork_buf, nwork_idx + ZCIFLEN8);
                    fwork_12types.ztbinmid = BitConverter.ToUInt32(nwork_buf, nwork_idx + ZCIFLEN4);
                    fwork_12types.ztbinend = BitConverter.ToUInt32(nwork_buf, nwork_idx);
                    break;
                case ZCBIN16:
                    fwork_16types.ztbintop = BitConverter.ToInt32(nwork_buf, nwork_idx + ZCIFLEN4 * 3);
                    fwork_16types.ztbinmid1 = BitConverter.ToUInt32(nwork_buf, nwork_idx + ZCIFLEN4 * 2);
                    fwork_16types.ztbinmid2 = BitConverter.ToUInt32(nwork_buf, nwork_idx + ZCIFLEN4);
                    fwork_16types.ztbinend = BitConverter.ToUInt32(nwork_buf, nwork_idx);
                    break;
                default:
                    break;
            }
            switch (twork_flag)
            {
                case ZCBIN12:			// When converting from 12-byte binary
                    // A negative value is replaced by its magnitude: all words are inverted and
                    // one is added, carrying into the next word only when the lower word is all
                    // ones after inversion. Example: top -1 and low 0xFFFFFFFB invert to 0 and 4,
                    // and adding one gives 5 with minus_flg set.
                    if (fwork_12types.ztbintop < 0)
                    {
                        // The most negative value (top word int.MinValue, lower words zero) has no
                        // positive counterpart, so it is left alone with minus_flg false; joining
                        // its signed top word below still gives the correct negative double.
                        if (fwork_12types.ztbintop == int.MinValue
                            && fwork_12types.ztbinmid == 0x00000000
                            && fwork_12types.ztbinend == 0x00000000)
                        {
                            minus_flg = false;
                        }
                        else
                        {
                            minus_flg = true;
                            fwork_12types.ztbintop = ~fwork_12types.ztbintop;
                            fwork_12types.ztbinmid = ~fwork_12types.ztbinmid;
                            fwork_12types.ztbinend = ~fwork_12types.ztbinend;
                            if (ZCFFFFFF - fwork_12types.ztbinend == 0)
                            {
                                if (ZCFFFFFF - fwork_12types.ztbinmid == 0)
                                {
                                    ++fwork_12types.ztbintop;
                                }
                                ++fwork_12types.ztbinmid;
                            }
                            ++fwork_12types.ztbinend;
                        }
                    }
                    break;
                case ZCBIN16:			// When converting from 16-byte binary
                    if (fwork_16types.ztbintop < 0)
                    {
                        // Same handling for four words; the carry test checks each lower word in
                        // turn for all ones before the next one up is incremented.
                        if (fwork_16types.ztbintop == int.MinValue
                            && fwork_16types.ztbinmid1 == 0x00000000
                            && fwork_16types.ztbinmid2 == 0x00000000
                            && fwork_16types.ztbinend == 0x00000000)
                        {
                            minus_flg = false;
                        }
                        else
                        {
                            minus_flg = true;
                            fwork_16types.ztbintop = ~fwork_16types.ztbintop;
                            fwork_16types.ztbinmid1 = ~fwork_16types.ztbinmid1;
                            fwork_16types.ztbinmid2 = ~fwork_16types.ztbinmid2;
                            fwork_16types.ztbinend = ~fwork_16types.ztbinend;
                            if (ZCFFFFFF - fwork_16types.ztbinend == 0)
                            {
                                if (ZCFFFFFF - fwork_16types.ztbinmid2 == 0)
                                {
                                    if (ZCFFFFFF - fwork_16types.ztbinmid1 == 0)
                                    {
                                        ++fwork_16types.ztbintop;
                                    }
                                    ++fwork_16types.ztbinmid1;
                                }
                                ++fwork_16types.ztbinmid2;
                            }
                            ++fwork_16types.ztbinend;
                        }
                    }
                    break;
                default:
                    // The default branch serves 2-, 4- and 8-byte values and any other flag, all
                    // of which are held in the two-word area.
                    if (fwork_8types.ztbintop < 0)
                    {
                        if (fwork_8types.ztbintop == int.MinValue
                            && fwork_8types.ztbinend == 0x00000000)
                        {
                            minus_flg = false;
                        }
                        else
                        {
                            minus_flg = true;
                            fwork_8types.ztbintop = ~fwork_8types.ztbintop;
                            fwork_8types.ztbinend = ~fwork_8types.ztbinend;
                            if (ZCFFFFFF - fwork_8types.ztbinend == 0)
                            {
                                ++fwork_8types.ztbintop;
                            }
                            ++fwork_8types.ztbinend;
                        }
                    }
                    break;
            }

            switch (twork_flag)
            {
                case ZCBIN12:			// When converting from 12-byte binary
                    // Words are joined as top x 2^64 + mid x 2^32 + low. A double keeps 53
                    // significant bits, so wider values are rounded by this conversion.
                    dwork = fwork_12types.ztbintop * ZC2XX64;
                    dwork = dwork + (fwork_12types.ztbinmid * ZC2XX32);
                    dwork = dwork + ((Double)fwork_12types.ztbinend);
                    break;
                case ZCBIN16:			// When converting from 16-byte binary
                    dwork = fwork_16types.ztbintop * ZC2XX96;
                    dwork = dwork + (fwork_16types.ztbinmid1 * ZC2XX64);
                    dwork = dwork + (fwork_16types.ztbinmid2 * ZC2XX32);
                    dwork = dwork + ((Double)fwork_16types.ztbinend);
                    break;
                default:
                    // Two-word example: top 2 and low 1410065408 give 2 x 4294967296 + 1410065408
                    // = 10000000000.
                    dwork = (Double)fwork_8types.ztbintop;
                    dwork = dwork * ZC2XX32;
                    dwork = dwork + ((Double)fwork_8types.ztbinend);
                    break;
            }
            if (minus_flg)
            {
                dwork = dwork * -1.0;
            }
            // scale value processing
            if (twork_scale > 0)
            {
                // The binary reader scales with ZCFLTTBL, which allows scale magnitudes from 1 to
                // 38.
                dwork = dwork / ZCFLTTBL[(Int16)twork_scale - 1];
            }
            else if (twork_scale < 0)
            {
                dwork = dwork * ZCFLTTBL[(Int16)(-twork_scale) - 1];
            }
            if (tlen == ZCIFLEN4)
            {
                flwork = (Single)dwork;
				ByteBlock.Copy(nwork_dst, nwork_idxd, BitConverter.GetBytes(flwork), 0, 4);
            }
            else
            {
				ByteBlock.Copy(nwork_dst, nwork_idxd, BitConverter.GetBytes(dwork), 0, 8);
            }
        }

        /// <summary>
        /// Convert external floating-point data to internal floating-point data
        /// </summary>
        /// <param name="zasrcData">Source data item</param>
        /// <param name="zasrcInfo">Source data item attribute</param>
        private void FromExternalFloating(COBOLData zasrcData, NumericInfo zasrcInfo)
        {
            // Parses an external floating item laid out as a sign byte, Digits mantissa characters
            // that may include '.' or ',', one byte that is not read, an exponent sign and two
            // exponent digits; ToExternalFloating writes 'E' in the unread byte. The method
            // collects the mantissa digits and checks the decimal magnitude against the single or
            // double limits. It then builds the integer from the digits, applies the sign, and
            // multiplies or divides by 10^(exponent - Scale) in units, tens and hundreds steps.
            Byte[] nwork_buf = zasrcData.Block;                              // Source data
            int nwork_idx = zasrcData.Offset;                                // Source data index
            Int16 twork_scale = zasrcInfo.Scale;                             // Source data item scale value
            SByte twork_digit = (SByte)zasrcInfo.Digits;                     // Source data item size

            // target data
            Byte[] nwork_dst = this.Data.Block;                              // target data
            int nwork_idxd = this.Data.Offset;                               // target data index
            // Target limit value information
            int tlen = (int)(this.Info);                                       // target data size

            Double dworknum;
            Single flwork;
            Byte[] tswork = new Byte[16];            // Work area
            Int16 twork_d = 0;                       // Number of mantissa digits
            Int16 i;
            Int16 j;
            Int16 tjjsu;
            Int16 tiwork;
            Int16 iidx1;
            Byte tdwork;

            // i runs from 1 to Digits, skipping byte 0 (the sign), and leaves the loop at
            // Digits+1, which the exponent reads below rely on. Only characters other than '.' and
            // ',' are copied, so twork_d counts mantissa digits held in the 16-byte tswork.
            for (i = (Int16)1; i <= (Int16)(twork_digit); ++i)    // i = from 1st to nth digit of the number
            {
                if ((nwork_buf[nwork_idx + i] != 0x2E) && (nwork_buf[nwork_idx + i] != 0x2C))
                {
                    tswork[twork_d] = nwork_buf[nwork_idx + i];
                    ++twork_d;
                }
            }

            // An all-'0' mantissa gives 0.0 at once and bypasses exponent and sign, so a negative
            // zero mantissa yields positive zero.
            if (ByteBlock.Compare(tswork, ZCF0INIT, twork_d) == 0)
            {
                dworknum = ZCFL0;
            }
            else
            {
                // Leading zero skip
                for (j = 0; (j <= twork_d - 1) && (tswork[j] == 0x30); ++j)
                {
                }
                // Processing of exponent part(+nn or -nn)
                tiwork = (Int16)((nwork_buf[nwork_idx + (i + 2)] - 0x30) * 10);
                // The two exponent digits at Digits+3 and Digits+4 are read as characters minus
                // '0'; a '-' at Digits+2 negates the exponent, and any other byte there is taken
                // as positive.
                tiwork = (Int16)(tiwork + (nwork_buf[nwork_idx + (i + 3)] - 0x30));
                if (nwork_buf[nwork_idx + (i + 1)] == 0x2D)
                {
                    tiwork = (Int16)(-tiwork);
                }
                // tjjsu is the power of ten that turns the integer formed by all collected digits
                // into the value, because Scale counts implied fraction digits. iidx1 adds the
                // number of significant digits, giving the magnitude in the sense value =
                // 0.d1d2... x 10^iidx1. Example: +12.5E+02 with Scale 1 collects 125 with exponent
                // 2, so tjjsu is 1 and iidx1 is 4, i.e. 0.125 x 10^4 = 1250.
                tjjsu = (Int16)(tiwork - twork_scale);
                iidx1 = (Int16)(tjjsu + (twork_d - j));

                // Range check of the value
                if (tlen == ZCIFLEN4)
                {
                    // Single underflow: a magnitude below -37, or exactly -37 with significant
                    // digits smaller than ZCFLTMIN, stores 0.0 with no sign. Magnitude 0 skips
                    // both range checks.
                    if (iidx1 < 0)
                    {
                        if ((iidx1 < -37)
                            || ((iidx1 == -37) && (ByteBlock.Compare(tswork, j, ZCFLTMIN, 0, (twork_d - j)) < 0)))
                        {
                            dworknum = ZCFLTZER;
                            goto dopr;
                        }
                    }
                    else if (iidx1 > 0)
                    {
                        // Single overflow: a magnitude above 39, or exactly 39 with digits larger
                        // than ZCFLTMAX, stores Single.MaxValue, negated when byte 0 is '-'.
                        if ((iidx1 > 39)
                            || ((iidx1 == 39) && (ByteBlock.Compare(tswork, (int)j, ZCFLTMAX, 0, (twork_d - j)) > 0)))
                        {
                            dworknum = System.Single.MaxValue;
                            if (nwork_buf[nwork_idx + 0] == 0x2D)  // Processing the sign of the most significant digit
                            {
                                dworknum = 0 - dworknum;
                            }
                            goto dopr;
                        }
                    }
                }
                else
                {
                    // The double range uses the same rules with -307 and 309 and the ZCDBLMIN and
                    // ZCDBLMAX digit strings, saturating at Double.MaxValue.
                    if (iidx1 < 0)
                    {
                        if ((iidx1 < -307)
                            || ((iidx1 == -307)
                            && (ByteBlock.Compare(tswork, j, ZCDBLMIN, 0, twork_d - j) < 0)))
                        {
                            dworknum = ZCFLTZER;
                            goto dopr;
                        }
                    }
                    else if (iidx1 > 0)
                    {
                        if ((iidx1 > 309)
                            || ((iidx1 == 309 && (ByteBlock.Compare(tswork, j, ZCDBLMAX, 0, twork_d - j) > 0))))
                        {
                            dworknum = Double.MaxValue;
                            if (nwork_buf[nwork_idx + 0] == 0x2D)  // If the sign of the most significant digit is negative
                            {
                                dworknum = 0 - dworknum;
                            }
                            goto dopr;
                        }
                    }
                }
                // Processing of the least significant digit
                tdwork = (Byte)(tswork[twork_d - 1] & 0x0F);  // ASCII -> binary value conversion
                // The integer is built from the rightmost digit leftward: the last digit with
                // weight 1, then each earlier digit down to the first significant one with the
                // next power of ten. Example: digits 1, 2, 5 give 5 + 2 x 10 + 1 x 100 = 125.
                dworknum = (Double)tdwork * ZCFL1;
                iidx1 = 0;
                for (i = (Int16)(twork_d - 2); i >= j; --i)  // from the next lower digit up to the first non-zero digit
                {
                    tdwork = (Byte)(tswork[i] & 0x0F);
                    dworknum = dworknum + (Double)tdwork * ZCFLTTBL[(Int16)iidx1];
                    ++iidx1;
                }
                // Sign processing
                if (nwork_buf[nwork_idx + 0] == 0x2D)  // If the sign of the most significant digit is negative
                {
                    // Only '-' in byte 0 negates. The sign is applied before scaling, and the
                    // multiplications and divisions keep it.
                    dworknum = 0 - dworknum;
                }
                // scale value processing
                if (tjjsu != 0)
                {
                    // tjjsu is split by decimal digit so that no single multiplier runs past the
                    // tables: units from ZCFLTTBL, tens from ZCPWTB10 and hundreds from ZCPWTB20.
                    // Example: tjjsu -123 divides by 10^3, then by 10^20, then by 10^100.
                    if (tjjsu > 0)
                    {
                        if ((tjjsu % 10) != 0)
                        {
                            dworknum = dworknum * ZCFLTTBL[(Int16)((tjjsu % 10) - 1)];
                        }
                        if (((tjjsu / 10) % 10) != 0)
                        {
                            dworknum = dworknum * ZCPWTB10[(Int16)(((tjjsu / 10) % 10) - 1)];
                        }
                        if ((tjjsu / 100) != 0)
                        {
                            dworknum = dworknum * ZCPWTB20[(Int16)((tjjsu / 100) - 1)];
                        }
                    }
                    else
                    {
                        if ((-tjjsu % 10) != 0)
                        {
                            dworknum = dworknum / ZCFLTTBL[(Int16)((-tjjsu % 10) - 1)];
                        }
                        if (((-tjjsu / 10) % 10) != 0)
                        {
                            dworknum = dworknum / ZCPWTB10[(Int16)(((-tjjsu / 10) % 10) - 1)];
                        }
                        if ((-tjjsu / 100) != 0)
                        {
                            dworknum = dworknum / ZCPWTB20[(Int16)((-tjjsu / 100) - 1)];
                        }
                    }
                }
            }
            // Every path, including the range-limit jumps, arrives here with the final double to
            // store.
            dopr:
            // Store the result in the target data
            if (tlen == ZCIFLEN4)
            {
                // Narrowing to single happens only at this point, so all the scaling above is done
                // in double precision.
                flwork = (Single)dworknum;
				ByteBlock.Copy(nwork_dst, nwork_idxd, BitConverter.GetBytes(flwork), 0, 4);
            }
            else
            {
				ByteBlock.Copy(nwork_dst, nwork_idxd, BitConverter.GetBytes(dworknum), 0, 8);
            }
        }

        /// <summary>
        /// Convert numeric data to Internal float
        /// </summary>
        /// <param name="zasrcData">Source data item</param>
        /// <param name="type">Source data item type</param>
        /// <param name="zasrcInfo">Source data item attribute</param>
        /// <param name="zadstInfo">Target(internal float) data item attribute</param>
        /// <param name="zadstSize">Target data size</param>

        internal InternalFloating(COBOLData zasrcData, NumericType type,
                                  NumericInfo zasrcInfo, NumericInfo zadstInfo,
                                  int zadstSize)
            : base(new COBOLData(new byte[zadstSize], 0, zadstSize), zadstInfo)
        {
            // The target is allocated as zadstSize zero bytes before dispatch, so an internal
            // floating source or an unlisted type leaves the stored value as zero bytes, which
            // read as 0.0. Each From* method writes 4 or 8 bytes depending on the integer value of
            // the target info.
            switch (type)
            {
                case NumericType.PackedDecimal:		// Packed decimal
                    this.FromPackedDecimal(zasrcData, zasrcInfo);
                    break;

                case NumericType.ZoneDecimal:		// Zoned decimal
                    this.FromZoneDecimal(zasrcData, zasrcInfo);
                    break;
                case NumericType.Binary:			// Binary
                    this.FromBinary(zasrcData, zasrcInfo);
                    break;

                case NumericType.ExternalFloating:	// External floating point type
                    this.FromExternalFloating(zasrcData, zasrcInfo);
                    break;

                case NumericType.InternalFloating:	// Internal floating point type
                default:
                    break;
            }
        }

        /// <summary>
        /// Convert Binary data from binary Int16 to Internal float
        /// </summary>
        /// <param name="zasrcData">Source data item(Binary Int16)</param>
        /// <param name="zasrcInfo">Data item attribute of Binary Int16 data item</param>
        /// <param name="zadstInfo">Data item attribute of target data</param>
        /// <param name="zadstSize">Target data size(Internal float size)</param>

        internal InternalFloating(Int16 zasrcData, NumericInfo zasrcInfo, NumericInfo zadstInfo, int zadstSize)
            : base(new COBOLData(new byte[zadstSize], 0, zadstSize), zadstInfo)
        {
            // The integer becomes its BitConverter bytes and is read back by FromBinary.
            // FromBinary picks the width from zasrcInfo.Flag, so the flag has to describe a 2-byte
            // item for the read to match these bytes.
            this.FromBinary(new COBOLData(BitConverter.GetBytes(zasrcData), 0, 2), zasrcInfo);
        }

        /// <summary>
        /// Convert Binary data from binary Int32 to Internal float
        /// </summary>
        /// <param name="zasrcData">Source data item(Binary Int32)</param>
        /// <param name="zasrcInfo">Data item attribute of Binary Int32 data item</param>
        /// <param name="zadstInfo">Data item attribute of target data</param>
        /// <param name="zadstSize">Target data size(Internal float size)</param>

        internal InternalFloating(Int32 zasrcData, NumericInfo zasrcInfo, NumericInfo zadstInfo, int zadstSize)
            : base(new COBOLData(new byte[zadstSize], 0, zadstSize), zadstInfo)
        {
            // Same as the Int16 form with a 4-byte buffer; zasrcInfo.Flag has to describe a 4-byte
            // binary.
            this.FromBinary(new COBOLData(BitConverter.GetBytes(zasrcData), 0, 4), zasrcInfo);
        }

        /// <summary>
        /// Convert Binary data from binary Int64 to Internal float
        /// </summary>
        /// <param name="zasrcData">Source data item(Binary Int64)</param>
        /// <param name="zasrcInfo">Data item attribute of Binary Int64 data item</param>
        /// <param name="zadstInfo">Data item attribute of target data</param>
        /// <param name="zadstSize">Target data size(Internal float size)</param>

        internal InternalFloating(Int64 zasrcData, NumericInfo zasrcInfo, NumericInfo zadstInfo, int zadstSize)
            : base(new COBOLData(new byte[zadstSize], 0, zadstSize), zadstInfo)
        {
            // Same again with an 8-byte buffer; zasrcInfo.Flag has to describe an 8-byte binary.
            this.FromBinary(new COBOLData(BitConverter.GetBytes(zasrcData), 0, 8), zasrcInfo);
        }

        /// <summary>
        /// Convert Internal floating value to Zoned decimal value
        /// </summary>
        /// <param name="zadstInfo">Target(Zoned decimal) data item attribute</param>
        /// <param name="zadstSize">Target(Zoned decimal) data size</param>
        /// <param name="zaretcod">Return code value</param>
        /// <returns>Binary block converted from internal floating value to zoned decimal data</returns>
        internal byte[] ToZoneDecimal(NumericInfo zadstInfo, int zadstSize, out int zaretcod)
        {
            // Converts the stored float to a zoned decimal of Digits bytes in a new array.
            // Infinity or NaN gives all nines and return code 16, and a denormal or a zero gives
            // zeros. Any other value is scaled, rounded, split into 32-bit words and turned into
            // digits by repeated subtraction. Only the last Digits of the 19 digit positions are
            // copied out, so an overflow below the 10^18 limit keeps its low-order digits.
            Byte[] nwork_dst = this.Data.Block;                              // Source data item pointer
            int nwork_idx = this.Data.Offset;                                // Source data item index
            // Source data item value information
            int nres_len = (int)(this.Info);

            // target data variables
            Byte[] dst_data = new Byte[zadstSize];    // Target data item buffer
            int idx_d = 0;                                // Target data item index value
            // Value information of target data
            Int16 twork_scale = zadstInfo.Scale;              // scale value
            SByte twork_digit = (SByte)zadstInfo.Digits;
            // Variables used for conversion
            Double dwork;                               // Floating point value work area
            Double dworknum;                            // Absolute value before scaling
            Double tempdb;                              // Work area
            Double tempdb2;                             // Work area
            ztbin8tg wk_8types = new ztbin8tg(0u, 0);          // 2-word integer value work area
            ztbin16tg fwork_16types = new ztbin16tg(0,0,0,0);   // 4-word integer value work area
            Int16 tcodss;                               // Work area
            Int16 j;                                    // Work area
            Byte[] wkareas = new Byte[19];  // Work area
            Byte[] wkarean = new Byte[19];  // Work area
            Byte[] wkareax = new Byte[19];  // Work area
            Byte[] caworka = new Byte[39];  // Work area

            //
            Byte ps = (byte)0;
            Byte zd = (byte)0;

            bool Is_negative = false;
            zaretcod = 0;
            dwork = 0.0;                // Equal to ZCFL0

            // wkarean and wkareax are 19-position templates of zeros and nines whose last byte
            // gets the positive zone 0x40 with digit 0 or 9; their tails are the results for zero
            // and for saturated values.
            ByteBlock.Set(wkarean, (byte)0x30, wkarean.Length);
            ByteBlock.Set(wkareax, (byte)0x39, wkareax.Length);
            // ps and zd are the zones that go into the high nibble of the last byte for positive
            // and negative results.
            ps = 0x40;      // Positive sign zone
            zd = 0x50;      // Negative sign zone
            wkareax[wkareax.Length - 1] = 0x49;
            wkarean[wkarean.Length - 1] = 0x40;

            // For a single, the exponent bits are the low seven bits of byte 3 and the top bit of
            // byte 2; when all of them are set the value is infinity or NaN, and the sign is bit 7
            // of byte 3.
            if (nres_len == ZCIFLEN4)   //When converting single-precision floating point from internal
            {
                // When conversion is disabled(maximum value of single-precision floating point)
                if (((nwork_dst[nwork_idx + 3] & 0x7F) == 0x7F)
                    && ((nwork_dst[nwork_idx + 2] & 0x80) == 0x80))
                {
                    zaretcod = ZCRSSTS;
                    if ((nwork_dst[nwork_idx + 3] & 0x80) == 0x80)
                    {
                        Is_negative = true;
                    }
                }
                // If zaretcod is ZCRSSTS
                if (zaretcod == ZCRSSTS)
                {
                    // Set the maximum value
                    ByteBlock.Copy(wkareas, wkareax, wkareas.Length);
                    // A saturated negative keeps the nines and ORs in the negative zone, turning
                    // the last byte 0x49 into 0x59.
                    if (Is_negative)
                    {
                        wkareas[wkareas.Length - 1] = (byte)(wkareas[wkareas.Length - 1] | zd);
                    }
                    goto th4end;
                }
                else
                {
                    // If the exponent is zero
                    if (((nwork_dst[nwork_idx + 3] | 0x80) == 0x80)
                        && ((nwork_dst[nwork_idx + 2] | 0x7F) == 0x7F))
                    {
                        // Denormalized numbers are treated as zero
                        if (((nwork_dst[nwork_idx + 2] & 0x7F) != 0x00)
                            || (nwork_dst[nwork_idx + 1] != 0x00)
                            || (nwork_dst[nwork_idx + 0] != 0x00))
                        {
                            // Exponent bits all clear with a nonzero fraction is a denormal, which
                            // is forced to zero; with a zero fraction the value is plus or minus
                            // zero and is read normally below.
                            dwork = ZCFLTZER;
                            goto nxt;
                        }
                    }

                    // Sequential processing */
                    dwork = BitConverter.ToSingle(nwork_dst, nwork_idx);
                }
            }
            else			// When converting from double-precision(internal) to zoned decimal display
            {
                // When conversion is disabled(maximum value of double-precision floating point)
                if (((((nwork_dst[nwork_idx + 7] & 0x7F) == 0x7F)
                    && ((nwork_dst[nwork_idx + 6] & 0xF0) == 0xF0))))
                {
                    // For a double the eleven exponent bits are the low seven of byte 7 and the
                    // high four of byte 6.
                    zaretcod = ZCRSSTS;
                    if ((nwork_dst[nwork_idx + 7] & 0x80) == 0x80)
                    {
                        Is_negative = true;
                    }
                }
                // If zaretcod is ZCRSSTS
                if (zaretcod == ZCRSSTS)
                {
                    // Set the maximum value
                    ByteBlock.Copy(wkareas, wkareax, wkareas.Length);
                    if (Is_negative)
                    {
                        wkareas[wkareas.Length - 1] = (byte)(wkareas[wkareas.Length - 1] | zd);
                    }
                    goto th4end;
                }
                else
                {
                    // If the exponent is zero
                    if (((nwork_dst[nwork_idx + 7] | 0x80) == 0x80)
                        && ((nwork_dst[nwork_idx + 6] | 0x0F) == 0x0F))
                    {
                        // Denormalized numbers are treated as zero
                        if (((nwork_dst[nwork_idx + 6] & 0x0F) != 0x00)
                            || (nwork_dst[nwork_idx + 5] != 0x00)
                            || (nwork_dst[nwork_idx + 4] != 0x00)
                            || (nwork_dst[nwork_idx + 3] != 0x00)
                            || (nwork_dst[nwork_idx + 2] != 0x00)
                            || (nwork_dst[nwork_idx + 1] != 0x00)
                            || (nwork_dst[nwork_idx + 0] != 0x00))
                        {
                            dwork = ZCFLTZER;
                            goto nxt;
                        }
                    }
                    // Sequential processing */
                    dwork = BitConverter.ToDouble(nwork_dst, nwork_idx);
                }
            }

        // A negative value is made positive and Is_negative is set. Zero, including negative zero
        // because it compares equal to 0.0, returns the zero template at once with return code 0.
        nxt:
            // Get the absolute value of a floating point value
            if (dwork < ZCFLTZER)
            {
                dwork = 0 - dwork;
                Is_negative = true;
            }
            else if (dwork == ZCFLTZER)
            {
                ByteBlock.Copy(dst_data, idx_d, wkarean, (wkarean.Length - twork_digit),
                               (int)twork_digit);
                return dst_data;
            }
            // dworknum keeps the unscaled magnitude for the saturation test below.
            dworknum = dwork;

            // Adjust the scale value
            if (twork_scale > 0)
            {
                // Multiplying by 10^Scale moves the implied decimal point so the wanted digits
                // form the integer part; a negative scale divides instead. Example: 12.345 with
                // Scale 2 becomes 1234.5.
                dwork = dwork * ZCFLTTBL[(Int32)(twork_scale - 1)];
            }
            else if (twork_scale < 0)
            {
                dwork = dwork / ZCFLTTBL[((-twork_scale) - 1)];
            }

            // Rounds 0.5, which is used when the decimal point position is cut off.
            dwork = dwork + ZCROUND;
            // A rounded value of 10^Digits or more does not fit, so the return code becomes 16.
            // The result becomes all nines only when the unscaled magnitude is also at least
            // 10^18; otherwise conversion goes on and keeps the low-order Digits digits. Example:
            // Digits 3, Scale 0 and 1234.4 round to 1234.9, which exceeds 1000, and the result
            // holds 234.
            if (dwork >= ZCFLTTBL[twork_digit - 1])     //9999.9 handling
            {
                zaretcod = ZCRSSTS;
                if (dworknum >= ZCFLTTBL[17])
                {
                    ByteBlock.Copy(wkareas, wkareax, wkareas.Length);
                    if (Is_negative)
                    {
                        wkareas[wkareas.Length - 1] = (byte)(wkareas[wkareas.Length - 1] | zd);
                    }
                    goto th4end;
                }
            }

            // Check the upper words(value that exceeds 8-byte width)
            if (dwork >= ZC2XX32)
            {
                // Values of 2^32 or more need a top word. tempdb is the quotient by 2^32 and must
                // stay below 2^31 to fit the signed top word, i.e. the value must be below 2^63.
                tempdb = dwork / ZC2XX32;
                if (tempdb >= ZC2XX31) // Determines whether it overflows
                {
                    // Larger values take the 128-bit path; if even the quotient by 2^96 reaches
                    // 2^31, the fixed ZCMX38 words are used instead of a split.
                    tempdb2 = dwork / ZC2XX96;
                    if (tempdb2 >= ZC2XX31)  // Determines whether it overflows
                    {
                        fwork_16types.ztbintop = ZCMX38TP;
                        fwork_16types.ztbinmid1 = ZCMX38M1;
                        fwork_16types.ztbinmid2 = ZCMX38M2;
                        fwork_16types.ztbinend = ZCMX38ED;
                    }
                    else
                    {
                        // Each word is the integer quotient by its power of two, and the remainder
                        // goes on to the next lower word.
                        fwork_16types.ztbintop = (Int32)(tempdb2);
                        dwork = dwork - (fwork_16types.ztbintop * ZC2XX96);
                        tempdb2 = dwork / ZC2XX64;
                        fwork_16types.ztbinmid1 = (UInt32)(tempdb2);
                        dwork = dwork - (fwork_16types.ztbinmid1 * ZC2XX64);
                        tempdb2 = dwork / ZC2XX32;
                        fwork_16types.ztbinmid2 = (UInt32)(tempdb2);
                        tempdb2 = (dwork - (fwork_16types.ztbinmid2 * ZC2XX32));
                        fwork_16types.ztbinend = (UInt32)(tempdb2);
                    }

                    // After converting the 16-byte integer value to the digit array, set it to Zoned decimal
                    ByteBlock.Set(caworka, (byte)0x30, caworka.Length);	// Fill in the 0 data
                    // For each power of ten from 10^38 down to 10^1, tcodss counts how many times
                    // it can be subtracted while the four-word value is still at least the table
                    // entry, comparing word by word from the top. That count is the digit, and
                    // what is left after the last entry is the units digit.
                    for (j = 0; j < 38; ++j)				// Repeat until all 38 digits are converted
                    {
                        for (tcodss = 0;
                            ((fwork_16types.ztbintop > ZCDEC16BS[j].ztbintop)
                                || ((fwork_16types.ztbintop == ZCDEC16BS[j].ztbintop)
                                    && (fwork_16types.ztbinmid1 > ZCDEC16BS[j].ztbinmid1))
                                || ((fwork_16types.ztbintop == ZCDEC16BS[j].ztbintop)
                                    && (fwork_16types.ztbinmid1 == ZCDEC16BS[j].ztbinmid1)
                                    && (fwork_16types.ztbinmid2 > ZCDEC16BS[j].ztbinmid2))
                                || ((fwork_16types.ztbintop == ZCDEC16BS[j].ztbintop)
                                    && (fwork_16types.ztbinmid1 == ZCDEC16BS[j].ztbinmid1)
                                    && (fwork_16types.ztbinmid2 == ZCDEC16BS[j].ztbinmid2)
                                    && (fwork_16types.ztbinend >= ZCDEC16BS[j].ztbinend)));	// Repeat subtraction until you reach zero
                            ++tcodss)
                        {
                            // Subtraction with borrow: when a lower word is smaller than the table
                            // word, adding (0xFFFFFFFF - table) + 1 gives the wrapped difference
                            // and one is borrowed from the next word up. In the nested branches,
                            // adding 0xFFFFFFFF - table without the + 1 subtracts the table word
                            // plus the incoming borrow.
                            if (fwork_16types.ztbinend < ZCDEC16BS[j].ztbinend)		// If it is under flow
                            {
                                fwork_16types.ztbinend = fwork_16types.ztbinend + (ZCFFFFFF - ZCDEC16BS[j].ztbinend) + 1;
                                if (fwork_16types.ztbinmid2 <= ZCDEC16BS[j].ztbinmid2)
                                {
                                    fwork_16types.ztbinmid2 = fwork_16types.ztbinmid2 + (ZCFFFFFF - ZCDEC16BS[j].ztbinmid2);
                                    if (fwork_16types.ztbinmid1 <= ZCDEC16BS[j].ztbinmid1)
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 + (ZCFFFFFF - ZCDEC16BS[j].ztbinmid1);
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - (ZCDEC16BS[j].ztbintop + 1);
                                    }
                                    else
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 - (ZCDEC16BS[j].ztbinmid1 + 1);
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - ZCDEC16BS[j].ztbintop;
                                    }
                                }
                                else
                                {
                                    fwork_16types.ztbinmid2 = fwork_16types.ztbinmid2 - (ZCDEC16BS[j].ztbinmid2 + 1);
                                    if (fwork_16types.ztbinmid1 < ZCDEC16BS[j].ztbinmid1)
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 + (ZCFFFFFF - ZCDEC16BS[j].ztbinmid1) + 1;
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - (ZCDEC16BS[j].ztbintop + 1);
                                    }
                                    else
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 - ZCDEC16BS[j].ztbinmid1;
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - ZCDEC16BS[j].ztbintop;
                                    }
                                }
                            }
                            else
                            {
                                fwork_16types.ztbinend = fwork_16types.ztbinend - ZCDEC16BS[j].ztbinend;
                                if (fwork_16types.ztbinmid2 < ZCDEC16BS[j].ztbinmid2)
                                {
                                    fwork_16types.ztbinmid2 = fwork_16types.ztbinmid2 + ((ZCFFFFFF - ZCDEC16BS[j].ztbinmid2) + 1);
                                    if (fwork_16types.ztbinmid1 <= ZCDEC16BS[j].ztbinmid1)
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 + (ZCFFFFFF - ZCDEC16BS[j].ztbinmid1);
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - (ZCDEC16BS[j].ztbintop + 1);
                                    }
                                    else
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 - ((ZCDEC16BS[j].ztbinmid1 + 1));
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - ZCDEC16BS[j].ztbintop;
                                    }
                                }
                                else
                                {
                                    fwork_16types.ztbinmid2 = fwork_16types.ztbinmid2 - ZCDEC16BS[j].ztbinmid2;
                                    if (fwork_16types.ztbinmid1 < ZCDEC16BS[j].ztbinmid1)
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 + ((ZCFFFFFF - ZCDEC16BS[j].ztbinmid1) + 1);
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - (ZCDEC16BS[j].ztbintop + 1);
                                    }
                                    else
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 - ZCDEC16BS[j].ztbinmid1;
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - ZCDEC16BS[j].ztbintop;
                                    }
                                }
                            }
                        }
                        // The count is stored as a character digit, '0' plus the count.
                        caworka[j] = (byte)(tcodss + 0x30);		// Conversion result storage
                    }
                    caworka[38] = (byte)(fwork_16types.ztbinend + 0x30);								// Data of remaining 1 digit

                    // Only caworka[20..38], the low 19 of the 39 digits, are kept, to match the
                    // 19-position area used by the sign step and the final copy.
                    ByteBlock.Copy(wkareas, 0, caworka, 20, wkareas.Length);
                    goto tda2zd_act;
                }
                // For values below 2^63 the top word is the quotient by 2^32 and the low word is
                // the remainder. Example: 10000000000 gives top 2 and low 1410065408.
                wk_8types.ztbintop = (int)(tempdb);
                dwork = dwork - (wk_8types.ztbintop * ZC2XX32);
                wk_8types.ztbinend = (uint)(dwork);
            }
            else
            {
                wk_8types.ztbintop = 0x00000000;
                wk_8types.ztbinend = (uint)(dwork);
            }

            // After converting the 8-byte integer value to the digit array, set it to Zoned decimal.
            ByteBlock.Set(wkareas, (byte)0x30, wkareas.Length); // Fill in the 0 data
            // The same subtraction on two words with ZCDECBS yields 18 digits and a units
            // remainder. Example: 1234 subtracts 10^3 once, 10^2 twice and 10^1 three times,
            // leaving 4, so the tail reads 1234.
            for (j = 0; j < ZCTBLIX; ++j)		// Execute until all 18 digits are converted
            {
                for (tcodss = 0; ((wk_8types.ztbintop > ZCDECBS[j].ztbintop)
                                    || ((wk_8types.ztbintop == ZCDECBS[j].ztbintop)
                                        && (wk_8types.ztbinend >= ZCDECBS[j].ztbinend))); ++tcodss)    // Repeat subtraction until you reach 0
                {
                    // Borrow case: the low word wraps to low minus table, and the top word loses
                    // one more than the table's top word.
                    if (wk_8types.ztbinend < ZCDECBS[j].ztbinend)      // If it is under flow
                    {
                        wk_8types.ztbinend = wk_8types.ztbinend + (ZCFFFFFF - ZCDECBS[j].ztbinend) + 1;
                        wk_8types.ztbintop = wk_8types.ztbintop - (ZCDECBS[j].ztbintop + 1);
                    }
                    else
                    {
                        wk_8types.ztbinend = wk_8types.ztbinend - ZCDECBS[j].ztbinend;
                        wk_8types.ztbintop = wk_8types.ztbintop - ZCDECBS[j].ztbintop;
                    }
                }
                wkareas[(int)(j)] = (byte)(tcodss + 0x30);	// Conversion result storage
            }
            wkareas[18] = (byte)(wk_8types.ztbinend + 0x30);				// Data of remaining 1 digit

        // The last byte gets the negative zone only when the kept Digits differ from ZCINIT0 and
        // Is_negative is set; otherwise it gets the positive zone. In both cases the low nibble,
        // the units digit, is kept and only the high nibble is replaced.
        tda2zd_act:   // Sign setting after setting data

            /* Sign position designation */
            if ((ByteBlock.Compare(wkareas, wkareas.Length - twork_digit,
                                   ZCINIT0, 0, (int)twork_digit) != 0)
                && (Is_negative != false))
            {
                wkareas[wkareas.Length - 1]
                    = (byte)(wkareas[wkareas.Length - 1] & 0x0F);
                wkareas[wkareas.Length - 1]
                    = (byte)(wkareas[wkareas.Length - 1] | zd);
            }
            else
            {
                wkareas[wkareas.Length - 1]
                    = (byte)(wkareas[wkareas.Length - 1] & 0x0F);
                wkareas[wkareas.Length - 1]
                    = (byte)(wkareas[wkareas.Length - 1] | ps);
            }

        // Every path but the zero case ends here: the last Digits bytes of the 19-position area
        // become the result.
        th4end:
            ByteBlock.Copy(dst_data, idx_d, wkareas, wkareas.Length - twork_digit,
                           (int)twork_digit);
            return dst_data;
        }

        /// <summary>
        /// Convert Internal floating to Packed decimal data
        /// </summary>
        /// <param name="zadstInfo">Target data item attribute(Packed decimal)</param>
        /// <param name="zadstSize">Target data item length(Packed decimal)</param>
        /// <param name="zaretcod">Return code</param>
        /// <returns>Binary block converted from internal floating value to packed decimal data</returns>
        internal byte[] ToPackedDecimal(NumericInfo zadstInfo, int zadstSize, out int zaretcod)
        {
            // Converts the stored float to a packed decimal of Digits/2+1 bytes. Special values,
            // scaling, rounding and digit extraction work as in ToZoneDecimal. The digits are then
            // packed two per byte into a 10-byte area ending in the sign nibble, and its tail is
            // copied out; for an even digit count the pad nibble is cleared, and the negative sign
            // is added last.
            Byte[] nwork_dst = this.Data.Block;
            int nwork_idx = this.Data.Offset;
            // Source data item value information
            int nres_len = (int)(this.Info);

            // target data variables
            Byte[] dst_data = new Byte[zadstSize];    // Target data item buffer
            int idx_d = 0;                            // Target data item index value
            // Value information of target data
            Int16 twork_scale = zadstInfo.Scale;            // scale value
            SByte twork_digit = (SByte)zadstInfo.Digits;
            
            // Variables used for conversion
            Double dwork;                               // Floating point value work area
            Double dworknum;                            // Absolute value before scaling
            Double tempdb;                              // Work area
            Double tempdb2;                             // Work area
            ztbin8tg wk_8types = new ztbin8tg(0u, 0);          // 2-word integer value work area
            ztbin16tg fwork_16types = new ztbin16tg(0, 0, 0, 0);      // 4-word integer value work area
            Int16 tcodss;                               // Work area
            Int16 j;                                    // Work area
            Int16 k;                                    // Work area
            // wk_data holds 19 nibble positions plus the sign nibble, and its last byte is the
            // sign byte.
            Byte[] wk_data = new Byte[10]; // Packed decimal conversion area
            Byte[] wkareas = new Byte[19];  // Array of conversion areas
            Byte[] caworka = new Byte[39];  // Primary work area
            //
            bool Is_negative = false;                    // Sign flag

            zaretcod = 0;       // Initial value of return code

            dwork = ZCFLTZER;    // Equal to ZCFL0

            if (nres_len == ZCIFLEN4)   // When converting single-precision floating point from internal
            {
                // When conversion is disabled(maximum value of single-precision floating point)
                if (((nwork_dst[nwork_idx + 3] & 0x7F) == 0x7F)
                    && ((nwork_dst[nwork_idx + 2] & 0x80) == 0x80))
                {
                    zaretcod = ZCRSSTS;
                    if ((nwork_dst[nwork_idx + 3] & 0x80) == 0x80)
                    {
                        Is_negative = true;
                    }
                }
                // If zaretcod is ZCRSSTS
                if (zaretcod == ZCRSSTS)
                {
                    // Set the maximum value
                    ByteBlock.Copy(wk_data, ZCMAXID, wk_data.Length);
                    // The ZCMAXID sign nibble is 0x0C, so OR-ing 0x0D yields 0x0D and the
                    // saturated value becomes negative.
                    if (Is_negative)
                    {
                        wk_data[wk_data.Length- 1] |= ZCIDMINS;
                    }
                    goto DECPENC;
                }
                else
                {
                    // If the exponent is zero
                    if (((nwork_dst[nwork_idx + 3] | 0x80) == 0x80)
                       && ((nwork_dst[nwork_idx + 2] | 0x7F) == 0x7F))
                    {
                        // Denormalized numbers are treated as zero
                        if (((nwork_dst[nwork_idx + 2] & 0x7F) != 0x00) || 
                            (nwork_dst[nwork_idx + 1] != 0x00) || 
                            (nwork_dst[nwork_idx + 0] != 0x00))
                        {
                            dwork = ZCFLTZER;
                            goto nxt;
                        }
                    }
                    // Sequential processing */
                    dwork = BitConverter.ToSingle(nwork_dst, nwork_idx);
                }
            }
            else			// When converting from double-precision(internal) to packed decimal
            {
                // When conversion is disabled(maximum value of double-precision floating point)
                if (((nwork_dst[nwork_idx + 7] & 0x7F) == 0x7F)
                    && ((nwork_dst[nwork_idx + 6] & 0xF0) == 0xF0))
                {
                    zaretcod = ZCRSSTS;
                    if ((nwork_dst[nwork_idx + 7] & 0x80) == 0x80)
                    {
                        Is_negative = true;
                    }
                }
                // If zaretcod is ZCRSSTS
                if (zaretcod == ZCRSSTS)
                {
                    // Set the maximum value
                    ByteBlock.Copy(wk_data, ZCMAXID, wk_data.Length);
                    if (Is_negative)
                    {
                        wk_data[wk_data.Length - 1] |= ZCIDMINS;
                    }
                    goto DECPENC;
                }
                else
                {
                    // If the exponent is zero
                    if (((nwork_dst[nwork_idx + 7] | 0x80) == 0x80)
                       && ((nwork_dst[nwork_idx + 6] | 0x0F) == 0x0F))
                    {
                        // Denormalized numbers are treated as zero
                        if (((nwork_dst[nwork_idx + 6] & 0x0F) != 0x00) 
                            || (nwork_dst[nwork_idx + 5] != 0x00) 
                            || (nwork_dst[nwork_idx + 4] != 0x00)
                            || (nwork_dst[nwork_idx + 3] != 0x00) 
                            || (nwork_dst[nwork_idx + 2] != 0x00) 
                            || (nwork_dst[nwork_idx + 1] != 0x00)
                            || (nwork_dst[nwork_idx + 0] != 0x00))
                        {
                            dwork = ZCFLTZER;
                            goto nxt;
                        }
                    }
                    // Sequential processing */
                    dwork = BitConverter.ToDouble(nwork_dst, nwork_idx);
                }
            }

        nxt:
            // Get the absolute value of a floating point value
            if (dwork < ZCFLTZER)
            {
                dwork = 0 - dwork;
                Is_negative = true;
            }
            else if (dwork == ZCFLTZER)
            {
                // Zero copies the last Digits/2+1 bytes of ZCMINID, a positive zero, and skips the
                // sign handling. Example: Digits 5 copies 3 bytes starting at index 7.
                ByteBlock.Copy(dst_data, idx_d, ZCMINID, 9 - twork_digit / 2,
                               twork_digit / 2 + 1);
                goto th4end;
            }

            dworknum = dwork;

            // Adjust scale values for packed decimal data
            if (twork_scale > 0)
            {
                dwork *= ZCFLTTBL[(Int32)twork_scale - 1];
            }
            else if (twork_scale < 0)
            {
                dwork /= ZCFLTTBL[(Int32)(-twork_scale) - 1];
            }

            // Rounds 0.5, which is used when the decimal point position is cut off.
             dwork += ZCROUND;

            // Same overflow rule as the zoned conversion: return code 16 when the rounded value
            // reaches 10^Digits, and all nines only when the unscaled magnitude is at least 10^18.
            if (dwork >= ZCFLTTBL[twork_digit - 1])     //9999.9 handling
            {
                zaretcod = ZCRSSTS;
                if (dworknum >= ZCFLTTBL[17])
                {
                    ByteBlock.Copy(wk_data, ZCMAXID, wk_data.Length);
                    if (Is_negative)
                    {
                        wk_data[wk_data.Length - 1] |= ZCIDMINS;
                    }
                    goto DECPENC;
                }
            }

            // Check the upper words(value that exceeds 8-byte width)
            if (dwork >= ZC2XX32)
            {
                // Word split and 38-digit extraction run exactly as in ToZoneDecimal and again
                // keep the low 19 digits in wkareas.
                tempdb = dwork / ZC2XX32;
                if (tempdb >= ZC2XX31) // Determines whether it overflows
                {
                    tempdb2 = dwork / ZC2XX96;
                    if (tempdb2 >= ZC2XX31)  // Determines whether it overflows
                    {
                        fwork_16types.ztbintop = ZCMX38TP;
                        fwork_16types.ztbinmid1 = ZCMX38M1;
                        fwork_16types.ztbinmid2 = ZCMX38M2;
                        fwork_16types.ztbinend = ZCMX38ED;
                    }
                    else
                    {
                        fwork_16types.ztbintop = (Int32)(tempdb2);
                        dwork = dwork - (fwork_16types.ztbintop * ZC2XX96);
                        tempdb2 = dwork / ZC2XX64;
                        fwork_16types.ztbinmid1 = (UInt32)(tempdb2);
                        dwork = dwork - (fwork_16types.ztbinmid1 * ZC2XX64);
                        tempdb2 = dwork / ZC2XX32;
                        fwork_16types.ztbinmid2 = (UInt32)(tempdb2);
                        tempdb2 = (dwork - (fwork_16types.ztbinmid2 * ZC2XX32));
                        fwork_16types.ztbinend = (UInt32)(tempdb2);
                    }

                    // Convert the 16-byte integer value to the digit array
                    ByteBlock.Set(caworka, (byte)0x30, caworka.Length);	// Fill in the 0 data
                    for (j = 0; j < 38; ++j)	                        // Repeat until all 38 digits are converted
                    {
                        for (tcodss = 0;
                            ((fwork_16types.ztbintop > ZCDEC16BS[j].ztbintop)
                                || ((fwork_16types.ztbintop == ZCDEC16BS[j].ztbintop)
                                    && (fwork_16types.ztbinmid1 > ZCDEC16BS[j].ztbinmid1))
                                || ((fwork_16types.ztbintop == ZCDEC16BS[j].ztbintop)
                                    && (fwork_16types.ztbinmid1 == ZCDEC16BS[j].ztbinmid1)
                                    && (fwork_16types.ztbinmid2 > ZCDEC16BS[j].ztbinmid2))
                                || ((fwork_16types.ztbintop == ZCDEC16BS[j].ztbintop)
                                    && (fwork_16types.ztbinmid1 == ZCDEC16BS[j].ztbinmid1)
                                    && (fwork_16types.ztbinmid2 == ZCDEC16BS[j].ztbinmid2)
                                    && (fwork_16types.ztbinend >= ZCDEC16BS[j].ztbinend))); // Repeat subtraction until you reach zero
                             ++tcodss)
                        {
                            if (fwork_16types.ztbinend < ZCDEC16BS[j].ztbinend)         // If it is under flow
                            {
                                fwork_16types.ztbinend = fwork_16types.ztbinend + (ZCFFFFFF - ZCDEC16BS[j].ztbinend) + 1;
                                if (fwork_16types.ztbinmid2 <= ZCDEC16BS[j].ztbinmid2)
                                {
                                    fwork_16types.ztbinmid2 = fwork_16types.ztbinmid2 + (ZCFFFFFF - ZCDEC16BS[j].ztbinmid2);
                                    if (fwork_16types.ztbinmid1 <= ZCDEC16BS[j].ztbinmid1)
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 + (ZCFFFFFF - ZCDEC16BS[j].ztbinmid1);
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - (ZCDEC16BS[j].ztbintop + 1);
                                    }
                                    else
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 - (ZCDEC16BS[j].ztbinmid1 + 1);
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - ZCDEC16BS[j].ztbintop;
                                    }
                                }
                                else
                                {
                                    fwork_16types.ztbinmid2 = fwork_16types.ztbinmid2 - (ZCDEC16BS[j].ztbinmid2 + 1);
                                    if (fwork_16types.ztbinmid1 < ZCDEC16BS[j].ztbinmid1)
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 + (ZCFFFFFF - ZCDEC16BS[j].ztbinmid1) + 1;
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - (ZCDEC16BS[j].ztbintop + 1);
                                    }
                                    else
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 - ZCDEC16BS[j].ztbinmid1;
                                        fwork_16types.ztbintop = fwork_16types.ztbintop -ZCDEC16BS[j].ztbintop;
                                    }
                                }
                            }
                            else
                            {
                                fwork_16types.ztbinend = fwork_16types.ztbinend - ZCDEC16BS[j].ztbinend;
                                if (fwork_16types.ztbinmid2 < ZCDEC16BS[j].ztbinmid2)
                                {
                                    fwork_16types.ztbinmid2 = fwork_16types.ztbinmid2 + ((ZCFFFFFF - ZCDEC16BS[j].ztbinmid2) + 1);
                                    if (fwork_16types.ztbinmid1 <= ZCDEC16BS[j].ztbinmid1)
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 + (ZCFFFFFF - ZCDEC16BS[j].ztbinmid1);
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - (ZCDEC16BS[j].ztbintop + 1);
                                    }
                                    else
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 - ((ZCDEC16BS[j].ztbinmid1 + 1));
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - ZCDEC16BS[j].ztbintop;
                                    }
                                }
                                else
                                {
                                    fwork_16types.ztbinmid2 = fwork_16types.ztbinmid2 - ZCDEC16BS[j].ztbinmid2;
                                    if (fwork_16types.ztbinmid1 < ZCDEC16BS[j].ztbinmid1)
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 + ((ZCFFFFFF - ZCDEC16BS[j].ztbinmid1) + 1);
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - (ZCDEC16BS[j].ztbintop + 1);
                                    }
                                    else
                                    {
                                        fwork_16types.ztbinmid1 = fwork_16types.ztbinmid1 - ZCDEC16BS[j].ztbinmid1;
                                        fwork_16types.ztbintop = fwork_16types.ztbintop - ZCDEC16BS[j].ztbintop;
                                    }
                                }
                            }
                        }
                        caworka[j] = (byte)(tcodss + 0x30);		// Conversion result storage
                    }
                    caworka[38] = (byte)(fwork_16types.ztbinend + 0x30);								// Data of remaining 1 digit

                    ByteBlock.Copy(wkareas, 0, caworka, 20, wkareas.Length);
                    goto tda2zd_act;
                }
                wk_8types.ztbintop = (int)(tempdb);
                dwork = dwork - (wk_8types.ztbintop * ZC2XX32);
                wk_8types.ztbinend = (uint)(dwork);
            }
            else
            {
                wk_8types.ztbintop = 0x00000000;
                wk_8types.ztbinend = (uint)(dwork);
            }

            // Convert the 8-byte integer value to the digit array
            ByteBlock.Set(wkareas, (byte)0x30, wkareas.Length);  // Fill in the 0 data
            for (j = 0; j < ZCTBLIX; ++j)                       // Execute until all 18 digits are converted
            {
                for (tcodss = 0; ((wk_8types.ztbintop > ZCDECBS[j].ztbintop)
                                    || ((wk_8types.ztbintop == ZCDECBS[j].ztbintop)
                                        && (wk_8types.ztbinend >= ZCDECBS[j].ztbinend))); ++tcodss)    // Repeat subtraction until you reach zero
                {

                    if (wk_8types.ztbinend < ZCDECBS[j].ztbinend)       // If it is under flow
                    {
                        wk_8types.ztbinend = wk_8types.ztbinend + (ZCFFFFFF - ZCDECBS[j].ztbinend) + 1;
                        wk_8types.ztbintop = wk_8types.ztbintop - (ZCDECBS[j].ztbintop + 1);
                    }
                    else
                    {
                        wk_8types.ztbinend = wk_8types.ztbinend - ZCDECBS[j].ztbinend;
                        wk_8types.ztbintop = wk_8types.ztbintop - ZCDECBS[j].ztbintop;
                    }
                }
                wkareas[j] = (byte)(tcodss + 0x30);	// Conversion result storage
            }
            wkareas[18] = (byte)(wk_8types.ztbinend + 0x30);				// Data of remaining 1 digit

            tda2zd_act:	// Packing after setting data

            // Creating Packed Decimal TBCD
            ByteBlock.Set(wk_data, (byte)0, wk_data.Length);
            // Packing runs from the last digit backwards. Each pass puts wkareas[j] in the high
            // nibble of byte k and wkareas[j-1] in the low nibble of byte k-1, then the for step
            // moves j on. Starting at j 18 and k 9, the units digit lands in the high nibble of
            // byte 9, and the loop ends after wkareas[1] goes into the low nibble of byte 0;
            // wkareas[0] is not packed.
            j = ZCTBLIX;                    // Total number of digits
            k = (short)(wk_data.Length - 1);
            for (; j > 0; --j)
            {
                wk_data[k] = (byte)(wk_data[k] | ((wkareas[j] << 4) & 0xF0));
                --j;
                --k;
                wk_data[k] = (byte)(wkareas[j] & 0x0F);
            }

            // The low nibble of byte 9 is still zero here, so this writes the positive sign.
            wk_data[wk_data.Length - 1] |= ZCIDPLUS;		// Code part plus
        // The result is the last Digits/2+1 bytes of the 10-byte area. Example: Digits 4 takes
        // bytes 7 to 9, and because 4 is even the first of them has its high nibble cleared, which
        // leaves a zero pad in front of the four digits.
        DECPENC:

            ByteBlock.Copy(dst_data, idx_d, wk_data, 9 - twork_digit / 2,
                           twork_digit / 2 + 1);
            if ((twork_digit % 2) == 0)
            {
                dst_data[idx_d] = (byte)(dst_data[idx_d] & 0x0F);
            }
            // The negative sign is added only when the copied bytes differ from the positive-zero
            // tail of ZCMINID, so a negative value that rounds to zero stays positive. On the
            // saturated path the sign nibble is already 0x0D, and OR-ing again changes nothing.
            if (ByteBlock.Compare(dst_data, idx_d, ZCMINID, 9 - twork_digit / 2,
                                  twork_digit / 2 + 1) != 0)
            {
                if (Is_negative != false)
                {
                    dst_data[idx_d + (twork_digit / 2)] = (byte)(dst_data[idx_d + (twork_digit / 2)] | ZCIDMINS);
                }
            }

        th4end:
            return dst_data;
        }

        /// <summary>
        /// Convert Internal floating to binary data
        /// </summary>
        /// <param name="zadstInfo">Target data item attribute(Binary)</param>
        /// <param name="zadstSize">Target data item length(Binary)</param>
        /// <param name="zaretcod">Return code</param>
        /// <returns>Binary block converted from internal floating value to binary data</returns>
        internal byte[] ToBinary(NumericInfo zadstInfo, int zadstSize, out int zaretcod)
        {
            // Converts the stored float to a two's complement binary item of 2, 4, 8, 12 or 16
            // bytes, as Flag selects. Instead of jumps, Is_set (result already fixed) and Is_zero
            // skip the later stages. Special values saturate through SetBinaryMax; other values
            // are scaled, rounded, split into the two-, three- or four-word area and negated if
            // needed, and the low bytes of that area are returned.
            Byte[] nwork_dst = this.Data.Block;
            int nwork_idx = this.Data.Offset;
            // Source data item value information
            int nres_len = (int)(this.Info);

            // target data variables
            Byte[] dst_data = new Byte[zadstSize];    // Target data item buffer
            int idx_d = 0;                            // Target data item index value
            // Value information of target data
            Int16 twork_scale = zadstInfo.Scale;            // scale value
            SByte twork_digit = (SByte)zadstInfo.Digits;
            SByte twork_flag = (SByte)zadstInfo.Flag;       // binary type

            // Variables used for conversion
            Double dwork = ZCFLTZER;                    // Floating point value work area
            Double dworknum;                            // Absolute value before scaling
            Double tempdb;                              // Work area
            ztbin8tg wk_8types = new ztbin8tg(0u, 0);               // 2-word integer value work area
            ztbin12tg wk_12types = new ztbin12tg(0u, 0u, 0);        // 3-word integer value work area
            ztbin16tg fwork_16types = new ztbin16tg(0u, 0u, 0u, 0); // 4-word integer value work area
            // tbin_flag starts as the target flag and switches to ZCBIN16 when the value is too
            // wide for the target's own work area; the store step then takes the low bytes of the
            // four-word area.
            int tbin_flag;                              // Binary type of the work area holding the result
            bool Is_negative = false;                    // Sign flag
            bool Is_set = false;                         // Result value is already decided
            bool Is_zero = false;                        // Source value is zero

            zaretcod = 0;       // Initial value of return code
            tbin_flag = twork_flag;

            if (nres_len == ZCIFLEN4)   // When converting single-precision floating point from internal
            {
                // When conversion is disabled(maximum value of single-precision floating point)
                if (((nwork_dst[nwork_idx + 3] & 0x7F) == 0x7F)
                    && ((nwork_dst[nwork_idx + 2] & 0x80) == 0x80))
                {
                    // Infinity or NaN sets return code 16 and saturates at the all-nines value for
                    // Digits, which is negated further down if the sign bit is set.
                    zaretcod = ZCRSSTS;
                    if ((nwork_dst[nwork_idx + 3] & 0x80) == 0x80)
                    {
                        Is_negative = true;
                    }
                }
                if (zaretcod == ZCRSSTS)
                {
                    // Set the maximum value
                    SetBinaryMax(twork_flag, twork_digit, ref wk_8types, ref wk_12types, ref fwork_16types);
                    Is_set = true;
                }
                else if (((nwork_dst[nwork_idx + 3] | 0x80) == 0x80)
                    && ((nwork_dst[nwork_idx + 2] | 0x7F) == 0x7F)
                    && (((nwork_dst[nwork_idx + 2] & 0x7F) != 0x00)
                        || (nwork_dst[nwork_idx + 1] != 0x00)
                        || (nwork_dst[nwork_idx + 0] != 0x00)))
                {
                    // Denormalized numbers are treated as zero
                    dwork = ZCFLTZER;
                }
                else
                {
                    dwork = BitConverter.ToSingle(nwork_dst, nwork_idx);
                }
            }
            else			// When converting from double-precision(internal)
            {
                // When conversion is disabled(maximum value of double-precision floating point)
                if (((nwork_dst[nwork_idx + 7] & 0x7F) == 0x7F)
                    && ((nwork_dst[nwork_idx + 6] & 0xF0) == 0xF0))
                {
                    zaretcod = ZCRSSTS;
                    if ((nwork_dst[nwork_idx + 7] & 0x80) == 0x80)
                    {
                        Is_negative = true;
                    }
                }
                if (zaretcod == ZCRSSTS)
                {
                    // Set the maximum value
                    SetBinaryMax(twork_flag, twork_digit, ref wk_8types, ref wk_12types, ref fwork_16types);
                    Is_set = true;
                }
                else if (((nwork_dst[nwork_idx + 7] | 0x80) == 0x80)
                    && ((nwork_dst[nwork_idx + 6] | 0x0F) == 0x0F)
                    && (((nwork_dst[nwork_idx + 6] & 0x0F) != 0x00)
                        || (nwork_dst[nwork_idx + 5] != 0x00)
                        || (nwork_dst[nwork_idx + 4] != 0x00)
                        || (nwork_dst[nwork_idx + 3] != 0x00)
                        || (nwork_dst[nwork_idx + 2] != 0x00)
                        || (nwork_dst[nwork_idx + 1] != 0x00)
                        || (nwork_dst[nwork_idx + 0] != 0x00)))
                {
                    // Denormalized numbers are treated as zero
                    dwork = ZCFLTZER;
                }
                else
                {
                    dwork = BitConverter.ToDouble(nwork_dst, nwork_idx);
                }
            }

            // Zero, including negative zero, leaves every work area at zero, so zero bytes are
            // returned with return code 0.
            if (!Is_set)
            {
                // Get the absolute value of a floating point value
                if (dwork < ZCFLTZER)
                {
                    dwork = 0 - dwork;
                    Is_negative = true;
                }
                else if (dwork == ZCFLTZER)
                {
                    // The work areas already hold zero
                    Is_zero = true;
                }
            }

            if (!Is_set && !Is_zero)
            {
                dworknum = dwork;

                // Adjust scale values for binary data
                if (twork_scale > 0)
                {
                    dwork *= ZCFLTTBL[(Int32)twork_scale - 1];
                }
                else if (twork_scale < 0)
                {
                    dwork /= ZCFLTTBL[(Int32)(-twork_scale) - 1];
                }

                // Rounds 0.5, which is used when the decimal point position is cut off.
                dwork += ZCROUND;

                // The return code becomes 16 whenever the rounded value reaches 10^Digits.
                // Saturation happens only when the unscaled magnitude also reaches 10^18 for
                // widths up to 8 bytes, 10^28 for 12 or 10^38 for 16; below that, conversion
                // continues and keeps whatever low-order bits fit the target.
                if (dwork >= ZCFLTTBL[twork_digit - 1])     //9999.9 handling
                {
                    zaretcod = ZCRSSTS;
                    if (twork_flag <= ZCBIN8)
                    {
                        Is_set = (dworknum >= ZCFLTTBL[17]);
                    }
                    else if (twork_flag == ZCBIN12)
                    {
                        Is_set = (dworknum >= ZCFLTTBL[27]);
                    }
                    else if (twork_flag == ZCBIN16)
                    {
                        Is_set = (dworknum >= ZCFLTTBL[37]);
                    }
                    if (Is_set)
                    {
                        SetBinaryMax(twork_flag, twork_digit, ref wk_8types, ref wk_12types, ref fwork_16types);
                    }
                }
            }

            if (!Is_set && !Is_zero)
            {
                switch (twork_flag)
                {
                    case ZCBIN2:
                    case ZCBIN4:
                    case ZCBIN8:
                        // Two-word split for 2-, 4- and 8-byte targets; values from 2^63 up are
                        // handed on to the four-word path.
                        if (dwork >= ZC2XX32)
                        {
                            tempdb = dwork / ZC2XX32;
                            if (tempdb >= ZC2XX31) // Determines whether it overflows
                            {
                                tbin_flag = ZCBIN16;
                            }
                            else
                            {
                                wk_8types.ztbintop = (int)(tempdb);
                                tempdb = dwork - (wk_8types.ztbintop * ZC2XX32);
                                wk_8types.ztbinend = (uint)(tempdb);
                            }
                        }
                        else
                        {
                            wk_8types.ztbintop = 0x00000000;
                            wk_8types.ztbinend = (uint)(dwork);
                        }
                        break;
                    case ZCBIN12:
                        // Three-word split: the top word is the quotient by 2^64 and must stay
                        // below 2^31, and the middle and low words come from the remainder.
                        tempdb = dwork / ZC2XX64;
                        if (tempdb >= ZC2XX31) // Determines whether it overflows
                        {
                            tbin_flag = ZCBIN16;
                        }
                        else
                        {
                            wk_12types.ztbintop = (int)(tempdb);
                            dwork = dwork - (wk_12types.ztbintop * ZC2XX64);
                            tempdb = dwork / ZC2XX32;
                            wk_12types.ztbinmid = (uint)(tempdb);
                            tempdb = dwork - (wk_12types.ztbinmid * ZC2XX32);
                            wk_12types.ztbinend = (uint)(tempdb);
                        }
                        break;
                    default:
                        break;
                }

                // Four-word path for 16-byte targets and for narrower ones that overflowed their
                // own area. If the quotient by 2^96 still reaches 2^31, it saturates at the
                // all-nines value for Digits.
                if (tbin_flag == ZCBIN16)
                {
                    tempdb = dwork / ZC2XX96;
                    if (tempdb >= ZC2XX31) // Determines whether it overflows
                    {
                        fwork_16types.ztbintop = ZCDECMAX[twork_digit - 1].ztbintop;
                        fwork_16types.ztbinmid1 = ZCDECMAX[twork_digit - 1].ztbinmid1;
                        fwork_16types.ztbinmid2 = ZCDECMAX[twork_digit - 1].ztbinmid2;
                        fwork_16types.ztbinend = ZCDECMAX[twork_digit - 1].ztbinend;
                    }
                    else
                    {
                        fwork_16types.ztbintop = (Int32)(tempdb);
                        dwork = dwork - (fwork_16types.ztbintop * ZC2XX96);
                        tempdb = dwork / ZC2XX64;
                        fwork_16types.ztbinmid1 = (UInt32)(tempdb);
                        dwork = dwork - (fwork_16types.ztbinmid1 * ZC2XX64);
                        tempdb = dwork / ZC2XX32;
                        fwork_16types.ztbinmid2 = (UInt32)(tempdb);
                        tempdb = dwork - (fwork_16types.ztbinmid2 * ZC2XX32);
                        fwork_16types.ztbinend = (UInt32)(tempdb);
                    }
                }
            }

            // Two's complement of a negative value
            if (Is_negative)
            {
                // Negation by two's complement of the active work area: every word is inverted and
                // one is added, carrying into the next word when a lower word is all ones after
                // inversion. Example: 1235 in two words becomes top -1 and low 0xFFFFFB2D, which
                // is -1235.
                if (tbin_flag <= ZCBIN8)
                {
                    wk_8types.ztbintop = ~wk_8types.ztbintop;
                    wk_8types.ztbinend = ~wk_8types.ztbinend;
                    if (wk_8types.ztbinend == ZCFFFFFF)
                    {
                        ++wk_8types.ztbintop;
                    }
                    ++wk_8types.ztbinend;
                }
                else if (tbin_flag == ZCBIN12)
                {
                    wk_12types.ztbintop = ~wk_12types.ztbintop;
                    wk_12types.ztbinmid = ~wk_12types.ztbinmid;
                    wk_12types.ztbinend = ~wk_12types.ztbinend;
                    if (wk_12types.ztbinend == ZCFFFFFF)
                    {
                        if (wk_12types.ztbinmid == ZCFFFFFF)
                        {
                            ++wk_12types.ztbintop;
                        }
                        ++wk_12types.ztbinmid;
                    }
                    ++wk_12types.ztbinend;
                }
                else if (tbin_flag == ZCBIN16)
                {
                    fwork_16types.ztbintop = ~fwork_16types.ztbintop;
                    fwork_16types.ztbinmid1 = ~fwork_16types.ztbinmid1;
                    fwork_16types.ztbinmid2 = ~fwork_16types.ztbinmid2;
                    fwork_16types.ztbinend = ~fwork_16types.ztbinend;
                    if (fwork_16types.ztbinend == ZCFFFFFF)
                    {
                        if (fwork_16types.ztbinmid2 == ZCFFFFFF)
                        {
                            if (fwork_16types.ztbinmid1 == ZCFFFFFF)
                            {
                                ++fwork_16types.ztbintop;
                            }
                            ++fwork_16types.ztbinmid1;
                        }
                        ++fwork_16types.ztbinmid2;
                    }
                    ++fwork_16types.ztbinend;
                }
            }

            // Store the result in the target data
            switch (twork_flag)
            {
                // Each width writes only its own bytes: a short from the low word for 2 bytes, the
                // low word for 4, and GetBytes of the work area for 8, 12 or 16. When tbin_flag
                // was switched, the four-word area is used instead.
                case ZCBIN2:
                    if (tbin_flag == ZCBIN16)
                    {
                        wk_8types.ztbinend = fwork_16types.ztbinend;
                    }
                    ByteBlock.Copy(dst_data, idx_d, BitConverter.GetBytes((short)wk_8types.ztbinend), 0, 2);
                    break;
                case ZCBIN4:
                    if (tbin_flag == ZCBIN16)
                    {
                        ByteBlock.Copy(dst_data, idx_d, BitConverter.GetBytes(fwork_16types.ztbinend), 0, 4);
                    }
                    else
                    {
                        ByteBlock.Copy(dst_data, idx_d, BitConverter.GetBytes(wk_8types.ztbinend), 0, 4);
                    }
                    break;
                case ZCBIN8:
                    if (tbin_flag == ZCBIN16)
                    {
                        ByteBlock.Copy(dst_data, idx_d, fwork_16types.GetBytes(), 0, 8);
                    }
                    else
                    {
                        ByteBlock.Copy(dst_data, idx_d, wk_8types.GetBytes(), 0, 8);
                    }
                    break;
                case ZCBIN12:
                    if (tbin_flag == ZCBIN16)
                    {
                        ByteBlock.Copy(dst_data, idx_d, fwork_16types.GetBytes(), 0, 12);
                    }
                    else
                    {
                        ByteBlock.Copy(dst_data, idx_d, wk_12types.GetBytes(), 0, 12);
                    }
                    break;
                case ZCBIN16:
                    ByteBlock.Copy(dst_data, idx_d, fwork_16types.GetBytes(), 0, 16);
                    break;
                default:
                    break;
            }
            return dst_data;
        }

        /// <summary>
        /// Set the maximum value of the target digits into the work area of the binary type
        /// </summary>
        /// <param name="twork_flag">Binary type</param>
        /// <param name="twork_digit">Number of digits of the target data item</param>
        /// <param name="wk_8types">2-word integer value work area</param>
        /// <param name="wk_12types">3-word integer value work area</param>
        /// <param name="fwork_16types">4-word integer value work area</param>
        private static void SetBinaryMax(SByte twork_flag, SByte twork_digit,
                                         ref ztbin8tg wk_8types, ref ztbin12tg wk_12types, ref ztbin16tg fwork_16types)
        {
            // Loads the Digits-digit all-nines value from ZCDECMAX into the work area that matches
            // the flag, taking only as many low words as that area has. Example: Digits 10 with a
            // 4-byte flag gives top 2 and low 1410065407, which is 9999999999. Any other flag
            // loads nothing.
            if (twork_flag <= ZCBIN8)
            {
                wk_8types.ztbintop = (int)ZCDECMAX[twork_digit - 1].ztbinmid2;
                wk_8types.ztbinend = ZCDECMAX[twork_digit - 1].ztbinend;
            }
            else if (twork_flag == ZCBIN12)
            {
                wk_12types.ztbintop = (int)ZCDECMAX[twork_digit - 1].ztbinmid1;
                wk_12types.ztbinmid = ZCDECMAX[twork_digit - 1].ztbinmid2;
                wk_12types.ztbinend = ZCDECMAX[twork_digit - 1].ztbinend;
            }
            else if (twork_flag == ZCBIN16)
            {
                fwork_16types.ztbintop = ZCDECMAX[twork_digit - 1].ztbintop;
                fwork_16types.ztbinmid1 = ZCDECMAX[twork_digit - 1].ztbinmid1;
                fwork_16types.ztbinmid2 = ZCDECMAX[twork_digit - 1].ztbinmid2;
                fwork_16types.ztbinend = ZCDECMAX[twork_digit - 1].ztbinend;
            }
        }

        /// <summary>
        /// Convert Internal floating into 2-byte integer
        /// </summary>
        /// <param name="zadstInfo">Target data item attribute(Binary Int16)</param>
        /// <param name="zaretcod">Status code</param>
        /// <returns>Converted 2-byte integer</returns>
        internal Int16 ToInt16(NumericInfo zadstInfo, out int zaretcod)
        {
            // ToBinary writes as many bytes as zadstInfo.Flag selects into a 2-byte buffer, so the
            // flag needs to be ZCBIN2; the two bytes are then read back as a short.
            return BitConverter.ToInt16(this.ToBinary(zadstInfo, 2, out zaretcod), 0);
        }

        /// <summary>
        /// Convert Internal floating to 4-byte integer
        /// </summary>
        /// <param name="zadstInfo">Target data item attribute(Binary Int32)</param>
        /// <param name="zaretcod">Status code</param>
        /// <returns>Converted 4-byte integer</returns>
        internal Int32 ToInt32(NumericInfo zadstInfo, out int zaretcod)
        {
            // Same pattern with a 4-byte buffer, for which the flag needs to be ZCBIN4.
            return BitConverter.ToInt32(this.ToBinary(zadstInfo, ZCIFLEN4, out zaretcod), 0);
        }

        /// <summary>
        /// Convert Internal floating to 8-byte integer
        /// </summary>
        /// <param name="zadstInfo">Target data item attribute(Binary Int64)</param>
        /// <param name="zaretcod">Status code</param>
        /// <returns>Converted 8-byte integer</returns>
        internal Int64 ToInt64(NumericInfo zadstInfo, out int zaretcod)
        {
            // Same pattern with an 8-byte buffer, for which the flag needs to be ZCBIN8.
            return BitConverter.ToInt64(this.ToBinary(zadstInfo, ZCIFLEN8, out zaretcod), 0);
        }

        /// <summary>
        /// Convert internal floating point value to external floating point value
        /// </summary>
        /// <param name="zadstInfo">Target data item attribute</param>
        /// <param name="zadstSize">Target data item length</param>
        /// <param name="zaretcod">Status code</param>
        /// <returns>Binary block converted from internal floating value to external floating data</returns> 
        internal byte[] ToExternalFloating(NumericInfo zadstInfo, int zadstSize, out int zaretcod)
        {
            // Writes the stored float as external floating characters: sign, Digits mantissa
            // positions with an optional point, 'E', exponent sign and two exponent digits,
            // Digits+5 bytes in all. A nonzero value is normalized by powers of ten chosen from
            // its binary exponent into a 19-digit integer. That integer is rounded to the
            // positions the picture holds, and the decimal exponent follows from the digit count
            // and the shift applied. Special cases jump by label to a zero pattern, a pattern of
            // nines or a pattern of zeros.
            ztbin8tg wk_8types = new ztbin8tg(0u, 0);
            Byte[] nwork_dst = this.Data.Block;                              // Source data item pointer
            int nwork_idx = this.Data.Offset;                                // Source data item index
            // Source data item value information
            int nres_len = (int)(this.Info);

            // target data variables
            Byte[] dst_data = new Byte[zadstSize];    // Target data item buffer
            int idx_d = 0;                            // Target data item index value
            // Value information of target data
            Int16 twork_scale = zadstInfo.Scale;            // scale value
            SByte twork_digit = (SByte)zadstInfo.Digits;    // number of mantissa digits
            Byte tt_flag = zadstInfo.Flag;                  // editing flags
            // Variables used for conversion
            double dwork;                               // Floating point value work area
            Double tempdb;                              // Work area
            ztdbltg dwdcomtg;                           // Floating point type work area
            Int32 itemp = 0;						    // Digit value
            Int32 wk_data;                              // Exponent work area
            Int16 iwork_d;                              // Position of the first significant digit
            Int16 j;                                    // Work area
            Int16 k;                                    // Work area
            Int16 iwork;                                // Number of integer digits of the mantissa
            Int16 iexp = 0;                             // Decimal exponent of the scaling
            Int16 idigit;                               // Number of significant digits
            Int16 ilast;                                // End position of the digits
            Byte[] wkarea = new Byte[19]; // Digit work area
            Byte flg_m = 0;                            // Exponent sign flag
            Byte flg_s = 0;                            // Sign flag
            zaretcod = 0;
            wk_data = 0;
            // Exponent is negative
            Byte wk_have = 0;

            // The whole field starts as '0' characters with 'E' at Digits+1, so later steps only
            // write the sign, the point, the digits and the exponent.
            ByteBlock.Set(dst_data, idx_d, (byte)0x30, (int)(twork_digit + 5));
            dst_data[idx_d + twork_digit + 1] = 0x45;

            // Flag 0x80 means one mantissa position holds the point, so the integer digit count
            // iwork is Digits - Scale - 1 rather than Digits - Scale. Other flag bits used below:
            // 0x40 writes a space instead of '+' for a positive mantissa, 0x20 does the same for a
            // positive exponent, and 0x10 makes the point a comma.
            if ((tt_flag & 0x80) != 0)      // With decimal point
            {
                iwork = (Int16)(twork_digit - twork_scale - 1);
            }
            else
            {
                iwork = (Int16)(twork_digit - twork_scale);
            }

            if (nres_len == ZCIFLEN4)   // conversion of single precision value 
            {
                // Infinity or NaN sets return code 16 and jumps to the nines pattern, with '-' if
                // the sign bit is set.
                if (((nwork_dst[nwork_idx + 3] & 0x7F) == 0x7F)
                    && ((nwork_dst[nwork_idx + 2] & 0x80) == 0x80))
                {
                    zaretcod = ZCRSSTS;
                    if ((nwork_dst[nwork_idx + 3] & 0x80) == 0x80)
                    {
                        flg_s |= ZCMSFLG;
                    }
                }
                if (zaretcod == ZCRSSTS)
                {
                    goto tfwerr;
                }

                if (((nwork_dst[nwork_idx + 3] | 0x80) == 0x80) && ((nwork_dst[nwork_idx + 2] | 0x7F) == 0x7F))
                {
                    // Denormalized numbers are treated as zero
                    if (((nwork_dst[nwork_idx + 2] & 0x7F) != 0x00) || (nwork_dst[nwork_idx + 1] != 0x00) || (nwork_dst[nwork_idx + 0] != 0x00))
                    {
                        dwork = ZCFLTZER;
                        goto nxt;
                    }
                    // Exponent and fraction both zero, i.e. plus or minus zero, goes straight to
                    // the zero pattern; a denormal is first set to 0.0 and reaches the same
                    // pattern through nxt.
                    goto zerop;
                }

                dwork = BitConverter.ToSingle(nwork_dst, nwork_idx);
            }
            else			// Double-precision conversion
            {
                if (((nwork_dst[nwork_idx + 7] & 0x7F) == 0x7F) && ((nwork_dst[nwork_idx + 6] & 0xF0) == 0xF0))
                {
                    zaretcod = ZCRSSTS;
                    if ((nwork_dst[nwork_idx + 7] & 0x80) == 0x80)
                    {
                        flg_s |= ZCMSFLG;
                    }
                }

                if (zaretcod == ZCRSSTS)
                {
                    goto tfwerr;
                }

                if (((nwork_dst[nwork_idx + 7] | 0x80) == 0x80) && ((nwork_dst[nwork_idx + 6] | 0x0F) == 0x0F))
                {
                    // Denormalized numbers are treated as zero
                    if (((nwork_dst[nwork_idx + 6] & 0x0F) != 0x00) || (nwork_dst[nwork_idx + 5] != 0x00) || (nwork_dst[nwork_idx + 4] != 0x00)
                        || (nwork_dst[nwork_idx + 3] != 0x00) || (nwork_dst[nwork_idx + 2] != 0x00) || (nwork_dst[nwork_idx + 1] != 0x00)
                        || (nwork_dst[nwork_idx + 0] != 0x00))
                    {
                        dwork = ZCFLTZER;
                        goto nxt;
                    }
                    goto zerop;
                }
                dwork = BitConverter.ToDouble(nwork_dst, nwork_idx);
            }

        // A negative value is made positive and its sign is kept in flg_s; a zero takes the zero
        // pattern.
        nxt:
            if (dwork < ZCFLTZER)
            {
                dwork = 0 - dwork;
                flg_s |= ZCMSFLG;
            }
            else if (dwork == ZCFLTZER)
            {
                goto zerop;
            }

            goto cor1;

        // Zero pattern: all mantissa and exponent digits stay '0', and only the mantissa sign, the
        // point and a positive exponent sign are written; the return code stays 0.
        zerop:
            if ((tt_flag & 0x40) != 0)
            {
                dst_data[idx_d + 0] = 0x20;
            }
            else
            {
                dst_data[idx_d + 0] = 0x2B;
            }
            if ((tt_flag & 0x80) != 0)
            {
                if ((tt_flag & 0x10) != 0)
                {
                    dst_data[idx_d + iwork + 1] = 0x2C;
                }
                else
                {
                    dst_data[idx_d + iwork + 1] = 0x2E;
                }
            }
            if ((tt_flag & 0x20) != 0)
            {
                dst_data[idx_d + twork_digit + 2] = 0x20;
            }
            else
            {
                dst_data[idx_d + twork_digit + 2] = 0x2B;
            }
            goto nopr;

            // wk_data becomes the biased binary exponent of the magnitude and j its distance from
            // 1073, the exponent of 2^50. Below that exponent flg_m records that the value is
            // multiplied, so the decimal shift iexp counts as negative later.
            cor1:
            dwdcomtg.zsdblwrk = dwork;
            wk_data = (Int32)(dwdcomtg.zsbinwrk.ztbintop & ZC7FF000);
            wk_data >>= 20;
            if (wk_data < ZCX431)
            {
                j = (Int16)(ZCX431 - (wk_data));
                flg_m |= ZCFLAG;
            }
            else
            {
                j = (Int16)(wk_data - ZCX431);
            }

            // For a distance j the value is scaled by 10^ZCLOGTBL[(j-1) mod 50], plus 10^15 for
            // each further 50 binary powers, and iexp adds up the same powers. Example: 1234.0 has
            // biased exponent 1033, so j is 40; the value is multiplied by 10^12 to 1.234 x 10^15
            // and iexp becomes 12.
            if (j != 0)
            {
                k = (short)(j % 50);
                if (k == 0)
                {
                    k = 50;
                }
                --j;
                k = ZCLOGTBL[(Int32)(k) - 1];
                // Above 1076 the value is divided; otherwise it is multiplied. For exponents 1074
                // to 1076 the chosen power is 10^0, so the value is unchanged.
                if (wk_data > ZCX434)
                {
                    dwork /= ZCPWTTBL[(Int32)(k)];
                    for (; j >= 50; j -= 50)
                    {
                        dwork /= ZCPWTTBL[15];
                        iexp = (Int16)(iexp + ZCLOGTBL[49]);
                    }
                }
                else
                {
                    dwork *= ZCPWTTBL[(Int32)(k)];
                    for (; j >= 50; j -= 50)
                    {
                        dwork *= ZCPWTTBL[15];
                        iexp = (Int16)(iexp + ZCLOGTBL[49]);
                    }
                }
                iexp = (Int16)(iexp + ZCLOGTBL[(Int32)(j)]);
                dwdcomtg.zsdblwrk = dwork;
                wk_data = (Int32)(dwdcomtg.zsbinwrk.ztbintop & ZC7FF000);
                wk_data >>= 20;
                // Because the table under-estimates, the value can still be 2^54 or more. This
                // loop keeps dividing by 10^ZCLOGTBL[exponent - 1077] and moves iexp in the
                // direction flg_m gives, stopping once the exponent is 1076 or less or the chosen
                // power is 10^0. The shift by 20 in the for step finishes re-extracting the
                // exponent that is masked in the body.
                for (; wk_data > ZCX434; wk_data >>= 20)
                {
                    j = (Int16)(wk_data - ZCX434);
                    j--;
                    k = ZCLOGTBL[(Int32)(j)];
                    if (k == 0)
                    {
                        break;
                    }

                    dwork /= ZCPWTTBL[(Int32)(k)];
                    if ((flg_m & ZCFLAG) != 0)
                    {
                        iexp = (Int16)(iexp - ZCLOGTBL[(Int32)(j)]);
                    }
                    else
                    {
                        iexp = (Int16)(iexp + ZCLOGTBL[(Int32)(j)]);		
                    }
                    dwdcomtg.zsdblwrk = dwork;
                    wk_data = (Int32)(dwdcomtg.zsbinwrk.ztbintop & ZC7FF000);
                }
            }

            // After rounding, the value is split into two words; one that would need a top word of
            // 2^31 or more saturates at the largest two-word value.
            dwork += ZCROUND;
            if (dwork >= ZC2XX32)
            {
                tempdb = dwork / ZC2XX32;
                if (tempdb >= ZC2XX31) // Determines whether it overflows
                {
                    wk_8types.ztbintop = int.MaxValue;
                    wk_8types.ztbinend = ZCFFFFFF;
                }
                else
                {
                    wk_8types.ztbintop = (Int32)(tempdb);
                    dwork = dwork - (wk_8types.ztbintop * ZC2XX32);
                    wk_8types.ztbinend = (uint)(dwork);
                }
            }
            else
            {
                wk_8types.ztbintop = 0x00000000;
                wk_8types.ztbinend = (uint)(dwork);
            }

            // The same 18-step repeated subtraction as in the decimal conversions, giving 19 digit
            // characters with the units digit last.
            ByteBlock.Set(wkarea, (byte)0x30, wkarea.Length); // Zero fill
            for (j = 0; j < ZCTBLIX; ++j)	// Execute until all 18 digits are converted
            {
                for (itemp = 0;
                    (wk_8types.ztbintop > ZCDECBS[(Int16)j].ztbintop)
                    || ((wk_8types.ztbintop == ZCDECBS[j].ztbintop) && (wk_8types.ztbinend >= ZCDECBS[(Int16)j].ztbinend));
                    ++itemp)	// Until it reaches 0, repeat subtraction
                {
                    if (wk_8types.ztbinend < ZCDECBS[(Int16)j].ztbinend)	// If it is under flow
                    {
                        wk_8types.ztbinend = wk_8types.ztbinend + ((ZCFFFFFF - ZCDECBS[(Int16)j].ztbinend) + 1);
                        wk_8types.ztbintop = wk_8types.ztbintop - (ZCDECBS[(Int16)j].ztbintop + 1);
                    }
                    else
                    {
                        wk_8types.ztbinend = wk_8types.ztbinend - ZCDECBS[(Int16)j].ztbinend;
                        wk_8types.ztbintop = wk_8types.ztbintop - ZCDECBS[(Int16)j].ztbintop;
                    }
                }
                wkarea[j] = (byte)(itemp + 0x30);	// Conversion result storage
            }
            wkarea[18] = (byte)(wk_8types.ztbinend + 0x30);			// Data of remaining 1 digit

            // A digit string equal to ZCINIT0 takes the zero pattern; otherwise iwork_d finds the
            // first significant digit and idigit counts the significant digits.
            if (ByteBlock.Compare(wkarea, ZCINIT0, wkarea.Length) != 0) // When it's not 0
            {
                iwork_d = 0;
                for (; iwork_d <= 18 && wkarea[iwork_d] == 0x30; ++iwork_d)	// Check for leading zeros
                {
                }
                // Find the number(size) of data after removing leading 0s
                idigit = (Int16)(19 - iwork_d);

                // The decimal exponent is idigit - iwork, the shift from showing iwork integer
                // digits, plus iexp, or minus iexp when the value was multiplied. Example: 1234.0
                // gives 16 significant digits and iexp 12 with flg_m set; with Digits 4, Scale 0
                // and no point, iwork is 4 and the exponent is 16 - 4 - 12 = 0, so the field reads
                // +1234E+00.
                if ((flg_m & ZCFLAG) != 0)
                {
                    wk_data = idigit - iwork - iexp;
                }
                else
                {
                    wk_data = idigit - iwork + iexp;
                }

                // Mantissa sign: '-' for a negative value, otherwise a space or '+' as flag 0x40
                // selects.
                if ((flg_s & ZCMSFLG) != 0)
                {
                    dst_data[idx_d + 0] = 0x2D;
                }
                else if ((tt_flag & 0x40) != 0)
                {
                    dst_data[idx_d + 0] = 0x20;
                }
                else
                {
                    dst_data[idx_d + 0] = 0x2B;	
                }

                // When all significant digits fit in iwork + Scale positions they are copied as
                // they are; otherwise only iwork + Scale digits are kept, and the digit after them
                // decides rounding.
                if ((19 - iwork_d) <= (iwork + twork_scale))
                {
                    k = idigit;						// Number of digits - Number of leading zeros
                    ilast = 19;
                }
                else
                {
                    k = (Int16)(iwork + twork_scale);			// integer digits + scale
                    ilast = (Int16)(iwork_d + twork_scale);
                    // Rounding up turns trailing 9s of the kept digits into '0' and increments the
                    // first non-9. If the carry reaches the leading zero just before the first
                    // significant digit, that position becomes '1', iwork_d moves back one and the
                    // exponent grows by one. Example: keeping 3 digits of 9996 gives 000, then the
                    // carry makes 1000, of which 100 is copied with the exponent raised.
                    if (wkarea[iwork_d + iwork + twork_scale] >= 0x35)
                    {
                        // Round up the truncated digits
                        j = (Int16)(iwork_d + iwork + twork_scale - 1);
                        for (; j >= iwork_d && wkarea[j] == 0x39; j--)
                        {
                            wkarea[j] = 0x30;
                        }
                        // When the first significant digit is at position 0 and every kept digit
                        // is 9, the area is reset to a leading '1' followed by zeros and the
                        // exponent grows by one.
                        if (j == -1)
                        {
                            ByteBlock.Set(wkarea, (byte)0x30, wkarea.Length);
                            wkarea[0] = 0x31;
                            ++wk_data;
                        }
                        else
                        {
                            if (j + 1 == iwork_d)
                            {
                                --iwork_d;
                                ++wk_data;
                            }
                            ++wkarea[j];
                        }
                    }
                }

                // Without a point, k digits go straight after the sign byte.
                if ((tt_flag & 0x80) == 0)
                {
                    // If there is no decimal point
                    ByteBlock.Copy(dst_data, (idx_d + 1), wkarea, iwork_d, k);
                }
                else
                {
                    // If all digits fit in the integer part
                    if (idigit <= iwork)
                    {
                        // With a point and no more significant digits than integer positions, all
                        // of them go into the integer part left-aligned and the other positions
                        // stay '0'. Otherwise the integer part takes iwork digits and the fraction
                        // after the point takes k - iwork more, i.e. Scale digits.
                        ByteBlock.Copy(dst_data, (idx_d + 1), wkarea, iwork_d, idigit);
                    }
                    else if (iwork != 0)
                    {
                        // There is an integer part
                        ByteBlock.Copy(dst_data, (idx_d + 1), wkarea, iwork_d, iwork);
                        // scale is not 0
                        if (twork_scale != 0)
                        {
                            ByteBlock.Copy(dst_data, (idx_d + iwork + 2), wkarea, (iwork + iwork_d),
                            ((k + 2) - ((iwork + 3) - 1)));
                        }
                    }
                    else
                    {
                        // With no integer positions, the fraction starts right after the point at
                        // index 2 and takes Scale digits, or fewer when fewer significant digits
                        // remain.
                        if (twork_scale > (ilast - iwork_d))
                        {
                            ByteBlock.Copy(dst_data, (idx_d + 2), wkarea, iwork_d, (int)(ilast - iwork_d));
                        }
                        else
                        {
                            ByteBlock.Copy(dst_data, (idx_d + 2), wkarea, iwork_d, (int)(twork_scale));
                        }
                    }
                    // The point or comma goes right after the iwork integer positions, at index
                    // iwork + 1, matching where the digit copies left a gap.
                    if ((tt_flag & 0x10) != 0)
                    {
                        dst_data[idx_d + iwork + 1] = 0x2C;
                    }
                    else
                    {
                        dst_data[idx_d + iwork + 1] = 0x2E;
                    }
                }
                // A negative exponent writes '-' and keeps its magnitude, with wk_have set; a
                // positive one gets a space or '+' as flag 0x20 selects.
                if (wk_data < 0)
                {
                    dst_data[idx_d + twork_digit + 2] = 0x2D;
                    wk_data = 0 - wk_data;
                    wk_have = 1;
                }
                else
                {
                    if ((tt_flag & 0x20) != 0)
                    {
                        dst_data[idx_d + twork_digit + 2] = 0x20;
                    }
                    else
                    {
                        dst_data[idx_d + twork_digit + 2] = 0x2B;
                    }
                }

                // Two digits allow magnitudes up to 99. A larger negative exponent takes the
                // pattern of zeros and a larger positive one the pattern of nines; neither sets
                // the return code.
                if (wk_data > 99)
                {
                    if(wk_have == 1)
                    {
                        goto mwerr;
                    }
                    goto tfwerr;
                }
                else
                {
                    // The exponent magnitude goes out as two digit characters. Example: -7 is
                    // written as '-', '0', '7'.
                    dst_data[idx_d + twork_digit + 3] = (byte)((wk_data / 10) + 0x30);
                    dst_data[idx_d + twork_digit + 4] = (byte)((wk_data % 10) + 0x30);
                }

            }
            else
            {
                goto zerop;
            }

            goto nopr;

            // Nines pattern: every mantissa position becomes '9' and the point is then written
            // over its position, followed by exponent 99 under a positive exponent sign; the
            // mantissa sign still follows the value.
            tfwerr:
            if ((flg_s & ZCMSFLG) != 0)
            {
                dst_data[idx_d + 0] = 0x2D;/* negative */
            }
            else if ((tt_flag & 0x40) != 0)
            {
                dst_data[idx_d + 0] = 0x20;
            }
            else
            {
                dst_data[idx_d + 0] = 0x2B;
            }
            ByteBlock.Set(dst_data,idx_d+1, (byte)0x39, (int)(twork_digit));

            if ((tt_flag & 0x80) != 0)
            {
                if ((tt_flag & 0x10) != 0)
                {
                    dst_data[idx_d + iwork + 1] = 0x2C;
                }
                else
                {
                    dst_data[idx_d + iwork + 1] = 0x2E;
                }
            }

            if ((tt_flag & 0x20) != 0)
            {
                dst_data[idx_d + twork_digit + 2] = 0x20;
            }
            else
            {
                dst_data[idx_d + twork_digit + 2] = 0x2B;
            }

            dst_data[idx_d + twork_digit + 3] = 0x39;
            dst_data[idx_d + twork_digit + 4] = 0x39;
            goto nopr;

        // Zeros pattern: mantissa and exponent become zeros under a positive exponent sign, while
        // the mantissa sign still follows the value.
        mwerr:
            if ((flg_s & ZCMSFLG) != 0)
            {
                dst_data[idx_d + 0] = 0x2D;
            }
            else if ((tt_flag & 0x40) != 0)
            {
                dst_data[idx_d + 0] = 0x20;
            }
            else
            {
                dst_data[idx_d + 0] = 0x2B;
            }
      
            ByteBlock.Set(dst_data, (idx_d+1), (byte)0x30, (int)(twork_digit));

            if ((tt_flag & 0x80) != 0)
            {
                if ((tt_flag & 0x10) != 0)
                {
                    dst_data[idx_d + iwork + 1] = 0x2C;
                }
                else
                {
                    dst_data[idx_d + iwork + 1] = 0x2E;
                }
            }

            if ((tt_flag & 0x20) != 0)
            {
                dst_data[idx_d + twork_digit + 2] = 0x20;
            }
            else
            {
                dst_data[idx_d + twork_digit + 2] = 0x2B;
            }

            dst_data[idx_d + twork_digit + 3] = 0x30;
            dst_data[idx_d + twork_digit + 4] = 0x30;

        nopr:
            return dst_data;
        }

        /// <summary>
        /// Convert internal floating point value to float
        /// </summary>
        /// <returns>Converted float value</returns>
        internal Single ToSingle(NumericInfo zadstInfo)
        {
            // A 4-byte item is read directly and an 8-byte one narrowed from double; any other
            // length returns 0.
            Single swork = (Single)0.0;
            if ((int)this.Info == ZCIFLEN4)
            {
                swork = BitConverter.ToSingle(this.Data.Block, this.Data.Offset);
            }
            else if ((int)this.Info == ZCIFLEN8)
            {
                swork = (Single)BitConverter.ToDouble(this.Data.Block, this.Data.Offset);
            }
            return swork;
        }

        /// <summary>
        /// Convert internal floating point value to double
        /// </summary>
        /// <returns>Converted double value</returns>
        internal Double ToDouble(NumericInfo zadstInfo)
        {
            // Widening a stored single to double is exact, an 8-byte item is returned as stored,
            // and any other length returns 0.0.
            Double dwork = (Double)0.0;
            if ((int)this.Info == ZCIFLEN4)
            {
                dwork = BitConverter.ToSingle(this.Data.Block, this.Data.Offset);
            }
            else if ((int)this.Info == ZCIFLEN8)
            {
                dwork = BitConverter.ToDouble(this.Data.Block, this.Data.Offset);
            }
            return dwork;
        }

    }
}
