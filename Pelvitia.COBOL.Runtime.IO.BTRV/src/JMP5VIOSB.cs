using System;
using System.Text;
using System.Runtime.InteropServices;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.IO.RecordFile;

namespace Pelvitia.COBOL.Runtime.IO.FileSystem
{
    /// <summary>
    /// File handler that keeps sequential (ESDS) and indexed (KSDS) runtime files in the native
    /// record manager. Each base ACBX owns one Btrieve state object in a_sysflh, and alternate-key
    /// ACBXs reach it through axrbacbx.
    /// </summary>
    internal class JMP5VIOSB:JMP5VIOSC
    {
        /// <summary>
        /// Holds 0, not 1. It is passed as the key number in close and unlock calls, so changing it
        /// changes which key those calls use.
        /// </summary>
        private const int LCTRUE = 0 ;               /*   Non-Zero Value : TRUE    */
        /// <summary>
        /// Holds -1. Every method here returns it as its generic failure code.
        /// </summary>
        private const int LCFALSE = -1 ;             /*   Zero Value     : FALSE   */
        /// <summary>
        /// 768 / 3 = 256. This is the size of the file-name and key scratch buffers, so a file name
        /// must be at most 255 bytes to leave room for the terminating zero.
        /// </summary>
        private const int IOCKYTL = 768 ;            /*   Maximum file record length        */
        /// <summary>
        /// Key flag bits for the native key segment spec. They are written into zgbkyflg and
        /// compared bit by bit when matching key layouts.
        /// </summary>
        private const ushort ZCDUPKEY = 0x0001 ;     /*  0: no duplicate (default) 1: allow duplicate  */
        private const ushort ZCEXPKEY = 0x0100 ;     /*  1: extended key type (the segment's type byte applies)   */
        /// <summary>
        /// Set on every segment except the last one of a key. GetPosSeg and GetKeySegumentNumber
        /// rely on this to tell where one key ends and the next begins.
        /// </summary>
        private const ushort ZCSEGKEY = 0x0010 ;     /*  1: termination of split key   */
        private const ushort ZCMODKEY = 0x0002 ;     /*  1: modifiable keys    */
        private const byte ZCSGTRSP = 0x11 ;         /* 通番型 */
        private const byte ZCSTRING = 0x00 ;         /* 英数字型の場合 */
        private const byte ZCNUMRC = 0x08 ;          /* 数字文字型,拡張数字文字型の場合 */
        private const byte ZCINTEGR = 0x01 ;         /* 整数型の場合 */
        private const byte ZCUNSBIN = 0x0E ;         /* 符号無２進数型の場合 */
        private const byte ZCFLOAT = 0x02 ;          /* 浮動小数型の場合 */
        private const byte ZCDECIML = 0x05 ;         /* パック１０進型，符号なしパック１０進型の場合 */
        private const byte ZCVARLEN = 0x01 ;         /* 可変長COBOLファイル */
        private const int EBFLINUSE = 0x0055 ;       /* 同時ファイルオープンのためオープンが拒否された      85 */
        private const int EBMODE = 0x0058 ;          /* 入出力モードと指定されたオープンモ－ドが違う        88 */
        private const int EBADF = 0x0009 ;           /* ファイルが排他オープン中         9 */
        private const int ENOTOPEN = 0x0065 ;        /* ファイルがｵｰﾌﾟﾝされていない      101 */
        private const int EBNOFILE = 0x000C ;        /* ファイルが存在しない         12 */
        private const int EBRECLEN = 0x001C ;        /* 指定した実レコード長が一致しない     28 */
        private const int EEXIST = 0x0011 ;          /* 既に同名ファイル存在         17 */
        private const int EBEOF = 0x0009 ;           /* ＥＤFILE ＦＯＵＮＤ  シーケンシャル専用       9 */
        private const int EBDUPKEY = 0x0005 ;        /* ダプリケートキー入力。(ＨＭＫＢＴＲ／ＬＥＯＮ)専用使用   5 */
        private const int EBNOKEY = 0x0004 ;         /* マッチするキーなし、ＢＤＭＨＬＴＬ  4 */
        private const int EBRCINUSE = 0x0054 ;       /* レコードの使用中              84 */
        private const int EBDSKFULL = 0x0012 ;       /* ディスクスペースが足りない       18 */
        private const int EBPREIMAG = 0x000F ;       /* ファイルイメージのみが存在       15 */
        private const int EBPREOPN = 0x000E ;        /* ファイルオープンのみが存在       14 */
        private const int ENOSPC = 0x001C ;          /*  No space left on device            28 */
        private const int EFBIG = 0x001B ;           /*  File too large                     27 */
        private const int ELOCKED = 0x006B ;         /*  File/record locked                 107 */
        private const int ESHRTREC = 0x0016 ;        /* No transaction active       22   */
        /// <summary>
        /// Open mode byte for the native open call. -4 is used for exclusive opens, 0 for normal
        /// opens.
        /// </summary>
        private const short ZCBOPEXC = -4 ;          /* 排他オープン                       */
        private const short ZCBOPNML = 0 ;           /* 通常オープン                       */
        /// <summary>
        /// yopnsys treats this create status the same as 0 and goes on to open the file.
        /// </summary>
        private const short EBCRTIOER = 0x0019 ;     /* 作成モードでオープンしたが、ポスト可能ファイルで、予約マニュアルに「発生しない」と記載のあるエラー       25 */
        private const short ZCBMINLN = 4 ;
        /// <summary>
        /// Upper bound on the key segment entries held per file. It sizes FileKeyNum, FileKeySeg
        /// and the status buffers.
        /// </summary>
        private const short ZCBMXSEG = 2046 ;             /* The number of segments of a key   */

        /// <summary>
        /// Pairs of (source attribute, internal attribute). The row index plus one gives the
        /// organisation code in ZCTATRIBi: 1 = ESDS, 2 = RRDS, 3 = KSDS.
        /// </summary>
        private static readonly string[,] ZCTATRIB = {{"ESDS", "ESDS"}
                                      ,{"RRDS", "RRDS"}
                                      ,{"KSDS", "KSDS"}};

        private static readonly byte[] ZCTATRIBi = {1,
                                        2,
                                        3};

        /// <summary>
        /// Runs after an open that found no file. A status of 16 means this ACBX was already marked
        /// as created by yopnsys, so the error is set to 32517. Otherwise, if the create-allowed
        /// bit is set, 16 is added to mark the next open as a create.
        /// </summary>
        public override int override_open_after_NOENTRY(ACBX zsacbxa)
        {
            int zcsyscd = 0;
            if (zsacbxa.axcacbxs == 16)
            {
                zsacbxa.axcerror = 32517;
                return zcsyscd;
            }

            if (((zsacbxa.axrmacex & 0x08000000)
                  == 0x08000000 ))
            {
                zsacbxa.axcacbxs += 16;
            }

            return zcsyscd;
        }

        /// <summary>
        /// Puts the last native status, as four hex digits, into the message field. For example,
        /// status 46 becomes "ERFLD=002E". Alternate-key ACBXs report the status of their base
        /// file.
        /// </summary>
        public override int override_zcseterr(RCB zarcb,
                                      FMB1cm zafmb1ref,
                                      ACBX zsacbxa)
        {
            Btrieve t;
            if (zsacbxa.axrbacbx == null)
            {
                t = (Btrieve)zsacbxa.a_sysflh;
            }
            else
            {
                t = (Btrieve)zsacbxa.axrbacbx.a_sysflh;
            }

            zafmb1ref.fm1insch = "ERFLD=" + t.zsbretrn.ToString("X4");

            return 2;
        }

        /// <summary>
        /// Same as override_zcseterr but with the "FDBK=" prefix and return code 4.
        /// </summary>
        public override int override_zcsetfdb(RCB zarcb,
                                      FMB1cm zafmb1ref,
                                      ACBX zsacbxa)
        {
            Btrieve t;
            if (zsacbxa.axrbacbx == null)
            {
                t = (Btrieve)(zsacbxa.a_sysflh);
            }
            else
            {
                t = (Btrieve)(zsacbxa.axrbacbx.a_sysflh);
            }
            zafmb1ref.fm1insch = "FDBK=" + t.zsbretrn.ToString("X4");
            return 4;
        }

        /// <summary>
        /// Only a base ACBX closes the native file. An alternate-key ACBX copies the base error
        /// instead. Either way, a result of 0 or more clears the error, so a close on an alternate
        /// ACBX always clears it.
        /// </summary>
        public override int override_zcclsunt(RCB zarcba,
                                      ACBX zsacbxa)
        {
            int zcsyscd = 0;
            if (zsacbxa.axrbacbx == null)
            {
                zcsyscd = yclssys(zarcba, zsacbxa, zarcba.RCBWPCBA);
            }
            else
            {
                zsacbxa.axcerror = zsacbxa.axrbacbx.axcerror;
            }
            if ((zcsyscd) >= (0))
            {
                zsacbxa.axcerror = 0;
            }
            return zcsyscd;
        }

        /// <summary>
        /// Releases record locks through the native unlock operation. Key number -2 is passed when
        /// the top three access bits equal 0x80000000, and 0 otherwise.
        /// </summary>
        public override int override_zcunlock(RCB zarcba,
                                      ACBX zsacbxa)
        {
            Btrieve t;
            if (zsacbxa.axrbacbx == null)
            {
                t = (Btrieve)(zsacbxa.a_sysflh);
            }
            else
            {
                t = (Btrieve)zsacbxa.axrbacbx.a_sysflh;
            }

            if ((zsacbxa.axrmacex & 0xE0000000)
                                  == 0x80000000 )
            {
                t.zsbkeynm = -2 ;
            }
            else
            {
                t.zsbkeynm = LCTRUE;
            }

            t.zsoperation = BTROPS.B_UNLOCK;
            byte[] key = new byte[1];
            byte[] fileName = new byte[255];
            short dataLength = 0;
            // Each buffer handed to the native call is pinned so the collector cannot move it
            // while native code holds its address. Each one is released in the finally block, even
            // if the call throws.
            GCHandle dsb = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
            GCHandle kbh = GCHandle.Alloc(key, GCHandleType.Pinned);
            GCHandle fnh = GCHandle.Alloc(fileName, GCHandleType.Pinned);
            IntPtr dsbh, kbhh, flh;

            try {
                dsbh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                kbhh = Marshal.UnsafeAddrOfPinnedArrayElement(key, 0);
                flh = Marshal.UnsafeAddrOfPinnedArrayElement(fileName, 0);
                t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbh, kbhh, ref dataLength, flh, (byte)0, (sbyte) t.zsbkeynm);
            } finally { 
                if(dsb.IsAllocated)
                    dsb.Free();
                if(kbh.IsAllocated)
                    kbh.Free();
                if(fnh.IsAllocated)
                    fnh.Free();
            }

            return 0;
        }

