/*
 * Lists the cs_stjg rows whose bm starts with csbm in GridView1 so the user can choose one. It
 * then forwards to stu_dj_main.aspx with the chosen row's bh as stjgbh and carries the other
 * request values along. When no row matches, it forwards at once with stjgbh=-1. A row whose yn is
 * false has its Button1 disabled.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

public partial class stu_jglist : System.Web.UI.Page
{
    DbClass MyClass = new DbClass();
    protected DataSet ds;
    protected DataTable dt;
    
    protected object obj;
    protected int dttype;
    protected int dtzt;
    protected int djid;
    protected int xyfz;
    protected int xyxh;
    protected int xyid;
    protected string sql;
    protected string str;
    protected string pxbm;
    protected string csbm;
    protected string csname;

    protected string djkty;
    protected void Page_Load(object sender, EventArgs e)
    {
        dttype = Convert.ToInt32(Request["dttype"]);
        csbm = Convert.ToString(Request["csbm"]);
        djid = Convert.ToInt32(Request["djid"]);
        djkty = Convert.ToString(Request["djkty"]);
        pxbm = Convert.ToString(Request["pxbm"]);
        xyfz = Convert.ToInt16(Request["xyfz"]);
        xyxh = Convert.ToInt16(Request["xyxh"]);
        xyid = Convert.ToInt32(Request["xyid"]);
        // The client handler runs first; if ok_click() returns false, the browser does not post
        // back.
        btn_ok.Attributes.Add("onclick", "return ok_click();");

        if (!IsPostBack)
        {

            dt = new DataTable();
            // This is a prefix match, so csbm "A01" matches both "A01" and "A0101".
            str = "Select * FROM cs_stjg where bm like '" + sqlstr(csbm) + "%'";
            dt = MyClass.getdt(str,null);
            if (dt.Rows.Count == 0)
            {
                Response.Redirect("stu_dj_main.aspx?xyid=" + xyid + "&djid=" + djid + "&csbm=" + csbm + "&pxbm=" + pxbm + "&xyfz=" + xyfz + "&xyxh=" + xyxh + "&dttype=" + dttype + "&djkty=" + djkty + "&stjgbh=-1");
            }
            str = "Select csname FROM cs_cs where bm='" + sqlstr(csbm) + "'";
            csname = MyClass.getidobj(str, null).ToString();
            GridView1.DataSource = dt.DefaultView;
            GridView1.DataBind();

        }
    }
    protected void ok_click(object sender, EventArgs e)
    {
        // RadioVal is the posted row index into DataKeys; a value of 2 selects the bh of the third
        // row.
        int indx = Convert.ToInt16(Request["RadioVal"]);
        int stjgbh =Convert.ToInt16( GridView1.DataKeys[indx].Values["bh"]);
        Response.Redirect("stu_dj_main.aspx?xyid=" + xyid + "&djid=" + djid + "&csbm=" + csbm + "&pxbm=" + pxbm + "&xyfz=" + xyfz + "&xyxh=" + xyxh + "&dttype=" + dttype + "&djkty=" + djkty + "&stjgbh=" + stjgbh);
        Response.End();

    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
           int i = e.Row.RowIndex;

            Button btn = (Button)e.Row.FindControl("Button1");
            // The row index is used directly on dt, which was filled earlier in the same request
            // and bound through its unsorted DefaultView, so both sides list the rows in the same
            // order.
            if (!Convert.ToBoolean(dt.Rows[i]["yn"]))
            {
                btn.Enabled = false;
            }
        }
    }

    private string sqlstr(string value)
    {
        // Same escaping as on the answer-sheet page: single quotes are doubled, and backslashes
        // are doubled unless contype is 1.
        return value == null ? null : (MyClass.contype == 1 ? value : value.Replace("\\", "\\\\")).Replace("'", "''");
    }
}
