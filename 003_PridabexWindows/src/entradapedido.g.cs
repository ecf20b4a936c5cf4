#pragma warning disable 1591

namespace Pridabex.Windows {
    
    
    /// <summary>
    /// EntradaPedido
    /// </summary>
    public partial class EntradaPedido : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 4 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Grid grdPedidoEntrada;
        
        #line default
        #line hidden
        
        
        #line 7 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblNombreProveedor;
        
        #line default
        #line hidden
        
        
        #line 9 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblEstado;
        
        #line default
        #line hidden
        
        
        #line 10 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblEstadoName;
        
        #line default
        #line hidden
        
        
        #line 12 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblFactura;
        
        #line default
        #line hidden
        
        
        #line 13 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.TextBox txtNumFactura;
        
        #line default
        #line hidden
        
        
        #line 15 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblFecha;
        
        #line default
        #line hidden
        
        
        #line 16 "..\..\entradapedido.xaml"
        internal Telerik.Windows.Controls.RadDatePicker dtpFechaEntrega;
        
        #line default
        #line hidden
        
        
        #line 27 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Grid grdEntradas;
        
        #line default
        #line hidden
        
        
        #line 28 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.TabControl tbcEntradaInfo;
        
        #line default
        #line hidden
        
        
        #line 29 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.TabItem tbiLineasEntrada;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.ListView lsvLineasEntrada;
        
        #line default
        #line hidden
        
        
        #line 33 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.GridViewColumn gvcNombre;
        
        #line default
        #line hidden
        
        
        #line 36 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.GridViewColumn gvcCantidad;
        
        #line default
        #line hidden
        
        
        #line 39 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.GridViewColumn gvcCoste;
        
        #line default
        #line hidden
        
        
        #line 40 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.GridViewColumn gvcSubtotal;
        
        #line default
        #line hidden
        
        
        #line 41 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.TabItem tbiDatos;
        
        #line default
        #line hidden
        
        
        #line 42 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Grid grdDatosProveedor;
        
        #line default
        #line hidden
        
        
        #line 46 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbNombre;
        
        #line default
        #line hidden
        
        
        #line 47 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbNombreDest;
        
        #line default
        #line hidden
        
        
        #line 49 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbApellidos;
        
        #line default
        #line hidden
        
        
        #line 50 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbApellidosDest;
        
        #line default
        #line hidden
        
        
        #line 52 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbEmail;
        
        #line default
        #line hidden
        
        
        #line 53 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbEmailDest;
        
        #line default
        #line hidden
        
        
        #line 54 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbDomicilio;
        
        #line default
        #line hidden
        
        
        #line 55 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbDomicilioDest;
        
        #line default
        #line hidden
        
        
        #line 57 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbTelFijo;
        
        #line default
        #line hidden
        
        
        #line 58 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbNifDest;
        
        #line default
        #line hidden
        
        
        #line 61 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbNIF;
        
        #line default
        #line hidden
        
        
        #line 62 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbTelFijoDest;
        
        #line default
        #line hidden
        
        
        #line 65 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label txtBaseImp;
        
        #line default
        #line hidden
        
        
        #line 67 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label txtIva;
        
        #line default
        #line hidden
        
        
        #line 70 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lbTotal;
        
        #line default
        #line hidden
        
        
        #line 71 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblBaseImponible;
        
        #line default
        #line hidden
        
        
        #line 72 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblTotalImpuestos;
        
        #line default
        #line hidden
        
        
        #line 73 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblTotal;
        
        #line default
        #line hidden
        
        
        #line 21 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Grid grdItemSelector;
        
        #line default
        #line hidden
        
        
        #line 22 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblFamilias;
        
        #line default
        #line hidden
        
        
        #line 23 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.ListView lstCategoria;
        
        #line default
        #line hidden
        
        
        #line 25 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblSubfamilias;
        
        #line default
        #line hidden
        
        
        #line 25 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.ListView lstClase;
        
        #line default
        #line hidden
        
        
        #line 79 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.GroupBox grpSearch;
        
        #line default
        #line hidden
        
        
        #line 80 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.TextBox txtCodigo;
        
        #line default
        #line hidden
        
        
        #line 81 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.TextBlock lblCodigo;
        
        #line default
        #line hidden
        
        
        #line 83 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.TextBox txtNombre;
        
        #line default
        #line hidden
        
        
        #line 85 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.TextBlock lblNombre;
        
        #line default
        #line hidden
        
        
        #line 87 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblCantidad;
        
        #line default
        #line hidden
        
        
        #line 88 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Label lblProductos;
        
        #line default
        #line hidden
        
        
        #line 29 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.ListView lstProducto;
        
        #line default
        #line hidden
        
        
        #line 32 "..\..\entradapedido.xaml"
        internal Pridabex.Windows.Controls.NumericUpDown txtCantidad;
        
