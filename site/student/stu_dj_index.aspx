<%@ Page Language="C#" Inherits="stu_dj_index" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>答题</title></head>
<body style="margin:0">
<table style="width:100%;height:calc(100vh - 4px);border-collapse:collapse">
<tr>
<td style="width:150px;vertical-align:top;padding:0">
<iframe name="leftiframe" id="leftiframe" src="user_left.aspx?xyid=<%= xyid %>" style="width:150px;height:calc(100vh - 8px);border:0"></iframe>
</td>
<td style="vertical-align:top;padding:0">
<iframe name="mainiframe" id="mainiframe" runat="server" style="width:100%;height:calc(100vh - 8px);border:0"></iframe>
</td>
</tr>
</table>
</body>
</html>
