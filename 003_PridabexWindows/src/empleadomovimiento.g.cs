#pragma warning disable 1591

namespace Pridabex.Windows {
    
    
    /// <summary>
    /// EmpleadoMovimiento
    /// </summary>
    public partial class EmpleadoMovimiento : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 4 "..\..\empleadomovimiento.xaml"
        internal System.Windows.Controls.Grid LayoutRoot;
        
        #line default
        #line hidden
        
        
        #line 5 "..\..\empleadomovimiento.xaml"
        internal System.Windows.Controls.Label lblImporte;
        
        #line default
        #line hidden
        
        
        #line 6 "..\..\empleadomovimiento.xaml"
        internal Pridabex.Windows.Controls.TextBoxDecimal txtImporte;
        
        #line default
        #line hidden
        
        
        #line 7 "..\..\empleadomovimiento.xaml"
        internal Pridabex.Windows.Controls.TecladoNumerico tecNumeros;
        
        #line default
        #line hidden
        
        
        #line 8 "..\..\empleadomovimiento.xaml"
        internal System.Windows.Controls.Label lblConcepto;
        
        #line default
        #line hidden
        
        
        #line 9 "..\..\empleadomovimiento.xaml"
        internal System.Windows.Controls.TextBox txtConcepto;
        
        #line default
        #line hidden
        
        
        #line 10 "..\..\empleadomovimiento.xaml"
        internal System.Windows.Controls.Button btnPago;
        
        #line default
        #line hidden
        
        
        #line 15 "..\..\empleadomovimiento.xaml"
        internal System.Windows.Controls.Button btnPagoCaja;
        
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
            System.Uri resourceLocater = new System.Uri("/Pridabex.Windows;component/empleadomovimiento.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\empleadomovimiento.xaml"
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
            this.LayoutRoot = ((System.Windows.Controls.Grid)(target));
            return;
            case 2:
            this.lblImporte = ((System.Windows.Controls.Label)(target));
            return;
            case 3:
            this.txtImporte = ((Pridabex.Windows.Controls.TextBoxDecimal)(target));
            return;
            case 4:
            this.tecNumeros = ((Pridabex.Windows.Controls.TecladoNumerico)(target));
            return;
            case 5:
            this.lblConcepto = ((System.Windows.Controls.Label)(target));
            return;
            case 6:
            this.txtConcepto = ((System.Windows.Controls.TextBox)(target));
            return;
            case 7:
            this.btnPago = ((System.Windows.Controls.Button)(target));
            
            #line 10 "..\..\empleadomovimiento.xaml"
            this.btnPago.Click += new System.Windows.RoutedEventHandler(this.BtnPagoClick);
            
            #line default
            #line hidden
            return;
            case 8:
            this.btnPagoCaja = ((System.Windows.Controls.Button)(target));
            
            #line 15 "..\..\empleadomovimiento.xaml"
            this.btnPagoCaja.Click += new System.Windows.RoutedEventHandler(this.BtnPagoCajaClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
