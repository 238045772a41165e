// Stand-in for Chilkat.Email: loads an EML file with MimeKit and gives its raw header block
// (CRLF line ends), the header field names in order and the decoded subject.
using System.IO;
using System.Text;
using MimeKit;

namespace Chilkat
{
    public class Email
    {
        private MimeMessage m_message = new MimeMessage();

        public bool LoadEml(string path)
        {
            m_message = MimeMessage.Load(path);
            return true;
        }

        public string Header
        {
            get
            {
                using (MemoryStream objStream = new MemoryStream())
                {
                    FormatOptions objOptions = FormatOptions.Default.Clone();
                    objOptions.NewLineFormat = NewLineFormat.Dos;
                    m_message.Headers.WriteTo(objOptions, objStream);
                    return Encoding.UTF8.GetString(objStream.ToArray()).TrimEnd('\r', '\n');
                }
            }
        }

        public int NumHeaderFields
        {
            get { return m_message.Headers.Count; }
        }

        public string GetHeaderFieldName(int index)
        {
            return m_message.Headers[index].Field;
        }

        public string Subject
        {
            get { return m_message.Subject; }
            set { m_message.Subject = value; }
        }
    }
}
