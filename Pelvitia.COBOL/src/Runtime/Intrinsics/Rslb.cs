using System;
using System.Runtime.CompilerServices;
using static Pelvitia.COBOL.Runtime.Intrinsics.Globals;
using static Pelvitia.COBOL.Runtime.ProgramControl.COBOLMessage;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// Rslb Class. This class defines the methods of the Rslb subprogram
    /// which is invoked from the JCL procedure.
    /// </summary>
    public sealed class Rslb
    {
        
        /// <summary>
        /// Private constructor to prevent implicit public constructor generation.
        /// </summary>
        private Rslb()
        {
        }// Rslb
        
        /// <summary>
        /// JMP8RSLB Method. Completes the invocation of a COBOL intrinsic function.
        /// The control vector in the interface (register 0) defines the function to
        /// resolve. The course taken from this point depends on the function invoked.
        /// </summary>
        /// <param name="zaili">The instance of the ILI object.</param>
        /// <param name="zaDest">An instance of a COBOLData structure representing
        /// the underlying buffer, offset and length within that buffer for the COBOL
        /// data.If the parameter destination is a COBOL param then it will be
        /// an EXPONENTIATE type (COBOLDataType.ExponentiateObj) COBOLData.
        /// Otherwise it will be a DECIMAL type (COBOLDataType.DecimalObj).
        /// </param>
        /// <param name="zaDestLen">The length of the destination data item in 
        /// bytes. zero if the type is floating.</param>
        /// <param name="zaDestScale">The scale of the destination data item.
        /// Zero if the type is floating.</param>
        /// <exception cref="Pelvitia.COBOL.Runtime.IntrinsicsInformation.IntrinsicArgumentOutsideOfBoundsException">
        /// The value of the intrinsic function argument was outside of the bounds of the declared category.</exception>
        /// <exception cref="System.Exception">
        /// If any unhandled internal exception occurs.</exception>
        public static void JMP8RSLB(
            ILI zaili, 
            COBOLData zaDest, 
            int zaDestLen, 
            int zaDestScale)
        {
            int zad;
            IntrinsicsInfo zaIntrInfo;
            int zai;
            zaIntrInfo = (IntrinsicsInfo)zaili.ILIRCBA.RCBW8FAA;
            // Result scale is negated for the converter, as the arguments' scale is in Pasp and
            // Pasz.
            zad = -zaDestScale;
            /*
             * With no error recorded for PRESENT-VALUE, issue message 904 and return zero.
             */
            if (zaIntrInfo.intr_int == INTR_PRESENT_VALUE && zaIntrInfo.intr_err == 0)
            {
                // For PRESENT-VALUE, intr_err == 0 triggers message 904 and a result of zero; the
                // statistics are not evaluated.
                COBOLMessage.JMP1MESS(zaili.ILIRCBA, 904, 0, null, new string[] { "PRESENT-VALUE" });
                // Clears the 12 digit bytes of the fixed-point result so that it stands for zero.
                for (zai = 0; zai < 12; zai++)
                {
                    zaIntrInfo.intr_vX.b[zai] = 0x0;
                }
                // Sets the scale to 0, so the zero is not shifted when it is stored in the
                // destination.
                zaIntrInfo.intr_vX.scl = 0;
                TypeConvert.JMP8XTOB(zaili.ILIRCBA, zaIntrInfo.intr_vX, zaDest, zaDestLen, zad);
                // Marks the invocation as done, so the function code no longer matches any
                // statistics case.
                zaIntrInfo.intr_int = 0x7F;
                return;
            }
            
            /*
             * Compute the function result based on the result category.
             */
            if (zaIntrInfo.intr_typ == ZCBINA)
            {
                Statistics.JMP8FRSX(zaili.ILIRCBA);
            }
            else
            {
                Statistics.JMP8FRSF(zaili.ILIRCBA);
                // The floating-point result is converted to fixed point, because the destination
                // is always written from intr_vX.
                TypeConvert.JMP8FTOX(zaili.ILIRCBA, zaIntrInfo.intr_vF, zaIntrInfo.intr_vX);
            }
            TypeConvert.JMP8XTOB(zaili.ILIRCBA, zaIntrInfo.intr_vX, zaDest, zaDestLen, zad);
            // Sets the same end marker as the early-return path.
            zaIntrInfo.intr_int = 0x7F;
         }// JMP8RSLB      
    }// Rslb
}
