<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.Install.Install_succeed" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Lorvobex Blog 安装完成</title>
</head>
<body style="font-size:12px">
<table width="600" align="center" style="margin-top:60px">
  <tr><td><h2>安装完成</h2></td></tr>
  <tr><td>Lorvobex Blog 已安装成功，安装程序已删除。请登录后台生成静态页面。</td></tr>
  <tr><td style="height:40px"><a href="/">访问首页</a> &nbsp; <a href="/admin/">登录后台</a></td></tr>
</table>
</body>
</html>
