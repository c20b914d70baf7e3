/*
 * Implements OCTAL2ASCII. It reads an octal digit string, converts it to a 64-bit number, formats
 * that as hexadecimal and hands it to ACCommons.ConvHexToAscii, then writes the result to the
 * ASCII field. Blank input gives a blank output and status 0. An empty conversion result or any
 * exception gives -1.
 */
using System;
using System.Text;
using Pelvitia.COBOL.Runtime;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class OCTAL2ASCII : Program
    {
        #region lifecycle methods
        private OCTAL2ASCII() { }
        #endregion lifecycle methods

        #region public methods
        [CBLRoutine("OCTAL2ASCII", Returning = "STATUS-CODE",
            TypeName = "PIC S9(9) COMP-5")]
        [AcRoutine]
        [return: COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure(
            [CBLRoutineParam("ASCII-VALUE",
            TypeName = "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaAsciiString,
            [CBLRoutineParam("OCTAL-VALUE",
            TypeName = "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaOctalString)
        {
            int returnVal;
            try
            {
                string szOctal = Commons.CblToStr(zaOctalString);
                //Check for no data
                if (String.IsNullOrWhiteSpace(szOctal))
                {
                    // The blank string is sized from the octal field, not the output field.
                    szOctal = new string(' ', zaOctalString.Length);
                    Commons.CopyStrToCbl(szOctal, zaAsciiString);
                    returnVal = 0;
                    return returnVal;
                }

                /*
                 * get input string 
                 * each character should be a char from 0 -7 only
                 */
                char[] octalArray = szOctal.Trim().ToCharArray();
                StringBuilder szTemp = new StringBuilder();
                foreach (char x in octalArray)
                {
                    // A character outside 0–7 becomes 0 instead of failing, including an embedded
                    // space. For example, "1A7" is read as "107".
                    if (x < '0' || x > '7') szTemp.Append('0');
                    else szTemp.Append(x);
                }
                szOctal = szTemp.ToString();

                //covert to decimal .. to hex => to ascii
                String szAscii = ACCommons.ConvHexToAscii(Convert.ToInt64(szOctal, 8).ToString("X"));
                // check if null
                if (String.IsNullOrEmpty(szAscii)) { returnVal = -1; }
                else // populate the output
                {
                    Commons.CopyStrToCbl(szAscii, zaAsciiString);
                    returnVal = 0;
                }
            } // end try
            catch
            {
                // Overflow from an over-long digit string ends here with -1, and the output field
                // is left unchanged.
                returnVal = -1;
            }

            return returnVal;
        }

        public static void __Cancel()
        {
        }
        #endregion public methods
    }
}
