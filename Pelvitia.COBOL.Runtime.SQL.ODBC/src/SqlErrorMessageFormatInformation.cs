namespace Pelvitia.COBOL.Runtime.SQL.ODBC
{
    /// <summary>
    /// Runtime error codes the ODBC driver reports through SQLAssist.yerrmsg when a statement
    /// finds its cursor or prepared statement in the wrong state, and through ytxerrmsg when the
    /// connection cannot be enlisted in a distributed transaction.
    /// </summary>
    internal static class SqlErrorMessageFormatInformation
    {
        public const int ZC_SQL_CALLERR_NEGATIVE_15E4H = SqlConst.ZC_ERRC_NOTPREPARE;   // not prepared
        public const int ZC_SQL_CALLERR_NEGATIVE_7D4H = SqlConst.ZC_ERRC_CUROPENED;     // cursor already open
        public const int ZC_SQL_CALLERR_NEGATIVE_1D4H = SqlConst.ZC_ERRC_NOTCUROPEN;    // cursor not open
        public const int ZC_SQL_CALLERR_NEGATIVE_959H = SqlConst.ZC_ERRC_ADOINVCUR;     // positioned FETCH on a block cursor
        public const int ZC_SQL_CALLERR_NEGATIVE_30E4H = SqlConst.ZC_ERRC_ENLIST;       // enlistment failed
    }
}
