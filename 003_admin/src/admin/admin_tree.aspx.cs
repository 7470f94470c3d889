/*
 * Builds a TreeView from a list definition row in ff_listxm, lets the user pick, add or delete
 * nodes, and turns a selection into filter strings kept in session. Page_Load runs the
 * definition's select with the optional where and sort appended, and refills dt_tree on every
 * request because the add, delete and filter handlers work against it. Treemk builds the tree from
 * code prefixes (AddTreeA) or paired text/code columns (AddTreeB). getwhr produces the filter that
 * excommand splits into session values before redirecting a frame.
 */
using System;
using System.Data;
using System.Web;

public partial class admin_tree : System.Web.UI.Page
{
    protected DataTable dt_tree, dt2;
    protected DataRow dtr;
    protected string sql, mainsql, whr, sort, str, dt_sql, treenode, mlbm, bm, treebm, inputtype;
    protected int treemode, treesource;
    protected double treebh, treeid;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Convert.ToString(Session["usersfh"]) == "")
        {
            Response.Redirect("../index.aspx");
        }
        // Any non-null Ajaxsend ends the response here; only "5" writes anything, the filter text
        // from getwhr.
        string ajaxsend = Convert.ToString(Request["Ajaxsend"]);
        if (ajaxsend != null)
        {
           switch (ajaxsend) {
                 case "5":
                       Response.Write(getwhr());
                       break;
            }
            Response.End();
        }
        whr = MyClass.reqwhr(Request["whr"]);
        sort =  MyClass.reqsort(Request["sort"]);
        mlbm = Convert.ToString(Request["mlbm"]);
        treebm = Convert.ToString(Request["treebm"]);
        bm = Convert.ToString(Request["bm"]);
        inputtype = Convert.ToString(Request["inputtype"]);
        treemode = Convert.ToInt32(Request["treemode"]);
        treesource = Convert.ToInt32(Request["treesource"]);
        treenode = Convert.ToString(Request["treenode"]);

        dtr = MyClass.getdtr("Select * FROM ff_listxm where bm='" + sqlstr(Request["treebm"] != null ? Request["treebm"].ToString() : mlbm) + "'");
        // MySqlslt replaces slt only for contype 2 when it is not null. " where " is added unless
        // whr already holds "where" past its first character, e.g. slt "select name,bm from t"
        // with whr "bm like '001%'" gives "select name,bm from t where bm like '001%'", then sort.
        dt_sql = (((MyClass.contype == 2) && (dtr["MySqlslt"] != DBNull.Value)) ? dtr["MySqlslt"] : dtr["slt"]).ToString() + ((whr == null) ? "" : ((whr.IndexOf("where") > 0) ? " " : " where " ) + whr) + sort;
        dt_tree = MyClass.getdt(dt_sql);
        // Postbacks skip the rebuild; add_treend and del_treend call Treemk themselves after
        // changing dt_tree.
        if (!IsPostBack) { Treemk(); }
    }

    /// <summary>
    /// Escapes a value for a single-quoted SQL literal: quotes doubled, and backslashes doubled for
    /// contype 2; null passes through as null.
    /// </summary>
    private string sqlstr(string s)
    {
        if (s == null) { return null; }
        s = s.Replace("'", "''");
        return (MyClass.contype == 2) ? s.Replace("\\", "\\\\") : s;
    }
 
    private void Treemk()
    {
        TreeView1.Nodes.Clear();
        if (treesource == 1)
        {
            AddTreeA(dt_tree, bm, null, TreeView1);
        }
        else
        {
            AddTreeB(dt_tree, null, 0, 0, TreeView1);
        }
        // Mode 4 renders checkboxes and opens every level.
        if (treemode == 4)
        {
            TreeView1.ExpandAll();
        }
    }

    /// <summary>
    /// Column 0 is the node text and column 1 its code; a child's code is its parent's code plus
    /// three characters. With no parent, an empty bm selects all three-character codes as roots,
    /// otherwise the row whose code equals bm. Below parent "001" the filter matches six-character
    /// codes starting with "001", such as "001002", and each match recurses for its own children.
    /// </summary>
    private void AddTreeA(DataTable dt_tree, string bm, System.Web.UI.WebControls.TreeNode pNode, System.Web.UI.WebControls.TreeView tr)
    {
        int l; 
        if (pNode == null) { if ((bm ?? "") == "") { str = "len(bm)=3"; } else { str = "bm='" + bm + "'"; } }
        else { l = bm.Length; str = "len(bm)=" + (l + 3) + " and SUBSTRING(bm,1," + l + ")='" + bm + "'"; }
        // str is a shared field, but Select runs before the recursion overwrites it, so each level
        // filters with its own expression.
        DataRow[] ss = dt_tree.Select(str);
        foreach (DataRow dr in ss)
        {
            System.Web.UI.WebControls.TreeNode MyNode = new System.Web.UI.WebControls.TreeNode();
            // Below mode 4 the label copies code and text into the fmain.treenode and treenodetext
            // fields on click; mode 4 shows a checkbox whose value is the code.
            if (treemode < 4)
            {
                MyNode.Text = "<span onclick=\"javascript:fmain.treenode.value ='" + dr[1].ToString()
                    + "';fmain.treenodetext.value ='" + dr[0].ToString() + "';return false;\">" + dr[0].ToString() + "</span>";
            }
            else if (treemode == 4)
            {
                MyNode.Text = "<input type='checkbox' id='treeckb' onclick='javascript:tree_ckb()' value='" + dr[1].ToString() + "' /><span onclick=\"javascript:return false;\">" + dr[0].ToString() + "</span>";
            }
            MyNode.Value = dr[1].ToString();
            if (pNode == null)
            {
                tr.Nodes.Add(MyNode);
            }
            else
            {
                pNode.ChildNodes.Add(MyNode);
            }
            AddTreeA(dt_tree, dr[1].ToString(), MyNode, tr);
        }
    }

    /// <summary>
    /// Builds levels from column pairs: text in column c, code in c+1, the next level at c+2. A
    /// call starts at its parent's row r and keeps rows whose column c-1 equals that parent's code.
    /// A node is added each time the code differs from the previous kept row, so consecutive
    /// repeats collapse into one node. For columns region, regioncode, town, towncode, the first
    /// call makes one node per run of region codes, and each scans on from its row for towns with
    /// that region code.
    /// </summary>
    private void AddTreeB(DataTable dt_tree, System.Web.UI.WebControls.TreeNode pNode, int r, int c, System.Web.UI.WebControls.TreeView tr)
    {
        int icnts = dt_tree.Rows.Count;
        int icntl = dt_tree.Columns.Count;
        string fnodebm = (c==0) ? null : dt_tree.Rows[r][c-1].ToString ();
        System.Web.UI.WebControls.TreeNode MyNode;
        string ffbm = "";
        for (int i = r; i < icnts; i++)
        {
            DataRow dr = dt_tree.Rows[i];
            if (fnodebm == null || dr[c - 1].ToString() == fnodebm)
            {
                if (dr[c + 1].ToString() != ffbm)
                {
                    ffbm = dr[c + 1].ToString();
                    MyNode = new System.Web.UI.WebControls.TreeNode();
                   if (treemode < 4)
                    {
                        MyNode.Text = "<span onclick=\"javascript:fmain.treenode.value ='" + dr[c + 1].ToString()
                            + "';fmain.treenodetext.value ='" + dr[c].ToString() + "';return false;\">" + dr[c].ToString() + "</span>";
                    }
                    if (treemode == 4)
                    {
                        MyNode.Text = "<input type='checkbox' id='treeckb' onclick='javascript:tree_ckb()' value='" + dr[c + 1].ToString() + "' /><span onclick=\"javascript:return false;\">" + dr[c].ToString() + "</span>";
                    }
                    MyNode.Value = dr[c + 1].ToString();
                    if (pNode == null)
                    {
                        tr.Nodes.Add(MyNode);
                    }
                    else
                    {
                        pNode.ChildNodes.Add(MyNode);
                    }
                    // Recursion stops when no further column pair exists or the code is null.
                    if ((c < icntl - 2) && (dr[c + 1] != DBNull.Value))
                    {
                        AddTreeB(dt_tree, MyNode, i, c + 2, TreeView1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Links rows by value instead of code prefix: column 2 holds the parent value, compared
    /// unquoted with bm in the Select filter, and column 1 is passed down as the next parent. Nodes
    /// start collapsed and target the "Frame" window.
    /// </summary>
    private void AddTreeC(DataTable dt_tree, string bm, System.Web.UI.WebControls.TreeNode pNode, System.Web.UI.WebControls.TreeView tr)
    {
        string icntl = dt_tree.Columns[2].ColumnName;
        DataRow[] ss = dt_tree.Select(icntl + "=" + bm);
        System.Web.UI.WebControls.TreeNode MyNode;
        foreach (DataRow dr in ss)
        {
            MyNode = new System.Web.UI.WebControls.TreeNode();
            if (treemode < 4)
            {
                MyNode.Text = "<span onclick=\"javascript:fmain.treenode.value ='" + dr[1].ToString()
                    + "';fmain.treenodetext.value ='" + dr[0].ToString() + "';return false;\">" + dr[0].ToString() + "</span>";
            }
            if (treemode == 4)
            {
                MyNode.Text = "<input type='checkbox' id='treeckb' onclick='javascript:tree_ckb()' value='" + dr[1].ToString() + "' /><span onclick=\"javascript:return false;\">" + dr[0].ToString() + "</span>";
            }
            MyNode.Value = dr[1].ToString();
            if (pNode == null)
            {
                tr.Nodes.Add(MyNode);
            }
            else
            {
                pNode.ChildNodes.Add(MyNode);
            }
            MyNode.Expanded = false;
            MyNode.Target = "Frame";
            AddTreeC(dt_tree, dr[1].ToString(), MyNode, tr);
        }
    }

    /// <summary>
    /// Adds a child under the selected code: the highest existing child code is read from the TWORD
    /// table and the new code is that number plus one, zero-padded to the parent length plus three.
    /// For "001" with max child "001004": 1004 + 1 = 1005, formatted D6 as "001005". With no child
    /// yet the code is "001001". The row goes into dt_tree and is handed with dt_sql to dtfill
    /// before the tree is rebuilt.
    /// </summary>
    protected void add_treend(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        string nm = Request["addnode"].ToString();
        string sel = Request["treenode"].ToString();
        string tbname = dtr["TWORD"].ToString();
        // contype 1 uses TOP and len, the other type LIMIT and length, for the same query.
        if (MyClass.contype == 1)
        {
            sql = "Select top 1 bm from " + tbname + " where bm like '" + sqlstr(sel) + "%' and len(bm)=" + (sel.Length + 3) + " order by bm desc";
        }
        else
        {
            sql = "Select bm from " + tbname + " where bm like '" + sqlstr(sel) + "%' and length(bm)=" + (sel.Length + 3) + " order by bm desc limit 0,1";
        }
        object id = MyClass.getidobj(sql);
        string Newbm;
        if (id != null) { Newbm = string.Format("{0:D" + (sel.Length + 3).ToString() + "}", (Convert.ToInt64(id.ToString()) + 1)); }
        else { Newbm=sel +"001"; }
        DataRow row = dt_tree.NewRow();
        row[0] = nm;
        row[1] = Newbm;
        dt_tree.Rows.Add(row);
        MyClass.dtfill(dt_sql, dt_tree);
        Treemk();
        TreeView1.ExpandAll();
    }

    protected void del_treend(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        string sel = Request["treenode"].ToString();
        // The table name is read before the loop, because the loop reuses the dtr field for table
        // rows.
        string tbname = dtr["TWORD"].ToString();
        // Walks backwards so RemoveAt does not shift rows not yet checked; only rows whose code
        // equals the selection are removed, here and in the database.
        for (int i = dt_tree.Rows.Count - 1; i >= 0; i--)
        {
            dtr = dt_tree.Rows[i];
            if (dtr[1].ToString() == sel)
            {
                dt_tree.Rows.RemoveAt(i);
            }
        }
        MyClass.runsql("DELETE FROM " + tbname + " WHERE bm='" + sqlstr(sel) + "'");
        Treemk();
        TreeView1.ExpandAll();
    }

    /// <summary>
    /// Builds a filter for rows whose csbm starts with the selected code, optionally narrowed by
    /// xyfz and ccfz, plus a separate date filter. With treenode "001", xyfz "2", ccfz "5" and
    /// ddl_ex1 0 the result is "instr(csbm,'001')=1 and (xyfz=2 or ccfz=5)"; other ddl_ex1 values
    /// join with " and " and add no parentheses. Session["whr"] gets this before the date part is
    /// appended.
    /// </summary>
    public string getwhr()
    {
        MyClass.clearparameter();
        string xyfz = Convert.ToString(Request["treenode_ex1"]) ?? "";
        string ccfz = Convert.ToString(Request["treenode_ex2"]) ?? "";
        string csbm = Convert.ToString(Request["treenode"]) ?? "";
        string wher = (xyfz != "") ? "xyfz=" + Convert.ToInt32(xyfz) : "";
        wher += (ccfz != "") ? ((wher != "") ? (Convert.ToInt16(Request["ddl_ex1"]) == 0 ? " or " : " and ") : "") + "ccfz=" + Convert.ToInt32(ccfz) : "";
        if (wher.IndexOf("or") > 0) { wher = "(" + wher + ")"; }
        wher = "instr(csbm,'" + sqlstr(csbm) + "')=1" + ((wher != "") ? " and " + wher : "");
        string datewhr = "";
        string bdate = Convert.ToString(Request["bdate"]) ?? "";
        string edate = Convert.ToString(Request["edate"]) ?? "";
        DateTime day;
        // A date that fails to parse clears both dates, so no date filter is built.
        if ((bdate != "" && !DateTime.TryParse(bdate, out day)) || (edate != "" && !DateTime.TryParse(edate, out day))) { bdate = ""; edate = ""; }
        // One date gives a lower or upper bound, equal dates an exact match, two different dates a
        // range. Dates sit between # marks, and for contype other than 1 whrdate is wrapped in
        // Convert(..., 'System.DateTime'); the equal-date case always uses Convert.
        if (bdate != "" && edate == "")
        {
            datewhr = (MyClass.contype == 1) ? "whrdate>=#" + bdate + "#" : "Convert(whrdate, 'System.DateTime')>=#" + bdate + "#";
        }
        else if(edate != "" && bdate == "")
        {
            datewhr = (MyClass.contype == 1) ? "whrdate<=#" + edate + "#" : "Convert(whrdate, 'System.DateTime')<=#" + edate + "#";
        }
        else if (bdate != "" && bdate == edate)
        {
            datewhr = "Convert(whrdate, 'System.DateTime')=#" + bdate + "#";
        }
        else if (bdate != "" && edate != "(")
        {
            datewhr = (MyClass.contype != 1) ? "(Convert(whrdate, 'System.DateTime')>=#" + bdate + "# and Convert(whrdate, 'System.DateTime')<=#" + edate + "#)" : "(whrdate>=#" + bdate + "# and whrdate<=#" + edate + "#)";
        }
        Session["whr"] = wher;
        if (datewhr != "")
        {
            // Quote and # characters become ~ and ^, and the text is prefixed with ty-0: before
            // being joined to the filter as &datewhr=.
            datewhr = "ty-0:" + datewhr.Replace("'","~").Replace("#","^");
            wher = wher + ((wher == "") ? "" : "&") + "datewhr=" + datewhr;
        }
        Session["datewhr"] = datewhr;
        return  wher;
    }

    /// <summary>
    /// Stores the filter from getwhr in session and redirects a frame by inputtype: 1 opens
    /// admin_main.aspx for mlbm, 4 opens teacher_djedit.aspx for the selected code; other values
    /// only end the response.
    /// </summary>
    public void excommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {

        string sel = Convert.ToString(Request["treenode"]) ?? "";
        string wher = getwhr();
        if (wher.IndexOf("datewhr") < 0)
        {
            Session["whr"] = wher;
            Session["whrname"] = Convert.ToString(Request["treenodetext"]);
        }
        else if (wher.IndexOf("datewhr") == 0)
        {
            // 8 is the length of "datewhr=", so the substring starts at the encoded date filter.
            Session["datewhr"] = wher.Substring(8);
        }
        else
        {

            int i = wher.IndexOf("datewhr");
            // i-1 drops the & that joins the two parts.
            Session["whr"] = wher.Substring(0, i-1);
            Session["datewhr"] = wher.Substring(i + 8);
        } 
       if (inputtype == "1")
        {
            Response.Write("<script>top.mainiframe.mainiframe1.location.href=('admin_main.aspx?mlbm=" + HttpUtility.JavaScriptStringEncode(mlbm) + "');</script>");
        }
        else if (inputtype == "4")
        {
            Response.Write("<script>top.mainiframe.location.href=('teacher_djedit.aspx?csbm=" + HttpUtility.JavaScriptStringEncode(sel) + "');</script>");
        }
        Response.End();
    }

    protected DbClass MyClass = new DbClass();
}
