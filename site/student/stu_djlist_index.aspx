<%@ Page Language="C#" Inherits="stu_djlist_index" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>考试</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
</head>
<body style="margin:0">
<table style="width:100%;height:calc(100vh - 4px);border-collapse:collapse">
<tr>
<td style="width:160px;vertical-align:top;padding:0">
<iframe name="leftiframe" id="leftiframe" src="stu_djlist_left.aspx?dttype=<%= dttype %>" style="width:160px;height:calc(100vh - 8px);border:0"></iframe>
</td>
<td style="vertical-align:top;padding:0">
<div id="main_iframe1"><iframe name="mainiframe1" id="mainiframe1" runat="server" style="width:100%;height:calc(100vh - 8px);border:0"></iframe></div>
</td>
</tr>
</table>
</body>
</html>
