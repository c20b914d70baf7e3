/*
    DESCRIPTION:
    This file defines an interface to LanreRo Runtime intrinsic functions.
*/
using           System;
using           Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// 5.11.4.2 REVERSE
    /// </summary>
    public sealed class Reverse
    {
        /// <summary>
        /// Only static entry points are used; the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private Reverse ()
        {
        }

        #region Entry

        /// <summary>
        /// JMP8REVS
        /// </summary>
        /// <param name = "zaili">ILI</param>
        /// <param name="Arg1">Arg1</param>
        /// <param name="Arg1Len">Arg1 data item length</param>
        /// <param name = "Dest">Dest</param>
        /// <returns>None</returns>
        /*----------------------------------------------------------------
         *    Reverse a string (INTRINSIC FUNCTION REVERSE)
         *----------------------------------------------------------------
         *
         *	DESCRIPTION:
         *
         *	On entry:
         *	  zaili	ILI structure
         *	  Arg1	String to reverse
         *	  Arg1Len	Length of the argument
         *	  Dest	Save area for the result
         *
         *	Output:
         *	  Dest	Result as a reversed string
         */
        public static void JMP8REVS(
            ILI zaili,
            COBOLData Arg1,
            int Arg1Len,
            COBOLData Dest)
        {
            // A zero or negative length has nothing to reverse, so a message is issued and the
            // call returns early.
            if (Arg1Len <= 0)
            {
                COBOLMessage.JMP1MESS(zaili.ILIRCBA, 904, 0, null, "REVERSE");
                ByteBlock.Set(Dest.Block, Dest.Offset, 0, Arg1Len); /* 5.11.4.1 */
                return;
            }

            string sStr = "";
            string sRev = "";

            try
            {
                // The bytes are decoded to characters first, so a multi-byte character is reversed
                // as one unit rather than byte by byte.
                sStr		= zaili.ILILIAA.LIAENCODING_X.GetString(Arg1.Block, Arg1.Offset, Arg1Len);
            }
            catch(System.ArgumentNullException)
            {
                Pelvitia.COBOL.Runtime.ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA.RCBWPCBA, 9999, null);
            }
            catch(System.ArgumentOutOfRangeException)
            {
                Pelvitia.COBOL.Runtime.ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA.RCBWPCBA, 9999, null);
            }

            // Reversal is by UTF-16 code unit, so a surrogate pair ends up with its halves in
            // swapped order.
            for (int i = sStr.Length - 1; i >= 0; i--)
            {
                sRev += sStr[i];
            }

            byte[]	bRevArray = null;

            try
            {
                bRevArray	= zaili.ILILIAA.LIAENCODING_X.GetBytes(sRev);
            }
            catch (System.ArgumentNullException)
            {
                Pelvitia.COBOL.Runtime.ProgramControl.Abend.JMP1ABND(zaili.ILIRCBA.RCBWPCBA, 9999, null);
            }
            // After re-encoding, the byte count can differ from Arg1Len, for example when a shift
            // sequence moves. Only an exact match is copied without a message.
            if (bRevArray.Length == Arg1Len)
            {
                ByteBlock.Copy(Dest.Block, Dest.Offset, bRevArray, 0, Arg1Len);
                return;
            }
            // When the result is shorter, the whole destination is first filled with the first
            // byte of LIABLKX and the reversed bytes are then laid over its start.
            if (bRevArray.Length < Arg1Len)
            {
                COBOLMessage.JMP1MESS(zaili.ILIRCBA, 904, 0, null, "REVERSE");
                ByteBlock.Set(Dest.Block, Dest.Offset, zaili.ILILIAA.LIABLKX[0], Arg1Len);
                ByteBlock.Copy(Dest.Block, Dest.Offset, bRevArray, 0, bRevArray.Length);
                return;
            }
            // When the result is longer, it is cut to Arg1Len bytes and the surplus is dropped,
            // which may leave a partial character at the end.
            COBOLMessage.JMP1MESS(zaili.ILIRCBA, 904, 0, null, "REVERSE");
            ByteBlock.Copy(Dest.Block, Dest.Offset, bRevArray, 0, Arg1Len);
            return;
        }
        #endregion Entry
    }
}
