/*
 * Downloads a blob through the older storage client library using reflection and dynamic dispatch,
 * so that assembly is not needed at compile time. The constructor resolves the three required
 * types up front and throws if any is absent, which makes Create fall back to the base wrapper. A
 * download parses the connection string into an account and builds a blob client through a static
 * extension method. It then resolves the container and blob and lets the library write the local
 * file.
 */
using System;
using System.Reflection;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
	internal class AzureStorageV1APIWrapper : AzureStorageAPIWrapper
	{
		private readonly Type cloudStorageAccountClass;
		private readonly Type cloudStorageAccountStorageClientExtensionsClass;
		private readonly Type blobRequestOptionsClass;

		public AzureStorageV1APIWrapper(Assembly azureStorageAssembly)
		{
			cloudStorageAccountClass = azureStorageAssembly.GetType("Microsoft.WindowsAzure.CloudStorageAccount");
			if (cloudStorageAccountClass == null)
			{
				throw new InvalidOperationException();
			}
			cloudStorageAccountStorageClientExtensionsClass = azureStorageAssembly.GetType("Microsoft.WindowsAzure.StorageClient.CloudStorageAccountStorageClientExtensions");
			if (cloudStorageAccountStorageClientExtensionsClass == null)
			{
				throw new InvalidOperationException();
			}
			blobRequestOptionsClass = azureStorageAssembly.GetType("Microsoft.WindowsAzure.StorageClient.BlobRequestOptions");
			if (blobRequestOptionsClass == null)
			{
				throw new InvalidOperationException();
			}
		}

        public override void DownloadBlobToFile(String connectionString, String containerName, String blobName, String localFilePath, int timeout)
        {
            dynamic cloudStorageAccount = CreateCloudStorageAccount(connectionString);
            dynamic cloudBlobClient = CreateCloudBlobClient(cloudStorageAccount);
            dynamic cloudBlobContainer = cloudBlobClient.GetContainerReference(containerName);
            dynamic cloudBlob = cloudBlobContainer.GetBlobReference(blobName);
            dynamic blobRequestOptions = CreateBlobRequestOptions();
            // A negative timeout such as -1 leaves the library default; zero or more is taken as
            // seconds, so 30 becomes a 30-second TimeSpan.
            if (-1 < timeout)
            {
                blobRequestOptions.Timeout = new TimeSpan?(TimeSpan.FromSeconds(timeout));
            }
            cloudBlob.DownloadToFile(localFilePath, blobRequestOptions);
        }

        private Object CreateCloudStorageAccount(String connectionString)
        {
            BindingFlags staticPublicInvokeMethod =
                BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod;
            return cloudStorageAccountClass.InvokeMember("Parse",
                staticPublicInvokeMethod, null, null, new Object[] { connectionString });
        }

        /// <summary>
        /// The static extension method is called directly because extension-method syntax does not
        /// bind through dynamic; the argument is the account parsed from the connection string.
        /// </summary>
        private Object CreateCloudBlobClient(Object blobClient)
        {
            BindingFlags staticPublicInvokeMethod =
                BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod;
            return cloudStorageAccountStorageClientExtensionsClass.InvokeMember("CreateCloudBlobClient",
				staticPublicInvokeMethod, null, null, new Object[] { blobClient });
        }

        private Object CreateBlobRequestOptions()
        {
            return Activator.CreateInstance(blobRequestOptionsClass);
        }
	}
}
