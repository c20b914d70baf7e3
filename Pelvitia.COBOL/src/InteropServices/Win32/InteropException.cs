using System;
using System.Runtime.Serialization;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// The base class for all exceptions thrown on encoding
    /// conversion peformed in Interopservices.Win32.dll.
    /// </summary>
    [Serializable]
    public class InteropException :
              System.Exception
    {
        /// <summary>
        /// Base type for this library's exceptions, so callers can catch every interop failure with
        /// one catch clause.
        /// </summary>
        public InteropException()
            : base()
        {
        }

        public InteropException(String message)
            : base(message)
        {
        }

        public InteropException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor; subclasses chain to it.
        /// </summary>
        public InteropException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
