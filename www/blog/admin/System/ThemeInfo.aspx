<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_System_ThemeInfo" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>主题信息</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td colspan="2" class="stitle">主题信息&nbsp;&nbsp;<a href="ThemeShow.aspx">返回管理</a></td></tr>
  <tr><td class="srow" width="100">主题目录：</td><td class="srow"><asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
  <tr><td class="srow">名称：</td><td class="srow"><asp:TextBox ID="xname" runat="server" Width="300"></asp:TextBox></td></tr>
  <tr><td class="srow">版本：</td><td class="srow"><asp:TextBox ID="xversion" runat="server" Width="300"></asp:TextBox></td></tr>
  <tr><td class="srow">作者：</td><td class="srow"><asp:TextBox ID="xauthor" runat="server" Width="300"></asp:TextBox></td></tr>
  <tr><td class="srow">网址：</td><td class="srow"><asp:TextBox ID="xwebsite" runat="server" Width="300"></asp:TextBox></td></tr>
  <tr><td class="srow">发布日期：</td><td class="srow"><asp:TextBox ID="xpubdate" runat="server" Width="300"></asp:TextBox></td></tr>
  <tr><td class="nsrow"></td><td class="nsrow" style="height:40px"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
