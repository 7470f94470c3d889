/*
 * Drives the administrator's table pages the way a browser would and checks the rows they leave in
 * MariaDB. Pg holds one page's url and html; on each post it rebuilds the form fields from the
 * markup and follows any redirect, so the next step sees the page the server ended on. Screened
 * first posts admin_find, which sets a filter the server keeps for admin_main, so each test works
 * only on its own rows. Every test deletes and inserts its rows with Sql before it acts, and the
 * last tests check the query and saving rules those pages share.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

// Table maintenance (admin_main and its toolbar, 抽题, pictures, 成绩查询), admin_find, admin_tree, admin_list
// (题库选题), imgup, imgemanage, showimg and the plain pages; then the rules they rest on. The data of these
// tests: usersfh t4…, codes 94…; each test narrows the shared tables to its own rows with 筛选 (admin_find).
public class TablesTests
{
    // A page as the browser holds it: posting it back sends its fields the way the browser does.
    class Pg
    {
        /// <summary>
        /// S carries the logged-in session's cookies. Url and Html are replaced after each post
        /// that is not an Ajax command.
        /// </summary>
        public Site S; public string Url, Html;
        public Pg(Site s, string url) { S = s; Url = url; Html = s.Get(url); }

        /// <summary>
        /// Rebuilds what a browser would submit. That is every named input except submit, button
        /// and file inputs and unchecked checkboxes; a checked box without a value sends 'on'. Each
        /// select sends its selected option, or its first option if none is marked, and an option
        /// without a value sends an empty string.
        /// </summary>
        public Dictionary<string, string> Form()
        {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input\\b[^>]*>"))
            {
                var a = Attrs(m.Value);
                string type = a.GetValueOrDefault("type", "text").ToLower();
                if (!a.ContainsKey("name") || type is "submit" or "button" or "file" || type == "checkbox" && !a.ContainsKey("checked")) continue;
                form[a["name"]] = a.GetValueOrDefault("value", type == "checkbox" ? "on" : "");
            }
            foreach (Match m in Regex.Matches(Html, "<select\\b([^>]*)>(.*?)</select>", RegexOptions.Singleline))
            {
                var opts = Regex.Matches(m.Groups[2].Value, "<option\\b[^>]*>").ToList();
                var sel = opts.FirstOrDefault(o => o.Value.Contains("selected")) ?? opts.FirstOrDefault();
                // A select without options sends nothing.
                if (sel != null) form[Attrs(m.Groups[1].Value)["name"]] = Attrs(sel.Value).GetValueOrDefault("value", "");
            }
            return form;
        }

        public Pg Post(params (string, string)[] fields) => Send(fields, null);

        // url-encoded, or multipart when files go with it (as excommand_imgup and imgup send them)
        public Pg Send((string, string)[] fields, (string name, string file, byte[] bytes)[] files, string ajax = null)
        {
            var form = Form();
            // Given fields override the page's own fields with the same name.
            foreach (var (k, v) in fields) form[k] = v;
            HttpContent content = new FormUrlEncodedContent(form);
            if (files != null)
            {
                // With files, every form field becomes a string part and each file a byte part
                // carrying its file name; several parts may share one field name.
                var mp = new MultipartFormDataContent();
                foreach (var f in form) mp.Add(new StringContent(f.Value), f.Key);
                foreach (var (name, file, bytes) in files) mp.Add(new ByteArrayContent(bytes), name, file);
                content = mp;
            }
            // An Ajax command goes to the page's own url with &Ajaxsend=cmd added, so that url
            // must already have a query string.
            var r = S.Http.PostAsync(ajax == null ? Url : Url + "&Ajaxsend=" + ajax, content).Result;
            string html = r.Content.ReadAsStringAsync().Result;
            // The Ajax answer is kept in Answer, and Url and Html stay as they were, so the page
            // can still be posted back.
            if (ajax != null) { Answer = html; return this; }
            // After redirects, RequestMessage holds the final url, so the Pg now stands for the
            // page the post landed on.
            Url = r.RequestMessage.RequestUri.PathAndQuery.TrimStart('/'); Html = html;
            return this;
        }
        string Answer;
        public string Ajax(string cmd, params (string, string)[] fields) => Send(fields, null, cmd).Answer;

        /// <summary>
        /// A clicked button sends its name with the value '1'.
        /// </summary>
        public Pg Click(string button, params (string, string)[] fields) => Post(fields.Append((button, "1")).ToArray());
        /// <summary>
        /// Toolbar commands are sent as smty excmd_&lt;cmd&gt; together with excmd.
        /// </summary>
        public Pg Cmd(string cmd) => Post(("smty", "excmd_" + cmd), ("excmd", "excmd"));
        public Pg Grid(string arg) => Post(("__EVENTTARGET", "GridView1"), ("__EVENTARGUMENT", arg));
        public Pg Select(string text) => Grid("Select$" + RowIndex(text));
        /// <summary>
        /// The row's index is the digits after Select$, up to '&amp;', a single quote or a double
        /// quote.
        /// </summary>
        public int RowIndex(string text) => int.Parse(Row(text).Split("Select$")[1].Split('&', '\'', '"')[0]);
        /// <summary>
        /// Matches a cell whose whole text is the given text, between '&gt;' and '&lt;'. First
        /// throws if no row has it.
        /// </summary>
        public string Row(string text) => Rows().First(r => r.Contains(">" + text + "<"));
        /// <summary>
        /// Keeps only grid rows, those with a Select$ link or a $ckb checkbox.
        /// </summary>
        public List<string> Rows() => Regex.Matches(Html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Select(m => m.Value).Where(r => r.Contains("Select$") || r.Contains("$ckb")).ToList();
        public string Ckb(string text) => Attrs(Regex.Match(Row(text), "<input[^>]*\\$ckb[^>]*>").Value)["name"];
        public List<string> Cells(string row) => Regex.Matches(row, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Select(m => WebUtility.HtmlDecode(Regex.Replace(m.Groups[1].Value, "<[^>]+>", "")).Trim()).ToList();
        /// <summary>
        /// Finds an input by its title and returns its name, so a test can address a field by its
        /// caption.
        /// </summary>
        public string Name(string title) => Attrs(Regex.Match(Html, $"<input\\b[^>]*title=\"{Regex.Escape(title)}\"[^>]*>").Value)["name"];
        /// <summary>
        /// The number after 共计：, or an empty string when the page shows none.
        /// </summary>
        public string Count => Regex.Match(Html, "共计：(\\d+)").Groups[1].Value;
    }

    /// <summary>
    /// Reads name=value pairs quoted with double or single quotes. Names are lowercased, a repeated
    /// name keeps its first value, and values are HTML-decoded.
    /// </summary>
    static Dictionary<string, string> Attrs(string tag) => Regex.Matches(tag, "([\\w$-]+)=(?:\"([^\"]*)\"|'([^']*)')")
        .GroupBy(m => m.Groups[1].Value.ToLower()).ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Success ? g.First().Groups[2].Value : g.First().Groups[3].Value));

    const string Main = "admin/admin_main.aspx?mlbm=";

    static Site Admin()
    {
        var s = new Site();
        Assert.Contains("admin_index.aspx?adminty=1", s.Login("admin", "admin", 1));
        return s;
    }

    // 筛选: admin_find (smty=0) puts the screen filter on the page, which keeps it for its posts
    static Pg Screened(Site s, string mlbm, params (string title, string value)[] by)
    {
        var f = new Pg(s, "admin/admin_find.aspx?smty=0&mlbm=" + mlbm);
        // Captions are turned into admin_find's own field names, except ones already given as
        // DetailsView1$ names.
        var fields = by.Select(b => (b.title.StartsWith("DetailsView1$") ? b.title : f.Name(b.title), b.value)).ToArray();
        // Btn_ok answers with a script that loads admin_main. The server keeps the filter, so a
        // fresh Pg of admin_main shows only the screened rows.
        Assert.Contains($"mainiframe1.location.href=('admin_main.aspx?mlbm={mlbm}')", f.Click("Btn_ok", fields).Html);
        return new Pg(s, Main + mlbm);
    }

    static string Sql(string sql) => Site.Sql(sql);
    [Fact]
    public void TablePageListsCountsFiltersSortsPagesAndShowsTheSelectedRow()
    {
        // Twelve trainings, 94B01 to 94B12, sharing one name: more than the grid's ten rows per
        // page.
        Sql("delete from cs_px where pxname='t4浏览'; insert into cs_px (bm,pxname) values " + string.Join(",", Enumerable.Range(1, 12).Select(i => $"('94B{i:D2}','t4浏览')")));
        var p = Screened(Admin(), "201", ("培训名称", "t4浏览"));
        // The count shows all 12 while the grid shows 10.
        Assert.Equal(("12", 10), (p.Count, p.Rows().Count));
        Assert.Contains("Sort$pxname", p.Html);
        // The second page holds the remaining 2.
        Assert.Equal(2, p.Grid("Page$2").Rows().Count);
        Assert.Equal(12, p.Click("Button9").Rows().Count);
        // Sorting by bm twice reverses the order, so 94B12 comes first.
        Assert.Equal("94B12", Regex.Match(p.Grid("Sort$bm").Grid("Sort$bm").Rows()[0], "94B\\d+").Value);
        // the header list (myddl_change) shows one value and stays on for the next post: 选择 shows that row
        Assert.Single(p.Post(("smty", "myddl_0_bm"), ("GridView1$ctl01$bm", "94B05")).Rows());
        // Selecting the single row fills the detail view, whose field DetailsView1$ctl01 then
        // holds 94B05.
        Assert.Equal("94B05", p.Grid("Select$0").Form()["DetailsView1$ctl01"]);
    }

    [Fact]
    public void DetailsViewInsertsSavesDeletesMassDeletesAndMoves()
    {
        Sql("delete from cs_px where pxname like 't4增删%'");
        var p = Screened(Admin(), "201", ("培训名称", "t4增删"));
        Assert.True(p.Html.Contains("暂无记录") && p.Html.Contains("name=\"btn_add\""));
        // btn_add inserts the four rows in turn from the empty form.
        foreach (var bm in new[] { "94C1", "94C2", "94C3", "94C4" })
            p.Click("btn_add", ("DetailsView1$ctl01", bm), ("DetailsView1$ctl02", "t4增删"));
        // The list order: xh first, then id.
        string Order() => Sql("select group_concat(bm order by xh,id) from cs_px where pxname='t4增删'");
        Assert.Equal("94C1,94C2,94C3,94C4", Order());
        // Button1 moves the selected row up, so the first row stays where it is while 94C2 swaps
        // with 94C1.
        p.Click("btnCancel").Select("94C1").Click("Button1");
        Assert.Equal("94C1,94C2,94C3,94C4", Order());
        p.Select("94C2").Click("Button1");
        Assert.Equal("94C2,94C1,94C3,94C4", Order());
        // Button4 moves the row down, swapping 94C3 and 94C4.
        p.Select("94C3").Click("Button4");
        Assert.Equal("94C2,94C1,94C4,94C3", Order());
        // Button2 saves the edited code in place, so 94C4 becomes 94C5 in the same position.
        p.Select("94C4").Click("Button2", ("DetailsView1$ctl01", "94C5"));
        Assert.Equal("94C2,94C1,94C5,94C3", Order());
        // Button3 deletes the selected row.
        p.Select("94C5").Click("Button3");
        Assert.Equal("94C2,94C1,94C3", Order());
        // 94C3's id is raised by 40000 before the checkbox delete, which still has to find it.
        Sql("update cs_px set id=40000+id where bm='94C3'");
        p = Screened(p.S, "201", ("培训名称", "t4增删"));
        // Button5 deletes the checked rows 94C2 and 94C3, leaving 94C1.
        p.Click("Button5", (p.Ckb("94C2"), "on"), (p.Ckb("94C3"), "on"));
        Assert.Equal("94C1", Order());
    }

    // exams 94P01, 94P02 of training 94P; students enrolled in the training, in one exam, elsewhere
    [Fact]
    public void TrainingOpensItsEnrolmentsAndItsExams()
    {
        // t4p1 is enrolled in training 94P, t4p2 in 94P and 94Q through one csbm list, and t4p3
        // only in exam 94P01.
        Sql("delete from cs_px where bm='94P'; delete from cs_cs where bm like '94P%'; delete from cs_xy where usersfh like 't4p%';" +
            "insert into cs_px (bm,pxname) values ('94P','t4训P'); insert into cs_cs (bm,csname) values ('94P01','t4考P1'),('94P02','t4考P2');" +
            "insert into cs_xy (usersfh,username,csbm) values ('t4p1','学员p1','94P'),('t4p2','学员p2','94P,94Q'),('t4p3','学员p3','94P01')");
        var s = Admin();
        // px_参训学员 opens the enrolments page (mlbm 212) for the training.
        var p = Screened(s, "201", ("培训编码", "94P")).Select("94P").Cmd("px_参训学员");
        Assert.StartsWith(Main + "212", p.Url);
        Assert.Contains("t4训P", p.Html);
        // t4p1 and t4p2, whose csbm names 94P, are shown; t4p3, enrolled only in an exam, is not.
        Assert.Equal(new[] { "t4p1", "t4p2" }, new[] { "t4p1", "t4p2", "t4p3" }.Where(u => p.Html.Contains(u)));
        // px_考试项目 opens the exams page (mlbm 202) with the training's two exams.
        p = Screened(s, "201", ("培训编码", "94P")).Select("94P").Cmd("px_考试项目");
        Assert.StartsWith(Main + "202", p.Url);
        Assert.Equal("2", p.Count);
    }

    [Fact]
    public void ExamCommandsSetItsProgressAndOpenItsStudents()
    {
        Sql("delete from cs_cs where bm='94E01'; delete from cs_xy where usersfh like 't4e%';" +
            "insert into cs_cs (bm,csname,csjd,bdate) values ('94E01','t4考E',0,'2020-01-01'); insert into cs_xy (usersfh,username,csbm) values ('t4e1','学员e1','94E01'),('t4e2','学员e2','94E')");
        var s = Admin();
        var p = Screened(s, "202", ("考试编码", "94E01")).Select("94E01");
        // Progress as csjd, then whether bdate is null, then whether edate is null.
        string Progress() => Sql("select concat_ws(',',csjd,bdate is null,edate is null) from cs_cs where bm='94E01'");
        // 准备考试 sets csjd 1 and clears both dates, 立即考试 sets 2 and a start date, and 结束考试 sets 3
        // and an end date. Each command acts on the row the page keeps selected.
        foreach (var (cmd, state) in new[] { ("cs_准备考试", "1,1,1"), ("cs_立即考试", "2,0,1"), ("cs_结束考试", "3,0,0") })
        {
            p.Cmd(cmd);
            Assert.Equal(state, Progress());
        }
        // cs_参试学员 lists enrolments for exam 94E01, but not t4e2, whose csbm is 94E.
        p = Screened(s, "202", ("考试编码", "94E01")).Select("94E01").Cmd("cs_参试学员");
        Assert.StartsWith(Main + "212", p.Url);
        Assert.Contains("t4e1", p.Html);
        Assert.DoesNotContain("t4e2", p.Html);
    }
    [Fact]
    public void StudentOpensItsEnrolmentsAndAnEnrolmentOpensItsStudent()
    {
        Sql("delete from cs_student where usersfh like 't4s%'; delete from cs_xy where usersfh like 't4s%';" +
            "insert into cs_student (usersf,usersfh,username) values (3,'t4s1','学员s1'),(3,'t4s2','学员s2');" +
            "insert into cs_xy (usersfh,username,csbm) values ('t4s1','学员s1','94A'),('t4s1','学员s1','94B'),('t4s2','学员s2','94A')");
        // student_考试报名 opens the selected student's enrolments: its two rows, under the heading
        // 学员s1_t4s1.
        var p = Screened(Admin(), "211", ("学号", "t4s1")).Select("t4s1").Cmd("student_考试报名");
        Assert.StartsWith(Main + "212", p.Url);
        Assert.Contains("学员s1_t4s1", p.Html);
        Assert.Equal("2", p.Count);
        Assert.DoesNotContain("t4s2", p.Html);
        // xy_更改信息 on an enrolment answers with a script that opens the students page filtered by
        // that usersfh.
        Assert.Contains("mainiframe1.location.href=('admin_main.aspx?mlbm=211&whr=ty-5:usersfh=~t4s1~')", p.Select("94B").Cmd("xy_更改信息").Html);
    }

    [Fact]
    public void PaperEditingCopiesTheCheckedBankQuestionsIntoThePaper()
    {
        // Bank 94K2 holds two reviewed questions and an unreviewed one; paper 94S2 starts empty.
        Sql("delete from cs_sj where bm='94S2'; delete from cs_st where stbm='94S2'; delete from cs_tk where stbm='94K2';" +
            "insert into cs_sj (bm,sjname,source) values ('94S2','t4卷2',1);" +
            "insert into cs_tk (tlbm,tx,题号,题干,答案,审核,stbm) values ('A',1,1,'t4题一','1',1,'94K2'),('A',2,2,'t4题二','1,2',1,'94K2'),('B',3,3,'t4题三','0',0,'94K2')");
        var s = Admin();
        // sj_试卷编辑 opens the paper's questions (mlbm 206), which has none yet.
        var p = Screened(s, "203", ("试卷编码", "94S2")).Select("94S2").Cmd("sj_试卷编辑");
        Assert.StartsWith(Main + "206", p.Url);
        Assert.Contains("暂无记录", p.Html);
        // st_题库选题 loads the bank list, admin_list mlbm 207, into the second frame.
        Assert.Contains("mainiframe2.location.href=('admin_list.aspx?mlbm=207')", p.Cmd("st_题库选题").Html);
        var l = new Pg(s, "admin/admin_list.aspx?mlbm=207").Click("btn_page").Grid("Sort$题干").Grid("Sort$题干");   // the rows as they are shown
        // Posting excmd with 题一 and 题三 checked copies them into the paper and asks the opening
        // page to refresh.
        Assert.Contains("fmain.smty.value ='refresh'", l.Click("excmd", (l.Ckb("t4题一"), "on"), (l.Ckb("t4题三"), "on")).Html);
        // Each copy keeps the bank row's 题干, 答案 and 审核, and its yid points back to the bank row's
        // id.
        Assert.Equal("t4题一,1,1|t4题三,0,0", Sql("select group_concat(concat_ws(',',s.题干,s.答案,s.审核) order by s.题干 separator '|') from cs_st s join cs_tk k on k.id=s.yid and k.题干=s.题干 where s.stbm='94S2'"));
        // After the refresh, the paper lists the two copied questions.
        Assert.Equal(2, p.Post(("smty", "refresh"), ("excmd", "excmd")).Rows().Count);
    }

    [Fact]
    public void SheetCommandsFreeTheComputerAndClearTheAnswers()
    {
        Sql("delete from cs_dj where usersfh='t4j1'; insert into cs_dj (usersfh,username,csbm,sjbm,stb,成绩,jjdate,答卷IP,交卷IP,答卷,判卷) values ('t4j1','学员j1','94J01','94S','x',80,now(),'10.0.0.1','10.0.0.1','@/B1','@/B计算机]2')");
        // dj_换机答题 clears only 答卷IP and keeps the score.
        var p = Screened(Admin(), "208", ("学号", "t4j1")).Select("t4j1").Cmd("dj_换机答题");
        Assert.Equal("NULL\t80", Sql("select 答卷IP,成绩 from cs_dj where usersfh='t4j1'"));
        p.Cmd("dj_清除答卷");
        // dj_清除答卷 clears every answer field but keeps csbm; the coalesce is null only when each
        // field is null.
        Assert.Equal("94J01\t1", Sql("select csbm,coalesce(sjbm,stb,成绩,jjdate,答卷IP,交卷IP,答卷,判卷) is null from cs_dj where usersfh='t4j1'"));
    }

    [Fact]
    public void TimerIsArmedAndStopped()
    {
        // A stopped timer (timerty 0) with period 947, a value Screened can pick it out by.
        Sql("delete from cs_timer where xmbm='94T01'; insert into cs_timer (xmbm,stdate,period,timerty,yn) values ('94T01','2030-01-01',947,0,1)");
        var p = Screened(Admin(), "104", ("时长(分钟)", "947")).Select("94T01").Cmd("timer_启动定时");
        // timer_启动定时 sets timerty to 1, and timer_停止定时 sets it back to 0.
        Assert.Equal("1", Sql("select timerty from cs_timer where xmbm='94T01'"));
        p.Cmd("timer_停止定时");
        Assert.Equal("0", Sql("select timerty from cs_timer where xmbm='94T01'"));
    }

    // t4n1 is a student and a teacher, enrolled and with a sheet; t4n2 is another student
    [Fact]
    public void RenamesGoIntoEveryTableThatHoldsTheUser()
    {
        Sql("delete from cs_student where usersfh like 't4n%'; delete from cs_admin where usersfh like 't4n%'; delete from cs_xy where usersfh like 't4n%'; delete from cs_dj where usersfh like 't4n%';" +
            "insert into cs_student (usersf,usersfh,username,gzdw) values (3,'t4n1','学员n1','t4改名'),(3,'t4n2','学员n2','t4改名'); insert into cs_admin (usersf,usersfh,username) values (2,'t4n1','学员n1');" +
            "insert into cs_xy (usersfh,username,csbm) values ('t4n1','学员n1','94N'); insert into cs_dj (usersfh,username,csbm) values ('t4n1','学员n1','94N01')");
        // The username stored for u in each of the four tables, joined by commas; an empty part
        // means that table has no row for u.
        string Holders(string u) => string.Join(",", new[] { "cs_student", "cs_admin", "cs_xy", "cs_dj" }.Select(t => Sql($"select group_concat(username) from {t} where usersfh='{u}'")));
        var p = Screened(Admin(), "211", ("工作单位", "t4改名")).Select("t4n1");
        // Posts a new value for one field with the excmd_<field> command.
        Pg Rename(string field, string value) => p.Post(("DetailsView1$" + field, value), ("smty", "excmd_" + field), ("excmd", "excmd"));
        // Renaming t4n1 to the existing t4n2 is refused: the form still shows t4n1, and all four
        // tables still hold it.
        Assert.Equal("学员n1,学员n1,学员n1,学员n1", Holders(Rename("usersfh", "t4n2").Form()["DetailsView1$usersfh"]));
        // A free code, t4n3, is accepted and carried into cs_student, cs_admin, cs_xy and cs_dj.
        Assert.Equal("t4n3", Rename("usersfh", "t4n3").Form()["DetailsView1$usersfh"]);
        Assert.Equal("学员n1,学员n1,学员n1,学员n1", Holders("t4n3"));
        Rename("username", "学员'三");
        // A name with a quote is stored unchanged in all four tables.
        Assert.Equal("学员'三,学员'三,学员'三,学员'三", Holders("t4n3"));
    }

    // paper 94D (questions from cs_st 94DS), exam 94D01; d1 was drawn for exam 94X01 already. Bank 94RK of paper 94R
    // (exam 94R01): type 1 in topics r1 3, r2 3, r3 2 and one r1 not reviewed; type 3 two questions.
    [Fact]
    public void DrawMarksTheCountPerTypeAndTopicAndClearTakesTheMarksOff()
    {
        Sql("delete from cs_cs where bm in ('94D01','94R01'); delete from cs_sj where bm in ('94D','94R'); delete from cs_st where stbm='94DS'; delete from cs_tk where stbm='94RK';" +
            "insert into cs_sj (bm,sjname,source,stbm) values ('94D','t4卷D',1,'94DS'),('94R','t4卷R',0,'94RK'); insert into cs_cs (bm,csname,csjbm) values ('94D01','t4考D','94D'),('94R01','t4考R','94R');" +
            "insert into cs_st (tx,题干,审核,stbm,bjbm) values (1,'d1',1,'94DS','94X01'),(1,'d2',1,'94DS',NULL),(1,'d3',1,'94DS',NULL),(2,'d4',1,'94DS',NULL),(2,'d5',1,'94DS',NULL);" +
            "insert into cs_tk (tx,tlbm,审核,stbm) values " + string.Join(",", "r1,r1,r1,r2,r2,r2,r3,r3".Split(',').Select(t => $"(1,'{t}',1,'94RK')")) + ",(1,'r1',0,'94RK'),(3,'r1',1,'94RK'),(3,'r2',1,'94RK')");
        var s = Admin();
        var p = Screened(s, "202", ("考试编码", "94D01")).Select("94D01");
        // The draw spec reads type-count, here two of type 1 and one of type 2. d1, already drawn
        // for 94X01, is passed over, and the trailing full-width space is dropped.
        Assert.Equal("抽题完成", p.Ajax("bjjg01", ("DetailsView1$bjjg", "1-2,2-1　")));
        // After drawing, the spec is saved with a leading $.
        Assert.Equal("$1-2,2-1", Sql("select bjjg from cs_cs where bm='94D01'"));
        // Drawn questions get 94D01 in bjbm, matched as one item of a comma-separated list.
        Assert.Equal("1\t2\n2\t1", Sql("select tx,count(*) from cs_st where stbm='94DS' and concat(',',bjbm,',') like '%,94D01,%' group by tx"));
        Assert.Equal("已清除", p.Ajax("bjjg02", ("DetailsView1$bjjg", "$1-2,2-1")));
        // bjjg02 removes 94D01 from every bjbm and the $ from the spec; d1 keeps 94X01.
        Assert.Equal("1-2,2-1\t0\t94X01", Sql("select bjjg,(select count(*) from cs_st where stbm='94DS' and bjbm like '%94D01%'),(select bjbm from cs_st where 题干='d1' and stbm='94DS') from cs_cs where bm='94D01'"));

        p = Screened(s, "202", ("考试编码", "94R01")).Select("94R01");
        // Type 1 asks for five, two from r1 and 40% (two) from r2, so the fifth comes from r3. The
        // unreviewed r1 question is not drawn, and type 3 gives its two questions although nine
        // are asked.
        p.Ajax("bjjg01", ("DetailsView1$bjjg", "1-5[r1:2|r2:40%],3-9"));
        string Drawn() => Sql("select group_concat(concat(tx,' ',tlbm,' ',审核,':',n) order by tx,tlbm) from (select tx,tlbm,审核,count(*) n from cs_tk where stbm='94RK' and bjbm='94R01' group by tx,tlbm,审核) c");
        Assert.Equal("1 r1 1:2,1 r2 1:2,1 r3 1:1,3 r1 1:1,3 r2 1:1", Drawn());
        // a type alone takes all its questions; a topic code with a quote is a value
        p.Ajax("bjjg02", ("DetailsView1$bjjg", ""));
        // '3' alone takes both type 3 questions. The quoted topic code is read as a value, and
        // type 1 still draws one question.
        Assert.Equal("抽题完成", p.Ajax("bjjg01", ("DetailsView1$bjjg", "3,1-1[r'1:1]")));
        Assert.Equal("1\t1\n3\t2", Sql("select tx,count(*) from cs_tk where stbm='94RK' and bjbm='94R01' group by tx order by tx"));
    }

    // training 94G: exam 94G01 through the training, 94G02 directly; t4g3 is registered online (regtype 1)
    [Fact]
    public void GradeQueryJoinsEnrolmentsExamsStudentsAndTheirSheets()
    {
        Sql("delete from cs_px where bm='94G'; delete from cs_cs where bm like '94G%'; delete from cs_student where usersfh like 't4g%'; delete from cs_xy where usersfh like 't4g%'; delete from cs_dj where usersfh like 't4g%';" +
            "insert into cs_px (bm,pxname) values ('94G','t4训G'); insert into cs_cs (bm,csname) values ('94G01','t4考G1');" +
            "insert into cs_student (usersf,usersfh,username,gzdw,regtype) values (3,'t4g1','学员g1','单位g1',NULL),(3,'t4g2','学员g2','单位g2',0),(3,'t4g3','学员g3','单位g3',1);" +
            "insert into cs_xy (usersfh,username,csbm,xyfz,xyxh) values ('t4g1','学员g1','94G',1,1),('t4g2','学员g2','94G01',1,2),('t4g3','学员g3','94G01',1,3);" +
            "insert into cs_dj (usersfh,username,csbm,成绩) values ('t4g1','学员g1','94G01',91.5)");
        var s = Admin();
        // Chooses training 94G in the tree; the query page 301 then uses that filter.
        s.Get("admin/admin_tree.aspx?Ajaxsend=5&treenode=94G");
        var p = new Pg(s, Main + "301");
        // Cells 2–5 and 8 of each row. t4g1, enrolled through the training, has 91.5; t4g2 has no
        // sheet, so its score is empty; t4g3 (regtype 1) is not listed.
        Assert.Equal(new[] { "t4g1 学员g1 单位g1 94G01 91.5", "t4g2 学员g2 单位g2 94G01 " },
            p.Rows().Select(r => p.Cells(r)).Select(c => string.Join(" ", c[2], c[3], c[4], c[5], c[8])));
    }

    [Fact]
    public void PicturesGoIntoTheRecordOrThePhotoFolderAndShowimgStreamsThem()
    {
        Sql("delete from cs_student where usersfh='t4i1'; insert into cs_student (usersf,usersfh,username) values (3,'t4i1','学员i1')");
        byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10, 1, 2, 3 }, jpg = { 255, 216, 255, 4, 5, 6 };
        var s = Admin();
        var p = Screened(s, "211", ("学号", "t4i1")).Select("t4i1");
        // The photo_img upload stores the bytes in the record's photo field, and showimg returns
        // them unchanged.
        p.Send(new[] { ("smty", "excmd_photo_DetailsView1_photo_img"), ("excmd", "excmd") }, new[] { ("DetailsView1$photo_img", "a.png", png) });
        string id = Sql("select id from cs_student where usersfh='t4i1'");
        Assert.Equal(png, s.Http.GetByteArrayAsync($"showimg.aspx?source=cs_student&field=photo&id={id}").Result);
        // The p_photo_img upload instead writes a file named usersfh_username.jpg under ~/photo
        // and stores only that name.
        p.Send(new[] { ("smty", "excmd_p_photo_DetailsView1_p_photo_img"), ("excmd", "excmd") }, new[] { ("DetailsView1$p_photo_img", "b.jpg", jpg) });
        Assert.Equal("t4i1_学员i1.jpg", Sql("select p_photo from cs_student where usersfh='t4i1'"));
        Assert.Equal(jpg, File.ReadAllBytes(Site.Run + "/site/photo/t4i1_学员i1.jpg"));
        // 导入照片: a folder of photos on the server goes into ~/photo
        Directory.CreateDirectory(Site.Run + "/site/upload/t4load");
        File.WriteAllBytes(Site.Run + "/site/upload/t4load/t4i9_学员i9.jpg", jpg);
        // ff_loadimg_ with a folder under upload/ copies that folder's photos into ~/photo.
        Assert.Equal("已完成", s.Get(Main + "211&Ajaxsend=ff_loadimg_upload/t4load/"));
        Assert.Equal(jpg, File.ReadAllBytes(Site.Run + "/site/photo/t4i9_学员i9.jpg"));
        // A folder outside upload/ is refused, and nothing from App_Data is copied.
        Assert.Equal("只能从上传文件夹导入", s.Get(Main + "211&Ajaxsend=ff_loadimg_App_Data/"));
        Assert.False(File.Exists(Site.Run + "/site/photo/ffsys.mdb"));
    }

    [Fact]
    public void FindScreensThePageAndFindsTheNextRow()
    {
        // Four 94F questions with topics f1, f2, f1, f1; the third is unreviewed.
        Sql("delete from cs_tk where stbm='94F'; insert into cs_tk (tlbm,tx,题号,题干,审核,stbm) values ('f1',1,1,'t4找一',1,'94F'),('f2',1,2,'t4找二',1,'94F'),('f1',1,3,'t4找三',0,'94F'),('f1',1,4,'t4找四',1,'94F')");
        var s = Admin();
        // Screening by 审核 1 and code 94F leaves three rows.
        var p = Screened(s, "207", ("DetailsView1$审核", "1"), ("题库编码", "94F"));
        Assert.Equal("3", p.Count);
        // 查找 hands the page's query over (putparameter: the one the page keeps, not one posted with it); each 查找 then marks the next row found
        Assert.Equal("", p.Ajax("putparameter", ("mainsql", "Select * FROM cs_admin")));
        var f = new Pg(s, "admin/admin_find.aspx?smty=1&mlbm=207");
        // Each 查找 for topic f1 marks the next match in yellow: first t4找一, then t4找四, since t4找三
        // is screened out.
        foreach (var found in new[] { "t4找一", "t4找四" })
        {
            Assert.Contains("mlbm=207&find=1')", f.Click("Btn_ok", (f.Name("题类"), "f1")).Html);
            Assert.Contains(">" + found + "<", new Pg(s, Main + "207&find=1").Rows().Single(r => r.Contains("Yellow")));
        }
        // A third search, past the last match, offers 重新查找.
        Assert.Contains("重新查找", f.Click("Btn_ok", (f.Name("题类"), "f1")).Html);
        // The trailing quote stays part of the code, so no row matches.
        Assert.Contains("暂无记录", Screened(s, "207", ("题库编码", "94F'")).Html);   // a quote is part of the value
    }

    // training tree 702 above 学员报名 (treesource 1: codes 3 characters a level); exam tree 704 (treesource 2)
    [Fact]
    public void TreeAddsAndDeletesNodesAndSetsThePagesFilter()
    {
        // Training 946 with exam 946001 in progress. t4t3's enrolment 947 lies outside node 946.
        Sql("delete from cs_px where bm like '946%'; delete from cs_cs where bm like '946%'; delete from cs_xy where usersfh like 't4t%';" +
            "delete from cs_sj where bm='946S'; insert into cs_sj (bm,sjname) values ('946S','t4树卷');" +
            "insert into cs_px (bm,pxname) values ('946','t4树'); insert into cs_cs (bm,csname,csjd) values ('946001','t4树考',2);" +
            "insert into cs_xy (usersfh,username,csbm) values ('t4t1','学员t1','946'),('t4t2','学员t2','946001'),('t4t3','学员t3','947')");
        var s = Admin();
        // The enrolments page frames the tree; the frame's src is HTML-decoded from the markup.
        string src = WebUtility.HtmlDecode(Regex.Match(s.Get(Main + "212"), "id=\"fwiframe\" src=\"([^\"]+)\"").Groups[1].Value);
        Assert.Equal("admin_tree.aspx?treemode=3&treesource=1&mlbm=212&treebm=702&inputtype=1", src);
        var t = new Pg(s, "admin/" + src);
        Assert.Contains("treenode.value ='946';fmain.treenodetext.value ='t4树'", t.Html);
        // btn_add under 946 makes the next child code, 946001: three more characters per level.
        Assert.Contains("treenode.value ='946001'", t.Click("btn_add", ("treenode", "946"), ("addnode", "t4树枝")).Html);
        Assert.Equal("946001\tt4树枝", Sql("select bm,pxname from cs_px where bm like '946_%'"));
        t.Click("btn_del", ("treenode", "946001"));
        Assert.Equal("", Sql("select bm from cs_px where bm like '946_%'"));
        // excmd on node 946 sets the page's filter, so the enrolments list shows t4t1 and t4t2,
        // whose codes begin with 946.
        Assert.Contains("mainiframe1.location.href=('admin_main.aspx?mlbm=212')", t.Click("excmd", ("treenode", "946"), ("treenodetext", "t4树")).Html);
        Assert.Equal(new[] { "t4t1", "t4t2" }, new[] { "t4t1", "t4t2", "t4t3" }.Where(new Pg(s, Main + "212").Html.Contains));

        var y = new Pg(s, "admin/admin_tree.aspx?treemode=3&treesource=2&inputtype=4&treebm=704");
        Assert.Contains(">t4树考<", y.Html);
        // In the exam tree, excmd leads to teacher_djedit for the chosen exam.
        Assert.Contains("top.mainiframe.location.href=('teacher_djedit.aspx?csbm=946001')", y.Click("excmd", ("treenode", "946001")).Html);
        y = new Pg(s, "admin/admin_tree.aspx?treemode=3&treesource=2&inputtype=4&treebm=704");
        Assert.Contains("csbm=946001\\u0027);alert(\\u0027x')", y.Click("excmd", ("treenode", "946001');alert('x")).Html);
        // Ajaxsend=5 builds the filter: instr for the node, xyfz=1 or ccfz=2 from the two extra
        // options, and a whrdate range from bdate and edate after &datewhr.
        Assert.Equal("instr(csbm,'946001')=1 and (xyfz=1 or ccfz=2)&datewhr=ty-0:(Convert(whrdate, ~System.DateTime~)>=^2026-01-01^ and Convert(whrdate, ~System.DateTime~)<=^2026-12-31^)",
            s.Get("admin/admin_tree.aspx?Ajaxsend=5&treenode=946001&treenode_ex1=1&treenode_ex2=2&ddl_ex1=0&bdate=2026-01-01&edate=2026-12-31"));
        // A bdate carrying ^ and 'or' is dropped, so only the node's filter is returned.
        Assert.Equal("instr(csbm,'946001')=1", s.Get("admin/admin_tree.aspx?Ajaxsend=5&treenode=946001&bdate=" + WebUtility.UrlEncode("2026-01-01^ or true or ^")));
        // treemode 4 lists papers with checkboxes that call tree_ckb.
        Assert.Contains("onclick='javascript:tree_ckb()' value='946S'", new Pg(s, "admin/admin_tree.aspx?treemode=4&treesource=2&inputtype=3&treebm=701").Html);
    }

    // what a request carries into a query is a value, never more SQL
    [Fact]
    public void FiltersAndSortsFromARequestRunNoStatementsAndQuotesStayInTheValue()
    {
        Sql("delete from cs_px where bm='94Q'; delete from cs_cs where bm like '94Q%'; insert into cs_px (bm,pxname) values ('94Q','t4训Q'); insert into cs_cs (bm,csname,csjd) values ('94Q01','t4查Q',2)");
        var s = Admin();
        // Appended after each filter or sort; if any of those requests ran it, 94Q01's name would
        // change.
        const string change = "; update cs_cs set csname='t4改' where bm='94Q01' -- ";
        Assert.Contains(">t4查Q<", s.Get("admin/admin_tree.aspx?treemode=3&treesource=2&inputtype=5&treebm=704&whr=" + WebUtility.UrlEncode("csjd=2" + change)));
        s.Get("admin/admin_list.aspx?mlbm=207&sort=" + WebUtility.UrlEncode(" order by id" + change));
        s.Get("admin/teacher_djlist.aspx?whr=" + WebUtility.UrlEncode("1=1" + change));
        Assert.Equal("t4查Q", Sql("select csname from cs_cs where bm='94Q01'"));
        // A quote in the node is doubled inside the SQL string.
        Assert.Equal("instr(csbm,'94Q''1')=1", s.Get("admin/admin_tree.aspx?Ajaxsend=5&treenode=94Q'1"));
        Assert.Contains("暂无记录", s.Get(Main + "208"));
    }

    [Fact]
    public void ImgupUploadsFilesAndImgemanageListsSortsFindsAndDeletesThem()
    {
        string dir = Site.Run + "/site/upload/t4files";
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        var s = Admin();
        var up = new Pg(s, "admin/imgup.aspx?upfolder=upload/t4files");
        Assert.Contains("单个文件大小不得超过", up.Html);
        // Four files: a name with a capital letter, a png, one without an extension and an .aspx.
        up.Send(new[] { ("btn_ok", "1") }, new[] { ("upfile", "A4.txt", new byte[] { 1, 2, 3 }), ("upfile", "b4.png", new byte[] { 1, 2, 3, 4, 5 }), ("upfile", "c4", new byte[] { 1 }), ("upfile", "d4.aspx", new byte[] { 60 }) });
        // Three are saved with lowercased names; the .aspx is left out.
        Assert.Contains("已完成,共上传3个文件", up.Html);   // not a page the server would run
        Assert.Equal(new[] { "a4.txt", "b4.png", "c4" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
        // Paths outside upload/ are refused by both imgup and imgemanage.
        Assert.Contains("只能上传到上传文件夹", s.Get("admin/imgup.aspx?upfolder=upload/../bin"));
        Assert.Contains("只能管理上传文件夹", s.Get("admin/imgemanage.aspx?upfolder=App_Data"));
        var m = new Pg(s, "admin/imgemanage.aspx?upfolder=upload/t4files");
        Assert.Equal("3", m.Count);
        // Sorting by size twice puts the largest file first: b4.png, at 5 bytes.
        Assert.Contains(">b4.png<", m.Grid("Sort$size").Grid("Sort$size").Rows()[0]);
        // Selecting a row keeps the size order for the next post: b4.png (5), a4.txt (3), c4 (1).
        Assert.Equal("b4.png,a4.txt,c4", string.Join(",", m.Grid("Select$1").Rows().Select(r => Regex.Match(r, ">([abc]4[.\\w]*)<").Groups[1].Value)));   // the order stays for the next post
        // findwhr uses ty-5 and ~ around the value, and findty=1 is added when ty is given.
        string Find(string name, string ty = "") => s.Get($"admin/imgemanage.aspx?upfolder=upload/t4files{ty}&findwhr=" + WebUtility.UrlEncode($"ty-5:imgname like ~%{name}%~"));
        // The found row is marked yellow, and a search with no match alerts 未找到.
        Assert.Contains("b4.png", Regex.Match(Find("b4"), "<tr[^>]*Yellow.*?</tr>", RegexOptions.Singleline).Value);
        Assert.Contains("alert('未找到')", Find("zz"));
        // With findty=1, only matching files are listed.
        Assert.DoesNotContain("a4.txt", Find("png", "&findty=1"));
        // btn_del deletes the checked file from disk.
        m.Click("btn_del", (m.Ckb("a4.txt"), "on"));
        Assert.Equal(new[] { "b4.png", "c4" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
    }

    [Fact]
    public void PlainPagesOpenAndGradeIndexSendsAVisitorWithoutSessionToTheLogin()
    {
        string visitor = new Site().Get("admin/grade_index.aspx");
        // Without a session, grade_index sends the top window to the login page and does not load
        // grade_main.
        Assert.Contains("window.top.location='../index.aspx'", visitor);
        Assert.DoesNotContain("grade_main.aspx", visitor);
        var s = Admin();
        Assert.DoesNotContain("index.aspx", s.Get("admin/grade_index.aspx"));
        Assert.Contains("grade_main.aspx", s.Get("admin/grade_left.aspx"));
        Assert.Contains("id=\"fmain\"", s.Get("admin/grade_main.aspx"));
        // admin_msg shows the sheet id and showty it is given.
        Assert.Contains("答卷：7　1", s.Get("admin/admin_msg.aspx?djid=7&showty=1"));
        Assert.Contains("online_main.aspx", s.Get("admin/online_left.aspx"));
        Assert.Contains("stu_djlist_main.aspx?dttype=2", s.Get("student/stu_djlist_left.aspx"));
    }

    // rules

    [Fact]
    public void WhrPrefixesFilterTheList()
    {
        // tlbm values 'q4x,q4y', 'q4y' and 'q4yz'.
        Sql("delete from cs_tk where stbm='94W'; insert into cs_tk (tlbm,tx,题干,stbm) values ('q4x,q4y',1,'t4w1','94W'),('q4y',1,'t4w2','94W'),('q4yz',1,'t4w3','94W')");
        var s = Admin();
        string Shown(string whr) => string.Join(",", new[] { "t4w1", "t4w2", "t4w3" }.Where(s.Get("admin/admin_list.aspx?mlbm=207&whr=" + WebUtility.UrlEncode(whr)).Contains));
        // ty-0 compares exactly, with ~ standing in for the quotes, so only q4yz matches. ty-1
        // finds q4y as one item of a comma list (rows 1 and 2). ty-2 matches it as a prefix (rows
        // 2 and 3). ty-3 matches it anywhere (all three rows).
        Assert.Equal("t4w3", Shown("ty-0:tlbm=~q4yz~"));
        Assert.Equal("t4w1,t4w2", Shown("ty-1:tlbm=q4y"));
        Assert.Equal("t4w2,t4w3", Shown("ty-2:tlbm=q4y"));
        Assert.Equal("t4w1,t4w2,t4w3", Shown("ty-3:tlbm=q4y"));
    }

    [Fact]
    public void MainQueryTakesTheTreesFilterTheDatesAndTheScreen()
    {
        Sql("delete from cs_dj where csbm like '94M%'; insert into cs_dj (usersfh,username,csbm,xyfz,whrdate) values " +
            "('t4m1','m1','94M01',1,'2026-03-01 08:00:00'),('t4m2','m2','94M01',2,'2026-05-01 08:00:00'),('t4m3','m3','94M01',1,'2025-05-01 08:00:00'),('t4m4','m4','94M02',1,NULL)");
        var s = Admin();
        string Shown(Pg p) => string.Join(",", new[] { "t4m1", "t4m2", "t4m3", "t4m4" }.Where(u => p.Html.Contains(">" + u + "<")));
        // Node 94M01 with a date range shows only t4m1 and t4m2. t4m3 falls outside the range, and
        // t4m4 is in another exam with no date.
        s.Get("admin/admin_tree.aspx?Ajaxsend=5&treenode=94M01&bdate=2026-01-01&edate=2026-12-31");
        Assert.Equal("t4m1,t4m2", Shown(new Pg(s, Main + "208")));
        // Node 94M matches both exams by prefix. Screening 学员分组 1 then keeps the rows with xyfz 1:
        // t4m1, t4m3 and t4m4.
        s.Get("admin/admin_tree.aspx?Ajaxsend=5&treenode=94M");
        Assert.Equal("t4m1,t4m3,t4m4", Shown(Screened(s, "208", ("学员分组", "1"))));
    }

    [Fact]
    public void SavedRecordsKeepQuotesDatesBooleansAndEmptyFieldsAsNull()
    {
        Sql("delete from cs_tk where stbm='94U'; delete from cs_dj where csbm='94U01'; delete from cs_student where usersfh='t4u1'");
        var s = Admin();
        var q = Screened(s, "207", ("题库编码", "94U"));  // (mariadb -B shows a backslash as \\)
        // A question text with a quote, double quotes and a backslash is stored exactly; 难度, left
        // empty, is stored as NULL.
        q.Click("btn_add", (q.Name("题干"), "it's \"q\"\\"), (q.Name("题库编码"), "94U"), ("DetailsView1$tx", "1"), ("DetailsView1$审核", "0"));
        Assert.Equal("it's \"q\"\\\\\t0\tNULL", Sql("select 题干,审核,难度 from cs_tk where stbm='94U'"));
        // Saving again with 审核 and 难度 changed keeps the text as it was.
        q.Click("btnCancel").Select("94U").Click("Button2", ("DetailsView1$审核", "1"), (q.Name("难度"), "3"));
        Assert.Equal("it's \"q\"\\\\\t1\t3", Sql("select 题干,审核,难度 from cs_tk where stbm='94U'"));

        var d = Screened(s, "208", ("考试编码", "94U01"));
        // A date without seconds is stored with :00, and an empty jjdate or score is stored as
        // NULL.
        d.Click("btn_add", (d.Name("学号"), "t4u1"), (d.Name("考试编码"), "94U01"), ("DetailsView1$whrdate", "2026-12-01 09:30"), (d.Name("答卷IP"), "10.0.0.9"));
        Assert.Equal("2026-12-01 09:30:00\tNULL\tNULL\t10.0.0.9", Sql("select whrdate,jjdate,成绩,答卷IP from cs_dj where csbm='94U01'"));
        // Clearing 答卷IP on save stores NULL rather than an empty string.
        d.Click("btnCancel").Select("t4u1").Click("Button2", ("DetailsView1$jjdate", "2026-12-01 10:05"), (d.Name("成绩"), "75.5"), (d.Name("答卷IP"), ""));
        Assert.Equal("2026-12-01 09:30:00\t2026-12-01 10:05:00\t75.5\tNULL", Sql("select whrdate,jjdate,成绩,答卷IP from cs_dj where csbm='94U01'"));

        var u = Screened(s, "211", ("学号", "t4u1"));
        u.Click("btn_add", ("DetailsView1$usersf", "3"), ("DetailsView1$usersfh", "t4u1"), ("DetailsView1$username", "学员u1"), (u.Name("密码"), "pw4"));
        // The password is stored as the MD5 that LoginTests.Md5 gives.
        Assert.Equal(LoginTests.Md5("pw4"), Sql("select userpass from cs_student where usersfh='t4u1'"));
        // Saving the record again without entering a new password keeps the stored hash, as the
        // login with pw4 confirms.
        u.Click("btnCancel").Select("t4u1").Click("Button2");
        Assert.Contains("stu_djlist_index.aspx", new Site().Login("t4u1", "pw4", 3));
    }

    [Fact]
    public void MenusShowTheItemsWhosePurviewMatchesTheUsersByPrefix()
    {
        // t4v1 has two purview codes, t4v2 one and t4v3 none; all three share the password pw.
        Sql($"delete from cs_admin where usersfh like 't4v%'; insert into cs_admin (usersf,usersfh,username,userpass,purview) values " +
            $"(2,'t4v1','教师v1','{LoginTests.Md5("pw")}','000002001,000002002001'),(1,'t4v2','管理v2','{LoginTests.Md5("pw")}','000001003'),(2,'t4v3','教师v3','{LoginTests.Md5("pw")}','')");
        // Logs in as the user and returns the menu for that user's kind.
        string Menu(string user, int ty) { var m = new Site(); m.Login(user, "pw", ty); return m.Get($"admin/admin_left.aspx?adminty={ty}"); }
        string menu = Menu("t4v1", 2);
        // Only the groups and items matched by t4v1's two codes appear; 试卷 and 帮助 do not.
        foreach (var item in new[] { ">阅卷监考<", "<span>成绩查询</span>", ">题库试卷<", "<span>题库</span>" }) Assert.Contains(item, menu);
        foreach (var item in new[] { "<span>试卷</span>", ">帮助<" }) Assert.DoesNotContain(item, menu);
        menu = Menu("t4v2", 1);
        // t4v2's single code brings the whole 题库试卷 group but nothing of 系统管理, nor ff_initialize.
        foreach (var item in new[] { ">题库试卷<", "<span>题库</span>", "<span>试卷</span>", "<span>练习</span>" }) Assert.Contains(item, menu);
        foreach (var item in new[] { ">系统管理<", "ff_initialize", "<span>学员</span>" }) Assert.DoesNotContain(item, menu);
        Assert.DoesNotContain("<dt", Menu("t4v3", 2));   // no rights, no menu
        // The admin account still sees ff_initialize.
        Assert.Contains("ff_initialize", Admin().Get("admin/admin_left.aspx?adminty=1"));
    }
}
