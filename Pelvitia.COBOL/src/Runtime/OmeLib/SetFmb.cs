/*
 * Stores a 32-bit unsigned value into the first four bytes of an array, least significant byte at
 * index 0.
 */
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class SetFmb
    {
        static unsafe public void SetU4ToByteArray4(byte[] FmbField, uint uiSrcValue)
        {
			FmbField[0] = (byte)(uiSrcValue);
			FmbField[1] = (byte)(uiSrcValue >> 8);
			FmbField[2] = (byte)(uiSrcValue >> 16);
			FmbField[3] = (byte)(uiSrcValue >> 24);
        }
    }
}
