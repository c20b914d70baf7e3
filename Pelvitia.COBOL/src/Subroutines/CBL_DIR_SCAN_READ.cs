/*
 * Returns one entry per call from the DirectoryFileList that CBL_DIR_SCAN_START registered under
 * the handle. Procedure fetches the list from ObjectManagement, picks the next file or directory
 * according to the list's mode flag, and hands it to GetFileAttributes or GetDirAttributes. Both
 * of these build the same record through BinaryFillData and copy it to the start of ENTRY. In the
 * combined mode every file is returned before any directory, and the list's cursors only move
 * forward, so each entry is returned once.
 */
using System;
using System.IO;
using Pelvitia.COBOL;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines;

/// <summary>
/// CBL_DIR_SCAN_READ Function
/// </summary>
public sealed class CBL_DIR_SCAN_READ : Program
{
    private CBL_DIR_SCAN_READ()
    {

    }
    /// <summary>
    ///  CBL_DIR_SCAN_READ call a Subroutine
    /// </summary>
    /// <param name="zaHandle">FILE_HANDLE</param>
    /// <param name="zaEntry">File Information</param>
    /// <returns>Describes the reason the search stopped.
    ///       0 - The routine executed normally. completion.
    ///       2 - The search handle specified in FILE-HANDLE is invalid
    ///       3 - No more matches available
    ///       127 - Some other error has occurred. </returns>
    [CBLRoutine("CBL_DIR_SCAN_READ", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
    [return: COBOLData("{;1;;4;8:9:0;15}")]
    public static int Procedure([CBLRoutineParam("FILE-HANDLE", TypeName = "BINARY-LONG SIGNED")][COBOLData("{;3;;4;8:10:0;21}")] ref int zaHandle, [CBLRoutineParam("ENTRY", TypeName = "CBL_DIR_SCAN_READ Group Item")][COBOLData(@"{;c1;;25{;1;;2;0:4:0;15}{;c1;2;23{;1;2;2;0:4:0;15}{;1;4;2;0:2:0;15}{;1;6;2;0:2:0;15}{;1;8;2;0:2:0;15}{;1;10;2;0:2:0;15}{;1;12;2;0:2:0;15}{;1;14;2;0:2:0;15}{;1;16;2;0:1:0;15}{SIZ;1;18;4;0:8:0;15}{;c1;22;3{;1;22;2;0:2:0;15}{;82;24;1;;;a0;:1:1:1}}}}")] COBOLData zaEntry)
    {
        try
        {
            // A handle that does not resolve to a DirectoryFileList gives status 2.
            var directoryObj = ObjectManagement.Instance.GetObject(ObjectManagement.ObjectType.LIST_DIRECTORY, zaHandle) as DirectoryFileList;
            int zsStatus = 0;

            if (directoryObj == null)
            {
                return CBLCommons.CBL_DIR_SCAN_INVALID_SEARCH_HANDLE;
            }

            // Counts are set only for the arrays the list's mode filled, so both being zero means
            // nothing is left to report.
            if (directoryObj.zsFilecount == 0 && directoryObj.zsDircount == 0)
            {
                return CBLCommons.CBL_DIR_SCAN_SEARCH_FINISHED;
            }

            if (directoryObj.zsFileinfoFlag)
            {
                var fileObj = directoryObj.GetNextFiles();
                if (fileObj == null)
                {
                    return CBLCommons.CBL_DIR_SCAN_SEARCH_FINISHED;
                }
                zsStatus = GetFileAttributes(fileObj, zaEntry);

            }
            else if (directoryObj.zsDirinfoFlag)
            {
                var dirObj = directoryObj.GetNextDir();
                if (dirObj == null)
                {
                    return CBLCommons.CBL_DIR_SCAN_SEARCH_FINISHED;
                }
                zsStatus = GetDirAttributes(dirObj, zaEntry);
            }
            else if (directoryObj.zsFileDirinfoFlag)
            {
                // Files are drained first; a directory is taken only once GetNextFiles returns
                // null, and status 3 comes when both cursors are exhausted.
                var fileObj = directoryObj.GetNextFiles();
                if (fileObj == null)
                {
                    var dirObj = directoryObj.GetNextDir();
                    if (dirObj == null)
                    {
                        return CBLCommons.CBL_DIR_SCAN_SEARCH_FINISHED;
                    }
                    zsStatus = GetDirAttributes(dirObj, zaEntry);
                }
                else
                {
                    zsStatus = GetFileAttributes(fileObj, zaEntry);
                }
            }

            // A nonzero status here can only be 127 from the attribute builders, which catch their
            // own exceptions.
            if (zsStatus != 0)
            {
                return zsStatus;
            }

            return CBLCommons.CBL_DIR_SCAN_SUCCESS;

        }
        catch
        {
            return CBLCommons.CBL_DIR_SCAN_OTHER_ERROR;
        }
    }

    /// <summary>
    /// Builds a file record. LastWriteTime supplies the timestamp and Length the size. The
    /// attribute word starts with ESCAPE_PATTERN, whose value 0x0001 is the same bit as FILE_EXIST.
    /// </summary>
    internal static int GetFileAttributes(System.IO.FileInfo zsInfo, COBOLData zaEntry)
    {
        try
        {
            System.String zsEntryName = System.String.Empty;
            System.Int16 zsYear = default,
                        zsMonth = default,
                        zsDayOfTheMonth = default,
                        zsHour = default,
                        zsMinutes = default,
                        zsSeconds = default,
                        zsMilliSeconds = default,
                        zsNameLen = default;
            System.Boolean zsDaylightSaving = default;
            System.Int32 zsSize = default;
            Int16 zsAttribute = default;
            zsEntryName = zsInfo.Name;
            // The name length counts the encoded bytes written after it.
            zsNameLen = (Int16)Commons.StrToBytes(zsInfo.Name).Length;

            zsAttribute |= CBLCommons.ESCAPE_PATTERN;
            // Read-only entries report only READ_PERMISSIBLE and all others report both
            // permissions, so a plain visible file gets 0x0001 | 0x0008 | 0x0010 = 0x0019.
            if ((zsInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
            {
                zsAttribute |= CBLCommons.READ_PERMISSIBLE;
            }
            else
            {
                zsAttribute |= CBLCommons.READ_PERMISSIBLE;
                zsAttribute |= CBLCommons.WRITE_PERMISSIBLE;
            }

            if ((zsInfo.Attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden)
            {
                zsAttribute |= CBLCommons.HIDDEN;
            }

            System.DateTime zsTimeObj = zsInfo.LastWriteTime;
            // Years are stored as offsets from 1900, and DateTime's months 1 to 12 become 0 to 11,
            // so December is stored as 11.
            zsYear = (Int16)(zsTimeObj.Year - 1900);
            zsMonth = (Int16)(zsTimeObj.Month - 1);
            zsDayOfTheMonth = (Int16)zsTimeObj.Day;
            zsHour = (Int16)zsTimeObj.Hour;
            zsMinutes = (Int16)zsTimeObj.Minute;
            zsSeconds = (Int16)zsTimeObj.Second;
            zsMilliSeconds = (Int16)zsTimeObj.Millisecond;
            // LastWriteTime is local time, so the daylight saving flag is judged in the local time
            // zone.
            zsDaylightSaving = zsTimeObj.IsDaylightSavingTime();
            // The 64-bit length is cast into the record's 32-bit size field.
            zsSize = (int)zsInfo.Length;

            Byte[] zsBinaryData = BinaryFillData(zsAttribute, zsYear, zsMonth, zsDayOfTheMonth, zsHour, zsMinutes, zsSeconds, zsMilliSeconds, zsDaylightSaving, zsSize, zsNameLen, zsEntryName);

            // The record is copied to the start of ENTRY. If BinaryFillData returned an empty
            // array, nothing is copied and 0 is still returned.
            System.Buffer.BlockCopy(zsBinaryData, 0, zaEntry.Block!, zaEntry.Offset, zsBinaryData.Length);

            return 0;
        }
        catch
        {
            return 127;
        }
    }

    /// <summary>
    /// A directory gets SEARCG_DIRECTORY, whose value 0x0002 is the same bit as DIR_EXIST. Its size
    /// is 0, and its timestamp comes from LastAccessTime rather than LastWriteTime.
    /// </summary>
    internal static int GetDirAttributes(System.IO.DirectoryInfo zsDifo, COBOLData zaEntry)
    {
        try
        {
            System.String zsEntryName = System.String.Empty;
            System.Int16 zsYear = default,
                        zsMonth = default,
                        zsDayOfTheMonth = default,
                        zsHour = default,
                        zsMinutes = default,
                        zsSeconds = default,
                        zsMilliSeconds = default,
                        zsNameLen = default;
            System.Boolean zsDaylightSaving = default;
            Int16 zsAttribute = default;

            zsEntryName = zsDifo.Name;
            zsNameLen = (Int16)Commons.StrToBytes(zsEntryName).Length;
            zsAttribute |= CBLCommons.SEARCG_DIRECTORY;
            if ((zsDifo.Attributes & System.IO.FileAttributes.ReadOnly) != 0)
            {
                zsAttribute |= CBLCommons.READ_PERMISSIBLE;
            }
            else
            {
                zsAttribute |= CBLCommons.READ_PERMISSIBLE;
                zsAttribute |= CBLCommons.WRITE_PERMISSIBLE;
            }

            if ((zsDifo.Attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden)
            {
                zsAttribute |= CBLCommons.HIDDEN;
            }

            System.DateTime zsTimeObj = zsDifo.LastAccessTime;
            zsYear = (Int16)(zsTimeObj.Year - 1900);
            zsMonth = (Int16)(zsTimeObj.Month - 1);
            zsDayOfTheMonth = (Int16)zsTimeObj.Day;
            zsHour = (Int16)zsTimeObj.Hour;
            zsMinutes = (Int16)zsTimeObj.Minute;
            zsSeconds = (Int16)zsTimeObj.Second;
            zsMilliSeconds = (Int16)zsTimeObj.Millisecond;
            zsDaylightSaving = zsTimeObj.IsDaylightSavingTime();

            Byte[] zsBinaryData = BinaryFillData(zsAttribute, zsYear, zsMonth, zsDayOfTheMonth, zsHour, zsMinutes, zsSeconds, zsMilliSeconds, zsDaylightSaving, 0, zsNameLen, zsEntryName);

            System.Buffer.BlockCopy(zsBinaryData, 0, zaEntry.Block!, zaEntry.Offset, zsBinaryData.Length);

            return 0;
        }
        catch
        {
            return 127;
        }
    }

    /// <summary>
    /// BinaryWriter writes numbers little-endian. The layout is attribute at byte 0, year 2, month
    /// 4, day 6, hour 8, minute 10, second 12, millisecond 14, daylight flag 16, size 18 to 21,
    /// name length 22 and name bytes from 24. A 5-byte name makes a 29-byte record.
    /// </summary>
    private static byte[] BinaryFillData(short zaAttribute, short zaYear, short zaMonth, short zaDay, short zaHour, short zaMin, short zaSec, short zaMiliSecond, bool zaDayLight, int zaSize, short zaNameLength, string zaName)
    {
        byte[] zsBinaryData = null;

        var zsRCB = ObjectManagement.Instance.RCB;
        // Without an RCB an empty array is returned, which callers copy as zero bytes.
        if (zsRCB == null)
        {
            return new byte[0];
        }

        using (MemoryStream zsdataStream = new MemoryStream())
        {
            // The writer's encoding does not shape the output, since only numbers and a byte array
            // are written. The name bytes come from Commons.StrToBytes, the same call that
            // produced zaNameLength.
            System.IO.BinaryWriter zsBin = new System.IO.BinaryWriter(zsdataStream, zsRCB.RCBWCILI.ILILIAA.LIAENCODING_X);

            zsBin.Write(zaAttribute);
            zsBin.Write(zaYear);
            zsBin.Write(zaMonth);
            zsBin.Write(zaDay);
            zsBin.Write(zaHour);
            zsBin.Write(zaMin);
            zsBin.Write(zaSec);
            zsBin.Write(zaMiliSecond);
            // The daylight flag occupies two bytes, 1 or 0.
            zsBin.Write((Int16)(zaDayLight ? 1 : 0));
            zsBin.Write(zaSize);
            zsBin.Write(zaNameLength);
            zsBin.Write(Commons.StrToBytes(zaName));

            zsBinaryData = zsdataStream.ToArray();
        }

        return zsBinaryData;
    }

    public static void __Cancel()
    {
    }
}
