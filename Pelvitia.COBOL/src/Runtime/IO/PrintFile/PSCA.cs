/*
 * Builds the control block that a print or presentation file carries, filling it from an ILI and a
 * file management block. The constructor first checks whether the block is a presentation file
 * (fm2flag1 masked with 0xfc equals 116) or a format print file. That check decides which option
 * bits go into pscafinf, pscaifmi and pscasfg1. The open mode, destination, decimal setting,
 * record buffer and record lengths are then copied or translated into single-byte flag fields. The
 * nested CBA1 and XECI structs, and the XSPS work object, start out blank, zero or null.
 */
using System;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.PrintFile;

public sealed class PSCA
{
	/// <summary>
	/// The constructor sets these four fields to 'P', 'S', 'C' and 'A' in that order; being
	/// readonly, they cannot change afterwards.
	/// </summary>
	public readonly char pscasynbl1;

	public readonly char pscasynbl2;

	public readonly char pscasynbl3;

	public readonly char pscasynbl4;

	/// <summary>
	/// The constructor always sets this to PCLVL2.
	/// </summary>
	public byte pscalvl;

	/// <summary>
	/// Bit set built from PCANYFL (128), PCMULT (32), PCGROUP (16) and PCSPOOLF (1).
	/// </summary>
	public byte pscafinf;

	public string pscafunc;

	/// <summary>
	/// Gets PCINPUT (64), PCOUTPUT (128) or both (192), depending on fm1omode.
	/// </summary>
	public byte pscamode;

	public byte pscasfg1;

	public byte pscasfg2;

	public byte pscaifmi;

	/// <summary>
	/// Low bits hold a destination code (PCDSTDSP, PCDSTAPL, and so on); the constructor always ORs
	/// in PCTRMULT (64) as well.
	/// </summary>
	public byte pscasfg4;

	public byte pscafflg;

	public short pscaskch;

	public string pscanama;

	public int pscarmax;

	/// <summary>
	/// CBA1 is a struct, so assigning this field elsewhere copies its values, but its char arrays
	/// stay shared by reference.
	/// </summary>
	public CBA1 pscacba1;

	/// <summary>
	/// The constructor allocates a 128-byte array and sets pscacbl2 to zero.
	/// </summary>
	public byte[] pscacba2;

	public int pscacbl2;

	public byte[] pscaspal;

	public XECI pscaedta;

	public COBOLData pscareca;

	public int pscarlen;

	public object pscamea1;

	public byte pscaercd;

	public byte pscadest;

	public byte pscappkd;

	public string pscafcba;

	public string pscafovl;

	public object pscactlcls;

	public string pscacflnm;

	public Exception pscaexcp;

	/// <summary>
	/// Starts null; its type is the XSPS class declared below.
	/// </summary>
	public XSPS pscawkobj;

	public byte pscasfg6;

	/// <summary>
	/// PCLVL1.
	/// </summary>
	public const byte PCLVL1 = 1;

	/// <summary>
	/// PCLVL2.
	/// </summary>
	public const byte PCLVL2 = 2;

	/// <summary>
	/// PCANYFL.
	/// </summary>
	public const byte PCANYFL = 128;

	/// <summary>
	/// PCMULT.
	/// </summary>
	public const byte PCMULT = 32;

	/// <summary>
	/// PCGROUP.
	/// </summary>
	public const byte PCGROUP = 16;

	/// <summary>
	/// PCLFMTNM.
	/// </summary>
	public const byte PCLFMTNM = 1;

	/// <summary>
	/// PCOUTPUT.
	/// </summary>
	public const byte PCOUTPUT = 128;

	/// <summary>
	/// PCINPUT.
	/// </summary>
	public const byte PCINPUT = 64;

	/// <summary>
	/// PCANSI.
	/// </summary>
	public const byte PCANSI = 128;

	/// <summary>
	/// PCMACHE.
	/// </summary>
	public const byte PCMACHE = 64;

	/// <summary>
	/// PCFACOM.
	/// </summary>
	public const byte PCFACOM = 192;

	/// <summary>
	/// PCSPOOLF.
	/// </summary>
	public const byte PCSPOOLF = 1;

	/// <summary>
	/// PCPSGS.
	/// </summary>
	public const byte PCPSGS = 128;

	/// <summary>
	/// PCCLWP.
	/// </summary>
	public const byte PCCLWP = 128;

	/// <summary>
	/// PCTRMULT.
	/// </summary>
	public const byte PCTRMULT = 64;

