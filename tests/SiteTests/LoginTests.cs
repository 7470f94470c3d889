/*
 * Tests the login flow against the running site: initializing the database, logging each role into
 * its frame and menu, refusing bad credentials, the trial period, and registration. Md5 and
 * AddStudent create students in the stored password format; ExcelTests uses them as well. An
 * expired trial is tested on a separate site copy started and stopped around that test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Initialize, login and logout, the frames and menus per role, the trial and the registration.
public class LoginTests
{
    /// <summary>
    /// Builds the stored password form: "md5_" plus the upper-case hex MD5 of the UTF-8 text.
    /// </summary>
    public static string Md5(string s) => "md5_" + Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(s)));

    public static void AddStudent(string usersfh, string pass)
    {
        // Deleting first makes the call repeatable; usersf 3 is the role that students log in
        // with, and the name is 学员 followed by the key.
        Site.Sql($"delete from cs_student where usersfh='{usersfh}'; insert into cs_student (usersf,usersfh,username,userpass) values (3,'{usersfh}','学员{usersfh}','{Md5(pass)}')");
    }

    [Fact]
    public void InitializeCreatesEveryTableWithItsDefaultRows()
    {
        AddStudent("s000", "pw0");
        var student = new Site();
        student.Login("s000", "pw0", 3);
        // Only a logged-in administrator may initialize; a student or an anonymous visitor is sent
        // back to the index page.
        Assert.Equal("top:../index.aspx", student.Get("admin/admin_left.aspx?Ajaxsend=ff_initialize"));   // the database has an administrator: only he may
        var site = new Site();
        Assert.Equal("top:../index.aspx", site.Get("admin/admin_left.aspx?Ajaxsend=ff_initialize"));
        Assert.Contains("mainiframe", site.Login("admin", "admin", 1));
        Assert.Contains("已完成", site.Get("admin/admin_left.aspx?Ajaxsend=ff_initialize"));
        var tables = Site.Sql("show tables").Split('\n');
        foreach (var t in new[] { "cs_system", "cs_admin", "cs_student", "cs_xy", "cs_px", "cs_cs", "cs_sj", "cs_lx", "cs_dj", "cs_tk", "cs_st", "cs_tx", "cs_stjg", "cs_timer", "cs_online", "ff_mj" })
            Assert.Contains(t, tables);
        // Initializing leaves exactly an admin with role 1 and a teacher with role 2, in that id
        // order.
        Assert.Equal("admin\t1\nteacher\t2", Site.Sql("select usersfh,usersf from cs_admin order by id"));
        Assert.Equal("5", Site.Sql("select count(*) from cs_tx"));
    }

    [Fact]
    public void EachRoleLogsInToItsFrameAndMenu()
    {
        AddStudent("s001", "pw1");
        var admin = new Site();
        Assert.Contains("admin/admin_index.aspx?adminty=1", admin.Login("admin", "admin", 1));
        Assert.Contains("admin_left.aspx?adminty=1", admin.Get("admin/admin_index.aspx?adminty=1"));
        string menu = admin.Get("admin/admin_left.aspx?adminty=1");
        Assert.Contains("ff_initialize", menu);
        Assert.Contains("admin_main.aspx", menu);

        var teacher = new Site();
        Assert.Contains("admin/admin_index.aspx?adminty=2", teacher.Login("teacher", "teacher", 2));
        string tmenu = teacher.Get("admin/admin_left.aspx?adminty=2");
        Assert.DoesNotContain("ff_initialize", tmenu);
        Assert.NotEqual(menu, tmenu);

        var student = new Site();
        Assert.Contains("student/stu_djlist_index.aspx", student.Login("s001", "pw1", 3));
        Assert.Contains("mainiframe1", student.Get("student/stu_djlist_index.aspx"));
        Assert.Contains("s001", Site.Sql("select usersfh from cs_online where overdate is null"));
        new Site().Login("s001", "pw1", 3);   // a second login without 退出 closes the first one's row
        // After the second login only one open cs_online row remains for s001.
        Assert.Equal("1", Site.Sql("select count(*) from cs_online where usersfh='s001' and overdate is null"));

        student.Get("index.aspx?Sub=Logout");
        Assert.Contains("txt_usersfh", student.Get("index.aspx"));
        // Logging out closes the open row, and the index page shows the login form again.
        Assert.Equal("0", Site.Sql("select count(*) from cs_online where usersfh='s001' and overdate is null"));
    }

    [Fact]
    public void WrongPasswordWrongRoleAndEmptyFieldsAreRefused()
    {
        var site = new Site();
        Assert.Contains("用户名或密码错误", site.Login("admin", "nope", 1));
        Assert.Contains("用户名或密码错误", site.Login("admin", "admin", 2));
        Assert.Contains("请输入用户名和密码", site.Login("admin", "", 1));
        // The name with a trailing backslash must not match admin.
        Assert.Contains("用户名或密码错误", site.Login("admin\\", "admin", 1));   // a backslash is part of the name, under MySQL too
        // Without a session the admin page redirects to index.aspx, which the final request URI
        // shows.
        Assert.Contains("index.aspx", site.GetResponse("admin/admin_main.aspx?mlbm=202").RequestMessage.RequestUri.ToString());
    }

    [Fact]
    public void TrialCountsFromTheFirstLogin()
    {
        var site = new Site();
        site.Login("admin", "admin", 1);
        // Days since the fixed epoch in the code, the unit the trial value uses.
        int today = (DateTime.Now - DateTime.Parse("1999-12-31")).Days;
        string[] trial = Site.SysSql("select dfvalue from ff_listxm where purview='000'").Split(',');
        // The stored value is "start,elapsed"; with today = 9500 and start 9480 it must read
        // "9480,20", and 20 must be below 60.
        Assert.True(today - int.Parse(trial[0]) < 60 && trial[1] == (today - int.Parse(trial[0])).ToString(), string.Join(",", trial));
        Assert.Contains("id=\"GridView1\"", site.Get("admin/admin_main.aspx?mlbm=202"));
    }

    // An expired trial is kept by its checksum in Web.config: it is tried on a copy of its own (run/start 8091).
    [Fact]
    public void ExpiredTrialShowsNoTable()
    {
        string top = Site.Top();
        Assert.Equal("", Site.Shell("bash", $"-c \"bash {top}/run/start 8091 >/dev/null\""));
        try
        {
            int today = (DateTime.Now - DateTime.Parse("1999-12-31")).Days;
            // Moves the copy's start back 70 days and records 70 days elapsed, past the 60-day
            // limit.
            Site.Lite($"{top}/.run/8091/site/App_Data/ffsys.mdb", $"update ff_listxm set dfvalue='{today - 70},70' where purview='000'");
            var late = new Site("http://127.0.0.1:8091/");
            late.Login("admin", "admin", 1);
            // The second login makes sure the trial check runs with the changed value in place.
            late.Login("admin", "admin", 1);
            Assert.Contains("mainiframe", late.Get("index.aspx"));
            // An expired trial still shows the frame but renders no grid.
            Assert.DoesNotContain("id=\"GridView1\"", late.Get("admin/admin_main.aspx?mlbm=202"));
        }
        finally { Site.Shell("bash", $"{top}/run/stop 8091"); }
    }

    [Fact]
    public void RegistrationRefusesAWrongCode()
    {
        var site = new Site();
        site.Login("admin", "admin", 1);
        string page = site.Get("admin/admin_register.aspx");
        // The page shows a 32-digit hex machine code.
        Assert.Matches("机器码：[0-9A-F]{32}", page);
        string answer = site.PostBack("admin/admin_register.aspx", new() { ["reg_word0"] = "ABCDE", ["reg_word1"] = "FGHIJ", ["reg_word2"] = "KLMNO", ["reg_word3"] = "PQRST", ["reg_word4"] = "UVWXY", ["btn_reg"] = "注　册" }, page);
        Assert.Contains("注册码错误！", answer);
        // A refused code must leave the registration word empty.
        Assert.Equal("", Site.SysSql("select ifnull(tword,'') from ff_listxm where purview='000'"));
    }
}
