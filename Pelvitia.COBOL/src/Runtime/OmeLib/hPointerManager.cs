using System;
using System.Runtime.CompilerServices;

using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    /// <summary>
    /// Maps byte arrays to 32-bit handles. The top bits pick the size class, the middle bits pick a
    /// slot, and the low bits carry an offset. Zero is kept as the null handle.
    /// </summary>
    public static class hPointerManager
    {
        /// <summary>
        /// Error message number.
        /// </summary>
        private const int ErrorMessageNo = 231;

        /// <summary>
        /// Error message output flag.
        /// </summary>
        private const uint ErrorMessageFg = 0x000000C0;    // 1100 0000

        /// <summary>
        /// hPointer info enum.
        /// </summary>
        private enum ePtrType : int
        {
            /// <summary>
            /// Returned for data areas larger than 16MB, and for handle 0.
            /// </summary>
            COBNULL = 0,      // Null pointer
            COB64K = 1,       // Pointer management header (64K)
            COB1M = 2,        // Pointer management header (1M)
            COB16M = 3,       // Pointer management header (16M)
        }

        /// <summary>
        /// hPointer manager table (64KB area range)
        /// </summary>
        static readonly Table sTable64K;

        /// <summary>
        /// hPointer manager table (1MB area range)
        /// </summary>
        static readonly Table sTable1M;

        /// <summary>
        /// hPointer manager table (16MB area range)
        /// </summary>
        static readonly Table sTable16M;

        /// <summary>
        /// Static constructor.
        /// </summary>
        static hPointerManager()
        {
            //ubitMask, iMaxIndexBitSize, iTableBitSize, iOffsetBitSize

            // Create a table of 16MB or less
            // hPointer(bit): [1][TableIndex:1][hPointerTableIndex:6][Offset:24]
            sTable16M = new Table(0b100u << 29, 7, 6, 24);         // 0x80000000, MaxIndexBitSize(7), TableBitSize(6), OffsetBitSize(24)

            // Create a table of 1MB or less
            // hPointer(bit): [01][TableIndex:4][hPointerTableIndex:6][Offset:20]
            sTable1M = new Table(0b010u << 29, 10, 6, 20);         // 0x40000000, MaxIndexBitSize(10), TableBitSize(6), OffsetBitSize(20)

            // Create a table of 64KB or less
            // hPointer(bit): [00][TableIndex:8][hPointerTableIndex:6][Offset:16]
            sTable64K = new Table(0b000u << 29, 14, 6, 16);        // 0x00000000, MaxIndexBitSize(14), TableBitSize(6), OffsetBitSize(16)
        }

        /// <summary>
        /// Gets the hPointer type for the data area.
        /// </summary>
        /// <param name="COBBytes">COBOL data area</param>
        /// <returns>hPointer type</returns>
        private static ePtrType GetType(Byte[] COBBytes)
        {
            // Size classes follow the array's total length, not the referenced slice. For example,
            // a 70000-byte array goes to the 1M table even when only 4 bytes are referenced.
            ePtrType iRetType = ePtrType.COBNULL;

            int iLen = COBBytes.Length;

            if (iLen <= 65536)
            {
                iRetType = ePtrType.COB64K;
            }
            else if (iLen <= 1048576)
            {
                iRetType = ePtrType.COB1M;
            }
            else if (iLen <= 16777216)
            {
                iRetType = ePtrType.COB16M;
            }

            return iRetType;
        }

        /// <summary>
        /// Gets the hPointer type for the pointer.
        /// </summary>
        /// <param name="hPointer">Pointer</param>
        /// <returns>hPointer type</returns>
        private static ePtrType GetType(UInt32 hPointer)
        {
            ePtrType iRetType = ePtrType.COBNULL;

            if (hPointer != 0)
            {
                // Only the top two bits are tested. Both 10 and 11 mean 16M, because a 16M handle
                // uses bit 30 as its table index.
                switch (hPointer & 0xC0000000)
                {
                    case 0x00000000: // 00
                        iRetType = ePtrType.COB64K;
                        break;

                    case 0x40000000: // 01
                        iRetType = ePtrType.COB1M;
                        break;

                    default:         // 10, 11
                        iRetType = ePtrType.COB16M;
                        break;
                }
            }

            return iRetType;
        }

        /// <summary>
        /// Converts COBOL to hPointer.
        /// </summary>
        /// <param name="COBBytes">COBOL data area</param>
        /// <param name="iOffset">Index of the start byte</param>
        /// <param name="iLength">Length of the bytes</param>
        /// <returns>Pointer</returns>
        public static UInt32 COBOLTohPointer(Byte[] COBBytes, Int32 iOffset, Int32 iLength)
        {
            // Offset -1 means a fresh allocation: the entry is always added and never shared.
            // Offset 0 or more first reuses any slot that already holds the same array, so one
            // array keeps one slot.
            UInt32 uRetPtr = 0;

            // Runs before any table access, so SQLCLR aborts even for null or invalid input.
            CheckOnSQLCLR();

            // Null arrays, offsets below -1 and lengths of 0 or less return handle 0 without
            // touching any table. iLength is not stored in the handle.
            if (COBBytes != null && iOffset >= -1 && iLength > 0)
            {
                Table hTable = null;

                switch (GetType(COBBytes))
                {
                    case ePtrType.COB64K:
                        hTable = hPointerManager.sTable64K;
                        break;

                    case ePtrType.COB1M:
                        hTable = hPointerManager.sTable1M;
                        break;

                    case ePtrType.COB16M:
                        hTable = hPointerManager.sTable16M;
                        break;

                    default:
                        InlineMessage.JMP1OMES(ErrorMessageNo, ErrorMessageFg, null, new string[] { "Pointer cannot be used for data areas exceeding 16MB." });
                        // Only reached when the message call returns. The handle then stays 0.
                        return 0; // The program does not continue after reaching this location.
                }

                // For a fresh allocation (-1) the search is skipped, so a new slot is always
                // taken.
                if (iOffset >= 0)
                {
                    uRetPtr = hTable.Search(COBBytes, iOffset);
                }

                if (uRetPtr == 0)
                {
                    uRetPtr = hTable.Add(COBBytes, iOffset);
                }
            }

            return uRetPtr;
        }

        /// <summary>
        /// Converts hPointer to COBOL data.
        /// </summary>
        /// <param name="hPointer">Pointer</param>
        /// <returns>COBOL data area</returns>
        public static COBOLData hPointerToCOBOLData(UInt32 hPointer)
        {
            // Handle 0 gives a COBOLData with a null area, offset 0 and length 0.
            Byte[] COBBytes = null;
            Int32 iOffset = 0;
            Int32 iLength = 0;

            CheckOnSQLCLR();

            if (hPointer != 0)
            {
                switch (GetType(hPointer))
                {
                    case ePtrType.COB64K:
                        return sTable64K.Query(hPointer);

                    case ePtrType.COB1M:
                        return sTable1M.Query(hPointer);

                    case ePtrType.COB16M:
                        return sTable16M.Query(hPointer);
                }
            }

            // Only reached for handle 0, because every nonzero handle maps to one of the three
            // types.
            return new COBOLData(COBBytes, iOffset, iLength);
        }

        /// <summary>
        /// Allocates a memory block for a new data area.
        /// </summary>
        /// <param name="iSize">Size of the allocated data area</param>
        /// <remarks>
        /// A data area allocated here can be released with DeleteCOBOLBytes.
        /// </remarks>
        /// <returns>Address of the allocated data area</returns>
        public static UInt32 NewCOBOLBytes(Int32 iSize)
        {
            UInt32 uRetPtr = 0;

            // Sizes of 0 or less, or above 16MB, return 0 without allocating.
            if (0 < iSize && iSize <= 16777216)
            {
                try
                {
                    // Offset -1 makes Table.Add keep a strong reference to the new array, so it
                    // stays alive until DeleteCOBOLBytes, even with no other holder.
                    uRetPtr = COBOLTohPointer(new Byte[iSize], -1 /*iOffset*/, iSize);
                }
                catch (COBOLRuntimeException ex)
                {
                    // Runtime exceptions go back to the caller. Any other exception is reported
                    // through the error message instead.
                    throw ex;
                }
                catch (Exception ex)
                {
                    InlineMessage.JMP1OMES(ErrorMessageNo, ErrorMessageFg, ex, new string[] { "Exception occurred." });
                    return 0; // The program does not continue after reaching this location.
                }
            }

            return uRetPtr;
        }

        /// <summary>
        /// Removes existing hPointer.
        /// </summary>
        /// <param name="hPointer">Pointer</param>
        /// <returns>Removal result</returns>
        public static Boolean DeleteCOBOLBytes(UInt32 hPointer)
        {
            // Deletes only entries created by NewCOBOLBytes. Handles to arrays registered through
            // COBOLTohPointer return false and stay valid.
            CheckOnSQLCLR();

            if (hPointer != 0)
            {
                switch (GetType(hPointer))
                {
                    case ePtrType.COB64K:
                        return sTable64K.Delete(hPointer);

                    case ePtrType.COB1M:
                        return sTable1M.Delete(hPointer);

                    case ePtrType.COB16M:
                        return sTable16M.Delete(hPointer);
                }
            }

            return false;
        }

        /// <summary>
        /// Searches for the hPointer of the data area and removes it.
        /// </summary>
        /// <param name="COBBytes">COBOL data area</param>
        public static void ReleaseCOBOLBytes(Byte[] COBBytes)
        {
            CheckOnSQLCLR();

            if (COBBytes != null)
            {
                // The table is chosen from the array length, so it must match the table the array
                // was registered in. A handle offset is not needed here.
                switch (GetType(COBBytes))
                {
                    case ePtrType.COB64K:
                        sTable64K.Release(COBBytes);
                        break;

                    case ePtrType.COB1M:
                        sTable1M.Release(COBBytes);
                        break;

                    case ePtrType.COB16M:
                        sTable16M.Release(COBBytes);
                        break;
                }
            }
        }

        /// <summary>
        /// Copies a pointer.
        /// </summary>
        /// <param name="COBByteTo">OPDx</param>
        /// <param name="iOffsetTo">0</param>
        /// <param name="iLengthTo">4</param>
        /// <param name="iTempfg">0</param>
        /// <param name="COBByteFrom">OPDx</param>
        /// <param name="iOffsetFrom">0</param>
        /// <param name="iLengthFrom">4</param>
        public static void MovehPointer(Byte[] COBByteTo, Int32 iOffsetTo, Int32 iLengthTo, Int32 iTempfg,
                                        Byte[] COBByteFrom, Int32 iOffsetFrom, Int32 iLengthFrom)
        {
            // A handle is exactly 4 bytes. The lengths and iTempfg are ignored, and both arrays
            // must hold 4 bytes from their offsets.
            COBByteTo[iOffsetTo] = COBByteFrom[iOffsetFrom];
            COBByteTo[iOffsetTo + 1] = COBByteFrom[iOffsetFrom + 1];
            COBByteTo[iOffsetTo + 2] = COBByteFrom[iOffsetFrom + 2];
            COBByteTo[iOffsetTo + 3] = COBByteFrom[iOffsetFrom + 3];
        }

        /// <summary>
        /// Aborts if the current runtime is SQLCLR.
        /// </summary>
        private static void CheckOnSQLCLR()
        {
            // In SQLCLR the area is discarded on each call, so no handle could outlive a call.
            PCB PCB = Management.JMP1PCBD();

            // In SQLCLR, the area is discarded each time the program is called, so the program cannot function.
            if (PCB.PCBBSQLCLR)
            {
                string MessageText = COBOLMessage.JMP1MESS(PCB, 170, 0, null, new string[] { "POINTER" });
                Abend.JMP1ABND(PCB, 170, MessageText);
            }
        }

        /// <summary>
        /// hPointer management data class
        /// </summary>
        private class hPointerTable
        {
            /// <summary>
            /// The maximum number of pointers
            /// </summary>
            private readonly Int16 roMaxCount;

            /// <summary>
            /// Start index for free space search.
            /// </summary>
            private volatile Int16 NextIndex;

            /// <summary>
            /// Count of stored pointers.
            /// </summary>
            private volatile Int16 PointerCount;

            /// <summary>
            /// Record of allocated or deallocated memory.
            /// </summary>
            private volatile byte[][] bAlloc;

            /// <summary>
            /// Collect pointers of COBOL data areas.
            /// </summary>
            private volatile WeakReference[] COBOLBytesTable;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="iTableSize">Size</param>
            public hPointerTable(Int32 iTableSize)
            {
                // The slot count must fit in Int16. The only size used here is 64, set by the 6
                // slot bits.
                roMaxCount = (Int16)iTableSize;
                NextIndex = 0;
                PointerCount = 0;

                // Slots hold weak references, so a registered array can still be garbage
                // collected. bAlloc holds the strong reference for arrays allocated here.
                COBOLBytesTable = new WeakReference[iTableSize];
                bAlloc = new byte[iTableSize][];
            }

            /// <summary>
            /// Add COBOL data areas and get available indexes in pairs.
            /// </summary>
            /// <param name="COBBytes">COBOL data area</param>
            /// <returns>Index</returns>
            public UInt32 Add(Byte[] COBBytes)
            {
                UInt32 iRetIndex = UInt32.MaxValue;
                // Callers check IsTableFull first. When the table is full, the message is raised
                // and UInt32.MaxValue is returned.
                lock (this)
                {
                    if (PointerCount < roMaxCount)
                    {
                        // When NextIndex has run off the end, the table is rescanned from slot 0
                        // for the first empty slot. PointerCount < roMaxCount guarantees one
                        // exists.
                        if (NextIndex >= roMaxCount)
                        {
                            NextIndex = 0;
                            while (COBOLBytesTable[NextIndex] != null && NextIndex < roMaxCount)
                            {
                                NextIndex++;
                            }
                        }

                        iRetIndex = (UInt32)NextIndex;

                        // The reference is weak and is not tracked after resurrection (false).
                        COBOLBytesTable[iRetIndex] = new WeakReference(COBBytes, false);
                        PointerCount++;

                        // Find where to start searching for free space next time.
                        Int32 i = NextIndex + 1;
                        // An entry whose data area has been collected by garbage collection is released and reused.
                        while (i < roMaxCount && COBOLBytesTable[i] != null)
                        {
                            if (!COBOLBytesTable[i].IsAlive)
                            {
                                // Reclaims only the first dead slot after the new one. That slot
                                // then becomes the next insertion point, and the scan stops there.
                                Release((UInt32)i);
                                break;
                            }

                            i++;
                        }
                        // May equal roMaxCount. IsLastEntryArrival then reports true, so the outer
                        // Table rebalances.
                        NextIndex = (Int16)i;
                    }
                    else
                    {
                        InlineMessage.JMP1OMES(ErrorMessageNo, ErrorMessageFg, null, new string[] { "Managed pointer table is full." });
                    }
                }

                return iRetIndex;
            }

            /// <summary>
            /// Search for an index from an array of pairs of COBOL data area and index.
            /// </summary>
            /// <param name="COBBytes">COBOL data area</param>
            /// <returns>index</returns>
            public UInt32 Search(Byte[] COBBytes)
            {
                // Counting live slots lets the scan stop once every stored entry has been seen,
                // without walking empty tail slots.
                Int16 icnt = 0;

                lock (this)
                {
                    // Search until the frequency reaches the number of storages.
                    for (UInt32 i = 0; i < roMaxCount && icnt < PointerCount; i++)
                    {
                        WeakReference WeakRef = COBOLBytesTable[i];
                        if (WeakRef != null)
                        {
                            icnt++;

                            // Check if the references are the same.
                            if (COBBytes.Equals(WeakRef.Target))
                            {
                                if (WeakRef.IsAlive)
                                {
                                    return i; // Memory space remains
                                }
                                else
                                {
                                    // Garbage collection has reclaimed that memory space. 
                                    // Get rid of the bad information.
                                    Release(i);
                                    break;
                                }
                            }
                        }
                    }
                }

                return UInt32.MaxValue; // Memory space not found
            }

            /// <summary>
            /// Retrieves the COBOL data area corresponding to the specified index.
            /// </summary>
            /// <param name="uindex">Index</param>
            /// <returns>COBOL data area</returns>
            public Byte[] Query(UInt32 uindex)
            {
                WeakReference WeakRef = null;
                Byte[] bQueyVal = null;

                // A check without the lock first skips the lock for empty slots. The check is
                // repeated under the lock because another thread may have released the slot.
                if (COBOLBytesTable[uindex] != null)
                {
                    lock (this)
                    {
                        if ((WeakRef = COBOLBytesTable[uindex]) != null)
                        {
                            // Target is read before IsAlive so the returned array is held
                            // strongly. If the area has been collected, the slot is freed and null
                            // is returned.
                            bQueyVal = (Byte[])WeakRef.Target;

                            if (!WeakRef.IsAlive)
                            {
                                // Garbage collection has reclaimed that memory space. 
                                // Get rid of the bad information.
                                Release(uindex);
                                return null;
                            }
                        }
                    }
                }

                return bQueyVal;
            }

            /// <summary>
            /// Releases the entry at the specified index.
            /// </summary>
            /// <param name="uindex">Index</param>
            public void Release(UInt32 uindex)
            {
                // Same double check as in Query. PointerCount drops only when a slot is actually
                // cleared, so repeated releases are harmless.
                if (COBOLBytesTable[uindex] != null)
                {
                    lock (this)
                    {
                        if (COBOLBytesTable[uindex] != null)
                        {
                            COBOLBytesTable[uindex] = null;
                            bAlloc[uindex] = null;
                            PointerCount--;
                        }
                    }
                }
            }

            /// <summary>
            /// Records the data area allocated for the specified index.
            /// </summary>
            /// <param name="uindex">Index</param>
            /// <param name="COBBytes">COBOL data area</param>
            public void SetAlloc(UInt32 uindex, Byte[] COBBytes)
            {
                bAlloc[uindex] = COBBytes;
            }

            /// <summary>
            /// Checks whether the specified index holds an allocated data area.
            /// </summary>
            /// <param name="uindex">Index</param>
            /// <returns>Allocated</returns>
            public Boolean IsAlloc(UInt32 uindex)
            {
                return bAlloc[uindex] != null;
            }

            /// <summary>
            /// Checks whether the table is full.
            /// </summary>
            /// <returns>Full</returns>
            public Boolean IsTableFull()
            {
                // PointerCount counts slots whose areas were collected but not yet released. A
                // table can report full until GC() runs.
                return PointerCount >= roMaxCount;
            }

            /// <summary>
            /// Checks whether the search start index has reached the end of the table.
            /// </summary>
            /// <returns>Reached</returns>
            public Boolean IsLastEntryArrival()
            {
                return NextIndex >= roMaxCount;
            }

            /// <summary>
            /// Releases entries whose data areas have been collected by garbage collection.
            /// </summary>
            /// <returns>Count of entries not released</returns>
            public Int32 GC()
            {
                // Returns the number of slots not released, empty slots included. For example, a
                // 64-slot table with 3 dead entries returns 61.
                Int32 GCCount = 0;

                lock (this)
                {
                    for (UInt32 i = 0; i < roMaxCount; i++)
                    {
                        WeakReference WeakRef = COBOLBytesTable[i];
                        if (WeakRef != null && !WeakRef.IsAlive)
                        {
                            // Garbage collection has reclaimed that memory space. 
                            // Initialize information for the memory space with garbage collected.
                            Release(i);
                        }
                        else
                        {
                            GCCount++;
                        }
                    }
                }

                return GCCount;
            }
        }

        /// <summary>
        /// hPointer manager table
        /// </summary>
        private class Table
        {
            /// <summary>
            /// Data area that occupies the first index so that no pointer is zero.
            /// </summary>
            private readonly Byte[] dummybytes;

            /// <summary>
            /// Pointer flag.
            /// </summary>
            private readonly uint robitMask;

            /// <summary>
            /// Mask of the pointer table index = (1 << (iMaxIndexBitSize - iTableBitSize)) - 1.
            /// </summary>
            private readonly Int32 roIndex1Mask;

            /// <summary>
            /// Mask of the index within a pointer table = (1 << iTableBitSize) - 1.
            /// </summary>
            private readonly Int32 roIndex2Mask;

            /// <summary>
            /// (1 << iOffsetBitSize) - 1.
            /// </summary>
            private readonly Int32 roOffsetMask;

            /// <summary>
            /// bits to indicate all indexes that can be stored.
            /// </summary>
            private readonly byte roMaxIndexBitSize;

            /// <summary>
            /// bits to indicate the index within a pointer table.
            /// </summary>
            private readonly byte roTableBitSize;

            /// <summary>
            /// bits to indicate the offset within the COBOL data area.
            /// </summary>
            private readonly byte roOffsetBitSize;

            /// <summary>
            /// Maximum number of pointer tables.
            /// </summary>
            private readonly Int32 roTableMax;

            /// <summary>
            /// The maximum number of pointers that can be stored in the pointer table.
            /// </summary>
            private readonly Int32 rohPointerTableMax;

            /// <summary>
            /// Number of pointer tables created.
            /// </summary>
            private volatile UInt32 mMaxIndex;

            /// <summary>
            /// Pointer table that was first free or released after the filled pointer table.
            /// </summary>
            private volatile UInt32 mNextIndex;

            /// <summary>
            /// Pointer table
            /// </summary>
            private volatile hPointerTable[] mTable;

            /// <summary>
            /// Estimated number of valid pointers.
            /// </summary>
            private Int32 valid_count;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="ubitMask">Pointer flag</param>
            /// <param name="iMaxIndexBitSize">Bits of all indexes</param>
            /// <param name="iTableBitSize">Bits of the index within a pointer table</param>
            /// <param name="iOffsetBitSize">Bits of the offset</param>
            public Table(UInt32 ubitMask, Int32 iMaxIndexBitSize, Int32 iTableBitSize, Int32 iOffsetBitSize)
            {
                this.robitMask = ubitMask;

                // Example for the 1M table (10 index bits, 6 slot bits): 16 tables with 64 slots
                // each, giving a table mask of 0xF and a slot mask of 0x3F.
                this.roIndex1Mask = (1 << (iMaxIndexBitSize - iTableBitSize)) - 1;  //Max Mask
                this.roIndex2Mask = ((1 << iTableBitSize) - 1);                     //hpointer Mask
                this.roOffsetMask = ((1 << iOffsetBitSize) - 1);                    //Offset Mask

                //bit
                this.roMaxIndexBitSize = (byte)iMaxIndexBitSize;                    //Bits of the maximum pointer table
                this.roTableBitSize = (byte)iTableBitSize;                          //Pointer data pointer bits
                this.roOffsetBitSize = (byte)iOffsetBitSize;                        //Offset data pointer bits

                //cal
                this.roTableMax = (1 << this.roMaxIndexBitSize) / (1 << this.roTableBitSize); //Maximum number of pointer tables
                this.rohPointerTableMax = 1 << this.roTableBitSize;                           //Maximum number of pointers in pointer table.

                //var
                this.mMaxIndex = 0;
                this.mNextIndex = 0;

                mTable = new hPointerTable[this.roTableMax];
                // Placed in table 0, slot 0 (see Add), so a 64K handle for table 0, slot 0, offset
                // 0 would be 0, the null handle, and is never produced.
                dummybytes = new Byte[1];
                valid_count = 0;
            }

            /// <summary>
            /// Make and get hPointer.
            /// </summary>
            /// <param name="uindex1">The index of hPointerTable array corresponding to the pointer information.</param>
            /// <param name="uindex2">The index of hPointer with pointer table</param>
            /// <param name="iOffset">The offset of the COBOL data area</param>
            /// <returns>Pointer</returns>
            private UInt32 MkhPointer(UInt32 uindex1, UInt32 uindex2, Int32 iOffset)
            {
                // Example for the 1M table: table 3, slot 5 and offset 0x10 give 0x40000000 |
                // 3<<26 | 5<<20 | 0x10 = 0x4C500010. The offset is not masked, so it must fit in
                // roOffsetBitSize bits.
                return robitMask | (uindex1 << (roOffsetBitSize + roTableBitSize)) | (uindex2 << roOffsetBitSize) | (uint)iOffset;
            }

            /// <summary>
            /// Take information from hPointer.
            /// </summary>
            /// <param name="hPointer">Pointer</param>
            /// <param name="uindex1">The index of hPointerTable array corresponding to the pointer information.</param>
            /// <param name="uindex2">The index of hPointer with pointer table</param>
            /// <param name="iOffset">The offset of the COBOL data area</param>
            private void GetInfo(UInt32 hPointer, out UInt32 uindex1, out UInt32 uindex2, out Int32 iOffset)
            {
                // Inverse of MkhPointer. The size-class flag bits are dropped by the table mask.
                uindex1 = (UInt32)((hPointer >> (roOffsetBitSize + roTableBitSize)) & roIndex1Mask);
                uindex2 = (UInt32)((hPointer >> roOffsetBitSize) & roIndex2Mask);
                iOffset = (Int32)(hPointer & roOffsetMask);
            }

            /// <summary>
            /// Add COBOL data area.
            /// </summary>
            /// <param name="COBBytes">COBOL data area</param>
            /// <param name="iOffset">Offset</param>
            /// <returns>Pointer</returns>
            public UInt32 Add(Byte[] COBBytes, Int32 iOffset)
            {
                UInt32 hPointer = 0;
                UInt32 uindex1 = 0;
                UInt32 uindex2 = 0;
                Boolean bAlloc = false;

                // -1 marks an allocation owned by this table, treated as offset 0. Other negative
                // offsets are rejected.
                if (iOffset < 0)
                {
                    if (iOffset == -1)
                    {
                        bAlloc = true;
                        iOffset = 0;
                    }
                    else
                    {
                        InlineMessage.JMP1OMES(ErrorMessageNo, ErrorMessageFg, null, new string[] { "Pointer is outside the bounds of the data area." });
                        return 0; // The program does not continue after reaching this location.
                    }
                }

                lock (this)
                {
                    if (!bAlloc)
                    {
                        // A non-allocating add returns the existing handle for the same array,
                        // with the new offset.
                        hPointer = Search(COBBytes, iOffset);
                        if (hPointer != 0)
                        {
                            return hPointer;
                        }
                    }

                    uindex1 = this.mNextIndex;
                    // Searching starts at mNextIndex, then runs forward to mMaxIndex, then wraps
                    // to the start. A new table is created only when every existing table is full.
                    if (mTable[uindex1] == null || mTable[uindex1].IsTableFull())
                    {
                        //Starting from the full pointer table, find a pointer table that has free space after the registered pointer table.
                        for (uindex1 = this.mNextIndex + 1; uindex1 < this.mMaxIndex; uindex1++)
                        {
                            if (!mTable[uindex1].IsTableFull())
                            {
                                break;
                            }
                        }

                        if (uindex1 >= this.mMaxIndex)
                        {
                            //Next, starting from the beginning to the previous search, find if there is a pointer table with free space that was released due to garbage collection.
                            for (uindex1 = 0; uindex1 < this.mNextIndex; uindex1++)
                            {
                                if (!mTable[uindex1].IsTableFull())
                                {
                                    break;
                                }
                            }

                            if (uindex1 >= this.mNextIndex)
                            {
                                if (this.mMaxIndex >= this.roTableMax)
                                {
                                    InlineMessage.JMP1OMES(ErrorMessageNo, ErrorMessageFg, null, new string[] { "Managed pointer table is full." });
                                    return 0; // The program does not continue after reaching this location.
                                }

                                //Create a new pointer table.
                                uindex1 = this.mMaxIndex;
                                mTable[uindex1] = new hPointerTable(this.rohPointerTableMax);

                                // The very first table reserves slot 0 for dummybytes before any
                                // real entry, keeping handles nonzero.
                                if (uindex1 == 0)
                                {
                                    uindex2 = mTable[0].Add(dummybytes);
                                }

                                this.mMaxIndex = uindex1 + 1;
                            }
                        }

                        this.mNextIndex = uindex1;
                    }

                    uindex2 = mTable[uindex1].Add(COBBytes);

                    // Runs after an insert reaches the end of its table. It either moves
                    // mNextIndex to a later table that is not full, or sweeps every table.
                    if (mTable[uindex1].IsLastEntryArrival())
                    {
                        Int32 current_count = 0;
                        Boolean retried = false;
                        UInt32 next_index;

                        for (next_index = uindex1; next_index < this.mMaxIndex - 1; next_index++)
                        {
                            if (!mTable[next_index].IsTableFull())
                                break;
                        }
                        if (next_index == this.mMaxIndex - 1)
                        {
                            // A forced collection runs only when the last table is full and either
                            // the table limit is reached or slot capacity exceeds twice the last
                            // valid count.
                            if (next_index == this.roTableMax - 1 || this.mMaxIndex * this.rohPointerTableMax > valid_count * 2)
                            {
                                if (mTable[next_index].IsTableFull())
                                {
                                    System.GC.Collect();
                                    retried = true;
                                }
                            }
                            for (next_index = 0; next_index < this.mMaxIndex; next_index++)
                            {
                                current_count += mTable[next_index].GC();
                            }
                            // valid_count only falls, unless a forced collection ran, so it tracks
                            // a low estimate of live entries.
                            if (retried || current_count < valid_count)
                                valid_count = current_count;

                            this.mNextIndex = 0;
                        }
                        else
                            this.mNextIndex = next_index;
                    }

                    // Keeps a strong reference so the allocated area outlives its callers until
                    // Delete.
                    if (bAlloc)
                    {
                        mTable[uindex1].SetAlloc(uindex2, COBBytes);
                    }
                }

                return MkhPointer(uindex1, uindex2, iOffset);
            }

            /// <summary>
            /// Search for an index from an array of pairs of COBOL data area and index.
            /// </summary>
            /// <param name="COBBytes">COBOL data area</param>
            /// <returns>index</returns>
            public UInt32 Search(Byte[] COBBytes, Int32 iOffset)
            {
                UInt32 hPointer = 0;
                UInt32 uindex2 = 0;

                // Here hPointer holds a table index, not a handle. The first table holding the
                // array wins.
                for (hPointer = 0; hPointer < this.mMaxIndex; hPointer++)
                {
                    if (mTable[hPointer] != null)
                    {
                        uindex2 = mTable[hPointer].Search(COBBytes);
                        if (uindex2 != UInt32.MaxValue)
                        {
                            return MkhPointer(hPointer, uindex2, iOffset);
                        }
                    }
                }

                return 0;
            }

            /// <summary>
            /// hPointer gets COBOL data.
            /// </summary>
            /// <param name="hPointer">Pointer</param>
            /// <returns>COBOL data area</returns>
            public COBOLData Query(UInt32 hPointer)
            {
                UInt32 uindex1 = 0;
                UInt32 uindex2 = 0;
                Int32 iOffset = 0;

                Int32 iLength = 0;
                Byte[] bRetVal = null;

                GetInfo(hPointer, out uindex1, out uindex2, out iOffset);

                // An all-zero table, slot and offset is table 0's dummy slot and yields an empty
                // COBOLData.
                if (uindex1 != 0 || uindex2 != 0 || iOffset != 0)
                {
                    if (mTable[uindex1] != null)
                    {
                        bRetVal = mTable[uindex1].Query(uindex2);

                        if (bRetVal != null)
                        {
                            // The offset must lie inside the array. The length runs to the array's
                            // end, for example 100 bytes at offset 30 gives length 70.
                            if (bRetVal.Length > iOffset)
                            {
                                iLength = bRetVal.Length - iOffset;
                            }
                            else
                            {
                                InlineMessage.JMP1OMES(ErrorMessageNo, ErrorMessageFg, null, new string[] { "Pointer is outside the bounds of the data area." });
                                return new COBOLData(null, 0, 0); // The program does not continue after reaching this location.
                            }
                        }
                        else
                        {
                            InlineMessage.JMP1OMES(ErrorMessageNo, ErrorMessageFg, null, new string[] { "Data area for the pointer has been freed." });
                            return new COBOLData(null, 0, 0); // The program does not continue after reaching this location.
                        }
                    }
                    else
                    {
                        InlineMessage.JMP1OMES(ErrorMessageNo, ErrorMessageFg, null, new string[] { "Data area for the pointer has been freed." });
                        return new COBOLData(null, 0, 0); // The program does not continue after reaching this location.
                    }
                }

                return new COBOLData(bRetVal, iOffset, iLength);
            }

            /// <summary>
            /// Remove existing hPointer.
            /// </summary>
            /// <param name="hPointer">Pointer</param>
            /// <returns>Removal result</returns>
            public Boolean Delete(UInt32 hPointer)
            {
                UInt32 uindex1 = 0;
                UInt32 uindex2 = 0;
                Int32 iOffset = 0;

                if (hPointer != 0)
                {
                    GetInfo(hPointer, out uindex1, out uindex2, out iOffset);
                    if (mTable[uindex1] != null)
                    {
                        // Locks the sub-table so IsAlloc and Release see the same state. The same
                        // lock is taken again inside Release.
                        lock (mTable[uindex1])
                        {
                            if (mTable[uindex1].IsAlloc(uindex2))
                            {
                                mTable[uindex1].Release(uindex2);
                                return true;
                            }
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Searches for the hPointer of the data area and removes it.
            /// </summary>
            /// <param name="COBBytes">COBOL data area</param>
            public void Release(Byte[] COBBytes)
            {
                // Search for index from the data area.
                UInt32 hPointer = Search(COBBytes, 0);

                // Ignores handle offsets. Any entry holding this array is freed, whether it was
                // allocated here or not.
                if (hPointer != 0)
                {
                    UInt32 uindex1 = 0;
                    UInt32 uindex2 = 0;
                    Int32 iOffset = 0;

                    GetInfo(hPointer, out uindex1, out uindex2, out iOffset);

                    if (mTable[uindex1] != null)
                    {
                        mTable[uindex1].Release(uindex2);
                    }
                }
            }
        }
    }
}
