/*
 * Groups three numeric values with a COBOLData object; the constructor sets them to zero and a new
 * object, and SetInitdata replaces all four together.
 */
namespace Pelvitia.COBOL.Runtime.Nucleus;

public sealed class ComparisonInfo
{
    internal uint Attribute;
    internal uint KeyDisplace;
    internal int KeyInfo;

    ///<summary>COBOL data object</summary>
    internal COBOLData ComparisonData;

    public ComparisonInfo()
    {
        Attribute = 0;
        KeyDisplace = 0;
        KeyInfo = 0;
        ComparisonData = new COBOLData();
    }

    /// <summary>Initialize the ComparisonInfo class.</summary>
    public void SetInitdata(uint zaitem1, uint zaitem2, int zaitem3, COBOLData zadata)
    {
        Attribute = zaitem1;
        KeyDisplace = zaitem2;
        KeyInfo = zaitem3;
        ComparisonData = zadata;
    }
}
