using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// Converts Unicode string of <see cref="COBOLData"/> to
    /// local code page, keeping byte-length of the data.
    /// </summary>
    public sealed class COBOLDataACPTripleSizedMarshaler : COBOLDataEncodingMarshaler
    {
        /// <summary>
        /// Same conversion as the ACP marshaler, but the native area is sized by the triple-sized
        /// encoding set.
        /// </summary>
        private COBOLDataACPTripleSizedMarshaler(string cookie)
            : base(cookie,
            COBOLDataEncodingSet.UTF8_UCS2,
            COBOLDataEncodingSet.ACPTripleSized_ACPZenkakuPadding)
        { }

        /// <summary>
        /// Needed for Win32 DLL call maeshaling.
        /// </summary>
        public static ICustomMarshaler GetInstance(string cookie)
        {
            // Each call to GetInstance builds a new instance.
            return new COBOLDataACPTripleSizedMarshaler(cookie);
        }
    }
}
