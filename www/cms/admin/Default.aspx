<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_Default" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Lorvobex CMS 管理登录</title>
<link href="skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle">Lorvobex CMS 管理登录</div>
<table class="ftable">
<tr><td>登录邮箱：</td><td><asp:TextBox ID="AdminName" runat="server"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="AdminName" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="AdminName" ValidationExpression="^[\w.+-]+@[\w-]+(\.[\w-]+)+$" ErrorMessage="邮箱格式不正确" Display="Dynamic" CssClass="err"></asp:RegularExpressionValidator><asp:Label ID="Label1" runat="server" CssClass="err"></asp:Label></td></tr>
<tr><td>密　　码：</td><td><asp:TextBox ID="AdminPass" runat="server" TextMode="Password"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="AdminPass" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="AdminPass" ValidationExpression="^[\s\S]{6,20}$" ErrorMessage="密码为6-20位" Display="Dynamic" CssClass="err"></asp:RegularExpressionValidator><asp:Label ID="Label2" runat="server" CssClass="err"></asp:Label></td></tr>
<tr><td></td><td><asp:CheckBox ID="CheckBox1" runat="server" Text="记住帐号" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="登录" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
