using System;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.Runtime.Sort
{
  /// <summary>
  /// Sort work area of one SORT or MERGE. JMP6SOMG creates it at open time and keeps it in
  /// sm0swapt until the close; the sort driver (ZGBSRTAD) fills the parameter areas below and
  /// hands them to the sort library.
  /// </summary>
  public class SWAcm
  {
    /// <summary>
    /// Bits of swastfn: SWAPRLG is set while the open has not completed, SWAEPLG once the close
    /// path has run.
    /// </summary>
    [Flags]
    public enum SWASTFNC : byte
    {
      SWAPRLG = 128,
      SWAEPLG = 64
    }

    /// <summary>
    /// State of the static lock taken while the sort driver is loaded.
    /// </summary>
    public enum SWALKST : byte
    {
      SWANOLKS = 0,
      SWALKSRD = 1
    }

    /// <summary>
    /// State of the sort library lock (cbslock/cbsunlk).
    /// </summary>
    public enum SWAMLST : byte
    {
      SWANOMLK = 0,
      SWAMLSRD = 1
    }

    /// <summary>
    /// Function area: entry points of the sort library. build_bsfunc lays it out as eight
    /// 8-byte slots.
    /// </summary>
    public struct BSRTFUNC
    {
      public IntPtr bsrtput;
      public IntPtr bsrtget;
      public IntPtr bsrtmrge;
      public IntPtr bsrtinit;
      public IntPtr bsrtterm;
      public IntPtr reserve1;
      public IntPtr reserve2;
      public IntPtr handle;
    }

    /// <summary>
    /// Prime area: kind of operation, record form, options and sizes (build_bsprime, 72 bytes).
    /// </summary>
    public struct BSRTPRIM
    {
      public nint reserve1;
      public byte function;       // 115 sort, 109 merge
      public byte recform;        // 102 fixed, 118 variable
      public byte optionfunc;     // bit 1: EQUALS
      public byte fileoprat;
      public byte recoprat;
      public byte msglevel;
      public byte cdmode;
      public byte chklevel;
      public nint rec_len;
      public nint input_string;   // number of input files
      public nint memory_size;
      public nint input_recno;
      public nint memory_addr;
      public nint fldchar_addr;
      public byte debuginfo;
      public byte fieldmode;
      public byte keyoption;
      public byte keyoption2;
      public byte linedlmt;
      public byte error_happened;
      public byte altmode;
      public byte reserve4;
    }

    /// <summary>
    /// Record area exchanged with the library on every put, get and merge (build_bsrec, 88 bytes).
    /// </summary>
    public struct BSRTREC
    {
      public nint sort_table;
      public nint errdetail;
      public nint in_count;
      public nint out_count;
      public nint rec_addr;
      public nint rec_len;
      public byte rec_status;     // 16 record, 17 end of input
      public byte mgrec_status;
      public ushort mgrec_string; // input file number of a merge
      public uint reserve;
      public nint mgrec_addr;
      public nint mgrec_len;
      public nint hProcFile;
      public nint sub_error_code;
    }

    /// <summary>
    /// One key entry (build_bskey, 32 bytes each).
    /// </summary>
    public struct BSKEY
    {
      public int key_position;    // 0-based offset in the record
      public int key_length;
      public byte key_type;
      public byte key_order;      // 16 ascending, 32 descending
      public byte key_option;
      public byte key_option2;
      public int reserve;
      public IntPtr subfield_addr;  // collating table of key type 202
    }

    /// <summary>
    /// Key area: the number of keys and the entries.
    /// </summary>
    public struct BSRTKEY
    {
      public nint entry_no;
      public BSKEY[] key_entry;
    }

    /// <summary>
    /// Option area (build_bsopt, four 8-byte addresses).
    /// </summary>
    public struct BSRTOPT
    {
      public nint sum_addr;
      public nint sele_addr;
      public nint rcon_addr;
      public nint skip_addr;
    }

    /// <summary>
    /// The record area in the 88-byte layout of build_bsrec, marshalled into fix_bsrec for the
    /// library entry points that take the record area in unmanaged memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class CL_BSRTREC64
    {
      public ulong sort_table;
      public ulong errdetail;
      public ulong in_count;
      public ulong out_count;
      public ulong rec_addr;
      public ulong rec_len;
      public byte rec_status;
      public byte mgrec_status;
      public ushort mgrec_string;
      public uint reserve;
      public ulong mgrec_addr;
      public ulong mgrec_len;
      public ulong hProcFile;
      public ulong sub_error_code;
    }

    public int swaerrcd;          // error code of the SORT/MERGE
    public int swamuecd;          // error code of cbslock/cbsunlk
    public int swaexcnd;          // 12 RELEASE allowed, 4 RETURN allowed, 1 at end
    public int swamrgost;         // 1 a merged record waits for RETURN
    public int swamrgist;         // merge input files handed out so far
    public int swartncd;          // last return code of the library
    public Exception errcodex;    // exception of the static lock
    public string zglibnm;        // library name for the load error message
    public string zgsyscd;        // system code for the load error message
    public SWASTFNC swastfn;
    public SWALKST swalkst;
    public SWAMLST swamlst;
    public byte[] swarecar;       // record buffer
    public byte[] fix_bsfunc;     // pinned function area
    public IntPtr fix_bsrec;      // unmanaged record area
    public IntPtr fix_colPtr;     // unmanaged collating table
    public GCHandle swagchdle;    // handle pinning fix_bsfunc
    public CL_BSRTREC64 obj_bsrec64;
    public BSRTFUNC swabsfun;
    public BSRTPRIM swabsprm;
    public BSRTREC swabsrec;
    public BSRTKEY swabskey;
    public BSRTOPT swabsopt;

    /// <summary>
    /// Copies swabsrec into obj_bsrec64 before it is marshalled to the library.
    /// </summary>
    public void CL_BSRTREC64ToBSREC()
    {
      obj_bsrec64.sort_table = (ulong)swabsrec.sort_table;
      obj_bsrec64.errdetail = (ulong)swabsrec.errdetail;
      obj_bsrec64.in_count = (ulong)swabsrec.in_count;
      obj_bsrec64.out_count = (ulong)swabsrec.out_count;
      obj_bsrec64.rec_addr = (ulong)swabsrec.rec_addr;
      obj_bsrec64.rec_len = (ulong)swabsrec.rec_len;
      obj_bsrec64.rec_status = swabsrec.rec_status;
      obj_bsrec64.mgrec_status = swabsrec.mgrec_status;
      obj_bsrec64.mgrec_string = swabsrec.mgrec_string;
      obj_bsrec64.reserve = swabsrec.reserve;
      obj_bsrec64.mgrec_addr = (ulong)swabsrec.mgrec_addr;
      obj_bsrec64.mgrec_len = (ulong)swabsrec.mgrec_len;
      obj_bsrec64.hProcFile = (ulong)swabsrec.hProcFile;
      obj_bsrec64.sub_error_code = (ulong)swabsrec.sub_error_code;
    }

    /// <summary>
    /// Copies obj_bsrec64, as the library left it, back into swabsrec.
    /// </summary>
    public void CL_BSRECToBSRTREC64()
    {
      swabsrec.sort_table = (nint)obj_bsrec64.sort_table;
      swabsrec.errdetail = (nint)obj_bsrec64.errdetail;
      swabsrec.in_count = (nint)obj_bsrec64.in_count;
      swabsrec.out_count = (nint)obj_bsrec64.out_count;
      swabsrec.rec_addr = (nint)obj_bsrec64.rec_addr;
      swabsrec.rec_len = (nint)obj_bsrec64.rec_len;
      swabsrec.rec_status = obj_bsrec64.rec_status;
      swabsrec.mgrec_status = obj_bsrec64.mgrec_status;
      swabsrec.mgrec_string = obj_bsrec64.mgrec_string;
      swabsrec.reserve = obj_bsrec64.reserve;
      swabsrec.mgrec_addr = (nint)obj_bsrec64.mgrec_addr;
      swabsrec.mgrec_len = (nint)obj_bsrec64.mgrec_len;
      swabsrec.hProcFile = (nint)obj_bsrec64.hProcFile;
      swabsrec.sub_error_code = (nint)obj_bsrec64.sub_error_code;
    }
  }
}
