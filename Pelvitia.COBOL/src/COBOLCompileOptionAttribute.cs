namespace Pelvitia.COBOL {
    using System;
    
    /// <summary>
    /// Attribute class used by compiler specifying class custom option.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public sealed class COBOLCompileOptionAttribute : Attribute {
        /// <summary>
        /// COBOL program or class compile option value.
        /// </summary>
        private string compileOption;

        /// <summary>
        /// Initialize an instance of the <b>COBOLCompileOptionAttribute</b> class with the specified value.
        /// </summary>
        /// <param name="compileOption">
        /// The specified compile option value.
        /// </param>
        public COBOLCompileOptionAttribute(string compileOption) {
            // The value is stored as given, with no trimming or null check, so CompileOption
            // returns exactly what the compiler wrote, null included.
            this.compileOption = compileOption;
        }

        /// <summary>
        /// Gets a the compile option of COBOL program or class.
        /// </summary>
        /// <value>The compile option of COBOL program or class.</value>
        public string CompileOption {
            get {
                // The option string is handed back undecoded; callers interpret its format
                // themselves.
                return this.compileOption;
            }
        }
    }
}
