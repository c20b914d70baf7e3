using System;
using System.Text;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// Differs from parent class only in computing how long the native
    /// data is.
    /// </summary>
    public class RatedNativeSizeCOBOLDataEncoding : COBOLDataEncoding
    {
        private int numerator;
        private int denominator;

        /// <remarks>
        /// Current implementation asserts overflow-freedom not strictly.
        /// If length of managed is <i>x</i>, overflow is possible in the next case...
        /// <code>
        /// 64 &lt;= x &lt;= 127  and  numerator = 0x7fffffff  and  denominator = 1
        /// 85 &lt;= x &lt;= 127  and  numerator = 0x7fffffff  and  denominator = 64    (partially applied since 'mod 64' is checked after multiplication)
        /// </code>
        /// And more cases are possible because current implementation just use 32bit
        /// intermediate value.
        /// <para>
        /// Except such cases described above, the CLR does overflow-check
        /// for all cases.
        /// </para>
        /// </remarks>
        public RatedNativeSizeCOBOLDataEncoding(Encoding textEncoding, byte[] dataPadding, int alignment, byte alignmentPadding, int numerator, int denominator)
            : base(textEncoding, dataPadding, alignment, alignmentPadding)
        {
            if (numerator <= 0)
            {
                throw new ArgumentException(
                    "This must be a positive value", "numerator");
            }
            if (denominator <= 0)
            {
                throw new ArgumentException(
                    "This must be a positive value", "denominator");
            }

            this.numerator = numerator;
            this.denominator = denominator;
        }

        protected override int GetNativeDataSizeImpl(COBOLDataEncoding managedEncoding, int managedDataSize)
        {
            // checked turns overflow into an OverflowException instead of a wrapped size.
            int nativeDataSize = checked(managedDataSize * numerator);

            if (denominator != 1)
            {
                // Example: 10 managed bytes at 3/2 give 30, divisible by 2, so 15; 11 bytes give
                // 33, which throws.
                if ((nativeDataSize % denominator) != 0)
                {
                    throw new BadRecordException(
                        InternalUtil.GetStringWithoutFail(
                        "RatedNativeSizeCOBOLDataEncoding/UnsupportedRecord_CannotBeDevided",
                        null,
                        numerator, denominator));
                }

                nativeDataSize /= denominator;
            }

            return nativeDataSize;
        }

        public int Numerator
        {
            get { return numerator; }
        }

        public int Denominator
        {
            get { return denominator; }
        }
    }
}
