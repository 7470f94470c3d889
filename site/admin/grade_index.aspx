<%@ Page Language="C#" Inherits="grade_index" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>成绩</title></head>
<body style="margin:0">
<iframe name="leftiframe" id="leftiframe" src="grade_left.aspx" style="width:180px;height:calc(100vh - 8px);border:0;float:left"></iframe>
<iframe name="mainiframe1" id="mainiframe1" src="grade_main.aspx" style="width:calc(100% - 190px);height:calc(100vh - 8px);border:0"></iframe>
</body>
</html>
