/*
 * Loads a native sort library named in the registry and drives it through P/Invoke.
 * Initial_ZGBSRTAD reads the library path and version, loads the DLL, resolves its entry points
 * and records what it supports as bits in bsinfflg. cbsopen, cbsclse, cbsput, cbsget and cbsmrge
 * each pack the caller's BSRT structures into fixed-length byte blocks, call the native function,
 * then unpack the blocks back into the structures. When BS_PWSRT is set, calls go through the
 * addresses resolved at load time or returned by open; otherwise they go to the direct NativeSort
 * imports. The calls must run in order: Initial_ZGBSRTAD, then cbsopen (which allocates the pinned
 * function area that cbsclse reuses), then record calls, then cbsclse and Final_SWAcm; the
 * finalizer releases the library handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Security;
using Pelvitia.COBOL;

using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Sort
{
    /// <summary>
    /// Each instance holds one library handle and one set of capability flags, so every sort call
    /// made through an instance follows the outcome of its own Initial_ZGBSRTAD.
    /// </summary>
    public class ZGBSRTAD : IComSortDriver
    {
        /// <summary>
        /// P-S領域に資源情報を退避する際に使用。
        /// </summary>
        private int bsize;
        #region フラグ・資源情報退避グループ
        /// <summary>
        /// Bit set tested with the BS_ masks below; reset to zero at the start of Initial_ZGBSRTAD
        /// and read by every cbs method to choose its call path.
        /// </summary>
        public byte bsinfflg = 0;                             // フラグ
        /// <summary>
        /// 255 - 127 = 128 (0x80), the highest bit; each mask below is a distinct single bit.
        /// </summary>
        public const byte BS_PSREG = System.Byte.MaxValue - 127;                       // P-S領域の資源情報の退避があるか
        /// <summary>
        /// 255 - 191 = 64 (0x40); no shown method sets or tests this bit.
        /// </summary>
        public const byte BS_SOMGF = System.Byte.MaxValue - 191;                       // ソートライブラリが行うべき情報出力の一部アボートを回避させるか
        /// <summary>
        /// 255 - 223 = 32 (0x20); when set, calls go through the resolved function addresses
        /// instead of the static NativeSort imports.
        /// </summary>
        public const byte BS_PWSRT = System.Byte.MaxValue - 223;                       // Power-Sortがバインドされているか
        /// <summary>
        /// 255 - 239 = 16 (0x10); set when the loaded library exports bsrtthrsafe.
        /// </summary>
        public const byte BS_THRSF = System.Byte.MaxValue - 239;                       // ソートライブラリがスレッド対応しているか
        /// <summary>
        /// 255 - 247 = 8 (0x08); when set, record calls pass a packed 88-byte block built by
        /// build_bsrec instead of the unmanaged fix_bsrec structure held in SWAcm.
        /// </summary>
        public const byte BS_BSRECM = System.Byte.MaxValue - 247;                       // ソートライブラリが拡張BSRECを使用するか
        #endregion
        #region Sort用変数グループ
        /// <summary>
        /// Holds the Win32 last-error value captured when LoadLibrary or GetProcAddress fails;
        /// GetSortBserrCode returns it.
        /// </summary>
        public uint bserrcod = 0;                 // ソートライブラリの異常終了時のエラーコードを保持
        #endregion
        #region ソートライブラリ操作変数グループ
        /// <summary>
        /// Zero whenever no library is held; the finalizer frees it only when it is nonzero.
        /// </summary>
        private IntPtr zshandl;             // ソートライブラリのハンドル
        /// <summary>
        /// Resolved in Initial_ZGBSRTAD and passed to NativeSort.pwbsopen as the function to call.
        /// </summary>
        private IntPtr ad_bsopen;           // ソートライブラリのbsopenのアドレス
        private IntPtr ad_bsclse;           // ソートライブラリのbsclseのアドレス
        /// <summary>
        /// These three addresses are first resolved by name and then replaced at the end of cbsopen
        /// with the addresses the open call writes back into bsrtfunc.
        /// </summary>
        private IntPtr ad_bsput;            // ソートライブラリのbsputのアドレス
        private IntPtr ad_bsget;            // ソートライブラリのbsgetのアドレス
        private IntPtr ad_bsmrge;           // ソートライブラリのbsmrgeのアドレス
        #endregion
        #region ソートライブラリ情報取得変数グループ
        /// <summary>
        /// SetLastError = true lets Marshal.GetLastWin32Error return the failure code after a zero
        /// result.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        [SuppressUnmanagedCodeSecurity]
        private static extern IntPtr LoadLibrary(string DllName);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        [SuppressUnmanagedCodeSecurity]
        private static extern IntPtr GetProcAddress(IntPtr Handle, string ProcName);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int FreeLibrary(IntPtr Handle);
        #endregion
        #region WINDOWS TCPSORT 外部資源名(定数)
        private string liblclname1 = new string(' ', 1025);
        #endregion

        #region PowerSort DLL名及び退避用変数
        /// <summary>
        /// Path read from the registry value Dll_Name; it keeps its value even when the version
        /// check later decides not to load the library.
        /// </summary>
        public string bslibnm = "";                     //Dll のRegisterに登録されているパス
        #endregion

        #region レジストリー用キーワード
        /// <summary>
        /// Opened under HKEY_LOCAL_MACHINE; if the key is missing, no library is loaded and no
        /// error is recorded.
        /// </summary>
        private string zssubkey = "SOFTWARE\\Pelvitia\\PowerSORT";
        #endregion
        /// <summary>
        //照合順序を含むレコードの位置の取得
        /// </summary>
        public int colseqchk(SWAcm.BSRTKEY bsrtkey)
        {
            // Returns 1 as soon as any key entry has key_type 202, else 0; with entry_no 0 the
            // loop does not run and the result is 0. cbsopen uses this to decide whether a
            // collating sequence table address must be stored in the keys.
            for (uint colseqloop = 0; colseqloop < (ulong)bsrtkey.entry_no; colseqloop++)
            {
                if (bsrtkey.key_entry[colseqloop].key_type == 202)
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Releases the library handle at finalization, because Initial_ZGBSRTAD keeps the DLL
        /// loaded once all entry points resolve.
        /// </summary>
        ~ZGBSRTAD()
        {
            //---------------------------------
            //　#.ソートライブラリのFreeLibrary
            //---------------------------------
            if (zshandl != (IntPtr)0)
            {
                FreeLibrary(zshandl);

            }
            // Clearing the handle keeps a second release from being attempted on the same value.
            zshandl = (IntPtr)0;
        }

        /// <summary>
        //ソーストレイスリードにハンドルを取得
        /// </summary>
        public void Initial_ZGBSRTAD(PCB zapcba, SMB0cm zpsmb0p)
        {
            // Every flag and the library name are reset first, so a repeated call starts from a
            // clean state; the two masking lines that follow leave the already-zero byte
            // unchanged.
            zshandl = (IntPtr)0;
            bsinfflg = 0;
            bsinfflg = (byte)( bsinfflg & ~BS_PWSRT );
            bsinfflg = (byte)( bsinfflg & ~BS_PSREG );
            bslibnm = "";
            IntPtr zdaspth;
            string zsresult;
            // Errors are reported to the caller through this SWA area and through bit 4 of
            // sm0flag1 rather than by a return value.
            SWAcm zaswa01 = zpsmb0p.sm0swapt;
            //実行形式がネイティブイメージの場合レジストリーをみない。
            if (zapcba.PCBBAZURE)
            {
                bsize = 0;
                return;
            }
            {
                //===============================
                //  ランタイムに関する情報取得
                //===============================
                {
                    Microsoft.Win32.RegistryKey zrgkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(zssubkey);
                    if (zrgkey == null)
                    {
                        bsize = 0;
                    }
                    else
                    {
                        // A present key without Dll_Name is treated as an error: swaerrcd 97 is
                        // recorded, BS_PSREG is set, bit 4 of sm0flag1 is set and nothing is
                        // loaded.
                        zsresult = (string)zrgkey.GetValue("Dll_Name");
                        if (zsresult == null)
                        {
                            zrgkey = null;
                            zaswa01.swaerrcd = 97;
                            bsinfflg = (byte)(bsinfflg | BS_PSREG);
                            zpsmb0p.sm0flag1 = (byte)(zpsmb0p.sm0flag1 | 4);
                            return;
                        }
                        // Any nonempty path makes bsize nonzero; an empty string gives 0 and so
                        // skips loading later.
                        bsize = (int)zsresult.Length;
                        bslibnm = zsresult;

                        // 資源情報退避に使える十分な大きさのエリアを持っているという前提。
                        string zsver = (string)zrgkey.GetValue("Ver");
                        // A missing Ver value or one that String.Compare orders before V02.0L30
                        // (for example V02.0L20) resets bsize to 0, so the library is neither
                        // loaded nor flagged.
                        if (zsver == null)
                        {
                            bsize = 0;
                        }
                        else if (String.Compare(zsver, "V02.0L30") < 0)
                        {
                            // Ver情報ありだけど、バージョンが「V02.0L30」より前だと、退避域に十分な領域を持っていないと
                            // 思われるので退避しない。
                            bsize = 0;
                        }
                    }
                    zrgkey = null;
                }
                // Only the path where Dll_Name was found and Ver passed the comparison reaches
                // LoadLibrary.
                if (bsize != 0) // ※上記で十分でないと判定されたら何もしない。
                {
                    // The flag is set before loading so later checks see it; it is cleared again
                    // if LoadLibrary fails.
                    bsinfflg = (byte)(bsinfflg | BS_PWSRT);
                    //===============================  
                    //  #ソートライブラリのLoadLibrary
                    //===============================
                    zshandl = LoadLibrary(bslibnm);
                    // A failed load records the Win32 error, swaerrcd 97 and bit 4 of sm0flag1,
                    // and clears BS_PWSRT so later calls take the static import path.
                    if (zshandl == (IntPtr)0)
                    {
                        bserrcod = (uint)Marshal.GetLastWin32Error();
                        zaswa01.swaerrcd = 97;
                        zpsmb0p.sm0flag1 = (byte)(zpsmb0p.sm0flag1 | 4);
                        bsize = 0;
                        bsinfflg = (byte)( bsinfflg & ~BS_PWSRT );
                        return;
                    }

                }
                else
                {
                    return;
                }
                //===============================  
                //  #ソートライブラリ情報取得
                //===============================
                {
                    // Optional export probes: a missing bsrtthrsafe or bsrtmanagedmem is not an
                    // error and only leaves BS_THRSF or BS_BSRECM clear.
                    zdaspth = GetProcAddress(zshandl, "bsrtthrsafe");
                    if (zdaspth != (IntPtr)0)
                    {
                        bsinfflg = (byte)(bsinfflg | BS_THRSF);
                    }
                    // ソートライブラリがPowerSortの場合、bsrtmanagedmem関数の存在チェック。
                    if ((bsinfflg & BS_PWSRT) != (byte)0)
                    {
                        zdaspth = GetProcAddress(zshandl, "bsrtmanagedmem");
                        if (zdaspth != (IntPtr)0)
                        {
                            bsinfflg = (byte)(bsinfflg | BS_BSRECM);
                        }
                    }
                    //==============================================
                    //Initialize中はfreeLibraryを実行しない。
                    //Finalize中にfreeLibraryを実行する。
                    //==============================================
                    ad_bsopen = zdaspth = GetProcAddress(zshandl, "bsrtopen");
                    if (zdaspth == (IntPtr)0)
                    {
                        zaswa01.swaerrcd = 97;
                        bserrcod = (uint)Marshal.GetLastWin32Error();
                        zpsmb0p.sm0flag1 = (byte)(zpsmb0p.sm0flag1 | 4);
                        FreeLibrary(zshandl);
                        zshandl = (IntPtr)0;
                        return;
                    }
                    ad_bsclse = zdaspth = GetProcAddress(zshandl, "bsrtclse");
                    if (zdaspth == (IntPtr)0)
                    {
                        zaswa01.swaerrcd = 97;
                        bserrcod = (uint)Marshal.GetLastWin32Error();
                        zpsmb0p.sm0flag1 = (byte)(zpsmb0p.sm0flag1 | 4);
                        FreeLibrary(zshandl);
                        zshandl = (IntPtr)0;
                        return;
                    }
                    ad_bsput = zdaspth = GetProcAddress(zshandl, "bsrtput");
                    if (zdaspth == (IntPtr)0)
                    {
                        zaswa01.swaerrcd = 97;
                        bserrcod = (uint)Marshal.GetLastWin32Error();
                        zpsmb0p.sm0flag1 = (byte)(zpsmb0p.sm0flag1 | 4);
                        FreeLibrary(zshandl);
                        zshandl = (IntPtr)0;
                        return;
                    }
                    ad_bsget = zdaspth = GetProcAddress(zshandl, "bsrtget");
                    if (zdaspth == (IntPtr)0)
                    {
                        zaswa01.swaerrcd = 97;
                        bserrcod = (uint)Marshal.GetLastWin32Error();
                        zpsmb0p.sm0flag1 = (byte)(zpsmb0p.sm0flag1 | 4);
                        FreeLibrary(zshandl);
                        zshandl = (IntPtr)0;
                        return;
                    }
                    ad_bsmrge = zdaspth = GetProcAddress(zshandl, "bsrtmrge");
                    if (zdaspth == (IntPtr)0)
                    {
                        zaswa01.swaerrcd = 97;
                        bserrcod = (uint)Marshal.GetLastWin32Error();
                        zpsmb0p.sm0flag1 = (byte)(zpsmb0p.sm0flag1 | 4);
                        FreeLibrary(zshandl);
                        zshandl = (IntPtr)0;
                        return;
                    }
                    if ((bsinfflg & BS_PWSRT) == (byte)0)  // Cobol-Sortの場合は、初期化時にFreelibraryして、
                    {                                      // 後で使う場合は、LoadLibraryし直す。
                        FreeLibrary(zshandl);              // 理由:LoadLibraryによる二重織込み防止のため。(Main99)
                        zshandl = (IntPtr)0;
                    }
                }
            }

        }

        /// <summary>
        //キーエントリ情報を固定長エリアにブロックします。
        /// </summary>
        public void build_bskey(ref byte[] bskey, SWAcm.BSRTKEY bsrtkey)
        {
            ulong nloop;
            // The block starts with entry_no as an 8-byte little-endian count, then 32 bytes per
            // key; the caller must size bskey to 8 + 32 * entry_no, as cbsopen does.
            byte[] temp_byte = BitConverter.GetBytes((ulong)bsrtkey.entry_no);
            ByteBlock.Copy(bskey, 0, temp_byte, 0, 8);

            int kloop = 0;
            for (nloop = 0; nloop < (ulong)bsrtkey.entry_no; nloop++)
            {
                // Each key field is converted to bytes first and then copied at its fixed offset
                // within the 32-byte entry.
                byte[] key_position = BitConverter.GetBytes((ulong)bsrtkey.key_entry[nloop].key_position);
                byte[] key_length = BitConverter.GetBytes((ulong)bsrtkey.key_entry[nloop].key_length);
                byte[] key_type = BitConverter.GetBytes((short)bsrtkey.key_entry[nloop].key_type);
                byte[] key_order = BitConverter.GetBytes((short)bsrtkey.key_entry[nloop].key_order);
                byte[] key_option = BitConverter.GetBytes((short)bsrtkey.key_entry[nloop].key_option);
                byte[] key_option2 = BitConverter.GetBytes((short)bsrtkey.key_entry[nloop].key_option2);
                byte[] key_reserve = BitConverter.GetBytes(bsrtkey.key_entry[nloop].reserve);
                byte[] key_offset = BitConverter.GetBytes((ulong)bsrtkey.key_entry[nloop].subfield_addr);
                // Entry layout: position at 0, length at 8, type, order, option and option2 as
                // single bytes at 16 to 19, reserve at 20 to 23, subfield address at 24. For the
                // third key (kloop 64), the type byte lands at 8 + 64 + 16 = 88.
                ByteBlock.Copy(bskey, 8 + kloop, key_position, 0, 8);
                ByteBlock.Copy(bskey, 8 + kloop + 8, key_length, 0, 8);
                // Only the first byte of each 2-byte value is copied, which on a little-endian
                // machine is the low byte, so these four key values must fit in 0 to 255.
                ByteBlock.Copy(bskey, 8 + kloop + 16, key_type, 0, 1);
                ByteBlock.Copy(bskey, 8 + kloop + 17, key_order, 0, 1);
                ByteBlock.Copy(bskey, 8 + kloop + 18, key_option, 0, 1);
                ByteBlock.Copy(bskey, 8 + kloop + 19, key_option2, 0, 1);
                ByteBlock.Copy(bskey, 8 + kloop + 20, key_reserve, 0, 4);
                ByteBlock.Copy(bskey, 8 + kloop + 24, key_offset, 0, 8);
                // Advances to the next 32-byte entry; after n keys the last byte written is at 8 +
                // 32 * n - 1.
                kloop = kloop + 32;
            }


        }

        /// <summary>
        //関数群情報を固定長エリアにブロックします。
        /// </summary>
        public void build_bsfunc(ref byte[] bsfunc, SWAcm.BSRTFUNC bsrtfunc)
        {
            // Eight pointer-sized values are widened to 8 bytes each and laid out back to back,
            // filling exactly the 64-byte function area.
            byte[] put = BitConverter.GetBytes((ulong)bsrtfunc.bsrtput);
            byte[] get = BitConverter.GetBytes((ulong)bsrtfunc.bsrtget);
            byte[] mrge = BitConverter.GetBytes((ulong)bsrtfunc.bsrtmrge);
            byte[] init = BitConverter.GetBytes((ulong)bsrtfunc.bsrtinit);
            byte[] term = BitConverter.GetBytes((ulong)bsrtfunc.bsrtterm);
            byte[] reserve1 = BitConverter.GetBytes((ulong)bsrtfunc.reserve1);
            byte[] reserve2 = BitConverter.GetBytes((ulong)bsrtfunc.reserve2);
            byte[] handle = BitConverter.GetBytes((ulong)bsrtfunc.handle);

            ByteBlock.Copy(bsfunc, 0, put, 0, 8);
            ByteBlock.Copy(bsfunc, 8, get, 0, 8);
            ByteBlock.Copy(bsfunc, 16, mrge, 0, 8);
            ByteBlock.Copy(bsfunc, 24, init, 0, 8);
            ByteBlock.Copy(bsfunc, 32, term, 0, 8);
            ByteBlock.Copy(bsfunc, 40, reserve1, 0, 8);
            ByteBlock.Copy(bsfunc, 48, reserve2, 0, 8);
            ByteBlock.Copy(bsfunc, 56, handle, 0, 8);
        }
        //アドレスエリアからポインターにコピーする
        public void restore_bsfunc(ref byte[] bsfunc, ref SWAcm.BSRTFUNC bsrtfunc)
        {
            // Reverses build_bsfunc from the same offsets, so any function address the native call
            // wrote into the block becomes visible in bsrtfunc.
            bsrtfunc.bsrtput = (IntPtr)BitConverter.ToUInt64(bsfunc, 0);
            bsrtfunc.bsrtget = (IntPtr)BitConverter.ToUInt64(bsfunc, 8);
            bsrtfunc.bsrtmrge = (IntPtr)BitConverter.ToUInt64(bsfunc, 16);
            bsrtfunc.bsrtinit = (IntPtr)BitConverter.ToUInt64(bsfunc, 24);
            bsrtfunc.bsrtterm = (IntPtr)BitConverter.ToUInt64(bsfunc, 32);
            bsrtfunc.reserve1 = (IntPtr)BitConverter.ToUInt64(bsfunc, 40);
            bsrtfunc.reserve2 = (IntPtr)BitConverter.ToUInt64(bsfunc, 48);
            bsrtfunc.handle = (IntPtr)BitConverter.ToUInt64(bsfunc, 56);
        }

        /// <summary>
        //プライム情報を固定長エリアにブロックします。
        /// </summary>
        public void build_bsprime(ref byte[] bsprime, SWAcm.BSRTPRIM bsrtprime)
        {
            // Packs into 72 bytes: reserve1 at 0, eight single-byte codes at 8 to 15, six 8-byte
            // values at 16 to 63, and eight more single-byte codes at 64 to 71.
            byte[] reserve1 = BitConverter.GetBytes((ulong)bsrtprime.reserve1);
            byte[] function = BitConverter.GetBytes((short)bsrtprime.function);
            byte[] recform = BitConverter.GetBytes((short)bsrtprime.recform);
            byte[] optionfunc = BitConverter.GetBytes((short)bsrtprime.optionfunc);
            byte[] fileoprat = BitConverter.GetBytes((short)bsrtprime.fileoprat);
            byte[] recoprat = BitConverter.GetBytes((short)bsrtprime.recoprat);
            byte[] msglevel = BitConverter.GetBytes((short)bsrtprime.msglevel);
            byte[] cdmode = BitConverter.GetBytes((short)bsrtprime.cdmode);
            byte[] chklevel = BitConverter.GetBytes((short)bsrtprime.chklevel);
            byte[] rec_len = BitConverter.GetBytes((ulong)bsrtprime.rec_len);
            byte[] input_string = BitConverter.GetBytes((ulong)bsrtprime.input_string);
            byte[] memory_size = BitConverter.GetBytes((ulong)bsrtprime.memory_size);
            byte[] input_recno = BitConverter.GetBytes((ulong)bsrtprime.input_recno);
            byte[] memory_addr = BitConverter.GetBytes((ulong)bsrtprime.memory_addr);
            byte[] fldchar_addr = BitConverter.GetBytes((ulong)bsrtprime.fldchar_addr);
            byte[] debuginfo = BitConverter.GetBytes((short)bsrtprime.debuginfo);
            byte[] fieldmode = BitConverter.GetBytes((short)bsrtprime.fieldmode);
            byte[] keyoption = BitConverter.GetBytes((short)bsrtprime.keyoption);
            byte[] keyoption2 = BitConverter.GetBytes((short)bsrtprime.keyoption2);
            byte[] linedlmt = BitConverter.GetBytes((short)bsrtprime.linedlmt);
            byte[] error_happened = BitConverter.GetBytes((short)bsrtprime.error_happened);
            byte[] altmode = BitConverter.GetBytes((short)bsrtprime.altmode);
            byte[] reserve4 = BitConverter.GetBytes((short)bsrtprime.reserve4);
            ByteBlock.Copy(bsprime, 0, reserve1, 0, 8);
            // As in build_bskey, only the low byte of each short is stored, so every code written
            // with length 1 must fit in a byte.
            ByteBlock.Copy(bsprime, 8, function, 0, 1);
            ByteBlock.Copy(bsprime, 9, recform, 0, 1);
            ByteBlock.Copy(bsprime, 10, optionfunc, 0, 1);
            ByteBlock.Copy(bsprime, 11, fileoprat, 0, 1);
            ByteBlock.Copy(bsprime, 12, recoprat, 0, 1);
            ByteBlock.Copy(bsprime, 13, msglevel, 0, 1);
            ByteBlock.Copy(bsprime, 14, cdmode, 0, 1);
            ByteBlock.Copy(bsprime, 15, chklevel, 0, 1);
            ByteBlock.Copy(bsprime, 16, rec_len, 0, 8);
            ByteBlock.Copy(bsprime, 24, input_string, 0, 8);
            ByteBlock.Copy(bsprime, 32, memory_size, 0, 8);
            ByteBlock.Copy(bsprime, 40, input_recno, 0, 8);
            ByteBlock.Copy(bsprime, 48, memory_addr, 0, 8);
            ByteBlock.Copy(bsprime, 56, fldchar_addr, 0, 8);
            ByteBlock.Copy(bsprime, 64, debuginfo, 0, 1);
            ByteBlock.Copy(bsprime, 65, fieldmode, 0, 1);
            ByteBlock.Copy(bsprime, 66, keyoption, 0, 1);
            ByteBlock.Copy(bsprime, 67, keyoption2, 0, 1);
            ByteBlock.Copy(bsprime, 68, linedlmt, 0, 1);
            ByteBlock.Copy(bsprime, 69, error_happened, 0, 1);
            ByteBlock.Copy(bsprime, 70, altmode, 0, 1);
            ByteBlock.Copy(bsprime, 71, reserve4, 0, 1);
        }

        /// <summary>
        //レコード情報を固定長エリアにブロックします。
        /// </summary>
        public void build_bsrec(ref byte[] bsrec, SWAcm.BSRTREC bsrtrec)
        {
            // Packs into 88 bytes: six 8-byte values at 0 to 47, two status bytes at 48 and 49, a
            // 2-byte value at 50, a 4-byte reserve at 52 and four 8-byte values at 56 to 87.
            byte[] sort_table = BitConverter.GetBytes((ulong)bsrtrec.sort_table);
            byte[] errdetail = BitConverter.GetBytes((ulong)bsrtrec.errdetail);
            byte[] in_count = BitConverter.GetBytes((ulong)bsrtrec.in_count);
            byte[] out_count = BitConverter.GetBytes((ulong)bsrtrec.out_count);
            byte[] rec_addr = BitConverter.GetBytes((ulong)bsrtrec.rec_addr);
            byte[] rec_len = BitConverter.GetBytes((ulong)bsrtrec.rec_len);
            byte[] rec_status = BitConverter.GetBytes((short)bsrtrec.rec_status);
            byte[] mrec_status = BitConverter.GetBytes((short)bsrtrec.mgrec_status);
            byte[] mrec_string = BitConverter.GetBytes((ushort)bsrtrec.mgrec_string);
            byte[] reserve = BitConverter.GetBytes((uint)bsrtrec.reserve);
            byte[] mgrec_addr = BitConverter.GetBytes((ulong)bsrtrec.mgrec_addr);
            byte[] mgrec_len = BitConverter.GetBytes((ulong)bsrtrec.mgrec_len);
            byte[] hProcFile = BitConverter.GetBytes((ulong)bsrtrec.hProcFile);
            byte[] sub_error_code = BitConverter.GetBytes((ulong)bsrtrec.sub_error_code);
            ByteBlock.Copy(bsrec, 0, sort_table, 0, 8);
            ByteBlock.Copy(bsrec, 8, errdetail, 0, 8);
            ByteBlock.Copy(bsrec, 16, in_count, 0, 8);
            ByteBlock.Copy(bsrec, 24, out_count, 0, 8);
            ByteBlock.Copy(bsrec, 32, rec_addr, 0, 8);
            ByteBlock.Copy(bsrec, 40, rec_len, 0, 8);
            // The two status fields keep only their low byte; mgrec_string keeps its full 2 bytes.
            ByteBlock.Copy(bsrec, 48, rec_status, 0, 1);
            ByteBlock.Copy(bsrec, 49, mrec_status, 0, 1);
            ByteBlock.Copy(bsrec, 50, mrec_string, 0, 2);
            ByteBlock.Copy(bsrec, 52, reserve, 0, 4);
            ByteBlock.Copy(bsrec, 56, mgrec_addr, 0, 8);
            ByteBlock.Copy(bsrec, 64, mgrec_len, 0, 8);
            ByteBlock.Copy(bsrec, 72, hProcFile, 0, 8);
            ByteBlock.Copy(bsrec, 80, sub_error_code, 0, 8);
        }

        //アドレスエリアからポインターにコピーする
        public void restore_bsrec(ref byte[] bsrec, ref SWAcm.BSRTREC bsrtrec)
        {
            // Reverses build_bsrec so counts, addresses, lengths and error codes set by the native
            // call reach the caller's bsrtrec.
            bsrtrec.sort_table = (IntPtr)BitConverter.ToUInt64(bsrec, 0);
            bsrtrec.errdetail = (IntPtr)BitConverter.ToUInt64(bsrec, 8);
            bsrtrec.in_count = (IntPtr)BitConverter.ToUInt64(bsrec, 16);
            bsrtrec.out_count = (IntPtr)BitConverter.ToUInt64(bsrec, 24);
            bsrtrec.rec_addr = (IntPtr)BitConverter.ToUInt64(bsrec, 32);
            bsrtrec.rec_len = (IntPtr)BitConverter.ToUInt64(bsrec, 40);
            // ToChar reads two bytes starting at 48, and the cast to byte keeps only the first, so
            // each status comes back from its own single byte.
            bsrtrec.rec_status = (byte)BitConverter.ToChar(bsrec, 48);
            bsrtrec.mgrec_status = (byte)BitConverter.ToChar(bsrec, 49);
            bsrtrec.mgrec_string = BitConverter.ToUInt16(bsrec, 50);
            bsrtrec.reserve = BitConverter.ToUInt32(bsrec, 52);
            bsrtrec.mgrec_addr = (IntPtr)BitConverter.ToUInt64(bsrec, 56);
            bsrtrec.mgrec_len = (IntPtr)BitConverter.ToUInt64(bsrec, 64);
            bsrtrec.hProcFile = (IntPtr)BitConverter.ToUInt64(bsrec, 72);
            bsrtrec.sub_error_code = (IntPtr)BitConverter.ToUInt64(bsrec, 80);
        }

        /// <summary>
        //オプション情報を固定長エリアにブロックします。
        /// </summary>
        public void build_bsopt(ref byte[] bsopt, SWAcm.BSRTOPT bsrtopt)
        {
            // Four 8-byte addresses fill the 32-byte option block.
            byte[] sum_addr = BitConverter.GetBytes((ulong)bsrtopt.sum_addr);
            byte[] sele_addr = BitConverter.GetBytes((ulong)bsrtopt.sele_addr);
            byte[] rcon_addr = BitConverter.GetBytes((ulong)bsrtopt.rcon_addr);
            byte[] skip_addr = BitConverter.GetBytes((ulong)bsrtopt.skip_addr);

            ByteBlock.Copy(bsopt, 0, sum_addr, 0, 8);
            ByteBlock.Copy(bsopt, 8, sele_addr, 0, 8);
            ByteBlock.Copy(bsopt, 16, rcon_addr, 0, 8);
            ByteBlock.Copy(bsopt, 24, skip_addr, 0, 8);
        }

        /// <summary>
        //cbsopen
        /// </summary>
        unsafe public int cbsopen(IntPtr handle, ref SWAcm.BSRTFUNC bsrtfunc,
                               ref SWAcm.BSRTPRIM bsrtprime, ref SWAcm.BSRTREC bsrtrec,
                               ref SWAcm.BSRTKEY bsrtkey, IntPtr bsrtfile,
                               ref SWAcm.BSRTOPT bsrtopt, COBOLData colseq, ref SWAcm zaswa)
        {

            int errcode;
            // Key area size follows build_bskey's layout: with entry_no 2 it is 8 + 2 * 32 = 72
            // bytes.
            byte[] fix_bskey = new byte[8 + ((long)bsrtkey.entry_no * 32)];    //8 + （32* bsrtkey.entry_no)
            byte[] fix_bsfunc = new byte[64];	 //32BYTE(*4)
            byte[] fix_bsprime = new byte[72];
            byte[] fix_bsrec = new byte[88];
            byte[] fix_bsopt = new byte[32];
            //--------------------  BSOPEN関数  --------------------
            if ((bsinfflg & BS_PWSRT) != (byte)0)
            {
                //【スレッド対応】
                //スレッド毎に割り当てるParameter Areaを作成するためにPinnedポインタを使うのは断念。
                //そもそもコントロールのParameterの考え方が違うのに、そんな事はできなかった
                {
                    try
                    {
                        // The function area is sized to 64 bytes in every process, matching the
                        // 64 bytes that build_bsfunc always writes into it.
                        zaswa.fix_bsfunc = new byte[64];
                        zaswa.swagchdle = GCHandle.Alloc(zaswa.fix_bsfunc, GCHandleType.Pinned);
                    }
                    catch
                    {
                        // Any failure allocating or pinning the buffer returns 92 before the
                        // library is called.
                        errcode = 92;
                        return errcode;
                    }

                    // Without the extended record layout, the record area goes through unmanaged
                    // memory: after CL_BSRTREC64ToBSREC, obj_bsrec64 is marshaled into the block
                    // zaswa.fix_bsrec, and the native call gets that pointer.
                    if ((bsinfflg & BS_BSRECM) == (byte)0)
                    {
                        zaswa.CL_BSRTREC64ToBSREC();
                        Marshal.StructureToPtr(zaswa.obj_bsrec64, zaswa.fix_bsrec, true);
                        // When no key uses a collating sequence, the keys are packed as they are;
                        // otherwise the table address must first be stored in the matching keys.
                        if (colseqchk(bsrtkey) == 0)
                        {
                            build_bskey(ref fix_bskey, bsrtkey);
                            build_bsfunc(ref zaswa.fix_bsfunc, bsrtfunc);
                            build_bsprime(ref fix_bsprime, bsrtprime);
                            build_bsopt(ref fix_bsopt, bsrtopt);
                            fixed (byte* ppbskey = &fix_bskey[0], ppbsprime = &fix_bsprime[0],
                                                ppbsopt = &fix_bsopt[0])
                            {
                                errcode = NativeSort.pwbsopen(ad_bsopen, handle, Marshal.UnsafeAddrOfPinnedArrayElement(zaswa.fix_bsfunc, 0), ppbsprime, zaswa.fix_bsrec, ppbskey, (IntPtr)0, ppbsopt);
                                // Unpacking the function area after the call picks up the put, get
                                // and merge addresses the library returns.
                                restore_bsfunc(ref zaswa.fix_bsfunc, ref bsrtfunc);
                            }
                        }
                        else
                        {
                            // The table at colseq.Offset is pinned, and its address is written
                            // into each key of type 202 so build_bskey stores it at offset 24 of
                            // that entry; the native open runs inside this fixed block. bsrtkey is
                            // passed by ref, so the caller's key entries keep the new address.
                            fixed (byte* ppchrsq = &colseq.Block[colseq.Offset])
                            {
                                for (uint colseqloop = 0; colseqloop < (ulong)bsrtkey.entry_no; colseqloop++)
                                {
                                    if (bsrtkey.key_entry[colseqloop].key_type == 202)
                                    {
                                        bsrtkey.key_entry[colseqloop].subfield_addr = (IntPtr)ppchrsq;
                                    }
                                }
                                build_bskey(ref fix_bskey, bsrtkey);
                                build_bsfunc(ref zaswa.fix_bsfunc, bsrtfunc);
                                build_bsprime(ref fix_bsprime, bsrtprime);
                                build_bsopt(ref fix_bsopt, bsrtopt);
                                fixed (byte* ppfix_bskey = &fix_bskey[0], ppfix_bsprime = &fix_bsprime[0],
                                                    ppfix_bsopt = &fix_bsopt[0])
                                {
                                    errcode = NativeSort.pwbsopen(ad_bsopen, handle, Marshal.UnsafeAddrOfPinnedArrayElement(zaswa.fix_bsfunc, 0), ppfix_bsprime, zaswa.fix_bsrec, ppfix_bskey, (IntPtr)0, ppfix_bsopt);
                                    restore_bsfunc(ref zaswa.fix_bsfunc, ref bsrtfunc);
                                }
                            }
                        }
                        // Reading the unmanaged record block back into obj_bsrec64 and converting
                        // it returns the open's record results to SWAcm.
                        Marshal.PtrToStructure(zaswa.fix_bsrec, zaswa.obj_bsrec64);
                        zaswa.CL_BSRECToBSRTREC64();
                    }
                    else
                    {
                        // With BS_BSRECM set, the record area is packed into the local 88-byte
                        // block instead, and is unpacked into bsrtrec after the call.
                        if (colseqchk(bsrtkey) == 0)
                        {
                            build_bskey(ref fix_bskey, bsrtkey);
                            build_bsfunc(ref zaswa.fix_bsfunc, bsrtfunc);
                            build_bsprime(ref fix_bsprime, bsrtprime);
                            build_bsrec(ref fix_bsrec, bsrtrec);
                            build_bsopt(ref fix_bsopt, bsrtopt);
                            fixed (byte* ppbskey = &fix_bskey[0], ppbsprime = &fix_bsprime[0],
                                                ppbsrec = &fix_bsrec[0], ppbsopt = &fix_bsopt[0])
                            {
                                errcode = NativeSort.pwbsopen_m(ad_bsopen, handle, Marshal.UnsafeAddrOfPinnedArrayElement(zaswa.fix_bsfunc, 0), ppbsprime, ppbsrec, ppbskey, (IntPtr)0, ppbsopt);
                                restore_bsfunc(ref zaswa.fix_bsfunc, ref bsrtfunc);
                                restore_bsrec(ref fix_bsrec, ref bsrtrec);
                            }
                        }
                        else
                        {
                            fixed (byte* ppchrsq = &colseq.Block[colseq.Offset])
                            {
                                for (uint colseqloop = 0; colseqloop < (ulong)bsrtkey.entry_no; colseqloop++)
                                {
                                    if (bsrtkey.key_entry[colseqloop].key_type == 202)
                                    {
                                        bsrtkey.key_entry[colseqloop].subfield_addr = (IntPtr)ppchrsq;
                                    }
                                }
                                build_bskey(ref fix_bskey, bsrtkey);
                                build_bsfunc(ref zaswa.fix_bsfunc, bsrtfunc);
                                build_bsprime(ref fix_bsprime, bsrtprime);
                                build_bsrec(ref fix_bsrec, bsrtrec);
                                build_bsopt(ref fix_bsopt, bsrtopt);
                                fixed (byte* ppfix_bskey = &fix_bskey[0], ppfix_bsprime = &fix_bsprime[0],
                                                    ppfix_bsrec = &fix_bsrec[0], ppfix_bsopt = &fix_bsopt[0])
                                {
                                    errcode = NativeSort.pwbsopen_m(ad_bsopen, handle, Marshal.UnsafeAddrOfPinnedArrayElement(zaswa.fix_bsfunc, 0), ppfix_bsprime, ppfix_bsrec, ppfix_bskey, (IntPtr)0, ppfix_bsopt);
                                    restore_bsfunc(ref zaswa.fix_bsfunc, ref bsrtfunc);
                                    restore_bsrec(ref fix_bsrec, ref bsrtrec);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With BS_PWSRT clear, the static NativeSort.bsopen import is called and all
                // blocks, including the function area, are local to this call.
                if (colseqchk(bsrtkey) == 0)
                {
                    build_bskey(ref fix_bskey, bsrtkey);
                    build_bsfunc(ref fix_bsfunc, bsrtfunc);
                    build_bsprime(ref fix_bsprime, bsrtprime);
                    build_bsrec(ref fix_bsrec, bsrtrec);
                    build_bsopt(ref fix_bsopt, bsrtopt);
                    fixed (byte* ppbskey = &fix_bskey[0], ppbsfunc = &fix_bsfunc[0], ppbsprime = &fix_bsprime[0],
                                        ppbsrec = &fix_bsrec[0], ppbsopt = &fix_bsopt[0])
                    {
                        errcode = NativeSort.bsopen(handle, ppbsfunc, ppbsprime, ppbsrec, ppbskey, (IntPtr)0, ppbsopt);
                        restore_bsfunc(ref fix_bsfunc, ref bsrtfunc);
                        restore_bsrec(ref fix_bsrec, ref bsrtrec);
                    }
                }
                else
                {
                    // The collating table is copied into a 256-byte block from AllocCoTaskMem
                    // instead of being pinned, so its address stays valid after this method
                    // returns; Final_SWAcm frees it. colseq.Block must hold at least 256 bytes
                    // from colseq.Offset, or Marshal.Copy throws.
                    zaswa.fix_colPtr = Marshal.AllocCoTaskMem(256);

                    Marshal.Copy(colseq.Block, colseq.Offset, zaswa.fix_colPtr, 256);

                    for (uint colseqloop = 0; colseqloop < (ulong)bsrtkey.entry_no; colseqloop++)
                    {
                        if (bsrtkey.key_entry[colseqloop].key_type == 202)
                        {
                            bsrtkey.key_entry[colseqloop].subfield_addr = zaswa.fix_colPtr;
                        }
                    }
                    build_bskey(ref fix_bskey, bsrtkey);
                    build_bsfunc(ref fix_bsfunc, bsrtfunc);
                    build_bsprime(ref fix_bsprime, bsrtprime);
                    build_bsrec(ref fix_bsrec, bsrtrec);
                    build_bsopt(ref fix_bsopt, bsrtopt);
                    fixed (byte* ppfix_bskey = &fix_bskey[0], ppfix_bsfunc = &fix_bsfunc[0], ppfix_bsprime = &fix_bsprime[0],
                                        ppfix_bsrec = &fix_bsrec[0], ppfix_bsopt = &fix_bsopt[0])
                    {
                        errcode = NativeSort.bsopen(handle, ppfix_bsfunc, ppfix_bsprime, ppfix_bsrec, ppfix_bskey, (IntPtr)0, ppfix_bsopt);
                        restore_bsfunc(ref fix_bsfunc, ref bsrtfunc);
                        restore_bsrec(ref fix_bsrec, ref bsrtrec);
                    }

                }
            }
            // Later put, get and merge calls use the addresses the open wrote into bsrtfunc, not
            // the ones resolved by name in Initial_ZGBSRTAD.
            ad_bsput = bsrtfunc.bsrtput;
            ad_bsget = bsrtfunc.bsrtget;
            ad_bsmrge = bsrtfunc.bsrtmrge;
            return errcode;
        }

        /// <summary>
        //cbsclse
        /// </summary>
        /// 
        unsafe public int cbsclse(IntPtr handle, ref SWAcm.BSRTFUNC bsrtfunc,
                                  ref SWAcm.BSRTPRIM bsrtprime, ref SWAcm.BSRTREC bsrtrec,
                                  ref SWAcm zaswa)
        {
            int errcode;
            byte[] fix_bsfunc = new byte[64];	 //32BYTE(*4)
            byte[] fix_bsprime = new byte[72];
            byte[] fix_bsrec = new byte[88];
            // The BS_PWSRT path passes zaswa.fix_bsfunc as it stands, so cbsopen must have run
            // first on the same SWAcm to allocate and pin it.
            if ((bsinfflg & BS_PWSRT) != (byte)0)
            {
                //【スレッド対応】二重体系化の見直し。
                {
                    // Same record round trip as in cbsopen: convert, marshal into fix_bsrec, call,
                    // read back, convert again.
                    if ((bsinfflg & BS_BSRECM) == (byte)0)
                    {
                        zaswa.CL_BSRTREC64ToBSREC();
                        Marshal.StructureToPtr(zaswa.obj_bsrec64, zaswa.fix_bsrec, true);
                        build_bsprime(ref fix_bsprime, bsrtprime);
                        fixed (byte* ppbsprime = &fix_bsprime[0])
                        {
                            errcode = NativeSort.pwbsclse(ad_bsclse, handle, Marshal.UnsafeAddrOfPinnedArrayElement(zaswa.fix_bsfunc, 0), ppbsprime, zaswa.fix_bsrec);
                            restore_bsfunc(ref zaswa.fix_bsfunc, ref bsrtfunc);
                        }
                        Marshal.PtrToStructure(zaswa.fix_bsrec, zaswa.obj_bsrec64);
                        zaswa.CL_BSRECToBSRTREC64();
                    }
                    else
                    {
                        build_bsprime(ref fix_bsprime, bsrtprime);
                        build_bsrec(ref fix_bsrec, bsrtrec);
                        fixed (byte* ppbsprime = &fix_bsprime[0], ppbsrec = &fix_bsrec[0])
                        {
                            errcode = NativeSort.pwbsclse_m(ad_bsclse, handle, Marshal.UnsafeAddrOfPinnedArrayElement(zaswa.fix_bsfunc, 0), ppbsprime, ppbsrec);
                            restore_bsfunc(ref zaswa.fix_bsfunc, ref bsrtfunc);
                            restore_bsrec(ref fix_bsrec, ref bsrtrec);
                        }

                    }
                }
            }
            else
            {
                // The static path rebuilds the function area from bsrtfunc, because no function
                // block is kept between calls here.
                build_bsfunc(ref fix_bsfunc, bsrtfunc);
                build_bsprime(ref fix_bsprime, bsrtprime);
                build_bsrec(ref fix_bsrec, bsrtrec);
                fixed (byte* ppbsfunc = &fix_bsfunc[0], ppbsprime = &fix_bsprime[0], ppbsrec = &fix_bsrec[0])
                {
                    errcode = NativeSort.bsclse(handle, ppbsfunc, ppbsprime, ppbsrec);
                    restore_bsfunc(ref fix_bsfunc, ref bsrtfunc);
                    restore_bsrec(ref fix_bsrec, ref bsrtrec);
                }
            }
            return errcode;
        }

        /// <summary>
        //cbsput
        /// </summary>
        /// 
        unsafe public int cbsput(ref SWAcm.BSRTREC bsrtrec, ref byte[] recp, ref SWAcm zaswa)
        {

            int errcode;
            byte[] fix_bsrec = new byte[88];

            if ((bsinfflg & BS_PWSRT) != (byte)0)
            {
                // recp stays pinned for the whole native call, and rec_addr is set to its first
                // byte so the library reads the record from the caller's array.
                fixed (byte* bsptr = recp)
                {
                    bsrtrec.rec_addr = (IntPtr)bsptr;
                    //【スレッド対応】二重体系化の見直し。
                    {

                        // Without BS_BSRECM, the record area is taken from SWAcm's obj_bsrec64 and
                        // not from bsrtrec, so rec_addr has to reach the library through that
                        // structure.
                        if ((bsinfflg & BS_BSRECM) == (byte)0)
                        {
                            zaswa.CL_BSRTREC64ToBSREC();
                            Marshal.StructureToPtr(zaswa.obj_bsrec64, zaswa.fix_bsrec, true);
                            errcode = NativeSort.pwbsput(ad_bsput, zaswa.fix_bsrec);
                            Marshal.PtrToStructure(zaswa.fix_bsrec, zaswa.obj_bsrec64);
                            zaswa.CL_BSRECToBSRTREC64();
                        }
                        else
                        {
                            build_bsrec(ref fix_bsrec, bsrtrec);
                            fixed (byte* ppbsrec = &fix_bsrec[0])
                            {
                                errcode = NativeSort.pwbsput_m(ad_bsput, ppbsrec);
                                restore_bsrec(ref fix_bsrec, ref bsrtrec);
                            }
                        }
                    }
                }
            }
            else
            {
                // The static path passes the pinned record address through the packed bsrec block
                // and unpacks any changes back into bsrtrec.
                fixed (byte* bsptr = recp)
                {
                    bsrtrec.rec_addr = (IntPtr)bsptr;

                    build_bsrec(ref fix_bsrec, bsrtrec);
                    fixed (byte* ppbsrec = &fix_bsrec[0])
                    {
                        errcode = NativeSort.bsput(ppbsrec);
                        restore_bsrec(ref fix_bsrec, ref bsrtrec);
                    }
                }
            }
            return errcode;
           
        }

        /// <summary>
        //cbsget
        /// </summary>
        /// 
        /// 
        unsafe public int cbsget(ref SWAcm.BSRTREC bsrtrec, ref byte[] recp, ref SWAcm zaswa)
        {

            int errcode;
            byte[] fix_bsrec = new byte[88];

            if ((bsinfflg & BS_PWSRT) != (byte)0)
            {
                // recp is pinned and offered as rec_addr; the library may return a different
                // address in rec_addr, which is why the record is copied back below.
                fixed (byte* bsptr = recp)
                {
                    bsrtrec.rec_addr = (IntPtr)bsptr;
                    //【スレッド対応】二重体系化の見直し。
                    {
                        if ((bsinfflg & BS_BSRECM) == (byte)0)
                        {
                            zaswa.CL_BSRTREC64ToBSREC();
                            Marshal.StructureToPtr(zaswa.obj_bsrec64, zaswa.fix_bsrec, true);
                            errcode = NativeSort.pwbsget(ad_bsget, zaswa.fix_bsrec);
                            Marshal.PtrToStructure(zaswa.fix_bsrec, zaswa.obj_bsrec64);
                            zaswa.CL_BSRECToBSRTREC64();
                        }
                        else
                        {
                            build_bsrec(ref fix_bsrec, bsrtrec);
                            fixed (byte* ppbsrec = &fix_bsrec[0])
                            {
                                errcode = NativeSort.pwbsget_m(ad_bsget, ppbsrec);
                                restore_bsrec(ref fix_bsrec, ref bsrtrec);
                            }
                        }
                        // On success, rec_len bytes are copied from the returned rec_addr into
                        // recp; recp must be at least rec_len bytes long, or Marshal.Copy throws.
                        if (errcode == 0)
                        {
                            Marshal.Copy(bsrtrec.rec_addr, recp, 0, (int)bsrtrec.rec_len);
                        }
                    }
                }
            }
            else
            {
                fixed (byte* bsptr = recp)
                {
                    bsrtrec.rec_addr = (IntPtr)bsptr;
                    build_bsrec(ref fix_bsrec, bsrtrec);
                    fixed (byte* ppbsrec = &fix_bsrec[0])
                    {
                        errcode = NativeSort.bsget(ppbsrec);
                        restore_bsrec(ref fix_bsrec, ref bsrtrec);
                    }
                    if (errcode == 0)
                    {
                        Marshal.Copy(bsrtrec.rec_addr, recp, 0, (int)bsrtrec.rec_len);
                    }
                }
            }

            return errcode;
        }

        /// <summary>
        //cbsmrge
        /// </summary>
        unsafe public int cbsmrge(ref SWAcm.BSRTREC bsrtrec, ref byte[] mrgrec, ref SWAcm zaswa)
        {
            int errcode;
            byte[] fix_bsrec = new byte[88];
            if ((bsinfflg & BS_PWSRT) != (byte)0)
            {
                // The merge area is pinned and passed as rec_addr like a get.
                fixed (byte* bsptr = mrgrec)
                {
                    bsrtrec.rec_addr = (IntPtr)bsptr;
                    //【スレッド対応】二重体系化の見直し。
                    {
                        if ((bsinfflg & BS_BSRECM) == (byte)0)
                        {
                            zaswa.CL_BSRTREC64ToBSREC();
                            Marshal.StructureToPtr(zaswa.obj_bsrec64, zaswa.fix_bsrec, true);
                            errcode = NativeSort.pwbsmrge(ad_bsmrge, zaswa.fix_bsrec);
                            Marshal.PtrToStructure(zaswa.fix_bsrec, zaswa.obj_bsrec64);
                            zaswa.CL_BSRECToBSRTREC64();
                        }
                        else
                        {
                            build_bsrec(ref fix_bsrec, bsrtrec);
                            fixed (byte* ppbsrec = &fix_bsrec[0])
                            {
                                errcode = NativeSort.pwbsmrge_m(ad_bsmrge, ppbsrec);
                                restore_bsrec(ref fix_bsrec, ref bsrtrec);
                            }
                        }
                        // The merged record is copied only when the call succeeds and the library
                        // supplied a nonzero mgrec_addr; mgrec_len bytes are copied, so mrgrec
                        // must be at least that long.
                        if ((errcode == 0) && (bsrtrec.mgrec_addr != IntPtr.Zero))
                        {
                            Marshal.Copy(bsrtrec.mgrec_addr, mrgrec, 0, (int)bsrtrec.mgrec_len);
                        }
                    }
                }
            }
            else
            {
                fixed (byte* bsptr = mrgrec)
                {
                    bsrtrec.rec_addr = (IntPtr)bsptr;
                    build_bsrec(ref fix_bsrec, bsrtrec);
                    fixed (byte* ppbsrec = &fix_bsrec[0])
                    {
                        errcode = NativeSort.bsmrge(ppbsrec);
                        restore_bsrec(ref fix_bsrec, ref bsrtrec);
                    }
                    if ((errcode == 0) && (bsrtrec.mgrec_addr != IntPtr.Zero))
                    {
                        Marshal.Copy(bsrtrec.mgrec_addr, mrgrec, 0, (int)bsrtrec.mgrec_len);
                    }
                }
            }
            return errcode;
        }

        /// <summary>
        //Dotnet API->資源情報チェック POWER-SORT
        /// </summary>
        public Boolean CheckBS_PWSRT()
        {
            // True only when Initial_ZGBSRTAD found a library path and version and LoadLibrary
            // succeeded.
            if ((bsinfflg & BS_PWSRT) != (byte)0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        //Dotnet API->資源情報チェック ソートライブラリ拡張BSREC対応
        /// </summary>
        public Boolean CheckBS_BSRECM()
        {
            // True only when the loaded library exports bsrtmanagedmem.
            if ((bsinfflg & BS_BSRECM) != (byte)0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        //Dotnet API->資源情報チェック ソートライブラリスレッド対応
        /// </summary>
        public Boolean CheckBS_THRSF()
        {
            // True only when the loaded library exports bsrtthrsafe.
            if ((bsinfflg & BS_THRSF) != (byte)0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        //Dotnet API->資源情報チェック P-S退避資源情報
        /// </summary>
        public Boolean CheckBS_PSREG()
        {
            // True only when the registry key exists but has no Dll_Name value.
            if ((bsinfflg & BS_PSREG) != (byte)0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        //Dotnet API->タスクメモリ領域を取得
        /// </summary>
        public IntPtr GetTaskMem(SMB0cm zpsmb0p)
        {
            int cmems;
            //TCPSORT用
            zpsmb0p.sm0swapt.obj_bsrec64 = new SWAcm.CL_BSRTREC64();
            cmems = Marshal.SizeOf(zpsmb0p.sm0swapt.obj_bsrec64);
            return Marshal.AllocCoTaskMem(cmems);
        }

        /// <summary>
        /// Returns the registry path even when the version check stopped the library from loading.
        /// </summary>
        public string GetSortDllName()
        {
            return bslibnm;
        }

        /// <summary>
        /// Zero unless a load or entry point lookup failed during Initial_ZGBSRTAD.
        /// </summary>
        public uint GetSortBserrCode()
        {
            return bserrcod;
        }

        /// <summary>
        /// Releases the per-SWA resources created for a sort: the unmanaged record block, the
        /// collating table copy and the pinned function area handle. Each is checked first, so a
        /// resource that was never created is skipped.
        /// </summary>
        public void Final_SWAcm(ref SWAcm zaswa)
        {
            if (zaswa.fix_bsrec != IntPtr.Zero)
            {
                //AllocCoTaskで生成したメモリを開放
                Marshal.FreeCoTaskMem(zaswa.fix_bsrec);
            }

            if (zaswa.fix_colPtr != IntPtr.Zero)
            {
                //AllocCoTaskで生成したメモリを開放
                Marshal.FreeCoTaskMem(zaswa.fix_colPtr);
            }

            // Freeing the GCHandle unpins zaswa.fix_bsfunc; after this, its address must no longer
            // be given to the library.
            if (zaswa.swagchdle.IsAllocated)
            {
                zaswa.swagchdle.Free();
            }

        }

        /// <summary>
        // Mutex オブジェクトのロック
        /// </summary>
        unsafe public byte cbslock(int zatime, out int zaerrcode)
        {
            byte gcret = 0;
            int  errcode = 0;

            // The mutex family follows BS_PWSRT, so cbslock and its matching cbsunlk must run
            // while the flag has the same value.
            if ((bsinfflg & BS_PWSRT) != (byte)0)
            {
                //PowerSORT
                gcret = NativeSort.LockMuObjectPowerSort(zatime, &errcode);
            }
            else
            {
                //COBOL-SORT
                gcret = NativeSort.LockMuObjectCobolSort(zatime, &errcode);
            }
            zaerrcode = errcode;
            return gcret;
        }

        /// <summary>
        // Mutex オブジェクトの開放
        /// </summary>
        unsafe public byte cbsunlk(out int zaerrcode)
        {
            byte gcret = 0;
            int  errcode = 0;

            // Releases the mutex chosen by the same BS_PWSRT test as cbslock, passing the native
            // error code out the same way.
            if ((bsinfflg & BS_PWSRT) != (byte)0)
            {
                //PowerSORT
                gcret = NativeSort.UnlockMuObjectPowerSort(&errcode);
            }
            else
            {
                //COBOL-SORT
                gcret = NativeSort.UnlockMuObjectCobolSort(&errcode);
            }
            zaerrcode = errcode;
            return gcret;
        }

    }
}
