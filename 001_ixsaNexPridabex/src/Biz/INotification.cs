/*
 * Declares the documents and messages the program builds and sends through Service.Notification:
 * a document made by an XSLT template from named values or from an object, an HTML e-mail over the
 * stored SMTP account, and the check and storage of that account.
 * NotificationService implements them.
 */
using System.Collections.Generic;

namespace ixsaNex.Pridabex.Biz
{
    public interface INotification
    {
        string CreateNotificationFromXsl(Dictionary<string, string> values, string xsl);
        string CreateNotificationFromXsl(object data, string xsl);
        string CreateNotificationFromXslString(object data, string xsl);
        void SendHtml(string to, string subject, string html);
        void TestandSaveConfiguration(string user, string user2, string encryptedPassword, string smtpServer, int port, bool ssl);
    }
}
