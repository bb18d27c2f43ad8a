<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_Post_PageShow" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>页面管理</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td class="stitle">页面管理&nbsp;&nbsp;<a href="PageAdd.aspx">添加页面</a></td></tr>
  <tr><td id="fshow" runat="server"></td></tr>
</table>
</form>
</body>
</html>
