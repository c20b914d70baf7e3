using System;
using System.Runtime.CompilerServices;
using System.Text;
using static Pelvitia.COBOL.Runtime.Intrinsics.Globals;
using static Pelvitia.COBOL.Runtime.ProgramControl.COBOLMessage;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// Rslf Class. This class defines the methods of the Rslf subprogram
    /// which is invoked from the JCL procedure.
    /// </summary>
    public sealed class Rslf
    {
        /// <summary>
        /// Private constructor to prevent implicit public constructor generation.
        /// </summary>
        private Rslf()
        {
        }// Rslf

        /// <summary>
        /// JMP8RSLF Method. Complete the invocation of an intrinsic function.
        /// The control vector in the interface (register 0) defines the function
        /// to resolve. The course taken from this point depends on the function
        /// invoked.
        /// </summary>
        /// <param name="zaili">The instance of the ILI object.</param>
        /// <param name="zaDest">An instance of a COBOLData structure representing
        /// the underlying buffer, offset and length within that buffer for the COBOL
        /// data. If the parameter destination is a COBOL param then it will be
        /// an EXPONENTIATE type (COBOLDataType.ExponentiateObj) COBOLData.
        /// Otherwise it will be a DECIMAL type (COBOLDataType.DecimalObj). 
        /// Because this method is invoked when we know we are dealing with
        /// floating point arguments the type will be understood to be
        /// EXPONENTIATE.
        /// </param>
        /// <exception cref="Pelvitia.COBOL.Runtime.IntrinsicsInformation.IntrinsicArgumentOutsideOfBoundsException">
        /// The value of the intrinsic function argument was outside of the bounds of the declared category.</exception>
        /// <exception cref="System.Exception">
        /// If any unhandled internal exception occurs.</exception>
        public static void JMP8RSLF(ILI zaili, COBOLData zaDest)
        {
            double zav = 0;
            IntrinsicsInfo zaIntrInfo;
            zaIntrInfo = (IntrinsicsInfo)zaili.ILIRCBA.RCBW8FAA;
            
            /*
             * With no error recorded for PRESENT-VALUE, issue message 904 and return zero.
             */
            if (zaIntrInfo.intr_int == INTR_PRESENT_VALUE && zaIntrInfo.intr_err == 0)
            {
                COBOLMessage.JMP1MESS(zaili.ILIRCBA, 904, 0, null, new string[] { "PRESENT-VALUE" });
                zaIntrInfo.intr_vF = 0;
                zav = 0;
                byte[] yy = System.BitConverter.GetBytes(zav);
                // Writes the 8 bytes of the double in machine byte order at the destination
                // offset; the destination must have room for 8 bytes.
                System.Buffer.BlockCopy(yy, 0, zaDest.Block, zaDest.Offset, yy.Length);
                zaIntrInfo.intr_int = 0x7F;
                return;
            }

            /*
             * Compute the intermediate function result.
             */
            if (zaIntrInfo.intr_typ == ZCBINA)
            {
                // Fixed-point accumulation is evaluated in fixed point, then converted to a double
                // for the destination.
                Statistics.JMP8FRSX(zaili.ILIRCBA);
                TypeConvert.JMP8XTOF(zaili.ILIRCBA, zaIntrInfo.intr_vX, out var temp);
                zav = temp;
            }
            else
            {
                Statistics.JMP8FRSF(zaili.ILIRCBA);
                zav = zaIntrInfo.intr_vF;
            }
            /*
             * Move it to the destination address.
             */
            byte[] yy1 = System.BitConverter.GetBytes(zav);
            // Result is stored as the raw 8-byte double.
            System.Buffer.BlockCopy(yy1, 0, zaDest.Block, zaDest.Offset, yy1.Length);
            // Marks the invocation as complete, as Rslb does.
            zaIntrInfo.intr_int = 0x7F;
        }// JMP8RSLF
    }// Rslf
}
