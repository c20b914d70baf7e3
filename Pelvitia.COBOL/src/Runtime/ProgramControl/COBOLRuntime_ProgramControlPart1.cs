namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Text;
    using System.IO;

    /// <summary>
    /// DISPLAY statement, the counterpart of Accept.JMP2ACCP.
    /// </summary>
    public sealed class Display
    {
        private const ulong ZCNOADV = 0x0000000000000001UL;
        private const ulong ZCENVNAM = 0x0000000000000002UL;
        private const ulong ZCENVVAL = 0x0000000000000004UL;
        private const ulong ZCARGNUM = 0x0000000000000010UL;
        private const ulong ZCSYSERR = 0x0000000000000020UL;
        private const ulong ZCSYSOUT = 0x0000000000000040UL;
        private const ulong ZCCNSL = 0x0000000000000080UL;
        private const ulong ZCEXCEPT = 0x0000000000800000UL;
        private const ulong ZCNATIONAL = 0x0000000000004000UL;

        /* Indexes of the PCBWDSPEV* tables (the order of AnalyzeEnvironment). */
        private const int ZCEVCNSL = 0;
        private const int ZCEVSOUT = 1;
        private const int ZCEVSERR = 2;

        /* Event log levels of AnalyzeEnvironment. */
        private const int ZCEVLVW = 2;
        private const int ZCEVLVE = 3;

        private Display()
        {
        }

        /// <summary>
        /// Handles one DISPLAY of zaoutdata; zaflag picks the target, checked in the order SYSOUT,
        /// CONSOLE, SYSERR, ARGUMENT-NUMBER, ENVIRONMENT-NAME, ENVIRONMENT-VALUE, so the first
        /// matching bit wins. Bit 0x01 is NO ADVANCING, 0x4000 a national item and 0x800000 ON
        /// EXCEPTION. SYSOUT goes to the console when zaddname is "SYSOUT  ", otherwise to the
        /// file named by the environment variable of that DD name. Returns 0 on success and -1
        /// when an environment value cannot be set.
        /// </summary>
        public static int JMP2DISP(ILI zaili, ulong zaflag, String zaddname, COBOLData zaoutdata)
        {
            PCB zapcb;
            RCB zarcb;
            String chars;
            zapcb = zaili.ILILIAA.LIAPCBA;
            zarcb = zaili.ILIRCBA;
            // Every target abends with code 170 when PCBBSQLCLR is set.
            if (0 != (zaflag & ZCSYSOUT))
            {
                /* DISPLAY UPON SYSOUT */
                if (zapcb.PCBBSQLCLR)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 170, 0, null, new String[] { "DISPLAY:UPON SYSOUT" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, msg);
                }
                // The output target is bound once per PCB under lock 32; RCBBOTFG lets later calls
                // on this RCB skip the lock.
                if (!zarcb.RCBBOTFG)
                {
                    StaticLock.JMP1SSYC(zapcb, 1, 32);
                    try
                    {
                        if (!zapcb.PCBBOTFG)
                        {
                            // The DD name is compared with the eight-character padded "SYSOUT  ";
                            // any other name is written to a file found by that name.
                            if ("SYSOUT  " != zaddname)
                            {
                                /* Link a file. */
                                yOpenFile(zaili, zaddname);
                                zapcb.PCBBFLOT = true;
                            }
                            else
                            {
                                if (null == zapcb.PCBWDSPIOBJ)
                                {
                                    /* Create a console output instance. */
                                    yAsmLoadCreateObject(zarcb);
                                }
                            }
                            zapcb.PCBWDDOT = zaddname;
                            zapcb.PCBBOTFG = true;
                        }
                    }
                    finally
                    {
                        StaticLock.JMP1SSYC(zapcb, 3, 32);
                    }
                    zarcb.RCBBOTFG = true;
                }
                chars = yGetText(zaili, zaflag, zaoutdata);
                // File writes and console writes are serialized under different lock numbers, 52
                // and 9, as the reads of Accept are.
                if (zapcb.PCBBFLOT)
                {
                    StaticLock.JMP1SSYC(zapcb, 1, 52);
                    try
                    {
                        yWriteFile(zaili, zapcb.PCBWDDOT, zaflag, chars);
                    }
                    finally
                    {
                        StaticLock.JMP1SSYC(zapcb, 3, 52);
                    }
                }
                else
                {
                    StaticLock.JMP1SSYC(zapcb, 1, 9);
                    try
                    {
                        if (zapcb.PCBWDSPEVFLG[ZCEVSOUT])
                        {
                            yWriteEventLog(zaili, ZCEVSOUT, zapcb.PCBWDDOT, chars);
                        }
                        else
                        {
                            zapcb.PCBWDSPIOBJ.JMP1CNSL_WRITE(zaili, zaflag & ZCNOADV, zapcb.PCBWDDOT, chars);
                        }
                    }
                    finally
                    {
                        StaticLock.JMP1SSYC(zapcb, 3, 9);
                    }
                }
            }
            else if (0 != (zaflag & ZCCNSL))
            {
                /* DISPLAY UPON CONSOLE */
                if (zapcb.PCBBSQLCLR)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 170, 0, null, new String[] { "DISPLAY:UPON CONSOLE" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, msg);
                }

                // Checked without the lock first, then again under lock 32, so the console object
                // is created only once.
                if (null == zapcb.PCBWDSPIOBJ)
                {
                    StaticLock.JMP1SSYC(zapcb, 1, 32);
                    try
                    {
                        if (null == zapcb.PCBWDSPIOBJ)
                        {
                            /* Create a console output instance. */
                            yAsmLoadCreateObject(zarcb);
                        }
                    }
                    finally
                    {
                        StaticLock.JMP1SSYC(zapcb, 3, 32);
                    }
                }

                chars = yGetText(zaili, zaflag, zaoutdata);
                StaticLock.JMP1SSYC(zapcb, 1, 9);
                try
                {
                    if (zapcb.PCBWDSPEVFLG[ZCEVCNSL])
                    {
                        yWriteEventLog(zaili, ZCEVCNSL, "CONSOLE ", chars);
                    }
                    else
                    {
                        zapcb.PCBWDSPIOBJ.JMP1CNSL_WRITE(zaili, zaflag & ZCNOADV, "CONSOLE ", chars);
                    }
                }
                finally
                {
                    StaticLock.JMP1SSYC(zapcb, 3, 9);
                }
            }
            else if (0 != (zaflag & ZCSYSERR))
            {
                /* DISPLAY UPON SYSERR */
                if (zapcb.PCBBSQLCLR)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 170, 0, null, new String[] { "DISPLAY:UPON SYSERR" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, msg);
                }

                chars = yGetText(zaili, zaflag, zaoutdata);
                StaticLock.JMP1SSYC(zapcb, 1, 9);
                try
                {
                    if (zapcb.PCBWDSPEVFLG[ZCEVSERR])
                    {
                        yWriteEventLog(zaili, ZCEVSERR, "SYSERR  ", chars);
                    }
                    else
                    {
                        // The error console is the message console of the runtime messages.
                        IComMessageConsole zacons = COBOLMessage.yGetMessageConsole(zapcb);
                        if (null == zacons)
                        {
                            yAsmLoadErrorAbend(zarcb, zapcb.PCBWMESSOBJEXP);
                        }
                        zacons.JMP1MESS_WRITE(zapcb, chars, (0 != (zaflag & ZCNOADV)) ? 1u : 0u);
                    }
                }
                finally
                {
                    StaticLock.JMP1SSYC(zapcb, 3, 9);
                }
            }
            else if (0 != (zaflag & ZCARGNUM))
            {
                /* DISPLAY UPON ARGUMENT-NUMBER */
                if (zapcb.PCBBSQLCLR)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 170, 0, null, new String[] { "DISPLAY:ARGUMENT NUMBER" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, msg);
                }
                // The item is the 4-byte binary in machine byte order that ACCEPT FROM
                // ARGUMENT-NUMBER writes; it becomes the position of the next ACCEPT FROM
                // ARGUMENT-VALUE.
                zarcb.RCBWARGN = BitConverter.ToUInt32(zaoutdata.Block, zaoutdata.Offset);
            }
            else if (0 != (zaflag & ZCENVNAM))
            {
                /* DISPLAY UPON ENVIRONMENT-NAME */
                if (zapcb.PCBBSQLCLR)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 170, 0, null, new String[] { "DISPLAY:ENVIRONMENT NAME" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, msg);
                }
                // Trailing blanks are not part of the name; the name is used by the next ACCEPT
                // FROM or DISPLAY UPON ENVIRONMENT-VALUE of this run unit.
                zarcb.RCBWENVN = yGetText(zaili, zaflag, zaoutdata).TrimEnd(' ');
            }
            else if (0 != (zaflag & ZCENVVAL))
            {
                /* DISPLAY UPON ENVIRONMENT-VALUE */
                if (zapcb.PCBBSQLCLR)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 170, 0, null, new String[] { "DISPLAY:ENVIRONMENT VALUE" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, msg);
                }

                Exception except;
                String value = yGetText(zaili, zaflag, zaoutdata).TrimEnd(' ');
                // The name comes from the last DISPLAY UPON ENVIRONMENT-NAME; without one, or when
                // the environment refuses the value, nothing is set.
                if (0 != COBOLEnvironment.SetEnvironmentValue(zarcb, zarcb.RCBWENVN, value, out except))
                {
                    if (0 != (zaflag & ZCEXCEPT))
                    {
                        /* ON EXCEPTION */
                        return -1;
                    }
                    else
                    {
                        /* Message code = 0026 */
                        COBOLMessage.JMP1MESS(zarcb, 26, 0, except,
                            new String[] { "ENVIRONMENT-VALUE", "DISPLAY", except == null ? null : except.Message });
                        return -1;
                    }
                }
            }
            else
            {
                /* Abend code = 9999 */
                Abend.JMP1ABND(zapcb, 9999, null);
            }
            return 0;
        }

        /// <summary>
        /// The item as text, decoded with the national or the alphanumeric encoding of the program.
        /// </summary>
        private static String yGetText(ILI zaili, ulong zaflag, COBOLData zaoutdata)
        {
            if (0 != (zaflag & ZCNATIONAL))
            {
                return zaili.ILILIAA.LIAENCODING_N.GetString(zaoutdata.Block, zaoutdata.Offset, zaoutdata.Length);
            }
            return zaili.ILILIAA.LIAENCODING_X.GetString(zaoutdata.Block, zaoutdata.Offset, zaoutdata.Length);
        }

        /// <summary>
        /// Loads the ConsoleIO assembly and stores both the assembly and the DisplayConsole
        /// instance in the PCB, which later writes use.
        /// </summary>
        private static void yAsmLoadCreateObject(RCB zarcb)
        {
            Assembly asm;
            GetAssembly.JMP1ASMLOAD(zarcb, "ConsoleIO", out asm);
            /* PCB-WDSPAHD = asm. */
            zarcb.RCBWPCBA.PCBWDSPAHD = asm;
            Object instance;
            GetAssembly.JMP1CREATEOBJ(
                zarcb, asm, "Pelvitia.COBOL.Runtime.ProgramControl.DisplayConsole", out instance);
            /* PCB-WDSPIOBJ = instance. */
            zarcb.RCBWPCBA.PCBWDSPIOBJ = (IComDisplayConsole)instance;
        }

        /// <summary>
        /// The message console could not be loaded: ends the run with message 97, as a failed
        /// load of the display console does.
        /// </summary>
        private static void yAsmLoadErrorAbend(RCB zarcb, Exception zaexcp)
        {
            String zamsg = COBOLMessage.JMP1MESS(zarcb, 97, 0x80000000u, zaexcp,
                new String[] { "NOT-INSTALLED", "Pelvitia.COBOL.Runtime.ProgramControl.MessageConsole" });
            Abend.JMP1ABND(zarcb, 97, zamsg);
        }

        /// <summary>
        /// Maps the DD name to a file path and creates the file, replacing an older one. The writer
        /// uses the alphanumeric encoding of the program (without a byte-order mark) and flushes
        /// every line. Any failure abends with code 1, naming the DD and the reason.
        /// </summary>
        private static void yOpenFile(ILI zaili, String zaddname)
        {
            String zaFileName = Accept.yGetFileName(zaili, zaddname);
            FileStream fs = null;
            String zamsg;
            /*=================================================
             * File output
             */
            try
            {
                fs = new FileStream(zaFileName, FileMode.Create, FileAccess.Write, FileShare.Read);

                /*
                 * Keep the instance of FileStream in the PCB for CDLL-releasing.
                 */
                zaili.ILILIAA.LIAPCBA.PCBWDSFS = fs;
                Encoding zaenc = zaili.ILILIAA.LIAENCODING_X;
                if (zaenc.CodePage == Encoding.UTF8.CodePage)
                {
                    zaenc = new UTF8Encoding(false);
                }
                zaili.ILILIAA.LIAPCBA.PCBWMOFC = zaenc;
                StreamWriter sw = new StreamWriter(fs, zaenc);
                sw.AutoFlush = true;
                zaili.ILILIAA.LIAPCBA.PCBWDSSW = sw;
            }
            catch (Exception ex)
            {
                // The stream is closed only on failure, so a half-set-up file is not left open.
                if (fs != null)
                {
                    fs.Close();
                }

                zamsg = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 1, (uint)0, ex, new String[] { zaddname, ex.Message });
                /* Abend-Code = 0001 */
                Abend.JMP1ABND(zaili.ILIRCBA, 1, zamsg, ex);
            }
            /*=================================================*/
        }

        /// <summary>
        /// Writes one line (or, with NO ADVANCING, the text alone) to the linked file; a write
        /// error abends with code 16.
        /// </summary>
        private static void yWriteFile(ILI zaili, String zaddname, ulong zaflag, String chars)
        {
            StreamWriter sw = zaili.ILILIAA.LIAPCBA.PCBWDSSW;
            try
            {
                if (0 != (zaflag & ZCNOADV))
                {
                    sw.Write(chars);
                }
                else
                {
                    sw.WriteLine(chars);
                }
            }
            catch (Exception ex)
            {
                String zamsg = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 16, (uint)0, ex, new String[] { zaddname, ex.Message });
                Abend.JMP1ABND(zaili.ILIRCBA, 16, zamsg, ex);
            }
        }

        /// <summary>
        /// Writes the text to the Application event log chosen by @CBR_DISPLAY_xxx_OUTPUT: the log
        /// of the machine named in EVENTLOG(name) when given, falling back to the local log. The
        /// level comes from @CBR_DISPLAY_xxx_EVENTLOG_LEVEL and the source is the name of the
        /// program that started the run environment. A write that fails on the local log as well
        /// abends with code 16.
        /// </summary>
        private static void yWriteEventLog(ILI zaili, int zadst, String zaddname, String chars)
        {
            PCB zapcb = zaili.ILILIAA.LIAPCBA;
            EventLogEntryType zatype;
            if (zapcb.PCBWDSPEVLV[zadst] == ZCEVLVE)
            {
                zatype = EventLogEntryType.Error;
            }
            else if (zapcb.PCBWDSPEVLV[zadst] == ZCEVLVW)
            {
                zatype = EventLogEntryType.Warning;
            }
            else
            {
                zatype = EventLogEntryType.Information;
            }
            String zasource = (zapcb.PCBWSTNM != null) ? zapcb.PCBWSTNM : "COBOL";

            if (zapcb.PCBWDSPEVMN[zadst] != null)
            {
                try
                {
                    using (EventLog zalog = new EventLog("Application", zapcb.PCBWDSPEVMN[zadst], zasource))
                    {
                        zalog.WriteEntry(chars, zatype);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    zapcb.PCBWDSPREMOTEOUTEXCEPTION[zadst] = ex;
                }
            }
            try
            {
                using (EventLog zalog = new EventLog("Application", ".", zasource))
                {
                    zalog.WriteEntry(chars, zatype);
                }
            }
            catch (Exception ex)
            {
                zapcb.PCBWDSPLOCALOUTEXCEPTION[zadst] = ex;
                String zamsg = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 16, (uint)0, ex, new String[] { zaddname, ex.Message });
                Abend.JMP1ABND(zaili.ILIRCBA, 16, zamsg, ex);
            }
        }
    }
}
