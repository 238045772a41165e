// Stand-in for MailBee.Mime address types: a mailbox and a list of mailboxes taken from a
// MimeKit address list, written as text "Name <address>, ...".
using System.Collections.Generic;
using System.Linq;
using MimeKit;

namespace MailBee.Mime
{
    public class EmailAddress
    {
        private readonly string m_strName;
        private readonly string m_strAddress;

        internal EmailAddress(string p_strName, string p_strAddress)
        {
            m_strName = p_strName;
            m_strAddress = p_strAddress;
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(m_strName))
                return m_strAddress ?? "";
            if (string.IsNullOrEmpty(m_strAddress))
                return m_strName;
            return m_strName + " <" + m_strAddress + ">";
        }
    }

    public class EmailAddressCollection
    {
        private readonly List<EmailAddress> m_lstAddresses = new List<EmailAddress>();

        internal EmailAddressCollection(InternetAddressList p_objList)
        {
            if (p_objList != null)
            {
                foreach (MailboxAddress objMailbox in p_objList.Mailboxes)
                {
                    m_lstAddresses.Add(new EmailAddress(objMailbox.Name, objMailbox.Address));
                }
            }
        }

        public int Count
        {
            get { return m_lstAddresses.Count; }
        }

        public override string ToString()
        {
            return string.Join(", ", m_lstAddresses.Select(a => a.ToString()));
        }

        // A From list with several mailboxes becomes one address holding all of them as text.
        internal static EmailAddress Join(InternetAddressList p_objList)
        {
            EmailAddressCollection objAll = new EmailAddressCollection(p_objList);
            if (objAll.Count == 1)
                return objAll.m_lstAddresses[0];
            return new EmailAddress(null, objAll.ToString());
        }
    }
}
