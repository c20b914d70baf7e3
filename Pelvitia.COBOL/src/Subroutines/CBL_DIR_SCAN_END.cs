namespace Pelvitia.COBOL.Subroutines;

/// <summary>
/// CBL_DIR_SCAN_END Routine
/// </summary>
public sealed class CBL_DIR_SCAN_END : Program
{
    private CBL_DIR_SCAN_END()
    {

    }
    /// <summary>
    /// CBL_DIR_SCAN_END call a Subroutine
    /// </summary>
    /// <param name="zaHandle">directory file handle</param>
    /// <returns>0 – The routine executed normally. completion.
    /// 2 – The search handle specified in FILE-HANDLE is invalid
    /// 127 – Some other error has occurred</returns>
    [CBLRoutine("CBL_DIR_SCAN_END", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
    [AcRoutine]
    [return: COBOLData("{;1;;4;8:9:0;15}")]
    public static int Procedure([CBLRoutineParam("FILE-HANDLE", TypeName = "BINARY-LONG SIGNED")][COBOLData("{;3;;4;8:10:0;21}")] int zaHandle)
    {
        try
        {
            // Tears down a scan handle created by CBL_DIR_SCAN_START. The lookup result is not
            // used. A handle of -1, the value START stores on failure, is always reported as
            // invalid.
            var directoryObj = ObjectManagement.Instance.GetObject(ObjectManagement.ObjectType.LIST_DIRECTORY, zaHandle);

            if (zaHandle == -1)
            {
                return CBLCommons.CBL_DIR_SCAN_INVALID_SEARCH_HANDLE;
            }
            else
            {
                // Success depends on whether ObjectManagement still holds the handle, so ending
                // the same handle twice returns 127 the second time.
                if (ObjectManagement.Instance.DelObject(ObjectManagement.ObjectType.LIST_DIRECTORY, zaHandle))
                {
                    return CBLCommons.CBL_DIR_SCAN_SUCCESS;
                }
                else
                {
                    return CBLCommons.CBL_DIR_SCAN_OTHER_ERROR;
                }
            }

        }
        catch
        {
            return CBLCommons.CBL_DIR_SCAN_OTHER_ERROR;
        }
    }

    public static void __Cancel()
    {


    }
}
