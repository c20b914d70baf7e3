using System.Configuration;
using System.Security.Permissions;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents the cobConfig/runtime/sqlSettings/sqlDefaultInf section.
    /// </summary>
    /// <remarks>
    /// This class contains the default SQL information used at runtime.
    /// </remarks>
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort=true)]
    public sealed class SqlDefaultInfSection : ConfigurationSection
    {
        private ConfigurationProperty sqlDefaultInfProperty;

        private ConfigurationPropertyCollection configurationProperties;

        public SqlDefaultInfSection()
        {
            // A nameless default collection places the key-value pairs directly under the
            // sqlDefaultInf element.
            this.sqlDefaultInfProperty =
                new ConfigurationProperty
                (
                    null,
                    typeof(KeyValueConfigurationCollection),
                    null,
                    ConfigurationPropertyOptions.IsDefaultCollection
                );

            this.configurationProperties = new ConfigurationPropertyCollection();
            this.configurationProperties.Add(this.sqlDefaultInfProperty);
        }

        /// <summary>
        /// Marks the section read-only when it is fetched; any change has to go through a copy.
        /// </summary>
        protected override object GetRuntimeObject()
        {
            base.SetReadOnly();
            return base.GetRuntimeObject();
        }

        /// <summary>
        /// Gets the default SQL information.
        /// </summary>
        /// <value>
        /// A collection of key-value pairs 
        /// that represent the default SQL information used at runtime.
        /// </value>
        [ConfigurationProperty("sqlDefaultInf",
            IsDefaultCollection = true,
            Options = ConfigurationPropertyOptions.IsDefaultCollection)]
        public KeyValueConfigurationCollection Informations
        {
            get
            {
                // Reads the default collection through its descriptor, without using the attribute
                // name.
                return (KeyValueConfigurationCollection)base[this.sqlDefaultInfProperty];
            }
        }

        /// <summary>
        /// Gets the collection of properties.
        /// </summary>
        /// <value>
        /// The <see cref="System.Configuration.ConfigurationPropertyCollection"></see> 
        /// of properties for the element.
        /// </value>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return this.configurationProperties;
            }
        }
    }
}
