<%@ Page Language="C#" Inherits="teacher_djedit_left" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>评卷菜单</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
</head>
<body>
<form id="fmain" runat="server">
<dl>
<dt><input type="button" value="批量评分" onclick="return ajaxcmd('ff_pcpy','确定按标准答案批量评分吗？')" /></dt>
<dd id="Dd1" style="display:none;margin:0"><iframe name="zcziframe" id="zcziframe" style="width:170px;height:320px;border:0"></iframe></dd>
</dl>
</form>
</body>
</html>
