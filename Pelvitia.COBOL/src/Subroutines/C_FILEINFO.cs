/*
 * Exposes C$FILEINFO, which looks up a file's size and last write time and stores them into a
 * caller-supplied group item as three consecutive 4-byte integers: size, date, time. The name is
 * converted from COBOL data and formatted by ACCommons before use, and the date and time integers
 * come from ACCommons.ConvertDateInt and ConvertTimeInt. It returns 0 once the group is filled,
 * and 1 when the name is empty, the file is missing or any step throws. For an empty name or a
 * missing file the group is not written.
 */
using System;
using System.IO;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_FILEINFO : Program
    {
        private C_FILEINFO() { }

        [CBLRoutine("C$FILEINFO", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("FILE-NAME", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaFileName // parameter 1
        ,[CBLRoutineParam("FILE-INFO", TypeName="FileInfo Group Item")] [COBOLData("{;c0;;12{FILE-SIZE;1;;4;0:8:0;15}{;1;4;4;0:8:0;15}{;1;8;4;0:8:0;15}}")] COBOLData zafileinfoparam // parameter 2
        )
        {
            string stringfilename = null;
            int size = 0;
            int date = 0;
            int time = 0;
            int retCode;

            try {
            
                // set informatino to the parameter structure
                // 1.file size
                // 2.last update date
                // 3.last update time

                stringfilename = Commons.CblToStr(zaFileName, true);
                stringfilename = ACCommons.FilePathFormatting(stringfilename);

                if (String.IsNullOrEmpty(stringfilename)) {
                    return 1;
                }

                // A directory of this name also returns 1 here, because File.Exists is false for
                // directories.
                if (!File.Exists(stringfilename)) {
                    return 1;
                }

                FileInfo fileInfo = new FileInfo(stringfilename);

                // file size
                size = (Int32)fileInfo.Length;

                // Date, Time
                DateTime dtLastWriteTime = fileInfo.LastWriteTime;
                date = ACCommons.ConvertDateInt(dtLastWriteTime);
                time = ACCommons.ConvertTimeInt(dtLastWriteTime);

                // store assembling
                int iOffset = zafileinfoparam.Offset;

                // BitConverter.GetBytes emits 4 bytes per int in the machine's byte order, so the
                // fields land at Offset, Offset+4 and Offset+8, matching the three 4-byte subitems
                // of FILE-INFO.
                byte[] baSize = BitConverter.GetBytes(size);
                Buffer.BlockCopy(baSize, 0, zafileinfoparam.Block, iOffset, baSize.Length);
                iOffset += baSize.Length;

                byte[] baDate = BitConverter.GetBytes(date);
                Buffer.BlockCopy(baDate, 0, zafileinfoparam.Block, iOffset, baDate.Length);
                iOffset += baDate.Length;

                byte[] baTime = BitConverter.GetBytes(time);
                Buffer.BlockCopy(baTime, 0, zafileinfoparam.Block, iOffset, baTime.Length);

                retCode = 0;
                return retCode;

            } catch {
                retCode = 1;
            }

            return retCode;
        }

        public static new void __Cancel() { }
    }
}
