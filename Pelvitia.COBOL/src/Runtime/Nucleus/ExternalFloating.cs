namespace Pelvitia.COBOL.Runtime.Nucleus
{
    using System;

    /// <summary>
    /// Type of external floating point data (mantissa sign, mantissa digits, 'E', exponent
    /// sign and two exponent digits, all as characters).
    /// The conversions run through InternalFloating, which reads external floating data
    /// (FromExternalFloating) and writes it (ToExternalFloating); the value in between is a
    /// double-precision internal floating item.
    /// </summary>
    public sealed class ExternalFloating : FloatingBase
    {
        private const int ZCIFLEN4 = 4;        // data length (4)
        private const int ZCIFLEN8 = 8;        // data length (8)

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="zadstData">External floating data item</param>
        /// <param name="zadstInfo">External floating data item attribute</param>
        internal ExternalFloating(COBOLData zadstData, NumericInfo zadstInfo)
            : base(zadstData, zadstInfo)
        {
        }

        /// <summary>
        /// Convert numeric data to external floating point
        /// </summary>
        /// <param name="zasrcData">Source data item</param>
        /// <param name="type">Source data item type</param>
        /// <param name="zasrcInfo">Source data item attribute</param>
        /// <param name="zadstInfo">Target(external float) data item attribute</param>
        /// <param name="zadstSize">Target data size</param>
        internal ExternalFloating(COBOLData zasrcData, NumericType type,
                                  NumericInfo zasrcInfo, NumericInfo zadstInfo,
                                  int zadstSize)
            : base(FromInternalFloating(new InternalFloating(zasrcData, type, zasrcInfo, (NumericInfo)ZCIFLEN8, ZCIFLEN8),
                                        zadstInfo, zadstSize), zadstInfo)
        {
        }

        /// <summary>
        /// Convert Binary data from binary Int16 to external float
        /// </summary>
        /// <param name="zasrcData">Source data item(Binary Int16)</param>
        /// <param name="zasrcInfo">Data item attribute of Binary Int16 data item</param>
        /// <param name="zadstInfo">Data item attribute of target data</param>
        /// <param name="zadstSize">Target data size</param>
        internal ExternalFloating(Int16 zasrcData, NumericInfo zasrcInfo, NumericInfo zadstInfo, int zadstSize)
            : base(FromInternalFloating(new InternalFloating(zasrcData, zasrcInfo, (NumericInfo)ZCIFLEN8, ZCIFLEN8),
                                        zadstInfo, zadstSize), zadstInfo)
        {
        }

        /// <summary>
        /// Convert Binary data from binary Int32 to external float
        /// </summary>
        /// <param name="zasrcData">Source data item(Binary Int32)</param>
        /// <param name="zasrcInfo">Data item attribute of Binary Int32 data item</param>
        /// <param name="zadstInfo">Data item attribute of target data</param>
        /// <param name="zadstSize">Target data size</param>
        internal ExternalFloating(Int32 zasrcData, NumericInfo zasrcInfo, NumericInfo zadstInfo, int zadstSize)
            : base(FromInternalFloating(new InternalFloating(zasrcData, zasrcInfo, (NumericInfo)ZCIFLEN8, ZCIFLEN8),
                                        zadstInfo, zadstSize), zadstInfo)
        {
        }

        /// <summary>
        /// Convert Binary data from binary Int64 to external float
        /// </summary>
        /// <param name="zasrcData">Source data item(Binary Int64)</param>
        /// <param name="zasrcInfo">Data item attribute of Binary Int64 data item</param>
        /// <param name="zadstInfo">Data item attribute of target data</param>
        /// <param name="zadstSize">Target data size</param>
        internal ExternalFloating(Int64 zasrcData, NumericInfo zasrcInfo, NumericInfo zadstInfo, int zadstSize)
            : base(FromInternalFloating(new InternalFloating(zasrcData, zasrcInfo, (NumericInfo)ZCIFLEN8, ZCIFLEN8),
                                        zadstInfo, zadstSize), zadstInfo)
        {
        }

        /// <summary>
        /// Writes an internal floating value as external floating data of the target attribute.
        /// </summary>
        private static COBOLData FromInternalFloating(InternalFloating zasrcIF, NumericInfo zadstInfo, int zadstSize)
        {
            int zaretcod;
            byte[] zadst = zasrcIF.ToExternalFloating(zadstInfo, zadstSize, out zaretcod);
            return new COBOLData(zadst, 0, zadst.Length);
        }

        /// <summary>
        /// This external floating value as an internal floating item of the given length (4 or 8).
        /// </summary>
        private InternalFloating ToInternal(int zalen)
        {
            return new InternalFloating(this.Data, NumericType.ExternalFloating, this.Info, (NumericInfo)zalen, zalen);
        }

        /// <summary>
        /// Convert external floating value to binary value
        /// </summary>
        internal byte[] ToBinary(NumericInfo zadstInfo, int zadstSize, out int zaretcod)
        {
            return ToInternal(ZCIFLEN8).ToBinary(zadstInfo, zadstSize, out zaretcod);
        }

        /// <summary>
        /// Convert external floating value to packed decimal value
        /// </summary>
        internal byte[] ToPackedDecimal(NumericInfo zadstInfo, int zadstSize, out int zaretcod)
        {
            return ToInternal(ZCIFLEN8).ToPackedDecimal(zadstInfo, zadstSize, out zaretcod);
        }

        /// <summary>
        /// Convert external floating value to zoned decimal value
        /// </summary>
        internal byte[] ToZoneDecimal(NumericInfo zadstInfo, int zadstSize, out int zaretcod)
        {
            return ToInternal(ZCIFLEN8).ToZoneDecimal(zadstInfo, zadstSize, out zaretcod);
        }

        /// <summary>
        /// Convert external floating value to internal floating value; the attribute of an
        /// internal floating item is its length.
        /// </summary>
        internal byte[] ToInternalFloating(NumericInfo zadstInfo, int zadstSize)
        {
            return new InternalFloating(this.Data, NumericType.ExternalFloating, this.Info, zadstInfo, zadstSize).GetBytes();
        }

        /// <summary>
        /// Convert external floating value to another external floating layout
        /// </summary>
        internal byte[] ToExternalFloating(NumericInfo zadstInfo, int zadstSize)
        {
            int zaretcod;
            return ToInternal(ZCIFLEN8).ToExternalFloating(zadstInfo, zadstSize, out zaretcod);
        }

        /// <summary>
        /// Convert external floating into 2-byte integer
        /// </summary>
        internal Int16 ToInt16(NumericInfo zadstInfo, out int zaretcod)
        {
            return ToInternal(ZCIFLEN8).ToInt16(zadstInfo, out zaretcod);
        }

        /// <summary>
        /// Convert external floating into 4-byte integer
        /// </summary>
        internal Int32 ToInt32(NumericInfo zadstInfo, out int zaretcod)
        {
            return ToInternal(ZCIFLEN8).ToInt32(zadstInfo, out zaretcod);
        }

        /// <summary>
        /// Convert external floating into 8-byte integer
        /// </summary>
        internal Int64 ToInt64(NumericInfo zadstInfo, out int zaretcod)
        {
            return ToInternal(ZCIFLEN8).ToInt64(zadstInfo, out zaretcod);
        }

        /// <summary>
        /// Convert external floating value to float
        /// </summary>
        internal Single ToSingle(NumericInfo zadstInfo)
        {
            return ToInternal(ZCIFLEN4).ToSingle(zadstInfo);
        }

        /// <summary>
        /// Convert external floating value to double
        /// </summary>
        internal Double ToDouble(NumericInfo zadstInfo)
        {
            return ToInternal(ZCIFLEN8).ToDouble(zadstInfo);
        }
    }
}
