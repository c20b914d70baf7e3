/*
 * Passes one COBOLData block to a newly built COBFUTY.COBFMOVE utility and returns the int its
 * CALL yields without altering it. Since the utility is local to each call, repeated calls do not
 * share an instance. IntToCoboldata separately wraps an int's four bytes as COBOLData.
 */
namespace Pelvitia.COBOL.Subroutines {
    #line 4 ".\\src\\main\\COBOL\\COB-FILE-MOVE.cbl"
    public sealed class COB_FILE_MOVE : Program {

    #line default
        /// <summary>
        /// Empty and private, so the class is never instantiated from outside and acts only through
        /// static methods.
        /// </summary>
        private COB_FILE_MOVE() {
        }
        public static void __Cancel() {
        }
    #line 4 ".\\src\\main\\COBOL\\COB-FILE-MOVE.cbl"
        public static int Procedure([COBOLDataAttribute("{;c0;;7734{;c0;;528{;82;;520}{;82;520;1}{;82;521;1}{;82;522;2}{;1;524;4;0:9:0;15}}{;c0;528;2576{;82;528;520}{;82;1048;1}{;82;1049;1}{;82;1050;6}{;1;1056;4;0:9:0;15}{;1;1060;2;0:4:0;15}{;82;1062;1}{;82;1063;1}{;c0;1064;8;;;60;:1:255:0{;1;1064;4;0:9:0;15;20;:1:0:0}{;1;1068;2;0:4:0;15;20;:1:0:0}{;82;1070;1;;;20;:1:0:0}{;82;1071;1;;;20;:1:0:0}}}{;c0;3104;4{;82;3104;1}{;82;3105;3}}{;c0;3108;1028{;1;3108;2;0:4:0;15}{;82;3110;2}{;c0;3112;16;;;60;:1:64:0{;1;3112;2;0:4:0;15;20;:1:0:0{;0;;;0:0:1}{;0;;;0:0:2}{;0;;;0:0:3}{;0;;;0:0:4}{;0;;;0:0:5}{;0;;;0:0:6}{;0;;;0:0:7}{;0;;;0:0:8}{;0;;;0:0:9}{;0;;;0:0:10}{;0;;;0:0:11}{;0;;;0:0:12}{;0;;;0:0:13}{;0;;;0:0:14}{;0;;;0:0:15}{;0;;;0:0:16}{;0;;;0:0:17}{;0;;;0:0:18}{;0;;;0:0:19}{;0;;;0:0:20}{;0;;;0:0:21}{;0;;;0:0:22}}{;82;3114;2;;;20;:1:0:0}{;1;3116;4;0:9:0;15;20;:1:0:0}{;1;3120;4;0:9:0;15;20;:1:0:0}{;82;3124;1;;;20;:1:0:0}{;82;3125;3;;;20;:1:0:0}}}{;c0;4136;2056{;82;4136;1}{;82;4137;5}{;1;4142;2;0:4:0;15}{;c0;4144;8;;;60;:1:256:0{;82;4144;1;;;20;:1:0:0{;0;;;0:0:1}{;0;;;0:0:2}{;0;;;0:0:6}{;0;;;0:0:7}{;0;;;0:0:3}{;0;;;0:0:4}{;0;;;0:0:5}{;0;;;0:0:8}{;0;;;0:0:9}}{;82;4145;3;;;20;:1:0:0}{;1;4148;4;0:9:0;15;20;:1:0:0}}}{;82;6192;1{;0;;;0:0:0}{;0;;;0:0:1}{;0;;;0:0:2}}{;82;6193;7}{;82;6200;1024}{;c0;7224;2;;;60;:1:255:0{;1;7224;2;0:4:0;15;20;:1:0:0{;0;;;0:0:1}{;0;;;0:0:2}}}}")] COBOLData zacobfinf) {
            COBFUTY.COBFMOVE utility = new COBFUTY.COBFMOVE();
            // zacobfinf came in by value, so the ref passed here affects only Procedure's copy;
            // the caller's argument variable is left as it was.
            return utility.CALL(ref zacobfinf);
        }
        [return: COBOLDataAttribute("{;1;;4;8:9:0;15}")]
        public static COBOLData IntToCoboldata(int num) {
            // GetBytes returns exactly 4 bytes for an int, in the machine's byte order, so 1 is 01
            // 00 00 00 on little-endian hardware.
            byte[] bytes = System.BitConverter.GetBytes(num);
            return new COBOLData(bytes, 0, bytes.Length);
        }
    }
}
