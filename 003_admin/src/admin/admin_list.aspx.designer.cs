public partial class admin_list
{
    protected System.Web.UI.WebControls.GridView GridView1;
}
