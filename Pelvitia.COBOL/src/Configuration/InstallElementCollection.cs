using System.Configuration;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents a collection of install elements.
    /// </summary>
    /// <remarks>
    /// Represents a read-write collection of install elements that can be 
    /// accessed by version.
    /// </remarks>
    public sealed class InstallElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstallElementCollection"/> class.
        /// </summary>
        public InstallElementCollection()
        {
        }

        /// <summary>
        /// Lists the versions of every install, in collection order.
        /// </summary>
        public string[] AllVersions
        {
            get
            {
                object[] objs = base.BaseGetAllKeys();
                string[] keys = new string[objs.Length];
                objs.CopyTo(keys, 0);

                return keys;
            }
        }


        /// <summary>
        /// Returns null for a version that is not present, which GetInstallInformation checks for.
        /// </summary>
        public InstallElement this[string key]
        {
            get
            {
                return (InstallElement)base.BaseGet(key);
            }
        }

        public void Add(InstallElement element)
        {
            base.BaseAdd(element);
        }

        public void Add(string version)
        {
            this.Add(new InstallElement(version));
        }

        public void Clear()
        {
            base.BaseClear();
        }

        /// <summary>
        /// Gets the <see cref="ConfigurationElementCollectionType"/> of this 
        /// collection.
        /// </summary>
        /// <value>
        /// A <see cref="ConfigurationElementCollectionType"/>
        /// </value>
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // A BasicMap reads the child elements as "install" entries and does not take add
                // or remove directives.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        /// <summary>
        /// Creates a <see cref="ConfigurationElement"/>.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new InstallElement();
        }

        public InstallElement Get(string key)
        {
            return (InstallElement)base.BaseGet(key);
        }

        /// <summary>
        /// The version is the key, so a repeated version in the file is treated as one and the same
        /// entry.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((InstallElement)element).Version;
        }

        /// <summary>
        /// Gets the name used to identify this collection of elements
        /// in the configuration file.
        /// </summary>
        protected override string ElementName
        {
            get
            {
                // This must match the child element name in the file; with BasicMap, other names
                // are not read as installs.
                return "install";
            }
        }

        public void Remove(InstallElement element)
        {
            base.BaseRemove(GetElementKey(element));
        }
    }
}
