<%@ Page Language="C#" Inherits="online_main" EnableEventValidation="false" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>考场监控</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
</head>
<body>
<form id="fmain" runat="server">
<input type="hidden" name="smty" id="smty" />
<input type="hidden" name="djid" id="djid" value="<%= djid %>" />
<input type="hidden" name="gvindex" id="gvindex" value="<%= gvindex %>" />
<input type="hidden" name="gvpage" id="gvpage" value="<%= gvpage %>" />
<input type="hidden" name="pagesize" id="pagesize" value="<%= pagesize %>" />
<div>
<asp:RadioButtonList ID="radlSex" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true">
    <asp:ListItem Value="0">全部</asp:ListItem>
    <asp:ListItem Value="1">在线</asp:ListItem>
    <asp:ListItem Value="2">不在线</asp:ListItem>
</asp:RadioButtonList>
<asp:Label ID="Label1" runat="server" />
<input type="button" value="换机答题" onclick="fmain.smty.value='dj_changpc';document.getElementById('excmd').click();" />
<input type="button" value="重新考试" onclick="if(confirm('确定删除该考生的答卷，让其重新考试吗？')){fmain.smty.value='dj_retest';document.getElementById('excmd').click();}" />
<input type="button" value="强制交卷" onclick="return ajaxcmd('dj_handin','确定强制该考生交卷吗？')" />
<input type="button" value="考场记录" onclick="if(fmain.djid.value>0)window.open('admin_cclog.aspx?djid='+fmain.djid.value,'cclogwin','width=520,height=320');else alert('请先选择一个已开始答卷的考生');" />
<input type="button" value="导出" onclick="return ajaxcmd('GridView1_Savedate','')" />
<asp:Button ID="excmd" runat="server" Text="excmd" OnCommand="excommand" style="display:none" />
</div>
<asp:GridView ID="GridView1" runat="server" DataKeyNames="djid" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" AllowSorting="true"
    Width="100%" OnRowCommand="GridView1_RowCommand" OnSelectedIndexChanging="GridView1_SelectedIndexChanging"
    OnPageIndexChanging="GridView1_PageIndexChanging" OnPageIndexChanged="GridView1_PageIndexChanged" OnSorting="GridView1_Sorting"
    OnRowCreated="GridView1_RowCreated" OnRowDataBound="GridView1_RowDataBound">
</asp:GridView>
</form>
</body>
</html>
