public partial class index
{
    protected System.Web.UI.HtmlControls.HtmlForm fmain;
    protected System.Web.UI.WebControls.TextBox txt_usersfh;
    protected System.Web.UI.WebControls.TextBox txt_userpass;
    protected System.Web.UI.WebControls.RadioButtonList radl_usersf;
    protected System.Web.UI.WebControls.Button btn_login;
    protected System.Web.UI.WebControls.Label lblerror;
}
