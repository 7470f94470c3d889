<%@ Page Language="C#" Inherits="admin_main" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>数据维护</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
</head>
<script runat="server">
// Mono's GridView raises PageIndexChanged only when it is bound through a DataSourceID: the new page is bound here
protected void GridView1_Paging(object sender, GridViewPageEventArgs e) { GridView1_PageIndexChanging(sender, e); GridView1_PageIndexChanged(sender, e); }
</script>
<body>
<form id="fmain" runat="server">
<%-- smty goes back with the page: a header filter (myddl_<i>_<field>) stays on for the next post (select, save, page) --%>
<input type="hidden" name="smty" id="smty" value="<%: Request.Form["smty"] %>" />
<input type="hidden" name="scrollTop" id="scrollTop" value="<%= scrollTop %>" />
<% if (dt_main == null) { %>
<p>未注册或试用期已满。</p>
<% } else { %>
<div><%= dtr0["title"] %>　<%= Convert.ToString(ViewState["whr"]) != "" ? Session["whrname"] : "" %></div>
<% if (fwopenurl != null) { %>
<iframe name="fwiframe" id="fwiframe" src="<%= fwopenurl %>" style="width:100%;height:160px;border:1px solid #ccc"></iframe>
<% } %>
<div><% exbutton(); %>
<asp:Button ID="excmd" runat="server" Text="excmd" OnCommand="excommand" style="display:none" />
<asp:Label ID="Label_msg" runat="server" ForeColor="Red" /></div>
<% if (showty != 2) { %>
<asp:Panel ID="Panel1" runat="server">
<% if (Convert.ToString(ViewState["mode"]) == "Insert") { %>
<asp:Button ID="btn_add" runat="server" Text="添加" CommandName="Add" OnCommand="DetailsView1_ItemInserting" />
<asp:Button ID="btn_Insert" runat="server" Text="插入" CommandName="Insert" OnCommand="DetailsView1_ItemInserting" />
<asp:Button ID="btnCancel" runat="server" Text="取消" OnCommand="DetailsView1_ModeEdit" />
<% } else { %>
<asp:Button ID="btn_new" runat="server" Text="新增" OnCommand="DetailsView1_ModeInsert" />
<asp:Button ID="Button2" runat="server" Text="保存" OnCommand="DetailsView1_ItemUpdating" />
<asp:Button ID="Button3" runat="server" Text="删除" OnCommand="DetailsView1_ItemDeleting" OnClientClick="return confirm('确定删除吗')" />
<% } %>
<asp:DetailsView ID="DetailsView1" runat="server" DataKeyNames="ID" AutoGenerateRows="false" DefaultMode="Edit"
    Width="100%" OnItemCommand="DetailsView1_ItemCommand">
</asp:DetailsView>
</asp:Panel>
<% } %>
<div id="msgiframe" runat="server"><iframe name="msg_iframe" id="msg_iframe" runat="server" style="display:none;width:100%;height:130px;border:0"></iframe></div>
<% if (showty != 1) { %>
<asp:Panel ID="Panel2" runat="server">
<asp:Button ID="Button1" runat="server" Text="上移" OnCommand="move_up" />
<asp:Button ID="Button4" runat="server" Text="下移" OnCommand="move_down" />
<asp:Button ID="Button5" runat="server" Text="删除所选" OnCommand="GridView1_MassDelete" OnClientClick="return confirm('确定删除所选记录吗')" />
<asp:Button ID="Button9" runat="server" Text="分页/全部" OnCommand="GridView1_Pageyn" />
<asp:Label ID="Label1" runat="server" />
<asp:FileUpload ID="FileUpload1" runat="server" />
<asp:Button ID="btnLoaddate" runat="server" Text="导入" OnCommand="GridView1_Loaddate" OnClientClick="return ajaxcmd('GridView1_Loaddate','确定导入吗')" />
<asp:GridView ID="GridView1" runat="server" DataKeyNames="id" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" AllowSorting="true"
    Width="100%" OnRowCommand="GridView1_RowCommand" OnSelectedIndexChanging="GridView1_SelectedIndexChanging"
    OnPageIndexChanging="GridView1_Paging" OnSorting="GridView1_Sorting"
    OnRowCreated="GridView1_RowCreated" OnRowDataBound="GridView1_RowDataBound">
    <Columns>
        <asp:TemplateField ItemStyle-Width="30"><ItemTemplate><asp:CheckBox ID="ckb" runat="server" /></ItemTemplate></asp:TemplateField>
        <asp:CommandField ShowSelectButton="true" SelectText="选择" ItemStyle-Width="60" />
    </Columns>
</asp:GridView>
</asp:Panel>
<% } %>
<% } %>
<%-- the header filter list is made anew at each binding: it gets back the value it was posted with,
     so that the filter (and the row numbers the page counts in) stays the same for the next post --%>
<% string myddl = Request.Form["smty"] + ""; if (myddl.StartsWith("myddl_") && myddl.Length > 8) { string ddlname = "GridView1$ctl01$" + myddl.Substring(8); %>
<script type="text/javascript">
var ddl = document.getElementsByName("<%= ddlname %>")[0];
if (ddl) ddl.value = "<%= HttpUtility.JavaScriptStringEncode(Request.Form[ddlname] + "") %>";
</script>
<% } %>
</form>
<script type="text/javascript">
// plain posts go url-encoded: Mono reads the names of multipart fields byte by byte, so names such as
// DetailsView1$审核 or GridView1$ctl01$题号 would not be found; files are sent by ajaxcmd/excommand_imgup
document.getElementById("fmain").enctype = "application/x-www-form-urlencoded";
</script>
</body>
</html>
