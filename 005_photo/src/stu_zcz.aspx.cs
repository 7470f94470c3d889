/*
 * Loads the cs_xy row for xyid, joined to cs_student when usersf is 3 and to cs_admin otherwise,
 * and keeps its group, number, name, id and photo fields for the page. If no row is found, the
 * name and id come from the session. img writes a 120x150 photo tag, using the stored photo first,
 * then the P_photo file name, then files searched under ~/photo.
 */
using System;
using System.Data;

public partial class stu_zcz :System.Web.UI.Page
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
        if (Convert.ToInt16(Session["usersf"]) == 3)
        {
            // The userid alias holds the joined table's row id, which img passes to showimg.aspx.
            dtr = MyClass.getdtr("Select *,cs_xy.usersfh as usersfh,cs_xy.username as username,cs_student.id as userid FROM cs_xy LEFT JOIN cs_student on cs_xy.usersfh=cs_student.usersfh where cs_xy.id=" + xyid,null,0);
        }
        else
        {
            dtr = MyClass.getdtr("Select *,cs_xy.usersfh as usersfh,cs_xy.username as username,cs_admin.id as userid FROM cs_xy LEFT JOIN cs_admin on cs_xy.usersfh=cs_admin.usersfh where cs_xy.id=" + xyid, null, 0);
        }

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

    /// <summary>
    /// Reads dtr, usersfh and username as set by Page_Load, so it must run after Page_Load; it
    /// writes nothing when no row was found.
    /// </summary>
    public void img()
    {
        if (dtr != null)
        {

            string photo;
            if (dtr["photo"] != System.DBNull.Value)
            {
                // The stored image is served by showimg.aspx from the same table that Page_Load
                // joined.
                Response.Write("<img width='120' height='150' src='../showimg.aspx?source=cs_"+(Convert.ToInt16(Session["usersf"]) == 3 ? "student" : "admin")+"&field=photo&id=" + dtr["userid"] + "' />");
            }
            else
                if (dtr["P_photo"] != System.DBNull.Value)
                {
                    photo = dtr["P_photo"].ToString();
                    Response.Write("<img width='120' height='150' src='../photo/" + photo + "' />");
                }
                else
                {
                    // The search tries usersfh_username.jpg, then usersfh.jpg, then ffuser.jpg,
                    // and writes nothing if none exists; usersfh "1001" with username "Li" tries
                    // 1001_Li.jpg first.
                    photo = usersfh + "_" + username + ".jpg";
                    if (!System.IO.File.Exists(Server.MapPath("~/photo/") + photo))
                    {
                        photo = usersfh + ".jpg";
                        if (!System.IO.File.Exists(Server.MapPath("~/photo/") + photo))
                        {
                            photo = "ffuser.jpg";
                            if (!System.IO.File.Exists(Server.MapPath("~/photo/") + photo))
                            {
                                photo = null;
                            }
                        }
                    }
                    if (photo != null)
                    {
                        Response.Write("<img width='120' height='150' src='../photo/" + photo + "' />");
                    }
                }
        }
    }
}
