using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.InteropServices.Win32
{
    /// <summary>
    /// A basic <see cref="COBOLData"/> marshaler.
    /// A COBOL dataitem is converted by only adding a specific prefix.
    /// </summary>
    public class COBOLDataMarshaler : ICustomMarshaler
    {
        // This table is used for CleanUpNativeData.
        private static Hashtable marshalingDataTable = new Hashtable();

        /// <summary>
        /// Only stored and exposed through Cookie; nothing in this class reads it to change
        /// marshaling.
        /// </summary>
        private string cookie;

        /// <summary>
        /// Gets a cookie string.
        /// </summary>
        public string Cookie
        {
            get { return cookie; }
        }

        /// <summary>
        /// Supports Win32 DLL call.
        /// </summary>
        protected COBOLDataMarshaler(string cookie)
        {
            this.cookie = cookie;
        }

        /// <summary>
        /// Supports Win32 DLL call.
        /// </summary>
        public int GetMarshalingNativeDataSize(COBOLData cobolData, IntPtr nativeData)
        {
            // Delegates so subclasses can change the size lookup; the base looks the pointer up in
            // the shared table and throws if it was not marshaled here.
            return GetMarshalingNativeDataSizeImpl(cobolData, nativeData);
        }

        #region ICustomMarshaler

        /// <summary>
        /// This method is never called.
        /// </summary>
        public virtual void CleanUpManagedData(object obj)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method is called after making a Win32 API call.
        /// <para>
        /// Never overwrite this method. Override
        /// <see cref="COBOLDataMarshaler.FreeNativeDataImpl"/> if necessary.
        /// </para>
        /// <para>
        /// It is guaranteed that nativeData belongs to this marshaler.
        /// </para>
        /// </summary>
        /// <param name="data">
        /// This must be marshaled data.
        /// </param>
        public virtual void CleanUpNativeData(IntPtr data)
        {
            try
            {
                // The table is static and shared by every marshaler instance and thread, so every
                // access takes this lock.
                lock (marshalingDataTable)
                {
                    // Removing a key that is absent does nothing, so cleanup still frees the
                    // memory for a pointer that was never registered.
                    marshalingDataTable.Remove(data);
                }
            }
            finally
            {
                // In the finally block so native memory is released even if the table removal
                // throws.
                FreeNativeDataImpl(data);
            }
        }

        /// <summary>
        /// This method is never called.
        /// </summary>
        public virtual int GetNativeDataSize()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The main part to override.
        /// Before making a Win32 API call.
        /// </summary>
        public virtual IntPtr MarshalManagedToNative(object obj)
        {
            if (!(obj is COBOLData))
            {
                throw InternalUtil.CreateArgumentException(
                    "obj", "COBOLDataMarshaler/NotCOBOLData");
            }

            IntPtr marshaled;
            COBOLData managedData = (COBOLData)obj;
            // A null Block would fail later inside Marshal.Copy; checking here gives the localized
            // message instead.
            if (managedData.Block == null)
            {
                throw InternalUtil.CreateArgumentException(
                    "obj", "COBOLDataMarshaler/NullBlock");
            }

            MarshalingCOBOLData invokeTimeData =
                CreateMarshalingCOBOLDataImpl(managedData);

            // Allocation comes before the try block: if it throws there is nothing to free.
            marshaled = AllocNativeDataImpl(invokeTimeData);

            try
            {
                // Conversion must finish before the pointer is registered, so the table never
                // holds a half-filled buffer.
                ConvertManagedToNativeImpl(invokeTimeData, marshaled);

                lock (marshalingDataTable)
                {
                    // Hashtable.Add throws on a duplicate key; the catch below then frees the
                    // buffer so it does not leak.
                    marshalingDataTable.Add(marshaled, invokeTimeData);
                }
            }
            catch (Exception)
            {
                // Only the buffer needs freeing here; if the Add itself failed, nothing was
                // registered.
                FreeNativeDataImpl(marshaled);
                throw;
            }

            return marshaled;
        }

        /// <summary>
        /// The main part to override.
        /// After making Win32 API call.
        /// </summary>
        public virtual object MarshalNativeToManaged(IntPtr data)
        {
            object cobolData;
            lock (marshalingDataTable)
            {
                // A Hashtable indexer returns null for a missing key, which is what the check
                // below relies on.
                cobolData = marshalingDataTable[data];
            }
            if (cobolData == null)
            {
                throw InternalUtil.CreateArgumentException(
                    "data", "COBOLDataMarshaler/NotMarshaledData");
            }
            MarshalingCOBOLData invokeTimeData =
                (MarshalingCOBOLData)cobolData;

            // Copies the native bytes back into the caller's COBOLData block, so the caller sees
            // results in place.
            ConvertNativeToManagedImpl(data, invokeTimeData);

            // Because the COBOLData object is in the managed side.
            return null;
        }

        #endregion // ICustomMarshaler

        #region for Inheritance

        /// <summary>
        /// Computes native data size from <paramref name="managedData"/>.
        /// Override here if necessary.
        /// </summary>
        protected virtual int GetNativeCOBOLDataSizeImpl(COBOLData managedData)
        {
            // Default is one native byte per managed byte; subclasses may return a different size
            // for encoded text.
            return managedData.Length;
        }

        /// <summary>
        /// Creates a new <see cref="COBOLDataMarshaler.MarshalingCOBOLData"/>
        /// instance and returns it.
        /// Override here if necessary.
        /// </summary>
        protected virtual MarshalingCOBOLData CreateMarshalingCOBOLDataImpl(COBOLData managedData)
        {
            return new MarshalingCOBOLData(managedData, GetNativeCOBOLDataSizeImpl(managedData), null);
        }

        /// <summary>
        /// Allocates memory and returns a pointer to the allocated memory.
        /// The memory will be passed to a Win32 API call.
        /// Override here if necessary.
        /// </summary>
        protected virtual IntPtr AllocNativeDataImpl(MarshalingCOBOLData marshalingData)
        {
            // Must stay paired with FreeNativeDataImpl; overriding one without the other mixes
            // allocators.
            return Marshal.AllocCoTaskMem(marshalingData.NativeDataSize);
        }

        /// <summary>
        /// Frees memory.
        /// This method is called after a Win32 API call.
        /// Override here if necessary.
        /// </summary>
        protected virtual void FreeNativeDataImpl(IntPtr nativeData)
        {
            Marshal.FreeCoTaskMem(nativeData);
        }

        /// <summary>
        /// Takes byte on <paramref name="marshalingData"/>.
        /// And fills <paramref name="nativeData"/> with it.
        /// Override here if necessary.
        /// </summary>
        protected virtual void ConvertManagedToNativeImpl(MarshalingCOBOLData marshalingData, IntPtr nativeData)
        {
            COBOLData managedData = marshalingData.ManagedData;
            // Copies exactly NativeDataSize bytes from Offset; Block must hold at least Offset +
            // NativeDataSize bytes or Marshal.Copy throws.
            Marshal.Copy(
                managedData.Block,
                managedData.Offset,
                nativeData,
                marshalingData.NativeDataSize);
        }

        /// <summary>
        /// Copies data from <paramref name="nativeData"/> to
        /// <paramref name="marshalingData"/>.
        /// Override here if necessary.
        /// </summary>
        protected virtual void ConvertNativeToManagedImpl(IntPtr nativeData, MarshalingCOBOLData marshalingData)
        {
            COBOLData managedData = marshalingData.ManagedData;
            // Same byte count as on the way in, so the native side cannot grow the managed item.
            Marshal.Copy(
                nativeData,
                managedData.Block,
                managedData.Offset,
                marshalingData.NativeDataSize);
        }

        // Supports Win32 DLL call.
        /// <summary>
        /// Override here if necessary.
        /// </summary>
        protected virtual int GetMarshalingNativeDataSizeImpl(COBOLData managedData, IntPtr nativeData)
        {
            MarshalingCOBOLData marshalingData;
            lock (marshalingDataTable)
            {
                // The as-cast yields null both for a missing key and for a foreign value type, and
                // both give the same error.
                marshalingData = marshalingDataTable[nativeData] as MarshalingCOBOLData;

                if (marshalingData == null)
                {
                    throw InternalUtil.CreateArgumentException(
                        "nativeData", "COBOLDataMarshaler/NotMarshaledData");
                }
            }
            return marshalingData.NativeDataSize;
        }

        #endregion // for inheritance

        /// <summary>
        /// Saves marshaling values.
        /// </summary>
        protected class MarshalingCOBOLData
        {
            public COBOLData ManagedData;
            public int NativeDataSize;
            /// <summary>
            /// Always null in the base class; free for subclasses to carry extra per-call state.
            /// </summary>
            public Object Parameter;

            public MarshalingCOBOLData(COBOLData managedData, int nativeDataSize, Object parameter)
            {
                ManagedData = managedData;
                NativeDataSize = nativeDataSize;
                Parameter = parameter;
            }
        }
    }
}
