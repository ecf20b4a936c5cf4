using System;

namespace Pridabex.Windows
{
    /// <summary>
    /// Los mismos límites de periodo con nombres en castellano: Inicio y PrimerDia dan el primer
    /// día a las 00:00; Fin y UltimoDia, el último instante del periodo. Trimestre y Anoyal cuentan
    /// tres meses y un año desde la fecha dada.
    /// </summary>
    public static class FechaExtensions
    {
        public static DateTime FinDia(this DateTime fecha)
        {
            return fecha.EndOfDay();
        }

        /// <summary>
        /// Ajusta una fecha final para que incluya todo ese día.
        /// </summary>
        public static DateTime AjustarFecha(this DateTime fecha)
        {
            return fecha.EndOfDay();
        }

        public static DateTime FinSemana(this DateTime fecha)
        {
            return fecha.EndOfWeek();
        }

        public static DateTime DiaQuincena(this DateTime fecha)
        {
            return fecha.StartOfFortnight();
        }

        public static DateTime FinQuincena(this DateTime fecha)
        {
            return fecha.EndOfFortnight();
        }

        public static DateTime InicioMes(this DateTime fecha)
        {
            return fecha.StartOfMonth();
        }

        public static DateTime PrimerDiaMes(this DateTime fecha)
        {
            return fecha.StartOfMonth();
        }

        public static DateTime FinMes(this DateTime fecha)
        {
            return fecha.EndOfMonth();
        }

        public static DateTime UltimoDiaMes(this DateTime fecha)
        {
            return fecha.EndOfMonth();
        }

        public static DateTime InicioTrimestre(this DateTime fecha)
        {
            return fecha.StartOfQuarter();
        }

        public static DateTime FinTrimestre(this DateTime fecha)
        {
            return fecha.EndOfQuarter();
        }

        public static DateTime Trimestre(this DateTime fecha)
        {
            return fecha.Date.AddMonths(3).AddMilliseconds(-1);
        }

        public static DateTime InicioAño(this DateTime fecha)
        {
            return fecha.StartOfYear();
        }

        public static DateTime PrimerDiaYear(this DateTime fecha)
        {
            return fecha.StartOfYear();
        }

        public static DateTime FinAño(this DateTime fecha)
        {
            return fecha.EndOfYear();
        }

        public static DateTime Anoyal(this DateTime fecha)
        {
            return fecha.Date.AddYears(1).AddMilliseconds(-1);
        }
    }
}
