<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_Post_CommentShow" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>评论管理</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td class="stitle">评论管理</td></tr>
  <tr><td id="fshow" runat="server"></td></tr>
</table>
</body>
</html>
