/*
 * Reads a version code from the database on page load and formats it for the page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;



public partial class admin_about : System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();
    protected string ver;

    protected void Page_Load(object sender, EventArgs e)
    {
        ver = MyClass.getidobj("select parameterval from ff_listxm  where purview='000'").ToString();
        // E.g. "0312" becomes "03.12"; fewer than four characters throws.
        ver = ver.Substring(0, 2) + "." + ver.Substring(2, 2);
    }


}
