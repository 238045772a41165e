// Stand-in for the host program's HTML writer: AddItem renders the item in CreateParams to HTML in
// CreateParams.HtmlContent: a mail from its EML file (NuGet MimeKit) as a header table and its body,
// any other item as its subject, a table of its set properties and its body (RTF through NuGet RtfPipe).
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;

namespace HtmlWriter2
{
    public class HTMLWriter2Factory : IWriterFactory
    {
        public IWriter CreateInstance(CreateWriterParams p_objParams)
        {
            return new HtmlWriter2();
        }
    }

    public class HtmlWriter2 : IWriter
    {
        private readonly Guid m_writerID = Guid.NewGuid();

        public bool AddFolder(Folder p_objFolder) { return true; }
        public bool AddFolderItems(Folder p_objFolder, GenericMessageItem[] p_objItems) { return false; }
        public bool AddFolderItems(Folder p_objFolder, CreateParams[] p_Params) { return false; }
        public Guid GetWriterID() { return m_writerID; }
        public void Release() { }

        /// <summary>Fills p_Params.HtmlContent with a head (charset) and a body, no html element:
        /// one caller wraps it in &lt;html&gt;, the other renders it as it is.</summary>
        public bool AddItem(Folder p_objFolder, CreateParams p_Params)
        {
            p_Params.HtmlContent = null;
            try
            {
                GenericMessageItem item = p_Params.objGenericMsgItem;
                if (item == null)
                    return false;
                StringBuilder sb = new StringBuilder("<head><meta charset=\"utf-8\"></head><body>");
                if (item is Mail mail)
                    AppendMail(sb, MailManipulator.ToMimeMessage(mail));
                else
                    AppendItem(sb, item);
                p_Params.HtmlContent = sb.Append("</body>").ToString();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void AppendMail(StringBuilder sb, MimeMessage message)
        {
            sb.Append("<table>");
            AppendRow(sb, "From", Addresses(message.From));
            AppendRow(sb, "Sent", message.Date == DateTimeOffset.MinValue ? null : message.Date.ToString("ddd, dd MMM yyyy HH:mm:ss zzz"));
            AppendRow(sb, "To", Addresses(message.To));
            AppendRow(sb, "Cc", Addresses(message.Cc));
            AppendRow(sb, "Bcc", Addresses(message.Bcc));
            AppendRow(sb, "Subject", message.Subject);
            AppendRow(sb, "Attachments", string.Join("; ", MailManipulator.Attachments(message).Select(MailManipulator.AttachmentName)));
            sb.Append("</table><hr/>");
            if (message.HtmlBody != null)
                sb.Append(InnerBody(message.HtmlBody));
            else if (message.TextBody != null)
                sb.Append("<pre style=\"white-space:pre-wrap\">").Append(WebUtility.HtmlEncode(message.TextBody)).Append("</pre>");
        }

        private static void AppendItem(StringBuilder sb, GenericMessageItem item)
        {
            ContactItem contact = item as ContactItem;
            string title = contact == null ? GetString(item, "Subject")
                : !string.IsNullOrEmpty(contact.FullName) ? contact.FullName
                : string.Join(" ", new[] { contact.Title, contact.FirstName, contact.MiddleName, contact.LastName, contact.Suffix }.Where(s => !string.IsNullOrEmpty(s)));
            sb.Append("<h2>").Append(WebUtility.HtmlEncode(title)).Append("</h2><table>");
            AppendProperties(sb, "", item);
            if (item.Attachments != null && item.Attachments.Count > 0)
                AppendRow(sb, "Attachments", string.Join("; ", item.Attachments.Cast<Attachment>().Select(a => a.FileName ?? a.DisplayName)));
            sb.Append("</table><hr/>");
            string html = GetString(item, "HTMLBody"), rtf = GetString(item, "RTFBody");
            if (!string.IsNullOrEmpty(html))
                sb.Append(InnerBody(html));
            else if (!string.IsNullOrEmpty(rtf))
                sb.Append(InnerBody(RtfPipe.Rtf.ToHtml(rtf)));
        }

        /// <summary>One row per set public property (null, empty and default values, attachments, bodies
        /// and IDs left out); objects of the item model (recurrence) give their own set properties.</summary>
        private static void AppendProperties(StringBuilder sb, string prefix, object obj)
        {
            foreach (PropertyInfo property in obj.GetType().GetProperties())
            {
                if (property.GetIndexParameters().Length > 0 || property.Name == "Attachments" || property.Name.EndsWith("Body")
                    || property.Name.EndsWith("_ID") || property.PropertyType == typeof(ItemID))
                    continue;
                object value = property.GetValue(obj);
                if (value == null || value as string == "" || (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType()))))
                    continue;
                string name = prefix + property.Name;
                if (value is IDictionary dictionary)
                {
                    foreach (DictionaryEntry entry in dictionary)
                        AppendRow(sb, name + "." + entry.Key, Convert.ToString(entry.Value));
                }
                else if (value is IEnumerable values && !(value is string))
                    AppendRow(sb, name, string.Join(", ", values.Cast<object>()));
                else if (value.GetType().Namespace == typeof(Recurrence).Namespace && !value.GetType().IsEnum)
                    AppendProperties(sb, name + ".", value);
                else
                    AppendRow(sb, name, Convert.ToString(value));
            }
        }

        private static void AppendRow(StringBuilder sb, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
                sb.Append("<tr><td><b>").Append(WebUtility.HtmlEncode(name)).Append(":</b></td><td>").Append(WebUtility.HtmlEncode(value)).Append("</td></tr>");
        }

        private static string Addresses(InternetAddressList list)
        {
            return string.Join("; ", list.Mailboxes.Select(mailbox => string.IsNullOrEmpty(mailbox.Address) ? mailbox.Name
                : string.IsNullOrEmpty(mailbox.Name) ? mailbox.Address : mailbox.Name + " <" + mailbox.Address + ">"));
        }

        private static string GetString(object obj, string propertyName)
        {
            return obj.GetType().GetProperty(propertyName)?.GetValue(obj) as string;
        }

        private static string InnerBody(string html)
        {
            Match body = Regex.Match(html, "<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return body.Success ? body.Groups[1].Value : html;
        }
    }
}
