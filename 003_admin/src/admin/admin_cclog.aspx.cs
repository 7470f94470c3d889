/*
 * Saves a free-text log for one cs_dj record: the page loads the record named by djid, and an
 * Ajaxsend=dj_cclog request writes the posted TextArea1 text into its cclog column and returns a
 * short text reply instead of the page.
 */
using System;
using System.Data;

public partial class admin_cclog : System.Web.UI.Page
{
    protected int djid;
    protected string usersfh, username;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Convert.ToString turns a missing session value into an empty string, so a missing login
        // also redirects.
        if (Convert.ToString(Session["usersfh"]) == "")
        {
            Response.Redirect("../index.aspx");
        }
        djid = Convert.ToInt32(Request["djid"]);
        DataRow dtr = MyClass.getdtr("select * from cs_dj where id=" + djid);
        usersfh = Convert.ToString(dtr["usersfh"]);
        username = Convert.ToString(dtr["username"]);
 
        string ajaxsend = Convert.ToString(Request["Ajaxsend"]);
        if (ajaxsend != null)
        {
           switch (ajaxsend) {
                 case "dj_cclog":
                       dj_cclog(djid);
                       Response.Write("ok,已保存");
                       break;
            }
            Response.End();
        }
        for (int i = 0; i < radlSex.Items.Count; i++)
        {
            radlSex.Items[i].Attributes.Add("onclick", "writelog(this)");
        }
    }

    protected void dj_cclog(int djid)
    {
        string cclog = Convert.ToString(Request["TextArea1"]);
        // Quotes are doubled so the text stays inside the quoted SQL literal; contype 2 also
        // doubles backslashes.
        cclog = cclog.Replace("'", "''");
        if (MyClass.contype == 2) { cclog = cclog.Replace("\\", "\\\\"); }

        MyClass.runsql("update cs_dj set cclog='" + cclog + "' where id="+ djid);
    }

    protected DbClass MyClass = new DbClass();
}
