/*
 * Routes file-system events for the COBOL runtime by numeric function code. JMP5VIOS casts its
 * object argument to an ACBX file block or an RPLX request block and updates that block's fields.
 * It then hands the system-level work to virtual methods and override_ hooks. In this class those
 * methods only return fixed values, so a subclass supplies the real work. OPEN builds the file
 * name by cutting at the first unquoted comma and trimming blanks and quotes, and it records the
 * outcome in the axcacbxs status byte (8 on success, 128 on failure). CLOSE, ADDIND and SETFDB
 * check axrbacbx, a link to another block, and ylogerr and ycbmerr turn an error code into message
 * 400 for Abend.JMP1ABND.
 */
using System;
using Pelvitia.COBOL.Runtime.Environment;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileSystem
{

    /// <summary>
    /// Holds the event and selector constants, two lookup tables, the JMP5VIOS dispatcher,
    /// file-name helpers and a set of overridable operations whose base bodies return -1, 0 or
    /// nothing.
    /// </summary>
    public class JMP5VIOSC
    {
                /// <summary>
                /// Event codes handled by JMP5VIOS run in steps of four from 4 to 92; the CLS code
                /// 0xff and the three codes 0xfc to 0xfe lie outside that run.
                /// </summary>
                internal const int ZCCLSENV = 0xff;                /* event_CLS    */
                internal const int ZCFWAG = 4;                     /* event_CHKfile */
                internal const int ZCFWAF = 8;                     /* event_CHKfile   */
                internal const int ZCGENACB = 12;                  /* event_GENacb    */
                internal const int ZCGENRPL = 16;                  /* event_GENrpl    */
                internal const int ZCMODACB = 20;                  /* event_MODacb    */
                internal const int ZCMODRPL = 24;                  /* event_MODrpl    */
                internal const int ZCSHWACB = 32;                  /* event_SHWacb    */
                public const int ZCSHWRPL = 36;                    /* event_SHWrpl    */
                internal const int ZCTSTACB = 40;                  /* event_TSTacb    */
                internal const int ZCOPEN = 44;                    /* event_OPEN      */
                internal const int ZCCLOSE = 48;                   /* event_CLOSE     */
                internal const int ZCALTER = 52;                   /* event_ALTER     */
                internal const int ZCADDIND = 56;                  /* event_ADDIND    */
                internal const int ZCSETERR = 60;                  /* event_SETERR    */
                internal const int ZCSETFDB = 64;                  /* event_SETFDB    */
                internal const int ZCSETFTN = 68;                  /* event_SETFTN    */
                internal const int ZCUNLOCK = 88;        /* event_UNLOCK */
                /// <summary>
                /// ZCACTIV has two uses: JMP5VIOS sends it as an event code to the default REQ
                /// error, and the TSTacb check accepts it as a current organisation code when the
                /// requested code is 17.
                /// </summary>
                internal const int ZCACTIV = 28;
                internal const int ZCDBECHK = 72;          /* event_DBECHK */
                internal const int ZCDBEGEN = 76;          /* event_DBEGEN */
                internal const int ZCDBECLS = 80;          /* event_DBECLS */
                internal const int ZCDBECAN = 84;          /* event_DBECAN */
                internal const int ZCCLSUNT = 92;      /* event_CLSUNT */
                internal const int ZCLOGERR = 0xfd;      
                internal const int ZCCBMERR = 0xfe;      
                internal const int ZCTHRENV = 0xfc;      
                /// <summary>
                /// Compared with axrorgcd in the TSTacb same-category branch, where requested codes
                /// 1, 2 and 3 pass whenever the current code shares their high nibble (that is,
                /// lies in 0 to 15).
                /// </summary>
                internal const int ZCMAACB = 1;
                internal const int ZCMAAREA = 2;
                internal const int ZCMAARG = 3;
                /// <summary>
                /// Selectors for the first argument of yshwfile; the SHWacb event maps field codes
                /// 7, 5 and 2 to 1, 2 and 3 in that order.
                /// </summary>
                public const int ZCSFRECT = 1;
                public const int ZCSFLREC = 2;
                public const int ZCSFENDR = 3;
                public const int ZCSFFLTY = 4;
                public const int ZCSFBUFS = 5;
                /// <summary>
                /// Selectors for yshwkey: SHWacb maps field codes 3, 4 and 6 to the first three,
                /// and ytstfile passes ZCSKDUP before it reads a_kydup.
                /// </summary>
                public const int ZCSKRKP = 1;
                public const int ZCSKKLN = 2;
                public const int ZCSKKTY = 3;
                public const int ZCSKDUP = 4;
                internal const int ZCSDPATH = 5;
                internal const int ZCSRPATH = 6;
                internal const int ZCSDSTAT = 7;
                internal const int ZCCVBYTE = 1;
                internal const int ZCCVSHOR = 2;
                internal const int ZCCVINT = 4;
                internal const int ZCCVADR = 4;
                internal const int ZCOPNBYP = 1;
                /// <summary>
                /// The code ylogerr gets for any event that has no handler; it is the only code
                /// ylogerr prints with a "REQ=" prefix instead of "ERR=".
                /// </summary>
                internal const int ZCEEREQP = 1;
                internal const int ZCEEERTB = 17;
                internal const int ZCEEERCD = 18;
                internal const int ZCEAMDMC = 19;
                internal const int ZCEASWPR = 20;
                /// <summary>
                /// ZCEASWKY (22), together with 21, is what the TSTacb check accepts as a current
                /// code when the requested code is 20.
                /// </summary>
                public const int ZCEASWNO = 21;
                public const int ZCEASWKY = 22;
                internal const int ZCEATSPR = 23;
                /// <summary>
                /// ZCEAOPAT (26), with 27 and ZCACTIV (28), is accepted as a current code when the
                /// requested code is 17.
                /// </summary>
                internal const int ZCEAOPFI = 24;
                internal const int ZCEAOPNO = 25;
                internal const int ZCEAOPAT = 26;
                internal const int ZCEASWD3 = 30;
                internal const int ZCEASWR2 = 31;
                internal const int ZCEEFDTB = 65;
                internal const int ZCEEFDBK= 66;
                internal const int ZCERMDPR = 67;
                internal const int ZCERSWPR = 68;
                internal const int ZCERMDAD = 69;
                internal const int ZCERWADV = 193;
                internal const int ZCERSWPH = 79;
                internal const int ZCEAGEAC = 33;
                internal const int ZCEAMDMA = 34;
                public const int ZCEASWSY = 35;
                internal const int ZCEASWSK = 36;
                internal const int ZCEATSFL = 37;
                internal const int ZCERGERP = 129;
                internal const int ZCERMDOP = 130;
                /// <summary>
                /// 21 and 4 equal the row and column counts of ZCRMOCER; ZCOPTOP1 to ZCOPTMK2 run 0
                /// to 3, one value per column.
                /// </summary>
                internal const int ZCOPTNO = 21;
                internal const int ZCOPTDAT = 4;
                internal const int ZCOPTOP1 = 0;
                internal const int ZCOPTOP2 = 1;
                internal const int ZCOPTMK1 = 2;
                internal const int ZCOPTMK2 = 3;
                internal const int ZCATRDAT = 3;
                /// <summary>
                /// ZCATRNO equals the sixteen rows of ZCTATRIB.
                /// </summary>
                public const int ZCATRNO = 16;
                /// <summary>
                /// Eleven open-mode values follow, ZCOMOIN (0) through ZCOMOVAR (10), matching this
                /// count.
                /// </summary>
                public const int ZCOMONO = 11;
                internal const int ZCOMODAT = 5;
                public const int ZCOMOIN = 0;
                public const int ZCOMOOUT = 1;
                public const int ZCOMOIO = 2;
                public const int ZCOMOAPP = 3;
                public const int ZCOMOCRE = 4;
                internal const int ZCOMOTRN = 5;
                public const int ZCOMOMAN = 6;
                public const int ZCOMOEXC = 7;
                public const int ZCOMOAUT = 8;
                public const int ZCOMOFIX = 9;
                public const int ZCOMOVAR = 10;
                /// <summary>
                /// ZCERRSUX to ZCERRFDB run 0 to 4, one value for each of the ZCERRDAT slots.
                /// </summary>
                internal const int ZCERRNO = 291;
                internal const int ZCERRDAT = 5;
                internal const int ZCERRSUX = 0;
                internal const int ZCERRSAL = 1;
                internal const int ZCERRSOT = 2;
                internal const int ZCERRERR = 3;
                internal const int ZCERRFDB = 4;
                internal const int ZCEABEND = 255;
                internal const int ZCVARFLG = 0x8000;

                /// <summary>mask_table</summary>
                private static readonly ulong[,] ZCRMOCER = {
	 { 0x80000000, 0x00000000, 0x3fffffff, 0xffffffff },
 	 { 0x40000000, 0x00000000, 0x3fffffff, 0xffffffff },
 	 { 0x10000000, 0x00000000, 0xe3ffffff, 0x7fffffff },
 	 { 0x08000000, 0x00000000, 0xe3ffffff, 0x7fffffff },
 	 { 0x04000000, 0x00000000, 0xe3ffffff, 0x7fffffff },
 	 { 0x00800000, 0x00000000, 0xff1fffff, 0xffffffff },
 	 { 0x00400000, 0x00000000, 0xff1fffff, 0xffffffff },
 	 { 0x00200000, 0x00000000, 0xff1fffff, 0xffffffff },
 	 { 0x00100000, 0x00000000, 0xffe7ffff, 0xf7ffffff },
 	 { 0x00080000, 0x00000000, 0xffe7ffff, 0xf7ffffff },
	 { 0x00040000, 0x00000000, 0xfff9ffff, 0xffffffff },
	 { 0x00020000, 0x00000000, 0xfff9ffff, 0xffffffff },
	 { 0x00010000, 0x00000000, 0xfffe7fff, 0xffffffff },
	 { 0x00008000, 0x00000000, 0xfffe7fff, 0xffffffff },
	 { 0x00004000, 0x00000000, 0xffff9fff, 0xffffffff },
	 { 0x00002000, 0x00000000, 0xffff9fff, 0xffffffff },
	 { 0x00001000, 0x00000000, 0xffffe7ff, 0xff7fffff },
	 { 0x00000800, 0x00000000, 0xffffe7ff, 0xff7fffff }, 
	 { 0x00000000, 0x80000000, 0xe3ffffff, 0x7fffffff },
	 { 0x00000000, 0x08000000, 0xffe7ffff, 0xf7ffffff },
	 { 0x00000000, 0x00800000, 0xffffe7ff, 0xff7fffff }
                };

                /// <summary>
                /// Sixteen rows of two four-character names each; a cell of four spaces marks an
                /// empty entry in that column.
                /// </summary>
                private static readonly string[,] ZCTATRIB = {
	 { "ESDS", "ESDS" },
	 { "RRDS", "RRDS" },
	 { "KSDS", "KSDS" },
	 { "    ", "RMFM" },
	 { "TEXT", "TEXT" },
	 { "BINA", "BINA" },
	 { "FIFO", "FIFO" },
	 { "SPCL", "    " },
	 { "    ", "CHAR" },
	 { "    ", "BLOC" },
	 { "SSIN", "SSIN" },
	 { "SSOT", "SSOT" },
	 { "SSER", "SSER" },
	 { "    ", "    " },
	 { "    ", "DUMY" },
	 { "ANY ", "    " }
                };

                public const int ZCBFSPLN = 16;
                public const int ZCBKSPLN = 16;
                internal const int ZCBKYNMX = 119;     // Max. key number
                internal const string ZCPRINTER = "STDPRN";
                internal const int ZCMAXFLL = 1025;
                public const int ZCBPSZMX = 4096;

                /// <summary>
                /// Hook called by the GENacb event after the block's fields are reset and before
                /// ygenacb; its result is discarded.
                /// </summary>
                public virtual int override_ygenacb_bef()
                {
                    return (-1);
                }

                /// <summary>
                /// The hook for an open that fails with code 32516; its return value is ignored. The
                /// default marks the block failed with bit 128; the open fails either way, as the
                /// negative result of yopnsys stands.
                /// </summary>
                public virtual int override_open_after_NOENTRY(ACBX zsacbx)
                {
                    //open処理でnoentryだった場合の処理。
                    //なんらかの設定でオープンを続けたいときはこのメソッドをオーバーライドすること
                    //他の要因でエラーになっているかもしれないので、設定するときは処理を内容を見て考えたほうがよい。

                    zsacbx.axcacbxs |= 128;
                    return (0);
                }

                /// <summary>
                /// Holds the whole SETERR event: JMP5VIOS returns whatever this gives back, so the
                /// default makes SETERR report -1.
                /// </summary>
                public virtual int override_zcseterr(RCB zarcb, 
                                                     FMB1cm zafmb1ref, 
                                                     ACBX zsacbxa)
                {
                    return (-1);
                }

                /// <summary>
                /// The SETFDB event calls this with the linked block axrbacbx when the request's
                /// block has one, and with the request's own block otherwise; the default result -1
                /// goes back to the caller.
                /// </summary>
                public virtual int override_zcsetfdb(RCB zarcb, 
                                                     FMB1cm zafmb1ref, 
                                                     ACBX zsacbxa)
                {
                    return (-1);
                }
                
                /// <summary>
                /// Holds the whole CLSUNT event; the default 0 is returned to the caller as
                /// success.
                /// </summary>
                public virtual int override_zcclsunt(RCB zarcba, 
                                                     ACBX zsacbxa)
                {
                    return (0);
                }
                
                /// <summary>
                /// Holds the whole UNLOCK event; the default 0 is returned to the caller as
                /// success.
                /// </summary>
                public virtual int override_zcunlock(RCB zarcba, 
                                                     ACBX zsacbxa)
                {
                    return (0);
                }
                
                /******************************************************************************/
                /*                                                                            */
                /*  JMP5VIOS                                                                  */
                /*                                                                            */
                /******************************************************************************/
                public int JMP5VIOS(RCB zarcba,
                                    FMB1cm zafmb1ref,
                                    uint zafunccd,
                                    object zaparma)
                {
                    // zsacbx or zarplxa receives zaparma cast for the event at hand; if the object
                    // passed does not match the type its code expects, the cast throws
                    // InvalidCastException.
                    ACBX zsacbx;
                    RPLX zarplxa;
                    long retcd;
                    PCB zpcba;
                    
                    // Read once from the RCB and passed to yshwocer (SHWacb and a failed OPEN) and
                    // to yclssys (CLOSE).
                    zpcba=zarcba.RCBWPCBA;

                    // Every case returns from inside the switch, and each event's return value is
                    // set by that case alone.
                    switch (zafunccd) {
                        
                        /* ------ event_GENacb */		          
                        case ZCGENACB:
                            // Clears organisation, status, error, file-name length, buffer length,
                            // mode and descriptor, so a block reused for a new GENacb starts from
                            // zero before ygenacb fills it.
                            zsacbx = (ACBX)zaparma;
                            zsacbx.axcorgcd = 0;
                            zsacbx.axcacbxs = 0;
                            zsacbx.axcpherr = 0;
                            zsacbx.axcerror = 0;
                            zsacbx.axcrmern = 0;
                            zsacbx.axcsarea = 0;
                            zsacbx.axcflnml = 0;
                            zsacbx.axcbufrl = 0;
                            zsacbx.axcflmod = 0;
                            zsacbx.axcfldes = IntPtr.Zero;
                            // Neither this hook's result nor ygenacb's is checked, so GENacb
                            // reports 0 even when the base ygenacb returns -1.
                            override_ygenacb_bef();
                            ygenacb(zarcba, zsacbx);
                            return (0);
		
		                /* ------ event_GENrpl */
                        case ZCGENRPL:
                            zarplxa = (RPLX)zaparma;
                            // Clears the current-side fields of the request before ygenrpl runs.
                            zarplxa.rxcsyscl = 0;
                            zarplxa.rxcsarea = 0;
                            zarplxa.rxcrrn = 0;
                            zarplxa.rxciortn = 0;
                            zarplxa.rxcrmern = 0;
                            zarplxa.rxcioprm = 0;
                            zarplxa.rxckinfl = 0;
                            zarplxa.rxcerstu = 0;
                            ygenrpl(zarcba, zarplxa);
                            // The copy comes after ygenrpl, so the current option, extension,
                            // record length and key length fields pick up any request values that
                            // ygenrpl has just set.
                            zarplxa.rxcoptcd = zarplxa.rxroptcd;
                            zarplxa.rxcoptex = zarplxa.rxroptex;
                            zarplxa.rxcrecle = zarplxa.rxrrecle;
                            zarplxa.rxckeyle = zarplxa.rxrkeyle;
                            return (0);
			
		                /* ------ event_SHWacb */
                        case ZCSHWACB :
                        // SHWacb returns 0 whatever the sub-call gives, and the value asked for is
                        // left in the block.
                        zsacbx = (ACBX)zaparma;
                        switch (zsacbx.axrfldcd) {
                        case 1:
                            // Field code 1 takes the error code that yshwocer leaves in axcerror
                            // and puts it in axcsarea; a non-zero physical error overrides it with
                            // its negative, e.g. axcpherr 5 gives axcsarea -5.
                            yshwocer(zarcba,zsacbx,zpcba);
                            zsacbx.axcsarea = zsacbx.axcerror;
                            if(zsacbx.axcpherr != 0) {
                                zsacbx.axcsarea = -zsacbx.axcpherr;
                            }
                            break;
                        case 7:
                            // The switch maps the caller's field code to a yshwfile or yshwkey
                            // selector: 7, 5, 2 go to file selectors 1, 2, 3 and 3, 4, 6 go to key
                            // selectors 1, 2, 3.
                            yshwfile(ZCSFRECT,zarcba,zsacbx);
                            break;
                        case 5:
                            yshwfile(ZCSFLREC,zarcba,zsacbx);
                            break;
                        case 2:
                            yshwfile(ZCSFENDR,zarcba,zsacbx);
                            break;
                        case 3:
                            yshwkey(ZCSKRKP,zarcba,zsacbx);
                            break;
                        case 4:
                            yshwkey(ZCSKKLN,zarcba,zsacbx);
                            break;
                        case 6:
                            yshwkey(ZCSKKTY,zarcba,zsacbx);
                            break;
                        default:
                            // An unknown field code is reported as ERR=0014.
                            ylogerr((long)20,zarcba,zsacbx);
                            break;
                        }
                        return(0);
		
		                /* ------ event_SHWrpl */
		                case ZCSHWRPL:
                            zarplxa = (RPLX)zaparma;
                            switch (zarplxa.rxrfldcd) {
                                case 1:
                                    // Field code 1 stores the I/O return code in rxcsarea, again
                                    // replaced by the negated physical error of the request's own
                                    // ACBX when that error is non-zero.
                                    yshwioer(zarcba,zarplxa);
                                    zarplxa.rxcsarea = zarplxa.rxciortn;
                                    if (zarplxa.rxracbxa.axcpherr != 0) {
                                        zarplxa.rxcsarea = -zarplxa.rxracbxa.axcpherr;
                                    }
                                    break;
                                case 2:
                                    // Field code 2 is always reported, as ERR=004f.
                                    ylogerr((long)79, zarcba, zarplxa);
                                    break;
                                // Codes 3, 4, 5 and 17 are accepted with no action and no field
                                // change.
                                case 3:
		                        case 4:
		                        case 5:
		                        case 17:
                                    break;
                                default:
                                    // Any other field code is reported as ERR=0044.
                                    ylogerr((long)68, zarcba, zarplxa);
                                    break;
                            }
                            return (0);
		
                        /* ------ event_TSTacb */
                        case ZCTSTACB:
                            // TSTacb returns 0 when the check passes and -1 when it fails; only
                            // field codes 129 and 130 are checked, and other codes are reported as
                            // an error with retcd left at 0.
                            zsacbx = (ACBX)zaparma;
                            retcd = (long)0;
                            switch (zsacbx.axrfldcd) {
                                case 129:
                                    // For code 129, ytstfile may refresh the organisation first;
                                    // the result passes on an exact match of current and requested
                                    // organisation codes.
                                    retcd = ytstfile(zarcba, zsacbx);
                                    if(retcd == 0 && zsacbx.axcorgcd == zsacbx.axrorgcd) { /* no error */
                                        retcd = 0;
                                    /* are they in the same category? */
                                    } else if (retcd == 0 &&
                                               (zsacbx.axcorgcd & 0xf0) == (zsacbx.axrorgcd & 0xf0)) {
                                        // Reached when the codes differ but share the high nibble,
                                        // e.g. requested 0x14 (20) and current 0x16 (22): 22 is in
                                        // the list for 20, so retcd becomes 0.
                                        switch (zsacbx.axrorgcd) {
                                            case ZCMAACB:
                                            case ZCMAAREA:
                                            case ZCMAARG:
                                                retcd = 0;
                                                break;
                                            // Requested 17 (0x11) passes only with current 26, 27
                                            // or 28; a current 0x1F shares the nibble but gives
                                            // -1.
                                            case 17:
                                                if (zsacbx.axcorgcd == ZCEAOPAT || zsacbx.axcorgcd == 27 || zsacbx.axcorgcd == ZCACTIV) {
                                                    retcd = 0;
                                                }
                                                else {
                                                    retcd = -1;
                                                }
                                                break;
                                            case 20:
                                                if (zsacbx.axcorgcd == 21 || zsacbx.axcorgcd == ZCEASWKY) {
                                                    retcd = 0;
                                                }
                                                else {
                                                    retcd = -1;
                                                }
                                                break;
                                            // Requested 0 passes with any current code 0 to 15,
                                            // like requested 1, 2 and 3.
                                            case 0:
                                                retcd = 0;
                                                break;
                                            default:
                                                retcd = -1;
                                                break;
                                            }
                                        }
                                        else
                                        if(retcd == (long)zsacbx.axrorgcd) {
                                            retcd = 0;
                                        }
                                        else {
                                            retcd = -1;
                                        }
		
                                break;
                                // Code 130 needs requested organisation 1 and, within the mask 48,
                                // bit 16 set and bit 32 clear: axcacbxs 24 gives 24 & 48 = 16 and
                                // passes, while 56 gives 48 and fails.
                                case 130:
                                    if (zsacbx.axrorgcd == 1) {
                                        if ((zsacbx.axcacbxs & ZCCLOSE) == 16) {
                                            retcd = 0;
                                        }
                                        else {
                                            retcd = -1;
                                        }
                                    }
                                    else {
                                        retcd = -1;
                                    }
                                break;
                                default:
                                    // Any other field code is reported as ERR=0017.
                                    ylogerr((long)23, zarcba, zsacbx);
                                break;
                            }
                            return ((int)retcd);
		
		                /* -- event_OPEN -- */
                        case ZCOPEN :
                            // OPEN takes the block it is given: each member of a CONCAT list has
                            // its own.
                            zsacbx = (ACBX)zaparma;
                            // Status starts from zero, so bits from an earlier open or failure do
                            // not carry into this one.
                            zsacbx.axcacbxs = 0;
                            retcd = 0;
                            // Only a block with no axrbacbx link is opened here; a linked block
                            // skips naming and yopnsys.
                            if(zsacbx.axrbacbx == null) {
                                // The 1024 blanks are replaced before use in cases 1, 3 and 4; in
                                // cases 0 and default the string is not read.
                                string zachgchr = new String (' ', 1024);
                                long  k_pos;

                                // The low four bits of axrfiinf choose where the name comes from:
                                // 0 environment lookup, 1 literal, 3 or 4 dynamic; 2 and 5 to 15
                                // are errors.
                                switch ((int) (zsacbx.axrfiinf & 15)) {
                                    case 0:  /* env_setup */
                                        // The members of a CONCAT list got their names from
                                        // FileCommon.JMP5FINF.
                                        if ((zafmb1ref.fm1flflg & 0x40) == 0)
                                            retcd = ysetacnm(zarcba, zsacbx);
                                        // Status 64 (the value of ZCSETFDB) is set only when
                                        // ysetacnm returns 1; with bit 64 set, the success path
                                        // below does not add bit 8.
                                        if(retcd == 1) {
                                            zsacbx.axcacbxs = ZCSETFDB;
                                        }
                                    break;
                                    case 1:  /* literal */
                                        // The literal name is cut before its first comma outside
                                        // double quotes, then blanks and quotes are removed.
                                        zachgchr = zafmb1ref.fm1fwa.fwaflid; /* Assing ACCESS Name */
                                        k_pos=yschcnm(zachgchr,(short)zachgchr.Length,1); /* Length check */
                                        // For data.txt,X the comma is at 8 and the name becomes
                                        // data.txt; with no unquoted comma k_pos is -1 and the
                                        // whole string is kept.
                                        if (k_pos >= 0) zachgchr = zachgchr.Substring(0, (int)k_pos); /* Length ajust */

                                        // The return value is ignored: a null or all-blank name
                                        // returns -1 and stays unchanged, blanks included.
                                        ymkflnm(ref zachgchr);
                                        // a_flnm holds the name bytes in the runtime's default
                                        // encoding, and axcflnml their count, which may differ
                                        // from the character count.
                                        zsacbx.a_flnm = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes(zachgchr);
                                        zsacbx.axcflnml = (int)zsacbx.a_flnm.Length;
                                    
                                        retcd = 0;
                                    break;
                                    case 3:  /* dynamic */
                                    case 4:  /* dynamic */
                                    
                                        zachgchr = zafmb1ref.fm1fwa.fwaflid; /* Assing ACCESS Name */
                                        k_pos=yschcnm(zachgchr,(short)zachgchr.Length,1); /* Length check */
                                        if (k_pos >= 0) zachgchr = zachgchr.Substring(0, (int)k_pos); /* Length ajust */

                                        ymkflnm(ref zachgchr);
                                        zsacbx.a_flnm = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes(zachgchr);
                                        zsacbx.axcflnml = (int)zsacbx.a_flnm.Length;
                                        // Dynamic names also keep the string form in axcflnma,
                                        // which the literal case does not set.
                                        zsacbx.axcflnma = zachgchr;
                                    
                                    break;
                                    default:
                                        // Reported as ERR=0018 with retcd left at 0, so the code
                                        // after the switch still calls yopnsys.
                                        ylogerr((long)24, zarcba, zsacbx);
                                        break;
                                }

                                if(retcd >= 0) {
                                    retcd = -1;
                                    // Open is tried only when naming did not fail; ysetacnm's -1
                                    // for a missing environment name skips straight to the failure
                                    // branch.
                                    retcd = yopnsys(zarcba,zsacbx); 
                                    if (retcd < 0) {
                                        // yshwocer is called to fill axcerror, which then picks
                                        // the reaction; the base yshwocer changes nothing, so
                                        // axcerror keeps its earlier value.
                                        yshwocer(zarcba,zsacbx,zpcba);
                                        switch (zsacbx.axcerror) {
                                            case 32515:
                                                // Error 32515 and any other code besides 32516 mark
                                                // the block failed with bit 128.
                                                zsacbx.axcacbxs |= 128;
                                                break;
                                            case 32516:
                                                override_open_after_NOENTRY(zsacbx);
                                                break;
                                            default:  /* others  */
                                                zsacbx.axcacbxs |= 128;
                                                break;
                                        }
                                    }
                                }
                            }
                            else {
                                // A block with a link is reported as ERR=0019; retcd stays 0, so
                                // the success steps below still run on it.
                                ylogerr((long)25, zarcba, zsacbx);
                            }   /*END-IF-zsacbx->axrbacbx*/
                            // On success bit 8 is added only if neither 64 nor 128 is set, e.g.
                            // status 0 becomes 8 but status 64 stays 64; organisation and I/O
                            // set-up then run and the error code is cleared.
                            if(retcd >= 0) {
                                if((zsacbx.axcacbxs & 192) == 0) {
                                    zsacbx.axcacbxs = (byte)(zsacbx.axcacbxs | 8);
                                    }
                                ysetorg(zarcba,zsacbx);
                                ysetioad(zarcba,zsacbx);
                                zsacbx.axcerror = 0;
                            }
                            else {
                                // Any negative result ends with bit 128 and the
                                // override_open_after_ERROR hook, even after the NOENTRY hook has
                                // run.
                                zsacbx.axcacbxs = (byte)(zsacbx.axcacbxs|128);
                                override_open_after_ERROR(zsacbx);
                            }
                            return ((int)retcd);
				
			                /* -- event_CLOSE -- */
		                case ZCCLOSE:
                            // CLOSE returns 0 for a linked block and otherwise yclssys's result.
                            zsacbx = (ACBX)zaparma;
                            retcd = 0;
                            if(zsacbx.axrbacbx == null) {
                                // The error code is cleared only when yclssys succeeds; on failure
                                // axcerror keeps whatever was in the block.
                                retcd = yclssys(zarcba,zsacbx,zpcba);
                                if(retcd>=0) {
                                    zsacbx.axcerror = 0;
                                }
                            }
                            else {
                                // A linked block is not closed itself; it takes over the error
                                // code of the block it points to.
                                zsacbx.axcerror = zsacbx.axrbacbx.axcerror;
                            }
                            return ((int)retcd);
			
		                /* -- event_ADDIND -- */
		                case ZCADDIND:
                            // ADDIND needs a linked block whose target is not in the failed state:
                            // target status & 192 equal to 0, 64 or 192 passes, and exactly 128
                            // fails.
                            zsacbx = (ACBX)zaparma;
                            retcd = 0;
                        
                            if ((zsacbx.axrbacbx != null) &&
                                ((zsacbx.axrbacbx.axcacbxs & 192) != 128)) {
                                retcd = 0;
                                // The first assignment to 0 is replaced at once by yidxsys's
                                // result.
                                retcd = yidxsys(zarcba,zsacbx);
                            }
                            else {
                                retcd = (long)-1;
                            }
		
                            // The result is recorded in this block's own status: bit 8 on success,
                            // bit 128 on failure or when there is no usable link.
                            if (retcd >=0) {
                                zsacbx.axcacbxs = (byte)(zsacbx.axcacbxs|8);
                            }
                            else {
                                zsacbx.axcacbxs = (byte)(zsacbx.axcacbxs|128);
                            }
                            return((int)retcd);
		
		                /* -- event_SETERR -- */
		                case ZCSETERR:
                            zsacbx = (ACBX)zaparma;
                            // The hook's value is returned as the event result without change.
                            retcd = override_zcseterr(zarcba, zafmb1ref, zsacbx);
                            return ((int)retcd);
		
		                /* -- event_SETFDB -- */
		                case ZCSETFDB:
                            zarplxa = (RPLX)zaparma;
                            // The block handed to the hook is the target of the link when there is
                            // one, so a linked block's request is served with its target's data.
                            if (zarplxa.rxracbxa.axrbacbx == null) {
                                zsacbx = zarplxa.rxracbxa;
                            }
                            else {
                                zsacbx = zarplxa.rxracbxa.axrbacbx;
                            }
                            retcd = override_zcsetfdb(zarcba, zafmb1ref, zsacbx);
                            return ((int)retcd);

		                // SETFTN does nothing and reports 0.
		                case ZCSETFTN:
                            /* ------ event_SETFTN */
                            return(0);
                            
                        /* -- event_CLSUNT -- */
                        case ZCCLSUNT:
                            zsacbx = (ACBX)zaparma;
                            retcd = override_zcclsunt(zarcba, zsacbx);
                            return ((int)retcd);
                            
                        /* -- event_UNLOCK -- */
                        case ZCUNLOCK:
                            zsacbx = (ACBX)zaparma;
                            retcd = override_zcunlock(zarcba, zsacbx);
                            return ((int)retcd);
		
		                /* ------ event_CLS ----- */
		                case ZCCLSENV:
                        // The CLS event does nothing and reports 0.
                        return(0);

		                // These codes and any code without a case, including MODacb, MODrpl and
		                // the CHKfile codes, are reported as REQ=0001 and then return 0.
		                case ZCACTIV:
		                /* ------ event_ALTER ----- */
		                case ZCALTER:
		                /* ------ event_DBECHK ----- */
		                case ZCDBECHK:
		                /* ------ event_DBEGEN ----- */
		                case ZCDBEGEN:
		                /* ------ event_DBECLS ----- */
		                case ZCDBECLS:
		                /* ------ event_DBECAN ----- */
		                case ZCDBECAN:
		                default:
                            ylogerr((long)ZCEEREQP, zarcba, zaparma);
                            return(0);
                    }
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YGENACB  ------ event_GENacb                                              */
                /*                                                                            */
                /******************************************************************************/
                public virtual int ygenacb(RCB zarcba,ACBX zaacbxa)
                {
                    // Base body: reports -1, which the GENacb event ignores.
                    return(-1);
                }
                
                /******************************************************************************/
                /*                                                                            */
                /*  YGENRPL  ------ event_GENrpl                                              */
                /*                                                                            */
                /******************************************************************************/
                public virtual int ygenrpl(RCB zarcba,RPLX zarplxa)
                {
                    // Base body: reports -1, which the GENrpl event ignores; the copy after it
                    // still runs.
                    return(-1);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YMODMAC  ------ event_MODacb                                              */
                /*                                                                            */
                /******************************************************************************/
                public virtual int ymodmac(RCB zarcba,ACBX zaacbxa)
                {
                // Base body: returns 0 and changes nothing.
                return(0);
                }


                /******************************************************************************/
                /*                                                                            */
                /*  YMODOPT  ------ event_MODrpl                                              */
                /*                                                                            */
                /******************************************************************************/
                public virtual int ymodopt(RCB zarcba,RPLX zarplxa)
                {
                    // Base body: returns 0 and changes nothing.
                    return(0);
                }
                
                /******************************************************************************/
                /*                                                                            */
                /*  YSHWFILE  ------ event_SHWacb/file                                        */
                /*                                                                            */
                /******************************************************************************/
                public virtual int yshwfile(int zafunccd,
                                            RCB zarcba,
                                            ACBX zaacbxa)
                {
                    // Base body: returns -1 for every selector, and SHWacb discards it.
                    return(-1);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YSHWKEY  ------ event_SHWacb/key                                          */
                /*                                                                            */
                /******************************************************************************/
                public virtual int yshwkey(int zafunccd,
                                           RCB zarcba,
                                           ACBX zaacbxa)
                {
                    // Base body: returns -1 and leaves a_kydup as it is, so ytstfile reads
                    // whatever the block already holds.
                    return(-1);
                }
		
                /******************************************************************************/
                /*                                                                            */
                /*  YSHWOCER  ------ event_SHWacb                                             */
                /*                                                                            */
                /******************************************************************************/
                public virtual int yshwocer(RCB zarcba,ACBX zaacbxa, PCB zapcba)
                {
                    // Base body: returns -1 and leaves axcerror unchanged, so callers that read
                    // axcerror afterwards see its earlier value.
                    return(-1);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YSHWIOER  ------ event_SHWrpl                                             */
                /*                                                                            */
                /******************************************************************************/
                public virtual int yshwioer(RCB zarcba,RPLX zarplxa)
                {
                    // Base body: returns -1 and leaves rxciortn unchanged, so SHWrpl stores its
                    // earlier value in rxcsarea.
                    return(-1);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YTSTFILE  ------ event_TSTacb                                             */
                /*                                                                            */
                /******************************************************************************/
                public virtual int ytstfile(RCB zarcba,ACBX zaacbxa)
                {
                    // Returns 113 for a requested organisation 113 with no duplicate keys, -1 for
                    // 113 with duplicates, and 0 for any other code.
                    long sts;
                    
                    sts = 0;
                    // The block must be in system class 1 and not in the failed state (status &
                    // 192 equal to 128); otherwise it is reported as ERR=0025 before the checks go
                    // on.
                    if (zaacbxa.a_syscl != 1 || (zaacbxa.axcacbxs & 192) == 128) {
                        ylogerr((long)37, zarcba, zaacbxa);
                    }
                    // For codes below 113, bit 1 of a_infst means the organisation is already
                    // known; when it is clear, ysetorg is called to fill it in.
                    if (zaacbxa.axrorgcd < 113) {
                        if ((zaacbxa.a_infst & 1) != 1) {
                            ysetorg(zarcba,zaacbxa);
                        }
                    }
                    
                    if(zaacbxa.axrorgcd == 113) {
                        // Bit 2 of a_infst marks the duplicate-key flag as known; when it is
                        // clear, yshwkey is asked for it before a_kydup is read.
                        if ((zaacbxa.a_infst & 2) != 2) {
                            yshwkey(ZCSKDUP,zarcba,zaacbxa);
                        }
                        if (zaacbxa.a_kydup == 0) {
                            sts = (long)113;
                        }
                        else {
                            sts = -1;
                        }
                    }
                    return((int)sts);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YSETACNM                                                                  */
                /*                                                                            */
                /******************************************************************************/
                public virtual int ysetacnm(RCB zarcba,ACBX zaacbxa)
                {
                    // Looks up the name given in fwaflid through the environment and stores the
                    // resulting file name in the block; returns 0 when found and -1 when not.
                    int retsts;
                    String flnm;

                    retsts = 0;
                    // The lookup fills fm1excep as an out argument, whatever the result.
                    flnm = Pelvitia.COBOL.Runtime.ProgramControl.COBOLEnvironment.JMP1GENV(zarcba.RCBWPCBA, zaacbxa.axrfmba.fm1fwa.fwaflid, 1, out zaacbxa.axrfmba.fm1excep);
                    // A missing name leaves error 32517 and length 0 in the block, and the caller
                    // then skips yopnsys.
                    if (flnm == null) {
                        zaacbxa.axcerror = 32517;
                        zaacbxa.axcflnml = 0;
                        retsts = -1;
                    }
                    else {
                        String zachgchr = new String (' ', 1024);
                        long  k_pos;

                        // The found value goes through the same cut-and-trim steps as the literal
                        // OPEN case, e.g. "my file",A gives my file.
                        zachgchr = flnm; /* Assing ACCESS Name */
                        k_pos = yschcnm(zachgchr,(short)zachgchr.Length,1); /* Length check */
                        if (k_pos >= 0) zachgchr=zachgchr.Substring(0,(int)k_pos); /* Length ajust */

                        ymkflnm(ref zachgchr);
                        zaacbxa.a_flnm = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetBytes(zachgchr);
                        zaacbxa.axcflnma=zachgchr;
                        zaacbxa.axcflnml = zaacbxa.a_flnm.Length;
                    }
                    return(retsts);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YOPNSYS  ------ event_OPEN                                                */
                /*                                                                            */
                /******************************************************************************/
                public virtual int yopnsys(RCB zarcba,ACBX zaacbxa)
                {
                    // Base body: every open fails with -1.
                    return(-1);
                }
                
                /******************************************************************************/
                /*                                                                            */
                /*  YCLSSYS  ------ event_CLOSE                                               */
                /*                                                                            */
                /******************************************************************************/
                public virtual int yclssys(RCB zarcba,ACBX zaacbxa,PCB zapcba)
                {
                    // Base body: every close fails with -1, so CLOSE of an unlinked block keeps
                    // its error code.
                    return(-1);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YIDXSYS  ------ event_ADDIND                                              */
                /*                                                                            */
                /******************************************************************************/
                public virtual int yidxsys(RCB zarcba,ACBX zaacbxa)
                {
                    // Base body: -1, so ADDIND always ends with bit 128.
                    return(-1);
                }
                
                /******************************************************************************/
                /*                                                                            */
                /*  YLOGERR                                                                   */
                /*                                                                            */
                /******************************************************************************/
                public virtual int ylogerr(long zaerrcd,RCB zarcba,object zablkxa)
                {
                    // Builds one insert of four comma-joined parts and raises message 400 through
                    // JMP1ABND; -1 is returned if control comes back.
                    String zaexsys= "SYS=NONE";
                    String zaexflnm = "FILE="; 
                    String zaexblk = "BLK="; 
                    String zaerstr,zapmess;
                    string[] inserts = new string[1];
                    
                    // Code 1 is printed as a request error, any other code as an error; the block
                    // argument does not appear in the text.
                    if (zaerrcd == 1) {
                        zaerstr = "REQ=";
                    }
                    else {
                        zaerstr = "ERR=";
                    }
                    // The code is printed as four lowercase hex digits, e.g. 37 gives ERR=0025 and
                    // 79 gives ERR=004f.
                    zaerstr = zaerstr + zaerrcd.ToString("x4"); 
                    zaexflnm = zaexflnm + "NONE";
                    zaexblk = zaexblk + "NONE";
                    inserts[0] = zaexsys + "," + zaexflnm + "," + zaexblk + "," + zaerstr; 
                    // The insert reads, for example, SYS=NONE,FILE=NONE,BLK=NONE,ERR=0014 for an
                    // unknown SHWacb field code.
                    zapmess = Pelvitia.COBOL.Runtime.ProgramControl.COBOLMessage.JMP1MESS(zarcba, 400, 0, (Exception)null, inserts);
                    Pelvitia.COBOL.Runtime.ProgramControl.Abend.JMP1ABND(zarcba.RCBWPCBA, 400, zapmess);
                    return(-1);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YCBMERR                                                                   */
                /*                                                                            */
                /******************************************************************************/
                public virtual int ycbmerr(long zaerrcd,RCB zarcba,object zablkxa)
                {
                    // Same message as ylogerr except that the prefix is always "ERR=", so code 1
                    // prints ERR=0001.
                    String zaexsys = "SYS=";
                    String zaexflnm = "FILE=";
                    String zaexblk = "BLK=";
                    String zaerstr,zapmess="";
                    string[] inserts = new string[1];
                    zaerstr = "ERR=";
                    zaerstr = zaerstr + zaerrcd.ToString("x4");
                    zaexsys = zaexsys + "NONE";
                    zaexflnm = zaexflnm + "NONE";
                    zaexblk = zaexblk + "NONE";
                    inserts[0] = zaexsys + "," + zaexflnm + "," + zaexblk + "," + zaerstr;
                    zapmess = Pelvitia.COBOL.Runtime.ProgramControl.COBOLMessage.JMP1MESS(zarcba, 400, 0, (Exception)null, inserts);
                    Pelvitia.COBOL.Runtime.ProgramControl.Abend.JMP1ABND(zarcba.RCBWPCBA, 400, zapmess);
                    return(-1);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YIORDTXT  ------ TEXT file                                                */
                /*                                                                            */
                /******************************************************************************/
                public virtual int yiordtxt(int zafldes,
                                            String zarecrd,
                                            int zamode)
                {
                    // Base body: returns -1 with no read.
                    return(-1);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YIOWRADV  ------ PRINTer File                                             */
                /*                                                                            */
                /******************************************************************************/
                public virtual int yiowradv(int zafldes,
                                            String zarecad)
                {
                    // Base body: returns -1 with no write.
                    return(-1);
                }
                
                /******************************************************************************/
                /*                                                                            */
                /*  YCHNUM                                                                    */
                /*                                                                            */
                /******************************************************************************/
                public virtual int ychnum(int zachnum,
                                          String zartnad)
                {
                    // Base body: returns -1.
                    return(-1);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YOBESFSF  ------ Input Select FILE SYSTEM CALL                            */
                /*                                                                            */
                /******************************************************************************/
                public virtual int yobesfsf(RCB zarcba,
                                            ACBX zaacbxa)
                {
                    // Base body: returns -1.
                    return(-1);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  YCHGATOI                                                                  */
                /*                                                                            */
                /******************************************************************************/
                public virtual long ychgatoi(String zachgchr,
                                             int zaclm)
                {
                    // Base body: returns -1 as a long.
                    return((int)-1);
                }

                /******************************************************************************/
                /*                                                                            */
                /*  override_open_after_ERROR                                                 */
                /*                                                                            */
                /******************************************************************************/
                public virtual void override_open_after_ERROR(ACBX zaacbxa)
                {
                }

                /******************************************************************************/
                /*  YMKFLNM                                                                   */
                /******************************************************************************/
                public static long ymkflnm(ref String zaflnmad)
                {
                    // Normalises a file name in place: drops leading blanks, drops trailing blanks
                    // when the count of double quotes is even, then removes every double quote;
                    // returns 0, or -1 leaving the string unchanged.
                    ushort  i;
                    String  wkch;
                    wkch = new String('\x0', 1024);
                    
                    // A null reference returns -1 and stays null.
                    if (zaflnmad == null) {
                        return -1;
                    }

                    wkch = "";
                    ushort zasiz = 0;
                    ushort svlen,prlen;
                    String tmpch="";
                    bool bflag = false;
                    ushort pr_pos;
                    ushort bct=0;

                    // i stops on the first non-blank character; the loop exits as soon as one is
                    // found.
                    for (i = 0; i <= zaflnmad.Length - 1; i++) {
                        if (zaflnmad[i] != ' ') {
                            bflag=true;
                        }
                        if (bflag == true) {
                            break;
                        }
                    }
                    // An empty or all-blank name returns -1 and keeps its blanks.
                    if (bflag == false) {
                        return -1;
                    }

                    zasiz = 0;
                    // svlen is the length from the first non-blank to the end, e.g. "  ab " gives
                    // i 2 and svlen 3.
                    svlen = (ushort)(zaflnmad.Length-i);
                    wkch = zaflnmad.Substring(i,svlen);

                    for (pr_pos=0; pr_pos<=svlen-1; pr_pos++){
                        if (wkch[pr_pos] == '"'){
                            bct++;
                        }
                    }
                    // This is the count of double quotes modulo 2: 2 quotes give 0, 3 give 1.
                    bct= (ushort)(bct - (ushort)(bct / 2) * 2);
                    // With an odd count trailing blanks are kept: "abc  with one leading quote
                    // becomes abc followed by the two blanks.
                    if (bct == 0) {
                        prlen = (ushort)(svlen - 1);
                        // Each pass removes the blank at prlen to the end; index 0 is non-blank,
                        // so the loop stops there at the latest.
                        for (;wkch[prlen] == ' ';prlen--) {
                            wkch = wkch.Remove(prlen,wkch.Length-prlen);
                        }
                    }
                    zasiz = 0;
                    // All quotes are removed, paired or not, so a quoted comma survives: "a,b"
                    // becomes a,b.
                    tmpch = wkch.Replace("\"","");
                    zaflnmad = tmpch;

                    return 0;
                }


                /******************************************************************************/
                /*  YSCHCNM                                                                   */
                /******************************************************************************/
                public static long yschcnm(String zaflnmad, 
                                           short zaflnmln, 
                                           short zanmbcnm)
                {
                    // Returns the index of the zanmbcnm-th comma outside double quotes within the
                    // first zaflnmln characters, or -1; callers pass 1 and the full length.
                    bool  yflag,nflag;
                    long  i;
                    long  commacnt = 0;

                    // A zero length returns -1, so an empty name passes to ymkflnm whole.
                    if (zaflnmln == 0) {
                        return -1;
                    }
    
                    yflag=false;
                    nflag=false;

                    for (i=0 ; i <= zaflnmln-1 ; i++) {
                        // A double quote toggles the quoted state, and commas count only while it
                        // is off; e.g. in "a,b",c the comma at 2 is skipped and the one at 5 is
                        // counted.
                        switch (zaflnmad[(int)i]) {
                            case '"':
                            /* ------ " ------ */
                            if ( yflag == true) {
                                yflag=false;
                            }
                            else
                            {
                                yflag=true;
                            }
                            break;
                            case ',':
                            /* ------ , ------ */
                            if (yflag == false) {
                                commacnt++;

                                // With zanmbcnm 1 the first unquoted comma ends the scan.
                                if(commacnt >= zanmbcnm) {
                                    nflag = true;
                                }
                            }
                            break;
                        }
                        if (nflag == true) {
                            break;
                        }
                    }

                    if(nflag == true) {
                        // The loop breaks before i is incremented, so i is the comma's own index
                        // and Substring(0, i) excludes it.
                        return i;
                    }
                    else {
                        // Returns -1 when there are too few unquoted commas, or when the length is
                        // zero. The open path then takes a name without that comma whole.
                        return -1;
                    }
                }
            
                /******************************************************************************/
                /*  YGETINFN                                                                  */
                /******************************************************************************/
                public virtual long ygetinfn(RCB zarcba,
                                             ACBX zaacbxa,
                                             String zaflnmad,
                                             short zaflnmln,
                                             ref String zainfnm)
                {
                    // Base body: returns -1 and leaves zainfnm unchanged.
                    return(-1);
                }

                /******************************************************************************/
                /*  YSETORG                                                                   */
                /******************************************************************************/
                public virtual int ysetorg(RCB zarcba,
                                           ACBX zsacbxa)
                {

                    // Base body: returns 0; OPEN's success path and ytstfile call it to set the
                    // organisation.
                    return(0);
                }
    
                /******************************************************************************/
                /*  YSETIOAD                                                                  */
                /******************************************************************************/
                public virtual int ysetioad(RCB zarcba, 
                                            ACBX zsacbxa)
                {
                    // Base body: returns 0; OPEN's success path calls it after ysetorg.
                    return(0);
                }
    
                /// <summary>
                /// Base body: reports record length 0.
                /// </summary>
                public virtual int ygetreclen(RCB zarcb,
                                              ACBX zaacbxa)
                {
                    return(0);
                }

                /// <summary>
                /// Base body: does nothing.
                /// </summary>
                public virtual void ysetreclen(ACBX zaacbxa,
                                               int zareclen)
                {
                }

                /// <summary>
                /// Base body: reports relative record number 0.
                /// </summary>
                public virtual long ygetrelnum(RCB zarcb,
                                               ACBX zaacbxa)
                {
                    return(0);
                }

                /// <summary>
                /// Base body: does nothing.
                /// </summary>
                public virtual void ysetrelnum(ACBX zaacbxa,
                                               int zarelnum)
                {
                }

                 /// <summary>
                 /// Base body: does nothing.
                 /// </summary>
                 public virtual void ysetkeynum(ACBX zaacbxa,
                                                 int zakeynum)
                {
                }

                /// <summary>
                /// Base body: does nothing.
                /// </summary>
                public virtual void ysetkeylen(ACBX zaacbxa,
                                                int zakeynum)
                {
                }

                /// <summary>
                /// Base body: returns -1.
                /// </summary>
                public virtual int yerase(RCB zarcb,
                                          RPLX zarplx)
                {
                    return(-1);
                }			    

                /// <summary>
                /// Base body: returns -1.
                /// </summary>
                public virtual int yget(RCB zarcb,
                                        RPLX zarplx)
                {
                    return(-1);
                }			    

                /// <summary>
                /// Base body: returns -1.
                /// </summary>
                public virtual int ypoint(RCB zarcb,
                                          RPLX zarplx)
                {
                    return(-1);
                }			    

                /// <summary>
                /// Base body: returns -1.
                /// </summary>
                public virtual int yput(RCB zarcb,
                                        RPLX zarplx)
                {
                    return(-1);
                }			    

                /******************************************************************************/
                /*  YMOVEKY                                                                   */
                /******************************************************************************/
                public void ymoveky(COBOLData zawkina, byte[] zawkota,
                                    int zawkkyn, FMB1cm zafmb1a)
                {
                    // Packs the segments of key zawkkyn end to end in zawkota, each segment taken
                    // from zawkina's block at its own offset.
                    int xpos, i;
                    IndexedFile.fk1skinf[] xwsklad;

                    // zafmb1a is cast through object to IndexedFile, so it must be that type or
                    // the cast throws; zawkkyn indexes fk1kyld directly.
                    xwsklad = ((IndexedFile)(object)zafmb1a).fk1kyld[zawkkyn].fk1sklad;
                    xpos = 1;
                    // Segments are numbered from 1 while the array is read at i - 1, so fk1sknum
                    // segments are moved in order.
                    for (i = 1; i <= ((IndexedFile)(object)zafmb1a).fk1kyld[zawkkyn].fk1sknum; ++i) {
                        // Each copy joins position xpos - 1 of zawkota to zawkina.Offset plus the
                        // segment's fk1skeyd, for fk1sklen bytes; e.g. segments of 3 bytes at 10
                        // and 2 bytes at 0 fill zawkota 0 to 2 and 3 to 4.
                        ByteBlock.Copy(zawkota, xpos - 1, zawkina.Block, zawkina.Offset + xwsklad[i - 1].fk1skeyd, (int)xwsklad[i - 1].fk1sklen);
                        // xpos advances by each length, so the segments follow one another in
                        // zawkota with no gaps.
                        xpos += xwsklad[i - 1].fk1sklen;

                }
            }
}
}
