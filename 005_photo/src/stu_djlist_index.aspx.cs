/*
 * Redirects users with no session login, takes dttype from the request or from the session's
 * permission codes, and then loads the welcome page into the main frame.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using ICSharpCode.SharpZipLib.Zip;

public partial class stu_djlist_index : System.Web.UI.Page
{
	private DbClass MyClass = new DbClass();
	protected int dttype;
	protected int dtzt;
	protected void Page_Load(object sender, EventArgs e)
	{
		if (Session["usersfh"] + "" == "")
		{
			Response.Redirect("..\\index.aspx");
		}
		if (Request["dttype"] != null)
			dttype = Convert.ToInt16(Request["dttype"]);
		else
		{
			string str = Session["purview"].ToString(); 
			string[] sArray = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			dttype=9;
			foreach (string i in sArray)
			{
				// An entry matches when it is a prefix of the code, and the lowest value wins in
				// any order: entries 000003003 then 000003002 give 3, then 1, and no match leaves
				// 9.
				if ("000003001".IndexOf(i) == 0)
					dttype = 0;
				else if ("000003002".IndexOf(i) == 0 && dttype > 1)
					dttype = 1;
                else if ("000003003".IndexOf(i) == 0 && dttype > 3)
					dttype = 3;
			}
		}
        mainiframe1.Attributes["src"] = "../welcome.aspx";
	}
}
