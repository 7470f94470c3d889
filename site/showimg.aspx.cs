using System;
using System.Web;

public partial class showimg : System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        object obj = MyClass.getidobj("select " + Request["field"] + " from " + Request["source"] + " where id=" + Convert.ToInt32(Request["id"]));
        if (obj is byte[]) { Response.ContentType = "image/jpeg"; Response.BinaryWrite((byte[])obj); }
        Response.End();
    }
}
