using System;
//
// Class: ByteBlock
//
// Purpose:
//  Contains a set of static methods to simplify block-oriented processing using
//  .NET- and COBOL- based data items.  In particular, we often work with the
//  underlying data storage in the form of a byte array.
//

namespace Pelvitia.COBOL.Runtime
{
    public class ByteBlock
    {
        //
        // Copy methods.
        //
        // Description: Copy byte blocks
        //
        public static byte[] Copy(byte[] dstBlock, int dstOffset, byte[] srcBlock, int srcOffset, int count)
        {
            // Counts and offsets are in bytes, and Buffer.BlockCopy handles overlapping source and
            // destination as if through a temporary buffer.
            System.Buffer.BlockCopy(srcBlock, srcOffset, dstBlock, dstOffset, count);

            return dstBlock;
        }

        //
        // Copy methods: overload
        //
        public static byte[] Copy(byte[] dstBlock, byte[] srcBlock, int count)
        {
            System.Buffer.BlockCopy(srcBlock, 0, dstBlock, 0, count);

            return dstBlock;
        }

        //
        // Copy methods: Array version
        //
        public static Array Copy(Array dstArray, int dstOffset, Array srcArray, int srcOffset, int count)
        {
            // Buffer.BlockCopy accepts only arrays of primitive types, and offsets are byte
            // positions, not element indexes, so for an int[] offset 4 is the second element.
            System.Buffer.BlockCopy(srcArray, srcOffset, dstArray, dstOffset, count);

            return dstArray;
        }

        //
        // Copy methods: Array version, overload
        //
        public static Array Copy(Array dstArray, Array srcArray, int count)
        {
            System.Buffer.BlockCopy(srcArray, 0, dstArray, 0, count);

            return dstArray;
        }


        //
        // Set methods.
        //
        // Description: Initialize byte blocks
        //
        public static byte[] Set(byte[] dstBlock, int dstOffset, byte value, int count)
        {
            int i = 0;
            int j = dstOffset;

            // No bounds check beyond the array's own: a range past the end throws
            // IndexOutOfRangeException after the earlier bytes have already been written.
            for(i=0; i<count; i++, j++)
                dstBlock[j] = value;

            return dstBlock;
        }

        //
        // Set methods: overload
        //
        public static byte[] Set(byte[] dstBlock, byte value, int count)
        {
            return Set(dstBlock, 0, value, count);
        }

        //
        // Set methods for char array
        //
        // Description: Initialize char blocks
        //
        public static char[] Set(char[] dstBlock, int dstOffset, char value, int count)
        {
            int i = 0;
            int j = dstOffset;

            for(i=0; i<count; i++, j++)
                dstBlock[j] = value;

            return dstBlock;
        }

        //
        // Set methods for char array: overload
        //
        public static char[] Set(char[] dstBlock, char value, int count)
        {
            return Set(dstBlock, 0, value, count);
        }


        //
        // Set methods: Array version
        //
        public static Array Set(Array dstArray, int dstOffset, byte value, int count)
        {
            // Builds a filled temporary of count bytes and block-copies it, because the
            // destination may be any primitive array and dstOffset is in bytes.
            System.Buffer.BlockCopy(Set(new byte[count], 0, value, count), 0, dstArray, dstOffset, count);

            return dstArray;
        }

        //
        // Set methods: Array version: overload
        //
        public static Array Set(Array dstArray, byte value, int count)
        {
            return Set(dstArray, 0, value, count);
        }


        // Compare methods
        //
        // Description: Compare byte blocks
        // In  : [in] byte [] src1Block - Byte array to be compared
        //     : [in] int src1Offset    - starting offset of src1Block
        //     : [in] byte [] src2Block - Byte array to be compared
        //     : [in] int src2Offset    - starting offset of src2Block
        //     : [in] int count         - number of bytes to compare
        // Out : size comparison
        //     :  Value        Condition
        //     :  > 0          the byte at src1Block[src1Offset+n] is greater than
        //     :               the byte at src2Block[src2Offset+n] where n is
        //     :               the position where the comparison stopped
        //     :  0            all of the bytes in src1Block[src1Offset+n] are equal
        //     :               in value to the byte at src2Block[src2Offset+n] where
        //     :               n=0,1, .. count-1
        //     :
        //     :  < 0          the byte at src1Block[src1Offset+n] is less than
        //     :               the byte at src2Block[src2Offset+n] where n is
        //     :               the position where the comparison stopped
        //
        public static int Compare(byte[] src1Block, int src1Offset, byte[] src2Block, int src2Offset, int count)
        {
            // A zero count compares equal without touching either array, so a null or empty block
            // is accepted here.
            if(count == 0)
                return 0;

            int i = 0;
            int j = 0;
            int k = 0;
		   
            for(i=0, j=src1Offset, k=src2Offset; 
                i<count;
                i++, j++, k++)
                if(src1Block[j] != src2Block[k])
                    break;

            // The loop ran to the end with no mismatch, so the blocks are equal.
            if(i >= count) 
                return 0;

            // The difference of the first unequal bytes taken unsigned: 0x10 against 0xF0 gives
            // -224, so callers should test only the sign.
            return (int)src1Block[j] - (int)src2Block[k];
        }

        //
        // Compare methods: overload
        //
        // Description: Compare byte blocks
        //
        public static int Compare(byte[] src1Block, byte[] src2Block, int count)
        {
            return Compare(src1Block, 0, src2Block, 0, count);
        }


        //
        // Compare methods: Array version
        //
        // Description: Compare byte blocks
        //
        public static int Compare(Array src1Array, int src1Offset, Array src2Array, int src2Offset, int count)
        {

            // Both ranges are copied into fresh byte arrays so the byte overload can compare them;
            // offsets are byte positions in the source arrays.
            byte[] src1Block = new byte[count];
            System.Buffer.BlockCopy(src1Array, src1Offset, src1Block, 0,     count);

            byte[] src2Block = new byte[count];
            System.Buffer.BlockCopy(src2Array, src2Offset, src2Block, 0,     count);

            return Compare(src1Block, 0, src2Block, 0, count);
        }

        //
        // Compare methods: Array version, overload
        //
        // Description: Compare byte blocks
        //
        public static int Compare(Array src1Array, Array src2Array, int count)
        {
            return Compare(src1Array, 0, src2Array, 0, count);
        }

    }
}
