/*
 * Downloads a blob through the newer storage client library using reflection and dynamic calls.
 * The constructor throws if the account type or the request-options type is missing, letting
 * Create fall back to the base wrapper. A download parses the connection string and asks the
 * account for a blob client. It fetches the blob reference from the server and streams the content
 * into a local file.
 */
using System;
using System.IO;
using System.Reflection;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
    internal class AzureStorageV2APIWrapper : AzureStorageAPIWrapper
    {
        private Type cloudStorageAccountClass;
        private readonly Type blobRequestOptionsClass;

        public AzureStorageV2APIWrapper(Assembly azureStorageAssembly)
		{
			cloudStorageAccountClass = azureStorageAssembly.GetType("Microsoft.WindowsAzure.Storage.CloudStorageAccount");
			if (cloudStorageAccountClass == null)
			{
				throw new InvalidOperationException();
			}
			blobRequestOptionsClass = azureStorageAssembly.GetType("Microsoft.WindowsAzure.Storage.Blob.BlobRequestOptions");
			if (blobRequestOptionsClass == null)
			{
				throw new InvalidOperationException();
			}
		}

        public override void DownloadBlobToFile(String connectionString, String containerName, String blobName, String localFilePath, int timeout)
        {
            dynamic cloudStorageAccount = CreateCloudStorageAccount(connectionString);
            dynamic cloudBlobClient = cloudStorageAccount.CreateCloudBlobClient();
            dynamic cloudBlobContainer = cloudBlobClient.GetContainerReference(containerName);
            // GetBlobReferenceFromServer queries the service, so a missing blob or bad credentials
            // fail here, before the local file is opened or truncated.
            dynamic cloudBlob = cloudBlobContainer.GetBlobReferenceFromServer(blobName);
            dynamic blobRequestOptions = CreateBlobRequestOptions();
            // A negative timeout keeps the default; otherwise the value in seconds becomes
            // ServerTimeout, so 60 gives one minute.
            if (-1 < timeout)
            {
                blobRequestOptions.ServerTimeout = new TimeSpan?(TimeSpan.FromSeconds(timeout));
            }
            // FileMode.Create truncates an existing file, so only the blob content remains.
            using (Stream outputStream = new FileStream(localFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                cloudBlob.DownloadToStream(outputStream, null, blobRequestOptions, null);
            }
        }

		private Object CreateCloudStorageAccount(String connectionString)
        {
            BindingFlags staticPublicInvokeMethod =
                BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod;
            return cloudStorageAccountClass.InvokeMember("Parse",
                staticPublicInvokeMethod, null, null, new Object[] { connectionString });
        }

        private Object CreateBlobRequestOptions()
        {
            return Activator.CreateInstance(blobRequestOptionsClass);
        }
    }
}
