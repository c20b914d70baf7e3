/*
 * Groups four fixed-layout data blocks for marshaling to and from unmanaged memory, together with
 * the flag, code and field-value constants declared alongside them. Constructing the holder
 * creates every block. Each block's own constructor zeroes its scalars, leaves its pointers at
 * IntPtr.Zero or null, and allocates every embedded array at exactly the length its marshaling
 * attribute declares. Three blocks contain pointer-sized fields, so their unmanaged size differs
 * between 32-bit and 64-bit processes; the overlay block has none and keeps one size.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.Runtime.IO.MeFtPrint
{
    internal sealed class MEFTBLP
    {
        /// <summary>
        /// These block fields are plain instance fields, not readonly. Assigning a new instance
        /// discards anything already set on the old one. The constructor is the only place in this
        /// class that assigns them.
        /// </summary>
        internal MEFPMECB mecb;
        internal MEFPDCOM dcom;
        internal MEFPGINF ginf;
        internal MEFPOVL ovl;

        /// <summary>
        /// The constructor never assigns this array, so it stays null until something sets it. It
        /// is a separate field from the IntPtr of the same name inside ginf, and nothing in this
        /// class copies one into the other.
        /// </summary>
        internal byte[] _pgi_fcdtbl;

        /// <summary>
        /// MEFMP_FMT is zero, so it names the absence of the high bit rather than a bit of its own.
        /// MEFMP_UNFMT is declared uint because 0x80000000 is above int.MaxValue and cannot be an
        /// int constant without an unchecked conversion.
        /// </summary>
        internal const uint MEFMP_FMT = 0;
        internal const uint MEFMP_UNFMT = 0x80000000;

        /// <summary>
        /// Each of these int flags is a single distinct bit, from 0x40000000 down to 0x040000, so
        /// they can be combined with | and tested with &amp;. The bit 0x20000000 is used by none of
        /// them. Mixing with the uint flag needs a cast, e.g. MEFMP_UNFMT | (uint)MEFMP_COBOL gives
        /// 0x84000000.
        /// </summary>
        internal const int MEFMP_EXTCTLREC = 0x40000000;
        internal const int MEFMP_LONGNAME = 0x10000000;
        internal const int MEFMP_CLASS = 0x8000000;
        internal const int MEFMP_COBOL = 0x4000000;
        internal const int MEFMP_LOCALECANCEL = 0x2000000;
        internal const int MEFMP_DEFFONTPRIOR = 0x1000000;
        internal const int MEFMP_DEVMODE = 0x800000;
        internal const int MEFMP_XFORM = 0x400000;
        internal const int MEFMP_LOCALECANCEL2 = 0x200000;
        internal const int MEFMP_LWDMATPRINT = 0x100000;
        internal const int MEFMP_PFLBOMUTF8 = 0x080000;
        internal const int MEFMP_RECSIZEEXTENT = 0x040000;

        /// <summary>
        /// These are plain byte numbers, not bits. 0x00 through 0x07 are consecutive and
        /// MEFM_COBOLUNICODE sits apart at 0x10, so values must be compared for equality rather
        /// than masked.
        /// </summary>
        internal const byte MEFM_SYSCODE = 0x00;
        internal const byte MEFM_JISSHIFT = 0x01;
        internal const byte MEFM_COBOLEUC = 0x02;
        internal const byte MEFM_EBCKANA = 0x03;
        internal const byte MEFM_EBCSENG = 0x04;
        internal const byte MEFM_EBCASCII = 0x05;
        internal const byte MEFM_EBCEICAL = 0x06;
        internal const byte MEFM_EUC_S90 = 0x07;
        internal const byte MEFM_COBOLUNICODE = 0x10;

        /// <summary>
        /// Little-endian is 1 and big-endian is 0, so a byte left at zero selects MEFM_UCS_BIG.
        /// </summary>
        internal const byte MEFM_UCS_LITTLE = 0x01;
        internal const byte MEFM_UCS_BIG = 0x00;

        /// <summary>
        /// Zero is MEFM_OUTZFJ, so a byte that was never set selects that case rather than
        /// MEFM_OUTZCONS.
        /// </summary>
        internal const byte MEFM_OUTZFJ = 0x00;
        internal const byte MEFM_OUTZCONS = 0x01;

        /// <summary>
        /// In the PGI groups a mask constant such as PGI_TYPE is listed with values that fit inside
        /// it. A value is read by masking first: for v = 0x0012, v &amp; PGI_TYPE is 0x0002, which
        /// equals PGI_LAND.
        /// </summary>
        internal const UInt16 PGI_NOPAGE = 0x0000;
        internal const UInt16 PGI_PAGE = 0x0001;
        internal const UInt16 PGI_TYPE = 0x000F;
        internal const UInt16 PGI_DEFPTYPE = 0x0000;
        internal const UInt16 PGI_PORT = 0x0001;
        internal const UInt16 PGI_LAND = 0x0002;
        internal const UInt16 PGI_LP = 0x0003;
        internal const UInt16 PGI_PORT80 = 0x0004;
        internal const UInt16 PGI_LAND80 = 0x0005;
        /// <summary>
        /// PGI_DEFOFSET is zero, so an unset 16-bit value reads as the default; the two explicit
        /// choices are 1 and 2.
        /// </summary>
        internal const UInt16 PGI_DEFOFSET = 0x0000;
        internal const UInt16 PGI_NOOFSET = 0x0001;
        internal const UInt16 PGI_OFSET = 0x0002;
        /// <summary>
        /// PGI_SP masks the low byte. Every value in this group up to PGI_SP_AUTO fits inside it,
        /// and PGI_SP_DEF is zero.
        /// </summary>
        internal const UInt16 PGI_SP = 0x00FF;
        internal const UInt16 PGI_SP_DEF = 0x0000;
        internal const UInt16 PGI_SP_HOP1 = 0x0001;
        internal const UInt16 PGI_SP_HOP2 = 0x0002;
        internal const UInt16 PGI_SP_MANU = 0x0003;
        internal const UInt16 PGI_SP_CSF = 0x0004;
        internal const UInt16 PGI_SP_CASET = 0x0005;
        internal const UInt16 PGI_SP_NO = 0x0010;
        /// <summary>
        /// The HOP numbering steps around 1 to 5, which are taken by HOP1, HOP2, MANU, CSF and
        /// CASET, and around 0x0010, which is PGI_SP_NO. As a result HOPn is n+3 for HOP3 through
        /// HOP12 (HOP12 = 0x000F) and n+4 for HOP13 through HOP99 (HOP13 = 0x0011, HOP99 = 0x0067).
        /// </summary>
        internal const UInt16 PGI_SP_HOP3 = 0x0006;
        internal const UInt16 PGI_SP_HOP4 = 0x0007;
        internal const UInt16 PGI_SP_HOP5 = 0x0008;
        internal const UInt16 PGI_SP_HOP6 = 0x0009;
        internal const UInt16 PGI_SP_HOP7 = 0x000A;
        internal const UInt16 PGI_SP_HOP8 = 0x000B;
        internal const UInt16 PGI_SP_HOP9 = 0x000C;
        internal const UInt16 PGI_SP_HOP10 = 0x000D;
        internal const UInt16 PGI_SP_HOP11 = 0x000E;
        internal const UInt16 PGI_SP_HOP12 = 0x000F;
        internal const UInt16 PGI_SP_HOP13 = 0x0011;
        internal const UInt16 PGI_SP_HOP14 = 0x0012;
        internal const UInt16 PGI_SP_HOP15 = 0x0013;
        internal const UInt16 PGI_SP_HOP16 = 0x0014;
        internal const UInt16 PGI_SP_HOP17 = 0x0015;
        internal const UInt16 PGI_SP_HOP18 = 0x0016;
        internal const UInt16 PGI_SP_HOP19 = 0x0017;
        internal const UInt16 PGI_SP_HOP20 = 0x0018;
        internal const UInt16 PGI_SP_HOP21 = 0x0019;
        internal const UInt16 PGI_SP_HOP22 = 0x001A;
        internal const UInt16 PGI_SP_HOP23 = 0x001B;
        internal const UInt16 PGI_SP_HOP24 = 0x001C;
        internal const UInt16 PGI_SP_HOP25 = 0x001D;
        internal const UInt16 PGI_SP_HOP26 = 0x001E;
        internal const UInt16 PGI_SP_HOP27 = 0x001F;
        internal const UInt16 PGI_SP_HOP28 = 0x0020;
        internal const UInt16 PGI_SP_HOP29 = 0x0021;
        internal const UInt16 PGI_SP_HOP30 = 0x0022;
        internal const UInt16 PGI_SP_HOP31 = 0x0023;
        internal const UInt16 PGI_SP_HOP32 = 0x0024;
        internal const UInt16 PGI_SP_HOP33 = 0x0025;
        internal const UInt16 PGI_SP_HOP34 = 0x0026;
        internal const UInt16 PGI_SP_HOP35 = 0x0027;
        internal const UInt16 PGI_SP_HOP36 = 0x0028;
        internal const UInt16 PGI_SP_HOP37 = 0x0029;
        internal const UInt16 PGI_SP_HOP38 = 0x002A;
        internal const UInt16 PGI_SP_HOP39 = 0x002B;
        internal const UInt16 PGI_SP_HOP40 = 0x002C;
        internal const UInt16 PGI_SP_HOP41 = 0x002D;
        internal const UInt16 PGI_SP_HOP42 = 0x002E;
        internal const UInt16 PGI_SP_HOP43 = 0x002F;
        internal const UInt16 PGI_SP_HOP44 = 0x0030;
        internal const UInt16 PGI_SP_HOP45 = 0x0031;
        internal const UInt16 PGI_SP_HOP46 = 0x0032;
        internal const UInt16 PGI_SP_HOP47 = 0x0033;
        internal const UInt16 PGI_SP_HOP48 = 0x0034;
        internal const UInt16 PGI_SP_HOP49 = 0x0035;
        internal const UInt16 PGI_SP_HOP50 = 0x0036;
        internal const UInt16 PGI_SP_HOP51 = 0x0037;
        internal const UInt16 PGI_SP_HOP52 = 0x0038;
        internal const UInt16 PGI_SP_HOP53 = 0x0039;
        internal const UInt16 PGI_SP_HOP54 = 0x003A;
        internal const UInt16 PGI_SP_HOP55 = 0x003B;
        internal const UInt16 PGI_SP_HOP56 = 0x003C;
        internal const UInt16 PGI_SP_HOP57 = 0x003D;
        internal const UInt16 PGI_SP_HOP58 = 0x003E;
        internal const UInt16 PGI_SP_HOP59 = 0x003F;
        internal const UInt16 PGI_SP_HOP60 = 0x0040;
        internal const UInt16 PGI_SP_HOP61 = 0x0041;
        internal const UInt16 PGI_SP_HOP62 = 0x0042;
        internal const UInt16 PGI_SP_HOP63 = 0x0043;
        internal const UInt16 PGI_SP_HOP64 = 0x0044;
        internal const UInt16 PGI_SP_HOP65 = 0x0045;
        internal const UInt16 PGI_SP_HOP66 = 0x0046;
        internal const UInt16 PGI_SP_HOP67 = 0x0047;
        internal const UInt16 PGI_SP_HOP68 = 0x0048;
        internal const UInt16 PGI_SP_HOP69 = 0x0049;
        internal const UInt16 PGI_SP_HOP70 = 0x004A;
        internal const UInt16 PGI_SP_HOP71 = 0x004B;
        internal const UInt16 PGI_SP_HOP72 = 0x004C;
        internal const UInt16 PGI_SP_HOP73 = 0x004D;
        internal const UInt16 PGI_SP_HOP74 = 0x004E;
        internal const UInt16 PGI_SP_HOP75 = 0x004F;
        internal const UInt16 PGI_SP_HOP76 = 0x0050;
        internal const UInt16 PGI_SP_HOP77 = 0x0051;
        internal const UInt16 PGI_SP_HOP78 = 0x0052;
        internal const UInt16 PGI_SP_HOP79 = 0x0053;
        internal const UInt16 PGI_SP_HOP80 = 0x0054;
        internal const UInt16 PGI_SP_HOP81 = 0x0055;
        internal const UInt16 PGI_SP_HOP82 = 0x0056;
        internal const UInt16 PGI_SP_HOP83 = 0x0057;
        internal const UInt16 PGI_SP_HOP84 = 0x0058;
        internal const UInt16 PGI_SP_HOP85 = 0x0059;
        internal const UInt16 PGI_SP_HOP86 = 0x005A;
        internal const UInt16 PGI_SP_HOP87 = 0x005B;
        internal const UInt16 PGI_SP_HOP88 = 0x005C;
        internal const UInt16 PGI_SP_HOP89 = 0x005D;
        internal const UInt16 PGI_SP_HOP90 = 0x005E;
        internal const UInt16 PGI_SP_HOP91 = 0x005F;
        internal const UInt16 PGI_SP_HOP92 = 0x0060;
        internal const UInt16 PGI_SP_HOP93 = 0x0061;
        internal const UInt16 PGI_SP_HOP94 = 0x0062;
        internal const UInt16 PGI_SP_HOP95 = 0x0063;
        internal const UInt16 PGI_SP_HOP96 = 0x0064;
        internal const UInt16 PGI_SP_HOP97 = 0x0065;
        internal const UInt16 PGI_SP_HOP98 = 0x0066;
        internal const UInt16 PGI_SP_HOP99 = 0x0067;
        /// <summary>
        /// PGI_SP_AUTO has the same value as the mask PGI_SP, so a masked value equals it only when
        /// the whole low byte is set. PGI_SP_OTHER, 0x00F0, lies above PGI_SP_HOP99 at 0x0067, so
        /// no HOP value collides with either.
        /// </summary>
        internal const UInt16 PGI_SP_AUTO = 0x00FF;
        internal const UInt16 PGI_SP_OTHER = 0x00F0;
        /// <summary>
        /// PGI_UL is again a low-byte mask with zero as the default. STKn is n+1 for STK3 through
        /// STK14, because 3 is PGI_UL_MANU; STK3 = 0x0004 and STK14 = 0x000F.
        /// </summary>
        internal const UInt16 PGI_UL = 0x00FF;
        internal const UInt16 PGI_UL_DEF = 0x0000;
        internal const UInt16 PGI_UL_STK1 = 0x0001;
        internal const UInt16 PGI_UL_STK2 = 0x0002;
        internal const UInt16 PGI_UL_MANU = 0x0003;
        internal const UInt16 PGI_UL_STK3 = 0x0004;
        internal const UInt16 PGI_UL_STK4 = 0x0005;
        internal const UInt16 PGI_UL_STK5 = 0x0006;
        internal const UInt16 PGI_UL_STK6 = 0x0007;
        internal const UInt16 PGI_UL_STK7 = 0x0008;
        internal const UInt16 PGI_UL_STK8 = 0x0009;
        internal const UInt16 PGI_UL_STK9 = 0x000A;
        internal const UInt16 PGI_UL_STK10 = 0x000B;
        internal const UInt16 PGI_UL_STK11 = 0x000C;
        internal const UInt16 PGI_UL_STK12 = 0x000D;
        internal const UInt16 PGI_UL_STK13 = 0x000E;
        internal const UInt16 PGI_UL_STK14 = 0x000F;
        internal const UInt16 PGI_UL_NO = 0x0010;
        /// <summary>
        /// 0x0010 is PGI_UL_NO, so from STK15 on the numbering shifts to n+2: STK15 = 0x0011 and
        /// STK99 = 0x0065.
        /// </summary>
        internal const UInt16 PGI_UL_STK15 = 0x0011;
        internal const UInt16 PGI_UL_STK16 = 0x0012;
        internal const UInt16 PGI_UL_STK17 = 0x0013;
        internal const UInt16 PGI_UL_STK18 = 0x0014;
        internal const UInt16 PGI_UL_STK19 = 0x0015;
        internal const UInt16 PGI_UL_STK20 = 0x0016;
        internal const UInt16 PGI_UL_STK21 = 0x0017;
        internal const UInt16 PGI_UL_STK22 = 0x0018;
        internal const UInt16 PGI_UL_STK23 = 0x0019;
        internal const UInt16 PGI_UL_STK24 = 0x001A;
        internal const UInt16 PGI_UL_STK25 = 0x001B;
        internal const UInt16 PGI_UL_STK26 = 0x001C;
        internal const UInt16 PGI_UL_STK27 = 0x001D;
        internal const UInt16 PGI_UL_STK28 = 0x001E;
        internal const UInt16 PGI_UL_STK29 = 0x001F;
        internal const UInt16 PGI_UL_STK30 = 0x0020;
        internal const UInt16 PGI_UL_STK31 = 0x0021;
        internal const UInt16 PGI_UL_STK32 = 0x0022;
        internal const UInt16 PGI_UL_STK33 = 0x0023;
        internal const UInt16 PGI_UL_STK34 = 0x0024;
        internal const UInt16 PGI_UL_STK35 = 0x0025;
        internal const UInt16 PGI_UL_STK36 = 0x0026;
        internal const UInt16 PGI_UL_STK37 = 0x0027;
        internal const UInt16 PGI_UL_STK38 = 0x0028;
        internal const UInt16 PGI_UL_STK39 = 0x0029;
        internal const UInt16 PGI_UL_STK40 = 0x002A;
        internal const UInt16 PGI_UL_STK41 = 0x002B;
        internal const UInt16 PGI_UL_STK42 = 0x002C;
        internal const UInt16 PGI_UL_STK43 = 0x002D;
        internal const UInt16 PGI_UL_STK44 = 0x002E;
        internal const UInt16 PGI_UL_STK45 = 0x002F;
        internal const UInt16 PGI_UL_STK46 = 0x0030;
        internal const UInt16 PGI_UL_STK47 = 0x0031;
        internal const UInt16 PGI_UL_STK48 = 0x0032;
        internal const UInt16 PGI_UL_STK49 = 0x0033;
        internal const UInt16 PGI_UL_STK50 = 0x0034;
        internal const UInt16 PGI_UL_STK51 = 0x0035;
        internal const UInt16 PGI_UL_STK52 = 0x0036;
        internal const UInt16 PGI_UL_STK53 = 0x0037;
        internal const UInt16 PGI_UL_STK54 = 0x0038;
        internal const UInt16 PGI_UL_STK55 = 0x0039;
        internal const UInt16 PGI_UL_STK56 = 0x003A;
        internal const UInt16 PGI_UL_STK57 = 0x003B;
        internal const UInt16 PGI_UL_STK58 = 0x003C;
        internal const UInt16 PGI_UL_STK59 = 0x003D;
        internal const UInt16 PGI_UL_STK60 = 0x003E;
        internal const UInt16 PGI_UL_STK61 = 0x003F;
        internal const UInt16 PGI_UL_STK62 = 0x0040;
        internal const UInt16 PGI_UL_STK63 = 0x0041;
        internal const UInt16 PGI_UL_STK64 = 0x0042;
        internal const UInt16 PGI_UL_STK65 = 0x0043;
        internal const UInt16 PGI_UL_STK66 = 0x0044;
        internal const UInt16 PGI_UL_STK67 = 0x0045;
        internal const UInt16 PGI_UL_STK68 = 0x0046;
        internal const UInt16 PGI_UL_STK69 = 0x0047;
        internal const UInt16 PGI_UL_STK70 = 0x0048;
        internal const UInt16 PGI_UL_STK71 = 0x0049;
        internal const UInt16 PGI_UL_STK72 = 0x004A;
        internal const UInt16 PGI_UL_STK73 = 0x004B;
        internal const UInt16 PGI_UL_STK74 = 0x004C;
        internal const UInt16 PGI_UL_STK75 = 0x004D;
        internal const UInt16 PGI_UL_STK76 = 0x004E;
        internal const UInt16 PGI_UL_STK77 = 0x004F;
        internal const UInt16 PGI_UL_STK78 = 0x0050;
        internal const UInt16 PGI_UL_STK79 = 0x0051;
        internal const UInt16 PGI_UL_STK80 = 0x0052;
        internal const UInt16 PGI_UL_STK81 = 0x0053;
        internal const UInt16 PGI_UL_STK82 = 0x0054;
        internal const UInt16 PGI_UL_STK83 = 0x0055;
        internal const UInt16 PGI_UL_STK84 = 0x0056;
        internal const UInt16 PGI_UL_STK85 = 0x0057;
        internal const UInt16 PGI_UL_STK86 = 0x0058;
        internal const UInt16 PGI_UL_STK87 = 0x0059;
        internal const UInt16 PGI_UL_STK88 = 0x005A;
        internal const UInt16 PGI_UL_STK89 = 0x005B;
        internal const UInt16 PGI_UL_STK90 = 0x005C;
        internal const UInt16 PGI_UL_STK91 = 0x005D;
        internal const UInt16 PGI_UL_STK92 = 0x005E;
        internal const UInt16 PGI_UL_STK93 = 0x005F;
        internal const UInt16 PGI_UL_STK94 = 0x0060;
        internal const UInt16 PGI_UL_STK95 = 0x0061;
        internal const UInt16 PGI_UL_STK96 = 0x0062;
        internal const UInt16 PGI_UL_STK97 = 0x0063;
        internal const UInt16 PGI_UL_STK98 = 0x0064;
        internal const UInt16 PGI_UL_STK99 = 0x0065;
        /// <summary>
        /// PGI_SIZE masks the low byte, and PGI_USERSIZE has the same value, 0x00FF. The A entries
        /// use 0x02 to 0x06 and the B entries 0x13 to 0x16, so their low nibble equals the digit in
        /// the name (A4 = 0x0004, B4 = 0x0014).
        /// </summary>
        internal const UInt16 PGI_SIZE = 0x00FF;
        internal const UInt16 PGI_DEFFRMSIZE = 0x0000;
        internal const UInt16 PGI_A2 = 0x0002;
        internal const UInt16 PGI_A3 = 0x0003;
        internal const UInt16 PGI_A4 = 0x0004;
        internal const UInt16 PGI_A5 = 0x0005;
        internal const UInt16 PGI_A6 = 0x0006;
        internal const UInt16 PGI_B3 = 0x0013;
        internal const UInt16 PGI_B4 = 0x0014;
        internal const UInt16 PGI_B5 = 0x0015;
        internal const UInt16 PGI_B6 = 0x0016;
        internal const UInt16 PGI_POST = 0x0020;
        internal const UInt16 PGI_LETTER = 0x0021;
        internal const UInt16 PGI_FFORM = 0x0040;
        internal const UInt16 PGI_LAGAL = 0x0080;
        internal const UInt16 PGI_OTHER = 0x00F0;
        internal const UInt16 PGI_USERSIZE = 0x00FF;
        /// <summary>
        /// Three consecutive byte values, 0, 1 and 2, compared for equality rather than used as
        /// bits.
        /// </summary>
        internal const byte FCD_6LPI = 0;
        internal const byte FCD_8LPI = 1;
        internal const byte FCD_12LPI = 2;
        /// <summary>
        /// The 16-bit value is split into two bytes. PGI_RV masks the high byte, holding PGI_SNGL
        /// or PGI_BOTH, and PGI_SIDE masks the low byte, holding PGI_FRNT or PGI_RVCE. For example,
        /// PGI_BOTH | PGI_FRNT is 0x0201, and 0x0201 &amp; PGI_RV gives PGI_BOTH. PGI_DEFSIDE and
        /// PGI_NOSIDE are both zero, so they cannot be told apart by value.
        /// </summary>
        internal const UInt16 PGI_RV = 0xFF00;
        internal const UInt16 PGI_SIDE = 0x00FF;
        internal const UInt16 PGI_DEFSIDE = 0x0000;
        internal const UInt16 PGI_SNGL = 0x0100;
        internal const UInt16 PGI_BOTH = 0x0200;
        internal const UInt16 PGI_FRNT = 0x0001;
        internal const UInt16 PGI_RVCE = 0x0002;
        internal const UInt16 PGI_NOSIDE = 0x0000;
        internal const UInt16 PGI_NOUNWRT = 0x0000;
        internal const UInt16 PGI_UNWRT = 0x0001;
        /// <summary>
        /// Four 4-bit fields share one 16-bit value, with masks PGI_PFR 0xF000, PGI_PBV 0x0F00,
        /// PGI_LFR 0x00F0 and PGI_LBV 0x000F. Each takes values 0 to 5 shifted into its nibble,
        /// with zero as the default. For example, PGI_RTPFR | PGI_LTPBV | PGI_NOLFR | PGI_DWLBV is
        /// 0x3215, and 0x3215 &amp; PGI_PBV is 0x0200, which is PGI_LTPBV.
        /// </summary>
        internal const UInt16 PGI_PFR = 0xF000;
        internal const UInt16 PGI_DEFPFR = 0x0000;
        internal const UInt16 PGI_NOPFR = 0x1000;
        internal const UInt16 PGI_LTPFR = 0x2000;
        internal const UInt16 PGI_RTPFR = 0x3000;
        internal const UInt16 PGI_UPPFR = 0x4000;
        internal const UInt16 PGI_DWPFR = 0x5000;
        internal const UInt16 PGI_PBV = 0x0F00;
        internal const UInt16 PGI_DEFPBV = 0x0000;
        internal const UInt16 PGI_NOPBV = 0x0100;
        internal const UInt16 PGI_LTPBV = 0x0200;
        internal const UInt16 PGI_RTPBV = 0x0300;
        internal const UInt16 PGI_UPPBV = 0x0400;
        internal const UInt16 PGI_DWPBV = 0x0500;
        internal const UInt16 PGI_LFR = 0x00F0;
        internal const UInt16 PGI_DEFLFR = 0x0000;
        internal const UInt16 PGI_NOLFR = 0x0010;
        internal const UInt16 PGI_LTLFR = 0x0020;
        internal const UInt16 PGI_RTLFR = 0x0030;
        internal const UInt16 PGI_UPLFR = 0x0040;
        internal const UInt16 PGI_DWLFR = 0x0050;
        internal const UInt16 PGI_LBV = 0x000F;
        internal const UInt16 PGI_DEFLBV = 0x0000;
        internal const UInt16 PGI_NOLBV = 0x0001;
        internal const UInt16 PGI_LTLBV = 0x0002;
        internal const UInt16 PGI_RTLBV = 0x0003;
        internal const UInt16 PGI_UPLBV = 0x0004;
        internal const UInt16 PGI_DWLBV = 0x0005;
        /// <summary>
        /// PGI_LOADYES is 1 and PGI_LOADNO is 2, so a value left at zero matches neither of them.
        /// </summary>
        internal const UInt16 PGI_ICTL_FULL = 0x0001;
        internal const UInt16 PGI_LOADYES = 0x0001;
        internal const UInt16 PGI_LOADNO = 0x0002;

        /// <summary>
        /// PS_MULTI_THREAD and PS_UNI_CODE share the value 1 and cannot be distinguished by value
        /// alone; PS_LONG_FILENAME is 3.
        /// </summary>
        internal const int PS_MULTI_THREAD = 1;
        internal const int PS_UNI_CODE = 1;
        internal const int PS_LONG_FILENAME = 3;

        /// <summary>
        /// Creates all four blocks so none of the block fields is null after construction. The
        /// per-field starting values come from each block's own constructor.
        /// </summary>
        internal MEFTBLP()
        {
            mecb = new MEFPMECB();
            dcom = new MEFPDCOM();
            ginf = new MEFPGINF();
            ovl = new MEFPOVL();
        }

        /// <summary>
        /// Sequential layout makes the marshaler place fields in declaration order, so adding,
        /// removing or reordering a field moves every later offset. On 64-bit the seven pointers
        /// end at 56 and the five 4-byte integers at 76. The five bytes plus mecb_mersv17 then
        /// reach 84, and mecb_siaflg plus mecb_mersv85 reach 88. That places mecb_siafilename on an
        /// 8-byte boundary with no padding. On 32-bit the same steps end at 60, a 4-byte boundary.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        sealed internal class MEFPMECB
        {
            internal IntPtr mecb_hprntwnd;
            internal IntPtr mecb_mersv20;
            internal IntPtr mecb_ctlrec;
            internal IntPtr mecb_hmedt;
            internal IntPtr mecb_colortbl;
            internal IntPtr mecb_hdevmode;
            internal IntPtr mecb_printername;
            internal uint mecb_envinf;
            internal uint mecb_recleng;

            internal int mecb_processid;

            internal int mecb_inum;
            internal uint mecb_mefppkey;
            internal byte mecb_codetype;
            internal byte mecb_envapt;
            internal byte mecb_ucstype;
            internal byte mecb_dtlenrvsinf;
            internal byte mecb_outzone;
            /// <summary>
            /// ByValArray embeds the bytes inline rather than as a pointer, so this array adds
            /// exactly three bytes to the layout. The same applies to the other SizeConst arrays in
            /// these blocks.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            internal byte[] mecb_mersv17;
            internal byte mecb_siaflg;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            internal byte[] mecb_mersv85;
            internal IntPtr mecb_siafilename;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            internal int[] mecb_mersv96;

            /// <summary>
            /// Allocates every embedded array at exactly its SizeConst length, because marshaling
            /// rejects an embedded array shorter than its declared size. Replacing one of these
            /// arrays with a shorter one breaks marshaling of the whole block.
            /// </summary>
            internal MEFPMECB()
            {
                mecb_hprntwnd = System.IntPtr.Zero;
                mecb_mersv20 = System.IntPtr.Zero;   
                mecb_ctlrec = System.IntPtr.Zero;   
                mecb_hmedt = System.IntPtr.Zero;
                mecb_colortbl = System.IntPtr.Zero;
                mecb_hdevmode = System.IntPtr.Zero;
                mecb_printername = System.IntPtr.Zero;
                mecb_envinf = 0;
                mecb_recleng = 0;
                mecb_processid = 0;
                mecb_inum = 0;
                mecb_mefppkey = 0;
                mecb_codetype = 0;
                mecb_envapt = 0;
                mecb_ucstype = 0;
                mecb_dtlenrvsinf = 0;
                mecb_outzone = 0;
                mecb_mersv17 = new byte[3];
                mecb_siaflg = 0;
                mecb_mersv85 = new byte[3];
                mecb_siafilename = System.IntPtr.Zero;
                mecb_mersv96 = new int[40];
            }
        }
        /// <summary>
        /// LPStr marshals dcom_mednml as a pointer to a null-terminated ANSI copy, so it takes one
        /// pointer slot like the three IntPtr fields after it. The remaining fields fill 224 bytes
        /// with no padding, giving 256 bytes on 64-bit and 240 on 32-bit. For instance, dcom_ddata2
        /// starts 24 bytes after the four pointers, a 4-byte boundary.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        sealed internal class MEFPDCOM
        {
            [MarshalAs(UnmanagedType.LPStr)]
            internal String dcom_mednml;
            internal IntPtr dcom_entmedadd;
            internal IntPtr dcom_entmdiah;
            internal IntPtr dcom_tmtbl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] dcom_class;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            internal byte[] dcom_gnams;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            internal byte[] dcom_mednam;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            internal byte[] dcom_cdata;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] dcom_ddata;
            /// <summary>
            /// This int follows 24 bytes of byte arrays (2 + 8 + 8 + 4 + 2), so it lands aligned
            /// without padding. Changing any of those array sizes by an amount that is not a
            /// multiple of 4 would make the marshaler insert padding here.
            /// </summary>
            internal int dcom_ddata2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            internal byte[] dcom_ddata3;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            internal int[] dcom_rsv36;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] dcom_rtncode;
            /// <summary>
            /// dcom_rtnlnnum sits right after the 2-byte dcom_rtncode, so it starts on an even
            /// offset. dcom_meferr then starts on a 4-byte boundary after it.
            /// </summary>
            internal short dcom_rtnlnnum;
            internal uint dcom_meferr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            internal Byte[] dcom_attninf;
            internal uint dcom_recleng;
            internal short dcom_pagenum;
            internal short dcom_rsv98;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
            internal int[] dcom_rsva0;

            internal int dcom_syserno;
            internal int dcom_toolno;
            internal short dcom_rsv180;
            internal byte dcom_entmdiak;
            internal byte dcom_rsv183;
            internal short dcom_nowblock;

            
            internal short dcom_endblock;
            internal int dcom_extpagenum;
            internal int dcom_retinfo;
            internal int dcom_numdata;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            internal int[] dcom_rsv200;
            /// <summary>
            /// dcom_mednml starts null, which the marshaler sends as a null pointer. Unlike the
            /// other blocks, two arrays start as ASCII text rather than zero bytes: dcom_rtncode is
            /// the characters '0' '0' (0x30 0x30) and dcom_attninf is four spaces (0x20).
            /// </summary>
            internal MEFPDCOM()
            {
                dcom_mednml = null;
                dcom_entmedadd = System.IntPtr.Zero;
                dcom_entmdiah = System.IntPtr.Zero;
                dcom_tmtbl = System.IntPtr.Zero;
                dcom_class = new byte[2];
                dcom_gnams = new byte[8];
                dcom_mednam = new byte[8];
                dcom_cdata = new byte[4];
                dcom_ddata = new byte[2];
                dcom_ddata2 = 0;
                dcom_ddata3 = new byte[8];
                dcom_rsv36 = new int[11];
                dcom_rtncode = new byte[2];
                dcom_rtncode[0] = (Byte)'0';
                dcom_rtncode[1] = (Byte)'0';
                dcom_rtnlnnum = 0;
                dcom_meferr = 0;
                dcom_attninf = new byte[4];
                dcom_attninf[0] = (Byte)' ';
                dcom_attninf[1] = (Byte)' ';
                dcom_attninf[2] = (Byte)' ';
                dcom_attninf[3] = (Byte)' ';
                dcom_recleng = 0;
                dcom_pagenum = 0;
                dcom_rsv98 = 0;
                dcom_rsva0 = new int[15];
                dcom_syserno = 0;
                dcom_toolno = 0;
                dcom_rsv180 = 0;
                dcom_entmdiak = 0;
                dcom_rsv183 = 0;
                dcom_nowblock = 0;
                dcom_endblock = 0;
                dcom_extpagenum = 0;
                dcom_retinfo = 0;
                dcom_numdata = 0;
                dcom_rsv200 = new int[9];
            }
        }

        /// <summary>
        /// One pointer is followed by 120 bytes of 16-bit, 32-bit and byte-array fields that need
        /// no padding. pgi_mgnwid starts 36 bytes after the pointer and pgi_rsv108 starts 104 bytes
        /// after it, both 4-byte aligned. The block is therefore 128 bytes on 64-bit and 124 on
        /// 32-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        sealed internal class MEFPGINF
        {
            internal IntPtr pgi_fcdtbl;
            internal UInt16 pgi_ctlflg;
            internal UInt16 pgi_rsv2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            internal byte[] pgi_medname;
            /// <summary>
            /// These 16-bit fields have the same width as the UInt16 PGI constants in the outer
            /// class, so those constants can be assigned to them without a cast.
            /// </summary>
            internal UInt16 pgi_ptype;
            internal UInt16 pgi_cpyg;
            internal UInt16 pgi_offset;
            internal UInt16 pgi_suply;
            internal UInt16 pgi_unload;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            internal byte[] pgi_frmid;
            internal UInt16 pgi_frmsize;
            internal UInt16 pgi_side;
            internal UInt16 pgi_unwrt;
            internal UInt16 pgi_mgndrct;
            internal UInt16 pgi_rsv38;
            internal uint pgi_mgnwid;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            internal uint[] pgi_point;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            internal byte[] pgi_ovlpn;
            internal UInt16 pgi_ovlcpyg;
            internal UInt16 pgi_extctl;
            internal UInt16 pgi_dynload;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            internal byte[] pgi_cmmodname;
            internal UInt16 pgi_cmstartnum;
            internal UInt16 pgi_cmtblnum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            internal byte[] pgi_cmtblname;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            internal byte[] pgi_fcbname;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            internal byte[] pgi_docinfo;
            internal UInt16 pgi_rsv106;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            internal uint[] pgi_rsv108;
            /// <summary>
            /// Every scalar starts at zero, so a fresh block is numerically equal to the
            /// zero-valued constants such as PGI_DEFPTYPE, PGI_DEFFRMSIZE and PGI_DEFSIDE. Each
            /// array is allocated at its declared SizeConst.
            /// </summary>
            internal MEFPGINF()
            {
                pgi_fcdtbl = System.IntPtr.Zero; 
                pgi_ctlflg = 0;
                pgi_rsv2 = 0;
                pgi_medname = new byte[8];
                pgi_ptype = 0;
                pgi_cpyg = 0;
                pgi_offset = 0;
                pgi_suply = 0;
                pgi_unload = 0;
                pgi_frmid = new byte[4];
                pgi_frmsize = 0;
                pgi_side = 0;
                pgi_unwrt = 0;
                pgi_mgndrct = 0;
                pgi_rsv38 = 0;
                pgi_mgnwid = 0;
                pgi_point = new uint[4];
                pgi_ovlpn = new byte[8];
                pgi_ovlcpyg = 0;
                pgi_extctl = 0;
                pgi_dynload = 0;
                pgi_cmmodname = new byte[4];
                pgi_cmstartnum = 0;
                pgi_cmtblnum = 0;
                pgi_cmtblname = new byte[16];
                pgi_fcbname = new byte[4];
                pgi_docinfo = new byte[4];
                pgi_rsv106 = 0;
                pgi_rsv108 = new uint[4];

            }
        }
        /// <summary>
        /// No pointer fields, so the size is the same on 32-bit and 64-bit: 2 + 2 + 4 + 128 = 136
        /// bytes, with ovl_ovrname starting at offset 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        sealed internal class MEFPOVL
        {
            internal UInt16 ovl_ovrnum;
            internal UInt16 ovl_rsv1;
            internal uint ovl_rsv2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            internal byte[] ovl_ovrname;
            /// <summary>
            /// Starts with both counters at zero and allocates ovl_ovrname at the full 128 bytes
            /// its marshaling attribute requires.
            /// </summary>
            internal MEFPOVL()
            {
                ovl_ovrnum = 0;
                ovl_rsv1 = 0;
                ovl_rsv2 = 0;
                ovl_ovrname = new byte[128];
            }
        }
    }
}
