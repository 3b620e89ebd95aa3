using System;


using System.Net;
using System.Net.Mail;
using System.Text;
using System.ComponentModel;

using System.Resources;





namespace UMod.Shared
{
    /// <summary>
    /// Provides functionality to send mail to the UMod developer to notify them of bugs ext.
    /// </summary>
    internal static class SupportMail
    {
        // event fired when we get a result from mail sender
        public static event System.Action<string> OnMailRequestComplete;


        /// <summary>
        /// Sends a UMod support email to the developer with specific subject and body details.
        /// The mail is sent asynchronously and OnMailRequestComplete is raised when it completes.
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        public static void SendSupportMail(string subject, string body, string sendEmail = "")
        {
            // the mail account details are read from the resource file
            ResourceManager mailCredentials = Properties.MailSettings.ResourceManager;

            // prepare the mail
            MailMessage mail = new MailMessage();
            // The recipient always comes from resources; callers control only the subject, body
            // and optional sender.
            mail.To.Add(mailCredentials.GetString("SecureAddress"));  // lock the address sent: only we can send support messages to ourselves
            // MailAddress throws FormatException synchronously for a malformed sendEmail, before
            // anything is sent.
            if (!string.IsNullOrEmpty(sendEmail)) mail.From = new MailAddress(sendEmail);
            mail.Subject = subject;
            mail.Body = body;
            mail.BodyEncoding = Encoding.UTF8;
            mail.IsBodyHtml = false;
            mail.Priority = MailPriority.High;

            // prepare the sender
            SmtpClient client = new SmtpClient(mailCredentials.GetString("SecureHost"), 587);
            // STARTTLS on the submission port, so the credentials and the message are encrypted
            client.EnableSsl = true;
            client.Credentials = new NetworkCredential(mailCredentials.GetString("SecureSender"), mailCredentials.GetString("SecurePassword"));

            // setup the callback
            client.SendCompleted += new SendCompletedEventHandler((object sender, AsyncCompletedEventArgs e) =>
            {
                string error = "";
                // An empty string means success, and otherwise the event gets the full exception
                // text.
                if (e.Error != null)
                {
                    error = e.Error.ToString();
                }

                // The send is over, so the message and the client are released
                mail.Dispose();
                client.Dispose();

                // This is raised on the SmtpClient completion thread, which may not be Unity's
                // main thread.
                ModEvent.Invoke(OnMailRequestComplete, error);
            });

            // send the mail
            client.SendAsync(mail, new object());
        }
    }
}
