/*
 * Sends one email over SMTP using a server, port, SSL flag, sender address, optional login name,
 * password and display name fixed at construction. SendMails builds a MailMessage from the
 * caller's recipients, subject, body and optional CC, BCC and attachment lists. It then opens a
 * fresh SmtpClient for that call with explicit credentials and sends synchronously. Any exception
 * is caught and reported only as a false return.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace Melbeno.Net
{
  public class EmailSender
  {
    readonly int _smtpPort;
    readonly string _smtpAddress;
    readonly bool _useSsl;
    readonly string _fromAddress;
    readonly string _fromPassword;
    readonly string _fromDescription;
    readonly string _fromUserName;

    /// <summary>
    /// Chains with a null login name, so SendMails later authenticates with the sender address as
    /// the user name.
    /// </summary>
    public EmailSender(
        string smtpAddress,
        int smtpPort,
        bool useSsl,
        string fromAddress,
        string fromPassword,
        string fromDescription = "")
      : this(smtpAddress, smtpPort, useSsl, fromAddress, null, fromPassword, fromDescription)
    {
    }

    public EmailSender(
        string smtpAddress,
        int smtpPort,
        bool useSsl,
        string fromAddress,
        string fromUserName,
        string fromPassword,
        string fromDescription = "")
    {
      _smtpAddress = smtpAddress;
      _smtpPort = smtpPort;
      _useSsl = useSsl;
      _fromAddress = fromAddress;
      _fromPassword = fromPassword;
      _fromDescription = fromDescription;
      _fromUserName = fromUserName;
    }

    /// <summary>
    /// Returns true only when Send completes without throwing. A null recipient list, a bad
    /// address, a missing attachment file or an SMTP failure all end in false, and the exception is
    /// discarded.
    /// </summary>
    public bool SendMails(List<MailAddress> toAddresses, string emailSubject, string emailBody, bool isHtmlMail, bool isHighPriority = false, int timeoutSeconds = 100, List<string> cc = null, List<string> bcc = null, List<string> attachmentFiles = null)
    {
      bool sendResult = false;
      try
      {

        using (MailMessage mailMessage = new MailMessage())
        {

          mailMessage.From = string.IsNullOrEmpty(_fromDescription) ? new MailAddress(_fromAddress) : new MailAddress(_fromAddress, _fromDescription);
          toAddresses.ForEach(elem => mailMessage.To.Add(elem));
          mailMessage.Subject = emailSubject;
          mailMessage.Body = emailBody;
          mailMessage.IsBodyHtml = isHtmlMail;
          mailMessage.Priority = isHighPriority ? MailPriority.High : MailPriority.Normal;

          if (cc != null) cc.ForEach(elem => { if (!string.IsNullOrEmpty(elem)) { mailMessage.CC.Add(elem); } });
          if (bcc != null) bcc.ForEach(elem => { if (!string.IsNullOrEmpty(elem)) { mailMessage.Bcc.Add(elem); } });
          // Each Attachment opens its file here, so a missing path throws before any connection is
          // made. The attachments are disposed with the message by the enclosing using.
          if (attachmentFiles != null) attachmentFiles.ForEach(elem => { if (!string.IsNullOrEmpty(elem)) { mailMessage.Attachments.Add(new Attachment(elem)); } });
          using (SmtpClient smtpClient = new SmtpClient(_smtpAddress, _smtpPort))
          {

            smtpClient.EnableSsl = _useSsl;
            smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtpClient.UseDefaultCredentials = false;
            // An explicit login name wins; otherwise the From address string becomes the login.
            string fromUserName = _fromUserName ?? mailMessage.From.Address;
            smtpClient.Credentials = new NetworkCredential(fromUserName, _fromPassword);
            // SmtpClient.Timeout is in milliseconds, so the default 100 seconds becomes 100000. In
            // the default unchecked context, values above 2147483 overflow the product.
            smtpClient.Timeout = timeoutSeconds * 1000;
            smtpClient.Send(mailMessage);
          }
        }
        sendResult = true;
      }
      catch (SmtpException)
      {
        sendResult = false;
      }
      catch (Exception)
      {
        sendResult = false;
      }

      return sendResult;
    }
  }
}
