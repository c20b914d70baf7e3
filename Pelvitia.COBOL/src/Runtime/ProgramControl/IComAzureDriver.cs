/*
 * Driver that downloads a blob to a local file and reads local resources and settings, either of
 * which may be null.
 */
namespace Pelvitia.COBOL.Runtime.ProgramControl;


public interface IComAzureDriver {
	bool IsAvailable { get; }
	bool DownloadToFile(string zaacount, string zacontainer, string zablob, string zalocal, int zatimeout);
	string? GetLocalResource(string zaname);
	string? GetConfigurationSettingValue(string zaname);
}
