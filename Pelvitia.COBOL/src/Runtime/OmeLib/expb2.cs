/*
 * Forwards POW_BASE and POW_EXPONENT to imm.Pow and returns its long result.
 */
using Pelvitia.COBOL.Runtime;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class expb2
    {
        public static long EXPB2(int POW_BASE, int POW_EXPONENT)
        {
	return imm.Pow(POW_BASE, POW_EXPONENT);
        }
    }
}
