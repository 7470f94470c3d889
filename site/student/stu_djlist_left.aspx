<%@ Page Language="C#" Inherits="stu_djlist_left" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>菜单</title></head>
<body>
<dl>
<dt><a href="stu_djlist_main.aspx?dttype=0" target="mainiframe1">考　试</a></dt>
<dt><a href="stu_djlist_main.aspx?dttype=1" target="mainiframe1">模拟考试</a></dt>
<dt><a href="stu_djlist_main.aspx?dttype=3" target="mainiframe1">练　习</a></dt>
<dt><a href="stu_djlist_main.aspx?dttype=2" target="mainiframe1">已考查询</a></dt>
</dl>
</body>
</html>