        #line default
        #line hidden
        
        
        #line 92 "..\..\entradapedido.xaml"
        internal System.Windows.Controls.Grid grdPeluqueriaEstetica;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "14.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Pridabex.Windows;component/entradapedido.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\entradapedido.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "14.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.grdPedidoEntrada = ((System.Windows.Controls.Grid)(target));
            return;
            case 2:
            this.lblNombreProveedor = ((System.Windows.Controls.Label)(target));
            return;
            case 3:
            this.lblEstado = ((System.Windows.Controls.Label)(target));
            return;
            case 4:
            this.lblEstadoName = ((System.Windows.Controls.Label)(target));
            return;
            case 5:
            this.lblFactura = ((System.Windows.Controls.Label)(target));
            return;
            case 6:
            this.txtNumFactura = ((System.Windows.Controls.TextBox)(target));
            return;
            case 7:
            this.lblFecha = ((System.Windows.Controls.Label)(target));
            return;
            case 8:
            this.dtpFechaEntrega = ((Telerik.Windows.Controls.RadDatePicker)(target));
            return;
            case 9:
            this.grdEntradas = ((System.Windows.Controls.Grid)(target));
            return;
            case 10:
            this.tbcEntradaInfo = ((System.Windows.Controls.TabControl)(target));
            return;
            case 11:
            this.tbiLineasEntrada = ((System.Windows.Controls.TabItem)(target));
            return;
            case 12:
            this.lsvLineasEntrada = ((System.Windows.Controls.ListView)(target));
            return;
            case 13:
            this.gvcNombre = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 14:
            this.gvcCantidad = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 15:
            this.gvcCoste = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 16:
            this.gvcSubtotal = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 17:
            this.tbiDatos = ((System.Windows.Controls.TabItem)(target));
            return;
            case 18:
            this.grdDatosProveedor = ((System.Windows.Controls.Grid)(target));
            return;
            case 19:
            this.lbNombre = ((System.Windows.Controls.Label)(target));
            return;
            case 20:
            this.lbNombreDest = ((System.Windows.Controls.Label)(target));
            return;
            case 21:
            this.lbApellidos = ((System.Windows.Controls.Label)(target));
            return;
            case 22:
            this.lbApellidosDest = ((System.Windows.Controls.Label)(target));
            return;
            case 23:
            this.lbEmail = ((System.Windows.Controls.Label)(target));
            return;
            case 24:
            this.lbEmailDest = ((System.Windows.Controls.Label)(target));
            return;
            case 25:
            this.lbDomicilio = ((System.Windows.Controls.Label)(target));
            return;
            case 26:
            this.lbDomicilioDest = ((System.Windows.Controls.Label)(target));
            return;
            case 27:
            this.lbTelFijo = ((System.Windows.Controls.Label)(target));
            return;
            case 28:
            this.lbNifDest = ((System.Windows.Controls.Label)(target));
            return;
            case 29:
            this.lbNIF = ((System.Windows.Controls.Label)(target));
            return;
            case 30:
            this.lbTelFijoDest = ((System.Windows.Controls.Label)(target));
            return;
            case 31:
            this.txtBaseImp = ((System.Windows.Controls.Label)(target));
            return;
            case 32:
            this.txtIva = ((System.Windows.Controls.Label)(target));
            return;
            case 33:
            this.lbTotal = ((System.Windows.Controls.Label)(target));
            return;
            case 34:
            this.lblBaseImponible = ((System.Windows.Controls.Label)(target));
            return;
            case 35:
            this.lblTotalImpuestos = ((System.Windows.Controls.Label)(target));
            return;
            case 36:
            this.lblTotal = ((System.Windows.Controls.Label)(target));
            return;
            case 37:
            this.grdItemSelector = ((System.Windows.Controls.Grid)(target));
            return;
            case 38:
            this.lblFamilias = ((System.Windows.Controls.Label)(target));
            return;
            case 39:
            this.lstCategoria = ((System.Windows.Controls.ListView)(target));
            return;
            case 40:
            this.lblSubfamilias = ((System.Windows.Controls.Label)(target));
            return;
            case 41:
            this.lstClase = ((System.Windows.Controls.ListView)(target));
            return;
            case 42:
            this.grpSearch = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 43:
            this.txtCodigo = ((System.Windows.Controls.TextBox)(target));
            return;
            case 44:
            this.lblCodigo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 45:
            this.txtNombre = ((System.Windows.Controls.TextBox)(target));
            return;
            case 46:
            this.lblNombre = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 47:
            this.lblCantidad = ((System.Windows.Controls.Label)(target));
            return;
            case 48:
            this.lblProductos = ((System.Windows.Controls.Label)(target));
            return;
            case 49:
            this.lstProducto = ((System.Windows.Controls.ListView)(target));
            return;
            case 50:
            this.txtCantidad = ((Pridabex.Windows.Controls.NumericUpDown)(target));
            return;
            case 51:
            this.grdPeluqueriaEstetica = ((System.Windows.Controls.Grid)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
