<%@ Page Language="C#" Inherits="admin_msg" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>提示</title></head>
<body>
<p>答卷：<%= djid %>　<%= showty %></p>
</body>
</html>
