/*
 * Sends one stored picture as JPEG. The source and field from the query reach the SQL only when
 * their pair is one of the four listed, and id goes through Convert.ToInt32. A value that is not
 * binary leaves the response empty.
 */
using System;
using System.Web;

public partial class showimg : System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        // only the pictures: photo of cs_student/cs_admin, picture of cs_tk/cs_st
        if (Array.IndexOf(new string[] { "cs_student.photo", "cs_admin.photo", "cs_tk.picture", "cs_st.picture" }, Request["source"] + "." + Request["field"]) >= 0)
        {
            object obj = MyClass.getidobj("select " + Request["field"] + " from " + Request["source"] + " where id=" + Convert.ToInt32(Request["id"]));
            if (obj is byte[]) { Response.ContentType = "image/jpeg"; Response.BinaryWrite((byte[])obj); }
        }
        Response.End();
    }
}
