/*
 * Frame page for the admin area. A session without a usersfh value is sent to the site index in
 * the top window. Otherwise the left frame gets the adminty menu and the main frame gets the
 * welcome page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_index : System.Web.UI.Page
{
    protected int dttype;
    protected int dtzt;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Convert.ToString(Session["usersfh"]) == "")
        {
            Response.Write("<script>window.top.location='../index.aspx';</script>");
            Response.End();
        }
        int adminty = Convert.ToInt16(Request["adminty"]);
        leftiframe.Attributes.Add("src", "admin_left.aspx?adminty=" + adminty);
        mainiframe1.Attributes.Add("src", "../welcome.aspx");
    }
}
