/*
 * Picks the text encoding for the runtime once, when the type is first used. A configured encoding
 * name wins; failing that, the ANSI code page of the configured culture; failing that, the current
 * thread's culture. ConfigSetting records whether the choice came from configuration.
 */
using System;
using System.Text;
using System.Threading;

namespace Pelvitia.COBOL.Runtime.Environment
{
    /// <summary>
    /// This class is used internally to determine what encoding to use.
    /// </summary>
    public static class Encoding
    {
        private static readonly System.Text.Encoding RuntimeEncoding;
        private static readonly bool ConfigSetting;

        /// <summary>
        /// When nothing was configured, each read looks at the calling thread's culture again, so
        /// threads with different cultures can get different encodings.
        /// </summary>
        public static System.Text.Encoding Default
        {
            get
            {
                if (ConfigSetting)
                {
                    return RuntimeEncoding;
                }

                return System.Text.Encoding.GetEncoding(Thread.CurrentThread.CurrentCulture.TextInfo.ANSICodePage);
            }
        }

        static Encoding()
        {
            try
            {
                if ((LocaleSettings.EncodingString != null) && ("" != LocaleSettings.EncodingString))
                {
                    RuntimeEncoding = System.Text.Encoding.GetEncoding(LocaleSettings.EncodingString);
                    ConfigSetting = true;
                    // Returning here skips the culture step, so a valid encoding name beats a
                    // configured culture.
                    return;
                }
            }
            catch (Exception)
            {
                // Agnostic to errors - continue
            }
            // Reached when no encoding name is set or it could not be resolved.
            try
            {
                if (Culture.ConfigSetting)
                {
                    RuntimeEncoding = System.Text.Encoding.GetEncoding(Culture.CultureInfo.TextInfo.ANSICodePage);
                    ConfigSetting = true;
                }
                else
                {
                    RuntimeEncoding = System.Text.Encoding.GetEncoding(Thread.CurrentThread.CurrentCulture.TextInfo.ANSICodePage);
                    ConfigSetting = false;
                }
            }
            catch (Exception)
            {
                RuntimeEncoding = System.Text.Encoding.GetEncoding(Thread.CurrentThread.CurrentCulture.TextInfo.ANSICodePage);
                ConfigSetting = false;
            }
        }

    }
}
