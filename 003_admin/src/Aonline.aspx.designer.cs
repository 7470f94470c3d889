public partial class Aonline
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl leftiframe;
    protected System.Web.UI.HtmlControls.HtmlGenericControl mainiframe1;
    protected System.Web.UI.HtmlControls.HtmlGenericControl mainiframe2;
}
