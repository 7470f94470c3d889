<%@ Page Language="C#" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>欢迎</title></head>
<body><h3>欢迎使用在线考试系统</h3></body></html>
