/*
 * Sends a plain-text email through the SMTP host, sender account and password read from the
 * MailUser, MailServer and MailPass app settings. The short overload creates a Logger and passes
 * it to the full overload. The full overload checks config and then arguments, sends over the
 * network using the sender account as credentials, and reports the result as a bool. Send failures
 * are logged and returned as false, but missing config or empty arguments throw.
 */
using System;
using System.Configuration;
using System.Net.Mail;

using NORSAREL.Architecture.Logging;

namespace NORSAREL.Business.Net
{
    public static class Mail
    {
        public static bool SendMail(String to, String subject, String body)
        {
            return Mail.SendMail(new Logger(5, Logger.DebugLevel.Info), to, subject, body);
        }

        /// <summary>
        /// Config is checked before the arguments, so a missing key throws even when the logger is
        /// null. The logger is disposed after the send whether it succeeds or fails, so a caller
        /// passing its own logger cannot use it afterwards.
        /// </summary>
        public static bool SendMail(Logger logger, String to, String subject, String body)
        {
            String From     = ConfigurationManager.AppSettings["MailUser"];
            String Host     = ConfigurationManager.AppSettings["MailServer"];
            String Password = ConfigurationManager.AppSettings["MailPass"];

            if (String.IsNullOrEmpty(From    )) throw new ArgumentException("Config key MailUser missing");
            if (String.IsNullOrEmpty(Host    )) throw new ArgumentException("Config key MailServer missing");
            if (String.IsNullOrEmpty(Password)) throw new ArgumentException("Config key MailPass missing");

            // Check the params
            if (logger       == null ) throw new    ArgumentNullException("logger",  "Can't log to a null logger");
            if (String.IsNullOrEmpty(to     )) throw new ArgumentException("Invalid param To");
            if (String.IsNullOrEmpty(subject)) throw new ArgumentException("Invalid param Subject");
            if (String.IsNullOrEmpty(body   )) throw new ArgumentException("Invalid param Body");
            
            // Create the Message
            using (MailMessage msg = new MailMessage(From, to, subject, body))
            {
                SmtpClient client = new SmtpClient{UseDefaultCredentials = false, Credentials = new System.Net.NetworkCredential(From, Password), DeliveryMethod = SmtpDeliveryMethod.Network, Host = Host};
                try {
                    client.Send(msg);
                    logger.Dispose();
                    return true;
                }
                catch (SmtpException ex)
                {
                    // SMTP errors are logged with Error severity and any other exception with
                    // Critical; neither is rethrown.
                    logger.Write(ex, Logger.Severity.Error );
                    logger.Dispose();
                    return false;
                }
                catch (Exception ex)
                {
                    logger.Write(ex, Logger.Severity.Critical );
                    logger.Dispose();
                    return false;
                }
            }
        }
    }
}
