namespace Pelvitia.COBOL.Tools.Configuration
{
    /// <summary>
    /// Application Settings
    /// </summary>
    internal static class InternalSettings
    {
        // Loading info of this assembly 
        #region Assembly Loading Info
        /// <summary>
        /// Pelvitia COBOL
        /// </summary>
        public const string ProductNameDisplayText = "Pelvitia COBOL";

        /// <summary>
        /// Copyright display text
        /// </summary>
        public const string CopyrightDisplayText = "Copyright 2001-2018 PELVITIA LIMITED";

        /// <summary>
        /// V8.0.0
        /// </summary>
        public const string VersionDisplayText = "V8.0.0";
        #endregion Assembly Loading Info
    }
}
