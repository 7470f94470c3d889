public partial class stu_jglist
{
    protected System.Web.UI.WebControls.Button btn_ok;
    protected System.Web.UI.WebControls.GridView GridView1;
}
