using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using EvriRio;

namespace Tests
{
    /// <summary>
    /// stubs/TaxServices started as the README says, on a free loopback port, with the Quarofen.ini
    /// keys pointing the programs at it; Dispose stops it and removes the keys.
    /// </summary>
    public sealed class TaxServicesStandIn : IDisposable
    {
        static readonly string[] keys = { "ViesUrl", "AadeUrl", "MyfUploadUrl", "MyfStatusUrl" };
        static readonly string[] paths = { "/vies", "/registry", "/myf/file", "/myf/status" };
        readonly Process process;

        public TaxServicesStandIn()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            process = Process.Start(new ProcessStartInfo("mono", "TaxServices.exe " + port)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true
            });
            if (process.StandardOutput.ReadLine() == null) throw new Exception("TaxServices did not start");
            for (int i = 0; i < keys.Length; i++)
                LocalStorage.SaveKey(keys[i], "http://localhost:" + port + paths[i]);
        }

        public void Dispose()
        {
            foreach (string key in keys) LocalStorage.DeleteKey(key);
            process.Kill();
            process.WaitForExit();
        }
    }
}
