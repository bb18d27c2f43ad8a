<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_Group_GroupShow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>小组管理</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table width="100%" cellspacing="0" cellpadding="0">
  <tr><td class="s_title">小组管理&nbsp;&nbsp;<a href="javascript:igoto();" onClick="javascript:iurl('GroupAdd.aspx');return false;">添加小组</a></td></tr>
  <tr><td id="show_content" runat="server"></td></tr>
</table>
</form>
</body>
</html>
