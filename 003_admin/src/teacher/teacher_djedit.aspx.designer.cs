public partial class teacher_djedit
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl leftiframe;
    protected System.Web.UI.HtmlControls.HtmlGenericControl mainiframe1;
    protected System.Web.UI.HtmlControls.HtmlGenericControl mainiframe2;
}
