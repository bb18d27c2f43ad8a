<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_Info_LabelAdd" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>添加标签</title>
<link href="../skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle">添加标签</div>
<table class="ftable">
<tr><td>标签说明：</td><td><asp:TextBox ID="LabelTitle" runat="server"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="LabelTitle" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator></td></tr>
<tr><td>标签名称：</td><td><asp:TextBox ID="LabelName" runat="server"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="LabelName" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><asp:Label ID="Label1" runat="server" CssClass="err"></asp:Label></td></tr>
<tr><td>标签内容：</td><td><asp:TextBox ID="LabelContent" runat="server" TextMode="MultiLine" Rows="12" Columns="80"></asp:TextBox></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
