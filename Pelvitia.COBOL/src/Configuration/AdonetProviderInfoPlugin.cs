using System.Configuration;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents an ADO.NET provider information plug-in identified by its provider name.
    /// </summary>
    public sealed class AdonetProviderInfoPlugin : ConfigurationElement
    {
        private static readonly ConfigurationProperty nameProperty;
        private static readonly ConfigurationProperty typeProperty;
        private ConfigurationPropertyCollection configurationProperties;

        /// <summary>
        /// Initializes the properties of this <see cref="AdonetProviderInfoPlugin"/> class.
        /// </summary>
        static AdonetProviderInfoPlugin()
        {
            // The name is the ADO.NET provider invariant name and the required key.
            nameProperty =
                new ConfigurationProperty
                (
                    "name",
                    typeof(string),
                    string.Empty,
                    ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey
                );

            // The type is the assembly-qualified name of the class that gives the provider
            // information.
            typeProperty =
                new ConfigurationProperty
                (
                    "type",
                    typeof(string),
                    string.Empty,
                    ConfigurationPropertyOptions.IsRequired
                );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdonetProviderInfoPlugin"/> class.
        /// </summary>
        public AdonetProviderInfoPlugin()
        {
            this.configurationProperties = new ConfigurationPropertyCollection();
            this.configurationProperties.Add(AdonetProviderInfoPlugin.nameProperty);
            this.configurationProperties.Add(AdonetProviderInfoPlugin.typeProperty);
        }

        /// <summary>
        /// Gets the provider name.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, IsKey = true, DefaultValue = "",
            Options = (ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey))]
        public string Name
        {
            get
            {
                return (string)base[AdonetProviderInfoPlugin.nameProperty];
            }
        }

        /// <summary>
        /// Gets the type name of the plug-in.
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true, DefaultValue = "",
            Options = ConfigurationPropertyOptions.IsRequired)]
        public string Type
        {
            get
            {
                return (string)base[AdonetProviderInfoPlugin.typeProperty];
            }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return this.configurationProperties;
            }
        }
    }
}
