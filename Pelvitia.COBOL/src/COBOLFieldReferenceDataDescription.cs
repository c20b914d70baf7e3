namespace Pelvitia.COBOL {
    /// <summary>
    /// COBOL field reference data
    /// </summary>
    public sealed class COBOLFieldReferenceDataDescription : COBOLDataDescription {
        /// <summary>
        /// Field name
        /// </summary>
        string strFieldName;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="encodedDescription">Encoded string</param>
        /// <param name="omitSymbol">JDWP symbol omission</param>
        /// <param name="fieldName">Field name</param>
        public COBOLFieldReferenceDataDescription(string encodedDescription, bool omitSymbol, string fieldName) : base (encodedDescription, omitSymbol) {
            // The base constructor fully decodes the text before the field name is stored.
            strFieldName = fieldName;
        }
        /// <summary>
        /// Returns the field (data item) name.
        /// </summary>
        public string FieldName {
            get {
                return strFieldName;
            }
        }
    }
}
