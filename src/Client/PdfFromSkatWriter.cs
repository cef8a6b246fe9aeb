/*
 * Saves the PDF bytes from an IPdfData into the taxpayer folder that IPathBuilder supplies, and
 * remembers where they went so FilePath can report it. Save hands the data to WritePdf, which
 * takes the CPR from the data and builds the file name with BuildFilePath, then creates the folder
 * and writes the bytes. If any step of the write throws, the exception is logged and the path
 * comes back empty, so Save never throws for I/O problems. Each Save replaces the path that
 * FilePath reports.
 */
using System;
using System.Reflection;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    // replicates Indberetter.WritePdf 
    internal class PdfFromSkatWriter : IPdfFromSkatWriter
    {
        private readonly IFileSystem _fileSystem;
        private readonly IPathBuilder _pathBuilder;
        /// <summary>
        /// Stays "" until a save succeeds, and is set back to "" by a failed save, so callers can
        /// test it for emptiness.
        /// </summary>
        private string _filePath;
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public PdfFromSkatWriter(IFileSystem fileSystem, IPathBuilder pathBuilder)
        {
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _pathBuilder = pathBuilder ?? throw new ArgumentNullException(nameof(pathBuilder));
            _filePath = "";
        }

        public string FilePath => _filePath;

        public void Save(IPdfData pdfData)
        {
            _filePath = WritePdf(pdfData);
        }

        private string WritePdf(IPdfData pdfData)
        {
            var cpr = pdfData.AngiverPersonCivilRegistrationIdentifierCpr;
            var time = pdfData.TransaktionTid;
            var data = pdfData.Data;

            
            var folder = _pathBuilder.TaxPayerFolderPath;
            // Built before the try block so the catch block can name the intended file in its log
            // entry.
            var filePath = BuildFilePath(_pathBuilder, cpr, time);

            try
            {
                _fileSystem.CreateDirectory(folder);
                _fileSystem.WriteAllBytes(filePath, data);
            }
            catch (Exception ex)
            {
                var err = $"Unable to save pdf file: {filePath}\nException: {ex}";
                // An empty return tells Save that nothing was written.
                filePath = "";
                Log.Error($"Indberetter.WritePdf, Exception: {err}");
            }

            return filePath;
        }

        private static string BuildFilePath(IPathBuilder pathBuilder, string cpr, DateTime time)
        {
            var taxPayerPath = pathBuilder.TaxPayerFolderPath;

            Log.Info($"Indberetter.WritePdf (cpr: {cpr}, path: {taxPayerPath})");
            Log.Info($"request.HovedOplysninger.TransaktionTid: {time}");

            // The name uses the current time, not TransaktionTid, which is only logged.
            var timestamp = Dates.NowAsPathElement();
            // With folder C:\T and cpr X this gives C:\T\Aarsopgoerelse_X_<timestamp>.pdf.
            return $"{taxPayerPath}\\Aarsopgoerelse_{cpr}_{timestamp}.pdf";
        }
    }
}
