<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_System_SDatabase" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>数据库备份</title>
<link href="../skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle">数据库备份<a href="?backup=1">备份数据库</a></div>
<div id="show_content" runat="server"></div>
</form>
</body>
</html>
