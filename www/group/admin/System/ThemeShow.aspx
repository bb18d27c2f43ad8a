<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_System_ThemeShow" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>主题管理</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysifrm.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<table width="100%" cellspacing="0" cellpadding="0">
  <tr><td class="s_title">主题管理</td></tr>
  <tr><td id="show_content" runat="server"></td></tr>
  <tr><td class="s_row">导入主题(.gzt)：<asp:FileUpload ID="FileUpload1" runat="server" /> <asp:Button ID="Button1" runat="server" Text="上传主题" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
