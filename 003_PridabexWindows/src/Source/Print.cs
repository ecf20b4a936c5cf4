using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using DataEntity = ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Source
{
    /// <summary>
    /// Clase para imprimir los documentos
    /// </summary>
    internal class Print
    {
        #region Propiedades de Clase

        /// <summary>
        /// Indica el tipo de documento de impresión
        /// </summary>
        private enum TipoImpresion
        {
            /// <summary>
            /// Hay que imprimir un ticket de venta
            /// </summary>
            Ticket = 0,

            /// <summary>
            /// Hay que imprimir una ficha técnica
            /// </summary>
            FichaTecnica = 1,

            /// <summary>
            /// Hay que imprimir un presupuesto de compra
            /// </summary>
            PresupuestoCompra = 2,

            /// <summary>
            /// Hay que imprimir un justificante de pago a cliente
            /// </summary>
            JustificantePagoCliente = 3,

            /// <summary>
            /// Hay que imprimir una factura
            /// </summary>
            Factura = 4,

            /// <summary>
            /// Hay que imprimir un presupuesto
            /// </summary>
            Presupuesto = 5,
        }

        /// <summary>
        /// Ancho máximo del papel aceptado por la impresora predeterminada, en milímetros
        /// </summary>
        private readonly int _anchomaximopapel;

        /// <summary>
        /// fuente
        /// </summary>
        private readonly Font _fuente;

        /// <summary>
        /// 9-point regular font for the company header.
        /// </summary>
        private readonly Font _fuenteDatosEmpresa;

        /// <summary>
        /// 8-point bold font for titles, labels and totals.
        /// </summary>
        private readonly Font _fuenteTitulo;

        /// <summary>
        /// Documento que se va a imprimir
        /// </summary>
        private readonly System.Drawing.Printing.PrintDocument _mDocumento;

        /// <summary>
        /// información de la venta que se va a imprimir
        /// </summary>
        private TicketItem _mVenta;

        /// <summary>
        /// Sales for a multi-page job. While set, every page takes its sale from here instead of
        /// _mVenta.
        /// </summary>
        private List<TicketItem> _mVentaAll;

        /// <summary>
        /// Index of the sale the next page prints, advanced after each page.
        /// </summary>
        private int _mVentaAll_indexToPrint;

        /// <summary>
        /// información de la factura que se va a imprimir
        /// </summary>
        private DataEntity.Factura _mFactura;

        /// <summary>
        /// La información del justificante que se va a imprimir
        /// </summary>
        private JustificanteItem _mJustificante;

        /// <summary>
        /// información del presupuesto que se va a imprimir
        /// </summary>
        private PresupuestoItem _mPresupuesto;

        /// <summary>
        /// indica si se imprime de manera normal o es una rectificativa o un duplicado
        /// </summary>
        private int _mTipo;

        /// <summary>
        /// Indica que tipo de imnpresión es
        /// </summary>
        private TipoImpresion _mTipoImpresion;

        #endregion

        #region Constructores

        /// <summary>
        ///   Inicializar la Instancia de la clase <see cref = "Print" />
        /// </summary>
        public Print()
        {
            // cargamos los tamaños de las fuentes
            _fuente = new Font("Microsoft Sans Serif", 7, FontStyle.Regular, GraphicsUnit.Point);
            _fuenteTitulo = new Font("Microsoft Sans Serif", 8, FontStyle.Bold, GraphicsUnit.Point);
            _fuenteDatosEmpresa = new Font("Microsoft Sans Serif", 9, FontStyle.Regular, GraphicsUnit.Point);

            // indicamos de donde vamos a sacar la información de impresión
            _mDocumento = new System.Drawing.Printing.PrintDocument();

            // comprobemos si tenemos una impresora por defecto
            var printer = Parameters.Default.ImpresoraTickets;
            // The page handler is attached and the width worked out only when a ticket printer is
            // configured. Otherwise _anchomaximopapel stays 0 and only the message is shown.
            if (!string.IsNullOrEmpty(printer))
            {
                // seleccionamos la impresora
                _mDocumento.PrinterSettings.PrinterName = printer;

                // indicamos el evento de imprimit la página
                _mDocumento.PrintPage += MDocumentoPrintPage;

                // obtenemos las opciones de impresión de la impresora predeterminada
                var printerSettings = _mDocumento.PrinterSettings;

                // determinamos el máximo ancho válido
                _anchomaximopapel = Parameters.Default.AnchoTicket;

                // An AnchoTicket of 0 means the width is taken from the printer's default page.
                if (_anchomaximopapel == 0)
                {
                    try
                    {
                        // Bounds is in hundredths of an inch, the unit the page Graphics uses by
                        // default, so the value works directly as a drawing coordinate. A
                        // configured AnchoTicket is used in the same units.
                        _anchomaximopapel = printerSettings.DefaultPageSettings.Bounds.Width;
                    }
                    catch (System.Exception)
                    {
                        // Reading the page settings throws when the named printer cannot be
                        // reached. The fallback of 300 selects the fixed-column layout that every
                        // drawing method uses from 300 up.
                        _anchomaximopapel = 300;
                    }
                }
            }
            else
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorNoPrinter, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        #endregion Constructores

        #region Properties

        /// <summary>
        /// Documento relativo a la impresión PrintPreviewControl
        /// </summary>
        public PrintDocument PrintDocument
        {
            // This is the same document the print methods use; it has the page handler only when a
            // ticket printer is configured.
            get { return _mDocumento; }
        }

        #endregion

        /// <summary>
        /// Apertura del cajón 
        /// </summary>
        public static void AbrirCajon()
        {
            // Records a generic opening with no reference and no employee.
            AbrirCajon(null, TipoAperturaCajon.AperturaGenerica, null);
        }

        /// <summary>
        /// Opens the drawer on the configured connection, then records the opening with the given
        /// reference, type and employee. referenciaID and emplKey may be null.
        /// </summary>
        public static void AbrirCajon(int? referenciaID, TipoAperturaCajon tipoAperturaCajon, ixsaNex.Pridabex.Data.Entities.EmpleadoRowKey emplKey = null)
        {
            var cajonString = "";
            // ConexionCajon is compared with localized resource texts. The stored value must equal
            // the text of the current language for the ticket-printer or USB branch to run. Any
            // other value except SinCajon is treated as a serial port name.
            if (Parameters.Default.ConexionCajon.Equals(Localization.TextResources.ImpresoraTickets))
            {
                // An empty TextoAbrirCajon falls back to the five characters listed below; 'p' and
                // 'ú' are characters 112 and 250.
                if (string.IsNullOrEmpty(Parameters.Default.TextoAbrirCajon))
                {
                    // 27, 112, 0, 25, 250
                    cajonString = ((char)27).ToString();
                    cajonString = cajonString + 'p';
                    cajonString = cajonString + ((char)0).ToString();
                    cajonString = cajonString + ((char)25).ToString();
                    cajonString = cajonString + 'ú';
                }
                else
                {
                    // Otherwise the text is a comma-separated list, and empty entries are dropped.
                    // Each entry that parses as a byte from 0 to 255 becomes the character with
                    // that code, and any other entry is appended as literal text. Example: "7,AB"
                    // gives character 7 followed by "AB".
                    foreach (var item in Parameters.Default.TextoAbrirCajon.Split(new[] { ",", }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        byte parsedByte;
                        if (byte.TryParse(item, out parsedByte))
                            cajonString = cajonString + Convert.ToChar(parsedByte).ToString();
                        else
                            cajonString = cajonString + item;
                    }
                }

                // This PrintDocument is never printed. It only carries the printer name, and the
                // sequence goes out through PrintDirect rather than the page handler.
                PrintDocument cajon = new System.Drawing.Printing.PrintDocument();
                cajon.DocumentName = Localization.TextResources.AbrirCajon;
                cajon.PrinterSettings.PrinterName = Parameters.Default.ImpresoraTickets;
                PrintDirect.EnviarImpresora(Localization.TextResources.AbrirCajon, cajonString, cajon.PrinterSettings.PrinterName);
            }
            else if (Parameters.Default.ConexionCajon.Equals(Localization.TextResources.USBPosiflex))
            {
                PrintUSB.EnviarCajonUSB();
            }
            else if (!Parameters.Default.ConexionCajon.Equals(Localization.TextResources.SinCajon))
            {
                try
                {
                    // cajon.bat is looked up in the current working directory and started without
                    // waiting. The serial write below runs either way.
                    if (new FileInfo("cajon.bat").Exists)
                        Process.Start("cajon.bat");

                    // The port opens with SerialPort defaults and is closed after each write.
                    // TextoAbrirCajon is written as it stands, without the comma parsing used
                    // above. Any exception here is ignored, and the opening is still recorded.
                    using (SerialPort objPuerto = new SerialPort(Parameters.Default.ConexionCajon))
                    {
                        objPuerto.Open();
                        objPuerto.Write(Parameters.Default.TextoAbrirCajon);
                        objPuerto.Close();
                    }
                }
                catch {}
            }

            // The opening is recorded for every connection type, including SinCajon and a failed
            // serial write, stamped with local time.
            var aperturaCajonRow = new ixsaNex.Pridabex.Data.Entities.AperturaCajonHistoricoRow();
            aperturaCajonRow.FechaHora = DateTime.Now;

            // Only these three types record an employee: the given key first, then the logged-in
            // user. All other types leave EmpleadoID unset.
            switch (tipoAperturaCajon)
            {
                case TipoAperturaCajon.MovimientoDeCaja:
                case TipoAperturaCajon.APeticionDesdePantallaVentas:
                case TipoAperturaCajon.APeticionDesdePantallaCaja:
                    if (emplKey !=null) 
                        aperturaCajonRow.EmpleadoID = emplKey.EmpleadoID;
                    else if (Security.Current != null)
                        aperturaCajonRow.EmpleadoID = Security.Current.EmpleadoID;

                    break;
            }

            if (referenciaID.HasValue) 
                aperturaCajonRow.ReferenciaID = referenciaID.Value;

            // The enum's numeric value is stored, so the TipoAperturaCajon numbers must stay
            // stable.
            aperturaCajonRow.AperturaCajonTipoID = (int)tipoAperturaCajon;

            Service.Venta.AnotaAperturaCajon(aperturaCajonRow); 
        }

        /// <summary>
        /// realizar la operación de printeo
        /// </summary>
        /// <param name="venta">Venta que hay que imprimir</param>
        /// <param name="tipo">indica si el ticket debe ser normal o un duplicado o una rectificativa</param>
        public void Ticket(TicketItem venta, int tipo = 0)
        {
            if (_mDocumento.PrinterSettings.IsValid)
            {
                // indicamoos que vamos a hacer un ticket
                _mTipoImpresion = TipoImpresion.Ticket;

                // indicamos que venta queremos imprimit
                _mVenta = venta;
                _mVentaAll = null;

                // indicamos el tipo de ticket
                _mTipo = tipo;

                // realizar la operación de printeo
                try
                {
                    // Print raises PrintPage on this thread before returning, so the handler reads
                    // the fields set just above. Any exception from printing or drawing is
                    // discarded.
                    _mDocumento.Print();
                }
                catch (System.Exception)
                {
                }
            }
            else
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorNoPrinter, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Prints several sales as one job, one sale per page, all with the same tipo.
        /// </summary>
        public void Ticket(List<TicketItem> tickets, int tipo)
        {
            if (_mDocumento.PrinterSettings.IsValid)
            {
                // indicamoos que vamos a hacer un ticket
                _mTipoImpresion = TipoImpresion.Ticket;

                // indicamos que venta queremos imprimit
                _mVentaAll = tickets;
                // The page handler advances this index. Resetting it here lets the same instance
                // print a new list starting from the first sale.
                _mVentaAll_indexToPrint = 0;

                // indicamos el tipo de ticket
                _mTipo = tipo;

                // realizar la operación de printeo
                try
                {
                    _mDocumento.Print();
                }
                catch (System.Exception)
                {
                }
            }
            else
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorNoPrinter, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Imprimir un justificante
        /// </summary>
        /// <param name="movKey">Movimiento del saldo del cliente</param>
        public void Justificante(DataEntity.ClienteSaldoMovimientoRowKey movKey)
        {
            if (_mDocumento.PrinterSettings.IsValid)
            {
                //recojemos datos de saldo 
                var clienteSaldoMovimientoRow = Service.Centro.GetClienteSaldoMovimiento(movKey);

                //indicamos que tipo de impresión
                _mTipoImpresion = TipoImpresion.JustificantePagoCliente;
                _mVentaAll = null;

                // Total is the movement's Importe. The receipt shows it as the gap between the
                // initial and final balance.
                _mJustificante = new JustificanteItem()
                                     {
                                         ClienteSaldoMovimientoId = clienteSaldoMovimientoRow.ClienteSaldoMovimientoID,
                                         ClienteID = clienteSaldoMovimientoRow.ClienteID,
                                         FechaHora = clienteSaldoMovimientoRow.FechaHora,
                                         Total = clienteSaldoMovimientoRow.Importe,
                                     };

                // Payments are summed by type, and Cambio is added only for cash. Any type not
                // listed, such as Credito or Talon, is counted as cash.
                foreach (var pago in clienteSaldoMovimientoRow.Pagos)
                {
                    switch ((TipoPago)pago.PagoTipoID)
                    {
                        case TipoPago.Efectivo:
                            _mJustificante.Cambio += pago.Cambio;
                            _mJustificante.Efectivo += pago.Importe;
                            break;
                        case TipoPago.Invitacion:
                            _mJustificante.Invitacion += pago.Importe;
                            break;
                        case TipoPago.Tarjeta:
                            _mJustificante.Tarjeta += pago.Importe;
                            break;
                        case TipoPago.Puntos:
                            _mJustificante.Puntos += pago.Importe;
                            break;
                        default:
                            _mJustificante.Efectivo += pago.Importe;
                            break;
                    }
                }

                try
                {
                    _mDocumento.Print();
                }
                catch (System.Exception)
                {
                }
            }
            else
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorNoPrinter, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Imprimir una factura
        /// </summary>
        public void Factura(DataEntity.Factura factura)
        {
            if (_mDocumento.PrinterSettings.IsValid)
            {
                // indicamoos que vamos a hacer un ticket
                _mTipoImpresion = TipoImpresion.Factura;

                _mFactura = factura;
                _mVentaAll = null;

                // realizar la operación de printeo
                try
                {
                    _mDocumento.Print();
                }
                catch (System.Exception)
                {
                }
            }
            else
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorNoPrinter, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Prints a quote on the ticket printer. _mTipo is not changed here, so the value from the
        /// last Ticket call on this instance applies, or 0 on a new one.
        /// </summary>
        public void Presupuesto(PresupuestoItem presupuesto)
        {
            if (_mDocumento.PrinterSettings.IsValid)
            {
                // indicamoos que vamos a hacer un ticket
                _mTipoImpresion = TipoImpresion.Presupuesto;

                _mPresupuesto = presupuesto;
                _mVentaAll = null;

                // realizar la operación de printeo
                try
                {
                    _mDocumento.Print();
                }
                catch (System.Exception)
                {}
            }
            else
                MessageBoxPridaBex.Show(Localization.TextResources.ErrorNoPrinter, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Preparar el documento que hay q imprimir
        /// </summary>
        /// <param name="sender">Objeto que invoca el evento</param>
        /// <param name="e">Argumentos del evento</param>
        private void MDocumentoPrintPage(object sender, PrintPageEventArgs e)
        {
            // While a list is set, it takes precedence over _mVenta, and each page loads
            // the sale at the current index.
            if (_mVentaAll != null)
                _mVenta = _mVentaAll[_mVentaAll_indexToPrint];

            // preparamos la cabecera del documento
            Encabezado(e);

            // dependiendo destipo de impresión diferenciamos los procesos
            switch (_mTipoImpresion)
            {
                // FichaTecnica and PresupuestoCompra have no case, so for them only the company
                // header is drawn.
                case TipoImpresion.Ticket:
                    // preparamos el cuerpo del documento
                    TicketPrint(e);
                    break;
                case TipoImpresion.JustificantePagoCliente:
                    // preparamos el cuerpo del justificante
                    JustificantePrint(e);
                    break;
                case TipoImpresion.Factura:
                    // preparamos la facturas
                    FacturaPrint(e);
                    break;
                case TipoImpresion.Presupuesto:
                    // preparamos el cuerpo del presupuesto
                    PresupuestoPrint(e);
                    break;
            }

            // esto es para que si tiene más de una página..
            if (_mVentaAll != null)
            {
                _mVentaAll_indexToPrint++;
                // Example: with three sales the pages use indexes 0, 1 and 2. After the third the
                // index is 3 and HasMorePages is false, which ends the job. An empty list makes
                // the indexer above throw, and Ticket's catch discards the exception.
                e.HasMorePages = (_mVentaAll_indexToPrint < _mVentaAll.Count);
            }
        }

        /// <summary>
        /// preparamos los datos del encabezado del documento
        /// </summary>
        /// <param name="e">Eventos de impressión</param>
        private void Encabezado(PrintPageEventArgs e)
        {
            // The company data is fetched on every page, so a job with several sales fetches it
            // once per sale.
            var empresaRow = Service.Sistema.GetEmpresa();

            var nombre = empresaRow.Nombre;
            var cif = empresaRow.Cif;
            var direccion = empresaRow.Direccion;
            var cp = empresaRow.Cp;
            var ciudad = empresaRow.Ciudad;
            var poblacion = empresaRow.Poblacion;
            var telefono = empresaRow.Telefono;

            // formato para escribir en el técket
            var sf = new StringFormat { Alignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };

            // Mide el tamaño del texto
            var tamanho = e.Graphics.MeasureString("pl", _fuenteDatosEmpresa);
            // Example: a width of 250 gives a centred row from 5 to 245, and from 300 up the row
            // is always 5 to 295. Each box is one 9-point line high, so a longer value is cut with
            // an ellipsis rather than wrapped.
            Rectangle rectangle = _anchomaximopapel < 300 ? new Rectangle(5, 10, _anchomaximopapel - 10, Convert.ToInt16(tamanho.Height)) : new Rectangle(5, 10, 290, Convert.ToInt16(tamanho.Height));

            // Añadimos el nombre de la empresa
            e.Graphics.DrawString(nombre, _fuenteDatosEmpresa, Brushes.Black, rectangle, sf);

            // Añadimos el CIF
            rectangle.Y = 30;
            // Header rows sit at fixed positions 20 units apart, from y 10 to 110. The bodies
            // start at 140 or 160 to clear them.
            e.Graphics.DrawString(cif, _fuenteDatosEmpresa, Brushes.Black, rectangle, sf);

            // Añadimos la dirección
            rectangle.Y = 50;
            e.Graphics.DrawString(direccion, _fuenteDatosEmpresa, Brushes.Black, rectangle, sf);

            // Añadimos cp y ciudad
            rectangle.Y = 70;
            e.Graphics.DrawString(string.Format("{0}", poblacion), _fuenteDatosEmpresa, Brushes.Black, rectangle, sf);

            // Añadimos cp y ciudad
            rectangle.Y = 90;
            e.Graphics.DrawString(string.Format("{0}, {1}", cp, ciudad), _fuenteDatosEmpresa, Brushes.Black, rectangle, sf);

            // Añadimos el teléfono
            rectangle.Y = 110;
            e.Graphics.DrawString(telefono, _fuenteDatosEmpresa, Brushes.Black, rectangle, sf);
        }

        /// <summary>
        /// Draws the body of a sale ticket below the company header. On every body, widths below
        /// 300 place the columns at offsets from the right edge, and widths of 300 or more use
        /// fixed columns on a 300-unit layout, so wider paper never spreads them further. Widths
        /// below 225 also wrap the client lines and use the short article heading.
        /// </summary>
        private void TicketPrint(PrintPageEventArgs e)
        {
            // Formato para las impresiones
            var sf = new StringFormat { Alignment = StringAlignment.Near };

            //variable que guardara el tamaño de la fuente
            SizeF tamanho = new SizeF();

            // Variable que marca la posición vertical en la que se escribe
            var y = 160;

            // Medimos el tamaño de la palabra SUBTOTAL, así luego funcionara con la de cantidad, descuento, precio, importe
            var tamanhoespaciosubtotal = e.Graphics.MeasureString(Localization.TextResources.Subt, _fuenteTitulo);

            // Imprimimos el Id de venta y la fecha
            e.Graphics.DrawString(_mTipo == 0 ? string.Format("{0}: {1}", Parameters.Default.DefinicionDocumentoVenta, _mVenta.TicketCode) : Localization.TextResources.PresupuestoTicket, _fuenteTitulo, Brushes.Black, 5, y);
            // When _mTipo is not 0, the heading above shows the PresupuestoTicket text instead of
            // the code, and the original code is left out.
            if (!string.IsNullOrEmpty(_mVenta.TicketCodeOriginal) && _mTipo == 0)
            {
                y += 15;
                e.Graphics.DrawString(string.Format("{0}: {1}", Localization.TextResources.TicketRectificado, _mVenta.TicketCodeOriginal), _fuenteTitulo, Brushes.Black, 5, y);
            }

            y += 30;
            e.Graphics.DrawString(_mVenta.Fecha.ToString("dd/MM/yyyy HH:mm"), _fuenteTitulo, Brushes.Black, 5, y, sf);
            y += 15;

            // Escribimos el cliente
            if (_anchomaximopapel < 225)
            {
                // Below 225 the client line wraps inside a box of the paper width minus 10. Wider
                // paper draws it on one line from x 5.
                tamanho = e.Graphics.MeasureString(string.Format("{2}: {0} {1}", _mVenta.Cliente.Nombre, _mVenta.Cliente.Apellidos, Localization.TextResources.Cliente), _fuenteTitulo, _anchomaximopapel - 10);
                e.Graphics.DrawString(string.Format("{2}: {0} {1}", _mVenta.Cliente.Nombre, _mVenta.Cliente.Apellidos, Localization.TextResources.Cliente), _fuenteTitulo, Brushes.Black, new Rectangle(5, y, _anchomaximopapel - 10, Convert.ToInt16(tamanho.Height) + 1));
            }
            else
                e.Graphics.DrawString(string.Format("{2}: {0} {1}", _mVenta.Cliente.Nombre, _mVenta.Cliente.Apellidos, Localization.TextResources.Cliente), _fuenteTitulo, Brushes.Black, 5, y);

            if (!string.IsNullOrEmpty(_mVenta.Cliente.Nif))
            {
                y += 15;
                if (_anchomaximopapel < 225)
                {
                    tamanho = e.Graphics.MeasureString(string.Format("{1}: {0}", _mVenta.Cliente.Nif, Localization.TextResources.PRINT_TICKET_NIF), _fuenteTitulo, _anchomaximopapel - 10);
                    e.Graphics.DrawString(string.Format("{1}: {0}", _mVenta.Cliente.Nif, Localization.TextResources.PRINT_TICKET_NIF), _fuenteTitulo, Brushes.Black, new Rectangle(5, y, _anchomaximopapel - 10, Convert.ToInt16(tamanho.Height) + 1));
                }
                else
                    e.Graphics.DrawString(string.Format("{1}: {0}", _mVenta.Cliente.Nif, Localization.TextResources.PRINT_TICKET_NIF), _fuenteTitulo, Brushes.Black, 5, y);
            }

            // Escribimos una x después de la posición en la que estamos para que quede más separado
            y += 30;

            // Añadimos las cabeceras de Cantidad, Artículo y importe
            e.Graphics.DrawString(_anchomaximopapel < 225 ? Localization.TextResources.Art : Localization.TextResources.Articulo, _fuenteTitulo, Brushes.Black, 5, y);

            // Primero en este caso queremos que el importe salga en dos posiciones, en el tamaño mínimo tiene q salir al final, es por esto que delimitamos con los rectangle el área en donde queremos que salga con un tiempo fijo y no con la x calculada
            Rectangle area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 135, y, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(165, y, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height));

            // Queremos que la palabra importe salga centrada
            var sfImporte = new StringFormat { Alignment = StringAlignment.Center };
            // The PVP heading is centred over the price column. Cantidad and Subt start at the
            // quantity and amount columns.
            e.Graphics.DrawString(Localization.TextResources.PVP, _fuenteTitulo, Brushes.Black, area, sfImporte);

            if (_anchomaximopapel < 300)
                e.Graphics.DrawString(Localization.TextResources.Cantidad, _fuenteTitulo, Brushes.Black, _anchomaximopapel - 90, y);
            else
                e.Graphics.DrawString(Localization.TextResources.Cantidad, _fuenteTitulo, Brushes.Black, 210, y);

            if (_anchomaximopapel < 300)
                e.Graphics.DrawString(Localization.TextResources.Subt, _fuenteTitulo, Brushes.Black, _anchomaximopapel - 45, y);
            else
                e.Graphics.DrawString(Localization.TextResources.Subt, _fuenteTitulo, Brushes.Black, 255, y);

            y += 5;

            // añadimos una linea
            if (_anchomaximopapel < 300)
                e.Graphics.DrawLine(Pens.Black, 5, y + tamanhoespaciosubtotal.Height, _anchomaximopapel - 5, y + tamanhoespaciosubtotal.Height);
            else
                e.Graphics.DrawLine(Pens.Black, 5, y + tamanhoespaciosubtotal.Height, 295, y + tamanhoespaciosubtotal.Height);

            y += 5;

            // empezamos a escribir el texto
            int prepararLinea = Convert.ToInt16(y + tamanhoespaciosubtotal.Height);

            var sfName = new StringFormat { Trimming = StringTrimming.Word };
            var sfImport = new StringFormat { Alignment = StringAlignment.Far };

            var tamanhoLinea = e.Graphics.MeasureString("pl", _fuente);

            var importe = (double)0;
            var cantidad = 0;
            var importeDescuento = (double)0;
            var listaIva = new List<TaxLine>();
            Rectangle rectangle;

            // Each row advances by the wrapped height of its name plus 5. A line discount adds a
            // second row whose height comes from the discount label instead.
            foreach (var item in _mVenta.Lineas)
            {
                // Mide el tamaño del texto
                if (_anchomaximopapel < 300)
                    tamanho = e.Graphics.MeasureString(item.Nombre, _fuente, _anchomaximopapel - 135, sfName);
                else
                    tamanho = e.Graphics.MeasureString(item.Nombre, _fuente, 165, sfName);

                // With a width of 280 the columns are name 5–150, price 145–190, quantity 190–230
                // and amount 230–275. From 300 up they are name 5–170, price 165–210, quantity
                // 210–250 and amount 250–295.
                if (_anchomaximopapel < 300)
                    rectangle = new Rectangle(5, prepararLinea, _anchomaximopapel - 135, Convert.ToInt16(tamanho.Height) + 1);
                else
                    rectangle = new Rectangle(5, prepararLinea, 165, Convert.ToInt16(tamanho.Height) + 1);

                // Añadimos el nombre del producto
                e.Graphics.DrawString(item.Nombre, _fuente, Brushes.Black, rectangle, sfName);

                // ahora añadimos el precio
                if (_anchomaximopapel < 300)
                    rectangle = new Rectangle(_anchomaximopapel - 135, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                else
                    rectangle = new Rectangle(165, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                e.Graphics.DrawString(item.Pvp.ToString("0.00"), _fuente, Brushes.Black, rectangle, sfImport);

                // añadimos la cantidad
                cantidad = item.Cantidad - item.Bonificacion;
                // Units in Bonificacion are not charged: Cantidad 3 with Bonificacion 1 shows 2.
                if (_anchomaximopapel < 300)
                    rectangle = new Rectangle(_anchomaximopapel - 90, prepararLinea, 40, Convert.ToInt16(tamanhoLinea.Height));
                else
                    rectangle = new Rectangle(210, prepararLinea, 40, Convert.ToInt16(tamanhoLinea.Height));
                e.Graphics.DrawString(cantidad.ToString(), _fuente, Brushes.Black, rectangle, sfImport);

                // añadimos el importe del producto
                importe = Convert.ToDouble(item.Pvp * cantidad);
                if (_anchomaximopapel < 300)
                    rectangle = new Rectangle(_anchomaximopapel - 50, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                else
                    rectangle = new Rectangle(250, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                e.Graphics.DrawString(importe.ToString("0.00"), _fuente, Brushes.Black, rectangle, sfImport);

                // comprobar si tiene descuento la línea
                if (item.Descuento > 0)
                {
                    // Aumentar espacio para el do descuento
                    prepararLinea += (Convert.ToInt16(tamanho.Height)) + 2;

                    // añadir el nombre del descuento 30 + 180 - 30
                    rectangle = new Rectangle(30, prepararLinea, 170, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    string descuentoLiteral = item.ClienteServicioBonoID.HasValue ? Localization.TextResources.DescuentoPorBono : Localization.TextResources.Descuento;
                    // The discount label box is fixed at x 30 and 170 wide on every paper width.
                    // Lines with a ClienteServicioBonoID use the DescuentoPorBono text.
                    e.Graphics.DrawString(descuentoLiteral, _fuente, Brushes.Black, rectangle, sfName);

                    // añadimos el procentaje de descuento al producto
                    if (_anchomaximopapel < 300)
                        rectangle = new Rectangle(_anchomaximopapel - 90, prepararLinea, 40, Convert.ToInt16(tamanhoLinea.Height));
                    else
                        rectangle = new Rectangle(210, prepararLinea, 40, Convert.ToInt16(tamanhoLinea.Height));
                    // The discount is taken from the gross amount printed above. Example: Pvp
                    // 12.50 for 2 charged units gives 25.00, and a Descuento of 10 prints -2.50.
                    e.Graphics.DrawString(item.Descuento + "%", _fuente, Brushes.Black, rectangle, sfImport);

                    // añadimos el importe del producto
                    importeDescuento = 0 - (importe * item.Descuento) / 100;
                    if (_anchomaximopapel < 300)
                        rectangle = new Rectangle(_anchomaximopapel - 50, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                    else
                        rectangle = new Rectangle(250, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                    e.Graphics.DrawString(importeDescuento.ToString("0.00"), _fuente, Brushes.Black, rectangle, sfImport);

                    // mide el tamaño para el texto
                    tamanho = e.Graphics.MeasureString(descuentoLiteral, _fuente, 165, sfName);
                }

                // Añadimos el desglose de iva
                var importeLinea = (item.TotalLinea - item.TotalImpuesto);

                // listaIva stays sorted by ascending PorcImpuesto with exactly one entry per rate.
                // The loop finds the first entry whose rate is not lower; the line is merged into
                // it when the rate is equal, or inserted before it otherwise. Example: rates 21,
                // 10, 21 give [21], then [10, 21], then [10, 21] with both 21 lines summed. The
                // amounts come from TotalLinea and TotalImpuesto, not from the price and discount
                // figures printed above.
                int listaIvaIndex = 0;
                for (; listaIvaIndex < listaIva.Count; listaIvaIndex++)
                {
                    if (listaIva[listaIvaIndex].Iva >= item.PorcImpuesto)
                        break; 
                }

                // Same rate, so this line's net amount and tax are added to the existing entry.
                if (listaIvaIndex < listaIva.Count && listaIva[listaIvaIndex].Iva == item.PorcImpuesto)
                {
                    listaIva[listaIvaIndex].BaseImponible += importeLinea;
                    listaIva[listaIvaIndex].Importe += item.TotalImpuesto;
                }
                else
                {
                    TaxLine taxLine = new TaxLine
                    {
                        Iva = item.PorcImpuesto,
                        BaseImponible = importeLinea,
                        Importe = item.TotalImpuesto
                    };

                    // Insert keeps the list in order. Add handles a rate higher than every entry
                    // so far, including the first line when the list is empty.
                    if (listaIvaIndex != listaIva.Count)
                        listaIva.Insert(listaIvaIndex, taxLine);
                    else 
                        listaIva.Add(taxLine);
                }

                // Sumar altura
                prepararLinea += (Convert.ToInt16(tamanho.Height)) + 5;
            }

            if (_anchomaximopapel < 300)
                e.Graphics.DrawLine(Pens.Black, 5, prepararLinea - 5, _anchomaximopapel - 5, prepararLinea - 5);
            else
                e.Graphics.DrawLine(Pens.Black, 5, prepararLinea - 5, 295, prepararLinea - 5);

            // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
            area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height));

            // escribimos el texto del total en el lugar elegido 
            string literalTotal = Localization.TextResources.Total;
            decimal valorTotal = _mVenta.Total;
            string valorString = valorTotal.ToString("0.00");

            // When nothing is deducted from the sale, the single line reads Total. Otherwise it
            // reads SUBTOTAL, and the block below adds the deductions and the real Total.
            if (_mVenta.Total != _mVenta.SubTotal)
            {
                literalTotal = Localization.TextResources.SUBTOTAL;
                valorTotal = _mVenta.SubTotal;
                valorString = valorTotal.ToString("0.00");
            }

            e.Graphics.DrawString(string.Format("{0}:", literalTotal), _fuenteTitulo, Brushes.Black, area, sfImport);

            // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
            area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height));

            // escribimos el texto
            e.Graphics.DrawString(valorString, _fuenteTitulo, Brushes.Black, area, sfImport);

            prepararLinea += 3;

            // This block appears only when Total differs from SubTotal. The general discount,
            // points and invitation lines follow, each only when its value is non-zero, and then
            // the final Total. The discount is SubTotal × DescuentoGeneral / 100, negated and
            // rounded half to even, so 12.25 at 10% gives -1.225 and prints as -1.22. Points are
            // capped at SubTotal and invitation at SubTotal minus PagoPorPuntos. Example: SubTotal
            // 30.00, points 25.00 and invitation 10.00 print -25.00 and -5.00.
            if (_mVenta.Total != _mVenta.SubTotal) 
            {
                // Añadimos el total de el % de descuento aplicado al total, si es el caso
                if (_mVenta.DescuentoGeneral != 0)
                {
                    // Calculamos el importe del % de descuento
                    decimal importeDescuentoTotal = decimal.MinusOne * (_mVenta.SubTotal * (decimal)_mVenta.DescuentoGeneral / 100);

                    // Empezamos un poco más debajo
                    prepararLinea += Convert.ToInt16(tamanhoLinea.Height) + 5;

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoLinea.Height));

                    // escribimos el texto
                    e.Graphics.DrawString(string.Format(Localization.TextResources.Ticket_Descuento, _mVenta.DescuentoGeneral.ToString()), _fuente, Brushes.Black, area, sfImport);

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height));

                    // escribimos el texto
                    e.Graphics.DrawString(Decimal.Round(importeDescuentoTotal, 2, MidpointRounding.ToEven).ToString("0.00"), _fuente, Brushes.Black, area, sfImport);
                }

                // Añadimos el pago por puntos si es el caso
                if (_mVenta.PagoPorPuntos != Decimal.Zero) 
                {
                    // Empezamos un poco más debajo
                    prepararLinea += Convert.ToInt16(tamanhoLinea.Height) + 5;

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 150, prepararLinea, 80, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(150, prepararLinea, 80, Convert.ToInt16(tamanhoLinea.Height));

                    // escribimos el texto
                    e.Graphics.DrawString(Localization.TextResources.Ticket_PagoPorPuntos, _fuente, Brushes.Black, area, sfImport);

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height));

                    // escribimos el texto
                    e.Graphics.DrawString((decimal.MinusOne * Math.Min(_mVenta.PagoPorPuntos, _mVenta.SubTotal)).ToString("0.00"), _fuente, Brushes.Black, area, sfImport);
                }

                // Añadimos el pago por puntos si es el caso
                if (_mVenta.Invitacion != Decimal.Zero)
                {
                    // Empezamos un poco más debajo
                    prepararLinea += Convert.ToInt16(tamanhoLinea.Height) + 5;

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 190, prepararLinea, 120, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(110, prepararLinea, 120, Convert.ToInt16(tamanhoLinea.Height));

                    // escribimos el texto
                    e.Graphics.DrawString(Localization.TextResources.Ticket_Invitacion, _fuente, Brushes.Black, area, sfImport);

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height));

                    // escribimos el texto
                    e.Graphics.DrawString((decimal.MinusOne * Math.Min(_mVenta.Invitacion, _mVenta.SubTotal - _mVenta.PagoPorPuntos)).ToString("0.00"), _fuente, Brushes.Black, area, sfImport);
                }

                // Empezamos un poco más debajo
                prepararLinea += Convert.ToInt16(tamanhoLinea.Height) + 5;

                // añadimos una linea
                if (_anchomaximopapel < 300)
                    e.Graphics.DrawLine(Pens.Black, 5, prepararLinea - 5, _anchomaximopapel - 5, prepararLinea - 5);
                else
                    e.Graphics.DrawLine(Pens.Black, 5, prepararLinea - 5, 295, prepararLinea - 5);

                // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 150, prepararLinea, 80, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(150, prepararLinea, 80, Convert.ToInt16(tamanhoLinea.Height));

                // escribimos el texto
                e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.Total), _fuenteTitulo, Brushes.Black, area, sfImport);

                // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height));

                // escribimos el texto
                e.Graphics.DrawString((_mVenta.Total).ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);
            }

            // avanzamos el espacio para añadir el texto de pie de ticket
            prepararLinea += 10;

            #region líneas de iva
            // escribimos la información del IVA 
            if (listaIva.Count > 0)
            {
                // añadimos espacio
                prepararLinea += 20;

                // escribiomos el título de porcentaje
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 170, prepararLinea, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                else
                    area = new Rectangle(130, prepararLinea, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height));

                // The tax table occupies the right part of the paper, starting at width − 170, or
                // at 130 on wide paper. The expression 130 + width − 300 in the separators is that
                // same point.
                e.Graphics.DrawString(Localization.TextResources.Porc, _fuenteTitulo, Brushes.Black, area, sfImporte);

                // escribimos el título de importe
                if (_anchomaximopapel < 300)
                    e.Graphics.DrawString(Localization.TextResources.BaseImp, _fuenteTitulo, Brushes.Black, _anchomaximopapel - 120, prepararLinea);
                else
                    e.Graphics.DrawString(Localization.TextResources.BaseImp, _fuenteTitulo, Brushes.Black, 180, prepararLinea);

                // escribimos el título de cuota
                if (_anchomaximopapel < 300)
                    e.Graphics.DrawString(Localization.TextResources.IVA, _fuenteTitulo, Brushes.Black, _anchomaximopapel - 40, prepararLinea);
                else
                    e.Graphics.DrawString(Localization.TextResources.IVA, _fuenteTitulo, Brushes.Black, 260, prepararLinea);

                // añadimos una linea de separación
                if (_anchomaximopapel < 300)
                    e.Graphics.DrawLine(Pens.Black, 130 + _anchomaximopapel - 300, prepararLinea + 5 + tamanhoespaciosubtotal.Height, _anchomaximopapel - 5, prepararLinea + 5 + tamanhoespaciosubtotal.Height);
                else
                    e.Graphics.DrawLine(Pens.Black, 130, prepararLinea + 5 + tamanhoespaciosubtotal.Height, 295, prepararLinea + 5 + tamanhoespaciosubtotal.Height);

                prepararLinea += 10;

                var baseImponible = (decimal)0;
                var cuotaImponible = (decimal)0;

                // pasamos a la siguiente línea
                prepararLinea = Convert.ToInt16(prepararLinea + tamanhoespaciosubtotal.Height);

                // recorremos las líneas del iva
                foreach (var item in listaIva)
                {
                    // escribimos el porcentaje
                    if (_anchomaximopapel < 300)
                        area = new Rectangle(_anchomaximopapel - 170, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                    else
                        area = new Rectangle(130, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                    
                    e.Graphics.DrawString(string.Format("{0}%", item.Iva), _fuente, Brushes.Black, area, sfImport);

                    // escribimos la base imponible
                    if (_anchomaximopapel < 300)
                        area = new Rectangle(_anchomaximopapel - 120, prepararLinea, 60, Convert.ToInt16(tamanhoLinea.Height));
                    else
                        area = new Rectangle(180, prepararLinea, 60, Convert.ToInt16(tamanhoLinea.Height));

                    e.Graphics.DrawString(item.BaseImponible.ToString("0.00"), _fuente, Brushes.Black, area, sfImport);

                    // escribimos el cuota de iva
                    if (_anchomaximopapel < 300)
                        area = new Rectangle(_anchomaximopapel - 40, prepararLinea, 35, Convert.ToInt16(tamanhoLinea.Height));
                    else
                        area = new Rectangle(260, prepararLinea, 35, Convert.ToInt16(tamanhoLinea.Height));

                    e.Graphics.DrawString(item.Importe.ToString("0.00"), _fuente, Brushes.Black, area, sfImport);

                    // The totals row adds up the grouped bases and taxes, so it follows TotalLinea
                    // and TotalImpuesto rather than the printed line amounts.
                    baseImponible = baseImponible + item.BaseImponible;
                    cuotaImponible = cuotaImponible + item.Importe;

                    // pasamos a la siguiente línea
                    prepararLinea = prepararLinea + Convert.ToInt16(tamanhoLinea.Height) + 5;
                }

                // añadimos una linea de separación
                if (_anchomaximopapel < 300)
                    e.Graphics.DrawLine(Pens.Black, 130 + _anchomaximopapel - 300, prepararLinea - 5, _anchomaximopapel - 5, prepararLinea - 5);
                else
                    e.Graphics.DrawLine(Pens.Black, 130, prepararLinea - 5, 295, prepararLinea - 5);

                // escribimos el título de total
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 170, prepararLinea, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                else
                    area = new Rectangle(130, prepararLinea, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height));

                e.Graphics.DrawString(Localization.TextResources.Total, _fuenteTitulo, Brushes.Black, area, sfImporte);

                // escribimos el el importe total
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 120, prepararLinea, 60, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                else
                    area = new Rectangle(180, prepararLinea, 60, Convert.ToInt16(tamanhoespaciosubtotal.Height));

                e.Graphics.DrawString(baseImponible.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);
                
                // escribimos el el cuota del iva
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 40, prepararLinea, 35, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                else
                    area = new Rectangle(260, prepararLinea, 35, Convert.ToInt16(tamanhoespaciosubtotal.Height));

                e.Graphics.DrawString(cuotaImponible.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                // dejamos espacio para la siguiente linea
                prepararLinea += 10;
            }

            #endregion líneas de iva

            #region total ticket

            #region pagos
            // Payments, balances and points are printed only when _mTipo is 0.
            if (_mTipo == 0)
            {
                // Recorremos los pagos que ha realizado el cliente realizar los totales
                // Inicializamos las variables que guardarán los totales por tipo de pago
                var tarjeta = decimal.Zero;
                var efectivo = decimal.Zero;
                var cambio = decimal.Zero;
                var efectivoMasaCalcular = decimal.Zero;
                var totalPagar = decimal.Zero;
                var segundaMoneda = decimal.Zero;
                var invitacion = decimal.Zero;
                var talon = decimal.Zero;
                var puntos = decimal.Zero;
                var deuda = decimal.Zero;

                var totalTicket = _mVenta.Total;


                foreach (var pago in _mVenta.Pagos)
                {
                    switch ((TipoPago)pago.PagoTipoID)
                    {
                        // Credito payments are not money taken now. The sign of their total
                        // decides below whether they settle earlier debt or leave money on
                        // account.
                        case TipoPago.Credito:
                            deuda = deuda + pago.Importe;
                            break;
                        // Importe is the amount kept and Cambio the change returned, so Importe
                        // plus Cambio is what the client handed over. A null Cambio counts as
                        // zero. Example: a 17.50 ticket paid with a 20.00 note is Importe 17.50
                        // and Cambio 2.50, so 20.00 is added here.
                        case TipoPago.Efectivo:
                            // sumamos al efectivo el cambio y el importe
                            cambio = cambio + (pago.Cambio ?? decimal.Zero);
                            efectivoMasaCalcular = efectivoMasaCalcular + (pago.Importe + (pago.Cambio ?? decimal.Zero));
                            break;
                        case TipoPago.Invitacion:
                            invitacion = invitacion + pago.Importe;
                            break;
                        case TipoPago.Tarjeta:
                            tarjeta = tarjeta + pago.Importe;
                            break;
                        case TipoPago.Talon:
                            talon = talon + pago.Importe;
                            break;
                        case TipoPago.Puntos:
                            puntos = puntos + pago.Importe;
                            break;
                        // A second-currency payment is also counted as cash. Its handed amount and
                        // its change therefore feed the same cash and change lines as Efectivo
                        // payments.
                        case TipoPago.SegundaMoneda:
                            // sumamos al efectivo el cambio y el importe
                            cambio = cambio + (pago.Cambio ?? decimal.Zero);
                            efectivoMasaCalcular = efectivoMasaCalcular + (pago.Importe + (pago.Cambio ?? decimal.Zero));
                            if (pago.FactorConversion != null)
                            {
                                // Each payment is converted with its own FactorConversion, and
                                // payments without one add nothing here. Example: Importe 5,
                                // Cambio 5 and factor 1.20 add 12.00.
                                segundaMoneda = segundaMoneda + (pago.Importe + (pago.Cambio ?? decimal.Zero)) * pago.FactorConversion.Value;
                            }
                            break;
                    }
                }

                // Both totals combine payments of that type with the sale-level PagoPorPuntos and
                // Invitacion amounts, so each source ends up in a single printed line.
                puntos = puntos + _mVenta.PagoPorPuntos;
                invitacion = invitacion + _mVenta.Invitacion;

                // totalPagar starts at the sale total, and each payment block below subtracts what
                // it covers. Whether the points and invitation lines appear depends on what is
                // left. Example: total 25.00 paid with 17.00 by card leaves 8.00 for those lines.
                totalPagar = totalTicket;

                
                // A negative Credito total is printed as a positive amount and added to what is
                // due, as in the example below.
                if (deuda < decimal.Zero)
                {
                    #region Salida
                    ///Altura
                    prepararLinea += 20;

                    /// Total que habría que pagar en deuda
                    /// Ej. saca una enseñanza y le cobramos 10, y anteriormente se había dejado 50€ para pagar más tarde
                    /// Pondríamos:  
                    ///    Total de venta:     10€
                    ///    Pago de deuda:      50€
                    ///    Total a pagar:      60€
                    
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.PRINT_TICKET_TotalVenta), _fuenteTitulo, Brushes.Black, area, sfImport);

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(_mVenta.Total.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                    prepararLinea += 20;

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.PRINT_TICKET_PagoDeuda), _fuenteTitulo, Brushes.Black, area, sfImport);

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString((Decimal.MinusOne * deuda).ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                    totalPagar += Decimal.MinusOne * deuda;

                    prepararLinea += 20;

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.PRINT_TICKET_TotalAPagar), _fuenteTitulo, Brushes.Black, area, sfImport);

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(totalPagar.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                    prepararLinea += 20;

                    #endregion

                }
                else
                {
                    // A positive Credito total is money left on account. It lowers what is due and
                    // can take totalPagar below zero, which hides the points and invitation lines.
                    if (deuda > decimal.Zero)
                    {
                        #region entrada
                        ///Altura
                        prepararLinea += 20;

                        /// Dinero que le dejan a beber, o el que añaden a deuda.
                        /// Ej. I.e. Saca un agua por valor de 10 euros,
                        /// Paga 70 €, y estos 60 € los dejan para la siguiente vez.
                        /// Pondríamos:  
                        ///    Pago a cuenta:      60€

                        area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                        e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.PagoACuenta), _fuenteTitulo, Brushes.Black, area, sfImport);

                        area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                        e.Graphics.DrawString(deuda.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                        totalPagar -= deuda;

                        #endregion entrada
                    }
                }

                
                // The cash block appears when anything was handed over in cash or second currency.
                // Its first amount is the total handed over, change included.
                if (efectivoMasaCalcular != decimal.Zero) 
                {
                    ///Altura
                    prepararLinea += 20;

                    /// Esto es el total entregado en efectivo
                    ///     - Restarle el cambio - > para saber el efectivo usado realmente
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.PagoEfectivo), _fuenteTitulo, Brushes.Black, area, sfImport);

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(efectivoMasaCalcular.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                    ///Altura
                    prepararLinea += 20;

                    /// Dicho dinero es el que se le ha devuelto en cambio
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.Cambio), _fuenteTitulo, Brushes.Black, area, sfImport);

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(cambio.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                    // Only the cash actually kept lowers the amount due, that is the amount handed
                    // over minus the change. With 20.00 handed over and 2.50 returned, totalPagar
                    // drops by 17.50.
                    totalPagar -= (efectivoMasaCalcular - cambio);
                }

                if (tarjeta != decimal.Zero)
                {
                    // Altura
                    prepararLinea += 20;

                    // Dinero que vale el ticket pagado en tarjeta
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.PagoTarjeta), _fuenteTitulo, Brushes.Black, area, sfImport);

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(tarjeta.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                    totalPagar -= tarjeta;
                }

                if (talon != decimal.Zero)
                {
                    prepararLinea += 20;
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.PagoTalon), _fuenteTitulo, Brushes.Black, area, sfImport);

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(talon.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                    totalPagar -= talon;
                }

                // Points are shown only while something is left to pay, and the printed amount is
                // capped at that remainder. The full puntos value is still subtracted, so
                // totalPagar can drop below zero and hide the invitation line. Example: with 8.00
                // left and puntos 10.00, the ticket shows 8.00 and totalPagar becomes -2.00.
                if (totalPagar > decimal.Zero && puntos != decimal.Zero)
                {
                    prepararLinea += 20;

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.PagoPuntos), _fuenteTitulo, Brushes.Black, area, sfImport);

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(Math.Min(puntos, totalPagar).ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                    totalPagar -= puntos;
                }

                // Invitation follows the same rule as points, applied to whatever the points left.
                // A negative remainder suppresses the line even if invitacion is non-zero.
                if (totalPagar > decimal.Zero && invitacion != decimal.Zero)
                {
                    prepararLinea += 20;

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.PagoInvitacion), _fuenteTitulo, Brushes.Black, area, sfImport);

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(Math.Min(invitacion, totalPagar).ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                    totalPagar -= invitacion;
                }

                /// Hay una segunda moneda
                /// Tenemos la moneda base:
                /// Efectivo = moneda base
                /// Cliente = segunda moneda

                /// Ej. Si el ticket es 5€, y lo paga con 10 USD, el cambio serían 5€ EUR y 5 USD.
                /// Se debe de poner de la siguiente manera:
                /// Total a pagar:        5.00€
                /// --------------------------
                /// Pago Efectivo:        10.00$
                /// Cambio:               5.00€

                /// Ej2: Lo mismo, pero hay dos tipos de cambio
                /// Se le ha cobrado a 2.00 USD y 3.00 EUR
                /// De 1 EUR == 1.20 USD

                /// Total a pagar:        5.00€
                /// --------------------------
                /// Pago Efectivo:        2USD + (3 * 1.20 USD) = 5.60$ 
                /// Cambio:               (0.60 USD / 1.20 USD) = 1.00 USD
                if (segundaMoneda != decimal.Zero)
                {
                    #region secondcurrency
                    /// 1º Linea: 
                    prepararLinea += 20;

                    /// Parseamos la moneda por defecto. Dejamos sólo el código
                    /// La forma del parámetro será Euro - EUR
                    /// Queremos dejar string = EUR
                    string unitsSTRING = Parameters.Default.SegundaMoneda;
                    // Keeps everything from two characters past the first '-'. Example: "Euro -
                    // EUR" has '-' at index 5, so the result starts at index 7 and is "EUR".
                    // Without any '-', IndexOf returns -1 and the result starts at index 1.
                    unitsSTRING = unitsSTRING.Substring(unitsSTRING.IndexOf("-") + 2);


                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height));

                    // escribimos el texto
                    e.Graphics.DrawString(string.Format("{0} ({1}):", Localization.TextResources.PagoEfectivo, unitsSTRING), _fuenteTitulo, Brushes.Black, area, sfImport);

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));

                    // Lo que nos ha entregado realmente en esa segunda moneda
                    var aux = segundaMoneda / decimal.Parse(Parameters.Default.FactorConversion.ToString());


                    // escribimos el texto
                    e.Graphics.DrawString(aux.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                    // The line above divides segundaMoneda by the configured FactorConversion,
                    // while each payment was multiplied by its own factor. When the two factors
                    // are equal, this gives back the amount handed over, for example 12.00 / 1.20
                    // = 10.00. A configured factor of zero makes the division throw, and the
                    // exception leaves the page handler and is discarded by the catch around
                    // Print.
                    prepararLinea += 20;

                    // importe entregado convertido
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.PagoEfectivo), _fuenteTitulo, Brushes.Black, area, sfImport);

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    // This is the same money multiplied by the per-payment factors, printed
                    // without the currency code.
                    e.Graphics.DrawString(segundaMoneda.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                    prepararLinea += 20;

                    // cambio devuelto
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.Cambio), _fuenteTitulo, Brushes.Black, area, sfImport);

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    // cambio is the combined change of cash and second-currency payments, the same
                    // figure already printed in the cash block.
                    e.Graphics.DrawString(cambio.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);
                    #endregion
                }

                // Añadimos el saldo actual del cliente
                if (_mVenta.Cliente != null && _mVenta.Cliente.Saldo.HasValue && _mVenta.Cliente.Saldo.Value != decimal.Zero)
                {
                    // Balance and points rows appear only for a non-zero value, and points are
                    // printed with two decimals.
                    prepararLinea += 30;

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.SaldoActual), _fuenteTitulo, Brushes.Black, area, sfImport);

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(_mVenta.Cliente.Saldo.Value.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);
                }

                // Añadimos los puntos actuales del cliente
                if (_mVenta.Cliente != null && _mVenta.Cliente.Puntos.HasValue && _mVenta.Cliente.Puntos.Value != 0)
                {
                    prepararLinea += 30;

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 170, prepararLinea, 100, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(130, prepararLinea, 100, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.PuntosActuales), _fuenteTitulo, Brushes.Black, area, sfImport);

                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(_mVenta.Cliente.Puntos.Value.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);
                }
            }

            // FIN TICKET
            #endregion totalticket

            #region myfooter
            var fuente = new Font("Microsoft Sans Serif", 8, FontStyle.Regular, GraphicsUnit.Point);

            // The tax-included note is also limited to _mTipo 0.
            if (_mTipo == 0)
            {
                prepararLinea += 30;
                
                // añadimos una linea
                if (_anchomaximopapel < 300)
                    e.Graphics.DrawLine(Pens.Black, 5, prepararLinea, _anchomaximopapel - 5, prepararLinea);
                else
                    e.Graphics.DrawLine(Pens.Black, 5, prepararLinea, 295, prepararLinea);

                //Altura
                prepararLinea += 5;

                var sfND = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    Trimming = StringTrimming.Word
                };

                area = _anchomaximopapel < 300 ? new Rectangle(5, prepararLinea, _anchomaximopapel - 10, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(5, prepararLinea, 290, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                e.Graphics.DrawString(Localization.TextResources.PRINT_TICKET_IMPUESTOSINCL, fuente, Brushes.Black, area, sfND);
            }
            prepararLinea += 30;
            // The employee line and the configured TextoTicket are printed only when the sale has
            // a closing employee, whatever the value of _mTipo.
            if (_mVenta.EmpleadoCierreID != null)
            {

                var sfEmpleado = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    Trimming = StringTrimming.Word
                };


                // The name is trimmed, so a missing surname leaves no trailing space.
                var empleado = Service.Centro.GetEmpleado(new ixsaNex.Pridabex.Data.Entities.EmpleadoRowKey { EmpleadoID = _mVenta.EmpleadoCierreID.Value });
                var empleadoname = (empleado.Nombre + " " + empleado.Apellidos).Trim();

                var mySize = new Size(_anchomaximopapel < 300 ? _anchomaximopapel - 10 : 290, (int)tamanhoespaciosubtotal.Height);

                var text = string.Format("{0}: {1}", Localization.TextResources.LeAtendio, empleadoname);

                // The box takes the measured size of the text wrapped to the paper width, so a
                // long name wraps inside it.
                mySize = TextRenderer.MeasureText(text, fuente, mySize, TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter);

                rectangle = new Rectangle(5, prepararLinea, mySize.Width, mySize.Height);

                e.Graphics.DrawString(text, fuente, Brushes.Black, rectangle, sfEmpleado);
                
                prepararLinea += 30;

                var sfND3 = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    Trimming = StringTrimming.Word
                };

                mySize = new Size(_anchomaximopapel < 300? _anchomaximopapel - 10 : 290, (int)tamanhoespaciosubtotal.Height);
                // The TextoTicket box grows by one line per three characters, using integer
                // division. Example: a 13-unit line and a 40-character text give 13 × 13 = 169.
                // Texts of three characters or fewer get a single line.
                if (Parameters.Default.TextoTicket.Length > 3)
                {
                    mySize.Height = mySize.Height * (Parameters.Default.TextoTicket.Length / 3);
                } 
                rectangle = new Rectangle(5, prepararLinea, mySize.Width, mySize.Height);
                e.Graphics.DrawString(Parameters.Default.TextoTicket, fuente, Brushes.Black, rectangle, sfND3);
            }
            fuente.Dispose();

            #endregion

            #endregion
        }

        private void JustificantePrint(PrintPageEventArgs e)
        {
            // Formato para las impresiones
            var sf = new StringFormat { Alignment = StringAlignment.Near };

            var clienteKey = new ixsaNex.Pridabex.Data.Entities.ClienteRowKey
                           {
                               ClienteID = _mJustificante.ClienteID
                           };

            var cliente = Service.Venta.GetCliente(clienteKey);

            // Variable que marca la posición vertical en la que se escribe
            var y = 140;

            // Medimos el tamaño de la palabra SUBTOTAL, así luego funcionara con la de cantidad, descuento, precio, importe
            var tamanhoespaciosubtotal = e.Graphics.MeasureString(Localization.TextResources.JustificantePago, _fuenteTitulo);

            // Imprimimos el Id de venta y la fecha
            e.Graphics.DrawString(Localization.TextResources.JustificantePago, _fuenteTitulo, Brushes.Black, 5, y);
            if (_anchomaximopapel < 300)
                e.Graphics.DrawString(_mJustificante.FechaHora.ToString("dd/MM/yyyy HH:mm"), _fuenteTitulo, Brushes.Black, _anchomaximopapel - 120, y, sf);
            else
                e.Graphics.DrawString(_mJustificante.FechaHora.ToString("dd/MM/yyyy HH:mm"), _fuenteTitulo, Brushes.Black, 180, y, sf);

            y += 30;

            // Escribimos el cliente
            var tamanho = new SizeF();
            var np = string.Format("{2}: {0} {1}", cliente.Nombre, cliente.Apellidos, Localization.TextResources.Cliente);

            if (_anchomaximopapel < 225)
            {
                tamanho = e.Graphics.MeasureString(np, _fuenteTitulo, _anchomaximopapel - 10);
                e.Graphics.DrawString(np, _fuenteTitulo, Brushes.Black, new Rectangle(5, y, _anchomaximopapel - 10, Convert.ToInt16(tamanho.Height) + 1));
            }
            else
                e.Graphics.DrawString(np, _fuenteTitulo, Brushes.Black, 5, y);

            if (!string.IsNullOrEmpty(cliente.Nif))
            {
                y += (int)tamanhoespaciosubtotal.Height;
                string mynif = string.Format("{1}: {0}", cliente.Nif, Localization.TextResources.PRINT_TICKET_NIF);
                if (_anchomaximopapel < 225)
                {
                    tamanho = e.Graphics.MeasureString(mynif, _fuenteTitulo, _anchomaximopapel - 10);
                    e.Graphics.DrawString(mynif, _fuenteTitulo, Brushes.Black, new Rectangle(5, y, _anchomaximopapel - 10, Convert.ToInt16(tamanho.Height) + 1));
                }
                else
                    e.Graphics.DrawString(mynif, _fuenteTitulo, Brushes.Black, 5, y);
            }

            //Si el pago es en Efectivo
            //Sumamos su saldo y el importe
            var saldoAMostrar = cliente.Saldo ?? 0;
            // saldoAMostrar is the client's stored Saldo, taken as zero when null, plus the value
            // the service returns for this movement. It is printed as the final balance.
            saldoAMostrar += Service.Centro.ClienteSaldo_SumFromMov(new DataEntity.ClienteSaldoMovimientoRowKey { ClienteSaldoMovimientoID = _mJustificante.ClienteSaldoMovimientoId });
            
            // Hacemos saltar 2 líneas
            y += 10 + (int)tamanhoespaciosubtotal.Height;


            var sfName = new StringFormat();
            sfName.Trimming = StringTrimming.Word;

            var sfImport = new StringFormat { Alignment = StringAlignment.Far };

            var tamanhoLinea = e.Graphics.MeasureString("pl", _fuente);

            // On narrow paper the label box starts 190 left of the right edge, but never left of x
            // 5. A width of 180 gives x = 5.
            var rectangle = _anchomaximopapel < 300 ? new Rectangle(Math.Max(_anchomaximopapel - 120 - 70, 5), y, 120, (int)tamanhoespaciosubtotal.Height) : new Rectangle(100, y, 120, Convert.ToInt16(tamanhoespaciosubtotal.Height));
            var area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, y, 65, (int)tamanhoLinea.Height) : new Rectangle(230, y, 65, Convert.ToInt16(tamanhoLinea.Height));

            e.Graphics.DrawString(Localization.TextResources.SaldoInicial, _fuenteTitulo, Brushes.Black, rectangle, sfImport);
            // The initial balance is the final one plus Total, so the two printed balances always
            // differ by exactly Total. Example: a final 20.00 and Total 50.00 print an initial
            // 70.00.
            e.Graphics.DrawString((saldoAMostrar + _mJustificante.Total).ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

            // Labels and amounts move down together, rectangle by the literal 20 and area by this
            // constant. Both values must stay equal or the two columns drift apart.
            const int MarginTopImport = 20;

            rectangle.Y += MarginTopImport;
            area.Y += MarginTopImport;

            if (_mJustificante.Efectivo > decimal.Zero)
            {
                e.Graphics.DrawString(Localization.TextResources.PagoEfectivo + ":", _fuenteTitulo, Brushes.Black, rectangle, sfImport);
                e.Graphics.DrawString(_mJustificante.Efectivo.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                // The change row is printed whenever cash is shown, even when Cambio is 0.
                rectangle.Y += 20;
                area.Y += MarginTopImport;

                e.Graphics.DrawString(Localization.TextResources.Cambio + ":", _fuenteTitulo, Brushes.Black, rectangle, sfImport);
                e.Graphics.DrawString(_mJustificante.Cambio.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                rectangle.Y += 20;
                area.Y += MarginTopImport;
            }

            if (_mJustificante.Tarjeta > decimal.Zero)
            {
                e.Graphics.DrawString(Localization.TextResources.PagoTarjeta + ":", _fuenteTitulo, Brushes.Black, rectangle, sfImport);
                e.Graphics.DrawString(_mJustificante.Tarjeta.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                rectangle.Y += 20;
                area.Y += MarginTopImport;
            }

            if (_mJustificante.Puntos > decimal.Zero)
            {
                e.Graphics.DrawString(Localization.TextResources.PagoPuntos + ":", _fuenteTitulo, Brushes.Black, rectangle, sfImport);
                e.Graphics.DrawString(_mJustificante.Puntos.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                rectangle.Y += 20;
                area.Y += MarginTopImport;
            }

            if (_mJustificante.Invitacion > decimal.Zero)
            {
                e.Graphics.DrawString(Localization.TextResources.PagoInvitacion + ":", _fuenteTitulo, Brushes.Black, rectangle, sfImport);
                e.Graphics.DrawString(_mJustificante.Invitacion.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                rectangle.Y += 20;
                area.Y += MarginTopImport;
            }

            // After the optional payment rows, y is the next free row, and the separator is drawn
            // 5 above it.
            y = rectangle.Y;

            // añadimos una linea
            if (_anchomaximopapel < 300)
                e.Graphics.DrawLine(Pens.Black, 5, y - 5, _anchomaximopapel - 5, y - 5);
            else
                e.Graphics.DrawLine(Pens.Black, 5, y - 5, 295, y - 5);

            rectangle.Y += 5;
            area.Y += 5;
            y += 20;

            e.Graphics.DrawString(Localization.TextResources.SaldoFinal, _fuenteTitulo, Brushes.Black, rectangle, sfImport);
            e.Graphics.DrawString(saldoAMostrar.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

            //Añadir usuario que ha realizado la venta
            y += 30;

            // Without a logged-in user the receipt ends after the final balance, with no employee
            // line.
            if (Security.Current == null)
                return;

            var sfND = new StringFormat
            {
                Alignment = StringAlignment.Center,
                Trimming = StringTrimming.Word
            };

            var fuente = new Font("Microsoft Sans Serif", 8, FontStyle.Regular, GraphicsUnit.Point);

            var empleadoKey = new ixsaNex.Pridabex.Data.Entities.EmpleadoRowKey
                            {
                                EmpleadoID = Security.Current.EmpleadoID
                            };

            var empleado = Service.Centro.GetEmpleado(empleadoKey);

            var empleadoname = (empleado.Nombre + " " + empleado.Apellidos).Trim();

            var mySize = new Size(_anchomaximopapel < 300 ? _anchomaximopapel - 10 : 290, (int)tamanhoespaciosubtotal.Height);

            var text = string.Format("{0}: {1}", Localization.TextResources.LeAtendio, empleadoname);

            mySize = TextRenderer.MeasureText(text, fuente, mySize, TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter);

            rectangle = new Rectangle(5, y, mySize.Width, mySize.Height);

            e.Graphics.DrawString(text, fuente, Brushes.Black, rectangle, sfND);
            fuente.Dispose();
        }

        /// <summary>
        /// preparamos los datos del cuerpo del documento
        /// </summary>
        /// <param name="e">Eventos de impressión</param>
        private void FacturaPrint(PrintPageEventArgs e)
        {
            // Formato para las impresiones
            var sf = new StringFormat { Alignment = StringAlignment.Near };

            //variable que guardara el tamaño de la fuente
            var tamanho = new SizeF();

            //variable para metter nombre y dirección del cliente
            var nombre = string.Empty;
            var fuente = new Font("Microsoft Sans Serif", 8, FontStyle.Regular, GraphicsUnit.Point);

            // Variable que marca la posición vertical en la que se escribe
            var y = 140;

            // Medimos el tamaño de la palabra SUBTOTAL, así luego funcionara con la de cantidad, descuento, precio, importe
            var tamanhoespaciosubtotal = e.Graphics.MeasureString(Localization.TextResources.Subt, _fuenteTitulo);

            // Imprimimos el Id de venta y la fecha
            e.Graphics.DrawString(string.Format("{0}: {1}", Localization.TextResources.DefinicionDocumentoFactura, _mFactura.FacturaCode), _fuenteTitulo, Brushes.Black, 5, y);

            y += 15;

            e.Graphics.DrawString(string.Format("{1}: {0} ", _mFactura.FechaHora.ToString("dd/MM/yyyy"), Localization.TextResources.PRINT_FACT_FECHA), _fuenteTitulo, Brushes.Black, 5, y, sf);

            // Escribimos una x después de la posición en la que estamos para que quede más separado
            y += 30;

            // Escribimos el cliente
            nombre = string.Format("{0}: {1}", Localization.TextResources.Cliente, _mFactura.ClienteNombreApellidos);

            // Invoice lines always use right-edge offsets, with no fixed-column variant, so on
            // paper wider than 300 the columns move right with the edge.
            tamanho = e.Graphics.MeasureString(nombre, _fuenteTitulo, _anchomaximopapel - 10);
            e.Graphics.DrawString(nombre, _fuenteTitulo, Brushes.Black, new Rectangle(5, y, _anchomaximopapel - 10, Convert.ToInt16(tamanho.Height) + 1));

            y += Convert.ToInt16(tamanho.Height);
            // The NIF row is printed even when ClienteNif is empty.
            nombre = string.Format("{1}: {0}", _mFactura.ClienteNif, Localization.TextResources.PRINT_TICKET_NIF);
            tamanho = e.Graphics.MeasureString(nombre, _fuenteTitulo, _anchomaximopapel - 10);
            e.Graphics.DrawString(nombre, _fuenteTitulo, Brushes.Black, new Rectangle(5, y, _anchomaximopapel - 10, Convert.ToInt16(tamanho.Height) + 1));

            y += 15;
            e.Graphics.DrawString(string.Format("{0}: ", Localization.TextResources.PRINT_FACT_DIRECCION), _fuenteTitulo, Brushes.Black, 5, y);

            // The address label stays at x 5, and its values go in a column from x 80 that wraps
            // within the remaining width. A width of 280 gives values 200 wide.
            var px = 80;

            tamanho = e.Graphics.MeasureString(_mFactura.ClienteDomicilio, _fuenteTitulo, _anchomaximopapel - px);
            e.Graphics.DrawString(_mFactura.ClienteDomicilio, _fuenteTitulo, Brushes.Black, new Rectangle(px, y, _anchomaximopapel - px, Convert.ToInt16(tamanho.Height) + 1));

            y += Convert.ToInt16(tamanho.Height);
            tamanho = e.Graphics.MeasureString(string.Format("{1} {0}", _mFactura.ClienteCP, Localization.TextResources.PRINT_FACT_CP), _fuenteTitulo, _anchomaximopapel - px);
            e.Graphics.DrawString(string.Format("{1} {0}", _mFactura.ClienteCP, Localization.TextResources.PRINT_FACT_CP), _fuenteTitulo, Brushes.Black, new Rectangle(px, y, _anchomaximopapel - px, Convert.ToInt16(tamanho.Height) + 1));

            y += Convert.ToInt16(tamanho.Height);
            tamanho = e.Graphics.MeasureString(_mFactura.ClientePoblacion, _fuenteTitulo, _anchomaximopapel - px);
            e.Graphics.DrawString(_mFactura.ClientePoblacion, _fuenteTitulo, Brushes.Black, new Rectangle(px, y, _anchomaximopapel - px, Convert.ToInt16(tamanho.Height) + 1));

            y += Convert.ToInt16(tamanho.Height);
            tamanho = e.Graphics.MeasureString(_mFactura.ClienteProvincia, _fuenteTitulo, _anchomaximopapel - px);
            e.Graphics.DrawString(_mFactura.ClienteProvincia, _fuenteTitulo, Brushes.Black, new Rectangle(px, y, _anchomaximopapel - px, Convert.ToInt16(tamanho.Height) + 1));

            y += Convert.ToInt16(tamanho.Height);

            // Escribimos una x después de la posición en la que estamos para que quede más separado
            y += 15;

            // Añadimos las cabeceras de Cantidad, Artículo y importe
            e.Graphics.DrawString(_anchomaximopapel < 225 ? Localization.TextResources.Art : Localization.TextResources.Articulo, _fuenteTitulo, Brushes.Black, 5, y);

            // elemnos donde se va a escribir
            var area = new Rectangle(_anchomaximopapel - 125, y, 35, Convert.ToInt16(tamanhoespaciosubtotal.Height));

            // Queremos que la palabra importe salga centrada
            var sfImporte = new StringFormat { Alignment = StringAlignment.Center };
            e.Graphics.DrawString("P.U.", _fuenteTitulo, Brushes.Black, area, sfImporte);

            e.Graphics.DrawString(Localization.TextResources.Cantidad, _fuenteTitulo, Brushes.Black, _anchomaximopapel - 90, y);
            e.Graphics.DrawString(Localization.TextResources.Subt, _fuenteTitulo, Brushes.Black, _anchomaximopapel - 45, y);

            y += 5;

            // añadimos una linea
            e.Graphics.DrawLine(Pens.Black, 5, y + tamanhoespaciosubtotal.Height, _anchomaximopapel - 5, y + tamanhoespaciosubtotal.Height);

            y += 5;

            // empezamos a escribir el texto
            int prepararLinea = Convert.ToInt16(y + tamanhoespaciosubtotal.Height);

            var sfName = new StringFormat();
            sfName.Trimming = StringTrimming.Word;

            var sfImport = new StringFormat { Alignment = StringAlignment.Far };

            var tamanhoLinea = e.Graphics.MeasureString("pl", _fuente);

            var importe = (double)0;
            var cantidad = 0;
            var importeDescuento = (double)0;
            var listaIva = new List<TaxLine>();

            foreach (var item in _mFactura.Lineas)
            {
                // Mide el tamaño del texto
                tamanho = e.Graphics.MeasureString(item.ItemName, _fuente, _anchomaximopapel - 135, sfName);
                var rectangle = new Rectangle(5, prepararLinea, _anchomaximopapel - 135, Convert.ToInt16(tamanho.Height) + 1);

                // Añadimos el nombre del producto
                e.Graphics.DrawString(item.ItemName, _fuente, Brushes.Black, rectangle, sfName);

                // ahora añadimos el precio
                rectangle = new Rectangle(_anchomaximopapel - 135, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                // The unit price shows four decimals, unlike the two used on tickets.
                e.Graphics.DrawString(item.PU.ToString("0.0000"), _fuente, Brushes.Black, rectangle, sfImport);

                // añadimos la cantidad
                cantidad = item.Cantidad - item.Bonificacion;
                rectangle = new Rectangle(_anchomaximopapel - 90, prepararLinea, 40, Convert.ToInt16(tamanhoLinea.Height));
                e.Graphics.DrawString(cantidad.ToString(), _fuente, Brushes.Black, rectangle, sfImport);

                // añadimos el importe del producto
                importe = Convert.ToDouble(item.TotalLinea - item.TotalImpuesto);
                // The amount column shows the net line amount, TotalLinea minus TotalImpuesto,
                // rather than price × quantity.
                rectangle = new Rectangle(_anchomaximopapel - 50, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                e.Graphics.DrawString(importe.ToString("0.00"), _fuente, Brushes.Black, rectangle, sfImport);

                // comprobar si tiene descuento la línea
                if (item.Descuento > 0)
                {
                    // Aumentar espacio para el do descuento
                    prepararLinea += (Convert.ToInt16(tamanho.Height)) + 2;

                    // añadir el nombre del descuento
                    rectangle = new Rectangle(30, prepararLinea, 170, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(Localization.TextResources.Descuento, _fuente, Brushes.Black, rectangle, sfName);

                    // añadimos el procentaje de descuento al producto
                    rectangle = new Rectangle(_anchomaximopapel - 90, prepararLinea, 40, Convert.ToInt16(tamanhoLinea.Height));
                    e.Graphics.DrawString(item.Descuento + "%", _fuente, Brushes.Black, rectangle, sfImport);

                    // añadimos el importe del producto
                    importeDescuento = 0 - (importe * item.Descuento) / 100;
                    rectangle = new Rectangle(_anchomaximopapel - 50, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                    e.Graphics.DrawString(importeDescuento.ToString("0.00"), _fuente, Brushes.Black, rectangle, sfImport);

                    // mide el tamaño para el texto
                    tamanho = e.Graphics.MeasureString(Localization.TextResources.Descuento, _fuente, 165, sfName);
                }

                // Añadimos el desglose de iva

                var importeLinea = (item.TotalLinea - item.TotalImpuesto);

                // Same ordered merge by rate as on the sale ticket.
                int listaIvaIndex = 0;
                for (; listaIvaIndex < listaIva.Count; listaIvaIndex++)
                {
                    if (listaIva[listaIvaIndex].Iva >= item.PorcImpuesto)
                        break;
                }

                if (listaIvaIndex < listaIva.Count && listaIva[listaIvaIndex].Iva == item.PorcImpuesto)
                {
                    listaIva[listaIvaIndex].BaseImponible += importeLinea;
                    listaIva[listaIvaIndex].Importe += item.TotalImpuesto;
                }
                else
                {
                    TaxLine taxLine = new TaxLine
                    {
                        Iva = item.PorcImpuesto,
                        BaseImponible = importeLinea,
                        Importe = item.TotalImpuesto
                    };

                    if (listaIvaIndex != listaIva.Count)
                        listaIva.Insert(listaIvaIndex, taxLine);
                    else
                        listaIva.Add(taxLine);
                }

                // Sumar altura
                prepararLinea = prepararLinea + (Convert.ToInt16(tamanho.Height)) + 5;
            }

            // añadimos una linea
            e.Graphics.DrawLine(Pens.Black, 5, prepararLinea - 5, _anchomaximopapel - 5, prepararLinea - 5);

            // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
            area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height));

            // escribimos el texto del total en el lugar elegido 
            var literalTotal = Localization.TextResources.SUBTOTAL;
            // Subtotal and total use the "C" currency format of the current culture, while the
            // rest of the invoice uses plain "0.00".
            var valorTotal = (_mFactura.Total - _mFactura.ImporteImpuesto);
            var valorString = valorTotal.ToString("C");

            e.Graphics.DrawString(string.Format("{0}:", literalTotal), _fuenteTitulo, Brushes.Black, area, sfImport);

            // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
            area = new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height));

            // escribimos el texto
            e.Graphics.DrawString(valorString, _fuenteTitulo, Brushes.Black, area, sfImport);

            // Escribimos una x después de la posición en la que estamos para que quede más separado
            prepararLinea += 3;

            // Escribimos una x después de la posición en la que estamos para que quede más separado
            prepararLinea += 10;

            // One row per rate, in ascending order, with the rate and net base together and the
            // tax amount beside them. The separator after the loop starts at width − 150, the left
            // edge of the Total label.
            foreach (var iva in listaIva)
            {
                // mostrar datos de impuestos y total del mismo
                area = new Rectangle(_anchomaximopapel - 140, prepararLinea, 80, Convert.ToInt16(tamanhoLinea.Height));
                e.Graphics.DrawString(string.Format("{0}% ({1})", iva.Iva, iva.BaseImponible.ToString("0.00")), _fuente, Brushes.Black, area, sfImport);
                area = new Rectangle(_anchomaximopapel - 60, prepararLinea, 55, Convert.ToInt16(tamanhoLinea.Height));
                e.Graphics.DrawString(iva.Importe.ToString("0.00"), _fuente, Brushes.Black, area, sfImport);
                prepararLinea += Convert.ToInt16(tamanhoLinea.Height);
            }

            // Escribimos una x después de la posición en la que estamos para que quede más separado
            prepararLinea += 10;

            // añadimos una linea
            e.Graphics.DrawLine(Pens.Black, 150 + _anchomaximopapel - 300, prepararLinea - 5, _anchomaximopapel - 5, prepararLinea - 5);

            // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
            area = new Rectangle(_anchomaximopapel - 150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height));

            // escribimos el texto
            e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.Total), _fuenteTitulo, Brushes.Black, area, sfImport);

            // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
            area = new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height));

            // escribimos el texto
            e.Graphics.DrawString(_mFactura.Total.ToString("C"), _fuenteTitulo, Brushes.Black, area, sfImport);

            // Escribimos una x después de la posición en la que estamos para que quede más separado
            prepararLinea += 30;

            // añadimos una linea
            e.Graphics.DrawLine(Pens.Black, 5, prepararLinea, _anchomaximopapel - 5, prepararLinea);

            prepararLinea += 5;

            var sfND = new StringFormat
            {
                Alignment = StringAlignment.Center,
                Trimming = StringTrimming.Word
            };

            area = new Rectangle(5, prepararLinea, _anchomaximopapel - 10, Convert.ToInt16(tamanhoespaciosubtotal.Height));
            e.Graphics.DrawString(Localization.TextResources.PRINT_FACT_PRECIOMONEDA, fuente, Brushes.Black, area, sfND);
            fuente.Dispose();
        }

        /// <summary>
        /// preparamos los datos del cuerpo del documento
        /// </summary>
        /// <param name="e">Eventos de impressión</param>
        private void PresupuestoPrint(PrintPageEventArgs e)
        {
            // Formato para las impresiones
            var sf = new StringFormat { Alignment = StringAlignment.Near };

            //variable que guardara el tamaño de la fuente
            var tamanho = new SizeF();

            // Variable que marca la posición vertical en la que se escribe
            var y = 160;

            // Medimos el tamaño de la palabra SUBTOTAL, así luego funcionara con la de cantidad, descuento, precio, importe
            var tamanhoespaciosubtotal = e.Graphics.MeasureString(Localization.TextResources.Subt, _fuenteTitulo);

            // Imprimimos el Id de venta y la fecha
            e.Graphics.DrawString(string.Format("{0}: {1}", Localization.TextResources.DefinicionDocumentoPresupuesto, _mPresupuesto.PresupuestoCode), _fuenteTitulo, Brushes.Black, 5, y);

            y += 30;
            e.Graphics.DrawString(_mPresupuesto.Fecha.ToString("dd/MM/yyyy HH:mm"), _fuenteTitulo, Brushes.Black, 5, y, sf);
            y += 15;

            // Escribimos el cliente
            if (_anchomaximopapel < 225)
            {
                tamanho = e.Graphics.MeasureString(string.Format("{2}: {0} {1}", _mPresupuesto.Cliente.Nombre, _mPresupuesto.Cliente.Apellidos, Localization.TextResources.Cliente), _fuenteTitulo, _anchomaximopapel - 10);
                e.Graphics.DrawString(string.Format("{2}: {0} {1}", _mPresupuesto.Cliente.Nombre, _mPresupuesto.Cliente.Apellidos, Localization.TextResources.Cliente), _fuenteTitulo, Brushes.Black, new Rectangle(5, y, _anchomaximopapel - 10, Convert.ToInt16(tamanho.Height) + 1));
            }
            else
                e.Graphics.DrawString(string.Format("{2}: {0} {1}", _mPresupuesto.Cliente.Nombre, _mPresupuesto.Cliente.Apellidos, Localization.TextResources.Cliente), _fuenteTitulo, Brushes.Black, 5, y);

            if (!string.IsNullOrEmpty(_mPresupuesto.Cliente.Nif))
            {
                y += 15;
                if (_anchomaximopapel < 225)
                {
                    tamanho = e.Graphics.MeasureString(string.Format("{1}: {0}", _mPresupuesto.Cliente.Nif, Localization.TextResources.PRINT_TICKET_NIF), _fuenteTitulo, _anchomaximopapel - 10);
                    e.Graphics.DrawString(string.Format("{1}: {0}", _mPresupuesto.Cliente.Nif, Localization.TextResources.PRINT_TICKET_NIF), _fuenteTitulo, Brushes.Black, new Rectangle(5, y, _anchomaximopapel - 10, Convert.ToInt16(tamanho.Height) + 1));
                }
                else
                    e.Graphics.DrawString(string.Format("{1}: {0}", _mPresupuesto.Cliente.Nif, Localization.TextResources.PRINT_TICKET_NIF), _fuenteTitulo, Brushes.Black, 5, y);
            }

            // Escribimos una x después de la posición en la que estamos para que quede más separado
            y += 30;

            // Añadimos las cabeceras de Cantidad, Artículo y importe
            e.Graphics.DrawString(_anchomaximopapel < 225 ? Localization.TextResources.Art : Localization.TextResources.Articulo, _fuenteTitulo, Brushes.Black, 5, y);

            // Primero en este caso queremos que el importe salga en dos posiciones, en el tamaño mínimo tiene q salir al final, es por esto que delimitamos con los rectangle el área en donde queremos que salga con un tiempo fijo y no con la x calculada
            Rectangle area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 135, y, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(165, y, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height));

            // Queremos que la palabra importe salga centrada
            var sfImporte = new StringFormat { Alignment = StringAlignment.Center };
            e.Graphics.DrawString(Localization.TextResources.PVP, _fuenteTitulo, Brushes.Black, area, sfImporte);

            if (_anchomaximopapel < 300)
                e.Graphics.DrawString(Localization.TextResources.Cantidad, _fuenteTitulo, Brushes.Black, _anchomaximopapel - 90, y);
            else
                e.Graphics.DrawString(Localization.TextResources.Cantidad, _fuenteTitulo, Brushes.Black, 210, y);

            if (_anchomaximopapel < 300)
                e.Graphics.DrawString(Localization.TextResources.Subt, _fuenteTitulo, Brushes.Black, _anchomaximopapel - 45, y);
            else
                e.Graphics.DrawString(Localization.TextResources.Subt, _fuenteTitulo, Brushes.Black, 255, y);

            y += 5;

            // añadimos una linea
            if (_anchomaximopapel < 300)
                e.Graphics.DrawLine(Pens.Black, 5, y + tamanhoespaciosubtotal.Height, _anchomaximopapel - 5, y + tamanhoespaciosubtotal.Height);
            else
                e.Graphics.DrawLine(Pens.Black, 5, y + tamanhoespaciosubtotal.Height, 295, y + tamanhoespaciosubtotal.Height);

            y += 5;

            // empezamos a escribir el texto
            int prepararLinea = Convert.ToInt16(y + tamanhoespaciosubtotal.Height);

            var sfName = new StringFormat();
            sfName.Trimming = StringTrimming.Word;

            var sfImport = new StringFormat { Alignment = StringAlignment.Far };

            var tamanhoLinea = e.Graphics.MeasureString("pl", _fuente);

            var importe = (double)0;
            var cantidad = 0;
            var importeDescuento = (double)0;
            var listaIva = new List<TaxLine>();
            foreach (var item in _mPresupuesto.Lineas)
            {
                // Mide el tamaño del texto
                if (_anchomaximopapel < 300)
                    tamanho = e.Graphics.MeasureString(item.Nombre, _fuente, _anchomaximopapel - 135, sfName);
                else
                    tamanho = e.Graphics.MeasureString(item.Nombre, _fuente, 165, sfName);

                if (_anchomaximopapel < 300)
                    area = new Rectangle(5, prepararLinea, _anchomaximopapel - 135, Convert.ToInt16(tamanho.Height) + 1);
                else
                    area = new Rectangle(5, prepararLinea, 165, Convert.ToInt16(tamanho.Height) + 1);

                // Añadimos el nombre del producto
                e.Graphics.DrawString(item.Nombre, _fuente, Brushes.Black, area, sfName);

                // ahora añadimos el precio
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 135, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                else
                    area = new Rectangle(165, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                e.Graphics.DrawString(item.Pvp.ToString("0.00"), _fuente, Brushes.Black, area, sfImport);

                // añadimos la cantidad
                cantidad = item.Cantidad - item.Bonificacion;
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 90, prepararLinea, 40, Convert.ToInt16(tamanhoLinea.Height));
                else
                    area = new Rectangle(210, prepararLinea, 40, Convert.ToInt16(tamanhoLinea.Height));
                e.Graphics.DrawString(cantidad.ToString(), _fuente, Brushes.Black, area, sfImport);

                // añadimos el importe del producto
                importe = Convert.ToDouble(item.Pvp * cantidad);
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 50, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                else
                    area = new Rectangle(250, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                e.Graphics.DrawString(importe.ToString("0.00"), _fuente, Brushes.Black, area, sfImport);

                // comprobar si tiene descuento la línea
                if (item.Descuento > 0)
                {
                    // Aumentar espacio para el do descuento
                    prepararLinea += (Convert.ToInt16(tamanho.Height)) + 2;

                    // añadir el nombre del descuento 30 + 180 - 30
                    area = new Rectangle(30, prepararLinea, 170, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                    e.Graphics.DrawString(Localization.TextResources.Descuento, _fuente, Brushes.Black, area, sfName);

                    // añadimos el procentaje de descuento al producto
                    if (_anchomaximopapel < 300)
                        area = new Rectangle(_anchomaximopapel - 90, prepararLinea, 40, Convert.ToInt16(tamanhoLinea.Height));
                    else
                        area = new Rectangle(210, prepararLinea, 40, Convert.ToInt16(tamanhoLinea.Height));

                    e.Graphics.DrawString(item.Descuento + "%", _fuente, Brushes.Black, area, sfImport);

                    // añadimos el importe del producto
                    importeDescuento = 0 - (importe * item.Descuento) / 100;
                    if (_anchomaximopapel < 300)
                        area = new Rectangle(_anchomaximopapel - 50, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                    else
                        area = new Rectangle(250, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));

                    e.Graphics.DrawString(importeDescuento.ToString("0.00"), _fuente, Brushes.Black, area, sfImport);

                    // mide el tamaño para el texto
                    tamanho = e.Graphics.MeasureString(Localization.TextResources.Descuento, _fuente, 165, sfName);
                }

                // Añadimos el desglose de iva
                var importeLinea = (item.TotalLinea - item.TotalImpuesto);

                // Same ordered merge by rate as on the sale ticket.
                int listaIvaIndex = 0;
                for (; listaIvaIndex < listaIva.Count; listaIvaIndex++)
                {
                    if (listaIva[listaIvaIndex].Iva >= item.PorcImpuesto)
                        break;
                }

                if (listaIvaIndex < listaIva.Count && listaIva[listaIvaIndex].Iva == item.PorcImpuesto)
                {
                    listaIva[listaIvaIndex].BaseImponible += importeLinea;
                    listaIva[listaIvaIndex].Importe += item.TotalImpuesto;
                }
                else
                {
                    TaxLine taxLine = new TaxLine
                    {
                        Iva = item.PorcImpuesto,
                        BaseImponible = importeLinea,
                        Importe = item.TotalImpuesto
                    };

                    if (listaIvaIndex != listaIva.Count)
                        listaIva.Insert(listaIvaIndex, taxLine);
                    else 
                        listaIva.Add(taxLine);
                }

                // Sumar altura
                prepararLinea += (Convert.ToInt16(tamanho.Height)) + 5;
            }

            // añadimos una linea
            if (_anchomaximopapel < 300)
                e.Graphics.DrawLine(Pens.Black, 5, prepararLinea - 5, _anchomaximopapel - 5, prepararLinea - 5);
            else
                e.Graphics.DrawLine(Pens.Black, 5, prepararLinea - 5, 295, prepararLinea - 5);

            // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
            area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height)) : new Rectangle(150, prepararLinea, 80, Convert.ToInt16(tamanhoespaciosubtotal.Height));

            // escribimos el texto del total en el lugar elegido 
            string literalTotal = Localization.TextResources.Total;
            decimal valorTotal = _mPresupuesto.Total;
            string valorString = valorTotal.ToString("0.00");

            // Same Total/SUBTOTAL rule as on tickets, but a quote lists only the general discount,
            // with no points or invitation lines.
            if (_mPresupuesto.Total != _mPresupuesto.SubTotal)
            {
                literalTotal = Localization.TextResources.SUBTOTAL;
                valorTotal = _mPresupuesto.SubTotal;
                valorString = valorTotal.ToString("0.00");
            }

            e.Graphics.DrawString(string.Format("{0}:", literalTotal), _fuenteTitulo, Brushes.Black, area, sfImport);

            // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
            area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height));

            // escribimos el texto
            e.Graphics.DrawString(valorString, _fuenteTitulo, Brushes.Black, area, sfImport);

            prepararLinea += 3;

            if (_mPresupuesto.Total != _mPresupuesto.SubTotal)
            {
                // Añadimos el total de el % de descuento aplicado al total, si es el caso
                if (_mPresupuesto.DescuentoGeneral != 0)
                {
                    // Calculamos el importe del % de descuento
                    decimal importeDescuentoTotal = decimal.MinusOne * (_mPresupuesto.SubTotal * (decimal)_mPresupuesto.DescuentoGeneral / 100);

                    // Empezamos un poco más debajo
                    prepararLinea += Convert.ToInt16(tamanhoLinea.Height) + 5;

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 180, prepararLinea, 110, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(120, prepararLinea, 110, Convert.ToInt16(tamanhoLinea.Height));

                    // escribimos el texto
                    e.Graphics.DrawString(string.Format(Localization.TextResources.Ticket_Descuento, _mPresupuesto.DescuentoGeneral.ToString()), _fuente, Brushes.Black, area, sfImport);

                    // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                    area = _anchomaximopapel < 300 ? new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height)) : new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height));

                    // escribimos el texto
                    e.Graphics.DrawString(Decimal.Round(importeDescuentoTotal, 2, MidpointRounding.ToEven).ToString("0.00"), _fuente, Brushes.Black, area, sfImport);
                }

                // Empezamos un poco más debajo
                prepararLinea += Convert.ToInt16(tamanhoLinea.Height) + 5;

                // añadimos una linea
                if (_anchomaximopapel < 300)
                    e.Graphics.DrawLine(Pens.Black, 5, prepararLinea - 5, _anchomaximopapel - 5, prepararLinea - 5);
                else
                    e.Graphics.DrawLine(Pens.Black, 5, prepararLinea - 5, 295, prepararLinea - 5);

                // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 150, prepararLinea, 80, Convert.ToInt16(tamanhoLinea.Height));
                else
                    area = new Rectangle(150, prepararLinea, 80, Convert.ToInt16(tamanhoLinea.Height));

                // escribimos el texto
                e.Graphics.DrawString(string.Format("{0}:", Localization.TextResources.Total), _fuenteTitulo, Brushes.Black, area, sfImport);

                // elegimos el área de text que van a ocupar el texto, esto se hace para poder indicar la posición en la se escribirá
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 70, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height));
                else
                    area = new Rectangle(230, prepararLinea, 65, Convert.ToInt16(tamanhoLinea.Height));
                // escribimos el texto
                e.Graphics.DrawString((_mPresupuesto.Total).ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);
            }

            // avanzamos el espacio para añadir el texto de pie de ticket
            prepararLinea += 10;


            // escribimos la información del IVA 
            if (listaIva.Count > 0)
            {
                // añadimos espacio
                prepararLinea += 20;

                // escribiomos el título de porcentaje
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 170, prepararLinea, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                else
                    area = new Rectangle(130, prepararLinea, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height));

                e.Graphics.DrawString(Localization.TextResources.Porc, _fuenteTitulo, Brushes.Black, area, sfImporte);

                // escribimos el título de importe
                if (_anchomaximopapel < 300)
                    e.Graphics.DrawString(Localization.TextResources.BaseImp, _fuenteTitulo, Brushes.Black, _anchomaximopapel - 120, prepararLinea);
                else
                    e.Graphics.DrawString(Localization.TextResources.BaseImp, _fuenteTitulo, Brushes.Black, 180, prepararLinea);

                // escribimos el título de iva
                if (_anchomaximopapel < 300)
                    e.Graphics.DrawString(Localization.TextResources.IVA, _fuenteTitulo, Brushes.Black, _anchomaximopapel - 40, prepararLinea);
                else
                    e.Graphics.DrawString(Localization.TextResources.IVA, _fuenteTitulo, Brushes.Black, 260, prepararLinea);

                //añadimos una linea de separación
                if (_anchomaximopapel < 300)
                    e.Graphics.DrawLine(Pens.Black, 130 + _anchomaximopapel - 300, prepararLinea + 5 + tamanhoespaciosubtotal.Height, _anchomaximopapel - 5, prepararLinea + 5 + tamanhoespaciosubtotal.Height);
                else
                    e.Graphics.DrawLine(Pens.Black, 130, prepararLinea + 5 + tamanhoespaciosubtotal.Height, 295, prepararLinea + 5 + tamanhoespaciosubtotal.Height);

                // Escribimos una x después de la posición en la que estamos para que quede más separado
                prepararLinea += 10;

                var baseImponible = (decimal)0;
                var cuotaImponible = (decimal)0;

                // pasamos a la siguiente línea
                prepararLinea = Convert.ToInt16(prepararLinea + tamanhoespaciosubtotal.Height);

                // recorremos las líneas del iva
                foreach (var item in listaIva)
                {
                    // escribimos el porcentaje
                    if (_anchomaximopapel < 300)
                        area = new Rectangle(_anchomaximopapel - 170, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                    else
                        area = new Rectangle(130, prepararLinea, 45, Convert.ToInt16(tamanhoLinea.Height));
                    e.Graphics.DrawString(string.Format("{0}%", item.Iva), _fuente, Brushes.Black, area, sfImport);

                    // escribimos la base imponible
                    if (_anchomaximopapel < 300)
                        area = new Rectangle(_anchomaximopapel - 120, prepararLinea, 60, Convert.ToInt16(tamanhoLinea.Height));
                    else
                        area = new Rectangle(180, prepararLinea, 60, Convert.ToInt16(tamanhoLinea.Height));

                    e.Graphics.DrawString(string.Format("{0}", item.BaseImponible.ToString("0.00")), _fuente, Brushes.Black, area, sfImport);

                    // escribimos el cuota de iva
                    if (_anchomaximopapel < 300)
                        area = new Rectangle(_anchomaximopapel - 40, prepararLinea, 35, Convert.ToInt16(tamanhoLinea.Height));
                    else
                        area = new Rectangle(260, prepararLinea, 35, Convert.ToInt16(tamanhoLinea.Height));

                    e.Graphics.DrawString(string.Format("{0}", item.Importe.ToString("0.00")), _fuente, Brushes.Black, area, sfImport);

                    baseImponible = baseImponible + item.BaseImponible;
                    cuotaImponible = cuotaImponible + item.Importe;

                    // pasamos a la siguiente línea
                    prepararLinea = prepararLinea + Convert.ToInt16(tamanhoLinea.Height) + 5;
                }

                // añadimos una linea de separación
                if (_anchomaximopapel < 300)
                    e.Graphics.DrawLine(Pens.Black, 130 + _anchomaximopapel - 300, prepararLinea - 5, _anchomaximopapel - 5, prepararLinea - 5);
                else
                    e.Graphics.DrawLine(Pens.Black, 130, prepararLinea - 5, 295, prepararLinea - 5);

                // escribiomos el título de total
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 170, prepararLinea, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                else
                    area = new Rectangle(130, prepararLinea, 45, Convert.ToInt16(tamanhoespaciosubtotal.Height));

                e.Graphics.DrawString(Localization.TextResources.Total, _fuenteTitulo, Brushes.Black, area, sfImporte);

                // escribimos el el importe total
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 120, prepararLinea, 60, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                else
                    area = new Rectangle(180, prepararLinea, 60, Convert.ToInt16(tamanhoespaciosubtotal.Height));

                e.Graphics.DrawString(baseImponible.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                // escribimos el el cuota del iva
                if (_anchomaximopapel < 300)
                    area = new Rectangle(_anchomaximopapel - 40, prepararLinea, 35, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                else
                    area = new Rectangle(260, prepararLinea, 35, Convert.ToInt16(tamanhoespaciosubtotal.Height));

                e.Graphics.DrawString(cuotaImponible.ToString("0.00"), _fuenteTitulo, Brushes.Black, area, sfImport);

                // dejamos espacio para la siguiente linea
                prepararLinea += 10;
            }

            // On a new instance _mTipo is 0, so the tax-included note below is printed.
            var fuente = new Font("Microsoft Sans Serif", 8, FontStyle.Regular, GraphicsUnit.Point);

            // se añade esto para cuando hagas una rectificativa
            if (_mTipo == 0)
            {
                prepararLinea += 30;

                if (_anchomaximopapel < 300)
                    e.Graphics.DrawLine(Pens.Black, 5, prepararLinea, _anchomaximopapel - 5, prepararLinea);
                else
                    e.Graphics.DrawLine(Pens.Black, 5, prepararLinea, 295, prepararLinea);

                prepararLinea += 5;

                var sfND = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    Trimming = StringTrimming.Word
                };

                if (_anchomaximopapel < 300)
                    area = new Rectangle(5, prepararLinea, _anchomaximopapel - 10, Convert.ToInt16(tamanhoespaciosubtotal.Height));
                else
                    area = new Rectangle(5, prepararLinea, 290, Convert.ToInt16(tamanhoespaciosubtotal.Height));

                e.Graphics.DrawString(Localization.TextResources.PRINT_TICKET_IMPUESTOSINCL, fuente, Brushes.Black, area, sfND);
            }

            prepararLinea += 30;

            var sfND2 = new StringFormat
            {
                Alignment = StringAlignment.Center,
                Trimming = StringTrimming.Word
            };

            // Quotes always print the employee line, taken from the quote's EmpleadoID.
            var empleadoKey = new ixsaNex.Pridabex.Data.Entities.EmpleadoRowKey
                           {
                               EmpleadoID = _mPresupuesto.EmpleadoID
                           };

            var empleado = Service.Centro.GetEmpleado(empleadoKey);
            var empleadoname = (empleado.Nombre + " " + empleado.Apellidos).Trim();
            var mySize = new Size(_anchomaximopapel < 300 ? _anchomaximopapel - 10 : 290, (int)tamanhoespaciosubtotal.Height);
            var text = string.Format("{0}: {1}", Localization.TextResources.LeAtendio, empleadoname);
            mySize = TextRenderer.MeasureText(text, fuente, mySize, TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter);
            area = new Rectangle(5, prepararLinea, mySize.Width, mySize.Height);

            e.Graphics.DrawString(text, fuente, Brushes.Black, area, sfND2);

            prepararLinea += 30;

            sfND2 = new StringFormat
            {
                Alignment = StringAlignment.Center,
                Trimming = StringTrimming.Word
            };

            mySize = new Size(_anchomaximopapel < 300 ? _anchomaximopapel - 10 : 290, (int)tamanhoespaciosubtotal.Height);
            var mywidth = mySize.Height;
            // Same sizing as the ticket footer: one line per three characters of TextoTicket.
            if (Parameters.Default.TextoTicket.Length > 3)
            {
                mywidth = mySize.Height * (Parameters.Default.TextoTicket.Length / 3);

            }
            area = new Rectangle(5, prepararLinea, mySize.Width, mywidth);
            e.Graphics.DrawString(Parameters.Default.TextoTicket, fuente, Brushes.Black, area, sfND2);
            fuente.Dispose();
        }



        #region Gestionar impresora por defecto
        /// <summary>
        /// Obtengo el nombre de la impresora predeterminada
        /// </summary>
        /// <returns>nombre de la impresora por defecto</returns>
        private string GetDefaultPrinter()
        {
            var Impresoras = new System.Drawing.Printing.PrinterSettings();

            foreach (string sPrinter in PrinterSettings.InstalledPrinters)
            {
                Impresoras.PrinterName = sPrinter;

                // IsDefaultPrinter is checked by assigning each installed name in turn. An empty
                // string is returned when none is marked as default.
                if (Impresoras.IsDefaultPrinter)
                    return sPrinter;
            }

            return string.Empty;
        }

        /// <summary>
        /// Cambio de impresora predeterminada
        /// </summary>
        /// <param name="printerName">impresora a seleccionar</param>
        private void SetDefaultPrinter(string printerName)
        {
            // prepare to query to the instances of the class Win32_Printer
            var oQuery = new ObjectQuery("SELECT * FROM Win32_Printer");

            // launch the query
            using (var oSearcher = new ManagementObjectSearcher(oQuery))
            using (var oReturn = oSearcher.Get())
            {
                foreach (ManagementObject oPrinter in oReturn)
                {
                    if (string.Equals(oPrinter["name"].ToString(), printerName, StringComparison.OrdinalIgnoreCase))
                    {
                        // Only the printer named printerName receives the call. The change
                        // applies to the Windows user, not only to this process.
                        oPrinter.InvokeMethod("SetDefaultPrinter", new object[] { printerName });
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Prints a WPF FlowDocument on the ticket printer or the general printer. The Windows
        /// default printer is switched so the dialog opens on the chosen one, and the previous
        /// default is set back at the end.
        /// </summary>
        public void PrintFactura(bool isTicketPrint, FlowDocument document)
        {
            // Read before switching so it can be restored after printing or cancelling.
            var initialPrinter = GetDefaultPrinter();

            if (isTicketPrint)
            {
                SetDefaultPrinter(Parameters.Default.ImpresoraTickets);
            }
            else
            {
                SetDefaultPrinter(Parameters.Default.ImpresoraGeneral);
            }

            var pd = new System.Windows.Controls.PrintDialog();
            // The same dialog is reused on every retry, so settings chosen in it carry over.
            pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;

            bool _continuar;

            do
            {
                #region _init_
                _continuar = false;
                #endregion

                // Cancelling the dialog leaves _continuar false and ends the loop.
                if (pd.ShowDialog() == true)
                {
                    #region Pagination

                    // A margin of 20 is in WPF device-independent units of 1/96 inch, applied on
                    // each side.
                    var pagination = new PimpedPaginator.Definition { Margins = new System.Windows.Thickness(20), RepeatTableHeaders = false };

                    DocumentPaginator ppp = new PimpedPaginator(document, pagination);

                    #endregion

                    try
                    {
                        // "Factura" is the job name shown in the print queue.
                        pd.PrintDocument(ppp, "Factura");
                    }
                    catch
                    {
                        // Any exception while printing shows the dialog again, so the user can
                        // choose another printer or cancel.
                        _continuar = true;
                    }
                }
            }
            while (_continuar);
            // Runs after both success and cancel.
            SetDefaultPrinter(initialPrinter);
        }
    }
}
