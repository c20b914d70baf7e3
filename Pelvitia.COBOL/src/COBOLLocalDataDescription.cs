namespace Pelvitia.COBOL {
    /// <summary>
    /// COBOL Local Data Description Class
    /// </summary>
    public sealed class COBOLLocalDataDescription : COBOLDataDescription {
        /// <summary>
        /// Local index number
        /// </summary>
        int LocalIndexNumber;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="encodedDescription">Encoded string</param>
        /// <param name="omitSymbol">JDWP symbol omission</param>
        /// <param name="localIndex">Local index number</param>
        public COBOLLocalDataDescription(string encodedDescription, bool omitSymbol, int localIndex) : base (encodedDescription, omitSymbol) {
            // The base constructor fully decodes the text before the index is stored.
            LocalIndexNumber = localIndex;
        }
        /// <summary>
        /// Returns the local index number.
        /// </summary>
        public int LocalIndex {
            get {
                return LocalIndexNumber;
            }
        }
    }
}
