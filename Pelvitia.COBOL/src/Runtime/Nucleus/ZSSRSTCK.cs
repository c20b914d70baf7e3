/*
 * Groups three integer fields and one byte field, with no behavior.
 */
namespace Pelvitia.COBOL.Runtime.Nucleus;

internal sealed class ZSSRSTCK
{
    internal int zscompar;
    internal int zsprcomp;
    internal int zscnvret;
    internal byte zsyodr;
}
