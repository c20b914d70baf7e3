using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// The marshaler that converts Unicode string data item into
    /// the code page for user-specified AP language.
    /// </summary>
    public sealed class COBOLDataACPMarshaler : COBOLDataEncodingMarshaler
    {
        /// <summary>
        /// Converts between UTF-8 managed data and the ANSI code page with zenkaku padding.
        /// </summary>
        private COBOLDataACPMarshaler(string cookie)
            : base(cookie,
            COBOLDataEncodingSet.UTF8_UCS2,
            COBOLDataEncodingSet.ACP_ACPZenkakuPadding)
        { }

        /// <summary>
        /// Needed for Win32 DLL call maeshaling.
        /// </summary>
        public static ICustomMarshaler GetInstance(string cookie)
        {
            // A new instance per call, unlike the through marshaler, so instances share only the
            // static table.
            return new COBOLDataACPMarshaler(cookie);
        }
    }
}
