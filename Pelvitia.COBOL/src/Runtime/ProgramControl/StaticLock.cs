using System.Threading;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    /// <summary>
    /// Holds numbered system locks and the request codes for them; only static members, one lock
    /// object per index in the PCB array.
    /// </summary>
    public sealed class StaticLock
    {
        #region Constants

        //    Name             | Value | Description
        //  -------------------|-------|---------------------------
        public  const int SLKLOCK =      1; // External lock request code
        public  const int SLKLOCKUSER =  2; // User Lock request
        public  const int SLKUNLOCK =    3; // External unlock request code
        public  const int SLKUNLOCKUSER =4; // User Unlock request
        public  const int SLKDESTROY =   5; // Destroy request code - disposal of resources
        public  const int SYSYNLOK =     SLKLOCKUSER;   // Lock request code of the form taking the exception, same as SLKLOCKUSER
        public  const int SYSYNFRE =     SLKUNLOCKUSER; // Unlock request code of that form, same as SLKUNLOCKUSER
        /// <summary>
        /// Returned by the user lock paths instead of an abend; on the monitor path it is also
        /// returned when Monitor.Enter throws.
        /// </summary>
        public  const int LKETMOUT =     -1; // Timeout error code - only for User lock request
        public  const int LKEOTHER =     -2; // Error code - only for User lock and unlock request
        /// <summary>
        /// Lock indexes 0 to 70; the array built below has 71 slots (0 to 70), one for each
        /// index.
        /// </summary>
        public  const int LKY0000     =0;
		public  const int LKY0001    =1;
        public  const int LKY0002    =2;
        public  const int LKY0003    =3;
        public  const int LKY0004    =4;
        public  const int LKY0005    =5;
        public  const int LKY0006    =6;
        public  const int LKY0007    =7;
        public  const int LKY0008    =8;
        public  const int LKY0009    =9;
        public  const int LKY0010   =10;
        public  const int LKY0011   =11;
        public  const int LKY0012   =12;
        public  const int LKY0013   =13;
        public  const int LKY0014   =14;
        public  const int LKY0015   =15;
        public  const int LKY0016   =16;
        public  const int LKY0017   =17;
        public  const int LKY0018   =18;
        public  const int LKY0019   =19;
        public  const int LKY0020   =20;
        public  const int LKY0021   =21;
        public  const int LKY0022   =22;
        public  const int LKY0023   =23;
        public  const int LKY0024   =24;
        public  const int LKY0025   =25;
        public  const int LKY0026   =26;
        public  const int LKY0027   =27;
        public  const int LKY0028   =28;
        public  const int LKY0029   =29;
        public  const int LKY0030   =30;
        public  const int LKY0031   =31;
        public  const int LKY0032   =32;
        public  const int LKY0033   =33;
        public  const int LKY0034   =34;
        public  const int LKY0035   =35;
        public  const int LKY0036   =36;
        public  const int LKY0037   =37;
        public  const int LKY0038   =38;
        public  const int LKY0039   =39;
        public  const int LKY0040   =40;
        public  const int LKY0041   =41;
        public  const int LKY0042   =42;
        public  const int LKY0043   =43;
        public  const int LKY0044   =44;
		internal const int LKY0045   =45;
		internal const int LKY0046   =46;
		internal const int LKY0047   =47;
		internal const int LKY0048   =48;
		public   const int LKY0049   =49;
		internal const int LKY0050   =50;
		public   const int LKY0051   =51;
		public   const int LKY0052   =52;
		internal const int LKY0053   =53;
		internal const int LKY0054   =54;
		internal const int LKY0055   =55;
		internal const int LKY0056   =56;
		internal const int LKY0057   =57;
		internal const int LKY0058   =58;
		internal const int LKY0059   =59;
		internal const int LKY0060   =60;
		internal const int LKY0061   =61;
		public   const int LKY0062   =62;
		internal const int LKY0063   =63;
		internal const int LKY0064   =64;
		internal const int LKY0065   =65;
		internal const int LKY0066   =66;
		internal const int LKY0067   =67;
		internal const int LKY0068   =68;
		internal const int LKY0069   =69;
		internal const int LKY0070   =70;
		private  const int zgmaxkey  =70;
        #endregion Constants

        // This class shall not be instantiated
        private StaticLock() { }

        /// <summary>
        /// Builds the 71 mutexes for PCBWSSYC; none is owned at creation, so the first WaitOne on
        /// any index succeeds at once.
        /// </summary>
        internal static System.Threading.Mutex[] InitializeStaticLock()
        {
            System.Threading.Mutex[] SSYC = new System.Threading.Mutex [zgmaxkey + 1]; // array of Mutex for lock
            for (int i=0; i <= zgmaxkey; i++)
            {
                SSYC[i] = new System.Threading.Mutex(initiallyOwned: false);
            }
            return SSYC;
        }

        ///<summary>
        ///Serialized System Controlling (External)
        ///</summary>
        public static int JMP1SSYC (PCB zapcbref, int zacode, int zaindex)
        {
            // A zero PCBWSSYCOF selects Monitor locking on the array elements; any other value
            // selects Mutex WaitOne/ReleaseMutex on the same elements.
            if (zapcbref.PCBWSSYCOF == 0)       // Option System-Monitor-Lockserialize-OFF
            {
               // Only SLKLOCK and SLKUNLOCK are accepted here; SLKDESTROY reaches the default
               // branch and abends with 9999.
               return JMP1SSYC_SYS_Monitor(zapcbref, zacode, zaindex);
            }
            else
            {
               return JMP1SSYC_SYS_Mutex(zapcbref, zacode, zaindex);
            } // End if PCBWSSYCOF == 0
        } // End JMP1SSYC with 3 parameters

        ///<summary>
        ///Serialized System Controlling
        ///AC:  Access   Lock Monitor   class
        ///ZAPCBREF  PCB Pointer
        ///ZACODE    System Lock LOCK/LOCKUSER/UNLOCK/UNLOCKUSER/DESTROY indicator
        ///ZAINDEX   Index into Lock array lock control array
        ///</summary>
        internal static int JMP1SSYC_SYS_Monitor(PCB zapcbref, int zacode, int zaindex)
        {
            switch(zacode)
            {
                // Monitor.Enter sets _gotLock only once the monitor is held, so a false value
                // after the call means the lock was not taken.
                case StaticLock.SLKLOCK:  // access lock monitor class
                {
                    bool _gotLock = false;
                    try
                    {
                        // Monitor locks are reentrant and tied to the entering thread, so
                        // SLKUNLOCK must come from that same thread.
                        System.Threading.Monitor.Enter(zapcbref.PCBWSSYC[zaindex], ref _gotLock);
                    }
                    catch(System.Exception _lksysmonex)   // exception occured --> abend
                    {
                        string _zamsgtext = COBOLMessage.JMP1MESS(zapcbref, 34, 0, _lksysmonex, new string[] { _lksysmonex.Message });
                        Abend.JMP1ABND(zapcbref, 34, _zamsgtext, _lksysmonex);
                    }
                    if (!_gotLock)
                    {
                        string _zamsgtext = COBOLMessage.JMP1MESS(zapcbref, 34, 0, null, new string[] { "LOCK FAILED" });
                        Abend.JMP1ABND(zapcbref,34,_zamsgtext);
                    }
                    break;
                }
                case StaticLock.SLKUNLOCK:// release lock monitor class
                {
                    try
                    {
                        // Exit by a thread that does not hold the monitor throws
                        // SynchronizationLockException, which is turned into abend 34 below.
                        System.Threading.Monitor.Exit(zapcbref.PCBWSSYC[zaindex]);
                    }
                    catch(System.Exception unlksysmonex)  // exception occured --> abend
                    {
                        string _zamsgtext = COBOLMessage.JMP1MESS(zapcbref, 34, 0, unlksysmonex, new string[] { unlksysmonex.Message });
					    Abend.JMP1ABND(zapcbref, 34, _zamsgtext, unlksysmonex);
                    }
                    break;
                }
                default: // other codes are invalid for this function
                {
                    Abend.JMP1ABND(zapcbref, 9999, null);
                    break;
                }
            } //End switch zacode
                   
            // Always 0 for this path; every failure ends in an abend instead of a return code.
            return 0;
        } // End JMP1SSYC_SYS_Monitor

        ///<summary>
        ///Serialized System Controlling
        ///Access     Mutex   class
        ///ZAPCBREF    PCB Pointer
        ///ZACODE      System Lock LOCK/LOCKUSER/UNLOCK/UNLOCKUSER/DESTROY indicator
        ///ZAINDEX     Index into Lock array lock control array
        ///</summary>
        internal static int JMP1SSYC_SYS_Mutex(PCB zapcbref, int zacode, int zaindex)
        {
            switch(zacode)
            {
                case StaticLock.SLKLOCK: // access mutex class
                {
                    // Starts as true because the untimed WaitOne gives no result and only returns
                    // once the mutex is held.
                    bool _zlockaquired = true; //if timeout not configured, then there is always a lock
                    try
                    {
                        // PCBWLKTM is a timeout in milliseconds; -1 means wait with no limit, and
                        // 0 tests the mutex without waiting.
                        if (zapcbref.PCBWLKTM != -1) // Timeout value configured
                        {
                             // WaitOne returns false on timeout; a mutex left by a thread that
                             // ended while holding it raises AbandonedMutexException, which abends
                             // here.
                             _zlockaquired = zapcbref.PCBWSSYC[zaindex].WaitOne(zapcbref.PCBWLKTM, false);
                        }
                        else
                        { 
                            zapcbref.PCBWSSYC[zaindex].WaitOne();
                        }
                    }
                    catch(System.Exception _lksysmonex)  // exception occured --> abend
                    {
	                    string _zamsgtext = COBOLMessage.JMP1MESS(zapcbref, 34, 0, _lksysmonex, new string[] { _lksysmonex.Message });
					    Abend.JMP1ABND(zapcbref, 34, _zamsgtext, _lksysmonex);
					}
                    if (!_zlockaquired)  // Timeout
                    {
                        string _zamsgtext = COBOLMessage.JMP1MESS(zapcbref, 34, 0, null, new string[] { "TIMEOUT" });
					    Abend.JMP1ABND(zapcbref, 34, _zamsgtext);
                    }
                    break;
                }
                case StaticLock.SLKUNLOCK: // release mutex class
                {
                    try
                    {
                        // ReleaseMutex throws ApplicationException when the calling thread does
                        // not own the mutex, so lock and unlock must run on one thread.
                        zapcbref.PCBWSSYC[zaindex].ReleaseMutex();
                    }
                    catch(System.Exception unlksysmonex)
                    {
                        string _zamsgtext = COBOLMessage.JMP1MESS(zapcbref, 34, 0, unlksysmonex, new string[] { unlksysmonex.Message });
					    Abend.JMP1ABND(zapcbref, 34, _zamsgtext, unlksysmonex);
                    }
                    break;
                }
                case StaticLock.SLKDESTROY:// destroy mutex class
                {
                    // Closes all mutexes and sets them to null; after this any lock request on
                    // this PCB fails with a NullReferenceException.
                    for (int _i = 0; _i<zapcbref.PCBWSSYC.Length; _i++)
                    {
                        zapcbref.PCBWSSYC[_i].Close();
                        zapcbref.PCBWSSYC[_i]=null;
                    }
                    break;
                }
                default: // other codes are invalid for this function
                {
                    Abend.JMP1ABND(zapcbref, 9999, null);
                    break;
                }
            } //End switch zacode

            return 0;
        } // End JMP1SSYC_SYS_Mutex

        ///<summary>
        ///Serialized System Controlling (User Request)
        ///</summary>
        public static int JMP1SSYC(PCB zapcbref, int zacode, int zaindex, out System.Exception zaexception)
        {
            // The out value must be set before the early returns; each callee clears it again.
            zaexception = null; //initialize
            if (zapcbref.PCBWSSYCOF == 0)       // Option System-Monitor-Locserialize-OFF
            {
               return JMP1SSYC_USER_Monitor(zapcbref, zacode, zaindex, out zaexception);
            }
            else
            {
               return JMP1SSYC_USER_Mutex(zapcbref, zacode, zaindex, out zaexception);
            }// End if PCBWSSYCOF == 0
        } // End JMP1SSYC

        ///<summary>
        ///Serialized System Controlling
        ///Access   Lock Monitor class
        ///ZAPCBREF    PCB Pointer
        ///ZACODE      System Lock LOCK/LOCKUSER/UNLOCK/UNLOCKUSER/DESTROY indicator
        ///ZAINDEX     Index into Lock array lock control array
        ///</summary>
        internal static int JMP1SSYC_USER_Monitor(PCB zapcbref, int zacode, int zaindex, out System.Exception zaexception)
        {
            zaexception = null; //initialize
            switch(zacode)
            {
                // Errors come back as codes: 0 on success, and LKETMOUT or LKEOTHER with the
                // exception set in zaexception where there is one.
                case StaticLock.SLKLOCKUSER: // access Lock Monitor class
                {
                    bool _gotLock = false;
                    try
                    {
                        System.Threading.Monitor.Enter(zapcbref.PCBWSSYC[zaindex], ref _gotLock);
                    }
                    catch(System.Exception _ulocksysmonex)
                    {
                        // A Monitor.Enter exception returns the timeout code LKETMOUT even though
                        // the monitor path has no timeout.
                        zaexception = _ulocksysmonex; //set the exception
                        return StaticLock.LKETMOUT;
                    }
                    // Reached without an exception only when Enter did not take the lock; no
                    // exception is reported.
                    if (!_gotLock)
                    {  //  UserLock failed
                       zaexception = null;
                       return StaticLock.LKEOTHER;
                    }
                    break;
                }

                case StaticLock.SLKUNLOCKUSER: // Release Lock monitor class
                {
                    try
                    {
                        System.Threading.Monitor.Exit(zapcbref.PCBWSSYC[zaindex]);
                    }
                    catch(System.Exception _uunlocksysmonex)
                    {
                        zaexception = _uunlocksysmonex; //set the exception
                        return StaticLock.LKEOTHER;
                    }
                    break;
                }
                default: // other codes are invalid for this function
                {
                    // Invalid codes, including the system SLKLOCK and SLKUNLOCK codes, still abend
                    // instead of returning an error code.
                    Abend.JMP1ABND(zapcbref, 9999, null);
                    break;
                }
            } //End switch _zacode
                   
            return 0;
        } // End JMP1SSYC_USER_Monitor

        ///<summary>
        ///Serialized System Controlling
        ///Access     Mutex class
        ///ZAPCBREF    PCB Pointer
        ///ZACODE      System Lock LOCK/LOCKUSER/UNLOCK/UNLOCKUSER/DESTROY indicator
        ///ZAINDEX     Index into Lock array lock control array
        ///</summary>
        internal static int JMP1SSYC_USER_Mutex(PCB zapcbref, int zacode, int zaindex, out System.Exception zaexception)
        {
            zaexception = null; //initialize
            switch(zacode)
            {
                case StaticLock.SLKLOCKUSER: // access mutex class
                {
                    // Same rule as the system path: the untimed wait only returns once it holds
                    // the mutex, so true is correct there.
                    bool _zulockaquired = true;
                    try
                    {
                        if (zapcbref.PCBWLKTM != -1) // Timeout value configued
                        {
                             _zulockaquired = zapcbref.PCBWSSYC[zaindex].WaitOne(zapcbref.PCBWLKTM , false) ; 
                        }
                        else
                        {
                            zapcbref.PCBWSSYC[zaindex].WaitOne(); 
                        }
                        // A timeout returns LKETMOUT with no exception; exceptions from WaitOne,
                        // such as an abandoned mutex, return LKEOTHER.
                        if (!_zulockaquired)  // Timeout
                        {
                            zaexception = null; //set the exception
                            return StaticLock.LKETMOUT;
                        }
                    }
                    catch(System.Exception _ulocksysmonex)
                    {
                        zaexception = _ulocksysmonex; //set the exception
                        return StaticLock.LKEOTHER;
                    }
                    break;
                }

                case StaticLock.SLKUNLOCKUSER: // release mutex class
                {
                    try
                    {
                        // Fails with LKEOTHER if this thread does not own the mutex, for example a
                        // second unlock.
                        zapcbref.PCBWSSYC[zaindex].ReleaseMutex();
                    }
                    catch(System.Exception _uunlocksysmonex)
                    {
                        zaexception = _uunlocksysmonex; //set the exception
                        return StaticLock.LKEOTHER;
                    }
                    break;
                }
                default: // other codes are invalid for this function
                {
                    Abend.JMP1ABND(zapcbref, 9999, null);
                    break;
                }
            } //End switch _zacode

            return 0;
        } // End JMP1SSYC_USER_Mutex
    } // End class StaticLock

    /// <summary>
    /// System lock request codes of JMP1SSYC, by purpose.
    /// </summary>
    public enum StaticLockRequestType
    {
        Write = StaticLock.SLKLOCK,
        Release = StaticLock.SLKUNLOCK
    }

    /// <summary>
    /// Lock indexes of JMP1SSYC, by what they guard; ExtendedData guards the process-wide EXTERNAL
    /// data table.
    /// </summary>
    public enum StaticLockProcessId
    {
        ExtendedData = StaticLock.LKY0045
    }
}
