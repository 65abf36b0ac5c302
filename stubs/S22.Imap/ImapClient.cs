// Stand-in for S22.Imap's ImapClient, which no package registry serves: only the members that
// ReadMailService calls, with the IMAP work handed to MailKit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using MailKit;
using MimeKit;

namespace S22.Imap
{
    public enum AuthMethod
    {
        Login
    }

    /// <summary>
    /// Connects and logs in on construction and works on the INBOX, opened for reading and writing.
    /// </summary>
    public class ImapClient : IDisposable
    {
        private readonly MailKit.Net.Imap.ImapClient _client = new MailKit.Net.Imap.ImapClient();

        public ImapClient(string hostname, int port, string username, string password, AuthMethod method, bool ssl)
        {
            _client.Connect(hostname, port, ssl);
            _client.Authenticate(username, password);
            _client.Inbox.Open(FolderAccess.ReadWrite);
        }

        public IEnumerable<uint> Search(SearchCondition criteria)
        {
            return _client.Inbox.Search(criteria.Query).Select(uid => uid.Id).ToList();
        }

        /// <summary>
        /// Fetches the messages and marks them seen.
        /// </summary>
        public IEnumerable<MailMessage> GetMessages(IEnumerable<uint> uids)
        {
            var messages = new List<MailMessage>();
            foreach (uint id in uids)
            {
                var uid = new UniqueId(id);
                messages.Add(ToMailMessage(_client.Inbox.GetMessage(uid)));
                _client.Inbox.AddFlags(uid, MessageFlags.Seen, true);
            }
            return messages;
        }

        private static MailMessage ToMailMessage(MimeMessage mime)
        {
            var message = new MailMessage();
            var from = mime.From.Mailboxes.FirstOrDefault();
            if (from != null)
                message.From = new MailAddress(from.Address, from.Name);
            foreach (var to in mime.To.Mailboxes)
                message.To.Add(new MailAddress(to.Address, to.Name));
            message.Subject = mime.Subject;
            message.IsBodyHtml = mime.HtmlBody != null;
            message.Body = mime.HtmlBody ?? mime.TextBody;
            return message;
        }

        public void Dispose()
        {
            if (_client.IsConnected)
                _client.Disconnect(true);
            _client.Dispose();
        }
    }
}
