using System;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;
using QuabeVan.Domain;

namespace QuabeVan.Services
{
    public class EmailService
    {
        #region Methods
        /// <summary>
        /// Sends one HTML message to a single recipient over SMTP on port 587, with a new client
        /// per call that is disposed after the send.
        /// </summary>
        public static void SendMail(string toAddress, string toName, string subject, string body)
        {
            MailAddress from = new MailAddress("donotreply@parcels.example", "Parcel Notifications");
            MailAddress to = new MailAddress(toAddress, toName);
            SmtpClient smtp = new SmtpClient(Environment.GetEnvironmentVariable("SMTP_HOST") ?? "smtp.sendgrid.net", 587);
            var credentials = new NetworkCredential("SMTP_USERNAME", "SMTP_PASSWORD");
            smtp.Credentials = credentials;
            MailMessage msg = new MailMessage(from, to);
            msg.Subject = subject;
            msg.Body = body;

            // Disposing the message and the client after Send releases their resources.
            using (MailMessage mail = msg)
            using (smtp)
            {
                mail.IsBodyHtml = true;
                smtp.Send(mail);
            }


        }

        #endregion
    }
}
