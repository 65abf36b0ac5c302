/*
 * Checks the paths that leave the database: importing customers from Redis hashes, sending an HTML
 * alert over SMTP and reading unseen IMAP mail. Delivered mail is found as files in the "new"
 * folder under SMTP_MAILDIR. Each test sends to a random GUID address, which picks out its own
 * message there.
 */
using System;
using System.IO;
using System.Linq;
using MailKit;
using MimeKit;
using QuabeVan.Domain;
using QuabeVan.Services;
using StackExchange.Redis;
using Xunit;

namespace QuabeVan.Tests
{
    public class MailAndCacheTests
    {
        /// <summary>
        /// The message that the local SMTP server kept for this recipient.
        /// </summary>
        public static MimeMessage Received(string address)
        {
            // Single throws if no message, or more than one, went to the address, so callers give
            // each test a fresh address.
            string dir = Path.Combine(Environment.GetEnvironmentVariable("SMTP_MAILDIR"), "new");
            return Directory.GetFiles(dir).Select(f => MimeMessage.Load(f))
                .Single(m => m.To.Mailboxes.Any(b => b.Address == address));
        }

        [Fact]
        public void ImportCustomersAddsEachCachedSkyboxOnce()
        {
            Node.FreshDatabase();
            var redis = RedisService.Connection.GetDatabase();
            // Each skybox is a Redis hash keyed by the skybox number itself, holding the fields
            // the imported customer is expected to carry.
            foreach (var box in new[] { "7001", "7002" })
                redis.HashSet(box, new[] { new HashEntry("skybox", box), new HashEntry("name", "Owner " + box),
                    new HashEntry("mobile", "555"), new HashEntry("email", box + "@example.test"), new HashEntry("area", "East") });

            // The second import repeats 7001, and the count of 2 afterwards shows that a skybox
            // already imported is not added again.
            Node.Call("customer", "importCustomers", new { skyboxes = "[7001, 7002]" });
            Node.Call("customer", "importCustomers", new { skyboxes = "[7001]" });

            Assert.Equal(2L, Node.Sql("SELECT COUNT(*) FROM customer"));
            Owner owner = new CustomerService().FindCustomers("7002").Single();
            Assert.Equal(new object[] { "Owner 7002", "7002@example.test", "East" }, new object[] { owner.Name, owner.Email, owner.Area });
        }

        [Fact]
        public void SendNotificationMailsTheHtmlAlert()
        {
            string to = Guid.NewGuid().ToString("N") + "@example.test";
            var answer = Node.Call("manifest", "sendNotification", new { email = "<b>Your package arrived</b>", toPerson = to, name = "Ann" });

            Assert.Equal(true, answer["sent"]);
            var message = Received(to);
            Assert.Equal("New Package Alert", message.Subject);
            // Trim allows for whitespace around the delivered body, so only the sent HTML is
            // compared.
            Assert.Equal("<b>Your package arrived</b>", message.HtmlBody.Trim());
        }

        [Fact]
        public void GetNewMailPrintsUnseenSubjectsOnce()
        {
            string subject = "Arrival " + Guid.NewGuid().ToString("N");
            // The message is appended straight into the inbox without the Seen flag, so GetNewMail
            // counts it as unseen.
            using (var imap = new MailKit.Net.Imap.ImapClient())
            {
                imap.Connect(Environment.GetEnvironmentVariable("IMAP_HOST"), 993, true);
                imap.Authenticate("IMAP_USERNAME", "IMAP_PASSWORD");
                var message = new MimeMessage { Subject = subject, Body = new TextPart("html") { Text = "<p>hi</p>" } };
                message.From.Add(new MailboxAddress("Shipper", "shipper@example.test"));
                message.To.Add(new MailboxAddress("Desk", "desk@example.test"));
                imap.Inbox.Append(message);
                imap.Disconnect(true);
            }

            // The first read fetches the message and marks it seen. The second read then finds no
            // unseen mail and prints "uid length:0".
            Assert.Contains(subject, ReadNewMail());
            string again = ReadNewMail();
            Assert.DoesNotContain(subject, again);
            Assert.Contains("uid length:0", again);
        }

        /// <summary>
        /// The finally block puts the old console writer back even if GetNewMail throws, so later
        /// output is not lost into this StringWriter.
        /// </summary>
        private static string ReadNewMail()
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                new ReadMailService().GetNewMail();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
