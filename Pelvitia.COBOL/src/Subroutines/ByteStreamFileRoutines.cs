/*
 * Implements byte-stream file calls for COBOL programs on top of FileStream. CBL_CREATE_OPEN opens
 * or creates a file, stores the stream in the PCBWCBLF dictionary keyed by its OS handle, and
 * copies that handle into the caller's field. CBL_READ, CBL_WRITE and CBL_CLOSE_FLUSH read the
 * handle back from such a field and look the stream up in the same dictionary. Numeric COBOLData
 * fields other than the handle are read big-endian, while the handle travels in native byte order
 * in both directions. Every dictionary access sits between a pair of StaticLock.JMP1SSYC calls,
 * and the closing call is in a finally block.
 */
using System;
using Pelvitia.COBOL;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines;
public static class ByteStreamFileRoutines
{
    /// <summary>
    /// Returns 0 on success. It returns -1 for an argument outside the accepted values or a missing
    /// RCB or name. It returns 30 when the file cannot be found or reached, or its handle is
    /// already registered, and 90 for a bad name length or any other failure.
    /// </summary>
    public static short CBL_CREATE_OPEN(int zaOpType, COBOLData zaFileName, COBOLData zaAccessMode, COBOLData zaExeclusiveMode, COBOLData zaDevice, COBOLData zaFileHandle, bool zaOpFlag)
    {
        PCB zsPCB = null;
        RCB zsRCB = null;
        System.IO.FileAccess zsFileAccess;
        System.IO.FileShare zsFileShare;
        System.Int16 zsAccessMode;
        System.Int16 zsExclusiveMode;
        System.Byte[] zsByte = null;
        System.String zsFName = null;
        System.IO.FileStream zsFStream = null;
        System.IntPtr zsFileHandle = System.IntPtr.Zero;
        zsRCB = Management.JMP1GRCB(1);
        zsPCB = zsRCB!.RCBWPCBA;
        if (zsRCB == null)
        {
            return -1;
        }
        // The name is decoded from exactly Length bytes of the field with the LIAENCODING_X
        // encoding reached through the RCB, then passed through FileRoutines.CBL_PARSEFILENAME
        // with zaOpFlag.
        zsFName = zsRCB!.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaFileName.Block!, zaFileName.Offset, zaFileName.Length);
        if (zsFName == null)
        {
            return -1;
        }
        zsFName = FileRoutines.CBL_PARSEFILENAME(zsFName, zaOpFlag);
        // Parsed names that are empty or longer than 255 characters return 90 before any file is
        // touched.
        if (zsFName.Length > 255 || zsFName == "")
        {
            return 90;
        }
        // One two-byte buffer is reused for access mode, exclusive mode and device, each read as a
        // big-endian Int16, so bytes 00 03 give 3 on any host.
        zsByte = new System.Byte[2];
        System.Buffer.BlockCopy(zaAccessMode.Block!, zaAccessMode.Offset, zsByte, 0, zsByte.Length);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(zsByte);
        }
        zsAccessMode = BitConverter.ToInt16(zsByte, 0);
        System.Buffer.BlockCopy(zaExeclusiveMode.Block!, zaExeclusiveMode.Offset, zsByte, 0, zsByte.Length);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(zsByte);
        }
        zsExclusiveMode = BitConverter.ToInt16(zsByte, 0);
        System.Buffer.BlockCopy(zaDevice.Block!, zaDevice.Offset, zsByte, 0, zsByte.Length);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(zsByte);
        }
        if (BitConverter.ToInt16(zsByte, 0) != 0)
        {
            return -1;
        }
        // Access modes 1, 2 and 3 map to Read, Write and ReadWrite. Any other value returns -1
        // before the lock is taken.
        switch (zsAccessMode)
        {
            case 1:
                zsFileAccess = System.IO.FileAccess.Read;
                break;
            case 2:
                zsFileAccess = System.IO.FileAccess.Write;
                break;
            case 3:
                zsFileAccess = System.IO.FileAccess.ReadWrite;
                break;
            default:
                return -1;
        }
        // The exclusive mode is the sharing granted to other openers: 0 nothing, 1 read, 2 write,
        // 3 both.
        switch (zsExclusiveMode)
        {
            case 0:
                zsFileShare = System.IO.FileShare.None;
                break;
            case 1:
                zsFileShare = System.IO.FileShare.Read;
                break;
            case 2:
                zsFileShare = System.IO.FileShare.Write;
                break;
            case 3:
                zsFileShare = System.IO.FileShare.ReadWrite;
                break;
            default:
                return -1;
        }
        // The closing call in finally runs on every exit from the try, including the
        // duplicate-handle return and each catch.
        Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zsPCB, 1, 63);
        try
        {
            // Op type 1 creates the file, truncating an existing one, and closes it so the
            // following Open applies the requested access and sharing. Other op types only open an
            // existing file.
            if (zaOpType == 1)
            {
                zsFStream = System.IO.File.Create(zsFName);
                zsFStream.Close();
            }
            zsFStream = System.IO.File.Open(zsFName, System.IO.FileMode.Open, zsFileAccess, zsFileShare);
            // The raw OS handle is both the dictionary key and the value the caller later passes
            // back.
            zsFileHandle = zsFStream.SafeFileHandle.DangerousGetHandle();
            if (zsRCB.RCBWPCBA!.PCBWCBLF.ContainsKey(zsFileHandle))
            {
                return 30;
            }
            zsRCB.RCBWPCBA.PCBWCBLF.Add(zsFileHandle, zsFStream);
        }
        catch (System.IO.FileNotFoundException)
        {
            // A missing file, missing directory or denied access each return 30. The last catch
            // maps every other exception to 90.
            return 30;
        }
        catch (System.IO.DirectoryNotFoundException)
        {
            return 30;
        }
        catch (System.UnauthorizedAccessException)
        {
            return 30;
        }
        catch
        {
            return 90;
        }
        finally
        {
            Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zsPCB, 3, 63);
        }
        // The caller's handle field must hold IntPtr.Size bytes: 4 in a 32-bit process, 8 in a
        // 64-bit one.
        if (System.IntPtr.Size > zaFileHandle.Length)
        {
            return -1;
        }
        // The handle is stored with BitConverter.GetBytes in native order, the same order the
        // other routines read it back with ToInt32 or ToInt64.
        System.Buffer.BlockCopy(BitConverter.GetBytes(System.IntPtr.Size == 4 ? zsFileHandle.ToInt32() : zsFileHandle.ToInt64()), 0, zaFileHandle.Block!, zaFileHandle.Offset, System.IntPtr.Size);
        return 0;
    }
    /// <summary>
    /// Op type 3 closes the stream and removes it from PCBWCBLF, and op type 4 flushes it. Any
    /// other op type does nothing and returns 0 once the handle is found.
    /// </summary>
    public static short CBL_CLOSE_FLUSH(int zaOpType, COBOLData zaFileHandle)
    {
        PCB zsPCB = null;
        System.IO.FileStream zsFStream = null;
        zsPCB = Management.JMP1GRCB(1)!.RCBWPCBA;
        System.IntPtr zsFileHandle = System.IntPtr.Zero;
        if (System.IntPtr.Size > zaFileHandle.Length)
        {
            return -1;
        }
        // The handle bytes are not reversed, matching how CBL_CREATE_OPEN stored them. A zero
        // handle returns -1.
        System.Byte[] zsByte = new System.Byte[System.IntPtr.Size];
        System.Buffer.BlockCopy(zaFileHandle.Block!, zaFileHandle.Offset, zsByte, 0, System.IntPtr.Size);
        if (System.IntPtr.Size == 4)
        {
            zsFileHandle = (System.IntPtr)BitConverter.ToInt32(zsByte, 0);
        }
        else if (System.IntPtr.Size == 8)
        {
            zsFileHandle = (System.IntPtr)BitConverter.ToInt64(zsByte, 0);
        }
        if (zsFileHandle == System.IntPtr.Zero)
        {
            return -1;
        }
        Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zsPCB, 1, 63);
        try
        {
            // A handle not in PCBWCBLF, such as one already closed, returns 30.
            if (!zsPCB.PCBWCBLF.ContainsKey(zsFileHandle))
            {
                return 30;
            }
            zsFStream = zsPCB.PCBWCBLF[zsFileHandle];
            switch (zaOpType)
            {
                case 3:
                    zsFStream.Close();
                    zsPCB.PCBWCBLF.Remove(zsFileHandle);
                    break;
                case 4:
                    zsFStream.Flush();
                    break;
            }
        }
        catch (System.IO.IOException)
        {
            // An IOException during close still removes the entry and returns 0, so a later call
            // with that handle gets 30. An IOException during flush returns 34.
            if (zaOpType == 3)
            {
                zsPCB.PCBWCBLF.Remove(zsFileHandle);
                return 0;
            }
            return 34;
        }
        catch
        {
            return 90;
        }
        finally
        {
            Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zsPCB, 3, 63);
        }
        return 0;
    }
    /// <summary>
    /// Writes the counted bytes from zaBuffer at an absolute file offset. When the count is zero,
    /// it sets the file length to that offset instead.
    /// </summary>
    public static short CBL_WRITE(COBOLData zaFileHandle, COBOLData zaFileOffset, COBOLData zaByteCount, COBOLData zaFlag, COBOLData zaBuffer)
    {
        PCB zsPCB = null;
        System.Int16 zsFlag;
        System.Int32 zsNoofByte;
        System.Int64 zsOffset;
        System.Byte[] zsByte = null;
        System.Byte[] zsFlagOption = null;
        System.Byte[] zsBuffer = null;
        System.Byte[] zsFileOffset = null;
        System.IO.FileStream zsFStream = null;
        zsPCB = Management.JMP1GRCB(1).RCBWPCBA;
        System.IntPtr zsFileHandle = System.IntPtr.Zero;
        if (System.IntPtr.Size > zaFileHandle.Length)
        {
            return -1;
        }
        System.Byte[] zsByte1 = new System.Byte[System.IntPtr.Size];
        System.Buffer.BlockCopy(zaFileHandle.Block!, zaFileHandle.Offset, zsByte1, 0, zsByte1.Length);
        if (System.IntPtr.Size == 4)
        {
            zsFileHandle = (System.IntPtr)BitConverter.ToInt32(zsByte1, 0);
        }
        else if (System.IntPtr.Size == 8)
        {
            zsFileHandle = (System.IntPtr)BitConverter.ToInt64(zsByte1, 0);
        }
        if (zsFileHandle == System.IntPtr.Zero)
        {
            return -1;
        }
        // The offset is an 8-byte field, the count a 4-byte field and the flag a 2-byte field, all
        // big-endian. For example, count bytes 00 00 01 00 give 256.
        zsFileOffset = new System.Byte[8];
        System.Buffer.BlockCopy(zaFileOffset.Block!, zaFileOffset.Offset, zsFileOffset, 0, zsFileOffset.Length);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(zsFileOffset);
        }
        zsOffset = BitConverter.ToInt64(zsFileOffset, 0);
        zsByte = new System.Byte[4];
        System.Buffer.BlockCopy(zaByteCount.Block!, zaByteCount.Offset, zsByte, 0, zsByte.Length);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(zsByte);
        }
        zsNoofByte = BitConverter.ToInt32(zsByte, 0);
        zsFlagOption = new System.Byte[2];
        System.Buffer.BlockCopy(zaFlag.Block!, zaFlag.Offset, zsFlagOption, 0, zsFlagOption.Length);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(zsFlagOption);
        }
        zsFlag = BitConverter.ToInt16(zsFlagOption, 0);
        // Only counts from 0 to 65535 and a flag of 0 are accepted; anything else returns -1
        // before the lock.
        if (zsNoofByte < 0 || zsNoofByte > 65535)
        {
            return -1;
        }
        if (zsFlag != 0)
        {
            return -1;
        }
        Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zsPCB, 1, 63);
        try
        {
            if (!zsPCB.PCBWCBLF.ContainsKey(zsFileHandle))
            {
                return 30;
            }
            zsFStream = zsPCB.PCBWCBLF[zsFileHandle];
            if (zsNoofByte != 0)
            {
                zsFStream.Seek(zsOffset, System.IO.SeekOrigin.Begin);
                var zsOldPosition = zsFStream.Position;
                zsBuffer = new System.Byte[zsNoofByte];
                System.Buffer.BlockCopy(zaBuffer.Block!, zaBuffer.Offset, zsBuffer, 0, zsNoofByte);
                zsFStream.Write(zsBuffer, 0, zsBuffer.Length);
                // The stream position must have advanced by exactly the count, else 34 is
                // returned.
                if (zsFStream.Position - zsOldPosition != zsBuffer.Length)
                {
                    return 34;
                }
            }
            else
            {
                // Offset 100 with count 0 leaves a file of exactly 100 bytes, whether it was
                // longer or shorter.
                zsFStream.SetLength(zsOffset);
            }
        }
        catch (System.IO.IOException)
        {
            // NotSupportedException, which FileStream throws when writing or resizing a stream
            // opened without write access, returns 30.
            return 34;
        }
        catch (System.NotSupportedException)
        {
            return 30;
        }
        catch
        {
            return 90;
        }
        finally
        {
            Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zsPCB, 3, 63);
        }
        return 0;
    }
    /// <summary>
    /// Flag 0 reads up to the count from an absolute offset into zaBuffer. Flag 128 stores the
    /// file's length into the offset field instead. Other flags return -1.
    /// </summary>
    public static short CBL_READ(COBOLData zaFileHandle, COBOLData zaFileOffset, COBOLData zaByteCount, COBOLData zaFlag, COBOLData zaBuffer)
    {
        PCB zsPCB = null;
        System.Int16 zsFlag;
        System.Int32 zsNoofByte;
        System.Int32 zsNoByteRead;
        System.Int64 zsOffset;
        System.Byte[] zsByte = null;
        System.Byte[] zsBuffer = null;
        System.Byte[] zsData = null;
        System.Byte[] zsFileOffset = null;
        System.IO.FileStream zsFStream = null;
        zsPCB = Management.JMP1GRCB(1).RCBWPCBA;
        System.IntPtr zsFileHandle = System.IntPtr.Zero;
        if (System.IntPtr.Size > zaFileHandle.Length)
        {
            return -1;
        }
        System.Byte[] zsByte1 = new System.Byte[System.IntPtr.Size];
        System.Buffer.BlockCopy(zaFileHandle.Block!, zaFileHandle.Offset, zsByte1, 0, System.IntPtr.Size);
        if (System.IntPtr.Size == 4)
        {
            zsFileHandle = (System.IntPtr)BitConverter.ToInt32(zsByte1, 0);
        }
        else if (System.IntPtr.Size == 8)
        {
            zsFileHandle = (System.IntPtr)BitConverter.ToInt64(zsByte1, 0);
        }
        if (zsFileHandle == System.IntPtr.Zero)
        {
            return -1;
        }
        zsFileOffset = new System.Byte[8];
        System.Buffer.BlockCopy(zaFileOffset.Block!, zaFileOffset.Offset, zsFileOffset, 0, zsFileOffset.Length);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(zsFileOffset);
        }
        zsOffset = BitConverter.ToInt64(zsFileOffset, 0);
        zsByte = new System.Byte[4];
        System.Buffer.BlockCopy(zaByteCount.Block!, zaByteCount.Offset, zsByte, 0, zsByte.Length);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(zsByte);
        }
        zsNoofByte = BitConverter.ToInt32(zsByte, 0);
        zsData = new System.Byte[2];
        System.Buffer.BlockCopy(zaFlag.Block!, zaFlag.Offset, zsData, 0, zsData.Length);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(zsData);
        }
        zsFlag = BitConverter.ToInt16(zsData, 0);
        switch (zsFlag)
        {
            // The count is checked only for flag 0 and must be 1 to 65535; a size query ignores
            // it.
            case 0:
            case 128:
                if (zsFlag == 0)
                {
                    if (zsNoofByte <= 0 || zsNoofByte > 65535)
                    {
                        return -1;
                    }
                }
                Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zsPCB, 1, 63);
                try
                {
                    if (!zsPCB.PCBWCBLF.ContainsKey(zsFileHandle))
                    {
                        return 30;
                    }
                    zsFStream = zsPCB.PCBWCBLF[zsFileHandle];
                    if (zsFlag == 0)
                    {
                        zsFStream.Seek(zsOffset, System.IO.SeekOrigin.Begin);
                        zsBuffer = new System.Byte[zsNoofByte];
                        // Only the bytes actually read are copied, so the rest of zaBuffer keeps
                        // its old content. For a 100-byte file, offset 90 with count 20 reads 10
                        // bytes and returns 0, while offset 100 reads none and returns 10.
                        zsNoByteRead = zsFStream.Read(zsBuffer, 0, zsNoofByte);
                        System.Buffer.BlockCopy(zsBuffer, 0, zaBuffer.Block!, zaBuffer.Offset, zsNoByteRead);
                        if (zsNoByteRead == 0)
                        {//EOF
                            return 10;
                        }
                        else if (zsNoByteRead < zsNoofByte)
                        {//Partial READ
                            return 0;
                        }
                    }
                    else
                    {
                        // The length overwrites the caller's offset field as an 8-byte big-endian
                        // value: a 300-byte file gives 00 00 00 00 00 00 01 2C.
                        zsOffset = zsFStream.Length;
                        zsFileOffset = BitConverter.GetBytes(zsOffset);
                        if (BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(zsFileOffset);
                        }
                        System.Buffer.BlockCopy(zsFileOffset, 0, zaFileOffset.Block!, zaFileOffset.Offset, zsFileOffset.Length);
                    }
                }
                catch (System.NotSupportedException)
                {
                    // Reading a stream opened write-only throws NotSupportedException and returns
                    // 30. Every other exception, I/O errors included, returns 90.
                    return 30;
                }
                catch
                {
                    return 90;
                }
                finally
                {
                    Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zsPCB, 3, 63);
                }
                return 0;
        }
        return -1;
    }

}
