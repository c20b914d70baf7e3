using System;
using System.Reflection;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    /// <summary>
    /// This class is responsible for actually loading (or getting a reference
    /// to an already loaded) assembly
    /// </summary>
    public sealed class GetAssembly
    {
        private const int ZCAbend = 0;
        private const int ZCReturn = 1;
        private const string ZCError = "NOT-INSTALLED";

        /// <summary>
        /// Handles a JMP_ASM_LOAD_R night's action
        /// </summary>
        /// <param name="zapcb">PCB Block</param>
        /// <param name="zaasmname">Runtime assembly name to load</param>
        /// <param name="zaasm">Resulting Assembly object</param>
        /// <param name="zaexcp">Exception to // to retrieve as a result</param>
        /// <returns>O-fer success; not-O-fer error = messg num from COBOLMessages</returns>
        public static int JMP1ASMLOADR(PCB zapcb, string zaasmname,
            out Assembly zaasm, out Exception zaexcp)
        {
            int zcode;
            // ZCReturn makes failures come back as -1 with the exception in zaexcp instead of
            // ending the run.
            zcode = ZCReturn;
            return yasmload(zapcb, zaasmname, out zaasm, zcode, out zaexcp);
        } // JMP1ASMLOADR(unit)

        /// <summary>
        /// Handles a JMP_ASM_LOAD night's action
        /// </summary>
        /// <param name="zapcb">PCB Block</param>
        /// <param name="zaasmname">Runtime assembly name to load</param>
        /// <param name="zaasm">Resulting Assembly object</param>
        public static void JMP1ASMLOAD(PCB zapcb, string zaasmname,
            out Assembly zaasm)
        {
            int zcode;
            // ZCAbend means a failed load ends the run inside yasmload. Any code after this call
            // runs only when zaasm is non-null.
            zcode = ZCAbend;
            _ = yasmload(zapcb, zaasmname, out zaasm, zcode, out _);
            return;
        } // JMP1ASMLOAD (unit)

        //--------------------
        // y-function portion
        //--------------------

        /// <summary>y-Function to load in an assembly, which calls the
        /// getasmobj to actually get the assembly object reference</summary>
        /// <param name="zapcb">PCB Block</param>
        /// <param name="zaasmname">Runtime assembly name to load</param>
        /// <param name="zaasm">Resulting Assembly object</param>
        /// <param name="zacode">Code for error handling: abend or return</param>
        /// <param name="zaexcp">Exception to // to retrieve as a result</param>
        /// <returns>O-fer success; not-O-fer: message num from COBOLMessages</returns>
        private static int yasmload(PCB zapcb, string zaasmname, out Assembly zaasm,
            int zacode, out Exception zaexcp)
        {
            int zamsgn;
            zamsgn = 0;
            //-----v-----
            zaasm = null;
            zaexcp = null;
            //===============================================
            //  For +PRF, use the PCB. For CLR, use RCB.
            // The PCB has the compiler options.
            //===============================================
            if (zapcb.PCBBSQLCLR)
            {
                // The CLR path reads and fills this cache without taking the lock.
                if (zapcb.PCBWASMM.ContainsKey(zaasmname))
                {
                    zaasm = zapcb.PCBWASMM[zaasmname];
                    // A key present with a null value stops the run with code 9999. Failed loads
                    // are never stored, since the add below is guarded by a null check.
                    if (zaasm == null)
                    {
                        Abend.JMP1ABND(zapcb, 9999, null);
                    }
                }
                else
                {
                    // This CLR branch never adds the loaded assembly to PCBWASMM, so each call on
                    // this path loads again; the RCB variant below does add to its cache.
                    zamsgn = ygetasmobj(zapcb, zaasmname, out zaasm, zacode, out zaexcp);
                }
            } // if BSQLCLR
            else
            {
                // In the non-CLR path the shared PCB cache is read and written only between lock
                // call 1 and lock call 3 on resource 53. The check-then-add must stay inside the
                // lock so that two callers cannot both miss and both Add, which would throw on the
                // duplicate key.
                StaticLock.JMP1SSYC(zapcb, 1, 53);
                try
                {
                    if (zapcb.PCBWASMM.ContainsKey(zaasmname))
                    {
                        zaasm = zapcb.PCBWASMM[zaasmname];
                        if (zaasm == null)
                        {
                            Abend.JMP1ABND(zapcb, 9999, null);
                        }
                    }
                    else
                    {
                        zamsgn = ygetasmobj(zapcb, zaasmname, out zaasm, zacode, out zaexcp);
                        // Only successful loads are cached. A failed name is tried again on the
                        // next call, and a returned error leaves no entry behind.
                        if (zaasm != null)
                        {
                            zapcb.PCBWASMM.Add(zaasmname, zaasm);
                        }
                    } // set in cache
                }
                finally
                {
                    // The release is in finally so that a throw from the load, the cache add or an
                    // abend inside the try still releases resource 53.
                    StaticLock.JMP1SSYC(zapcb, 3, 53);
                } // tryfinally
            } // not CLR

            return zamsgn;
        } // yasmload

        //===============================================================
        // CLR section  - copy of the above GetAssembly, but for the RCB
        //===============================================================

        /// <summary>
        /// Handles a JMP_ASM_LOAD_R night's action
        /// </summary>
        /// <param name="zarcb">RCB Block</param> 
        /// <param name="zaasmname">Runtime assembly name to load</param>
        /// <param name="zaasm">Resulting Assembly object</param>
        /// <param name="zaexcp">Exception to // to retrieve as a result</param>
        /// <returns>O-fer success; not-O-fer: message num from COBOLMessages</returns>
        public static int JMP1ASMLOADR(RCB zarcb, string zaasmname,
            out Assembly zaasm, out Exception zaexcp)
        {
            int zcode;
            zcode = ZCReturn;
            return yasmload(zarcb, zaasmname, out zaasm, zcode, out zaexcp);
        } // JMP1ASMLOADR(unit) //

        /// <summary>
        /// Handles a JMP_ASM_LOAD_R night's action
        /// </summary>
        /// <param name="zarcb">RCB Block</param>
        /// <param name="zaasmname">Runtime assembly name to load</param>
        /// <param name="zaasm">Resulting Assembly object</param>
        public static void JMP1ASMLOAD(RCB zarcb, string zaasmname,
            out Assembly zaasm)
        {
            int zcode;
            zcode = ZCAbend;
            _ = yasmload(zarcb, zaasmname, out zaasm, zcode, out _);
            return;
        } // JMP1ASMLOAD (unit)//

        //--------------------
        // y-function portion
        //--------------------

        /// <summary>y-Function to load in an assembly, which calls the
        /// getasmobj to actually get the assembly object reference</summary>
        /// <param name="zarcb">RCB Block</param>
        /// <param name="zaasmname">Runtime assembly name to load</param>
        /// <param name="zaasm">Resulting Assembly object</param>
        /// <param name="zacode">Code for error handling: abend or return</param>
        /// <param name="zaexcp">Exception to // to retrieve as a result</param>
        /// <returns>O-fer success; not-O-fer: message num from COBOLMessages</returns>
        private static int yasmload(RCB zarcb, string zaasmname, out Assembly zaasm,
            int zacode, out Exception zaexcp)
        {
            int zamsgn;
            zamsgn = 0;
            //-----v-----
            zaasm = null;
            zaexcp = null;
            //===============================================
            //  For +PRF, use the PCB. For CLR, use RCB.
            // The PCB has the compiler options.
            //===============================================
            PCB zapcb;
            // The RCB variant takes its options and its non-CLR cache from the PCB that RCBWPCBA
            // refers to. In CLR mode it uses the RCB's own RCBWASMM cache, unlocked, so in that
            // mode each RCB keeps separate entries.
            zapcb = zarcb.RCBWPCBA;
            if (zapcb.PCBBSQLCLR)
            {
                if (zarcb.RCBWASMM.ContainsKey(zaasmname))
                {
                    zaasm = zarcb.RCBWASMM[zaasmname];
                    if (zaasm == null)
                    {
                        Abend.JMP1ABND(zarcb, 9999, null);
                    }
                }
                else
                {
                    // Loading still goes through the PCB, so messages and abends from a failed
                    // load are raised against the PCB and not the RCB.
                    zamsgn = ygetasmobj(zapcb, zaasmname, out zaasm, zacode, out zaexcp);

                    if (zaasm != null)
                    {
                        zarcb.RCBWASMM.Add(zaasmname, zaasm);
                    }
                }
            } // if BSQLCLR
            else
            {
                // The lock and the shared cache here are the PCB's, the same ones the PCB overload
                // uses, so both overloads share entries for the same PCB.
                StaticLock.JMP1SSYC(zapcb, 1, 53);
                try
                {
                    if (zapcb.PCBWASMM.ContainsKey(zaasmname))
                    {
                        zaasm = zapcb.PCBWASMM[zaasmname];
                        if (zaasm == null)
                        {
                            Abend.JMP1ABND(zarcb, 9999, null);
                        }
                    }
                    else
                    {
                        zamsgn = ygetasmobj(zapcb, zaasmname, out zaasm, zacode, out zaexcp);
                        if (zaasm != null)
                        {
                            zapcb.PCBWASMM.Add(zaasmname, zaasm);
                        }
                    } // set in cache
                }
                finally
                {
                    StaticLock.JMP1SSYC(zapcb, 3, 53);
                } // tryfinally
            } // not CLR

            return zamsgn;
        } //yasmload

        /// <summary>
        /// y-function which actually gets an assembly reference; if fails... returns
        /// failure or abends depending on the zacode.
        /// </summary>
        /// <param name="zapcb">PCB Block</param>
        /// <param name="zaasmname">Runtime assembly name to load</param>
        /// <param name="zaasm">Resulting Assembly object</param>
        /// <param name="zacode">Code for error handling: abend or return</param>
        /// <param name="zaexcp">Exception on an assembly load; normally will
        /// be null except for zacode=1 (error handling)</param>
        /// <returns>O-fer success; not-O-fer: message num from COBOLMessages</returns>
        internal static int ygetasmobj(PCB zapcb, string zaasmname, out Assembly zaasm,
            int zacode, out Exception zaexcp)
        {
            //---------
            //   Data
            //---------
            int zamsgn;
            zamsgn = 0;
            string zamsgt;
            zamsgt = ZCError;
            string zaopcode;
            zaopcode = ZCError;
            string zalocn;
            //----v------
            zaasm = null;
            zaexcp = null;

            // The file permission demand is made only when PCBBSQLCLR is false. The CLR path skips
            // it and goes straight to the load.
            if (!zapcb.PCBBSQLCLR) // if no CLR
            {
                // Ask the .Net Framework to check for security permissions so that we are better notified of
                // a problem; otherwise assembly.Load can fail sometimes in environments where file security
                // settings do not allow assembly files to be loaded.
                System.Security.Permissions.FileIOPermission unrestrictedFileIOPermission =
                    new(System.Security.Permissions.PermissionState.Unrestricted);
                unrestrictedFileIOPermission.Demand();
            }

            AssemblyName zaassemblyname = Assembly.GetExecutingAssembly().GetName();
            Version zaruntimever = zaassemblyname.Version;
            Exception zaException = null;
            zaasm = null;

            // The revision part of the version is not used for the runtime assembly.
            zaassemblyname.Version = new Version(zaruntimever.Major, zaruntimever.Minor, zaruntimever.Build, 0);

            // Depending on the hosting envionmenet, we may need to set the ProcessorArchitecture.
            zaassemblyname.ProcessorArchitecture = ProcessorArchitecture.None;

            // The load name is the executing assembly's simple name plus ".Runtime." plus the
            // requested name. If the executing assembly is named X and zaasmname is "Sort", the
            // name loaded is "X.Runtime.Sort".
            System.Text.StringBuilder zaruntimename = new(zaassemblyname.Name + ".Runtime.");
            _ = zaruntimename.Append(zaasmname);
            zaassemblyname.Name = zaruntimename.ToString(); // name of assembly to load

            zalocn = zaruntimename.ToString(); // location of "assembly.load"

            // Load assembly to cache here ...
            try
            {
                // Any exception from the load is caught and kept rather than thrown. Failure is
                // detected below only by zaasm still being null, so the exception travels with the
                // failure instead of escaping.
                zaasm = Assembly.Load(zaassemblyname);
            }
            catch (Exception zae)
            {
                zaException = zae;
            } // try..catch

            // On failure, ZCAbend stops the run with message 97, passing the caught exception and
            // the runtime name as the location. Any other code returns -1 and hands the exception
            // back through zaexcp. Either way zaasm stays null.
            if (zaasm == null)
            {
                if (zacode == ZCAbend)
                {
                    // AssemblyLoad Failure Not Installed
                    zamsgn = 97;  // Message number for this run-time issue....
                    zalocn = zaruntimename.ToString();
                    zamsgt = COBOLMessage.JMP1MESS(zapcb, zamsgn,
                                               0x80000000u,
                                               zaException, new string[] { zaopcode, zalocn });
                    Abend.JMP1ABND(zapcb, zamsgn, zamsgt);
                }
                else
                { // Handle error returned to caller...
                    zaexcp = zaException;
                    // The return path gives -1, not message number 97, so callers of the returning
                    // entry points see either 0 or -1 from this method.
                    zamsgn = -1;
                } // if error abend/else
            } // if zaasm ok


            return zamsgn;
        } // ygetasmobj

        /// <summary>
        /// Handles a JMP_CREATE_OBJ_R night's action
        /// </summary>
        /// <param name="zapcb">PCB Block</param>
        /// <param name="zaasm">Assembly reference to create object of</param>
        /// <param name="zafullname">Fully-qualified name of class in the assembly 
        /// to // object instantiation of</param>
        /// <param name="zaasmobj">Created resulting object instance</param>
        /// <param name="zaexcp">Exception if constructor necessary failed</param>
        /// <returns>O-fer success; not-O-fer: message num from COBOLMessages</returns>
        public static int JMP1CREATEOBJR(PCB zapcb, Assembly zaasm, string zafullname,
            out Object zaasmobj, out Exception zaexcp)
        {
            int zcode;
            zcode = ZCReturn;
            zaexcp = null;
            return ycreateobj(zapcb, zaasm, zafullname, out zaasmobj, zcode, out zaexcp);
        } // JMP1CREATEOBJR (unit)

        /// <summary>
        /// Handles a JMP_CREATE_OBJ night's action
        /// </summary>
        /// <param name="zapcb">PCB Block</param>
        /// <param name="zaasm">Assembly reference to create object of</param>
        /// <param name="zafullname">Fully-qualified name of class in the assembly 
        /// to // object instantiation of</param>
        /// <param name="zaasmobj">Created resulting object instance</param>
        public static void JMP1CREATEOBJ(PCB zapcb, Assembly zaasm, string zafullname,
            out Object zaasmobj)
        {
            int zcode;
            zcode = ZCAbend;
            // The exception out value is never read, because under ZCAbend a failure does not
            // return normally.
            Exception zaexcp = null;

            _ = ycreateobj(zapcb, zaasm, zafullname,
                out zaasmobj, zcode, out zaexcp);
            return;
        } // JMP1CREATEOBJ(unit)

        //--------------------
        // y-function portion
        //--------------------

        /// <summary>
        /// y-function to do the actual create instance of an object
        /// </summary>
        /// <param name="zapcb">PCB Block</param>
        /// <param name="zaasm">Assembly reference to create object of</param>
        /// <param name="zafullname">Fully-qualified name of class in the assembly 
        /// to // object instantiation of</param>
        /// <param name="zaasmobj">Created resulting object instance</param>
        /// <param name="zacode">Code for error handling: abend or return</param>
        /// <param name="zaexcp">Exception on the create instance returned if
        /// code = 1 and no error handling desired</param>
        /// <returns>O-fer success; not-O-fer: message num from COBOLMessages</returns>
        public static int ycreateobj(PCB zapcb, Assembly zaasm, string zafullname,
            out Object zaasmobj, int zacode, out Exception zaexcp)
        {
            //---------
            //   Data
            //---------
            int zamsgn;
            zamsgn = 0;
            string zamsgt;
            zamsgt = ZCError;
            string zaopcode;
            zaopcode = ZCError;
            Exception zaexcpx;
            zaexcpx = null;
            //----v------
            zaasmobj = null;
            zaexcp = null; // return unless error

            //----------
            // Create an instance of a type (class).
            // Will suppress error message and return null
            //----------
            try
            {
                // Assembly.CreateInstance returns null when no type with this name is found, and
                // throws when the constructor fails. Both outcomes are handled below as a null
                // result, and the exception is kept only in the throwing case.
                zaasmobj = zaasm.CreateInstance(zafullname);  // no activation parm (3rd parm)
            }
            catch (Exception zae)
            {
                zaexcpx = zae;
            } // try..catch

            // The error uses message 97 with the type name as its second insert, the same number
            // used for a failed assembly load.
            if (zaasmobj == null)
            {
                if (zacode == ZCAbend)
                { // abend
                    zaopcode = ZCError;
                    zamsgn = 97;
                    zamsgt = COBOLMessage.JMP1MESS(zapcb, zamsgn,
                                               0x80000000u,
                                               zaexcpx, new string[] { zaopcode,
                                                   zafullname });
                    // With ZCAbend the run ends here, and zaasmobj stays null for any caller that
                    // expects control to come back.
                    Abend.JMP1ABND(zapcb, zamsgn,
                        zamsgt);
                }
                else
                { // Handle error returned to caller...
                    zaexcp = zaexcpx;
                    // The returning path yields -1 with zaexcp set to the caught exception. zaexcp
                    // is null when the type was simply not found, since no exception was thrown.
                    zamsgn = -1;
                } // if error abend/else
            } // if zaasmobj ok



            return zamsgn;
        } // ycreateobj

        /// <summary>
        /// Handles a JMP_CREATE_OBJ_R night's action
        /// </summary>
        /// <param name="zarcb">RCB BLock</param>
        /// <param name="zaasm">Assembly reference to create object of</param>
        /// <param name="zafullname">Fully-qualified name of class in the assembly 
        /// to // object instantiation of</param>
        /// <param name="zaasmobj">Created resulting object instance</param>
        /// <param name="zaexcp">Exception if constructor necessary failed</param>
        /// <returns>O-fer success; not-O-fer: message num from COBOLMessages</returns>
        public static int JMP1CREATEOBJR(RCB zarcb, Assembly zaasm, string zafullname,
            out Object zaasmobj, out Exception zaexcp)
        {
            int zcode;
            zcode = ZCReturn;
            zaexcp = null;
            return ycreateobj(zarcb, zaasm, zafullname, out zaasmobj, zcode, out zaexcp);
        } // JMP1CREATEOBJR (unit) //

        /// <summary>
        /// Handles a JMP_CREATE_OBJ night's action
        /// </summary>
        /// <param name="zarcb">RCB Block</param>
        /// <param name="zaasm">Assembly reference to create object of</param>
        /// <param name="zafullname">Fully-qualified name of class in the assembly 
        /// to // object instantiation of</param>
        /// <param name="zaasmobj">Created resulting object instance</param>
        public static void JMP1CREATEOBJ(RCB zarcb, Assembly zaasm, string zafullname,
            out Object zaasmobj)
        {
            int zcode;
            zcode = ZCAbend;
            _ = ycreateobj(zarcb, zaasm, zafullname, out zaasmobj, zcode, out _);
            return;
        } // JMP1CREATEOBJ(unit) //

        /// <summary>
        /// y-function to do the actual create instance of an object
        /// </summary>
        /// <param name="zarcb">RCB Block</param>
        /// <param name="zaasm">Assembly reference to create object of</param>
        /// <param name="zafullname">Fully-qualified name of class in the assembly 
        /// to // object instantiation of</param>
        /// <param name="zaasmobj">Created resulting object instance</param>
        /// <param name="zacode">Code for error handling: abend or return</param>
        /// <param name="zaexcp">Exception on the create instance returned if
        /// code = 1 and no error handling desired</param>
        /// <returns>O-fer success; not-O-fer: message num from COBOLMessages</returns>
        private static int ycreateobj(RCB zarcb, Assembly zaasm, string zafullname,
            out Object zaasmobj, int zacode, out Exception zaexcp)
        {
            //---------
            //   Data
            //---------
            int zamsgn;
            zamsgn = 0;
            string zamsgt;
            zamsgt = ZCError;
            string zaopcode;
            zaopcode = ZCError;
            Exception zaexcpx;
            zaexcpx = null;
            //----v------
            zaasmobj = null;
            zaexcp = null; // return unless error

            // The RCB's PCB reference is read and discarded; messages and abends below go through
            // the RCB overloads.
            _ = zarcb.RCBWPCBA;

            //----------
            // Create an instance of a type (class).
            // Will suppress error message and return null
            //----------
            try
            {
                // zaasm is used without a null check, so a null assembly throws here. The catch
                // below then turns that into the same message 97 or -1 result as a missing type.
                zaasmobj = zaasm.CreateInstance(zafullname);  // no activation parm (3rd parm)
            }
            catch (Exception zae)
            {
                zaexcpx = zae;
            } // try..catch

            if (zaasmobj == null)
            {
                if (zacode == ZCAbend)
                { // abend
                    zaopcode = ZCError;
                    zamsgn = 97;
                    zamsgt = COBOLMessage.JMP1MESS(zarcb, zamsgn,
                                               0x80000000u,
                                               zaexcpx, new string[] { zaopcode,
                                                   zafullname });
                    Abend.JMP1ABND(zarcb, zamsgn,
                        zamsgt);
                }
                else
                { // Handle error returned to caller...
                    zaexcp = zaexcpx;
                    zamsgn = -1;
                } // if error abend/else
            } // if zaasmobj ok



            return zamsgn;
        } // ycreateobj (clr)
    } // GetAssembly
} // Namespace
