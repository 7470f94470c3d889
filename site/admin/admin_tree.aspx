<%@ Page Language="C#" Inherits="admin_tree" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>选择</title>
<script type="text/javascript" src="../js/ffzx.js"></script>
<script type="text/javascript">
// 确定: 3 writes the value back (treeshow), 5 sets the monitor filter and shows online_main, else the server's excommand
function tree_ok(inputtype) {
    if (fmain.treenode.value == "") { alert("请先选择"); return false; }
    if (inputtype == "3") {
        tree_back(fmain.treenode.value);
        return false;
    }
    if (inputtype == "5") {
        var xhr = new XMLHttpRequest();
        xhr.open("POST", ff_url("5"), true);
        xhr.onreadystatechange = function () {
            if (xhr.readyState == 4) {
                if (window.parent.mainiframe1) window.parent.mainiframe1.location.href = "online_main.aspx";
                var m1 = window.parent.document.getElementById("main_iframe1");
                if (m1 && m1.style.display == "none") main_iframe1_ck(0);
            }
        };
        xhr.send(new FormData(fmain));
        return false;
    }
    return true;
}
</script>
</head>
<body>
<form id="fmain" runat="server">
<input type="hidden" name="treenode" id="treenode" />
<input type="hidden" name="treenodetext" id="treenodetext" />
<div>
<% if (inputtype == "4" || inputtype == "5") { %>
学员分组 <input type="text" name="treenode_ex1" size="3" />
<select name="ddl_ex1"><option value="0">或</option><option value="1">且</option></select>
抽查分组 <input type="text" name="treenode_ex2" size="3" /><br />
日期 <input type="text" name="bdate" size="10" /> 至 <input type="text" name="edate" size="10" /><br />
<% } %>
<asp:Button ID="excmd" runat="server" Text="确　定" OnCommand="excommand" />
<% if (inputtype != "3" && inputtype != "4" && inputtype != "5") { %>
　<input type="text" name="addnode" size="10" />
<asp:Button ID="btn_add" runat="server" Text="添加" OnCommand="add_treend" />
<asp:Button ID="btn_del" runat="server" Text="删除" OnCommand="del_treend" OnClientClick="return confirm('确定删除吗')" />
<% } %>
</div>
<asp:TreeView ID="TreeView1" runat="server">
</asp:TreeView>
</form>
<script type="text/javascript">
document.getElementById("excmd").onclick = function () { return tree_ok("<%= inputtype %>"); };
</script>
</body>
</html>
