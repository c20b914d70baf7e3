namespace Pelvitia.COBOL {
    using System;

    /// <summary>
    /// Attribute used by the compiler carrying encoded debug information of a class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public sealed class COBOLDebugClassAttribute : Attribute {

        /// <summary>
        /// The flag bits are tested one at a time against the byte parsed from the first segment;
        /// the low four bits are not read by any property here.
        /// </summary>
        private const byte COBOL_APOST = 0x10;
        private const byte COBOL_NOALPHAL = 0x20;
        private const byte COBOL_DECIMAL_POINT_IS_COMMA = 0x40;
        private const byte COBOL_CLASS = 0x80;

        /// <summary>
        /// The flags default to zero when the first segment is empty or missing, so every flag
        /// property then returns false.
        /// </summary>
        private byte flags;
        /// <summary>
        /// The currency sign defaults to '\0' when its segment is empty or missing.
        /// </summary>
        private char currencySign;
        private string properties;
        private string classes;
        private string programs;
        private string delegates;
        private string symbolicConstants;

        /// <summary>
        /// Initialize an instance of this class.
        /// </summary>
        /// <param name="encodedString">The semicolon-separated encoded class information.</param>
        public COBOLDebugClassAttribute(string encodedString) {

            // Segments are positional: flags, currency sign, properties, classes, programs,
            // delegates, and symbolic constants. Encoding a null string throws before any parsing
            // begins.
            string[] splitText = encodedString.Trim().Split(';');
            for (int varIndex = 0; varIndex < splitText.Length; varIndex++) {

                switch (varIndex) {

                case 0:
                    if (!string.IsNullOrEmpty(splitText[varIndex])) {
                        // The flags are parsed as hexadecimal, so "C0" sets both the class and
                        // decimal-point-is-comma bits; a value above FF or a non-hex string
                        // throws.
                        this.flags = Byte.Parse(splitText[varIndex], System.Globalization.NumberStyles.HexNumber);
                    }
                    break;
                    
                case 1:
                    if (!string.IsNullOrEmpty(splitText[varIndex])) {                    
                        // Only the first character is kept; any further characters in this segment
                        // are ignored.
                        this.currencySign = splitText[varIndex][0];
                    }
                    break;
                    
                case 2:
                    if (!string.IsNullOrEmpty(splitText[varIndex])) {                    
                        this.properties = splitText[varIndex];
                    }
                    break;
                    
                case 3:
                    if (!string.IsNullOrEmpty(splitText[varIndex])) {                    
                        this.classes = splitText[varIndex];
                    }
                    break;
                    
                case 4:
                    if (!string.IsNullOrEmpty(splitText[varIndex])) {                    
                        this.programs = splitText[varIndex];
                    }
                    break;
                    
                case 5:
                    if (!string.IsNullOrEmpty(splitText[varIndex])) {                    
                        this.delegates = splitText[varIndex];
                    }
                    break;
                    
                case 6:
                    // Symbolic constants come last and may themselves contain ';', so this segment
                    // and every segment after it are joined back together.
                    if (!string.IsNullOrEmpty(splitText[varIndex])) {                                                                 
                        int restLength = splitText.Length - varIndex;
                        if (restLength > 1) {
                            // For example, with nine segments the text from index 6 through 8 is
                            // rejoined, which restores "a;b;c" as one value.
                            this.symbolicConstants = string.Join(";", splitText, varIndex, restLength);
                        } else {
                            this.symbolicConstants = splitText[varIndex];
                        }
                        // Advancing the index past the end stops the loop, so the segments already
                        // consumed here are never handled by the default branch.
                        varIndex += restLength;
                    }
                    break;

                // Segments beyond index 6 reach this branch only when segment 6 is empty, and in
                // that case they are discarded.
                default:
                    break;
                    
                }
            }

        }

        /// <summary>
        /// Currency sign character.
        /// </summary>
        public char CurrencySign {
            get {
                return this.currencySign;
            }
        }
        
        /// <summary>
        /// Produced a Boolean value indicating whether the decimal point is a comma.
        /// </summary>
        public bool DecimalPointIsComma {
            get {
                // The properties below each test a single bit against the constants above and do
                // not depend on any other flag.
                return (this.flags & COBOLDebugClassAttribute.COBOL_DECIMAL_POINT_IS_COMMA) != 0;
            }
        }

        /// <summary>
        /// Produced a Boolean value indicating whether the class flag is set.
        /// </summary>
        public bool IsClass {
            get {
                return (this.flags & COBOLDebugClassAttribute.COBOL_CLASS) != 0;
            }
        }
        
        /// <summary>
        /// Produced a Boolean value indicating whether the NOALPHAL flag is set.
        /// </summary>
        public bool IsNOALPHAL {
            get {
                return (this.flags & COBOLDebugClassAttribute.COBOL_NOALPHAL) != 0;
            }
        }
        
        /// <summary>
        /// Produced a Boolean value indicating whether the APOST flag is set.
        /// </summary>
        public bool IsAPOST {
            get {
                return (this.flags & COBOLDebugClassAttribute.COBOL_APOST) != 0;
            }
        }
        
        /// <summary>
        /// Produced the encoded property string.
        /// </summary>
        public string Properties {
            get {
                return this.properties;
            }
        }
        
        /// <summary>
        /// Produced the encoded class string.
        /// </summary>
        public string Classes {
            get {
                return this.classes;
            }
        }

        /// <summary>
        /// Produced the encoded program string.
        /// </summary>
        public string Prorams {
            get {
                return this.programs;
            }
        }

        /// <summary>
        /// Produced the encoded delegate string.
        /// </summary>
        public string Delegates {
            get {
                return this.delegates;
            }
        }

        /// <summary>
        /// Produced the encoded symbolic constant string.
        /// </summary>
        public string SymbolicConstants {
            get {
                return this.symbolicConstants;
            }
        }
    }
}
