public partial class admin_tree
{
    protected System.Web.UI.WebControls.TreeView TreeView1;
}
