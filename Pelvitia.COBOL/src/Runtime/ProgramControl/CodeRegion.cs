/*
 * Region codes, with -1 reserved for Error and 0 for Global.
 */
namespace Pelvitia.COBOL.Runtime.ProgramControl;

public enum CodeRegion {
	Error = -1,
	Global = 0,
	Japanese = 1,
}
