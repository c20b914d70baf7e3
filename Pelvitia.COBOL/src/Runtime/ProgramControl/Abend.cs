/*
 * Raises runtime abends: every JMP1ABND overload builds a COBOLRuntimeException and throws it, so
 * none returns normally. When zamsg is null the text comes from COBOLMessage.JMP1MESS with message
 * number 99 and the abend code as four digits, so code 7 becomes "0007"; otherwise zamsg is used
 * unchanged and zacode is ignored. The overloads differ only in taking a PCB or an RCB as context
 * and in passing an inner exception.
 */
namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.Versioning;
    using System.Security.Permissions;
    using Microsoft.Win32.SafeHandles;
    using Pelvitia.COBOL.Runtime;
    using Pelvitia.COBOL;

    public sealed class Abend
    {
        /// <summary>
        /// Only static members are used; the private constructor prevents instances.
        /// </summary>
        private Abend()
        {
        }



        /*
        * ABEND-1
        */
        public static void JMP1ABND(PCB zapcbref, int zacode, String zamsg)
        {
            COBOLRuntimeException e;
            if (zamsg == null)
            {
                // The PCB overloads pass 0x80000000 as the third JMP1MESS argument, where the RCB
                // overloads pass 0.
                e = new COBOLRuntimeException(
                        COBOLMessage.JMP1MESS(zapcbref, 99, 0x80000000, null,
                                new String[] { zacode.ToString("d4") }));
            }
            else
            {
                e = new COBOLRuntimeException(zamsg);
            }
            // Code that follows any JMP1ABND call in its callers is not reached.
            throw e;
        }



        /*
        * ABEND-2
        */
        public static void JMP1ABND(PCB zapcbref, int zacode, String zamsg,
                                    Exception zaexception)
        {
            COBOLRuntimeException e;
            if (zamsg == null)
            {
                // zaexception goes both to JMP1MESS for the text and to the thrown exception as
                // its cause.
                e = new COBOLRuntimeException(
                        COBOLMessage.JMP1MESS(zapcbref, 99, 0x80000000,
                                zaexception, new String[] { zacode.ToString("d4") }),
                        zaexception);
            }
            else
            {
                e = new COBOLRuntimeException(zamsg, zaexception);
            }
            throw e;
        }



        /*
        * ABEND-3
        */
        public static void JMP1ABND(RCB zarcbref, int zacode, String zamsg)
        {
            COBOLRuntimeException e;
            if (zamsg == null)
            {
                e = new COBOLRuntimeException(
                        COBOLMessage.JMP1MESS(zarcbref, 99, 0,
                                null, new String[] { zacode.ToString("d4") }));
            }
            else
            {
                e = new COBOLRuntimeException(zamsg);
            }
            throw e;
        }



        /*
        * ABEND-4
        */
        public static void JMP1ABND(RCB zarcbref, int zacode, String zamsg,
                                    Exception zaexception)
        {
            COBOLRuntimeException e;
            if (zamsg == null)
            {
                e = new COBOLRuntimeException(
                        COBOLMessage.JMP1MESS(zarcbref, 99, 0,
                                zaexception, new String[] { zacode.ToString("d4") }),
                        zaexception);
            }
            else
            {
                e = new COBOLRuntimeException(zamsg, zaexception);
            }
            throw e;
        }
    }
}
