// Test setup for the stand-in tax server (stubs/TaxServer), not the tax authority's service: makes the test
// certificates (stubs/TaxServer/make-test-certs.sh), builds and starts the stand-in on a free 127.0.0.1 port, puts the
// client certificate into the current user's "MY" store and points SAPro.exe.config's test settings at the stand-in.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common;
using Xunit;

namespace Dk.Zentevia.Tax.SAPro.Tests
{
    [CollectionDefinition(Name)]
    public class TaxServerCollection : ICollectionFixture<TaxServerFixture>
    {
        public const string Name = "TaxServer";
    }

    public sealed class TaxServerFixture : IDisposable
    {
        private readonly Process _server;
        // CertificateAdapter.ChooseCertificate saves the thumbprint in the user's registry; put back what was there.
        private readonly string _lastUsedCertificate = new Common.Registry.Registry().LastUsedCertificate;

        public int Port { get; }
        public X509Certificate2 ClientCertificate { get; }

        public TaxServerFixture()
        {
            var stub = Path.Combine(RepositoryRoot(), "stubs", "TaxServer");
            var certs = Path.Combine(stub, "certs");
            Run("bash", $"\"{Path.Combine(stub, "make-test-certs.sh")}\" \"{certs}\"");
            Run("dotnet", $"build \"{stub}\" -c Release -v q -nologo");

            Port = FreePort();
            _server = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{Path.Combine(stub, "bin", "Release", "net10.0", "TaxServer.dll")}\" {Port} \"{Path.Combine(certs, "server.pfx")}\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            });
            var started = _server.StandardOutput.ReadLineAsync();
            if (!started.Wait(TimeSpan.FromSeconds(60)) || started.Result?.Contains("listening") != true)
            {
                Dispose();
                throw new InvalidOperationException("TaxServer did not start: " + started.Result + _server.StandardError.ReadToEnd());
            }
            _server.StandardOutput.ReadToEndAsync();
            _server.StandardError.ReadToEndAsync();

            // Mono's X509Store.Add keeps no private key; its certmgr stores the key where any store finds it. The certificate
            // goes into the store CertificateAdapter opens, new X509Store(StoreLocation.CurrentUser): Mono's "MY", a folder
            // apart from "My", and one certmgr does not accept.
            Run("certmgr", $"-importKey -c My \"{Path.Combine(certs, "client.pfx")}\"");
            ClientCertificate = new X509Certificate2(Path.Combine(certs, "client.crt"));
            using (var store = new X509Store(StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(ClientCertificate);
            }
            PointConfigAtServer(new X509Certificate2(Path.Combine(certs, "server.crt")));
        }

        /// <summary>
        /// Sets the Test settings of both services in the config file TaxSettings reads (SAPro.exe.config beside the
        /// program's assembly; made from the test run's config, which is src/App.config, where it is missing).
        /// </summary>
        private void PointConfigAtServer(X509Certificate2 serverCertificate)
        {
            var path = typeof(TaxSettings).Assembly.Location + ".config";
            var config = XDocument.Load(File.Exists(path) ? path : AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            var appSettings = config.Root.Element("appSettings") ?? new XElement("appSettings");
            if (appSettings.Parent == null) config.Root.Add(appSettings);
            foreach (var service in new[] { "PersonSelvangivelseOpret", "PersonKontrolOplysningHent" })
            {
                Set(appSettings, service + ".Test.Gateway", $"https://127.0.0.1:{Port}");
                Set(appSettings, service + ".Test.EndpointAddress", $"https://127.0.0.1:{Port}/{service}");
                Set(appSettings, service + ".Test.Certificate", Convert.ToBase64String(serverCertificate.RawData));
                Set(appSettings, service + ".Test.ServiceSerial", serverCertificate.SerialNumber);
            }
            config.Save(path);
        }

        private static void Set(XElement appSettings, string key, string value)
        {
            var add = appSettings.Elements("add").FirstOrDefault(x => (string)x.Attribute("key") == key);
            if (add == null) appSettings.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", value)));
            else add.SetAttributeValue("value", value);
        }

        private static string RepositoryRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs", "TaxServer"))) dir = dir.Parent;
            return dir?.FullName ?? throw new DirectoryNotFoundException("stubs/TaxServer not found above the test folder");
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void Run(string file, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(file, arguments)
                   { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException($"{file} {arguments} failed ({process.ExitCode}): {output.Result}{error}");
            }
        }

        public void Dispose()
        {
            if (!_server.HasExited) _server.Kill();
            _server.WaitForExit();
            if (ClientCertificate == null) return;
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Zentevia\SAPro"))
                if (_lastUsedCertificate == null) key.DeleteValue("LastUsedCertificate", false);
                else key.SetValue("LastUsedCertificate", _lastUsedCertificate);
            using (var store = new X509Store(StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(ClientCertificate);
            }
        }
    }
}
