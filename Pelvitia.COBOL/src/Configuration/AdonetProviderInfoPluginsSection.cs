using System.Configuration;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents the cobConfig/extensions/adonetProviderInfoPlugins configuration section.
    /// </summary>
    /// <remarks>
    /// This class contains the ADO.NET provider information plug-ins, one for each
    /// provider invariant name.
    /// </remarks>
    public sealed class AdonetProviderInfoPluginsSection : ConfigurationSection
    {
        private ConfigurationProperty pluginsProperty;
        private ConfigurationPropertyCollection configurationProperties;

        public AdonetProviderInfoPluginsSection()
        {
            // The plugin elements are the section's default collection, so they sit directly
            // under the adonetProviderInfoPlugins element.
            this.pluginsProperty =
                new ConfigurationProperty
                (
                    null,
                    typeof(AdonetProviderInfoPluginCollection),
                    null,
                    ConfigurationPropertyOptions.IsDefaultCollection
                );

            this.configurationProperties = new ConfigurationPropertyCollection();
            this.configurationProperties.Add(this.pluginsProperty);
        }

        /// <summary>
        /// Freezes the section before ConfigurationManager hands it out, so callers cannot change
        /// it.
        /// </summary>
        protected override object GetRuntimeObject()
        {
            base.SetReadOnly();
            return base.GetRuntimeObject();
        }

        /// <summary>
        /// Gets the ADO.NET provider information plug-ins.
        /// </summary>
        [ConfigurationProperty("adonetProviderInfoPlugins",
            IsDefaultCollection = true,
            Options = ConfigurationPropertyOptions.IsDefaultCollection)]
        public AdonetProviderInfoPluginCollection Plugins
        {
            get
            {
                return (AdonetProviderInfoPluginCollection)base[this.pluginsProperty];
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
