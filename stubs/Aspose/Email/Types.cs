// Stand-in for the Aspose.Email address and attachment types: a mail address, a list of them,
// and an attachment held in memory (name, content ID, media type) that can be saved to a file.
using System.Collections.Generic;
using System.IO;

namespace Aspose.Email
{
    public class MailAddress
    {
        internal MailAddress(string p_strDisplayName, string p_strAddress)
        {
            DisplayName = p_strDisplayName ?? "";
            Address = p_strAddress ?? "";
        }

        public string DisplayName { get; private set; }
        public string Address { get; private set; }

        public override string ToString()
        {
            if (DisplayName.Length == 0 || DisplayName == Address)
                return Address;
            if (Address.Length == 0)
                return DisplayName;
            return DisplayName + " <" + Address + ">";
        }
    }

    public class MailAddressCollection : List<MailAddress>
    {
    }

    public class ContentType
    {
        internal ContentType(string p_strName, string p_strMediaType)
        {
            Name = p_strName;
            MediaType = p_strMediaType;
        }

        // The name parameter (the attachment's file name).
        public string Name { get; private set; }

        // The media type ("image/png").
        public string MediaType { get; private set; }
    }

    public class Attachment
    {
        private readonly byte[] m_bData;

        internal Attachment(string p_strName, string p_strContentId, string p_strMediaType, byte[] p_bData)
        {
            Name = p_strName;
            ContentId = p_strContentId;
            ContentType = new ContentType(p_strName, p_strMediaType ?? "application/octet-stream");
            m_bData = p_bData ?? new byte[0];
        }

        public string Name { get; private set; }
        public string ContentId { get; private set; }
        public ContentType ContentType { get; private set; }

        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, m_bData);
        }
    }

    public class AttachmentCollection : List<Attachment>
    {
    }
}
