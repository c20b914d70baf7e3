/*
 * Passes a COBOLData to native code by pinning its byte array and handing over a pointer into it,
 * instead of copying into separate native memory. Each pin's GCHandle is stored in a static table
 * keyed by that pointer, and CleanUpNativeData later frees it. If two arguments resolve to the
 * same address (same block and offset), the table entry becomes a Stack of handles, so every
 * marshal call is matched by one cleanup call. The callee writes straight into the managed block,
 * so nothing is copied back afterwards.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// COBOLData pinned marshaler.
    /// </summary>
    public class COBOLDataThroughMarshaler : COBOLDataMarshaler
    {
        /// <summary>
        /// One shared instance; its base cookie is null and all pinning state lives in the static
        /// table.
        /// </summary>
        private static COBOLDataThroughMarshaler marshaler = new COBOLDataThroughMarshaler();

        /// <remarks>
        /// Pairs of pinned pointer and GCHandle.
        /// </remarks>
        private static Hashtable pinnedHandles = new Hashtable();

        #region for Inheritance

        /// <summary>
        /// Override on inherited classes.
        /// </summary>
        protected COBOLDataThroughMarshaler()
            : base(null) { }

        #endregion // for Inheritance

        /// <summary>
        /// Needed for Win32 DLL call marshaling.
        /// </summary>
        public static ICustomMarshaler GetInstance(string cookie)
        {
            // The cookie is ignored; every caller gets the same instance.
            return marshaler;
        }

        /// <summary>
        /// Called after a Win32 API call is finished.
        /// </summary>
        /// <param name="data">
        /// A pointer of marshaled <see cref="COBOLData"/>.
        /// </param>
        public override void CleanUpNativeData(IntPtr data)
        {
            lock (pinnedHandles)
            {
                GCHandle handle;
                Object obj = pinnedHandles[data];
                // The pointer was never marshaled here, or all of its handles have already been
                // freed.
                if (obj == null)
                {
                    throw InternalUtil.CreateArgumentException(
                        "data", "COBOLDataMarshaler/NotMarshaledData");
                }

                if (obj is GCHandle)
                {
                    handle = (GCHandle)obj;
                    handle.Free();

                    pinnedHandles.Remove(data);
                }
                else if (obj is Stack)
                {
                    Stack stack = (Stack)obj;

                    // Frees the most recently pushed handle; the entry stays until the last one is
                    // popped, so two marshals of one address need two cleanups.
                    handle = (GCHandle)stack.Pop();
                    handle.Free();

                    if (stack.Count == 0)
                    {
                        pinnedHandles.Remove(data);
                    }
                }
                else
                {
                    // This may be impossible.
                    throw new InternalException("There is a invalid mapping in pinned handle hash.");
                }
            }
        }

        /// <summary>
        /// Before a Win32 API call is made,
        /// its arguments are marshal by this marshaler.
        /// </summary>
        public override IntPtr MarshalManagedToNative(object obj)
        {
            if (!(obj is COBOLData))
            {
                throw InternalUtil.CreateArgumentException(
                    "obj", "COBOLDataMarshaler/NotCOBOLData");
            }
            IntPtr marshaled;
            COBOLData managedData = (COBOLData)obj;

            byte[] block = managedData.Block;
            if (block == null)
            {
                throw InternalUtil.CreateArgumentException(
                    "obj", "COBOLDataMarshaler/NullBlock");
            }

            // The pin keeps the garbage collector from moving the array while native code holds
            // the pointer, so the callee's writes land directly in Block.
            GCHandle handle = GCHandle.Alloc(block, GCHandleType.Pinned);
            try
            {
                // Points at the element at Offset, so the callee sees the start of the data item
                // rather than the start of the whole block.
                marshaled = Marshal.UnsafeAddrOfPinnedArrayElement(
                    block, managedData.Offset);

                lock (pinnedHandles)
                {
                    Object obj2 = pinnedHandles[marshaled];
                    if (obj2 == null)
                    {
                        pinnedHandles.Add(marshaled, handle);
                    }
                    else
                    {
                        Stack objStack;
                        // Second pin of the same address: the lone handle is moved into a new
                        // Stack. Example: the first argument stores h1, the second turns it into
                        // [h1, h2], and cleanup pops h2, then h1, then removes the entry.
                        if (obj2 is GCHandle)
                        {
                            objStack = new Stack();
                            objStack.Push(obj2);

                            pinnedHandles[marshaled] = objStack;
                        }
                        else if (obj2 is Stack)
                        {
                            objStack = (Stack)obj2;
                        }
                        else
                        {
                            // This may be impossible
                            throw new InternalException("There is a invalid mapping in pinned handle hash.");
                        }
                        objStack.Push(handle);
                    }
                }
            }
            catch (Exception)
            {
                // Undoes the pin if registration fails, so the array is not left pinned without a
                // table entry to free it.
                handle.Free();
                throw;
            }

            return marshaled;
        }

        /// <summary>
        /// Not supported. ('obj' would be already updated.)
        /// </summary>
        public override object MarshalNativeToManaged(IntPtr data)
        {
            // Nothing to return, because the callee already wrote into the pinned managed block.
            return null;
        }

        /// <summary>
        /// Supports Win32 DLL call.
        /// </summary>
        protected override int GetMarshalingNativeDataSizeImpl(COBOLData managedData, IntPtr nativeData)
        {
            // Uses the item's Length without a table lookup, since no copy was made and the native
            // size equals the managed size.
            return managedData.Length;
        }
    }
}
