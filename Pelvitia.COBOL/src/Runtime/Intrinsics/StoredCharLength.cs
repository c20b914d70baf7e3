using System.Runtime.CompilerServices;
using System.Text;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// StoredCharLength Class. Supporting subprogram which is invoked from
    /// the JCL procedure.
    /// </summary>
    public sealed class StoredCharLength
    {
        /// <summary>
        /// Private constructor to prevent implicit public constructor generation.
        /// </summary>
        private StoredCharLength()
        {
        }// StoredCharLength
        
        /// <summary>
        /// JMP8STCL Method. Subprogram supporting the STORED-CHAR-LENGTH intrinsic function.
        /// </summary>
        /// <param name="zaili">The instance of the ILI object.</param>
        /// <param name="zaStr">A COBOLData object representing the array of
        /// characters to be tested.</param>
        /// <param name="zaStrLen">Length of the `str'.</param>
        /// <param name="zaCharInfo">0x80 if `str' contains UTF-16 otherwise `str'
        /// contains UTF-8.</param>
        /// <param name="zaSCLen">The Stored Character Length of `str'.</param>
        public static void JMP8STCL(ILI zaili, COBOLData zaStr, int zaStrLen, 
        uint zaCharInfo, COBOLData zaSCLen)
        {
            int zal;
            /*
             * Start at the end of the buffer containing the string.
             */
            zal = zaStrLen - 1;
            /*
             * If the character information is UTF-8, skip past any trailing spaces.
             */
            if ((zaCharInfo & 0x80) == 0)
            {
                // Single-byte scan from the end while bytes equal the one-byte space in
                // LIABLKX[0]. The result is the index of the last non-space byte, or -1 when every
                // byte is a space.
                while (zal >= 0)
                {
                    if (zaili.ILILIAA.LIABLKX[0] != zaStr.Block[zaStr.Offset + zal])
                    {
                        break;
                    }
                    zal--;
                }
                // Turns that index into a count. For example, "AB  " gives 2, and an all-space
                // field gives 0.
                zal++;
            }
            /*
             * Otherwise, the character information is UTF-16. In this case, skip past trailing
             * spaces two bytes at a time.
             */
            else
            {
                while (zal >= 0)
                {
                    // Two-byte comparison of the pair ending at zal against LIABLKN. It assumes
                    // zaStrLen is even; for an odd length the scan reaches index -1 of the field.
                    if (!(zaili.ILILIAA.LIABLKN[1] == zaStr.Block[zaStr.Offset + zal]
                    && zaili.ILILIAA.LIABLKN[0] == zaStr.Block[zaStr.Offset + zal - 1]))
                    {
                        break;
                    }
                    zal -= 2;
                }
                /*
                 * Compute the number of characters left over (round up).
                 */
                zal = (zal + 1) / 2;
            }
            // The count is stored as a 4-byte integer in machine byte order.
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(zal), 0, 
            zaSCLen.Block, zaSCLen.Offset, 4);
        }// JMP8STCL

        /// <summary>
        /// JMP8STCL Method. Subprogram supporting the STORED-CHAR-LENGTH intrinsic function.
        /// </summary>
        /// <param name="zaili">The instance of the ILI object.</param>
        /// <param name="zaStr">Reference to the first byte of the underlying buffer.</param>
        /// <param name="zaStrLen">Length of the `str'.</param>
        /// <param name="zaCharInfo">0x80 if `str' contains UTF-16 otherwise `str'
        /// contains UTF-8.</param>
        /// <param name="zaSCLen">The Stored Character Length of `str'.</param>
        public static void JMP8STCL(ILI zaili, ref char zaStr, int zaStrLen, 
        uint zaCharInfo, COBOLData zaSCLen)
        {
            int zafc;
            // This overload looks only at the one character referenced, so the result is always 0
            // or 1.
            if ((zaCharInfo & 0x80) == 0)
            {
                /*
                 * Set result character for UTF-8 spaces.
                 */
                if (zaStr == zaili.ILILIAA.LIABLKX[0])
                {
                    zafc = 0;
                }
                else
                {
                    zafc = 1;
                }
            }
            else
            {
                /*
                 * Set result character for UTF-16 spaces.
                 */
                string znspaces;
                // The two-byte space is decoded with LIAENCODING_N so it can be compared with a
                // char.
                znspaces = zaili.ILILIAA.LIAENCODING_N.GetString(zaili.ILILIAA.LIABLKN);
                if (znspaces.Length != 1)
                {
                    // If the space does not decode to exactly one character, the run is abended
                    // and 0 is stored.
                    Abend.JMP1ABND(zaili.ILIRCBA.RCBWPCBA, 9999, null);
                    System.Buffer.BlockCopy(System.BitConverter.GetBytes(0), 0, 
                    zaSCLen.Block, zaSCLen.Offset, 4);
                    return;
                }
                if (zaStr == znspaces[0])
                {
                    zafc = 0;
                }
                else
                {
                    zafc = 1;
                }
            }
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(zafc), 0, 
            zaSCLen.Block, zaSCLen.Offset, 4);
        }

        /// <summary>
        /// JMP8STCL Method. Subprogram supporting the STORED-CHAR-LENGTH intrinsic function.
        /// Method overload since data is being passed by reference.
        /// </summary>
        /// <param name="zaili">The instance of the ILI object.</param>
        /// <param name="zaStr">Reference to the first byte of the underlying buffer.</param>
        /// <param name="zaStrLen">Length of the `str'.</param>
        /// <param name="zaCharInfo">0x80 if `str' contains UTF-16 otherwise `str'
        /// contains UTF-8.</param>
        /// <param name="zaSCLen">The Stored Character Length of `str'.</param>
        public static void JMP8STCL(ILI zaili, COBOLData zaStr, int zaStrLen, 
        uint zaCharInfo, ref int zaSCLen)
        {
            /*
             * Create the data element for the subprogram to manipulate.
             */
            COBOLData zad_SCLen = new COBOLData();
            // Scratch 4-byte block into which the core overload writes the count.
            zad_SCLen.Block = new byte[4];
            zad_SCLen.Length = 4;
            zad_SCLen.Offset = 0;
            /*
             * Invoke the subprogram to do the `real' work of the function.
             */
            StoredCharLength.JMP8STCL(zaili, zaStr, zaStrLen, zaCharInfo, zad_SCLen);
            /*
             * Move the result from the underlying byte buffer to the output parameter.
             */
            zaSCLen = System.BitConverter.ToInt32(zad_SCLen.Block, 0);
        }// JMP8STCL()

        /// <summary>
        /// JMP8STCL Method. Subprogram supporting the STORED-CHAR-LENGTH intrinsic function.
        /// Method overload since data is being passed by reference.
        /// </summary>
        /// <param name="zaili">The instance of the ILI object.</param>
        /// <param name="zaStr">Reference to the first byte of the underlying buffer.</param>
        /// <param name="zaStrLen">Length of the `str'.</param>
        /// <param name="zaCharInfo">0x80 if `str' contains UTF-16 otherwise `str'
        /// contains UTF-8.</param>
        /// <param name="zaSCLen">The Stored Character Length of `str'.</param>
        public static void JMP8STCL(ILI zaili, ref char zaStr, int zaStrLen, 
        uint zaCharInfo, ref int zaSCLen)
        {
            /*
             * Create the data element for the subprogram to manipulate.
             */
            COBOLData zad_SCLen = new COBOLData();
            // Scratch block for the single-character overload's 0 or 1 result.
            zad_SCLen.Block = new byte[4];
            zad_SCLen.Length = 4;
            zad_SCLen.Offset = 0;
            /*
             * Invoke the subprogram to do the `real' work of the function.
             */
            StoredCharLength.JMP8STCL(zaili, ref zaStr, zaStrLen, zaCharInfo, zad_SCLen);
            /*
             * Move the result from the underlying byte buffer to the output parameter.
             */
            zaSCLen = System.BitConverter.ToInt32(zad_SCLen.Block, 0);
        }// JMP8STCL()
    }// StoredCharLength
}
