<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_Info_InfoPage" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>单页编辑</title>
<link href="../skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle" id="pTitle" runat="server"></div>
<table class="ftable">
<tr><td>标　　题：</td><td><asp:TextBox ID="Title" runat="server" Columns="50"></asp:TextBox></td></tr>
<tr><td>内　　容：</td><td><asp:TextBox ID="Content" runat="server" TextMode="MultiLine" Rows="12" Columns="80"></asp:TextBox></td></tr>
<tr><td>关 键 词：</td><td><asp:TextBox ID="Keywords" runat="server" Columns="50"></asp:TextBox></td></tr>
<tr><td>描　　述：</td><td><asp:TextBox ID="Description" runat="server" TextMode="MultiLine" Rows="3" Columns="50"></asp:TextBox><asp:Label ID="InfoID" runat="server" Text="0" CssClass="hide"></asp:Label></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
