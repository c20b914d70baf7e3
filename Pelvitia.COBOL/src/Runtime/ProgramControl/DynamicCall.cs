/*
 * Resolves a program name given to CALL or CANCEL to the public method named "Procedure" on the
 * program's type, and caches each lookup, including misses, in two synchronized hashtables held
 * under zaili.ILIRCBA.RCBWPCBA. The overload that takes a caller type first looks for a non-public
 * nested type named "__Cnt_" plus the name, inside the caller and then inside each enclosing type.
 * Types found in enclosing types are accepted only when they carry IsCommonAttribute, and if
 * nothing qualifies the search falls back to the overload without a caller. That overload tries,
 * in order, an environment entry naming a file or assembly, an assembly named after the program, a
 * type in this runtime's subroutine namespace, and a DLL named after the program in the base
 * directory. ProcMethodInfo then returns the method for a call, or runs the type's "__Cancel"
 * method for a cancel, and sets or clears the not-found bit in the flags.
 */
using System;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    /// <summary>
    /// Utility for invoking programs dynamically for the CALL and CANCEL statements.
    /// </summary>
    public sealed class DynamicCall
    {
        /// <summary>
        /// zaProcCode values; ProcMethodInfo treats 0 as CALL and every other value, not just 8, as
        /// CANCEL.
        /// </summary>
        private const int PC_CALL = 0;
        private const int PC_CANCEL = 8;
        //
        private const string PROGMETHOD = "Procedure";
        /// <summary>
        /// Parameterless static method run for CANCEL, looked up on the ReflectedType of the
        /// resolved Procedure method.
        /// </summary>
        private const string PROGCANCEL = "__Cancel";
        /// <summary>
        /// Prepended to the trimmed name to form the nested type name, so "SUB1" is searched as
        /// "__Cnt_SUB1"; only the caller-aware overload uses it.
        /// </summary>
        private const string INTPROGPREFIX = "__Cnt_";
        /// <summary>
        /// Built-in subroutines are searched by full type name, so "SUB1" becomes
        /// "Pelvitia.COBOL.Subroutines.SUB1" in this runtime assembly.
        /// </summary>
        private const string SYSPROGNAMESPACE = "Pelvitia.COBOL.Subroutines.";
        //
        private const int NOTFOUNDBIT = 0x8000;

        /// <summary>
        /// CODEBIT makes AdjustProgramName decode with the N encoding and maybe trim full-width
        /// spaces; EXPBIT makes a lookup check-only, so a missing program returns 1 instead of
        /// abending.
        /// </summary>
        private const uint CODEBIT = 0x20;
        private const uint EXPBIT = 0x80;
        //
        private const int PRGCOMMONATTR = 1;        // zsMIFlags
        private static readonly Type COMMONAttrType = typeof(IsCommonAttribute);
        private static readonly System.Reflection.Assembly RuntimeAssembly = typeof(DynamicCall).Assembly;

        /// <summary>
        /// Value stored in the caller-scoped table (PCBGDYNA2): the Procedure method, or null for a
        /// remembered miss, plus the COMMON flag.
        /// </summary>
        internal struct HashVal
        {
            internal System.Reflection.MethodInfo zsMethodInfo;
            internal int zsMIFlags;
            internal HashVal(System.Reflection.MethodInfo zaMethodInfo, int zaMIFlags)
            {
                zsMethodInfo = zaMethodInfo;
                zsMIFlags = zaMIFlags;
            }
        }

        private DynamicCall() { }

        /// <summary>
        /// Returns 0 with zaMethodInfo set on success, and otherwise whatever ProcMethodInfo or the
        /// fallback overload returns. Each key is the caller assembly's display name, then a type's
        /// FullName, then "+" and the prefixed name. For example, caller MAIN and program SUB give
        /// the assembly name followed by "MAIN+__Cnt_SUB", which matches the nested type's own
        /// FullName.
        /// </summary>
        public static int JMP1DYNA(ILI zaili, int zaProcCode, COBOLData zaProgName, int zaNameLength, uint zaFlags, System.Type zaCaller, out System.Reflection.MethodInfo zaMethodInfo)
        {
            string sProgName;
            string progType;
            string wHashKey;
            HashVal wHashVal;
            Type nowType;
            // When PCBBSQLCLR is set, dynamic lookup is refused with message 170 before any table
            // is touched.
            if (zaili.ILILIAA.LIAPCBA.PCBBSQLCLR)
            {
                string zemsg = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 170, 0, null, new string[] { "Dynamic Structure" });
                Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, zemsg);
            }
            // Without a caller type there is no nested-program scope, so only the name-based
            // search applies.
            if (null == zaCaller)
            {
                return JMP1DYNA(zaili, zaProcCode, zaProgName, zaNameLength, zaFlags, out zaMethodInfo);
            }
            // The out parameter must be assigned before any return below.
            zaMethodInfo = null;
            //
            // HASH INIT
            //
            if (null == zaili.ILIRCBA.RCBWPCBA.PCBGDYNA2)
            {
                // Double-checked creation. The unlocked test avoids the lock once the table
                // exists, and this locked test stops two threads that both saw null from each
                // creating a table and losing the other's entries.
                StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, 1, 16);
                try
                {
                    if (null == zaili.ILIRCBA.RCBWPCBA.PCBGDYNA2)
                    {
                        CreateHash(out zaili.ILIRCBA.RCBWPCBA.PCBGDYNA2);
                    }
                }
                finally
                {
                    StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, 3, 16);
                }
            }
            //
            sProgName = AdjustProgramName(zaili, zaProgName, zaNameLength, zaFlags);
            // The prefix is added after trimming, so padding from the COBOL field never becomes
            // part of the type name.
            sProgName = INTPROGPREFIX + sProgName;
            //
            // CALLER
            //
            progType = zaCaller.Assembly.ToString();
            // ASSEMBLY NAME + CALLER TYPE + PROGRAM NAME
            wHashKey = progType + zaCaller.FullName + "+" + sProgName;
            //
            StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, 1, 16);
            // The lock covers both the ContainsKey test and RegisterHashTable. Hashtable.Add
            // throws on a duplicate key, so an unlocked check-then-add by two threads could fail.
            try
            {
                // Cache hit for a program nested directly in the caller.
                if (zaili.ILIRCBA.RCBWPCBA.PCBGDYNA2.ContainsKey(wHashKey))
                {
                    wHashVal = (HashVal)zaili.ILIRCBA.RCBWPCBA.PCBGDYNA2[wHashKey];
                    if (null != wHashVal.zsMethodInfo)
                    {
                        // The cached method's DeclaringType is the nested program type, whose own
                        // DeclaringType must be the caller. A null entry or any other type falls
                        // through to the enclosing-type walk.
                        if (wHashVal.zsMethodInfo.DeclaringType.DeclaringType == zaCaller)
                        {
                            return ProcMethodInfo(zaili, wHashVal.zsMethodInfo, zaProcCode, ref zaFlags, out zaMethodInfo);
                        }
                    }
                }
                else
                {
                    // Only a non-public nested type with exactly the prefixed name qualifies;
                    // names are case-sensitive.
                    Type intProgType = zaCaller.GetNestedType(sProgName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
                    System.Reflection.MethodInfo wMI = null;
                    bool wb = false;
                    if (null != intProgType)
                    {
                        wMI = intProgType.GetMethod(PROGMETHOD);
                        if (null != wMI)
                        {
                            // IsCommonAttribute is checked only when a Procedure method exists, so
                            // the flag is 0 for every miss.
                            wb = TestCommonP(intProgType);
                        }
                    }
                    int wMIFlags;
                    if (wb)
                    {
                        wMIFlags = PRGCOMMONATTR;
                    }
                    else
                    {
                        wMIFlags = 0;
                    }
                    // Misses are registered too, with a null method, so repeated calls skip
                    // reflection and go straight to the enclosing-type walk.
                    RegisterHashTable(zaili, wHashKey, wMI, wMIFlags);
                    //
                    if (null != wMI)
                    {
                        return ProcMethodInfo(zaili, wMI, zaProcCode, ref zaFlags, out zaMethodInfo);
                    }
                }
                //
                nowType = zaCaller.DeclaringType;
                // Enclosing types are tried from the innermost outward. A top-level type has a
                // null DeclaringType, which ends the walk, and the name-based overload is then
                // used as a last resort while the lock is still held.
                while (null != nowType)
                {
                    wHashKey = progType + nowType.FullName + "+" + sProgName;
                    if (zaili.ILIRCBA.RCBWPCBA.PCBGDYNA2.ContainsKey(wHashKey))
                    {
                        wHashVal = (HashVal)zaili.ILIRCBA.RCBWPCBA.PCBGDYNA2[wHashKey];
                        if (null != wHashVal.zsMethodInfo)
                        {
                            // A program reached through an enclosing type must be COMMON, and
                            // because the cached flag is tested here the rule holds on cache hits
                            // as well as on first lookup.
                            if ((wHashVal.zsMIFlags & PRGCOMMONATTR) != 0)
                            {
                                if (wHashVal.zsMethodInfo.DeclaringType.DeclaringType == nowType)
                                {
                                    return ProcMethodInfo(zaili, wHashVal.zsMethodInfo, zaProcCode, ref zaFlags, out zaMethodInfo);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Same probe as for the caller itself, now against the enclosing type.
                        Type intProgType = nowType.GetNestedType(sProgName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
                        System.Reflection.MethodInfo wMI = null;
                        bool wb = false;
                        if (null != intProgType)
                        {
                            wMI = intProgType.GetMethod(PROGMETHOD);
                            if (null != wMI)
                            {
                                wb = TestCommonP(intProgType);
                            }
                        }
                        int wMIFlags;
                        if (wb)
                        {
                            wMIFlags = PRGCOMMONATTR;
                        }
                        else
                        {
                            wMIFlags = 0;
                        }
                        // The entry is cached even when not COMMON, because the key is the same
                        // one built when this enclosing type is itself the caller, and then the
                        // flag is not needed.
                        RegisterHashTable(zaili, wHashKey, wMI, wMIFlags);
                        //
                        if (null != wMI)
                        {
                            // A non-COMMON program here is skipped, and the walk continues
                            // outward.
                            if (wb)
                            {
                                return ProcMethodInfo(zaili, wMI, zaProcCode, ref zaFlags, out zaMethodInfo);
                            }
                        }
                    }
                    nowType = nowType.DeclaringType;
                }
                //
                return JMP1DYNA(zaili, zaProcCode, zaProgName, zaNameLength, zaFlags, out zaMethodInfo);
            }
            finally
            {
                StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, 3, 16);
            }
        }
        /// <summary>
        /// Name-only lookup, cached in PCBGDYNA under the trimmed name with no prefix. It returns 0
        /// with zaMethodInfo set on success and 1 when nothing is found, unless the miss abends
        /// first for a CALL that is not check-only.
        /// </summary>
        public static int JMP1DYNA(ILI zaili, int zaProcCode, COBOLData zaProgName, int zaNameLength, uint zaFlags, out System.Reflection.MethodInfo zaMethodInfo)
        {
            bool bCheckOnly;
            string prgname, sFileName, subprgname;
            int retCode, fileRetCode;
            System.Reflection.MethodInfo wMethodInfo;
            string msg;
            System.Exception zaException, wException;
            if (zaili.ILILIAA.LIAPCBA.PCBBSQLCLR)
            {
                string zemsg = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 170, 0, null, new string[] { "Dynamic Structure" });
                Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, zemsg);
            }
            // Starts out marked not found; ProcMethodInfo clears the bit only on success.
            zaFlags |= NOTFOUNDBIT;
            zaMethodInfo = null;
            //
            if ((zaFlags & EXPBIT) != 0)
            {
                // EXPBIT means the caller only wants to know whether the program exists, so misses
                // return 1 rather than abending.
                bCheckOnly = true;
            }
            else
            {
                bCheckOnly = false;
            }
            //
            // HASH INIT
            //
            if (null == zaili.ILIRCBA.RCBWPCBA.PCBGDYNA)
            {
                // Same double-checked creation as for PCBGDYNA2, under the same lock codes.
                StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, 1, 16);
                try
                {
                    if (null == zaili.ILIRCBA.RCBWPCBA.PCBGDYNA)
                    {
                        CreateHash(out zaili.ILIRCBA.RCBWPCBA.PCBGDYNA);
                    }
                }
                finally
                {
                    StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, 3, 16);
                }
            }
            prgname = AdjustProgramName(zaili, zaProgName, zaNameLength, zaFlags);
            StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, 1, 16);
            try
            {
                // A cached null is a remembered miss. For a non-check CALL it abends with message
                // 15; for CANCEL or a check it reaches ProcMethodInfo, which sets the not-found
                // bit and returns 1.
                if (zaili.ILIRCBA.RCBWPCBA.PCBGDYNA.ContainsKey(prgname))
                {
                    wMethodInfo = (System.Reflection.MethodInfo)zaili.ILIRCBA.RCBWPCBA.PCBGDYNA[prgname];
                    if (null == wMethodInfo)
                    {
                        if (!bCheckOnly && zaProcCode == PC_CALL)
                        {
                            Abend.JMP1ABND(zaili.ILIRCBA, 15, COBOLMessage.JMP1MESS(zaili.ILIRCBA, 15, 0, null,
                                                                          new string[] { prgname }));
                            return 1;
                        }
                    }
                    retCode = ProcMethodInfo(zaili, wMethodInfo, zaProcCode, ref zaFlags, out zaMethodInfo);
                    return retCode;
                }
                //
                // FILE
                //
                sFileName = COBOLEnvironment.JMP1GENT(zaili.ILILIAA.LIAPCBA, prgname, 1);
                // A non-null environment entry for the name, read with code 1, names a file or an
                // assembly to load the program from, and it takes priority over every other route.
                if (sFileName != null)
                {
                    // The entry is first treated as a file path relative to PCBWBASED. The type
                    // looked up inside it is the bare program name.
                    fileRetCode = FindProgMethodFromFileName(zaili.ILIRCBA, prgname, sFileName, out wMethodInfo, out wException);
                    if (fileRetCode == 0)
                    {
                        RegisterHashTable(zaili, prgname, wMethodInfo);
                        retCode = ProcMethodInfo(zaili, wMethodInfo, zaProcCode, ref zaFlags, out zaMethodInfo);
                        return retCode;
                    }
                    //
                    retCode = FindProgMethodFromAssemblyName(zaili.ILIRCBA, prgname, sFileName, out wMethodInfo, out zaException);
                    // This is registered whether or not it was found, so once both routes fail the
                    // name is cached as a miss and the entry is not consulted again.
                    RegisterHashTable(zaili, prgname, wMethodInfo);
                    //
                    if (retCode == 0)
                    {
                        retCode = ProcMethodInfo(zaili, wMethodInfo, zaProcCode, ref zaFlags, out zaMethodInfo);
                        return retCode;
                    }
                    // CANCEL and check-only lookups never abend on a miss; they just report 1 with
                    // the not-found bit.
                    if (bCheckOnly || PC_CANCEL == zaProcCode)
                    {
                        zaMethodInfo = null;
                        zaFlags |= NOTFOUNDBIT;
                        return 1;
                    }
                    // 1 from the assembly-name route means the assembly loaded but lacked the type
                    // or method, while -1 means it failed to load.
                    if (retCode == 1)
                    {
                        msg = prgname + " is not found";
                        Abend.JMP1ABND(zaili.ILIRCBA, 15, COBOLMessage.JMP1MESS(zaili.ILIRCBA, 15, 0, null, new string[] { prgname, msg }));
                        return 1;
                    }
                    else
                    {
                        // With both loads failing, the message blames the file only when the file
                        // route also failed to load (-1). A file that loaded without the type
                        // still reports "not found".
                        if (fileRetCode == -1)
                        {
                            // Can not read
                            msg = sFileName + " can not be loaded";
                        }
                        else
                        {
                            msg = prgname + " is not found";
                        }
                        Abend.JMP1ABND(zaili.ILIRCBA, 15, COBOLMessage.JMP1MESS(zaili.ILIRCBA, 15, 0, null, new string[] { prgname, msg }));
                        return 1;
                    }
                }
                //
                // ASSEMBLY NAMED AFTER THE PROGRAM
                //
                retCode = FindProgMethodFromAssemblyName(zaili.ILIRCBA, prgname, prgname, out wMethodInfo, out zaException);
                // With no environment entry, the program name itself is tried as an assembly name.
                // For example, "SUB1" loads assembly SUB1 and looks for type SUB1 in it.
                if (retCode == 0)
                {
                    RegisterHashTable(zaili, prgname, wMethodInfo);
                    retCode = ProcMethodInfo(zaili, wMethodInfo, zaProcCode, ref zaFlags, out zaMethodInfo);
                    return retCode;
                }
                subprgname = SYSPROGNAMESPACE + prgname;
                // Built-in subroutines live in this runtime assembly.
                retCode = FindProgMethodFromAssembly(zaili.ILIRCBA, subprgname, RuntimeAssembly, out wMethodInfo);
                // FindProgMethodFromAssembly only returns 0 or 1, so this runs on every miss
                // there. It tries "SUB1.dll" in the base directory, looking for type SUB1.
                if (retCode == 1)
                {
                    retCode = FindProgMethodFromFileName(zaili.ILIRCBA, prgname, prgname + ".dll", out wMethodInfo, out zaException);
                }
                if (retCode == 0)
                {
                    RegisterHashTable(zaili, prgname, wMethodInfo);
                    retCode = ProcMethodInfo(zaili, wMethodInfo, zaProcCode, ref zaFlags, out zaMethodInfo);
                    return retCode;
                }
                //
                wMethodInfo = null;
                // Every route failed, so the name is cached as a miss; later lookups stop at the
                // cache-hit branch above.
                RegisterHashTable(zaili, prgname, wMethodInfo);
                if (null == wMethodInfo)
                {
                    // Only a non-check CALL abends here; CANCEL and check-only fall into
                    // ProcMethodInfo with null, which returns 1.
                    if (!bCheckOnly && zaProcCode == PC_CALL)
                    {
                        msg = prgname + " is not found";
                        Abend.JMP1ABND(zaili.ILIRCBA, 15, COBOLMessage.JMP1MESS(zaili.ILIRCBA, 15, 0, null, new string[] { prgname, msg }));
                        return 1;
                    }
                }
                retCode = ProcMethodInfo(zaili, wMethodInfo, zaProcCode, ref zaFlags, out zaMethodInfo);
                return retCode;
            }
            finally
            {
                // The lock is released on every return and on any exception thrown inside,
                // including abends.
                StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, 3, 16);
            }
        }
        /// <summary>
        /// True only when IsCommonAttribute is declared on the type itself; inherit is false, so a
        /// base type's attribute does not count.
        /// </summary>
        private static bool TestCommonP(Type zaSubType)
        {
            object[] attrs = zaSubType.GetCustomAttributes(COMMONAttrType, false);
            if (0 == attrs.Length)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decodes zaNameLength bytes starting at zaProgName.Offset, using the N encoding when
        /// CODEBIT is set and the X encoding otherwise, then trims trailing padding only. For
        /// example, "SUB1    " becomes "SUB1", leading spaces stay, and an all-padding name ends
        /// with n at -1 and yields an empty string.
        /// </summary>
        private static string AdjustProgramName(ILI zaili, COBOLData zaProgName, int zaNameLength, uint zaFlags)
        {
            string prgname;
            int n;
            char ff;
            if ((zaFlags & CODEBIT) != 0)
            {
                prgname = zaili.ILILIAA.LIAENCODING_N.GetString(zaProgName.Block, zaProgName.Offset, zaNameLength);
            }
            else
            {
                prgname = zaili.ILILIAA.LIAENCODING_X.GetString(zaProgName.Block, zaProgName.Offset, zaNameLength);
            }
            // The pad character is the full-width space U+3000 only for an N-encoded name when
            // LIABASP is false; otherwise it is the ASCII space.
            if ((0 == (zaFlags & CODEBIT)) || zaili.ILILIAA.LIABASP)
            {
                ff = ' ';
            }
            else
            {
                ff = '\u3000';
            }
            //
            // TRIM TRAILING SPACES
            n = prgname.Length - 1;
            for (; n >= 0; n--)
            {
                if (prgname[n] != ff)
                {
                    break;
                }
            }
            // n is the index of the last non-pad character, so n + 1 is the kept length.
            prgname = prgname.Substring(0, n + 1);
            //
            return prgname;
        }

        //
        // PROCESSMETHODINFO
        //
        private static int ProcMethodInfo(ILI zaili, System.Reflection.MethodInfo zaProcMethodInfo, int zaProcCode, ref uint zaFlags, out System.Reflection.MethodInfo zaRetMethodInfo)
        {
            // For CALL it hands back the Procedure method itself. For any other code it finds
            // "__Cancel" on that method's ReflectedType, invokes it statically, and returns that
            // cancel method instead. It returns 0 and clears NOTFOUNDBIT on success, and returns 1
            // and sets the bit when the method, the type or the cancel method is missing.
            if (zaProcCode == PC_CALL)
            {
                if (null == zaProcMethodInfo)
                {
                    zaRetMethodInfo = null;
                    zaFlags |= NOTFOUNDBIT;
                    return 1;
                }
                zaRetMethodInfo = zaProcMethodInfo;
                // The mask removes only the 0x8000 bit, so CODEBIT, EXPBIT and any other caller
                // bits survive.
                zaFlags = zaFlags & ~(uint)NOTFOUNDBIT;
                return 0;
            }
            else
            {
                if (null == zaProcMethodInfo)
                {
                    zaRetMethodInfo = null;
                    zaFlags |= NOTFOUNDBIT;
                    return 1;
                }
                // ReflectedType is the type the method was retrieved from, which is the program
                // type found by the lookup.
                Type dDataType = zaProcMethodInfo.ReflectedType;
                if (null == dDataType)
                {
                    zaRetMethodInfo = null;
                    zaFlags |= NOTFOUNDBIT;
                    return 1;
                }
                // A program type without a public "__Cancel" method cannot be cancelled and is
                // reported as not found.
                zaRetMethodInfo = dDataType.GetMethod(PROGCANCEL);
                if (null == zaRetMethodInfo)
                {
                    zaFlags |= NOTFOUNDBIT;
                    return 1;
                }
                // Invoke with a null target and no arguments requires __Cancel to be static and
                // parameterless.
                zaRetMethodInfo.Invoke(null, null);
                //
                zaFlags = zaFlags & ~(uint)NOTFOUNDBIT;
                return 0;
            }
        }
        //
        // FILENAME -> METHODINFO
        //
        private static int FindProgMethodFromFileName(RCB zarcb, string zaProgName, string zaFileName, out System.Reflection.MethodInfo zaMethodInfo, out Exception zaExpt)
        {
            // Returns -1, with the exception in zaExpt when there is one, if the path cannot be
            // built or the assembly cannot be loaded. Otherwise it returns
            // FindProgMethodFromAssembly's 0 or 1, with zaExpt left null.
            System.Reflection.Assembly wAssembly = null;
            string wPathName = null;
            zaMethodInfo = null;
            zaExpt = null;
            try
            {
                // Path.Combine returns zaFileName unchanged when it is rooted, so an absolute file
                // name ignores PCBWBASED.
                wPathName = System.IO.Path.Combine(zarcb.RCBWPCBA.PCBWBASED, zaFileName);
            }
            catch (Exception ex)
            {
                zaExpt = ex;
                return -1;
            }
            try
            {
                wAssembly = null;
                // LoadFrom loads by file path and throws on a missing or invalid file, which
                // becomes -1.
                wAssembly = System.Reflection.Assembly.LoadFrom(wPathName);        // FILE
            }
            catch (Exception ex)
            {
                zaExpt = ex;
                return -1;
            }
            if (null == wAssembly)
            {
                return -1;
            }
            return FindProgMethodFromAssembly(zarcb, zaProgName, wAssembly, out zaMethodInfo);
        }
        //
        // ASSEMBLY NAME -> METHODINFO
        //
        private static int FindProgMethodFromAssemblyName(RCB zarcb, string zaProgName, string zaAssemblyName, out System.Reflection.MethodInfo zaMethodInfo, out Exception zaExpt)
        {
            // Loads by assembly display name and returns -1 with the exception when the load
            // throws; otherwise it returns 0 or 1 from FindProgMethodFromAssembly.
            System.Reflection.Assembly wAssembly = null;
            zaMethodInfo = null;
            zaExpt = null;
            try
            {
                wAssembly = null;
                wAssembly = System.Reflection.Assembly.Load(zaAssemblyName);      // ASSEMBLY NAME
                if (wAssembly == null)
                {
                    // Up to five more Load attempts are made while the result is still null.
                    for (int zi = 0; zi < 5; zi++)
                    {
                        wAssembly = System.Reflection.Assembly.Load(zaAssemblyName);  // ASSEMBLY NAME
                        if (wAssembly != null)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                zaExpt = ex;
                return -1;
            }
            if (null == wAssembly)
            {
                return -1;
            }
            return FindProgMethodFromAssembly(zarcb, zaProgName, wAssembly, out zaMethodInfo);
        }
        //
        // ASSEMBLY -> METHODINFO
        //
        private static int FindProgMethodFromAssembly(RCB zarcb, string zaProgName, System.Reflection.Assembly zaAssembly, out System.Reflection.MethodInfo zaMethodInfo)
        {
            zaMethodInfo = null;
            // zaProgName must be the full type name, namespace included, and matching is
            // case-sensitive. It returns 0 only when the type has a public method named Procedure.
            Type wDataType = zaAssembly.GetType(zaProgName);
            if (null != wDataType)
            {
                zaMethodInfo = wDataType.GetMethod(PROGMETHOD);
                if (null != zaMethodInfo)
                {
                    return 0;
                }
                return 1;
            }
            zaMethodInfo = null;
            return 1;
        }
        //
        // HASH REGISTER
        //
        private static void RegisterHashTable(ILI zaili, string zsProgName, System.Reflection.MethodInfo zaMethodInfo)
        {
            // Hashtable.Add throws on a duplicate key but accepts a null value, which is how
            // misses are stored. Callers add only after ContainsKey, under the lock.
            zaili.ILIRCBA.RCBWPCBA.PCBGDYNA.Add((object)zsProgName, (object)zaMethodInfo);
        }
        private static void RegisterHashTable(ILI zaili, string zaHashKey, System.Reflection.MethodInfo zaMethodInfo, int zaHVFlags)
        {
            HashVal wHashVal = new HashVal(zaMethodInfo, zaHVFlags);
            // The key is the assembly-plus-FullName string built in the caller-aware JMP1DYNA, and
            // the HashVal is stored boxed.
            zaili.ILIRCBA.RCBWPCBA.PCBGDYNA2.Add((object)zaHashKey, (object)wHashVal);
        }
        // HASH INIT
        private static void CreateHash(out System.Collections.Hashtable zahash)
        {
            // Synchronized makes each single Hashtable operation thread-safe, but not a
            // ContainsKey followed by Add, which is why the callers also take the static lock.
            zahash = System.Collections.Hashtable.Synchronized((System.Collections.Hashtable)new System.Collections.Hashtable());
        }
    }
}
