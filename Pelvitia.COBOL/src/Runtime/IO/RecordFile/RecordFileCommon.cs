/*
 * Sends record-file requests from the COBOL runtime to one of several file drivers and keeps each
 * file's control blocks in step with them. Each method fills in an ACBX or RPLX in the file's work
 * area (fm1fwa) and passes it on. When fm1coflg is nonzero, the request goes to the per-file
 * driver object fwaovios. When it is zero, it goes to the COBOL file-management driver PCBWFRMOBJ,
 * which is shared through the PCB. yAsmLoadCreateObj loads these drivers on demand. IOgenacbx must
 * run for index 0 before the alternate indexes, and an ACBX must exist before IOgenrplx can pair
 * an RPLX with it. When a read, write, delete or position call fails, the COBOL path returns the
 * driver's feedback code through IOshowrplx.
 */
using System;
using System.Reflection;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.IO.FileSystem;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.RecordFile {
    /// <summary>
    /// Holds no state of its own, only constants and static methods. All state lives in the RCB/PCB
    /// passed in and in the file's FMB and FWA.
    /// </summary>
    public sealed class RecordFileCommon {
        /// <summary>
        /// The following constants are the assembly names of the 
        /// four wrapper assemblies for COBOL File Management: the 
        /// COBOL file system, BTRV, RDM and Exfh.
        /// </summary>
        private const string ZCFRM = "IO.CobolFile";
        private const string ZCBTRV = "IO.BTRV";
        private const string ZCRDM = "IO.RDM";
        private const string ZCEXFH = "IO.ManagedEXFH";
        /// <summary>
        /// The following constants are the initial entry 
        /// points for the Cobol File Management, the BTRV 
        /// system, the RDM system and the Exfh system respectively.
        /// </summary>
        private const string ZCFRMCLS = "Pelvitia.COBOL.Runtime.IO.FileSystem.JMP5VIOSCOB";
        private const string ZCBTRVCLS = "Pelvitia.COBOL.Runtime.IO.FileSystem.JMP5VIOSB";
        private const string ZCRDMCLS = "Pelvitia.COBOL.Runtime.IO.FileSystem.JMP5VIOSE";
        private const string ZCEXFHCLS = "Pelvitia.COBOL.Runtime.IO.FileSystem.JMP5VIOSF";

        // Request codes for the file drivers
        private const uint ZYGENACB = 12;
        /// <summary>
        /// These codes are the request argument of JMP5VIOS. Get, put, erase and point do not use
        /// them; they call dedicated driver methods instead.
        /// </summary>
        private const uint ZYGENRPLX = 16;
        private const uint ZYSHOWACB = 32;
        private const uint ZYSHOWRPLX = 36;
        private const uint ZYTESTCB = 40;
        private const uint ZYOPEN = 44;
        private const uint ZYCLOSE = 48;
        private const uint ZYOPNALT = 56;
        private const uint ZYUNLOCK = 88;

        // System call codes
        private const int ZYRDSYS = 16;
        /// <summary>
        /// A code is stored in RPLX.rxrsyscl before a COBOL file-management call, and copied to
        /// rxcsyscl only when the call returns 0.
        /// </summary>
        private const int ZYWRTSYS = 32;
        private const int ZYISSYS = 48;
        private const int ZYDELSYS = 64;
        private const int ZYSTRSYS = 80;

        // File flags
        private const int ZFM1CMPCM = 64;
        private const int ZALOPEN = 8;
        /// <summary>
        /// fm2flag1 is masked with ZFM2FOMSK, which clears its two low bits, and then compared with
        /// ZFM2IDX to detect an indexed file. For example, 99 &amp; 252 = 96, so it counts as
        /// indexed.
        /// </summary>
        private const int ZFM2FOMSK = 252;
        private const int ZFM2IDX = 96;
        /// <summary>
        /// IOgenacbx returns this code in place of any nonzero result from yAsmLoadCreateObj.
        /// </summary>
        private const int ZEFLIOEER = 32533;

        // Field codes
        private const int ZFPERRCD = 1;
        private const int ZFPENDRBA = 2;
        private const int ZFPACBRKP = 3;
        private const int ZFPKYLEN = 4;
        private const int ZFPLRECL = 5;
        private const int ZFPKYTYP = 6;
        private const int ZFPRCTYP = 7;
        /// <summary>
        /// ZFPFDBK has the same value as ZFPERRCD, but it is written to RPLX.rxrfldcd by IOshowrplx
        /// rather than to an ACBX.
        /// </summary>
        private const int ZFPFDBK = 1;
        /// <summary>
        /// IOtestcb writes these two codes into ACBX.axrfldcd. CREATE uses ZFPOPTION; every other
        /// test uses ZFPACBORG.
        /// </summary>
        private const int ZFPACBORG = 129;
        private const int ZFPOPTION = 130;

        // Organization codes
        private const int ZFPORGESDS = 1;
        /// <summary>
        /// IOtestcb writes these codes into ACBX.axrorgcd. The CREATE test reuses the ESDS code.
        /// </summary>
        private const int ZFPORGRRDS = 2;
        private const int ZFPORGKSDS = 3;
        private const int ZFPORGTEXT = 17;
        private const int ZFPORGUESDS = 113;

        // Request modifiers
        private const int ZFPBROAST = 128;
        private const int ZFPLRECLA = 64;
        /// <summary>
        /// This is bit 22 (0x400000) of the option code. IOput tests it to choose between the
        /// insert call and the plain write call.
        /// </summary>
        private const uint ZFPINSERT = 4194304u;

        // File system kinds
        private const int ZFM1ZAFMH = 0;
        /// <summary>
        /// yAsmLoadCreateObj matches these kinds against fm1coflg. ZFM1ZAFMH is zero, so it is the
        /// kind the dispatch methods send to the shared PCBWFRMOBJ driver.
        /// </summary>
        private const int ZFM1ZEXFH = 8;
        private const int ZFM1ZBFMH = 32;
        private const int ZFM1ZCMFH = 128;

        // Locking
        private const int ZRAQ_EXCL_LOCK = 1;
        /// <summary>
        /// StaticLock.JMP1SSYC takes a lock id from the WRLFW* constants below, one per driver
        /// assembly, together with ZRAQ_EXCL_LOCK to acquire or ZRAQ_RELSE_LOCK to release.
        /// </summary>
        private const int ZRAQ_RELSE_LOCK = 3;
        private const int WRLFWFRM = 54;
        private const int WRLFWBTRV = 55;
        private const int WRLFWRDM = 56;
        private const int WRLFWEXFH = 57;

        private const int ZERO = 0;
        /// <summary>
        /// Message number used to abend when PCBBAZURE is set and a BTRV or RDM file is requested.
        /// </summary>
        private const int MESID171 = 171;

        /// <summary>
        /// Sends an open request for the file's base ACBX. A file flagged ZFM1CMPCM on the COBOL
        /// file-management path is the exception: there, each of its fm1conct ACBXs is opened in
        /// turn.
        /// </summary>
        internal static int IOopen(RCB zarcbref, FMB1cm zafmb1ref) {
            // Variable Definition
            int zambret = 0;
            if (zafmb1ref.fm1coflg != 0) 
                zambret = zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, ZYOPEN, zafmb1ref.fm1fwa.fwaacbx[0]);
            else {
                if ((zafmb1ref.fm1flflg & ZFM1CMPCM) != 0) {
                    // The loop runs from 1 to fm1conct and uses ACBX index count-1, so fm1conct =
                    // 3 opens fwaacbx[0..2]. Only the last call's result is returned. With
                    // fm1conct = 0, nothing is called and 0 is returned.
                    for (uint zawtlop = 1; zawtlop <= zafmb1ref.fm1conct; zawtlop++) {
                        zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYOPEN,
                            zafmb1ref.fm1fwa.fwaacbx[(int)(zawtlop - 1)]);
                    }
                }
                else
                    zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYOPEN, zafmb1ref.fm1fwa.fwaacbx[0]);
            }
            return zambret;
        }
        /// <summary>
        /// Opens the alternate-index ACBXs of an indexed file with ZYOPNALT. The cast throws
        /// InvalidCastException if the FMB is not an IndexedFile.
        /// </summary>
        internal static int IOopen(RCB zarcbref, FMB1cm zafmb1ref, ACBX[] zaphaxlst) {
            // Variable Definition
            int zambret = 0;
            // The loop starts at 1, so the base ACBX at index 0 is skipped. fk2altkn = 2 opens
            // fwaacbx[1] and fwaacbx[2], and the result of the last call is returned.
            for (int zaopnlop = 1; zaopnlop <= ((IndexedFile)zafmb1ref).fk2altkn; zaopnlop++) {
                if (zafmb1ref.fm1coflg != 0)
                    zambret = zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, ZYOPNALT, zafmb1ref.fm1fwa.fwaacbx[zaopnlop]);
                else
                    zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYOPNALT, zafmb1ref.fm1fwa.fwaacbx[zaopnlop]);
            }
            return zambret;
        }
        /// <summary>
        /// Closes with the same routing as IOopen, but only when the base ACBX status has the
        /// ZALOPEN bit set. Otherwise no driver is called and 0 is returned.
        /// </summary>
        internal static int IOclose(RCB zarcbref, FMB1cm zafmb1ref) {
            // Variable Definition
            int zambret = 0;
            if ((zafmb1ref.fm1fwa.fwaacbx[0].axcacbxs & ZALOPEN) == ZALOPEN) {
                if (zafmb1ref.fm1coflg != 0)
                    zambret = zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, ZYCLOSE, zafmb1ref.fm1fwa.fwaacbx[0]);
                else {
                    if ((zafmb1ref.fm1flflg & ZFM1CMPCM) != 0) {
                        for (uint zawtlop = 1; zawtlop <= zafmb1ref.fm1conct; zawtlop++) {
                            zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYCLOSE,
                                zafmb1ref.fm1fwa.fwaacbx[(int)(zawtlop - 1)]);
                        }
                    }
                    else
                        zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYCLOSE, zafmb1ref.fm1fwa.fwaacbx[0]);
                }
            }
            return zambret;
        }
        /// <summary>
        /// Closes alternate ACBXs 1..fk2altkn with the ordinary ZYCLOSE code. Unlike the base
        /// close, it does not check whether they are open first.
        /// </summary>
        internal static int IOclose(RCB zarcbref, FMB1cm zafmb1ref, ACBX[] zaphaxlst) {
            // Variable Definition
            int zambret = 0;
            for (int zaopnlop = 1; zaopnlop <= ((IndexedFile)zafmb1ref).fk2altkn; zaopnlop++) {
                if (zafmb1ref.fm1coflg != 0)
                    zambret = zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, ZYCLOSE, zafmb1ref.fm1fwa.fwaacbx[zaopnlop]);
                else
                    zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYCLOSE, zafmb1ref.fm1fwa.fwaacbx[zaopnlop]);
            }
            return zambret;
        }
        /// <summary>
        /// Sends ZYUNLOCK with exactly the routing of IOopen, including the loop over concatenated
        /// ACBXs.
        /// </summary>
        internal static int IOunlock(RCB zarcbref, FMB1cm zafmb1ref) {
            // Variable Definition
            int zambret = 0;
            if (zafmb1ref.fm1coflg != 0)
                zambret = zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, ZYUNLOCK, zafmb1ref.fm1fwa.fwaacbx[0]);
            else {
                if ((zafmb1ref.fm1flflg & ZFM1CMPCM) != 0) {
                    for (uint zawtlop = 1; zawtlop <= zafmb1ref.fm1conct; zawtlop++) {
                        zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYUNLOCK, 
                            zafmb1ref.fm1fwa.fwaacbx[(int)(zawtlop - 1)]);
                    }
                }
                else
                    zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYUNLOCK, zafmb1ref.fm1fwa.fwaacbx[0]);
            }
            return zambret;
        }
        /// <summary>
        /// Creates the ACBX at slot zaacbxno and passes it to the driver with ZYGENACB. If the ACBX
        /// constructor throws, the exception is kept in fm1excep and -1 is returned before any
        /// driver is involved.
        /// </summary>
        internal static int IOgenacbx(RCB zarcbref, FMB1cm zafmb1ref, uint zamacrf, 
            uint zamacex, int zaacbxno) {
            // Variable Definition
            int zambret = 0;
            try {
                zafmb1ref.fm1fwa.fwaacbx[zaacbxno] = new ACBX(zafmb1ref, zamacrf, zamacex);
            }
            catch (Exception zaexcret) {
                zafmb1ref.fm1excep = zaexcret;
                return -1;
            }
            // For indexed files, the ACBX takes its key description from the entry with the same
            // index in fk1kyld, where slot 0 is the base key and higher slots are the alternates.
            if ((zafmb1ref.fm2flag1 & ZFM2FOMSK) == ZFM2IDX) {
                zafmb1ref.fm1fwa.fwaacbx[zaacbxno].axrkyinf = ((IndexedFile)zafmb1ref).fk1kyld[zaacbxno];
                zafmb1ref.fm1fwa.fwaacbx[zaacbxno].axrsklst = ((IndexedFile)zafmb1ref).fk1kyld[zaacbxno].
                    fk1sklad;
                zafmb1ref.fm1fwa.fwaacbx[zaacbxno].axraltkn = ((IndexedFile)zafmb1ref).fk2altkn;
                zafmb1ref.fm1fwa.fwaacbx[zaacbxno].axraskyn = ((IndexedFile)zafmb1ref).fk2skeyn;
                // Alternate ACBXs point back to the base ACBX, so slot 0 has to be generated first
                // or this link picks up whatever is in fwaacbx[0].
                if (zaacbxno > 0) {
                    zafmb1ref.fm1fwa.fwaacbx[zaacbxno].axrbacbx = zafmb1ref.fm1fwa.fwaacbx[0];
                }
            }
            // The driver is loaded once per non-indexed file and, for an indexed file, only while
            // generating the base ACBX. The alternates then reuse the fwaovios set at that point.
            if ((zafmb1ref.fm2flag1 & ZFM2FOMSK) != ZFM2IDX ||
                 zaacbxno == 0) {
                zambret = yAsmLoadCreateObj(zarcbref, zafmb1ref);
                if (zambret != 0) {
                    zambret = ZEFLIOEER;
                    return zambret;
                }
            }
            if (zafmb1ref.fm1coflg != 0)
                zambret = zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, ZYGENACB, zafmb1ref.fm1fwa.fwaacbx[zaacbxno]);
            else
                zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYGENACB, zafmb1ref.fm1fwa.fwaacbx[zaacbxno]);
            return zambret;
        }
        /// <summary>
        /// Creates the RPLX at slot zarplxno and cross-links it with the ACBX in the same slot.
        /// That ACBX must already exist, or the back-link below throws NullReferenceException.
        /// </summary>
        internal static int IOgenrplx(RCB zarcbref, FMB1cm zafmb1ref, uint zaoptcd, uint zaoptex, int zarplxno) {
            // Variable Definition
            int zambret = 0;
            try {
                zafmb1ref.fm1fwa.fwarplx[zarplxno] = new RPLX(zafmb1ref, zaoptcd, zaoptex);
            }
            catch (Exception zaexcret) {
                zafmb1ref.fm1excep = zaexcret;
                return -1;
            }
            zafmb1ref.fm1fwa.fwarplx[zarplxno].rxracbxa = zafmb1ref.fm1fwa.fwaacbx[zarplxno];
            zafmb1ref.fm1fwa.fwaacbx[zarplxno].axrrplxa = zafmb1ref.fm1fwa.fwarplx[zarplxno];
            // For indexed files, the key-info buffer holds 3 bytes per key segment plus one. For
            // example, fk1sknum = 2 gives a 7-byte buffer.
            if ((zafmb1ref.fm2flag1 & ZFM2FOMSK) == ZFM2IDX) {
                zafmb1ref.fm1fwa.fwarplx[zarplxno].rxrkinfa = new byte[(((IndexedFile)zafmb1ref).fk1kyld[zarplxno].
                    fk1sknum) * 3 + 1];
                zafmb1ref.fm1fwa.fwarplx[zarplxno].rxrkeyle = ((IndexedFile)zafmb1ref).fk1kyld[zarplxno].fk1reckl;
            }
            if (zafmb1ref.fm1coflg != 0)
                zambret = zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, ZYGENRPLX, zafmb1ref.fm1fwa.fwarplx[zarplxno]);
            else
                zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYGENRPLX, 
                    zafmb1ref.fm1fwa.fwarplx[zarplxno]);
            return zambret;
        }
		/// <summary>
		/// Asks the driver for one ACBX attribute. The attribute name selects a field code, and the
		/// result is read back from axcsarea while the driver's own return code is ignored. An
		/// unknown name leaves axrfldcd at its previous value.
		/// </summary>
		internal static int IOshowacbx(RCB zarcbref, FMB1cm zafmb1ref, string zafield, int zaacbxno) {
			ACBX zaphaxref;
			zaphaxref = zafmb1ref.fm1fwa.fwaacbx[zaacbxno];
			switch (zafield) {
				case "ERROR":
					zaphaxref.axrfldcd = ZFPERRCD;
					break;
				case "RKP":
					zaphaxref.axrfldcd = ZFPACBRKP;
					break;
				case "KEYLEN":
					zaphaxref.axrfldcd = ZFPKYLEN;
					break;
				case "LRECL":
					zaphaxref.axrfldcd = ZFPLRECL;
					break;
				case "KEYTYPE":
					zaphaxref.axrfldcd = ZFPKYTYP;
					break;
				case "RECTYPE":
					zaphaxref.axrfldcd = ZFPRCTYP;
					break;
				case "ENDRBA":
					zaphaxref.axrfldcd = ZFPENDRBA;
					break;
			}
			if (zafmb1ref.fm1coflg != 0) {
				zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, ZYSHOWACB, zaphaxref);
			} else {
				zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYSHOWACB, 
					zaphaxref);
			}
			return zaphaxref.axcsarea;
		}
		/// <summary>
		/// Reads an RPLX attribute. FDBK asks the driver, and the result comes from rxcsarea. The
		/// get, put, erase and point methods call this after a failure so they can return the
		/// feedback code. Any other attribute name returns 0.
		/// </summary>
		public static int IOshowrplx(RCB zarcbref, FMB1cm zafmb1ref, string zaatrib, int zarplxno) {
			// Variable Definition
			int zambret;
			RPLX zarpxref;
			zambret = 0;
			zarpxref = zafmb1ref.fm1fwa.fwarplx[zarplxno];
			switch (zaatrib) {
				case "FDBK":
					zarpxref.rxrfldcd = ZFPFDBK;
					if (zafmb1ref.fm1coflg != 0) {
						zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, ZYSHOWRPLX, zarpxref);
					}
					else {
						zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYSHOWRPLX, zarpxref);
					}
					zambret = zarpxref.rxcsarea;
					break;
				// Only the per-file driver is asked for the length. On the COBOL file-management
				// path the value already held in rxcrecle is returned, such as the one IOput
				// stored.
				case "RECLEN":
					if (zafmb1ref.fm1coflg != 0) {
						zarpxref.rxcrecle = zafmb1ref.fm1fwa.fwaovios.ygetreclen(zarcbref, zafmb1ref.fm1fwa.fwaacbx[0]);
					}
					zambret = zarpxref.rxcsarea = zarpxref.rxcrecle;
					break;
				case "RECNUM":
					if (zafmb1ref.fm1coflg != 0) {
						zarpxref.rxcrrn = (int)zafmb1ref.fm1fwa.fwaovios.ygetrelnum(zarcbref, zafmb1ref.fm1fwa.fwaacbx[0]);
					}
					// The relative record number is also stored in FWAvr.fwrarg. This needs the
					// work area to be an FWAvr, or the cast throws. Later calls on RPLXs whose
					// ACBX attribute starts with 'R' copy this field into rxrarg.
					zambret = ((FWAvr)zafmb1ref.fm1fwa).fwrarg = zarpxref.rxcsarea = zarpxref.rxcrrn;
					break;
			}
			return zambret;
		}
		/// <summary>
		/// Runs a driver test on the ACBX by writing a field code and an organization code, for
		/// example ZFPACBORG with ZFPORGKSDS for "KSDS". The driver's return code is passed back.
		/// </summary>
		internal static int IOtestcb(RCB zarcbref, FMB1cm zafmb1ref, string zaatrib, int zaacbxno) {
			// Variable Definition
			int zambret;
			ACBX zaphaxtst;
			zambret = 0;
			zaphaxtst = zafmb1ref.fm1fwa.fwaacbx[zaacbxno];
			switch (zaatrib) {
				case "ESDS":
					zaphaxtst.axrfldcd = ZFPACBORG;
					zaphaxtst.axrorgcd = ZFPORGESDS;
					break;
				case "RRDS":
					zaphaxtst.axrfldcd = ZFPACBORG;
					zaphaxtst.axrorgcd = ZFPORGRRDS;
					break;
				case "KSDS":
					zaphaxtst.axrfldcd = ZFPACBORG;
					zaphaxtst.axrorgcd = ZFPORGKSDS;
					break;
				case "TEXT":
					zaphaxtst.axrfldcd = ZFPACBORG;
					zaphaxtst.axrorgcd = ZFPORGTEXT;
					break;
				case "CREATE":
					zaphaxtst.axrfldcd = ZFPOPTION;
					zaphaxtst.axrorgcd = ZFPORGESDS;
					break;
				case "UNQ":
					zaphaxtst.axrfldcd = ZFPACBORG;
					zaphaxtst.axrorgcd = ZFPORGUESDS;
					break;
			}
			if (zafmb1ref.fm1coflg != 0) {
				zambret = zafmb1ref.fm1fwa.fwaovios.JMP5VIOS(zarcbref, zafmb1ref, ZYTESTCB, zaphaxtst);
			} else {
				zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.JMP5VIOS(zarcbref, zafmb1ref, ZYTESTCB, 
					zaphaxtst);
			}
			// Both codes are cleared after the call, so a later request on this ACBX does not
			// carry the test selector.
			zaphaxtst.axrfldcd = 0;
			zaphaxtst.axrorgcd = 0;
			return zambret;
		}
		/// <summary>
		/// Reads a record through the RPLX at slot zarplxno. The driver is chosen from the FMB of
		/// the base ACBX. On the COBOL path a nonzero result is replaced by the RPLX feedback code
		/// from IOshowrplx.
		/// </summary>
		internal static int IOget(RCB zarcbref, FWAcom zafwaref, uint zaoptcd, uint zaoptex, int zarplxno) {
			// Variable Definition
			int zambret;
			zafwaref.fwarplx[zarplxno].rxroptcd = zaoptcd;
			zafwaref.fwarplx[zarplxno].rxroptex = zaoptex;
			zambret = 0;
			if (zafwaref.fwaacbx[0].axrfmba.fm1coflg != 0) {
				zambret = zafwaref.fwaovios.yget(zarcbref, zafwaref.fwarplx[zarplxno]);
			}
			else {	
				// rxrsyscl is set only on the COBOL path. The per-file driver's yget receives the
				// RPLX with its options but without this code or rxrarg.
				zafwaref.fwarplx[zarplxno].rxrsyscl = ZYRDSYS;
				// COBOL File Mgmt.
				if (zafwaref.fwarplx[zarplxno].rxracbxa.axratrb[0] == 'R') {
					zafwaref.fwarplx[zarplxno].rxrarg = (uint)((FWAvr)zafwaref).fwrarg;
				}
				// YREDSYS receives the PCB, not the RCB, together with the prepared RPLX.
				zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.YREDSYS(zarcbref.RCBWPCBA, zafwaref.fwarplx[zarplxno]);
				if (zambret == 0) {
					zafwaref.fwarplx[zarplxno].rxcsyscl = ZYRDSYS;
				} else {
					ACBX zaphaxtst = zafwaref.fwarplx[zarplxno].rxracbxa;
					zambret = IOshowrplx(zarcbref, zaphaxtst.axrfmba,"FDBK",zarplxno);
				}
			}
			return zambret;
		}
		/// <summary>
		/// Writes a record of zareclen bytes. Both mode bits are ORed into rxrmodcb and are not
		/// cleared by this method, so they stay set on the RPLX for every later request. The length
		/// goes into both the request and the completion length fields.
		/// </summary>
		internal static int IOput(RCB zarcbref, FWAcom zafwaref, uint zaoptcd, uint zaoptex, int zareclen, int zarplxno) {
			// Variable Definition
			int zambret;
			zambret = 0;
			zafwaref.fwarplx[zarplxno].rxrmodcb |= ZFPBROAST;
			zafwaref.fwarplx[zarplxno].rxroptcd = zaoptcd;
			zafwaref.fwarplx[zarplxno].rxroptex = zaoptex;
			zafwaref.fwarplx[zarplxno].rxrmodcb |= ZFPLRECLA;
			zafwaref.fwarplx[zarplxno].rxcrecle = zafwaref.fwarplx[zarplxno].rxrrecle = zareclen;
			// Unlike IOget, the per-file path also copies FWAvr.fwrarg into rxrarg when the ACBX
			// attribute starts with 'R'.
			if (zafwaref.fwaacbx[0].axrfmba.fm1coflg != 0) {
				if (zafwaref.fwarplx[zarplxno].rxracbxa.axratrb[0] == 'R'){
					zafwaref.fwarplx[zarplxno].rxrarg = (uint)((FWAvr)zafwaref).fwrarg;
				}
				zambret = zafwaref.fwaovios.yput(zarcbref, zafwaref.fwarplx[zarplxno]);
			}
			else{		
				if (zafwaref.fwarplx[zarplxno].rxracbxa.axratrb[0] == 'R'){
					zafwaref.fwarplx[zarplxno].rxrarg = (uint)((FWAvr)zafwaref).fwrarg;
				}
				// When the ZFPINSERT bit is set in the option code, the record goes through
				// YRWTSYS with ZYISSYS; otherwise it goes through YWRTSYS with ZYWRTSYS. The same
				// test then decides which code is recorded as completed.
				if ((zaoptcd & ZFPINSERT) == ZFPINSERT) {	
					zafwaref.fwarplx[zarplxno].rxrsyscl = ZYISSYS;	
					// COBOL File Mgmt.
					zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.YRWTSYS(zarcbref.RCBWPCBA, zafwaref.fwarplx[zarplxno]);
				}
				else{
					zafwaref.fwarplx[zarplxno].rxrsyscl = ZYWRTSYS;	
					// COBOL File Mgmt.
					zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.YWRTSYS(zarcbref.RCBWPCBA, zafwaref.fwarplx[zarplxno]);
				}
				if (zambret == 0) {
					if ((zaoptcd & ZFPINSERT) == ZFPINSERT) {
						zafwaref.fwarplx[zarplxno].rxcsyscl = ZYISSYS;
					} else {
						zafwaref.fwarplx[zarplxno].rxcsyscl = ZYWRTSYS;
					}
				} else {
					ACBX zaphaxtst = zafwaref.fwarplx[zarplxno].rxracbxa;
					zambret = IOshowrplx(zarcbref, zaphaxtst.axrfmba,"FDBK",zarplxno);
				}
			}
			return zambret; 
		}
		/// <summary>
		/// Deletes a record. rxrsyscl is set to ZYDELSYS before the branch, so both driver paths
		/// see it. The per-file path gets no rxrarg copy, and only the COBOL path converts failures
		/// into feedback codes.
		/// </summary>
		internal static int IOerase(RCB zarcbref, FWAcom zafwaref, uint zaoptcd, uint zaoptex, int zarplxno) {
			// Variable Definition
			int zambret;
			zambret = 0;
			zafwaref.fwarplx[zarplxno].rxroptcd = zaoptcd;
			zafwaref.fwarplx[zarplxno].rxroptex = zaoptex;
			zafwaref.fwarplx[zarplxno].rxrsyscl = ZYDELSYS;
			if (zafwaref.fwaacbx[0].axrfmba.fm1coflg != 0) {
				zambret = zafwaref.fwaovios.yerase(zarcbref, zafwaref.fwarplx[zarplxno]);
			}
			else{
				if (zafwaref.fwarplx[zarplxno].rxracbxa.axratrb[0] == 'R'){
					zafwaref.fwarplx[zarplxno].rxrarg = (uint)((FWAvr)zafwaref).fwrarg;
				}
				zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.YDELSYS(zarcbref.RCBWPCBA, zafwaref.fwarplx[zarplxno]);
				if (zambret == 0) {
					zafwaref.fwarplx[zarplxno].rxcsyscl = ZYDELSYS;
				} else {
					ACBX zaphaxtst = zafwaref.fwarplx[zarplxno].rxracbxa;
					zambret = IOshowrplx(zarcbref, zaphaxtst.axrfmba,"FDBK",zarplxno);

				}
			}
			
			return zambret;
		}
        /// <summary>
        /// Positions the file with ZYSTRSYS. It follows the same pattern as IOerase: the per-file
        /// driver gets ypoint, and the COBOL driver gets YSTRSYS followed by feedback-code
        /// conversion on failure.
        /// </summary>
        public static int IOpoint(RCB zarcbref, FWAcom zafwaref, uint zaoptcd, uint zaoptex, int zarplxno) {
            // Variable Definition
            int zambret;
            zambret = 0;
            zafwaref.fwarplx[zarplxno].rxroptcd = zaoptcd;
            zafwaref.fwarplx[zarplxno].rxroptex = zaoptex;
            zafwaref.fwarplx[zarplxno].rxrsyscl = ZYSTRSYS;
            if (zafwaref.fwaacbx[0].axrfmba.fm1coflg != 0) {
                zambret = zafwaref.fwaovios.ypoint(zarcbref, zafwaref.fwarplx[zarplxno]);
            }
            else {
                if (zafwaref.fwarplx[zarplxno].rxracbxa.axratrb[0] == 'R') {
                    zafwaref.fwarplx[zarplxno].rxrarg = (uint)((FWAvr)zafwaref).fwrarg;
                }
                zambret = zarcbref.RCBWPCBA.PCBWFRMOBJ.YSTRSYS(zarcbref.RCBWPCBA, zafwaref.fwarplx[zarplxno]);
                if (zambret == 0) {
                    zafwaref.fwarplx[zarplxno].rxcsyscl = ZYSTRSYS;
                } else {
                    ACBX zaphaxtst = zafwaref.fwarplx[zarplxno].rxracbxa;
                    zambret = IOshowrplx(zarcbref, zaphaxtst.axrfmba,"FDBK",zarplxno);
                }
            }
            return zambret;
        }
		/// <summary>
	    /// Loads the assemblies and creates the objects necessary for the
	    /// designated files.
		/// </summary>
        private static int yAsmLoadCreateObj(RCB zarcbref, FMB1cm zafmb1ref) {
            // Variable Definition
			Assembly zasemret = null;
            object zaobjret = null;
			int zambret = 0;
			Exception zaexcret = null;
			PCB zarcbpcb;
			zarcbpcb = zarcbref.RCBWPCBA;
			// The cases for EXFH, RDM and BTRV load their assembly once into a PCB field and then
			// create a new driver object for this file in fwaovios. The ZAFMH case creates a
			// single driver object shared through PCBWFRMOBJ. Other fm1coflg values load nothing
			// and return 0.
			switch(zafmb1ref.fm1coflg) {
				case ZFM1ZEXFH :
                    // This check is repeated inside the lock so that two callers racing past the
                    // first null test load the assembly only once. The finally block releases the
                    // lock even on the early return after a load failure.
                    if (zarcbpcb.PCBWEXFHAHD == null) {
                        StaticLock.JMP1SSYC(zarcbpcb, ZRAQ_EXCL_LOCK, WRLFWEXFH);
                        try {
                            if (zarcbpcb.PCBWEXFHAHD == null) {
                                zambret = GetAssembly.JMP1ASMLOADR(zarcbref, ZCEXFH, out zasemret, out zaexcret);
                                if (zambret != ZERO) {
                                    zafmb1ref.fm1excep = zaexcret;
                                    return (zambret);
                                }
                                zarcbpcb.PCBWEXFHAHD = zasemret;
                            }
                        }
                        finally {
                            StaticLock.JMP1SSYC(zarcbpcb, ZRAQ_RELSE_LOCK, WRLFWEXFH);
                        }
                    }
                    // Each call makes a new driver instance from the cached assembly, so every
                    // file gets its own fwaovios.
                    GetAssembly.JMP1CREATEOBJ(zarcbref, zarcbpcb.PCBWEXFHAHD, ZCEXFHCLS, out zaobjret);
                    zafmb1ref.fm1fwa.fwaovios = (JMP5VIOSC)zaobjret;
                    break;
				case ZFM1ZCMFH :
					// When PCBBAZURE is set, RDM files are refused: the run is abended with
					// message 171 naming RDM and -1 is returned, which IOgenacbx reports as
					// ZEFLIOEER.
					if (zarcbpcb.PCBBAZURE) 
					{
						string zbamesg;
						zbamesg = COBOLMessage.JMP1MESS(zarcbref, MESID171, 0, null,
							"FILE:" + "RDM");
						Abend.JMP1ABND(zarcbref, MESID171, zbamesg);
						return -1;
					}
                    if (zarcbpcb.PCBWRDMAHD == null) {
                        StaticLock.JMP1SSYC(zarcbpcb, ZRAQ_EXCL_LOCK, WRLFWRDM);
                        try {
                            if (zarcbpcb.PCBWRDMAHD == null) {
                                zambret = GetAssembly.JMP1ASMLOADR(zarcbref, ZCRDM, out zasemret, out zaexcret);
                                if (zambret != ZERO) {
                                    zafmb1ref.fm1excep = zaexcret;
                                    return (zambret);
                                }
                                zarcbpcb.PCBWRDMAHD = zasemret;
                            }
                        }
                        finally {
                            StaticLock.JMP1SSYC(zarcbpcb, ZRAQ_RELSE_LOCK, WRLFWRDM);
                        }
                    }
                    GetAssembly.JMP1CREATEOBJ(zarcbref, zarcbpcb.PCBWRDMAHD, ZCRDMCLS, out zaobjret);
                    zafmb1ref.fm1fwa.fwaovios = (JMP5VIOSC)zaobjret;
                    break;
				case ZFM1ZBFMH :
					// The same refusal with message 171 applies to BTRV files when PCBBAZURE is
					// set.
					if (zarcbpcb.PCBBAZURE) 
					{	
						string zbamesg;
						zbamesg = COBOLMessage.JMP1MESS(zarcbref, MESID171, 0, null,
							"FILE:" + "BTRV");
						Abend.JMP1ABND(zarcbref, MESID171, zbamesg);
						return -1;
					}
                    if (zarcbpcb.PCBWBTRVAHD == null) {
                        StaticLock.JMP1SSYC(zarcbpcb, ZRAQ_EXCL_LOCK, WRLFWBTRV);
                        try {
                            if (zarcbpcb.PCBWBTRVAHD == null) {
                                zambret = GetAssembly.JMP1ASMLOADR(zarcbref, ZCBTRV, out zasemret, out zaexcret);
                                if (zambret != ZERO) {
                                    zafmb1ref.fm1excep = zaexcret;
                                    return (zambret);
                                }
                                zarcbpcb.PCBWBTRVAHD = zasemret;
                            }
                        }
                        finally {
                            StaticLock.JMP1SSYC(zarcbpcb, ZRAQ_RELSE_LOCK, WRLFWBTRV);
                        }
                    }
                    GetAssembly.JMP1CREATEOBJ(zarcbref, zarcbpcb.PCBWBTRVAHD, ZCBTRVCLS, out zaobjret);
                    zafmb1ref.fm1fwa.fwaovios = (JMP5VIOSC)zaobjret;
                    break;
				case ZFM1ZAFMH :
                    // The COBOL file-management driver is created once and shared through the PCB.
                    // fwaovios is left untouched because files with fm1coflg zero are dispatched
                    // to PCBWFRMOBJ directly.
                    if (zarcbpcb.PCBWFRMOBJ == null) {
                        StaticLock.JMP1SSYC(zarcbpcb, ZRAQ_EXCL_LOCK, WRLFWFRM);
                        try {
                            if (zarcbpcb.PCBWFRMOBJ == null) {
                                GetAssembly.JMP1ASMLOAD(zarcbref, ZCFRM, out zasemret);
                                zarcbpcb.PCBWFRMAHD = zasemret;
                                GetAssembly.JMP1CREATEOBJ(zarcbref, zasemret, ZCFRMCLS, out zaobjret);
                                zarcbpcb.PCBWFRMOBJ = (IComFileDriver)zaobjret;
                            }
                        }
                        finally {
                            StaticLock.JMP1SSYC(zarcbpcb, ZRAQ_RELSE_LOCK, WRLFWFRM);
                        }
                    }
					break;
			}
			return zambret;
        }
    }
}
