<%@ Page Language="C#" Inherits="admin_about" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>关于</title></head>
<body>
<h3>在线考试系统</h3>
<p>版本：<%= ver %></p>
</body>
</html>
