/*
 * Runs the timer executable end to end in a throwaway folder. It copies the exe and its config
 * there and builds the databases through Site.Lite, then starts a virtual X display and runs the
 * program under Mono on it. The test then polls the database and backup folder until the daily
 * backup and the exam start and end appear. Cleanup in finally must run in order: kill Mono, then
 * Xvfb, then delete the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// The timer program (Form1, App_Data/xlzdtimer.exe) as the README starts it: Mono with MONO_IOMAP=all under Xvfb,
// beside an Access ffzxdata.mdb. It backs up every .mdb of its folder and starts and ends the exam of a cs_timer row.
public class TimerProgramTests
{
    [Fact]
    public void BacksUpAndStartsAndEndsTheExam()
    {
        string exe = Path.Combine(Site.Top(), "site", "App_Data", "xlzdtimer.exe");
        // A fresh GUID-named folder keeps parallel or repeated runs from sharing databases or
        // backups.
        string dir = Path.Combine(Path.GetTempPath(), "xlzdtimer_" + Guid.NewGuid().ToString("N"));
        string app = Path.Combine(dir, "App_Data"), bak = Path.Combine(dir, "ff_bak"), db = Path.Combine(app, "ffzxdata.mdb");
        Directory.CreateDirectory(app);
        Directory.CreateDirectory(bak);
        File.Copy(exe, Path.Combine(app, "xlzdtimer.exe"));
        File.Copy(exe + ".config", Path.Combine(app, "xlzdtimer.exe.config"));
        DateTime st = DateTime.Now.AddSeconds(12);   // the program needs a few seconds to start
        // copydate is far in the past, so a backup is due today. Row 0101 is enabled at st, 0102
        // has yn=0, and 0103 lies thirty days ahead; only 0101 should change.
        Site.Lite(db, "create table cs_system(id integer primary key autoincrement, xh int, bm varchar(50), bh int, copypath varchar(255), copydate varchar(20));"
              + "insert into cs_system(copypath,copydate) values('" + bak + "','2000-01-01');"
              + "create table cs_timer(id integer primary key autoincrement, xh int, bm varchar(50), bh int, xmbm varchar(50), stdate smalldatetime, period int, timerty int, yn bit);"
              + "insert into cs_timer(xmbm,stdate,period,timerty,yn) values('0103','" + st.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss") + "',1,1,1),"   // 30 days on: past the longest timer
              + "('0101','" + st.ToString("yyyy-MM-dd HH:mm:ss") + "',1,1,1),('0102','" + st.ToString("yyyy-MM-dd HH:mm:ss") + "',1,1,0);"
              + "create table cs_cs(id integer primary key autoincrement, xh int, bm varchar(50), bh int, csname varchar(50), csjd int, bdate smalldatetime, edate smalldatetime);"
              + "insert into cs_cs(bm,csname,csjd) values('0101','考试一',1),('0102','考试二',1),('0103','考试三',1);");
        // A second .mdb proves the backup covers every database in the folder, not only ffzxdata.
        Site.Lite(Path.Combine(app, "other.mdb"), "create table t(a int); insert into t values(1);");
        // An existing day01 file with plain text lets the asserts check rotation: it must move to
        // day02 while day01 becomes the fresh copy.
        File.WriteAllText(Path.Combine(bak, "other(day01).mdb"), "yesterday");

        // Picks the first display number from 90 whose X lock file is absent.
        int n = 90;
        while (File.Exists("/tmp/.X" + n + "-lock")) n++;
        Process xvfb = Start("Xvfb", ":" + n + " -nolisten tcp", dir, null), mono = null;
        try
        {
            // Mono is started only once the display's socket exists, so the form can open.
            Until(10, () => File.Exists("/tmp/.X11-unix/X" + n));
            mono = Start("mono", "xlzdtimer.exe", app, ":" + n);

            // the day's rotating backups of every .mdb in its folder, and the day recorded
            Assert.True(Until(30, () => Site.Lite(db, "select copydate from cs_system") == DateTime.Now.ToString("yyyy-MM-dd")));
            Assert.True(File.Exists(Path.Combine(bak, "ffzxdata(day01).mdb")));
            Assert.Equal("1", Site.Lite(Path.Combine(bak, "other(day01).mdb"), "select a from t"));
            Assert.Equal("yesterday", File.ReadAllText(Path.Combine(bak, "other(day02).mdb")));

            // the allowed row starts its exam at stdate and ends it one minute (period) later; the other is left alone
            Assert.True(Until(60, () => Site.Lite(db, "select csjd from cs_cs where bm='0101'") == "2"));
            string[] b = Site.Lite(db, "select bdate,edate from cs_cs where bm='0101'").Split('|');
            // One second of slack allows for rounding of the stored time. An empty edate means the
            // exam is still running.
            Assert.True(DateTime.Parse(b[0]) >= st.AddSeconds(-1) && b[1] == "");
            Assert.True(Until(120, () => Site.Lite(db, "select csjd from cs_cs where bm='0101'") == "3"));
            string[] e = Site.Lite(db, "select bdate,edate from cs_cs where bm='0101'").Split('|');
            // With st at 10:00:12, bdate must fall before 10:00:42 and edate at or after 10:01:11,
            // one minute of period later.
            Assert.True(DateTime.Parse(e[0]) < st.AddSeconds(30) && DateTime.Parse(e[1]) >= st.AddSeconds(59));
            // The expected string joins columns with '|' and rows with a newline; both untouched
            // rows keep csjd 1 and empty dates.
            Assert.Equal("1||\n1||", Site.Lite(db, "select csjd,bdate,edate from cs_cs where bm in ('0102','0103') order by bm"));
        }
        finally
        {
            // mono stays null if the display never came up, so only a started process is killed.
            if (mono != null) { mono.Kill(); mono.WaitForExit(); }
            xvfb.Kill();
            xvfb.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    static Process Start(string file, string args, string cwd, string display)
    {
        var psi = new ProcessStartInfo(file, args) { WorkingDirectory = cwd, UseShellExecute = false };
        // Only the Mono launch passes a display; it also gets MONO_IOMAP=all.
        if (display != null) { psi.Environment["DISPLAY"] = display; psi.Environment["MONO_IOMAP"] = "all"; }
        return Process.Start(psi);
    }

    static bool Until(int seconds, Func<bool> done)
    {
        // Checks once a second until the deadline; the final check after the loop still counts a
        // condition met right at timeout.
        for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(1000))
            if (done()) return true;
        return done();
    }
}
