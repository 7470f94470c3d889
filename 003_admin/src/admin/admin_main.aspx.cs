/*
 * Runs one configurable admin list-and-detail screen, driven by the ff_listxm row whose bm equals
 * mlbm. That row (dtr0) supplies the target table (TWORD), the base SQL, the default sort and the
 * field definitions, which build GridView1 columns and DetailsView1 fields at run time. Filter
 * strings (whr, screenwhr, datewhr, sort, mainsql) come from Session on first load, are kept in
 * ViewState across postbacks, and go back to Session on the putparameter Ajax call. Ajaxsend
 * requests run the Excel import and export, the image-folder import and the bjjg question picking,
 * and each ends the response. Page_Load must set dtr0, dt_xm and dt_main before any binding or
 * event handler runs, because every handler reads them.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Collections;
using MySql.Data.Types;
using System.Web.SessionState;
using System.Drawing;

public partial class admin_main : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Data helper that every query, fill, update and delete on this page goes through. The null
    /// second argument used throughout means no shared connection object is passed.
    /// </summary>
    protected DbClass MyClass = new DbClass();

    /// <summary>
    /// Page-wide scratch strings. mlbm keys the ff_listxm row. whr, screenwhr, datewhr, sort and
    /// mainsql together form the query handed to getmaindt. sql and str are reused by several
    /// methods.
    /// </summary>
    protected string sql, str,stxh,lb,ip,mlbm,csbm,pxbm,smty,stbm,mainsql,whr,screenwhr,datewhr,findwhr,sort,usersfh,scrollTop,defaultset,mode,mainbm;
    protected string fwopenurl;
    /// <summary>
    /// lbh receives the out count from bjjg_xt and also holds the preselected list index passed to
    /// DetailsTextTemplate. stzs accumulates counts across bjjg items.
    /// </summary>
    protected int sjlb,id,djid,xyfz,xyxh,xh,lbh,stzs,Headertype,showty;
    protected double cslong,cslongj,cslongy,cslongy1,cj;
    protected string[] am, am1,am2;
    /// <summary>
    /// i is a field, not a local, so DetailsView1_mk and the import loop in ajax_Loaddate both
    /// overwrite it.
    /// </summary>
    protected int i,dtindex,gvindex,gvpage;
    /// <summary>
    /// dt_main holds the records being shown. dt_xm holds the detail field definitions, dt1 the
    /// list column definitions, and dt3 is reused by DetailsView1_Updata and exbutton.
    /// </summary>
    protected DataTable dt_main, dt1, dt_xm, dt3;
    /// <summary>
    /// ff_listxm row for the current mlbm. Its TWORD value names the table that inserts, updates,
    /// deletes and moves write to.
    /// </summary>
    protected DataRow dtr0;
    protected object obj;
    protected bool timeryn;
    protected void Page_Load(object sender, EventArgs e)
    {
        // A request with no usersfh in Session goes to the index page. Response.Redirect(url) ends
        // the response, so none of the code below runs for it.
        if (Session["usersfh"] + "" == "") Response.Redirect("../index.aspx");
        // Ajaxsend picks a background action. Most branches below write a short reply and call
        // Response.End, so the page itself never renders for those requests.
        string ajaxsend = Convert.ToString(Request["Ajaxsend"]); 
        if (ajaxsend == "putparameter")
        {
            // Copies the filter state from this request's ViewState into Session so a later
            // request can rebuild the same query. With no posted view state, each value becomes an
            // empty string, because Convert.ToString of null gives "".
            Session["mainsql"] = Convert.ToString(ViewState["mainsql"]);
            Session["whr"] = Convert.ToString(ViewState["whr"]);
            Session["datewhr"] = Convert.ToString(ViewState["datewhr"]);
            Session["screenwhr"] = Convert.ToString(ViewState["screenwhr"]);
            Session["sort"] = Convert.ToString(ViewState["sort"]);
            Response.End();
        }


        if (!IsPostBack)
        {
            // Session userdays that is missing or not positive converts to 0 or less. Page_Load
            // then returns at once, leaving mlbm unset and nothing bound.
            if (Convert.ToInt16(Session["userdays"]) <= 0) return;
            // sqlstr doubles quotes in mlbm because mlbm is concatenated into every ff_listxm
            // query.
            mlbm = sqlstr(Convert.ToString(Request["mlbm"]));
            // A filter carried in Session (for example "ty-1:csbm=..." set by the navigation
            // methods below) is turned into a usable condition by getnormalwhr before it is kept
            // in ViewState.
            whr = Session["whr"] + "" == "" ? "" : MyClass.getnormalwhr(Session["whr"].ToString());
            datewhr = Session["datewhr"] + "" == "" ? "" : MyClass.getnormalwhr(Session["datewhr"].ToString());
            screenwhr = Session["screenwhr"] + "" == "" ? "" : MyClass.getnormalwhr(Session["screenwhr"].ToString());
            sort = Convert.ToString(Session["sort"]);
            ViewState["mlbm"] = mlbm;
            ViewState["whr"] = whr;
            ViewState["screenwhr"] = screenwhr;
            ViewState["datewhr"] = datewhr;

            // A missing find converts to 0, the same as find=0, so MyClass.clearparameter runs
            // unless a nonzero find is passed.
            Int16 find = Convert.ToInt16(Request["find"]);
            if (find == 0)
            {
                MyClass.clearparameter();
            }
        }
        else
        {
            // On postback all query state comes back from ViewState. mainsql and sort were put
            // there by getdt and Page_Load on the first load.
            mlbm = Convert.ToString(ViewState["mlbm"]);
            mainsql = Convert.ToString(ViewState["mainsql"]);
            whr = Convert.ToString(ViewState["whr"]);
            screenwhr = Convert.ToString(ViewState["screenwhr"]);
            datewhr = Convert.ToString(ViewState["datewhr"]);
            sort = Convert.ToString(ViewState["sort"]);
        }
        // smty names the command chosen on the client. A missing value becomes "" so the Length
        // and Substring tests below do not meet null.
        smty = Convert.ToString(Request["smty"]) == null ? "" : Convert.ToString(Request["smty"]);

        if (ajaxsend != null)
        {
            if (ajaxsend == "bjjg01")
            {
                // bjjg01 picks questions for the exam in the posted form (ty=1). bjjg02 only
                // removes earlier picks and stores the rule (ty=0).
                bjjg("bjjg", 1);
                Response.Write("抽题完成");
                Response.End();
            }
            if (ajaxsend == "bjjg02")
            {
                bjjg("bjjg", 0);
                Response.Write("已清除");
                Response.End();
            }
            else if (ajaxsend.Substring(0, 10) == "ff_loadimg")
            {
                // A null from upfolderpath means the folder was rejected, and the reply then says
                // only the upload folder may be used.
                string imgpath = MyClass.upfolderpath(ajaxsend.Substring(11));
                if (imgpath != null) ff_loadimg(imgpath);
                Response.Write(imgpath != null ? "已完成" : "只能从上传文件夹导入");
                Response.End();
            }
            else if (ajaxsend == "GridView1_Loaddate")
            {
                ajax_Loaddate();
                Response.End();
            }
            else if (ajaxsend == "GridView1_Outmb")
            {
                GridView1_Outmb();
                Response.End();
            }
        }
        // Headertype defaults to 2. Only its zero or nonzero state matters, in GridView1_Savedate.
        Headertype = Request["Headertype"] == null ? 2 : Convert.ToInt16(Request["Headertype"]);
        dtr0 = MyClass.getdtr("Select * from ff_listxm where bm='" + mlbm + "'", null);

        // parameterty 9 on the page's own row: its parameterval names a second ff_listxm row,
        // whose parameterval is the base URL, and mlbm, treebm and inputtype=1 are appended to
        // form fwopenurl.
        if (dtr0["parameterty"] != DBNull.Value && Convert.ToInt16(dtr0["parameterty"]) == 9)
        {
            // 复文功能界面
            string lbs= MyClass.getidobj("Select parameterval from ff_listxm where bm='" + dtr0["parameterval"] + "'", null).ToString();
            fwopenurl = lbs + "&mlbm=" + mlbm + "&treebm=" + dtr0["parameterval"] + "&inputtype=1";
        }
        // showty 1 skips grid binding and showty 2 skips detail binding on first load; any other
        // value binds both.
        showty = dtr0["showty"] == DBNull.Value ? 0 : Convert.ToInt16(dtr0["showty"]);

        if (!IsPostBack)
        {
            // Both branches of the outer test start from orderby. A sort in the request changes
            // only the case where orderby is DBNull, giving "" instead of "xh,id". getdt may
            // replace this value when it builds mainsql.
            sort = Request["sort"] != null ? dtr0["orderby"] + "" : dtr0["orderby"]  != DBNull.Value ? dtr0["orderby"] + "" : "xh,id";
            ViewState["sort"] = sort;
        }

        // Detail field rows: lb=3, fxm=1, and mlbm found anywhere inside fbm by instr, ordered by
        // BH. Every TWORD in them must be a column of dt_main, or DetailsView1_mk fails on
        // Columns[tword].
        dt_xm = MyClass.getdt("Select * from ff_listxm where lb=3 and fxm=1 and instr(fbm,'" + mlbm + "')>0 order by BH", null);
        // getdt reads dtr0 and the filter fields, so it must run after both are set.
        dt_main = getdt();

        // The Excel export is handled only after dt_main is loaded, because it writes dt_main to
        // the workbook.
        if (ajaxsend == "GridView1_Savedate")
        {
            GridView1_Savedate();
            Response.End();
        }

        // getdt returns null for the 成绩查询 page when cs_xy has no rows. The response then ends with
        // nothing rendered.
        if (dt_main == null)
        {
            Response.End();
        }

        // Session dtindex restores the selected absolute row, and the grid page is that row
        // divided by PageSize, for example 25 / 10 = page index 2. The cast requires Session to
        // hold a boxed int.
        if ((Session["dtindex"] + "") != "")
        {
            ViewState["dtindex"] = (int)Session["dtindex"];
            GridView1.PageIndex = (int)ViewState["dtindex"] / GridView1.PageSize;
        }

        // An active screen filter hides msg_iframe in the top window.
        if ((screenwhr + "") != "")
        {
            Response.Write("<script>top.document.getElementById('msg_iframe').style.visibility = 'hidden';</script>");
        }

        if ((findwhr + "") != "")
        {
            DataRow[] dtrs = dt_main.Select(findwhr);
            if (dtrs.Length > 0)
            {
                ViewState["dtindex"] = dt_main.Rows.IndexOf(dtrs[0]);
                GridView1.PageIndex = (int)ViewState["dtindex"] / GridView1.PageSize;
                DetailsView1.PageIndex = Convert.ToInt16(ViewState["dtindex"]);
            } 
            else
            {
                Response.Write("<script>alert('未找到')</script>");
            }
        }

        if (!IsPostBack)
        {
            // First load starts in Edit mode. exbutton reads ViewState mode, so this value must
            // exist before the toolbar is written.
            ViewState["mode"] = "Edit";
            if (showty != 2) DetailsView1_Bing();
            // Columns are added only on first load, and GridView1_mk runs before GridView1_Bing so
            // the columns exist when data is bound.
            GridView1_mk();
            if (showty != 1) GridView1_Bing();
        }
        else
        {
            scrollTop = Convert.ToString(Request["scrollTop"]);
            smty = Convert.ToString(Request["smty"]) == null ? "" : Convert.ToString(Request["smty"]);
            // Header dropdowns post smty as "myddl_<position>_<field>". For example,
            // "myddl_0_username" passes "0_username" to myddl_change, which filters on username.
            if (smty.Length > 5 && smty.Substring(0, 5) == "myddl")
            {
                myddl_change(smty.Substring(6));
            }
        }



    }
    #region DetailsView
    /// <summary>
    /// Builds one DetailsView1 field per dt_xm row. index is the dt_main row whose values preselect
    /// lists and fill templates, and -1 means no row. Fields with upxm other than 1 become
    /// read-only type 0 templates. Editable fields use Boolean yes/no lists, plain BoundFields,
    /// value lists, tree pickers or type codes 3 to 8.
    /// </summary>
    public void DetailsView1_mk(int index)
    {
        string  tword, title;

        // Fields are cleared on postback so rebuilding does not add a second copy of every field.
        if (IsPostBack)
        {
            DetailsView1.Fields.Clear();
        }
        foreach (DataRow dtr in dt_xm.Rows)
        {
            tword = dtr["TWORD"].ToString();
            title = dtr["TITLE"].ToString();
            // .NET type name of the column, for example "Boolean", "String" or "MySqlDateTime". It
            // chooses the Boolean branch here and the conversions in DetailsView1_Updata.
            string t = dt_main.Columns[tword].DataType.Name;

           if (dtr["upxm"] != DBNull.Value && Convert.ToInt16(dtr["upxm"]) == 1)
            {
                // Boolean columns get a fixed two-item list with id 0 = 否 and 1 = 是.
                if (t == "Boolean")
                {
                    TemplateField tf2 = new TemplateField();
                    tf2.HeaderText = title;

                    DataTable ddt = new DataTable();
                    ddt.Columns.Add("id");
                    ddt.Columns.Add("name");
                    DataRow ddr = ddt.NewRow();
                    ddr["id"] = 0;
                    ddr["name"] = "否";
                    ddt.Rows.Add(ddr);
                    ddr = ddt.NewRow();
                    ddr["id"] = 1;
                    ddr["name"] = "是";
                    ddt.Rows.Add(ddr);

                    // Convert.ToInt16 of true gives 1 and of false gives 0, so the stored value is
                    // the list index directly. DBNull, no row, or an empty table preselects index
                    // 0.
                    if (index != -1 && dt_main.Rows.Count !=0 && dt_main.Rows[index][tword] != DBNull.Value)
                        lbh = Convert.ToInt16(dt_main.Rows[index][tword]);
                    else
                        lbh = 0;
                    tf2.ItemTemplate = new DetailsTextTemplate(1, tword, null, ddt, lbh);
                    DetailsView1.Fields.Add(tf2);
                }
                else if (dtr["parameterty"] == DBNull.Value || Convert.ToInt16(dtr["parameterty"]) == 0)
                {
                    BoundField bf = new BoundField();
                    bf.HeaderText = title;
                    bf.HeaderStyle.Width = 80;
                    bf.DataField = tword;
                    DetailsView1.Fields.Add(bf);
                }
                else if (Convert.ToInt16(dtr["parameterty"]) == 1)
                {
                    TemplateField tf2 = new TemplateField();
                    tf2.HeaderText = title;
                    DataTable ddt = new DataTable();
                    DataRow ddr;
                    str = dtr["parameterval"] + "";
                    // parameterval beginning exactly with "Select" is run as a query. Column 0 is
                    // the stored value and column 1 the text, and a "<未选择>" row is inserted at
                    // position 0, which shifts every real row's index up by one.
                    if (str.IndexOf("Select") == 0)
                    {
                        ddt = MyClass.getdt(str, null);
                        ddr = ddt.NewRow();
                        ddr[0] = null;
                        ddr[1] = "<未选择>";
                        ddt.Rows.InsertAt(ddr, 0);
                    }
                    else
                    {
                        // Any other parameterval is a comma list whose position is the stored
                        // value. For example, "a,b,c" gives ids 0, 1 and 2, so a stored 2 selects
                        // "c".
                        ArrayList ar = ArrayList.Adapter(str.Split(','));
                        ddt.Columns.Add("id");
                        ddt.Columns.Add("name");
                        for (i = 0; i < ar.Count; i++)
                        {
                            ddr = ddt.NewRow();
                            ddr["id"] = i;
                            ddr["name"] = ar[i];
                            ddt.Rows.Add(ddr);
                        }
                    }
                    // lbh -1 means no item is preselected: no row, an empty table, or a DBNull
                    // value.
                    if (index == -1 ||dt_main.Rows.Count==0 || dt_main.Rows[index][tword] == DBNull.Value)
                    {
                        lbh = -1;
                    }
                    else
                    {
                        if (str.IndexOf("Select") == 0)
                        {
                            // Query-backed lists are searched by the first column's value. The
                            // index found counts the "<未选择>" row, so the first real row is index
                            // 1, and no match gives -1.
                            string criteria = ddt.Columns[0].ColumnName + "='" + dt_main.Rows[index][tword].ToString() + "'";
                            DataRow[] dtrs = ddt.Select(criteria);
                            lbh = dtrs.Length == 0 ? -1 : ddt.Rows.IndexOf(dtrs[0]);
                        }
                        else
                        {
                            // For comma lists the stored number is itself the index.
                            lbh = Convert.ToInt16(dt_main.Rows[index][tword]);
                        }
                    }
 
                   
                    tf2.ItemTemplate = new DetailsTextTemplate(1, tword, null, ddt, lbh);
                    DetailsView1.Fields.Add(tf2);
                }
                else if (Convert.ToInt16(dtr["parameterty"]) == 2)
                {
                    TemplateField tf2 = new TemplateField();
                    tf2.HeaderText = title;
                    string val = (index == -1 || dt_main.Rows.Count==0 || dt_main.Rows[index][tword] == DBNull.Value ? "" : dt_main.Rows[index][tword].ToString());
                    // Tree picker URL: parameterval names another ff_listxm row whose parameterval
                    // is the base URL. For example, a base of "t.aspx?a=1" and a parameterval of
                    // "X" give "t.aspx?a=1&inputtype=3&treebm=X".
                    string treeurl = MyClass.getidobj("select parameterval from ff_listxm where bm='"+dtr["parameterval"].ToString()+"'", null).ToString() + "&inputtype=3&treebm=" + dtr["parameterval"].ToString();
                    tf2.ItemTemplate = new DetailsTextTemplate(Convert.ToInt16(dtr["parameterty"])
                             , tword, val,  null, 0, treeurl);
                    DetailsView1.Fields.Add(tf2);
                }
                else if (Convert.ToInt16(dtr["parameterty"]) > 2 && Convert.ToInt16(dtr["parameterty"]) <= 8)
                {
                    TemplateField tf2 = new TemplateField();
                    tf2.HeaderText = title;
                    string val = (index == -1 || dt_main.Rows.Count == 0 || dt_main.Rows[index][tword] == DBNull.Value ? "" : dt_main.Rows[index][tword].ToString());
                   tf2.ItemTemplate = new DetailsTextTemplate(Convert.ToInt16(dtr["parameterty"]), tword, val,null,0,null);
                    DetailsView1.Fields.Add(tf2);
                }
            }
            else
            {
                TemplateField tf2 = new TemplateField();
                tf2.HeaderText = title;
                string val = (index == -1 || dt_main.Rows.Count == 0 || dt_main.Rows[index][tword] == DBNull.Value ? "" : dt_main.Rows[index][tword].ToString());
                tf2.ItemTemplate = new DetailsTextTemplate(0, tword, val, null, 0, null);
                DetailsView1.Fields.Add(tf2);
            }

        }  
    }
    /// <summary>
    /// The default -1 stands for the DetailsView's current PageIndex. Fields are rebuilt for that
    /// row before binding to dt_main.DefaultView.
    /// </summary>
    private void DetailsView1_Bing(int index = -1)
    {
        if (index == -1)
        { index = DetailsView1.PageIndex; };
        DetailsView1_mk(index);
        DetailsView1.DataSource = dt_main.DefaultView;
        DetailsView1.DataBind();
        // An empty table switches the view to Insert so a first record can be entered. Label1 is
        // updated only when rows exist.
        if (dt_main.Rows.Count == 0)
        {
            DetailsView1.ChangeMode(DetailsViewMode.Insert);
            ViewState["mode"] = "Insert";
        }
        else
        {
            Label1.Text = "　共计：" + dt_main.Rows.Count.ToString() + " 条　";
        }
    }
    protected void DetailsView1_ItemCommand(object sender, DetailsViewCommandEventArgs e)
    {
    }
    protected void DetailsView1_ModeEdit(object sender, CommandEventArgs e)
    {
        DetailsView1.ChangeMode(DetailsViewMode.Edit);
        ViewState["mode"] = "Edit";
        DetailsView1_Bing();
    }
    protected void DetailsView1_ModeInsert(object sender, CommandEventArgs e)
    {
        DetailsView1.ChangeMode(DetailsViewMode.Insert);
        ViewState["mode"] = "Insert";
        DetailsView1_Bing();
    }
    /// <summary>
    /// Removes the row at the DetailsView position from dt_main, deletes the database record whose
    /// ID is the DetailsView data key from the TWORD table, and rebinds both views.
    /// </summary>
    protected void DetailsView1_ItemDeleting(Object sender, CommandEventArgs e)
    {
        DetailsView1.DataKey[0].ToString();
        int dtindex=DetailsView1.PageIndex;
        dt_main.Rows.RemoveAt(dtindex);
        string ss = Convert.ToString(dtr0["TWORD"]);
        sql= "DELETE FROM " + ss + " WHERE ID=" + Convert.ToInt32(DetailsView1.DataKey[0]);
        MyClass.runsql(sql, null);
        DetailsView1_Bing();
        GridView1_Bing();
    }
    /// <summary>
    /// Copies posted values into the row at the DetailsView position, then dtrfill writes that row
    /// to the TWORD table before the pause and rebind.
    /// </summary>
    protected void DetailsView1_ItemUpdating(object sender, CommandEventArgs e)
    {
        int dtindex = DetailsView1.PageIndex;
        DataRow dtr1 = dt_main.Rows[dtindex];
        DetailsView1_Updata(dtr1);

        MyClass.dtrfill(dtr0["TWORD"].ToString(), dt_main.Rows[dtindex], null);
        System.Threading.Thread.Sleep(500);
        DetailsView1_Bing();
        GridView1_Bing();
    }

    /// <summary>
    /// Fills and adds a new row, and dtrfill writes it and returns the new id. Rows.Count is at
    /// least 1 after the Add, so the branch depends only on the command name.
    /// </summary>
    protected void DetailsView1_ItemInserting(object sender, CommandEventArgs e)
    {
        DataRow dtr1 = dt_main.NewRow();
        DetailsView1_Updata(dtr1);
        dt_main.Rows.Add(dtr1);
        int id = MyClass.dtrfill(dtr0["TWORD"].ToString(), dtr1, null);
        if (e.CommandName == "Insert" && dt_main.Rows.Count > 0)
        {
            // The new record takes the xh of the selected row (ViewState dtindex, 0 when missing;
            // a null xh counts as 0). Every xh from that value up is raised by one first. For
            // example, with the selected xh at 5, rows 5, 6, ... become 6, 7, ..., and the new id
            // gets 5, so it sorts just before the selected row.
            xh = dt_main.Rows[Convert.ToInt16(ViewState["dtindex"])]["xh"] == DBNull.Value ? 0 : Convert.ToInt16(dt_main.Rows[Convert.ToInt16(ViewState["dtindex"])]["xh"]);
            MyClass.runsql("update " + dtr0["TWORD"] + " set xh=xh+1 where xh>=" + xh, null);
            MyClass.runsql("update " + dtr0["TWORD"] + " set xh=" + xh + " where id=" + id, null);
            System.Threading.Thread.Sleep(500);
            // Reloads dt_main so the shifted xh values are reflected in the views.
            dt_main = getdt();
        }
        else
        {
            // Other command names set xh to the new id, so the record sorts after earlier ones
            // under an xh order, and the id is copied into the in-memory row.
            MyClass.runsql("update " + dtr0["TWORD"] + " set xh=" + id + " where id=" + id, null);
            dt_main.Rows[dt_main.Rows.Count - 1]["id"] = id;
        }
        // For the xy table, xxtb_xy also makes sure cs_student has a row for the same usersfh.
        if (dtr0["TWORD"].ToString() == "xy") xxtb_xy(dtr1);
        DetailsView1_Bing();
        GridView1_Bing();
    }
    /// <summary>
    /// Reads the posted form back into dtr1 for every editable field (upxm=1) in BH order, using
    /// the same conversions DetailsView1_mk used to display them. Any field whose key is missing
    /// from the post makes Request[...].ToString() throw.
    /// </summary>
    protected void DetailsView1_Updata(DataRow dtr1)
    {
        dt3 = MyClass.getdt("Select * from ff_listxm where lb=3 and fxm=1 and upxm=1 and instr(fbm,'" + mlbm + "')>0 order by BH", null);
        string tword, tp;
        string ss;
        int p = 0;
        
        foreach (DataRow dtr in dt3.Rows)
        {
            tword = dtr["TWORD"].ToString();
            tp = dt_main.Columns[tword].DataType.Name;
            if (dtr["upxm"] != DBNull.Value && Convert.ToInt16(dtr["upxm"]) == 1)
            {
                if (tp == "Boolean")
                {
                    // Boolean fields post "1" or "0" under DetailsView1$<tword>. Other text goes
                    // through Convert.ToBoolean, so "True" and "False" also work, and null gives
                    // false.
                    ss = Convert.ToString(Request["DetailsView1$" + tword]);
                    dtr1[tword] = ss == "1" ? true : ss == "0" ? false : Convert.ToBoolean(ss);
                }
                else if (dtr["parameterty"] == DBNull.Value || Convert.ToInt16(dtr["parameterty"]) == 0)
                {
                    // BoundFields have generated names, so the p-th plain field in BH order is
                    // read from DetailsView1$ctlNN. For example, the second one reads
                    // DetailsView1$ctl02. This relies on dt3's order matching the order the fields
                    // were built in.
                    p += 1;
                    ss = Convert.ToString(Request["DetailsView1$ctl" + string.Format("{0:D2}", p)]);
                    // An empty box stores DBNull rather than an empty string.
                    if (ss == "")
                    {
                        dtr1[tword] = DBNull.Value;
                    }
                    else if (tword == "UserPass" && (ss + "    ").Substring(0, 4) != "md5_")
                    {
                        dtr1[tword] = MyClass.getmd5(ss);
                    }
                    else
                    {
                        dtr1[tword] = ss;
                    }
                }
                else if (Convert.ToInt16(dtr["parameterty"]) == 1)
                {
                    ss = Request["DetailsView1$" + tword].ToString();
                    // An empty selection becomes null. For Int columns, Convert.ToInt16 of null
                    // gives 0, so "no selection" stores 0 rather than DBNull.
                    ss = ss == "" ? null : ss;
                    if (tp.Substring(0, 3) == "Int")
                        dtr1[tword] = Convert.ToInt16(ss);
                    else
                        dtr1[tword] = ss;
                }
                else if (Convert.ToInt16(dtr["parameterty"]) == 3)
                {
                    // parameterty 3 only clears: an empty value stores DBNull, and non-empty text
                    // is not written here, so the row keeps its current value.
                    ss = Request["DetailsView1$" + tword].ToString();
                    if (ss == "")
                    {
                        dtr1[tword] = DBNull.Value;
                    }
                }
                else if (Convert.ToInt16(dtr["parameterty"]) == 8)
                {
                    ss = Request["DetailsView1$" + tword].ToString();
                    if (ss == "")
                    {
                        dtr1[tword] = DBNull.Value;
                    }
                    else if (tp == "MySqlDateTime")
                    {
                        // MySqlDateTime columns parse the text with Convert.ToDateTime under the
                        // current culture. Other column types keep the raw text.
                        dtr1[tword] = new MySqlDateTime(Convert.ToDateTime(ss));
                    }
                    else
                    {
                        dtr1[tword] = ss;
                    }
                }
                else
                {
                    // Every remaining code, including 2 and 4 to 7, stores the posted text
                    // unchanged.
                    ss = Request["DetailsView1$" + tword].ToString();
                    dtr1[tword] = ss;
                }
            }
        }

    }
    #endregion
  
    #region 工具栏功能
    protected void exit_click(object sender, EventArgs e)
    {
        if (smty.Length == 7)
        {
            if (smty.Substring(0, 7) == "refresh")
            {
            }
        }
    }
    /// <summary>
    /// Writes the toolbar's custom buttons from ff_listxm rows with lb=6 for this mlbm. In Edit
    /// mode it shows rows with showty null, 0 or 1, and in Insert mode rows with null, 0 or 2.
    /// ViewState mode must already be set.
    /// </summary>
    public void exbutton()
    {
        dt3 = MyClass.getdt("Select TITLE,parameterty,parameterval,msgstr from ff_listxm where lb=6 and "+(ViewState["mode"].ToString() == "Edit" ? "(showty is null or showty=0 or showty=1)" : "(showty is null or showty=0 or showty=2)")+" and instr(fbm,'" + mlbm + "')>0 order by BH", null);
        foreach (DataRow dtr in dt3.Rows)
        {
            // parameterty 1 uses parameterval as the onclick script, 2 calls ajaxcmd with
            // parameterval and msgstr, and 3 calls excommand with parameterval. Rows with any
            // other type write nothing.
            if (dtr["parameterty"] != DBNull.Value && Convert.ToInt16(dtr["parameterty"]) == 1)
            {
                Response.Write("<input type='Button' name='jscmd_send' style='padding: 0px 0px 0px 0px;text-align:center;width:64px' value='" + dtr["TITLE"].ToString() + "' onclick=\"" + dtr["parameterval"].ToString() + "\" />");
            }
            else if (dtr["parameterty"] != DBNull.Value && Convert.ToInt16(dtr["parameterty"]) == 2)
            {
                Response.Write("<input type='Button' name='ajaxcmd_send'style='padding: 0px 0px 0px 0px;text-align:center;width:64px' value='" + dtr["TITLE"].ToString() + "' onclick=\"return ajaxcmd('" + dtr["parameterval"].ToString() +"','"+ Convert.ToString(dtr["msgstr"]) + "')\" />");
            }
            else if (dtr["parameterty"] != DBNull.Value && Convert.ToInt16(dtr["parameterty"]) == 3)
            {
                Response.Write("<input type='Button' name='excmd_send' style='padding: 0px 0px 0px 0px;text-align:center;width:64px' value='" + dtr["TITLE"].ToString() + "' onclick=\"return excommand('" + dtr["parameterval"].ToString() + "')\" />");
            }
        }
    }
    /// <summary>
    /// Dispatches toolbar commands named in smty. "refresh" only rebinds. Commands prefixed
    /// "excmd_" run the handler named by the rest of the text. For example, "excmd_cs_立即考试" calls
    /// cs_考试进度(2).
    /// </summary>
    public void excommand(object sender, CommandEventArgs e)
    {
        if (smty.Length == 7)
        {
            if (smty.Substring(0, 7) == "refresh")
            {
                smty = "";
                GridView1_Bing();
                DetailsView1_Bing();
            }
        }


        if (smty.Length > 5 && smty.Substring(0, 5) == "excmd")
        {
            // Drops the six-character "excmd_" prefix, so the comparisons below use the bare
            // command name.
            smty = smty.Substring(6);
            if (smty == "px_参训学员")
            {
                px_参训学员();
                return;
            }
            else if (smty == "px_考试项目")
            {
                px_考试项目();
                return;
            }
            else if (smty == "student_考试报名")
            {
                student_考试报名();
                return;
            }
            else if (smty == "cs_填加定时")
            {
                cs_填加定时();
                return;
            }
            else if (smty == "cs_准备考试")
            {
                cs_考试进度(1);
                return;
            }
            else if (smty == "cs_立即考试")
            {
                cs_考试进度(2);
                return;
            }
            else if (smty == "cs_结束考试")
            {
                cs_考试进度(3);
                return;
            }
            else if (smty == "cs_参试学员")
            {
                cs_参试学员();
                return;
            }
            else if (smty == "sj_试卷编辑")
            {
                sj_试卷编辑();
                return;
            }
            else if (smty == "st_题库选题")
            {
                st_题库选题();
                return;
            }
            else if (smty == "dj_换机答题")
            {
                dj_换机答题();
                return;
            }
            else if (smty == "dj_清除答卷")
            {
                dj_清除答卷();
                return;
            }
            else if (smty == "xy_更改信息")
            {
                xy_更改信息();
                return;
            }
            else if (smty == "timer_启动定时")
            {
                timer_启动定时(1);
                return;
            }
            else if (smty == "timer_停止定时")
            {
                timer_启动定时(0);
                return;
            }
            else if (smty == "usersfh")
            {
                reusersfh(smty);
                return;
            }
            else if (smty == "username")
            {
                reusername(smty);
                return;
            }
            else if (smty.Substring(0, 7) == "picture")
            {
                img_up("picture", smty.Substring(8));
                return;
            }
            else if (smty.Substring(0, 9) == "p_picture")
            {
                img_up("p_picture", smty.Substring(10));
                return;
            }
            else if (smty.Substring(0, 5) == "photo")
            {
                img_up("photo", smty.Substring(6));
                return;
            }
            else if (smty.Substring(0, 7) == "p_photo")
            {
                img_up("p_photo", smty.Substring(8));
                return;
            }

        }
    }
    #endregion

    #region 绑定数据
    /// <summary>
    /// Returns the rows for this page. On first load with no mainsql, it builds mainsql from dtr0
    /// or, for the 成绩查询 page, from joins over cs_xy, cs_px, cs_cs, cs_student and cs_dj, and stores
    /// mainsql and sort in ViewState. Every call then runs getmaindt with the current filters.
    /// </summary>
    public DataTable getdt()
    {
        if (!IsPostBack)
        {
            if ((mainsql+"") == "")
            {
                if (dtr0["title"]==DBNull.Value || dtr0["title"].ToString() != "成绩查询")
                {
                    mainsql = dtr0["slt"].ToString();
                }
                else
                {
                    // No row at all in cs_xy returns null, and Page_Load then ends the response.
                    object obj = MyClass.getidobj("Select id from cs_xy", null);
                    if (obj == null)
                    {
                        return null;
                    }
                    // contype 1 selects the dialect that joins strings with + and combines both
                    // queries with union. Other values use CONCAT and a multi-part text joined by
                    // ";", "|" and "/field/n" suffixes, which getmaindt receives unchanged.
                    if (MyClass.contype == 1)
                    {
                        // A cs_xy row matches a cs_px row when ','+csbm+',' contains ','+bm+','.
                        // For example, csbm "A1,B2" matches px bm "B2" but not "B". cs_cs rows
                        // whose bm starts with that px bm then join. Every occurrence of the text
                        // csbm in whr is rewritten to cs_cs.bm.
                        string mainsql1 = "Select cs_xy.id as id,cs_xy.xh as xh,cs_xy.username as username,cs_xy.usersfh as usersfh,gzdw,cs_cs.bm as csbm,cs_xy.xyfz as xyfz ,cs_xy.xyxh as xyxh FROM  ((cs_xy INNER JOIN cs_px on ','+cs_xy.csbm+',' like '%,'+cs_px.bm+',%') INNER JOIN cs_cs on cs_cs.bm like cs_px.bm+'%') INNER JOIN cs_student on cs_xy.usersfh=cs_student.usersfh where (cs_student.regtype is null or cs_student.regtype<>1) " +
                                                (whr + "" == "" ? "" : " and " + whr.Replace("csbm", "cs_cs.bm"));
                        // Second branch: cs_xy rows listing a cs_cs bm directly in csbm. Students
                        // with regtype 1 are excluded in both branches.
                        string mainsql2 = "Select cs_xy.id as id,cs_xy.xh as xh,cs_xy.username as username,cs_xy.usersfh as usersfh,gzdw,cs_cs.bm as csbm,cs_xy.xyfz as xyfz ,cs_xy.xyxh as xyxh FROM  (cs_xy INNER JOIN cs_cs on ','+ cs_xy.csbm+',' like '%,'+cs_cs.bm+',%') INNER JOIN cs_student on cs_xy.usersfh=cs_student.usersfh  where (cs_student.regtype is null or cs_student.regtype<>1) " +
                                                (whr + "" == "" ? "" : " and " + whr.Replace("csbm", "cs_cs.bm"));
                        mainsql = mainsql1 + " union " + mainsql2;

                    }
                    else
                    {
                        mainsql = "Select cs_xy.id as id,cs_xy.xh as xh,username,usersfh,xyfz,xyxh,cs_cs.bm as csbm FROM  (cs_xy INNER JOIN cs_px on  CONCAT(',',cs_xy.csbm,',') like CONCAT('%,',cs_px.bm,',%')) INNER JOIN cs_cs on cs_cs.bm like CONCAT(cs_px.bm,'%') " +
                                                                (whr + "" == "" ? "" : " where " + whr.Replace("csbm", "cs_cs.bm"));
                        mainsql = mainsql + ";Select cs_xy.id as id,cs_xy.xh as xh,username,usersfh,xyfz,xyxh,cs_cs.bm as csbm FROM  cs_xy INNER JOIN cs_cs on CONCAT(',', cs_xy.csbm,',') like CONCAT('%,',cs_cs.bm,',%') " +
                                                                (whr + "" == "" ? "" : " where " + whr.Replace("csbm", "cs_cs.bm"));
                        mainsql = mainsql + "|Select usersfh,gzdw FROM cs_student where (regtype is null or regtype<>1)" + " /usersfh/0";

                    }
                    // whr is also applied to the cs_dj part. Because it now sits inside mainsql,
                    // it is cleared here and in ViewState, and getmaindt receives null for it.
                    mainsql += "|Select * FROM  cs_dj " + (whr + "" == "" ? "" : " where " + whr) + "/usersfh,csbm/1";
                    whr = null;
                    ViewState["whr"] = null;
                }
                ViewState["mainsql"] = mainsql;
                // Here a sort in the request is used as given, replacing the value Page_Load
                // chose.
                sort = Request["sort"] != null ? Request["sort"].ToString() : dtr0["orderby"] != DBNull.Value ? dtr0["orderby"].ToString() : "xh,id";
                ViewState["sort"] = sort;
            }
        }
        DataTable dt = MyClass.getmaindt(mainsql, whr,screenwhr, datewhr,sort);
        return dt;
    }
    #endregion
 
    #region GridView

    /// <summary>
    /// Adds one BoundField per list column (lb=3, listxm=1, BH order). SortExpression is the field
    /// name, which GridView1_Sorting receives. Width is parsed as a Unit string such as "80px".
    /// </summary>
    public void GridView1_mk() //列表数据源
    {
        dt1 = MyClass.getdt("Select TITLE,TWORD,width from ff_listxm where lb=3 and listxm=1 and instr(fbm,'" + mlbm + "')>0 order by BH", null);
        foreach (DataRow dtr in dt1.Rows)
        {
            BoundField bf3 = new BoundField();
            bf3.HeaderText = Convert.ToString(dtr["TITLE"]);
            bf3.DataField = Convert.ToString(dtr["TWORD"]);
            bf3.SortExpression = Convert.ToString(dtr["TWORD"]);
            if (dtr["Width"] != DBNull.Value)
            {
                bf3.ItemStyle.Width = new Unit(Convert.ToString(dtr["width"]));
            }
            GridView1.Columns.Add(bf3);
        }
    }

    /// <summary>
    /// Binds the grid to dt_main.DefaultView. An empty table gets one blank row so a row exists to
    /// turn into a single spanning "&lt;暂无记录&gt;" cell. That blank row stays in dt_main afterwards.
    /// </summary>
    private void GridView1_Bing()
    {
        bool needAdd = false;
        if (dt_main.Rows.Count == 0)
        {
            dt_main.Rows.Add();
            needAdd = true;
        }
        GridView1.DataSource = dt_main.DefaultView;
        GridView1.DataBind();
        if (needAdd)
        {
 
            int columncount = GridView1.Rows[0].Cells.Count;
            GridView1.Rows[0].Cells.Clear();
            GridView1.Rows[0].Cells.Add(new TableCell());
            GridView1.Rows[0].Cells[0].ColumnSpan = columncount;
            GridView1.Rows[0].Cells[0].Text ="　<暂无记录>　";
 
        }
        // Row 0 exists whenever the current page has data, and always after the blank row above.
        // Its BackColor is stored in ViewState gvcolor.
        Color gvrcolor = GridView1.Rows[0].BackColor;
        ViewState["gvcolor"] = gvrcolor;
    }
    protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
    {
    }
    /// <summary>
    /// Absolute row = PageIndex * PageSize + row on the page. For example, page 2, size 10, row 3
    /// gives 23. DetailsView1 shows one record per page, so its PageIndex is that same number.
    /// </summary>
    protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
    {
        ViewState["dtindex"] = GridView1.PageIndex * GridView1.PageSize + e.NewSelectedIndex;
        DetailsView1.PageIndex = Convert.ToInt16(ViewState["dtindex"]);
        DetailsView1_Bing();
        GridView1_Bing();
    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Only the index is stored here. GridView1_PageIndexChanged rebinds after it.
        GridView1.PageIndex = e.NewPageIndex;
    }
    protected void GridView1_PageIndexChanged(object sender, EventArgs e)
    {
        GridView1_Bing();
    }
    /// <summary>
    /// Deletes every checked row on the current page. It walks from the last row up so each
    /// RemoveAt does not shift the positions of rows not yet visited. Each grid row needs a
    /// CheckBox with ID "ckb", and DataKeys must include "id".
    /// </summary>
    public void GridView1_MassDelete(Object sender, CommandEventArgs e)
    {
        int dtindex = GridView1.PageIndex * GridView1.PageSize;
        for (int i1 = GridView1.Rows.Count - 1; i1 >= 0; --i1)
            if (((CheckBox)GridView1.Rows[i1].FindControl("ckb")).Checked)
            {
                dt_main.Rows.RemoveAt(dtindex + i1);
                string ss = Convert.ToString(dtr0["TWORD"]);
                sql = "DELETE FROM " + ss + " WHERE ID=" + Convert.ToInt32(GridView1.DataKeys[i1].Values["id"]);
                MyClass.runsql(sql, null);
            }
        DetailsView1_Bing();
        GridView1_Bing();
    }
    protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
    {
        // One ASC/DESC toggle is shared by all columns. For example, clicking username gives
        // "username ASC", and clicking any column next gives DESC. The sort applies to DefaultView
        // now and is kept in ViewState sort for postbacks.
        if (ViewState["orderby"] == null)
        {
            ViewState["orderby"] = "ASC";
        }
        else if (ViewState["orderby"].ToString() == "ASC")
        {
            ViewState["orderby"] = "DESC";
        }
        else
        {
            ViewState["orderby"] = "ASC";
        }
        ViewState["sort"]=e.SortExpression + " " + ViewState["orderby"].ToString();
        dt_main.DefaultView.Sort = ViewState["sort"].ToString();
        GridView1_Bing();
    }
    /// <summary>
    /// Adds two extra header rows above the normal header. The dropdown row is inserted at position
    /// 0 first, then the checkbox row is inserted at 0, so the checkbox row ends up on top. Both
    /// start with two empty cells 30 and 60 wide, ahead of one cell per list column.
    /// </summary>
    protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.Header)
        {
            GridViewRow newRow = new GridViewRow(0, 0, DataControlRowType.Header, DataControlRowState.Normal);
            TableHeaderCell tcell = new TableHeaderCell();
            if (dt_main != null)
            {
                tcell.Width = 30;
                newRow.Cells.Add(tcell);
                tcell = new TableHeaderCell();
                tcell.Width = 60;
                newRow.Cells.Add(tcell);
                xh = 0;
                Literal li ;
                dt1 = MyClass.getdt("Select TITLE,TWORD,width from ff_listxm where lb=3 and listxm=1 and instr(fbm,'" + mlbm + "')>0 order by BH", null);
                foreach (DataRow dtr in dt1.Rows)
                {
                    tcell = new TableHeaderCell();
                    li = new Literal();
                    li.Text = Convert.ToString(dtr["TITLE"]);
                    tcell.Controls.Add(li);
                    DropDownList ddl = new DropDownList();
                    // getddlArlist builds the dropdown's items from dt_main's values for that
                    // field, with a limit argument of 10.
                    ArrayList ardd = MyClass.getddlArlist(dt_main, Convert.ToString(dtr["tword"]),10);
                    ddl.DataSource = ardd;
                    ddl.DataBind();
                    // The dropdown's ID is the field name, and myddl_change reads the posted value
                    // under GridView1$ctl01$<field>. xh is the column position put into the
                    // onchange argument.
                    ddl.ID = dtr["TWORD"].ToString();
                    ddl.Attributes.Add("onchange", "myddl_change('" + xh +"_"+ dtr["TWORD"].ToString() + "')");
                    ddl.Width = 15;
                    tcell.Controls.Add(ddl);
                    newRow.Cells.Add(tcell);
                    xh += 1;
                }
            }
            ((GridView)sender).Controls[0].Controls.AddAt(0, newRow);
            newRow = new GridViewRow(0, 0, DataControlRowType.Header, DataControlRowState.Normal);
            if (dt_main != null)
            {
                tcell = new TableHeaderCell();
                tcell.Width = 30;
                newRow.Cells.Add(tcell);
                tcell = new TableHeaderCell();
                tcell.Width = 60;
                newRow.Cells.Add(tcell);
                xh = 0;
                foreach (DataRow dtr in dt1.Rows)
                {
                    tcell = new TableHeaderCell();
                    System.Web.UI.HtmlControls.HtmlInputCheckBox cb = new System.Web.UI.HtmlControls.HtmlInputCheckBox();
                    cb.Style.Value = "Width:15px";
                    cb.ID = dtr["TWORD"].ToString();
                    tcell.Controls.Add(cb);
                    Literal li = new Literal();
                    li.Text = Convert.ToString(dtr["TITLE"]);
                    tcell.Controls.Add(li);
                    newRow.Cells.Add(tcell);
                    xh += 1;
                }
            }
            ((GridView)sender).Controls[0].Controls.AddAt(0, newRow);
        }
  
    }
    /// <summary>
    /// Adds hover colouring and paints yellow the row whose position on the page equals dtindex %
    /// PageSize. For example, dtindex 23 with PageSize 10 marks row 3.
    /// </summary>
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Attributes.Add("onMouseOver", "t=this.style.backgroundColor;this.style.backgroundColor='#ebebce'");
            e.Row.Attributes.Add("onMouseOut", "this.style.backgroundColor=t");
            e.Row.Attributes.CssStyle.Add("cursor", "hand");
            dtindex = Convert.ToInt16(ViewState["dtindex"]);
            gvindex = dtindex % GridView1.PageSize;
            if (e.Row.RowIndex == gvindex) e.Row.BackColor = Color.Yellow;
        }
    }
    protected void GridView1_Loaddate(Object sender, CommandEventArgs e)
    {
        Response.Write("试试");
    }
    /// <summary>
    /// Streams an import with progress. It first writes ProgressBar.aspx's text (read as gb2312) so
    /// the client has BeginTrans, SetPorgressBar, EndTrans and SetTimeInfo, and flushes after each
    /// script. mlbm, whr and dtr0 are reloaded from this request. Work happens only when
    /// FileUpload1 has a file.
    /// </summary>
    protected void ajax_Loaddate()
    {
        DateTime dstart = DateTime.Now;
        string strPath = @"./ProgressBar.aspx";
        strPath = System.IO.Path.Combine(Server.MapPath("."), "../ProgressBar.aspx");
        System.IO.StreamReader sr = new System.IO.StreamReader(strPath, System.Text.Encoding.GetEncoding("gb2312"));
        string str = sr.ReadToEnd();
        sr.Close();
        Response.Write(str);
        Response.Flush();
        System.Threading.Thread.Sleep(1000);
        Response.Write("<script>BeginTrans('开始导入,请稍候...');</script>");
        Response.Flush();


        mlbm = sqlstr(Convert.ToString(Request["mlbm"]));
        whr = Convert.ToString(Request["whr"]);
        dtr0 = MyClass.getdtr("Select * from ff_listxm where bm='" + mlbm + "'", null);
        HttpFileCollection uploadFiles = System.Web.HttpContext.Current.Request.Files;
        int dfiles = uploadFiles.Count;
        string Upload_path = Server.MapPath("~/upload/");
        if (FileUpload1.HasFile == true)
        {
            string fileExt = System.IO.Path.GetExtension(FileUpload1.FileName).ToLower();
            // Only .xls files of at most 1024000 bytes are accepted. Anything else writes the
            // message and stops.
            if (fileExt != ".xls"||FileUpload1.PostedFile.ContentLength>1024000)
            {
                Response.Write(Label1.Text = "文件类型或者文件大小超出１Ｍ或者文件类型不对");
                return;
            }
 
            // Running EXCEL processes are killed before the upload is saved over
            // upload/xlzdload.xls and opened through Excel interop.
            MyClass.processkill("EXCEL");
            FileUpload1.PostedFile.SaveAs(Upload_path + "xlzdload.xls");

            #region 处理excel数据
        Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
        object missing = System.Reflection.Missing.Value;
        Microsoft.Office.Interop.Excel.Sheets sheets;
        Microsoft.Office.Interop.Excel.Workbook book = null;
        book = excelApp.Workbooks.Open(Upload_path + "xlzdload.xls", missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
        sheets = book.Worksheets;
        Microsoft.Office.Interop.Excel.Worksheet sheet = (Microsoft.Office.Interop.Excel.Worksheet)sheets.get_Item(1);

        Microsoft.Office.Interop.Excel.Range currcell, findcell;
        int drange = sheet.UsedRange.Rows.Count;
        DataTable fdt1 = MyClass.getdt("Select * from ff_listxm where lb=3 and loadxm>0 and instr(fbm,'" + mlbm + "')>0 order by BH", null);
        int dfzbs = fdt1.Rows.Count;
        int k;
        int ssxh = 0;
        int insert = 0;
        int update = 0;
        int prog = 0;

        string[] fileds = new string[dfzbs];
        int[] fidx = new int[dfzbs];
        string stword = dtr0["TWORD"].ToString();
        string tempstr = "";
        
        // For each import field (lb=3, loadxm>0, BH order), the sheet is searched for a cell whose
        // whole text equals the field name. Only matches in rows 1 to 2 count, and the column goes
        // into fidx. Fields not found are listed in Label_msg and keep fidx 0, so they are skipped
        // below. ssxh is the usersfh column.
        for (k = 1; k <= dfzbs; k++)
        {
            string tempsave = fdt1.Rows[k - 1]["tword"].ToString();
            fileds[k - 1] = tempsave;
            findcell = (Microsoft.Office.Interop.Excel.Range)sheet.Cells.Find(tempsave, Missing.Value, Missing.Value, Microsoft.Office.Interop.Excel.XlLookAt.xlWhole, missing, Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext, missing, missing, missing);
            if (findcell == null || findcell.Row > 2)
            {
                tempstr += tempsave + ",";
            }
            else
            {
                fidx[k - 1] = findcell.Column;
                if (tempsave == "usersfh")
                {
                    ssxh = findcell.Column;
                }

            }
        }
        if (tempstr != "")
        {
            Label_msg.Text = tempstr + "未找到对应列";
        }

        // One connection from getcon is shared by the lookups and fills below and closed by
        // closecon after the last write.
        object trcon = MyClass.getcon(false);

        // id=-1 matches no row as long as no id is -1, so fdt starts as an empty table with the
        // target's columns, ready for new rows.
        DataTable fdt = MyClass.getdt("Select * FROM " + stword+" where id=-1", trcon);
        DataTable fdt2;
        int row, tp;
        // Data starts at sheet row 4. drange is the used-range row count, so the loop runs only
        // when drange is at least 4.
        for (row = 4; row <= drange; row++)
        {
            string stt;
            string mn;
            DataRow fdtr;
      
            // For cs_admin, cs_student and cs_xy, usersfh decides between update and insert. A
            // blank usersfh cell skips the row, and the lookup uses the value with spaces removed
            // and upper-cased. A found id updates that record in place, counts as an update and
            // goes to the next row.
            if (stword == "cs_admin" || stword == "cs_student" || stword == "cs_xy")
            {
                currcell = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[row, ssxh];
             
                if (currcell.get_Value(System.Reflection.Missing.Value) == null)
                  continue;
                usersfh= currcell.get_Value(System.Reflection.Missing.Value).ToString().Replace(" ", "").ToUpper();
                 id = MyClass.getid("select id from " + stword + " where usersfh='" + sqlstr(usersfh) +"'",trcon);
                if (id > 0)
                {
                    
                    fdt2 = MyClass.getdt("Select * FROM " + stword + " where id=" + id, trcon);
                    DataRow fdtr2 = fdt2.Rows[0];
                    for (i = 1; i <= dfzbs; i++)
                    {
                        mn = fileds[i - 1];
                        tp = fidx[i - 1];
                        if ( tp != 0 && mn != "usersfh")
                        {
                            currcell = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[row, tp];
                            if ((currcell.get_Value(System.Reflection.Missing.Value)) != null)
                            {
                                stt = ((currcell.get_Value(System.Reflection.Missing.Value)) + "").Replace(" ", "");
                                // Conversion: UserPass text without the "md5_" prefix is hashed.
                                // Boolean columns take 是 as true and 否 as false. String columns
                                // get the space-stripped text. Anything else receives the raw cell
                                // value.
                                fdtr2[mn] = mn == "UserPass"&&(stt+"    ").Substring(0, 4) != "md5_" ? MyClass.getmd5(stt)
                                     : fdt2.Columns[mn].DataType.Name == "Boolean" && stt == "是" ? true
                                     : fdt2.Columns[mn].DataType.Name == "Boolean" && stt == "否" ? false
                                     : fdt2.Columns[mn].DataType.Name == "String" ? stt  : (currcell.get_Value(System.Reflection.Missing.Value));
                            };
                        }
                    }
                    MyClass.dtfill("Select * from " + stword + " where id=-1", fdt2, trcon);
                    update += 1;
                    continue;
                }
            }
            fdtr = fdt.NewRow();
            for (i = 1; i <= dfzbs; i++)
            {
                mn = fileds[i - 1];
                tp = fidx[i - 1];
                if (tp != 0)
                {
                    string tempsave = fdt.Columns[mn].DataType.Name;
                    currcell = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[row, tp];
                    if ((currcell.get_Value(System.Reflection.Missing.Value)) != null)
                    {
                        stt = ((currcell.get_Value(System.Reflection.Missing.Value)) + "").Replace(" ", "");
                        // New rows store usersfh lower-cased. The other conversions match the
                        // update branch, and MySqlDateTime columns are built from the cell value
                        // through Convert.ToDateTime.
                        fdtr[mn] = mn == "usersfh" ? stt.ToLower() : mn == "UserPass" && (stt + "    ").Substring(0, 4) != "md5_" ? MyClass.getmd5(stt) :
                              tempsave == "Boolean" && stt == "是" ? true : tempsave == "Boolean" && stt == "否" ? false  : tempsave == "String" ? stt : tempsave == "MySqlDateTime" ? new MySqlDateTime(Convert.ToDateTime(currcell.get_Value(System.Reflection.Missing.Value))) : (currcell.get_Value(System.Reflection.Missing.Value));
                    };
                }
            }
            fdt.Rows.Add(fdtr);
            insert += 1;
            // Progress is a percentage over the data rows: row 4 of drange 103 gives 1*100/100 =
            // 1. A script is written only when the value rises, so there are at most 100 updates.
            // drange - 3 is at least 1 whenever the loop runs.
            tp = ((row - 3) * 100) / (drange - 3);
            if (tp > prog)
            {
                prog = tp;
                Response.Write("<script>SetPorgressBar(" + tp + ");</script>");
                Response.Flush();
            }
        }
        #endregion
        Response.Write("<script>EndTrans('最后整理,请稍侯……');</script>");
        Response.Flush();
       
        // All new rows are written in one dtfill at the end. Rows left with a null xh then get xh
        // = id, so they sort in insertion order.
        MyClass.dtfill("Select * from " + dtr0["TWORD"] + " where id=-1", fdt,trcon);
        MyClass.runsql("update " + dtr0["TWORD"] + " set xh=id where xh is null",trcon);
        MyClass.closecon(trcon, false);
        excelApp.Quit();
        excelApp = null;
        Response.Write("<script>EndTrans('处理完成。共插入" + insert + "条记录,更新" + update + "条记录');</script>"); 
        Response.Write("<script>SetTimeInfo('用时" + MyClass.GetTimeSpan(dstart, DateTime.Now) + "');</script>");
        Response.Flush();
        System.Threading.Thread.Sleep(2000);
        }
    }
    /// <summary>
    /// Exports dt_main to Excel. If dtr0 xlsmb names a workbook under images/xls, outxlsmb fills a
    /// copy of it. Otherwise a new workbook gets an import-field header from outmb (Headertype
    /// nonzero, which is the default) or list-column fields (Headertype 0), then outxls writes the
    /// data.
    /// </summary>
    protected void GridView1_Savedate()
    {
        MyClass.processkill("EXCEL");

        Microsoft.Office.Interop.Excel.Application myExcel = new Microsoft.Office.Interop.Excel.ApplicationClass();
        myExcel.Visible = false;
        Microsoft.Office.Interop.Excel.Workbook work;
        Microsoft.Office.Interop.Excel.Worksheet sheet;
        string ddstword = Convert.ToString(MyClass.getidobj("select tword from ff_listxm where bm='" + mlbm + "'", null));

        if (dtr0["xlsmb"] != DBNull.Value)
        {
            string mbstr = dtr0["xlsmb"].ToString();
            string drpath2 = Server.MapPath("~/images/xls/") + mbstr;
            work = myExcel.Workbooks.Open(drpath2);
            sheet = (Microsoft.Office.Interop.Excel.Worksheet)work.Worksheets[1];

            dt_xm = MyClass.getdt("Select TITLE,TWORD,width from ff_listxm where lb=3 and fxm=1 and instr(fbm,'" + mlbm + "')>0 order by BH", null);
            MyClass.outxlsmb(sheet, dt_main, dt_xm);
        }
        else
        {
            work = myExcel.Workbooks.Add(true);
            sheet = (Microsoft.Office.Interop.Excel.Worksheet)work.Worksheets[1];

            if (Headertype != 0)
            {
                dt_xm = MyClass.getdt("Select * from ff_listxm where lb=3 and loadxm>0 and instr(fbm,'" + mlbm + "')>0 order by BH", null);
                MyClass.outmb(sheet, dt_main, dt_xm, ddstword);

            }
            else
            {
                dt_xm = MyClass.getdt("Select * from ff_listxm where lb=3 and listxm=1 and instr(fbm,'" + mlbm + "')>0 order by BH", null);
            }
            MyClass.outxls(sheet, dt_main ,  dt_xm, ddstword,0);
        }


        // Alerts are off so SaveAs overwrites an existing upload\ffload(<tword>).xls without
        // prompting.
        myExcel.DisplayAlerts = false;
        myExcel.AlertBeforeOverwriting = false;

        string dd2 = "upload\\ffload(" + ddstword + ").xls";

        work.SaveAs(Server.MapPath("../") + dd2, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
        myExcel.Quit();
        myExcel = null;

        // The "top:" prefix and relative path are the reply the client reads to find the file.
        Response.Write("top:..\\" + dd2);
    }
    /// <summary>
    /// Writes an empty import template: outmb gets null data and the same lb=3, loadxm&gt;0 field
    /// set that ajax_Loaddate searches for in rows 1 to 2. mlbm is taken from ViewState. The reply
    /// is prefixed "url:".
    /// </summary>
    protected void GridView1_Outmb()
    {
        mlbm = Convert.ToString(ViewState["mlbm"]);
        MyClass.processkill("EXCEL");

        Microsoft.Office.Interop.Excel.Application myExcel = new Microsoft.Office.Interop.Excel.ApplicationClass();
        myExcel.Visible = false; 
        Microsoft.Office.Interop.Excel.Workbook work = myExcel.Workbooks.Add(true);
        Microsoft.Office.Interop.Excel.Worksheet sheet = work.Worksheets[1] as Microsoft.Office.Interop.Excel.Worksheet;
        string ddstword = Convert.ToString(MyClass.getidobj("select tword from ff_listxm where bm='" + mlbm + "'", null));

        dt_xm = MyClass.getdt("Select * from ff_listxm where lb=3 and loadxm>0 and instr(fbm,'" + mlbm + "')>0 order by BH", null);
        MyClass.outmb(sheet, null, dt_xm, ddstword);

        myExcel.DisplayAlerts = false;
        myExcel.AlertBeforeOverwriting = false;

        string dd2 = "upload\\ffload(模板_" + ddstword + ").xls";
        work.SaveAs(Server.MapPath("../")+ dd2, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
        myExcel.Quit();
        myExcel = null;
        Response.Write("url:..\\" + dd2);

    }


    protected void GridView1_Pageyn(Object sender, CommandEventArgs e)
    {
        // Toggles between 10 and 100 rows per page. Any other size becomes 10.
        GridView1.PageSize = GridView1.PageSize == 10 ? 100 : 10;
        GridView1_Bing();
        DetailsView1_Bing();
    }
    /// <summary>
    /// idstr is "&lt;position&gt;_&lt;field&gt;", and the field is everything after the first
    /// underscore, so "2_user_name" filters on "user_name". "&lt;全部&gt;" keeps every row. Otherwise
    /// matching rows are copied into a clone that replaces dt_main for this request only, with
    /// quotes doubled for DataTable.Select.
    /// </summary>
    public void myddl_change(string idstr)
    {
        string column=idstr.Substring(idstr.IndexOf('_') + 1);
        string ctrlIDStr ="GridView1$ctl01$"+column; 
        str = Convert.ToString(Request[ctrlIDStr]);
        if (str != "<全部>")
            {
                DataTable copyTable = dt_main.Clone();
                DataRow[] drs = dt_main.Select(column + "='" + (str + "").Replace("'", "''") + "'");
                foreach (DataRow dr in drs)
                {
                    copyTable.Rows.Add(dr.ItemArray);
                }
                dt_main = copyTable;
            }
        // Index 0 shows the first row of the filtered table in the detail view.
        DetailsView1_Bing(0);
        GridView1_Bing();
    }

    protected void move_up(Object sender, CommandEventArgs e)
    {
        // Uses the selected absolute row. MyClass.move receives that row's xh and a direction, the
        // table is reloaded, and the selection moves with the record to iidx - 1.
        int iidx = Convert.ToUInt16(ViewState["dtindex"]);
        if (iidx>0)
        {
            xh = Convert.ToUInt16(dt_main.Rows[iidx]["xh"]);
            MyClass.move(Convert.ToString(dtr0["TWORD"]), xh, "up");
            dt_main = getdt();
            ViewState["dtindex"] = iidx-1;
            GridView1_Bing();
        }
    }

    protected void move_down(Object sender, CommandEventArgs e)
    {
        int iidx = Convert.ToUInt16(ViewState["dtindex"]);
        // Only rows above the last one can move down, and the selection follows to iidx + 1.
        if (iidx < dt_main.Rows.Count-1)
        {
            xh = Convert.ToUInt16(dt_main.Rows[iidx]["xh"]);
            MyClass.move(Convert.ToString(dtr0["TWORD"]), xh, "down");
            dt_main = getdt();
            ViewState["dtindex"] = iidx+1;
            GridView1_Bing();
        }
    }
    /// <summary>
    /// Renames the person in the current detail row across cs_xy, cs_dj, cs_admin and cs_student,
    /// matched by usersfh. Tables change only for a non-empty new value. The in-memory row takes
    /// the posted value in every case.
    /// </summary>
    public void reusername(string xm)
    {
        DataRow dtr1 = dt_main.Rows[DetailsView1.PageIndex];
        string usersfh = dtr1["usersfh"].ToString();
        string username = dtr1["username"].ToString();
        string s = Convert.ToString(Request["DetailsView1$" + xm]);
        if (s != "" && s != username)
        {
            MyClass.runsql("update cs_xy set username='" + sqlstr(s) + "' where usersfh='" + sqlstr(usersfh) + "'", null);
            MyClass.runsql("update cs_dj set username='" + sqlstr(s) + "' where usersfh='" + sqlstr(usersfh) + "'", null);
            MyClass.runsql("update cs_admin set username='" + sqlstr(s) + "' where usersfh='" + sqlstr(usersfh) + "'", null);
            MyClass.runsql("update cs_student set username='" + sqlstr(s) + "' where usersfh='" + sqlstr(usersfh) + "'", null);
        }
        dtr1[xm] = s;
        DetailsView1_Bing();
        GridView1_Bing();

    }
    /// <summary>
    /// Changes usersfh in the same four tables, but only when the new value is non-empty, differs,
    /// and is not already present in this page's TWORD table. Otherwise nothing changes.
    /// </summary>
    public void reusersfh(string xm)
    {
        DataRow dtr1 = dt_main.Rows[DetailsView1.PageIndex];
        string usersfh = dtr1["usersfh"].ToString();
        string s = Convert.ToString(Request["DetailsView1$" + xm]);
        if (s != "" && s != usersfh)
        {
        if (!MyClass.exist("Select id from "+ dtr0["TWORD"].ToString()+" where usersfh='" + sqlstr(s) + "'"))
        {
            MyClass.runsql("update cs_xy set usersfh='" + sqlstr(s) + "' where usersfh='" + sqlstr(usersfh) + "'", null);
            MyClass.runsql("update cs_dj set usersfh='" + sqlstr(s) + "' where usersfh='" + sqlstr(usersfh) + "'", null);
            MyClass.runsql("update cs_admin set usersfh='" + sqlstr(s) + "' where usersfh='" + sqlstr(usersfh) + "'", null);
            MyClass.runsql("update cs_student set usersfh='" + sqlstr(s) + "' where usersfh='" + sqlstr(usersfh) + "'", null);
            dtr1[xm] = s;
        }
        }
        DetailsView1_Bing();
        GridView1_Bing();

    }
    /// <summary>
    /// Doubles single quotes, so O'Neil becomes O''Neil. For contype other than 1, backslashes are
    /// doubled too, so a\b becomes a\\b. null stays null.
    /// </summary>
    private string sqlstr(string s)
    {
        if (s == null) return null;
        s = s.Replace("'", "''");
        return MyClass.contype == 1 ? s : s.Replace("\\", "\\\\");
    }
    /// <summary>
    /// Creates a cs_student row from the new record's usersfh and xyname when none exists for that
    /// usersfh.
    /// </summary>
    protected void xxtb_xy(DataRow dtr1)
    {
        string usersfh = dtr1["usersfh"].ToString();
        string username = dtr1["xyname"].ToString();
        if (!MyClass.exist("Select id from cs_student where usersfh='" + sqlstr(usersfh) + "'"))
        {
            MyClass.runsql("insert into cs_student (usersfh,username) values ('" + sqlstr(usersfh) + "','" + sqlstr(username) + "')", null);
        }
    }
    #endregion
    #region 学员答题

    /// <summary>
    /// Clears 答卷ip on the current cs_dj record, then reloads and rebinds.
    /// </summary>
    public void dj_换机答题()
    {
        int id = Convert.ToInt32(DetailsView1.DataKey[0]);
        sql = "update cs_dj set 答卷ip=null where id=" + id;
        MyClass.runsql(sql, null);
        System.Threading.Thread.Sleep(500);
        dt_main = getdt();
        DetailsView1_Bing();
        GridView1_Bing();
    }
    public void dj_清除答卷()
    {
        int id = Convert.ToInt32(DetailsView1.DataKey[0]);
        // Clears every answer and score column of the current cs_dj record, leaving the record
        // itself in place.
        sql = "update cs_dj set sjbm=null,stb=null,成绩=null,jjdate=null,答卷ip=null,交卷ip=null,答卷=null,判卷=null where id=" + id;
        MyClass.runsql(sql, null);
        System.Threading.Thread.Sleep(500);
        dt_main = getdt();
        DetailsView1_Bing();
        GridView1_Bing();
    }
 
  
    /// <summary>
    /// Navigation helpers: each takes bm from the selected row (ViewState dtindex), puts a filter
    /// in Session whr and a label in Session whrname, and redirects to admin_main with another
    /// mlbm. For example, bm "P01" gives whr "ty-1:csbm=P01", which Page_Load passes through
    /// getnormalwhr.
    /// </summary>
    public void px_参训学员()
    {
        int id = Convert.ToUInt16(ViewState["dtindex"]);
        string pxbm = dt_main.Rows[id]["bm"].ToString();
        Session["whr"] = "ty-1:csbm=" + pxbm;
        Session["whrname"] = MyClass.getidobj("Select pxname from " + dtr0["TWORD"].ToString() + " where bm='" + pxbm + "'", null).ToString();
        Response.Redirect("admin_main.aspx?mlbm=212");
    }
    public void px_考试项目()
    {
        int id = Convert.ToUInt16(ViewState["dtindex"]);
        string pxbm = dt_main.Rows[id]["bm"].ToString();
        Session["whr"] = "ty-2:bm=" + pxbm;
        Session["whrname"] = MyClass.getidobj("Select pxname from " + dtr0["TWORD"].ToString() + " where bm='" + pxbm + "'", null).ToString();
        Response.Redirect("admin_main.aspx?mlbm=202");
    }
    public void cs_参试学员()
    {
        int id = Convert.ToUInt16(ViewState["dtindex"]);
        string csbm = dt_main.Rows[id]["bm"].ToString();
        Session["whr"] = "ty-1:csbm=" + csbm;
        Session["whrname"] = MyClass.getidobj("Select csname from " + dtr0["TWORD"].ToString() + " where bm='" + csbm + "'", null).ToString();
        Response.Redirect("admin_main.aspx?mlbm=212");
    }
    public void student_考试报名()
    {
        int id = Convert.ToUInt16(ViewState["dtindex"]);
        string usersfh = dt_main.Rows[id]["usersfh"].ToString();
        string username = dt_main.Rows[id]["username"].ToString();
        // Unlike the other helpers, this filter is a plain SQL condition on usersfh rather than a
        // "ty-n:" form.
        Session["whr"] = "usersfh='" + usersfh + "'";
        Session["whrname"] = username + "_" + usersfh;
        Response.Redirect("admin_main.aspx?mlbm=212");
    }
    public void sj_试卷编辑()
    {
        int id = Convert.ToUInt16(ViewState["dtindex"]);
        string sjbm = dt_main.Rows[id]["bm"].ToString();
        Session["whr"] = "stbm='" + sjbm + "'";
        Session["whrname"] = MyClass.getidobj("Select sjname from " + dtr0["TWORD"].ToString() + " where bm='" + sjbm + "'", null).ToString();
        Response.Redirect("admin_main.aspx?mlbm=206");
    }
    /// <summary>
    /// Saves the current whr as Session defaultset, hides main_iframe1, shows main_iframe2, and
    /// loads admin_list.aspx with mlbm=207 into mainiframe2.
    /// </summary>
    public void st_题库选题()
    {
        Session["defaultset"] = whr;
        Response.Write("<script>top.mainiframe.main_iframe1.style.display = 'none';</script>");
        Response.Write("<script>top.mainiframe.main_iframe2.style.display = '';</script>");
        Response.Write("<script>top.mainiframe.mainiframe2.location.href=('admin_list.aspx?mlbm=207');</script>");
    }
    public void cs_填加定时()
    {
    }
    /// <summary>
    /// Sets exam progress csjd on the current cs_cs record. jd 1 clears bdate and edate, jd 2 sets
    /// bdate to now() and clears edate, and jd 3 sets edate and keeps bdate. For example, jd 2
    /// gives "update cs_cs set bdate=now(),edate=null,csjd=2 where id=&lt;id&gt;".
    /// </summary>
    public void cs_考试进度(int jd)
    {
        int id = Convert.ToInt32(DetailsView1.DataKey[0]);
        sql = "update cs_cs set " + (jd == 3 ? "edate=now()," : (jd == 2 ? "bdate=now(),edate=null," : jd == 1 ? "bdate=null,edate=null," : "")) + "csjd=" + jd + " where id=" + id;
        MyClass.runsql(sql, null);
        System.Threading.Thread.Sleep(500);
        dt_main = getdt();
        DetailsView1_Bing();
        GridView1_Bing();
    }
    public void xy_更改信息()
    {
        DataRow dtr1 = dt_main.Rows[DetailsView1.PageIndex];
        string usersfh = dtr1["usersfh"].ToString();
        // Opens mlbm 211 in mainiframe1 with a whr of the form "ty-5:usersfh=~<value>~" for the
        // current row's usersfh.
        Response.Write("<script>top.mainiframe.mainiframe1.location.href=('admin_main.aspx?mlbm=211&whr=ty-5:usersfh=~" + usersfh + "~');</script>");
    }
    /// <summary>
    /// Copies every file directly inside path (not subfolders) into ~/photo/, creating that folder
    /// if needed and overwriting files of the same name. path must end with a separator, since file
    /// paths are formed as path + name.
    /// </summary>
    public void ff_loadimg(string path)
    {
        DirectoryInfo dir = new DirectoryInfo(path);
        FileInfo[] fileinfos = dir.GetFiles();
        foreach (FileInfo fileinfo in fileinfos)
        {
            string fn = fileinfo.Name;
            string filepath = path + fn;
            FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read);
            int len = Convert.ToInt32(fs.Length);
            Byte[] pic = new Byte[len];
            fs.Read(pic, 0, len);
            fs.Close();
            FileStream spic = null;
            string saveDir = Server.MapPath("~/photo/");
            if (!Directory.Exists(saveDir))
            {
                Directory.CreateDirectory(saveDir);
            }
            spic = new FileStream(saveDir + fn, FileMode.Create, FileAccess.ReadWrite);
            spic.Write(pic, 0, pic.Length);
            spic.Close();
        }

    }
    public void timer_启动定时(int ty)
    {
        int id = Convert.ToInt32(DetailsView1.DataKey[0]);
        // timerty 1 starts and 0 stops the timer of the current cs_timer record.
        sql = "update cs_timer set timerty=" + ty + " where id=" + id;
        MyClass.runsql(sql, null);
        System.Threading.Thread.Sleep(500);
        dt_main = getdt();
        DetailsView1_Bing();
        GridView1_Bing();

    }
    public void timer_定时返回()
    {
    }
    public void img_up(string ty,string fpt)
    {
        if (dt_main.Rows.Count >0)
        {
            id = Convert.ToInt16(dt_main.Rows[Convert.ToInt16(ViewState["dtindex"])]["id"]);
        }
        HttpFileCollection uploadFiles = System.Web.HttpContext.Current.Request.Files;
        HttpPostedFile postedfile=uploadFiles[0];
        for (int i = 0; i < uploadFiles.Count; i++)
        {
            postedfile = uploadFiles[i];
            string drstr = Path.GetFileName(postedfile.FileName).ToLower();
            string dostr = Path.GetExtension(postedfile.FileName).ToLower();
            if (drstr!="")
            {
                postedfile = uploadFiles[i];    
                break;
            }
        }

        Byte[] buffer = new Byte[postedfile.InputStream.Length];
        postedfile.InputStream.Read(buffer, 0, buffer.Length);
     if (ty == "photo" || ty == "picture")
         MyClass.streamupdate("update " + Convert.ToString(dtr0["TWORD"]) + " set " + ty + "=@pic where id=" + id, buffer);
     else if (ty == "p_photo")
     {
         // p_photo files get a ".jpg" extension under ~/photo. p_picture files below get no
         // extension and go under ~/picture.
         string savePath = Server.MapPath("~/photo");
         string imgname = dt_main.Rows[Convert.ToInt16(ViewState["dtindex"])]["usersfh"] + "_" + dt_main.Rows[Convert.ToInt16(ViewState["dtindex"])]["username"] + ".jpg";
         postedfile.SaveAs(savePath + "\\" + imgname);
         MyClass.runsql("update " + Convert.ToString(dtr0["TWORD"]) + " set " + ty + "='" + imgname + "' where id=" + id, null);
     }
     else if (ty == "p_picture")
     {
         string savePath = Server.MapPath("~/picture");
         string imgname = dt_main.Rows[Convert.ToInt16(ViewState["dtindex"])]["usersfh"] + "_" + dt_main.Rows[Convert.ToInt16(ViewState["dtindex"])]["username"];
         postedfile.SaveAs(savePath + "\\" + imgname);
         MyClass.runsql("update "+Convert.ToString(dtr0["TWORD"]) +" set "+ty+"='" + imgname + "' where id=" + id, null);
     }
     System.Threading.Thread.Sleep(500);
     dt_main = getdt();
     DetailsView1_Bing();
     GridView1_Bing();
    }
    #endregion
    #region 抽题
    /// <summary>
    /// Picks exam questions for the cs_cs record whose bm is posted as DetailsView1$ctl01. Earlier
    /// picks for that bm are removed, the rule is stored in cs_cs.bjjg, and for ty 1 the rule is
    /// applied. The local dtr0 and whr hide the page fields of the same names.
    /// </summary>
    public void bjjg(string xm,int ty)
    {
       string cs_cs=Convert.ToString(Request["DetailsView1$ctl01"]);
        DataRow dtr0 = MyClass.getdtr("Select *,cs_sj.bm as sj_bm FROM  cs_cs LEFT JOIN cs_sj on cs_cs.csjbm=cs_sj.bm where cs_cs.bm='" + sqlstr(cs_cs) + "'", null); ;
        string stbm = Convert.ToString(dtr0["stbm"]);
        string whr = "stbm='" + stbm + "'";
        // source null or 0 takes questions from cs_tk, and any other value from cs_st.
        string ssql = dtr0["source"] == DBNull.Value || Convert.ToInt16(dtr0["source"]) == 0 ? "cs_tk" : "cs_st";
        // Full-width spaces and "$" are removed from the posted rule. The "$" is added back below
        // when it is stored for ty 1.
        string bjjg = Convert.ToString(Request["DetailsView1$" + xm]).Replace("　", "").Replace("$","") ?? "";
        if (ty == 0 || bjjg != "")
        {
            sql = "select id,bjbm from " + ssql + " where stbm='" + stbm + "' and instr(bjbm,'" + sqlstr(cs_cs) + "')>0 ";
            DataTable fdt = MyClass.getdt(sql, null);
            string tempstr;
            foreach (DataRow fdtr in fdt.Rows)
            {
                if (fdtr["bjbm"] != DBNull.Value)
                {
                    tempstr = "@" + fdtr["bjbm"].ToString().Replace(" ", "") + "@";
                    // Removes this bm from each question's comma list. For example, "A,B,C"
                    // without B becomes "@A,,C@", then "A,,C", then "A,C". The @ markers let a
                    // leading or trailing comma be dropped.
                    fdtr["bjbm"] = tempstr.Replace(cs_cs, "").Replace("@,", "").Replace(",@", "").Replace("@", "").Replace(",,", ",");
                }
            }
            MyClass.dtfill(sql, fdt, null);
        }
        if (bjjg != "")
        {
            // The rule is stored with a "$" prefix for ty 1 and without it for ty 0.
            MyClass.runsql("update cs_cs set bjjg='" +(ty == 1 ? "$" : "")+ sqlstr(bjjg) + "' where bm='" + sqlstr(cs_cs) + "'", null);
        }
        if (ty == 0 || bjjg == "") return;
        // Rule items are comma-separated: "tx" takes all, "tx-n" takes n, and "tx-n[A:3|B:50%]"
        // takes n with quotas per tlbm category.
        this.am = bjjg.Split(',');
        foreach (string ff in am)
        {
            string[] fg;
            fg = ff.Split('-');
            int tx = Convert.ToInt16(fg[0]);
            string tlbm;
            if (fg.Length == 1)//没有下边分类
            {
                bjjg_xt(ssql, whr, tx, null, 0, cs_cs, out lbh);
                // For plain items stzs adds the number actually picked. For bracketed items it
                // adds the requested n instead.
                stzs += lbh;
            }
            else
            {
                tlbm = fg[1];
                if (tlbm.IndexOf("[") < 0)//没有一级分类
                {
                    int sl = Convert.ToInt16(tlbm);
                    bjjg_xt(ssql, whr, tx, null, sl, cs_cs, out lbh);
                    stzs += lbh;
                }
                else //有下边分类
                {
                    int sl = Convert.ToInt16(tlbm.Substring(0, tlbm.IndexOf("[")));
                    int sl2 = sl;
                    tlbm = tlbm.Substring(tlbm.IndexOf("[") + 1).Replace("]", "");
                    am1 = tlbm.Split('|');
                    string whr2 = "not(false";
                    foreach (string ff2 in am1)//一级分类分理
                    {
                        am2 = ff2.Split(':');
                        string tlbm2 = sqlstr(am2[0]);
                        // A quota is a count or a percentage of n. Convert.ToInt16 rounds halves
                        // to even, so 25% of 10 = 2.5 gives 2. Each quota is capped at what
                        // remains. For example, "1-10[A:3|B:50%]" takes 3 from A and 5 from B if
                        // found, leaving 2.
                        int sl1 = am2[1].IndexOf("%") < 0 ? Convert.ToInt16(am2[1]) : Convert.ToInt16(Convert.ToDouble(am2[1].Replace("%","")) / 100 * sl);
                        sl1 = sl1 > sl2 ? sl2 : sl1;
                        bjjg_xt(ssql, whr, tx, tlbm2, sl1, cs_cs, out lbh);
                        sl2 -= lbh;
                        whr2 += " or tlbm='" + tlbm2 + "'";
                         
                    }
                    // The rest come from questions whose tlbm equals none of the listed
                    // categories, for example "not(false or tlbm='A' or tlbm='B')". Categories
                    // themselves match by tlbm prefix in bjjg_xt.
                    whr2 += ")";
                    if (sl2 > 0) 
                    {
                        bjjg_xt(ssql, whr, tx, whr2, sl2, cs_cs, out lbh);
                    }
                      stzs += sl;
                }
            }
        }

   }
    /// <summary>
    /// Picks up to sl approved questions of type tx matching whr and an optional tl, and appends
    /// bjbm to each pick's bjbm list. tl starting with "not" is used as a whole condition, and any
    /// other tl is a tlbm prefix. sl_g returns how many were picked.
    /// </summary>
    public void bjjg_xt(string stsource, string whr, int tx, string tl, int sl, string bjbm, out int sl_g)
    {
        //获取符合要求条数
        string ggsql;
        int c = 0;
        sl_g = 0;
        // For example, "whr" stbm='S', tx 2 and tl "A" select rows with tlbm like 'A%' and 审核
        // true, ordered by id.
        ggsql = "select * from " + stsource + " where true" + ((whr + "") == "" ? "" : " and " + whr) + " and tx=" + tx + ((tl + "") == "" ? "" : tl.IndexOf("not") == 0 ? " and " + tl : " and tlbm like '" + tl + "%'") 
                + " and 审核 order by id";
        DataTable fdt = MyClass.getdt(ggsql, null);
        int fdtcount = fdt.Rows.Count;
        // With no candidates, sl_g stays 0.
        if (fdtcount == 0)
            return;
        int[] fdtInt = new int[fdtcount];
        for (c = 0; c < fdtcount; c++)
        {
            fdtInt[c] = c;
        }
        //设置随机数
        if (sl == 0 || sl >= fdtcount)
        {
            // sl 0 or sl at least the candidate count takes every candidate. For example, 12 found
            // with sl 5 shuffles and keeps the first 5.
            sl_g = fdtcount;
        }
        else
        {
            Random random = new Random();
            int temp;
            c = 0;
            for (int i = 0; i < fdtcount; i++)
            {
                // Each position is swapped with a random position, and the first sl_g entries of
                // the shuffled index array are the picks.
                c = random.Next(0, fdtcount);
                temp = fdtInt[c];
                fdtInt[c] = fdtInt[i];
                fdtInt[i] = temp;
            }
            sl_g = sl;
        }
        for (c = 0; c < sl_g; c++)
        {
            DataRow fdtr = fdt.Rows[fdtInt[c]];
            // bjbm is appended with a comma only when the list already has text, so an empty list
            // becomes just the bm.
            fdtr["bjbm"] = fdtr["bjbm"] + (fdt.Rows[fdtInt[c]]["bjbm"] == DBNull.Value || Convert.ToString(fdt.Rows[fdtInt[c]]["bjbm"]) == "" ? "" : ",") + bjbm;
        }
        // Writes the changed bjbm values back using the same select text the rows came from.
        MyClass.dtfill(ggsql, fdt, null);
    }
 
    private SiteMapNode SiteMap_SiteMapResolve(object sender, SiteMapResolveEventArgs e)
    {
        // clone current node, including descendants
        SiteMapNode cloneRoot = null;
        if (SiteMap.CurrentNode != null && whr
            != "")
        {
            cloneRoot = SiteMap.CurrentNode.Clone(true);
            // create a collection of all current node children
            SiteMapNodeCollection snc = new System.Web.SiteMapNodeCollection();
            // create new node
            SiteMapNode dynamicNode = new SiteMapNode(e.Provider, "newNode",
                 SiteMap.CurrentNode.Url,
                Session["whrname"].ToString());
            dynamicNode.ParentNode = cloneRoot;
            // add new node to collection
            snc.Add(dynamicNode);
            // add new node to cloned root node
            cloneRoot.ChildNodes = snc;
            // return the cloned node
            cloneRoot = dynamicNode;
        }
        SiteMap.SiteMapResolve -= new SiteMapResolveEventHandler(SiteMap_SiteMapResolve);
        return cloneRoot;
    }
    #endregion
}
