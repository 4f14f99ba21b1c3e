// Stand-in for the Xam.Plugins.Messaging package (not served here): there is no mail app on this host, so a message is shown on the console.
using System.Collections.Generic;
using Acr.UserDialogs;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static IMessaging Current { get; set; } = new ConsoleMessaging();
    }

    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }
    }

    public interface IEmailTask
    {
        bool CanSendEmail { get; }
        void SendEmail(IEmailMessage email);
    }

    public interface IEmailMessage
    {
        List<string> Recipients { get; }
        string Subject { get; }
        List<EmailAttachment> Attachments { get; }
    }

    public class EmailAttachment
    {
        public EmailAttachment(string filePath, string contentType)
        {
            FilePath = filePath;
            ContentType = contentType;
        }

        public string FilePath { get; }
        public string ContentType { get; }
    }

    public class EmailMessageBuilder
    {
        private readonly EmailMessage _message = new EmailMessage();

        public EmailMessageBuilder Subject(string subject)
        {
            _message.Subject = subject;
            return this;
        }

        public EmailMessageBuilder WithAttachment(string filePath, string contentType)
        {
            _message.Attachments.Add(new EmailAttachment(filePath, contentType));
            return this;
        }

        public IEmailMessage Build()
        {
            return _message;
        }

        private class EmailMessage : IEmailMessage
        {
            public List<string> Recipients { get; } = new List<string>();
            public string Subject { get; set; }
            public List<EmailAttachment> Attachments { get; } = new List<EmailAttachment>();
        }
    }

    internal class ConsoleMessaging : IMessaging, IEmailTask
    {
        public IEmailTask EmailMessenger => this;

        /// <summary>
        /// This stub always gives true; the plugin reports whether the device can compose mail.
        /// </summary>
        public bool CanSendEmail => true;

        /// <summary>
        /// The plugin hands the message to the platform's mail composer; here it is only printed.
        /// </summary>
        public void SendEmail(IEmailMessage email)
        {
            UserDialogs.Print("[e-mail] To: " + string.Join(", ", email.Recipients));
            UserDialogs.Print("[e-mail] Subject: " + email.Subject);
            foreach (var attachment in email.Attachments)
            {
                UserDialogs.Print($"[e-mail] Attachment: {attachment.FilePath} ({attachment.ContentType})");
            }
        }
    }
}
