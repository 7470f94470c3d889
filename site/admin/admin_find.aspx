<%@ Page Language="C#" Inherits="admin_find" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>查找</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
</head>
<body>
<form id="fmain" runat="server">
<asp:DetailsView ID="DetailsView1" runat="server" AutoGenerateRows="false" DefaultMode="Edit" Width="100%">
</asp:DetailsView>
<asp:Button ID="Btn_ok" runat="server" Text="确　定" OnCommand="cmd_ok" />
<input type="button" value="返　回" onclick="if (window.frameElement && window.frameElement.id == 'msg_iframe') window.frameElement.style.visibility = 'hidden'; else history.back();" />
</form>
</body>
</html>
