/*
 * Handles entry to an answer sheet: it reads request and session values, finds or creates the
 * caller's sheet row in the table named by djkname, then loads the exam and sheet data and points
 * mainiframe at stu_dj_main.aspx with the resolved ids. On a first load it can first reset a sheet
 * through clear. For dttype 0 it checks the client IP against ranges from cs_system and from the
 * exam row, enforces a late-entry limit, and binds the sheet to the first IP that opens it. A
 * failed check redirects to stu_msg.aspx or ../index.aspx, and the redirect ends the request.
 * ipstrtoads and iptovalue turn dotted IP text into longs that can be compared.
 */
using System;
using System.Data;
using System.Threading;

public partial class stu_dj_index :System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();

    protected int Ajaxsend;
    protected int dttype;
    protected int dtzt;


    protected int sjlb;
    protected int id;
    protected int xyid;
    protected int djid;
    protected int xyfz;
    protected int xyxh;
    protected int xh;
    protected int tx;
    protected int stzs;
    protected int i;
    protected int dsty;
    protected int cslong;
    protected int cslong_u;
    protected int cslong_r;
    protected int cslong_in;
    protected int stjgbh;

    protected double cj;
    protected string[] sjz;
    protected string[] djm;
    protected string[] djm_st;
    protected string[] djm_da;
    protected string[] djm_dj;
    protected string[] djm_pj;
    protected string[] djm_cj;
    protected string[] am;
    protected string[] am1;
    protected string[] am2;

    protected string usersfh;
    protected string username;
    protected string s;
    protected string sql;
    protected string str;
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
    /// Name of the answer-sheet table, either ff_mj or cs_dj, set in Page_Load; clear builds its
    /// SQL from it, so it must be set before clear runs.
    /// </summary>
    protected string djkname;
    protected string whr;

    protected DataTable dt_sj;
    protected DataTable dt;
    protected DataRow dtr;
    protected DataRow dtr_cs;
    protected DataRow dtr_xy;
    protected object obj;
    protected void Page_Load(object sender, EventArgs e)
    {

        Ajaxsend = Convert.ToInt16(Request["Ajaxsend"]);
        smty = Convert.ToString(Request["smty"])??"";
        // The exit_1 value returns before any session check, so mainiframe gets no src on this
        // request.
        if (smty == "exit_1")
        {
            return;
        }

            DateTime nowdate;
            nowdate = DateTime.Now;
            dttype = Convert.ToInt16(Request["dttype"]);
            int djkty = Convert.ToInt16(Request["djkty"]);
            // ff_mj is used when either dttype or djkty is 1, cs_dj otherwise; for example dttype
            // 0 with djkty 1 gives ff_mj.
            djkname = dttype == 1 || Convert.ToInt16(Request["djkty"]) == 1 ? "ff_mj" : "cs_dj";


            xyid = Convert.ToInt32(Request["xyid"]);
            djid = Convert.ToInt32(Request["djid"]);
            csbm = Convert.ToString(Request["csbm"]);
            pxbm = Convert.ToString(Request["pxbm"]);
            // A missing or empty xyfz becomes -1, and the sheet lookup below then matches rows
            // stored with xyfz=-1.
            xyfz = (Request["xyfz"] ?? "") == ""? -1 : Convert.ToInt32(Request["xyfz"]);
            // The leading "0" makes a missing xyxh parse as 0; "12" becomes "012", which parses as
            // 12.
            xyxh = Convert.ToInt32("0" + Request["xyxh"]);
            stzs = Convert.ToInt32(Request["stzs"]);

            ip = Request.ServerVariables.Get("Remote_Addr");
            // Convert.ToString of a null session value gives an empty string, so a visitor with no
            // usersfh is sent to the start page.
            if (Convert.ToString(Session["usersfh"]) == "")
            {
                Response.Redirect("../index.aspx");
            }
            usersfh = (Session["usersfh"] != null ? Session["usersfh"] : Request["usersfh"]).ToString();
            username = (Session["username"] != null ? Session["username"] : Request["username"]).ToString();
            // A non-zero djid from the request is kept only if djchk accepts it for this table and
            // user.
            if (djid != 0 && !MyClass.djchk(djkname, djid, usersfh))
            {
                Response.Redirect("../index.aspx");//只打开本人的答卷
            }

            if (!IsPostBack)
            {
                int clearid = Convert.ToInt32(Request["clearid"]);
                // After a reset the cleared sheet becomes the current djid, so the rest of the
                // load works on the emptied sheet.
                if (clearid > 0 && MyClass.djchk(djkname, clearid, usersfh))//只清除本人的答卷
                {
                    clear(clearid);
                    djid = clearid;
                }
            }
            // dttype 3 skips every lookup and check and only sets the mainiframe src at the end.
            if (dttype != 3)
            {

                if (djid == 0)
                {
                    // The test passes when the purview value is a leading part of either literal,
                    // for example the whole literal itself; otherwise no sheet is found or created
                    // and djid stays 0.
                    if ("000003001".IndexOf(Session["purview"].ToString()) == 0 || "000003002".IndexOf(Session["purview"].ToString()) == 0)
                    {
                        // Reuses an existing sheet with the same group, exam, user and dttype, so
                        // repeated visits do not insert a second row.
                        sql = "Select * FROM  " + djkname + " where xyfz=" + xyfz + " And csbm='" + sqlstr(csbm) + "' And usersfh='" + sqlstr(usersfh) + "' and dttype=" + dttype;
                        dtr = MyClass.getdtr(sql, null);
                        if (dtr != null)
                        {
                            djid = Convert.ToInt32(dtr["id"]);
                        }
                        else
                        {
                            // The new sheet copies csdqz from the exam, then gets xh set to its
                            // own new id and a timestamp, and the same csdqz is written to the
                            // cs_xy row.
                            int csdqz= MyClass.getid("select csdqz from cs_cs where bm='" + sqlstr(csbm) + "'",null);
                            str = "insert into " + djkname + " (usersfh,username,xyfz,xyxh,ccfz,xyid,csbm,dttype) values('" + sqlstr(usersfh) + "','" + sqlstr(username) +
                                       "'," + xyfz + "," + xyxh + "," + csdqz + "," + xyid + ",'" + sqlstr(csbm) + "'," + dttype + ")";
                            djid = MyClass.runsqlInsert(str, null);
                            MyClass.runsql("update  " + djkname + " set xh=" + djid + ",whrdate= now() where id=" + djid,null);
                            MyClass.runsql("update cs_xy set ccfz=" + csdqz + " where id=" + xyid, null);

                            Thread.Sleep(100);

                        }
                    }
                }

                if (djid != 0)
                {
                    // With a sheet, the exam, its paper and the sheet are joined; the paper key
                    // column is csjbm for dttype 0 and mcjbm for every other type.
                    sql = "Select *,cs_sj.bm as sj_bm FROM (cs_cs LEFT JOIN cs_sj on cs_cs." + (dttype == 0 ? "csjbm" : "mcjbm") + "=cs_sj.bm)  LEFT JOIN  " + djkname + " on cs_cs.bm=" + djkname + ".csbm where  " + djkname + ".id=" + djid;
                }
                else
                {
                    // Without a sheet, only the exam and paper are read by csbm, so the sheet
                    // columns used later are absent.
                    sql = "Select *,cs_sj.bm as sj_bm FROM  cs_cs LEFT JOIN cs_sj on cs_cs." + (dttype == 0 ? "csjbm" : "mcjbm") + "=cs_sj.bm where cs_cs.bm='" + sqlstr(csbm) + "'";
                }
                dtr_cs = MyClass.getdtr(sql, null);
                // Values stored on the sheet override xyid and csbm from the request.
                if (djid != 0)
                {
                    xyid = (dtr_cs["xyid"] == System.DBNull.Value ? 0 : Convert.ToInt32(dtr_cs["xyid"]));
                    cj = (dtr_cs["成绩"] == System.DBNull.Value ? 0 : Convert.ToDouble(dtr_cs["成绩"]));
                    csbm = dtr_cs["csbm"].ToString();
                }
                dtr_xy = MyClass.getdtr("Select * FROM  cs_xy where id=" + xyid,null);



                if (!IsPostBack)
                {
                    // A sheet that already has a jjdate is sent to the result page with its score,
                    // except when dttype is 2.
                    if (djid != 0 && dttype != 2 && Convert.ToString(dtr_cs["jjdate"]) != "")
                    {
                        Response.Redirect("stu_msg.aspx?djid=" + djid + "&xyid=" + xyid + "&dttype=" + dttype + "&cj=" + dtr_cs["成绩"]);
                    }

                    if (dttype == 0)
                    {
                        string csip1 = Convert.ToString(MyClass.getidobj("select csip from cs_system", null));
                        if ((csip1 ?? "") != "")
                        {
                            long[] iprang1 = ipstrtoads(csip1);
                            long value1 = iptovalue(ip);
                            if (iprang1[0] != 0)
                            {
                                if (value1 < iprang1[0] || value1 > iprang1[1])
                                {
                                    Response.Redirect("stu_msg.aspx?showty=4");
                                }
                            }
                        }

                        // The per-exam range follows the same rules as the system-wide range
                        // above, and the client must pass both.
                        if (dtr_cs["csip"] != System.DBNull.Value)
                        {
                            string csip = Convert.ToString(dtr_cs["csip"]);
                            if ((csip ?? "") != "")
                            {
                                long[] iprang = ipstrtoads(Convert.ToString(dtr_cs["csip"]));
                                long value = iptovalue(ip);
                                if (iprang[0] != 0)
                                {
                                    if (value < iprang[0] || value > iprang[1])
                                    {
                                        Response.Redirect("stu_msg.aspx?showty=4");
                                    }
                                }
                            }
                        }
                        // The late-entry limit applies only to a sheet with no recorded IP whose
                        // dsty and cslong_in are both positive and whose bdate and cslong are
                        // present.
                        if (djid != 0 && (Convert.ToString(dtr_cs["答卷IP"]) == "") && (dtr_cs["dsty"] != System.DBNull.Value && Convert.ToInt16(dtr_cs["dsty"]) > 0) &&
                            (dtr_cs["cslong_in"] != System.DBNull.Value && Convert.ToInt16(dtr_cs["cslong_in"]) > 0) && dtr_cs["bdate"] != System.DBNull.Value && dtr_cs["cslong"] != System.DBNull.Value)
                        {
                                DateTime kssj = Convert.ToDateTime(dtr_cs["bdate"]);
                                cslong_in =Convert.ToInt16(dtr_cs["cslong_in"]);//开场后x分钟内不能入场， 
                                TimeSpan chasj_in = DateTime.Now - kssj;
                                // For example, with bdate at 9:00 and cslong_in 15, a first open
                                // at 9:20 is 20 minutes late, which is more than 15, so the page
                                // redirects.
                                if (chasj_in.TotalMinutes > cslong_in)
                                {
                                    Response.Redirect("stu_msg.aspx?cslongj=" + cslong_in);
                                }
                        }




                        if (djid != 0)
                        {
                            // An empty IP or "0" counts as unbound, so the first open stores the
                            // client IP. A later open of the same sheet from a different IP is
                            // redirected with showty=1.
                            if ((Convert.ToString(dtr_cs["答卷IP"]) == "") || Convert.ToString(dtr_cs["答卷IP"]) == "0")
                            {
                                sql = "update " + djkname + " set 答卷IP='" + ip + "' where id=" + djid;
                                MyClass.runsql(sql, null);
                            }
                            else if (Convert.ToString(dtr_cs["答卷IP"]) != ip)
                            {
                                Response.Redirect("stu_msg.aspx?djid=" + djid + "&dttype=" + dttype + "&showty=1");
                            }


                        }


                    }

                }
                if (!IsPostBack)
                {
                    // Looks up the exam name for csbm and writes a script that puts it into
                    // topmsg_csname in the top frame, prefixed when dttype is 1.
                    string a = MyClass.getidobj("Select " + (dttype == 3 ? "lx" : "cs") + "name FROM cs_" + (dttype == 3 ? "lx" : "cs") + " where bm='" + sqlstr(dttype == 3 ? lxbm : csbm) + "'",null).ToString();
                    Response.Write("<script>window.top.topiframe.document.all.topmsg_csname.innerHTML ='" + (dttype == 1 ? "模拟考试_" : "") + a + "';</script>");
                }

            }
            // This runs for every dttype, including 3, and passes djid as 0 when no sheet was
            // found or created.
            mainiframe.Attributes.Add("src", "stu_dj_main.aspx?xyid=" + xyid + "&djid=" + djid + "&csbm=" + csbm + "&pxbm=" + pxbm + "&xyfz=" + xyfz + "&xyxh=" + xyxh + "&dttype=" + dttype + "&djkty=" + djkty);

        }

    public void clear(int id)
    {
        // Empties the answer, marking, score, submit time and both IP columns, so the next dttype
        // 0 load binds the sheet to an IP again.
        sql = "update "+djkname+" set sjbm=null,stb=null,答卷=null,判卷=null,成绩=null,jjdate=null,答卷IP=null,交卷IP=null where id=" + id;
        MyClass.runsql(sql,null);
        System.Threading.Thread.Sleep(500);
    }

    private string sqlstr(string value)
    {
        // Doubles single quotes, and also doubles backslashes unless contype is 1; "O'Brien"
        // becomes "O''Brien". A null value stays null.
        return value == null ? null : (MyClass.contype == 1 ? value : value.Replace("\\", "\\\\")).Replace("'", "''");
    }

    /// <summary>
    /// 将IP段分解为long
    /// </summary>
    /// <param name="IPrang"></param>
    /// <returns></returns>
    public static long[] ipstrtoads(String IPrang)
    {
        // Splits on '-' and uses the first two parts. Any failure, such as null text or no dash,
        // yields {0,0}, which the callers treat as no range.
        try
        {
            long[] iprang = new long[2];
            String[] iprangs = IPrang.Split('-');
            iprang[0] = iptovalue(iprangs[0]);
            iprang[1] = iptovalue(iprangs[1]);
            return iprang;
        }
        catch
        {
            return new long[2];
        }
    }

    /// <summary>
    /// 将IP地址转变成唯一的long型
    /// </summary>
    /// <param name="IPstr">要转换的字符型IP变量</param>
    /// <returns></returns>
    public static long iptovalue(String IPstr)
    {
        try
        {
            String[] ips = IPstr.Split('.');

            long value = Convert.ToInt64(ips[0]) * 1000000000 + Convert.ToInt32(ips[1]) * 1000000 + Convert.ToInt32(ips[2]) * 1000 + Convert.ToInt32(ips[3]);
            return value;
        }
        catch
        {
            return 0;
        }
    }
}
