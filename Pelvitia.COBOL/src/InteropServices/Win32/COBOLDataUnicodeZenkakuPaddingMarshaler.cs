using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// The marshaler for Unicode string data items with zenkaku padding.
    /// </summary>
    public sealed class COBOLDataUnicodeZenkakuPaddingMarshaler : COBOLDataEncodingMarshaler
    {
        /// <summary>
        /// Unicode on both sides; only the padding is applied.
        /// </summary>
        private COBOLDataUnicodeZenkakuPaddingMarshaler(string cookie)
            : base(cookie,
            COBOLDataEncodingSet.UTF8_UCS2,
            COBOLDataEncodingSet.UTF8_UCS2ZenkakuPadding)
        { }

        /// <summary>
        /// Needed for Win32 DLL call maeshaling.
        /// </summary>
        public static ICustomMarshaler GetInstance(string cookie)
        {
            // Each call to GetInstance builds a new instance.
            return new COBOLDataUnicodeZenkakuPaddingMarshaler(cookie);
        }
    }
}
