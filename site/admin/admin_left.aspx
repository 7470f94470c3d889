<%@ Page Language="C#" Inherits="admin_left" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>菜单</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
<style type="text/css">
dl { margin:0; padding:4px; font-size:14px; }
dt.menu_title2B { margin-top:6px; font-weight:bold; cursor:pointer; }
dd { margin:0 0 0 8px; }
dd li { list-style:none; }
a.menu_title3 { text-decoration:none; }
</style>
</head>
<body>
<form id="fmain" runat="server">
<dl>
<% lefttree(); %>
</dl>
</form>
</body>
</html>
