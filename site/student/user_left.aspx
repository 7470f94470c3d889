<%@ Page Language="C#" Inherits="user_left" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>考生</title></head>
<body>
<table>
<tr><td>姓名：</td><td><%= HttpUtility.HtmlEncode(username) %></td></tr>
<tr><td>身份号：</td><td><%= HttpUtility.HtmlEncode(usersfh) %></td></tr>
<tr><td>分组：</td><td><%= xyfz %></td></tr>
<tr><td>序号：</td><td><%= xyxh %></td></tr>
</table>
</body>
</html>
