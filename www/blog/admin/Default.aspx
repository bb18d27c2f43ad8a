<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_Default" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Lorvobex Blog 后台登录</title>
<link href="skin/syscss.css" rel="stylesheet" type="text/css" />
</head>
<body>
<form id="form1" runat="server">
<table width="360" align="center" style="margin-top:120px">
  <tr><td colspan="2"><h2>Lorvobex Blog 后台登录</h2></td></tr>
  <tr><td width="60">帐号：</td><td><asp:TextBox ID="UserName" runat="server" Text="邮箱" Width="200"></asp:TextBox> <asp:Label ID="Label1" runat="server" CssClass="swa"></asp:Label></td></tr>
  <tr><td>密码：</td><td><asp:TextBox ID="UserPass" runat="server" TextMode="Password" Width="200"></asp:TextBox> <asp:Label ID="Label2" runat="server" CssClass="swa"></asp:Label></td></tr>
  <tr><td></td><td><asp:CheckBox ID="CheckBox1" runat="server" Text="记住帐号" /></td></tr>
  <tr><td></td><td style="height:40px"><asp:Button ID="Button1" runat="server" Text="登录" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
