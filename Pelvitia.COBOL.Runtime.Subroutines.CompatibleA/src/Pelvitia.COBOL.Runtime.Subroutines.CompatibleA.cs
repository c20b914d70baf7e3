/*
 * Helpers for the file subroutines. They build open and lock flag words from mode codes, translate
 * the cobfa error number into the file errno kept by ObjectManagement.Instance, derive write
 * lengths from cobfa's record length, and append records. The errno mapping reads cobfa's current
 * error state, so it is called straight after the failing cobfa call, as ExtendWrite does.
 */
using Pelvitia.COBOL;
using Pelvitia.COBOL.CobolFileAccess;
using Pelvitia.COBOL.Subroutines;
using System;

namespace Pelvitia.COBOL.Runtime.Subroutines
{
    internal static class FileCommons
    {
        /// <summary>
        /// The low four bits of zaMode pick the access flags and the multiple of 16 above them
        /// picks an extra flag. For example, 258 gives 258 % 16 = 2, which sets bits 1 and 2, and
        /// (258 / 16) * 16 = 256, which sets 4096. A remainder above 3 or below zero returns -1
        /// before the flag is touched.
        /// </summary>
        internal static int SetOpenFlag(ref ulong zaInitFlag, short zaMode)
        {
            short wMode = 16;
            switch (zaMode % wMode)
            {
                case 0:
                    zaInitFlag |= 1ul;
                    break;

                case 1:
                    zaInitFlag |= 2ul;
                    break;

                case 2:
                    zaInitFlag |= 3ul;
                    break;

                case 3:
                    zaInitFlag |= 4ul;
                    // This mask clears the 256 bit and every bit above the low 32.
                    zaInitFlag &= 4294967039ul;
                    break;

                default:
                    return -1;
            }

            switch ((zaMode / wMode) * wMode)
            {
                case 256:
                    zaInitFlag |= 4096ul;
                    break;

                case 512:
                // 512 and 1536 set the same pair of bits.
                case 1536:
                    zaInitFlag |= 12288ul;
                    break;

                case 16:
                    zaInitFlag |= 8192ul;
                    break;

                default:
                    // Other multiples, including 0, add nothing but still succeed.
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Works on a 32-bit flag, unlike SetOpenFlag. 0 leaves the flag as it is, and any code
        /// other than 0, 1 or 2 returns -1 with the flag unchanged.
        /// </summary>
        internal static int SetReadLockFlag(ref UInt32 zaInitFlag, short zaLockFlag)
        {
            switch (zaLockFlag)
            {
                case 1:
                    zaInitFlag |= 256u;
                    break;

                case 2:
                    zaInitFlag |= 512u;
                    break;

                case 0:
                    break;

                default:
                    return -1;
            }
            return 0;
        }


        internal static void SetFileErrnoFromCobfa()
        {
            // The cast to uint sends negative error numbers to the default case. Any code not
            // listed maps to 21.
            switch ((uint)cobfa.errno())
            {
                case 114:
                    ObjectManagement.Instance.SetFileErrno(11);
                    break;

                case 113:
                    ObjectManagement.Instance.SetFileErrno(11);
                    break;

                case 101:
                case 118:
                    ObjectManagement.Instance.SetFileErrno(4);
                    break;

                case 110:
                case 111:
                case 112:
                    ObjectManagement.Instance.SetFileErrno(8);
                    break;

                case 100:
                    ObjectManagement.Instance.SetFileErrno(7);
                    break;

                case 102:
                case 103:
                case 121:
                    ObjectManagement.Instance.SetFileErrno(2);
                    break;

                case 105:
                    ObjectManagement.Instance.SetFileErrno(13);
                    break;

                default:
                    ObjectManagement.Instance.SetFileErrno(21);
                    break;
            }
        }

        internal static int GetFileWriteLen(int zaHandle)
        {
            return ObjectManagement.Instance.GetFileWriteLen(zaHandle, cobfa.reclen());
        }

        internal static int GetIndexFileWriteLen(int zaHandle)
        {
            // One less than the plain write length, as computed for indexed files.
            return GetFileWriteLen(zaHandle) - 1;
        }

        public static int ExtendWrite(int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, short zaSize)
        {
            byte[] recordBytes = Commons.CblToBytes(zaRecord);

            // On failure the errno comes from cobfa and 1 is returned. On success the errno is
            // reset to 0, so a stale error never survives a good write.
            if (cobfa.wrnext(zaFileHandle, recordBytes, zaSize) == -1)
            {
                SetFileErrnoFromCobfa();
                return 1;
            }
            else
            {
                ObjectManagement.Instance.SetFileErrno(0);
            }

            return 0;
        }

        internal static void SetFileErrnoWithDupKey()
        {
            // A cobfa status of 2 is reported as errno 101. Any other status clears the errno.
            if (cobfa.stat() == 2L)
            {
                ObjectManagement.Instance.SetFileErrno(101);
            }
            else
            {
                ObjectManagement.Instance.SetFileErrno(0);
            }
        }
    }
}
