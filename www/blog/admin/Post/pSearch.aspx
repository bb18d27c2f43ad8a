<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_Post_pSearch" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>搜索文章</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form method="get" action="pSearch.aspx"><table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td class="stitle">搜索文章&nbsp;&nbsp;<a href="PostShow.aspx">返回管理</a>&nbsp;&nbsp;<input type="text" name="skey" /> <input type="submit" value="搜索标题" /></td></tr>
</table></form>
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td id="fshow" runat="server"></td></tr>
</table>
</body>
</html>
