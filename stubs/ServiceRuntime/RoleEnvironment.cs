// A plain stand-in for Microsoft.WindowsAzure.ServiceRuntime, the assembly of the cloud host that a
// role runs in; no package registry serves it. It holds only what part 012 (CloudServices) calls and
// answers from this machine's environment variables:
//   RoleRoot                   set and not empty: the program runs in a role (IsAvailable)
//   RoleSetting_<name>         the value of the configuration setting <name>
//   RoleLocalResource_<name>   the folder of the local resource <name>, made when it is asked for
// As the host does, it throws RoleEnvironmentException for a setting or resource the role lacks.
using System;
using System.IO;

namespace Microsoft.WindowsAzure.ServiceRuntime
{
    public static class RoleEnvironment
    {
        public static bool IsAvailable
        {
            get { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("RoleRoot")); }
        }

        public static string GetConfigurationSettingValue(string configurationSettingName)
        {
            return Lookup("RoleSetting_", configurationSettingName);
        }

        public static LocalResource GetLocalResource(string localResourceName)
        {
            string path = Directory.CreateDirectory(Lookup("RoleLocalResource_", localResourceName)).FullName;
            return new LocalResource(path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar);
        }

        private static string Lookup(string prefix, string name)
        {
            if (!IsAvailable)
            {
                throw new InvalidOperationException("The role environment is not available.");
            }
            string value = Environment.GetEnvironmentVariable(prefix + name);
            if (value == null)
            {
                throw new RoleEnvironmentException("The role defines no '" + name + "'.");
            }
            return value;
        }
    }

    /// <summary>A local resource of the role: a folder on this machine.</summary>
    public sealed class LocalResource
    {
        internal LocalResource(string rootPath)
        {
            RootPath = rootPath;
        }

        public string RootPath { get; private set; }
    }

    public sealed class RoleEnvironmentException : Exception
    {
        public RoleEnvironmentException(string message)
            : base(message)
        {
        }
    }
}
