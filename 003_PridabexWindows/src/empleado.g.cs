#pragma warning disable 1591

namespace Pridabex.Windows {
    
    
    /// <summary>
    /// Empleado
    /// </summary>
    public partial class Empleado : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 4 "..\..\empleado.xaml"
        internal Pridabex.Windows.Empleado UserControl;
        
        #line default
        #line hidden
        
        
        #line 5 "..\..\empleado.xaml"
        internal System.Windows.Controls.TabControl tcControl;
        
        #line default
        #line hidden
        
        
        #line 6 "..\..\empleado.xaml"
        internal System.Windows.Controls.TabItem tabGeneral;
        
        #line default
        #line hidden
        
        
        #line 7 "..\..\empleado.xaml"
        internal System.Windows.Controls.Grid grdGeneral;
        
        #line default
        #line hidden
        
        
        #line 8 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbNombre;
        
        #line default
        #line hidden
        
        
        #line 9 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBox txtNombre;
        
        #line default
        #line hidden
        
        
        #line 10 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbApellidos;
        
        #line default
        #line hidden
        
        
        #line 11 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBox txtApellidos;
        
        #line default
        #line hidden
        
        
        #line 12 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbTelFijo;
        
        #line default
        #line hidden
        
        
        #line 13 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBox txtTelFijo;
        
        #line default
        #line hidden
        
        
        #line 14 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbTelMovil;
        
        #line default
        #line hidden
        
        
        #line 15 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBox txtTelMovil;
        
        #line default
        #line hidden
        
        
        #line 16 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbEmail;
        
        #line default
        #line hidden
        
        
        #line 17 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBox txtEmail;
        
        #line default
        #line hidden
        
        
        #line 18 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbDomicilio;
        
        #line default
        #line hidden
        
        
        #line 19 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBox txtDomicilio;
        
        #line default
        #line hidden
        
        
        #line 20 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbPoblacion;
        
        #line default
        #line hidden
        
        
        #line 21 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBox txtPoblacion;
        
        #line default
        #line hidden
        
        
        #line 22 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbCodPostal;
        
        #line default
        #line hidden
        
        
        #line 23 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.TextBoxOnlyNumeric txtCodPostal;
        
        #line default
        #line hidden
        
        
        #line 24 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbProvincia;
        
        #line default
        #line hidden
        
        
        #line 25 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBox txtProvincia;
        
        #line default
        #line hidden
        
        
        #line 26 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbNIF;
        
        #line default
        #line hidden
        
        
        #line 27 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBox txtNIF;
        
        #line default
        #line hidden
        
        
        #line 28 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbFechaNacimiento;
        
        #line default
        #line hidden
        
        
        #line 29 "..\..\empleado.xaml"
        internal Telerik.Windows.Controls.RadDatePicker dtFechaNacimiento;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbCodigo;
        
        #line default
        #line hidden
        
        
        #line 31 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.TextBoxOnlyNumeric txtCodigo;
        
        #line default
        #line hidden
        
        
        #line 32 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbPerfil;
        
        #line default
        #line hidden
        
        
        #line 33 "..\..\empleado.xaml"
        internal System.Windows.Controls.ComboBox cmbCategoria;
        
        #line default
        #line hidden
        
        
        #line 34 "..\..\empleado.xaml"
        internal System.Windows.Controls.CheckBox cbColor;
        
        #line default
        #line hidden
        
        
        #line 35 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lblSelectColor;
        
        #line default
        #line hidden
        
        
        #line 36 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.CustomColorPicker colorName;
        
        #line default
        #line hidden
        
        
        #line 38 "..\..\empleado.xaml"
        internal System.Windows.Controls.Grid grdControlFoto;
        
        #line default
        #line hidden
        
        
        #line 39 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.Photo phoFoto;
        
        #line default
        #line hidden
        
        
        #line 41 "..\..\empleado.xaml"
        internal System.Windows.Controls.GroupBox gbSexo;
        
        #line default
        #line hidden
        
        
        #line 42 "..\..\empleado.xaml"
        internal System.Windows.Controls.RadioButton rbtHombre;
        
        #line default
        #line hidden
        
        
        #line 43 "..\..\empleado.xaml"
        internal System.Windows.Controls.RadioButton rbtMujer;
        
        #line default
        #line hidden
        
        
        #line 44 "..\..\empleado.xaml"
        internal System.Windows.Controls.CheckBox cbActivo;
        
        #line default
        #line hidden
        
        
        #line 46 "..\..\empleado.xaml"
        internal System.Windows.Controls.Label lbSaldoLabel;
        
