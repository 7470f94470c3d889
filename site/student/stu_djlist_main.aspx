<%@ Page Language="C#" Inherits="stu_djlist_main" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>考试列表</title></head>
<body>
<form id="fmain" runat="server">
<asp:GridView ID="GridView1" runat="server" DataKeyNames="csbm,xyfz,xyxh,djkty,xyid,djid" AutoGenerateColumns="false"
    Width="100%" OnRowCommand="GridView1_RowCommand" OnRowDataBound="GridView1_RowDataBound" EmptyDataText="暂无记录">
    <Columns>
        <asp:BoundField DataField="csname" />
        <asp:BoundField DataField="成绩" HeaderText="成绩" ItemStyle-Width="80" />
        <asp:TemplateField ItemStyle-Width="80">
            <ItemTemplate><asp:Button ID="Button1" runat="server" Text='<%# dttype == 2 ? "查看" : "进入" %>' CommandName="djopen" CommandArgument='<%# Container.DataItemIndex %>' /></ItemTemplate>
        </asp:TemplateField>
    </Columns>
</asp:GridView>
</form>
</body>
</html>
