/*
 * Sets up the teacher answer-sheet editing frames. The csbm, xyfz and ccfz request values pass
 * unchanged into the left list and first main frame URLs, while the second main frame shows the
 * welcome page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Microsoft.Office.Interop.Excel;
public partial class teacher_djedit : System.Web.UI.Page
{

    protected int dttype;
    protected int dtzt;


    protected void Page_Load(object sender, EventArgs e)
    {

        string csbm = Convert.ToString(Request["csbm"]);
        string xyfz = Convert.ToString(Request["xyfz"]);
        string ccfz = Convert.ToString(Request["ccfz"]);
        this.leftiframe.Attributes.Add("src", "teacher_djedit_left.aspx?csbm=" + csbm + "&xyfz=" +xyfz+"&ccfz="+ccfz);
        this.mainiframe2.Attributes.Add("src", "../welcome.aspx");
        this.mainiframe1.Attributes.Add("src", "teacher_djlist.aspx?csbm=" + csbm + "&xyfz=" + xyfz + "&ccfz=" + ccfz); ;
    }


}
