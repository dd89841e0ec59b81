/*
 * Contract for composing Outlook mail through MAPI, and for first checking that a configured
 * Outlook profile exists.
 */
using System.Collections.Generic;

namespace VelnoLin.Tools.Messaging.Email.Contracts
{
    public interface IMapiEmailService
    {
        bool ForceDetectionOverrule { get; set; }

        void WriteMail(IList<string> attachmentFiles, string subject = "", string body = "", string recipientAddress = "", bool sendDirectly = false);
        bool IsOutlookProfileConfigured();
    }
}
