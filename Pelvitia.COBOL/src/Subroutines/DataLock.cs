/*
 * Implements named data locks as unnamed mutexes kept in a hashtable on the process control block,
 * keyed by a name taken from a 30-byte item. Locking creates the mutex for a new name inside a
 * JMP1SSYC section and then waits on it after that section ends. Unlocking looks the name up and
 * releases the mutex inside the section. Status is the return value, and every error path first
 * gives the caller's second item the value 0 through IntToCoboldataBlockCopy.
 */
namespace Pelvitia.COBOL.Subroutines;

using System;
using System.Collections;
using System.Threading;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

public sealed class DataLock
{
    /// <summary>
    /// All status codes are negative, so 0 alone means success; DataLockSafeCall adds -8 alongside
    /// them.
    /// </summary>
    internal const int ZCNOTENV = (-1);
    internal const int ZCPRMERR = (-2);
    internal const int ZCOTHERE = (-255);
    internal const int ZCABANDN = (-3);
    internal const int ZCTIMOUT = (-4);
    internal const int ZCNCNCMTX = (-7);
    internal const int ZCNOTOWN = (-5);
    internal const int ZCNSUPEXC = (-6);

    private DataLock()
    {
    }

    #region COB_LOCK_DATA

    public static Int32 COB_LOCK_DATA([COBOLData("{;82;;30}")] COBOLData zadtnmad, Int32 zatime, [COBOLData("{;1;;4;0:9:0;15}")] COBOLData zadtilad)
    {
        PCB wpcb;
        wpcb = Management.JMP1PCBD();
        if (wpcb.PCBBRENV == false)
        {
            IntToCoboldataBlockCopy(0, zadtilad);
            return (ZCNOTENV);
        }
        // Only -1 (wait using the PCB default) or a non-negative number of seconds is accepted, so
        // -2 gives ZCPRMERR.
        if (zatime < 0 && zatime != (-1))
        {
            IntToCoboldataBlockCopy(0, zadtilad);
            return (ZCPRMERR);
        }
        string wmamname = KeyNameReplace(zadtnmad);
        if (wmamname == String.Empty)
        {
            IntToCoboldataBlockCopy(0, zadtilad);
            return (ZCPRMERR);
        }
        Mutex wmx;
        StaticLock.JMP1SSYC(wpcb, 1, 35);
        Hashtable wDataLockTable;
        try {
            if (wpcb.PCBWDTLC == null) {
                wpcb.PCBWDTLC = new Hashtable();
            }
            wDataLockTable = wpcb.PCBWDTLC;
            if (wDataLockTable.Contains(wmamname) == false) {
                // not found mutex
                try {
                    // The name exists only as the table key. Neither method here removes entries,
                    // so later calls for the same name reuse this mutex.
                    wmx = new Mutex(false);
                }
                catch (Exception) {
                    IntToCoboldataBlockCopy(0, zadtilad);
                    return (ZCNCNCMTX);
                }
                try {
                    wDataLockTable.Add(wmamname, wmx);
                }
                catch (ArgumentNullException) {
                    IntToCoboldataBlockCopy(0, zadtilad);
                    return (ZCPRMERR);
                }
                catch (ArgumentException) {
                    IntToCoboldataBlockCopy(0, zadtilad);
                    return (ZCOTHERE);
                }
                catch (NotSupportedException) {
                    IntToCoboldataBlockCopy(0, zadtilad);
                    return (ZCNSUPEXC);
                }
            }
            wmx = (Mutex)wDataLockTable[wmamname]!;
        }
        finally {
            StaticLock.JMP1SSYC(wpcb, 3, 35);
        }

        /* mutex lock */
        bool wrt = false;
        try {
            // With -1, PCBWULKT is taken as a millisecond timeout when it is 0 or more, and as an
            // infinite wait otherwise. Any other value is seconds: zatime 5 waits 5000 ms, and
            // zatime 0 tries only once.
            if (zatime == (-1)) {
                if (wpcb.PCBWULKT > -1) {
                    wrt = wmx.WaitOne(wpcb.PCBWULKT, false);
                }
                else {
                    wrt = wmx.WaitOne();
                }
            }
            else {
                // A product beyond Int32 range wraps in unchecked arithmetic. A negative timeout
                // other than -1 makes WaitOne throw ArgumentOutOfRangeException, which is reported
                // as ZCPRMERR.
                wrt = wmx.WaitOne(zatime * 1000, false);
            }
        }
        catch (ArgumentOutOfRangeException) {
            IntToCoboldataBlockCopy(0, zadtilad);
            return (ZCPRMERR);
        }
        catch (ObjectDisposedException) {
        }
        catch (AbandonedMutexException) {
            IntToCoboldataBlockCopy(0, zadtilad);
            return (ZCABANDN);
        }
        // A disposed mutex leaves wrt false, so it is reported as ZCTIMOUT like an elapsed wait.
        if (wrt == false) {
            // timeout
            IntToCoboldataBlockCopy(0, zadtilad);
            return (ZCTIMOUT);
        }
        // On success the second item is not written. .NET mutexes are re-entrant per thread, so a
        // thread that locks one name twice must unlock it twice.
        return (0);
    }
    #endregion
    #region COB_UNLOCK_DATA

