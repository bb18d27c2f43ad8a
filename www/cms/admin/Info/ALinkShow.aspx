<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_Info_ALinkShow" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>外链管理</title>
<link href="../skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle">外链管理<a href="ALinkAdd.aspx">添加外链</a></div>
<div id="show_content" runat="server"></div>
</form>
</body>
</html>
