/*
 * Carries one item's placement within a record, its length, data object, attribute table, and skip
 * position and amount, as public mutable fields set by the constructor.
 */
namespace Pelvitia.COBOL.Runtime.IO.FileControl {
    public sealed class PrtItemInformation {
        public PrtItemInformation(int PrtRecordOffset, int PrtItemLength, COBOLData PrtCDO, byte[] PrtAtrTable, int PrtSkipPosition, int PrtSkipPositionAmount) {
            this.PrtRecordOffset = PrtRecordOffset;
            this.PrtItemLength = PrtItemLength;
            this.PrtCDO = PrtCDO;
            // Stores the caller's array reference, so later changes to that array show through
            // here.
            this.PrtAtrTable = PrtAtrTable;
            this.PrtSkipPosition = PrtSkipPosition;
            this.PrtSkipPositionAmount = PrtSkipPositionAmount;
        }

        #region SpcNam PrtRecordOffset Specific variables
        public int PrtRecordOffset;
        #endregion

        #region SpcNam PrtItemLength Specific variables
        public int PrtItemLength;
        #endregion

        #region SpcNam PrtCDO Specific variables
        public COBOLData PrtCDO;
        #endregion

        #region SpcNam PrtAtrTable Specific variables
        public byte[] PrtAtrTable;
        #endregion

        #region SpcNam PrtAtrTableList Specific variables
        /// <summary>
        /// The constructor does not set this, so it stays null until code assigns it.
        /// </summary>
        public int[] PrtAtrTableList;
        #endregion

        #region SpcNam PrtSkipPosition Specific variables
        public int PrtSkipPosition;
        #endregion

        #region SpcNam PrtSkipPositionAmount Specific variables
        public int PrtSkipPositionAmount;
        #endregion
    }
}
