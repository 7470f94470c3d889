<%@ Page Language="C#" Inherits="teacher_djlist" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>答卷列表</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
</head>
<body>
<form id="fmain" runat="server">
<input type="hidden" name="scrollTop" id="scrollTop" value="<%= scrollTop %>" />
<asp:Button ID="Button9" runat="server" Text="分页/全部" OnCommand="GridView1_Pageyn" />
<asp:GridView ID="GridView1" runat="server" DataKeyNames="id" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" AllowSorting="true"
    Width="100%" OnRowCommand="GridView1_RowCommand" OnSelectedIndexChanging="GridView1_SelectedIndexChanging"
    OnPageIndexChanging="GridView1_PageIndexChanging" OnPageIndexChanged="GridView1_PageIndexChanged" OnSorting="GridView1_Sorting"
    OnRowCreated="GridView1_RowCreated" OnRowDataBound="GridView1_RowDataBound">
    <Columns>
        <asp:CommandField ShowSelectButton="true" SelectText="评卷" ItemStyle-Width="50" />
    </Columns>
</asp:GridView>
</form>
</body>
</html>
