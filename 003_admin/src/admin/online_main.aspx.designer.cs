public partial class online_main
{
    protected System.Web.UI.WebControls.RadioButtonList radlSex;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.GridView GridView1;
}
