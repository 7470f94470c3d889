/*
 * Lists the files of an upload folder in a GridView with row number, name, extension and size, and
 * supports filtering, finding, sorting, paging, row highlighting and bulk deletion. Page_Load
 * checks the session and folder, then restores filter strings: from the request and session on
 * first load, or from ViewState on postback. It then rebuilds the table from disk through getdt
 * and applies the find expression. getindex turns a stored table index, or page and row values
 * from the request, into the row that RowDataBound paints yellow.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

public partial class imgemanage : System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();
    protected string findwhr, whr, datewhr, sort, path, upfolder;
    protected int id, Headertype, i, dtindex, gvindex, gvpage, pagesize;
    /// <summary>
    /// dt_main is rebuilt on every request in Page_Load and is shared by every handler that binds
    /// or deletes.
    /// </summary>
    protected DataTable dt_main; protected DataRow dtr; protected object obj;

    protected void Page_Load(object sender, EventArgs e)
    {
        upfolder = Convert.ToString(Request["upfolder"]);
        // A missing or empty session user value redirects to the index page before anything is
        // listed.
        if (Convert.ToString(Session["usersfh"]) == "")
        {

            Response.Redirect("../index.aspx");
            Response.End();
        };
        // A null result from upfolderpath ends the response with a message instead of listing the
        // folder.
        if (MyClass.upfolderpath(upfolder) == null)
        {
            Response.Write("只能管理上传文件夹");
            Response.End();
        }
        if (!IsPostBack)
        {
            //whr=whr上级界面传值传更大的值

            whr = Request["whr"] + Session["whr"];
            findwhr = Request["findwhr"] + Session["findwhr"];
            datewhr = Request["datewhr"] + Session["datewhr"];
            ViewState["whr"] = whr;
            ViewState["findwhr"] = findwhr;
            ViewState["datewhr"] = datewhr;
            Session["whr"] = null; Session["findwhr"] = null;
            Session["datewhr"] = null;

        }
        else
        {
            whr = ViewState["whr"].ToString();
            findwhr = Convert.ToString(ViewState["findwhr"]);
            datewhr = ViewState["datewhr"].ToString();

        }


        // A "ty-" prefix holds a type digit at position 3 and the filter from position 5. For
        // example, "ty-5_imgname=~a~" gives type 5 and "imgname='a'".
        if (whr != "" && whr.Substring(0, 3) == "ty-")
        {
            int ty = Convert.ToInt16(whr.Substring(3, 1));

            whr = whr.Substring(5);
            // Only type 5 maps ~ back to a single quote and ^ to #.
            if (ty == 5) whr = whr.Replace("~", "'").Replace("^", "#");
        }
        sort = Convert.ToString(Request["sort"]) ?? "";

        dt_main = getdt();

        if ((findwhr ?? "") != "")
        {
            if (findwhr.Substring(0, 3) == "ty-")
            {
                int ty = Convert.ToInt16(findwhr.Substring(3, 1));

                findwhr = findwhr.Substring(5);
                if (ty == 5) findwhr = findwhr.Replace("~", "'");
            }
            DataRow[] ndrs;
            // findwhr is a DataTable.Select expression over the columns xh, imgname, exname and
            // size.
            ndrs = dt_main.Select(findwhr);
            int findty = Convert.ToInt16(Request["findty"]);
            // findty 1 narrows the table to the matches. Any other value keeps every row and jumps
            // to the first match's page; for example, a match at index 23 with page size 10 goes
            // to page 2.
            if (findty == 1)//找下一个
            {
                DataTable dt1 = dt_main.Clone();
                foreach (var dr in ndrs)
                {
                    dt1.Rows.Add(dr.ItemArray);
                }
                dt_main = dt1.Copy();
            }
            else
            {
                if (ndrs.Length > 0)
                {
                    // The stored index is consumed and cleared by getindex to highlight the found
                    // row.
                    ViewState["dtindex"] = dt_main.Rows.IndexOf(ndrs[0]);
                    int findindex = (int)ViewState["dtindex"];
                    GridView1.PageIndex = (int)ViewState["dtindex"] / GridView1.PageSize;
                }
                else Response.Write("<script>alert('未找到')</script>");
            }
        }

        // Binding happens here only on first load; on postbacks the event handlers rebind.
        if (!IsPostBack)
        {
            GridView1_Bing();
        }



    }


    /// <summary>
    /// Reads only the folder's top-level files into string columns, numbering them from 1 in
    /// GetFiles order. It then applies whr and any sort saved in ViewState.
    /// </summary>
    public DataTable getdt()
    {
        DataTable dt_main = new DataTable();
        dt_main.Columns.Add("xh");
        dt_main.Columns.Add("imgname");
        dt_main.Columns.Add("exname");
        dt_main.Columns.Add("size");


        string directory = Server.MapPath("~/" + upfolder);
        DirectoryInfo di = new DirectoryInfo(directory);
        FileInfo[] rgFiles = di.GetFiles();
        int i = 0;
        foreach (FileInfo fi in rgFiles)
        {
            dtr = dt_main.NewRow();
            i++;

            dtr["xh"] = i;
            dtr["imgname"] = fi.Name;
            dtr["exname"] = fi.Extension.TrimStart('.');
            // Convert.ToInt32 throws OverflowException for a file longer than int.MaxValue bytes.
            dtr["size"] = Convert.ToInt32(fi.Length);
            dt_main.Rows.Add(dtr);
        }

        //whr to dt
        if (whr != "")
        {
            if (whr.Substring(0, 3) == "ty-")
            {
                int ty = Convert.ToInt16(datewhr.Substring(3, 1));

                whr = datewhr.Substring(5);
                if (ty == 5) whr = datewhr.Replace("~", "'").Replace("^", "#"); ;
            }
            DataRow[] ndrs;
            // Matching rows are copied into a clone, so dt_main keeps only filtered rows while xh
            // keeps the numbering from the full listing.
            ndrs = dt_main.Select(whr);
            DataTable dt1 = dt_main.Clone();
            foreach (var dr in ndrs)
            {
                dt1.Rows.Add(dr.ItemArray);

            }
            dt_main = dt1.Copy();
        }
        if (ViewState["sortstr"] != null)
        {
            // The sort is set on DefaultView, which the grid binds to, so the Rows collection
            // keeps its unsorted order.
            dt_main.DefaultView.Sort = ViewState["sortstr"].ToString();
        }

        return dt_main;
    }

    private void GridView1_Bing()
    {

        // The count is taken before a blank row is added, so an empty folder reports 0.
        Label1.Text = "　共计：" + dt_main.Rows.Count + " 人　";

        if (dt_main.Rows.Count == 0) dt_main.Rows.Add(); //当查询结果为空时也会有一行数据
        getindex();
        GridView1.DataSource = dt_main.DefaultView;
        GridView1.DataBind();


    }
    protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
    {

    }
    protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
    {
        ViewState["gvindex"] = e.NewSelectedIndex;
        // The table index is page times page size plus row; for example, row 3 on page 2 with size
        // 10 gives 23.
        ViewState["dtindex"] = GridView1.PageIndex * GridView1.PageSize + e.NewSelectedIndex;
        GridView1_Bing();

    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {


        // This only sets the page; rebinding is done in PageIndexChanged.
        GridView1.PageIndex = e.NewPageIndex;

    }
    protected void GridView1_PageIndexChanged(object sender, EventArgs e)
    {
        GridView1_Bing();
    }
    protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
    {
        // One direction flag is shared by all columns and flips on each click, starting at ASC, so
        // a newly clicked column can start in DESC.
        if (ViewState["orderby"] == null)
        {
            ViewState["orderby"] = "ASC";
        }
        else
        {
            if (ViewState["orderby"].ToString() == "ASC")
                ViewState["orderby"] = "DESC";
            else
                ViewState["orderby"] = "ASC";
        }
        // The sort string is kept in ViewState so getdt reapplies it when the table is rebuilt on
        // later requests.
        ViewState["sortstr"] = e.SortExpression + " " + ViewState["orderby"].ToString();

        dt_main.DefaultView.Sort = ViewState["sortstr"].ToString();

        GridView1_Bing();

    }
    protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
    {

    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Each data row passes its page index, row index and page size to the client RowClick
            // function. It saves its background colour in t so onMouseOut can restore it after the
            // hover colour.
            e.Row.Attributes.Add("OnClick", "RowClick(" + GridView1.PageIndex + "," + e.Row.RowIndex + "," + GridView1.PageSize + ");t=this.style.backgroundColor;");
            e.Row.Attributes.Add("id", "Select$" + e.Row.RowIndex);
            e.Row.Attributes.Add("onMouseOver", "t=this.style.backgroundColor;this.style.backgroundColor='#ebebce'");
            e.Row.Attributes.Add("onMouseOut", "this.style.backgroundColor=t");
            e.Row.Attributes.CssStyle.Add("cursor", "hand");
            // A row is highlighted only when both its row index and the current page match what
            // getindex computed.
            if (e.Row.RowIndex == gvindex && GridView1.PageIndex == gvpage) e.Row.BackColor = System.Drawing.Color.Yellow;
        }

    }


    public void excommand(object sender, CommandEventArgs e)
    {

    }





    /// <summary>
    /// Walks the visible rows from last to first, so RemoveAt on a later position doesn't shift
    /// rows still to be visited. Each checked file is deleted by its imgname data key, then the
    /// table is reloaded from disk.
    /// </summary>
    public void GridView1_MassDelete(object sender, CommandEventArgs e)
    {
        string directory = Server.MapPath("~/"+upfolder);

        // p is the table index of the first row on the current page.
        int p = GridView1.PageIndex * GridView1.PageSize;
        for (int i = GridView1.Rows.Count - 1; i >= 0; i--)
        {
            CheckBox ckb = (CheckBox)GridView1.Rows[i].FindControl("ckb");
            if (ckb.Checked)
            {
                dt_main.Rows.RemoveAt(p + i);
                string key = Convert.ToString(GridView1.DataKeys[i].Values["imgname"]);
                string fileName = directory + "\\" + key;
                File.Delete(fileName);
            }

        }

        dt_main = getdt();

        GridView1_Bing();


    }
    /// <summary>
    /// A table index stored in ViewState takes priority and is cleared after one use. Otherwise the
    /// page, row and page size come from the request, and the index is recomputed for the grid's
    /// own page size. For example, page 1, row 4 at size 20 gives index 24, which becomes page 2,
    /// row 4 at size 10.
    /// </summary>
    public void getindex()
    {
        if (ViewState["dtindex"] != null)
        {
            dtindex = (int)ViewState["dtindex"];
            ViewState["dtindex"] = null;
            pagesize = GridView1.PageSize;
            gvindex = dtindex % pagesize;
            gvpage = dtindex / pagesize;
        }
        else
        {
            // An empty or missing gvindex gives -1, which matches no row, so nothing is
            // highlighted.
            gvindex = Request["gvindex"] == "" || Request["gvindex"] == null ? -1 : Convert.ToInt16(Request["gvindex"]);
            gvpage = Request["gvpage"] == "" || Request["gvpage"] == null ? 0 : Convert.ToInt16(Request["gvpage"]);
            pagesize = Request["pagesize"] == "" || Request["pagesize"] == null ? GridView1.PageSize : Convert.ToInt16(Request["pagesize"]);
            dtindex = pagesize * gvpage + gvindex;
            if (pagesize != GridView1.PageSize)
            {
                pagesize = GridView1.PageSize;
                gvindex = dtindex % pagesize;
                gvpage = dtindex / pagesize;
            }
        }

    }



}
