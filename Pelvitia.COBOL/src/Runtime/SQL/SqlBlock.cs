/*
 * Holds one SQL statement's code, names, host variables and unit and connection info in a struct;
 * the database driver methods take it by ref, so their updates reach the caller's copy.
 */
namespace Pelvitia.COBOL.Runtime.SQL
{
	/// <summary>
	///     SQL block.
	/// </summary>
	public struct SqlBlock
	{
		public uint zsStatementCode;
		public SqlString zsStatementID;
		public SqlStatement zsStatemnetString;
		public SqlString zsCursorName;
		public SqlHostVar[] zsHostVars;
		public SqlSUHostVar[] zsSUHostVars;
		public SqlUnitInfo zsCursorUnit;
		public SqlUnitInfo zsPrepareUnit;
		public SqlUnitInfo zsStatementUnit;
		public SqlCommonInfo[] zsConnection;
		public SqlCommonInfo[] zsSystem;
		public SqlString zsStoredProcedureName;
		public SqlUnitInfo zsObjectUnit;
	}
}