        /// <summary>
        /// Builds the per-file native state and the key segment specs for one ACBX. The base ACBX
        /// of an indexed file must run first, because alternate-key ACBXs append their segments to
        /// the base's buffer through axrbacbx.
        /// </summary>
        public override int ygenacb(RCB zarcba, ACBX zaacbxa)
        {
            int i = 0;
            int e;
            int zcsyscd = 0;
            zcsyscd = 0;

            zaacbxa.a_rectyp = 0;
            zaacbxa.a_kydup = 0;
            zaacbxa.a_kyrkp = 0;
            zaacbxa.a_kylen = 0;
            zaacbxa.a_kytyp = 0;
            zaacbxa.a_lrecl = 0;
            zaacbxa.a_recln = 0;
            zaacbxa.a_bufsz = 0;
            zaacbxa.a_syscl = (byte)0;

            // If axratrb matches none of the three names, axrorgcd is left unchanged and the
            // switch below takes the indexed (default) branch.
            for (i = 0;
                 i <= 2;
                 i++)
            {
                if ((zaacbxa.axratrb == ZCTATRIB[i, 0]))
                {
                    zaacbxa.axcatrb = ZCTATRIB[i, 1];
                    zaacbxa.axrorgcd = ZCTATRIBi[i];
                    zaacbxa.axcorgcd = zaacbxa.axrorgcd;
                    break ;
                }
            }

            Btrieve t;
            switch ((int)zaacbxa.axrorgcd)
            {
                case 1:  /* ESDS */

                    zaacbxa.a_sysflh = t = new Btrieve();
                    t.zg_bixsp.zgbixnum = 0;
                    // The 16-byte native block is the file spec header only. An ESDS file has no
                    // key segments.
                    t.zg_bixsp_ptr = Marshal.AllocCoTaskMem(16);
                    break;

                case 2:         /* RRDS */
                    break;

                default:  /* 索引ファイル */
                    if (zaacbxa.axrbacbx == null)
                    {
                        zaacbxa.a_sysflh = t = new Btrieve();
                        t.zgbkycnt = 0;
                        int k;
                        short j;
                        short keyLength = 0;

                        // The loop bound includes fk2altkn, so this totals the segments of the
                        // primary key plus every alternate key. For example, keys of 2, 1 and 3
                        // segments give 6, and the native block becomes 16 + 16*6 = 112 bytes.
                        for (j = 0; j <= ((IndexedFile)zaacbxa.axrfmba).fk2altkn; j++)
                        {
                            keyLength += ((IndexedFile)zaacbxa.axrfmba).fk1kyld[j].fk1sknum;
                        }

                        t.zg_bixsp_ptr = Marshal.AllocCoTaskMem(16 + (16 * keyLength));
                        t.zg_bixsp.zgbkybuf = new ZGBKYSPC[keyLength];
                        for (k = 0; k < keyLength; k++)
                            t.zg_bixsp.zgbkybuf[k] = new ZGBKYSPC();
                    }
                    else
                    {
                        t = (Btrieve)zaacbxa.axrbacbx.a_sysflh;
                    }

                    // zgbkycnt is not reset for alternate ACBXs, so each key's segments land right
                    // after the previous key's. The order in which ygenacb is called per key
                    // therefore fixes the segment order in the file spec.
                    for (e = 1; (e <= zaacbxa.axrkyinf.fk1sknum); t.zgbkycnt++, e++)
                    {
                        t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkyflg = 0;
                        if ((zaacbxa.axrkyinf.fk1flag == 128))
                        {
                            t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkyflg = ZCDUPKEY;
                        }

                        // Every segment is an extended-type segment, so the type set below
                        // applies; the keys stay ascending.
                        t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkyflg |= ZCEXPKEY;
                        if ((e != zaacbxa.axrkyinf.fk1sknum))
                        {
                            // Every segment but the last carries the continuation flag, so a
                            // 3-segment key gets it on segments 1 and 2 only.
                            t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkyflg |= ZCSEGKEY;
                        }

                        if ((zaacbxa.axrbacbx != null))
                        {
                            // Only segments of alternate-key ACBXs are marked modifiable. Primary
                            // key segments never are.
                            t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkyflg |= ZCMODKEY;
                        }

                        // The source offset is 0-based and the native position is 1-based. For
                        // example, a segment at byte offset 10 is stored as position 11.
                        t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkypos =
                        (Convert.ToUInt16(
                             (zaacbxa.axrkyinf.fk1sklad[e - 1].fk1skeyd 
                            + 1)));
                        t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkylen =
                        ((zaacbxa.axrkyinf.fk1sklad[e - 1].fk1sklen));

                        switch ((zaacbxa.axrkyinf.fk1sklad[e - 1].fk1skatb))
                        {
                            case 0x0C:
                                if ((zaacbxa.axrkyinf.fk1sklad[e - 1].fk1skflg
                                      == 160))
                                {
                                    t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkytp = ZCSGTRSP;
                                }
                                else
                                {
                                    if (((zaacbxa.axrkyinf.fk1sklad[e - 1].fk1skflg == 0) 
                                        || (zaacbxa.axrkyinf.fk1sklad[e - 1].fk1skflg == 224)))
                                    {
                                        t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkytp = ZCSTRING;
                                    }
                                    else
                                    {
                                        t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkytp = ZCNUMRC;
                                    }
                                }

                                // Inside the switch, continue goes to the next pass of the for
                                // loop, so zgbkycnt and e are still advanced for every segment.
                                continue ;
                            case 0x02:
                                if ((zaacbxa.axrkyinf.fk1sklad[e - 1].fk1skflg
                                      == 128))
                                {
                                    t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkytp = ZCINTEGR;
                                }
                                else
                                {
                                    // Holds the value 14 (EBPREOPN), which is stored here as the
                                    // segment type byte.
                                    t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkytp = EBPREOPN;
                                }

                                continue ;
                            case 0x01:
                                if ((zaacbxa.axrkyinf.fk1sklad[e - 1].fk1skflg
                                      == 128))
                                {
                                    t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkytp = ZCINTEGR;
                                }
                                else
                                {
                                    t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkytp = EBPREOPN;
                                }

                                continue ;
                            case 0x08:
                                t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkytp = ZCDECIML;
                                continue ;
                            case 0x1C:
                                t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkytp = ZCFLOAT;
                                continue ;
                            default:
                                t.zg_bixsp.zgbkybuf[t.zgbkycnt].zgbkytp = ZCSTRING;
                                continue ;
                        }
                    }

                    break ;
            }
            return zcsyscd;
        }

        /// <summary>
        /// Sizes the key argument buffer from rxrkeyle. Every later key move and native call uses
        /// rxrarga.Length as the key length, so it must match the key being used.
        /// </summary>
        public override int ygenrpl(RCB zarcba, RPLX zarplxa)
        {
            zarplxa.r_bufad = (IntPtr)(0);
            zarplxa.r_bufln = 0;
            zarplxa.r_areasz = 0;
            zarplxa.rxrarga = new byte[zarplxa.rxrkeyle];
            return 0 ;
        }
        /// <summary>
        /// Reads the native file statistics into a temporary buffer and answers one of three
        /// questions: 1 = record type, 2 = maximum record length, 5 = current record length.
        /// </summary>
        public override int yshwfile(int zafunccd,
                             RCB zarcba, 
                             ACBX zaacbxa)
        {
            byte[] keyB = new byte[IOCKYTL/3];
            Btrieve t;
            if (zaacbxa.axrbacbx == null)
            {
                t = (Btrieve)(zaacbxa.a_sysflh);
            }
            else
            {
                t = (Btrieve)zaacbxa.axrbacbx.a_sysflh;
            }

            // Status bits 192 equal to 128 mark a state where file details may not be asked for,
            // so the error is logged first. Execution still continues.
            if ((zaacbxa.axcacbxs & 192)
                        == 128)
            {
                ylogerr(21, zarcba, zaacbxa);
            }
            ZGBIXFSP statbufsp = new ZGBIXFSP();
            statbufsp.zgbkybuf = new ZGBKYSPC[ZCBMXSEG];
            int i;
            for(i = 0; i < statbufsp.zgbkybuf.Length; i++ )
            {
                statbufsp.zgbkybuf[i] = new ZGBKYSPC();
            }

            // 256*128 - 16 = 32752 bytes. This is large enough for the header plus up to 2046
            // 16-byte segment entries.
            IntPtr zg_bixsp_ptr2 = Marshal.AllocCoTaskMem(((256 * 128) - 16));
            t.zsbretrn = 0;
            t.zsbdatln = ((short)(0)) ;
            t.zsbdatln = Convert.ToInt16((256 * 128) - 16);
            GCHandle dsb = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
            GCHandle kbh = GCHandle.Alloc(keyB, GCHandleType.Pinned);
            IntPtr dsbh, kbhh;

            try {
                dsbh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                kbhh = Marshal.UnsafeAddrOfPinnedArrayElement(keyB, 0);
                // Value 15 is used here as the native operation number.
                t.zsbretrn = BtrCall.BTRCALL(EBPREIMAG, dsbh, zg_bixsp_ptr2, ref t.zsbdatln, kbhh, (byte)255, (sbyte) 0);
            } finally {
                if(dsb.IsAllocated)
                    dsb.Free();
                if(kbh.IsAllocated)
                    kbh.Free();
            }

            // The buffer is parsed before the status is checked, so on failure statbufsp holds
            // whatever the native call left in memory.
            statbufsp.PtrToClass(zg_bixsp_ptr2);
            Marshal.FreeCoTaskMem(zg_bixsp_ptr2);

            if (t.zsbretrn != 0)
            {
                ycbmerr(35, zarcba, zaacbxa);
            }

            /* FILE INFORMATION */
            switch (zafunccd)
            {
                case 2:  /* Get maximum record length of the file */
                    // Flag bit 0x0001 marks a variable-length file. For such files the maximum
                    // length comes from the file definition rather than from the native record
                    // length.
                    if ((statbufsp.zgbflag & 0x0001) == 0x0001)
                    {
                        zaacbxa.axcsarea = zaacbxa.axrfmba.fm2maxrl;
                    }
                    else
                    {
                        zaacbxa.axcsarea = statbufsp.zgbrecln;
                    }

                    break;

                case 1:  /* Get record type of the file */
                    if ((statbufsp.zgbflag & 0x0001) == 0x0001)
                    {
                        zaacbxa.a_rectyp = (byte)1 ;
                    }
                    else
                    {
                        zaacbxa.a_rectyp = (byte)0 ;
                    }    
                    zaacbxa.axcsarea = zaacbxa.a_rectyp;
                    break;

                case 5:  /* Get current record length of the file */
                    zaacbxa.axcsarea = zaacbxa.axrrplxa.r_areasz;
                    break;
            }

            return 0;
        }
        /// <summary>
        /// Returns one key attribute set by yopnsys: 1 = offset, 2 = length, 3 = type (always 0
        /// here), 4 = duplicates allowed.
        /// </summary>
        public override int yshwkey(int zafunccd,
                            RCB zarcba, 
                            ACBX zaacbxa)
        {
            if ((zaacbxa.axcorgcd == 0)
             || ((zaacbxa.axcacbxs & 192)
                  == 128))
            {
                ylogerr(22, zarcba, zaacbxa);
            }

            switch ((zafunccd))
            {
                case 1:  /* キーの位置を指定する */
                    zaacbxa.axcsarea = zaacbxa.a_kyrkp;
                    break;
                case 2:  /* キーの長さを指定する */
                    zaacbxa.axcsarea = zaacbxa.a_kylen;
                    break;
                case 3:  /* キーのデータタイプを指定する */
                    zaacbxa.axcsarea = zaacbxa.a_kytyp;
                    break;
                case 4:  /* キーが重複するかどうかを指定する */
                    zaacbxa.axcsarea = zaacbxa.a_kydup;
                    break;
            }

            return 0;
        }
        /// <summary>
        /// Maps open and close status codes to runtime error codes. Codes not listed stay as they
        /// are. ENOTOPEN is mapped only for alternate-key ACBXs.
        /// </summary>
        public override int yshwocer(RCB zarcba,
                            ACBX zaacbxa,
                            PCB zapcba)
        {
            switch (zaacbxa.axcerror)
            {
                case EBFLINUSE:  /* 85 */
                    zaacbxa.axcerror = 32537;
                    break;

                case EBMODE:  /* 88 */
                    zaacbxa.axcerror = 32537;
                    break;

                // Value 9 here means an exclusive-open conflict. yshwioer handles the same value 9
                // as EBEOF, so the meaning depends on which mapper is called.
                case EBADF:  /* 9 */
                    zaacbxa.axcerror = 32515;
                    break;

                case ENOTOPEN:  /* 101 */
                    if ((zaacbxa.axrbacbx != null))
                    {
                        zaacbxa.axcerror = 32513;
                    }

                    break;

                case EBNOFILE:  /* 12 */
                    zaacbxa.axcerror = 32516;
                    break;

                case EEXIST:  /* 17 */
                    zaacbxa.axcerror = 32518;
                    break;

                case ENOSPC:  /* 28 */
                    zaacbxa.axcerror = 32520;
                    break;
            }

            return 0;
        }
        /// <summary>
        /// Maps record I/O status codes to runtime error codes in rxciortn, then copies the result
        /// into rxcsarea. For an alternate ACBX it also copies the result into the base RPL.
        /// Callers read the final code from rxcsarea.
        /// </summary>
        public override int yshwioer(RCB zarcba,
                            RPLX zarplxa)
        {
            switch ((zarplxa.rxciortn))
            {
                case ESHRTREC:  /* 22 */
                    zarplxa.rxciortn = 32520;
                    break;

                case EBEOF:  /* 9 */
                    // The meaning of status 9 depends on the last operation class. 80 (position)
                    // gives 32516, any class without bit 32 gives 32513, and write or rewrite
                    // gives 32518.
                    if ((((zarplxa.rxrsyscl) & 80)
                          == 80))
                    {
                        zarplxa.rxciortn = 32516;
                    }
                    else if (((zarplxa.rxrsyscl & 32) != 32 ))
                    {
                        zarplxa.rxciortn = 32513;
                    }
                    else
                    {
                        zarplxa.rxciortn = 32518;
                    }

                    break;

                case EBDUPKEY:  /* 5 */
                    // A duplicate key on an ESDS file is left unmapped.
                    if ((String.Compare(zarplxa.rxracbxa.axratrb , "ESDS") != 0 ))
                    {
                        zarplxa.rxciortn = 32514;
                    }
                    break;

                case EBNOKEY:  /* 4 */
                    zarplxa.rxciortn = 32516;
                    break;

                case EBRCINUSE:  /* 84 */
                    zarplxa.rxciortn = 32532;
                    break;

                case EBDSKFULL:  /* 18 */
                    zarplxa.rxciortn = 32518;
                    break;

                case EBPREIMAG:  /* 15 */
                    zarplxa.rxciortn = 32518;
                    break;

                case EBPREOPN:  /* 14 */
                    zarplxa.rxciortn = 32518;
                    break;
            }


            // The second switch runs on the result of the first. Only codes the first switch did
            // not map can match here, because the mapped codes are all above 32000.
            switch ((zarplxa.rxciortn))
            {
                case ENOSPC:  /* 28 */
                    zarplxa.rxciortn = 32518;
                    break;

                case EFBIG:  /* 27 */
                    zarplxa.rxciortn = 32518;
                    break;

                case ELOCKED:  /* 107 */
                    zarplxa.rxciortn = 32517;
                    break;
            }

            zarplxa.rxcsarea = zarplxa.rxciortn;
            if ((zarplxa.rxracbxa.axrbacbx != null))
            {
                zarplxa.rxracbxa.axrbacbx.axrrplxa.rxcsarea = zarplxa.rxciortn;
            }

            return 0;
        }

