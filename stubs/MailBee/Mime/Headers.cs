// Stand-in for MailBee.Mime header types: the parsed header fields of a message, name and
// decoded value.
using System.Collections;
using System.Collections.Generic;

namespace MailBee.Mime
{
    public class Header
    {
        public string Name { get; private set; }
        public string Value { get; private set; }

        internal Header(string p_strName, string p_strValue)
        {
            Name = p_strName;
            Value = p_strValue;
        }
    }

    public class HeaderCollection : IEnumerable
    {
        private readonly List<Header> m_lstHeaders = new List<Header>();

        internal void Add(Header p_objHeader)
        {
            m_lstHeaders.Add(p_objHeader);
        }

        public void Clear()
        {
            m_lstHeaders.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return m_lstHeaders.GetEnumerator();
        }
    }
}
