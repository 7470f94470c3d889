public partial class imgup
{
    protected System.Web.UI.WebControls.Label Label_msg;
}
