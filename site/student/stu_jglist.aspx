<%@ Page Language="C#" Inherits="stu_jglist" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>试题结构</title>
<script type="text/javascript" src="../js/stu.js"></script>
</head>
<body>
<form id="fmain" runat="server">
<h3><%= HttpUtility.HtmlEncode(csname) %>　请选择试题结构</h3>
<asp:GridView ID="GridView1" runat="server" DataKeyNames="bh" AutoGenerateColumns="false" Width="100%"
    OnRowDataBound="GridView1_RowDataBound">
    <Columns>
        <asp:TemplateField ItemStyle-Width="30">
            <ItemTemplate><input type="radio" name="RadioVal" value="<%# Container.DataItemIndex %>" /></ItemTemplate>
        </asp:TemplateField>
        <asp:BoundField DataField="bh" HeaderText="编号" ItemStyle-Width="60" />
        <asp:BoundField DataField="stjg" HeaderText="试题结构" />
        <asp:TemplateField ItemStyle-Width="80">
            <ItemTemplate><asp:Button ID="Button1" runat="server" Text="选择" OnClick="ok_click"
                OnClientClick='<%# "document.getElementsByName(\"RadioVal\")[" + Container.DataItemIndex + "].checked=true;" %>' /></ItemTemplate>
        </asp:TemplateField>
    </Columns>
</asp:GridView>
<asp:Button ID="btn_ok" runat="server" Text="确定" OnClick="ok_click" />
</form>
</body>
</html>
