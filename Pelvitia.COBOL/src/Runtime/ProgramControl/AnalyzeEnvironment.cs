/*
 * Reads runtime options from environment variables through COBOLEnvironment.JMP1GENV and records
 * them on the PCB for later statements. JMP1ALEV handles the file, decimal, CLOSE, CSV and ACCEPT
 * options, looks up a local storage path when PCBBAZURE is set, and calls
 * yAnalyzeDisplayEventVariable for DISPLAY event log output. Each option is matched exactly and
 * case-sensitively and, apart from the CSV mode, only sets its field on a match, leaving it
 * untouched otherwise. For each DISPLAY target index, event log setup runs parse, existence check,
 * then level, and that index selects the entries in both name tables and in the PCB arrays
 * PCBWDSPEVFLG, PCBWDSPEVMN and PCBWDSPEVLV.
 */
using System;
using System.Diagnostics;
using Pelvitia.COBOL.Runtime;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    public sealed class AnalyzeEnvironment
    {
        private AnalyzeEnvironment()
        {
        }

        /*
         * ANALYZE-ENVIRONMENT
         */
        internal static void JMP1ALEV(PCB zapcb)
        {
            String chars = null;

            /*
             * File open and close message output selection
             */
            chars = COBOLEnvironment.JMP1GENV(zapcb, "@CBR_FILE_USE_MESSAGE", 0);
            // String == compares contents, so only "YES" sets PCBBCFUM; "yes" or an unset variable
            // leave it as it was.
            if (chars == "YES")
            {
                zapcb.PCBBCFUM = true;
            }

            /*
             * Option to suppress decimal type check.
             */
            chars = null;
            chars = COBOLEnvironment.JMP1GENV(zapcb, "@CBR_DECIMAL_OPTION", 0);
            if (chars == "NOCHECK")
            {
                // The field receives the text "NOCHECK" itself, not a flag; any other value keeps
                // its previous content.
                zapcb.PCBWDMCK = "NOCHECK";
            }

            /*
             * Option for excluding duplicate processing with CLOSE.
             */
            chars = null;
            chars = COBOLEnvironment.JMP1GENV(zapcb, "@CBR_FILE_DUP_CLOSE", 0);
            if (chars == "YES")
            {
                zapcb.PCBBCFDC = true;
            }

            /*
             * Analyze environment variables to be handled by Display statement.
             */
            yAnalyzeDisplayEventVariable(zapcb);
            // Without PCBBAZURE, PCBWLSSTAS, PCBWLSSTRG and PCBWLSGEXP are not touched here.
            if (zapcb.PCBBAZURE)
            {
                /*
                 * Get environment variable values for Azure environment
                 */
                /*
                 * Logical name used when default of LocalStorage (XFD1BASIC) to be used
                 */
                chars = null;
                chars = COBOLEnvironment.JMP1GENV(zapcb, "@CBR_DEFAULT_LOCALSTORAGE", 0);
                // An unset or empty logical name skips the lookup, so the status fields keep their
                // previous values.
                if ((chars != null) && (chars != ""))
                {
                    /*
                     * When environment variable is set, acquire LocalStorage.
                     */
                    try
                    {
                        String lsfullpath = zapcb.PCBWAZROBJ.GetLocalResource(chars);
                        // PCBWLSSTAS ends as 1 with a path, or -1 on a null result or any
                        // exception; in both failure cases PCBWLSSTRG is null, and only the
                        // exception case fills PCBWLSGEXP.
                        if (lsfullpath == null)
                        {
                            zapcb.PCBWLSSTAS = -1;
                            zapcb.PCBWLSSTRG = null;
                        }
                        else
                        {
                            /*
                             * LocalStorage acquisition success
                             */
                            if (System.IO.Path.DirectorySeparatorChar != lsfullpath[lsfullpath.Length - 1])
                            {
                                // A separator is appended so a file name can follow directly; a
                                // path that already ends with one stays as it is. An empty path
                                // makes the index -1, which throws and ends in the catch with
                                // status -1.
                                lsfullpath = lsfullpath + System.IO.Path.DirectorySeparatorChar;
                            }
                            zapcb.PCBWLSSTAS = 1;
                            zapcb.PCBWLSSTRG = lsfullpath;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        /*
                         * LocalStorage acquisition failure
                         */
                        zapcb.PCBWLSSTAS = -1;
                        zapcb.PCBWLSGEXP = ex;
                        zapcb.PCBWLSSTRG = null;
                    }
                }
            }
            /*
             * Analyze environment variables used by CSV statement.
             */
            chars = null;
            chars = COBOLEnvironment.JMP1GENV(zapcb, "@CBR_CSV_TYPE", 0);
            // Any other value, including unset, selects PCBVCMM1, so PCBWCVST is always assigned
            // here.
            if (chars == "MODE-2")
            {
                zapcb.PCBWCVST = PCBVCMM2;
            }
            else if (chars == "MODE-3")
            {
                zapcb.PCBWCVST = PCBVCMM3;
            }
            else if (chars == "MODE-4")
            {
                zapcb.PCBWCVST = PCBVCMM4;
            }
            else
            {
                zapcb.PCBWCVST = PCBVCMM1;
            }

	        chars = null;
	        chars = COBOLEnvironment.JMP1GENV(zapcb, "@CBR_CSV_OVERFLOW_MESSAGE", 0);
	        // The flag is set when the variable is "NO", so a true PCBBCOFM corresponds to the
	        // value NO.
	        if (chars == "NO")
	        {
		        zapcb.PCBBCOFM = true;
	        }

            /*
             * Analyze environment variables used by Accept statement.
             */
            chars = null;
            chars = COBOLEnvironment.JMP1GENV(zapcb, "@CBR_ACCEPT_COMPATIBILITY", 0);
            // Accept.JMP2ACCP reads PCBBACMP: with it set, a short console line read for SYSIN is
            // padded with blanks instead of being followed by another line.
            if (chars == "MF")
            {
                zapcb.PCBBACMP = true;
            }
        }

        /// <summary>
        /// Runs over PCBWDSPEVFLG.Length target indexes. A local or remote parse result triggers
        /// yConfirmEventlog, and the level is read only when PCBWDSPEVFLG is true for that index
        /// afterwards. An unset or malformed output variable skips the index without touching its
        /// fields.
        /// </summary>
        internal static void yAnalyzeDisplayEventVariable(PCB zapcb)
        {
            int zadspevdst;
            bool zahitenv = false;


            for (zadspevdst = 0; zadspevdst < zapcb.PCBWDSPEVFLG.Length; zadspevdst++)
            {
                eDisplayEventlogEnvVar eDspEvEnvKbn;
                eDspEvEnvKbn = yAnalyzeDisplayEventlogOutput(zapcb, zadspevdst);
                switch (eDspEvEnvKbn)
                {
                    // Local and remote take the same path here; the difference is carried by
                    // PCBWDSPEVMN, which the parser fills only for the remote form.
                    case eDisplayEventlogEnvVar.EVENTLOG_REMOTEOUTPUT:
                        zahitenv = true;
                        break;
                    case eDisplayEventlogEnvVar.EVENTLOG_LOCALOUTPUT:
                        zahitenv = true;
                        break;
                    case eDisplayEventlogEnvVar.EVENTLOG_NULL:
                        zahitenv = false;
                        break;
                    default:
                        zahitenv = false;
                        break;
                }
                if (zahitenv == true)
                {
                    /*
                     * Confirm specified Event Log
                     */
                    yConfirmEventlog(zapcb, zadspevdst);
                    if (zapcb.PCBWDSPEVFLG[zadspevdst])
                    {
                        /*
                         * Confirmation successful.
                         * Set Logging Level
                         */
                        ySetDisplayEventlogEnvVal(zapcb, zadspevdst);
                    }
                }
            }
        }

        /// <summary>
        /// Parse result for one output variable: no event log output, output to the local
        /// Application log, or output with a name given in parentheses.
        /// </summary>
        private enum eDisplayEventlogEnvVar
        {
            EVENTLOG_NULL = 0,
            EVENTLOG_LOCALOUTPUT = 1,
            EVENTLOG_REMOTEOUTPUT = 2
        };
        /// <summary>
        /// Variable names per target in the order console, SYSOUT, SYSERR; zscbrdspevlv lists the
        /// level variables in the same order.
        /// </summary>
        private static readonly string[] zscbrdspout =
        {
            "@CBR_DISPLAY_CONSOLE_OUTPUT",
            "@CBR_DISPLAY_SYSOUT_OUTPUT",
            "@CBR_DISPLAY_SYSERR_OUTPUT"
        };
        private static readonly string[] zscbrdspevlv =
        {
            "@CBR_DISPLAY_CONSOLE_EVENTLOG_LEVEL",
            "@CBR_DISPLAY_SYSOUT_EVENTLOG_LEVEL",
            "@CBR_DISPLAY_SYSERR_EVENTLOG_LEVEL"
        };
        /// <summary>
        /// Level codes stored in PCBWDSPEVLV for the values "I", "W" and "E".
        /// </summary>
        private static readonly int EVENTLOG_LVI = 1;
        private static readonly int EVENTLOG_LVW = 2;
        private static readonly int EVENTLOG_LVE = 3;
        /// <summary>
        /// CSV mode codes stored in PCBWCVST for MODE-2 to MODE-4, with PCBVCMM1 as the default.
        /// </summary>
        internal static readonly int PCBVCMM1 = 0;
        internal static readonly int PCBVCMM2 = 1;
        internal static readonly int PCBVCMM3 = 2;
        internal static readonly int PCBVCMM4 = 3;

        /// <summary>
        /// Accepts "EVENTLOG" and "EVENTLOG()" as local output and "EVENTLOG(text)" as remote
        /// output, with the text stored in PCBWDSPEVMN for the index; everything else, including
        /// lowercase, returns EVENTLOG_NULL.
        /// </summary>
        private static eDisplayEventlogEnvVar yAnalyzeDisplayEventlogOutput(PCB zapcb,
                                                                      int zadspevdst)
        {
            String chars = null;

            chars = COBOLEnvironment.JMP1GENV(zapcb, zscbrdspout[zadspevdst], 0);
            // Null or fewer than 8 characters cannot hold the prefix and counts as no event log
            // output.
            if ((chars != null) && (chars.Length >= 8))
            {
                /*
                 * Is Value "EVENTLOG"?
                 */
                if ((chars[0] == 'E') &&
                    (chars[1] == 'V') &&
                    (chars[2] == 'E') &&
                    (chars[3] == 'N') &&
                    (chars[4] == 'T') &&
                    (chars[5] == 'L') &&
                    (chars[6] == 'O') &&
                    (chars[7] == 'G'))
                {
                    /*
                     * Confirm the following characters.
                     */
                    if ((chars.Length > 9) && (chars[8] == '('))
                    {
                        // Only index 9 is tested, so text after "EVENTLOG()" is ignored and
                        // "EVENTLOG()x" is still local. A 9-character "EVENTLOG(" fails the length
                        // test and, not being 8 long, returns EVENTLOG_NULL.
                        if (chars[9] == ')')
                        {
                            /*
                             * Empty parentheses: local output.
                             */
                            return eDisplayEventlogEnvVar.EVENTLOG_LOCALOUTPUT;
                        }
                        else
                        {
                            /*
                             * Check if there is a closing parenthesis at the end.
                             */
                            if (chars[chars.Length - 1] != ')')
                            {
                                /*
                                 * Not existed.
                                 */
                                return eDisplayEventlogEnvVar.EVENTLOG_NULL;
                            }

                            // Drops the 9-character prefix and the final ')': "EVENTLOG(host1)"
                            // has length 15 and Substring(9, 5) yields "host1". Inner parentheses
                            // survive, so "EVENTLOG(a(b))" stores "a(b)".
                            zapcb.PCBWDSPEVMN[zadspevdst] = chars.Substring(9, chars.Length - 10);
                            return eDisplayEventlogEnvVar.EVENTLOG_REMOTEOUTPUT;
                        }
                    }
                    else
                    {
                        /*
                         * Is default Event Log specified???
                         */
                        if (chars.Length == 8)
                        {
                            /*
                             * No parentheses: local output.
                             */
                            return eDisplayEventlogEnvVar.EVENTLOG_LOCALOUTPUT;
                        }
                        else
                        {
                            /*
                             * Not specified as environment variale.
                             */
                            return eDisplayEventlogEnvVar.EVENTLOG_NULL;
                        }
                    }
                }
                else
                {
                    /*
                     * Not specified as environment variale.
                     */
                    return eDisplayEventlogEnvVar.EVENTLOG_NULL;
                }
            }
            else
            {
                /*
                 * Not specified as environment variale
                 */
                return eDisplayEventlogEnvVar.EVENTLOG_NULL;
            }
        }

        /// <summary>
        /// Sets PCBWDSPEVFLG for the index when a check finds the log, and never clears it. With
        /// text in PCBWDSPEVMN it first checks the Application log on that machine and, failing
        /// that, the local Application log, so an absent remote log still enables output when the
        /// local one exists. Exceptions are stored per index in PCBWDSPREMOTEOUTEXCEPTION or
        /// PCBWDSPLOCALOUTEXCEPTION and count as not found.
        /// </summary>
        private static void yConfirmEventlog(PCB zapcb, int zadspevdst)
        {
            bool zaevlflg = false;
            bool zahitenv = false;

            /*
             * Confirm the Event Log specified with Environment Variable
             */
            if (zapcb.PCBWDSPEVMN[zadspevdst] != null)
            {
                /*
                 * If environment variable is specified, remote output
                 */
                /*
                 * Is specified Event Log existed?
                 */
                zaevlflg = false;
                try
                {
                    // EventLog.Exists(logName, machineName) treats the stored text as a machine
                    // name; an exception leaves zaevlflg false.
                    zaevlflg = EventLog.Exists("Application", zapcb.PCBWDSPEVMN[zadspevdst]);
                }
                catch (Exception e)
                {
                    zapcb.PCBWDSPREMOTEOUTEXCEPTION[zadspevdst] = e;
                }
                if (zaevlflg)
                {
                    /*
                     * Remote Event Log exists.
                     */
                    zahitenv = true;
                }
                else
                {
                    zahitenv = false;

                    /*
                     * Is existed?
                     */
                    try
                    {
                        // Local fallback; zaevlflg is still false here if the remote check threw.
                        zaevlflg = EventLog.Exists("Application");
                    }
                    catch (Exception e)
                    {
                        zapcb.PCBWDSPLOCALOUTEXCEPTION[zadspevdst] = e;
                    }
                    if (zaevlflg)
                    {
                        zahitenv = true;
                    }
                    else
                    {
                        zahitenv = false;
                    }
                }
            }
            else
            {
                /*
                 * Local Output
                 */
                zaevlflg = false;

                /*
                 * Is Default Event Log "Application" existed???
                 */
                try
                {
                    // Local form: only the default Application log on this machine is checked.
                    zaevlflg = EventLog.Exists("Application");
                }
                catch (Exception e)
                {
                    zapcb.PCBWDSPLOCALOUTEXCEPTION[zadspevdst] = e;
                }
                if (zaevlflg)
                {
                    zahitenv = true;
                }
                else
                {
                    zahitenv = false;
                }
            }
            // A false result leaves PCBWDSPEVFLG at its previous value, which the caller then
            // reads.
            if (zahitenv)
            {
                /*
                 * Event Log OK.
                 */
                zapcb.PCBWDSPEVFLG[zadspevdst] = true;
            }
        }

        /// <summary>
        /// Reads the level variable for the index; exactly "I", "W" or "E" store 1, 2 or 3 in
        /// PCBWDSPEVLV.
        /// </summary>
        private static void ySetDisplayEventlogEnvVal(PCB zapcb, int zadspevdst)
        {
            String chars = null;

            chars = COBOLEnvironment.JMP1GENV(zapcb, zscbrdspevlv[zadspevdst], 0);
            if (chars != null)
            {
                switch (chars)
                {
                    case "I":
                        zapcb.PCBWDSPEVLV[zadspevdst] = EVENTLOG_LVI;
                        break;
                    case "W":
                        zapcb.PCBWDSPEVLV[zadspevdst] = EVENTLOG_LVW;
                        break;
                    case "E":
                        zapcb.PCBWDSPEVLV[zadspevdst] = EVENTLOG_LVE;
                        break;
                    // Other values, like an unset variable, leave the previous level in place.
                    default:
                        break;
                }
            }
        }
    }
}
