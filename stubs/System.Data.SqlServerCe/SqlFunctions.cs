// Stand-in for SQL Server Compact: the SQL Server functions the program's SQL calls, supplied to SQLite
// (GETDATE, DATEPART, DATEADD, CONVERT, CHARINDEX and ROUND with a third argument), and LIKE
// without regard to case also for letters beyond ASCII, as SQL Server Compact compares.
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    internal static class SqlFunctions
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static void Register()
        {
            foreach (Type type in new[] { typeof(GetDate), typeof(DatePart), typeof(DateAdd), typeof(ConvertTo), typeof(CharIndex), typeof(Round), typeof(Like) })
                SqliteFunction.RegisterFunction(type);
        }

        static bool AnyNull(object[] args)
        {
            return args.Any(a => a == null || a is DBNull);
        }

        static DateTime Date(object value)
        {
            return value is DateTime ? (DateTime)value : DateTime.Parse(Convert.ToString(value, Inv), Inv);
        }

        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        sealed class GetDate : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return SqlDialect.FormatDate(DateTime.Now);
            }
        }

        [SqliteFunction(Name = "DATEPART", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class DatePart : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (AnyNull(args))
                    return DBNull.Value;
                DateTime d = Date(args[1]);
                // Part names match only in these lower-case spellings, and quarter, week and
                // millisecond are absent, so any of these throws here, while SQL Server accepts
                // date parts in any case and also takes those three.
                switch ((string)args[0])
                {
                    case "year": case "yy": case "yyyy": return (long)d.Year;
                    case "month": case "mm": case "m": return (long)d.Month;
                    case "day": case "dd": case "d": return (long)d.Day;
                    case "hour": case "hh": return (long)d.Hour;
                    case "minute": case "mi": case "n": return (long)d.Minute;
                    case "second": case "ss": case "s": return (long)d.Second;
                    case "dayofyear": case "dy": return (long)d.DayOfYear;
                    case "weekday": case "dw": return (long)d.DayOfWeek + 1;
                    default: throw new ArgumentException("DATEPART " + args[0]);
                }
            }
        }

        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        sealed class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (AnyNull(args))
                    return DBNull.Value;
                DateTime d = Date(args[2]);
                int n = Convert.ToInt32(args[1], Inv);
                // As in DATEPART, only these lower-case names are accepted, and quarter, week and
                // millisecond throw, unlike SQL Server.
                switch ((string)args[0])
                {
                    case "year": case "yy": case "yyyy": d = d.AddYears(n); break;
                    case "month": case "mm": case "m": d = d.AddMonths(n); break;
                    case "day": case "dd": case "d": d = d.AddDays(n); break;
                    case "hour": case "hh": d = d.AddHours(n); break;
                    case "minute": case "mi": case "n": d = d.AddMinutes(n); break;
                    case "second": case "ss": case "s": d = d.AddSeconds(n); break;
                    default: throw new ArgumentException("DATEADD " + args[0]);
                }
                return SqlDialect.FormatDate(d);
            }
        }

        /// <summary>CONVERT(type, value[, style]); styles 103 (dd/mm/yyyy) and 111 (yyyy/mm/dd) for dates as text.</summary>
        [SqliteFunction(Name = "CONVERT", Arguments = -1, FuncType = FunctionType.Scalar)]
        sealed class ConvertTo : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                string type = (string)args[0];
                object value = args[1];
                if (value == null || value is DBNull)
                    return DBNull.Value;
                // Styles other than 103 and 111 have no effect here, while SQL Server's CONVERT
                // accepts many more date and number styles.
                int style = args.Length > 2 && !AnyNull(args) ? Convert.ToInt32(args[2], Inv) : 0;
                if (type.StartsWith("datetime"))
                    return SqlDialect.FormatDate(style == 103 ? DateTime.ParseExact(Convert.ToString(value, Inv).Trim(), "dd/MM/yyyy", Inv) : Date(value));
                if (type.Contains("char"))
                    return style == 103 || style == 111 ? Date(value).ToString(style == 103 ? "dd/MM/yyyy" : "yyyy/MM/dd", Inv) : Convert.ToString(value, Inv);
                return Convert.ToDouble(value, Inv);
            }
        }

        /// <summary>CHARINDEX(find, text[, start]): 1-based position, 0 when not found.</summary>
        [SqliteFunction(Name = "CHARINDEX", Arguments = -1, FuncType = FunctionType.Scalar)]
        sealed class CharIndex : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (AnyNull(args))
                    return DBNull.Value;
                string find = Convert.ToString(args[0], Inv), text = Convert.ToString(args[1], Inv);
                int start = args.Length > 2 ? Math.Max(Convert.ToInt32(args[2], Inv), 1) : 1;
                // An empty find string returns start here, where SQL Server returns 0. Matching
                // always ignores case here instead of following the column's collation.
                return start > text.Length ? 0L : text.IndexOf(find, start - 1, StringComparison.OrdinalIgnoreCase) + 1L;
            }
        }

        /// <summary>ROUND(x, digits, f): a non-zero f truncates instead of rounding.</summary>
        [SqliteFunction(Name = "ROUND", Arguments = 3, FuncType = FunctionType.Scalar)]
        sealed class Round : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (AnyNull(args))
                    return DBNull.Value;
                double x = Convert.ToDouble(args[0], Inv), scale = Math.Pow(10, Convert.ToInt32(args[1], Inv));
                return (Convert.ToInt32(args[2], Inv) != 0 ? Math.Truncate(x * scale) : Math.Round(x * scale, MidpointRounding.AwayFromZero)) / scale;
            }
        }

        /// <summary>text LIKE pattern, which SQLite calls as LIKE(pattern, text): % any run, _ any one character.</summary>
        [SqliteFunction(Name = "LIKE", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class Like : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (AnyNull(args))
                    return DBNull.Value;
                // Regex.Escape makes [ and ] literal, so the bracket character sets that SQL
                // Server LIKE supports match only the bracket characters themselves.
                string pattern = "^" + Regex.Escape(Convert.ToString(args[0], Inv)).Replace("%", ".*").Replace("_", ".") + "$";
                return Regex.IsMatch(Convert.ToString(args[1], Inv), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant) ? 1L : 0L;
            }
        }
    }
}
