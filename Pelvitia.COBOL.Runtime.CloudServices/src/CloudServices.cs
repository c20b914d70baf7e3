using System;
using System.IO;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
	/// <summary>
	/// COM-facing entry point whose members pass straight through to AzureAPIWrapper.
	/// </summary>
	public sealed class CloudServices : IComAzureDriver
	{
		/// <summary>
		/// Gets a value indicating whether the COBOL application is hosted in an Azure WebSites, CloudService or VirtualMachine.
		/// Only where this property is true will the methods work
		/// </summary>
        public Boolean IsAvailable
        {
            get
            {
                return AzureAPIWrapper.IsInAzure;
            }
        }

		/// <summary>
		/// Downloads a blob from an Azure blob storage container
		/// </summary>
		/// <param name="zaacount">The account name, from the SERVICEDEFINITION.CSDEF ConfigurationSetting element</param>
		/// <param name="zacontainer">Azure blob storage container name</param>
		/// <param name="zablob">Azure blob name</param>
		/// <param name="zalocal">Local destination path for downloaded file</param>
		/// <param name="zatimeout">An optional timeout, -1 indicates azure timeouts should not be modified</param>
        public Boolean DownloadToFile(String zaacount, String zacontainer, String zablob, String zalocal, Int32 zatimeout)
        {
			Boolean result = false;
			try
			{
                // The result is kept before the read-back, so an error while reading the local
                // file does not change the return value.
                result = AzureAPIWrapper.DownloadBlobToFile(zaacount, zacontainer, zablob, zalocal, zatimeout);

                // Opens and reads the whole downloaded file; a missing or unreadable file throws
                // and is swallowed by the catch below.
                using (TextReader reader = File.OpenText(zalocal))
                {
                    reader.ReadToEnd();
                }
   			}
			catch (Exception ex)
			{
				ex.ToString();
			}

			return result;
		}

		/// <summary>
		/// Returns a path to a loacl resource
		/// </summary>
		/// <param name="zaname">Resource name</param>
		/// <returns>Local, absolute path</returns>
		public String GetLocalResource(String zaname)
		{
		    // Returns null outside Azure or when the resource name is unknown.
		    return AzureAPIWrapper.GetLocalResourcePath(zaname);
		}

		/// <summary>
		/// Returns the value of a configuration setting
		/// </summary>
		/// <param name="zaname">Configuration setting name</param>
		/// <returns>Configuration setting value</returns>
		public String GetConfigurationSettingValue(String zaname)
		{
		    // Returns null outside Azure or when the setting does not exist.
		    return AzureAPIWrapper.GetConfigurationSettingValue(zaname);
		}
	}
}
