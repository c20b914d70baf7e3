namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    using System;
    using System.IO;

    /// <summary>
    /// Resolves the value assigned to a file. A plain value is the file name itself. A local
    /// storage assignment "LocalStorage=name;FileName=file" (the form the configuration tool
    /// writes) names a local resource of the cloud host: the file lies in that resource's folder,
    /// and an empty resource name selects the default one of @CBR_DEFAULT_LOCALSTORAGE
    /// (PCBWLSSTAS/PCBWLSSTRG, set by AnalyzeEnvironment).
    /// Results: 0 resolved, -1 invalid local storage assignment, -2 the local storage folder
    /// cannot be obtained.
    /// </summary>
    public sealed class COBOLConnectionString
    {
        private const string ZCLSKEY = "LocalStorage";
        private const string ZCFNKEY = "FileName";

        private const int ZCINVASN = -1;
        private const int ZCLSERR = -2;

        private COBOLConnectionString()
        {
        }

        /// <summary>
        /// Gives the full file path of the assignment in zapath.
        /// </summary>
        public static int JMP1GTFP(PCB zapcb, string zavalue, out string zapath, out Exception zaexcp)
        {
            string zaroot;
            string zaname;
            int zarc = JMP1GTFP(zapcb, zavalue, true, out zaroot, out zaname, out zaexcp);
            zapath = (zarc == 0) ? zaname : null;
            return zarc;
        }

        /// <summary>
        /// Splits the assignment into the local storage folder zarootpath (null for a plain value)
        /// and the file part zaconnstr. With zacombine the folder is joined to the file part
        /// instead and zarootpath stays null.
        /// </summary>
        public static int JMP1GTFP(PCB zapcb, string zavalue, bool zacombine, out string zarootpath,
                                   out string zaconnstr, out Exception zaexcp)
        {
            zarootpath = null;
            zaconnstr = zavalue;
            zaexcp = null;

            string zastorage;
            string zafile;
            if (!yParseLocalStorage(zavalue, out zastorage, out zafile))
            {
                return 0;
            }
            if (zafile == null || zafile.Length == 0)
            {
                return ZCINVASN;
            }

            string zafolder;
            if (zastorage.Length == 0)
            {
                // The default local storage of @CBR_DEFAULT_LOCALSTORAGE.
                if (zapcb.PCBWLSSTAS == 1)
                {
                    zafolder = zapcb.PCBWLSSTRG;
                }
                else if (zapcb.PCBWLSSTAS == -1)
                {
                    zaexcp = zapcb.PCBWLSGEXP;
                    return ZCLSERR;
                }
                else
                {
                    return ZCINVASN;
                }
            }
            else
            {
                if (!zapcb.PCBBAZURE || zapcb.PCBWAZROBJ == null)
                {
                    return ZCLSERR;
                }
                try
                {
                    zafolder = zapcb.PCBWAZROBJ.GetLocalResource(zastorage);
                }
                catch (Exception e)
                {
                    zaexcp = e;
                    return ZCLSERR;
                }
                if (zafolder == null)
                {
                    return ZCLSERR;
                }
            }

            if (zacombine)
            {
                zaconnstr = Path.Combine(zafolder, zafile);
            }
            else
            {
                char zalast = zafolder.Length == 0 ? '\0' : zafolder[zafolder.Length - 1];
                if (zalast != Path.DirectorySeparatorChar && zalast != Path.AltDirectorySeparatorChar)
                {
                    zafolder = zafolder + Path.DirectorySeparatorChar;
                }
                zarootpath = zafolder;
                zaconnstr = zafile;
            }
            return 0;
        }

        /// <summary>
        /// True when the value is "key=value;..." with a LocalStorage key; keys are compared
        /// without case and blanks around keys and values are removed.
        /// </summary>
        private static bool yParseLocalStorage(string zavalue, out string zastorage, out string zafile)
        {
            zastorage = null;
            zafile = null;
            if (zavalue == null || zavalue.IndexOf('=') < 0)
            {
                return false;
            }
            foreach (string zatoken in zavalue.Split(';'))
            {
                if (zatoken.Trim().Length == 0)
                {
                    continue;
                }
                int zaeq = zatoken.IndexOf('=');
                if (zaeq < 0)
                {
                    return false;
                }
                string zakey = zatoken.Substring(0, zaeq).Trim();
                string zaval = zatoken.Substring(zaeq + 1).Trim();
                if (string.Equals(zakey, ZCLSKEY, StringComparison.OrdinalIgnoreCase))
                {
                    zastorage = zaval;
                }
                else if (string.Equals(zakey, ZCFNKEY, StringComparison.OrdinalIgnoreCase))
                {
                    zafile = zaval;
                }
            }
            return zastorage != null;
        }
    }
}
