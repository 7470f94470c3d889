/*
 * Reads the djid and showty request values as integers on each load. Convert.ToInt32 yields 0 for
 * a missing value and throws on non-numeric text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class admin_msg : System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();
    protected int djid, showty;
    protected string stzs;

    protected void Page_Load(object sender, EventArgs e)
    {
        djid = Convert.ToInt32(Request["djid"]);
        showty = Convert.ToInt32(Request["showty"]);

    }

}