        #line default
        #line hidden
        
        
        #line 47 "..\..\empleado.xaml"
        internal System.Windows.Controls.Label txtSaldo;
        
        #line default
        #line hidden
        
        
        #line 50 "..\..\empleado.xaml"
        internal System.Windows.Controls.TabItem tabComisiones;
        
        #line default
        #line hidden
        
        
        #line 52 "..\..\empleado.xaml"
        internal System.Windows.Controls.GroupBox gbProductos;
        
        #line default
        #line hidden
        
        
        #line 55 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbPorcProdPelu;
        
        #line default
        #line hidden
        
        
        #line 56 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.NumericUpDown txtPorcProdPelu;
        
        #line default
        #line hidden
        
        
        #line 59 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbPorcProdEst;
        
        #line default
        #line hidden
        
        
        #line 60 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.NumericUpDown txtPorcProdEst;
        
        #line default
        #line hidden
        
        
        #line 63 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbPorcProd;
        
        #line default
        #line hidden
        
        
        #line 64 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.NumericUpDown txtPorcProd;
        
        #line default
        #line hidden
        
        
        #line 67 "..\..\empleado.xaml"
        internal System.Windows.Controls.GroupBox gbServicios;
        
        #line default
        #line hidden
        
        
        #line 70 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbPorcServEst;
        
        #line default
        #line hidden
        
        
        #line 71 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.NumericUpDown txtPorcServEst;
        
        #line default
        #line hidden
        
        
        #line 74 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbPorcServPelu;
        
        #line default
        #line hidden
        
        
        #line 75 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.NumericUpDown txtPorcServPelu;
        
        #line default
        #line hidden
        
        
        #line 78 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbPorcServ;
        
        #line default
        #line hidden
        
        
        #line 79 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.NumericUpDown txtPorcServ;
        
        #line default
        #line hidden
        
        
        #line 84 "..\..\empleado.xaml"
        internal System.Windows.Controls.TabItem tabHistorial;
        
        #line default
        #line hidden
        
        
        #line 85 "..\..\empleado.xaml"
        internal System.Windows.Controls.Grid iniMessage;
        
        #line default
        #line hidden
        
        
        #line 87 "..\..\empleado.xaml"
        internal System.Windows.Controls.TabItem tabVacaciones;
        
        #line default
        #line hidden
        
        
        #line 90 "..\..\empleado.xaml"
        internal System.Windows.Controls.Grid grdVacaciones;
        
        #line default
        #line hidden
        
        
        #line 91 "..\..\empleado.xaml"
        internal System.Windows.Controls.Label lbFechaInicialVac;
        
        #line default
        #line hidden
        
        
        #line 92 "..\..\empleado.xaml"
        internal Telerik.Windows.Controls.RadDatePicker dtFechaInicioVac;
        
        #line default
        #line hidden
        
        
        #line 93 "..\..\empleado.xaml"
        internal System.Windows.Controls.Label lbFechaFinalVac;
        
        #line default
        #line hidden
        
        
        #line 94 "..\..\empleado.xaml"
        internal Telerik.Windows.Controls.RadDatePicker dtFechaFinVac;
        
        #line default
        #line hidden
        
        
        #line 95 "..\..\empleado.xaml"
        internal System.Windows.Controls.Button btnAddVacaciones;
        
        #line default
        #line hidden
        
        
        #line 97 "..\..\empleado.xaml"
        internal System.Windows.Controls.Label txbAniovac;
        
        #line default
        #line hidden
        
        
        #line 99 "..\..\empleado.xaml"
        internal System.Windows.Controls.Image fotoDos;
        
        #line default
        #line hidden
        
        
        #line 100 "..\..\empleado.xaml"
        internal System.Windows.Controls.Button btnCambiarModo;
        
        #line default
        #line hidden
        
        
        #line 102 "..\..\empleado.xaml"
        internal System.Windows.Controls.ListView lsvLineasVacaciones;
        
        #line default
        #line hidden
        
        
        #line 104 "..\..\empleado.xaml"
        internal System.Windows.Controls.GridViewColumn gvcDiasVacaciones;
        
        #line default
        #line hidden
        
        
        #line 111 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.ToolBarButton btnPrev;
        
        #line default
        #line hidden
        
        
        #line 112 "..\..\empleado.xaml"
        internal Pridabex.Windows.Controls.ToolBarButton btnNext;
        
        #line default
        #line hidden
        
        
        #line 226 "..\..\empleado.xaml"
        internal System.Windows.Controls.Grid grdControlFoto2;
        
