// Stand-in for MailBee.Mime attachment types: one non-body MIME part of a MimeKit message
// (file, inline image or attached message) with its names, content ID, type and saving.
using System.Collections.Generic;
using System.IO;
using MimeKit;

namespace MailBee.Mime
{
    public class Attachment
    {
        private readonly MimeEntity m_objPart;

        internal Attachment(MimeEntity p_objPart)
        {
            m_objPart = p_objPart;
            MessagePart objMessagePart = p_objPart as MessagePart;
            Filename = p_objPart.ContentDisposition != null ? p_objPart.ContentDisposition.FileName : null;
            Name = p_objPart.ContentType.Name ?? Filename;
            if (string.IsNullOrEmpty(Name) && objMessagePart != null)
            {
                // An attached message without a file name is named after its subject.
                string strSubject = objMessagePart.Message != null ? objMessagePart.Message.Subject : null;
                if (string.IsNullOrEmpty(strSubject))
                    strSubject = "message";
                foreach (char c in "\\/:*?\"<>|\r\n\t")
                {
                    strSubject = strSubject.Replace(c, '_');
                }
                Name = strSubject + ".eml";
            }
            if (string.IsNullOrEmpty(Filename))
                Filename = Name;
        }

        public string Name { get; private set; }
        public string Filename { get; private set; }

        public string ContentID
        {
            get { return m_objPart.ContentId; }
        }

        public string ContentType
        {
            get { return m_objPart.ContentType.MimeType; }
        }

        public bool Save(string filename, bool overwrite)
        {
            if (!overwrite && File.Exists(filename))
                return false;
            using (FileStream objStream = File.Create(filename))
            {
                MimePart objPart = m_objPart as MimePart;
                if (objPart != null)
                {
                    if (objPart.Content != null)
                        objPart.Content.DecodeTo(objStream);
                }
                else if (m_objPart is MessagePart)
                {
                    ((MessagePart)m_objPart).Message.WriteTo(objStream);
                }
                else
                {
                    m_objPart.WriteTo(objStream);
                }
            }
            return true;
        }
    }

    public class AttachmentCollection
    {
        private readonly List<Attachment> m_lstAttachments = new List<Attachment>();

        internal void Add(Attachment p_objAttachment)
        {
            m_lstAttachments.Add(p_objAttachment);
        }

        public int Count
        {
            get { return m_lstAttachments.Count; }
        }

        public Attachment this[int index]
        {
            get { return m_lstAttachments[index]; }
        }
    }
}
