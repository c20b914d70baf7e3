namespace Pelvitia.COBOL.Tools.Configuration
{
  /// <summary>
  /// Static and internal, so these constants serve this assembly without any instance.
  /// </summary>
  internal static class InternalSettings
  {
    #region Constants
    public const string ProductNameDisplayText = "Pelvitia COBOL";
    public const string CopyrightDisplayText = "Copyright 2001-2014 PELVITIA LIMITED";
    public const string VersionDisplayText = "V6.0.0";
    #endregion
  }
}
