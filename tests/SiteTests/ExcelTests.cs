/*
 * Tests the site's spreadsheet paths end to end with an admin session: they fetch the template or
 * export an answer names, fill data rows with NPOI, upload the workbook through page forms, and
 * check the resulting rows in the database. Fetch, Upload and Ajax carry that traffic, and Fill,
 * Row and Column read and write the sheet layout. That layout has field names, captions and type
 * tags in its first three rows and data from the fourth row on. Test data is kept to usersfh
 * values starting t5 and codes starting 95, and Clean deletes exactly those before and after every
 * test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

// Excel templates, exports and imports (admin_left ff_outallmb/ff_loadall, imgup loadallmb, admin_main Outmb/Savedate/Loaddate,
// online_main Savedate) on rows of their own: usersfh t5*, codes 95*.
public class ExcelTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own session, logged in as
    /// admin by the constructor.
    /// </summary>
    readonly Site admin = new Site();

    public ExcelTests()
    {
        // Cleaning before the login also clears rows that an earlier, aborted run left behind.
        Clean();
        admin.Login("admin", "admin", 1);
    }

    public void Dispose() => Clean();

    static void Clean() => Site.Sql("delete from cs_student where usersfh like 't5%'; delete from cs_xy where usersfh like 't5%'; delete from cs_px where bm like '95%'; delete from cs_cs where bm like '95%'; delete from cs_stjg where bm like '95%'");

    // The file an answer url:..\upload\x.xls or top:..\upload\x.xls names, as the browser fetches it.
    HSSFWorkbook Fetch(string answer)
    {
        // The pattern requires an upload-folder path with an .xls name, so a server error message
        // fails here rather than as a file-format error.
        Assert.Matches(@"^(url|top):\.\.\\upload\\.+\.xls$", answer);
        return new HSSFWorkbook(new MemoryStream(admin.Http.GetByteArrayAsync(answer.Substring(7).Replace('\\', '/')).Result));
    }

    /// <summary>
    /// Appends with '&amp;' when the page already has a query, e.g.
    /// "admin/admin_main.aspx?mlbm=211" gives "…?mlbm=211&amp;Ajaxsend=GridView1_Outmb".
    /// </summary>
    static string WithAjax(string page, string cmd) => page + (page.Contains('?') ? "&" : "?") + "Ajaxsend=" + cmd;

    // Clicks an Ajaxsend button of a page: its form posted back with Ajaxsend=cmd.
    string Ajax(string page, string cmd) => admin.PostBack(WithAjax(page, cmd), new(), admin.Get(page));

    // Sends a file with the page's form (multipart): to Ajaxsend=cmd as ajaxcmd does, else through imgup's 确定 button.
    string Upload(string page, string field, string name, byte[] data, string cmd = null)
    {
        var form = new MultipartFormDataContent();
        // Copies every hidden input of a fresh GET so the postback carries the page's state
        // fields; the pattern expects name, id and value in that order.
        foreach (Match m in Regex.Matches(admin.Get(page), "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
        // Without a command the post only acts as a button click if it carries btn_ok with the
        // button's exact caption, including its full-width space.
        if (cmd == null) form.Add(new StringContent("确　定"), "btn_ok");
        form.Add(new ByteArrayContent(data), field, name);
        return admin.Http.PostAsync(cmd == null ? page : WithAjax(page, cmd), form).Result.Content.ReadAsStringAsync().Result;
    }

    static byte[] Bytes(IWorkbook wb) { var ms = new MemoryStream(); wb.Write(ms); return ms.ToArray(); }

    /// <summary>
    /// Row is one-based like the sheet's row labels, so row 4 is the first data row under the three
    /// header rows.
    /// </summary>
    static void Fill(ISheet sh, int row, params object[] cells)
    {
        IRow r = sh.GetRow(row - 1) ?? sh.CreateRow(row - 1);
        // Only double, DateTime and string values work: any other type reaches the string cast and
        // throws, so numbers are passed as 3.0 rather than 3. A null creates no cell, which keeps
        // the later values in their columns.
        for (int c = 0; c < cells.Length; c++)
            if (cells[c] is double d) r.CreateCell(c).SetCellValue(d);
            else if (cells[c] is DateTime t)
            {
                ICell cell = r.CreateCell(c);
                cell.SetCellValue(t);
                // A date needs a date format or it is stored as a bare serial number.
                cell.CellStyle = sh.Workbook.CreateCellStyle();
                cell.CellStyle.DataFormat = sh.Workbook.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm");
            }
            else if (cells[c] != null) r.CreateCell(c).SetCellValue((string)cells[c]);
    }

    /// <summary>
    /// Cells lists only the cells that exist, so skipped columns drop out; a missing row gives an
    /// empty array.
    /// </summary>
    static string[] Row(ISheet sh, int row) => sh.GetRow(row - 1)?.Cells.Select(c => c.ToString()).ToArray() ?? new string[0];

    static string[] Column(ISheet sh, string field)
    {
        // Finds the column whose first-row text is exactly field; if no header matches, First
        // throws.
        int c = sh.GetRow(0).Cells.First(x => x.ToString() == field).ColumnIndex;
        // Reads data rows from index 3 up to LastRowNum, so index i of the result is sheet row
        // i+4. For LastRowNum 5 the count is 3 (rows 3, 4 and 5), and a headers-only sheet
        // (LastRowNum 2) yields none; absent cells give "".
        return Enumerable.Range(3, Math.Max(0, sh.LastRowNum - 2)).Select(i => sh.GetRow(i)?.GetCell(c)?.ToString() ?? "").ToArray();
    }

    /// <summary>
    /// The refusal text the server returns for a wrong extension or an oversized file.
    /// </summary>
    const string Refused = "文件类型或者文件大小超出１Ｍ或者文件类型不对";

    [Fact]
    public void TemplateFilledInIsImportedAndExportedBack()
    {
        var mb = Fetch(Ajax("admin/admin_main.aspx?mlbm=211", "GridView1_Outmb"));
        ISheet sh = mb.GetSheet("cs_student");
        // Row 1 of a template holds the field names and row 2 holds the captions.
        Assert.Equal(new[] { "usersf", "usersfh", "username", "gzdw", "UserPass", "purview", "userlbm", "regtype" }, Row(sh, 1));
        Assert.Equal(new[] { "身份", "学号", "姓名" }, Row(sh, 2).Take(3));
        // Row 3 tags each column's input type.
        Assert.Equal(new[] { "[##]", "[文本]" }, Row(sh, 3).Take(2));
        Fill(sh, 4, 3.0, "t5e1", "测试一", "单位一", "pw1");
        // The upper-case T5E2 is stored as t5e2, as the query below shows.
        Fill(sh, 5, 3.0, "T5E2", "测试二", "单位二", "pw2");

        string answer = Upload("admin/admin_main.aspx?mlbm=211", "FileUpload1", "students.xls", Bytes(mb), "GridView1_Loaddate");
        Assert.Contains("function SetPorgressBar(", answer);
        // Both rows are new, so the count shows 2 inserted and 0 updated.
        Assert.Contains("EndTrans('处理完成。共插入2条记录,更新0条记录')", answer);
        Assert.Equal("t5e1\t测试一\t单位一\nt5e2\t测试二\t单位二", Site.Sql("select usersfh,username,gzdw from cs_student where usersfh like 't5%' order by usersfh"));

        answer = Ajax("admin/admin_main.aspx?mlbm=211", "GridView1_Savedate");
        Assert.Equal(@"top:..\upload\ffload(cs_student).xls", answer);
        sh = Fetch(answer).GetSheet("cs_student");
        // The export also holds other students, so the test rows are located by position, not
        // assumed to come first.
        int at = Array.IndexOf(Column(sh, "usersfh"), "t5e1");
        Assert.True(at >= 0);
        Assert.Equal(new[] { "t5e1", "t5e2" }, Column(sh, "usersfh").Skip(at).Take(2));
        Assert.Equal(new[] { "测试一", "测试二" }, Column(sh, "username").Skip(at).Take(2));
        Assert.Equal(new[] { "单位一", "单位二" }, Column(sh, "gzdw").Skip(at).Take(2));
        // The exported password is the stored hash, in the same md5_ form that LoginTests.Md5
        // produces.
        Assert.Equal(LoginTests.Md5("pw2"), Column(sh, "UserPass")[at + 1]);
    }

    [Fact]
    public void WrongFileTypeOrSizeIsRefusedWithItsMessage()
    {
        string answer = Upload("admin/admin_main.aspx?mlbm=211", "FileUpload1", "t5.txt", System.Text.Encoding.UTF8.GetBytes("usersfh\nt5x1"), "GridView1_Loaddate");
        Assert.Contains(Refused, answer);
        Assert.DoesNotContain("处理完成", answer);
        // 1,100,000 bytes exceeds 1 MB (1,048,576 bytes), so even a correctly named .xls is
        // refused.
        Assert.Contains(Refused, Upload("admin/admin_main.aspx?mlbm=211", "FileUpload1", "t5.xls", new byte[1100000], "GridView1_Loaddate"));
        // Neither refused upload may insert a row.
        Assert.Equal("0", Site.Sql("select count(*) from cs_student where usersfh like 't5%'"));
    }

    [Fact]
    public void OutallmbWritesTheTemplateOfEveryTableThenTheData()
    {
        LoginTests.AddStudent("t5o1", "pw");
        string answer = admin.Get("admin/admin_left.aspx?Ajaxsend=ff_outallmb(0)");
        // Argument 0 asks for empty templates only.
        Assert.Equal(@"url:..\upload\xlzdload(模板).xls", answer);
        var wb = Fetch(answer);
        var tables = Site.SysSql("select tword from ff_listxm where lb=2 and datatype=1 order by bh").Split('\n');
        // A 说明 sheet comes first, then one sheet per table listed in ff_listxm, in bh order.
        Assert.Equal(new[] { "说明" }.Concat(tables), Enumerable.Range(0, wb.NumberOfSheets).Select(i => wb.GetSheetName(i)));
        Assert.StartsWith("1、表格前三行为表头区", Row(wb.GetSheet("说明"), 1)[0]);
        Assert.Equal(new[] { "bm", "bh", "stjg", "yn" }, Row(wb.GetSheet("cs_stjg"), 1));
        Assert.Equal(new[] { "[文本]", "[##]", "[文本]", "[是(否)]" }, Row(wb.GetSheet("cs_stjg"), 3));
        // LastRowNum 2 means only the three header rows exist, so argument 0 exports no data even
        // though t5o1 is present.
        Assert.Equal(2, wb.GetSheet("cs_student").LastRowNum);

        // Argument 1 fills the same sheets with table data.
        wb = Fetch(admin.Get("admin/admin_left.aspx?Ajaxsend=ff_outallmb(1)"));
        Assert.Contains("admin", Column(wb.GetSheet("cs_admin"), "usersfh"));
        Assert.Contains("管理员", Column(wb.GetSheet("cs_admin"), "username"));
        Assert.Contains("t5o1", Column(wb.GetSheet("cs_student"), "usersfh"));
        Assert.Contains(LoginTests.Md5("pw"), Column(wb.GetSheet("cs_student"), "UserPass"));
    }

    // A workbook from ff_outallmb(0) with rows of its own in cs_student, cs_px and cs_stjg.
    HSSFWorkbook AllTemplate(string name)
    {
        var wb = Fetch(admin.Get("admin/admin_left.aspx?Ajaxsend=ff_outallmb(0)"));
        // The leading space, upper case, empty gzdw and plain password exercise the normalisations
        // checked in LoadallmbImportsEverySheetWithItsProgress.
        Fill(wb.GetSheet("cs_student"), 4, 3.0, " T5L1", name, null, "pw1");
        // A password that already starts with md5_ is expected to be stored unchanged.
        Fill(wb.GetSheet("cs_student"), 5, 3.0, "t5l2", "乙", "单位乙", "md5_ABC");
        Fill(wb.GetSheet("cs_px"), 4, "95L", "培训" + name);
        // The seven nulls push the date into the tenth column, where the cs_cs template places
        // bdate.
        Fill(wb.GetSheet("cs_cs"), 4, "95L01", "考试" + name, null, null, null, null, null, null, null, new DateTime(2025, 3, 4, 8, 30, 0));
        Fill(wb.GetSheet("cs_stjg"), 4, "95L", 1.0, "1:2", "是");
        // A null stjg must come out as NULL, and 是/否 become 1/0.
        Fill(wb.GetSheet("cs_stjg"), 5, "95L", 2.0, null, "否");
        return wb;
    }

    [Fact]
    public void LoadallmbImportsEverySheetWithItsProgress()
    {
        // Without cmd, Upload presses imgup's confirm button; smty=1 imports every sheet at once.
        string answer = Upload("admin/imgup.aspx?smty=1", "upfile", "mine.xls", Bytes(AllTemplate("甲")));
        Assert.Contains("function SetPorgressBar(", answer);
        Assert.Contains("<script>BeginTrans('开始导入,请稍候...');</script>", answer);
        Assert.Contains("<script>SetPorgressBar(100);</script>", answer);
        Assert.Contains("<script>EndTrans('已完成');</script>", answer);
        // Besides importing, the upload is kept as temp.xls in the upload folder.
        Assert.True(File.Exists(Site.Run + "/site/upload/temp.xls"));
        // usersfh lowercased without spaces, UserPass hashed unless it is one, 是/否 → true/false
        Assert.Equal($"t5l1\t甲\t{LoginTests.Md5("pw1")}\nt5l2\t乙\tmd5_ABC", Site.Sql("select usersfh,username,userpass from cs_student where usersfh like 't5%' order by usersfh"));
        Assert.Equal("培训甲", Site.Sql("select pxname from cs_px where bm='95L'"));
        Assert.Equal("考试甲\t2025-03-04 08:30:00", Site.Sql("select csname,bdate from cs_cs where bm='95L01'"));
        Assert.Equal("1\t1:2\t1\n2\tNULL\t0", Site.Sql("select bh,stjg,yn from cs_stjg where bm='95L' order by bh"));
        // Every imported cs_stjg row must receive an xh value even though the sheet supplies none.
        Assert.Equal("0", Site.Sql("select count(*) from cs_stjg where bm='95L' and xh is null"));
    }

    [Fact]
    public void LoadallImportsTempXlsSkippingUsersThatExist()
    {
        // The pre-existing t5l1 has name 学员t5l1 and password old; after the import both must be
        // unchanged.
        LoginTests.AddStudent("t5l1", "old");
        var wb = AllTemplate("新名");
        // The apostrophe in the key checks that such a value imports intact.
        Fill(wb.GetSheet("cs_student"), 6, 3.0, "t5l'3", "丙", null, "123");
        // smty=0 with upfolder=upload and the name temp.xls should only store the file; ff_loadall
        // then imports it.
        Assert.Contains("已完成", Upload("admin/imgup.aspx?smty=0&upfolder=upload", "upfile", "temp.xls", Bytes(wb)));
        string answer = admin.Get("admin/admin_left.aspx?Ajaxsend=ff_loadall");
        Assert.Contains("SetPorgressBar(100);", answer);
        Assert.EndsWith("已完成", answer);
        // t5l'3 sorts first because an apostrophe orders before the digit 1.
        Assert.Equal($"t5l'3\t丙\t{LoginTests.Md5("123")}\nt5l1\t学员t5l1\t{LoginTests.Md5("old")}\nt5l2\t乙\tmd5_ABC",
            Site.Sql("select usersfh,username,userpass from cs_student where usersfh like 't5%' order by usersfh"));
        // Unlike students, the cs_px row is overwritten with the new name.
        Assert.Equal("培训新名", Site.Sql("select pxname from cs_px where bm='95L'"));
        Assert.Equal("1\t1\n2\t0", Site.Sql("select bh,yn from cs_stjg where bm='95L' order by bh"));
    }

    [Fact]
    public void LoaddateUpdatesUsersThatExistInsertsTheRestAndReadsYesNoAndDates()
    {
        LoginTests.AddStudent("t5d1", "old");
        var wb = Fetch(Ajax("admin/admin_main.aspx?mlbm=211", "GridView1_Outmb"));
        // Unlike ff_loadall, Loaddate updates the existing t5d1, so the result reads 1 inserted, 1
        // updated.
        Fill(wb.GetSheetAt(0), 4, 3.0, "T5D1", "改名", "新单位", "new");
        Fill(wb.GetSheetAt(0), 5, 3.0, "t5d2", "新人", null, "md5_ABC");
        Assert.Contains("共插入1条记录,更新1条记录", Upload("admin/admin_main.aspx?mlbm=211", "FileUpload1", "a.xls", Bytes(wb), "GridView1_Loaddate"));
        Assert.Equal($"t5d1\t改名\t新单位\t{LoginTests.Md5("new")}\nt5d2\t新人\tNULL\tmd5_ABC",
            Site.Sql("select usersfh,username,gzdw,userpass from cs_student where usersfh like 't5%' order by usersfh"));

        wb = Fetch(Ajax("admin/admin_main.aspx?mlbm=202", "GridView1_Outmb"));
        Fill(wb.GetSheetAt(0), 4, "95D01", "日期格", null, null, null, null, null, null, null, new DateTime(2025, 3, 4, 8, 30, 0));
        // The same date column given as text must import to the same datetime form as a date cell.
        Fill(wb.GetSheetAt(0), 5, "95D02", "文本日期", null, null, null, null, null, null, null, "2025-03-05 09:00");
        Assert.Contains("共插入2条记录", Upload("admin/admin_main.aspx?mlbm=202", "FileUpload1", "c.xls", Bytes(wb), "GridView1_Loaddate"));
        Assert.Equal("95D01\t2025-03-04 08:30:00\n95D02\t2025-03-05 09:00:00", Site.Sql("select bm,bdate from cs_cs where bm like '95D%' order by bm"));

        wb = Fetch(Ajax("admin/admin_main.aspx?mlbm=205", "GridView1_Outmb"));
        Assert.Equal("cs_stjg", wb.GetSheetName(0));
        Fill(wb.GetSheetAt(0), 4, "95D", 1.0, "1:1", "是");
        Fill(wb.GetSheetAt(0), 5, "95D", 2.0, "2:1", "否");
        Assert.Contains("共插入2条记录,更新0条记录", Upload("admin/admin_main.aspx?mlbm=205", "FileUpload1", "b.xls", Bytes(wb), "GridView1_Loaddate"));
        Assert.Equal("1\t1:1\t1\n2\t2:1\t0", Site.Sql("select bh,stjg,yn from cs_stjg where bm='95D' order by bh"));
        var sh = Fetch(Ajax("admin/admin_main.aspx?mlbm=205", "GridView1_Savedate")).GetSheetAt(0);
        int at = Array.IndexOf(Column(sh, "bm"), "95D");
        Assert.Equal(new[] { "1:1", "2:1" }, Column(sh, "stjg").Skip(at).Take(2));
        // On export the stored 1/0 turn back into 是/否.
        Assert.Equal(new[] { "是", "否" }, Column(sh, "yn").Skip(at).Take(2));
    }

    // The monitor lists cs_xy rows of a training's exams joined with cs_student, cs_dj and cs_online.
    static void AddCandidate()
    {
        // The cs_xy row's csbm holds the training code 95M, while the exports below expect the
        // exam code 95M01 in their csbm column.
        Site.Sql("insert into cs_px (bm,pxname) values ('95M','t5培训'); insert into cs_cs (bm,csname) values ('95M01','t5考试');"
            + "insert into cs_student (usersf,usersfh,username,gzdw) values (3,'t5m1','监考生','t5单位'); insert into cs_xy (usersfh,username,csbm,xyfz,xyxh) values ('t5m1','监考生','95M',7,1)");
    }

    [Fact]
    public void OnlineMainSavedateExportsTheMonitorList()
    {
        AddCandidate();
        string answer = Ajax("admin/online_main.aspx", "GridView1_Savedate");
        Assert.Equal(@"top:..\upload\ffload.xls", answer);
        var sh = Fetch(answer).GetSheetAt(0);
        Assert.Equal("ff_cj", sh.SheetName);
        Assert.Equal(new[] { "usersfh", "username", "gzdw", "csbm", "xyfz" }, Row(sh, 1).Take(5));
        Assert.Equal(new[] { "学号", "姓名" }, Row(sh, 2).Take(2));
        int at = Array.IndexOf(Column(sh, "usersfh"), "t5m1");
        Assert.True(at >= 0);
        Assert.Equal(new[] { "监考生", "t5单位", "95M01", "7" }, new[] { "username", "gzdw", "csbm", "xyfz" }.Select(f => Column(sh, f)[at]));
    }

    [Fact]
    public void GradeQueryExportsTheColumnsTickedInItsHeader()
    {
        AddCandidate();
        // Takes the grade-query page from the admin menu's link rather than hard-coding it; the
        // next line pins what it resolves to.
        string page = "admin/" + Regex.Match(admin.Get("admin/admin_left.aspx?adminty=1"), "href=\"([^\"]+)\"[^>]*><span>成绩查询").Groups[1].Value;
        Assert.Equal("admin/admin_main.aspx?Headertype=0&mlbm=301", page);
        // Ticking header checkboxes named GridView1$ctl02$<field> limits the export to those
        // columns, so exactly usersfh and username come back.
        string answer = admin.PostBack(WithAjax(page, "GridView1_Savedate"), new() { ["GridView1$ctl02$usersfh"] = "on", ["GridView1$ctl02$username"] = "on" }, admin.Get(page));
        var sh = Fetch(answer).GetSheetAt(0);
        Assert.Equal(new[] { "usersfh", "username" }, Row(sh, 1));
        Assert.Equal(new[] { "学号", "姓名" }, Row(sh, 2));
        Assert.Equal("监考生", Column(sh, "username")[Array.IndexOf(Column(sh, "usersfh"), "t5m1")]);
    }

    [Fact]
    public void SavedateFillsTheTemplateThePageRowNames()
    {
        AddCandidate();
        var mb = new HSSFWorkbook();
        // The custom template's first row is a title, then field names; the null leaves column C
        // empty, so Row reads back three values.
        Fill(mb.CreateSheet("名单"), 1, "t5名单", "usersfh", null, "username");
        Directory.CreateDirectory(Site.Run + "/site/images/xls");
        File.WriteAllBytes(Site.Run + "/site/images/xls/t5mb.xls", Bytes(mb));
        try
        {
            // Points student list 211 and the ff_cj monitor list at the custom template, so both
            // pages fill it with their own rows.
            Site.SysSql("update ff_listxm set xlsmb='t5mb.xls' where (lb=2 and bm='211') or tword='ff_cj'");
            foreach (string page in new[] { "admin/admin_main.aspx?mlbm=211", "admin/online_main.aspx" })
            {
                var sh = Fetch(Ajax(page, "GridView1_Savedate")).GetSheet("名单");
                Assert.Equal(new[] { "t5名单", "usersfh", "username" }, Row(sh, 1));
                Assert.Equal(new[] { "学号", "姓名" }, Row(sh, 2));
                int at = Array.IndexOf(Column(sh, "usersfh"), "t5m1");
                Assert.True(at >= 0, page);
                Assert.Equal("监考生", Column(sh, "username")[at]);
            }
        }
        finally
        {
            // Restores the system table and removes the file even when an assertion fails, so
            // other tests still get the default layout.
            Site.SysSql("update ff_listxm set xlsmb=NULL where xlsmb='t5mb.xls'");
            File.Delete(Site.Run + "/site/images/xls/t5mb.xls");
        }
    }
}
