/*
 * Lists the records of the list chosen by mlbm in GridView1. Its ff_listxm row supplies the base
 * query (slt) and default order, and its lb=3, listxm=1 rows supply the columns. The filter is
 * read from the request and session on the first load and afterwards kept in ViewState. dt_main is
 * rebuilt from the database on every request, and column sorts and header-dropdown filters are
 * applied to that copy. ok_click copies checked cs_tk rows into cs_st and makes the parent frames
 * refresh.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


public partial class admin_list : System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();
    /// <summary>
    /// whr and defaultset survive postbacks only through ViewState; dtr holds the list's ff_listxm
    /// row used by getdt and xxtb.
    /// </summary>
    protected string sql, str, stxh, lb, ip, mlbm, csbm, pxbm, smty, stbm, stsource, whr, sort, usersfh, scrollTop, defaultset, mode;
    protected int sjlb, id, djid, xyfz, xyxh, xh, lbh, stzs;
    protected int Headertype, dgshow;
    protected int i;
    protected double cslong, cslongj, cslongy, cslongy1, cj;
    protected string[] am, am1, am2;
    protected DataTable dt_main, dt_xm, dt1, dt3;
    protected DataRow dtr;
    protected Object obj;
    protected bool timeryn;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Convert.ToString(Session["usersfh"]) == "")
        {
            Response.Redirect("../index.aspx");
        }
        if (!IsPostBack)
        {
            // The request filter from reqwhr and the session filter are concatenated, and only a
            // non-empty result is normalized.
            whr = MyClass.reqwhr(Request["whr"]) + Convert.ToString(Session["whr"]);
            if (whr != "")
            {
                whr = MyClass.getnormalwhr(whr);
            }
            ViewState["whr"] = whr;
            defaultset = Convert.ToString(Session["defaultset"]);
            ViewState["defaultset"] = defaultset;

            //重要,刷新后不再执行 
            Session["whr"] = null;
            // Clearing the session values means a later fresh load of the page starts without
            // them.
            Session["defaultset"] = null;
        }
        else
        {
            whr = Convert.ToString(ViewState["whr"]);
            defaultset = Convert.ToString(ViewState["defaultset"]);
        }
        // When Headertype is not in the request it defaults to 1.
        if (Request["Headertype"] != null)
        {
            Headertype = Convert.ToInt16(Request["Headertype"]);
        }
        else
        {
            Headertype = 1;
        }

        sort = MyClass.reqsort(Request["sort"]);
        mlbm = Convert.ToString(Request["mlbm"]);
        // This row must be loaded before getdt, because getdt builds its query from the row's slt
        // column.
        dtr = MyClass.getdtr("Select * from ff_listxm where lb<=2 and bm='" + sqlstr(mlbm) + "'");
        string showtype = dtr["TWORD"] + "";
        // Sort precedence: request sort, then the list's orderby column, then " order by xh,id".
        if ((sort == null) && (dtr["orderby"] != DBNull.Value))
        {
            sort = " order by " + dtr["orderby"].ToString();
        }
        if (sort == null)
        {
            sort = " order by xh,id";
        }
        // getdt needs dtr, whr and sort already set, so this call must stay after them.
        dt_main = getdt();
        dt_xm = MyClass.getdt("Select * from ff_listxm where lb=3 and listxm=1 and instr(fbm,'" + sqlstr(mlbm) + "')>0 order by BH");

        if (!IsPostBack)
        {
            ViewState["mode"] = "Edit";
            // The handler adds a breadcrumb level for filtered lists and removes itself after
            // running.
            SiteMap.SiteMapResolve += new SiteMapResolveEventHandler(SiteMap_SiteMapResolve);

            GridView1_mk();
            GridView1_Bing();
        }
        else
        {


            scrollTop = Convert.ToString(Request["scrollTop"]);
            smty = Convert.ToString(Request["smt"]) + "";
            // For example, smt "myddl_2_xm" passes "2_xm", because Substring(6) skips "myddl" and
            // the separator.
            if (smty.Length > 5 && smty.Substring(0, 5) == "myddl")
            {
                myddl_change(smty.Substring(6));
            }
        }
    }

    //转义SQL字符串中的特殊字符
    private string sqlstr(string s)
    {
        if (s == null)
        {
            return s;
        }
        s = s.Replace("'", "''");
        return MyClass.contype == 2 ? s.Replace("\\", "\\\\") : s;
    }

    //以现有题库为基础建立范围题库
    public void ok_click(Object sender, CommandEventArgs e)
    {
        for (int j = 0; j < GridView1.Rows.Count; j++)
        {
            // Each checked row's id comes from the grid's DataKeys, so the grid must key on id.
            if (((CheckBox)GridView1.Rows[j].FindControl("ckb")).Checked)
            {
                int yid = Convert.ToInt32(GridView1.DataKeys[j].Values["id"]);
                sql = "insert into cs_st (tlbm,tx,审核,优先,难度,题干,答案,参考,计分标准,选项,picture,p_picture) select tlbm,tx,审核,优先,难度,题干,答案,参考,计分标准,选项,picture,p_picture from cs_tk where id=" + yid;
                // The value returned by runsqlInsert is used as the new cs_st row's id.
                id = MyClass.runsqlInsert(sql);
                // defaultset is appended as extra SET assignments. For example, yid 5 with
                // defaultset "tx=2" gives "update cs_st set yid=5,tx=2 where id=12".
                sql = "update cs_st set yid=" + yid + ((defaultset ?? "") != "" ? "," + defaultset : "") + " where id=" + id;
                MyClass.runsql(sql);
            }
        }
        // Sequence numbers of cs_st are refreshed once after all copies, not per row.
        MyClass.refreshxh("cs_st", 1);
        // The script hides iframe2, shows iframe1, sets the list form's smty to refresh and clicks
        // its excmd button.
        Response.Write("<script>top.mainiframe.main_iframe2.style.display = 'none';top.mainiframe.main_iframe1.style.display = '';window.parent.mainiframe1.fmain.smty.value ='refresh';window.parent.mainiframe1.document.getElementById('excmd').click();</script>");
    }

    public void exbutton()
    {
        // mlbm must be numeric, because Convert.ToInt32 throws otherwise; "003" matches fbh 3.
        sql = "Select TITLE,TWORD,parameterval from ff_listxm where lb=3 and fbh=" + Convert.ToInt32(mlbm) + " order by BH";
        dt3 = MyClass.getdt(sql);
        foreach (DataRow dtr3 in dt3.Rows)
        {            
            if (dtr3["parameterval"] != DBNull.Value)
            {
                // When parameterval is set, its text is used as the button's onclick script;
                // otherwise the button calls excommand with the field word.
                Response.Write("<input type='Button' name='excmd_send' style='width:70px' value='" + dtr3["TITLE"].ToString() + "' onclick=\"javascript:" + dtr3["parameterval"].ToString() + "\" />");
            }
            else
            {
                Response.Write("<input type='Button' name='excmd_send' style='width:70px' value='" + dtr3["TITLE"].ToString() + "' onclick=\"return excommand('" + dtr3["TWORD"].ToString() + "')\" />");
            }
        }
    }

    //创建DataTable
    public DataTable getdt()
    {
        // For example, slt "select * from cs_tk" with whr "tx=1" gives "select * from cs_tk where
        // tx=1 order by xh,id". The saved sortstr re-sorts the newly loaded table on postbacks.
        DataTable dt_main = MyClass.getdt(dtr["slt"] + (whr != "" ? " where " + whr : "") + sort);
        if (ViewState["sortstr"] != null)
        {
            dt_main.DefaultView.Sort = ViewState["sortstr"].ToString();
        }
        return dt_main;
    }

    //为GridView1创建数据列
    public void GridView1_mk()
    {
        // Columns are added only on the first load. Each column sorts by its field word, and a
        // Width value such as "80px" is parsed by Unit.
        BoundField bf;
        //指定明细显示的列
        foreach (DataRow dtr in dt_xm.Rows)
        {
            bf = new BoundField();
            bf.HeaderText = Convert.ToString(dtr["TITLE"]);
            bf.DataField = Convert.ToString(dtr["TWORD"]);
            bf.SortExpression = Convert.ToString(dtr["TWORD"]);
            if (dtr["Width"] != DBNull.Value)
            {
                bf.ItemStyle.Width = new Unit(Convert.ToString(dtr["width"]));
            }
            GridView1.Columns.Add(bf);
        }

    }

    //为GridView1绑定数据
    private void GridView1_Bing()
    {
        bool _empty = false;
        // An empty table gets one blank row so the grid renders a row, whose cells are then merged
        // into one spanning cell showing the empty-list text.
        if (dt_main.Rows.Count == 0)
        {
            dt_main.Rows.Add();
            _empty = true;
        }
        GridView1.DataSource = dt_main.DefaultView;
        GridView1.DataBind();
        if (_empty == true)
        {
            int columncount;
            columncount = GridView1.Rows[0].Cells.Count;
            GridView1.Rows[0].Cells.Clear();
            GridView1.Rows[0].Cells.Add(new TableCell());
            GridView1.Rows[0].Cells[0].ColumnSpan = columncount;
            GridView1.Rows[0].Cells[0].Text = "　<暂无记录>　";
        }
        System.Drawing.Color gvcolor;
        // Rows[0] always exists here because of the blank row, and its color is kept in ViewState.
        gvcolor = GridView1.Rows[0].BackColor;
        ViewState["gvcolor"] = gvcolor;
    }

    protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
    {
    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Changing only stores the new index; the rebinding happens in PageIndexChanged.
        GridView1.PageIndex = e.NewPageIndex;
    }
    protected void GridView1_PageIndexChanged(object sender, EventArgs e)
    {
        GridView1_Bing();
    }


    protected void GridView1_Pageyn(object sender, CommandEventArgs e)
    {
        // 15 switches to 100, and any other size switches to 15.
        GridView1.PageSize = GridView1.PageSize == 15 ? 100 : 15;
        GridView1_Bing();
    }


    protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
    {
        // The direction toggles on every sort click, whatever the column, so clicking a new column
        // after an ascending sort sorts it descending.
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

        ViewState["sortstr"] = e.SortExpression + " " + ViewState["orderby"].ToString();
        dt_main.DefaultView.Sort = ViewState["sortstr"].ToString();
        this.GridView1_Bing();

    }

    protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
    {
        //执行位置:(数据绑定后可控制数据:为表头增加一行显示设置 ddl列表
        if (e.Row.RowType == DataControlRowType.Header)
        {
            // The extra header row, inserted at position 0 of the grid table, holds two fixed
            // cells of 30 and 60, then one cell per column with its title and a dropdown of up to
            // 10 values from getddlArlist.
            GridViewRow row = new GridViewRow(0, 0, DataControlRowType.Header, DataControlRowState.Normal);
            TableHeaderCell tcHeader = new TableHeaderCell();
            if (dt_main != null)
            {
                tcHeader.Width = 30;
                row.Cells.Add(tcHeader);
                tcHeader = new TableHeaderCell();
                tcHeader.Width = 60;
                row.Cells.Add(tcHeader);
                xh = 0;
                foreach (DataRow dtr in dt_xm.Rows)
                {
                    tcHeader = new TableHeaderCell();
                    Literal litField = new Literal();
                    litField.Text = Convert.ToString(dtr["TITLE"]);
                    tcHeader.Controls.Add(litField);

                    //为当前列建立下拉列表
                    DropDownList ddl = new DropDownList();
                    ArrayList aarr;
                    aarr = MyClass.getddlArlist(dt_main, Convert.ToString(dtr["tword"]), 10);

                    ddl.DataSource = aarr;
                    ddl.DataBind();
                    ddl.ID = dtr["TWORD"].ToString();
                    // The onchange argument is "position_field", which reaches myddl_change
                    // through the smt value. The dropdown's ID is the field word, and myddl_change
                    // reads it back as GridView1$ctl01$ plus the field.
                    ddl.Attributes.Add("onchange", "myddl_change('" + xh + "_" + dtr["TWORD"].ToString() + "')");
                    ddl.Width = 15;
                    tcHeader.Controls.Add(ddl);
                    row.Cells.Add(tcHeader);
                    xh++;

                }

            }
            ((GridView)sender).Controls[0].Controls.AddAt(0, row);
        }

    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // 当数据绑定一行时触发  
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // The old background is kept in the script variable t so that mouse-out can restore
            // it.
            e.Row.Attributes.Add("onMouseOver", "t=this.style.backgroundColor;this.style.backgroundColor='#ebebce'");
            e.Row.Attributes.Add("onMouseOut", "this.style.backgroundColor=t");
            e.Row.Attributes.CssStyle.Add("cursor", "hand");
        }
    }

    public void myddl_change(string idstr)
    {
        // For "2_xm" the field is "xm", the text after the first underscore.
        string field = idstr.Substring(idstr.IndexOf('_') + 1);
        string ddlname = "GridView1$ctl01$" + field;
        str = Convert.ToString(Request[ddlname]);
        // The value <全部> leaves the table unfiltered. Any other value keeps only the rows equal to
        // it, with quotes doubled for Select.
        if (str != "<全部>")
        {
            DataTable dt = dt_main.Clone();
            DataRow[] dr = dt_main.Select(field + "='" + (str + "").Replace("'", "''") + "'");
            foreach (DataRow dtr in dr)
            {
                dt.Rows.Add(dtr.ItemArray);
            }
            // The filtered copy replaces dt_main for this request only, because the next request
            // reloads it in Page_Load.
            dt_main = dt;
        }

        GridView1_Bing();
    }

    //修改组/班使学员和家长跟着改变
    protected void xxtb(DataRow dtr1)
    {
        string yusersfh, xusersfh;
        yusersfh = dtr1["usersfh"].ToString();
        xusersfh = dtr1["newsfh"] == DBNull.Value ? "" : dtr1["newsfh"].ToString();
        string yusername = dtr1["username"].ToString();
        MyClass.runsql("update cs_xy set xyname='" + sqlstr(yusername) + "' where usersfh='" + sqlstr(yusersfh) + "'");
        MyClass.runsql("update cs_dj set djname='" + sqlstr(yusername) + "' where usersfh='" + sqlstr(yusersfh) + "'");
        if (xusersfh != "")
        {
            MyClass.runsql("update cs_xy set usersfh='" + sqlstr(xusersfh) + "' where usersfh='" + sqlstr(yusersfh) + "'");
            MyClass.runsql("update cs_dj set usersfh='" + sqlstr(xusersfh) + "' where usersfh='" + sqlstr(yusersfh) + "'");
            MyClass.runsql("update cs_" + (dtr["TWORD"].ToString() == "admin" ? "user" : "admin") + " set newsfh=null,usersfh='" + sqlstr(xusersfh) + "' where usersfh='" + sqlstr(yusersfh) + "'");
            dtr1["usersfh"] = xusersfh;
            dtr1["newsfh"] = null;
        }
    }
    /// <summary>
    /// A cs_student login is added only when none exists for usersfh. Its password is the MD5 of
    /// Initialpass from the first cs_system row, read with "top 1" for contype 1 and "limit 0, 1"
    /// otherwise.
    /// </summary>
    protected void xxtb_xy(DataRow dtr1)
    {
        string usersfh = dtr1["usersfh"].ToString();
        string xyname = dtr1["xyname"].ToString();
        if (!MyClass.exist("Select id from cs_student where usersfh='" + sqlstr(usersfh) + "'"))
        {
            string userpass = MyClass.getidobj((MyClass.contype == 1 ? "select top 1" : "select") + " Initialpass from cs_system " + (MyClass.contype == 1 ? "" : "limit 0, 1")).ToString();
            MyClass.runsql("insert into cs_student (usersfh,username,userpass) values ('" + sqlstr(usersfh) + "','" + sqlstr(xyname) + "','" + MyClass.getmd5(userpass) + "')");
        }
    }


    private SiteMapNode SiteMap_SiteMapResolve(Object sender, SiteMapResolveEventArgs e)
    {
        // Only when there is a current node and a non-empty filter is the node cloned with its
        // ancestors and given one child with the same URL titled with Session["whrname"]. That
        // child is returned as the current node.
        SiteMapNode sn = null;
        if (System.Web.SiteMap.CurrentNode != null && whr != "")
        {
            sn = System.Web.SiteMap.CurrentNode.Clone(true);
            SiteMapNodeCollection childnodes = new SiteMapNodeCollection();
            SiteMapNode newNode = new SiteMapNode(e.Provider, "newNode", System.Web.SiteMap.CurrentNode.Url, Session["whrname"].ToString());
            newNode.ParentNode = sn;
            childnodes.Add(newNode);
            sn.ChildNodes = childnodes;
            sn = newNode;
        }
        // SiteMap.SiteMapResolve is a static event, so the handler removes itself to keep handlers
        // from building up across requests.
        System.Web.SiteMap.SiteMapResolve -= new SiteMapResolveEventHandler(SiteMap_SiteMapResolve);
        return sn;
    }

}
