<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Upgrade.Upgrade" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>在线升级</title>
</head>
<body style="font-size:12px">
<form id="form1" runat="server">
<table width="400" align="center" style="margin-top:100px">
  <tr><td><strong>在线升级</strong></td></tr>
  <tr><td>升级密码：<asp:TextBox ID="upass" runat="server" TextMode="Password"></asp:TextBox>
  <asp:Button ID="Button1" runat="server" Text="开始升级" OnClick="Button1_Click" /></td></tr>
  <tr><td id="up_show" runat="server"></td></tr>
</table>
</form>
</body>
</html>
