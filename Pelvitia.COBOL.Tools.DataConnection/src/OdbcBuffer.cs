/*
 * Pins a managed array of T so native calls can write into it at a fixed address, and releases the
 * pin through SafeHandle disposal.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    public class OdbcBuffer<T> : SafeHandle
    {
        public OdbcBuffer(int size)
            : base(IntPtr.Zero, true)
        {
            try
            {
                T[] block = new T[size];
                // The GCHandle's IntPtr form is stored as the SafeHandle value and cast back to a
                // GCHandle in every accessor; GCHandle.Alloc throws for element types that cannot
                // be pinned.
                this.handle = (IntPtr)GCHandle.Alloc(block, GCHandleType.Pinned);
            }
            catch
            {
                // On failure the handle is still zero, so IsInvalid reports true.
                Dispose();
            }
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            if (!IsInvalid)
            {
                if (((GCHandle)handle).IsAllocated)
                {
                    ((GCHandle)handle).Free();
                }
                handle = IntPtr.Zero;
            }
            return true;
        }

        public T[] Block
        {
            get
            {
                return (T[])((GCHandle)handle).Target;
            }
        }

        public IntPtr Address
        {
            get
            {
                return ((GCHandle)handle).AddrOfPinnedObject();
            }
        }

        public int Length
        {
            get
            {
                return ((Array)((GCHandle)handle).Target).Length;
            }
        }
    }
}
