/*
 * Contract for sending plain mail over SMTP, with or without attachments; Send reports whether the
 * message was handed to a server.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace VelnoLin.Tools.Messaging.Email.Contracts
{
    public interface ISmtpEmailService : IDisposable
    {
        bool Send(MailAddress receiver, MailAddress sender, string message, string subject);

        bool Send(MailAddress receiver, MailAddress sender, string message, string subject,
            IList<Attachment> attachments);
    }
}
