using System;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// Wraps a binary argument passed by value in a COBOLData over its own little-endian bytes,
    /// so the binary overloads can share the COBOLData path.
    /// </summary>
    internal static class CreateCOBOLData
    {
        internal static COBOLData Argument(short zaArg)
        {
            return new COBOLData(BitConverter.GetBytes(zaArg), 0, 2);
        }

        internal static COBOLData Argument(int zaArg)
        {
            return new COBOLData(BitConverter.GetBytes(zaArg), 0, 4);
        }

        internal static COBOLData Argument(long zaArg)
        {
            return new COBOLData(BitConverter.GetBytes(zaArg), 0, 8);
        }
    }
}
