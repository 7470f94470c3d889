<%@ Page Language="C#" Inherits="stu_dj_main" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>答卷</title>
<script type="text/javascript" src="../js/stu.js"></script>
</head>
<body<% if (!copyyn && dttype != 4) { %> oncopy="return false;" oncontextmenu="return false;" onselectstart="return false;"<% } %>>
<form id="fmain" runat="server">
<input type="hidden" name="smty" id="smty" />
<asp:Panel ID="Panel1" runat="server">
<asp:Button ID="Button1" runat="server" Text="保存" OnClientClick="return save_click();" />
<asp:Button ID="Button2" runat="server" Text="交卷" OnClientClick="return handin_click();" />
</asp:Panel>
<% sjnr(); %>
<input type="hidden" name="stjg" id="stjg" value="<%= stjg %>" />
<asp:Panel ID="Panel2" runat="server">
<asp:Button ID="btn_exit01" runat="server" Text="退出" CommandName="exit01" OnClick="exit_click" />
<asp:Button ID="btn_exit02" runat="server" Text="返回" CommandName="exit02" OnClick="exit_click" />
</asp:Panel>
</form>
<script type="text/javascript">djinit(<%= dttype %>, <%= djid %>, <%= xyid %>, <%= dsty %>, <%= cslong %>, <%= cslong_r %>, <%= cslong_out %>);</script>
</body>
</html>