	/// <summary>
	/// PCCODE.
	/// </summary>
	public const byte PCCODE = 15;

	/// <summary>
	/// PCSYS.
	/// </summary>
	public const byte PCSYS = 0;

	/// <summary>
	/// PCEBCKA.
	/// </summary>
	public const byte PCEBCKA = 8;

	/// <summary>
	/// PCEBCSE.
	/// </summary>
	public const byte PCEBCSE = 4;

	/// <summary>
	/// PCSJIS.
	/// </summary>
	public const byte PCSJIS = 2;

	/// <summary>
	/// PCCBUNI.
	/// </summary>
	public const byte PCCBUNI = 1;

	/// <summary>
	/// PCACPUNI.
	/// </summary>
	public const byte PCACPUNI = 3;

	/// <summary>
	/// PCFNTNM.
	/// </summary>
	public const byte PCFNTNM = 128;

	/// <summary>
	/// PCSTYLE.
	/// </summary>
	public const byte PCSTYLE = 64;

	/// <summary>
	/// PCLONGNM.
	/// </summary>
	public const byte PCLONGNM = 32;

	/// <summary>
	/// PCCLSERR.
	/// </summary>
	public const byte PCCLSERR = 1;

	/// <summary>
	/// PCDSTDSP.
	/// </summary>
	public const byte PCDSTDSP = 1;

	/// <summary>
	/// PCDSTPRT.
	/// </summary>
	public const byte PCDSTPRT = 2;

	/// <summary>
	/// PCDSTAPL.
	/// </summary>
	public const byte PCDSTAPL = 3;

	/// <summary>
	/// PCDSTACM.
	/// </summary>
	public const byte PCDSTACM = 4;

	/// <summary>
	/// PCDSTTRM.
	/// </summary>
	public const byte PCDSTTRM = 5;

	/// <summary>
	/// PCDSTWST.
	/// </summary>
	public const byte PCDSTWST = 6;

	/// <summary>
	/// PCDSTXAP.
	/// </summary>
	public const byte PCDSTXAP = 7;

	/// <summary>
	/// PCDSTERR.
	/// </summary>
	public const byte PCDSTERR = 0;

	/// <summary>
	/// PCDEFLT.
	/// </summary>
	public const byte PCDEFLT = 0;

	/// <summary>
	/// PCMEFT.
	/// </summary>
	public const byte PCMEFT = 1;

	/// <summary>
	/// PCPKGERR.
	/// </summary>
	public const byte PCPKGERR = 127;

	/// <summary>
	/// PCOUTZNE.
	/// </summary>
	public const byte PCOUTZNE = 192;

	/// <summary>
	/// PCOUTZFJ.
	/// </summary>
	public const byte PCOUTZFJ = 0;

	/// <summary>
	/// PCOUTZMF.
	/// </summary>
	public const byte PCOUTZMF = 128;

	/// <summary>
	/// PCOUTZ88.
	/// </summary>
	public const byte PCOUTZ88 = 64;

	/// <summary>
	/// Codes for pscaercd, grouped as 0, 10–34, 36–60, 90–122, 125, 200–209 and 255. The
	/// constructor sets pscaercd to 0.
	/// </summary>
	public const byte PCERRaNORMAL = 0;

	public const byte PCERRaPSCA = 10;

	public const byte PCERRaPRM = 12;

	public const byte PCERRaLEVEL = 13;

	public const byte PCERRaLOAD = 14;

	public const byte PCERRaDDMISS = 15;

	public const byte PCERRaCSET = 16;

	public const byte PCERRaMEMO = 17;

	public const byte PCERRaRCLS = 18;

	public const byte PCERRaCWIN = 19;

	public const byte PCERRaUNSUP = 20;

	public const byte PCERRaDEST = 21;

	public const byte PCERRaPRMODE = 22;

	public const byte PCERRaPRTIME = 23;

	public const byte PCERRaPRTY = 24;

	public const byte PCERRaLKABAN = 25;

	public const byte PCERRaLKTOUT = 26;

	public const byte PCERRaLKOTHR = 27;

	public const byte PCERRaUNLOCK = 28;

	public const byte PCERRaFTBL = 29;

	public const byte PCERRaCNV = 30;

	public const byte PCERRaNOCTL = 31;

	public const byte PCERRaRPRM = 32;

	public const byte PCERRaLOADIO = 33;

	public const byte PCERRaWPRM = 34;

	public const byte PCERRaCTL36 = 36;

