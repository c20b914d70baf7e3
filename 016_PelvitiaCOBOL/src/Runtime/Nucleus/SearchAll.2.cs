using Pelvitia.COBOL.Runtime.Management;

namespace Pelvitia.COBOL.Runtime.Nucleus {
   public sealed partial class SearchAll {

        //[II] 4BYTE BINARY EQUIVALENT  S-[< >]KEY > UNIQUE
        private static int CompareSKeyAndUObj4B(BinaryCompArea zabincmp)
        {
            // A negative key is ranked below the table entry without reading the entry, so a
            // negative key never compares equal to it.
            if ( zabincmp.zskkbin1 < 0 )
            {
               return -1;
            }
            else
            {
                // Past the sign test, the key and entry are ordered by the znk pair alone.
                if (zabincmp.znkkbin1 < zabincmp.znkcbin1)
                {
                    return -1;
                }else
                if (zabincmp.znkkbin1 > zabincmp.znkcbin1)
                {
                    return 1;
                }
            }
            // Zero is returned only when neither ordering test fires, which the binary search
            // reads as a hit.
            return 0;
        }
     
        //[JJ] 4BYTE BINARY EQUIVALENT  UNIQUE = UNIQUE
        private static int CompareUKeyAndUObj4B(BinaryCompArea zabincmp)
        {
            if (zabincmp.znkkbin1 < zabincmp.znkcbin1)
            {
                return -1;
            }else
            if (zabincmp.znkkbin1 > zabincmp.znkcbin1)
            {
                return 1;
            }
            return 0;
        }

        //[KK] 8BYTE BINARY EQUIVALENT  S-KEY = S-KEY
        private static int CompareSKeyAndSObj8B(BinaryCompArea zabincmp)
        {
            // The 8-byte value is split in two parts. The first part decides the order, and the
            // second part is read only when the first parts match.
            if (zabincmp.zskkbin1 == zabincmp.zskcbin1)
            {
                // Example: first parts 5 and 5, second parts 3 and 7, gives -1. First parts 6 and
                // 5 give 1 whatever the second parts hold.
                if (zabincmp.zskkbin2 < zabincmp.zskcbin2)
                {
                    return -1;
                }else
                if (zabincmp.zskkbin2 > zabincmp.zskcbin2)
                {
                    return 1;
                }
            }
            else
            {
                 // With unequal first parts, any result other than greater is less, because
                 // equality was excluded above.
                 if (zabincmp.zskkbin1 > zabincmp.zskcbin1)
                 {  
                     return 1;
                 }else return -1;
            }
            return 0;
        }
        //[LL] 8BYTE BINARY EQUIVALENT  UNIQUE < S-KEY
        private static int CompareUKeyAndSObj8B(BinaryCompArea zabincmp)
        {
            // Here the sign test is on the entry, not the key. A negative entry ranks below the
            // key, so the result is 1.
            if (zabincmp.zskcbin1 < 0)
            {
               return 1;
            }
            else
            {
                if (zabincmp.znkkbin1 == zabincmp.znkcbin1)
                {
                    if (zabincmp.zskkbin2 < zabincmp.zskcbin2)
                    {
                        return -1;
                    }else
                    if (zabincmp.zskkbin2 > zabincmp.zskcbin2)
                    {
                        return 1;
                    }
                }
                else
                {
                     if (zabincmp.znkkbin1 > zabincmp.znkcbin1)
                     {  
                         return 1;
                     }else return -1;
                }
            }
            return 0;                          
        }

        //[MM]  8BYTE BINARY EQUIVALENT S-KEY < UNIQUE
        private static int CompareSKeyAndUObj8B(BinaryCompArea zabincmp)
        {
            // This mirrors the 4-byte form: a negative key returns -1 before either part is
            // compared.
            if ( zabincmp.zskkbin1 < 0 )
            {
               return -1;
            }
            else
            {
                // The first parts are compared through the znk fields after the sign test, but the
                // second parts still come from the zsk fields.
                if (zabincmp.znkkbin1 == zabincmp.znkcbin1)
                {
                    if (zabincmp.zskkbin2 < zabincmp.zskcbin2)
                    {
                        return -1;
                    }else
                    if (zabincmp.zskkbin2 > zabincmp.zskcbin2)
                    {
                        return 1;
                    }
                }
                else
                {
                     if (zabincmp.znkkbin1 > zabincmp.znkcbin1)
                     {  
                         return 1;
                     }else return -1;
                }
            }
            return 0;                          
        }

        //[NN] 8BYTE BINARY EQUIVALENT  UNIQUE = UNIQUE
        private static int CompareUKeyAndUObj8B(BinaryCompArea zabincmp)
        {
            if (zabincmp.znkkbin1 == zabincmp.znkcbin1)
            {
                if (zabincmp.zskkbin2 < zabincmp.zskcbin2)
                {
                    return -1;
                }else
                if (zabincmp.zskkbin2 > zabincmp.zskcbin2)
                {
                    return 1;
                }
            }
            else
            {
                 if (zabincmp.znkkbin1 > zabincmp.znkcbin1)
                 {  
                     return 1;
                 }else return -1;
            }
            return 0;
        }
    }
}
