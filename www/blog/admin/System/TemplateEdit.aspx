<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_System_TemplateEdit" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>模板编辑</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td id="ftitle" runat="server" class="stitle"></td></tr>
  <tr><td id="fPath" runat="server" class="srow"></td></tr>
  <tr><td class="srow"><asp:TextBox ID="TemplateContent" runat="server" TextMode="MultiLine" Rows="30" Width="98%"></asp:TextBox></td></tr>
  <tr><td class="nsrow" style="height:40px"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
