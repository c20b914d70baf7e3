using System;

namespace Pelvitia.COBOL.Runtime.IO.ExternalFileHandler
{
    /// <summary>
    /// Type information of key component.
    /// </summary>
    [Flags]
    public enum KeyComponentType : ushort
    {
        //Types
        /// <summary>
        /// True when numeric type, false for alphanumeric
        /// USAGE
        /// Alphanumeric :DISPLAY
        /// DISPLAY-1    :NONDISPLAY
        /// Numeric      :BINARY
        ///              :COMP-5
        ///              :PACKED-DECIMAL
        /// </summary>
        Numeric = 0x80,
        /// <summary>
        /// True when the numeric type is signed type
        /// </summary>
        Signed = 0x40,
        /// <summary>
        /// True when its USAGE type is NONDISPLAY
        /// </summary>
        NonDisplay = 0x20,

        //Numeric only
        /// <summary>
        /// True when its USAGE type is BINARY
        /// </summary>
        Binary = 0x00,   //default
        /// <summary>
        /// True when its USAGE type is PACKED-DECIMAL
        /// </summary>
        PackedDecimal = 0x01,
        /// <summary>
        /// True when its USAGE type is COMP-5
        /// </summary>
        Comp5 = 0x03,

        //Numeric alphabetic only with SIGN IS SEPARATE
        /// <summary>
        /// True when its SIGN attribute is TRAILING
        /// </summary>
        Trailing = 0x00, //default
        /// <summary>
        /// True when its SIGN attribute is TRAILING SEPARATE
        /// </summary>
        TrailingSeparate = 0x01,
        /// <summary>
        /// True when its SIGN attribute is LEADING
        /// </summary>
        Leading = 0x02,
        /// <summary>
        /// True when its SIGN attribute is LEADING SEPARATE
        /// </summary>
        LeadingSeparate = 0x03,

        //Comparison of the key component (upper byte, so it never meets the bits above)
        /// <summary>
        /// True when the component is compared by the rules of the locale
        /// (bit 0x80 of the key component's flags)
        /// </summary>
        LocaleSensitive = 0x0100,
        /// <summary>
        /// Key component attribute 0x01
        /// </summary>
        TruncateAndIgnore = 0x0200,
        /// <summary>
        /// Key component attribute 0x02
        /// </summary>
        TruncateAndIgnoreUpper = 0x0400,
        /// <summary>
        /// Key component attribute 0x08
        /// </summary>
        FoldToUppercase = 0x0800,
        /// <summary>
        /// Key component attribute 0x0C
        /// </summary>
        BinaryData = 0x1000,

        //LocaleSensitive BinaryData only
        /// <summary>
        /// Neither bit 0x20 nor bit 0x40 of the key component's flags
        /// </summary>
        ArithmeticDefault = 0x2000,
        /// <summary>
        /// Bit 0x20 of the key component's flags
        /// </summary>
        ArithmeticARBU = 0x4000,
        /// <summary>
        /// Bit 0x40 of the key component's flags
        /// </summary>
        ArithmeticARBB = 0x8000,
        /// <summary>
        /// Both bits 0x20 and 0x40 of the key component's flags
        /// </summary>
        ArithmeticARBITRARY = ArithmeticARBU | ArithmeticARBB,
    };
}
