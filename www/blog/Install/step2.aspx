<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.Install.Install_step2" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Lorvobex Blog 安装向导 - 权限检查</title>
</head>
<body style="font-size:12px">
<table width="600" align="center" style="margin-top:60px">
  <tr><td><h2>第二步：目录权限检查</h2></td></tr>
  <tr><td id="checkID" runat="server"></td></tr>
  <tr id="errID" runat="server"><td style="height:40px"><a href="step3.aspx">检查通过，下一步</a></td></tr>
</table>
</body>
</html>
