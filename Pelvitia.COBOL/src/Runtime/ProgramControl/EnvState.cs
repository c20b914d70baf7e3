/*
 * Reads a runtime key once in the static constructor and splits it on ';' into fields: state bits
 * in field 1, a sub key in field 2 and a deadline in field 3. These are stored in static read-only
 * fields, and every failure is sent to LicenseError. ValidateEnvironmentState maps a code key, or
 * the runtime version referenced by a type's assembly, to a CodeRegion, and reports a license
 * error for any combination it does not accept. CheckQuota asks an agent client, created only when
 * state bit 8 is set, for a remaining margin. ExternalInfo holds a data name, type and length.
 */
using System;
using System.Reflection;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    internal static class EnvironmentState
    {
        /// <summary>
        /// stateFlags holds the parsed bit set, with bit 2 cleared once expired; expireFlags is 1
        /// after the deadline; evaluateSubKey is parsed from field 2. All three stay 0 when no key
        /// exists.
        /// </summary>
        private static readonly long stateFlags;
        private static readonly long expireFlags;
        private static readonly long evaluateSubKey;
        /// <summary>
        /// Non-null only when state bit 8 is set, and CheckQuota does nothing while it is null.
        /// </summary>
        private static readonly AgentClientAdapter fmwsAgentClient;

        #region LicenseCheck

        /// <summary>
        /// Runs once, before any member of the class is first used. A missing key leaves every
        /// field at 0 with no agent client, so no bit-based check passes except the ones that
        /// require no bits.
        /// </summary>
        static EnvironmentState()
        {
            try
            {
                expireFlags = 0;
                evaluateSubKey = 0;

                string edoStr = InstallInfoReader.ReadRuntimeKey();
                if (edoStr == null)
                {
                    stateFlags = 0;
                    return;
                }

                // At least two fields are required, and field 1 must parse as a long; a
                // non-numeric value throws and is reported as CONFIG-ERROR.
                string[] edoStrArr = edoStr.Split(';');
                if (edoStrArr.Length < 2)
                {
                    LicenseError(97, "INVALID-LICENSE", null);
                }

                long wStateFlags = long.Parse(edoStrArr[1]);
                // 50 is bits 2, 16 and 32; any of them requires a non-empty deadline in field 3.
                if ((wStateFlags & 50L) != 0)
                {
                    if (edoStrArr.Length < 4 || edoStrArr[3].Length == 0)
                    {
                        LicenseError(97, "INVALID-LICENSE", null);
                    }
                    DateTime edoExpDeadline = InstallInfoReader.ParseDate(edoStrArr[3]);
                    // Adding a day makes the deadline inclusive. A deadline that parses to
                    // midnight of day D expires only at midnight starting day D + 1.
                    edoExpDeadline = edoExpDeadline.AddDays(1.0);
                    if (edoExpDeadline <= DateTime.Now)
                    {
                        expireFlags = 1;
                        // Clearing bit 2 on expiry is what makes code key 3 fail after the
                        // deadline.
                        if ((wStateFlags & 2L) != 0)
                        {
                            wStateFlags &= ~2L;
                        }
                    }
                    // 48 is bits 16 and 32; only then is field 2 parsed as the sub key that code
                    // key 6 compares against.
                    if ((wStateFlags & 48L) != 0)
                    {
                        evaluateSubKey = int.Parse(edoStrArr[2]);
                    }
                }
                stateFlags = wStateFlags;

                // The client is built only for bit 8, and its cache period is set to 300.
                if ((wStateFlags & 8) != 0)
                {
                    fmwsAgentClient = new AgentClientAdapter("DOTNETCOBAZ", "6.0.0", null, null);
                    fmwsAgentClient.CacheEffectivePeriod = 300;
                }
            }
            catch (Exception exception)
            {
                LicenseError(97, "CONFIG-ERROR", exception);
            }
        }

        /// <summary>
        /// Returns true only when neither bit 16 nor bit 32 is set. Otherwise it reports error 68
        /// if expired, or error 97 for the version mismatch, and returns false.
        /// </summary>
        private static bool EvalCheckOK()
        {
            if ((stateFlags & 48L) != 0)
            {
                // EXPIRED DATE
                if (expireFlags == 1)
                {
                    LicenseError(68, null, null);
                    return false;
                }
                else
                {
                    LicenseError(97, "EVALUATION-LICENSE(PRODUCT MISMATCH 1 [PRODUCT VERSION OBJECT - EVALUATION VERSION RUNTIME])", null);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Every case that does not return a region breaks to the INVALID-CODE-KEY error and
        /// CodeRegion.Error, after any more specific error reported in that case.
        /// </summary>
        internal static CodeRegion ValidateEnvironmentState(byte codeKey, ushort zaSubKey = 0)
        {
            switch (codeKey)
            {
                case 1:
                    if (EvalCheckOK())
                    {
                        return CodeRegion.Global;
                    }
                    break;
                // Bit 1 or 2 (mask 3) selects Japanese. Otherwise INVALID-LICENSE is reported only
                // when EvalCheckOK passes, because EvalCheckOK reports its own error when it
                // fails.
                case 2:
                    if ((stateFlags & 3L) != 0)
                    {
                        return CodeRegion.Japanese;
                    }
                    if (EvalCheckOK())
                    {
                        LicenseError(97, "INVALID-LICENSE", null);
                    }
                    break;
                // After expiry bit 2 has been cleared, so this reports 68 and then 69.
                case 3:
                    if ((stateFlags & 2L) != 0)
                    {
                        return CodeRegion.Japanese;
                    }
                    if (expireFlags == 1)
                    {
                        LicenseError(68, null, null);
                    }
                    LicenseError(69, "SOFTLOOK", null);
                    break;
                // Requires bit 8, the same bit that creates the agent client.
                case 4:
                    if ((stateFlags & 8L) != 0)
                    {
                        return CodeRegion.Global;
                    }
                    LicenseError(97, "INVALID-LICENSE", null);
                    break;
                // Code key 5 is always rejected with error 69.
                case 5:
                    LicenseError(69, "AZURE Preview", null);
                    break;
                case 6:
                    // Checks run in order: expiry, then evaluation bits (16 or 32), then an exact
                    // sub key match, then region choice. For example, flags 32 with sub key 3,
                    // called with zaSubKey 3 before the deadline, gives Japanese, while flags 16
                    // gives Global.
                    if (expireFlags == 1)
                    {
                        LicenseError(68, null, null);
                    }
                    else if ((stateFlags & 48L) == 0)
                    {
                        LicenseError(97, "EVALUATION-LICENSE(PRODUCT MISMATCH 2 [EVALUATION VERSION OBJECT - PRODUCT VERSION RUNTIME])", null);
                    }
                    else if (evaluateSubKey != zaSubKey)
                    {
                        LicenseError(97, "EVALUATION-LICENSE(EVALUATION VERSION MISMATCH)", null);
                    }
                    else if ((stateFlags & 16L) == 0)
                    {
                        return CodeRegion.Japanese;
                    }
                    else
                    {
                        return CodeRegion.Global;
                    }
                    break;
            }
            LicenseError(97, "INVALID-CODE-KEY", null);
            return CodeRegion.Error;
        }

        /// <summary>
        /// Scans the type's assembly references for one with this runtime's name, ignoring case,
        /// and the same public key token. Its version is mapped by GetCodeKeyForOldCobolRuntime,
        /// and if no reference maps to key 1 or 2 it reports INTERNAL-ERROR.
        /// </summary>
        internal static CodeRegion ValidateEnvironmentState(Type initializingType)
        {
            bool edoIsV6B = false;

            AssemblyName runtimeName = Assembly.GetExecutingAssembly().GetName();
            long runtimeKeyToken = BitConverter.ToInt64(runtimeName.GetPublicKeyToken(), 0);
            // Comparing tokens as 64-bit values needs an eight-byte token from this assembly.
            foreach (AssemblyName referenced in initializingType.Assembly.GetReferencedAssemblies())
            {
                if (string.Compare(referenced.Name, runtimeName.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    byte[] byteToken = referenced.GetPublicKeyToken();

                    if ((byteToken != null) && (BitConverter.ToInt64(byteToken, 0) == runtimeKeyToken))
                    {
                        switch (GetCodeKeyForOldCobolRuntime(referenced))
                        {
                            case 1:
                                edoIsV6B = true;
                                break;
                            case 2:
                                return ValidateEnvironmentState(2);
                        }
                    }
                }
            }

            // A key-2 reference returns as soon as it is found, while a key-1 match is honoured
            // only after the whole scan, so any key-2 reference wins.
            if (edoIsV6B)
            {
                return ValidateEnvironmentState(1);
            }

            LicenseError(97, "INTERNAL-ERROR", null);
            return CodeRegion.Error;

        }
        private static byte GetCodeKeyForOldCobolRuntime(AssemblyName assemblyName)
        {
            byte GlobalCodeKey = 1;
            byte JPCodeKey = 2;
            byte Error = 0;

            Version version = assemblyName.Version;
            switch (version.Major)
            {
                case 1:
                    switch (version.Minor)
                    {
                        case 0:
                            if (version.Build == 10)
                            {
                                switch (version.Revision)
                                {
                                    case 0:
                                    case 2:
                                        return GlobalCodeKey;
                                    case 1:
                                        return JPCodeKey;
                                }
                            }
                            break;
                        case 1:
                            switch (version.Build)
                            {
                                case 10:
                                    return GlobalCodeKey;
                                case 11:
                                    return JPCodeKey;
                            }
                            break;
                    }
                    break;
                case 2:
                    switch (version.Minor)
                    {
                        case 0:
                            switch (version.Build)
                            {
                                case 100:
                                    return GlobalCodeKey;
                                case 101:
                                    return JPCodeKey;
                            }
                            break;
                        case 1:
                            switch (version.Build)
                            {
                                case 102:
                                    return GlobalCodeKey;
                                case 103:
                                    return JPCodeKey;
                                case 104:
                                    return JPCodeKey;
                                case 105:
                                    return JPCodeKey;
                                case 106:
                                    return JPCodeKey;
                                case 107:
                                    return GlobalCodeKey;
                            }
                            break;
                    }
                    break;
            }

            LicenseError(97, "INVALID-RUNTIME", null);

            return Error;
        }
        #endregion



        ///<summary>
        /// Checks the remaining usage quota.
        ///</summary>
        internal static void CheckQuota()
        {
            // Does nothing without an agent client; with one, a zero margin is reported as
            // INVALID-LICENSE.
            if (fmwsAgentClient != null)
            {
                long margin = 0;
                try
                {
                    // Any exception from the query counts as a zero margin, so a failed query is
                    // reported the same way as an exhausted one.
                    margin = fmwsAgentClient.GetMargin(null);
                }
                catch
                {
                    margin = 0;
                }
                if (margin == 0)
                {
                    LicenseError(97, "INVALID-LICENSE", null);
                }
            }
        }

        ///<summary>
        /// Reports a license error and ends abnormally.
        ///</summary>
        private static void LicenseError(int zacode, string zamsg, Exception zaexcp)
        {
            // Formats message zacode with zamsg as its only insert for the PCB returned by
            // Management.JMP1PCBD, then abends with the same code.
            PCB pCB = Management.JMP1PCBD();
            string str = COBOLMessage.JMP1MESS(pCB, zacode, 0x80000000, zaexcp, new string[] { zamsg });
            Abend.JMP1ABND(pCB, zacode, str);
        }
    }

    /// <summary>
    /// Carries a data name, type and length; the fields are internal and are set only by the
    /// constructor.
    /// </summary>
    public sealed class ExternalInfo
    {
        internal string DataName;
        internal Type DataType;
        internal int DataLength;
        public ExternalInfo(string zaname, Type zatype, int zalength)
        {
            DataName = zaname;
            DataType = zatype;
            DataLength = zalength;
        }
    }
}
