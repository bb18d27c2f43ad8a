<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_Group_PostModify" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>编辑回复</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table width="100%" cellspacing="0" cellpadding="0">
  <tr><td colspan="2" class="s_title">编辑回复</td></tr>
  <tr><td class="s_row" width="120">昵称：</td><td class="s_row"><asp:Label ID="Label1" runat="server" ForeColor="Red"></asp:Label></td></tr>
  <tr><td class="s_row">内容：</td><td class="s_row"><asp:TextBox ID="Content" runat="server" TextMode="MultiLine" Columns="80" Rows="10"></asp:TextBox></td></tr>
  <tr><td class="s_row"></td><td class="s_row"><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