	public const byte PCERRaCTL37 = 37;

	public const byte PCERRaCTL38 = 38;

	public const byte PCERRaCTL39 = 39;

	public const byte PCERRaCTL40 = 40;

	public const byte PCERRaCTL41 = 41;

	public const byte PCERRaCTL42 = 42;

	public const byte PCERRaCTL43 = 43;

	public const byte PCERRaCTL44 = 44;

	public const byte PCERRaCTL45 = 45;

	public const byte PCERRaCTL46 = 46;

	public const byte PCERRaCTL47 = 47;

	public const byte PCERRaCTL48 = 48;

	public const byte PCERRaCTL49 = 49;

	public const byte PCERRaCTL50 = 50;

	public const byte PCERRaCTL51 = 51;

	public const byte PCERRaCTL52 = 52;

	public const byte PCERRaCTL53 = 53;

	public const byte PCERRaCTL54 = 54;

	public const byte PCERRaCTL55 = 55;

	public const byte PCERRaCTL56 = 56;

	public const byte PCERRaCTL57 = 57;

	public const byte PCERRaCTL58 = 58;

	public const byte PCERRaCTL59 = 59;

	public const byte PCERRaCTL60 = 60;

	public const byte PCERRaCTL90 = 90;

	public const byte PCERRaCTL91 = 91;

	public const byte PCERRaCTL92 = 92;

	public const byte PCERRaCTL93 = 93;

	public const byte PCERRaCTL94 = 94;

	public const byte PCERRaCTL95 = 95;

	public const byte PCERRaCTL96 = 96;

	public const byte PCERRaCTL97 = 97;

	public const byte PCERRaCTL98 = 98;

	public const byte PCERRaCTL99 = 99;

	public const byte PCERRaCTL100 = 100;

	public const byte PCERRaCTL101 = 101;

	public const byte PCERRaCTL102 = 102;

	public const byte PCERRaCTL103 = 103;

	public const byte PCERRaCTL104 = 104;

	public const byte PCERRaCTL105 = 105;

	public const byte PCERRaCTL106 = 106;

	public const byte PCERRaCTL107 = 107;

	public const byte PCERRaCTL108 = 108;

	public const byte PCERRaCTL109 = 109;

	public const byte PCERRaCTL110 = 110;

	public const byte PCERRaCTL111 = 111;

	public const byte PCERRaCTL112 = 112;

	public const byte PCERRaCTL113 = 113;

	public const byte PCERRaCTL114 = 114;

	public const byte PCERRaCTL115 = 115;

	public const byte PCERRaCTL116 = 116;

	public const byte PCERRaCTL117 = 117;

	public const byte PCERRaCTL118 = 118;

	public const byte PCERRaCTL119 = 119;

	public const byte PCERRaCTL120 = 120;

	public const byte PCERRaCTL121 = 121;

	public const byte PCERRaCTL122 = 122;

	public const byte PCERRaCTLEND = 125;

	public const byte PCERRaFCB = 200;

	public const byte PCERRaSESSEND = 201;

	public const byte PCERRaFMT = 202;

	public const byte PCERRaACCXAP = 203;

	public const byte PCERRaENV = 204;

	public const byte PCERRaTIMEOUT = 205;

	public const byte PCERRaGRP = 206;

	public const byte PCERRaSESS = 207;

	public const byte PCERRaLENG = 208;

	public const byte PCERRaFCBO = 209;

	public const byte PCERRaERRERR = 255;

	/// <summary>
	/// Names of the pscaercd reasons the presentation file reports (PresentationFile.yioerror).
	/// </summary>
	public const byte ERR_NODD = PCERRaDDMISS;

	/// <summary>
	/// Aliases that reuse the PCERRa values, so for example ERR_STORTN equals 17.
	/// </summary>
	public const byte ERR_STORTN = PCERRaMEMO;

	public const byte ERR_OPLNG = PCERRaLOAD;

	public const byte ERR_IOLNG = PCERRaLOADIO;

	public const byte ERR_CALL = PCERRaUNSUP;

	public const byte ERR_LOCKER = PCERRaLKABAN;

	public const byte ERR_LOCKTM = PCERRaLKTOUT;

	public const byte ERR_LOCK = PCERRaLKOTHR;

	public const byte ERR_LOCKOWN = PCERRaUNLOCK;

	/// <summary>
	/// Also an alias, equal to PCERRaCSET (16).
	/// </summary>
	public const byte LCPFLGE = PCERRaCSET;

