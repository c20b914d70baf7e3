/*
 * Provides typed access to localized strings embedded in this assembly. A ResourceManager is
 * created on first use and cached in a static field. Each string property asks it for a fixed key,
 * passing the Culture override. When that override is null, the manager uses the current thread's
 * UI culture, and setting it changes every later lookup.
 */
namespace Pelvitia.COBOL.Tools.DataConnection.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Stays null until ResourceManager is first read, then holds the shared manager.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null by default, so lookups fall back to the calling thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Built only on first use. The base name must match the embedded resource's
                // namespace-qualified name, or lookups find no resource.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelvitia.COBOL.Tools.DataConnection.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // A culture set here overrides the thread culture for every property below, not just
            // the next lookup.
            set {
                resourceCulture = value;
            }
        }
        
        internal static string allFileFilter {
            get {
                // GetString returns null when no resource set in the culture fallback chain has
                // this key.
                return ResourceManager.GetString("allFileFilter", resourceCulture);
            }
        }
        
        internal static string connectionSucceeded {
            get {
                return ResourceManager.GetString("connectionSucceeded", resourceCulture);
            }
        }
        
        internal static string editDSN {
            get {
                return ResourceManager.GetString("editDSN", resourceCulture);
            }
        }
        
        internal static string mdfFileFilter {
            get {
                return ResourceManager.GetString("mdfFileFilter", resourceCulture);
            }
        }
        
        internal static string newDSN {
            get {
                return ResourceManager.GetString("newDSN", resourceCulture);
            }
        }
        
        internal static string providerNotInstalled {
            get {
                return ResourceManager.GetString("providerNotInstalled", resourceCulture);
            }
        }
        
        internal static string providerNotSpecified {
            get {
                return ResourceManager.GetString("providerNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each key is a literal string. Renaming the property keeps the lookup working, but
        /// changing the key string without changing the resource breaks it.
        /// </summary>
        internal static string providerNotSupportingConnectionStringBuilder {
            get {
                return ResourceManager.GetString("providerNotSupportingConnectionStringBuilder", resourceCulture);
            }
        }
    }
}
