using System.Configuration;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents a collection of ADO.NET provider information plug-ins.
    /// </summary>
    /// <remarks>
    /// Represents a collection of plug-in elements that can be accessed by
    /// provider invariant name.
    /// </remarks>
    public sealed class AdonetProviderInfoPluginCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdonetProviderInfoPluginCollection"/> class.
        /// </summary>
        public AdonetProviderInfoPluginCollection()
        {
        }

        /// <summary>
        /// Returns null for a provider that has no plug-in, which GetAdonetProviderInfoPluginType
        /// checks for.
        /// </summary>
        public new AdonetProviderInfoPlugin this[string key]
        {
            get
            {
                return (AdonetProviderInfoPlugin)base.BaseGet(key);
            }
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
                // A BasicMap reads the child elements as "plugin" entries and does not take add
                // or remove directives.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        /// <summary>
        /// Creates a <see cref="ConfigurationElement"/>.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new AdonetProviderInfoPlugin();
        }

        /// <summary>
        /// The provider name is the key, so each provider has at most one plug-in.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((AdonetProviderInfoPlugin)element).Name;
        }

        /// <summary>
        /// Gets the name used to identify this collection of elements
        /// in the configuration file.
        /// </summary>
        protected override string ElementName
        {
            get
            {
                return "plugin";
            }
        }
    }
}