	/// <summary>
	/// Initializes PSCA.
	/// </summary>
	/// <param name="zailiref">The ILI.</param>
	/// <param name="zafmb1ref">File management block for the printer file.</param>
	public PSCA(ILI zailiref, FMB1cm zafmb1ref)
	{
		pscasynbl1 = 'P';
		pscasynbl2 = 'S';
		pscasynbl3 = 'C';
		pscasynbl4 = 'A';

		pscalvl = PCLVL2;

		// Clearing the two low bits makes any value from 116 to 119 match. For example, 0x76 masks
		// to 116 and takes this branch, while 0x78 gives 120 and takes the else branch.
		if ((zafmb1ref.fm2flag1 & 0xfc) == 116)
		{
			// The test is inverted: bit 0x20 clear sets PCANYFL, and bit 0x20 set clears it. Every
			// flag bit here is set or cleared explicitly.
			if ((zafmb1ref.fm2flag4 & 0x20) == 0)
			{
				pscafinf |= PCANYFL;
			}
			else
			{
				pscafinf = (byte)(pscafinf & ~PCANYFL);
			}

			if ((zafmb1ref.fm2flag4 & 0x40) != 0)
			{
				pscafinf |= PCMULT;
			}
			else
			{
				pscafinf = (byte)(pscafinf & ~PCMULT);
			}

			if ((zafmb1ref.fm2flag4 & 0x10) != 0)
			{
				pscafinf |= PCGROUP;
			}
			else
			{
				pscafinf = (byte)(pscafinf & ~PCGROUP);
			}

			// Casting through object throws InvalidCastException if the block is not a
			// PresentationFile, so this branch depends on the flag test above. A length of 9 sets
			// PCSPOOLF; 8 leaves it clear.
			if (((PresentationFile)(object)zafmb1ref).fp2fmtl > 8)
			{
				pscafinf |= PCSPOOLF;
			}
		}
		else
		{
			// In this branch the block must be a FormatPrintFile, or the cast throws.
			if (((FormatPrintFile)(object)zafmb1ref).ff2fmtl > 8)
			{
				pscafinf |= PCSPOOLF;
			}
		}

		pscafunc = null;

		byte omode = zafmb1ref.fm1omode;

		// Mode 1 gives input (64), mode 2 gives both (192), and modes 3 and 4 give output (128).
		// Any other value leaves pscamode at zero.
		switch (omode)
		{
			case 1:
				pscamode |= PCINPUT;
				break;
			case 3:
				pscamode |= PCOUTPUT;
				break;
			case 2:
				pscamode |= PCINPUT;
				pscamode |= PCOUTPUT;
				break;
			case 4:
				pscamode |= PCOUTPUT;
				break;
			default:
				break;
		}

		pscasfg1 = 0;

		pscasfg2 = 0;

		pscaifmi = 0;

		// Repeats the presentation-file test. A match marks pscaifmi with PCPSGS; otherwise bit 1
		// is set in pscasfg1.
		if ((zafmb1ref.fm2flag1 & 0xfc) == 116)
		{
			pscaifmi |= PCPSGS;
		}
		else
		{
			pscasfg1 |= 1;
		}

		pscasfg4 = 0;

		// LIACODE 0 stores PCDSTDSP (1) and 1 stores PCDSTAPL (3). Other codes leave the
		// destination bits at 0, the value of PCDSTERR.
		switch (zailiref.ILILIAA.LIACODE)
		{
			case 0:
				pscasfg4 |= PCDSTDSP;
				break;
			case 1:
				pscasfg4 |= PCDSTAPL;
				break;
		}

		// Added after the destination code whatever that code is. For example, LIACODE 1 gives 64
		// | 3 = 67.
		pscasfg4 |= PCTRMULT;

		pscafflg = 0;

		pscaskch = 0;

		pscanama = null;

		// The maximum record length is copied from fm2maxrl.
		pscarmax = zafmb1ref.fm2maxrl;

		pscacba1 = new CBA1(zailiref);

		pscacba2 = new byte[128];

		pscacbl2 = 0;

		pscaspal = null;

		pscaedta = new XECI(zailiref);

		// Points at the file's record area and current record length, so later code reads the
		// record through these fields.
		pscareca = zafmb1ref.fm1record;

		pscarlen = zafmb1ref.fm1crecl;

		pscamea1 = null;

		pscaercd = 0;

		pscadest = 0;

		pscappkd = 0;

		pscafcba = null;

		pscafovl = null;

		pscactlcls = null;

		pscacflnm = null;

		pscaexcp = null;

		pscawkobj = null;

		pscasfg6 = 0;

		// LIADECMAL 1 sets bit 128 and 2 sets bit 64; any other value leaves pscasfg6 at zero.
		switch (zailiref.ILILIAA.LIADECMAL)
		{
			case 1:
				pscasfg6 |= 128;
				break;
			case 2:
				pscasfg6 |= 64;
				break;
		}
	}

