<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.Group.admin_System_ModifyPass" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改密码</title>
<link href="../skin/syscss.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/sysifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table width="100%" cellspacing="0" cellpadding="0">
  <tr><td colspan="2" class="s_title">修改密码</td></tr>
  <tr><td class="s_row" width="120">旧密码：</td><td class="s_row"><asp:TextBox ID="oldUserPass" runat="server" TextMode="Password"></asp:TextBox></td></tr>
  <tr><td class="s_row">新密码：</td><td class="s_row"><asp:TextBox ID="UserPass1" runat="server" TextMode="Password"></asp:TextBox></td></tr>
  <tr><td class="s_row"></td><td class="s_row"><asp:Button ID="Button1" runat="server" Text="修改密码" OnClick="Button1_Click" /> <asp:Label ID="Label1" runat="server" ForeColor="Red"></asp:Label></td></tr>
</table>
</form>
</body>
</html>
