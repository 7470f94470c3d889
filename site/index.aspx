<%@ Page Language="C#" Inherits="index" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>在线考试系统</title></head>
<body style="margin:0">
<% if (Session["usersfh"] + "" == "") { %>
<form id="fmain" runat="server">
<table style="margin:80px auto">
<tr><td colspan="2"><h3>在线考试系统 用户登录</h3></td></tr>
<tr><td>用户名：</td><td><asp:TextBox ID="txt_usersfh" runat="server" /></td></tr>
<tr><td>密　码：</td><td><asp:TextBox ID="txt_userpass" runat="server" TextMode="Password" /></td></tr>
<tr><td>身　份：</td><td><asp:RadioButtonList ID="radl_usersf" runat="server" RepeatDirection="Horizontal">
  <asp:ListItem Value="1">管理员</asp:ListItem><asp:ListItem Value="2">教师</asp:ListItem><asp:ListItem Value="3" Selected="True">学员</asp:ListItem>
</asp:RadioButtonList></td></tr>
<tr><td></td><td><asp:Button ID="btn_login" runat="server" Text="登录" OnClick="btn_login_Click" /></td></tr>
<tr><td></td><td><asp:Label ID="lblerror" runat="server" ForeColor="Red" /></td></tr>
</table>
</form>
<% } else { %>
<iframe name="topiframe" id="topiframe" style="width:100%;height:40px;border:0" srcdoc="<body style='margin:4px;font-size:14px'><span id=topmsg_csname></span>　<span id=topmsg_timer></span>　<span id=topmsg></span><span style='float:right'><a href=# onclick=&quot;var d=top.document;d.getElementById('jkiframe').style.display='none';d.getElementById('mainiframe').style.display='';return false&quot;>主页</a>　<%= Session["username"] %>　<a href='index.aspx?Sub=Logout' target=_top>退出</a></span></body>"></iframe>
<iframe name="mainiframe" id="mainiframe" src="<%= mainurl %>" style="width:100%;height:calc(100vh - 110px);border:0"></iframe>
<iframe name="jkiframe" id="jkiframe" style="display:none;width:100%;height:calc(100vh - 110px);border:0"></iframe>
<div><span id="bottommsg1"></span>　<span id="bottommsg2"></span></div>
<iframe name="msg_iframe" id="msg_iframe" style="width:100%;height:40px;border:0"></iframe>
<% } %>
</body>
</html>
