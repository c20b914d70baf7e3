/*
 * Exposes C$MAKEDIR, which creates a single directory and returns 0 on success or 1 otherwise. It
 * refuses when the path already exists as a directory or when its parent is missing, so missing
 * parents are never created. Any exception also becomes 1.
 */
using System.IO;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_MAKEDIR : Program
    {
        private C_MAKEDIR() { }

        [CBLRoutine("C$MAKEDIR", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
        [AcRoutine()]
        [return : COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure
        ([CBLRoutineParam("DIR-NAME", TypeName="PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaDirPath // parameter 1
        )
        {
            try {
            
                string sPath = Commons.CblToStr(zaDirPath, true);
                sPath = ACCommons.FilePathFormatting(sPath);

                // 既に存在する場合
                if (Directory.Exists(sPath)) {
                    return 1;
                }

                // 親ディレクトリが存在しない場合
                if (Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(sPath))) == false) {
                    return 1;
                }

                // 作成
                Directory.CreateDirectory(sPath);

                return 0;

            } catch {
                return 1;
            }
        }

        public static new void __Cancel() { }
    }
}
