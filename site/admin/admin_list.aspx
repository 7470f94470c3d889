<%@ Page Language="C#" Inherits="admin_list" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>选题</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
</head>
<script runat="server">
// Mono's GridView raises PageIndexChanged only when it is bound through a DataSourceID: the new page is bound here
protected void GridView1_Paging(object sender, GridViewPageEventArgs e) { GridView1_PageIndexChanging(sender, e); GridView1_PageIndexChanged(sender, e); }
</script>
<body>
<form id="fmain" runat="server">
<input type="hidden" name="smty" id="smty" />
<%-- smt goes back with the page: a header filter (myddl_<i>_<field>) stays on when the checked rows are copied --%>
<input type="hidden" name="smt" id="smt" value="<%: Request.Form["smt"] %>" />
<input type="hidden" name="scrollTop" id="scrollTop" value="<%= scrollTop %>" />
<div><%= dtr["title"] %>　
<% exbutton(); %>
<asp:Button ID="excmd" runat="server" Text="确定选题" OnCommand="ok_click" />
<asp:Button ID="btn_page" runat="server" Text="分页/全部" OnCommand="GridView1_Pageyn" />
</div>
<asp:GridView ID="GridView1" runat="server" DataKeyNames="id" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" AllowSorting="true"
    Width="100%" OnRowCommand="GridView1_RowCommand" OnPageIndexChanging="GridView1_Paging"
    OnSorting="GridView1_Sorting" OnRowCreated="GridView1_RowCreated" OnRowDataBound="GridView1_RowDataBound">
    <Columns>
        <asp:TemplateField ItemStyle-Width="30"><ItemTemplate><asp:CheckBox ID="ckb" runat="server" /></ItemTemplate></asp:TemplateField>
        <asp:TemplateField HeaderText="序号" ItemStyle-Width="60"><ItemTemplate><%# Container.DataItemIndex + 1 %></ItemTemplate></asp:TemplateField>
    </Columns>
</asp:GridView>
<%-- the header filter list is made anew at each binding: it gets back the value it was posted with,
     so that the filter (and the row numbers the page counts in) stays the same for the next post --%>
<% string myddl = Request.Form["smt"] + ""; if (myddl.StartsWith("myddl_") && myddl.Length > 8) { string ddlname = "GridView1$ctl01$" + myddl.Substring(8); %>
<script type="text/javascript">
var ddl = document.getElementsByName("<%= ddlname %>")[0];
if (ddl) ddl.value = "<%= HttpUtility.JavaScriptStringEncode(Request.Form[ddlname] + "") %>";
</script>
<% } %>
</form>
</body>
</html>
