/*
 * Chooses a blob-download implementation at runtime. The newer storage client assembly is probed
 * first and the older one second. The fallback is the base class, whose download throws
 * NotSupportedException.
 */
using System;
using System.Reflection;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
	public class AzureStorageAPIWrapper
	{
		public static AzureStorageAPIWrapper Create()
		{
			AzureStorageAPIWrapper result = null;
			try
			{
				// Try loading version 2+
				Assembly azureStorageV2Assembly = Assembly.LoadWithPartialName("Microsoft.WindowsAzure.Storage");
				if (azureStorageV2Assembly != null)
				{
					result = new AzureStorageV2APIWrapper(azureStorageV2Assembly);
				}
				else
				{
					// Try loading version 1
					Assembly azureStorageV1Assembly = Assembly.LoadWithPartialName("Microsoft.WindowsAzure.StorageClient");
					if (azureStorageV1Assembly != null)
					{
						result = new AzureStorageV1APIWrapper(azureStorageV1Assembly);
					}
				}
			}
			catch
			{
				result = null;
			}
            // Reached when neither assembly loads or a subclass constructor throws on a missing
            // type, so Create never returns null; a V2 constructor failure also skips the V1
            // attempt.
            if (result == null)
            {
                result = new AzureStorageAPIWrapper();
            }
			return result;
		}

        public virtual void DownloadBlobToFile(String connectionString, String containerName, String blobName, String localFilePath, int timeout)
		{
			throw new NotSupportedException();
		}
	}
}
