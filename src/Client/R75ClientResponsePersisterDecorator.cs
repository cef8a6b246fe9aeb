/*
 * Wraps another IR75Client and saves each result as XML. HentR75 forwards cvrSe, writes
 * result.AsXml() to a file under the logpath argument and returns the result unchanged.
 */
using System;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class R75ClientResponsePersisterDecorator : IR75Client
    {
        private readonly IR75Client _r75Client;
        private readonly IFileSystem _fileSystem;
        private readonly ICommandlineArgs _args;

        public R75ClientResponsePersisterDecorator(IR75Client r75Client, IFileSystem fileSystem, ICommandlineArgs args)
        {
            _r75Client = r75Client ?? throw new ArgumentNullException(nameof(r75Client));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _args = args ?? throw new ArgumentNullException(nameof(args));
        }

        public IR75ResponseData HentR75(string cvrSe)
        {
            IR75ResponseData result = _r75Client.HentR75(cvrSe);

            string xml = result.AsXml();
            // The name comes from the cpr argument, not from cvrSe. With logpath C:\logs and cpr
            // X, the file is C:\logs\X_R75.xml.
            string logFileName = _args["logpath"] + "\\" + _args["cpr"] + "_R75.xml";
            // The write happens before the return, so an exception from the file system propagates
            // and the fetched result is not returned.
            _fileSystem.WriteAllText(logFileName, xml);

            return result;
        }
    }
}
