<%@ Page Language="C#" Inherits="admin_cclog" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>考场记录</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
<script type="text/javascript" src="../js/stu.js"></script>
</head>
<body>
<form id="fmain" runat="server">
<div>考场记录：<%= HttpUtility.HtmlEncode(username) %>（<%= HttpUtility.HtmlEncode(usersfh) %>）</div>
<asp:RadioButtonList ID="radlSex" runat="server" RepeatDirection="Horizontal">
    <asp:ListItem Value="迟到">迟到</asp:ListItem>
    <asp:ListItem Value="早退">早退</asp:ListItem>
    <asp:ListItem Value="违纪">违纪</asp:ListItem>
    <asp:ListItem Value="作弊">作弊</asp:ListItem>
    <asp:ListItem Value="缺考">缺考</asp:ListItem>
</asp:RadioButtonList>
<textarea name="TextArea1" id="TextArea1" rows="8" style="width:100%"><%= HttpUtility.HtmlEncode(Convert.ToString(MyClass.getidobj("select cclog from cs_dj where id=" + djid, null))) %></textarea>
<input type="button" value="保存" onclick="return ajaxcmd('dj_cclog','')" />
</form>
</body>
</html>
