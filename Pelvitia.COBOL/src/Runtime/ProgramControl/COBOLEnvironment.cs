namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    using System;
    using System.Collections.Specialized;
    using System.Configuration;
    using Pelvitia.COBOL.Configuration;
    using Pelvitia.COBOL.Tools.Configuration;

    /// <summary>
    /// Runtime environment variables. A name is looked up in the environmentSettings of the
    /// configuration (ConfigurationService), then in the process environment. InitCOBOLEnvironment
    /// registers the configured values in the process environment once per process; from then on
    /// the process environment alone is read, so a value set by DISPLAY UPON ENVIRONMENT-VALUE is
    /// seen by every later lookup. Lookups work before the initialization too (the PCB constructor
    /// reads @CBR_RUNTIME_LOCK while Management's static constructor runs).
    /// </summary>
    public sealed class COBOLEnvironment
    {
        /// <summary>
        /// Lookup code bit: the value names a file; blanks around it are removed and an empty
        /// value counts as not set.
        /// </summary>
        private const uint ZCFILE = 0x01;

        /* JMP1GPPS results */
        private const int ZCPPINV = -1;     // no file, section or key given
        private const int ZCPPNOSC = -2;    // section not found
        private const int ZCPPNOFL = -3;    // file cannot be read
        private const int ZCPPNOKY = -4;    // key not found

        private COBOLEnvironment()
        {
        }

        /// <summary>
        /// Returns the value of environment variable zaname, or null when it is not set or cannot
        /// be read. Trailing blanks and NULs of the name (a padded DD name) are ignored.
        /// </summary>
        public static string JMP1GENV(PCB zapcb, string zaname, uint zacode = 0)
        {
            Exception zaexcp;
            return JMP1GENV(zapcb, zaname, zacode, out zaexcp);
        }

        /// <summary>
        /// Same as JMP1GENV, handing back the exception of a failed read.
        /// </summary>
        public static string JMP1GENV(PCB zapcb, string zaname, uint zacode, out Exception zaexcp)
        {
            zaexcp = null;
            string zakey = yTrimName(zaname);
            if (zakey == null)
            {
                return null;
            }
            string zavalue;
            try
            {
                if (zapcb != null && zapcb.PCBBEVLG)
                {
                    zavalue = System.Environment.GetEnvironmentVariable(zakey);
                }
                else
                {
                    zavalue = yGetValue(zakey);
                }
            }
            catch (Exception e)
            {
                zaexcp = e;
                return null;
            }
            return yAdjustValue(zavalue, zacode);
        }

        /// <summary>
        /// Returns the entrySettings value for program zaentry (the file or assembly that holds
        /// it), or null when none is configured.
        /// </summary>
        public static string JMP1GENT(PCB zapcb, string zaentry, uint zacode)
        {
            string zakey = yTrimName(zaentry);
            if (zakey == null)
            {
                return null;
            }
            try
            {
                EntryKeyValueElementCollection zaents = ConfigurationService.GetEntrySettings();
                if (zaents == null)
                {
                    return null;
                }
                EntryKeyValueElement zaelm = zaents[zakey];
                if (zaelm == null)
                {
                    return null;
                }
                return yAdjustValue(zaelm.Value, zacode);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads key zakey of section [zasection] from the profile (INI) file zafile. Section and
        /// key names are compared without case and the value is stripped of surrounding blanks.
        /// Returns the length of the value, -1 when an argument is missing, -2 when the section is
        /// missing, -3 when the file cannot be read and -4 when the key is missing. Every caller
        /// passes zachkflg 3 (section and key optional), so a missing item only gives the negative
        /// result.
        /// </summary>
        public static int JMP1GPPS(PCB zapcb, string zasection, string zakey, out string zavalue,
                                   string zafile, uint zachkflg)
        {
            zavalue = null;
            if (string.IsNullOrEmpty(zafile) || zasection == null || zakey == null)
            {
                return ZCPPINV;
            }
            PrivateProfile zaprof = new PrivateProfile(false, false);
            try
            {
                zaprof.Open(zafile);
            }
            catch
            {
                return ZCPPNOFL;
            }
            if (!zaprof.Contains(zasection))
            {
                return ZCPPNOSC;
            }
            NameValueCollection zacol = zaprof[zasection];
            string zaval = zacol[zakey];
            if (zaval == null)
            {
                return ZCPPNOKY;
            }
            zavalue = zaval.Trim();
            return zavalue.Length;
        }

        /// <summary>
        /// Registers the environmentSettings of the configuration in the process environment (a
        /// configured value replaces one inherited from the parent process) and marks the
        /// registration done in PCBBEVLG. A configuration that cannot be read leaves PCBBEVLG off,
        /// so lookups keep reading the configuration first.
        /// </summary>
        public static void InitCOBOLEnvironment(PCB zapcb)
        {
            KeyValueConfigurationCollection zaset;
            try
            {
                zaset = ConfigurationService.GetEnvironmentSettings();
            }
            catch
            {
                return;
            }
            if (zaset != null)
            {
                foreach (KeyValueConfigurationElement zaelm in zaset)
                {
                    try
                    {
                        System.Environment.SetEnvironmentVariable(zaelm.Key, zaelm.Value);
                    }
                    catch
                    {
                        // A name the process environment refuses stays readable only before
                        // the registration; it is skipped here.
                    }
                }
            }
            zapcb.PCBBEVLG = true;
        }

        /// <summary>
        /// ACCEPT FROM ENVIRONMENT-VALUE: the value of the variable named by the last DISPLAY UPON
        /// ENVIRONMENT-NAME, or null (with the exception of a failed read) when there is none.
        /// </summary>
        public static string GetEnvironmentValue(RCB zarcb, string zaname, out Exception zaexcp)
        {
            return JMP1GENV(zarcb.RCBWPCBA, zaname, 0, out zaexcp);
        }

        /// <summary>
        /// DISPLAY UPON ENVIRONMENT-VALUE: sets the variable in the process environment. Returns 0,
        /// or -1 with the exception when no name was given or the environment refuses it.
        /// </summary>
        internal static int SetEnvironmentValue(RCB zarcb, string zaname, string zavalue, out Exception zaexcp)
        {
            zaexcp = null;
            string zakey = yTrimName(zaname);
            if (zakey == null)
            {
                return -1;
            }
            try
            {
                System.Environment.SetEnvironmentVariable(zakey, zavalue);
            }
            catch (Exception e)
            {
                zaexcp = e;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// ACCEPT FROM ARGUMENT-VALUE: command-line argument zaindex (1 is the first argument
        /// after the program) of the command line JMP1OPAL kept, or null when there is no such
        /// argument (with the exception when the command line could not be read).
        /// </summary>
        public static string GetArgumentValue(RCB zarcb, uint zaindex, out Exception zaexcp)
        {
            PCB zapcb = zarcb.RCBWPCBA;
            string[] zaargs = zapcb.PCBWCMDL;
            zaexcp = zapcb.PCBWARGEXP;
            if (zaargs == null || zaindex < 1 || zaindex >= zaargs.Length)
            {
                return null;
            }
            return zaargs[zaindex];
        }

        /// <summary>
        /// Configuration first, then the process environment; exceptions go to the caller. Also
        /// used for the locale settings, which are read before any PCB exists.
        /// </summary>
        internal static string yGetValue(string zakey)
        {
            KeyValueConfigurationCollection zaset = ConfigurationService.GetEnvironmentSettings();
            if (zaset != null)
            {
                KeyValueConfigurationElement zaelm = zaset[zakey];
                if (zaelm != null)
                {
                    return zaelm.Value;
                }
            }
            return System.Environment.GetEnvironmentVariable(zakey);
        }

        private static string yTrimName(string zaname)
        {
            if (zaname == null)
            {
                return null;
            }
            string zakey = zaname.TrimEnd(' ', '\0');
            if (zakey.Length == 0)
            {
                return null;
            }
            return zakey;
        }

        private static string yAdjustValue(string zavalue, uint zacode)
        {
            if (zavalue != null && (zacode & ZCFILE) != 0)
            {
                zavalue = zavalue.Trim();
                if (zavalue.Length == 0)
                {
                    return null;
                }
            }
            return zavalue;
        }
    }
}
