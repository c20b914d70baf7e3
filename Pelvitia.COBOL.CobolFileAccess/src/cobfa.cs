/*
 * Forwards file operations to the native COBOL file access routines in CobolFileAccessRoutines,
 * and adds the flag values, limits and error codes that callers combine into the integer
 * arguments. The key and dictionary classes give managed layouts that are marshaled into raw
 * memory before a native call. Methods that take a key descriptor, and open with its key list,
 * copy the descriptors into a pinned byte array, pass its address and release the pin in a finally
 * block. open builds a pointer array whose type and entry point depend on whether the process is
 * 64-bit.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.CobolFileAccess
{
	/// <summary>
	/// The class keeps no state of its own: each method returns the native result unchanged and
	/// turns any exception raised during the call or the marshaling into a CobfaException. That
	/// exception's message is the original message prefixed with "Unexpected Error:", and the
	/// original is kept as InnerException.
	/// </summary>
	public static class cobfa {
		 //***************************************************************
		 //*                        cobfa.cpy
		 //*   COBOL File Access module interface description
		 //*
		 //***************************************************************
		 //*
		 //*  File operation codes
		 //*
		 public const uint FA_INPUT	        =   1       ;
		 /// <summary>
		 /// These four values are small integers, not single bits: FA_INOUT (3) equals FA_INPUT |
		 /// FA_OUTPUT, so a bit test for FA_INPUT also succeeds on FA_INOUT.
		 /// </summary>
		 public const uint FA_OUTPUT	    =   2       ;
		 public const uint FA_INOUT	        =   3       ;
		 public const uint FA_EXTEND	    =   4       ;
		 /// <summary>
		 /// The file-kind values overlap in bits (48 is 32 + 16, 80 is 64 + 16), so ORing two of
		 /// them yields a third value rather than a set holding both.
		 /// </summary>
		 public const uint FA_IDXFILE	    =   80      ;
		 public const uint FA_RELFILE	    =   32      ;
		 public const uint FA_SEQFILE	    =   48      ;
		 public const uint FA_LSEQFILE	    =   64      ;
		 public const uint FA_USEKPFLAGS    =   128     ;
		 /// <summary>
		 /// FA_SEQACC (768) is 256 + 512, the bits of FA_DYNACC and FA_RNDACC together, so a test
		 /// such as (flags &amp; FA_DYNACC) != 0 is also true for FA_SEQACC.
		 /// </summary>
		 public const uint FA_DYNACC	    =   256     ;
		 public const uint FA_RNDACC	    =   512     ;
		 public const uint FA_SEQACC	    =   768     ;
		 /// <summary>
		 /// FA_EXCLLOCK (12288) is FA_AUTOLOCK + FA_MANULOCK, 4096 + 8192, so it too holds both
		 /// bits of the lock pair.
		 /// </summary>
		 public const uint FA_AUTOLOCK	    =   4096    ;
		 public const uint FA_MANULOCK	    =   8192    ;
		 public const uint FA_EXCLLOCK	    =   12288   ;
		 /// <summary>
		 /// From here the constants are ulong, and C# widens uint | ulong to ulong. open takes an
		 /// int, so a combined word such as FA_INPUT | FA_IDXFILE | FA_FIXLEN needs an explicit
		 /// cast, e.g. (int)(1 | 80 | 65536) = 65617.
		 /// </summary>
		 public const ulong FA_FIXLEN	        =   65536   ;
		 public const ulong FA_VARLEN	        =   131072  ;
		 public const ulong FA_NOTOPT	        =   1048576 ;
		 public const ulong FA_OPTIONAL	    =   2097152 ;
		 /// <summary>
		 /// The encoding values sit in bits 24 to 27 and several are sums of others: FA_UTF32 is
		 /// FA_ASCII + FA_UTF8, FA_UCS2LE is FA_UCS2 + FA_UTF8, and FA_UTF32LE is FA_ASCII +
		 /// FA_UTF8 + FA_UCS2 (117440512). They therefore form one field and are not independent
		 /// bits; FA_BSAM takes bit 28, above them.
		 /// </summary>
		 public const ulong FA_ASCII	        =   16777216;
		 public const ulong FA_UTF8  	        =   33554432;
		 public const ulong FA_UCS2	        =   67108864;
		 public const ulong FA_UCS2BE	        =   134217728;
		 public const ulong FA_UCS2LE	        =   100663296;
		 public const ulong FA_UTF32	        =   50331648;
		 public const ulong FA_UTF32BE	        =   83886080;
		 public const ulong FA_UTF32LE	        =   117440512;
		 public const ulong FA_BSAM	        =   268435456;
		 /// <summary>
		 /// FA_LOCK and FA_NOLOCK reuse 256 and 512, the numbers of FA_DYNACC and FA_RNDACC, so the
		 /// value alone cannot tell which of these sets it came from.
		 /// </summary>
		 public const uint FA_LOCK		    =   256     ;
		 public const uint FA_NOLOCK	    =   512     ;
		 /// <summary>
		 /// FA_NEXT through FA_LTEQ take values 1 to 9, with 4 unused, all within the low four
		 /// bits. FA_REVORD (16) can therefore be ORed on without a clash, e.g. FA_LTEQ | FA_REVORD
		 /// = 25.
		 /// </summary>
		 public const uint FA_NEXT		    =   1       ;
		 public const uint FA_PREV		    =   2       ;
		 public const uint FA_FIRST		    =   3       ;
		 public const uint FA_EQUAL		    =   5       ;
		 public const uint FA_GREAT		    =   6       ;
		 public const uint FA_GTEQ		    =   7       ;
		 public const uint FA_LESS		    =   8       ;
		 public const uint FA_LTEQ		    =   9       ;
		 public const uint FA_REVORD	    =   16      ;
		 /// <summary>
		 /// FA_NODUPS and FA_DUPS are 1 and 2, the same numbers as FA_NEXT/FA_PREV and
		 /// FA_ANYKPCODE/FA_UCS2KPCODE, so their meaning depends on the argument or field that
		 /// carries them.
		 /// </summary>
		 public const uint FA_NODUPS	    =   1       ;
		 public const uint FA_DUPS		    =   2       ;
		 /// <summary>
		 /// FA_KPCODEMASK (15) isolates the low four bits, where FA_ANYKPCODE to FA_UTF32KPCODE (1
		 /// to 3) live; for example 0x12 &amp; 15 gives 2, which is FA_UCS2KPCODE.
		 /// </summary>
		 public const uint FA_KPCODEMASK	=   15      ;
		 public const uint FA_ANYKPCODE	    =   1       ;
		 public const uint FA_UCS2KPCODE	=   2       ;
		 public const uint FA_UTF32KPCODE	=   3       ;
		 //*
		 //*  File operation parameters
		 //*
		 public const uint FA_NRECSIZE		=	32760 ;
		 public const uint FA_NKEYS		    =	126   ;
		 public const uint FA_NALLPARTS	    =	255   ;
		 public const uint FA_NALLKEYSIZE	=	255   ;
		 public const uint FA_NPARTS		=	254   ;
		 public const uint FA_NKEYSIZE		=	254   ;
		 /// <summary>
		 /// These int copies of FA_NPARTS and FA_NKEYS exist because MarshalAs.SizeConst is an int
		 /// and a const uint does not convert implicitly to int. They also size the arrays
		 /// allocated in open.
		 /// </summary>
		 public const int FA_NPARTS_INT	    =	254   ;
		 public const int FA_NKEYS_INT	    =	126   ;
		 //*
		 //*  File operation error codes
		 //*
		 public const uint FA_ENOERR	    =       0      ;
		 public const uint FA_ENOSPC	    =       28     ;
		 public const uint FA_EDUPL	        =       100    ;
		 public const uint FA_ENOTOPEN	    =       101    ;
		 public const uint FA_EBADARG	    =       102    ;
		 public const uint FA_EBADKEY	    =       103    ;
		 public const uint FA_ETOOMANY	    =       104    ;
		 public const uint FA_EBADFILE	    =       105    ;
		 public const uint FA_ELOCKED	    =       107    ;
		 public const uint FA_EENDFILE	    =       110    ;
		 public const uint FA_ENOREC	    =       111    ;
		 public const uint FA_ENOCURR	    =       112    ;
		 public const uint FA_EFLOCKED	    =       113    ;
		 public const uint FA_EFNAME	    =       114    ;
		 public const uint FA_EBADMEM	    =       116    ;
		 public const uint FA_EKEYSEQ	    =       117    ;
		 public const uint FA_EBADACC	    =       118    ;
		 public const uint FA_EBADFLAG	    =       120    ;
		 public const uint FA_EBADLENG	    =       121    ;
		 public const uint FA_EUNDEFKEY	    =       122    ;
		 public const uint FA_EOTHER	   =      999   ;

		 /// <summary>
		 /// Without a StructLayout attribute a C# struct still gets sequential layout. Two shorts
		 /// and an int marshal to 8 bytes with no padding, and the parts are embedded by value in
		 /// fa_keydesc.
		 /// </summary>
		 public struct fa_keypart {
			public short	kp_start	;
			public short	kp_leng	    ;
			/// <summary>
			/// I4 is what an int marshals as by default, so this keeps the field at four bytes.
			/// </summary>
			[MarshalAs(UnmanagedType.I4)]
			public int	kp_flags	;
		}

		/// <summary>
		/// Two ints followed by 254 parts of 8 bytes give Marshal.SizeOf a result of 8 + 254 × 8 =
		/// 2040 bytes. That size decides the pinned buffers allocated in indexinfo, rdkey, stkey
		/// and open.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class fa_keydesc {
			public int k_flags;
			public int k_nparts;
			/// <summary>
			/// k_part starts as null. An array assigned to it must have exactly FA_NPARTS_INT
			/// elements, because Marshal.StructureToPtr rejects an embedded by-value array whose
			/// length differs from SizeConst.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = FA_NPARTS_INT)]
			public fa_keypart[] k_part = null;
		}

		/// <summary>
		/// Four ints give 16 bytes, and Pack = 8 adds no padding because each field is already
		/// 4-byte aligned.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public class fa_dictinfo {
			public int di_nkeys;
			public int di_recsize;
			public int di_idxsize;
			public int di_flags;
		}

		/// <summary>
		/// open reads this class field by field rather than marshaling it whole: it takes kl_nkeys
		/// and walks kl_key to build its own pointer list. A non-null list whose kl_key is null
		/// makes that walk throw, and the caller receives a CobfaException.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public class fa_keylist {
			public int kl_nkeys;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = FA_NKEYS_INT)]
            public fa_keydesc[] kl_key = null;
		}

        public static int close(int zafd)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_close(zafd);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Unlike close, this takes no handle and just returns whatever the native routine reports.
        /// </summary>
        public static int closeall()
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_closeall();
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int delcurr(int zafd)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_delcurr(zafd);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int delkey(int zafd, byte[] zarecarea)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_delkey(zafd, zarecarea);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int delrec(int zafd, uint zarecnum)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_delrec(zafd, zarecnum);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// errno, reclen, recnum and the stat methods take no handle, so any value they return is
        /// kept by the native side between calls rather than by this class.
        /// </summary>
        public static int errno()
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_errno();
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// The descriptor is copied into a fresh 2040-byte buffer, the buffer's address goes to the
        /// native routine, and the buffer is read back into a new fa_keydesc that replaces the
        /// caller's reference, so the caller sees whatever the routine wrote.
        /// </summary>
        public static int indexinfo(int zafd, ref fa_keydesc zabuffer, int zafunccode)
        {
            try
            {
                int ret = 0;
                byte[] buffer = new byte[Marshal.SizeOf(typeof(fa_keydesc))];
                // Pinning stops the garbage collector from moving the array while native code
                // holds its address; the finally block below releases the pin on every path.
                GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    IntPtr pointer = gch.AddrOfPinnedObject();
                    // A null descriptor is sent as a null pointer instead of the buffer's address.
                    if (zabuffer == null)
                    {
                        pointer = IntPtr.Zero;
                    }
                    else
                    {
                        // Passing false skips freeing prior contents at the address, which is
                        // right here because the array was just allocated and is all zeros.
                        Marshal.StructureToPtr(zabuffer, pointer, false);
                    }
                    // The same native entry point serves both overloads; the overload the compiler
                    // picks by argument type only decides the buffer size and the type read back.
                    ret = CobolFileAccessRoutines.cobfa_indexinfo(zafd, pointer, zafunccode);
                    zabuffer = (fa_keydesc)Marshal.PtrToStructure(pointer, typeof(fa_keydesc));
                    return ret;
                }
                finally
                {
                    if (gch.IsAllocated)
                    {
                        gch.Free();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Same pattern as the overload above, with a 16-byte fa_dictinfo buffer in place of a key
        /// descriptor.
        /// </summary>
        public static int indexinfo(int zafd, ref fa_dictinfo zabuffer, int zafunccode)
        {
            try
            {
                int ret = 0;
                byte[] buffer = new byte[Marshal.SizeOf(typeof(fa_dictinfo))];
                GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    IntPtr pointer = gch.AddrOfPinnedObject();
                    if (zabuffer == null)
                    {
                        pointer = IntPtr.Zero;
                    }
                    else
                    {
                        Marshal.StructureToPtr(zabuffer, pointer, false);
                    }
                    ret = CobolFileAccessRoutines.cobfa_indexinfo(zafd, pointer, zafunccode);
                    zabuffer = (fa_dictinfo)Marshal.PtrToStructure(pointer, typeof(fa_dictinfo));
                    return ret;
                }
                finally
                {
                    if (gch.IsAllocated)
                    {
                        gch.Free();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the native result; a null key list is passed to the native side as null.
        /// Otherwise each descriptor lands in its own slot of one pinned buffer, and a pointer
        /// array refers to those slots.
        /// </summary>
        public static int open(string zafname, int zaopenflg, fa_keylist zafa_keylist, int zareclen)
        {
            try
            {
                int ret = 0;
                int size = 0;
                int count = 0;
                IntPtr pt_key_ptr = IntPtr.Zero;

                // The key list type and the entry point differ by process bitness, as does the
                // integer width used for the address arithmetic below.
                if (Environment.Is64BitProcess)
                {
                    CobolFileAccessRoutines.fa_keylist_x64 local_fa_keylist = new CobolFileAccessRoutines.fa_keylist_x64();
                    // Room for 126 descriptors of 2040 bytes each (257040 bytes), enough for the
                    // largest list the pointer array can index.
                    byte[] buffer = new byte[Marshal.SizeOf(typeof(fa_keydesc)) * FA_NKEYS_INT];
                    GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                    try
                    {
                        pt_key_ptr = gch.AddrOfPinnedObject();
                        // The stride between slots is the marshaled size of fa_keydesc_com, so
                        // slot i starts at the base address plus i × size.
                        size = Marshal.SizeOf(new CobolFileAccessRoutines.fa_keydesc_com());

                        // The pointer array always has FA_NKEYS_INT entries; those not filled
                        // below stay IntPtr.Zero.
                        local_fa_keylist.kl_key_ptr = new IntPtr[FA_NKEYS_INT];
                        count = 0;
                        if (zafa_keylist != null)
                        {
                            local_fa_keylist.kl_nkeys = zafa_keylist.kl_nkeys;
                            foreach (fa_keydesc keyinfo in zafa_keylist.kl_key)
                            {
                                if (keyinfo == null)
                                {
                                    // A missing descriptor is sent as a null pointer; its slot stays unused.
                                }
                                else
                                {
                                    Marshal.StructureToPtr(keyinfo, pt_key_ptr, false);
                                }
                                // A null entry gets IntPtr.Zero while the offset still advances,
                                // which keeps each later descriptor at its own index. For example,
                                // with kl_nkeys = 2, kl_key[0] set and kl_key[1] null, slot 0
                                // holds the base address and slot 1 holds zero.
                                local_fa_keylist.kl_key_ptr[count] = keyinfo == null ? IntPtr.Zero : pt_key_ptr;
                                pt_key_ptr = (IntPtr)((long)pt_key_ptr + size);
                                count++;
                                // The walk stops after kl_nkeys entries. If kl_nkeys is zero or
                                // negative the count never matches, and the whole of kl_key is
                                // walked instead.
                                if (count == zafa_keylist.kl_nkeys)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With no list supplied, null replaces the prepared structure so the
                            // native routine receives no key list at all.
                            local_fa_keylist = null;
                        }
                        ret = CobolFileAccessRoutines.cobfa_open_x64(zafname, zaopenflg, local_fa_keylist, zareclen);
                        return ret;
                    }
                    finally
                    {
                        // The pin is released once the native call returns, so the descriptor
                        // addresses in the pointer array are only valid during that call.
                        if (gch.IsAllocated)
                        {
                            gch.Free();
                        }
                    }

                }
                else
                {
                    CobolFileAccessRoutines.fa_keylist_x86 local_fa_keylist = new CobolFileAccessRoutines.fa_keylist_x86();
                    byte[] buffer = new byte[Marshal.SizeOf(typeof(fa_keydesc)) * FA_NKEYS_INT];
                    GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                    try
                    {
                        pt_key_ptr = gch.AddrOfPinnedObject();
                        size = Marshal.SizeOf(new CobolFileAccessRoutines.fa_keydesc_com());

                        local_fa_keylist.kl_key_ptr = new IntPtr[FA_NKEYS_INT];
                        count = 0;
                        if (zafa_keylist != null)
                        {
                            local_fa_keylist.kl_nkeys = zafa_keylist.kl_nkeys;
                            foreach (fa_keydesc keyinfo in zafa_keylist.kl_key)
                            {
                                if (keyinfo == null)
                                {
                                    // A missing descriptor is sent as a null pointer; its slot stays unused.
                                }
                                else
                                {
                                    Marshal.StructureToPtr(keyinfo, pt_key_ptr, false);
                                }
                                local_fa_keylist.kl_key_ptr[count] = keyinfo == null ? IntPtr.Zero : pt_key_ptr;
                                // In a 32-bit process an address fits in an int, so the arithmetic
                                // uses int here and long in the 64-bit branch.
                                pt_key_ptr = (IntPtr)((int)pt_key_ptr + size);
                                count++;
                                if (count == zafa_keylist.kl_nkeys)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            local_fa_keylist = null;
                        }
                        ret = CobolFileAccessRoutines.cobfa_open_x86(zafname, zaopenflg, local_fa_keylist, zareclen);
                        return ret;
                    }
                    finally
                    {
                        if (gch.IsAllocated)
                        {
                            gch.Free();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// The key descriptor goes through a pinned 2040-byte buffer, or as a null pointer if null.
        /// The record array and the key number are passed to cobfa_rdkey unchanged.
        /// </summary>
        public static int rdkey(int zafd, int zareadflg, byte[] zarecarea, fa_keydesc zafa_keydesc, int zakeynum)
        {
            try
            {
                int ret = 0;
                byte[] buffer = new byte[Marshal.SizeOf(typeof(fa_keydesc))];
                GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    IntPtr pointer = gch.AddrOfPinnedObject();
                    if (zafa_keydesc == null)
                    {
                        pointer = IntPtr.Zero;
                    }
                    else
                    {
                        Marshal.StructureToPtr(zafa_keydesc, pointer, false);
                    }
                    ret = CobolFileAccessRoutines.cobfa_rdkey(zafd, zareadflg, zarecarea, pointer, zakeynum);
                    zafa_keydesc = (fa_keydesc)Marshal.PtrToStructure(pointer, typeof(fa_keydesc));
                    return ret;
                }
                finally
                {
                    if (gch.IsAllocated)
                    {
                        gch.Free();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// The caller's record array is handed straight to the native routine with no copy made
        /// here.
        /// </summary>
        public static int rdnext(int zafd, int zareadflgs, byte[] zarecarea)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_rdnext(zafd, zareadflgs, zarecarea);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int rdrec(int zafd, int zareadflgs, byte[] zarecarea, uint zarecnum)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_rdrec(zafd, zareadflgs, zarecarea, zarecnum);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int reclen()
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_reclen();
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// This is the only wrapper that returns uint, matching the uint record numbers taken by
        /// delrec, rdrec, rewrec, strec and wrrec.
        /// </summary>
        public static uint recnum()
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_recnum();
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int release(int zafd)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_release(zafd);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// The caller's byte array and length are passed as given, with nothing here checking one
        /// against the other.
        /// </summary>
        public static int rewcurr(int zafd, byte[] zarecarea, int zareclen)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_rewcurr(zafd, zarecarea, zareclen);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int rewkey(int zafd, byte[] zarecarea, int zareclen)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_rewkey(zafd, zarecarea, zareclen);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int rewrec(int zafd, byte[] zarecarea, int zareclen, uint zarecnum)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_rewrec(zafd, zarecarea, zareclen, zarecnum);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int stat()
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_stat();
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int stat1()
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_stat1();
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int stat2()
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_stat2();
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int statx(int zastatno)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_statx(zastatno);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Same descriptor handling as rdkey, with the extra key length argument forwarded
        /// unchanged.
        /// </summary>
        public static int stkey(int zafd, int zastflgs, byte[] zarecarea, fa_keydesc zafa_keydesc, int zakeynum, int zakeyleng)
        {
            try
            {
                int ret = 0;
                byte[] buffer = new byte[Marshal.SizeOf(typeof(fa_keydesc))];
                GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    IntPtr pointer = gch.AddrOfPinnedObject();
                    if (zafa_keydesc == null)
                    {
                        pointer = IntPtr.Zero;
                    }
                    else
                    {
                        Marshal.StructureToPtr(zafa_keydesc, pointer, false);
                    }
                    ret = CobolFileAccessRoutines.cobfa_stkey(zafd, zastflgs, zarecarea, pointer, zakeynum, zakeyleng);
                    zafa_keydesc = (fa_keydesc)Marshal.PtrToStructure(pointer, typeof(fa_keydesc));
                    return ret;
                }
                finally
                {
                    if (gch.IsAllocated)
                    {
                        gch.Free();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Takes a record number instead of a key descriptor, so it needs no pinned buffer.
        /// </summary>
        public static int strec(int zafd, int zastflgs, uint zarecnum)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_strec(zafd, zastflgs, zarecnum);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int wrkey(int zafd, byte[] zarecarea, int zareclen)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_wrkey(zafd, zarecarea, zareclen);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int wrnext(int zafd, byte[] zarecarea, int zareclen)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_wrnext(zafd, zarecarea, zareclen);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        public static int wrrec(int zafd, byte[] zarecarea, int zareclen, uint zarecnum)
        {
            try
            {
                return CobolFileAccessRoutines.cobfa_wrrec(zafd, zarecarea, zareclen, zarecnum);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Both values are passed by reference, so anything the native routine writes to them is
        /// visible to the caller when the call returns.
        /// </summary>
        public static int LOCK_cobfa(ref uint zatimeout, ref uint zaerrcode)
        {
            try
            {
                return CobolFileAccessRoutines.LOCK_cobfa(ref zatimeout, ref zaerrcode);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Only the error code is passed by reference here; there is no timeout argument as in
        /// LOCK_cobfa.
        /// </summary>
        public static int UNLOCK_cobfa(ref uint zaerrcode)
        {
            try
            {
                return CobolFileAccessRoutines.UNLOCK_cobfa(ref zaerrcode);
            }
            catch (Exception ex)
            {
                throw new CobfaException("Unexpected Error:" + ex.Message, ex);
            }
        }
    }

    /// <summary>
    /// Every wrapper in cobfa throws this type through the message-and-inner constructor, so the
    /// original exception is always available as InnerException.
    /// </summary>
    [Serializable]
    public sealed class CobfaException : ApplicationException
    {
        public CobfaException()
            : base()
        {
        }

        public CobfaException(string message)
            : base(message)
        {
        }

        public CobfaException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
