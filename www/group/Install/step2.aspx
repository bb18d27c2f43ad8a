<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.Install.Install_step2" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>玩转点点通社区 安装向导 - 权限检查</title>
</head>
<body style="font-size:12px">
<form id="form1" runat="server">
<table width="600" align="center" style="margin-top:60px">
  <tr><td><h2>第二步：目录权限检查</h2></td></tr>
  <tr><td id="checkID" runat="server"></td></tr>
  <tr id="errID" runat="server"><td style="height:40px"><a href="step3.aspx">检查通过，下一步</a></td></tr>
</table>
</form>
</body>
</html>
