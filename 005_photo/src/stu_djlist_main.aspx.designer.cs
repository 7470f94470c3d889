public partial class stu_djlist_main
{
    protected System.Web.UI.WebControls.GridView GridView1;
}
