using System;
using System.Runtime.Serialization;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// The converted text does not fit the data area for its usage.
    /// For example, this exception would be thrown if
    /// converted lengh is greater than 9 while its usage is DISPLAY.
    /// </summary>
    [Serializable]
    public class TextOverflowException :
              InteropException
    {
        /// <summary>
        /// Thrown when converted text is longer than the data area allows.
        /// </summary>
        public TextOverflowException()
            : base()
        {
        }

        public TextOverflowException(String message)
            : base(message)
        {
        }

        public TextOverflowException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor, required for the Serializable attribute to work.
        /// </summary>
        public TextOverflowException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
