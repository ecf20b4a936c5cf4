namespace Pridabex.Windows.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Esta clase fue generada automáticamente por StronglyTypedResourceBuilder
    // a través de una herramienta como ResGen o Visual Studio.
    // Para agregar o quitar un miembro, edite el archivo .ResX y, a continuación, vuelva a ejecutar ResGen
    // con la opción /str o recompile su proyecto de VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TextResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TextResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pridabex.Windows.Localization.TextResources", typeof(TextResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string _agenda {
            get {
                return ResourceManager.GetString("_agenda", resourceCulture);
            }
        }
        
        internal static string _almacen {
            get {
                return ResourceManager.GetString("_almacen", resourceCulture);
            }
        }
        
        internal static string _caja {
            get {
                return ResourceManager.GetString("_caja", resourceCulture);
            }
        }
        
        internal static string _empleados {
            get {
                return ResourceManager.GetString("_empleados", resourceCulture);
            }
        }
        
        internal static string _marketing {
            get {
                return ResourceManager.GetString("_marketing", resourceCulture);
            }
        }
        
        internal static string _pedidos {
            get {
                return ResourceManager.GetString("_pedidos", resourceCulture);
            }
        }
        
        internal static string _productos {
            get {
                return ResourceManager.GetString("_productos", resourceCulture);
            }
        }
        
        internal static string _servicios {
            get {
                return ResourceManager.GetString("_servicios", resourceCulture);
            }
        }
        
        internal static string _sms {
            get {
                return ResourceManager.GetString("_sms", resourceCulture);
            }
        }
        
        internal static string _tactil {
            get {
                return ResourceManager.GetString("_tactil", resourceCulture);
            }
        }
        
        internal static string _titAgenda {
            get {
                return ResourceManager.GetString("_titAgenda", resourceCulture);
            }
        }
        
        internal static string _titAlmacen {
            get {
                return ResourceManager.GetString("_titAlmacen", resourceCulture);
            }
        }
        
        internal static string _titCaja {
            get {
                return ResourceManager.GetString("_titCaja", resourceCulture);
            }
        }
        
        internal static string _titEmpleados {
            get {
                return ResourceManager.GetString("_titEmpleados", resourceCulture);
            }
        }
        
        internal static string _titMarketing {
            get {
                return ResourceManager.GetString("_titMarketing", resourceCulture);
            }
        }
        
        internal static string _titPedidos {
            get {
                return ResourceManager.GetString("_titPedidos", resourceCulture);
            }
        }
        
        internal static string _titProductos {
            get {
                return ResourceManager.GetString("_titProductos", resourceCulture);
            }
        }
        
        internal static string _titServicios {
            get {
                return ResourceManager.GetString("_titServicios", resourceCulture);
            }
        }
        
        internal static string _titSMS {
            get {
                return ResourceManager.GetString("_titSMS", resourceCulture);
            }
        }
        
        internal static string _titTactil {
            get {
                return ResourceManager.GetString("_titTactil", resourceCulture);
            }
        }
        
        internal static string _titVentas {
            get {
                return ResourceManager.GetString("_titVentas", resourceCulture);
            }
        }
        
        internal static string _ventas {
            get {
                return ResourceManager.GetString("_ventas", resourceCulture);
            }
        }
        
        internal static string AbrirCajaAbierta {
            get {
                return ResourceManager.GetString("AbrirCajaAbierta", resourceCulture);
            }
        }
        
        internal static string AbrirCajon {
            get {
                return ResourceManager.GetString("AbrirCajon", resourceCulture);
            }
        }
        
        internal static string ACredito {
            get {
                return ResourceManager.GetString("ACredito", resourceCulture);
            }
        }
        
        internal static string AddCampaignUsers {
            get {
                return ResourceManager.GetString("AddCampaignUsers", resourceCulture);
            }
        }
        
        internal static string Agenda {
            get {
                return ResourceManager.GetString("Agenda", resourceCulture);
            }
        }
        
        internal static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        internal static string Almacen {
            get {
                return ResourceManager.GetString("Almacen", resourceCulture);
            }
        }
        
        internal static string AñoAnt {
            get {
                return ResourceManager.GetString("AñoAnt", resourceCulture);
            }
        }
        
        internal static string AñoSig {
            get {
                return ResourceManager.GetString("AñoSig", resourceCulture);
            }
        }
        
        internal static string AperturadeCaja {
            get {
                return ResourceManager.GetString("AperturadeCaja", resourceCulture);
            }
        }
        
        internal static string Art {
            get {
                return ResourceManager.GetString("Art", resourceCulture);
            }
        }
        
        internal static string Articulo {
            get {
                return ResourceManager.GetString("Articulo", resourceCulture);
            }
        }
        
        internal static string BaseImp {
            get {
                return ResourceManager.GetString("BaseImp", resourceCulture);
            }
        }
        
        internal static string BasePrintCaja {
            get {
                return ResourceManager.GetString("BasePrintCaja", resourceCulture);
            }
        }
        
        internal static string BONO_Warning_DeleteNotAllowed {
            get {
                return ResourceManager.GetString("BONO_Warning_DeleteNotAllowed", resourceCulture);
            }
        }
        
        internal static string BONO_Warning_EditNotAllowed {
            get {
                return ResourceManager.GetString("BONO_Warning_EditNotAllowed", resourceCulture);
            }
        }
        
        internal static string BONO_Warning_ServiceAlreadyIncluded {
            get {
                return ResourceManager.GetString("BONO_Warning_ServiceAlreadyIncluded", resourceCulture);
            }
        }
        
        internal static string BonoEliminadoEnterprise {
            get {
                return ResourceManager.GetString("BonoEliminadoEnterprise", resourceCulture);
            }
        }
        
        internal static string Bonos {
            get {
                return ResourceManager.GetString("Bonos", resourceCulture);
            }
        }
        
        internal static string BonosPendientes {
            get {
                return ResourceManager.GetString("BonosPendientes", resourceCulture);
            }
        }
        
        internal static string BonoVacio {
            get {
                return ResourceManager.GetString("BonoVacio", resourceCulture);
            }
        }
        
        internal static string Caja {
            get {
                return ResourceManager.GetString("Caja", resourceCulture);
            }
        }
        
        internal static string CajaCierreID {
            get {
                return ResourceManager.GetString("CajaCierreID", resourceCulture);
            }
        }
        
        internal static string CajaControl {
            get {
                return ResourceManager.GetString("CajaControl", resourceCulture);
            }
        }
        
        internal static string Cambio {
            get {
                return ResourceManager.GetString("Cambio", resourceCulture);
            }
        }
        
        internal static string CambiosRealizados {
            get {
                return ResourceManager.GetString("CambiosRealizados", resourceCulture);
            }
        }
        
        internal static string CampaignClientesTotal {
            get {
                return ResourceManager.GetString("CampaignClientesTotal", resourceCulture);
            }
        }
        
        internal static string CampaignClientesTotalEmail {
            get {
                return ResourceManager.GetString("CampaignClientesTotalEmail", resourceCulture);
            }
        }
        
        internal static string CampaignClientesTotalFacebook {
            get {
                return ResourceManager.GetString("CampaignClientesTotalFacebook", resourceCulture);
            }
        }
        
        internal static string CampaignClientesTotalSMS {
            get {
                return ResourceManager.GetString("CampaignClientesTotalSMS", resourceCulture);
            }
        }
        
        internal static string CampaignClientesTotalTwiter {
            get {
                return ResourceManager.GetString("CampaignClientesTotalTwiter", resourceCulture);
            }
        }
        
        internal static string CampaignMensajesError {
            get {
                return ResourceManager.GetString("CampaignMensajesError", resourceCulture);
            }
        }
        
        internal static string CampaignMensajesExito {
            get {
                return ResourceManager.GetString("CampaignMensajesExito", resourceCulture);
            }
        }
        
        internal static string CampaignMensajesPendientes {
            get {
                return ResourceManager.GetString("CampaignMensajesPendientes", resourceCulture);
            }
        }
        
        internal static string CampaignSelectorClientesApplyAdd {
            get {
                return ResourceManager.GetString("CampaignSelectorClientesApplyAdd", resourceCulture);
            }
        }
        
        internal static string CampaignSelectorClientesApplyRemove {
            get {
                return ResourceManager.GetString("CampaignSelectorClientesApplyRemove", resourceCulture);
            }
        }
        
        internal static string CancelarModificarPuntuacion {
            get {
                return ResourceManager.GetString("CancelarModificarPuntuacion", resourceCulture);
            }
        }
        
        internal static string Cantidad {
            get {
                return ResourceManager.GetString("Cantidad", resourceCulture);
            }
        }
        
        internal static string ChangeImpuestoError {
            get {
                return ResourceManager.GetString("ChangeImpuestoError", resourceCulture);
            }
        }
        
        internal static string ChangeImpuestoOk {
            get {
                return ResourceManager.GetString("ChangeImpuestoOk", resourceCulture);
            }
        }
        
        internal static string CHECKINOUT_BYE {
            get {
                return ResourceManager.GetString("CHECKINOUT_BYE", resourceCulture);
            }
        }
        
        internal static string CHECKINOUT_HELLO {
            get {
                return ResourceManager.GetString("CHECKINOUT_HELLO", resourceCulture);
            }
        }
        
        internal static string CierreCaja {
            get {
                return ResourceManager.GetString("CierreCaja", resourceCulture);
            }
        }
        
        internal static string CierredeCaja {
            get {
                return ResourceManager.GetString("CierredeCaja", resourceCulture);
            }
        }
        
        internal static string Cliente {
            get {
                return ResourceManager.GetString("Cliente", resourceCulture);
            }
        }
        
        internal static string ClienteAusencia {
            get {
                return ResourceManager.GetString("ClienteAusencia", resourceCulture);
            }
        }
        
        internal static string ClienteEliminadoEnterprise {
            get {
                return ResourceManager.GetString("ClienteEliminadoEnterprise", resourceCulture);
            }
        }
        
        internal static string ClienteNombreLength {
            get {
                return ResourceManager.GetString("ClienteNombreLength", resourceCulture);
            }
        }
        
        internal static string Clientes {
            get {
                return ResourceManager.GetString("Clientes", resourceCulture);
            }
        }
        
        internal static string ClientesMorosos {
            get {
                return ResourceManager.GetString("ClientesMorosos", resourceCulture);
            }
        }
        
        internal static string CodPostal {
            get {
                return ResourceManager.GetString("CodPostal", resourceCulture);
            }
        }
        
        internal static string ComentarioFacebookError {
            get {
                return ResourceManager.GetString("ComentarioFacebookError", resourceCulture);
            }
        }
        
        internal static string ComentarioFacebookExito {
            get {
                return ResourceManager.GetString("ComentarioFacebookExito", resourceCulture);
            }
        }
        
        internal static string COMMON_TODAY {
            get {
                return ResourceManager.GetString("COMMON_TODAY", resourceCulture);
            }
        }
        
        internal static string COMMON_YESTERDAY {
            get {
                return ResourceManager.GetString("COMMON_YESTERDAY", resourceCulture);
            }
        }
        
        internal static string Configuracion {
            get {
                return ResourceManager.GetString("Configuracion", resourceCulture);
            }
        }
        
        internal static string consejo_1_1 {
            get {
                return ResourceManager.GetString("consejo_1_1", resourceCulture);
            }
        }
        
        internal static string consejo_1_2 {
            get {
                return ResourceManager.GetString("consejo_1_2", resourceCulture);
            }
        }
        
        internal static string consejo_1_3 {
            get {
                return ResourceManager.GetString("consejo_1_3", resourceCulture);
            }
        }
        
        internal static string consejo_2_1 {
            get {
                return ResourceManager.GetString("consejo_2_1", resourceCulture);
            }
        }
        
        internal static string consejo_2_2 {
            get {
                return ResourceManager.GetString("consejo_2_2", resourceCulture);
            }
        }
        
        internal static string consejo_2_3 {
            get {
                return ResourceManager.GetString("consejo_2_3", resourceCulture);
            }
        }
        
        internal static string consejo_3_1_1 {
            get {
                return ResourceManager.GetString("consejo_3_1_1", resourceCulture);
            }
        }
        
        internal static string consejo_3_1_2 {
            get {
                return ResourceManager.GetString("consejo_3_1_2", resourceCulture);
            }
        }
        
        internal static string consejo_3_2_1 {
            get {
                return ResourceManager.GetString("consejo_3_2_1", resourceCulture);
            }
        }
        
        internal static string consejo_3_2_2 {
            get {
                return ResourceManager.GetString("consejo_3_2_2", resourceCulture);
            }
        }
        
        internal static string consejo_3_3_1 {
            get {
                return ResourceManager.GetString("consejo_3_3_1", resourceCulture);
            }
        }
        
        internal static string consejo_3_3_2 {
            get {
                return ResourceManager.GetString("consejo_3_3_2", resourceCulture);
            }
        }
        
        internal static string consejo_4_1 {
            get {
                return ResourceManager.GetString("consejo_4_1", resourceCulture);
            }
        }
        
        internal static string consejo_4_2 {
            get {
                return ResourceManager.GetString("consejo_4_2", resourceCulture);
            }
        }
        
        internal static string consejo_4_3 {
            get {
                return ResourceManager.GetString("consejo_4_3", resourceCulture);
            }
        }
        
        internal static string consejo_5_1 {
            get {
                return ResourceManager.GetString("consejo_5_1", resourceCulture);
            }
        }
        
        internal static string consejo_5_2 {
            get {
                return ResourceManager.GetString("consejo_5_2", resourceCulture);
            }
        }
        
        internal static string consejo_5_3_1 {
            get {
                return ResourceManager.GetString("consejo_5_3_1", resourceCulture);
            }
        }
        
        internal static string consejo_5_3_2 {
            get {
                return ResourceManager.GetString("consejo_5_3_2", resourceCulture);
            }
        }
        
        internal static string Consumo {
            get {
                return ResourceManager.GetString("Consumo", resourceCulture);
            }
        }
        
        internal static string Contraer {
            get {
                return ResourceManager.GetString("Contraer", resourceCulture);
            }
        }
        
        internal static string ConversionMexico {
            get {
                return ResourceManager.GetString("ConversionMexico", resourceCulture);
            }
        }
        
        internal static string CuotaPrinCaja {
            get {
                return ResourceManager.GetString("CuotaPrinCaja", resourceCulture);
            }
        }
        
        internal static string CUSTOMER_MESSAGE_NEWINVOICE_INCOMPLETE_DATA {
            get {
                return ResourceManager.GetString("CUSTOMER_MESSAGE_NEWINVOICE_INCOMPLETE_DATA", resourceCulture);
            }
        }
        
        internal static string CUSTOMER_MESSAGE_NEWTICKET_CHECKOUTCLOSED {
            get {
                return ResourceManager.GetString("CUSTOMER_MESSAGE_NEWTICKET_CHECKOUTCLOSED", resourceCulture);
            }
        }
        
        internal static string DefinicionDocumentoFactura {
            get {
                return ResourceManager.GetString("DefinicionDocumentoFactura", resourceCulture);
            }
        }
        
        internal static string DefinicionDocumentoPresupuesto {
            get {
                return ResourceManager.GetString("DefinicionDocumentoPresupuesto", resourceCulture);
            }
        }
        
        internal static string DeleteCampaignUsers {
            get {
                return ResourceManager.GetString("DeleteCampaignUsers", resourceCulture);
            }
        }
        
        internal static string DeleteService {
            get {
                return ResourceManager.GetString("DeleteService", resourceCulture);
            }
        }
        
        internal static string DescuadreAceptado {
            get {
                return ResourceManager.GetString("DescuadreAceptado", resourceCulture);
            }
        }
        
        internal static string Descuento {
            get {
                return ResourceManager.GetString("Descuento", resourceCulture);
            }
        }
        
        internal static string DescuentoPorBono {
            get {
                return ResourceManager.GetString("DescuentoPorBono", resourceCulture);
            }
        }
        
        internal static string DesgloseMovimientosDeCaja {
            get {
                return ResourceManager.GetString("DesgloseMovimientosDeCaja", resourceCulture);
            }
        }
        
        internal static string DiaAnt {
            get {
                return ResourceManager.GetString("DiaAnt", resourceCulture);
            }
        }
        
        internal static string DiaSig {
            get {
                return ResourceManager.GetString("DiaSig", resourceCulture);
            }
        }
        
        internal static string DomingosFestivos {
            get {
                return ResourceManager.GetString("DomingosFestivos", resourceCulture);
            }
        }
        
        internal static string Efectivo {
            get {
                return ResourceManager.GetString("Efectivo", resourceCulture);
            }
        }
        
        internal static string Efectivo_Venta {
            get {
                return ResourceManager.GetString("Efectivo_Venta", resourceCulture);
            }
        }
        
        internal static string EfectivoSegundaMoneda {
            get {
                return ResourceManager.GetString("EfectivoSegundaMoneda", resourceCulture);
            }
        }
        
        internal static string EmailError {
            get {
                return ResourceManager.GetString("EmailError", resourceCulture);
            }
        }
        
        internal static string EmailExito {
            get {
                return ResourceManager.GetString("EmailExito", resourceCulture);
            }
        }
        
        internal static string EmpleadoCierre {
            get {
                return ResourceManager.GetString("EmpleadoCierre", resourceCulture);
            }
        }
        
        internal static string EmpleadoEliminadoEnterprise {
            get {
                return ResourceManager.GetString("EmpleadoEliminadoEnterprise", resourceCulture);
            }
        }
        
        internal static string EmpleadoInicio {
            get {
                return ResourceManager.GetString("EmpleadoInicio", resourceCulture);
            }
        }
        
        internal static string Empleados {
            get {
                return ResourceManager.GetString("Empleados", resourceCulture);
            }
        }
        
        internal static string EntregaCuentaEfectivo {
            get {
                return ResourceManager.GetString("EntregaCuentaEfectivo", resourceCulture);
            }
        }
        
        internal static string EntregaCuentaTarjeta {
            get {
                return ResourceManager.GetString("EntregaCuentaTarjeta", resourceCulture);
            }
        }
        
        internal static string Entregas {
            get {
                return ResourceManager.GetString("Entregas", resourceCulture);
            }
        }
        
        internal static string ErrorActualizacion {
            get {
                return ResourceManager.GetString("ErrorActualizacion", resourceCulture);
            }
        }
        
        internal static string ErrorActualizarInformacion {
            get {
                return ResourceManager.GetString("ErrorActualizarInformacion", resourceCulture);
            }
        }
        
        internal static string ErrorAcuentaPositiva {
            get {
                return ResourceManager.GetString("ErrorAcuentaPositiva", resourceCulture);
            }
        }
        
        internal static string ErrorACuentaTotal {
            get {
                return ResourceManager.GetString("ErrorACuentaTotal", resourceCulture);
            }
        }
        
        internal static string ErrorAddCliente {
            get {
                return ResourceManager.GetString("ErrorAddCliente", resourceCulture);
            }
        }
        
        internal static string ErrorAddCodigoProducto {
            get {
                return ResourceManager.GetString("ErrorAddCodigoProducto", resourceCulture);
            }
        }
        
        internal static string ErrorAddNombreProducto {
            get {
                return ResourceManager.GetString("ErrorAddNombreProducto", resourceCulture);
            }
        }
        
        internal static string ErrorBackupFichero {
            get {
                return ResourceManager.GetString("ErrorBackupFichero", resourceCulture);
            }
        }
        
        internal static string ErrorBackupRestore {
            get {
                return ResourceManager.GetString("ErrorBackupRestore", resourceCulture);
            }
        }
        
        internal static string ErrorBackupRestore2 {
            get {
                return ResourceManager.GetString("ErrorBackupRestore2", resourceCulture);
            }
        }
        
        internal static string ErrorBackupRuta {
            get {
                return ResourceManager.GetString("ErrorBackupRuta", resourceCulture);
            }
        }
        
        internal static string ErrorBBDDEnUso {
            get {
                return ResourceManager.GetString("ErrorBBDDEnUso", resourceCulture);
            }
        }
        
        internal static string ErrorBonoCliente {
            get {
                return ResourceManager.GetString("ErrorBonoCliente", resourceCulture);
            }
        }
        
        internal static string ErrorBonoCompensacion {
            get {
                return ResourceManager.GetString("ErrorBonoCompensacion", resourceCulture);
            }
        }
        
        internal static string ErrorCantidadPrevision {
            get {
                return ResourceManager.GetString("ErrorCantidadPrevision", resourceCulture);
            }
        }
        
        internal static string ErrorCaracteteresSMS {
            get {
                return ResourceManager.GetString("ErrorCaracteteresSMS", resourceCulture);
            }
        }
        
        internal static string ErrorCierreCajaFecha1 {
            get {
                return ResourceManager.GetString("ErrorCierreCajaFecha1", resourceCulture);
            }
        }
        
        internal static string ErrorCierreCajaFecha2 {
            get {
                return ResourceManager.GetString("ErrorCierreCajaFecha2", resourceCulture);
            }
        }
        
        internal static string ErrorCierreCajaTickets {
            get {
                return ResourceManager.GetString("ErrorCierreCajaTickets", resourceCulture);
            }
        }
        
        internal static string ErrorCodigoPinTwitter {
            get {
                return ResourceManager.GetString("ErrorCodigoPinTwitter", resourceCulture);
            }
        }
        
        internal static string ErrorCodServicio {
            get {
                return ResourceManager.GetString("ErrorCodServicio", resourceCulture);
            }
        }
        
        internal static string ErrorComentarioCliente {
            get {
                return ResourceManager.GetString("ErrorComentarioCliente", resourceCulture);
            }
        }
        
        internal static string ErrorConnectTwitter {
            get {
                return ResourceManager.GetString("ErrorConnectTwitter", resourceCulture);
            }
        }
        
        internal static string ErrorDefinicionDocumentoVentaVacio {
            get {
                return ResourceManager.GetString("ErrorDefinicionDocumentoVentaVacio", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteBonoLinea {
            get {
                return ResourceManager.GetString("ErrorDeleteBonoLinea", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteForecast {
            get {
                return ResourceManager.GetString("ErrorDeleteForecast", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteGerente {
            get {
                return ResourceManager.GetString("ErrorDeleteGerente", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteProductoInEntrega {
            get {
                return ResourceManager.GetString("ErrorDeleteProductoInEntrega", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteProductoInPedido {
            get {
                return ResourceManager.GetString("ErrorDeleteProductoInPedido", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteTicketLineaCompensacion {
            get {
                return ResourceManager.GetString("ErrorDeleteTicketLineaCompensacion", resourceCulture);
            }
        }
        
        internal static string ErrorDescuadre {
            get {
                return ResourceManager.GetString("ErrorDescuadre", resourceCulture);
            }
        }
        
        internal static string ErrorDevolucionNoCompleta {
            get {
                return ResourceManager.GetString("ErrorDevolucionNoCompleta", resourceCulture);
            }
        }
        
        internal static string ErrorEditCodigoNombreProducto {
            get {
                return ResourceManager.GetString("ErrorEditCodigoNombreProducto", resourceCulture);
            }
        }
        
        internal static string ErrorEditCodigoProducto {
            get {
                return ResourceManager.GetString("ErrorEditCodigoProducto", resourceCulture);
            }
        }
        
        internal static string ErrorEditNombreProducto {
            get {
                return ResourceManager.GetString("ErrorEditNombreProducto", resourceCulture);
            }
        }
        
        internal static string ErrorEditNombreProveedor {
            get {
                return ResourceManager.GetString("ErrorEditNombreProveedor", resourceCulture);
            }
        }
        
        internal static string ErrorEjectCampaignMail {
            get {
                return ResourceManager.GetString("ErrorEjectCampaignMail", resourceCulture);
            }
        }
        
        internal static string ErrorEjectPridabex {
            get {
                return ResourceManager.GetString("ErrorEjectPridabex", resourceCulture);
            }
        }
        
        internal static string ErrorEmpleadoVacacionDayExists {
            get {
                return ResourceManager.GetString("ErrorEmpleadoVacacionDayExists", resourceCulture);
            }
        }
        
        internal static string ErrorExportar {
            get {
                return ResourceManager.GetString("ErrorExportar", resourceCulture);
            }
        }
        
        internal static string ErrorFacebookLinked {
            get {
                return ResourceManager.GetString("ErrorFacebookLinked", resourceCulture);
            }
        }
        
        internal static string ErrorFecha {
            get {
                return ResourceManager.GetString("ErrorFecha", resourceCulture);
            }
        }
        
        internal static string ErrorFechaFinal {
            get {
                return ResourceManager.GetString("ErrorFechaFinal", resourceCulture);
            }
        }
        
        internal static string ErrorFechaFinalMaxima {
            get {
                return ResourceManager.GetString("ErrorFechaFinalMaxima", resourceCulture);
            }
        }
        
        internal static string ErrorGoogleImages {
            get {
                return ResourceManager.GetString("ErrorGoogleImages", resourceCulture);
            }
        }
        
        internal static string ErrorHora {
            get {
                return ResourceManager.GetString("ErrorHora", resourceCulture);
            }
        }
        
        internal static string ErrorIdentificacionDatos {
            get {
                return ResourceManager.GetString("ErrorIdentificacionDatos", resourceCulture);
            }
        }
        
        internal static string ErrorIndentificacionCnx {
            get {
                return ResourceManager.GetString("ErrorIndentificacionCnx", resourceCulture);
            }
        }
        
        internal static string ErrorInvitacionTotal {
            get {
                return ResourceManager.GetString("ErrorInvitacionTotal", resourceCulture);
            }
        }
        
        internal static string ErrorLiberarCaja {
            get {
                return ResourceManager.GetString("ErrorLiberarCaja", resourceCulture);
            }
        }
        
        internal static string ErrorLicenciaRepetida {
            get {
                return ResourceManager.GetString("ErrorLicenciaRepetida", resourceCulture);
            }
        }
        
        internal static string ErrorLonguitudInferior {
            get {
                return ResourceManager.GetString("ErrorLonguitudInferior", resourceCulture);
            }
        }
        
        internal static string ErrorNoClienteFacebook {
            get {
                return ResourceManager.GetString("ErrorNoClienteFacebook", resourceCulture);
            }
        }
        
        internal static string ErrorNoClienteTwitter {
            get {
                return ResourceManager.GetString("ErrorNoClienteTwitter", resourceCulture);
            }
        }
        
        internal static string ErrorNombrePrevision {
            get {
                return ResourceManager.GetString("ErrorNombrePrevision", resourceCulture);
            }
        }
        
        internal static string ErrorNoPrinter {
            get {
                return ResourceManager.GetString("ErrorNoPrinter", resourceCulture);
            }
        }
        
        internal static string ErrorNoSeleccionExportar {
            get {
                return ResourceManager.GetString("ErrorNoSeleccionExportar", resourceCulture);
            }
        }
        
        internal static string ErrorNoServicioCodigo {
            get {
                return ResourceManager.GetString("ErrorNoServicioCodigo", resourceCulture);
            }
        }
        
        internal static string ErrorNuevaLicencia {
            get {
                return ResourceManager.GetString("ErrorNuevaLicencia", resourceCulture);
            }
        }
        
        internal static string ErrorNumeroNegativo {
            get {
                return ResourceManager.GetString("ErrorNumeroNegativo", resourceCulture);
            }
        }
        
        internal static string ErrorNumFactura {
            get {
                return ResourceManager.GetString("ErrorNumFactura", resourceCulture);
            }
        }
        
        internal static string ErrorPagoNoCompleto {
            get {
                return ResourceManager.GetString("ErrorPagoNoCompleto", resourceCulture);
            }
        }
        
        internal static string ErrorPermisos {
            get {
                return ResourceManager.GetString("ErrorPermisos", resourceCulture);
            }
        }
        
        internal static string ErrorPosiflex {
            get {
                return ResourceManager.GetString("ErrorPosiflex", resourceCulture);
            }
        }
        
        internal static string ErrorPrecioCoste {
            get {
                return ResourceManager.GetString("ErrorPrecioCoste", resourceCulture);
            }
        }
        
        internal static string ErrorPrecioMaximo {
            get {
                return ResourceManager.GetString("ErrorPrecioMaximo", resourceCulture);
            }
        }
        
        internal static string ErrorPrecioMinimo {
            get {
                return ResourceManager.GetString("ErrorPrecioMinimo", resourceCulture);
            }
        }
        
        internal static string ErrorPrecioVenta {
            get {
                return ResourceManager.GetString("ErrorPrecioVenta", resourceCulture);
            }
        }
        
        internal static string ErrorPrevisionContenido {
            get {
                return ResourceManager.GetString("ErrorPrevisionContenido", resourceCulture);
            }
        }
        
        internal static string ErrorPrintList {
            get {
                return ResourceManager.GetString("ErrorPrintList", resourceCulture);
            }
        }
        
        internal static string ErrorProductoAddProveedor {
            get {
                return ResourceManager.GetString("ErrorProductoAddProveedor", resourceCulture);
            }
        }
        
        internal static string ErrorProductoCodBarras {
            get {
                return ResourceManager.GetString("ErrorProductoCodBarras", resourceCulture);
            }
        }
        
        internal static string ErrorPuntosTotal {
            get {
                return ResourceManager.GetString("ErrorPuntosTotal", resourceCulture);
            }
        }
        
        internal static string ErrorRegistro {
            get {
                return ResourceManager.GetString("ErrorRegistro", resourceCulture);
            }
        }
        
        internal static string ErrorRegistro2 {
            get {
                return ResourceManager.GetString("ErrorRegistro2", resourceCulture);
            }
        }
        
        internal static string ErrorRegistro3 {
            get {
                return ResourceManager.GetString("ErrorRegistro3", resourceCulture);
            }
        }
        
        internal static string ErrorRegistroMail {
            get {
                return ResourceManager.GetString("ErrorRegistroMail", resourceCulture);
            }
        }
        
        internal static string ErrorRutaExportar {
            get {
                return ResourceManager.GetString("ErrorRutaExportar", resourceCulture);
            }
        }
        
        internal static string ErrorSelectCliente {
            get {
                return ResourceManager.GetString("ErrorSelectCliente", resourceCulture);
            }
        }
        
        internal static string ErrorSerieTicket {
            get {
                return ResourceManager.GetString("ErrorSerieTicket", resourceCulture);
            }
        }
        
        internal static string ErrorSerieTicketRectificativo {
            get {
                return ResourceManager.GetString("ErrorSerieTicketRectificativo", resourceCulture);
            }
        }
        
        internal static string ErrorSerieTicketRectificativoVacia {
            get {
                return ResourceManager.GetString("ErrorSerieTicketRectificativoVacia", resourceCulture);
            }
        }
        
        internal static string ErrorStockValues {
            get {
                return ResourceManager.GetString("ErrorStockValues", resourceCulture);
            }
        }
        
        internal static string ErrorSumaDevolucion {
            get {
                return ResourceManager.GetString("ErrorSumaDevolucion", resourceCulture);
            }
        }
        
        internal static string ErrorSumaTotal {
            get {
                return ResourceManager.GetString("ErrorSumaTotal", resourceCulture);
            }
        }
        
        internal static string ErrorTarjetaPositiva {
            get {
                return ResourceManager.GetString("ErrorTarjetaPositiva", resourceCulture);
            }
        }
        
        internal static string ErrorTarjetaTotal {
            get {
                return ResourceManager.GetString("ErrorTarjetaTotal", resourceCulture);
            }
        }
        
        internal static string ErrorTelefono {
            get {
                return ResourceManager.GetString("ErrorTelefono", resourceCulture);
            }
        }
        
        internal static string ErrorTwitterLinked {
            get {
                return ResourceManager.GetString("ErrorTwitterLinked", resourceCulture);
            }
        }
        
        internal static string ErrorValoresNumericos {
            get {
                return ResourceManager.GetString("ErrorValoresNumericos", resourceCulture);
            }
        }
        
        internal static string ErrorValorIncorrecto {
            get {
                return ResourceManager.GetString("ErrorValorIncorrecto", resourceCulture);
            }
        }
        
        internal static string Estadisticas {
            get {
                return ResourceManager.GetString("Estadisticas", resourceCulture);
            }
        }
        
        internal static string EstadisticasVenta {
            get {
                return ResourceManager.GetString("EstadisticasVenta", resourceCulture);
            }
        }
        
        internal static string Expandir {
            get {
                return ResourceManager.GetString("Expandir", resourceCulture);
            }
        }
        
        internal static string FacturacionNombre {
            get {
                return ResourceManager.GetString("FacturacionNombre", resourceCulture);
            }
        }
        
        internal static string Facturas {
            get {
                return ResourceManager.GetString("Facturas", resourceCulture);
            }
        }
        
        internal static string FechaCierre {
            get {
                return ResourceManager.GetString("FechaCierre", resourceCulture);
            }
        }
        
        internal static string FechaFinal {
            get {
                return ResourceManager.GetString("FechaFinal", resourceCulture);
            }
        }
        
        internal static string FechaInicial {
            get {
                return ResourceManager.GetString("FechaInicial", resourceCulture);
            }
        }
        
        internal static string FechaInicio {
            get {
                return ResourceManager.GetString("FechaInicio", resourceCulture);
            }
        }
        
        internal static string Finalizar {
            get {
                return ResourceManager.GetString("Finalizar", resourceCulture);
            }
        }
        
        internal static string FondoCierre {
            get {
                return ResourceManager.GetString("FondoCierre", resourceCulture);
            }
        }
        
        internal static string FondoInicio {
            get {
                return ResourceManager.GetString("FondoInicio", resourceCulture);
            }
        }
        
        internal static string ForceSyncData {
            get {
                return ResourceManager.GetString("ForceSyncData", resourceCulture);
            }
        }
        
        internal static string FormatoFecha {
            get {
                return ResourceManager.GetString("FormatoFecha", resourceCulture);
            }
        }
        
        internal static string FormatoHora {
            get {
                return ResourceManager.GetString("FormatoHora", resourceCulture);
            }
        }
        
        internal static string HaceDias {
            get {
                return ResourceManager.GetString("HaceDias", resourceCulture);
            }
        }
        
        internal static string HanComprado {
            get {
                return ResourceManager.GetString("HanComprado", resourceCulture);
            }
        }
        
        internal static string HanRealizado {
            get {
                return ResourceManager.GetString("HanRealizado", resourceCulture);
            }
        }
        
        internal static string HistorialMovimientos {
            get {
                return ResourceManager.GetString("HistorialMovimientos", resourceCulture);
            }
        }
        
        internal static string HistorialVentas {
            get {
                return ResourceManager.GetString("HistorialVentas", resourceCulture);
            }
        }
        
        internal static string HistorialVentasEmpleados {
            get {
                return ResourceManager.GetString("HistorialVentasEmpleados", resourceCulture);
            }
        }
        
        internal static string HistorialVentasEmpleadosDesglosado {
            get {
                return ResourceManager.GetString("HistorialVentasEmpleadosDesglosado", resourceCulture);
            }
        }
        
        internal static string HistorialVentasFamilias {
            get {
                return ResourceManager.GetString("HistorialVentasFamilias", resourceCulture);
            }
        }
        
        internal static string HistorialVentasFamiliasYSubfamilias {
            get {
                return ResourceManager.GetString("HistorialVentasFamiliasYSubfamilias", resourceCulture);
            }
        }
        
        internal static string HistorialVentasProductosServicios {
            get {
                return ResourceManager.GetString("HistorialVentasProductosServicios", resourceCulture);
            }
        }
        
        internal static string Hombre {
            get {
                return ResourceManager.GetString("Hombre", resourceCulture);
            }
        }
        
        internal static string HorarioSoporte {
            get {
                return ResourceManager.GetString("HorarioSoporte", resourceCulture);
            }
        }
        
        internal static string Hoy {
            get {
                return ResourceManager.GetString("Hoy", resourceCulture);
            }
        }
        
        internal static string ImpresoraTickets {
            get {
                return ResourceManager.GetString("ImpresoraTickets", resourceCulture);
            }
        }
        
        internal static string InfoBackup {
            get {
                return ResourceManager.GetString("InfoBackup", resourceCulture);
            }
        }
        
        internal static string InfoBackupRestore1 {
            get {
                return ResourceManager.GetString("InfoBackupRestore1", resourceCulture);
            }
        }
        
        internal static string InfoBackupRestore2 {
            get {
                return ResourceManager.GetString("InfoBackupRestore2", resourceCulture);
            }
        }
        
        internal static string InfoCajaCerrada {
            get {
                return ResourceManager.GetString("InfoCajaCerrada", resourceCulture);
            }
        }
        
        internal static string InfoClienteCuenta {
            get {
                return ResourceManager.GetString("InfoClienteCuenta", resourceCulture);
            }
        }
        
        internal static string InfoClienteMoroso {
            get {
                return ResourceManager.GetString("InfoClienteMoroso", resourceCulture);
            }
        }
        
        internal static string InfoExportar {
            get {
                return ResourceManager.GetString("InfoExportar", resourceCulture);
            }
        }
        
        internal static string InfoIdentificacion {
            get {
                return ResourceManager.GetString("InfoIdentificacion", resourceCulture);
            }
        }
        
        internal static string InfoMensaje1 {
            get {
                return ResourceManager.GetString("InfoMensaje1", resourceCulture);
            }
        }
        
        internal static string InfoMensaje2 {
            get {
                return ResourceManager.GetString("InfoMensaje2", resourceCulture);
            }
        }
        
        internal static string InfoMensaje3 {
            get {
                return ResourceManager.GetString("InfoMensaje3", resourceCulture);
            }
        }
        
        internal static string InfoMensaje4 {
            get {
                return ResourceManager.GetString("InfoMensaje4", resourceCulture);
            }
        }
        
        internal static string InfoMensaje5 {
            get {
                return ResourceManager.GetString("InfoMensaje5", resourceCulture);
            }
        }
        
        internal static string InfoNoBonosPendientes {
            get {
                return ResourceManager.GetString("InfoNoBonosPendientes", resourceCulture);
            }
        }
        
        internal static string InfoNoCitas {
            get {
                return ResourceManager.GetString("InfoNoCitas", resourceCulture);
            }
        }
        
        internal static string InfoNoClientesImpagos {
            get {
                return ResourceManager.GetString("InfoNoClientesImpagos", resourceCulture);
            }
        }
        
        internal static string InfoNoLiberarCaja {
            get {
                return ResourceManager.GetString("InfoNoLiberarCaja", resourceCulture);
            }
        }
        
        internal static string InfoNoMovimientos {
            get {
                return ResourceManager.GetString("InfoNoMovimientos", resourceCulture);
            }
        }
        
        internal static string InfoNoProducts {
            get {
                return ResourceManager.GetString("InfoNoProducts", resourceCulture);
            }
        }
        
        internal static string InfoPorcentajeIncremento {
            get {
                return ResourceManager.GetString("InfoPorcentajeIncremento", resourceCulture);
            }
        }
        
        internal static string InfoPrevisionCancelled {
            get {
                return ResourceManager.GetString("InfoPrevisionCancelled", resourceCulture);
            }
        }
        
        internal static string InfoPrevisionCantidad {
            get {
                return ResourceManager.GetString("InfoPrevisionCantidad", resourceCulture);
            }
        }
        
        internal static string InfoProductoAddProveedor {
            get {
                return ResourceManager.GetString("InfoProductoAddProveedor", resourceCulture);
            }
        }
        
        internal static string InfoRegistro {
            get {
                return ResourceManager.GetString("InfoRegistro", resourceCulture);
            }
        }
        
        internal static string InfoRegistro2 {
            get {
                return ResourceManager.GetString("InfoRegistro2", resourceCulture);
            }
        }
        
        internal static string InfoRegistroMail {
            get {
                return ResourceManager.GetString("InfoRegistroMail", resourceCulture);
            }
        }
        
        internal static string InfoRegistroNuevaLicencia {
            get {
                return ResourceManager.GetString("InfoRegistroNuevaLicencia", resourceCulture);
            }
        }
        
        internal static string InfoReiniciar {
            get {
                return ResourceManager.GetString("InfoReiniciar", resourceCulture);
            }
        }
        
        internal static string InformeEmpleados {
            get {
                return ResourceManager.GetString("InformeEmpleados", resourceCulture);
            }
        }
        
        internal static string Informes {
            get {
                return ResourceManager.GetString("Informes", resourceCulture);
            }
        }
        
        internal static string InformeVentas {
            get {
                return ResourceManager.GetString("InformeVentas", resourceCulture);
            }
        }
        
        internal static string InfoRutaBackup {
            get {
                return ResourceManager.GetString("InfoRutaBackup", resourceCulture);
            }
        }
        
        internal static string InfoSyncUser {
            get {
                return ResourceManager.GetString("InfoSyncUser", resourceCulture);
            }
        }
        
        internal static string InfoUsuarioExiste {
            get {
                return ResourceManager.GetString("InfoUsuarioExiste", resourceCulture);
            }
        }
        
        internal static string InfoVinculacion {
            get {
                return ResourceManager.GetString("InfoVinculacion", resourceCulture);
            }
        }
        
        internal static string IngresoEfectivo {
            get {
                return ResourceManager.GetString("IngresoEfectivo", resourceCulture);
            }
        }
        
        internal static string Inicio {
            get {
                return ResourceManager.GetString("Inicio", resourceCulture);
            }
        }
        
        internal static string InicioCaja {
            get {
                return ResourceManager.GetString("InicioCaja", resourceCulture);
            }
        }
        
        internal static string InitialDomingo {
            get {
                return ResourceManager.GetString("InitialDomingo", resourceCulture);
            }
        }
        
        internal static string InitialJueves {
            get {
                return ResourceManager.GetString("InitialJueves", resourceCulture);
            }
        }
        
        internal static string InitialLunes {
            get {
                return ResourceManager.GetString("InitialLunes", resourceCulture);
            }
        }
        
        internal static string InitialMartes {
            get {
                return ResourceManager.GetString("InitialMartes", resourceCulture);
            }
        }
        
        internal static string InitialMiercoles {
            get {
                return ResourceManager.GetString("InitialMiercoles", resourceCulture);
            }
        }
        
        internal static string InitialSabado {
            get {
                return ResourceManager.GetString("InitialSabado", resourceCulture);
            }
        }
        
        internal static string InitialViernes {
            get {
                return ResourceManager.GetString("InitialViernes", resourceCulture);
            }
        }
        
        internal static string Invitaciones {
            get {
                return ResourceManager.GetString("Invitaciones", resourceCulture);
            }
        }
        
        internal static string IrAUltimaAsistencia {
            get {
                return ResourceManager.GetString("IrAUltimaAsistencia", resourceCulture);
            }
        }
        
        internal static string IrAUltimaVenta {
            get {
                return ResourceManager.GetString("IrAUltimaVenta", resourceCulture);
            }
        }
        
        internal static string IrAUltimoConsumo {
            get {
                return ResourceManager.GetString("IrAUltimoConsumo", resourceCulture);
            }
        }
        
        internal static string IrAUltimoTicket {
            get {
                return ResourceManager.GetString("IrAUltimoTicket", resourceCulture);
            }
        }
        
        internal static string ITEM_CODIGO_EMPTY {
            get {
                return ResourceManager.GetString("ITEM_CODIGO_EMPTY", resourceCulture);
            }
        }
        
        internal static string IVA {
            get {
                return ResourceManager.GetString("IVA", resourceCulture);
            }
        }
        
        internal static string JustificantePago {
            get {
                return ResourceManager.GetString("JustificantePago", resourceCulture);
            }
        }
        
        internal static string LeAtendio {
            get {
                return ResourceManager.GetString("LeAtendio", resourceCulture);
            }
        }
        
        internal static string LimiteBonosDemo {
            get {
                return ResourceManager.GetString("LimiteBonosDemo", resourceCulture);
            }
        }
        
        internal static string LimiteCajaDiaDemo {
            get {
                return ResourceManager.GetString("LimiteCajaDiaDemo", resourceCulture);
            }
        }
        
        internal static string LimiteCajasAbiertas {
            get {
                return ResourceManager.GetString("LimiteCajasAbiertas", resourceCulture);
            }
        }
        
        internal static string LimiteCampaignClientes {
            get {
                return ResourceManager.GetString("LimiteCampaignClientes", resourceCulture);
            }
        }
        
        internal static string limiteDemo1 {
            get {
                return ResourceManager.GetString("limiteDemo1", resourceCulture);
            }
        }
        
        internal static string limiteDemo2 {
            get {
                return ResourceManager.GetString("limiteDemo2", resourceCulture);
            }
        }
        
        internal static string limiteDemo3 {
            get {
                return ResourceManager.GetString("limiteDemo3", resourceCulture);
            }
        }
        
        internal static string limiteDemo4 {
            get {
                return ResourceManager.GetString("limiteDemo4", resourceCulture);
            }
        }
        
        internal static string LimiteEmpleadosDemo {
            get {
                return ResourceManager.GetString("LimiteEmpleadosDemo", resourceCulture);
            }
        }
        
        internal static string limiteEnterpriseDemo1 {
            get {
                return ResourceManager.GetString("limiteEnterpriseDemo1", resourceCulture);
            }
        }
        
        internal static string limiteEnterpriseDemo2 {
            get {
                return ResourceManager.GetString("limiteEnterpriseDemo2", resourceCulture);
            }
        }
        
        internal static string LimitePrevisiones {
            get {
                return ResourceManager.GetString("LimitePrevisiones", resourceCulture);
            }
        }
        
        internal static string LimiteProductosDemo {
            get {
                return ResourceManager.GetString("LimiteProductosDemo", resourceCulture);
            }
        }
        
        internal static string LimiteProveedoresDemo {
            get {
                return ResourceManager.GetString("LimiteProveedoresDemo", resourceCulture);
            }
        }
        
        internal static string LimiteServiciosDemo {
            get {
                return ResourceManager.GetString("LimiteServiciosDemo", resourceCulture);
            }
        }
        
        internal static string LOGIN_LASTCHECKIN {
            get {
                return ResourceManager.GetString("LOGIN_LASTCHECKIN", resourceCulture);
            }
        }
        
        internal static string LOGIN_LASTCHECKOUT {
            get {
                return ResourceManager.GetString("LOGIN_LASTCHECKOUT", resourceCulture);
            }
        }
        
        internal static string LOGIN_NOTSELECTED {
            get {
                return ResourceManager.GetString("LOGIN_NOTSELECTED", resourceCulture);
            }
        }
        
        internal static string Marketing {
            get {
                return ResourceManager.GetString("Marketing", resourceCulture);
            }
        }
        
        internal static string MesAnt {
            get {
                return ResourceManager.GetString("MesAnt", resourceCulture);
            }
        }
        
        internal static string MesSig {
            get {
                return ResourceManager.GetString("MesSig", resourceCulture);
            }
        }
        
        internal static string MinimoCaja {
            get {
                return ResourceManager.GetString("MinimoCaja", resourceCulture);
            }
        }
        
        internal static string Modificar {
            get {
                return ResourceManager.GetString("Modificar", resourceCulture);
            }
        }
        
        internal static string MonedaLocal {
            get {
                return ResourceManager.GetString("MonedaLocal", resourceCulture);
            }
        }
        
        internal static string MostrarFecha {
            get {
                return ResourceManager.GetString("MostrarFecha", resourceCulture);
            }
        }
        
        internal static string MovCaja {
            get {
                return ResourceManager.GetString("MovCaja", resourceCulture);
            }
        }
        
        internal static string MovCajaSegundaMoneda {
            get {
                return ResourceManager.GetString("MovCajaSegundaMoneda", resourceCulture);
            }
        }
        
        internal static string MsnComprobacionFechaErronea {
            get {
                return ResourceManager.GetString("MsnComprobacionFechaErronea", resourceCulture);
            }
        }
        
        internal static string Mujer {
            get {
                return ResourceManager.GetString("Mujer", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string NoAbrirCajaAbierta {
            get {
                return ResourceManager.GetString("NoAbrirCajaAbierta", resourceCulture);
            }
        }
        
        internal static string NoCantidad {
            get {
                return ResourceManager.GetString("NoCantidad", resourceCulture);
            }
        }
        
        internal static string NoCLientHistoryAssitance {
            get {
                return ResourceManager.GetString("NoCLientHistoryAssitance", resourceCulture);
            }
        }
        
        internal static string NoCLientHistoryConsumption {
            get {
                return ResourceManager.GetString("NoCLientHistoryConsumption", resourceCulture);
            }
        }
        
        internal static string NoClientHistoryRangeAssitance {
            get {
                return ResourceManager.GetString("NoClientHistoryRangeAssitance", resourceCulture);
            }
        }
        
        internal static string NoClientHistoryRangeConsumption {
            get {
                return ResourceManager.GetString("NoClientHistoryRangeConsumption", resourceCulture);
            }
        }
        
        internal static string NoClientHistoryRangeTickets {
            get {
                return ResourceManager.GetString("NoClientHistoryRangeTickets", resourceCulture);
            }
        }
        
        internal static string NoClientHistoryRangeVentas {
            get {
                return ResourceManager.GetString("NoClientHistoryRangeVentas", resourceCulture);
            }
        }
        
        internal static string NoClientHistoryTickets {
            get {
                return ResourceManager.GetString("NoClientHistoryTickets", resourceCulture);
            }
        }
        
        internal static string NoClientHistoryVentas {
            get {
                return ResourceManager.GetString("NoClientHistoryVentas", resourceCulture);
            }
        }
        
        internal static string NoConexion {
            get {
                return ResourceManager.GetString("NoConexion", resourceCulture);
            }
        }
        
        internal static string NoConexionSQL {
            get {
                return ResourceManager.GetString("NoConexionSQL", resourceCulture);
            }
        }
        
        internal static string NoConexionSQL2 {
            get {
                return ResourceManager.GetString("NoConexionSQL2", resourceCulture);
            }
        }
        
        internal static string NoDeleteCliente {
            get {
                return ResourceManager.GetString("NoDeleteCliente", resourceCulture);
            }
        }
        
        internal static string NoEncontradoTicket {
            get {
                return ResourceManager.GetString("NoEncontradoTicket", resourceCulture);
            }
        }
        
        internal static string NoFiltros {
            get {
                return ResourceManager.GetString("NoFiltros", resourceCulture);
            }
        }
        
        internal static string NoHistorialPuntos {
            get {
                return ResourceManager.GetString("NoHistorialPuntos", resourceCulture);
            }
        }
        
        internal static string NoHistorialSaldo {
            get {
                return ResourceManager.GetString("NoHistorialSaldo", resourceCulture);
            }
        }
        
        internal static string NoHistorialSaldoEmpleado {
            get {
                return ResourceManager.GetString("NoHistorialSaldoEmpleado", resourceCulture);
            }
        }
        
        internal static string NoItemsSelected {
            get {
                return ResourceManager.GetString("NoItemsSelected", resourceCulture);
            }
        }
        
        internal static string NoLogin {
            get {
                return ResourceManager.GetString("NoLogin", resourceCulture);
            }
        }
        
        internal static string NoLoginError {
            get {
                return ResourceManager.GetString("NoLoginError", resourceCulture);
            }
        }
        
        internal static string NoMetodoRedondeoSeleccionado {
            get {
                return ResourceManager.GetString("NoMetodoRedondeoSeleccionado", resourceCulture);
            }
        }
        
        internal static string NoPrivileges {
            get {
                return ResourceManager.GetString("NoPrivileges", resourceCulture);
            }
        }
        
        internal static string NoRutaExportar {
            get {
                return ResourceManager.GetString("NoRutaExportar", resourceCulture);
            }
        }
        
        internal static string NoSaldo {
            get {
                return ResourceManager.GetString("NoSaldo", resourceCulture);
            }
        }
        
        internal static string NoSeleccionCaja {
            get {
                return ResourceManager.GetString("NoSeleccionCaja", resourceCulture);
            }
        }
        
        internal static string NoServidor {
            get {
                return ResourceManager.GetString("NoServidor", resourceCulture);
            }
        }
        
        internal static string Nota {
            get {
                return ResourceManager.GetString("Nota", resourceCulture);
            }
        }
        
        internal static string Nothing {
            get {
                return ResourceManager.GetString("Nothing", resourceCulture);
            }
        }
        
        internal static string NumTickets {
            get {
                return ResourceManager.GetString("NumTickets", resourceCulture);
            }
        }
        
        internal static string NumTicketsCancelados {
            get {
                return ResourceManager.GetString("NumTicketsCancelados", resourceCulture);
            }
        }
        
        internal static string PagoACuenta {
            get {
                return ResourceManager.GetString("PagoACuenta", resourceCulture);
            }
        }
        
        internal static string PagoDeudas {
            get {
                return ResourceManager.GetString("PagoDeudas", resourceCulture);
            }
        }
        
        internal static string PagoEfectivo {
            get {
                return ResourceManager.GetString("PagoEfectivo", resourceCulture);
            }
        }
        
        internal static string PagoInvitacion {
            get {
                return ResourceManager.GetString("PagoInvitacion", resourceCulture);
            }
        }
        
        internal static string PagoPuntos {
            get {
                return ResourceManager.GetString("PagoPuntos", resourceCulture);
            }
        }
        
        internal static string PagoTalon {
            get {
                return ResourceManager.GetString("PagoTalon", resourceCulture);
            }
        }
        
        internal static string PagoTarjeta {
            get {
                return ResourceManager.GetString("PagoTarjeta", resourceCulture);
            }
        }
        
        internal static string Parametros {
            get {
                return ResourceManager.GetString("Parametros", resourceCulture);
            }
        }
        
        internal static string PasswordEmpleadoDeletedOK {
            get {
                return ResourceManager.GetString("PasswordEmpleadoDeletedOK", resourceCulture);
            }
        }
        
        internal static string Pedidos {
            get {
                return ResourceManager.GetString("Pedidos", resourceCulture);
            }
        }
        
        internal static string Porc {
            get {
                return ResourceManager.GetString("Porc", resourceCulture);
            }
        }
        
        internal static string Presupuestos {
            get {
                return ResourceManager.GetString("Presupuestos", resourceCulture);
            }
        }
        
        internal static string PresupuestoTicket {
            get {
                return ResourceManager.GetString("PresupuestoTicket", resourceCulture);
            }
        }
        
        internal static string PREVISION_Apply_Check_Amount {
            get {
                return ResourceManager.GetString("PREVISION_Apply_Check_Amount", resourceCulture);
            }
        }
        
        internal static string PREVISION_Apply_Check_Discount_Global {
            get {
                return ResourceManager.GetString("PREVISION_Apply_Check_Discount_Global", resourceCulture);
            }
        }
        
        internal static string PREVISION_Apply_Check_Discount_Linea {
            get {
                return ResourceManager.GetString("PREVISION_Apply_Check_Discount_Linea", resourceCulture);
            }
        }
        
        internal static string PREVISION_Apply_Check_Percent {
            get {
                return ResourceManager.GetString("PREVISION_Apply_Check_Percent", resourceCulture);
            }
        }
        
        internal static string PREVISION_Apply_Ok {
            get {
                return ResourceManager.GetString("PREVISION_Apply_Ok", resourceCulture);
            }
        }
        
        internal static string PREVISION_Export_Error {
            get {
                return ResourceManager.GetString("PREVISION_Export_Error", resourceCulture);
            }
        }
        
        internal static string PREVISION_Import_Error {
            get {
                return ResourceManager.GetString("PREVISION_Import_Error", resourceCulture);
            }
        }
        
        internal static string PREVISION_Import_Filter {
            get {
                return ResourceManager.GetString("PREVISION_Import_Filter", resourceCulture);
            }
        }
        
        internal static string PREVISION_Revert_Error {
            get {
                return ResourceManager.GetString("PREVISION_Revert_Error", resourceCulture);
            }
        }
        
        internal static string PREVISION_Revert_Ok {
            get {
                return ResourceManager.GetString("PREVISION_Revert_Ok", resourceCulture);
            }
        }
        
        internal static string PREVISION_Revert_Question {
            get {
                return ResourceManager.GetString("PREVISION_Revert_Question", resourceCulture);
            }
        }
        
        internal static string Previsiones {
            get {
                return ResourceManager.GetString("Previsiones", resourceCulture);
            }
        }
        
        internal static string PrevisionNombreLength {
            get {
                return ResourceManager.GetString("PrevisionNombreLength", resourceCulture);
            }
        }
        
        internal static string PRINT_FACT_CP {
            get {
                return ResourceManager.GetString("PRINT_FACT_CP", resourceCulture);
            }
        }
        
        internal static string PRINT_FACT_DIRECCION {
            get {
                return ResourceManager.GetString("PRINT_FACT_DIRECCION", resourceCulture);
            }
        }
        
        internal static string PRINT_FACT_FECHA {
            get {
                return ResourceManager.GetString("PRINT_FACT_FECHA", resourceCulture);
            }
        }
        
        internal static string PRINT_FACT_PRECIOMONEDA {
            get {
                return ResourceManager.GetString("PRINT_FACT_PRECIOMONEDA", resourceCulture);
            }
        }
        
        internal static string PRINT_TICKET_IMPUESTOSINCL {
            get {
                return ResourceManager.GetString("PRINT_TICKET_IMPUESTOSINCL", resourceCulture);
            }
        }
        
        internal static string PRINT_TICKET_NIF {
            get {
                return ResourceManager.GetString("PRINT_TICKET_NIF", resourceCulture);
            }
        }
        
        internal static string PRINT_TICKET_PagoDeuda {
            get {
                return ResourceManager.GetString("PRINT_TICKET_PagoDeuda", resourceCulture);
            }
        }
        
        internal static string PRINT_TICKET_TotalAPagar {
            get {
                return ResourceManager.GetString("PRINT_TICKET_TotalAPagar", resourceCulture);
            }
        }
        
        internal static string PRINT_TICKET_TotalVenta {
            get {
                return ResourceManager.GetString("PRINT_TICKET_TotalVenta", resourceCulture);
            }
        }
        
        internal static string PrintList {
            get {
                return ResourceManager.GetString("PrintList", resourceCulture);
            }
        }
        
        internal static string PrivacyPolicy {
            get {
                return ResourceManager.GetString("PrivacyPolicy", resourceCulture);
            }
        }
        
        internal static string Produccion {
            get {
                return ResourceManager.GetString("Produccion", resourceCulture);
            }
        }
        
        internal static string ProductoEliminadoEnterprise {
            get {
                return ResourceManager.GetString("ProductoEliminadoEnterprise", resourceCulture);
            }
        }
        
        internal static string Productos {
            get {
                return ResourceManager.GetString("Productos", resourceCulture);
            }
        }
        
        internal static string ProveedorEliminadoEnterprise {
            get {
                return ResourceManager.GetString("ProveedorEliminadoEnterprise", resourceCulture);
            }
        }
        
        internal static string Proveedores {
            get {
                return ResourceManager.GetString("Proveedores", resourceCulture);
            }
        }
        
        internal static string Puntos {
            get {
                return ResourceManager.GetString("Puntos", resourceCulture);
            }
        }
        
        internal static string PuntosActuales {
            get {
                return ResourceManager.GetString("PuntosActuales", resourceCulture);
            }
        }
        
        internal static string PVP {
            get {
                return ResourceManager.GetString("PVP", resourceCulture);
            }
        }
        
        internal static string PVPParentesis {
            get {
                return ResourceManager.GetString("PVPParentesis", resourceCulture);
            }
        }
        
        internal static string QuestionAceptCompra {
            get {
                return ResourceManager.GetString("QuestionAceptCompra", resourceCulture);
            }
        }
        
        internal static string QuestionAddBonoCodigoErrorBonoActual {
            get {
                return ResourceManager.GetString("QuestionAddBonoCodigoErrorBonoActual", resourceCulture);
            }
        }
        
        internal static string QuestionAddBonoCodigoErrorProducto {
            get {
                return ResourceManager.GetString("QuestionAddBonoCodigoErrorProducto", resourceCulture);
            }
        }
        
        internal static string QuestionAddBonoCodigoErrorServicio {
            get {
                return ResourceManager.GetString("QuestionAddBonoCodigoErrorServicio", resourceCulture);
            }
        }
        
        internal static string QuestionAddClienteNombreErrorCliente {
            get {
                return ResourceManager.GetString("QuestionAddClienteNombreErrorCliente", resourceCulture);
            }
        }
        
        internal static string QuestionAddDateClient {
            get {
                return ResourceManager.GetString("QuestionAddDateClient", resourceCulture);
            }
        }
        
        internal static string QuestionAddEmpleadoVacacionDays {
            get {
                return ResourceManager.GetString("QuestionAddEmpleadoVacacionDays", resourceCulture);
            }
        }
        
        internal static string QuestionAddProductLowStock {
            get {
                return ResourceManager.GetString("QuestionAddProductLowStock", resourceCulture);
            }
        }
        
        internal static string QuestionAddProductNoStock {
            get {
                return ResourceManager.GetString("QuestionAddProductNoStock", resourceCulture);
            }
        }
        
        internal static string QuestionAddProductoCodigoErrorProducto {
            get {
                return ResourceManager.GetString("QuestionAddProductoCodigoErrorProducto", resourceCulture);
            }
        }
        
        internal static string QuestionAddProductoCodigoErrorProductoActual {
            get {
                return ResourceManager.GetString("QuestionAddProductoCodigoErrorProductoActual", resourceCulture);
            }
        }
        
        internal static string QuestionAddProductoCodigoErrorServicio {
            get {
                return ResourceManager.GetString("QuestionAddProductoCodigoErrorServicio", resourceCulture);
            }
        }
        
        internal static string QuestionAddProductoNombreErrorProducto {
            get {
                return ResourceManager.GetString("QuestionAddProductoNombreErrorProducto", resourceCulture);
            }
        }
        
        internal static string QuestionAddProductoPedido1 {
            get {
                return ResourceManager.GetString("QuestionAddProductoPedido1", resourceCulture);
            }
        }
        
        internal static string QuestionAddProductoPedido2 {
            get {
                return ResourceManager.GetString("QuestionAddProductoPedido2", resourceCulture);
            }
        }
        
        internal static string QuestionAddProductPedido1 {
            get {
                return ResourceManager.GetString("QuestionAddProductPedido1", resourceCulture);
            }
        }
        
        internal static string QuestionAddProductPedido2 {
            get {
                return ResourceManager.GetString("QuestionAddProductPedido2", resourceCulture);
            }
        }
        
        internal static string QuestionAddProveedorNombre {
            get {
                return ResourceManager.GetString("QuestionAddProveedorNombre", resourceCulture);
            }
        }
        
        internal static string QuestionAddServicioBono {
            get {
                return ResourceManager.GetString("QuestionAddServicioBono", resourceCulture);
            }
        }
        
        internal static string QuestionAddServicioCodigoErrorProducto {
            get {
                return ResourceManager.GetString("QuestionAddServicioCodigoErrorProducto", resourceCulture);
            }
        }
        
        internal static string QuestionAddServicioCodigoErrorServicio {
            get {
                return ResourceManager.GetString("QuestionAddServicioCodigoErrorServicio", resourceCulture);
            }
        }
        
        internal static string QuestionAddServicioCodigoErrorServicioActual {
            get {
                return ResourceManager.GetString("QuestionAddServicioCodigoErrorServicioActual", resourceCulture);
            }
        }
        
        internal static string QuestionAddServicioNombreErrorServicio {
            get {
                return ResourceManager.GetString("QuestionAddServicioNombreErrorServicio", resourceCulture);
            }
        }
        
        internal static string QuestionAddServicioNombreErrorServicioActual {
            get {
                return ResourceManager.GetString("QuestionAddServicioNombreErrorServicioActual", resourceCulture);
            }
        }
        
        internal static string QuestionBackup1 {
            get {
                return ResourceManager.GetString("QuestionBackup1", resourceCulture);
            }
        }
        
        internal static string QuestionBackup2 {
            get {
                return ResourceManager.GetString("QuestionBackup2", resourceCulture);
            }
        }
        
        internal static string QuestionBackupNow {
            get {
                return ResourceManager.GetString("QuestionBackupNow", resourceCulture);
            }
        }
        
        internal static string QuestionCambioFechaSistema {
            get {
                return ResourceManager.GetString("QuestionCambioFechaSistema", resourceCulture);
            }
        }
        
        internal static string QuestionCambioFechaSistemaConfirm {
            get {
                return ResourceManager.GetString("QuestionCambioFechaSistemaConfirm", resourceCulture);
            }
        }
        
        internal static string QuestionCancelCampaign {
            get {
                return ResourceManager.GetString("QuestionCancelCampaign", resourceCulture);
            }
        }
        
        internal static string QuestionCancelPedido {
            get {
                return ResourceManager.GetString("QuestionCancelPedido", resourceCulture);
            }
        }
        
        internal static string QuestionCancelPrevision1 {
            get {
                return ResourceManager.GetString("QuestionCancelPrevision1", resourceCulture);
            }
        }
        
        internal static string QuestionCancelPrevision2 {
            get {
                return ResourceManager.GetString("QuestionCancelPrevision2", resourceCulture);
            }
        }
        
        internal static string QuestionCerrarCajaImprimir {
            get {
                return ResourceManager.GetString("QuestionCerrarCajaImprimir", resourceCulture);
            }
        }
        
        internal static string QuestionChangeCampaignMedio {
            get {
                return ResourceManager.GetString("QuestionChangeCampaignMedio", resourceCulture);
            }
        }
        
        internal static string QuestionChangeImpuesto {
            get {
                return ResourceManager.GetString("QuestionChangeImpuesto", resourceCulture);
            }
        }
        
        internal static string QuestionChangeImpuesto2 {
            get {
                return ResourceManager.GetString("QuestionChangeImpuesto2", resourceCulture);
            }
        }
        
        internal static string QuestionChangeImpuestos2010 {
            get {
                return ResourceManager.GetString("QuestionChangeImpuestos2010", resourceCulture);
            }
        }
        
        internal static string QuestionChangeServicesPassword {
            get {
                return ResourceManager.GetString("QuestionChangeServicesPassword", resourceCulture);
            }
        }
        
        internal static string QuestionCloneCampaign {
            get {
                return ResourceManager.GetString("QuestionCloneCampaign", resourceCulture);
            }
        }
        
        internal static string QuestionCloneCampaignErrors {
            get {
                return ResourceManager.GetString("QuestionCloneCampaignErrors", resourceCulture);
            }
        }
        
        internal static string QuestionClonePedido {
            get {
                return ResourceManager.GetString("QuestionClonePedido", resourceCulture);
            }
        }
        
        internal static string QuestionCloneTicket {
            get {
                return ResourceManager.GetString("QuestionCloneTicket", resourceCulture);
            }
        }
        
        internal static string QuestionCloseFacebook {
            get {
                return ResourceManager.GetString("QuestionCloseFacebook", resourceCulture);
            }
        }
        
        internal static string QuestionCloseServices {
            get {
                return ResourceManager.GetString("QuestionCloseServices", resourceCulture);
            }
        }
        
        internal static string QuestionCloseTwitter {
            get {
                return ResourceManager.GetString("QuestionCloseTwitter", resourceCulture);
            }
        }
        
        internal static string QuestionCreateBonoCodigoErrorBono {
            get {
                return ResourceManager.GetString("QuestionCreateBonoCodigoErrorBono", resourceCulture);
            }
        }
        
        internal static string QuestionCreateBonoNombreErrorBono {
            get {
                return ResourceManager.GetString("QuestionCreateBonoNombreErrorBono", resourceCulture);
            }
        }
        
        internal static string QuestionCreateBonoNombreErrorBonoActual {
            get {
                return ResourceManager.GetString("QuestionCreateBonoNombreErrorBonoActual", resourceCulture);
            }
        }
        
        internal static string QuestionCreateProductoCodigoErrorBono {
            get {
                return ResourceManager.GetString("QuestionCreateProductoCodigoErrorBono", resourceCulture);
            }
        }
        
        internal static string QuestionCreateServicioCodigoErrorBono {
            get {
                return ResourceManager.GetString("QuestionCreateServicioCodigoErrorBono", resourceCulture);
            }
        }
        
        internal static string QuestionDefinicionDocumentoVenta {
            get {
                return ResourceManager.GetString("QuestionDefinicionDocumentoVenta", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteAllClientesCampaign {
            get {
                return ResourceManager.GetString("QuestionDeleteAllClientesCampaign", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteBono {
            get {
                return ResourceManager.GetString("QuestionDeleteBono", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteCampaign {
            get {
                return ResourceManager.GetString("QuestionDeleteCampaign", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteCita {
            get {
                return ResourceManager.GetString("QuestionDeleteCita", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteCitaRecursiva {
            get {
                return ResourceManager.GetString("QuestionDeleteCitaRecursiva", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteCliente {
            get {
                return ResourceManager.GetString("QuestionDeleteCliente", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteClienteCampaign {
            get {
                return ResourceManager.GetString("QuestionDeleteClienteCampaign", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteEmpleado {
            get {
                return ResourceManager.GetString("QuestionDeleteEmpleado", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteEmpleadoVacacion {
            get {
                return ResourceManager.GetString("QuestionDeleteEmpleadoVacacion", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteImage {
            get {
                return ResourceManager.GetString("QuestionDeleteImage", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteLineaInPresupuesto {
            get {
                return ResourceManager.GetString("QuestionDeleteLineaInPresupuesto", resourceCulture);
            }
        }
        
        internal static string QuestionDeletePasswordEmpleado {
            get {
                return ResourceManager.GetString("QuestionDeletePasswordEmpleado", resourceCulture);
            }
        }
        
        internal static string QuestionDeletePlantillaCampaign {
            get {
                return ResourceManager.GetString("QuestionDeletePlantillaCampaign", resourceCulture);
            }
        }
        
        internal static string QuestionDeletePresupuesto {
            get {
                return ResourceManager.GetString("QuestionDeletePresupuesto", resourceCulture);
            }
        }
        
        internal static string QuestionDeletePrevision {
            get {
                return ResourceManager.GetString("QuestionDeletePrevision", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteProducto {
            get {
                return ResourceManager.GetString("QuestionDeleteProducto", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteProductoInEntrega {
            get {
                return ResourceManager.GetString("QuestionDeleteProductoInEntrega", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteProductoInPedido {
            get {
                return ResourceManager.GetString("QuestionDeleteProductoInPedido", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteProductoInProveedor {
            get {
                return ResourceManager.GetString("QuestionDeleteProductoInProveedor", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteProductoInServicio {
            get {
                return ResourceManager.GetString("QuestionDeleteProductoInServicio", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteProveedor {
            get {
                return ResourceManager.GetString("QuestionDeleteProveedor", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteServicio {
            get {
                return ResourceManager.GetString("QuestionDeleteServicio", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteServicioAgenda {
            get {
                return ResourceManager.GetString("QuestionDeleteServicioAgenda", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteServicioBono {
            get {
                return ResourceManager.GetString("QuestionDeleteServicioBono", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteServicioInBono {
            get {
                return ResourceManager.GetString("QuestionDeleteServicioInBono", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteTicket {
            get {
                return ResourceManager.GetString("QuestionDeleteTicket", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteTicketLinea {
            get {
                return ResourceManager.GetString("QuestionDeleteTicketLinea", resourceCulture);
            }
        }
        
        internal static string QuestionEditBonoCodigoErrorBono {
            get {
                return ResourceManager.GetString("QuestionEditBonoCodigoErrorBono", resourceCulture);
            }
        }
        
        internal static string QuestionEditBonoCodigoErrorProducto {
            get {
                return ResourceManager.GetString("QuestionEditBonoCodigoErrorProducto", resourceCulture);
            }
        }
        
        internal static string QuestionEditBonoCodigoErrorServicio {
            get {
                return ResourceManager.GetString("QuestionEditBonoCodigoErrorServicio", resourceCulture);
            }
        }
        
        internal static string QuestionEditBonoNombreErrorBono {
            get {
                return ResourceManager.GetString("QuestionEditBonoNombreErrorBono", resourceCulture);
            }
        }
        
        internal static string QuestionEditPlantilla {
            get {
                return ResourceManager.GetString("QuestionEditPlantilla", resourceCulture);
            }
        }
        
        internal static string QuestionEditProductoCodigoErrorBono {
            get {
                return ResourceManager.GetString("QuestionEditProductoCodigoErrorBono", resourceCulture);
            }
        }
        
        internal static string QuestionEditProductoCodigoErrorProducto {
            get {
                return ResourceManager.GetString("QuestionEditProductoCodigoErrorProducto", resourceCulture);
            }
        }
        
        internal static string QuestionEditProductoCodigoErrorServicio {
            get {
                return ResourceManager.GetString("QuestionEditProductoCodigoErrorServicio", resourceCulture);
            }
        }
        
        internal static string QuestionEditProductoNombreErrorProducto {
            get {
                return ResourceManager.GetString("QuestionEditProductoNombreErrorProducto", resourceCulture);
            }
        }
        
        internal static string QuestionEditProveedorNombre {
            get {
                return ResourceManager.GetString("QuestionEditProveedorNombre", resourceCulture);
            }
        }
        
        internal static string QuestionEditServicioCodigoErrorBono {
            get {
                return ResourceManager.GetString("QuestionEditServicioCodigoErrorBono", resourceCulture);
            }
        }
        
        internal static string QuestionEditServicioCodigoErrorProducto {
            get {
                return ResourceManager.GetString("QuestionEditServicioCodigoErrorProducto", resourceCulture);
            }
        }
        
        internal static string QuestionEditServicioCodigoErrorServicio {
            get {
                return ResourceManager.GetString("QuestionEditServicioCodigoErrorServicio", resourceCulture);
            }
        }
        
        internal static string QuestionEditServicioNombreErrorServicio {
            get {
                return ResourceManager.GetString("QuestionEditServicioNombreErrorServicio", resourceCulture);
            }
        }
        
        internal static string QuestionEmpleadoConCita1 {
            get {
                return ResourceManager.GetString("QuestionEmpleadoConCita1", resourceCulture);
            }
        }
        
        internal static string QuestionEmpleadoConCita2 {
            get {
                return ResourceManager.GetString("QuestionEmpleadoConCita2", resourceCulture);
            }
        }
        
        internal static string QuestionExportNow {
            get {
                return ResourceManager.GetString("QuestionExportNow", resourceCulture);
            }
        }
        
        internal static string QuestionFacturaTicket {
            get {
                return ResourceManager.GetString("QuestionFacturaTicket", resourceCulture);
            }
        }
        
        internal static string QuestionForceSync {
            get {
                return ResourceManager.GetString("QuestionForceSync", resourceCulture);
            }
        }
        
        internal static string QuestionLeaveInvoice {
            get {
                return ResourceManager.GetString("QuestionLeaveInvoice", resourceCulture);
            }
        }
        
        internal static string QuestionLiberarCaja {
            get {
                return ResourceManager.GetString("QuestionLiberarCaja", resourceCulture);
            }
        }
        
        internal static string QuestionLiberarCajaPropia {
            get {
                return ResourceManager.GetString("QuestionLiberarCajaPropia", resourceCulture);
            }
        }
        
        internal static string QuestionModificarCaducidadPuntos {
            get {
                return ResourceManager.GetString("QuestionModificarCaducidadPuntos", resourceCulture);
            }
        }
        
        internal static string QuestionModPrecioItem {
            get {
                return ResourceManager.GetString("QuestionModPrecioItem", resourceCulture);
            }
        }
        
        internal static string QuestionModPrecioItems {
            get {
                return ResourceManager.GetString("QuestionModPrecioItems", resourceCulture);
            }
        }
        
        internal static string QuestionModPrevision {
            get {
                return ResourceManager.GetString("QuestionModPrevision", resourceCulture);
            }
        }
        
        internal static string QuestionPrintAllTicket {
            get {
                return ResourceManager.GetString("QuestionPrintAllTicket", resourceCulture);
            }
        }
        
        internal static string QuestionPrintAllTicketAllCashdesk {
            get {
                return ResourceManager.GetString("QuestionPrintAllTicketAllCashdesk", resourceCulture);
            }
        }
        
        internal static string QuestionPrintCaja {
            get {
                return ResourceManager.GetString("QuestionPrintCaja", resourceCulture);
            }
        }
        
        internal static string QuestionPrintClienteFichaTecnico {
            get {
                return ResourceManager.GetString("QuestionPrintClienteFichaTecnico", resourceCulture);
            }
        }
        
        internal static string QuestionReceptPedido {
            get {
                return ResourceManager.GetString("QuestionReceptPedido", resourceCulture);
            }
        }
        
        internal static string QuestionRecuperarCaducidadPuntos {
            get {
                return ResourceManager.GetString("QuestionRecuperarCaducidadPuntos", resourceCulture);
            }
        }
        
        internal static string QuestionRedondearPrecioItem {
            get {
                return ResourceManager.GetString("QuestionRedondearPrecioItem", resourceCulture);
            }
        }
        
        internal static string QuestionRedondearPrecioItems {
            get {
                return ResourceManager.GetString("QuestionRedondearPrecioItems", resourceCulture);
            }
        }
        
        internal static string QuestionRegistro {
            get {
                return ResourceManager.GetString("QuestionRegistro", resourceCulture);
            }
        }
        
        internal static string QuestionRescueTicket {
            get {
                return ResourceManager.GetString("QuestionRescueTicket", resourceCulture);
            }
        }
        
        internal static string QuestionRevertTicket {
            get {
                return ResourceManager.GetString("QuestionRevertTicket", resourceCulture);
            }
        }
        
        internal static string QuestionRevertTicketPago {
            get {
                return ResourceManager.GetString("QuestionRevertTicketPago", resourceCulture);
            }
        }
        
        internal static string QuestionSendPedido {
            get {
                return ResourceManager.GetString("QuestionSendPedido", resourceCulture);
            }
        }
        
        internal static string QuestionSerieFactura {
            get {
                return ResourceManager.GetString("QuestionSerieFactura", resourceCulture);
            }
        }
        
        internal static string QuestionSeriePresupuesto {
            get {
                return ResourceManager.GetString("QuestionSeriePresupuesto", resourceCulture);
            }
        }
        
        internal static string QuestionSerieTicket {
            get {
                return ResourceManager.GetString("QuestionSerieTicket", resourceCulture);
            }
        }
        
        internal static string QuestionSerieTicketRectificativo {
            get {
                return ResourceManager.GetString("QuestionSerieTicketRectificativo", resourceCulture);
            }
        }
        
        internal static string QuestionServiceProduct {
            get {
                return ResourceManager.GetString("QuestionServiceProduct", resourceCulture);
            }
        }
        
        internal static string QuestionServiceProveedor {
            get {
                return ResourceManager.GetString("QuestionServiceProveedor", resourceCulture);
            }
        }
        
        internal static string QuinAnt {
            get {
                return ResourceManager.GetString("QuinAnt", resourceCulture);
            }
        }
        
        internal static string QuinSig {
            get {
                return ResourceManager.GetString("QuinSig", resourceCulture);
            }
        }
        
        internal static string RecordatorioCita {
            get {
                return ResourceManager.GetString("RecordatorioCita", resourceCulture);
            }
        }
        
        internal static string Registrar {
            get {
                return ResourceManager.GetString("Registrar", resourceCulture);
            }
        }
        
        internal static string RemoteSyncErrorComputerBinding {
            get {
                return ResourceManager.GetString("RemoteSyncErrorComputerBinding", resourceCulture);
            }
        }
        
        internal static string RemoteSyncErrorConnectionLess {
            get {
                return ResourceManager.GetString("RemoteSyncErrorConnectionLess", resourceCulture);
            }
        }
        
        internal static string RemoteSyncErrorOther {
            get {
                return ResourceManager.GetString("RemoteSyncErrorOther", resourceCulture);
            }
        }
        
        internal static string REPORT_BonosPendientes_NoData {
            get {
                return ResourceManager.GetString("REPORT_BonosPendientes_NoData", resourceCulture);
            }
        }
        
        internal static string REPORT_ConsumoEmpleados_NoData {
            get {
                return ResourceManager.GetString("REPORT_ConsumoEmpleados_NoData", resourceCulture);
            }
        }
        
        internal static string REPORT_ConsumoEmpleados_Title {
            get {
                return ResourceManager.GetString("REPORT_ConsumoEmpleados_Title", resourceCulture);
            }
        }
        
        internal static string REPORT_TITLE_StockProductos {
            get {
                return ResourceManager.GetString("REPORT_TITLE_StockProductos", resourceCulture);
            }
        }
        
        internal static string REPORT_TITLE_StockProductosMin {
            get {
                return ResourceManager.GetString("REPORT_TITLE_StockProductosMin", resourceCulture);
            }
        }
        
        internal static string REPORT_TITLE_StockProductosMinValorado {
            get {
                return ResourceManager.GetString("REPORT_TITLE_StockProductosMinValorado", resourceCulture);
            }
        }
        
        internal static string REPORT_TITLE_StockProductosProveedor {
            get {
                return ResourceManager.GetString("REPORT_TITLE_StockProductosProveedor", resourceCulture);
            }
        }
        
        internal static string REPORT_TITLE_StockProductosValorado {
            get {
                return ResourceManager.GetString("REPORT_TITLE_StockProductosValorado", resourceCulture);
            }
        }
        
        internal static string ResumenCaja {
            get {
                return ResourceManager.GetString("ResumenCaja", resourceCulture);
            }
        }
        
        internal static string RetiradaEfectivo {
            get {
                return ResourceManager.GetString("RetiradaEfectivo", resourceCulture);
            }
        }
        
        internal static string Sabiasque {
            get {
                return ResourceManager.GetString("Sabiasque", resourceCulture);
            }
        }
        
        internal static string SaldoActual {
            get {
                return ResourceManager.GetString("SaldoActual", resourceCulture);
            }
        }
        
        internal static string SaldoFinal {
            get {
                return ResourceManager.GetString("SaldoFinal", resourceCulture);
            }
        }
        
        internal static string SaldoInicial {
            get {
                return ResourceManager.GetString("SaldoInicial", resourceCulture);
            }
        }
        
        internal static string SegundaMoneda {
            get {
                return ResourceManager.GetString("SegundaMoneda", resourceCulture);
            }
        }
        
        internal static string SegundaMoneda_Venta {
            get {
                return ResourceManager.GetString("SegundaMoneda_Venta", resourceCulture);
            }
        }
        
        internal static string SegundaMonedaPrint {
            get {
                return ResourceManager.GetString("SegundaMonedaPrint", resourceCulture);
            }
        }
        
        internal static string SeleccionarFechaEntre {
            get {
                return ResourceManager.GetString("SeleccionarFechaEntre", resourceCulture);
            }
        }
        
        internal static string SelectMode {
            get {
                return ResourceManager.GetString("SelectMode", resourceCulture);
            }
        }
        
        internal static string SelectPrinter {
            get {
                return ResourceManager.GetString("SelectPrinter", resourceCulture);
            }
        }
        
        internal static string SelectTemplate {
            get {
                return ResourceManager.GetString("SelectTemplate", resourceCulture);
            }
        }
        
        internal static string SemAnt {
            get {
                return ResourceManager.GetString("SemAnt", resourceCulture);
            }
        }
        
        internal static string SemSig {
            get {
                return ResourceManager.GetString("SemSig", resourceCulture);
            }
        }
        
        internal static string SendSMS_NoAuthWebServices {
            get {
                return ResourceManager.GetString("SendSMS_NoAuthWebServices", resourceCulture);
            }
        }
        
        internal static string ServicioEliminadoEnterprise {
            get {
                return ResourceManager.GetString("ServicioEliminadoEnterprise", resourceCulture);
            }
        }
        
        internal static string Servicios {
            get {
                return ResourceManager.GetString("Servicios", resourceCulture);
            }
        }
        
        internal static string Si {
            get {
                return ResourceManager.GetString("Si", resourceCulture);
            }
        }
        
        internal static string SinCajon {
            get {
                return ResourceManager.GetString("SinCajon", resourceCulture);
            }
        }
        
        internal static string SinProveedorAsignado {
            get {
                return ResourceManager.GetString("SinProveedorAsignado", resourceCulture);
            }
        }
        
        internal static string SMSEnviado {
            get {
                return ResourceManager.GetString("SMSEnviado", resourceCulture);
            }
        }
        
        internal static string SMSNoEnviado {
            get {
                return ResourceManager.GetString("SMSNoEnviado", resourceCulture);
            }
        }
        
        internal static string SMSSinTexto {
            get {
                return ResourceManager.GetString("SMSSinTexto", resourceCulture);
            }
        }
        
        internal static string Subt {
            get {
                return ResourceManager.GetString("Subt", resourceCulture);
            }
        }
        
        internal static string SUBTOTAL {
            get {
                return ResourceManager.GetString("SUBTOTAL", resourceCulture);
            }
        }
        
        internal static string SynActivated {
            get {
                return ResourceManager.GetString("SynActivated", resourceCulture);
            }
        }
        
        internal static string SyncActivating {
            get {
                return ResourceManager.GetString("SyncActivating", resourceCulture);
            }
        }
        
        internal static string SyncDesactivated {
            get {
                return ResourceManager.GetString("SyncDesactivated", resourceCulture);
            }
        }
        
        internal static string SyncDesactivating {
            get {
                return ResourceManager.GetString("SyncDesactivating", resourceCulture);
            }
        }
        
        internal static string SyncIndeterminated {
            get {
                return ResourceManager.GetString("SyncIndeterminated", resourceCulture);
            }
        }
        
        internal static string Tarjeta {
            get {
                return ResourceManager.GetString("Tarjeta", resourceCulture);
            }
        }
        
        internal static string TextoBotonCambioContrasena {
            get {
                return ResourceManager.GetString("TextoBotonCambioContrasena", resourceCulture);
            }
        }
        
        internal static string Ticket {
            get {
                return ResourceManager.GetString("Ticket", resourceCulture);
            }
        }
        
        internal static string Ticket_Descuento {
            get {
                return ResourceManager.GetString("Ticket_Descuento", resourceCulture);
            }
        }
        
        internal static string Ticket_DescuentoNoValido {
            get {
                return ResourceManager.GetString("Ticket_DescuentoNoValido", resourceCulture);
            }
        }
        
        internal static string Ticket_Invitacion {
            get {
                return ResourceManager.GetString("Ticket_Invitacion", resourceCulture);
            }
        }
        
        internal static string Ticket_PagoPorPuntos {
            get {
                return ResourceManager.GetString("Ticket_PagoPorPuntos", resourceCulture);
            }
        }
        
        internal static string TicketMedio {
            get {
                return ResourceManager.GetString("TicketMedio", resourceCulture);
            }
        }
        
        internal static string TicketPerteneceCliente {
            get {
                return ResourceManager.GetString("TicketPerteneceCliente", resourceCulture);
            }
        }
        
        internal static string TicketRectificado {
            get {
                return ResourceManager.GetString("TicketRectificado", resourceCulture);
            }
        }
        
        internal static string TICKETS_QuestionChangePayment_Refunded {
            get {
                return ResourceManager.GetString("TICKETS_QuestionChangePayment_Refunded", resourceCulture);
            }
        }
        
        internal static string TicketYaIncluido {
            get {
                return ResourceManager.GetString("TicketYaIncluido", resourceCulture);
            }
        }
        
        internal static string Total {
            get {
                return ResourceManager.GetString("Total", resourceCulture);
            }
        }
        
        internal static string TotalCaja {
            get {
                return ResourceManager.GetString("TotalCaja", resourceCulture);
            }
        }
        
        internal static string TotalPrinCaja {
            get {
                return ResourceManager.GetString("TotalPrinCaja", resourceCulture);
            }
        }
        
        internal static string TotalVentas {
            get {
                return ResourceManager.GetString("TotalVentas", resourceCulture);
            }
        }
        
        internal static string TriAnt {
            get {
                return ResourceManager.GetString("TriAnt", resourceCulture);
            }
        }
        
        internal static string TriSig {
            get {
                return ResourceManager.GetString("TriSig", resourceCulture);
            }
        }
        
        internal static string UnlinkFacebook {
            get {
                return ResourceManager.GetString("UnlinkFacebook", resourceCulture);
            }
        }
        
        internal static string UnlinkTwitter {
            get {
                return ResourceManager.GetString("UnlinkTwitter", resourceCulture);
            }
        }
        
        internal static string USBPosiflex {
            get {
                return ResourceManager.GetString("USBPosiflex", resourceCulture);
            }
        }
        
        internal static string UsuarioBloqueado {
            get {
                return ResourceManager.GetString("UsuarioBloqueado", resourceCulture);
            }
        }
        
        internal static string Validar {
            get {
                return ResourceManager.GetString("Validar", resourceCulture);
            }
        }
        
        internal static string ValidationCodeExpired {
            get {
                return ResourceManager.GetString("ValidationCodeExpired", resourceCulture);
            }
        }
        
        internal static string ValidationCodeOK {
            get {
                return ResourceManager.GetString("ValidationCodeOK", resourceCulture);
            }
        }
        
        internal static string VENTA_TicketEmpty_Warning {
            get {
                return ResourceManager.GetString("VENTA_TicketEmpty_Warning", resourceCulture);
            }
        }
        
        internal static string Ventas {
            get {
                return ResourceManager.GetString("Ventas", resourceCulture);
            }
        }
        
        internal static string VENTAS_Error_CodBarrasInvalid {
            get {
                return ResourceManager.GetString("VENTAS_Error_CodBarrasInvalid", resourceCulture);
            }
        }
        
        internal static string VentasBonos {
            get {
                return ResourceManager.GetString("VentasBonos", resourceCulture);
            }
        }
        
        internal static string VentasBonosEstetica {
            get {
                return ResourceManager.GetString("VentasBonosEstetica", resourceCulture);
            }
        }
        
        internal static string VentasBonosPeluqueria {
            get {
                return ResourceManager.GetString("VentasBonosPeluqueria", resourceCulture);
            }
        }
        
        internal static string VentasBonosPorcentaje {
            get {
                return ResourceManager.GetString("VentasBonosPorcentaje", resourceCulture);
            }
        }
        
        internal static string VentasProductos {
            get {
                return ResourceManager.GetString("VentasProductos", resourceCulture);
            }
        }
        
        internal static string VentasProductosEstetica {
            get {
                return ResourceManager.GetString("VentasProductosEstetica", resourceCulture);
            }
        }
        
        internal static string VentasProductosPeluqueria {
            get {
                return ResourceManager.GetString("VentasProductosPeluqueria", resourceCulture);
            }
        }
        
        internal static string VentasProductosPorcentaje {
            get {
                return ResourceManager.GetString("VentasProductosPorcentaje", resourceCulture);
            }
        }
        
        internal static string VentasProductosServicios {
            get {
                return ResourceManager.GetString("VentasProductosServicios", resourceCulture);
            }
        }
        
        internal static string VentasServicios {
            get {
                return ResourceManager.GetString("VentasServicios", resourceCulture);
            }
        }
        
        internal static string VentasServiciosEstetica {
            get {
                return ResourceManager.GetString("VentasServiciosEstetica", resourceCulture);
            }
        }
        
        internal static string VentasServiciosPeluqueria {
            get {
                return ResourceManager.GetString("VentasServiciosPeluqueria", resourceCulture);
            }
        }
        
        internal static string VentasServiciosPorcentaje {
            get {
                return ResourceManager.GetString("VentasServiciosPorcentaje", resourceCulture);
            }
        }
        
        internal static string VerificacionCitasParaVacacion {
            get {
                return ResourceManager.GetString("VerificacionCitasParaVacacion", resourceCulture);
            }
        }
        
        internal static string VerificacionCitasParaVacacionUnica {
            get {
                return ResourceManager.GetString("VerificacionCitasParaVacacionUnica", resourceCulture);
            }
        }
        
        internal static string VerificadorDeTelefonosMoviles {
            get {
                return ResourceManager.GetString("VerificadorDeTelefonosMoviles", resourceCulture);
            }
        }
    }
}
