using System;
using System.Text;
using Pelvitia.COBOL.Runtime.IO.FileControl;

namespace Pelvitia.COBOL.Runtime.Sort
{
  /// <summary>
  /// Typed view over the sort control blocks. Each COBOLData field supplies a Block and an Offset,
  /// and every accessor reads or writes at a fixed offset from that Offset.
  /// </summary>
  public class SMB0cm
  {

    //SMEMORY BLOCK.
    public COBOLData sm0smb1p;
    public COBOLData sm0stopa;
    public COBOLData sm0sraad;
    public COBOLData sm0smb2p;
    //01 SM0FSMEM2   PIC X(3).
    //FILLER                       PIC X(03).
    public byte sm0flag1;
    /// <summary>
    /// Bit values for sm0flag1. SM0F_NONE is zero, so HasFlag(SM0F_NONE) is always true.
    /// </summary>
    [Flags]
    public enum SMB0flag1 : byte
    {
      SM0F_SM1 = 128,
      SM0F_EX1 = 64,
      SM0F_ER1 = 32,
      SM0F_NONE = 0,
      SM0F_OP1 = 8,
      SM0F_CL1 = 4,
      SM0F_ED1 = 2
    }
    public byte sm0flag2;
    [Flags]
    public enum SMB0flag2 : byte
    {
      SM0F_RL2 = 128,
      SM0F_RT2 = 64
    }
    public COBOLData sm0cvtad;
    public SWAcm sm0swapt;
    public int sm0mgfno;
    public int sm0crecl;
    public FMB1cm sm0erfmb;
    public int sm0usfra;
    public int sm0rlset;
    public int sm0rtnet;
    public int sm0mrgin;
    /*OUTPUT AREA.*/
    //01  SM0SMBOT.
    public int sm0smsiz => (int)BitConverter.ToUInt32(sm0stopa.Block, sm0stopa.Offset);
    /// <summary>
    /// This returns the 8 bytes at offset 12 as hyphen-separated hex text, such as "0A-1B-...". It
    /// is not a decoded string.
    /// </summary>
    public string sm0smout => BitConverter.ToString(sm0stopa.Block, sm0stopa.Offset + 12, 8);
    //RETURN-CODE.
    public enum SMB0stats : Int16
    {
      SM0NORML = 0x0000,
      SM0ERROR = 0x0010, //SETSM
      SM0GETER = 0x005C, //SETSM
      SM0FILER = 0x0002, //SETSM
      SM0RLSER = 0x0062, //SETSM
      SM0RTNER = 0x0063, //SETSM

      SM0ATEND = 0x0004, //SETSM
      SM0DLERR = 0x0061, //SETSM
      SM0STDER = 0x0060, //SETSM
      SM0LKABN = 0x005F,
      SM0LKTIM = 0x005E,
      SM0LKOTH = 0x005D
    }
    /// <summary>
    /// The return code is a 2-byte value at offset 20 of the output area. BitConverter uses host
    /// byte order, so the stored layout is little-endian only on little-endian hosts.
    /// </summary>
    public SMB0stats sm0stats
    { get { return (SMB0stats)BitConverter.ToInt16(sm0stopa.Block, sm0stopa.Offset + 20); }
      // The setter writes the two bytes one by one, in GetBytes order, so that neighbouring bytes
      // of the shared block are left untouched.
      set {byte[] b=BitConverter.GetBytes((Int16)value);
          sm0stopa.Block[sm0stopa.Offset+20]=b[0];
          sm0stopa.Block[sm0stopa.Offset+21]=b[1];}
    }

    /// <summary>
    /// Only the SMB1 block is set here. sm0stopa and sm0smb2p must be assigned before their
    /// properties are used, or the access throws a NullReferenceException.
    /// </summary>
    public SMB0cm(COBOLData smb1_bin)
    { sm0smb1p = smb1_bin; }

