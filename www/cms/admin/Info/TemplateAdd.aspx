<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_Info_TemplateAdd" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>添加模板</title>
<link href="../skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle">添加模板</div>
<table class="ftable">
<tr><td>模板路径：</td><td><asp:TextBox ID="TemplatePath" runat="server" Columns="50" Text="/Template/"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="TemplatePath" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><asp:Label ID="Label1" runat="server" CssClass="err"></asp:Label></td></tr>
<tr><td>模板内容：</td><td><asp:TextBox ID="TemplateContent" runat="server" TextMode="MultiLine" Rows="12" Columns="80"></asp:TextBox></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
