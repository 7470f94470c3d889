/*
 * Lists cs_dj rows in GridView1 for a logged-in user, filtered by a where clause that is built on
 * first load and kept in ViewState for postbacks. dt_main is re-queried on every request, and its
 * columns become grid fields only on the first load. Paging, sorting, selection, bulk delete and
 * value filtering all change the grid or dt_main and then rebind through GridView1_Bing. Selecting
 * a row also writes scripts that steer other frames.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class teacher_djlist : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing session value converts to "", so anyone without usersfh is redirected away.
        if (Convert.ToString(Session["usersfh"]) == "")
        {
            Response.Redirect("../index.aspx");
        }

        // A missing mlbm converts to 0; fractional values are truncated.
        mlbm = (int)Convert.ToDouble(Request["mlbm"]);
        if (!IsPostBack)
        {
            // Session["whr"] is used once: it is appended here and then cleared, and pcwhr keeps a
            // copy of the combined clause.
            whr = MyClass.reqwhr(Request["whr"]) + Convert.ToString(Session["whr"]);
            this.ViewState["whr"] = whr;
            Session["pcwhr"] = whr;//批量评分(teacher_djedit_left)用
            Session["whr"] = null;
        }
        else
        {
            // Postbacks reuse the clause saved on first load, so the filter stays fixed for the
            // life of the page.
            whr = this.ViewState["whr"].ToString();
        }
        // The table is re-read on each request, so sorting and filtering start from fresh data.
        sql = "Select id,xyid,usersfh,username,xyxh,成绩 from cs_dj " + (whr == "" ? "" : " where " + whr)+" order by xyxh";
        dt_main = MyClass.getdt(sql, null);

        if (!IsPostBack)
        {
            GridView1_mk();                    
            GridView1_Bing();

        }
        else
        {
            scrollTop = Convert.ToString(Request["scrollTop"]);
        }
    }
    public void GridView1_mk()
    {
      BoundField bf;

      foreach (DataColumn dc in dt_main.Columns)
      {
        bf = new BoundField();
        bf.HeaderText = dc.ColumnName;
        bf.DataField = dc.ColumnName;
        bf.SortExpression = dc.ColumnName;
        this.GridView1.Columns.Add(bf);
      }
    }


  protected void GridView1_Pageyn(object sender, CommandEventArgs e)
  {


    // Toggles between 20 and 1000 rows per page; any other size becomes 20.
    GridView1.PageSize = (GridView1.PageSize == 20 ? 1000 : 20);
    this.GridView1_Bing();
  }
  private void GridView1_Bing()
  {
    bool addRow = false;
    // An empty table gets one blank row so the grid renders a row. That row is then replaced by a
    // single cell spanning all columns with placeholder text.
    if (dt_main.Rows.Count == 0)
    {
      dt_main.Rows.Add();
      addRow = true;
    }

    this.GridView1.DataSource = dt_main.DefaultView;
    this.GridView1.DataBind();

    if (addRow == true)
    {
      int TotalColumns = GridView1.Rows[0].Cells.Count;
      GridView1.Rows[0].Cells.Clear();
      GridView1.Rows[0].Cells.Add(new TableCell());
      GridView1.Rows[0].Cells[0].ColumnSpan = TotalColumns;
      GridView1.Rows[0].Cells[0].Text = "　<暂无记录>　";

    }

    // Rows[0] exists even for an empty result because of the placeholder row.
    System.Drawing.Color gvcolor = this.GridView1.Rows[0].BackColor;
    this.ViewState["gvcolor"] = gvcolor;

  }

    

    protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
    {

    }

    protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
    {
        // Turns the page-relative selection into a dt_main index, e.g. page 2 with size 20 and row
        // 3 gives 43.
        int dtindex = GridView1.PageIndex * GridView1.PageSize + e.NewSelectedIndex;
        this.ViewState["dtindex"] = dtindex;
        djid = Convert.ToInt32(GridView1.DataKeys[e.NewSelectedIndex]["id"]);
        xyid = Convert.ToInt32(dt_main.Rows[dtindex]["xyid"]);
        // These scripts load the selected record and its xyid into other frames and switch which
        // main iframe is visible.
        Response.Write("<script>window.top.mainiframe.mainiframe2.location='../student/stu_dj_main.aspx?djid=" + djid + "&dttype=4';</script>");
        Response.Write("<script>window.top.mainiframe.document.getElementById('main_iframe1').style.display = 'none';</script>");
        Response.Write("<script>window.top.mainiframe.document.getElementById('main_iframe2').style.display = '';</script>");
        Response.Write("<script>window.top.mainiframe.leftiframe.zcziframe.location='../student/stu_zcz.aspx?xyid=" + xyid + "';</script>");
        Response.Write("<script>window.top.mainiframe.leftiframe.document.getElementById('Dd1').style.display = '';</script>");
        GridView1_Bing();
    }

    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
    }

    protected void GridView1_PageIndexChanged(object sender, EventArgs e)
    {
        GridView1_Bing();
    }

    public void GridView1_MassDelete(object sender, CommandEventArgs e)
    {
        // Offset of the current page in dt_main, e.g. page 1 with size 20 gives 20, so checked row
        // 3 removes row 23.
        int page_index = GridView1.PageIndex * GridView1.PageSize;

        // Walking backwards keeps lower indices valid while rows are removed from dt_main.
        for (int i = GridView1.Rows.Count - 1; i >= 0; i--)
        {

            if (((CheckBox)GridView1.Rows[i].FindControl("ckb")).Checked)
            {
                dt_main.Rows.RemoveAt(page_index + i);

                string tablestr = "cs_dj";
                sql = "DELETE FROM " + tablestr + " WHERE ID=" + Convert.ToInt32(GridView1.DataKeys[i].Values["id"]);
                MyClass.runsql(sql, null);
            }
        }

        GridView1_Bing();
    }



    protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
    {
        // The first sort is ascending, and after that each sort flips direction regardless of
        // which column is clicked.
        if (this.ViewState["orderby"] == null)
        {
            this.ViewState["orderby"] = "ASC";
        }
        else
        {
            if (this.ViewState["orderby"].ToString() == "ASC")
            {
                this.ViewState["orderby"] = "DESC";
            }
            else
            {
                this.ViewState["orderby"] = "ASC";
            }
        }
        this.ViewState["sortstr"] = e.SortExpression + " " + this.ViewState["orderby"].ToString();

        dt_main.DefaultView.Sort = this.ViewState["sortstr"].ToString();
        GridView1_Bing();
    }

    protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
    {
    }

    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Attributes.Add("onMouseOver", "t=this.style.backgroundColor;this.style.backgroundColor='#ebebce'");
            e.Row.Attributes.Add("onMouseOut", "this.style.backgroundColor=t");
            e.Row.Attributes.CssStyle.Add("cursor", "hand");

            int dtindex = Convert.ToInt16(this.ViewState["dtindex"]);
            // The saved absolute index is reduced to a page position, e.g. 43 % 20 = 3, and that
            // position is highlighted on whichever page is shown.
            int row_index = dtindex % GridView1.PageSize;
            if (e.Row.RowIndex == row_index)
            {
                e.Row.BackColor = System.Drawing.Color.Yellow;
            }
        }

    }

    public void myddl_change(string idstr)
    {
         
        string fname;
        // The first two characters of idstr are dropped to get the column name, e.g. "ddxyxh"
        // gives "xyxh", and the posted header control for it is read.
        fname = idstr.Substring(2);
        string nname;
        nname = "GridView1$ctl01$" + fname;
       str = Convert.ToString(Request[nname]);
        if (str != "<全部>")
        {
            DataTable dt0 = dt_main.Clone();
            // Single quotes are doubled for the DataTable filter; a missing value filters on an
            // empty string.
            DataRow[] dra = dt_main.Select(fname+"='" + (str ?? "").Replace("'", "''") + "'");
            foreach (DataRow _dr in dra)
            {
                dt0.Rows.Add(_dr.ItemArray);
            }
            dt_main = dt0;
        }
        GridView1_Bing();


    }
    
    



    protected DbClass MyClass = new DbClass();
    protected string sql, str, stxh, lb, ip, csbm, pxbm, smty, stbm, stsource, whr, sort, usersfh, scrollTop, defaultxm, defaultvaule,mode;
    protected int mlbm, sjlb, id, djid, xyid, xyfz, xyxh, xh, lbh, stzs, Headertype, dgshow, i;
    protected double cslong, cslongj, cslongy, cslongy1, cj;
    protected string[] am, am1, am2;
    protected System.Data.DataTable dt_main, dt1, dt2, dt3;
    protected System.Data.DataRow dtr;
    protected object obj;
    protected bool timeryn;
}
