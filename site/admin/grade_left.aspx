<%@ Page Language="C#" Inherits="grade_left" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>成绩</title></head>
<body>
<a href="grade_main.aspx" target="mainiframe1">成绩</a>
</body>
</html>
