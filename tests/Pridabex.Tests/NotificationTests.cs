/*
 * Tests NotificationService and holds the mail helpers that other test classes reuse. ServidorSmtp
 * starts a loopback SMTP listener that takes one message. CuentaDeCorreo stores that server as the
 * program's mail account, and Cuerpo pulls the body out of the raw message. Each send needs a
 * fresh server started before it, because a server takes one connection and then stops listening.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ixsaNex.Pridabex.Biz;
using Xunit;

namespace Pridabex.Tests
{
    // Documents made by NotificationService from XSLT templates, and e-mail sent with the SMTP
    // account the program stores.
    public class NotificationTests
    {
        /// <summary>
        /// The template reads the list as Linea elements with Nombre and Total children, so these
        /// names are what its XPath matches.
        /// </summary>
        public class Linea
        {
            public string Nombre { get; set; }
            public decimal Total { get; set; }
        }

        const string Plantilla = @"<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>
  <xsl:output method='text'/>
  <xsl:param name='nombre'/>
  <xsl:template match='/'>Hola <xsl:value-of select='$nombre'/><xsl:for-each select='//Linea'>;<xsl:value-of select='Nombre'/>=<xsl:value-of select='Total'/></xsl:for-each></xsl:template>
</xsl:stylesheet>";

        [Fact]
        public void ADocumentIsMadeFromValuesOrFromAListThroughTheTemplate()
        {
            var notificacion = new NotificationService();

            // With only the nombre parameter and no Linea elements, the for-each adds nothing,
            // giving "Hola Ana".
            Assert.Equal("Hola Ana", notificacion.CreateNotificationFromXsl(new Dictionary<string, string> { { "nombre", "Ana" } }, Plantilla));

            var lineas = new List<Linea> { new Linea { Nombre = "Corte", Total = 12.5m }, new Linea { Nombre = "Tinte", Total = 30m } };
            // With a list and no parameter, $nombre is empty. The output is "Hola " followed by
            // one ";Nombre=Total" per line, with 12.5m written with a dot and 30m without
            // decimals.
            Assert.Equal("Hola ;Corte=12.5;Tinte=30", notificacion.CreateNotificationFromXsl(lineas, Plantilla));
        }

        // A one-message SMTP server on this machine: it accepts every command and returns the
        // message data it received.
        internal static Task<string> ServidorSmtp(out int puerto)
        {
            // Port 0 lets the system pick a free loopback port, which is read back after Start.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is already started when this method returns, so a client can connect as
            // soon as it knows the port. The task accepts exactly one client.
            return Task.Run(() =>
            {
                using (var cliente = listener.AcceptTcpClient())
                using (var stream = cliente.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    // SMTP lines end in CRLF, and AutoFlush sends each reply at once so the client
                    // is not left waiting.
                    var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    var datos = new StringBuilder();
                    bool enDatos = false;
                    // The SMTP exchange expects the server greeting before any command.
                    writer.WriteLine("220 localhost");
                    string linea;
                    while ((linea = reader.ReadLine()) != null)
                    {
                        if (enDatos)
                        {
                            // A lone dot ends the message data. The lines before it are kept; the
                            // dot is not.
                            if (linea == ".") { enDatos = false; writer.WriteLine("250 OK"); }
                            else datos.AppendLine(linea);
                        }
                        else if (linea.StartsWith("DATA")) { enDatos = true; writer.WriteLine("354 Go"); }
                        else if (linea.StartsWith("QUIT")) { writer.WriteLine("221 Bye"); break; }
                        else writer.WriteLine("250 OK");
                    }
                    // The listener stops after one session, so a second message needs a new
                    // server.
                    listener.Stop();
                    // Returns only the message data (headers and body as sent), without the SMTP
                    // commands.
                    return datos.ToString();
                }
            });
        }

        // The program's mail account (sender salon@example.com) pointed at a ServidorSmtp: the
        // task gives the one message the program sends next.
        internal static Task<string> CuentaDeCorreo()
        {
            int puerto;
            // The server starts before the parameters are written, so its port is known. Writing
            // the sender, host and port needs an open database.
            var recibido = ServidorSmtp(out puerto);
            var sistema = new SistemaService();
            sistema.Update("ParametroSistema", "valor", "salon@example.com", "parametroSistemaID", Parameters.UserMail);
            sistema.Update("ParametroSistema", "valor", "localhost", "parametroSistemaID", Parameters.ServidorSMTP);
            sistema.Update("ParametroSistema", "valor", puerto.ToString(), "parametroSistemaID", Parameters.PuertoSMTP);
            return recibido;
        }

        internal static string Cuerpo(string mensaje)
        {
            // The headers end at the first empty line. Normalising CRLF first lets a single search
            // for two newlines find it.
            mensaje = mensaje.Replace("\r\n", "\n");
            string cuerpo = mensaje.Substring(mensaje.IndexOf("\n\n") + 2).Trim();
            // A base64 transfer encoding anywhere in the message makes the body decode as UTF-8;
            // otherwise the body is returned as it stands.
            return mensaje.Contains("Content-Transfer-Encoding: base64") ? Encoding.UTF8.GetString(Convert.FromBase64String(cuerpo)) : cuerpo;
        }

        [Fact]
        public void AnEmailGoesOutWithTheStoredAccountAndNotWithoutOne()
        {
            using (new TestDatabase())
            {
                var notificacion = new NotificationService();
                // Before any account is stored, sending fails with this exception.
                Assert.Throws<EmailConfiguraccionException>(() => notificacion.SendHtml("cliente@example.com", "Asunto", "<p>Hola</p>"));

                int puerto;
                var prueba = ServidorSmtp(out puerto);
                // The test send goes to the sender address itself, and the configuration is saved
                // for later sends.
                notificacion.TestandSaveConfiguration("salon@example.com", "", "", "127.0.0.1", puerto, false);
                Assert.Contains("To: salon@example.com", prueba.Result);

                // The first server stopped after its message, so a second one is started and its
                // new port is saved.
                var recibido = ServidorSmtp(out puerto);
                new SistemaService().Update("ParametroSistema", "valor", puerto.ToString(), "parametroSistemaID", Parameters.PuertoSMTP);
                notificacion.SendHtml("cliente@example.com", "Cita de manana", "<p>Le esperamos</p>");
                string mensaje = recibido.Result;
                Assert.Contains("From: salon@example.com", mensaje);
                Assert.Contains("To: cliente@example.com", mensaje);
                Assert.Contains("Subject: Cita de manana", mensaje);
                // Cuerpo decodes a base64 body, so the HTML compares exactly as it was written.
                Assert.Equal("<p>Le esperamos</p>", Cuerpo(mensaje));
            }
        }
    }
}
