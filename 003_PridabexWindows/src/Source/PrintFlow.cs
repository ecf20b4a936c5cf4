/*
 * Turns a sales ticket, an invoice or a customer balance movement into a printable WPF
 * FlowDocument. Each public method first builds an XML data document with the same outer shape: a
 * "Ticket" root, a "Documento" child holding a company header, a "Datos" element specific to the
 * document kind, and a "Pie" footer with a user's name. It then runs that XML through an XSLT
 * template and parses the transform output as XAML. Amounts and dates are formatted with the
 * current culture before they reach the template, so the XSLT places ready-made strings. The
 * company row is fetched once per instance and then reused for every later document printed
 * through it.
 */
namespace Pridabex.Windows.Source
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Xsl;
    using TR = Pridabex.Windows.Localization.TextResources;

    /// <summary>
    /// Holds one piece of state, the cached company row; all other data is read from the argument
    /// or fetched from services on each call.
    /// </summary>
    internal class PrintFlow
    {
        /// <summary>
        /// LoadTicket builds the source XML, the ticket XSLT writes its output into a fresh
        /// XDocument, and XamlReader parses that output. The "as" cast returns null instead of
        /// throwing when the template's root element is not a FlowDocument.
        /// </summary>
        public FlowDocument Ticket(TicketItem ticket)
        {
            XDocument xDoc = LoadTicket(ticket);
            XDocument doc = new XDocument();
            // The XDocument is only filled once this writer is closed, so the using block must end
            // before doc is read by XamlReader below.
            using (XmlWriter wr = doc.CreateWriter())
            {
                // A new transform is compiled from the template text on every call; nothing is
                // cached between prints.
                XslCompiledTransform xslt = new XslCompiledTransform();
                using (XmlReader reader = XmlReader.Create(new StringReader(Reports.Plantillas.Ticket)))
                {
                    xslt.Load(reader);
                }

                xslt.Transform(xDoc.CreateReader(), wr);
            }

            return XamlReader.Load(doc.CreateReader()) as FlowDocument;
        }

        /// <summary>
        /// Uses the same XML, XSLT and XAML pipeline as Ticket, but the built-in invoice template
        /// can be replaced by a file on disk.
        /// </summary>
        public FlowDocument Factura(ixsaNex.Pridabex.Data.Entities.Factura factura)
        {
            XDocument xDoc = LoadFactura(factura);

            var txt = Reports.Plantillas.Factura;
            // The override applies only when the configured folder exists and GetFiles finds
            // InvoiceTemplate.xslt in it; otherwise the built-in text in txt is kept.
            if (Directory.Exists(ixsaNex.Pridabex.Biz.Consts.COMMON_REPORTS_TEMPLATE_FILE) &&
                Directory.GetFiles(ixsaNex.Pridabex.Biz.Consts.COMMON_REPORTS_TEMPLATE_FILE, "InvoiceTemplate.xslt").Length > 0)
            {
                // The path is plain concatenation with no separator added, so
                // COMMON_REPORTS_TEMPLATE_FILE must end with a directory separator for this to
                // open the file that GetFiles found.
                using (var sw = new StreamReader(string.Format(CultureInfo.CurrentCulture, "{0}{1}", ixsaNex.Pridabex.Biz.Consts.COMMON_REPORTS_TEMPLATE_FILE, "InvoiceTemplate.xslt")))
                {
                    txt = sw.ReadToEnd();
                }
            }

            XDocument doc = new XDocument();
            using (XmlWriter wr = doc.CreateWriter())
            {
                XslCompiledTransform xslt = new XslCompiledTransform();
                using (XmlReader reader = XmlReader.Create(new StringReader(txt)))
                {
                    xslt.Load(reader);
                }

                xslt.Transform(xDoc.CreateReader(), wr);
            }

            return XamlReader.Load(doc.CreateReader()) as FlowDocument;
        }

        /// <summary>
        /// Builds a receipt for a customer balance movement with the built-in payment template,
        /// using the same pipeline as Ticket.
        /// </summary>
        public FlowDocument Justificante(ixsaNex.Pridabex.Data.Entities.ClienteSaldoMovimiento mov)
        {
            XDocument xDoc = LoadJustificante(mov);

            XDocument doc = new XDocument();
            using (XmlWriter wr = doc.CreateWriter())
            {
                XslCompiledTransform xslt = new XslCompiledTransform();
                using (XmlReader reader = XmlReader.Create(new StringReader(Reports.Plantillas.JustificantePago)))
                {
                    xslt.Load(reader);
                }

                xslt.Transform(xDoc.CreateReader(), wr);
            }

            return XamlReader.Load(doc.CreateReader()) as FlowDocument;
        }

        #region "Impresión Ticket"

        /// <summary>
        /// Filled on the first header build and then reused, so company changes made after the
        /// first print through this instance are not picked up.
        /// </summary>
        private ixsaNex.Pridabex.Data.Entities.EmpresaRow _empresa = null;
        /// <summary>
        /// Builds the company block shared by all three document kinds. The first call triggers the
        /// service lookup.
        /// </summary>
        private XElement XElement_Cabecera()
        {
            if (_empresa == null)
            {
                _empresa = Service.Sistema.GetEmpresa();
            }

            return new XElement(
                        "Cabecera",
                        new XElement(
                          "Empresa",
                          new XElement("Nombre", _empresa.Nombre),
                          new XElement("Direccion", _empresa.Direccion),
                          new XElement("CP", _empresa.Cp),
                          new XElement("Ciudad", _empresa.Ciudad),
                          new XElement("Poblacion", _empresa.Poblacion),
                          new XElement("CIF", _empresa.Cif),
                          new XElement("Telefono", _empresa.Telefono)));
        }


        /// <summary>
        /// Picks the footer user in priority order: the employee behind an explicit key, then the
        /// current security user, then empty strings. The name is "Nombre Apellidos" trimmed, so a
        /// missing surname leaves no trailing space, and with neither source the User attribute is
        /// an empty string.
        /// </summary>
        static XElement XElement_Pie(ixsaNex.Pridabex.Data.Entities.EmpleadoRowKey empKey)
        {
            string nombre = string.Empty;
            string apellidos = string.Empty;

            if (empKey != null)
            {
                // The returned employee is used without a null check.
                var emp = Service.Centro.GetEmpleado(empKey);
                nombre = emp.Nombre;
                apellidos = emp.Apellidos;
            }
            else if (Security.Current != null)
            {
                nombre = Security.Current.Nombre;
                apellidos = Security.Current.Apellidos;
            }

            return new XElement(
                      "Pie",
                      new XAttribute("User", string.Format(CultureInfo.CurrentCulture, "{0} {1}", nombre, apellidos).Trim()));
        }
        #endregion

        #region "Ticket"

        /// <summary>
        /// The footer shows the employee who closed the ticket when one is set, otherwise the
        /// ticket's own employee. The key built here is never null, so tickets never fall back to
        /// the current security user.
        /// </summary>
        private XDocument LoadTicket(TicketItem ticket)
        {
            var empKey = new ixsaNex.Pridabex.Data.Entities.EmpleadoRowKey();
            empKey.EmpleadoID = ticket.EmpleadoCierreID.HasValue ? ticket.EmpleadoCierreID.Value : ticket.EmpleadoID;

            // All three document kinds use the "Ticket" root and "Documento" element names, so
            // every template matches the same outer structure.
            return new XDocument(
                        new XDeclaration("1.0", "utf-8", null),
                        new XElement(
                            "Ticket",
                            new XElement(
                                "Documento",
                                XElement_Cabecera(),
                                XElement_Ticket(ticket),
                                XElement_Pie(empKey))
                        ));
        }

        /// <summary>
        /// Builds the ticket's "Datos" element. SubTotalName uses the Total label when SubTotal
        /// equals Total, so the template shows only one label when no discount applies. Child
        /// elements are appended in a fixed order: lines, discount lines, taxes, then payments.
        /// </summary>
        private XElement XElement_Ticket(TicketItem ticket)
        {
            XElement root = new XElement(
                                "Datos",
                                new XAttribute("DefinicionDocumentoVenta", Parameters.Default.DefinicionDocumentoVenta + " "),
                                new XAttribute("NumTicket", ticket.TicketCode),
                                new XAttribute("Fecha", ticket.Fecha.ToString("g", CultureInfo.CurrentCulture)),
                                new XAttribute("SubTotal", ticket.SubTotal.ToString("N", CultureInfo.CurrentCulture)),
                                new XAttribute("Total", ticket.Total.ToString("N", CultureInfo.CurrentCulture)),
                                new XAttribute("SubTotalName", (ticket.Total == ticket.SubTotal) ? TR.Total : TR.SUBTOTAL),
                                new XAttribute("Cliente", string.Format(CultureInfo.CurrentCulture, "{0} {1}", ticket.Cliente.Nombre, ticket.Cliente.Apellidos)),
                                new XAttribute("Nif", ticket.Cliente.Nif));

            // Optional attributes such as this one are added only when they have a value, so the
            // template can test whether the attribute is present.
            if (!string.IsNullOrEmpty(ticket.TicketCodeOriginal))
            {
                root.Add(new XAttribute("NumTicketOriginal", ticket.TicketCodeOriginal));
            }

            // The balance attribute is left out when the balance is null or exactly zero; the
            // points attribute below follows the same rule.
            if (ticket.Cliente.Saldo.HasValue && ticket.Cliente.Saldo != 0m)
            {
                root.Add(new XAttribute("Saldo", ticket.Cliente.Saldo.Value.ToString("N", CultureInfo.CurrentCulture)));
            }

            if (ticket.Cliente.Puntos != null)
            {
                if (ticket.Cliente.Puntos != 0)
                {
                    root.Add(new XAttribute("Puntos", ticket.Cliente.Puntos.Value.ToString("N", CultureInfo.CurrentCulture)));
                }
            }

            XElement_Ticket_Lineas(root, ticket);
            XElement_Ticket_Descuentos(root, ticket);
            XElement_Ticket_Taxes(root, ticket);
            XElement_Ticket_Pagos(root, ticket);

            return root;
        }

        /// <summary>
        /// Emits discount lines only when Total differs from SubTotal. Every value is written
        /// negative so the template can list it as a deduction.
        /// </summary>
        static void XElement_Ticket_Descuentos(XElement root, TicketItem ticket)
        {
            if (ticket.Total != ticket.SubTotal)
            {
                if (ticket.DescuentoGeneral != 0)
                {
                    // The general discount is a percentage of SubTotal, rounded to 2 places with
                    // banker's rounding. For example, SubTotal 10.25 at 10% gives -1.025, which
                    // rounds to -1.02.
                    decimal descGen = decimal.MinusOne * (ticket.SubTotal * (decimal)ticket.DescuentoGeneral / new decimal(100));
                    root.Add(
                        new XElement(
                            "DescLine",
                            new XAttribute(
                              "descName",
                              string.Format(CultureInfo.CurrentCulture, TR.Ticket_Descuento, ticket.DescuentoGeneral.ToString(CultureInfo.CurrentCulture))),
                            new XAttribute("descValue", Decimal.Round(descGen, 2, MidpointRounding.ToEven).ToString("N", CultureInfo.CurrentCulture))));
                }

                // The points deduction is capped at SubTotal. For example, points of 30 against a
                // SubTotal of 20 shows -20.
                if (ticket.PagoPorPuntos > decimal.Zero)
                {
                    root.Add(
                        new XElement(
                            "DescLine",
                            new XAttribute("descName", TR.Ticket_PagoPorPuntos),
                            new XAttribute("descValue", (decimal.MinusOne * Math.Min(ticket.PagoPorPuntos, ticket.SubTotal)).ToString("N", CultureInfo.CurrentCulture))));
                }

                // The invitation is shown only if points leave something to cover, and it is
                // capped at that remainder. For example, SubTotal 20, points 15 and invitation 10
                // shows -5.
                if (ticket.Invitacion > decimal.Zero && ticket.SubTotal - ticket.PagoPorPuntos > decimal.Zero)
                {
                    root.Add(
                        new XElement(
                            "DescLine",
                            new XAttribute("descName", TR.Ticket_Invitacion),
                            new XAttribute("descValue", (decimal.MinusOne * Math.Min(ticket.Invitacion, ticket.SubTotal - ticket.PagoPorPuntos)).ToString("N", CultureInfo.CurrentCulture))));
                }
            }
        }

        /// <summary>
        /// Writes one TicketLine per ticket line. No TicketLines element is added when the ticket
        /// has no lines.
        /// </summary>
        static void XElement_Ticket_Lineas(XElement root, TicketItem ticket)
        {
            if (ticket.Lineas.Count > 0)
            {
                XElement lines = new XElement("TicketLines");
                foreach (TicketItemLine line in ticket.Lineas)
                {
                    // Bonus units are not charged. For example, Cantidad 3, Bonificacion 1 and Pvp
                    // 2.50 give a quantity of 2 and a Subtotal of 5.00.
                    int cantidad = line.Cantidad - line.Bonificacion;
                    double subTotal = Convert.ToDouble(line.Pvp * cantidad);
                    XElement el = new XElement(
                        "TicketLine",
                        new XAttribute("Articulo", line.Nombre),
                        new XAttribute("PVP", line.Pvp.ToString("N", CultureInfo.CurrentCulture)),
                        new XAttribute("Cantidad", string.Format(CultureInfo.CurrentCulture, "{0}", cantidad)),
                        new XAttribute("Subtotal", subTotal.ToString("N", CultureInfo.CurrentCulture)));
                    // The discount value is a negative percentage of the line subtotal, for
                    // example 20% of 5.00 gives -1.00. The element name switches to
                    // DescuentoPorBono when the line is tied to a service bono.
                    if (line.Descuento > 0)
                    {
                        double dtoTotal = 0 - subTotal * line.Descuento / 100;
                        el.Add(
                            new XElement(
                                line.ClienteServicioBonoID.HasValue ? "DescuentoPorBono" : "Descuento",
                                new XAttribute("Porcentaje", string.Format(CultureInfo.CurrentCulture, "{0}%", line.Descuento)),
                                new XAttribute("Valor", dtoTotal.ToString("N", CultureInfo.CurrentCulture))));
                    }

                    lines.Add(el);
                }

                root.Add(lines);
            }
        }

        /// <summary>
        /// Groups ticket lines by tax rate into a list kept in ascending rate order, then writes
        /// one TaxLine per rate plus totals on the parent element. Each line's taxable base is
        /// TotalLinea minus TotalImpuesto.
        /// </summary>
        static void XElement_Ticket_Taxes(XElement root, TicketItem ticket)
        {
            List<TaxLine> lst = new List<TaxLine>();

            foreach (TicketItemLine line in ticket.Lineas)
            {
                decimal baseImp = (line.TotalLinea - line.TotalImpuesto);
                // A linear search stops at the first entry whose rate is greater than or equal to
                // the line's rate, which is the merge or insert position. For example, rates 21,
                // 10, 21 and 4 arrive in that order: the list becomes [21], then [10, 21], then 21
                // merges at index 1, then 4 goes in at index 0, giving [4, 10, 21].
                int i = 0;
                for (; i < lst.Count; i++)
                {
                    if (lst[i].Iva >= line.PorcImpuesto)
                    {
                        break;
                    }
                }

                if (i < lst.Count && lst[i].Iva == line.PorcImpuesto)
                {
                    lst[i].BaseImponible += baseImp;
                    lst[i].Importe += line.TotalImpuesto;
                }
                else
                {
                    TaxLine tl = new TaxLine()
                    {
                        Iva = line.PorcImpuesto,
                        BaseImponible = baseImp,
                        Importe = line.TotalImpuesto
                    };
                    // When no entry has a higher rate, i equals Count and the new rate is appended
                    // at the end.
                    if (i != lst.Count)
                    {
                        lst.Insert(i, tl);
                    }
                    else
                    {
                        lst.Add(tl);
                    }
                }
            }

            // No TaxesLines element is added when there are no lines. Base and Importe on the
            // parent are the sums over all rates.
            if (lst.Count > 0)
            {
                XElement lines = new XElement("TaxesLines");
                decimal totalBase = 0m, totalTax = 0m;

                foreach (TaxLine line in lst)
                {
                    lines.Add(
                        new XElement(
                            "TaxLine",
                            new XAttribute("IVA", string.Format(CultureInfo.CurrentCulture, "{0}%", line.Iva)),
                            new XAttribute("Base", line.BaseImponible.ToString("N", CultureInfo.CurrentCulture)),
                            new XAttribute("Importe", line.Importe.ToString("N", CultureInfo.CurrentCulture))));
                    totalBase += line.BaseImponible;
                    totalTax += line.Importe;
                }

                lines.Add(new XAttribute("Base", totalBase.ToString("N", CultureInfo.CurrentCulture)));
                lines.Add(new XAttribute("Importe", totalTax.ToString("N", CultureInfo.CurrentCulture)));

                root.Add(lines);
            }
        }

        /// <summary>
        /// Sums the payments by type, then writes payment lines while tracking how much of the
        /// total is still uncovered. Payment types not listed in the switch are ignored.
        /// </summary>
        static void XElement_Ticket_Pagos(XElement root, TicketItem ticket)
        {
            if (ticket.Pagos.Count > 0)
            {
                XElement lines = new XElement("PaymentLines");
                decimal cambio = 0, efectivo = 0, tarjeta = 0, talon = 0, invitacion = 0, credito = 0, puntosP = 0;
                foreach (ixsaNex.Pridabex.Data.Entities.TicketPagoRow pago in ticket.Pagos)
                {
                    switch ((TipoPago)pago.PagoTipoID)
                    {
                        case TipoPago.Credito:
                            credito += pago.Importe;
                            break;
                        case TipoPago.Efectivo:
                            // For cash, and for a second currency handled the same way, efectivo
                            // is the amount handed over (Importe plus change) and cambio is
                            // tracked separately. For example, Importe 17 with Cambio 3 gives
                            // efectivo 20 and cambio 3.
                            cambio += pago.Cambio.HasValue ? pago.Cambio.Value : decimal.Zero;
                            efectivo += (pago.Importe) + (pago.Cambio.HasValue ? pago.Cambio.Value : decimal.Zero);
                            break;
                        case TipoPago.Invitacion:
                            invitacion += pago.Importe;
                            break;
                        case TipoPago.Tarjeta:
                            tarjeta += pago.Importe;
                            break;
                        case TipoPago.Talon:
                            talon += pago.Importe;
                            break;
                        case TipoPago.Puntos:
                            puntosP += pago.Importe;
                            break;
                        case TipoPago.SegundaMoneda:
                            cambio += pago.Cambio.HasValue ? pago.Cambio.Value : decimal.Zero;
                            efectivo += (pago.Importe) + (pago.Cambio.HasValue ? pago.Cambio.Value : decimal.Zero);
                            break;
                        default:
                            break;
                    }
                }

                // Ticket-level points and invitation amounts are added to any recorded as payment
                // rows, so both sources show in one line each.
                puntosP += ticket.PagoPorPuntos;
                invitacion += ticket.Invitacion;

                // toTotalPay is the uncovered remainder. It later limits, and can suppress, the
                // points and invitation lines.
                decimal toTotalPay = ticket.Total;

                // A negative credit means the customer also paid off debt. The receipt shows the
                // sale total, the debt paid, their sum as the amount to pay, and a blank spacer
                // line. For example, Total 50 with credito -20 shows 20 of debt and 70 to pay.
                if (credito < 0)
                {
                    lines.Add(
                     new XElement(
                             "PaymentLine",
                             new XAttribute("TipoPago", TR.PRINT_TICKET_TotalVenta),
                             new XAttribute("TotalTipoPago", ticket.Total.ToString("N", CultureInfo.CurrentCulture))));

                    lines.Add(
                        new XElement(
                                "PaymentLine",
                                new XAttribute("TipoPago", TR.PRINT_TICKET_PagoDeuda),
                                new XAttribute("TotalTipoPago", (-credito).ToString("N", CultureInfo.CurrentCulture))));

                    toTotalPay += -credito;
                    lines.Add(new XElement(
                                    "PaymentLine",
                                    new XAttribute("TipoPago", TR.PRINT_TICKET_TotalAPagar),
                                    new XAttribute("TotalTipoPago", toTotalPay.ToString("N", CultureInfo.CurrentCulture))));

                    lines.Add(new XElement(
                                    "PaymentLine",
                                    new XAttribute("TipoPago", String.Empty),
                                    new XAttribute("TotalTipoPago", String.Empty)));
                }
                else if (credito > 0)
                {
                    // A positive credit is shown as an on-account amount and is removed from what
                    // is still owed.
                    lines.Add(
                        new XElement(
                                "PaymentLine",
                                new XAttribute("TipoPago", TR.PagoACuenta),
                                new XAttribute("TotalTipoPago", credito.ToString("N", CultureInfo.CurrentCulture))));
                    toTotalPay -= credito;
                }

                // The change line is always written together with the cash line, even when the
                // change is zero.
                if (efectivo != 0)
                {
                    lines.Add(
                        new XElement(
                                "PaymentLine",
                                new XAttribute("TipoPago", TR.PagoEfectivo),
                                new XAttribute("TotalTipoPago", efectivo.ToString("N", CultureInfo.CurrentCulture))));
                    lines.Add(
                        new XElement(
                                "PaymentLine",
                                new XAttribute("TipoPago", TR.Cambio),
                                new XAttribute("TotalTipoPago", cambio.ToString("N", CultureInfo.CurrentCulture))));
                    // Only the net cash, the amount handed over minus the change, counts toward
                    // covering the total.
                    toTotalPay -= (efectivo - cambio);
                }
                if (tarjeta != 0)
                {
                    lines.Add(
                        new XElement(
                                "PaymentLine",
                                new XAttribute("TipoPago", TR.PagoTarjeta),
                                new XAttribute("TotalTipoPago", tarjeta.ToString("N", CultureInfo.CurrentCulture))));
                    toTotalPay -= tarjeta;
                }
                if (talon != 0)
                {
                    lines.Add(
                        new XElement(
                                "PaymentLine",
                                new XAttribute("TipoPago", TR.PagoTalon),
                                new XAttribute("TotalTipoPago", talon.ToString("N", CultureInfo.CurrentCulture))));
                    toTotalPay -= talon;
                }

                // The points line shows only the part still needed. For example, with 5 remaining
                // and 8 in points it shows 5.
                if (toTotalPay > 0 && puntosP != 0)
                {
                    lines.Add(
                            new XElement(
                                    "PaymentLine",
                                    new XAttribute("TipoPago", TR.PagoPuntos),
                                    new XAttribute("TotalTipoPago", System.Math.Min(puntosP, toTotalPay).ToString("N", CultureInfo.CurrentCulture))));
                    // The full points amount is subtracted, not the capped one, so in the example
                    // above toTotalPay becomes -3 and the invitation line below is skipped.
                    toTotalPay -= puntosP;
                }

                if (toTotalPay > 0 && invitacion != 0)
                {
                    lines.Add(
                            new XElement(
                                    "PaymentLine",
                                    new XAttribute("TipoPago", TR.PagoInvitacion),
                                    new XAttribute("TotalTipoPago", System.Math.Min(invitacion, toTotalPay).ToString("N", CultureInfo.CurrentCulture))));
                    toTotalPay -= invitacion;
                }

                // The element is added whenever there are payment rows, even if none of the
                // conditions above wrote a line.
                root.Add(lines);
            }
        }
        #endregion


        #region "Factura"

        /// <summary>
        /// An invoice is wrapped in the same "Ticket/Documento" shape as a ticket. A null
        /// EmpleadoRowKey makes the footer fall back to the current security user.
        /// </summary>
        private XDocument LoadFactura(ixsaNex.Pridabex.Data.Entities.Factura factura)
        {
            return new XDocument(
                        new XDeclaration("1.0", "utf-8", null),
                        new XElement(
                            "Ticket",
                            new XElement(
                                "Documento",
                                XElement_Cabecera(),
                                XElement_Factura(factura),
                                XElement_Pie(factura.EmpleadoRowKey))
                        ));
        }

        /// <summary>
        /// Unlike tickets, invoice amounts use the currency format "C". SubTotal is derived as
        /// Total minus tax, for example Total 121 with 21 tax gives 100.
        /// </summary>
        private XElement XElement_Factura(ixsaNex.Pridabex.Data.Entities.Factura factura)
        {
            XElement root = new XElement(
                                "Datos",
                                new XAttribute("DefinicionDocumentoVenta", TR.DefinicionDocumentoFactura + " "),
                                new XAttribute("NumTicket", factura.FacturaCode),
                                new XAttribute("Fecha", factura.FechaHora.ToString("g", CultureInfo.CurrentCulture)),
                                new XAttribute("SubTotal", (factura.Total - factura.ImporteImpuesto).ToString("C", CultureInfo.CurrentCulture)),
                                new XAttribute("Total", factura.Total.ToString("C", CultureInfo.CurrentCulture)),
                                new XAttribute("Cliente", factura.ClienteNombreApellidos),
                                new XAttribute("Nif", factura.ClienteNif),
                                new XAttribute("Domicilio", factura.ClienteDomicilio),
                                new XAttribute("Poblacion", factura.ClientePoblacion),
                                new XAttribute("Provincia", factura.ClienteProvincia),
                                new XAttribute("CodigoPostal", factura.ClienteCP));

            XElement_Factura_Lineas(root, factura);
            XElement_Factura_Taxes(root, factura);

            return root;
        }

        /// <summary>
        /// Invoice lines have no discount elements. PU is written with four decimals, while
        /// Subtotal uses currency format on the net quantity (Cantidad minus Bonificacion).
        /// </summary>
        static void XElement_Factura_Lineas(XElement root, ixsaNex.Pridabex.Data.Entities.Factura factura)
        {
            if (factura.Lineas.Count > 0)
            {
                XElement lines = new XElement("FacturaLines");
                foreach (ixsaNex.Pridabex.Data.Entities.FacturaLinea line in factura.Lineas)
                {
                    int cantidad = line.Cantidad - line.Bonificacion;
                    double subTotal = Convert.ToDouble(line.PU * cantidad);
                    XElement el = new XElement(
                        "FacturaLine",
                        new XAttribute("Articulo", line.ItemName),
                        new XAttribute("PU", line.PU.ToString("0.0000", CultureInfo.CurrentCulture)),
                        new XAttribute("Cantidad", string.Format(CultureInfo.CurrentCulture, "{0}", cantidad)),
                        new XAttribute("Subtotal", subTotal.ToString("C", CultureInfo.CurrentCulture)));

                    lines.Add(el);
                }

                root.Add(lines);
            }
        }

        /// <summary>
        /// Uses the same ascending rate grouping as the ticket tax table, with the base again taken
        /// as TotalLinea minus TotalImpuesto.
        /// </summary>
        static void XElement_Factura_Taxes(XElement root, ixsaNex.Pridabex.Data.Entities.Factura factura)
        {
            List<TaxLine> lst = new List<TaxLine>();

            foreach (ixsaNex.Pridabex.Data.Entities.FacturaLinea line in factura.Lineas)
            {
                decimal baseImp = (line.TotalLinea - line.TotalImpuesto);
                int i = 0;
                for (; i < lst.Count; i++)
                {
                    if (lst[i].Iva >= line.PorcImpuesto)
                    {
                        break;
                    }
                }

                if (i < lst.Count && lst[i].Iva == line.PorcImpuesto)
                {
                    lst[i].BaseImponible += baseImp;
                    lst[i].Importe += line.TotalImpuesto;
                }
                else
                {
                    TaxLine tl = new TaxLine()
                    {
                        Iva = line.PorcImpuesto,
                        BaseImponible = baseImp,
                        Importe = line.TotalImpuesto
                    };
                    if (i != lst.Count)
                    {
                        lst.Insert(i, tl);
                    }
                    else
                    {
                        lst.Add(tl);
                    }
                }
            }

            if (lst.Count > 0)
            {
                XElement lines = new XElement("TaxesLines");
                decimal totalBase = 0m, totalTax = 0m;

                foreach (TaxLine line in lst)
                {
                    // Each line carries the base inside the IVA text, such as "21% (100.00)" in a
                    // culture using a point separator, instead of a separate Base attribute. The
                    // totals on the parent still use the "N" format.
                    lines.Add(
                        new XElement(
                            "TaxLine",
                            new XAttribute("IVA", string.Format(CultureInfo.CurrentCulture, "{0}% ({1:N})", line.Iva, line.BaseImponible)),
                            new XAttribute("Importe", line.Importe.ToString("C", CultureInfo.CurrentCulture))));
                    totalBase += line.BaseImponible;
                    totalTax += line.Importe;
                }

                lines.Add(new XAttribute("Base", totalBase.ToString("N", CultureInfo.CurrentCulture)));
                lines.Add(new XAttribute("Importe", totalTax.ToString("N", CultureInfo.CurrentCulture)));

                root.Add(lines);
            }
        }

        #endregion

        #region "Justificante de pago"

        /// <summary>
        /// A null key makes the footer show the current security user, or an empty name when there
        /// is none.
        /// </summary>
        private XDocument LoadJustificante(ixsaNex.Pridabex.Data.Entities.ClienteSaldoMovimiento mov)
        {
            return new XDocument(
                        new XDeclaration("1.0", "utf-8", null),
                        new XElement(
                            "Ticket",
                            new XElement(
                                "Documento",
                                XElement_Cabecera(),
                                XElement_Justificante(mov),
                                XElement_Pie(null))
                        ));
        }

        /// <summary>
        /// The customer is fetched again from the service, so the name, NIF and stored balance come
        /// from current data, not from the movement.
        /// </summary>
        private XElement XElement_Justificante(ixsaNex.Pridabex.Data.Entities.ClienteSaldoMovimiento mov)
        {
            var cli = Service.Venta.GetCliente(new ixsaNex.Pridabex.Data.Entities.ClienteRowKey() { ClienteID = mov.ClienteID });
            XElement root = new XElement(
                                "Datos",
                                new XAttribute("Fecha", mov.FechaHora.ToString("g", CultureInfo.CurrentCulture)),
                                new XAttribute("Cliente", string.Format(CultureInfo.CurrentCulture, "{0} {1}", cli.Nombre, cli.Apellidos)),
                                new XAttribute("Nif", cli.Nif));

            // SaldoActual is the stored balance (null counts as zero) plus the value returned by
            // ClienteSaldo_SumFromMov for this movement. SaldoAnterior adds the movement's Importe
            // back. For example, a computed saldo of -30 and Importe 20 give SaldoAnterior -10 and
            // SaldoActual -30.
            var saldo = cli.Saldo.HasValue ? cli.Saldo.Value : decimal.Zero;
            saldo += Service.Centro.ClienteSaldo_SumFromMov(new ixsaNex.Pridabex.Data.Entities.ClienteSaldoMovimientoRowKey() { ClienteSaldoMovimientoID = mov.ClienteSaldoMovimientoID }); ;

            root.Add(new XAttribute("SaldoAnterior", (saldo + mov.Importe).ToString("N", CultureInfo.CurrentCulture)),
                     new XAttribute("SaldoActual", saldo.ToString("N", CultureInfo.CurrentCulture)));
            XElement_Justificante_Pagos(root, mov);

            return root;
        }

        /// <summary>
        /// Unlike the ticket version, efectivo here is Importe alone and Cambio is non-nullable.
        /// Only cash, invitation, card and points are summed; every other type is ignored.
        /// </summary>
        static void XElement_Justificante_Pagos(XElement root, ixsaNex.Pridabex.Data.Entities.ClienteSaldoMovimiento mov)
        {
            if (mov.Pagos.Count > 0)
            {
                XElement lines = new XElement("PaymentLines");
                decimal cambio = 0, efectivo = 0, tarjeta = 0, invitacion = 0, puntosP = 0;
                foreach (ixsaNex.Pridabex.Data.Entities.ClienteSaldoMovimientoPagoRow pago in mov.Pagos)
                {
                    switch ((TipoPago)pago.PagoTipoID)
                    {
                        case TipoPago.Efectivo:
                            cambio += pago.Cambio;
                            efectivo += pago.Importe;
                            break;
                        case TipoPago.Invitacion:
                            invitacion += pago.Importe;
                            break;
                        case TipoPago.Tarjeta:
                            tarjeta += pago.Importe;
                            break;
                        case TipoPago.Puntos:
                            puntosP += pago.Importe;
                            break;
                        default:
                            break;
                    }
                }

                // The cash and change lines are written even when both are zero; the other lines
                // appear only when their sum is non-zero.
                lines.Add(
                        new XElement(
                                "PaymentLine",
                                new XAttribute("TipoPago", TR.PagoEfectivo),
                                new XAttribute("TotalTipoPago", efectivo.ToString("N", CultureInfo.CurrentCulture))));
                lines.Add(
                    new XElement(
                            "PaymentLine",
                            new XAttribute("TipoPago", TR.Cambio),
                            new XAttribute("TotalTipoPago", cambio.ToString("N", CultureInfo.CurrentCulture))));

                if (tarjeta != 0)
                {
                    lines.Add(
                        new XElement(
                                "PaymentLine",
                                new XAttribute("TipoPago", TR.PagoTarjeta),
                                new XAttribute("TotalTipoPago", tarjeta.ToString("N", CultureInfo.CurrentCulture))));
                }

                if (puntosP != 0)
                {
                    lines.Add(
                            new XElement(
                                    "PaymentLine",
                                    new XAttribute("TipoPago", TR.PagoPuntos),
                                    new XAttribute("TotalTipoPago", puntosP.ToString("N", CultureInfo.CurrentCulture))));
                }

                if (invitacion != 0)
                {
                    lines.Add(
                            new XElement(
                                    "PaymentLine",
                                    new XAttribute("TipoPago", TR.PagoInvitacion),
                                    new XAttribute("TotalTipoPago", invitacion.ToString("N", CultureInfo.CurrentCulture))));
                }

                root.Add(lines);
            }
        }
        #endregion
    }
}
