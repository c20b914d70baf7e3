/*
 * Defines five integer-backed result codes, numbered 0 to 4, for a save query.
 */
namespace Pelvitia.COBOL.Tools.Configuration.UI {
    
    internal enum QuerySaveResults : int {
        SaveOK = 0,
        Canceled = 1,
        ForceSaveAs = 2,
        Continue = 3,
        NoisyPromptRequired = 4,
    }

}
