// Stand-in for ADOX (Microsoft ADO Ext. for DDL and Security), the COM catalog that the code uses only to make
// a new, empty Access database file: here Create makes an empty SQLite database file at the Data Source path,
// which the System.Data.OleDb stand-in (stubs/OleDb, over SQLite) then opens.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;

namespace ADOX
{
    public class Catalog
    {
        public object ActiveConnection { get; set; }

        /// <summary>
        /// Gives the string back; ADOX gives an ADO Connection object.
        /// </summary>
        public object Create(string ConnectString)
        {
            string path = System.Data.OleDb.JetSql.DataSourcePath(ConnectString);
            if (File.Exists(path)) throw new COMException("Database already exists.");
            using (SqliteConnection con = new SqliteConnection("Data Source=" + path))
            {
                con.Open();
                using (SqliteCommand cmd = new SqliteCommand("pragma user_version=1", con)) cmd.ExecuteNonQuery();   // writes the file header
            }
            ActiveConnection = ConnectString;
            return ActiveConnection;
        }
    }
}
