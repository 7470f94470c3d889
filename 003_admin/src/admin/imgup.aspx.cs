/*
 * Receives posted files into a named upload folder, skipping extensions the server would run, or
 * with smty 1 imports a posted spreadsheet instead. Page_Load checks the login and folder,
 * remembers the folder in session and shows the size limits from cs_system. ok_file then saves the
 * files or calls loadallmb, which saves the upload as temp.xls, streams a progress page and runs
 * MyClass.loadall.
 */
using System;
using System.IO;
using System.Threading;
using System.Web;

public partial class imgup : System.Web.UI.Page
{
    protected int imgmaxlength;
    protected int imgmaxclength;
    protected int smty;
    protected int upmode;
    protected string upfolder; //上传文件存放文件夹
    protected string Ajaxsend;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Convert.ToString(Session["usersfh"]) == "")
        {
            Response.Redirect("../index.aspx");
        }
        string ajaxsend = Convert.ToString(Request["Ajaxsend"]);
        upfolder = (Request["upfolder"] == null) ? "upload" : Convert.ToString(Request["upfolder"]);
        // A folder that upfolderpath does not accept ends the request with a message before
        // anything is saved.
        if (MyClass.upfolderpath(upfolder) == null)
        {
            Response.Write("只能上传到上传文件夹");
            Response.End();
        }
        Session["upfolder"] = upfolder;
        if (ajaxsend != null && ajaxsend == "loadallmb")
        {
            loadallmb(); 
            Response.End();
        }
        imgmaxlength = MyClass.getid("select imgmaxlength from cs_system");
        imgmaxclength = MyClass.getid("select imgmaxclength from cs_system");
        // A missing smty converts to 0, the plain file upload mode.
        smty = Convert.ToInt16(Request["smty"]);
        upmode = (smty == 1) ? 0 : 1;
        if (imgmaxlength > 0 || imgmaxclength > 0)
        {
            string  imgmaxsize = "提示：<span style='color: red'>";
            // The limits are divided by 1024 in integer arithmetic, so 5120 shows as 5 MB and
            // anything below 1024 as 0.
            if (imgmaxlength > 0) { imgmaxsize = imgmaxsize + "单个文件大小不得超过" + imgmaxlength / 1024 + "MB，"; }
            if (imgmaxclength > 0) { imgmaxsize = imgmaxsize + "总容量不得超过" + imgmaxclength / 1024 + "MB，"; }
            imgmaxsize = imgmaxsize + "否则无法上传。如果您上传的内容较多，建议您下载照片批量裁剪插件进行裁剪，然后使用\"批量上传\"。";
            Label_msg.Text = imgmaxsize;
        }
    }

    protected void ok_file(object sender,EventArgs e)
    {
        if (smty == 0) { Label_msg.Text = "已完成,共上传"+ imgup_file() + "个文件"; }
        else if (smty == 1) { loadallmb(); }
    }

    protected void loadallmb()
    {
        DateTime begin = System.DateTime.Now;
        MyClass.processkill("EXCEL");
        imgup_file("temp.xls");
        // ProgressBar.aspx is read as gb2312 text and written raw; the flush sends it with the
        // start message before loadall runs.
        string HTMLPage = Path.Combine(Server.MapPath("."), @"../ProgressBar.aspx");
        StreamReader objread = new StreamReader(HTMLPage, System.Text.Encoding.GetEncoding("gb2312"));
        string strRead = objread.ReadToEnd();
        objread.Close();
        Response.Write(strRead);
        Response.Write("<script>BeginTrans('开始导入,请稍候...');</script>");
        Response.Flush();
        MyClass.loadall();
        Response.Write("<script>EndTrans('已完成');</script>");
        Response.Write("<script>SetTimeInfo('用时"+ MyClass.GetTimeSpan(begin, DateTime.Now) + "');</script>");
        Response.Flush();
        Thread.Sleep(2000);
        Response.End();
    }

    protected int imgup_file(string savefnm = null)
    {
        string serverpath = Server.MapPath("~/" + upfolder + "/");
        if (!Directory.Exists(serverpath))
        {
            Directory.CreateDirectory(serverpath);
        }
        HttpFileCollection files = Request.Files;
        int n = 0;
        for (int i = 0; i < files.Count; i++)
        {
            HttpPostedFile postedFile = files[i];
            // Names are lower-cased before the check, matching the lower-case entries in
            // scriptext; with savefnm set every file is saved under that one name.
            string filename = ((savefnm == null) ? Path.GetFileName(postedFile.FileName) : savefnm).ToLower();
            if (Array.IndexOf(scriptext, Path.GetExtension(filename)) >= 0) continue;//服务器会执行的文件不上传
            postedFile.SaveAs(serverpath + filename);
            n++;
        }
        // The count excludes skipped files.
        return n;

    }
    protected DbClass MyClass = new DbClass();
    protected string[] scriptext = { ".aspx", ".ashx", ".asmx", ".asax", ".ascx", ".axd", ".config", ".cs", ".master", ".svc", ".asp" };
}
