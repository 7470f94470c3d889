public partial class admin_cclog
{
    protected System.Web.UI.WebControls.RadioButtonList radlSex;
}
