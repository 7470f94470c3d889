<%@ Page Language="C#" Inherits="Aonline" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>考场监控</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
</head>
<body style="margin:0">
<table style="width:100%;height:calc(100vh - 4px);border-collapse:collapse">
<tr>
<td style="width:120px;vertical-align:top;padding:0">
<iframe name="leftiframe" id="leftiframe" runat="server" style="width:120px;height:calc(100vh - 8px);border:0"></iframe>
</td>
<td style="width:220px;vertical-align:top;padding:0">
<div id="main_iframe2"><iframe name="mainiframe2" id="mainiframe2" runat="server" style="width:220px;height:calc(100vh - 8px);border:0"></iframe></div>
</td>
<td style="vertical-align:top;padding:0">
<div id="main_iframe1"><iframe name="mainiframe1" id="mainiframe1" runat="server" style="width:100%;height:calc(100vh - 8px);border:0"></iframe></div>
</td>
</tr>
</table>
</body>
</html>
