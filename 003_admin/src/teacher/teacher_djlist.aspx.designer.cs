public partial class teacher_djlist
{
    protected System.Web.UI.WebControls.GridView GridView1;
}