	/// <summary>
	/// Reply and message fields, initialised by the constructor to spaces, '0' characters, zero or
	/// default COBOLData.
	/// </summary>
	public struct CBA1
	{
		/// <summary>
		/// 4 character string.
		/// </summary>
		public char[] pcbartcd;

		public char pcbarecd;

		public char pcbasesn;

		public char pcbaprty;

		public string pcbakind;

		public char pcbamsgc;

		public char pcbasegm;

		public short pcbamsgl;

		public COBOLData pcbanam1;

		public COBOLData pcbanam2;

		public COBOLData pcbanam3;

		public char pcbaset1;

		public char pcbaset2;

		public COBOLData pcbarcd;

		public char pcbadlk2;

		public char[] pcbainfs;

		public int pcbarcdl;

		public COBOLData pcbamgsq;

		public COBOLData pcbaldia;

		public int pcbaldil;

		public COBOLData pcbaprtm;

		public COBOLData pcbaiifa;

		public int pcbaiifl;

		public COBOLData pcbauifa;

		public int pcbauifl;

		/// <summary>
		/// Initializes CBA1.
		/// </summary>
		/// <param name="zailiref">The ILI.</param>
		public CBA1(ILI zailiref)
		{
			// New arrays are allocated on each construction, so two CBA1 values built separately
			// never share them.
			pcbartcd = new char[] { '0', '0', '0', '0' };

			pcbarecd = ' ';

			pcbasesn = ' ';

			pcbaprty = ' ';

			// Three spaces, unlike the single-space char fields around it.
			pcbakind = "   ";

			pcbamsgc = ' ';

			pcbasegm = ' ';

			pcbamsgl = 0;

			pcbanam1 = default(COBOLData);

			pcbanam2 = default(COBOLData);

			pcbanam3 = default(COBOLData);

			pcbaset1 = ' ';

			pcbaset2 = ' ';

			pcbarcd = default(COBOLData);

			pcbadlk2 = ' ';

			// Two '0' characters.
			pcbainfs = new char[] { '0', '0' };

			pcbarcdl = 0;

			pcbamgsq = default(COBOLData);

			pcbaldia = default(COBOLData);

			pcbaldil = 0;

			pcbaprtm = default(COBOLData);

			pcbaiifa = default(COBOLData);

			pcbaiifl = 0;

			pcbauifa = default(COBOLData);

			pcbauifl = 0;
		}
	}

	/// <summary>
	/// Holds COBOLData values, a short, two ints and a string; the constructor sets them all to
	/// default, zero or null.
	/// </summary>
	public struct XECI
	{
		public COBOLData xeciproc;

		public COBOLData xecigpid;

		public COBOLData xecifid;

		public COBOLData xeciaid;

		public COBOLData xeciucna;

		public short xecictln;

		public int xecignum;

		public string xecifida;

		public int xecifidl;

		/// <summary>
		/// Initializes XECI.
		/// </summary>
		/// <param name="zailiref">The ILI.</param>
		#pragma warning disable CA1801
		public XECI(ILI zailiref)
        #pragma warning restore CA1801
		{
			xeciproc = default(COBOLData);

			xecigpid = default(COBOLData);

			xecifid = default(COBOLData);

			xeciaid = default(COBOLData);

			xeciucna = default(COBOLData);

			xecictln = 0;

			xecignum = 0;

			// Null rather than empty, with its length xecifidl set to zero.
			xecifida = null;

			xecifidl = 0;
		}
	}
}

/// <summary>
/// Work object referenced by PSCA.pscawkobj. It holds a load flag byte and four native-sized
/// integer fields.
/// </summary>
public sealed class XSPS
{
	public byte zgloadflg;

	public nint zgmfchkh;

	public nint zgmfchka;

	public nint zgmfsupa;

	public nint zgmeftph;

	/// <summary>
	/// 0x80 and 0x40 are distinct bits, so both can be set in one byte.
	/// </summary>
	public const byte ZCMFCHK = 0x80;

	public const byte ZCMEFTP = 0x40;
}
