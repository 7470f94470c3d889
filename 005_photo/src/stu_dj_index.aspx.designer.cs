public partial class stu_dj_index
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl mainiframe;
}
