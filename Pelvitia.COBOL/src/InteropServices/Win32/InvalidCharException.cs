/*
 * Exception type, derived from InteropException, for characters that encoding conversion cannot
 * handle. Each constructor only passes its arguments to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// Raised by encoding conversion.
    /// </summary>
    [Serializable]
    public class InvalidCharException :
              InteropException
    {
        public InvalidCharException()
            : base()
        {
        }

        public InvalidCharException(String message)
            : base(message)
        {
        }

        public InvalidCharException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used when a serialized instance is read back.
        /// </summary>
        public InvalidCharException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
