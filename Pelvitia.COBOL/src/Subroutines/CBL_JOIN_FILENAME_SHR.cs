/*
 * Implements the COBOL routines CBL_SPLIT_FILENAME and CBL_JOIN_FILENAME over a 26-byte parameter
 * group of thirteen 2-byte fields. Each Procedure unpacks the fields it needs from the caller's
 * bytes into a SPLIT_JOIN_PARM and passes it by reference to FilenameRoutines.CBL_SPLIT or
 * CBL_JOIN. It then writes the fields that routine produced back into the same bytes. Split finds
 * the 1-based start and length of the path, base name and extension inside a terminated name and
 * flags wildcards. Join builds one name from separate device, base and extension buffers. Both
 * return 0 on success and 4 on a parameter error, and join returns 1 when the result does not fit.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines
{
    /// <summary>
    /// COBOL entry point for CBL_JOIN_FILENAME; after the join, SPLIT_JOIN_TOTAL_LENG is the only
    /// field written back into the caller's group.
    /// </summary>
    public sealed class CBL_JOIN_FILENAME : Program
    {
        private CBL_JOIN_FILENAME() { }

        /// <summary>
        /// Fields sit at fixed 2-byte offsets from the group's Offset: 0 parameter length, 2 flags
        /// 1, 4 flags 2 (skipped), 6 to 16 the path, base and extension start/length pairs, 18
        /// total length (skipped), 20 split-field length, 22 join-field length, 24 drive-info
        /// length. Numeric fields are stored big-endian, so on a little-endian host each copy is
        /// reversed before BitConverter.ToInt16.
        /// </summary>
        [CBLRoutineAttribute("CBL_JOIN_FILENAME",Returning="status-code",TypeName="PIC S9(4) COMP-5")]
        [return:COBOLData("{;1;;2;8:4:0;15}")]
        public static System.Int16 Procedure([CBLRoutineParam("split/join-parameters",TypeName="(group)")][COBOLData("{;c0;;26{;2;;2;0:4:0;1}{;2;2;2;0:4:0;1}{;2;4;2;0:4:0;1}{;2;6;2;0:4:0;1}{;2;8;2;0:4:0;1}{;2;10;2;0:4:0;1}{;2;12;2;0:4:0;1}{;2;14;2;0:4:0;1}{;2;16;2;0:4:0;1}{;2;18;2;0:4:0;1}{;2;20;2;0:4:0;1}{;2;22;2;0:4:0;1}{;2;24;2;0:4:0;1}}")]COBOLData zaGroupParams
                                             , [CBLRoutineParam("joined-name-buffer",TypeName="PIC X(n)")][COBOLData("{;82;;1;;;400}")]COBOLData zaJoinNameBuffer
                                             , [CBLRoutineParam("device-name-buffer",TypeName="PIC X(n)")][COBOLData("{;82;;1;;;400}")]COBOLData zaDevNameBuffer
                                             , [CBLRoutineParam("basic-name-buffer",TypeName="PIC X(n)")][COBOLData("{;82;;1;;;400}")]COBOLData zaBasicNameBuffer
                                             , [CBLRoutineParam("extension-buffer",TypeName="PIC X(n)")][COBOLData("{;82;;1;;;400}")]COBOLData zaExtNameBuffer) {
            int     wI              = 0;
            byte[]  wsBArray        = null;
            SPLIT_JOIN_PARM     wGroupParams;

            // wI walks the group's backing Block from its Offset, two bytes per field.
            wI  = zaGroupParams.Offset;
            wsBArray = new byte[2];
            wGroupParams = new SPLIT_JOIN_PARM();
            // SPLIT_JOIN_PARMS_LENG
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            wGroupParams.SPLIT_JOIN_PARMS_LENG          = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_FLAGS_1
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            // FLAGS_1 is taken without reversal, so the value keeps the caller's raw byte order.
            // CBL_JOIN reads it back through BitConverter.GetBytes(...)[1], which on either host
            // is the byte at group offset 3.
            wGroupParams.SPLIT_JOIN_FLAGS_1             = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_FLAGS_2
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_PATHNAME_START
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            // Starts are 1-based positions; CBL_JOIN adds them to each buffer's Offset and
            // CBL_SAVENAME subtracts one.
            wGroupParams.SPLIT_JOIN_PATHNAME_START      = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_PATHNAME_LENG
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            wGroupParams.SPLIT_JOIN_PATHNAME_LENG       = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_BASENAME_START
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            wGroupParams.SPLIT_JOIN_BASENAME_START      = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_BASENAME_LENG
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            wGroupParams.SPLIT_JOIN_BASENAME_LENG       = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_EXTENSION_START
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            wGroupParams.SPLIT_JOIN_EXTENSION_START     = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_EXTENSION_LENG
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            wGroupParams.SPLIT_JOIN_EXTENSION_LENG      = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_TOTAL_LENG
            wI = wI + wsBArray.Length;
            
            // SPLIT_JOIN_SPLIT_FIELD_LENG
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            wGroupParams.SPLIT_JOIN_SPLIT_FIELD_LENG    = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_JOIN_FIELD_LENG
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            // JOIN_FIELD_LENG is the capacity of the joined-name buffer; a longer result makes
            // CBL_JOIN return 1.
            wGroupParams.SPLIT_JOIN_JOIN_FIELD_LENG     = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_DRIVE_INFO_LENG
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            // This is the last field read, so the offset is not advanced; the write-back position
            // is recomputed below.
            wGroupParams.SPLIT_JOIN_DRIVE_INFO_LENG     = BitConverter.ToInt16(wsBArray, 0);
            
            // execute the CBL_JOIN process
            System.Int16    wRet        = FilenameRoutines.CBL_JOIN(ref wGroupParams, zaJoinNameBuffer, zaDevNameBuffer, zaBasicNameBuffer, zaExtNameBuffer);

            // return to outside
            wI = zaGroupParams.Offset + 9 * wsBArray.Length;

            // SPLIT_JOIN_TOTAL_LENG
            wsBArray = BitConverter.GetBytes(wGroupParams.SPLIT_JOIN_TOTAL_LENG);
            // wsBArray still holds 2 bytes, so the write-back position computed above is Offset +
            // 18, the SPLIT_JOIN_TOTAL_LENG slot. The value is stored big-endian like the fields
            // that were read.
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            System.Buffer.BlockCopy(wsBArray, 0, zaGroupParams.Block, wI, wsBArray.Length);

            // TOTAL_LENG is written back before this return whatever the status, and CBL_JOIN
            // assigns it only on success.
            return wRet;
        }

        /// <summary>
        /// There is nothing to release; the class keeps no state between calls.
        /// </summary>
        public static void __Cancel()
        {
        }
    }
    
    /// <summary>
    /// COBOL entry point for CBL_SPLIT_FILENAME. It reads only the parameter length, FLAGS_1 and
    /// the two field lengths from the caller, and writes back every field that CBL_SPLIT sets.
    /// </summary>
    public sealed class CBL_SPLIT_FILENAME : Program
    {
        private CBL_SPLIT_FILENAME() { }

        [CBLRoutineAttribute("CBL_SPLIT_FILENAME",Returning="status-code",TypeName="PIC S9(4) COMP-5")]
        [return:COBOLData("{;1;;2;8:4:0;15}")]
        public static System.Int16 Procedure([CBLRoutineParam("split/join-parameters",TypeName="(group)")][COBOLData("{;c0;;26{;2;;2;0:4:0;1}{;2;2;2;0:4:0;1}{;2;4;2;0:4:0;1}{;2;6;2;0:4:0;1}{;2;8;2;0:4:0;1}{;2;10;2;0:4:0;1}{;2;12;2;0:4:0;1}{;2;14;2;0:4:0;1}{;2;16;2;0:4:0;1}{;2;18;2;0:4:0;1}{;2;20;2;0:4:0;1}{;2;22;2;0:4:0;1}{;2;24;2;0:4:0;1}}")]COBOLData zaGroupParams
                                             , [CBLRoutineParam("split-name-buffer",TypeName="PIC X(n)")][COBOLData("{;82;;1;;;400}")]COBOLData zaSplitNameBuffer) {
            
            int     wI              = 0;
            byte[]  wsBArray        = null;
            SPLIT_JOIN_PARM     wGroupParams;
 
            wI  = zaGroupParams.Offset;
            wsBArray = new byte[2];
            wGroupParams = new SPLIT_JOIN_PARM();
            // SPLIT_JOIN_PARMS_LENG
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            wGroupParams.SPLIT_JOIN_PARMS_LENG          = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_FLAGS_1
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            // FLAGS_1 is read in raw byte order, as in CBL_JOIN_FILENAME. wI still points at
            // FLAGS_1 (offset 2), so the 8-field (16-byte) skip covers FLAGS_1 itself plus flags 2
            // through extension length and lands on offset 18. One more step reaches the
            // split-field length at 20.
            wGroupParams.SPLIT_JOIN_FLAGS_1             = BitConverter.ToInt16(wsBArray, 0);
            // skip SPLIT_JOIN_FLAGS_2 up to SPLIT_JOIN_EXTENSION_LENG
            wI = wI + (8 * wsBArray.Length);

            // SPLIT_JOIN_TOTAL_LENG
            wI = wI + wsBArray.Length;
            
            // SPLIT_JOIN_SPLIT_FIELD_LENG
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            // SPLIT_FIELD_LENG bounds the terminator search in CBL_SPLIT; a value of 0 is rejected
            // with status 4.
            wGroupParams.SPLIT_JOIN_SPLIT_FIELD_LENG    = BitConverter.ToInt16(wsBArray, 0);
            wI = wI + wsBArray.Length;

            // SPLIT_JOIN_JOIN_FIELD_LENG
            System.Buffer.BlockCopy(zaGroupParams.Block, wI, wsBArray, 0, wsBArray.Length);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            wGroupParams.SPLIT_JOIN_JOIN_FIELD_LENG     = BitConverter.ToInt16(wsBArray, 0);
            
            // execute the CBL_SPLIT process
            System.Int16    wRet        = FilenameRoutines.CBL_SPLIT(ref wGroupParams, zaSplitNameBuffer);

            // return to outside
            wI = zaGroupParams.Offset + (2 * wsBArray.Length);
            // Write-back starts at Offset + 4, the FLAGS_2 slot. FLAGS_2 is copied without
            // reversal: CBL_SPLIT built it from the byte pair {0, flags} with ToInt16, so GetBytes
            // restores that pair and the wildcard bits land in the byte at offset 5 on either
            // host.
            wsBArray = BitConverter.GetBytes(wGroupParams.SPLIT_JOIN_FLAGS_2);
            System.Buffer.BlockCopy(wsBArray, 0, zaGroupParams.Block, wI, wsBArray.Length);
            wI = wI + wsBArray.Length;

            // The remaining results go out big-endian in field order, at offsets 6 to 16 for the
            // path, base and extension start/length pairs.
            wsBArray = BitConverter.GetBytes(wGroupParams.SPLIT_JOIN_PATHNAME_START);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            System.Buffer.BlockCopy(wsBArray, 0, zaGroupParams.Block, wI, wsBArray.Length);
            wI = wI + wsBArray.Length;

            wsBArray = BitConverter.GetBytes(wGroupParams.SPLIT_JOIN_PATHNAME_LENG);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            System.Buffer.BlockCopy(wsBArray, 0, zaGroupParams.Block, wI, wsBArray.Length);
            wI = wI + wsBArray.Length;

            wsBArray = BitConverter.GetBytes(wGroupParams.SPLIT_JOIN_BASENAME_START);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            System.Buffer.BlockCopy(wsBArray, 0, zaGroupParams.Block, wI, wsBArray.Length);
            wI = wI + wsBArray.Length;

            wsBArray = BitConverter.GetBytes(wGroupParams.SPLIT_JOIN_BASENAME_LENG);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            System.Buffer.BlockCopy(wsBArray, 0, zaGroupParams.Block, wI, wsBArray.Length);
            wI = wI + wsBArray.Length;

            wsBArray = BitConverter.GetBytes(wGroupParams.SPLIT_JOIN_EXTENSION_START);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            System.Buffer.BlockCopy(wsBArray, 0, zaGroupParams.Block, wI, wsBArray.Length);
            wI = wI + wsBArray.Length;

            wsBArray = BitConverter.GetBytes(wGroupParams.SPLIT_JOIN_EXTENSION_LENG);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            System.Buffer.BlockCopy(wsBArray, 0, zaGroupParams.Block, wI, wsBArray.Length);
            wI = wI + wsBArray.Length;

            wsBArray = BitConverter.GetBytes(wGroupParams.SPLIT_JOIN_TOTAL_LENG);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            System.Buffer.BlockCopy(wsBArray, 0, zaGroupParams.Block, wI, wsBArray.Length);
            // Advancing 4 bytes from offset 18 passes TOTAL_LENG and the split-field length, and
            // the next step passes the join-field length, so DRIVE_INFO_LENG is written at offset
            // 24.
            wI = wI + (2 * wsBArray.Length);
            
            // skip SPLIT_JOIN_JOIN_FIELD_LENG
            wI = wI + wsBArray.Length;

            wsBArray = BitConverter.GetBytes(wGroupParams.SPLIT_JOIN_DRIVE_INFO_LENG);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(wsBArray);
            }
            System.Buffer.BlockCopy(wsBArray, 0, zaGroupParams.Block, wI, wsBArray.Length);

            // The results are written back before this return regardless of the status.
            return wRet;
        }

        public static void __Cancel()
        {
        }
    }

    /// <summary>
    /// Positions stored in SPLIT_JOIN_PARM are 1-based and lengths are byte counts. Case folding
    /// and separator tests compare raw bytes with ASCII codes.
    /// </summary>
    public static class FilenameRoutines
    {
        /// <summary>
        /// Copies the terminated name out of the caller's buffer, then works backward from its end:
        /// the extension after the last period, the base name back to the last slash or backslash,
        /// and whatever is left as the path starting at position 1. System.IO.Path calls on the
        /// decoded text decide which parts exist, and byte scans supply the positions. Returns 0,
        /// or 4 for a zero split-field length, an unterminated or over-255-byte name, a missing
        /// RCB, or any exception.
        /// </summary>
        public static System.Int16 CBL_SPLIT(ref SPLIT_JOIN_PARM zaGroupParams, COBOLData zaSplitBuffer) {
            char    wsSeparateMode  = '\0';
            short   wsTotalLength   = 0;
            short   wsVariableLength = 0;
            short   wsBaseLength    = 0;
            short   wsExtLength     = 0;
            short   wI      = 0;
            short   wI2     = 0;
            short   wsSplitNameBufferLength = 0;
            byte[]  wsByte          = null;
            byte[]  wsBitFlag       = null;
            
            try {
                // if the length of the name buffer is 0, file name save process is terminated.
                if (zaGroupParams.SPLIT_JOIN_SPLIT_FIELD_LENG == 0) {
                    // parameter error
                    return 4;
                }
                wsSplitNameBufferLength = zaGroupParams.SPLIT_JOIN_SPLIT_FIELD_LENG;

                // initialize data of group parameters 
                wsBitFlag = new byte[2];
                // wsBitFlag becomes FLAGS_2. Its byte 1 collects wildcard bits: 1 for a '*' or '?'
                // in the extension or base name, 2 for one in the path.
                wsBitFlag[1] = 0;
                // All outputs are reset, so a part that is not found is reported as start 0 and
                // length 0.
                zaGroupParams.SPLIT_JOIN_BASENAME_LENG        = 0;
                zaGroupParams.SPLIT_JOIN_BASENAME_START       = 0;
                zaGroupParams.SPLIT_JOIN_EXTENSION_LENG       = 0;
                zaGroupParams.SPLIT_JOIN_EXTENSION_START      = 0;
                zaGroupParams.SPLIT_JOIN_PATHNAME_START       = 0;
                zaGroupParams.SPLIT_JOIN_PATHNAME_LENG        = 0;
                zaGroupParams.SPLIT_JOIN_TOTAL_LENG           = 0;
                zaGroupParams.SPLIT_JOIN_DRIVE_INFO_LENG      = 0;

                // This is a zero-filled 256-byte copy of the name; the unused tail stays zero so
                // the decoded text can be trimmed of it below.
                byte[] wsTmpSplitBuff = new byte[256];

                wsByte = BitConverter.GetBytes(zaGroupParams.SPLIT_JOIN_FLAGS_1);
                
                // Bit 2 of the second FLAGS_1 byte selects null-terminated names. Otherwise the
                // first space ends the name, so a space-terminated name cannot contain spaces.
                if((wsByte[1] & 2) != 0) 
                {
                    // name is terminated by a null character
                    wsSeparateMode = '\0';
                }
                else
                {
                    // name is terminated by a space
                    wsSeparateMode = ' ';
                }

                // The whole length of the file name is gotten, and kept in SPLIT_JOIN_TOTAL_LENG.
                for (wI2 = 0; wI2 < wsSplitNameBufferLength; wI2++)
                {
                    // The terminator must appear within SPLIT_FIELD_LENG bytes; otherwise
                    // wsTotalLength stays 0 and the empty-name check rejects the call. A
                    // terminator at index 255 is still accepted because it is tested before the
                    // length limit, which gives the 255-byte maximum.
                    if (zaSplitBuffer.Block[zaSplitBuffer.Offset + wI2] == wsSeparateMode)
                    {
                        wsTotalLength = wI2;
                        break;
                    }
                    // check for max length
                    if (wI2 >= 255) {
                        // error
                        return 4;
                    }
                    wsTmpSplitBuff[wI2] = zaSplitBuffer.Block[zaSplitBuffer.Offset + wI2];
                }

                // if split request is nul length
                if (wsTotalLength == 0)
                {
                    return 4;
                }
                // set total length into parameters
                zaGroupParams.SPLIT_JOIN_TOTAL_LENG = wsTotalLength;

                // If the string is 2 bytes, is is saved in the drive part.
                if (wsTotalLength == 2)
                {
                    // A bare drive such as "c:" is answered here without the Path calls: path
                    // start 1, path and drive-info length 2, no base name or extension. With the
                    // upper-case option only its first byte is rewritten in the caller's buffer,
                    // giving "C:". FLAGS_2 is not assigned on this path.
                    if (wsTmpSplitBuff[0] >= 'A' && wsTmpSplitBuff[0] <= 'Z' || wsTmpSplitBuff[0] >= 'a' && wsTmpSplitBuff[0] <= 'z')
                    {
                        if (wsTmpSplitBuff[1] == ':')
                        {
                            // drive info
                            wI = 1;
                            zaGroupParams.SPLIT_JOIN_PATHNAME_START = wI;
                            wI = 2;
                            zaGroupParams.SPLIT_JOIN_PATHNAME_LENG  = wI;
                            zaGroupParams.SPLIT_JOIN_DRIVE_INFO_LENG = wI;
                            // convert Lower case to Upper case
                            if ((wsByte[1] & 1) != 0) {
                                // ASCII code
                                if (wsTmpSplitBuff[0] >= 'a' && wsTmpSplitBuff[0] <= 'z') {
                                    wsTmpSplitBuff[0] = (byte)(wsTmpSplitBuff[0] - 32);
                                    zaSplitBuffer.Block[zaSplitBuffer.Offset] = wsTmpSplitBuff[0];
                                }
                            }
                            return 0;
                        }
                    }
                }
                
                // JMP1GRCB(1) supplies the RCB whose LIAENCODING_X encoding turns the byte buffer
                // into the string passed to System.IO.Path; without it the call ends with 4.
                RCB wcRcb = Management.JMP1GRCB(1);
                if (wcRcb == null) {
                    return 4;
                }
                String wsTmpSplitString = wcRcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(wsTmpSplitBuff, 0, wsTmpSplitBuff.Length);
                if (wsTmpSplitString == null) {
                    return 4;
                }
                // TrimEnd drops the zero tail of the 256-byte copy so the Path calls see only the
                // name.
                wsTmpSplitString = wsTmpSplitString.TrimEnd('\0');


                // wsPathName holds the file name without its extension and wsBaseExt the extension
                // with its period. For "dir/ab.txt" they are "ab" and ".txt". They only decide
                // whether a base or extension part exists; positions come from the byte scans.
                String  wsPathName      = System.IO.Path.GetFileNameWithoutExtension(wsTmpSplitString);
                String  wsBaseExt       = System.IO.Path.GetExtension(wsTmpSplitString);
                String  wsParentPath    = System.IO.Path.GetDirectoryName(wsTmpSplitString);
                String  wsDrive         = System.IO.Path.GetPathRoot(wsTmpSplitString);

                // Where there is a string that can be an extension, this is divided into an extension part
                wsVariableLength        = wsTotalLength;
                wsExtLength     = 0;
                if (wsBaseExt != "") {
                    
                    byte[] wsExtByte = wcRcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(wsBaseExt);
                    // Reception processing changes from the string that becomes the end.
                    for (wI = (short)(wsVariableLength - 1); wI >= 0; wI--)
                    {
                        // Counts bytes back from the end to the last period; a '*' or '?' on the
                        // way sets wildcard bit 1.
                        if (wsTmpSplitBuff[wI] == '.')
                        {
                            // break if period detected
                            break;
                        }
                        // count the extension characters
                        wsExtLength++;
                        // wildcard character detection
                        if(wsTmpSplitBuff[wI] == '*' || wsTmpSplitBuff[wI] == '?') {
                            wsBitFlag[1] = 1;
                        }
                    }
                    // When the extension text is a period followed by a space, the recorded start
                    // points at the period itself. Otherwise it is the first byte after the
                    // period: for "ab.txt" (6 bytes, 3-byte extension) the start is 6 - 3 + 1 = 4.
                    if (wsExtByte[0] == '.' && wsExtByte[1] == ' ')
                    {
                        wI = (short)(wsVariableLength - wsExtLength);
                    }
                    else
                    {
                        wI = (short)(wsVariableLength - wsExtLength + 1);
                    }
                    zaGroupParams.SPLIT_JOIN_EXTENSION_START    = wI;
                    zaGroupParams.SPLIT_JOIN_EXTENSION_LENG     = wsExtLength;
                    // What remains before the extension, minus its period, is searched for the
                    // base name. For "ab.txt", wsVariableLength drops from 6 to 3 and then to 2.
                    wsVariableLength = (short)(wsVariableLength - wsExtLength);
                    if (wsTmpSplitBuff[wsVariableLength - 1] == '.') {
                        // period
                        wsVariableLength--;
                    }
                }
                // If the extension part is cut out and "wsVariableLength" is "" or "1", the remaining is judged as a drive part.
                wsBaseLength = 0;
                if (wsPathName != "")
                {
                    if (wsBaseExt != "")
                    {
                        // A name ending in ". " is recorded as a one-byte extension, and the
                        // period before it is dropped. A one-character base name has no room
                        // for it.
                        if (wsVariableLength >= 2 && wsTmpSplitBuff[wsVariableLength - 2] == '.' && wsTmpSplitBuff[wsVariableLength - 1] == ' ')
                        {
                            // last string is ". "
                            wsExtLength = 1;
                            // initialize extension length for 1
                            wI = (short)(wsVariableLength - wsExtLength);
                            zaGroupParams.SPLIT_JOIN_EXTENSION_START    = wI;
                            zaGroupParams.SPLIT_JOIN_EXTENSION_LENG     = 1;
                            wsVariableLength = (short)(wsVariableLength - wsExtLength);
                            // cancel period
                            wsVariableLength--;
                        }
                    }
                    else if (wsTmpSplitBuff[wsVariableLength - 1] == '.')
                    {
                        // With no extension, a trailing period as in "ab." is dropped, so the base
                        // name is "ab".
                        wsVariableLength--;
                    }
                    // Reception processing changes from the string that becomes the end.
                    for (wI = (short)(wsVariableLength - 1); wI >= 0; wI--)
                    {
                        // The base name runs back to the nearest '\' or '/'; a colon does not end
                        // it. Wildcards here also set bit 1.
                        if (wsTmpSplitBuff[wI] == '\\' || wsTmpSplitBuff[wI] == '/')
                        {
                            // break if slash detected
                            break;
                        }
                        // when slash of directory or end of drive is not found
                        wsBaseLength++;
                        // wildcard characters detection
                        if(wsTmpSplitBuff[wI] == '*' || wsTmpSplitBuff[wI] == '?') {
                            wsBitFlag[1] = 1;
                        }
                    }
                    // 1-based position of the file name
                    wI = (short)(wsVariableLength - wsBaseLength + 1);
                    // Trace for "dir/ab.txt": after the extension the length is 6 and the base
                    // name counts 2 bytes, so BASENAME_START is 6 - 2 + 1 = 5. The 4 bytes left
                    // lose the trailing slash and become a 3-byte path.
                    zaGroupParams.SPLIT_JOIN_BASENAME_START = wI;
                    zaGroupParams.SPLIT_JOIN_BASENAME_LENG  = wsBaseLength;
                    wsVariableLength = (short) (wsVariableLength - wsBaseLength);
                    if (wsVariableLength != 0) {
                        if (wsTmpSplitBuff[wsVariableLength - 1] == '\\' || wsTmpSplitBuff[wsVariableLength - 1] == '/')
                        {
                            // Slash/Backslash is omitted
                            wsVariableLength--;
                        }
                    }
                }
                // A path part is reported only when System.IO.Path found a root or a directory and
                // bytes remain. It starts at position 1. A '*' or '?' in it sets bit 2, and the |=
                // keeps bit 1 alongside it.
                if (wsDrive != "" || wsParentPath != "") {
                    // if there is a chance to be a pathname     
                    if (wsVariableLength != 0)
                    {
                        // path exist
                        wI = 1;
                        zaGroupParams.SPLIT_JOIN_PATHNAME_START = wI;
                        wI = (short) wsVariableLength;
                                
                        // The whole path name is saved.
                        zaGroupParams.SPLIT_JOIN_PATHNAME_LENG  = wI;
                        for (wI2 = 0; wI2 <= (wsVariableLength - 1); wI2++)
                        {
                            if (wsTmpSplitBuff[wI2] == '*' || wsTmpSplitBuff[wI2] == '?')
                            {
                                // wildcard character detection
                                wsBitFlag[1] |= 2;
                                break;
                            }
                        }
                    }
                }

                // DRIVE_INFO_LENG counts bytes up to and including the first '\', '/' or ':' in
                // the whole name, and stays 0 when there is none: "dir/ab.txt" gives 4 and "C:\x"
                // gives 2.
                wI = 0;
                for (wI2 = 0; wI2 <= (wsTotalLength - 1); wI2++)
                {
                    // search for separator of directory
                    if (wsTmpSplitBuff[wI2] == '\\' || wsTmpSplitBuff[wI2] == '/' || wsTmpSplitBuff[wI2] == ':') {
                        // '\', '/' and ':' are found
                        break;
                    }
                    wI++;
                }
                if (wI2 != wsTotalLength)
                {
                    // set drive info length if there is separator before last character found
                    // include the separator
                    wI++;
                    zaGroupParams.SPLIT_JOIN_DRIVE_INFO_LENG = wI;
                }

                // Bit 1 of the same flags byte asks for upper case. Bytes in ASCII a to z are
                // lowered by 32 and the whole name is rewritten in the caller's buffer. Without
                // the bit the caller's buffer is left untouched.
                if ((wsByte[1] & 1) != 0) {
                    // convert to upper case if input option is specified
                    for (wI2 = 0; wI2 < wsTotalLength; wI2++)
                    {
                        // M-code's string is ASCII/EBCDIC, not Unicode
                        // Convert lower case to upper case
                        if (wsTmpSplitBuff[wI2] >= 'a' && wsTmpSplitBuff[wI2] <= 'z')
                        {
                            // ASCII code
                            wsTmpSplitBuff[wI2] = (byte)(wsTmpSplitBuff[wI2] - 32);
                        }
                        // data copying to member of argument
                        zaSplitBuffer.Block[zaSplitBuffer.Offset + wI2] = wsTmpSplitBuff[wI2];
                    }
                    // set terminator to data if input option indicates terminator mode 
                    if((wsByte[1] & 2) != 0) 
                    {
                        // wI2 equals wsTotalLength after the loop, so the zero lands where the
                        // terminator was found.
                        zaSplitBuffer.Block[zaSplitBuffer.Offset + wI2] = 0;
                    }
                }
                
                // FLAGS_2 is assigned only when the split reaches this point.
                zaGroupParams.SPLIT_JOIN_FLAGS_2 = BitConverter.ToInt16(wsBitFlag, 0);
                return 0;
            }
            catch
            {
                // Any exception, such as an index past a buffer end, is reported as status 4.
                return 4;
            }
        }
    
        /// <summary>
        /// Reads the device, base and extension parts from their own buffers at the 1-based starts
        /// and lengths in the group. It splits the device part at its colon into a device or drive
        /// and a directory. It then joins drive, directory, separator, base name, period and
        /// extension in a 1200-byte work area, and a reserved device name such as CON or LPT1
        /// replaces the whole result. Returns 0 with the name copied to zaJoinNameBuffer and
        /// SPLIT_JOIN_TOTAL_LENG set, 1 when the join field is too short, and 4 for parameter
        /// errors or any exception.
        /// </summary>
        public static System.Int16 CBL_JOIN(ref SPLIT_JOIN_PARM zaGroupParams
                                              , COBOLData zaJoinNameBuffer
                                              , COBOLData zaDevNameBuffer
                                              , COBOLData zaBasicNameBuffer
                                              , COBOLData zaExtNameBuffer) {
            RCB    wcRcb = null;

            short   wsPathNameStart     = 0;        // path name position
            short   wsPathNameLength    = 0;        // path name length
            short   wsBaseStart         = 0;        // file name position
            short   wsBaseLength        = 0;        // file name length
            short   wsExtStart          = 0;        // extension position
            short   wsExtLength         = 0;        // extension length
            short   wsJoinLength        = 0;
            int     wI                  = 0;
            int     wsUncFlag           = 0;
            int     wsReservFlag        = 0;
            int     wsParamCount        = 0;
            int     wsSrcFlag           = 0;
            int     wsReservedCount     = 0;

            byte[]  wsDevName           = null;
            byte[]  wsBasicName         = null;     // file name character string
            byte[]  wsExtName           = null;     // extension character string
            byte[]  wsUNCName           = null;     // UNC name character string
            byte[]  wsDeviceName        = null;     // OS device name character string
            byte[]  wsDirName           = null;     // directory name character string
            byte[]  wsTmpName           = null;     // joining temporary character string
            byte[][] wsReservedPort     = null;

            // There is a reservation port.
            String[] wasReservedList = {
                
                "CON",      // CONSOLE
                "AUX",      // SERIAL PORT 1
                "PUN",      // SERIAL PORT 1
                "COM1",     // SERIAL PORT 1
                "COM2",     // SERIAL PORT 2
                "LPT",      // PARALLEL PORT
                "LST",      // PARALLEL PORT
                "PRN",      // PRINT
                "ERR",      // PRINT ERROR
                "NUL"       // NULL
            };

            // wsReservFlag is the number of entries in wasReservedList and sizes the encoded
            // table.
            wsReservFlag = 10;
            wcRcb = Management.JMP1GRCB(1);
            if (wcRcb == null) {
                return 4;
            }
            // Reserved names are encoded with the runtime's LIAENCODING_X so they compare byte for
            // byte with caller data.
            wsReservedPort = new byte[wsReservFlag][];
            for (wI = 0; wI < wsReservedPort.Length; wI++) {
                wsReservedPort[wI] = wcRcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(wasReservedList[wI]);
            }
            

            wsPathNameStart     = zaGroupParams.SPLIT_JOIN_PATHNAME_START;
            wsPathNameLength    = zaGroupParams.SPLIT_JOIN_PATHNAME_LENG;
            wsBaseStart         = zaGroupParams.SPLIT_JOIN_BASENAME_START;
            wsBaseLength        = zaGroupParams.SPLIT_JOIN_BASENAME_LENG;
            wsExtStart          = zaGroupParams.SPLIT_JOIN_EXTENSION_START;
            wsExtLength         = zaGroupParams.SPLIT_JOIN_EXTENSION_LENG;

            // As in CBL_SPLIT, byte 1 of FLAGS_1 carries the options: bit 2 selects
            // null-terminated input names and bit 1 upper-case output. wsUNCName is reused later
            // as a 256-byte buffer.
            wsUNCName           = BitConverter.GetBytes(zaGroupParams.SPLIT_JOIN_FLAGS_1);
            byte flg1 = wsUNCName[1];

            if ((wsUNCName[1] & 2) == 2) {
                // names are terminated by a null character
                wsUncFlag = 1;
            } else {
                wsUncFlag = 0;
            }

            try {
                // Each part is copied into a zero-filled 256-byte buffer so CBL_BYTELEN can
                // measure it. CBL_SAVENAME fails with -1, and the join with 4, when buffer Offset
                // plus start is 0 or a length exceeds 255. A length of 0 means read until the
                // terminator.
                wsDevName    = new byte[256];
                wsBasicName  = new byte[256];
                wsExtName    = new byte[256];

                // If a character string is set in zaDevNameBuffer from leading character of a path name, it is written in wsDevName.
                if (CBL_SAVENAME(ref wsDevName, zaDevNameBuffer.Block, wsPathNameLength, zaDevNameBuffer.Offset + wsPathNameStart, wsUncFlag) == -1) {
                    // there is no argument thing
                    return 4;
                }
                // If a character string is set in zaBasicNameBuffer from leading character of a file name, it is written in wsBasicName.
                if (CBL_SAVENAME(ref wsBasicName, zaBasicNameBuffer.Block, wsBaseLength, zaBasicNameBuffer.Offset + wsBaseStart, wsUncFlag) == -1) {
                    // there is no argument thing
                    return 4;
                }
                // If a character string is set in zaExtNameBuffer from leading character of a extension, it is written in wsExtName.
                if (CBL_SAVENAME(ref wsExtName, zaExtNameBuffer.Block, wsExtLength, zaExtNameBuffer.Offset + wsExtStart, wsUncFlag) == -1) {
                    // there is no argument thing
                    return 4;
                }
                // A part counts as empty when its first copied byte is zero.
                if (wsDevName[0] == (byte)0 && wsBasicName[0] == (byte)0 && wsExtName[0] == (byte)0) {
                    return 4;
                }

                wsDeviceName= new byte[256];
                wsDirName   = new byte[256];
                wsUNCName   = new byte[256];

                // The value (wsPathNameLength) which "+1" is stored
                if (wsPathNameLength == 0) {
                    // A zero path length widens the colon scan to 255 bytes; the scan still stops
                    // at the first zero byte.
                    wsPathNameLength = 255;
                }

                for (wI = 0; wI <= (wsPathNameLength - 1); wI++)
                {
                    // The device part splits at its first colon: bytes before it go to wsUNCName
                    // and bytes after it to wsDirName, so "C:dir" gives "C" and "dir". Without a
                    // colon, the bytes up to and including the stopping position go to wsUNCName.
                    if (wsDevName[wI] == ':')
                    {
                        // excludes ':' from directory name character string until ':' is detected
                        Buffer.BlockCopy(wsDevName, 0, wsUNCName, 0, wI);
                        Buffer.BlockCopy(wsDevName, (wI + 1), wsDirName, 0, CBL_BYTELEN(wsDevName));
                        break;
                    } else if (wsDevName[wI] == 0) {
                        break;
                    }
                }
                if (wsDevName[wI] != ':') {
                    Buffer.BlockCopy(wsDevName, 0, wsUNCName, 0, (wI + 1));
                }

                // Description comparing at RESERVE PORT
                byte[] wsCmpDev = null;
                // A candidate matches a reserved name only when it is that name in full, so
                // "CONFIG" is not "CON". A match makes the device name alone the whole result.
                for (wsReservedCount = 0; wsReservedCount < wsReservFlag; wsReservedCount++) {
                    // wsCmpDev takes as many leading bytes of the candidate as the reserved name
                    // has; the length test beside SequenceEqual rejects longer candidates.
                    wsCmpDev = new byte[wsReservedPort[wsReservedCount].Length];
                    Buffer.BlockCopy(wsUNCName, 0, wsCmpDev, 0, wsCmpDev.Length);
                    if (CBL_BYTELEN(wsUNCName) == wsCmpDev.Length && wsCmpDev.SequenceEqual(wsReservedPort[wsReservedCount])) {
                        // wsSrcFlag 1 marks a device-only result and bypasses the empty-part
                        // checks below.
                        Buffer.BlockCopy(wsUNCName, 0, wsDeviceName, 0, CBL_BYTELEN(wsUNCName));
                        wsSrcFlag = 1;
                        break;
                    }
                }

                // if not device name, evaluate whether of LPT1-9
                if (wsSrcFlag != 1) {
                    // LPT followed by one digit, LPT0 to LPT9, is also treated as a device; plain
                    // LPT is in the reserved list.
                    if (CBL_BYTELEN(wsUNCName) == 4 && wsUNCName[0] == 'L' && wsUNCName[1] == 'P' && wsUNCName[2] == 'T' && wsUNCName[3] >= '0' && wsUNCName[3] <= '9') {
                        Buffer.BlockCopy(wsUNCName, 0, wsDeviceName, 0, CBL_BYTELEN(wsUNCName));
                        wsSrcFlag = 1;
                    } else {
                        // A colon is accepted here only after a single ASCII letter, which becomes
                        // the drive, so "AB:dir" fails with 4. With no colon, the whole device
                        // part is taken as the directory.
                        if (wsDevName[wI] == ':') {
                            // check driver
                            if (wI == 1 && ((wsDevName[0] >= 'A' && wsDevName[0] <= 'Z') || (wsDevName[0] >= 'a' && wsDevName[0] <= 'z'))) {
                                Buffer.BlockCopy(wsUNCName, 0, wsDeviceName, 0, CBL_BYTELEN(wsUNCName));
                            } else {
                                return 4;
                            }
                        } else {
                            Buffer.BlockCopy(wsUNCName, 0, wsDirName, 0, CBL_BYTELEN(wsUNCName));
                        }
                    }
                }

                // A directory or base name made only of spaces is blanked by zeroing its first
                // byte, so later checks treat it as empty.
                wsParamCount = CBL_BYTELEN(wsDirName);
                if (wsParamCount != 0) {
                    for (wI = 0; wI <= (wsParamCount - 1); wI++) {
                        if (wsDirName[wI] != ' ') break;
                    }
                    if (wI == wsParamCount) {
                        wsDirName[0] = 0;
                    }
                }
                wsParamCount = CBL_BYTELEN(wsBasicName);
                if (wsParamCount != 0) {
                    for (wI = 0; wI <= (wsParamCount - 1); wI++) {
                        if (wsBasicName[wI] != ' ') break;
                    }
                    if (wI == wsParamCount) {
                        wsBasicName[0] = 0;
                    }
                }
                // Outside the device case, an extension without a base name, or nothing at all to
                // join, is a parameter error.
                if (wsSrcFlag == 0) {
                    // if there is no chance that the file name part is a device name, file name does not exit.
                    if ((wsBasicName[0] == (byte)0 &&  wsExtName[0] != (byte)0) ||
                        (wsDeviceName[0] == 0 && wsDirName[0] == 0 && wsBasicName[0] == 0 && wsExtName[0] == 0)) {
                        // parameter error
                        return 4;
                    }
                }

                // The work area starts zeroed and each step finds its write position with
                // CBL_BYTELEN, so every piece is appended after the last non-zero byte.
                wsTmpName = new byte[1200];

                // A device name alone forms the result; the directory, base name and extension are
                // dropped.
                if (wsSrcFlag == 1) {
                    // if the device name exists
                    Buffer.BlockCopy(wsDeviceName, 0, wsTmpName, 0, CBL_BYTELEN(wsDeviceName));
                } else {
                    // join two or more characters into a character string
                    int wsArgLen            = 0;

                    byte[]  wsSos           = new byte[1];
                    int     wsArgCount      = CBL_BYTELEN(wsDeviceName);
                    // Only the first byte of wsDeviceName, the drive letter, is written, followed
                    // by ':'.
                    if (wsArgCount > 0) {
                        Buffer.BlockCopy(wsDeviceName, 0, wsTmpName, wsArgLen, 1);
                        wsSos[0] = (byte)':';
                        // set position to next of driver
                        wsArgLen++;
                        Buffer.BlockCopy(wsSos, 0, wsTmpName, wsArgLen, 1);
                    }
                    // CBL_BYTELEN finds the end of what has been written: 2 after a drive and 0
                    // otherwise.
                    wsArgLen            = CBL_BYTELEN(wsTmpName);
                    wsArgCount          = CBL_BYTELEN(wsDirName);
                    if (wsArgCount > 0)
                    {
                        Buffer.BlockCopy(wsDirName, 0, wsTmpName, wsArgLen, wsArgCount);
                        // A separator is added only when the directory lacks a trailing one. Its
                        // kind follows the first separator in the directory, and a directory
                        // without any gets '/'. Drive "C", directory "dir\sub", base "ab" and
                        // extension "txt" join to "C:dir\sub\ab.txt".
                        if (wsDirName[wsArgCount - 1] != '\\' && wsDirName[wsArgCount - 1] != '/')
                        {
                            // if directory name is not include last '\' or '/'
                            if (CBL_CHECKSLASH(wsDirName) == 0)
                            {
                                wsSos[0] = (byte)'\\';
                            }
                            else
                            {
                                wsSos[0] = (byte)'/';
                            }
                            wsArgLen += wsArgCount;
                            // add '\' or '/'
                            Buffer.BlockCopy(wsSos, 0, wsTmpName, wsArgLen, 1);
                        }
                    }
                    wsArgLen            = CBL_BYTELEN(wsTmpName);
                    wsArgCount          = CBL_BYTELEN(wsBasicName);
                    if (wsArgCount > 0)
                    {
                        Buffer.BlockCopy(wsBasicName, 0, wsTmpName, wsArgLen, wsArgCount);
                    }

                    wsArgLen            = CBL_BYTELEN(wsTmpName);
                    wsArgCount          = CBL_BYTELEN(wsExtName);
                    if (wsArgCount > 0)
                    {
                        // A period is inserted unless the extension already begins with one, so
                        // "txt" and ".txt" both give "ab.txt".
                        if (wsExtName[0] != '.')
                        {
                            // add period (.) if extension not include at first
                            wsSos[0] = (byte)'.';
                            Buffer.BlockCopy(wsSos, 0, wsTmpName, wsArgLen, 1);
                            // change total length for 1
                            wsArgLen++;
                        }
                        Buffer.BlockCopy(wsExtName, 0, wsTmpName, wsArgLen, wsArgCount);
                    }
                }
                // return tmp-name's literal-length to input-part
                wsJoinLength = (short)CBL_BYTELEN(wsTmpName);

                // empty result is parameter error.
                if (wsJoinLength == 0) {
                    return 4;
                }

                // Convert processing from lowercase to uppercase
                if ((flg1 & 1) == 1) {
                    // The loop runs to wsJoinLength inclusive and so reaches the zero byte after
                    // the name, which the range test leaves unchanged.
                    for (int wI2 = 0; wI2 <= wsJoinLength; wI2++)
                    {
                        if (wsTmpName[wI2] >= 'a' && wsTmpName[wI2] <= 'z') {
                            // ASCI Code
                            wsTmpName[wI2] = (byte)(wsTmpName[wI2] - 32);
                        }
                    }
                }

                // A join field shorter than the result returns 1 with nothing copied and
                // SPLIT_JOIN_TOTAL_LENG not assigned.
                if (zaGroupParams.SPLIT_JOIN_JOIN_FIELD_LENG < wsJoinLength) {
                    // parameter error
                    return 1;
                }

                // copy composition character string
                zaGroupParams.SPLIT_JOIN_TOTAL_LENG = wsJoinLength;
                // Only the name bytes are copied: no terminator is added, and the rest of the join
                // buffer keeps its old contents.
                Buffer.BlockCopy(wsTmpName, 0, zaJoinNameBuffer.Block, zaJoinNameBuffer.Offset, wsJoinLength);
            }
            catch
            {
                return 4;
            }
            return 0;
        }

        // comparing working buffer parameter and value in buffer of argument.
        private static System.Int16 CBL_SAVENAME (ref byte[] zaWorkBuff, byte[] zaOrgBuff, System.Int16 zaBuffLength, System.Int32 zaBuffOffset, System.Int32 zsBitFlag) {
            // initialize routine
            // return error if argument is 0 or max byte length is over 255
            int wI  = 0;
            char    wsSeparateMode = '\0';

            // Returns -1 when the adjusted offset is not positive or the length exceeds 255, and 0
            // otherwise, even when nothing was copied.
            if (zaBuffOffset <= 0 || zaBuffLength > 255) {
                // error
                return -1;
            }
            
            // zsBitFlag 1 means null-terminated input, matching wsUncFlag in CBL_JOIN.
            if (zsBitFlag == 1) {
                // terminator is null character
                wsSeparateMode = '\0';
            } else {
                // terminator is space
                wsSeparateMode = ' ';
            }
            // conditional branch transiting an array by the compared original
            if (zaBuffLength == 0) {
                // always structure has '\0' in end of string
                zaBuffLength = 255;
            }
            // Copies from the 1-based position: bytes up to the first terminator, or exactly
            // zaBuffLength bytes if that limit comes first. With "ab " in space mode and length 0
            // it copies 2 bytes; with length 5 and no terminator it copies 5. If no terminator
            // appears within 255 bytes and no length was given, nothing is copied and the work
            // buffer stays zero.
            for (wI = 0; wI < 255; wI++)
            {
                if (zaOrgBuff[zaBuffOffset - 1 + wI] == wsSeparateMode || wI >= zaBuffLength)
                {
                    // if it is detected, termination of loop
                    Buffer.BlockCopy(zaOrgBuff, (zaBuffOffset - 1), zaWorkBuff, 0, wI);
                break;
                }
            }
            return 0;
        }


        // OS command string called from application is assumed, and the number of bytes is acquired.
        // Return string length when first found '\0' (null)
        // Return -1 if null buffer parameter is detected
        private static int CBL_BYTELEN(byte[] zaByteArray) {
            int wI = 0;

            if (zaByteArray == null) {
                wI = -1;
                return wI;
            }

            for (wI = 0; wI < zaByteArray.Length; wI++) {
                if (zaByteArray[wI] == 0) {
                    break;
                }
            }
            // With no zero byte the result is the full array length, for example 256 for a filled
            // work buffer.
            return wI;
        }

        /// <summary>
        /// Find out which slash is used at appointed buffer, returns '/' or '\'.
        /// </summary>
        /// <returns>Return value is 0:"\"(Backslash), 1:"/"(Slash), -1:Not appointed.</returns>
        private static int CBL_CHECKSLASH(byte[] zaByteArray) {
            int wI = 0;
            if ((zaByteArray == null) || (zaByteArray.Length == 0)) {
                return -1;
            }
            
            wI = CBL_BYTELEN(zaByteArray);
            if (wI == 0) {
                return -1;
            }

            // The first separator in the measured text decides, so "a/b\c" gives 1; bytes after
            // the first zero are not examined.
            for (int wJ = 0; wJ < wI; wJ++)
            {
                if (zaByteArray[wJ] == '\\')
                {
                    return 0;
                }
                else if (zaByteArray[wJ] == '/')
                {
                    return 1;
                }
            }
            return -1;
        }
        
    }
}
