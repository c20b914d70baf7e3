/*
 * Implements C$JUSTIFY, which realigns the non-space text of a COBOL alphanumeric item in place to
 * the left, right or centre. Both Procedure overloads read the item's bytes and a justify type,
 * "R" when the type is omitted, and pass them to CommonProcedure. CommonProcedure measures the
 * leading and trailing spaces with CalculateSpace, builds a space-filled buffer of the item's
 * length, copies the text into it, and writes it back with Commons.CopyBytesToCbl. Status is 0 on
 * success and -1 for an unknown type or any exception.
 */
using System;
using System.Linq;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_JUSTIFY : Program
    {
        private C_JUSTIFY() { }

        [CBLRoutine("C$JUSTIFY", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("DATA-ITEM", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaDtaString // parameter 1
        ,[CBLRoutineParam("JUSTIFY-TYPE", TypeName="PIC X")] [COBOLData("{;82;;1;;;400}")] COBOLData zaJustType // parameter 2
        )
        {
            try {

                byte[] byaDtaStringBytes = Commons.CblToBytes(zaDtaString);
                // The converted string is later compared whole against L, R and C in either case,
                // so any other text gives -1.
                string sJustType = Commons.CblToStr(zaJustType, true) ;
                return CommonProcedure(byaDtaStringBytes, zaDtaString, sJustType);
            }
            catch {
                return -1;
            }
        }


        [CBLRoutine("C$JUSTIFY", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("DATA-ITEM", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaDtaString // parameter 1
        )
        {
            try {

                byte[] byaDtaStringBytes = Commons.CblToBytes(zaDtaString);
                string sJustType = "R" ;
                return CommonProcedure(byaDtaStringBytes, zaDtaString, sJustType);
            }
            catch {
                return -1;
            }
        }

        internal static int CommonProcedure(byte[] zsInputBytes, COBOLData zaDtaString, string zaType)
        {
            int iLeadingSpace = 0;
            int iTrailingSpace = 0;
            int iLenNotSpace = 0;
            int iStartP = 0;
            int iStringLength = zaDtaString.Length;
            byte[] baOutBytes = new byte[iStringLength];

            try {

                if (CalculateSpace(zsInputBytes, out iLeadingSpace, out iTrailingSpace) == false) {
                    return -1;
                }

                // This is the total number of spaces to redistribute. For example, the item "  AB
                // " (length 5) has 2 leading plus 1 trailing spaces, giving 3, and the text length
                // is 5-3=2.
                iStartP = iLeadingSpace + iTrailingSpace;

                // Nonspace length
                iLenNotSpace = iStringLength - iStartP;

                // Fill with space
                baOutBytes = Enumerable.Repeat((byte)(' '), iStringLength).ToArray();

                switch (zaType) {
                    case "L":
                    case "l":

                        // Left places the text at offset 0, so all spaces move to the end.
                        Array.Copy(zsInputBytes, iLeadingSpace, baOutBytes, 0, iLenNotSpace);
                        break;
                    case "R":
                    case "r":

                        // Right places the text so it ends at the last byte: in the example it
                        // starts at 5-2=3, giving "   AB".
                        Array.Copy(zsInputBytes, iLeadingSpace, baOutBytes, (iStringLength - iLenNotSpace), iLenNotSpace);
                        break;
                    case "C":
                    case "c":

                        // Actually only half digits
                        int iHalfSpace = iStartP / 2;
                        Array.Copy(zsInputBytes, iLeadingSpace, baOutBytes, iHalfSpace, iLenNotSpace);
                        break;
                    default:

                        // '0-9' is treated as error
                        return -1;
                }

                Commons.CopyBytesToCbl(baOutBytes, zaDtaString, false, ' ');
                
                return 0;

            } catch {
                return -1;
            }
        }

        /// <summary>
        /// Counts only 0x20 bytes at each end. The trailing scan stops at the leading boundary, so
        /// an all-space item reports every byte as leading and 0 as trailing, which leaves a text
        /// length of 0 and a blank result. It always returns true.
        /// </summary>
        internal static bool CalculateSpace(byte[] zaInputBytes, out int zaleadingspace, out int zatrailingspace)
        {
            int iStringStart = 0;
            int iStringEnd = 0;
            int iLength = zaInputBytes.Length;

            zaleadingspace = 0;
            zatrailingspace = 0;

            // count spaces only.
            while (iStringStart < iLength && zaInputBytes[iStringStart] == ' ') {
                iStringStart++;
            }
            zaleadingspace = iStringStart;

            iStringEnd = iLength - 1;
            while (iStringEnd >= iStringStart && zaInputBytes[iStringEnd] == ' ') {
                iStringEnd--;
            }
            zatrailingspace = iLength - iStringEnd - 1;

            return true; // success
        }

        public static new void __Cancel() { }
    }
}
