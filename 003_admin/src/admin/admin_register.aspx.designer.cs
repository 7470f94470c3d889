public partial class admin_register
{
    protected System.Web.UI.WebControls.TextBox reg_word0;
    protected System.Web.UI.WebControls.TextBox reg_word1;
    protected System.Web.UI.WebControls.TextBox reg_word2;
    protected System.Web.UI.WebControls.TextBox reg_word3;
    protected System.Web.UI.WebControls.TextBox reg_word4;
    protected System.Web.UI.WebControls.Label lblerror;
}
