<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_key" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>更改产品密钥</title>
<link href="skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle">更改产品密钥</div>
<table class="ftable">
<tr><td>序列号：</td><td><asp:TextBox ID="SN" runat="server" Columns="60"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="SN" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="SN" ValidationExpression="^[\s\S]{53}$" ErrorMessage="序列号为53位，含“-”" Display="Dynamic" CssClass="err"></asp:RegularExpressionValidator></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
