/*
 * Observable list of main-menu entries, rebuilt from scratch in the constructor and again on each
 * Security.SwitchEmpleado event. With a logged-in employee, each module appears only if that
 * employee has the matching permission. Several modules are also hidden when the database is a
 * forecast database. With no employee, a short fixed list is built instead. Each entry pairs a
 * caption and icon with a controller type. GetByController looks up the first entry for a type,
 * and the cloud entry carries a null controller.
 */
using Pridabex.Windows.Localization;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using Pridabex.Windows.Controller;

namespace Pridabex.Windows.Source
{
    class MenuController : ObservableCollection<MenuItem>
    {
        private BitmapImage _image;

        #region Constructors
        public MenuController()
        {
            // Subscribing before the first build means any later employee switch rebuilds the
            // list.
            Security.SwitchEmpleado += SecuritySwitchEmpleado;

            try
            {
                // Initial build for whoever is current at construction time. The finally block
                // forces a collection even if the build throws.
                SecuritySwitchEmpleado(null, EventArgs.Empty);
            }
            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
        #endregion

        #region Event handlers
        private void SecuritySwitchEmpleado(object sender, EventArgs e)
        {
            // Read once per rebuild, so every check below sees the same value.
            bool isForecast = Service.Sistema.IsForecastDatabase;

            if (Security.Current != null)
            {
                // Clearing and re-adding raises collection-change notifications, so bound menus
                // update in place.
                this.Clear();

                if (Security.IsUserAllowTo(SecurityPermission.Cliente))
                {
                    // Only this icon gets low-quality scaling and aliased edges. The field is
                    // cleared again straight after the item is added.
                    _image = GetImage("IMGS\\Iconos\\Security_Card.png");
                    System.Windows.Media.RenderOptions.SetBitmapScalingMode(_image, System.Windows.Media.BitmapScalingMode.LowQuality);
                    System.Windows.Media.RenderOptions.SetEdgeMode(_image, System.Windows.Media.EdgeMode.Aliased);
                    this.Add(new MenuItem(TextResources.Clientes, _image, typeof(ClienteController)));
                    _image = null;
                }

                if (Security.IsUserAllowTo(SecurityPermission.Venta) && !isForecast)
                    this.Add(new MenuItem(TextResources.Ventas, GetImage("IMGS\\Iconos\\IconoCajaTemp.png"), typeof(VentaController)));

                if (Security.IsUserAllowTo(SecurityPermission.Consumo) && !isForecast)
                    this.Add(new MenuItem(TextResources.Consumo, GetImage("IMGS\\Iconos\\Consumo.png"), typeof(ConsumoProductoController)));

                if (Security.IsUserAllowTo(SecurityPermission.Agenda) && !isForecast)
                    this.Add(new MenuItem(TextResources.Agenda, GetImage("IMGS\\Iconos\\Agenda.png"), typeof(DiarioController)));

                if (Security.IsUserAllowTo(SecurityPermission.Caja))
                    this.Add(new MenuItem(TextResources.Caja, GetImage("IMGS\\Iconos\\Money.png"), typeof(CajaController)));

                if (Security.IsUserAllowTo(SecurityPermission.Presupuesto) && !isForecast)
                    this.Add(new MenuItem(TextResources.Presupuestos, GetImage("IMGS\\Iconos\\Presupuesto.png"), typeof(PresupuestoController)));

                if (Security.IsUserAllowTo(SecurityPermission.Facturacion))
                    this.Add(new MenuItem(TextResources.Facturas, GetImage("IMGS\\Iconos\\Factura.png"), typeof(FacturaController)));

                if (Security.IsUserAllowTo(SecurityPermission.Empleado))
                    this.Add(new MenuItem(TextResources.Empleados, GetImage("IMGS\\Iconos\\150.png"), typeof(EmpleadoController)));

                if (Security.IsUserAllowTo(SecurityPermission.Producto))
                    this.Add(new MenuItem(TextResources.Productos, GetImage("IMGS\\Iconos\\Box_Full.png"), typeof(ProductoController)));

                if (Security.IsUserAllowTo(SecurityPermission.Servicio))
                    this.Add(new MenuItem(TextResources.Servicios, GetImage("IMGS\\Iconos\\Servicios.png"), typeof(ServicioController)));

                if (Security.IsUserAllowTo(SecurityPermission.Bono))
                    this.Add(new MenuItem(TextResources.Bonos, GetImage("IMGS\\Iconos\\Bono.png"), typeof(BonoController)));

                if (Security.IsUserAllowTo(SecurityPermission.Almacen) && !isForecast)
                    this.Add(new MenuItem(TextResources.Almacen, GetImage("IMGS\\Iconos\\Wharehouse.png"), typeof(AlmacenController)));

                if (Security.IsUserAllowTo(SecurityPermission.Campaign) && !isForecast)
                    this.Add(new MenuItem(TextResources.Marketing, GetImage("IMGS\\Iconos\\Marketing.png"), typeof(CampaignController)));

                if (Security.IsUserAllowTo(SecurityPermission.Proveedor))
                    this.Add(new MenuItem(TextResources.Proveedores, GetImage("IMGS\\Iconos\\Proveedor.png"), typeof(ProveedorController)));

                if (Security.IsUserAllowTo(SecurityPermission.Pedido))
                    this.Add(new MenuItem(TextResources.Pedidos, GetImage("IMGS\\Iconos\\Pedidos.png"), typeof(PedidoProveedorController)));

                if (Security.IsUserAllowTo(SecurityPermission.Compra))
                    this.Add(new MenuItem(TextResources.Entregas, GetImage("IMGS\\Iconos\\Compra.png"), typeof(EntradaPedidoController)));

                // Forecasts need a valid license as well as the permission, and a non-forecast
                // database.
                if (Service.Licensing.IsValid() && Security.IsUserAllowTo(SecurityPermission.Previsiones) && !isForecast)
                    this.Add(new MenuItem(TextResources.Previsiones, GetImage("IMGS\\Iconos\\Calculator.png"), typeof(PrevisionController)));

                if (Security.IsUserAllowTo(SecurityPermission.Informes))
                    this.Add(new MenuItem(TextResources.Informes, GetImage("IMGS\\Iconos\\Chart.png"), typeof(InformeController)));

                // Either of the two permissions is enough to show configuration.
                if (Security.IsUserAllowTo(SecurityPermission.Empresa) || Security.IsUserAllowTo(SecurityPermission.Familias))
                    this.Add(new MenuItem(TextResources.Configuracion, GetImage("IMGS\\Iconos\\Tools.png"), typeof(ConfiguracionController)));

                // The cloud entry has no controller, so GetByController(null) returns it.
                if (Security.IsUserAllowTo(SecurityPermission.Informes))
                    this.Add(new MenuItem("Nube Pridabex", GetImage("IMGS\\Iconos\\ic_Menu_CloudServices.png"), null));
            }
            else
            {
                // With no logged-in employee, Clientes is always shown. Ventas and Agenda appear
                // unless the database is a forecast one, Consumo also needs the EmpleadoConsumo
                // parameter, and the cloud entry appears only while the device is not
                // authenticated.
                this.Clear();

                this.Add(new MenuItem(TextResources.Clientes, GetImage("IMGS\\Iconos\\Security_Card.png"), typeof(ClienteController)));
                if (!isForecast)
                    this.Add(new MenuItem(TextResources.Ventas, GetImage("IMGS\\Iconos\\IconoCajaTemp.png"), typeof(VentaController)));

                if (Parameters.Default.EmpleadoConsumo && !isForecast)
                    this.Add(new MenuItem(TextResources.Consumo, GetImage("IMGS\\Iconos\\Consumo.png"), typeof(ConsumoProductoController)));

                if (!isForecast)
                    this.Add(new MenuItem(TextResources.Agenda, GetImage("IMGS\\Iconos\\Agenda.png"), typeof(DiarioController)));

                if (!Pridabex.Services.Client.ConnectedServicesDevice.Instance.IsAuthenticate)
                    this.Add(new MenuItem("Nube Pridabex", GetImage("IMGS\\Iconos\\ic_Menu_CloudServices.png"), null));
            }
        }
        #endregion

        #region Public Methods
        public MenuItem GetByController(Type controllerType)
        {
            // Returns the first entry whose controller equals the given type, or null when no
            // entry matches.
            return this.FirstOrDefault(item => item.Controller == controllerType);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Builds a BitmapImage from a relative path. EndInit completes the initialisation started
        /// by BeginInit.
        /// </summary>
        private static BitmapImage GetImage(String uri)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(uri, UriKind.Relative);
            image.EndInit();
            return image;
        }
        #endregion
    }

}