        #line default
        #line hidden
        
        
        #line 227 "..\..\empleado.xaml"
        internal System.Windows.Controls.Grid grdMarcoFoto2;
        
        #line default
        #line hidden
        
        
        #line 228 "..\..\empleado.xaml"
        internal System.Windows.Controls.Border border2;
        
        #line default
        #line hidden
        
        
        #line 230 "..\..\empleado.xaml"
        internal System.Windows.Controls.Image imgCurrent2;
        
        #line default
        #line hidden
        
        
        #line 232 "..\..\empleado.xaml"
        internal System.Windows.Controls.Label lbNombreApellido;
        
        #line default
        #line hidden
        
        
        #line 234 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbSaldoLabel2;
        
        #line default
        #line hidden
        
        
        #line 235 "..\..\empleado.xaml"
        internal System.Windows.Controls.Label txtSaldo2;
        
        #line default
        #line hidden
        
        
        #line 237 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbTlfnFijo;
        
        #line default
        #line hidden
        
        
        #line 238 "..\..\empleado.xaml"
        internal System.Windows.Controls.Label txtTlfnFijo;
        
        #line default
        #line hidden
        
        
        #line 240 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbTlfnMovil;
        
        #line default
        #line hidden
        
        
        #line 241 "..\..\empleado.xaml"
        internal System.Windows.Controls.Label txtTlfnMovil;
        
        #line default
        #line hidden
        
        
        #line 243 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbSexo;
        
        #line default
        #line hidden
        
        
        #line 244 "..\..\empleado.xaml"
        internal System.Windows.Controls.Label txtSexo;
        
        #line default
        #line hidden
        
        
        #line 246 "..\..\empleado.xaml"
        internal System.Windows.Controls.TextBlock lbPerfil2;
        
