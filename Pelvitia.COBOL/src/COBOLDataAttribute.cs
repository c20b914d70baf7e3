namespace Pelvitia.COBOL {
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Attribute class used by compiler specifying variables and data name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
    public class COBOLDataAttribute : Attribute {
        /// <summary>
        /// Encoded data definition.
        /// </summary>
        private string encodedDescription;
        
        /// <summary>
        /// Initialize an instance of the <b>COBOLDataAttribute</b> class with the specified value.
        /// </summary>
        /// <param name="encodedDescription">
        /// The specified encoded data definition value.
        /// </param>
        public COBOLDataAttribute(string encodedDescription) {
            // A null description is left as null rather than replaced by an empty string, so
            // EncodedDescription can return null.
            if(encodedDescription != null){
                // Trimming removes surrounding whitespace so that decoding is not disturbed by
                // leading or trailing blanks.
                this.encodedDescription = encodedDescription.Trim();
            }
        }

        /// <summary>
        /// Convert the encoded data (<b>encodedDescription</b> field) to <b>COBOLDataDescription</b> objects.
        /// </summary>
        /// <returns>An array of <b>COBOLDataDescription</b> which is converted from <b>encodedDescription</b> field.</returns>
        public virtual COBOLDataDescription[] DecodeDataDescriptions(){
            List<COBOLDataDescription> list = new List<COBOLDataDescription>();
            foreach(string encoded in COBOLDataDescription.Split(encodedDescription)){
                // Passing true here is the only difference from the debug-info override, which
                // passes false for the same encoded text.
                list.Add(new COBOLDataDescription(encoded, true));
            }
            return list.ToArray();
        }
        
        /// <summary>
        /// Encode the specified data description to its string form.
        /// </summary>
        public static string EncodeDataDescription(COBOLDataDescription dataDescription, bool omitSymbol){
            // The omitSymbol flag is passed straight through to the description's own Encode
            // method.
            return dataDescription.Encode(omitSymbol);
        }
        
        /// <summary>
        /// Return the value of <b>encodedDescription</b> field.
        /// </summary>
        /// <value>Encoded data definition.</value>
        public virtual string EncodedDescription {
            get {
                // Subclasses that keep their own copy of the description override this property,
                // so the base field may be null for them.
                return this.encodedDescription;
            }
        }
    }
}
