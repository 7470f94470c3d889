public partial class admin_find
{
    protected System.Web.UI.WebControls.DetailsView DetailsView1;
    protected System.Web.UI.WebControls.Button Btn_ok;
}
