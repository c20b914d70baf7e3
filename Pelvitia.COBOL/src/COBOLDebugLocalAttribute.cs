namespace Pelvitia.COBOL {
    using System;
    using System.Collections.Generic;
    using System.Text;
    
    /// <summary>
    /// The Attribute class which inherits from the <b>COBOLDebugInfoAttribute</b> class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class COBOLDebugLocalAttribute : COBOLDebugInfoAttribute {
        /// <summary>
        /// Encoded data definition.
        /// </summary>
        private string encodedDescription;
        
        /// <summary>
        /// Initialize an instance of the <b>COBOLDebugLocalAttribute</b> class with the specified value.
        /// </summary>
        /// <param name="encodedDescription">
        /// The specified encoded data definition value.
        /// </param>
        public COBOLDebugLocalAttribute(string encodedDescription) : base(null){
            // The base is given null, and the trimmed text is kept in this class's own field, so
            // decoding depends on the overridden property and not on the base field.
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
            // The text is grouped by the '|' separator; each group's key is read as a chapter id
            // and its value holds the encoded local items for that chapter.
            foreach(KeyValuePair<string, StringBuilder> pair in COBOLDataDescription.SplitBySeparator('|', this.encodedDescription)){
                int chapterId = 0;
                // Int32.Parse throws if a key is not a decimal integer, so a malformed key makes
                // the whole decode fail instead of skipping that group.
                chapterId = Int32.Parse(pair.Key);
                foreach(string encoded in COBOLDataDescription.Split(pair.Value.ToString())){
                    // Every local item carries the chapter id of the group it came from, so items
                    // from different chapters remain distinguishable.
                    list.Add(new COBOLLocalDataDescription(encoded, false, chapterId));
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
