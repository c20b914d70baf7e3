/*
 * Implements ACCEPT: JMP2ACCP picks a source from bits in zaflag and writes the result into the
 * byte range of a COBOLData item, padding any short remainder with blank patterns. SYSIN reads
 * lines either from a file whose path comes from the DD name's environment variable or from a
 * console object created by reflection. That choice is made once per PCB under a StaticLock
 * section and remembered per RCB. CONSOLE, ARGUMENT-NUMBER, ARGUMENT-VALUE and ENVIRONMENT-VALUE
 * read from the console object, the PCB and COBOLEnvironment. AgentClientAdapter separately wraps
 * an optionally loaded agent client through reflected delegates, falling back to stubs when it is
 * missing.
 */
namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    using System;
    using System.Reflection;
    using System.Text;
    using System.IO;
    using Pelvitia.COBOL.Runtime;
    using Pelvitia.COBOL;

    public sealed class Accept
    {
        /// <summary>
        /// Bits tested against zaflag. The source bits are checked in the order SYSIN, CONSOLE,
        /// ARGUMENT-NUMBER, ARGUMENT-VALUE, ENVIRONMENT-VALUE, so when several are set the first
        /// wins; ZCEXCEPT marks ON EXCEPTION, and ZCNUMERIC and ZCNATIONAL change how the item is
        /// filled.
        /// </summary>
        private const ulong ZCCNSL = 0x0000000000000080UL;
        private const ulong ZCSSIN = 0x0000000000000040UL;
        private const ulong ZCARGNUM = 0x0000000000000010UL;
        private const ulong ZCARGVAL = 0x0000000000000008UL;
        private const ulong ZCENVVAL = 0x0000000000000004UL;
        private const ulong ZCEXCEPT = 0x0000000000800000UL;
        private const ulong ZCNUMERIC = 0x0000000000008000UL;
        private const ulong ZCNATIONAL = 0x0000000000004000UL;

        private Accept()
        {
        }

        /// <summary>
        /// Returns 0 after a successful transfer and -1 when an argument or environment value is
        /// missing; other failures abend through JMP1ABND, which throws. Every branch first abends
        /// with code 170 when PCBBSQLCLR is set, and CONSOLE and the first console SYSIN setup
        /// abend with 171 when PCBBAZURE is set. With no source bit set it abends with 9999.
        /// </summary>
        public static int JMP2ACCP(ILI zaili, ulong zaflag, String zaddname,
                                   COBOLData zaindata)
        {
            PCB zapcb;
            RCB zarcb;
            String chars;
            zapcb = zaili.ILILIAA.LIAPCBA;
            zarcb = zaili.ILIRCBA;
            if (0 != (zaflag & ZCSSIN))
            {
                /* ACCEPT FROM SYSIN */
                if (zapcb.PCBBSQLCLR)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 170, 0, null, new String[] { "ACCEPT:FROM SYSIN" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, msg);
                }
                // Double-checked setup: RCBBINFG skips StaticLock section 32 once this RCB is set
                // up, and PCBBINFG inside the section lets only the first caller on the PCB open
                // the file or create the console object. Later ACCEPTs on the same PCB keep
                // reading the first DD name stored in PCBWDDIN, whatever zaddname they pass.
                if (!zarcb.RCBBINFG)
                {
                    StaticLock.JMP1SSYC(zapcb, 1, 32);
                    try
                    {
                        if (!zapcb.PCBBINFG)
                        {
                            // != on strings compares contents against "SYSIN   ", padded to eight
                            // characters; any other name, such as "INFILE  ", is read as a file
                            // whose path comes from the environment variable of that name.
                            if ("SYSIN   " != zaddname)
                            {
                                /* Link a file. */
                                yOpenFile(zaili, zaddname);
                                // PCBBFLIN selects file reading and the lock id for every later
                                // SYSIN read on this PCB.
                                zapcb.PCBBFLIN = true;
                            }
                            else
                            {
                                if (zapcb.PCBBAZURE)
                                {
                                    String msg = COBOLMessage.JMP1MESS(
                                        zarcb, 171, 0, null,
                                             new String[] { "ACCEPT:FROM SYSIN" });
                                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 171, msg);
                                }
                                if (null == zapcb.PCBWACPIOBJ)
                                {
                                    /* Create a console input instance. */
                                    yAsmLoadCreateObject(zarcb);
                                }
                            }
                            zapcb.PCBWDDIN = zaddname;
                            zapcb.PCBBINFG = true;
                        }
                    }
                    finally
                    {
                        StaticLock.JMP1SSYC(
                            zapcb, 3, 32);
                    }
                    zarcb.RCBBINFG = true;
                }
                // File and console reads are serialized under different StaticLock ids, 52 and 9;
                // the finally block picks the id again from PCBBFLIN.
                if (zapcb.PCBBFLIN)
                {
                    StaticLock.JMP1SSYC(zapcb, 1, 52);
                }
                else
                {
                    StaticLock.JMP1SSYC(zapcb, 1, 9);
                }
                try
                {
                    int reclen;
                    int next;
                    // reclen counts bytes still to fill and next is the write position in
                    // zaindata.Block, starting at the item's offset.
                    reclen = zaindata.Length;
                    next = zaindata.Offset;
                    // Non-numeric items read from a file keep reading lines while room remains, so
                    // short lines are joined; console lines are joined too unless PCBBACMP is set,
                    // and numeric items stop after one line.
                    while (0 < reclen)
                    {
                        if (zapcb.PCBBFLIN)
                        {
                            chars = yReadFile(zaili, zapcb.PCBWDDIN);
                        }
                        else
                        {
                            chars = zapcb.PCBWACPIOBJ.JMP1CNSL_READ(zaili, zapcb.PCBWDDIN);
                        }

                        // Null means no more input: for a non-numeric item read from a file
                        // message 200 is issued, and in every case the remaining bytes get blanks.
                        if (null == chars)
                        {
                            if (zapcb.PCBBFLIN)
                            {
                                if (0 == (zaflag & ZCNUMERIC))
                                {
                                    COBOLMessage.JMP1MESS(zapcb, 200, 0, null, new String[] { "E" });
                                }
                            }

                            /* Blank filling. */
                            byte[] blk;
                            if (0 != (zaflag & ZCNATIONAL))
                            {
                                blk = zaili.ILILIAA.LIABLKN;
                            }
                            else
                            {
                                blk = zaili.ILILIAA.LIABLKX;
                            }
                            // The blank pattern is written whole each step: with reclen 6 and a
                            // two-byte national pattern, i takes 0, 2 and 4.
                            for (int i = 0; i < reclen; i += blk.Length)
                            {
                                for (int j = 0; j < blk.Length; j++)
                                {
                                    zaindata.Block[next + i + j] = blk[j];
                                }
                            }
                            break;
                        }
                        else
                        {
                            byte[] chbyte;
                            if (0 != (zaflag & ZCNATIONAL))
                            {
                                // National items encode with LIAENCODING_N and others with
                                // LIAENCODING_X, so reclen is compared with the encoded byte
                                // count, not the character count.
                                chbyte = zaili.ILILIAA.LIAENCODING_N.GetBytes(chars);
                            }
                            else
                            {
                                chbyte = zaili.ILILIAA.LIAENCODING_X.GetBytes(chars);
                            }
                            // Strictly shorter than the space left: the line is copied and more
                            // may be read. Example: a 10-byte item in file mode reading "ABC"
                            // leaves reclen 7 and next 3; a following "DEFGHIJKL" fills the last 7
                            // bytes with "DEFGHIJ" and drops "KL".
                            if (reclen > chbyte.Length)
                            {
                                Buffer.BlockCopy(chbyte, 0, zaindata.Block, next, chbyte.Length);
                                next += chbyte.Length;
                                reclen -= chbyte.Length;

                                if (0 == (zaflag & ZCNUMERIC))
                                {
                                    if ((zapcb.PCBBFLIN) ||
                                        (!zapcb.PCBBACMP))
                                    {
                                        continue;
                                    }
                                }

                                /* Blank filling. */
                                byte[] blk;
                                // Numeric items pad with LIABLKX even when ZCNATIONAL is set,
                                // unlike the end-of-input padding above.
                                if (0 != (zaflag & ZCNUMERIC))
                                {
                                    blk = zaili.ILILIAA.LIABLKX;
                                    for (int i = 0; i < reclen; i += blk.Length)
                                    {
                                        for (int j = 0; j < blk.Length; j++)
                                        {
                                            zaindata.Block[next + i + j] = blk[j];
                                        }
                                    }
                                }
                                else
                                {
                                    if (0 != (zaflag & ZCNATIONAL))
                                    {
                                        blk = zaili.ILILIAA.LIABLKN;
                                    }
                                    else
                                    {
                                        blk = zaili.ILILIAA.LIABLKX;
                                    }
                                    for (int i = 0; i < reclen; i += blk.Length)
                                    {
                                        for (int j = 0; j < blk.Length; j++)
                                        {
                                            zaindata.Block[next + i + j] = blk[j];
                                        }
                                    }
                                }
                                // The item is now full, so no further line is read.
                                break;
                            }
                            // The line is at least as long as the space left and is cut to reclen,
                            // which ends the loop.
                            Buffer.BlockCopy(chbyte, 0, zaindata.Block, next, reclen);
                            reclen = 0;
                        }
                    }
                }
                finally
                {
                    if (zapcb.PCBBFLIN)
                    {
                        StaticLock.JMP1SSYC(zapcb, 3, 52);
                    }
                    else
                    {
                        StaticLock.JMP1SSYC(
                            zapcb, 3, 9);
                    }
                }
            }
            else if (0 != (zaflag & ZCCNSL))
            {
                /* ACCEPT FROM CONSOLE */
                if (zapcb.PCBBSQLCLR)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 170, 0, null, new String[] { "ACCEPT:FROM CONSOLE" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, msg);
                }

                if (zapcb.PCBBAZURE)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 171, 0, null, new String[] { "ACCEPT:FROM CONSOLE" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 171, msg);
                }

                // Same double-checked creation as for SYSIN: the null test is repeated inside
                // StaticLock section 32 before yAsmLoadCreateObject runs.
                if (null == zapcb.PCBWACPIOBJ)
                {
                    StaticLock.JMP1SSYC(zapcb, 1, 32);
                    try
                    {
                        if (null == zapcb.PCBWACPIOBJ)
                        {
                            /* Create a console input instance. */
                            yAsmLoadCreateObject(zarcb);
                        }
                    }
                    finally
                    {
                        StaticLock.JMP1SSYC(
                            zapcb, 3, 32);
                    }
                }

                StaticLock.JMP1SSYC(zapcb, 1, 9);
                try
                {
                    int reclen;
                    int next;
                    reclen = zaindata.Length;
                    next = zaindata.Offset;
                    // Exactly one line is read under the DD name "CONSOLE "; there is no loop
                    // here, so a short line is always padded and a long one cut.
                    chars = zapcb.PCBWACPIOBJ.JMP1CNSL_READ(zaili, "CONSOLE ");
                    // With no input the whole item is blank-filled.
                    if (null == chars)
                    {
                        /* Blank filling. */
                        byte[] blk;
                        if (0 != (zaflag & ZCNATIONAL))
                        {
                            blk = zaili.ILILIAA.LIABLKN;
                        }
                        else
                        {
                            blk = zaili.ILILIAA.LIABLKX;
                        }
                        for (int i = 0; i < reclen; i += blk.Length)
                        {
                            for (int j = 0; j < blk.Length; j++)
                            {
                                zaindata.Block[next + i + j] = blk[j];
                            }
                        }
                    }
                    else
                    {
                        byte[] chbyte;
                        if (0 != (zaflag & ZCNATIONAL))
                        {
                            chbyte = zaili.ILILIAA.LIAENCODING_N.GetBytes(chars);
                        }
                        else
                        {
                            chbyte = zaili.ILILIAA.LIAENCODING_X.GetBytes(chars);
                        }
                        if (reclen > chbyte.Length)
                        {
                            Buffer.BlockCopy(chbyte, 0, zaindata.Block, next, chbyte.Length);
                            next += chbyte.Length;
                            reclen -= chbyte.Length;

                            /* Blank filling. */
                            byte[] blk;
                            if (0 != (zaflag & ZCNATIONAL))
                            {
                                blk = zaili.ILILIAA.LIABLKN;
                            }
                            else
                            {
                                blk = zaili.ILILIAA.LIABLKX;
                            }
                            for (int i = 0; i < reclen; i += blk.Length)
                            {
                                for (int j = 0; j < blk.Length; j++)
                                {
                                    zaindata.Block[next + i + j] = blk[j];
                                }
                            }
                        }
                        else
                        {
                            Buffer.BlockCopy(chbyte, 0, zaindata.Block, next, reclen);
                            reclen = 0;
                        }
                    }
                }
                finally
                {
                    StaticLock.JMP1SSYC(
                        zapcb, 3, 9);
                }
            }
            else if (0 != (zaflag & ZCARGNUM))
            {
                /* ACCEPT FROM ARGUMENT-NUMBER */
                if (zapcb.PCBBSQLCLR)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 170, 0, null, new String[] { "ACCEPT:ARGUMENT NUMBER" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, msg);
                }
                // Writes four bytes from BitConverter.GetBytes(PCBWARGN) at the item's offset, in
                // the machine's byte order, with no conversion to the item's format.
                byte[] argNum = BitConverter.GetBytes(zapcb.PCBWARGN);
                Buffer.BlockCopy(
                    argNum, 0, zaindata.Block, zaindata.Offset, 4);
            }
            else if (0 != (zaflag & ZCARGVAL))
            {
                /* ACCEPT FROM ARGUMENT-VALUE */
                if (zapcb.PCBBSQLCLR)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 170, 0, null, new String[] { "ACCEPT:ARGUMENT VALUE" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, msg);
                }

                Exception except;
                // RCBWARGN picks the argument; it is advanced only after a successful copy, so a
                // failed ACCEPT leaves the position for the next one.
                String value = COBOLEnvironment.GetArgumentValue(
                    zarcb, zarcb.RCBWARGN, out except);
                if (value == null)
                {
                    // With ON EXCEPTION, -1 is returned silently; otherwise message 26 names the
                    // exception text if any and -1 is still returned, so neither path abends.
                    if (0 != (zaflag & ZCEXCEPT))
                    {
                        /* ON EXCEPTION */
                        return -1;
                    }
                    else
                    {
                        /* Message code = 0026 */
                        COBOLMessage.JMP1MESS(zarcb, 26, 0, except,
                            new String[] { "ARGUMENT-VALUE", "ACCEPT", except == null ? null : except.Message });
                        return -1;
                    }
                }
                byte[] valueBytes = zaili.ILILIAA.LIAENCODING_X.GetBytes(value);
                // Padding repeats only the first byte of LIABLKX, and a value as long as or longer
                // than the item is cut to its length: "ab" into a 5-byte item gives "ab" and three
                // blank bytes.
                if (valueBytes.Length < zaindata.Length)
                {
                    Buffer.BlockCopy(valueBytes, 0, zaindata.Block, zaindata.Offset, valueBytes.Length);
                    byte[] blk = zaili.ILILIAA.LIABLKX;
                    for (int i = valueBytes.Length; i < zaindata.Length; i++)
                    {
                        zaindata.Block[zaindata.Offset + i] = blk[0];
                    }
                }
                else
                {
                    Buffer.BlockCopy(valueBytes, 0, zaindata.Block, zaindata.Offset, zaindata.Length);
                }
                zarcb.RCBWARGN++;
            }
            else if (0 != (zaflag & ZCENVVAL))
            {
                /* ACCEPT FROM ENVIRONMENT-VALUE */
                if (zapcb.PCBBSQLCLR)
                {
                    String msg = COBOLMessage.JMP1MESS(
                        zarcb, 170, 0, null, new String[] { "ACCEPT:ENVIRONMENT VALUE" });
                    Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 170, msg);
                }

                Exception except;
                // Uses RCBWENVN as the selector, which this branch never advances, unlike RCBWARGN
                // for ARGUMENT-VALUE.
                String value = COBOLEnvironment.GetEnvironmentValue(
                    zarcb, zarcb.RCBWENVN, out except);
                if (value == null)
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
                            new String[] { "ENVIRONMENT-VALUE", "ACCEPT", except == null ? null : except.Message });
                        return -1;
                    }
                }
                byte[] valueBytes = zaili.ILILIAA.LIAENCODING_X.GetBytes(value);
                if (valueBytes.Length < zaindata.Length)
                {
                    Buffer.BlockCopy(valueBytes, 0, zaindata.Block, zaindata.Offset, valueBytes.Length);
                    byte[] blk = zaili.ILILIAA.LIABLKX;
                    for (int i = valueBytes.Length; i < zaindata.Length; i++)
                    {
                        zaindata.Block[zaindata.Offset + i] = blk[0];
                    }
                }
                else
                {
                    Buffer.BlockCopy(valueBytes, 0, zaindata.Block, zaindata.Offset, zaindata.Length);
                }
            }
            else
            {
                /* Abend code = 9999 */
                Abend.JMP1ABND(zapcb, 9999, null);
            }
            // Reached only when the chosen branch finishes without an abend or early return.
            return 0;
        }

        /// <summary>
        /// Both callers run this inside StaticLock section 32 after finding PCBWACPIOBJ null. The
        /// assembly is kept in PCBWACPAHD, and the created AcceptConsole instance, cast to
        /// IComAcceptConsole, is kept in PCBWACPIOBJ of the RCB's PCB.
        /// </summary>
        private static void yAsmLoadCreateObject(RCB zarcb)
        {
            Assembly asm;
            GetAssembly.JMP1ASMLOAD(zarcb, "ConsoleIO", out asm);
            /* PCB-WACPAHD = asm. */
            zarcb.RCBWPCBA.PCBWACPAHD = asm;
            Object instance;
            GetAssembly.JMP1CREATEOBJ(
                zarcb, asm, "Pelvitia.COBOL.Runtime.ProgramControl.AcceptConsole", out instance);
            /* PCB-WACPIOBJ = instance. */
            zarcb.RCBWPCBA.PCBWACPIOBJ = (IComAcceptConsole)instance;
        }

        /// <summary>
        /// The file path of a DD name: the value of the environment variable of that name, resolved
        /// as an assignment (local storage). Abends with code 1, naming the DD and the reason, when
        /// there is none. DISPLAY UPON SYSOUT maps its DD name the same way.
        /// </summary>
        internal static String yGetFileName(ILI zaili, String zaddname)
        {
            /*
            * Get the FileName that corresponds to DD_Name from EnvironmentVariable or LocalStorage.
            */
            String zaFileName;
            Exception zaex;
            String zamsg;
            // zadepend fills the reason in message 1; it stays "NOT ASSIGNED" when the variable is
            // unset or JMP1GTFP returns a code other than 0, -1 or -2.
            String zadepend = "NOT ASSIGNED";

            zaFileName = COBOLEnvironment.JMP1GENV(zaili.ILILIAA.LIAPCBA, zaddname, 0, out zaex);
            if (zaFileName != null)
            {
                /*
            	 * When there is setting from the environment variable, analyze the connection string.
        		 */
                String zaret;
                // JMP1GTFP resolves the variable's value to a path; any nonzero code nulls the
                // file name so the abend below runs.
                int zarc = COBOLConnectionString.JMP1GTFP(zaili.ILIRCBA.RCBWPCBA, zaFileName, out zaret, out zaex);
                if (zarc == 0)
                {
                    zaFileName = zaret;
                }
                else
                {
                    zaFileName = null;
                    if (zarc == -2)
                    {
                        zadepend = "LOCALSTORAGE ERROR";
                    }
                    else if (zarc == -1)
                    {
                        zadepend = "INVALID LOCALSTORAGE ASSIGN";
                    }
                }
            }
            if (zaFileName == null)
            {
                /* FileName read fail */
                zamsg = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 1, (uint)0, zaex, new String[] { zaddname, zadepend });
                Abend.JMP1ABND(zaili.ILIRCBA, 1, zamsg, zaex);
            }
            // Only reached with a non-null name, since JMP1ABND throws.
            return zaFileName;
        }

        /// <summary>
        /// Opens the DD file read-only while allowing others to read and write it, and stores the
        /// FileStream in PCBWACFS and a StreamReader in PCBWACSR, which yReadFile uses for later
        /// lines.
        /// </summary>
        private static void yOpenFile(ILI zaili, String zaddname)
        {
            String zaFileName = yGetFileName(zaili, zaddname);
            FileStream fs = null;
            String zamsg;
            /*=================================================
             * File input
             */
            try
            {
                fs = new FileStream(zaFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                /*
        		 * Keep the instance of FileStream in the PCB for CDLL-releasing.
        		 */
                zaili.ILILIAA.LIAPCBA.PCBWACFS = fs;
                // The reader uses a byte order mark when present and otherwise decodes with the
                // runtime's default encoding.
                zaili.ILILIAA.LIAPCBA.PCBWACSR = new StreamReader(fs, Pelvitia.COBOL.Runtime.Environment.Encoding.Default, true);
            }
            catch (Exception ex)
            {
                if (fs != null)
                {
                    fs.Close();
                }

                // Any open failure abends with code 1, giving the DD name and the exception
                // message.
                zamsg = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 1, (uint)0, ex, new String[] { zaddname, ex.Message });
                /* Abend-Code = 0001 */
                Abend.JMP1ABND(zaili.ILIRCBA, 1, zamsg, ex);
            }
            /*=================================================*/
        }

        /// <summary>
        /// Returns the next line without its terminator, or null at end of file, which JMP2ACCP
        /// treats as end of input; a read error abends with code 16.
        /// </summary>
        private static String yReadFile(ILI zaili, String zaddname)
        {
            /*
            * Read one line from the linked file.
            */
            StreamReader sr;
            String chars = null;

            sr = zaili.ILILIAA.LIAPCBA.PCBWACSR;
            try
            {
                chars = sr.ReadLine();
            }
            catch (Exception ex)
            {
                String zamsg = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 16, (uint)0, ex, new String[] { zaddname, ex.Message });
                Abend.JMP1ABND(zaili.ILIRCBA, 16, zamsg, ex);
            }
            return chars;
        }
    }

    

    /// <summary>
    /// Wraps a client type loaded by name at run time. CreateAdapter returns a lookup function from
    /// member name to delegate, and each public member resolves its delegate on first use and
    /// caches it in a field. When the assembly, type or lookup is unavailable, the stubs answer:
    /// int.MaxValue as cache period, a no-op set and a margin of 0.
    /// </summary>
    class AgentClientAdapter
    {
        /// <summary>
        /// Full assembly name for Assembly.Load, so loading needs an assembly matching its name,
        /// version, culture and key token.
        /// </summary>
        private const string AgentClientAssemblyNameString = "Pelvitia.Middleware.Services.Agent.Client,Version=2.0.0.0,Culture=neutral,PublicKeyToken=ee1f0d9ad94459d5,processorArchitecture=MSIL";
        private readonly Func<string, object> clientAdapter;
        private Func<int> getCacheEffectivePeriodAdapter;
        private Action<int> setCacheEffectivePeriodAdapter;
        private Func<string, bool, long> getMarginAdapter;
        private Action<string, long, string, string> addUsageAdapter;
        private Func<bool, bool> flushUsageAdapter;

        public int CacheEffectivePeriod
        {
            get
            {
                // Reads the field once into a local so the null test and the call use the same
                // delegate; the lock covers only the store, so two first callers may each resolve
                // one and the later store wins.
                Func<int> getCacheEffectivePeriodAdapter = this.getCacheEffectivePeriodAdapter;
                if (getCacheEffectivePeriodAdapter == null)
                {
                    // ?? uses the stub only when no client loaded; a loaded client lacking the
                    // member throws NotSupportedException from GetMemberAdapter instead.
                    getCacheEffectivePeriodAdapter = GetMemberAdapter<Func<int>>("GetCacheEffectivePeriod") ?? GetCacheEffectivePeriodStub;
                    lock (this) { this.getCacheEffectivePeriodAdapter = getCacheEffectivePeriodAdapter; }
                }
                return getCacheEffectivePeriodAdapter();
            }
            set
            {
                Action<int> setCacheEffectivePeriodAdapter = this.setCacheEffectivePeriodAdapter;
                if (setCacheEffectivePeriodAdapter == null)
                {
                    setCacheEffectivePeriodAdapter = GetMemberAdapter<Action<int>>("SetCacheEffectivePeriod") ?? SetCacheEffectivePeriodStub;
                    lock (this) { this.setCacheEffectivePeriodAdapter = setCacheEffectivePeriodAdapter; }
                }
                setCacheEffectivePeriodAdapter(value);
            }
        }

        public AgentClientAdapter(string softwareProductId, string version, string mode, string note)
        {
            // clientAdapter is fixed here; if loading failed it stays null and every member falls
            // back to its stub.
            clientAdapter = CreateAdapter(softwareProductId, version, mode, note);
        }

        public long GetMargin(string measure, bool suppressUpdateCache)
        {
            Func<string, bool, long> getMarginAdapter = this.getMarginAdapter;
            if (getMarginAdapter == null)
            {
                getMarginAdapter = GetMemberAdapter<Func<string, bool, long>>("GetMargin") ?? GetMarginStub;
                lock (this) { this.getMarginAdapter = getMarginAdapter; }
            }
            return getMarginAdapter(measure, suppressUpdateCache);
        }

        public long GetMargin(string measure)
        {
            // Delegates with suppressUpdateCache false.
            return GetMargin(measure, false);
        }

        private int GetCacheEffectivePeriodStub()
        {
            return int.MaxValue;
        }

        private void SetCacheEffectivePeriodStub(int value)
        {
        }

        private long GetMarginStub(string measure, bool suppressUpdateCache)
        {
            return 0;
        }

        private static Func<string, object> CreateAdapter(string softwareProductId, string version, string mode, string note)
        {
            Type agentClientType = LoadAgentClientType();

            // InvokeMember calls the static CreateAdapter with the four strings; a result that is
            // not a Func<string, object> becomes null through as. Exceptions from this call are
            // not caught, unlike loading.
            return agentClientType == null
                ? null
                : agentClientType.InvokeMember(
                    "CreateAdapter", BindingFlags.InvokeMethod, null, null, new[] { softwareProductId, version, mode, note })
                        as Func<string, object>;
        }

        private static Type LoadAgentClientType()
        {
            try
            {
                // Any load failure returns null, and GetType returns null when the type is not in
                // the assembly, so both lead to the stubs.
                return Assembly.Load(AgentClientAssemblyNameString).GetType(
                    "Pelvitia.Middleware.Services.Agent.Client.FMWSAgentClient");
            }
            catch
            {
                return null;
            }
        }

        private MemberAdapterType GetMemberAdapter<MemberAdapterType>(string memberName)
            where MemberAdapterType : class
        {
            Func<string, object> clientAdapter = this.clientAdapter;

            if (clientAdapter == null)
            {
                return null;
            }

            // The lookup's result must match the requested delegate type, e.g. "GetMargin" must
            // give a Func<string, bool, long>; otherwise NotSupportedException is thrown.
            MemberAdapterType memberAdapterInfo = clientAdapter(memberName) as MemberAdapterType;

            if (memberAdapterInfo == null)
            {
                throw new NotSupportedException();
            }

            return memberAdapterInfo;
        }
    }
}
