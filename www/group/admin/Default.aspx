<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_Default" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>管理登录 - 玩转点点通社区</title>
<link href="skin/syscss.css" rel="stylesheet" type="text/css" />
</head>
<body>
<form id="form1" runat="server">
<table class="tlogin" align="center" cellspacing="0" cellpadding="6">
  <tr><td colspan="2" class="s_title">管理登录</td></tr>
  <tr><td>登录邮箱：</td><td><asp:TextBox ID="UserName" runat="server"></asp:TextBox> <asp:Label ID="Label1" runat="server" ForeColor="Red"></asp:Label></td></tr>
  <tr><td>登录密码：</td><td><asp:TextBox ID="UserPass" runat="server" TextMode="Password"></asp:TextBox> <asp:Label ID="Label2" runat="server" ForeColor="Red"></asp:Label></td></tr>
  <tr><td></td><td><asp:CheckBox ID="CheckBox1" runat="server" Text="记住登录邮箱" /></td></tr>
  <tr><td></td><td><asp:Button ID="Button1" runat="server" Text="登 录" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
