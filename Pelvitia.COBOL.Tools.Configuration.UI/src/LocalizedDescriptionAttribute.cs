namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// プロパティの説明用の属性。
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Cleared to null after the first read of Description.
        /// </summary>
        private string resourceId;

        /// <summary>
        /// Initializes a new instance of the LocalizedDescriptionAttribute class
        /// using the passed values as the defaultDescription
        /// and the dictionary resource to be retrieved.
        /// </summary>
        /// <param name="defaultDescription">The default description</param>
        /// <param name="resourceId">The key to look up in the resources</param>
        public LocalizedDescriptionAttribute(string defaultDescription, string resourceId)
            : base(defaultDescription)
        {
            this.resourceId = resourceId;
        }

        /// <summary>
        /// Returns the localized description of an attribute
        /// </summary>
        /// <remarks>Note this code is not threadsafe</remarks>
        public override string Description
        {
            get
            {
                // The resource is looked up only once. resourceId is then cleared, so later reads
                // return the stored DescriptionValue. An empty id keeps the default description.
                if (null != this.resourceId)
                {
                    if (0 < this.resourceId.Length)
                    {
                        // The current default description is passed as the second argument of the
                        // lookup.
                        this.DescriptionValue = LocalizedPropertyResource.GetString(
                            this.resourceId,
                            this.DescriptionValue);
                    }
                    this.resourceId = null;
                }
                return this.DescriptionValue;
            }
        }
    }
}
