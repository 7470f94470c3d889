<%@ Page Language="C#" Inherits="grade_main" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>成绩</title></head>
<body>
<form id="fmain" runat="server">
<asp:GridView ID="GridView1" runat="server" OnRowCreated="GridView1_RowCreated" OnRowDataBound="GridView1_RowDataBound" OnRowCommand="GridView1_RowCommand">
</asp:GridView>
</form>
</body>
</html>
