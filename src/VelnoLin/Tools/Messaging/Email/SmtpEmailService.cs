/*
 * Sends mail over SMTP with System.Net.Mail, building a fresh SmtpClient for each Send from the
 * stored host, port and credentials. Settings come either from the checked constructor or, after
 * the empty constructor, from the properties. GetSmtpClient fills in only what was provided and
 * otherwise keeps the client's own defaults. The credential is built once, in the constructor or
 * on the first Send, and is reused afterwards.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Messaging.Email.Contracts;

namespace VelnoLin.Tools.Messaging.Email
{
    public class SmtpEmailService : ISmtpEmailService
    {
        private string _domain;
        private string _host;
        private NetworkCredential _networkCredential;
        private string _password;
        private int _port;
        private string _userName;

        #region SmtpService constructors

        /// <summary>
        /// Requires non-null strings, with empty ones allowed, and a positive port; the domain goes
        /// onto the credential only when non-empty.
        /// </summary>
        public SmtpEmailService(string host, int port, string userName, string emailPassword, string domain)
        {
            Assertion.NotNull(host, () => host);
            Assertion.NotNull(domain, () => domain);
            Assertion.NotNull(userName, () => userName);
            Assertion.NotNull(emailPassword, () => emailPassword);
            ArgumentAssert.InRange(port > 0, port, "port", "Port is <= 0.");

            _host = host;
            _port = port;
            _userName = userName;
            _password = emailPassword;
            _domain = domain;

            _networkCredential = new NetworkCredential(userName, emailPassword);

            if (!string.IsNullOrEmpty(domain))
            {
                _networkCredential.Domain = domain;
            }
        }

        /// <summary>
        /// Leaves all settings unset, so Send relies on the properties or on the SmtpClient's own
        /// configured defaults.
        /// </summary>
        public SmtpEmailService()
        {
        }

        #endregion

        #region ISmtpService-Members

        public string Domain
        {
            get => _domain;
            set => _domain = value;
        }

        public string Host
        {
            get => _host;
            set => _host = value;
        }

        public string Password
        {
            get => _password;
            set => _password = value;
        }

        public int Port
        {
            get => _port;
            set => _port = value;
        }

        public string UserName
        {
            get => _userName;
            set => _userName = value;
        }

        /// <summary>
        /// Holds no resources: each SmtpClient is created and disposed inside Send.
        /// </summary>
        public void Dispose()
        {
        }

        public bool Send(MailAddress receiver, MailAddress sender, string message, string subject)
        {
            Assertion.NotNull(receiver, () => receiver);
            Assertion.NotNull(sender, () => sender);

            // An empty list routes this overload through the full Send.
            IList<Attachment> attachments = new List<Attachment>();
            return Send(receiver, sender, message, subject, attachments);
        }

        public bool Send(MailAddress receiver, MailAddress sender, string message, string subject, IList<Attachment> attachments)
        {
            Assertion.NotNull(receiver, () => receiver);
            Assertion.NotNull(sender, () => sender);
            Assertion.NotNull(attachments, () => attachments);

            var email = new MailMessage(sender, receiver)
            {
                Subject = subject,
                Body = message
            };

            foreach (Attachment attachment in attachments)
            {
                email.Attachments.Add(attachment);
            }

            using (SmtpClient smtpService = GetSmtpClient())
            {
                // Without a host from the properties or the client's defaults, nothing is sent and
                // false is returned instead of an exception; errors from the server itself still
                // throw.
                if (string.IsNullOrEmpty(smtpService.Host))
                {
                    return false;
                }

                smtpService.Send(email);
            }

            return true;
        }

        #endregion

        private SmtpClient GetSmtpClient()
        {
            var smtpClient = new SmtpClient();
            // Host and port are applied together. For example, a set Host with Port 0 keeps both
            // the client's default host and port.
            if (!string.IsNullOrEmpty(Host) && Port != 0)
            {
                smtpClient.Host = Host;
                smtpClient.Port = Port;
            }

            // The credential is built only while none exists, so changing UserName, Password or
            // Domain after the first build, or after the full constructor, has no effect.
            if (_networkCredential == null)
            {
                if (!string.IsNullOrEmpty(UserName))
                {
                    _networkCredential = new NetworkCredential(UserName, Password);
                    if (!string.IsNullOrEmpty(Domain))
                    {
                        _networkCredential.Domain = Domain;
                    }
                }
            }

            // Without a user name no credential exists, and the client falls back to the process's
            // default credentials.
            if (_networkCredential != null)
            {
                smtpClient.UseDefaultCredentials = false;
                smtpClient.Credentials = _networkCredential;
            }
            else
            {
                smtpClient.UseDefaultCredentials = true;
            }

            return smtpClient;
        }
    }
}