    #region SMB1
    //01  SM0SMB1.
    //05  SM1FLAG  PIC X(01).
    [Flags]
    public enum SMB1flag : byte
    {
      SM1F_RRN = 8,
      SM1F_FSR = 16,
      SM1F_STA = 32,
      SM1F_SRA = 64,
      SM1F_FIX = 128
    }
    /// <summary>
    /// The whole flag byte is replaced on write. To change one flag, combine it with the current
    /// value.
    /// </summary>
    public SMB1flag sm1flag { get { return (SMB1flag)sm0smb1p.Block[sm0smb1p.Offset]; } set { sm0smb1p.Block[sm0smb1p.Offset] = (byte)value; } }
    //FILLER PIC X(01).
    //05  SM1SWKNO  PIC S9(4)     COMP-5.
    public short sm1swkno
    {
      // This reads offset 2 because byte 0 holds sm1flag and byte 1 is a filler byte.
      get { return (short)BitConverter.ToUInt16(sm0smb1p.Block, sm0smb1p.Offset + 2); }
      set
      { byte[] b = BitConverter.GetBytes(value);
        sm0smb1p.Block[sm0smb1p.Offset + 2] = b[0];
        sm0smb1p.Block[sm0smb1p.Offset + 2 + 1] = b[1];
      }
    }
    //05  SM1MAXRL  PIC S9(9)     COMP-5.
    public int sm1maxrl {
      // The value is read as unsigned and then cast to int. The setter writes it back as four
      // bytes in host order.
      get {return (int)BitConverter.ToUInt32(sm0smb1p.Block, sm0smb1p.Offset + 4); }
      set { byte[] b = BitConverter.GetBytes(value);
        sm0smb1p.Block[sm0smb1p.Offset + 4] = b[0];
        sm0smb1p.Block[sm0smb1p.Offset + 4+1] = b[1];
        sm0smb1p.Block[sm0smb1p.Offset + 4+2] = b[2];
        sm0smb1p.Block[sm0smb1p.Offset + 4+3] = b[3];
      }
    }
    //05  SM1MINRL  PIC S9(9)     COMP-5.
    public int sm1minrl {
      get {return (int)BitConverter.ToUInt32(sm0smb1p.Block, sm0smb1p.Offset + 8); }
      set {byte[] b = BitConverter.GetBytes(value);
        sm0smb1p.Block[sm0smb1p.Offset + 8] = b[0];
        sm0smb1p.Block[sm0smb1p.Offset + 8+1] = b[1];
        sm0smb1p.Block[sm0smb1p.Offset + 8+2] = b[2];
        sm0smb1p.Block[sm0smb1p.Offset + 8 + 3] = b[3];
      }
    }
    //05  SM1SMSIZ  OCCURS 5 TIMES PIC S9(9) COMP-5.
    public int sm1smsiz {
      // Each slot is selected by the current sm1swkno, so set sm1swkno first. The slot starts at
      // 12 + 4 * sm1swkno; for example, sm1swkno = 2 gives offset 20. A negative sm1swkno moves
      // the read before byte 12.
      get { return (int)BitConverter.ToUInt32(sm0smb1p.Block, sm0smb1p.Offset + 12+4*sm1swkno); }
      set { byte[] b = BitConverter.GetBytes(value);
        sm0smb1p.Block[sm0smb1p.Offset + 12+4*sm1swkno] = b[0];
        sm0smb1p.Block[sm0smb1p.Offset + 12+4*sm1swkno + 1] = b[1];
        sm0smb1p.Block[sm0smb1p.Offset + 12+4*sm1swkno + 2] = b[2];
        sm0smb1p.Block[sm0smb1p.Offset + 12+4*sm1swkno + 3] = b[3];
      }
    }
    #endregion
    #region SMB2
    //01  SM0SMB2.
    //05  SM2FLAG  PIC X(01).
    [Flags]
    public enum SMB2flag : byte
    {
      SM2F_IRL = 128,
      SM2F_ORL = 64,
      SM2F_IRC = 32,
      SM2F_ORC = 16,
      SM2F_EQL = 8
    }
    public SMB2flag sm2flag { get { return (SMB2flag)sm0smb2p.Block[sm0smb2p.Offset]; } set { sm0smb2p.Block[sm0smb2p.Offset] = (byte)value; } }

