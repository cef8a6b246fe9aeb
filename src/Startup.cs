/*
 * Records the assembly's image runtime version and the running CLR version, and sets process-wide
 * network settings. Init runs from the constructor, and ShouldForceSetSecurityProtocol returns
 * true, so every new instance sets the certificate validation callback, Expect100Continue and the
 * security protocol on ServicePointManager.
 */
using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using log4net;

namespace Dk.Zentevia.Tax.SAPro
{
    class Startup : IStartup
    {
        readonly ILog _log;
        string _asmImageRuntimeVersion;
        Version _version;

        internal string CompileOnNetVersion => _asmImageRuntimeVersion;
        /// <summary>
        /// Filled by CheckDotNetVersion, which the constructor always runs through Init.
        /// </summary>
        internal string RunningOnNetVersion => _version.ToString();

        public void CheckDotNetVersion()
        {
            var asm = Assembly.GetExecutingAssembly();
            _asmImageRuntimeVersion = asm.ImageRuntimeVersion;
            _version = Environment.Version;
        }

        void Init()
        {
            _log.Debug(@"reading the .net version");
            CheckDotNetVersion();
            
            if (ShouldForceSetSecurityProtocol())
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                    (sender, certificate, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None;
                System.Net.ServicePointManager.Expect100Continue = true;
                _log.Debug(string.Format("Setting the {0} directly. Value {1}: {2}",
                    nameof(System.Net.ServicePointManager.SecurityProtocol),
                    nameof(System.Net.SecurityProtocolType.Tls12),
                    System.Net.SecurityProtocolType.Tls12));
                // Assigns TLS 1.2 as the only protocol, replacing the previous process-wide value.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            }
        }

        public Startup(ILog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            Init();
        }

        bool ShouldForceSetSecurityProtocol()
        {
            return true;
        }
    }
}
