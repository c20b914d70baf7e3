/*
 * Builds the parameter list of a stored-procedure command from the embedded SQL call text and the
 * COBOL host variables of an SqlBlock. It sets the command type and asks the data provider to
 * derive parameters, reporting any failure through yerrmsg without stopping. It then creates an
 * Int32 return-value parameter and, for ODBC commands whose text matches the stored-procedure
 * pattern, may prefix the call with "? = ". The text between the first '(' and the last ')' is
 * split on commas: literal entries become Input parameters holding their text, and each "?" takes
 * the next host variable, whose bytes are decoded into a typed value and size, with a negative
 * indicator turning it into DBNull. Derived parameters are kept in a temporary array, reused by
 * position after the command's collection is cleared, and re-added in argument order; for ODBC
 * calls containing literals the argument text is replaced by one "?" per argument.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Common;
using System.Text.RegularExpressions;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    /// <summary>
    /// This class is for putting together prepared/constructed SQL requests for the SQLClient or
    /// ODBC interfaces
    /// </summary>
    public static partial class SQLAssist
    {


        /// <summary>
        /// This method is used to place parameter data into a list of parameters.
        /// </summary>
        /// <param name="zarcb">RCB Area</param>
        /// <param name="zaSqlBlock">SQL Block</param>
        /// <param name="zaSqlCnn">SQL Control</param>
        /// <param name="zafixednum">Arguments found between the brackets of the call</param>
        internal static int ybindprm(RCB zarcb, ref SqlBlock zaSqlBlock, SqlCnn zaSqlCnn, out String[] zafixednum)
        {
            // Thread-level state taken from the RCB; its tsSqlString is the call text that is
            // parsed for the argument list and copied into the ODBC command text.
            SqlThreadInfo zartinf;
            int zasloop = 0;
            // Reused as a loop counter and, for each "?" argument, as the zero-based index into
            // zsHostVars.
            int zasqho  = 0;
            // Zero-based index into zsSUHostVars for the current host variable, taken from its
            // one-based SqlHostVarNumber.
            uint zaseknum  = 0;
            // Zero-based index of the indicator variable; a negative value means the host variable
            // has no indicator.
            int zasisqh = 0;
            // Start offset within the host variable's Block, the COBOL field length, and the
            // column length; the character helpers set all three, and zascolen is later clamped
            // and trimmed.
            int zascobst   = 0;
            int zascoblen  = 0;
            int zascolen = 0;
            // Indicator value; below zero sends DBNull instead of the host variable's data.
            short zasind = 0;
            Decimal zawdecval = 0;
            // Decoded text of a character host variable; it is assigned to Value only for types in
            // the two character groups.
            String zasconvstr  = null;
            // Length used as Size for input parameters of the first character group when LIACODE
            // is 0.
            int zascvlen = 0;
            // Number of literal arguments seen so far, subtracted from the argument position to
            // find which host variable a "?" refers to.
            int zascntliterals = 0;
            // Conversion mode read from option key 1, which selects how the second character group
            // is padded and decoded.
            uint zascnvsw;
            DbType zavparmtype = System.Data.DbType.AnsiString;	                /* DBParameter ColumnDbType value  */
            int zavparmsize = 0;                                                /* DBParameter ColumnSize value  */
            // Scratch buffers that receive the bytes of a 2, 4 or 8 byte field in reverse order
            // before BitConverter reads them.
            byte[] zawvbswap2 = new byte[2];						/* SWAP for 2 byte field see DB2 code */
            byte[] zawvbswap4 = new byte[4];						/* SWAP for 4 byte field see DB2 code */
            byte[] zawvbswap8 = new byte[8];						/* SWAP for 8 byte field see DB2 code */
            // Separate buffer that ysetpadding works on, so the host variable storage is left as
            // it is.
            byte[] zaspadd = null;
            int zastatval;
            int zaseqidx;
            String zaworkstr;
            // Built as "?,?,..." with one marker per argument when literals must be removed from
            // the ODBC command text.
            String zawfixnums = "";
            int zainsertpos = 0;
            // Set once any literal argument is found; only then is the ODBC command text rewritten
            // at the end.
            bool zafixedpos = false;
            // Decides whether the return-value parameter is placed first in the rebuilt
            // collection; the value is always overwritten below.
            bool zarebuildparmlist = true;
            
            // Direct cast, so RCBWODBC must hold a SqlThreadInfo or an InvalidCastException is
            // thrown here, outside the try block.
            zartinf = (SqlThreadInfo)zarcb.RCBWODBC;

            // Set before the derive step below, which runs against this same command object.
            zaSqlCnn.atsSqlCommand.CommandType = System.Data.CommandType.StoredProcedure;

            /* if Derive parameters then we do this now.. this include appending the
        return value parameter.. or allowing YUKON to add the parameter correctly for itself. */
            try
            {

                // The out argument has to be assigned on every path; null is what callers get when
                // the call text has no brackets.
                zafixednum = null;
                // When IsYukonOrMore is set, the provider is cast to SqlBaseProvider so its own
                // derive routine is used; otherwise the generic ExecDeriveParameter runs.
                if (zaSqlCnn.IsYukonOrMore)
                {
                    ((SqlBaseProvider)zaSqlCnn.atsDataProvider).ExecMyDeriveParameter(zaSqlCnn.atsSqlCommand);
                }
                else
                {
                    zaSqlCnn.atsDataProvider.ExecDeriveParameter(zaSqlCnn.atsSqlCommand);
                }
            }
            catch (DbException e)
            {
                // Provider errors are passed to yerrmsg with mode 0 and processing continues, so
                // the list is then built from whatever parameters the command already holds.
                yerrmsg(zarcb, ref zaSqlBlock, e, 0, false);
                zafixednum = null;
            }
            catch (Exception e)
            {
                // Any other exception, including a failed cast of the provider, is reported with
                // mode 1 and processing also continues.
                yerrmsg(zarcb, ref zaSqlBlock, e, 1, false);
                zafixednum = null;
            }


            /*  now create the return value parameter */
            DbParameter zaretparm = zaSqlCnn.atsProviderFactory.CreateParameter();


            // The return parameter's name comes from the provider marker for "RETURNVALUE" when
            // IsYukonOrMore is set or nothing was derived; otherwise it takes the name of the
            // first derived parameter.
            if (zaSqlCnn.IsYukonOrMore)
            {
                // YUKON derive parameters adds a ret value param using the simple "@RETURN_VALUE" entry.  The 
                // Parameter name must be changed as follows so that the value will mapp correctly when we 
                // execute the query.
                zaretparm.ParameterName = zaSqlCnn.atsDataProvider.ParameterMarker("RETURNVALUE");
            }
            else if (zaSqlCnn.atsSqlCommand.Parameters == null || zaSqlCnn.atsSqlCommand.Parameters.Count == 0)
            {
                // For client not YUKON .. we create it here.
                zaretparm.ParameterName = zaSqlCnn.atsDataProvider.ParameterMarker("RETURNVALUE");
            }
            else
            {
                // for new ole db as well as SqlClient .Net 2.0 (plus) the return value name "@RETURN_VALUE" 
                // causes a problem with ODBC so we clone the command name that is set from EXEC SQL CALL to 
                // get around the parameter name issue     
                zaretparm.ParameterName = zaSqlCnn.atsSqlCommand.Parameters[0].ParameterName;
            }

            // The return parameter is an Int32 with Size 9 and starts at 0, whatever name was
            // chosen above.
            zaretparm.Direction = System.Data.ParameterDirection.ReturnValue;
            zaretparm.DbType = System.Data.DbType.Int32;
            zaretparm.Size = 9;
            zaretparm.Value = 0;

            // The command text is reset here only for ODBC commands, and only when the call text
            // matches ZC_REGEX_STOREDPROCEDURE_STATEMENT.
            if (zaSqlCnn.atsSqlCommand is System.Data.Odbc.OdbcCommand)
            {
                Match zcmatch = SqlConst.ZC_REGEX_STOREDPROCEDURE_STATEMENT.Match(zartinf.tsSqlString);
                if (zcmatch.Success == true)
                {
                    // Inserting at index 1 keeps the first character in place; for example the
                    // text "{call P(?)}" becomes "{? = call P(?)}", so a return-value marker
                    // exists in the text.
                    if (zaSqlCnn.IsYukonOrMore || (zaSqlCnn.atsSqlCommand.Parameters.Count != 0 && zaSqlCnn.atsSqlCommand.Parameters[0].Direction == ParameterDirection.ReturnValue))
                    {
                        // EXEC SQL CALL cobmodpgm2 -- although valid from pre-compiler, this causes a problem with new .NET ODBC drivers - and 
                        // requires modification to become "EXEC SQL CALL ? cobmodpgm2" !
                        zaSqlCnn.atsSqlCommand.CommandText = zartinf.tsSqlString.Insert(1, "? = ");
                    }
                    else
                    {
                        // Without a return-value parameter the call text is used unchanged.
                        zaSqlCnn.atsSqlCommand.CommandText = zartinf.tsSqlString;
                    }
                }
            }

            // indicates whether we rebuild our parameter list from scratch or take it as is..
            if (zaSqlCnn.atsSqlCommand.Parameters.Count != 0 && zaSqlCnn.atsSqlCommand.Parameters[0].Direction == ParameterDirection.ReturnValue)
            {
                // Rebuild when derivation put a return-value parameter first or IsYukonOrMore is
                // set; otherwise the return parameter is not added to the collection, though it
                // still fills slot 0 of the arrays.
                zarebuildparmlist = true;
            }
            /* What of YUKON parameter names? they will fall down this route unless they are 
             * "return value" paramters ala "@RETURN_VALUE".  Let's not let that happen.   */
            else if (zaSqlCnn.IsYukonOrMore)
            {
                zarebuildparmlist = true;
            }
            else
            {
                zarebuildparmlist = false;
            }

            // Index of the first '(' in the call text; -1 means the call has no argument list.
            zastatval = zartinf.tsSqlString.IndexOf('(', 0);

            if (zastatval == -1)
            {
                /*
                 * assumes no brackets in SQL call, so just pass along the return! value
                 * which has already been setup.
                 */
                if (zarebuildparmlist)
                {
                    // Without arguments the collection is reduced to the return parameter alone
                    // when rebuilding; otherwise the derived parameters are left as they are.
                    zaSqlCnn.atsSqlCommand.Parameters.Clear();
                    zaSqlCnn.atsSqlCommand.Parameters.Add(zaretparm);
                }
                // The out array stays null on this path.
                return 0;
            }

            // Length of the text between the first '(' and the last ')'; for "CALL P(A, ?)" it is
            // 11 - 6 - 1 = 4, giving "A, ?". A ')' must follow the '(' or the length is negative
            // and Substring throws.
            zaseqidx = zartinf.tsSqlString.LastIndexOf(')', zartinf.tsSqlString.Length - 1) - zastatval - 1;

            zaworkstr = zartinf.tsSqlString.Substring((zastatval + 1), zaseqidx);

            // Only the outer whitespace is trimmed; spaces after inner commas stay in each entry,
            // and only an entry exactly equal to "?" is treated as a host variable.
            zaworkstr = zaworkstr.Trim();

            // One entry per comma-separated argument; empty parentheses still give one entry,
            // which is handled as a literal.
            zafixednum = zaworkstr.Split(',');

            // Slot 0 holds the return parameter, so argument i (counted from 1) sits at
            // zaparm_fixed[i].
            DbParameter[] zaparm_fixed = new DbParameter[zafixednum.Length + 1];  /* take into account the retvalue parameter */
            DbParameter[] zaparms_pass2;

            /*  calc size of PASS2 array.. if its a YUKON syntax call, sp returns a value and does not need to be 
             *  added as a parameter - its already been declared as a return value parameter. */
            if (zaSqlCnn.atsSqlCommand.Parameters.Count != 0 && zaSqlCnn.atsSqlCommand.Parameters[0].Direction == ParameterDirection.ReturnValue)
            {
                // If the first derived parameter is already the return value, it occupies slot 0
                // and the array needs no extra room.
                zaparms_pass2 = new DbParameter[zaSqlCnn.atsSqlCommand.Parameters.Count];
            }
            else
            {
                // Otherwise one extra slot is kept at index 0 for zaretparm; with no derived
                // parameters the array has length 1 and that slot stays null.
                zaparms_pass2 = new DbParameter[zaSqlCnn.atsSqlCommand.Parameters.Count + 1];
            }
            
            /*
             * 
             * Before building our parameter list we must take into account whether we are about to overwrite 
             * return vars that have already been setup by EXEC SQL DECLARE functions..e.g. yukon based SPs which 
             * output vars.
             * If we are NOT yet setup to recieve a DECLARED return function variable (i.e. YUKON??), we make a space 
             * available to hold it..this needs to be written in afterwards once we have verified its not a "YUKON" 
             * style RET variable.
             * 
             * this means + 1 afer the YUKON Variable.
             */

            // copy any existing parameters we need to hold onto into a temp list
            zaseqidx = 0;
            // zaseqidx becomes the write position in zaparms_pass2 and zasqho the read position in
            // the command's collection.
            zasqho = 0;


            if (zaSqlCnn.atsSqlCommand.Parameters.Count != 0 && zaSqlCnn.atsSqlCommand.Parameters[0].Direction != ParameterDirection.ReturnValue)
            {
                // Shifting the derived parameters up by one keeps zaparms_pass2[i] aligned with
                // argument i.
                zaparms_pass2[0] = zaretparm;  // uses a hole in zaparms_pass2
                zaseqidx++;
            }
            // References to the derived parameters are taken before the collection is cleared
            // below, so they can be re-added.
            for (zasqho = 0; zasqho < zaSqlCnn.atsSqlCommand.Parameters.Count; zasqho++)
            {
                zaparms_pass2[zaseqidx] = zaSqlCnn.atsSqlCommand.Parameters[zasqho];
                zaseqidx++;
            }


            /*
             * 
             * We always clear the existing parameters here, and rebuild the list using arrays "zaparm_fixed" and "zaparms_pass2"..
             * 
             */

            zaSqlCnn.atsSqlCommand.Parameters.Clear();

            /* Built FIXED LENGTH commands.. so that compare works with fixed naming convention for paramters  */
            zaparm_fixed[0] = zaretparm;

            // The return parameter goes first in the rebuilt collection, ahead of every argument.
            if (zarebuildparmlist)
            {
                zaSqlCnn.atsSqlCommand.Parameters.Add(zaretparm);
            }


            // zasloop runs from 1 to the argument count; it indexes zaparm_fixed and
            // zaparms_pass2, while zafixednum uses zasloop - 1.
            for (zasloop = 1; zasloop < zafixednum.Length + 1; zasloop++)
            {

                // if we are rebuilding the parameter list a the size of parmsxpass2 we must be careful 
                // not to overstep its boundaries otherwise we will get an error terminating the application.

                if (zasloop < zaparms_pass2.Length)
                {
                    // A derived parameter at the same position is reused, keeping the name and
                    // direction that derivation gave it.
                    zaparm_fixed[zasloop] = zaparms_pass2[zasloop];
                }
                else
                {
                    // Positions past the derived parameters get a new parameter from the command.
                    zaparm_fixed[zasloop] = zaSqlCnn.atsSqlCommand.CreateParameter();
                }

                // Any entry other than "?" is a literal and is bound as input text without
                // touching host variables.
                if (zafixednum[zasloop - 1] != "?")
                {
                    // A literal is forced to Input even when the reused derived parameter was an
                    // output.
                    zaparm_fixed[zasloop].Direction = System.Data.ParameterDirection.Input;

                    // Only the first two quotes are looked at; text outside them is not part of
                    // the value.
                    zainsertpos = zafixednum[zasloop - 1].IndexOf("'");
                    if (zainsertpos != -1)
                    {
                        int zaendquotepos = zafixednum[zasloop - 1].IndexOf("'", zainsertpos + 1);
                        if (zaendquotepos != -1)
                        {
                            string zawstring;
                            // Takes the text from the first quote up to the second; for "'ABC'X"
                            // that is "'ABC", and removing quotes gives "ABC", so the trailing X
                            // is dropped.
                            zawstring = zafixednum[zasloop - 1].Substring(zainsertpos, (zaendquotepos - zainsertpos));
                            zaparm_fixed[zasloop].Value = zawstring.Replace("'", "");
                        }
                        else
                        {
                            // With only an opening quote, every quote in the entry is removed; "
                            // 'AB" becomes " AB".
                            zaparm_fixed[zasloop].Value = zafixednum[zasloop - 1].Replace("'", "");
                        }
                    }
                    else
                    {
                        // An unquoted literal is passed as the string it was written as, so "42"
                        // is sent as the text "42".
                        zaparm_fixed[zasloop].Value = zafixednum[zasloop - 1];
                    }

                    // The literal is added at once, in argument order, and counted so that later
                    // "?" entries map to the right host variable.
                    zaSqlCnn.atsSqlCommand.Parameters.Add(zaparm_fixed[zasloop]);
                    zascntliterals++;
                    zafixedpos = true;
                    continue;
                }


                /* ok found host variable.. do next host variable */

                zasqho = zasloop - zascntliterals - 1;

                // The host variable index is the argument position less the literals before it,
                // less one; for "'A', ?, 5, ?" the last "?" has zasloop 4 and two literals, giving
                // index 1, the second host variable. The stored number is one-based, hence the
                // minus one.
                zaseknum = zaSqlBlock.zsHostVars[zasqho].SqlHostVarNumber - 1;		/* Do to ycomreloc loading increment add 1 to  */
                // A stored indicator number of 0 becomes -1, which means no indicator below.
                zasisqh = (int)zaSqlBlock.zsHostVars[zasqho].SqlIndicatorNumber - 1;	/* assume no indicator- indicator var not found */

                //  first Check for alpha.. done by a number of parts.
                switch (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb & 0xFF)
                {
                    // The low byte of SqlTipb selects the handling; this branch covers the two
                    // character groups, 129 and 131 to 134 handled in bytes, and 145 and 147 to
                    // 150 handled in two-byte units.
                    case 129:                                           /* X or N X(E) N(E) or no length                */
                    case 131:
                    case 132:
                    case 133:
                    case 134:
                    case 145:
                    case 147:
                    case 148:
                    case 149:
                    case 150:
                        // Each SQLEncoding helper returns the DbType plus the start offset, COBOL
                        // length and column length used to slice the field; the variable-length
                        // helpers also receive the type code.
                        switch (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb & 0xFF)
                        {
                            case 129:
                                SQLEncoding.ysetcharinf(zarcb, zaSqlCnn.atsSqlOpeOptions,
                                                                zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL,
                                                                out zavparmtype, out zavparmsize,
                                                                out zascobst, out zascoblen,
                                                                out zascolen);
                                zaparm_fixed[zasloop].DbType = zavparmtype;
                                break;
                            case 145:
                                SQLEncoding.ysetncharinf(zarcb, zaSqlCnn.atsSqlOpeOptions,
                                                                 zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL,
                                                                 out zavparmtype, out zavparmsize,
                                                                 out zascobst, out zascoblen,
                                                                 out zascolen);
                                zaparm_fixed[zasloop].DbType = zavparmtype;
                                break;
                            case 131:
                            case 132:
                                SQLEncoding.ysetvchar2inf(zarcb, zaSqlCnn.atsSqlOpeOptions,
                                                                zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb & 0xFF, zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL,
                                                                out zavparmtype, out zavparmsize,
                                                                out zascobst, out zascoblen,
                                                                out zascolen);
                                zaparm_fixed[zasloop].DbType = zavparmtype;
                                break;
                            case 133:
                            case 134:
                                SQLEncoding.ysetvchar4inf(zarcb, zaSqlCnn.atsSqlOpeOptions,
                                                                zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb & 0xFF, zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL,
                                                                out zavparmtype, out zavparmsize,
                                                                out zascobst, out zascoblen,
                                                                out zascolen);
                                zaparm_fixed[zasloop].DbType = zavparmtype;
                                break;
                            case 147:
                            case 148:
                                SQLEncoding.ysetvnchar2inf(zarcb, zaSqlCnn.atsSqlOpeOptions,
                                                                 zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb & 0xFF, zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL,
                                                                 out zavparmtype, out zavparmsize,
                                                                 out zascobst, out zascoblen,
                                                                 out zascolen);
                                zaparm_fixed[zasloop].DbType = zavparmtype;
                                break;
                            case 149:
                            case 150:
                                SQLEncoding.ysetvnchar4inf(zarcb, zaSqlCnn.atsSqlOpeOptions,
                                                                zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb & 0xFF, zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL,
                                                                out zavparmtype, out zavparmsize,
                                                                out zascobst, out zascoblen,
                                                                out zascolen);
                                zaparm_fixed[zasloop].DbType = zavparmtype;
                                break;
                            case 130:
                                break;
                            case 146:
                                break;
                        }


                        // Clamping keeps the slice inside the COBOL field; a column length of 30
                        // with a 20-byte field becomes 20.
                        if (zascolen > zascoblen)		/* but first make sure that we have not specified a column value greater  then what is declared in the cobol - this will terminate everything if this is true!!  */
                        {
                            zascolen = zascoblen;
                        }

                        // The untrimmed length is kept for Size unless the trimming below runs.
                        zascvlen = zascolen;

                        switch (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb & 0xFF)
                        {
                            case 129:
                            case 131:
                            case 132:
                            case 133:
                            case 134:
                                {
                                    uint zawnchardefault = 0;

                                    // Trailing trimming runs only when option key 15 is present
                                    // and equals 1.
                                    if (zaSqlCnn.atsSqlOpeOptions.TryGetValue(15u, out zawnchardefault) && zawnchardefault == 1)
                                    {
                                        // Scans backwards from the end of the slice and drops each
                                        // trailing 0x20 byte; a 10-byte field holding "AB" and
                                        // eight such bytes ends with a length of 2.
                                        for (int zaspos = zascolen; zaspos > 0; zaspos--)
                                        {
                                            if (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block[zascobst + zaspos - 1] == 0x20)
                                            {
                                                zascolen--;
                                            }
                                            else
                                            {
                                                // The first non-padding byte ends the scan and fixes
                                                // the length used for Size.
                                                zascvlen = zascolen;
                                                break;
                                            }
                                        }

                                        // A field made only of padding would reach length 0; it is
                                        // kept at 1 so one byte is still sent.
                                        if (zascolen < 1)
                                        {
                                            zascolen = 1;
                                            zascvlen = 1;
                                        }
                                    }

                                    // LIACODE 0 decodes the bytes as UTF-8; any other value uses
                                    // the runtime's default encoding.
                                    if (zarcb.RCBWCILI.ILILIAA.LIACODE == 0)
                                    {
                                        zasconvstr = System.Text.Encoding.UTF8.GetString(zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst, zascolen);
                                    }
                                    else
                                    {
                                        zasconvstr = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetString(zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst, zascolen);
                                    }
                                    break;
                                }
                            case 145:
                            case 147:
                            case 148:
                            case 149:
                            case 150:
                                {
                                    uint zawnchardefault = 0;

                                    // Trimming for the second group works on two-byte pairs, with
                                    // the same option key 15 controlling it.
                                    if (zaSqlCnn.atsSqlOpeOptions.TryGetValue(15u, out zawnchardefault) && zawnchardefault == 1)
                                    {
                                        byte[] zawspbytes = new byte[2];
                                        int zawcode = zarcb.RCBWCILI.ILILIAA.LIACODE;

                                        // The padding pair depends on LIACODE, and for code 0 also
                                        // on LIABASP, which swaps the byte order; other codes
                                        // leave both bytes zero.
                                        switch (zawcode)
                                        {
                                            case 0:
                                                if (zarcb.RCBWCILI.ILILIAA.LIABASP)
                                                {
                                                    zawspbytes[0] = 0x20;
                                                    zawspbytes[1] = 0x00;
                                                }
                                                else
                                                {
                                                    zawspbytes[0] = 0x00;
                                                    zawspbytes[1] = 0x30;
                                                }
                                                break;
                                            case 1:
                                                zawspbytes[0] = 0x20;
                                                zawspbytes[1] = 0x00;
                                                break;
                                            case 2:
                                                zawspbytes[0] = 0x81;
                                                zawspbytes[1] = 0x40;
                                                break;
                                        }

                                        // Compares the last two bytes of the slice with the pair
                                        // in memory order and drops two bytes per match; an 8-byte
                                        // field ending in two padding pairs shrinks to 4.
                                        for (int zaspos = zascolen; zaspos > 1; zaspos -= 2)
                                        {
                                            if (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block[zascobst + zaspos - 1] == zawspbytes[1] &&
                                                zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block[zascobst + zaspos - 2] == zawspbytes[0])
                                            {
                                                zascolen -= 2;
                                            }
                                            else
                                            {
                                                zascvlen = zascolen;
                                                break;
                                            }
                                        }

                                        // At least one two-byte unit is kept even if the whole
                                        // field was padding.
                                        if (zascolen < 2)
                                        {
                                            zascolen = 2;
                                            zascvlen = 2;
                                        }
                                    }

                                    // The conversion mode comes from option key 1 only when
                                    // trimming is off; a missing key, or trimming being on, gives
                                    // mode 0.
                                    if (zawnchardefault != 1)
                                    {
                                        if (!zaSqlCnn.atsSqlOpeOptions.TryGetValue(1u, out zascnvsw))
                                        {
                                            zascnvsw = 0;
                                        }
                                    }
                                    else
                                    {
                                        zascnvsw = 0;
                                    }


                                    switch (zascnvsw)
                                    {
                                        // Mode 0 decodes the bytes directly: the runtime default
                                        // encoding when LIACODE is 2, otherwise little-endian
                                        // UTF-16.
                                        case 0:		/* XDB2 ANSI Standard - native */
                                            if (zarcb.RCBWCILI.ILILIAA.LIACODE == 2)
                                            {
                                                zasconvstr = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetString(zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst, zascolen);
                                            }
                                            else
                                            {
                                                zasconvstr = System.Text.Encoding.Unicode.GetString(zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst, zascolen);
                                            }
                                            break;
                                        case 1:		/* XDB2 SJIS Full Space */
                                            // Modes 1 and 2 pass a separate buffer of zascolen
                                            // bytes to ysetpadding with the mode number, then
                                            // decode it with the same encoding choice as mode 0.
                                            zaspadd = new byte[zascolen];
                                            ByteBlock.Copy(zaspadd, 0, zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst, zascolen);
                                            Pelvitia.COBOL.Runtime.SQL.SQLEncoding.ysetpadding(zarcb, 1, zascolen, ref zaspadd);

                                            if (zarcb.RCBWCILI.ILILIAA.LIACODE == 2)
                                            {
                                                zasconvstr = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetString(zaspadd, 0, zascolen);
                                            }

                                            else
                                            {
                                                zasconvstr = System.Text.Encoding.Unicode.GetString(zaspadd, 0, zascolen);
                                            }

                                            break;
                                        case 2:		/* XDB2 IBM PC Full Space */
                                            zaspadd = new byte[zascolen];
                                            ByteBlock.Copy(zaspadd, 0, zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst, zascolen);
                                            Pelvitia.COBOL.Runtime.SQL.SQLEncoding.ysetpadding(zarcb, 2, zascolen, ref zaspadd);

                                            if (zarcb.RCBWCILI.ILILIAA.LIACODE == 2)
                                            {
                                                zasconvstr = Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetString(zaspadd, 0, zascolen);
                                            }

                                            else
                                            {
                                                zasconvstr = System.Text.Encoding.Unicode.GetString(zaspadd, 0, zascolen);
                                            }

                                            break;
                                    }
                                    break;
                                }
                        }
                        break;
                    // For binary fields only the offset and Size are set here; the value is read
                    // after the indicator check.
                    case 35:                                        /* COMP/BINARY */
                    case 37:
                        zascobst = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Offset;
                        zaparm_fixed[zasloop].Size = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length;
                        break;
                    // For these decimal types only the offset is set here; yconv10 produces the
                    // value later.
                    case 49:                                        /* Zoned and Packed Decimal */
                    case 50:
                    case 51:
                    case 52:
                    case 65:
                        zascobst = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Offset;
                        break;
                    // Floating-point fields take the offset and the COBOL length as Size; the
                    // value is read later.
                    case 83:                                        /* Floating point */
                        zascobst = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Offset;
                        zaparm_fixed[zasloop].Size = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length;
                        break;
                }

                // The indicator is read the same way as binary host variables: type 35 in machine
                // order, anything else with its two bytes reversed.
                if (zasisqh >= 0)			/* check for indicator in the same manner as host variables */
                {

                    if ((zaSqlBlock.zsSUHostVars[zasisqh].SqlTipb & 0xFF) == 35)
                    {
                        zasind = BitConverter.ToInt16(zaSqlBlock.zsSUHostVars[zasisqh].SqlHostVarCOBOL.Block, zaSqlBlock.zsSUHostVars[zasisqh].SqlHostVarCOBOL.Offset);
                    }
                    else
                    {
                        for (zasqho = 0; zasqho < 2; zasqho++)
                        {
                            // Reversing means that on a little-endian machine the bytes 00 05 give
                            // 5 rather than 1280.
                            zawvbswap2[zasqho] = zaSqlBlock.zsSUHostVars[zasisqh].SqlHostVarCOBOL.Block[zaSqlBlock.zsSUHostVars[zasisqh].SqlHostVarCOBOL.Offset + 1 - zasqho];
                        }
                        zasind = BitConverter.ToInt16(zawvbswap2, 0);
                    }

                    // A negative indicator binds DBNull; the data-conversion block below is then
                    // skipped, so the value stays null.
                    if (zasind < 0)
                    {
                        zaparm_fixed[zasloop].IsNullable = true;
                        zaparm_fixed[zasloop].Value = System.DBNull.Value;

                        switch (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb & 0xFF)
                        {
                            case 129:
                            case 131:
                            case 132:
                            case 133:
                            case 134:
                                // Non-input character parameters get the full COBOL length as Size
                                // even when null, so a returned value can fill the field.
                                if (zaparm_fixed[zasloop].Direction != ParameterDirection.Input)
                                {
                                    zaparm_fixed[zasloop].Size = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length;
                                }
                                break;
                            case 145:
                            case 147:
                            case 148:
                            case 149:
                            case 150:
                                // For the second group Size is the byte length when LIACODE is 2,
                                // otherwise half of it; a 20-byte field gives 10.
                                if (zaparm_fixed[zasloop].Direction != ParameterDirection.Input)
                                {
                                    if (zarcb.RCBWCILI.ILILIAA.LIACODE == 2)
                                    {
                                        zaparm_fixed[zasloop].Size = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length;
                                    }
                                    else
                                    {
                                        zaparm_fixed[zasloop].Size = (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length / 2);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }


                // The host variable's data is bound only when there is no indicator or the
                // indicator is zero or positive.
                if (zasisqh < 0 || (zasisqh >= 0 && zasind >= 0))
                {
                    switch (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb & 0xFF)
                    {
                        case 129:                                       /*  X */
                        case 131:                                       /* VARCHAR(E)  VARCHAR2(E) */
                        case 132:
                        case 133:
                        case 134:
                            // Input text parameters take the trimmed or clamped length as Size;
                            // any other direction takes the whole COBOL field length.
                            zaparm_fixed[zasloop].Value = zasconvstr;
                            if (zaparm_fixed[zasloop].Direction == ParameterDirection.Input)
                            {
                                if (zarcb.RCBWCILI.ILILIAA.LIACODE == 0)
                                {	/* eb ascii */
                                    zaparm_fixed[zasloop].Size = zascvlen;
                                }
                                else
                                {
                                    zaparm_fixed[zasloop].Size = zascolen;
                                }
                            }
                            else
                            {
                                zaparm_fixed[zasloop].Size = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length;
                            }
                            break;
                        case 145:
                        case 147:
                        case 148:
                        case 149:
                        case 150:
                            zaparm_fixed[zasloop].Value = zasconvstr;

                            // For input, Size is the byte length when LIACODE is 2, otherwise the
                            // number of decoded characters; 10 bytes of UTF-16 give 5.
                            if (zaparm_fixed[zasloop].Direction == ParameterDirection.Input)
                            {
                                if (zarcb.RCBWCILI.ILILIAA.LIACODE == 2)
                                {
                                    zaparm_fixed[zasloop].Size = zascolen;
                                }
                                else
                                {
                                    zaparm_fixed[zasloop].Size = (int)zasconvstr.Length;
                                }
                            }
                            else
                            {
                                // For other directions, Size is the field length in bytes when
                                // LIACODE is 2 and half of it otherwise, matching the null case
                                // above.
                                if (zarcb.RCBWCILI.ILILIAA.LIACODE == 2)
                                {
                                    zaparm_fixed[zasloop].Size = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length;

                                }

                                else
                                {
                                    zaparm_fixed[zasloop].Size = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length / 2;
                                }
                            }
                            break;
                        case 35:                                   /* COMP/BINARY                             */
                            // Binary fields are read in machine byte order; lengths 2 and 4 map to
                            // Int16 and Int32, and any other length is read as 8 bytes into Int64.
                            if (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length == 2)
                            {
                                zaparm_fixed[zasloop].DbType = System.Data.DbType.Int16;
                                zaparm_fixed[zasloop].Value = BitConverter.ToInt16(zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst);
                            }
                            else if (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length == 4)
                            {
                                zaparm_fixed[zasloop].DbType = System.Data.DbType.Int32;
                                zaparm_fixed[zasloop].Value = BitConverter.ToInt32(zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst);
                            }
                            else
                            {

                                zaparm_fixed[zasloop].DbType = System.Data.DbType.Int64;
                                zaparm_fixed[zasloop].Value = BitConverter.ToInt64(zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst);
                            }
                            break;
                        case 37:										/* COMP/BINARY with byte swap                             */
                            // Byte-swapped binary fields are reversed before reading; on a
                            // little-endian machine the 4 bytes 00 00 01 02 give 258.
                            if (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length == 2)
                            {
                                zaparm_fixed[zasloop].DbType = System.Data.DbType.Int16;
                                for (zasqho = 0; zasqho < 2; zasqho++)
                                {
                                    zawvbswap2[zasqho] = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block[zascobst + 1 - zasqho];
                                }
                                zaparm_fixed[zasloop].Value = BitConverter.ToInt16(zawvbswap2, 0);
                            }
                            else if (zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Length == 4)
                            {
                                zaparm_fixed[zasloop].DbType = System.Data.DbType.Int32;
                                for (zasqho = 0; zasqho < 4; zasqho++)
                                {
                                    zawvbswap4[zasqho] = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block[zascobst + 3 - zasqho];
                                }
                                zaparm_fixed[zasloop].Value = BitConverter.ToInt32(zawvbswap4, 0);
                            }
                            else
                            {
                                zaparm_fixed[zasloop].DbType = System.Data.DbType.Int64;
                                for (zasqho = 0; zasqho < 8; zasqho++)
                                {
                                    zawvbswap8[zasqho] = zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block[zascobst + 7 - zasqho];
                                }
                                zaparm_fixed[zasloop].Value = BitConverter.ToInt64(zawvbswap8, 0);
                            }
                            break;
                        case 49:           /*  Zoned Signed */
                            zawdecval = 0;
                            // yconv10 writes the decimal through the ref argument; the mode passed
                            // is 2 for this type, 4 for 51, 1 for 50, 3 for 52 and 5 for 65.
                            yconv10(zarcb, ref zaSqlBlock, 2, zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst,
                                            zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb, ref zawdecval);
                            zaparm_fixed[zasloop].Value = zawdecval;
                            zaparm_fixed[zasloop].DbType = System.Data.DbType.Decimal;
                            break;
                        case 51:           /* Packed Signed */
                            zawdecval = 0;
                            yconv10(zarcb, ref zaSqlBlock, 4, zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst,
                                            zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb, ref zawdecval);
                            zaparm_fixed[zasloop].Value = zawdecval;
                            zaparm_fixed[zasloop].DbType = System.Data.DbType.Decimal;
                            break;
                        case 50:           /* Zoned Unsigned */
                            zawdecval = 0;
                            yconv10(zarcb, ref zaSqlBlock, 1, zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst,
                                            zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb, ref zawdecval);
                            zaparm_fixed[zasloop].Value = zawdecval;
                            zaparm_fixed[zasloop].DbType = System.Data.DbType.Decimal;
                            break;
                        case 52:          /* Packed Unsigned */
                            zawdecval = 0;
                            yconv10(zarcb, ref zaSqlBlock, 3, zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst,
                                            zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb, ref zawdecval);
                            zaparm_fixed[zasloop].Value = zawdecval;
                            zaparm_fixed[zasloop].DbType = System.Data.DbType.Decimal;
                            break;
                        case 65:				 /* Extended Precision Signed Type Zoned Decimal   */
                            zawdecval = 0;
                            yconv10(zarcb, ref zaSqlBlock, 5, zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst,
                                            zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb, ref zawdecval);
                            zaparm_fixed[zasloop].Value = zawdecval;
                            zaparm_fixed[zasloop].DbType = System.Data.DbType.Decimal;
                            break;
                        case 83:
                            // Bits 16 to 23 of SqlTipb choose the width: 21 reads a Single,
                            // anything else reads a Double.
                            if ((zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlTipb >> 16 & 0xFF) == 21)
                            {
                                zaparm_fixed[zasloop].DbType = System.Data.DbType.Single;
                                zaparm_fixed[zasloop].Value = BitConverter.ToSingle(zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst);
                            }
                            else
                            {
                                zaparm_fixed[zasloop].DbType = System.Data.DbType.Double;
                                zaparm_fixed[zasloop].Value = BitConverter.ToDouble(zaSqlBlock.zsSUHostVars[(int)zaseknum].SqlHostVarCOBOL.Block, zascobst);
                            }
                            break;
                        // Other type codes leave the parameter's value as it was.
                        default:
                            break;
                    }
                }

                // Host-variable parameters join the collection in argument order, after the return
                // parameter and any literals that came before them.
                zaSqlCnn.atsSqlCommand.Parameters.Add(zaparm_fixed[zasloop]);
            }   // for .. end.


            if (zaSqlCnn.atsSqlCommand is System.Data.Odbc.OdbcCommand)
            {
                // The rewrite happens only for ODBC commands whose arguments included at least one
                // literal.
                if (zafixedpos)
                {

                    // Builds one "?" per argument separated by commas, so three arguments give
                    // "?,?,?".
                    for (zasqho = 0; zasqho < zafixednum.Length; zasqho++)
                    {
                        if (zasqho == 0)
                        {
                            zawfixnums = zawfixnums.Insert(zasqho, "?");
                        }
                        else
                        {
                            zawfixnums = zawfixnums.Insert(zawfixnums.Length, ",?");
                        }

                    }
                    // Every occurrence of the trimmed argument text is replaced, so "'A', ?"
                    // becomes "?,?" and the literals travel only as parameter values.
                    zaSqlCnn.atsSqlCommand.CommandText = zaSqlCnn.atsSqlCommand.CommandText.Replace(zaworkstr, zawfixnums);
                }


            }

            // The result is 0 on this path as well; errors from derivation were already reported
            // through yerrmsg.
            return 0;

        }


    }
}
