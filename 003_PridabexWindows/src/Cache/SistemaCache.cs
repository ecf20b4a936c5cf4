/*
 * Caches tax rows, rows from GetAllImpuestoOnlyIva and cash-movement concepts read from
 * Service.Sistema. Init must run before use: until then the fields are null, and only the Ingresos
 * and Retiros getters guard against that. The Invalidate methods refill the tax collections in
 * place from lists the caller supplies.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Cache
{
    static class SistemaCache
    {
        static ObservableCollection<ImpuestoRow> _impuestos;
        static ObservableCollection<ImpuestoRow> _impuestosOnlyIva;
        static List<CajaMovimientoConceptoRow> _movCajaConceptos;

        /// <summary>
        /// Loads all three sets synchronously, then invokes onFinish, when given, with a null
        /// sender.
        /// </summary>
        public static void Init(System.EventHandler onFinish)
        {
            _impuestos = new ObservableCollection<ImpuestoRow>(Service.Sistema.GetAllImpuesto());
            _impuestosOnlyIva = new ObservableCollection<ImpuestoRow>(Service.Sistema.GetAllImpuestoOnlyIva());
            _movCajaConceptos = Service.Sistema.GetAllCajaMovimientoConcepto();

            if (onFinish != null)
                onFinish(null, System.EventArgs.Empty);
        }

        public static ObservableCollection<ImpuestoRow> Impuestos
        {
            get
            {
                return _impuestos;
            }
        }

        public static ObservableCollection<ImpuestoRow> ImpuestosOnlyIVA
        {
            get
            {
                return _impuestosOnlyIva;
            }
        }

        public static List<CajaMovimientoConceptoRow> MovimientoCajaConceptos
        {
            get
            {
                return _movCajaConceptos;
            }
        }

        /// <summary>
        /// Returns a new filtered list on each read, holding concepts whose Ingreso is true.
        /// Changes to it don't reach the cache, and before Init an empty list comes back.
        /// </summary>
        public static List<CajaMovimientoConceptoRow> MovimientoCajaConceptosIngresos
        {
            get
            {
                if (_movCajaConceptos == null) return new List<CajaMovimientoConceptoRow>();

                return _movCajaConceptos.Where(item => item.Ingreso).ToList();
            }
        }

        /// <summary>
        /// Complement of the Ingresos list: concepts whose Ingreso is false, again returned as a
        /// fresh copy.
        /// </summary>
        public static List<CajaMovimientoConceptoRow> MovimientoCajaConceptosRetiros
        {
            get
            {
                if (_movCajaConceptos == null) return new List<CajaMovimientoConceptoRow>();

                return _movCajaConceptos.Where(item => !item.Ingreso).ToList();
            }
        }

        /// <summary>
        /// Returns the first concept with the given ID, or null when none matches. Requires Init to
        /// have run, since Where on a null list throws.
        /// </summary>
        public static CajaMovimientoConceptoRow GetCajaMovimientoConceptoById(int cajaMovimientoConceptoID)
        {
            return _movCajaConceptos.Where(cajaMovimientoConcepto => cajaMovimientoConcepto.CajaMovimientoConceptoID == cajaMovimientoConceptoID).Select(cajaMovimientoConcepto => cajaMovimientoConcepto).FirstOrDefault();
        }

        /// <summary>
        /// Contains compares with Equals, so a concept equal to one already held is not added a
        /// second time.
        /// </summary>
        public static void AddCajaMovimientoConcepto(CajaMovimientoConceptoRow cajaMovimientoConcepto)
        {
            if (!_movCajaConceptos.Contains(cajaMovimientoConcepto))
                _movCajaConceptos.Add(cajaMovimientoConcepto);
        }

        #region Invalidate

        public static void InvalidateImpuestos(ObservableCollection<ImpuestoRow> impuestos)
        {
            // An existing collection is cleared in place. A null one is replaced
            // with a new instance.
            if (_impuestos != null)
                _impuestos.Clear();
            else
                _impuestos = new ObservableCollection<ImpuestoRow>();

            // impuestos must be non-null. Its rows are copied one by one so the collection
            // returned by Impuestos stays the same instance and raises change events.
            foreach (var resultSearch in impuestos)
                _impuestos.Add(resultSearch);
        }

        public static void InvalidateImpuestosOnlyIva(ObservableCollection<ImpuestoRow> impuestos)
        {
            // Performs the same in-place refresh as InvalidateImpuestos, for the collection behind
            // ImpuestosOnlyIVA.
            if (_impuestosOnlyIva != null)
                _impuestosOnlyIva.Clear();
            else
                _impuestosOnlyIva = new ObservableCollection<ImpuestoRow>();

            foreach (var resultSearch in impuestos)
                _impuestosOnlyIva.Add(resultSearch);
        }

        #endregion
    }
}
