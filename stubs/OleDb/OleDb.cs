// Stand-in for the Microsoft Jet OLE DB provider (System.Data.OleDb with Microsoft.Jet.OLEDB.4.0), which Mono
// does not have: the same type names, with only the members this project calls, built on System.Data.Common.
// It hands everything on to SQLite through Mono.Data.Sqlite: an ".mdb" file here is an SQLite database file,
// and JetSql.cs turns the Access SQL into SQLite SQL and SQLite's values into the types Jet gives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : DbConnection
    {
        string constr;
        SqliteConnection con;
        internal List<OleDbDataReader> readers = new List<OleDbDataReader>();

        public OleDbConnection() { }
        public OleDbConnection(string connectionString) { constr = connectionString; }

        public override string ConnectionString { get { return constr; } set { constr = value; } }
        public override string Database { get { return ""; } }
        public override string DataSource { get { return JetSql.DataSourcePath(constr); } }
        /// <summary>
        /// A fixed version string, whatever the file, where the real provider reports its own
        /// version.
        /// </summary>
        public override string ServerVersion { get { return "04.00.0000"; } }
        public override ConnectionState State { get { return con == null ? ConnectionState.Closed : ConnectionState.Open; } }

        internal SqliteConnection Sqlite
        {
            get { if (con == null) throw new InvalidOperationException("The connection is not open."); return con; }
        }

        public override void Open()
        {
            if (con != null) throw new InvalidOperationException("The connection is already open.");
            string path = JetSql.DataSourcePath(constr);
            if (!File.Exists(path)) throw new OleDbException("Could not find file '" + path + "'.", null);   // Jet does not create it
            SqliteConnection c = new SqliteConnection("Data Source=" + path + ";FailIfMissing=True");
            try { c.Open(); }
            catch (SqliteException e) { c.Dispose(); throw new OleDbException(e.Message, e); }
            con = c;
        }

        public override void Close()
        {
            foreach (OleDbDataReader r in readers.ToArray()) r.Close();
            if (con != null) { con.Dispose(); con = null; }
        }

        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable dt = new DataTable(schema == OleDbSchemaGuid.Tables ? "Tables" : "Columns");
            object table = restrictions != null && restrictions.Length > 2 ? restrictions[2] : null;
            List<string> names = new List<string>();
            using (SqliteCommand cmd = new SqliteCommand("select name from sqlite_master where type='table' and name not like 'sqlite\\_%' escape '\\' order by name", Sqlite))
            using (SqliteDataReader r = cmd.ExecuteReader())
                while (r.Read())
                    if (table == null || table is DBNull || string.Equals(r.GetString(0), table.ToString(), StringComparison.OrdinalIgnoreCase)) names.Add(r.GetString(0));
            foreach (string c in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" }) dt.Columns.Add(c, typeof(string));
            // Only user tables come back, each typed TABLE, with just three name columns plus
            // TABLE_TYPE. The Jet provider also lists system tables and views, and adds columns
            // such as TABLE_GUID and DATE_CREATED.
            if (schema == OleDbSchemaGuid.Tables)
            {
                dt.Columns.Add("TABLE_TYPE", typeof(string));
                object type = restrictions != null && restrictions.Length > 3 ? restrictions[3] : null;
                if (type == null || type is DBNull || string.Equals(type.ToString(), "TABLE", StringComparison.OrdinalIgnoreCase))
                    foreach (string name in names) dt.Rows.Add(null, null, name, "TABLE");
                return dt;
            }
            // Only Tables and Columns are served here, while the real method accepts many more
            // schema GUIDs.
            if (schema != OleDbSchemaGuid.Columns) throw new ArgumentException("This schema is not served.", "schema");
            dt.Columns.Add("COLUMN_NAME", typeof(string));
            dt.Columns.Add("ORDINAL_POSITION", typeof(long));
            dt.Columns.Add("IS_NULLABLE", typeof(bool));
            dt.Columns.Add("DATA_TYPE", typeof(int));
            dt.Columns.Add("CHARACTER_MAXIMUM_LENGTH", typeof(long));
            object column = restrictions != null && restrictions.Length > 3 ? restrictions[3] : null;
            foreach (string name in names)
            {
                int pos = 0;
                foreach (string[] col in JetSql.TableInfo(Sqlite, name))
                {
                    pos++;
                    if (column != null && !(column is DBNull) && !string.Equals(col[0], column.ToString(), StringComparison.OrdinalIgnoreCase)) continue;
                    Type t = JetSql.FieldType(col[1]) ?? typeof(string);
                    int p = col[1].IndexOf('(');
                    object maxlen = t == typeof(byte[]) ? 0L : t != typeof(string) ? (object)DBNull.Value    // varchar(n): n; text/memo: 0
                                  : p < 0 ? 0L : Convert.ToInt64(col[1].Substring(p + 1).TrimEnd(')', ' ').Split(',')[0]);
                    dt.Rows.Add(null, null, name, col[0], (long)pos, col[2] == "0", JetSql.OleDbTypeCode(t), maxlen);
                }
            }
            return dt;
        }

        protected override DbCommand CreateDbCommand() { return new OleDbCommand(null, this); }
        /// <summary>
        /// Transactions throw NotSupportedException in this stub, while the real OleDbConnection
        /// starts a Jet transaction.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException(); }
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        protected override void Dispose(bool disposing) { if (disposing) Close(); base.Dispose(disposing); }
    }

    public sealed class OleDbCommand : DbCommand
    {
        string text;
        OleDbConnection con;
        OleDbParameterCollection pars = new OleDbParameterCollection();

        public OleDbCommand() { }
        public OleDbCommand(string cmdText, OleDbConnection connection) { text = cmdText; con = connection; }

        public override string CommandText { get { return text; } set { text = value; } }
        public override int CommandTimeout { get; set; } = 30;
        /// <summary>
        /// Always Text, and the setter is ignored; the real OleDbCommand also takes StoredProcedure
        /// and TableDirect.
        /// </summary>
        public override CommandType CommandType { get { return CommandType.Text; } set { } }
        public new OleDbConnection Connection { get { return con; } set { con = value; } }
        protected override DbConnection DbConnection { get { return con; } set { con = (OleDbConnection)value; } }
        public new OleDbParameterCollection Parameters { get { return pars; } }
        protected override DbParameterCollection DbParameterCollection { get { return pars; } }
        protected override DbTransaction DbTransaction { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new OleDbParameter(); }

        public override int ExecuteNonQuery()
        {
            try
            {
                using (SqliteCommand c = Sqlite()) return c == null ? 0 : c.ExecuteNonQuery();
            }
            catch (SqliteException e) { throw new OleDbException(e.Message, e); }
        }

        public override object ExecuteScalar()
        {
            using (OleDbDataReader r = ExecuteReader()) return r.FieldCount > 0 && r.Read() ? r.GetValue(0) : null;
        }

        public new OleDbDataReader ExecuteReader() { return (OleDbDataReader)ExecuteDbDataReader(CommandBehavior.Default); }
        public new OleDbDataReader ExecuteReader(CommandBehavior behavior) { return (OleDbDataReader)ExecuteDbDataReader(behavior); }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            SqliteCommand c = null;
            try { c = Sqlite(); return new OleDbDataReader(c, con, behavior); }
            catch (Exception e)
            {
                if (c != null) c.Dispose();
                if (e is SqliteException) throw new OleDbException(e.Message, e);
                throw;
            }
        }

        // the SQLite command for this Access statement, its parameters bound by position as Jet does;
        // null when JetSql carried the statement out itself
        SqliteCommand Sqlite()
        {
            if (con == null || con.State != ConnectionState.Open) throw new InvalidOperationException("The command needs an open connection.");
            int n;
            string sql = JetSql.Translate(con.Sqlite, text ?? "", out n);
            if (sql == null) return null;
            if (n > pars.Count) throw new OleDbException("No value given for one or more required parameters.", null);
            SqliteCommand c = new SqliteCommand(sql, con.Sqlite);
            c.CommandTimeout = CommandTimeout;
            for (int i = 0; i < n; i++) c.Parameters.Add(new SqliteParameter("@p" + i, JetSql.ToSqlite(pars[i].Value)));
            return c;
        }
    }

    public sealed class OleDbDataReader : DbDataReader
    {
        SqliteCommand cmd;
        SqliteDataReader r;
        OleDbConnection con;
        bool closeConnection, closed;
        Type[] types;
        object[] row;

        internal OleDbDataReader(SqliteCommand command, OleDbConnection connection, CommandBehavior behavior)
        {
            cmd = command;
            con = connection;
            closeConnection = (behavior & CommandBehavior.CloseConnection) != 0;
            // Of the behavior flags only SchemaOnly and SingleRow reach SQLite, so KeyInfo and
            // SequentialAccess are dropped; CloseConnection is honoured later, in Close.
            if (cmd != null) r = cmd.ExecuteReader(behavior & (CommandBehavior.SchemaOnly | CommandBehavior.SingleRow));
            con.readers.Add(this);
        }

        public override int FieldCount { get { return r == null ? 0 : r.FieldCount; } }
        public override bool HasRows { get { return r != null && r.HasRows; } }
        public override bool IsClosed { get { return closed; } }
        public override int RecordsAffected { get { return r == null ? 0 : r.RecordsAffected; } }
        public override int Depth { get { return 0; } }

        public override bool Read()
        {
            if (closed) throw new InvalidOperationException("Invalid attempt to call Read when reader is closed.");
            row = null;
            return r != null && r.Read();
        }

        public override bool NextResult() { row = null; types = null; return r != null && r.NextResult(); }

        public override void Close()
        {
            if (closed) return;
            closed = true;
            if (r != null) r.Close();
            if (cmd != null) cmd.Dispose();
            con.readers.Remove(this);
            if (closeConnection) con.Close();
        }

        protected override void Dispose(bool disposing) { if (disposing) Close(); base.Dispose(disposing); }

        public override string GetName(int i) { return r.GetName(i); }
        public override int GetOrdinal(string name) { return r.GetOrdinal(name); }
        public override string GetDataTypeName(int i) { return r.GetDataTypeName(i); }

        public override Type GetFieldType(int i)
        {
            if (types == null) types = new Type[FieldCount];
            if (types[i] == null) types[i] = JetSql.FieldType(r.GetDataTypeName(i)) ?? JetSql.ValueType(r, i);
            return types[i];
        }

        public override object GetValue(int i)
        {
            if (row == null)
            {
                row = new object[FieldCount];
                for (int k = 0; k < row.Length; k++) row[k] = JetSql.ReadValue(r, k, GetFieldType(k));
            }
            return row[i];
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override object this[int i] { get { return GetValue(i); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override bool IsDBNull(int i) { return GetValue(i) is DBNull; }
        public override bool GetBoolean(int i) { return (bool)GetValue(i); }
        public override byte GetByte(int i) { return Convert.ToByte(GetValue(i)); }
        public override char GetChar(int i) { return Convert.ToChar(GetValue(i)); }
        public override DateTime GetDateTime(int i) { return (DateTime)GetValue(i); }
        public override decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i)); }
        public override double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }
        public override float GetFloat(int i) { return Convert.ToSingle(GetValue(i)); }
        public override Guid GetGuid(int i) { return new Guid(GetValue(i).ToString()); }
        public override short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }
        public override int GetInt32(int i) { return Convert.ToInt32(GetValue(i)); }
        public override long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }
        public override string GetString(int i) { return (string)GetValue(i); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        public override long GetBytes(int i, long offset, byte[] buffer, int bufferOffset, int length)
        {
            byte[] b = (byte[])GetValue(i);
            if (buffer == null) return b.Length;
            int n = (int)Math.Max(0, Math.Min(length, b.Length - offset));
            Array.Copy(b, offset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int i, long offset, char[] buffer, int bufferOffset, int length)
        {
            string s = GetString(i);
            if (buffer == null) return s.Length;
            int n = (int)Math.Max(0, Math.Min(length, s.Length - offset));
            s.CopyTo((int)offset, buffer, bufferOffset, n);
            return n;
        }

        // what OleDbCommandBuilder reads: the columns of the select, with their base table, key and the types Jet gives
        public override DataTable GetSchemaTable()
        {
            DataTable t = r.GetSchemaTable();
            foreach (DataRow dr in t.Rows)
            {
                dr[SchemaTableColumn.DataType] = GetFieldType((int)dr[SchemaTableColumn.ColumnOrdinal]);
                dr[SchemaTableOptionalColumn.BaseCatalogName] = DBNull.Value;   // else the statements say main.<table>
            }
            return t;
        }
    }

    public sealed class OleDbDataAdapter : DbDataAdapter
    {
        internal Action<RowUpdatingEventArgs> RowUpdating;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public new OleDbCommand InsertCommand { get { return (OleDbCommand)base.InsertCommand; } set { base.InsertCommand = value; } }

        protected override void OnRowUpdating(RowUpdatingEventArgs value) { if (RowUpdating != null) RowUpdating(value); }
    }

    // Builds INSERT and UPDATE for the rows that DbDataAdapter.Update sends. An update finds its row by the key
    // (SQLite keeps values more loosely typed than Jet, so comparing every old value would miss rows).
    public sealed class OleDbCommandBuilder : DbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            QuotePrefix = "[";
            QuoteSuffix = "]";
            ConflictOption = ConflictOption.OverwriteChanges;
            DataAdapter = adapter;
        }

        public new OleDbCommand GetInsertCommand() { return (OleDbCommand)base.GetInsertCommand(); }

        /// <summary>
        /// Empty in this stub: parameters keep DbType Object with no size. The real builder sets
        /// each parameter's type and size from the schema row.
        /// </summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) { }
        protected override string GetParameterName(int parameterOrdinal) { return "p" + parameterOrdinal; }
        protected override string GetParameterName(string parameterName) { return "@" + parameterName; }
        protected override string GetParameterPlaceholder(int parameterOrdinal) { return "?"; }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            OleDbDataAdapter a = (OleDbDataAdapter)adapter;
            if (adapter == DataAdapter) a.RowUpdating -= RowUpdatingHandler;
            else a.RowUpdating += RowUpdatingHandler;
        }
    }

    public sealed class OleDbParameter : DbParameter
    {
        public OleDbParameter() { }
        public OleDbParameter(string name, object value) { ParameterName = name; Value = value; }

        public override DbType DbType { get; set; } = DbType.Object;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; } = "";
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = "";
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.Object; }
    }

    public sealed class OleDbParameterCollection : DbParameterCollection
    {
        List<OleDbParameter> list = new List<OleDbParameter>();

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            OleDbParameter p = new OleDbParameter(parameterName, value);
            list.Add(p);
            return p;
        }

        public override int Count { get { return list.Count; } }
        public override object SyncRoot { get { return list; } }
        public override int Add(object value) { list.Add((OleDbParameter)value); return list.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() { list.Clear(); }
        public override bool Contains(object value) { return list.Contains(value as OleDbParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)list).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return list.GetEnumerator(); }
        public override int IndexOf(object value) { return list.IndexOf(value as OleDbParameter); }
        public override int IndexOf(string parameterName) { return list.FindIndex(p => p.ParameterName == parameterName); }
        public override void Insert(int index, object value) { list.Insert(index, (OleDbParameter)value); }
        public override void Remove(object value) { list.Remove(value as OleDbParameter); }
        public override void RemoveAt(int index) { list.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { list.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return list[index]; }
        protected override DbParameter GetParameter(string parameterName) { return list[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { list[index] = (OleDbParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { list[IndexOf(parameterName)] = (OleDbParameter)value; }
    }

    /// <summary>
    /// Only these two schema GUIDs exist here; the real class has many more.
    /// </summary>
    public sealed class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
    }

    public sealed class OleDbException : DbException
    {
        internal OleDbException(string message, Exception inner) : base(message, inner) { }
    }
}
