<%@ Page Language="C#" Inherits="showimg" %>
