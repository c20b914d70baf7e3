/*
 * Creates, locks, unlocks and destroys synchronization objects for a PCB. Every Mutex created is
 * added to the PCB's synchronized PCBWDSYC list, so TerminateDynamicLock can close whatever is
 * left. The public JMP1DSYC abends with message 34 on any failure, while the internal overload
 * with the USER codes returns LKETMOUT or LKEOTHER along with the exception. When PCBWSSYCOF is 0,
 * lock and unlock use Monitor on the passed object; otherwise they wait on the Mutex, with
 * PCBWLKTM as the timeout unless it equals LKETMOUT.
 */
using System;
using System.Collections;
using System.Threading;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{

    /// <summary>
    /// LOCK/UNLOCK
    /// </summary>
    public sealed class DynamicLock
    {

        /// <summary>
        /// The public overload accepts only the odd codes and the internal overload only the USER
        /// codes; either overload abends with 9999 on any code it does not handle.
        /// </summary>
        public const int DLKCREATE = 1;
        public const int DLKCREATEUSER = 2;
        public const int DLKDESTROY = 3;
        public const int DLKDESTROYUSER = 4;
        public const int DLKLOCK = 5;
        public const int DLKLOCKUSER = 6;
        public const int DLKUNLOCK = 7;
        public const int DLKUNLOCKUSER = 8;

        /// <summary>
        /// LKETMOUT serves both as the PCBWLKTM value meaning "wait forever" and as the user return
        /// code for a timed-out wait. LKEOTHER covers other failures.
        /// </summary>
        public const int LKETMOUT = ((int)-1);
        public const int LKEOTHER = ((int)-2);

        private DynamicLock() { }

        //
        // INIT THE DYNAMIC SYNCHRONIZATION OBJECTS
        //
        internal static ArrayList InitializeDynamicLock()
        {
            // Synchronized so that Add and Remove calls from different threads do not corrupt the
            // list.
            return System.Collections.ArrayList.Synchronized(new ArrayList());
        }
        //
        // STOP THE DYNAMIC SYNCHRONIZATION OBJECTS
        //
        internal static void TerminateDynamicLock(PCB zapcb)
        {
            // Closes every remaining Mutex and empties the list. It assumes the list holds only
            // Mutex objects, and no other thread may create or destroy entries while the
            // enumeration runs, since a changed list invalidates the enumerator.
            ArrayList dynSync = zapcb.PCBWDSYC;
            IEnumerator wEnu = dynSync.GetEnumerator();
            while (wEnu.MoveNext())
            {
                ((Mutex)wEnu.Current).Close();
            }
            dynSync.Clear();
            return;
        }

        /// <summary>
        /// zamutex is set by DLKCREATE and passed back in for the other codes. The method returns 0
        /// whenever it returns, because every failure goes to Abend.
        /// </summary>
        public static int JMP1DSYC(PCB zapcb, int zacode, ref object zamutex)
        {
            ArrayList syncList;
            Mutex wMutex;
            bool Do;
            bool result;
            string zemsg;
            syncList = zapcb.PCBWDSYC;
            Do = true;
            switch (zacode)
            {
                case DLKCREATE:
                    try
                    {
                        // initiallyOwned is false, so the creating thread does not hold the new
                        // mutex; one is created even when Monitor mode will be used.
                        wMutex = new System.Threading.Mutex(false);
                        syncList.Add(wMutex);
                        zamutex = wMutex;
                    }
                    catch (Exception exp1)
                    {
                        zemsg = COBOLMessage.JMP1MESS(zapcb, 34, 0, exp1, new string[] { exp1.Message });
                        Abend.JMP1ABND(zapcb, 34, zemsg, exp1);
                    }

                    break;
                case DLKLOCK:
                    // In Monitor mode Monitor.Enter blocks with no timeout, so PCBWLKTM does not
                    // apply.
                    if (0 == zapcb.PCBWSSYCOF)
                    {
                        result = false;
                        try
                        {
                            // The lockTaken form reports through result whether the lock was
                            // actually acquired, and false is treated as a failure.
                            System.Threading.Monitor.Enter(zamutex, ref result);
                        }
                        catch (Exception exp3)
                        {
                            zemsg = COBOLMessage.JMP1MESS(zapcb, 34, 0, exp3, new string[] { exp3.Message });
                            Abend.JMP1ABND(zapcb, 34, zemsg, exp3);
                        }
                        if (!result)
                        {
                            zemsg = COBOLMessage.JMP1MESS(zapcb, 34, 0, null, new string[] { "MONITOR LOCK FAILED" });
                            Abend.JMP1ABND(zapcb, 34, zemsg);
                        }
                        break;
                    }
                    Do = true;
                    try
                    {
                        // WaitOne returns false when the timeout in milliseconds elapses, which
                        // abends with "TIMEOUT". Exceptions from the wait, such as an abandoned
                        // mutex, abend with their own message.
                        if (zapcb.PCBWLKTM != LKETMOUT)
                        {
                            Do = ((Mutex)zamutex).WaitOne(zapcb.PCBWLKTM, false);
                        }
                        else
                        {
                            ((Mutex)zamutex).WaitOne();
                        }
                    }
                    catch (Exception exp2)
                    {
                        zemsg = COBOLMessage.JMP1MESS(zapcb, 34, 0, exp2, new string[] { exp2.Message });
                        Abend.JMP1ABND(zapcb, 34, zemsg, exp2);
                    }
                    if (!Do)
                    {
                        zemsg = COBOLMessage.JMP1MESS(zapcb, 34, 0, null, new string[] { "TIMEOUT" });
                        Abend.JMP1ABND(zapcb, 34, zemsg);
                    }
                    break;

                case DLKUNLOCK:
                    // The unlock must use the same mode as the lock and run on the owning thread;
                    // Monitor.Exit and ReleaseMutex both throw otherwise, and that throw abends
                    // here.
                    if (0 == zapcb.PCBWSSYCOF)
                    {
                        try
                        {
                            System.Threading.Monitor.Exit(zamutex);
                        }
                        catch (Exception exp4)
                        {
                            zemsg = COBOLMessage.JMP1MESS(zapcb, 34, 0, exp4, new string[] { exp4.Message });
                            Abend.JMP1ABND(zapcb, 34, zemsg, exp4);
                        }
                    }
                    else
                    {
                        try
                        {
                            ((Mutex)zamutex).ReleaseMutex();
                        }
                        catch (Exception exp5)
                        {
                            zemsg = COBOLMessage.JMP1MESS(zapcb, 34, 0, exp5, new string[] { exp5.Message });
                            Abend.JMP1ABND(zapcb, 34, zemsg, exp5);
                        }
                    }

                    break;
                case DLKDESTROY:
                    // Close runs before Remove, so if Close throws the mutex stays in the list.
                    // Remove of an object that is not in the list does nothing.
                    try
                    {
                        ((Mutex)zamutex).Close();
                        syncList.Remove(zamutex);
                    }
                    catch (Exception exp6)
                    {
                        zemsg = COBOLMessage.JMP1MESS(zapcb, 34, 0, exp6, new string[] { exp6.Message });
                        Abend.JMP1ABND(zapcb, 34, zemsg, exp6);
                    }
                    break;
                default:
                    Abend.JMP1ABND(zapcb, 9999, null);
                    break;
            }
            return 0;
        }
        //
        // USER
        //
        internal static int JMP1DSYC(PCB zapcb, int zacode, ref object zamutex, out Exception zaexception)
        {
            bool Do;

            // This overload never abends on a failed operation; it returns 0, LKETMOUT or LKEOTHER
            // and puts any exception in zaexception, and only an unknown code still abends.
            zaexception = null;
            //
            ArrayList syncList = zapcb.PCBWDSYC;
            switch (zacode)
            {
                case DLKCREATEUSER:
                    try
                    {
                        // Same creation as DLKCREATE, but a failure returns LKEOTHER with the
                        // exception.
                        Mutex wMutex = new System.Threading.Mutex(false);
                        syncList.Add(wMutex);
                        zamutex = wMutex;
                    }
                    catch (Exception exp1)
                    {
                        zaexception = exp1;
                        return LKEOTHER;
                    }

                    break;
                case DLKLOCKUSER:
                    if (0 == zapcb.PCBWSSYCOF)
                    {
                        bool result = false;
                        try
                        {
                            System.Threading.Monitor.Enter(zamutex, ref result);
                        }
                        catch (Exception exp3)
                        {
                            zaexception = exp3;
                            return LKETMOUT;
                        }
                        // Monitor did not take the lock and threw nothing, so the exception is
                        // left null.
                        if (!result)
                        {
                            zaexception = null;
                            return LKEOTHER;
                        }
                        break;
                    }
                    Do = true;
                    try
                    {
                        // Timeout handling matches the public overload: LKETMOUT in PCBWLKTM means
                        // an untimed wait.
                        if (zapcb.PCBWLKTM != LKETMOUT)
                        {
                            Do = ((Mutex)zamutex).WaitOne(zapcb.PCBWLKTM, false);
                        }
                        else
                        {
                            ((Mutex)zamutex).WaitOne();
                        }
                    }
                    catch (Exception exp2)
                    {
                        zaexception = exp2;
                        return LKEOTHER;
                    }
                    // A timed-out wait returns LKETMOUT with a null exception, so callers can tell
                    // it from failures that carry an exception.
                    if (!Do)
                    {
                        zaexception = null;
                        return LKETMOUT;
                    }
                    break;

                case DLKUNLOCKUSER:
                    // As in the public overload, the unlock mode must match the lock mode.
                    if (0 == zapcb.PCBWSSYCOF)
                    {
                        try
                        {
                            System.Threading.Monitor.Exit(zamutex);
                        }
                        catch (Exception exp4)
                        {
                            zaexception = exp4;
                            return LKEOTHER;
                        }
                    }
                    else
                    {
                        try
                        {
                            ((Mutex)zamutex).ReleaseMutex();
                        }
                        catch (Exception exp5)
                        {
                            zaexception = exp5;
                            return LKEOTHER;
                        }
                    }

                    break;
                case DLKDESTROYUSER:
                    // Closes and unlists the mutex; a failure returns LKEOTHER and leaves it in
                    // PCBWDSYC.
                    try
                    {
                        ((Mutex)zamutex).Close();
                        syncList.Remove(zamutex);
                    }
                    catch (Exception exp1)
                    {
                        zaexception = exp1;
                        return LKEOTHER;
                    }
                    break;
                default:
                    // Codes outside the four USER values still abend with 9999 instead of
                    // returning an error code.
                    Abend.JMP1ABND(zapcb, 9999, null);
                    break;
            }
            return 0;
        }
    }
    //
}
