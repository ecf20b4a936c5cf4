/*
 * Holds one billing summary for a tax rate: the rate and its name, billing without and with IVA,
 * the IVA amount, discounts, and billing split into Peluqueria and Estetica and into Hombre and
 * Mujer, each with or without IVA. All values are doubles kept in public fields behind properties.
 * No member works out another, so totals, tax and splits agree only if the code that fills them
 * makes them agree. The file needs no using directives because it names only built-in types.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for FacturacionProduccion.
    /// </summary>
    public class FacturacionProduccion
    {
        #region Private properties
        #endregion

        #region public properties
        /// <summary>
        /// PorcImpuesto is a plain double, and nothing here shows whether 10 or 0.10 stands for a
        /// rate. Use the scale of the filling code before multiplying with it.
        /// </summary>
        public double _porcImpuesto;

        public double PorcImpuesto
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _porcImpuesto; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _porcImpuesto = value; }
        }

        public string _nombreImpuesto;

        public string NombreImpuesto
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombreImpuesto; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombreImpuesto = value; }
        }

        /// <summary>
        /// FacturacionSinIVA, IVA and FacturacionConIVA are stored separately, and the class does
        /// not enforce FacturacionSinIVA + IVA == FacturacionConIVA. With 100 and 10,
        /// FacturacionConIVA is 110 only if it was set to 110.
        /// </summary>
        public double _facturacionSinIVA;

        public double FacturacionSinIVA
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionSinIVA; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionSinIVA = value; }
        }

        public double _iva;

        public double IVA
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _iva; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _iva = value; }
        }

        /// <summary>
        /// Descuentos is a separate double, and nothing here shows whether the billing values
        /// include or exclude it.
        /// </summary>
        public double _descuentos;

        public double Descuentos
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _descuentos; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _descuentos = value; }
        }

        public double _facturacionPeluqueria;

        public double FacturacionPeluqueria
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionPeluqueria; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionPeluqueria = value; }
        }

        public double _facturacionEstetica;

        public double FacturacionEstetica
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionEstetica; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionEstetica = value; }
        }

        /// <summary>
        /// The Cuota fields sit beside the base and Total fields for each area. No code here links
        /// FacturacionPeluqueria, FacturacionPeluqueriaCuota and FacturacionPeluqueriaTotal, so
        /// update all three together when one changes.
        /// </summary>
        public double _facturacionPeluqueriaCuota;

        public double FacturacionPeluqueriaCuota
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionPeluqueriaCuota; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionPeluqueriaCuota = value; }
        }

        public double _facturacionEsteticaCuota;

        public double FacturacionEsteticaCuota
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionEsteticaCuota; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionEsteticaCuota = value; }
        }

        public double _facturacionPeluqueriaTotal;

        public double FacturacionPeluqueriaTotal
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionPeluqueriaTotal; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionPeluqueriaTotal = value; }
        }

        /// <summary>
        /// FacturacionEsteticaTotal follows the same unlinked pattern as the Peluqueria fields,
        /// beside FacturacionEstetica and FacturacionEsteticaCuota.
        /// </summary>
        public double _facturacionEsteticaTotal;

        public double FacturacionEsteticaTotal
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionEsteticaTotal; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionEsteticaTotal = value; }
        }

        public double _facturacionConIVA;

        public double FacturacionConIVA
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionConIVA; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionConIVA = value; }
        }

        /// <summary>
        /// The Hombre and Mujer fields give a second split of the same billing. The class does not
        /// require them to add up to FacturacionConIVA or FacturacionSinIVA.
        /// </summary>
        public double _facturacionHombreConIVA;

        public double FacturacionHombreConIVA
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionHombreConIVA; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionHombreConIVA = value; }
        }

        public double _facturacionMujerConIVA;

        public double FacturacionMujerConIVA
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionMujerConIVA; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionMujerConIVA = value; }
        }

        /// <summary>
        /// Doubles store money in binary floating point, so 0.1 + 0.2 is not exactly 0.3. Round
        /// before comparing billing totals for equality.
        /// </summary>
        public double _facturacionHombreSinIVA;

        public double FacturacionHombreSinIVA
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionHombreSinIVA; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionHombreSinIVA = value; }
        }

        public double _facturacionMujerSinIVA;

        public double FacturacionMujerSinIVA
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _facturacionMujerSinIVA; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _facturacionMujerSinIVA = value; }
        }

        #endregion
    }
}