        /// <summary>
        /// Opens the file, or creates it first when allowed, then checks that the native key layout
        /// matches the runtime key definitions. Returns 0, or LCFALSE with axcerror set.
        /// </summary>
        public override int yopnsys(RCB zarcba, ACBX zaacbxa)
        {
            Btrieve t;
            int zcsyscd = 0;

            byte[] key0 = new byte[1];
            byte[] argm = new byte[150];
            byte[] keyB = new byte[255];
            short s1 = (150);

            try {
                GCHandle key0h = GCHandle.Alloc(key0, GCHandleType.Pinned);
                GCHandle argmh = GCHandle.Alloc(argm, GCHandleType.Pinned);
                GCHandle keyBh = GCHandle.Alloc(keyB, GCHandleType.Pinned);
                try {
                    IntPtr key0hh = Marshal.UnsafeAddrOfPinnedArrayElement(key0, 0);
                    IntPtr argmhh = Marshal.UnsafeAddrOfPinnedArrayElement(argm, 0);
                    IntPtr keyBhh = Marshal.UnsafeAddrOfPinnedArrayElement(keyB, 0);
                    // Value 26 is used here as the native operation number. Any exception from
                    // loading or calling the native library leads to error 32561, and no open is
                    // attempted.
                    BtrCall.BTRCALL(26, key0hh, argmhh, ref s1, keyBhh, (byte)0, (sbyte) 0);
                } finally {
                    if(key0h.IsAllocated)
                        key0h.Free();
                    if(argmh.IsAllocated)
                        argmh.Free();
                    if(keyBh.IsAllocated)
                        keyBh.Free();
                }
            } catch {
                zaacbxa.axcerror = 32561;
                zcsyscd = LCFALSE;
                return zcsyscd;
            }

            short b = ZCBOPNML;
            // Takes bits 24-25 of the open flags down to 0x100 or 0x200. For example, 0x01000000
            // >> 16 = 0x100.
            uint u = ((uint)(zaacbxa.axrmacrf & 0x03000000)) >> 16;
             if ((u == 0x100))
             {
                    b = ZCBOPEXC ;

                    if ((zaacbxa.axrmacrf & 0x08)
                                        == 0x08 )
                    {
                        if (((zaacbxa.axrmacex & 0x08000000)
                              == 0x08000000) )
                        {
                            zaacbxa.axcacbxs = 16;
                        }
                    }
             }

            t = (Btrieve)zaacbxa.a_sysflh;

            // Sets the final open mode. Bit 0x8000 forces an exclusive open. Otherwise the top
            // three bits of axrmacex together with the 0x100 or 0x200 value pick normal or
            // exclusive, and this overrides the choice made above.
            if (((zaacbxa.axrmacex & 0x8000) == 0x8000))
            {
                b = ZCBOPEXC;
            }
            else
            {
                u = (zaacbxa.axrmacex & 0xE0000000);

                if ((u == 0x20000000))
                {
                    b = ZCBOPEXC ;
                }
                else if ((u == 0x40000000) || (u == 0x80000000))
                {
                    u = ((zaacbxa.axrmacrf & 0x03000000)
                          >> 16);
                    if ((u == 0x100))
                    {
                        if (((zaacbxa.axrmacex & 0x04000000)
                              == 0x04000000) )
                        {
                            b = ZCBOPNML;
                        }
                        else
                        {
                            b = ZCBOPEXC ;
                        }
                    }
                    else
                    {
                        b = ZCBOPNML;
                    }
                }
                else
                {
                    u = ((zaacbxa.axrmacrf & 0x03000000)
                          >> 16);
                    if ((u == 0x200))
                    {
                        b = ZCBOPNML;
                    }
                    else
                    {
                        b = ZCBOPEXC;
                    }
                }
            }

            t.IsAlreadyCreateOpened = false;
            // The native page size used when creating files: 4096 bytes.
            t.zg_bixsp.zgbpgsiz = (256 * 16);  /* 4096 */
            if ((string.Compare(zaacbxa.axcatrb, "KSDS") == 0))
            {
                // A KSDS file declares one native index per key, primary plus alternates. For
                // example, 2 alternates give 3.
                t.zg_bixsp.zgbixnum = (Convert.ToByte((zaacbxa.axraltkn
                                                         + 1)));
            }
            else
            {
                t.zg_bixsp.zgbixnum = 0;
            }

            // Bit 0x00800000 clear means fixed length. In that case the logical record length is
            // the native record length.
            if ((((zaacbxa.axrmacex & 0x00800000)
                  == 0) ))
            {
                t.zg_bixsp.zgbflag = 0;
                t.zg_bixsp.zgbrecln =
                Convert.ToInt16((zaacbxa.axrlrecl));
            }
            else
            {
                t.zg_bixsp.zgbflag = ( 0x0001);
                if ((zaacbxa.axcatrb.CompareTo("KSDS") == 0))
                {
                    // For variable-length KSDS files, the fixed part must cover every key. Its
                    // length is the furthest key end: segment offset plus segment length,
                    // maximised over all segments. A key at offset 20 with length 8 needs 28
                    // bytes.
                    short maxKeyLength = 0;
                    short length = 0;
                    for(short i = 1; i <= (((IndexedFile)zaacbxa.axrfmba).fk2altkn + 1); i++) {
                        for(short j = 1; j <= ((IndexedFile)zaacbxa.axrfmba).fk1kyld[i - 1].fk1sknum; j++) {
                            length = (short)(((IndexedFile)zaacbxa.axrfmba).fk1kyld[i - 1].fk1sklad[j - 1].fk1skeyd
                                    + ((IndexedFile)zaacbxa.axrfmba).fk1kyld[i - 1].fk1sklad[j - 1].fk1sklen);
                            if (maxKeyLength <= length) {
                                maxKeyLength = length;
                            }
                        }
                    }

                    zaacbxa.axrminln = maxKeyLength;
                    t.zg_bixsp.zgbrecln = Convert.ToInt16((zaacbxa.axrminln));
                }
                else
                {
                    // A variable-length ESDS file has no keys, so it uses a fixed part of 4 bytes.
                    t.zg_bixsp.zgbrecln = 4;
                }
            }

            t.zg_bixsp.zgbpalpn = 0;
            zaacbxa.axcerror = 0;
            zaacbxa.axcpherr = 0;
            // Clears the position block before an open. Reusing the block of a closed handle would
            // pass stale state to the open call.
            ByteBlock.Set(t.zgbpsblk, 0, (byte)0, t.zgbpsblk.Length);
            byte[] flda = new byte[IOCKYTL/3];

            int lngth;

            for (lngth = 0; (lngth < zaacbxa.axcflnml); lngth++)
            {
                flda[lngth] = zaacbxa.a_flnm[lngth];
            }

            // The file name is passed zero-terminated in a 256-byte buffer. axcflnml must be below
            // 256, or this index goes out of range.
            flda[zaacbxa.axcflnml] = 0;

            // Status bits 48 clear means a plain open. The create path below runs only when the
            // open reports no file (12) and the create-allowed bit is set.
            if ((zaacbxa.axcacbxs & 48) 
                    == 0 )
            {
                byte[] stat = new byte[1];
                stat[0] = 0;
                t.zsbdatln = 0;
                t.zsoperation = BTROPS.B_OPEN;

                GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                GCHandle dbuffh = GCHandle.Alloc(stat, GCHandleType.Pinned);
                GCHandle flh = GCHandle.Alloc(flda, GCHandleType.Pinned);
                IntPtr dsbhh, dbuffhh, flhh;

                try {
                    dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                    dbuffhh = Marshal.UnsafeAddrOfPinnedArrayElement(stat, 0);
                    flhh = Marshal.UnsafeAddrOfPinnedArrayElement(flda, 0);
                    t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, dbuffhh, ref t.zsbdatln, flhh, (byte)zaacbxa.axcflnml, (sbyte) b);
                } finally {
                    if(dsbh.IsAllocated)
                        dsbh.Free();
                    if(dbuffh.IsAllocated)
                        dbuffh.Free();
                    if(flh.IsAllocated)
                        flh.Free();
                }

                zcsyscd = t.zsbretrn;

                if (((zcsyscd == EBNOFILE) 
                        && ((zaacbxa.axrmacex & 
                             0x08000000)
                                  == 0x08000000) ))
                {
                    if ((zaacbxa.axcatrb.CompareTo("KSDS") == 0))
                    {
                        // The create length is the header plus one 16-byte entry per key segment.
                        // For example, 5 segments give 96 bytes. zgbkycnt is the running segment
                        // count from ygenacb.
                        t.zsbdatln =
                        (Convert.ToInt16((16 
                                            + (16 * t.zgbkycnt))));
                    }
                    else
                    {
                        t.zsbdatln =(Convert.ToInt16(16)) ;
                    }

                    // The managed spec is copied into the native block just before the create.
                    // Later edits to zg_bixsp reach the engine only through another ClassToPtr.
                    t.zg_bixsp.ClassToPtr(t.zg_bixsp_ptr);
                    t.zsoperation = BTROPS.B_CREATE;

                    dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                    flh = GCHandle.Alloc(flda, GCHandleType.Pinned);
                    try {
                        dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                        flhh = Marshal.UnsafeAddrOfPinnedArrayElement(flda, 0);
                        t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, t.zg_bixsp_ptr, ref t.zsbdatln, flhh, (byte)zaacbxa.axcflnml, 0) ;
                    } finally {
                        if(dsbh.IsAllocated)
                            dsbh.Free();
                        if(flh.IsAllocated)
                            flh.Free();
                    }

                    t.zg_bixsp.PtrToClass(t.zg_bixsp_ptr);

                    zcsyscd = t.zsbretrn;

                    if ((t.zsbretrn == 0) || (t.zsbretrn == EBCRTIOER))
                    {
                        t.zsbdatln = (Convert.ToInt16(0));

                        dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                        dbuffh = GCHandle.Alloc(stat, GCHandleType.Pinned);
                        flh = GCHandle.Alloc(flda, GCHandleType.Pinned);
                        try {    
                            dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                            dbuffhh = Marshal.UnsafeAddrOfPinnedArrayElement(stat, 0);
                            flhh = Marshal.UnsafeAddrOfPinnedArrayElement(flda, 0);
                            t.zsbretrn = BtrCall.BTRCALL((ushort)BTROPS.B_OPEN, dsbhh, dbuffhh, ref t.zsbdatln, flhh, (byte)zaacbxa.axcflnml, (sbyte) b);
                        } finally {
                            if(dsbh.IsAllocated)
                                dsbh.Free();
                            if(dbuffh.IsAllocated)
                                dbuffh.Free();
                            if(flh.IsAllocated)
                                flh.Free();
                        }

                        zcsyscd = t.zsbretrn;

                        // Marks this ACBX as created, so override_open_after_NOENTRY reports 32517
                        // if an open-without-entry is attempted again.
                        zaacbxa.axcacbxs = 16;
                    }

                    // Set whenever the create branch was entered, even if the create or the reopen
                    // failed.
                    t.IsAlreadyCreateOpened = true;
                }
            }
            else 
            {
                // Status bits 48 are set: the file is always created, then opened. An existing
                // file surfaces as a create status.
                if ((string.Compare(zaacbxa.axcatrb, "KSDS") == 0))
                {
                    t.zsbdatln = (Convert.ToInt16((16
                                                 + (16 * t.zgbkycnt))));
                }
                else
                {
                    t.zsbdatln = (Convert.ToInt16(16)) ;
                }

                t.zg_bixsp.ClassToPtr(t.zg_bixsp_ptr);
                t.zsoperation = BTROPS.B_CREATE;

                GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                GCHandle flh = GCHandle.Alloc(flda, GCHandleType.Pinned);
                IntPtr dsbhh, flhh;
                try {
                    dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                    flhh = Marshal.UnsafeAddrOfPinnedArrayElement(flda, 0);
                    t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, t.zg_bixsp_ptr, ref t.zsbdatln, flhh, (byte)zaacbxa.axcflnml, 0);
                } finally {    
                    if(dsbh.IsAllocated)
                        dsbh.Free();
                    if(flh.IsAllocated)
                        flh.Free();
                }

                t.zg_bixsp.PtrToClass(t.zg_bixsp_ptr);

                zcsyscd = t.zsbretrn;

                if (((t.zsbretrn == 0) || (t.zsbretrn == EBCRTIOER)))
                {
                    byte[] stat = new byte[1];
                    stat[0] = 0;
                    t.zsbdatln = 0;
                    t.zsoperation = BTROPS.B_OPEN;
                    dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                    GCHandle dbuffh = GCHandle.Alloc(stat, GCHandleType.Pinned);
                    flh = GCHandle.Alloc(flda, GCHandleType.Pinned);
                    try {
                        dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                        IntPtr dbuffhh = Marshal.UnsafeAddrOfPinnedArrayElement(stat, 0);
                        flhh = Marshal.UnsafeAddrOfPinnedArrayElement(flda, 0);
                        t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, dbuffhh, ref t.zsbdatln, flhh, (byte)zaacbxa.axcflnml, (sbyte) b);
                    } finally {
                        if(dsbh.IsAllocated)
                            dsbh.Free();
                        if(dbuffh.IsAllocated)
                            dbuffh.Free();
                        if(flh.IsAllocated)
                            flh.Free();
                    }

                    zcsyscd = t.zsbretrn;
                }
            }

            // Only organisation code 3 (KSDS) gets the key-layout check. Each runtime key is
            // matched to the native key with the same segments, and its native number is stored in
            // FileKeyNum. Every later keyed call goes through this mapping.
            if (((t.zsbretrn == 0 ) 
                  && ((zaacbxa.axrorgcd & 0x03 /*指示無し、キーが存在する*/) == 0x03)))
            {
                short i;
                ZGBIXFSP statbufsp = new ZGBIXFSP();
                statbufsp.zgbkybuf = new ZGBKYSPC[ZCBMXSEG];
                for(i = 0; i < statbufsp.zgbkybuf.Length; i++ )
                {
                    statbufsp.zgbkybuf[i] = new ZGBKYSPC();
                }
                IntPtr zg_bixsp_ptr = Marshal.AllocCoTaskMem(((256 * 128) - 16));
                IntPtr zg_fnmsp_ptr = Marshal.AllocCoTaskMem(256);
                short zg_bixsp_size = Convert.ToInt16((256 * 128) - 16);
                t.zsoperation = BTROPS.B_GET_STAT;
                GCHandle dsb = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                try {
                    IntPtr dsbh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                    // Key number -1 and a 255-byte name buffer are passed to the stat call, which
                    // also returns the file name.
                    t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbh, zg_bixsp_ptr, ref zg_bixsp_size, zg_fnmsp_ptr, (byte)255, (sbyte)(-1));
                } finally {
                    if(dsb.IsAllocated)
                        dsb.Free();
                }
                statbufsp.PtrToClass(zg_bixsp_ptr);
                Marshal.FreeCoTaskMem(zg_bixsp_ptr);
                Marshal.FreeCoTaskMem(zg_fnmsp_ptr);
                for(i = 0; i < (((IndexedFile)zaacbxa.axrfmba).fk2altkn + 1);i++)
                {
                    // The native key order may differ from the runtime order. For example, runtime
                    // key 1 may be native key 2. A key with no match closes the file and fails the
                    // open with 32531.
                    int position = SerchKeyNumFromSeg(t.zg_bixsp, statbufsp, i, ref t.FileKeySeg[i]);
                    if(position == -1)
                    {
                        byte[] dbuff2 = new byte[1];
                        short dsbytes2 = 0;
                        t.zsoperation = BTROPS.B_CLOSE;
                        short zsbkeynm2 = 0;
                        dsb = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                        GCHandle dbuff2h = GCHandle.Alloc(dbuff2, GCHandleType.Pinned);
                        GCHandle fnh = GCHandle.Alloc(keyB, GCHandleType.Pinned);
                        try {
                            IntPtr dsbh2 = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                            IntPtr dbuffh2 = Marshal.UnsafeAddrOfPinnedArrayElement(dbuff2, 0);
                            IntPtr fnhh = Marshal.UnsafeAddrOfPinnedArrayElement(keyB, 0);
                            t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbh2, dbuffh2, ref dsbytes2, fnhh, (byte)zsbkeynm2, 0);
                        } finally { 
                            if(dsb.IsAllocated)
                                dsb.Free();
                            if(dbuff2h.IsAllocated)
                                dbuff2h.Free();
                            if(fnh.IsAllocated)
                                fnh.Free();
                        }

                        zaacbxa.axcerror = 32531;
                        return LCFALSE;
                    }
                    t.FileKeyNum[i] = System.Convert.ToByte(position);
                }
                for(i = 0; i < (((IndexedFile)zaacbxa.axrfmba).fk2altkn + 1);i++)
                {
                    ACBX part = ((FWAcom)((FWAvk)zaacbxa.axrfmba.fm1fwa)).fwaacbx[i];
                    // Fills the key attributes for each per-key ACBX from the file definition.
                    // Offset is the first segment's 0-based offset, and length is the whole key
                    // length.
                    part.a_kyrkp = Convert.ToInt16((((IndexedFile)zaacbxa.axrfmba).fk1kyld[i].fk1sklad[0].fk1skeyd));
                    part.a_kylen = ((IndexedFile)zaacbxa.axrfmba).fk1kyld[i].fk1reckl;
                    part.a_kytyp = 0;
                    if((((IndexedFile)zaacbxa.axrfmba).fk1kyld[i].fk1flag & 128) != 0)
                    {
                        part.a_kydup = 1;
                    }
                    else
                    {
                        part.a_kydup = 0;
                    }
                }

                // This checks the status of the last native call, which is the stat call unless
                // the no-match close returned early.
                if (t.zsbretrn != 0)
                {
                    zaacbxa.axcerror = t.zsbretrn;
                    return LCFALSE;
                }
            }

            zaacbxa.axcerror = zcsyscd;
            if ((zcsyscd == 0))
            {
                // LastOpen makes the next sequential read start at the first record, not at the
                // next one.
                t.LastOpen = true;
                zaacbxa.a_syscl = 1;
            }
            else
            {
                zcsyscd = LCFALSE;
            }

            return zcsyscd;
        }

        /// <summary>
        /// Closes the native handle. Only a base ACBX owns the handle, so alternate ACBXs are
        /// routed through override_zcclsunt instead.
        /// </summary>
        public override int yclssys(RCB zarcba, ACBX zaacbxa, PCB zapcba)
        {
            Btrieve t;
            int zcsyscd;
            byte[] keyBuf = new byte[1];
            short s1 = 0x0001;
            byte[] key0 = new byte[255];

            t = (Btrieve)zaacbxa.a_sysflh;
            key0[0] = 0;

            t.zsbkeynm = LCTRUE;
            t.zsoperation = BTROPS.B_CLOSE;

            GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
            GCHandle kbh = GCHandle.Alloc(keyBuf, GCHandleType.Pinned);
            GCHandle key0h = GCHandle.Alloc(key0, GCHandleType.Pinned);
            IntPtr dsbhh, kbhh, key0hh;
            try {
                dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                kbhh = Marshal.UnsafeAddrOfPinnedArrayElement(keyBuf, 0);
                key0hh = Marshal.UnsafeAddrOfPinnedArrayElement(key0, 0);

                t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, kbhh, ref s1, key0hh, (byte)0, (sbyte) t.zsbkeynm);
            } finally {
                if(dsbh.IsAllocated)
                    dsbh.Free();
                if(kbh.IsAllocated)
                    kbh.Free();
                if(key0h.IsAllocated)
                    key0h.Free();
            }

            
            zcsyscd = t.zsbretrn;
            zaacbxa.axcerror = zcsyscd;
            if ((zcsyscd == 0))
            {
                zaacbxa.a_syscl = 2;
            }
            else
            {
                zcsyscd = (int)LCFALSE;
            }
            return zcsyscd;
        }

        /// <summary>
        /// An alternate-key ACBX shares the base file. It copies the base's file attributes, clears
        /// bit 0x02 of a_infst, and counts as open without any native call.
        /// </summary>
        public override int yidxsys(RCB zarcba, ACBX zaacbxa)
        {
            int zcsyscd = 0;

            zaacbxa.axcfldes = (IntPtr)0;
            zaacbxa.a_flsys = zaacbxa.axrbacbx.a_flsys;
            zaacbxa.a_sysvl = zaacbxa.axrbacbx.a_sysvl;
            zaacbxa.a_flinf = zaacbxa.axrbacbx.a_flinf;
            zaacbxa.a_infst = ((byte)(zaacbxa.axrbacbx.a_infst & ~0x02));
            zaacbxa.a_rectyp = zaacbxa.axrbacbx.a_rectyp;
            zaacbxa.a_lrecl = zaacbxa.axrbacbx.a_lrecl;
            zaacbxa.a_syscl = 1;

            return zcsyscd;
        }

        /// <summary>
        /// Record lengths live on the base ACBX's RPL, so alternate ACBXs read and write through
        /// axrbacbx.
        /// </summary>
        public override int ygetreclen(
            RCB zarcb,
            ACBX zaacbxa)
        {
            int zarecln;

            if ((zaacbxa.axrbacbx == null))
            {
                zarecln = zaacbxa.axrrplxa.rxcrecle;
            }
            else
            {
                zarecln = zaacbxa.axrbacbx.axrrplxa.rxcrecle;
            }

            return zarecln;
        }

        public override void ysetreclen(
            ACBX zaacbxa,
            int zareclen)
        {
            if ((zaacbxa.axrbacbx == null))
            {
                zaacbxa.axrrplxa.rxcrecle = zareclen;
            }
            else
            {
                zaacbxa.axrbacbx.axrrplxa.rxcrecle = zareclen;
            }
        }

        /// <summary>
        /// Relative record numbers are not kept by this handler. The getter always returns 0 and
        /// the setter does nothing.
        /// </summary>
        public override long ygetrelnum(
            RCB zarcb,
            ACBX zaacbxa)
        {
            return (long) 0;
        }

        public override void ysetrelnum(
            ACBX zaacbxa,
            int zarelnum)
        {
        }

        /// <summary>
        /// Deletes the current record. The native delete acts on the current position, so the
        /// record is first read again by key, which sets that position.
        /// </summary>
        public override int yerase(RCB zarcb, RPLX zarplx)
        {
            short s1 = 0;
            int zcsyscd = 0;
            ACBX acbx;

            if ((zarplx.rxracbxa.axrbacbx == null))
            {
                acbx = zarplx.rxracbxa;
            }
            else
            {
                acbx = zarplx.rxracbxa.axrbacbx;
            }

            Btrieve t = (Btrieve)acbx.a_sysflh;
            if ((string.Compare(acbx.axcatrb, "KSDS") == 0))
            {
                // With option bit 0x08000000, the record to delete is found by the primary key
                // taken from the record area. Native key FileKeyNum[0] is used, not runtime key
                // number 0.
                if ((zarplx.rxroptcd & 0x08000000) 
                    == 0x08000000)
                {
                    byte[] areaB = new byte[((FMB1cm)acbx.axrfmba).fm2maxrl];
                    byte[] keyBuff = new byte[(int)((IndexedFile)acbx.axrfmba).fk1kyld[0].fk1reckl];
                    t.zsoperation = BTROPS.B_GET_EQUAL;
                    /* Get primary key value */
                    base.ymoveky(acbx.axrfmba.fm1record,
                                 keyBuff, 
                                 0, 
                                 acbx.axrfmba);
                    s1 = Convert.ToInt16(areaB.Length);

                    GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                    GCHandle areaBh = GCHandle.Alloc(areaB, GCHandleType.Pinned);
                    GCHandle keyBuffh = GCHandle.Alloc(keyBuff, GCHandleType.Pinned);
                    IntPtr dsbhh, areaBhh, keyBuffhh;
                    try {
                        dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                        areaBhh = Marshal.UnsafeAddrOfPinnedArrayElement(areaB, 0);
                        keyBuffhh = Marshal.UnsafeAddrOfPinnedArrayElement(keyBuff, 0);
                        t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, areaBhh, ref s1, keyBuffhh, (byte)keyBuff.Length, Convert.ToSByte(t.FileKeyNum[0]));
                    } finally { 
                        if(dsbh.IsAllocated)
                            dsbh.Free();
                        if(areaBh.IsAllocated)
                            areaBh.Free();
                        if(keyBuffh.IsAllocated)
                            keyBuffh.Free();
                    }

                    if ((t.zsbretrn != 0))
                    {
                            zarplx.rxciortn = t.zsbretrn;
                            acbx.axrrplxa.rxrfldcd = 1;
                            yshwioer(zarcb,acbx.axrrplxa);
                            zcsyscd = acbx.axrrplxa.rxcsarea;
                            return zcsyscd;
                    }
                    // Marks that a direct read happened. A following sequential read is then
                    // refused with 32529.
                    acbx.axrrplxa.rxcdirrd = true;
                    t.LastOpen = false;
                }
            }
            else
            {
                  // For non-KSDS files, repositioning is needed only when the last operation was a
                  // start (class 80). It uses the key saved by ypoint and the native key number of
                  // the key last started on.
                  if ((((acbx.axrrplxa.rxcsyscl) & 80)
                        == 80 ))
                  {
                        // A start made backward on a key that allows duplicates cannot be turned
                        // back into one record by an equal read, so the delete is refused with
                        // 32547.
                        if (t.LastStartBackward && zarplx.rxracbxa.a_kydup == 1)
                        {
                            zcsyscd = 32547;
                            return zcsyscd;
                        }

                        byte[] areaB = new byte[((FMB1cm)acbx.axrfmba).fm2maxrl];
                        t.zsoperation = BTROPS.B_GET_EQUAL;
                        s1 = Convert.ToInt16(areaB.Length);

                        GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                        GCHandle areaBh = GCHandle.Alloc(areaB, GCHandleType.Pinned);
                        GCHandle rarga = GCHandle.Alloc(zarplx.rxrarga, GCHandleType.Pinned);
                        IntPtr dsbhh, areaBhh, rargah;
                        try {
                            dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                            areaBhh = Marshal.UnsafeAddrOfPinnedArrayElement(areaB, 0);
                            rargah = Marshal.UnsafeAddrOfPinnedArrayElement(zarplx.rxrarga, 0);
                            t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, areaBhh, ref s1, rargah, (byte)zarplx.rxrarga.Length, Convert.ToSByte(t.FileKeyNum[t.LastProcessKeyNumber]));
                        } finally {
                            if(dsbh.IsAllocated)
                                dsbh.Free();
                            if(areaBh.IsAllocated) 
                                areaBh.Free();
                            if(rarga.IsAllocated)
                                rarga.Free();
                        }
                        if ((t.zsbretrn != 0))
                        {
                            zarplx.rxciortn = t.zsbretrn;
                            acbx.axrrplxa.rxrfldcd = 1;
                            yshwioer(zarcb, acbx.axrrplxa);
                            zcsyscd = acbx.axrrplxa.rxcsarea;
                            return zcsyscd;
                        }
                  }
            }

            ((Btrieve)acbx.a_sysflh).zsoperation = BTROPS.B_DELETE;
            // Operation class 64 is recorded before the call, so a failed delete is still
            // classified as a delete by yshwioer.
            acbx.axrrplxa.rxrsyscl = 64;

            byte[] key0 = new byte[1];
            short s2 = 0;
            byte[] fnm = new byte[255];

            GCHandle keyh = GCHandle.Alloc(((Btrieve)acbx.a_sysflh).zgbpsblk, GCHandleType.Pinned);
            GCHandle key0h = GCHandle.Alloc(key0, GCHandleType.Pinned);
            GCHandle fnmh = GCHandle.Alloc(fnm, GCHandleType.Pinned);
            IntPtr keyhh, key0hh, fnmhh;

            try {
                keyhh = Marshal.UnsafeAddrOfPinnedArrayElement(((Btrieve)acbx.a_sysflh).zgbpsblk, 0);
                key0hh = Marshal.UnsafeAddrOfPinnedArrayElement(key0, 0);
                fnmhh = Marshal.UnsafeAddrOfPinnedArrayElement(fnm, 0);
                zcsyscd = t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, keyhh, key0hh, ref s2, fnmhh, (byte)0, (sbyte) 0);
            } finally { 
                if(keyh.IsAllocated)
                    keyh.Free();
                if(key0h.IsAllocated)
                    key0h.Free();
                if(fnmh.IsAllocated)
                    fnmh.Free();
            }

            if ((zcsyscd == 0))
            {
                acbx.axrrplxa.rxcsyscl = 64;
                acbx.axrrplxa.rxciortn = zcsyscd;
            }
            else
            {
                acbx.axrrplxa.rxciortn = zcsyscd;
                acbx.axrrplxa.rxrfldcd = 1;
                yshwioer(zarcb,acbx.axrrplxa);
                zcsyscd = acbx.axrrplxa.rxcsarea;
            }

            return zcsyscd;

        }

        /// <summary>
        /// Reads a record. KSDS files read sequentially or by key through the current key. Other
        /// files step through physical order. On success the record is copied into the RPL record
        /// area and the record length is updated.
        /// </summary>
        public override int yget(RCB zarcb, RPLX zarplx)
        {
            int zcsyscd = 0;
            short s1;

            ACBX acbx;
            if ((zarplx.rxracbxa.axrbacbx == null))
            {
                acbx = zarplx.rxracbxa;
            }
            else
            {
                acbx = zarplx.rxracbxa.axrbacbx;
            }

            Btrieve t = ((Btrieve)acbx.a_sysflh);

            if ((string.Compare(acbx.axcatrb, "KSDS") == 0))
            {
                if ((zarplx.rxroptcd
                         & 0x10000000) == 0x10000000)
                {
                    // A sequential read right after a direct read is refused with 32529. The flag
                    // is cleared by the next successful read or position.
                    if (acbx.axrrplxa.rxcdirrd)
                    {
                        zcsyscd = 32529;
                        return zcsyscd;
                    }
                    // Placeholder only. One of the branches below always replaces this value.
                    t.zsoperation = BTROPS.B_OPEN;
                    //BufferoverflowのNO_ERROR強制対応
                    int bufovrmode = 0;
                    // Lock bias added to the operation code: 200 is a single no-wait lock and 400
                    // a multiple no-wait lock, as in BTROPS. For example, GET_NEXT (6) + 200 =
                    // 206. 200 applies in mode 0x40000000 unless opted out; 400 applies in mode
                    // 0x80000000 only when asked for.
                    if ((acbx.axrmacex & 0x40000000) == 0x40000000) {
                        if((zarplx.rxroptex & 0x00040000) != 0x00040000) {
                            bufovrmode = 200;
                        }
                    } else if ((acbx.axrmacex & 0x80000000) == 0x80000000 ) {
                        if((zarplx.rxroptex & 0x00080000) == 0x00080000) {
                            bufovrmode = 400;
                        }
                    }
                    // Sequence choice. After a start, read the key just started on, in the start's
                    // direction. Right after open, read the first record. Otherwise read previous
                    // or next depending on option bit 0x2000.
                    if (t.LastStart)
                    {
                        if (t.LastStartBackward)
                        {
                            t.zsoperation = BTROPS.B_GET_LESS_THAN_EQUAL;
                        }
                        else
                        {
                            t.zsoperation = BTROPS.B_GET_GTEQ;
                        }
                    }
                    else if (t.LastOpen)
                    {
                        t.zsoperation = BTROPS.B_GET_FIRST;
                        t.LastStartBackward = false;
                    }
                    else if ((zarplx.rxroptcd & 0x2000) 
                                == 0x2000)
                    {
                        t.zsoperation = BTROPS.B_GET_PREVIOUS;
                    }
                    else
                    {
                        t.zsoperation = BTROPS.B_GET_NEXT;
                    }
                    //BufferoverflowのNO_ERROR強制対応
                    t.zsoperation = t.zsoperation + (ushort)bufovrmode;

                    zarplx.rxrsyscl = 16;
                    byte[] areaB = new byte[((FMB1cm)acbx.axrfmba).fm2maxrl];
                    s1 = Convert.ToInt16(areaB.Length);

                    GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                    GCHandle areaBh = GCHandle.Alloc(areaB, GCHandleType.Pinned);
                    GCHandle rarga = GCHandle.Alloc(zarplx.rxrarga, GCHandleType.Pinned);
                    IntPtr dsbhh, areaBhh, rargah;
                    try {
                        dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                        areaBhh = Marshal.UnsafeAddrOfPinnedArrayElement(areaB, 0);
                        rargah = Marshal.UnsafeAddrOfPinnedArrayElement(zarplx.rxrarga, 0);
                        zcsyscd = t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, areaBhh, ref s1, rargah, Convert.ToByte(zarplx.rxrarga.Length), Convert.ToSByte(t.FileKeyNum[((FWAvk)acbx.axrfmba.fm1fwa).fwkkeyno]));
                    } finally { 
                        if(dsbh.IsAllocated)
                            dsbh.Free();
                        if(areaBh.IsAllocated)
                            areaBh.Free();
                        if(rarga.IsAllocated)
                            rarga.Free();
                    }

                    if ((zcsyscd == 0))
                    {
                        // s1 now holds the length the engine actually returned, so only that many
                        // bytes are copied back into the record area.
                        ByteBlock.Copy
                        (acbx.axrrplxa.rxrareaa.Block, 
                         acbx.axrrplxa.rxrareaa.Offset, areaB, 0, s1);
                        t.LastStart = false;
                        t.LastOpen = false;
                    }

                    zarplx.rxciortn = zcsyscd;
                }
                else
                {
                    // A keyed read takes its key from the record area. The current key number
                    // selects both the source key and, through FileKeyNum, the native key.
                    base.ymoveky(acbx.axrfmba.fm1record,
                                 zarplx.rxrarga, 
                                 ((FWAvk)acbx.axrfmba.fm1fwa).fwkkeyno, 
                                 acbx.axrfmba);

                    t.zsoperation = BTROPS.B_GET_EQUAL;
                    //BufferoverflowのNO_ERROR強制対応
                    if ((acbx.axrmacex & 0x40000000) == 0x40000000) {
                        if((zarplx.rxroptex & 0x00040000) != 0x00040000) {
                            t.zsoperation = t.zsoperation + (ushort)200;
                        }
                    } else if ((acbx.axrmacex & 0x80000000) == 0x80000000 ) {
                        if((zarplx.rxroptex & 0x00080000) == 0x00080000) {
                            t.zsoperation = t.zsoperation + (ushort)400;
                        }
                    }
                    zarplx.rxrsyscl = 16;

                    byte[] areaB = new byte[((FMB1cm)acbx.axrfmba).fm2maxrl];
                    // The current record area is sent as the data buffer, though only the key
                    // argument selects the record.
                    ByteBlock.Copy( areaB, 0,
                                acbx.axrrplxa.rxrareaa.Block, acbx.axrrplxa.rxrareaa.Offset,
                                acbx.axrrplxa.rxcrecle);

                    s1 = Convert.ToInt16(areaB.Length);

                    GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                    GCHandle areaBh = GCHandle.Alloc(areaB, GCHandleType.Pinned);
                    GCHandle rarga = GCHandle.Alloc(zarplx.rxrarga, GCHandleType.Pinned);
                    IntPtr dsbhh, areaBhh, rargah;
                    try {
                        dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                        areaBhh = Marshal.UnsafeAddrOfPinnedArrayElement(areaB, 0);
                        rargah = Marshal.UnsafeAddrOfPinnedArrayElement(zarplx.rxrarga, 0);
                        zcsyscd = t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, areaBhh, ref s1, rargah, Convert.ToByte(zarplx.rxrarga.Length), Convert.ToSByte(t.FileKeyNum[((FWAvk)acbx.axrfmba.fm1fwa).fwkkeyno]));
                    } finally { 
                        if(dsbh.IsAllocated)
                            dsbh.Free();
                        if(areaBh.IsAllocated)
                            areaBh.Free();
                        if(rarga.IsAllocated)
                            rarga.Free();
                    }

                    if ((zcsyscd == 0))
                    {
                        ByteBlock.Copy(
                                acbx.axrrplxa.rxrareaa.Block, 
                                acbx.axrrplxa.rxrareaa.Offset, 
                                areaB, 
                                0, 
                                s1);
                        t.LastStart = false;
                    }
                }

                if ((zcsyscd == 0))
                {
                    acbx.axrrplxa.rxcdirrd = false;
                    zarplx.rxcrecle = s1;
                    acbx.axrrplxa.rxcrecle = s1;
                    zarplx.rxcsyscl = 16;
                    zarplx.rxciortn = zcsyscd;
                    t.LastStartBackward = false;
                    t.LastOpen = false;
                    // Saves the primary key of the record just read into rxrarga, so a later
                    // delete or rewrite can reposition on it.
                    base.ymoveky(acbx.axrrplxa.rxrareaa,
                                 acbx.axrrplxa.rxrarga, 
                                 0, acbx.axrfmba);
                }
                else
                {
                    zarplx.rxciortn = zcsyscd;
                    acbx.axrrplxa.rxrfldcd = 1;
                    yshwioer(zarcb, zarplx);
                    zcsyscd = zarplx.rxcsarea;
                }
            }
            else
            {
                byte[] fnm = new byte[255];

                if (t.LastOpen)
                {
                    t.zsoperation = BTROPS.B_STEP_FIRST;
                }
                else
                {
                    t.zsoperation = BTROPS.B_STEP_NEXT;
                }

                //BufferoverflowのNO_ERROR強制対応
                if ((acbx.axrmacex & 0x40000000) == 0x40000000) {
                    if((zarplx.rxroptex & 0x00040000) != 0x00040000) {
                        t.zsoperation = t.zsoperation + (ushort)200;
                    }
                }

                zarplx.rxrsyscl = 16;
                byte[] areaB = new byte[((FMB1cm)acbx.axrfmba).fm2maxrl];
                ByteBlock.Copy( areaB, 0, 
                                acbx.axrrplxa.rxrareaa.Block, acbx.axrrplxa.rxrareaa.Offset,
                                acbx.axrrplxa.rxcrecle);

                // Buffer length for a physical step is the maximum record length. On return it
                // holds the length of the record read.
                s1 = (short) acbx.axrfmba.fm2maxrl;

                GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                GCHandle areaBh = GCHandle.Alloc(areaB, GCHandleType.Pinned);
                GCHandle fnmh = GCHandle.Alloc(fnm, GCHandleType.Pinned);
                IntPtr dsbhh, areaBhh, fnmhh;
                try {
                    dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                    areaBhh = Marshal.UnsafeAddrOfPinnedArrayElement(areaB, 0);
                    fnmhh = Marshal.UnsafeAddrOfPinnedArrayElement(fnm, 0);
                    zcsyscd = t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, areaBhh, ref s1, fnmhh, Convert.ToByte(fnm.Length), 0);
                } finally { 
                    if(dsbh.IsAllocated)
                        dsbh.Free();
                    if(areaBh.IsAllocated)
                        areaBh.Free();
                    if(fnmh.IsAllocated)
                        fnmh.Free();
                }

                if ((zcsyscd == 0))
                {
                    acbx.axrrplxa.rxcrecle = s1;
                    t.LastOpen = false;
                    ByteBlock.Copy(acbx.axrrplxa.rxrareaa.Block, acbx.axrrplxa.rxrareaa.Offset, areaB, 0, acbx.axrrplxa.rxcrecle);
                }
                else
                {
                    zarplx.rxciortn = zcsyscd;
                    acbx.axrrplxa.rxrfldcd = 1;
                    yshwioer(zarcb, zarplx);
                    zcsyscd = zarplx.rxcsarea;
                }
            }

            return zcsyscd;
        }

        /// <summary>
        /// Positions (starts) on a key without reading data. The option bits pick the native
        /// operation, and backward starts are remembered for the next read and delete. Only KSDS
        /// files are supported; others return -1.
        /// </summary>
        public override int ypoint(RCB zarcb, RPLX zarplx)
        {
            int zcsyscd = 0 ;
            short s1 ;
            ACBX acbx ;
            byte rargal ;

            if ((zarplx.rxracbxa.axrbacbx == null))
            {
                acbx = zarplx.rxracbxa;
            }
            else
            {
                acbx = zarplx.rxracbxa.axrbacbx;
            }
            Btrieve t = (Btrieve)acbx.a_sysflh;

            if (((string.Compare(acbx.axcatrb, "KSDS") == 0)))
            {
                bool bStartBackward = false;
                base.ymoveky(acbx.axrfmba.fm1record, zarplx.rxrarga, 
                             ((FWAvk)(acbx.axrfmba.fm1fwa)).fwkkeyno, 
                             acbx.axrfmba);
                ((FWAvk)acbx.axrfmba.fm1fwa).fwkskyln = 
                                                zarplx.rxrkeyle;
                acbx.axrrplxa.rxrmodcb = 32 ;

                // Tests run in order, so when several option bits are set, the first matching
                // combination wins.
                if (((zarplx.rxroptcd
                               & 0x2000) == 0x2000)
                    && ((zarplx.rxroptex
                               & 0x00800000) == 0x00800000))
                {
                    t.zsoperation = (BTROPS)(0x003F);
                    bStartBackward = true;
                }
                else if ((zarplx.rxroptex & 0x00800000) 
                                         == 0x00800000)
                {
                    t.zsoperation = (BTROPS)(0x003E);
                }
                else if (((zarplx.rxroptcd
                                       & 0x2000) == 0x2000)
                         && ((zarplx.rxroptcd
                                       & 0x00100000) == 0x00100000))
                {
                    // A backward start of this kind is refused with 32546 on a key that allows
                    // duplicates.
                    if ((zarplx.rxracbxa.axrkyinf.fk1flag 
                                               & 128) 
                                              == 128)
                    {
                        zcsyscd = 32546;
                        return zcsyscd;
                    }

                    t.zsoperation = (BTROPS)(0x0037);
                    bStartBackward = true;
                }
                else if ((zarplx.rxroptcd & 0x00100000) 
                                          == 0x00100000)
                {
                    t.zsoperation = (BTROPS)(0x0037);
                }
                else if ((zarplx.rxroptcd & 0x00080000) 
                                              == 0x00080000)
                {
                    t.zsoperation = (BTROPS)(0x003B);
                }
                else if ((zarplx.rxroptex & 0x08000000) == 0x08000000)
                {
                    t.zsoperation = (BTROPS)(0x003A);
                }
                else if ((zarplx.rxroptex & 0x04000000) == 0x04000000)
                {
                    t.zsoperation = (BTROPS)(0x003D);
                    bStartBackward = true;
                }
                else if ((zarplx.rxroptex & 0x02000000) == 0x02000000)
                {
                    t.zsoperation = (BTROPS)(0x003C);
                    bStartBackward = true;
                }

                zarplx.rxrsyscl = 80;
                byte[] key0 = new byte[1];

                // A partial key is padded to the full key length: 0xFF for the modes tested here,
                // 0x00 otherwise. For example, a 4-byte key on a 10-byte key field gets 6 padding
                // bytes.
                if (zarplx.rxckeyle 
                         != zarplx.rxracbxa.axrkyinf.fk1reckl)
                {
                    if (((zarplx.rxroptex
                             & 0x04000000) == 0x04000000)
                         || ((zarplx.rxroptex
                                 & 0x08000000) == 0x08000000))
                    {
                        rargal = 0xFF;
                    }
                    else
                    {
                        rargal = 0x00;
                    }
                
                    ByteBlock.Set(zarplx.rxrarga, 
                          zarplx.rxckeyle,
                          rargal, 
                          zarplx.rxracbxa.axrkyinf.fk1reckl
                           - zarplx.rxckeyle);
                }

                // The data buffer is 1 byte, since a start returns no record data.
                s1 = (Convert.ToInt16(key0.Length));

                GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                GCHandle key0h = GCHandle.Alloc(key0, GCHandleType.Pinned);
                GCHandle rargah = GCHandle.Alloc(zarplx.rxrarga, GCHandleType.Pinned);
                IntPtr dsbhh, key0hh, rargahh;
                try {
                    dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                    key0hh = Marshal.UnsafeAddrOfPinnedArrayElement(key0, 0);
                    rargahh = Marshal.UnsafeAddrOfPinnedArrayElement(zarplx.rxrarga, 0);
                    zcsyscd = t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, key0hh, ref s1, rargahh, Convert.ToByte(zarplx.rxrarga.Length), Convert.ToSByte(t.FileKeyNum[((FWAvk)(acbx.axrfmba.fm1fwa)).fwkkeyno]));
                } finally { 
                    if(dsbh.IsAllocated)
                        dsbh.Free();
                    if(key0h.IsAllocated)
                        key0h.Free();
                    if(rargah.IsAllocated)
                        rargah.Free();
                }

                if ((zcsyscd == 0))
                {
                    acbx.axrrplxa.rxcdirrd = false;
                    zarplx.rxcsyscl = 80;
                    zarplx.rxciortn = zcsyscd;
                    // Saves the key number, the direction and the start flag that yget and yerase
                    // read next.
                    t.LastProcessKeyNumber = (short) ((FWAvk)(acbx.axrfmba.fm1fwa)).fwkkeyno;
                    t.LastStartBackward = bStartBackward;
                    t.LastStart = true;
                    t.LastOpen = false;
                    ((FWAvk)(acbx.axrfmba.fm1fwa)).fwkskyln
                                            = zarplx.rxrkeyle;
                    ((FWAvk)(acbx.axrfmba.fm1fwa)).fwxsvstm = 'S';
                }
                else
                {
                    zarplx.rxciortn = zcsyscd;
                    acbx.axrrplxa.rxrfldcd = 1;
                    yshwioer(zarcb, zarplx);
                    zcsyscd = zarplx.rxcsarea;
                }
            }
            else
            {
                zcsyscd =  -1;
            }

            return zcsyscd;
        }

        /// <summary>
        /// Writes or rewrites a record. KSDS files use key-checked insert and update; other files
        /// insert or update at the current position.
        /// </summary>
        public override int yput(RCB zarcb, RPLX zarplx)
        {
            int zcsyscd = 0 ;
            short s1 ;
            byte[] key0 = new byte[255];

            ACBX acbx;
            if ((zarplx.rxracbxa.axrbacbx == null))
            {
                acbx = zarplx.rxracbxa;
            }
            else
            {
                acbx = zarplx.rxracbxa.axrbacbx;
            }

            Btrieve t = (Btrieve)acbx.a_sysflh;

            if ((string.Compare(acbx.axcatrb, "KSDS") == 0))
            {
                // A variable-length KSDS record shorter than the fixed part holding all keys is
                // refused with 32520.
                if (((acbx.axrmacex & 0x00800000) != 0)
                      && (acbx.axrfmba.fm1crecl < acbx.axrminln))
                {
                    zarplx.rxciortn = 32520;
                    yshwioer(zarcb, zarplx);

                    return zarplx.rxcsarea;
                }

                /* Update */
                if ((zarplx.rxroptcd & 0x00400000) == 0x00400000)
                {
                    // Rewrite in sequential mode: the primary key in the record must equal the key
                    // saved by the last read. Otherwise 32519 is returned and nothing is written.
                    if ((zarplx.rxroptex & 0x80000000) == 0x80000000)
                    {
                        byte[] wrtBuf = new byte[(int)((IndexedFile)acbx.axrfmba).fk1kyld[0].fk1reckl];
                        base.ymoveky(acbx.axrfmba.fm1record, wrtBuf, 0, acbx.axrfmba);
                        if ((ByteBlock.Compare(acbx.axrrplxa.rxrarga, 0,
                                  wrtBuf, 0, (int)((IndexedFile)acbx.axrfmba).fk1kyld[0].fk1reckl) != 0))
                        {
                            zarplx.rxciortn = 32519;
                            yshwioer(zarcb, zarplx);
                            return zarplx.rxcsarea;
                        }
                        acbx.axrrplxa.rxrmodcb |= 64;
                        acbx.axrrplxa.rxcrecle = (acbx.axrrplxa.rxrrecle = acbx.axrfmba.fm1crecl);

                        t.zsoperation = BTROPS.B_UPDATE;
                        acbx.axrrplxa.rxrsyscl = 48;

                        byte[] areaB = new byte[((FMB1cm)acbx.axrfmba).fm2maxrl];
                        ByteBlock.Copy( areaB, 0,
                                    acbx.axrrplxa.rxrareaa.Block, acbx.axrrplxa.rxrareaa.Offset,
                                    acbx.axrrplxa.rxcrecle);

                        s1 = Convert.ToInt16((acbx.axrrplxa.rxcrecle));

                        GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                        GCHandle areaBh = GCHandle.Alloc(areaB, GCHandleType.Pinned);
                        GCHandle key0h = GCHandle.Alloc(key0, GCHandleType.Pinned);
                        IntPtr dsbhh, areaBhh, key0hh;
                        try {
                            dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                            areaBhh = Marshal.UnsafeAddrOfPinnedArrayElement(areaB, 0);
                            key0hh = Marshal.UnsafeAddrOfPinnedArrayElement(key0, 0);
                            // Key number -1 is passed to the update and insert calls, as in every
                            // other write in this method.
                            zcsyscd = t.zsbretrn = BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, areaBhh, ref s1, key0hh, (byte)key0.Length, Convert.ToSByte(-1));
                        } finally { 
                            if(dsbh.IsAllocated)
                                dsbh.Free();
                            if(areaBh.IsAllocated)
                                areaBh.Free();
                            if(key0h.IsAllocated)
                                key0h.Free();
                        }

                        if ((zcsyscd == 0))
                        {
                            zarplx.rxcsyscl = 48;
                            zarplx.rxciortn = zcsyscd;
                        }
                        else
                        {
                            zarplx.rxciortn = zcsyscd;
                            acbx.axrrplxa.rxrfldcd = 1;
                            yshwioer(zarcb, zarplx);
                            zcsyscd = zarplx.rxcsarea;
                        }
                    }
                    else
                    {
                        // Rewrite in direct mode: the record is first read by its primary key so
                        // the native position is on it, then it is updated.
                        byte[] areaB = new byte[acbx.axrlrecl];
                        s1 = Convert.ToInt16(areaB.Length);

                        byte[] wrtBuf = new byte[(int)((IndexedFile)acbx.axrfmba).fk1kyld[0].fk1reckl];

                        base.ymoveky(acbx.axrfmba.fm1record, wrtBuf, 0, acbx.axrfmba);
                        t.zsoperation = BTROPS.B_GET_EQUAL;

                        GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                        GCHandle areaBh = GCHandle.Alloc(areaB, GCHandleType.Pinned);
                        GCHandle wrtBufh = GCHandle.Alloc(wrtBuf, GCHandleType.Pinned);
                        IntPtr dsbhh, areaBhh, wrtBufhh;
                        try {
                            dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                            areaBhh = Marshal.UnsafeAddrOfPinnedArrayElement(areaB, 0);
                            wrtBufhh = Marshal.UnsafeAddrOfPinnedArrayElement(wrtBuf, 0);
                            zcsyscd = t.zsbretrn =
                                    BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, areaBhh, ref s1, wrtBufhh, (byte)wrtBuf.Length, Convert.ToSByte(t.FileKeyNum[0]));
                        } finally { 
                            if(dsbh.IsAllocated)
                                dsbh.Free();
                            if(areaBh.IsAllocated)
                                areaBh.Free();
                            if(wrtBufh.IsAllocated)
                                wrtBufh.Free();
                        }

                        if ((zcsyscd != 0))
                        {
                            zarplx.rxciortn = t.zsbretrn;
                            acbx.axrrplxa.rxrfldcd = 1;
                            yshwioer(zarcb, zarplx);
                            zcsyscd = zarplx.rxcsarea;
                            return zcsyscd;
                        }

                        t.LastOpen = false;
                        acbx.axrrplxa.rxrmodcb |= 64;
                        acbx.axrrplxa.rxcrecle = (acbx.axrrplxa.rxrrecle = acbx.axrfmba.fm1crecl);
                        acbx.axrrplxa.rxcdirrd = true;
                        t.zsoperation = BTROPS.B_UPDATE;
                        acbx.axrrplxa.rxrsyscl = 48;

                        byte[] areaB2 = new byte[((FMB1cm)acbx.axrfmba).fm2maxrl];
                        ByteBlock.Copy( areaB2, 0,
                                    acbx.axrrplxa.rxrareaa.Block, acbx.axrrplxa.rxrareaa.Offset,
                                    acbx.axrrplxa.rxcrecle);

                        s1 = Convert.ToInt16((acbx.axrrplxa.rxcrecle));
                        dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                        areaBh = GCHandle.Alloc(areaB2, GCHandleType.Pinned);
                        GCHandle key0h = GCHandle.Alloc(key0, GCHandleType.Pinned);
                        try {
                            dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                            areaBhh = Marshal.UnsafeAddrOfPinnedArrayElement(areaB2, 0);
                            IntPtr key0hh = Marshal.UnsafeAddrOfPinnedArrayElement(key0, 0);
                            zcsyscd = t.zsbretrn =
                                BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, areaBhh, ref s1, key0hh, (byte)key0.Length, Convert.ToSByte(-1));
                        } finally {
                            if(dsbh.IsAllocated)
                                dsbh.Free();
                            if(areaBh.IsAllocated)
                                areaBh.Free();
                            if(key0h.IsAllocated)
                                key0h.Free();
                        }
                        
                        if ((zcsyscd == 0))
                        {
                            zarplx.rxcsyscl = 48;
                            acbx.axrrplxa.rxcsyscl = 48;
                            zarplx.rxciortn = zcsyscd;
                        }
                        else
                        {
                            zarplx.rxciortn = zcsyscd;
                            acbx.axrrplxa.rxrfldcd = 1;
                            yshwioer(zarcb, zarplx);
                            zcsyscd = zarplx.rxcsarea;
                        }
                    }
                }
                else
                {//Write
                    /*
                     *	Duplicate Recordの処理追加
                     *		Secondary KeyにDuplicate KeyがNOを指定された場合でも，
                     *		既にSecondary Keyが設定されている場合，Duplicate 
                     *		Secondary Keyを指定してWriteを行う事が出来る。
                     *		この場合，Primary Keyの値が重複しても，
                     *		Duplicate Secondary Key指定でREADを実行すると重複する
                     *		Recordを読み出せる。
                     *		そのため，Primary Keyの値が一致するかを確認する。
                     */
                    if (((zarplx.rxroptcd & 0x10000000) == 0x10000000))
                    {
                        if ((acbx.a_kydup == 1))
                        {
                            t.zsoperation = (BTROPS)(0x003A);
                        }
                        else
                        {
                            t.zsoperation = (BTROPS)(0x003B);
                        }

                        byte[] areaB = new byte[((FMB1cm)acbx.axrfmba).fm2maxrl];
                        // Duplicate check before a write: a read by primary key that succeeds
                        // means the record exists, and the write is refused with 32515. Status 9
                        // lets the insert go ahead; any other error is reported.
                        byte[] wrtB = new byte[(int)acbx.axrkyinf.fk1reckl];
                        
                        base.ymoveky(zarplx.rxracbxa.axrfmba.fm1record, 
                                     wrtB, 
                                     0, 
                                     zarplx.rxracbxa.axrfmba);
                        s1 = (Convert.ToInt16(areaB.Length));

                        GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                        GCHandle areaBh = GCHandle.Alloc(areaB, GCHandleType.Pinned);
                        GCHandle wrtBh = GCHandle.Alloc(wrtB, GCHandleType.Pinned);
                        IntPtr dsbhh, areaBhh, wrtBhh;
                        try {
                            dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                            areaBhh = Marshal.UnsafeAddrOfPinnedArrayElement(areaB, 0);
                            wrtBhh = Marshal.UnsafeAddrOfPinnedArrayElement(wrtB, 0);
                            zcsyscd = t.zsbretrn =
                                    BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, areaBhh, ref s1, wrtBhh, Convert.ToByte(wrtB.Length), Convert.ToSByte(t.FileKeyNum[0]));
                        } finally {
                            if(dsbh.IsAllocated)
                                dsbh.Free();
                            if(areaBh.IsAllocated)
                                areaBh.Free();
                            if(wrtBh.IsAllocated)
                                wrtBh.Free();
                        }

                        if (((zcsyscd != 0)
                             && (zcsyscd != EBEOF)))
                        {
                            zarplx.rxciortn = zcsyscd;
                            acbx.axrrplxa.rxrfldcd = 1;
                            yshwioer(zarcb, zarplx);
                            zcsyscd = zarplx.rxcsarea;

                            return zcsyscd;
                        }
                        else if (zcsyscd == 0)
                        {
                            zarplx.rxciortn = zcsyscd = 32515;
                            acbx.axrrplxa.rxrfldcd = 1;
                            yshwioer(zarcb, zarplx);
                            zcsyscd = zarplx.rxcsarea;

                            return zcsyscd;
                        }
                    }

                    acbx.axrrplxa.rxrmodcb |= 64;
                    acbx.axrrplxa.rxcrecle = (acbx.axrrplxa.rxrrecle = acbx.axrfmba.fm1crecl);
                    t.zsoperation = BTROPS.B_INSERT;
                    acbx.axrrplxa.rxrsyscl = 32;

                    byte[] areaB2 = new byte[((FMB1cm)acbx.axrfmba).fm2maxrl];
                    ByteBlock.Copy( areaB2, 0,
                                acbx.axrrplxa.rxrareaa.Block, acbx.axrrplxa.rxrareaa.Offset,
                                acbx.axrrplxa.rxcrecle);

                    s1 = (Convert.ToInt16(acbx.axrrplxa.rxcrecle));

                    GCHandle dsbh2 = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                    GCHandle areaBh2 = GCHandle.Alloc(areaB2, GCHandleType.Pinned);
                    GCHandle key0h2 = GCHandle.Alloc(key0, GCHandleType.Pinned);
                    IntPtr dsbhh2, areaBhh2, key0hh2;
                    try {
                        dsbhh2 = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                        areaBhh2 = Marshal.UnsafeAddrOfPinnedArrayElement(areaB2, 0);
                        key0hh2 = Marshal.UnsafeAddrOfPinnedArrayElement(key0, 0);
                        zcsyscd = t.zsbretrn =
                            BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh2, areaBhh2, ref s1, key0hh2, (byte)key0.Length, Convert.ToSByte(-1));
                    } finally {
                        if(dsbh2.IsAllocated)
                            dsbh2.Free();
                        if(areaBh2.IsAllocated)
                            areaBh2.Free();
                        if(key0h2.IsAllocated)
                            key0h2.Free();
                    }
                }

                if ((zcsyscd == 0))
                {
                    zarplx.rxcsyscl = 32;
                    zarplx.rxciortn = zcsyscd;
                }
                else
                {
                    zarplx.rxciortn = zcsyscd;
                    acbx.axrrplxa.rxrfldcd = 1;
                    yshwioer(zarcb, zarplx);
                    zcsyscd = zarplx.rxcsarea;
                }
            }
            else
            {
                // Non-KSDS rewrite updates the record at the current position. The length the
                // engine returns is copied back into rxcrecle.
                if (((zarplx.rxroptcd & 0x00400000) == 0x00400000))
                {
                    acbx.axrrplxa.rxrmodcb |= 64;
                    acbx.axrrplxa.rxcrecle = (acbx.axrrplxa.rxrrecle = acbx.axrfmba.fm1crecl);
                    t.zsoperation = BTROPS.B_UPDATE;
                    acbx.axrrplxa.rxrsyscl = 48;
                    byte[] areaB = new byte[((FMB1cm)acbx.axrfmba).fm2maxrl];
                    ByteBlock.Copy( areaB, 0,
                                acbx.axrrplxa.rxrareaa.Block, acbx.axrrplxa.rxrareaa.Offset,
                                acbx.axrrplxa.rxcrecle);

                    s1 = (Convert.ToInt16(acbx.axrrplxa.rxcrecle));

                    GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                    GCHandle areaBh = GCHandle.Alloc(areaB, GCHandleType.Pinned);
                    GCHandle key0h = GCHandle.Alloc(key0, GCHandleType.Pinned);
                    IntPtr dsbhh, areaBhh, key0hh;
                    try {
                        dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                        areaBhh = Marshal.UnsafeAddrOfPinnedArrayElement(areaB, 0);
                        key0hh = Marshal.UnsafeAddrOfPinnedArrayElement(key0, 0);
                        zcsyscd = ((Btrieve)acbx.a_sysflh).zsbretrn =
                            BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, areaBhh, ref s1, key0hh, (byte)key0.Length, Convert.ToSByte(-1));
                    } finally {
                        if(dsbh.IsAllocated)
                            dsbh.Free();
                        if(areaBh.IsAllocated)
                            areaBh.Free();
                        if(key0h.IsAllocated)
                            key0h.Free();
                    }
                    
                    acbx.axrrplxa.rxcrecle = s1;
                    ByteBlock.Copy(acbx.axrrplxa.rxrareaa.Block, acbx.axrrplxa.rxrareaa.Offset, areaB, 0, acbx.axrrplxa.rxcrecle);

                    if ((zcsyscd == 0))
                    {
                        zarplx.rxcsyscl = 48;
                        zarplx.rxciortn = zcsyscd;
                    }
                    else
                    {
                        zarplx.rxciortn = zcsyscd;
                        acbx.axrrplxa.rxrfldcd = 1;
                        yshwioer(zarcb, zarplx);
                        zcsyscd = zarplx.rxcsarea;
                    }
                }
                else
                {
                    acbx.axrrplxa.rxrmodcb |= 64;
                    acbx.axrrplxa.rxcrecle = (acbx.axrrplxa.rxrrecle = acbx.axrfmba.fm1crecl);
                    t.zsoperation = BTROPS.B_INSERT;
                    acbx.axrrplxa.rxrsyscl = 32;
                    byte[] areaB = new byte[((FMB1cm)acbx.axrfmba).fm2maxrl];
                    ByteBlock.Copy( areaB, 0,
                                acbx.axrrplxa.rxrareaa.Block, acbx.axrrplxa.rxrareaa.Offset,
                                acbx.axrrplxa.rxcrecle);

                    s1 = (Convert.ToInt16(acbx.axrrplxa.rxcrecle));
                    byte[] fnm = new byte[255];

                    GCHandle dsbh = GCHandle.Alloc(t.zgbpsblk, GCHandleType.Pinned);
                    GCHandle areaBh = GCHandle.Alloc(areaB, GCHandleType.Pinned);
                    GCHandle fnmh = GCHandle.Alloc(fnm, GCHandleType.Pinned);
                    IntPtr dsbhh, areaBhh, fnmhh;
                    try {
                        dsbhh = Marshal.UnsafeAddrOfPinnedArrayElement(t.zgbpsblk, 0);
                        areaBhh = Marshal.UnsafeAddrOfPinnedArrayElement(areaB, 0);
                        fnmhh = Marshal.UnsafeAddrOfPinnedArrayElement(fnm, 0);
                        zcsyscd = t.zsbretrn =
                            BtrCall.BTRCALL((ushort)t.zsoperation, dsbhh, areaBhh, ref s1, fnmhh, 0, Convert.ToSByte(-1));
                    } finally {
                        if(dsbh.IsAllocated)
                            dsbh.Free();
                        if(areaBh.IsAllocated)
                            areaBh.Free();
                        if(fnmh.IsAllocated)
                            fnmh.Free();
                    }

                    acbx.axrrplxa.rxcrecle = s1;
                }

                if ((zcsyscd == 0))
                {
                    zarplx.rxcsyscl = 32;
                    zarplx.rxciortn = zcsyscd;
                }
                else
                {
                    zarplx.rxciortn = zcsyscd;
                    acbx.axrrplxa.rxrfldcd = 1;
                    yshwioer(zarcb, zarplx);
                    zcsyscd = zarplx.rxcsarea;
                }
            }

            return zcsyscd;
        }

        /// <summary>
        /// Returns the native key number whose segment specs all equal those of runtime key
        /// zakeynum, or -1 if none matches. On a match, zaseg_offset gets that key's first segment
        /// index in Target.
        /// </summary>
        internal int SerchKeyNumFromSeg(ZGBIXFSP Source, ZGBIXFSP Target, int zakeynum, ref int zaseg_offset)
        {
            int i;

            int pos_source = Source.GetPosSeg(zakeynum);
            int seg_source = Source.GetKeySegumentNumber(zakeynum);
            int pos_target = 0;
            int seg_target;
            int ret = -1;

            for(i = 0; i < Target.zgbixnum; i++) {
                pos_target = Target.GetPosSeg(i);
                seg_target = Target.GetKeySegumentNumber(i);
                if(seg_target == seg_source) {
                    int j;
                    int count = seg_source;
                    // count reaches 0 only if every segment compares equal, so a key matches only
                    // on all its segments.
                    for(j = 0; j < seg_source; j++) {
                        if(CompareKeySpecify(Target.zgbkybuf[j+pos_target], Source.zgbkybuf[j+pos_source]) == ZCBOPNML)
                            count--;
                    }
                    if(count == 0) {
                        ret = i;
                        break;
                    }
                }
            }
            if(ret >= 0) {
                zaseg_offset = pos_target;
            }

            return ret;
        }

        /// <summary>
        /// Returns ZCBOPNML (0) when position, length, duplicate bit and type match, or a distinct
        /// code per mismatch. Of the flags, only the duplicate bit is compared.
        /// </summary>
        internal int CompareKeySpecify(ZGBKYSPC TargetKeySpecify, ZGBKYSPC SourceKeySpecify)
        {
            if(TargetKeySpecify.zgbkypos != SourceKeySpecify.zgbkypos) {
                return 32529;
            }
            if(TargetKeySpecify.zgbkylen != SourceKeySpecify.zgbkylen) {
                return 32530;
            }
            if((TargetKeySpecify.zgbkyflg & ZCDUPKEY) != (SourceKeySpecify.zgbkyflg & ZCDUPKEY)) {
                return 32528;
            }
            if(TargetKeySpecify.zgbkytp != SourceKeySpecify.zgbkytp) {
                return 32531;
            }
            return ZCBOPNML;
        }

        /// <summary>
        /// Native layout of the 16-byte file spec header. The index count byte zgbixnum sits at
        /// offset 4, and GetTotalKeySegmentNumberFromIntPtr reads it there.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct struct_ZGBIXFSP
        {
            public short zgbrecln;
            public short zgbpgsiz;
            public byte zgbixnum;
            public byte zgbixver;
            public short zgbirsv1;
            public short zgbirsv11;
            public short zgbflag;
            public ushort zgbirsv2;
            public short zgbpalpn;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class class_ZGBIXFSP
        {
            public short zgbrecln;
            public short zgbpgsiz;
            public byte zgbixnum;
            public byte zgbixver;
            public short zgbirsv1;
            public short zgbirsv11;
            public short zgbflag;
            public ushort zgbirsv2;
            public short zgbpalpn;
            public class_ZGBIXFSP() {
                zgbrecln = 0 ;
                zgbpgsiz = 0 ;
                zgbixnum = 0 ;
                zgbixver = 0 ;
                zgbixver = 0 ;
                zgbirsv1 = 0 ;
                zgbirsv11 = 0 ;
                zgbflag = 0 ;
                zgbflag = 0 ;
                zgbirsv2 = 0 ;
                zgbpalpn = 0 ;
            }
        }
        
        /// <summary>
        /// Managed copy of the file spec header plus its key segment specs. zgbkybuf must be
        /// allocated with room for every segment before PtrToClass or ClassToPtr is used.
        /// </summary>
        public class ZGBIXFSP
        {
            public short zgbrecln;
            public short zgbpgsiz;
            public byte zgbixnum;
            public byte zgbixver;
            public short zgbirsv1;
            public short zgbirsv11;
            public short zgbflag;
            public ushort zgbirsv2;
            public short zgbpalpn;
            public ZGBKYSPC[] zgbkybuf;

            public ZGBIXFSP() {
                zgbrecln = 0 ;
                zgbpgsiz = 0 ;
                zgbixnum = 0 ;
                zgbixver = 0 ;
                zgbixver = 0 ;
                zgbirsv1 = 0 ;
                zgbirsv11 = 0 ;
                zgbflag = 0 ;
                zgbflag = 0 ;
                zgbirsv2 = 0 ;
                zgbpalpn = 0 ;
            }

            /// <summary>
            /// Writes the header, then each segment at 16 + 16*i. The native block must hold 16 +
            /// 16 * total segments bytes.
            /// </summary>
            public void ClassToPtr(IntPtr ptr)
            {
                struct_ZGBIXFSP data = new struct_ZGBIXFSP();
                data.zgbrecln = this.zgbrecln;
                data.zgbpgsiz = this.zgbpgsiz;
                data.zgbixnum = this.zgbixnum;
                data.zgbixver = this.zgbixver;
                data.zgbirsv1 = this.zgbirsv1;
                data.zgbirsv11 = this.zgbirsv11;
                data.zgbflag = this.zgbflag;
                data.zgbirsv2 = this.zgbirsv2;
                data.zgbpalpn = this.zgbpalpn;
                Marshal.StructureToPtr(data, ptr, true);
                if(this.zgbixnum != 0) {
                    short i;
                    short numberOfSegment = this.GetTotalKeySegmentNumber();
                    for(i = 0; i < numberOfSegment; i++) {
                        zgbkybuf[i].ClassToPtr(ptr, i);
                    }
                }
            }

            /// <summary>
            /// The segment count comes from the native block itself, not from zgbkybuf, so zgbkybuf
            /// must be at least that long.
            /// </summary>
            public void PtrToClass(IntPtr ptr)
            {
                class_ZGBIXFSP data = new class_ZGBIXFSP();
                Marshal.PtrToStructure(ptr, data);
                this.zgbrecln = data.zgbrecln;
                this.zgbpgsiz = data.zgbpgsiz;
                this.zgbixnum = data.zgbixnum;
                this.zgbixver = data.zgbixver;
                this.zgbirsv1 = data.zgbirsv1;
                this.zgbirsv11 = data.zgbirsv11;
                this.zgbflag = data.zgbflag;
                this.zgbirsv2 = data.zgbirsv2;
                this.zgbpalpn = data.zgbpalpn;
                if(this.zgbixnum != 0) {
                    short i;
                    short numberOfSegment = this.GetTotalKeySegmentNumberFromIntPtr(ptr);
                    for(i = 0; i < numberOfSegment; i++) {
                        zgbkybuf[i].PtrToClass(ptr, i);
                    }
                }
            }

            /// <summary>
            /// Returns the index of the first segment of key number keynumber, counting one key for
            /// each segment without the continuation flag. For example, flags [SEG, -, -] give key
            /// 0 at 0, key 1 at 2 and key 2 at 3.
            /// </summary>
            internal short GetPosSeg(int keynumber)
            {
                short i;
                short cnt = 0;
                for(i = 0; cnt != keynumber; i++) {
                    if(i > zgbkybuf.GetLength(0)) {
                        break;
                    }
                    if((zgbkybuf[i].zgbkyflg & ZCSEGKEY) != ZCSEGKEY) {
                        cnt++;
                    }
                }
                return i;
            }

            internal short GetPosSegFromIntPtr(IntPtr ptr, int keynumber)
            {
                short i;
                short cnt = 0;
                ZGBKYSPC keyseg = new ZGBKYSPC();
                for(i = 0; cnt != keynumber; i++) {
                    keyseg.PtrToClass(ptr, i);
                    if((keyseg.zgbkyflg & ZCSEGKEY) != ZCSEGKEY) {
                        cnt++;
                    }
                }
                return i;
            }

            internal short GetKeySegumentNumber(int keynumber)
            {
                short i, j;
                i = GetPosSeg(keynumber);
                // Counts segments from the key's first one until the first segment without the
                // continuation flag; that segment is counted too. For example, [SEG, SEG, -] gives
                // 3.
                for(j = 1; (zgbkybuf[i+j-1].zgbkyflg & ZCSEGKEY) == ZCSEGKEY; j++) {}
                return j;
            }

            internal short GetKeySegumentNumberFromIntPtr(IntPtr ptr, int keynumber)
            {
                short i, j;
                ZGBKYSPC keyseg = new ZGBKYSPC();
                i = GetPosSegFromIntPtr(ptr, keynumber);
                j = 1;
                keyseg.PtrToClass(ptr, i+j-1);
                while((keyseg.zgbkyflg & ZCSEGKEY) == ZCSEGKEY) {
                    j++;
                    keyseg.PtrToClass(ptr, i+j-1);
                }
                return j;
            }

            internal short GetTotalKeySegmentNumber()
            {
                short i;
                short result = 0;
                if(zgbixnum == 0) {
                    return 0;
                }
                for(i = 0; i < zgbixnum; i++) {
                    result += GetKeySegumentNumber(i);
                }
                return result;
            }

            internal short GetTotalKeySegmentNumberFromIntPtr(IntPtr ptr)
            {
                short i;
                short result = 0;
                // Offset 4 of the header is zgbixnum, the number of keys.
                byte typeIndex = System.Runtime.InteropServices.Marshal.ReadByte(ptr, 4);
                if(typeIndex == 0) {
                    return 0;
                }
                for(i = 0; i < typeIndex; i++) {
                    result += GetKeySegumentNumberFromIntPtr(ptr, i);
                }
                return result;
            }
        }


        /// <summary>
        /// Per-file native state. zgbpsblk is the 256-byte position block that every call for this
        /// file must pass. The Last* flags carry read and start context between calls.
        /// </summary>
        internal class Btrieve
        {
            public short zsbretrn;
            public short zsbkeynm;
            public byte[] zgbpsblk;
            public ZGBIXFSP zg_bixsp;
            public IntPtr zg_bixsp_ptr;
            public short zsbdatln;
            public int zgbkycnt;
            public BTROPS zsoperation;
            public byte[] FileKeyNum;
            public int[] FileKeySeg;
            public short LastProcessKeyNumber;
            public bool LastStartBackward;
            public bool IsAlreadyCreateOpened;
            public bool LastStart;
            public bool LastOpen;
            public Btrieve()
            {
                zgbpsblk = new byte[256];
                zg_bixsp = new ZGBIXFSP();
                FileKeyNum = new byte[ZCBMXSEG];
                FileKeySeg = new int[ZCBMXSEG];
                zg_bixsp_ptr = (IntPtr)0;
                LastStart = false;
                LastOpen = false;
            }

            /// <summary>
            /// Frees the native file spec block, which is allocated in ygenacb. Nothing frees it
            /// earlier, so it lives until this object is collected.
            /// </summary>
            ~Btrieve()
            {
                if (zg_bixsp_ptr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(zg_bixsp_ptr);
                }
            }
        }

        /// <summary>
        /// Native operation codes. The lock values 100-400 are biases added to a get or step code,
        /// not operations by themselves.
        /// </summary>
        public enum BTROPS : ushort
        {
            B_OPEN = 0,
            B_CLOSE = 1,
            B_INSERT = 2,
            B_UPDATE = 3,
            B_DELETE = 4,
            B_GET_EQUAL = 5,
            B_GET_NEXT = 6,
            B_GET_PREVIOUS = 7,
            B_GET_GREATER = 8,
            B_GET_GTEQ = 9,
            B_GET_LESS_THAN = 10,
            B_GET_LESS_THAN_EQUAL = 11,
            B_GET_FIRST = 12,
            B_GET_LAST = 13,
            B_CREATE = 14,
            B_GET_STAT = 15,
            B_BEGIN_TRAN = 19,
            B_END_TRAN = 20,
            B_ABORT_TRAN = 21,
            B_GET_POSITION = 22,
            B_GET_DIRECT_REC = 23,
            B_STEP_NEXT = 24,
            B_STOP = 25,
            B_VERSION = 26,
            B_UNLOCK = 27,
            B_RESET = 28,
            B_STEP_FIRST = 33,
            B_STEP_LAST = 34,
            B_STEP_PREVIOUS = 35,
            B_GET_NEXT_EXTENDED = 36,
            B_SINGLE_WAIT_LOCK = 100,
            B_SINGLE_NOWAIT_LOCK = 200,
            B_MULTIPLE_WAIT_LOCK = 300,
            B_MULTIPLE_NOWAIT_LOCK = 400
        }
        internal class BtrCall
        {
            public const string BTRVLIB = "w3btrv7.dll";
            /// <summary>
            /// Every call passes the position block, a data buffer, a data length that the engine
            /// may change, a key buffer, the key buffer length and the key number.
            /// </summary>
            [DllImport(BTRVLIB, EntryPoint="BTRCALL", CharSet=CharSet.Ansi)]
            public static extern short BTRCALL(
                ushort operation,
                IntPtr zsppsb,
                IntPtr zspdbuf,
                ref short dataLength,
                IntPtr zspbtrv, 
                byte keyLength,
                sbyte keyNum
                );
        }

        /// <summary>
        /// One 16-byte key segment entry: position(2), length(2), flags(2), reserved(4), type(1),
        /// reserved(1), reserved(4).
        /// </summary>
        public class ZGBKYSPC
        {
            public ushort zgbkypos;
            public ushort zgbkylen;
            public ushort zgbkyflg;
            public uint zgbkrsv1;
            public byte zgbkytp;
            public byte zgbkrsv21;
            public uint zgbkrsv22;
            [StructLayout(LayoutKind.Sequential)]
            public class cl_keyseg {
                    public byte[] keyseg = new byte[16];
            }

            public ZGBKYSPC()
            {
                    zgbkypos = 0;
                    zgbkylen = 0;
                    zgbkyflg = 0;
                    zgbkytp = 0;
                    zgbkrsv1 = 0;
                    zgbkrsv21 = 0;
                    zgbkrsv22 = 0;
            }
            /*
             * ClassToPtr()
             * Arguments
             *   IntPtr ptr: index file packed status specifier
             *   int segnum: segment number in over-all ptr of index file packed status specifier
             */
            public void ClassToPtr(IntPtr ptr, int segnum)
            {
                cl_keyseg keyData = new cl_keyseg();

                byte[] pos = BitConverter.GetBytes(this.zgbkypos);
                byte[] len = BitConverter.GetBytes(this.zgbkylen);
                byte[] flg = BitConverter.GetBytes(this.zgbkyflg);
                byte[] rsv1 = BitConverter.GetBytes(this.zgbkrsv1);
                // Only the low byte is copied. BitConverter is little-endian on the platforms .NET
                // Framework runs on, so byte 0 is the original value.
                byte[] tp = BitConverter.GetBytes((short)this.zgbkytp); // size orig as 1byte therefore conv to short
                byte[] rsv21 = BitConverter.GetBytes((short)this.zgbkrsv21); // size orig as 1byte therefore conv to short
                byte[] rsv22 = BitConverter.GetBytes(this.zgbkrsv22);


                Pelvitia.COBOL.Runtime.ByteBlock.Copy(keyData.keyseg, 0, pos, 0, 2);
                Pelvitia.COBOL.Runtime.ByteBlock.Copy(keyData.keyseg, 2, len, 0, 2);
                Pelvitia.COBOL.Runtime.ByteBlock.Copy(keyData.keyseg, 4, flg, 0, 2);
                Pelvitia.COBOL.Runtime.ByteBlock.Copy(keyData.keyseg, 6, rsv1, 0, 4);
                Pelvitia.COBOL.Runtime.ByteBlock.Copy(keyData.keyseg, 10, tp, 0, 1);
                Pelvitia.COBOL.Runtime.ByteBlock.Copy(keyData.keyseg, 11, rsv21, 0, 1);
                Pelvitia.COBOL.Runtime.ByteBlock.Copy(keyData.keyseg, 12, rsv22, 0, 4);

                // Segment entries start after the 16-byte header. For example, segment 2 starts at
                // 16 + 2*16 = 48 bytes from ptr.
                if(System.IntPtr.Size == 4) {
                    int ptrLocation = ptr.ToInt32() + 16 + (segnum * 16);
                    int i;
                    for(i = 0; i < keyData.keyseg.Length; i++) {
                        Marshal.WriteByte((System.IntPtr)ptrLocation, keyData.keyseg[i]);
                        ptrLocation++;
                    }
                    
                } else {
                    long ptrLocation = ptr.ToInt64() + 16 + (segnum * 16);
                    int i;
                    for(i = 0; i < keyData.keyseg.Length; i++) {
                        Marshal.WriteByte((System.IntPtr)ptrLocation, keyData.keyseg[i]);
                        ptrLocation++;
                    }
                }
            }

            public void PtrToClass(IntPtr ptr, int segnum)
            {
                cl_keyseg keyData = new cl_keyseg();

                if(System.IntPtr.Size == 4) {
                    int ptrLocation = ptr.ToInt32() + 16 + (segnum * 16);
                    for(int i = 0; i < keyData.keyseg.Length; i++) {
                        keyData.keyseg[i] = Marshal.ReadByte((System.IntPtr)ptrLocation, 0);
                        ptrLocation++;
                    }
                } else {
                    long ptrLocation = ptr.ToInt64() + 16 + (segnum * 16);
                    for(int i = 0; i < keyData.keyseg.Length; i++) {
                        keyData.keyseg[i] = Marshal.ReadByte((System.IntPtr)ptrLocation, 0);
                        ptrLocation++;
                    }
                }

                this.zgbkypos =     BitConverter.ToUInt16(keyData.keyseg,  0);
                this.zgbkylen =     BitConverter.ToUInt16(keyData.keyseg,  2);
                this.zgbkyflg =     BitConverter.ToUInt16(keyData.keyseg,  4);
                this.zgbkrsv1 =     BitConverter.ToUInt32(keyData.keyseg,  6);
                this.zgbkytp =      keyData.keyseg[10];
                this.zgbkrsv21 =    keyData.keyseg[11];
                this.zgbkrsv22 =    BitConverter.ToUInt32(keyData.keyseg, 12);
            }
        }
    }
}
