<%@ Page Language="C#" AutoEventWireup="true" Inherits="Lorvobex.CMS.admin_Info_ColumnAdd" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>添加栏目</title>
<link href="../skin/ifrm.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/ifrm.js"></script>
</head>
<body>
<form id="form1" runat="server">
<div class="ptitle">添加栏目</div>
<table class="ftable">
<tr><td>栏目类型：</td><td><asp:DropDownList ID="ColumnType" runat="server"><asp:ListItem Value="1">频道（无内容页）</asp:ListItem><asp:ListItem Value="2" Selected="True">文章列表</asp:ListItem><asp:ListItem Value="3">单页</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>上级栏目：</td><td id="sParentID" runat="server"></td></tr>
<tr><td>栏目名称：</td><td><asp:TextBox ID="ColumnName" runat="server"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="ColumnName" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><asp:Label ID="Label1" runat="server" CssClass="err"></asp:Label></td></tr>
<tr><td>栏目目录：</td><td><asp:TextBox ID="ColumnDir" runat="server"></asp:TextBox><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="ColumnDir" ErrorMessage="必填" Display="Dynamic" CssClass="err"></asp:RequiredFieldValidator><asp:Label ID="Label2" runat="server" CssClass="err"></asp:Label></td></tr>
<tr><td>列表模板：</td><td id="sColumnTemplate" runat="server"></td></tr>
<tr><td>内容模板：</td><td id="sInfoTemplate" runat="server"></td></tr>
<tr><td>关 键 词：</td><td><asp:TextBox ID="Keywords" runat="server" Columns="50"></asp:TextBox></td></tr>
<tr><td>栏目描述：</td><td><asp:TextBox ID="Description" runat="server" TextMode="MultiLine" Rows="3" Columns="50"></asp:TextBox></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
