<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_System_AdminModifyPwd" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改密码</title>
<link href="../skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle">修改密码</div>
<table class="ftable">
<tr><td>旧 密 码：</td><td><asp:TextBox ID="oldAdminPass" runat="server" TextMode="Password"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="oldAdminPass" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="oldAdminPass" ValidationExpression="^[\s\S]{6,20}$" ErrorMessage="密码为6-20位" Display="Dynamic" CssClass="err"></asp:RegularExpressionValidator><asp:Label ID="Label1" runat="server" CssClass="err"></asp:Label></td></tr>
<tr><td>新 密 码：</td><td><asp:TextBox ID="AdminPass1" runat="server" TextMode="Password"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="AdminPass1" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="AdminPass1" ValidationExpression="^[\s\S]{6,20}$" ErrorMessage="密码为6-20位" Display="Dynamic" CssClass="err"></asp:RegularExpressionValidator></td></tr>
<tr><td>确认密码：</td><td><asp:TextBox ID="AdminPass2" runat="server" TextMode="Password"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="AdminPass2" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="AdminPass2" ControlToCompare="AdminPass1" ErrorMessage="两次密码不一致" Display="Dynamic" CssClass="err"></asp:CompareValidator></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
