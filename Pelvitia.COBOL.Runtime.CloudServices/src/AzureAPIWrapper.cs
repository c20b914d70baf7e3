using System;
using System.IO;
using System.Reflection;

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
	/// <summary>
	/// Static facade over the Azure role environment and blob storage, reached only through
	/// reflection so the program still loads and runs where the Azure assemblies are absent.
	/// </summary>
	public class AzureAPIWrapper
	{
		private static readonly object classLocker = new Object();
		/// <summary>
		/// Bit flags recording which one-time checks have run; a "Checked" bit is set once the
		/// check itself has run, so a failing check is never retried.
		/// </summary>
		private static volatile State state = State.InitialState;
		private static Type roleEnvironmentClass = null;
		private static AzureStorageAPIWrapper azureStorageAPIWrapper = null;

		[Flags]
		private enum State
		{
			InitialState = 0x00000000,
			IsInAzureChecked = 0x00000001,
			IsInAzure = 0x00000002,
			RoleEnvironmentChecked = 0x00000010,
		}

		public static Type RoleEnvironmentClass
		{
			get
			{
				// Once RoleEnvironmentChecked is set, a null result means the assembly or type was
				// not found, and it is never looked up again.
				if ((state & State.RoleEnvironmentChecked) == 0)
				{
					LoadTypeDynamically("Microsoft.WindowsAzure.ServiceRuntime", "Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment", State.RoleEnvironmentChecked,
						ref roleEnvironmentClass);
				}
				return roleEnvironmentClass;
			}
		}

		public static AzureStorageAPIWrapper AzureStorageAPIWrapper
		{
			get
			{
				// Double-checked creation under classLocker; Create never returns null, so after
				// the first call this branch is skipped.
				if (azureStorageAPIWrapper == null)
				{
					lock (classLocker)
					{
						if (azureStorageAPIWrapper == null)
						{
							azureStorageAPIWrapper = Pelvitia.COBOL.Runtime.ProgramControl.AzureStorageAPIWrapper.Create();
						}
					}
				}
				return azureStorageAPIWrapper;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the COBOL application is hosted in an Azure WebSites, CloudService or VirtualMachine
		/// Only where this is true will the other methods work
		/// </summary>
		/// <value>
		/// <c>true</c> the COBOL application is hosted in an Azure WebSites, CloudService or VirtualMachine; otherwise, <c>false</c>.
		/// </value>
		public static bool IsInAzure
		{
			get
			{
				if ((state & State.IsInAzureChecked) == 0)
				{
					lock (classLocker)
					{
						if ((state & State.IsInAzureChecked) == 0)
						{
							// The checked bit is set together with the result once CheckIsInAzure
							// has run, so a failing check leaves IsInAzure false for good.
							bool isInAzure = CheckIsInAzure();
							state |= isInAzure ? (State.IsInAzureChecked | State.IsInAzure) : State.IsInAzureChecked;
						}
					}
				}
				// Outside Azure, or when the runtime assembly is missing, this is false.
				return (state & State.IsInAzure) != 0;
			}
		}

		/// <summary>
		/// Returns the value of a configuration setting
		/// </summary>
		public static string GetConfigurationSettingValue(string configurationSettingName)
		{
			string configurationSettingValue = null;
			try
			{
				Type roleEnvironmentClass = RoleEnvironmentClass;
				if (roleEnvironmentClass != null)
				{
					BindingFlags staticPublicInvokeMethod =
							BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod;
					// A missing type, an unknown setting or any exception thrown by the runtime
					// all come back as null.
					configurationSettingValue = roleEnvironmentClass.InvokeMember("GetConfigurationSettingValue", staticPublicInvokeMethod, null, null, new object[] { configurationSettingName }) as string;
				}
			}
			catch
			{
				configurationSettingValue = null;
			}
			return configurationSettingValue;
		}

		public static string GetLocalResourcePath(string resourceName)
		{
			string localResourcePath = null;
			try
			{
				Type roleEnvironmentClass = RoleEnvironmentClass;
				if (roleEnvironmentClass != null)
				{
					BindingFlags staticPublicInvokeMethod =
							BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod;
					// Dynamic access avoids a compile-time reference to the type that
					// GetLocalResource returns.
					dynamic localResource = roleEnvironmentClass.InvokeMember("GetLocalResource", staticPublicInvokeMethod, null, null, new object[] { resourceName });
					if (localResource != null)
					{
						localResourcePath = localResource.RootPath;
					}
				}
			}
			catch
			{
				localResourcePath = null;
			}
			return localResourcePath;
		}

		/// <summary>
		/// Returns false when the setting is missing or the download throws; the storage wrapper's
		/// errors are never passed to the caller.
		/// </summary>
		public static bool DownloadBlobToFile(string storageAccountSettingName, string containerName, string blobName, string localFilePath, int timeout)
		{
			bool result = false;
			try
			{
				string storageConnectionString = GetConfigurationSettingValue(storageAccountSettingName);
				if (storageConnectionString == null)
				{
					return false;
				}
				// With no storage assembly this is the base wrapper, which throws
				// NotSupportedException, and the method returns false.
				AzureStorageAPIWrapper.DownloadBlobToFile(storageConnectionString, containerName, blobName, localFilePath, timeout);
				result = true;
			}
			catch
			{
				result = false;
			}
			return result;
		}

		private static void LoadTypeDynamically(string assemblyName, string classFullName,
			State checkedFlag, ref Type type)
		{
			// Callers test the flag without the lock; it is checked again here so only one thread
			// runs the load.
			lock (classLocker)
			{
				if ((state & checkedFlag) == 0)
				{
					try
					{
						Assembly azureAssembly =
							Assembly.LoadWithPartialName(assemblyName);
						if (azureAssembly != null)
						{
							type = azureAssembly.GetType(classFullName);
						}
					}
					catch
					{
						type = null;
					}
					state |= checkedFlag;
				}
			}
		}

		private static bool CheckIsInAzure()
		{
			bool result = false;
			try
			{
				Type roleEnvironmentClass = RoleEnvironmentClass;
				if (roleEnvironmentClass != null)
				{
					BindingFlags staticPublicIsAvailableProperty =
							BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty;
					object isAvailableProperty =
						roleEnvironmentClass.InvokeMember("IsAvailable",
						staticPublicIsAvailableProperty, null, null, null);
					// Any non-bool result is treated as not in Azure.
					if (isAvailableProperty is bool)
					{
						result = (bool)isAvailableProperty;
					}
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}
	}
}
