using System;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.Tools.DataConnection.Interop
{
    /// <summary>
    /// The OLE DB service components the OLE DB builder control uses: the root enumerator and the
    /// Data Links dialog (IDataInitialize, IDBPromptInitialize).
    /// </summary>
    internal static class OleDBNative
    {
        public static readonly Guid CLSID_DataLinks = new Guid("2206CDB2-19C1-11D1-89E0-00C04FD7A829");
        public static readonly Guid CLSID_OLEDB_ENUMERATOR = new Guid("C8B522D0-5CF3-11CE-ADE5-00AA0044773D");
        // Passed by reference to the COM calls, so it is a field rather than a read-only one.
        public static Guid IID_IDBProperties = new Guid("0C733A8A-2A1C-11CE-ADE5-00AA0044773D");
        public const int CLSCTX_INPROC_SERVER = 1;
        public const int DB_E_CANCELED = unchecked((int)0x80040E4E);
    }

    /// <summary>
    /// IDataInitialize, up to the last method the control calls (the vtable order matters).
    /// </summary>
    [ComImport]
    [Guid("2206CCB1-19C1-11D1-89E0-00C04FD7A829")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDataInitialize
    {
        void GetDataSource(
            [MarshalAs(UnmanagedType.IUnknown)] object pUnkOuter,
            int dwClsCtx,
            [MarshalAs(UnmanagedType.LPWStr)] string pwszInitializationString,
            ref Guid riid,
            [MarshalAs(UnmanagedType.IUnknown)] ref object ppDataSource);

        void GetInitializationString(
            [MarshalAs(UnmanagedType.IUnknown)] object pDataSource,
            [MarshalAs(UnmanagedType.U1)] bool fIncludePassword,
            [MarshalAs(UnmanagedType.LPWStr)] out string ppwszInitString);

        void CreateDBInstance(
            ref Guid clsidProvider,
            [MarshalAs(UnmanagedType.IUnknown)] object pUnkOuter,
            int dwClsCtx,
            [MarshalAs(UnmanagedType.LPWStr)] string pwszReserved,
            ref Guid riid,
            [MarshalAs(UnmanagedType.IUnknown)] out object ppDataSource);
    }

    /// <summary>
    /// IDBPromptInitialize: the Data Links dialog.
    /// </summary>
    [ComImport]
    [Guid("2206CCB0-19C1-11D1-89E0-00C04FD7A829")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDbPromptInitialize
    {
        void PromptDataSource(
            [MarshalAs(UnmanagedType.IUnknown)] object pUnkOuter,
            IntPtr hWndParent,
            int dwPromptOptions,
            int cSourceTypeFilter,
            IntPtr rgSourceTypeFilter,
            [MarshalAs(UnmanagedType.LPWStr)] string pwszszzProviderFilter,
            ref Guid riid,
            [MarshalAs(UnmanagedType.IUnknown)] ref object ppDataSource);
    }
}
