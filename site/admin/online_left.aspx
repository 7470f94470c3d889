<%@ Page Language="C#" Inherits="online_left" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>监控菜单</title></head>
<body>
<dl>
<dt><a href="online_main.aspx" target="mainiframe1">考场监控</a></dt>
<dt><a href="admin_tree.aspx?treemode=3&amp;treesource=2&amp;inputtype=5&amp;treebm=704&amp;whr=csjd=2" target="mainiframe2">选择考场</a></dt>
</dl>
</body>
</html>
