namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// The implementation of the console accept facility.
    /// </summary>
    public sealed class AcceptConsole : IComAcceptConsole
    {
        /// <summary>
        /// Read a line from the console by calling Console.ReadLine().
        /// </summary>
        /// <param name="zaili">The address of the ILI.</param>
        /// <param name="zaddname">The address of the name.</param>
        /// <returns>The line read, or null at the end of input.</returns>
        public string JMP1CNSL_READ(ILI zaili, string zaddname)
        {
            string vawkInputData = null;
            string vawkLogMsg;

            try
            {
                // Null here means end of input and is handed back to the caller unchanged rather
                // than treated as a failure.
                vawkInputData = Console.ReadLine();
            }
            catch (Exception vawkException)
            {
                vawkLogMsg = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 16, 0u, vawkException, new string[] { zaddname, vawkException.Message });
                // Failures are reported with severity 16 and the DD name, which ends the run
                // through the runtime error routine instead of returning.
                Abend.JMP1ABND(zaili.ILIRCBA, 16, vawkLogMsg, vawkException);
            }

            // Stays null if the read failed and the runtime error routine returns.
            return vawkInputData;
        }
    }

    /// <summary>
    /// The implementation of the console display facility.
    /// </summary>
    public sealed class DisplayConsole : IComDisplayConsole
    {
        /// <summary>
        /// Write the output data to the standard output, or to the trace when running in Azure.
        /// </summary>
        /// <param name="zaili">The address of the ILI.</param>
        /// <param name="zaflag">If the first bit is 1, the NO ADVANCING phrase is specified.</param>
        /// <param name="zaddname">The DD name.</param>
        /// <param name="zastringdata">Output data. </param>
        public void JMP1CNSL_WRITE(ILI zaili, ulong zaflag, string zaddname, string zastringdata)
        {
            string vawkLogMsg;
            
            try
            {
                if (!zaili.ILIRCBA.RCBWPCBA.PCBBAZURE)
                {
                    // Only bit 0 is tested, so a flag of 3 still suppresses the line break while a
                    // flag of 2 writes one.
                    if ((zaflag & 0x0001) != 0)
                    {
                        Console.Write(zastringdata);
                    }
                    else
                    {
                        Console.WriteLine(zastringdata);
                    }
                }
                else
                {
                    // When hosted in Azure the NO ADVANCING flag is ignored, because every display
                    // becomes one full trace line.
                    Trace.WriteLine(zastringdata);
                }
            }
            catch (Exception vawkException)
            {
                vawkLogMsg = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 16, 0u, vawkException, new string[] { zaddname, vawkException.Message });
                Abend.JMP1ABND(zaili.ILIRCBA, 16, vawkLogMsg, vawkException);
            }
        }
    }

    /// <summary>
    /// Implements Error Console for Runtime Messages
    /// </summary>
    public sealed class MessageConsole : IComMessageConsole
    {
        /// <summary>
        /// Output of message to error console
        /// </summary>
        /// <param name="zapcb">The address of the PCB.</param>
        /// <param name="zaoutmsg">Output message</param>
        /// <param name="zaoption">OPTION-1: NO ADVANCING</param>
        public void JMP1MESS_WRITE(PCB zapcb, string zaoutmsg, uint zaoption)
        {
            // Hold the error console lock while writing, even for WriteLine.
            StaticLock.JMP1SSYC(zapcb, 1, 51);

            try
            {
                if (!zapcb.PCBBAZURE)
                {
                    if (zaoption == 1u)
                    {
                        // NO ADVANCING is recognised only when the option is exactly 1, unlike the
                        // display path, which tests just the low bit of its flag.
                        Console.Error.Write(zaoutmsg);
                    }
                    else
                    {
                        Console.Error.WriteLine(zaoutmsg);
                    }
                }
                else
                {
                    Trace.WriteLine(zaoutmsg);
                }
            }
            finally
            {
                // Runs even when a write throws, so the error console lock taken with code 1 is
                // always released with code 3; a missed release would leave lock 51 held.
                StaticLock.JMP1SSYC(zapcb, 3, 51);
            }
        }

        /// <summary>
        /// Output of message to message box
        /// </summary>
        /// <param name="zapcb">The address of the PCB.</param>
        /// <param name="zaoutmsg">Output messages</param>
        /// <param name="zatitle">Message box title</param>
        /// <param name="zamsglvl">Indicate message type</param>
        public void JMP1MESS_MSGBOX(PCB zapcb, string zaoutmsg, string zatitle, char zamsglvl)
        {
            MessageBoxIcon vawkIcon;

            if (!zapcb.PCBBAZURE)
            {
                if ((zamsglvl == 'I') || (zamsglvl == 'A'))
                {
                    vawkIcon = MessageBoxIcon.Asterisk;
                }
                else if ((zamsglvl == 'E') || (zamsglvl == 'W'))
                {
                    vawkIcon = MessageBoxIcon.Exclamation;
                }
                else
                {
                    // Any level other than I, A, E or W, including an unknown letter, is shown as
                    // the most severe (Hand) icon.
                    vawkIcon = MessageBoxIcon.Hand;
                }

                // ServiceNotification lets the box appear even without an interactive desktop, and
                // the call blocks until OK is pressed.
                MessageBox.Show(zaoutmsg, zatitle, MessageBoxButtons.OK, vawkIcon, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
            }
            else
            {
                if ((zamsglvl == 'I') || (zamsglvl == 'A'))
                {
                    Trace.TraceInformation(zatitle + ": " + zaoutmsg);
                }
                else if ((zamsglvl == 'E') || (zamsglvl == 'W'))
                {
                    Trace.TraceWarning(zatitle + ": " + zaoutmsg);
                }
                else
                {
                    // The level letters map to trace severity the same way they map to icons
                    // above, with unknown levels logged as errors.
                    Trace.TraceError(zatitle + ": " + zaoutmsg);
                }
            }
        }
    }
}
