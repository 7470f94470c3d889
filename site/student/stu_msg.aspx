<%@ Page Language="C#" Inherits="user_msg" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>提示</title></head>
<body>
<h3>
<% if (showty == 4) { %>
本机IP不在考场允许的范围内，不能参加考试。
<% } else if (showty == 1) { %>
该答卷已在另一台计算机上打开，不能在本机答题。
<% } else if (djid == 0) { %>
已超过开考后允许入场的时间（<%= cslongj %>分钟），不能入场。
<% } else if (cj >= 0) { %>
已交卷。<%= dttype == 1 ? "模拟考试" : "" %>成绩：<%= cj %>
<% } else { %>
已交卷。
<% } %>
</h3>
</body>
</html>
