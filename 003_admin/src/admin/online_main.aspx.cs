/*
 * Lists examinees with their answer-sheet and online status in a GridView, and lets an
 * administrator act on the selected row. Page_Load checks the session and answers Ajax requests.
 * It restores the query pieces (mainsql, whr, datewhr, screenwhr, sort) from Session on first load
 * or from ViewState on postbacks. getdt runs these pieces through DbClass.getmaindt and applies
 * the online filter. GridView1_mk builds the columns and GridView1_Bing binds the rows. getindex
 * turns a remembered or posted position into a page and row, which the action methods use to read
 * the selected row's djid.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Microsoft.Office.Interop.Excel;
using MySql.Data.MySqlClient;
using DataTable = System.Data.DataTable;

public partial class online_main : System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();

    /// <summary>
    /// djid starts as the request value, and each action method replaces it with the selected row's
    /// DataKeys value.
    /// </summary>
    protected int sjlb, djid;

    protected int id;
    /// <summary>
    /// radindex is the radlSex choice: 0 keeps all rows, 1 keeps rows with an ip and 2 keeps rows
    /// without one.
    /// </summary>
    protected int xyfz, xyxh, xh, lbh, ryzs, radindex;
    protected int Headertype=1;
    /// <summary>
    /// gvindex is the row within a page and gvpage is the page, both zero-based. dtindex is the
    /// absolute position, pagesize * gvpage + gvindex. A gvindex of -1 means no row is selected.
    /// </summary>
    protected int i, dtindex, gvindex, gvpage, pagesize;
    protected string purview;
    protected string mlbm, sql, str, stxh, lb, ip, csbm;
    protected string pxbm, smty, stbm, stsource;
    /// <summary>
    /// These query pieces survive postbacks in ViewState and are copied to Session by the
    /// putparameter Ajax call.
    /// </summary>
    protected string mainsql, findwhr, whr, screenwhr, datewhr, sort, usersfh, mode;
    protected DataTable dt_main, dt_xm, dt2;
    protected DataRow dtr;
    protected object obj;
    protected string scrollTop;
    protected string defaultxm, defaultvaule;

    protected bool timeryn;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Redirect without a second argument ends the response, so nothing below runs for a
        // session lacking usersfh.
        if (Convert.ToString(Session["usersfh"]) == "")
        {
            Response.Redirect("../index.aspx");
        }
        // Convert.ToString of a missing parameter returns null, so these Ajax branches only run
        // when Ajaxsend was posted.
        string ajaxsend = Convert.ToString(Request["Ajaxsend"]);
        if (ajaxsend != null)
        {
            if (ajaxsend == "dj_handin")
            {
                // Marks the selected sheet and replies with plain text, ending the response before
                // any query or grid work.
                dj_handin();
                Response.Write("已完成");
                Response.End();
            }
            if (ajaxsend == "putparameter")
            {
                // Saving the current pieces to Session lets a later first load rebuild the same
                // filtered list, because the non-postback branch reads Session.
                Session["mainsql"] = Convert.ToString(this.ViewState["mainsql"]);
                Session["whr"] = Convert.ToString(this.ViewState["whr"]);
                Session["datewhr"] = Convert.ToString(this.ViewState["datewhr"]);
                Session["screenwhr"] = Convert.ToString(this.ViewState["screenwhr"]);
                Session["sort"] = Convert.ToString(this.ViewState["sort"]);
                Response.End();
            }
        }

        purview = Convert.ToString(Session["purview"]);
        djid = Convert.ToInt32(Request["djid"]);
        radindex = Convert.ToInt16(Request["radlSex"]);
        // A missing radlSex gives 0 and selects the first item. The value must be a valid item
        // index.
        radlSex.Items[radindex].Selected = true;

        mlbm = "004";

        if (!IsPostBack)
        {
            mainsql = Convert.ToString(Session["mainsql"]);
            // getnormalwhr is applied only to Session values on first load. ViewState then holds
            // the already converted text for postbacks.
            whr = Session["whr"] == null ? "" : MyClass.getnormalwhr(Session["whr"].ToString());
            datewhr = Session["datewhr"] == null ? "" : MyClass.getnormalwhr(Session["datewhr"].ToString());
            // A date filter on the sheet date is widened to also match the login date. For
            // example, F becomes (F or F2), where F2 is F with whrdate replaced by logindate.
            datewhr = datewhr == "" ? "" : "(" + datewhr + " or " + datewhr.Replace("whrdate", "logindate") + ")";
            screenwhr = Session["screenwhr"] == null ? "" : MyClass.getnormalwhr(Session["screenwhr"].ToString());
            sort = Convert.ToString(Session["sort"]);
            this.ViewState["sort"] = sort;
            this.ViewState["mlbm"] = mlbm;
            this.ViewState["mainsql"] = mainsql;
            this.ViewState["whr"] = whr;
            this.ViewState["screenwhr"] = screenwhr;
            this.ViewState["datewhr"] = datewhr;
            // Unless the request carries a nonzero find, the parameters held by DbClass are
            // cleared on first load.
            int find = Convert.ToInt16(Request["find"]);
            if (find == 0)
            {
                MyClass.clearparameter();
            }
        }
        else
        {
            mainsql = Convert.ToString(this.ViewState["mainsql"]);
            whr = Convert.ToString(this.ViewState["whr"]);
            screenwhr = Convert.ToString(this.ViewState["screenwhr"]);
            datewhr = Convert.ToString(this.ViewState["datewhr"]);
            sort = Convert.ToString(this.ViewState["sort"]);

        }

        // These ff_listxm rows (lb 3, listxm 1, fbm containing mlbm, ordered by BH) become the
        // grid columns in GridView1_mk.
        dt_xm = MyClass.getdt("Select * from ff_listxm where lb=3 and listxm=1 and instr(fbm,'" + mlbm + "')>0 order by BH");

        // dt_main is built before the export branch below, so the spreadsheet gets the same
        // filtered rows the grid shows.
        dt_main = getdt();
        if (ajaxsend != null)
        {
            if (ajaxsend == "GridView1_Savedate")
            {
                GridView1_Savedate();
                Response.End();
            }
        }


        // A position left in Session by another page is restored. For example, dtindex 23 with
        // PageSize 10 opens page 2, and getindex later selects row 3.
        if (Convert.ToString(Session["dtindex"]) != "")
        {
            this.ViewState["dtindex"] = Convert.ToInt32(Session["dtindex"]);
            GridView1.PageIndex = Convert.ToInt32(this.ViewState["dtindex"]) / GridView1.PageSize;
        }
        if ((screenwhr ?? "") != "")
            Response.Write("<script>top.document.getElementById('msg_iframe').style.visibility = 'hidden';</script>");

        // The count is taken before GridView1_Bing may add a blank row, so an empty result shows
        // 0.
        ryzs = dt_main.Rows.Count;
        Label1.Text = "　共计：" + ryzs + " 人　";

        // Columns are added only on first load; on postbacks the grid restores them from its view
        // state.
        if (!IsPostBack)
        {
            GridView1_mk();

        }
        GridView1_Bing();
    }



    public DataTable getdt()
    {

        // The default query is built only on first load, and only when Session supplied no
        // mainsql. Otherwise the stored mainsql is reused unchanged.
        if (!IsPostBack)
        {
            if ((mainsql ?? "") == "")
            {
                // contype 1 joins text with + and merges the two join forms with UNION. Any other
                // contype uses CONCAT and separates the two SELECTs with ';'.
                if (MyClass.contype == 1)
                {
                    // Wrapping csbm in commas makes LIKE match a whole code inside a comma list;
                    // for example, ',A1,B2,' like '%,B2,%'. The first form reaches cs_cs through a
                    // cs_px code prefix, the second matches cs_cs codes directly, and both drop
                    // students whose regtype is 1.
                    string mainsql1 = "Select cs_xy.id as id,cs_xy.xh as xh,cs_xy.username as username,cs_xy.usersfh as usersfh,gzdw,cs_cs.bm as csbm,cs_xy.xyfz as xyfz ,cs_xy.xyxh as xyxh FROM  ((cs_xy INNER JOIN cs_px on ','+cs_xy.csbm+',' like '%,'+cs_px.bm+',%') INNER JOIN cs_cs on cs_cs.bm like cs_px.bm+'%') INNER JOIN cs_student on cs_xy.usersfh=cs_student.usersfh where (cs_student.regtype is null or cs_student.regtype<>1) " + ((whr ?? "") == "" ? "" : " and " + whr.Replace("csbm", "cs_cs.bm"));
                    string mainsql2 = "Select cs_xy.id as id,cs_xy.xh as xh,cs_xy.username as username,cs_xy.usersfh as usersfh,gzdw,cs_cs.bm as csbm,cs_xy.xyfz as xyfz ,cs_xy.xyxh as xyxh FROM  (cs_xy INNER JOIN cs_cs on ','+ cs_xy.csbm+',' like '%,'+cs_cs.bm+',%') INNER JOIN cs_student on cs_xy.usersfh=cs_student.usersfh  where (cs_student.regtype is null or cs_student.regtype<>1) " + ((whr ?? "") == "" ? "" : " and " + whr.Replace("csbm", "cs_cs.bm"));

                    mainsql = mainsql1 + " union " + mainsql2; ;

                }
                else
                {
                    mainsql = "Select cs_xy.id as id,cs_xy.xh as xh,username,usersfh,xyfz,xyxh,cs_cs.bm as csbm FROM  (cs_xy INNER JOIN cs_px on  CONCAT(',',cs_xy.csbm,',') like CONCAT('%,',cs_px.bm,',%')) INNER JOIN cs_cs on cs_cs.bm like CONCAT(cs_px.bm,'%')  " + ((whr ?? "") == "" ? "" : " and " + whr.Replace("csbm", "cs_cs.bm"));
                    mainsql = mainsql + ";Select cs_xy.id as id,cs_xy.xh as xh,username,usersfh,xyfz,xyxh,cs_cs.bm as csbm FROM  cs_xy INNER JOIN cs_cs on CONCAT(',', cs_xy.csbm,',') like CONCAT('%,',cs_cs.bm,',%') " + ((whr ?? "") == "" ? "" : " and " + whr.Replace("csbm", "cs_cs.bm"));
                    // Each '|' segment holds a query, its key columns and a 0 or 1 flag, separated
                    // by '/'. All segments are handed to getmaindt in one string.
                    mainsql += "|Select usersfh,gzdw FROM cs_student/usersfh/0";
                }
                // Answer sheets are keyed by usersfh and csbm, and this is where the original whr
                // filter is applied.
                mainsql += "|Select id as djid,答卷ip,usersfh,csbm,ccfz,成绩,whrdate FROM  cs_dj "+((whr ?? "") == "" ? "" : " where " + whr)+ "/usersfh,csbm/1";
                // Open sessions (overdate is null) supply logindate and the ip column that the
                // radlSex filter tests.
                mainsql += "|Select usersfh,logindate,ip FROM cs_online where overdate is null/usersfh/1";
                this.ViewState["mainsql"] = mainsql;

                sort = "xyfz,xyxh,xh,id";
                this.ViewState["sort"] = sort;
                // whr is already embedded in the SQL above, so it is cleared and not passed to
                // getmaindt a second time.
                whr = null;
                this.ViewState["whr"] = null;

            }
        }

        DataTable dt = MyClass.getmaindt(mainsql, whr, screenwhr, datewhr, sort);





        // DataTable.Select returns the matching rows. The cloned table has the same schema and
        // receives copies of their values, so dt ends up holding only those rows.
        if (radindex > 0)
        {
            DataRow[] rows = null;
            if (radindex == 1)
                rows = dt.Select("not(ip is null) ");

            if (radindex == 2)
                rows = dt.Select("ip is null");

            DataTable tb = dt.Clone();

            foreach (DataRow dr in rows)
                tb.Rows.Add(dr.ItemArray);

            dt = tb.Copy();
        }




        return dt;

    }

    /// <summary>
    /// Adds one BoundField per dt_xm row, using TITLE as the header and TWORD as both the data
    /// field and the sort key.
    /// </summary>
    public void GridView1_mk()
    {
        BoundField bf;
        foreach (DataRow dr in dt_xm.Rows)
        {
            bf = new BoundField();

            bf.HeaderText = Convert.ToString(dr["TITLE"]);
            bf.DataField = Convert.ToString(dr["TWORD"]);
            bf.SortExpression = Convert.ToString(dr["TWORD"]);
            GridView1.Columns.Add(bf);

        }
    }


    /// <summary>
    /// An empty table gets one blank row so the grid still renders a row. getindex runs before
    /// DataBind so RowDataBound can highlight the selected row.
    /// </summary>
    private void GridView1_Bing()
    {
        if (dt_main.Rows.Count == 0)
            dt_main.Rows.Add();
       
        getindex();
        GridView1.DataSource = dt_main.DefaultView;
        GridView1.DataBind();
    }

    protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
    {

    }

    /// <summary>
    /// The selection is stored as an absolute index; for example, page 2, row 4 with PageSize 10
    /// stores 24.
    /// </summary>
    protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
    {
        this.ViewState["gvindex"] = e.NewSelectedIndex;
        this.ViewState["dtindex"] = GridView1.PageIndex * GridView1.PageSize + e.NewSelectedIndex;
        GridView1_Bing();
    }

    /// <summary>
    /// Only the index is changed here; rebinding happens in GridView1_PageIndexChanged.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
    }

    protected void GridView1_PageIndexChanged(object sender, EventArgs e)
    {
        GridView1_Bing();
    }

    /// <summary>
    /// orderby toggles on every sort click, whichever column is clicked. So after one ascending
    /// sort, a click on another column sorts it descending.
    /// </summary>
    protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
    {
        if (this.ViewState["orderby"] == null)
            this.ViewState["orderby"] = "ASC";
        else if (this.ViewState["orderby"].ToString() == "ASC")
            this.ViewState["orderby"] = "DESC";
        else
            this.ViewState["orderby"] = "ASC";

        this.ViewState["sort"] = e.SortExpression + " " + this.ViewState["orderby"].ToString();
        // The stored sort is read back as sort on the next postback and passed to getmaindt.
        dt_main.DefaultView.Sort = this.ViewState["sort"].ToString();
        GridView1_Bing();
    }

    protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
    {




    }

    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        { //发现onclick要取正确的值，还必须像绑定id那样取得行号    
            // The client receives the page index, row index, page size and djid. Prefixing "0"
            // makes an empty djid parse as 0 and "57" parse as 57.
            e.Row.Attributes.Add("OnClick", "RowClick(" + GridView1.PageIndex
                                                 + "," + e.Row.RowIndex
                                                 + "," + GridView1.PageSize
                                                 + "," + Convert.ToInt32("0" + DataBinder.Eval(e.Row.DataItem, "djid"))
                                                 + ");t=this.style.backgroundColor;");


            e.Row.Attributes.Add("id", "Select$" + e.Row.RowIndex);
            e.Row.Attributes.Add("onMouseOver", "t=this.style.backgroundColor;this.style.backgroundColor='#ebebce'");
            e.Row.Attributes.Add("onMouseOut", "this.style.backgroundColor=t");
            e.Row.Attributes.CssStyle.Add("cursor", "hand");
            // gvindex and gvpage were set by getindex just before binding.
            if (e.Row.RowIndex == gvindex && GridView1.PageIndex == gvpage)
            {
                e.Row.BackColor = System.Drawing.Color.Yellow;
            }
        }

    }

    /// <summary>
    /// The action is chosen by the smty request value, not by the command arguments.
    /// </summary>
    public void excommand(object sender, CommandEventArgs e)
    {
        smty = Convert.ToString(Request["smty"]) ?? "";
        if (smty == "dj_changpc")
        {
            dj_换机答题();
        }
        if (smty == "dj_retest")
        {
            dj_retest();
        }
    }

    /// <summary>
    /// Clears 答卷ip on the selected answer sheet, waits 500 ms, then requeries and rebinds. A row
    /// without a sheet has DBNull as its djid, which gives 0 and skips the update.
    /// </summary>
    public void dj_换机答题()
    {
        getindex();
        djid = GridView1.DataKeys[gvindex].Values["djid"] == DBNull.Value ? 0 : Convert.ToInt32(GridView1.DataKeys[gvindex].Values["djid"]);

        if (djid > 0)
        { sql = "update cs_dj set 答卷ip=null where id=" + djid; MyClass.runsql(sql); System.Threading.Thread.Sleep(500); }

        dt_main = getdt();

        GridView1_Bing();
    }

    /// <summary>
    /// Same flow as dj_换机答题, but the selected answer sheet row is deleted.
    /// </summary>
    public void dj_retest()
    {
        getindex();
        djid = GridView1.DataKeys[gvindex].Values["djid"] == DBNull.Value ? 0 : Convert.ToInt32(GridView1.DataKeys[gvindex].Values["djid"]);

        if (djid > 0)
        { sql = "DELETE FROM cs_dj  where id=" + djid; MyClass.runsql(sql); System.Threading.Thread.Sleep(500); }

        dt_main = getdt();

        GridView1_Bing();
    }

    /// <summary>
    /// Sets cccmd to 1 on the selected sheet. There is no rebind because the Ajax caller only reads
    /// the text reply.
    /// </summary>
    public void dj_handin()
    {
        getindex();
        djid = GridView1.DataKeys[gvindex].Values["djid"] == DBNull.Value ? 0 : Convert.ToInt32(GridView1.DataKeys[gvindex].Values["djid"]);

        if (djid > 0)
        {
            sql = "update cs_dj set cccmd=1 where id=" + djid;
            MyClass.runsql(sql);
        }
    }

    /// <summary>
    /// A ViewState position is used once and then cleared, so later calls fall back to the request
    /// values.
    /// </summary>
    public void getindex()
    {
        if (this.ViewState["dtindex"] != null)
        {
            dtindex = Convert.ToInt32(this.ViewState["dtindex"]);
            this.ViewState["dtindex"] = null;
            pagesize = GridView1.PageSize;
            gvindex = dtindex % pagesize;
            gvpage = dtindex / pagesize;
        }
        else
        {
            gvindex = (Request["gvindex"] ?? "") == "" ? -1 : Convert.ToInt16(Request["gvindex"]);
            gvpage = (Request["gvpage"] ?? "") == "" ? 0 : Convert.ToInt16(Request["gvpage"]);
            pagesize = (Request["pagesize"] ?? "") == "" ? GridView1.PageSize : Convert.ToInt16(Request["pagesize"]);
            // A posted position is re-split when the client page size differs. For example,
            // gvindex 4, gvpage 1 and pagesize 20 give dtindex 24, which becomes gvindex 4 and
            // gvpage 2 with PageSize 10.
            dtindex = pagesize * gvpage + gvindex;
            if (pagesize != GridView1.PageSize)
            {
                pagesize = GridView1.PageSize;
                gvindex = dtindex % pagesize;
                gvpage = dtindex / pagesize;
            }
        }
    }

    /// <summary>
    /// Exports dt_main to upload\ffload.xls through Excel automation. It uses the template named in
    /// the ff_cj row when one is set, or a new titled workbook otherwise, and replies with the file
    /// path.
    /// </summary>
    protected void GridView1_Savedate()
    {
        MyClass.processkill("EXCEL");
        Microsoft.Office.Interop.Excel.Application xlexcel = new Microsoft.Office.Interop.Excel.Application();
        xlexcel.Visible = false;
        Workbook xlbook;
        Worksheet xlsheet;

        DataRow xlsdtr = MyClass.getdtr("Select * from ff_listxm where tword='ff_cj'", null, 0);
        // dt_xm is replaced with the export columns (fxm 1, with width) for this request only.
        dt_xm = MyClass.getdt("Select TITLE,TWORD,width from ff_listxm where lb=3 and fxm=1 and instr(fbm,'" + mlbm + "')>0 order by BH");

        if (xlsdtr["xlsmb"] != DBNull.Value)  //打开数据模板
        {

            string mbwjm = xlsdtr["xlsmb"].ToString();
            string templateFileName = Server.MapPath("~/images/xls/") + mbwjm;
            xlbook = xlexcel.Workbooks.Open(templateFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            xlsheet = (Worksheet)xlbook.Worksheets[1];
            MyClass.outxlsmb(xlsheet, dt_main, dt_xm);
        }
        else
        {
            xlbook = xlexcel.Workbooks.Add(true);
            xlsheet = (Worksheet)xlbook.Worksheets[1];
            string title = Convert.ToString(MyClass.getidobj("select tword from ff_listxm where bm='" + mlbm + "'"));
            MyClass.outxls(xlsheet, dt_main, dt_xm, title, Headertype == 0 ? 0 : 1); //最后一个参数代表 ff_listxm中的题头行列说明。
        }
        // With alerts off, SaveAs overwrites an existing ffload.xls without prompting.
        xlexcel.DisplayAlerts = false;
        xlexcel.AlertBeforeOverwriting = false;
        string url = "upload\\ffload.xls";
        xlbook.SaveAs(Server.MapPath("../") + url, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        xlexcel.Quit();
        xlexcel = null;

        // The reply is "top:" followed by the path relative to this page's folder.
        Response.Write("top:..\\" + url);
    }



}
