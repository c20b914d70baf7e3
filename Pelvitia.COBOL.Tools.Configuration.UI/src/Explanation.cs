using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    /// <summary>
    /// The explanations of the keys the runtime reads (Explanation.resx): "Environment." and the
    /// name of a runtime environment variable, or "Sql." and a key of the SQL settings.
    /// </summary>
    internal static class Explanation
    {
        private static readonly ResourceManager Texts = new ResourceManager(
            "Pelvitia.COBOL.Tools.Configuration.UI.Explanation", typeof(Explanation).Assembly) { IgnoreCase = true };

        private static List<string> keyPrefixes;

        /// <summary>
        /// Gets the explanation of a key, or null when there is none.
        /// </summary>
        public static string GetString(string key, bool isEnvironmentSettings)
        {
            return Texts.GetString((isEnvironmentSettings ? "Environment." : "Sql.") + GetKeyName(key));
        }

        /// <summary>
        /// Gets the name a key is explained and templated under. A key that ends with a name of the
        /// user's choosing goes under its common start, which ends with '_': "@CBR_PSFILE_MYFORM"
        /// under "@CBR_PSFILE_". Any other key is its own name.
        /// </summary>
        public static string GetKeyName(string key)
        {
            if (keyPrefixes == null)
            {
                List<string> prefixes = new List<string>();
                foreach (DictionaryEntry entry in Texts.GetResourceSet(CultureInfo.InvariantCulture, true, true))
                {
                    string name = (string)entry.Key;
                    if (name.EndsWith("_"))
                    {
                        prefixes.Add(name.Substring(name.IndexOf('.') + 1));
                    }
                }
                keyPrefixes = prefixes;
            }
            foreach (string prefix in keyPrefixes)
            {
                if (key.Length > prefix.Length && key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return prefix;
                }
            }
            return key;
        }
    }
}
