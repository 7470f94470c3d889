public partial class admin_index
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl leftiframe;
    protected System.Web.UI.HtmlControls.HtmlGenericControl mainiframe1;
}
