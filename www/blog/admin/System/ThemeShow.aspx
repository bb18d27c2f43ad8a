<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Blog.admin_System_ThemeShow" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>主题管理</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysmain.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table cellspacing="0" cellpadding="0" border="0" style="width:100%">
  <tr><td class="stitle">主题管理&nbsp;&nbsp;导入主题(.bzt)：<asp:FileUpload ID="FileUpload1" runat="server" /> <asp:Button ID="Button1" runat="server" Text="上传" OnClick="Button1_Click" /></td></tr>
  <tr><td id="fshow" runat="server"></td></tr>
</table>
</form>
</body>
</html>
