/*
 * Serves the site's entry page. Logging in checks the name, password and chosen role, then adds an
 * online row with the client's address and redirects back here, where Page_Load picks the start
 * page by role. Logging out stamps the end time on the user's open online row and abandons the
 * session.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class index : System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();
    protected string mainurl;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request["Sub"] == "Logout")
        {
            if (Session["usersfh"] + "" != "") MyClass.runsql("update cs_online set overdate=now() where overdate is null and usersfh=@p0", null, Session["usersfh"].ToString());
            Session.Abandon();
            Response.Redirect("index.aspx");
        }
        // With no session, Convert.ToInt16(null) gives 0, so a visitor gets the admin URL with
        // adminty=0; only role 3 goes to the student list.
        int usersf = Convert.ToInt16(Session["usersf"]);
        mainurl = usersf == 3 ? "student/stu_djlist_index.aspx" : "admin/admin_index.aspx?adminty=" + usersf;
    }

    protected void btn_login_Click(object sender, EventArgs e)
    {
        if (txt_usersfh.Text.Trim() == "" || txt_userpass.Text == "") { lblerror.Text = "请输入用户名和密码！"; return; }
        if (!MyClass.usercheck(txt_usersfh.Text.Trim(), txt_userpass.Text, Convert.ToInt16(radl_usersf.SelectedValue))) { lblerror.Text = "用户名或密码错误！"; return; }
        Session["userdays"] = MyClass.userdays();
        MyClass.runsql("update cs_online set overdate=now() where overdate is null and usersfh=@p0", null, Session["usersfh"].ToString());
        MyClass.runsql("insert into cs_online (usersfh,logindate,ip) values (@p0,now(),@p1)", null, Session["usersfh"].ToString(), Request.UserHostAddress);
        Response.Redirect("index.aspx");
    }
}
