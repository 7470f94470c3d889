public partial class admin_main
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl msgiframe;
    protected System.Web.UI.HtmlControls.HtmlGenericControl msg_iframe;
    protected System.Web.UI.WebControls.SiteMapPath SiteMapPath1;
    protected System.Web.UI.WebControls.Button btn_new;
    protected System.Web.UI.WebControls.Button Button2;
    protected System.Web.UI.WebControls.Button Button3;
    protected System.Web.UI.WebControls.Button btn_add;
    protected System.Web.UI.WebControls.Button btn_Insert;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.WebControls.Button excmd;
    protected System.Web.UI.WebControls.Label Label_msg;
    protected System.Web.UI.WebControls.Panel Panel1;
    protected System.Web.UI.WebControls.DetailsView DetailsView1;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Button Button4;
    protected System.Web.UI.WebControls.Button Button5;
    protected System.Web.UI.WebControls.Button Button9;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Button btnLoaddate;
    protected System.Web.UI.WebControls.Panel Panel2;
    protected System.Web.UI.WebControls.GridView GridView1;
    protected System.Web.UI.HtmlControls.HtmlForm fmain;
}
