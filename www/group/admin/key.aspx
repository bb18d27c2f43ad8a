<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_key" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>更改产品密钥 - 玩转点点通社区</title>
<link href="skin/syscss.css" rel="stylesheet" type="text/css" />
</head>
<body>
<form id="form1" runat="server">
<table class="tlogin" align="center" cellspacing="0" cellpadding="6">
  <tr><td class="s_title">更改产品密钥</td></tr>
  <tr><td>序列号：<asp:TextBox ID="SN" runat="server" Columns="60"></asp:TextBox></td></tr>
  <tr><td><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
