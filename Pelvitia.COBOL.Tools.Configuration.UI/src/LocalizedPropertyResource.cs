namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    /// <summary>
    /// The localized descriptions of properties shown in a property grid, kept with the program's
    /// strings.
    /// </summary>
    internal static class LocalizedPropertyResource
    {
        /// <summary>
        /// Gets the string of an id, or the fallback when the resources have none.
        /// </summary>
        public static string GetString(string id, string fallback)
        {
            return Properties.Resources.ResourceManager.GetString(id, Properties.Resources.Culture) ?? fallback;
        }
    }
}
