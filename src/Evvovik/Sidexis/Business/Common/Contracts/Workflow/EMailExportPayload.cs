using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// This payload carries the images to attach to one mail, their file format and the mail's
    /// recipient, subject and body.
    /// </summary>
    public class EMailExportPayload
    {
        public EMailExportPayload(IEnumerable<IRasterImageExportItem> exportItems, bool anonymize, CodecFileFormat codecFileFormat, string recipientAddress, string subject, string body, bool sendDirectly, bool waitforCompletion)
        {
            ExportItems = exportItems;
            Anonymize = anonymize;
            CodecFileFormat = codecFileFormat;
            RecipientAddress = recipientAddress;
            Subject = subject;
            Body = body;
            SendDirectly = sendDirectly;
            WaitforCompletion = waitforCompletion;
        }

        public IEnumerable<IRasterImageExportItem> ExportItems { get; }
        public bool Anonymize { get; }
        public CodecFileFormat CodecFileFormat { get; }
        public string RecipientAddress { get; }
        public string Subject { get; }
        public string Body { get; }

        /// <summary>
        /// True sends the mail at once; false opens it for the user to send.
        /// </summary>
        public bool SendDirectly { get; }

        /// <summary>
        /// True runs the export on the caller's thread; false runs it in the background.
        /// </summary>
        public bool WaitforCompletion { get; }
    }
}
