<%@ Page Language="C#" Inherits="imgup" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>上传</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
</head>
<body>
<form id="fmain" runat="server" enctype="multipart/form-data">
<h3><%= smty == 1 ? "批量导入（Excel）" : "上传文件" %>　<%= upfolder %></h3>
<p><input type="file" name="upfile" <%= upmode == 1 ? "multiple=\"multiple\"" : "accept=\".xls\"" %> />
<asp:Button ID="btn_ok" runat="server" Text="确　定" OnClick="ok_file" />
<a href="imgemanage.aspx?upfolder=<%= upfolder %>">文件管理</a></p>
<p><asp:Label ID="Label_msg" runat="server" /></p>
</form>
</body>
</html>
