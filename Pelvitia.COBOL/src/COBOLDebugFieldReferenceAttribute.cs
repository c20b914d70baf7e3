namespace Pelvitia.COBOL {
    using System;
    using System.Collections.Generic;
    using System.Text;
    
    /// <summary>
    /// The Attribute class which inherits from the <b>COBOLDebugInfoAttribute</b> class. This class takes the encoded "program name", "separator" and "encoded identifiers" and converts them to <b>COBOLFieldReferenceDataDescription</b> objects.
    /// <see cref="Pelvitia.COBOL.COBOLDebugInfoAttribute" />
    /// <see cref="Pelvitia.COBOL.COBOLFieldReferenceDataDescription" />
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class COBOLDebugFieldReferenceAttribute : COBOLDebugInfoAttribute {
        /// <summary>
        /// Encoded data definition.
        /// </summary>
        private string encodedDescription;
        
        /// <summary>
        /// Initialize an instance of the <b>COBOLDebugFieldReferenceAttribute</b> class with the specified value.
        /// </summary>
        /// <param name="encodedDescription">
        /// The specified encoded data definition value.
        /// </param>
        public COBOLDebugFieldReferenceAttribute(string encodedDescription) : base(null){
            // The base constructor receives null, so the trimmed text lives only in this class's
            // field and is exposed through the overridden EncodedDescription.
            if(encodedDescription != null){
                this.encodedDescription = encodedDescription.Trim();
            }
        }
        
        /// <summary>
        /// Override a virtual method of the <b>COBOLDataAttribute</b> class. This method convert encoded data(<b>encodedDescription</b> field) to <b>COBOLDataDescription</b> objects for this attribute.
        /// </summary>
        /// <returns>An array of the <b>COBOLDataDescription</b> which is converted from <b>encodedDescription</b> field.</returns>
        public override COBOLDataDescription[] DecodeDataDescriptions(){
            List<COBOLDataDescription> list = new List<COBOLDataDescription>();
            // Each '|'-separated group is keyed by a program name, and its value is the encoded
            // list of identifiers referenced in that program.
            foreach(KeyValuePair<string, StringBuilder> pair in COBOLDataDescription.SplitBySeparator('|', this.encodedDescription)){
                // The key is used as given without parsing or validation, so it may be any string,
                // including an empty one.
                string programName = pair.Key;
                foreach(string encoded in COBOLDataDescription.Split(pair.Value.ToString())){
                    // Each field reference records the program name of its group, letting one
                    // attribute describe references that span several programs.
                    list.Add(new COBOLFieldReferenceDataDescription(encoded, false, programName));
                }
            }
            return list.ToArray();
        }
        
        /// <summary>
        /// Return the value of <b>encodedDescription</b> field.
        /// </summary>
        /// <value>Encoded data definition.</value>
        public override string EncodedDescription {
            get {
                return this.encodedDescription;
            }
        }
    }
}
