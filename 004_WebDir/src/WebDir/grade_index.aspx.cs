/*
 * Sends a request whose session has no usersfh value to the top-level index page and stops the
 * response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class grade_index : System.Web.UI.Page
{
    protected int dttype, dtzt;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Appending "" turns a missing (null) entry into an empty string, so missing and empty
        // values both redirect.
        if (Session["usersfh"] + "" == "")
        {

            // Setting window.top makes the whole browser window navigate, not just an enclosing
            // frame.
            Response.Write("<script>window.top.location='../index.aspx';</" + "script>");
            Response.End();
        }

    }
}