        #line default
        #line hidden
        
        
        #line 247 "..\..\empleado.xaml"
        internal System.Windows.Controls.Label txtPerfil2;
        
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
            System.Uri resourceLocater = new System.Uri("/Pridabex.Windows;component/empleado.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\empleado.xaml"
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
            this.UserControl = ((Pridabex.Windows.Empleado)(target));
            return;
            case 2:
            this.tcControl = ((System.Windows.Controls.TabControl)(target));
            return;
            case 3:
            this.tabGeneral = ((System.Windows.Controls.TabItem)(target));
            return;
            case 4:
            this.grdGeneral = ((System.Windows.Controls.Grid)(target));
            return;
            case 5:
            this.lbNombre = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 6:
            this.txtNombre = ((System.Windows.Controls.TextBox)(target));
            return;
            case 7:
            this.lbApellidos = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 8:
            this.txtApellidos = ((System.Windows.Controls.TextBox)(target));
            return;
            case 9:
            this.lbTelFijo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 10:
            this.txtTelFijo = ((System.Windows.Controls.TextBox)(target));
            return;
            case 11:
            this.lbTelMovil = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 12:
            this.txtTelMovil = ((System.Windows.Controls.TextBox)(target));
            return;
            case 13:
            this.lbEmail = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 14:
            this.txtEmail = ((System.Windows.Controls.TextBox)(target));
            return;
            case 15:
            this.lbDomicilio = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 16:
            this.txtDomicilio = ((System.Windows.Controls.TextBox)(target));
            return;
            case 17:
            this.lbPoblacion = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 18:
            this.txtPoblacion = ((System.Windows.Controls.TextBox)(target));
            return;
            case 19:
            this.lbCodPostal = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 20:
            this.txtCodPostal = ((Pridabex.Windows.Controls.TextBoxOnlyNumeric)(target));
            return;
            case 21:
            this.lbProvincia = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 22:
            this.txtProvincia = ((System.Windows.Controls.TextBox)(target));
            return;
            case 23:
            this.lbNIF = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 24:
            this.txtNIF = ((System.Windows.Controls.TextBox)(target));
            return;
            case 25:
            this.lbFechaNacimiento = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 26:
            this.dtFechaNacimiento = ((Telerik.Windows.Controls.RadDatePicker)(target));
            return;
            case 27:
            this.lbCodigo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 28:
            this.txtCodigo = ((Pridabex.Windows.Controls.TextBoxOnlyNumeric)(target));
            return;
            case 29:
            this.lbPerfil = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 30:
            this.cmbCategoria = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 31:
            this.cbColor = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 32:
            this.lblSelectColor = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 33:
            this.colorName = ((Pridabex.Windows.Controls.CustomColorPicker)(target));
            return;
            case 34:
            this.grdControlFoto = ((System.Windows.Controls.Grid)(target));
            return;
            case 35:
            this.phoFoto = ((Pridabex.Windows.Controls.Photo)(target));
            return;
            case 36:
            this.gbSexo = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 37:
            this.rbtHombre = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 38:
            this.rbtMujer = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 39:
            this.cbActivo = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 40:
            this.lbSaldoLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 41:
            this.txtSaldo = ((System.Windows.Controls.Label)(target));
            return;
            case 42:
            this.tabComisiones = ((System.Windows.Controls.TabItem)(target));
            return;
            case 43:
            this.gbProductos = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 44:
            this.lbPorcProdPelu = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 45:
            this.txtPorcProdPelu = ((Pridabex.Windows.Controls.NumericUpDown)(target));
            return;
            case 46:
            this.lbPorcProdEst = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 47:
            this.txtPorcProdEst = ((Pridabex.Windows.Controls.NumericUpDown)(target));
            return;
            case 48:
            this.lbPorcProd = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 49:
            this.txtPorcProd = ((Pridabex.Windows.Controls.NumericUpDown)(target));
            return;
            case 50:
            this.gbServicios = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 51:
            this.lbPorcServEst = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 52:
            this.txtPorcServEst = ((Pridabex.Windows.Controls.NumericUpDown)(target));
            return;
            case 53:
            this.lbPorcServPelu = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 54:
            this.txtPorcServPelu = ((Pridabex.Windows.Controls.NumericUpDown)(target));
            return;
            case 55:
            this.lbPorcServ = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 56:
            this.txtPorcServ = ((Pridabex.Windows.Controls.NumericUpDown)(target));
            return;
            case 57:
            this.tabHistorial = ((System.Windows.Controls.TabItem)(target));
            return;
            case 58:
            this.iniMessage = ((System.Windows.Controls.Grid)(target));
            return;
            case 59:
            this.tabVacaciones = ((System.Windows.Controls.TabItem)(target));
            return;
            case 60:
            this.grdVacaciones = ((System.Windows.Controls.Grid)(target));
            return;
            case 61:
            this.lbFechaInicialVac = ((System.Windows.Controls.Label)(target));
            return;
            case 62:
            this.dtFechaInicioVac = ((Telerik.Windows.Controls.RadDatePicker)(target));
            return;
            case 63:
            this.lbFechaFinalVac = ((System.Windows.Controls.Label)(target));
            return;
            case 64:
            this.dtFechaFinVac = ((Telerik.Windows.Controls.RadDatePicker)(target));
            return;
            case 65:
            this.btnAddVacaciones = ((System.Windows.Controls.Button)(target));
            return;
            case 66:
            this.txbAniovac = ((System.Windows.Controls.Label)(target));
            return;
            case 67:
            this.fotoDos = ((System.Windows.Controls.Image)(target));
            return;
            case 68:
            this.btnCambiarModo = ((System.Windows.Controls.Button)(target));
            return;
            case 69:
            this.lsvLineasVacaciones = ((System.Windows.Controls.ListView)(target));
            return;
            case 70:
            this.gvcDiasVacaciones = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 71:
            this.btnPrev = ((Pridabex.Windows.Controls.ToolBarButton)(target));
            return;
            case 72:
            this.btnNext = ((Pridabex.Windows.Controls.ToolBarButton)(target));
            return;
            case 73:
            this.grdControlFoto2 = ((System.Windows.Controls.Grid)(target));
            return;
            case 74:
            this.grdMarcoFoto2 = ((System.Windows.Controls.Grid)(target));
            return;
            case 75:
            this.border2 = ((System.Windows.Controls.Border)(target));
            return;
            case 76:
            this.imgCurrent2 = ((System.Windows.Controls.Image)(target));
            return;
            case 77:
            this.lbNombreApellido = ((System.Windows.Controls.Label)(target));
            return;
            case 78:
            this.lbSaldoLabel2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 79:
            this.txtSaldo2 = ((System.Windows.Controls.Label)(target));
            return;
            case 80:
            this.lbTlfnFijo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 81:
            this.txtTlfnFijo = ((System.Windows.Controls.Label)(target));
            return;
            case 82:
            this.lbTlfnMovil = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 83:
            this.txtTlfnMovil = ((System.Windows.Controls.Label)(target));
            return;
            case 84:
            this.lbSexo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 85:
            this.txtSexo = ((System.Windows.Controls.Label)(target));
            return;
            case 86:
            this.lbPerfil2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 87:
            this.txtPerfil2 = ((System.Windows.Controls.Label)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
