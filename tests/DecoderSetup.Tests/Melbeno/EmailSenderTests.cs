/*
 * Sends one mail through EmailSender to a netDumbster SMTP server bound to loopback on a random
 * port. It then checks the received message: the To recipients, the Cc header, that the Bcc
 * address is absent from the message data, the sender and the subject. Finally it points a sender
 * at port 1, where no server runs, and expects SendMails to return false rather than throw.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using global::Melbeno.Net;
using netDumbster.smtp;
using Xunit;

namespace DecoderSetup.Tests.Melbeno
{
    /// <summary>
    /// Sending mail through EmailSender to a fake SMTP server on 127.0.0.1.
    /// </summary>
    public class EmailSenderTests
    {
        [Fact]
        public void SendMails_DeliversTheMessage_AndFailsWithoutServer()
        {
            using (var server = Configuration.Configure().WithAddress(System.Net.IPAddress.Loopback).WithRandomPort().Build())
            {
                // The port comes from the server, since WithRandomPort picks a free one at build
                // time.
                var sender = new EmailSender("127.0.0.1", server.Configuration.Port, false, "setup@example.com", "pw", "Decoder Setup");

                // The Cc list includes an empty string next to a real address; the send must still
                // succeed and the real address must appear in the Cc header.
                bool sent = sender.SendMails(new List<MailAddress> { new MailAddress("ops@example.com") }, "Decoder configured", "Lobby decoder saved.", false,
                    isHighPriority: true, timeoutSeconds: 10, cc: new List<string> { "lead@example.com", "" }, bcc: new List<string> { "audit@example.com" });

                Assert.True(sent);
                var mail = server.ReceivedEmail.Single();
                Assert.Equal(new[] { "ops@example.com" }, mail.ToAddresses.Select(a => a.Address).ToArray());
                Assert.Contains("lead@example.com", mail.Headers["Cc"]);
                // The Bcc address must not show up anywhere in the transmitted message text.
                Assert.DoesNotContain("audit@example.com", mail.Data);
                Assert.Equal("setup@example.com", mail.FromAddress.Address);
                Assert.Contains("Decoder configured", mail.Headers["Subject"]);
            }

            // Nothing listens on port 1, so the connection fails and SendMails reports false
            // within the five-second timeout.
            var noServer = new EmailSender("127.0.0.1", 1, false, "setup@example.com", "pw");
            Assert.False(noServer.SendMails(new List<MailAddress> { new MailAddress("ops@example.com") }, "s", "b", false, timeoutSeconds: 5));
        }
    }
}
