// Stand-in for SQL Server Compact: rewrites the SQL Server Compact dialect that the program writes
// into SQLite, and gives the type a result column has in SQL Server Compact where SQLite declares none.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace System.Data.SqlServerCe
{
    internal static class SqlDialect
    {
        internal enum Lex { Space, Word, Name, Text, Number, Param, Symbol }

        internal sealed class Token
        {
            public readonly Lex Kind;
            public string Value;

            public Token(Lex kind, string value)
            {
                Kind = kind;
                Value = value;
            }

            public bool Is(string word)
            {
                return Kind != Lex.Text && string.Equals(Value, word, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>What a statement that SQLite does not need becomes.</summary>
        const string NoOp = "SELECT 0 WHERE 0";

        /// <summary>
        /// Stands in for INFORMATION_SCHEMA.TABLES with only TABLE_NAME and TABLE_TYPE, where SQL
        /// Server Compact's view has more columns, so a query that names another column fails here.
        /// </summary>
        const string TablesView = "(SELECT name COLLATE NOCASE AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table')";

        /// <summary>
        /// Stands in for INFORMATION_SCHEMA.COLUMNS with one row per column but only TABLE_NAME and
        /// AUTOINC_INCREMENT. AUTOINC_INCREMENT is 1 for the first primary key column when it is
        /// declared INTEGER, and null otherwise. SQL Server Compact's view also gives COLUMN_NAME,
        /// DATA_TYPE and more.
        /// </summary>
        const string ColumnsView = "(SELECT m.name COLLATE NOCASE AS TABLE_NAME, " +
            "CASE WHEN p.pk = 1 AND p.type = 'INTEGER' THEN 1 END AS AUTOINC_INCREMENT FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table')";

        static readonly string[] TextTypes = { "nvarchar", "nchar", "ntext", "varchar", "char", "text", "uniqueidentifier" };
        static readonly string[] DecimalTypes = { "money", "numeric", "decimal" };

        static readonly Dictionary<string, KeyValuePair<string, string[]>> cache = new Dictionary<string, KeyValuePair<string, string[]>>();

        internal static string FormatDate(DateTime date)
        {
            return date.ToString(date.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>The SQLite text of a statement, and the names of the parameters it uses.</summary>
        internal static string Translate(string sql, out string[] parameters)
        {
            KeyValuePair<string, string[]> done;
            lock (cache)
                if (cache.TryGetValue(sql, out done))
                {
                    parameters = done.Value;
                    return done.Key;
                }

            List<Token> t = Tokenize(sql);
            RewriteStatement(t);
            RewriteExpressions(t);
            foreach (Token x in t.Where(x => x.Kind == Lex.Param))
                x.Value = x.Value.ToLowerInvariant();
            string text = Render(t, 0, t.Count);
            parameters = t.Where(x => x.Kind == Lex.Param).Select(x => x.Value).Distinct().ToArray();
            lock (cache)
                cache[sql] = new KeyValuePair<string, string[]>(text, parameters);
            return text;
        }

        internal static List<Token> Tokenize(string s)
        {
            var t = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int j = i + 1;
                Lex kind;
                if (char.IsWhiteSpace(c))
                {
                    while (j < s.Length && char.IsWhiteSpace(s[j])) j++;
                    kind = Lex.Space;
                }
                else if (c == '-' && j < s.Length && s[j] == '-')
                {
                    while (j < s.Length && s[j] != '\n') j++;
                    t.Add(new Token(Lex.Space, " "));
                    i = j;
                    continue;
                }
                else if (c == '\'' || (c == 'N' || c == 'n') && j < s.Length && s[j] == '\'')
                {
                    if (c != '\'')
                        i = j++;
                    while (j < s.Length && (s[j] != '\'' || j + 1 < s.Length && s[j + 1] == '\'' && ++j > 0)) j++;
                    j = Math.Min(j + 1, s.Length);
                    kind = Lex.Text;
                }
                else if (c == '[' || c == '"')
                {
                    j = s.IndexOf(c == '[' ? ']' : '"', j);
                    j = j < 0 ? s.Length : j + 1;
                    kind = Lex.Name;
                }
                else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '#' || s[j] == '$' || s[j] == '@' && j == i + 1)) j++;
                    kind = c == '@' ? Lex.Param : Lex.Word;
                }
                else if (char.IsDigit(c))
                {
                    while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                    kind = Lex.Number;
                }
                else
                {
                    if (j < s.Length && new[] { "<>", "!=", "<=", ">=", "||" }.Contains(s.Substring(i, 2))) j++;
                    kind = Lex.Symbol;
                }
                t.Add(new Token(kind, s.Substring(i, j - i)));
                i = j;
            }
            return t;
        }

        static string Render(List<Token> t, int from, int to)
        {
            var b = new StringBuilder();
            for (int i = from; i < to; i++)
                b.Append(t[i].Value);
            return b.ToString();
        }

        static int Next(List<Token> t, int i)
        {
            do i++; while (i < t.Count && t[i].Kind == Lex.Space);
            return i;
        }

        static int Prev(List<Token> t, int i)
        {
            do i--; while (i >= 0 && t[i].Kind == Lex.Space);
            return i;
        }

        static bool At(List<Token> t, int i, string word)
        {
            return i >= 0 && i < t.Count && t[i].Is(word);
        }

        /// <summary>Index of the token that closes the bracket or CASE opened at i, or that opens the one closed at i.</summary>
        static int Match(List<Token> t, int i)
        {
            bool forward = t[i].Is("(") || t[i].Is("CASE");
            string open = t[i].Is("(") || t[i].Is(")") ? "(" : "CASE", close = open == "(" ? ")" : "END";
            int depth = 0;
            for (int k = i; k >= 0 && k < t.Count; k += forward ? 1 : -1)
            {
                if (t[k].Is(open)) depth += forward ? 1 : -1;
                else if (t[k].Is(close)) depth += forward ? -1 : 1;
                if (depth == 0) return k;
            }
            return forward ? t.Count - 1 : 0;
        }

        static string Bare(string name)
        {
            return name.Trim('[', ']', '"');
        }

        static void Replace(List<Token> t, int from, int to, string text)
        {
            t.RemoveRange(from, to - from);
            t.InsertRange(from, Tokenize(text));
        }

        /// <summary>Statements of SQL Server Compact that SQLite writes another way, or does not need.</summary>
        static void RewriteStatement(List<Token> t)
        {
            var w = t.Where(x => x.Kind != Lex.Space).ToList();
            Func<int, string, bool> at = (i, word) => i < w.Count && w[i].Is(word);

            // SET IDENTITY_INSERT and ALTER COLUMN ... IDENTITY become a statement that does
            // nothing. SQLite takes an explicit value for an INTEGER PRIMARY KEY at any time, so
            // inserts that SQL Server Compact refuses while IDENTITY_INSERT is off succeed here,
            // and a new seed or increment is never applied.
            if (at(0, "SET") && at(1, "IDENTITY_INSERT") || at(0, "ALTER") && at(3, "ALTER") && w.Any(x => x.Is("IDENTITY")))
                Replace(t, 0, t.Count, NoOp);
            else if (at(0, "sp_rename") && w.Count >= 4)
                Replace(t, 0, t.Count, string.Format("ALTER TABLE [{0}] RENAME TO [{1}]", w[1].Value.Trim('\''), w[3].Value.Trim('\'')));
            else if (at(0, "ALTER") && at(3, "ADD") && at(4, "CONSTRAINT"))
            {
                // ALTER TABLE [Orders] ADD CONSTRAINT PK_Orders PRIMARY KEY ([Id]) becomes CREATE
                // UNIQUE INDEX PK_Orders ON [Orders] ([Id]). A primary key is only a unique index
                // here, so unlike in SQL Server Compact its columns still take nulls.
                int cols = t.IndexOf(w.First(x => x.Is("(")));
                Replace(t, 0, cols, string.Format("CREATE UNIQUE INDEX {0} ON {1} ", w[5].Value, w[2].Value));
            }
            else if ((at(0, "CREATE") || at(0, "ALTER")) && at(1, "TABLE"))
                RewriteColumns(t);
        }

        /// <summary>Column types: text compares without regard to case, decimals keep their fractions, identities are SQLite row ids.</summary>
        static void RewriteColumns(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                int p = Prev(t, i), n = Next(t, i);
                if (t[i].Kind != Lex.Word || p < 0 || t[p].Kind != Lex.Name && t[p].Kind != Lex.Word)
                    continue;
                // For money, numeric and decimal, " real" is added after the type name, for
                // example "money real" or "numeric real(10,2)". That gives the column REAL
                // affinity, so values are kept as doubles and lose the exact fixed-point digits
                // SQL Server Compact keeps beyond about 15 significant digits.
                string type = t[i].Value.ToLowerInvariant();
                // "int IDENTITY(100, 5)" becomes "INTEGER". The seed and increment are dropped, so
                // where the column is also declared PRIMARY KEY, SQLite's row ids usually go on
                // from the largest id plus one, counting by one.
                if (type == "identity")
                {
                    t[p].Value = "INTEGER";
                    t.RemoveRange(i, (At(t, n, "(") ? Match(t, n) + 1 : i + 1) - i);
                    i--;
                }
                else if (DecimalTypes.Contains(type))
                    t.Insert(i + 1, new Token(Lex.Word, " real"));
                else if (TextTypes.Contains(type))
                {
                    // COLLATE NOCASE folds only ASCII letters, so 'Ä' and 'ä' compare unequal
                    // here, where SQL Server Compact's default collation ignores case for all
                    // letters.
                    int end = At(t, n, "(") ? Match(t, n) + 1 : i + 1;
                    t.Insert(end, new Token(Lex.Word, " COLLATE NOCASE"));
                    i = end;
                }
            }
        }

        static void RewriteExpressions(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                Token x = t[i];
                int n = Next(t, i);
                // LEN is renamed to length below, but SQL Server's LEN leaves out trailing spaces
                // and SQLite's length counts them: LEN('ab  ') is 2 in SQL Server Compact and 4
                // here.
                bool call = At(t, n, "(");
                if (x.Is("@@IDENTITY"))
                    t[i] = new Token(Lex.Word, "last_insert_rowid()");
                else if (x.Is("ISNULL") && call)
                    x.Value = "ifnull";
                else if (x.Is("LEN") && call)
                    x.Value = "length";
                else if ((x.Is("CONVERT") || x.Is("DATEPART") || x.Is("DATEADD")) && call)
                {
                    // The first argument names a type or a date part: SQLite gets it as text.
                    int a = Next(t, n), comma = a;
                    while (comma < t.Count && !t[comma].Is(",")) comma = t[comma].Is("(") ? Match(t, comma) + 1 : comma + 1;
                    string name = Render(t, a, comma).Trim().ToLowerInvariant();
                    t.RemoveRange(a, comma - a);
                    t.Insert(a, new Token(Lex.Text, "'" + name + "'"));
                }
                else if (x.Is("TOP") && (At(t, Prev(t, i), "SELECT") || At(t, Prev(t, i), "DISTINCT")))
                {
                    // TOP (n) becomes LIMIT n at the end of its SELECT.
                    int end = call ? Match(t, n) + 1 : n + 1;
                    string limit = call ? Render(t, n + 1, end - 1) : t[n].Value;
                    t.RemoveRange(i, end - i);
                    int k = i;
                    for (int depth = 0; k < t.Count && (depth > 0 || !t[k].Is(")")); k++)
                        depth += t[k].Is("(") ? 1 : t[k].Is(")") ? -1 : 0;
                    t.InsertRange(k, Tokenize(" LIMIT " + limit + " "));
                }
                else if (x.Kind == Lex.Text && (x.Value.Equals("'True'", StringComparison.OrdinalIgnoreCase) || x.Value.Equals("'False'", StringComparison.OrdinalIgnoreCase))
                         && new[] { "=", "<>", "!=" }.Any(op => At(t, Prev(t, i), op)))
                    t[i] = new Token(Lex.Number, x.Value.Length == 6 ? "1" : "0");
                else if (x.Is("SELECT"))
                    AliasColumns(t, i);
                else if (x.Is("(") && At(t, n, "SELECT") && (At(t, Prev(t, i), "UNION") || At(t, Next(t, Match(t, i)), "UNION")))
                {
                    // SQLite takes the SELECTs of a UNION without brackets.
                    t[Match(t, i)] = new Token(Lex.Space, " ");
                    t[i] = new Token(Lex.Space, " ");
                }
                else if (x.Is("INFORMATION_SCHEMA") && At(t, i + 1, "."))
                    Replace(t, i, i + 3, At(t, i + 2, "TABLES") ? TablesView : ColumnsView);
            }
            RewriteConcatenation(t);
        }

        /// <summary>
        /// Names each select-list column written as table.column after its column, as SQL Server
        /// Compact does, so that ORDER BY column finds it where several tables have that column.
        /// </summary>
        static void AliasColumns(List<Token> t, int i)
        {
            i = Next(t, i);
            if (At(t, i, "DISTINCT"))
                i = Next(t, i);
            if (At(t, i, "TOP"))
                i = Next(t, At(t, Next(t, i), "(") ? Match(t, Next(t, i)) : Next(t, i));
            for (int start = i, depth = 0; ; i++)
            {
                bool last = i >= t.Count || depth == 0 && (t[i].Is("FROM") || t[i].Is(")"));
                if (last || depth == 0 && t[i].Is(","))
                {
                    var item = Enumerable.Range(start, i - start).Where(k => t[k].Kind != Lex.Space).ToList();
                    if (item.Count == 3 && t[item[1]].Is(".") && new[] { t[item[0]], t[item[2]] }.All(y => y.Kind == Lex.Word || y.Kind == Lex.Name))
                    {
                        List<Token> alias = Tokenize(" AS " + t[item[2]].Value);
                        t.InsertRange(item[2] + 1, alias);
                        i += alias.Count;
                    }
                    if (last)
                        return;
                    start = i + 1;
                }
                else
                    depth += t[i].Is("(") ? 1 : t[i].Is(")") ? -1 : 0;
            }
        }

        /// <summary>'+' joins text where one of the operands is text: a literal, or a CASE that gives one.</summary>
        static void RewriteConcatenation(List<Token> t)
        {
            var concat = new HashSet<int>();
            for (int i = 0; i < t.Count; i++)
                if (t[i].Is("+") && Prev(t, i) >= 0 && Next(t, i) < t.Count && (IsText(t, OperandStart(t, Prev(t, i))) || IsText(t, Next(t, i))))
                    concat.Add(i);

            // In a chain such as a + b + ' ' every '+' joins text.
            for (bool changed = true; changed; )
            {
                changed = false;
                foreach (int i in concat.ToList())
                    foreach (int k in new[] { Prev(t, OperandStart(t, Prev(t, i))), Next(t, OperandEnd(t, Next(t, i))) })
                        if (At(t, k, "+") && concat.Add(k))
                            changed = true;
            }
            foreach (int i in concat)
                t[i] = new Token(Lex.Symbol, "||");
        }

        static bool IsText(List<Token> t, int i)
        {
            if (t[i].Kind == Lex.Text)
                return true;
            if (t[i].Is("CASE"))
                for (int k = i, end = Match(t, i); k < end; k++)
                    if ((t[k].Is("THEN") || t[k].Is("ELSE")) && Next(t, k) < t.Count && t[Next(t, k)].Kind == Lex.Text)
                        return true;
            return false;
        }

        static int OperandEnd(List<Token> t, int i)
        {
            if (i >= t.Count || t[i].Is("(") || t[i].Is("CASE"))
                return i >= t.Count ? i : Match(t, i);
            if (t[i].Kind != Lex.Word && t[i].Kind != Lex.Name)
                return i;
            while (At(t, Next(t, i), ".") && Next(t, Next(t, i)) < t.Count)
                i = Next(t, Next(t, i));
            return At(t, Next(t, i), "(") ? Match(t, Next(t, i)) : i;
        }

        static int OperandStart(List<Token> t, int i)
        {
            if (i < 0)
                return i;
            if (t[i].Is(")"))
            {
                int open = Match(t, i), p = Prev(t, open);
                return p >= 0 && t[p].Kind == Lex.Word ? p : open;
            }
            if (t[i].Is("END"))
                return Match(t, i);
            while ((t[i].Kind == Lex.Word || t[i].Kind == Lex.Name) && At(t, Prev(t, i), ".") && Prev(t, Prev(t, i)) >= 0)
                i = Prev(t, Prev(t, i));
            return i;
        }

        /// <summary>
        /// The SQL Server Compact type of result column <paramref name="column"/> of the first SELECT:
        /// that of the column an aggregate or COALESCE works on, of the type a CONVERT or CAST names,
        /// or int for counts and positions.
        /// </summary>
        internal static string ResultType(string sql, int column, Func<string, string, string> columnType)
        {
            List<Token> t = Tokenize(sql);
            int i = t.FindIndex(x => x.Is("SELECT"));
            if (i < 0)
                return null;
            i = Next(t, i);
            if (At(t, i, "DISTINCT"))
                i = Next(t, i);
            for (int k = i, depth = 0, item = 0; ; k++)
            {
                bool last = k >= t.Count || depth == 0 && (t[k].Is("FROM") || t[k].Is("UNION"));
                if (last || depth == 0 && t[k].Is(","))
                {
                    if (item++ == column)
                        return ExpressionType(t, i, k, columnType);
                    if (last)
                        return null;
                    i = k + 1;
                }
                else
                    depth += t[k].Is("(") ? 1 : t[k].Is(")") ? -1 : 0;
            }
        }

        static string ExpressionType(List<Token> t, int i, int end, Func<string, string, string> columnType)
        {
            while (i < end && t[i].Kind == Lex.Space) i++;
            if (i >= end)
                return null;
            Token x = t[i];
            if (x.Is("("))
                return ExpressionType(t, i + 1, Match(t, i), columnType);
            if (x.Kind == Lex.Text)
                return "nvarchar";
            if (x.Is("CASE"))
            {
                int then = t.FindIndex(i, end - i, y => y.Is("THEN"));
                return then < 0 ? null : ExpressionType(t, then + 1, end, columnType);
            }
            if (x.Kind != Lex.Word && x.Kind != Lex.Name)
                return null;

            int n = Next(t, i);
            if (At(t, n, "("))
            {
                int close = Match(t, n), a = Next(t, n);
                switch (x.Value.ToUpperInvariant())
                {
                    case "COUNT": case "LENGTH": case "CHARINDEX": case "DATEPART":
                        return "int";
                    case "ROW_NUMBER":
                        return "bigint";
                    case "GETDATE": case "DATEADD":
                        return "datetime";
                    case "CONVERT":
                        return t[a].Value.Trim('\'');
                    case "CAST":
                        int typeAt = t.FindIndex(a, close - a, y => y.Is("AS"));
                        return typeAt < 0 ? null : t[Next(t, typeAt)].Value;
                    default:
                        return ExpressionType(t, a, close, columnType);
                }
            }
            if (At(t, n, ".") && Next(t, n) < end)
                return columnType(Bare(x.Value), Bare(t[Next(t, n)].Value));
            return columnType(null, Bare(x.Value));
        }

        static readonly string[] TypeNames = { "bigint", "int", "smallint", "tinyint", "bit", "money", "numeric", "decimal", "float", "real", "datetime", "uniqueidentifier" };
        static readonly Type[] ClrTypes = { typeof(long), typeof(int), typeof(short), typeof(byte), typeof(bool), typeof(decimal), typeof(decimal), typeof(decimal), typeof(double), typeof(float), typeof(DateTime), typeof(Guid) };

        /// <summary>The CLR type SQL Server Compact gives a column type, or null for a type not known.</summary>
        internal static Type ClrType(string type)
        {
            string t = (type ?? string.Empty).ToLowerInvariant();
            if (t.Contains("char") || t.Contains("text"))
                return typeof(string);
            int i = Array.FindIndex(TypeNames, name => t.StartsWith(name));
            return i < 0 ? null : ClrTypes[i];
        }

        /// <summary>A value read from SQLite as the CLR type SQL Server Compact gives the column type.</summary>
        internal static object Coerce(object value, string type)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            Type clr = ClrType(type);
            if (clr == null)
                // A type not known: SQL Server Compact counts in int.
                return value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue ? (int)(long)value : value;
            if (clr.IsInstanceOfType(value))
                return value;
            if (clr == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (clr == typeof(Guid))
                return value is byte[] ? new Guid((byte[])value) : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
            if (clr == typeof(bool) && value is string)
                return (string)value == "1" || ((string)value).Equals("True", StringComparison.OrdinalIgnoreCase);
            return Convert.ChangeType(value, clr, CultureInfo.InvariantCulture);
        }

        /// <summary>A parameter value in the form the tables keep it: text for dates and Guids, 0/1, double for decimals.</summary>
        internal static object ToSqlite(object value, DbType type)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean: return (bool)value ? 1L : 0L;
                case TypeCode.DateTime: return FormatDate((DateTime)value);
                case TypeCode.Decimal: case TypeCode.Single: case TypeCode.Double: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // Text typed for a whole-number parameter (a selector's month) becomes a number, as in SQL Server Compact.
                case TypeCode.String: return type == DbType.Guid ? new Guid((string)value).ToString() : type == DbType.Int32 ? (object)Convert.ToInt64(value, CultureInfo.CurrentCulture) : value;
                case TypeCode.Char: return value.ToString();
                case TypeCode.Object: return value is Guid ? value.ToString() : value;
                default: return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
