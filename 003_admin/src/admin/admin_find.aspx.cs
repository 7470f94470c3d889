/*
 * Builds a one-record search form from a field list and, on submit, turns the filled inputs into a
 * filter string. The fields come either from the xmstr request value or from the ff_listxm rows
 * linked to the mlbm code, and dt_xm is rebuilt on every request so cmd_ok walks the fields in the
 * same order DetailsView1_mk created them. With smty 0 the filter goes to Session["screenwhr"] and
 * the list frame reloads. Otherwise it is applied to the main table rebuilt from session values,
 * and each submit moves to the next matching row.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using MySql.Data.Types;



public partial class admin_find : System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();
    protected string oldurl, whr, sql, str, xmstr, xm, mlbm, dvxm, okname;
    /// <summary>
    /// datatype holds the type of the field currently being processed; findval reads it, so it must
    /// be set before each findval call.
    /// </summary>
    protected int i, smty, datatype,findindex;
    protected double cslong, cslongj, cslongy, cslongy1, cj;
    protected string[] am, am1, am2;
    protected DataTable dt_main, dt1, dt_xm, dt3;
    protected DataRow dtr;
    protected Object obj;
    protected bool timeryn;
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing usersfh also gives "" through Convert.ToString, so unauthenticated requests
        // are sent back to the index page.
        if (Convert.ToString(Session["usersfh"]) == "")
        {
            Response.Redirect("../index.aspx");
        }
        string ajaxsend = Convert.ToString(Request["Ajaxsend"]);
        // A missing smty converts to 0, which selects the confirm mode rather than the find mode.
        smty = Convert.ToInt16(Request["smty"]);
        xmstr = Convert.ToString(Request["xmstr"]);
        if (xmstr != null)
        {

            dt_xm = getxmdt();
            oldurl = Convert.ToString(Request["oldurl"]);
            if (!System.Text.RegularExpressions.Regex.IsMatch(oldurl ?? "", @"^[\w/.]+\.aspx(\?[\w=&]*)?$")) oldurl = "admin_main.aspx";
        }
        else
        {

            mlbm = Convert.ToString(Request["mlbm"]);

            // Code "004" also selects the jkiframe frame when cmd_ok reloads the page.
            oldurl = mlbm == "004" ? "online_main.aspx" : "admin_main.aspx";

            dtr = MyClass.getdtr("Select * from ff_listxm where bm='" + sqlstr(mlbm) + "'");
            // instr is a substring test, so any fbm that contains the mlbm text anywhere matches.
            dt_xm = MyClass.getdt("Select * from ff_listxm where lb=3 and fxm=1 and instr(fbm,'" + sqlstr(mlbm) + "')>0 order by BH");
        }
        if (!IsPostBack)
        {
            // cmd_ok reads the posted values straight from Request, so the search does not depend
            // on the form being rebuilt on postbacks.
            DetailsView1_Bing();
        }
        Btn_ok.Text = smty == 0 ? "确　定" : "查　找";
    }

    //转义SQL字符串中的特殊字符
    private string sqlstr(string s)
    {
        // Quotes are doubled, and for contype 2 backslashes are doubled too. For example, a\b'c
        // becomes a\\b''c.
        if (s == null)
        {
            return s;
        }
        s = s.Replace("'", "''");
        return MyClass.contype == 2 ? s.Replace("\\", "\\\\") : s;
    }

    //查找值: text between ~ ~ (the filter's quotes), any other type a number
    private string findval(string s)
    {
        // For type 130, "a'b~c" becomes "~a''b~~c~". For other types, "12.50" becomes "12.5", and
        // a non-numeric value throws FormatException.
        return datatype == 130 ? "~" + s.Replace("'", "''").Replace("~", "~~") + "~" : Convert.ToDouble(s).ToString();
    }

    /// <summary>
    /// Each comma-separated item is split as title_tword_datatype, so "Name_xm_130,Age_nl_3" gives
    /// two rows. An item with fewer than three parts throws. parameterty is left DBNull, so fields
    /// passed this way never take the list branch.
    /// </summary>
    public DataTable getxmdt()
    {
        DataTable dt;
        dt = new DataTable();
        dt.Columns.Add("title");
        dt.Columns.Add("tword");
        dt.Columns.Add("datatype");
        dt.Columns.Add("parameterty");
        string[] array_xm = xmstr.Split(',');
        foreach (string s in array_xm)
        {
            string[] sarray = s.Split('_');
            dtr = dt.NewRow();
            dtr["title"] = sarray[0];
            dtr["tword"] = sarray[1];
            dtr["datatype"] = sarray[2];
            dt.Rows.Add(dtr);

        }

        return dt;
    }

    /// <summary>
    /// Adds one dt_main column and one DetailsView field per dt_xm row, in row order. Type 11 and
    /// parameterty 1 fields get a dropdown template, and the rest get a bound text field.
    /// </summary>
    public void DetailsView1_mk()
    {
        if (IsPostBack)
        {
            // On a postback the old fields are cleared first, so rebuilding does not append a
            // second set.
            DetailsView1.Fields.Clear();
        }
        dt_main = new DataTable();
        foreach (DataRow dtr in dt_xm.Rows)
        {
            DataRow nrow;
            string xm = dtr["TWORD"].ToString();
            dt_main.Columns.Add(xm);
            string fieldHeader = dtr["TITLE"].ToString();
            datatype = Convert.ToInt16(dtr["datatype"]);
            if (datatype == 11)
            {
                TemplateField tf = new TemplateField();
                tf.HeaderText = fieldHeader;

                //加载数据
                DataTable dtbnm = new DataTable();
                dtbnm.Columns.Add("id");
                dtbnm.Columns.Add("name");
                nrow = dtbnm.NewRow();
                nrow["id"] = 0;
                nrow["name"] = "否";
                dtbnm.Rows.Add(nrow);

                nrow = dtbnm.NewRow();
                nrow["id"] = 1;
                nrow["name"] = "是";
                dtbnm.Rows.Add(nrow);

                nrow = dtbnm.NewRow();
                nrow[0] = DBNull.Value;
                nrow[1] = "<未选择>";
                // The DBNull entry at position 0 is the default selection, and cmd_ok skips empty
                // posted values, so leaving it selected adds no condition.
                dtbnm.Rows.InsertAt(nrow, 0);

                // cmd_ok reads this control back under the name "DetailsView1$" plus the field
                // word.
                tf.ItemTemplate = new FindTextTemplate(1, xm, null
                             , dtbnm, 0, null);
                DetailsView1.Fields.Add(tf);
            }
            else if (dtr["parameterty"] != DBNull.Value && Convert.ToInt16(dtr["parameterty"]) == 1)
            {
                TemplateField tf = new TemplateField();
                tf.HeaderText = fieldHeader;


                //加载数据
                DataTable dtbnm = new DataTable();
                str = dtr["parameterval"].ToString();
                // Only text starting exactly with "Select" (case-sensitive) is run as a query.
                // Otherwise "Red,Green" gives ids 0 and 1, so the posted value is the item's
                // position.
                if (str.IndexOf("Select") == 0)
                {
                    dtbnm = MyClass.getdt(str);
                }
                else
                {
                    ArrayList aarr = ArrayList.Adapter(str.Split(','));
                    dtbnm.Columns.Add("id");
                    dtbnm.Columns.Add("name");
                    for (i = 0; i < aarr.Count; i++)
                    {
                        nrow = dtbnm.NewRow();
                        nrow["id"] = i;
                        nrow["name"] = aarr[i];
                        dtbnm.Rows.Add(nrow);
                    }
                }
                nrow = dtbnm.NewRow();
                nrow[0] = DBNull.Value;
                nrow[1] = "<未选择>";
                dtbnm.Rows.InsertAt(nrow, 0);

                tf.ItemTemplate = new FindTextTemplate(1, xm, null
                             , dtbnm, 0, null);
                DetailsView1.Fields.Add(tf);
            }
            else
            {
                BoundField bf = new BoundField();
                bf.HeaderText = fieldHeader;
                bf.HeaderStyle.Width = 80;
                bf.DataField = xm;
                DetailsView1.Fields.Add(bf);
            }



        }
        // A single empty row makes the DetailsView render one editable record.
        dt_main.Rows.Add();

    }

    private void DetailsView1_Bing()
    {
        DetailsView1_mk();
        DetailsView1.DataSource = dt_main.DefaultView;
        DetailsView1.DataBind();
    }

    /// <summary>
    /// Conditions are joined with " and ". For example, fields nl=20 and a type 11 field posted as
    /// "1" give "nl=20 and xb=true".
    /// </summary>
    protected void cmd_ok(object sender, CommandEventArgs e)
    {
        whr = "";
        int j = 0;
        foreach (DataRow dtr in dt_xm.Rows)
        {
            xm = dtr["TWORD"].ToString();
            datatype = Convert.ToInt16(dtr["datatype"]);
            if (datatype == 11)
            {
                dvxm = "DetailsView1$" + xm;
                str = Convert.ToString(Request[dvxm]) + "";
                if (str != "")
                {
                    // "1" gives true, and any other non-empty value gives false.
                    whr += (whr != "" ? " and " : "") + xm + "=" + (str == "1" ? "true" : "false");
                }

            }
            else if (dtr["parameterty"] != DBNull.Value && Convert.ToInt16(dtr["parameterty"]) == 1)
            {
                dvxm = "DetailsView1$" + xm;
                str = Convert.ToString(Request[dvxm]) + "";
                if (str != "")
                {
                    whr += (whr != "" ? " and " : "") + xm + "=" + findval(str);
                }

            }
            else
            {
                j++;
                // j counts bound fields only, so the n-th bound field is expected under
                // DetailsView1$ctlNN, for example ctl01. This relies on the field order built in
                // DetailsView1_mk.
                dvxm = "DetailsView1$ctl" + string.Format("{0:D2}", j);
                str = Convert.ToString(Request[dvxm]) + "";
                if (str != "")
                {
                    // Type 7 values with contype 2 are parsed by MySqlDateTime and appended
                    // through its string form. All others go through findval.
                    whr += datatype == 7 && MyClass.contype == 2 ? (whr != "" ? " and " : "") + xm + "=" + new MySqlDateTime(str) : (whr != "" ? " and " : "") + xm + "=" + findval(str);

                }

            }

        }

        if (whr != "")
        {
            if (smty == 0)
            {
                // The ty-0: prefix is stored as is, and the list frame is reloaded with mlbm
                // appended after ? or &, depending on whether oldurl already has a query.
                Session["screenwhr"] = "ty-0:" + whr;
                Response.Write("<script>top."
                    + (mlbm == "004" ? "jkiframe" : "mainiframe")
                    + ".mainiframe1.location.href=('" + oldurl + (oldurl.IndexOf("?") < 0 ? "?" : "&")
                    + "mlbm=" + HttpUtility.JavaScriptStringEncode(mlbm) + "');</script>");
            }
            else
            {
                // The same session pieces used for the list are combined so the search runs over
                // the rows the list shows.
                string mainsql = Convert.ToString(Session["mainsql"]);
                string addwhr = Convert.ToString(Session["whr"]);
                string screenwhr = Convert.ToString(Session["screenwhr"]);
                string datewhr = Convert.ToString(Session["datewhr"]);
                string sort = Convert.ToString(Session["sort"]);

                // The normalized filter is what mamaindt.Select evaluates, and it is also kept in
                // Session["findwhr"].
                whr = MyClass.getnormalwhr("ty-0:" + whr);
                Session["findwhr"] = whr;

                DataTable maindt = MyClass.getmaindt(mainsql, addwhr, screenwhr, datewhr, sort);
                DataRow[] dr = maindt.Select(whr);
                int findty = Convert.ToInt16(Request["findty"]);
                if (dr.Length > 0)
                {
                    // The first submit takes match 0 and each later submit takes the next one.
                    // With 3 matches the indexes go 0, 1, 2; a fourth submit gets 3, which is not
                    // below 3, so the button changes and the index resets.
                    findindex = ViewState["findindex"] == null ? 0 : (int)ViewState["findindex"] + 1;
                    if (findindex < dr.Length)
                    {
                        ViewState["findindex"] = findindex;
                        // The row's position in maindt.Rows is stored, and the list frame is
                        // reloaded with find=1.
                        Session["dtindex"] = maindt.Rows.IndexOf(dr[findindex]);
                        Btn_ok.Text = "继续查找";
                        Response.Write("<script>top."
                            + (mlbm == "004" ? "jkiframe" : "mainiframe")
                            + ".mainiframe1.location.href=('" + oldurl + (oldurl.IndexOf("?") < 0 ? "?" : "&")
                            + "mlbm=" + HttpUtility.JavaScriptStringEncode(mlbm) + "" + "&find=1');</script>");
                    }
                    else
                    {
                        Btn_ok.Text = "重新查找";
                        ViewState["findindex"] = null;

                    }
                }
            }

        }


    }

}
