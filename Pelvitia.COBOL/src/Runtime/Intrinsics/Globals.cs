namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// Short names of the function codes and result types that the statistics routines use
    /// (imported with using static); the values are those of IntrinsicsInfo.
    /// </summary>
    internal static class Globals
    {
        internal const byte INTR_MEAN = IntrinsicsInfo.MEAN;
        internal const byte INTR_MEDIAN = IntrinsicsInfo.MEDIAN;
        internal const byte INTR_MIDRANGE = IntrinsicsInfo.MIDRANGE;
        internal const byte INTR_PRESENT_VALUE = IntrinsicsInfo.PRESENT_VALUE;
        internal const byte INTR_RANGE = IntrinsicsInfo.RANGE;
        internal const byte INTR_SUM = IntrinsicsInfo.SUM;
        internal const byte INTR_VARIANCE = IntrinsicsInfo.VARIANCE;

        // Result master type of a fixed-point (binary) intermediate.
        internal const byte ZCBINA = IntrinsicsInfo.FIXED_INTERMEDIATE;
    }
}
