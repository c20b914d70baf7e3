/*
 * Runs OPEN, CLOSE, UNLOCK, READ, WRITE, REWRITE, DELETE and START for a keyed record file. It
 * does this by building request codes and handing them to RecordFileCommon, which works against
 * one access control block per key: index 0 for the prime key and 1..fk2altkn for the alternate
 * keys. The constructor decodes the key layout once from the file description block into fk1kyld,
 * and every operation reads keys out of fm1record through that table. Each public entry point
 * resets the status fields, runs a guard that tests fm1opnst and fm1omode, and then dispatches on
 * fm2acmod (1, 3, or anything else). The helpers share state through the work area fm1fwa, cast to
 * FWAvk. Bit 0x8000 of fwxsttus marks a defined position for sequential reads, and
 * fwacmdnm/fwxcmdnm hold the current and previous command letters that REWRITE and DELETE check.
 * Errors go through FileCommon.IOerror and then FileCommon.JMP5IOER, and the helpers return 0 for
 * success and -1 for failure.
 */
using System;

using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.RecordFile
{
    public sealed class IndexedFile : FileControl.FMB1cm
    {
        #region FC2 permission and FC4 file status

		/// <summary>
		/// Public attribute bytes and a package-internal flag; this class does not read them
		/// itself.
		/// </summary>
		public const byte   FC2SKBYN		= 0x01;
		public const byte   FC2SKPAC		= 0x08;
		public const byte   FC2SKZON		= 0x0c;
		public const byte   FC2SKJPN		= 0x84;
		public const byte   FC2KSIGN		= 0x80;
		public const byte   FC2SLEAD		= 0x40;
		public const byte   FC2SPSGN		= 0x20;
		public const byte   FC2SGNTR		= 0x20+0x80;
		public const byte   FC2DPLFG		= 0x80;
		internal const byte FC2PWDFG		= 0x40;
		/// <summary>
		/// Return values of every helper below: 0 means success and -1 means failure. Callers test
		/// the result against 0, so any nonzero value counts as failure.
		/// </summary>
		private const int LCTRUE		= 0;
		private const int LCFALSE		= -1;
		/// <summary>
		/// Passed unchanged as the second argument of each FileCommon.JMP5IOER call in this class.
		/// </summary>
		private const int IOCKYTL		= 256;
		#endregion
        #region Main Entrance
        /// <summary>
        /// Describes one key, decoded from a 16-byte entry of the key table. Index 0 of fk1kyld is
        /// the key that the open checks compare against access control block 0; the later indices
        /// line up with fwaacbx[1..fk2altkn].
        /// </summary>
        public struct fk1kyinf
        {
            /// <summary>
            /// Segment table holding fk1sknum entries. It is null when the count read from the
            /// block is zero or negative.
            /// </summary>
            public fk1skinf[]	fk1sklad;
            public short	fk1sknum;
            /// <summary>
            /// Total key length in bytes. Start compares fm1stprm[2] against it to tell a full key
            /// from a shorter one.
            /// </summary>
            public short	fk1reckl;
            public short	fk1keyno;
            /// <summary>
            /// Bit 0x80 changes several paths. When it is clear, the open insists that the data set
            /// passes the "UNQ" test. When it is set, REWRITE and DELETE must follow a READ and
            /// keep the key, and READ/WRITE ask for feedback so they can report status "02".
            /// </summary>
            public byte	fk1flag;
            /// <summary>
            /// Offset of the key within the record. Single-segment keys are copied straight from
            /// fm1record.Offset + fk1reckd.
            /// </summary>
            public int   fk1reckd;
        }
        /// <summary>
        /// One piece of a key that is not contiguous, decoded from an 8-byte entry. ymoveky joins
        /// the pieces in table order.
        /// </summary>
        public struct fk1skinf
        {
            /// <summary>
            /// Offset of this segment within the record.
            /// </summary>
            public int  fk1skeyd;
            public byte fk1skatb;
            /// <summary>
            /// Segment length in bytes. ymoveky advances its output position by this amount.
            /// </summary>
            public byte fk1sklen;
            public byte fk1skflg;
        }
        /// <summary>
        /// Sized altkeyno + 1 by the constructor, so it has one entry per access control block that
        /// yobeblkx generates.
        /// </summary>
        public fk1kyinf[]	fk1kyld;
        /// <summary>
        /// Decodes the key tables from the description block fmb2 after the base constructor has
        /// stored it. Every position is relative to fmb2offset, and every multi-byte field is read
        /// with BitConverter in the machine's byte order.
        /// </summary>
        public IndexedFile(byte[] fmb2, int fmb2offset, int code) : base(fmb2, fmb2offset, code)
        {
    		// Stride of the key table. For example, entry i = 2 starts at pfk1info + 32, so its
    		// key length is read at fmb2offset + pfk1info + 38.
    		const int fk1SIZE = 16;
    		// This reads the same short that the fk2altkn property returns, so the array length
    		// stays in step with the loops that run 1..fk2altkn.
    		short altkeyno = BitConverter.ToInt16(fmb2, fmb2offset + fm2fm2xd);
    		fk1kyld = new fk1kyinf[altkeyno + 1];
    		// This is an offset relative to fmb2offset, not an absolute index. The same holds for
    		// the segment table offset read for each entry.
    		int pfk1info = BitConverter.ToInt32(fmb2, fmb2offset + fm2fm2xd + 4);
    		for (int i = 0; i < altkeyno + 1; i++)
    		{
    			// Byte distance of entry i from the start of the key table.
    			int spk1info = (fk1SIZE * i);
    			fk1kyld[i].fk1sknum = BitConverter.ToInt16(fmb2, fmb2offset + pfk1info + 4 + spk1info);
    			fk1kyld[i].fk1reckl = BitConverter.ToInt16(fmb2, fmb2offset + pfk1info + 6 + spk1info);
    			fk1kyld[i].fk1keyno = BitConverter.ToInt16(fmb2, fmb2offset + pfk1info + 8 + spk1info);
    			fk1kyld[i].fk1flag = (fmb2[fmb2offset + pfk1info + 10 + spk1info]);
    			fk1kyld[i].fk1reckd = BitConverter.ToInt32(fmb2, fmb2offset + pfk1info + 12 + spk1info);
    			// With no segments, the entry keeps a null segment table and the segment offset is
    			// never read.
    			if (fk1kyld[i].fk1sknum <= 0)
    			{
    				fk1kyld[i].fk1sklad = null;
    				continue;
    			}
    			fk1kyld[i].fk1sklad = new fk1skinf[fk1kyld[i].fk1sknum];
    			// The first int of each 16-byte entry locates that key's segment table.
    			int pfk1sinfo = BitConverter.ToInt32(fmb2, fmb2offset + pfk1info + spk1info);
    			for (int j = 0; j < (fk1kyld[i].fk1sknum); j++)
    			{
    				// Segment entries are 8 bytes each: an int offset, then attribute, length and
    				// flag bytes. Byte 7 of each entry is not read.
    				int spk1sinfo = (8 * j);
    				fk1kyld[i].fk1sklad[j].fk1skeyd = BitConverter.ToInt32(fmb2, fmb2offset + pfk1sinfo + 0 + spk1sinfo);
    				fk1kyld[i].fk1sklad[j].fk1skatb = (fmb2[fmb2offset + pfk1sinfo + 4 + spk1sinfo]);
    				fk1kyld[i].fk1sklad[j].fk1sklen = (fmb2[fmb2offset + pfk1sinfo + 5 + spk1sinfo]);
    				fk1kyld[i].fk1sklad[j].fk1skflg = (fmb2[fmb2offset + pfk1sinfo + 6 + spk1sinfo]);
    			}
    		}
       	}
       	/// <summary>
       	/// Number of alternate keys, read live from the block on each access. Zero means only the
       	/// prime key's access control block exists.
       	/// </summary>
       	public short fk2altkn
       	{
       	    get
       	    {
       	        return BitConverter.ToInt16(fm1fmb2ref, fm1fmb2ofs + fm2fm2xd);
       	    }
       	}
       	/// <summary>
       	/// Short that sits right after the alternate key count in the block.
       	/// </summary>
       	public short fk2skeyn
       	{
       	    get
       	    {
       	        return BitConverter.ToInt16(fm1fmb2ref, fm1fmb2ofs + fm2fm2xd + 2);
       	    }
       	}
        #endregion

        #region File Operation
        /// <summary>
        /// Runs the open stages in a fixed order: status reset and guards, work area allocation,
        /// parameter build, prime open and check, then alternate opens and checks. It finishes with
        /// yoaffmb or yoaferr. The return values of the stages are ignored; once bit 0x04 of
        /// fm1sttu2 is set, the remaining stages are skipped, and bit 0x40 chooses the failure
        /// ending.
        /// </summary>
        public override int JMP5OPEN(ILI zaili)
        {
            FileCommon.JMP5FSID(zaili , this);
            yobefmb(zaili);
            // The work area is allocated only while no earlier stage has raised bit 0x04. yobeblkx
            // and IOopen depend on that work area.
            if((fm1sttu2 & 0x04) == 0)
            {
                yobefwa(zaili);
            }
            if((fm1sttu2 & 0x04) == 0)
            {
                yobeblkx(zaili);
            }
            int zaocrtn=0;
            if((fm1sttu2 & 0x04) == 0)
            {
               zaocrtn = RecordFileCommon.IOopen(zaili.ILIRCBA , this);
            }
            if((fm1sttu2 & 0x04) == 0)
            {
                yobsechk(zaili , zaocrtn);
            }
            // Alternate keys are opened even after a failed prime open. yophacbx itself tests bit
            // 0x04 and then returns 0 without opening.
            if(fk2altkn != 0)
            {
                zaocrtn = yophacbx(zaili);
                if((fm1sttu2 & 0x04) == 0)
                {
                    yophechk(zaili , zaocrtn);
                }
            }
            int JMPRTN;
            // Bit 0x40 is the failure marker here: it leads to cleanup and a JMP5IOER report
            // instead of marking the file open.
            if((fm1sttu2 & 0x40) == 0)
            {
                JMPRTN = yoaffmb(zaili);
            }
            else
            {
                JMPRTN = yoaferr(zaili);
            }
            return JMPRTN;
        }
        #endregion

        #region File Procedure

        /// <summary>
        /// Clears the per-call status fields and refuses the open when fm1opnst shows an open or
        /// close in progress (0x08), an open file (0x80), or a file locked by an earlier close
        /// (0x40).
        /// </summary>
        private int yobefmb( ILI zaili)
        {
            fm1sttu1 = 0x00;
            fm1sttu2 = 0x00;
            fm1intfs = 0x00;
            fm1insch = null;
            fm1excep = null;
            // Bit 0x08 is set by yobefwa and ycbefmb and cleared when those operations end. It
            // stops a second open or close from starting in between.
            if((fm1opnst & 0x08) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA , this , "BLOCKED OPEN");
                return(LCFALSE);
            }
            if((fm1opnst & 0x80) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA , this , "DUPLICATE OPEN");
                // On a second open, the mode passed in is saved in fm1omod2, and fm1omode is
                // restored from the work area so the file that is already open keeps its real
                // mode.
                fm1omod2 = fm1omode;
                fm1omode = fm1fwa.fwaopnmd;
                return(LCFALSE);
            }
            if((fm1opnst & 0x40) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA , this , "LOCKED OPEN");
                return(LCFALSE);
            }
            return(LCTRUE);
        }

        /// <summary>
        /// Asks FileCommon.IOcmfwa (request 4) for the work area, then marks the file busy. Close
        /// and the open failure path release the area with request 8.
        /// </summary>
        private int yobefwa( ILI zaili)
        {
            // A negative result means failure. When bit 0x40 of fm1sttu2 is set, -1 and -2 are
            // reported as thread synchronisation timeout and error.
            int zaocrtn = FileCommon.IOcmfwa(zaili , this , 4);
            if((zaocrtn < 0) && ((fm1sttu2 & 0x40) == 0))
            {
                FileCommon.IOerror(zaili.ILIRCBA , this , "NOSTORAGE FOR FWA");
                return(LCFALSE);
            }
            if((zaocrtn < 0) && ((fm1sttu2 & 0x40) != 0))
            {
                if(zaocrtn == -1)
                {
                    FileCommon.IOerror(zaili.ILIRCBA , this , "THREAD_SYNC TIMEOUT OPEN/CLOSE");
                    return(LCFALSE);
                }
                else if(zaocrtn == -2)
                {
                    FileCommon.IOerror(zaili.ILIRCBA , this , "THREAD_SYNC ERROR OPEN/CLOSE");
                    return(LCFALSE);
                }
            }
            // From here until yoaffmb or yoaferr clears it, fm1opnst bit 0x08 makes other
            // operations fail as busy.
            fm1opnst = (byte)(fm1opnst | 0x08);
            return(LCTRUE);
        }

        /// <summary>
        /// Picks an open code and an option word for access control block 0, and a parameter list
        /// code for block 0, from the open mode and the access mode. When alternate keys exist it
        /// also picks a second pair used for every alternate block. It then ORs in option bits and
        /// registers each block through IOgenacbx and IOgenrplx.
        /// </summary>
        private int yobeblkx( ILI zaili)
        {
            uint zaoopcd;
			uint zaooptl;
			uint zaocpcd=0;
			uint zaocptl=0;
            uint altopcd = 0;
            uint altoptl = 0;
            uint rplcd =0;
            uint rpltl =0;
            zaooptl = 0;

            // Without alternate keys, the open code leaves the key-flag bits out here and sets
            // them below from fk1flag. With alternate keys those bits are already part of each
            // constant.
            if(fk2altkn == 0)
            {
                // fm1omode 1, 2 and 3 each select a branch, and every other value takes the last
                // branch. Inside each branch, fm2acmod 1 and 3 select a pair, and every other
                // value takes the default pair.
                if(fm1omode == 1)
                {
                    if(fm2acmod == 1)
                    {
                        zaoopcd = 0x92000004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90950000u;
                        zaocptl = 0x00000000u;
                    }
                    else if(fm2acmod == 3)
                    {
                        zaoopcd = 0x96000004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90950000u;
                        zaocptl = 0x00000000u;
                    }
                    else
                    {
                        zaoopcd = 0x86000004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x88950000u;
                        zaocptl = 0x00000000u;
                    }
                }
                else if(fm1omode == 2)
                {
                    if(fm2acmod == 1)
                    {
                        zaoopcd = 0x93000004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90550000u;
                        zaocptl = 0x00000000u;
                    }
                    else if(fm2acmod == 3)
                    {
                        zaoopcd = 0x97000004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90550000u;
                        zaocptl = 0x00000000u;
                    }
                    else
                    {
                        zaoopcd = 0x97000004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x88550000u;
                        zaocptl = 0x00000000u;
                    }
                }
                else if(fm1omode == 3)
                {
                    if(fm2acmod == 1)
                    {
                        zaoopcd = 0x91000008u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90950000u;
                        zaocptl = 0x00000000u;
                    }
                    else if(fm2acmod == 3)
                    {
                        zaoopcd = 0x95000008u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90950000u;
                        zaocptl = 0x00000000u;
                    }
                    else
                    {
                        zaoopcd = 0x95000008u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90950000u;
                        zaocptl = 0x00000000u;
                    }
                }
                else // (fm1omode == 4)
                {
                    zaoopcd = 0x95000004u;
                    zaooptl = 0x04000000u;
                    zaocpcd = 0x908d0000u;
                    zaocptl = 0x00000000u;
                }
                // Example: open mode 2, access mode 1, key flag 0x80 set gives 0x93000004 |
                // 0x00020000 = 0x93020004. With the flag clear the result is 0x93040004.
                if((fk1kyld[0].fk1flag & 0x80) != 0)
                {
                    zaoopcd = zaoopcd | 0x00020000;
                }
                else
                {
                    zaoopcd = zaoopcd | 0x00040000;
                }
            }
            else
            {
                // Here altopcd/altoptl and rplcd/rpltl differ from the prime pair in some modes.
                // For example, in open mode 3 with access mode 1 the prime block gets 0x91020008
                // and every alternate block gets 0x90020004.
                if(fm1omode == 1)
                {
                    if(fm2acmod == 1)
                    {
                        zaoopcd = 0x92020004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90950000u;
                        zaocptl = 0x00000000u;
                        altopcd = 0x92020004u;
                        altoptl = 0x00000000u;
                        rplcd  = 0x90950000u;
                        rpltl  = 0x00000000u;
                    }
                    else if(fm2acmod == 3)
                    {
                        zaoopcd = 0x96020004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90950000u;
                        zaocptl = 0x00000000u;
                        altopcd = 0x96020004u;
                        altoptl = 0x00000000u;
                        rplcd  = 0x90950000u;
                        rpltl  = 0x00000000u;
                    }
                    else
                    {
                        zaoopcd = 0x86020004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x88950000u;
                        zaocptl = 0x00000000u;
                        altopcd = 0x86020004u;
                        altoptl = 0x00000000u;
                        rplcd =  0x88950000u;
                        rpltl =  0x00000000u;
                    }
                }
                else if(fm1omode == 2)
                {
                    if(fm2acmod == 1)
                    {
                        zaoopcd = 0x97020004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90550000u;
                        zaocptl = 0x00000000u;
                        altopcd = 0x93020004u;
                        altoptl = 0x00000000u;
                        rplcd = 0x90950000u;
                        rpltl = 0x00000000u;
                    }
                    else if(fm2acmod == 3)
                    {
                        zaoopcd = 0x97020004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90550000u;
                        zaocptl = 0x00000000u;
                        altopcd = 0x97020004u;
                        altoptl = 0x00000000u;
                        rplcd = 0x90950000u;
                        rpltl = 0x00000000u;
                    }
                    else
                    {
                        zaoopcd = 0x97020004u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x88550000u;
                        zaocptl = 0x00000000u;
                        altopcd = 0x87020004u;
                        altoptl = 0x00000000u;
                        rplcd =  0x88950000u;
                        rpltl =  0x00000000u;
                    }
                }
                else if(fm1omode == 3)
                {
                    if(fm2acmod == 1)
                    {
                        zaoopcd = 0x91020008u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90950000u;
                        zaocptl = 0x00000000u;
                        altopcd = 0x90020004u;
                        altoptl = 0x00000000u;
                        rplcd =  0x90950000u;
                        rpltl =  0x00000000u;
                    }
                    else if(fm2acmod == 3)
                    {
                        zaoopcd = 0x95020008u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90950000u;
                        zaocptl = 0x00000000u;
                        altopcd = 0x94020004u;
                        altoptl = 0x00000000u;
                        rplcd =  0x90950000u;
                        rpltl =  0x00000000u;
                    }
                    else
                    {
                        zaoopcd = 0x95020008u;
                        zaooptl = 0x00000000u;
                        zaocpcd = 0x90950000u;
                        zaocptl = 0x00000000u;
                        altopcd = 0x84020004u;
                        altoptl = 0x00000000u;
                        rplcd =  0x90950000u;
                        rpltl =  0x00000000u;
                    }
                }
                else // (fm1omode == 4)
                {
                    zaoopcd = 0x95000004u;
                    zaooptl = 0x04000000u;
                    zaocpcd = 0x908d0000u;
                    zaocptl = 0x00000000u;
                    altopcd = 0x90020004u;
                    altoptl = 0x04000000u;
                    rplcd =  0x908d0000u;
                    rpltl =  0x00000000u;
                }
            }
            // Bit 0x08 of fm2flag2 adds an option only to the prime block's word. The else branch
            // leaves the word unchanged.
            if((fm2flag2 & 0x08) != 0)
            {
                zaooptl = zaooptl | 0x00800000;
            }
            else
            {
                zaooptl = zaooptl | 0x00000000;
            }
            // This bit is added to the prime option word for open mode 3, and for modes 2 or 4
            // when bit 0x80 of fm2flag2 is set. fm2flag2 bit 0x80 is the same condition that leads
            // yobsechk to run its "CREATE" test.
            if((fm1omode == 3)
            || (((fm2flag2 & 0x80) != 0) && ((fm1omode == 2) || (fm1omode == 4))))
            {
                zaooptl = zaooptl | 0x08000000;
            }
            // Lock modes 1, 2 and 3 each add one distinct high bit to both the prime and the
            // alternate option words. Any other value adds nothing. Example: lock mode 2 with no
            // other options gives 0x20000000.
            switch(fm2lkmod)
            {
            case 1 :
                zaooptl = zaooptl | 0x40000000;
                altoptl = altoptl | 0x40000000;
                break;
            case 2 :
                zaooptl = zaooptl | 0x20000000;
                altoptl = altoptl | 0x20000000;
                break;
            case 3 :
                zaooptl = zaooptl | 0x80000000;
                altoptl = altoptl | 0x80000000;
                break;
            default :
                break;
            }
            // Bit 0x04 of fm1stprm[1] adds the same option bit to the prime and the alternate
            // words.
            if((fm1stprm[1] & 0x04) != 0)
            {
                zaooptl = zaooptl | 0x00008000;
                altoptl = altoptl | 0x00008000;
            }

			// The last argument is the access control block index: 0 here and 1..fk2altkn in the
			// loop below. 32561 and 32533 are checked only for the prime block.
			int genrtn = RecordFileCommon.IOgenacbx(zaili.ILIRCBA, this, zaoopcd, zaooptl, 0);
			if (genrtn < 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"NOSTORAGE FOR PARAMETER AREA");
                return (LCFALSE);
            }
			else if (genrtn == 32561)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"OPEN/CLOSE ERROR LOAD");
                return(LCFALSE);
            }
            else if (genrtn == 32533)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"SPECIFIED FUNCTION IS NOT SUPPORT");
                return(LCFALSE);
            }
			// The parameter list for block 0 is registered only after its access control block was
			// generated successfully.
			genrtn = RecordFileCommon.IOgenrplx(zaili.ILIRCBA, this, zaocpcd, zaocptl, 0);
			if (genrtn < 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"NOSTORAGE FOR PARAMETER AREA");
                return(LCFALSE);
            }
            if(fk2altkn > 0)
            {
                for(int i = 1;i <= fk2altkn ;i++)
                {
					// Every alternate block gets the same altopcd/altoptl and rplcd/rpltl, and the
					// loop stops at the first negative result.
					genrtn = RecordFileCommon.IOgenacbx(zaili.ILIRCBA, this, altopcd, altoptl, i);
					if (genrtn < 0)
					{
						FileCommon.IOerror(zaili.ILIRCBA, this, "NOSTORAGE FOR PARAMETER AREA");
						return (LCFALSE);
					}
					genrtn = RecordFileCommon.IOgenrplx(zaili.ILIRCBA, this, rplcd, rpltl, i);
					if (genrtn < 0)
					{
						FileCommon.IOerror(zaili.ILIRCBA, this, "NOSTORAGE FOR PARAMETER AREA");
						return (LCFALSE);
					}
                }
            }
            return(LCTRUE);
        }

        /// <summary>
        /// Runs after the prime IOopen. If the open failed, it turns the error code of block 0 into
        /// a message. Then, unless bit 0x04 of fm1sttu2 is set, it compares the opened data set
        /// with the program's description and stops at the first mismatch.
        /// </summary>
        private int yobsechk(ILI zaili , int zaocrtn)
        {
            int ilipoint;
            // An error of 0 falls through without a message. The attribute checks below still run
            // unless bit 0x04 is set.
            if(zaocrtn != 0)
            {
                ilipoint = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR", 0);
                switch(ilipoint)
                {
                case 0:
                    break;
                case 32515:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"UNMATCH FILE ACCESS METHOD");
                    break;
                case 32516:
                    // A missing file opened in mode 1 with fm2flag2 bit 0x80 is not treated as
                    // fatal. Bit 0x0800 of fwxsttus marks the file as never created; READ, START,
                    // UNLOCK and CLOSE test that bit and report or refuse accordingly.
                    if(fm1omode == 1 && ((fm2flag2 & 0x80) != 0))
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"UNCREATED FILE INPUT OPEN");
                        ((FWAvk)fm1fwa).fwxsttus |= 0x0800;
                    }
                    else
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"FILE NOT EXISTED");
                    }
                    break;
                case 32517:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"NO DD STATEMENT");
                    break;
                case 32521:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID RECORD MODE");
                    break;
                case 32520:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID LRECL");
                    break;
                case 32529:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID R.K.P.");
                    break;
                case 32530:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID KEYLEN");
                    break;
                case 32528:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"DATASET IS NOT UNIQUE");
                    break;
                case 32546:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"PERMANENT ERROR AT OPEN/CLOSE");
                    break;
                case 32533:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"SPECIFIED FUNCTION IS NOT SUPPORT");
                    break;
                case 32534:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID BLOCK LENGTH");
                    break;
                case 32536:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID COLLATING SEQUENTIAL");
                    break;
                case 32531:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID KEY SEGMENT");
                    break;
                case 32537:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"FILE IS LOCKED BY ANOTHER USER");
                    break;
                case 32544:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"NO SPACE FOR OPEN FILE");
                    break;
                case 32547:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID OPEN/CLOSE FOR READ ONLY FILE");
                    break;
                case 32548:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"LOCK TABLE IS FULL");
                    break;
                case 32550:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"CONVERT OPEN/CLOSE ERROR");
                    break;
                case 32551:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"THREAD_SYNC ABANDONED OPEN/CLOSE");
                    // Setting bit 0x08 of fm1sttu2 leads yoaferr to release the work area and
                    // clear the busy bit of fm1opnst.
                    fm1sttu2 = (byte)(fm1sttu2 | 0x08);
                    break;
                case 32552:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"THREAD_SYNC TIMEOUT OPEN/CLOSE");
                    fm1sttu2 = (byte)(fm1sttu2 | 0x08);
                    break;
                case 32553:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"THREAD_SYNC ERROR OPEN/CLOSE");
                    fm1sttu2 = (byte)(fm1sttu2 | 0x08);
                    break;
                case 32560:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID KEYRCS");
                    break;
                case 32514:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"EXCLUSIVE ERROR OPEN");
                    fm1sttu2 = (byte)(fm1sttu2 | 0x08);
                    break;
                case 32561:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"OPEN/CLOSE ERROR LOAD");
                    fm1sttu2 = (byte)(fm1sttu2 | 0x08);
                    break;
                default:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"UNKNOWN OPEN ERROR");
                    break;
                }
            }
            // Each attribute query goes to block 0. A nonzero "KEYTYPE" result fails at once.
            if((fm1sttu2 & 0x04) == 0)
            {
                ilipoint = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "KEYTYPE", 0);
                if(ilipoint != 0)
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"KEY ATTRIBUTE ERROR");
                    return(LCFALSE);
                }
                ilipoint = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "RECTYPE", 0);
                // "RECTYPE" must agree with bit 0x08 of fm2flag2: a result of 0 is refused when
                // the bit is set, and a result of 1 is refused when it is clear.
                if((ilipoint == 0 && (fm2flag2 & 0x08) != 0) || (ilipoint == 1 && (fm2flag2 & 0x08) == 0))
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID RECORD MODE");
                    return(LCFALSE);
                }
                ilipoint = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "LRECL", 0);
                // When bit 0x08 is clear, LRECL must equal fm1crecl exactly. When it is set, LRECL
                // only needs to be at least fm2maxrl; for example, 100 passes for a maximum of 80.
                if((fm2flag2 & 0x08) == 0)
                {
                    if(ilipoint != fm1crecl)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID LRECL");
                        return(LCFALSE);
                    }
                }
                else
                {
                    if(ilipoint < fm2maxrl)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID LRECL");
                        return(LCFALSE);
                    }
                }
                ilipoint = RecordFileCommon.IOtestcb(zaili.ILIRCBA, this, "KSDS", 0);
                if(ilipoint != 0)
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"DATASET IS NOT KSDS");
                    return(LCFALSE);
                }
                ilipoint = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "RKP", 0);
                // Offset and length are compared against the key information held in the work
                // area's block 0, not against fk1kyld.
                fk1kyinf k1 = ((FWAvk)fm1fwa).fwaacbx[0].axrkyinf;
                if(ilipoint != k1.fk1reckd)
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID R.K.P.");
                    return(LCFALSE);
                }
                ilipoint = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "KEYLEN", 0);
                if(ilipoint != k1.fk1reckl)
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID KEYLEN");
                    return(LCFALSE);
                }
                // Only a key without flag 0x80 requires the "UNQ" test to pass.
                if((k1.fk1flag & 0x80) == 0)
                {
                    ilipoint = RecordFileCommon.IOtestcb(zaili.ILIRCBA, this, "UNQ", 0);
                    if(ilipoint != 0)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"DATASET IS NOT UNIQUE");
                        return(LCFALSE);
                    }
                }
                // For modes 2 and 4 with fm2flag2 bit 0x80, a "CREATE" result of 0 is reported
                // through IOerror, and the method still returns success.
                if((fm2flag2 & 0x80) != 0)
                {
                    if(fm1omode == 2 || fm1omode == 4)
                    {
                        ilipoint = RecordFileCommon.IOtestcb(zaili.ILIRCBA, this, "CREATE", 0);
                        if(ilipoint == 0)
                        {
                            FileCommon.IOerror(zaili.ILIRCBA,this,"CREATED OPTIONAL FILE");
                        }
                    }
                }
            }
            return(LCTRUE);
        }
        /// <summary>
        /// Opens every alternate access control block in one IOopen call. The call takes a 0-based
        /// array copied from fwaacbx[1..fk2altkn]. Returns the IOopen result, or 0 when there are
        /// no alternate keys or bit 0x04 is already set.
        /// </summary>
        private int yophacbx(ILI zaili)
        {
            int zaocrtn = 0;
            if((fm1sttu2 & 0x04) == 0
            && fk2altkn > 0)
            {
                ACBX[] acbxlist = new ACBX[fk2altkn];
                if(acbxlist == null)
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"NOSTORAGE FOR ACBX LIST");
                    return(LCFALSE);
                }
                // Slot i-1 receives block i, because block 0 belongs to the prime key and was
                // opened separately.
                for(int i = 1 ; i <= fk2altkn ; i ++)
                {
                    acbxlist[i-1]=fm1fwa.fwaacbx[i];
                }
                zaocrtn = RecordFileCommon.IOopen(zaili.ILIRCBA ,this , acbxlist);
                acbxlist = null;
            }
            return(zaocrtn);
        }
        /// <summary>
        /// Repeats the open checks of yobsechk for each alternate block 1..fk2altkn. If zaocrtn is
        /// nonzero it reports that block's error code, and it fails on the first block whose type,
        /// key offset, key length or key type does not match.
        /// </summary>
        private int yophechk(ILI zaili , int zaocrtn)
        {
            int ilipoint1 ;
            for(int i = 1 ; i <=fk2altkn; i++) // 1 to max
            {
                // The combined open result is shared by all alternate blocks, so a nonzero value
                // makes the loop query "ERROR" on each block in turn.
                if(zaocrtn != 0)
                {
                    ilipoint1 = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR" , i);
                    switch(ilipoint1)
                    {
                    case 0:
                        break;
                    case 32515:
                        FileCommon.IOerror(zaili.ILIRCBA,this,"UNMATCH FILE ACCESS METHOD");
                        break;
                    case 32516:
                        FileCommon.IOerror(zaili.ILIRCBA,this,"FILE NOT EXISTED");
                        break;
                    case 32517:
                        FileCommon.IOerror(zaili.ILIRCBA,this,"NO DD STATEMENT");
                        break;
                    case 32514:
                        FileCommon.IOerror(zaili.ILIRCBA,this,"EXCLUSIVE ERROR OPEN");
                        break;
                    default:
                        FileCommon.IOerror(zaili.ILIRCBA,this,"UNKNOWN OPEN ERROR");
                        break;
                    }
                }
                if((fm1sttu2 & 0x04) == 0)
                {
                    ilipoint1 = RecordFileCommon.IOtestcb(zaili.ILIRCBA, this, "KSDS", i);
                    if(ilipoint1 != 0)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"DATASET IS NOT KSDS");
                        return(LCFALSE);
                    }
                    ilipoint1 = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "RKP", i);
                    // Expected values come from the work area copy for block i. For example, block
                    // 2 is compared against fwaacbx[2].axrkyinf.
                    fk1kyinf k1 = ((FWAvk)fm1fwa).fwaacbx[i].axrkyinf;
                    if(ilipoint1 != k1.fk1reckd)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID R.K.P.");
                        return(LCFALSE);
                    }
                    ilipoint1 = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "KEYLEN", i);
                    if(ilipoint1 != k1.fk1reckl)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID KEYLEN");
                        return(LCFALSE);
                    }
                    ilipoint1 = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "KEYTYPE", i);
                    if(ilipoint1 != 0)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"KEY ATTRIBUTE ERROR");
                        return(LCFALSE);
                    }
                }
            }
            return(LCTRUE);
        }

        /// <summary>
        /// Completes a successful open: the file is marked open and positioned, so a sequential
        /// READ works right away. Exits through abend code 501 when fm1intfs is set and JMP5IOER
        /// returns nonzero.
        /// </summary>
        private int yoaffmb(ILI zaili)
        {
            if((fm1intfs != 0) && (FileCommon.JMP5IOER(zaili,IOCKYTL,this) != 0))
            {
                Abend.JMP1ABND(zaili.ILIRCBA,501,null);
            }
            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus | 0x8000);
            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus | 0x4000);
            // Bits 0x8000 and 0x4000 were just set. The sequential READ and START paths clear and
            // set the same bits, and sequential READ refuses to run while 0x8000 is clear.
            fk1kyinf k1 = ((FWAvk)fm1fwa).fwaacbx[0].axrkyinf;
			// Zeroes the saved key area for the prime key's length so the record-key comparisons
			// start from a known state.
			ByteBlock.Set(((FWAvk)fm1fwa).fwkrksa, 0, (byte)0, (int)k1.fk1reckl);
            ((FWAvk)fm1fwa).fwxsvstm = 'O';
            ((FWAvk)fm1fwa).fwkkeyno = 0;
            // Bit 0x80 marks the file open for the READ/WRITE/REWRITE/DELETE/START guards and for
            // yobefmb's duplicate-open check. fwkkeyno was reset to 0 just before, so sequential
            // reads start on the prime key.
            fm1opnst = (byte)(fm1opnst | 0x80);
            fm1fwa.fwacmdnm = 'O';
            // Clears the busy bit that yobefwa set.
            fm1opnst = (byte)(fm1opnst & ~0x08);
            return(LCTRUE);
        }

        /// <summary>
        /// Failure ending of OPEN. It closes whatever fm1sttu2 shows as open (0x20 for the prime
        /// block, 0x10 for the alternates), releases the work area when bit 0x08 is set, and always
        /// returns LCFALSE. Exits through abend code 501 when JMP5IOER returns 0.
        /// </summary>
        private int yoaferr(ILI zaili)
        {
            if(FileCommon.JMP5IOER(zaili,IOCKYTL,this) == 0)
            {
                Abend.JMP1ABND(zaili.ILIRCBA,501,null);
            }
            int zaocrtn;
            bool CLOSEALLOK = false;
            // A failed prime close is reported and sets CLOSEALLOK, which stops the alternate list
            // from being filled and triggers a second JMP5IOER call at the end.
            if((fm1sttu2 & 0x20) != 0)
            {
                zaocrtn = RecordFileCommon.IOclose(zaili.ILIRCBA , this );
                if(zaocrtn != 0)
                {
                    RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR",0);
                    FileCommon.IOerror(zaili.ILIRCBA,this,"UNKNOWN CLOSE ERROR");
                    CLOSEALLOK = true;
                }
            }
            // Alternate close errors equal to 32513 are ignored here; any other code is reported
            // as "UNKNOWN CLOSE ERROR".
            if((fm1sttu2 & 0x10) != 0
            && fk2altkn > 0)
            {
                ACBX[] acbxlist = new ACBX[fk2altkn];
                int i = 1;
                for(; ((i <= fk2altkn) && !CLOSEALLOK) ; i++)
                {
                    acbxlist[i-1]=fm1fwa.fwaacbx[i];
                }
                zaocrtn = RecordFileCommon.IOclose(zaili.ILIRCBA ,this , acbxlist);
                if(zaocrtn != 0)
                {
                    int ilipoint1 = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR",i);
                    switch(ilipoint1)
                    {
                    case 32513:
                        break;
                    default:
                        FileCommon.IOerror(zaili.ILIRCBA,this,"UNKNOWN CLOSE ERROR");
                        CLOSEALLOK = true;
                        break;
                    }
                }
            }
            // Request 8 to IOcmfwa releases the work area. fm1fwa becomes null, which later
            // operations' guards read as not open.
            if((fm1sttu2 & 0x08) != 0)
            {
                FileCommon.IOcmfwa(zaili , this , 8);
                fm1fwa = null;
                fm1opnst = (byte)(fm1opnst & ~0x08);
            }
            if(CLOSEALLOK)
            {
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
            }
            return(LCFALSE);
        }
        /// <summary>
        /// Runs the close stages in order: guards, closing all access control blocks, the error
        /// check, then ycaffmb or ycaferr depending on bit 0x40 of fm1sttu2. As in OPEN, the stage
        /// return values are not used.
        /// </summary>
        public override int JMP5CLOS(ILI zaili)
        {
            ycbefmb(zaili);
            int zaocrtn = ycbpacbx(zaili);
            if((fm1sttu2 & 0x04) == 0)
            {
                ycbsechk(zaili , zaocrtn );
            }
            int JMPRTN;
            if((fm1sttu2 & 0x40) == 0)
            {
                JMPRTN = ycaffmb(zaili);
            }
            else
            {
                JMPRTN = ycaferr(zaili);
            }
            return(JMPRTN);
        }

        /// <summary>
        /// Refuses the close while an open or close is in progress, when the work area is already
        /// gone (a second close), or when the file was never created. Otherwise it sets the busy
        /// bit.
        /// </summary>
        private int ycbefmb( ILI zaili)
        {
            fm1sttu1 = 0x00;
            fm1sttu2 = 0x00;
            fm1intfs = 0x00;
            fm1insch = null;
            fm1excep = null;
            if((fm1opnst & 0x08) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA , this , "BLOCKED CLOSE");
                return(LCFALSE);
            }
            // ycaffmb and yoaferr null fm1fwa, so a null work area means the previous close or
            // failed open already released it.
            if(fm1fwa == null)
            {
                FileCommon.IOerror(zaili.ILIRCBA , this , "DUPLICATE CLOSE");
                return(LCFALSE);
            }
            if((((FWAvk)fm1fwa).fwxsttus & 0x0800) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA , this , "UNOPENED CLOSE PROCESS");
                return(LCFALSE);
            }
            fm1opnst = (byte)(fm1opnst | 0x08);
            return(LCTRUE);
        }

        /// <summary>
        /// Closes block 0 first. The alternate blocks are closed in one list call only if that
        /// first close returned 0. Returns the last IOclose result, or 0 when skipped.
        /// </summary>
        private int ycbpacbx( ILI zaili)
        {
            int zaocrtn = 0;
            if((fm1sttu2 & 0x04) == 0)
            {
               zaocrtn = RecordFileCommon.IOclose(zaili.ILIRCBA , this );
                if(zaocrtn == 0
                && fk2altkn > 0)
                {
                    ACBX[] acbxlist = new ACBX[fk2altkn];
                    if(acbxlist == null)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"NOSTORAGE FOR ACBX LIST");
                        return(LCFALSE);
                    }
                    for(int i = 1 ; i <= fk2altkn ;i++)
                    {
                        acbxlist[i-1] = fm1fwa.fwaacbx[i];
                    }
                    zaocrtn = RecordFileCommon.IOclose(zaili.ILIRCBA ,this , acbxlist);
                    acbxlist = null;
                }
            }
            return(zaocrtn);
        }

        /// <summary>
        /// Maps the error code of block 0 to a message and stops at the first non-zero code. If
        /// block 0 reports 0, the failure came from the alternate close, and each alternate block's
        /// code is checked instead.
        /// </summary>
        private int ycbsechk(ILI zaili , int zaocrtn)
        {
            if(zaocrtn != 0)
            {
                int ilipoint = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR" , 0);
                switch(ilipoint)
                {
                case 32545:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"NO SPACE AT CLOSE");
                    return(LCFALSE);
                case 32551:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"THREAD_SYNC ABANDONED OPEN/CLOSE");
                    return(LCFALSE);
                case 32552:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"THREAD_SYNC TIMEOUT OPEN/CLOSE");
                    return(LCFALSE);
                case 32553:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"THREAD_SYNC ERROR OPEN/CLOSE");
                    return(LCFALSE);
                case 32546:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"PERMANENT ERROR AT OPEN/CLOSE");
                    return(LCFALSE);
                default:
                    FileCommon.IOerror(zaili.ILIRCBA,this,"UNKNOWN CLOSE ERROR");
                    return(LCFALSE);
                // Zero on block 0 is the only case that reaches the alternate loop. The position
                // of the default label does not change this.
                case 0:
                    break;
                }
                for(int i = 1;i <=fk2altkn;i++) // 1 to max
                {
                    ilipoint = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR" , i);
                    switch(ilipoint)
                    {
                    case 0:
                        break;
                    default:
                        FileCommon.IOerror(zaili.ILIRCBA,this,"UNKNOWN CLOSE ERROR");
                        return(LCFALSE);
                    }
                }
            }
            return(LCTRUE);
        }
        /// <summary>
        /// Completes a successful close: it optionally locks the file against reopening, releases
        /// the work area under the busy bit, clears the open bit and resets fm1omode to 0. Exits
        /// through abend code 502 on the same condition as yoaffmb.
        /// </summary>
        private int ycaffmb(ILI zaili)
        {
            if((fm1intfs != 0) && (FileCommon.JMP5IOER(zaili,IOCKYTL,this) != 0))
            {
                Abend.JMP1ABND(zaili.ILIRCBA,502,null);
            }
            // Bit 0x08 of fm1stprm[1] sets fm1opnst bit 0x40. After that, every later OPEN fails
            // with "LOCKED OPEN" in yobefmb.
            if((fm1stprm[1] & 0x08) != 0)
            {
                fm1opnst = (byte)(fm1opnst | 0x40);
            }
            fm1fwa.fwacmdnm = 'C';
            // The busy bit is held while IOcmfwa request 8 releases the work area, and cleared
            // afterwards.
            fm1opnst = (byte)(fm1opnst | 0x08);
            FileCommon.IOcmfwa(zaili,this,8);
            fm1fwa = null;
            fm1opnst = (byte)(fm1opnst & ~0x08);
            fm1opnst = (byte)(fm1opnst & ~0x80);
            fm1omode = 0;
            return(LCTRUE);
        }

        /// <summary>
        /// Failure ending of CLOSE. It releases a work area that still exists. The busy bit it sets
        /// here is not cleared, so later opens and closes report "BLOCKED".
        /// </summary>
        private int ycaferr(ILI zaili)
        {
            if(fm1fwa != null)
            {
                fm1opnst = (byte)(fm1opnst | 0x08);
                FileCommon.IOcmfwa(zaili,this,8);
                fm1fwa = null;
            }
            else
            {
                // A close of a file whose work area is already gone returns success without
                // JMP5IOER when PCBBCFDC is set and fm1insch is "NOT-OPENED".
                if((zaili.ILIRCBA.RCBWPCBA.PCBBCFDC)
                && (fm1insch == "NOT-OPENED"))
                {
                    return (LCTRUE);
                }
            }
            // A zero JMP5IOER result ends in abend code 502. Otherwise the method returns failure.
            if(FileCommon.JMP5IOER(zaili,IOCKYTL,this) == 0)
            {
                Abend.JMP1ABND(zaili.ILIRCBA,502,null);
            }
            return(LCFALSE);
        }

        /// <summary>
        /// Closes only a file that has a work area and is not in the middle of an open or close. In
        /// every other case it returns LCTRUE without reporting anything.
        /// </summary>
        public override int JMP5CLSI( ILI zaili)
        {
            int JMPRTN = LCTRUE;
            if(fm1fwa != null
            && ((fm1opnst & 0x08) == 0))
            {
                JMPRTN = JMP5CLOS(zaili);
            }
            return(JMPRTN);
        }

        /// <summary>
        /// Releases record locks through IOunlock after the guards in yubefmb. Returns JMP5IOER's
        /// result when bit 0x40 of fm1sttu2 is set, and yubefmb's result otherwise.
        /// </summary>
        public override int JMP5ULCK(ILI zaili)
        {
            int charp2 = yubefmb(zaili);
            if((fm1sttu2 & 0x04) == 0)
            {
                RecordFileCommon.IOunlock(zaili.ILIRCBA, this);
            }
            if((fm1sttu2 & 0x40) != 0)
            {
                charp2 =  FileCommon.JMP5IOER(zaili,IOCKYTL,this);
            }
            return(charp2);
        }

        /// <summary>
        /// Guards for UNLOCK: busy, no work area, or a never-created file each raise an error, and
        /// nothing is marked busy.
        /// </summary>
        private int yubefmb( ILI zaili)
        {
            fm1sttu1 = 0x00;
            fm1sttu2 = 0x00;
            fm1intfs = 0x00;
            fm1insch = null;
            fm1excep = null;
            if((fm1opnst & 0x08) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA , this , "BLOCKED UNLOCK");
                return(LCFALSE);
            }
            if(fm1fwa == null)
            {
                FileCommon.IOerror(zaili.ILIRCBA , this , "NOT-OPENED");
                return(LCFALSE);
            }
            if((((FWAvk)fm1fwa).fwxsttus & 0x0800) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA , this , "FILE NOT EXISTED");
                return(LCFALSE);
            }
            return(LCTRUE);
        }

        /// <summary>
        /// Resets status, checks the open mode, and records the previous command in fwxcmdnm before
        /// marking 'E'. On success the chosen read replaces 'E' with 'R', which is the letter
        /// REWRITE and DELETE look for in fwxcmdnm. A never-created file goes to yrdinunc;
        /// otherwise fm2acmod 1 reads sequentially, 3 reads dynamically, and any other value reads
        /// at random.
        /// </summary>
        public override int JMP5READ(ILI zaili)
        {
            fm1sttu1 = 0x00;
            fm1sttu2 = 0x00;
            fm1intfs = 0x00;
            fm1insch = null;
            fm1excep = null;
            // A failed guard has already called IOerror, so only JMP5IOER is left to run before
            // returning failure.
            int zaoopcd = yrbelerr(zaili);
            if(zaoopcd != 0)
            {
                zaoopcd = FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            ((FWAvk)fm1fwa).fwxcmdnm = fm1fwa.fwacmdnm;
            // 'E' stays in fwacmdnm if the read fails, so a following REWRITE or DELETE sees a
            // command other than 'R' and is refused.
            fm1fwa.fwacmdnm = 'E';
            int JMPRTN;
            if((((FWAvk)fm1fwa).fwxsttus & 0x0800) != 0)
            {
                JMPRTN = yrdinunc(zaili);
                return(JMPRTN);
            }
            switch(fm2acmod)
            {
            case 1 :
                JMPRTN = yrdinsq(zaili);
                break;

            case 3 :
                JMPRTN= yrdindy(zaili);
                break;
            default :
                JMPRTN= yrdinrn(zaili);
                break;
            }

            return(JMPRTN);
        }

        /// <summary>
        /// Reads the next record along the key chosen by fwkkeyno (0 after OPEN, or the key set by
        /// START). It copies the prime key of the record read into fwkrksa, which later REWRITE and
        /// DELETE compare against.
        /// </summary>
        private int yrdinsq( ILI zaili)
        {
            // Bit 0x20 of fwasttus is set by yioerr on an at-end condition and by yrdinunc. Once
            // it is set, further sequential reads fail until a START clears it.
            if((fm1fwa.fwasttus & 0x20) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"S-READ AFTER AT END");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            // No defined position: the last positioning operation failed. The two bits are cleared
            // before IOget, so a failed read leaves the position undefined, except that a
            // record-locked error sets 0x8000 again in yioerr.
            if(((((FWAvk)fm1fwa).fwxsttus & 0x8000) == 0) )
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"S-READ AT UNDEFINED CRP");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x8000);

            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x4000);

            uint rdcd;
			uint rdtl;
			// Input mode, or reading along an alternate key, selects the first code. Any other
			// case selects the second.
			if((fm1omode == 1)
			|| (((FWAvk)fm1fwa).fwkkeyno > 0))
			{
				rdcd = 0x10954000;
				rdtl = 0x00000000;
			}
			else
			{
				rdcd = 0x10554000;
				rdtl = 0x00000000;
			}
			// "RVSD" is stored by a START with fm1stprm[1] bit 0x04. For the reversed direction,
			// bit 0x4000 of the read code is swapped for 0x2000; for example, 0x10954000 becomes
			// 0x10952000.
			if(((FWAvk)fm1fwa).fwksdbrv == "RVSD")
			{ 
				rdcd = (rdcd & ~0x00004000u) | 0x00002000;
			}
			// When both bits 0x04 and 0x02 are set, only 0x00080000 is added. When only bit 0x04
			// is set, 0x00040000 is added.
			if((fm1stprm[1] & 0x06) == 0x06)
			{
				rdtl = rdtl | 0x00080000;
			}
			else if((fm1stprm[1] & 0x04) == 0x04)
			{
				rdtl = rdtl | 0x00040000;
			}

			int ilipoint = RecordFileCommon.IOget(zaili.ILIRCBA, (FWAcom)fm1fwa, rdcd, rdtl, (int)((FWAvk)fm1fwa).fwkkeyno);

			if(ilipoint != 0)
            {
                yioerr(zaili , ilipoint);
                return (LCFALSE);
            }

			// The prime key is always saved from the record just read, whichever key drove the
			// read.
			if(fk1kyld[0].fk1sknum == 1)
            {
                ByteBlock.Copy(((FWAvk)fm1fwa).fwkrksa,0,fm1record.Block,fm1record.Offset + (int)fk1kyld[0].fk1reckd,(int)fk1kyld[0].fk1reckl);
            }
            else
            {
                ymoveky(fm1record , ((FWAvk)fm1fwa).fwkrksa , 0);
            }

            ((FWAvk)fm1fwa).fwxsvstm = 'R';


			// Feedback is queried only when there is a file status area and the key allows
			// duplicates or alternate keys exist. A feedback of 32514, which yioerr reports as
			// "DUPLICATE KEY", is written as the ASCII digits "02" into the first two status
			// bytes.
			if (fm1fsdata.Block != null)
			{
				if ((fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1flag & 0x80) != 0
				|| ((FWAvk)fm1fwa).fwkaltkn > 0)
				{
					ilipoint = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "FDBK", ((FWAvk)fm1fwa).fwkkeyno);
					if (ilipoint == 32514)
					{
						fm1fsdata.Block[fm1fsdata.Offset] = (byte)0x30;
						fm1fsdata.Block[fm1fsdata.Offset + 1] = (byte)0x32;
					}
				}
			}

			// When bit 0x04 of fm2flag2 is set, the current record length is taken from the block
			// after each read.
			if ((fm2flag2 & 0x04) != 0)
			{
				fm1crecl = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "RECLEN", ((FWAvk)fm1fwa).fwkkeyno);
			}

			((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus | 0x8000);

			((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus | 0x4000);
			fm1fwa.fwacmdnm = 'R';
            return(LCTRUE);
        }

        /// <summary>
        /// Dynamic access: bit 0x08 of fm1stprm[1] requests a keyed read, and clear means read
        /// next. The next-record path has the same at-end and position guards as yrdinsq. The keyed
        /// path resets at-end, loads the search key for key number fm1stprm[3] from the record, and
        /// drops any reversed direction.
        /// </summary>
        private int yrdindy( ILI zaili)
        {
            if((fm1stprm[1] & 0x08) == 0)
            {
                if((fm1fwa.fwasttus & 0x20) != 0)
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"S-READ AFTER AT END");
                    FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                    return(LCFALSE);
                }

                if((((FWAvk)fm1fwa).fwxsttus & 0x8000) == 0 )
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"S-READ AT UNDEFINED CRP");
                    FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                    return(LCFALSE);
                }

                ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x8000);

                ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x4000);
            }
            else
            {
                ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x8000);

                ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x4000);

                // A keyed read clears the at-end bit, so sequential reading can continue after it.
                fm1fwa.fwasttus = (byte)(fm1fwa.fwasttus & ~0x20);

                ((FWAvk)fm1fwa).fwkkeyno = fm1stprm[3];
                // The search argument is built from the key's own layout: copied straight when it
                // has one segment, joined by ymoveky when it has several.
                if(fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1sknum == 1)
                {
                    ByteBlock.Copy(((FWAvk)fm1fwa).fwkarg,0,fm1record.Block,fm1record.Offset + (int)fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1reckd,(int)fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1reckl);
                }
                else
                {
                    ymoveky(fm1record , ((FWAvk)fm1fwa).fwkarg , ((FWAvk)fm1fwa).fwkkeyno);
                }
                ((FWAvk)fm1fwa).fwksdbrv = null;
            }

			uint rdcd;
			uint rdtl;
            // Next reads use base 0x10950000 or 0x10550000 and keyed reads use 0x08950000 or
            // 0x08550000. The first of each pair is for input mode or an alternate key.
            if((fm1stprm[1] & 0x08) == 0)
            {
                if((fm1omode == 1)
				|| (((FWAvk)fm1fwa).fwkkeyno > 0))
				{
					rdcd = 0x10950000;
				    rdtl = 0x00000000;
				}
				else
				{
					rdcd = 0x10550000;
				    rdtl = 0x00000000;
				}
            }
            else
            {
                if((fm1omode == 1)
				|| (((FWAvk)fm1fwa).fwkkeyno > 0))
				{
					rdcd = 0x08950000;
				    rdtl = 0x00000000;
				}
				else
				{
					rdcd = 0x08550000;
				    rdtl = 0x00000000;
				}
            }
			// Bit 0x01 of fm1stprm[1] flips the direction bit that the START left. Without "RVSD"
			// it selects 0x2000 instead of 0x4000, and after a reversed START it selects 0x4000
			// instead of 0x2000. A keyed read has just cleared "RVSD", so it always takes the
			// second branch.
			if(((FWAvk)fm1fwa).fwksdbrv == "RVSD")
			{
				if((fm1stprm[1] & 0x01) != 0)
				{
					rdcd = rdcd | 0x00004000;
				}
				else
				{
					rdcd = rdcd | 0x00002000;
				}
			}
			else
			{
				if((fm1stprm[1] & 0x01) != 0)
				{
					rdcd = rdcd | 0x00002000;
				}
				else
				{
					rdcd = rdcd | 0x00004000;
				}
			}
			if((fm1stprm[1] & 0x06) == 0x06)
			{
				rdtl = rdtl | 0x00080000;
			}
			else if((fm1stprm[1] & 0x04) == 0x04)
			{
				rdtl = rdtl | 0x00040000; 
			}

			int ilipoint = RecordFileCommon.IOget(zaili.ILIRCBA, (FWAcom)fm1fwa, rdcd, rdtl, (int)((FWAvk)fm1fwa).fwkkeyno);


            if(ilipoint != 0)
            {
                yioerr(zaili , ilipoint);
                return (LCFALSE);
            }

            // After a dynamic read, the prime key is saved in fwkrksa, and the saved key length is
            // set to the full prime key length.
            if(fk1kyld[0].fk1sknum == 1)
            {
                ByteBlock.Copy(((FWAvk)fm1fwa).fwkrksa,0,fm1record.Block,fm1record.Offset + (int)fk1kyld[0].fk1reckd,(int)fk1kyld[0].fk1reckl);
            }
            else
            {
                ymoveky(fm1record , ((FWAvk)fm1fwa).fwkrksa , 0);
            }
            ((FWAvk)fm1fwa).fwkskyln = fk1kyld[0].fk1reckl;
            ((FWAvk)fm1fwa).fwxsvstm = 'R';
            if(fm1fsdata.Block != null)
            {
                if((fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1flag & 0x80) != 0
                || ((FWAvk)fm1fwa).fwkaltkn > 0)
                {
                    ilipoint = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "FDBK", ((FWAvk)fm1fwa).fwkkeyno);
                    if(ilipoint == 32514)
                    {
                        fm1fsdata.Block[fm1fsdata.Offset] = (byte)0x30;
                        fm1fsdata.Block[fm1fsdata.Offset + 1] = (byte)0x32;
                    }
                }
            }
            if((fm2flag2 & 0x04) != 0)
            {
                fm1crecl = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "RECLEN", ((FWAvk)fm1fwa).fwkkeyno);
            }
            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus | 0x8000);

            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus | 0x4000);
            fm1fwa.fwacmdnm = 'R';
            return(LCTRUE);
        }

        /// <summary>
        /// Random read: the key number and key value come from fm1stprm[3] and the record, and the
        /// record is read by key. The position bits and the at-end bit are left as they are.
        /// </summary>
        private int yrdinrn( ILI zaili)
        {
            ((FWAvk)fm1fwa).fwkkeyno = fm1stprm[3];
            if(fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1sknum == 1)
            {
                ByteBlock.Copy(((FWAvk)fm1fwa).fwkarg,0,fm1record.Block,(fm1record.Offset + (int)fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1reckd),(int)fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1reckl);
            }
            else
            {
                ymoveky(fm1record , ((FWAvk)fm1fwa).fwkarg , ((FWAvk)fm1fwa).fwkkeyno);
            }
            uint rdcd;
			uint rdtl;
            // Same choice as the keyed dynamic read, without any direction bit.
            if((fm1omode == 1)
			|| (((FWAvk)fm1fwa).fwkkeyno > 0))
			{
				rdcd = 0x08950000;
				rdtl = 0x00000000;
			}
			else
			{
				rdcd = 0x08550000;
				rdtl = 0x00000000;
			}
			if((fm1stprm[1] & 0x06) == 0x06)
			{
				rdtl = rdtl | 0x00080000;
			}
			else if((fm1stprm[1] & 0x04) == 0x04)
			{
				rdtl = rdtl | 0x00040000; 
			}

			int ilipoint = RecordFileCommon.IOget(zaili.ILIRCBA, (FWAcom)fm1fwa, rdcd, rdtl, (int)((FWAvk)fm1fwa).fwkkeyno);

			if(ilipoint != 0)
            {
                yioerr(zaili , ilipoint);
                return (LCFALSE);
            }
            // The saved prime key lets REWRITE and DELETE detect a key change after this read.
            if(fk1kyld[0].fk1sknum == 1)
            {
                ByteBlock.Copy(((FWAvk)fm1fwa).fwkrksa,0,fm1record.Block,fm1record.Offset + (int)fk1kyld[0].fk1reckd,(int)fk1kyld[0].fk1reckl);
            }
            else
            {
                ymoveky(fm1record , ((FWAvk)fm1fwa).fwkrksa , 0);
            }
            ((FWAvk)fm1fwa).fwxsvstm = 'R';
            if(fm1fsdata.Block != null)
            {
                if((fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1flag & 0x80) != 0
                || ((FWAvk)fm1fwa).fwkaltkn > 0)
                {
                    ilipoint = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "FDBK", ((FWAvk)fm1fwa).fwkkeyno);
                    if(ilipoint == 32514)
                    {
                        fm1fsdata.Block[fm1fsdata.Offset] = (byte)0x30;
                        fm1fsdata.Block[fm1fsdata.Offset + 1] = (byte)0x32;
                    }
                }
            }
            if((fm2flag2 & 0x04) != 0)
            {
                fm1crecl = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "RECLEN", ((FWAvk)fm1fwa).fwkkeyno);
            }
            fm1fwa.fwacmdnm = 'R';
            return(LCTRUE);
        }
        /// <summary>
        /// READ on a file that was never created. It always reports an error and returns failure. A
        /// sequential request sets the at-end bit, so the next sequential READ fails with "S-READ
        /// AFTER AT END"; a keyed request clears it.
        /// </summary>
        private int yrdinunc(ILI zaili)
        {
            if((fm1stprm[1] & 0x08) == 0)
            {
                if((fm1fwa.fwasttus & 0x20) != 0)
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"S-READ AFTER AT END");
                    FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                    return(LCFALSE);
                }
                if(((((FWAvk)fm1fwa).fwxsttus & 0x8000) == 0) )
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"S-READ AT UNDEFINED CRP");
                    FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                    return(LCFALSE);
                }
                // The sequential guards ran first, so a second sequential read here reports "AFTER
                // AT END" and not "UNOPENED FILE".
                fm1fwa.fwasttus = (byte)(fm1fwa.fwasttus | 0x20);

                ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x8000);

                FileCommon.IOerror(zaili.ILIRCBA,this,"S-READ AT UNOPENED FILE");
            }
            else
            {
                fm1fwa.fwasttus = (byte)(fm1fwa.fwasttus & ~0x20);

                ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x8000);

                FileCommon.IOerror(zaili.ILIRCBA,this,"R-READ AT UNOPENED VSAM");
            }

            FileCommon.JMP5IOER(zaili,IOCKYTL,this);
            return(LCFALSE);
        }

        /// <summary>
        /// READ is allowed only on an open file in mode 1 or 2. fm1insch records whether the mode
        /// was wrong ("OPEN-MODE ", padded to ten characters) or the file is not open
        /// ("NOT-OPENED", the value ycaferr tests).
        /// </summary>
        private int yrbelerr(ILI zaili)
        {
            if((fm1opnst & 0x08) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
                return(LCFALSE);
            }
            if((fm1opnst & 0x80) == 0x80)
            {
                if((fm1omode != 1) && (fm1omode != 2))
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID OPEN MODE FOR READ/START");
                    fm1insch = "OPEN-MODE ";
                    return(LCFALSE);
                }
            }
            else
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID OPEN MODE FOR READ/START");
                fm1insch = "NOT-OPENED";
                return(LCFALSE);
            }
            return(LCTRUE);
        }

        /// <summary>
        /// Same pattern as READ. Open mode 4 always takes ywrexsq whatever the access mode;
        /// otherwise fm2acmod 1 writes sequentially, 3 writes dynamically, and any other value
        /// writes at random. A successful write leaves 'W' in fwacmdnm.
        /// </summary>
        public override int JMP5WRIT( ILI zaili)
        {
            fm1sttu1 = 0x00;
            fm1sttu2 = 0x00;
            fm1intfs = 0x00;
            fm1insch = null;
            fm1excep = null;
            int zaoopcd = ywbelerr(zaili);
            if(zaoopcd != 0)
            {
                zaoopcd = FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            ((FWAvk)fm1fwa).fwxcmdnm = fm1fwa.fwacmdnm;
            fm1fwa.fwacmdnm = 'E';
            int JMPRTN;

            if(fm1omode == 4)
            {
                JMPRTN = ywrexsq(zaili);
                return(JMPRTN);
            }
            switch(fm2acmod)
            {
            case 1 :
                JMPRTN = ywrotsq(zaili);
                break;

            case 3 :
                JMPRTN= ywrotdy(zaili);
                break;
            default :
                JMPRTN= ywrotrn(zaili);
                break;
            }

            return(JMPRTN);
        }

        /// <summary>
        /// Sequential write in an output mode. It refuses to continue after a no-space error and
        /// checks that 0 &lt; fm1crecl &lt;= fm2maxrl before IOput with fixed codes.
        /// </summary>
        private int ywrotsq( ILI zaili)
        {
            // Bit 0x40 of fwasttus is set by yioerr for error 32518. After that, every sequential
            // write fails until the work area is rebuilt by a new OPEN.
            if((fm1fwa.fwasttus & 0x40) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"S-WRITE AFTER NO SPACE");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            // Example: with fm2maxrl 80, fm1crecl 81 fails here, and fm1crecl 0 fails in the next
            // check.
            if(fm1crecl > fm2maxrl)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"EXCEED PUT RECORD LENGTH");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            if(fm1crecl <= 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID RECLEN");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            uint wrcd = 0x10810000;
            uint wrtl = 0x00000000;

			int ilipoint = RecordFileCommon.IOput(zaili.ILIRCBA, (FWAcom)fm1fwa, wrcd, wrtl, fm1crecl, 0);
			if(ilipoint != 0)
            {
                yioerr(zaili , ilipoint);
                return (LCFALSE);
            }
            // Feedback is checked only with the prime key (index 0), since the write goes through
            // block 0.
            if(fm1fsdata.Block != null)
            {
                if((fk1kyld[0].fk1flag & 0x80) != 0
                || ((FWAvk)fm1fwa).fwkaltkn > 0)
                {
                    ilipoint = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "FDBK", 0);
                    if(ilipoint == 32514)
                    {
                        fm1fsdata.Block[fm1fsdata.Offset] = (byte)0x30;
                        fm1fsdata.Block[fm1fsdata.Offset + 1] = (byte)0x32;
                    }
                }
            }
            fm1fwa.fwacmdnm = 'W';
            return(LCTRUE);
        }

        /// <summary>
        /// Dynamic-access write by key. It saves the record's prime key before the put and, after
        /// success, copies that key into fwkwksa.
        /// </summary>
        private int ywrotdy( ILI zaili)
        {
            // Holds the prime key of the record being written. Its 256 bytes bound the key length
            // that can be copied.
            byte[] pptrempxs = new byte[256];
            if(fm1crecl > fm2maxrl)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"EXCEED PUT RECORD LENGTH");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            if(fm1crecl <= 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID RECLEN");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            // With a duplicate-allowed prime key or a reversed START, the write makes the
            // sequential position undefined. A following sequential READ then fails until a START
            // or keyed read.
            if(((fk1kyld[0].fk1flag & 0x80) != 0)
            || (((FWAvk)fm1fwa).fwksdbrv == "RVSD"))
            {
                ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x8000);
            }
            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x4000);

            // The prime key is taken from the record, either directly or joined from its segments.
            if(fk1kyld[0].fk1sknum == 1)
            {
                ByteBlock.Copy(pptrempxs,0,fm1record.Block,(fm1record.Offset + (int)fk1kyld[0].fk1reckd),(int)fk1kyld[0].fk1reckl);
            }
            else
            {
                ymoveky(fm1record ,pptrempxs,0);
            }

			// Keyed write base. On failure, bit 0x4000 is cleared; on success it is set before the
			// key is saved.
			uint wrcd = 0x08810000;
			uint wrtl = 0x00000000;

			int ilipoint = RecordFileCommon.IOput(zaili.ILIRCBA, (FWAcom)fm1fwa, wrcd, wrtl, fm1crecl, 0);
			if(ilipoint != 0)
            {
                ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x4000);
                yioerr(zaili , ilipoint);
                return (LCFALSE);
            }

            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus | 0x4000);
            // fwkwksa receives fk1reckl bytes from the buffer filled above.
            ByteBlock.Copy(((FWAvk)fm1fwa).fwkwksa , 0 , pptrempxs , 0 , (int)fk1kyld[0].fk1reckl);
            if(fm1fsdata.Block != null)
            {
                if((fk1kyld[0].fk1flag & 0x80) != 0
                || ((FWAvk)fm1fwa).fwkaltkn > 0)
                {
                    ilipoint = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "FDBK", 0);
                    if(ilipoint == 32514)
                    {
                        fm1fsdata.Block[fm1fsdata.Offset] = (byte)0x30;
                        fm1fsdata.Block[fm1fsdata.Offset + 1] = (byte)0x32;
                    }
                }
            }
            fm1fwa.fwacmdnm = 'W';
            return(LCTRUE);
        }

        /// <summary>
        /// Random-access write: the same length checks and a keyed put. Bit 0x4000 is cleared on
        /// failure and the position bit is left unchanged.
        /// </summary>
        private int ywrotrn( ILI zaili)
        {
            if(fm1crecl > fm2maxrl)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"EXCEED PUT RECORD LENGTH");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            if(fm1crecl <= 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID RECLEN");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            uint wrcd = 0x08810000;
            uint wrtl = 0x00000000;

			int ilipoint = RecordFileCommon.IOput(zaili.ILIRCBA, (FWAcom)fm1fwa, wrcd, wrtl, fm1crecl, 0);
			if(ilipoint != 0)
            {
                ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x4000);
                yioerr(zaili , ilipoint);
                return (LCFALSE);
            }
            if(fm1fsdata.Block != null)
            {
                if((fk1kyld[0].fk1flag & 0x80) != 0
                || ((FWAvk)fm1fwa).fwkaltkn > 0)
                {
                    ilipoint = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "FDBK", 0);
                    if(ilipoint == 32514)
                    {
                        fm1fsdata.Block[fm1fsdata.Offset] = (byte)0x30;
                        fm1fsdata.Block[fm1fsdata.Offset + 1] = (byte)0x32;
                    }
                }
            }
            fm1fwa.fwacmdnm = 'W';
            return(LCTRUE);
        }
        /// <summary>
        /// Write for open mode 4. It uses the same no-space guard, length checks and code as the
        /// sequential write, and clears bit 0x4000 if the put fails.
        /// </summary>
        private int ywrexsq( ILI zaili)
        {
            if((fm1fwa.fwasttus & 0x40) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"S-WRITE AFTER NO SPACE");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            if(fm1crecl > fm2maxrl)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"EXCEED PUT RECORD LENGTH");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            if(fm1crecl <= 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID RECLEN");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            uint wrcd = 0x10810000;
            uint wrtl = 0x00000000;

			int ilipoint = RecordFileCommon.IOput(zaili.ILIRCBA, (FWAcom)fm1fwa, wrcd, wrtl, fm1crecl, 0);
			if(ilipoint != 0)
            {
                ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x4000);
                yioerr(zaili , ilipoint);
                return (LCFALSE);
            }
            if(fm1fsdata.Block != null)
            {
                if((fk1kyld[0].fk1flag & 0x80) != 0
                || ((FWAvk)fm1fwa).fwkaltkn > 0)
                {
                    ilipoint = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "FDBK", 0);
                    if(ilipoint == 32514)
                    {
                        fm1fsdata.Block[fm1fsdata.Offset] = (byte)0x30;
                        fm1fsdata.Block[fm1fsdata.Offset + 1] = (byte)0x32;
                    }
                }
            }
            fm1fwa.fwacmdnm = 'W';
            return(LCTRUE);
        }
        /// <summary>
        /// Refuses WRITE on a busy or closed file, in mode 1, and in mode 2 with sequential access.
        /// Because &amp;&amp; binds tighter than ||, mode 2 with random or dynamic access is
        /// allowed, and so are modes 3 and 4.
        /// </summary>
        private int ywbelerr(ILI zaili)
        {
            if((fm1opnst & 0x08) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
                return(LCFALSE);
            }
            if((fm1opnst & 0x80) == 0x80)
            {
                if((fm1omode == 1)
                || (fm1omode == 2) && (fm2acmod == 1))
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID OPEN MODE FOR WRITE");
                    fm1insch = "OPEN-MODE ";
                    return(LCFALSE);
                }
            }
            else
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID OPEN MODE FOR WRITE");
                fm1insch = "NOT-OPENED";
                return(LCFALSE);
            }
            return(LCTRUE);
        }

        /// <summary>
        /// Same pattern as READ. Only open mode 2 passes the guard; sequential access uses yrwiosq
        /// and every other access mode uses yrwiody. A successful rewrite leaves 'U' in fwacmdnm.
        /// </summary>
        public override int JMP5RWRT( ILI zaili)
        {
            fm1sttu1 = 0x00;
            fm1sttu2 = 0x00;
            fm1intfs = 0x00;
            fm1insch = null;
            fm1excep = null;
            int zaoopcd = yrwbelerr(zaili);
            if(zaoopcd != 0)
            {
                zaoopcd = FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            ((FWAvk)fm1fwa).fwxcmdnm = fm1fwa.fwacmdnm;
            fm1fwa.fwacmdnm = 'E';
            int JMPRTN;
            if((fm2acmod == 1))
            {
                JMPRTN = yrwiosq(zaili);
            }
            else
            {
                JMPRTN = yrwiody(zaili);
            }
            return(JMPRTN);
        }

        /// <summary>
        /// Sequential REWRITE: the previous command must have been a successful READ, and the
        /// record's prime key must still equal the one that READ saved in fwkrksa.
        /// </summary>
        private int yrwiosq( ILI zaili)
        {
            // fwxcmdnm holds fwacmdnm from before this call. A failed READ leaves 'E' there, so
            // only a successful READ lets the rewrite through.
            if(((FWAvk)fm1fwa).fwxcmdnm != 'R')
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"S-REWRITE SEQUENCE ERROR");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            if(fm1crecl > fm2maxrl)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"EXCEED PUT RECORD LENGTH");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            byte[] pptrempxs = new byte[256];
            // A one-segment key is compared in place. A key with several segments is first joined
            // into pptrempxs by ymoveky and then compared over fk1reckl bytes.
            if(fk1kyld[0].fk1sknum == 1)
            {
                if(ByteBlock.Compare(((FWAvk)fm1fwa).fwkrksa,0,fm1record.Block,fm1record.Offset + (int)fk1kyld[0].fk1reckd,(int)fk1kyld[0].fk1reckl) != 0)
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"S-REWRITE KEY CHANGE");
                    FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                    return(LCFALSE);
                }
            }
            else
            {
                ymoveky(fm1record , pptrempxs , 0);
                if(ByteBlock.Compare(((FWAvk)fm1fwa).fwkrksa,0, pptrempxs, 0,(int)fk1kyld[0].fk1reckl) != 0)
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"S-REWRITE KEY CHANGE");
                    FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                    return(LCFALSE);
                }
            }
            if(fm1crecl <= 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID RECLEN");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }

			// Rewrite of the current record through block 0; no keyed fallback is needed here.
			uint wrcd = 0x10410000;
			uint wrtl = 0x80000000;

			int ilipoint = RecordFileCommon.IOput(zaili.ILIRCBA, (FWAcom)fm1fwa, wrcd, wrtl, fm1crecl, 0);
			if(ilipoint != 0)
            {
                yioerr(zaili , ilipoint);
                return (LCFALSE);
            }

            if(fm1fsdata.Block != null)
            {
                if((fk1kyld[0].fk1flag & 0x80) != 0
                || ((FWAvk)fm1fwa).fwkaltkn > 0)
                {
                    ilipoint = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "FDBK", 0);
                    if(ilipoint == 32514)
                    {
                        fm1fsdata.Block[fm1fsdata.Offset] = (byte)0x30;
                        fm1fsdata.Block[fm1fsdata.Offset + 1] = (byte)0x32;
                    }
                }
            }
            fm1fwa.fwacmdnm = 'U';
            return(LCTRUE);
        }
        /// <summary>
        /// REWRITE for random and dynamic access. With a duplicate-allowed prime key or after a
        /// reversed START it has the same READ-first and key-unchanged rules as the sequential
        /// rewrite. It then chooses between rewriting the current record and rewriting by key.
        /// </summary>
        private int yrwiody( ILI zaili)
        {
            if((fk1kyld[0].fk1flag & 0x80) != 0
            || (((FWAvk)fm1fwa).fwksdbrv == "RVSD"))
            {
                byte[] pptrempxs = new byte[256];
                if(((FWAvk)fm1fwa).fwxcmdnm != 'R')
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"DUP-REWRITE SEQUENCE ERROR");
                    FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                    return(LCFALSE);
                }
                if(fk1kyld[0].fk1sknum == 1)
                {
                    if(ByteBlock.Compare(((FWAvk)fm1fwa).fwkrksa,0,fm1record.Block,fm1record.Offset + (int)fk1kyld[0].fk1reckd,(int)fk1kyld[0].fk1reckl) != 0)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"DUP-REWRITE KEY CHANGE");
                        FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                        return(LCFALSE);
                    }
                }
                else
                {
                    ymoveky(fm1record , pptrempxs , 0);
                    if(ByteBlock.Compare(((FWAvk)fm1fwa).fwkrksa,0,pptrempxs,0,(int)fk1kyld[0].fk1reckl) != 0)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"DUP-REWRITE KEY CHANGE");
                        FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                        return(LCFALSE);
                    }
                }
            }
            // The length checks come after the sequence checks, so a key change is reported before
            // an invalid length.
            if(fm1crecl > fm2maxrl)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"EXCEED PUT RECORD LENGTH");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            if(fm1crecl <= 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID RECLEN");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            {
                byte[] pptrempxs = new byte[256];
                if(fk1kyld[0].fk1sknum == 1)
                {
                    ByteBlock.Copy(pptrempxs , 0 , fm1record.Block , (fm1record.Offset + (int)fk1kyld[0].fk1reckd) , (int)fk1kyld[0].fk1reckl);
                }
                else
                {
                    ymoveky(fm1record , pptrempxs , 0);
                }

                // The current-record codes are kept only when the last command was READ, the key
                // is unchanged and fm2acmod is not 2. Random access, an intervening command or a
                // changed key all switch to the keyed codes. Example: in dynamic access, READ then
                // REWRITE with the same key keeps 0x10510000/0x80000000.
                uint wrcd = 0x10510000;
                uint wrtl = 0x80000000;

				int ilipoint;

                if((((FWAvk)fm1fwa).fwxcmdnm != 'R')
                || (ByteBlock.Compare(((FWAvk)fm1fwa).fwkrksa, 0, pptrempxs, 0 ,(int)fk1kyld[0].fk1reckl) != 0)
                || (fm2acmod == 2))
                {
                    wrcd = 0x08510000;
				    wrtl = 0x00000000;
                }
				// The result is handled the same way for both code choices: yioerr on failure, and
				// status "02" from feedback 32514.
				ilipoint = RecordFileCommon.IOput(zaili.ILIRCBA, (FWAcom)fm1fwa, wrcd, wrtl, fm1crecl, 0);
				if (ilipoint != 0)
				{
					yioerr(zaili, ilipoint);
					return (LCFALSE);
				}

				if (fm1fsdata.Block != null)
				{
					if ((fk1kyld[0].fk1flag & 0x80) != 0
					|| ((FWAvk)fm1fwa).fwkaltkn > 0)
					{
						ilipoint = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "FDBK", 0);
						if (ilipoint == 32514)
						{
							fm1fsdata.Block[fm1fsdata.Offset] = (byte)0x30;
							fm1fsdata.Block[fm1fsdata.Offset + 1] = (byte)0x32;
						}
					}
				}
				fm1fwa.fwacmdnm = 'U';
                return(LCTRUE);
            }
        }
        /// <summary>
        /// REWRITE is allowed only on an open, idle file in mode 2.
        /// </summary>
        private int yrwbelerr(ILI zaili)
        {
            if((fm1opnst & 0x08) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
                return(LCFALSE);
            }
            if((fm1opnst & 0x80) == 0x80)
            {
                if(fm1omode != 2)
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID OPEN MODE FOR REWRITE/DELETE");
                    fm1insch = "OPEN-MODE ";
                    return(LCFALSE);
                }
            }
            else
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID OPEN MODE FOR REWRITE/DELETE");
                fm1insch = "NOT-OPENED";
                return(LCFALSE);
            }
            return(LCTRUE);
        }

        /// <summary>
        /// Same pattern as REWRITE. The guard allows only mode 2; sequential access uses ydliosq
        /// and every other access mode uses ydliody. A successful delete leaves 'D' in fwacmdnm.
        /// </summary>
        public override int JMP5DELT( ILI zaili)
        {
            fm1sttu1 = 0x00;
            fm1sttu2 = 0x00;
            fm1intfs = 0x00;
            fm1insch = null;
            fm1excep = null;
            int zaoopcd = ydlbelerr(zaili);
            if(zaoopcd != 0)
            {
                zaoopcd = FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            ((FWAvk)fm1fwa).fwxcmdnm = fm1fwa.fwacmdnm;
            fm1fwa.fwacmdnm = 'E';
            int JMPRTN;
            if((fm2acmod == 1))
            {
                JMPRTN = ydliosq(zaili);
            }
            else
            {
                JMPRTN = ydliody(zaili);
            }
            return(JMPRTN);
        }

        /// <summary>
        /// Sequential DELETE: it must directly follow a successful READ and erases the current
        /// record through block 0. The key is not compared.
        /// </summary>
        private int ydliosq( ILI zaili)
        {
            if(((FWAvk)fm1fwa).fwxcmdnm != 'R')
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"S-DELETE SEQUENCE ERROR");
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }

			uint dlcd = 0x10400000;
			uint dltl = 0x80000000;

			int ilipoint = RecordFileCommon.IOerase(zaili.ILIRCBA, (FWAcom)fm1fwa, dlcd, dltl, 0);
			if(ilipoint != 0)
            {
                yioerr(zaili , ilipoint);
                return (LCFALSE);
            }
            fm1fwa.fwacmdnm = 'D';
            return(LCTRUE);
        }

        /// <summary>
        /// DELETE for random and dynamic access. With a duplicate-allowed prime key, the previous
        /// command must be READ and the key unchanged. It then erases either the current record or,
        /// through fwkarg, the record with the prime key now in the record area.
        /// </summary>
        private int ydliody( ILI zaili)
        {
            // Only the duplicate key flag triggers these rules. Unlike REWRITE, a reversed START
            // alone does not.
            if((fk1kyld[0].fk1flag & 0x80) != 0)
            {
                byte[] pptrempxs = new byte[256];
                if(((FWAvk)fm1fwa).fwxcmdnm != 'R')
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"DUP-DELETE SEQUENCE ERROR");
                    FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                    return(LCFALSE);
                }
                if(fk1kyld[0].fk1sknum == 1)
                {
                    if(ByteBlock.Compare(((FWAvk)fm1fwa).fwkrksa,0,fm1record.Block,fm1record.Offset + (int)fk1kyld[0].fk1reckd,(int)fk1kyld[0].fk1reckl) != 0)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"DUP-DELETE KEY CHANGE");
                        FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                        return(LCFALSE);
                    }
                }
                else
                {
                    ymoveky(fm1record , pptrempxs , 0);
                    if(ByteBlock.Compare(((FWAvk)fm1fwa).fwkrksa, 0, pptrempxs, 0, (int)fk1kyld[0].fk1reckl) != 0)
                    {
                        FileCommon.IOerror(zaili.ILIRCBA,this,"DUP-DELETE KEY CHANGE");
                        FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                        return(LCFALSE);
                    }
                }
            }
            {
                byte[] pptrempxs = new byte[256];
                

                if(fk1kyld[0].fk1sknum == 1)
                {
                    ByteBlock.Copy(pptrempxs , 0 , fm1record.Block , (fm1record.Offset + (int)fk1kyld[0].fk1reckd) , (int)fk1kyld[0].fk1reckl);
                }
                else
                {
                    ymoveky(fm1record , pptrempxs , 0);
                }

                uint dlcd = 0x10510000;
                uint dltl = 0x80000000;
                
                // Same choice as REWRITE: random access, an intervening command or a changed key
                // switch to deleting by key.
                if((((FWAvk)fm1fwa).fwxcmdnm != 'R')
                || (ByteBlock.Compare(((FWAvk)fm1fwa).fwkrksa , 0 , pptrempxs , 0 , (int)fk1kyld[0].fk1reckl) != 0)
                || (fm2acmod == 2))
                {
                    // The keyed erase looks up by fwkarg, so the record's prime key is copied
                    // there before the codes change.
                    if(fk1kyld[0].fk1sknum == 1)
                    {
                        ByteBlock.Copy(((FWAvk)fm1fwa).fwkarg , 0 , fm1record.Block , (fm1record.Offset + (int)fk1kyld[0].fk1reckd) , (int)fk1kyld[0].fk1reckl);
                    }
                    else
                    {
                        ymoveky(fm1record , ((FWAvk)fm1fwa).fwkarg , 0);
                    }
                    dlcd = 0x08510000;
                    dltl = 0x00000000;
                }

				int ilipoint = RecordFileCommon.IOerase(zaili.ILIRCBA, (FWAcom)fm1fwa, dlcd, dltl, 0);
				if(ilipoint != 0)
                {
                    yioerr(zaili , ilipoint);
                    return (LCFALSE);
                }
                fm1fwa.fwacmdnm = 'D';
                return(LCTRUE);
            }
        }
        /// <summary>
        /// DELETE is allowed only on an open, idle file in mode 2.
        /// </summary>
        private int ydlbelerr(ILI zaili)
        {
            if((fm1opnst & 0x08) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
                return(LCFALSE);
            }
            if((fm1opnst & 0x80) == 0x80)
            {
                if (fm1omode != 2)
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID OPEN MODE FOR REWRITE/DELETE");
                    fm1insch = "OPEN-MODE ";
                    return(LCFALSE);
                }
            }
            else
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID OPEN MODE FOR REWRITE/DELETE");
                fm1insch = "NOT-OPENED";
                return(LCFALSE);
            }
            return(LCTRUE);
        }

        /// <summary>
        /// START positions the file for sequential reading. The guard allows modes 1 and 2 with
        /// sequential or dynamic access only. A file that was never created goes to ystinunc. On
        /// success the command letter becomes 'S'.
        /// </summary>
        public override int JMP5STRT( ILI zaili)
        {
            fm1sttu1 = 0x00;
            fm1sttu2 = 0x00;
            fm1intfs = 0x00;
            fm1insch = null;
            fm1excep = null;
            if(ystbelerr(zaili) != 0)
            {
                FileCommon.JMP5IOER(zaili,IOCKYTL,this);
                return(LCFALSE);
            }
            ((FWAvk)fm1fwa).fwxcmdnm = fm1fwa.fwacmdnm;
            fm1fwa.fwacmdnm = 'E';
            if((((FWAvk)fm1fwa).fwxsttus & 0x0800) != 0
            && fm2acmod != 2)
            {
                return(ystinunc(zaili));
            }
            return(ystinsq(zaili));
        }

        /// <summary>
        /// Builds the search key for key number fm1stprm[3] with length fm1stprm[2]. It picks the
        /// comparison from bits 0x70 of fm1stprm[1] and calls IOpoint. On success it saves the key,
        /// the direction and a defined position for the next sequential READ.
        /// </summary>
        private int ystinsq( ILI zaili)
        {
            // Holds the first fm1stprm[2] bytes of the search key for the prefix check after
            // IOpoint.
            byte[] pptrempxs = new byte[256];
            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x8000);

            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x4000);

            // Any earlier at-end condition and position are dropped before the new positioning.
            fm1fwa.fwasttus = (byte)(fm1fwa.fwasttus & ~0x20);

            ((FWAvk)fm1fwa).fwkkeyno = fm1stprm[3];
            // A one-segment key copies only fm1stprm[2] bytes and records the full length. A key
            // with several segments is joined in full and records fm1stprm[2], the length used for
            // comparison.
            if(fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1sknum == 1)
            {
                ByteBlock.Copy(((FWAvk)fm1fwa).fwkarg,0,fm1record.Block,fm1record.Offset + (int)fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1reckd,(int)fm1stprm[2]);
                ((FWAvk)fm1fwa).fwkskyln = fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1reckl;
            }
            else
            {
                ymoveky(fm1record , ((FWAvk)fm1fwa).fwkarg , ((FWAvk)fm1fwa).fwkkeyno);
                ((FWAvk)fm1fwa).fwkskyln = fm1stprm[2];
            }

            // When fm1coflg is 0x20 and the length is shorter than the key, the prefix is saved,
            // so a match can later be required to start with those exact bytes.
            if((fm1coflg == 0x20)
            && (fm1stprm[2] != fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1reckl))
            {
                ByteBlock.Copy(pptrempxs, 0 , ((FWAvk)fm1fwa).fwkarg,0,(int)fm1stprm[2]);
            }
            uint stcd = 0;
            uint sttl = 0;
            // When bits 0x70 are zero, the comparison defaults to one code, or to another for a
            // short key with fm1coflg 0x20. The values 0x20, 0x40, 0x70 and 0x60 each map to their
            // own pair. Any other value leaves both words zero before the bits below are ORed in.
            if((fm1stprm[1] & 0x70) == 0)
            {
                if(fm1coflg == 0x20)
                {
                    if(fm1stprm[2] != fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1reckl)
                    {
                        stcd = 0x10080000;
                        sttl = 0x00000000;
                    }
                    else
                    {
                        stcd = 0x10100000;
                        sttl = 0x00000000;
                    }
                }
                else
                {
                    stcd = 0x10100000;
                    sttl = 0x00000000;
                }
            }
            else
            {
                switch(fm1stprm[1] & 0x70)
                {
                case 0x20:
                    stcd = 0x10080000;
                    sttl = 0x00000000;
                    break;

                case 0x40:
                    stcd = 0x10000000;
                    sttl = 0x08000000;
                    break;

                case 0x70:
                    stcd = 0x10000000;
                    sttl = 0x04000000;
                    break;

                case 0x60:
                    stcd = 0x10000000;
                    sttl = 0x02000000;
                    break;
                }
            }
            // A full-length key adds 0x00040000 and a shorter one adds 0x00020000. Example: a
            // 10-byte key started with length 4 takes 0x00020000.
            if(fm1stprm[2] == fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1reckl)
            {
                stcd = stcd | 0x00040000;
            }
            else
            {
                stcd = stcd | 0x00020000;
            }
            // Input mode or an alternate key adds 0x00800000; otherwise 0x00400000 is added.
            if((fm1omode == 1)
            || (((FWAvk)fm1fwa).fwkkeyno > 0))
            {
                stcd = stcd | 0x00800000;
            }
            else
            {
                stcd = stcd | 0x00400000;
            }
            // Bit 0x04 of fm1stprm[1] asks for reverse order here and is stored as "RVSD" after
            // success. READ later uses it to pick its direction bit, and REWRITE and WRITE use it
            // to apply key rules.
            if((fm1stprm[1] & 0x04) != 0)
            {
                stcd = stcd | 0x00002000;
            }
            if((fm1stprm[1] & 0x02) != 0)
            {
                sttl = sttl | 0x00800000;
            }

            ((FWAvk)fm1fwa).fwksdbrv = null;
            ((FWAvk)fm1fwa).fwarplx[((FWAvk)fm1fwa).fwkkeyno].rxckeyle = ((FWAvk)fm1fwa).fwarplx[((FWAvk)fm1fwa).fwkkeyno].rxrkeyle  = fm1stprm[2];

            // The reply area for this key was given the comparison length on both of its length
            // fields just before this call.
            int ilipoint = RecordFileCommon.IOpoint(zaili.ILIRCBA, (FWAcom)fm1fwa, stcd, sttl, (int)((FWAvk)fm1fwa).fwkkeyno);
            // For the short-key equal case with fm1coflg 0x20, a record whose returned key does
            // not begin with the saved prefix is turned into 32516, which yioerr reports as "NO
            // RECORD FOUND". Example: prefix "AB" positioned on "AC..." fails.
            if(fm1coflg == 0x20
            && (fm1stprm[1] & 0x70) == 0
            && fm1stprm[2] != fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1reckl
            && ByteBlock.Compare(pptrempxs,0, ((FWAvk)fm1fwa).fwarplx[((FWAvk)fm1fwa).fwkkeyno].rxrarga,0,(int)fm1stprm[2]) != 0)
            {
                ilipoint = 32516;
            }
            if(ilipoint != 0)
            {
                yioerr(zaili , ilipoint);
                return (LCFALSE);
            }

            if((fm1stprm[1] & 0x04) != 0)
            {
                ((FWAvk)fm1fwa).fwksdbrv = "RVSD";
            }
            // For the prime key, fwkrksa is zeroed to full length and then filled with the first
            // fm1stprm[2] bytes of the search key.
            if(((FWAvk)fm1fwa).fwkkeyno == 0)
            {
                ByteBlock.Set(((FWAvk)fm1fwa).fwkrksa , 0 , (byte)0 , (int)fk1kyld[0].fk1reckl);
                ByteBlock.Copy(((FWAvk)fm1fwa).fwkrksa , ((FWAvk)fm1fwa).fwkarg , (int)fm1stprm[2]);
                ((FWAvk)fm1fwa).fwkskyln = fk1kyld[((FWAvk)fm1fwa).fwkkeyno].fk1reckl;
            }
            else
            {
                // For an alternate key, the search key is rebuilt from the record and the
                // saved-state marker becomes 'S'.
                ymoveky(fm1record , ((FWAvk)fm1fwa).fwkarg , ((FWAvk)fm1fwa).fwkkeyno);
                ((FWAvk)fm1fwa).fwkskyln = fm1stprm[2];
                ((FWAvk)fm1fwa).fwxsvstm = 'S';
            }

            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus | 0x8000);

            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus | 0x4000);
            // The position bits set just above let the next sequential or dynamic next READ run.
            fm1fwa.fwacmdnm = 'S';
            return(LCTRUE);
        }

        /// <summary>
        /// START on a never-created file: it clears the at-end and position bits, reports the
        /// error, and always fails.
        /// </summary>
        private int ystinunc( ILI zaili)
        {
            fm1fwa.fwasttus = (byte)(fm1fwa.fwasttus & ~0x20);

            ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus & ~0x8000);

            FileCommon.IOerror(zaili.ILIRCBA,this,"START AT UNOPENED VSAM");
            FileCommon.JMP5IOER(zaili,IOCKYTL,this);
            return(LCFALSE);
        }

        /// <summary>
        /// START needs an open, idle file in mode 1 or 2 with access mode 1 or 3. Either a wrong
        /// mode or a wrong access mode fails.
        /// </summary>
        private int ystbelerr( ILI zaili)
        {
            if((fm1opnst & 0x08) != 0)
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
                return(LCFALSE);
            }
            if((fm1opnst & 0x80) == 0x80)
            {
                // Read as (mode not 1 and not 2) or (access not 1 and not 3), because && binds
                // tighter than ||.
                if((fm1omode != 1)
                && (fm1omode != 2)
                || ((fm2acmod != 1)
                && (fm2acmod != 3)))
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID OPEN MODE FOR READ/START");
                    fm1insch = "OPEN-MODE ";
                    return(LCFALSE);
                }
            }
            else
            {
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID OPEN MODE FOR READ/START");
                fm1insch = "NOT-OPENED";
                return(LCFALSE);
            }
            return(LCTRUE);
        }

        #endregion
        /// <summary>
        /// Joins the segments of key zawkkyn, taken from the record zawkina, into zawkota in table
        /// order. Example: segments at offsets 10 (length 3) and 2 (length 4) fill bytes 0-2 from
        /// record bytes 10-12 and bytes 3-6 from record bytes 2-5. It always returns 0.
        /// </summary>
        private int ymoveky(COBOLData zawkina , byte[] zawkota , int zawkkyn)
        {
			int j;
			int index;
			IndexedFile.fk1skinf[] p0;
			p0 = fk1kyld[zawkkyn].fk1sklad;
			// index is 1-based, so index - 1 is the next free byte in zawkota.
			index = 1;
			for (j = 1; j <= fk1kyld[zawkkyn].fk1sknum; j++)
			{
				IndexedFile.fk1skinf k1s = p0[j - 1];
				// Offsets are relative to zawkina.Offset, the start of the record within its
				// block.
				ByteBlock.Copy(zawkota , index - 1, zawkina.Block , zawkina.Offset + (int)k1s.fk1skeyd, (int)k1s.fk1sklen);
				index = index + k1s.fk1sklen;
			}
			return 0;
		}
		/// <summary>
		/// Turns a nonzero I/O result into a message, updates the status bits some codes need, then
		/// calls JMP5IOER. It always returns LCFALSE, which lets callers end with a single return.
		/// </summary>
		private int yioerr(ILI zaili , int zartnval)
		{
		    // Every negative result is reported as a physical I/O error, without looking at the
		    // code.
		    if(zartnval < 0 )
		    {
		        FileCommon.IOerror(zaili.ILIRCBA , this , "PHYSICAL I/O ERROR");
                FileCommon.JMP5IOER(zaili , IOCKYTL , this);
                return(LCFALSE);
		    }

		    switch(zartnval)
		    {
		    case 32513 :
		        // 32513 counts as end of file only when fm1stprm[0] is 0x04 and bit 0x08 of
		        // fm1stprm[1] is clear. Then the at-end bit is set and blocks further sequential
		        // reads. Otherwise it is reported as no record found.
		        if(fm1stprm[0]==0x04
		        && (fm1stprm[1] & 0x08)==0)
		        {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"AT END CONDITION");
                    fm1fwa.fwasttus = (byte)(fm1fwa.fwasttus | 0x20);
		        }
                else
                {
                    FileCommon.IOerror(zaili.ILIRCBA,this,"NO RECORD FOUND");
                }
                break;
            case 32514:
                FileCommon.IOerror(zaili.ILIRCBA,this,"DUPLICATE KEY");
                break;
            case 32515:
                FileCommon.IOerror(zaili.ILIRCBA,this,"S-WRITE NO ASCENDING KEY");
                break;
            case 32516:
                FileCommon.IOerror(zaili.ILIRCBA,this,"NO RECORD FOUND");
                break;
            case 32517:
                FileCommon.IOerror(zaili.ILIRCBA,this,"EXCLUSIVE ERROR I/O");
                break;
            case 32518:
                FileCommon.IOerror(zaili.ILIRCBA,this,"NO SPACE");
                // Sets the no-space bit that the sequential and mode 4 writes test before any
                // further write. Code 32767 reports the same text without setting it.
                fm1fwa.fwasttus = (byte)(fm1fwa.fwasttus | 0x40);
                break;
            case 32767:
                FileCommon.IOerror(zaili.ILIRCBA,this,"NO SPACE");
                break;
            case 32519:
                FileCommon.IOerror(zaili.ILIRCBA,this,"S-REWRITE KEY CHANGE");
                break;
            case 32520:
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID RECLEN");
                break;
            case 32529:
                FileCommon.IOerror(zaili.ILIRCBA,this,"S-READ AT UNDEFINED CRP");
                break;
            case 32534:
                FileCommon.IOerror(zaili.ILIRCBA,this,"INVALID STATEMENT FOR READ ONLY FILE");
                break;
            case 32532:
                // Restores the position bit cleared before the read, so the same sequential READ
                // can be issued again after a lock conflict.
                FileCommon.IOerror(zaili.ILIRCBA,this,"RECORD IS LOCKED BY ANOTHER USER");
                ((FWAvk)fm1fwa).fwxsttus = (ushort)(((FWAvk)fm1fwa).fwxsttus | 0x8000);
                break;
            case 32533:
                FileCommon.IOerror(zaili.ILIRCBA,this,"PERMANENT ERROR AT I-O");
                break;
            case 32537:
                FileCommon.IOerror(zaili.ILIRCBA,this,"THREAD_SYNC ABANDONED I-O");
                break;
            case 32544:
                FileCommon.IOerror(zaili.ILIRCBA,this,"THREAD_SYNC TIMEOUT I-O");
                break;
            case 32545:
                FileCommon.IOerror(zaili.ILIRCBA,this,"THREAD_SYNC ERROR I-O");
                break;
			case 32546:
				FileCommon.IOerror(zaili.ILIRCBA, this, "START = WITH REVERSED FOT DUPLICATE KEY UNSUPPORT");
				break;
			case 32547:
				FileCommon.IOerror(zaili.ILIRCBA, this, "DELETE AFTER START WITH REVERSED(DUPLICATE) UNSUPPORT");
				break;
			case 32549:
				FileCommon.IOerror(zaili.ILIRCBA, this, "START GENERIC KEY UNSUPPORT");
				break;
			default:
                FileCommon.IOerror(zaili.ILIRCBA,this,"UNKNOWN I/O ERROR");
                break;
            }
            // Runs after every reported code, including unknown ones.
            FileCommon.JMP5IOER(zaili , IOCKYTL , this);
            return(LCFALSE);
		}
    }
}
