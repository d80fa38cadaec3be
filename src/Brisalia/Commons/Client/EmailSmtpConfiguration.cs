/*
 * Reads the SMTP settings once, in the constructor, and builds a fresh SmtpClient from them on
 * every GetSmtpClient call; the caller owns and disposes each client.
 */
using System.Net;
using System.Net.Mail;
using Brisalia.Commons.Config;

namespace Brisalia.Commons.Client
{
    /// <summary>
    /// SMTP settings read from the application properties: smtp.host, smtp.port, smtp.ssl, smtp.username, smtp.password, smtp.from.
    /// </summary>
    public class EmailSmtpConfiguration
    {
        public string Host { get; private set; }
        public int? Port { get; private set; }
        public bool SSL { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
        public string From { get; private set; }

        public EmailSmtpConfiguration(IPropertiesProvider properties)
        {
            Host = properties.GetProperty("smtp.host");
            int port;
            // A missing or non-numeric port gives null, so GetSmtpClient falls back to
            // SmtpClient's default port; "587" gives 587.
            Port = int.TryParse(properties.GetProperty("smtp.port"), out port) ? port : (int?)null;
            // Case-sensitive: only "true" turns SSL on, while "True" or "1" leave it off.
            SSL = properties.GetProperty("smtp.ssl") == "true";
            Username = properties.GetProperty("smtp.username");
            Password = properties.GetProperty("smtp.password");
            From = properties.GetProperty("smtp.from");
        }

        public SmtpClient GetSmtpClient()
        {
            var smtpClient = Port.HasValue ? new SmtpClient(Host, Port.Value) : new SmtpClient(Host);
            smtpClient.EnableSsl = SSL;
            // Credentials are set only when a username exists; a password without a username is
            // ignored.
            if (!string.IsNullOrEmpty(Username))
            {
                smtpClient.Credentials = new NetworkCredential(Username, Password);
            }

            return smtpClient;
        }
    }
}
