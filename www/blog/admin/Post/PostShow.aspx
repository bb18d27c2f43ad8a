<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_Post_PostShow" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>文章管理</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form method="get" action="pSearch.aspx"><table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td class="stitle">文章管理&nbsp;&nbsp;<a href="PostAdd.aspx">写文章</a>&nbsp;&nbsp;<input type="text" name="skey" /> <input type="submit" value="搜索标题" /></td></tr>
</table></form>
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td id="fshow" runat="server"></td></tr>
</table>
</body>
</html>
