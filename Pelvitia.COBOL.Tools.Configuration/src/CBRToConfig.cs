/*
 * Converts a CBR settings file, read section by section through PrivateProfile, into an
 * application configuration file, and writes the result to standard output or to a chosen path.
 * Main creates an instance and calls Execute. Execute first runs ParseArguments to fill the option
 * fields, then copies one section's key/value pairs into the runtime environment variables of a
 * temporary config file. Entry settings come from a matching ".ENTRY" section or from the file
 * named by @CBR_ENTRYFILE, and SQL settings from the file named by @ODBC_Inf. The temporary file
 * is removed on every exit path once it exists, and the exit code is 0 on success and 1 otherwise.
 */
namespace Pelvitia.COBOL.Tools.Configuration
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Configuration;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using Pelvitia.COBOL.Configuration;

    /// <summary>
    /// Convert CBR file into config file
    /// </summary>
    public sealed class CBRToConfig
    {
        /// <summary>
        /// Name of the tool
        /// </summary>
        private const string ToolName = "CBRToConfig command for Pelvitia COBOL";

        /// <summary>
        /// Argumant names
        /// </summary>
        private const string option_out = "out:";
        /// <summary>
        /// Each name is compared case-insensitively against the argument text after its leading '/'
        /// or '-'; a trailing colon marks an option whose value follows directly, as in
        /// "/section:APP".
        /// </summary>
        private const string option_section = "section:";
        private const string option_odbcinf = "odbcinf:";
        private const string option_entry = "entry:";
        /// <summary>
        /// Flag options must match exactly, so ParseArguments rejects "/nologox" even though its
        /// prefix matches.
        /// </summary>
        private const string option_nologo = "nologo";
        private const string option_utf8output = "utf8output";

        /// <summary>
        /// The option fields are set only by ParseArguments and read by Execute, so a second
        /// Execute on the same instance would still hold the first run's cbrfile and would treat
        /// the file argument as a duplicate.
        /// </summary>
        private bool nologo = false;
        private bool utf8output = false;
        /// <summary>
        /// The ignore flags skip a conversion entirely, while the noremove flags keep the file-name
        /// variable in the output after a successful conversion.
        /// </summary>
        private bool odbcinf_ignore = false;
        private bool odbcinf_noremove = false;
        private bool entry_ignore = false;
        private bool entry_noremove = false;
        private string cbrfile = null;
        private string outfile = null;
        /// <summary>
        /// Assigned by Execute as soon as the temporary config is created, so the finally block
        /// there knows whether there is a file to delete.
        /// </summary>
        private string tmpfile = null;
        /// <summary>
        /// Null or empty here makes Execute fall back to the default section name.
        /// </summary>
        private string section = null;

        /// <summary>
        /// Message strings
        /// </summary>
        private string detailMessage = Pelvitia.COBOL.Tools.Configuration.Properties.Resources.detailMessage;
        /// <summary>
        /// Message texts come from the assembly resources; the ...Form strings are composite
        /// formats whose {0} receives the CBR file name or the section name.
        /// </summary>
        private string odbcInfCannotImportMessage = Pelvitia.COBOL.Tools.Configuration.Properties.Resources.odbcInfCannotImportMessage;
        private string odbcInfRelativePathMessae = Pelvitia.COBOL.Tools.Configuration.Properties.Resources.odbcInfRelativePathMessae;
        private string entryFileCannotImportMessage = Pelvitia.COBOL.Tools.Configuration.Properties.Resources.entryFileCannotImportMessage;
        private string entryFileRelativePathMessae = Pelvitia.COBOL.Tools.Configuration.Properties.Resources.entryFileRelativePathMessae;
        private string cannotConvertMessageForm = Pelvitia.COBOL.Tools.Configuration.Properties.Resources.cannotConvertMessageForm;
        private string sectionNotFoundMessageForm = Pelvitia.COBOL.Tools.Configuration.Properties.Resources.sectionNotFoundMessageForm;
        private string usageMessage = Pelvitia.COBOL.Tools.Configuration.Properties.Resources.usageMessage;
        private string optionMessage = Pelvitia.COBOL.Tools.Configuration.Properties.Resources.optionMessage;

        // The constructor of this class
        #region CBRToConfig -- The constructor of this class
        /// <summary>
        /// Class constructor
        /// </summary>
        public CBRToConfig()
        {
        }
        #endregion CBRToConfig -- The constructor of this class

        // Method for execute convert
        #region Execute -- Method for execute convert
        //--------------------------------------------------------------------------------------------------------------
        //  TITLE       : Execute
        //  FUNCTION    : Execute convert
        //  RETURN      : 0 -- Success
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Execute convert
        /// </summary>
        /// <param name="args">Command options and arguments</param>
        /// <returns>Execute result</returns>
        public int Execute(string[] args)
        {
            // Every failure, including bad arguments, ends in one of the catch blocks below, so
            // Execute returns an exit code instead of throwing.
            try
            {
                // Arguments are parsed before any file is touched, so a usage error never creates
                // a temporary config.
                ParseArguments(args);

                PrivateProfile prof = new PrivateProfile(false,false);
                prof.Open(cbrfile);

                ExeConfigurationFileMap map = new ExeConfigurationFileMap();

                // The settings are written into an empty temporary config file, opened through a
                // file map, rather than straight into the output path; the result is copied or
                // printed only after Save succeeds.
                tmpfile = Utilities.CreateTempConfigFile();
                map.ExeConfigFilename = tmpfile;
                System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration
                        (map, ConfigurationUserLevel.None);

                // Without /section the default section name is used; the .ENTRY lookup below is
                // skipped for that name.
                if (section == null || section == "")
                {
                    section = "$$$Default$$$";
                }

                // PrivateProfile is viewed as a dictionary keyed by section name, so a missing
                // section is reported as a conversion error, not as a usage error.
                if (!((Dictionary<string, NameValueCollection>)prof).ContainsKey(section))
                {
                    throw new Exception(string.Format(sectionNotFoundMessageForm, section));
                }

                RuntimeSectionGroup runtime = PelvitiaCobolSectionGroup.GetSectionGroup(config).Runtime;

                // Every key of the chosen section becomes one runtime environment variable with
                // the same name and value.
                foreach (string key in prof[section].AllKeys)
                {
                    runtime.EnvironmentSettings.Variables.Add(key, prof[section][key]);
                }

                if (!entry_ignore)
                {
                    // For "/section:APP" the entry section looked up is "APP.ENTRY".
                    string entrySection = section + ".ENTRY";

                    // A named section with its own .ENTRY section takes priority; only otherwise
                    // is an entry file named by the @CBR_ENTRYFILE variable imported.
                    if (section != "$$$Default$$$" && ((Dictionary<string, NameValueCollection>)prof).ContainsKey(entrySection))
                    {
                        foreach (string key in prof[entrySection].AllKeys)
                        {
                            runtime.EntrySettings.Entries.Add(key, prof[entrySection][key]);
                        }
                    }
                    else if (runtime.EnvironmentSettings.Variables["@CBR_ENTRYFILE"] != null)
                    {
                        bool r = ConvertEntryFile(runtime);
                        // The file-name variable is dropped only when its contents were imported
                        // and /entry:noremove was not given, so a failed import leaves the
                        // variable in the output.
                        if (r == true && entry_noremove == false)
                        {
                            runtime.EnvironmentSettings.Variables.Remove("@CBR_ENTRYFILE");
                        }
                    }
                }

                // A failed ODBC import is reported by ConvertOdbcInf but does not stop the run;
                // the config is still saved and written.
                if (!odbcinf_ignore && runtime.EnvironmentSettings.Variables["@ODBC_Inf"] != null)
                {
                    bool r = ConvertOdbcInf(runtime);
                    if (r == true && odbcinf_noremove == false)
                    {
                        runtime.EnvironmentSettings.Variables.Remove("@ODBC_Inf");
                    }
                }

                // Save must come before the file is read back or copied, otherwise the output
                // would miss the added settings.
                config.Save();

                if (outfile == null)
                {
                    // Without /out the saved XML is reloaded and written to Console.Out, which
                    // /utf8output may have replaced with a UTF-8 writer.
                    XmlDocument doc = new XmlDocument();
                    doc.Load(config.FilePath);
                    doc.Save(Console.Out);
                }
                else
                {
                    // An existing output file is overwritten.
                    File.Copy(config.FilePath, outfile, true);
                }
            }
            catch (UsageException)
            {
                Usage();
                return 1;
            }
            catch (Exception e)
            {
                // The CBR file name is printed in the message, followed by the exception text on a
                // separate indented line.
                Console.Error.WriteLine(cannotConvertMessageForm, cbrfile);
                Console.Error.WriteLine("  {0} {1}", detailMessage, e.Message);
                return 1;
            }
            finally
            {
                // Runs on success and on failure alike; tmpfile is still null if parsing or
                // opening failed before it was created.
                if (tmpfile != null && File.Exists(tmpfile))
                {
                    File.Delete(tmpfile);
                }
            }

            return 0;
        }
        #endregion Execute  -- Method for execute convert

        // Method for analyze arguments
        #region ParseArguments -- Method for analyze arguments
        private void ParseArguments(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                // Arguments are handled left to right, and a help switch anywhere stops parsing at
                // once.
                string arg = args[i];
                // Help -- if any others, usage
                if (arg == "/?" || arg == "-?")
                {
                    throw new UsageException();
                }
                // Option
                if (arg[0] == '/' || arg[0] == '-')
                {
                    // Compares the option name against the argument from index 1, ignoring case,
                    // so "-NOLOGO" and "/nologo" match alike.
                    if (string.Compare(arg, 1, option_nologo, 0, option_nologo.Length, true) == 0)
                    {
                        // Arg length minus the one-character prefix must equal the option length;
                        // "/nologo" gives 7 - 1 = 6, which passes.
                        if (arg.Length-1 > option_nologo.Length)
                        {
                            throw new UsageException();
                        }
                        nologo = true;
                    }
                    else if (string.Compare(arg, 1, option_utf8output, 0, option_utf8output.Length, true) == 0)
                    {
                        if (arg.Length - 1 > option_utf8output.Length)
                        {
                            throw new UsageException();
                        }
                        utf8output = true;
                    }
                    else if (string.Compare(arg, 1, option_out, 0, option_out.Length, true) == 0)
                    {
                        // The value starts after the prefix character and the option name:
                        // "/out:app.config" gives Substring(4 + 1) = "app.config".
                        outfile = arg.Substring(option_out.Length + 1);

                        if (outfile == "")
                        {
                            throw new UsageException();
                        }
                    }
                    else if (string.Compare(arg, 1, option_section, 0, option_section.Length, true) == 0)
                    {
                        // An empty value such as "/section:" is a usage error, so the default
                        // section can only be chosen by leaving the option out.
                        section = arg.Substring(option_section.Length + 1);

                        if (section == "")
                        {
                            throw new UsageException();
                        }
                    }
                    else if (string.Compare(arg, 1, option_odbcinf, 0, option_odbcinf.Length, true) == 0)
                    {
                        // ignore : Do not insert OdbcInf file contents to configuration file
                        // noremove : Do not remove OdbcInf file name variable
                        // remove : Remove OdbcInf file name variable

                        string type = arg.Substring(option_odbcinf.Length + 1);
                        // Each value is matched case-insensitively; "remove" clears noremove, so
                        // the last of "noremove" and "remove" given wins, and "ignore" stays set
                        // once given.
                        if (string.Compare(type, "ignore", true) == 0)
                        {
                            odbcinf_ignore = true;
                        }
                        else if (string.Compare(type, "noremove", true) == 0)
                        {
                            odbcinf_noremove = true;
                        }
                        else if (string.Compare(type, "remove", true) == 0)
                        {
                            odbcinf_noremove = false;
                        }
                        else
                        {
                            throw new UsageException();
                        }
                    }
                    else if (string.Compare(arg, 1, option_entry, 0, option_entry.Length, true) == 0)
                    {
                        // ignore : Do not insert Entry file contents to configuration file
                        // noremove : Do not remove Entry file name variable
                        // remove : Remove Entry file name variable

                        string type = arg.Substring(option_entry.Length + 1);
                        // Same three values and same ordering rule as the odbcinf option above.
                        if (string.Compare(type, "ignore", true) == 0)
                        {
                            entry_ignore = true;
                        }
                        else if (string.Compare(type, "noremove", true) == 0)
                        {
                            entry_noremove = true;
                        }
                        else if (string.Compare(type, "remove", true) == 0)
                        {
                            entry_noremove = false;
                        }
                        else
                        {
                            throw new UsageException();
                        }
                    }
                    else
                    {
                        // Any other option beginning with '/' or '-' is a usage error.
                        throw new UsageException();
                    }
                }
                else
                {
                    // CBR File
                    if (cbrfile != null)
                    {
                        // Only one CBR file may be named; a second non-option argument is a usage
                        // error.
                        throw new UsageException();
                    }
                    cbrfile = arg;
                }
            }

            // Output redirection and the logo happen only after the whole argument list parsed, so
            // a usage error inside the loop prints no logo.
            if (utf8output)
            {
                Stream str = Console.OpenStandardOutput();
                StreamWriter sw = new StreamWriter(str, Encoding.UTF8);
                Console.SetOut(sw);
            }

            if (!nologo)
            {
                // The logo goes to standard error, so it never mixes with XML written to standard
                // output.
                Logo();
            }

            // CBR-file
            if (cbrfile == null || cbrfile == "")
            {
                // Checked after the logo, so a command line with no file shows the logo and then
                // the usage text.
                throw new UsageException();
            }
        }
        #endregion ParseArguments -- Method for analyze arguments

        // Methods for convert
        #region ConvertEntryFile -- Method for convert entry configuration file
        //--------------------------------------------------------------------------------------------------------------
        //  TITLE       : Convert Entry configuration file
        //  FUNCTION    : Convert Entry configuration file
        //  RETURN      : Convert result
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Convert Entry configuration file
        /// </summary>
        bool ConvertEntryFile(RuntimeSectionGroup runtime)
        {
            // Called only after Execute has checked that @CBR_ENTRYFILE exists, so the indexer
            // result is not null here.
            string entryfile = runtime.EnvironmentSettings.Variables["@CBR_ENTRYFILE"].Value;

            // A relative entry path is refused with a message and false, which leaves the variable
            // in place.
            if (!Path.IsPathRooted(entryfile))
            {
                Console.Error.WriteLine(entryFileRelativePathMessae);
                return false;
            }

            try
            {
                // Import errors are caught here and turned into a message and false, so Execute
                // carries on with the remaining settings.
                Utilities.EntryFileToEntrySettings(entryfile, runtime.EntrySettings);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(entryFileCannotImportMessage);
                Console.Error.WriteLine("  {0} {1}", detailMessage, e.Message);
                return false;
            }

            return true;
        }
        #endregion ConvertEntryFile -- Method for convert entry configuration file

        #region ConvertOdbcInf -- Method for convert ODBC Inf file to SqlSettings section
        //--------------------------------------------------------------------------------------------------------------
        //  TITLE       : Convert ODBC Inf file to SqlSettings section
        //  FUNCTION    : Convert ODBC Inf file to SqlSettings section
        //  RETURN      : Convert result
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Convert ODBC Inf file to SqlSettings section
        /// </summary>
        /// <param name="runtime">RuntimeSectionGroup instance</param>
        /// <returns>Convert result</returns>
        bool ConvertOdbcInf(RuntimeSectionGroup runtime)
        {
            string odbcInfFilePath = runtime.EnvironmentSettings.Variables["@ODBC_Inf"].Value;

            // Like the entry file, a relative ODBC path is not imported and the @ODBC_Inf variable
            // is kept.
            if (!Path.IsPathRooted(odbcInfFilePath))
            {
                Console.Error.WriteLine(odbcInfRelativePathMessae);
                return false;
            }

            try
            {
                // The parsed file contents go into the runtime SqlSettings section of the
                // configuration being built.
                Utilities.OdbcInfToSqlSettings(odbcInfFilePath, runtime.SqlSettings);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(odbcInfCannotImportMessage);
                Console.Error.WriteLine("  {0} {1}", detailMessage, e.Message);
                return false;
            }

            return true;
        }
        #endregion ConvertOdbcInf -- Method for convert ODBC Inf file to SqlSettings section

        // Methods for display usage and logo
        #region Logo -- Method for display logo
        //--------------------------------------------------------------------------------------------------------------
        //  TITLE       : Logo
        //  FUNCTION    : Display logo
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Display logo
        /// </summary>
        public void Logo()
        {
            Console.Error.WriteLine("{0}.  Version: {1}", CBRToConfig.ToolName, InternalSettings.VersionDisplayText);
            Console.Error.WriteLine(InternalSettings.CopyrightDisplayText);
            Console.Error.WriteLine();
        }
        #endregion Logo -- Method for display logo

        #region Usage -- Method for display usage
        //--------------------------------------------------------------------------------------------------------------
        //  TITLE       : Usage
        //  FUNCTION    : Display usage
        //--------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Display usage
        /// </summary>
        public void Usage()
        {
            // The usage line shows the name the program was started as, lowercased and without
            // extension; "C:\Tools\CBRToConfig.EXE" becomes "cbrtoconfig".
            string exean = null;

            try
            {
                exean = Path.GetFileName(Environment.GetCommandLineArgs()[0]).ToLower();
                if (Path.HasExtension(exean))
                {
                    exean = Path.GetFileNameWithoutExtension(exean);
                }
            }
            catch (System.Security.SecurityException)
            {
                // If reading the command line raises a SecurityException, the assembly name is
                // shown instead.
                exean = typeof(CBRToConfig).Assembly.GetName().Name;
            }

            // Usage text goes to standard error, and Execute returns 1 after it.
            Console.Error.WriteLine("{0} {1} [options] <cbr-file-name>", usageMessage, exean);
            Console.Error.WriteLine(optionMessage);
            Console.Error.WriteLine("  /section:<section-name>");
            Console.Error.WriteLine("  /entry:remove");
            Console.Error.WriteLine("  /entry:noremove");
            Console.Error.WriteLine("  /entry:ignore");
            Console.Error.WriteLine("  /odbcinf:remove");
            Console.Error.WriteLine("  /odbcinf:noremove");
            Console.Error.WriteLine("  /odbcinf:ignore");
            Console.Error.WriteLine("  /out:<config-file-name>");
            Console.Error.WriteLine("  /utf8output");
            Console.Error.WriteLine("  /nologo");
        }
        #endregion Usage -- Method for display usage

        // Main entry point
        #region Main -- Main entry point
        [STAThread]
        public static int Main(string[] args)
        {
            CBRToConfig cbr = new CBRToConfig();

            // The value returned by Execute becomes the process exit code.
            return cbr.Execute(args);
        }
        #endregion Main -- Main entry point
    }
}
