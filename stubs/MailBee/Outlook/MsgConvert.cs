// Stand-in for MailBee.Outlook.MsgConvert: reads an Outlook .msg file with MsgReader and writes
// it as an EML file built with MimeKit (sender, recipients, subject, date, text and HTML bodies,
// attachments; attached .msg messages become attached EML messages). The licence key is only stored.
using System.IO;
using MimeKit;
using MsgReader.Outlook;

namespace MailBee.Outlook
{
    public class MsgConvert
    {
        public static string LicenseKey { get; set; }

        // EML output is always written as UTF-8, so this is only stored.
        public bool MsgAsUnicode { get; set; }

        public void MsgToEml(string msgFilename, string emlFilename)
        {
            using (Storage.Message objMsg = new Storage.Message(msgFilename))
            using (MimeMessage objMime = ToMime(objMsg))
            {
                objMime.WriteTo(emlFilename);
            }
        }

        private static MimeMessage ToMime(Storage.Message p_objMsg)
        {
            MimeMessage objMime = new MimeMessage();
            if (p_objMsg.Sender != null && !string.IsNullOrEmpty(p_objMsg.Sender.Email))
                objMime.From.Add(new MailboxAddress(p_objMsg.Sender.DisplayName, p_objMsg.Sender.Email));
            if (p_objMsg.Recipients != null)
            {
                foreach (Storage.Recipient objRecipient in p_objMsg.Recipients)
                {
                    MailboxAddress objAddress = new MailboxAddress(objRecipient.DisplayName, objRecipient.Email ?? objRecipient.DisplayName ?? "");
                    if (objRecipient.Type == RecipientType.Cc)
                        objMime.Cc.Add(objAddress);
                    else if (objRecipient.Type == RecipientType.Bcc)
                        objMime.Bcc.Add(objAddress);
                    else
                        objMime.To.Add(objAddress);
                }
            }
            objMime.Subject = p_objMsg.Subject ?? "";
            if (p_objMsg.SentOn.HasValue)
                objMime.Date = p_objMsg.SentOn.Value;

            BodyBuilder objBuilder = new BodyBuilder();
            objBuilder.TextBody = p_objMsg.BodyText;
            objBuilder.HtmlBody = p_objMsg.BodyHtml;
            foreach (object objItem in p_objMsg.Attachments)
            {
                Storage.Attachment objAttach = objItem as Storage.Attachment;
                if (objAttach != null)
                {
                    string strName = string.IsNullOrEmpty(objAttach.FileName) ? "Attach" : objAttach.FileName;
                    ContentType objType;
                    if (!ContentType.TryParse(objAttach.MimeType ?? "", out objType))
                        objType = new ContentType("application", "octet-stream");
                    // Parts the HTML body refers to by content ID stay linked to it.
                    bool bInline = !string.IsNullOrEmpty(objAttach.ContentId) && !string.IsNullOrEmpty(objBuilder.HtmlBody);
                    MimeEntity objPart = bInline
                        ? objBuilder.LinkedResources.Add(strName, objAttach.Data ?? new byte[0], objType)
                        : objBuilder.Attachments.Add(strName, objAttach.Data ?? new byte[0], objType);
                    if (bInline)
                        objPart.ContentId = objAttach.ContentId;
                }
                else if (objItem is Storage.Message)
                {
                    Storage.Message objInner = (Storage.Message)objItem;
                    MessagePart objPart = new MessagePart { Message = ToMime(objInner) };
                    objPart.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment) { FileName = Path.GetFileNameWithoutExtension(objInner.FileName) + ".eml" };
                    objBuilder.Attachments.Add(objPart);
                }
            }
            objMime.Body = objBuilder.ToMessageBody();
            return objMime;
        }
    }
}
