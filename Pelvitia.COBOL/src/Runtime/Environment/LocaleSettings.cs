namespace Pelvitia.COBOL.Runtime.Environment
{
    using System;
    using Pelvitia.COBOL.Runtime.ProgramControl;

    /// <summary>
    /// Culture and encoding names for the runtime, read once from the environment settings
    /// (configuration first, then the process environment): @CBR_RUNTIME_CULTURE (for example
    /// "ja-JP") and @CBR_RUNTIME_ENCODING (for example "shift_jis"). Null when not set; a
    /// setting that cannot be read counts as not set.
    /// </summary>
    internal static class LocaleSettings
    {
        private const string ZCCULTURE = "@CBR_RUNTIME_CULTURE";
        private const string ZCENCODING = "@CBR_RUNTIME_ENCODING";

        internal static readonly string CultureString;
        internal static readonly string EncodingString;

        static LocaleSettings()
        {
            CultureString = yRead(ZCCULTURE);
            EncodingString = yRead(ZCENCODING);
        }

        private static string yRead(string zaname)
        {
            try
            {
                return COBOLEnvironment.yGetValue(zaname);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
