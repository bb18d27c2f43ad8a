<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_System_ThemeInfo" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>主题信息</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table width="100%" cellspacing="0" cellpadding="0">
  <tr><td colspan="2" class="s_title">主题信息&nbsp;&nbsp;<a href="javascript:igoto();" onClick="javascript:iurl('ThemeShow.aspx');return false;">返回管理</a></td></tr>
  <tr><td class="s_row" width="120">主题ID：</td><td class="s_row"><asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
  <tr><td class="s_row">主题名称：</td><td class="s_row"><asp:TextBox ID="xname" runat="server" Columns="40"></asp:TextBox></td></tr>
  <tr><td class="s_row">作者：</td><td class="s_row"><asp:TextBox ID="xauthor" runat="server" Columns="40"></asp:TextBox></td></tr>
  <tr><td class="s_row">网址：</td><td class="s_row"><asp:TextBox ID="xwebsite" runat="server" Columns="40"></asp:TextBox></td></tr>
  <tr><td class="s_row">发布日期：</td><td class="s_row"><asp:TextBox ID="xpubdate" runat="server" Columns="40"></asp:TextBox></td></tr>
  <tr><td class="s_row"></td><td class="s_row"><asp:Button ID="Button1" runat="server" Text="保存信息" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
