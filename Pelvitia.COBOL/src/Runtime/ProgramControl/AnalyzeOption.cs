namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    using System;

    /// <summary>
    /// Start-up analysis of the command line, run once per process when the run environment is
    /// set up.
    /// </summary>
    public sealed class AnalyzeOption
    {
        private AnalyzeOption()
        {
        }

        /// <summary>
        /// Keeps the command line in PCBWCMDL (element 0 is the program), sets the argument count
        /// PCBWARGN for ACCEPT FROM ARGUMENT-NUMBER and the program base folder PCBWBASED, where
        /// CALL looks for &lt;name&gt;.dll. A command line that cannot be read is kept in
        /// PCBWARGEXP, and the count stays 0.
        /// </summary>
        internal static int JMP1OPAL(ILI zaili)
        {
            PCB zapcb = zaili.ILIRCBA.RCBWPCBA;
            try
            {
                zapcb.PCBWCMDL = System.Environment.GetCommandLineArgs();
                zapcb.PCBWARGN = zapcb.PCBWCMDL.Length - 1;
                zapcb.PCBBARG = true;
            }
            catch (Exception e)
            {
                zapcb.PCBWCMDL = null;
                zapcb.PCBWARGN = 0;
                zapcb.PCBWARGEXP = e;
            }
            zapcb.PCBWBASED = AppDomain.CurrentDomain.BaseDirectory;
            return 0;
        }
    }
}
