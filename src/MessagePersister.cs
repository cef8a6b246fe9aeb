/*
 * Saves outgoing web service requests and incoming replies as XML text files in the taxpayer
 * folder and logs where each file went. Both methods skip everything when the folder path is empty
 * and otherwise create the folder first. They catch every exception and log it as fatal, so a
 * failed save never reaches the caller.
 */
using log4net;
using System;
using System.ServiceModel.Channels;
using Dk.Zentevia.Tax.Common.Io;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class MessagePersister : IMessagePersister
    {
        private readonly IFileSystem _fileSystem;
        private readonly IPathBuilder _pathBuilder;
        private readonly ILog _log;
        /// <summary>
        /// Prefix for the file names and log lines: with LogName "X" the files are X_request.xml
        /// and X_reply.xml.
        /// </summary>
        public string LogName { get; set; } = "LogName";

        public MessagePersister(IFileSystem fileSystem, IPathBuilder pathBuilder, ILog log)
        {
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _pathBuilder = pathBuilder ?? throw new ArgumentNullException(nameof(pathBuilder));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        /// <summary>
        /// Read from the path builder on every call rather than stored.
        /// </summary>
        private string LogFolderPath => _pathBuilder.TaxPayerFolderPath;

        public void SaveRequest(Message request)
        {
            try
            {
                if (LogFolderPath == "") return;

                _fileSystem.CreateDirectory(LogFolderPath);
                var logRequestFilePath = $@"{LogFolderPath}\{LogName}_request.xml";
                _log.Info($"{LogName} webservice request file created: {logRequestFilePath}");

                // The message is written as its ToString text.
                var requestAsString = request.ToString();
                _fileSystem.WriteAllText(logRequestFilePath, requestAsString);
            }
            catch (Exception e)
            {
                _log.Fatal($"EXCEPTION (MyClientMessageInspector.BeforeSendRequest): {e.Message} {e.StackTrace}");
                if (e.InnerException != null)
                {
                    _log.Fatal($"InnerException: {e.InnerException.Message}");
                }
                _log.Fatal("E: " + e);
            }
        }

        public void SaveReply(Message reply)
        {
            try
            {
                if (LogFolderPath == "") return;

                _fileSystem.CreateDirectory(LogFolderPath);

                var logReplyFilePath = $@"{LogFolderPath}\{LogName}_reply.xml";
                _log.Info($"{LogName} webservice reply file created: {logReplyFilePath}");

                var replyAsString = reply.ToString();
                _fileSystem.WriteAllText(logReplyFilePath, replyAsString);
            }
            catch (Exception e)
            {
                // Unlike SaveRequest, this handler logs only the top exception's message and stack
                // trace, without the inner exception.
                _log.Fatal($"EXCEPTION (MyClientMessageInspector.AfterReceiveReply): {e.Message} {e.StackTrace}");
            }
        }
    }
}
