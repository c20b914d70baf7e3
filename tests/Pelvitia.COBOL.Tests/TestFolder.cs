using System;
using System.Collections.Generic;
using System.IO;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// A test's own temp folder and the environment variables (DD names and settings) it sets;
    /// at the end the folder is removed and the variables get their former values back.
    /// </summary>
    public abstract class TestFolder : IDisposable
    {
        internal readonly string Dir = Path.Combine(Path.GetTempPath(), "pelvitia-" + Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        protected TestFolder()
        {
            Directory.CreateDirectory(Dir);
        }

        public virtual void Dispose()
        {
            foreach (KeyValuePair<string, string> variable in saved) Environment.SetEnvironmentVariable(variable.Key, variable.Value);
            Directory.Delete(Dir, true);
        }

        internal void Set(string name, string value)
        {
            if (!saved.ContainsKey(name)) saved[name] = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
        }

        /// <summary>Sets the DD name to a file in the test folder and returns the file's path.</summary>
        internal string Assign(string dd, string file)
        {
            string path = Path.Combine(Dir, file);
            Set(dd, path);
            return path;
        }

        /// <summary>
        /// Sets a new DD name to a file in the test folder, the name followed by any suffix of
        /// the assignment (",EXFH"), and returns the DD name.
        /// </summary>
        internal string DD(string file)
        {
            string dd = "DD" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            Set(dd, Path.Combine(Dir, file));
            return dd;
        }
    }
}
