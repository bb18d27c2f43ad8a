<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_Info_ALinkModify" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>修改外链</title>
<link href="../skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle">修改外链</div>
<table class="ftable">
<tr><td>链接名称：</td><td><asp:TextBox ID="LinkName" runat="server"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="LinkName" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><asp:Label ID="Label1" runat="server" CssClass="err"></asp:Label></td></tr>
<tr><td>链接说明：</td><td><asp:TextBox ID="LinkDes" runat="server" Columns="50"></asp:TextBox></td></tr>
<tr><td>链接地址：</td><td><asp:TextBox ID="LinkUrl" runat="server" Columns="50"></asp:TextBox></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
