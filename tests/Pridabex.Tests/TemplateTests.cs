using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using ixsaNex.Pridabex.Biz;
using Pridabex.Windows.Source;
using Xunit;

namespace Pridabex.Tests
{
    // Printed documents made from the program's own data through its XSLT templates, on a fresh
    // database, with the ticket SalesTests sells (a product of 10 paid in cash and a service of 20
    // paid by card, 21% tax).
    public class TemplateTests
    {
        // PrintFlow.Ticket up to the template output: its XAML is loaded into a FlowDocument,
        // which needs WPF, so the test reads the XAML the template gives, cell by cell.
        [Fact]
        public void ATicketPrintsItsLinesTotalsTaxesAndPayments()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                venta.AbrirCaja(SalesTests.Caja, SalesTests.Admin, 0m);
                var key = SalesTests.VenderProductoYServicio(venta, SalesTests.Producto(5), SalesTests.Servicio());

                var printFlow = new PrintFlow();
                var loadTicket = typeof(PrintFlow).GetMethod("LoadTicket", BindingFlags.NonPublic | BindingFlags.Instance);
                var xDoc = (XDocument)loadTicket.Invoke(printFlow, new object[] { new TicketItem(venta.GetTicket(key), null) });
                var doc = new XDocument();
                using (XmlWriter wr = doc.CreateWriter())
                {
                    var xslt = new XslCompiledTransform();
                    xslt.Load(XmlReader.Create(new System.IO.StringReader(Pridabex.Windows.Reports.Plantillas.Ticket)));
                    xslt.Transform(xDoc.CreateReader(), wr);
                }

                XNamespace xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
                Assert.Equal(xaml + "FlowDocument", doc.Root.Name);
                string cells = string.Join("|", doc.Descendants(xaml + "Paragraph").Select(p => p.Value.Trim()));
                Assert.Contains("Champú|10,00|1|10,00|Corte|20,00|1|20,00|Total|30,00", cells);
                Assert.Contains("21%|24,79|5,21|Total|24,79|5,21", cells);
                Assert.Contains("Efectivo|10,00|Cambio|0,00|Tarjeta|20,00", cells);
            }
        }

        // The till's closing statistics as VentaService.SendEmailCaja mails them through the
        // MailCaja template (the cash box screen's e-mail command; the close itself when parameter
        // 95 is on). The cash report among the report templates (Reports.Plantillas.EstadoCaja)
        // is built by InformeController, whose type cannot be loaded without WPF.
        [Fact]
        public void TheClosingReportMailHoldsTheTillTotals()
        {
            using (new TestDatabase())
            {
                var venta = new VentaService();
                venta.AbrirCaja(SalesTests.Caja, SalesTests.Admin, 50m);
                SalesTests.VenderProductoYServicio(venta, SalesTests.Producto(5), SalesTests.Servicio());
                venta.CerrarCaja(SalesTests.Caja, SalesTests.Admin, 20m, 60m);

                var recibido = NotificationTests.CuentaDeCorreo();
                venta.SendEmailCaja(venta.GetUltimoCajaHistorico(SalesTests.Caja));

                Assert.True(recibido.Wait(60000));
                var filas = XDocument.Parse(NotificationTests.Cuerpo(recibido.Result)).Descendants("tr")
                    .ToDictionary(tr => tr.Elements("td").First().Value, tr => tr.Elements("td").Last().Value.Trim());
                Assert.Equal("50,00 €", filas["Fondo de caja apertura"]);
                Assert.Equal("20,00 €", filas["Fondo de caja cierre"]);
                Assert.Equal("10,00 €", filas["Total efectivo"]);
                Assert.Equal("20,00 €", filas["Total tarjeta"]);
                Assert.Equal("30,00 €", filas["Total ventas"]);
                Assert.Equal("1", filas["Número de tickets"]);
            }
        }
    }
}
