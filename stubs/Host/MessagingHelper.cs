// Stand-in for the host program's mail helper (TORTEZA.MessagingHelper) and its attachment
// filter options type (TORTEZA.MailExaminerCommon): EML attachments and mail items written out
// as EML go through NuGet MimeKit, as .msg through NuGet MsgKit.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MailExaminerCommon
{
    /// <summary>Attachment filter options of the host; the plug-in only passes null for it.</summary>
    public class AttachFilterOptions
    {
    }
}

namespace TORTEZA.MessagingHelper
{
    public class MailManipulator
    {
        /// <summary>The EML's attachments. FileName and DisplayName are the full name with its extension,
        /// Extension is that extension with its dot; an attached message gives its MIME bytes as ".eml".</summary>
        public ArrayList GetAttachmentFromEml(string p_strEmlFilePath)
        {
            ArrayList attachments = new ArrayList();
            foreach (MimeEntity entity in Attachments(MimeMessage.Load(p_strEmlFilePath)))
            {
                string name = AttachmentName(entity);
                MemoryStream bytes = new MemoryStream();
                if (entity is MessagePart messagePart)
                    messagePart.Message.WriteTo(bytes);
                else
                    ((MimePart)entity).Content.DecodeTo(bytes);
                attachments.Add(new Attachment { FileName = name, DisplayName = name, Extension = Path.GetExtension(name), AsArray = bytes.ToArray() });
            }
            return attachments;
        }

        public bool convertEmailItemToEml(ref Mail p_objMail, string p_OutputFilePath, string p_TempStorageFolderPath)
        {
            if (File.Exists(p_objMail.m_strEMLFilePath))
                File.Copy(p_objMail.m_strEMLFilePath, p_OutputFilePath, true);
            else
                ToMimeMessage(p_objMail).WriteTo(p_OutputFilePath);
            return true;
        }

        public bool convertEmailItemToMsg(ref Mail p_objMail, string p_OutputFilePath, string p_TempStorageFolderPath)
        {
            using (MemoryStream eml = new MemoryStream())
            using (FileStream msg = File.Create(p_OutputFilePath))
            {
                ToMimeMessage(p_objMail).WriteTo(eml);
                eml.Position = 0;
                MsgKit.Converter.ConvertEmlToMsg(eml, msg);
            }
            return true;
        }

        /// <summary>The mail as a MIME message: its EML file when it has one, else built from its fields
        /// (transport headers, Subject, CC, BCC, HTML or RTF body, attachments).</summary>
        internal static MimeMessage ToMimeMessage(Mail p_objMail)
        {
            if (File.Exists(p_objMail.m_strEMLFilePath))
                return MimeMessage.Load(p_objMail.m_strEMLFilePath);
            MimeMessage message = string.IsNullOrEmpty(p_objMail.TransportMessageHeader) ? new MimeMessage()
                : MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(p_objMail.TransportMessageHeader.TrimEnd() + "\r\n\r\n")));
            if (p_objMail.Subject != null)
                message.Subject = p_objMail.Subject;
            AddAddresses(message.Cc, p_objMail.CC);
            AddAddresses(message.Bcc, p_objMail.BCC);
            BodyBuilder builder = new BodyBuilder();
            builder.HtmlBody = !string.IsNullOrEmpty(p_objMail.HTMLBody) ? p_objMail.HTMLBody
                : !string.IsNullOrEmpty(p_objMail.RTFBody) ? RtfPipe.Rtf.ToHtml(p_objMail.RTFBody) : null;
            foreach (Attachment attachment in p_objMail.Attachments ?? new ArrayList())
            {
                string name = attachment.FileName ?? attachment.DisplayName ?? "attachment";
                if (Path.GetExtension(name) == "" && !string.IsNullOrEmpty(attachment.Extension))
                    name += attachment.Extension;
                if (attachment.AsArray != null)
                    builder.Attachments.Add(name, attachment.AsArray);
                else if (attachment.EmbeddedMessage is Mail embedded)
                    builder.Attachments.Add(new MessagePart { Message = ToMimeMessage(embedded), ContentDisposition = new ContentDisposition(ContentDisposition.Attachment) { FileName = name } });
            }
            message.Body = builder.ToMessageBody();
            return message;
        }

        /// <summary>The message's attachments and attached messages (not those inside attached messages).</summary>
        internal static IEnumerable<MimeEntity> Attachments(MimeMessage p_message)
        {
            return p_message.BodyParts.Where(entity => entity.IsAttachment || entity is MessagePart);
        }

        /// <summary>An attachment's name with its extension; an attached message is named "*.eml".</summary>
        internal static string AttachmentName(MimeEntity p_entity)
        {
            if (p_entity is MessagePart messagePart)
            {
                string name = p_entity.ContentDisposition?.FileName ?? p_entity.ContentType.Name ?? messagePart.Message?.Subject ?? "message";
                return name.EndsWith(".eml", System.StringComparison.OrdinalIgnoreCase) ? name : name + ".eml";
            }
            string extension;
            return ((MimePart)p_entity).FileName
                ?? "attachment" + (MimeTypes.TryGetExtension(p_entity.ContentType.MimeType, out extension) ? extension : "");
        }

        private static void AddAddresses(InternetAddressList p_list, string p_strAddresses)
        {
            if (p_list.Count > 0 || string.IsNullOrEmpty(p_strAddresses))
                return;
            foreach (string address in p_strAddresses.Split(';'))
            {
                MailboxAddress mailbox;
                if (MailboxAddress.TryParse(address.Trim(), out mailbox))
                    p_list.Add(mailbox);
                else if (address.Trim() != "")
                    p_list.Add(new MailboxAddress(address.Trim(), ""));
            }
        }
    }
}
