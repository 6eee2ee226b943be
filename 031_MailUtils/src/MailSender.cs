/*
 * Sends plain-text or HTML mail through one SMTP server whose host, port, sender address and
 * credentials are fixed in the constructor. Each send method builds a fresh SmtpClient and
 * MailMessage and returns true or false instead of throwing. On failure the reason is kept in
 * f_error and can be read through GetLastError. TestConnection checks the settings by sending a
 * test message to the sender's own address through SendMessage.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace MailUtils
{
    public class MailSender
    {
        /// <summary>
        /// Signature appended by SendMessage when no bottom text is passed.
        /// </summary>
        private const string DEF_BOTTOM = "С уважением,\r\nРазработчики системы 'ПримерСистема', \r\nГруппа компаний «Пример Софт»\r\n000000, Город, улица Примерная, дом 1\r\nТел.:\t+7 (000) 000-0000\r\nE-mail: info@vendor.example\r\nWeb:\twww.vendor.example";
        /// <summary>
        /// In seconds; multiplied by 1000 because SmtpClient.Timeout is in milliseconds, so 120
        /// becomes 120000.
        /// </summary>
        private const int timeout_send_sec = 120;

        private int f_port;

        /// <summary>
        /// Set by every failing path. Only TestConnection resets it on success, to null, so after a
        /// successful SendMessage it may still hold an older error.
        /// </summary>
        public string GetLastError() { return f_error;  }
        private string f_error = "";
        private string f_smtp = "";
        private string f_address = "";
        private string f_password = "";
        private string f_login = "";

        public MailSender(string smtp_server, int port, string address, string login, string password)
        {
            f_smtp = smtp_server;
            f_port = port;
            f_address = address;
            f_login = login;
            f_password = password;
        }

        /// <summary>
        /// The timeout is in seconds (15 gives a 15000 ms wait). A send that outlasts the wait is
        /// not stopped; the task keeps running in the background.
        /// </summary>
        public bool TestConnection(int timeout = 15)
        {
            try
            {
                var tsk = Task.Run(() =>
                {
                    return SendMessage("Тестовое сообщение", "Тестовое сообщение", new string[] { f_address });
                });

                if (!tsk.Wait(timeout * 1000))
                {
                    f_error = "Время ожидания операции истекло";
                    return false;
                }

                // When SendMessage returns false, its own f_error text is left as the reason.
                if (tsk.Result)
                {
                    f_error = null;
                    return true;
                }
            }
            catch (Exception e) { f_error = e.Message + Environment.NewLine + (e.InnerException != null ? e.InnerException.Message : ""); }
            return false;
        }
        // отправляет сообщения с указанием адресов и файлов
        public bool SendMessage(string subject, string body, string[] addresses, string[] files = null, string bottom = null)
        {
            try
            {
                if (addresses == null) { f_error = "Не указаны адреса получателей"; return false; }
                if (body == null) { body = ""; }
                // The host given to the constructor is replaced by f_smtp on the next line.
                using (SmtpClient client = new SmtpClient(f_address))
                {
                    client.Host = f_smtp;
                    client.Port = f_port;
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;

                    // An empty password means an unauthenticated connection without SSL.
                    if (f_password != "")
                    {
                        client.EnableSsl = true;
                        // Default login is the part before '@', e.g. "user@host" gives "user"; a
                        // non-empty f_login overrides it.
                        string login = f_address.Split('@')[0];
                        if (!String.IsNullOrEmpty(f_login)) login = f_login;
                        client.Credentials = new NetworkCredential(login, f_password);
                    }

                    MailMessage mail = new MailMessage();
                    foreach (string address in addresses)
                    {
                        // Entries that are empty or lack '@' are skipped silently. A null entry
                        // throws and the method returns false. The mail is still sent if every
                        // entry is skipped and To stays empty.
                        if (address != "" && address.Contains("@")) mail.To.Add(address);
                    }
                    mail.From = new MailAddress(f_address);
                    mail.Subject = subject;
                    // With the default signature, a blank line separates body and signature. A
                    // custom bottom is joined with no separator.
                    if (bottom == null)
                        mail.Body = string.Format("{0}\r\n\r\n{1}", body, DEF_BOTTOM);
                    else
                        mail.Body = string.Format("{0}{1}", body, bottom);

                    if (files != null)
                        foreach (string file in files)
                            if (File.Exists(file)) mail.Attachments.Add(new Attachment(file));

                    client.Timeout = timeout_send_sec * 1000;
                    client.Send(mail);
                    mail.Dispose();
                    return true;
                }
            }
            catch (Exception e) { f_error = e.Message; }
            return false;
        }

        /// <summary>
        /// Same steps as SendMessage, but the body is marked as HTML and no signature is added.
        /// </summary>
        public bool SendHtmlMessage(string subject, string body, string[] addresses, string[] files = null)
        {
            try
            {
                if (addresses == null) { f_error = "Не указаны адреса получателей"; return false; }
                if (body == null) { body = ""; }
                using (SmtpClient client = new SmtpClient(f_address))
                {
                    client.Host = f_smtp;
                    client.Port = f_port;
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;

                    if (f_password != "")
                    {
                        client.EnableSsl = true;
                        string login = f_address.Split('@')[0];
                        if (!String.IsNullOrEmpty(f_login)) login = f_login;
                        client.Credentials = new NetworkCredential(login, f_password);
                    }

                    MailMessage mail = new MailMessage();
                    mail.IsBodyHtml = true;
                    foreach (string address in addresses)
                    {
                        if (address != "" && address.Contains("@")) mail.To.Add(address);
                    }
                    mail.From = new MailAddress(f_address);
                    mail.Subject = subject;
                    mail.Body = body;

                    if (files != null)
                        foreach (string file in files)
                            if (File.Exists(file)) mail.Attachments.Add(new Attachment(file));

                    client.Timeout = timeout_send_sec * 1000;
                    client.Send(mail);
                    mail.Dispose();
                    return true;
                }
            }
            catch (Exception e) { f_error = e.Message; }
            return false;
        }
    }
}
