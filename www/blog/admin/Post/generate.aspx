<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_Post_generate" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>生成静态</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td class="stitle">生成静态</td></tr>
  <tr><td class="srow"><a href="?create=all">重构博客</a>：生成全部文章、页面、分类列表、作者列表和首页</td></tr>
  <tr><td class="srow"><a href="?create=index">生成首页</a>：只更新首页</td></tr>
  <tr><td class="nsrow">单个分类在分类管理中生成。</td></tr>
</table>
</form>
</body>
</html>
