public partial class imgemanage
{
    protected System.Web.UI.WebControls.GridView GridView1;
    protected System.Web.UI.WebControls.Label Label1;
}
