/*
 * Connects to an IMAP mailbox over SSL on port 993, fetches the messages marked Unseen, and writes
 * each message's subject to the console. The client is disposed when the loop over the messages
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using QuabeVan.Data;
using S22.Imap;
using System.Net.Mime;
using QuabeVan.Domain;

namespace QuabeVan.Services
{
    public class ReadMailService
    {
        public void GetNewMail()
        {
            using (var client = new ImapClient(Environment.GetEnvironmentVariable("IMAP_HOST") ?? "imap-mail.outlook.com", 993,
         "IMAP_USERNAME", "IMAP_PASSWORD", AuthMethod.Login, true))
            {
                // The search returns the UIDs of unseen messages only, and GetMessages then
                // fetches those messages in one call.
                IEnumerable<uint> uids = client.Search(SearchCondition.Unseen());
                Console.WriteLine(string.Format("uid length:{0}", uids.Count()));

                IEnumerable<System.Net.Mail.MailMessage> messages = client.GetMessages(uids);

                foreach (MailMessage m in messages)
                {
                    // The HTML flag is set on the local MailMessage object only.
                    m.IsBodyHtml = true;

                    Console.WriteLine(m.Subject);

                    Console.WriteLine(m.Subject);
                    try
                    {
                    }
                    catch(Exception ex)
                    {
                        Console.WriteLine(ex);
                        continue;
                    }

                    // COMPLETE is printed once per message, after that message's subject.
                    Console.WriteLine("COMPLETE");


                }

            }
        }
    }
}
