using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace TiAssist.Core.Tests
{
    /// <summary>
    /// Every test class that talks to the box stand-in joins this collection, so one stand-in
    /// process serves the whole run and its tests run one after another.
    /// </summary>
    [CollectionDefinition(Name)]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
        public const string Name = "Box stand-in";
    }

    /// <summary>
    /// Starts the built stubs/VelrilinBoxStandIn (dotnet VelrilinBoxStandIn.dll), waits until the
    /// V1 box answers its init page, and stops the process at the end. The build makes the dll;
    /// the fixture builds nothing.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();

        public StandInFixture()
        {
            var dll = FindDll();
            process = new Process
            {
                StartInfo = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            WaitUntilAnswering();
        }

        private static string FindDll()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var bin = new DirectoryInfo(Path.Combine(dir.FullName, "stubs", "VelrilinBoxStandIn", "bin"));
                if (bin.Exists)
                {
                    var dll = bin.GetFiles("VelrilinBoxStandIn.dll", SearchOption.AllDirectories)
                        .OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
                    if (dll != null)
                        return dll.FullName;
                }
            }
            throw new FileNotFoundException("VelrilinBoxStandIn.dll not found: build stubs/VelrilinBoxStandIn first");
        }

        private void WaitUntilAnswering()
        {
            // Mono keeps a connection busy until its response is closed, and the library leaves
            // many responses open; with the default limit of 2 per host the third request waits.
            ServicePointManager.DefaultConnectionLimit = 100;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;
            var url = "https://127.0.0.1" + TiAssistCore.VelrilinPort + TiAssistCore.InitUriSuffix;
            for (var until = DateTime.Now.AddSeconds(60); DateTime.Now < until && !process.HasExited; Thread.Sleep(250))
            {
                try
                {
                    var request = WebRequest.Create(url);
                    request.Timeout = 2000;
                    request.GetResponse().Close();
                    return;
                }
                catch (WebException)
                {
                }
            }
            Dispose();
            lock (output) throw new InvalidOperationException("The box stand-in does not answer at " + url + ":\n" + output);
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(5000);
            }
        }
    }
}
