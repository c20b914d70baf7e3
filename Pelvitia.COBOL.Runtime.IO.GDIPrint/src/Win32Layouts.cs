using System;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.Runtime.IO.GDIPrint
{
    /// <summary>
    /// The ANSI DEVMODE the spooler and CreateDC take (156 bytes), with the members this driver
    /// reads and sets at their offsets.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 156)]
    public sealed class DEVMODE
    {
        [FieldOffset(40)] public int dmFields;
        [FieldOffset(44)] public short dmOrientation;
        [FieldOffset(46)] public short dmPaperSize;
        [FieldOffset(52)] public short dmScale;
        [FieldOffset(54)] public short dmCopies;
        [FieldOffset(56)] public short dmDefaultSource;
        [FieldOffset(60)] public short dmColor;
        [FieldOffset(62)] public short dmDuplex;

        /// <summary>A copy of these settings, to be changed without changing these.</summary>
        internal DEVMODE Clone()
        {
            return (DEVMODE)MemberwiseClone();
        }
    }

    /// <summary>
    /// The ANSI LOGFONT of a font: the one EnumFonts hands to its callback and CreateFontIndirect
    /// takes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public sealed class LOGFONT
    {
        public int lfHeight;
        public int lfWidth;
        public int lfEscapement;
        public int lfOrientation;
        public int lfWeight;
        public byte lfItalic;
        public byte lfUnderline;
        public byte lfStrikeOut;
        public byte lfCharSet;
        public byte lfOutPrecision;
        public byte lfClipPrecision;
        public byte lfQuality;
        public byte lfPitchAndFamily;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string lfFaceName;
    }

    /// <summary>
    /// The text metrics EnumFonts hands to its callback; the driver reads none of them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public sealed class TEXTMETRIC
    {
    }

    /// <summary>
    /// The head of the DOCINFO StartDoc takes: its size and the document name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public sealed class DOCINFO
    {
        public int cbSize;
        public string lpszDocName;
    }

    /// <summary>
    /// Parameter blocks of the overlay engine (F5FHOVLD): the printer DC, colour, line quality,
    /// transparency, origin and work areas of the first, the overlay file and its data of the
    /// second.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public sealed class FOPR_PARABLK
    {
        public IntPtr prthdc;
        public int colormode;
        public int lineQuality;
        public int transparent;
        public short x;
        public short y;
        public IntPtr pwork1;
        public IntPtr pwork2;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public sealed class FOPR_PARABLK2
    {
        public IntPtr d33buffer;
        public uint d33size;
        public string fname;
        public byte ovdkind;
    }
}
