/*
 * Three sealed exception types derived from ApplicationException. One wraps another exception and
 * reuses its message, keeping that exception as the inner exception. The other two carry fixed
 * messages and no inner exception.
 */
using System;

using Pelvitia.COBOL.Interfaces;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    public sealed class SQLAdonetExtensionDataProviderException : System.ApplicationException
    {
        /// <summary>
        /// zaException must be non-null, because its Message is read in the base constructor call
        /// before the new exception exists.
        /// </summary>
        public SQLAdonetExtensionDataProviderException(Exception zaException)
            : base(zaException.Message, zaException)
        {
        }
    }

    public sealed class SQLAdonetExtensionInvalidProviderNameException : System.ApplicationException
    {
        public SQLAdonetExtensionInvalidProviderNameException()
            : base("Invalid Provider Name")
        {
        }
    }

    public sealed class SQLAdonetExtensionsNotFoundDataProvideException : System.ApplicationException
    {
        public SQLAdonetExtensionsNotFoundDataProvideException()
            : base("Not found Data Provider Extensions")
        {
        }
    }
}
