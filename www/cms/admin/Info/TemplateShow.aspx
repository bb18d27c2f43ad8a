<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_Info_TemplateShow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>模板管理</title>
<link href="../skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle">模板管理<a href="TemplateAdd.aspx">添加模板</a></div>
<div id="show_content" runat="server"></div>
</form>
</body>
</html>
