/*
 * Typed settings over two stores: the business-layer properties read each value through
 * Service.Sistema.GetParametro by its ParametroSistema id and write it back with
 * Service.Common.Update, while the other properties keep text in an in-memory dictionary that the
 * constructor loads from Parameters.xml and every Set writes back in full. Both paths convert
 * values to invariant-culture text with Format and back with Parse, falling back to the property's
 * default when the stored text is missing or empty. Each write raises PropertyChanged with the
 * property's name. Default hands out one shared instance, created and loaded on first use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using ixsaNex.Pridabex.Biz;
using BizParameters = ixsaNex.Pridabex.Biz.Parameters;

namespace Pridabex.Windows
{
    /// <summary>
    /// Program settings, saved as soon as they are set. The values the business layer also reads
    /// live in its ParametroSistema table, under the ids it reads them by; the others live in
    /// Parameters.xml beside the database. ControllerBack only lasts for this run.
    /// </summary>
    public sealed class Parameters : INotifyPropertyChanged
    {
        private static Parameters _default;
        /// <summary>
        /// Keys are property names, supplied by CallerMemberName; only the Parameters.xml group
        /// lives here, so database-backed values are fetched again on every read.
        /// </summary>
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no file the dictionary stays empty and every local property returns its default
        /// until it is first set; a name that appears twice keeps the later element's text.
        /// </summary>
        public Parameters()
        {
            if (File.Exists(FilePath))
            {
                foreach (XElement item in XElement.Load(FilePath).Elements("Parameter"))
                    _values[(string)item.Attribute("name")] = item.Value;
            }
        }

        /// <summary>
        /// Set creates this folder before saving, so the file may be absent on a first run.
        /// </summary>
        private static string FilePath
        {
            get { return Path.Combine(Consts.COMMON_DATABASE_APP_DATA, "Parameters.xml"); }
        }

        /// <summary>
        /// Instances built with new keep their own dictionary, and each of their Sets writes that
        /// instance's whole dictionary to the file.
        /// </summary>
        public static Parameters Default
        {
            get { return _default ?? (_default = new Parameters()); }
        }

        public Type ControllerBack { get; set; }

        #region Business layer (ParametroSistema)

        /// <summary>
        /// Storage here is chosen by the id alone (a literal or a BizParameters value, cast back to
        /// BizParameters on read); the property name only names the PropertyChanged event, so
        /// renaming a property keeps its data while changing an id moves it to another row.
        /// </summary>
        public string PathBackup { get { return GetDb(4, string.Empty); } set { SetDb(4, value); } }
        public string License { get { return GetDb(5, string.Empty); } set { SetDb(5, value); } }
        public bool TarifasActivas { get { return GetDb(15, false); } set { SetDb(15, value); } }
        public int TarifaPorDefecto { get { return GetDb(16, 0); } set { SetDb(16, value); } }
        public bool EnviarSmsCierre { get { return GetDb(35, false); } set { SetDb(35, value); } }
        public bool ForecastBackup { get { return GetDb(62, false); } set { SetDb(62, value); } }
        public string SerieTicket { get { return GetDb(64, string.Empty); } set { SetDb(64, value); } }
        public string SerieTicketRectificativo { get { return GetDb(65, string.Empty); } set { SetDb(65, value); } }
        public int CaducidadPuntosCliente { get { return GetDb(73, 0); } set { SetDb(73, value); } }
        public bool EnviarEmailCierre { get { return GetDb(95, false); } set { SetDb(95, value); } }
        public string SeriePresupuesto { get { return GetDb((int)BizParameters.SeriePresupuesto, string.Empty); } set { SetDb((int)BizParameters.SeriePresupuesto, value); } }
        public string SerieFactura { get { return GetDb((int)BizParameters.SerieFactura, string.Empty); } set { SetDb((int)BizParameters.SerieFactura, value); } }
        public string UserMail { get { return GetDb((int)BizParameters.UserMail, string.Empty); } set { SetDb((int)BizParameters.UserMail, value); } }
        public bool ComisionarIva { get { return GetDb((int)BizParameters.ComisionarIva, false); } set { SetDb((int)BizParameters.ComisionarIva, value); } }
        public bool ComisionarDescInviPagopuntos { get { return GetDb((int)BizParameters.ComisionarDescInviPagopuntos, false); } set { SetDb((int)BizParameters.ComisionarDescInviPagopuntos, value); } }
        public double FactorConversion { get { return GetDb((int)BizParameters.FactorConversion, 0d); } set { SetDb((int)BizParameters.FactorConversion, value); } }
        public double ConversionMonedas { get { return GetDb((int)BizParameters.ConversionMonedas, 0d); } set { SetDb((int)BizParameters.ConversionMonedas, value); } }
        public double ConversionPuntosProdPelu { get { return GetDb((int)BizParameters.ConversionPuntosProdPelu, 0d); } set { SetDb((int)BizParameters.ConversionPuntosProdPelu, value); } }
        public double ConversionPuntosProdEstet { get { return GetDb((int)BizParameters.ConversionPuntosProdEstet, 0d); } set { SetDb((int)BizParameters.ConversionPuntosProdEstet, value); } }
        public double ConversionPuntosServPelu { get { return GetDb((int)BizParameters.ConversionPuntosServPelu, 0d); } set { SetDb((int)BizParameters.ConversionPuntosServPelu, value); } }
        public double ConversionPuntosServEstet { get { return GetDb((int)BizParameters.ConversionPuntosServEstet, 0d); } set { SetDb((int)BizParameters.ConversionPuntosServEstet, value); } }
        public double ConversionPuntosBonoPelu { get { return GetDb((int)BizParameters.ConversionPuntosBonoPelu, 0d); } set { SetDb((int)BizParameters.ConversionPuntosBonoPelu, value); } }
        public double ConversionPuntosBonoEstet { get { return GetDb((int)BizParameters.ConversionPuntosBonoEstet, 0d); } set { SetDb((int)BizParameters.ConversionPuntosBonoEstet, value); } }
        public bool PuntosPermiteDecimales { get { return GetDb((int)BizParameters.PuntosPermiteDecimales, false); } set { SetDb((int)BizParameters.PuntosPermiteDecimales, value); } }
        /// <summary>
        /// A missing or empty value reads as Guid.Empty; any other text goes through new Guid.
        /// </summary>
        public Guid DeviceID { get { return GetDb((int)BizParameters.DeviceId, Guid.Empty); } set { SetDb((int)BizParameters.DeviceId, value); } }

        #endregion

        #region This computer (Parameters.xml)

        /// <summary>
        /// These are stored under the property's own name, so renaming one leaves its saved value
        /// behind and it reads back as its default.
        /// </summary>
        public string SegundaMoneda { get { return Get(string.Empty); } set { Set(value); } }
        public string UserMail2 { get { return Get(string.Empty); } set { Set(value); } }
        /// <summary>
        /// TimeSpans are saved in invariant form such as "09:00:00" and parsed back with
        /// TimeSpan.Parse; unset, the day runs 9:00 to 21:00 in 15-minute slots.
        /// </summary>
        public TimeSpan HoraInicio { get { return Get(new TimeSpan(9, 0, 0)); } set { Set(value); } }
        public TimeSpan HoraFin { get { return Get(new TimeSpan(21, 0, 0)); } set { Set(value); } }
        public TimeSpan MinTimeSlot { get { return Get(new TimeSpan(0, 15, 0)); } set { Set(value); } }
        public string EmpleadoVentas { get { return Get(string.Empty); } set { Set(value); } }
        public string ConexionCajon { get { return Get(string.Empty); } set { Set(value); } }
        public string TextoAbrirCajon { get { return Get(string.Empty); } set { Set(value); } }
        public bool Sexo { get { return Get(false); } set { Set(value); } }
        public bool Producto { get { return Get(false); } set { Set(value); } }
        public int Departamento { get { return Get(1); } set { Set(value); } }
        public int RegionImpuesto { get { return Get(1); } set { Set(value); } }
        public string ImpresoraTickets { get { return Get(string.Empty); } set { Set(value); } }
        public string ImpresoraGeneral { get { return Get(string.Empty); } set { Set(value); } }
        public string ImpresoraTecnica { get { return Get(string.Empty); } set { Set(value); } }
        public string ImpresoraCierre { get { return Get(string.Empty); } set { Set(value); } }
        public int AnchoTicket { get { return Get(0); } set { Set(value); } }
        public string TextoTicket { get { return Get(string.Empty); } set { Set(value); } }
        public string DefinicionDocumentoVenta { get { return Get("Ticket"); } set { Set(value); } }
        public string TextoEmail { get { return Get(string.Empty); } set { Set(value); } }
        public bool IsTextoEmail { get { return Get(false); } set { Set(value); } }
        public string TextoSMS { get { return Get(string.Empty); } set { Set(value); } }
        public bool ActivarSsl { get { return Get(false); } set { Set(value); } }
        public string PathExport { get { return Get(string.Empty); } set { Set(value); } }
        public string Color { get { return Get(string.Empty); } set { Set(value); } }
        public bool TecladoVirtual { get { return Get(false); } set { Set(value); } }
        public bool MostrarStock { get { return Get(false); } set { Set(value); } }
        public bool MostrarPrecios { get { return Get(false); } set { Set(value); } }
        public bool FacturacionActivada { get { return Get(false); } set { Set(value); } }
        public bool RegistrarEntradaYSalida { get { return Get(false); } set { Set(value); } }
        public bool ActivarEmpleado { get { return Get(false); } set { Set(value); } }
        public bool ActivarPasswordVentas { get { return Get(false); } set { Set(value); } }
        public bool ActivarEmpleadoCajonVentas { get { return Get(false); } set { Set(value); } }
        public bool ActivarPasswordCajonVentas { get { return Get(false); } set { Set(value); } }
        public bool EmpleadoConsumo { get { return Get(false); } set { Set(value); } }
        public bool VerPestanaVentasCaja { get { return Get(false); } set { Set(value); } }
        public bool SeguridadEmpleadoDescuento { get { return Get(false); } set { Set(value); } }
        public bool SeguridadEmpleadoCajaDescuento { get { return Get(false); } set { Set(value); } }
        public bool SeguridadEmpleadoModificarTicket { get { return Get(false); } set { Set(value); } }
        public bool SeguridadClienteHistorial { get { return Get(false); } set { Set(value); } }
        public bool SeguridadEnviarSms { get { return Get(false); } set { Set(value); } }

        #endregion

        /// <summary>
        /// Looks up the stored text by the calling property's name; a missing key or empty text
        /// yields defaultValue, e.g. an unset Departamento gives 1.
        /// </summary>
        private T Get<T>(T defaultValue, [CallerMemberName] string name = null)
        {
            string text;
            return _values.TryGetValue(name, out text) ? Parse(text, defaultValue) : defaultValue;
        }

        /// <summary>
        /// Updates memory first, then rewrites the file as Parameters/Parameter elements with a
        /// name attribute, and raises the event last, so if saving throws, the in-memory value has
        /// already changed but no event fires.
        /// </summary>
        private void Set<T>(T value, [CallerMemberName] string name = null)
        {
            _values[name] = Format(value);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            new XElement("Parameters", _values.Select(v => new XElement("Parameter", new XAttribute("name", v.Key), v.Value))).Save(FilePath);
            OnPropertyChanged(name);
        }

        /// <summary>
        /// Static and uncached: every getter call asks the business layer again, reading the value
        /// as text and converting it here.
        /// </summary>
        private static T GetDb<T>(int parametroSistemaID, T defaultValue)
        {
            return Parse(Service.Sistema.GetParametro<string>((BizParameters)parametroSistemaID), defaultValue);
        }

        /// <summary>
        /// Writes the formatted text into the valor column of the ParametroSistema row whose
        /// parametroSistemaID matches, then notifies under the property's name.
        /// </summary>
        private void SetDb<T>(int parametroSistemaID, T value, [CallerMemberName] string name = null)
        {
            Service.Common.Update("ParametroSistema", "valor", Format(value), "parametroSistemaID", parametroSistemaID);
            OnPropertyChanged(name);
        }

        /// <summary>
        /// Booleans are stored as "1" and "0", the form the business layer tests for; "True" is
        /// read as true too.
        /// </summary>
        private static string Format(object value)
        {
            // The bool test must come before Convert.ToString, which would otherwise give "True"
            // or "False"; e.g. true is stored as "1".
            if (value is bool)
                return (bool)value ? "1" : "0";
            // Invariant culture keeps 0.5 as "0.5" whatever the user's culture; a null string is
            // stored as empty text, which reads back as the default.
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        private static T Parse<T>(string text, T defaultValue)
        {
            // This is what makes missing rows, absent entries and emptied values all fall back to
            // the property's default.
            if (string.IsNullOrEmpty(text))
                return defaultValue;
            object value;
            // Only "1" or "true" in any casing count as true; "0", "yes" or any other text read as
            // false.
            if (typeof(T) == typeof(bool))
                value = text == "1" || string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase);
            else if (typeof(T) == typeof(TimeSpan))
                value = TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            else if (typeof(T) == typeof(Guid))
                value = new Guid(text);
            else
                value = Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            // Each branch produces a value of type T, so this cast holds; text that
            // Convert.ChangeType, TimeSpan.Parse or new Guid cannot read throws out of the
            // property getter.
            return (T)value;
        }

        private void OnPropertyChanged(string name)
        {
            // With no subscribers the event is simply not raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
