namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    using System;
    using System.Configuration;
    using System.Globalization;
    using Pelvitia.COBOL.Configuration;

    /// <summary>
    /// Reads the runtime key of the installation from the productInformation section of the
    /// configuration: the install element whose version is this runtime's Major.Minor.Build
    /// (for example "1.0.0") and its setting "RuntimeKey". The licence check in EnvironmentState
    /// interprets the key.
    /// </summary>
    internal static class InstallInfoReader
    {
        private const string ZCKEYNAME = "RuntimeKey";

        private static readonly string[] ZCDATEFORMATS = { "yyyyMMdd", "yyyy-MM-dd", "yyyy/MM/dd" };

        /// <summary>
        /// The installed key, or null when none is installed. A configuration that cannot be read
        /// throws, which the licence check reports as CONFIG-ERROR.
        /// </summary>
        internal static string ReadRuntimeKey()
        {
            Version zaver = typeof(InstallInfoReader).Assembly.GetName().Version;
            KeyValueConfigurationCollection zaset = ConfigurationService.GetInstallInformation(zaver.ToString(3));
            if (zaset == null)
            {
                return null;
            }
            KeyValueConfigurationElement zaelm = zaset[ZCKEYNAME];
            if (zaelm == null || zaelm.Value.Length == 0)
            {
                return null;
            }
            return zaelm.Value;
        }

        /// <summary>
        /// The expiry date field of the key: yyyyMMdd, yyyy-MM-dd or yyyy/MM/dd. Anything else
        /// throws FormatException.
        /// </summary>
        internal static DateTime ParseDate(string zadate)
        {
            return DateTime.ParseExact(zadate.Trim(), ZCDATEFORMATS, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }
    }
}
