<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_System_TemplateModify" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>模板编辑</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table width="100%" cellspacing="0" cellpadding="0">
  <tr><td class="s_title" id="show_title" runat="server"></td></tr>
  <tr><td class="s_row" id="show_Path" runat="server"></td></tr>
  <tr><td class="s_row"><asp:TextBox ID="TemplateContent" runat="server" TextMode="MultiLine" Rows="28" Width="98%"></asp:TextBox></td></tr>
  <tr><td class="s_row"><asp:Button ID="Button1" runat="server" Text="保存模板" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
