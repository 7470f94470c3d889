/*
 * Runs the application's SQL against an OLE DB database or MySQL, chosen by the contype app
 * setting (1 selects OLE DB, any other value MySQL), and builds login, trial counting, schema
 * setup, copying between the two engines, daily backups and Excel import and export on those
 * helpers. Query helpers take an optional connection: without one they open it through getcon and
 * close it before returning (getdr hands it to its reader instead), so a caller passing its own
 * must close it. getcon caches one connection per kind in instance fields. SQL naming ff_listxm
 * after its first character goes to a separate OLE DB connection from sysconstr.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Security.Cryptography ;
using System.Web.Configuration;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;

using System.Net.NetworkInformation;
using MySql.Data.MySqlClient;
using MySql.Data.Types;
using Excel = Microsoft.Office.Interop.Excel;
using System.Linq;
using System.Diagnostics;


using System.Data.SqlClient;

using System.Text.RegularExpressions;
using System.Management.Instrumentation;

using System.Runtime.InteropServices;

using ADOX;
using XSKeySample;



/// <summary>
/// Derives from Page so that Server and Session are at hand: upfolderpath, writelog and the Excel
/// routines map paths through Server, while usercheck and clearparameter read and write Session.
/// </summary>
public class DbClass : System.Web.UI.Page
{
    /// <summary>
    /// Cached OLE DB connection for contype 1, created on first use from the OleDbconstr setting;
    /// initialize_getdt and initialize_getdtB also open it directly to read the OLE DB schema.
    /// </summary>
    OleDbConnection OleDbcon;
    /// <summary>
    /// Cached OLE DB connection from the sysconstr setting; getcon hands it out whenever syscon is
    /// true, which the helpers set for SQL that mentions ff_listxm.
    /// </summary>
    OleDbConnection Ffcon;

   /// <summary>
   /// Cached MySQL connection from MySqlconstr, handed out by getcon whenever contype is not 1 and
   /// syscon is false.
   /// </summary>
   MySqlConnection MySqlcon;  
    /// <summary>
    /// Consulted only by userdays, whose second branch depends on PgClass.keycheck().
    /// </summary>
    protected PgClass PgClass = new PgClass();
   /// <summary>
   /// Read once when the instance is created; a missing setting converts to 0 and so selects the
   /// MySQL branches. getsetcon rewrites the setting in web.config but does not change this field.
   /// </summary>
   public  int contype = Convert.ToInt16(System.Configuration.ConfigurationManager.AppSettings["contype"]);
    /// <summary>
    /// Appended to the hardware text in Getpcword and to the machine code in Getregword, so
    /// changing it changes both hashes and a stored registration word no longer matches.
    /// </summary>
    public string myname = "jalroviazxcs";

    // 打开SQL数据库
    public object getcon(bool syscon=false)
    { 
      // Returns an open connection typed as object: the sysconstr one when syscon is true,
      // otherwise the OleDbconstr one for contype 1 or the MySqlconstr one for any other contype.
      // Each is built once per instance and reopened when its state is anything but Open, so a
      // connection closed by closecon is reused on the next call. Callers must cast it by the same
      // rule.
      if (syscon){
          if (Ffcon==null) {
                Ffcon = new OleDbConnection(System.Configuration.ConfigurationManager.AppSettings["sysconstr"]);
           }
          if (Ffcon.State.ToString( )!="Open"){Ffcon.Open();}
          return (Ffcon);
      }else{
        if (contype==1){
            if (OleDbcon ==null){OleDbcon =new OleDbConnection(System.Configuration.ConfigurationManager.AppSettings["OleDbconstr"]);}
            if (OleDbcon.State.ToString( )!="Open"){OleDbcon.Open();}
            return (OleDbcon);
        }else{
         if  (MySqlcon==null){MySqlcon=new MySqlConnection(System.Configuration.ConfigurationManager.AppSettings["MySqlconstr"]);}
         if (MySqlcon.State.ToString( )!="Open"){MySqlcon.Open();}
             return (MySqlcon);
        }
      }
    }

    // 关闭数据库连接
    public void closecon(object con,bool syscon=false)
    {
        // Casts by the same rule getcon used, so the syscon flag must match the one given to
        // getcon, or the cast throws InvalidCastException. Close leaves the cached field set, and
        // getcon reopens that same object later.
        if (syscon||contype==1){
             OleDbConnection MyCon = (OleDbConnection)con;
             MyCon.Close();
        }else{
             MySqlConnection MyCon = (MySqlConnection)con;
             MyCon.Close();
        }        
    }

    // 执行SQL语句
    public int runsql(string sql,object con=null,params object[] pars)
    {
       bool needconclose =false;
       // True when ff_listxm appears anywhere after position 0, which routes the statement to the
       // sysconstr connection; text that starts with that name gives 0 and is not routed. Most
       // helpers repeat this test, so the ff_listxm table is reached through the system connection
       // whatever contype is.
       bool syscon=sql.IndexOf("ff_listxm")>0;
       // A connection opened here is closed at the end; one passed in stays open for the caller.
       if (con==null) {con=getcon(syscon);needconclose =true;};
       int st;
       if (syscon ||contype==1)
       {
             OleDbCommand myCmd = new OleDbCommand(sql, (OleDbConnection)con);
             addpars(myCmd,pars);
             // Returns the affected row count from ExecuteNonQuery.
             st=myCmd.ExecuteNonQuery();
       }else{
            MySqlCommand myCmd=new MySqlCommand(sql, (MySqlConnection)con);
            addpars(myCmd,pars);
            st=myCmd.ExecuteNonQuery();
        }
       if (needconclose ){closecon(con,syscon);}
        return st;
      
    }

    // 执行SQL语句,Insert
    public int runsqlInsert(string sql,object con=null)
    {
        bool needconclose =false;
        bool syscon=sql.IndexOf("ff_listxm")>0;
        if (con==null) {con=getcon(syscon);needconclose =true;}
        int st=0;
        if (syscon || contype == 1)
        {
             OleDbCommand myCmd = new OleDbCommand(sql, (OleDbConnection)con);
             myCmd.ExecuteNonQuery();
             // The new key is read with SELECT @@IDENTITY on the same command and connection,
             // because the identity value belongs to the connection that ran the insert. No
             // parameters are bound here, so every value must already be in the SQL text.
             myCmd.CommandText = "SELECT @@IDENTITY as ID ";
             st= Convert.ToInt32 (myCmd.ExecuteScalar());
        }else{
            MySqlCommand myCmd=new MySqlCommand(sql, (MySqlConnection)con);
            myCmd.ExecuteNonQuery();
            myCmd.CommandText = "SELECT @@IDENTITY as ID ";
            st= Convert.ToInt32 (myCmd.ExecuteScalar());

        }
        if (needconclose){closecon(con,syscon);}
        return st;
    }

    // 读取SQL语句，并返回第1个字段(integer)
    public int getid(string sql,object con=null,params object[] pars)
    {
        bool needconclose =false;
        bool syscon=sql.IndexOf("ff_listxm")>0;
        if (con==null) {con=getcon(syscon);needconclose =true;}
        // Passing con on lets getidobj reuse the connection opened above instead of opening its
        // own.
        Object id =getidobj(sql,con,pars); 
        // A missing row (null) and a null value (DBNull) both give 0, so callers such as
        // initialize_getdt read 0 as not found.
        int st=(id == null || id == DBNull.Value)?0:Convert.ToInt32 ( id) ;
        if (needconclose ){closecon(con,syscon);}
        return st;
    }

      // 读取SQL语句，并返回第1个字段(Object)
    public Object getidobj(string sql,object con=null,params object[] pars)
    {
        bool needconclose =false;
        bool syscon=sql.IndexOf("ff_listxm")>0;
        if (con==null) {con=getcon(syscon);needconclose =true;}
        Object id;
        if (syscon || contype == 1)
        {
             OleDbCommand myCmd=new OleDbCommand(sql, (OleDbConnection)con);
             addpars(myCmd,pars);
             // ExecuteScalar returns the first column of the first row, or null when the query
             // returns no rows; exist and regcheck rely on that null.
             id=myCmd.ExecuteScalar();
        }else{
            MySqlCommand myCmd=new MySqlCommand(sql, (MySqlConnection)con);
            addpars(myCmd,pars);
            id=myCmd.ExecuteScalar();
        }
       if (needconclose ){closecon(con,syscon);}
        return id;
    }


    // 读取SQL语句，并返回1个Data表
    public DataTable getdt(string sql,object con=null,params object[] pars)
    {
        bool needconclose =false;
        bool syscon=sql.IndexOf("ff_listxm")>0;
        if (con==null) {con=getcon(syscon);needconclose =true;}
        // Fill adds the result's columns and rows to the new table, so an empty result still gives
        // a table with its columns and no rows.
        DataTable dt=new DataTable();
        if (syscon || contype == 1)
        {
             OleDbDataAdapter oda=new OleDbDataAdapter(sql, (OleDbConnection)con);
             addpars(oda.SelectCommand,pars);
             oda.Fill(dt);
        }else{
            MySqlDataAdapter myda=new MySqlDataAdapter(sql, (MySqlConnection)con);
            addpars(myda.SelectCommand,pars);
            myda.Fill(dt);
        }

        if (needconclose ){closecon(con,syscon);}
        return dt ;
    }

    // 读取SQL语句，并返回第1行DataRow
    public DataRow getdtr(string sql,object con=null,int myconty=0,params object[] pars)
    {
        bool needconclose =false ;
        bool syscon=sql.IndexOf("ff_listxm")>0;
        if (con==null) {con=getcon(syscon);needconclose =true;}
        // A nonzero myconty overrides contype for this call, but syscon still wins. Because pars
        // follows myconty, callers that bind values must pass myconty (0 for the default) first,
        // as usercheck does.
        myconty=myconty==0?contype:myconty;
        if (syscon || myconty == 1)
        {
            OleDbDataAdapter oda=new OleDbDataAdapter (sql, (OleDbConnection)con);
            addpars(oda.SelectCommand,pars);
            DataSet  ds=new DataSet ();
            // Loads at most one row (start 0, max 1) into a DataSet table labelled Orders; with no
            // rows the method returns null instead of throwing.
            oda.Fill(ds, 0, 1, "Orders");
            DataRow dr = ds.Tables[0].Rows.Count>0?ds.Tables[0].Rows[0]:null;     
            if (needconclose ){closecon(con,syscon);}
            return dr;                                
        }else{
            MySqlDataAdapter myda=new MySqlDataAdapter (sql, (MySqlConnection)con);
            addpars(myda.SelectCommand,pars);
            DataSet  ds=new DataSet ();
            myda.Fill(ds, 0, 1, "Orders");
            DataRow dr = ds.Tables[0].Rows.Count>0?ds.Tables[0].Rows[0]:null;      //取Dataset中第一个表
            if (needconclose ){closecon(con,syscon);}
            return dr;                                
        }        
    }

    // 参数: the values of @p0,@p1,... in the SQL text, in their order
    void addpars(System.Data.Common.DbCommand cmd,object[] pars)
    {
        // Adds one parameter per value in array order, the value at index i taking the name @p<i>,
        // so the SQL placeholders must be numbered from @p0 in the same order. The empty array
        // that params gives when no extra arguments are passed adds nothing.
        for (int i=0;i<pars.Length;i++)
        {
            System.Data.Common.DbParameter p=cmd.CreateParameter();
            p.ParameterName="@p"+i; p.Value=pars[i];
            cmd.Parameters.Add(p);
        }
    }

    // 读取SQL语句，并返回DataSet
    public DataSet getds(string sql,object con=null)
    {
        bool needconclose =false;
        bool syscon=sql.IndexOf("ff_listxm")>0;
        if (con==null) {con=getcon(syscon);needconclose =true;}
        DataSet dt=new DataSet();
        // Same routing as getdt but without parameters; Fill puts the result into a table it adds
        // to the new DataSet.
        if (syscon || contype == 1)
        {
            OleDbDataAdapter myda=new OleDbDataAdapter (sql, (OleDbConnection)con);
            myda.Fill(dt);
        }else{
            MySqlDataAdapter myda=new MySqlDataAdapter (sql, (MySqlConnection)con);
            myda.Fill(dt);
        }
        if (needconclose){closecon(con,syscon);}
        return dt ;
    }

    // 只读DataRead
    public object getdr(string sql,object con=null)
    {
        bool needconclose =false;
        bool syscon=sql.IndexOf("ff_listxm")>0;        
        if (con==null) {con=getcon(syscon);needconclose =true;}
        bool isK=false;
        if (syscon || contype == 1)
        {
            OleDbCommand myCmd=new OleDbCommand (sql, (OleDbConnection)con); 
            // When this method opened the connection, CloseConnection ties it to the reader, so
            // closing the reader closes the connection; a connection passed in stays open after
            // the reader is closed.
            OleDbDataReader MyRecord= myCmd.ExecuteReader(needconclose?CommandBehavior.CloseConnection:CommandBehavior.Default);//执行命令，运行语句；关闭时一并关闭连接
            // The reader returned is already on its first row, so callers read fields without
            // calling Read first and must close it; with no rows it is closed here and null is
            // returned.
            isK=MyRecord.Read();

            if (!isK) {MyRecord.Close();return null;} else {return MyRecord;}
        }else{
            MySqlCommand myCmd=new MySqlCommand (sql, (MySqlConnection)con); 
            MySqlDataReader MyRecord= myCmd.ExecuteReader(needconclose?CommandBehavior.CloseConnection:CommandBehavior.Default);//执行命令，运行语句；关闭时一并关闭连接
            isK=MyRecord.Read();
            if (!isK) {MyRecord.Close();return null;} else {return MyRecord;}
        }
    }


    // getda
    public object getda(string sql, object con)
    {
        // getda and getCommandBuilder choose by contype alone, ignoring the ff_listxm routing, so
        // the connection or adapter passed in must be of the contype kind.
        if (contype == 1) return new OleDbDataAdapter(sql,(OleDbConnection)con);
        return new MySqlDataAdapter (sql, (MySqlConnection)con);
    }
    public object getCommandBuilder(object da)
    {
        if (contype == 1) return new OleDbCommandBuilder((OleDbDataAdapter)da);
        return new MySqlCommandBuilder ((MySqlDataAdapter)da);
    }

    /// <summary>
    /// Builds one in-memory table from SQL statements described by mainstr. Groups are separated by
    /// '|' and each is 'stmt;stmt/joinfield/jointype'. A group's statements run with ' where whr'
    /// appended when whr is set, and their rows are stacked; the first group starts the result and
    /// each later one is joined onto it by dt_join on its join field, jointype 1 keeping unmatched
    /// left rows, so later groups need both extra parts. Example: 'select * from a;select * from
    /// b|select * from c/id/1' stacks a and b, then left-joins c on id.
    /// </summary>
    public DataTable getmaindt( string mainstr,string whr ,string screenwhr,string datewhr,string sort )
    {

        DataTable dt = null;
        DataTable dt1;        
        string[] mb = mainstr.Split('|');
        foreach (string stb in mb)
        {
            string[] stbb = stb.Split('/');      //表名/连接字段名/jointy;表名2/连接字段名2/jointy|
            string[] stbs = stbb[0].Split(';');  //表1;表2;表3
            System.Data.DataTable dt2 =null;
            foreach (string stbi in stbs)
            {
               dt1 = getdt(stbi + ((whr??"") != "" ? " where " + whr : ""));
                // The first statement's table is copied as the base; later ones go in through
                // ImportRow, which fills columns of the same name, so the statements of a group
                // should return the same columns.
                if (dt2 == null) {dt2=dt1.Copy(); }
                else
                {
                    foreach (System.Data.DataRow dtr in dt1.Rows) dt2.ImportRow(dtr);
               }

             }
             if (dt == null) { dt = dt2.Copy(); }
             else
             {
                 dt = dt_join(dt, dt2, stbb[1], stbb[1], Convert.ToInt16(stbb[2]));
             }
        }

          // screenwhr and datewhr are DataTable.Select filter expressions evaluated in memory
          // after the joins, not SQL; matching rows are copied into an empty clone so the result
          // holds only them.
          if ((screenwhr??"") != "")
           {
               System.Data.DataRow[] drs =dt.Select(screenwhr);
               dt1 = dt.Clone();
               foreach (System.Data.DataRow dtr in drs) {  dt1.Rows.Add(dtr.ItemArray); }
               dt = dt1.Copy();
           }
          if ((datewhr??"") != "")
          {
              System.Data.DataRow[] drs = dt.Select(datewhr);
              dt1 = dt.Clone();
              foreach (System.Data.DataRow dtr in drs) { dt1.Rows.Add(dtr.ItemArray); }
              dt = dt1.Copy();
          }
          // sort is a DataView sort string such as 'xh desc', and ToTable returns the rows in that
          // order.
          if ((sort??"") != "") { System.Data.DataView myDV;myDV = dt.DefaultView; myDV.Sort = sort; dt = myDV.ToTable(); }
          
          return dt ;
    }

    /// <summary>
    /// Turns a condition carrying 'ty-N:' prefixes into SQL. Each pass drops five characters (ty-,
    /// the digit and one separator) and rewrites the rest by N, repeating while another prefix
    /// remains and the text is longer than five characters. N=0 turns ~ into a quote and ^ into #:
    /// 'ty-0:xm=~abc~' gives xm='abc'. N=1 tests membership in a comma list: 'ty-1:bm=5' gives
    /// CONCAT(',',bm,',') like '%,5,%' on MySQL. N=2 gives a starts-with like, N=3 a contains like,
    /// both after removing commas; other digits only drop the prefix.
    /// </summary>
    public string getnormalwhr(string whr)
    {
        while (whr.Length > 5 && whr.Substring(0, 3) == "ty-")
        {
            // A non-digit after ty- makes Convert.ToInt16 throw FormatException.
            int whrty = Convert.ToInt16(whr.Substring(3, 1));
            whr = whr.Substring(5);
            if (whrty == 0) { whr = whr.Replace("~", "'").Replace("^", "#"); }
               else if (whrty == 1) { whr = (contype==1?"','+" + whr.Split('=')[0] + "+','":"CONCAT(','," + whr.Split('=')[0] + ",',')") + " like '%," + whr.Split('=')[1] + ",%'"; }
                else if (whrty == 2) { whr = whr.Replace(",", "").Replace("=", " like '") + "%'"; }
                else if (whrty == 3) { whr = whr.Replace(",", "").Replace("=", " like '%") + "%'"; }
        }
        return whr;
    }

    /// <summary>
    /// Writes one DataRow to tablename as SQL text: an INSERT when its id is DBNull, returning the
    /// new id from runsqlInsert, otherwise an UPDATE by id returning 0. Column names are
    /// lower-cased. DBNull or empty text becomes null, strings are quoted with single quotes
    /// doubled (and backslashes doubled for MySQL), DateTime goes through CDate, MySqlDateTime
    /// through str_to_date, anything else through ToString. Example: {id:null, name:"O'Neil", n:3}
    /// gives Insert into t(name,n)values('O''Neil',3).
    /// </summary>
    public int dtrfill(string tablename, System.Data.DataRow dtr, object con = null)
    {
        bool needconclose = false;
        if (con == null) { con = getcon(false); needconclose = true; }
        string sttb, myty;
        string stdtt = "";
        string stdtz = "";
        int cont = dtr.Table.Columns.Count;
        int newid =0;
        if (dtr["id"] == DBNull.Value)
        {
             stdtt = "Insert into " + tablename + "("; 
            for (int i =0; i < cont; i++)
            {
                 sttb = dtr.Table.Columns[i].ColumnName.ToLower ();
                if (sttb !="id")
                {
                    // The type name comes from the value, not the column, so a DBNull value is
                    // named DBNull and falls into the null case.
                    myty =dtr[i].GetType ().Name;  
                    stdtt = stdtt + sttb  + ",";
                    stdtz +=(dtr[i] == DBNull.Value || dtr[i].ToString ()=="")?"null":
                            myty=="String"?"'" + dtr[i].ToString ().Replace("'", "''").Replace("\\", contype == 1 ? "\\" : "\\\\") + "'":
                            (myty == "DateTime")?"CDate('" + dtr[i].ToString () + "')":(myty=="MySqlDateTime")?"str_to_date('"+dtr[i].ToString ()+"','%c/%e/%Y %T')":
                            dtr[i].ToString ();
                    stdtz +=  ",";
                }
            }
            // Drops the trailing comma from the column list and from the value list before closing
            // the statement.
            stdtt = stdtt.Substring(0,stdtt.Length-1);
            stdtz = stdtz.Substring(0,stdtz.Length - 1);
            stdtt = stdtt + ")values(" + stdtz + ")";
            newid = runsqlInsert(stdtt, con); 
        }else{
            stdtt = "update " + tablename + " set ";
            for (int i = 0; i < cont; i++)
            {
                sttb = dtr.Table.Columns[i].ColumnName.ToLower();
                myty = dtr[i].GetType().Name;
                // The UPDATE leaves id and xh untouched, so an order set through xh survives a
                // save.
                if (sttb !="id" && sttb !="xh")
                {
                    // A non-null byte array is skipped and the stored binary data kept; a DBNull
                    // value in such a column still writes null.
                    if (!(myty == "Byte[]" && dtr[i] != DBNull.Value))
                    {
                        stdtt = stdtt + sttb + "=";
                        stdtt += (dtr[i] == DBNull.Value || dtr[i].ToString() == "") ? "null" : myty == "String" ? "'" + dtr[i].ToString().Replace("'", "''").Replace("\\", contype == 1 ? "\\" : "\\\\") + "'" : (myty == "DateTime") ? "CDate('" + dtr[i].ToString() + "')" : (myty == "MySqlDateTime") ? "str_to_date('" + dtr[i].ToString() + "','%c/%e/%Y %T')" : dtr[i].ToString();
                        stdtt += ",";
                    }
                }
            }
            stdtt = stdtt.Substring(0, stdtt.Length - 1);
            stdtt = stdtt + " where id=" + dtr["id"].ToString();
            runsql(stdtt, con);
        }        
        if (needconclose) { closecon(con, false); }
        return newid;
        
    }

    public int dtfill(string sql, System.Data.DataTable dt, object con = null)
    {
        bool needconclose = false;
        bool syscon=sql.IndexOf("ff_listxm")>0;
        if (con == null) { con = getcon(syscon); needconclose = true; }
        int id;
        if (contype == 1)
        {
             OleDbDataAdapter myda=new OleDbDataAdapter(sql, (OleDbConnection)con);
             OleDbCommandBuilder daBuilder = new OleDbCommandBuilder(myda);
             myda.InsertCommand = daBuilder.GetInsertCommand();
             myda.Update(dt);
             myda.InsertCommand.CommandText = "select @@identity as id";
             id = Convert.ToInt32(myda.InsertCommand.ExecuteScalar());
        }else{
            MySqlDataAdapter myda=new MySqlDataAdapter(sql, (MySqlConnection)con);
            MySqlCommandBuilder daBuilder = new MySqlCommandBuilder(myda);
            myda.InsertCommand = daBuilder.GetInsertCommand();
            myda.Update(dt);
            myda.InsertCommand.CommandText = "select @@identity as id";
            id = Convert.ToInt32(myda.InsertCommand.ExecuteScalar());
        }

        if (needconclose) { closecon(con, false); }
        return id;
    }

 
    public int streamInsert(string sql ,byte[] bytes)
    {
        object  con =getcon(false);
        int st;
        if (contype == 1)
        {
             OleDbCommand myCmd = new OleDbCommand(sql, (OleDbConnection)con);
             myCmd.Parameters.AddWithValue("@pic", bytes);
             myCmd.ExecuteNonQuery();
             myCmd.CommandText = "SELECT @@IDENTITY as ID ";
             st=Convert.ToInt32(myCmd.ExecuteScalar());
        }else{
            MySqlCommand myCmd=new MySqlCommand (sql, (MySqlConnection)con);
            myCmd.Parameters.AddWithValue("@pic",bytes);
            myCmd.ExecuteNonQuery();
            myCmd.CommandText = "SELECT @@IDENTITY as ID ";
            st=Convert.ToInt32(myCmd.ExecuteScalar());
        }
        closecon(con,false);
       return st;
    }

    public void streamupdate(string sql ,byte[] bytes)
    {
        object  con =getcon(false);
        if (contype == 1)
        {
             OleDbCommand myCmd = new OleDbCommand(sql, (OleDbConnection)con);
             myCmd.Parameters.AddWithValue("@pic", bytes);
             myCmd.ExecuteNonQuery();
        }else{
            MySqlCommand myCmd=new MySqlCommand (sql, (MySqlConnection)con);
            myCmd.Parameters.AddWithValue("@pic",bytes);
            myCmd.ExecuteNonQuery();
        }
        closecon(con,false);
    }

    /// <summary>
    /// Swaps the xh values xh1 and xh2 in tbname through 0 as a temporary value: rows at xh1 go to
    /// 0, rows at xh2 take xh1, then rows at 0 take xh2. Example with xh1=3 and xh2=5: 3 becomes 0,
    /// 5 becomes 3, 0 becomes 5. A row already at xh 0 before the call also ends at xh2, so the
    /// swap expects no row at 0.
    /// </summary>
    public void changid(string tbname,int xh1,int xh2)
    {
        object con =getcon(false);
        if (contype == 1)
        {
             var cmd=new OleDbCommand();
             cmd.Connection=(OleDbConnection)con;
             cmd.CommandText="update "+tbname+" set xh=0 where xh="+xh1; cmd.ExecuteScalar();
             cmd.CommandText="update "+tbname+" set xh="+xh1+" where xh="+xh2; cmd.ExecuteScalar();
             cmd.CommandText="update "+tbname+" set xh="+xh2+" where xh=0"; cmd.ExecuteScalar();
        }else{
         MySqlCommand  cmd=new MySqlCommand();
             cmd.Connection=(MySqlConnection)con;
             cmd.CommandText="update "+tbname+" set xh=0 where xh="+xh1;cmd.ExecuteScalar();
             cmd.CommandText="update "+tbname+" set xh="+xh1+" where xh="+xh2;cmd.ExecuteScalar();
             cmd.CommandText="update "+tbname+" set xh="+xh2+" where xh=0";cmd.ExecuteScalar();
        }
        closecon(con,false); 
    }


    /// <summary>
    /// Issues ALTER TABLE &lt;tablename&gt; alter column &lt;fieldname&gt; &lt;datatype&gt; for
    /// each initialize_tb row, taking the three values as they are; a failing statement throws, and
    /// the statements before it stay applied.
    /// </summary>
    public void refieldty()
    {
      DataTable dt=getdt("select * from initialize_tb");
        object con =getcon(false);
        if (contype == 1)
        {
             var cmd=new OleDbCommand();
             cmd.Connection=(OleDbConnection)con;
             foreach (System.Data.DataRow dr in dt.Rows)
             {
                 cmd.CommandText="ALTER TABLE "+dr["tablename"]+" alter column "+dr["fieldname"]+" "+dr["datatype"];cmd.ExecuteScalar();
             }
        }else{
             MySqlCommand cmd=new MySqlCommand();
                 cmd.Connection=(MySqlConnection)con;
             foreach (System.Data.DataRow dr in dt.Rows)
             {
                 cmd.CommandText="ALTER TABLE "+dr["tablename"]+" alter column "+dr["fieldname"]+" "+dr["datatype"];cmd.ExecuteScalar();
             }
        }
        closecon(con,false);
    }

    /// <summary>
    /// Links cs_dj rows to cs_xy rows: the first query reaches cs_cs through cs_px codes listed in
    /// cs_xy.csbm and cs_cs codes beginning with them, the second matches cs_cs codes listed in
    /// cs_xy.csbm directly. Both pair rows by usersfh and require cs_cs.bm=cs_dj.csbm and equal
    /// xyfz. The union is loaded first, then each pair sets cs_dj.xyid; a cs_dj id found in several
    /// pairs ends with the last one processed.
    /// </summary>
    public void rexyid()
    {
      string whr="cs_cs.bm=cs_dj.csbm and cs_xy.xyfz=cs_dj.xyfz";
      string dt1="Select cs_xy.id as xyid,cs_dj.id as djid FROM  ((cs_xy INNER JOIN cs_px on ','+cs_xy.csbm+',' like '%,'+cs_px.bm+',%') INNER JOIN cs_cs on cs_cs.bm like cs_px.bm+'%') INNER JOIN cs_dj on cs_dj.usersfh=cs_xy.usersfh  ";
      string dt2="Select cs_xy.id as xyid,cs_dj.id as djid FROM  (cs_xy INNER JOIN cs_cs on ','+ cs_xy.csbm+',' like '%,'+cs_cs.bm+',%') INNER JOIN cs_dj on cs_dj.usersfh=cs_xy.usersfh";
      string sql=dt1+" where "+whr+" union "+dt2+" where "+whr;
      DataTable dtb=getdt(sql);
        object con =getcon(false);
        if (contype == 1)
        {
             var cmd=new OleDbCommand();
             foreach (System.Data.DataRow dr in dtb.Rows)
             {
                 sql="update cs_dj set xyid="+dr["xyid"].ToString()+" where id="+dr["djid"].ToString();
                 cmd=new OleDbCommand(sql, (OleDbConnection)con);
                 cmd.ExecuteNonQuery();               
             }
        }else{
            MySqlCommand myCmd=new MySqlCommand();
             foreach (System.Data.DataRow dr in dtb.Rows)
             {
                 sql="update cs_dj set xyid="+dr["xyid"].ToString()+" where id="+dr["djid"].ToString();
                 myCmd= new MySqlCommand(sql, (MySqlConnection)con);
                 myCmd.ExecuteNonQuery();
             }
        }
        closecon(con,false);
    }

    /// <summary>
    /// Swaps the row at xh with its neighbour: for 'up' the largest xh below it, for any other go
    /// value the smallest xh above it. With no neighbour ExecuteScalar gives null, Convert.ToInt32
    /// turns it into 0 and nothing is swapped. Example: rows at 2, 5 and 9 with move(t,5,"up") swap
    /// 5 and 2 through changid.
    /// </summary>
    public void move(string tbname,int xh,string go="up")
    {
        // 改变显示顺序
        object con =getcon(false);
        int p2;
        if (contype == 1)
        {
             var cmd=new OleDbCommand();
             cmd.Connection=(OleDbConnection)con;
             // Only the contype test picks the text: OLE DB takes the first row with top 1, the
             // other form uses MySQL's limit 0,1.
             if (contype == 1){ cmd.CommandText="select top 1 xh from "+tbname+" where xh"+(go=="up"?"<":">")+""+xh+" order by xh "+(go=="up"?"desc":"");}
             else{cmd.CommandText="select xh from "+tbname+" where xh"+(go=="up"?"<":">")+""+xh+" order by xh "+(go=="up"?"desc":"")+" limit 0,1";}
             p2=Convert.ToInt32(cmd.ExecuteScalar());
        }else{
         var cmd=new MySqlCommand();
             cmd.Connection=(MySqlConnection)con;
             if (contype == 1){ cmd.CommandText="select top 1 xh from "+tbname+" where xh"+(go=="up"?"<":">")+""+xh+" order by xh "+(go=="up"?"desc":"");}
             else{cmd.CommandText="select xh from "+tbname+" where xh"+(go=="up"?"<":">")+""+xh+" order by xh "+(go=="up"?"desc":"")+" limit 0,1";}
             p2=Convert.ToInt32(cmd.ExecuteScalar());
        }
        closecon(con,false); 
        if (p2>0 && p2!=xh ) { changid(tbname,xh,p2);}
    }

    /// <summary>
    /// Registered when the tword stored in the ff_listxm row with purview '000' equals the word
    /// Getregword derives from this machine's Getpcword code; a missing row or null value gives an
    /// empty string and false.
    /// </summary>
    public bool regcheck()
    {
        Object p=getidobj("select tword from ff_listxm where purview='000'");
        string regn=p==null || p==DBNull.Value?"":p.ToString() ;
        if (regn!="" && regn==Getregword(Getpcword())){return true;} else{return false;}
    }
    public  int userdays()
    {
        // Returns 62 when regcheck passes, else 61 when PgClass.keycheck() passes, else the trial
        // days left from trydays, which never exceed 60, so callers can tell the three cases apart
        // by value; trydays, which also writes its state, runs only when both checks fail.
        int cint=regcheck()?62:PgClass.keycheck()?61:trydays ();
       return cint;
    }

    public int trydays()
    {   //返回剩余试用天数，该软件至多免费试用60天。
        //dfvalue中保存起始日期和已使用天数，配置项regport中另存一份校验值。
       
        int ret_trin=60;

        Object p=getidobj("select dfvalue from ff_listxm where purview='000'");
        string setUserday =System.Configuration.ConfigurationManager.AppSettings["regport"];

        int setint=Convert.ToInt16(setUserday);
       // Days elapsed since a fixed base date; the stored start day and the regport copy are
       // counted on this same scale.
       int DteToday = (System.DateTime.Now - DateTime.Parse("1999-12-31")).Days;

       int int1,int2,int3;
      
      // No stored value and no regport copy is treated as a fresh start: zero days used, so 60 are
      // left.
      if ((p==DBNull.Value&  setint==0))
       {ret_trin=0;} else{
 
       string[] stb=p.ToString().Split(',');
       int1=Convert.ToInt16 (stb[1]);
       int2=DteToday-Convert.ToInt16 (stb[0]);
       // Three estimates of days used: int1 is the stored count, int2 today minus the stored
       // start, int3 today minus the regport copy plus the same offset it was written with. The
       // largest is kept, so lowering one copy does not lower the count; a negative estimate, such
       // as a clock earlier than the stored start, returns 0 days left at once and writes nothing.
       int3=setint ==0?0:DteToday-setint+1234;            
        if (int1<0 ||  int2<0 ||  int3<0){return 0;}
        // Example: today 8000, dfvalue '7990,5' and regport 0 give 5, 10 and 0, so 10 days are
        // used; the lines below store '7990,10' and regport 9224 and return 50. The next day the
        // estimates are 10, 11 and 11.
        ret_trin=Math.Max(Math.Max(int1,int2),int3);
       }
        // State is rewritten only when it changed; this update mentions ff_listxm and so goes
        // through the system connection, and writeconfig saves web.config.
        if (p.ToString()!= (DteToday-ret_trin).ToString()+ "," +ret_trin.ToString()){runsql("update ff_listxm set dfvalue='" +(DteToday - ret_trin).ToString() + "," + ret_trin.ToString() + "' where purview='000'");}
        if (setint != DteToday - ret_trin+1234){ writeconfig("regport", (DteToday - ret_trin+1234).ToString()); }
        ret_trin = 60 - ret_trin;
        return ret_trin;
    }

    public bool usercheck(string usersfh,string pwd,int usersf)
    {
        string sql="select * from "+(usersf == 3 ?"cs_student":"cs_admin")+" where usersf="+usersf+" and usersfh=@p0";
        DataRow p=getdtr(sql,null,0,usersfh ?? "") ;
        if (p==null){return false;}
        if (p["userpass"] != DBNull.Value)
        {
            if (p["userpass"].ToString() != getmd5(pwd)){return false;}
        }
        else
        {
            object q =getidobj("select "+(usersf == 3 ?"studentpass":"adminpass")+" from cs_system");
            if (q == DBNull.Value || q.ToString() !=(q.ToString().Length > 4 && q.ToString().Substring(0, 4) == "md5_"?getmd5(pwd):pwd)){return false;}
        }    
        Session["username"]=p["username"];
        Session["usersfh"]=usersfh ;
        Session["usersf"]= usersf;
        // userlbm and regtype default to 1 when the row leaves them null; purview falls back to
        // cs_system.purview_t, purview_a or purview_s for usersf 2, 1 or any other value.
        Session["userlbm"] =p["userlbm"]==DBNull.Value?(object)1:p["userlbm"];
        Session["regtype"] =p["regtype"]==DBNull.Value?(object)1:p["regtype"];
        Session["purview"] = p["purview"] == DBNull.Value ? getidobj("select purview_" + (usersf == 2 ? "t" : (usersf == 1 ? "a" : "s")) + " from cs_system") : p["purview"];
        return true;
    }

    public string getmd5(string input)
    {
        // FormsAuthentication returns the upper-case hex MD5 digest; the md5_ prefix marks hashed
        // values, and Getpcword and Getregword strip those four characters with Substring(4).
        return "md5_"+FormsAuthentication.HashPasswordForStoringInConfigFile(input, "md5");
    }

    public bool existf(string table,string filedname)
    {
        // Reads at most one row just to get the column list, so the check also works on an empty
        // table.
        DataTable dt=getdt(contype==1?"select top 1 * from " + table:"select * from " + table + " limit 0, 1");
        return dt.Columns.Contains(filedname);
    }

    public bool exist(string sql)
    {
       // True when the query returns at least one row, even when its first value is null, since
       // only a missing row makes ExecuteScalar return null.
       return  getidobj(sql)==null?false:true;
    }

    // 请求中带来的条件: only 字段=值 (with a ty- prefix, ~值~ for text), else null
    public string reqwhr(string whr)
    {
        // Accepts only an optional 'ty-digit:' prefix followed by word=word or word=~word~, the
        // forms getnormalwhr rewrites; 'ty-0:xm=~abc~' passes, while 'xm=1 or 1=1' and null give
        // null.
        return Regex.IsMatch(whr ?? "", @"^(ty-\d:)?\w+=(\w+|~\w*~)$") ? whr : null;
    }

    // 请求中带来的排序: only " order by 字段[ desc],...", else null
    public string reqsort(string sort)
    {
        // Accepts text like ' order by xh desc, id', with optional asc or desc per column and any
        // letter case; anything else, including null, returns null.
        return Regex.IsMatch(sort ?? "", @"^\s*order\s+by\s+\w+(\s+(asc|desc))?(\s*,\s*\w+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase) ? sort : null;
    }

    //答卷是否为本人的: the sheet <id> of <djkname> (cs_dj or ff_mj) belongs to <usersfh>
    public bool djchk(string djkname, int id, string usersfh)
    {
        // Compares the stored usersfh with the given one ignoring case; Convert.ToString turns a
        // missing row or DBNull into an empty string, which matches no non-empty usersfh.
        return string.Compare(Convert.ToString(getidobj("select usersfh from " + djkname + " where id=" + id)), usersfh, true) == 0;
    }

    // 上传文件夹: the full path of a folder inside the site's upload, photo, picture or images folder, else null
    public string upfolderpath(string upfolder)
    {
        string root = Path.GetFullPath(Server.MapPath("~/"));
        string path = Path.GetFullPath(Path.Combine(root, (upfolder ?? "").Replace('\\', '/').TrimStart('/'))).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        foreach (string s in new string[] { "upload", "photo", "picture", "images" })
        {
            if (path.StartsWith(Path.Combine(root, s) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) return path;
        }
        return null;
    }

    public void delpic(string sql,string strname)
    {
        // Deletes the file whose full path is the first value returned by sql, when that file
        // exists; DBNull becomes an empty string, for which File.Exists is false.
        object mpath=getidobj(sql);
        if (mpath!=null)
        {
            string str=mpath.ToString() ;
            if (File.Exists(str)){File.Delete(str);}
        }
   }
    
    
  #region 弹出提示窗口
    public void ShowMsg(string txtmessage)
    {
        // Writes an alert script straight into the current response at the point the output has
        // reached; the message goes into a single-quoted script string as given.
        HttpContext.Current.Response.Write("<script language=javascript>alert('" + txtmessage + "');</script>");
    }

    public void Gourl(string txtmessage,string url)
    {
        // Same alert, then the browser is sent to url by assigning location.
        HttpContext.Current.Response.Write("<script language=javascript>alert('" + txtmessage + "');location='" + url + "';</script>");

    }

    #endregion

    #region 返回提示窗体字符串
    /// <summary>
    /// Static forms that return the script text for the caller to place instead of writing it.
    /// </summary>
    public static string ShowMsgA(string msg)
    {

        return "<script language=javascript>alert('" + msg + "');</script>";
    }
    public static string GourlA(string url)
    {
        return "<script language=javascript>" + "this.location = \"" + url + "\";" + "</script>";
    }
    #endregion
     /// <summary>
     /// Tests bit star of i, counting from the lowest bit. The binary digits are reversed so index
     /// 0 is the lowest bit, and four '0' characters are appended so a star up to four past the
     /// last digit returns false instead of throwing. Example: i=6 is '110', reversed '011', padded
     /// '0110000'; star 0 gives false, stars 1 and 2 give true.
     /// </summary>
     public Boolean Purview(int i,int star){
       char[] ch=Convert.ToString (i,2).ToCharArray();
         Array.Reverse(ch);
         string Ch2=String.Join("",ch);
         Ch2=Ch2+"0000";
         string users=Ch2.Substring(star,1);
         if (users != "1"){return false;} else {return true;};
     }

     public void processkill(string processname)
     {
        // Kills every process whose name contains processname, ignoring case; an error on one
        // process, such as missing rights or one that already exited, is swallowed and the loop
        // goes on. loadall and outallmb pass EXCEL, which ends every matching Excel process on the
        // machine.
        Process[] ps = Process.GetProcesses();
         foreach (Process p in ps)
         try{
             if (p.ProcessName.ToLower().IndexOf(processname.ToLower()) >= 0)
             {
                 p.Kill() ;
             }
         }catch{}
     }

     public void timer_st()
     {
       // Ends any running process whose name contains xlzdtimer.
       processkill("xlzdtimer");
        string ctimer=Server.MapPath("~/App_Data/") +"xlzdtimer.exe";
     }

     public int usersfhchk(string tbname)
     {
         //用于检查usersfh对应的唯一性
         string sql="update "+tbname+ " set xh=0 Where usersfh in (Select usersfh From "+tbname+" group by usersfh having count(*)>1)";
         // Sets xh to 0 on every row whose usersfh occurs more than once in tbname and returns
         // runsql's affected-row count.
         return runsql(sql);
     }

     public void refreshxh_all(int ty=0)
     {
         DataTable dt=getdt("Select * from ff_listxm where lb=2 and datatype=1");
         // Runs refreshxh for each table registered in ff_listxm with lb=2 and datatype=1; ty=1
         // fills only rows whose xh is null or 0, any other ty overwrites every xh with id.
         foreach (DataRow dr in dt.Rows){refreshxh(dr["TWORD"].ToString(),ty );}
     }

     //该函数在refreshxh_all调用
     public void refreshxh(string tbname,int ty=0)
     {
         object con=getcon(false);
         if (contype == 1)
         {
             OleDbCommand myCmd=new OleDbCommand();
             myCmd.Connection =(OleDbConnection)con;
             myCmd.CommandText="update "+tbname+" set xh=id"+ (ty==1?" where xh is null or xh=0":"" );
             myCmd.ExecuteScalar();
         }else{
          MySqlCommand  myCmd=new MySqlCommand();
                 myCmd.Connection =(MySqlConnection)con;
                 myCmd.CommandText="update "+tbname+" set xh=id"+ (ty==1?" where xh is null or xh=0":"" );
                 myCmd.ExecuteScalar();
         }
         closecon(con,false);
     }

     public void refreshid_all()
     {
         DataTable dt=getdt("Select * from ff_listxm where lb=2 and not(tword is null) and datatype=1");
         // Same table list as refreshxh_all, except that rows with a null tword are left out.
         foreach (System.Data.DataRow dr in dt.Rows) { refreshid(dr["TWORD"].ToString()); }
     }
     //该函数在refreshid_all调用
     public void refreshid(string tbname)
     {
         object con=getcon(false);
         if (contype == 1)
         {
             OleDbCommand cmd=new OleDbCommand();
             cmd.Connection =(OleDbConnection)con;
             // The OLE DB steps drop the key and the old id column with errors ignored, since
             // either may be missing, then add a new AutoIncrement id that numbers the existing
             // rows afresh, make it the key named PrimaryKey, and copy it into xh. The new numbers
             // need not equal the old ids.
             try{cmd.CommandText="ALTER TABLE " + tbname + " Drop CONSTRAINT PrimaryKey";cmd.ExecuteScalar() ;}catch{}
             try{cmd.CommandText="ALTER TABLE " + tbname + " Drop CONSTRAINT id";cmd.ExecuteScalar() ;}catch{}
             try{cmd.CommandText="ALTER TABLE " + tbname + " DROP COLUMN id";cmd.ExecuteScalar() ;}catch{}
             cmd.CommandText="ALTER TABLE " + tbname + " ADD id AUTOINCREMENT(1,1)";cmd.ExecuteScalar() ;
             cmd.CommandText="ALTER TABLE " + tbname + " ADD Constraint PrimaryKey primary key(id)";cmd.ExecuteScalar() ;
             cmd.CommandText="update "+tbname+" set xh=id";cmd.ExecuteScalar() ;
         }else{
          MySqlCommand  cmd=new MySqlCommand();
                 cmd.Connection =(MySqlConnection)con;
                 // MySQL does the same in one multi-statement command: drop id, add it back as the
                 // first column with auto_increment and primary key, then set xh=id.
                 cmd.CommandText="alter table "+tbname+" drop id;alter table "+tbname+" add column id int not null auto_increment primary key comment 'id' first;update "+tbname+" set xh=id";
                 cmd.ExecuteScalar() ;
         }
         closecon(con,false);          
     }


     public DataTable dtgroup(DataTable dt,string xm, int max = 10)
     {   
         //用于排名比较相同时输出相同序号。
         //把dt按xm列分组，取出前max个不重复的行。
         System.Data.DataTable mydt = dt.Copy();
         System.Data.DataView myDV;
         myDV = mydt.DefaultView;
         myDV.Sort = xm+" Asc";

         mydt = myDV.ToTable();

         DataTable sgdt = mydt.Clone();
         string xmvalue = null;
         DataRow mydtr;
         int i=0;
         foreach (DataRow dr in mydt.Rows)
         { 

             // Rows are sorted by xm, so equal values sit together and each change of value adds
             // one output row holding only the xm column, until max rows exist. xmvalue starts as
             // null while Convert.ToString never returns null, so the first row always counts.
             // Example: values 3, 1, 3, 2 with max 2 give rows 1 and 2.
             if (Convert.ToString(dr[xm]) != xmvalue) {
                 i++;
                 xmvalue=Convert.ToString(dr[xm]);
                 mydtr=sgdt.NewRow();
                 mydtr[xm]=dr[xm];
                 sgdt.Rows .Add (mydtr);
                 if (i==max){break ; }
              
             }
         }
         return sgdt;
     }

     public ArrayList getddlArlist(DataTable dt,string xm, int max = 10)
     {
         //把dt按xm列分组，取出前max个不重复的项，返回ArrayList，用于DropDownList索引。
         ArrayList myAL = new ArrayList();
         myAL.Add("<全部>");
         System.Data.DataTable mydt = dt.Copy();
         System.Data.DataView myDV;
         myDV = mydt.DefaultView;
         myDV.Sort = xm + " Asc";

         mydt = myDV.ToTable();
         // GroupBy keeps the order in which keys first appear, so after the sort the list holds up
         // to max distinct values in ascending order behind the leading <全部> entry. The sort
         // follows the column type, so a numeric column holding 10, 9, 10 gives <全部>, 9, 10.
         var IQ=mydt.Rows.Cast<DataRow>().GroupBy(r => r[xm].ToString());
         int i = 0;
         foreach (var group in IQ)
          {
              i++;
             myAL.Add(group.Key );
             if (i==max){break ; }  
          }
         return myAL;
     }


     public bool isnumber(string message)
     {
         try
         {
             // True when Convert.ToInt32 parses the text as a whole number; a null string converts
             // to 0 and also gives true, while empty text, decimals and values beyond Int32 give
             // false.
             Convert.ToInt32(message);
             return true;
         }
         catch
         {
             return false;
         }
     }

     public string Getpcword()
     {

         // The machine code is the MD5 of the disk model, the processor id and myname with the
         // md5_ prefix stripped, leaving 32 hex characters; a failed WMI query contributes unknow
         // instead.
         string mach =GetDiskID()+ GetCpuID() + myname;
         string mach1=getmd5(mach).Substring(4);
         return mach1;
     }
     public string Getregword(string pcword)//注册函数
     {

         // Hashes the machine code again with myname appended and strips the prefix the same way;
         // regcheck compares the stored word with this result.
         string balm=pcword+ myname;
         string balm1 =getmd5(balm).Substring(4);
         return balm1;
     }
  
    
     public   string   GetDiskID()
     {
         string   strRet;
         try
         {
             strRet = "";
             // The loop overwrites strRet for each drive, so the model of the last drive
             // enumerated is returned; no drives give an empty string and any WMI exception gives
             // unknow.
             ManagementClass   mc   =   new   ManagementClass("Win32_DiskDrive");
             ManagementObjectCollection   moc1   =   mc.GetInstances();
             foreach(ManagementObject mo1 in moc1)
             {
                 strRet = (string)mo1.Properties["Model"].Value;
             }
             moc1 = null;
             mc = null;
             return strRet;
         }
         catch
         {
             strRet = "unknow";
             return strRet;
         }
     }

     public   string   GetCpuID()
     {
         string   strRet;
         try
         {
             strRet = "";
             // Same pattern for processors: the ProcessorId of the last one enumerated, or unknow
             // on any exception, including one whose ProcessorId is null.
             ManagementClass   mc   =   new   ManagementClass("Win32_Processor");
             ManagementObjectCollection   moc   =   mc.GetInstances();
             foreach(ManagementObject mo in moc)
             {
                 strRet   =   mo.Properties["ProcessorId"].Value.ToString();
             }
             moc = null;
             mc = null;
             return strRet;
         }
         catch
         {
             strRet = "unknow";
             return strRet;
         }
     }


     /// <summary>
     /// Joins two tables in memory on the comma-separated columns FJS of First and SJS of Second,
     /// paired by position. The result has all columns of First followed by those of Second; a
     /// Second column whose name First already has is added with _Second and removed at the end, so
     /// that value comes from First. Each First row yields one row per matching Second row; with no
     /// match ty=1 keeps it with the Second columns null, any other ty drops it. Example: {id,name}
     /// joined with {id,score} on id gives {id,name,score}.
     /// </summary>
     public DataTable dt_join( DataTable First, DataTable Second, string FJS, string SJS,int ty=0)
     {
             // 取得"关连字段"运算式
             string[] Format1 = FJS.Split(',');
             string[] Format2 = SJS.Split(',');
             // 创建虚构的DataTable对象, 名称为"Join"
             DataTable joinTable = new DataTable("Join");
             // 创建虚构的DataSet
             using (DataSet joinDataSet = new DataSet())
             {
                 try
                 {
                     // 通DataSet效能以复制的DataTable加入关连, 如此可省去不需要的动作
                     joinDataSet.Tables.AddRange(new DataTable[] { First.Copy(), Second.Copy() });
                     // FJS and SJS must list the same number of columns. The relation is built
                     // without constraints, so duplicate keys on either side are allowed and every
                     // pairing yields a row.
                     DataColumn[] parentcolumns = new DataColumn[Format1.Length];
                     // 加入关连(2种字段先结合, 在用Where過濾)
                     for (int i = 0; i < parentcolumns.Length; i++)
                     {
                         parentcolumns[i] = joinDataSet.Tables[0].Columns[Format1[i]];
                     }
                     DataColumn[] childcolumns = new DataColumn[Format2.Length];
                     for (int i = 0; i < childcolumns.Length; i++)
                     {
                         childcolumns[i] = joinDataSet.Tables[1].Columns[Format2[i]];
                     }

                     // 建立DataRelation
                     DataRelation relation = new DataRelation(string.Empty, parentcolumns, childcolumns, false);
                     // 不禁制产生Constraint
                     joinDataSet.Relations.Add(relation);
                     // 先将DataTable 定义补齐, 否则会只有joinDataSet.Tables[0]的结构会被加入于joinTable, 用途<==> 较传统的Join
                     for (int i = 0; i < First.Columns.Count; i++)
                     {
                         joinTable.Columns.Add(First.Columns[i].ColumnName, First.Columns[i].DataType);
                     }
                     for (int i = 0; i < Second.Columns.Count; i++)
                     {
                         if (!joinTable.Columns.Contains(Second.Columns[i].ColumnName))
                             joinTable.Columns.Add(Second.Columns[i].ColumnName, Second.Columns[i].DataType);
                         else
                             joinTable.Columns.Add(Second.Columns[i].ColumnName + "_Second", Second.Columns[i].DataType);
                     }

                     // 载入资料
                     joinTable.BeginLoadData();
                     foreach (DataRow firstRow in joinDataSet.Tables[0].Rows)
                     {
                         DataRow[] childRows = firstRow.GetChildRows(relation);
                         object[] parentarray = firstRow.ItemArray;
                         if (childRows != null && childRows.Length > 0)
                             // 若有子行
                             foreach (DataRow childRow in childRows)
                             {
                                 object[] childarray = childRow.ItemArray;
                                 // Parent values fill the front of the row and child values
                                 // follow, matching the column order built above.
                                 object[] joinarray = new object[parentarray.Length + childarray.Length];
                                 Array.Copy(parentarray, 0, joinarray, 0, parentarray.Length);
                                 Array.Copy(childarray, 0, joinarray, parentarray.Length, childarray.Length);
                                 // 将主资料表及次资料表没重复的字段填入joinTable
                                 joinTable.LoadDataRow(joinarray, true);
                             }
                         else
                             // 若没有found child row, 以姑且地补空的吧...., 用于Left [Outer] Join的情况
                             if (ty == 1)
                             {
                                 // The shorter array leaves the Second columns null in the loaded
                                 // row.
                                 object[] joinarray = new object[parentarray.Length];
                                 Array.Copy(parentarray, 0, joinarray, 0, parentarray.Length);
                                 // 将主资料表及次资料表没重复的字段填入joinTable
                                 joinTable.LoadDataRow(joinarray, true);
                             }

                     }// foreach(DataRow firstRow ...)
                     // 把重复的字段移除
                     for (int i = joinTable.Columns.Count - 1; i >= 0; i--)
                     {
                         // Removes every column whose name contains _Second after its first
                         // character, walking backwards so each removal does not shift the columns
                         // still to check.
                         if (joinTable.Columns[i].ColumnName.IndexOf("_Second") > 0)
                             joinTable.Columns.Remove(joinTable.Columns[i].ColumnName);
                     }
                     joinTable.EndLoadData();
                 }
                 finally
                 {
                     // 清除DataSet, 并释放占用资源
                     if (joinDataSet != null) 
                         joinDataSet.Dispose();
                 }
             }

             return joinTable;
     }

     /// <summary>
     /// Registers the database's user tables in ff_listxm: names starting with cs_ or cd_ are
     /// inserted as lb=2 entries with a running bh and datatype 1, or marked datatype 1 when
     /// already present. The schema is read through the OLE DB connection whatever contype is,
     /// while the ff_listxm reads and writes go through the system connection. initialize_getdtB
     /// then registers the columns.
     /// </summary>
     public void initialize_getdt(){
         if (OleDbcon ==null){OleDbcon =new OleDbConnection(System.Configuration.ConfigurationManager.AppSettings["OleDbconstr"]);}
        if (OleDbcon.State.ToString( )!="Open"){OleDbcon.Open();}
        DataTable dt=OleDbcon.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,new object[] { null, null, null, "Table" });
         int bm=0;
         string sttb;
         foreach (System.Data.DataRow dtr in dt.Rows)
         {
             sttb=dtr["TABLE_NAME"].ToString(); 
             if (sttb.Substring (0,3)=="cs_"||sttb.Substring(0, 3) == "cd_"){
                // bm counts only matching tables, so bh follows their order in the schema listing,
                // the first cs_ or cd_ table getting 1; names shorter than three characters make
                // Substring throw.
                bm=bm+1;
                int p1=getid("Select id from ff_listxm where lb=2 and tword='"+sttb+"'");
                 string sql;
                if  (p1==0){ sql="insert into ff_listxm (lb,bh,tword,datatype) values(2,"+bm+",'"+sttb+"',1)" ;} else{sql="update ff_listxm set datatype=1 where id="+p1;}
                 p1=runsql(sql);
              }
         }
         OleDbcon.Close();
         initialize_getdtB();
     }

     //该函数在initialize_getdt()调用
     public void initialize_getdtB(){
         runsql("update ff_listxm set tword=LCASE(tword)");
     if (OleDbcon ==null){OleDbcon =new OleDbConnection(System.Configuration.ConfigurationManager.AppSettings["OleDbconstr"]);}
    if (OleDbcon.State.ToString( )!="Open"){OleDbcon.Open();}

        DataTable dt=getdt("select * from ff_listxm where lb=2 and not(tword is null)");
         int bm=0;
         string stb,bmm,sttb;
         int p1,p2,bmtemp;
         foreach (System.Data.DataRow dtr in dt.Rows)
         {
             stb=dtr["tword"].ToString().ToLower();;bmm=Convert.ToString(dtr["bm"]);
             // For each registered table the column schema is read and sorted by ORDINAL_POSITION,
             // and each column gets an lb=3 row keyed by the table's bm (stored in fbm) and the
             // column name; an existing row only has datatype and maxlen refreshed.
             DataTable dt2 =OleDbcon.GetOleDbSchemaTable(OleDbSchemaGuid.Columns,new object[] { null, null,stb }) ;  //表名
             dt2.DefaultView.Sort="ORDINAL_POSITION";dt2=dt2.DefaultView.ToTable();
             bmtemp=0;
             foreach (System.Data.DataRow dtr2 in dt2.Rows)
             {
                 bmtemp=bmtemp+1;
                 sttb=dtr2["COLUMN_NAME"].ToString().ToLower() ;
                 // CHARACTER_MAXIMUM_LENGTH is null for columns without a character length, giving
                 // maxlen 0.
                 int maxlen = dtr2["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value ? Convert.ToInt16(dtr2["CHARACTER_MAXIMUM_LENGTH"]) : 0;
                 p1=getid("Select id from ff_listxm where lb=3 and fbm='"+bmm+"' and tword='"+sttb +"'");
                 string sql;
                 
                 // New rows get bh 0.1, 0.2, 0.3 and 0.4 for id, xh, bh and bm so these sort ahead
                 // of the other columns, which take their position 1, 2, 3 and so on; datatype
                 // keeps the OLE DB DATA_TYPE code that initialize maps back to SQL types.
                 if  (p1==0){ sql="insert into ff_listxm (lb,bh,fbm,tword,datatype,maxlen) values(3,"+ (sttb=="id"?0.1:( sttb=="xh"?0.2:(sttb=="bh"?0.3:(sttb=="bm"?0.4:bmtemp)  )  )  )  +",'"+bmm+"','" +dtr2["COLUMN_NAME"].ToString() +"',"+dtr2["DATA_TYPE"].ToString()+","+maxlen+")" ;} else{sql="update ff_listxm set datatype="+dtr2["DATA_TYPE"].ToString()+",maxlen="+maxlen+" where id="+p1;}
                 p1=runsql(sql);
             }
         }

         OleDbcon.Close();
     }


     /// <summary>
     /// Recreates the data database from the ff_listxm metadata, which is read first. The OLE DB
     /// file under path+App_Data is deleted and created anew through ADOX, or for contype 2 the
     /// MySQL database ffzxdata is dropped and created through MySqlrootconstr. Each registered
     /// table with a title gets id, xh, bm and bh, then one column per lb=3 row whose fbm contains
     /// the table's bm, in bh order, and is filled with default values; mcjclear runs last.
     /// </summary>
     public void initialize(string path="")
     {

         DataTable dt=getdt("select * from ff_listxm where lb=2 and datatype=1 and not(title is null)");
         string tb,tbb,val,sql;
         int p;
         //代码执行的错误在服务器调试是无法看到的，而且以下的语句很难确定问题在哪里。直接原因在于：语句格式、数据在语句中的格式、表中字段的类型与写入类型不统一
        if (contype == 1)
        {
             File.Delete(path+"App_Data\\ffzxdata.mdb");
             Catalog MyCat2= new Catalog();
             // Engine Type=5 creates the Jet 4.0 format that the Microsoft.Jet.OLEDB.4.0 provider
             // opens.
             MyCat2.Create("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +path+"App_Data\\ffzxdata.mdb;Jet OLEDB:Engine Type=5");
        }else if (contype ==2 ) {
            MySqlConnection  conMysql=new MySqlConnection(System.Configuration.ConfigurationManager.AppSettings["MySqlrootconstr"]);
           conMysql.Open();
           // Dropping fails when the database does not exist yet; that error is ignored so a first
           // run also goes through.
           try{MySqlCommand cmd=new MySqlCommand("drop DATABASE ffzxdata;",conMysql);cmd.ExecuteNonQuery() ;}catch{}
          MySqlCommand cmd2=new MySqlCommand("CREATE DATABASE ffzxdata;",conMysql);
          cmd2.ExecuteNonQuery() ;
          conMysql.Close();
        }

        object con =getcon(false);
         foreach (System.Data.DataRow dr in dt.Rows)
         {
             tb=dr["tword"].ToString();  //表名
            if (contype == 1)
             {
                 OleDbCommand cmd=new OleDbCommand("create table "+tb+"(id AUTOINCREMENT(1,1),xh int,bm varchar(50),bh int)",(OleDbConnection)con);
                 cmd.ExecuteNonQuery();
                 cmd.CommandText="alter table "+tb+" ADD Constraint  PrimaryKey primary key(id)";cmd.ExecuteNonQuery();
             }else{
                MySqlCommand cmd2=new MySqlCommand("create table "+tb+"(id int auto_increment, xh int,bm varchar(50),bh int, primary key(id))engine=myisam default charset utf8",(MySqlConnection)con);
                 cmd2.ExecuteNonQuery();
             }
             DataTable dt2 =getdt("select * from ff_listxm where lb=3 and instr(fbm,'"+dr["bm"]+"')>0 and not(datatype is null) Order by bh");
             foreach (System.Data.DataRow dtr in dt2.Rows)
             {
                 tbb=dtr["tword"].ToString().ToLower() ;  //字段名
                 // The four base columns are created with the table, so only the other fields are
                 // added here.
                 if (tbb!="id" && tbb!="xh" && tbb!="bm" && tbb!="bh")
                 {
                     val=Convert.ToString(dtr["datatype"]);
                     int maxlen = dtr["maxlen"] != DBNull.Value ? Convert.ToInt16(dtr["maxlen"]) : 0;
                     if (contype == 1)
                     {
                         // Maps the OLE DB type codes stored by initialize_getdtB: 2 smallint, 3
                         // int, 5 floating point, 7 date-time, 11 boolean, 130 text (varchar of
                         // maxlen, or unbounded text when maxlen is 0), 128 binary, anything else
                         // varchar(50).
                         val= val=="2"?"smallint":val=="3"?"int":val=="5"?"Float":val=="7"?"smalldatetime":val=="11"?"bit":val=="130"?(maxlen==0?"text":"varchar("+maxlen+")"):val=="128"?"image":"varchar(50)" ;
                         OleDbCommand cmd=new OleDbCommand("Alter table "+tb+" add column "+tbb+" "+val,(OleDbConnection)con);
                         cmd.ExecuteNonQuery();
                     }else{
                        // The same codes mapped to MySQL types.
                        val= val=="2"?"smallint":val=="3"?"int":val=="5"?"double":val=="7"?"datetime":val=="11"?"tinyint(1)":val=="130"?(maxlen==0?"longtext":"varchar("+maxlen+")"):val=="128"?"longblob":"varchar(50)" ;
                        MySqlCommand cmd=new MySqlCommand("Alter table "+tb+" add column "+tbb+" "+val,(MySqlConnection)con);
                         cmd.ExecuteNonQuery();
                     }
                 }

                 // dfvalue is a comma list of defaults for this field, base columns included:
                 // value i goes to the row with id i+1, updating it when present and otherwise
                 // inserting a row holding only this field, which relies on new ids counting up
                 // from 1 in insert order. userpass values go through getmd5. Example: 'a,b' gives
                 // row 1 'a' and row 2 'b'.
                 val=dtr["dfvalue"].ToString(); //数据内容
                 if (val!="")
                 {
                     string[] dfval=val.Split(',');
                     for (int i=0;i<=dfval.Length-1;i++)
                     {
                         p=getid("select id from " + tb +" where id="+(i+1) ,con);
                         if (p==0){ sql="insert into "+ tb +" ("+tbb+") values('"+(tbb=="userpass"?getmd5(dfval[i]):dfval[i])+"')"; }
                         else{ sql="update "+tb+" set "+tbb+"='"+(tbb=="userpass"?getmd5(dfval[i]):dfval[i])+"'" + " where id="+p; }                        
                         if (contype == 1)
                         {
                        OleDbCommand cmd=new OleDbCommand(sql,(OleDbConnection)con);
                         cmd.ExecuteNonQuery();
                         }else{
                        MySqlCommand cmd2=new MySqlCommand(sql,(MySqlConnection)con);
                         cmd2.ExecuteNonQuery();
                        }
                     }
                 }

            }
         }       
        closecon(con,false);
        mcjclear();//清除成绩表内的记录
    }
    //该函数在initialize()中调用
    public void mcjclear()
    {
        // Drops ff_mj, ignoring the error when it is missing, and recreates it with cs_dj's
        // columns and no rows, then makes id an auto-increment primary key. On OLE DB, SELECT INTO
        // with a false condition copies only the structure, and id is dropped and added again as
        // AutoIncrement.
        try {runsql("drop table ff_mj"); } catch{}
        if (contype == 1)
        {
            runsql("SELECT * INTo ff_mj FROM cs_dj WHERE 1=2");
            runsql ("ALTER TABLE ff_mj DROP COLUMN id"); 
            runsql ("ALTER TABLE ff_mj ADD id AUTOINCREMENT(1,1)"); 
            runsql ("alter table ff_mj ADD Constraint  PrimaryKey primary key(id)");            
        }else{
            // CREATE TABLE ... SELECT with where 0 copies only the columns; the key and
            // auto_increment are added afterwards.
            runsql ("create table ff_mj select * from cs_dj where 0");
            runsql ("alter table ff_mj add primary key(id)");
            runsql ("alter table ff_mj change id id int(10) not null auto_increment");            
        }
    }


    // 把OLDB中数据复制到MySql中
    public void DbOletoMySql(string path="")
    {
        //描述:MSAccess数据库向MySQL数据库表中迁移数据

        MySqlDataAdapter myda;
        // Copies every OLE DB table whose name does not start with ~TMP into a freshly created
        // MySQL database ffzxdata, dropped and recreated through MySqlrootconstr. Each table is
        // created with id and xh and then given each column, its OLE DB type code mapped as in
        // initialize. Rows are copied one by one: an insert with the source id fixes the key so
        // ids match the source, then that row is loaded through an adapter, its values are set and
        // Update writes them.
        OleDbDataAdapter odap;
        string tb,tbb,val,sql;
        int p;
        //创建mysql链接

        //重新建一个数据库
        MySqlConnection conMysql=new MySqlConnection(System.Configuration.ConfigurationManager.AppSettings["MySqlrootconstr"]);
           conMysql.Open();
           try{MySqlCommand cmd=new MySqlCommand("drop DATABASE ffzxdata;",conMysql);cmd.ExecuteNonQuery() ;}catch{}
           try{MySqlCommand cmd2=new MySqlCommand("CREATE DATABASE ffzxdata;",conMysql);cmd2.ExecuteNonQuery() ;}catch{}
           conMysql.Close();

        conMysql = new MySqlConnection(System.Configuration.ConfigurationManager.AppSettings["MySqlconstr"]);
        conMysql.Open();

        //创建ACCESS链接
        OleDbConnection conAccess = new OleDbConnection(System.Configuration.ConfigurationManager.AppSettings["OleDbconstr"]);
        conAccess.Open();
        DataTable dt = conAccess.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });
        MySqlCommand cmdMysql = new MySqlCommand();
        cmdMysql.Connection = conMysql;
        DataRow dr, dr1;
        //遍历Access中所有表
        foreach (DataRow dr4 in dt.Rows)
        {
            tb=dr4["table_name"].ToString();//表名
            if (tb.Substring(0,4) != "~TMP")
            {
                cmdMysql.CommandText = "create table " + tb + "(id int auto_increment, xh int, primary key(id))engine=myisam default charset utf8";
                cmdMysql.ExecuteNonQuery();

                DataTable dt2 =conAccess.GetOleDbSchemaTable(OleDbSchemaGuid.Columns,new object[] { null, null,tb }) ;
                dt2.DefaultView.Sort="ORDINAL_POSITION";dt2=dt2.DefaultView.ToTable();
                //遍历Access中当前表的所有列
                 string cols = "id,xh";
                 foreach (DataRow dtr in dt2.Rows)
                 {
                     tbb = dtr["COLUMN_NAME"].ToString().ToLower();  //字段名
                     if (tbb != "id" && tbb != "xh")
                     {
                         val = dtr["DATA_TYPE"].ToString();
                         int maxlen = dtr["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value ? Convert.ToInt16(dtr["CHARACTER_MAXIMUM_LENGTH"]) : 0;
                         val=val=="2"?"smallint":val=="3"?"int":val=="5"?"double":val=="7"?"datetime":val=="11"?"tinyint(1)":val=="130"?(maxlen==0?"longtext":"varchar("+maxlen+")"):val=="128"?"longblob":"varchar(50)" ;
                         cmdMysql.CommandText = "Alter table " + tb + " add column " + tbb + " " + val;
                         cmdMysql.ExecuteNonQuery();
                         cols = cols + ',' + tbb;
                     }
                 }
                 

                 //遍历Access中当前表的所有记录
                 DataTable dt21 = new DataTable();
                 // cols lists id, xh and every added column in ordinal order, so the source query
                 // reads exactly the columns created in MySQL.
                 odap = new OleDbDataAdapter("select " + cols + " from " + tb + " order by id", conAccess);
                 odap.Fill(dt21);
                 foreach (DataRow  srcdr in dt21.Rows)
                 {
                     cmdMysql.CommandText = "insert into " + tb + " (id,xh) values (" + srcdr["id"] + ",0)";
                    cmdMysql.ExecuteNonQuery();
                    myda = new MySqlDataAdapter("select " + cols + " from " + tb + " where id=" + srcdr["id"], conMysql);
                    MySqlCommandBuilder cmdb = new MySqlCommandBuilder(myda);
                    DataTable dt3 = new DataTable();  
                    myda.Fill(dt3);
                    dr1 = dt3.Rows[0];                 
                     //遍历当前行的所有列
                    foreach (DataRow  drr in dt2.Rows)
                    {
                        tbb=drr["COLUMN_NAME"].ToString().ToLower();//值
                        if (tbb != "id" && srcdr[tbb]!=DBNull .Value)
                        {
                            val = drr["DATA_TYPE"].ToString();  //字段类型
                            // Type code 7 marks date columns, whose values are set as
                            // MySqlDateTime for the MySQL adapter.
                            if (val == "7")
                            {
                                dr1[tbb] = new MySqlDateTime ( Convert.ToDateTime (( srcdr[tbb])));
                            }
                            else
                            {
                                dr1[tbb] = srcdr[tbb] ;
                            }
                        }
                    }
                     myda.InsertCommand=cmdb.GetInsertCommand() ;
                     // The loaded row is Modified after the assignments, so Update sends the
                     // UPDATE the command builder generates for it.
                     myda.Update(dt3);                 
                 }
                 
            }
        }
 
        conAccess.Close();
        conMysql.Close();
    }

    //把MySql中数据复制到Oledb中
    public void MySqltoOleDb(string path=null,string serverpath=null)
    {
        // Exports the MySQL database ffzxdata into a new Access file at path, by default
        // App_Data\ffzxdata_mysql.mdb under the site, the reverse of DbOletoMySql; start and end
        // are appended to log.txt in serverpath through writelog.
        writelog("MySqltoOleDb:", 1, serverpath);
        if (path== null) { path = Server.MapPath("~/App_Data/ffzxdata_mysql.mdb"); }
        GC.Collect();File.Delete(path);           
        MySqlDataAdapter myda;
        OleDbDataAdapter odap;
        string tb,tbb,val,sql;

        //重新建一个数据库密码为空                
        Catalog MyCat2= new Catalog();
        MyCat2.Create("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +path +";Jet OLEDB:Engine Type=5");
        OleDbConnection conAccess = new OleDbConnection("Provider=Microsoft.Jet.OleDb.4.0; Data Source=" + path);
        conAccess.Open();
        MySqlConnection conMysql = new MySqlConnection(System.Configuration.ConfigurationManager.AppSettings["MySqlconstr"]);
        conMysql.Open();
        DataTable dt = new DataTable();
        myda = new MySqlDataAdapter("select table_name from information_schema.tables where TABLE_SCHEMA='ffzxdata'", conMysql);
        myda.Fill(dt);

        OleDbCommand cmdAccess = new OleDbCommand();
        cmdAccess.Connection = conAccess;
        foreach (DataRow dr2 in dt.Rows)
        {
            tb=dr2["table_name"].ToString();//表名
            if (tb.Substring(0,4) != "~TMP")
            {
                cmdAccess.CommandText = "create table " + tb + "(id AUTOINCREMENT(1,1),xh int)";
                cmdAccess.ExecuteNonQuery();

                // The key is named PrimaryKey, the constraint name refreshid drops.
                cmdAccess.CommandText = "alter table " +tb+" ADD Constraint  PrimaryKey primary key(id)";cmdAccess.ExecuteNonQuery();
                DataTable dt2 = new DataTable();
                sql="select * from information_schema.columns where table_name='" + tb + "'";
                myda = new MySqlDataAdapter(sql, conMysql);//表名
                myda.Fill(dt2);
                dt2.DefaultView.Sort="ORDINAL_POSITION";dt2=dt2.DefaultView.ToTable();
                 string cols = "id,xh";
                 foreach (System.Data.DataRow dtr in dt2.Rows)
                 {
                     tbb = dtr["COLUMN_NAME"].ToString().ToLower();  //字段名
                     if (tbb != "id" && tbb != "xh")
                     {
                         val = dtr["DATA_TYPE"].ToString();
                         // Only varchar columns carry a length; other MySQL type names are renamed
                         // where Access differs (double to Float, datetime to smalldatetime,
                         // tinyint to bit, longblob to image) and otherwise passed through.
                         int maxlen = val == "varchar" && dtr["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value ? Convert.ToInt16(dtr["CHARACTER_MAXIMUM_LENGTH"]) : 0;
                         val=val=="double"?"Float":val=="datetime"?"smalldatetime":val=="tinyint"?"bit":val=="varchar"?(maxlen==0?"text":"varchar("+maxlen+")"):val=="longblob"?"image":val;
                         cmdAccess.CommandText = "Alter table " + tb + " add column " + tbb + " " + val;
                         cmdAccess.ExecuteNonQuery();
                         cols = cols + ',' + tbb;
                     }
                 }

                 DataTable dt21 = new DataTable();
                 myda = new MySqlDataAdapter("select " + cols + " from " + tb + " order by id",conMysql);
                 myda.Fill(dt21);
                 foreach (System.Data.DataRow srcdr in dt21.Rows)
                 {
                     cmdAccess.CommandText = "insert into " + tb + " (id,xh) values (" + srcdr["id"] + ",0)";
                     cmdAccess.ExecuteNonQuery();
                     
                     odap = new OleDbDataAdapter("select " + cols + " from " + tb + " where id=" + srcdr["id"], conAccess);
                     OleDbCommandBuilder cmdb = new OleDbCommandBuilder(odap);  
                     DataTable dt3 = new DataTable(); 
                     odap.Fill(dt3);
                     DataRow dr1 = dt3.Rows[0];                  
                     //遍历当前行的所有列
                     foreach (DataRow drr in dt2.Rows)
                     {
                         tbb = drr["COLUMN_NAME"].ToString().ToLower();//值
                         if (tbb != "id" && srcdr[tbb]!=DBNull .Value)
                         {
                             val = drr["DATA_TYPE"].ToString();  //字段类型
                             if (val == "7")
                             {
                                 dr1[tbb] = srcdr[tbb];
                             }
                             else
                             {
                                 dr1[tbb] = srcdr[tbb];
                             }
                         }
                     }
                     odap.InsertCommand = cmdb.GetInsertCommand();
                     odap.Update(dt3);
                 }
            }
        }
        conMysql.Close();
        conAccess.Close();
        writelog("MySqltoOleDb_end:", 1, serverpath);
    }

   //该函数在1~9转换时使用
    public string wordtonum(string str)
    {
        return str.Replace("A", "1").Replace("B", "2").Replace("C", "3").Replace("D", "4").Replace("E", "5").Replace("F", "6").Replace("G", "7").Replace("H", "8").Replace("I", "9");
    }

    //该函数用于把列编号编为列名
    public string numtoword(string str)
    {
        // Inverse mapping: '120' gives 'AB0', since 0 has no letter.
        return str.Replace("1", "A").Replace("2", "B").Replace("3", "C").Replace("4", "D").Replace("5", "E").Replace("6", "F").Replace("7", "G").Replace("8", "H").Replace("9", "I");
    }


   public string GetPrimaryKeyName (string str)//获取主键
   {
       return null;//缺陷地方，应该有数据库连接对象
   }

   public int  getsetcon()
   {
       // 1 becomes 2 and any other value 1; the new value is saved to web.config and returned,
       // while this instance keeps its old contype.
       int nextcontype=(contype==1)?2:1;
       writeconfig("contype",Convert.ToString (nextcontype));  //保存设置后的类型
       return nextcontype;
   } 

    //该函数用于在Appsetting段添加，删除和设置键值对
    public void writeconfig( string keyname, string value)
    {
        //一定要记得加载System.Web.Configuration;空间，否则 WebConfigurationManger不存在
        System.Configuration.Configuration config = WebConfigurationManager.OpenWebConfiguration(System.Web.HttpContext.Current.Request.ApplicationPath);
        // Opens web.config of the current request's application, so a live HttpContext is
        // required; the key is removed and added again, and Minimal mode saves only changed
        // settings.
        AppSettingsSection appSetting = (AppSettingsSection)config.GetSection("appSettings");
        if (appSetting.Settings[keyname] != null)
        {
            appSetting.Settings.Remove(keyname);
        }

        //此地方一定要是appSetting.Settings.Add(key,value);而不能是config.AppSettings.Settings.Add(key,value);
        appSetting.Settings.Add(keyname, value);
        config.Save(ConfigurationSaveMode.Minimal);
    }

    //该函数用于保存日志
    public void writelog( string value, int ty = 0, string fpt = null)
    {
        // With no folder given the site root is used; when that lookup fails, or the folder or
        // value is empty, nothing is written.
        if (fpt == null) {try{fpt = Server.MapPath("~");}catch { }} //取得网站根目录{}
        if ((fpt ?? "") != "")
        {
            if ((value ?? "") != "")
            {
                // Adding a backslash and collapsing a doubled one leaves exactly one separator
                // whether or not fpt already ended with one.
                fpt = (fpt+"\\").Replace("\\\\", "\\") +"log.txt";
                FileStream pp;
                // ty 0 replaces log.txt with this single line; any other ty appends, but once the
                // file is over 2048 bytes it is copied over log.bak and log.txt starts empty
                // again.
                if (ty == 0) { pp = new FileStream(fpt, FileMode.Create, FileAccess.Write); }
                else { pp = new FileStream(fpt, FileMode.Append, FileAccess.Write); if (pp.Length > 2048) { pp.Close(); File.Copy(fpt, fpt.Replace("txt", "bak"), true); pp = new FileStream(fpt, FileMode.Create, FileAccess.Write); } }
                StreamWriter sw = new StreamWriter(pp);          // 创建写入对象
                // Each line holds the current time, a full-width space and the value.
                sw.WriteLine (DateTime.Now + ":　" + value);
                sw.Close();						// 关闭此文件
                pp.Close();
            }
        }
        
    }

    //根据cs_xy表将cs_dj表中的xyid、xyfz、xyxh初始化
    public void xyidtodj()
    {
        string sql;
        DataTable dtq, dtq2;
        // Collects cs_dj id, cs_xy id, xyfz and xyxh through two joins, one reaching cs_cs through
        // cs_px prefixes and one matching cs_cs codes listed in cs_xy.csbm, written with +
        // concatenation for OLE DB and CONCAT for MySQL.
        if (contype == 1)
        {
            sql="select cs_dj.id,cs_xy.id as xyid,cs_xy.xyfz,cs_xy.xyxh from ((cs_xy INNER JOIN cs_px on ','+cs_xy.csbm+',' like '%,'+cs_px.bm+',%') INNER JOIN cs_cs on cs_cs.bm like cs_px.bm+'%') INNER JOIN cs_dj on cs_dj.usersfh=cs_xy.usersfh where cs_dj.csbm=cs_cs.bm";
            dtq=getdt(sql);
            sql="select cs_dj.id,cs_xy.id as xyid,cs_xy.xyfz,cs_xy.xyxh from (cs_xy INNER JOIN cs_cs on ','+ cs_xy.csbm+',' like '%,'+cs_cs.bm+',%') INNER JOIN cs_dj on cs_dj.usersfh=cs_xy.usersfh where cs_dj.csbm=cs_cs.bm";
            dtq2=getdt(sql);
        }else{
            sql="select cs_dj.id,cs_xy.id as xyid,cs_xy.xyfz,cs_xy.xyxh from ((cs_xy INNER JOIN cs_px on CONCAT(',',cs_xy.csbm,',') like CONCAT('%,',cs_px.bm,',%')) INNER JOIN cs_cs on cs_cs.bm like CONCAT(cs_px.bm,'%')) INNER JOIN cs_dj on cs_dj.usersfh=cs_xy.usersfh where cs_dj.csbm=cs_cs.bm";
            dtq=getdt(sql);
            sql="select cs_dj.id,cs_xy.id as xyid,cs_xy.xyfz,cs_xy.xyxh from (cs_xy INNER JOIN cs_cs on CONCAT(',', cs_xy.csbm,',') like CONCAT('%,',cs_cs.bm,',%')) INNER JOIN cs_dj on cs_dj.usersfh=cs_xy.usersfh where cs_dj.csbm=cs_cs.bm";
            dtq2=getdt(sql);
        }
          
        foreach (System.Data. DataRow dtr in dtq2.Rows)
        {
           // Both queries return the same columns, so ImportRow copies every value. A cs_dj id
           // matched by both is updated last from its second-query row, whose values remain.
           dtq.ImportRow(dtr);
        }
     
        object con=getcon(false);
        foreach (System.Data.DataRow dtr in dtq.Rows){          
           // Null xyfz or xyxh is written as SQL null; the other values are inserted as their
           // text.
           sql="update cs_dj set xyid="+dtr["xyid"]
                +",xyfz="+(dtr["xyfz"] == DBNull.Value? "null" : dtr["xyfz"])
                +",xyxh="+(dtr["xyxh"] == DBNull.Value? "null" : dtr["xyxh"])
                +" where id="+dtr["id"];
              
          if (contype == 1)
          {
              OleDbCommand cmd=new OleDbCommand(sql,(OleDbConnection)con);
              cmd.ExecuteNonQuery();
          }else{
             MySqlCommand cmd=new MySqlCommand(sql,(MySqlConnection)con);
              cmd.ExecuteNonQuery();
          }
        }
        closecon(con,false);
    }

    public string[] getrandom(string[] am)
    {
        Random ed = new Random();
        // Swaps each position with a randomly chosen position anywhere in the array, changing the
        // array passed in and returning that same array; a new Random seeded from the clock is
        // made on every call.
        for (int i = 0, j; i < am.Length; i++) { j = ed.Next(0, am.Length); string k = am[j]; am[j] = am[i]; am[i] = k; }
        return am;
    }


    public DataTable stbtosjdt(string stb)
    {
        // Reads rows by id from the table named in stb, which splits on the literal text @/A into
        // the table name, a number and a '/' list. List entries after the first split on '_', and
        // their third part is a ';' list of ids; each id is fetched with select * and appended to
        // one table. Example: 't@/A2@/Ax/1_a_3;7/2_b_9' returns rows 3, 7 and 9 of t. A null stb
        // gives null.
        if (stb==null) return null;
        
        string[] mstb =Regex.Split(stb, @"@/A");
        string myb=mstb[0];                 //表名
        // A non-numeric number part, or a non-numeric first '_' part of an entry, throws
        // FormatException.
        int wvnum=Convert.ToInt16(mstb[1]);
        DataTable dt = new DataTable();
        object con =getcon(false);
        string[] mbs=Regex.Split(stb, @"@/A")[2].Split('/');
        for (int i=mbs.Length -1,jj=1;jj<= i;jj++)
        {
            string mb = mbs[jj];
            Convert.ToInt16 (mb.Split('_')[0]);
            string  wk = mb.Split('_')[2];
            string[] zs = wk.Split(';');
            foreach (string dr in zs)
            {
          
                if (contype == 1)
                {
                    // Fill keeps appending to dt, so the rows for all ids end up in one table in
                    // list order.
                    OleDbDataAdapter oda=(OleDbDataAdapter) getda("select * from " + myb + " where id="+dr,con);
                    oda.Fill(dt);
                }else{
                    MySqlDataAdapter myda=(MySqlDataAdapter)getda("select * from " + myb + " where id="+dr,con);
                    myda.Fill(dt);
                }
            }
        }
        closecon(con,false);
        return dt;
    }
        
   
    public string GetTimeSpan(DateTime startTime, DateTime endTime)//返回时间差 如几天几时几分几秒
    {
        string timeSpanStr = string.Empty;
        // Joins the non-zero day, hour, minute and second parts with Chinese unit words and leaves
        // zero parts out, so 1 day 0 hours 5 minutes 3 seconds gives 1天5分钟3秒; a span under one
        // second, or a negative one, gives an empty string.
        TimeSpan ts = endTime - startTime;
        if (ts.Days > 0)
            timeSpanStr += ts.Days.ToString() + "天";
        if (ts.Hours > 0)
            timeSpanStr += ts.Hours.ToString() + "小时";
        if (ts.Minutes > 0)
            timeSpanStr += ts.Minutes.ToString() + "分钟";
        if (ts.Seconds > 0)
            timeSpanStr += ts.Seconds.ToString() + "秒";
        return timeSpanStr;
    }

    public void ff_datacopy(string serverpath=null, int ty = 0)
    {
        // Makes a rotating backup of the data file in the folder set in cs_system.copypath when
        // the stored copydate is not today's yyyy-MM-dd text, or whenever ty is 1. '[默认]' means an
        // ff_bak folder beside the site folder, and an empty path turns backups off. For contype 2
        // the MySQL data is first exported with MySqltoOleDb to App_Data\ffzxdata_mysql.mdb, which
        // is deleted afterwards.
        writelog("ff_datacopy:", 1,  serverpath);
        string bakpt, bdb, ndb, mdb;
   
        string stb = contype == 1 ? "select top 1 copypath,copydate from cs_system" : "select copypath,copydate from cs_system limit 0,1";
        DataRow dtr = getdtr(stb, null, 0);
        if (serverpath == null) serverpath=Server.MapPath("~");

        string ffdt_fzdir = dtr[0] + "";
        DirectoryInfo di = new DirectoryInfo(serverpath);
        if (ffdt_fzdir =="[默认]") { ffdt_fzdir = di.Parent.FullName + "\\ff_bak"; }
        if (ffdt_fzdir != ""){
            bdb = dtr[1] + "";
        DateTime ff_now = System.DateTime.Now; string ff_on = ff_now.ToString("yyyy-MM-dd");
        if (!Directory.Exists(ffdt_fzdir)) { Directory.CreateDirectory(ffdt_fzdir); }
        if (bdb != ff_on || ty == 1)
        {
                ndb = (serverpath + "\\").Replace("\\\\", "\\") + "App_Data\\" + (contype==1?"ffzxdata.mdb":"ffzxdata_mysql.mdb");
                if (contype ==2){MySqltoOleDb(ndb,serverpath);}
                runsql("update cs_system set copydate='" + ff_on + "'");
                string bdbn, bdbm;
            // Tiers are shifted oldest first so each file is passed on before it is overwritten:
            // on the first day of the year month01 goes to yeark01, on the first of each month
            // week01 to month01, on Mondays day02 to week01, then on every run day01 to day02 and
            // finally the current data file to day01.
            if (DateTime.Now.Month == 1 && DateTime.Now.Day == 1)
            {
                bdbn = ffdt_fzdir + "\\ffbak(month01).mdb";
                    bdbm = ffdt_fzdir + "\\ffbak(yeark01).mdb";
                if (File.Exists(bdbn)) { File.Copy(bdbn, bdbm, true); }
            }
            if (DateTime.Now.Day == 1)
            {
                bdbn = ffdt_fzdir + "\\ffbak(week01).mdb";
                    bdbm = ffdt_fzdir + "\\ffbak(month01).mdb";
                if (File.Exists(bdbn)) { File.Copy(bdbn, bdbm, true); }
            }
            if (Convert.ToInt16(DateTime.Now.DayOfWeek) == 1)
            {
                bdbn = ffdt_fzdir + "\\ffbak(day02).mdb";
                    bdbm = ffdt_fzdir + "\\ffbak(week01).mdb";
                if (File.Exists(bdbn)) { File.Copy(bdbn, bdbm, true); }
            }
                bdbn = ffdt_fzdir + "\\ffbak(day01).mdb";
                bdbm = ffdt_fzdir + "\\ffbak(day02).mdb";
            if (File.Exists(bdbn)) { File.Copy(bdbn, bdbm, true); }

                bdbn = ndb;
                bdbm = ffdt_fzdir + "\\ffbak(day01).mdb";
            if (File.Exists(bdbn)) { File.Copy(bdbn, bdbm, true); }//生成ffbak(day01).mdb 这个文件
                runsql("update cs_system set copydate='" + ff_on + "'");//复制成功后才写入，否则会丢失
                if (contype == 2) { GC.Collect(); try {File.Delete(ndb); }catch {} }//计算机处理内存中的变量资源
            }
        }
        writelog("ff_datacopy_end:", 1,  serverpath);
    }


    public void ff_Timer_cs()
    {
       // Advances rows of cs_timer with timerty 1 or 2. A row at 1 whose stdate has passed sets
       // bdate=now() and csjd=2 on the cs_cs item named by xmbm and moves to 2, or straight to 3
       // without a period. A row at 2 whose stdate plus period minutes has passed sets edate and
       // csjd=3 and moves to 3, after which it is no longer read.
       object con =getcon(false);
       DataTable dt =getdt( "select * from cs_timer where timerty>0 and timerty<3",con);
        DateTime nedate,edate;

        foreach (System.Data.DataRow dtr in dt.Rows)
        {
            if (dtr["stdate"]!=DBNull.Value){
                nedate=Convert.ToDateTime(dtr["stdate"]);
                if (Convert.ToInt16(dtr["timerty"])==1 && System.DateTime.Now >= nedate  )
                { runsql("update cs_cs set bdate=now(),csjd=2 where bm='" + Convert.ToString (dtr["xmbm"]) + "'",con) ;
                  runsql ("update cs_timer set timerty="+(dtr["period"]!=DBNull.Value?2:3)+" where id="+Convert.ToInt16 (dtr["id"]),con);
                }
                if (dtr["period"]!=DBNull.Value) 
                { double period=Convert.ToInt16 (dtr["period"]);
                 edate=nedate.AddMinutes(period);
                // timerty here is the value read before this pass, so an item started in this pass
                // is ended on a later pass at the earliest.
                if (Convert.ToInt16(dtr["timerty"]) == 2 && System.DateTime.Now >= edate)
                { runsql(   "update cs_cs set edate=now(),csjd=3 where bm='" + Convert.ToString (dtr["xmbm"]) + "'",con) ;
                   runsql ("update cs_timer set timerty=3 where id="+Convert.ToInt16 (dtr["id"]),con); } 
                }
            }
        }
       closecon(con,false);
    }

    private void Timer_Tick(Object sender, System.Timers.ElapsedEventArgs e,string tag)
    {
        // Expects tag as 'id_state_bm': state 2 writes bdate, any other state edate, and csjd
        // takes the state on the cs_cs row with that bm. The timer is stopped first so it fires
        // once.
        System.Timers.Timer myt=(System.Timers.Timer)sender;
        myt.Stop ();
        int gzid =int.Parse(tag.Split('_')[0]);
        int gzint=int.Parse(tag.Split('_')[1]);
        string gzbm =tag.Split('_')[2];
        object con=getcon(false);
        //为了避免数据库连接不能及时操作数据库，所以执行三次，每次要求写入时间为1秒
        for (int i=0;i<3;i++)
        {
            runsql("update cs_cs set "+(gzint==2?"bdate":"edate")+"=now(),csjd="+gzint+" where bm='"+gzbm+"'",con);
            System.Threading .Thread .Sleep(1000);
        }
        closecon(con,false);
    }


    //清除保存权限与筛选条件等变量
    public void clearparameter( )
    {
      Session["mainsql"]=null;
      Session["whr"]=null;
      Session["datewhr"]=null;
      Session["screenwhr"]=null;
      Session["findwhr"]=null;
      Session["sort"]=null;
    }

    public void loadall()
    {
        // Imports upload\temp.xls into every table registered in ff_listxm (lb=2, datatype=1), in
        // bh order, from a sheet named after each table, driving Excel through COM without a
        // window. The layout is the one outmb writes: field names in row 1, two more header rows,
        // data from row 4. Collected rows are inserted through dtfill, then xh is set to id where
        // it is null.
        processkill("EXCEL");
        Microsoft.Office.Interop.Excel.Application myxls = new Microsoft.Office.Interop.Excel.ApplicationClass();
        myxls.Visible = false;
        Microsoft.Office.Interop.Excel.Worksheet wSheet = null;

        string xlsMapPath = Server.MapPath("~/") + "upload\\temp.xls";
        Microsoft.Office.Interop.Excel.Workbook wBook = myxls.Workbooks.Open(xlsMapPath,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,
        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        Microsoft.Office.Interop.Excel.Sheets wSheets = wBook.Worksheets;
        Microsoft.Office.Interop.Excel.Range wRange;
        Microsoft.Office.Interop.Excel.Range myrg;

        DataTable dt,dt2,dt3;
        string gg,gg2,uu,vv;
        int p;
        int nn = 0; int cc; int maxrows = 0;int bm;
        bool ishave;
        int ii2;
        int ndate = 0, p2;
        dt = getdt("Select * from ff_listxm where lb=2 and datatype=1 order by BH");//表
        int dtcount = dt.Rows.Count;
        int p1;
        object con =getcon(false);  
        for (int i = 0; i < dtcount; i++)
        {
            System.Data.DataRow dr = dt.Rows[i];
            gg = Convert.ToString(dr["tword"]);
            ishave = false;
            try
            {
                // Worksheets[gg] throws when no sheet has that name; ishave then marks the table
                // to be skipped.
                wSheet = (Microsoft.Office.Interop.Excel.Worksheet)wBook.Worksheets[gg];//需要导入的表名
                maxrows = wSheet.UsedRange.Rows.Count;
            }

            catch{ ishave = true; }
            if (!ishave)
            {

                dt2 = getdt("Select * from ff_listxm where lb=3 and  loadxm=1 and instr(fbm,'" + dr["bm"] + "')>0 order by BH");
                int fieldcount = dt2.Rows.Count;
                string[] fields = new string[fieldcount];
                int[] fieldc = new int[fieldcount];
                for (int j = 1; j <= fieldcount; j++)
                {
                    uu = dt2.Rows[j - 1]["tword"].ToString();
                    dt2.Rows[j - 1]["bm"].ToString();
                    fields[j - 1] = uu;
                    // A field is imported only when its name fills a whole cell in row 1; its
                    // column goes into fieldc, where 0 means not found, and the usersfh column is
                    // kept in ndate for the duplicate check.
                    myrg = wSheet.Cells.Find(uu, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlLookAt.xlWhole, Type.Missing, Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);
                    if ((myrg != null) && myrg.Row == 1)
                    {
                        gg2 = myrg.get_Value(Type.Missing).ToString();
                        fieldc[j - 1] = myrg.Column;
                        if (uu == "usersfh") { ndate = myrg.Column; }
                    }
                }
                // The query returns no rows but gives dt3 the table's columns and types, which
                // drive the value conversion below and dtfill's insert.
                dt3 = getdt("Select * FROM " + gg + " where id=-1",con);//从第4行开始

                for (int j = 4; j <= maxrows; j++)
                {
                    // For these three tables a row without usersfh is skipped, as is one whose
                    // usersfh, spaces removed and upper-cased, already exists in the table; rows
                    // of the same sheet are not checked against each other, because dt3 is written
                    // only after the loop.
                    if (gg == "cs_admin" || gg == "cs_student" || gg == "cs_xy")
                    {
                        wRange = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[j, ndate];
                        if (wRange.get_Value(Type.Missing) == null) { continue; }
                        else
                        {
                            uu = wRange.get_Value(Type.Missing).ToString().Replace(" ", "").ToUpper();   //这些字段值应该有唯一性
                            p = getid("select id from " + gg + " where usersfh=@p0",con,uu);
                            if (p > 0) { continue; }
                        }
                    }
                    DataRow dr3 = dt3.NewRow();
                    for (int k = 1; k <= fieldcount; k++)
                    {
                        uu = fields[k - 1];
                        cc = fieldc[k - 1];
                        if (cc != 0)
                        {
                            string dd = dt3.Columns[uu].DataType.Name;
                            wRange = (Microsoft.Office.Interop.Excel.Range)wSheet.Cells[j, cc];//逐行取出
                            if (wRange.get_Value(Type.Missing) != null)
                            {
                                vv = wRange.get_Value(Type.Missing).ToString().Replace(" ", "");
                                // usersfh is stored lower-cased; UserPass is hashed unless it
                                // already starts with md5_; 是 and 否 become true and false in
                                // Boolean columns; text columns get the space-stripped text,
                                // MySqlDateTime columns the converted cell, other columns the raw
                                // cell value.
                                dr3[uu] = (uu == "usersfh" ? vv.ToLower() : (uu == "UserPass" && ((vv + "    ").Substring(0, 4)) != "md5_" ? getmd5(vv) : (dd == "Boolean" && vv == "是" ? (object)true : (dd == "Boolean" && vv == "否" ? (object)false : (dd == "String" ? vv : dd == "MySqlDateTime" ? new MySqlDateTime(Convert.ToDateTime(wRange.get_Value(Type.Missing))) : wRange.get_Value(Type.Missing))))));
                            }
                        }
                    }
                    dt3.Rows.Add(dr3);//写入条记录
                }
                dtfill("Select * from " + gg + " where id=-1",dt3,con);//更新表
                runsql("update " + gg + " set xh=id where xh is null",con);
            }
            // Progress is the integer percent of tables done and is sent only when it rises, Flush
            // pushing it out at once: with 3 tables the page gets 33, 66 and 100.
            p1 = ((i + 1) * 100) / (dtcount);
            if (p1 > nn)
            {
                nn = p1;
                HttpContext.Current.Response.Write("<script>" + "SetPorgressBar(" + p1 + ");" + "</script>");
                HttpContext.Current.Response.Flush();//实时刷新我们的缓冲
            }
        }
       closecon(con,false);
 
        myxls.Quit();
        myxls = null;
    }

    public void outallmb(int ty=0)
    {
        // Builds the import template: one sheet per registered table in bh order, each added after
        // the last sheet and filled by outmb, with the table's data from row 4 when ty is 1. The
        // workbook's first sheet becomes the 说明 notes sheet. The file is saved as
        // upload\xlzdload(模板).xls, overwriting without prompts, and its relative url is written to
        // the response.
        processkill("EXCEL");
        Microsoft.Office.Interop.Excel.Application myxls = new Microsoft.Office.Interop.Excel.ApplicationClass();myxls.Visible = false;
        Microsoft.Office.Interop.Excel.Workbook wBook = myxls.Workbooks.Add(true);

        Microsoft.Office.Interop.Excel.Worksheet wSheet;
        DataTable dtd = getdt("Select * from ff_listxm where lb=2 and datatype=1 order by BH");
        foreach (System.Data.DataRow dtr in dtd.Rows)
        {
            wSheet = wBook.Sheets.Add(Type.Missing, wBook.Worksheets[wBook.Sheets.Count] as Microsoft.Office.Interop.Excel.Worksheet, Type.Missing, Type.Missing) as Microsoft.Office.Interop.Excel.Worksheet;  
            DataTable dtx = null;
            if (ty == 1){ string dd = dtr["tword"].ToString();  dtx = getdt("Select * from " + dd + " order by id"); }
            // Fields with loadxm above 0 go into the template, while loadall reads only those with
            // loadxm 1.
            DataTable dtd1 = getdt("Select * from ff_listxm where lb=3 and loadxm>0 and instr(fbm,'" + dtr["bm"].ToString() + "')>0 order by BH");
            outmb(wSheet, dtx, dtd1, dtr["tword"].ToString());
        }
        wSheet = wBook.Worksheets[1] as Microsoft.Office.Interop.Excel.Worksheet;
        wSheet.Cells[1, 1] = "1、表格前三行为表头区，也是系统识别标志，用户不能修改，否则无法接收。其中第三行为数据类型标记。";
        wSheet.Cells[2, 1] = "2、从第四行开始为用户数据区，用户可以逐行写入自己的数据。写入时应注意数据类型应与第三行的标记相同";      
        wSheet.Columns.EntireColumn.AutoFit();
        wSheet.Name = "说明";
        wSheet.Select(Type.Missing);
        wSheet = wBook.Worksheets[2] as Microsoft.Office.Interop.Excel.Worksheet;
        wSheet.Select(Type.Missing);       
        myxls.DisplayAlerts = false; 
        myxls.AlertBeforeOverwriting = false;
        string appk="upload\\xlzdload(模板).xls";
        wBook.SaveAs(Server.MapPath("~/") + appk, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        myxls.Quit ();
        myxls=null;
        HttpContext.Current.Response.Write ("url:.."+"\\" + appk);
    }
    //该函数在outallmb中调用
    public void outmb(Microsoft.Office.Interop.Excel.Worksheet wSheet, DataTable dt_main, DataTable dt_xm,string shname)
    {
        // Per field, row 1 gets the name loadall searches for, row 2 the title and row 3 a type
        // marker; data rows start at 4 and the sheet takes the table's name so loadall can find
        // it.
        int p = 0;
        string kk;int b;int ii; string vv;
        foreach (System.Data.DataRow dtr in dt_xm.Rows)
        {
            p += 1;
            kk = dtr["TWORD"].ToString();
            b = Convert.ToInt16(dtr["datatype"]);
            wSheet.Cells[1, p] = dtr["TWORD"];
            wSheet.Cells[2, p] = dtr["TITLE"];
            // Codes above 5 give 是(否) for 11, ##-##-## for 7 and 文本 otherwise; 5 and below give
            // ##. Example: 3 gives [##], 130 gives [文本].
            wSheet.Cells[3, p] = "[" + (b > 5 ? (b == 11 ? "是(否)" : (b == 7 ? "##-##-##" : "文本")) : "##") + "]";
            //数据确认通过此句，表示为文本格式，如果按文本格式取出数据为Double数字，可能头尾为0的数字被处理丢掉首和尾的0
            if (b == 130) { wSheet.get_Range(wSheet.Cells[1, p], wSheet.Cells[1, p]).EntireColumn.NumberFormatLocal = "@"; }
            //下面把导出数据复至Sheet单元格上。
            if (dt_main != null) {
                for (ii = 0; ii < dt_main.Rows.Count; ii++)
                {
                    // Booleans read back as True or False and are written as 是 or 否, which loadall
                    // turns back into true and false.
                    vv = dt_main.Rows[ii][kk].ToString();
                    //数据类型为Boolean时进行判断，是真表示是，否则表示否 
                     wSheet.Cells[ii + 4, p] = (b == 11 && vv == "True") ? "是" : (b == 11 && vv == "False") ? "否" : vv;
                }
            }
        }
        // Styling runs only when at least one field was written, since the ranges end at column p.
        if (p > 0)
        {
            wSheet.get_Range(wSheet.Cells[1, 1], wSheet.Cells[3, p]).HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;//居中
            wSheet.get_Range(wSheet.Cells[1, 1], wSheet.Cells[3, p]).Borders.LineStyle = 1;//框线
            wSheet.Columns.EntireColumn.AutoFit();
            wSheet.get_Range(wSheet.Cells[1, 1], wSheet.Cells[2, p]).Interior.ColorIndex = 37; //底纹色
            wSheet.get_Range(wSheet.Cells[3, 1], wSheet.Cells[3, p]).Interior.ColorIndex = 42; //底纹色
        }
        wSheet.Name = shname;//表名=sheet名
    }

   public void outxlsmb(Microsoft.Office.Interop.Excel.Worksheet wSheet, DataTable dt_main, DataTable dt_xm)
    {
        // Fills an existing sheet whose row 1 or 2 already holds field names: each field's tword
        // is searched as a whole cell and only a match above row 3 assigns its column. For each
        // found field row 1 is rewritten with the second column of the dt_xm row and row 2 with
        // its first, and data goes from row 4.
        int cols = dt_xm.Rows.Count;
        string uu;
        int[] cs = new int[cols]; 
        int p;
        Microsoft.Office.Interop.Excel.Range rg;
        for (p = 0 ;p < cols; p++)
       {
         uu =dt_xm.Rows[p]["tword"].ToString();
         string vv =dt_xm.Rows[p]["title"].ToString();
         rg = wSheet.Cells.Find(uu, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlLookAt.xlWhole, Type.Missing, Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);
         if (rg != null && rg.Row<3 ) { cs[p] = rg.Column; }
       }
       int rows = dt_main.Rows.Count;
       for (int j = 0; j < cols; j++)
       {
           if (cs[j] != 0)
           {
               int ndate = cs[j];
               System.Data.DataRow dr = dt_xm.Rows[j];
               // The second column of dt_xm must name a column of dt_main, since the data is read
               // through it.
               uu =dr[1].ToString();
               string dd = dt_main.Columns[uu].DataType.Name;
               // String columns are formatted as text (@) before the values are written, so Excel
               // keeps them as typed.
               if (dd == "String") { wSheet.get_Range(wSheet.Cells[1, ndate], wSheet.Cells[2, ndate]).EntireColumn.NumberFormatLocal = "@"; }
               wSheet.Cells[1, ndate] = dr[1].ToString();
               wSheet.Cells[2, ndate] = dr[0].ToString();
               for (int k = 0; k < rows; k++)
               {
                  string vv =dt_main.Rows[k][uu].ToString();
                  //数据类型为Boolean时进行判断，是真表示是，否则表示否 
                  wSheet.Cells[k + 4, ndate] = (dd == "Boolean" && vv == "True") ? "是" : (dd == "Boolean" && vv == "False") ? "否" : vv;
               }
           }
       }
    }

   public void outxls(Microsoft.Office.Interop.Excel.Worksheet wSheet, DataTable dt_main, DataTable dt_xm,string shname, int allout = 0)
   {
       // Exports dt_main using only the fields whose checkbox GridView1$ctl02$<name> was posted as
       // on, or all of them when allout is 1; chosen fields get consecutive columns from 1 in
       // dt_xm order.
       int cols = dt_xm.Rows.Count;
       int[] cs = new int[cols];
       int p = 0;
       for (int f = 0; f < cols; f++)
       {
         System.Data.DataRow dr = dt_xm.Rows[f];
         string formname = "GridView1$ctl02$" + dr[1].ToString()  ;
           if (allout == 1 ||Convert.ToString(HttpContext .Current .Request[formname])=="on" ) //此地方要这么判断，因为复选框没选中时表达式结果是空
             {
                  p+= 1;
                  cs[f] = p;
             }
       }
       int rows = dt_main.Rows.Count;
       for (int j = 0; j < cols; j++)
       {
           if (cs[j] != 0)
           {
               p = cs[j];
               System.Data.DataRow dr = dt_xm.Rows[j];
               string uu = dr[1].ToString();
               string dd = dt_main.Columns[uu].DataType.Name;
               if (dd == "String") { wSheet.get_Range(wSheet.Cells[1, p], wSheet.Cells[2, p]).EntireColumn.NumberFormatLocal = "@"; }
               wSheet.Cells[1, p] = dr[1].ToString();
               wSheet.Cells[2, p] = dr[0].ToString();
               for (int k = 0; k < rows; k++)
               {
                   string vv = dt_main.Rows[k][uu].ToString();
                   //数据类型为Boolean时进行判断，是真表示是，否则表示否 
                   wSheet.Cells[k + 4, p] = (dd == "Boolean" && vv == "True") ? "是" : (dd == "Boolean" && vv == "False") ? "否" : vv;
               }
           }
       }
       // After the loop p holds the last assigned column, which equals the number of chosen
       // fields, so styling covers exactly them; with none chosen p stays 0 and styling is
       // skipped.
       if (p > 0)
       {
           wSheet.get_Range(wSheet.Cells[1, 1], wSheet.Cells[3, p]).HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;//居中
           wSheet.get_Range(wSheet.Cells[1, 1], wSheet.Cells[3, p]).Borders.LineStyle = 1;//框线
           wSheet.Columns.EntireColumn.AutoFit();
           wSheet.get_Range(wSheet.Cells[1, 1], wSheet.Cells[2, p]).Interior.ColorIndex = 37; //底纹色
           wSheet.get_Range(wSheet.Cells[3, 1], wSheet.Cells[3, p]).Interior.ColorIndex = 42; //底纹色
       }
       wSheet.Name = shname;
   }

}
