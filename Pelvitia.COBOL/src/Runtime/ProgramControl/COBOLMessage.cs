namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using Pelvitia.COBOL.Runtime.SQL;

    /// <summary>
    /// Severity letters of the runtime messages: I information, W warning, E error, U unrecoverable.
    /// A caller passes one where the message takes its severity from the caller.
    /// </summary>
    public enum Msgid
    {
        I,
        W,
        E,
        U
    }

    /// <summary>
    /// Builds the runtime messages "JMPnnnnI-S text" from the message table and writes them to the
    /// error console through the ConsoleIO plug-in's MessageConsole. It never abends: when the
    /// plug-in cannot be loaded, or no PCB exists yet, the text goes to the standard error stream.
    /// </summary>
    public sealed class COBOLMessage
    {
        /// <summary>
        /// Request codes of JMP0LCSG; LSSTRGET returns a text of the local string table.
        /// </summary>
        public enum LCSGMode
        {
            LSSTRGET = 0
        }

        /// <summary>
        /// Module whose local string table JMP0LCSG reads; ODBC is the table of the SQL runtime
        /// errors, shared by the ODBC and ADO.NET paths.
        /// </summary>
        public enum LCSGCallModule
        {
            ODBC = 0
        }

        /* Numbers of the SQL runtime error texts: the SqlConst.ZC_LCSG_x message numbers. */
        public const int LSMESNO_CALLSQLERROR1 = SqlConst.ZC_LCSG_INVHANDLE;
        public const int LSMESNO_CALLSQLERROR2 = SqlConst.ZC_LCSG_NODATA;
        public const int LSMESNO_CALLSQLERROR3 = SqlConst.ZC_LCSG_SAMECNN;
        public const int LSMESNO_CALLSQLERROR4 = SqlConst.ZC_LCSG_MAXCNN;
        public const int LSMESNO_CALLSQLERROR5 = SqlConst.ZC_LCSG_NOTCNN;
        public const int LSMESNO_CALLSQLERROR6 = SqlConst.ZC_LCSG_NOTCUROPEN;
        public const int LSMESNO_CALLSQLERROR7 = SqlConst.ZC_LCSG_NOTPREPARE;
        public const int LSMESNO_CALLSQLERROR8 = SqlConst.ZC_LCSG_CUROPENED;
        public const int LSMESNO_CALLSQLERROR9 = SqlConst.ZC_LCSG_CLSDYNSQL;
        public const int LSMESNO_CALLSQLERROR10 = SqlConst.ZC_LCSG_CNNUSING;
        public const int LSMESNO_CALLSQLERROR11 = SqlConst.ZC_LCSG_FORMAXVAL;
        public const int LSMESNO_CALLSQLERROR12 = SqlConst.ZC_LCSG_FORMINVAL;
        public const int LSMESNO_CALLSQLERROR13 = SqlConst.ZC_LCSG_ADOINVCUR;
        public const int LSMESNO_CALLSQLERROR14 = SqlConst.ZC_LCSG_ADOSQLSTATEMENTERR;
        public const int LSMESNO_CALLSQLERROR15 = SqlConst.ZC_LCSG_ADONOFETCHUPDATE;
        public const int LSMESNO_CALLSQLERROR16 = SqlConst.ZC_LCSG_ADONOTABLE;
        public const int LSMESNO_CALLSQLERROR17 = SqlConst.ZC_LCSG_WARNINGVARIABLELENGTH;
        public const int LSMESNO_CALLSQLERROR18 = SqlConst.ZC_LCSG_ADOOVERSIZEDATA;
        public const int LSMESNO_CALLSQLERROR21 = SqlConst.ZC_LCSG_ADOCONCURRENCYERR;
        public const int LSMESNO_CALLSQLERROR23 = SqlConst.ZC_LCSG_ADODATEFMTERR;
        public const int LSMESNO_CALLSQLERROR24 = SqlConst.ZC_LCSG_ADOFETHLINERR;
        public const int LSMESNO_CALLSQLERROR25 = SqlConst.ZC_LCSG_MULTIROWSQLCD;

        /// <summary>
        /// Flag bit that adds the process and thread ids after the message code.
        /// </summary>
        private const uint ZCLOCATE = 0x80000000u;

        /// <summary>
        /// Severity mark of the table: the severity letter is the caller's first insert, which is
        /// then dropped from the inserts (file, sort and conversion messages pass "I", "E" or "U").
        /// </summary>
        private const char ZCSEVINS = '*';

        /// <summary>
        /// Inserts a text may name; missing inserts are shown empty.
        /// </summary>
        private const int ZCMAXINS = 8;

        /// <summary>
        /// Set while this thread writes a message, so that a message raised on the way (a lock
        /// failure, for example) goes straight to the standard error stream instead of looping.
        /// </summary>
        [ThreadStatic]
        private static bool zsinmess;

        /// <summary>
        /// Runtime messages: number, severity letter (or ZCSEVINS) and text with {n} inserts.
        /// </summary>
        private static readonly Dictionary<int, KeyValuePair<char, string>> zsmsgtbl =
            new Dictionary<int, KeyValuePair<char, string>>();

        /// <summary>
        /// SQL runtime error texts read by JMP0LCSG, by LSMESNO number.
        /// </summary>
        private static readonly Dictionary<int, string> zslcsgtbl = new Dictionary<int, string>();

        static COBOLMessage()
        {
            /* program control */
            yAdd(1, 'U', "The file assigned to '{0}' cannot be used. {1}");
            yAdd(2, 'U', "A logic error was detected in program '{0}'.");
            yAdd(12, 'U', "A system error was detected in program '{0}'.");
            yAdd(15, 'U', "Program '{0}' cannot be called. {1}");
            yAdd(16, 'U', "An input-output error occurred on '{0}'. {1}");
            yAdd(19, 'U', "EXTERNAL data '{0}' of {1} does not match its declaration in {2}.{3}");
            yAdd(22, 'U', "EXTERNAL file '{0}' of {1} does not match its declaration in {2}. {3}");
            yAdd(26, 'W', "{0} is not available for the {1} statement. {2}");
            yAdd(34, 'U', "Thread synchronization failed. {0}");
            yAdd(68, 'U', "The runtime licence has expired. {0}");
            yAdd(69, 'U', "The program cannot run with this runtime. {0}");
            yAdd(72, 'U', "The program does not match the runtime product. {0}");
            yAdd(75, 'U', "The DECIMAL mode of the program does not match the environment. {0} {1} {2}");
            yAdd(86, ZCSEVINS, "Character conversion failed. {0}");
            yAdd(97, 'U', "A runtime component cannot be used. {0} {1}");
            yAdd(99, 'U', "The program ended abnormally. CODE={0}");
            yAdd(106, 'I', "The job control text has no lines.");
            yAdd(170, 'U', "{0} cannot be used while the runtime is hosted in the database server.");
            yAdd(171, 'U', "{0} cannot be used in the cloud environment.");
            yAdd(200, ZCSEVINS, "The end of the SYSIN input was reached.");
            yAdd(204, 'I', "Job step {0} of {1} starts. {2} {3}");
            yAdd(221, 'I', "{0} {1}");
            yAdd(231, 'U', "Pointer error. {0}");
            yAdd(253, 'U', "The value of @CBR_JOBDATE is invalid.");
            /* STRING, UNSTRING */
            yAdd(260, 'U', "{0} statement: operand {1} cannot be converted. {2}");
            yAdd(261, 'U', "{0} statement: the pointer is out of range.");
            yAdd(262, 'W', "{0} statement: data remains in the sending item.");
            yAdd(263, 'W', "UNSTRING statement: receiving item {0} is too short.");
            /* files */
            yAdd(301, 'U', "An input-output error occurred on file {0}. {1}");
            yAdd(302, 'U', "An input-output error occurred on file {0}.");
            yAdd(310, ZCSEVINS, "{0} of file {1} failed. {2}");
            yAdd(311, ZCSEVINS, "The assignment of file {0} is invalid. {1}");
            yAdd(313, ZCSEVINS, "{0} of file {1} is not allowed. {2}");
            yAdd(315, ZCSEVINS, "{0} of file {1} failed in the database. {2}");
            yAdd(320, ZCSEVINS, "{0} of file {1} failed. {2}");
            yAdd(321, ZCSEVINS, "AT END condition on file {0} without an AT END phrase.");
            yAdd(322, ZCSEVINS, "Key sequence error on {0} of file {1}.");
            yAdd(323, ZCSEVINS, "Duplicate key on {0} of file {1}.");
            yAdd(324, ZCSEVINS, "Record not found on {0} of file {1}.");
            yAdd(325, ZCSEVINS, "Boundary violation on {0} of file {1}.");
            yAdd(326, ZCSEVINS, "Permanent boundary violation on {0} of file {1}.");
            yAdd(327, ZCSEVINS, "{0} of file {1} ended with a warning. {2}");
            yAdd(328, ZCSEVINS, "The record length of file {0} is out of range.");
            yAdd(330, ZCSEVINS, "{0} of file {1} failed in the file system. {2}");
            yAdd(331, 'U', "File {0} cannot be processed. {1}");
            yAdd(340, 'U', "A permanent error occurred on file {0}. {1}");
            yAdd(341, 'U', "A permanent error occurred on file {0}. {1}");
            yAdd(345, 'U', "File {0} cannot be used.");
            yAdd(350, 'I', "The job composition has no lines.");
            yAdd(351, 'I', "File {0} was opened.");
            yAdd(352, 'I', "File {0} was closed.");
            yAdd(360, 'U', "The trace of file {0} failed. {1}");
            yAdd(362, 'U', "{0} of file {1} failed. {2}");
            yAdd(363, 'U', "There is not enough memory for the records of file {0}. {1}");
            yAdd(364, 'U', "The external file handler cannot be used for file {0}. {1}");
            yAdd(365, 'U', "Font {0} is defined more than once.");
            yAdd(390, 'U', "An input-output error occurred.");
            yAdd(391, ZCSEVINS, "{0} of file {1} failed.");
            yAdd(400, 'U', "File system error. {0}");
            /* SQL */
            yAdd(370, 'U', "The SQL environment cannot be used. {0}");
            yAdd(371, 'U', "The SQL setting {0} is not defined.");
            yAdd(372, 'U', "The data provider cannot be used. {0}");
            yAdd(373, 'U', "The connection cannot be opened. {0}");
            yAdd(374, 'U', "The SQL statement code is not supported.");
            yAdd(375, 'U', "The connection scope is invalid. {0}");
            yAdd(377, 'U', "{0} cannot be executed in this environment.");
            /* SORT, MERGE */
            yAdd(600, ZCSEVINS, "SORT/MERGE: there is not enough memory.");
            yAdd(601, ZCSEVINS, "SORT/MERGE failed. {0}");
            yAdd(608, ZCSEVINS, "SORT/MERGE: RELEASE failed.");
            yAdd(609, ZCSEVINS, "SORT/MERGE: RETURN failed.");
            yAdd(612, ZCSEVINS, "SORT/MERGE: RETURN after the last record.");
            yAdd(613, ZCSEVINS, "SORT/MERGE: library {0} cannot be loaded. {1}");
            yAdd(614, ZCSEVINS, "SORT/MERGE: the sort engine failed.");
            yAdd(615, ZCSEVINS, "SORT/MERGE: exclusive control failed. {0}");
            /* intrinsic functions */
            yAdd(903, 'W', "The argument of FUNCTION {0} is invalid.");
            yAdd(904, 'W', "The argument of FUNCTION {0} is invalid.");

            /* SQL runtime errors (JMP0LCSG) */
            zslcsgtbl.Add(1, "The SQL statement cannot be processed: the handle is invalid.");
            zslcsgtbl.Add(2, "No data.");
            zslcsgtbl.Add(3, "The connection name is already in use.");
            zslcsgtbl.Add(4, "The maximum number of connections is exceeded.");
            zslcsgtbl.Add(5, "The SQL statement was executed without a connection.");
            zslcsgtbl.Add(6, "The cursor is not open.");
            zslcsgtbl.Add(7, "The statement has not been prepared.");
            zslcsgtbl.Add(8, "The cursor is already open.");
            zslcsgtbl.Add(9, "The statement cannot be closed while it is executed dynamically.");
            zslcsgtbl.Add(10, "The connection is in use and cannot be released.");
            zslcsgtbl.Add(11, "The value has more integer digits than the host variable.");
            zslcsgtbl.Add(12, "The value has more decimal digits than the host variable.");
            zslcsgtbl.Add(13, "The cursor state is invalid.");
            zslcsgtbl.Add(14, "The SQL statement is invalid.");
            zslcsgtbl.Add(15, "No row has been fetched for the positioned update.");
            zslcsgtbl.Add(16, "The table of the cursor cannot be determined.");
            zslcsgtbl.Add(17, "The variable-length host variable was truncated.");
            zslcsgtbl.Add(18, "The data does not fit in the host variable.");
            zslcsgtbl.Add(19, "Data provider error: '");
            zslcsgtbl.Add(20, "The result has more than one row.");
            zslcsgtbl.Add(21, "The row was changed by another user.");
            zslcsgtbl.Add(22, "An earlier error prevents the statement.");
            zslcsgtbl.Add(23, "The date or time value has an invalid format.");
            zslcsgtbl.Add(24, "The row position of the fetch is out of range.");
            zslcsgtbl.Add(25, "The result has more than one row.");
            zslcsgtbl.Add(26, "The connection cannot be enlisted in the transaction.");
        }

        private COBOLMessage()
        {
        }

        private static void yAdd(int zano, char zasev, string zatext)
        {
            zsmsgtbl.Add(zano, new KeyValuePair<char, string>(zasev, zatext));
        }

        /// <summary>
        /// Builds message zano with the inserts and writes it to the error console; returns the
        /// text. zaexception is the cause the caller hands on with the abend; it is not part of
        /// the text (callers pass its Message as an insert where it belongs there).
        /// </summary>
        public static string JMP1MESS(PCB zapcb, int zano, uint zaflag, Exception zaexception,
                                      params string[] zapadtext)
        {
            string zamsg = yEditMessage(zano, zaflag, zapadtext);
            yWriteMessage(zapcb, zamsg);
            return zamsg;
        }

        /// <summary>
        /// RCB form; the message goes through the PCB of the run unit.
        /// </summary>
        public static string JMP1MESS(RCB zarcb, int zano, uint zaflag, Exception zaexception,
                                      params string[] zapadtext)
        {
            return JMP1MESS(zarcb == null ? null : zarcb.RCBWPCBA, zano, zaflag, zaexception, zapadtext);
        }

        /// <summary>
        /// Form with the severity given by the caller, for messages that take their severity from
        /// the first insert.
        /// </summary>
        public static string JMP1MESS(RCB zarcb, int zano, uint zaflag, Exception zaexception,
                                      Msgid zamsgid, params string[] zapadtext)
        {
            string[] zains = new string[(zapadtext == null ? 0 : zapadtext.Length) + 1];
            zains[0] = zamsgid.ToString();
            if (zapadtext != null)
            {
                Array.Copy(zapadtext, 0, zains, 1, zapadtext.Length);
            }
            return JMP1MESS(zarcb, zano, zaflag, zaexception, zains);
        }

        /// <summary>
        /// Returns text zano of the local string table of zamodule; nothing is written.
        /// </summary>
        public static string JMP0LCSG(PCB zapcb, LCSGMode zamode, LCSGCallModule zamodule, int zano)
        {
            string zatext;
            if (zamode == LCSGMode.LSSTRGET && zamodule == LCSGCallModule.ODBC &&
                zslcsgtbl.TryGetValue(zano, out zatext))
            {
                return zatext;
            }
            return "SQL runtime error " + zano.ToString() + ".";
        }

        /// <summary>
        /// "JMPnnnnI-S [PID:pppppppp TID:tttttttt] text". A number missing from the table keeps
        /// its inserts, joined by blanks, with severity U.
        /// </summary>
        private static string yEditMessage(int zano, uint zaflag, string[] zapadtext)
        {
            KeyValuePair<char, string> zaent;
            string[] zains = zapadtext ?? new string[0];
            char zasev;
            string zatext;
            if (zsmsgtbl.TryGetValue(zano, out zaent))
            {
                zasev = zaent.Key;
                zatext = zaent.Value;
            }
            else
            {
                zasev = 'U';
                zatext = null;
            }

            if (zasev == ZCSEVINS)
            {
                zasev = 'U';
                if (zains.Length > 0)
                {
                    if (!string.IsNullOrEmpty(zains[0]))
                    {
                        zasev = zains[0][0];
                    }
                    string[] zarest = new string[zains.Length - 1];
                    Array.Copy(zains, 1, zarest, 0, zarest.Length);
                    zains = zarest;
                }
            }

            object[] zaargs = new object[Math.Max(ZCMAXINS, zains.Length)];
            for (int i = 0; i < zaargs.Length; i++)
            {
                zaargs[i] = (i < zains.Length && zains[i] != null) ? zains[i] : "";
            }
            string zabody;
            if (zatext != null)
            {
                zabody = string.Format(zatext, zaargs);
            }
            else
            {
                zabody = string.Join(" ", zaargs, 0, zains.Length);
            }
            // Inserts left empty at the end leave trailing blanks behind.
            zabody = zabody.TrimEnd();

            StringBuilder zasb = new StringBuilder();
            zasb.Append("JMP").Append(zano.ToString("D4")).Append("I-").Append(zasev).Append(' ');
            if ((zaflag & ZCLOCATE) != 0)
            {
                int zapid;
                try
                {
                    zapid = Process.GetCurrentProcess().Id;
                }
                catch
                {
                    zapid = 0;
                }
                zasb.Append("[PID:").Append(zapid.ToString("X8"))
                    .Append(" TID:").Append(Thread.CurrentThread.ManagedThreadId.ToString("X8"))
                    .Append("] ");
            }
            zasb.Append(zabody);
            return zasb.ToString();
        }

        /// <summary>
        /// Writes the text: to the SQL pipe inside the database server, else through the message
        /// console, else to the standard error stream. PCBBMESS suppresses the output.
        /// </summary>
        private static void yWriteMessage(PCB zapcb, string zamsg)
        {
            if (zapcb != null && zapcb.PCBBMESS)
            {
                return;
            }
            if (zsinmess || zapcb == null)
            {
                yWriteStandardError(zamsg);
                return;
            }
            zsinmess = true;
            try
            {
                if (zapcb.PCBBSQLCLR)
                {
                    SqlContextAdapter.SendToSqlPipe(zamsg);
                    return;
                }
                IComMessageConsole zacons = yGetMessageConsole(zapcb);
                if (zacons != null)
                {
                    zacons.JMP1MESS_WRITE(zapcb, zamsg, 0u);
                }
                else
                {
                    yWriteStandardError(zamsg);
                }
            }
            catch
            {
                yWriteStandardError(zamsg);
            }
            finally
            {
                zsinmess = false;
            }
        }

        /// <summary>
        /// Loads the MessageConsole of the ConsoleIO plug-in once per PCB. A failed load is kept in
        /// PCBWMESSOBJEXP and not tried again. No lock is held: a message may be raised while a
        /// thread holds the assembly lock (53), and two threads that both load simply store the
        /// same kind of object.
        /// </summary>
        internal static IComMessageConsole yGetMessageConsole(PCB zapcb)
        {
            if (!zapcb.PCBBMESSOBJINIT)
            {
                Assembly zaasm;
                object zaobj;
                Exception zaexp;
                if (GetAssembly.JMP1ASMLOADR(zapcb, "ConsoleIO", out zaasm, out zaexp) == 0 &&
                    GetAssembly.JMP1CREATEOBJR(zapcb, zaasm,
                        "Pelvitia.COBOL.Runtime.ProgramControl.MessageConsole", out zaobj, out zaexp) == 0)
                {
                    zapcb.PCBWMESSAHD = zaasm;
                    zapcb.PCBWMESSIOBJ = zaobj as IComMessageConsole;
                }
                else
                {
                    zapcb.PCBWMESSOBJEXP = zaexp;
                }
                zapcb.PCBBMESSOBJINIT = true;
            }
            return zapcb.PCBWMESSIOBJ;
        }

        private static void yWriteStandardError(string zamsg)
        {
            try
            {
                Console.Error.WriteLine(zamsg);
            }
            catch
            {
            }
        }
    }
}
