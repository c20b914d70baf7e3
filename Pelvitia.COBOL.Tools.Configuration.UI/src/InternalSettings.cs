namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    internal static class InternalSettings
    {
        /// <summary>
        /// Const values are compiled into every use, so changes need a rebuild.
        /// </summary>
        public const string ProductNameDisplayText = "Pelvitia COBOL";
        public const string CopyrightDisplayText = "Copyright 2001-2018 PELVITIA LIMITED";
        public const string VersionDisplayText = "V8.0.0";

    }

}
