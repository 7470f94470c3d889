/*
 * Runs the administrator's maintenance commands through admin_left and checks what they did,
 * reading MariaDB through Site.Sql and the .mdb files through Site.Lite, which calls sqlite3. Ajax
 * logs in again for every command, Contype reads from Web.config which database the site is on,
 * and WaitFor polls a reader for the timer tests. The static constructor copies the App_Data
 * Access file to Made before any test runs. Every test that switches database or overwrites that
 * file calls BackToMySql and copies Made back in its finally block, so the next test starts on
 * MySQL with the same Access file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The administrator's maintenance commands (admin_left Ajaxsend), the Access mode (contype=1) and the site's timers.
// Each test leaves the site on MySQL (contype=2) with ffzxdata's data as it found it (or re-initialized).
public class MaintenanceTests
{
    static readonly string AppData = Site.Run + "/site/App_Data/";
    static readonly string Mdb = AppData + "ffzxdata.mdb";
    /// <summary>
    /// The folder ff_datacopy writes its ffbak(day01).mdb and ffbak(day02).mdb into.
    /// </summary>
    static readonly string Bak = Site.Run + "/ff_bak/";
    static readonly string Made = Site.Run + "/ffzxdata.mdb";   // the Access file run/start made, put back after each test that changes it

    /// <summary>
    /// Runs once, before the class is first used, so Made holds the Access file as it was before
    /// any test here changed it; passing true overwrites a Made left by an earlier run.
    /// </summary>
    static MaintenanceTests() => File.Copy(Mdb, Made, true);

    // as the administrator: each call logs in, since a switch of database restarts the application and ends the session
    static string Ajax(string cmd)
    {
        var admin = new Site();
        admin.Login("admin", "admin", 1);
        // The body is the command's plain answer: 已完成 when it ran, or a top:… logout redirect when
        // the command switched databases.
        return admin.Get("admin/admin_left.aspx?Ajaxsend=" + cmd);
    }

    /// <summary>
    /// Reads the single digit of the contype key straight from the file on disk. If the key is
    /// missing, the group value is empty and int.Parse throws.
    /// </summary>
    static int Contype() => int.Parse(Regex.Match(File.ReadAllText(Site.Run + "/site/Web.config"), "key=\"contype\" value=\"(\\d)\"").Groups[1].Value);

    // back to MySQL if a test left the site on its Access file
    static void BackToMySql()
    {
        // ff_setcon switches the database in either direction. It is sent only when the site is on
        // 1, so a site already on MySQL is left where it is.
        if (Contype() == 1) Assert.Equal("top:../index.aspx?Sub=Logout", Ajax("ff_setcon"));
        Assert.Equal(2, Contype());
    }

    /// <summary>
    /// Returns an empty string when log.txt does not exist yet, so a test can keep the current
    /// length and later read only what was appended after it.
    /// </summary>
    static string Log() => File.Exists(Site.Run + "/site/log.txt") ? File.ReadAllText(Site.Run + "/site/log.txt") : "";

    /// <summary>
    /// Reads once, then reads again each second until done accepts the value or the deadline
    /// passes. It returns the last value read whether or not done holds. The deadline is counted
    /// from after the first read, and seen gets every value read, including the last one.
    /// </summary>
    static string WaitFor(Func<string> read, Func<string, bool> done, int seconds, List<string> seen = null)
    {
        string s = read();
        for (var end = DateTime.Now.AddSeconds(seconds); !done(s) && DateTime.Now < end; s = read())
        {
            seen?.Add(s);
            Thread.Sleep(1000);
        }
        seen?.Add(s);
        return s;
    }

    [Fact]
    public void DatacopyBacksUpTheDatabaseAndRotatesDay01ToDay02()
    {
        // Saves copypath and copydate joined by '|', with null written as empty text, so the
        // finally block can split them and write both back.
        string keep = Site.Sql("select concat(ifnull(copypath,''),'|',ifnull(copydate,'')) from cs_system where id=1");
        try
        {
            // With no backup folder, the first ff_datacopy writes day01 and has nothing to rotate.
            if (Directory.Exists(Bak)) Directory.Delete(Bak, true);
            // copypath '[默认]' puts the backup in Bak, as the next assertions check. Row B01 marks
            // what the first backup holds.
            Site.Sql("update cs_system set copypath='[默认]'; insert into cs_px (bm,pxname) values ('B01','备份一')");
            Assert.Equal("已完成", Ajax("ff_datacopy"));
            Assert.Equal("B01", Site.Lite(Bak + "ffbak(day01).mdb", "select bm from cs_px where bm like 'B0%'"));
            // The command records today's date as copydate, in yyyy-MM-dd form.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Site.Sql("select copydate from cs_system where id=1"));
            Assert.False(File.Exists(AppData + "ffzxdata_mysql.mdb"));   // the MySqltoOleDb copy is removed once backed up

            // Before writing a new day01, the second backup moves the old one to day02. So day02
            // holds only B01, and the new day01 holds B01 and B02.
            Site.Sql("insert into cs_px (bm,pxname) values ('B02','备份二')");
            Assert.Equal("已完成", Ajax("ff_datacopy"));
            Assert.True(File.Exists(Bak + "ffbak(day02).mdb"));
            Assert.Equal("B01", Site.Lite(Bak + "ffbak(day02).mdb", "select group_concat(bm) from cs_px where bm like 'B0%'"));
            Assert.Equal("B01,B02", Site.Lite(Bak + "ffbak(day01).mdb", "select group_concat(bm) from cs_px where bm like 'B0%'"));

            // the backup is an Access database: restored as App_Data\ffzxdata.mdb, the site reads it through the Jet stand-in
            File.Copy(Bak + "ffbak(day01).mdb", Mdb, true);
            // With the backup in place as the site's Access file, ff_setcon switches to it and
            // ends the session, so a new Site has to log in.
            Assert.Equal("top:../index.aspx?Sub=Logout", Ajax("ff_setcon"));
            var admin = new Site();
            Assert.Contains("mainiframe", admin.Login("admin", "admin", 1));
            // The training page under Access lists B02, a row that only the newer day01 backup
            // holds.
            Assert.Contains("备份二", admin.Get("admin/admin_main.aspx?mlbm=201"));
        }
        finally
        {
            // Returns to MySQL first, then puts back the Access file the static constructor saved.
            BackToMySql();
            File.Copy(Made, Mdb, true);
            // Writes the saved values back as text, so a copypath or copydate that was null comes
            // back as an empty string.
            Site.Sql($"delete from cs_px where bm like 'B0%'; update cs_system set copypath='{keep.Split('|')[0]}',copydate='{keep.Split('|')[1]}' where id=1");
        }
    }

    [Fact]
    public void ToOleDbCopiesEveryTableWithItsRowsAndTypes()
    {
        // ff_toOleDb writes this file. Deleting it first means the file checked below is the one
        // this command made.
        string mdb = AppData + "ffzxdata_mysql.mdb";
        File.Delete(mdb);
        // A sheet row with a datetime, a fractional score and an answer string, to see each kind
        // come through the copy unchanged.
        Site.Sql("insert into cs_dj (usersfh,csbm,whrdate,成绩,答卷) values ('o1','O01001','2026-01-02 08:30:00',87.5,'@/B1;2')");
        try
        {
            Assert.Equal("已完成", Ajax("ff_toOleDb"));
            // mariadb -N -B prints one table name per line. The sqlite query lists the copy's
            // tables by name and skips sqlite's own, and the arrays are compared in order.
            var tables = Site.Sql("show tables").Split('\n');
            Assert.Equal(tables, Site.Lite(mdb, "select name from sqlite_master where type='table' and name not like 'sqlite%' order by name").Split('\n'));
            foreach (var t in tables)
                Assert.Equal(Site.Sql($"select count(*) from {t}"), Site.Lite(mdb, $"select count(*) from {t}"));
            // sqlite3 separates columns with '|' and mariadb -B with a tab, so the Replace lines
            // the two outputs up.
            Assert.Equal(Site.Sql("select usersfh,userpass from cs_admin order by id"), Site.Lite(mdb, "select usersfh,userpass from cs_admin order by id").Replace('|', '\t'));
            Assert.Equal("2026-01-02 08:30:00|87.5|@/B1;2", Site.Lite(mdb, "select whrdate,成绩,答卷 from cs_dj where usersfh='o1'"));
            Assert.Equal("integer int smalldatetime longtext bit image float", Site.Lite(mdb, "select group_concat(lower(type),' ') from (select type from pragma_table_info('cs_cs') where name in ('id','xh','bdate') " +
                "union all select type from pragma_table_info('cs_tk') where name in ('审核','题干','picture') union all select type from pragma_table_info('cs_dj') where name='成绩')"));
        }
        finally
        {
            Site.Sql("delete from cs_dj where usersfh='o1'");
            File.Delete(mdb);
        }
    }

    [Fact]
    public void RoundTripMySqlAccessMySqlKeepsRecordsAndColumnTypes()
    {
        // Every column of the ffzxdata schema with its type and length. Comparing this list before
        // and after checks that the way back to MySQL recreated the same column definitions.
        const string colsql = "select table_name,column_name,data_type,ifnull(character_maximum_length,0) from information_schema.columns where table_schema='ffzxdata' order by table_name,ordinal_position";
        try
        {
            // A question with a binary picture and a sheet with a datetime and a decimal score.
            // The picture is compared as hex, so any changed byte shows.
            Site.Sql("insert into cs_tk (tx,题干,审核,难度,答案,picture,stbm) values (1,'往返题',1,3,'1',unhex('89504E470D0A1A0AFF00'),'R01'); insert into cs_dj (usersfh,csbm,whrdate,成绩) values ('r1','R01001','2026-01-02 08:30:00',87.5)");
            string cols = Site.Sql(colsql);
            const string rows = "select 题干,审核,难度,hex(picture) from cs_tk where stbm='R01' union all select usersfh,whrdate,成绩,csbm from cs_dj where usersfh='r1'";
            const string adminrows = "select id,usersf,usersfh,username,userpass,purview from cs_admin order by id";
            string before = Site.Sql(rows), admins = Site.Sql(adminrows);

            // Copies MySQL out to an .mdb, puts that file in place as the site's Access database,
            // and then switches to it.
            Assert.Equal("已完成", Ajax("ff_toOleDb"));
            File.Copy(AppData + "ffzxdata_mysql.mdb", Mdb, true);
            Assert.Equal("top:../index.aspx?Sub=Logout", Ajax("ff_setcon"));
            Assert.Equal(1, Contype());
            Assert.Equal("top:../index.aspx?Sub=Logout", Ajax("ff_toMySql"));   // from the Access mode: copied to MySQL and switched back
            Assert.Equal(2, Contype());

            // Questions, sheets, admin accounts and column definitions must all equal what MySQL
            // held before the copy out.
            Assert.Equal(before, Site.Sql(rows));
            Assert.Equal(admins, Site.Sql(adminrows));
            Assert.Equal(cols, Site.Sql(colsql));
            // A fresh admin login after the switch back checks that the copied accounts still
            // work.
            Assert.Contains("mainiframe", new Site().Login("admin", "admin", 1));
        }
        finally
        {
            BackToMySql();
            File.Copy(Made, Mdb, true);
            File.Delete(AppData + "ffzxdata_mysql.mdb");
            Site.Sql("delete from cs_tk where stbm='R01'; delete from cs_dj where usersfh='r1'");
        }
    }

    [Fact]
    public void SetconSwitchesToTheAccessFileWhereLoginTablesExamAndTimersRun()
    {
        // The log as it is now; only text written after this length is searched for the timer
        // error.
        string log = Log();
        try
        {
            Assert.Equal("top:../index.aspx?Sub=Logout", Ajax("ff_setcon"));
            Assert.Equal(1, Contype());
            Assert.Equal("admin\nteacher", Site.Lite(Mdb, "select usersfh from cs_admin order by id"));   // made by run/start through ADOX and the Jet stand-in
            // A start time one minute in the past makes both timer rows due at the next tick.
            string stdate = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
            // Writes straight into the Access file: training A01, exam A01001 in progress (csjd 2)
            // with paper A01S1 and two questions, exam A01002 still waiting (csjd 1), student sa1
            // enrolled in A01 with an MD5 password, and two armed timers.
            Site.Lite(Mdb, "insert into cs_px (bm,pxname) values ('A01','Access培训'); insert into cs_cs (bm,csname,csjd,csjbm,dsty) values ('A01001','Access考试',2,'A01S1',0),('A01002','定时考试',1,null,0);" +
                "insert into cs_sj (bm,sjname,source,stbm,copyyn) values ('A01S1','试卷',0,'A01',0); insert into cs_tk (tx,题号,题干,选项,答案,审核,stbm) values (1,1,'一','甲/&乙','1',1,'A01'),(1,2,'二','甲/&乙','2',1,'A01');" +
                $"insert into cs_xy (usersfh,username,csbm,xyfz,xyxh) values ('sa1','学员A','A01',0,1); insert into cs_student (usersf,usersfh,username,userpass) values (3,'sa1','学员A','{LoginTests.Md5("pw")}');" +
                $"insert into cs_timer (xmbm,stdate,timerty) values ('A01002','{stdate}',1),('A01''x','{stdate}',1)");   // the second cannot run its update

            var admin = new Site();
            Assert.Contains("mainiframe", admin.Login("admin", "admin", 1));
            // Under Access, the admin menu offers ff_toMySql.
            Assert.Contains("ff_toMySql", admin.Get("admin/admin_left.aspx?adminty=1"));
            // 新增 opens the empty detail form. Posting that page back with a code and name adds the
            // row to the Access file only, as the next two lines check.
            string page = admin.PostBack("admin/admin_main.aspx?mlbm=201", new() { ["btn_new"] = "新增" });
            admin.PostBack("admin/admin_main.aspx?mlbm=201", new() { ["btn_add"] = "添加", ["DetailsView1$ctl01"] = "A02", ["DetailsView1$ctl02"] = "新增培训" }, page);
            Assert.Equal("新增培训", Site.Lite(Mdb, "select pxname from cs_px where bm='A02'"));
            Assert.Equal("", Site.Sql("select pxname from cs_px where bm='A02'"));
            Assert.Equal("已完成", Ajax("ff_datacopy"));   // under Access the backup is the file itself
            Assert.Equal("新增培训", Site.Lite(Bak + "ffbak(day01).mdb", "select pxname from cs_px where bm='A02'"));

            var stu = new Site();
            Assert.Contains("student/stu_djlist_index.aspx", stu.Login("sa1", "pw", 3));
            Assert.Contains("Access考试", stu.Get("student/stu_djlist_main.aspx?dttype=0"));
            // Query string for the exam pages, with {0} taking the sheet id: 0 for the index page,
            // then the id of the sheet read from the Access file.
            string q = "?xyid=" + Site.Lite(Mdb, "select id from cs_xy where usersfh='sa1'") + "&djid={0}&csbm=A01001&pxbm=&xyfz=0&xyxh=1&dttype=0&djkty=0";
            stu.Get("student/stu_dj_index.aspx" + string.Format(q, 0));
            string url = "student/stu_dj_main.aspx" + string.Format(q, Site.Lite(Mdb, "select id from cs_dj where usersfh='sa1'"));
            string exam = stu.Get(url);
            Assert.Contains("name=\"stjg\" id=\"stjg\" value=\"2/1_2\"", exam);
            Assert.Equal("2", stu.PostBack(url, new() { ["st0"] = "1", ["st1"] = "1", ["Ajaxsend"] = "4" }, exam));   // one of two right, 2 points each
            // The score and answer string are written to the Access file, not to MySQL.
            Assert.Equal("2.0|@/B1;1", Site.Lite(Mdb, "select 成绩,答卷 from cs_dj where usersfh='sa1'"));

            // the timers follow the switch: the armed row in the Access file starts its exam; the failing one is written to log.txt
            Assert.Equal("2|3", WaitFor(() => Site.Lite(Mdb, "select c.csjd,t.timerty from cs_cs c,cs_timer t where c.bm=t.xmbm"), s => s == "2|3", 35));
            // Searches only the part of log.txt written during this test.
            Assert.Contains("Error01", WaitFor(Log, s => s.Substring(log.Length).Contains("Error01"), 5).Substring(log.Length));
        }
        finally
        {
            BackToMySql();
            File.Copy(Made, Mdb, true);
        }
        // Runs after the finally block, when the site is back on MySQL, to check that the admin
        // can still log in.
        Assert.Contains("mainiframe", new Site().Login("admin", "admin", 1));
    }

    [Fact]
    public void McjclearRecreatesTheMockSheetsEmptyFromCsDj()
    {
        const string cols = "select column_name from information_schema.columns where table_schema='ffzxdata' and table_name='{0}' order by ordinal_position";
        // Copies ff_mj into ff_mj_keep before adding a row, so the finally block can refill the
        // table after the command empties it.
        Site.Sql("drop table if exists ff_mj_keep; create table ff_mj_keep select * from ff_mj; insert into ff_mj (usersfh,csbm) values ('m1','M01001')");
        try
        {
            Assert.Equal("已完成", Ajax("ff_mcjclear"));
            Assert.Equal("0", Site.Sql("select count(*) from ff_mj"));
            // The recreated ff_mj has the same columns, in the same order, as cs_dj.
            Assert.Equal(Site.Sql(string.Format(cols, "cs_dj")), Site.Sql(string.Format(cols, "ff_mj")));
            // The table is empty, so the first insert gets id 1.
            Assert.Equal("1", Site.Sql("insert into ff_mj (usersfh) values ('m2'); select id from ff_mj"));   // id is the key again
        }
        finally
        {
            // Refills ff_mj from the copy and drops the copy. insert … select * needs the
            // recreated columns to line up with the saved ones.
            Site.Sql("delete from ff_mj; insert into ff_mj select * from ff_mj_keep; drop table ff_mj_keep");
        }
    }

    [Fact]
    public void SetupRenumbersIdsAndXhAndRelinksTheSheets()
    {
        try
        {
            // Trainings with ids 50 and 70 but xh 9 and 3, an enrolment with id 90, and sheet 80
            // pointing to it through xyid.
            Site.Sql("insert into cs_px (id,xh,bm,pxname) values (50,9,'S01','甲'),(70,3,'S02','乙'); insert into cs_cs (bm,csname) values ('S01001','整理考试');" +
                     "insert into cs_xy (id,usersfh,csbm,xyfz,xyxh) values (90,'su','S01',1,4); insert into cs_dj (id,usersfh,csbm,xyid) values (80,'su','S01001',90)");
            // ff_setupxh sets xh to each row's id (50 to 50, 70 to 70) without touching the ids.
            Assert.Equal("已完成", Ajax("ff_setupxh"));
            Assert.Equal("50\t50\n70\t70", Site.Sql("select id,xh from cs_px where bm like 'S0%' order by id"));

            Assert.Equal("已完成", Ajax("ff_setupid"));
            // count(*)=max(id) is 1 when the ids run without gaps, and sum(id<>xh) is 0 because xh
            // moves with the new ids.
            Assert.Equal("1\t0", Site.Sql("select count(*)=max(id),sum(id<>xh) from cs_px"));   // 1..n in stored order
            Assert.Equal("90", Site.Sql("select xyid from cs_dj where usersfh='su'"));   // ids only: the sheet still names the old enrolment id

            Assert.Equal("已完成", Ajax("ff_setup"));   // ids, xh, then the sheets linked again
            // After ff_setup the sheet's xyid is the enrolment's new id, and its xyfz and xyxh, 1
            // and 4, are copied from that enrolment.
            Assert.Equal(Site.Sql("select id from cs_xy where usersfh='su'") + "\t1\t4", Site.Sql("select xyid,xyfz,xyxh from cs_dj where usersfh='su'"));
            // No sheet has an id that differs from xh or exceeds the number of sheets.
            Assert.Equal("0", Site.Sql("select count(*) from cs_dj where id<>xh or id>(select count(*) from cs_dj)"));
        }
        finally
        {
            Assert.Equal("已完成", Ajax("ff_initialize"));   // the ids of every table were renumbered: start again from initialize
        }
    }

    [Fact]
    public void XyidtodjLinksEachSheetToItsEnrolment()
    {
        try
        {
            // x1 is enrolled in training X01, x2 directly in exam X01001, and x3 nowhere; all
            // three have a sheet for X01001.
            Site.Sql("insert into cs_px (bm,pxname) values ('X01','培训X'); insert into cs_cs (bm,csname) values ('X01001','考试X');" +
                     "insert into cs_xy (usersfh,csbm,xyfz,xyxh) values ('x1','X01',2,5),('x2','X01001',3,6); insert into cs_dj (usersfh,csbm) values ('x1','X01001'),('x2','X01001'),('x3','X01001')");
            Assert.Equal("已完成", Ajax("ff_xyidtodj"));
            // The sheets of x1 and x2 take their enrolment's id, xyfz and xyxh whether the
            // enrolment names the training or the exam. x3's fields stay null, shown as '-'.
            Assert.Equal(Site.Sql("select concat(usersfh,' ',id,' ',xyfz,' ',xyxh) from cs_xy where usersfh in ('x1','x2') order by usersfh") + "\nx3 - - -",
                Site.Sql("select concat(usersfh,' ',ifnull(xyid,'-'),' ',ifnull(xyfz,'-'),' ',ifnull(xyxh,'-')) from cs_dj where usersfh in ('x1','x2','x3') order by usersfh"));
        }
        finally
        {
            Site.Sql("delete from cs_px where bm='X01'; delete from cs_cs where bm='X01001'; delete from cs_xy where usersfh in ('x1','x2'); delete from cs_dj where usersfh in ('x1','x2','x3')");
        }
    }

    // Global timer 1 (every 30 s): an armed row (timerty 1) whose stdate has come starts its exam, and ends it period minutes after stdate.
    [Fact]
    public void ArmedTimerStartsAndEndsItsExamWithoutAClick()
    {
        try
        {
            // The exam waits (csjd 1) and its timer is armed (timerty 1), due a minute ago with a
            // period of 1 minute, so it should start on one tick and end on a later one.
            Site.Sql("insert into cs_cs (bm,csname,csjd) values ('T01001','定时考试',1); insert into cs_timer (xmbm,stdate,period,timerty) values ('T01001',now() - interval 1 minute,1,1)");
            var seen = new List<string>();
            // Four characters: csjd, timerty, bdate is null, edate is null. '3300' is an ended
            // exam with both dates set and the timer at 3.
            const string state = "select concat(c.csjd,t.timerty,isnull(c.bdate),isnull(c.edate)) from cs_cs c,cs_timer t where c.bm=t.xmbm and c.bm='T01001'";
            // 75 seconds leave room for more than two 30-second ticks.
            Assert.Equal("3300", WaitFor(() => Site.Sql(state), s => s == "3300", 75, seen));
            Assert.Contains("2201", seen);   // started (bdate set, csjd 2) a tick before it ended
            Assert.Equal("1", Site.Sql("select edate>=bdate from cs_cs where bm='T01001'"));
        }
        finally
        {
            Site.Sql("delete from cs_cs where bm='T01001'; delete from cs_timer where xmbm='T01001'");
        }
    }
}
