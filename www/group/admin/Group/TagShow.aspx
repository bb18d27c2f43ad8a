<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_Group_TagShow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>标签管理</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table width="100%" cellspacing="0" cellpadding="0">
  <tr><td class="s_title">标签管理&nbsp;&nbsp;<a href="javascript:igoto();" onClick="javascript:iurl('TagAdd.aspx');return false;">添加标签</a></td></tr>
  <tr><td id="show_content" runat="server"></td></tr>
</table>
</form>
</body>
</html>
