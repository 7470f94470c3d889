/*
 * Page whose load handler does nothing; it declares two integer fields that stay unset.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

public partial class online_left : System.Web.UI.Page
{
    protected int dttype,dtzt;
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
