/*
 * Internal enumeration of five numeric storage forms, numbered 0 to 4.
 */
namespace Pelvitia.COBOL.Runtime.Nucleus;

enum NumericType {
	PackedDecimal = 0,
	ZoneDecimal = 1,
	Binary = 2,
	InternalFloating = 3,
	ExternalFloating = 4,
}
