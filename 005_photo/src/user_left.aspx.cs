/*
 * Loads the cs_xy row for xyid, joined to cs_student when usersf is 3 and to cs_admin otherwise,
 * and keeps its group, number, name, id and photo fields. If no row is found, the name and id come
 * from the session.
 */
using System;
using System.Data;

public partial class user_left :System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();
    protected string username;
    protected string usersfh;
    protected string xyfz;
    protected string xyxh;
    protected string imgid;
    protected int xyid;


    protected DataRow dtr;
    protected void Page_Load(object sender, EventArgs e)
    {
        xyid = Convert.ToInt32(Request["xyid"]);
        // The join target is chosen inside the query text, and the cs_xy aliases make usersfh and
        // username come from cs_xy rather than from the joined table.
        dtr = MyClass.getdtr("Select *,cs_xy.usersfh as usersfh,cs_xy.username as username FROM cs_xy LEFT JOIN " + (Convert.ToInt16(Session["usersf"]) == 3 ? "cs_student on cs_xy.usersfh=cs_student.usersfh" : "cs_admin on cs_xy.usersfh=cs_admin.usersfh") + " where cs_xy.id=" + xyid,null,0);
        if (dtr != null)
        {
            xyfz = Convert.ToString(dtr["xyfz"]);
            xyxh = Convert.ToString(dtr["xyxh"]);
            username = Convert.ToString(dtr["username"]);
            usersfh = Convert.ToString(dtr["usersfh"]);
            imgid = Convert.ToString(dtr["photo"]);
        }
        else
        {
            username = Session["username"].ToString();
            usersfh = Session["usersfh"].ToString();
        }

    }
}
