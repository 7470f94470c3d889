/*
 * Parses request values for the message page into fields the page can read.
 */
using System;

public partial class user_msg : System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();
    protected string stzs;
    protected string dtzt;

    protected int dttype;
    protected int djid;
    protected int xyid;
    protected string csbm;
    protected int csmb;
    protected int showty;
    protected double cslongj;
    protected double cj;

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing or empty cj becomes -1, so the page can tell "no score" apart from a score of
        // 0.
        cj = Request["cj"] == null || Convert.ToString(Request["cj"])=="" ? -1 : Convert.ToDouble(Request["cj"]);
        // Parsed as an integer and stored as a double; a missing value gives 0.
        cslongj = Convert.ToInt32(Request["cslongj"]);
        djid = Convert.ToInt32(Request["djid"]);
        xyid = Convert.ToInt32(Request["xyid"]);
        csbm = Convert.ToString(Request["csbm"]);
        dttype = Convert.ToInt32(Request["dttype"]);
        showty = Convert.ToInt32(Request["showty"]);
    }
}
