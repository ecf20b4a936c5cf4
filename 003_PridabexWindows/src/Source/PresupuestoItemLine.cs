/*
 * Represents one budget (presupuesto) line holding exactly one of a product, service or bono,
 * either newly built from a catalog item or wrapped around a stored PresupuestoLineaRow. New lines
 * copy the item's Pvp, its tax percent (IVA plus RE) and its starting discount, and stay unsaved
 * with ID 0 until Save inserts them. Each setter normalizes the value and ignores an unchanged
 * one. It persists the single column once the line is saved, then calls NotifySubTotalesChanged.
 * That recomputes TotalLinea and TotalImpuesto, stores them on the row (and in the database when
 * saved) and calls Presupuesto.UpdateTotales.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows.Source
{
    internal class PresupuestoItemLine : ViewModelBase
    {
        private readonly PresupuestoLineaRow _presupuestoLinea;
        private BonoRow _bono;
        private ProductoRow _product;
        private ServicioRow _service;

        /// <summary>
        /// The item constructors run the private constructor first, so the row exists before
        /// AssignProduct, AssignService or AssignBono fill it.
        /// </summary>
        public PresupuestoItemLine(PresupuestoItem presupuesto, ProductoRow product, int cantidad)
            : this(presupuesto, cantidad)
        {
            AssignProduct(product);
        }

        public PresupuestoItemLine(PresupuestoItem presupuesto, ServicioRow service, int cantidad)
            : this(presupuesto, cantidad)
        {
            AssignService(service);
        }

        public PresupuestoItemLine(PresupuestoItem presupuesto, BonoRow bono, int cantidad)
            : this(presupuesto, cantidad)
        {
            AssignBono(bono);
        }

        public PresupuestoItemLine(PresupuestoItem presupuesto, PresupuestoLineaRow presupuestoLinea)
        {
            Presupuesto = presupuesto;
            _presupuestoLinea = presupuestoLinea;
            // A stored row may carry more than one item ID; each present ID is loaded. Nombre and
            // ItemID then prefer product, then service, then bono.
            if (presupuestoLinea.ProductoID.HasValue)
            {
                _product = Service.Catalogo.GetProducto(new ProductoRowKey{ ProductoID = presupuestoLinea.ProductoID.Value });
            }

            if (presupuestoLinea.ServicioID.HasValue)
            {
                _service = Service.Catalogo.GetServicio(new ServicioRowKey{ ServicioID = presupuestoLinea.ServicioID.Value });
            }

            if (presupuestoLinea.BonoID.HasValue)
            {
                _bono = Service.Catalogo.GetBono(new BonoRowKey{ BonoID = presupuestoLinea.BonoID.Value });
            }
        }

        private PresupuestoItemLine(PresupuestoItem presupuesto, int cantidad)
        {
            Presupuesto = presupuesto;
            _presupuestoLinea = new PresupuestoLineaRow();
            // Copies the budget's ID at construction time. Save copies it again just before
            // inserting.
            _presupuestoLinea.PresupuestoID = presupuesto.PresupuestoID;
            _presupuestoLinea.Cantidad = cantidad;
        }

        public PresupuestoItem Presupuesto { get; private set; }

        public string Nombre { 
            get
            {
                if (_product != null)
                {
                    return _product.Nombre;
                }

                if (_service != null)
                {
                    return _service.Nombre;
                }

                if (_bono != null)
                {
                    return _bono.Nombre;
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// The ID comes from whichever item is held, so callers need the item kind to tell what it
        /// refers to. It is 0 when none is held.
        /// </summary>
        public long ItemID
        {
            get
            {
                if (_product != null)
                {
                    return _product.ProductoID;
                }

                if (_service != null)
                {
                    return _service.ServicioID;
                }

                if (_bono != null)
                {
                    return _bono.BonoID;
                }

                return 0;
            }
        }
        public int Cantidad
        {
            get
            {
                return _presupuestoLinea.Cantidad;
            }
            set
            {
                if (value == _presupuestoLinea.Cantidad)
                {
                    return;
                }

                _presupuestoLinea.Cantidad = value;

                if (_presupuestoLinea.PresupuestoLineaID > 0) {
                    Service.Common.Update("PresupuestoLinea", "Cantidad", value, "PresupuestoLineaID",
                        _presupuestoLinea.PresupuestoLineaID);
                }
                
                OnPropertyChanged("Cantidad");
                NotifySubTotalesChanged();
            }
        }

        public int Bonificacion
        {
            get
            {
                return _presupuestoLinea.Bonificacion;
            }
            set
            {
                if (value == _presupuestoLinea.Bonificacion)
                {
                    return;
                }

                _presupuestoLinea.Bonificacion = value;

                if (_presupuestoLinea.PresupuestoLineaID > 0)
                {
                    Service.Common.Update("PresupuestoLinea", "Bonificacion", value, "PresupuestoLineaID",
                        _presupuestoLinea.PresupuestoLineaID);
                }

                OnPropertyChanged("Bonificacion");
                NotifySubTotalesChanged();
            }
        }
        
        public decimal Pvp
        {
            get
            {
                return _presupuestoLinea.Pvp;
            }
            set
            {
                // Rounded to cents before the comparison, with banker's rounding: 10.005 becomes
                // 10.00 and 10.015 becomes 10.02.
                value = decimal.Round(value, 2, System.MidpointRounding.ToEven);
                if (_presupuestoLinea.Pvp == value)
                {
                    return;
                }

                _presupuestoLinea.Pvp = value;

                if (_presupuestoLinea.PresupuestoLineaID > 0)
                {
                    Service.Common.Update("PresupuestoLinea", "Pvp", value, "PresupuestoLineaID",
                        _presupuestoLinea.PresupuestoLineaID);
                }
                
                OnPropertyChanged("Pvp");
                NotifySubTotalesChanged();
            }
        }
        
        public double Descuento
        {
            get
            {
                return _presupuestoLinea.Descuento;
            }
            set
            {
                // Clamped to the range 0 to 100, so 120 is stored as 100 and -5 as 0, before the
                // unchanged check.
                if (value > 100)
                {
                    value = 100;
                }

                if (value < 0)
                {
                    value = 0;
                }

                if (_presupuestoLinea.Descuento == value)
                {
                    return;
                }

                _presupuestoLinea.Descuento = value;

                if (_presupuestoLinea.PresupuestoLineaID > 0)
                {
                    Service.Common.Update("PresupuestoLinea", "Descuento", value, "PresupuestoLineaID",
                        _presupuestoLinea.PresupuestoLineaID);
                }

                OnPropertyChanged("Descuento");
                NotifySubTotalesChanged();
            }
        }

        public double PorcImpuesto { get { return _presupuestoLinea.PorcImpuesto; } }

        public decimal TotalLinea
        {
            get
            {
                // The discount is applied to the unit price and rounded per unit; bonus units are
                // then left out. Example: Cantidad 5, Bonificacion 1, Pvp 12.99, Descuento 15
                // gives 12.99 × 0.85 = 11.0415, rounded to 11.04, times 4 = 44.16.
                return (Cantidad - Bonificacion) *
                       decimal.Round(Pvp * (decimal.One - ((decimal) Descuento/100)), 2, System.MidpointRounding.ToEven);
            }
        }

        public decimal TotalImpuesto
        {
            get
            {
                // Takes the tax share out of an amount that already includes it: 44.16 × 21 / 121
                // = 7.664, rounded to 7.66. A PorcImpuesto of 0 gives 0.
                return decimal.Round(TotalLinea*(decimal) PorcImpuesto/(((decimal) PorcImpuesto) + 100), 2, System.MidpointRounding.ToEven);
            }
        }

        public int PresupuestoLineaID { get { return _presupuestoLinea.PresupuestoLineaID; } }

        public void Save()
        {
            // Totals are refreshed before the insert so the stored row matches the current
            // quantity, price and discount. Calling Save on a line that is already saved inserts
            // it again.
            _presupuestoLinea.PresupuestoID = Presupuesto.PresupuestoID;
            _presupuestoLinea.TotalLinea = TotalLinea;
            _presupuestoLinea.TotalImpuesto = TotalImpuesto;
            
            PresupuestoLineaRowKey resultKey;
            Service.Venta.AddPresupuestoLinea(_presupuestoLinea, out resultKey);
            // Once set, the setters and NotifySubTotalesChanged write their changes straight to
            // this row.
            _presupuestoLinea.PresupuestoLineaID = resultKey.PresupuestoLineaID;
        }

        private void AssignProduct(ProductoRow product)
        {
            // The other item references are cleared so Nombre and ItemID resolve to this product.
            _service = null;
            _bono = null;
            _product = product;
            _presupuestoLinea.ProductoID = product.ProductoID;
            _presupuestoLinea.Pvp = product.Pvp;
            InitTaxes(product.ImpuestoVentaID);
            // Presupuesto.Cliente must be set, because its product discount is read here.
            InitDiscount(product.PorcDescuento, Presupuesto.Cliente.PorcDescuentoProducto);
        }

        private void AssignService(ServicioRow service)
        {
            _product = null;
            _bono = null;
            _service = service;
            _presupuestoLinea.ServicioID = service.ServicioID;
            _presupuestoLinea.Pvp = service.Pvp;
            InitTaxes(service.ImpuestoID);
            InitDiscount(service.PorcDescuento, Presupuesto.Cliente.PorcDescuentoServicio);
        }

        /// <summary>
        /// A bono line gets no InitDiscount call, so its Descuento stays at the row's initial
        /// value.
        /// </summary>
        private void AssignBono(BonoRow bono)
        {
            _product = null;
            _service = null;
            _bono = bono;
            _presupuestoLinea.BonoID = bono.BonoID;
            _presupuestoLinea.Pvp = bono.Pvp;
            InitTaxes(bono.ImpuestoID);
        }

        private void InitDiscount(double? itemDiscount, double? clientDiscount ) 
        {
            double discount = 0;
            if(itemDiscount.HasValue)
            {
                discount += itemDiscount.Value;
            }

            if(clientDiscount.HasValue) 
            {
                discount += clientDiscount.Value;
            }

            // Item and client discounts are added and capped at 100: 30 plus 80 gives 100, and two
            // missing values give 0.
            _presupuestoLinea.Descuento = discount > 100 ? 100 : discount;
        }

        private void InitTaxes(int taxID)
        {
            ImpuestoRow impuesto = Service.Sistema.GetImpuesto(new ImpuestoRowKey() { ImpuestoID = taxID });
            // The two percentages are added into one rate, for example 21 + 5.2 = 26.2, and used
            // as-is by TotalImpuesto.
            _presupuestoLinea.PorcImpuesto = impuesto.PorcIVA + impuesto.PorcRE;
        }

        private void NotifySubTotalesChanged()
        {
            // The row is updated first, so the values written below and any later Save match what
            // the grid shows.
            _presupuestoLinea.TotalLinea = TotalLinea;
            _presupuestoLinea.TotalImpuesto = TotalImpuesto;
            if (_presupuestoLinea.PresupuestoLineaID > 0)
            {
                Service.Common.Update("PresupuestoLinea", "TotalLinea", _presupuestoLinea.TotalLinea, "PresupuestoLineaID",
                    _presupuestoLinea.PresupuestoLineaID);
                Service.Common.Update("PresupuestoLinea", "TotalImpuesto", _presupuestoLinea.TotalImpuesto, "PresupuestoLineaID",
                    _presupuestoLinea.PresupuestoLineaID);
            }

            OnPropertyChanged("TotalLinea");
            OnPropertyChanged("TotalImpuesto");
            // Called after the line's own values are stored, so the budget sees up-to-date line
            // totals.
            Presupuesto.UpdateTotales();
        }
    }
}
