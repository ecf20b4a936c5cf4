/*
 * Small helpers shared by the services: the one-way password hash stored in Empleado.password, the
 * next internal item code (13 digits, 99... for productos and servicios, 77... for bonos, the
 * ranges that SPs.GetMaxCode and GetMaxCodeBono search), the value written to an eliminado column
 * when a row cannot be deleted, and the export of a DataSet to an Excel-readable file or to CSV.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ixsaNex.Pridabex.Biz
{
    public static class Utilities
    {
        public enum TipoEliminado
        {
            DeleteBD = 1
        }

        private const long PRIMER_CODIGO = 9900000000001;
        private const long PRIMER_CODIGO_BONO = 7700000000001;

        /// <summary>
        /// SHA-256 of the UTF-8 text, in Base64. The same text always gives the same value, so a
        /// login compares the hash of what was typed with the stored one.
        /// </summary>
        public static string EncryptPassword(string password)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
            }
        }

        /// <summary>
        /// Código siguiente al mayor código de producto o servicio (0 si no hay ninguno).
        /// </summary>
        public static long SiguienteNumero(long ultimo)
        {
            return ultimo < PRIMER_CODIGO ? PRIMER_CODIGO : ultimo + 1;
        }

        /// <summary>
        /// Código siguiente al mayor código de bono (0 si no hay ninguno).
        /// </summary>
        public static long SiguienteNumeroBono(long ultimo)
        {
            return ultimo < PRIMER_CODIGO_BONO ? PRIMER_CODIGO_BONO : ultimo + 1;
        }

        /// <summary>
        /// Writes every table of the data set as an HTML table, which Excel opens as a sheet.
        /// </summary>
        public static void exportToExcel(DataSet source, string fileName)
        {
            var sb = new StringBuilder("<html><head><meta charset=\"utf-8\"/></head><body>");
            foreach (DataTable table in source.Tables)
            {
                sb.Append("<table><tr>");
                foreach (DataColumn col in table.Columns)
                    sb.AppendFormat("<th>{0}</th>", WebUtility.HtmlEncode(col.ColumnName));
                sb.Append("</tr>");
                foreach (DataRow row in table.Rows)
                {
                    sb.Append("<tr>");
                    foreach (var value in row.ItemArray)
                        sb.AppendFormat("<td>{0}</td>", WebUtility.HtmlEncode(Convert.ToString(value)));
                    sb.Append("</tr>");
                }
                sb.Append("</table>");
            }
            sb.Append("</body></html>");
            File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Writes every table of the data set, header first, with ';' between fields.
        /// </summary>
        public static void exportToCSV(DataSet source, string fileName)
        {
            var sb = new StringBuilder();
            foreach (DataTable table in source.Tables)
            {
                sb.AppendLine(string.Join(";", table.Columns.Cast<DataColumn>().Select(c => CsvField(c.ColumnName))));
                foreach (DataRow row in table.Rows)
                    sb.AppendLine(string.Join(";", row.ItemArray.Select(v => CsvField(Convert.ToString(v)))));
            }
            File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
        }

        private static string CsvField(string value)
        {
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