    public static Int32 COB_UNLOCK_DATA([COBOLData("{;82;;30}")] COBOLData zadtnmad, [COBOLData("{;1;;4;0:9:0;15}")] COBOLData zadtilad)
    {
        PCB wpcb;
        wpcb = Management.JMP1PCBD();
        if (wpcb.PCBBRENV == false)
        {
            IntToCoboldataBlockCopy(0, zadtilad);
            return (ZCNOTENV);
        }
        string wmamname = KeyNameReplace(zadtnmad);
        if (wmamname == String.Empty)
        {
            IntToCoboldataBlockCopy(0, zadtilad);
            return (ZCPRMERR);
        }
        Mutex wmx;
        StaticLock.JMP1SSYC(wpcb, 1, 35);
        try
        {
            if (wpcb.PCBWDTLC == null)
            {
                IntToCoboldataBlockCopy(0, zadtilad);
                return (ZCNOTOWN);
            }
            Hashtable wDataLockTable = wpcb.PCBWDTLC;
            if (wDataLockTable.Contains(wmamname))
            {
                wmx = (Mutex)wDataLockTable[wmamname]!;
                try
                {
                    // Only the thread that acquired the mutex can release it; from any other
                    // thread ReleaseMutex throws ApplicationException. That case returns ZCNOTOWN,
                    // as do an absent table and an unknown name.
                    wmx.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                    IntToCoboldataBlockCopy(0, zadtilad);
                    return (ZCNOTOWN);
                }
            }
            else
            {
                IntToCoboldataBlockCopy(0, zadtilad);
                return (ZCNOTOWN);
            }
        }
        finally
        {
            StaticLock.JMP1SSYC(wpcb, 3, 35);
        }

        return (0);
    }
    #endregion
    #region KeyNameReplace

    /// <summary>
    /// Builds the table key by decoding the item and cutting it at the first character equal to
    /// LIABLKX[0], then at the first NUL. It then drops trailing characters until the encoded form
    /// fits in 30 bytes: at two bytes per character, 16 characters (32 bytes) become 15. An empty
    /// result is rejected by both callers with ZCPRMERR. Without an RCB or RCBWCILI it calls
    /// Abend.JMP1ABND with 9999.
    /// </summary>
    private static string KeyNameReplace(COBOLData zadtnmad)
    {
        int wend;
        string wkeyname;
        ILI wrilibase = null;
        System.Text.Encoding wenc = null;
        RCB wrcba = Management.JMP1GRCB(1);
        if (wrcba == null)
        {
            // RCB nothing.
            Abend.JMP1ABND(Management.JMP1PCBD(), 9999, null);
        }
        wrilibase = wrcba.RCBWCILI;
        if (wrilibase == null)
        {
            // wrilibase nothing.
            Abend.JMP1ABND(Management.JMP1PCBD(), 9999, null);
        }
        wenc = wrilibase.ILILIAA.LIAENCODING_X;
        wkeyname = wenc.GetString(zadtnmad.Block, zadtnmad.Offset, zadtnmad.Length);
        wend = wkeyname.IndexOf((char)wrilibase.ILILIAA.LIABLKX[0]);
        if (wend != (-1))
        {
            wkeyname = wkeyname.Remove(wend, (wkeyname.Length - wend));
        }
        else
        {
            wkeyname = String.Copy(wkeyname);
        }
        wend = wkeyname.IndexOf('\0');
        if (wend != (-1))
        {
            wkeyname = wkeyname.Remove(wend, (wkeyname.Length - wend));
        }
        while (wenc.GetByteCount(wkeyname) > 30)
        {
            wkeyname = wkeyname.Remove(wkeyname.Length - 1, 1);
        }
        return (wkeyname);
    }
    #endregion
    #region IntToCoboldata

    private static COBOLData IntToCoboldata(Int32 num)
    {
        Byte[] b = System.BitConverter.GetBytes(num);
        return (new COBOLData(b, 0, b.Length));
    }
    #endregion
    #region IntToCoboldataBlockCopy

    /// <summary>
    /// Passes the four bytes from BitConverter.GetBytes, with the item's block, offset and length,
    /// to ByteBlock.Copy; every caller passes 0.
    /// </summary>
    private static void IntToCoboldataBlockCopy(Int32 num, COBOLData zadtilad)
    {
        Byte[] b = System.BitConverter.GetBytes(num);
        ByteBlock.Copy(zadtilad.Block, zadtilad.Offset, b, 0, zadtilad.Length);
    }
    #endregion
}
