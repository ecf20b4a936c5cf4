/*
 * Builds documents from XSLT templates and sends them. Named values reach the template as
 * parameters ($nombre); an object or a list is serialized to XML and that XML is transformed. The
 * result is the text the template writes (HTML, XAML or plain text, as its xsl:output says).
 * E-mail goes over SMTP with the account stored by TestandSaveConfiguration in ParametroSistema
 * (sender UserMail, login UserMail2, the password as the program encrypted it, server, port,
 * SSL); with no server stored, SendHtml raises EmailConfiguraccionException. SMS go through the
 * SMS service of the cloud account, which raises NetworkException or SmsCreditException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Pridabex.API.Common.Marketing.DTO;
using Pridabex.API.Common.Marketing.Services;
using Pridabex.Services.Client;

namespace ixsaNex.Pridabex.Biz
{
    public class NotificationService : CommonService, INotification
    {
        #region Documentos

        public string CreateNotificationFromXsl(Dictionary<string, string> values, string xsl)
        {
            var args = new XsltArgumentList();
            foreach (var value in values)
                args.AddParam(value.Key, string.Empty, value.Value ?? string.Empty);
            return Transform("<Notificacion/>", xsl, args);
        }

        public string CreateNotificationFromXsl(object data, string xsl)
        {
            return CreateNotificationFromXslString(data, xsl);
        }

        public string CreateNotificationFromXslString(object data, string xsl)
        {
            var xml = new StringWriter();
            new XmlSerializer(data.GetType()).Serialize(xml, data);
            return Transform(xml.ToString(), xsl, new XsltArgumentList());
        }

        private static string Transform(string xml, string xsl, XsltArgumentList args)
        {
            var transform = new XslCompiledTransform();
            using (var xslReader = XmlReader.Create(new StringReader(xsl)))
                transform.Load(xslReader);
            var result = new Utf8StringWriter();
            using (var xmlReader = XmlReader.Create(new StringReader(xml)))
                transform.Transform(xmlReader, args, result);
            return result.ToString();
        }

        /// <summary>
        /// The output declares the encoding of the writer it goes to, and the mail is sent as
        /// UTF-8.
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }

        #endregion

        #region Correo electrónico

        public void SendHtml(string to, string subject, string html)
        {
            string servidor = ParameterManager.GetParametro<string>(Parameters.ServidorSMTP);
            if (string.IsNullOrEmpty(servidor))
                throw new EmailConfiguraccionException();

            string usuario = ParameterManager.GetParametro<string>(Parameters.UserMail);
            string login = ParameterManager.GetParametro<string>(Parameters.UserMail2);
            Send(usuario, string.IsNullOrEmpty(login) ? usuario : login,
                 ParameterManager.GetParametro<string>(Parameters.PasswordSMTP), servidor,
                 ParameterManager.GetParametro<int>(Parameters.PuertoSMTP),
                 ParameterManager.GetParametro<bool>(Parameters.ActivarSsl),
                 to, subject, html);
        }

        /// <summary>
        /// Sends a test message to the account itself and stores the account only when it went
        /// out; a failure reaches the caller and nothing is stored.
        /// </summary>
        public void TestandSaveConfiguration(string user, string user2, string encryptedPassword, string smtpServer, int port, bool ssl)
        {
            Send(user, string.IsNullOrEmpty(user2) ? user : user2, encryptedPassword, smtpServer, port, ssl,
                 user, "Pridabex", "Configuración de correo electrónico correcta.");

            Update("ParametroSistema", "valor", user, "parametroSistemaID", Parameters.UserMail);
            Update("ParametroSistema", "valor", user2, "parametroSistemaID", Parameters.UserMail2);
            Update("ParametroSistema", "valor", encryptedPassword, "parametroSistemaID", Parameters.PasswordSMTP);
            Update("ParametroSistema", "valor", smtpServer, "parametroSistemaID", Parameters.ServidorSMTP);
            Update("ParametroSistema", "valor", port.ToString(), "parametroSistemaID", Parameters.PuertoSMTP);
            Update("ParametroSistema", "valor", ssl ? "1" : "0", "parametroSistemaID", Parameters.ActivarSsl);
        }

        private static void Send(string from, string login, string encryptedPassword, string servidor, int puerto, bool ssl,
                                 string to, string subject, string html)
        {
            using (var mail = new MailMessage(from, to, subject, html))
            using (var smtp = new SmtpClient(servidor, puerto))
            {
                mail.IsBodyHtml = true;
                mail.BodyEncoding = Encoding.UTF8;
                mail.SubjectEncoding = Encoding.UTF8;
                smtp.EnableSsl = ssl;
                smtp.Credentials = new NetworkCredential(login, Decrypt(encryptedPassword));
                smtp.Send(mail);
            }
        }

        /// <summary>
        /// The program encrypts the password for this machine (DPAPI, the same entropy as its
        /// Security.Encrypt); text that does not decrypt is used as it is.
        /// </summary>
        private static string Decrypt(string data)
        {
            try
            {
                if (string.IsNullOrEmpty(data))
                    return data;
                byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(data), new byte[8], DataProtectionScope.LocalMachine);
                return Encoding.UTF8.GetString(plain);
            }
            catch
            {
                return data;
            }
        }

        #endregion

        #region SMS

        public Task SendSMSAsync(string text, string phone)
        {
            return SendSMSAsync(text, phone, null);
        }

        public Task SendSMSAsync(string text, string phone, string sender)
        {
            var sms = ConnectedServicesDevice.Instance.Resolve<ISms>();
            return sms.SendAsync(new SmsMessage { Text = text, Phone = phone, Sender = sender });
        }

        #endregion
    }
}
