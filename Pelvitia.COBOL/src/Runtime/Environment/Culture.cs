using System;
using System.Globalization;
using System.Threading;

namespace Pelvitia.COBOL.Runtime.Environment
{
    /// <summary>
    /// This class is used internally to determine if a specific culture should be used and to return it.
    /// </summary>
    public static class Culture
    {
        /// <summary>
        /// Set once in the static constructor; null whenever ConfigSetting is false.
        /// </summary>
        private static readonly CultureInfo RuntimeCultureInfo;
        public  static readonly bool       ConfigSetting;

        /// <summary>
        /// This property returns a CultureInfo object that represents the culture that should be used by the COBOL runtime.
        /// </summary>
        public static CultureInfo CultureInfo
        {
            get
            {
                // Without a valid configured culture, the culture of the calling thread is used,
                // so the result can differ between threads.
                if (ConfigSetting)
                {
                    return RuntimeCultureInfo;
                }

                return Thread.CurrentThread.CurrentCulture;
            }
        }

        static Culture()
        {
            try
            {
                // Null or empty configuration means no fixed culture; an unknown name makes
                // GetCultureInfo throw, which is caught below with the same result.
                if ((LocaleSettings.CultureString != null) && ("" != LocaleSettings.CultureString))
                {
                    RuntimeCultureInfo = CultureInfo.GetCultureInfo(LocaleSettings.CultureString);
                    ConfigSetting = true;
                }
                else
                {
                    RuntimeCultureInfo = null;
                    ConfigSetting = false;
                    
                }
            }
            catch (Exception)
            {
                RuntimeCultureInfo = null;
                ConfigSetting = false;
            }
        }

    }
}
