/*
 * Exposes read-only help settings through one shared, synchronized instance reached via Default.
 * Each property reads its value by name from the base settings store, and gets the declared
 * default when configuration supplies none.
 */
namespace Pelvitia.COBOL.Tools.Configuration.UI.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator",
                                                             "14.0.0.0")]
    internal sealed partial class Settings :
      global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Created once when the type is first used; Synchronized wraps it so reads from several
        /// threads go through a synchronized settings object.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Application scope and the lack of a setter make this read-only at run time; the
        /// attribute's value is returned when nothing is configured.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("UsersGuide.chm")]
        public string HelpFile {
            get {
                // The indexer key must match the property name exactly, because the base class
                // looks the setting up by that string.
                return ((string)(this["HelpFile"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ms-help://Pelvitia.COBOL.V30")]
        public string HelpCollection {
            get {
                return ((string)(this["HelpCollection"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Pelvitia COBOL V3.0")]
        public string HelpFilter {
            get {
                return ((string)(this["HelpFilter"]));
            }
        }
    }
}
