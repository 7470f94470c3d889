/*
 * Builds a student's list of exams, mock exams, taken exams or practice items from the
 * query-string type and the session user, binds it to a grid, and redirects to the answer page for
 * the row whose button is pressed. On first load Page_Load picks the SQL for the type and escapes
 * values through SqlText. It joins strings with + when contype is 1 and with CONCAT otherwise. The
 * table it builds is kept in dt, which GridView1_RowDataBound reads by row index while that
 * binding runs. GridView1_RowCommand later reads the chosen row's values back from the grid's data
 * keys.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using ICSharpCode.SharpZipLib.Zip;

public partial class stu_djlist_main : System.Web.UI.Page
{
	private DbClass MyClass = new DbClass();
	protected DataSet ds;
	protected DataTable dt;
	protected object obj;
	protected int dttype;//0：考试 1：模拟考试
	protected int dtzt;
	protected string whr;
	protected string btt;
	protected string sql;
	protected string str;
	private string SqlText(string value)
	{
		// Doubling single quotes keeps a value inside its SQL literal. When contype is not 1,
		// backslashes are doubled too, so O'Neil\x becomes O''Neil\\x.
		string text = value.Replace("'", "''");
		return MyClass.contype == 1 ? text : text.Replace("\\", "\\\\");
	}
	protected void Page_Load(object sender, EventArgs e)
	{
		dtzt = Convert.ToInt32(Request["dtzt"]);
		// dttype is read on every request, postbacks included, because RowCommand forwards it in
		// the redirect.
		dttype = Convert.ToInt32(Request["dttype"]);
		if (!IsPostBack)
		{
			// Clears the name, timer and message areas in the enclosing page's frames, through
			// script written into the response.
			Response.Write("<script>window.top.topiframe.document.all.topmsg_csname.innerHTML ='';</script>");
			Response.Write("<script>window.top.topiframe.document.all.topmsg_timer.innerHTML ='';</script>");
			Response.Write("<script>window.top.topiframe.document.all.topmsg.innerHTML ='';</script>");
			Response.Write("<script>window.top.document.all.bottommsg1.innerHTML ='';</script>");
			Response.Write("<script>window.top.document.all.bottommsg2.innerHTML ='';</script>");
			// Any dttype other than 0, 1 or 2 gets the practice header.
			GridView1.Columns[0].HeaderText = dttype == 0 ? "考　试　列　表"  : ( dttype == 1 ? "模  拟  题  列　表" : (dttype==2?"已 参 加 考 试 列 表":"练　习　题　列　表"));
			dt = new DataTable();
			string rystr, str000, str111;
			if (dttype == 2)
			{
				// Taken exams are those with a score. Real and mock records are merged by union,
				// with djkty 0 or 1 telling them apart and mock names suffixed.
				whr = " and not(成绩 is null)";
				str000 = "Select 0 as djkty,cs_dj.id as djid,cs_dj.xyid as xyid,csname,csbm,xyfz,xyxh,成绩 FROM cs_dj INNER JOIN cs_cs on cs_dj.csbm=cs_cs.bm where usersfh='" + SqlText(Session["usersfh"].ToString()) + "'";
				str111 = "Select 1 as djkty,ff_mj.id as djid,ff_mj.xyid as xyid," + (MyClass.contype == 1 ? " csname+'_(模拟考)' " : "CONCAT(csname,'_(模拟考)')") + " as csname,csbm,xyfz,xyxh,成绩 FROM ff_mj INNER JOIN cs_cs on ff_mj.csbm=cs_cs.bm where usersfh='" + SqlText(Session["usersfh"].ToString()) + "'";
				rystr = str000 + whr + " union " + str111 + whr;
				dt = MyClass.getdt(rystr, null);
			}
			else if (dttype == 0 || dttype == 1)
			{
				// Real exams need stage 1 or 2, csjbm set, and a group that is 0 on one side or
				// equal on both. Since AND binds before OR, the not-null test applies only to the
				// equality case. Mock exams need any stage but 2 and mcjbm set.
				whr = dttype == 0 ? "(cs_cs.csjd=1 or cs_cs.csjd=2) and not(csjbm is null) and (xyfz=0 or csdqz=0 or (xyfz=csdqz) and not(xyfz is null))" : "cs_cs.csjd<>2 and not(mcjbm is null)";
				whr = whr + " and cs_xy.usersfh='" + SqlText(Session["usersfh"].ToString()) + "' and not(xyfz is Null)";
				if (MyClass.contype == 1)
				{
					// This branch reaches exams through cs_px. The assignment's csbm must be '*'
					// or a comma list holding a cs_px code, and the exam code must start with that
					// code.
					str000 = "Select 0 as djkty,cs_xy.id as xyid,csname,cs_cs.bm as csbm,csjd,xyfz,xyxh FROM cs_xy,cs_px,cs_cs where (cs_xy.csbm='*' or ','+cs_xy.csbm+',' like '%,'+cs_px.bm+',%') and cs_cs.bm like cs_px.bm+'%' and " + whr;
					// This branch matches exam codes listed directly. Wrapping both sides in
					// commas makes 'A1,B2' match B2 but not B.
					str111 = "Select 0 as djkty,cs_xy.id as xyid,csname,cs_cs.bm as csbm,csjd,xyfz,xyxh FROM " +
						" cs_xy INNER JOIN cs_cs on ','+ cs_xy.csbm+',' like '%,'+cs_cs.bm+',%'" + " where " + whr;
				}
				else
				{
					str000 = "Select 0 as djkty,cs_xy.id as xyid,csname,cs_cs.bm as csbm,csjd,xyfz,xyxh FROM cs_xy,cs_px,cs_cs where (cs_xy.csbm='*' or CONCAT(',', cs_xy.csbm, ',') like CONCAT('%,', cs_px.bm, ',%')) and cs_cs.bm like CONCAT(cs_px.bm, '%') and " + whr;
					str111 = "Select 0 as djkty,cs_xy.id as xyid,csname,cs_cs.bm as csbm,csjd,xyfz,xyxh FROM " +
						" cs_xy INNER JOIN cs_cs on CONCAT(',', cs_xy.csbm, ',') like CONCAT('%,', cs_cs.bm, ',%')" + " where " + whr;
				}
				// UNION drops rows that both branches find.
				rystr = str000 + " union " + str111 + " order by csbm";
				dt = MyClass.getdt(rystr, null);
				// These columns are filled below from any existing record and stay null when the
				// student has none.
				dt.Columns.Add("djid", Type.GetType("System.Int32"));
				dt.Columns.Add("成绩", Type.GetType("System.String"));
				foreach (DataRow ldr in dt.Rows)
				{
					// Looks up the student's record for this exam and group in cs_dj for exams or
					// ff_mj for mock exams.
					rystr = "Select id,成绩 FROM " + (dttype == 0 ? "cs_dj" : "ff_mj") + " where usersfh='" + SqlText(Session["usersfh"].ToString()) + "' and xyfz=" + ldr["xyfz"] + " and csbm='" + SqlText(Convert.ToString(ldr["csbm"])) + "' and dttype=" + dttype;
					DataRow ldr2 = MyClass.getdtr(rystr,null,0);
					if (ldr2 != null)
					{
						ldr["djid"] = ldr2["id"];
						ldr["成绩"] = ldr2["成绩"];
					}
				}
			}
			else
			{
				// Practice items come from cs_lx entries whose code starts with a matched exam
				// code. They get empty djid and score columns, so the grid binds the same fields.
				whr = "cs_cs.csjd<>2";
				whr = whr + " and cs_xy.usersfh='" + SqlText(Session["usersfh"].ToString()) + "' and not(xyfz is Null)";
				if (MyClass.contype == 1)
				{
					str000 = "Select 0 as djkty,cs_xy.id as xyid,cs_lx.lxname as csname,cs_lx.bm as csbm,csjd,xyfz,xyxh  FROM cs_xy,cs_px,cs_cs,cs_lx where (cs_xy.csbm='*' or ','+cs_xy.csbm+',' like '%,'+cs_px.bm+',%') and cs_cs.bm like cs_px.bm+'%' and cs_lx.bm like cs_cs.bm+'%' and " + whr;
					str111 = "Select 0 as djkty,cs_xy.id as xyid,cs_lx.lxname as csname,cs_lx.bm as csbm,csjd,xyfz,xyxh FROM " +
						" (cs_xy INNER JOIN cs_cs on ','+ cs_xy.csbm+',' like '%,'+cs_cs.bm+',%') INNER JOIN cs_lx on cs_lx.bm like cs_cs.bm+'%'" + " where " + whr;
				}
				else
				{
					str000 = "Select 0 as djkty,cs_xy.id as xyid,cs_lx.lxname as csname,cs_lx.bm as csbm,csjd,xyfz,xyxh FROM cs_xy,cs_px,cs_cs,cs_lx where (cs_xy.csbm='*' or CONCAT(',', cs_xy.csbm, ',') like CONCAT('%,', cs_px.bm, ',%')) and cs_cs.bm like CONCAT(cs_px.bm, '%') and cs_lx.bm like CONCAT(cs_cs.bm, '%') and " + whr;
					str111 = "Select 0 as djkty,cs_xy.id as xyid,cs_lx.lxname as csname,cs_lx.bm as csbm,csjd,xyfz,xyxh FROM " +
						" (cs_xy INNER JOIN cs_cs on CONCAT(',', cs_xy.csbm, ',') like CONCAT('%,', cs_cs.bm, ',%'))  INNER JOIN cs_lx on cs_lx.bm like CONCAT(cs_cs.bm, '%')" + " where " + whr;
				}
				rystr = str000 + " union " + str111 + " order by csbm";
				dt = MyClass.getdt(rystr, null);
				dt.Columns.Add("djid", Type.GetType("System.Int32"));
				dt.Columns.Add("成绩", Type.GetType("System.String"));
			}
			GridView1.DataSource = dt.DefaultView;
			GridView1.DataBind();
		}
	}
	protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
	{
		// CommandArgument carries the row index, which selects that row's data keys.
		int rowIndex = Convert.ToInt32(e.CommandArgument);
		string rypxbm = Convert.ToString(GridView1.DataKeys[rowIndex].Values["pxbm"]);
		string rycsbm = Convert.ToString(GridView1.DataKeys[rowIndex].Values["csbm"]);
		string ryxyfz = Convert.ToString(GridView1.DataKeys[rowIndex].Values["xyfz"]);
		string ryxyxh = Convert.ToString(GridView1.DataKeys[rowIndex].Values["xyxh"]);
		string ryxytype = Convert.ToString(GridView1.DataKeys[rowIndex].Values["djkty"]);
		// Missing ids become 0, so an exam with no record yet opens with djid 0.
		int xyid = GridView1.DataKeys[rowIndex].Values["xyid"] == DBNull.Value ? 0 : Convert.ToInt32(GridView1.DataKeys[rowIndex].Values["xyid"]);
		int djid = GridView1.DataKeys[rowIndex].Values["djid"] == DBNull.Value ? 0 : Convert.ToInt32(GridView1.DataKeys[rowIndex].Values["djid"]);
		Response.Redirect("stu_dj_index.aspx?xyid=" + xyid + "&djid=" + djid + "&csbm=" + rycsbm + "&pxbm=" + rypxbm + "&xyfz=" + ryxyfz + "&xyxh=" + ryxyxh + "&dttype=" + dttype + "&djkty=" + ryxytype);
	}
	protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
	{
		if (e.Row.RowType == DataControlRowType.DataRow)
		{
			int i = e.Row.RowIndex;
			Button Button1 = (Button)e.Row.FindControl("Button1");
			// Only real exams in stage 2 keep their button enabled. The dttype check also avoids
			// reading csjd, which taken-exam rows lack.
			if (dttype == 0 && Convert.ToInt16(dt.Rows[i]["csjd"]) != 2) { Button1.Enabled = false; }
		}
	}
}
