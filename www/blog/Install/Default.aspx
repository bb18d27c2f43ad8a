<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.Install.Install_Default" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Lorvobex Blog 安装向导</title>
</head>
<body style="font-size:12px">
<table width="600" align="center" style="margin-top:60px">
  <tr><td><h2>Lorvobex Blog 安装向导</h2></td></tr>
  <tr><td>欢迎使用 Lorvobex Blog。安装向导将检查目录权限、设置数据库连接、创建数据库结构和创始人帐号，并可安装测试数据。</td></tr>
  <tr><td style="height:40px"><a href="step2.aspx">开始安装，下一步</a></td></tr>
</table>
</body>
</html>
