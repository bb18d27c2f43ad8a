<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.Install.Install_succeed" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>玩转点点通社区 安装完成</title>
</head>
<body style="font-size:12px">
<form id="form1" runat="server">
<table width="600" align="center" style="margin-top:60px">
  <tr><td><h2>安装完成</h2></td></tr>
  <tr id="errID" runat="server"><td>玩转点点通社区已安装成功，安装程序已删除。</td></tr>
  <tr><td style="height:40px"><a href="/">访问首页</a> &nbsp; <a href="/admin/">登录后台</a></td></tr>
</table>
</form>
</body>
</html>
