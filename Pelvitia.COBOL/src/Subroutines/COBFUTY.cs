/*
 * Bridges COBOL callers to a file-utility driver object that yAsmLoadCreateObj creates once and
 * keeps in the PCB's PCBWFUTYOBJ. COMMON_CALL_FUNC.CALL copies the caller's 7734-byte parameter
 * block into a MIXED_COBFINF image, unpacks it into a COBFINF object, converts file names to UTF-8
 * for Encoding.Default callers, repacks it and passes it to a derived class's CALLAPI, which calls
 * one driver method. The reply is unpacked, its message converted back and the block copied back.
 * COBFRCOV does the same with two name areas and a message area. Both stop early with a message
 * when PCBBSQLCLR is set or no calling ILI exists.
 */
using System;
using System.Runtime.InteropServices;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.Environment;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class COBFUTY
    {
        const int ZCNULLLN = 1;
        /// <summary>
        /// Byte size of each file-name field, both in COBFINF's arrays and in the packed image;
        /// packing and unpacking always copy exactly this many name bytes.
        /// </summary>
        const int FILEMAX = 520;
		/// <summary>
		/// Offset of CobfMessage in the packed image: 520+8+520+12+2+2 = 1064, plus 255 DstKey
		/// entries of 8 bytes = 3104, +4+4 = 3112, plus 64 SortKey entries of 16 bytes = 4136, +6+2
		/// = 4144, plus 256 ConvItem entries of 8 bytes = 6192, +8 = 6200.
		/// </summary>
		const int ZCMESS_OFFSET = 6200;

        /// <summary>
        /// Sets PCBWFUTYOBJ on the PCB reached through the RCB before any driver call: the first
        /// caller loads the assembly, saves its handle in PCBWFUTYAHD, creates the driver object
        /// and saves it; later calls find the field set and return at once. Both CALL methods run
        /// this before touching PCBWFUTYOBJ.
        /// </summary>
        private static void yAsmLoadCreateObj(Pelvitia.COBOL.Runtime.ProgramControl.RCB zarcba)
        {
            System.Reflection.Assembly tmpUtyahd = null;
            object tmputyobj = null;
            Pelvitia.COBOL.Runtime.ProgramControl.PCB tmpptbcba = zarcba.RCBWPCBA;
            // PCBW FUTYOBJ is empty in this RUN-UNIT
            if (tmpptbcba.PCBWFUTYOBJ == null)
            {
                // The field is tested again after this opening StaticLock call, so an object set
                // by another caller in the meantime is not replaced; the finally block makes the
                // closing call run even when loading, creation or the cast throws.
                Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(tmpptbcba, 1, 58);
                try
                {
                    if (tmpptbcba.PCBWFUTYOBJ == null)
                    {
                        Pelvitia.COBOL.Runtime.ProgramControl.GetAssembly.JMP1ASMLOAD(zarcba, "Subroutines.FileUtility", out tmpUtyahd);
                        // Save PCBW FUTYAHD in static area
                        tmpptbcba.PCBWFUTYAHD = tmpUtyahd;
                        // The cast to IComFileUtilityDriver comes after PCBWFUTYAHD is saved, so
                        // if the created object is of another type the handle stays set,
                        // PCBWFUTYOBJ stays null and the next call tries again.
                        Pelvitia.COBOL.Runtime.ProgramControl.GetAssembly.JMP1CREATEOBJ(zarcba, tmpUtyahd, "Pelvitia.COBOL.Runtime.Subroutines.FileUtility", out tmputyobj);
                        // Save PCBW FUTYOBJ in static area
                        tmpptbcba.PCBWFUTYOBJ = (IComFileUtilityDriver)tmputyobj;
                    }
                }
                finally
                {
                    Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(tmpptbcba, 3, 58);
                }
            }
        }
        
        public COBFUTY() {}

        // FIKEYINF-01のオブジェクト作成
        public class FuIKeyInf
        {
            /// <summary>
            /// Packed as 8 bytes per DstKey entry in field order: 4-byte KeyOffset, 2-byte
            /// KeyLength, then KeyCont and KeyDataAtrb of one byte each.
            /// </summary>
            public UInt32 KeyOffset;             // キーオフセット
            public UInt16 KeyLength;             // キー長さ
            public byte KeyCont;               // キー指定
            public byte KeyDataAtrb;             // キー項目属性
            public FuIKeyInf() {}
        };

        // FIKEYSUB-01のオブジェクト作成
        public class FuIKeyExtInf
        {
            /// <summary>
            /// Packed as one 2-byte value; the 255 DstExtKey entries form the last 510 bytes of the
            /// image.
            /// </summary>
            public UInt16 KeyType;               // Key Type
            public FuIKeyExtInf() {}
        };

        /// <summary>
        /// Packs to 16 bytes per SortKey entry: KeyDataAtrb 2, SUsable1 2 skipped, KeyOffset 4,
        /// KeyLength 4, KeySequence 1, then SUsable21 1 and SUsable22 2 skipped.
        /// </summary>
        public class FuSKeyInf  // FSKEYINF-z
        {
            public UInt16 KeyDataAtrb;           // キー項目属性
            public UInt16 SUsable1;              // 未使用
            public UInt32 KeyOffset;             // キーオフセット
            public UInt32 KeyLength;             // キー長さ
            public byte KeySequence;           // 照合順序
            public byte SUsable21;             // 未使用
            public UInt16 SUsable22;             // 未使用
            public FuSKeyInf() {}
        };

        /// <summary>
        /// Packs to 8 bytes per ConvItem entry: ConvType 1, the two usable fields 3 bytes skipped,
        /// ConvLen 4.
        /// </summary>
        public class FuCnvInf  // FCNVINF-z
        {
            public byte ConvType;               // 変換種別
            public byte SUsable11;              // 未使用
            public UInt16 SUsable12;             // 未使用
            public UInt32 ConvLen;              // 相対バイト長
            public FuCnvInf() {}
        };

        /// <summary>
        /// Object form of the parameter block; field order here follows the packed order, in which
        /// the usable fields only advance the position and are never written or read.
        /// </summary>
        public class COBFINF
        {
            public byte[] SrcFileName;              // 入力ファイル名
            public byte SrcFileAtrb;                // 入力ファイル種属
            public byte SrcRecFm;                   // 入力レコード形式
            public UInt16 usable1;                  // 未使用
            public UInt32 SrcMaxLen;                // 入力レコード長（可変長の場合最大レコード長）
            public byte[] DstFileName;              // 出力ファイル名
            public byte DstFileAtrb;                // 出力ファイル種属
            public byte DstRecFm;                   // 出力レコード形式
            public UInt16 usable21;                 // 未使用
            public UInt32 usable22;                 // 未使用
            public UInt32 DstMaxLen;                // 出力レコード長（可変長の場合最大レコード長）
            /// <summary>
            /// The item counts are packed as plain values; the pack and unpack loops ignore them
            /// and always cover every array entry.
            /// </summary>
            public UInt16 DstKeyItemNum;            // 出力代替キー数
            public byte DstUseExtKey;               // 拡張キー利用条件
            public byte usable3;                    // 未使用
            public FuIKeyInf[] DstKey;        // 代替キー情報
            public byte LoadCond;                  // LOAD処理条件
            public byte usable41;                  // 未使用
            public UInt16 usable42;                 // 未使用
            public UInt16 SortKeyItemNum;           // ソートキー項目数
            public UInt16 usable5;                  // 未使用
            public FuSKeyInf[] SortKey;         // ソートキー情報
            public byte ConvCond;                  // 文字コード変換条件
            public byte usable61;                  // 未使用
            public UInt32 usable62;                 // 未使用
            public UInt16 ConvItemNum;              // 変換項目数
            public FuCnvInf[] ConvItem;       // 変換情報
            public byte CodeType;                  // コード系
            public byte usable71;                  // 未使用
            public UInt16 usable72;                 // 未使用
            public UInt32 usable73;                 // 未使用
            public byte[] CobfMessage;              // メッセージ
            public FuIKeyExtInf[] DstExtKey;  // 拡張代替キー情報
            
            /// <summary>
            /// Allocates every array and every entry up front with fixed sizes (520, 520, 255, 256,
            /// 1024, 64, 255), because packing and unpacking walk each array's full Length and
            /// dereference each entry; changing a size shifts the image layout so that
            /// BYTE_COBFINF_LEN and the 6200 message offset no longer match.
            /// </summary>
            public COBFINF()
            {
                SrcFileName = new byte[FILEMAX];
                DstFileName = new byte[FILEMAX];
                DstKey = new FuIKeyInf[255];
                for (int i = 0; i < DstKey.Length; ++i)
                {
                    DstKey[i] = new FuIKeyInf();
                }
                ConvItem = new FuCnvInf[256];
                for (int i = 0; i < ConvItem.Length; ++i)
                {
                    ConvItem[i] = new FuCnvInf();
                }
                CobfMessage = new byte[1024];
                SortKey = new FuSKeyInf[64];
                for (int i = 0; i < SortKey.Length; ++i)
                {
                    SortKey[i] = new FuSKeyInf();
                }
                DstExtKey = new FuIKeyExtInf[255];
                for (int i = 0; i < DstExtKey.Length; ++i)
                {
                    DstExtKey[i] = new FuIKeyExtInf();
                }
            }
        }
        /// <summary>
        /// Pairs a COBFINF object with its packed byte image; ObjectToByte and ByteToObject convert
        /// between the two, and callers copy byte_cobfinf to and from COBOL storage.
        /// </summary>
        public class MIXED_COBFINF
        {       // COBF ライブラリインターフェース変数・領域定義
                // COBFINF　のバイト長計算（パッキング無い前提）
                // [520+1+1+2+4+520+1+1+2+4+4+2+1+1+255*(4+2+1+1)+1+1+2+2+2+64*(2+2+4+4+1+1+2)+1+1+4+2+256*(1+1+2+4)+1+1+2+4+1024+255*2=7734]
            // byte型配列バイト長
            public const int BYTE_COBFINF_LEN = 7734;
            /// <summary>
            /// Can be replaced by another wrapper's object, as CALL does, so two wrappers may share
            /// one COBFINF.
            /// </summary>
            public COBFUTY.COBFINF obj_cobfinf;
            /// <summary>
            /// Starts all zero; since packing skips the usable fields without writing them, those
            /// bytes keep whatever the image already held.
            /// </summary>
            public byte[] byte_cobfinf = new byte[BYTE_COBFINF_LEN];

            public MIXED_COBFINF()
            {
                obj_cobfinf = new COBFUTY.COBFINF();
            }

            // 部品[set/get_bytes_〇]
            // （引数は1=byte_cobfinf[?]を渡そうとしてもByReferenceではない? ためbyte_cobfinf自身を渡す）
            internal static int ysetbytes(byte[] zatarget, int zatarget_offset, byte zasource)
            {
                // Each overload writes its value at the offset and returns the number of bytes
                // written (1, 2 or 4), which callers add to their running index; the multi-byte
                // ones take their bytes from BitConverter, so the image uses the host's byte
                // order.
                byte tmp = Convert.ToByte(zasource);
                zatarget[zatarget_offset] = tmp;
                return 1;
            }
            internal static int ysetbytes(byte[] zatarget, int zatarget_offset, short zasource)
            {
                byte[] tmp = BitConverter.GetBytes(zasource);
                zatarget[zatarget_offset + 0] = tmp[0];
                zatarget[zatarget_offset + 1] = tmp[1];
                return 2;
            }
            internal static int ysetbytes(byte[] zatarget, int zatarget_offset, UInt16 zasource)
            {
                byte[] tmp = BitConverter.GetBytes(zasource);
                zatarget[zatarget_offset + 0] = tmp[0];
                zatarget[zatarget_offset + 1] = tmp[1];
                return 2;
            }
            internal static int ysetbytes(byte[] zatarget, int zatarget_offset, int zasource)
            {
                byte[] tmp = BitConverter.GetBytes(zasource);
                zatarget[zatarget_offset + 0] = tmp[0];
                zatarget[zatarget_offset + 1] = tmp[1];
                zatarget[zatarget_offset + 2] = tmp[2];
                zatarget[zatarget_offset + 3] = tmp[3];
                return 4;
            }
            internal static int ysetbytes(byte[] zatarget, int zatarget_offset, UInt32 zasource)
            {
                byte[] tmp = BitConverter.GetBytes(zasource);
                zatarget[zatarget_offset + 0] = tmp[0];
                zatarget[zatarget_offset + 1] = tmp[1];
                zatarget[zatarget_offset + 2] = tmp[2];
                zatarget[zatarget_offset + 3] = tmp[3];
                return 4;
            }

            /// <summary>
            /// Mirror of ysetbytes: reads 1, 2 or 4 bytes at the offset into the ref target and
            /// returns that count so the reader's index moves in step with the writer's.
            /// </summary>
            internal static int ygetbytes(byte[] zasource, int zasource_offset, ref byte zatarget)
            {
                byte tmp = zasource[zasource_offset];
                zatarget = tmp;
                return 1;
            }
            internal static int ygetbytes(byte[] zasource, int zasource_offset, ref short zatarget)
            {
                short tmp = BitConverter.ToInt16(zasource, zasource_offset);
                zatarget = tmp;
                return 2;
            }
            internal static int ygetbytes(byte[] zasource, int zasource_offset, ref UInt16 zatarget)
            {
                UInt16 tmp = BitConverter.ToUInt16(zasource, zasource_offset);
                zatarget = tmp;
                return 2;
            }
            internal static int ygetbytes(byte[] zasource, int zasource_offset, ref int zatarget)
            {
                int tmp = BitConverter.ToInt32(zasource, zasource_offset);
                zatarget = tmp;
                return 4;
            }
            internal static int ygetbytes(byte[] zasource, int zasource_offset, ref UInt32 zatarget)
            {
                UInt32 tmp = BitConverter.ToUInt32(zasource, zasource_offset);
                zatarget = tmp;
                return 4;
            }

            /// <summary>
            /// Writes the fields of obj_cobfinf into byte_cobfinf in a fixed order with tmp_idx as
            /// the running position; with the array sizes set by COBFINF's constructor the index
            /// ends at 7734. The usable fields only advance the index by their Marshal.SizeOf size.
            /// Any change here needs the same change in ByteToObject.
            /// </summary>
            public void ObjectToByte()
            {
                int tmp_idx = 0;
                // 以下元の定義と合わせること
                //       SrcFileName As Byte(-1 To FILEMAX - 1),
                System.Buffer.BlockCopy(obj_cobfinf.SrcFileName, 0, byte_cobfinf, 0, FILEMAX);
                // Both name copies take exactly FILEMAX bytes, so SrcFileName and DstFileName must
                // hold at least 520 bytes; longer arrays are cut to 520.
                tmp_idx += FILEMAX;
                //       SrcFileAtrb As Byte, SrcRecFm As Byte, usable1 As Short,SrcMaxLen As Long,
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.SrcFileAtrb);
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.SrcRecFm);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable1);
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.SrcMaxLen);
                //    DstFileName As Byte(-1 To FILEMAX - 1),
                System.Buffer.BlockCopy(obj_cobfinf.DstFileName, 0, byte_cobfinf, tmp_idx, FILEMAX);
                tmp_idx += FILEMAX;
                //    DstFileAtrb As Byte, DstRecFm As Byte,
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.DstFileAtrb);
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.DstRecFm);
                //        usable21 As Short, usable22 As Long,
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable21);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable22);
                //        DstMaxLen As Long,
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.DstMaxLen);
                //        DstKeyItemNum As Short,
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.DstKeyItemNum);
                //        DstUseExtKey As Byte, usable3 As Byte,
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.DstUseExtKey);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable3);
                //        DstKey(-1 To 255 - 1) As FIKEYINF_01
                for (int i = 0; i < obj_cobfinf.DstKey.Length; ++i)
                {
                    // All 255 entries are packed whatever DstKeyItemNum holds, so this loop always
                    // covers 2040 bytes.
                    tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.DstKey[i].KeyOffset);
                    tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.DstKey[i].KeyLength);
                    tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.DstKey[i].KeyCont);
                    tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.DstKey[i].KeyDataAtrb);
                }
                //    LoadCond As Byte, usable41 As Byte, usable42 As Short,
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.LoadCond);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable41);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable42);
                //        SortKeyItemNum As Short, usable5 As Short,
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.SortKeyItemNum);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable5);
                //        SortKey(-1 To 64 - 1) As FSKEYINF_01
                for (int i = 0; i < obj_cobfinf.SortKey.Length; ++i)
                {
                    tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.SortKey[i].KeyDataAtrb);
                    tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.SortKey[i].SUsable1);
                    tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.SortKey[i].KeyOffset);
                    tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.SortKey[i].KeyLength);
                    tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.SortKey[i].KeySequence);
                    tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.SortKey[i].SUsable21);
                    tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.SortKey[i].SUsable22);
                }
                //        ConvCond As Byte, usable61 As Byte, usable62 As Long,
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.ConvCond);
                // usable61 and usable62 skip 1 + 4 bytes, so this group takes 6 bytes with
                // ConvCond.
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable61) + System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable62);
        
                //         ConvItemNum As Short,
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.ConvItemNum);
                //         ConvItem(-1 To 256 - 1) As FCNVINF
                for (int i = 0; i < obj_cobfinf.ConvItem.Length; ++i)
                {
                    tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.ConvItem[i].ConvType);
                    tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.ConvItem[i].SUsable11) + System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.ConvItem[i].SUsable12);
                    tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.ConvItem[i].ConvLen);
                }

                //    CodeType As Byte, usable71 As Byte, usable72 As Short, usable73 As Long,
                tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.CodeType);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable71);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable72);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable73);
                //    CobfMessage As Byte(-1 To 1024 - 1)
                if (1024 > obj_cobfinf.CobfMessage.Length)
                {
                    // CobfMessage may have been replaced by a converted array of another length;
                    // at most 1024 bytes are copied, and when it is shorter the rest of the
                    // 1024-byte area keeps the image's earlier bytes.
                    System.Buffer.BlockCopy(obj_cobfinf.CobfMessage, 0, byte_cobfinf, tmp_idx, obj_cobfinf.CobfMessage.Length);
                }
                else
                {
                    System.Buffer.BlockCopy(obj_cobfinf.CobfMessage, 0, byte_cobfinf, tmp_idx, 1024);
                }
                // The index advances by the full 1024 whatever was copied, keeping DstExtKey at
                // its fixed offset of 7224.
                tmp_idx += 1024;
                // DstExtKey As FIKEYSUB_01
                for (int i = 0; i < obj_cobfinf.DstExtKey.Length; ++i)
                {
                    // 255 entries of 2 bytes end the image at 7224 + 510 = 7734.
                    tmp_idx += ysetbytes(byte_cobfinf, tmp_idx, obj_cobfinf.DstExtKey[i].KeyType);
                }
            }
            /// <summary>
            /// Reads the image back in the same order and sizes as ObjectToByte, writing into the
            /// arrays and entries obj_cobfinf already holds rather than creating new ones; the name
            /// copies need arrays of at least FILEMAX bytes and the message copy needs CobfMessage
            /// to hold 1024.
            /// </summary>
            public void ByteToObject()
            {
              // ObjectToByteの逆変換
                int tmp_idx = 0;
                // 以下元の定義と合わせること
                //       SrcFileName As Byte(-1 To FILEMAX - 1),
                System.Buffer.BlockCopy(byte_cobfinf, 0, obj_cobfinf.SrcFileName, 0, FILEMAX);
                tmp_idx += FILEMAX;
                //       SrcFileAtrb As Byte, SrcRecFm As Byte, usable1 As Short,SrcMaxLen As Long,
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.SrcFileAtrb);
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.SrcRecFm);
                // Skipped fields are never refreshed from the image, so their values in
                // obj_cobfinf stay as they were.
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable1);
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.SrcMaxLen);
                //    DstFileName As Byte(-1 To FILEMAX - 1),
                System.Buffer.BlockCopy(byte_cobfinf, tmp_idx, obj_cobfinf.DstFileName, 0, FILEMAX);
                tmp_idx += FILEMAX;
                //    DstFileAtrb As Byte, DstRecFm As Byte,
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.DstFileAtrb);
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.DstRecFm);
                //        usable21 As Short, usable22 As Long,
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable21);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable22);
                //        DstMaxLen As Long,
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.DstMaxLen);
                //        DstKeyItemNum As Short,
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.DstKeyItemNum);
                //        DstUseExtKey As Byte, usable3 As Byte,
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.DstUseExtKey);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable3);
                //        DstKey(-1 To 255 - 1) As FIKEYINF_01
                for (int i = 0; i < obj_cobfinf.DstKey.Length; ++i)
                {
                    tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.DstKey[i].KeyOffset);
                    tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.DstKey[i].KeyLength);
                    tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.DstKey[i].KeyCont);
                    tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.DstKey[i].KeyDataAtrb);
                }
                //    LoadCond As Byte, usable41 As Byte, usable42 As Short,
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.LoadCond);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable41);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable42);
                //        SortKeyItemNum As Short, usable5 As Short,
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.SortKeyItemNum);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable5);
                //        SortKey(-1 To 64 - 1) As FSKEYINF_01
                for (int i = 0; i < obj_cobfinf.SortKey.Length; ++i)
                {
                    tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.SortKey[i].KeyDataAtrb);
                    tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.SortKey[i].SUsable1);
                    tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.SortKey[i].KeyOffset);
                    tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.SortKey[i].KeyLength);
                    tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.SortKey[i].KeySequence);
                    tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.SortKey[i].SUsable21);
                    tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.SortKey[i].SUsable22);
                }
                //        ConvCond As Byte, usable61 As Byte, usable62 As Long,
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.ConvCond);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable61) + System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable62);
        
                //         ConvItemNum As Short,
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.ConvItemNum);
                //         ConvItem(-1 To 256 - 1) As FCNVINF
                for (int i = 0; i < obj_cobfinf.ConvItem.Length; ++i)
                {
                    tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.ConvItem[i].ConvType);
                    tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.ConvItem[i].SUsable11) + System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.ConvItem[i].SUsable12);
                    tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.ConvItem[i].ConvLen);
                }

                //    CodeType As Byte, usable71 As Byte, usable72 As Short, usable73 As Long,
                tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.CodeType);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable71);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable72);
                tmp_idx += System.Runtime.InteropServices.Marshal.SizeOf(obj_cobfinf.usable73);
                //    CobfMessage As Byte(-1 To 1024 - 1)
                System.Buffer.BlockCopy(byte_cobfinf, tmp_idx, obj_cobfinf.CobfMessage, 0, 1024);
                tmp_idx += 1024;
                // DstExtKey As FIKEYSUB_01
                for (int i = 0; i < obj_cobfinf.DstExtKey.Length; ++i)
                {
                    tmp_idx += ygetbytes(byte_cobfinf, tmp_idx, ref obj_cobfinf.DstExtKey[i].KeyType);
                }
            }
        }

        /// <summary>
        /// Holds the guards and conversions; each derived class only overrides CALLAPI to pick the
        /// driver method.
        /// </summary>
        public class COMMON_CALL_FUNC
        {
            // 派生クラスでオーバーライドする
            public virtual int CALLAPI(byte[] zacobfinf, Pelvitia.COBOL.Runtime.ProgramControl.PCB zapcba)
            {
                // The base returns -1, the same value CALL returns on its early exits.
                return -1;
            }
            /// <summary>
            /// Returns -1 without calling the driver when PCBBSQLCLR is set or no calling ILI
            /// exists, otherwise whatever CALLAPI returns; the caller's block must hold at least
            /// BYTE_COBFINF_LEN bytes from its Offset.
            /// </summary>
            public int CALL(ref COBOLData zacobfinf)
            {
                // zacobfinfは上記MIXED_COBFINF変数の参照

                // 汎用関数の実装
                byte[] tmpkidou = new byte[34];
                string tmpkidou1 = "CALLED APPLICATION ISN'T COBOL.";
                System.Text.Encoding.UTF8.GetBytes(tmpkidou1, 0, tmpkidou1.Length, tmpkidou, 0);
                string tmpdatabase = "FILE UTILITY CANNOT BE USED BY THE PROGRAM IN THE DATABASE.";
                // Sized to the string's Length, which equals its UTF-8 byte count because the text
                // is ASCII; no terminating zero byte is added.
                byte[] tmpdatabase2 = new byte[tmpdatabase.Length];
                System.Text.Encoding.UTF8.GetBytes(tmpdatabase, 0, tmpdatabase.Length, tmpdatabase2, 0);
                // tmp_cobfinf3 receives the caller's image, while tmp_cobfinf2 keeps a fresh
                // zeroed image for the driver.
                MIXED_COBFINF tmp_cobfinf2 = new MIXED_COBFINF();
                MIXED_COBFINF tmp_cobfinf3 = new MIXED_COBFINF();
                
                // データベース内で実行されている場合
                if (Pelvitia.COBOL.Runtime.ProgramControl.Management.JMP1PCBD().PCBBSQLCLR == true)
                {
                    // The message goes straight to byte 6200 of the parameter block, where
                    // CobfMessage sits, without unpacking the block.
                    System.Buffer.BlockCopy(tmpdatabase2, 0, zacobfinf.Block, zacobfinf.Offset + ZCMESS_OFFSET, tmpdatabase2.Length);
                    // Only the message bytes change; the rest of the block, including the tail of
                    // CobfMessage, stays as the caller passed it.
                    return -1;
                }
                // データベース外の場合
                Pelvitia.COBOL.Runtime.ProgramControl.RCB tmp_rcba = Pelvitia.COBOL.Runtime.ProgramControl.Management.JMP1GRCB(1);
                if (tmp_rcba == null || tmp_rcba.RCBWCILI == null)
                {
                    // The block is unpacked, the first 34 bytes of CobfMessage are replaced, and
                    // the image is repacked and copied back; every other byte returns as the
                    // caller sent it, since tmp_cobfinf3's image began as a copy of the block.
                    System.Buffer.BlockCopy(zacobfinf.Block, zacobfinf.Offset, tmp_cobfinf3.byte_cobfinf, 0, MIXED_COBFINF.BYTE_COBFINF_LEN);
                    tmp_cobfinf3.ByteToObject();
                    System.Buffer.BlockCopy(tmpkidou, 0, tmp_cobfinf3.obj_cobfinf.CobfMessage, 0, tmpkidou.Length);
                    tmp_cobfinf3.ObjectToByte();
                    System.Buffer.BlockCopy(tmp_cobfinf3.byte_cobfinf, 0, zacobfinf.Block, zacobfinf.Offset, MIXED_COBFINF.BYTE_COBFINF_LEN);
                    return -1;
                }
                // 以降ユーザプログラムからの呼び出し
                Pelvitia.COBOL.Runtime.ProgramControl.ILI tmp_CALLILI = tmp_rcba.RCBWCILI;
                System.Buffer.BlockCopy(zacobfinf.Block, zacobfinf.Offset, tmp_cobfinf3.byte_cobfinf, 0, MIXED_COBFINF.BYTE_COBFINF_LEN);
                tmp_cobfinf3.ByteToObject();
                
                // Both wrappers now share one object. A name converted through tmp_cobfinf2
                // therefore also changes tmp_cobfinf3, so the caller's original names are kept
                // aside here and put back before the image is copied back to the caller.
                tmp_cobfinf2.obj_cobfinf = tmp_cobfinf3.obj_cobfinf;
                byte[] tmp_srcname = tmp_cobfinf3.obj_cobfinf.SrcFileName;
                byte[] tmp_dstname = tmp_cobfinf3.obj_cobfinf.DstFileName;

                // 既定のエンコーディングの場合はファイル名をUTF-8へ変換する
                if (tmp_CALLILI.ILILIAA.LIAENCODING_X == Encoding.Default)
                {
                    // The conversion reads all 520 bytes, trailing bytes included, and its result
                    // replaces the field in the shared object.
                    tmp_cobfinf2.obj_cobfinf.SrcFileName = System.Text.Encoding.Convert(tmp_CALLILI.ILILIAA.LIAENCODING_X, System.Text.Encoding.UTF8, tmp_cobfinf3.obj_cobfinf.SrcFileName, 0, FILEMAX);
                    tmp_cobfinf2.obj_cobfinf.DstFileName = System.Text.Encoding.Convert(tmp_CALLILI.ILILIAA.LIAENCODING_X, System.Text.Encoding.UTF8, tmp_cobfinf3.obj_cobfinf.DstFileName, 0, FILEMAX);
                }
                // Packing into tmp_cobfinf2's fresh image makes the usable fields reach the driver
                // as zeros rather than as the caller's bytes.
                tmp_cobfinf2.ObjectToByte();

                // Must run before CALLAPI, whose overrides dereference PCBWFUTYOBJ directly.
                COBFUTY.yAsmLoadCreateObj(tmp_rcba);

                // libraryへの実処理の呼び出し
                int ret_num = CALLAPI(tmp_cobfinf2.byte_cobfinf, tmp_rcba.RCBWPCBA);

                // COBOLバイナリ型式での返却処理（既定のエンコーディングなら変換する）
                tmp_cobfinf2.ByteToObject();
                if (tmp_CALLILI.ILILIAA.LIAENCODING_X == Encoding.Default)
                {
                    // The 1024-byte UTF-8 message is converted back to the caller's encoding; the
                    // result's length can differ from 1024, and ObjectToByte copies at most 1024
                    // bytes of it.
                    tmp_cobfinf3.obj_cobfinf.CobfMessage = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, tmp_CALLILI.ILILIAA.LIAENCODING_X, tmp_cobfinf2.obj_cobfinf.CobfMessage, 0, 1024);
                    // Restored only in this branch; in the other branch the names in the driver's
                    // image go back to the caller.
                    tmp_cobfinf3.obj_cobfinf.SrcFileName = tmp_srcname;
                    tmp_cobfinf3.obj_cobfinf.DstFileName = tmp_dstname;
                }
                // tmp_cobfinf3's image still holds the caller's bytes, so skipped fields go back
                // as the caller sent them while every packed field takes the object's values.
                tmp_cobfinf3.ObjectToByte();
                System.Buffer.BlockCopy(tmp_cobfinf3.byte_cobfinf, 0, zacobfinf.Block, zacobfinf.Offset, MIXED_COBFINF.BYTE_COBFINF_LEN);
                return ret_num;
            }
        }

        /// <summary>
        /// Each derived class differs only in the driver method its CALLAPI calls, and each relies
        /// on CALL having set PCBWFUTYOBJ first.
        /// </summary>
        public class COBFCONV : COMMON_CALL_FUNC
        {
            public override int CALLAPI(byte[] zacobfinf, Pelvitia.COBOL.Runtime.ProgramControl.PCB zapcba)
            {
                // If the driver replaces the array passed by ref, only this local reference
                // changes; CALL keeps reading tmp_cobfinf2.byte_cobfinf.
                return zapcba.PCBWFUTYOBJ.COBF_CONVERT(ref zacobfinf);
            }
        }
        public class COBFLOAD : COMMON_CALL_FUNC
        {
            public override int CALLAPI(byte[] zacobfinf, Pelvitia.COBOL.Runtime.ProgramControl.PCB zapcba)
            {
                return zapcba.PCBWFUTYOBJ.COBF_LOAD(ref zacobfinf);
            }
        }
        public class COBFULOD : COMMON_CALL_FUNC
        {
            public override int CALLAPI(byte[] zacobfinf, Pelvitia.COBOL.Runtime.ProgramControl.PCB zapcba)
            {
                return zapcba.PCBWFUTYOBJ.COBF_UNLOAD(ref zacobfinf);
            }
        }
        public class COBFSORT : COMMON_CALL_FUNC
        {
            public override int CALLAPI(byte[] zacobfinf, Pelvitia.COBOL.Runtime.ProgramControl.PCB zapcba)
            {
                return zapcba.PCBWFUTYOBJ.COBF_SORT(ref zacobfinf);
            }
        }
        public class COBFREOG : COMMON_CALL_FUNC
        {
            public override int CALLAPI(byte[] zacobfinf, Pelvitia.COBOL.Runtime.ProgramControl.PCB zapcba)
            {
                return zapcba.PCBWFUTYOBJ.COBF_REORGANIZE(ref zacobfinf);
            }
        }
        public class COBFCOPY : COMMON_CALL_FUNC
        {
            public override int CALLAPI(byte[] zacobfinf, Pelvitia.COBOL.Runtime.ProgramControl.PCB zapcba)
            {
                return zapcba.PCBWFUTYOBJ.COBF_COPY(ref zacobfinf);
            }
        }
        public class COBFMOVE : COMMON_CALL_FUNC
        {
            public override int CALLAPI(byte[] zacobfinf, Pelvitia.COBOL.Runtime.ProgramControl.PCB zapcba)
            {
                return zapcba.PCBWFUTYOBJ.COBF_MOVE(ref zacobfinf);
            }
        }
        public class COBFDELT : COMMON_CALL_FUNC
        {
            public override int CALLAPI(byte[] zacobfinf, Pelvitia.COBOL.Runtime.ProgramControl.PCB zapcba)
            {
                return zapcba.PCBWFUTYOBJ.COBF_DELETE(ref zacobfinf);
            }
        }

        /// <summary>
        /// Recovery call with separate arguments instead of a packed block: two name areas read up
        /// to 1024 bytes each and a message area written back. Returns 134 or 135 on its early
        /// exits, otherwise the driver's value.
        /// </summary>
        public class COBFRCOV
        {
            public int CALL(COBOLData zarecovfile, COBOLData zadmyfile, ref COBOLData zamessage)
            {
                // 汎用関数の実装
                byte[] tmpkidou = new byte[34];
                string tmpkidou1 = "CALLED APPLICATION ISN'T COBOL.";
                System.Text.Encoding.UTF8.GetBytes(tmpkidou1, 0, tmpkidou1.Length, tmpkidou, 0);
                // Both name buffers start zeroed, so the byte right after a copied name is already
                // zero.
                byte[] tmptype = new byte[1024];     // ライブラリへ渡す領域
                byte[] tmptype2 = new byte[1024];    // ライブラリへ渡す領域
                byte[] tmp_msg1 = new byte[1024];    // ライブラリから返された領域
                byte[] tmp_msg2 = new byte[1024];    // ライブラリから返された領域
                int tmp_ret_num = 0;               // ライブラリからの戻り値
                string tmpdatabase = "FILE UTILITY CANNOT BE USED BY THE PROGRAM IN THE DATABASE.";
                byte[] tmpdatabase2 = new byte[tmpdatabase.Length];
                System.Text.Encoding.UTF8.GetBytes(tmpdatabase, 0, tmpdatabase.Length, tmpdatabase2, 0);

                // データベース内で実行されている場合
                if (Pelvitia.COBOL.Runtime.ProgramControl.Management.JMP1PCBD().PCBBSQLCLR == true)
                {
                    System.Buffer.BlockCopy(tmpdatabase2, 0, zamessage.Block, zamessage.Offset, tmpdatabase2.Length);
                    // Unlike CALL, this path returns 134 after writing the message without a
                    // terminating zero.
                    tmp_ret_num = 134;
                    return tmp_ret_num;
                }
                // 呼び出し元ILIが取得できない場合
                Pelvitia.COBOL.Runtime.ProgramControl.RCB tmp_rcba = Pelvitia.COBOL.Runtime.ProgramControl.Management.JMP1GRCB(1);
                if (tmp_rcba == null || tmp_rcba.RCBWCILI == null)
                {
                    // Writes the 31-byte message and its three zero bytes to the message area,
                    // then returns 135.
                    System.Buffer.BlockCopy(tmpkidou, 0, zamessage.Block, zamessage.Offset, tmpkidou.Length);
                    tmp_ret_num = 135;
                    return tmp_ret_num;
                }
                // 以降ユーザプログラムからの呼び出し
                Pelvitia.COBOL.Runtime.ProgramControl.ILI tmp_CALLILI = tmp_rcba.RCBWCILI;
                // Length of the first name: counting stops at the first 0x00, or at the first
                // space while outside double quotes; each 0x22 byte flips the quoted state.
                // Example: the bytes "a b" x stop at index 5, giving tmp2 = 5 with both quotes
                // kept; with no stop byte within 1024 bytes, tmp2 ends at 1024.
                int tmp2 = 0;
                byte quotedtextFlag1 = 0;  // 0:文字列ではない 1:文字列
                {  // 処理の見通しのために変数のスコープを制限する
                for (tmp2 = 0; tmp2 < 1024; tmp2++)
                {
                    if (zarecovfile.Block[zarecovfile.Offset + tmp2] == 0x22)
                    {
                        if (quotedtextFlag1 == 0)
                        {
                            quotedtextFlag1 = 1;
                        }
                        else
                        {
                            quotedtextFlag1 = 0;
                        }
                    }
                    if (((quotedtextFlag1 == 0) && ((zarecovfile.Block[zarecovfile.Offset + tmp2] == 0x00) || (zarecovfile.Block[zarecovfile.Offset + tmp2] == 0x20))) || ((quotedtextFlag1 == 1) && (zarecovfile.Block[zarecovfile.Offset + tmp2] == 0x00)))  // 空白区切りでスペースが出るか引用符文字列の引用符が出るかもしくは0が出るまで数える
                    {
                        break;
                    }
                }
                }
                // Same scan over the second name, giving its length in tmp3.
                int tmp3 = 0;
                byte quotedtextFlag2 = 0;  // 0:文字列ではない 1:文字列
                {  // 処理の見通しのために変数のスコープを制限する
                for (tmp3 = 0; tmp3 < 1024; tmp3++)
                {
                    if (zadmyfile.Block[zadmyfile.Offset + tmp3] == 0x22)
                    {
                        if (quotedtextFlag2 == 0)
                        {
                            quotedtextFlag2 = 1;
                        }
                        else
                        {
                            quotedtextFlag2 = 0;
                        }
                    }
                    if (((quotedtextFlag2 == 0) && ((zadmyfile.Block[zadmyfile.Offset + tmp3] == 0x00) || (zadmyfile.Block[zadmyfile.Offset + tmp3] == 0x20))) || ((quotedtextFlag2 == 1) && (zadmyfile.Block[zadmyfile.Offset + tmp3] == 0x00)))  // 空白区切りでスペースが出るか引用符文字列の引用符が出るかもしくは0が出るまで数える
                    {
                        break;
                    }
                }
                }
                // 既定のエンコーディングの場合はUTF-8へ変換する
                if (tmp_CALLILI.ILILIAA.LIAENCODING_X == Encoding.Default)
                {
                    // Only the counted bytes are converted, so the stop byte is not passed on;
                    // each converted name is then copied to the start of its zeroed 1024-byte
                    // buffer.
                    byte[] tmp_type1 = System.Text.Encoding.Convert(tmp_CALLILI.ILILIAA.LIAENCODING_X, System.Text.Encoding.UTF8, zarecovfile.Block, zarecovfile.Offset, tmp2);
                    byte[] tmp_type2 = System.Text.Encoding.Convert(tmp_CALLILI.ILILIAA.LIAENCODING_X, System.Text.Encoding.UTF8, zadmyfile.Block, zadmyfile.Offset, tmp3);
                    System.Buffer.BlockCopy(tmp_type1, 0, tmptype, 0, tmp_type1.Length);
                    System.Buffer.BlockCopy(tmp_type2, 0, tmptype2, 0, tmp_type2.Length);
                    // The explicit zero lands one byte past the name's end; the byte right at the
                    // end is zero because the buffer was created zeroed.
                    tmptype[tmp_type1.Length + 1] = 0x00;
                    tmptype2[tmp_type2.Length + 1] = 0x00;
                }
                else  // その他
                {
                  // Same copies without conversion, taking tmp2 and tmp3 bytes as counted.
                  System.Buffer.BlockCopy(zarecovfile.Block, zarecovfile.Offset, tmptype, 0, tmp2);
                  tmptype[tmp2 + 1] = 0x00;
                  System.Buffer.BlockCopy(zadmyfile.Block, zadmyfile.Offset, tmptype2, 0, tmp3);
                  tmptype2[tmp3 + 1] = 0x00;
                }

                // ライブラリへの処理を呼び出す前にPCBW FUTYOBJ利用可能な状態かを確認しておく（初回時はアセンブリをロードしてオブジェクトを作成する）
                COBFUTY.yAsmLoadCreateObj(tmp_rcba);

                // ライブラリへの実処理の呼び出し
                tmp_ret_num = tmp_rcba.RCBWPCBA.PCBWFUTYOBJ.COBF_CFURCOV(tmptype, tmptype2, ref tmp_msg1);
                // The driver's message is converted back only for Encoding.Default callers,
                // reading all 1024 bytes of tmp_msg1.
                if (tmp_CALLILI.ILILIAA.LIAENCODING_X == Encoding.Default)
                {
                    tmp_msg2 = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, tmp_CALLILI.ILILIAA.LIAENCODING_X, tmp_msg1, 0, 1024);
                }
                else
                {
                    tmp_msg2 = tmp_msg1;
                }
                // Counts message bytes up to the first zero, at most 1024, and copies just those;
                // no terminating zero is written, so the rest of the caller's message area keeps
                // its old contents.
                int tmp4 = 0;
                for (tmp4 = 0; tmp4 < 1024; tmp4++)
                {
                    if (tmp_msg2[tmp4] == 0x00)
                    {
                        break;
                    }
                }
                System.Buffer.BlockCopy(tmp_msg2, 0, zamessage.Block, zamessage.Offset, tmp4);

                return tmp_ret_num;
            }
        }
    }

}
