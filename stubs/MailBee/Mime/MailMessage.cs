// Stand-in for MailBee.Mime.MailMessage: loads an EML file with MimeKit and exposes the
// bodies, addresses, date, subject, headers, raw header block and attachments the writer reads.
using System;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;

namespace MailBee.Mime
{
    public class MailMessage : IDisposable
    {
        private MimeMessage m_message;

        public string BodyHtmlText { get; set; }
        public string BodyPlainText { get; set; }
        public EmailAddress From { get; set; }
        public EmailAddressCollection To { get; set; }
        public EmailAddressCollection Cc { get; set; }
        public DateTime Date { get; set; }
        public string Subject { get; set; }
        public HeaderCollection Headers { get; private set; }
        public string RawHeader { get; private set; }
        public AttachmentCollection Attachments { get; private set; }

        public MailMessage()
        {
            Headers = new HeaderCollection();
            Attachments = new AttachmentCollection();
            To = new EmailAddressCollection(null);
            Cc = new EmailAddressCollection(null);
        }

        public bool LoadMessage(string filename)
        {
            m_message = MimeMessage.Load(filename);
            // A missing body is an empty string, as the writer compares the bodies with "".
            BodyHtmlText = m_message.HtmlBody ?? string.Empty;
            BodyPlainText = m_message.TextBody ?? string.Empty;
            From = EmailAddressCollection.Join(m_message.From);
            To = new EmailAddressCollection(m_message.To);
            Cc = new EmailAddressCollection(m_message.Cc);
            Date = m_message.Date.DateTime;
            Subject = m_message.Subject;
            Headers = new HeaderCollection();
            foreach (MimeKit.Header objHeader in m_message.Headers)
            {
                Headers.Add(new Header(objHeader.Field, objHeader.Value));
            }
            using (MemoryStream objStream = new MemoryStream())
            {
                FormatOptions objOptions = FormatOptions.Default.Clone();
                objOptions.NewLineFormat = NewLineFormat.Dos;
                m_message.Headers.WriteTo(objOptions, objStream);
                RawHeader = Encoding.UTF8.GetString(objStream.ToArray());
            }
            // Every part that is not one of the text bodies counts as an attachment: files,
            // inline images referenced by cid: and attached messages.
            Attachments = new AttachmentCollection();
            foreach (MimeEntity objPart in m_message.BodyParts.Where(p => p.IsAttachment || !(p is TextPart)))
            {
                Attachments.Add(new Attachment(objPart));
            }
            return true;
        }

        public void Dispose()
        {
            if (m_message != null)
            {
                m_message.Dispose();
                m_message = null;
            }
        }
    }
}
