namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// RuntimeEncodingMode specifies encoding.
    /// </summary>
    public enum RuntimeEncodingMode
    {
        /// <summary>
        /// The Encoding with CultureInfo.CurrentCulture.TextInfo.ANSICodePage.
        /// Raise an error if any unrecognized char exists.
        /// </summary>
        ACP,
        /// <summary>
        /// Signed 16-bit code units of UTF-16, with LE byte order.
        /// </summary>
        Unicode,
        /// <summary>
        /// An alias sharing Unicode's value; switching on both as separate cases does not compile.
        /// </summary>
        UnicodeLE = Unicode,
        /// <summary>
        /// The data pointed to by the argument are assumed Unicode and do not
        /// contain any alignment characters. Because the runtime cannot calculate
        /// the length of the [CHARTYPE UNICODE] data, it assumes the length is
        /// equal to the length specified in the calling program.
        /// </summary>
        UnicodeZenkakuPadding,
        /// <summary>
        /// UnicodeZenkakuPadding with LE byte order
        /// </summary>
        UnicodeLEZenkakuPadding = UnicodeZenkakuPadding,
        /// <summary>
        /// Triple-sized platform native character data.
        /// </summary>
        ACPTripleSized,
        /// <summary>
        /// Signed 16-bit code units of UTF-16, with BE byte order.
        /// </summary>
        UnicodeBE,
        /// <summary>
        /// UnicodeZenkakuPadding with BE byte order.
        /// </summary>
        UnicodeBEZenkakuPadding,
    }
}
