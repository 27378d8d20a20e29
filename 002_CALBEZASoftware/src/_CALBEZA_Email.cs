/*
 * Holds the settings of one e-mail and sends it over SMTP. EmailValues carries the server, account
 * and message fields, and its copy constructor lets a caller start from shared values and change
 * only some of them. _CALBEZA_Email keeps one EmailValues. Send builds a message and a client from
 * it, then reports the outcome through its return code and LastResultStr.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace _CALBEZA_Software
{
    /// <summary>
    /// How a folder entry announces a new file.
    /// </summary>
    public enum _CALBEZA_Notification_Type { Email };

    /// <summary>
    /// The SMTP server, account and message of one e-mail; ProcessFile copies the setup's values
    /// and changes subject, body and recipient.
    /// </summary>
    public class EmailValues
    {
        public string Server = "";
        /// <summary>
        /// Port 25 is the standard SMTP port and is used when no other port is set.
        /// </summary>
        public int Port = 25;
        public bool EnableSSL;
        public bool AuthenticationRequired;
        public string Username = "";
        public string Password = "";
        public string Domain = "";
        public string FromAddress = "";
        public string ToAddress = "";
        public string CcAddress = "";
        public string BccAddress = "";
        public string Subject = "";
        public string Body = "";
        public bool IsHtml;

        public EmailValues()
        {
        }

        /// <summary>
        /// Copies each field one by one. Every field is a string, int or bool, so changing the copy
        /// later leaves the original untouched.
        /// </summary>
        public EmailValues(EmailValues other)
        {
            Server = other.Server;
            Port = other.Port;
            EnableSSL = other.EnableSSL;
            AuthenticationRequired = other.AuthenticationRequired;
            Username = other.Username;
            Password = other.Password;
            Domain = other.Domain;
            FromAddress = other.FromAddress;
            ToAddress = other.ToAddress;
            CcAddress = other.CcAddress;
            BccAddress = other.BccAddress;
            Subject = other.Subject;
            Body = other.Body;
            IsHtml = other.IsHtml;
        }
    }

    /// <summary>
    /// Sends one e-mail over SMTP. The To, Cc and Bcc fields may hold several addresses separated
    /// by commas.
    /// </summary>
    public class _CALBEZA_Email
    {
        public enum ResultCode { OK, Error };

        public string LastResultStr = "";
        private EmailValues _Values;

        public _CALBEZA_Email(EmailValues values)
        {
            // Keeps the reference, not a copy, so any change made to these values before Send is
            // used.
            _Values = values;
        }

        public ResultCode Send()
        {
            try
            {
                using (MailMessage message = new MailMessage())
                using (SmtpClient client = new SmtpClient(_Values.Server, _Values.Port))
                {
                    // A malformed From address throws here, and the catch below turns that into
                    // ResultCode.Error.
                    message.From = new MailAddress(_Values.FromAddress);
                    // Unlike Cc and Bcc, To is added without a length check. An empty ToAddress
                    // makes Add throw, and Send then returns Error.
                    message.To.Add(_Values.ToAddress);
                    if (_Values.CcAddress.Length > 0) message.CC.Add(_Values.CcAddress);
                    if (_Values.BccAddress.Length > 0) message.Bcc.Add(_Values.BccAddress);
                    // Line feeds become spaces so that the subject stays a single header line.
                    message.Subject = _Values.Subject.Replace("\n", " ");
                    message.Body = _Values.Body;
                    message.IsBodyHtml = _Values.IsHtml;

                    client.EnableSsl = _Values.EnableSSL;
                    if (_Values.AuthenticationRequired)
                    {
                        client.Credentials = new NetworkCredential(_Values.Username, _Values.Password, _Values.Domain);
                    }
                    client.Send(message);
                }
            }
            catch (Exception ex)
            {
                // The inner exception's message is appended so that a wrapped cause also reaches
                // the caller. Only one level of inner exception is included.
                LastResultStr = ex.Message + ((ex.InnerException != null) ? " " + ex.InnerException.Message : "");
                return (ResultCode.Error);
            }
            // Reached only when nothing threw, including the disposal of the message and the
            // client when the using blocks end.
            LastResultStr = "OK";
            return (ResultCode.OK);
        }
    }
}
