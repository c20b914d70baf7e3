using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// The marshaler that passes Unicode string data items through
    /// without conversion.
    /// </summary>
    public sealed class COBOLDataUnicodeMarshaler : COBOLDataThroughMarshaler
    {
        /// <summary>
        /// Needed for Win32 DLL call maeshaling.
        /// </summary>
        public static ICustomMarshaler GetInstance(string cookie)
        {
            // Hands out the through marshaler's singleton, so Unicode items are pinned and passed
            // with no conversion.
            return COBOLDataThroughMarshaler.GetInstance(cookie);
        }
    }
}
