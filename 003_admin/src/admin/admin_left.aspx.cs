/*
 * Serves the admin left frame in two modes. A request carrying Ajaxsend runs one maintenance
 * command on DbClass, writes a short text reply and ends the response. Without Ajaxsend, the first
 * load reads the top-level menu rows for the chosen admin type into dt1 and xmnb. lefttree then
 * renders those rows as a collapsible menu, so it depends on that load having run first. Both menu
 * levels are filtered against the session purview codes through purview_chk, and datacopy_ck
 * copies every .mdb file in App_Data to the backup folder named in cs_system.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

public partial class admin_left : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Request returns a string, so this overload keeps null when the parameter is absent,
        // which is what the null test relies on; an empty value still counts as a command.
        string Ajaxsend = Convert.ToString(Request["Ajaxsend"]);
        if (Ajaxsend != null)
        {
            //维护指令: only for an administrator; ff_initialize also while no administrator is there yet (a new install)
            if (Convert.ToString(Session["usersf"]) != "1" && !(Ajaxsend == "ff_initialize" && !adminchk()))
            {
                // A caller who is not allowed gets a "top:" reply instead of a result, and
                // Response.End stops the request here so no branch below runs.
                Response.Write("top:../index.aspx");
                Response.End();
            }
            if (Ajaxsend == "ff_initialize")
            {
                // The application's physical path is passed so initialization can find its files
                // on disk.
                MyClass.initialize(Request.PhysicalApplicationPath);
                Response.Write("已完成");
            }
            else if (Ajaxsend == "ff_datacopy")
            {
                MyClass.ff_datacopy(null, 1);
                Response.Write("已完成");
            }
            else if (Ajaxsend == "ff_mcjclear")
            {
                MyClass.mcjclear();
                Response.Write("已完成");
            }
            else if (Ajaxsend == "ff_setup")
            {
                // Order matters: IDs are renumbered first, then serial numbers, then xyidtodj runs
                // on the renumbered data.
                MyClass.refreshid_all();
                MyClass.refreshxh_all(0);
                MyClass.xyidtodj();
                Response.Write("已完成");
            }
            else if (Ajaxsend == "ff_setupid")
            {
                MyClass.refreshid_all();//ID
                Response.Write("已完成");
            }
            else if (Ajaxsend == "ff_setupxh")
            {
                MyClass.refreshxh_all(0);//序号
                Response.Write("已完成");
            }
            else if (Ajaxsend == "ff_toMySql")
            {
                MyClass.DbOletoMySql("");

                // When contype is 1 after the conversion, the connection settings are reloaded and
                // the reply asks the client to log out, so the next session starts on the new
                // connection.
                if (MyClass.contype == 1)
                {
                    MyClass.getsetcon();
                    Response.Write("top:../index.aspx?Sub=Logout");
                }
                else
                {
                    Response.Write("已完成");
                }
            }
            else if (Ajaxsend == "ff_toOleDb")
            {
                // The source database is always App_Data\ffzxdata_mysql.mdb under the application
                // root.
                MyClass.MySqltoOleDb(Request.PhysicalApplicationPath + "App_Data\\ffzxdata_mysql.mdb", null);
                Response.Write("已完成");
            }
            else if (Ajaxsend == "ff_xyidtodj")
            {
                MyClass.xyidtodj();
                Response.Write("已完成");
            }
            else if (Ajaxsend == "ff_setcon")
            {
                MyClass.getsetcon();
                Response.Write("top:../index.aspx?Sub=Logout");
            }
            else if (Ajaxsend == "ff_outallmb(0)")
            {
                // The outallmb branches write no completion text, so whatever outallmb itself
                // writes is the whole reply.
                MyClass.outallmb(0);
            }
            else if (Ajaxsend == "ff_outallmb(1)")
            {
                MyClass.outallmb(1);
            }
            else if (Ajaxsend == "ff_loadall")
            {
                MyClass.loadall();
                Response.Write("已完成");
            }

            // Every Ajaxsend value ends here, so an unknown command gets an empty reply and never
            // reaches the menu code.
            Response.End();
        }

        if (!IsPostBack)
        {
            // A missing adminty converts to 0 and keeps prefix "000001"; only 2 switches to
            // "000002", and a non-numeric value throws.
            int adminty = Convert.ToInt16(Request["adminty"]);
            string purview_xm = "000001";
            if (adminty == 2)
            {
                purview_xm = "000002";
            }
            // Selects top-level rows (lb=1) whose purview code starts with the six-character
            // prefix, in bh order; dt1 and xmnb are read later by lefttree.
            sql = "Select * from ff_listxm where lb=1 and left(purview,6)='" + purview_xm + "' order by bh"; 
            dt1 = MyClass.getdt(sql, null);
            xmnb = dt1.Rows.Count;
        }        
    }
    /// <summary>
    /// dt1 and xmnb carry the top-level menu from Page_Load to lefttree across the same request.
    /// </summary>
    protected DbClass MyClass = new DbClass();
    protected int dttype, dtzt, xmnb;
    protected string str, sql, openty, msgstr, purview;
    protected System.Data.DataTable dt, dt1, dt2;
    protected System.Data.DataRow dtr, dtr1, dtr2;
    protected object obj;
    protected bool timeryn;

    protected void datacopy_ck()
    {
        // The first cs_system row supplies the backup folder in column 0.
        DataRow dr = MyClass.getdtr("select top 1 copypath,copydate from cs_system", null, 0);
        string copypath1 = dr[0].ToString();

        if (!Directory.Exists(copypath1)) //判断文件夹是否存在，不存则创建
        {
            Directory.CreateDirectory(copypath1);
        }
        string copypath = AppDomain.CurrentDomain.BaseDirectory;
        copypath =copypath + "App_Data";

        DirectoryInfo sDir = new DirectoryInfo(copypath);
        FileInfo[] sFiles = sDir.GetFiles();
        foreach (FileInfo fi in sFiles)
        {
            if (fi.Extension == ".mdb")
            {
                string sourceFile = fi.FullName;
                string name = fi.Name;
                // A file a.mdb becomes a(yyyy-MM-dd).mdb with today's date, and Copy overwrites,
                // so a second backup on the same day replaces the first.
                string copyname = name.Replace(".mdb", "(" + DateTime.Now.ToString("yyyy-MM-dd") + ").mdb");
                string destFile = copypath1 + "\\" + copyname;
                if (File.Exists(sourceFile))
                {
                    File.Copy(sourceFile, destFile, true);
                }
            }
        }

        Response.Write("ok,已备份至\"" + copypath1 + "\"文件夹");
    }
    /// <summary>
    /// A top item is shown when either purview string has a code that prefixes one in the other. A
    /// null parameterty gives a header that toggles Dd{i}, 4 gives a link into mainiframe1, and 1
    /// gives an onclick script. Other values write no header but still emit the submenu block.
    /// </summary>
    protected void lefttree()
    {
        purview = Convert.ToString(Session["purview"]);

        string purview1;
        int i;
        for (i = 1; i <= xmnb; i++)
        {
            dtr1 = dt1.Rows[i - 1];

            purview1 = dtr1["purview"].ToString();
            if (purview_chk(purview, purview1) || purview_chk(purview1, purview))
            {
                if (dtr1["parameterty"] == DBNull.Value)
                {
                    Response.Write("<dt class=\"menu_title2B\" onclick=\"showsubmenu(" + i + ")\">" + dtr1["title"].ToString() + "</dt>");
                 }
                else if (Convert.ToInt16(dtr1["parameterty"])==4)
                {

                  openty = dtr1["parameterval"].ToString();
                  // Appends mlbm with the right separator, e.g. "a.aspx" becomes "a.aspx?mlbm=5"
                  // and "a.aspx?x=1" becomes "a.aspx?x=1&mlbm=5".
                  openty = openty + (openty.IndexOf('?') < 0 ? "?" : "&") + "mlbm=" + Convert.ToString(dtr1["bm"]);
                  Response.Write("<dt class=\"menu_title2B\"><a href=\"" + openty + "\" target=\"mainiframe1\" onclick=\"return main_iframe1_ck(0);\">" + dtr1["title"].ToString() + "</a></dt>");
                
                }

                else if (Convert.ToInt16(dtr1["parameterty"]) == 1)
                {

                    openty = dtr1["parameterval"].ToString();
                    Response.Write("<dt class=\"menu_title2B\"><a href=\"#\" onclick=\"" + openty + "\">" + dtr1["title"].ToString() + "</a></dt>");
                }

                // The id Dd{i} uses the same i as showsubmenu(i) above, which ties header and
                // block together.
                Response.Write("<dd id=\"Dd" + i + "\" style=\"display: none\">");
                //子菜单
                dtr1 = dt1.Rows[i - 1];
                // Each underscore matches one character, so only children whose code is exactly
                // three characters longer than the parent's are listed.
                sql = "Select * from ff_listxm where purview like '" + dtr1["purview"] + "___' order by bh";

                dt2 = MyClass.getdt(sql, null);
                foreach (DataRow dtr2 in dt2.Rows)
                {
                    purview1 = dtr2["purview"].ToString();
                    if (purview_chk(purview, purview1) || purview_chk(purview1, purview))
                    {
                        // A null parameterty or a value above 5 ignores parameterval and falls
                        // back to admin_main.aspx.
                        openty = (dtr2["parameterty"] != DBNull.Value && Convert.ToInt16(dtr2["parameterty"]) <= 5 ? dtr2["parameterval"].ToString(): "admin_main.aspx");
                        msgstr = (dtr2["msgstr"] == DBNull.Value ? "" : dtr2["msgstr"].ToString());
                        if (dtr2["parameterty"] != DBNull.Value && Convert.ToInt16(dtr2["parameterty"]) == 1) //form类型
                        {
                            Response.Write("<li><a class=\"menu_title3\" href=\"#\" target=\"mainiframe1\" onclick=\"" + openty + "\">");
                        }
                        else if (dtr2["parameterty"] != DBNull.Value && Convert.ToInt16(dtr2["parameterty"]) == 2) //ajax执行
                        {
                            Response.Write("<li><a href=\"#\" class=\"menu_title3\" target=\"mainiframe1\" onclick=\"return ajaxcmd('" + openty + "','" + msgstr + "');\">");
                        }
                        else if (dtr2["parameterty"] != DBNull.Value && Convert.ToInt16(dtr2["parameterty"]) == 3) //excommand
                        {
                            Response.Write("<li><a class=\"menu_title3\" href=\"#\" target=\"mainiframe1\" onclick=\"return excommand('" + openty + "','" + msgstr + "');\">");
                        }
                        else
                        {
                            // Types 4 and 5, null and values above 5 end up here as plain links
                            // with mlbm appended.
                            openty = openty + (openty.IndexOf('?') < 0 ? "?" : "&") + "mlbm=" + Convert.ToString(dtr2["bm"]);
                            Response.Write("<li><a class=\"menu_title3\" href=\"" + openty + "\" target=\"mainiframe1\" onclick=\"return main_iframe1_ck(0);\">");
                        }
                        Response.Write("<span>" + dtr2["title"].ToString() +"</span></a></li>");
                    }
                }
                Response.Write("</dd>");
            }

        }

    }
    //是否已有管理员: false while the main database or its administrator is missing
    protected bool adminchk()
    {
        try { return MyClass.exist("select id from cs_admin where usersf=1"); }
        catch { return false; }
    }
    /// <summary>
    /// Returns true as soon as any non-empty comma-separated code in purview_m is a prefix of any
    /// code in purview_s. For example "000001" against "000003,000001002" gives true. An empty
    /// purview_m gives no codes and so false, which hides every item for a session without purview.
    /// </summary>
    protected bool purview_chk(string purview_m, string purview_s)
    {
        string[] array1 = purview_m.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        string[] array2 = purview_s.Split(',');
        foreach (var s1 in array1)
        {
            foreach (var s2 in array2)
            {
                if (s2.IndexOf(s1)==0)
                {
                    return true;
                }
            }
        
        }
        return false;
    }
}
