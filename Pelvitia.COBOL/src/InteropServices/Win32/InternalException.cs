using System;
using System.Runtime.Serialization;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// This exception is not expected.
    /// This may indicate that there is an implementation bug.
    /// </summary>
    [Serializable]
    public class InternalException :
              InteropException
    {
        /// <summary>
        /// Thrown for states the code treats as impossible, such as a wrong value type in the
        /// pinned handle table.
        /// </summary>
        public InternalException()
            : base()
        {
        }

        public InternalException(String message)
            : base(message)
        {
        }

        public InternalException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Needed so the Serializable exception can be rebuilt when crossing an AppDomain boundary.
        /// </summary>
        public InternalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
