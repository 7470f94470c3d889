/*
 * Points the page's three iframes at their start pages on each load, passing the csbm, xyfz and
 * ccfz request values on to the left frame.
 */
using MySql.Data.MySqlClient;
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.Office.Interop.Excel;
using System.Web.Profile;


public partial class Aonline : System.Web.UI.Page
{

    protected int dttype = 0;
    protected int dtzt = 0;

    protected void Page_Load(object sender, System.EventArgs e)
    {

        string csbm = Convert.ToString(Request["csbm"]);//测试编码
        string xyfz = Convert.ToString(Request["xyfz"]);//学员分组
        string ccfz = Convert.ToString(Request["ccfz"]);//抽查分组

        // A missing parameter stays null, and string concatenation turns it into an empty value in
        // the URL.
        leftiframe.Attributes.Add("src", "online_left.aspx?csbm=" + csbm + "&xyfz=" + xyfz + "&ccfz=" + ccfz);
        // The second main frame's URL and query string are fixed and do not depend on the request.
        mainiframe2.Attributes.Add("src", "admin_tree.aspx?treemode=3&treesource=2&inputtype=5&treebm=704&whr=csjd=2");
        mainiframe1.Attributes.Add("src", "../welcome.aspx");
        

    }
}
