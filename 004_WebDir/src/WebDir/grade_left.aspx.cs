/*
 * Backs a page whose Page_Load does nothing. The fields below start at their defaults, and nothing
 * in this class sets or reads them.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class grade_left : System.Web.UI.Page
{
    /// <summary>
    /// They are protected, so the page's markup, which compiles into a subclass of this class, can
    /// reach them.
    /// </summary>
    protected int dttype, dtzt;
    protected string str, sql, openty;
    protected DataTable dt, dt1, dt2;
    protected DataRow dtr, dtr1, dtr2;
    protected object obj;
    protected bool timeryn;
    protected DbClass MyClass = new DbClass();
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
