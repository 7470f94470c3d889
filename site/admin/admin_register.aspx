<%@ Page Language="C#" Inherits="admin_register" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>注册</title></head>
<body>
<form id="fmain" runat="server">
<h3>软件注册</h3>
<p>机器码：<%= pcword %></p>
<p>注册码：
<asp:TextBox ID="reg_word0" runat="server" MaxLength="5" Width="50" /> -
<asp:TextBox ID="reg_word1" runat="server" MaxLength="5" Width="50" /> -
<asp:TextBox ID="reg_word2" runat="server" MaxLength="5" Width="50" /> -
<asp:TextBox ID="reg_word3" runat="server" MaxLength="5" Width="50" /> -
<asp:TextBox ID="reg_word4" runat="server" MaxLength="5" Width="50" />
</p>
<p><asp:Button ID="btn_reg" runat="server" Text="注　册" OnClick="pcword_Click" />
<asp:Button ID="btn_re" runat="server" Text="重　填" OnClick="re_Click" />
<asp:Label ID="lblerror" runat="server" ForeColor="Red" /></p>
</form>
</body>
</html>
