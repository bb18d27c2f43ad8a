<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_key" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>更改产品密钥</title>
<link href="skin/syscss.css" rel="stylesheet" type="text/css" />
</head>
<body>
<form id="form1" runat="server">
<table width="600" align="center" style="margin-top:80px">
  <tr><td colspan="2"><h2>更改产品密钥</h2></td></tr>
  <tr><td width="80">产品序列号：</td><td><asp:TextBox ID="SN" runat="server" Width="400"></asp:TextBox></td></tr>
  <tr><td></td><td style="height:40px"><asp:Button ID="Button1" runat="server" Text="确定" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
