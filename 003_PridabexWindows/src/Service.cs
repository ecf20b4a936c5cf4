/*
 * Creates one shared instance of each business-layer service and exposes it through static
 * properties typed by interface, so callers work against the interfaces. The static constructor
 * builds every instance before the first use of any member of Service, and each property then
 * returns that same object for the life of the process. Common and Sistema return the same
 * SistemaService object. InformeAsistencia and InformesVentasProductoService each return their own
 * HistorialVentaProductosService object.
 */
using ixsaNex.Pridabex.Biz;

namespace Pridabex.Windows
{
    static class Service
    {
        /// <summary>
        /// Each of these fields is assigned only in the static constructor below, so every caller
        /// of a property shares one object per field.
        /// </summary>
        static VentaService _ventaService;
        static CompraService _compraService;
        static SistemaService _sistemaService;
        static CatalogoService _catalogoService;
        static CentroService _centroService;
        static VentaHistoryService _ventaHistoryService;
        static CompraHistoryService _compraHistoryService;
        static SecurityService _securityService;
        static CampaignService _campaignService;
        static NotificationService _notificationService;
        static LicensingService _licensingService;
        static HistorialVentaProductosService _historialVentaProductoService;
        /// <summary>
        /// A second, separate HistorialVentaProductosService object, so state held by it is not
        /// shared with _historialVentaProductoService.
        /// </summary>
        static HistorialVentaProductosService _controlAsistencia;
        static Actualizacion _actualizacionService;
        /// <summary>
        /// If any constructor here throws, the runtime wraps the error in a
        /// TypeInitializationException, and every later access to any Service property fails, not
        /// just the one whose service broke.
        /// </summary>
        static Service()
        {
            _ventaService = new VentaService();
            _ventaHistoryService = new VentaHistoryService();
            _compraService = new CompraService();
            _sistemaService = new SistemaService();
            _catalogoService = new CatalogoService();
            _centroService = new CentroService();
            _compraHistoryService = new CompraHistoryService();
            _securityService = new SecurityService();
            _campaignService = new CampaignService();
            _notificationService = new NotificationService();
            _licensingService = new LicensingService();
            _historialVentaProductoService = new HistorialVentaProductosService();
            _controlAsistencia = new HistorialVentaProductosService();
            _actualizacionService = new Actualizacion();
        }
        /// <summary>
        /// Returns the object held in _controlAsistencia, exposed only through the IInformes
        /// interface.
        /// </summary>
        public static ixsaNex.Pridabex.Biz.IInformes InformeAsistencia
        {
            get
            {
                return _controlAsistencia;
            }
        }
        /// <summary>
        /// Reaches a different HistorialVentaProductosService object from the one behind
        /// InformeAsistencia, though both share the IInformes interface.
        /// </summary>
        public static ixsaNex.Pridabex.Biz.IInformes InformesVentasProductoService
        {
            get
            {
                return _historialVentaProductoService;
            }
        }
        /// <summary>
        /// Returns the same object as Sistema, so any state changed through Common is also seen
        /// through Sistema.
        /// </summary>
        public static ixsaNex.Pridabex.Biz.ICommon Common
        {
            get
            {
                return _sistemaService;
            }
        }
        public static ixsaNex.Pridabex.Biz.IVenta Venta
        {
            get
            {
                return _ventaService;
            }
        }
        public static ixsaNex.Pridabex.Biz.IVentaHistory VentaHistory
        {
            get
            {
                return _ventaHistoryService;
            }
        }
        public static ixsaNex.Pridabex.Biz.ICompra Compra
        {
            get
            {
                return _compraService;
            }
        }
        /// <summary>
        /// Shares the SistemaService object with Common and exposes it through the ISistema
        /// interface.
        /// </summary>
        public static ixsaNex.Pridabex.Biz.ISistema Sistema
        {
            get
            {
                return _sistemaService;
            }
        }
        public static ixsaNex.Pridabex.Biz.ICatalogo Catalogo
        {
            get
            {
                return _catalogoService;
            }
        }
        public static ixsaNex.Pridabex.Biz.ICentro Centro
        {
            get
            {
                return _centroService;
            }
        }
        public static ixsaNex.Pridabex.Biz.ICompraHistory CompraHistory
        {
            get
            {
                return _compraHistoryService;
            }
        }
        public static ixsaNex.Pridabex.Biz.ISecurity Security
        {
            get
            {
                return _securityService;
            }
        }
        public static ixsaNex.Pridabex.Biz.ICampaign Campaign
        {
            get
            {
                return _campaignService;
            }
        }
        public static ixsaNex.Pridabex.Biz.INotification Notification
        {
            get
            {
                return _notificationService;
            }
        }
        public static ixsaNex.Pridabex.Biz.ILicensing Licensing
        {
            get
            {
                return _licensingService;
            }
        }
        /// <summary>
        /// Returns the Actualizacion object through the IActualizacion interface.
        /// </summary>
        public static ixsaNex.Pridabex.Biz.IActualizacion Actualizacion
        {
            get
            {
                return _actualizacionService;
            }
        }
    }
}
