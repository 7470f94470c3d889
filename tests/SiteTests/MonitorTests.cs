/*
 * Checks the teacher's views of a running exam and of its grading against the cs_dj rows they
 * change. Entered builds an exam through ExamTests and has each listed student enter it, keeping
 * their sessions. HandIn submits answers as one of those students. Teacher logs in the teacher
 * account and chooses the exam in the tree, which sets the filter that later pages use. Row and
 * Sheet find a student's grid row index and sheet id. Each test has its own exam code 972xx and
 * its own t7… students.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Monitoring a running exam (Aonline, online_main), grading (teacher_djedit, teacher_djlist, stu_dj_main dttype 4,
// 批量评分) and the exam-room log (admin_cclog).
public class MonitorTests
{
    // Exam <cs> (training 972) with students who entered it. Answers the students' sessions.
    static List<Site> Entered(string cs, string sj, params string[] students)
    {
        ExamTests.AddExam(cs, sj, students);
        // Training 972 is deleted and inserted again, so each call leaves exactly one row for it.
        Site.Sql("delete from cs_px where bm='972'; insert into cs_px (bm,pxname) values ('972','培训972')");
        // Each student logs in and enters the exam. The returned sessions let later steps act as
        // the same logged-in students.
        return students.Select(u => { var s = ExamTests.Student(u); Assert.NotNull(ExamTests.Enter(s, cs, out _)); return s; }).ToList();
    }

    static string HandIn(Site s, string cs, params string[] answers)
    {
        // Entering again gives the sheet's url. HandIn returns whatever ExamTests.Send answers,
        // which one test compares with the score.
        string sheet = ExamTests.Enter(s, cs, out _);
        return ExamTests.Send(s, sheet, s.Get(sheet), 4, answers);
    }

    static Site Teacher(string cs)
    {
        var t = new Site();
        Assert.Contains("admin_index.aspx?adminty=2", t.Login("teacher", "teacher", 2));
        // Ajaxsend=5 on the tree sets the filter for the chosen node and answers with it. That
        // filter limits the following pages to this exam.
        Assert.Equal($"instr(csbm,'{cs}')=1", t.Get($"admin/admin_tree.aspx?Ajaxsend=5&treenode={cs}"));
        return t;
    }

    // the grid row (Select$i) that shows usersfh
    static string Row(string page, string usersfh) =>
        Regex.Matches(page, "<tr([^>]*)>(.*?)</tr>", RegexOptions.Singleline).First(m => m.Groups[2].Value.Contains(usersfh) && m.Groups[1].Value.Contains("Select$"))
            .Groups[1].Value.Split("Select$")[1].Split('"')[0];

    /// <summary>
    /// Empty when the student has no sheet, because mariadb prints nothing when no row matches.
    /// </summary>
    static string Sheet(string usersfh, string cs) => Site.Sql($"select id from cs_dj where usersfh='{usersfh}' and csbm='{cs}'");

    [Fact]
    public void TheMonitorShowsTheExamsStudentsWithTheirOnlineStateAndFiltersByIt()
    {
        // Both students enter, then the second logs out, so the monitor has one of each state.
        Entered("97201", "97P1", "t7a1", "t7a2")[1].Get("index.aspx?Sub=Logout");
        var t = Teacher("97201");
        string frame = t.Get("admin/Aonline.aspx");
        Assert.Contains("online_left.aspx", frame);
        // The monitor's tree lists only exams in progress (csjd=2).
        Assert.Contains("treebm=704&amp;whr=csjd=2", frame);
        Assert.Contains("考试97201", t.Get("admin/admin_tree.aspx?treemode=3&treesource=2&inputtype=5&treebm=704&whr=csjd=2"));

        string all = t.Get("admin/online_main.aspx");
        Assert.Contains("共计：2 人", all);
        Assert.Equal(2, Regex.Matches(all, "RowClick\\(0,\\d,20,[1-9]\\d*\\)").Count);
        // radlSex 1 shows only t7a1, who stayed logged in; radlSex 2 shows only t7a2, who logged
        // out.
        foreach (var (radl, shown, hidden) in new[] { ("1", "t7a1", "t7a2"), ("2", "t7a2", "t7a1") })
        {
            string page = t.PostBack("admin/online_main.aspx", new() { ["radlSex"] = radl, ["__EVENTTARGET"] = "radlSex$" + radl }, all);
            Assert.Contains(shown, page);
            Assert.DoesNotContain(hidden, page);
        }
    }

    [Fact]
    public void ChangePcHandInAndRetestActOnTheSelectedStudentsSheet()
    {
        var students = Entered("97202", "97P2", "t7b1", "t7b2");
        var t = Teacher("97202");
        string page = t.Get("admin/online_main.aspx");
        // Posts a row command: smty names the command and gvindex the student's row, read from the
        // latest page. Command stores the answer in page for the next call.
        string Command(string smty, string usersfh) => page = t.PostBack("admin/online_main.aspx",
            new() { ["smty"] = smty, ["gvindex"] = Row(page, usersfh), ["gvpage"] = "0", ["pagesize"] = "20", ["excmd"] = "excmd" }, page);

        Command("dj_changpc", "t7b2");
        // dj_changpc clears 答卷ip on t7b2's sheet only; t7b1's sheet keeps the address it entered
        // from.
        Assert.Equal("NULL\t127.0.0.1", Site.Sql($"select (select 答卷ip from cs_dj where id={Sheet("t7b2", "97202")}),(select 答卷ip from cs_dj where id={Sheet("t7b1", "97202")})"));
        // dj_handin, sent as an Ajax post, answers 已完成 and sets cccmd to 1 on t7b1's sheet.
        Assert.Contains("已完成", t.PostBack("admin/online_main.aspx?Ajaxsend=dj_handin", new() { ["gvindex"] = Row(page, "t7b1"), ["gvpage"] = "0", ["pagesize"] = "20" }, page));
        Assert.Equal("1", Site.Sql($"select cccmd from cs_dj where id={Sheet("t7b1", "97202")}"));

        // dj_retest deletes t7b1's sheet and leaves t7b2's. When t7b1 enters again, a new sheet is
        // made.
        Command("dj_retest", "t7b1");
        Assert.Equal("", Sheet("t7b1", "97202"));
        Assert.NotEqual("", Sheet("t7b2", "97202"));
        Assert.NotNull(ExamTests.Enter(students[0], "97202", out _));
        Assert.NotEqual("", Sheet("t7b1", "97202"));
    }

    [Fact]
    public void TheTeacherChangesAMarkAndTheStudentsReviewShowsTheNewScore()
    {
        var students = Entered("97203", "97P3", "t7c1");
        Assert.Equal("14", HandIn(students[0], "97203", "2", "1", "1", "北京,华府", "不好"));
        var t = Teacher("97203");
        // Choosing the exam in the tree with inputtype 4 leads to teacher_djedit for that exam.
        Assert.Contains("teacher_djedit.aspx?csbm=97203", t.PostBack("admin/admin_tree.aspx?treemode=3&treesource=2&inputtype=4&treebm=704", new() { ["treenode"] = "97203", ["excmd"] = "确　定" }));
        Assert.Contains("teacher_djlist.aspx?csbm=97203", t.Get("admin/teacher_djedit.aspx?csbm=97203"));
        string list = t.Get("admin/teacher_djlist.aspx?csbm=97203");
        Assert.Contains("t7c1", list);
        string djid = Sheet("t7c1", "97203");
        // Selecting row 0 links to the sheet in grading mode (dttype 4) and to stu_zcz for the
        // enrolment.
        string chosen = t.PostBack("admin/teacher_djlist.aspx?csbm=97203", new() { ["__EVENTTARGET"] = "GridView1", ["__EVENTARGUMENT"] = "Select$0" }, list);
        Assert.Contains($"../student/stu_dj_main.aspx?djid={djid}&dttype=4", chosen);
        Assert.Contains("../student/stu_zcz.aspx?xyid=", chosen);

        string sheet = $"student/stu_dj_main.aspx?djid={djid}&dttype=4";
        string page = t.Get(sheet);
        // The computer already gave cj0 a 3; cj1 is still empty.
        Assert.Contains("name='cj0' value='3'", page);
        Assert.Contains("name='cj1' value=''", page);
        Assert.Contains("name='pfbz' value='4'", page);
        // Marks 3+2+5+6+4 make the total of 20. pjr takes a grader per question type, 教师 for type
        // 2 and 计算机 for the rest, and stex_1 adds a note.
        var marks = new Dictionary<string, string> { ["Ajaxsend"] = "5", ["cj0"] = "3", ["cj1"] = "2", ["cj2"] = "5", ["cj3"] = "6", ["cj4"] = "4", ["stex_1"] = "半对" };
        for (int tx = 1; tx <= 5; tx++) marks["pjr" + tx] = tx == 2 ? "教师" : "计算机";
        t.PostBack(sheet, marks, page);
        // 判卷 lists each mark after its grader, in question order, and pflog keeps the note as
        // stex_1:半对|.
        Assert.Equal("20\t@/B计算机]3@/B教师]2@/B计算机]5@/B计算机]6@/B计算机]4\tstex_1:半对|", Site.Sql($"select 成绩,判卷,pflog from cs_dj where id={djid}"));
        Assert.Contains("value='半对'", t.Get(sheet));

        // The student's review shows the teacher's 2 for the second question, and the exam list
        // shows the new total.
        Assert.Contains("答案:\u3000A,C\u3000\u3000得分:\u30002\u3000", students[0].Get($"student/stu_dj_main.aspx?djid={djid}&dttype=2"));
        Assert.Matches("考试97203</td><td[^>]*>20</td>", students[0].Get("student/stu_djlist_main.aspx?dttype=2"));
    }

    [Fact]
    public void BatchGradingScoresEverySheetOfTheSelectionByTheExamsPoints()
    {
        var students = Entered("97204", "97P4", "t7d1", "t7d2");
        Site.Sql("update cs_st set 答案='北京,华盛顿' where stbm='97P4' and tx=4");   // ff_pcpy compares with the whole key (no ^ alternatives)
        HandIn(students[0], "97204", "2", "1,3", "1", "北京,华盛顿", "好");
        HandIn(students[1], "97204", "1", "1,3", "0", "北京,华盛顿", "");
        var other = Entered("97205", "97P5", "t7d3");
        HandIn(other[0], "97205", "2", "1,3", "1", "北京,华盛顿", "好");
        // Scores and 判卷 are overwritten, so only sheets the command grades again change. Exam
        // 97205 is outside the teacher's selection and must keep 99 and null.
        Site.Sql("update cs_dj set 成绩=99,判卷=null where csbm in ('97204','97205')");

        var t = Teacher("97204");
        t.Get("admin/teacher_djedit.aspx?csbm=97204");
        t.Get("admin/teacher_djlist.aspx?csbm=97204");
        foreach (var visitor in new[] { "admin/teacher_djedit_left.aspx?Ajaxsend=ff_pcpy", "admin/online_main.aspx?Ajaxsend=dj_handin" })   // no login, no command
            Assert.Equal("/index.aspx", new Site().GetResponse(visitor).RequestMessage.RequestUri.AbsolutePath);
        // the selection is the list's, kept by the server: a filter posted with the command does not widen it
        Assert.Equal("已完成", t.PostBack("admin/teacher_djedit_left.aspx?csbm=97204&xyfz=&ccfz=&Ajaxsend=ff_pcpy", new() { ["whr"] = "1=1" }, t.Get("admin/teacher_djedit_left.aspx?csbm=97204&xyfz=&ccfz=")));
        // t7d1 scores 3+4+5+6+7=25. t7d2 scores only on its two right answers, 4+6=10, with empty
        // marks elsewhere. t7d3 of the other exam is untouched.
        Assert.Equal("t7d1\t25\t@/B计算机]3@/B计算机]4@/B计算机]5@/B计算机]6@/B计算机]7\nt7d2\t10\t@/B计算机]@/B计算机]4@/B计算机]@/B计算机]6@/B计算机]\nt7d3\t99\tNULL",
            Site.Sql("select usersfh,成绩,ifnull(判卷,'NULL') from cs_dj where csbm in ('97204','97205') order by usersfh"));
    }

    [Fact]
    public void AnExamRoomNoteIsSavedAndShownAtTheTopOfTheGradingView()
    {
        var students = Entered("97206", "97P6", "t7e1");
        HandIn(students[0], "97206", "2", "1", "1", "北京,华府", "");
        var t = Teacher("97206");
        string djid = Sheet("t7e1", "97206");
        string page = t.Get($"admin/admin_cclog.aspx?djid={djid}");
        Assert.Contains("学员t7e1（t7e1）", page);
        // One writelog button for each of five entries on the log page.
        Assert.Equal(5, Regex.Matches(page, "onclick=\"writelog\\(this\\)\"").Count);
        // Saving the text area answers 'ok,已保存'.
        Assert.Equal("ok,已保存", t.PostBack($"admin/admin_cclog.aspx?djid={djid}&Ajaxsend=dj_cclog", new() { ["TextArea1"] = "9:05 迟到 违纪" }, page));
        Assert.Contains(">9:05 迟到 违纪</textarea>", t.Get($"admin/admin_cclog.aspx?djid={djid}"));
        // The saved note appears as the cclog field in the grading view of the sheet.
        Assert.Contains("考场记录</td><td><input name='cclog' value='9:05 迟到 违纪'", t.Get($"student/stu_dj_main.aspx?djid={djid}&dttype=4"));
    }
}
