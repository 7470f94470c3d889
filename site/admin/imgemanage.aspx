<%@ Page Language="C#" Inherits="imgemanage" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>文件管理</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
</head>
<script runat="server">
// Mono's GridView raises PageIndexChanged only when it is bound through a DataSourceID: the new page is bound here
protected void GridView1_Paging(object sender, GridViewPageEventArgs e) { GridView1_PageIndexChanging(sender, e); GridView1_PageIndexChanged(sender, e); }
</script>
<body>
<form id="fmain" runat="server">
<input type="hidden" name="smty" id="smty" />
<input type="hidden" name="gvindex" id="gvindex" value="" />
<input type="hidden" name="gvpage" id="gvpage" value="" />
<input type="hidden" name="pagesize" id="pagesize" value="" />
<div><%= upfolder %>　<asp:Label ID="Label1" runat="server" />
<asp:Button ID="btn_del" runat="server" Text="删除所选" OnCommand="GridView1_MassDelete" OnClientClick="return confirm('确定删除所选文件吗')" />
<asp:Button ID="excmd" runat="server" Text="excmd" OnCommand="excommand" style="display:none" />
<a href="imgup.aspx?upfolder=<%= upfolder %>">上传文件</a>
<%-- find (findwhr ty-5: with ~ for quotes): 查找 marks the first file found, 筛选 (findty=1) lists only those found --%>
　文件名 <input type="text" id="findname" size="12" />
<input type="button" value="查找" onclick="location.href='imgemanage.aspx?upfolder=<%= upfolder %>&findwhr='+encodeURIComponent('ty-5:imgname like ~%'+document.getElementById('findname').value+'%~');" />
<input type="button" value="筛选" onclick="location.href='imgemanage.aspx?upfolder=<%= upfolder %>&findty=1&findwhr='+encodeURIComponent('ty-5:imgname like ~%'+document.getElementById('findname').value+'%~');" /></div>
<asp:GridView ID="GridView1" runat="server" DataKeyNames="imgname" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" AllowSorting="true"
    Width="100%" OnRowCommand="GridView1_RowCommand" OnSelectedIndexChanging="GridView1_SelectedIndexChanging"
    OnPageIndexChanging="GridView1_Paging" OnSorting="GridView1_Sorting"
    OnRowCreated="GridView1_RowCreated" OnRowDataBound="GridView1_RowDataBound">
    <Columns>
        <asp:TemplateField ItemStyle-Width="30"><ItemTemplate><asp:CheckBox ID="ckb" runat="server" /></ItemTemplate></asp:TemplateField>
        <asp:BoundField DataField="xh" HeaderText="序号" SortExpression="xh" />
        <asp:BoundField DataField="imgname" HeaderText="文件名" SortExpression="imgname" />
        <asp:BoundField DataField="exname" HeaderText="类型" SortExpression="exname" />
        <asp:BoundField DataField="size" HeaderText="大小" SortExpression="size" />
    </Columns>
</asp:GridView>
</form>
</body>
</html>
