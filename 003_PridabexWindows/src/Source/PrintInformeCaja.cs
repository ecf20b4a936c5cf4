/*
 * Prints a cash-register closing report with System.Drawing.Printing. The constructor picks the
 * general or ticket printer and works out the printable width, height, margins and font sizes.
 * Each Ticket overload loads the history row, computed statistics, movements and tickets into
 * fields, then calls Print, which raises PrintPage once per page. MDocumentoPrintPage draws the
 * company header and then calls TicketPrint, which lays out the opening, closing, statistics,
 * movement breakdown, per-tax billing and an optional comment. Pages are chained through
 * HasMorePages, and isFirstPage, mov, allMovs, factured and facturationInNewPage record where the
 * previous page stopped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;

namespace Pridabex.Windows.Source
{
    /// <summary>
    ///     printer fundamentals
    /// </summary>
    internal class PrintInformeCaja
    {
        /// <summary>
        ///     document to be printed
        /// </summary>
        private readonly PrintDocument m_documento;

        /// <summary>
        /// Index in movs of the first movement to draw on the next continuation page. TicketPrint
        /// sets it to i + 1 when a page fills, and the continuation loop starts from it.
        /// </summary>
        private int mov;

        /// <summary>
        /// History row of the closing being printed. Its stored totals take precedence over _info
        /// in several statistics lines, and its FechaInicio decides whether a movement's date
        /// prints as a time only.
        /// </summary>
        private CajaHistoricoRow _hist;

        /// <summary>
        /// Computed figures for the period, such as totals, ticket counts, percentages and per-tax
        /// billing data, filled by a Ticket overload before printing.
        /// </summary>
        private CajaInfo _info;

        /// <summary>
        /// Cash movements listed in the breakdown section. The first Ticket overload replaces their
        /// Concepto values with localized text before printing.
        /// </summary>
        private List<CajaEstado> movs;

        /// <summary>
        /// Tickets of the period. Only the first and last entries are read, for their codes, and
        /// the second Ticket overload sets this to an empty list.
        /// </summary>
        private List<TicketRow> _rows;

        #region Print types

        private enum TipoImpresion
        {
            Ticket,
            PresupuestoTicket,
            FichaTecnica,
            PresupuestoCompra
        }

        #endregion Print types

        #region Print Fonts

        /// <summary>
        /// Body font. When a general printer is chosen, the constructor replaces all three fonts
        /// with larger sizes: 10, 11 and 12 pt instead of 7, 8 and 9 pt.
        /// </summary>
        private Font fuente;

        private Font fuenteTitulo;

        private Font fuenteDatosEmpresa;

        #endregion Print Fonts

        #region Print size

        /// <summary>
        ///     Ancho máximo del papel
        /// </summary>
        private int anchomaximopapel;

        /// <summary>
        ///     Alto máximo del papel
        /// </summary>
        private int altomaximopapel;

        /// <summary>
        ///     Es una impresora de tickets
        /// </summary>
        private bool isImpresoraTicket;

        /// <summary>
        ///     Margen izquierdo del documento
        /// </summary>
        private int marginLeft = 0;

        /// <summary>
        ///     Margen superior del documento
        /// </summary>
        private int marginTop = 0;

        #endregion Print size

        /// <summary>
        /// Set once the per-tax billing section has been drawn, so a later page does not draw it
        /// again.
        /// </summary>
        private bool factured;

        /// <summary>
        /// Becomes true when the last movement has been drawn or when there are none. Both the
        /// billing section and the continuation pages wait on it.
        /// </summary>
        private bool allMovs;

        /// <summary>
        /// True while the billing section is pushed to the next page. It also stops the divider
        /// after the movement list from being drawn on that next page.
        /// </summary>
        private bool facturationInNewPage;

        /// <summary>
        /// Closing comment printed under the report. The second Ticket overload sets it to an empty
        /// string, so nothing is printed then.
        /// </summary>
        private string commentTicket;

        /// <summary>
        /// Chooses between the full report (true) and a continuation page (false) in TicketPrint.
        /// These paging fields get their starting values only from field initialisers and are
        /// changed only in TicketPrint; neither Ticket overload resets them.
        /// </summary>
        private bool isFirstPage = true;

        /// <summary>
        /// Any tipoImpresora containing "General" selects the general printer and uses that page's
        /// margins. Any other value selects the ticket printer and the configured ticket width.
        /// </summary>
        public PrintInformeCaja(string tipoImpresora)
        {
            fuente = new Font("Microsoft Sans Serif", 7, FontStyle.Regular, GraphicsUnit.Point);
            fuenteTitulo = new Font("Microsoft Sans Serif", 8, FontStyle.Bold, GraphicsUnit.Point);
            fuenteDatosEmpresa = new Font("Microsoft Sans Serif", 9, FontStyle.Regular, GraphicsUnit.Point);

            // Create a new PrintDocument to print with.
            m_documento = new PrintDocument();

            #region Seleccionar la impresora asociada segun el tipo

            string impresora = tipoImpresora;
            string nombreimpresora = string.Empty;
            // The same Contains test is repeated further down to choose page metrics, so the
            // printer choice and the layout always agree.
            if (impresora.Contains("General"))
            {
                // Tomamos de los parámetros la impresora por defecto
                nombreimpresora = Parameters.Default.ImpresoraGeneral;
                isImpresoraTicket = false;
            }
            else
            {
                // Tomamos de los parámetros la impresora por defecto
                nombreimpresora = Parameters.Default.ImpresoraTickets;
                isImpresoraTicket = true;
            }

            bool enc = false;

            // Exact, case-sensitive match against the installed printer names. The loop keeps
            // going after a match, which does not change the outcome.
            foreach (string s in PrinterSettings.InstalledPrinters)
            {
                if (s.Equals(nombreimpresora))
                {
                    enc = true;
                }
            }

            // If the configured name is not installed, the first installed printer is used
            // instead. For example, configured "X" with installed [A, B] prints to A. With no
            // printers installed, the configured name is kept and still assigned below.
            if (!enc && PrinterSettings.InstalledPrinters.Count > 0)
            {
                nombreimpresora = PrinterSettings.InstalledPrinters[0];
            }

            // Asignamos la imprsora
            if (!string.IsNullOrEmpty(nombreimpresora))
            {
                // An empty name leaves the PrintDocument on its default printer.
                m_documento.PrinterSettings.PrinterName = nombreimpresora;
            }

            #endregion Seleccionar la impresora asociada segun el tipo

            // Replace default PrintPage event handler with our method.
            m_documento.PrintPage += MDocumentoPrintPage;

            // Realizamos un print document temporal para sacar las medidas de la página
            PrinterSettings printsettings = m_documento.PrinterSettings;

            // PageSettings Bounds and Margins are in hundredths of an inch. A Letter page of 850 x
            // 1100 with 100 margins on every side gives a printable area of 650 x 900 and an
            // origin of (100, 100).
            if (impresora.Contains("General"))
            {
                this.anchomaximopapel = printsettings.DefaultPageSettings.Bounds.Width - printsettings.DefaultPageSettings.Margins.Left - printsettings.DefaultPageSettings.Margins.Right;
                this.altomaximopapel = printsettings.DefaultPageSettings.Bounds.Height - printsettings.DefaultPageSettings.Margins.Top - printsettings.DefaultPageSettings.Margins.Bottom;
                this.marginLeft = printsettings.DefaultPageSettings.Margins.Left;
                this.marginTop = printsettings.DefaultPageSettings.Margins.Top;

                // The ticket-sized fonts created above are disposed before being replaced, so only
                // the larger set stays in use for a general printer.
                fuente.Dispose();
                fuenteTitulo.Dispose();
                fuenteDatosEmpresa.Dispose();
                fuente = new Font("Microsoft Sans Serif", 10, FontStyle.Regular, GraphicsUnit.Point);
                fuenteTitulo = new Font("Microsoft Sans Serif", 11, FontStyle.Bold, GraphicsUnit.Point);
                fuenteDatosEmpresa = new Font("Microsoft Sans Serif", 12, FontStyle.Regular, GraphicsUnit.Point);
            }
            else
            {
                // Ticket printers use a fixed origin of (5, 10). altomaximopapel has not been
                // assigned on this path, so the zero check below always gives it the page height.
                this.anchomaximopapel = Parameters.Default.AnchoTicket;
                this.marginLeft = 5;
                this.marginTop = 10;

                //Si el ancho del ticket es cero, le asignamos el de la impresora
                if (this.anchomaximopapel == 0)
                    this.anchomaximopapel = printsettings.DefaultPageSettings.Bounds.Width;

                //Si el alto del ticket es cero, le asignamos el de la impresora
                if (this.altomaximopapel == 0)
                    this.altomaximopapel = printsettings.DefaultPageSettings.Bounds.Height;
            }
        }

        /// <summary>
        ///     Gets the print document.
        /// </summary>
        /// <value>
        ///     The print document.
        /// </value>
        public PrintDocument PrintDocument
        {
            // Returns the same instance whose PrintPage is wired to MDocumentoPrintPage, so
            // printing it runs this layout and paging state. A Ticket overload must fill _hist,
            // _info, movs and _rows first.
            get { return m_documento; }
        }

        /// <summary>
        ///     imprime la caja indicada
        /// </summary>
        public void Ticket(CajaHistoricoItem cajaHistoricoItem, string comment = "")
        {
            // If the selected printer is not valid, nothing is loaded or printed and the call
            // returns silently.
            if (m_documento.PrinterSettings.IsValid)
            {
                this._hist = cajaHistoricoItem.CajaHistorico;

                this._rows = cajaHistoricoItem.Tickets;

                // The item's opening and closing dates are passed on, so the statistics cover that
                // period.
                this._info = Service.Venta.GetCajaInfo(null, cajaHistoricoItem.FechaInicio, cajaHistoricoItem.FechaCierre);

                EmpleadoRowKey empleadoRowKey = new EmpleadoRowKey { EmpleadoID = this._hist.EmpleadoInicioID };

                commentTicket = comment;

                // Movements are requested for the current cash register (CajaManager.Current.Key)
                // and for the opening employee within the same period.
                movs = Service.Venta.GetCajaEstado(CajaManager.Current.Key, empleadoRowKey, cajaHistoricoItem.FechaInicio, cajaHistoricoItem.FechaCierre);

                //arreglamos el problema de la etiqueta Haslocalize de los movimientos de caja
                for (int i = 0; i < movs.Count; i++)
                {
                    // Known concept texts are swapped for their localized resources, and any other
                    // concept is printed as stored. This has to run before Print, because
                    // TicketPrint draws Concepto as it is.
                    switch (movs[i].Concepto)
                    {
                        case "Descuadre aceptado":
                            movs[i].Concepto = TextResources.DescuadreAceptado;
                            break;

                        case "Ingreso Efectivo":
                            movs[i].Concepto = TextResources.IngresoEfectivo;
                            break;

                        case "Retirada Efectivo":
                            movs[i].Concepto = TextResources.RetiradaEfectivo;
                            break;

                        case "Apertura de Caja":
                            movs[i].Concepto = TextResources.AperturadeCaja;
                            break;

                        case "Cierre de Caja":
                            movs[i].Concepto = TextResources.CierredeCaja;
                            break;
                    }
                }

                try
                {
                    // Print raises PrintPage synchronously, once per page, until a handler leaves
                    // HasMorePages false. Any exception it throws is caught here, and the call
                    // simply returns.
                    this.m_documento.Print();
                }
                catch
                {
                    //Error de impresión
                }
            }
        }

        /// <summary>
        ///     imprime la última caja cerrada
        /// </summary>
        public void Ticket(CajaRowKey cajaRowKey)
        {
            if (m_documento.PrinterSettings.IsValid)
            {
                #region Datos del ticket

                // Takes the most recent history row for the given cash register. GetCajaInfo and
                // GetCajaEstado then receive only its opening date, with null as the end.
                this._hist = Service.Venta.GetUltimoCajaHistorico(cajaRowKey);

                this._info = Service.Venta.GetCajaInfo(null, this._hist.FechaInicio, null);

                EmpleadoRowKey empleadoRowKey = new EmpleadoRowKey { EmpleadoID = this._hist.EmpleadoInicioID };

                // The movements come from CajaManager.Current.Key, while the history row comes
                // from the cajaRowKey passed in.
                this.movs = Service.Venta.GetCajaEstado(CajaManager.Current.Key, empleadoRowKey, this._hist.FechaInicio, null);
                // With no tickets and no comment, this overload prints neither the first/last
                // ticket lines nor the closing comment.
                this._rows = new List<TicketRow>();
                commentTicket = "";

                #endregion Datos del ticket

                //Escribimos en el ticket
                try
                {
                    // Unlike the other overload, an exception from Print is rethrown to the
                    // caller.
                    this.m_documento.Print();
                }
                catch
                {
                    //Error de impresión
                    throw;
                }
            }
        }

        /// <summary>
        ///     Raises the <see cref="E:PrintPage" /> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PrintPageEventArgs" /> instance containing the event data.</param>
        private void MDocumentoPrintPage(object sender, PrintPageEventArgs e)
        {
            // Every page, continuation pages included, gets the company header first. TicketPrint
            // then draws from a fixed 140-unit offset below the top margin.
            this.Encabezado(e);

            this.TicketPrint(e);
        }

        private void Encabezado(PrintPageEventArgs e)
        {
            // The company row is read again for each page.
            EmpresaRow dsempresa = Service.Sistema.GetEmpresa();
            string nombre = dsempresa.Nombre;
            string direccion = dsempresa.Cif;
            // Going by the assignments, the lines drawn are Nombre, Cif, Direccion, then Cp with
            // Ciudad, then Telefono.
            string ciudad = dsempresa.Direccion;
            string provincia = dsempresa.Cp;
            string pais = dsempresa.Ciudad;
            string telefono = dsempresa.Telefono;

            // Text is centered, and text wider than the rectangle is cut with an ellipsis instead
            // of wrapping.
            var formatostringcentro = new StringFormat();
            formatostringcentro.Alignment = StringAlignment.Center;
            formatostringcentro.Trimming = StringTrimming.EllipsisCharacter;

            // A sample string is measured only to get one line's height in this font, which
            // becomes the rectangle height.
            SizeF size0 = e.Graphics.MeasureString("pl", this.fuenteDatosEmpresa);

            Rectangle rec0;

            // Width rule shared with TicketPrint. Narrow ticket paper (under 300) and general
            // printers use the full width minus 10, while wider ticket paper is capped at 290. For
            // example, ticket width 400 gives 290, ticket width 280 gives 270, and a 650-wide
            // general page gives 640.
            if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                rec0 = new Rectangle(this.marginLeft, this.marginTop, this.anchomaximopapel - 10, Convert.ToInt16(size0.Height));
            else rec0 = new Rectangle(this.marginLeft, this.marginTop, 290, Convert.ToInt16(size0.Height));


            e.Graphics.DrawString(nombre, this.fuenteDatosEmpresa, Brushes.Black, rec0, formatostringcentro);
            // Lines advance by a fixed 20 units, not by the measured height, so the five lines end
            // at marginTop + 80 plus one line height.
            rec0.Y += 20;
            e.Graphics.DrawString(direccion, this.fuenteDatosEmpresa, Brushes.Black, rec0, formatostringcentro);
            rec0.Y += 20;
            e.Graphics.DrawString(ciudad, this.fuenteDatosEmpresa, Brushes.Black, rec0, formatostringcentro);
            rec0.Y += 20;
            // The fourth line joins the Cp and Ciudad values with a run of spaces.
            e.Graphics.DrawString(provincia + "       " + pais, this.fuenteDatosEmpresa, Brushes.Black, rec0, formatostringcentro);
            rec0.Y += 20;
            e.Graphics.DrawString(telefono, this.fuenteDatosEmpresa, Brushes.Black, rec0, formatostringcentro);
        }

        /// <summary>
        /// Draws the report body for one page, decides whether another page follows, and updates
        /// the paging fields the next call reads.
        /// </summary>
        private void TicketPrint(PrintPageEventArgs e)
        {
            var formatostringcentro = new StringFormat { Alignment = StringAlignment.Center };
            var formatostringderecha = new StringFormat { Alignment = StringAlignment.Far };
            Rectangle rec;

            // One key object is reused for both employee lookups; its EmpleadoID is overwritten
            // before each call.
            EmpleadoRowKey empleadoRowKey = new EmpleadoRowKey();

            // The body starts 140 units below the top margin, under the header. For example,
            // marginTop 10 gives 150.
            int heightInicio = this.marginTop + 140;

            // size0 is the height of one title line. It sizes every row rectangle and places each
            // divider 5 units below the current row.
            SizeF size0 = e.Graphics.MeasureString(TextResources.Subt, this.fuenteTitulo);

            if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                rec = new Rectangle(this.marginLeft, heightInicio, this.anchomaximopapel - 10, Convert.ToInt16(size0.Height) + 1);
            else rec = new Rectangle(this.marginLeft, heightInicio, 290, Convert.ToInt16(size0.Height) + 1);


            // The first page draws every section; later pages only continue the movement list or
            // the deferred billing section.
            if (this.isFirstPage)
            {
                // The closing ID line appears only when the history row has a closing date, and it
                // then pushes everything below it down 35.
                if (this._hist.FechaCierre != null)
                {
                    e.Graphics.DrawString(string.Format("{0}:  {1}", TextResources.CajaCierreID, this._hist.CajaHistoricoID), this.fuente, Brushes.Black, rec);
                    rec.Y += 35;
                }



                e.Graphics.DrawString(TextResources.InicioCaja, this.fuenteTitulo, Brushes.Black, rec);
                // The divider's right end matches the rectangle's right edge. On narrow or general
                // pages it is marginLeft + width - 10 (e.g. 100 + 650 - 10 = 740); otherwise it is
                // the fixed x = 295, which is 5 + 290 at the ticket origin.
                if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                    e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, (this.anchomaximopapel + this.marginLeft - 10), rec.Y + 5 + size0.Height);
                else e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, 295, rec.Y + 5 + size0.Height);
                rec.Y += 25;
                e.Graphics.DrawString(TextResources.FechaInicio, this.fuente, Brushes.Black, rec);
                // Label and value share one rectangle: the label uses the default near alignment
                // and the value the far alignment, so both land on the same line.
                e.Graphics.DrawString(this._hist.FechaInicio.ToString(), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString(TextResources.EmpleadoInicio, this.fuente, Brushes.Black, rec);

                empleadoRowKey.EmpleadoID = this._hist.EmpleadoInicioID;
                // The opening employee's name is looked up from the history row's
                // EmpleadoInicioID.
                var emple = Service.Centro.GetEmpleado(empleadoRowKey);

                e.Graphics.DrawString(emple.Nombre, this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString(TextResources.FondoInicio, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._hist.FondoCajaInicio.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);

                if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                    e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, (this.anchomaximopapel + this.marginLeft - 10), rec.Y + 5 + size0.Height);
                else e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, 295, rec.Y + 5 + size0.Height);
                rec.Y += 45;
                e.Graphics.DrawString(TextResources.CierreCaja, this.fuenteTitulo, Brushes.Black, rec);
                if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                    e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, (this.anchomaximopapel + this.marginLeft - 10), rec.Y + 5 + size0.Height);
                else e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, 295, rec.Y + 5 + size0.Height);
                rec.Y += 25;
                e.Graphics.DrawString(TextResources.FechaCierre, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._hist.FechaCierre.ToString(), fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString(TextResources.EmpleadoCierre, fuente, Brushes.Black, rec);
                // The closing employee is looked up only when one is set; otherwise the value
                // column stays blank.
                if (this._hist.EmpleadoCierreID != null)
                {
                    empleadoRowKey.EmpleadoID = (Guid)this._hist.EmpleadoCierreID;
                    emple = Service.Centro.GetEmpleado(empleadoRowKey);

                    e.Graphics.DrawString(emple.Nombre, fuente, Brushes.Black, rec, formatostringderecha);
                }
                rec.Y += 15;
                e.Graphics.DrawString(TextResources.FondoCierre, fuente, Brushes.Black, rec);
                // The closing fund is printed only when it has a value, with two decimals.
                if (this._hist.FondoCajaCierre != null)
                {
                    e.Graphics.DrawString(this._hist.FondoCajaCierre.Value.ToString("0.00"), fuente, Brushes.Black, rec, formatostringderecha);
                }

                if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                    e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, (this.anchomaximopapel + this.marginLeft - 10), rec.Y + 5 + size0.Height);
                else e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, 295, rec.Y + 5 + size0.Height);
                rec.Y += 45;
                e.Graphics.DrawString(TextResources.Estadisticas, this.fuenteTitulo, Brushes.Black, rec);
                if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                    e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, (this.anchomaximopapel + this.marginLeft - 10), rec.Y + 5 + size0.Height);
                else e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, 295, rec.Y + 5 + size0.Height);
                rec.Y += 25;
                e.Graphics.DrawString(TextResources.TotalCaja, this.fuente, Brushes.Black, rec);
                // The total in the register is the computed TotalCaja plus the opening fund. For
                // example, 500.00 + 100.00 prints 600.00.
                e.Graphics.DrawString((this._info.TotalCaja + this._hist.FondoCajaInicio).ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString("   " + TextResources.MonedaLocal, this.fuente, Brushes.Black, rec);
                rec.Y += 15;
                e.Graphics.DrawString("      " + TextResources.Efectivo_Venta, this.fuente, Brushes.Black, rec);
                // A stored total on the history row wins over the computed one. TotalEfectivo
                // 320.5 prints 320.50 whatever _info holds, and only a null stored value falls
                // back to _info.TotalEfectivo.
                e.Graphics.DrawString(this._hist.TotalEfectivo.HasValue ? this._hist.TotalEfectivo.Value.ToString("0.00") : this._info.TotalEfectivo.ToString("0.00"), fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString("      " + TextResources.FondoInicio, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._hist.FondoCajaInicio.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString("      " + TextResources.EntregaCuentaEfectivo, fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._info.TotalEntregaCuentaEfectivo.ToString("0.00"), fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString("      " + TextResources.MovCaja, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._info.TotalIngresoRetiradaEfectivo.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);

                // The second-currency lines appear only when a second currency is configured.
                if (Parameters.Default.SegundaMoneda != string.Empty)
                {
                    rec.Y += 15;
                    e.Graphics.DrawString("   " + TextResources.SegundaMonedaPrint, this.fuente, Brushes.Black, rec);
                    // The ISO code is taken from two characters past the first dash, so "Dollar -
                    // USD" yields "USD". Without a dash, IndexOf returns -1 and the text from
                    // index 1 onward is used.
                    string isocode = Parameters.Default.SegundaMoneda.Substring((Parameters.Default.SegundaMoneda.IndexOf("-") + 2));
                    rec.Y += 15;
                    e.Graphics.DrawString("      " + string.Format(TextResources.SegundaMoneda_Venta, isocode), fuente, Brushes.Black, rec);
                    e.Graphics.DrawString(this._info.TotalEfectivoSegundaMoneda.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                    rec.Y += 15;
                    e.Graphics.DrawString("      " + String.Format(TextResources.MovCajaSegundaMoneda, isocode), this.fuente, Brushes.Black, rec);
                    e.Graphics.DrawString(this._info.TotalIngresoRetiradaEfectivoSegundaMoneda.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                }

                rec.Y += 15;
                e.Graphics.DrawString(TextResources.EntregaCuentaTarjeta, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._info.TotalEntregaCuentaTarjeta.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString(TextResources.TotalVentas, fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._hist.TotalVentas.HasValue ? this._hist.TotalVentas.Value.ToString("0.00") : this._info.TotalVentas.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString("   " + TextResources.Efectivo, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._hist.TotalEfectivo.HasValue ? this._hist.TotalEfectivo.Value.ToString("0.00") : this._info.TotalEfectivo.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString("   " + TextResources.Tarjeta, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._hist.TotalTarjeta.HasValue ? this._hist.TotalTarjeta.Value.ToString("0.00") : this._info.TotalTarjeta.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString("   " + TextResources.ACredito, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._hist.TotalSaldos.HasValue ? this._hist.TotalSaldos.Value.ToString("0.00") : this._info.TotalSaldos.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString("   " + TextResources.Invitaciones, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._hist.TotalInvitaciones.HasValue ? this._hist.TotalInvitaciones.Value.ToString("0.00") : this._info.TotalInvitaciones.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString("   " + TextResources.Puntos, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._hist.TotalPuntos.HasValue ? this._hist.TotalPuntos.Value.ToString("0.00") : this._info.TotalPuntos.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                // "Otros" has no stored counterpart on the history row and always comes from
                // _info.
                e.Graphics.DrawString("   " + "Otros", this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._info.TotalOtros.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString(TextResources.NumTickets, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._info.NumTicket.ToString(), this.fuente, Brushes.Black, rec, formatostringderecha);
                // With one ticket, only the first code prints; with two or more, the first and
                // last entries of _rows print, in list order. Each label is indented by shifting X
                // by 15 and shifting back before the right-aligned code is drawn.
                if (this._rows.Count > 0)
                {
                    rec.Y += 15;
                    rec.X += 15;
                    e.Graphics.DrawString("Primer ticket", this.fuente, Brushes.Black, rec);
                    rec.X -= 15;
                    e.Graphics.DrawString(this._rows[0].TicketCode, this.fuente, Brushes.Black, rec, formatostringderecha);
                }
                if (this._rows.Count > 1)
                {
                    rec.Y += 15;
                    rec.X += 15;
                    e.Graphics.DrawString("Ultimo ticket", this.fuente, Brushes.Black, rec);
                    rec.X -= 15;
                    e.Graphics.DrawString(this._rows[this._rows.Count - 1].TicketCode, this.fuente, Brushes.Black, rec, formatostringderecha);
                }
                rec.Y += 15;
                e.Graphics.DrawString(TextResources.TicketMedio, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._info.TicketMedio.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString(TextResources.NumTicketsCancelados, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._info.NumTicketCancelados.ToString(), this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString(TextResources.VentasProductos, this.fuente, Brushes.Black, rec);
                // The % format multiplies by 100, so 0.25 prints 25% and 0.1234 prints 12.34%.
                e.Graphics.DrawString(this._info.TotalProductos.ToString("0.00") + " (" + ((float)this._info.TotalProductosPorcentaje).ToString("0.##%") + ")", this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString(TextResources.VentasServicios, this.fuente, Brushes.Black, rec);
                // The 00.##% format pads to two integer digits, so 0.05 prints 05%.
                e.Graphics.DrawString(this._info.TotalServicios.ToString("0.00") + " (" + ((float)this._info.TotalServiciosPorcentaje).ToString("00.##%") + ")", this.fuente, Brushes.Black, rec, formatostringderecha);
                rec.Y += 15;
                e.Graphics.DrawString(TextResources.VentasBonos, this.fuente, Brushes.Black, rec);
                e.Graphics.DrawString(this._info.TotalBonos.ToString("0.00") + " (" + ((float)this._info.TotalBonosPorcentaje).ToString("0.##%") + ")", this.fuente, Brushes.Black, rec, formatostringderecha);

                if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                    e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, (this.anchomaximopapel + this.marginLeft - 10), rec.Y + 5 + size0.Height);
                else e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, 295, rec.Y + 5 + size0.Height);
                rec.Y += 45;
                e.Graphics.DrawString(TextResources.DesgloseMovimientosDeCaja, this.fuenteTitulo, Brushes.Black, rec);
                if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                    e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, (this.anchomaximopapel + this.marginLeft - 10), rec.Y + 5 + size0.Height);
                else e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, 295, rec.Y + 5 + size0.Height);
                // Movement breakdown. Each row shows concept, date and amount, and the loop can
                // stop early to carry the rest over to a new page.
                for (int i = 0; i < this.movs.Count; i++)
                {
                    // The first row sits 25 below the section title to clear its divider, and the
                    // rest are 15 apart. Here the step comes before drawing, unlike in the
                    // continuation loop.
                    if (i == 0)
                        rec.Y += 25;
                    else rec.Y += 15;
                    e.Graphics.DrawString(this.movs[i].Concepto, this.fuente, Brushes.Black, rec);
                    // On ticket printers, a dated movement from the opening day shows only its
                    // time, and any other date shows the full date and time, centered in a fixed
                    // 350-wide band starting at x = 10. Otherwise the date is centered in the row
                    // rectangle.
                    if (this.movs[i].Fecha != null && this.isImpresoraTicket)
                    {
                        if (((DateTime)this.movs[i].Fecha).Date == this._hist.FechaInicio.Date)
                        {
                            e.Graphics.DrawString(((DateTime)this.movs[i].Fecha).ToLongTimeString(), fuente, Brushes.Black, new Rectangle(10, rec.Y, 350, Convert.ToInt16(size0.Height) + 1), formatostringcentro);
                        }
                        else e.Graphics.DrawString(this.movs[i].Fecha.ToString(), fuente, Brushes.Black, new Rectangle(10, rec.Y, 350, Convert.ToInt16(size0.Height) + 1), formatostringcentro);
                    }
                    else e.Graphics.DrawString(this.movs[i].Fecha.ToString(), fuente, Brushes.Black, rec, formatostringcentro);
                    e.Graphics.DrawString(this.movs[i].Importe.ToString(), fuente, Brushes.Black, rec, formatostringderecha);
                    // The page break is a fixed threshold of 969 drawing units and does not use
                    // altomaximopapel. When it is crossed, the index of the next movement is
                    // saved in mov and isFirstPage is cleared, so the next page only continues the
                    // movement list.
                    if (rec.Y > (float)969 && i < this.movs.Count - 1)
                    {
                        this.isFirstPage = false;
                        this.mov = i + 1;
                        break;
                    }
                    // Reaching the last index means every movement is on paper.
                    if (i == this.movs.Count - 1)
                    {
                        this.allMovs = true;
                    }
                }
                // An empty movement list counts as fully printed, so the billing section can
                // follow on the first page.
                this.allMovs = this.allMovs || this.movs.Count == 0;
                if (!this.allMovs)
                {
                    // HasMorePages makes the PrintDocument raise PrintPage again. That call
                    // redraws the header and, with isFirstPage now false, takes the continuation
                    // branch.
                    e.HasMorePages = true;
                    var printdoc = new PrintDocument();
                    printdoc.PrintPage += this.MDocumentoPrintPage;
                }
            }
            else
            {
                // Continuation page: only the remaining movements are drawn, under a repeated
                // section title at heightInicio + 15. When all movements are already done, for
                // example when only billing was deferred, this block is skipped and rec stays at
                // heightInicio.
                if (!this.allMovs)
                {
                    if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                        rec = new Rectangle(this.marginLeft, heightInicio, this.anchomaximopapel - 10, Convert.ToInt16(size0.Height) + 1);
                    else rec = new Rectangle(this.marginLeft, heightInicio, 290, Convert.ToInt16(size0.Height) + 1);
                    rec.Y += 15;
                    e.Graphics.DrawString(TextResources.DesgloseMovimientosDeCaja, this.fuenteTitulo, Brushes.Black, rec);
                    if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                        e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, (this.anchomaximopapel + this.marginLeft - 10), rec.Y + 5 + size0.Height);
                    else e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, 295, rec.Y + 5 + size0.Height);
                    rec.Y += 25;
                    // Resumes at the movement saved in mov when the previous page filled.
                    for (int i = this.mov; i < this.movs.Count; i++)
                    {
                        e.Graphics.DrawString(this.movs[i].Concepto, this.fuente, Brushes.Black, rec);
                        if (this.movs[i].Fecha != null && this.isImpresoraTicket)
                        {
                            if (((DateTime)this.movs[i].Fecha).Date == this._hist.FechaInicio.Date)
                            {
                                e.Graphics.DrawString(((DateTime)this.movs[i].Fecha).ToLongTimeString(), fuente, Brushes.Black, new Rectangle(10, rec.Y, 350, Convert.ToInt16(size0.Height) + 1), formatostringcentro);
                            }
                            else
                                e.Graphics.DrawString(this.movs[i].Fecha.ToString(), fuente, Brushes.Black, new Rectangle(10, rec.Y, 350, Convert.ToInt16(size0.Height) + 1), formatostringcentro);
                        }
                        else e.Graphics.DrawString(this.movs[i].Fecha.ToString(), fuente, Brushes.Black, rec, formatostringcentro);
                        e.Graphics.DrawString(this.movs[i].Importe.ToString(), fuente, Brushes.Black, rec, formatostringderecha);
                        // Here Y advances after each row, so the next row or the divider lands 15
                        // lower.
                        rec.Y += 15;
                        // Same 969 threshold as the first page. mov moves forward, so a third or
                        // later page continues from the next unprinted movement.
                        if (rec.Y > (float)969 && i < this.movs.Count - 1)
                        {
                            this.mov = i + 1;
                            break;
                        }
                        if (i == this.movs.Count - 1)
                        {
                            this.allMovs = true;
                        }
                    }
                    if (!this.allMovs)
                    {
                        e.HasMorePages = true;
                        var printdoc = new PrintDocument();
                        printdoc.PrintPage += MDocumentoPrintPage;
                    }
                }
            }

            // A divider closes the movement list unless the billing section was pushed to this
            // page.
            if (!this.facturationInNewPage)
            {
                if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                    e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, (this.anchomaximopapel + this.marginLeft - 10), rec.Y + 5 + size0.Height);
                else e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, 295, rec.Y + 5 + size0.Height);
            }
            // Billing is drawn at most once, and only after all movements are printed and when
            // there is per-tax data.
            if (this._info.DatosFacturacion != null && this._info.DatosFacturacion.Count > 0 && this.allMovs && !this.factured)
            {
                // If less than 115 units remain above altomaximopapel, the section moves to a new
                // page; with altomaximopapel 900 it moves once rec.Y exceeds 785. On that page rec
                // starts at heightInicio, the test normally fails, and the section is drawn there.
                if (rec.Y > (float)this.altomaximopapel - 115 && !this.factured && this.allMovs)
                {
                    this.isFirstPage = false;
                    e.HasMorePages = true;
                    var printdoc = new PrintDocument();
                    printdoc.PrintPage += this.MDocumentoPrintPage;
                    this.facturationInNewPage = true;
                }
                else this.facturationInNewPage = false;

                if (!this.facturationInNewPage)
                {
                    // Leaves 45 units of space before the billing title, as the other section
                    // titles do.
                    rec.Y += 45;
                    e.Graphics.DrawString(TextResources.FacturacionNombre, this.fuenteTitulo, Brushes.Black, rec);

                    if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                        e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, (this.anchomaximopapel + this.marginLeft - 10), rec.Y + 5 + size0.Height);
                    else e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, 295, rec.Y + 5 + size0.Height);
                    rec.Y += 10;

                    // Each tax gets four lines: its name, then its base, quota and total, indented
                    // and right-aligned.
                    foreach (var impuesto in this._info.DatosFacturacion)
                    {
                        rec.Y += 15;
                        e.Graphics.DrawString(impuesto.NombreImpuesto, this.fuente, Brushes.Black, rec);
                        rec.Y += 15;
                        e.Graphics.DrawString("   " + TextResources.BasePrintCaja, this.fuente, Brushes.Black, rec);
                        e.Graphics.DrawString(impuesto.FacturacionSinIVA.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                        rec.Y += 15;
                        e.Graphics.DrawString("   " + TextResources.CuotaPrinCaja, this.fuente, Brushes.Black, rec);
                        e.Graphics.DrawString(impuesto.IVA.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                        rec.Y += 15;
                        e.Graphics.DrawString("   " + TextResources.TotalPrinCaja, this.fuente, Brushes.Black, rec);
                        e.Graphics.DrawString(impuesto.FacturacionConIVA.ToString("0.00"), this.fuente, Brushes.Black, rec, formatostringderecha);
                    }

                    if (this.anchomaximopapel < 300 || this.isImpresoraTicket == false)
                        e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, (this.anchomaximopapel + this.marginLeft - 10), rec.Y + 5 + size0.Height);
                    else
                        e.Graphics.DrawLine(Pens.Black, this.marginLeft, rec.Y + 5 + size0.Height, 295, rec.Y + 5 + size0.Height);

                    // Marks billing as done so no later page repeats it.
                    this.factured = true;
                }
            }

            // Only an empty comment is skipped; any other text is printed below the report on its last page.
            if (!string.IsNullOrEmpty(this.commentTicket) && !e.HasMorePages)
            {
                rec.Y += 30;
                e.Graphics.DrawString("Comentario de cierre de caja: ", this.fuenteTitulo, Brushes.Black, rec);

                if (this.commentTicket.Length > 50)
                {
                    for (var o = 0; o < this.commentTicket.Length; o += 50)
                    {
                        rec.Y += 15;
                        string l1 = this.commentTicket.Substring(o, Math.Min(50, this.commentTicket.Length - o));
                        e.Graphics.DrawString(l1, this.fuente, Brushes.Black, rec);
                    }
                }
                else
                {
                    rec.Y += 15;
                    e.Graphics.DrawString(this.commentTicket, this.fuente, Brushes.Black, rec);
                }
            }
        }
    }
}
