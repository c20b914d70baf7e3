namespace Pelvitia.COBOL.Tools.Configuration
{
    using System;

    /// <summary>
    /// Thrown for an argument error; CBRToConfig then shows its usage
    /// </summary>
    internal sealed class UsageException : Exception
    {
    }
}
