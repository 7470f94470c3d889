public partial class stu_djlist_index
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl mainiframe1;
}
