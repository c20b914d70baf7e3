using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Xunit;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// The cloud role (012). The role is the stand-in host of stubs/ServiceRuntime, set up by
    /// environment variables; the blobs come from the storage emulator azurite (npm), which the test
    /// starts on a free loopback port with a folder of its own and stops at the end. The runtime asks
    /// CloudServices once per process, so each run has an application domain of its own.
    /// </summary>
    public partial class CoreTests
    {
        /// <summary>The emulator's development account.</summary>
        private const string DevAccount = "AccountName=devstoreaccount1;" +
            "AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

        [Fact]
        public void InACloudRoleALocalStorageFileComesFromItsBlobAndDisplayGoesToTheTrace()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "azurite"));
            int port = FreePort();
            Process azurite = Process.Start(new ProcessStartInfo("azurite-blob",
                "--blobHost 127.0.0.1 --blobPort " + port + " --location \"" + Path.Combine(Dir, "azurite") + "\" --silent")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            azurite.OutputDataReceived += (s, e) => { };
            azurite.ErrorDataReceived += (s, e) => { };
            azurite.BeginOutputReadLine();
            azurite.BeginErrorReadLine();
            try
            {
                string storage = "DefaultEndpointsProtocol=http;" + DevAccount + ";BlobEndpoint=http://127.0.0.1:" + port + "/devstoreaccount1;";
                CloudBlobContainer container = CloudStorageAccount.Parse(storage).CreateCloudBlobClient().GetContainerReference("cobol");
                for (int i = 0; ; i++)
                {
                    try
                    {
                        container.CreateIfNotExists();
                        break;
                    }
                    catch (StorageException) when (i < 100)
                    {
                        Thread.Sleep(300);
                    }
                }
                container.GetBlockBlobReference("cloudin.txt").UploadText("FROM THE BLOB\n");

                string[] settings = { "@CBR_DEFAULT_LOCALSTORAGE", "DATA", "CLOUDIN", "LocalStorage=;FileName=cloudin.txt" };
                string[] role = { "RoleSetting_STORAGE", storage, "RoleLocalResource_DATA", Path.Combine(Dir, "data") };
                // Outside a role the local storage assignment is refused, as before, and DISPLAY
                // goes to the console.
                Assert.Equal("False|abend JMP0001I-U The file assigned to 'CLOUDIN ' cannot be used. INVALID LOCALSTORAGE ASSIGN|HELLO\n|",
                    CoreDomain.Run(settings, null, role, InARole).Replace("\r\n", "\n"));
                // In the role the blob is downloaded into the local resource and read; a missing blob
                // gives false and no file.
                Assert.Equal("True|True|False False|0:FROM THE BLOB||HELLO\n",
                    CoreDomain.Run(settings, null, role.Concat(new[] { "RoleRoot", Dir }).ToArray(), InARole).Replace("\r\n", "\n"));
                Assert.Equal("FROM THE BLOB\n", File.ReadAllText(Path.Combine(Dir, "data", "cloudin.txt")));
                // A longer file already at the path is replaced by the blob's content.
                File.WriteAllText(Path.Combine(Dir, "data", "cloudin.txt"), "AN EARLIER FILE THAT IS LONGER\n");
                Assert.Equal("True|True|False False|0:FROM THE BLOB||HELLO\n",
                    CoreDomain.Run(settings, null, role.Concat(new[] { "RoleRoot", Dir }).ToArray(), InARole).Replace("\r\n", "\n"));
                Assert.Equal("FROM THE BLOB\n", File.ReadAllText(Path.Combine(Dir, "data", "cloudin.txt")));
            }
            finally
            {
                azurite.Kill();
                azurite.WaitForExit();
            }
        }

        /// <summary>A free loopback port.</summary>
        internal static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The program: DISPLAY UPON CONSOLE; in a role it has the cloud driver fetch its input file
        /// from the blob into the path of its assignment; then ACCEPT FROM SYSIN of that assignment.
        /// Gives the results, then what went to stdout and to the trace.
        /// </summary>
        private static string InARole()
        {
            StringWriter trace = new StringWriter();
            Trace.Listeners.Add(new TextWriterTraceListener(trace));
            string r = null;
            var console = Console(null, () => r = COREMAIN.Procedure((ili, entry) =>
            {
                PCB pcb = ili.ILILIAA.LIAPCBA;
                Disp(ili, CONSOLE, "HELLO");
                string fetched = pcb.PCBBAZURE.ToString();
                if (pcb.PCBBAZURE)
                {
                    string file, missing;
                    Exception e;
                    COBOLConnectionString.JMP1GTFP(pcb, "LocalStorage=;FileName=cloudin.txt", out file, out e);
                    COBOLConnectionString.JMP1GTFP(pcb, "LocalStorage=DATA;FileName=missing.txt", out missing, out e);
                    fetched += "|" + pcb.PCBWAZROBJ.DownloadToFile("STORAGE", "cobol", "cloudin.txt", file, -1) +
                        "|" + pcb.PCBWAZROBJ.DownloadToFile("STORAGE", "cobol", "missing.txt", missing, -1) + " " + File.Exists(missing);
                }
                return fetched + "|" + Outcome(() => Acc(ili, SYSOUTIN, 13, "CLOUDIN "));
            }));
            return r + "|" + console.Out + "|" + trace;
        }
    }
}
