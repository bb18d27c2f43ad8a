<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_Post_TagAdd" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>添加标签</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td colspan="2" class="stitle">添加标签&nbsp;&nbsp;<a href="TagShow.aspx">返回管理</a></td></tr>
  <tr><td class="srow" width="100">名称：</td><td class="srow"><asp:TextBox ID="TagName" runat="server" Width="220"></asp:TextBox> <asp:Label ID="Label1" runat="server" CssClass="swa"></asp:Label></td></tr>
  <tr><td class="srow">关键词：</td><td class="srow"><asp:TextBox ID="Keywords" runat="server" Width="400"></asp:TextBox></td></tr>
  <tr><td class="srow">描述：</td><td class="srow"><asp:TextBox ID="Description" runat="server" Width="600"></asp:TextBox></td></tr>
  <tr><td class="srow">外链：</td><td class="srow"><asp:TextBox ID="LinkUrl" runat="server" Width="400"></asp:TextBox> 填写后文章中的该词链接到此地址</td></tr>
  <tr><td class="nsrow"></td><td class="nsrow" style="height:40px"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
