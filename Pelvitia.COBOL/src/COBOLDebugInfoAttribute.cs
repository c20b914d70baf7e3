namespace Pelvitia.COBOL {
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// The Attribute class which inherits from the COBOLDataAttribute class. Used by the compiler for debug information.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
    public class COBOLDebugInfoAttribute : COBOLDataAttribute {
        /// <summary>
        /// Initialize an instance of the <b>COBOLDebugInfoAttribute</b> class with the specified value.
        /// </summary>
        /// <param name="encodedDescription">
        /// The specified encoded data definition value.
        /// </param>
        public COBOLDebugInfoAttribute(string encodedDescription): base(encodedDescription){
        }

        /// <summary>
        /// Override a virtual method of the COBOLDataAttribute class. This method convert encoded data(<b>encodedDescription</b> field) to COBOLDataDescription objects for this attribute.
        /// </summary>
        /// <returns>An array of COBOLDataDescription which is converted from <b>encodedDescription</b> field.</returns>
        public override COBOLDataDescription[] DecodeDataDescriptions(){
            List<COBOLDataDescription> list = new List<COBOLDataDescription>();
            // The text is read through the virtual property, so a subclass that overrides
            // EncodedDescription supplies the text decoded here.
            foreach(string encoded in COBOLDataDescription.Split(base.EncodedDescription)){
                // False is passed where the base attribute passes true; everything else about
                // decoding matches the base class.
                list.Add(new COBOLDataDescription(encoded, false));
            }
            return list.ToArray();
        }
    }
}
