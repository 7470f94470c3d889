/*
 * Runs a question-answering page. On first load it picks a paper, builds or reloads an ordered
 * list of question ids (the stb string), and renders the questions as HTML. On later postbacks it
 * saves answers, auto-marks a hand-in, or stores manual marks. The stb list is kept in
 * ViewState["stb"], and for an existing record (djid) also in the stb column of the djkname table,
 * so postbacks work from the same list. sjnr builds an index string stjg, which save_check, handin
 * and pjsave split to pair the posted fields st0, st1 and so on with dt_sj rows in order. Most
 * state sits in shared protected fields, so Page_Load must set dtr_cs, sjlb, stsource and whr
 * before getdt_sj, getstb or the saving methods run.
 */
using System;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// IRequiresSessionState gives the page Session access. It reads login identity (usersfh, usersf)
/// from Session and sets the dtzt flag there: 1 when a paper is shown, 0 on exit.
/// </summary>
public class stu_dj_main : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected Panel Panel1;
    protected Button Button1;
    protected Button Button2;
    protected Panel Panel2;
    protected Button btn_exit01;
    protected Button btn_exit02;
    protected HtmlForm fmain;
    protected string usersfh;
    protected string username;
    protected string s;
    protected string sql;
    protected string str;
    protected string stb;
    protected string stb_A;
    protected string stxh;
    protected string lb;
    protected string ip;
    protected string pxbm;
    protected string csbm;
    protected string lxbm;
    protected string sjbm;
    protected string stbm;
    protected string stsource;
    protected string stjg;
    protected string smty;
    /// <summary>
    /// Table holding answer records: ff_mj when dttype or djkty is 1, otherwise cs_dj. Every read
    /// or write of stb, 答卷, 判卷 and 成绩 goes through it.
    /// </summary>
    protected string djkname;
    protected string whr;
    /// <summary>
    /// Posted action code: 4 hands in, 5 saves manual marks, and any other positive value saves
    /// answers through save_check.
    /// </summary>
    protected int Ajaxsend;
    protected int dttype;
    protected int dtzt;
    /// <summary>
    /// Set to 1 when the cs_cs row has an stjg structure, so questions are drawn by getstb. Set to
    /// 0 when the whole filtered source table forms the paper. Stored in ViewState across
    /// postbacks.
    /// </summary>
    protected int sjlb;
    protected int id;
    protected int xyid;
    /// <summary>
    /// Id of the answer record in djkname. When it is 0, handin keeps exit_2 results in ViewState
    /// instead of updating the table.
    /// </summary>
    protected int djid;
    protected int xyfz;
    protected int xyxh;
    protected int xh;
    protected int tx;
    protected int stzs;
    protected int i;
    /// <summary>
    /// Time values in seconds. cslong is cs_cs.cslong minutes × 60, cslong_r is the time remaining,
    /// and cslong_out is set only for dttype 0.
    /// </summary>
    protected int cslong;
    protected int cslong_u;
    protected int cslong_r;
    protected int cslong_in;
    protected int cslong_out;
    protected int stjgbh;
    protected int dsty;
    protected double pfbz;
    protected double cj;
    protected string[] sjz;
    protected string[] djm;
    protected string[] djm_st;
    protected string[] djm_da;
    /// <summary>
    /// Per-type answer and mark arrays. sjnr replaces them for each question type, and they are
    /// indexed by position within that type.
    /// </summary>
    protected string[] djm_dj;
    protected string[] djm_pj;
    protected string[] djm_cj;
    protected string[] am;
    protected string[] am1;
    protected string[] am2;
    protected bool copyyn;
    /// <summary>
    /// Question rows of the current paper, in the same order as the stb id list. handin reads
    /// answer keys from it by running question index.
    /// </summary>
    protected DataTable dt_sj;
    protected DataTable dt;
    protected DataRow dtr;
    /// <summary>
    /// Row joining cs_cs, cs_sj and, with a record, the djkname row. Its SQL is kept in
    /// ViewState["str_cs"] so postbacks re-read the same row.
    /// </summary>
    protected DataRow dtr_cs;
    protected DataRow dtr_xy;
    protected object obj;
    protected DbClass MyClass = new DbClass();

    /// <summary>
    /// Doubles single quotes for use inside SQL string literals, so it's becomes it''s. Backslashes
    /// are also doubled when MyClass.contype isn't 1. Null comes back as null.
    /// </summary>
    private string sqlstr(string value)
    {
        if (value == null)
        {
            return null;
        }
        if (MyClass.contype != 1)
        {
            value = value.Replace("\\", "\\\\");
        }
        return value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Convert.ToInt16 of a missing parameter returns 0, so dttype 0 is the default mode.
        dttype = Convert.ToInt16(Request["dttype"]);
        int djkty = Convert.ToInt16(Request["djkty"]);
        djkname = dttype == 1 || djkty == 1 ? "ff_mj" : "cs_dj";
        djid = Convert.ToInt32(Request["djid"]);
        //答卷只由本人作答和查看，评卷(dttype=4)只由管理员和教师
        if (Convert.ToString(Session["usersfh"]) == "" || (djid != 0 && (dttype == 4 ? Convert.ToInt16(Session["usersf"]) == 3 : !MyClass.djchk(djkname, djid, Convert.ToString(Session["usersfh"])))))
        {
            // Response.Redirect ends the response here, so nothing below runs for a refused
            // request.
            Response.Redirect("../index.aspx");
        }
        if (IsPostBack)
        {
            // Posted smty and Ajaxsend choose what this postback does. exit_1 returns before any
            // state is rebuilt.
            smty = Convert.ToString(Request["smty"]) ?? "";
            Ajaxsend = Convert.ToInt16(Request["Ajaxsend"]);
            if (smty == "exit_1")
            {
                return;
            }
            // Restores what the first load saved: sjlb, stsource, whr and the dtr_cs query. dt_sj
            // is then rebuilt from the saved stb list, so the posted st fields line up with its
            // rows.
            sjlb = Convert.ToInt16(ViewState["sjlb"]);
            stsource = Convert.ToString(ViewState["stsource"]);
            whr = Convert.ToString(ViewState["whr"]);
            dtr_cs = MyClass.getdtr(Convert.ToString(ViewState["str_cs"]), null, 0);
            dt_sj = getdt_sj();
            if (smty == "exit_2")
            {
                // exit_2 switches to dttype 2, the mode that shows keys and marks, and then runs
                // handin. For exit_2, handin writes no score to the response.
                dttype = 2;
                handin();
                return;
            }
            if (Ajaxsend == 4)
            {
                handin();
                // Response.End stops page rendering, so the client receives only the text handin
                // wrote.
                Response.End();
                return;
            }
            if (Ajaxsend == 5)
            {
                pjsave();
                Response.End();
                return;
            }
            if (Ajaxsend > 0)
            {
                // save_check replies 已保存 when the code is 1, and a summary of unanswered questions
                // for any other code.
                save_check(Ajaxsend);
                Response.End();
            }
            return;
        }
        btn_exit01.Attributes.Add("onclick", "this.form.target='';return exit_click();");
        btn_exit02.Attributes.Add("onclick", "this.form.target='';return exit_click();");
        xyid = Convert.ToInt32(Request["xyid"]);
        csbm = Convert.ToString(Request["csbm"]);
        pxbm = Convert.ToString(Request["pxbm"]);
        // An empty or missing xyfz becomes -1. A missing xyxh becomes 0 through the prepended "0";
        // for example, "7" parses as "07", which is 7.
        xyfz = (Request["xyfz"] ?? "") == "" ? -1 : Convert.ToInt32(Request["xyfz"]);
        xyxh = Convert.ToInt32("0" + Request["xyxh"]);
        stzs = Convert.ToInt32(Request["stzs"]);
        // The Session value wins, and the request value is used only when the session entry is
        // null.
        usersfh = (Session["usersfh"] ?? Request["usersfh"]).ToString();
        username = (Session["username"] ?? Request["username"]).ToString();
        btn_exit01.Attributes.Add("onclick", "this.form.target='';return exit_click();");
        btn_exit02.Attributes.Add("onclick", "this.form.target='';return exit_click();");
        // dttype 3 works from a cs_lx code passed in csbm. The code is kept in lxbm, and csbm is
        // shortened by three characters when longer than six, so 9 characters become 6.
        if (dttype == 3)
        {
            lxbm = csbm;
            if (csbm.Length > 6)
            {
                csbm = csbm.Substring(0, csbm.Length - 3);
            }
            // Matches the cs_lx rows whose bm starts with cs_cs.bm. The LIKE pattern is built with
            // + when contype is 1 and with CONCAT otherwise.
            sql = "Select *,cs_sj.bm as sj_bm,cs_cs.bm as cs_bm FROM (cs_cs INNER JOIN cs_lx on cs_lx.bm like " + (MyClass.contype == 1 ? "cs_cs.bm+'%'" : "CONCAT(cs_cs.bm,'%')") + ") LEFT JOIN cs_sj on cs_lx.lxjbm=cs_sj.bm where cs_lx.bm='" + sqlstr(lxbm) + "'";
            ViewState["str_cs"] = sql;
            dtr_cs = MyClass.getdtr(sql, null, 0);
            // source null or 0 selects cs_tk, and any other value selects cs_st. stbm uses the
            // row's stbm first, then sj_bm for cs_st, else the first three characters of cs_bm;
            // Substring throws if cs_bm is shorter than three.
            stsource = dtr_cs["source"] == DBNull.Value || Convert.ToInt16(dtr_cs["source"]) == 0 ? "cs_tk" : "cs_st";
            stbm = dtr_cs["stbm"] != DBNull.Value ? Convert.ToString(dtr_cs["stbm"]) : stsource == "cs_st" ? Convert.ToString(dtr_cs["sj_bm"]) : Convert.ToString(dtr_cs["cs_bm"]).Substring(0, 3);
            whr = getwhr(stsource, stbm);
            // This path always lists the whole filtered table, ordered by tx, 题号, xh, id. sjlb
            // stays 0 and is never put in ViewState, which reads back as 0 on postback.
            sql = "select * from " + stsource + ((whr ?? "") != "" ? " where " + whr : "") + " order by tx,题号,xh,id";
            dt_sj = MyClass.getdt(sql, null);
            ViewState["whr"] = whr;
            ViewState["stb"] = sjdttostb(dt_sj);
            stzs = dt_sj.Rows.Count;
            djm_dj = new string[stzs];
            djm_pj = new string[stzs];
            djm = djm_dj;
            Session["dtzt"] = 1;
        }
        else
        {
            if (djid != 0)
            {
                // With a record id, the query joins that djkname row, so its stb, 答卷, 判卷, 成绩 and
                // dates come back in dtr_cs. dttype 0 joins cs_sj through csjbm; other types use
                // mcjbm.
                sql = "Select *,cs_sj.bm as sj_bm,cs_cs.bm as cs_bm FROM (cs_cs LEFT JOIN cs_sj on cs_cs." + (dttype == 0 ? "csjbm" : "mcjbm") + "=cs_sj.bm)  LEFT JOIN  " + djkname + " on cs_cs.bm=" + djkname + ".csbm where  " + djkname + ".id=" + djid;
            }
            else
            {
                sql = "Select *,cs_sj.bm as sj_bm,cs_cs.bm as cs_bm FROM  cs_cs LEFT JOIN cs_sj on cs_cs." + (dttype == 0 ? "csjbm" : "mcjbm") + "=cs_sj.bm where cs_cs.bm='" + sqlstr(csbm) + "'";
            }
            ViewState["str_cs"] = sql;
            dtr_cs = MyClass.getdtr(sql, null, 0);
            if (djid != 0)
            {
                // An existing record overrides xyid, csbm and cj taken from the request.
                xyid = dtr_cs["xyid"] == DBNull.Value ? 0 : Convert.ToInt32(dtr_cs["xyid"]);
                cj = dtr_cs["成绩"] == DBNull.Value ? 0 : Convert.ToDouble(dtr_cs["成绩"]);
                csbm = dtr_cs["cs_bm"].ToString();
            }
            dtr_xy = MyClass.getdtr("Select * FROM  cs_xy where id=" + xyid, null, 0);
            sjlb = dtr_cs["stjg"] == DBNull.Value ? 0 : 1;
            ViewState["sjlb"] = sjlb;
            if (sjlb == 1)
            {
                // A structure number is needed only while no stb is stored. The order is: the
                // stjgbh request parameter, then the cs_xy row, then a redirect to stu_jglist.aspx
                // if cs_stjg has entries under this stjg prefix, otherwise 0.
                if (djid == 0 || dtr_cs["stb"] == DBNull.Value)
                {
                    if (Request["stjgbh"] != null)
                    {
                        stjgbh = Convert.ToInt16(Request["stjgbh"]);
                    }
                    else if (dtr_xy["stjgbh"] != DBNull.Value)
                    {
                        stjgbh = Convert.ToInt16(dtr_xy["stjgbh"]);
                    }
                    else if (MyClass.getidobj("select id from cs_stjg where bm like '" + dtr_cs["stjg"] + "%'", null) != null)
                    {
                        Response.Redirect("stu_jglist.aspx?xyid=" + xyid + "&djid=" + djid + "&csbm=" + csbm + "&pxbm=" + pxbm + "&xyfz=" + xyfz + "&xyxh=" + xyxh + "&dttype=" + dttype + "&djkty=" + djkty);
                    }
                    else
                    {
                        stjgbh = 0;
                    }
                }
            }
            // A new paper is chosen when there is no record, or when the record lacks its stored
            // paper: sj_bm for sjlb 0, stb for sjlb 1.
            if (djid == 0 || (sjlb == 0 && (dtr_cs["sj_bm"] == DBNull.Value || Convert.ToString(dtr_cs["sj_bm"]) == "")) || (sjlb == 1 && (dtr_cs["stb"] == DBNull.Value || Convert.ToString(dtr_cs["stb"]) == "")))
            {
                Random random = new Random();
                // Uses csjbm for dttype 0 or when mcjbm is null, else mcjbm. For example,
                // "P1,P2,P3" gives last 2, and Next(0, 3) returns index 0, 1 or 2. A single code
                // skips the draw.
                sjz = dtr_cs[dttype == 0 || dtr_cs["mcjbm"] == DBNull.Value ? "csjbm" : "mcjbm"].ToString().Split(',');
                int last = sjz.Length - 1;
                if (last > 0)
                {
                    sjbm = sjz[random.Next(0, last + 1)];
                }
                else
                {
                    sjbm = sjz[0];
                }
                if (djid != 0 && sjlb == 0)
                {
                    // Only sjlb 0 stores sjbm here. For sjlb 1, getstb writes sjbm together with
                    // stb.
                    MyClass.runsql("update " + djkname + " set sjbm='" + sjbm + "' where id=" + djid, null);
                }
            }
            else if (sjlb == 0)
            {
                sjbm = Convert.ToString(dtr_cs["sj_bm"]);
            }
            // sjbm stays null when an sjlb 1 record already has stb. In that case stsource comes
            // from the stb text in getdt_sj, and whr is left unset.
            if (sjbm != null)
            {
                stsource = dtr_cs["source"] == DBNull.Value || Convert.ToInt16(dtr_cs["source"]) == 0 ? "cs_tk" : "cs_st";
                stbm = dtr_cs["stbm"] != DBNull.Value ? Convert.ToString(dtr_cs["stbm"]) : stsource == "cs_st" ? Convert.ToString(dtr_cs["sj_bm"]) : Convert.ToString(dtr_cs["cs_bm"]).Substring(0, 3);
                whr = getwhr(stsource, stbm);
                ViewState["whr"] = whr;
            }
            // Must run after stsource and whr are set, because getdt_sj queries or draws from them
            // when no stb is stored.
            dt_sj = getdt_sj();
            if (dt_sj == null)
            {
                Response.End();
            }
            Session["dtzt"] = 1;
            // Example: cslong 90 gives 5400 seconds. With dttype 0, dsty 2 and bdate 10 minutes
            // ago, cslong_r is 5400 - 600 = 4800. dsty 1 with a record counts from whrdate
            // instead; otherwise the full time remains.
            if (Convert.ToInt16(dtr_cs["dsty"]) > 0 && dtr_cs["cslong"] != DBNull.Value)
            {
                dsty = Convert.ToInt16(dtr_cs["dsty"]);
                cslong = Convert.ToInt16(dtr_cs["cslong"]) * 60;
                if (dttype == 0 && dsty == 2 && dtr_cs["bdate"] != DBNull.Value)
                {
                    cslong_r = cslong - (int)(DateTime.Now - Convert.ToDateTime(dtr_cs["bdate"])).TotalSeconds;
                }
                else if (dsty == 1 && djid != 0 && dtr_cs["whrdate"] != DBNull.Value)
                {
                    cslong_r = cslong - (int)(DateTime.Now - Convert.ToDateTime(dtr_cs["whrdate"])).TotalSeconds;
                }
                else
                {
                    cslong_r = cslong;
                }
                if (dttype == 0)
                {
                    cslong_out = dtr_cs["cslong_out"] == DBNull.Value ? 0 : Convert.ToInt16(dtr_cs["cslong_out"]) * 60;
                }
            }
        }
        copyyn = Convert.ToBoolean(dtr_cs["copyyn"]);
        // Reads lxname from cs_lx for dttype 3, and csname from cs_cs otherwise. The script then
        // writes it into an element of the top frame, prefixed with 模拟考试_ for dttype 1.
        string name = MyClass.getidobj("Select " + (dttype == 3 ? "lx" : "cs") + "name FROM cs_" + (dttype == 3 ? "lx" : "cs") + " where bm='" + sqlstr(dttype == 3 ? lxbm : csbm) + "'", null).ToString();
        Response.Write("<script>window.top.topiframe.document.all.topmsg_csname.innerHTML ='" + (dttype == 1 ? "模拟考试_" : "") + name + "';</script>");
        addbtns();
    }

    /// <summary>
    /// Picks question ids of one type from stsource within whr, joining them with ';' into str1.
    /// The number taken goes to sl_g. It always returns true.
    /// </summary>
    private bool xt(string stsource, string whr, int tx, string tl, int sl, out int sl_g, out string str1)
    {
        // tl sets the extra filter. Empty adds none; text starting with "not" is used as a whole
        // condition (getstb's exclusion clause); anything else is a tlbm prefix. Only rows where
        // 审核 is true are selected, in id order.
        string query = "select * from " + stsource + " where true" + ((whr ?? "") != "" ? " and " + whr : "") + " and tx=" + tx + ((tl ?? "") == "" ? "" : tl.IndexOf("not") == 0 ? " and " + tl : " and tlbm like '" + tl + "%'") + " and 审核 order by id";
        DataTable table = MyClass.getdt(query, null);
        int count = table.Rows.Count;
        string[] ids = new string[count];
        int index = 0;
        sl_g = sl;
        foreach (DataRow row in table.Rows)
        {
            ids[index] = Convert.ToString(row["id"]);
            index++;
        }
        // sl 0 takes every row in id order. Otherwise the ids go through MyClass.getrandom and the
        // first min(sl, count) are kept, so sl 5 with 3 rows gives sl_g 3. No rows gives sl_g 0
        // and an empty str1.
        if (sl == 0)
        {
            str1 = string.Join(";", ids);
            sl_g = count;
        }
        else
        {
            ids = MyClass.getrandom(ids);
            sl_g = Math.Min(sl, count);
            str1 = string.Join(";", ids, 0, sl_g);
        }
        return true;
    }

    /// <summary>
    /// Builds the WHERE text that limits the question source. It combines an stbm prefix, a bjbm
    /// equality on csbm when the row's bjjg contains '$', and an OR list built from xtjg.
    /// </summary>
    public string getwhr(string stsource, string stbm)
    {
        string bjbm = dtr_cs["bjjg"] == DBNull.Value || Convert.ToString(dtr_cs["bjjg"]).IndexOf("$") < 0 ? "" : csbm;
        string result = (stbm ?? "") != "" ? "stbm like '" + stbm + "%'" : "";
        result += bjbm != "" ? (result != "" ? " and " : "") + " bjbm='" + sqlstr(bjbm) + "'" : "";
        string xtjg = dtr_cs["xtjg"] == DBNull.Value ? "" : dtr_cs["xtjg"].ToString();
        if (xtjg != "")
        {
            string cond = "";
            string[] parts = xtjg.Split(',');
            // Each comma part of xtjg is "tx", "[tl|tl]" or "tx-[tl|tl]". A type becomes tx=, and
            // each tl becomes a tlbm prefix test.
            foreach (string part in parts)
            {
                string item = "";
                string txPart = "";
                string tlPart = "";
                if (part.IndexOf('-') >= 0)
                {
                    string[] pieces = part.Split('-');
                    txPart = pieces[0];
                    tlPart = pieces[1].Replace("[", "").Replace("]", "");
                }
                else if (part.IndexOf('[') >= 0)
                {
                    tlPart = part.Replace("[", "").Replace("]", "");
                }
                else
                {
                    txPart = part;
                }
                if (txPart != "")
                {
                    item = item + "tx=" + txPart;
                }
                if (tlPart != "")
                {
                    string[] tls = tlPart.Split('|');
                    string tlCond = "";
                    foreach (string tl in tls)
                    {
                        tlCond = tlCond + " or tlbm like '" + tl + "%'";
                    }
                    // Substring(3) drops the leading " or" left by the loop, which leaves a
                    // leading space.
                    tlCond = tlCond.Substring(3);
                    if (tls.Length > 1)
                    {
                        tlCond = "(" + tlCond + ")";
                    }
                    item = item + (item != "" ? " and " : "") + tlCond;
                }
                cond = cond + " or " + item;
            }
            // Example: xtjg "1,2-[01|02]" yields "( tx=1 or tx=2 and ( tlbm like '01%' or tlbm
            // like '02%'))". AND binds tighter than OR, so each part stays a separate alternative.
            cond = cond.Substring(3);
            if (parts.Length > 1)
            {
                cond = "(" + cond + ")";
            }
            result = result + (result != "" ? " and " : "") + cond;
        }
        return result;
    }

    /// <summary>
    /// Builds dt_sj from a stored or new stb. On postback the stb saved in ViewState at first load
    /// is required. Otherwise the record's stb is used, else a new list: the whole filtered table
    /// for sjlb 0, or a getstb draw for sjlb 1. Also resets stzs and sizes djm_dj and djm_pj to the
    /// row count.
    /// </summary>
    public DataTable getdt_sj()
    {
        if (sjlb == 0)
        {
            stb = IsPostBack ? ViewState["stb"].ToString() : djid != 0 && dtr_cs["stb"] != DBNull.Value ? Convert.ToString(dtr_cs["stb"]) : null;
            if (stb == null)
            {
                dt_sj = MyClass.getdt("select * from " + stsource + ((whr ?? "") != "" ? " where " + whr : "") + " order by tx,题号,xh,id", null);
                stb = sjdttostb(dt_sj);
            }
            else
            {
                dt_sj = MyClass.stbtosjdt(stb);
                // The first @/A field of stb is the source table name.
                stsource = Regex.Split(stb, "@/A")[0];
            }
        }
        else
        {
            stb = IsPostBack ? ViewState["stb"].ToString() : djid != 0 && dtr_cs["stb"] != DBNull.Value ? Convert.ToString(dtr_cs["stb"]) : getstb();
            stsource = Regex.Split(stb, "@/A")[0];
            dt_sj = MyClass.stbtosjdt(stb);
        }
        // stb is saved only on first load; postbacks reuse that value.
        if (!IsPostBack)
        {
            ViewState["stb"] = stb;
        }
        stzs = dt_sj.Rows.Count;
        djm_dj = new string[stzs];
        djm_pj = new string[stzs];
        return dt_sj;
    }

    /// <summary>
    /// Turns the rows of the dt_sj field into stb text; both callers fill dt_sj just before
    /// calling. Example: cs_tk rows of tx 1 with ids 5 and 7, then tx 3 with id 9, give
    /// "cs_tk@/A3@/A/1_2_5;7/3_1_9". Returns null when there are no rows.
    /// </summary>
    public string sjdttostb(DataTable sj_dt)
    {
        stzs = dt_sj.Rows.Count;
        int count = 0;
        if (stzs == 0)
        {
            return null;
        }
        string result = stsource + "@/A" + stzs + "@/A";
        string groups = "";
        string ids = "";
        foreach (DataRow row in dt_sj.Rows)
        {
            // Rows come ordered by tx, so each change of the shared tx field closes one group. The
            // final group is appended after the loop.
            if (tx != Convert.ToInt16(row["tx"]) && row["tx"] != null)
            {
                if (count > 0)
                {
                    groups = groups + "/" + tx + "_" + count + "_" + ids.Substring(0, ids.Length - 1);
                }
                tx = Convert.ToInt16(row["tx"]);
                count = 0;
                ids = "";
            }
            count++;
            ids = ids + Convert.ToInt32(row["id"]) + ";";
        }
        groups = groups + "/" + tx + "_" + count + "_" + ids.Substring(0, ids.Length - 1);
        result += groups;
        // With a record, the list and the chosen sjbm are stored so later loads reuse this paper.
        if (djid != 0)
        {
            MyClass.runsql("update " + djkname + " set stb='" + result + "' ,sjbm='" + sjbm + "' where id=" + djid, null);
        }
        return result;
    }

    /// <summary>
    /// Draws a paper from a structure and returns stb text in the same format as sjdttostb. Returns
    /// null when no structure is found. Reads stsource, whr and stjgbh, which Page_Load sets first.
    /// </summary>
    public string getstb()
    {
        stzs = 0;
        stjg = dtr_cs["stjg"].ToString();
        int count;
        string ids;
        // An stjg with '-' past position 0 holds the structures inline, separated by ';', and
        // stjgbh picks one (out of range falls back to 0). Otherwise stjg is a cs_stjg code
        // prefix, and the structure is the entry whose bh equals stjgbh.
        if (stjg.IndexOf("-") > 0)
        {
            string[] structures = Regex.Split(dtr_cs["stjg"].ToString(), ";");
            if (stjgbh >= structures.Length || stjgbh < 0)
            {
                stjgbh = 0;
            }
            stjg = structures[stjgbh];
        }
        else
        {
            object found = MyClass.getidobj("select stjg from cs_stjg where bm like '" + stjg + "%' and bh=" + stjgbh, null);
            stjg = found == null ? null : found.ToString();
        }
        if (stjg == null)
        {
            return null;
        }
        // Each comma part of a structure is "tx" (all of that type), "tx-n" (n drawn at random) or
        // "tx-n[tl:q|tl:q%]" (per-tlbm quotas out of n).
        am = stjg.Split(',');
        string groups = "";
        foreach (string part in am)
        {
            string[] pieces = part.Split('-');
            tx = Convert.ToInt16(pieces[0]);
            if (pieces.Length == 1)
            {
                xt(stsource, whr, tx, null, 0, out count, out ids);
                groups = groups + "/" + tx + "_" + count + "_" + ids;
                stzs += count;
            }
            else
            {
                string spec = pieces[1];
                if (spec.IndexOf("[") < 0)
                {
                    int total = Convert.ToInt16(spec);
                    xt(stsource, whr, tx, null, total, out count, out ids);
                    groups = groups + "/" + tx + "_" + count + "_" + ids;
                    stzs += count;
                }
                else
                {
                    int total = Convert.ToInt16(spec.Substring(0, spec.IndexOf("[")));
                    int remaining = total;
                    spec = spec.Substring(spec.IndexOf("[") + 1).Replace("]", "");
                    string[] items = spec.Split('|');
                    string all = "";
                    string rest = "not(false";
                    foreach (string item in items)
                    {
                        string[] pair = item.Split(':');
                        string tl = pair[0];
                        // A percent quota is taken of the group total and converted with
                        // Convert.ToInt16, which rounds half to even: 25% of 10 is 2.5, which
                        // becomes 2. Each quota is capped at what remains of the total.
                        int quota = pair[1].IndexOf("%") < 0 ? Convert.ToInt16(pair[1]) : Convert.ToInt16(Convert.ToDouble(pair[1].Replace("%", "")) / 100d * total);
                        if (quota > remaining)
                        {
                            quota = remaining;
                        }
                        xt(stsource, whr, tx, tl, quota, out count, out ids);
                        all = all + ";" + ids;
                        remaining -= count;
                        // rest collects the listed tlbm values, so the leftover draw excludes them
                        // by exact match, while the quotas above match them as prefixes.
                        rest = rest + " or tlbm='" + tl + "'";
                    }
                    rest += ")";
                    if (remaining > 0)
                    {
                        xt(stsource, whr, tx, rest, remaining, out count, out ids);
                        all = all + ";" + ids;
                    }
                    // all starts with ';', which Substring(1) removes before the combined ids go
                    // through getrandom. The group count written is total.
                    string[] shuffled = MyClass.getrandom(all.Substring(1).Split(';'));
                    ids = string.Join(";", shuffled);
                    groups = groups + "/" + tx + "_" + total + "_" + ids;
                    stzs += total;
                }
            }
        }
        stb = stsource + "@/A" + stzs + "@/A" + groups;
        if (djid != 0)
        {
            MyClass.runsql("update " + djkname + " set stb='" + stb + "' ,sjbm='" + sjbm + "' where id=" + djid, null);
        }
        return stb;
    }

    /// <summary>
    /// Adds one button per question type, in dt_sj order, each calling the page script showtx with
    /// its 1-based group index and tx. A final 全部 button passes the group count and 0. Example:
    /// types 1 and 3 give showtx(1,1), showtx(2,3) and showtx(2,0).
    /// </summary>
    public void addbtns()
    {
        int index = 0;
        int currentTx = 0;
        Control control;
        foreach (DataRow row in dt_sj.Rows)
        {
            if (currentTx != Convert.ToInt16(row["tx"]) && row["tx"] != null)
            {
                index++;
                currentTx = Convert.ToInt16(row["tx"]);
                string txname = Convert.ToString(MyClass.getidobj("select txname from cs_tx where bh=" + currentTx, null));
                control = new LiteralControl("<input type='Button' onclick=\"javascript:showtx(" + index + "," + currentTx + ")\" style='width: 70px' value='" + txname + "'/>");
                Panel1.Controls.Add(control);
                Panel1.Controls.Add(control);
            }
        }
        control = new LiteralControl("<input type='Button' onclick=\"javascript:showtx(" + index + ",0)\" style='width: 70px' value='全部'/>");
        Panel1.Controls.Add(control);
        Panel1.Controls.Add(control);
    }

    /// <summary>
    /// Writes the paper's HTML straight into the response, one table per question type, and uses
    /// tgnr for each question. For dttype 4 it first writes the record owner and an editable cclog
    /// field, and passes pflog on for remarks.
    /// </summary>
    public void sjnr()
    {
        Control button = new LiteralControl("<asp:Button Text = '按' ID = 'myButton2' commandargument = 'b' runat = 'server' />");
        Panel1.Controls.Add(button);
        xh = 0;
        int count = 0;
        int txxh = 0;
        tx = 0;
        stjg = "";
        string exstr = null;
        if (dttype == 4)
        {
            exstr = Convert.ToString(dtr_cs["pflog"]);
            Response.Write("<table width='100%' border='1' ><tr><td style='width: 450px'>");
            Response.Write("姓名:" + dtr_cs["username"] + "\u3000身份号:" + dtr_cs["usersfh"]);
            Response.Write("\u3000考场记录</td><td><input name='cclog' value='" + dtr_cs["cclog"].ToString() + "' style='width: 100%'/>");
            Response.Write("</td></tr></table>");
        }
        foreach (DataRow row in dt_sj.Rows)
        {
            // A change of tx closes the previous table and adds "/tx_count" to stjg. It also loads
            // the stored answers and marks for the new type.
            if (tx != Convert.ToInt16(row["tx"]) && row["tx"] != null)
            {
                if (tx != 0)
                {
                    Response.Write("</table>");
                    stjg = stjg + "/" + tx + "_" + count;
                }
                count = 0;
                txxh++;
                tx = Convert.ToInt16(row["tx"]);
                // Per-question standard score for this type under the row's pffabm scheme, which
                // defaults to "001".
                pfbz = MyClass.getid("Select pfbz FROM cs_tx where pffabm='" + (dtr_cs["pffabm"] == DBNull.Value ? "001" : dtr_cs["pffabm"].ToString()) + "' and bh=" + tx, null);
                Response.Write("<table width='100%' cellspacing='8' cellpadding='0' id='tbl" + tx + "'>");
                if (djid != 0)
                {
                    if (dtr_cs["答卷"] != DBNull.Value)
                    {
                        // Stored 答卷 begins with "@/B", so index txxh (1-based) is this type's
                        // segment. Types below 4 separate answers with ';', others with "@/C".
                        // Each 判卷 segment is scorer]marks, so the part after ']' gives the marks.
                        djm_dj = Regex.Split(Regex.Split(dtr_cs["答卷"].ToString(), "@/B")[txxh], tx < 4 ? ";" : "@/C");
                    }
                    if (dtr_cs["判卷"] != DBNull.Value)
                    {
                        djm_pj = Regex.Split(Regex.Split(Regex.Split(dtr_cs["判卷"].ToString(), "@/B")[txxh], "]")[1], ";");
                    }
                }
                else if (smty == "exit_2")
                {
                    // Without a record, exit_2 reads the results handin just put in ViewState.
                    if (Convert.ToString(ViewState["djt_dj"]) != "")
                    {
                        djm_dj = Regex.Split(Regex.Split(ViewState["djt_dj"].ToString(), "@/B")[txxh], tx < 4 ? ";" : "@/C");
                    }
                    if (Convert.ToString(ViewState["djt_pj"]) != "")
                    {
                        djm_pj = Regex.Split(Regex.Split(Regex.Split(ViewState["djt_pj"].ToString(), "@/B")[txxh], "]")[1], ";");
                    }
                }
            }
            tgnr(row, txxh, tx, xh, count, exstr);
            xh++;
            count++;
        }
        Response.Write("</table>");
        // stjg ends as the total followed by "/tx_count" per group. Two type-1 questions and one
        // type-3 question give "3/1_2/3_1", the layout that save_check, handin and pjsave split.
        stjg = xh + stjg + "/" + tx + "_" + count;
    }

    /// <summary>
    /// Writes one question row: stem, pictures, an input matching tx, and, depending on dttype,
    /// key, mark and marking fields. xh is the running index across the paper; xh_a is the position
    /// within the type and indexes djm_dj and djm_pj.
    /// </summary>
    public void tgnr(DataRow dtr, int txxh, int tx, int xh, int xh_a, string exstr = null)
    {
        // Inputs are named st plus the running index, the names save_check and handin read back.
        stxh = "st" + xh;
        if (xh_a == 0)
        {
            // The heading numeral is the txxh-th character of the literal, so more than ten types
            // would go past its end.
            string title = "一二三四五六七八九十".Substring(txxh - 1, 1) + "、" + Convert.ToString(MyClass.getidobj("select txname from cs_tx where bh=" + tx, null));
            Response.Write("<tr ><td height='20' colspan='2' ><font color='#000000'><strong>" + title + "</strong></font></td></tr>");
            if (dttype == 4)
            {
                Response.Write("<tr><td></td><td><table width='100%' border='1' ><tr><td style='width: 300px'>");
                string pjr = Regex.Split(Regex.Split(dtr_cs["判卷"].ToString(), "@/B")[txxh], "]")[0];
                Response.Write("评分人 <input name='pjr" + tx + "' value='" + pjr + "'  size='6'/>");
                Response.Write("\u3000<input type='Button' name='nowuser' style='width: 80px' value='当前用户' onclick=\"pjr" + tx + ".value='" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(username)) + "'\" />");
                string key = "txex_" + tx;
                string remark = "";
                // Remarks are read from pflog entries of the form key:value|, the form pjsave
                // writes.
                if (exstr.IndexOf(key + ":") >= 0)
                {
                    remark = exstr.Substring(exstr.IndexOf(key + ":") + (key + ":").Length).Split('|')[0];
                }
                Response.Write("\u3000备注 </td><td><input name='txex_" + tx + "' value='" + remark + "' style='width: 100%'/>");
                Response.Write("</td></tr></table></td></tr>");
            }
        }
        // For dttype 2 and 4, the number is red when the question has an empty mark.
        Response.Write("<tr><td height='50' width='45'><font color='" + ((dttype == 2 || dttype == 4) && djm_pj[xh_a] == "" ? "#ff0000" : "#000000") + "'><strong>" + (xh_a + 1) + ".</strong></font></td><td height='50' class='menu_title' >" + dtr["题干"] + "</td></tr>");
        if (dtr["picture"] != DBNull.Value)
        {
            Response.Write("<tr><td height='50' width='30'></td><td height='50' class='menu_title' ><div id='system_logo'><img src='../showimg.aspx?source=" + stsource + "&field=picture&id=" + dtr["id"] + "' /></div></td></tr>");
        }
        if (Convert.ToString(dtr["p_picture"]) != "")
        {
            string[] pictures = Convert.ToString(dtr["P_picture"]).Split(',');
            for (i = 0; i < pictures.Length; i++)
            {
                Response.Write("<tr><td height='50' width='30'></td><td height='50' class='menu_title' ><div id='system_logo'><img src='../images/cst/" + pictures[i] + "' /></div></td></tr>");
            }
        }
        string[] options = Regex.Split(Convert.ToString(dtr["选项"]), "/&");
        int optionCount = options.Length;
        if (tx == 1)
        {
            for (int h = 1; h <= optionCount; h++)
            {
                Response.Write("<tr><td></td><td><input type='radio' name='" + stxh + "' value=" + h + " " + (djm_dj[xh_a] == h.ToString() ? "checked=1" : "") + "/>" + MyClass.numtoword(h.ToString()) + ". " + options[h - 1] + "</td></tr>");
            }
        }
        else if (tx == 2)
        {
            for (int h = 1; h <= optionCount; h++)
            {
                // A box is checked when its number occurs anywhere in the stored answer, so "1,3"
                // checks boxes 1 and 3.
                Response.Write("<tr><td></td><td><input type='checkbox' name='" + stxh + "' value= " + h + " " + ((djm_dj[xh_a] ?? "").Contains(h.ToString()) ? "checked=1" : "") + "/>" + MyClass.numtoword(h.ToString()) + ". " + options[h - 1] + "</td></tr>");
            }
        }
        else if (tx == 3)
        {
            Response.Write("<tr><td></td><td><input type='radio' name='" + stxh + "' value=1 " + (djm_dj[xh_a] == "1" ? "checked=1" : "") + "> 对\u3000\u3000<input type='radio' name='" + stxh + "' value=0 " + (djm_dj[xh_a] == "0" ? "checked=1" : "") + "> 错</td></tr>");
        }
        else if (tx == 4)
        {
            // One text box per "（）" in 题干: two markers split the text into three pieces, giving
            // two boxes. Each box is prefilled from the matching comma-separated part of the
            // stored answer.
            int blanks = Regex.Split(Convert.ToString(dtr["题干"]), "（）").Length - 1;
            for (i = 0; i < blanks; i++)
            {
                Response.Write("<tr><td></td><td><input type='text' style='width:100%;' name='" + stxh + "' value='" + ((djm_dj[xh_a] ?? "") != "" ? djm_dj[xh_a].Split(',')[i] : "") + "'></td></tr>");
            }
        }
        else if (tx > 4)
        {
            // Row count for the text area comes from cs_tx.srows, looked up by bm rather than bh.
            int rows = Convert.ToInt16(MyClass.getidobj("select srows from cs_tx where bm='" + tx + "'", null));
            Response.Write("<tr><td></td><td><textarea style='width:100%;' name='" + stxh + "'rows='" + rows + "'  >" + djm_dj[xh_a] + "</textarea></td></tr>");
        }
        if (dttype == 2 || dttype == 3 || dttype == 4)
        {
            string info = "";
            if (dtr["答案"] != DBNull.Value)
            {
                // Type 3 keys show as 对 or 错; other keys go through MyClass.numtoword.
                info = info + "答案:\u3000" + (Convert.ToInt16(dtr["tx"]) != 3 ? MyClass.numtoword(Convert.ToString(dtr["答案"])) : Convert.ToString(dtr["答案"]) == "1" ? "对" : "错") + "\u3000\u3000";
            }
            if (dttype != 4)
            {
                info = info + "得分:\u3000" + djm_pj[xh_a] + "\u3000\u3000";
            }
            if (dtr["参考"] != DBNull.Value && dtr["参考"].ToString().Trim() != "")
            {
                info = info + "参考:\u3000" + dtr["参考"];
            }
            Response.Write("<tr><td></td><td height='50' ><font color='#000000'><strong>" + info + "</strong></font></td></tr>");
        }
        if (dttype == 4)
        {
            Response.Write("<tr><td></td><td><table width='100%' border='1' ><tr><td style='width: 450px'>");
            // Score fields are named cj plus the running index, which pjsave reads back. The
            // button copies the type's standard score into the field.
            string cjName = "cj" + xh;
            Response.Write("得分 <input name='" + cjName + "' value='" + djm_pj[xh_a] + "'  size='5'/>");
            Response.Write("\u3000标准(参考)分 <input name='pfbz' value='" + pfbz + "'  size='5'/>");
            Response.Write("\u3000<input type='Button' name='givepfbz' style='width: 80px' value='给标准分' onclick='" + cjName + ".value=" + pfbz + "' />");
            string key = "stex_" + xh;
            string remark = "";
            if (exstr.IndexOf(key + ":") >= 0)
            {
                remark = exstr.Substring(exstr.IndexOf(key + ":") + (key + ":").Length).Split('|')[0];
            }
            Response.Write("\u3000备注</td><td><input name='stex_" + xh + "' value='" + remark + "' style='width: 100%'/>");
            Response.Write("</td></tr></table></td></tr>");
        }
    }

    /// <summary>
    /// Does nothing during an exit_2 postback. Otherwise it clears dtzt and sends the main frame to
    /// the list page for exit01, or swaps its two iframes for the other button, then ends the
    /// response.
    /// </summary>
    protected void exit_click(object sender, EventArgs e)
    {
        if (smty != "exit_2")
        {
            Session["dtzt"] = 0;
            if (((Button)sender).CommandName == "exit01")
            {
                Response.Write("<script>window.top.mainiframe.location='stu_djlist_index.aspx?dttype=" + dttype + "';</script>");
            }
            else
            {
                Response.Write("<script>window.top.mainiframe.document.getElementById('main_iframe1').style.display = '';window.top.mainiframe.document.getElementById('main_iframe2').style.display = 'none';</script>");
            }
            Response.End();
        }
    }

    /// <summary>
    /// Collects the posted answers into 答卷 without marking them. Example: stjg "3/1_2/3_1" with st0
    /// "2", st1 empty and st2 "1" stores "@/B2;@/B1" and lists position 2 of type 1 as empty.
    /// </summary>
    protected void save_check(int ty)
    {
        stjg = Convert.ToString(Request["stjg"]);
        string[] groups = stjg.Split('/');
        stzs = Convert.ToInt16(groups[0]);
        int groupCount = groups.Length - 1;
        string dj = "";
        xh = 0;
        int answered = 0;
        int empty = 0;
        string emptyList = "";
        for (int g = 1; g <= groupCount; g++)
        {
            tx = Convert.ToInt16(groups[g].Split('_')[0]);
            string txname = Convert.ToString(MyClass.getidobj("select txname from cs_tx where bh=" + tx, null));
            int count = Convert.ToInt16(groups[g].Split('_')[1]);
            string emptyItems = "";
            int emptyCount = 0;
            string[] txAnswers = new string[count];
            for (int o = 0; o < count; o++)
            {
                str = Request["st" + xh] ?? "";
                // ASP.NET joins repeated field values with commas, so a question counts as
                // answered only if something besides commas remains. Empty fill-in boxes post just
                // commas and count as empty.
                if (str.Replace(",", "") != "")
                {
                    answered++;
                    txAnswers[o] = str;
                }
                else
                {
                    empty++;
                    emptyCount++;
                    emptyItems = emptyItems + (o + 1) + ",";
                }
                xh++;
            }
            if (emptyCount > 0)
            {
                emptyList = emptyList + "\r" + txname + "：" + emptyItems;
            }
            // Spaces are removed from the whole joined text, including inside written answers.
            // Empty slots stay null and join as empty entries.
            dj = dj + "@/B" + string.Join(tx < 4 ? ";" : "@/C", txAnswers).Replace(" ", "");
        }
        MyClass.runsql("update " + djkname + " set 答卷='" + sqlstr(dj) + "' where id=" + djid, null);
        // ty 1 replies only 已保存; any other value replies with the answered and empty counts and
        // the empty positions per type.
        if (ty == 1)
        {
            Response.Write("已保存");
            return;
        }
        Response.Write("共作 " + answered + " 题，空 " + empty + " 题 ,空题如下：\r" + emptyList + "\r\r");
    }

    /// <summary>
    /// Builds 答卷 like save_check and also auto-marks it, producing 判卷 and the total cj. It then
    /// saves them, or keeps them in ViewState for exit_2 without a record, and otherwise writes cj
    /// as the response.
    /// </summary>
    protected void handin()
    {
        stjg = Convert.ToString(Request["stjg"]);
        string[] groups = stjg.Split('/');
        stzs = Convert.ToInt16(groups[0]);
        int groupCount = groups.Length - 1;
        string dj = "";
        string pj = "";
        xh = 0;
        cj = 0d;
        for (int g = 1; g <= groupCount; g++)
        {
            tx = Convert.ToInt16(groups[g].Split('_')[0]);
            int score = MyClass.getid("Select pfbz FROM cs_tx where pffabm='" + (dtr_cs["pffabm"] == DBNull.Value ? "001" : dtr_cs["pffabm"].ToString()) + "' and bh=" + tx, null);
            int count = Convert.ToInt16(groups[g].Split('_')[1]);
            string[] keys = new string[count];
            for (i = 0; i < count; i++)
            {
                // Keys are read from dt_sj by running index, so dt_sj order must match the stjg
                // groups; both come from the same stb.
                keys[i] = Convert.ToString(dt_sj.Rows[xh + i]["答案"]);
            }
            string[] txAnswers = new string[count];
            string[] marks = new string[count];
            for (int m = 0; m < count; m++)
            {
                str = Request["st" + xh] ?? "";
                if (str.Replace(",", "") != "")
                {
                    txAnswers[m] = str;
                    // cj adds the type score when the answer equals any '^'-separated alternative
                    // in the key. The mark in marks is set only when the answer equals the whole
                    // key.
                    cj += ("^" + keys[m] + "^").IndexOf("^" + txAnswers[m] + "^") >= 0 ? score : 0;
                    marks[m] = keys[m] == txAnswers[m] ? score.ToString() : "";
                }
                xh++;
            }
            dj = dj + "@/B" + string.Join(tx < 4 ? ";" : "@/C", txAnswers).Replace(" ", "");
            // Each 判卷 segment stores a fixed scorer label before ']', followed by the marks.
            pj = pj + "@/B计算机]" + string.Join(";", marks).Replace(" ", "");
        }
        if (djid != 0)
        {
            MyClass.runsql("update " + djkname + " set 答卷='" + sqlstr(dj) + "',判卷='" + pj + "',成绩=" + cj + ",jjdate=now(),交卷IP='" + sqlstr(Request.ServerVariables["REMOTE_ADDR"]) + "' where id=" + djid, null);
        }
        else if (smty == "exit_2")
        {
            ViewState["djt_dj"] = dj;
            ViewState["djt_pj"] = pj;
        }
        if (smty != "exit_2")
        {
            Response.Write(cj);
        }
    }

    /// <summary>
    /// Saves manual marking from the dttype 4 form. It sums the cj fields into 成绩, builds 判卷 as
    /// scorer]marks per type, and gathers the non-empty txex_ and stex_ remarks into pflog as
    /// key:value| entries.
    /// </summary>
    protected void pjsave()
    {
        stjg = Convert.ToString(Request["stjg"]);
        string[] groups = stjg.Split('/');
        stzs = Convert.ToInt16(groups[0]);
        int groupCount = groups.Length - 1;
        string pj = "";
        string pflog = "";
        xh = 0;
        cj = 0d;
        for (int g = 1; g <= groupCount; g++)
        {
            tx = Convert.ToInt16(groups[g].Split('_')[0]);
            string key = "txex_" + tx;
            if ((Request[key] ?? "") != "")
            {
                pflog = pflog + key + ":" + Request[key] + "|";
            }
            int count = Convert.ToInt16(groups[g].Split('_')[1]);
            string[] scores = new string[count];
            for (int k = 0; k < count; k++)
            {
                key = "stex_" + xh;
                if ((Request[key] ?? "") != "")
                {
                    pflog = pflog + key + ":" + Request[key] + "|";
                }
                string score = Convert.ToString(Request["cj" + xh]);
                if ((score ?? "") != "")
                {
                    // Scores are parsed with Convert.ToInt16, so each must be a whole number; a
                    // value like "2.5" throws.
                    cj += Convert.ToInt16(score);
                    scores[k] = score;
                }
                xh++;
            }
            string pjr = Convert.ToString(Request["pjr" + tx]);
            pj = pj + "@/B" + pjr + "]" + string.Join(";", scores).Replace(" ", "");
        }
        MyClass.runsql("update " + djkname + " set 判卷='" + sqlstr(pj) + "',成绩=" + cj + ",pflog='" + sqlstr(pflog) + "' where id=" + djid, null);
    }

    /// <summary>
    /// Resets the paper, answers, marks, score and dates of the record with this id, then blocks
    /// the request thread for 500 ms.
    /// </summary>
    public void clear(int id)
    {
        sql = "update " + djkname + " set sjbm=null,stb=null,答卷=null,判卷=null,成绩=null,jjdate=null,答卷IP=null,交卷IP=null where id=" + id;
        MyClass.runsql(sql, null);
        Thread.Sleep(500);
    }

    /// <summary>
    /// Resolves the local machine's own host name and returns its first IPv4 address, or "" if it
    /// has none.
    /// </summary>
    public static string GetClientIPv4()
    {
        foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
        {
            if (address.AddressFamily.ToString() == "InterNetwork")
            {
                return address.ToString();
            }
        }
        return "";
    }

    /// <summary>
    /// Splits "a-b" into two values with iptovalue. Any failure, including a missing '-', gives {0,
    /// 0}.
    /// </summary>
    public static long[] ipstrtoads(string IPrang)
    {
        try
        {
            long[] range = new long[2];
            string[] parts = IPrang.Split('-');
            range[0] = iptovalue(parts[0]);
            range[1] = iptovalue(parts[1]);
            return range;
        }
        catch
        {
            return new long[2];
        }
    }

    /// <summary>
    /// Packs the four dotted parts as a·10⁹ + b·10⁶ + c·10³ + d, so parts 1, 2, 3, 4 give
    /// 1002003004; numeric order matches address order. Any parse failure returns 0.
    /// </summary>
    public static long iptovalue(string IPstr)
    {
        try
        {
            string[] parts = IPstr.Split('.');
            return Convert.ToInt64(parts[0]) * 1000000000L + Convert.ToInt32(parts[1]) * 1000000 + Convert.ToInt32(parts[2]) * 1000 + Convert.ToInt32(parts[3]);
        }
        catch
        {
            return 0L;
        }
    }
}
