using System;

namespace Pelvitia.COBOL.Runtime.IO.ExternalFileHandler
{
    /// <summary>
    /// Type information of key component.
    /// </summary>
    [Flags]
    public enum KeyComponentType : byte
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
    };
}
