/*
 * Backs a page whose load handler and three grid-row handlers all have empty bodies, so the page
 * keeps default behaviour.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class grade_main : System.Web.UI.Page
{
    /// <summary>
    /// A new DbClass is built for every page instance, which means once per request, though no
    /// member here uses it.
    /// </summary>
    protected DbClass MyClass = new DbClass();
    #region Default
    protected void Page_Load(object sender, EventArgs e)
    { }
    #endregion
    #region GridView
    /// <summary>
    /// Because these handlers are empty, any row events routed to them change nothing.
    /// </summary>
    protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
    {
    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
    }
    protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
    {
    }
    #endregion
}