    // Key attributes
    public enum SMB2kyatr : byte
    {
      //SUBPROGRAM USE(VALUE>128)
      SM2C_CH1 = 0x81,   //INPUT or OUTPUT RECORD CHAR MODE  
      SM2C_CH2 = 0x82,   //INPUT or OUTPUT RECORD ASC CODE CHAR MODE 
      SM2C_CH3 = 0x92,   //INPUT or OUTPUT RECORD EBC CODE CHAR MODE 
      SM2C_CH4 = 0x2C,   //ASSEMBLER ASC CODE CHAR MODE 
      SM2C_CH5 = 0x1C,   //ASSEMBLER EBC CODE CHAR MODE 
      SM2C_CH6 = 0xc0,   // PACKED-DECIMAL FIXUP
      SM2C_ZDL = 0x2e,   //ZONED DECIMAL CHAR MODE (LEADING OVERPUNCH)
      SM2C_SB5 = 0x01,   //BINARY SEQUENCE 5 BYTE MODE USING MICROFOCUS SORT
      SM2C_FB1 = 0x02,   //BINARY SEQUENCE 2 BYTE FIXUP
      SM2C_FB2 = 0x40,   //BINARY SEQUENCE 2-4 BYTE FIXUP
      SM2C_PDL = 0x08,   //PACK DECIMAL CHANGE SIGN
      SM2C_PDU = 0x09,   //PACK DECIMAL NO CHANGE SIGN
      SM2C_ALS = 0x0F,   //ASSEMBLER 1 BYTE FIXUP
      SM2C_ALO = 0x0E,   //ASSEMBLER 2-4 BYTE FIXUP
      SM2C_ATS = 0x0D,   //ASSEMBLER 1 BYTE FIXUP
      SM2C_FL1 = 0x10,   //FLOATING-POINT CHANGE SIGN
      SM2C_FL2 = 0x11,   //FLOATING-POINT NO CHANGE SIGN
      SM2C_ATO = 0x0C,   //ASSEMBLER 2-4 BYTE FIXUP
      SM2C_BOL = 0x8a,   //BINARY
      SM2C_BIT = 0x88,   //BINARYE
      SM2C_JED = 0x94,   //JEF-DEC
      SM2C_VAR = 0xe0,   //BIT-EXP
      SM2C_JPN = 0x84,   //NKANJI1
      SM2C_CHI = 0xa4,   //HANGUL
      SM2C_KUR = 0xa5,   //NKANJI2
      SM2C_RCN = 0x83,   //SJIS
      SM2C_ENT = 0x85,   //EUC
      SM2C_LAB = 0x86,   //BTRIEVE
      SM2C_PTR = 0x87   //POINTER

    }
    //SM2KEYNO                PIC S9(04)     COMP-5.
    public Int16 sm2keyno { get { return (Int16)BitConverter.ToUInt16(sm0smb2p.Block, sm0smb2p.Offset + 4); }
      set { byte[] b = BitConverter.GetBytes(value);
        sm0smb2p.Block[sm0smb2p.Offset + 4] = b[0];
        sm0smb2p.Block[sm0smb2p.Offset + 4 + 1] = b[1];
      }
    }
    //SM2USFNO                PIC S9(04)     COMP-5.
    public Int16 sm2usfno { get { return (Int16)BitConverter.ToUInt16(sm0smb2p.Block, sm0smb2p.Offset + 2); }
      set { byte[] b = BitConverter.GetBytes(value);
        sm0smb2p.Block[sm0smb2p.Offset + 2] = b[0];
        sm0smb2p.Block[sm0smb2p.Offset + 2 + 1] = b[1];
      }
    }

    /// <summary>
    /// This is the start of the key table relative to the SMB2 block start, not relative to byte 8.
    /// It is read as unsigned, so it ranges from 0 to 65535.
    /// </summary>
    public int sm2keyof => BitConverter.ToUInt16(sm0smb2p.Block, sm0smb2p.Offset + 8);

    /// <summary>
    /// Each key entry is 12 bytes: position at +0, length at +4, sequence at +8, attribute at +9
    /// and sign at +10. For example, sm2keyof = 16 and entry 1 put the position at 28, the length
    /// at 32 and the sequence at 36. zskyentn is not checked against sm2keyno.
    /// </summary>
    public int sm2kypos(int zskyentn)
    {
      int offset = sm2keyof + zskyentn * 12;
      return (int)BitConverter.ToUInt32(sm0smb2p.Block, sm0smb2p.Offset + offset);
    }

    public int sm2kylen(int zskyentn)
    {
      int offset = sm2keyof + zskyentn * 12 + 4;
      return (int)BitConverter.ToUInt32(sm0smb2p.Block, sm0smb2p.Offset + offset);
    }

    public enum SMB2kyseq : byte
    {
      SM2C_ASC = 0,
      SM2C_DSC = 1,
      SM2C_JBS = 0x10,
      SM2C_JSK = 0x11,
      SM2C_JON = 0x12,
      SM2C_JKN = 0x13,
      SM2C_CBS = 0x20,
      SM2C_CHS = 0x21,
      SM2C_CDY = 0x22,
      SM2C_KBS = 0x30,
      SM2C_KHO = 0x31,
      SM2C_KJA = 0x32,

    }
    public SMB2kyseq sm2kyseq(int zskyentn)
    {
      return (SMB2kyseq)sm0smb2p.Block[sm0smb2p.Offset + sm2keyof + zskyentn * 12 + 8];
    }

    public SMB2kyatr sm2kyatr(int zskyentn)
    {
      return (SMB2kyatr)sm0smb2p.Block[sm0smb2p.Offset + sm2keyof + zskyentn * 12 + 9];
    }

    public enum SMB2kysgn : byte
    {
      SM2S_SGN = 128,
      SM2S_UNSGN = 0
    }
    public SMB2kysgn sm2kysgn(int zskyentn)
    {
      return (SMB2kysgn)sm0smb2p.Block[sm0smb2p.Offset + sm2keyof + zskyentn * 12 + 10];
    }
    #endregion

    };
}
