/*
 * Serves an AJAX command for a teacher page that scores answer sheets automatically. Page_Load
 * first requires a logged-in session, then reads the test code and group parameters from the
 * request and the row filter from the session. ff_pcpy depends on csbm and whr being set first.
 * For each selected answer-sheet row it compares every answer with the paper's key, weights
 * matches by the question type's score, and writes back the per-question marks and the total.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Data.SqlClient;


public partial class teacher_djedit_left : System.Web.UI.Page
{

    protected int dttype = 0;
    protected int djxh;
    protected int djid;
    protected int xyid;
    protected string str;
    protected string sql = "";

    protected string openty = "";

    protected string csbm;//测试编码
    protected string xyfz;//学员分组
    protected string ccfz;//抽查分组

    protected string whr;

    protected DbClass MyClass = new DbClass();
    protected DataTable dt_main;
    protected DataRow dtr, dtr1, dtr2;
    protected Object obj;
    protected bool timeryn = false;
    //------------------------------------------------------------------------------------
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Response.Redirect ends the response by default, so no later code runs for an anonymous
        // session.
        if (Convert.ToString(Session["usersfh"]) == "")
        {
            Response.Redirect("../index.aspx");
        }

        csbm = Convert.ToString(Request["csbm"]);
        xyfz = Convert.ToString(Request["xyfz"]);
        ccfz = Convert.ToString(Request["ccfz"]);
        whr = Convert.ToString(Session["pcwhr"]);
        string Ajaxsend = Convert.ToString(Request["Ajaxsend"]);//ajax调用指令

        // Any non-empty Ajaxsend value ends the request with the "已完成" text, even one that matches
        // no case.
        if ((Ajaxsend ?? "") != "")
        {
            switch (Ajaxsend)
            {
                 case "ff_pcpy":
                    ff_pcpy();
                    break;
            }
            Response.Write("已完成"); Response.End();
        }
    }
    //手工给判卷批量赋分-------------------------------------------------------------
    public void ff_pcpy()
    {
        // The WHERE clause comes from the session filter; an empty filter selects every answer
        // sheet.
        this.dt_main = MyClass.getdt("Select * from cs_dj " + (whr == "" ? "" : " where " + whr) + " order by xyxh");

        //考试结束时间----------
        DataRow dr = MyClass.getdtr("Select *,cs_sj.bm as sjbm FROM cs_cs LEFT JOIN cs_sj on cs_cs.csjbm=cs_sj.bm where cs_cs.bm='" + MySqlHelper.EscapeString(csbm ?? "") + "'");
        //---------
        DataTable dt_fz = MyClass.getdt("Select bh,pfbz FROM cs_tx where " + (dr["pfbzm"] == DBNull.Value ? "lbm is null" : "lbm='" + dr["pfbzm"].ToString() + "'"));//题型分值

        int rowcount = dt_fz.Rows.Count;
        // Indexed directly by question-type number bh, so each bh must lie between 0 and the row
        // count. For example, with three types numbered 1–3, the array has length 4.
        double[] fzarr = new double[rowcount + 1];

        foreach (DataRow dr1 in dt_fz.Rows)
        {
            fzarr[Convert.ToInt16(dr1["bh"])] = Convert.ToDouble(dr1["pfbz"]);
        }


        foreach (DataRow dr0 in this.dt_main.Rows)
        {
            string stb = Convert.ToString(dr0["stb"]);
            string pjsb = "";
            double cj = 0d;

            // Piece 2 of the split holds "/"-separated "type_count" segments in paper order.
            // Segment 0, before the first "/", is skipped by the loop below starting at 1.
            string[] js0 = System.Text.RegularExpressions.Regex.Split(stb, "@/A");
            DataTable dt0 = MyClass.stbtosjdt(stb);//试卷数据表

            int jsid = Convert.ToInt16(js0[1]);
            string[] js1 = js0[2].ToString().Split('/');
            // The answer text is split on "@/B" so that piece i lines up with segment i, and each
            // piece holds ";"-separated answers.
            string[] js2 = System.Text.RegularExpressions.Regex.Split(Convert.ToString(dr0["答卷"]), "@/B");


            int sttid = 0;
            rowcount = js1.Length;
            for (int i1 = 1; i1 < rowcount; i1++)
            {
                int txid = Convert.ToInt16(js1[i1].Split('_')[0]);
                double dj_fz = fzarr[txid];
                int stsl = Convert.ToInt16(js1[i1].Split('_')[1]);
                string[] answeijs = js2[i1].ToString().Split(';');
                string[] fzarr_dj = new string[stsl];

                for (int i2 = 0; i2 < stsl; i2++)
                {

                    // Exact string match with the key. sttid walks dt0's rows across all segments,
                    // so dt0 must list the questions in segment order. For example, with segments
                    // "1_2" and "3_1", scores 2 and 5, answers "A;B" and "C" and only B wrong, the
                    // total is 7 and pjsb becomes "@/B计算机]2;@/B计算机]5".
                    double dj1 = (answeijs[i2] == dt0.Rows[sttid]["答案"].ToString() ? dj_fz : 0);
                    cj = cj + dj1;
                    fzarr_dj[i2] = (dj1 == 0 ? "" : dj_fz + "");
                    sttid++;
                }

                pjsb = pjsb + "@/B计算机]" + string.Join(";", fzarr_dj).Replace(" ","");
            }
            //保存-------
            MyClass.runsql("update cs_dj set 判卷='" + pjsb + "',成绩=" + cj + " where id=" + dr0["id"]);
        }
       
    }
}
