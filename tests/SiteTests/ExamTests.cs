/*
 * Drives the student pages end to end through Site sessions and checks both the returned HTML and
 * the rows left in the database. The tests seed and read those rows through Site.Sql, whose result
 * columns come back tab-separated. Each test calls AddExam with its own exam, paper and student
 * codes, then Student to log in, then Enter and Send to open and post the answer sheet. Enter only
 * works on a Site made by Student, because it finds the user in the shared users map. Every
 * AddExam rewrites the scheme 96 question types.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// The student's exam: list, enter, take, save, hand in and score, review, mock exam, practice, structures.
public class ExamTests
{
    // An exam <cs> in progress (csjd 2) with paper <sj> of one question per type 1-5 in the scheme 96
    // (points 3,4,5,6,7: the paper's pffabm and pfbzm), and the students entered for it (cs_xy, group 0).
    public static void AddExam(string cs, string sj, params string[] students)
    {
        // Clears every row tied to these codes first, including practice sets and structures
        // matched by code prefix, so a rerun starts clean. The keys are: single 2, multiple 1,3,
        // true/false 1, two fill-in blanks 北京,华盛顿 with the alternative after ^, and essay 好. Full
        // marks are therefore 3+4+5+6+7 = 25.
        Site.Sql($"delete from cs_cs where bm='{cs}'; delete from cs_sj where bm='{sj}'; delete from cs_st where stbm='{sj}'; delete from cs_dj where csbm='{cs}'; delete from ff_mj where csbm='{cs}'; delete from cs_xy where csbm='{cs}'; delete from cs_lx where bm like '{cs}%'; delete from cs_stjg where bm like '{cs}%';" +
            "delete from cs_tx where pffabm='96'; insert into cs_tx (bh,txname,pfbz,pffabm,lbm) values (1,'单选题',3,'96','96'),(2,'多选题',4,'96','96'),(3,'判断题',5,'96','96'),(4,'填空题',6,'96','96'),(5,'问答题',7,'96','96');" +
            $"insert into cs_sj (bm,sjname,source,copyyn,pffabm,pfbzm) values ('{sj}','卷{sj}',1,0,'96','96');" +
            $"insert into cs_cs (bm,csname,csjbm,mcjbm,csjd,dsty,cslong,csdqz) values ('{cs}','考试{cs}','{sj}','{sj}',2,0,60,0);" +
            $"insert into cs_st (stbm,tx,题号,题干,选项,答案,审核) values ('{sj}',1,1,'单选{sj}：1+1=？','1/&2/&3','2',1),('{sj}',2,1,'多选{sj}：奇数？','1/&2/&3','1,3',1)," +
            $"('{sj}',3,1,'判断{sj}：地球是圆的','','1',1),('{sj}',4,1,'填空{sj}：中国首都（），美国首都（）','','北京,华盛顿^北京,华府',1),('{sj}',5,1,'问答{sj}：考试','','好',1)");
        for (int i = 0; i < students.Length; i++)
        {
            // Each student is re-created with password pw, loses any online rows and gets seat
            // number xyxh i+1 in group 0.
            LoginTests.AddStudent(students[i], "pw");
            Site.Sql($"delete from cs_online where usersfh='{students[i]}'; delete from cs_xy where usersfh='{students[i]}'; insert into cs_xy (usersfh,username,csbm,xyfz,xyxh) values ('{students[i]}','学员{students[i]}','{cs}',0,{i + 1})");
        }
    }

    /// <summary>
    /// Maps each logged-in Site to its user code; Enter on a Site not made by Student throws
    /// KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<Site, string> users = new();

    public static Site Student(string usersfh)
    {
        var s = new Site();
        // Role 3 must land on the student frame, which is the page index.aspx picks for that role.
        Assert.Contains("stu_djlist_index.aspx", s.Login(usersfh, "pw", 3));
        users[s] = usersfh;
        return s;
    }

    // What the list's 进入 button opens: stu_dj_index, then the answer sheet in its frame (null when refused: then url is stu_msg).
    public static string Enter(Site s, string cs, out string url, int dttype = 0, int djid = 0, string extra = "")
    {
        // [0] is the entry id and [1] the seat number; both go into the URL that the list button
        // would build.
        var xy = Site.Sql($"select id,xyxh from cs_xy where csbm='{cs}' and usersfh='{users[s]}'").Split('\t');
        var r = s.GetResponse($"student/stu_dj_index.aspx?xyid={xy[0]}&djid={djid}&csbm={cs}&pxbm=&xyfz=0&xyxh={xy[1]}&dttype={dttype}&djkty=0{extra}");
        // This is the final URI after redirects, so a refused entry shows the stu_msg address
        // here.
        url = r.RequestMessage.RequestUri.PathAndQuery;
        var m = Regex.Match(r.Content.ReadAsStringAsync().Result, "src=\"(stu_dj_main.aspx[^\"]*)\"");
        // The iframe src is HTML-encoded, with &amp; between parameters, so it is decoded before
        // being used as a URL.
        return m.Success ? "student/" + WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    // Answers for st0..st4 (single, multiple, true/false, fill-in, essay) posted back with Ajaxsend=ty.
    public static string Send(Site s, string sheet, string page, int ty, params string[] answers)
    {
        // As the tests use it, 1 saves, 2 returns the answered and empty counts, and 4 hands in
        // and returns the score.
        var f = new Dictionary<string, string> { ["Ajaxsend"] = ty.ToString() };
        for (int i = 0; i < answers.Length; i++) f["st" + i] = answers[i];
        return s.PostBack(sheet, f, page);
    }

    [Fact]
    public void StudentTakesAnExamFromTheListToTheScoreAndReviewsIt()
    {
        AddExam("96201", "96P1", "t6a1");
        var s = Student("t6a1");
        string list = s.Get("student/stu_djlist_main.aspx?dttype=0");
        Assert.Contains("考试96201", list);
        Assert.DoesNotContain("disabled", list);
        // GridView1$ctl02 is the first data row, which is the only exam listed for this student.
        string index = s.PostBack("student/stu_djlist_main.aspx?dttype=0", new() { ["GridView1$ctl02$Button1"] = "进入" }, list);
        string djid = Site.Sql("select id from cs_dj where usersfh='t6a1' and csbm='96201'");
        // Entering records the client address on the sheet, and the tests run against a local
        // server.
        Assert.Equal("127.0.0.1", Site.Sql($"select 答卷ip from cs_dj where id={djid}"));
        string sheet = "student/" + WebUtility.HtmlDecode(Regex.Match(index, "src=\"(stu_dj_main.aspx[^\"]*)\"").Groups[1].Value);
        string page = s.Get(sheet);
        foreach (var field in new[] { "type='radio' name='st0'", "type='checkbox' name='st1'", "type='radio' name='st2' value=0", "name='st4'rows='8'", "showtx(5,5)", "showtx(5,0)" })
            Assert.Contains(field, page);
        // The two （） in the fill-in stem give two text boxes.
        Assert.Equal(2, Regex.Matches(page, "type='text' style='width:100%;' name='st3'").Count);

        Assert.Equal("已保存", Send(s, sheet, page, 1, "2", "", "1"));
        // Each of the five answers is stored behind @/B: 2, empty, 1, empty, empty gives
        // @/B2@/B@/B1@/B@/B.
        Assert.Equal("@/B2@/B@/B1@/B@/B", Site.Sql($"select 答卷 from cs_dj where id={djid}"));
        Assert.Contains("共作 2 题，空 3 题", Send(s, sheet, page, 2, "2", "", "1"));
        // single right 3, multiple half 0, true/false right 5, fill-in by its alternative 6, essay wrong 0
        Assert.Equal("14", Send(s, sheet, page, 4, "2", "1", "1", "北京,华府", "不好"));
        // The columns are the score, the hand-in address, jjdate set (1) and the per-question
        // marks.
        Assert.Equal("14\t127.0.0.1\t1\t@/B计算机]3@/B计算机]@/B计算机]5@/B计算机]@/B计算机]",
            Site.Sql($"select 成绩,交卷ip,jjdate is not null,判卷 from cs_dj where id={djid}"));

        // Re-entering a handed-in sheet is refused and sent to stu_msg, which shows the score.
        Enter(s, "96201", out string again, djid: int.Parse(djid));
        Assert.Contains("stu_msg.aspx", again);
        Assert.Contains("成绩：14", s.Get(again.TrimStart('/')));
        Assert.Matches("考试96201</td><td[^>]*>14</td>", s.Get("student/stu_djlist_main.aspx?dttype=2"));
        string review = s.Get($"student/stu_dj_main.aspx?djid={djid}&dttype=2");
        Assert.Contains("答案:\u3000B\u3000\u3000得分:\u30003", review);
        Assert.Contains("答案:\u3000A,C\u3000\u3000得分:\u3000\u3000", review);
        Assert.Contains("value='华府'", review);
    }

    [Fact]
    public void MockExamAndPracticeLeaveTheExamSheetsAlone()
    {
        AddExam("96202", "96P2", "t6a2");
        // csjd=1 lists the exam as a mock exam (dttype 1), and the practice set takes the same
        // paper as its question source.
        Site.Sql("update cs_cs set csjd=1 where bm='96202'; insert into cs_lx (bm,lxname,lxjbm) values ('96202001','练习96202','96P2')");
        var s = Student("t6a2");
        Assert.Contains("考试96202", s.Get("student/stu_djlist_main.aspx?dttype=1"));
        string sheet = Enter(s, "96202", out _, dttype: 1);
        Assert.Equal("14", Send(s, sheet, s.Get(sheet), 4, "2", "1", "1", "北京,华府", "不好"));
        // A mock result goes to ff_mj with dttype 1, not to cs_dj.
        Assert.Equal("14", Site.Sql("select 成绩 from ff_mj where usersfh='t6a2' and csbm='96202' and dttype=1"));

        Assert.Contains("练习96202", s.Get("student/stu_djlist_main.aspx?dttype=3"));
        // Practice is opened directly, with xyid and djid 0 and the practice code as csbm.
        const string lx = "student/stu_dj_main.aspx?xyid=0&djid=0&csbm=96202001&xyfz=0&xyxh=1&dttype=3";
        string practice = s.Get(lx);
        Assert.Contains("单选96P2", practice);
        Assert.Contains("答案:\u3000北京,华盛顿^北京,华府", practice);
        Assert.Equal("14", Send(s, lx, practice, 4, "2", "1", "1", "北京,华府", "不好"));   // scored, kept nowhere
        // Neither the mock exam nor the practice left an exam sheet.
        Assert.Equal("0", Site.Sql("select count(*) from cs_dj where usersfh='t6a2'"));
        Site.Sql("update cs_sj set source=0 where bm='96P2'");   // the bank (cs_tk) by the exam's code
        Assert.Contains("练习96202", s.Get(lx));
    }

    [Fact]
    public void EntryRefusesLateComersAnotherPcAndAHandedInSheet()
    {
        AddExam("96203", "96P3", "t6a3");
        // Timer type 2 allows 10 minutes for entry, and the exam started 30 minutes ago; 30 > 10,
        // so entry is refused.
        Site.Sql("update cs_cs set dsty=2,cslong_in=10,bdate=now()-interval 30 minute where bm='96203'");
        var s = Student("t6a3");
        Assert.Null(Enter(s, "96203", out string late));
        Assert.Contains("cslongj=10", late);
        Assert.Contains("已超过开考后允许入场的时间（10分钟）", s.Get(late.TrimStart('/')));
        // The refused entry still left a sheet row, and the later steps reopen it by this id.
        string djid = Site.Sql("select id from cs_dj where usersfh='t6a3'");

        Site.Sql("update cs_cs set dsty=0 where bm='96203'");   // no timer: no entry limit
        Assert.NotNull(Enter(s, "96203", out _, djid: int.Parse(djid)));
        // This sets the entry limit back to 60 minutes and clears the sheet's address so this
        // session can claim it.
        Site.Sql($"update cs_cs set dsty=2,cslong_in=60 where bm='96203'; update cs_dj set 答卷ip=null where id={djid}");
        string sheet = Enter(s, "96203", out _, djid: int.Parse(djid));
        // 3600 is 60 minutes in seconds. With 30 minutes gone, the next value is near 1800, and
        // the pattern takes 1700 to 1899 to allow for the clock's slack.
        Assert.Matches("djinit\\(0, \\d+, \\d+, 2, 3600, 1[78]\\d\\d, 0\\)", s.Get(sheet));

        // A sheet held by another address refuses this session.
        Site.Sql($"update cs_dj set 答卷ip='10.0.0.5' where id={djid}");
        Assert.Null(Enter(s, "96203", out string other, djid: int.Parse(djid)));
        Assert.Contains("该答卷已在另一台计算机上打开", s.Get(other.TrimStart('/')));

        Site.Sql($"update cs_dj set 答卷ip=null,成绩=7,jjdate=now(),答卷='x' where id={djid}");
        // clearid resets the score, hand-in time and answers, and the entry claims the sheet for
        // this address again.
        Assert.NotNull(Enter(s, "96203", out _, extra: $"&clearid={djid}"));
        Assert.Equal("NULL\tNULL\tNULL\t127.0.0.1", Site.Sql($"select 成绩,jjdate,答卷,答卷ip from cs_dj where id={djid}"));
    }

    [Fact]
    public void TheExamsIpRangeAdmitsOnlyAddressesInsideIt()
    {
        AddExam("96204", "96P4", "t6a4");
        var s = Student("t6a4");
        foreach (var (csip, admitted) in new[] { ("", true), ("127.0.0.1-127.0.0.1", true), ("127.0.0.0-127.0.0.255", true), ("126.255.255.255-127.0.1.0", true),
            ("127.0.0.2-127.0.0.9", false), ("126.0.0.0-127.0.0.0", false), ("10.0.0.1-10.0.0.9", false), ("127.0.1.0-128.0.0.0", false), ("kein-bereich", true) })
        {
            Site.Sql($"update cs_cs set csip='{csip}' where bm='96204'");
            string sheet = Enter(s, "96204", out string url);
            Assert.True(admitted == (sheet != null), csip + " -> " + url);
            if (!admitted) Assert.Contains("本机IP不在考场允许的范围内", s.Get(url.TrimStart('/')));
        }
    }

    [Fact]
    public void ScoringGivesEachTypeItsPointsOnlyForTheKeyOrAnAlternative()
    {
        AddExam("96205", "96P5", "t6a5");
        var s = Student("t6a5");
        string sheet = Enter(s, "96205", out _), page = s.Get(sheet);
        // Traced: 7 is the essay's alone; 5 is the true/false alone, since 3,1 against the key 1,3
        // earns nothing; 9 is the single's 3 plus the fill-in alternative's 6. The last row gives
        // no partial credit for 22, 1, (with its trailing comma), 10 or 好好.
        foreach (var (answers, score) in new[] {
            (new[] { "2", "1,3", "1", "北京,华盛顿", "好" }, 25), (new[] { "1", "1,2,3", "0", "北京,", "好" }, 7), (new[] { "", "", "", ",", "" }, 0),
            (new[] { "3", "3,1", "1", "北京,华", "" }, 5), (new[] { "2", "1", "0", "北京,华府", "" }, 9), (new[] { "22", "1,", "10", ",华府", "好好" }, 0) })
            Assert.Equal(score.ToString(), Send(s, sheet, page, 4, answers));
        // Without a scheme the paper is scored differently: the full key earns 17, not 25.
        Site.Sql("update cs_sj set pffabm=null where bm='96P5'");
        Assert.Equal("17", Send(s, sheet, s.Get(sheet), 4, "2", "1,3", "1", "北京,华盛顿", "好"));
    }

    // A structure exam: the paper's stjg names the rows of cs_stjg (bm like it); the student chooses one (stu_jglist).
    static void AddStructures(string cs, string sj)
    {
        // Questions carry topics a, b and c in tlbm. Each stjg row lists type-count parts,
        // optionally with per-topic quotas in brackets, and yn=0 disables a row. The last
        // true/false question is unreviewed (审核 0).
        Site.Sql($"update cs_sj set stjg='{cs}' where bm='{sj}'; delete from cs_st where stbm='{sj}'; insert into cs_st (stbm,tlbm,tx,题号,题干,选项,答案,审核) values " +
            $"('{sj}','a',1,1,'甲1','x/&y','1',1),('{sj}','a',1,2,'甲2','x/&y','1',1),('{sj}','b',1,3,'乙1','x/&y','1',1),('{sj}','b',1,4,'乙2','x/&y','1',1),('{sj}','c',1,5,'丙1','x/&y','1',1)," +
            $"('{sj}','a',3,1,'判1','','1',1),('{sj}','a',3,2,'判2','','0',1),('{sj}','a',3,3,'未审','','0',0);" +
            $"insert into cs_stjg (bm,bh,stjg,yn) values ('{cs}',0,'1-2,3',1),('{cs}',1,'1-3[a:1|b:1],3-1',1),('{cs}',2,'1-4[a:50%]',1),('{cs}',3,'3',0)");
    }

    [Fact]
    public void TheStudentChoosesAStructureAndTheSheetIsDrawnByIt()
    {
        AddExam("96206", "96P6", "t6a6");
        AddStructures("96206", "96P6");
        var s = Student("t6a6");
        string url = s.GetResponse(Enter(s, "96206", out _)).RequestMessage.RequestUri.PathAndQuery;
        Assert.Contains("stu_jglist.aspx", url);
        string jg = s.Get(url.TrimStart('/'));
        Assert.Contains("1-3[a:1|b:1],3-1", jg);
        // Only the radio button of the yn=0 structure is disabled.
        Assert.Single(Regex.Matches(jg, "disabled=\"disabled\""));
        // This is the radio value of the row numbered 1, which is 1-3[a:1|b:1],3-1.
        string row = Regex.Match(jg, "value=\"(\\d+)\" /></td><td[^>]*>1</td>").Groups[1].Value;
        string sheet = s.PostBack(url.TrimStart('/'), new() { ["RadioVal"] = row, ["btn_ok"] = "确定" }, jg);
        // Three single choices plus one true/false give four distinct answer fields.
        Assert.Equal(4, Regex.Matches(sheet, "name='(st\\d+)'").Select(m => m.Groups[1].Value).Distinct().Count());
        // stb holds the source table, the question count, then /type_count_ids for each type, with
        // the ids joined by ;.
        Assert.Matches("^cs_st@/A4@/A/1_3_\\d+;\\d+;\\d+/3_1_\\d+$", Site.Sql("select stb from cs_dj where usersfh='t6a6'"));
        // an exam without structures goes on to the sheet with the student's entry
        Assert.Contains("xyid=5&djid=0&csbm=96299&pxbm=P&xyfz=1&xyxh=2", s.GetResponse("student/stu_jglist.aspx?xyid=5&djid=0&csbm=96299&pxbm=P&xyfz=1&xyxh=2&dttype=0&djkty=0").RequestMessage.RequestUri.Query);
    }

    // a sheet is its student's: another student, or a visitor, can neither open, answer, clear nor grade it
    [Fact]
    public void OnlyItsStudentOpensAnswersOrClearsASheet()
    {
        AddExam("96210", "96PA", "t6b1", "t6b2");
        var owner = Student("t6b1");
        string sheet = Enter(owner, "96210", out _), djid = Site.Sql("select id from cs_dj where usersfh='t6b1'");
        Assert.Equal("14", Send(owner, sheet, owner.Get(sheet), 4, "2", "1", "1", "北京,华府", "不好"));
        var other = Student("t6b2");
        string own = Enter(other, "96210", out _), page = other.Get(own);
        // Returns the path of the last response after redirects.
        string Opened(Site s, string url) => s.GetResponse(url).RequestMessage.RequestUri.AbsolutePath;
        // Someone else's sheet, opened by another student, by a visitor or in grading mode (dttype
        // 4), sends them to the login page.
        Assert.Equal("/index.aspx", Opened(other, sheet));
        Assert.Equal("/index.aspx", Opened(new Site(), sheet));
        Assert.Equal("/index.aspx", Opened(other, $"student/stu_dj_main.aspx?djid={djid}&dttype=4"));
        // Posts to the other student's own sheet URL with the owner's djid swapped in; the final
        // check shows the owner's sheet unchanged.
        Send(other, own.Replace("djid=" + Site.Sql("select id from cs_dj where usersfh='t6b2'"), "djid=" + djid), page, 4, "1", "", "", "", "");
        Assert.Null(Enter(other, "96210", out string url, djid: int.Parse(djid)));
        // url holds only path and query, so a dummy host makes it parsable.
        Assert.Equal("/index.aspx", new System.Uri("http://x" + url).AbsolutePath);
        Enter(other, "96210", out _, extra: $"&clearid={djid}");
        Assert.Equal("14\t@/B2@/B1@/B1@/B北京,华府@/B不好\t127.0.0.1", Site.Sql($"select 成绩,答卷,答卷ip from cs_dj where id={djid}"));
    }

    [Fact]
    public void StructuresDrawTheirCountsPerTypeAndTopic()
    {
        AddExam("96207", "96P7", "t6a7");
        AddStructures("96207", "96P7");
        var s = Student("t6a7");
        Enter(s, "96207", out _);
        string djid = Site.Sql("select id from cs_dj where usersfh='t6a7'");
        // per structure: the drawn topics (tlbm, sorted) of the single choices and of the true/false questions
        Site.Sql("insert into cs_stjg (bm,bh,stjg,yn) values ('96207',4,'1-9',1)");   // more than the paper holds: all of them
        foreach (var (bh, tx1, tx3) in new[] { (0, "^[abc]{2}$", "^aa$"), (1, "^abc$", "^a$"), (2, "^aa[bc]{2}$", "^$"), (3, "^$", "^aa$"), (4, "^aabbc$", "^$") })
        {
            // Clearing stb makes the next open draw the sheet again by structure bh.
            Site.Sql($"update cs_dj set stb=null where id={djid}");
            s.Get($"student/stu_dj_main.aspx?djid={djid}&dttype=0&stjgbh={bh}");
            string stb = Site.Sql($"select stb from cs_dj where id={djid}");
            // This drops the table and count before the second @/A and the empty piece before the
            // first /, leaving [type, count, ids] for each part.
            var parts = stb.Split("@/A")[2].Split('/').Skip(1).Select(g => g.Split('_')).ToList();
            // Each part's ids are distinct, and there are as many as its count.
            Assert.All(parts, g => Assert.Equal(g[1], g[2].Split(';').Distinct().Count().ToString()));
            Assert.Equal(parts.Sum(g => int.Parse(g[1])).ToString(), stb.Split("@/A")[1]);
            var groups = parts.ToDictionary(g => g[0], g => g[2].Split(';'));
            // The topics of the drawn questions are sorted, joined and matched against the
            // pattern. For bh 2 (1-4[a:50%]), half of 4 from a gives aa plus two of b and c. bh 3
            // draws only the two reviewed true/false questions.
            foreach (var (tx, want) in new[] { ("1", tx1), ("3", tx3) })
                Assert.Matches(want, string.Concat(groups.GetValueOrDefault(tx, new string[0]).Select(id => Site.Sql($"select tlbm from cs_st where id={id}")).OrderBy(t => t)));
        }
    }

    [Fact]
    public void TheSheetShowsTheQuestionsItWasBuiltWithInTheirOrder()
    {
        AddExam("96208", "96P8", "t6a8");
        var s = Student("t6a8");
        string sheet = Enter(s, "96208", out _), djid = Site.Sql("select id from cs_dj where usersfh='t6a8'");
        foreach (int bh in new[] { -1, 2 })   // -1: the paper's questions by type (sjdttostb); 2: a structure, drawn in random order (getstb)
        {
            if (bh >= 0) { AddStructures("96208", "96P8"); Site.Sql($"update cs_dj set stb=null where id={djid}"); }
            string first = s.Get(bh < 0 ? sheet : $"student/stu_dj_main.aspx?djid={djid}&dttype=0&stjgbh={bh}");
            string stb = Site.Sql($"select stb from cs_dj where id={djid}");
            var ids = stb.Split("@/A")[2].Split('/').Skip(1).SelectMany(g => g.Split('_')[2].Split(';')).ToList();
            // Without a structure the sheet follows the paper in type order.
            if (bh < 0) Assert.Equal(Site.Sql("select group_concat(id order by tx) from cs_st where stbm='96P8'"), string.Join(",", ids));
            var texts = ids.Select(id => Site.Sql($"select 题干 from cs_st where id={id}")).ToList();
            // A question added after the sheet was drawn must not show up.
            Site.Sql("insert into cs_st (stbm,tlbm,tx,题号,题干,选项,答案,审核) values ('96P8','a',1,0,'新题','x/&y','1',1)");
            // The first view, a later view and the review must all show the stored questions in
            // the stored order, and stb must not be redrawn.
            foreach (var page in new[] { first, s.Get($"student/stu_dj_main.aspx?djid={djid}&dttype=0"), s.Get($"student/stu_dj_main.aspx?djid={djid}&dttype=2") })
                Assert.Equal(texts, Regex.Matches(page, "class='menu_title' >([^<]+)</td>").Select(m => m.Groups[1].Value).ToList());
            Assert.Equal(stb, Site.Sql($"select stb from cs_dj where id={djid}"));
        }
    }

    [Fact]
    public void TheStudentsPanelShowsNameGroupAndPhoto()
    {
        AddExam("96209", "96P9", "t6a9");
        // Stores four bytes of photo, which showimg must return unchanged.
        Site.Sql("update cs_student set photo=unhex('FFD8FFE0') where usersfh='t6a9'");
        var s = Student("t6a9");
        string xyid = Site.Sql("select id from cs_xy where usersfh='t6a9'");
        string zcz = s.Get($"student/stu_zcz.aspx?xyid={xyid}");
        Assert.Contains("学员t6a9", zcz);
        // The panel links the photo through ../showimg.aspx, relative to the student folder.
        var img = Regex.Match(zcz, "src='\\.\\./(showimg.aspx[^']+)'").Groups[1].Value;
        Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 }, s.Http.GetByteArrayAsync(img).Result);
        Assert.Contains("t6a9", s.Get($"student/user_left.aspx?xyid={xyid}"));
    }
}
