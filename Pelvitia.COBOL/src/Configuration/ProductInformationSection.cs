/*
 * Maps the productInformation section onto a default collection of install elements keyed by
 * version, which ConfigurationService.GetInstallInformation indexes to reach one install's
 * settings.
 */
using System.Configuration;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents the cobConfig/productInformation configuration section.
    /// </summary>
    /// <remarks>
    /// This class contains information about the productInformation 
    /// section of cobConfig/productInformation
    /// </remarks>
    public sealed class ProductInformationSection : ConfigurationSection
    {
        private ConfigurationProperty installsProperty;
        private ConfigurationPropertyCollection configurationProperties;

        public ProductInformationSection()
        {
            // The null name with IsDefaultCollection lets install elements sit directly inside the
            // section element, with no wrapper element.
            this.installsProperty =
                new ConfigurationProperty
                (
                    null,
                    typeof(InstallElementCollection),
                    null,
                    ConfigurationPropertyOptions.IsDefaultCollection
                );

            this.configurationProperties = new ConfigurationPropertyCollection();
            this.configurationProperties.Add(this.installsProperty);
        }

        protected override object GetRuntimeObject()
        {
            // Setting the section read-only before returning it means code that gets it through
            // ConfigurationManager.GetSection cannot change its settings.
            base.SetReadOnly();
            return base.GetRuntimeObject();
        }

        [ConfigurationProperty("productInformation",
            IsDefaultCollection = true,
            Options = ConfigurationPropertyOptions.IsDefaultCollection)]
        public InstallElementCollection Installs
        {
            get
            {
                return (InstallElementCollection)base[this.installsProperty];
            }
        }

        /// <summary>
        /// Returning this per-instance collection makes installsProperty the section's only
        /// property.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return this.configurationProperties;
            }
        }
    }
}
