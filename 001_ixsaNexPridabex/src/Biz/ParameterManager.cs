/*
 * Reads ParametroSistema rows by their Parameters id and converts the stored text to the type the
 * caller asks for. A row that does not exist yet, or an empty value, gives default(T): rows such as
 * DeviceId or ReceiptSyncAt are only created by their first write (ParametroSistemaCustomize).
 * With useCache the text is kept in memory until ClearParametro, which ParametroSistemaCustomize
 * calls after every write to the table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ixsaNex.Pridabex.Biz
{
    public static class ParameterManager
    {
        private static readonly Dictionary<Parameters, string> _cache = new Dictionary<Parameters, string>();

        public static T GetParametro<T>(Parameters parametro, bool useCache = false)
        {
            string valor;
            lock (_cache)
            {
                if (!useCache || !_cache.TryGetValue(parametro, out valor))
                {
                    valor = ReadValor(parametro);
                    if (useCache)
                        _cache[parametro] = valor;
                }
            }
            return Convert<T>(valor);
        }

        public static void ClearParametro(Parameters parametro)
        {
            lock (_cache)
            {
                _cache.Remove(parametro);
            }
        }

        private static string ReadValor(Parameters parametro)
        {
            try
            {
                return new SistemaService().GetParametroSistema((int)parametro).Valor;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static T Convert<T>(string valor)
        {
            if (string.IsNullOrEmpty(valor))
                return default(T);

            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            object result;
            if (type == typeof(bool))
                result = valor == "1" || valor.Equals("True", StringComparison.OrdinalIgnoreCase);
            else if (type.IsEnum)
                result = Enum.ToObject(type, System.Convert.ToInt32(valor, CultureInfo.InvariantCulture));
            else if (type == typeof(Guid))
                result = new Guid(valor);
            else if (type == typeof(DateTime))
            {
                DateTime fecha;
                if (!DateTime.TryParse(valor, CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha))
                    fecha = DateTime.Parse(valor, CultureInfo.CurrentCulture);
                result = fecha;
            }
            else
                result = System.Convert.ChangeType(valor, type, CultureInfo.InvariantCulture);
            return (T)result;
        }
    }
}
