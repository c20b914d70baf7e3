/*
 * Passes three COBOLData arguments to a new COBFUTY.COBFRCOV instance and returns the int from its
 * CALL. IntToCoboldata wraps an int's four bytes as COBOLData.
 */
namespace Pelvitia.COBOL.Subroutines {
    #line 30 ".\\src\\main\\COBOL\\C$FURCOV.cbl"
    public sealed class CFURCOV : Program {

    #line default
        private CFURCOV() {
        }
        public static void __Cancel() {
        }
    #line 76 ".\\src\\main\\COBOL\\C$FURCOV.cbl"
        public static int Procedure([COBOLDataAttribute("{;82;;1024}")] COBOLData zarecovfile, [COBOLDataAttribute("{;82;;1024}")] COBOLData zadmyfile, [COBOLDataAttribute("{;82;;1024}")] COBOLData zamessage) {
            COBFUTY.COBFRCOV utility = new COBFUTY.COBFRCOV();
            // zamessage arrives by value, so the ref here can reassign only this method's copy,
            // never the caller's variable.
            return utility.CALL(zarecovfile, zadmyfile, ref zamessage);
        }
        [return: COBOLDataAttribute("{;1;;4;8:9:0;15}")]
        public static COBOLData IntToCoboldata(int num) {
            byte[] bytes = System.BitConverter.GetBytes(num);
            return new COBOLData(bytes, 0, bytes.Length);
        }
    }
}
