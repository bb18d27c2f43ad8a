<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_System_TemplateShow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>模板列表</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table width="100%" cellspacing="0" cellpadding="0">
  <tr><td class="s_title" id="show_title" runat="server"></td></tr>
  <tr><td id="show_content" runat="server"></td></tr>
</table>
</form>
</body>
</html>
