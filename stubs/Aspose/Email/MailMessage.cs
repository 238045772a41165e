// Stand-in for Aspose.Email.MailMessage: loads a .msg file (MsgReader, through the MapiMessage
// stand-in) or an EML file (MimeKit) and exposes its bodies, addresses, date, subject and
// attachments.
using System;
using System.IO;
using System.Linq;
using Aspose.Email.Mapi;
using MimeKit;
using MsgReader.Outlook;

namespace Aspose.Email
{
    public class MailMessage : IDisposable
    {
        public bool IsBodyHtml { get; private set; }
        public string HtmlBody { get; private set; }
        public string Body { get; private set; }
        public MailAddress From { get; private set; }
        public DateTime Date { get; private set; }
        public MailAddressCollection To { get; private set; }
        public MailAddressCollection CC { get; private set; }
        public MailAddressCollection Bcc { get; private set; }
        public string Subject { get; private set; }
        public AttachmentCollection Attachments { get; private set; }

        private MailMessage()
        {
            To = new MailAddressCollection();
            CC = new MailAddressCollection();
            Bcc = new MailAddressCollection();
            Attachments = new AttachmentCollection();
        }

        public static MailMessage Load(string filePath)
        {
            MailMessage objMail = new MailMessage();
            if (filePath.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
                objMail.ReadMsg(filePath);
            else
                objMail.ReadEml(filePath);
            objMail.IsBodyHtml = !string.IsNullOrEmpty(objMail.HtmlBody);
            return objMail;
        }

        private void ReadMsg(string p_strPath)
        {
            using (MapiMessage objMapi = MapiMessage.FromFile(p_strPath))
            {
                Storage.Message objMsg = objMapi.Message;
                HtmlBody = objMsg.BodyHtml;
                Body = objMsg.BodyText;
                if (objMsg.Sender != null)
                    From = new MailAddress(objMsg.Sender.DisplayName, objMsg.Sender.Email);
                if (objMsg.SentOn.HasValue)
                    Date = objMsg.SentOn.Value.DateTime;
                Subject = objMsg.Subject;
                if (objMsg.Recipients != null)
                {
                    foreach (Storage.Recipient objRecipient in objMsg.Recipients)
                    {
                        MailAddress objAddress = new MailAddress(objRecipient.DisplayName, objRecipient.Email);
                        if (objRecipient.Type == RecipientType.Cc)
                            CC.Add(objAddress);
                        else if (objRecipient.Type == RecipientType.Bcc)
                            Bcc.Add(objAddress);
                        else
                            To.Add(objAddress);
                    }
                }
                foreach (MapiAttachment objAttach in objMapi.Attachments)
                {
                    Attachments.Add(new Attachment(objAttach.FileName, objAttach.ContentId, objAttach.MimeType, objAttach.Data));
                }
            }
        }

        private void ReadEml(string p_strPath)
        {
            using (MimeMessage objMime = MimeMessage.Load(p_strPath))
            {
                HtmlBody = objMime.HtmlBody;
                Body = objMime.TextBody;
                MailboxAddress objFrom = objMime.From.Mailboxes.FirstOrDefault();
                if (objFrom != null)
                    From = new MailAddress(objFrom.Name, objFrom.Address);
                Date = objMime.Date.DateTime;
                Subject = objMime.Subject;
                To.AddRange(objMime.To.Mailboxes.Select(m => new MailAddress(m.Name, m.Address)));
                CC.AddRange(objMime.Cc.Mailboxes.Select(m => new MailAddress(m.Name, m.Address)));
                Bcc.AddRange(objMime.Bcc.Mailboxes.Select(m => new MailAddress(m.Name, m.Address)));
                // Every part that is not one of the text bodies is an attachment.
                foreach (MimeEntity objPart in objMime.BodyParts.Where(p => p.IsAttachment || !(p is TextPart)))
                {
                    using (MemoryStream objStream = new MemoryStream())
                    {
                        string strName = objPart.ContentDisposition != null ? objPart.ContentDisposition.FileName : null;
                        strName = strName ?? objPart.ContentType.Name;
                        if (objPart is MessagePart)
                        {
                            ((MessagePart)objPart).Message.WriteTo(objStream);
                            if (string.IsNullOrEmpty(strName))
                                strName = "message.eml";
                        }
                        else if (((MimePart)objPart).Content != null)
                        {
                            ((MimePart)objPart).Content.DecodeTo(objStream);
                        }
                        // Inline parts such as embedded images also land in Attachments here,
                        // whereas Aspose.Email keeps them in a separate LinkedResources
                        // collection.
                        Attachments.Add(new Attachment(strName, objPart.ContentId, objPart.ContentType.MimeType, objStream.ToArray()));
                    }
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
