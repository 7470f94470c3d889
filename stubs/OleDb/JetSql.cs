// Stand-in for the SQL dialect and the data types of the Microsoft Jet 4.0 engine (behind the Jet OLE DB
// provider): it turns the Access SQL that this project sends into SQL for SQLite, which does the work
// (through Mono.Data.Sqlite), and maps SQLite's stored values back to the .NET types Jet would give.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Access SQL goes through Translate. ALTER TABLE, CREATE TABLE and SELECT INTO are matched by
    /// regex, and some of them are carried out at once, by rebuilding a table when SQLite cannot
    /// alter it in place. Every other statement is lexed into tokens, rewritten (function names,
    /// TOP, +) and rendered back to text. The static constructor registers the jet* SQLite
    /// functions, whose bodies are the Add, Left, CDate and DateDiff methods below. ToSqlite stores
    /// parameter values as SQLite holds them, and ReadValue with To turns stored values back into
    /// the type FieldType gives for the column's declared type.
    /// </summary>
    internal static class JetSql
    {
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss";   // how a Jet date is stored as SQLite text
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const RegexOptions Ci = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        static JetSql()
        {
            foreach (Type t in new[] { typeof(JetAdd), typeof(JetNow), typeof(JetDate), typeof(JetLeft), typeof(JetRight),
                                       typeof(JetCDate), typeof(JetDateDiff) })
                SqliteFunction.RegisterFunction(t);
        }

        #region the database file
        // Data Source of a Jet connection string: |DataDirectory| resolved, Windows '\' made '/', the case of an existing name matched
        internal static string DataSourcePath(string connectionString)
        {
            string ds = null;
            foreach (string part in (connectionString ?? "").Split(';'))
            {
                int i = part.IndexOf('=');
                if (i > 0 && part.Substring(0, i).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase)) ds = part.Substring(i + 1).Trim().Trim('"');
            }
            if (string.IsNullOrEmpty(ds)) throw new ArgumentException("The connection string has no Data Source.");
            if (ds.StartsWith("|DataDirectory|", StringComparison.OrdinalIgnoreCase))
            {
                string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string;   // ASP.NET: App_Data
                if (string.IsNullOrEmpty(dir)) dir = AppDomain.CurrentDomain.BaseDirectory;
                ds = dir.TrimEnd('/', '\\') + "/" + ds.Substring(15).TrimStart('/', '\\');
            }
            return MatchCase(Path.GetFullPath(ds.Replace('\\', '/')));
        }

        static string MatchCase(string path)
        {
            if (File.Exists(path) || Directory.Exists(path)) return path;
            string dir = Path.GetDirectoryName(path), name = Path.GetFileName(path);
            if (string.IsNullOrEmpty(dir) || name == "") return path;
            dir = MatchCase(dir);
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFileSystemEntries(dir))
                    if (string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase)) return f;
            return Path.Combine(dir, name);
        }
        #endregion

        #region types
        // .NET type that Jet gives for a declared column type; null for an expression (no declared type)
        internal static Type FieldType(string decl)
        {
            if (string.IsNullOrEmpty(decl)) return null;
            string n = decl.ToLowerInvariant();
            if (n.IndexOf('(') >= 0) n = n.Substring(0, n.IndexOf('('));
            switch (n.Trim())
            {
                case "bit": case "yesno": case "boolean": case "bool": case "logical": return typeof(bool);
                case "smallint": case "short": return typeof(short);
                // Byte and TinyInt columns give int here, where Jet through OLE DB gives byte.
                case "int": case "integer": case "long": case "counter": case "autoincrement": case "tinyint": case "byte": case "bigint": return typeof(int);
                // Currency, Decimal and Numeric give double here, and so does Single, where Jet
                // through OLE DB gives decimal for Currency and Decimal and float for Single.
                case "float": case "double": case "real": case "single": case "currency": case "money": case "numeric": case "decimal": return typeof(double);
                case "datetime": case "date": case "smalldatetime": case "time": case "timestamp": return typeof(DateTime);
                case "image": case "longbinary": case "blob": case "oleobject": case "longblob": case "binary": case "varbinary": return typeof(byte[]);
            }
            return typeof(string);   // text, memo, varchar, char, longtext ...
        }

        // OLE DB type code (DATA_TYPE of the Columns schema)
        internal static int OleDbTypeCode(Type t)
        {
            return t == typeof(bool) ? 11 : t == typeof(short) ? 2 : t == typeof(int) ? 3 : t == typeof(double) ? 5
                 : t == typeof(DateTime) ? 7 : t == typeof(byte[]) ? 128 : 130;
        }

        // the stored value (as SQLite holds it: long, double, string or byte[]) as the type Jet gives
        internal static object ReadValue(SqliteDataReader r, int i, Type t)
        {
            if (r.IsDBNull(i)) return DBNull.Value;
            object v = null;
            // Mono.Data.Sqlite converts by the declared type; its typed getters give the stored value as it is,
            // and refuse (InvalidCastException) a storage class they do not fit: try the likely one first.
            if (t == typeof(string) || t == typeof(DateTime)) v = Try(() => r.GetString(i));
            else if (t == typeof(double)) v = Try(() => r.GetDouble(i));
            else if (t == typeof(byte[])) v = Try(() => Bytes(r, i));
            if (v == null) v = Try(() => r.GetInt64(i)) ?? Try(() => r.GetDouble(i)) ?? Try(() => Bytes(r, i)) ?? r.GetString(i);
            return To(v, t);
        }

        static object Try(Func<object> get)
        {
            try { return get(); } catch (InvalidCastException) { return null; }
        }

        static byte[] Bytes(SqliteDataReader r, int i)
        {
            byte[] b = new byte[r.GetBytes(i, 0, null, 0, 0)];
            r.GetBytes(i, 0, b, 0, b.Length);
            return b;
        }

        // type of an expression column, from the value SQLite holds in the first row
        internal static Type ValueType(SqliteDataReader r, int i)
        {
            Type t = r.GetFieldType(i);
            return t == typeof(long) ? typeof(int) : t == typeof(double) || t == typeof(byte[]) ? t : typeof(string);
        }

        static object To(object v, Type t)
        {
            string s = v as string;
            double d;
            if (t == typeof(string)) return s ?? (v is byte[] ? Encoding.UTF8.GetString((byte[])v) : Convert.ToString(v, Inv));
            if (t == typeof(byte[])) return v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, Inv));
            if (t == typeof(DateTime))
            {
                DateTime dt;
                if (s != null) return ParseDate(s, false, out dt) ? (object)dt : DBNull.Value;
                return v is byte[] ? (object)DBNull.Value : DateTime.FromOADate(Convert.ToDouble(v, Inv));
            }
            if (t == typeof(bool))
            {
                if (s == null) return v is byte[] ? (object)DBNull.Value : Convert.ToDouble(v, Inv) != 0;   // Access keeps True as -1
                s = s.Trim().ToLowerInvariant();
                if (s == "true" || s == "yes" || s == "on") return true;
                if (s == "false" || s == "no" || s == "off") return false;
                return double.TryParse(s, NumberStyles.Float, Inv, out d) ? (object)(d != 0) : DBNull.Value;
            }
            if (s != null) { if (!double.TryParse(s, NumberStyles.Float, Inv, out d)) return DBNull.Value; v = d; }
            if (v is byte[]) return DBNull.Value;
            return t == typeof(int) ? Convert.ToInt32(v, Inv) : t == typeof(short) ? Convert.ToInt16(v, Inv) : (object)Convert.ToDouble(v, Inv);
        }

        // a .NET parameter value as SQLite stores it
        internal static object ToSqlite(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is DateTime) return ((DateTime)v).ToString(DateFormat, Inv);
            // True is stored as 1, not Jet's -1. SQL that compares a Yes/No column with -1, or
            // does arithmetic on it, therefore gives other results than Jet.
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is string || v is byte[] || v is double || v is long) return v;
            // A decimal becomes a double, so digits beyond double precision are lost, where Jet
            // keeps Currency and Decimal values exact.
            if (v is float || v is decimal) return Convert.ToDouble(v, Inv);
            if (v is int || v is short || v is byte || v is sbyte || v is ushort || v is uint || v is Enum) return Convert.ToInt64(v, Inv);
            return Convert.ToString(v);
        }

        // Jet reads a date text in the culture of the machine; #...# literals are US or ISO
        internal static bool ParseDate(string s, bool literal, out DateTime d)
        {
            s = s.Trim();
            CultureInfo first = literal ? Inv : CultureInfo.CurrentCulture, second = literal ? CultureInfo.CurrentCulture : Inv;
            return DateTime.TryParseExact(s, new[] { DateFormat, "yyyy-MM-dd", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss" }, Inv, DateTimeStyles.None, out d)
                || DateTime.TryParse(s, first, DateTimeStyles.None, out d) || DateTime.TryParse(s, second, DateTimeStyles.None, out d)
                || DateTime.TryParse(s, CultureInfo.GetCultureInfo("zh-CN"), DateTimeStyles.None, out d);
        }
        #endregion

        #region statements SQLite cannot run as they are (DDL)
        static readonly Regex SelectInto = new Regex(@"^\s*select\s+((?:(?!\bfrom\b)[^'])+?)\s+into\s+(\S+)\s+from\s+(\S+)(.*?);?\s*$", Ci);
        static readonly Regex AlterTable = new Regex(@"^\s*alter\s+table\s+(\S+)\s+(add|drop)\s+(.+?)\s*;?\s*$", Ci);
        static readonly Regex CreateTable = new Regex(@"^\s*create\s+table\s+(\S+?)\s*\((.*)\)\s*;?\s*$", Ci);
        static readonly Regex ColumnDef = new Regex(@"^\s*(\[[^\]]+\]|""[^""]+""|\S+)\s+(\w+)\s*(\([^)]*\))?(.*)$", Ci);
        static readonly Regex PrimaryKey = new Regex(@"^constraint\s+\S+\s+primary\s+key\s*\(\s*(\S+?)\s*\)$", Ci);

        // SQLite text of one Access statement, with the number of its parameters; null when the statement was carried out here
        internal static string Translate(SqliteConnection c, string sql, out int parameters)
        {
            parameters = 0;
            Match m = AlterTable.Match(sql);
            if (m.Success) return Alter(c, TableName(c, m.Groups[1].Value), m.Groups[2].Value.ToLowerInvariant(), m.Groups[3].Value);
            m = CreateTable.Match(sql);
            if (m.Success)
            {
                List<string> defs = new List<string>();
                foreach (string def in SplitTop(m.Groups[2].Value)) defs.Add(Column(def));
                return "create table " + m.Groups[1].Value + " (" + string.Join(", ", defs.ToArray()) + ")";
            }
            m = SelectInto.Match(sql);
            if (m.Success)
            {
                string rest = Expr(m.Groups[4].Value, ref parameters), source = m.Groups[3].Value;
                // Jet accepts parameters in SELECT ... INTO; here they stop the statement with an
                // error.
                if (parameters > 0) throw new OleDbException("SELECT ... INTO with parameters is not supported here.", null);
                if (m.Groups[1].Value.Trim() != "*")
                    return "create table " + m.Groups[2].Value + " as select " + Expr(m.Groups[1].Value, ref parameters) + " from " + source + rest;
                List<string> defs = new List<string>();   // the columns and declared types of the source; its AutoNumber becomes a plain Long, as in Jet
                foreach (string[] col in TableInfo(c, TableName(c, source))) defs.Add(Q(col[0]) + " " + col[1] + Collate(col[1]));
                Exec(c, "create table " + m.Groups[2].Value + " (" + string.Join(", ", defs.ToArray()) + ")");
                Exec(c, "insert into " + m.Groups[2].Value + " select * from " + source + rest);
                return null;
            }
            return Expr(sql, ref parameters);
        }

        static string Alter(SqliteConnection c, string table, string verb, string rest)
        {
            string[] w = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (verb == "drop")
            {
                // Any DROP CONSTRAINT, not only a primary key, is accepted and does nothing, while
                // Jet removes the named constraint.
                if (w[0].Equals("constraint", StringComparison.OrdinalIgnoreCase)) return null;   // the key lives in the SQLite table itself
                Rebuild(c, table, Unquote(w[0].Equals("column", StringComparison.OrdinalIgnoreCase) ? w[1] : w[0]), null, null);
                return null;
            }
            Match pk = PrimaryKey.Match(rest);
            if (pk.Success)
            {
                string col = Unquote(pk.Groups[1].Value);
                foreach (string[] ci in TableInfo(c, table))
                    if (ci[0].Equals(col, StringComparison.OrdinalIgnoreCase) && ci[2] != "0") return null;   // already the key
                Rebuild(c, table, null, null, col);
                return null;
            }
            string def = Regex.Replace(rest, @"^column\s+", "", Ci);
            Match m = ColumnDef.Match(def);
            if (m.Success && IsCounter(m.Groups[2].Value)) { Rebuild(c, table, null, Unquote(m.Groups[1].Value), null); return null; }   // SQLite cannot add a key column
            return "alter table " + table + " add column " + Column(def);
        }

        static bool IsCounter(string type)
        {
            return type.Equals("autoincrement", StringComparison.OrdinalIgnoreCase) || type.Equals("counter", StringComparison.OrdinalIgnoreCase);
        }

        // a Jet column definition for SQLite: AutoNumber as the integer key, text compared without case as Jet does
        static string Column(string def)
        {
            Match m = ColumnDef.Match(def);
            if (!m.Success || Regex.IsMatch(m.Groups[1].Value, "^(constraint|primary|unique)$", RegexOptions.IgnoreCase)) return def.Trim();
            if (IsCounter(m.Groups[2].Value)) return m.Groups[1].Value + " integer primary key autoincrement" + m.Groups[4].Value;
            return def.Trim() + Collate(m.Groups[2].Value);
        }

        static string Collate(string type)
        {
            return FieldType(type) == typeof(string) ? " collate nocase" : "";
        }

        // SQLite cannot drop or add a key column, nor make one the key: copy the table into a new one
        static void Rebuild(SqliteConnection c, string table, string drop, string addCounter, string key)
        {
            bool counter = Convert.ToString(Scalar(c, "select sql from sqlite_master where type='table' and name=" + Str(table))).IndexOf("autoincrement", StringComparison.OrdinalIgnoreCase) >= 0;
            List<string> defs = new List<string>(), keep = new List<string>();
            foreach (string[] col in TableInfo(c, table))
            {
                if (col[0].Equals(drop ?? "", StringComparison.OrdinalIgnoreCase)) continue;
                keep.Add(Q(col[0]));
                bool isKey = addCounter == null && (col[2] != "0" || col[0].Equals(key ?? "", StringComparison.OrdinalIgnoreCase));
                if (!isKey) defs.Add(Q(col[0]) + " " + col[1] + Collate(col[1]));
                else defs.Add(Q(col[0]) + " " + (FieldType(col[1]) == typeof(int) ? "integer" : col[1]) + " primary key" + (counter && col[2] != "0" ? " autoincrement" : ""));
            }
            if (addCounter != null) defs.Add(Q(addCounter) + " integer primary key autoincrement");
            string tmp = Q(table + "_jetcopy");
            Exec(c, "begin");
            try
            {
                Exec(c, "create table " + tmp + " (" + string.Join(", ", defs.ToArray()) + ")");
                if (keep.Count > 0) Exec(c, "insert into " + tmp + " (" + string.Join(",", keep.ToArray()) + ") select " + string.Join(",", keep.ToArray()) + " from " + Q(table) + " order by rowid");
                Exec(c, "drop table " + Q(table));
                Exec(c, "alter table " + tmp + " rename to " + Q(table));
                Exec(c, "commit");
            }
            catch { Exec(c, "rollback"); throw; }
        }

        // name, declared type, pk of each column
        internal static List<string[]> TableInfo(SqliteConnection c, string table)
        {
            List<string[]> cols = new List<string[]>();
            using (SqliteCommand cmd = new SqliteCommand("pragma table_info(" + Q(table) + ")", c))
            using (SqliteDataReader r = cmd.ExecuteReader())
                while (r.Read()) cols.Add(new[] { Convert.ToString(r[1]), Convert.ToString(r[2]), Convert.ToString(r[5]) });
            return cols;
        }

        // the name as the database has it (Jet names are not case-sensitive)
        static string TableName(SqliteConnection c, string name)
        {
            name = Unquote(name);
            string real = Convert.ToString(Scalar(c, "select name from sqlite_master where type='table' and name=" + Str(name) + " collate nocase"));
            return real != "" ? real : name;
        }

        static string Unquote(string name) { return name.Trim().Trim('[', ']', '"', '`'); }
        static string Q(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }
        static string Str(string s) { return "'" + s.Replace("'", "''") + "'"; }

        static void Exec(SqliteConnection c, string sql)
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, c)) cmd.ExecuteNonQuery();
        }

        static object Scalar(SqliteConnection c, string sql)
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, c)) return cmd.ExecuteScalar();
        }

        static List<string> SplitTop(string s)   // on the commas outside parentheses
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                else if (s[i] == ',' && depth == 0) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(s.Substring(start));
            return parts;
        }
        #endregion

        #region expressions
        // A token of the statement; a parenthesised group holds its tokens in Kids (Text is the name of a call it stands for).
        sealed class Tok
        {
            public char Kind;   // w word, s string, n number, ' ' space, o operator, ',' comma, p parameter, ( group
            public string Text;
            public List<Tok> Kids;
            public Tok(char kind, string text) { Kind = kind; Text = text; }
        }

        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "select", "from", "where", "and", "or", "not", "like", "glob", "is", "in", "between", "as", "on", "set", "when", "then",
            "else", "case", "end", "by", "having", "values", "union", "order", "group", "limit", "offset", "join", "inner", "left",
            "right", "outer", "cross", "into", "update", "insert", "delete", "distinct", "all", "escape", "exists", "asc", "desc", "top" };

        // Access function -> SQLite function (the jet* ones are registered below)
        static readonly Dictionary<string, string> Functions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
            { "len", "length" }, { "lcase", "lower" }, { "ucase", "upper" }, { "mid", "substr" }, { "left", "jetleft" }, { "right", "jetright" },
            { "now", "jetnow" }, { "cdate", "jetcdate" }, { "datediff", "jetdatediff" } };

        static string Expr(string sql, ref int parameters)
        {
            int i = 0;
            List<Tok> toks = Lex(sql, ref i, ref parameters, false);
            Rewrite(toks);
            StringBuilder sb = new StringBuilder();
            Render(toks, sb);
            return sb.ToString();
        }

        static List<Tok> Lex(string s, ref int i, ref int parameters, bool inner)
        {
            List<Tok> list = new List<Tok>();
            while (i < s.Length)
            {
                char c = s[i];
                int st = i;
                if (char.IsWhiteSpace(c)) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; list.Add(new Tok(' ', s.Substring(st, i - st))); }
                else if (c == '\'' || c == '"')
                {
                    StringBuilder v = new StringBuilder();
                    for (i++; i < s.Length; i++)
                    {
                        if (s[i] == c) { if (i + 1 < s.Length && s[i + 1] == c) i++; else break; }
                        v.Append(s[i]);
                    }
                    i++;
                    list.Add(new Tok('s', Str(v.ToString())));   // Jet takes "..." as a string too
                }
                else if (c == '#' && s.IndexOf('#', i + 1) > i)
                {
                    int e = s.IndexOf('#', i + 1);
                    DateTime d;
                    if (!ParseDate(s.Substring(i + 1, e - i - 1), true, out d)) { i++; list.Add(new Tok('o', "#")); continue; }
                    list.Add(new Tok('s', Str(d.ToString(DateFormat, Inv))));
                    i = e + 1;
                }
                else if (c == '[' || c == '`') { int e = s.IndexOf(c == '[' ? ']' : '`', i + 1); i = e < 0 ? s.Length : e + 1; list.Add(new Tok('w', s.Substring(st, i - st))); }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E') && i + 1 < s.Length && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+')) for (i += 2; i < s.Length && char.IsDigit(s[i]); i++) { }
                    list.Add(new Tok('n', s.Substring(st, i - st)));
                }
                else if (char.IsLetter(c) || c == '_' || c > 127 || (c == '@' && i + 1 < s.Length && s[i + 1] == '@'))
                {
                    for (i += c == '@' ? 2 : 1; i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$' || s[i] > 127); i++) { }
                    string w = s.Substring(st, i - st);
                    list.Add(new Tok('w', w.Equals("@@identity", StringComparison.OrdinalIgnoreCase) ? "last_insert_rowid()" : w));
                }
                else if (c == '?' || c == '@')   // Jet binds parameters by position, whatever their name
                {
                    for (i++; c == '@' && i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_'); i++) { }
                    list.Add(new Tok('p', "@p" + parameters++));
                }
                else if (c == '(') { i++; Tok g = new Tok('(', ""); g.Kids = Lex(s, ref i, ref parameters, true); list.Add(g); }
                else if (c == ')' && inner) { i++; return list; }
                else if (c == ',') { i++; list.Add(new Tok(',', ",")); }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                    // Jet's & joins strings, but it is passed through unchanged as an operator,
                    // and SQLite reads & as bitwise and.
                    string op = two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" || two == "==" ? two : c.ToString();
                    i += op.Length;
                    list.Add(new Tok('o', op));
                }
            }
            return list;
        }

        static void Render(List<Tok> toks, StringBuilder sb)
        {
            foreach (Tok t in toks)
            {
                if (t.Kind != '(') { sb.Append(t.Text); continue; }
                sb.Append(t.Text).Append('(');
                Render(t.Kids, sb);
                sb.Append(')');
            }
        }

        static int Next(List<Tok> l, int i, int step)   // the next token that is not a space
        {
            for (i += step; i >= 0 && i < l.Count && l[i].Kind == ' '; i += step) { }
            return i;
        }

        static bool IsOperand(Tok t)
        {
            return t.Kind == 's' || t.Kind == 'n' || t.Kind == 'p' || t.Kind == '(' || (t.Kind == 'w' && !Keywords.Contains(t.Text));
        }

        static void Rewrite(List<Tok> l)
        {
            foreach (Tok t in l) if (t.Kind == '(') Rewrite(t.Kids);
            for (int i = 0; i < l.Count; i++)
            {
                int n = Next(l, i, 1);
                bool call = n < l.Count && l[n].Kind == '(' && l[n].Text == "";
                string f;
                if (l[i].Kind == 'w' && call && Functions.TryGetValue(l[i].Text, out f)) l[i].Text = f;
                else if (l[i].Kind == 'w' && call && l[i].Text.Equals("date", StringComparison.OrdinalIgnoreCase) && l[n].Kids.Count == 0) l[i].Text = "jetdate";
                // select [distinct] top N ... -> select [distinct] ... limit N
                else if (l[i].Kind == 'w' && l[i].Text.Equals("top", StringComparison.OrdinalIgnoreCase) && n < l.Count && l[n].Kind == 'n')
                {
                    int p = Next(l, i, -1);
                    if (p >= 0 && l[p].Kind == 'w' && (l[p].Text.Equals("distinct", StringComparison.OrdinalIgnoreCase) || l[p].Text.Equals("all", StringComparison.OrdinalIgnoreCase))) p = Next(l, p, -1);
                    if (p < 0 || !l[p].Text.Equals("select", StringComparison.OrdinalIgnoreCase)) continue;
                    string count = l[n].Text;
                    l.RemoveRange(i, (n + 1 < l.Count && l[n + 1].Kind == ' ' ? n + 1 : n) - i + 1);
                    int end = l.Count;
                    while (end > 0 && (l[end - 1].Kind == ' ' || l[end - 1].Text == ";")) end--;
                    l.Insert(end, new Tok('w', " limit " + count));
                }
            }
            // a + b: Jet adds numbers and joins strings; SQLite's + only adds, so the choice is made on the values (jetadd)
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].Kind != 'o' || l[i].Text != "+") continue;
                int a = LeftStart(l, i), b = RightEnd(l, i);
                if (a < 0 || b < 0) continue;
                List<Tok> left = l.GetRange(a, Next(l, i, -1) - a + 1), right = l.GetRange(Next(l, i, 1), b - Next(l, i, 1) + 1);
                if (IsNumber(left) && IsNumber(right)) continue;
                Tok add = new Tok('(', "jetadd");
                add.Kids = new List<Tok>(left);
                add.Kids.Add(new Tok(',', ","));
                add.Kids.AddRange(right);
                l.RemoveRange(a, b - a + 1);
                l.Insert(a, add);
                i = a;
            }
        }

        static bool Binary(Tok t, bool addSub)   // operators that bind at least as tightly as +
        {
            return t.Kind == 'o' && (t.Text == "*" || t.Text == "/" || t.Text == "%" || t.Text == "||" || t.Text == "." || (addSub && (t.Text == "+" || t.Text == "-")));
        }

        static int LeftStart(List<Tok> l, int i)
        {
            int j = Next(l, i, -1), start = -1;
            while (j >= 0 && IsOperand(l[j]))
            {
                start = j;
                int k = Next(l, j, -1);
                if (l[j].Kind == '(' && l[j].Text == "" && k >= 0 && l[k].Kind == 'w' && !Keywords.Contains(l[k].Text)) { start = k; k = Next(l, k, -1); }   // f(...)
                if (k < 0 || !Binary(l[k], true)) break;
                int o = Next(l, k, -1);
                if (o < 0 || !IsOperand(l[o])) { start = k; break; }   // unary sign
                j = o;
            }
            return start;
        }

        static int RightEnd(List<Tok> l, int i)
        {
            int j = Next(l, i, 1), end = -1;
            if (j < l.Count && l[j].Kind == 'o' && (l[j].Text == "-" || l[j].Text == "+")) j = Next(l, j, 1);   // unary sign
            while (j < l.Count && IsOperand(l[j]))
            {
                end = j;
                int k = Next(l, j, 1);
                if (l[j].Kind == 'w' && k < l.Count && l[k].Kind == '(' && l[k].Text == "") { end = k; k = Next(l, k, 1); }   // f(...)
                if (k >= l.Count || !Binary(l[k], false)) break;
                j = Next(l, k, 1);
            }
            return end;
        }

        static bool IsNumber(List<Tok> toks)
        {
            int n = 0;
            foreach (Tok t in toks) if (t.Kind != ' ' && !(t.Kind == 'o' && t.Text == "-")) { if (t.Kind != 'n') return false; n++; }
            return n == 1;
        }
        #endregion

        #region Access functions that SQLite lacks
        internal static object Call(Func<object> f)
        {
            try { return f(); } catch (Exception e) { return e; }   // an Exception becomes an SQLite error
        }

        static string Text(object v) { return v is byte[] ? Encoding.UTF8.GetString((byte[])v) : Convert.ToString(v, Inv); }

        static bool IsNull(object v) { return v == null || v is DBNull; }

        internal static object Add(object a, object b)
        {
            if (IsNull(a) || IsNull(b)) return null;
            if (a is string && b is string) return (string)a + (string)b;
            double x, y;
            bool na = Number(a, out x), nb = Number(b, out y);
            if (na && nb) return x == Math.Floor(x) && y == Math.Floor(y) && Math.Abs(x + y) < 9e15 ? (object)(long)(x + y) : x + y;
            DateTime d;
            if (na && b is string && DateTime.TryParseExact((string)b, DateFormat, Inv, DateTimeStyles.None, out d)) return d.AddDays(x).ToString(DateFormat, Inv);
            if (nb && a is string && DateTime.TryParseExact((string)a, DateFormat, Inv, DateTimeStyles.None, out d)) return d.AddDays(y).ToString(DateFormat, Inv);
            return Text(a) + Text(b);
        }

        static bool Number(object v, out double d)
        {
            d = 0;
            if (v is long || v is double) { d = Convert.ToDouble(v, Inv); return true; }
            return v is string && double.TryParse((string)v, NumberStyles.Float, Inv, out d);
        }

        internal static object Left(object s, object n, bool right)
        {
            if (IsNull(s) || IsNull(n)) return null;
            string t = Text(s);
            int k = Math.Min(Convert.ToInt32(n, Inv), t.Length);
            return right ? t.Substring(t.Length - k) : t.Substring(0, k);
        }

        internal static object CDate(object v)
        {
            if (IsNull(v)) return null;
            return Date(v).ToString(DateFormat, Inv);
        }

        static DateTime Date(object v)
        {
            DateTime d;
            if (v is long || v is double) return DateTime.FromOADate(Convert.ToDouble(v, Inv));
            if (ParseDate(Text(v), false, out d)) return d;
            throw new FormatException("Data type mismatch in criteria expression.");
        }

        internal static object DateDiff(object interval, object a, object b)
        {
            if (IsNull(interval) || IsNull(a) || IsNull(b)) return null;
            DateTime x = Date(a), y = Date(b);
            // Jet also takes "q" and "ww". Here any interval other than those listed throws, and
            // the SQL statement fails.
            switch (Text(interval).ToLowerInvariant())
            {
                case "yyyy": return (long)(y.Year - x.Year);
                case "m": return (long)((y.Year - x.Year) * 12 + y.Month - x.Month);
                case "d": case "y": return (long)(y.Date - x.Date).TotalDays;
                case "w": return (long)(y.Date - x.Date).TotalDays / 7;
                case "h": return (long)Math.Round((Trunc(y, TimeSpan.TicksPerHour) - Trunc(x, TimeSpan.TicksPerHour)).TotalHours);
                case "n": return (long)Math.Round((Trunc(y, TimeSpan.TicksPerMinute) - Trunc(x, TimeSpan.TicksPerMinute)).TotalMinutes);
                case "s": return (long)Math.Round((Trunc(y, TimeSpan.TicksPerSecond) - Trunc(x, TimeSpan.TicksPerSecond)).TotalSeconds);
            }
            throw new ArgumentException("Invalid procedure call or argument.");
        }

        static DateTime Trunc(DateTime d, long unit) { return new DateTime(d.Ticks - d.Ticks % unit); }
        #endregion
    }

    [SqliteFunction(Name = "jetadd", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class JetAdd : SqliteFunction { public override object Invoke(object[] a) { return JetSql.Call(() => JetSql.Add(a[0], a[1])); } }

    [SqliteFunction(Name = "jetnow", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal sealed class JetNow : SqliteFunction { public override object Invoke(object[] a) { return DateTime.Now.ToString(JetSql.DateFormat, CultureInfo.InvariantCulture); } }

    [SqliteFunction(Name = "jetdate", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal sealed class JetDate : SqliteFunction { public override object Invoke(object[] a) { return DateTime.Today.ToString(JetSql.DateFormat, CultureInfo.InvariantCulture); } }

    [SqliteFunction(Name = "jetleft", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class JetLeft : SqliteFunction { public override object Invoke(object[] a) { return JetSql.Call(() => JetSql.Left(a[0], a[1], false)); } }

    [SqliteFunction(Name = "jetright", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class JetRight : SqliteFunction { public override object Invoke(object[] a) { return JetSql.Call(() => JetSql.Left(a[0], a[1], true)); } }

    [SqliteFunction(Name = "jetcdate", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class JetCDate : SqliteFunction { public override object Invoke(object[] a) { return JetSql.Call(() => JetSql.CDate(a[0])); } }

    /// <summary>
    /// Only three arguments are registered, so the optional first-day-of-week and
    /// first-week-of-year arguments that Jet's DateDiff accepts are rejected here.
    /// </summary>
    [SqliteFunction(Name = "jetdatediff", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal sealed class JetDateDiff : SqliteFunction { public override object Invoke(object[] a) { return JetSql.Call(() => JetSql.DateDiff(a[0], a[1], a[2])); } }
}
